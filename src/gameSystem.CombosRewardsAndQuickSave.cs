using UnityEngine;

public partial class gameSystem
{
    /// <summary>
    /// Applies the follow-up hits of a combined attack on the battler tag. Each player battler
    /// qualifies when its btl_chr_flg2 has bit 0x80000, its renkei_atk_chr_idx equals tag, and it
    /// is not the current actor btl_act_que_tbl[0]. For each one it computes a halved damage,
    /// requests its draw, adds it to the target's running damage, and queues a sound wait. It
    /// returns 1 if any partner hit, otherwise 0.
    /// </summary>
    int renkei_dam_set(GameLib app, int tag)//tag = dameged
    {
        int i;
        int j;
        int k;
        int l;
        int dam;
        int dam_new;
        int repeat_num;
        int check_snd_wait;
        int dam_over_flg = 0;

        // Each partner's number is drawn at its own position, starting at 1 and advanced once per
        // drawn hit.
        app.dam_draw_position = 1;
        check_snd_wait = 1;
        if (app.btl_auto_flg_chg_chk_flg != true && app.sys_save[9] == 1 && app.btl_auto_flg != true)
        {
            check_snd_wait = 3;
        }
        for (i = 0; i < btl_ply_max; ++i) // battler
        {
            if ((app.btl_chr_flg2[i] & 0x80000) != 0 && app.renkei_atk_chr_idx[i] == tag && i != btl_act_que_tbl[0])
            {
                dam = btl_damage_get(app, i, tag, 0);
                // A partner's hit is half of a normal hit before nor_atk_dam_chk_chk adjusts it;
                // for example, 41 becomes 20.
                dam >>= 1;
                dam = nor_atk_dam_chk_chk(app, i, tag, dam);
                // With repeat_num fixed at 1, the inner loop draws exactly one hit per qualifying
                // partner.
                repeat_num = 1;
                if (app.renkei_atk_hit_flg[i] != false)
                {
                    // A partner that hits always shows at least 1 damage and makes the method
                    // return 1. A partner that missed draws 0 and leaves the return value
                    // unchanged.
                    if (dam <= 0)
                    {
                        dam = 1;
                    }
                    dam_over_flg = 1;
                }
                else
                {
                    dam = 0;
                }
                dam_new = dam;
                for (k = 0; k < repeat_num; ++k)
                {
                    dam = dam_draw_req_sub(app, tag, dam, check_snd_wait, 2);
                    // Nothing is counted when the drawn value is 0, when the target passes
                    // ace_soubi_chk for 249, or when non_death_chk reports it. In those cases the
                    // damage total, over-kill count and combo count stay as they were.
                    if ((dam != 0) && (((ace_soubi_chk(app, tag, 249) != 0)) || ((non_death_chk(app, tag) != 0))) == false)
                    {
                        // dam_keep_tbl collects the negation of each drawn value. Once that total
                        // reaches the target's current HP, every further hit adds one to
                        // over_kill_num.
                        app.dam_keep_tbl[tag] += (dam * -1);
                        if (app.btl_chr_hp[tag] <= app.dam_keep_tbl[tag])
                        {
                            ++app.over_kill_num[tag];
                        }
                        skl_combo_num_add(app, i);
                    }
                    // The wait goes into the first free slot (-1) of the KEY_DIR_7 sound requests,
                    // and snd_set_idx_max is raised to cover it. If every slot is taken, this hit
                    // queues no sound.
                    for (l = 0; l < KEY_DIR_7; ++l)
                    {
                        if (req_dam_sound[l] == -1)
                        {
                            req_dam_sound[l] = (sbyte)check_snd_wait;
                            if (app.snd_set_idx_max < l + 1)
                            {
                                app.snd_set_idx_max = (short)(l + 1);
                            }
                            break;
                        }
                    }
                    if (repeat_num == 1 || k == 1)
                    {
                        if (app.btl_auto_flg_chg_chk_flg != true && app.sys_save[9] == 1 && app.btl_auto_flg != true)
                        {
                            check_snd_wait += 3;
                        }
                        else
                        {
                            ++check_snd_wait;
                        }
                    }
                    ++app.dam_draw_position;
                    dam = dam_new;
                }
            }
        }
        return dam_over_flg;
    }


    /// <summary>
    /// Adds gold, which may be negative, to script variable 242 and caps it at 99999999. Only the
    /// upper bound is enforced; a large negative amount can take the total below zero. For a
    /// negative amount, its absolute value is also added to variable 503, which is capped at
    /// 999999999. For example, a value of -500 lowers 242 by 500 and raises 503 by 500.
    /// </summary>
    void hen_gold_add(GameLib app, int gold)
    {
        sint_add(app, app.scr_hensu, 242, gold);
        if (sint_get(app, app.scr_hensu, 242) >= 99999999)
        {
            sint_set(app, app.scr_hensu, 242, 99999999);
        }
        if (gold < 0)
        {
            sint_add(app, app.scr_hensu, 503, (gold * -1));
            if (sint_get(app, app.scr_hensu, 503) > 999999999)
            {
                sint_set(app, app.scr_hensu, 503, 999999999);
            }
        }
    }


