public partial class gameSystem
{
    /// <summary>
    /// Keeps the mini-map scroll origin inside the scroll range, works out how many cells fit and
    /// how to centre them, then draws a 104-pixel framed window in one of four corners chosen by
    /// sys_save[10] % 4. It returns before drawing when sys_save[10] is 8 or more, when it is 4 to
    /// 7 while mini_map_wait is still counting, or when efe_draw_flg is set. The wait is
    /// decremented before that test, so each call uses up one tick even when nothing is drawn.
    /// </summary>
    private void mini_map_draw(GameLib app)
    {
        int ii, jj;
        // Window origins as {x, y}, indexed by sys_save[10] % 4. Entries 1 and 2 sit 104 pixels in
        // from the right edge, and entries 2 and 3 sit 104 pixels up from the bottom edge, so the
        // whole window stays on screen.
        int[][] pos_tbl = new int[][] {
            new int[] {0,             KEY_DIR_ASTER},
            new int[] {game_disp_width - 104,KEY_DIR_ASTER},
            new int[] {game_disp_width - 104,game_disp_height - 104},
            new int[] {0,             game_disp_height - 104}
        };
        int px,py;
        int size_x,size_y;

        // Clamps mini_scr_x so the viewed span mini_scr_put_dot_size_x stays within
        // scr_min_x..scr_max_x; for example, with min 0, max 1000, span 400 and x 700, x becomes
        // 600. If the range is smaller than the span, the origin falls back to scr_min_x instead
        // of going below it.
        if (app.mini_scr_x < app.scr_min_x)
        {
            app.mini_scr_x = app.scr_min_x;
        }
        else if (app.mini_scr_x > app.scr_max_x - app.mini_scr_put_dot_size_x)
        {
            if (app.scr_max_x - app.mini_scr_put_dot_size_x < 0)
            { 
                app.mini_scr_x = app.scr_min_x; 
            }
            else if (app.scr_max_x - app.mini_scr_put_dot_size_x < app.scr_min_x)
            {
                app.mini_scr_x = app.scr_min_x; 
            }
            else
            {
                app.mini_scr_x = app.scr_max_x - app.mini_scr_put_dot_size_x;
            }
        }
        // Same clamp on the vertical axis, using the y range and span.
        if (app.mini_scr_y < app.scr_min_y)
        {
            app.mini_scr_y = app.scr_min_y;
        }
        else if (app.mini_scr_y > app.scr_max_y - app.mini_scr_put_dot_size_y)
        {
            if (app.scr_max_y - app.mini_scr_put_dot_size_y < 0)
            { 
                app.mini_scr_y = app.scr_min_y; 
            }
            else if (app.scr_max_y - app.mini_scr_put_dot_size_y < app.scr_min_y )
            { 
                app.mini_scr_y = app.scr_min_y; 
            }
            else
            { 
                app.mini_scr_y = app.scr_max_y - app.mini_scr_put_dot_size_y;
            }
        }

        // px and py are centring offsets in mini-map cells; they stay zero unless the map is
        // smaller than the mini-map area.
        px = py = 0;
        size_x = app.mini_scr_put_size_x;
        size_y = app.mini_scr_put_size_y;

        // When the scroll range holds fewer cells than the mini-map shows, the drawn width shrinks
        // to that count and is centred. For example, a put size of 48 and a range of 640 with
        // 32-pixel cells give 20 cells and px = (48 - 20) >> 1 = 14, because subtraction binds
        // tighter than the shift.
        if ((app.scr_max_x - app.scr_min_x) / app.map_cel_size < size_x)
        {
            size_x = (app.scr_max_x - app.scr_min_x) / app.map_cel_size;
            px = app.mini_scr_put_size_x - size_x >> 1;
        }
        if ((app.scr_max_y - app.scr_min_y) / app.map_cel_size < size_y)
        {
            size_y = (app.scr_max_y - app.scr_min_y) / app.map_cel_size;
            py = app.mini_scr_put_size_y - size_y >> 1;
        }

        if (app.mini_map_wait > 0)
        {
            app.mini_map_wait--;
        }

        if (app.sys_save[10] >= 8 || (app.sys_save[10] >= 4 && app.mini_map_wait > 0 || app.efe_draw_flg != 0))
        {
            return;
        }

        ii = pos_tbl[app.sys_save[10] % 4][0];
        jj = pos_tbl[app.sys_save[10] % 4][1];
        // The frame is drawn first and the interior is then filled with colour 0, leaving a
        // 4-pixel border on each side.
        window_draw(app, ii, jj, 104, 104, 8);

        __setColor(app, 0);
        _fillRect(ii + 4, jj + 4, 96, 96);

        // The pixel origin is divided by map_cel_size to give cell coordinates. The screen
        // position is halved plus 2 because mini_map_write doubles positions again, so ii = 100
        // becomes 52, which is drawn at 104, 4 pixels inside the frame.
        mini_map_write(app, app.map_rewrite_flg, app.mini_scr_x / app.map_cel_size, app.mini_scr_y / app.map_cel_size, size_x, size_y, (ii / 2) + 2, (jj / 2) + 2, px, py);
        // Pattern 274 is drawn after the map so it overlays it.
        draw_ptn(app, 274, ii, jj);
    }

