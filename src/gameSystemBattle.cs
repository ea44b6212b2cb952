public partial class gameSystem {

    /// <summary>
    /// Computes the signed amount for one action of use_idx on target_idx. Mode 0 uses the str/def
    /// formula and any other mode uses the mnd/mdef formula. Several skill kinds in skill_data_tbl
    /// column 8 return early with their own amount. Results of 0 or 1 from the negative-defence
    /// checks are hit markers rather than amounts. On the normal path it sets dam_limit_flg, clears
    /// heel_flg after using it, and may queue a dam_draw_req entry.
    /// </summary>
    private int btl_damage_get(GameLib app, int use_idx, int target_idx, int mode) {
        int v;
        int i;
        int r;
        // Defence adds both stat arrays. A value of -1 or lower in btl_chr_def alone triggers the
        // special evasion handling below.
        int def_val = app.btl_chr_def[target_idx] + app.btl_chr_def2[target_idx];
        int mnd_val = app.btl_chr_mnd[use_idx];
        int mdef_val = app.btl_chr_mdef[target_idx];
        int damage = 0;
        int atk_val;
        int temp;
        int vit_val = app.btl_chr_vit[target_idx];

        // Physical power is base strength plus the second attack array. It is squared later, so it
        // dominates the result.
        atk_val = app.btl_chr_str[use_idx] + app.btl_chr_atk2[use_idx];
        // For commands 9 and 2 with skillIdxSta at 94 or above, the caller's mode is replaced. It
        // becomes 1 when column 9 is 118 or the command is 2, and 0 otherwise.
        if (app.btl_com_dat == 9 || app.btl_com_dat == 2) {
            if (app.skillIdxSta >= 94) {
                mode = 0;
                if (skill_data_tbl[app.skillIdxSta][9] == 118 || app.btl_com_dat == 2) {
                    mode = 1;
                }
            }
        }
        if (mode == 0) {
            // In mode 0, a negative defence means a 70% miss chance unless the strike is boosted
            // (other_flg bit, combo clear or critical flag). A boosted strike instead uses a flat
            // defence of 100.
            if (app.btl_chr_def[target_idx] <= -1) {
                if ((app.other_flg & SYS_KEY_BUTTON_ON) == 0 && !app.renkei_atk_clr_flg[use_idx] && !app.nor_atk_cri_flg[target_idx]) {
                    v = 1;
                    if (NextRandom(app) % 100 < 70) {
                        app.attack_hit_flg = false;
                        v = 0;
                    }
                    // Command 1 with armor 179 on use_idx overrides the roll and always returns
                    // the hit marker 1.
                    if (app.btl_com_dat == 1 && CheckChrArmor(app, use_idx, 179) != 0) {
                        v = 1;
                    }
                    return v;
                } else {
                    def_val = 100;
                }
            }
        } else {
            // In the non-zero mode only exactly -1 triggers the roll. Other negative defences fall
            // through to the formula with def_val still negative.
            if (app.btl_chr_def[target_idx] == -1) {
                v = 1;
                if (NextRandom(app) % 100 < 70) {
                    app.attack_hit_flg = false;
                    v = 0;
                }
                return v;
            }
        }
        // KEY_DIR_25 always applies; 186 applies with the percent chance in column KEY_DIR_0. When
        // i stays 0 here, both kinds fall through to the normal formula, except KEY_DIR_25 with
        // column 11 equal to 0.
        if (skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_25 || skill_data_tbl[app.skillIdxSta][8] == 186) {
            i = 0;
            if (skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_25 || NextRandom(app) % 100 < skill_data_tbl[app.skillIdxSta][KEY_DIR_0]) {
                i = skill_data_tbl[app.skillIdxSta][7];
                if (skill_data_tbl[app.skillIdxSta][11] == 2) {
                    // Column 11 = 2 leaves the target at a fixed share of max HP. Example: max
                    // 1000 and column 30 gives 300; with current HP 800 the result is 800 - 300 =
                    // 500.
                    i = app.btl_chr_hp_max[target_idx] * skill_data_tbl[app.skillIdxSta][KEY_DIR_MOVE] / 100;
                    app.dam_limit_flg = true;
                    i = app.btl_chr_hp_write[target_idx] - i;
                } else {
                    if (skill_data_tbl[app.skillIdxSta][11] == 1) {
                        i = skill_data_tbl[app.skillIdxSta][KEY_DIR_0];
                    }
                    // Otherwise the amount is a percent of the target's current HP. Example: 800
                    // HP at 25% gives 200, then damage_counter_stop with mode 0 applies.
                    int pct = app.btl_chr_hp_write[target_idx];
                    i = pct * i / 100;
                    i = damage_counter_stop(app, i, 0);
                }
                // Targets at or above btl_ply_max are immune to these HP-ratio skills unless
                // btl_esc_flg is set. Players with btl_chr_flg bit 1 take half.
                if (!app.btl_esc_flg && target_idx >= btl_ply_max) {
                    i = 0;
                }
                if ((app.btl_chr_flg[target_idx] & 1) != 0 && target_idx < btl_ply_max) {
                    i /= 2;
                }
            }
            if (skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_25 && skill_data_tbl[app.skillIdxSta][11] == 0) {
                return i;
            }
            if (i != 0) {
                if (skill_data_tbl[app.skillIdxSta][8] == 186) {
                    app.half_dam_hit_flg = true;
                }
                return i;
            }
        } else {
            if (skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_27) {
                app.dam_limit_flg = true;
                // Deals twice the user's own current HP. It is halved when column 9 is 160 and
                // btl_esc_flg is clear.
                damage = app.btl_chr_hp_write[use_idx] << 1;
                if (skill_data_tbl[app.skillIdxSta][9] == 160 && !app.btl_esc_flg) {
                    damage >>= 1;
                }
                return damage;
            }
            if (skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_31) {
                app.dam_limit_flg = true;
                if (skill_data_tbl[app.skillIdxSta][11] == 0) {
                    return 12800;
                } else {
                    return 25600;
                }
            }
            if (skill_data_tbl[app.skillIdxSta][8] == 136) {
                damage = skill_data_tbl[app.skillIdxSta][7];
                // The base is column 7 plus a random remainder below column 11. For non-negative
                // random values, 100 and 50 give 100..149.
                damage += NextRandom(app) % skill_data_tbl[app.skillIdxSta][11];
                return damage;
            }
            if (skill_data_tbl[app.skillIdxSta][8] == 196) {
                // Any value from -99999 to 99998 for a non-negative random value, so the sign can
                // go either way.
                damage = -99999 + NextRandom(app) % 199998;
                app.dam_limit_flg = true;
                return damage;
            }
            if (skill_data_tbl[app.skillIdxSta][8] == 203) {
                // Multiplies column 11 by the sum of two hundreds digits: one from the queue-head
                // character's HP, one from btl_keep_sp. Example: HP 1234 gives 2 and SP 567 gives
                // 5, so column 10 yields 70.
                damage = skill_data_tbl[app.skillIdxSta][11] * (app.btl_chr_hp_write[btl_act_que_tbl[0]] % 1000 / 100 + app.btl_keep_sp % 1000 / 100);
                app.dam_limit_flg = true;
                return damage;
            }
            if (skill_data_tbl[app.skillIdxSta][8] == 70) {
                i = 0;
                app.dam_limit_flg = true;
                // Leaves exactly 1 HP. The amount is current HP minus one, but only for player
                // targets or when btl_esc_flg is set; otherwise 0.
                if (app.btl_esc_flg || target_idx < btl_ply_max) {
                    i = app.btl_chr_hp_write[target_idx] - 1;
                }
                return i;
            }
        }
        if (mode != 0) {
            // Column 7 is the base power percentage, replaced or raised by the skill-specific
            // rules below.
            i = skill_data_tbl[app.skillIdxSta][7];
            if (skill_data_tbl[app.skillIdxSta][9] == 112) {
                // Rolls a power from column 7 up to, but not including, column KEY_DIR_0.
                i = (NextRandom(app) % (skill_data_tbl[app.skillIdxSta][KEY_DIR_0] - skill_data_tbl[app.skillIdxSta][7])) + skill_data_tbl[app.skillIdxSta][7];
            } else if (skill_data_tbl[app.skillIdxSta][8] == 185 || skill_data_tbl[app.skillIdxSta][9] == 185) {
                if ((app.btl_chr_flg2[target_idx] & 4) != 0) {
                    i = skill_data_tbl[app.skillIdxSta][11];
                }
            } else if (skill_data_tbl[app.skillIdxSta][8] == 109 && target_idx >= btl_ply_max) {
                if (skill_data_tbl[app.skillIdxSta][KEY_DIR_MOVE] == 0) {
                    if (app.btl_mst_zoku[target_idx - btl_ply_max] == 1 || app.btl_mst_zoku[target_idx - btl_ply_max] == 2 || app.btl_mst_zoku[target_idx - btl_ply_max] == 4) {
                        i = skill_data_tbl[app.skillIdxSta][11];
                    }
                }
                if (skill_data_tbl[app.skillIdxSta][KEY_DIR_MOVE] == 1) {
                    if (app.btl_mst_zoku[target_idx - btl_ply_max] == 1 || app.btl_mst_zoku[target_idx - btl_ply_max] == 2) {
                        i = skill_data_tbl[app.skillIdxSta][11];
                    }
                }
                if (skill_data_tbl[app.skillIdxSta][KEY_DIR_MOVE] == 2 && app.btl_mst_zoku[target_idx - btl_ply_max] == 3) {
                    i += (i * KEY_DIR_17) / 100;
                } else if (skill_data_tbl[app.skillIdxSta][KEY_DIR_MOVE] == 3) {
                    if (app.btl_mst_zoku[target_idx - btl_ply_max] == 3 || app.btl_mst_zoku[target_idx - btl_ply_max] == 4) {
                        i += (i * KEY_DIR_17) / 100;
                    }
                }
                else if (skill_data_tbl[app.skillIdxSta][KEY_DIR_MOVE] == 4) {
                    if (app.btl_mst_zoku[target_idx - btl_ply_max] == 3 || app.btl_mst_zoku[target_idx - btl_ply_max] == 2) {
                        i += (i * KEY_DIR_17) / 100;
                    }
                }
                else if (skill_data_tbl[app.skillIdxSta][KEY_DIR_MOVE] == 5 && app.btl_mst_zoku[target_idx - btl_ply_max] == 4) {
                    i += (i * KEY_DIR_17) / 100;
                }
            }
            // Scales power by mnd, then shifts it by the relative gap between mnd and target mdef.
            // Example: mnd 200, power 150 gives 300; mdef 100 gives r = 50 and a result of 450.
            damage = (mnd_val * i) / 100;
            r = ((mnd_val - mdef_val) * 100) / mnd_val;
            // Only monster targets get the -50% floor. With mdef 500, the 300 above becomes 150
            // for a monster but -150 for a player.
            if (r < -50 && target_idx >= btl_ply_max) {
                r = -50;
            }
            damage += (damage * r) / 100;
            app.dam_limit_flg = true;
            // From here vit_val holds magic defence, so the later vit subtraction uses mdef on
            // this path.
            vit_val = app.btl_chr_mdef[target_idx];
            damage = add_para_hosei_dam_get(app, use_idx, target_idx, damage, mode);
        } else {
            // Squared attack over defence. Example: attack 60 and defence 40 give 3600 / 40 = 90
            // before add_para_hosei_dam_get.
            damage = (atk_val * atk_val) / def_val;
            app.dam_limit_flg = true;
            damage = add_para_hosei_dam_get(app, use_idx, target_idx, damage, mode);
            if (use_idx < btl_ply_max) {
                // scr_hensu[269 + use_idx] selects a slot in scr_hensu from 330 on. The position
                // penalties are skipped when that slot holds an item whose item_dat_tbl column 1
                // is 1 or 3, or when flg2 bit 0x40000000 is set.
                temp = app.scr_hensu[269 + use_idx];
                if (app.scr_hensu[330 + temp] < 0 || ((app.btl_chr_flg2[use_idx] & 0x40000000) == 0 && item_dat_tbl[app.scr_hensu[330 + temp]][1] != 1 && item_dat_tbl[app.scr_hensu[330 + temp]][1] != 3)) {
                    if (btl_chr_pos[use_idx] == 1) {
                        // Each penalty applies to the already reduced value. Example: 100 drops to
                        // 80 for the user's position, 64 for the target's position, and 48 for
                        // flg2 bit 4.
                        damage -= damage / 5;
                    }
                    if (btl_chr_pos[target_idx] == 1) {
                        damage -= damage / 5;
                    }
                    if ((app.btl_chr_flg2[use_idx] & 4) == 0 && (app.btl_chr_flg2[target_idx] & 4) != 0) {
                        damage -= damage >> 2;
                    }
                }
                if (app.btl_com_dat == 1 && target_idx < btl_ply_max) {
                    // Command 1 against a player target keeps only a fifth of the damage.
                    damage /= 5;
                }
            } else {
                if (btl_chr_pos[use_idx] == 1) {
                    damage -= damage >> 2;
                }
                if (btl_chr_pos[target_idx] == 1) {
                    damage -= damage / 5;
                } else if (btl_chr_pos[target_idx] == 0) {
                    // When a non-player acts, a target at position 0 takes 30% more; for example
                    // 100 becomes 130.
                    damage += (damage * 3) / 10;
                }
                if ((app.btl_chr_flg2[use_idx] & 4) == 0 && (app.btl_chr_flg2[target_idx] & 4) != 0) {
                    damage -= damage >> 2;
                }
            }
        }
        // The attribute bonus applies to commands 9 and 2 and to every non-zero mode.
        if (app.btl_com_dat == 9 || app.btl_com_dat == 2 || mode != 0) {
            damage = zoku_hosei_chk(app, use_idx, target_idx, damage);
        }
        // A boosted strike is multiplied by 1.5 before the ±10% spread. Player targets subtract a
        // quarter of vit instead of a fifth. A display entry of 0 with flag 3 and time 4 is also
        // queued on the target.
        if ((app.other_flg & SYS_KEY_BUTTON_ON) != 0 || app.renkei_atk_clr_flg[use_idx] || app.nor_atk_cri_flg[target_idx]) {
            damage += damage / 2;
            // Spread is a random remainder minus damage/10. For damage 100 and a non-negative
            // random value this gives -10..10.
            i = (NextRandom(app) % (damage / 10 * 2 + 1)) - damage / 10;
            damage += i;
            if (target_idx < btl_ply_max) {
                damage -= vit_val / 4;
            }
            dam_draw_req(app, target_idx, 0, 3, 4, 0);
        } else {
            i = (NextRandom(app) % (damage / 10 * 2 + 1)) - damage / 10;
            damage += i;
            if (target_idx < btl_ply_max) {
                damage -= vit_val / 5;
            }
        }
        // Players with btl_chr_flg bit 1 take half after all other steps, so the HP-ratio branch
        // above is not halved twice.
        if ((app.btl_chr_flg[target_idx] & 1) != 0 && target_idx < btl_ply_max) {
            damage >>= 1;
        }
        if (skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_10) {
            // For KEY_DIR_10 skills, column 11 = 0 or ≥3 caps the amount at the target's current
            // HP with a minimum of 1. Column 11 = 1 quarters it and caps it at current SP. Column
            // 11 = 2 is left uncapped.
            if (skill_data_tbl[app.skillIdxSta][11] == 0 || skill_data_tbl[app.skillIdxSta][11] >= 3) {
                if (app.btl_chr_hp_write[target_idx] < damage) {
                    damage = app.btl_chr_hp_write[target_idx];
                } else if (damage <= 0) {
                    damage = 1;
                }
            } else if (skill_data_tbl[app.skillIdxSta][11] == 1) {
                damage /= 4;
                if (app.btl_chr_sp_write[target_idx] < damage) {
                    damage = app.btl_chr_sp_write[target_idx];
                } else if (damage <= 0) {
                    damage = 1;
                }
            }
        } else {
            // All other skills pass through damage_counter_stop with mode 0 instead of the caps
            // above.
            damage = damage_counter_stop(app, damage, 0);
        }
        // heel_flg flips the sign of this one result and is cleared, so it affects only a single
        // call.
        if (app.heel_flg) {
            damage *= -1;
            app.heel_flg = false;
        }
        return damage;
    }

    private int zoku_hosei_chk(GameLib app, int use_idx, int target_idx, int damage) {
        int i;
        // Each row pairs a skill attribute bit from column 1 with a btl_mst_zoku value. The four
        // attribute values differ, so at most one row matches a given monster.
        int[][] zoku_tbl = new int[][] {
            new int[] { 1, 3 },
            new int[] { 1, 4 },
            new int[] { 2, 1 },
            new int[] { 2, 2 }
        };
        if (skill_data_tbl[app.skillIdxSta][1] != 0 && target_idx >= btl_ply_max && app.btl_mst_zoku[target_idx - btl_ply_max] != 0) {
            for (i = 0; i < 4; i++) {
                if ((skill_data_tbl[app.skillIdxSta][1] & zoku_tbl[i][0]) != 0 && app.btl_mst_zoku[target_idx - btl_ply_max] == zoku_tbl[i][1]) {
                    // A match multiplies by 1.5; 200 becomes 300. If the target has the
                    // SYS_KEY_BUTTON_MOVE_END bit, the sign bit of flg2 is set and a status
                    // counter starts.
                    damage += damage >> 1;
                    if ((app.btl_chr_flg2[target_idx] & SYS_KEY_BUTTON_MOVE_END) != 0) {
                        app.btl_chr_flg2[target_idx] |= int.MinValue;
                        stat_counter_set(app, target_idx, KEY_DIR_2, 3, 3);
                    }
                }
            }
        }
        return damage;
    }

    /// <summary>
    /// Rolls hit and boosted-strike state for a normal attack and stores it in attack_hit_flg and
    /// the other_flg bit read by btl_damage_get. rate is the miss percent and deme_nyumetsu the
    /// boost percent.
    /// </summary>
    private void atk_hit_chk(GameLib app, int idx, int target, int mode) {
        int deme_nyumetsu = 4;
        int rate = 2;
        if (CheckChrWeapon(app, target, 67) != 0) {
            rate += KEY_DIR_17;
        }
        if (ace_soubi_chk(app, target, 226) != 0) {
            rate += KEY_DIR_20;
        }
        if (CheckChrArmor(app, idx, 181) != 0) {
            deme_nyumetsu += KEY_DIR_17;
        }
        if (CheckChrWeapon(app, idx, 118) != 0) {
            deme_nyumetsu = 100;
        }
        if (CheckChrArmor(app, idx, 179) != 0) {
            // Armor 179 on idx removes every miss chance, whatever the target's equipment added.
            rate = 0;
        }
        // Clears last attack's flags before rolling, so a stale boost or critical flag cannot
        // carry over.
        app.other_flg &= ~SYS_KEY_BUTTON_ON;
        app.nor_atk_hit_flg[target] = false;
        app.nor_atk_cri_flg[target] = false;
        app.attack_hit_flg = true;
        if (NextRandom(app) % 100 < rate) {
            app.attack_hit_flg = false;
        } else if (NextRandom(app) % 100 < deme_nyumetsu) {
            app.other_flg |= SYS_KEY_BUTTON_ON;
        }
        // Any of the status bits in 3328 on the target forces a hit after the rolls. The boost
        // flag is left as rolled.
        if ((app.btl_chr_stat[target] & 3328) != 0) {
            app.attack_hit_flg = true;
        }
        // A player's hit on an enemy in mode 0, with other_flg bit 8 clear, may start a combo. A
        // non-zero renkei_set result shows message 247.
        if (idx < btl_ply_max && (app.other_flg & 8) == 0 && mode == 0 && app.attack_hit_flg) {
            if (target >= btl_ply_max && renkei_set(app, target) != 0) {
                item_kouka_msg_set(app, 247, 0);
            }
        }
    }

    /// <summary>
    /// Returns idx unchanged while that character is alive and lacks flag 131072. Otherwise it
    /// picks a replacement on the same side: indexes below btl_ply_max for players, btl_ply_max up
    /// to btl_chr_max for enemies.
    /// </summary>
    private short target_reset(GameLib app, int idx, int mode) {
        int i = 0;
        int end = 0;
        int buff;
        int num = 0;
        int area_num = 6;
        int area_max = area_num + 6;
        if (app.btl_chr_hp[idx] <= 0 || (app.btl_chr_flg[idx] & 131072) != 0) {
            i = btl_ply_max;
            end = app.btl_chr_max;
            if (idx < btl_ply_max) {
                i = 0;
                end = btl_ply_max;
            }
            buff = i;
            // Mode 3 first tries the lowest living character not at position 1. If there is none,
            // it resets i and falls through to the general modes.
            if (mode == 3) {
                for (; i < end; i++) {
                    if (app.btl_chr_hp[i] > 0 && (app.btl_chr_flg[i] & 131072) == 0 && btl_chr_pos[i] != 1) {
                        break;
                    }
                }
                if (i != end) {
                    return (short)i;
                }
                i = buff;
            }
            if (mode == 0) {
                idx = 0;
                for (; i < end; i++) {
                    num = i;
                    // For the enemy side, it scans areas 6 to 11 in order for a living unflagged
                    // character. If every area is empty, num falls back to the first enemy index.
                    if (buff == btl_ply_max) {
                        while (true) {
                            num = buff;
                            for (; num < end; num++) {
                                if (area_num == app.btl_chr_area[num] && (app.btl_chr_flg[num] & 131072) == 0 && app.btl_chr_hp[num] > 0) {
                                    break;
                                }
                            }
                            if (num != end) {
                                break;
                            } else {
                                area_num++;
                                if (area_num >= area_max) {
                                    if (buff == btl_ply_max) {
                                        area_num = 6;
                                    } else {
                                        area_num = 0;
                                    }
                                    num = buff;
                                    break;
                                }
                            }
                        }
                    }
                    // If no candidate passes, idx stays at the 0 set above, so an all-dead side
                    // yields index 0.
                    if (app.btl_chr_hp[num] > 0 && (app.btl_chr_flg[num] & 131072) == 0) {
                        idx = num;
                        break;
                    }
                }
            } else {
                // Repeats passes over the side, taking each living candidate with a
                // KEY_DIR_ANA_ALL percent chance. num counts the living, so an empty side ends the
                // loop with the side's first index.
                while (true) {
                    idx = -1;
                    i = buff;
                    num = 0;
                    for (; i < end; i++) {
                        if (app.btl_chr_hp[i] > 0 && (app.btl_chr_flg[i] & 131072) == 0) {
                            num++;
                            if (NextRandom(app) % 100 < KEY_DIR_ANA_ALL) {
                                idx = i;
                                break;
                            }
                        }
                    }
                    if (idx != -1) {
                        break;
                    }
                    if (num == 0) {
                        idx = buff;
                        break;
                    }
                }
            }
        }
        return (short)idx;
    }

    /// <summary>
    /// Rebuilds btl_act_que_tbl in descending agility. Mode 1 puts all players before enemies, mode
    /// 2 puts enemies first, and any other mode mixes everyone. Each block is seeded with its first
    /// index, then que_tbl_fset sorts the rest.
    /// </summary>
    private void btl_que_tbl_set(GameLib app, int mode) {
        int i;
        app.moji_time = 6;
        if (mode == 1) {
            app.btl_moji_flg |= 4;
            btl_act_que_tbl[0] = 0;
            que_tbl_fset(app, 0, 0, btl_ply_max);
            btl_act_que_tbl[btl_ply_max] = btl_ply_max;
            que_tbl_fset(app, btl_ply_max, btl_ply_max, app.btl_emy_max);
            act_time_ini(app, 2);
            if (app.scr_hensu[519] != 89 && app.scr_hensu[519] != 95) {
                for (i = btl_ply_max; i < app.btl_chr_max; i++) {
                    app.btl_chr_vector[i] = 1;
                }
            }
        } else if (mode == 2) {
            app.btl_moji_flg |= 8;
            btl_act_que_tbl[0] = btl_ply_max;
            que_tbl_fset(app, 0, btl_ply_max, app.btl_emy_max);
            // The player block starts at offset btl_emy_max, right after the enemy block.
            btl_act_que_tbl[app.btl_emy_max] = 0;
            que_tbl_fset(app, app.btl_emy_max, 0, btl_ply_max);
            act_time_ini(app, 3);
            for (i = 0; i < btl_ply_max; i++) {
                app.btl_chr_vector[i] = 1;
                // Mode 2 toggles each player's position: 0 becomes 1, and 1 becomes 2, which wraps
                // back to 0.
                btl_chr_pos[i]++;
                if (btl_chr_pos[i] >= 2) {
                    btl_chr_pos[i] = 0;
                }
            }
        } else {
            app.btlaniTime = 0;
            btl_act_que_tbl[0] = 0;
            que_tbl_fset(app, 0, 0, app.btl_chr_max);
            act_time_ini(app, 0);
            act_time_ini(app, 1);
        }
        // The base act time is the mean agility of the queue's first and last entries. For 30 and
        // 10 it is 20.
        app.btl_act_stn_time = (short)((app.btl_chr_agl[btl_act_que_tbl[0]] + app.btl_chr_agl[btl_act_que_tbl[app.btl_chr_max - 1]]) >> 1);
    }

    /// <summary>
    /// Insertion sort of characters min_idx..min_idx+max-1 into btl_act_que_tbl from str_idx. Entry
    /// str_idx must already hold min_idx. Slower entries shift right and ties keep queue order.
    /// </summary>
    private void que_tbl_fset(GameLib app, int str_idx, int min_idx, int max) {
        for (int i = 1; i < max; i++) {
            int j = i - 1;
            for (; j >= 0; j--) {
                if (app.btl_chr_agl[btl_act_que_tbl[j + str_idx]] < app.btl_chr_agl[i + min_idx]) {
                    // The index simplifies to j + 1 + str_idx, which moves the entry one place
                    // right.
                    btl_act_que_tbl[i - (i - (j + 1)) + str_idx] = btl_act_que_tbl[j + str_idx];
                } else {
                    break;
                }
            }
            btl_act_que_tbl[j + 1 + str_idx] = (short)(i + min_idx);
        }
    }

    /// <summary>
    /// Queues one amount for display in req_dam_tbl and returns it after adjustment. Negative
    /// amounts may be cut, zeroed or bounced back to use_idx through recursive calls. Those calls
    /// target use_idx itself, so they skip the reaction block and cannot chain.
    /// </summary>
    private int dam_draw_req(GameLib app, int idx, int damage, int flg, int time, int wait) {
        int i, j;
        int use_idx = btl_act_que_tbl[0];
        if ((app.other_flg & 8) != 0) {
            use_idx = app.Attack_Target;
        }
        if (damage < 0) {
            if (flg != KEY_DIR_9) {
                // Clamps the magnitude with damage_counter_stop mode 0 and restores the sign.
                // KEY_DIR_9 entries skip this.
                damage = damage_counter_stop(app, damage * -1, 0) * -1;
            }
            if (idx != use_idx && damage < 0) {
                if ((app.btl_chr_flg[idx] & 1) != 0 && idx >= btl_ply_max) {
                    damage = -1;
                }
                if ((app.btl_chr_flg[idx] & 0x40400000) != 0) {
                    damage = 0;
                    if (CheckChrWeapon(app, idx, 136) != 0 && app.btl_chr_turn[idx] == 0) {
                        item_kouka_msg_set(app, 136, 1);
                    }
                }
                if (CheckChrArmor(app, idx, 192) != 0) {
                    // The arithmetic shift rounds toward negative infinity, so -5 becomes -3
                    // before clamping.
                    damage >>= 1;
                    damage = damage_counter_stop(app, damage * -1, 0) * -1;
                }
                if (app.btl_com_dat == 1 || app.btl_com_dat == 9) {
                    if ((app.btl_chr_flg2[idx] & 128) != 0) {
                        damage = -1;
                    }
                    if ((app.btl_chr_flg2[idx] & 65536) != 0 && app.btl_com_dat == 9) {
                        // Half is sent back to use_idx, or added to ref_dam_pt when
                        // rand_dam_req_flg batches returns. The target also takes only that half.
                        i = damage >> 1;
                        i = damage_counter_stop(app, i * -1, 0) * -1;
                        if (app.rand_dam_req_flg) {
                            app.ref_dam_pt += i;
                        } else {
                            dam_draw_req(app, use_idx, i, KEY_DIR_8, time, wait);
                        }
                        damage = i;
                    }
                    if (app.btl_com_dat == 1) {
                        if (CheckChrArmor(app, idx, 189) != 0) {
                            // Armor 189 sends double the amount to use_idx, while the target still
                            // takes it in full.
                            i = damage << 1;
                            i = damage_counter_stop(app, i * -1, 0) * -1;
                            dam_draw_req(app, use_idx, i, KEY_DIR_8, time, wait);
                        } else if (CheckChrArmor(app, idx, 190) != 0) {
                            damage = 0;
                        }
                        // Ace 257 on use_idx returns half only when the pending total in
                        // dam_keep_tbl plus this hit stays below the target's HP.
                        if (ace_soubi_chk(app, use_idx, 257) != 0 && app.dam_keep_tbl[idx] + damage * -1 < app.btl_chr_hp[idx]) {
                            i = damage >> 1;
                            i = damage_counter_stop(app, i * -1, 0) * -1;
                            dam_draw_req(app, use_idx, i, KEY_DIR_8, time, wait);
                        }
                    }
                } else {
                    if (app.btl_com_dat == 2) {
                        if ((app.btl_chr_flg2[idx] & 32768) != 0) {
                            damage = -1;
                        }
                        if ((app.btl_chr_flg2[idx] & 16384) != 0) {
                            i = damage >> 1;
                            i = damage_counter_stop(app, i * -1, 0) * -1;
                            if (app.rand_dam_req_flg) {
                                app.ref_dam_pt += i;
                            } else {
                                dam_draw_req(app, use_idx, i, KEY_DIR_8, time, wait);
                            }
                            damage = i;
                        }
                    }
                }
                // When this script condition holds and a player acted, a fifth is also sent to
                // use_idx. The target's own amount is unchanged.
                if (app.scr_flg[87] != 0 && app.scr_hensu[KEY_DIR_6] + 3 * app.scr_hensu[KEY_DIR_5] == 8 && use_idx < btl_ply_max) {
                    i = damage / 5;
                    i = damage_counter_stop(app, i * -1, 0) * -1;
                    if (app.rand_dam_req_flg) {
                        app.ref_dam_pt += i;
                    } else {
                        dam_draw_req(app, use_idx, i, KEY_DIR_8, time, wait);
                    }
                }
            }
        } else if (damage > 0) {
            // Positive amounts use damage_counter_stop mode 1.
            damage = damage_counter_stop(app, damage, 1);
        }
        i = 0;
        // Takes the first of 336 slots whose index is -1. If all are busy, nothing is queued but
        // the amount is still returned.
        for (; i < 336; i++) {
            if (app.req_dam_tbl[i][0] == -1) {
                app.req_dam_tbl[i][0] = (short)idx;
                app.req_dam_tbl_num[i] = damage;
                app.req_dam_tbl[i][2] = (short)flg;
                app.req_dam_tbl[i][3] = (short)time;
                app.req_dam_tbl[i][6] = app.req_dam_tbl[i][3];
                // The wait adds the target's btl_req_wait_time. Slot 6 keeps a copy of the display
                // time.
                app.req_dam_tbl[i][4] = (short)(wait + app.btl_req_wait_time[idx]);
                app.req_dam_tbl[i][5] = app.dam_draw_position;
                app.req_dam_tbl[i][1] = (short)use_idx;
                app.req_dam_tbl[i][7] = 0;
                if (app.btl_auto_flg) {
                    // In auto battle, non-negative waits drop to 0 and negative ones become half
                    // their size; a wait of -6 becomes 3. The display is also two frames shorter.
                    if (app.req_dam_tbl[i][4] >= 0) {
                        app.req_dam_tbl[i][4] = 0;
                    } else {
                        app.req_dam_tbl[i][4] = (short)(app.req_dam_tbl[i][4] * -1 / 2);
                    }
                    app.req_dam_tbl[i][3] -= 2;
                    app.req_dam_tbl[i][6] = app.req_dam_tbl[i][3];
                } else {
                    if (app.req_dam_tbl[i][4] < 0) {
                        app.req_dam_tbl[i][4] = (short)(app.req_dam_tbl[i][4] * -1);
                    }
                    if (flg != KEY_DIR_9) {
                        // damage_bunkai_set returns a count j for this amount. When it is 4 or
                        // more, display time grows by j - 2; 5 adds 3.
                        j = damage_bunkai_set(app, i, damage);
                        if (j >= 4) {
                            app.req_dam_tbl[i][3] += (short)(j - 2);
                            app.req_dam_tbl[i][6] = app.req_dam_tbl[i][3];
                        }
                    }
                }
                // dam_req_idx_max stays one past the highest slot ever filled.
                if (app.dam_req_idx_max < i + 1) {
                    app.dam_req_idx_max = (short)(i + 1);
                }
                break;
            }
        }
        if (damage < 0 && ace_soubi_chk(app, idx, 216) != 0) {
            // Ace 216 queues a positive entry on the same target sized by its return value over 5.
            // Example: -100 at 2 gives +40, and a share rounding to 0 becomes 1.
            i = damage * ace_soubi_chk(app, idx, 216) / 5;
            if (i == 0) {
                i = -1;
            }
            if (flg == KEY_DIR_5 || flg == 1) {
                dam_draw_req(app, idx, i * -1, 1, time, wait);
            } else {
                dam_draw_req(app, idx, i * -1, 0, time, wait);
            }
        }
        return damage;
    }
}