    /// <summary>
    /// Takes battler idx out of the fight. It stops its effects, sets its HP to 0, removes it from
    /// the action queue and updates the death counters. For enemies, it also lowers the monster
    /// count and the forward or back row count according to btl_chr_pos. Finally, it rewrites its
    /// flag words and logs a message.
    /// </summary>
    void jyogai_set(GameLib app, int idx)
    {
        efe_kill(app.edri_efe_buf_keep[idx]);
        app.edri_efe_buf_keep[idx] = -1;
        if (idx >= btl_ply_max)
        {
            // Enemy slots are cleared through btl_chr_clear; player slots only lose their two
            // effect handles.
            btl_chr_clear(app, idx);
        }
        else
        {
            efe_kill(app.eishou_efe_buf_keep[idx]);
            app.eishou_efe_buf_keep[idx] = -1;
            efe_kill(app.edri_efe_buf_keep[idx]);
            app.edri_efe_buf_keep[idx] = -1;
        }
        app.btl_chr_hp[idx] = 0;
        btl_que_chr_del(app, idx);
        ++app.btl_chr_death;
        if (idx < btl_ply_max)
        {
            ++app.btl_ply_death;
        }
        else
        {
            --app.btl_mst_max;
            // Position 0 counts toward forward_cnt and any other position toward back_cnt, so the
            // row totals stay in step with btl_mst_max.
            if (btl_chr_pos[idx] == 0)
            {
                --app.forward_cnt;
            }
            else
            {
                --app.back_cnt;
            }
        }
        app.btl_chr_flg[idx] &= 129658880;
        app.btl_chr_flg[idx] &= -1128292353;
        app.btl_chr_flg2[idx] &= -16641;
        // The OR comes after the three masks, so bit 0x80000 ends up set whatever the masks
        // cleared.
        app.btl_chr_flg[idx] |= 524288;
        app.bcombo_ply_flg = false;
        app.auto_kinshi_flg = false;
        // When a player is acting, the Japanese log reads "knocked away"; when an enemy is acting,
        // it reads "was knocked away". The English text is the same in both cases.
        if (btl_act_que_tbl[0] < btl_ply_max)
        {
            if (japan)
            {
                btl_msg_log_set2(app, "弾き飛ばした!", KEY_DIR_MOVE);
            }
            else
            {
                btl_msg_log_set2(app, "Repelled!", KEY_DIR_MOVE);
            }
        }
        else if (japan)
        {
            btl_msg_log_set2(app, "弾き飛ばされた!", KEY_DIR_MOVE);
        }
        else
        {
            btl_msg_log_set2(app, "Repelled!", KEY_DIR_MOVE);
        }
    }


    /// <summary>
    /// Applies status effect flg to battler tag. Flags 4 to 7 change a parameter through
    /// para_chg_dat_set. Each of them passes its own flg and a KEY_DIR constant, and then asks for
    /// a status redraw. The other handled flags roll through btl_status_set. On success they start
    /// a counter with stat_counter_set; on failure with miss_flg set they request a zero-value
    /// draw. Unlisted flags only clear attack_hit_flg.
    /// </summary>
    void kyoutuu_stat_set(GameLib app, int tag, int flg, int num, int rnd, int wait, int miss_flg)
    {
        // This is cleared before any branch runs. As a result, callers such as ikari_set never
        // read a true value left over from an earlier call, unless this call's branch sets it
        // again.
        app.attack_hit_flg = false;
        int dif2;
        if (flg == 4)
        {
            // The change is -40 by default and -20 on an enemy target when btl_esc_flg is false.
            // For example, an enemy target outside escape gets -20.
            dif2 = -40;
            if (app.btl_esc_flg != true && tag >= btl_ply_max)
            {
                dif2 = -20;
            }
            // When btl_com_dat is 8, the seventh argument is 5 instead of 8. Flags 5, 6 and 7
            // below repeat this pattern.
            if (app.btl_com_dat == 8)
            {
                para_chg_dat_set(app, tag, num, wait, 4, 5, 5, KEY_DIR_2, dif2, miss_flg);
            }
            else
            {
                para_chg_dat_set(app, tag, num, wait, 4, 5, 8, KEY_DIR_2, dif2, miss_flg);
            }
            app.ply_stat_draw_flg = 1;
            return;
        }
        if (flg == 7)
        {
            dif2 = -40;
            if (app.btl_esc_flg != true && tag >= btl_ply_max)
            {
                dif2 = -20;
            }
            if (app.btl_com_dat == 8)
            {
                para_chg_dat_set(app, tag, num, wait, 7, 5, 5, KEY_DIR_5, dif2, miss_flg);
            }
            else
            {
                para_chg_dat_set(app, tag, num, wait, 7, 5, 8, KEY_DIR_5, dif2, miss_flg);
            }
            app.ply_stat_draw_flg = 1;
            return;
        }
        if (flg == 6)
        {
            dif2 = -40;
            if (app.btl_esc_flg != true && tag >= btl_ply_max)
            {
                dif2 = -20;
            }
            if (app.btl_com_dat == 8)
            {
                para_chg_dat_set(app, tag, num, wait, 6, 5, 5, KEY_DIR_4, dif2, miss_flg);
            }
            else
            {
                para_chg_dat_set(app, tag, num, wait, 6, 5, 8, KEY_DIR_4, dif2, miss_flg);
            }
            app.ply_stat_draw_flg = 1;
            return;
        }
        if (flg == 5)
        {
            dif2 = -40;
            if (app.btl_esc_flg != true && tag >= btl_ply_max)
            {
                dif2 = -20;
            }
            if (app.btl_com_dat == 8)
            {
                para_chg_dat_set(app, tag, num, wait, 5, 5, 5, KEY_DIR_3, dif2, miss_flg);
            }
            else
            {
                para_chg_dat_set(app, tag, num, wait, 5, 5, 8, KEY_DIR_3, dif2, miss_flg);
            }
            app.ply_stat_draw_flg = 1;
            return;
        }
        if (flg == KEY_DIR_MOVE)
        {
            btl_status_set(app, tag, flg, rnd);
            if (app.attack_hit_flg)
            {
                // Only the KEY_DIR_MOVE and KEY_DIR_0 effects set bit 0x40000 in btl_chr_flg on
                // success.
                app.btl_chr_flg[tag] |= 0x40000;
                stat_counter_set(app, tag, 4, 5, 8);
                return;
            }
            if (miss_flg != 0)
            {
                dam_draw_req(app, tag, 0, 0, 4, wait);
                return;
            }
            return;
        }
        else if (flg == KEY_DIR_0)
        {
            btl_status_set(app, tag, flg, rnd);
            if (app.attack_hit_flg)
            {
                app.btl_chr_flg[tag] |= 0x40000;
                stat_counter_set(app, tag, 5, 5, 8);
                return;
            }
            if (miss_flg != 0)
            {
                dam_draw_req(app, tag, 0, 0, 4, wait);
                return;
            }
            return;
        }
        else if (flg == 10)
        {
            btl_status_set(app, tag, flg, rnd);
            if (app.attack_hit_flg)
            {
                if (app.btl_com_dat == 8)
                {
                    // When btl_com_dat is 8, the counter gets 4, 4 instead of 5, 8. Flags 8 and 11
                    // use the same switch, with 4, 4 against 5, 5.
                    stat_counter_set(app, tag, 2, 4, 4);
                    return;
                }
                stat_counter_set(app, tag, 2, 5, 8);
                return;
            }
            else if (miss_flg != 0)
            {
                dam_draw_req(app, tag, 0, 0, 4, wait);
                return;
            }
        }
        else if (flg == 14)
        {
            btl_status_set(app, tag, flg, rnd);
            if (app.attack_hit_flg)
            {
                stat_counter_set(app, tag, 6, 5, 8);
                return;
            }
            if (miss_flg != 0)
            {
                dam_draw_req(app, tag, 0, 0, 4, wait);
                return;
            }
            return;
        }
        else if (flg == 9)
        {
            btl_status_set(app, tag, flg, rnd);
            if (app.attack_hit_flg)
            {
                stat_counter_set(app, tag, 1, 5, 8);
                return;
            }
            if (miss_flg != 0)
            {
                dam_draw_req(app, tag, 0, 0, 4, wait);
                return;
            }
        }
        else if (flg == 8)
        {
            btl_status_set(app, tag, flg, rnd);
            if (app.attack_hit_flg)
            {
                // If the target already has bit 0x800, the effect cancels instead. The mask -2305
                // is ~0x900, so bits 0x800 and 0x100 are both cleared, and the speed change is
                // reset to 0.
                if ((app.btl_chr_stat[tag] & 0x800) != 0)
                {
                    app.btl_chr_stat[tag] &= -2305;
                    app.btl_chr_add_agl2[tag] = 0;
                    return;
                }
                app.btl_chr_add_agl2[tag] = (short)KEY_DIR_2;
                if (app.btl_com_dat == 8)
                {
                    stat_counter_set(app, tag, 0, 4, 4);
                    return;
                }
                stat_counter_set(app, tag, 0, 5, 5);
                return;
            }
            else if (miss_flg != 0)
            {
                dam_draw_req(app, tag, 0, 0, 4, wait);
                return;
            }
        }
        else if (flg == 11)
        {
            btl_status_set(app, tag, flg, rnd);
            if (app.attack_hit_flg)
            {
                // The same cancel path as flag 8, but tested on SYS_KEY_BUTTON_ON. On a new
                // application, the speed change is -15 rather than KEY_DIR_2.
                if ((app.btl_chr_stat[tag] & SYS_KEY_BUTTON_ON) != 0)
                {
                    app.btl_chr_stat[tag] &= -2305;
                    app.btl_chr_add_agl2[tag] = 0;
                    return;
                }
                app.btl_chr_add_agl2[tag] = (short)-15;
                if (app.btl_com_dat == 8)
                {
                    stat_counter_set(app, tag, 3, 4, 4);
                    return;
                }
                stat_counter_set(app, tag, 3, 5, 5);
                return;
            }
            else if (miss_flg != 0)
            {
                dam_draw_req(app, tag, 0, 0, 4, wait);
                return;
            }
        }
    }


