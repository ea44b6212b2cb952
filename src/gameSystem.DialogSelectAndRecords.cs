/*
 * Restores game state after a load, draws the modal dialog and the loading gauge, turns raw input
 * into per-frame key presses with auto-repeat, does integer angle, distance and fixed-point math,
 * moves menu cursors, persists records and reads resources, and scrolls the map. All methods share
 * state through the GameLib instance. key_proc fills joyCnt, which sel_ctrl reads after
 * sel_ctrl_sub_init has set selNum, selMax, selXlen and selLoopMode. Record saves and loads pass
 * through data_idx_save and data_idx_load to setRecord and getRecord, and the short variants go
 * through any_buff as little-endian byte pairs. Resource readers go through res_data_read_sub,
 * which yields -1 when errNum is set before the read or err_code after it.
 */
using System;
public partial class gameSystem
{
    /// <summary>
    /// Prepares state for resuming play after a load. It refreshes eight name strings, resets the
    /// field and player indices to -1, sets gamPha to 11 and snapshots scr_flg and scr_hensu into
    /// mem_flg and mem_hensu. clear_save_make later copies that snapshot back. When qflg is false
    /// it also writes the system record.
    /// </summary>
    private void load_set(GameLib app, bool qflg)
    {
        int i;

        for (i = 0; i < 8; i++)
        {
            name_str_set(app, i);
        }
        app.fldNum = -1;
        app.plaNum = -1;
        app.continue_flg = 1;
        app.gamPha = 11;
        app.mini_map_pos = 255;
        app.mini_map_wait = 0;
        // The counts 901 and 1669 must match those in clear_save_make, or the restore would copy a
        // different range than was saved.
        for (i = 0; i < 901; i++)
        {
            app.mem_flg[i] = app.scr_flg[i];
        }
        for (i = 0; i < 1669; i++)
        {
            app.mem_hensu[i] = app.scr_hensu[i];
        }
        app.sftKeyChg = 0;
        app.title_jump = app.btl_jump = 0;
        // Script variable 269 plus KEY_DIR_15 is cast to sbyte, so the sum must stay within
        // -128..127.
        app.image_ptn[1] = (sbyte)(KEY_DIR_15 + app.scr_hensu[269]);
        // Restarting startGameTime and clearing suspendTime makes elapsed play time count from
        // this load.
        app.startGameTime = currentTimeMillis();
        app.suspendTime = 0;
        app.map_name_idx = -1;
        app.map_name_cancel = 0;
        app.battle_flg = false;
        if (!qflg)
        {
            // menu_sel goes into sys_save[3] before the write, so the stored record contains the
            // current menu choice; the whole sys_save array is then saved as record id 0.
            app.sys_save[3] = (sbyte)app.menu_sel;
            data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
            if (app.bk_gamPha == KEY_DIR_21)
            {
                app.bk_gamPha = KEY_DIR_8;
            }
        }
        // This is set after the optional write, so it only reaches storage on a later save of
        // sys_save.
        app.sys_save[KEY_DIR_0] = (sbyte)app.scr_hensu[665];

        app.keep_data_chk_start = 1;
        app.debComIdx = 0;
    }

    /// <summary>
    /// Counts the two soft-key slots that have a pending change, meaning the change value is not -1
    /// and differs from the current number. It returns 1 only when both slots changed. Example:
    /// sftKeyChg = -1 with sftKeyNum2 != sftKeyChg2 gives a count of 1, so the result is 0.
    /// </summary>
    private int soft_all_chg_chk(GameLib app)
    {
        int ret = 0;

        if (app.sftKeyChg != -1 && app.sftKeyNum != app.sftKeyChg)
        {
            ret++;
        }
        if (app.sftKeyChg2 != -1 && app.sftKeyNum2 != app.sftKeyChg2)
        {
            ret++;
        }

        if (ret > 1)
        {
            return 1;
        }

        return 0;
    }