    /// <summary>
    /// Blits a window of the prebuilt mini-map image KEY_DIR_29, then a 4x4 marker for character
    /// v2_scr_chr. Positions arrive in half-pixel units and are doubled on output. scr_hensu[267]
    /// chooses the scale: when it is zero, the source offset is sx*4 and the marker moves 2 units
    /// per cell; otherwise the offset is sx*2 and the marker moves 1 unit per cell. Nothing is
    /// drawn while map_size_x is 0.
    /// </summary>
    private void mini_map_write(GameLib app, int mode, int sx, int sy, int sizex, int sizey, int map_px, int map_py, int ofx, int ofy)
    {
        int gxs = KEY_DIR_ASTER;
        int gys = KEY_DIR_ASTER;


        if (app.map_size_x == 0)
        {
            return;
        }

        // In the nonzero scale mode, the cell window is trimmed so it ends at scr_max_x /
        // map_cel_size. For example, with a last cell of 50 and sx = 40, gxs becomes 10 whenever
        // sx + gxs would pass 50.
        if (app.scr_hensu[267] != 0)
        {
            if (sx + gxs > (app.scr_max_x / app.map_cel_size))
            {
                gxs = ((app.scr_max_x / app.map_cel_size)) - sx;
            }
            if (sy + gys > (app.scr_max_y / app.map_cel_size))
            {
                gys = ((app.scr_max_y / app.map_cel_size)) - sy;
            }
        }
        // The half texture offset applies only to this blit and is reset to 0 straight after, so
        // later draws use the normal offset.
        set_tex_pofs(1f/2f);
        if (app.scr_hensu[267] == 0) IdrawImageNumCut(KEY_DIR_29, (map_px + ofx) * 2, (map_py + ofy) * 2, sx * 4, sy * 4, gxs * 2, gys * 2);
        else IdrawImageNumCut(KEY_DIR_29, (map_px + ofx) * 2, (map_py + ofy) * 2, sx * 2, sy * 2, gxs * 2, gys * 2);
        set_tex_pofs(0);

        if (app.map_stop_err_flg != 0) __setColor(app, 0x413019);
        __setColor(app, 0xff0000);
        // The marker takes the character's pixel position, turns it into cells, makes it relative
        // to sx, scales it, adds the map and centring offsets, then doubles the result. For
        // example, gchr_x 640 with 32-pixel cells and sx 10 gives cell 20, relative 10, times 2 =
        // 20, plus map_px + ofx, all times 2.
        if (app.scr_hensu[267] == 0)
        {
            _fillRect(((app.gchr_x[app.v2_scr_chr] / app.map_cel_size - sx) * 2 + map_px + ofx) * 2, ((app.gchr_y[app.v2_scr_chr] / app.map_cel_size - sy) * 2 + map_py + ofy) * 2, 4, 4);
        }
        else
        {
            _fillRect(((app.gchr_x[app.v2_scr_chr] / app.map_cel_size - sx) * 1 + map_px + ofx) * 2, ((app.gchr_y[app.v2_scr_chr] / app.map_cel_size - sy) * 1 + map_py + ofy) * 2, 4, 4);
        }
    }