    /// <summary>
    /// Rolls whether a skill hit stuns tag_idx and returns 1 on success. It only applies for
    /// btl_com_dat 9 or 2, against the opposite side, and when skill column 2 is neither 9 nor 10.
    /// A player actor can stun up to three times per stan_hit_num count; an enemy actor can stun
    /// once.
    /// </summary>
    int skl_stan_chk(GameLib app, int skl, int tag_idx, int dam)
    {
        int ret = 0;

        if ((app.btl_com_dat == 9 || app.btl_com_dat == 2) && chr_grp_chk(app, (int)btl_act_que_tbl[0], tag_idx) == 0 && skill_data_tbl[app.skillIdxSta][2] != 10 && skill_data_tbl[app.skillIdxSta][2] != 9)
        {
            if ((btl_act_que_tbl[0] < btl_ply_max && app.stan_hit_num < 3) || (btl_act_que_tbl[0] >= btl_ply_max && app.stan_hit_num < 1))
            {
                // The chance is the damage as a percentage of max HP, divided by 5. For example,
                // 500 damage on 1000 max HP gives 500/5*100/1000 = 10. Damage below 5 gives 0.
                int hp_per = dam / 5 * 100 / (int)app.btl_chr_hp_max[tag_idx];

                // The cap applies before the skill override and the +10 bonus, so both can exceed
                // KEY_DIR_7.
                if (hp_per > KEY_DIR_7)
                {
                    hp_per = KEY_DIR_7;
                }
                // If skill column 8 is 211, the computed chance is replaced by the fixed value in
                // column 11.
                if (skill_data_tbl[app.skillIdxSta][8] == 211)
                {
                    hp_per = skill_data_tbl[app.skillIdxSta][11];
                }
                else if (btl_act_que_tbl[0] < btl_ply_max && app.scr_hensu[521 + (int)app.scr_hensu[269 + btl_act_que_tbl[0]]] == 500)
                {
                    hp_per += 10;
                }
                // A player target halves the chance, and an enemy target outside escape divides it
                // by 3. For example, the 10 above becomes 5 for a player target or 3 for an enemy
                // target.
                if (tag_idx < btl_ply_max)
                {
                    hp_per >>= 1;
                }
                else if (app.btl_esc_flg != true && tag_idx >= btl_ply_max)
                {
                    hp_per /= 3;
                }
                if (app.konran_tag_chg_flg)
                {
                    hp_per = 0;
                }
                // On success, the stun counter rises, and the actor's btl_chr_skill_tag records
                // the stunned target.
                if ((int)NextRandom(app) % 100 < hp_per)
                {
                    ret = 1;
                    ++app.stan_hit_num;
                    app.btl_chr_skill_tag[(int)btl_act_que_tbl[0]] = (sbyte)tag_idx;
                }
            }
        }
        return ret;
    }


    /// <summary>
    /// Returns 1 when both indices are on the same side, meaning both are players (below
    /// btl_ply_max) or both are enemies, and 0 otherwise.
    /// </summary>
    int chr_grp_chk(GameLib app, int idx, int idx2)
    {
        int ret = 0;

        if ((idx < btl_ply_max && idx2 < btl_ply_max) || (idx >= btl_ply_max && idx2 >= btl_ply_max))
        {
            ret = 1;
        }
        return ret;
    }