    /// <summary>
    /// Draws a message box. Passing "rewrite" redraws the text already held in diaStr, and any
    /// other string replaces it. A non-empty diaSubStr selects a two-line layout. With gamPha 0 the
    /// screen is cleared to black and the text is centered by its widest line. Otherwise the scene
    /// beneath is redrawn and covered, then a window is drawn whose style depends on dialogFlg, and
    /// diaTim is advanced.
    /// </summary>
    private void dialog(GameLib app, string bstr)
    {
        int x, len;
        int sub_len;
        int align = 0;
        string astr = "";

        int pos;
        // These are the base y values for the first text line for dialogFlg 1 through 4, indexed
        // by dialogFlg - 1, so drawing requires dialogFlg to be in 1..4.
        int[] ofs = new int[4] { 
        224, 213, 196, 182
    };
        int add = 0;
        int dialog_color = 0xffffff;

        // The first call of a dialog sequence sets dialogFlg to 1 and now_not_flip_flg. Later
        // calls keep whatever dialogFlg the caller has set, such as 2 or 3.
        if (app.dialogFlg == 0)
        {
            app.now_not_flip_flg = true;
            app.dialogFlg = 1;
        }
        _setSoftLabel(app, 1, "");
        _setSoftLabel(app, 0, "");

        if (bstr == "rewrite")
        {
            astr = app.diaStr;
        }
        else
        {
            astr = app.diaStr = bstr;
        }
        // pos encodes the line count: KEY_DIR_19 means one line and twice that means two. The
        // drawing steps at the end compare pos against these values, and a third line is drawn
        // only when pos equals 96.
        if (app.diaSubStr.Length > 0)
        {
            pos = KEY_DIR_19 + KEY_DIR_19;  //2行の時の計算
        }
        else
        {
            pos = KEY_DIR_19;
        }
        if (app.gamPha == 0)
        {
            __setColor(app, 0x000000);
            _fillRect(0, 0, game_disp_width, game_disp_height);
            if (app.draw_gage_flg != 0)
            {
                draw_gage(app, app.draw_gage_len);
            }

            // Both lines share one left x taken from the wider string. Example: a display width of
            // 400 and a widest line of 100 give x = (400 - 100) / 2 = 150, drawn with align 0.
            len = get_str_width(astr);
            if (pos != KEY_DIR_ASTER)
            {
                sub_len = get_str_width(app.diaSubStr);
                if (len < sub_len)
                {
                    len = sub_len;
                }
            }
            x = (game_disp_width - len) / 2;
            __setColor(app, 0xFFFFFF);
        }
        else
        {
            // Before the dialog is layered on, the scene is rebuilt. The map controls are drawn
            // only outside menus and shops, open menus are flagged for redraw by OR-ing mnuFlg
            // into cptDrw, and a nonzero scr_hensu[537] redraws that shop list.
            if (app.gamPha == KEY_DIR_0 && app.map_rewrite_flg != 0 && app.mnuFlg == 0 && app.scr_hensu[537] == 0)
            {
                v2_ctrl_draw(app);
            }
            if (app.mnuFlg != 0)
            {
                app.cptDrw |= app.mnuFlg;
            }
            if (app.scr_hensu[537] != 0)
            {
                select_shop_item(app, app.scr_hensu[537]);
            }
            cock_disp(app);
            str_canvas_flush();
            // The full-screen black fill goes over the freshly redrawn scene, so the window and
            // text drawn next sit on top of it.
            fillRectPoly(0, 0, 0, game_disp_width, game_disp_height, 0x000000, 1);
            if (app.dialogFlg == 1)
            {
                window_draw(app, 0, 202, game_disp_width, 80, 128);
                // The indicator animates by cycling six patterns through diaTim % 6: 254..259 for
                // styles 1 and 2, and 274..279 for the tall style.
                draw_ptn(app, 265, game_disp_width - KEY_DIR_23, 254 + app.diaTim % 6);
                x = game_disp_width / 2;
                align = 1;
            }
            else if (app.dialogFlg == 2)
            {
                window_draw(app, 0, 202, game_disp_width, 80, 128);
                draw_ptn(app, 265, game_disp_width - KEY_DIR_23, 254 + app.diaTim % 6);
                x = game_disp_width / 2;
                align = 1;
                // In style 2, a single line is pushed down by KEY_DIR_3 so it sits lower in the
                // same 80-pixel window.
                if (pos == KEY_DIR_19)
                {
                    add = KEY_DIR_3;
                }
            }
            else
            {
                // Any other dialogFlg uses a taller window starting at y 188, with left-aligned
                // text at x KEY_DIR_11 instead of centered text.
                window_draw(app, 0, 188, game_disp_width, 108, 64);
                draw_ptn(app, 265, game_disp_width - KEY_DIR_23, 274 + app.diaTim % 6);
                x = KEY_DIR_11;
                align = 0;
            }
            // Registers a full-screen input region under code KEY_DIR_10 while the dialog is
            // shown.
            sys_key_req(KEY_DIR_10, 0, 0, game_disp_width, game_disp_height, 1, 2);
            app.diaTim++;
        }
        __setColor(app, dialog_color);
        drawString_sub(app, astr, x, ofs[app.dialogFlg - 1] + add, align);
        // The second line is drawn KEY_DIR_15 below the first line's base, with the same x and
        // alignment.
        if (pos != KEY_DIR_19)
        {
            drawString_sub(app, app.diaSubStr, x, ofs[app.dialogFlg - 1] + KEY_DIR_15, align);
        }
        if (pos == 96)
        {
            drawString_sub(app, app.diaSubStr2, x, ofs[app.dialogFlg - 1] + KEY_DIR_MAX, align);
        }
    }

    /// <summary>
    /// Copies the snapshot taken by load_set back into scr_flg and scr_hensu, which undoes every
    /// script flag and variable change made since that load.
    /// </summary>
    private void clear_save_make(GameLib app)
    {
        int i;

        for (i = 0; i < 901; i++)
        {
            app.scr_flg[i] = app.mem_flg[i];
        }
        for (i = 0; i < 1669; i++)
        {
            app.scr_hensu[i] = app.mem_hensu[i];
        }
    }

    /// <summary>
    /// Runs once per frame to build joyCnt, the set of keys treated as pressed this frame. It takes
    /// the fresh triggers from key_make and adds auto-repeat while the same key state stays held.
    /// key_stat is 1 only while key_make runs.
    /// </summary>
    private void key_proc(GameLib app)
    {
        app.key_stat = 1;
        key_make(app);
        app.key_stat = 0;

        app.joyCnt = app.joyTrg;

        // While joy is nonzero and unchanged, joyCnt_cnt counts frames. For _KEY_DIR_SELECT keys
        // the first repeat comes at count 4, then the count resets to 1, so repeats arrive every 3
        // frames. Other keys first repeat at 3 and reset to 2, so they repeat every frame.
        // Example: held frames 1, 2, 3 fire, then 3 fires again on each later frame.
        if (app.joy != 0 && app.joy == app.joy_mem)
        {
            app.joyCnt_cnt++;
            if ((app.joy & _KEY_DIR_SELECT) != 0)
            {
                if (app.joyCnt_cnt >= 4)
                {
                    app.joyCnt_cnt = 1;
                    app.joyCnt = app.joy;
                }
            }
            else if (app.joyCnt_cnt >= 3)
            {
                app.joyCnt_cnt = 2;
                app.joyCnt = app.joy;
            }
        }
        else if (app.not_flip_cnt == 0 && app.joy_wait == 0)
        {
            app.joy_mem = app.joy;
            app.joyCnt_cnt = 0;
        }
    }

