public partial class gameSystem
{
    /// <summary>
    /// Hands out one of nine slots in app.mst_img_tbl for a battle character image and returns the
    /// image number KEY_DIR_5 + slot that holds it, or -1 when all nine slots are taken. With
    /// pal_flg 0, a slot already holding img_no is reused. Any nonzero pal_flg always loads a fresh
    /// recoloured copy. The pattern entry 359 + slot in app.all_ptn is filled in here, so the image
    /// can be drawn as soon as this returns.
    /// </summary>
    short btl_chr_img_set(GameLib app, int img_no, int pal_flg, int idx
        )
    {
        int rnd;
        int i;
        int[] tbl = new int[3];
        string s;
        int t;
        short ret = -1;
        short[] ptn_num = { 0, 0, 0, 0, -1 };

        // A negative img_no loads nothing and returns KEY_DIR_2 instead of a slot image.
        if (img_no < 0) {
            return (KEY_DIR_2);
        }

        // Only plain loads search for a match; setting i to 9 makes the recoloured path skip the
        // match return and go straight to the free-slot search.
        if (pal_flg == 0) {
            for (i = 0; i < 9; i++) {
                if (app.mst_img_tbl[i] == img_no)
                    break;
            }
        } else {
            i = 9;
        }

        // Reached with i below 9 only when pal_flg is 0, so a match returns KEY_DIR_5 + i.
        if (i < 9) {
            return (short)(KEY_DIR_5 + i + pal_flg * 9);
        }

        // A negative table entry marks a free slot, and the first one found is taken.
        for (i = 0; i < 9; i++) {
            if (app.mst_img_tbl[i] < 0)
                break;
        }

        if (i < 9) {
            // 128 means no variant number; it yields suffix 0 in the image name below.
            rnd = 128;

            // Bits 8 to 15 of img_no give the variant number, but only when the low byte is below
            // KEY_DIR_17; for a higher low byte rnd stays 128. For example, 0x0305 gives rnd 3.
            if ((img_no >> 8 & 255) != 0) {
                if ((img_no & 255) < KEY_DIR_7) {
                    rnd = img_no >> 8 & 255;
                } else if ((img_no & 255) < KEY_DIR_17) {
                    rnd = img_no >> 8 & 255;
                    if (rnd < 0) {
                        rnd = 128;
                    }
                }
            }

            // Recording img_no here is what lets a later pal_flg 0 call with the same value find
            // this slot.
            app.mst_img_tbl[i] = (short)img_no;

            // img_no is non-negative here, so t is simply the low byte, the pattern number within
            // the named image set.
            t = (img_no < 0) ? -1 : (img_no & 0xFF);
            // Low bytes below KEY_DIR_7 use a "mon" set and keep t as is; the rest use "bos" and
            // rebase t by subtracting KEY_DIR_7, so the first "bos" pattern is 0. Example: 0x0305
            // with KEY_DIR_7 above 5 gives "mon3" and t 5; with a high byte of 0 the name is
            // "mon0".
            if ((img_no & 0xFF) < KEY_DIR_7) {
                if (rnd == 128) {
                    s = "mon0";
                } else {
                    s = string.Format("mon{0}", rnd);
                }
            } else {
                if (rnd == 128) {
                    s = "bos0";
                } else {
                    s = string.Format("bos{0}", rnd);
                }
                t = t - KEY_DIR_7;
            }
            if (pal_flg == 0) {
                image_ptn_set_name(app, s, KEY_DIR_5 + i, ptn_num, 359 + i * 1, t, 128);
            } else {
                // Colour triple for image_ptn_setRGB: 160,0,0 for pal_flg 1 or any nonzero value
                // other than 2, and 77,77,189 for pal_flg 2.
                tbl[0] = 160;
                tbl[1] = 0;
                tbl[2] = 0;
                if (pal_flg == 2) {
                    tbl[0] = 77;
                    tbl[1] = 77;
                    tbl[2] = 189;
                }
                image_ptn_setRGB(app, s, t, KEY_DIR_5 + i, ptn_num, 359 + i * 1, (short)-1, tbl[0], tbl[1], tbl[2]);
                // OR-ing in 1536 sets bits 9 and 10, so a pal_flg 0 lookup for an img_no without
                // those bits does not match a recoloured slot.
                app.mst_img_tbl[i] = (short)((int)img_no | 1536);
            }
            // Each pattern uses four shorts in app.all_ptn starting at (359 + slot) * 4. The first
            // two are set to 1, and the last two to the values get_image_size returns for
            // selectors 0 and 1, each less 2. Slot 2, for example, writes indices 1444 to 1447.
            app.all_ptn[(359 + i * 1) * 4 + 0] = 1;
            app.all_ptn[(359 + i * 1) * 4 + 1] = 1;
            app.all_ptn[(359 + i * 1) * 4 + 2] = (short)(get_image_size(app, (KEY_DIR_5 + i), 0) - 2);
            app.all_ptn[(359 + i * 1) * 4 + 3] = (short)(get_image_size(app, (KEY_DIR_5 + i), 1) - 2);
            // ret leaves -1 only on this path, when a free slot was found and loaded.
            ret = (short)(KEY_DIR_5 + i);
        }

        return (ret);
    }
    /// <summary>
    /// True only while scr_msg_wait is 3 or mov_next_flg is set, and then either when no scripted
    /// movement is active or when num is 0 and character 0 still holds a movement slot. For any
    /// nonzero num, only the idle case counts.
    /// </summary>
    bool move_play_chk(GameLib app, int num)
    {

        if (app.scr_msg_wait == 3 || app.mov_next_flg == true) {
            if (0 == app.move_act_flg || (0 <= move_chr_chk(app, 0) && num == 0)) {
                return (true);
            }
        }

        return (false);
    }