    /// <summary>
    /// Picks the content of a chest enemy and stores it in takara_item_idx, which stays -1 for an
    /// empty chest. Enemy numbers 125 to 129 select rows 0 to 4 of item_tbl. Each row holds item
    /// and weight pairs followed by -1; because Length/2 is integer division, the trailing -1 is
    /// never read as a pair.
    /// </summary>
    void get_kibako_item_set(GameLib app, int idx)
    {
        short[][] item_tbl = new short[][] {
            new short[] { 
                1, 200, 
                6, 200, 
                KEY_DIR_31, 170, 
                KEY_DIR_14, KEY_ALL_WORK_IDX, 
                KEY_DIR_21, KEY_ALL_WORK_IDX, 
                196, 90, 
                199, KEY_DIR_ANA_ALL, 
                KEY_DIR_24, KEY_DIR_17, 
                206, KEY_DIR_7, 
                -1 },
            new short[] { 
                2, 200, 
                7, 200, 
                KEY_DIR_21, 170, 
                KEY_DIR_2, KEY_ALL_WORK_IDX, 
                KEY_DIR_19, KEY_ALL_WORK_IDX, 
                197, 90, 
                198, KEY_DIR_ANA_ALL, 
                KEY_DIR_25, KEY_DIR_17, 
                246, KEY_DIR_7, 
                -1 },
            new short[] { 
                8, 200, 
                KEY_DIR_31, 200, 
                KEY_DIR_4, 170, 
                KEY_DIR_30, KEY_ALL_WORK_IDX, 
                KEY_DIR_0, KEY_ALL_WORK_IDX, 
                KEY_DIR_5, 90, 
                KEY_DIR_22, KEY_DIR_ANA_ALL, 
                KEY_DIR_23, KEY_DIR_17, 
                259, KEY_DIR_7, 
                -1 },
            new short[] { 
                3, 200, 
                9, 200, 
                KEY_DIR_31, 170, 
                KEY_DIR_3, KEY_ALL_WORK_IDX, 
                KEY_DIR_18, KEY_ALL_WORK_IDX, 
                KEY_DIR_22, 90, 
                KEY_DIR_6, KEY_DIR_ANA_ALL, 
                KEY_DIR_27, KEY_DIR_17, 
                260, KEY_DIR_7, 
                -1 },
            new short[] { 
                9, 200, 
                14, 200, 
                KEY_DIR_20, 158, 
                KEY_DIR_18, KEY_ALL_WORK_IDX, 
                4, KEY_ALL_WORK_IDX, 
                KEY_DIR_28, 90, 
                KEY_DIR_26, 60, 
                263, KEY_DIR_17, 
                262, KEY_DIR_9, 
                -1 }
        };
        int i;
        int j;
        int num_x;
        int num = 0;

        app.takara_item_idx = -1;
        if (app.btl_emy_no[idx] >= 125 && app.btl_emy_no[idx] < 130)
        {
            i = app.btl_emy_no[idx] - 125;
            // The 0 to 999 draw is taken before the 98% roll, so both random values are consumed
            // even when the chest ends up empty.
            num_x = NextRandom(app) % 1000;
            if (NextRandom(app) % 100 < 98)
            {
                int item_kibako_type_cnt = item_tbl[i].Length / 2;

                // This special case stores item 265 and sets chizu_item_no to a uniformly chosen
                // item from the row, ignoring the weights.
                if (app.scr_hensu[KEY_DIR_9] >= 130 && NextRandom(app) % 100 < KEY_DIR_8 && app.scr_flg[500] == 0)
                {
                    app.takara_item_idx = 265;
                    j = NextRandom(app) % item_kibako_type_cnt;
                    app.chizu_item_no = item_tbl[i][j * 2];
                }
                else
                {
                    j = 0;
                    // A cumulative weight walk chooses the item. For row 0 with num_x 450, the
                    // running sums are 200, 400 and 570, so the third pair's item is chosen. If
                    // num_x reaches the sum of all weights, nothing is chosen and the result stays
                    // -1.
                    while (j < item_kibako_type_cnt)
                    {
                        num += item_tbl[i][j * 2 + 1];
                        if (num_x < num)
                        {
                            app.takara_item_idx = item_tbl[i][j * 2];
                            break;
                        }
                        j++;
                    }
                }
            }
        }
    }


