/*
 * Drives the game's screens one frame at a time, with paint_sub called once per frame as the entry
 * point. Before any screen runs, paint_sub handles the first-frame clear, pending blank frames, an
 * open dialog and any staged resource load, and each of these can use up the whole frame.
 * Otherwise it dispatches on app.gamPha to a per-screen handler. Most screens pair an init method,
 * which resets menu state and moves gamPha to a following value, with a proc method that draws,
 * reads app.joyTrg/app.joyCnt and sets the next gamPha itself, so a phase change takes effect on
 * the next frame. Handlers do not set soft-key labels directly: they write sftKeyChg/sftKeyChg2,
 * and paint_sub applies them at the end of the frame. State is shared through the GameLib object
 * (scr_flg, scr_hensu, sys_save, mem_* arrays) and class fields such as back_draw_cnt,
 * sys_window_flg and game_q_save_data.
 */
using UnityEngine;
using System;

public partial class gameSystem {

    /// <summary>
    /// The early returns set a priority order: first-frame clear, then pending blank frames, then
    /// an open dialog, then a staged load. Each of them ends the frame before the phase switch, and
    /// also before the soft-key label step at the bottom. After the switch the method blanks the
    /// frame again if a handler raised back_draw_cnt, applies label requests, and runs
    /// ijyou_soubi_chk when chr_soubi_keep ran at the start.
    /// </summary>
    private void paint_sub(GameLib app) {
        int i;
        // init_flg of 0 means nothing has been drawn yet. The first call only clears the screen
        // and sets the flag, so key processing starts on the second frame.
        if (app.init_flg == 0) {
            app.init_flg = 1;
            __setColor(app, 0);
            _fillRect(0, 0, game_disp_width, game_disp_height);
            return;
        }
        // back_draw_cnt counts frames still to be blanked. Each one zeroes not_flip_cnt, clears
        // the screen, ends the frame and counts down. The save screen sets it to 3 after a
        // purchase request or store jump, which gives three black frames before normal drawing
        // resumes.
        if (back_draw_cnt > 0) {
            app.not_flip_cnt = 0;
            __setColor(app, 0);
            _fillRect(0, 0, game_disp_width, game_disp_height);
            back_draw_cnt--;
            return;
        }
        // Font selection and key_proc come before the dialog, loader and phase branches below, so
        // every branch reads app.joyTrg and app.joyCnt after key_proc has run this frame.
        setFont(0, KEY_DIR_9);
        key_proc(app);
        // touch_area_wait is a countdown that stops at zero. Turning the pad display on through
        // the toggle below resets it to 0 at once.
        if (app.touch_area_wait != 0) {
            app.touch_area_wait--;
        }
        // keep_data_chk_start brackets the frame: chr_soubi_keep runs here before any handler, and
        // ijyou_soubi_chk runs at the very end. Title reset and title init both clear the flag, so
        // neither check runs while the title is shown.
        if (app.keep_data_chk_start != 0) {
            chr_soubi_keep(app);
        }
        // While dialogFlg is set, the dialog is redrawn every frame and the method returns before
        // the phase switch, so the screen underneath gets no input. Closing it needs a joyTrg bit
        // in mask 8389632 (bits 10 and 23).
        if (app.dialogFlg != 0) {
            dialog(app, "rewrite");
            if ((app.joyTrg & 8389632L) != 0L) {
                // Closing a dialog over phase KEY_DIR_0 or 10 sets not_flip_cnt to 2, the same
                // value other screen changes in this file use.
                if (app.gamPha == KEY_DIR_0 || app.gamPha == 10) {
                    app.not_flip_cnt = 2;
                }
                app.diaSubStr = string.Empty;
                app.diaSubStr2 = string.Empty;
                for (i = 0; i < 2; i++) {
                    app.dia_sub_str[i] = string.Empty;
                }
                // The dialog's sub-strings are emptied so a later dialog does not show stale text.
                // map_rewrite_flg is raised, as the map and battle entry phases also do.
                app.map_rewrite_flg = 1;
                app.dialogFlg = 0;
                // With bit 524288 of mnuFlg set, the cursor is re-armed over player_max entries
                // from selUse, and the second soft key is pinned to KEY_DIR_8 in both the request
                // and the current value, so the apply step at the bottom does not relabel it.
                if ((app.mnuFlg & 524288) != 0) {
                    app.sftKeyChg = app.sftKeyNum;
                    app.sftKeyNum = 0;
                    app.sftKeyChg2 = KEY_DIR_8;
                    app.sftKeyNum2 = KEY_DIR_8;
                    sel_ctrl_init(app, 2, app.selUse, app.player_max);
                } else {
                    app.sftKeyChg = app.sftKeyNum;
                    app.sftKeyNum = 0;
                    app.sftKeyChg2 = app.sftKeyNum2;
                    app.sftKeyNum2 = 0;
                    snd_req_sub(app, KEY_DIR_4, 1);
                    // item_use_mode nonzero means the dialog reported the result of using an item
                    // or skill. The code decides whether the target picker should open again so
                    // the same item or skill can be used a second time.
                    if (app.item_use_mode != 0) {
                        int reopen = 0;
                        // Modes 1, 2 and 7 reopen only while get_have_item_num still reports a
                        // nonzero count for use_item_num. Mode 2 picks over 1 entry; modes 1 and 7
                        // pick over player_max.
                        if (app.item_use_mode == 1 || app.item_use_mode == 2 || app.item_use_mode == 7) {
                            if (get_have_item_num(app, app.use_item_num, 0) != 0) {
                                reopen = 1;
                                if (app.item_use_mode == 2) {
                                    sel_ctrl_init(app, 0, app.selUse, 1);
                                } else {
                                    sel_ctrl_init(app, 0, app.selUse, app.player_max);
                                }
                            }
                        } else if (app.item_use_mode == 5 || app.item_use_mode == 6) {
                            // Modes 5 and 6 compare scr_hensu[286 + use_item_chr] with the cost
                            // from ace_shouhi_sp_get for the skill. Example: a value of 30 against
                            // a cost of 40 fails, so reopen stays 0 and the use state is cleared
                            // below. Mode 6 picks over 1 entry; mode 5 picks over player_max.
                            if (app.scr_hensu[286 + app.use_item_chr] >= ace_shouhi_sp_get(app, app.use_item_chr, skill_data_tbl[app.use_item_num][0], app.use_item_num)) {
                                reopen = 1;
                                if (app.item_use_mode == 6) {
                                    sel_ctrl_init(app, 0, app.selUse, 1);
                                } else {
                                    sel_ctrl_init(app, 0, app.selUse, app.player_max);
                                }
                            }
                        }
                        // When nothing reopens, the use state is reset to its idle values (-1 item
                        // and character, mode 0). mnuFlg &= -8321 clears bits 128 and 8192, since
                        // 8321 - 1 = 8192 + 128.
                        if (reopen == 0) {
                            app.mnuFlg &= -8321;
                            app.use_item_num = -1;
                            app.use_item_chr = -1;
                            app.item_use_mode = 0;
                            // An empty carried list also hides the item selection, so the menu
                            // does not show a list with no rows.
                            if (app.have_item_list_max <= 0) {
                                app.show_item_sel = 0;
                            }
                        }
                    }
                }
            }
            return;
        }
        // Staged loading: get_res_mode selects a row of get_res_mode_tbl (mode minus 1), and
        // get_res_mode_idx steps through that row one entry per frame. Each code does one chunk of
        // work and sets the gauge length (0, 90, 180, 270 or 360). sys_window_flg is set to
        // KEY_DIR_19 for the whole run, and bit 32 is cleared when the row ends.
        if (app.get_res_mode != 0) {
            sys_window_flg = KEY_DIR_19;
            // Codes not listed, and the end marker 4, do nothing here. The index still advances
            // past them.
            switch (get_res_mode_tbl[app.get_res_mode - 1][app.get_res_mode_idx]) {
            case 1:
                app.draw_gage_len = 0;
                break;
            case 2:
                app.draw_gage_len = 90;
                break;
            case 3:
                // If check_free_size fails, err_code becomes 2 and the method returns before
                // get_res_mode_idx++, so the same step runs again on the next frame.
                if (check_free_size(app, 409600) == 0) {
                    app.err_code = 2;
                    return;
                }
                // Code 3 loads font sets 1 and 2 and sets datIni before the gauge moves to 180.
                char_font_set(app, 1);
                char_font_set(app, 2);
                app.datIni = 1;
                app.draw_gage_len = 180;
                break;
            case 7:
                app.draw_gage_len = 270;
                break;
            case 9:
                app.draw_gage_len = 360;
                break;
            case 8:
                // Code 8 prepares the current map. It needs less free space than code 3 (307200
                // against 409600) and handles failure the same way, retrying the step on the next
                // frame.
                if (check_free_size(app, 307200) == 0) {
                    app.err_code = 2;
                    return;
                }
                // Map-specific setup reruns only when field (scr_hensu[267]) or place
                // (scr_hensu[268]) differs from fldNum/plaNum, and then records the pair. Title
                // reset sets both to -1, so the first map load after the title always rebuilds.
                if (app.fldNum != app.scr_hensu[267] || app.plaNum != app.scr_hensu[268]) {
                    // Field 0 uses half the put width, rounded up: map_put_sizex 21 gives (21 + 1)
                    // / 2 = 11. The row count, cell size, line width and mini-map size are also
                    // set per branch.
                    if (app.scr_hensu[267] == 0) {
                        app.map_put_size_x = (short)((map_put_sizex + 1) / 2);
                        app.map_put_size_y = KEY_DIR_MOVE;
                        app.map_cel_size = KEY_DIR_27;
                        app.map_cel_line_x = KEY_DIR_MOVE;
                        app.mini_map_put_size_x = KEY_DIR_11;
                        app.mini_map_put_size_y = KEY_DIR_11;
                    } else {
                        app.map_put_size_x = (short)map_put_sizex;
                        app.map_put_size_y = KEY_DIR_11;
                        app.map_cel_size = KEY_DIR_7;
                        app.map_cel_line_x = KEY_DIR_12;
                        app.mini_map_put_size_x = KEY_DIR_ASTER;
                        app.mini_map_put_size_y = KEY_DIR_ASTER;
                    }
                    mov_yuka_chk_init(app);
                    app.enco_chk_flg = 0;
                    // Fields KEY_DIR_7, KEY_DIR_11 and KEY_DIR_16 use fixed image sets 7 and 8.
                    // Every other field looks up map_png_tbl by field and place.
                    if (app.scr_hensu[267] == KEY_DIR_7) {
                        map_png_set(app, 7);
                    } else if (app.scr_hensu[267] == KEY_DIR_11 || app.scr_hensu[267] == KEY_DIR_16) {
                        map_png_set(app, 8);
                    } else {
                        map_png_set(app, map_png_tbl[app.scr_hensu[267]][app.scr_hensu[268]]);
                    }
                    // The enemy table and fldNum/plaNum are updated together, after the images, so
                    // a repeat of this step with the same map skips all of it.
                    map_emy_tbl_get(app, app.scr_hensu[267], app.scr_hensu[268]);
                    app.fldNum = (sbyte)app.scr_hensu[267];
                    app.plaNum = (sbyte)app.scr_hensu[268];
                    // Field 0 gets font set KEY_DIR_19 and every other field USER_KEY_BUTTON_MAX.
                    // Phase 71 repeats this choice when it restores a map after battle.
                    if (app.scr_hensu[267] == 0) {
                        char_font_set(app, KEY_DIR_19);
                    } else {
                        char_font_set(app, USER_KEY_BUTTON_MAX);
                    }
                }
                // map_chr_img_set runs on every code 8 step, even when the map did not change.
                map_chr_img_set(app, app.scr_hensu[267]);
                break;
            }
            // The index moves before drawing, and the end test below reads the entry after the one
            // just processed. The row stops as soon as the next code is 4, without running an
            // extra frame on it.
            app.get_res_mode_idx++;
            // Mode 1, the boot load, shows the progress gauge. Other modes draw a black screen
            // with a centered loading string.
            if (app.get_res_mode == 1) {
                draw_gage(app, app.draw_gage_len);
            } else {
                __setColor(app, 0);
                _fillRect(0, 0, game_disp_width, game_disp_height);
                // scr_flg[111] nonzero suppresses the loading string and leaves a plain black
                // screen.
                if (app.scr_flg[111] == 0) {
                    __setColor(app, 16777215);
                    if (japan) {
                        _drawStringWidthCenter("Now Loading...", game_disp_width / 2, game_disp_height / 2 + app.fonty);
                    } else {
                        _drawStringWidthCenter("Now loading...", game_disp_width / 2, game_disp_height / 2 + app.fonty);
                    }
                }
            }
            // On reaching the 4 marker, both loader fields are zeroed. From the next frame the
            // phase switch runs again with whatever gamPha the caller set before starting the
            // load.
            if (get_res_mode_tbl[app.get_res_mode - 1][app.get_res_mode_idx] == 4) {
                app.get_res_mode = 0;
                app.get_res_mode_idx = 0;
                sys_window_flg &= -33;
            }
            return;
        }
        // sysTim counts frames and curTim cycles 0, 1, 2. Example: sysTim 7 gives curTim 1. Prompt
        // icons add curTim to their y position, so they move by up to 2 pixels in a three-frame
        // cycle.
        app.sysTim++;
        app.curTim = app.sysTim % 3;
        // A _KEY_DIR_31 trigger switches the pad display, but only while pad_chg_wait is 0, so
        // repeats within the following five frames are ignored.
        if ((app.joyTrg & _KEY_DIR_31) != 0L && app.pad_chg_wait == 0) {
            snd_req_sub(app, KEY_DIR_4, 1);
            // Turning on stores sys_save[198] + 1, which is nonzero even when 198 holds 0. The
            // option screen reverses this by writing the value minus 1 back to 198.
            // sys_key_req_non_flg follows the on/off state.
            if (app.sys_save[KEY_DIR_15] == 0) {
                app.sys_save[KEY_DIR_15] = (sbyte)(app.sys_save[198] + 1);
                app.touch_area_wait = 0;
                app.sys_key_req_non_flg = 1;
            } else {
                app.sys_save[KEY_DIR_15] = 0;
                app.sys_key_req_non_flg = 0;
            }
            // The five-frame wait also applies when other code sets pad_chg_wait to 5, for example
            // on leaving battle, the title or the world map.
            app.pad_chg_wait = 5;
        }
        // On each waiting frame, stored touch positions and the next player position are cleared,
        // so input from the frame of the switch is not acted on.
        if (app.pad_chg_wait != 0) {
            touch_pos_clr();
            ply_next_pos_init(app);
            app.pad_chg_wait--;
        }
        // Phase dispatch. Where two cases share a handler, the first one runs init and proc and
        // init moves gamPha to the second, so later frames run proc alone. Example: 20 runs
        // paint_load_menu_init, which sets KEY_DIR_8; that phase then runs proc only.
        switch (app.gamPha) {
        // Boot phase. It clears both soft labels and the screen, then advances one gamMod step per
        // frame: 0 checks file space, 20 opens the record store, 3 loads or resets saved data, 1
        // marks the save as used, and 2 starts the staged load and picks intro or logo.
        case 0:
            _setSoftLabel(app, 0, string.Empty);
            app.sftKeyChg = -1;
            app.sftKeyNum = 0;
            _setSoftLabel(app, 1, string.Empty);
            app.sftKeyChg2 = -1;
            app.sftKeyNum2 = 0;
            __setColor(app, 0);
            _fillRect(0, 0, game_disp_width, game_disp_height);
            if (app.gage_disp_flg != 0 && app.gamMod == 2) {
                draw_gage(app, 0);
            }
            __setColor(app, 16777215);
            switch (app.gamMod) {
            case 0:
                sys_window_flg = 2;
                // Only when no error is recorded yet and file_free_size reports 0 does the method
                // set err_code 1 and return, leaving gamMod at 0.
                if (app.err_code == 0 && file_free_size(app) == 0) {
                    app.err_code = 1;
                    return;
                }
                app.gamMod = KEY_DIR_7;
                break;
            case 20:
                // If _initRecordStore leaves err_code nonzero, gamMod stays 20 and the method
                // returns.
                _initRecordStore(app);
                if (app.err_code != 0) {
                    return;
                }
                app.gamMod = 3;
                break;
            case 3:
                // The system record is read into any_buff first, so byte 0 can be tested without
                // overwriting sys_save. A zero byte, or gamIniFlg, means fresh state: scr_flg
                // (901), scr_hensu (1669) and tmp_hensu (3 × 94) are zeroed and gamMod goes to 1.
                data_idx_load(app, app.any_buff, 0, app.sys_save.Length);
                if (app.gamIniFlg || app.any_buff[0] == 0) {
                    app.gamIniFlg = false;
                    for (i = 0; i < 901; i++) {
                        app.scr_flg[i] = 0;
                    }
                    for (i = 0; i < 1669; i++) {
                        app.scr_hensu[i] = 0;
                    }
                    for (i = 0; i < 3; i++) {
                        for (int j = 0; j < 94; j++) {
                            app.tmp_hensu[i * 94 + j] = 0;
                        }
                    }
                    app.gamMod = 1;
                    snd_vol_chg(app);
                } else {
                    // Only a record with a nonzero first byte is loaded into sys_save itself.
                    // Volume and saved key positions are then applied from it.
                    data_idx_load(app, app.sys_save, 0, app.sys_save.Length);
                    snd_vol_chg(app);
                    // Two 16-bit positions are rebuilt from little-endian byte pairs at 200–201
                    // and 202–203. The & 255 keeps signed bytes from sign-extending: sys_save[200]
                    // = -16 with sys_save[201] = 1 gives (1 << 8) | 240 = 496.
                    key_pos_chg(app, (app.sys_save[201] & 255) << 8 | app.sys_save[200] & 255, (app.sys_save[203] & 255) << 8 | app.sys_save[202] & 255);
                    // sys_save[0] of 0 sends boot through gamMod 1, which writes 1 back and saves.
                    // A later boot then goes straight to gamMod 2.
                    if (app.sys_save[0] == 0) {
                        app.gamMod = 1;
                    } else {
                        app.gamMod = 2;
                    }
                }
                // The message speed follows the saved option, as leaving the option screen sets it.
                txt_spd_chg(app);
                app.gage_disp_flg = 1;
                break;
            case 1:
                if (app.sys_save[0] != 1) {
                    app.sys_save[0] = 1;
                    data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
                }
                app.gamMod = 2;
                break;
            // Starting loader row 1 here means the loader block above takes over the following
            // frames. The chosen phase (109 for the intro when gamIniFlg2 is set, otherwise 2 for
            // the logo) runs only after that row ends.
            case 2:
                app.get_res_mode = 1;
                app.get_res_mode_idx = 0;
                app.draw_gage_len = 0;
                if (app.gamIniFlg2) {
                    app.gamPha = 109;
                } else {
                    app.gamPha = 2;
                }
                effect_data_set(app, 0);
                app.gage_disp_flg = 0;
                break;
            }
            break;
        // The intro runs once per start: paint_intro_init clears gamIniFlg2 and moves to 110, so
        // later boots skip it.
        case 109:
            paint_intro_init(app);
            paint_intro_proc(app);
            break;
        case 110:
            paint_intro_proc(app);
            break;
        // Phase 2 resets the logo sequence and loads the first logo. Phase 3 loads the next logo
        // without resetting logo_idx.
        case 2:
            paint_logo_init(app);
            paint_logo_load(app);
            break;
        case 3:
            paint_logo_load(app);
            break;
        // Logo display. The logo image is drawn, then a black overlay whose alpha is 255 *
        // fade_cnt / 5. Example: fade_cnt 5 gives 255 (fully covered) and 2 gives 102.
        case 4:
            _drawImageNumCenter(app, 1, game_disp_width / 2, game_disp_height / 2);
            fillRectRGB(0, 0, game_disp_width, game_disp_height, 0 | (255 * app.fade_cnt / 5 & 255) << KEY_DIR_11, 0, 1);
            i3d_flush(app);
            // When logo_cnt reaches 0, the next phase is taken from logo_pha_chg[logo_idx] and
            // logo_idx moves on, so a phase-3 entry in that table loads the next logo.
            if (app.logo_cnt == 0) {
                app.gamPha = logo_pha_chg[app.logo_idx];
                app.logo_idx++;
                // Each move to the title advances a counter in sys_save[KEY_DIR_24] through 0 → 2
                // → 1 → 0 → 2 and saves it. The title shows its campaign badge only at 2, so the
                // badge appears on every third start. The campaign screen writes 99, which lies
                // outside 0–2 and ends the cycle.
                if (app.gamPha == 5 && app.sys_save[KEY_DIR_24] <= 2) {
                    if (app.sys_save[KEY_DIR_24] == 0) {
                        app.sys_save[KEY_DIR_24] = 2;
                    } else {
                        app.sys_save[KEY_DIR_24]--;
                    }
                    data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
                }
            } else {
                sys_key_req(KEY_DIR_10, 0, 0, game_disp_width, game_disp_height, 1, 2);
                // A trigger in mask 8389632 is taken only once the fade-in has finished (fade_cnt
                // 0). It sets logo_cnt to 5, which starts the fade-out early.
                if (app.fade_cnt == 0 && (app.joyTrg & 8389632L) != 0L) {
                    app.logo_cnt = 5;
                }
                // logo_cnt counts down every frame. At 5 or above, fade_cnt falls (fade-in); below
                // 5 it rises. After a trigger the sequence is logo_cnt 4, 3, 2, 1, 0 with fade_cnt
                // 1 to 5, so the logo is fully covered on the frame before the phase changes.
                app.logo_cnt--;
                if (app.logo_cnt < 5) {
                    app.fade_cnt++;
                } else if (app.fade_cnt != 0) {
                    app.fade_cnt--;
                }
            }
            break;
        // Phase 5 rebuilds the title from scratch. A false return from reset (not enough memory)
        // or proc (a quick load started) ends paint_sub at once, skipping the label step and the
        // end-of-frame check.
        case 5:
            if (!paint_title_reset(app)) {
                return;
            }
            paint_title_init(app);
            if (!paint_title_proc(app)) {
                return;
            }
            break;
        // Phase 6 reinitialises the title without the reset. paint_title_init stores 6 in
        // bk_gamPha, so screens that return through bk_gamPha come back here.
        case 6:
            paint_title_init(app);
            if (!paint_title_proc(app)) {
                return;
            }
            break;
        case 7:
            if (!paint_title_proc(app)) {
                return;
            }
            break;
        case 100:
            paint_campaign_init(app);
            paint_campaign_proc(app);
            break;
        case 101:
            paint_campaign_proc(app);
            break;
        // Phase 102 follows a claimed campaign reward. It switches to 5 before opening an external
        // page through jump_web_page2 with one of two region-specific address pairs, so the title
        // is rebuilt on the next frame.
        case 102:
            app.gamPha = 5;
            __setColor(app, 0);
            _fillRect(0, 0, game_disp_width, game_disp_height);
            if (japan) {
                jump_web_page2("fb://profile/100000000000001", "http://www.facebook.com/example.japan");
            } else {
                jump_web_page2("fb://profile/100000000000002", "http://www.facebook.com/example.global");
            }
            break;
        // Phase 106 takes down the news window, then runs the contact handler at once. That
        // handler switches to 5 in the same frame, so 107 is never seen as a standing phase from
        // here.
        case 106:
            news_window_release();
            app.gamPha = 107;
            paint_contact_proc(app);
            break;
        case 107:
            paint_contact_proc(app);
            break;
        // Prompt for saving clear data. A trigger in mask 8389632 goes to phase KEY_DIR_11 with
        // clr_save_flg set and writes sys_save[6] = 1. That byte makes the title's new-game entry
        // ask which kind of new game to start.
        case 44: {
            if ((app.joyTrg & 8389632L) != 0L) {
                snd_req_sub(app, KEY_DIR_4, 1);
                app.gamPha = KEY_DIR_11;
                app.selMnu = 5;
                app.title_jump = 1;
                app.selGrp = 0;
                app.selSys = 0;
                app.sftKeyChg = 9;
                app.clr_save_flg = 1;
                app.sys_save[6] = 1;
                data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
                menu_bup_get(app);
                app.key_pad_not_draw = 0;
                app.key_spr_not_draw = 0;
            }
            __setColor(app, 0);
            // The fill height game_disp_height - (game_disp_height - 116) reduces to 116 at any
            // screen height. It blacks out the top 116 rows, and the message window fills the
            // bottom 116 rows.
            _fillRect(0, 0, game_disp_width, game_disp_height - (game_disp_height - 116));
            window_draw(app, 0, game_disp_height - 116, game_disp_width, 116, 4);
            __setColor(app, 16777215);
            if (japan) {
                drawStringCenter("クリアデータをセーブします｡", game_disp_width / 2, game_disp_height - 116 + KEY_DIR_29);
            } else {
                drawStringCenter("Save Clear Data.", game_disp_width / 2, game_disp_height - 116 + KEY_DIR_29);
            }
            draw_ptn(app, 253, game_disp_width - KEY_DIR_15, game_disp_height - KEY_DIR_17 + app.curTim);
            // sys_key_req_non_flg is set to 0 around this sys_key_req call and restored
            // afterwards. The key area is requested with the flag clear whatever the pad setting
            // is. The same bracket appears around other sys_key_req calls in this file.
            sbyte keepNonFlg = app.sys_key_req_non_flg;
            app.sys_key_req_non_flg = 0;
            sys_key_req(KEY_DIR_10, 0, 0, game_disp_width, game_disp_height, 1, 2);
            app.sys_key_req_non_flg = keepNonFlg;
            break;
        }
        // Load (20–23) and save (24–27) menus. Each proc checks gamPha itself to choose its list,
        // confirm or notice sub-phase.
        case 20:
            paint_load_menu_init(app);
            paint_load_menu_proc(app);
            break;
        case 21:
        case 22:
        case 23:
            paint_load_menu_proc(app);
            break;
        case 24:
            paint_save_menu_init(app);
            paint_save_menu_proc(app);
            break;
        case 25:
        case 26:
        case 27:
            paint_save_menu_proc(app);
            break;
        // Phase 11 releases control, battle, bust and map images, then starts loader row 2 and
        // moves to KEY_DIR_MOVE. The map is rebuilt once that row ends.
        case 11:
            ctl_img_free(app);
            btl_chr_img_init(app);
            menu_bup_clear(app);
            map_chr_img_free(app);
            // When continuing from a save, and only when scr_flg[60] is clear, warp walking is
            // stopped and efe_wait_pha is set to 2.
            if (app.continue_flg != 0 && app.scr_flg[60] == 0) {
                app.worpWalk = 0;
                app.efe_wait_pha = 2;
            }
            app.get_res_mode = 2;
            app.get_res_mode_idx = 0;
            app.draw_gage_len = 0;
            app.gamPha = KEY_DIR_MOVE;
            app.sftKeyChg = 0;
            app.bk_sftKeyChg2 = -1;
            app.bk_sftKeyChg = -1;
            app.ply_make_end_flg = false;
            app.key_spr_not_draw = 0;
            app.key_pad_not_draw = 0;
            break;
        // Map setup after loading. If free memory is short it sets err_code 2 and returns without
        // changing gamPha, so the setup runs again on the next frame.
        case 12:
            if (check_free_size(app, 307200) == 0) {
                app.err_code = 2;
                return;
            }
            // mapNum packs field and place as (field << 2) + place. Field 2, place 1 gives 9;
            // numbers stay distinct only while place is below 4.
            app.mapNum = (sbyte)((app.scr_hensu[267] << 2) + app.scr_hensu[268]);
            gchr_init(app);
            scr_init(app, 0);
            app.scr_hensu[0] = 3;
            effect_work_init();
            app.air_ship_ofy = 0;
            app.air_ship_addy = 0;
            // On field 0 with scr_flg[62] set, scr_flg[62] is consumed, air_ship_ofy is set and
            // flags KEY_DIR_24 and 58 are rewritten. An effect is started if
            // scr_flg[KEY_DIR_ANA_ALL4] is 3.
            if (app.scr_flg[62] != 0 && app.scr_hensu[267] == 0) {
                app.air_ship_ofy = KEY_DIR_19;
                app.scr_flg[62] = 0;
                app.scr_flg[KEY_DIR_24] = 2;
                app.scr_flg[58] = 0;
                if (app.scr_flg[KEY_DIR_ANA_ALL4] == 3) {
                    efe_set(app, 11, 4, KEY_ALL_WORK_IDX, KEY_ALL_WORK_IDX, 0);
                    app.scr_flg[KEY_DIR_ANA_ALL4] = 0;
                }
            }
            // A continued game restores the airship offset or image pattern from
            // scr_flg[KEY_DIR_24], and sets map_name_cancel when scr_flg[60] is set.
            if (app.continue_flg != 0) {
                if (app.scr_flg[KEY_DIR_24] == 2) {
                    app.air_ship_ofy = KEY_DIR_19;
                } else if (app.scr_flg[KEY_DIR_24] == 3) {
                    app.image_ptn[1] = KEY_DIR_10;
                }
                if (app.scr_flg[60] != 0) {
                    app.map_name_cancel = 1;
                }
            }
            map_bgm_req_set(app);
            // A fresh entry zeroes scr_hensu[100 .. 100 + KEY_DIR_7 - 1] and resets encounters. A
            // continued game instead may set scr_hensu[631].
            if (app.continue_flg == 0) {
                for (i = 0; i < KEY_DIR_7; i++) {
                    app.scr_hensu[100 + i] = 0;
                }
                encounter_init(app);
            } else if (app.scr_hensu[631] == 0 && app.scr_hensu[645] == 0 && app.scr_flg[870] >= 0 && app.scr_flg[870] + 1 < 5) {
                // This runs only when scr_hensu[631] and [645] are 0 and scr_flg[870] is 0–3.
                // scr_hensu[631] gets NextRandom % 4 + 1, for example 10 → 3.
                app.scr_hensu[631] = (short)(NextRandom(app) % 4 + 1);
            }
            app.scr_hensu[230] = 0;
            app.mnuFlg = 0;
            app.selMnu = 0;
            app.map_rewrite_flg = 1;
            app.gamPha = KEY_DIR_0;
            app.joy_wait = 8L;
            app.map_effect_mode = 0;
            map_ptn_tbl_get(app, app.scr_hensu[267], app.scr_hensu[268]);
            map_ex_ptn_tbl_get(app, app.scr_hensu[267], app.scr_hensu[268]);
            app.scr_loop_flg = 0;
            // Only field 0 scrolls in a loop. Every other field sets scr_loop_flg to 0 just above.
            if (app.scr_hensu[267] == 0) {
                app.scr_loop_flg = 1;
            }
            // The scroll view is built in order: its data, then a push, then its stop bounds from
            // scr_min/max. Map stop and warp tables for the current field and place are loaded
            // after that.
            v2_scr_data_set(app, 0, 0, 0, 0, app.map_put_size_x, app.map_put_size_y);
            v2_scr_push(app, 0);
            v2_scr_stop_set(app, 0, app.scr_min_x, app.scr_min_y, app.scr_max_x, app.scr_max_y);
            map_stop_get(app, app.scr_hensu[267], app.scr_hensu[268]);
            map_worp_get(app, app.scr_hensu[267], app.scr_hensu[268]);
            // scr_flg[60] is a one-shot request. It is moved into scr_flg[59] and cleared, so the
            // next map entry gets 59 = 0 unless 60 is raised again.
            if (app.scr_flg[60] == 0) {
                app.scr_flg[59] = 0;
            } else {
                app.scr_flg[59] = 1;
                app.scr_flg[60] = 0;
            }
            // scr_btl_field of -1 makes the next battle choose its background from the map; a
            // value of 0 or more forces a background once.
            app.scr_btl_field = -1;
            __setColor(app, 0);
            _fillRect(0, 0, game_disp_width, game_disp_height);
            map_name_chk(app, app.scr_hensu[229]);
            if (app.scr_flg[KEY_DIR_ANA_ALL4] >= 2) {
                efe_set(app, 11, 4, KEY_ALL_WORK_IDX, KEY_ALL_WORK_IDX, 0);
                app.scr_flg[KEY_DIR_ANA_ALL4] = 0;
            }
            // 9999 in the first column of map_escape_tbl leaves scr_hensu[237] as it is. Any other
            // value resets it to 0.
            if (map_escape_tbl[app.scr_hensu[229]][0] != 9999) {
                app.scr_hensu[237] = 0;
            }
            sys_window_flg = KEY_DIR_3;
            break;
        // Phase 32 resets the retry data before entering battle. Phase 49 enters without that
        // reset.
        case 32:
            btl_retry_data_init(app);
            paint_battle_enter(app);
            break;
        case 49:
            paint_battle_enter(app);
            break;
        // Phase 33 builds the battle once, and paint_battle_setup moves to KEY_DIR_21. Phase 34
        // and later frames run the battle loop only.
        case 33:
            paint_battle_setup(app);
            paint_battle_proc(app);
            break;
        case 34:
            paint_battle_proc(app);
            break;
        // Main script/map phase. It handles a hold-to-toggle on sys_save[5], runs or pauses the
        // script, picks sync_time from the current state, and draws the frame.
        case 13:
            snd_on_off_chk(app);
            // jidou_on_off_tim counts consecutive frames with _KEY_DIR_17 in joyCnt and resets on
            // release.
            if ((app.joyCnt & _KEY_DIR_17) != 0L) {
                app.jidou_on_off_tim++;
            } else {
                app.jidou_on_off_tim = 0;
            }
            // The toggle fires exactly when the count reaches 6, so a longer hold toggles once. It
            // does not fire while bit KEY_DIR_19 of mnuFlg is set.
            if (app.jidou_on_off_tim == 6 && (app.mnuFlg & KEY_DIR_19) == 0) {
                snd_req_sub(app, KEY_DIR_4, 1);
                app.scr_flg[KEY_DIR_22] = -1;
                // + binds tighter than &, so this flips bit 0 of sys_save[5]: 0 → 1 and 1 → 0.
                app.sys_save[5] = (sbyte)(app.sys_save[5] + 1 & 1);
                vib_time_set(app, 2);
            }
            // sync_time starts at KEY_DIR_ALL and is lowered only when run_scr left no pending
            // move: to 90 with a menu open or cptDrw bits in 5128, otherwise to 60 when the script
            // is locked or waiting on a message.
            app.sync_time = KEY_DIR_ALL;
            // cptDrw bit 2097152 shows the message history instead of running the script. If
            // run_scr sets the bit during this frame, paint_scr is skipped until the next frame.
            if ((app.cptDrw & 2097152) != 0) {
                rireki_draw(app);
            } else {
                run_scr(app);
                if (!app.mov_next_chk && !app.mov_next_flg) {
                    if (app.mnuFlg != 0 || (app.cptDrw & 5128) != 0) {
                        app.sync_time = 90;
                    } else if (Scr_lock_chk(app) || app.scr_msg_wait != 0) {
                        app.sync_time = 60;
                    }
                }
                if ((app.cptDrw & 2097152) == 0) {
                    paint_scr(app);
                }
            }
            game_end_chk(app);
            // A request for soft label 2 is withdrawn while scr_flg[81] is set.
            if (app.sftKeyChg == 2 && app.scr_flg[81] != 0) {
                app.sftKeyChg = 0;
            }
            // The frame overlay is drawn unless mnuFlg has a KEY_DIR_3 bit set.
            if ((app.mnuFlg & KEY_DIR_3) == 0) {
                cock_waku_draw(app, 0);
            }
            break;
        // Phase 47 also clears the screen and arms the five-frame pad wait before the shared exit.
        // Both 47 and 37 end with gamPha 71, which paint_battle_exit sets last.
        case 47:
            app.gamPha = KEY_DIR_24;
            __setColor(app, 0);
            _fillRect(0, 0, game_disp_width, game_disp_height);
            app.pad_chg_wait = 5;
            paint_battle_exit(app);
            break;
        case 37:
            paint_battle_exit(app);
            break;
        // Return to the map after battle. Map images come back, fonts are reloaded if battle entry
        // deleted them, markers are reset and combat currency is committed.
        case 71:
            map_chr_img_set(app, app.scr_hensu[267]);
            if (app.map_op_del_flg) {
                if (app.scr_hensu[267] == 0) {
                    char_font_set(app, KEY_DIR_19);
                } else {
                    char_font_set(app, USER_KEY_BUTTON_MAX);
                }
            }
            // Battle entry turns scr_hensu[230] from 0 into 2. It goes back to 0 here, so the
            // marker lasts only for the battle.
            if (app.scr_hensu[230] == 2) {
                app.scr_hensu[230] = 0;
            }
            // scr_hensu[366] counts the battles left before the difficulty can be changed again.
            // The option screen sets it to KEY_DIR_7, and each return from battle lowers it by
            // one, stopping at 0.
            if (app.scr_hensu[366] != 0) {
                app.scr_hensu[366]--;
            }
            app.mnuFlg = 0;
            app.selMnu = 0;
            app.map_rewrite_flg = 1;
            app.gamPha = KEY_DIR_0;
            app.bk_gamPha = KEY_DIR_0;
            app.btl_atr_wait = 6;
            // btl_shouhi_agp_num is added to the 32-bit value at kakin_hensu slot 0 and saved,
            // then cleared. Until then the game-over screen shows the sum of both.
            if (app.btl_shouhi_agp_num != 0) {
                sint_add(app, app.kakin_hensu, 0, app.btl_shouhi_agp_num);
                data_idx_save_short(app, app.kakin_hensu, 5, 0, 2);
                app.btl_shouhi_agp_num = 0;
            }
            break;
        case 38:
            paint_game_over_init(app);
            paint_game_over_proc(app);
            break;
        case 39:
            paint_game_over_proc(app);
            break;
        // World map entry. The list is sized to have_item_list_max and the next frames run phase
        // KEY_DIR_28.
        case 40:
            app.gamPha = KEY_DIR_28;
            app.sftKeyChg = 3;
            app.map_name_pha = 0;
            app.sftKeyChg2 = 0;
            app.player_max = (sbyte)player_num_get(app);
            app.show_chr = 0;
            app.selCurPos = 0;
            world_map_show_init(app);
            drag_button_init(0, 1, 0, 80, app.have_item_list_max, 4, 1, null);
            break;
        case 41:
            paint_world_map_jump(app);
            break;
        case 15:
            paint_zukan_init(app);
            paint_zukan_proc(app);
            break;
        case 16:
            paint_zukan_proc(app);
            break;
        case 14:
            paint_help_init(app);
            paint_help_proc(app);
            break;
        case 18:
            paint_help_proc(app);
            break;
        // Phase 62 resets list and cursor state, then moves to 63, which draws the menu and
        // handles its input every frame.
        case 62:
            app.selGrp = 0;
            app.selSys = 0;
            app.itemIdx = 0;
            app.itemIdxSta = 0;
            app.sftKeyChg = 3;
            app.sftKeyChg2 = 0;
            app.player_max = (sbyte)player_num_get(app);
            kakin_sel_ctrl_init(app);
            app.gamPha = 63;
            break;
        case 63:
            kakin_menu_draw(app);
            cock_waku_draw(app, 0);
            kakin_chk_ctrl(app);
            break;
        // Phase 8 sets the labels for the history screen and moves to 9 on the same frame. The
        // option screen enters it with bit 512 of joyTrg.
        case 8:
            app.sftKeyChg = 3;
            app.sftKeyChg2 = 0;
            app.gamPha = 9;
            break;
        case 9:
            paint_history(app);
            break;
        case 17:
            paint_option_init(app);
            paint_option_proc(app);
            break;
        case 19:
            paint_option_proc(app);
            break;
        // Phase 50 stops music, requests track 0, hides the pad sprites and moves to
        // KEY_DIR_ASTER.
        case 50:
            app.gamPha = KEY_DIR_ASTER;
            app.scr_flg[110] = 0;
            app.selGrp = 0;
            app.sftKeyChg = KEY_DIR_5;
            app.sftKeyChg2 = 0;
            __setColor(app, 0);
            _fillRect(0, 0, game_disp_width, game_disp_height);
            bgm_stop(app);
            bgm_req(app, 0);
            app.bk_bgm = 0;
            app.key_spr_not_draw = 1;
            app.key_pad_not_draw = 1;
            break;
        case 48:
            paint_debug_info(app);
            break;
        default:
            break;
        }
        // If a handler raised back_draw_cnt during this frame, the frame is blacked out now
        // instead of waiting for the next one.
        if (back_draw_cnt > 0) {
            app.not_flip_cnt = 0;
            __setColor(app, 0);
            _fillRect(0, 0, game_disp_width, game_disp_height);
        }
        // A nonzero soft_all_chg_chk sets both labels to entry 0 of the table for the current
        // language. Pending sftKeyChg requests below can still replace them in the same frame.
        if (soft_all_chg_chk(app) != 0) {
            if (japan) {
                _setSoftLabel(app, 1, sftKeyTbl[0]);
                _setSoftLabel(app, 0, sftKeyTbl[0]);
            } else {
                _setSoftLabel(app, 1, e_sftKeyTbl[0]);
                _setSoftLabel(app, 0, e_sftKeyTbl[0]);
            }
        }
        // sftKeyChg of -1 means no request. The label is written only when the requested index
        // differs from sftKeyNum, and the request is cleared either way, so each request lasts for
        // one frame.
        if (app.sftKeyChg != -1) {
            if (app.sftKeyNum != app.sftKeyChg) {
                if (japan) {
                    _setSoftLabel(app, 0, sftKeyTbl[app.sftKeyChg]);
                } else {
                    _setSoftLabel(app, 0, e_sftKeyTbl[app.sftKeyChg]);
                }
                app.sftKeyNum = app.sftKeyChg;
            }
            app.sftKeyChg = -1;
        }
        if (app.sftKeyChg2 != -1) {
            // During a battle tutorial, a request for label 6 (battle setup asks for it) is
            // replaced by 0.
            if (app.btl_tut_flg != 0 && app.sftKeyChg2 == 6) {
                app.sftKeyChg2 = 0;
            }
            if (app.sftKeyNum2 != app.sftKeyChg2) {
                if (japan) {
                    _setSoftLabel(app, 1, sftKeyTbl[app.sftKeyChg2]);
                } else {
                    _setSoftLabel(app, 1, e_sftKeyTbl[app.sftKeyChg2]);
                }
                app.sftKeyNum2 = app.sftKeyChg2;
            }
            app.sftKeyChg2 = -1;
        }
        if (app.keep_data_chk_start != 0) {
            ijyou_soubi_chk(app);
        }
    }

