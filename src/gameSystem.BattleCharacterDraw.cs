public partial class gameSystem {
    /// <summary>
    /// Renders one battle frame and then advances the battle's per-frame counters. A first pass
    /// draws characters in a fixed slot order. Characters shifted far by a lunge or slide are
    /// parked in mov_chr_x/y/ptn and drawn in a second pass, so they land on top. After that come
    /// enemy HP bars, the work of the current phase, the damage blink, the timer countdowns and the
    /// combo counter.
    /// </summary>
    private void btl_char_disp(gameSystem.GameLib app) {
        int a, b;
        int f = 0;
        int g = 0;
        int h = 0;
        int i = 0;
        int r = 0;
        int u = 0;
        int v = 0;
        int w;
        int x;
        int y;
        int z;
        int ah = 0;
        a = 0;
        // Pattern -1 means "nothing deferred". The second pass at 429 only draws a character whose
        // mov_chr_ptn was set in the first pass.
        while (a < app.btl_chr_max) {
            app.mov_chr_x[a] = 0;
            app.mov_chr_y[a] = 0;
            app.mov_chr_ptn[a] = -1;
            a++;
        }
        // r flips between 0 and 1 every tick and drives the one-pixel damage shake; players and
        // enemies test opposite values, so they jitter out of phase. ah repeats every 8 ticks.
        r = app.sysTim % 2;
        ah = app.sysTim % 8;
        int @as;
        int aw;
        int bg = 0;
        // by is this frame's entry from the floating-offset table; it is added to characters whose
        // flg2 bit 4 is set.
        short by = fuyuu_pos_ofs[ah];
        // que_tbl_move_chk(app, 0) runs only when the scroll offset is zero and either
        // ply_stat_draw_flg is set or the phase is not 2; the effect layer is then flushed before
        // any character is drawn.
        if (!app.btl_result_flg) {
            if (app.btl_scr_ofs_x == 0) {
                if (app.ply_stat_draw_flg != 0 || app.btl_pha != 2) {
                    que_tbl_move_chk(app, 0);
                }
            }
            draw_3d_flg = false;
            draw_req_effect(3, -1);
            i3d_flush(app);
            draw_counter = 0;
        }
        // While the battle-end flag is set, sys_win_tim counts 0..47 and wraps to 0.
        if (app.btl_end_flg) {
            app.sys_win_tim++;
            if (app.sys_win_tim >= 48) {
                app.sys_win_tim = 0;
            }
        }
        // This 3D state is the baseline: each highlighted draw below switches to nor_3d_init(app,
        // 1) and restores it with i3d_flush plus gb_3d_init(app, 1).
        gb_3d_init(app, 1);
        // Walks slots 0..11. A player whose btl_chr_area equals w owns the slot and is searched
        // for first, even when w is 6 or more.
        for (w = 0; w < 12; w++) {
            a = 0;
            while (a < btl_ply_max) {
                if (app.btl_chr_area[a] == w) {
                    break;
                }
                a++;
            }
            // Slots 0..5 hold players only, so an empty one is skipped; slots 6..11 fall back to
            // an enemy.
            if (a == btl_ply_max) {
                if (w >= 6) {
                    a = btl_ply_max;
                    while (a < app.btl_chr_max) {
                        // Maps slot w to enemy area 6 + ((w-6)&1)*3 + ((w-6)>>1). Worked for w =
                        // 6..11 this gives areas 6, 9, 7, 10, 8, 11, so the two enemy rows are
                        // drawn interleaved.
                        if (app.btl_chr_area[a] == 6 + (w - 6 & 1) * 3 + (w - 6 >> 1)) {
                            break;
                        }
                        a++;
                    }
                } else {
                    continue;
                }
            }
            // No enemy has the mapped area, so the slot is empty.
            if (a == app.btl_chr_max) {
                continue;
            }
            sbyte ch;
            sbyte cw;
            int cx = 0;
            int cy = 0;
            // Player path: f/g start at the foot point, and several states may shift them before
            // the pattern's anchor is subtracted.
            if (a < btl_ply_max) {
                // A player is drawn only with flag bits 1048576 and 524288 clear, chr_def_flg
                // zero, not being drawn by the effect code as the current actor, and with
                // non_draw_count[a][0] zero or [a][1] still running.
                if ((app.btl_chr_flg[a] & 1048576) == 0 && (non_draw_count[a][0] == 0 || non_draw_count[a][1] != 0) && (app.btl_chr_flg[a] & 524288) == 0 && (!efe_chr_draw_flg || btl_act_que_tbl[0] != a) && app.chr_def_flg == 0) {
                    u = -1;
                    // x is the base pattern that every pose below is an offset from. y is the row
                    // used for the idle table and the attack variant. z is the height used at 255
                    // to place the number above the head.
                    x = app.btl_chr_ptn[a];
                    y = app.scr_hensu[269 + a];
                    z = (int)app.btl_chr_height[a];
                    // Screen x adds both scroll offsets, so the whole party slides with the battle
                    // scroll.
                    f = pos_x_get(app, a, (int)btl_chr_down_x[a]) + app.btl_scr_ofs_x + app.btl_scr_ofs_x2;
                    g = (int)btl_chr_down_y[a];
                    // While flag bit 2 is set the stored lunge offset is cleared, so it is rebuilt
                    // from scratch at 162 on each frame of the attack.
                    if ((app.btl_chr_flg[a] & 2) != 0) {
                        btl_chr_move_x[a] = 0;
                        btl_chr_move_y[a] = 0;
                    }
                    // Adds the stored move offset; after 162 this is where the previous frame's
                    // lunge takes effect.
                    if (btl_chr_move_x[a] != 0 || btl_chr_move_y[a] != 0) {
                        f += (int)btl_chr_move_x[a];
                        g += (int)btl_chr_move_y[a];
                    }
                    v = 0;
                    // The body floats by by, while v = -by + 5 is added only to the shadow.
                    // Traced: the shadow's y becomes down_y + table offset + 5, so it stays on the
                    // ground.
                    if ((app.btl_chr_flg2[a] & 4) != 0) {
                        g += (int)by;
                        v = (int)((short)(by * -1) + 5);
                    }
                    ch = 0;
                    // While a damage number shows for this player, the sprite drops 1px and
                    // jitters ±1px horizontally, and ch selects the hurt pose (x + 10) below.
                    if (app.draw_dam_num_chk && dam_draw_now_chk(app, a) != 0) {
                        ch = 1;
                        g++;
                        if (r == 1) {
                            f--;
                        } else {
                            f++;
                        }
                    }
                    // Living player: the if-chain picks the pose offset from x in priority order,
                    // and only the first matching case applies.
                    if (app.btl_chr_hp[a] != 0) {
                        u = x;
                        cw = 0;
                        // An explicit pattern override wins. An offset of exactly 3 on the acting
                        // character marks the hit frame through atk_hit_draw_flg.
                        if ((int)app.btl_chr_ptn_chg[a] != -1) {
                            u = (int)app.btl_chr_ptn_chg[a];
                            if (btl_act_que_tbl[0] == a && u - x == 3) {
                                atk_hit_draw_flg = true;
                            }
                        } else if ((app.btl_chr_flg[a] & 4) != 0 && btl_act_que_tbl[0] == a && app.btl_effect == 2 && (app.btl_chr_flg[a] & 2) == 0 && !app.ev_atk_flg) {
                            u = x + 6;
                            if (skill_data_tbl[app.skillIdxSta][1] == 2) {
                                u = x + 4;
                            }
                        } else if ((app.btl_chr_flg[a] & 2) != 0) {
                            b = 4;
                            if (app.scr_hensu[269 + a] == 2) {
                                b = 6;
                            }
                            if ((int)app.startbtlaniTime > b) {
                                app.startbtlaniTime = app.btlaniTime = (sbyte)b;
                            }
                            // b is the number of frames elapsed since the attack started, counted
                            // down from startbtlaniTime.
                            b = (int)app.startbtlaniTime - (int)app.btlaniTime;
                            // Variant 3 ignores the timers and cycles b through 0..3 over 8 calls
                            // using ane_btl_ani_cnt.
                            if (app.scr_hensu[269 + a] == 3) {
                                b = (int)app.ane_btl_ani_cnt >> 1;
                                app.ane_btl_ani_cnt++;
                                if (app.ane_btl_ani_cnt >= 8) {
                                    app.ane_btl_ani_cnt = 0;
                                }
                            }
                            // A frame offset of exactly 3 from x flags the hit frame, as at 112.
                            u = attack_ptn_get(app, a, b);
                            if (btl_act_que_tbl[0] == a && u - x == 3) {
                                atk_hit_draw_flg = true;
                            }
                            // The lunge toward the target applies only to a manual attack
                            // (btl_com_dat 1) and only for variants other than 1 and 3.
                            if (!app.atk_auto_flg && app.btl_com_dat == 1 && app.scr_hensu[269 + a] != 1 && app.scr_hensu[269 + a] != 3) {
                                // With other_flg bit 8 set, the reference point is the queue head
                                // when that is an enemy; otherwise it is Attack_Target when that
                                // is an enemy.
                                if ((app.other_flg & 8) != 0) {
                                    if (btl_act_que_tbl[0] >= btl_ply_max) {
                                        // While atk_btl_wait counts down, the distance is split
                                        // into fifths and (5 - wait) of them are applied. Worked:
                                        // a distance of 200 with wait 4 moves 40px, and with wait
                                        // 1 it moves 160px. bg adds a vertical hop from the float
                                        // table scaled by 6.
                                        if ((int)app.startbtlaniTime - (int)app.btlaniTime == 0 && (app.other_flg & 67108864) == 0 && app.atk_btl_wait != 0) {
                                            f += (((int)ChrCenterX[(int)btl_act_que_tbl[0]] - pos_x_get(app, a, (int)ChrCenterX[a]) + (int)app.btl_chr_height[(int)btl_act_que_tbl[0]] * emy_draw_rate_get(app, btl_act_que_tbl[0]) / 200 + 50) / 5 * (5 - (int)app.atk_btl_wait));
                                            // bg is reused to lift the acting player's shadow at
                                            // 211 and 440, so the shadow does not follow the hop.
                                            bg = (int)(fuyuu_pos_ofs[4 - (int)app.atk_btl_wait] * 6);
                                            g += ((int)ChrCenterY[(int)app.Attack_Target] - (int)ChrCenterY[a]) / 5 * (5 - (int)app.atk_btl_wait) + bg;
                                        } else {
                                            f += (int)ChrCenterX[(int)btl_act_que_tbl[0]] - pos_x_get(app, a, (int)ChrCenterX[a]) + (int)app.btl_chr_height[(int)btl_act_que_tbl[0]] * emy_draw_rate_get(app, btl_act_que_tbl[0]) / 200 + 50;
                                            g += (int)ChrCenterY[(int)btl_act_que_tbl[0]] - (int)ChrCenterY[a];
                                        }
                                    }
                                } else if (app.Attack_Target >= btl_ply_max) {
                                    if ((int)app.startbtlaniTime - (int)app.btlaniTime <= 0 && (app.other_flg & 67108864) == 0 && app.atk_btl_wait != 0) {
                                        f += (((int)ChrCenterX[(int)app.Attack_Target] - pos_x_get(app, a, (int)ChrCenterX[a]) + (int)app.btl_chr_height[(int)app.Attack_Target] * emy_draw_rate_get(app, app.Attack_Target) / 200 + 50) / 5 * (5 - (int)app.atk_btl_wait));
                                        bg = (int)(fuyuu_pos_ofs[4 - (int)app.atk_btl_wait] * 6);
                                        g += ((int)ChrCenterY[(int)app.Attack_Target] - (int)ChrCenterY[a]) / 5 * (5 - (int)app.atk_btl_wait) + bg;
                                    } else {
                                        f += (int)ChrCenterX[(int)app.Attack_Target] - pos_x_get(app, a, (int)ChrCenterX[a]) + (int)app.btl_chr_height[(int)app.Attack_Target] * emy_draw_rate_get(app, app.Attack_Target) / 200 + 50;
                                        g += (int)ChrCenterY[(int)app.Attack_Target] - (int)ChrCenterY[a];
                                    }
                                }
                                // Stores the lunge as an offset from the character's center point.
                                // The > 7 / < -20 test at 200 then sees it, and 88 reapplies it
                                // next frame.
                                btl_chr_move_x[a] = (short)((int)f - pos_x_get(app, a, (int)ChrCenterX[a]) + (int)app.btl_scr_ofs_x + (int)app.btl_scr_ofs_x2);
                                btl_chr_move_y[a] = (short)((int)g - (int)ChrCenterY[a]);
                            }
                        } else if (ch != 0) {
                            u = x + 10;
                        } else if ((app.btl_chr_flg[a] & 134285313) != 0) {
                            u = x + 1;
                        } else if ((app.btl_chr_flg[a] & 268435456) != 0) {
                            u = x + 6;
                        } else if (btl_act_que_tbl[0] < btl_ply_max && (app.btl_chr_flg[(int)btl_act_que_tbl[0]] & 8) != 0) {
                            f += 70 * (8 - (int)app.btlaniTime);
                        } else if (app.btl_end_flg) {
                            u = x + 7;
                        } else if (CheckChrWeapon(app, a, 136) != 0 && app.btl_chr_turn[a] == 0) {
                            u = x + 1;
                        } else if ((app.btl_chr_flg[a] & 536870912) != 0) {
                            f += 5;
                        } else if ((app.btl_chr_flg[a] & 4) != 0 && (btl_act_que_tbl[0] != a || !app.act_chr_flg)) {
                            u = x + 4;
                            if (skill_data_tbl[(int)app.btl_chr_skill[a]][1] == 2) {
                                u = x + 5;
                            }
                        } else if ((app.btl_chr_stat[a] & 32256) != 0 || (int)(app.btl_chr_hp_max[a] / 5) > (int)app.btl_chr_hp[a]) {
                            u = x + 9;
                        } else {
                            // Idle animation. Entry 0 of the row is the cycle length, and (sysTim
                            // % len) >> 1 + 1 holds each entry for two ticks. Worked: len 8 at
                            // sysTim 5 reads entry 3.
                            u = x + idling_ptn_tbl[y][((int)(app.sysTim % (int)idling_ptn_tbl[y][0]) >> 1) + 1];
                            cw = 1;
                        }
                        @as = f;
                        aw = g;
                        i = 0;
                        // Anchors the pattern using the center-point pairs stored at (u - 452) *
                        // 2. Patterns handed to these tables must therefore be 452 or above.
                        if (app.btl_chr_vector[a] == 0) {
                            f -= (int)ptn_senter_point[u - 452 << 1];
                        } else {
                            // A mirrored sprite measures its anchor from the right edge, using the
                            // pattern width in the low 16 bits of all_ptn[u*4+2], plus 3.
                            f -= (app.all_ptn[u * 4 + 2] & 65535) - (int)ptn_senter_point[u - 452 << 1] + 3;
                            i = -3;
                        }
                        // The y anchor is the second value of the same pair.
                        g -= (int)ptn_senter_point[(u - 452 << 1) + 1];
                        // A character displaced more than 7px down or 20px left is deferred to the
                        // second pass instead of being drawn now.
                        if ((int)btl_chr_move_y[a] > 7 || (int)btl_chr_move_x[a] < -20) {
                            app.mov_chr_x[a] = (short)f;
                            app.mov_chr_y[a] = (short)g;
                            app.mov_chr_ptn[a] = (short)u;
                        } else if (f < game_disp_width - 95 || app.btl_chr_vector[a] == 0) {
                            // The acting player in phase 2, or a targeted player in phase 6, gets
                            // the highlight lighting; 222 checks the same condition to restore
                            // state afterwards.
                            if (app.btl_pha == 2 && btl_act_que_tbl[0] == a || app.btl_pha == 6 && target_set_chk(app, a) == 1) {
                                nor_3d_init(app, 1);
                                act_cha_light(app);
                            }
                            // Draws the shadow as an 8px-high rounded rect in colour 0. The shadow
                            // table row gives the x offset, y offset and width for the pattern.
                            __setColor(app, 0);
                            if (app.btl_com_dat == 1 && btl_act_que_tbl[0] == a) {
                                // During the acting player's manual attack, subtracting bg keeps
                                // the shadow on the ground under the hop.
                                fillRoundRect(f + (int)btl_kage_data_tbl[u - 452][0], g + (int)btl_kage_data_tbl[u - 452][1] + v - bg, (int)btl_kage_data_tbl[u - 452][2], 8, (int)btl_kage_data_tbl[u - 452][2], 8);
                            } else if (app.btl_chr_vector[a] == 0) {
                                fillRoundRect(f + (int)btl_kage_data_tbl[u - 452][0], g + (int)btl_kage_data_tbl[u - 452][1] + v, (int)btl_kage_data_tbl[u - 452][2], 8, (int)btl_kage_data_tbl[u - 452][2], 8);
                            } else {
                                // For a mirrored sprite the shadow's x offset is measured from the
                                // right edge: width - offset - shadow width.
                                fillRoundRect(f + (app.all_ptn[u * 4 + 2] & 65535) - (int)btl_kage_data_tbl[u - 452][0] - (int)btl_kage_data_tbl[u - 452][2], g + (int)btl_kage_data_tbl[u - 452][1] + v, (int)btl_kage_data_tbl[u - 452][2], 8, (int)btl_kage_data_tbl[u - 452][2], 8);
                            }
                            // trans_mode 4 mirrors the next draw and is reset to 0 right after, so
                            // it never leaks into later draws.
                            if (app.btl_chr_vector[a] != 0) {
                                app.trans_mode = 4;
                            }
                            draw_ptn_img_scale(app, u, f, g, (int)app.all_idx[u], 100, 0);
                            app.trans_mode = 0;
                            if (app.btl_pha == 2 && btl_act_que_tbl[0] == a || app.btl_pha == 6 && target_set_chk(app, a) == 1) {
                                i3d_flush(app);
                                gb_3d_init(app, 1);
                            }
                            nor_3d_init(app, 0);
                        }
                    } else {
                        // A fallen player always uses pose x + 8 with the same shadow table; the
                        // anchor is not mirrored here.
                        u = (int)app.btl_chr_ptn[a] + 8;
                        f -= (int)ptn_senter_point[(u - 452) * 2];
                        g -= (int)ptn_senter_point[(u - 452) * 2 + 1];
                        __setColor(app, 0);
                        if (app.btl_chr_vector[a] == 0) {
                            fillRoundRect(f + (int)btl_kage_data_tbl[u - 452][0], g + (int)btl_kage_data_tbl[u - 452][1] + v, (int)btl_kage_data_tbl[u - 452][2], 8, (int)btl_kage_data_tbl[u - 452][2], 8);
                        } else {
                            fillRoundRect(f + (app.all_ptn[u * 4 + 2] & 65535) - (int)btl_kage_data_tbl[u - 452][0] - (int)btl_kage_data_tbl[u - 452][2], g + (int)btl_kage_data_tbl[u - 452][1] + v, (int)btl_kage_data_tbl[u - 452][2], 8, (int)btl_kage_data_tbl[u - 452][2], 8);
                        }
                        if (app.btl_chr_vector[a] != 0) {
                            app.trans_mode = 4;
                        }
                        draw_ptn_img_scale(app, u, f, g, (int)app.all_idx[u], 100, 0);
                        app.trans_mode = 0;
                    }
                    // In phases 6 and 7, a selectable region 11 + a is registered over the
                    // pattern's bounds.
                    if (app.btl_pha == 6 || app.btl_pha == 7) {
                        sys_key_req(11 + a, f, g, (int)get_ptn_width(app, u), (int)get_ptn_height(app, u), 1, 2);
                    }
                    // non_draw_count[a][1] counts down on frames the player is drawn, and [a][0]
                    // counts down on frames the player is hidden (261).
                    if (non_draw_count[a][1] != 0) {
                        non_draw_count[a][1]--;
                    }
                    b = 0;
                    // Draws 9 minus status counter 16 above the head, only while flag bit 67108864
                    // is set, the scroll has settled and the phase is not 19 or 4.
                    if ((app.btl_chr_flg[a] & 67108864) != 0 && app.btl_pha != 19 && app.btl_pha != 4 && app.btl_scr_ofs_x == app.btl_scr_ofs_x_sub) {
                        // In phase 6 the number is drawn only when the current skill's column 3 is
                        // not 1 and its column 11 is not -2.
                        if (app.btl_pha != 6 || skill_data_tbl[app.skillIdxSta][3] != 1 && skill_data_tbl[app.skillIdxSta][11] != -2) {
                            if (btl_chr_move_y[a] <= 7) {
                                f = pos_x_get(app, a, (int)btl_chr_down_x[a]) + app.btl_scr_ofs_x + app.btl_scr_ofs_x2;
                                g = (int)btl_chr_down_y[a] - z;
                                draw_kazu_img(app, 9 - app.btl_chr_stat_counter[a][16], 1, f - 3, g - 5 - b, 0, 1);
                            }
                        }
                    }
                } else if (non_draw_count[a][0] != 0) {
                    non_draw_count[a][0]--;
                }
                // Flushes this slot's layer-3 effects right after the character, except when it
                // was deferred by a downward offset above 7.
                if (btl_chr_move_y[a] <= 7) {
                    draw_req_effect(3, a);
                    i3d_flush(app);
                    draw_counter = 0;
                }
            } else {
                // Enemy path: the left edge is down_x minus half the width scaled by the draw rate
                // percent. Worked: width 120 at rate 50 sits 30px left of down_x. The top is
                // down_y minus the scaled height.
                f = (int)btl_chr_down_x[a] - ((int)app.btl_chr_width[a] >> 1) * emy_draw_rate_get(app, a) / 100 + (int)btl_chr_move_x[a] + app.btl_scr_ofs_x + app.btl_scr_ofs_x2;
                g = (int)btl_chr_down_y[a] - (int)app.btl_chr_height[a] * emy_draw_rate_get(app, a) / 100 + (int)btl_chr_move_y[a];
                if (app.btl_chr_hp[a] > 0) {
                    // With btl_moji_flg bit 2 set, the last living enemy in the queue slides left
                    // by 150px per remaining btlaniTime frame.
                    if ((app.btl_moji_flg & 2) != 0 && btl_act_que_tbl[app.btl_chr_max - app.btl_chr_death - 1] == a) {
                        f -= (int)app.btlaniTime * 150;
                    } else if ((app.other_flg & 4294967296) != 0 && btl_act_que_tbl[app.btl_chr_max - app.btl_chr_death - 1] == a) {
                        @as = ((int)btl_chr_down_x[a] - (int)btl_chr_down_x[(int)app.Attack_Target]) * -1 / 5 + app.btl_scr_ofs_x + app.btl_scr_ofs_x2;
                        aw = ((int)btl_chr_down_y[a] - (int)btl_chr_down_y[(int)app.Attack_Target]) * -1 / 5;
                        f += @as * 10 - @as * ((int)app.startbtlaniTime - (int)app.btlaniTime);
                        g += aw * 10 - aw * ((int)app.startbtlaniTime - (int)app.btlaniTime);
                    }
                    // The damage shake applies only when the low 15 bits of monster data column 6
                    // are zero; it uses the opposite r phase from players.
                    if (app.draw_dam_num_chk && dam_draw_now_chk(app, a) != 0 && (app.monster_dat_tbl[a - btl_ply_max][6] & 32767) == 0) {
                        g++;
                        if (r == 0) {
                            f--;
                        } else {
                            f++;
                        }
                    }
                    // A targeted enemy in phase 7 is highlighted, restored at 312.
                    if (app.btl_pha == 7 && target_set_chk(app, a) == 1) {
                        nor_3d_init(app, 1);
                        act_cha_light(app);
                    }
                    u = app.btl_chr_ptn[a];
                    // An enemy with a move offset is deferred; a still one gets the float, unless
                    // flg2 mask 33554434 is set.
                    if ((app.btl_chr_flg[a] & 8) == 0) {
                        if (btl_chr_move_x[a] != 0 || btl_chr_move_y[a] != 0) {
                            app.mov_chr_x[a] = (short)f;
                            app.mov_chr_y[a] = (short)g;
                            app.mov_chr_ptn[a] = (short)u;
                        } else {
                            h = g;
                            if ((app.btl_chr_flg2[a] & 4) != 0 && (app.btl_chr_flg2[a] & 33554434) == 0) {
                                h += (int)by;
                            }
                            // dam_tenmetu_flg skips exactly one draw and clears itself. Set on odd
                            // damage-animation frames at 706, it makes the enemy blink.
                            if (!app.dam_tenmetu_flg[a - btl_ply_max]) {
                                emy_draw_ptn_sub(app, a, u, (int)app.btl_chr_img_idx[a], f, h, 0);
                            } else {
                                app.dam_tenmetu_flg[a - btl_ply_max] = false;
                            }
                        }
                    } else {
                        // With flag bit 8 set, the exit slide moves the enemy 100px left per frame
                        // counted from 5.
                        emy_draw_ptn_sub(app, a, u, (int)app.btl_chr_img_idx[a], f - 100 * (5 - (int)app.btlaniTime), g, 0);
                    }
                    if (app.btl_pha == 7 && target_set_chk(app, a) == 1) {
                        i3d_flush(app);
                        gb_3d_init(app, 1);
                    }
                    nor_3d_init(app, 0);
                } else if ((app.btl_chr_flg[a] & 1073741824) != 0) {
                    b = (int)app.btldeathTime;
                    if ((int)app.double_atk_death_time >= 0) {
                        app.btldeathTime = app.double_atk_death_time;
                    }
                    i = emy_draw_rate_get(app, a);
                    // The shadow is removed unless any flg2 bit in mask 301990914 is set.
                    if ((app.btl_chr_flg2[a] & 301990914) == 0) {
                        draw_kage_delete(app, f, g, (int)app.btl_chr_width[a], a);
                    }
                    // Lighting dims with the death timer: 1500 - (5 - t) * 300. Worked: t 5 gives
                    // 1500, t 1 gives 300, and t <= 0 gives 0.
                    if (!app.kibako_open_flg || (app.monster_dat_tbl[a - (btl_ply_max - app.keep_mon_num)][6] & 16384) == 0) {
                        if ((int)app.btldeathTime <= 0) {
                            gb_3d_light(app, 0);
                        } else {
                            gb_3d_light(app, 1500 - (5 - (int)app.btldeathTime) * 300);
                        }
                        app.tex_draw_mode = 1;
                    }
                    if ((app.btl_chr_flg2[a] & 33554432) == 0) {
                        cx = cy = 0;
                        // emy_wep_set is called before (mode 0) and after (mode 1) the body draw,
                        // so its two layers sandwich the sprite.
                        emy_wep_set(app, a, (int)app.btl_emy_no[a - btl_ply_max], f + (int)app.btl_emy_pos_ofs[a - btl_ply_max][0], g + (int)app.btl_emy_pos_ofs[a - btl_ply_max][1], 0, 1, 0);
                        if (app.btl_chr_vector[a] != 0) {
                            app.trans_mode = 4;
                        }
                        // Monster type 6 gets a fixed offset when scr_hensu[519] is 95 or 89.
                        if (app.monster_dat_tbl[a - btl_ply_max][1] == 6) {
                            if (app.scr_hensu[519] == 95 || app.scr_hensu[519] == 89) {
                                cx -= 80;
                                cy += 11;
                            }
                        }
                        draw_chr_delete(app, (int)app.btl_chr_ptn[a], f + (int)app.btl_emy_pos_ofs[a - btl_ply_max][0] + cx, g + (int)app.btl_emy_pos_ofs[a - btl_ply_max][1] + cy, (int)app.btl_chr_img_idx[a], i, (int)btl_chr_top_y[a], (int)btl_chr_down_y[a] - (int)btl_chr_top_y[a]);
                        app.trans_mode = 0;
                        emy_wep_set(app, a, (int)app.btl_emy_no[a - btl_ply_max], f + (int)app.btl_emy_pos_ofs[a - btl_ply_max][0], g + (int)app.btl_emy_pos_ofs[a - btl_ply_max][1], 1, 1, 0);
                    }
                    // Once the fade ends, flag bit 32 is cleared and the timer is clamped to 0.
                    if ((int)app.btldeathTime <= 0) {
                        app.btl_chr_flg[a] &= -33;
                        app.btldeathTime = 0;
                    }
                    // double_atk_death_time drops by 1 per frame, or by 4 in auto battle; in auto,
                    // going negative also clears bit 32.
                    if ((int)app.double_atk_death_time >= 0) {
                        app.double_atk_death_time--;
                        if (app.btl_auto_flg) {
                            app.double_atk_death_time -= 3;
                            if ((int)app.double_atk_death_time < 0) {
                                app.btl_chr_flg[a] &= -33;
                            }
                        }
                        app.btldeathTime = (sbyte)b;
                    }
                    // Restores the baseline 3D state and texture mode after the fade draw.
                    i3d_flush(app);
                    gb_3d_init(app, 1);
                    app.tex_draw_mode = 0;
                }
                // Records the enemy's final screen position. The HP bar, the status number and the
                // second pass all read it.
                app.mov_chr_x[a] = (short)f;
                app.mov_chr_y[a] = (short)g;
                // For the exit slide the recorded x steps 150px per frame, not the 100px used for
                // the draw at 310.
                if ((app.btl_chr_flg[a] & 8) != 0) {
                    app.mov_chr_x[a] = (short)(f - 150 * (5 - (int)app.btlaniTime));
                }
                // Effects are flushed here only for an enemy that is not moving and when
                // scr_hensu[519] is neither 89 nor 95.
                if ((int)btl_chr_move_x[a] == 0 && (int)btl_chr_move_y[a] == 0 && app.scr_hensu[519] != 89 && app.scr_hensu[519] != 95) {
                    draw_req_effect(3, a);
                    i3d_flush(app);
                    draw_counter = 0;
                }
            }
            // Draws pattern 324 while btl_ref_draw_time[a] counts down. (sysTim & 2) >> 1 bobs it
            // by 1px every two ticks.
            if ((app.btl_chr_flg[a] & 8192) != 0 || (app.btl_chr_flg2[a] & 16384) != 0) {
                if ((int)app.btl_ref_draw_time[a] != 0) {
                    u = 324;
                    // Player placement: shifted left by half the icon width plus a quarter of the
                    // character's width, minus 4, at half the pattern's height less 4.
                    i = (((app.all_ptn[u * 4 + 2] & 65535) >> 1) + ((int)app.btl_chr_width[a] >> 2)) * -1 + 4;
                    b = ((int)app.btl_chr_height[a] >> 1) - 4;
                    if (a < btl_ply_max) {
                        v = -6;
                        b = ((app.all_ptn[(int)app.btl_chr_ptn[a] * 4 + 3] & 65535) >> 1) - 4;
                    } else {
                        v = 0;
                        if ((app.btl_chr_flg2[a] & 4194304) != 0) {
                            v = -10;
                        }
                        // Enemy placement: right-aligned to the scaled width and drawn mirrored,
                        // with fixed offsets for btl_emy_no 0 and 1.
                        i = (int)app.btl_chr_width[a] * emy_draw_rate_get(app, a) / 100 - (app.all_ptn[u * 4 + 2] & 65535);
                        app.trans_mode = 4;
                        if (app.btl_emy_no[a - btl_ply_max] == 0 || app.btl_emy_no[a - btl_ply_max] == 1) {
                            v -= 30;
                            b -= 58;
                        }
                    }
                    draw_ptn(app, u, f + v + i, g + b + ((app.sysTim & 2) >> 1));
                    app.trans_mode = 0;
                    // One tick of the icon timer per drawn frame.
                    app.btl_ref_draw_time[a]--;
                }
            }
        }
        // Second pass, with the same slot order as the first, so deferred moving characters are
        // drawn over everything drawn earlier.
        for (w = 0; w < 12; w++) {
            a = 0;
            while (a < btl_ply_max) {
                if (app.btl_chr_area[a] == w) {
                    break;
                }
                a++;
            }
            if (a == btl_ply_max) {
                if (w >= 6) {
                    a = btl_ply_max;
                    while (a < app.btl_chr_max) {
                        if (app.btl_chr_area[a] == 6 + (w - 6 & 1) * 3 + (w - 6 >> 1)) {
                            break;
                        }
                        a++;
                    }
                } else {
                    continue;
                }
            }
            if (a == app.btl_chr_max) {
                continue;
            }
            // Only characters deferred this frame have a pattern other than -1 here.
            if ((int)app.mov_chr_ptn[a] != -1 && (app.btl_chr_flg[a] & 524288) == 0) {
                if (a < btl_ply_max) {
                    x = (int)app.btl_chr_ptn[a];
                    y = app.scr_hensu[269 + a];
                    v = 0;
                    // mov_chr_y already includes the float from 94, so v = -by puts the shadow
                    // back on the ground.
                    if ((app.btl_chr_flg2[a] & 4) != 0) {
                        v = (int)(by * -1);
                    }
                    // The shadow is skipped while an eishou effect buffer is active for this
                    // player.
                    if (app.eishou_efe_buf_keep[a] == -1 || efe_buff_data_efe_no[(int)app.eishou_efe_buf_keep[a]] == -1) {
                        __setColor(app, 0);
                        if (app.btl_com_dat == 1 && btl_act_que_tbl[0] == a) {
                            fillRoundRect((int)app.mov_chr_x[a] + (int)btl_kage_data_tbl[(int)app.mov_chr_ptn[a] - 452][0], (int)app.mov_chr_y[a] - bg + (int)btl_kage_data_tbl[(int)app.mov_chr_ptn[a] - 452][1] + v, (int)btl_kage_data_tbl[(int)app.mov_chr_ptn[a] - 452][2], 8, (int)btl_kage_data_tbl[(int)app.mov_chr_ptn[a] - 452][2], 8);
                        } else if (app.btl_chr_vector[a] == 0) {
                            fillRoundRect((int)app.mov_chr_x[a] + (int)btl_kage_data_tbl[(int)app.mov_chr_ptn[a] - 452][0], (int)app.mov_chr_y[a] + (int)btl_kage_data_tbl[(int)app.mov_chr_ptn[a] - 452][1] + v, (int)btl_kage_data_tbl[(int)app.mov_chr_ptn[a] - 452][2], 8, (int)btl_kage_data_tbl[(int)app.mov_chr_ptn[a] - 452][2], 8);
                        } else {
                            fillRoundRect((int)app.mov_chr_x[a] + (app.all_ptn[(int)app.mov_chr_ptn[a] * 4 + 2] & 65535) - (int)btl_kage_data_tbl[(int)app.mov_chr_ptn[a] - 452][0] - (int)btl_kage_data_tbl[(int)app.mov_chr_ptn[a] - 452][2], (int)app.mov_chr_y[a] + (int)btl_kage_data_tbl[(int)app.mov_chr_ptn[a] - 452][1] + v, (int)btl_kage_data_tbl[(int)app.mov_chr_ptn[a] - 452][2], 8, (int)btl_kage_data_tbl[(int)app.mov_chr_ptn[a] - 452][2], 8);
                        }
                    }
                    if (app.btl_chr_vector[a] != 0) {
                        app.trans_mode = 4;
                    }
                    // While the battle scroll is still moving, drawTex3D_old is used, with
                    // trans_mode / 4 (0 or 1) as its mirror argument.
                    if (app.btl_scr_ofs_x != app.btl_scr_ofs_x_sub) {
                        drawTex3D_old(app, (int)app.mov_chr_ptn[a], (int)app.mov_chr_x[a], (int)app.mov_chr_y[a], 0, 0, 100, 0, app.trans_mode / 4, -1);
                    } else {
                        draw_ptn_img_scale(app, (int)app.mov_chr_ptn[a], (int)app.mov_chr_x[a], (int)app.mov_chr_y[a], (int)app.all_idx[(int)app.mov_chr_ptn[a]], 100, 0);
                    }
                    // While atk_btl_wait is nonzero, the drawn pattern and position are saved in
                    // atk_btl_dat_keep[0].
                    if (app.atk_btl_wait != 0) {
                        app.atk_btl_dat_keep[0][0] = app.mov_chr_ptn[a];
                        app.atk_btl_dat_keep[0][1] = app.mov_chr_x[a];
                        app.atk_btl_dat_keep[0][2] = app.mov_chr_y[a];
                    }
                    app.trans_mode = 0;
                } else if (!app.dam_tenmetu_flg[a - btl_ply_max]) {
                    emy_draw_ptn_sub(app, a, (int)app.mov_chr_ptn[a], (int)app.btl_chr_img_idx[a], (int)app.mov_chr_x[a], (int)app.mov_chr_y[a], 0);
                } else {
                    app.dam_tenmetu_flg[a - btl_ply_max] = false;
                }
                // Clearing the pattern ends the deferral, so the next frame starts clean even
                // apart from the reset at 18.
                app.mov_chr_ptn[a] = -1;
                draw_req_effect(3, a);
                i3d_flush(app);
                draw_counter = 0;
            }
        }
        // btlemyTime counts down one per frame. At values 3 and 1 the acting enemy, or an enemy
        // Attack_Target under other_flg bit 8, gets the blink effect.
        if (app.btlemyTime != 0) {
            if (app.btlemyTime == 1 || app.btlemyTime == 3) {
                if (btl_act_que_tbl[0] >= btl_ply_max) {
                    EMY_BLINK_EFE(app, (int)btl_act_que_tbl[0], false);
                } else if ((app.other_flg & 8) != 0 && app.Attack_Target >= btl_ply_max) {
                    EMY_BLINK_EFE(app, (int)app.Attack_Target, false);
                }
            }
            app.btlemyTime--;
        }
        // Flushes the pending 3D draws before tag_sel_draw.
        i3d_flush(app);
        tag_sel_draw(app);
        // HP bars and status numbers are drawn only after the scroll has settled, for enemies
        // alive or still fading out.
        if (app.btl_scr_ofs_x == app.btl_scr_ofs_x_sub) {
            a = btl_ply_max;
            while (a < app.btl_chr_max) {
                if (app.btl_chr_hp[a] > 0 || (app.btl_chr_flg[a] & 1073741824) != 0) {
                    // Phases 2..7 and anything above 10 qualify; phase 13 only counts with
                    // dam_bar_write_flg set.
                    if (app.btl_pha > 1 && app.btl_pha < 8 && app.btl_pha != 9 && app.btl_pha != 8 || app.btl_pha > 10 && (app.btl_pha != 13 || app.dam_bar_write_flg[a - btl_ply_max])) {
                        if (app.dam_bar_write_flg[a - btl_ply_max] || app.btl_auto_flg || ((app.btl_chr_flg[(int)btl_act_que_tbl[0]] & 4) == 0 && app.btl_pha != 5 && app.btl_pha != 19 && app.btl_pha != 4 && app.btl_pha != 14 && app.btl_pha != 20 && app.btl_pha != 21 || (app.btl_pha == 6 || app.btl_pha == 7))) {
                            // During a player's phase 2, bars appear only in auto battle or during
                            // a combo.
                            if (btl_act_que_tbl[0] >= btl_ply_max || app.btl_pha != 2 || app.btl_auto_flg || app.bcombo_ply_flg) {
                                if (btl_act_que_tbl[0] < btl_ply_max || app.btl_auto_flg || app.dam_bar_write_flg[a - btl_ply_max]) {
                                    g = app.mov_chr_y[a];
                                    // Bars for enemies shorter than 60 are nudged 8px lower.
                                    if ((int)app.btl_chr_height[a] < 60) {
                                        g += 8;
                                    }
                                    emy_hp_bar_draw(app, a, (int)app.mov_chr_x[a], (int)g);
                                }
                            }
                        }
                    }
                    // The status number is clamped to y 63 or below the top, and centered on the
                    // scaled width.
                    if ((app.btl_chr_flg[a] & 1048576) == 0 && (app.btl_chr_flg[a] & 67108864) != 0) {
                        g = (int)app.mov_chr_y[a] + 2;
                        if (g < 63) {
                            g = 63;
                        }
                        draw_kazu_img(app, 9 - app.btl_chr_stat_counter[a][16], 1, (int)app.mov_chr_x[a] - 6 + (int)app.btl_chr_width[a] / 2 * emy_draw_rate_get(app, a) / 100, g, 0, 1);
                    }
                }
                a++;
            }
        }
        // Final layer-3 effect flush for the frame.
        if (!app.btl_result_flg) {
            draw_3d_flg = false;
            draw_req_effect(3, 500);
            i3d_flush(app);
            draw_counter = 0;
        }
        // Phase 4 dispatches on btl_effect.
        if (app.btl_pha == 4) {
            int ed = app.btl_effect;
            switch (ed) {
            // Effect 24 just waits out btlaniTime and then moves to phase 5.
            case 24:
                if ((int)app.btlaniTime != 0) {
                    app.btlaniTime--;
                }
                if ((int)app.btlaniTime <= 0) {
                    app.btl_pha = 5;
                }
                break;
            // Effects 13/14/20 draw once per entry in the target set. Attack_Target is rewritten
            // for each entry because btl_efe_draw reads it.
            case 13:
            case 14:
            case 20:
                i = 0;
                a = 0;
                while (a < (int)app.tag_set_idx_max) {
                    if ((int)app.btl_tag_set_tbl[a] != -1) {
                        y = (int)app.Attack_Target;
                        b = app.Attack_Target = app.btl_tag_set_tbl[a];
                        // Weapons 91/115 on the target spread the draw to every enemy passing
                        // zen_tag_chk. The queue head is swapped to each one in turn and restored
                        // afterwards.
                        if ((app.other_flg & 8) != 0 && (CheckChrWeapon(app, (int)app.Attack_Target, 91) != 0 || CheckChrWeapon(app, (int)app.Attack_Target, 115) != 0)) {
                            x = (int)btl_act_que_tbl[0];
                            v = btl_ply_max;
                            while (v < app.btl_chr_max) {
                                if (zen_tag_chk(app, v) != 0) {
                                    btl_act_que_tbl[0] = (short)v;
                                    btl_efe_draw(app, (int)b);
                                }
                                v++;
                            }
                            btl_act_que_tbl[0] = (short)x;
                        } else if ((app.other_flg & 8) != 0 && (CheckChrWeapon(app, (int)app.Attack_Target, 97) != 0 || CheckChrWeapon(app, (int)app.Attack_Target, 142) != 0)) {
                            x = (int)btl_act_que_tbl[0];
                            v = btl_ply_max;
                            while (v < app.btl_chr_max) {
                                if ((int)btl_chr_pos[x] == (int)btl_chr_pos[v] || (int)app.btl_chr_size[v] == 4) {
                                    if ((int)app.btl_chr_hp[v] > 0 && (app.btl_chr_flg[v] & 131072) == 0) {
                                        btl_act_que_tbl[0] = (short)v;
                                        btl_efe_draw(app, (int)b);
                                    }
                                }
                                v++;
                            }
                            btl_act_que_tbl[0] = (short)x;
                        } else {
                            btl_efe_draw(app, (int)b);
                        }
                        // i counts targets drawn. If the actor holds any of the spreading weapons,
                        // Attack_Target is restored and only the first target is processed.
                        i++;
                        if ((app.other_flg & 8) != 0) {
                            if (CheckChrWeapon(app, (int)btl_act_que_tbl[0], 91) != 0 || CheckChrWeapon(app, (int)btl_act_que_tbl[0], 97) != 0 || CheckChrWeapon(app, (int)btl_act_que_tbl[0], 115) != 0 || CheckChrWeapon(app, (int)btl_act_que_tbl[0], 142) != 0) {
                                app.Attack_Target = (short)y;
                                break;
                            }
                        }
                    }
                    a++;
                }
                // When no targets remain, the phase goes to 19.
                if (i == 0) {
                    app.btl_pha = 19;
                }
                atk_hit_draw_flg = false;
                break;
            // Effect 21: flag bit 8 drives the exit slide while btlaniTime runs. At zero the
            // acting character is removed from the battle.
            case 21:
                if ((int)app.btlaniTime != 0) {
                    app.btl_chr_flg[(int)btl_act_que_tbl[0]] |= 8;
                } else {
                    // The queue shifts left by one after death is incremented. Worked: with 8
                    // characters and death now 1, indices 0..6 take 1..7.
                    area_data_del(app, (int)btl_act_que_tbl[0]);
                    app.btl_mst_max--;
                    app.btl_chr_death++;
                    app.btl_chr_hp[(int)btl_act_que_tbl[0]] = 0;
                    app.btl_chr_flg[(int)btl_act_que_tbl[0]] = 0;
                    app.btl_chr_flg2[(int)btl_act_que_tbl[0]] &= -2126507006;
                    app.btl_chr_stat[(int)btl_act_que_tbl[0]] = 0;
                    if ((int)btl_chr_pos[(int)btl_act_que_tbl[0]] == 0) {
                        app.forward_cnt--;
                    } else {
                        app.back_cnt--;
                    }
                    btl_emy_pos_chg_chk(app);
                    a = 0;
                    while (a < app.btl_chr_max - app.btl_chr_death) {
                        btl_act_que_tbl[a] = btl_act_que_tbl[a + 1];
                        a++;
                    }
                    // With no enemies left apart from treasure, the phase goes to 5; otherwise the
                    // next turn starts at phase 1 with all bar flags cleared.
                    if (app.btl_mst_max - app.takara_num == 0) {
                        app.btl_pha = 5;
                        app.other_flg |= 32;
                    } else {
                        app.btl_pha = 1;
                        app.act_chr_flg = false;
                        a = btl_ply_max;
                        while (a < app.btl_chr_max) {
                            app.dam_bar_write_flg[a - btl_ply_max] = false;
                            a++;
                        }
                    }
                }
                break;
            // The end of a skill effect is checked per target when btl_moji_flg bits 1 and 2 are
            // clear. v keeps the latest nonzero result, but once it is 2 it stays 2.
            default:
                i = 0;
                if ((app.btl_moji_flg & 3) == 0) {
                    v = w = 0;
                    a = 0;
                    while (a < app.tag_set_idx_max) {
                        if ((int)app.btl_tag_set_tbl[a] != -1) {
                            b = app.Attack_Target = app.btl_tag_set_tbl[a];
                            i = skill_effect_draw_end(app, app.Attack_Target);
                            // The last nonzero result picks the sound: 1 plays 0 and 2 plays 14.
                            if (i != 0 && v != 2) {
                                v = i;
                            }
                            w++;
                        }
                        a++;
                    }
                    // w now counts targets. With none left and no battle effect active, the phase
                    // advances to 19.
                    if (w == 0) {
                        if (app.battle_efe_idx == -1 || efe_buff_data_efe_no[(int)app.battle_efe_idx] == -1) {
                            app.btl_pha = 19;
                        }
                    }
                }
                if (v == 1) {
                    snd_req_sub(app, 0, 1);
                } else if (v == 2) {
                    snd_req_sub(app, 14, 1);
                }
                v = i = 0;
                break;
            }
        } else if (app.btl_pha == 20) {
            i = 0;
            a = 0;
            while (a < app.tag_set_idx_max) {
                if (app.btl_tag_set_tbl[a] != -1) {
                    stat_chg_draw(app, app.btl_tag_set_tbl[a]);
                    i++;
                }
                a++;
            }
            // btlaniTime only counts down while btl_move_wait is zero or below.
            if ((int)app.btl_move_wait <= 0) {
                app.btlaniTime--;
            }
            if (i == 0) {
                app.btl_pha = 19;
            }
        } else if (app.btl_pha == 6) {
            if ((int)app.skillIdxSta >= 94 || skill_data_tbl[app.skillIdxSta][3] != 1 && skill_data_tbl[app.skillIdxSta][11] != -2) {
                btl_stat_ptn_draw(app, 0);
            }
        } else if (app.btl_pha == 7) {
            btl_stat_ptn_draw(app, 0);
        } else if (app.btl_scr_ofs_x == 0) {
            a = 0;
            while (a < 6) {
                if ((int)app.stat_icon_draw_time[a] != 0) {
                    break;
                }
                a++;
            }
            if (a != 6) {
                btl_stat_ptn_draw(app, 1);
            }
        }
        // Damage animation: for each living character that has a pending damage request after
        // stan_chk_dam_idx, with a nonzero value or count.
        if ((int)app.dam_ani_time != 0) {
            gb_3d_init(app, 1);
            a = 0;
            while (a < app.btl_chr_max) {
                if ((int)app.btl_chr_hp[a] > 0) {
                    // b stops at the first matching request, and reaching dam_req_idx_max means
                    // nothing is pending.
                    b = (int)app.stan_chk_dam_idx + 1;
                    while (b < (int)app.dam_req_idx_max) {
                        if (a == (int)app.req_dam_tbl[b][0] && ((int)app.req_dam_tbl[b][2] != 0 || (int)app.req_dam_tbl_num[b] != 0)) {
                            break;
                        }
                        b++;
                    }
                    if (b != (int)app.dam_req_idx_max) {
                        i = a;
                        // A reflected hit is shown on the acting character instead.
                        if (reflect_chk(app, i) != 0) {
                            i = (int)btl_act_que_tbl[0];
                        }
                        if (app.btl_com_dat != 1) {
                            if ((int)app.dam_ani_time == 3 || app.btl_auto_flg && (int)app.dam_ani_time == 4) {
                                snd_req_sub(app, 0, 1);
                            }
                        }
                        // A hit on a player ends the animation at once. An enemy hit sets the
                        // blink flag on odd frames unless that enemy is the one currently moving.
                        if (i < btl_ply_max) {
                            app.dam_ani_time = 0;
                        } else if ((int)app.dam_ani_time % 2 == 1) {
                            if (!app.chr_move_flg || i != (int)btl_act_que_tbl[0]) {
                                app.dam_tenmetu_flg[i - btl_ply_max] = true;
                            }
                        }
                    }
                }
                a++;
            }
            i3d_flush(app);
            // One tick per frame; auto battle cuts the animation to 0.
            app.dam_ani_time--;
            if (app.btl_auto_flg) {
                app.dam_ani_time = 0;
            }
        }
        // Phases 4 and 17 advance the timers, except while an enemy's effect 11 is waiting on
        // btlemyTime outside auto battle.
        if (app.btl_pha == 4 || app.btl_pha == 17) {
            if (app.btlemyTime == 0 || btl_act_que_tbl[0] < btl_ply_max || app.btl_effect != 11 || app.btl_auto_flg) {
                // atk_btl_wait counts down first; btlaniTime only runs once it reaches 0.
                if (app.atk_btl_wait != 0) {
                    app.atk_btl_wait--;
                }
                if (app.atk_btl_wait == 0) {
                    // In conversation, auto battle doubles the speed. Input bit 1024 skips to 0
                    // once 10 frames have elapsed, and a negative value is clamped to 0.
                    if (0 < (int)app.btlaniTime && (int)app.btl_move_wait <= 0) {
                        app.btlaniTime--;
                        if (app.kaiwa_flg) {
                            if (app.btl_auto_flg) {
                                app.btlaniTime--;
                            }
                            if ((int)app.startbtlaniTime - (int)app.btlaniTime >= 10 && (app.joyTrg & 1024L) != 0L || (int)app.btlaniTime < 0) {
                                app.btlaniTime = 0;
                            }
                        }
                    }
                    // btlaniTime2 stops at -1.
                    if (-1 < (int)app.btlaniTime2) {
                        app.btlaniTime2--;
                    }
                }
            }
        }
        // The combo counter shows from 2 upward and is positioned within a 640-wide area centered
        // on the display.
        if (1 < (int)app.skl_combo_draw_num) {
            a = 0;
            draw_ptn(app, 220, (game_disp_width - 640) / 2 + 578, 19);
            if ((int)app.skl_combo_draw_num < 0) {
                // The start x moves left 11px per extra digit. Worked: 3 digits start at 542
                // instead of 564. The last argument grows with the magnitude.
                draw_btl_kazu_img(app, (int)app.skl_combo_draw_num, 1, (game_disp_width - 640) / 2 + 564 - (kazu_keta_get(app, (int)app.skl_combo_draw_num) - 1) * 11, 175, 0, 0);
            } else if ((int)app.skl_combo_draw_num < 10) {
                draw_btl_kazu_img(app, (int)app.skl_combo_draw_num, 1, (game_disp_width - 640) / 2 + 564 - (kazu_keta_get(app, (int)app.skl_combo_draw_num) - 1) * 11, 175, 1, 0);
            } else if ((int)app.skl_combo_draw_num < 100) {
                draw_btl_kazu_img(app, (int)app.skl_combo_draw_num, 1, (game_disp_width - 640) / 2 + 564 - (kazu_keta_get(app, (int)app.skl_combo_draw_num) - 1) * 11, 175, 2, 0);
            } else {
                draw_btl_kazu_img(app, (int)app.skl_combo_draw_num, 1, (game_disp_width - 640) / 2 + 564 - (kazu_keta_get(app, (int)app.skl_combo_draw_num) - 1) * 11, 175, 3, 0);
            }
        }
        // que_tbl_move_chk(app, 1) runs after all drawing.
        que_tbl_move_chk(app, 1);
        // pt_mov_idx cycles 0, 1, 2.
        app.pt_mov_idx++;
        if ((int)app.pt_mov_idx >= 3) {
            app.pt_mov_idx = 0;
        }
    }
}
