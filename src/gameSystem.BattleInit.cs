public partial class gameSystem
{
    #region Must be same - method

    /// <summary>
    /// Draws the battle command HUD for one frame and registers a touch area with sys_key_req for
    /// each button drawn. It saves sys_key_req_non_flg on entry and puts the saved value back
    /// before returning, clearing it to 0 around some registrations in between. Each sprite call
    /// passes the four all_ptn entries of a pattern (all_ptn[idx*4] to idx*4+3), and
    /// get_ptn_width/height size the matching touch area. A result of 6 or 3 in the menu-return
    /// slots selects a full-screen overlay. The command grid, escape, auto and name text appear
    /// only in phase 2, while the front of the action queue is a player.
    /// </summary>
    private void btl_cock_draw(GameLib app)
    {
        int i, j;
        int idx;

        //HUD (Menus)
        int req_non_s = app.sys_key_req_non_flg;
        // Bit 0x800 of cptDrw suppresses the whole HUD. The return comes before
        // sys_key_req_non_flg is changed, so nothing needs restoring.
        if ((app.cptDrw & 0x800) != 0)
            return;

        // Phases 6, 7, 8 and 9 never get this overlay. Pattern 303 is drawn at the origin at 100%
        // scale and takes touch id 9, the same id the later help overlay 331 uses.
        if (app.btl_pha != 9 && app.btl_pha != 8 && app.btl_pha != 6 && app.btl_pha != 7)
        {
            if (app.c_menu_return[1] == 6)
            {
                app.sys_key_req_non_flg = 0;
                idx = 303;
                SprReqSub(all_img[app.all_idx[idx]],
                          0,
                          0,
                          app.all_ptn[idx * 4],
                          app.all_ptn[(idx * 4) + 1],
                          app.all_ptn[(idx * 4) + 2],
                          app.all_ptn[(idx * 4) + 3],
                          0,
                          0,
                          100,
                          100,
                          0,
                          -1,
                          0,
                          (sbyte)100,
                          100);
                sys_key_req(9,
                            0,
                            0,
                            get_ptn_width(app, idx),
                            get_ptn_height(app, idx),
                            1,
                            2);
                // Puts back the flag value saved on entry so the 0 set for this one registration
                // does not leak into the rest of the frame.
                app.sys_key_req_non_flg = (sbyte)req_non_s;
            }
        }

        //コマンド選択
        if (app.btl_pha == 2 && !app.bcombo_ply_flg && btl_act_que_tbl[0] < btl_ply_max)
        //　コンボチェック中ではない、アクティブキャラでる時
        {
            // Bit 4 of the active character's btl_chr_flg hides the command buttons and the name
            // line further down, because both blocks test the same bit.
            if ((app.btl_chr_flg[btl_act_que_tbl[0]] & 4) == 0)
            {
                // Six triples of (pattern index, x, y) on a 640-wide layout: three columns at x
                // 124/281/438 and two rows at y 105/237. Entry i*3 is the pattern, i*3+1 the x and
                // i*3+2 the y.
                int[] selp =
                {
                    301, 124, 105,
                    302, 281, 105,
                    299, 438, 105,
                    298, 124, 237,
                    300, 281, 237,
                    297, 438, 237
                };

                //アクティブキャラ
                int cip = app.scr_hensu[269 + btl_act_que_tbl[0]];

                // Button i gets touch id KEY_DIR_11 + i, so the ids follow the selp order, not
                // screen position.
                for (i = 0; i < 6; i++)
                {
                    int sft = 0;
                    // When scr_hensu[KEY_DIR_7] is below 140 and scr_hensu[667] is 0, button 0 is
                    // skipped entirely, including its touch area. The other two top-row buttons
                    // then slide 79 pixels left, for example from x 281 to 202, to close the gap.
                    if (app.scr_hensu[KEY_DIR_7] < 140 && app.scr_hensu[667] == 0)
                    {
                        if (i == 0) //連撃不可!
                        {
                            continue;
                        }

                        if (i <= 2)
                        {
                            sft = -79;
                        }
                    }

                    //アクティブボタン
                    idx = selp[(i * 3)];
                    // selBtlBk holds the highlighted button index. That button is drawn at 110%
                    // scale with the colour from icade_col_par_get and skips the grey-out checks
                    // below.
                    if (app.selBtlBk == i)
                    {
                        SprReqSub(all_img[app.all_idx[idx]],
                                  (game_disp_width - 640) / 2 + selp[(i * 3) + 1] + sft,
                                  selp[(i * 3) + 2],
                                  app.all_ptn[idx * 4],
                                  app.all_ptn[(idx * 4) + 1],
                                  app.all_ptn[(idx * 4) + 2],
                                  app.all_ptn[(idx * 4) + 3],
                                  0,
                                  0,
                                  110,
                                  110,
                                  0,
                                  -1,
                                  0,
                                  (sbyte)100,
                                  icade_col_par_get());
                    }
                    else
                    {
                        //スキルによるグレーアウト
                        int col = 100; //通常描画として色情報を利用するために100カラー
                        // Button 3 is greyed when the active character's CheckChrWeapon(...,134)
                        // is nonzero, or when scr_flg[87] is set and scr_hensu[KEY_DIR_6] +
                        // 3*scr_hensu[KEY_DIR_5] equals 5. For example, values 2 and 1 give 2 + 3
                        // = 5.
                        if (i == 3) //こうげき
                        {
                            if ((CheckChrWeapon(app, btl_act_que_tbl[0], 134) != 0) ||
                                (app.scr_flg[87] != 0 && app.scr_hensu[KEY_DIR_6] + 3 * app.scr_hensu[KEY_DIR_5] == 5))
                            {
                                col = KEY_DIR_ANA_ALL;
                            }
                        }

                        // Button 0 is greyed if any listed condition holds. These include a weapon
                        // check, scr_hensu[521 + character id] below 100, get_wep_type returning
                        // -1, the combined value 5 under scr_flg[87], and scr_hensu[330 +
                        // character id] being -1.
                        if (i == 0) //れんげき
                        {
                            if (app.scr_hensu[KEY_DIR_7] < 140 && app.scr_hensu[667] == 0 ||
                                (CheckChrWeapon(app, btl_act_que_tbl[0], 134) != 0 ||
                                    app.scr_hensu[521 + app.scr_hensu[269 + btl_act_que_tbl[0]]] < 100 ||
                                    get_wep_type(app, app.scr_hensu[269 + btl_act_que_tbl[0]], 0) == -1 ||
                                    app.scr_flg[87] != 0 && app.scr_hensu[KEY_DIR_6] + 3 * app.scr_hensu[KEY_DIR_5] == 5 ||
                                    app.scr_hensu[330 + app.scr_hensu[269 + btl_act_que_tbl[0]]] == -1))
                            {
                                col = KEY_DIR_ANA_ALL;
                            }
                            else if (app.scr_flg[87] != 0 && app.scr_hensu[KEY_DIR_6] + 3 * app.scr_hensu[KEY_DIR_5] == 11 &&
                                     app.tougijyo_kyoutuu_chk[btl_act_que_tbl[0]][2])
                            {
                                col = KEY_DIR_ANA_ALL;
                            }
                        }

                        //ノーマル描画
                        idx = selp[(i * 3)];
                        // The non-highlighted button uses the same position as the highlighted one
                        // but stays at 100% scale. Its colour is 100, or KEY_DIR_ANA_ALL when
                        // greyed out.
                        SprReqSub(all_img[app.all_idx[idx]],
                                  (game_disp_width - 640) / 2 + selp[(i * 3) + 1] + sft,
                                  selp[(i * 3) + 2],
                                  app.all_ptn[idx * 4],
                                  app.all_ptn[(idx * 4) + 1],
                                  app.all_ptn[(idx * 4) + 2],
                                  app.all_ptn[(idx * 4) + 3],
                                  0,
                                  0,
                                  100,
                                  100,
                                  0,
                                  -1,
                                  0,
                                  (sbyte)100,
                                  col);
                    }

                    //当たりエリア作成
                    sys_key_req(KEY_DIR_11 + i,
                                (game_disp_width - 640) / 2 + selp[(i * 3) + 1] + sft,
                                selp[(i * 3) + 2],
                                get_ptn_width(app, idx),
                                get_ptn_height(app, idx),
                                1,
                                2);
                }
                // The escape and auto-battle registrations run with the flag at 0 until it is
                // restored after the auto button.
                app.sys_key_req_non_flg = 0;

                //逃げる
                if (app.btl_esc_flg)
                {
                    int col = 100; //通常描画として色情報を利用するために100カラー
                    int sft = 100;

                    // Highlighting the escape button (index 6) raises its scale to 110. The draw
                    // position moves up and left by (110 - 100) * 8 / 10 = 8 pixels, while the
                    // touch area below stays at the unscaled spot.
                    if (app.selBtlBk == 6) //アクティブボタン
                    {
                        col = icade_col_par_get();
                        sft = 110;
                    }

                    idx = 304;
                    // Here the centring offset is (game_disp_width - 640) / 2 * 2, so the button
                    // is pinned to the right edge rather than centred. With a width of 800 the
                    // offset is 160 and x becomes 722.
                    SprReqSub(all_img[app.all_idx[idx]],
                              (game_disp_width - 640) / 2 * 2 + 562 - (sft - 100) * 8 / 10,
                              66 - (sft - 100) * 8 / 10,
                              app.all_ptn[idx * 4],
                              app.all_ptn[(idx * 4) + 1],
                              app.all_ptn[(idx * 4) + 2],
                              app.all_ptn[(idx * 4) + 3],
                              0,
                              0,
                              sft,
                              sft,
                              0,
                              -1,
                              0,
                              (sbyte)100,
                              col);

                    sys_key_req(KEY_DIR_17,
                                (game_disp_width - 640) / 2 * 2 + 562,
                                66,
                                get_ptn_width(app, idx),
                                get_ptn_height(app, idx),
                                1,
                                2);
                }

                //自動戦闘
                idx = 305;
                // The auto-battle button sits below escape at the same right-anchored x and is
                // always drawn at 100% with colour 100, even when escape is not offered.
                SprReqSub(all_img[app.all_idx[idx]],
                          (game_disp_width - 640) / 2 * 2 + 562,
                          198,
                          app.all_ptn[idx * 4],
                          app.all_ptn[(idx * 4) + 1],
                          app.all_ptn[(idx * 4) + 2],
                          app.all_ptn[(idx * 4) + 3],
                          0,
                          0,
                          100,
                          100,
                          0,
                          -1,
                          0,
                          (sbyte)100,
                          100);

                sys_key_req(KEY_DIR_23,
                            (game_disp_width - 640) / 2 * 2 + 562,
                            198,
                            get_ptn_width(app, idx),
                            get_ptn_height(app, idx),
                            1,
                            2);
                app.sys_key_req_non_flg = (sbyte)req_non_s;

                //下部へのフェード処理
                fillRectHalfAng(app, game_disp_width / 2 - 66, 332, 0, 132, KEY_DIR_25, 0, 0);
                // Flushes the queued 3D drawing after the band, before the help overlays and name
                // text are issued.
                i3d_flush(app);
            }
        }

        // From here to the end of the method, the help overlays are registered with the flag at 0.
        // The saved value is restored on the last line.
        app.sys_key_req_non_flg = 0;

        //コマンドヘルプ
        if (app.btl_pha == 6 || app.btl_pha == 7)
        {
            // In phases 6 and 7, a first menu-return value of 3 shows help pattern 330 with touch
            // id 8. Any other value shows nothing, because the else-if below is not reached in
            // these phases.
            if (app.c_menu_return[0] == 3)
            {
                idx = 330;
                SprReqSub(all_img[app.all_idx[idx]],
                          0,
                          0,
                          app.all_ptn[idx * 4],
                          app.all_ptn[(idx * 4) + 1],
                          app.all_ptn[(idx * 4) + 2],
                          app.all_ptn[(idx * 4) + 3],
                          0,
                          0,
                          100,
                          100,
                          0,
                          -1,
                          0,
                          (sbyte)100,
                          100);
                sys_key_req(8,
                            0,
                            0,
                            get_ptn_width(app, idx),
                            get_ptn_height(app, idx),
                            1,
                            2);
            }
        }
        else if (app.btl_pha != 9 && app.btl_pha != 8 && app.c_menu_return[1] == KEY_DIR_3)
        {
            idx = 331;
            SprReqSub(all_img[app.all_idx[idx]],
                      0,
                      0,
                      app.all_ptn[idx * 4],
                      app.all_ptn[(idx * 4) + 1],
                      app.all_ptn[(idx * 4) + 2],
                      app.all_ptn[(idx * 4) + 3],
                      0,
                      0,
                      100,
                      100,
                      0,
                      -1,
                      0,
                      (sbyte)100,
                      100);
            sys_key_req(9,
                        0,
                        0,
                        get_ptn_width(app, idx),
                        get_ptn_height(app, idx),
                        1,
                        2);
        }

        //行動表示
        if (app.btl_pha == 2 && !app.bcombo_ply_flg && btl_act_que_tbl[0] < btl_ply_max)
            //　コンボチェック中ではない、アクティブキャラでる時
        {
            if ((app.btl_chr_flg[btl_act_que_tbl[0]] & 4) == 0)
            {
                //アクティブキャラ
                int cip = app.scr_hensu[269 + btl_act_que_tbl[0]];

                // Sets the colour value 16777215 before drawing the centred name at y 339.
                __setColor(app, 16777215);
                drawStringCenter(app.ply_name_tbl[cip], game_disp_width / 2, 339);
            }
        }

        app.sys_key_req_non_flg = (sbyte)req_non_s;
    }

    /// <summary>
    /// Runs once per frame while the results screen has not started. It draws and updates the
    /// battle message log, then counts down moji_time, the remaining display time of the current
    /// battle text.
    /// </summary>
    private void btl_moji_disp(GameLib app)
    {
        int i = 0;
        int j = 0;
        if (!app.result_start_flg)
        {
            btl_msg_log_draw(app);
            btl_msg_log_ctrl(app);

            if (app.moji_time != 0)
            {
                // Font 0 at size 22 is set before the skill target name is drawn. The name appears
                // only while btl_moji_flg carries the SYS_KEY_BUTTON_OFF bit.
                setFont(0, 22);
                if ((app.btl_moji_flg & SYS_KEY_BUTTON_OFF) != 0) //スキル時のみ
                    skill_target_name_draw(app);
                // moji_time drops by one each call. A value that reaches 0, or was already
                // negative, is reset to 0 and the text flags are cleared together.
                --app.moji_time;
                if (app.moji_time <= 0)
                {
                    app.moji_time = 0;
                    app.btl_moji_flg = 0;
                }
                // In auto battle outside a conversation, the timer is capped at 4 after the
                // decrement. Starting from 30, one call leaves 4, and the text clears four calls
                // later.
                if (app.btl_auto_flg && !app.kaiwa_flg && app.moji_time > 4)
                    app.moji_time = 4;
            }
        }
    }

    /// <summary>
    /// Resets every battle table and flag before the combatants are built. It zeroes btl_ply_max,
    /// btl_emy_max and btl_chr_max, which btl_chr_make uses to append, so it must run before any
    /// btl_chr_make call. It also zeroes forward_cnt and back_cnt, which btl_chr_pos_set only adds
    /// to.
    /// </summary>
    private void btl_init(GameLib app)
    {
        int i, j;

        // Ten combatant slots are cleared, shared by players and enemies. Players come first, from
        // 0 to btl_ply_max - 1, and enemies follow. The value -1 marks no pattern, no pending
        // movement request and no pattern change.
        for (i = 0; i < 10; i++)
        {
            app.btl_chr_ptn[i] = -1;
            app.btl_chr_hp_max[i] = 0;
            app.btl_chr_hp[i] = 0;
            app.btl_chr_hp_write[i] = 0;
            app.btl_chr_sp[i] = 0;
            app.btl_chr_sp_max[i] = 0;
            app.btl_chr_sp_write[i] = 0;
            app.btl_chr_str[i] = 0;
            app.btl_chr_str2[i] = 0;
            app.btl_chr_atk2[i] = 0;
            app.btl_chr_def[i] = 0;
            app.btl_chr_def2[i] = 0;
            app.btl_chr_agl[i] = 0;
            app.btl_chr_agl2[i] = 0;
            app.btl_chr_mnd[i] = 0;
            app.btl_chr_str_keep[i] = 0;
            app.btl_chr_def_keep[i] = 0;
            app.btl_chr_mnd_keep[i] = 0;
            app.btl_chr_mdef_keep[i] = 0;
            app.btl_chr_agl_keep[i] = 0;
            app.btl_chr_stat[i] = 0;
            app.btl_chr_size[i] = 0;
            app.btl_chr_area[i] = 0;
            btl_chr_pos[i] = 0;
            btl_chr_move_x[i] = 0;
            btl_chr_move_y[i] = 0;
            app.btl_chr_keep_move_x[i] = 0;
            app.btl_chr_keep_move_y[i] = 0;
            app.btl_chr_move_req_pos[i][0] = 0;
            app.btl_chr_move_req_pos[i][1] = 0;
            app.btl_chr_move_req_mode[i][0] = -1;
            app.btl_chr_move_req_mode[i][1] = 0;
            app.btl_chr_move_req_mode[i][2] = 0;
            app.btl_chr_move_req_mode[i][3] = 0;
            app.btl_chr_req_mov_dat[i][0] = -1;
            app.btl_chr_req_mov_dat[i][1] = 0;
            app.btl_chr_req_mov_dat[i][2] = 0;
            app.btl_chr_ptn_chg[i] = -1;
            app.btl_act_que_time_cnt[i] = 0;
            btl_act_que_tbl[i] = 0;
            app.btl_chr_turn[i] = 0;
            app.btl_ref_draw_time[i] = 0;
            app.btl_chr_vector[i] = 0;
            app.over_kill_num[i] = 0;
            app.renkei_atk_chr_idx[i] = 0;
            app.btl_chr_ptn_chg_req[i] = -1;
            app.edri_efe_buf_keep[i] = -1;
            // btl_chr_clear runs per slot here and again in btl_chr_make. btl_chr_flg2 is zeroed
            // after this call.
            btl_chr_clear(app, i);
            app.btl_chr_flg2[i] = 0;
            app.nor_atk_hit_flg[i] = false;
            app.nor_atk_cri_flg[i] = false;
            app.renkei_atk_hit_flg[i] = false;
            app.renkei_atk_clr_flg[i] = false;
            app.action_two_flg[i] = false;
        }

        // Per party slot (four of them): level-up counters and animations are zeroed, and the
        // current party order scr_hensu[269 + i] is kept as sbyte in keep_chr_narabi.
        for (i = 0; i < 4; i++)
        {
            app.lvup_cnt[0][i] = 0;
            app.lvup_cnt[1][i] = 0;
            app.lvup_cnt[2][i] = 0;
            app.lvup_cnt[3][i] = 0;
            app.lvup_ani[0][i] = 0;
            app.lvup_ani[1][i] = 0;
            app.lvup_ani[2][i] = 0;
            app.lvup_ani[3][i] = 0;
            app.keep_chr_narabi[i] = (sbyte) app.scr_hensu[269 + i];
            non_draw_count[i][0] = 0;
            non_draw_count[i][1] = 0;
            app.eishou_efe_buf_keep[i] = -1;
            app.rerays_orb_cnt[i] = 0;
            app.h_rerays_orb_cnt[i] = 0;
        }
        // Per enemy slot (six of them): the five skill entries are filled with -120, the name
        // becomes empty, and the weapon number and area index become -1.
        for (i = 0; i < 6; i++)
        {
            app.btl_emy_skill[i][0] = -120;
            app.btl_emy_skill[i][1] = -120;
            app.btl_emy_skill[i][2] = -120;
            app.btl_emy_skill[i][3] = -120;
            app.btl_emy_skill[i][4] = -120;
            app.btl_mst_skl_tbl_no[i] = 0;
            app.btl_chr_death_turn[i] = 0;
            app.skill_fore_use_flg[i] = 0;
            app.dam_bar_write_flg[i] = false;
            app.dam_tenmetu_flg[i] = false;
            app.steal_end_chk[i][0] = false;
            app.steal_end_chk[i][1] = false;
            app.btl_mon_name[i] = string.Empty;
            app.btl_emy_pos_ofs[i][0] = 0;
            app.btl_emy_pos_ofs[i][1] = 0;
            app.stat_icon_draw_time[i] = 0;
            app.btl_emy_lv[i] = 0;
            app.btl_ewep_no[i] = -1;
            app.area_emy_idx_tbl[i] = -1;
        }
        // Enemy event counters are laid out [enemy][event], with KEY_DIR_13 event entries for each
        // of the six enemies.
        for (i = 0; i < KEY_DIR_13; i++)
            for (j = 0; j < 6; j++)
            {
                app.btl_mon_ev_cnt[j][i] = 0;
                app.btl_mon_ev_chk[j][i] = false;
            }
        // Arena records are cleared only when scr_flg[87] is 0. While that flag is set, the
        // skill-use and shared checks carry over from one battle to the next.
        if (app.scr_flg[87] == 0)
        {
            for (i = 0; i < 94; i++)
                app.tougijyo_skl_use_chk[i] = false;
            for (i = 0; i < 4; i++)
            {
                app.tougijyo_kyoutuu_chk[i][0] = false;
                app.tougijyo_kyoutuu_chk[i][1] = false;
                app.tougijyo_kyoutuu_chk[i][2] = false;
            }
        }
        get_skill_tbl_clear(app);
        request_data_reset();
        for (j = 0; j < KEY_DIR_7; j++)
            for (i = 0; i < 6; i++)
                app.monster_dat_tbl[i][j] = 0;
        // 336 target and damage request entries are reset. Fields 0, 3 and 6 use -1 as empty, and
        // all btl_dam_moji entries get -1 in their first two fields.
        for (i = 0; i < 336; i++)
            app.btl_tag_set_tbl[i] = -1;
        for (i = 0; i < 336; i++)
        {
            app.req_dam_tbl[i][0] = -1;
            app.req_dam_tbl_num[i] = 0;
            app.req_dam_tbl[i][2] = 0;
            app.req_dam_tbl[i][3] = -1;
            app.req_dam_tbl[i][6] = -1;
            app.req_dam_tbl[i][4] = 0;
            app.req_dam_tbl[i][5] = 0;
            app.req_dam_tbl[i][7] = 0;
            for (j = 0; j < 6; j++)
            {
                app.btl_dam_moji[i][j][0] = -1;
                app.btl_dam_moji[i][j][1] = -1;
                app.btl_dam_moji[i][j][2] = 0;
            }
        }
        app.ev_req_dam_tbl[0] = -1;
        app.ev_req_dam_tbl[1] = 0;
        app.ev_req_dam_tbl[2] = 0;
        app.ev_req_dam_tbl[3] = -1;
        app.ev_req_dam_tbl[4] = 0;
        app.ev_req_dam_tbl_num = 0;
        app.ran_move_tag_tbl_idx = -1;
        app.ran_move_mode = 0;
        // Seven random-move targets start at position (-1, -1) with no wait.
        for (i = 0; i < 7; i++)
        {
            app.ran_move_tag_pos[i][0] = -1;
            app.ran_move_tag_pos[i][1] = -1;
            app.ran_move_wait[i] = 0;
        }
        btl_msg_log_clear(app);
        dam_sound_reset(app);
        efe_all_reset(0, 0);
        app.req_sound[0] = -1;
        app.req_sound[1] = 0;
        app.kyuusyuu_para_tbl[0] = 0;
        app.kyuusyuu_para_tbl[1] = 0;
        app.kyuusyuu_para_tbl[2] = 0;
        app.kyuusyuu_para_tbl[3] = 0;
        app.atk_btl_dat_keep[0][0] = -1;
        app.atk_btl_dat_keep[1][0] = -1;
        btl_ply_max = 0;
        app.btl_emy_max = 0;
        app.btl_chr_max = 0;
        app.btl_mst_max = 0;
        app.btl_chr_death = 0;
        app.btl_ply_death = 0;
        app.btlemyTime = 0;
        app.btlaniTime = 0;
        app.btldeathTime = 0;
        app.btl_moji_flg = 0;
        app.btl_act_stn_time = 1;
        app.btl_damage_point = 0;
        app.forward_cnt = 0;
        app.back_cnt = 0;
        app.other_flg = 0;
        app.Attack_Target = 0;
        app.get_item_cnt = 0;
        app.efe_draw_flg = 0;
        app.battle_efe_idx = -1;
        app.moji_time = 0;
        app.dam_ani_time = 0;
        app.loop_exp_point = 0;
        app.rare_percentage_up = 0;
        alpha_mode = 0;
        app.btl_move_wait = 0;
        app.dam_draw_position = 0;
        app.reflect_cnt = 0;
        app.reflect_cnt_keep = 0;
        app.btl_get_exp = 0;
        app.btl_get_gold = 0;
        app.btl_get_skill_point = 0;
        app.btl_get_exp_bonus = app.btl_get_gold_bonus = app.btl_get_skill_point_bonus = app.btl_get_jyukuren_point = 0;
        app.keep_get_sp = 0;
        app.skl_combo_num = app.skl_combo_draw_num_sub = app.skl_combo_draw_num = 0;
        app.double_atk_death_time = -1;
        app.result_wait = 0;
        app.get_item_wait = 0;
        app.btl_all_trun = 0;
        app.use_zoku_max = 0;
        app.btl_scr_ofs_x = 0;
        app.btl_scr_ofs_x2 = 0;
        app.btl_scr_ofs_spd = 0;
        // The battle screen starts scrolled 160 pixels left and moves at speed KEY_DIR_17. This is
        // skipped when sys_save[8] is nonzero or scr_hensu[519] is 89 or 95, and then the offset
        // stays 0.
        if (app.sys_save[8] == 0 && app.scr_hensu[519] != 89 && app.scr_hensu[519] != 95)
        {
            app.btl_scr_ofs_x = -160;
            app.btl_scr_ofs_spd = KEY_DIR_17;
        }
        app.btl_scr_ofs_x_sub = 0;
        app.skl_combo_draw_num_max = 0;
        app.result_phase = 0;
        app.ret_btl_pha_idx = 0;
        // The gold and experience multipliers start at 1, not 0, so the rewards are not zeroed by
        // default.
        app.get_gold_late = app.get_exp_late = 1;
        app.snd_set_idx_max = app.dam_req_idx_max = app.tag_set_idx_max = 0;
        app.btl_com_dat = 0;
        app.ply_stat_draw_flg = 1;
        app.btl_keep_sp = 0;
        app.end_efe_time = 0;
        app.keep_act_chr_idx = 0;
        app.pt_mov_idx = 0;
        app.accele_wait = 0;
        app.act_wait = 0;
        app.ane_btl_ani_cnt = 0;
        app.bcombo_num_idx = app.bcombo_num_max = 0;
        app.chr_kill_cnt = 0;
        app.nor_atk_hit_chk = 0;
        app.emy_bg_gauge_num = 0;
        app.btl_total_dam = 0L;
        app.win_ret_ani_flg = false;
        app.btl_exp_up_flg = app.btl_gold_up_flg = false;
        app.kakure_end_flg = false;
        app.btl_menu_flg = false;
        app.btl_esc_flg = false;
        app.btl_end_flg = false;
        app.back_draw = false;
        app.ncall_flg = false;
        back_shake = false;
        app.attack_hit_flg = false;
        app.draw_dam_num_chk = false;
        // battle_flg is the one flag set true here; every other boolean reset in this block
        // becomes false.
        app.battle_flg = true;
        app.btl_auto_flg = false;
        app.battle_end_flg = false;
        app.chr_move_flg = false;
        app.flash_req_flg = false;
        app.btl_ranaway_flg = false;
        app.btl_auto_flg_chg_chk_flg = false;
        app.kaiwa_flg = false;
        app.sensei_flg = app.fuiuchi_flg = false;
        app.kakuri_chk_flg = false;
        app.act_chr_flg = false;
        app.zako_boss_flg = false;
        app.btl_result_flg = false;
        app.res_bonus_end_flg = false;
        app.btl_skl_msg_flg = false;
        app.bcombo_ply_flg = false;
        app.auto_kinshi_flg = false;
        app.hoshoku_flg = false;
        app.repeat_flg = app.repeat_end_flg = app.zenmetu_flg = false;
        app.red_msg_flg = false;
        app.chr_def_flg = 0;
        app.fukkatu_flg = false;
        app.img_gray_down_flg = 0;
    }

    /// <summary>
    /// Appends one combatant at slot btl_chr_max and increments btl_chr_max at the end. It also
    /// increments the player or enemy count at the start, depending on chr_flg, where 0 means
    /// player. Players must all be made before enemies, because btl_chr_pos_set reads enemies at i
    /// + btl_ply_max.
    /// </summary>
    private void btl_chr_make(
        GameLib app,
        int chr_flg,
        int hpmax,
        int hp,
        int spmax,
        int sp,
        int str,
        int str2,
        int def,
        int vit,
        int mnd,
        int mdef,
        int agl,
        int img,
        int ptn,
        int stat,
        int size,
        int area)
    {
        int i, j;

        int num = app.btl_chr_max;
        if (chr_flg == 0) //プレイヤー
            btl_ply_max++;
        else
            app.btl_emy_max++;
        // Most stats are clamped to 1 to 32000 so the short casts below cannot wrap. def is raised
        // to 1 only when exactly 0, so a negative def is kept. str2 is not clamped before its
        // short cast.
        if (agl <= 0)
            agl = 1;
        if (str <= 0)
            str = 1;
        if (def == 0) //---二重対策 ------
            def = 1;
        if (vit <= 0)
            vit = 1;
        if (mnd <= 0)
            mnd = 1;
        if (mdef <= 0)
            mdef = 1;
        if (agl > 32000)
            agl = 32000;
        if (str > 32000)
            str = 32000;
        if (def > 32000)
            def = 32000;
        if (vit > 32000)
            vit = 32000;
        if (mnd > 32000)
            mnd = 32000;
        if (mdef > 32000)
            mdef = 32000;
        app.btl_chr_ptn[num] = ptn;
        app.btl_chr_hp_max[num] = hpmax;
        app.btl_chr_hp[num] = hp;
        app.btl_chr_hp_write[num] = hp;
        app.btl_chr_sp_max[num] = spmax;
        app.btl_chr_sp[num] = sp;
        app.btl_chr_sp_write[num] = sp;
        app.btl_chr_str[num] = (short) str;
        app.btl_chr_str2[num] = (short) str2;
        app.btl_chr_def[num] = (short) def;
        app.btl_chr_vit[num] = (short) vit;
        app.btl_chr_mnd[num] = (short) mnd;
        app.btl_chr_mdef[num] = (short) mdef;
        app.btl_chr_agl[num] = (short) agl;
        // The _keep copies record the stats as they were when the combatant was made.
        app.btl_chr_str_keep[num] = app.btl_chr_str[num];
        app.btl_chr_def_keep[num] = app.btl_chr_def[num];
        app.btl_chr_mnd_keep[num] = app.btl_chr_mnd[num];
        app.btl_chr_mdef_keep[num] = app.btl_chr_mdef[num];
        app.btl_chr_agl_keep[num] = app.btl_chr_agl[num];
        app.btl_chr_size[num] = (short) size;
        app.btl_chr_area[num] = (short) area;
        btl_chr_clear(app, num);
        app.btl_chr_stat[num] = (short) stat;
        if (chr_flg == 0) //プレイヤー
        {
            // For players, each status bit starts a counter via stat_counter_set. The counter is
            // then overwritten from a per-character table: scr_hensu[444 + id], [468 + id] or
            // [1135 + id]. Here id is the character id in scr_hensu[269 + slot].
            if ((app.btl_chr_stat[num] & SYS_KEY_BUTTON_OFF) != 0)
            {
                stat_counter_set(app, num, 1, 5, 8);
                app.btl_chr_stat_counter[num][1] = (sbyte) app.scr_hensu[444 + app.scr_hensu[269 + num]];
            }
            if ((app.btl_chr_stat[num] & SYS_KEY_BUTTON_MOVE_END) != 0)
            {
                stat_counter_set(app, num, 2, 5, 8);
                app.btl_chr_stat_counter[num][2] = (sbyte) app.scr_hensu[468 + app.scr_hensu[269 + num]];
            }
            if ((app.btl_chr_stat[num] & 32768) != 0)
            {
                stat_counter_set(app, num, KEY_DIR_7, 5, 5);
                app.btl_chr_stat_counter[num][KEY_DIR_7] = (sbyte) app.scr_hensu[1135 + app.scr_hensu[269 + num]];
            }
            // Bit 32768 also sets bit 4 of btl_chr_flg2. This runs after stat_counter_set for the
            // same bit.
            if ((app.btl_chr_stat[num] & 32768) != 0)
                app.btl_chr_flg2[num] |= 4;
        }
        // A negative img is stored as is and gives image number -1, and then btl_chr_ptn keeps the
        // ptn argument. Otherwise only the low 8 bits are kept as the image number.
        app.btl_chr_img_no[num] = (short) (img < 0 ? -1 : img & 255);
        if (img < 0)
            app.btl_chr_img_idx[num] = (short) img;
        else
        {
            // When ncall_flg is set, the image slot is copied from the combatant at the front of
            // the action queue instead of being loaded. Otherwise variant 1 or 2 is chosen by flg2
            // bit 4194304 or 16777216, but only while btl_esc_flg is set, and variant 0 is used in
            // every other case.
            if (!app.ncall_flg)
            {
                if (app.btl_esc_flg && (app.btl_chr_flg2[num] & 4194304) != 0)
                {
                    app.btl_chr_img_idx[num] = btl_chr_img_set(app, img, 1, num);
                }
                else if (app.btl_esc_flg && (app.btl_chr_flg2[num] & 16777216) != 0)
                {
                    app.btl_chr_img_idx[num] = btl_chr_img_set(app, img, 2, num);
                }
                else
                {
                    app.btl_chr_img_idx[num] = btl_chr_img_set(app, img, 0, num);
                }
            }
            else
            {
                app.btl_chr_img_idx[num] = app.btl_chr_img_idx[btl_act_que_tbl[0]];
            }
            // The pattern index is derived from the image slot: slot KEY_DIR_5 maps to pattern
            // 359, and slot KEY_DIR_5 + 2 maps to pattern 361.
            app.btl_chr_ptn[num] = 359 + (app.btl_chr_img_idx[num] - KEY_DIR_5);
        }
        // all_ptn holds four ints per pattern. Entries 2 and 3 give width and height, masked to
        // their low 16 bits before being narrowed to short.
        app.btl_chr_width[num] = (short) ((int) app.all_ptn[app.btl_chr_ptn[num] * 4 + 2] & (int) ushort.MaxValue);
        app.btl_chr_height[num] = (short) ((int) app.all_ptn[app.btl_chr_ptn[num] * 4 + 3] & (int) ushort.MaxValue);
        // num2 starts as the raw area and picks the row of btl_chr_cen_pos_tbl. The stored area is
        // rewritten: any value at or above KEY_DIR_0 becomes 6, and values from KEY_DIR_MOVE up
        // are reduced by 6.
        int num2 = area;
        if (area >= KEY_DIR_0)
            app.btl_chr_area[num] = 6;
        else if (area >= KEY_DIR_MOVE)
            app.btl_chr_area[num] -= 6;
        // For enemies, size moves num2 to a separate block of the position table, one block per
        // size. For example, size 1 in area 9 gives 9 - 6 + 14 = 17. Size 5 in area KEY_DIR_0
        // keeps num2 equal to the area.
        if (chr_flg != 0)
        {
            if (app.btl_chr_size[num] == 1)
                num2 = num2 - 6 + 14;
            else if (app.btl_chr_size[num] == 2)
                num2 = num2 - 6 + KEY_DIR_8;
            else if (app.btl_chr_size[num] == 3)
                num2 = num2 - 6 + KEY_DIR_15;
            else if (app.btl_chr_size[num] == 4)
                num2 = num2 - 6 + KEY_DIR_22;
            else if (app.btl_chr_size[num] == 5)
            {
                if (area != KEY_DIR_0)
                    num2 = num2 - 6 + 14;
            }
            else if (app.btl_chr_size[num] == 6)
                num2 = num2 - 6 + KEY_DIR_29;
        }
        if (chr_flg == 0) //プレイヤー
        {
            // For players, the foot position is the table centre plus half the sprite height, and
            // x is shifted by half the extra screen width beyond 640.
            btl_chr_down_x[num] = (short) ((game_disp_width - 640) / 2 + btl_chr_cen_pos_tbl[num2][0]);
            btl_chr_down_y[num] = (short) (btl_chr_cen_pos_tbl[num2][1] + (app.btl_chr_height[num] >> 1));
            ChrCenterX[num] = (short) ((game_disp_width - 640) / 2 + btl_chr_cen_pos_tbl[num2][0]);
            ChrCenterY[num] = btl_chr_cen_pos_tbl[num2][1];
        }
        else //敵
        {
            btl_chr_down_x[num] = (short) ((game_disp_width - 640) / 2 + btl_chr_cen_pos_tbl[num2][0]);
            // The enemy half-height is scaled by emy_draw_rate_get as a percentage. A height of
            // 200 at rate 50 gives 100 * 50 / 100 = 50 above and below the centre.
            btl_chr_down_y[num] = (short) (btl_chr_cen_pos_tbl[num2][1] +
                                                   (app.btl_chr_height[num] >> 1) *
                                                   emy_draw_rate_get(app, num) / 100);
            btl_chr_top_y[num] = (short) (btl_chr_cen_pos_tbl[num2][1] -
                                                  (app.btl_chr_height[num] >> 1) *
                                                  emy_draw_rate_get(app, num) / 100);
            // A nonzero get_mon_pt_top_get value caps the top y at the foot y plus that value.
            // This only takes effect when the computed top lies below that point.
            int num3 = get_mon_pt_top_get(app, num);
            if (num3 != 0 && (int) btl_chr_top_y[num] > (int) btl_chr_down_y[num] + num3)
                btl_chr_top_y[num] = (short) ((int) btl_chr_down_y[num] + num3);
            ChrCenterX[num] = (short) ((game_disp_width - 640) / 2 + btl_chr_cen_pos_tbl[num2][0]);
            ChrCenterY[num] = btl_chr_cen_pos_tbl[num2][1];
            // While btl_esc_flg is set, a combatant with flg2 bit 4194304 is nudged horizontally.
            // In area 9 or above (unless size 4) it moves left by width / 8 + 3, so a width of 160
            // moves it 23 pixels. Otherwise it moves right by 10. The foot x and centre x get the
            // same shift.
            if ((app.btl_chr_flg2[num] & 4194304) != 0 && app.btl_esc_flg)
            {
                if ((int) app.btl_chr_area[num] >= 9 && (int) app.btl_chr_size[num] != 4)
                {
                    btl_chr_down_x[num] -= (short) ((app.btl_chr_width[num] >> 3) + 3);
                    ChrCenterX[num] -= (short) ((app.btl_chr_width[num] >> 3) + 3);
                }
                else
                {
                    btl_chr_down_x[num] += 10;
                    ChrCenterX[num] += 10;
                }
            }
        }
        app.btl_chr_max++;
    }

    /// <summary>
    /// Runs after all combatants are made. It sets btl_chr_pos to 0 or 1 for each one, and for
    /// enemies this depends on how many enemies stand in the forward rows. forward_cnt and back_cnt
    /// are only added to here, so they must be zero on entry (btl_init does this), or the counts
    /// double.
    /// </summary>
    private void btl_chr_pos_set(GameLib app)
    {
        int i = 0;
        while (i < app.btl_emy_max)
        {
            // An enemy with a pattern below 0 is counted as back row, whatever its area. An area
            // below 9, or at KEY_DIR_0 or above, counts as forward.
            if (app.btl_chr_ptn[i + btl_ply_max] >= 0)
            {
                if (app.btl_chr_area[i + btl_ply_max] < 9 ||
                    app.btl_chr_area[i + btl_ply_max] >= KEY_DIR_0)
                    app.forward_cnt++;
                else
                    app.back_cnt++;
            }
            else
                app.back_cnt++;
            i++;
        }
        for (i = 0; i < btl_ply_max; i++)
        {
            btl_chr_pos[i] = 1;
            // Player rows come from scr_hensu[514 + character id]: 0 gives 0 and 1 gives 1. Any
            // other value keeps the default of 1.
            if (app.scr_hensu[514 + app.scr_hensu[269 + i]] == 0)
                btl_chr_pos[i] = 0;
            else if (app.scr_hensu[514 + app.scr_hensu[269 + i]] == 1)
                btl_chr_pos[i] = 1;
        }
        i = 0;
        while (i < app.btl_emy_max)
        {
            // Enemies in a forward area get 0 and those in back areas get 1. If no enemy was
            // counted forward, back enemies also get 0. Enemies with a negative pattern are left
            // at the value btl_init gave them.
            if (app.btl_chr_ptn[i + btl_ply_max] >= 0)
            {
                btl_chr_pos[i + btl_ply_max] = 1;
                if (app.btl_chr_area[i + btl_ply_max] < 9 ||
                    app.btl_chr_area[i + btl_ply_max] >= KEY_DIR_0)
                    btl_chr_pos[i + btl_ply_max] = 0;
                else if (app.forward_cnt == 0)
                    btl_chr_pos[i + btl_ply_max] = 0;
            }
            i++;
        }
    }

    /// <summary>
    /// Frees the battle image slots and marks all nine mst_img_tbl entries as -1.
    /// </summary>
    private void btl_chr_img_init(GameLib app)
    {
        //デリート
        image_delete(app, KEY_DIR_2);
        image_delete(app, KEY_DIR_3);
        image_delete(app, KEY_DIR_15);
        image_delete(app, KEY_DIR_19);
        image_delete(app, KEY_DIR_20);
        image_delete(app, KEY_DIR_17);
        image_delete(app, KEY_DIR_18);
        // Nine consecutive slots starting at KEY_DIR_5 are freed. btl_chr_make subtracts this same
        // base from an image slot to pick a pattern.
        for (int i = 0; i < 9; i++)
            image_delete(app, KEY_DIR_5 + i);

        for (int i = 0; i < 9; i++)
            app.mst_img_tbl[i] = -1;
    }

    #endregion //Must be same - method
}
