public partial class gameSystem {

    /// <summary>
    /// Builds the whole orb synthesis screen in one pass, back to front: backdrop and windows,
    /// title, the "Product" and "Fee" labels, a result or hint text, the orb list with scroll bar,
    /// then any dialog that covers it. The selGrp and selTyp values choose those dialogs, and japan
    /// chooses between the item_* and e_item_* tables throughout.
    /// </summary>
    private void orb_gousei_draw(GameLib app) {
        // Moves the image left by half of how far 852 exceeds the display width; for a width of
        // 640 the x is -106.
        _drawImageNum(app, KEY_DIR_23, -(852 - game_disp_width) / 2, 0);
        
        // (game_disp_width - 640) / 2 is the left margin of a centred 640-wide layout and offsets
        // most x values below; a 960-wide display gives 160, so this window starts at x 319.
        window_draw(app, (game_disp_width - 640) / 2 + 159, 0, 322, KEY_DIR_SC_UP, 128);
        gradation(app, 4, 404, game_disp_width - 8, 72, 4950347, 1915420);
        window_draw(app, 0, 400, game_disp_width, 80, 8);
        window_draw(app, 0, 299, game_disp_width, 108, 64);
        
        
        __setColor(app, 0xFFFFFF);
        setHutiColor(app, 0);
        if (japan) {
            drawString_sub(app, "魔石合成", (game_disp_width - 640) / 2 + 171, 10, 4);
            _drawString("合成後:", (game_disp_width - 640) / 2 + 188, 337);
            _drawString("合成費用:", (game_disp_width - 640) / 2 + 164, 365);
        } else {
            drawString_sub(app, "Orb Synthesis", (game_disp_width - 640) / 2 + 171, 10, 4);
            _drawString("Product:", (game_disp_width - 640) / 2 + 188, 337);
            _drawString("Fee:", (game_disp_width - 640) / 2 + 164, 365);    
        }
        // str starts as the first picked orb's name plus "and", and stays empty while selCurPos is
        // -1 (no first pick) or the list is empty.
        string str = string.Empty;
        if (app.selCurPos != -1 && app.have_item_list_max > 0) {
            if (japan) { str = string.Format("{0}と", item_nam_tbl[app.have_item_list[app.selCurPos]]); } 
            else       { str = string.Format("{0} and ", e_item_nam_tbl[app.have_item_list[app.selCurPos]]); }
        }
        // gousei_kekka_item of -1 means there is no product for the current pair; any other value
        // is an item index whose name and fee are shown.
        if (app.gousei_kekka_item != -1) {
            __setColor(app, 0xFF8000);
            if (japan) { _drawString(item_nam_tbl[app.gousei_kekka_item],   (game_disp_width - 640) / 2 + 284, 337); }
            else       { _drawString(e_item_nam_tbl[app.gousei_kekka_item], (game_disp_width - 640) / 2 + 284, 337); }
            
            // The product description only appears while selGrp is 0; the confirm and result
            // dialogs drawn later would cover this area anyway.
            if (app.selGrp == 0) {
                __setColor(app, 0xFFFFFF);
                // Descriptions are stored two lines per item, at item << 1 and (item << 1) + 1;
                // item 5 uses entries 10 and 11. Only the second line goes through get_pname_chg.
                if (japan) { _drawString(item_setumei_tbl[app.gousei_kekka_item << 1],       (game_disp_width - 640) / 2 + KEY_DIR_4, 411);
                             _drawString(get_pname_chg(app, item_setumei_tbl[(app.gousei_kekka_item << 1) + 1]), (game_disp_width - 640) / 2 + KEY_DIR_4, 443); }
                else       { _drawString(e_item_setumei_tbl[app.gousei_kekka_item << 1],     (game_disp_width - 640) / 2 + KEY_DIR_4, 411);
                             _drawString(get_pname_chg(app, e_item_setumei_tbl[(app.gousei_kekka_item << 1) + 1]), (game_disp_width - 640) / 2 + KEY_DIR_4, 443); }  
            }
            __setColor(app, 0xFF8000);
            // The fee digits end just left of x 428, where the "G" suffix is drawn, so the number
            // and unit sit side by side.
            draw_kazu_str(app, app.gousei_kingaku, 1, (game_disp_width - 640) / 2 + 428 - KEY_DIR_11, 365);
            if (japan) { _drawString("G", (game_disp_width - 640) / 2 + 428, 365); }
            else       { _drawString("G", (game_disp_width - 640) / 2 + 428, 365); }
        } else {
            // With no product there are three cases: a first orb is picked, so the pair must
            // differ in rank; no pick but orbs exist, so show the instructions; an empty list,
            // which is handled below at y 427.
            __setColor(app, 0xFFFFFF);
            if (app.selCurPos != -1) {
                if (japan) { _drawString("ランクが異なる魔石は",         (game_disp_width - 640) / 2 + KEY_DIR_4, 411);
                             _drawString("合成出来ません",             (game_disp_width - 640) / 2 + KEY_DIR_4, 443); } 
                else       { _drawString("Orbs of varying rank cannot be synthesized.", (game_disp_width - 640) / 2 + KEY_DIR_4, 411); }    
            } else if (app.have_item_list_max != 0) {
                if (japan) { _drawString("合成する同ランクの魔石を選択して下さい。", (game_disp_width - 640) / 2 + KEY_DIR_4, 411);
                             _drawString("※右上部ボタンで選択中の魔石の説明表示。", (game_disp_width - 640) / 2 + KEY_DIR_4, 443); } 
                else       { _drawString("Select orbs of the same rank to synthesize.", (game_disp_width - 640) / 2 + KEY_DIR_4, 411);
                             _drawString("※Press the Info button to view orb details.", (game_disp_width - 640) / 2 + KEY_DIR_4, 443); }
            }
        }
        // Registers the touch/drag region that covers the orb list before the list is drawn.
        drag_area_set(0, (game_disp_width - 640) / 2 + 51, KEY_DIR_8, 544, 328, key_area_tbl8, 0, KEY_DIR_ANA_ALL);
        // The first picked orb (selCurPos) is passed to the list so it is marked. Passing -1 marks
        // nothing while the player is still choosing the first orb.
        if (app.selCurPos != -1) {
            if (japan) { item_list_draw(app, (game_disp_width - 640) / 2 + KEY_DIR_ANA_ALL2, 71, 266, 74, 272, 76, app.have_item_list, item_nam_tbl, ref app.itemIdxSta, 6, app.have_item_list_max, 2, app.itemIdx, app.selCurPos, 9, -1); } 
            else       { item_list_draw(app, (game_disp_width - 640) / 2 + 51, 71, 266, 74, 272, 76, app.have_item_list, e_item_nam_tbl, ref app.itemIdxSta, 6, app.have_item_list_max, 2, app.itemIdx, app.selCurPos, 9, -1); }
        } else {
            if (japan) { item_list_draw(app, (game_disp_width - 640) / 2 + 51, 71, 266, 74, 272, 76, app.have_item_list, item_nam_tbl, ref app.itemIdxSta, 6, app.have_item_list_max, 2, app.itemIdx, -1, 9, -1); } 
            else       { item_list_draw(app, (game_disp_width - 640) / 2 + 51, 71, 266, 74, 272, 76, app.have_item_list, e_item_nam_tbl, ref app.itemIdxSta, 6, app.have_item_list_max, 2, app.itemIdx, -1, 9, -1); }
        }
        __setColor(app, 0xFFFFFF);
        
        // Once a first orb is picked and the pair gives a product, the orb under the cursor
        // (itemIdx) is appended. The centred line then reads "first and second".
        if (app.selCurPos != -1 && app.gousei_kekka_item != -1) {
            if (japan) { str += item_nam_tbl[app.have_item_list[app.itemIdx]]; }
            else       { str += e_item_nam_tbl[app.have_item_list[app.itemIdx]]; }    
        }
        drawStringCenter(str, game_disp_width / 2, 309);
        // An empty list gets its own centred notice in the description area in place of the hint
        // text.
        if (app.have_item_list_max == 0) {
            __setColor(app, 0xFFFFFF);
            if (japan) { drawStringCenter("合成可能な魔石がありません。", game_disp_width / 2, 427); } 
            else       { drawStringCenter("No orbs to synthesize!", game_disp_width / 2, 427); }
        }
        
        // Scroll bar for the list, driven by the same itemIdxSta that item_list_draw updates by
        // ref.
        draw_item_bar_sub(app, (game_disp_width - 640) / 2 + 2 + 612, 87, app.itemIdxSta, 3, app.have_item_list_max, 2, 182);
        // selGrp 1 dims the screen and asks for yes/no confirmation with selAsk as the cursor. Any
        // other non-zero value shows the created item and waits for input.
        if (app.selGrp != 0) {
            if (app.selGrp == 1) {
                fillRectPoly(0, 0, 0, game_disp_width, game_disp_height, 0, 1);
                window_draw(app, 0, 189, game_disp_width, 103, 128);
                __setColor(app, 0xFFFFFF);
                if (japan) { drawStringCenter("合成しますか？", game_disp_width / 2, 201); } 
                else       { drawStringCenter("Synthesize the following?", game_disp_width / 2, 201); }
                yes_no_window(app, (game_disp_width - 640) / 2 + 91, 232, app.selAsk, 0);
            } else {
                fillRectPoly(0, 0, 0, game_disp_width, game_disp_height, 0, 1);
                window_draw(app, 0, 189, game_disp_width, 103, 128);
                if (japan) { __setColor(app, 0xFFFF);
                             drawStringCenter(item_nam_tbl[app.gousei_kekka_item], game_disp_width / 2, 201);
                             __setColor(app, 0xFFFFFF);
                             drawStringCenter("が出来ました！", game_disp_width / 2, 244); }
                else       { __setColor(app, 0xFFFF);
                             drawStringCenter(e_item_nam_tbl[app.gousei_kekka_item], game_disp_width / 2, 201);
                             __setColor(app, 0xFFFFFF);
                             drawStringCenter(" was created!", game_disp_width / 2, 244); }
                // The pattern's y moves with curTim, so it animates from frame to frame. The key
                // request spans the whole display, so it covers the full screen.
                draw_ptn(app, 253, game_disp_width - KEY_DIR_15, 262 + app.curTim);
                sys_key_req(KEY_DIR_10, 0, 0, game_disp_width, game_disp_height, 1, 2);
            }
        }
        
        // The pattern and number in the title window come from scr_hensu through sint_get with
        // index 242.
        draw_ptn(app, 150, (game_disp_width - 640) / 2 + 159 + 162, 14);
        draw_kazu(app, sint_get(app, app.scr_hensu, 242), 1, (game_disp_width - 640) / 2 + 159 + 302, 14);
        // selTyp overlays are drawn last so they sit above everything, including a selGrp dialog.
        // 3 and 2 give the two error messages, and any other non-zero value shows the two
        // description lines of the orb under the cursor.
        if (app.selTyp != 0) {
            fillRectPoly(0, 0, 0, game_disp_width, game_disp_height, 0, 1);
            window_draw(app, 0, 189, game_disp_width, 103, 128);
            __setColor(app, 0xFFFFFF);
            if (app.selTyp == 3) {
                if (japan) { drawStringCenter("所持金が足りません!", game_disp_width / 2, 228); }
                else       { drawStringCenter("Not enough money!", game_disp_width / 2, 228); }
            } else if (app.selTyp == 2) {
                if (japan) { drawStringCenter("この魔石はこれ以上持てません!", game_disp_width / 2, 228); }
                else       { drawStringCenter("Cannot carry anymore orbs!", game_disp_width / 2, 228); }
            } else {
                __setColor(app, 0xFFFFFF);
                if (japan) { drawStringCenter(item_setumei_tbl[app.have_item_list[app.itemIdx] << 1], game_disp_width / 2, 201);    
                             drawStringCenter(item_setumei_tbl[(app.have_item_list[app.itemIdx] << 1) + 1], game_disp_width / 2, 244); } 
                else       { drawStringCenter(e_item_setumei_tbl[app.have_item_list[app.itemIdx] << 1], game_disp_width / 2, 201);    
                             drawStringCenter(e_item_setumei_tbl[(app.have_item_list[app.itemIdx] << 1) + 1], game_disp_width / 2, 244); }    
            }
            draw_ptn(app, 253, game_disp_width - KEY_DIR_15, 262 + app.curTim);
            sys_key_req(KEY_DIR_10, 0, 0, game_disp_width, game_disp_height, 1, 2);
        }
    }
    