    /// <summary>
    /// Draws a loading gauge at y 280: a white 366x14 frame, a black interior, then a blue fill of
    /// len pixels with len capped at 360. When no dialog is showing, it first clears the screen and
    /// draws a centered message chosen by the japan flag.
    /// </summary>
    private void draw_gage(GameLib app, int len)
    {
        int y = 280;

        if (app.dialogFlg == 0)
        {
            __setColor(app, 0x000000);
            _fillRect(0, 0, game_disp_width, game_disp_height);
            __setColor(app, 0xffffff);
            if (japan)
            {
                drawStringCenter("Wait a minute.", game_disp_width / 2, game_disp_height / 2);
            }
            else
            {
                drawStringCenter("Now loading...", game_disp_width / 2, game_disp_height / 2);
            }
        }
        __setColor(app, 0xffffff);
        // The frame's left edge is (width - 368) / 2 and the fill starts at (width - 360) / 2,
        // which is 4 pixels further right. A full 360-pixel fill therefore ends exactly at the
        // interior's right edge.
        _fillRect((game_disp_width - 368) / 2, y, 366, 14);
        __setColor(app, 0x000000);
        _fillRect((game_disp_width - 368) / 2 + 2, y + 2, 362, 10);
        __setColor(app, 0x0000ff);
        if (len > 360)
        {
            len = 360;
        }
        _fillRect((game_disp_width - 360) / 2, y + 4, len, 8);
    }

    /// <summary>
    /// Multiplies a1w by a2w, where a2w counts 32 units as 1.0. Both are scaled by 8, so a2fw / 256
    /// is the whole part and a2fw &amp; 0xff is the fraction in 256ths. Example: 100 * 48 (1.5)
    /// gives 800 * 1 + 50 * 128 / 16 = 1200, and 1200 / 8 = 150. The result is truncated to short.
    /// </summary>
    private int mulFX(GameLib app, int a1w, int a2w)
    {
        int fw;
        int a1fw, a2fw;

        a1fw = a1w * 8;
        a2fw = a2w * 8;
        fw = a1fw * (a2fw / 256);

        // A negative a2fw between -255 and -1 has a whole part of 0, so -a1fw stands in for -1.0
        // and the low byte adds back the fraction. Example: a1w 100, a2w -16 gives -800 + 400 =
        // -400, and -400 / 8 = -50.
        if (fw == 0 && a2fw < 0)
        {
            fw = a1fw * -1;
        }
        fw += a1fw / 16 * (a2fw & 0xff) / 16;

        return (short)(fw / 8);
    }

    /// <summary>
    /// Returns the angle in degrees (0..359) from point 1 to point 2. It takes the distance in long
    /// arithmetic with get_sqrt, forms the sine from |dy|, maps it to 0..90 through sin90_tbl and
    /// then places it in a quadrant. Coincident points return 0.
    /// </summary>
    private short sub_deg_get(GameLib app, int x1, int y1, int x2, int y2)
    {
        int ret;
        int i;
        long k;
        int sin;


        k = ((long)x1 - x2) * ((long)x1 - x2);
        k += ((long)y1 - y2) * ((long)y1 - y2);

        if (k == 0)
        {
            return 0;
        }

        k = get_sqrt(app, k);

        // The sine is scaled so that 1.0 equals 65535, matching sin90_tbl. Since the divisor is
        // the distance and the magnitude is used, the value stays between 0 and 65535.
        sin = (int)(Math.Abs((long)y2 - y1) * 65535L / k);

        // The table is searched for the entry nearest to the sine, giving 0..90 degrees. The
        // direction above or below is supplied by the quadrant branches below.
        for (i = 0; i < 90; i++)
        {
            // Inside the first bracketing interval, i moves up to i + 1 whenever sin is strictly
            // above sin90_tbl[i], because the right side of the test is never positive there. Only
            // an exact match keeps the lower entry. If no interval matches, the loop leaves i at
            // 90.
            if (sin >= sin90_tbl[i] && sin <= sin90_tbl[i + 1])
            {
                if (sin - sin90_tbl[i] > sin90_tbl[i] - sin)
                {
                    i++;
                }
                break;
            }
        }

        // When y1 > y2 the result is i to the right or 180 - i otherwise. When y1 <= y2 it is 180
        // + i to the left or 360 - i otherwise, and 360 folds to 0. Example: (0,0) to (10,-10)
        // gives about 45. Equal y with x1 < x2 gives 0, and with x1 > x2 gives 180.
        if (y1 > y2)
        {
            if (x1 < x2)
            {
                ret = i;
            }
            else
            {
                ret = 90 - i + 90;
            }
        }
        else
        {
            if (x1 > x2)
            {
                ret = i + 180;
            }
            else
            {
                ret = 90 - i + 270;
            }
        }
        if (ret >= 360)
        {
            ret -= 360;
        }
        return (short)ret;
    }


    /// <summary>
    /// Returns the integer Euclidean distance by running Newton's square-root iteration on the
    /// squared distance, starting from the square itself and stopping once the estimate no longer
    /// falls. Example: square 25 goes 25, 12, 7, 5, 4, 5 and returns 5. A square of 1 skips the
    /// loop and returns 1.
    /// </summary>
    private int sub_dis_get(GameLib app, int x1, int y1, int x2, int y2)
    {
        long x;
        long ret;

        x = ((long)x1 - x2) * ((long)x1 - x2);
        x += ((long)y1 - y2) * ((long)y1 - y2);

        if (x == 0)
        {
            return 0;
        }

        ret = x - 1;
        if (ret > 0)
        {
            long ret2;
            do
            {
                ret2 = x;
                x = (ret / x + x) / 2;
            } while (ret2 > x);
        }
        return (int)x;
    }