    /// <summary>
    /// Stores mode in bits 6 and 7 of every map_ex_data cell covering the rectangle, keeping the
    /// low six bits. A width or height smaller than KEY_DIR_27 gives zero iterations, so nothing is
    /// marked.
    /// </summary>
    private void mini_map_point_set(GameLib app, int x, int y, int size_x, int size_y, int mode)
    {
        int ii, jj;

        if (app.scr_hensu[267] == 0)
        {
            // When scr_hensu[267] is zero, there is one map_ex_data cell per KEY_DIR_27 pixels in
            // each direction.
            for (ii = 0; ii < (size_x / KEY_DIR_27); ii++)
            {
                for (jj = 0; jj < (size_y / KEY_DIR_27); jj++)
                {
                    // Masking with 63 clears bits 6 and 7 first, so the new mode replaces an
                    // earlier mark instead of being ORed into it.
                    app.map_ex_data[(x / KEY_DIR_27) + ii][(y / KEY_DIR_27) + jj] &= (63);
                    app.map_ex_data[(x / KEY_DIR_27) + ii][(y / KEY_DIR_27) + jj] |= (sbyte)(mode << 6);
                }
            }
        }
        else
        {
            for (ii = 0; ii < (size_x / KEY_DIR_27); ii++)
            {
                for (jj = 0; jj < (size_y / KEY_DIR_27); jj++)
                {
                    int kk;
                    // kk from 0 to 3 gives the offsets (kk/2, kk%2) = (0,0), (0,1), (1,0), (1,1).
                    // In this scale mode each ii,jj step therefore fills a 2x2 block starting at
                    // x/map_cel_size + ii*2, y/map_cel_size + jj*2.
                    for (kk = 0; kk < 4; kk++)
                    {
                        app.map_ex_data[(x / app.map_cel_size) + (kk / 2) + ii * 2][(y / app.map_cel_size) + (kk % 2) + jj * 2] &= (63);
                        app.map_ex_data[(x / app.map_cel_size) + (kk / 2) + ii * 2][(y / app.map_cel_size) + (kk % 2) + jj * 2] |= (sbyte)(mode << 6);
                    }
                }
            }
        }
    }


    private void gb_3d_light(GameLib app, int intensity)
    {
    }

    private void gb_3d_init(GameLib app, int mode)
    {
        // 4096 is the same peak intensity that act_cha_light uses when its brightness step is 0.
        gb_3d_light(app, 4096);
    }


    /// <summary>
    /// sysTim % 7 gives 0 to 6, and values above 3 are folded to 6 - brt. The step sequence is
    /// therefore 0,1,2,3,2,1,0, and the intensity pulses 4096, 3696, 3296, 2896 and back. i3d_flush
    /// runs before the light is changed.
    /// </summary>
    private void act_cha_light(GameLib app)
    {
        int brt;

        brt=app.sysTim % 7;
        if(brt>3)
        {
            brt=6-brt;
        }
        
        i3d_flush(app);
        gb_3d_light(app,(4096 - brt*400));
    }

    private void camera_ofs_set(GameLib app, int ofs_x, int spd)
    {
        btl_scr_ofs_x_sub = ofs_x;
        btl_scr_ofs_spd = spd;
        // A speed of 0 is stored as 1, so btl_scr_ofs_spd is never zero after this call.
        if (btl_scr_ofs_spd == 0) btl_scr_ofs_spd = 1;
    }