    /// <summary>
    /// Same gate as move_play_chk, but true when any movement is active or when num holds a
    /// movement slot, so it reports busy rather than idle.
    /// </summary>
    bool move_char_chk(GameLib app, int num)
    {

        if (app.scr_msg_wait == 3 || app.mov_next_flg == true) {
            if (app.move_act_flg != 0 || 0 <= move_chr_chk(app, num)) {
                return (true);
            }
        }

        return (false);
    }

    /// <summary>
    /// Clears all KEY_DIR_MOVE movement slots. A value of -1 in MoveChr marks a slot as free, which
    /// move_chr_chk and move_chr_make_idx_get rely on. The pending event values are set to -1 as
    /// well, so no queued event survives a reset.
    /// </summary>
    void move_chr_init(GameLib app)
    {
        int i;

        for (i = 0; i < KEY_DIR_MOVE; i++) {
            app.MoveChr[i] = -1;
            app.move_pos_idx[i] = 0;
            app.move_pos_cnt[i] = 0;
            app.move_lop_flg[i] = 0;
            app.move_wait_time[i] = 0;
        }

        app.move_act_flg = app.move_chr_cnt = 0;
        app.move_lop_chr = -1;

        app.move_aft_eve = -1;
        app.npc_eve_req = -1;
    }
    /// <summary>
    /// Registers num in the first free movement slot, increments move_chr_cnt and returns the slot
    /// index. It returns -1 when num already has a slot (the existing index is not returned), when
    /// num is below 105 and bit 0 of app.gchr_flg[num] is clear, or when every slot is used. Only
    /// MoveChr is written; the caller fills in the slot's path data.
    /// </summary>
    int move_chr_make_idx_get(GameLib app, int num)
    {
        int i;

        if (move_chr_chk(app, num) < 0) {
            // Values of 105 and above, such as the 200 and 201 that view_scrl_ctrl looks up, skip
            // the flag test and the gchr_flg access.
            if ((num < 105) && ((app.gchr_flg[num] & 1) == 0)) {
                return (-1);
            }

            for (i = 0; i < KEY_DIR_MOVE; i++) {
                if (app.MoveChr[i] == -1) {
                    app.MoveChr[i] = num;
                    app.move_chr_cnt++;
                    return (i);
                }
            }
            return (-1);
        }
        return (-1);
    }

    /// <summary>
    /// Linear search that returns the first slot holding num, or -1 if none does; passing -1
    /// therefore finds the first free slot.
    /// </summary>
    int move_chr_chk(GameLib app, int num)
    {
        int i;

        for (i = 0; i < KEY_DIR_MOVE; i++) {
            if (app.MoveChr[i] == num) {
                return (i);
            }
        }
        return (-1);
    }

    /// <summary>
    /// Frees every slot holding num and recounts move_chr_cnt from zero over the other occupied
    /// slots, so the count stays right even if num held several slots or none. When no slot remains
    /// occupied, movement is marked inactive and move_lop_chr is cleared.
    /// </summary>
    void move_chr_kill(GameLib app, int num)
    {
        int i;

        app.move_chr_cnt = 0;

        for (i = 0; i < KEY_DIR_MOVE; i++) {
            if (app.MoveChr[i] == num) {
                // Per-character restores apply only below 105. Character 0 ends any worpWalk. An
                // after-move event owned by num is handed to npc_eve_req. The speed saved in
                // move_chr_spd_mem for this slot is restored, and the move facing is reset to the
                // current facing.
                if (num < 105) {
                    if (num == 0 && app.worpWalk != 0) {
                        app.worpWalk = 0;
                    }

                    if (app.move_aft_eve == num) {
                        app.npc_eve_req = app.move_aft_eve;
                        app.move_aft_eve = -1;
                    }

                    app.gchr_spd[num] = app.move_chr_spd_mem[i];
                    app.gchr_move_muki[num] = app.gchr_muki[num];
                }

                app.MoveChr[i] = -1;
                // Resetting the path index and count leaves the slot ready for the next
                // registration.
                app.move_pos_idx[i] = app.move_pos_cnt[i] = 0;

            } else if (app.MoveChr[i] != -1) {
                app.move_chr_cnt++;
            }
        }

        if (app.move_chr_cnt == 0) {
            app.move_act_flg = 0;
            app.move_lop_chr = -1;
        }
    }