    /// <summary>
    /// Maps a skill number to a group: 94 and above gives 4 and 0 to 93 gives 3. Negative numbers
    /// are divided by KEY_DIR_10 with C# truncation toward zero. The app argument is not read.
    /// </summary>
    private int get_mag_zoku(GameLib app, int skl_no) {
        int r = 0;
        if (skl_no >= 94) { r = 4; }
        else if (skl_no >= 0) { r = 3; } 
        else { r = skl_no / KEY_DIR_10; }
        return r;
    }
    
    /// <summary>
    /// Draws a character's battle face and, over it, an eye pattern and a mouth pattern clipped to
    /// the face's box. act_flg 0 draws only the base, 1 draws only the overlays, and other values
    /// draw both.
    /// </summary>
    private void btl_face_chg(GameLib app, int x, int y, int chr, int face_ptn, int e_type, int m_type, int wh_ofs, int act_flg) {
        int i, j, k, l;
        int[] wh_tbl = new int[10];
        
        // Each character owns 7 consecutive face patterns from 0x216. Character 1 with face_ptn 2
        // gives j = 534 + 2 + 7 = 543, and i = 2172, because all_ptn keeps four values per
        // pattern.
        j = 0x216 + face_ptn + chr * 7;
        i = j * 4;
        if (act_flg != 1) {
            if (wh_ofs == 0) {
                draw_ptn(app, j, x, y);
            } else {
                // A non-zero wh_ofs widens the source rectangle by wh_ofs and starts it wh_ofs / 2
                // earlier, so the face grows evenly on both sides. With wh_ofs 10 the left edge
                // moves 5 and the width grows 10.
                SprReqSub(all_img[app.all_idx[j]], x, y, app.all_ptn[i] - wh_ofs / 2, app.all_ptn[i + 1], app.all_ptn[i + 2] + wh_ofs, app.all_ptn[i + 3], 0, 0, 100, 100, 0, -1, 0, 100, 100);
            }
        }
        // k and l keep the unshifted draw position; the overlays use it as the clip origin.
        k = x; l = y;
        // wh_tbl is freshly allocated and all zero, so x and y simply move back by the low 16 bits
        // of the pattern's first two values. chr must stay within 0 to 4 so that (chr << 1) + 1
        // indexes the 10-entry table.
        x -= ((app.all_ptn[i] & 0xFFFF) - wh_tbl[chr << 1]);
        y -= ((app.all_ptn[i + 1] & 0xFFFF) - wh_tbl[(chr << 1) + 1]);
        if (act_flg != 0) {
            // e_type and m_type are 1-based, and 0 or below draws nothing. Eyes start at 0x232 +
            // chr * 8 and mouths 4 patterns later at 0x236 + chr * 8, inside the same 8-pattern
            // block per character.
            if (e_type > 0) { 
                draw_ptn_clip(app, 0x232 + chr * 8 + (e_type - 1), x + face_pos_tbl[chr][0] + wh_ofs / 2, y + face_pos_tbl[chr][1], k, l, app.all_ptn[i + 2] & 0xFFFF, app.all_ptn[i + 3] & 0xFFFF);            
            }
            if (m_type > 0) { 
                draw_ptn_clip(app, 0x236 + chr * 8 + (m_type - 1), x + face_pos_tbl[chr][2] + wh_ofs / 2, y + face_pos_tbl[chr][3], k, l, app.all_ptn[i + 2] & 0xFFFF, app.all_ptn[i + 3] & 0xFFFF);
            }
        }
    }
    
