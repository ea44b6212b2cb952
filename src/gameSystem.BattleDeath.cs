/*
 * Takes a combatant out of battle at zero HP and sets up per-combatant traits. Slots below
 * btl_ply_max are party members and the rest are monsters. btl_death_set clears the slot through
 * btl_chr_clear and drops it from the action queue through btl_que_chr_del. For monsters it also
 * adds experience, gold, skill points and items to the app's battle totals, then runs
 * enemy-specific and script-variable side effects, and it can recurse to kill every other monster.
 * jskill_chk sets flags and status counters that btl_death_set later reads or puts back, such as
 * flg2 bit 4 paired with the stat high bit.
 */
using UnityEngine;

public partial class gameSystem {

    /// <summary>
    /// Kills slot idx and applies every side effect of that death. With mode 0, a monster flagged
    /// in monster_dat_tbl may open a chest instead of dying. The slot must still be in
    /// btl_act_que_tbl, because queue removal searches for it without a bound.
    /// </summary>
    void btl_death_set(GameLib app, int idx, int mode)
    {
        int i2 = 0;
        int num2 = 1;
        int num3 = 1;
        int num4 = 1;
        bool itemDropped = false;
        bool noRewards = false;
        bool wasFloating = false;
        bool commonDropped = false;
        bool rareRoll = false;
        // flg2 bit 4 is read here for monsters because btl_chr_clear masks btl_chr_flg2 with a
        // value that drops bit 4. It is put back at the end together with the stat high bit, the
        // same pair jskill_chk sets.
        if(idx >= btl_ply_max && (app.btl_chr_flg2[idx] & 4) != 0) {
            wasFloating = true;
        }
        // When the dying slot is at the head of the queue, it is the current actor, so its combo,
        // auto and second-action flags are cleared.
        if(idx == btl_act_que_tbl[0]) {
            app.other_flg |= KEY_DIR_3;
            app.bcombo_ply_flg = false;
            app.auto_kinshi_flg = false;
            app.action_two_flg[idx] = false;
        }
        // Bit 33554432 is saved before clearing for the same reason as wasFloating. It also
        // suppresses all rewards below.
        if((app.btl_chr_flg[idx] & 33554432) != 0) {
            noRewards = true;
        }
        // The held effect handle is killed and set to -1 so it is not killed again later.
        efe_kill(app.edri_efe_buf_keep[idx]);
        app.edri_efe_buf_keep[idx] = -1;
        // Monster data for this check is indexed with idx - (btl_ply_max - keep_mon_num), which is
        // a different offset from the idx - btl_ply_max used by the reward code below.
        if(mode == 0 && idx >= btl_ply_max && (app.monster_dat_tbl[idx - (btl_ply_max - app.keep_mon_num)][KEY_DIR_6] & SYS_KEY_BUTTON_ON) != 0) {
            // Below enemy number 130, the first such monster to die opens a chest instead. It
            // keeps 1 HP, the kibako state points at it, and the method returns before any death
            // bookkeeping. Once kibako_open_flg is set, later ones fall through and die normally.
            if(app.btl_emy_no[idx - (btl_ply_max - app.keep_mon_num)] < 130) {
                if(!app.kibako_open_flg) {
                    get_takara_set(app, idx, 0);
                    app.btl_chr_hp[idx] = 1;
                    app.kibako_open_flg = true;
                    app.kibako_set_flg = false;
                    app.kibako_idx = (sbyte)idx;
                    return;
                }
            }
            else {
                // From 130 up the monster dies normally. The all_ptn entry is set to twice the
                // value two entries later (12 becomes 24), and takara_num is reset.
                app.all_ptn[app.btl_chr_ptn[idx] * 4] = (short)(app.all_ptn[app.btl_chr_ptn[idx] * 4 + 2] << 1);
                app.takara_num = 0;
            }
        }
        if(idx < btl_ply_max) {
            efe_kill(app.eishou_efe_buf_keep[idx]);
            app.eishou_efe_buf_keep[idx] = -1;
        }
        else if(!app.hoshoku_flg && btl_act_que_tbl[0] < btl_ply_max) {
            bskill_gauge_add(app, app.scr_hensu[269 + btl_act_que_tbl[0]], 6);
        }
        app.btl_chr_hp[idx] = 0;
        app.btl_chr_hp_write[idx] = 0;
        btl_chr_clear(app, idx);
        // Order matters here. btl_que_chr_del shifts entries up to btl_chr_max - btl_chr_death, so
        // it must run before btl_chr_death is incremented, or the last live entry would not be
        // moved.
        btl_que_chr_del(app, idx);
        app.btl_chr_death++;
        if(idx < btl_ply_max) {
            app.btl_ply_death++;
            // A fallen member loses 100 gauge, and the per-character value at 1135 + id is zeroed.
            bskill_gauge_add(app, app.scr_hensu[269 + idx], -100);
            app.scr_hensu[1135 + app.scr_hensu[269 + idx]] = 0;
            Update_Counter(app, 509, 1);
            // Weapon 73 keeps a count. It resets when its holder dies. It grows by one, capped at
            // KEY_DIR_SHARP, when the current actor holds the weapon and some other member dies.
            if(CheckChrWeapon(app, idx, 73) != 0) {
                app.chr_kill_cnt = 0;
            } else if(CheckChrWeapon(app, btl_act_que_tbl[0], 73) != 0) {
                app.chr_kill_cnt++;
                if(app.chr_kill_cnt > KEY_DIR_SHARP) {
                    app.chr_kill_cnt = KEY_DIR_SHARP;
                }
            }
        } else {
            // The live monster count drops, along with the forward or back count chosen by
            // btl_chr_pos, where 0 counts as forward.
            app.btl_mst_max--;
            if(btl_chr_pos[idx] == 0) {
                app.forward_cnt--;
            } else {
                app.back_cnt--;
            }
            area_data_del(app, idx);
            if(!app.hoshoku_flg && !noRewards) {
                int num5 = 0;
                int num6 = 0;
                // num5 is the experience and num6 the gold added below. The * 100 / 100 leaves the
                // value unchanged. Flag 2048 multiplies by 10, so a base of 40 gives 400.
                if((app.monster_dat_tbl[idx - btl_ply_max][KEY_DIR_6] & 2048) != 0) {
                    num5 = app.monster_dat_tbl[idx - btl_ply_max][KEY_DIR_0] * 100 / 100 * 10;
                    num6 += app.monster_dat_tbl[idx - btl_ply_max][14] * 100 / 100 * 10;
                } else {
                    num5 = app.monster_dat_tbl[idx - btl_ply_max][KEY_DIR_0] * 100 / 100;
                    num6 += app.monster_dat_tbl[idx - btl_ply_max][14] * 100 / 100;
                }
                // When btl_esc_flg is set and the slot has flg2 bit 4194304, rewards are tripled
                // for enemy numbers 154 to 159 and doubled for all others.
                if(app.btl_esc_flg && (app.btl_chr_flg2[idx] & 4194304) != 0) {
                    if(app.btl_emy_no[idx - btl_ply_max] >= 154 && app.btl_emy_no[idx - btl_ply_max] <= 159) {
                        num5 = num5 * 300 / 100;
                        num6 = num6 * 300 / 100;
                    } else {
                        num5 = num5 * 200 / 100;
                        num6 = num6 * 200 / 100;
                    }
                }
                // scr_hensu[665] scales rewards: 2 gives 150% and 3 gives 200%, while other values
                // leave them unchanged. For example, 400 becomes 600 or 800.
                if(app.scr_hensu[665] == 2) {
                    num5 = num5 * 150 / 100;
                    num6 = num6 * 150 / 100;
                } else if(app.scr_hensu[665] == 3) {
                    num5 += num5;
                    num6 += num6;
                }
                // Overkill adds 5% per hit beyond the first to the bonus totals, truncated. With
                // over_kill_num 3 on 400 experience, the bonus is 400 * 10 / 100 = 40.
                if(app.over_kill_num[idx] > 0) {
                    app.btl_get_exp_bonus += num5 * (5 * (app.over_kill_num[idx] - 1)) / 100;
                    app.btl_get_gold_bonus += num6 * (5 * (app.over_kill_num[idx] - 1)) / 100;
                }
                app.btl_get_exp += num5;
                app.btl_get_gold += num6;
                app.btl_get_exp_bonus += num5 * (num2 - 1);
                app.btl_get_gold_bonus += num6 * (num3 - 1);
                // i2 becomes the skill point base. Flag 2 starts at 10; flag 4 or an enemy number
                // below KEY_DIR_17 starts at KEY_DIR_26. Both are raised by level tiers at 80, 60,
                // KEY_DIR_27 and KEY_DIR_7. Other enemies give 14, or 1 to 5 by the same tiers
                // when btl_esc_flg is set.
                if((app.monster_dat_tbl[idx - btl_ply_max][KEY_DIR_6] & 2) != 0) {
                    i2 = 10;
                    if(app.btl_emy_lv[idx - btl_ply_max] >= 80) {
                        i2 += KEY_DIR_7;
                    } else if(app.btl_emy_lv[idx - btl_ply_max] >= 60) {
                        i2 += KEY_DIR_2;
                    } else if(app.btl_emy_lv[idx - btl_ply_max] >= KEY_DIR_27) {
                        i2 += 10;
                    } else if(app.btl_emy_lv[idx - btl_ply_max] >= KEY_DIR_7) {
                        i2 += 5;
                    }
                } else if((app.monster_dat_tbl[idx - btl_ply_max][KEY_DIR_6] & 4) != 0 || app.btl_emy_no[idx - btl_ply_max] < KEY_DIR_17) {
                    i2 = KEY_DIR_26;
                    if(app.btl_emy_lv[idx - btl_ply_max] >= 80) {
                        i2 += KEY_DIR_7;
                    } else if(app.btl_emy_lv[idx - btl_ply_max] >= 60) {
                        i2 += KEY_DIR_2;
                    } else if(app.btl_emy_lv[idx - btl_ply_max] >= KEY_DIR_27) {
                        i2 += 10;
                    } else if(app.btl_emy_lv[idx - btl_ply_max] >= KEY_DIR_7) {
                        i2 += 5;
                    }
                } else if(!app.btl_esc_flg) {
                    i2 = 14;
                } else {
                    i2 = 1;
                    if(app.btl_emy_lv[idx - btl_ply_max] >= 80) {
                        i2 = 5;
                    } else if(app.btl_emy_lv[idx - btl_ply_max] >= 60) {
                        i2 = 4;
                    } else if(app.btl_emy_lv[idx - btl_ply_max] >= KEY_DIR_27) {
                        i2 = 3;
                    } else if(app.btl_emy_lv[idx - btl_ply_max] >= KEY_DIR_7) {
                        i2 = 2;
                    }
                }
                // The same escape and scr_hensu[665] multipliers used for experience apply here.
                // After that, flg2 SYS_KEY_BUTTON_MOVE_END, which jskill_chk sets from monster
                // flag 16384, adds one.
                if(app.btl_esc_flg && (app.btl_chr_flg2[idx] & 4194304) != 0) {
                    if(app.btl_emy_no[idx - btl_ply_max] >= 154 && app.btl_emy_no[idx - btl_ply_max] <= 159) {
                        i2 = i2 * 300 / 100;
                    } else {
                        i2 = i2 * 200 / 100;
                    }
                }
                if(app.scr_hensu[665] == 2) {
                    i2 = i2 * 150 / 100;
                } else if(app.scr_hensu[665] == 3) {
                    i2 += i2;
                }
                if((app.btl_chr_flg2[idx] & SYS_KEY_BUTTON_MOVE_END) != 0) {
                    i2++;
                }
                if(app.over_kill_num[idx] > 0) {
                    app.btl_get_skill_point_bonus += (short)(app.over_kill_num[idx] - 1);
                }
                // Skill points are i2 times 7, cast to short. For example, base 14 with
                // scr_hensu[665] at 2 gives 21, and then 147.
                app.btl_get_skill_point += (short)(i2 * 700 / 100);
                app.btl_get_skill_point_bonus += (short)(i2 * (num4 - 1));
                // Item drops run only while getItem has room below KEY_DIR_MOVE. The rare roll
                // hits when NextRandom % 100 is under rare_percentage_up.
                if(app.get_item_cnt < KEY_DIR_MOVE) {
                    if(NextRandom(app) % 100 < app.rare_percentage_up) {
                        rareRoll = true;
                    }
                    if(!rareRoll) {
                        // With no rare roll and no btl_esc_flg, a drop is certain when a column is
                        // set (-1 marks an empty one). It is the KEY_DIR_3 column when
                        // scr_hensu[665] is nonzero, otherwise the KEY_DIR_2 column, which counts
                        // as the common drop.
                        if(!app.btl_esc_flg) {
                            if(app.scr_hensu[665] != 0 && app.monster_dat_tbl[idx - btl_ply_max][KEY_DIR_3] != -1) {
                                app.getItem[app.get_item_cnt++] = app.monster_dat_tbl[idx - btl_ply_max][KEY_DIR_3];
                                itemDropped = true;
                            } else if(app.monster_dat_tbl[idx - btl_ply_max][KEY_DIR_2] != -1) {
                                app.getItem[app.get_item_cnt++] = app.monster_dat_tbl[idx - btl_ply_max][KEY_DIR_2];
                                itemDropped = commonDropped = true;
                            }
                        } else {
                            // With btl_esc_flg, the drop chance is 10% scaled by scr_hensu[665]: 0
                            // halves it to 5, 2 gives 20, 3 gives 30, and 1 keeps 10. A passing
                            // roll then uses KEY_DIR_ANA_ALL to choose between a 10% try at the
                            // KEY_DIR_3 item and the common item.
                            i2 = 10;
                            if(app.scr_hensu[665] == 0) {
                                i2 /= 2;
                            } else if(app.scr_hensu[665] == 2) {
                                i2 *= 2;
                            } else if(app.scr_hensu[665] == 3) {
                                i2 *= 3;
                            }
                            if(NextRandom(app) % 100 < i2) {
                                if(NextRandom(app) % 100 < KEY_DIR_ANA_ALL) {
                                    if(NextRandom(app) % 100 < 10 && app.scr_hensu[665] != 0 && app.monster_dat_tbl[idx - btl_ply_max][KEY_DIR_3] != -1) {
                                        app.getItem[app.get_item_cnt++] = app.monster_dat_tbl[idx - btl_ply_max][KEY_DIR_3];
                                        itemDropped = true;
                                    }
                                } else if(app.monster_dat_tbl[idx - btl_ply_max][KEY_DIR_2] != -1) {
                                    app.getItem[app.get_item_cnt++] = app.monster_dat_tbl[idx - btl_ply_max][KEY_DIR_2];
                                    itemDropped = commonDropped = true;
                                }
                            }
                        }
                    } else {
                        // After a rare roll, the common item drops on two of the three outcomes of
                        // NextRandom % 3. If it did not drop, or its column is empty, the
                        // KEY_DIR_3 item drops instead when present.
                        if(NextRandom(app) % 3 < 2 && app.monster_dat_tbl[idx - btl_ply_max][KEY_DIR_2] != -1) {
                            app.getItem[app.get_item_cnt++] = app.monster_dat_tbl[idx - btl_ply_max][KEY_DIR_2];
                            itemDropped = commonDropped = true;
                        }
                        if(!itemDropped && app.monster_dat_tbl[idx - btl_ply_max][KEY_DIR_3] != -1) {
                            app.getItem[app.get_item_cnt++] = app.monster_dat_tbl[idx - btl_ply_max][KEY_DIR_3];
                            itemDropped = true;
                        }
                    }
                    // When all_ace_soubi_chk(app, 246) is nonzero, the common item is added if it
                    // has not dropped yet. This can give a second item after a KEY_DIR_3 drop.
                    if(app.get_item_cnt < KEY_DIR_MOVE && !commonDropped && app.monster_dat_tbl[idx - btl_ply_max][KEY_DIR_2] != -1 && all_ace_soubi_chk(app, 246) != 0) {
                        app.getItem[app.get_item_cnt++] = app.monster_dat_tbl[idx - btl_ply_max][KEY_DIR_2];
                    }
                    // num6 is reused for the column 3 item id, since gold has already been added.
                    // Its chance comes from item_dat_tbl column 2, plus skill column 11 when
                    // command 9 uses a skill whose column 8 is 213. Without btl_esc_flg this item
                    // always drops.
                    num6 = app.monster_dat_tbl[idx - btl_ply_max][3];
                    if(num6 != -1 && app.get_item_cnt < KEY_DIR_MOVE) {
                        i2 = (int)item_dat_tbl[num6][2];
                        if(app.btl_com_dat == 9 && skill_data_tbl[app.skillIdxSta][8] == 213) {
                            i2 += (int)skill_data_tbl[app.skillIdxSta][11];
                        }
                        if(NextRandom(app) % 100 < i2 || !app.btl_esc_flg) {
                            app.getItem[app.get_item_cnt++] = (short)num6;
                        }
                    }
                    // rare_percentage_up is reset by any death that reaches the drop code, whether
                    // or not the rare roll hit.
                    Update_Counter(app, 650, 1);
                    app.rare_percentage_up = 0;
                }
            }
            // KEY_DIR_19 is added after btl_chr_clear so it stays on the dead slot, and
            // btldeathTime is set to 6 on each monster death.
            app.stat_icon_draw_time[idx - btl_ply_max] = 0;
            app.btl_chr_flg[idx] |= KEY_DIR_19;
            app.btldeathTime = 6;
            // Enemy numbers 0 and 1 take every other monster with them. Each monster slot with HP
            // above 0 is killed through a recursive call with mode 0, so a chest can still open.
            // The current slot already has 0 HP, so the loop skips it.
            if(app.btl_emy_no[idx - btl_ply_max] == 0 || app.btl_emy_no[idx - btl_ply_max] == 1) {
                i2 = btl_ply_max;
                for(; i2 < app.btl_chr_max; i2++) {
                    if(app.btl_chr_hp[i2] > 0) {
                        btl_death_set(app, i2, 0);
                    }
                }
            } else if(app.btl_chr_hp_write[(int)btl_ply_max] > 0) {
                if(app.scr_hensu[519] == 89 || app.scr_hensu[519] == 95) {
                    if(living_chr_get(app, 1) == 1) {
                        if(app.scr_hensu[519] == 89) {
                            monster_skill_tbl_set(app, 1, KEY_DIR_15, 5);
                        } else {
                            monster_skill_tbl_set(app, 1, KEY_DIR_17, 5);
                        }
                    }
                }
                if(app.btl_emy_no[idx - btl_ply_max] == KEY_DIR_4) {
                    // Each boost is cancelled with a message when the actor is a party member
                    // whose character id is 0 and scr_hensu[330] is 61. Otherwise the first
                    // monster slot's turn is reset, and row 1 of btl_mon_ev_cnt and btl_mon_ev_chk
                    // is cleared for KEY_DIR_13 entries.
                    if(btl_act_que_tbl[0] < btl_ply_max && app.scr_hensu[269 + btl_act_que_tbl[0]] == 0 && app.scr_hensu[330] == 61) {
                        if(japan) {
                            btl_msg_log_set(app, "聖剣アルディアが能力上昇を防いだ!", string.Empty, KEY_DIR_2);
                        } else {
                            btl_msg_log_set(app, "The Holy Brand has blocked the enhancement!", string.Empty, KEY_DIR_2);
                        }
                    } else {
                        app.btl_mst_thk[0] = KEY_DIR_SC_DN;
                        app.btl_chr_turn[(int)btl_ply_max] = 0;
                        i2 = 0;
                        for(; i2 < KEY_DIR_13; i2++) {
                            app.btl_mon_ev_cnt[1][i2] = 0;
                            app.btl_mon_ev_chk[1][i2] = false;
                        }
                        if(japan) {
                            btl_msg_log_set(app, "オルザントの魔力が上昇した", string.Empty, KEY_DIR_2);
                        } else {
                            btl_msg_log_set(app, "Orzand's magic has increased in strength!", string.Empty, KEY_DIR_2);
                        }
                    }
                } else if(app.btl_emy_no[idx - btl_ply_max] == KEY_DIR_4 || app.btl_emy_no[idx - btl_ply_max] == KEY_DIR_6) {
                    if(btl_act_que_tbl[0] < btl_ply_max && app.scr_hensu[269 + btl_act_que_tbl[0]] == 0 && app.scr_hensu[330] == 61) {
                        if(japan) {
                            btl_msg_log_set(app, "聖剣アルディアが能力上昇を防いだ!", string.Empty, KEY_DIR_2);
                        } else {
                            btl_msg_log_set(app, "The Holy Brand has blocked the enhancement!", string.Empty, KEY_DIR_2);
                        }
                    } else {
                        app.btl_mst_thk[1] = KEY_DIR_ASTER;
                        app.btl_chr_turn[(int)btl_ply_max] = 0;
                        i2 = 0;
                        for(; i2 < KEY_DIR_13; i2++) {
                            app.btl_mon_ev_cnt[1][i2] = 0;
                            app.btl_mon_ev_chk[1][i2] = false;
                        }
                        if(japan) {
                            btl_msg_log_set(app, "アビスベギアーデの魔力が上昇した", string.Empty, KEY_DIR_2);
                        } else {
                            btl_msg_log_set(app, "Begiad's magic has increased in strength!", string.Empty, KEY_DIR_2);
                        }
                    }
                } else if(app.btl_emy_no[idx - btl_ply_max] == KEY_DIR_5 || app.btl_emy_no[idx - btl_ply_max] == KEY_DIR_7) {
                    if(btl_act_que_tbl[0] < btl_ply_max && app.scr_hensu[269 + btl_act_que_tbl[0]] == 0 && app.scr_hensu[330] == 61) {
                        if(japan) {
                            btl_msg_log_set(app, "聖剣アルディアが能力上昇を防いだ!", string.Empty, KEY_DIR_2);
                        } else {
                            btl_msg_log_set(app, "The Holy Brand has blocked the enhancement!", string.Empty, KEY_DIR_2);
                        }
                    } else {
                        // Sets flg2 bit 262144 on the first monster slot. jskill_chk grants the
                        // same bit from ace 262 or from monster flag KEY_DIR_3.
                        app.btl_chr_flg2[(int)btl_ply_max] |= 262144;
                        if(app.btl_emy_no[idx - btl_ply_max] == KEY_DIR_5) {
                            if(japan) {
                                btl_msg_log_set(app, "オルザントの速度が上昇した", string.Empty, KEY_DIR_2);
                            } else {
                                btl_msg_log_set(app, "Orzand's speed has increased!", string.Empty, KEY_DIR_2);
                            }
                        } else if(japan) {
                            btl_msg_log_set(app, "アビスベギアーデの速度が上昇した", string.Empty, KEY_DIR_2);
                        } else {
                            btl_msg_log_set(app, "Begiad's speed has increased!", string.Empty, KEY_DIR_2);
                        }
                    }
                }
            }
            // Per-enemy tallies in scr_flg grow by one while their enabling flag is 1, capped at
            // 8, KEY_DIR_0 and KEY_DIR_7 respectively.
            if(app.scr_flg[474] == 1 && app.btl_emy_no[idx - btl_ply_max] == 100) {
                app.scr_flg[205]++;
                if(app.scr_flg[205] > 8) {
                    app.scr_flg[205] = 8;
                }
            } else if(app.scr_flg[477] == 1 && app.btl_emy_no[idx - btl_ply_max] == 71) {
                app.scr_flg[207]++;
                if(app.scr_flg[207] > KEY_DIR_0) {
                    app.scr_flg[207] = KEY_DIR_0;
                }
            } else if(app.scr_flg[480] == 1 && app.btl_emy_no[idx - btl_ply_max] == 101) {
                app.scr_flg[227]++;
                if(app.scr_flg[227] > KEY_DIR_7) {
                    app.scr_flg[227] = KEY_DIR_7;
                }
            }
            // A bit per enemy number, offset by one, is kept from scr_hensu[888]. The first kill
            // sets it there and at 903, and sets scr_hensu[918] to 1.
            if(sint_bit_get(app, app.scr_hensu, 888, KEY_DIR_2, app.btl_emy_no[idx - btl_ply_max] + 1) == 0) {
                sint_bit_set(app, app.scr_hensu, 888, KEY_DIR_2, app.btl_emy_no[idx - btl_ply_max] + 1, 1);
                sint_bit_set(app, app.scr_hensu, 903, KEY_DIR_2, app.btl_emy_no[idx - btl_ply_max] + 1, 1);
                app.scr_hensu[918] = 1;
            }
        }
        btl_chr_move_x[idx] = 0;
        btl_chr_move_y[idx] = 0;
        if(idx < btl_ply_max) {
            // HP, now 0, is written back per character id in two-slot steps, so id 3 goes to 278 +
            // 6 = 284.
            sint_set(app, app.scr_hensu, 278 + (app.scr_hensu[269 + idx] << 1), app.btl_chr_hp[idx]);
        }
        // Bits read at the start are put back after btl_chr_clear wiped them, so later code still
        // sees them on the dead slot.
        if(noRewards) {
            app.btl_chr_flg[idx] |= 33554432;
        }
        if(wasFloating) {
            app.btl_chr_flg2[idx] |= 4;
            app.btl_chr_stat[idx] |= -32768;
        }
        // Counter 506 grows by the hits past the first, then over_kill_num is zeroed so the slot
        // starts from 0.
        if(app.over_kill_num[idx] > 0) {
            Update_Counter(app, 506, app.over_kill_num[idx] - 1);
        }
        app.over_kill_num[idx] = 0;
    }
    