    /// <summary>
    /// Moves the view position (view_x, view_y) one step per call along the path stored in the
    /// movement slot of entry 201, falling back to 200. It does nothing unless scr_msg_wait is 3 or
    /// mov_next_flg is set, or when neither entry has a slot. Reaching the current target takes
    /// priority, then the wait count, then loading the next path point.
    /// </summary>
    void view_scrl_ctrl(GameLib app)
    {
        if (app.scr_msg_wait != 3 && app.mov_next_flg == false) {
            return;
        }

        int sp;
        int x;
        int y;
        int jyou;
        int idx;
        int chr;
        int tmpx, tmpy;

        chr = 201;

        if ((idx = move_chr_chk(app, chr)) < 0) {
            chr = 200;
            idx = move_chr_chk(app, chr);
        }

        if (idx >= 0) {
            if (app.view_x != app.view_object_x || app.view_y != app.view_object_y) {
                // Differences are cut to 16 bits by the short cast. sp and jyou start as the x and
                // y distances, are made positive, clamped to view_spd, then given back the sign of
                // the distance. Example: view_x 100, target 130 and view_spd 8 give a distance of
                // 30, clamped to 8, so view_x becomes 108. A distance of -5 moves by -5, and a
                // view_spd of 0 gives no step.
                tmpx = (short)(app.view_object_x - app.view_x);
                x = (int)tmpx;
                sp = (int)tmpx;
                tmpy = (short)(app.view_object_y - app.view_y);
                y = (int)tmpy;
                jyou = (int)tmpy;

                if (sp < 0)
                    sp *= -1;

                if (jyou < 0)
                    jyou *= -1;

                if (sp > app.view_spd)
                    sp = app.view_spd;

                if (jyou > app.view_spd)
                    jyou = app.view_spd;

                if (x < 0)
                    sp *= -1;

                if (y < 0)
                    jyou *= -1;

                app.view_x += sp;
                app.view_y += jyou;
            } else if (0 < app.move_wait_time[idx]) {
                app.move_wait_time[idx]--;
                return;
            } else if (app.move_pos_idx[idx] < app.move_pos_cnt[idx]) {
                // Coordinates for entry 201 go through scroll_base_x_get and scroll_base_y_get
                // with KEY_DIR_27 before use; those for entry 200 are used as stored.
                x = app.move_pos_x[idx][app.move_pos_idx[idx]];
                y = app.move_pos_y[idx][app.move_pos_idx[idx]];

                if (chr == 201) {
                    x = scroll_base_x_get(app, x, KEY_DIR_27);
                    y = scroll_base_y_get(app, y, KEY_DIR_27);
                }

                app.view_object_x = x;
                app.view_object_y = y;

                // A nonzero move_jmp for this point snaps the view onto it instead of stepping.
                if (app.move_jmp[idx][app.move_pos_idx[idx]] != 0) {
                    app.view_x = x;
                    app.view_y = y;
                }

                app.view_spd = app.move_spd[idx][app.move_pos_idx[idx]];
                app.move_wait_time[idx] = app.move_wait[idx][app.move_pos_idx[idx]];
                app.move_pos_idx[idx]++;
                // Kills the entry at once when this was the last point, the path does not loop, no
                // wait is set and the view is already there, as after a jump. Otherwise a later
                // call ends or rewinds the path through the branches below.
                if (0 == app.move_lop_flg[idx] && 0 == app.move_wait_time[idx] && app.move_pos_idx[idx] >= app.move_pos_cnt[idx] && app.view_x == app.view_object_x && app.view_y == app.view_object_y) {
                    move_chr_kill(app, chr);
                }
            } else if (0 != app.move_lop_flg[idx]) {
                // A looping path restarts from point 0 instead of ending; the last point's wait
                // has already run out by this time.
                app.move_pos_idx[idx] = 0;
            } else {
                move_chr_kill(app, chr);
            }
        }
    }