    /// <summary>
    /// Resets the per-action battle state before the character at btl_act_que_tbl[0] acts. It also
    /// does turn bookkeeping, clears flags and timers, and prepares a player's command menu.
    /// </summary>
    private void btl_data_ini(GameLib app) {
        app.ret_btl_pha_idx = 0;
        app.skillIdxSta = 0;
        app.moji_time = 0;
        app.btl_moji_flg = 0;
        app.selBtl = 5;
        app.selBtlBk = 5;
        app.other_flg = 0;
        app.btlemyTime = 0;
        int i;
        // When bit 4 of the actor's btl_chr_flg is clear, turn counting runs. When it is set, only
        // the combo counters may be reset, and only if the actor differs from the last one
        // recorded.
        if ((app.btl_chr_flg[btl_act_que_tbl[0]] & 4) == 0) {
            // During a combo (bcombo_ply_flg), players skip the turn bookkeeping and enemies still
            // get it. ev_atk_flg skips the per-character counts but not the btl_all_trun
            // increment.
            if (!app.bcombo_ply_flg || btl_act_que_tbl[0] >= btl_ply_max) {
                if (!app.ev_atk_flg) {
                    app.btl_chr_turn[btl_act_que_tbl[0]]++;
                    if (btl_act_que_tbl[0] >= btl_ply_max) {
                        // For these two scr_hensu[519] values, dead enemies gain a death turn only
                        // when enemy slot btl_ply_max + 1 acts. Otherwise they gain one when
                        // either of the first two enemy slots acts. btl_chr_death_turn is indexed
                        // from the first enemy, so i - btl_ply_max.
                        if (app.scr_hensu[519] == 0x59 || app.scr_hensu[519] == 0x5F) {
                            if (btl_act_que_tbl[0] == btl_ply_max + 1) { 
                                for (i = btl_ply_max; i < app.btl_chr_max; i++) {
                                    if (app.btl_chr_hp[i] <= 0) { app.btl_chr_death_turn[i - btl_ply_max] += 1; }
                                }
                            }
                        } else if (btl_act_que_tbl[0] == btl_ply_max || btl_act_que_tbl[0] == btl_ply_max + 1) {
                            for (i = btl_ply_max; i < app.btl_chr_max; i++) {
                                if (app.btl_chr_hp[i] <= 0) { app.btl_chr_death_turn[i - btl_ply_max] += 1; }
                            }
                        }
                    } else {
                        // Player turns add to the skill gauge and, with weapon 88 equipped, apply
                        // status 13 with value 200 through kyoutuu_stat_set.
                        bskill_gauge_add(app, (int)app.scr_hensu[0x10D + btl_act_que_tbl[0]], 10);                                //269
                        if (CheckChrWeapon(app, btl_act_que_tbl[0], 88) != 0) {
                            kyoutuu_stat_set(app, btl_act_que_tbl[0], 13, 0, 200, 0, 0);
                        }
                    }
                }
                if (!app.bcombo_ply_flg) {
                    app.btl_all_trun++;
                }
            }
            // The combo counters reset unless skl_combo_num_flg carries them over. An event attack
            // resets them even then.
            if (!app.skl_combo_num_flg || app.ev_atk_flg) {
                app.skl_combo_num = app.skl_combo_draw_num = app.skl_combo_draw_num_sub = 0;
            }
        } else if (app.keep_act_chr_idx != btl_act_que_tbl[0]) {
            if (!app.skl_combo_num_flg || app.ev_atk_flg) {
                app.skl_combo_num = app.skl_combo_draw_num = app.skl_combo_draw_num_sub = 0;
            }
        }
        // Stored so the next call can tell whether a flagged actor is new, as in the branch above.
        app.keep_act_chr_idx = (sbyte)btl_act_que_tbl[0];
        for (i = 0; i < 4; i++) {
            app.renkei_atk_clr_flg[i] = false;
        }
        for (i = 0; i < 10; i ++) {
            app.btl_req_wait_time[i] = 0;
        }
        // Damage tallies, overkill counts and stun tracking persist through a combo. Inside a
        // combo the animation and text timers restart at 5 instead.
        if (!app.bcombo_ply_flg) {
            for (i = 0; i < 10; i ++) {
                app.dam_keep_tbl[i] = 0;
                app.over_kill_num[i] = 0;
            }
            app.stan_hit_num = 0;
            app.keep_skl_no = 0;
            app.stan_chk_dam_idx = -1;
            app.btl_auto_flg_chg_chk_flg = app.subsuteyu_flg = false;
        } else {
           app.btlaniTime = (sbyte)(app.moji_time = 5);
        }
        app.btl_damage_point = 0;
        app.battle_efe_idx = -1;
        app.selUse = 0;
        app.itemIdx = app.itemIdxSta = 0;
        app.damage_wait = 0;
        app.ran_move_tag_tbl_idx = -1;
        app.ran_move_mode = 0;
        app.btl_move_wait = app.reflect_cnt = app.reflect_cnt_keep = 0;
        app.double_atk_death_time = -1;
        app.mov_chk_cnt = (sbyte)(app.efe_chk_cnt = 0);
        app.btlaniTime2 = -1;
        // All six steal slots are emptied: no item (-1) and an empty message.
        for (i = 0; i < 6; i++) { app.steal_item_no[i] = -1; app.steal_msg[i] = string.Empty; }
        app.sys_win_tim = app.rand_inori_no = 0;
        app.steal_msg_idx = app.chr_def_flg = 0;
        wait_ofs = 0;
        app.kibako_idx = app.dam_req_num = 0;
        app.dam_req_idx = -1;
        app.keep_snd_wait = app.keep_atk_wait = (sbyte)0;
        app.top_tag_idx = -1;
        app.ref_dam_pt = app.aven_flg = 0;
        
        // One chained assignment clears every listed flag to false, including the
        // skl_combo_num_flg and ev_atk_flg read earlier in this method.
        app.kibako_set_flg = app.kibako_open_flg = app.btl_menu_flg = app.atk_auto_flg = app.kaiwa_flg = app.inferno_flg = app.esc_win_flg = 
        app.death_set_flg = app.mahi_sleep_flg = app.dam_limit_flg = app.dam_ref_flg = app.heel_flg = app.ran_dam_flg = app.nor_atk_heel_flg = 
        app.tag_set_flg = app.nakama_kougeki_flg = app.fa_tuika_dam_flg = app.steal_msg_flg = app.semi_auto_flg = app.she_hit_flg = app.she_miss_flg = 
        app.jyogai_flg = atk_hit_draw_flg = app.skl_combo_num_flg = app.konran_tag_chg_flg = app.all_escape_flg = efe_chr_draw_flg = app.ane_dam_snd_flg = 
        app.ev_atk_flg = app.non_mov_flg = app.therion_hit_flg = app.shuffle_flg = app.atk_tuigeki_flg = app.skl_hatudou_miss_flg = app.non_chr_mode_flg = 
        app.half_dam_hit_flg = app.rand_dam_req_flg = false;
        app.item_show_mode = 0;
        // Only players get a command menu. When bit 0x40000000 of btl_chr_flg2 is clear, the menu
        // starts on selBtl (just set to 5). When it is set, a simpler selection is initialised and
        // selBtlBk returns to 5.
        if (btl_act_que_tbl[0] < btl_ply_max) {
            if ((app.btl_chr_flg2[btl_act_que_tbl[0]] & 0x40000000) == 0) {
                sel_ctrl_sub_init(app, 2, app.selBtl, 6, 3, 1);
            } else {
                sel_ctrl_init(app, 1, 0, 1);
                app.selBtlBk = 5;
            }
        }
        // The battle log is cleared only when btl_msg_log_time is negative and the call is not
        // mid-combo.
        if (app.btl_msg_log_time < 0 && !app.bcombo_ply_flg) {
            btl_msg_log_clear(app);
        }
        for (i = 0; i < 10; i++) {
            one_draw_efe_idx[i][0] = one_draw_efe_idx[i][1] = -1;
        }
        app.ply_stat_draw_flg = 1;
    }
    