    /// <summary>
    /// Resolves a chest using takara_item_idx from get_kibako_item_set. Mode 0 only sets bit
    /// 0x20000 on the battler, whether or not the chest holds anything. Any other mode copies
    /// pattern entry ptn*4+2 over ptn*4 and logs the result. For a found item, it also adds the
    /// item to the inventory unless 99 are already held; at 99 the message still appears, but the
    /// count stays the same.
    /// </summary>
    void get_takara_set(GameLib app, int idx, int mode)
    {
        if (mode != 0)
        {
            app.all_ptn[(int)(app.btl_chr_ptn[idx] * 4)] = app.all_ptn[(int)(app.btl_chr_ptn[idx] * 4 + 2)];
        }
        if (app.takara_item_idx >= 0)
        {
            if (mode == 0)
            {
                app.btl_chr_flg[idx] |= 0x20000;
            }
            else
            {
                if (japan)
                {
                    btl_msg_log_set(app, item_nam_tbl[app.takara_item_idx], "を手に入れた!", KEY_DIR_7);
                }
                else
                {
                    btl_msg_log_set(app, e_item_nam_tbl[app.takara_item_idx], " found!", KEY_DIR_7);
                }
                app.moji_time = KEY_DIR_7;
                if (app.takara_item_idx != -1 && get_have_item_num(app, app.takara_item_idx, 0) < 99)
                {
                    item_chk(app, app.takara_item_idx, 1);
                }
            }
        }
        else if (mode == 0)
        {
            app.btl_chr_flg[idx] |= 0x20000;
        }
        else
        {
            if (japan)
            {
                btl_msg_log_set2(app, "からっぽだった･･", 10);
            }
            else
            {
                btl_msg_log_set2(app, "It was empty...", 10);
            }
            app.moji_time = 10;
        }
    }
    /// <summary>
    /// Records enemy idx in the six-slot area table, which is laid out as two rows of three. An
    /// area reduced to 0 to 5 writes that slot directly. Size 4 fills column area%3 in both rows;
    /// for example, a reduced value of 4 fills slots 1 and 4.
    /// </summary>
    void area_emy_idx_set(GameLib app, int area, int idx, int size)
    {
        // KEY_DIR_0 is treated as area 12 before the shared subtraction, and areas from
        // KEY_DIR_MOVE up lose an extra 6.
        if (area == KEY_DIR_0)
        {
            area = 6;
        }
        else if (area >= KEY_DIR_MOVE)
        {
            area -= 6;
        }
        area -= 6;
        if (size == 4)
        {
            app.area_emy_idx_tbl[area % 3] = (sbyte)idx;
            app.area_emy_idx_tbl[area % 3 + 3] = (sbyte)idx;
            return;
        }
        app.area_emy_idx_tbl[area] = (sbyte)idx;
    }
    /// <summary>
    /// Returns 1 if an enemy of this size can be placed, and 0 otherwise. A regular size needs any
    /// free area from 6 to 11. Size 4 needs a column idx where both 6+idx and 9+idx are free,
    /// matching the layout used by area_emy_idx_set.
    /// </summary>
    int area_free_chk(GameLib app, int size)
    {
        int flg = 0;
        int idx;
        int area_num = 6;
        if (size == 4)
        {
            area_num = 3;
        }
        idx = 0;
        while (idx < area_num)
        {
            if (size == 4)
            {
                if (area_chr_chk(app, 6 + idx) == 0 && area_chr_chk(app, 6 + idx + 3) == 0)
                {
                    break;
                }
            }
            else if (area_chr_chk(app, 6 + idx) == 0)
            {
                break;
            }
            idx++;
        }
        if (idx != area_num)
        {
            flg = 1;
        }
        return flg;
    }
    /// <summary>
    /// Clears every slot holding idx, or all six slots when idx is -1.
    /// </summary>
    void area_data_del(GameLib app, int idx)
    {
        int i;
        for (i = 0; i < 6; ++i)
        {
            if (app.area_emy_idx_tbl[i] == idx || idx == -1)
            {
                app.area_emy_idx_tbl[i] = (sbyte)-1;
            }
        }
    }
    /// <summary>
    /// Returns the attack bonus of a weapon in the range KEY_DIR_ANA_ALL3 to 143, and 0 for any
    /// other value. The bonus is the base strength plus proficiency/10, minus variable 781+offset
    /// divided by 10. Maxed proficiency of 9999 adds the base a second time. For example, base 30,
    /// proficiency 250 and stored 100 give 30 + 25 - 10 = 45.
    /// </summary>
    int wep_atk_chg_chk(GameLib app, int chr, int wep)
    {
        int dam_dif = 0;
        if (wep >= KEY_DIR_ANA_ALL3 && wep < 144)
        {
            dam_dif = wep_str_tbl[wep - KEY_DIR_ANA_ALL3];
            dam_dif += get_wep_jyukuren(app, wep) / 10 - app.scr_hensu[781 + wep - KEY_DIR_ANA_ALL3] / 10;
            if (get_wep_jyukuren(app, wep) == 9999)
            {
                dam_dif += wep_str_tbl[wep - KEY_DIR_ANA_ALL3];
            }
        }
        return dam_dif;
    }
    /// <summary>
    /// Returns the defence bonus of armour 144 to 195 worn by chr: the base defence plus that
    /// character's proficiency/10, with the base added again at 9999. For example, base 12 at 9999
    /// gives 12 + 999 + 12 = 1023.
    /// </summary>
    int amr_def_chg_chk(GameLib app, int chr, int amr)
    {
        int def_dif = 0;
        if (amr >= 144 && amr < 196)
        {
            def_dif = amr_def_tbl[amr - 144];
            def_dif += get_amr_jyukuren(app, chr, amr) / 10;
            if (get_amr_jyukuren(app, chr, amr) == 9999)
            {
                def_dif += amr_def_tbl[amr - 144];
            }
        }
        return def_dif;
    }
    /// <summary>
    /// Deals max hits to idx, or with flg 99 only plays their sounds. In the damage pass, each hit
    /// is half the original (mode 0) or original/max, with a minimum of 1. Each hit is drawn,
    /// totalled in all_damage_point and counted toward over-kill and combo. For example, 100 damage
    /// over 3 hits gives 50 each in mode 0 and 33 each otherwise.
    /// </summary>
    void plu_hit_dam_set(GameLib app, int idx, int dam, int wait, int max, int mode, int use_idx, int flg)
    {
        int j;
        int dam_btl_ori;
        int i;

        dam_btl_ori = dam;
        if (flg != 99)
        {
            app.all_damage_point = 0;
        }
        for (i = 0; i < max; ++i)
        {
            if (flg != 99)
            {
                dam = dam_btl_ori;
                if (mode == 0)
                {
                    dam >>= 1;
                }
                else
                {
                    dam /= max;
                }
                if (dam <= 0)
                {
                    dam = 1; // ここでダメージ値が最小値になる
                }
                // A target whose btl_chr_def is -1 ignores the hit with a KEY_DIR_ANA_ALL percent
                // chance, except for flg 6.
                if (app.btl_chr_def[idx] == -1 && flg != 6 && NextRandom(app) % 100 < KEY_DIR_ANA_ALL)
                {
                    dam = 0;
                }

                dam = dam_draw_req_sub(app, idx, dam, wait + i, flg);

                app.all_damage_point += (dam * -1);
                if ((ace_soubi_chk(app, (int)idx, 249) == 0 && non_death_chk(app, idx) == 0) == true)
                {
                    app.dam_keep_tbl[(int)idx] += (dam * -1);
                    if (dam != 0)
                    {
                        if (app.btl_chr_hp[(int)idx] <= app.dam_keep_tbl[(int)idx])
                        {
                            ++app.over_kill_num[(int)idx];
                        }
                        skl_combo_num_add(app, use_idx);
                    }
                }
                ++app.dam_draw_position;
                // Draw positions cycle through 0 to 6.
                if (app.dam_draw_position >= 7)
                {
                    app.dam_draw_position = 0;
                }
            }
            else if (app.sys_save[9] == 1 && app.btl_auto_flg != true)
            {
                for (j = 0; j < KEY_DIR_7; ++j)
                {
                    if (req_dam_sound[j] == -1)
                    {
                        req_dam_sound[j] = (sbyte)(wait + (i << 1));
                        if (app.snd_set_idx_max < j + 1)
                        {
                            app.snd_set_idx_max = (short)(j + 1);
                        }
                        break;
                    }
                }
            }
            else
            {
                snd_req_sub(app, KEY_DIR_2, 1);
            }
        }
        if (flg != 99)
        {
            // The stored wait is that of the last hit, wait + (max-1)*2; for example, wait 10 and
            // 3 hits give 14. With max 0, no hit is made and the stored value is wait - 2.
            app.keep_atk_wait = (sbyte)(wait + (i - 1 << 1));
            return;
        }
        app.keep_snd_wait = (sbyte)(wait + (i - 1 << 1));
    }
    /// <summary>
    /// Adds 2 to the shared combo count when battler idx passes ace_soubi_chk for
    /// SYS_KEY_BUTTON_ON, and 1 otherwise. The count is capped at 999.
    /// </summary>
    void skl_combo_num_add(GameLib app, int idx)
    {
        if (ace_soubi_chk(app, idx, SYS_KEY_BUTTON_ON) != 0)
        {
            app.skl_combo_num += 2;
        }
        else
        {
            ++app.skl_combo_num;
        }
        if (app.skl_combo_num > 999)
        {
            app.skl_combo_num = 999;
        }
    }
    /// <summary>
    /// Copies all 901 flags and 1669 variables into the quick-save buffers. It then overwrites
    /// entries 551, 552 and 662 of the copy only with x, y and muki, so the live scr_hensu stays
    /// unchanged.
    /// </summary>
    void q_save(GameLib app, int x, int y, int muki)
    {
        int i;
        for (i = 0; i < 901; ++i)
        {
            app.mem_flg_q[i] = app.scr_flg[i];
        }
        for (i = 0; i < 1669; ++i)
        {
            app.mem_hensu_q[i] = app.scr_hensu[i];
        }
        app.mem_hensu_q[551] = (short)x;
        app.mem_hensu_q[552] = (short)y;
        app.mem_hensu_q[662] = (short)muki;
    }
    /// <summary>
    /// Restores the quick-save buffers written by q_save into the live flags and variables,
    /// including the stored x, y and muki entries, before load_set runs.
    /// </summary>
    void q_load(GameLib app)
    {
        int i;
        for (i = 0; i < 901; ++i)
        {
            app.scr_flg[i] = app.mem_flg_q[i];
        }
        for (i = 0; i < 1669; ++i)
        {
            app.scr_hensu[i] = app.mem_hensu_q[i];
        }
        load_set(app, true);
    }
    /// <summary>
    /// Runs and draws the three-option menu: continue the battle for 100 KRP, retry from the start,
    /// or return to the title. While efe_draw_flg is 0, it reads input. Once efe_draw_flg has bit
    /// 0x80, it applies the choice and resets efe_draw_flg to 0. The menu is drawn on every call
    /// while q_active2 is 0.
    /// </summary>
    void q_select(GameLib app)
    {
        string[] q_str_item_j;
        string[] q_str_item_e;
        q_str_item_j = new string[]{
                "この戦闘の続きから再挑戦（１００ＫＲＰ消費）",
                "この戦闘の始めから再挑戦",
                "タイトルへ戻る" };
        q_str_item_e = new string[]{
                "Continue battle (Costs 100 KRP)",
                "Retry",
                "Return to title" };
        int i;
        int j;
        i = 0;
        if (app.efe_draw_flg == 0)
        {
            // A direct-select key pressed while none of the 0x4C9 hold bits is down picks an
            // option through get_sc_key_idx. It also counts as confirming it.
            if ((app.joyCnt & 0x4C9L) == 0L)
            {
                if ((app.joyTrg & 58720256L) != 0L)
                {
                    j = app.selAsk;
                    app.selAsk = get_sc_key_idx(app.joyTrg & 58720256L);
                    ++i;
                }
            }
            if (i != 2)
            {
                if ((app.joyTrg & _KEY_DIR_SELECT) != 0L || i != 0)
                {
                    // Continuing requires the stored balance plus the pending change
                    // btl_shouhi_agp_num to reach 100. After one continue leaves -100 pending, a
                    // second continue needs a balance of 200.
                    if (app.selAsk != 0 || sint_get(app, app.kakin_hensu, 0) + app.btl_shouhi_agp_num >= 100)
                    {
                        snd_req_sub(app, KEY_DIR_4, 1);
                        if (app.selAsk != 0)
                        {
                            efe_set(app, 14, 5, 0, 0, 0);
                        }
                        else
                        {
                            // Continuing does not start the effect. Instead it sets q_active2,
                            // which stops the menu drawing, and clears bits in joyTrg so the same
                            // press is not read again.
                            app.q_active2 = 1;
                            app.joyTrg &= -25166849L;
                            app.not_flip_cnt = 1;
                        }
                    }
                }
                else if ((app.joyCnt & 1L) != 0L)
                {
                    snd_req_sub(app, KEY_DIR_3, 1);
                    // Hold bit 1 moves the selection back and bit 8 moves it forward, wrapping
                    // between 0 and 2.
                    --app.selAsk;
                    if (app.selAsk < 0)
                    {
                        app.selAsk = 2;
                    }
                }
                else if ((app.joyCnt & 8L) != 0L)
                {
                    snd_req_sub(app, KEY_DIR_3, 1);
                    ++app.selAsk;
                    if (app.selAsk > 2)
                    {
                        app.selAsk = 0;
                    }
                }
            }
        }
        else if ((app.efe_draw_flg & 0x80) != 0)
        {
            if (app.selAsk == 1)
            {
                // Any pending KRP change is added to the balance and saved before leaving, so a
                // charge from an earlier continue is not lost.
                if (app.btl_shouhi_agp_num != 0)
                {
                    sint_add(app, app.kakin_hensu, 0, app.btl_shouhi_agp_num);
                    data_idx_save_short(app, app.kakin_hensu, 5, 0, app.kakin_hensu.Length);
                    app.btl_shouhi_agp_num = 0;
                }
                btl_retry(app);
            }
            else if (app.selAsk == 0)
            {
                if (sint_get(app, app.kakin_hensu, 0) + app.btl_shouhi_agp_num >= 100)
                {
                    app.gamPha = KEY_DIR_21;
                    app.btl_pha = 5;
                    for (int i3 = 0; i3 < btl_ply_max; i3++)
                    {
                        // Sets bit 67108864 on every player battler as part of the revive.
                        app.btl_chr_flg2[i3] |= 67108864;
                    }
                    app.zenmetu_flg = false;
                    app.battle_flg = true;
                    app.fukkatu_flg = true;
                    app.battle_end_flg = false;
                    app.scr_flg[KEY_DIR_25] = 0;
                    if (japan)
                    {
                        btl_msg_log_set(app, "全回復で復活！！", string.Empty, KEY_DIR_17);
                    }
                    else
                    {
                        btl_msg_log_set(app, "Revive with full HP and SP!", string.Empty, KEY_DIR_17);
                    }
                    app.btl_auto_flg = false;
                    // The 100 KRP charge is left pending rather than applied. It is applied by the
                    // add-and-save steps on retry or on returning to the title.
                    app.btl_shouhi_agp_num = -100;
                    bgm_stop(app);
                    bgm_req(app, (int)app.keep_bgm_no);
                }
            }
            else
            {
                app.gamPha = 5;
                app.fade_cnt = 5;
                if (app.btl_shouhi_agp_num != 0)
                {
                    sint_add(app, app.kakin_hensu, 0, app.btl_shouhi_agp_num);
                    data_idx_save_short(app, app.kakin_hensu, 5, 0, app.kakin_hensu.Length);
                    app.btl_shouhi_agp_num = 0;
                }
            }
            // Retry and title both reset the battle's combo, reward tallies and move offsets, and
            // clear all effects.
            if (app.selAsk != 0)
            {
                app.skl_combo_num = 0;
                app.skl_combo_draw_num = 0;
                app.skl_combo_draw_num_sub = 0;
                app.btl_get_skill_point_bonus = 0;
                app.btl_get_gold_bonus = 0;
                app.btl_get_exp_bonus = 0;
                app.btl_get_exp = 0;
                app.btl_get_gold = 0;
                app.get_item_cnt = 0;
                for (int i2 = 0; i2 < app.btl_chr_max; i2++)
                {
                    btl_chr_move_x[i2] = 0;
                    btl_chr_move_y[i2] = 0;
                }
                efe_all_reset(0, 0);
            }
            app.efe_draw_flg = 0;
        }
        if (app.q_active2 == 0)
        {
            setFont(0, KEY_DIR_17);
            for (int k = 0; k < 3; ++k)
            {
                // The rows are 62 pixels apart, with text at y 250, 312 and 374. Each row is also
                // registered as a touch key, KEY_DIR_10 + k.
                window_draw(app, 72, 246 + k * 62, game_disp_width - 140, KEY_DIR_ANA_ALL3, 4194304);
                sys_key_req(KEY_DIR_10 + k, 72, 246 + k * 62, game_disp_width - 140, KEY_DIR_ANA_ALL3, 1, 2);
                int height = 1;
                __setColor(app, 16777215);
                if (k == app.selAsk)
                {
                    cur_disp(app, 76, 250 + k * 62, game_disp_width - 148, KEY_DIR_29, 0);
                    __setColor(app, 16776960);
                    setHutiColor(app, 0);
                    // The variable height is passed as draw flags. Bit 4 is set on the selected
                    // row.
                    height |= 4;
                }
                // An unaffordable continue row is drawn in grey, and it also loses bit 4 when
                // selected.
                if (k == 0 && sint_get(app, app.kakin_hensu, 0) + app.btl_shouhi_agp_num < 100)
                {
                    if (k == app.selAsk)
                    {
                        height &= -5;
                    }
                    __setColor(app, 8421504);
                }
                if (japan)
                {
                    drawString_sub(app, q_str_item_j[k], game_disp_width / 2, 250 + k * 62, height);
                }
                else
                {
                    drawString_sub(app, q_str_item_e[k], game_disp_width / 2, 250 + k * 62, height);
                }
            }
            setFont(0, KEY_DIR_9);
        }
    }