    /// <summary>
    /// Cheap distance: half of |dx| + |dy|. It is on a different scale from sub_dis_get. Example:
    /// (0,0) to (6,8) gives 7, where the true distance is 10.
    /// </summary>
    private int sub_dis_get_light(GameLib app, int x1, int y1, int x2, int y2)
    {
        int ret;
        int dy;

        ret = x2 - x1;
        if (ret < 0)
        {
            ret *= -1;
        }
        dy = y2 - y1;
        if (dy < 0)
        {
            dy *= -1;
        }
        return (ret + dy) / 2;
    }

    /// <summary>
    /// Sets up a cursor over a single line of items, with a row width of 1 and loop mode 0.
    /// </summary>
    private void sel_ctrl_init(GameLib app, int vec, int sel, int max)
    {
        sel_ctrl_sub_init(app, vec, sel, max, 1, 0);
    }

    /// <summary>
    /// Stores the cursor layout that sel_ctrl reads. A starting selection at or beyond max is reset
    /// to 0.
    /// </summary>
    private void sel_ctrl_sub_init(GameLib app, int vec, int sel, int max, int x_len, int loop_mode)
    {
        if (sel >= max)
        {
            sel = 0;
        }
        app.selVec = vec;
        app.selNum = sel;
        app.selMax = max;
        app.selXlen = x_len;
        app.selLoopMode = loop_mode;
    }

    /// <summary>
    /// Moves selNum by the bits set in joyCnt according to selVec and selLoopMode, and returns the
    /// new value. When selMax is 0 the selection is returned unchanged.
    /// </summary>
    private int sel_ctrl(GameLib app)
    {
        int ret;
        int bak;

        ret = app.selNum;
        if (app.selMax != 0)
        {
            // selVec 2 treats the items as a row-major grid with selXlen items per row, so selNum
            // / selXlen is the row.
            if (app.selVec == 2)
            {
                if (app.selLoopMode == 0)
                {
                    // In mode 0, bits 0x80 and 0x40 step by one across the whole list. Bits 0x08
                    // and 0x01 step by a whole row and wrap to the first or last item, not to the
                    // same column. Example: selMax 10, selXlen 3, selNum 8 with 0x08 gives 11,
                    // which wraps to 0.
                    if ((app.joyCnt & 0x80) != 0)
                    {
                        if ((--app.selNum) < 0)
                        {
                            app.selNum = app.selMax - 1;
                        }
                    }
                    else if ((app.joyCnt & 0x40) != 0)
                    {
                        if ((++app.selNum) >= app.selMax)
                        {
                            app.selNum = 0;
                        }
                    }
                    else if ((app.joyCnt & 0x08) != 0)
                    {
                        app.selNum += app.selXlen;
                        if (app.selNum >= app.selMax)
                        {
                            app.selNum = 0;
                        }
                    }
                    else if ((app.joyCnt & 0x01) != 0)
                    {
                        app.selNum -= app.selXlen;
                        if (app.selNum < 0)
                        {
                            app.selNum = app.selMax - 1;
                        }
                    }
                }
                else if (app.selLoopMode == 2)
                {
                    // In mode 2, bits 0x01 and 0x08 step within the current row and wrap inside
                    // it. Example: selMax 8, selXlen 3, selNum 6 with 0x08 gives 7, and again
                    // gives 8, which is beyond max, so it returns to row start 6. With 0x01 from 6
                    // it gives 5, which is another row, so 5 + 3 = 8 and is then pulled back to 7.
                    if ((app.joyCnt & 0x01) != 0)
                    {
                        bak = (app.selNum) / app.selXlen;
                        app.selNum--;
                        if (app.selNum < 0 || ((app.selNum) / app.selXlen != bak))
                        {
                            app.selNum += app.selXlen;
                            while (app.selNum >= app.selMax)
                            {
                                app.selNum--;
                            }
                        }
                    }
                    else if ((app.joyCnt & 0x08) != 0)
                    {
                        bak = (app.selNum) / app.selXlen;
                        app.selNum++;
                        if ((app.selNum) / app.selXlen != bak)
                        {
                            app.selNum -= app.selXlen;
                        }
                        else if (app.selNum >= app.selMax)
                        {
                            app.selNum = bak * app.selXlen;
                        }
                    }
                    else if ((app.joyCnt & 0x40) != 0)
                    {
                        app.selNum += app.selXlen;
                        if (app.selNum >= app.selMax)
                        {
                            // Wrapping past the bottom keeps the column through the modulo.
                            // Example: selMax 8, selXlen 3, selNum 5 plus 3 gives 8, and 8 % 3 =
                            // 2.
                            app.selNum %= app.selXlen;
                        }
                    }
                    else if ((app.joyCnt & 0x80) != 0)
                    {
                        app.selNum -= app.selXlen;
                        if (app.selNum < 0)
                        {
                            // Wrapping past the top adds selMax rounded up to a whole row, which
                            // lands in the same column on the last row. If that cell does not
                            // exist, it steps up a row. Example: selMax 8, selXlen 3, selNum 1
                            // gives -2 + 9 = 7, while selNum 2 gives 8, which becomes 5.
                            app.selNum += (app.selMax + (app.selXlen - 1)) / app.selXlen * app.selXlen;
                            if (app.selNum >= app.selMax)
                            {
                                app.selNum -= app.selXlen;
                            }
                        }
                    }
                }
                else
                {
                    // Any other loop mode behaves like mode 2 with the bit roles swapped: 0x80 and
                    // 0x40 move within a row, and 0x08 and 0x01 move by rows.
                    if ((app.joyCnt & 0x80) != 0)
                    {
                        bak = (app.selNum) / app.selXlen;
                        app.selNum--;
                        if (app.selNum < 0 || ((app.selNum) / app.selXlen != bak))
                        {
                            app.selNum += app.selXlen;
                            while (app.selNum >= app.selMax)
                            {
                                app.selNum--;
                            }
                        }
                    }
                    else if ((app.joyCnt & 0x40) != 0)
                    {
                        bak = (app.selNum) / app.selXlen;
                        app.selNum++;
                        if ((app.selNum) / app.selXlen != bak)
                        {
                            app.selNum -= app.selXlen;
                        }
                        else if (app.selNum >= app.selMax)
                        {
                            app.selNum = bak * app.selXlen;
                        }
                    }
                    else if ((app.joyCnt & 0x08) != 0)
                    {
                        app.selNum += app.selXlen;
                        if (app.selNum >= app.selMax)
                        {
                            app.selNum %= app.selXlen;
                        }
                    }
                    else if ((app.joyCnt & 0x01) != 0)
                    {
                        app.selNum -= app.selXlen;
                        if (app.selNum < 0)
                        {
                            app.selNum += (app.selMax + (app.selXlen - 1)) / app.selXlen * app.selXlen;
                            if (app.selNum >= app.selMax)
                            {
                                app.selNum -= app.selXlen;
                            }
                        }
                    }

                }
            }
            else if (app.selVec == 3)
            {
                // selVec 3 steps back when either bit of 0x41 is set and forward for 0x88,
                // wrapping at both ends.
                if ((app.joyCnt & 0x41) != 0)
                {
                    if ((--app.selNum) < 0)
                    {
                        app.selNum = app.selMax - 1;
                    }
                }
                else if ((app.joyCnt & 0x88) != 0)
                {
                    if ((++app.selNum) >= app.selMax)
                    {
                        app.selNum = 0;
                    }
                }
            }
            else
            {
                // selVec 0 uses bits 0x01 and 0x08. Any other selVec value besides 2 and 3 uses
                // 0x80 and 0x40, again wrapping at both ends.
                if ((app.joyCnt & ((app.selVec != 0) ? 0x80 : 0x01)) != 0)
                {
                    if ((--app.selNum) < 0)
                    {
                        app.selNum = app.selMax - 1;
                    }
                }
                else if ((app.joyCnt & ((app.selVec != 0) ? 0x40 : 0x08)) != 0)
                {
                    if ((++app.selNum) >= app.selMax)
                    {
                        app.selNum = 0;
                    }
                }
            }
            // The sound plays only when the index actually changed, so wrapping back onto the same
            // item, as with selMax 1, stays silent.
            if (ret != app.selNum)
            {
                snd_req_sub(app, KEY_DIR_3, 1);
            }
        }
        return app.selNum;
    }