    /// <summary>
    /// Queues a damage popup for idx and returns what dam_draw_req returns. n defaults to KEY_DIR_7
    /// and is replaced by a non-zero dam_flg. Damage is passed negated, so a positive hit goes in
    /// as a negative value.
    /// </summary>
    private int dam_draw_req_sub(GameLib app, int idx, int dam, int wait, int dam_flg) {
        int n = KEY_DIR_7;
        if (dam_flg != 0) { n = dam_flg; }
        
        // Overkill display: a marker entry goes in at wait and the number follows 4 frames later.
        // This is skipped for an enemy when scr_hensu[519] is 0x7C.
        if (app.over_kill_num[idx] != 0 && dam > 0) {
            if (app.scr_hensu[519] != 0x7C || idx < btl_ply_max) {
                dam_draw_req(app, idx, 0, KEY_DIR_6, 6, wait);
                if (idx < btl_ply_max) {
                    // Players show a tenth of the damage with a minimum of 1: 25 shows 2 and 7
                    // shows 1. This branch returns dam unchanged, not dam_draw_req's result.
                    int damage = (int)dam / 10;
                    if (damage == 0) { damage = 1; }
                    dam_draw_req(app, idx, damage * -1, KEY_DIR_5, 7, wait + 4);
                } else {
                    dam = dam_draw_req(app, idx, dam * -1, n, 7, wait + 4);
                }
                return dam;
            }
        }
        // Negative dam (healing) always uses style 0, overriding dam_flg.
        if (dam < 0) { n = 0; }
        dam = dam_draw_req(app, idx, dam * -1, n, 7, wait);
        
        return dam;
    }
    