    /// <summary>
    /// The intro start time is taken from UnityEngine.Time.time, which paint_intro_proc uses to
    /// hold the text for at least 3 seconds. gamIniFlg2 is cleared so later starts go straight to
    /// the logo.
    /// </summary>
    private void paint_intro_init(GameLib app) {
        _setSoftLabel(app, 0, string.Empty);
        app.sftKeyChg = -1;
        app.sftKeyNum = 0;
        app.time_f = UnityEngine.Time.time;
        app.gamPha = 110;
        app.genCnt = 0;
        app.gamIniFlg2 = false;
    }

    /// <summary>
    /// The background x is -((852 - width) / 2). Width 640 gives -106 and width 852 gives 0, so the
    /// image is centered on an 852-pixel-wide layout.
    /// </summary>
    private void paint_intro_proc(GameLib app) {
        _drawImageNum(app, KEY_DIR_23, -((852 - game_disp_width) / 2), 0);
        cur_disp(app, game_disp_width / 2 - 104, 82, 222, KEY_DIR_17, 0);
        __setColor(app, 16776960);
        setHutiColor(app, 0);
        if (japan) {
            drawString_sub(app, shokai_msg_str[0], game_disp_width / 2, 84, 5);
        } else {
            drawString_sub(app, e_shokai_msg_str[0], game_disp_width / 2, 84, 5);
        }
        __setColor(app, 16777215);
        for (int i = 1; i < 10; i++) {
            if (japan) {
                drawStringCenter(shokai_msg_str[i], game_disp_width / 2, 84 + i * KEY_DIR_19);
            } else {
                drawStringCenter(e_shokai_msg_str[i], game_disp_width / 2, 84 + i * KEY_DIR_19);
            }
        }
        // Before 3 seconds nothing responds. After that the prompt icon and full-screen key area
        // appear, and a trigger in mask 8389632 starts a five-frame fade.
        if (UnityEngine.Time.time - app.time_f >= 3f) {
            if (app.genCnt == 0) {
                sys_key_req(KEY_DIR_10, 0, 0, game_disp_width, game_disp_height, 1, 2);
                draw_ptn(app, 253, game_disp_width - KEY_DIR_15, game_disp_height - KEY_DIR_17 + app.curTim);
                if ((app.joyTrg & 8389632L) != 0L) {
                    app.genCnt = 5;
                }
            } else {
                // Overlay alpha is 255 * (5 - genCnt) / 5. The fade frames show 0, 51, 102, 153
                // and 204, and when genCnt reaches 0 the phase moves to 2 (the logo).
                fillRectRGB(0, 0, game_disp_width, game_disp_height, 0 | (255 * (5 - app.genCnt) / 5 & 255) << KEY_DIR_11, 0, 1);
                i3d_flush(app);
                app.genCnt--;
                if (app.genCnt == 0) {
                    app.gamPha = 2;
                }
            }
        }
    }

    /// <summary>
    /// Logo setup resets game_q_save_data to -1 so the title checks the quick save again. It builds
    /// ver_str from the platform binding and refreshes the iCade button data.
    /// </summary>
    private void paint_logo_init(GameLib app) {
        game_q_save_data = -1L;
        _setSoftLabel(app, 0, string.Empty);
        app.sftKeyChg = -1;
        app.sftKeyNum = 0;
        app.logo_idx = 0;
        app.fade_cnt = 0;
        ver_str = "ver:" + Binding.ver_str_get();
        if (icade_btn_data_init_chk()) {
            icade_btn_data_init();
        }
        icade_joy_data_work_set();
    }

    /// <summary>
    /// Loads image 10 + logo_idx into slot 1 (the first logo is image 10). The display time comes
    /// from logo_cnt_tim and fade_cnt starts at 5, fully covered, before phase 4 runs.
    /// </summary>
    private void paint_logo_load(GameLib app) {
        image_ptn_set_name(app, "set", 1, null, -1, 10 + app.logo_idx, 128);
        app.logo_cnt = logo_cnt_tim[app.logo_idx];
        app.fade_cnt = 5;
        app.gamPha = 4;
    }

    /// <summary>
    /// Full title reset. It stops sound, frees gameplay images and clears timers. It returns false
    /// when 307200 bytes cannot be found; by then the earlier resets have been applied, and gamPha
    /// stays 5, so the reset runs again on the next frame.
    /// </summary>
    private bool paint_title_reset(GameLib app) {
        game_q_save_data = -1L;
        data_idx_load_short(app, app.kakin_hensu, 5, 2);
        sys_window_flg = 4;
        app.pad_chg_wait = 0;
        app.joy_wait = 6L;
        app.joyTrg = 0L;
        app.selOpt = 0;
        app.selOptSta = 0;
        app.not_flip_cnt = 2;
        snd_stop(app, 0);
        ctl_img_free(app);
        btl_chr_img_init(app);
        menu_bup_clear(app);
        map_chr_img_free(app);
        // fldNum and plaNum of -1 force the next map load to rebuild the map setup.
        app.fldNum = -1;
        app.plaNum = -1;
        app.suspendTime = 0L;
        app.startGameTime = 0L;
        app.sys_key_req_non_flg = 0;
        // sys_key_req_non_flg follows the saved pad setting, so the title starts in the same state
        // as the game.
        if (app.sys_save[KEY_DIR_15] != 0) {
            app.sys_key_req_non_flg = 1;
        }
        // The bust patterns are reloaded when an earlier screen deleted the face patterns, and the
        // flag is cleared.
        if (app.img_pup_face_pt_del_flg) {
            image_ptn_set_name(app, "bup", 5, bup_all8_ptn, 562, 8, 128);
        }
        app.img_pup_face_pt_del_flg = false;
        app.cur_col = 0;
        app.clr_save_flg = 0;
        if (icade_btn_data_init_chk()) {
            icade_btn_data_init();
        }
        icade_joy_data_work_set();
        if (check_free_size(app, 307200) == 0) {
            app.err_code = 2;
            return false;
        }
        app.keep_data_chk_start = 0;
        // Image 11 goes into slot 1, which paint_title_proc draws centered behind the menu.
        image_ptn_setE(app, "set", 1, null, -1, 11, 128);
        return true;
    }

    /// <summary>
    /// Title state setup. save_item_make fills sav_tmp_dat; if any of the three slots has a nonzero
    /// first byte, ttlDsp becomes 1 and the cursor starts on entry 2 instead of 0. The phase moves
    /// to 7 and bk_gamPha is set to 6, so returning screens come back through init without the
    /// reset.
    /// </summary>
    private void paint_title_init(GameLib app) {
        game_q_save_flg = 1L;
        game_q_save_data = -1L;
        int startSel = 0;
        app.ttlDsp = 0;
        app.worpWalk = 0;
        app.mini_map_wait = 0;
        app.mini_map_pos = 255;
        int hasSave = 0;
        save_item_make(app);
        for (int i = 0; i < 3; i++) {
            if (app.sav_tmp_dat[i][0] != 0) {
                hasSave = 1;
                break;
            }
        }
        if (hasSave != 0) {
            app.ttlDsp = 1;
            startSel = 2;
        }
        // The title cursor covers five entries (0–4), matching the five buttons drawn in
        // paint_title_proc.
        sel_ctrl_init(app, 1, startSel, 5);
        app.selNum = startSel;
        app.endFlg = 0;
        app.genFlg = 0;
        app.genCnt = 0;
        app.selGrp = 0;
        app.sftKeyChg = 0;
        app.sftKeyChg2 = 0;
        app.taiken_save_flg = 0;
        app.efe_wait_pha = 0;
        app.efe_wait_worp_x = -1;
        app.debComIdx = 0;
        app.bk_bgm = 0;
        app.bk_gamPha = 6;
        app.gamPha = 7;
        app.keep_data_chk_start = 0;
        sys_window_flg = KEY_DIR_3;
        app.key_spr_not_draw = 1;
        app.key_pad_not_draw = 1;
        clip_enable_flg = false;
    }