    /// <summary>
    /// Runs input for the system menu, where selSys picks one of six pages and sys_menu_chg_pha
    /// maps it to gamPha. A shortcut trigger jumps straight to a page and sets sys_sc_flg. The next
    /// call clears the flag and sets key_chg_flg, which acts like a select press in both modes.
    /// Direction keys and the exit button are handled only in mode 0, and every branch waits while
    /// genCnt is nonzero.
    /// </summary>
    private void system_key_con(GameLib app, int mode)
    {
        int key_chg_flg = 0;

        if (app.sys_sc_flg == 0)
        {
            // A shortcut is taken only when no joyCnt bits in mask 0x4c9 are held, genCnt is zero
            // and a joyTrg bit in 0x7800000 fired; get_sc_key_idx turns that trigger into the page
            // index.
            if ((app.joyCnt & 0x4c9) == 0 && app.genCnt == 0 && (app.joyTrg & 0x7800000) != 0)
            {
                int sel_keep = app.selSys;
                app.selSys = get_sc_key_idx(app.joyTrg & 0x7800000);
                // The page switches, with its option and help positions reset, when the shortcut
                // names a different page or when no page has been entered yet (selGrp 0).
                if (sel_keep != app.selSys || app.selGrp == 0)
                {
                    app.gamPha = sys_menu_chg_pha[app.selSys];
                    app.selOpt = 0;
                    app.help_sub_idx = app.help_idx = 0;
                    app.help_idx_sta = app.help_idx_sta_add = 0;

                    snd_req_sub(app, KEY_DIR_3, 1);
                    app.sftKeyChg = 3;
                    app.sftKeyChg2 = 0;
                    app.sys_sc_flg = 1;
                }
            }
        }
        else
        {
            app.sys_sc_flg = 0;
            key_chg_flg = 1;
        }

        // In mode 0, either a select trigger or a pending shortcut enters the page; in mode 1,
        // only a pending shortcut does.
        if ((mode == 0 && ((app.joyTrg & _KEY_DIR_SELECT) != 0 || key_chg_flg > 0) && app.genCnt == 0) || (mode == 1 && key_chg_flg > 0 && app.genCnt == 0))
        {
            // While selSys is 0, entry is refused if scr_flg[KEY_DIR_2], scr_hensu[230] or
            // btl_jump is nonzero; the press is then left in joyTrg and no sound plays.
            if (((app.scr_flg[KEY_DIR_2]) != 0 || (app.scr_hensu[230] != 0) || (app.btl_jump != 0)) && app.selSys == 0)
            {
            }
            else
            {
                app.selGrp = 1;
                // The select bit is cleared so later code reading joyTrg in the same frame does
                // not see the press again.
                app.joyTrg &= ~_KEY_DIR_SELECT;
                app.sftKeyChg2 = 0;
                if (app.gamPha == KEY_DIR_5) app.sftKeyChg2 = KEY_DIR_18;
                snd_req_sub(app, KEY_DIR_4, 1);
                app.joy_wait = 2;
            }
        }
        else if ((app.joyCnt & DEF_KEY_MOVE) != 0 && app.genCnt == 0 && mode == 0)
        {
            // Direction uses held keys in joyCnt, and only the first matching bit (1, 8, 0x80,
            // 0x40) acts in a call. The ±2 moves wrap modulo 6 themselves; for example, selSys 1
            // with 0x80 becomes -1 and then 5.
            if ((app.joyCnt & 1) != 0)
            {
                --app.selSys;
            }
            else if ((app.joyCnt & 8) != 0)
            {
                ++app.selSys;
            }
            else if ((app.joyCnt & 0x80) != 0)
            {
                app.selSys -= 2;
                if (app.selSys < 0) app.selSys += 6;
            }
            else if ((app.joyCnt & 0x40) != 0)
            {
                app.selSys += 2;
                if (app.selSys >= 6) app.selSys -= 6;
            }

            // These checks wrap the ±1 steps, so 0 - 1 becomes 5 and 5 + 1 becomes 0.
            if (app.selSys < 0) app.selSys = 6 - 1;
            if (app.selSys >= 6) app.selSys = 0;

            app.gamPha = sys_menu_chg_pha[app.selSys];
            app.selOpt = 0;
            app.help_sub_idx = app.help_idx = 0;
            app.help_idx_sta = app.help_idx_sta_add = 0;
            snd_req_sub(app, KEY_DIR_3, 1);
            app.sftKeyChg = 3;
            app.sftKeyChg2 = 9;
        }
        else if ((app.joyTrg & SYS_KEY_BUTTON_OFF) != 0 && app.title_jump == 0 && app.genCnt == 0 && mode == 0)
        {
            // Setting genCnt starts the exit and also blocks every other branch here on later
            // calls; this branch needs title_jump to be zero.
            app.genCnt = 1;
            app.genFlg = 1;
            app.sftKeyChg = 3;
            app.sftKeyChg2 = 0;
            snd_req_sub(app, KEY_DIR_4, 1);
            app.not_flip_cnt = 2;
        }
    }

    private void sys_menu_draw(GameLib app)
    {

    }

    /// <summary>
    /// Takes the item's skill number from item_dat_tbl column 3, splits it into a group of four
    /// starting at 94 and a position idx within that group, then scans the use_chr flag block from
    /// the top of the group down. It returns 0 when no flag at or above idx is set, 1 when the
    /// highest set flag is exactly idx, and 2 when a higher one is set.
    /// </summary>
    private int jskill_item_use_chk(GameLib app, int use_chr, int item_no)
    {
        int no = item_dat_tbl[item_no][3];
        int ii;
        int sta, idx;
        int ret = 2;

        // For example, no = 101 gives idx 3 and sta 98. The loop then checks only flag 102 (sta +
        // ii + 1), so the flag for skill n sits at n + 1.
        idx = (no - 94) % 4;
        sta = (no - 94) / 4 * 4 + 94;

        for (ii = 3; ii >= idx; ii--)
        {
            // Reads one flag through sint_bit_get from the 8-entry scr_hensu block starting at 368
            // + use_chr * 8; the first set flag found stops the scan with ii at its position.
            if (sint_bit_get(app, app.scr_hensu, 368 + (use_chr) * 8, 8, sta + ii + 1) != 0)
            {
                break;
            }
        }

        if (ii < idx)
        {
            ret = 0;
        }
        else if (ii > idx)
        {
            ret = 2;
        }
        else
        {
            ret = 1;
        }

        return ret;
    }