    /// <summary>
    /// Applies a bundle of statuses to idx with btl_status_set at strength 100. attack_hit_flg is
    /// cleared before each call and read after it, so each stat_counter_set reflects only that
    /// call. mode 0 uses counter values 5 and 8, and any other mode uses 4 and 4.
    /// </summary>
    private void all_stat_set(GameLib app, int idx, int mode) {
        int x = 5, y = 8;
        if (mode != 0) { x = y = 4; }
        app.attack_hit_flg = false;
        btl_status_set(app, idx, 9, 100);
        if (app.attack_hit_flg) { 
            stat_counter_set(app, idx, 1, x, y);
        }
        app.btl_chr_flg2[idx] |= 4;
        // -0x8000 as an int is 0xFFFF8000, so this sets bit 15 and every higher bit of
        // btl_chr_stat.
        app.btl_chr_stat[idx] |= -0x8000;
        stat_counter_set(app, idx, KEY_DIR_7, 5, 5);
        // The remaining statuses apply only while btl_esc_flg is set, to players, or when mode is
        // non-zero.
        if (app.btl_esc_flg || idx < btl_ply_max || mode != 0) {
            // In mode 0 the next two statuses are always attempted. Otherwise each needs its own
            // random roll under KEY_DIR_ANA_ALL, so NextRandom is drawn only in the non-zero
            // modes.
            if (mode == 0 || NextRandom(app) % 100 < KEY_DIR_ANA_ALL) {
                app.attack_hit_flg = false;
                btl_status_set(app, idx, KEY_DIR_MOVE, 100);
                if (app.attack_hit_flg) { stat_counter_set(app, idx, 4, x, y);
                                          // Landing this status, or the KEY_DIR_0 one below, also
                                          // sets 0x40000 in btl_chr_flg.
                                          app.btl_chr_flg[idx] |= 0x40000; }
            }
            if (mode == 0 || NextRandom(app) % 100 < KEY_DIR_ANA_ALL) {
                app.attack_hit_flg = false;
                btl_status_set(app, idx, 10, 100);
                if (app.attack_hit_flg) { stat_counter_set(app, idx, 2, x, y); }
            }
            app.attack_hit_flg = false;
            btl_status_set(app, idx, KEY_DIR_0, 100);
            if (app.attack_hit_flg) { stat_counter_set(app, idx, 5, x, y);
                                      app.btl_chr_flg[idx] |= 0x40000; }
            app.attack_hit_flg = false;
            btl_status_set(app, idx, 14, 100);
            if (app.attack_hit_flg) { stat_counter_set(app, idx, 6, x, y); }
        }
    }
    