    /// <summary>
    /// Shifts every later entry of btl_act_que_tbl one place forward over the live length
    /// btl_chr_max - btl_chr_death, and the last slot keeps a stale copy. For example, [2,0,5,1]
    /// with four live entries, removing 0, gives [2,5,1,1].
    /// </summary>
    void btl_que_chr_del(GameLib app, int idx)
    {
        int i = que_tbl_pos_get(app, idx);
        i++;
        for(; i < (int)(app.btl_chr_max - app.btl_chr_death); i++) {
            btl_act_que_tbl[i - 1] = btl_act_que_tbl[i];
        }
    }
    
    /// <summary>
    /// This is a linear search with no bound, so idx must be present in btl_act_que_tbl.
    /// </summary>
    int que_tbl_pos_get(GameLib app, int idx)
    {
        int i = 0;
        for(; btl_act_que_tbl[i] != idx; i++) {
        }
        return i;
    }
    
    /// <summary>
    /// Returns a slot to its base state. btl_chr_flg is zeroed and btl_chr_flg2 keeps only the bits
    /// in the mask. Status and both sets of additive modifiers are zeroed, the five stats come back
    /// from their _keep copies, and each of the KEY_DIR_14 status counters is set to 0.
    /// </summary>
    void btl_chr_clear(GameLib app, int idx)
    {
        app.btl_chr_flg[idx] = 0;
        app.btl_chr_flg2[idx] &= 322966530;
        app.btl_chr_stat[idx] = 0;
        app.btl_chr_add_str[idx] = 0;
        app.btl_chr_add_def[idx] = 0;
        app.btl_chr_add_agl[idx] = 0;
        app.btl_chr_add_mnd[idx] = 0;
        app.btl_chr_add_mdef[idx] = 0;
        app.btl_chr_add_str2[idx] = 0;
        app.btl_chr_add_def2[idx] = 0;
        app.btl_chr_add_agl2[idx] = 0;
        app.btl_chr_add_mnd2[idx] = 0;
        app.btl_chr_add_mdef2[idx] = 0;
        app.btl_chr_str[idx] = app.btl_chr_str_keep[idx];
        app.btl_chr_def[idx] = app.btl_chr_def_keep[idx];
        app.btl_chr_mnd[idx] = app.btl_chr_mnd_keep[idx];
        app.btl_chr_mdef[idx] = app.btl_chr_mdef_keep[idx];
        app.btl_chr_agl[idx] = app.btl_chr_agl_keep[idx];
        for(int j = 0; j < KEY_DIR_14; j++) {
            stat_counter_set(app, idx, j, 0, 0);
        }
    }
    