    /// <summary>
    /// Prepares the world map screen. It converts the stored world positions for the map_ply,
    /// map_ship, map_airship and otakara markers into mini-map pixels, and builds have_item_list,
    /// the visited places offered in the list.
    /// </summary>
    void world_map_show_init(GameLib app)
    {
        int i, j;
        int dat;

        // Image 1 loaded here is what world_map_show draws as the mini-map base when scr_flg[139]
        // is set.
        image_ptn_set_name(app, "set", 1, null, -1, KEY_DIR_17, 128);

        // dat is 0x7000 << 6 = 1835008, which is 28 * 65536, so each conversion is (world - 480) /
        // 28 - 1 plus the map origin. Example: a stored x of 3280 gives 2800 * 65536 / 1835008 =
        // 100, so x becomes the origin plus 99.
        dat = (0x7000 << 6);
        app.map_ply_x = (short)((game_disp_width - 640) / 2 + 65 + ((app.scr_hensu[220] - 480) * 65536) / dat - 1);
        app.map_ply_y = (short)((KEY_DIR_ANA_ALL) + ((app.scr_hensu[221] - 480) * 65536) / dat - 1);

        app.map_ship_x = (short)((game_disp_width - 640) / 2 + 65 + ((app.scr_hensu[222] - 480) * 65536) / dat - 1);
        app.map_ship_y = (short)((KEY_DIR_ANA_ALL) + ((app.scr_hensu[223] - 480) * 65536) / dat - 1);

        app.map_airship_x = (short)((game_disp_width - 640) / 2 + 65 + ((app.scr_hensu[93] - 480) * 65536) / dat - 1);
        app.map_airship_y = (short)((KEY_DIR_ANA_ALL) + ((app.scr_hensu[94] - 480) * 65536) / dat - 1);

        app.otakara_x = (short)((game_disp_width - 640) / 2 + 65 + ((app.scr_hensu[510] - 480) * 65536) / dat - 1);
        app.otakara_y = (short)((KEY_DIR_ANA_ALL) + ((app.scr_hensu[511] - 480) * 65536) / dat - 1);

        app.map_jump_flg = 0;

        // Only the map_ply marker is clamped. x is kept between origin + 4 and origin + 301. A y
        // above 356 is set to 350, and one below KEY_SENSOR_INIT is raised to KEY_SENSOR_INIT.
        if (app.map_ply_x > (game_disp_width - 640) / 2 + 65 + 297 + 4) {
            app.map_ply_x = (short)((game_disp_width - 640) / 2 + 65 + 297 + 4);
        } else if (app.map_ply_x < (game_disp_width - 640) / 2 + 65 + 4) {
            app.map_ply_x = (short)((game_disp_width - 640) / 2 + 65 + 4);
        }

        if (app.map_ply_y > 356) {
            app.map_ply_y = 350;
        } else if (app.map_ply_y < KEY_SENSOR_INIT) {
            app.map_ply_y = (KEY_SENSOR_INIT);
        }

        app.have_item_list_max = 0;

        // Each of the 10 places enters have_item_list at most once. A place is added when either
        // of its two map_bit_tbl entries is non-negative and the matching bit (entry + 1) read by
        // sint_bit_get from scr_hensu at 633 is set; the break stops a second add.
        // have_item_list_max ends as the entry count.
        for (i = 0; i < 10; i++) {
            for (j = 0; j < 2; j++) {
                if (map_bit_tbl[i][j] >= 0 && sint_bit_get(app, app.scr_hensu, 633, 3, map_bit_tbl[i][j] + 1) != 0) {
                    app.have_item_list[app.have_item_list_max++] = (short)i;
                    break;
                }
            }
        }

        // The list cursor and its first visible row restart at 0 on each call.
        app.itemIdx = 0;
        app.itemIdxSta = 0;
    }
    /// <summary>
    /// Draws the world map screen from the state world_map_show_init prepared. This covers the
    /// header, the mini map with visited points, markers and a crosshair on the selected place, and
    /// the place list with its scroll bar. Below that it draws either a legend or the enemy guide
    /// location, plus the warp confirmation. zukan_jump_flg selects guide mode, and japan selects
    /// the text language.
    /// </summary>
    void world_map_show(GameLib app)
    {
        int i;
        int tbl_max;
        int px, py;

        // The x offset splits the difference between 852 and game_disp_width evenly.
        // (game_disp_width - 640) / 2 does the same for the 640-wide layout that all later x
        // positions are based on.
        _drawImageNum(app, KEY_DIR_23, -((852 - game_disp_width) / 2), 0);

        window_draw(app, (game_disp_width - 640) / 2 + 159, 0, 332, 45, 128);

        __setColor(app, 0xFFFFFF);

        setHutiColor(app, 0);
        if (app.zukan_jump_flg == 0) {
            if (japan) {
                drawString_sub(app, "世界地図", (game_disp_width - 640) / 2 + 171, 10, 4);
            } else {
                drawString_sub(app, "World Map", (game_disp_width - 640) / 2 + 171, 10, 4);
            }
        } else {
            if (japan) {
                drawString_sub(app, "図　鑑", (game_disp_width - 640) / 2 + 171, 10, 4);
            } else {
                drawString_sub(app, "Enemy Guide", (game_disp_width - 640) / 2 + 171, 10, 4);
            }
        }

        draw_now_time(app, (game_disp_width - 640) / 2 + 313, 14);

        gradation(app, 4, 404, game_disp_width - 8, 72, 4950347, 1915420);
        window_draw(app, 0, 400, game_disp_width, 80, 8);

        __setColor(app, 1786511);
        if (app.scr_flg[139] != 0) {
            _drawImageNum(app, 1, (game_disp_width - 640) / 2 + 65 + 4, KEY_SENSOR_INIT);
        }

        // The mini map is drawn only when scr_flg[139] is set. The clip pushed here limits drawing
        // to the 304-by-304 frame and is popped at the end of the block.
        if (app.scr_flg[139] != 0) {
            setClipPush();
            setClip((game_disp_width - 640) / 2 + 65, KEY_DIR_ANA_ALL, 304, 304);
            clip_enable_flg = true;
            // The crosshair follows the selected list entry. have_item_list[itemIdx] picks a
            // place, mini_map_town_point maps it to a world_point_tbl row, and that row gives the
            // map-relative x and y. Four gradient bars then run from the frame edges to that
            // point.
            px = world_point_tbl[mini_map_town_point[app.have_item_list[app.itemIdx]]][0];
            px += (game_disp_width - 640) / 2 + 65;
            py = world_point_tbl[mini_map_town_point[app.have_item_list[app.itemIdx]]][1];
            py += KEY_DIR_ANA_ALL;

            gradation(app, px, KEY_SENSOR_INIT, 2, py - (KEY_DIR_ANA_ALL) - 4, 16732161, 16777067);
            gradation(app, px, py, 2, 350 - py, 16777067, 16732161);
            gradationV(app, (game_disp_width - 640) / 2 + 65 + 4, py, px - ((game_disp_width - 640) / 2 + 65) - 4, 2, 16732161, 16777067);
            gradationV(app, px, py, (game_disp_width - 640) / 2 + 65 + 300 - px, 2, 16777067, 16732161);

            // The last world_point_tbl row is left out of the loop. A row is drawn only if its bit
            // (row + 1) is set and both coordinates are non-negative. Column 2 picks the
            // point_col_tb colour row, drawn as nested squares of 10, 6 and 2 pixels.
            for (tbl_max = world_point_tbl.Length - 1, i = 0; i < tbl_max; i++) {
                if (0 != sint_bit_get(app, app.scr_hensu, 633, 3, i + 1) && 0 <= world_point_tbl[i][0] && 0 <= world_point_tbl[i][1]) {
                    __setColor(app, point_col_tb[world_point_tbl[i][2]][0]);
                    _fillRect((game_disp_width - 640) / 2 + 65 + world_point_tbl[i][0] - 4, KEY_DIR_ANA_ALL + world_point_tbl[i][1] - 4, 10, 10);
                    __setColor(app, point_col_tb[world_point_tbl[i][2]][2]);
                    _fillRect((game_disp_width - 640) / 2 + 65 + world_point_tbl[i][0] - 2, KEY_DIR_ANA_ALL + world_point_tbl[i][1] - 2, 6, 6);
                    __setColor(app, point_col_tb[world_point_tbl[i][2]][1]);
                    _fillRect((game_disp_width - 640) / 2 + 65 + world_point_tbl[i][0], KEY_DIR_ANA_ALL + world_point_tbl[i][1], 2, 2);
                }
            }

            // The ship and airship markers are clipped to the 300-by-300 map area with
            // draw_ptn_clip, while the otakara marker uses plain draw_ptn.
            if (app.scr_flg[KEY_SENSOR_INIT] != 0 && app.scr_flg[KEY_DIR_24] != 1) {
                draw_ptn_clip(app, 250, app.map_ship_x - KEY_DIR_MOVE, app.map_ship_y - KEY_DIR_MOVE, (game_disp_width - 640) / 2 + 65, KEY_DIR_ANA_ALL, 300, 300);
            }

            if (app.scr_flg[58] != 0 && app.scr_flg[KEY_DIR_24] != 2) {
                draw_ptn_clip(app, 249, app.map_airship_x - 10, app.map_airship_y - 8, (game_disp_width - 640) / 2 + 65, KEY_DIR_ANA_ALL, 300, 300);
            }

            if (app.scr_flg[77] != 0) {
                draw_ptn(app, 251, app.otakara_x - KEY_DIR_MOVE, app.otakara_y - KEY_DIR_MOVE);
            }

            // scr_hensu[227] selects the world_point_tbl row for the blinking marker; values
            // outside 0 to tbl_max - 1 draw nothing. Bit 1 of sysTim alternates between patterns
            // 207 and 208 every two ticks.
            if (app.zukan_jump_flg == 0 && app.scr_hensu[227] >= 0 && app.scr_hensu[227] < tbl_max) {
                px = world_point_tbl[app.scr_hensu[227]][0];
                py = world_point_tbl[app.scr_hensu[227]][1];
                draw_ptn_clip(app, 207 + ((app.sysTim & 2) >> 1), (game_disp_width - 640) / 2 + 65 + px - 10, KEY_DIR_ANA_ALL + py - 10, (game_disp_width - 640) / 2 + 65, KEY_DIR_ANA_ALL, 300, 300);
            }

            /* ●プレイヤの位置を表示する */
            i = app.sysTim & 3;
            // i comes from the low two bits of sysTim, so the marker cycles through colour rows 0
            // to 3 in the same nested-square style.
            __setColor(app, point_col_tb[i][0]);
            _fillRect(app.map_ply_x - 4, app.map_ply_y - 4, KEY_DIR_MOVE, KEY_DIR_MOVE);
            __setColor(app, point_col_tb[i][2]);
            _fillRect(app.map_ply_x - 2, app.map_ply_y - 2, 8, 8);
            __setColor(app, point_col_tb[i][1]);
            _fillRect(app.map_ply_x, app.map_ply_y, 4, 4);

            window_draw(app, (game_disp_width - 640) / 2 + 65, KEY_DIR_ANA_ALL, 304, 304, 8);
            clip_enable_flg = false;

            setClipPop();
        }

        drag_area_set(0, (game_disp_width - 640) / 2 + 388, -30, 372, 372, key_area_tbl6, 0, 80);
        // The six item_list_draw calls differ only in the string table, chosen by japan, and in
        // the argument after itemIdx. That argument is itemIdx when mnuFlg bit 1048576 is set with
        // a nonzero map_jump_flg, or when map_jump_flg is 2 or more, and -1 otherwise. itemIdxSta
        // is passed by ref, so the call can change it.
        if ((app.mnuFlg & 1048576) != 0 && app.map_jump_flg != 0) {
            if (japan) {
                item_list_draw(app, (game_disp_width - 640) / 2 + 388, KEY_DIR_ANA_ALL, 186, 68, 0, 80, app.have_item_list,
                    mini_map_str,
                    ref app.itemIdxSta, 4, app.have_item_list_max, 1, app.itemIdx, app.itemIdx, 10, -1);
            } else {
                item_list_draw(app, (game_disp_width - 640) / 2 + 388, KEY_DIR_ANA_ALL, 186, 68, 0, 80, app.have_item_list,
                    e_mini_map_str,
                    ref app.itemIdxSta, 4, app.have_item_list_max, 1, app.itemIdx, app.itemIdx, 10, -1);
            }
        } else if (app.map_jump_flg < 2) {
            if (japan) {
                item_list_draw(app, (game_disp_width - 640) / 2 + 388, KEY_DIR_ANA_ALL, 186, 68, 0, 80, app.have_item_list,
                    mini_map_str,
                    ref app.itemIdxSta, 4, app.have_item_list_max, 1, app.itemIdx, -1, 10, -1);
            } else {
                item_list_draw(app, (game_disp_width - 640) / 2 + 388, KEY_DIR_ANA_ALL, 186, 68, 0, 80, app.have_item_list,
                    e_mini_map_str,
                    ref app.itemIdxSta, 4, app.have_item_list_max, 1, app.itemIdx, -1, 10, -1);
            }
        } else {
            if (japan) {
                item_list_draw(app, (game_disp_width - 640) / 2 + 388, KEY_DIR_ANA_ALL, 186, 68, 0, 80, app.have_item_list,
                    mini_map_str,
                    ref app.itemIdxSta, 4, app.have_item_list_max, 1, app.itemIdx, app.itemIdx, 10, -1);
            } else {
                item_list_draw(app, (game_disp_width - 640) / 2 + 388, KEY_DIR_ANA_ALL, 186, 68, 0, 80, app.have_item_list,
                    e_mini_map_str,
                    ref app.itemIdxSta, 4, app.have_item_list_max, 1, app.itemIdx, app.itemIdx, 10, -1);
            }
        }

        // The scroll bar is driven by the same itemIdxSta, 4 and have_item_list_max values as the
        // list.
        draw_item_bar_sub(app, (game_disp_width - 640) / 2 + 2 + 612, 80, app.itemIdxSta, 4, app.have_item_list_max, 1, 248);

        __setColor(app, 0xFFFFFF);
        if (app.zukan_jump_flg == 0) {
            if (japan) {
                _drawString("町､村", (game_disp_width - 640) / 2 + 40 + 6, 370);
                _drawString("洞窟､森", (game_disp_width - 640) / 2 + 40 + 118, 370);
                _drawString("城､祠", (game_disp_width - 640) / 2 + 40 + 282, 370);
                _drawString("目的地", (game_disp_width - 640) / 2 + 40 + 454, 370);
            } else {
                _drawString("Settlement", (game_disp_width - 640) / 2 + 40 + 6, 370);
                _drawString("Dungeon", (game_disp_width - 640) / 2 + 40 + 118, 370);
                _drawString("Castle, Shrine", (game_disp_width - 640) / 2 + 40 + 282, 370);
                _drawString("Destination", (game_disp_width - 640) / 2 + 40 + 454, 370);
            }

            // Legend icons use point_col_tb rows 4 to 6 in the same nested-square style as the map
            // points, at x positions taken from setumei_ico_x.
            for (i = 0; i < 3; i++) {
                __setColor(app, point_col_tb[4 + i][0]);
                _fillRect((game_disp_width - 640) / 2 + setumei_ico_x[i] - 4, 376, 10, 10);
                __setColor(app, point_col_tb[4 + i][2]);
                _fillRect((game_disp_width - 640) / 2 + setumei_ico_x[i] - 2, 378, 6, 6);
                __setColor(app, point_col_tb[4 + i][1]);
                _fillRect((game_disp_width - 640) / 2 + setumei_ico_x[i], 380, 2, 2);
            }

            draw_ptn(app, 207 + ((app.sysTim & 2) >> 1), (game_disp_width - 640) / 2 + 449, 370);
        } else {
            setHutiColor(app, 0);
            if (japan) {
                drawStringCenter("-" + app.zukan_mon_name_tbl[app.itemIdxKeep] + "出現場所-", game_disp_width / 2, 412);
            } else {
                drawStringCenter("-" + app.zukan_mon_name_tbl[app.itemIdxKeep] + " Location-", game_disp_width / 2, 412);
            }
            // monster_dat_tbl[0][4] is a row index into both seisoku_point_name and
            // world_point_tbl, and -1 is shown as unknown. The circle around the point grows by 2
            // per call and wraps to 0 once it passes KEY_DIR_17.
            if (app.monster_dat_tbl[0][4] != -1) {
                if (japan) {
                    drawStringCenter(seisoku_point_name[app.monster_dat_tbl[0][4]], game_disp_width / 2, 444);
                } else {
                    drawStringCenter(e_seisoku_point_name[app.monster_dat_tbl[0][4]], game_disp_width / 2, 444);
                }
                px = world_point_tbl[app.monster_dat_tbl[0][4]][0];
                py = world_point_tbl[app.monster_dat_tbl[0][4]][1];
                __setColor(app, point_col_tb[4][0]);
                _fillRect((game_disp_width - 640) / 2 + 65 + px - 2, KEY_DIR_ANA_ALL + py - 2, 6, 6);
                __setColor(app, point_col_tb[4][2]);
                _fillRect((game_disp_width - 640) / 2 + 65 + px - 0, KEY_DIR_ANA_ALL + py - 0, 2, 2);

                alpha_mode = 0;
                app.circle_add_ang = 9;
                drawCircleHalf(app, (int)app.circle_size, (int)app.circle_size, (game_disp_width - 640) / 2 + 65 + px, KEY_DIR_ANA_ALL + py, 0, 0xFFFFFF, 0, 360);
                i3d_flush(app);
                app.circle_size += 2;
                if (app.circle_size > KEY_DIR_17) {
                    app.circle_size = 0;
                }
            } else {
                if (japan) {
                    drawStringCenter("不　明", game_disp_width / 2, 444);
                } else {
                    drawStringCenter("Unknown", game_disp_width / 2, 444);
                }
            }
        }

        if ((app.mnuFlg & 1048576) != 0) {
            __setColor(app, 0xFFFFFF);
            if (japan) {
                drawString_sub(app, "どこへ移動しますか?", (game_disp_width - 640) / 2 + 17 + 75, 412, 5);
            } else {
                drawString_sub(app, "Select a destination to warp to.", (game_disp_width - 640) / 2 + 17 + 75, 412, 5);
            }
        }

        draw_ptn(app, 275, (game_disp_width - 640) / 2 + 65, KEY_DIR_ANA_ALL);
        __setColor(app, 0xFFFFFF);
        // The confirmation appears only when mnuFlg has bit KEY_DIR_3 set and selMnu is 0.
        // map_jump_flg must also be 3, or be 1 with mnuFlg bit 1048576 set. It names the place
        // selected by itemIdx.
        if ((app.mnuFlg & KEY_DIR_3) != 0 && app.selMnu == 0) {
            if (app.map_jump_flg == 3 ||
                (0 != (app.mnuFlg & 1048576) && app.map_jump_flg == 1)
                ) {
                string s;
                if (japan) {
                    s = string.Format("{0}へワープしますか？", mini_map_str[app.have_item_list[app.itemIdx]]);

                } else {
                    s = string.Format("{0} is the destination?", e_mini_map_str[app.have_item_list[app.itemIdx]]);

                }
                // The string is drawn once before the full-screen fillRectPoly and the window,
                // then again at y 201 after them, so the later copy is the one on top.
                drawStringCenter(s, game_disp_width / 2, 207);
                fillRectPoly(0, 0, 0, game_disp_width, game_disp_height, 0, 1);
                window_draw(app, 0, 189, game_disp_width, 103, 128);
                __setColor(app, 0xFFFFFF);
                drawStringCenter(s, game_disp_width / 2, 201);
                yes_no_window(app, (game_disp_width - 640) / 2 + 91, 232, app.selAsk, 0);

            }
        } else {
            if (app.zukan_jump_flg == 0) {
                if (japan) {
                    drawStringCenter("一度訪れた場所の位置を確認する事が", game_disp_width / 2, 412);
                    drawStringCenter("出来ます(↑↓で場所を選択)", game_disp_width / 2, 444);
                } else {
                    drawStringCenter("Locations of previously visited places can be viewed", game_disp_width / 2, 412);
                    drawStringCenter("by using↑↓to select them from the list.", game_disp_width / 2, 444);
                }
            }
        }
        cock_waku_draw(app, 0);

    }