    private void snd_on_off_chk(GameLib app)
    {
    }

    /// <summary>
    /// Reads system record 0 into any_buff, up to sys_save.Length bytes. It returns 1 if a positive
    /// byte count came back, and 0 when nothing was read.
    /// </summary>
    private int initRecordStore(GameLib app)
    {
        int ret;

        ret = 0;

        if (data_idx_load(app, app.any_buff, (int) 0, app.sys_save.Length) > 0)
        {
            ret = 1;
        }

        return ret;
    }

    /// <summary>
    /// Both init flags end up true only when no system record could be read, and false when one
    /// exists.
    /// </summary>
    private void _initRecordStore(GameLib app)
    {
        app.gamIniFlg2 = app.gamIniFlg = false;

        if (initRecordStore(app) == 0)
        {
            app.gamIniFlg2 = app.gamIniFlg = true;
        }
    }

    /// <summary>
    /// Packs datap[pos] through datap[pos + size - 1] into any_buff as little-endian pairs starting
    /// at byte pos * 2, then saves through data_idx_save with a byte size of size * 2. Example:
    /// 0x1234 becomes the bytes 0x34 and 0x12.
    /// </summary>
    private int data_idx_save_short(GameLib app, short[] datap, int id, int pos, int size)
    {
        int ret, i;
        int piv;

        piv = pos * 2;
        for (i = pos; i < pos + size; i++)
        {
            app.any_buff[piv++] = (sbyte)(datap[i] & 0xff);
            app.any_buff[piv++] = (sbyte)(datap[i] >> 8 & 0xff);
        }

        ret = data_idx_save(app, app.any_buff, id, pos * 2, size * 2);

        return ret;
    }

    /// <summary>
    /// Returns whatever setRecord reports for writing size bytes of datap under record id.
    /// </summary>
    private int data_idx_save(GameLib app, sbyte[] datap, int id, int pos, int size)
    {
        int ret;

        ret = setRecord(app, id, datap, size);

        return ret;
    }

    /// <summary>
    /// Loads up to size bytes of record id into any_buff and unpacks them as little-endian shorts.
    /// It returns the count of shorts, not bytes, and an odd trailing byte is ignored. A load
    /// result of -1 becomes 0 through integer division, so nothing is unpacked.
    /// </summary>
    private int data_idx_load_short(GameLib app, short[] datap, int id, int size)
    {
        int ret;
        int i;
        int ofs;

        ret = data_idx_load(app, app.any_buff, id, size) / 2;

        ofs = 0;
        for (i = 0; i < ret; i++)
        {
            // Masking with 0xff removes the sign extension of each sbyte. Example: bytes 0x34 and
            // 0x12 give 0x34 + 0x12 * 256 = 0x1234, and a high byte above 0x7F yields a negative
            // short after the cast.
            datap[i] = (short)((app.any_buff[ofs] & 0xff) + ((app.any_buff[ofs + 1] & 0xff) * 256));
            ofs += 2;
        }

        return ret;
    }