    /// <summary>
    /// Returns false only after a quick load has started, which tells paint_sub to stop the frame.
    /// Every other path returns true.
    /// </summary>
    private bool paint_title_proc(GameLib app) {
        int i;
        sbyte keepNonFlg;
        // -1 means not checked yet. quick_save_chk runs once and its answer (0 or 1) is kept until
        // logo or title reset sets -1 again.
        if (game_q_save_data == -1L) {
            game_q_save_data = 0L;
            if (quick_save_chk(app) != 0) {
                game_q_save_data = 1L;
            }
        }
        app.title_jump = 0;
        app.btl_jump = 0;
        app.menu_act_time = 0;
        app.sync_time = 90;
        bgm_req(app, 0);
        // Cursor control applies only in the main row (selGrp 0). Each of the joyTrg bits 8388608,
        // 16777216, 33554432, 67108864 and _KEY_DIR_22 moves the cursor straight to entry 0, 4, 2,
        // 3 or 1.
        if (app.selGrp == 0) {
            int prevSel = app.selNum;
            if ((app.joyTrg & 8388608L) != 0L) {
                app.selNum = 0;
            } else if ((app.joyTrg & 16777216L) != 0L) {
                app.selNum = 4;
            } else if ((app.joyTrg & 33554432L) != 0L) {
                app.selNum = 2;
            } else if ((app.joyTrg & 67108864L) != 0L) {
                app.selNum = 3;
            } else if ((app.joyTrg & _KEY_DIR_22) != 0L) {
                app.selNum = 1;
            }
            // If the cursor moved, the AND with -34485567489 clears bits 23–26 and 35 of joyTrg,
            // which includes the direct-select bits above. The first press on an entry then only
            // moves the cursor.
            if (prevSel != app.selNum) {
                sel_ctrl_init(app, 1, app.selNum, 5);
                app.joyTrg &= -34485567489L;
            } else if ((app.joyTrg & _KEY_DIR_SELECT) != 0L) {
                // If the cursor did not move and _KEY_DIR_SELECT is pressed, the direct-select bit
                // of the current entry is set. Example: cursor on 3, confirm sets 67108864, and
                // the activation test below sees it.
                if (app.selNum == 0) {
                    app.joyTrg |= 8388608L;
                } else if (app.selNum == 4) {
                    app.joyTrg |= 16777216L;
                } else if (app.selNum == 2) {
                    app.joyTrg |= 33554432L;
                } else if (app.selNum == 3) {
                    app.joyTrg |= 67108864L;
                } else if (app.selNum == 1) {
                    app.joyTrg |= _KEY_DIR_22;
                }
            }
            // Entries 1 and 2 need at least one save (ttlDsp), and entry 1 also needs a quick
            // save. For a disabled entry the same bits are cleared, so it can never be activated.
            if (app.ttlDsp == 0 && (app.selNum == 1 || app.selNum == 2) || game_q_save_data == 0L && app.selNum == 1) {
                app.joyTrg &= -34485567489L;
            }
        }
        // Activation needs endFlg, or: main row, genCnt 0, no fade, a joyTrg bit in 34619785216
        // (bits 23–27 and 35), and not entry 2 without saves. Soft labels and movement state are
        // reset before the entry is handled.
        if (app.endFlg != 0 || app.selGrp == 0 && app.genCnt == 0 && (app.joyTrg & 34619785216L) != 0L && (app.selNum != 2 || app.ttlDsp != 0) && app.fade_cnt == 0) {
            app.key_spr_not_draw = 0;
            app.key_pad_not_draw = 0;
            news_window_release();
            _setSoftLabel(app, 1, string.Empty);
            app.sftKeyChg2 = -1;
            app.sftKeyNum2 = 0;
            _setSoftLabel(app, 0, string.Empty);
            app.sftKeyChg = -1;
            app.sftKeyNum = 0;
            app.joy_wait = 2L;
            snd_req_sub(app, KEY_DIR_4, 1);
            app.continue_flg = 0;
            app.con_mst_flg = 0;
            app.worpFlg = 0;
            app.efe_draw_flg = 0;
            // Entry 1 quick-loads. Sound stops, image slots 1–3 are deleted, game_load(3) runs,
            // and the false return ends the frame.
            if (app.selNum == 1) {
                bgm_stop(app);
                snd_stop(app, 0);
                image_delete(app, 1);
                image_delete(app, 2);
                image_delete(app, 3);
                game_load(app, 3);
                app.not_flip_cnt = 2;
                return false;
            }
            // Entries 3 and 4 open options (KEY_DIR_4) or help (14) with title_jump set. Those
            // screens use title_jump to pick title-specific labels and return paths.
            if (app.selNum == 3) {
                app.sftKeyChg = 3;
                app.selOpt = 0;
                app.selOptSta = 0;
                app.gamPha = KEY_DIR_4;
                app.selMnu = 5;
                app.title_jump = 1;
                app.selGrp = 2;
                app.selSys = 2;
            } else if (app.selNum == 4) {
                app.help_sub_idx = 0;
                app.help_idx = 0;
                app.help_idx_sta = 0;
                app.sftKeyChg = 3;
                app.selMnu = 5;
                app.gamPha = 14;
                app.title_jump = 1;
                app.selGrp = 4;
                app.selSys = 4;
            } else if (app.selNum == 2) {
                app.gamPha = KEY_DIR_7;
                app.selMnu = 5;
                app.title_jump = 1;
                app.selGrp = 1;
                app.selSys = 1;
            } else if (app.sys_save[6] == 0) {
                // With sys_save[6] still 0 (no clear data saved), new game starts at once.
                new_game_set(app);
            } else {
                // Otherwise selGrp goes from 0 to 1, which opens the new-game choice box drawn
                // further down.
                app.selGrp++;
                app.sftKeyChg = 3;
                app.sftKeyChg2 = 0;
                app.selAsk = 0;
                app.not_flip_cnt = 1;
            }
            return true;
        }
        // The two top badges and the menu cursor respond only after the fade-in. The badges are
        // checked only on phase 7, and the campaign badge also needs sys_save[KEY_DIR_24] at 2,
        // the value that draws it.
        if (app.fade_cnt == 0) {
            if (app.gamPha == 7) {
                if ((app.joyTrg & _KEY_DIR_20) != 0L) {
                    snd_req_sub(app, KEY_DIR_4, 1);
                    app.gamPha = 106;
                } else if ((app.joyTrg & _KEY_DIR_21) != 0L && app.sys_save[KEY_DIR_24] == 2) {
                    snd_req_sub(app, KEY_DIR_4, 1);
                    app.gamPha = 100;
                }
            }
            snd_on_off_chk(app);
            sel_ctrl(app);
        }
        __setColor(app, 786487);
        _drawImageNumCenter(app, 1, game_disp_width / 2, game_disp_height / 2);
        setFont(0, KEY_DIR_5);
        __setColor(app, 16777215);
        setHutiColor(app, 0);
        drawString_sub(app, "(C)2013 PRIRITEC/BRADEZO", game_disp_width / 2, 450, 5);
        setFont(0, KEY_DIR_9);
        i3d_flush(app);
        int itemCount = 5;
        __setColor(app, 16776960);
        setHutiColor(app, 0);
        // keyIds maps each of the five button positions to the key id given to sys_key_req. Areas
        // are requested only while the main row is active.
        int[] keyIds = new int[]{KEY_DIR_10, KEY_DIR_22, KEY_DIR_12, KEY_DIR_13, KEY_DIR_11};
        keepNonFlg = app.sys_key_req_non_flg;
        app.sys_key_req_non_flg = 0;
        for (i = 0; i < itemCount; i++) {
            // Buttons are 128 pixels apart inside a 640-pixel band centered on the screen. Width
            // 852 gives (852 - 640) / 2 + 1 = 107 for entry 0 and 619 for entry 4.
            int btnX = (game_disp_width - 640) / 2 + 1 + i * 128;
            // A disabled entry uses the same frame (pattern 339, drawn by sprite when it has the
            // cursor) with label pattern 350 for entry 1 or 351 for entry 2.
            if (app.ttlDsp == 0 && (i == 1 || i == 2) || game_q_save_data == 0L && i == 1) {
                if (i == app.selNum) {
                    SprReqSub(all_img[app.all_idx[339]], btnX, 375, app.all_ptn[1356], app.all_ptn[1357], app.all_ptn[1358], app.all_ptn[1359], 0, 0, 100, 100, 0, -1, 0, 100, icade_col_par_get());
                } else {
                    draw_ptn(app, 339, btnX, 375);
                }
                if (i == 1) {
                    draw_ptn_center(app, 350, btnX + 62, 389);
                } else {
                    draw_ptn_center(app, 351, btnX + 62, 389);
                }
            } else if (i == app.selNum && app.selGrp == 0) {
                // The selected enabled entry is drawn by sprite with its label centered on btnX +
                // 62, using the third of the four all_ptn values for pattern 345 + i. A value of
                // 100 there gives x = btnX + 12.
                SprReqSub(all_img[app.all_idx[339]], btnX, 375, app.all_ptn[1356], app.all_ptn[1357], app.all_ptn[1358], app.all_ptn[1359], 0, 0, 100, 100, 0, -1, 0, 100, icade_col_par_get());
                SprReqSub(all_img[app.all_idx[345 + i]], btnX + 62 - (app.all_ptn[(345 + i) * 4 + 2] & 65535) / 2, 389, app.all_ptn[(345 + i) * 4], app.all_ptn[(345 + i) * 4 + 1], app.all_ptn[(345 + i) * 4 + 2], app.all_ptn[(345 + i) * 4 + 3], 0, 0, 100, 100, 0, -1, 0, 100, icade_col_par_get());
            } else {
                draw_ptn(app, 339, btnX, 375);
                draw_ptn_center(app, 340 + i, btnX + 62, 389);
            }
            if (app.selGrp == 0) {
                sys_key_req(keyIds[i], btnX, 375, 126, KEY_DIR_SHARP, 1, 2);
            }
        }
        app.sys_key_req_non_flg = keepNonFlg;
        // A nonzero fade_cnt draws a black overlay at 255 * fade_cnt / 5 and counts down. Coming
        // from the logo phase, fade_cnt is 5, so the title fades in over five frames with input
        // held.
        if (app.fade_cnt != 0) {
            str_canvas_flush();
            fillRectRGB(0, 0, game_disp_width, game_disp_height, 0 | (255 * app.fade_cnt / 5 & 255) << KEY_DIR_11, 0, 1);
            i3d_flush(app);
            app.fade_cnt--;
        }
        if (app.fade_cnt == 0) {
            news_window_ctrl();
        }
        int keepFontSize;
        int badgeW;
        int badgeH;
        int badgeX;
        int badgeY;
        int ptnIdx;
        // The campaign badge appears at the top left only in the counter state 2 described for the
        // logo phase. The font is saved and restored around it.
        if (app.sys_save[KEY_DIR_24] == 2) {
            keepFontSize = font_size;
            setFont(0, KEY_DIR_5);
            badgeW = 140;
            badgeH = KEY_DIR_SC_UP;
            badgeX = 4;
            badgeY = 2;
            ptnIdx = 1428;
            SprReqSub(all_img[app.all_idx[357]], badgeX, badgeY, app.all_ptn[ptnIdx], app.all_ptn[ptnIdx + 1], app.all_ptn[ptnIdx + 2], app.all_ptn[ptnIdx + 3], 0, 0, 100, 100, 0, -1, 0, 100, 100);
            if (japan) {
                // Badge text is centered on the badge: with badgeH 40 and font_size 20 it sits at
                // badgeY + 10.
                drawString_sub(app, "キャンペーン！", badgeX + badgeW / 2, badgeY + (badgeH - font_size) / 2, 5);
            } else {
                drawString_sub(app, "Campaign!", badgeX + badgeW / 2, badgeY + (badgeH - font_size) / 2, 5);
            }
            if (app.selGrp == 0) {
                keepNonFlg = app.sys_key_req_non_flg;
                app.sys_key_req_non_flg = 0;
                sys_key_req(KEY_DIR_21, badgeX, badgeY, badgeW, badgeH + 10, 1, 2);
                app.sys_key_req_non_flg = keepNonFlg;
            }
            setFont(0, keepFontSize);
        }
        // The contact badge is drawn on every title frame at x = width - 144, four pixels from the
        // right edge.
        keepFontSize = font_size;
        setFont(0, KEY_DIR_5);
        badgeW = 140;
        badgeH = KEY_DIR_SC_UP;
        badgeX = game_disp_width - (badgeW + 4);
        badgeY = 2;
        ptnIdx = 1428;
        SprReqSub(all_img[app.all_idx[357]], badgeX, badgeY, app.all_ptn[ptnIdx], app.all_ptn[ptnIdx + 1], app.all_ptn[ptnIdx + 2], app.all_ptn[ptnIdx + 3], 0, 0, 100, 100, 0, -1, 0, 100, 100);
        __setColor(app, 16777215);
        setHutiColor(app, 0);
        if (japan) {
            drawString_sub(app, "お問い合わせ", badgeX + badgeW / 2, badgeY + (badgeH - font_size) / 2, 5);
        } else {
            drawString_sub(app, "Contact", badgeX + badgeW / 2, badgeY + (badgeH - font_size) / 2, 5);
        }
        if (app.selGrp == 0) {
            keepNonFlg = app.sys_key_req_non_flg;
            app.sys_key_req_non_flg = 0;
            sys_key_req(KEY_DIR_20, badgeX, badgeY, badgeW, badgeH + 10, 1, 2);
            app.sys_key_req_non_flg = keepNonFlg;
        }
        setFont(0, keepFontSize);
        // selGrp 1 is the new-game choice box. It dims the screen, asks which way to start, and
        // shows a back button when c_menu_return[0] is nonzero.
        if (app.selGrp == 1) {
            keepNonFlg = app.sys_key_req_non_flg;
            fillRectPoly(0, 0, 0, game_disp_width, game_disp_height, 0, 1);
            window_draw(app, 0, 189, game_disp_width, 103, 128);
            __setColor(app, 16777215);
            if (japan) {
                drawStringCenter("どちらで始めますか？", game_disp_width / 2, 201);
            } else {
                drawStringCenter("Choose a New Game option.", game_disp_width / 2, 201);
            }
            app.sys_key_req_non_flg = 0;
            yes_no_window(app, (game_disp_width - 640) / 2 + 91, 232, app.selAsk, 3);
            // c_menu_return[0] indexes the soft-key text table for the back button label drawn at
            // the top left.
            if (app.c_menu_return[0] != 0) {
                draw_ptn(app, 307, 0, 0);
                __setColor(app, 16777215);
                setHutiColor(app, 0);
                if (japan) {
                    drawString_sub(app, sftKeyTbl[app.c_menu_return[0]], 60, 11, 5);
                } else {
                    drawString_sub(app, e_sftKeyTbl[app.c_menu_return[0]], 60, 11, 5);
                }
                sys_key_req(8, 0, 0, KEY_ALL_WORK_IDX, 66, 1, 2);
            }
            app.sys_key_req_non_flg = keepNonFlg;
            // Choice bits 23 and 24 (mask 25165824) count only when none of joyCnt bits 0, 3, 6, 7
            // and 10 (mask 1225) are set. They pick selAsk from get_sc_key_idx and count as a
            // confirm.
            if ((app.joyCnt & 1225L) == 0L && (app.joyTrg & 25165824L) != 0L) {
                app.selAsk = app.menu_idx_start + get_sc_key_idx(app.joyTrg & 25165824L);
                app.joyTrg |= _KEY_DIR_SELECT;
            }
            // Choice 0 takes the carry-over route: the same phase as the title's entry 2, with
            // hikitugi_jump set, which paint_load_menu_proc reads to switch its texts and loading
            // rules to carry-over.
            if ((app.joyTrg & _KEY_DIR_SELECT) != 0L) {
                news_window_release();
                if (app.selAsk == 0) {
                    _setSoftLabel(app, 1, string.Empty);
                    app.sftKeyChg2 = -1;
                    app.sftKeyNum2 = 0;
                    _setSoftLabel(app, 0, string.Empty);
                    app.sftKeyChg = -1;
                    app.sftKeyNum = 0;
                    app.joy_wait = 2L;
                    snd_req_sub(app, KEY_DIR_4, 1);
                    app.continue_flg = 0;
                    app.con_mst_flg = 0;
                    app.worpFlg = 0;
                    app.efe_draw_flg = 0;
                    app.hikitugi_jump = 1;
                    app.gamPha = KEY_DIR_7;
                    app.selMnu = 5;
                    app.title_jump = 1;
                    app.selGrp = 1;
                    app.selSys = 1;
                    app.key_spr_not_draw = 0;
                    app.key_pad_not_draw = 0;
                } else {
                    // Choice 1 starts a plain new game and holds two frames with not_flip_cnt.
                    new_game_set(app);
                    app.not_flip_cnt = 2;
                }
            } else if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L) {
                // _KEY_DIR_SOFT1 closes the box back to the main row. joyTrg &= -257 clears bit
                // 256 before anything else reads the key this frame.
                snd_req_sub(app, KEY_DIR_4, 1);
                app.selGrp = 0;
                app.joyTrg &= -257L;
            } else if ((app.joyTrg & 9L) != 0L) {
                // Keys in mask 9 (bits 0 and 3) flip selAsk between 0 and 1.
                snd_req_sub(app, KEY_DIR_3, 1);
                app.selAsk = app.selAsk + 1 & 1;
            }
        }
        return true;
    }

    /// <summary>
    /// Campaign entry. The news window is closed, labels are requested and the phase moves to 101.
    /// </summary>
    private void paint_campaign_init(GameLib app) {
        news_window_release();
        app.sftKeyChg = 3;
        app.sftKeyChg2 = 0;
        app.selNum = 0;
        app.gamPha = 101;
    }

    /// <summary>
    /// Campaign offer screen. Back returns to the title; confirm grants the reward points, retires
    /// the title badge and opens the external page through phase 102.
    /// </summary>
    private void paint_campaign_proc(GameLib app) {
        sbyte keepNonFlg = app.sys_key_req_non_flg;
        app.sys_key_req_non_flg = 0;
        // The reward amount comes from KEY_DIR_ANA_ALL and appears both in the banner text and in
        // the kakin_point_add call, so the two always agree.
        int pointAmount = KEY_DIR_ANA_ALL;
        string jpHead = "\u3000Facebookページにアクセスすると ";
        string jpTail = " KRPプレゼント";
        string enHead = " Visit us on Facebook and receive ";
        string enTail = " Kreisia Points (KRP) free!";
        _drawImageNum(app, KEY_DIR_23, -((852 - game_disp_width) / 2), 0);
        int winW = 700;
        int winH = 250;
        // The 700 × 250 window is centered horizontally and ends KEY_DIR_3 pixels above the
        // bottom. Width 852 gives winX 76.
        int winX = (game_disp_width - winW) / 2;
        int winY = game_disp_height - winH - KEY_DIR_3;
        fillRectRGB(winX, winY, winW, winH, -2147192900, 0, 1);
        __setColor(app, 2434341);
        // Three outlines, each one pixel inside the last, form the window border.
        _drawRect(winX, winY, winW, winH);
        __setColor(app, 13618653);
        _drawRect(winX + 1, winY + 1, winW - 2, winH - 2);
        __setColor(app, 7828625);
        _drawRect(winX + 2, winY + 2, winW - 4, winH - 4);
        int textY = winY + KEY_DIR_3;
        int lineH = KEY_DIR_17;
        __setColor(app, 16777215);
        setHutiColor(app, 0);
        if (japan) {
            drawString_sub(app, "KEMCOのFacebookページを「いいね！」して", game_disp_width / 2, textY, 5);
            drawString_sub(app, "最新情報やセール情報をゲット！", game_disp_width / 2, textY + lineH, 5);
        } else {
            drawString_sub(app, "”Like” us on PRIRITEC's Facebook page and receive", game_disp_width / 2, textY, 5);
            drawString_sub(app, "updates on all the latest games and sales!", game_disp_width / 2, textY + lineH, 5);
        }
        int btnW = 660;
        int btnH = 80;
        int btnX = (game_disp_width - btnW) / 2;
        // The highlighted 660 × 80 bar sits 100 pixels below the window top and holds the reward
        // line with an icon at its left.
        int btnY = winY + 100;
        int curFlags = 8256;
        draw_win_cur_area(app, btnX, btnY, btnW, btnH, curFlags, 10L);
        int strFlags = 5;
        __setColor(app, 16776960);
        setHutiColor(app, 0);
        if (japan) {
            drawString_sub(app, jpHead + pointAmount + jpTail, game_disp_width / 2, btnY + (btnH - KEY_DIR_9) / 2, strFlags);
            draw_ptn(app, 356, btnX + KEY_DIR_11, btnY + (btnH - KEY_DIR_MENU) / 2);
        } else {
            drawString_sub(app, enHead + pointAmount + enTail, game_disp_width / 2, btnY + (btnH - KEY_DIR_9) / 2, strFlags);
            draw_ptn(app, 356, btnX + KEY_DIR_11, btnY + (btnH - KEY_DIR_MENU) / 2);
        }
        app.key_spr_not_draw = 1;
        cock_waku_draw(app, 0);
        // _KEY_DIR_SOFT1 is tested first, so if both keys arrive in the same frame the screen
        // backs out.
        int decided = 0;
        if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L) {
            decided = 1;
            app.selNum = 3;
        } else if ((app.joyTrg & _KEY_DIR_SELECT) != 0L) {
            decided = 1;
            app.selNum = 2;
        }
        if (decided != 0) {
            snd_req_sub(app, KEY_DIR_4, 1);
            // Claiming adds the points, writes 99 to sys_save[KEY_DIR_24] and saves. 99 lies
            // outside the 0–2 cycle that shows the title badge, so the offer cannot come back.
            if (app.selNum == 2) {
                kakin_point_add(app, pointAmount);
                app.sys_save[KEY_DIR_24] = 99;
                data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
                app.gamPha = 102;
            } else {
                // Backing out goes to phase 5, a full title reset.
                app.gamPha = 5;
                app.not_flip_cnt = 2;
            }
        }
        app.sys_key_req_non_flg = keepNonFlg;
    }

    /// <summary>
    /// Contact handler: gamPha is set to 5 first, so the title is rebuilt on the next frame after
    /// otoiawase_req has run.
    /// </summary>
    private void paint_contact_proc(GameLib app) {
        app.gamPha = 5;
        __setColor(app, 0);
        _fillRect(0, 0, game_disp_width, game_disp_height);
        otoiawase_req();
    }

    /// <summary>
    /// Shared backdrop for the slot menus: background, header window and four footer cells.
    /// </summary>
    private void paint_slot_menu_back(GameLib app) {
        _drawImageNum(app, KEY_DIR_23, -((852 - game_disp_width) / 2), 0);
        window_draw(app, (game_disp_width - 640) / 2 + 159, 0, 322, KEY_DIR_SC_UP, 128);
        int ptnIdx = 1272;
        for (int i = 0; i < 4; i++) {
            // Each footer cell is game_disp_width / 4 wide. The sprite's horizontal scale is
            // (width / 4) * 100 / 160 percent: width 852 gives 213 * 100 / 160 = 133.
            SprReqSub(all_img[app.all_idx[318]], i * (game_disp_width / 4), 370, app.all_ptn[ptnIdx], app.all_ptn[ptnIdx + 1], app.all_ptn[ptnIdx + 2], app.all_ptn[ptnIdx + 3], 0, 0, game_disp_width / 4 * 100 / 160, 100, 0, -1, 0, 100, 100);
        }
        for (int i = 0; i < 4; i++) {
            window_draw(app, i * (game_disp_width / 4), 370, game_disp_width / 4, 110, 32768);
        }
        __setColor(app, 16777215);
        setHutiColor(app, 0);
    }

    private void paint_slot_items(GameLib app) {
        for (int i = 0; i < 3; i++) {
            // The three save slots are stacked 102 pixels apart from y 65, with menu_csr passed to
            // save_item_draw.
            save_item_draw(app, i, (game_disp_width - 640) / 2 + 5, 65 + 102 * i, app.menu_csr);
        }
    }

    /// <summary>
    /// Load menu setup. The current selection state is copied into bk_* fields so backing out can
    /// restore it exactly.
    /// </summary>
    private void paint_load_menu_init(GameLib app) {
        app.sftKeyChg = 3;
        app.bk_selNum = app.selNum;
        app.bk_selVec = app.selVec;
        app.bk_selMax = app.selMax;
        app.bk_selXlen = app.selXlen;
        app.bk_selLoopMode = app.selLoopMode;
        // The cursor starts on the slot last saved to, which paint_save_menu_proc writes to
        // sys_save[3].
        app.menu_csr = app.sys_save[3];
        app.menu_idx_start = 0;
        save_item_make(app);
        // KEY_DIR_8 is the slot-list sub-phase of the load menu. KEY_DIR_9 is its confirm box.
        app.gamPha = KEY_DIR_8;
        app.sftKeyChg2 = 0;
        app.genCnt = 0;
        app.genFlg = 0;
        app.delFlg = 0;
        app.selGrp = 1;
        app.selSys = 1;
        app.selErr = 0;
        // Bust images are loaded only when coming from the title.
        if (app.title_jump != 0) {
            menu_bup_get(app);
        }
    }

    /// <summary>
    /// Load and carry-over menu. The list sub-phase picks a slot, and the confirm sub-phase either
    /// loads it whole or builds a fresh game carrying selected values from it.
    /// </summary>
    private void paint_load_menu_proc(GameLib app) {
        int i;
        int skipBack = 0;
        string msg;
        snd_on_off_chk(app);
        paint_slot_menu_back(app);
        // hikitugi_jump switches the heading to carry-over, and later the loading rules as well.
        if (app.hikitugi_jump == 0) {
            if (japan) {
                drawString_sub(app, "ロード", (game_disp_width - 640) / 2 + 171, 10, 4);
            } else {
                drawString_sub(app, "Load", (game_disp_width - 640) / 2 + 171, 10, 4);
            }
        } else if (japan) {
            drawString_sub(app, "引継ぎ", (game_disp_width - 640) / 2 + 171, 10, 4);
        } else {
            drawString_sub(app, "Carry over", (game_disp_width - 640) / 2 + 171, 10, 4);
        }
        // The clock is drawn only when the menu was opened from inside the game.
        if (app.title_jump == 0) {
            draw_now_time(app, (game_disp_width - 640) / 2 + 313, 14);
        }
        if (app.gamPha == KEY_DIR_8) {
            // The list takes input only when idle: genCnt 0, opened from the game menu (selGrp
            // nonzero) or the title, and no error box up. Otherwise menu_sel is -1, so nothing can
            // be chosen.
            if (app.genCnt == 0 && (app.selGrp != 0 || app.title_jump != 0) && app.selErr == 0) {
                app.menu_sel = menu_proc(app, app.menu_one_page_data, 3, 3, -1, -1, 95, 0, -1, app.cur_col, -1, USER_KEY_BUTTON_MAX, 3);
            } else {
                app.menu_sel = -1;
            }
            paint_slot_items(app);
            // The error box stays until a trigger in mask 8389632 closes it. While it is up,
            // menu_proc is not run.
            if (app.selErr != 0) {
                fillRectPoly(0, 0, 0, game_disp_width, game_disp_height, 0, 1);
                window_draw(app, 0, 189, game_disp_width, 103, 128);
                __setColor(app, 16777215);
                if (japan) {
                    drawStringCenter("☆か★付きデータを選択して下さい", game_disp_width / 2, 228);
                } else {
                    drawStringCenter("Select the data with a ☆ or a ★.", game_disp_width / 2, 228);
                }
                draw_ptn(app, 253, game_disp_width - KEY_DIR_15, 262 + app.curTim);
                sys_key_req(KEY_DIR_10, 0, 0, game_disp_width, game_disp_height, 1, 2);
                if ((app.joyTrg & 8389632L) != 0L) {
                    snd_req_sub(app, KEY_DIR_4, 1);
                    app.selErr = 0;
                }
            }
            if (app.selGrp != 0 || app.title_jump != 0) {
                // A choice is taken when menu_sel is valid, joyTrg bits 8 and 9 (mask 768) are
                // clear, and the chosen slot's first byte is nonzero, so empty slots do nothing.
                if (app.menu_sel != -1 && (app.joyTrg & 768L) == 0L && app.sav_tmp_dat[app.menu_sel][0] != 0) {
                    // Carry-over also needs bit 2 or bit 4 (mask 6) in the first byte of the slot
                    // at menu_csr. Otherwise the error box opens and asks for marked data.
                    if (app.hikitugi_jump == 0 || (app.sav_tmp_dat[app.menu_csr][0] & 6) != 0) {
                        sel_ctrl_init(app, 1, 1, 2);
                        app.gamPha = KEY_DIR_9;
                        app.sftKeyChg2 = 0;
                    } else {
                        app.selErr = 1;
                    }
                }
            }
        } else if (app.gamPha == KEY_DIR_9) {
            // Confirm sub-phase. The cursor was armed on choice 1, so a plain confirm with no
            // movement goes back to the list.
            paint_slot_items(app);
            fillRectPoly(0, 0, 0, game_disp_width, game_disp_height, 0, 1);
            window_draw(app, 0, 189, game_disp_width, 103, 128);
            __setColor(app, 16777215);
            if (app.hikitugi_jump == 0) {
                if (japan) {
                    msg = string.Format("Data.{0}をロードしますか?", app.menu_sel + 1);
                } else {
                    msg = string.Format("Load Data {0}?", app.menu_sel + 1);
                }
            } else if (japan) {
                msg = string.Format("Data.{0}から引継ぎますか?", app.menu_sel + 1);
            } else {
                msg = string.Format("Carry over Data {0}?", app.menu_sel + 1);
            }
            drawStringCenter(msg, game_disp_width / 2, 201);
            int ans = sel_ctrl(app);
            // sel_ctrl moves the highlighted answer, and the choice bits below can replace it
            // directly.
            yes_no_window(app, (game_disp_width - 640) / 2 + 91, 232, ans, 0);
            int touched = 0;
            // A choice area counts as both selection and confirm, using the same joyCnt guard as
            // the title box.
            if ((app.joyCnt & 1225L) == 0L && (app.joyTrg & 25165824L) != 0L) {
                ans = app.menu_idx_start + get_sc_key_idx(app.joyTrg & 25165824L);
                sel_ctrl_init(app, 1, ans, 2);
                touched = 1;
            }
            // With no confirm and no choice area this frame, only _KEY_DIR_SOFT1 acts. It returns
            // to the list and sets skipBack, so the exit handler at the bottom does not also leave
            // the menu on the same press.
            if ((app.joyTrg & _KEY_DIR_SELECT) == 0L && touched == 0 || (app.joyTrg & _KEY_DIR_SOFT1) != 0L) {
                if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L) {
                    snd_req_sub(app, KEY_DIR_4, 1);
                    app.gamPha = KEY_DIR_8;
                    skipBack = 1;
                    app.sftKeyChg2 = 0;
                }
            } else if (ans == 1) {
                // Answer 1 returns to the list and keeps the menu open.
                snd_req_sub(app, KEY_DIR_4, 1);
                app.gamPha = KEY_DIR_8;
                app.sftKeyChg2 = 0;
            } else {
                // Answer 0 loads. Sound, image slots 1–3 and busts are released first, and the
                // face patterns are restored if they had been deleted.
                app.sync_time = KEY_DIR_ALL;
                snd_stop(app, 0);
                image_delete(app, 1);
                image_delete(app, 2);
                image_delete(app, 3);
                menu_bup_clear(app);
                if (app.img_pup_face_pt_del_flg) {
                    image_ptn_set_name(app, "bup", 5, bup_all8_ptn, 562, 8, 128);
                }
                app.img_pup_face_pt_del_flg = false;
                app.key_spr_not_draw = 0;
                app.key_pad_not_draw = 0;
                app.not_flip_cnt = 2;
                if (app.hikitugi_jump == 0) {
                    // A slot record is 4239 bytes: 901 flag bytes followed by 1669 shorts at
                    // offset 901, and 901 + 1669 × 2 = 4239. A plain load copies both straight
                    // into the live arrays and lets load_set rebuild the rest.
                    data_idx_load(app, app.any_buff, 1 + app.menu_sel, 4239);
                    data_move_byte2byte(app.scr_flg, app.any_buff, 0, 0, 901);
                    data_move_byte2short(app.scr_hensu, app.any_buff, 0, 901, 1669);
                    load_set(app, false);
                } else {
                    // Carry-over starts from new_game_set, loads the slot into mem_flg/mem_hensu,
                    // and copies only chosen flag and variable ranges into the fresh state. The
                    // rest of the new game stays at its starting values.
                    new_game_set(app);
                    data_idx_load(app, app.any_buff, 1 + app.menu_sel, 4239);
                    data_move_byte2byte(app.mem_flg, app.any_buff, 0, 0, 901);
                    data_move_byte2short(app.mem_hensu, app.any_buff, 0, 901, 1669);
                    // Flags 500–869 and 871–890 carry over. scr_flg[870] and the flags outside
                    // these ranges keep their new-game values.
                    for (i = 500; i < 560; i++) {
                        app.scr_flg[i] = app.mem_flg[i];
                    }
                    for (i = 560; i < 870; i++) {
                        app.scr_flg[i] = app.mem_flg[i];
                    }
                    for (i = 871; i < 891; i++) {
                        app.scr_flg[i] = app.mem_flg[i];
                    }
                    for (i = 250; i <= 255; i++) {
                        app.scr_hensu[i] = app.mem_hensu[i];
                    }
                    // Four members are handled per index i, each with one 32-bit value at 259 + 2i
                    // and single shorts in the 273, 294, 521, 525, 533, 472 and 476 groups.
                    for (i = 0; i < 4; i++) {
                        sint_set(app, app.scr_hensu, 259 + (i << 1), sint_get(app, app.mem_hensu, 259 + (i << 1)));
                        app.scr_hensu[294 + i] = app.mem_hensu[294 + i];
                        app.scr_hensu[273 + i] = app.mem_hensu[273 + i];
                        app.scr_hensu[521 + i] = app.mem_hensu[521 + i];
                        app.scr_hensu[525 + i] = app.mem_hensu[525 + i];
                        app.scr_hensu[533 + i] = app.mem_hensu[533 + i];
                        app.scr_hensu[472 + i] = app.mem_hensu[472 + i];
                        app.scr_hensu[476 + i] = app.mem_hensu[476 + i];
                    }
                    for (i = 278; i <= 425; i++) {
                        app.scr_hensu[i] = app.mem_hensu[i];
                    }
                    for (i = 448; i <= 463; i++) {
                        app.scr_hensu[i] = app.mem_hensu[i];
                    }
                    for (i = 488; i <= 517; i++) {
                        app.scr_hensu[i] = app.mem_hensu[i];
                    }
                    for (i = 648; i <= 657; i++) {
                        app.scr_hensu[i] = app.mem_hensu[i];
                    }
                    for (i = 429; i <= 441; i++) {
                        app.scr_hensu[i] = app.mem_hensu[i];
                    }
                    for (i = 668; i < 1669; i++) {
                        app.scr_hensu[i] = app.mem_hensu[i];
                    }
                    // A stored -1 in scr_hensu[330] is replaced with KEY_DIR_ANA_ALL3 before
                    // equipment is reapplied.
                    if (app.scr_hensu[330] == -1) {
                        app.scr_hensu[330] = KEY_DIR_ANA_ALL3;
                    }
                    // item_soubi runs for slots 0, 2, 1 and 3, in that order, with 9999, after all
                    // variable copies above.
                    item_soubi(app, 0, 9999, 0, -1);
                    item_soubi(app, 2, 9999, 0, -1);
                    item_soubi(app, 1, 9999, 0, -1);
                    item_soubi(app, 3, 9999, 0, -1);
                    app.scr_hensu[224] = app.mem_hensu[224];
                    app.scr_hensu[225] = app.mem_hensu[225];
                    app.scr_hensu[242] = app.mem_hensu[242];
                    app.scr_hensu[243] = app.mem_hensu[243];
                    app.scr_hensu[546] = app.mem_hensu[546];
                    app.scr_hensu[547] = app.mem_hensu[547];
                    app.scr_hensu[661] = app.mem_hensu[661];
                    app.scr_hensu[665] = app.mem_hensu[665];
                    app.scr_hensu[667] = app.mem_hensu[667];
                    app.scr_hensu[429] = app.mem_hensu[429];
                    app.hikitugi_jump = 0;
                    // Carried scr_hensu[665] becomes the saved sys_save[KEY_DIR_0] value and is
                    // written out. Battle setup uses 665 as the index (0–3) into its level and
                    // stat rate tables.
                    app.sys_save[KEY_DIR_0] = (sbyte)app.scr_hensu[665];
                    data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
                    for (i = 0; i < 4; i++) {
                        name_str_set(app, i);
                    }
                    app.scr_flg[113] = app.mem_flg[113];
                    app.scr_flg[204] = app.mem_flg[204];
                    for (i = 0; i < 4; i++) {
                        // Each member is restored to full. The 32-bit current value at 278 + 2i is
                        // set from chr_hp_get(i, 0), and scr_hensu[286 + i] is set from the sum of
                        // the 290, 306 and 294 entries, the same sum battle setup takes as that
                        // member's maximum.
                        sint_set(app, app.scr_hensu, 278 + (i << 1), chr_hp_get(app, i, 0));
                        app.scr_hensu[286 + i] = (short)(app.scr_hensu[290 + i] + app.scr_hensu[306 + i] + app.scr_hensu[294 + i]);
                        app.scr_hensu[464 + i] = 0;
                    }
                    app.scr_hensu[656] = 0;
                    // item_chk is called for an item only when its carried count flag is nonzero:
                    // scr_flg[586] for item KEY_DIR_13 and scr_flg[621] for item 61.
                    app.item_chk_cnt = app.scr_flg[586];
                    if (app.item_chk_cnt != 0) {
                        item_chk(app, KEY_DIR_13, 0);
                    }
                    app.item_chk_cnt = app.scr_flg[621];
                    if (app.item_chk_cnt != 0) {
                        item_chk(app, 61, 0);
                    }
                    // Items 265–298, except 282, 283 and 288, read their counts from scr_flg[500 +
                    // item - 265]. Item 270 uses scr_flg[505].
                    for (i = 265; i < 299; i++) {
                        if (i != 282 && i != 283 && i != 288) {
                            app.item_chk_cnt = app.scr_flg[500 + i - 265];
                            if (app.item_chk_cnt != 0) {
                                item_chk(app, i, 0);
                            }
                        }
                    }
                    have_item_list_reset(app);
                    app.title_jump = 0;
                }
                // On both load routes the first KEY_DIR_0 kept messages and their name indexes are
                // cleared and the message index reset, so the new state shows no old text.
                for (i = 0; i < KEY_DIR_0; i++) {
                    app.scr_keep_msg[i] = string.Empty;
                    app.scr_keep_name_idx[i] = -1;
                }
                app.scr_keep_msg_idx = 0;
                skipBack = 1;
            }
        }
        cock_waku_draw(app, 0);
        // Leaving restores the saved selection state, previous phase, music and sub-menu cursor.
        // Opened from the title, it also clears mnuFlg bit 16; opened from battle, it clears bit
        // 32 and bit 256 of joyTrg. Both origin flags are then reset.
        if (skipBack == 0 && app.genCnt == 0 && (app.joyTrg & _KEY_DIR_SOFT1) != 0L) {
            snd_req_sub(app, KEY_DIR_4, 1);
            app.selNum = app.bk_selNum;
            app.selVec = app.bk_selVec;
            app.selMax = app.bk_selMax;
            app.selXlen = app.bk_selXlen;
            app.selLoopMode = app.bk_selLoopMode;
            app.gamPha = app.bk_gamPha;
            bgm_req(app, app.bk_bgm);
            sel_ctrl_sub_init(app, 2, app.selSys, 6, 3, 1);
            app.sftKeyChg2 = 9;
            if (app.title_jump != 0) {
                app.mnuFlg &= -17;
                app.sftKeyChg2 = 7;
                menu_bup_clear(app);
                app.key_spr_not_draw = 0;
                app.key_pad_not_draw = 0;
                app.not_flip_cnt = 2;
            }
            if (app.btl_jump != 0) {
                app.mnuFlg &= -33;
                app.sftKeyChg = 3;
                app.sftKeyChg2 = 0;
                app.scr_hensu[7] = 0;
                app.joyTrg &= -257L;
                menu_bup_clear(app);
            }
            app.map_rewrite_flg = 1;
            app.title_jump = 0;
            app.hikitugi_jump = 0;
        }
    }

    /// <summary>
    /// Save menu setup. Like the load menu, it backs up selection state and starts on the last slot
    /// saved to. A clear-data or taiken save requests label 9 in place of 3.
    /// </summary>
    private void paint_save_menu_init(GameLib app) {
        app.sftKeyChg = 3;
        app.bk_selNum = app.selNum;
        app.bk_selVec = app.selVec;
        app.bk_selMax = app.selMax;
        app.bk_selXlen = app.selXlen;
        app.bk_selLoopMode = app.selLoopMode;
        app.menu_csr = app.sys_save[3];
        app.menu_idx_start = 0;
        save_item_make(app);
        // KEY_DIR_12 is the slot list, KEY_DIR_13 the confirm box, and any other value the saved
        // notice.
        app.gamPha = KEY_DIR_12;
        app.sftKeyChg2 = 0;
        if (app.title_jump == 1) {
            app.sftKeyChg2 = 0;
        }
        if (app.clr_save_flg != 0) {
            app.sftKeyChg = 9;
            app.sftKeyChg2 = 0;
        }
        if (app.taiken_save_flg != 0) {
            app.sftKeyChg = 9;
            app.sftKeyChg2 = 0;
        }
        app.genCnt = 0;
        app.genFlg = 0;
        app.delFlg = 0;
        app.selGrp = 1;
    }

    /// <summary>
    /// One step back out of the return-to-title prompt. Labels are reset for clear-data or normal
    /// saving, and genCnt is lowered by one, stopping at 0.
    /// </summary>
    private void paint_save_menu_step_back(GameLib app) {
        app.sftKeyChg = 9;
        if (app.clr_save_flg == 0) {
            app.sftKeyChg = 3;
            app.sftKeyChg2 = 9;
        } else {
            app.sftKeyChg = 9;
            app.sftKeyChg2 = 0;
        }
        app.genCnt--;
        if (app.genCnt < 0) {
            app.genCnt = 0;
        }
    }

    /// <summary>
    /// Save menu. It handles the slot list, the return-to-title prompt used after clear-data saves,
    /// the save confirm with the actual write, and a saved notice that may resume a purchase or
    /// store flow.
    /// </summary>
    private void paint_save_menu_proc(GameLib app) {
        int i;
        int skipBack = 0;
        string msg;
        snd_on_off_chk(app);
        paint_slot_menu_back(app);
        if (japan) {
            drawString_sub(app, "セーブ", (game_disp_width - 640) / 2 + 171, 10, 4);
        } else {
            drawString_sub(app, "Save", (game_disp_width - 640) / 2 + 171, 10, 4);
        }
        draw_now_time(app, (game_disp_width - 640) / 2 + 313, 14);
        if (app.gamPha == KEY_DIR_12) {
            // Slot input runs only when no prompt is open (genCnt 0) and the menu came from the
            // game menu or the title.
            if (app.genCnt == 0 && (app.selGrp != 0 || app.title_jump != 0)) {
                app.menu_sel = menu_proc(app, app.menu_one_page_data, 3, 3, -1, -1, 95, 0, -1, app.cur_col, -1, USER_KEY_BUTTON_MAX, 3);
            } else {
                app.menu_sel = -1;
            }
            paint_slot_items(app);
            // A clear-data save, or an open prompt, also passes this gate even without a selGrp or
            // title origin.
            if (app.selGrp != 0 || app.title_jump != 0 || app.clr_save_flg != 0 || app.genCnt != 0) {
                // Every slot can be saved to, empty or not. Choosing one opens the confirm box
                // with the cursor on choice 1.
                if (app.menu_sel != -1 && (app.joyTrg & 768L) == 0L && app.genCnt == 0) {
                    sel_ctrl_init(app, 1, 1, 2);
                    app.gamPha = KEY_DIR_13;
                    app.sftKeyChg = 3;
                    app.sftKeyChg2 = 0;
                } else if (app.genCnt != 0) {
                    int touched = 0;
                    // genCnt 1 is the return-to-title prompt, with genFlg as its cursor. Choice
                    // areas act only at genCnt 2 or below and only under the same joyCnt guard as
                    // the other boxes.
                    if (app.genCnt <= 2 && (app.joyCnt & 1225L) == 0L && (app.joyTrg & 25165824L) != 0L) {
                        app.genFlg = (sbyte)(app.menu_idx_start + get_sc_key_idx(app.joyTrg & 25165824L));
                        touched = 1;
                    }
                    // Held keys in mask 192 (bits 6 and 7) flip genFlg.
                    if ((app.joyCnt & 192L) != 0L) {
                        if (app.genCnt <= 2) {
                            app.genFlg = (sbyte)(app.genFlg + 1 & 1);
                            snd_req_sub(app, KEY_DIR_3, 1);
                        }
                    } else if ((app.joyTrg & 1280L) != 0L || touched != 0) {
                        snd_req_sub(app, KEY_DIR_4, 1);
                        // Only a confirm or choice area with genCnt 1 and genFlg 0 goes to the
                        // title. Any other press in mask 1280 (bits 8 and 10) steps the prompt
                        // back.
                        if (((app.joyTrg & _KEY_DIR_SELECT) != 0L || touched != 0) && app.genCnt == 1 && app.genFlg == 0) {
                            app.gamPha = 5;
                            menu_bup_clear(app);
                            app.not_flip_cnt = 2;
                        } else {
                            paint_save_menu_step_back(app);
                        }
                    }
                    // Unless the prompt is still open, the method returns here. The frame overlay
                    // and the exit handler below are skipped on that frame.
                    if (app.genCnt != 1) {
                        return;
                    }
                    fillRectPoly(0, 0, 0, game_disp_width, game_disp_height, 0, 1);
                    window_draw(app, 0, 189, game_disp_width, 103, 128);
                    __setColor(app, 16777215);
                    if (japan) {
                        drawStringCenter("タイトルに戻りますか?", game_disp_width / 2, 201);
                    } else {
                        drawStringCenter("Return to title?", game_disp_width / 2, 201);
                    }
                    yes_no_window(app, (game_disp_width - 640) / 2 + 91, 232, app.genFlg, 0);
                }
            }
        } else if (app.gamPha == KEY_DIR_13) {
            // Confirm sub-phase. The cursor starts on choice 1, so the default answer does not
            // save.
            paint_slot_items(app);
            fillRectPoly(0, 0, 0, game_disp_width, game_disp_height, 0, 1);
            window_draw(app, 0, 189, game_disp_width, 103, 128);
            __setColor(app, 16777215);
            if (japan) {
                msg = string.Format("Data.{0}にセーブしますか?", app.menu_sel + 1);
            } else {
                msg = string.Format("Save to Data {0}?", app.menu_sel + 1);
            }
            drawStringCenter(msg, game_disp_width / 2, 201);
            // Play time is read at the start of each confirm frame, so the stored time is the one
            // from the frame on which the answer is given.
            long playTime = now_get_game_time(app);
            int ans = sel_ctrl(app);
            yes_no_window(app, (game_disp_width - 640) / 2 + 91, 232, ans, 0);
            int touched = 0;
            if ((app.joyCnt & 1225L) == 0L && (app.joyTrg & 25165824L) != 0L) {
                ans = app.menu_idx_start + get_sc_key_idx(app.joyTrg & 25165824L);
                sel_ctrl_init(app, 1, ans, 2);
                touched = 1;
            }
            // As in the load menu, with no confirm and no choice area only _KEY_DIR_SOFT1 acts,
            // and skipBack keeps the outer exit handler from firing on the same press.
            if ((app.joyTrg & _KEY_DIR_SELECT) == 0L && touched == 0 || (app.joyTrg & _KEY_DIR_SOFT1) != 0L) {
                if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L) {
                    snd_req_sub(app, KEY_DIR_4, 1);
                    app.gamPha = KEY_DIR_12;
                    skipBack = 1;
                    if (app.clr_save_flg != 0) {
                        app.sftKeyChg = 9;
                    }
                    app.sftKeyChg2 = 0;
                }
            } else {
                app.gamPha = KEY_DIR_12;
                snd_req_sub(app, KEY_DIR_4, 1);
                if (app.clr_save_flg != 0) {
                    app.sftKeyChg = 9;
                }
                if (ans == 0) {
                    // scr_hensu 246, 247 and 7 are kept in keep_msg_game. During a purchase-driven
                    // save (kakin_jump_flg) they are overwritten with 1, 0, 0 for the saved copy
                    // and restored when the saved notice closes.
                    app.keep_msg_game[0] = app.scr_hensu[246];
                    app.keep_msg_game[1] = app.scr_hensu[247];
                    app.keep_msg_game[2] = app.scr_hensu[7];
                    if (app.kakin_jump_flg != 0) {
                        app.scr_hensu[7] = 1;
                        app.scr_hensu[246] = 0;
                        app.scr_hensu[247] = 0;
                    }
                    // A normal save copies the live arrays into mem_flg/mem_hensu. A clear-data
                    // save keeps the mem_* state already held and updates only its time fields.
                    if (app.clr_save_flg == 0) {
                        app.startGameTime = currentTimeMillis();
                        // The raw millisecond count is stored in four 16-bit pieces, taken at
                        // shifts 0, KEY_DIR_3, KEY_DIR_19 and KEY_DIR_ASTER, each masked to 65535.
                        app.scr_hensu[250] = (short)(playTime & 65535L);
                        app.scr_hensu[251] = (short)(playTime >> KEY_DIR_3 & 65535L);
                        app.scr_hensu[252] = (short)(playTime >> KEY_DIR_19 & 65535L);
                        app.scr_hensu[253] = (short)(playTime >> KEY_DIR_ASTER & 65535L);
                        // Hours, minutes and seconds are stored for display. 3,725,000 ms becomes
                        // 3725 s: 1 hour, 125 s left, 2 minutes, 5 seconds.
                        playTime /= 1000L;
                        app.scr_hensu[254] = (short)(playTime / 3600L);
                        playTime %= 3600L;
                        app.scr_hensu[255] = (short)(playTime / 60L);
                        playTime %= 60L;
                        app.scr_hensu[SYS_KEY_BUTTON_ON] = (short)playTime;
                        // The live arrays are copied so the saved record can differ from them:
                        // flags 110 and 112 are zeroed in the copy only.
                        for (i = 0; i < 901; i++) {
                            app.mem_flg[i] = app.scr_flg[i];
                        }
                        for (i = 0; i < 1669; i++) {
                            app.mem_hensu[i] = app.scr_hensu[i];
                        }
                        app.mem_flg[110] = 0;
                        app.mem_flg[112] = 0;
                        q_save(app, app.scr_hensu[551], app.scr_hensu[552], app.scr_hensu[662]);
                        // Packing mirrors the load layout: 901 flag bytes, then 1669 shorts from
                        // offset 901, in 4239 bytes written to record 1 + slot. Record 0 holds
                        // sys_save.
                        data_move_byte2byte(app.any_buff, app.mem_flg, 0, 0, 901);
                        data_move_short2byte(app.any_buff, app.mem_hensu, 901, 0, 1669);
                        data_idx_save(app, app.any_buff, 1 + app.menu_sel, 0, 4239);
                    } else {
                        // A clear-data save writes the same time fields into mem_hensu only, and
                        // zeroes mem flags 110 and 112 the same way.
                        app.startGameTime = currentTimeMillis();
                        app.mem_hensu[250] = (short)(playTime & 65535L);
                        app.mem_hensu[251] = (short)(playTime >> KEY_DIR_3 & 65535L);
                        app.mem_hensu[252] = (short)(playTime >> KEY_DIR_19 & 65535L);
                        app.mem_hensu[253] = (short)(playTime >> KEY_DIR_ASTER & 65535L);
                        playTime /= 1000L;
                        app.mem_hensu[254] = (short)(playTime / 3600L);
                        playTime %= 3600L;
                        app.mem_hensu[255] = (short)(playTime / 60L);
                        playTime %= 60L;
                        app.mem_hensu[SYS_KEY_BUTTON_ON] = (short)playTime;
                        app.mem_flg[110] = 0;
                        app.mem_flg[112] = 0;
                        data_move_byte2byte(app.any_buff, app.mem_flg, 0, 0, 901);
                        data_move_short2byte(app.any_buff, app.mem_hensu, 901, 0, 1669);
                        data_idx_save(app, app.any_buff, 1 + app.menu_sel, 0, 4239);
                    }
                    // The slot index goes into sys_save[3] so the next load or save menu opens on
                    // it, and the currency record is saved as well.
                    app.sys_save[3] = (sbyte)app.menu_sel;
                    data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
                    data_idx_save_short(app, app.kakin_hensu, 5, 0, 2);
                    app.sftKeyChg = 0;
                    skipBack = 1;
                    save_item_make(app);
                    // After a successful save the list is refreshed and the saved notice
                    // (KEY_DIR_14) is shown. skipBack stops the same press from leaving the menu.
                    app.gamPha = KEY_DIR_14;
                } else {
                    app.sftKeyChg2 = 0;
                }
            }
        } else {
            // Saved notice. It is closed by a trigger in mask 8389632, and then returns to the
            // slot list or to the flow that asked for the save.
            skipBack = 1;
            paint_slot_items(app);
            fillRectPoly(0, 0, 0, game_disp_width, game_disp_height, 0, 1);
            window_draw(app, 0, 189, game_disp_width, 103, 128);
            __setColor(app, 16777215);
            if (japan) {
                msg = string.Format("Data.{0}にセーブしました", app.menu_sel + 1);
            } else {
                msg = string.Format("Saved to Data {0}.", app.menu_sel + 1);
            }
            drawStringCenter(msg, game_disp_width / 2, 228);
            draw_ptn(app, 253, game_disp_width - KEY_DIR_15, 262 + app.curTim);
            sys_key_req(KEY_DIR_10, 0, 0, game_disp_width, game_disp_height, 1, 2);
            if ((app.joyTrg & 8389632L) != 0L) {
                snd_req_sub(app, KEY_DIR_4, 1);
                if (app.clr_save_flg == 0) {
                    app.sftKeyChg = 3;
                } else {
                    app.sftKeyChg = 9;
                }
                app.genCnt = 0;
                app.sftKeyChg2 = 0;
                app.gamPha = KEY_DIR_12;
                // kakin_jump_flg nonzero means the save was requested by a purchase flow. Closing
                // the notice returns there instead of to the list.
                if (app.kakin_jump_flg != 0) {
                    app.cptDrw |= 16777216;
                    // Flags 1 and 2 hand off as kakin_req_flg 6 and 7 and blank three frames. Flag
                    // 4 opens the platform store through Application.OpenURL, writes
                    // sys_save[KEY_DIR_17] and saves both records.
                    if (app.kakin_jump_flg < 3) {
                        kakin_req_flg = app.kakin_jump_flg + 5;
                        back_draw_cnt = 3;
                    }
                    app.selSys = 0;
                    app.selGrp = 0;
                    app.sftKeyChg = 3;
                    app.sftKeyChg2 = 0;
                    if (app.kakin_jump_flg == 4) {
                        UnityEngine.Application.OpenURL("market://details?id=com.example.game");
                        back_draw_cnt = 3;
                        app.sys_save[KEY_DIR_17] = 1;
                        data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
                        data_idx_save_short(app, app.kakin_hensu, 5, 0, app.kakin_hensu.Length);
                    }
                    app.not_flip_cnt = 2;
                    // The saved selection state and previous phase come back. Busts are cleared
                    // unless the return is to phase 63.
                    app.selNum = app.bk_selNum;
                    app.selVec = app.bk_selVec;
                    app.selMax = app.bk_selMax;
                    app.selXlen = app.bk_selXlen;
                    app.selLoopMode = app.bk_selLoopMode;
                    app.gamPha = app.bk_gamPha;
                    bgm_req(app, app.bk_bgm);
                    app.sftKeyChg = 4;
                    app.sftKeyChg2 = 0;
                    if (app.bk_gamPha != 63) {
                        menu_bup_clear(app);
                    }
                    app.selSys = 0;
                    app.selGrp = 0;
                    // The three kept script values are put back. If 247 was 6, it becomes 246 = 1
                    // and 247 = 0.
                    app.scr_hensu[246] = app.keep_msg_game[0];
                    app.scr_hensu[247] = app.keep_msg_game[1];
                    app.scr_hensu[7] = app.keep_msg_game[2];
                    kakin_sel_ctrl_init(app);
                    app.kakin_jump_flg = 0;
                    app.title_jump = 0;
                    if (app.scr_hensu[247] == 6) {
                        app.scr_hensu[246] = 1;
                        app.scr_hensu[247] = 0;
                    }
                }
            }
        }
        // Exit handler. It does nothing when skipBack is set or a prompt is open.
        cock_waku_draw(app, 0);
        if (skipBack == 0 && app.genCnt == 0 && (app.joyTrg & _KEY_DIR_SOFT1) != 0L) {
            snd_req_sub(app, KEY_DIR_4, 1);
            // For a normal save the previous screen is restored. A clear-data or taiken save
            // instead opens the return-to-title prompt with the cursor on genFlg 1.
            if (app.clr_save_flg == 0 && app.taiken_save_flg == 0) {
                app.selNum = app.bk_selNum;
                app.selVec = app.bk_selVec;
                app.selMax = app.bk_selMax;
                app.selXlen = app.bk_selXlen;
                app.selLoopMode = app.bk_selLoopMode;
                app.gamPha = app.bk_gamPha;
                bgm_req(app, app.bk_bgm);
                // kakin_jump_flg picks the return: 0 goes back to the in-game menu; 1, 2 and 4 go
                // to the purchase menu (scr_hensu[247] of 6 also sets selGrp ITM_KAKIN_PHA_PT_REV
                // and selSys 1); 3 sets selSys 1 and selGrp 0.
                if (app.kakin_jump_flg == 0) {
                    sel_ctrl_sub_init(app, 2, app.selSys, 6, 3, 1);
                    app.sftKeyChg2 = 9;
                } else if (app.kakin_jump_flg != 3) {
                    app.sftKeyChg = 4;
                    app.sftKeyChg2 = 0;
                    kakin_sel_ctrl_init(app);
                    app.not_flip_cnt = 2;
                    if (app.scr_hensu[247] == 6) {
                        app.selGrp = ITM_KAKIN_PHA_PT_REV;
                        app.selSys = 1;
                        app.sftKeyChg = 4;
                        app.sftKeyChg2 = 0;
                    }
                } else {
                    app.sftKeyChg = 0;
                    app.selSys = 1;
                    app.selGrp = 0;
                }
                if (app.kakin_jump_flg != 0 && app.bk_gamPha != 63) {
                    menu_bup_clear(app);
                }
                // From the title, leaving also restores the map view: mnuFlg bits 16 and 32 are
                // cleared (mask -49), map images reloaded and the pad wait armed.
                if (app.title_jump != 0) {
                    app.sftKeyChg2 = KEY_DIR_7;
                    app.sync_time = KEY_DIR_ALL;
                    app.mnuFlg &= -49;
                    app.map_rewrite_flg = 1;
                    app.scr_hensu[7] = 0;
                    menu_bup_clear(app);
                    app.key_spr_not_draw = 0;
                    app.key_pad_not_draw = 0;
                    app.not_flip_cnt = 2;
                    app.pad_chg_wait = 5;
                    map_chr_img_set(app, app.scr_hensu[267]);
                }
                if (app.btl_jump != 0) {
                    app.mnuFlg &= -33;
                    app.sftKeyChg = 3;
                    app.sftKeyChg2 = 0;
                    app.scr_hensu[7] = 0;
                    app.joyTrg &= -257L;
                }
                app.title_jump = 0;
                app.kakin_jump_flg = 0;
            } else {
                app.genCnt = 1;
                app.genFlg = 1;
                app.sftKeyChg = 3;
                app.sftKeyChg2 = 0;
            }
        }
    }

    /// <summary>
    /// Battle entry. It marks the battle in scr_hensu[230] and flag KEY_DIR_22, releases map images
    /// and slots KEY_DIR_29 and 9, and moves to KEY_DIR_20.
    /// </summary>
    private void paint_battle_enter(GameLib app) {
        app.scr_flg[KEY_DIR_22] = -1;
        if (app.scr_hensu[230] == 0) {
            app.scr_hensu[230] = 2;
        }
        app.scr_flg[59] = 0;
        app.btl_pause_flg = 0;
        ctl_img_free(app);
        map_chr_img_free(app);
        image_delete(app, KEY_DIR_29);
        image_delete(app, 9);
        // map_op_del_flg tells phase 71 to reload the map font set after battle.
        app.map_op_del_flg = true;
        app.gamPha = KEY_DIR_20;
        app.sftKeyChg = 0;
        app.ply_stat_draw_flg = 1;
    }

    /// <summary>
    /// Builds one battle: background, music, enemy placement and variants, auto-resolve score,
    /// party and enemy combatants, action queue, opening bonuses and the first-strike roll. When
    /// the auto-resolve score reaches KEY_DIR_3, the battle is resolved at once.
    /// </summary>
    private void paint_battle_setup(GameLib app) {
        int i;
        int area;
        int mon;
        bool boosted = false;
        // Label 6 is requested for the battle. paint_sub turns it into 0 during a tutorial.
        app.sftKeyChg2 = 6;
        int backNo;
        // A nonnegative scr_btl_field forces the background once and is reset to -1. Otherwise the
        // background comes from the map.
        if (app.scr_btl_field < 0) {
            if (app.scr_hensu[267] == 0) {
                // On field 0 the background follows the tile under gchr 0, found on a
                // KEY_DIR_27-pixel grid and masked to 0–255.
                int tileX = app.gchr_x[0] / KEY_DIR_27;
                int tileY = app.gchr_y[0] / KEY_DIR_27;
                int tile = app.map_data[tileX][tileY] & 255;
                // The first matching range wins: 9 or less → 6; KEY_DIR_8..KEY_DIR_18 → 3; below
                // KEY_DIR_19 → 1; KEY_DIR_19..KEY_DIR_SC_UP → 2; exactly KEY_DIR_SC_DN → 4;
                // anything else → 1. Tile 5 gives 6.
                if (tile <= 9) {
                    backNo = 6;
                } else if (tile >= KEY_DIR_8 && tile <= KEY_DIR_18) {
                    backNo = 3;
                } else if (tile < KEY_DIR_19) {
                    backNo = 1;
                } else if (tile >= KEY_DIR_19 && tile <= KEY_DIR_SC_UP) {
                    backNo = 2;
                } else if (tile >= KEY_DIR_SC_DN && tile <= KEY_DIR_SC_DN) {
                    backNo = 4;
                } else {
                    backNo = 1;
                }
            } else {
                // Other fields use btl_btbg_tbl[field - 1]. Fields KEY_DIR_4 to KEY_DIR_6 switch
                // to 6 when the map cell at the scroll minimum is not -1.
                backNo = btl_btbg_tbl[app.scr_hensu[267] - 1];
                if (app.scr_hensu[267] == KEY_DIR_4 || app.scr_hensu[267] == KEY_DIR_5 || app.scr_hensu[267] == KEY_DIR_6) {
                    if (app.map_data[app.scr_min_x / KEY_DIR_7][app.scr_min_y / KEY_DIR_7] != -1) {
                        backNo = 6;
                    }
                }
            }
        } else {
            backNo = app.scr_btl_field;
            app.scr_btl_field = -1;
        }
        btl_chr_img_init(app);
        app.btl_back_img_no = (short)backNo;
        // The last entry of btl_bgm_bos_tbl is left out of the search. A match gives track 2,
        // monster 89 or 95 gives 3, anything else 1.
        int bossCount = btl_bgm_bos_tbl.Length - 1;
        for (i = 0; i < bossCount; i++) {
            if (btl_bgm_bos_tbl[i] == app.scr_hensu[519]) {
                break;
            }
        }
        if (i < bossCount) {
            app.keep_bgm_no = 2;
        } else if (app.scr_hensu[519] == 89 || app.scr_hensu[519] == 95) {
            app.keep_bgm_no = 3;
        } else {
            app.keep_bgm_no = 1;
        }
        app.mnuFlg = 0;
        app.selMnu = 0;
        app.selBtl = 0;
        app.map_rewrite_flg = 1;
        app.gamPha = KEY_DIR_21;
        app.btl_pha = 0;
        app.joy_wait = 6L;
        app.btl_mst_max = 0;
        app.efe_draw_flg = 0;
        app.worpWalk = 0;
        app.player_max = (sbyte)player_num_get(app);
        btl_init(app);
        app.btl_esc_flg = false;
        // btl_esc_flg is true when scr_hensu[246] is 0 or 247 is anything other than 0 and 2. It
        // enables enemy variants, the auto-resolve score and the first-strike chance below.
        if (app.scr_hensu[246] == 0 || app.scr_hensu[247] != 0 && app.scr_hensu[247] != 2) {
            app.btl_esc_flg = true;
        }
        nor_3d_init(app, 0);
        mosnter_set(app, app.scr_hensu[519], 0);
        int emyIdx = 0;
        int groupCount = 0;
        // groupCount counts the group slots that are not -1. With one group, enemies are later
        // moved to a fixed area.
        for (i = 0; i < 6; i++) {
            if (app.mon_grp_tbl[i] != -1) {
                groupCount++;
            }
        }
        int maxLv = 0;
        app.btl_short_cut_num = 0;
        // A fresh battle picks areas at random. A retry (btl_retry_flg) reuses the areas and
        // variants stored in the kp_* tables.
        if (app.btl_retry_flg == 0) {
            for (i = 0; i < 6; i++) {
                if (app.mon_grp_tbl[i] >= 0) {
                    mon = emyIdx;
                    // A group whose size has no free area is skipped without taking an enemy
                    // index, so emyIdx counts only placed enemies.
                    if (area_free_chk(app, app.monster_dat_tbl[mon][1]) == 0) {
                        continue;
                    }
                    // For monster numbers below 60, the first enemy goes to area 6–8, a size-4
                    // enemy needs both area and area + 3 free among 6–8, and others take any free
                    // area 6–11. Numbers 60 and up use area 6 + i.
                    if (app.scr_hensu[519] < 60) {
                        if (emyIdx == 0) {
                            area = 6 + NextRandom(app) % 3;
                        } else if (app.monster_dat_tbl[mon][1] == 4) {
                            do {
                                area = 6 + NextRandom(app) % 3;
                            } while (area_chr_chk(app, area) != 0 || area_chr_chk(app, area + 3) != 0);
                        } else {
                            do {
                                area = 6 + NextRandom(app) % 6;
                            } while (area_chr_chk(app, area) != 0);
                        }
                    } else {
                        area = 6 + i;
                    }
                    // The first sighting of a group sets its bit in both bit series at scr_hensu
                    // 873 and 903, and raises scr_hensu[918]. The guide lists only groups with an
                    // 873 bit and clears the 903 bits when closed.
                    if (sint_bit_get(app, app.scr_hensu, 873, KEY_DIR_2, app.mon_grp_tbl[i] + 1) == 0) {
                        sint_bit_set(app, app.scr_hensu, 873, KEY_DIR_2, app.mon_grp_tbl[i] + 1, 1);
                        sint_bit_set(app, app.scr_hensu, 903, KEY_DIR_2, app.mon_grp_tbl[i] + 1, 1);
                        app.scr_hensu[918] = 1;
                    }
                    // The area is copied into kp_mon_set_area_tbl so a retry puts the enemy back
                    // in the same place.
                    app.mon_set_area_tbl[i] = (short)area;
                    app.kp_mon_set_area_tbl[i] = app.mon_set_area_tbl[i];
                    area_emy_idx_set(app, area, emyIdx + 4, app.monster_dat_tbl[mon][1]);
                    // At most one variant per battle (boosted), and only with btl_esc_flg and
                    // scr_hensu[KEY_DIR_7] of 140 or more. btl_ply_max holds the party count only
                    // inside this block.
                    if (!boosted && app.btl_esc_flg && app.scr_hensu[KEY_DIR_7] >= 140) {
                        int chance = 0;
                        // A monster with flag SYS_KEY_BUTTON_ON, or one that wep_soubi_mon_chk
                        // matches, gets chance -1, which rules out both variants.
                        if ((app.monster_dat_tbl[mon][KEY_DIR_6] & SYS_KEY_BUTTON_ON) != 0 || wep_soubi_mon_chk(app, app.mon_grp_tbl[i]) != 0) {
                            chance = -1;
                        }
                        btl_ply_max = (short)player_num_get(app);
                        // Variants apply only to size below 3 or to a lone group.
                        if (app.monster_dat_tbl[mon][1] < 3 || groupCount == 1) {
                            if (chance != -1) {
                                // With chance 0, the test passes when NextRandom % KEY_DIR_6 is 0.
                                // Then 70% of rolls give flag 4194304 (kp 1, score -5) and the
                                // rest flag 16777216 (kp 2).
                                if (NextRandom(app) % KEY_DIR_6 <= chance) {
                                    boosted = true;
                                    if (NextRandom(app) % 100 < 70) {
                                        app.btl_chr_flg2[mon + app.player_max] |= 4194304;
                                        app.kp_big_small_flg[mon] = 1;
                                        app.btl_short_cut_num -= 5;
                                    } else {
                                        app.btl_chr_flg2[mon + app.player_max] |= 16777216;
                                        app.kp_big_small_flg[mon] = 2;
                                    }
                                } else if (ace_soubi_chk(app, i, 233) != 0 && NextRandom(app) % 100 < KEY_DIR_7) {
                                    // If that roll fails, accessory 233 on party slot i gives a
                                    // further KEY_DIR_7% chance of the 4194304 variant.
                                    boosted = true;
                                    app.btl_chr_flg2[mon + app.player_max] |= 4194304;
                                    app.kp_big_small_flg[mon] = 1;
                                    app.btl_short_cut_num -= 5;
                                }
                            }
                        }
                        btl_ply_max = 0;
                    }
                    // maxLv keeps the highest level among placed enemies for the auto-resolve
                    // score.
                    if (maxLv < app.btl_emy_lv[emyIdx]) {
                        maxLv = app.btl_emy_lv[emyIdx];
                    }
                    emyIdx++;
                }
            }
        } else {
            // Retry path. Areas and variant flags come back from the kp_* tables, so the retried
            // fight matches the lost one, including the -5 score per big variant.
            for (i = 0; i < 6; i++) {
                if (app.mon_grp_tbl[i] >= 0) {
                    app.mon_set_area_tbl[i] = app.kp_mon_set_area_tbl[i];
                    if (sint_bit_get(app, app.scr_hensu, 873, KEY_DIR_2, app.mon_grp_tbl[i] + 1) == 0) {
                        sint_bit_set(app, app.scr_hensu, 873, KEY_DIR_2, app.mon_grp_tbl[i] + 1, 1);
                        sint_bit_set(app, app.scr_hensu, 903, KEY_DIR_2, app.mon_grp_tbl[i] + 1, 1);
                        app.scr_hensu[918] = 1;
                    }
                    area_emy_idx_set(app, app.mon_set_area_tbl[i], emyIdx + 4, app.monster_dat_tbl[emyIdx][1]);
                    if (app.kp_big_small_flg[emyIdx] == 1) {
                        app.btl_chr_flg2[emyIdx + app.player_max] |= 4194304;
                        app.btl_short_cut_num -= 5;
                    } else if (app.kp_big_small_flg[emyIdx] == 2) {
                        app.btl_chr_flg2[emyIdx + app.player_max] |= 16777216;
                    }
                    if (maxLv < app.btl_emy_lv[emyIdx]) {
                        maxLv = app.btl_emy_lv[emyIdx];
                    }
                    emyIdx++;
                }
            }
        }
        // The auto-resolve score gains party size minus enemy count: 4 members against 3 enemies
        // adds 1.
        app.btl_short_cut_num += (short)(app.player_max - emyIdx);
        // Party levels are summed over the members up to player_max, read at scr_hensu[273 +
        // member], where scr_hensu[269 + i] gives the member in slot i.
        int lvSum = 0;
        for (i = 0; i < 4; i++) {
            if (i == app.player_max) {
                break;
            }
            lvSum += app.scr_hensu[273 + app.scr_hensu[269 + i]];
        }
        // With btl_esc_flg and bit 0 of sys_save[KEY_DIR_MOVE], the score gains average party
        // level minus maxLv × rate / 100, where the rate is 75/100/125/150 by difficulty. Levels
        // averaging 40 against maxLv 10 at difficulty 1 add 30. Otherwise the score is 0.
        if (app.btl_esc_flg && (app.sys_save[KEY_DIR_MOVE] & 1) != 0) {
            int[] lvRate = new int[]{75, 100, 125, 150};
            app.btl_short_cut_num += (short)(lvSum / app.player_max - maxLv * lvRate[app.scr_hensu[665]] / 100);
        } else {
            app.btl_short_cut_num = 0;
        }
        // Below KEY_DIR_3 the battle is fought. Backgrounds KEY_DIR_0, 14 and KEY_DIR_2 use set
        // btbg1 with images 7, 8 and 10; others use btbg0 with their own number. Fight music
        // starts here.
        if (app.btl_short_cut_num < KEY_DIR_3) {
            int bgImg = app.btl_back_img_no;
            int bgSet = 0;
            if (app.btl_back_img_no == KEY_DIR_0 || app.btl_back_img_no == 14 || app.btl_back_img_no == KEY_DIR_2) {
                bgSet = 1;
                if (app.btl_back_img_no == KEY_DIR_0) {
                    bgImg = 7;
                } else if (app.btl_back_img_no == 14) {
                    bgImg = 8;
                } else if (app.btl_back_img_no == KEY_DIR_2) {
                    bgImg = 10;
                }
            }
            image_ptn_set_name(app, string.Format("btbg{0}", bgSet), KEY_DIR_17, null, -1, bgImg, 128);
            char_font_set(app, KEY_DIR_3);
            bgm_req(app, app.keep_bgm_no);
        } else {
            // Auto-resolved battles skip the background and load two character sets instead.
            image_ptn_set_name(app, "set", KEY_DIR_2, bt_cha_ptn, 452, KEY_DIR_9, 128);
            image_ptn_set_name(app, "set", KEY_DIR_3, bt_cha2_ptn, 478, KEY_DIR_10, 128);
        }
        // battle_flg stays false while the party is built and is set true after the loop.
        app.battle_flg = false;
        for (i = 0; i < 4; i++) {
            if (i == app.player_max) {
                break;
            }
            // Each stat is a sum of base and bonus entries for the member. Attack uses four groups
            // and magic and speed three.
            int chr = app.scr_hensu[269 + i];
            int atkBase = app.scr_hensu[310 + chr] + app.scr_hensu[350 + chr] + app.scr_hensu[448 + chr] + app.scr_hensu[472 + chr];
            int atk = atkBase;
            int mag = app.scr_hensu[322 + chr] + app.scr_hensu[362 + chr] + app.scr_hensu[460 + chr];
            int def;
            int defBase;
            // Accessory 263 moves the defense sum into attack and leaves defense at 1.
            if (ace_soubi_chk(app, i, 263) != 0) {
                atk += app.scr_hensu[318 + chr] + app.scr_hensu[354 + chr] + app.scr_hensu[452 + chr] + app.scr_hensu[476 + chr];
                defBase = 1;
                def = 1;
            } else {
                defBase = app.scr_hensu[318 + chr] + app.scr_hensu[354 + chr] + app.scr_hensu[452 + chr] + app.scr_hensu[476 + chr];
                def = defBase;
            }
            int spd = app.scr_hensu[326 + chr] + app.scr_hensu[358 + chr] + app.scr_hensu[456 + chr];
            int hpMax = chr_hp_get(app, chr, 0);
            int hp = chr_hp_get(app, chr, 1);
            // The stored maximum SP is the sum of the 290, 306 and 294 entries; scr_hensu[286 +
            // chr] holds the current value.
            int spMax = app.scr_hensu[290 + chr] + app.scr_hensu[306 + chr] + app.scr_hensu[294 + chr];
            int sp = app.scr_hensu[286 + chr];
            // Swap accessories, first match wins. 239 exchanges HP and SP, with HP at least 1. 214
            // exchanges SP and defense: SP 50 with defense 120 gives SP 120/120 and defense 50.
            // 215 exchanges SP and speed. paint_battle_exit reverses these.
            if (ace_soubi_chk(app, i, 239) != 0) {
                spMax = chr_hp_get(app, chr, 0);
                sp = chr_hp_get(app, chr, 1);
                hpMax = app.scr_hensu[290 + chr] + app.scr_hensu[306 + chr] + app.scr_hensu[294 + chr];
                hp = app.scr_hensu[286 + chr];
                if (hp <= 0) {
                    hp = 1;
                }
            } else if (ace_soubi_chk(app, i, 214) != 0) {
                spMax = defBase;
                defBase = sp;
                def = sp;
                sp = spMax;
            } else if (ace_soubi_chk(app, i, 215) != 0) {
                spMax = spd;
                spd = sp;
                sp = spMax;
            }
            // Attack and defense are capped at 9999 before weapon and armor bonuses, so the
            // bonuses can push them past it.
            if (atk > 9999) {
                atk = 9999;
            }
            if (def > 9999) {
                def = 9999;
            }
            // The weapon bonus applies from scr_hensu[330 + chr] KEY_DIR_ANA_ALL3 and up. The
            // armor bonus applies from 334 + chr 144 and up, and goes to attack with accessory
            // 263.
            if (app.scr_hensu[330 + chr] >= KEY_DIR_ANA_ALL3) {
                atk += wep_atk_chg_chk(app, chr, app.scr_hensu[330 + chr]);
            }
            if (app.scr_hensu[334 + chr] >= 144) {
                if (ace_soubi_chk(app, i, 263) != 0) {
                    atk += amr_def_chg_chk(app, chr, app.scr_hensu[334 + chr]);
                } else {
                    def += amr_def_chg_chk(app, chr, app.scr_hensu[334 + chr]);
                }
            }
            btl_chr_make(app, 0, hpMax, hp, spMax, sp, atk, atkBase, def, defBase, mag, mag, spd, -(1 + chr), btl_ptn_start[chr], app.scr_hensu[464 + chr], 1, i);
            jskill_chk(app, i);
            // One opening effect per member, the first match winning: weapon 136 sets flag
            // 4194304, accessory 217 a status, and accessories 230/240/250 or 231/260 add the
            // count from ace_soubi_chk to rerays_orb_cnt or h_rerays_orb_cnt.
            if (CheckChrWeapon(app, i, 136) != 0) {
                btl_chr_flg_set(app, i, 4194304);
            } else if (ace_soubi_chk(app, i, 217) != 0) {
                kyoutuu_stat_set(app, i, 8, 0, 200, 0, 0);
            } else if (ace_soubi_chk(app, i, 230) != 0) {
                app.rerays_orb_cnt[i] += (sbyte)ace_soubi_chk(app, i, 230);
            } else if (ace_soubi_chk(app, i, 240) != 0) {
                app.rerays_orb_cnt[i] += (sbyte)ace_soubi_chk(app, i, 240);
            } else if (ace_soubi_chk(app, i, 250) != 0) {
                app.rerays_orb_cnt[i] += (sbyte)ace_soubi_chk(app, i, 250);
            } else if (ace_soubi_chk(app, i, 231) != 0) {
                app.h_rerays_orb_cnt[i] += (sbyte)ace_soubi_chk(app, i, 231);
            } else if (ace_soubi_chk(app, i, 260) != 0) {
                app.h_rerays_orb_cnt[i] += (sbyte)ace_soubi_chk(app, i, 260);
            }
        }
        app.battle_flg = true;
        int monNo = app.scr_hensu[519];
        app.takara_num = 0;
        // Enemy names are fetched only when the battle will be fought.
        if (app.btl_short_cut_num < KEY_DIR_3) {
            btl_mon_name_get(app, monNo, 0);
        }
        area_data_del(app, -1);
        for (i = 0; i < 6; i++) {
            // Only groups that got an area are created. mon = btl_chr_max - btl_ply_max is the
            // index of the next enemy, since each btl_chr_make adds one combatant.
            if (app.mon_grp_tbl[i] >= 0 && app.mon_set_area_tbl[i] >= 0) {
                mon = app.btl_chr_max - btl_ply_max;
                int hpBase = app.monster_dat_tbl[mon][5];
                int spBase = app.monster_dat_tbl[mon][6];
                area = app.mon_set_area_tbl[i];
                // With one group the enemy is centered at KEY_DIR_MOVE, or KEY_DIR_0 for size 5.
                if (groupCount <= 1) {
                    area = KEY_DIR_MOVE;
                    if (app.monster_dat_tbl[mon][1] == 5) {
                        area = KEY_DIR_0;
                    }
                }
                // Groups numbered below KEY_DIR_17 have HP and SP multiplied by 100, and flag bit
                // 1 adds a further ×10. Base 30 gives 3000, or 30000 with the flag.
                if (app.mon_grp_tbl[i] < KEY_DIR_17) {
                    hpBase *= 100;
                    spBase *= 100;
                }
                if ((app.monster_dat_tbl[mon][KEY_DIR_6] & 1) != 0) {
                    hpBase *= 10;
                    spBase *= 10;
                }
                int statRate = 100;
                int spdRate = 100;
                int hpRate = 100;
                int defRate = 100;
                int size = app.monster_dat_tbl[mon][1];
                // With btl_esc_flg, variant flags change the rates. 4194304 gives stats 200, speed
                // 75, HP 300, defense 180, size 5 and zako_boss_flg. The other variant bit in mask
                // 20971520 gives defense 75 and speed 200.
                if (app.btl_esc_flg && (app.btl_chr_flg2[mon + btl_ply_max] & 20971520) != 0) {
                    if ((app.btl_chr_flg2[mon + btl_ply_max] & 4194304) != 0) {
                        statRate = 200;
                        spdRate = 75;
                        hpRate = 300;
                        defRate = 180;
                        size = 5;
                        app.zako_boss_flg = true;
                    } else {
                        defRate = 75;
                        spdRate = 200;
                    }
                }
                int[] statDiff = new int[]{75, 100, 150, 200};
                int[] defDiff = new int[]{75, 100, 135, 150};
                int[] spdDiff = new int[]{75, 100, KEY_ALL_WORK_IDX, 150};
                // Difficulty scaling follows, indexed by scr_hensu[665]. A 4194304 variant at
                // difficulty 2 gets stats 200 × 150 / 100 = 300, HP 450 and defense 180 × 135 /
                // 100 = 243.
                statRate = statRate * statDiff[app.scr_hensu[665]] / 100;
                spdRate = spdRate * spdDiff[app.scr_hensu[665]] / 100;
                hpRate = hpRate * statDiff[app.scr_hensu[665]] / 100;
                defRate = defRate * defDiff[app.scr_hensu[665]] / 100;
                // Monsters 88, 89, 94 and 95 lose 10 points on every rate when scr_hensu[330] is
                // 61.
                if (app.scr_hensu[519] == 94 || app.scr_hensu[519] == 95 || app.scr_hensu[519] == 88 || app.scr_hensu[519] == 89) {
                    if (app.scr_hensu[330] == 61) {
                        statRate -= 10;
                        spdRate -= 10;
                        hpRate -= 10;
                        defRate -= 10;
                    }
                }
                // scr_flg[87] resets every rate to 100 and HP to 200. Defense -1 in column 8 keeps
                // defense at 100, and monster 124 keeps all rates at 100. Only the first matching
                // case applies.
                if (app.scr_flg[87] != 0) {
                    statRate = 100;
                    spdRate = 100;
                    hpRate = 100;
                    defRate = 100;
                    hpRate += 100;
                } else if (app.monster_dat_tbl[mon][8] == -1) {
                    defRate = 100;
                } else if (app.scr_hensu[519] == 124) {
                    statRate = 100;
                    spdRate = 100;
                    hpRate = 100;
                    defRate = 100;
                }
                if (crack_flg != 0 && app.scr_hensu[519] == 61) {
                    statRate = 1000000;
                    spdRate = 1000000;
                    hpRate = 2000000;
                    defRate = 10000;
                }
                // Each stat is the table value × rate / 100. Base HP 3000 at rate 450 gives 13500
                // for both current and maximum.
                btl_chr_make(app, 1, hpBase * hpRate / 100, hpBase * hpRate / 100, spBase * statRate / 100, spBase * statRate / 100, app.monster_dat_tbl[mon][7] * statRate / 100, app.monster_dat_tbl[mon][7] * statRate / 100, app.monster_dat_tbl[mon][8] * defRate / 100, 0, app.monster_dat_tbl[mon][9] * statRate / 100, app.monster_dat_tbl[mon][10] * statRate / 100, app.monster_dat_tbl[mon][11] * spdRate / 100, app.monster_dat_tbl[mon][0], 0, 0, size, area);
                area_emy_idx_set(app, area, app.btl_chr_max - 1, app.monster_dat_tbl[mon][1]);
                app.btl_emy_no[mon] = app.mon_grp_tbl[i];
                // Column KEY_DIR_5 holds a skill number plus one, so 0 means no skill table is
                // set.
                int skill = app.monster_dat_tbl[mon][KEY_DIR_5] - 1;
                if (app.monster_dat_tbl[mon][KEY_DIR_5] != 0) {
                    monster_skill_tbl_set(app, mon, skill, 5);
                }
                emy_wep_no_set(app, mon, app.btl_emy_no[mon]);
                // Enemies with flag SYS_KEY_BUTTON_ON get their pattern width set to 82. Those
                // numbered below 130 get an item, and their agility moves into takara_spd, leaving
                // 0 in the combatant.
                if ((app.monster_dat_tbl[mon][KEY_DIR_6] & SYS_KEY_BUTTON_ON) != 0) {
                    app.btl_chr_width[app.btl_chr_max - 1] = 82;
                    app.all_ptn[app.btl_chr_ptn[app.btl_chr_max - 1] * 4 + 2] = app.btl_chr_width[app.btl_chr_max - 1];
                    if (app.btl_emy_no[mon] < 130) {
                        get_kibako_item_set(app, mon);
                    }
                    app.takara_spd = app.btl_chr_agl[app.btl_chr_max - 1];
                    app.btl_chr_agl[app.btl_chr_max - 1] = 0;
                    app.takara_num++;
                }
                // The target rule walks pairs of (percent, result) in a btl_mon_tag_thk_tbl row.
                // Each pair is taken when NextRandom % 100 falls below its percent, otherwise the
                // walk moves two entries on. A row of [30, A, 100, B] gives A 30% of the time and
                // B otherwise.
                app.btl_mst_thk[mon] = app.monster_dat_tbl[mon][KEY_DIR_4];
                int thkIdx = 0;
                while (true) {
                    int rate = btl_mon_tag_thk_tbl[btl_mon_thk_tbl[app.btl_mst_thk[mon]][0]][thkIdx];
                    if (NextRandom(app) % 100 < rate) {
                        break;
                    }
                    thkIdx += 2;
                }
                app.btl_mst_tag_thk[mon] = btl_mon_tag_thk_tbl[btl_mon_thk_tbl[app.btl_mst_thk[mon]][0]][thkIdx + 1];
                app.btl_mst_zoku[mon] = (sbyte)app.monster_dat_tbl[mon][KEY_DIR_MOVE];
                jskill_chk(app, mon + btl_ply_max);
                // Flag 268435456 in btl_chr_flg2 also sets 33554432 in btl_chr_flg.
                if ((app.btl_chr_flg2[mon + btl_ply_max] & 268435456) != 0) {
                    app.btl_chr_flg[mon + btl_ply_max] |= 33554432;
                }
                app.btl_mst_max++;
            }
        }
        btl_chr_pos_set(app);
        que_tbl_fset(app, 0, 0, app.btl_chr_max);
        // The base action time is the average agility of the first and last combatant in queue
        // order: 40 and 20 give 30. Every counter starts at that value × KEY_DIR_7.
        app.btl_act_stn_time = (short)((app.btl_chr_agl[btl_act_que_tbl[0]] + app.btl_chr_agl[btl_act_que_tbl[app.btl_chr_max - 1]]) / 2);
        for (i = 0; i < app.btl_chr_max; i++) {
            app.btl_act_que_time_cnt[i] = app.btl_act_stn_time * KEY_DIR_7;
        }
        // Opening buffs last 5 turns when sys_save[8] is 0, and KEY_DIR_27 turns for monsters 89
        // and 95. Otherwise the turn count is 0.
        int turns = 0;
        if (app.sys_save[8] == 0) {
            turns = 5;
            if (app.scr_hensu[519] == 89 || app.scr_hensu[519] == 95) {
                turns = KEY_DIR_27;
            }
        }
        // Weapon 71 on background 4 applies three stat changes with staggered lengths. Weapon 74
        // instead has a KEY_DIR_7% chance of raising all stats.
        for (i = 0; i < btl_ply_max; i++) {
            if (app.btl_back_img_no == 4 && CheckChrWeapon(app, i, 71) != 0) {
                para_chg_dat_set(app, i, KEY_DIR_27, turns, 0, 5, 8, 11, KEY_DIR_27, 1);
                para_chg_dat_set(app, i, KEY_DIR_27, turns + 3, 1, 5, 8, KEY_DIR_MOVE, KEY_DIR_27, 1);
                para_chg_dat_set(app, i, -40, turns + 6, 6, 5, 8, KEY_DIR_4, -40, 1);
            } else if (CheckChrWeapon(app, i, 74) != 0 && NextRandom(app) % 100 < KEY_DIR_7) {
                para_all_up_set(app, i, KEY_DIR_27, turns);
            }
        }
        // When all_wep_soubi_chk reports weapon 95, two changes apply to every combatant, enemies
        // included.
        if (all_wep_soubi_chk(app, 95) != 0) {
            for (i = 0; i < app.btl_chr_max; i++) {
                para_chg_dat_set(app, i, KEY_DIR_27, turns, 1, 5, 8, KEY_DIR_MOVE, KEY_DIR_27, 1);
                para_chg_dat_set(app, i, KEY_DIR_27, turns + 3, 3, 5, 8, KEY_DIR_MOVE, KEY_DIR_27, 1);
            }
        }
        int firstRate;
        if (app.btl_esc_flg && app.btl_short_cut_num < KEY_DIR_3) {
            firstRate = 10;
        } else {
            firstRate = -200;
        }
        // Two random values are drawn and thrown away before the roll, so the roll is the third
        // value after enemy creation.
        NextRandom(app);
        NextRandom(app);
        // firstRate is 10 only for fought battles with btl_esc_flg, giving rolls 0–9 a preemptive
        // strike and 10–11 an ambush. At -200 both tests need a roll below -198.
        int roll = NextRandom(app) % 100;
        if (roll < firstRate) {
            btl_que_tbl_set(app, 1);
            if (japan) {
                btl_msg_log_set(app, string.Empty, "先制攻撃！", 8);
            } else {
                btl_msg_log_set(app, string.Empty, "Preemptive strike!", 8);
            }
            app.sensei_flg = true;
        } else if (roll < firstRate + 2) {
            btl_que_tbl_set(app, 2);
            if (japan) {
                btl_msg_log_set(app, string.Empty, "不意をつかれた！", 8);
            } else {
                btl_msg_log_set(app, string.Empty, "Caught off guard!", 8);
            }
            app.fuiuchi_flg = true;
        } else {
            btl_que_tbl_set(app, 0);
        }
        // The turn count is recalculated as 5 or 0 here, without the longer count for monsters 89
        // and 95.
        turns = 0;
        if (app.sys_save[8] == 0) {
            turns = 5;
        }
        // In battles with scr_flg[87], the rule is scr_hensu[KEY_DIR_6] + 3 ×
        // scr_hensu[KEY_DIR_5]: 1 gives the party one status, 2 weakens the party and strengthens
        // enemies, 4 gives the party another status. Values 1 and 1 give 4.
        if (app.scr_flg[87] != 0) {
            int arenaRule = app.scr_hensu[KEY_DIR_6] + 3 * app.scr_hensu[KEY_DIR_5];
            if (arenaRule == 1) {
                for (i = 0; i < btl_ply_max; i++) {
                    kyoutuu_stat_set(app, i, KEY_DIR_MOVE, 0, 200, 0, 0);
                }
            } else if (arenaRule == 2) {
                for (i = 0; i < btl_ply_max; i++) {
                    para_all_down_set(app, i, KEY_DIR_27, 100, turns, 0);
                }
                for (i = btl_ply_max; i < app.btl_chr_max; i++) {
                    para_all_up_set(app, i, KEY_DIR_27, turns);
                }
            } else if (arenaRule == 4) {
                for (i = 0; i < btl_ply_max; i++) {
                    kyoutuu_stat_set(app, i, 11, 0, 200, 0, 0);
                }
            }
        } else {
            // Outside those battles both rule values are zeroed, so they cannot carry into a later
            // fight.
            app.scr_hensu[KEY_DIR_6] = 0;
            app.scr_hensu[KEY_DIR_5] = 0;
        }
        // Accessory 259 empties that member's action counter, so the member is not kept waiting by
        // the starting value set above.
        for (i = 0; i < btl_ply_max; i++) {
            if (ace_soubi_chk(app, i, 259) != 0) {
                app.btl_act_que_time_cnt[i] = 0;
            }
        }
        // Entrance movement runs only when sys_save[8] is 0 and the battle is fought.
        if (app.sys_save[8] == 0 && app.btl_short_cut_num < KEY_DIR_3) {
            if (app.scr_hensu[519] == 89 || app.scr_hensu[519] == 95) {
                for (i = btl_ply_max; i < app.btl_chr_max; i++) {
                    // For monsters 89 and 95 the enemies start further left, by an offset rounded
                    // down to a multiple of 80, and slide in. Width 852 gives 346 - 346 % 80 =
                    // 320.
                    btl_chr_move_x[i] -= (short)((game_disp_width - 640) / 2 + 240 - ((game_disp_width - 640) / 2 + 240) % 80);
                    chr_move_req(app, i, 0, 0, i + 1, 80, 0, 0);
                    app.stat_icon_draw_time[i - btl_ply_max] = 0;
                }
            } else {
                for (i = 0; i < btl_ply_max; i++) {
                    // Otherwise each member starts at center + (2 - position) × KEY_DIR_27 and
                    // moves in over 10 steps.
                    btl_chr_move_x[i] = (short)((game_disp_width - 640) / 2 + 240 + (2 - btl_chr_pos[i]) * KEY_DIR_27);
                    chr_move_req(app, i, 0, 0, i + 1, 10, 0, 0);
                }
            }
        }
        app.btl_pha = 0;
        // An auto-resolved battle is set up as won: enemies are marked dead with bit 32 cleared,
        // the message log is emptied, and btl_pha 5 is entered at once.
        if (app.btl_short_cut_num >= KEY_DIR_3) {
            btl_data_ini(app);
            for (i = btl_ply_max; i < app.btl_chr_max; i++) {
                btl_death_set(app, i, 1);
                app.btl_chr_flg[i] &= -33;
            }
            app.btldeathTime = 0;
            app.btl_scr_ofs_x = 0;
            app.btl_scr_ofs_spd = 0;
            app.btl_pha = 5;
            btl_msg_log_clear(app);
            app.kibako_set_flg = false;
            app.kibako_open_flg = false;
            app.takara_num = 0;
            app.sftKeyChg2 = 0;
        }
        // These resets run for both fought and auto-resolved battles. btl_retry_flg is cleared so
        // the next battle places enemies fresh unless a retry sets it again.
        app.btl_scr_ofs_x2 = 0;
        app.btl_scr_ofs_x3 = 0;
        app.result_start_flg = false;
        app.sync_time = 78;
        app.btl_retry_flg = 0;
    }

    /// <summary>
    /// Per-frame battle loop. It steps the battle logic, draws background, combatants, damage and
    /// cockpit unless another screen covers them, runs the end wipe, and updates movement and
    /// sound.
    /// </summary>
    private void paint_battle_proc(GameLib app) {
        int i;
        int j;
        snd_on_off_chk(app);
        // cptDrw bit 2 is set every frame while the battle runs.
        app.cptDrw |= 2;
        // While bit KEY_DIR_MOVE of btl_moji_flg is set, the battle logic pauses and the drawing
        // continues. NextRandom advances once before each step.
        if ((app.btl_moji_flg & KEY_DIR_MOVE) == 0) {
            NextRandom(app);
            btl_main(app);
        }
        if (app.btl_jump != 1) {
            if (app.gamPha != KEY_DIR_MENU) {
                // The background is drawn when no KEY_DIR_7 bits of cptDrw are set and back_draw
                // is clear, or during a pause or a window-return animation.
                if ((app.cptDrw & KEY_DIR_7) == 0 && !app.back_draw || (app.btl_pause_flg == 1 || app.win_ret_ani_flg)) {
                    // other_flg bit SYS_KEY_BUTTON_OFF with atk_btl_wait 0 fills the top 372 rows
                    // in place of the background for one frame, then clears bit 512.
                    if ((app.other_flg & SYS_KEY_BUTTON_OFF) != 0 && app.atk_btl_wait == 0) {
                        __setColor(app, 16777215);
                        _fillRect(0, 0, game_disp_width, 372);
                        app.other_flg &= -513;
                    } else {
                        // Background strips are 160 pixels wide. Seven are drawn from x 0, plus
                        // one at -160 when the scroll offsets add up to a positive value.
                        if (app.btl_scr_ofs_x + app.btl_scr_ofs_x2 + app.btl_scr_ofs_x3 > 0) {
                            btl_map_draw(app, -160);
                        }
                        for (i = 0; i < 7; i++) {
                            btl_map_draw(app, i * 160);
                        }
                        i3d_flush(app);
                    }
                }
                if ((app.cptDrw & KEY_DIR_7) == 0 || app.btl_pause_flg == 1 || app.win_ret_ani_flg) {
                    efe_control();
                    if (app.gamPha != KEY_DIR_MENU) {
                        btl_char_disp(app);
                    }
                    dam_draw(app);
                    // The combo counter moves up to two steps per frame toward
                    // skl_combo_draw_num_sub and never passes it.
                    if (app.skl_combo_draw_num_sub > app.skl_combo_draw_num) {
                        app.skl_combo_draw_num++;
                        if (app.skl_combo_draw_num_sub > app.skl_combo_draw_num) {
                            app.skl_combo_draw_num++;
                        }
                    }
                }
                btl_cock_draw(app);
            }
            // The message text is drawn either before the cockpit (during btl_pha KEY_DIR_15) or
            // after it (any other phase), so it appears under or over the cockpit.
            if (app.btl_pha == KEY_DIR_15) {
                btl_moji_disp(app);
            }
        }
        cock_disp(app);
        if (app.btl_pha != KEY_DIR_15) {
            btl_moji_disp(app);
        }
        // End-of-battle wipe. wipe grows by 95 pixels for each step of end_efe_time. KEY_DIR_17
        // bands of 16 rows are drawn as 8 two-pixel lines; even bands close from the left and odd
        // bands from the right.
        if (app.end_efe_time != 0) {
            int wipe = (KEY_DIR_3 - app.end_efe_time) * 95;
            __setColor(app, 0);
            for (i = 0; i < KEY_DIR_17; i++) {
                if (i % 2 == 0) {
                    for (j = 0; j < 8; j++) {
                        int edge = 95 - j - i * KEY_DIR_10 + wipe;
                        if (edge > game_disp_width) {
                            edge = game_disp_width;
                        }
                        if (edge > 0) {
                            _fillRect(0, 0 + j * 2 + (i << 4), edge, 2);
                        }
                    }
                } else {
                    for (j = 0; j < 8; j++) {
                        // Odd bands start at the mirrored x, clamped to 0, and use the same width
                        // as the even-band formula.
                        int edge = game_disp_width - 95 + j + i * KEY_DIR_10 - wipe;
                        if (edge < 0) {
                            edge = 0;
                        }
                        if (edge < game_disp_width - 1) {
                            _fillRect(edge, j * 2 + (i << 4), 95 - j - i * KEY_DIR_10 + wipe, 2);
                        }
                    }
                }
            }
            app.end_efe_time--;
        }
        // Movement, sound and camera advance only while the battle screen is showing. Phase
        // KEY_DIR_MENU shows black.
        if (app.gamPha != KEY_DIR_MENU) {
            rnd_mov_chk(app);
            btl_chr_ptn_chg_chk(app);
            chr_move_set(app);
            snd_req_chk(app);
            dam_sound_set(app);
            camera_move(app);
        } else {
            __setColor(app, 0);
            _fillRect(0, 0, game_disp_width, game_disp_height);
        }
        game_end_chk(app);
        app.btl_pause_flg = 0;
        if ((app.cptDrw & KEY_DIR_7) == 0 || app.btl_pause_flg == 1 || app.win_ret_ani_flg) {
            // For monsters 95 and 89 the background drifts 2 pixels per frame unless back_shake is
            // set. It wraps at -160, one strip width.
            if (app.scr_hensu[519] == 95 || app.scr_hensu[519] == 89) {
                if (!back_shake) {
                    app.btl_scr_ofs_x3 -= 2;
                }
                if (app.btl_scr_ofs_x3 < -160) {
                    app.btl_scr_ofs_x3 = 0;
                }
            }
        }
        cock_waku_draw(app, 0);
    }

    /// <summary>
    /// Leaves a battle. It stops sound, restores labels and music, maps swapped stats back into
    /// saved variables, keeps every member at 1 HP or more, restores party order, and moves to
    /// phase 71.
    /// </summary>
    private void paint_battle_exit(GameLib app) {
        app.key_spr_not_draw = 0;
        app.key_pad_not_draw = 0;
        app.sync_time = KEY_DIR_ALL;
        snd_stop(app, 1);
        app.result_start_flg = false;
        // scr_hensu[246] of 0 returns to map music and labels. Label KEY_DIR_7 is requested only
        // when flag KEY_DIR_2, scr_hensu[230] and btl_jump are all clear. Otherwise 246 is set to
        // 1 and music stops.
        if (app.scr_hensu[246] == 0) {
            app.sftKeyChg = 2;
            app.sftKeyChg2 = 0;
            if (app.scr_flg[KEY_DIR_2] == 0 && app.scr_hensu[230] == 0 && app.btl_jump == 0) {
                app.sftKeyChg2 = KEY_DIR_7;
            }
            map_bgm_req_set(app);
            app.joy_wait = 6L;
        } else {
            app.scr_hensu[246] = 1;
            bgm_stop(app);
        }
        // spLimit is the stored SP maximum, the same sum battle setup used.
        for (int i = 0; i < btl_ply_max; i++) {
            int chr = app.scr_hensu[269 + i];
            int spLimit = app.scr_hensu[290 + chr] + app.scr_hensu[306 + chr] + app.scr_hensu[294 + chr];
            // Reverses the setup swaps. With 239, the battle SP value becomes HP and the battle HP
            // value (at least 1) becomes SP, each capped at its stored maximum. With 214 the
            // battle vit value becomes SP, and with 215 the battle agl value, both capped at
            // spLimit.
            if (ace_soubi_chk(app, i, 239) != 0) {
                if (app.btl_chr_hp[i] <= 0) {
                    app.btl_chr_hp[i] = 1;
                }
                sint_set(app, app.scr_hensu, 278 + chr * 2, app.btl_chr_sp[i]);
                app.scr_hensu[286 + chr] = (short)app.btl_chr_hp[i];
                if (sint_get(app, app.scr_hensu, 278 + chr * 2) > chr_hp_get(app, chr, 0)) {
                    sint_set(app, app.scr_hensu, 278 + chr * 2, chr_hp_get(app, chr, 0));
                }
                if (app.scr_hensu[286 + chr] > spLimit) {
                    app.scr_hensu[286 + chr] = (short)spLimit;
                }
            } else if (ace_soubi_chk(app, i, 214) != 0) {
                app.scr_hensu[286 + chr] = app.btl_chr_vit[i];
                if (app.scr_hensu[286 + chr] > spLimit) {
                    app.scr_hensu[286 + chr] = (short)spLimit;
                }
            } else if (ace_soubi_chk(app, i, 215) != 0) {
                app.scr_hensu[286 + chr] = app.btl_chr_agl[i];
                if (app.scr_hensu[286 + chr] > spLimit) {
                    app.scr_hensu[286 + chr] = (short)spLimit;
                }
            }
            // A member left at 0 HP or below is saved with 1.
            if (chr_hp_get(app, chr, 1) <= 0) {
                sint_set(app, app.scr_hensu, 278 + (chr << 1), 1);
            }
            // The party order is restored from keep_chr_narabi, so any order changes during battle
            // are dropped.
            app.scr_hensu[269 + i] = app.keep_chr_narabi[i];
        }
        btl_chr_img_init(app);
        menu_bup_clear(app);
        app.gamPha = 71;
    }

    /// <summary>
    /// Game-over entry. It clears both prompt flags, zeroes the frame counter and moves to
    /// KEY_DIR_26.
    /// </summary>
    private void paint_game_over_init(GameLib app) {
        app.gamPha = KEY_DIR_26;
        app.genCnt = 0;
        app.selGrp = 0;
        app.q_active2 = 0;
        app.sftKeyChg = 0;
        app.sftKeyChg2 = 0;
        app.q_active = 0;
    }

    /// <summary>
    /// Game-over screen. The title and currency line are drawn, and after five frames the continue
    /// prompt opens. A retry confirm costing currency may follow, and an effect runs before the
    /// next phase.
    /// </summary>
    private void paint_game_over_proc(GameLib app) {
        sys_window_flg = KEY_DIR_3;
        snd_on_off_chk(app);
        app.genCnt++;
        // The prompt opens once genCnt passes 5, with q_selAsk on choice 1.
        if (app.q_active == 0 && app.genCnt > 5) {
            app.q_active = 1;
            app.selAsk = 0;
            app.q_selAsk = 1;
        }
        __setColor(app, 0);
        _fillRect(0, 0, game_disp_width, game_disp_height);
        window_draw(app, KEY_DIR_27, 160, game_disp_width - 80, 320, 128);
        __setColor(app, 16777215);
        setFont(0, KEY_DIR_13);
        if (app.q_active2 == 0) {
            drawStringCenter("Game Over", game_disp_width / 2, 188);
        }
        if (japan) {
            // The currency shown includes btl_shouhi_agp_num, which phase 71 adds to the stored
            // total only after a battle ends.
            drawStringCenter("現在の所持KRP：" + (sint_get(app, app.kakin_hensu, 0) + app.btl_shouhi_agp_num), game_disp_width / 2, 428);
        } else {
            drawStringCenter("KRP：" + (sint_get(app, app.kakin_hensu, 0) + app.btl_shouhi_agp_num), game_disp_width / 2, 428);
        }
        setFont(0, KEY_DIR_9);
        if (app.q_active == 1) {
            // q_select handles the first prompt. Once q_active2 is set, it keeps running only
            // while an effect is drawing.
            if (app.q_active2 == 0 || app.efe_draw_flg != 0) {
                q_select(app);
            }
            // Retry confirm: two rows 62 pixels apart, each requested as key area KEY_DIR_10 +
            // row, with the cursor on q_selAsk.
            if (app.q_active2 != 0) {
                int touched = 0;
                setFont(0, KEY_DIR_17);
                __setColor(app, 16777215);
                if (japan) {
                    drawStringCenter("100KRPを消費し、途中から戦闘を再開します。", game_disp_width / 2, 188);
                    drawStringCenter("よろしいですか？", game_disp_width / 2, 250);
                } else {
                    drawStringCenter("Use 100 KRP and continue battle.", game_disp_width / 2, 188);
                    drawStringCenter("Is this okay?", game_disp_width / 2, 250);
                }
                for (int i = 0; i < 2; i++) {
                    window_draw(app, 72, 312 + i * 62 - 4, game_disp_width - 140, KEY_DIR_ANA_ALL3, 4194304);
                    sys_key_req(KEY_DIR_10 + i, 72, 312 + i * 62 - 4, game_disp_width - 140, KEY_DIR_ANA_ALL3, 1, 2);
                    int strFlags = 1;
                    __setColor(app, 16777215);
                    if (i == app.q_selAsk) {
                        cur_disp(app, 76, 312 + i * 62 - 4 + 4, game_disp_width - 140 - 8, KEY_DIR_29, 0);
                        __setColor(app, 16776960);
                        setHutiColor(app, 0);
                        strFlags |= 4;
                    }
                    if (japan) {
                        drawString_sub(app, ask_str[i], game_disp_width / 2, 312 + i * 62, strFlags);
                    } else {
                        drawString_sub(app, e_ask_str[i], game_disp_width / 2, 312 + i * 62, strFlags);
                    }
                }
                setFont(0, KEY_DIR_9);
                // A choice area sets q_selAsk directly and counts as a confirm, under the same
                // joyCnt guard as the other boxes.
                if ((app.joyCnt & 1225L) == 0L && (app.joyTrg & 25165824L) != 0L) {
                    app.q_selAsk = (sbyte)get_sc_key_idx(app.joyTrg & 25165824L);
                    touched = 1;
                }
                if ((app.joyTrg & _KEY_DIR_SELECT) != 0L || touched != 0) {
                    snd_req_sub(app, KEY_DIR_4, 1);
                    // Choice 0 starts effect 14. Choice 1 closes the confirm and returns to the
                    // first prompt.
                    if (app.q_selAsk == 0) {
                        efe_set(app, 14, 5, 0, 0, 0);
                    } else {
                        app.q_active2 = 0;
                    }
                } else if ((app.joyCnt & 9L) != 0L) {
                    // Keys in joyCnt mask 9 move the cursor, so a held key flips it on every
                    // frame.
                    snd_req_sub(app, KEY_DIR_3, 1);
                    app.q_selAsk = (sbyte)(app.q_selAsk + 1 & 1);
                }
            }
        }
        cock_waku_draw(app, 1);
        // While an effect runs, bit 128 of efe_draw_flg shows a black screen in place of the
        // effect.
        if (app.efe_draw_flg != 0) {
            disp_efe_ctrl(app);
            if ((app.efe_draw_flg & 128) != 0) {
                __setColor(app, 0);
                _fillRect(0, 0, game_disp_width, game_disp_height);
            } else {
                efe_draw(app);
            }
        } else if (app.gamPha != KEY_DIR_26) {
            // Once the phase has moved off KEY_DIR_26 with no effect running, the frame is black
            // and scr_flg[59] is cleared.
            __setColor(app, 0);
            _fillRect(0, 0, game_disp_width, game_disp_height);
            app.scr_flg[59] = 0;
        }
    }

    /// <summary>
    /// Fills the guide list from the region's order table, appending from have_item_list_max, so
    /// callers zero that count first. The table's last entry is not used.
    /// </summary>
    private void paint_zukan_list_make(GameLib app) {
        short[] order = japan ? mon_zukan_narabi_tbl : e_mon_zukan_narabi_tbl;
        int count = order.Length - 1;
        for (int i = 0; i < count; i++) {
            app.have_item_list[app.have_item_list_max] = -1;
            // Entries below -1 are always listed. Others are listed only with their 873-series bit
            // set; otherwise the row holds -1, keeping its position.
            if (order[i] < -1 || sint_bit_get(app, app.scr_hensu, 873, KEY_DIR_2, order[i] + 1) != 0) {
                app.have_item_list[app.have_item_list_max] = order[i];
            }
            app.have_item_list_max++;
        }
    }

    /// <summary>
    /// World-map jump. While no effect runs, a destination is picked from the list or the screen is
    /// left. When the effect reaches bit 128, the warp is set up and phase 11 reloads the map.
    /// </summary>
    private void paint_world_map_jump(GameLib app) {
        app.sync_time = 90;
        snd_on_off_chk(app);
        // map_jump_flg 4 skips drawing the world map.
        if (app.map_jump_flg != 4) {
            world_map_show(app);
        }
        if (app.efe_draw_flg == 0) {
            app.itemIdx = item_list_ctrl(app, app.itemIdx, app.itemIdxSta, 0, 4);
            // _KEY_DIR_SOFT1 cancels. From the guide it rebuilds the guide list and returns to its
            // saved cursor; otherwise it returns to bk_gamPha, restoring map images when that is
            // KEY_DIR_0.
            if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L) {
                snd_req_sub(app, KEY_DIR_4, 1);
                image_delete(app, 1);
                if (app.zukan_jump_flg == 1) {
                    app.selCurPos = -1;
                    app.gamPha = KEY_DIR_3;
                    app.itemIdx = app.itemIdxKeep;
                    app.itemIdxSta = app.itemIdxStaKeep;
                    app.sftKeyChg2 = KEY_DIR_SC_DN;
                    app.have_item_list_max = 0;
                    paint_zukan_list_make(app);
                    app.zukan_jump_flg = 0;
                    drag_button_init(0, 1, 276, 72, app.have_item_list_max, 4, 1, null);
                    drag_area_set(0, (game_disp_width - 640) / 2 + 314, 4, 276, 388, key_area_tbl3, 0, KEY_DIR_ANA_ALL);
                    drag_button_idx_chk(0, app.itemIdxSta);
                } else {
                    app.gamPha = app.bk_gamPha;
                    app.sync_time = KEY_DIR_ALL;
                    if (app.bk_gamPha == KEY_DIR_0) {
                        app.key_spr_not_draw = 0;
                        app.key_pad_not_draw = 0;
                        app.pad_chg_wait = 5;
                        map_chr_img_set(app, app.scr_hensu[267]);
                    }
                }
                app.not_flip_cnt = 2;
            } else if (drag_button_stat_chk(0) == 0) {
                // Cursor keys move the list only while the drag button is idle.
                item_csr_ctrl(app, 4, app.have_item_list_max, 1);
                drag_button_idx_chk(0, app.itemIdxSta);
            }
        } else {
            disp_efe_ctrl(app);
            if ((app.efe_draw_flg & 128) != 0) {
                // The destination is the list row under the cursor. Positions are table cells ×
                // KEY_DIR_27: a cell of {12, 7} warps to (12 × KEY_DIR_27, 7 × KEY_DIR_27) on
                // field 0.
                int dest = app.have_item_list[app.itemIdx];
                app.map_jump_flg = 0;
                image_delete(app, 1);
                app.sync_time = KEY_DIR_ALL;
                app.gamPha = 11;
                app.worpPosX = map_jump_pos_tbl[dest][0] * KEY_DIR_27;
                app.worpPosY = map_jump_pos_tbl[dest][1] * KEY_DIR_27;
                app.worpMuki = 3;
                app.scr_hensu[267] = 0;
                app.scr_hensu[229] = 0;
                app.worpMap = 0;
                app.worpFlg = 2;
                app.scr_hensu[6] = 6;
                efe_set(app, KEY_DIR_0, 10, 0, 0, 0);
                app.map_effect_mode = 2;
                // A ship in use (flag KEY_SENSOR_INIT or flag KEY_DIR_24 of 1) is moved to the
                // destination's ship cell along with gchr 0 and 1.
                if (app.scr_flg[KEY_SENSOR_INIT] != 0 || app.scr_flg[KEY_DIR_24] == 1) {
                    app.scr_flg[KEY_DIR_26] = 3;
                    app.scr_flg[KEY_SENSOR_INIT] = 1;
                    app.scr_hensu[222] = app.gchr_x[1] = app.gchr_x[0] = (short)(ship_jump_pos_tbl[dest][0] * KEY_DIR_27);
                    app.scr_hensu[223] = app.gchr_y[1] = app.gchr_y[0] = (short)(ship_jump_pos_tbl[dest][1] * KEY_DIR_27);
                }
                // An airship in use (flag 58 or flag KEY_DIR_24 of 2) is moved likewise, with its
                // height offsets zeroed.
                if (app.scr_flg[58] != 0 || app.scr_flg[KEY_DIR_24] == 2) {
                    app.air_ship_addy = 0;
                    app.air_ship_ofy = 0;
                    app.scr_flg[KEY_DIR_27] = 3;
                    app.scr_flg[58] = 1;
                    app.scr_hensu[93] = app.gchr_x[2] = app.gchr_x[0] = (short)(air_ship_jump_pos_tbl[dest][0] * KEY_DIR_27);
                    app.scr_hensu[94] = app.gchr_y[2] = app.gchr_y[0] = (short)(air_ship_jump_pos_tbl[dest][1] * KEY_DIR_27);
                }
                // Flags KEY_DIR_24 and 65 are cleared after the vehicles have been moved.
                app.scr_flg[KEY_DIR_24] = 0;
                app.scr_flg[65] = 0;
            } else {
                efe_draw(app);
            }
        }
    }

    /// <summary>
    /// Records screen. Eleven labels with their totals; _KEY_DIR_SOFT1 returns to phase KEY_DIR_6
    /// with label KEY_DIR_10, the values the option screen sets on entry.
    /// </summary>
    private void paint_history(GameLib app) {
        // Labels start at x 68 and numbers are drawn at x 553 within the centered 640-pixel band.
        int rowX = (game_disp_width - 640) / 2 + 68;
        int numX = (game_disp_width - 640) / 2 + 553;
        _drawImageNum(app, KEY_DIR_23, -((852 - game_disp_width) / 2), 0);
        window_draw(app, (game_disp_width - 640) / 2 + 159, 0, 322, KEY_DIR_SC_UP, 128);
        __setColor(app, 16777215);
        setHutiColor(app, 0);
        if (japan) {
            drawString_sub(app, "履\u3000歴", (game_disp_width - 640) / 2 + 171, 10, 4);
        } else {
            drawString_sub(app, "History", (game_disp_width - 640) / 2 + 171, 10, 4);
        }
        draw_now_time(app, (game_disp_width - 640) / 2 + 313, 14);
        __setColor(app, 16777215);
        if (japan) {
            _drawString("今までの歩数", rowX, 68);
            _drawString("倒してきた敵の数", rowX, 104);
            _drawString("魔法スキルの使用回数", rowX, 140);
            _drawString("物理スキルの使用回数", rowX, 176);
            _drawString("今までに与えた最大ダメージ値", rowX, 212);
            _drawString("今までに受けた最大ダメージ値", rowX, 248);
            _drawString("最大継続HIT数", rowX, 284);
            _drawString("最大オーバーキル回数", rowX, 320);
            _drawString("今までに消費した合計金額", rowX, 356);
            _drawString("今までに消費した闘技場コイン枚数", rowX, 392);
            _drawString("回収した宝箱数", rowX, 428);
        } else {
            _drawString("Total steps: ", rowX, 68);
            _drawString("Total enemies defeated: ", rowX, 104);
            _drawString("Times magic skills used: ", rowX, 140);
            _drawString("Times weapon skills used: ", rowX, 176);
            _drawString("Maximum damage dealt: ", rowX, 212);
            _drawString("Maximum damage received: ", rowX, 248);
            _drawString("Maximum continuous hits: ", rowX, 284);
            _drawString("Maximum overkill hits: ", rowX, 320);
            _drawString("Total gold used: ", rowX, 356);
            _drawString("Total coins used: ", rowX, 392);
            _drawString("Total opened treasure chests: ", rowX, 428);
        }
        // Most totals are 32-bit values read through sint_get from two shorts. The hit and
        // overkill counts and the chest count are single shorts.
        draw_kazu(app, sint_get(app, app.scr_hensu, 648), 1, numX, 72);
        draw_kazu(app, sint_get(app, app.scr_hensu, 650), 1, numX, 108);
        draw_kazu(app, sint_get(app, app.scr_hensu, 652), 1, numX, 144);
        draw_kazu(app, sint_get(app, app.scr_hensu, 546), 1, numX, 180);
        draw_kazu(app, sint_get(app, app.scr_hensu, 654), 1, numX, 216);
        draw_kazu(app, sint_get(app, app.scr_hensu, 507), 1, numX, 252);
        draw_kazu(app, app.scr_hensu[688], 1, numX, 288);
        draw_kazu(app, app.scr_hensu[506], 1, numX, 324);
        draw_kazu(app, sint_get(app, app.scr_hensu, 503), 1, numX, 360);
        draw_kazu(app, sint_get(app, app.scr_hensu, 430), 1, numX, 396);
        draw_kazu(app, app.scr_hensu[656], 1, numX, 432);
        cock_waku_draw(app, 0);
        if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L) {
            snd_req_sub(app, KEY_DIR_4, 1);
            app.gamPha = KEY_DIR_6;
            app.sftKeyChg2 = KEY_DIR_10;
        }
    }

    /// <summary>
    /// Guide setup. The list is rebuilt, names fetched for visible rows, and the first monster
    /// loaded when row 0 is visible. Weapon patterns go into slot KEY_DIR_18, and the image delay
    /// starts at 3.
    /// </summary>
    private void paint_zukan_init(GameLib app) {
        app.itemIdx = 0;
        app.itemIdxSta = 0;
        app.have_item_list_max = 0;
        image_delete(app, KEY_DIR_5);
        image_delete(app, KEY_DIR_6);
        paint_zukan_list_make(app);
        for (int i = 0; i < app.have_item_list_max; i++) {
            if (app.have_item_list[i] > -1) {
                app.zukan_mon_name_tbl[i] = btl_mon_name_get(app, app.have_item_list[i], 1);
                if (i == 0) {
                    mosnter_set(app, 0, 1);
                    chizu_mon_img_get(app, app.monster_dat_tbl[0][0], 0);
                }
            }
        }
        image_ptn_set_name(app, "set", KEY_DIR_18, mon_buki_ptn, 511, KEY_DIR_13, 128);
        app.sftKeyChg = 3;
        app.sftKeyChg2 = KEY_DIR_SC_DN;
        app.img_lod_cnt = 3;
        // scr_hensu[918], raised by a new sighting in battle, is cleared on opening the guide.
        app.scr_hensu[918] = 0;
        app.gamPha = KEY_DIR_3;
        app.ebuki_chg_flg = false;
        drag_button_init(0, 1, 276, 72, app.have_item_list_max, 4, 1, null);
    }

    /// <summary>
    /// Guide screen. Image (after a short load delay), number, details if known, placeholders
    /// otherwise, and the scroll list. It handles back, jump to the world map and jump to the next
    /// heading.
    /// </summary>
    private void paint_zukan_proc(GameLib app) {
        int i;
        int listCount;
        string msg;
        int leftX = (game_disp_width - 640) / 2 + 14;
        int rightX = (game_disp_width - 640) / 2 + 190;
        snd_on_off_chk(app);
        _drawImageNum(app, KEY_DIR_23, -((852 - game_disp_width) / 2), 0);
        window_draw(app, (game_disp_width - 640) / 2 + 159, 0, 322, KEY_DIR_SC_UP, 128);
        gradation(app, 4, 342, game_disp_width - 8, 134, 4950347, 1915420);
        window_draw(app, 0, 338, game_disp_width, 142, 8);
        __setColor(app, 16777215);
        setHutiColor(app, 0);
        if (japan) {
            drawString_sub(app, "図\u3000鑑", (game_disp_width - 640) / 2 + 171, 10, 4);
        } else {
            drawString_sub(app, "Enemy Guide", (game_disp_width - 640) / 2 + 171, 10, 4);
        }
        draw_now_time(app, (game_disp_width - 640) / 2 + 313, 14);
        __setColor(app, 16777215);
        if (app.have_item_list[app.itemIdx] > -1) {
            // The monster image is drawn only once img_lod_cnt is 0. Until then a loading box
            // fills its place.
            if (app.img_lod_cnt == 0) {
                int offsetY = 0;
                int offsetX = 0;
                if (app.monster_dat_tbl[0][1] == 6) {
                    offsetY = KEY_DIR_9;
                }
                // The image is centered horizontally in the left area using half the pattern width
                // at all_ptn[1438]; size-6 monsters are raised by KEY_DIR_9.
                int imgX = ((game_disp_width - 640) / 2 + 314) / 2 - (app.all_ptn[1438] >> 1);
                int imgY = 194 - (app.all_ptn[1439] >> 1) - offsetY;
                emy_wep_set(app, -1, app.have_item_list[app.itemIdx], imgX, imgY, 0, 0, 0);
                // The body pattern is drawn between two emy_wep_set passes (0 and 1) except for
                // entries KEY_DIR_4 to KEY_DIR_7.
                if (app.have_item_list[app.itemIdx] < KEY_DIR_4 || app.have_item_list[app.itemIdx] > KEY_DIR_7) {
                    int flip = 0;
                    int scale = 100;
                    if ((app.monster_dat_tbl[0][KEY_DIR_6] & 16384) != 0) {
                        flip = 1;
                    }
                    draw_ptn_img_scale(app, 359, imgX - offsetX, imgY, KEY_DIR_5, scale, flip);
                }
                emy_wep_set(app, -1, app.have_item_list[app.itemIdx], imgX, imgY, 1, 0, 0);
                i3d_flush(app);
            } else {
                window_draw(app, (game_disp_width - 640) / 2 + KEY_DIR_MOVE + KEY_DIR_25, 174, 180, KEY_DIR_27, 128);
                __setColor(app, 16777215);
                if (japan) {
                    drawStringCenter("Now Loading...", (game_disp_width - 640) / 2 + 145, 182);
                } else {
                    drawStringCenter("Now loading...", (game_disp_width - 640) / 2 + 145, 182);
                }
            }
        }
        // Rows of -1 still show their number. Rows below -1 show neither image nor text here.
        if (app.have_item_list[app.itemIdx] >= -1) {
            if (japan) {
                msg = string.Format("No.{0}", zukan_no_get(app, app.itemIdx));
            } else {
                msg = string.Format("No. {0}", zukan_no_get(app, app.itemIdx));
            }
            _drawString(msg, leftX, 351);
        }
        // Details need the row's bit in the 888 series. Otherwise the placeholder text below is
        // drawn.
        if (app.have_item_list[app.itemIdx] > -1 && sint_bit_get(app, app.scr_hensu, 888, KEY_DIR_2, app.have_item_list[app.itemIdx] + 1) != 0) {
            // HP uses the battle base scaling (×100 below KEY_DIR_17, ×10 with flag bit 1) and the
            // difficulty HP rate, but not the variant rates. Base 25 at difficulty 3 gives 2500 ×
            // 200 / 100 = 5000.
            int hp = app.monster_dat_tbl[0][5];
            if (app.have_item_list[app.itemIdx] < KEY_DIR_17) {
                hp *= 100;
            }
            if ((app.monster_dat_tbl[0][KEY_DIR_6] & 1) != 0) {
                hp *= 10;
            }
            int[] hpDiff = new int[]{75, 100, 150, 200};
            hp = hp * hpDiff[app.scr_hensu[665]] / 100;
            if (japan) {
                msg = string.Format("属性:{0}", zoku_name_tbl[app.monster_dat_tbl[0][KEY_DIR_MOVE]]);
            } else {
                msg = string.Format("Type: {0}", e_zoku_name_tbl[app.monster_dat_tbl[0][KEY_DIR_MOVE]]);
            }
            _drawString(msg, leftX + 72, 351);
            if (japan) {
                msg = string.Format("：{0}", hp);
            } else {
                msg = string.Format(": {0}", hp);
            }
            _drawString("HP", leftX, 383);
            _drawString(msg, leftX + 58, 383);
            int exp;
            int gold = 0;
            // Flag 2048 multiplies EXP and gold by 10, and difficulty 2 or 3 multiplies them by
            // 1.5 or 2. 40 EXP at difficulty 2 gives 60.
            if ((app.monster_dat_tbl[0][KEY_DIR_6] & 2048) != 0) {
                exp = app.monster_dat_tbl[0][KEY_DIR_0] * 100 / 100 * 10;
                gold += app.monster_dat_tbl[0][14] * 100 / 100 * 10;
            } else {
                exp = app.monster_dat_tbl[0][KEY_DIR_0] * 100 / 100;
                gold += app.monster_dat_tbl[0][14] * 100 / 100;
            }
            if (app.scr_hensu[665] == 2) {
                exp = exp * 150 / 100;
                gold = gold * 150 / 100;
            } else if (app.scr_hensu[665] == 3) {
                exp += exp;
                gold += gold;
            }
            if (japan) {
                msg = string.Format("：{0}", exp);
                _drawString("EXP", leftX, 415);
            } else {
                msg = string.Format(": {0}", exp);
                _drawString("Exp", leftX, 415);
            }
            _drawString(msg, leftX + 58, 415);
            if (japan) {
                msg = string.Format("：{0}", gold);
                _drawString("GOLD", leftX, 447);
            } else {
                msg = string.Format(": {0}", gold);
                _drawString("Gold", leftX, 447);
            }
            _drawString(msg, leftX + 58, 447);
            // -1 in a location, item or rare item column shows none or unknown in place of a table
            // lookup.
            if (app.monster_dat_tbl[0][4] == -1) {
                if (japan) {
                    _drawString("主な出現場所", rightX, 415);
                    _drawString("：不明", rightX + 130, 415);
                } else {
                    _drawString(" Location", rightX, 447);
                    _drawString(": Unknown", rightX + KEY_ALL_WORK_IDX, 447);
                }
            } else if (japan) {
                _drawString("主な出現場所", rightX, 415);
                _drawString("：" + seisoku_point_name[app.monster_dat_tbl[0][4]], rightX + 130, 415);
            } else {
                _drawString(" Location", rightX, 447);
                _drawString(": " + e_seisoku_point_name[app.monster_dat_tbl[0][4]], rightX + KEY_ALL_WORK_IDX, 447);
            }
            if (app.monster_dat_tbl[0][KEY_DIR_2] == -1) {
                if (japan) {
                    _drawString("アイテム", rightX, 351);
                    _drawString("：なし", rightX + 130, 351);
                } else {
                    _drawString(" Items", rightX, 383);
                    _drawString(": None", rightX + KEY_ALL_WORK_IDX, 383);
                }
            } else if (japan) {
                msg = string.Format("：{0}", item_nam_tbl[app.monster_dat_tbl[0][KEY_DIR_2]]);
                _drawString("アイテム", rightX, 351);
                _drawString(msg, rightX + 130, 351);
            } else {
                msg = string.Format(": {0}", e_item_nam_tbl[app.monster_dat_tbl[0][KEY_DIR_2]]);
                _drawString(" Items", rightX, 383);
                _drawString(msg, rightX + KEY_ALL_WORK_IDX, 383);
            }
            if (app.monster_dat_tbl[0][KEY_DIR_3] == -1) {
                if (japan) {
                    _drawString("レアアイテム", rightX, 383);
                    _drawString("：なし", rightX + 130, 383);
                } else {
                    _drawString(" Rare Items", rightX, 415);
                    _drawString(": None", rightX + KEY_ALL_WORK_IDX, 415);
                }
            } else if (japan) {
                msg = string.Format("：{0}", item_nam_tbl[app.monster_dat_tbl[0][KEY_DIR_3]]);
                _drawString("レアアイテム", rightX, 383);
                _drawString(msg, rightX + 130, 383);
            } else {
                msg = string.Format(": {0}", e_item_nam_tbl[app.monster_dat_tbl[0][KEY_DIR_3]]);
                _drawString(" Rare Items", rightX, 415);
                _drawString(msg, rightX + KEY_ALL_WORK_IDX, 415);
            }
            // The location key area is requested only on rows with details, with the pad flag
            // cleared around the call.
            sbyte keepNonFlg = app.sys_key_req_non_flg;
            app.sys_key_req_non_flg = 0;
            window_draw(app, (game_disp_width - 640) / 2 + 555 - KEY_DIR_17, 374, 80, 74, 2097152);
            __setColor(app, 16777215);
            if (japan) {
                _drawString("出現", (game_disp_width - 640) / 2 + 562 - KEY_DIR_17, 386);
                _drawString("場所", (game_disp_width - 640) / 2 + 562 - KEY_DIR_17 + KEY_DIR_5, 418);
            } else {
                _drawString("Location", (game_disp_width - 640) / 2 + 562 - KEY_DIR_17 - 2, 398);
            }
            sys_key_req(KEY_DIR_14, (game_disp_width - 640) / 2 + 555 - KEY_DIR_17, 374, 80, 74, 1, 2);
            app.sys_key_req_non_flg = keepNonFlg;
        } else if (app.have_item_list[app.itemIdx] >= -1) {
            if (japan) {
                _drawString("属性", leftX + 72, 351);
                _drawString("：--", leftX + 72 + 58, 351);
                _drawString("HP", leftX, 383);
                _drawString("：-------", leftX + 58, 383);
                _drawString("EXP", leftX, 415);
                _drawString("：-----", leftX + 58, 415);
                _drawString("GOLD", leftX, 447);
                _drawString("：-----", leftX + 58, 447);
                _drawString("アイテム", rightX, 351);
                _drawString("：？？？？？？？？？", rightX + 130, 351);
                _drawString("レアアイテム", rightX, 383);
                _drawString("：？？？？？？？？？", rightX + 130, 383);
                _drawString("主な出現場所", rightX, 415);
                _drawString("：？？？？？？？？？", rightX + 130, 415);
            } else {
                _drawString("Type", leftX + 72, 351);
                _drawString(": --", leftX + 72 + 58, 351);
                _drawString("HP", leftX, 383);
                _drawString(": -----", leftX + 58, 383);
                _drawString("Exp", leftX, 415);
                _drawString(": -----", leftX + 58, 415);
                _drawString("Gold", leftX, 447);
                _drawString(": -----", leftX + 58, 447);
                _drawString(" Items", rightX, 383);
                _drawString(": ???", rightX + KEY_ALL_WORK_IDX, 383);
                _drawString(" Rare Items", rightX, 415);
                _drawString(": ???", rightX + KEY_ALL_WORK_IDX, 415);
                _drawString(" Location", rightX, 447);
                _drawString(": ???", rightX + KEY_ALL_WORK_IDX, 447);
            }
        }
        // The list shows four rows of 72 pixels, and the scroll bar uses the full table length
        // rather than the visible count.
        drag_area_set(0, (game_disp_width - 640) / 2 + 314, 4, 276, 388, key_area_tbl3, 0, KEY_DIR_ANA_ALL);
        item_list_draw(app, (game_disp_width - 640) / 2 + 314, KEY_SENSOR_INIT, 276, 67, 0, 72, app.have_item_list, app.zukan_mon_name_tbl, ref app.itemIdxSta, 4, app.have_item_list_max, 1, app.itemIdx, -1, 5, -1);
        if (japan) {
            listCount = mon_zukan_narabi_tbl.Length - 1;
        } else {
            listCount = e_mon_zukan_narabi_tbl.Length - 1;
        }
        draw_item_bar_sub(app, (game_disp_width - 640) / 2 + 2 + 612, 103, app.itemIdxSta, 4, listCount, 1, 178);
        cock_waku_draw(app, 0);
        // Leaving restores the previous screen and reloads the battle character sets into slots
        // KEY_DIR_5/KEY_DIR_6. The 903 bit of every listed visible monster is cleared.
        if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L) {
            snd_req_sub(app, KEY_DIR_4, 1);
            app.selNum = app.bk_selNum;
            app.selVec = app.bk_selVec;
            app.selMax = app.bk_selMax;
            app.selXlen = app.bk_selXlen;
            app.selLoopMode = app.bk_selLoopMode;
            app.gamPha = app.bk_gamPha;
            bgm_req(app, app.bk_bgm);
            sel_ctrl_sub_init(app, 2, app.selSys, 6, 3, 1);
            app.not_flip_cnt = 1;
            app.sftKeyChg2 = 9;
            image_delete(app, KEY_DIR_5);
            image_delete(app, KEY_DIR_6);
            image_delete(app, KEY_DIR_18);
            image_ptn_set_name(app, "set", KEY_DIR_5, bt_cha_ptn, 452, KEY_DIR_9, 128);
            image_ptn_set_name(app, "set", KEY_DIR_6, bt_cha2_ptn, 478, KEY_DIR_10, 128);
            for (i = 0; i < app.have_item_list_max; i++) {
                if (app.have_item_list[i] > -1 && sint_bit_get(app, app.scr_hensu, 903, KEY_DIR_2, app.have_item_list[i] + 1) != 0) {
                    sint_bit_set(app, app.scr_hensu, 903, KEY_DIR_2, app.have_item_list[i] + 1, 0);
                }
            }
        } else if ((app.joyTrg & _KEY_DIR_14) != 0L) {
            // _KEY_DIR_14 opens the world map at this monster's locations, only for rows with
            // details. zukan_jump_flg and the saved cursor let the world map return here.
            if (app.have_item_list[app.itemIdx] > -1 && sint_bit_get(app, app.scr_hensu, 888, KEY_DIR_2, app.have_item_list[app.itemIdx] + 1) != 0) {
                snd_req_sub(app, KEY_DIR_4, 1);
                app.sftKeyChg2 = 0;
                app.gamPha = KEY_DIR_27;
                app.zukan_jump_flg = 1;
                app.circle_size = 0;
                app.itemIdxKeep = app.itemIdx;
                app.itemIdxStaKeep = app.itemIdxSta;
            }
        } else if ((app.joyTrg & 512L) != 0L) {
            // Bit 512 jumps to the first heading after the cursor, wrapping to the first heading.
            // The top row is then clamped so four rows stay visible: a list of 50 with heading 48
            // gives top row 46.
            snd_req_sub(app, KEY_DIR_4, 1);
            int[] heads = japan ? mon_zukan_atama_tbl : e_mon_zukan_atama_tbl;
            listCount = heads.Length - 1;
            int head;
            for (head = 0; head < listCount; head++) {
                if (app.itemIdx < heads[head]) {
                    break;
                }
            }
            if (head == listCount) {
                head = 0;
            }
            app.itemIdx = heads[head];
            app.itemIdxSta = app.itemIdx;
            if (app.itemIdxSta + 4 >= app.have_item_list_max) {
                app.itemIdxSta = app.have_item_list_max - 4;
            }
            drag_button_idx_chk(0, app.itemIdxSta);
            app.not_flip_cnt = 1;
        } else {
            int prevIdx = app.itemIdx;
            app.itemIdx = item_list_ctrl(app, app.itemIdx, app.itemIdxSta, 1, 4);
            // Cursor keys and the scroll bar are used only when the list itself did not move the
            // cursor and no drag is active.
            if (prevIdx == app.itemIdx && drag_button_stat_chk(0) == 0) {
                item_csr_ctrl(app, 4, app.have_item_list_max, 0);
                drag_button_idx_chk(0, app.itemIdxSta);
                sbar_key_chk(app);
            }
            // Moving onto a visible row loads its data and waits 5 frames before loading the
            // image.
            if (prevIdx != app.itemIdx && app.have_item_list[app.itemIdx] > -1) {
                mosnter_set(app, app.have_item_list[app.itemIdx], 1);
                app.img_lod_cnt = 5;
            }
            if (app.img_lod_cnt != 0) {
                app.img_lod_cnt--;
                if (app.img_lod_cnt == 0) {
                    chizu_mon_img_get(app, app.monster_dat_tbl[0][0], 0);
                    if (app.have_item_list[app.itemIdx] > -1) {
                        emy_wep_no_set(app, 0, app.have_item_list[app.itemIdx]);
                    }
                    // For flag SYS_KEY_BUTTON_ON monsters, the pattern width at 1438 is divided by
                    // 3. Entries 130 and up also set 1436 to twice the new width.
                    if ((app.monster_dat_tbl[0][KEY_DIR_6] & SYS_KEY_BUTTON_ON) != 0) {
                        app.all_ptn[1438] = (short)(app.all_ptn[1438] / 3);
                        if (app.have_item_list[app.itemIdx] >= 130) {
                            app.all_ptn[1436] = (short)(app.all_ptn[1438] << 1);
                        }
                    }
                    // Entries KEY_DIR_4 to KEY_DIR_7 use the second weapon pattern set.
                    // ebuki_chg_flg records the swap so the first set is loaded back on the next
                    // other entry.
                    if (app.have_item_list[app.itemIdx] >= KEY_DIR_4 && app.have_item_list[app.itemIdx] <= KEY_DIR_7) {
                        image_delete(app, KEY_DIR_18);
                        image_ptn_set_name(app, "set", KEY_DIR_18, mon_buki2_ptn, 530, KEY_DIR_14, 128);
                        app.ebuki_chg_flg = true;
                    } else if (app.ebuki_chg_flg) {
                        image_delete(app, KEY_DIR_18);
                        image_ptn_set_name(app, "set", KEY_DIR_18, mon_buki_ptn, 511, KEY_DIR_13, 128);
                        app.ebuki_chg_flg = false;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Help entry. Phase KEY_DIR_5, scroll reset, and help images loaded into slot KEY_DIR_28,
    /// which the proc deletes when the phase is left.
    /// </summary>
    private void paint_help_init(GameLib app) {
        app.gamPha = KEY_DIR_5;
        app.sftKeyChg = 3;
        app.help_idx_sta = 0;
        app.help_idx_sta_add = 0;
        app.selGrp = 1;
        app.sftKeyChg2 = KEY_DIR_18;
        image_ptn_setE(app, "set", KEY_DIR_28, help_00_ptn, 632, KEY_DIR_0, 128);
    }

    /// <summary>
    /// A page is open when its condition index is negative, when the referenced variable has
    /// reached the threshold, or when scr_hensu[667] is nonzero, which opens every page.
    /// </summary>
    private bool help_page_unlocked(GameLib app, int page) {
        return help_draw_jyouken[page][0] < 0 || app.scr_hensu[help_draw_jyouken[page][0]] >= help_draw_jyouken[page][1] || app.scr_hensu[667] != 0;
    }

    /// <summary>
    /// Label KEY_DIR_18 stays only on open pages with 10 or more lines. From the title, pages from
    /// 7 up are judged as page 9.
    /// </summary>
    private void paint_help_page_changed(GameLib app) {
        app.sftKeyChg2 = KEY_DIR_18;
        int page = app.help_sub_idx;
        if (app.title_jump != 0 && app.help_sub_idx >= 7) {
            page = 9;
        }
        if (help_str_cnt[page] < 10 || !help_page_unlocked(app, page)) {
            app.sftKeyChg2 = 0;
        }
    }

    /// <summary>
    /// Help viewer. Page text scrolls by pixels in a 320-pixel clip, with inline markup for icons,
    /// colors and centering. Pages change with two keys and wrap around; back restores the previous
    /// screen.
    /// </summary>
    private void paint_help_proc(GameLib app) {
        int i;
        int pos;
        int len;
        int skipBack = 0;
        snd_on_off_chk(app);
        _drawImageNum(app, KEY_DIR_23, -((852 - game_disp_width) / 2), 0);
        // The right button is placed at twice the band margin + KEY_DIR_15 + 480 from the left.
        int rightBtnX = (game_disp_width - 640) / 2 * 2 + KEY_DIR_15 + 480;
        gradation(app, KEY_DIR_19, 439, 99, KEY_DIR_24, 4950347, 1915420);
        gradation(app, rightBtnX + 4, 439, 99, KEY_DIR_24, 4950347, 1915420);
        window_draw(app, (game_disp_width - 640) / 2 + 159, 0, 322, KEY_DIR_SC_UP, 128);
        window_draw(app, (game_disp_width - 640) / 2 + 159, 435, 322, KEY_DIR_SC_UP, 128);
        window_draw(app, KEY_DIR_15, 435, 107, KEY_DIR_SC_UP, 8);
        window_draw(app, rightBtnX, 435, 107, KEY_DIR_SC_UP, 8);
        __setColor(app, 16777215);
        setHutiColor(app, 0);
        if (japan) {
            drawString_sub(app, "ヘルプ", (game_disp_width - 640) / 2 + 171, 10, 4);
            drawString_sub(app, "前項", 81, 445, 5);
            drawString_sub(app, "次項", rightBtnX + KEY_DIR_ANA_ALL4, 445, 5);
        } else {
            drawString_sub(app, "Help", (game_disp_width - 640) / 2 + 171, 10, 4);
            drawString_sub(app, "Previous", 81, 445, 5);
            drawString_sub(app, "Next", rightBtnX + KEY_DIR_ANA_ALL4, 445, 5);
        }
        if (app.title_jump == 0) {
            draw_now_time(app, (game_disp_width - 640) / 2 + 313, 14);
        }
        if (help_str_cnt[app.help_sub_idx] >= 10) {
            drag_area_set(0, (game_disp_width - 640) / 2 + KEY_DIR_14, KEY_DIR_SC_UP, 587, 392, null, 0, 0);
        }
        int textX = (game_disp_width - 640) / 2 + 68;
        int textY = 72;
        int topLine = 0;
        int[] colors = new int[]{16766976, 16762980, 6154921, 4975871};
        int totalLines = 0;
        if (!japan) {
            setFont(0, KEY_DIR_4);
        }
        // From the title, pages 7 and up show page 9. The index is swapped for drawing and put
        // back before paging is handled.
        sbyte keepSubIdx = app.help_sub_idx;
        if (app.title_jump != 0 && app.help_sub_idx >= 7) {
            app.help_sub_idx = 9;
        }
        bool unlocked = help_page_unlocked(app, app.help_sub_idx);
        if (unlocked) {
            if (japan) {
                totalLines += help_str_cnt[app.help_sub_idx];
            } else {
                totalLines += e_help_str_cnt[app.help_sub_idx];
            }
            // The scroll position is help_idx_sta plus the drag offset in pixels. Its quotient by
            // the line height gives the first line and the remainder a partial shift.
            topLine = (app.help_idx_sta + app.help_idx_sta_add) / KEY_DIR_19;
            int pixelOfs = (app.help_idx_sta + app.help_idx_sta_add) % KEY_DIR_19;
            setClipPush();
            setClip((game_disp_width - 640) / 2 + KEY_DIR_14, textY, 587, 320);
            clip_enable_flg = true;
            int lineCount = 10;
            // A partial shift draws one extra line and moves all lines up by the remainder, so
            // both edges stay covered inside the clip.
            if (pixelOfs != 0) {
                lineCount++;
                textY -= pixelOfs;
            }
            for (i = 0; i < lineCount; i++) {
                if (i >= totalLines) {
                    break;
                }
                string line = japan ? help[app.help_sub_idx][i + topLine] : e_help[app.help_sub_idx][i + topLine];
                pos = 0;
                len = line.Length;
                if (len > 0) {
                    __setColor(app, 16777215);
                    char ch = line[pos];
                    // Markup: each leading #NN draws icon NN from the region's table, three
                    // characters each. An @D then picks one of four colors, and a * centers the
                    // rest. "#03@2*Go" draws icon 3, then "Go" centered in color 2.
                    while (ch == '#') {
                        int ptn = int.Parse(line.Substring(pos + 1, 2));
                        if (japan) {
                            if (help_ptn_tbl[ptn][0] >= 0) {
                                draw_ptn(app, help_ptn_tbl[ptn][0], (game_disp_width - 640) / 2 + 60 + help_ptn_tbl[ptn][1], textY + help_ptn_tbl[ptn][2]);
                            }
                        } else {
                            if (e_help_ptn_tbl[ptn][0] >= 0) {
                                draw_ptn(app, e_help_ptn_tbl[ptn][0], (game_disp_width - 640) / 2 + 60 + e_help_ptn_tbl[ptn][1], textY + e_help_ptn_tbl[ptn][2]);
                            }
                        }
                        pos += 3;
                        ch = line[pos];
                    }
                    if (ch == '@') {
                        __setColor(app, colors[int.Parse(line.Substring(pos + 1, 1))]);
                        pos += 2;
                    }
                    ch = line[pos];
                    if (ch == '*') {
                        drawStringCenter(get_tut_pname_chg(app, line.Substring(pos + 1)), game_disp_width / 2, textY);
                    } else {
                        _drawString(get_tut_pname_chg(app, line.Substring(pos)), textX, textY);
                    }
                }
                textY += KEY_DIR_19;
            }
            // The clip is popped and clip_enable_flg cleared, so later drawing is not cut to the
            // text area.
            setClipPop();
            clip_enable_flg = false;
        } else if (japan) {
            drawStringCenter("閲覧条件を満たしていません｡", game_disp_width / 2, 216);
            drawStringCenter("物語を進めると開放されます｡", game_disp_width / 2, 248);
        } else {
            drawStringCenter("Conditions to view this have not been met.", game_disp_width / 2, 216);
            drawStringCenter("It will become available later on in the game.", game_disp_width / 2, 248);
        }
        if (unlocked) {
            draw_item_bar_sub(app, (game_disp_width - 640) / 2 + 2 + 612, 137, topLine, 10, totalLines, 1, 220);
        } else {
            draw_item_bar_sub(app, (game_disp_width - 640) / 2 + 2 + 612, 137, 0, 1, 1, 1, 220);
        }
        __setColor(app, 16777215);
        setHutiColor(app, 0);
        if (unlocked) {
            if (japan) {
                drawString_sub(app, help_head[app.help_sub_idx], game_disp_width / 2, 445, 5);
            } else {
                drawString_sub(app, e_help_head[app.help_sub_idx], game_disp_width / 2, 445, 5);
            }
        } else {
            string msg;
            if (japan) {
                // Locked pages are numbered from 7: page 8 shows number 2.
                msg = string.Format("未開放内容{0}", app.help_sub_idx - 7 + 1);
            } else {
                msg = string.Format("Locked {0}", app.help_sub_idx - 7 + 1);
            }
            drawString_sub(app, msg, game_disp_width / 2, 445, 5);
        }
        sys_key_req(KEY_DIR_14, KEY_DIR_15, 435, 107, KEY_DIR_SC_UP, 1, 2);
        sys_key_req(KEY_DIR_15, rightBtnX, 435, 107, KEY_DIR_SC_UP, 1, 2);
        // Scrolling applies only to open pages with 10 or more lines.
        if (unlocked && help_str_cnt[app.help_sub_idx] >= 10) {
            int dragX;
            int dragY;
            int dragZ;
            int dragStat = drag_ctrl(0, out dragX, out dragY, out dragZ, false);
            // Drag moves are inverted. During a drag (state 1) hitting an end clamps and restarts
            // the drag; on release (state 0) the offset is committed and clamped to 0 .. lines ×
            // line height - 320.
            if (dragY != 0) {
                dragY *= -1;
                app.help_idx_sta_add = (short)dragY;
                if (dragStat == 0) {
                    app.help_idx_sta += app.help_idx_sta_add;
                    app.help_idx_sta_add = 0;
                    if (app.help_idx_sta < 0) {
                        app.help_idx_sta = 0;
                    } else if (app.help_idx_sta + 320 > totalLines * KEY_DIR_19) {
                        app.help_idx_sta = (short)(totalLines * KEY_DIR_19 - 320);
                    }
                } else if (dragStat == 1) {
                    if (app.help_idx_sta + app.help_idx_sta_add < 0) {
                        app.help_idx_sta = 0;
                        app.help_idx_sta_add = 0;
                        drag_ctrl_start_pos_set(0);
                    } else if (app.help_idx_sta + app.help_idx_sta_add + 320 > totalLines * KEY_DIR_19) {
                        app.help_idx_sta = (short)(totalLines * KEY_DIR_19 - 320);
                        app.help_idx_sta_add = 0;
                        drag_ctrl_start_pos_set(0);
                    }
                }
            } else if ((app.joyCnt & 1L) != 0L) {
                // joyCnt bit 0 scrolls up one line, and at the top jumps to the last full screen.
                snd_req_sub(app, KEY_DIR_3, 1);
                if (app.help_idx_sta > 0) {
                    app.help_idx_sta -= KEY_DIR_19;
                    if (app.help_idx_sta < 0) {
                        app.help_idx_sta = 0;
                    }
                } else {
                    app.help_idx_sta = (short)((totalLines - 10) * KEY_DIR_19);
                    if (app.help_idx_sta < 0) {
                        app.help_idx_sta = 0;
                    }
                }
                app.help_idx_sta_add = 0;
            } else if ((app.joyCnt & 8L) != 0L) {
                snd_req_sub(app, KEY_DIR_3, 1);
                // joyCnt bit 3 scrolls down one line, and at the bottom jumps back to the top.
                if (app.help_idx_sta + 320 == totalLines * KEY_DIR_19) {
                    app.help_idx_sta = 0;
                } else {
                    app.help_idx_sta += KEY_DIR_19;
                    if (app.help_idx_sta + 320 > totalLines * KEY_DIR_19) {
                        app.help_idx_sta = (short)(totalLines * KEY_DIR_19 - 320);
                    }
                }
                app.help_idx_sta_add = 0;
            }
        }
        // joyCnt bit 512 scrolls down 192 pixels, stopping at the last full screen.
        if ((app.joyCnt & 512L) != 0L && app.help_idx_sta + 320 < totalLines * KEY_DIR_19 && unlocked) {
            snd_req_sub(app, KEY_DIR_4, 1);
            app.help_idx_sta += 192;
            app.help_idx_sta_add = 0;
            if (app.help_idx_sta + 320 > totalLines * KEY_DIR_19) {
                app.help_idx_sta -= (short)(app.help_idx_sta + 320 - totalLines * KEY_DIR_19);
            }
        }
        app.help_sub_idx = keepSubIdx;
        int pageCount = 10;
        // Bits 7 and 27 (mask 134217856) go to the previous page and bits 6 and 28 (268435520) to
        // the next, both wrapping. There are 10 pages, or 8 from the title.
        if ((app.joyTrg & 134217856L) != 0L) {
            app.help_idx_sta = 0;
            app.help_idx_sta_add = 0;
            app.help_idx = 0;
            app.help_sub_idx--;
            snd_req_sub(app, KEY_DIR_3, 1);
            if (app.title_jump != 0) {
                pageCount = 8;
            }
            if (app.help_sub_idx < 0) {
                app.help_sub_idx = (sbyte)(pageCount - 1);
            }
            paint_help_page_changed(app);
        } else if ((app.joyTrg & 268435520L) != 0L) {
            app.help_idx_sta = 0;
            app.help_idx_sta_add = 0;
            app.help_idx = 0;
            app.help_sub_idx++;
            snd_req_sub(app, KEY_DIR_3, 1);
            if (app.title_jump != 0) {
                pageCount = 8;
            }
            if (app.help_sub_idx >= pageCount) {
                app.help_sub_idx = 0;
            }
            paint_help_page_changed(app);
        }
        if (!japan) {
            setFont(0, KEY_DIR_9);
        }
        cock_waku_draw(app, 0);
        // Leaving restores the previous screen. From the title, mnuFlg bit 16 is cleared; from
        // battle, bit 32, and the battle sub-menu returns to selBtlBk.
        if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L && skipBack == 0) {
            snd_req_sub(app, KEY_DIR_4, 1);
            app.selNum = app.bk_selNum;
            app.selVec = app.bk_selVec;
            app.selMax = app.bk_selMax;
            app.selXlen = app.bk_selXlen;
            app.selLoopMode = app.bk_selLoopMode;
            app.gamPha = app.bk_gamPha;
            bgm_req(app, app.bk_bgm);
            app.not_flip_cnt = 1;
            app.sftKeyChg2 = 9;
            if (app.title_jump != 0) {
                app.mnuFlg &= -17;
                app.sftKeyChg2 = 7;
                app.key_spr_not_draw = 0;
                app.key_pad_not_draw = 0;
                app.not_flip_cnt = 2;
            }
            if (app.btl_jump != 0) {
                app.mnuFlg &= -33;
                app.sftKeyChg = 3;
                app.sftKeyChg2 = 0;
                app.scr_hensu[7] = 0;
                app.joyTrg &= -257L;
            }
            sel_ctrl_sub_init(app, 2, app.selSys, 6, 3, 1);
            if (app.btl_jump != 0) {
                app.btl_jump = 0;
                app.sftKeyChg = 3;
                app.sftKeyChg2 = 0;
                sel_ctrl_sub_init(app, 2, app.selBtlBk, 6, 3, 1);
                app.ply_stat_draw_flg = 1;
                app.sync_time = 78;
                app.ply_stat_draw_flg = 2;
            }
            app.btl_jump = 0;
            app.title_jump = 0;
        }
        // Once the phase has left KEY_DIR_5, the help images in slot KEY_DIR_28 are deleted.
        if (app.gamPha != KEY_DIR_5) {
            image_delete(app, KEY_DIR_28);
        }
    }

    /// <summary>
    /// Option entry. The list length passed to drag_button_init is KEY_DIR_MOVE from the title and
    /// KEY_DIR_0 in game; the same pair is used for cursor and bar limits in the proc.
    /// </summary>
    private void paint_option_init(GameLib app) {
        sel_ctrl_init(app, 0, 0, KEY_DIR_0);
        app.selOptSta = 0;
        app.gamPha = KEY_DIR_6;
        app.sftKeyChg = 3;
        app.sftKeyChg2 = KEY_DIR_10;
        app.genFlg = 0;
        app.genCnt = 0;
        app.selGrp = 1;
        app.itemIdx = 0;
        app.itemIdxSta = 0;
        app.opt_ver_draw_flg = 0;
        if (app.title_jump == 1) {
            app.sftKeyChg2 = 0;
        }
        if (app.title_jump == 1) {
            drag_button_init(0, 1, 497, 76, KEY_DIR_MOVE, 5, 1, null);
        } else {
            drag_button_init(0, 1, 497, 76, KEY_DIR_0, 5, 1, null);
        }
    }

    /// <summary>
    /// Option screen. Selecting a row cycles its saved value and saves it, or opens menu settings,
    /// reset to defaults, or the difficulty lock prompt. Leaving checks for a difficulty change
    /// first.
    /// </summary>
    private void paint_option_proc(GameLib app) {
        int i;
        int skipBack = 0;
        snd_on_off_chk(app);
        _drawImageNum(app, KEY_DIR_23, -((852 - game_disp_width) / 2), 0);
        window_draw(app, (game_disp_width - 640) / 2 + 159, 0, 322, KEY_DIR_SC_UP, 128);
        // sub_menu_flg 0 or 2 shows the option list. Other values hand the screen to
        // menu_setting_ctrl/draw.
        if (app.sub_menu_flg == 0 || app.sub_menu_flg == 2) {
            window_draw(app, 0, 435, game_disp_width, KEY_DIR_SC_UP, 128);
            __setColor(app, 16777215);
            setHutiColor(app, 0);
            if (japan) {
                drawString_sub(app, "オプション", (game_disp_width - 640) / 2 + 171, 10, 4);
            } else {
                drawString_sub(app, "Option", (game_disp_width - 640) / 2 + 171, 10, 4);
            }
            if (app.selSubMnu == 0 && app.genCnt == 0) {
                if (app.selGrp != 0 || app.title_jump != 0) {
                    // While vib_time_cnt is running the list ignores input, and sysTim is stepped
                    // back so curTim keeps its value.
                    if (app.vib_time_cnt == 0) {
                        // A row area (bits 23–28, mask 528482304) picks the row and counts as a
                        // confirm, so one press both selects and changes it.
                        if ((app.joyTrg & 528482304L) != 0L) {
                            app.selOpt = app.selOptSta + item_list_ctrl(app, app.selOpt, app.selOptSta, 0, 5);
                            app.joyTrg |= _KEY_DIR_SELECT;
                        } else {
                            app.itemIdx = app.selOpt;
                            app.itemIdxSta = app.selOptSta;
                            app.selOpt = item_list_ctrl(app, app.selOpt, app.selOptSta, 0, 5);
                            app.selOptSta = app.itemIdxSta;
                        }
                        // Cursor keys in joyCnt mask 9 move the list only while the drag button is
                        // idle.
                        if ((app.joyCnt & 9L) != 0L) {
                            if (drag_button_stat_chk(0) == 0) {
                                if (app.title_jump == 1) {
                                    opt_csr_ctrl(app, 5, KEY_DIR_MOVE);
                                } else {
                                    opt_csr_ctrl(app, 5, KEY_DIR_0);
                                }
                                drag_button_idx_chk(0, app.selOptSta);
                            }
                        } else if (app.genCnt == 0 && (app.joyTrg & _KEY_DIR_SELECT) != 0L) {
                            snd_req_sub(app, KEY_DIR_3, 1);
                            // Row 10 opens menu settings. The reset row, KEY_DIR_MOVE in game or
                            // 11 from the title, opens the confirm box with the cursor on 1.
                            if (app.selOpt == 10) {
                                menu_setting_init(app);
                            } else if (app.title_jump == 0 && app.selOpt == KEY_DIR_MOVE || app.title_jump != 0 && app.selOpt == 11) {
                                app.selSubMnu = 1;
                                app.selAsk = 1;
                                app.sftKeyChg2 = 0;
                                app.joyTrg &= -1025L;
                            } else if (app.selOpt != 11 || app.scr_hensu[366] == 0 && app.btl_jump == 0) {
                                // Row 11 in game is difficulty. It changes only when no battle
                                // lock remains (scr_hensu[366] 0) and not from battle. Choosing
                                // row 0 while sys_save[7] is set first clears that flag and the
                                // stored value.
                                if (app.selOpt == 0 && app.sys_save[7] != 0) {
                                    app.sys_save[7] = 0;
                                    app.sys_save[sys_sav_tbl[app.selOpt]] = 0;
                                    app._soundFlg = 1;
                                }
                                // The value is read from sys_save[sys_sav_tbl[row]]. Row 3 keeps
                                // only its KEY_DIR_2 bits, and its upper bits (mask 240) are
                                // merged back when written.
                                int value = app.sys_save[sys_sav_tbl[app.selOpt]];
                                if (app.selOpt == 3) {
                                    value &= KEY_DIR_2;
                                }
                                // Row 0 steps by 10, other rows by 1, wrapping to 0 at
                                // opt_idx_cnt[row]. Row 0 at 90 with a count of 100 goes to 0.
                                if (app.selOpt == 0) {
                                    value += 10;
                                } else {
                                    value++;
                                }
                                if (value >= opt_idx_cnt[app.selOpt]) {
                                    value = 0;
                                }
                                // Row 0 stops sound, and row 1 writes early and starts a short
                                // vibration.
                                if (app.selOpt < 1) {
                                    snd_stop(app, 0);
                                } else if (app.selOpt == 1) {
                                    app.sys_save[sys_sav_tbl[app.selOpt]] = (sbyte)value;
                                    vib_time_set(app, 3);
                                }
                                if (app.selOpt == 3) {
                                    int upper = app.sys_save[sys_sav_tbl[app.selOpt]] & 240;
                                    app.sys_save[sys_sav_tbl[app.selOpt]] = (sbyte)(value | upper);
                                } else {
                                    app.sys_save[sys_sav_tbl[app.selOpt]] = (sbyte)value;
                                }
                                // Row 8 with the pad on stores the pad value minus 1 in 198. When
                                // that makes 198 zero, key offsets are clamped to x ≥ 0 and y ≤ 0
                                // and saved.
                                if (app.selOpt == 8 && app.sys_save[KEY_DIR_15] > 0) {
                                    app.sys_save[198] = (sbyte)(app.sys_save[KEY_DIR_15] - 1);
                                    if (app.sys_save[198] == 0) {
                                        if (app.key_disp_ofs[0].OffsetX < 0) {
                                            app.key_disp_ofs[0].OffsetX = 0;
                                        }
                                        if (app.key_disp_ofs[0].OffsetY > 0) {
                                            app.key_disp_ofs[0].OffsetY = 0;
                                        }
                                        key_pos_save(app, app.key_disp_ofs[0].OffsetX, app.key_disp_ofs[0].OffsetY);
                                    }
                                    app.sys_key_req_non_flg = 1;
                                } else {
                                    app.sys_key_req_non_flg = 0;
                                }
                                // sys_save is written after every change, and row 0 also reapplies
                                // the volume.
                                data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
                                if (app.selOpt == 0) {
                                    snd_vol_chg(app);
                                }
                            }
                        }
                    } else {
                        app.sysTim--;
                        app.curTim = app.sysTim % 3;
                    }
                }
            } else if (app.genCnt == 1 && (app.joyCnt & 192L) != 0L) {
                // With the difficulty prompt open, joyCnt mask 192 flips genFlg.
                app.genFlg = (sbyte)(app.genFlg + 1 & 1);
                snd_req_sub(app, KEY_DIR_3, 1);
            }
            bgm_req(app, app.bk_bgm);
            drag_area_set(0, (game_disp_width - 640) / 2 + 365 - 275, 4, 497, 480, key_area_tbl4, 0, KEY_DIR_ANA_ALL);
            string[] optNames = japan ? opt_idx_str : e_opt_idx_str;
            if (app.title_jump == 1) {
                item_list_draw(app, (game_disp_width - 640) / 2 + 365, KEY_SENSOR_INIT, 222, 70, 0, 76, app.have_item_list, optNames, ref app.selOptSta, 5, KEY_DIR_MOVE, 1, app.selOpt, -1, 6, -1);
            } else if (app.genCnt == 1) {
                item_list_draw(app, (game_disp_width - 640) / 2 + 365, KEY_SENSOR_INIT, 222, 70, 0, 76, app.have_item_list, optNames, ref app.selOptSta, 5, KEY_DIR_0, 1, -1, app.selOpt, 6, -1);
            } else {
                item_list_draw(app, (game_disp_width - 640) / 2 + 365, KEY_SENSOR_INIT, 222, 70, 0, 76, app.have_item_list, optNames, ref app.selOptSta, 5, KEY_DIR_0, 1, app.selOpt, -1, 6, -1);
            }
            if (app.selGrp != 0 || app.title_jump != 0) {
                __setColor(app, 16777215);
                if (app.title_jump == 0 && app.btl_jump != 0 && app.selOpt == 11) {
                    if (japan) {
                        _drawString("※戦闘中は難易度の変更不可", (game_disp_width - 640) / 2 + 10, 445);
                    } else {
                        _drawString("※The difficulty level cannot be adjusted in battle.", (game_disp_width - 640) / 2 + 10, 445);
                    }
                } else if (app.title_jump == 0 && app.btl_jump == 0 && app.selOpt == 11 && app.scr_hensu[366] != 0) {
                    string msg;
                    if (japan) {
                        msg = string.Format("※難易度の変更可能まで､残り戦闘{0}回", app.scr_hensu[366]);
                    } else {
                        msg = string.Format("※Battles left before difficulty can be changed: {0}", app.scr_hensu[366]);
                    }
                    _drawString(msg, (game_disp_width - 640) / 2 + 10, 445);
                } else if (app.selOpt == 11 && app.title_jump != 0) {
                    if (japan) {
                        _drawString(opt_setumei_tbl[app.selOpt + 1], (game_disp_width - 640) / 2 + 10, 445);
                    } else {
                        _drawString(e_opt_setumei_tbl[app.selOpt + 1], (game_disp_width - 640) / 2 + 10, 445);
                    }
                } else if (japan) {
                    _drawString(opt_setumei_tbl[app.selOpt], (game_disp_width - 640) / 2 + 10, 445);
                } else {
                    _drawString(e_opt_setumei_tbl[app.selOpt], (game_disp_width - 640) / 2 + 10, 445);
                }
            }
            if (app.title_jump == 1) {
                draw_item_bar_sub(app, (game_disp_width - 640) / 2 + 2 + 612, 124, app.selOptSta, 5, KEY_DIR_MOVE, 1, 234);
            } else {
                draw_item_bar_sub(app, (game_disp_width - 640) / 2 + 2 + 612, 124, app.selOptSta, 5, KEY_DIR_0, 1, 234);
            }
            string verSuffix = string.Empty;
            if (crack_flg != 0) {
                verSuffix += "a";
            }
            // The header area switches between the version text and a build stamp, with the pad
            // flag cleared around the request.
            sbyte keepNonFlg = app.sys_key_req_non_flg;
            app.sys_key_req_non_flg = 0;
            sys_key_req(KEY_DIR_16, (game_disp_width - 640) / 2 + 159, 0, 322, KEY_DIR_SC_UP, 1, 2);
            app.sys_key_req_non_flg = keepNonFlg;
            if ((app.joyTrg & _KEY_DIR_16) != 0L) {
                app.opt_ver_draw_flg = (sbyte)(app.opt_ver_draw_flg + 1 & 1);
            }
            __setColor(app, 16777215);
            setHutiColor(app, 0);
            if (app.opt_ver_draw_flg == 0) {
                drawString_sub(app, ver_str + verSuffix, (game_disp_width - 640) / 2 + 415, 10, 5);
            } else {
                drawString_sub(app, "mk:2014/01/29 20:27", (game_disp_width - 640) / 2 + 415 - KEY_DIR_27, 10, 5);
            }
            // Reset confirm. Yes writes default option values, clears stored key offsets 200–243,
            // recenters the keys and saves.
            if (app.selSubMnu == 1) {
                int touched = 0;
                fillRectPoly(0, 0, 0, game_disp_width, game_disp_height, 0, 1);
                window_draw(app, 0, 189, game_disp_width, 103, 128);
                __setColor(app, 16777215);
                if (japan) {
                    drawStringCenter("初期化しますか？", game_disp_width / 2, 201);
                } else {
                    drawStringCenter("Return to default?", game_disp_width / 2, 201);
                }
                yes_no_window(app, (game_disp_width - 640) / 2 + 91, 232, app.selAsk, 0);
                if ((app.joyCnt & 1225L) == 0L && (app.joyTrg & 25165824L) != 0L) {
                    app.selAsk = app.menu_idx_start + get_sc_key_idx(app.joyTrg & 25165824L);
                    touched = 1;
                }
                // Either answer closes the box. Only choice 0 resets.
                if ((app.joyTrg & _KEY_DIR_SELECT) != 0L || touched != 0) {
                    snd_req_sub(app, KEY_DIR_4, 1);
                    app.selSubMnu = 0;
                    if (app.selAsk == 0) {
                        app.sys_save[1] = KEY_DIR_27;
                        app.sys_save[4] = 1;
                        app.sys_save[9] = 1;
                        app.sys_save[10] = 4;
                        app.sys_save[11] = 1;
                        app.sys_save[KEY_DIR_MOVE] = 0;
                        app.sys_save[KEY_DIR_0] = 1;
                        app.sys_save[199] = 70;
                        app.sys_save[KEY_DIR_14] = 0;
                        app.sys_save[KEY_DIR_15] = 0;
                        app.sys_save[198] = 0;
                        app.sys_save[KEY_DIR_16] = 1;
                        for (i = 200; i < 244; i++) {
                            app.sys_save[i] = 0;
                        }
                        key_pos_chg(app, 0, 0);
                        data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
                        app.sys_key_req_non_flg = 0;
                    }
                } else if ((app.joyTrg & 192L) != 0L) {
                    app.selAsk = app.selAsk + 1 & 1;
                    snd_req_sub(app, KEY_DIR_3, 1);
                }
            }
            // Difficulty prompt (genCnt 1). Yes copies the new value into scr_hensu[665], locks
            // changes for KEY_DIR_7 battles and sets genCnt 2, which leaves the screen on the next
            // pass. No reopens the list.
            if (app.genCnt == 1) {
                int touched = 0;
                fillRectPoly(0, 0, 0, game_disp_width, game_disp_height, 0, 1);
                window_draw(app, 0, 157, game_disp_width, 135, 128);
                __setColor(app, 16777215);
                if (japan) {
                    drawStringCenter("難易度を変更すると､20回戦闘するまで", game_disp_width / 2, 169);
                    drawStringCenter("再変更出来ませんが､宜しいですか？", game_disp_width / 2, 201);
                } else {
                    drawStringCenter("The difficulty cannot be changed for the next 20", game_disp_width / 2, 169);
                    drawStringCenter("battles if selected. Is this okay?", game_disp_width / 2, 201);
                }
                yes_no_window(app, (game_disp_width - 640) / 2 + 91, 232, app.genFlg, 0);
                if ((app.joyCnt & 1225L) == 0L && (app.joyTrg & 25165824L) != 0L) {
                    app.genFlg = (sbyte)get_sc_key_idx(app.joyTrg & 25165824L);
                    touched = 1;
                }
                if ((app.joyTrg & _KEY_DIR_SELECT) != 0L || touched == 1) {
                    snd_req_sub(app, KEY_DIR_4, 1);
                    if (app.genFlg == 0) {
                        app.scr_hensu[665] = app.sys_save[KEY_DIR_0];
                        app.scr_hensu[366] = KEY_DIR_7;
                        app.genCnt = 2;
                        app.not_flip_cnt = 2;
                    } else {
                        app.genCnt = 0;
                        app.sftKeyChg2 = KEY_DIR_10;
                    }
                }
            }
            // Leaving starts here on _KEY_DIR_SOFT1 or after a confirmed difficulty change. In
            // game, a changed difficulty value first opens the prompt (genCnt 1, cursor on no) in
            // place of leaving.
            if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L || app.genCnt == 2) {
                if (app.genCnt != 2) {
                    snd_req_sub(app, KEY_DIR_4, 1);
                } else {
                    app.genCnt = 0;
                }
                if (app.title_jump == 0 && app.genCnt == 0 && app.scr_hensu[665] != app.sys_save[KEY_DIR_0]) {
                    app.genCnt = 1;
                    app.genFlg = 1;
                    app.sftKeyChg2 = 0;
                } else if (app.genCnt == 0 && skipBack == 0) {
                    snd_req_sub(app, KEY_DIR_4, 1);
                    // From the reset box, leaving only closes the box.
                    if (app.selSubMnu != 0) {
                        app.selSubMnu = 0;
                        if (app.title_jump == 0) {
                            app.sftKeyChg2 = KEY_DIR_10;
                        }
                    } else {
                        // A full exit restores the previous screen, applies vibration and text
                        // speed, and copies the difficulty into scr_hensu[665]; from the title no
                        // prompt was shown.
                        app.selNum = app.bk_selNum;
                        app.selVec = app.bk_selVec;
                        app.selMax = app.bk_selMax;
                        app.selXlen = app.bk_selXlen;
                        app.selLoopMode = app.bk_selLoopMode;
                        app.gamPha = app.bk_gamPha;
                        bgm_req(app, app.bk_bgm);
                        app.sftKeyChg2 = 9;
                        if (app.title_jump != 0) {
                            app.sftKeyChg2 = 7;
                            app.key_spr_not_draw = 0;
                            app.key_pad_not_draw = 0;
                            app.not_flip_cnt = 2;
                        }
                        if (app.btl_jump != 0) {
                            app.mnuFlg &= -33;
                            app.sftKeyChg = 3;
                            app.sftKeyChg2 = 0;
                            app.scr_hensu[7] = 0;
                            app.joyTrg &= -257L;
                        }
                        sel_ctrl_sub_init(app, 2, app.selSys, 6, 3, 1);
                        vib_time_set(app, 99);
                        txt_spd_chg(app);
                        app.scr_hensu[665] = app.sys_save[KEY_DIR_0];
                        if (app.btl_jump != 0) {
                            app.btl_jump = 0;
                            app.sftKeyChg = 3;
                            app.sftKeyChg2 = 0;
                            sel_ctrl_sub_init(app, 2, app.selBtlBk, 6, 3, 1);
                            app.ply_stat_draw_flg = 1;
                            app.sync_time = 78;
                            app.ply_stat_draw_flg = 2;
                        }
                        app.btl_jump = 0;
                        app.title_jump = 0;
                    }
                } else {
                    app.genCnt = 0;
                    app.sftKeyChg2 = KEY_DIR_10;
                }
            } else if ((app.joyTrg & 512L) != 0L) {
                // Bit 512 opens the records screen through phase 8.
                app.not_flip_cnt = 1;
                app.gamPha = 8;
                snd_req_sub(app, KEY_DIR_4, 1);
            }
        } else {
            menu_setting_ctrl(app);
            menu_setting_draw(app);
        }
        cock_waku_draw(app, 0);
    }

    /// <summary>
    /// Information pages. In selGrp 0 one of two text sets is chosen by scr_flg[202], and selGrp 1
    /// shows a third. Bits 8 and 23 (mask 8388864) move from the first page to the second, then to
    /// phase KEY_DIR_31.
    /// </summary>
    private void paint_debug_info(GameLib app) {
        int i;
        snd_on_off_chk(app);
        window_draw(app, 0, 0, game_disp_width, game_disp_height, 4);
        cock_waku_draw(app, 0);
        __setColor(app, 16777215);
        if (app.selGrp == 0) {
            if (app.scr_flg[202] == 0) {
                for (i = 0; i < 14; i++) {
                    if (japan) {
                        drawStringCenter(deb_setumei_str[i], game_disp_width / 2, KEY_DIR_7 + i * KEY_DIR_19);
                    } else {
                        drawStringCenter(e_deb_setumei_str[i], game_disp_width / 2, KEY_DIR_7 + i * KEY_DIR_19);
                    }
                }
            } else {
                for (i = 0; i < 10; i++) {
                    if (japan) {
                        drawStringCenter(deb_setumei_str2[i], game_disp_width / 2, 84 + i * KEY_DIR_19);
                    } else {
                        drawStringCenter(e_deb_setumei_str2[i], game_disp_width / 2, 84 + i * KEY_DIR_19);
                    }
                }
            }
        } else {
            for (i = 0; i < 11; i++) {
                if (japan) {
                    drawStringCenter(deb_setumei_str3[i], game_disp_width / 2, 86 + i * KEY_DIR_19);
                } else {
                    drawStringCenter(e_deb_setumei_str3[i], game_disp_width / 2, 86 + i * KEY_DIR_19);
                }
            }
        }
        draw_ptn(app, 253, game_disp_width - KEY_DIR_15, game_disp_height - KEY_DIR_17 + app.curTim);
        sys_key_req(KEY_DIR_10, 0, 0, game_disp_width, game_disp_height, 1, 2);
        if ((app.joyTrg & 8388864L) != 0L) {
            snd_req_sub(app, KEY_DIR_4, 1);
            if (app.selGrp == 0) {
                app.selGrp++;
            } else {
                app.gamPha = KEY_DIR_31;
                app.selGrp = 0;
                app.sftKeyChg = 0;
                __setColor(app, 0);
                _fillRect(0, 0, game_disp_width, game_disp_height);
            }
        }
    }
}