    private void txt_spd_chg(GameLib app)
    {
        // Other values of sys_save[KEY_DIR_13] leave scr_msg_cnt_add unchanged.
        if (app.sys_save[KEY_DIR_13] == 1)
        {
            app.scr_msg_cnt_add = 10;
        }
        else if (app.sys_save[KEY_DIR_13] == 0)
        {
            app.scr_msg_cnt_add = 5;
        }
    }

    /// <summary>
    /// Allocates the inner arrays of the game's jagged arrays, so each outer array must already
    /// exist with at least as many slots as its loop fills. Calling it again replaces every listed
    /// row with a fresh zeroed array and drops the old contents. effect_work_init runs last, after
    /// all of these allocations.
    /// </summary>
    private void app_mem_init(GameLib app)
    {
        int ii, jj;

        // Map, enemy and extra grids are 234 by 234; the attribute grid has 117 rows of 468.
        for (ii = 0; ii < 234; ii++)
        {
            app.map_data[ii] = new sbyte[234];
            app.map_emy_data[ii] = new sbyte[234];
            app.map_ex_data[ii] = new sbyte[234];
        }
        for (ii = 0; ii < 117; ii++)
        {
            app.map_atr_data[ii] = new sbyte[468];
        }

        for (ii = 0; ii < KEY_DIR_ANA_ALL; ii++)
        {
            app.scr_stop[ii] = new short[4];
        }

        for (ii = 0; ii < 2; ii++)
        {
            app.atrWlk[ii] = new sbyte[2];
        }
        for (ii = 0; ii < 100; ii++)
        {
            app.map_worp[ii] = new sbyte[10];
        }
        for (ii = 0; ii < 3; ii++)
        {
            app.sav_tmp_dat[ii] = new short[94];
            app.sav_tmp_dat_name[ii] = new string[4];
        }
        for (ii = 0; ii < 4; ii++)
        {
            app.map_item_max_keep_tbl[ii] = new sbyte[2];
            app.lvup_cnt[ii] = new sbyte[4];
            app.lvup_ani[ii] = new sbyte[4];
        }
        for (ii = 0; ii < 4; ii++)
        {
            app.eat_keep_data[ii] = new int[2];
            app.tougijyo_kyoutuu_chk[ii] = new bool[3];
        }
        for (ii = 0; ii < 6; ii++)
        {
            app.map_mon_put_dat[ii] = new short[2];
        }
        for (ii = 0; ii < 3; ii++)
        {
            app.map_mon_pat_tbl[ii] = new short[6];
        }
        for (ii = 0; ii < 2; ii++)
        {
            app.atk_btl_dat_keep[ii] = new short[3];
        }

        for (ii = 0; ii < 6; ii++)
        {
            app.monster_dat_tbl[ii] = new short[KEY_DIR_7];
            app.btl_emy_pos_ofs[ii] = new short[2];
            app.btl_mon_ev_cnt[ii] = new sbyte[KEY_DIR_13];
            app.steal_end_chk[ii] = new bool[2];
            app.btl_mon_ev_chk[ii] = new bool[KEY_DIR_13];
            app.btl_emy_skill[ii] = new short[5];
        }
        for (ii = 0; ii < 300; ii++)
        {
            app._tex_size[ii] = new short[2];
        }
        for (ii = 0; ii < 4; ii++)
        {
            app.btl_get_skill[ii] = new short[KEY_DIR_17];
            non_draw_count[ii] = new sbyte[2];
        }
        for (ii = 0; ii < 10; ii++)
        {
            one_draw_efe_idx[ii] = new short[2];
        }
        for (ii = 0; ii < 7; ii++)
        {
            app.ran_move_tag_pos[ii] = new short[2];
        }
        // Each of the 2 * 168 damage slots gets an 8-short request row and a 6 by 3 character
        // block.
        for (ii = 0; ii < (2 * 168); ii++)
        {
            app.req_dam_tbl[ii] = new short[8];
            app.btl_dam_moji[ii] = new sbyte[6][];
            for (jj = 0; jj < 6; jj++)
            {
                app.btl_dam_moji[ii][jj] = new sbyte[3];
            }
        }
        for (ii = 0; ii < 10; ii++)
        {
            app.btl_chr_move_req_pos[ii] = new short[2];
            app.btl_chr_move_req_mode[ii] = new sbyte[4];
            app.btl_chr_req_mov_dat[ii] = new sbyte[3];
            app.btl_chr_stat_counter[ii] = new sbyte[KEY_DIR_14];
            app.btl_stat_chk_start_cnt[ii] = new sbyte[KEY_DIR_14];
            app.btl_stat_chk_max_cnt[ii] = new sbyte[KEY_DIR_14];
        }
        for (ii = 0; ii < KEY_DIR_MOVE; ii++)
        {
            app.move_pos_x[ii] = new short[KEY_DIR_3];
            app.move_pos_y[ii] = new short[KEY_DIR_3];
            app.move_spd[ii] = new short[KEY_DIR_3];
            app.move_wait[ii] = new short[KEY_DIR_3];
            app.move_muki[ii] = new sbyte[KEY_DIR_3];
            app.move_jmp[ii] = new sbyte[KEY_DIR_3];
            app.move_pyon_cnt[ii] = new sbyte[KEY_DIR_3];
            app.move_flg_set[ii] = new int[KEY_DIR_3];
            app.move_flg_clr[ii] = new int[KEY_DIR_3];
            app.move_pyon_rot[ii] = new sbyte[KEY_DIR_3];
            app.move_pru_cnt[ii] = new sbyte[KEY_DIR_3];
            app.move_ang[ii] = new sbyte[KEY_DIR_3];
            app.move_ang_cnt[ii] = new sbyte[KEY_DIR_3];
            app.move_efe_para[ii] = new sbyte[KEY_DIR_3][];
            app.move_snd_para[ii] = new sbyte[KEY_DIR_3][];
            for (jj = 0; jj < KEY_DIR_3; jj++)
            {
                app.move_efe_para[ii][jj] = new sbyte[5];
                app.move_snd_para[ii][jj] = new sbyte[2];
            }

            // Each parameter slot holds exactly one pair of shorts, since the inner loop runs
            // once.
            app.move_fset_para[ii] = new short[KEY_DIR_3][][];
            app.move_hset_para[ii] = new short[KEY_DIR_3][][];
            app.move_cmd_para[ii] = new short[KEY_DIR_3][][];
            for (jj = 0; jj < KEY_DIR_3; jj++)
            {
                int kk;
                app.move_fset_para[ii][jj] = new short[1][];
                app.move_hset_para[ii][jj] = new short[1][];
                app.move_cmd_para[ii][jj] = new short[1][];
                for (kk = 0; kk < 1; kk++)
                {
                    app.move_fset_para[ii][jj][kk] = new short[2];
                    app.move_hset_para[ii][jj][kk] = new short[2];
                    app.move_cmd_para[ii][jj][kk] = new short[2];
                }
            }
        }

        for (ii = 0; ii < 11; ii++)
        {
            app.key_disp_ofs[ii] = new gameSystem.KeyOfs();
        }
        for (ii = 0; ii < KEY_DIR_3; ii++)
        {
            app.wk_move_efe_para[ii] = new sbyte[5];
            app.wk_move_snd_para[ii] = new sbyte[2];
            app.wk_move_fset_para[ii] = new short[1][];
            app.wk_move_hset_para[ii] = new short[1][];
            app.wk_move_cmd_para[ii] = new short[1][];
            for (jj = 0; jj < 1; jj++)
            {
                app.wk_move_fset_para[ii][jj] = new short[2];
                app.wk_move_hset_para[ii][jj] = new short[2];
                app.wk_move_cmd_para[ii][jj] = new short[2];
            }
        }
        for (ii = 0; ii < 100; ii++)
        {
            app.worp_para[ii] = new int[4];
        }
        for (ii = 0; ii < 4; ii++)
        {
            app.uin_posi[ii] = new short[4];
        }
        for (ii = 0; ii < KEY_DIR_17; ii++)
        {
            app.top_msg_tbl[ii] = new short[8];
        }

        for (ii = 0; ii < 60; ii++)
        {
            efe_ani_cnt[ii] = new sbyte[KEY_DIR_28];
            efe_ani_idx[ii] = new sbyte[KEY_DIR_28];
        }

        for (ii = 0; ii < 100; ii++)
        {
            img_req_data[ii] = new short[8];
        }

        for (ii = 0; ii < USER_KEY_BUTTON_MAX; ii++)
        {
            si_req_data[ii] = new short[KEY_DIR_MOVE];
        }

        for (ii = 0; ii < 100; ii++)
        {
            li_req_data[ii] = new short[5];
        }

        for (ii = 0; ii < KEY_DIR_17; ii++)
        {
            en_req_data[ii] = new short[11];
        }

        for (ii = 0; ii < 90; ii++)
        {
            li_chk_buff[ii] = new short[100];
        }

        for (ii = 0; ii < 90; ii++)
        {
            li_other_data[ii] = new short[6];
        }

        for (ii = 0; ii < 100; ii++)
        {
            req_chk_buff[ii] = new short[2];
        }

        effect_work_init();
    }