    /// <summary>
    /// Sets the stored position in scr_hensu 220 and 221 from the 1-based row worp_num of
    /// map_pos_tbl; world_map_show_init converts this position for the map_ply marker. Each value
    /// is multiplied by KEY_DIR_27 before halving, so odd products round toward zero, and the
    /// result is cut to short. A worp_num of 0 leaves the position unchanged.
    /// </summary>
    void set_map_pos(GameLib app, int worp_num)
    {
        if (0 == worp_num) {
            return;
        }
        app.scr_hensu[220] = (short)(map_pos_tbl[worp_num - 1][0] * KEY_DIR_27 / 2);
        app.scr_hensu[221] = (short)(map_pos_tbl[worp_num - 1][1] * KEY_DIR_27 / 2);
    }
    /// <summary>
    /// Rolls new encounter values. scr_hensu[637] gets a + random % c, and scr_flg[870] gets a
    /// value from b up to below scr_hensu[637], capped at 125. a, b and c come from constants when
    /// scr_hensu[267] is 0, with scr_flg[KEY_DIR_24] equal to 1 selecting the second set. Otherwise
    /// they come from row scr_hensu[267] of encount_hosuu_tbl.
    /// </summary>
    void encounter_init(GameLib app)
    {
        int a, b, c, d;
        int rate = 0;
        int hosei = 0;

        // hosei, a percentage from enco_hosei_get, applies only when enco_chk_flg is 1. Clearing
        // the flag means later calls use 0 until it is set again.
        if (app.enco_chk_flg == 1) {
            hosei = enco_hosei_get(app);
            app.enco_chk_flg = 0;
        }

        if (app.scr_hensu[267] == 0) {
            if (app.scr_flg[KEY_DIR_24] != 1) {
                // a and b grow by hosei percent with integer truncation, while c does not.
                // Example: a base of 40, b of 10 and hosei 50 give a = 60 and b = 15.
                a = KEY_DIR_22 + KEY_DIR_22 * hosei / 100;
                b = KEY_DIR_6 + KEY_DIR_6 * hosei / 100;
                c = KEY_DIR_12;
                if (rate != 9999) {
                    if (rate > 0) {
                        a = (a * (100 - rate) / 100);
                        b = (b * (100 - rate) / 100);
                        c = (c * (100 - rate) / 100);
                    } else if (rate < 0) {
                        rate *= -1;
                        a = (a * (100 + rate) / 100);
                        b = (b * (100 + rate) / 100);
                        c = (c * (100 + rate) / 100);
                    }
                    // c is kept at least 1 so the modulo in the random roll has a nonzero divisor.
                    if (c == 0)
                        c = 1;
                }

                // Continuing the example with c = 20 and non-negative random values,
                // scr_hensu[637] falls between 60 and 79. If it is 70, d = random % 55 + 15 lies
                // between 15 and 69.
                app.scr_hensu[637] = (short)(a + NextRandom(app) % c);
                d = (NextRandom(app) % (app.scr_hensu[637] - b)) + b;
                // The cap of 125 keeps d inside the sbyte range of scr_flg.
                if (d > 125)
                    d = 125;
                app.scr_flg[870] = (sbyte)d;

            } else {
                // Same computation as above, using the second constant set.
                a = KEY_DIR_ANA_ALL + KEY_DIR_ANA_ALL * hosei / 100;
                b = KEY_DIR_7 + KEY_DIR_7 * hosei / 100;
                c = KEY_DIR_8;
                if (rate != 9999) {
                    if (rate > 0) {
                        a = (a * (100 - rate) / 100);
                        b = (b * (100 - rate) / 100);
                        c = (c * (100 - rate) / 100);
                    } else if (rate < 0) {
                        rate *= -1;
                        a = (a * (100 + rate) / 100);
                        b = (b * (100 + rate) / 100);
                        c = (c * (100 + rate) / 100);
                    }
                    if (c == 0)
                        c = 1;
                }

                app.scr_hensu[637] = (short)(a + NextRandom(app) % c);
                d = (NextRandom(app) % (app.scr_hensu[637] - b)) + b;
                if (d > 125)
                    d = 125;
                app.scr_flg[870] = (sbyte)d;
            }
        } else {
            // In the table case, column 0 supplies the base a and column 1 the lower bound b, both
            // scaled by hosei; c is KEY_DIR_6.
            a = encount_hosuu_tbl[app.scr_hensu[267]][0] + encount_hosuu_tbl[app.scr_hensu[267]][0] * hosei / 100;
            b = encount_hosuu_tbl[app.scr_hensu[267]][1] + encount_hosuu_tbl[app.scr_hensu[267]][1] * hosei / 100;
            c = KEY_DIR_6;
            if (rate != 9999) {
                if (rate > 0) {
                    a = (a * (100 - rate) / 100);
                    b = (b * (100 - rate) / 100);
                    c = (c * (100 - rate) / 100);
                } else if (rate < 0) {
                    rate *= -1;
                    a = (a * (100 + rate) / 100);
                    b = (b * (100 + rate) / 100);
                    c = (c * (100 + rate) / 100);
                }
                if (c == 0)
                    c = 1;
            }
            app.scr_hensu[637] = (short)(a + NextRandom(app) % c);
            d = (NextRandom(app) % (app.scr_hensu[637] - b)) + b;
            if (d > 125)
                d = 125;
            app.scr_flg[870] = (sbyte)d;
        }

        // scr_hensu[631] is reset after every roll, whichever branch produced it.
        app.scr_hensu[631] = 0;
    }
}