    /// <summary>
    /// リトライ用のデータ初期化。フラグとシナリオ変数およびバトルフィールドを保存する
    /// </summary>
    void btl_retry_data_init(GameLib app)
    {
        // The counts match q_save, but the copy goes into separate battle-retry buffers, so a
        // quick save does not disturb the retry point.
        int i;
        for (i = 0; i < 901; ++i)
        {
            app.mem_flg_btl[i] = app.scr_flg[i];
        }
        for (i = 0; i < 1669; ++i)
        {
            app.mem_hensu_btl[i] = app.scr_hensu[i];
        }
        app.mem_scr_btl_field = app.scr_btl_field;
        // The flag is cleared here, and btl_retry sets it to 1. Without this call first, btl_retry
        // restores whatever the mem_*_btl buffers hold.
        app.btl_retry_flg = 0;
    }
    /// <summary>
    /// 戦闘をリトライする。保存したフラグ、シナリオ変数、バトルフィールドを戻し、ゲームフェイズを設定し、bgmを止め、バトルリトライフラグをONにする
    /// </summary>
    void btl_retry(GameLib app)
    {
        int i;
        for (i = 0; i < 901; ++i)
        {
            app.scr_flg[i] = app.mem_flg_btl[i];
        }
        for (i = 0; i < 1669; ++i)
        {
            app.scr_hensu[i] = app.mem_hensu_btl[i];
        }
        app.gamPha = KEY_DIR_SHARP;
        app.scr_btl_field = app.mem_scr_btl_field;
        bgm_stop(app);
        app.btl_retry_flg = 1;
    }