    private void app_mem_free(GameLib app)
    {
    }

    private void snd_vol_chg(GameLib app)
    {
        // sys_save[1] is used as a percentage, so 75 gives 0.75; the value is kept in
        // sound_main_vol and also passed to the driver.
        sound_main_vol = app.sys_save[1] / 100f;
        Slb.SoundDriver.vol_set(sound_main_vol);
    }

    private void draw_ptn2(GameLib app, int ptn, int x, int y)
    {
        draw_ptn(app, ptn, x, y);
    }

    /// <summary>
    /// Doubles both coordinates, then moves x left by half of the low 16 bits of all_ptn[ptn*4+2],
    /// which is used as the pattern width; y is not adjusted. For example, x 100 with width 40 is
    /// drawn at 180.
    /// </summary>
    private void draw_ptn_center2(GameLib app, int ptn, int x, int y)
    {
        int tno = ptn * 4;

        x = x * 2;
        y = y * 2;
        x -= (app.all_ptn[tno + 2] & 0xffff) / 2;

        draw_ptn2(app, ptn, x, y);
    }

    /// <summary>
    /// Only mode bit 8 and the 0x0140 bits draw anything. The bit-8 frame uses bits 0x30000 to swap
    /// its flat inner panel for a cursor gradient, and 0x20000 picks cursor colour 1.
    /// </summary>
    private void window_draw2(GameLib app, int x, int y, int wh, int ht, int mode)
    {
        if ((mode & 8) != 0)
        {
            __setColor(app, 0xb77a00);
            _fillRect(x, y, wh, ht);
            if ((mode & 0x30000) == 0)
            {
                __setColor(app, 0x362f2d);
                _fillRect(x + 2, y + 2, wh - 4, ht - 4);
            }
            else
            {
                int col;
                col = 0;
                if ((mode & 0x20000) != 0) col = 1;
                cur_disp2(app, x + 2, y + 2, wh - 4, ht - 4, col);
            }
            // Pattern 277 marks the centre of the top and bottom edges, and patterns 0 to 3 form
            // the corners. The two right-hand corners are left out when mode contains
            // SYS_KEY_BUTTON_OFF.
            draw_ptn_center(app, 277, x + wh / 2, y);
            draw_ptn_center(app, 277, x + wh / 2, y + ht - 2);
            draw_ptn(app, 0, x, y);
            draw_ptn(app, 1, x, y + ht - KEY_DIR_23);
            if ((mode & SYS_KEY_BUTTON_OFF) == 0)
            {
                draw_ptn(app, 2, x + wh - KEY_DIR_23, y);
                draw_ptn(app, 3, x + wh - KEY_DIR_23, y + ht - KEY_DIR_23);
            }
        }
        else if ((mode & 8) != 0)
        {
            __setColor(app, 0xb77a00);
            _fillRect(x, y, wh, ht);
            if ((mode & 0x30000) == 0)
            {
                __setColor(app, 0x433a37);
                _fillRect(x + 2, y + 2, wh - 4, ht - 4);
                if ((mode & KEY_DIR_19) == 0)
                {
                    draw_ptn_center(app, 278, x + wh / 2, y);
                    draw_ptn_center(app, 278, x + wh / 2, y + ht - 2);
                }
            }
            else
            {
                int col;
                col = 0;
                if ((mode & 0x20000) != 0) col = 1;
                cur_disp2(app, x + 2, y + 2, wh - 4, ht - 4, col);
            }
        }
        else if ((mode & 0x0140) != 0)
        {
            // The panel is built as stacked fills, each inset further: a dark base, a coloured
            // frame, an inner border, and finally a light centre.
            __setColor(app, 0x362f2d);
            _fillRect(x, y, wh, ht);
            _fillRect(x + 4, y + 2, wh - 8, 2);
            _fillRect(x + 4, y + ht - 4, wh - 8, 2);
            __setColor(app, 0xb77a00);
            _fillRect(x + 2, y + 4, wh - 4, ht - 8);
            _fillRect(x + 2, y + 2, 2, ht - 4);
            _fillRect(x + wh - 4, y + 2, 2, ht - 4);
            __setColor(app, 0x433a37);
            _fillRect(x + 6, y + 6, wh - KEY_DIR_MOVE, ht - KEY_DIR_MOVE);
            __setColor(app, 0x7e3f00);
            _fillRect(x + 4, y + 6, wh - 8, ht - KEY_DIR_MOVE);
            __setColor(app, 0xf0e4ad);
            _fillRect(x + KEY_DIR_ANA_ALL, y + 8, wh - 100, ht - KEY_DIR_3);

            // The side strips are mirror images: the left blends 0xcba355 to 0xf0e4ad, and the
            // right blends 0xf0e4ad back to 0xcba355.
            gradationV(app, x + 6, y + 8, KEY_DIR_31, ht - KEY_DIR_3, 0xcba355, 0xf0e4ad);
            gradationV(app, x + wh - 6 - KEY_DIR_31, y + 8, KEY_DIR_31, ht - KEY_DIR_3, 0xf0e4ad, 0xcba355);
            draw_ptn_center(app, 276, x + wh / 2, y + 4);
            draw_ptn_center(app, 276, x + wh / 2, y + ht - 6);
        }
    }