    /// <summary>
    /// Lowers the four parameters 4 to 7 of idx by dat when NextRandom(app) % 100 is below rnd. The
    /// entries are staggered 3 frames apart (wait, +3, +6, +9). On success attack_hit_flg is set
    /// true; on failure it is left as it was, so callers clear it first.
    /// </summary>
    private void para_all_down_set(GameLib app, int idx, int dat, int rnd, int wait, int mode) {
        if (NextRandom(app) % 100 < rnd) {
            int ofs = -40;
            // The popup offset is -40, or -20 for an enemy while btl_esc_flg is clear.
            if (!app.btl_esc_flg && idx >= btl_ply_max) { ofs = -20; }
            int n = dat * -1;
            para_chg_dat_set(app, idx, n, wait,         4, 5, 8, 15, ofs, 1);
            para_chg_dat_set(app, idx, n, wait + 3,     5, 5, 8, 16, ofs, 1);
            para_chg_dat_set(app, idx, n, wait + 6,     6, 5, 8, 17, ofs, 1);
            para_chg_dat_set(app, idx, n, wait + 9,     7, 5, 8, 18, ofs, 1);
            app.attack_hit_flg = true;
        }
    }
    
    /// <summary>
    /// Raises parameters 0 to 3 by dat with the same 3-frame stagger as para_all_down_set. There is
    /// no random roll, and attack_hit_flg is not touched.
    /// </summary>
    private void para_all_up_set(GameLib app, int idx, int dat, int wait) {
        para_chg_dat_set(app, idx, dat, wait,       0, 5, 8, 11, KEY_DIR_27, 1);
        para_chg_dat_set(app, idx, dat, wait + 3,   1, 5, 8, 12, KEY_DIR_27, 1);
        para_chg_dat_set(app, idx, dat, wait + 6,   2, 5, 8, 13, KEY_DIR_27, 1);
        para_chg_dat_set(app, idx, dat, wait + 9,   3, 5, 8, 14, KEY_DIR_27, 1);
    }
    
    /// <summary>
    /// Returns 1 by default. It returns 0 only for a player with accessory 218 equipped, and only
    /// while jskl_set_flg or battle_flg is set; enemies always get 1.
    /// </summary>
    private int fly_down_chk(GameLib app, int idx) {
        int r = 1;
        if (app.jskl_set_flg || app.battle_flg) {
            if (idx < btl_ply_max && ace_soubi_chk(app, idx, 218) != 0) {
                r = 0;
            }
        }
        return r;
    }
    
    /// <summary>
    /// Returns 1 when idx avoids the current skill; a skill whose entry 8 equals KEY_DIR_28 is
    /// never avoided. The checks run in order, so the armor-166 roll and its log message happen
    /// only when both flag checks fail.
    /// </summary>
    private int ace_shade_chk(GameLib app, int idx) {
        int r = 0;
        if (skill_data_tbl[app.skillIdxSta][8] != KEY_DIR_28) {
            // 540672 is the mask 0x84000; either bit in btl_chr_flg counts.
            if ((app.btl_chr_flg[idx] & 540672) != 0) {
                r = 1;
            } else if ((app.btl_chr_flg[idx] & 0x1000000) != 0 && app.btl_com_dat == 2) {
                r = 1;
            } else if (CheckChrArmor(app, idx, 166) != 0 && NextRandom(app) % 100 < KEY_DIR_7) {
                r = 1;
                item_kouka_msg_set(app, 166, 1);
            }
        }
        return r;
    }
    