    /// <summary>
    /// Returns getRecord's byte count unchanged after reading record id into datap.
    /// </summary>
    private int data_idx_load(GameLib app, sbyte[] datap, int id, int size)
    {
        int ret = 0;

        ret = getRecord(app, id, datap, size);

        return ret;
    }

    /// <summary>
    /// Reads resource resNam + num1 with pack mode 2 into data at offset 0. If that read returned
    /// bytes and num1 &lt; num2, it appends resNam + num2 right after them. The result is the total
    /// byte count, or -1 when errNum or err_code is set.
    /// </summary>
    private int res_data_read_num(GameLib app, int resNam, sbyte[] data, int idx, int num1, int num2)
    {
        int ret = -1;

        if (app.errNum == 0)
        {
            ret = res_data_read_sub(app, resNam + num1, data, 0x0000, 2);
            if (app.err_code != 0)
            {
                ret = -1;
                return ret;
            }
            if (ret > 0 && num1 < num2)
            {
                ret += res_data_read_sub(app, resNam + num2, data, ret, 2);
                if (app.err_code != 0)
                {
                    ret = -1;
                    return ret;
                }
            }
        }

        return ret;
    }

    /// <summary>
    /// Works like res_data_read_num with pack mode 1, except that the second resource is appended
    /// even when the first read returned 0, and a preset errNum returns 0 rather than -1.
    /// </summary>
    private int scr_data_read(GameLib app, int name, sbyte[] data, int idx, int num1, int num2)
    {
        int ret = 0;

        if (app.errNum == 0)
        {
            ret = res_data_read_sub(app, name + num1, data, 0x0000, 1);
            if (app.err_code != 0)
            {
                ret = -1;
                return ret;
            }
            if (num1 < num2)
            {
                ret += res_data_read_sub(app, name + num2, data, ret, 1);
                if (app.err_code != 0)
                {
                    ret = -1;
                    return ret;
                }
            }
        }

        return ret;
    }

    /// <summary>
    /// Builds names with a three-digit zero-padded suffix, such as name_005, and reads both files
    /// into app.scr_data. The second file is appended at the first file's byte count. Both reads
    /// happen even when num1 equals num2.
    /// </summary>
    private int scr_file_read(GameLib app, string scr_name, sbyte[] data, int num1, int num2)
    {
        int rdat;
        string s;

        s = string.Format("{0}_{1:D3}", scr_name, num1);
        rdat = file_read(s, app.scr_data, 0, app.scr_data.Length);
        s = string.Format("{0}_{1:D3}", scr_name, num2);
        rdat += file_read(s, app.scr_data, rdat, app.scr_data.Length);
        return rdat;
    }

    private int get_bar_data(GameLib app, int name, sbyte[] buff, int pack, int ofs)
    {
        return java_get_bar_data(app, name, buff, pack, ofs);
    }

    //リソースデータから読み出し
    //引数	resNam データ名
    private int res_data_read(GameLib app, int resNam, sbyte[] data, int idx)
    {
        return res_data_read_sub(app, resNam, data, idx, 0);
    }

    /// <summary>
    /// The shared gate for resource reads. When errNum is already set it reads nothing and returns
    /// -1, and an err_code raised by the read also turns the result into -1. pack is passed
    /// through: 0 from res_data_read, 1 from the script and dataset readers, and 2 from
    /// res_data_read_num.
    /// </summary>
    private int res_data_read_sub(GameLib app, int resNam, sbyte[] data, int idx, int pack)
    {
        int ret = -1;

        if (app.errNum == 0)
        {
            ret = get_bar_data(app, resNam, data, pack, idx);
            if (app.err_code != 0)
            {
                ret = -1;
            }
        }
        return ret;
    }

    /// <summary>
    /// Reads entry num1 of the dataset into data at sidx and, when num1 &lt; num2, appends entry
    /// num2 right after it. It returns the summed sizes, or 0 when errNum is set.
    /// </summary>
    private int dataset_read_num(GameLib app, int name, sbyte[] data, int sidx, int num1, int num2)
    {
        int ret = 0;

        if (app.errNum == 0)
        {
            ret = dataset_read(app, name, num1, data, sidx);
            if (num1 < num2)
            {
                ret += dataset_read(app, name, num2, data, sidx + ret);
            }
        }
        return ret;
    }

    /// <summary>
    /// A dataset begins with a table of 4-byte offsets measured from its start, and entry idx spans
    /// table[idx] up to table[idx + 1]. The whole resource is read into read_buff, that pair is
    /// read with bdat_get, and t - i bytes starting at offset i are copied into data at sidx. The
    /// result is the entry size, or -1 on error.
    /// </summary>
    private int dataset_read(GameLib app, int resNam, int idx, sbyte[] data, int sidx)
    {
        int i, t;
        int ret = -1;
        sbyte[] buf = new sbyte[8];
        int rdat = 0;

        if (app.errNum != 0)
        {
            return ret;
        }

        res_data_read_sub(app, resNam, app.read_buff, 0, 1);
        if (app.err_code != 0)
        {
            return -1;
        }

        // Advances rdat past the idx table entries that come before this entry's pair.
        if (idx != 0)
        {
            Buffer.BlockCopy(app.read_buff, rdat, data, sidx, idx * 4);
            rdat += (1 * (idx * 4));
        }
        Buffer.BlockCopy(app.read_buff, rdat, buf, 0, 8);
        rdat += 8;

        i = bdat_get(app, buf, 0, 4);
        t = bdat_get(app, buf, 4, 4);

        ret = t - i;

        // i is an absolute offset. Subtracting the idx * 4 + 8 bytes already passed leaves the
        // distance still to skip, so rdat ends at i. Example: idx 2 with offsets 100 and 160 gives
        // rdat 16, a skip of 84, and 60 bytes copied from offset 100.
        i -= idx * 4 + 8;
        if (i != 0)
        {
            rdat += i;
        }
        Buffer.BlockCopy(app.read_buff, rdat, data, sidx, ret);
        return ret;
    }