    /// <summary>
    /// Fills the box with colour [2], then draws two gradients 2 pixels in: the top half runs [0]
    /// to [1] and the bottom half runs [1] back to [0]. oe gives the odd row to the bottom half;
    /// for example, ht 15 leaves 11 inner rows, split 5 on top and 6 below.
    /// </summary>
    private void cur_disp2(GameLib app, int x, int y, int wh, int ht, int mode)
    {
        int col;
        int oe = ((ht - 4) & 1);

        if (mode == 0)
        {
            // Mode 0 cycles through six colour entries with sysTim; any other mode uses the fixed
            // entry 4.
            col = cur_col_idx_tbl[mode][app.sysTim % 6];
        }
        else
        {
            col = 4;
        }

        __setColor(app, cur_col_tbl[col][2]);
        _fillRect(x, y, wh, ht);
        gradation(app, x + 2, y + 2, wh - 4, (ht - 4) / 2, cur_col_tbl[col][0], cur_col_tbl[col][1]);
        gradation(app, x + 2, y + 2 + ((ht - 4) / 2), wh - 4, (ht - 4) / 2 + oe, cur_col_tbl[col][1], cur_col_tbl[col][0]);

    }

    private void msg_window_draw2(GameLib app, int x, int y, int mode)
    {
        // Mode 0 draws an 800 by 152 box and any other mode a 422 by 152 box, each with a framed
        // window 2 pixels inside it.
        if(mode==0)
        {
            int bup_yes;
            bup_yes = bup_disp_chk(app);

            __setColor(app, 0x362f2d);
            _fillRect(x, y , 800, 152);
            window_draw2(app, x + 2, y + 2, 796, 148, 8);
        }
        else
        {
            __setColor(app, 0x362f2d);
            _fillRect(x, y, 422, 152);
            window_draw2(app, x + 2, y + 2, 418, 148, 8);
        }
    }

    private int select_btn_typ_get(GameLib app)
    {
        int ret = 0;
        // Returns 1 only when sys_save[KEY_DIR_15] is nonzero and sys_save[KEY_DIR_14] is zero.
        if (app.sys_save[KEY_DIR_15] != 0 && app.sys_save[KEY_DIR_14] == 0) ret = 1;
        return ret;
    }
            
    private void select_btn_draw(GameLib app, int btnTyp, int wx, int wy, int alpha)
    {
        int tex;
        int flg;

        flg = 0;
        // The pressed image is shown while select is held, but only once not_flip_cnt has reached
        // zero.
        if (app.not_flip_cnt == 0 && (app.joy & _KEY_DIR_SELECT) != 0)
        {
            flg = 1;
        }

        // Only button type 1 draws; the alpha is passed straight to SprReqSub.
        if (btnTyp == 1)
        {
            if (flg != 0) tex = sys_tex_font[1]; else tex = sys_tex_font[0];
            SprReqSub(tex, wx, wy, -1, -1, -1, -1, 0, 0, 100, 100, 0, -1, 0, alpha, 100);
        }
    }
}