    /// <summary>
    /// Logs an "item's effect triggered" line with message style 14. Mode non-zero uses
    /// btl_msg_log_set2, and mode 0 uses btl_msg_log_set with an empty second line.
    /// </summary>
    private void item_kouka_msg_set(GameLib app, int item_no, int mode) {
        string str;
        if (japan) { str = string.Format("{0}の効果発動！", item_nam_tbl[item_no]); } 
        else       { str = string.Format("{0}'s effects unleashed!", e_item_nam_tbl[item_no]); }
        if (mode != 0) {
            btl_msg_log_set2(app, str, 14);
        } else {
            btl_msg_log_set(app, str, string.Empty, 14);
        }
    }
    
    /// <summary>
    /// Lets other players join the actor's attack on tag and returns how many joined. Each joiner
    /// must be alive, be neither the actor nor tag, have the status and flag masks clear, vector 0
    /// and accessory 247, and pass a KEY_DIR_27 percent roll.
    /// </summary>
    private int renkei_set(GameLib app, int tag) {
        int i, r = 0;
        short bak = app.other_flg;
        sbyte bak_wait = app.atk_btl_wait;
        // Joiners are spaced by atk_btl_wait, starting at 6 and growing by 4 per joiner. Each
        // joiner moves at the wait minus 2, so the first moves at 4 and the second at 8.
        app.atk_btl_wait = 6;
        for (i = 0; i < btl_ply_max; i++) {
            if (i != btl_act_que_tbl[0] && app.btl_chr_hp[i] > 0 && (app.btl_chr_stat[i] & 15360) == 0 && ace_soubi_chk(app, i, 247) != 0 && (app.btl_chr_flg2[i] & 1074266112) == 0 && tag != i && app.btl_chr_vector[i] == 0 && (app.btl_chr_flg[i] & 655360) == 0 && NextRandom(app) % 100 < KEY_DIR_27) {
                app.btl_chr_flg2[i] |= 524288;
                // SYS_KEY_BUTTON_ON ^ -1 is that bit's complement. Clearing it before atk_hit_chk
                // means a set bit afterwards came from this joiner's check and is copied to
                // renkei_atk_clr_flg.
                app.other_flg &= (SYS_KEY_BUTTON_ON ^ -1);
                atk_hit_chk(app, i, tag, 2);
                app.renkei_atk_hit_flg[i] = app.attack_hit_flg;
                app.renkei_atk_clr_flg[i] = false;
                if ((app.other_flg & SYS_KEY_BUTTON_ON) != 0) {
                    app.renkei_atk_clr_flg[i] = true;
                }
                app.renkei_atk_chr_idx[i] = (sbyte)tag;
                if (app.attack_hit_flg && !app.btl_auto_flg_chg_chk_flg && app.sys_save[9] == 1 && !app.btl_auto_flg) {
                    app.battle_efe_idx = (short)btl_nor_atk_efe_set(app, i, tag + 1);
                    chr_mov_req_tbl_sub(app, i, 0, tag + 1, app.atk_btl_wait - 2);
                } else {
                    chr_mov_req_tbl_sub(app, i, 1, tag + 1, 0);
                }
                r++;
                app.atk_btl_wait += 4;
            }
        }
        // other_flg returns to its value from before the loop, so the actor's own
        // renkei_atk_clr_flg below reads that value, not a joiner's. attack_hit_flg is then forced
        // true regardless of the joiners' results.
        app.other_flg = bak;
        app.attack_hit_flg = true;
        
        if (r != 0) {
            // &= -3 clears bit value 2 of the actor's btl_chr_flg. The actor is marked with the
            // same 524288 bit as the joiners and moves at wait 0, ahead of them.
            app.btl_chr_flg[btl_act_que_tbl[0]] &= -3;
            app.btl_chr_flg2[btl_act_que_tbl[0]] |= 524288;
            app.renkei_atk_clr_flg[btl_act_que_tbl[0]] = false;
            if ((app.other_flg & SYS_KEY_BUTTON_ON) != 0) {
                app.renkei_atk_clr_flg[btl_act_que_tbl[0]] = true;
            }
            if (!app.btl_auto_flg_chg_chk_flg && app.sys_save[9] == 1 && !app.btl_auto_flg) {
                app.battle_efe_idx = (short)btl_nor_atk_efe_set(app, btl_act_que_tbl[0], tag + 1);
                chr_mov_req_tbl_sub(app, btl_act_que_tbl[0], 0, tag + 1, 0);
            } else {
                chr_mov_req_tbl_sub(app, btl_act_que_tbl[0], 1, tag + 1, 0);
            }
            app.other_flg &= (SYS_KEY_BUTTON_ON ^ -1);
        }
        // atk_btl_wait is restored so the staggering does not leak into later attacks.
        app.atk_btl_wait = bak_wait;
        return r;
    }
    