    /// <summary>
    /// Applies passive traits to a slot, with jskl_set_flg true only for the duration. Party
    /// members get traits from equipment checks; monsters get them from column KEY_DIR_6 of
    /// monster_dat_tbl and their enemy number.
    /// </summary>
    void jskill_chk(GameLib app, int idx)
    {
        app.jskl_set_flg = true;
        if(idx < btl_ply_max) {
            if(ace_soubi_chk(app, idx, 242) != 0) {
                btl_chr_flg_set(app, idx, 67108864);
                // Counter KEY_DIR_3 is set through stat_counter_set with 9, 9, then overwritten
                // with 6, or with 7 when NextRandom % 100 is under KEY_DIR_ANA_ALL.
                stat_counter_set(app, idx, KEY_DIR_3, 9, 9);
                app.btl_chr_stat_counter[idx][KEY_DIR_3] = 6;
                if(NextRandom(app) % 100 < KEY_DIR_ANA_ALL) {
                    app.btl_chr_stat_counter[idx][KEY_DIR_3] = 7;
                }
            }
            // When fly_down_chk returns 0, the member gets flg2 bit 4 and the stat high bit, with
            // counter KEY_DIR_7 at 5.
            if(fly_down_chk(app, idx) == 0) {
                app.btl_chr_flg2[idx] |= 4;
                app.btl_chr_stat[idx] |= -32768;
                stat_counter_set(app, idx, KEY_DIR_7, 5, 5);
            }
            if(ace_soubi_chk(app, idx, 262) != 0) {
                app.btl_chr_flg2[idx] |= 262144;
            }
        } else {
            if((app.monster_dat_tbl[idx - btl_ply_max][KEY_DIR_6] & KEY_DIR_3) != 0) {
                app.btl_chr_flg2[idx] |= 262144;
            }
            // Monster flag 4096 gives the same flg2 bit 4 and stat high bit pair, with counter
            // KEY_DIR_7 at 99.
            if((app.monster_dat_tbl[idx - btl_ply_max][KEY_DIR_6] & 4096) != 0) {
                app.btl_chr_flg2[idx] |= 4;
                app.btl_chr_stat[idx] |= -32768;
                stat_counter_set(app, idx, KEY_DIR_7, 99, 99);
            }
            if((app.monster_dat_tbl[idx - btl_ply_max][KEY_DIR_6] & KEY_DIR_19) != 0) {
                app.btl_chr_flg[idx] |= 8192;
                stat_counter_set(app, idx, 7, 5, 8);
            }
            if((app.monster_dat_tbl[idx - btl_ply_max][KEY_DIR_6] & 8) != 0) {
                app.btl_chr_flg2[idx] |= 134217728;
            }
            if((app.monster_dat_tbl[idx - btl_ply_max][KEY_DIR_6] & 16384) != 0) {
                app.btl_chr_flg2[idx] |= SYS_KEY_BUTTON_MOVE_END;
            }
            // Enemy numbers 0 and 1 get flg2 bit 2, and 1 also gets 4096. Numbers KEY_DIR_4 to
            // KEY_DIR_7, which btl_death_set also singles out, get 33554432 in flg2.
            if(app.btl_emy_no[idx - btl_ply_max] == 0 || app.btl_emy_no[idx - btl_ply_max] == 1) {
                app.btl_chr_flg2[idx] |= 2;
                if(app.btl_emy_no[idx - btl_ply_max] == 1) {
                    app.btl_chr_flg2[idx] |= 4096;
                }
            } else if(app.btl_emy_no[idx - btl_ply_max] >= KEY_DIR_4 && app.btl_emy_no[idx - btl_ply_max] <= KEY_DIR_7) {
                app.btl_chr_flg2[idx] |= 33554432;
            }
        }
        app.jskl_set_flg = false;
    }
}