    /// <summary>
    /// Staggers response waits for the side of tag, and only when the sound-wait condition of
    /// renkei_dam_set holds. It scans player indices 0 to btl_ply_max, or enemy areas 6 to
    /// KEY_DIR_MOVE. Each area index that also appears in btl_tag_set_tbl gets 0, 2, 4 and so on,
    /// in scan order. For example, targeted areas 6 and 8 get 0 and 2.
    /// </summary>
    void tag_req_wait_set(GameLib app, int tag)
    {
        int i;
        int j;
        int btl_tag_set_tbl;
        int area_idx;
        int req_wait = 0;
        if (app.btl_auto_flg_chg_chk_flg != true && app.sys_save[9] == 1 && app.btl_auto_flg != true)
        {
            int stt = 0;
            int end = stt + btl_ply_max;
            if (tag >= btl_ply_max)
            {
                stt = 6;
                end = KEY_DIR_MOVE;
            }
            for (i = stt; i < end; ++i)
            {
                area_idx = area_emy_idx_get(app, i);
                if (area_idx != -1)
                {
                    for (j = 0; j < app.tag_set_idx_max; ++j)
                    {
                        btl_tag_set_tbl = (int)app.btl_tag_set_tbl[j];
                        if (btl_tag_set_tbl == area_idx)
                        {
                            app.btl_req_wait_time[area_idx] = (sbyte)req_wait;
                            req_wait += 2;
                            break;
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Returns 1 only for an enemy index while non_death_flg is set. Player indices always get 0.
    /// </summary>
    int non_death_chk(GameLib app, int idx)
    {
        int flg = 0;
        if (idx >= btl_ply_max)
        {
            flg = ((!app.non_death_flg) ? 0 : 1);
        }
        return flg;
    }
    void ref_ere_del(GameLib app, int idx)
    {
        app.btl_chr_flg[idx] &= -16801793;
        app.btl_chr_flg2[idx] &= -81921;
    }
    void sbar_key_chk(GameLib app)
    {
    }
    /// <summary>
    /// Proficiency of a weapon from KEY_DIR_ANA_ALL3 up to 143 is read from scr_hensu starting at
    /// 689. For any other value it returns 0.
    /// </summary>
    int get_wep_jyukuren(GameLib app, int wep)
    {
        if (wep >= KEY_DIR_ANA_ALL3 && wep < 144)
        {
            return (int)app.scr_hensu[689 + (wep - KEY_DIR_ANA_ALL3)];
        }
        return 0;
    }
    /// <summary>
    /// Armour proficiency is stored per character, in blocks of KEY_DIR_ANA_ALL3 entries starting
    /// at 919, and indexed by armour number minus 144.
    /// </summary>
    int get_amr_jyukuren(GameLib app, int chr, int arm)
    {
        if (arm >= 144 && arm < 196)
        {
            return (int)app.scr_hensu[919 + chr * KEY_DIR_ANA_ALL3 + (arm - 144)];
        }
        return 0;
    }
    /// <summary>
    /// Loads a monster picture into image slot KEY_DIR_5. The low byte of img_no is the pattern and
    /// bits 8 to 15 pick the image number; a negative img_no gives pattern -1. Patterns below
    /// KEY_DIR_7 load from a "mon" image, and higher ones from a "bos" image with KEY_DIR_7
    /// subtracted. For example, 0x0305 with pattern 5 below KEY_DIR_7 loads "mon3".
    /// </summary>
    void chizu_mon_img_get(GameLib app, int img_no, int pal_flg)
    {
        int ptn;
        int bos_sta_idx;
        string str = string.Empty;
        int[] color = new int[3];
        short[] rct = new short[] { 0, 0, 0, 0, -1 };
        image_delete(app, KEY_DIR_5);
        bos_sta_idx = 128;
        ptn = img_no < 0 ? -1 : img_no & 0xff;
        if ((img_no >> 8 & 0xFF) != 0)
        {
            // The high byte is used only for patterns below KEY_DIR_17. Otherwise bos_sta_idx
            // stays 128, which selects "mon0" or "bos0".
            if (ptn < KEY_DIR_7)
            {
                bos_sta_idx = img_no >> 8 & 0xFF;
            }
            else if (ptn < KEY_DIR_17)
            {
                bos_sta_idx = img_no >> 8 & 0xFF;
                if (bos_sta_idx < 0)
                {
                    bos_sta_idx = 128;
                }
            }
        }
        if (ptn < KEY_DIR_7)
        {
            if (bos_sta_idx == 128)
            {
                str = "mon0";
            }
            else
            {
                str = string.Format("mon{0}", bos_sta_idx);
            }
        }
        else
        {
            if (bos_sta_idx == 128)
            {
                str = "bos0";
            }
            else
            {
                str = string.Format("bos{0}", bos_sta_idx);
            }
            ptn -= KEY_DIR_7;
        }
        if (pal_flg == 0)
        {
            image_ptn_set_name(app, str, KEY_DIR_5, rct, 359, ptn, 128);
        }
        else
        {
            // A nonzero pal_flg draws the picture tinted with RGB 160,0,0, or with 77,77,189 when
            // pal_flg is 2.
            color[0] = 160;
            color[1] = 0;
            color[2] = 0;
            if (pal_flg == 2)
            {
                color[0] = 77;
                color[1] = 77;
                color[2] = 189;
            }
            image_ptn_setRGB(app, str, ptn, KEY_DIR_5, rct, 359, -1, color[0], color[1], color[2]);
        }
        // Pattern entries 1436 to 1439 are set to 1, 1 and the two get_image_size values minus 2.
        app.all_ptn[1436] = 1;
        app.all_ptn[1437] = 1;
        app.all_ptn[1438] = (short)(get_image_size(app, KEY_DIR_5, 0) - 2);
        app.all_ptn[1439] = (short)(get_image_size(app, KEY_DIR_5, 1) - 2);
    }
    // 敵の怒りステータスをつける処理
    void ikari_set(GameLib app, int idx, int rnd)
    {
        // Only enemies without bit 2048 (0x800) are tried, with an rnd percent chance. Because
        // that bit is clear, the cancel path in kyoutuu_stat_set's flag 8 branch is never taken
        // from here. The call passes 100 as rnd, and the effect handle is kept only when
        // attack_hit_flg reports success.
        if (idx >= btl_ply_max && (app.btl_chr_stat[idx] & 2048) == 0 && NextRandom(app) % 100 < rnd)
        {
            kyoutuu_stat_set(app, idx, 8, 0, 100, 0, 0);
            if (app.attack_hit_flg)
            {
                app.battle_efe_idx = (short)efe_req(0, KEY_DIR_15, 0, 0, idx + 1, 0, 0);
            }
        }
    }
}