    /// <summary>
    /// Applies weapon and accessory modifiers to a normal attack's damage in a long, then caps it
    /// with damage_counter_stop and returns at least 1. Only the first matching weapon in the chain
    /// applies; the accessory step applies after it.
    /// </summary>
    private int nor_atk_dam_chk_chk(GameLib app, int idx, int tag, int damage) {
        int i;
        long tmp2 = damage;
        if ((app.btl_chr_flg2[idx] & 8192) != 0) {
            // The tens digit of btl_chr_hp_write is the multiplier: 1234 gives 34 / 10 = 3, so
            // damage triples, and a digit of 0 zeroes it.
            tmp2 *= (app.btl_chr_hp_write[idx] % 100 / 10);
        }
        if (CheckChrWeapon(app, idx, 64) != 0) {
            // The hundreds digit of current HP minus 5 is the factor. HP 1734 gives 2, so tmp2 / 2
            // * 2 is added, about doubling. A digit of 5 changes nothing, 3 divides by 2, and 0
            // sets the damage to 1.
            i = app.btl_chr_hp[idx] % 1000 / 100 - 5;
            if (i == -5) { tmp2 = 1; }
            else if (i >= 0) { tmp2 += (tmp2 / 2 * i); }
            else { tmp2 /= i * -1; }
        } else if (CheckChrWeapon(app, idx, 66) != 0) {
            if (tag >= btl_ply_max) {
                if (app.btl_mst_zoku[tag - btl_ply_max] == 5 && (app.btl_chr_flg2[tag] & 4) != 0) {
                    tmp2 *= (long)3;
                }
            }    
        } else if (CheckChrWeapon(app, idx, 70) != 0) {
            if (tag >= btl_ply_max) {
                if (app.btl_mst_zoku[tag - btl_ply_max] == 2 || app.btl_mst_zoku[tag - btl_ply_max] == 1 || app.btl_mst_zoku[tag - btl_ply_max] == 4) {
                    tmp2 += tmp2;
                }
            }
        } else if (CheckChrWeapon(app, idx, 72) != 0) {
            // Half the damage scaled by the share of HP left: 100 damage at 50 of 200 HP gives 50
            // * 50 / 200 = 12.
            tmp2 = (tmp2 >> 1) * app.btl_chr_hp_write[idx] / app.btl_chr_hp_max[idx];
        } else if (CheckChrWeapon(app, idx, 73) != 0) {
            tmp2 *= (app.chr_kill_cnt + 1);
        } else if (CheckChrWeapon(app, idx, 87) != 0 || CheckChrWeapon(app, idx, 88) != 0) {
            // 250 / 100 scales by 2.5, so 100 becomes 250.
            tmp2 = tmp2 * 250 / 100;
        } else if (CheckChrWeapon(app, idx, 90) != 0) {
            tmp2 *= (long)6;
        } else if (CheckChrWeapon(app, idx, 92) != 0) {
            // The counter persists in app, so each hit with weapon 92 adds another 20%; at a count
            // of 3 the damage rises 60%.
            app.nor_atk_hit_chk++;
            tmp2 += tmp2 * app.nor_atk_hit_chk / (long)5;
        } else if (CheckChrWeapon(app, idx, 94) != 0) {
            if (tag >= btl_ply_max && app.btl_mst_zoku[tag - btl_ply_max] == 3) {
                tmp2 *= 3;
            }
        } else if (CheckChrWeapon(app, idx, 111) != 0) {
            // Only even damage is doubled, and only then is the item message logged.
            if ((tmp2 & 1) == 0) {
                tmp2 += tmp2;
                item_kouka_msg_set(app, 111, 0);
            }
        } else if (CheckChrWeapon(app, idx, 117) != 0) {
            if (tag >= btl_ply_max && app.btl_mst_zoku[tag - btl_ply_max] == 3) {
                tmp2 <<= 2;
            }
        } else if (CheckChrWeapon(app, idx, 137) != 0) {
            if (NextRandom(app) % 100 < KEY_DIR_ANA_ALL) {
                tmp2 *= (long)6;
            } else {
                tmp2 /= (long)6;
            }
        }
        // The value ace_soubi_chk returns sets the multiplier (value + 1). Accessory 237 then
        // scales by the share of HP remaining and 238 by the share missing, so 238 at full HP
        // yields 0 before damage_counter_stop.
        if (ace_soubi_chk(app, idx, 237) != 0) {
            tmp2 *= ace_soubi_chk(app, idx, 237) + 1;
            tmp2 = tmp2 * app.btl_chr_hp_write[idx] / app.btl_chr_hp_max[idx];
        } else if (ace_soubi_chk(app, idx, 238) != 0) {
            tmp2 *= (ace_soubi_chk(app, idx, 238) + 1);
            tmp2 = tmp2 * (app.btl_chr_hp_max[idx] - app.btl_chr_hp_write[idx]) / app.btl_chr_hp_max[idx];
        }
        // The long result is cast back to int before damage_counter_stop applies its limit.
        damage = (int)tmp2;
        damage = damage_counter_stop(app, damage, 0);
        // Any result of zero or below is raised to 1, so a normal hit always deals damage.
        if (damage <= 0) { damage = 1; }
        return damage;
    }
}