    /// <summary>
    /// Follows the same table layout as dataset_read, but the data comes from the named file, read
    /// into read_buff up to 350 * 1024 bytes, instead of from a numbered resource.
    /// </summary>
    private int dataset_read_name(GameLib app, string resNam, int idx, sbyte[] data, int sidx)
    {
        int i, t;
        int ret = -1;
        sbyte[] buf = new sbyte[8];
        int rdat = 0;

        if (app.errNum != 0)
        {
            return ret;
        }

        file_read(resNam, app.read_buff, 0, 350 * 1024);
        if (app.err_code != 0)
        {
            return -1;
        }

        if (idx != 0)
        {
            Buffer.BlockCopy(app.read_buff, rdat, data, sidx, idx * 4);
            rdat += (1 * (idx * 4));
        }
        Buffer.BlockCopy(app.read_buff, rdat, buf, 0, 8);
        rdat += 8;

        i = bdat_get(app, buf, 0, 4);
        t = bdat_get(app, buf, 4, 4);

        ret = t - i;

        i -= idx * 4 + 8;
        if (i != 0)
        {
            rdat += i;
        }
        Buffer.BlockCopy(app.read_buff, rdat, data, sidx, ret);
        return ret;
    }

    /// <summary>
    /// Moves the main and mini-map scroll origins. When scr_flg[KEY_DIR_0] is set, they jump to
    /// view_x and view_y with clamping. Otherwise they follow the point (xpos, ypos) with a dead
    /// zone, and looping maps warp character 0 across an edge. map_rewrite_flg is set in every
    /// case.
    /// </summary>
    private void scroll_map(GameLib app, int xpos, int ypos)
    {
        int ofw;
        int loop_flg = 0;

        app.map_write_ofx = app.map_write_ofy = 0;
        if (app.scr_flg[KEY_DIR_0] != 0)
        {
            // Each origin moves only when the view differs from it, and it is clamped only in the
            // direction it moved: against max minus the visible size when moving forward, and
            // against min when moving back.
            ofw = app.view_x - app.scr_x;
            if (ofw > 0)
            {
                app.scr_x = app.view_x;
                if (app.scr_x > app.scr_max_x - app.scr_put_dot_size_x)
                {
                    app.scr_x = app.scr_max_x - app.scr_put_dot_size_x;
                }
            }
            else if (ofw < 0)
            {
                app.scr_x = app.view_x;
                if (app.scr_x < app.scr_min_x)
                {
                    app.scr_x = app.scr_min_x;
                }
            }
            ofw = app.view_y - app.scr_y;
            if (ofw > 0)
            {
                app.scr_y = app.view_y;
                if (app.scr_y > app.scr_max_y - app.scr_put_dot_size_y)
                {
                    app.scr_y = app.scr_max_y - app.scr_put_dot_size_y;
                }
            }
            else if (ofw < 0)
            {
                app.scr_y = app.view_y;
                if (app.scr_y < app.scr_min_y)
                {
                    app.scr_y = app.scr_min_y;
                }
            }

            ofw = app.view_x - app.mini_scr_x;
            if (ofw > 0)
            {
                app.mini_scr_x = app.view_x;
                if (app.mini_scr_x > app.scr_max_x - app.mini_scr_put_dot_size_x)
                {
                    app.mini_scr_x = app.scr_max_x - app.mini_scr_put_dot_size_x;
                }
            }
            else if (ofw < 0)
            {
                app.mini_scr_x = app.view_x;
                if (app.mini_scr_x < app.scr_min_x)
                {
                    app.mini_scr_x = app.scr_min_x;
                }
            }
            ofw = app.view_y - app.mini_scr_y;
            if (ofw > 0)
            {
                app.mini_scr_y = app.view_y;
                if (app.mini_scr_y > app.scr_max_y - app.mini_scr_put_dot_size_y)
                {
                    app.mini_scr_y = app.scr_max_y - app.mini_scr_put_dot_size_y;
                }
            }
            else if (ofw < 0)
            {
                app.mini_scr_y = app.view_y;
                if (app.mini_scr_y < app.scr_min_y)
                {
                    app.mini_scr_y = app.scr_min_y;
                }
            }
        }
        else
        {
            // The origin advances as soon as the point passes the view center, but it retreats
            // only once the point is more than one cell behind the center. Example: a width of
            // 240, scr_x 100 and a cell size of 16. xpos 250 gives +30, so scr_x becomes 130. xpos
            // 190 gives -30, so scr_x becomes 86, leaving the point one cell left of center.
            ofw = xpos - (app.scr_x + app.scr_put_dot_size_x / 2);
            if (ofw > 0)
            {
                app.scr_x += ofw;
                if (app.scr_loop_flg != 0)
                {
                    // Reaching the right threshold of a looping map warps character 0 to cell
                    // column KEY_DIR_MOVE and moves scr_x and mini_scr_x to the left side. scr_y
                    // is held in xpos across chara_worp and written back. loop_flg then skips the
                    // mini-map step, which is the only later reader of xpos.
                    if (app.scr_x >= app.scr_max_x - KEY_DIR_31 * app.map_cel_size / 2 + (KEY_DIR_31 - map_put_sizex) / 4 * app.map_cel_size)
                    {
                        xpos = app.scr_y;
                        chara_worp(app, (short)(KEY_DIR_MOVE * app.map_cel_size), app.gchr_y[0], app.gchr_muki[0]);
                        app.scr_x = app.scr_min_x + app.map_cel_size + (KEY_DIR_31 - map_put_sizex) / 4 * app.map_cel_size;
                        app.scr_y = xpos;
                        app.mini_scr_x = app.scr_x - app.map_cel_size - (KEY_DIR_31 - map_put_sizex) / 4 * app.map_cel_size;
                        loop_flg = 1;
                    }
                }
                else
                {
                    if (app.scr_x > app.scr_max_x - app.scr_put_dot_size_x)
                    {
                        app.scr_x = app.scr_max_x - app.scr_put_dot_size_x;
                    }
                }
            }
            if (ofw < 0 - 1 * app.map_cel_size)
            {
                app.scr_x += ofw - (0 - 1 * app.map_cel_size);
                if (app.scr_loop_flg != 0)
                {
                    // This mirrors the right-edge warp: near the left threshold, character 0 is
                    // placed near the right side and scrolling continues from there.
                    if (app.scr_x <= app.scr_min_x + app.map_cel_size + (KEY_DIR_31 - map_put_sizex) / 4 * app.map_cel_size)
                    {
                        xpos = app.scr_y;
                        chara_worp(app, (short)(app.scr_max_x - KEY_DIR_31 * app.map_cel_size / 4 - 3 * app.map_cel_size), app.gchr_y[0], app.gchr_muki[0]);
                        app.scr_x = (app.scr_max_x - KEY_DIR_31 * app.map_cel_size / 2 + (KEY_DIR_31 - map_put_sizex) / 4 * app.map_cel_size) - 2 * app.map_cel_size;
                        app.scr_y = xpos;
                        app.mini_scr_x = app.scr_x - app.map_cel_size - (KEY_DIR_31 - map_put_sizex) / 4 * app.map_cel_size;
                        loop_flg = 1;
                    }
                }
                else
                {
                    if (app.scr_x < app.scr_min_x)
                    {
                        app.scr_x = app.scr_min_x;
                    }
                }
            }

            ofw = ypos - (app.scr_y + app.scr_put_dot_size_y / 2);
            if (ofw > 0)
            {
                app.scr_y += ofw;
                if (app.scr_loop_flg != 0)
                {
                    // Vertical looping triggers six cells before the bottom limit. Character 0 is
                    // sent to row KEY_DIR_0, and scr_x is saved and restored across the warp the
                    // same way.
                    if (app.scr_y >= app.scr_max_y - app.scr_put_dot_size_y - 6 * app.map_cel_size)
                    {
                        xpos = app.scr_x;
                        chara_worp(app, app.gchr_x[0], (short)(KEY_DIR_0 * app.map_cel_size), app.gchr_muki[0]);
                        app.scr_y = app.scr_min_y + app.map_cel_size + 6 * app.map_cel_size;
                        app.scr_x = xpos;
                        app.mini_scr_y = app.scr_y - 6 * app.map_cel_size;
                        loop_flg = 1;
                    }
                }
                else
                {
                    if (app.scr_y > app.scr_max_y - app.scr_put_dot_size_y)
                    {
                        app.scr_y = app.scr_max_y - app.scr_put_dot_size_y;
                    }
                }
            }
            if (ofw < 0 - 1 * app.map_cel_size)
            {
                app.scr_y += ofw - (-1 * app.map_cel_size);
                if (app.scr_loop_flg != 0)
                {
                    // This mirrors the bottom warp: near the top threshold, character 0 goes near
                    // the bottom and scr_y is set just above the bottom limit.
                    if (app.scr_y <= app.scr_min_y + 6 * app.map_cel_size)
                    {
                        xpos = app.scr_x;
                        chara_worp(app, app.gchr_x[0], (short)(app.scr_max_y - app.scr_put_dot_size_y - 6 * app.map_cel_size + 4 * app.map_cel_size), app.gchr_muki[0]);
                        app.scr_y = app.scr_max_y - app.scr_put_dot_size_y - app.map_cel_size - 6 * app.map_cel_size;
                        app.scr_x = xpos;
                        app.mini_scr_y = app.scr_y - 6 * app.map_cel_size;
                        loop_flg = 1;
                    }
                }
                else
                {
                    if (app.scr_y < app.scr_min_y)
                    {
                        app.scr_y = app.scr_min_y;
                    }
                }
            }

            // The mini-map origin follows the same dead-zone rule with clamping but never loops.
            // It is skipped after a warp because the warp code already placed mini_scr_x or
            // mini_scr_y.
            if (loop_flg == 0)
            {
                ofw = xpos - (app.mini_scr_x + app.mini_scr_put_dot_size_x / 2);
                if (ofw > 0)
                {
                    app.mini_scr_x += ofw;
                    if (app.mini_scr_x > app.scr_max_x - app.mini_scr_put_dot_size_x)
                    {
                        app.mini_scr_x = app.scr_max_x - app.mini_scr_put_dot_size_x;
                    }
                }
                if (ofw < 0 - app.map_cel_size)
                {
                    app.mini_scr_x += ofw - (0 - app.map_cel_size);
                    if (app.mini_scr_x < app.scr_min_x)
                    {
                        app.mini_scr_x = app.scr_min_x;
                    }
                }

                ofw = ypos - (app.mini_scr_y + app.mini_scr_put_dot_size_y / 2);
                if (ofw > 0)
                {
                    app.mini_scr_y += ofw;
                    if (app.mini_scr_y > app.scr_max_y - app.mini_scr_put_dot_size_y)
                    {
                        app.mini_scr_y = app.scr_max_y - app.mini_scr_put_dot_size_y;
                    }
                }
                if (ofw < 0 - app.map_cel_size)
                {
                    app.mini_scr_y += ofw - (0 - app.map_cel_size);
                    if (app.mini_scr_y < app.scr_min_y)
                    {
                        app.mini_scr_y = app.scr_min_y;
                    }
                }
            }
        }
        app.map_rewrite_flg = 1;
    }
}
