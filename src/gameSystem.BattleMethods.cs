using System;

public partial class gameSystem
{
    /// <summary>
    /// Battle message log: two lines with a frame timer each. A new message goes to line 1 and
    /// pushes the previous one down to line 2. A time of -1 keeps the line until the log is
    /// cleared; a positive time counts down in btl_msg_log_ctrl.
    /// </summary>
    private void btl_msg_log_set(GameLib app, string head, string tail, int time)
    {
        if (!string.IsNullOrEmpty(app.btl_msg_log_tbl))
        {
            app.btl_msg_log_tbl2 = app.btl_msg_log_tbl;
            app.btl_msg_log_time2 = app.btl_msg_log_time;
        }
        app.btl_msg_log_tbl = string.Concat(head, tail);
        app.btl_msg_log_time = (short)time;
    }

    /// <summary>
    /// Writes line 2 only: the second line of a two-line message.
    /// </summary>
    private void btl_msg_log_set2(GameLib app, string str, int time)
    {
        app.btl_msg_log_tbl2 = str;
        app.btl_msg_log_time2 = (short)time;
    }

    private void btl_msg_log_clear(GameLib app)
    {
        app.btl_msg_log_tbl = null;
        app.btl_msg_log_tbl2 = null;
        app.btl_msg_log_time = -1;
        app.btl_msg_log_time2 = -1;
    }

    /// <summary>
    /// Counts the line timers down one frame. A line whose timer runs out is removed and its time
    /// becomes -1, which lets the next turn clear the log.
    /// </summary>
    private void btl_msg_log_ctrl(GameLib app)
    {
        if (app.btl_msg_log_time > 0 && --app.btl_msg_log_time == 0)
        {
            app.btl_msg_log_tbl = null;
            app.btl_msg_log_time = -1;
        }
        if (app.btl_msg_log_time2 > 0 && --app.btl_msg_log_time2 == 0)
        {
            app.btl_msg_log_tbl2 = null;
            app.btl_msg_log_time2 = -1;
        }
    }

    /// <summary>
    /// Draws the lines that hold text in a banner at the top of the battle area.
    /// </summary>
    private void btl_msg_log_draw(GameLib app)
    {
        bool has1 = !string.IsNullOrEmpty(app.btl_msg_log_tbl);
        bool has2 = !string.IsNullOrEmpty(app.btl_msg_log_tbl2);
        if (!has1 && !has2)
        {
            return;
        }
        int y = 21;
        window_draw(app, 80, 16, game_disp_width - 160, (has1 && has2) ? 70 : 38, 128);
        setFont(0, 22);
        __setColor(app, 16777215);
        if (has1)
        {
            drawString_sub(app, app.btl_msg_log_tbl, game_disp_width / 2, y, 1);
            y += 32;
        }
        if (has2)
        {
            drawString_sub(app, app.btl_msg_log_tbl2, game_disp_width / 2, y, 1);
        }
    }

    /// <summary>
    /// Starts status counter no of idx. The counter counts turns up from 0: from sta turns on the
    /// status may wear off, at max turns it always does.
    /// </summary>
    private void stat_counter_set(GameLib app, int idx, int no, int sta, int max)
    {
        app.btl_chr_stat_counter[idx][no] = 0;
        app.btl_stat_chk_start_cnt[idx][no] = (sbyte)sta;
        app.btl_stat_chk_max_cnt[idx][no] = (sbyte)max;
    }

    /// <summary>
    /// Ticks status counter no of idx by one turn. When it runs out, the bits flg are cleared from
    /// btl_chr_stat (mode 0, with its stat bonus), btl_chr_flg (1) or btl_chr_flg2 (2), the counter
    /// is reset and 1 is returned; otherwise 0.
    /// </summary>
    private int stat_counter_reset(GameLib app, int idx, int no, int flg, int mode)
    {
        sbyte[] cnt = app.btl_chr_stat_counter[idx];
        int sta = app.btl_stat_chk_start_cnt[idx][no];
        int max = app.btl_stat_chk_max_cnt[idx][no];
        if (cnt[no] < sbyte.MaxValue)
        {
            cnt[no]++;
        }
        if (cnt[no] < sta)
        {
            return 0;
        }
        // Between sta and max the chance grows each turn, so every turn in the range is equally
        // likely to be the last. For 5..8: 1/4, 1/3, 1/2, then certain.
        if (cnt[no] < max && NextRandom(app) % (max - cnt[no] + 1) != 0)
        {
            return 0;
        }
        if (mode == 0)
        {
            btl_statu_reset(app, idx, flg);
        }
        else if (mode == 1)
        {
            app.btl_chr_flg[idx] &= ~flg;
        }
        else
        {
            app.btl_chr_flg2[idx] &= ~flg;
        }
        stat_counter_set(app, idx, no, 0, 0);
        return 1;
    }

    /// <summary>
    /// Returns 1 when idx is taken by a hit-all action: present and alive, or dead when the action
    /// revives (skill effect KEY_DIR_7, or a revival item). 524288 (out of the battle) and 0x20000
    /// are never taken, as at the target cursor and in living_chr_get.
    /// </summary>
    private int zen_tag_chk(GameLib app, int idx)
    {
        if ((app.btl_chr_flg[idx] & (0x20000 | 524288)) != 0)
        {
            return 0;
        }
        bool revive = app.btl_com_dat == 2 && skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_7
            || app.btl_com_dat == 3 && (item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_9 || item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_10);
        if (revive)
        {
            return app.btl_chr_hp[idx] <= 0 ? 1 : 0;
        }
        return app.btl_chr_hp[idx] > 0 ? 1 : 0;
    }

    /// <summary>
    /// Puts the target cursor on the first target the current command may take: side 0 the party,
    /// side 1 the enemies.
    /// </summary>
    private void fast_tag_set(GameLib app, int side)
    {
        fast_tag_set_sub(app, side, 0);
    }

    /// <summary>
    /// Mode 0 first searches the first valid target of the side (party in slot order, enemies in
    /// area order); mode 1 keeps selUse. Then the target table is filled for selUse as the command
    /// would hit it, and tag_set_flg tells whether the choice can be confirmed.
    /// </summary>
    private void fast_tag_set_sub(GameLib app, int side, int mode)
    {
        int i, found = -1;
        int act = btl_act_que_tbl[0];
        int com = app.btl_com_dat;
        int sk = app.skillIdxSta;
        int shape = skill_data_tbl[sk][3];
        bool useSkl = com == 2 || com == 9 || com == 3;
        bool revive = com == 3 && (item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_9 || item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_10)
            || com == 2 && sk < 94 && skill_data_tbl[sk][8] == KEY_DIR_7;
        if (mode == 0)
        {
            if (side == 0)
            {
                // The same checks as the party cursor in btl_main phase 6.
                if (sk < 94 && (shape == 1 || skill_data_tbl[sk][11] == -2))
                {
                    found = act;
                }
                for (i = 0; found == -1 && i < btl_ply_max; i++)
                {
                    if (revive)
                    {
                        if (app.btl_chr_hp[i] <= 0 && (app.btl_chr_flg[i] & 524288) == 0)
                        {
                            found = i;
                        }
                    }
                    else if ((app.btl_chr_flg[i] & 524288) == 0 && app.btl_chr_hp[i] > 0)
                    {
                        if (!useSkl || (shape != 3 && shape != 5 && shape != 4 || btl_chr_pos[i] == 0) && (skill_data_tbl[sk][11] != -6 || i != act))
                        {
                            found = i;
                        }
                    }
                }
            }
            else
            {
                // The same checks as the enemy cursor in phase 7; the lowest area wins.
                for (i = btl_ply_max; i < app.btl_chr_max; i++)
                {
                    if (app.btl_chr_hp[i] <= 0)
                    {
                        continue;
                    }
                    bool ok;
                    if (useSkl)
                    {
                        ok = app.btl_chr_size[i] == 4 || shape != 3 && shape != 5 && shape != 4 && btl_chr_pos[i] == 1 || shape != 10 && btl_chr_pos[i] == 0;
                    }
                    else
                    {
                        ok = btl_atk_chk(app, i) != 0;
                    }
                    if (ok && (found == -1 || app.btl_chr_area[i] < app.btl_chr_area[found]))
                    {
                        found = i;
                    }
                }
                if (found != -1)
                {
                    found -= btl_ply_max;
                }
            }
            if (found != -1)
            {
                app.selUse = found;
            }
        }
        int tag = app.selUse;
        if (side == 0)
        {
            app.area_check = (sbyte)app.selUse;
        }
        else
        {
            tag += btl_ply_max;
            app.area_check = (sbyte)(app.btl_chr_area[tag] - 6);
        }
        btl_target_reset(app);
        int effFlg = com == 3 ? item_effect_no_tbl[app.have_item_list[app.itemIdx]][1] : 0;
        if (com == 3 && (effFlg & 4195328) == 0)
        {
            // Items that do not act as a skill hit one target, or the whole side when flagged.
            if ((effFlg & 1075380480) != 0)
            {
                int first = side == 0 ? 0 : btl_ply_max;
                int end = side == 0 ? btl_ply_max : app.btl_chr_max;
                for (i = first; i < end; i++)
                {
                    if (zen_tag_chk(app, i) != 0)
                    {
                        btl_target_set(app, i);
                    }
                }
            }
            else
            {
                btl_target_set(app, tag);
            }
        }
        else
        {
            skl_target_set(app, tag);
        }
        app.tag_set_flg = app.tag_set_idx_max > 0;
    }

    /// <summary>
    /// Starts the use of the item at have_item_list[item_idx] on tag. Mode 0 is an attack item,
    /// resolved through its skill (already in skillIdxSta); mode 1 applies the item's own effect
    /// through btl_efe_draw. btl_damage_point carries the amount, -2 for a full SP restore and -1
    /// for a status-type item. One item is used up unless it is a reusable one.
    /// </summary>
    private void btl_item_use_dat_set(GameLib app, int item_idx, int mode, int tag)
    {
        int act = btl_act_que_tbl[0];
        int item = app.have_item_list[item_idx];
        int effFlg = item_effect_no_tbl[item][1];
        int type = item_dat_tbl[item][2];
        app.btl_com_dat = 3;
        app.Attack_Target = (short)tag;
        // The target table is filled while choosing; it is only empty when nothing was shown.
        if (app.tag_set_idx_max == 0)
        {
            btl_target_set(app, tag);
        }
        app.btl_damage_point = 0;
        if (mode == 0)
        {
            app.btl_effect = KEY_DIR_2;
        }
        else
        {
            app.btl_effect = 14;
            // Amounts follow the field menu: types 1-5 heal HP, 6-10 SP, 11-14 both.
            if ((effFlg & 2) != 0)
            {
                if ((effFlg & 1) != 0 && type >= 11 && type <= 14)
                {
                    app.btl_damage_point = item_heal_hmp_add_tbl[1][type - 11];
                }
                else if (type >= 6 && type <= 10)
                {
                    app.btl_damage_point = item_heal_mp_add_tbl[type - 6];
                }
            }
            else if ((effFlg & (1 | 4194304)) != 0)
            {
                if (type >= 1 && type <= 5)
                {
                    app.btl_damage_point = item_heal_hp_add_tbl[type - 1];
                }
                else
                {
                    app.btl_damage_point = item_effect_no_tbl[item][2];
                }
            }
            else if ((effFlg & SYS_KEY_BUTTON_ON) == 0)
            {
                app.btl_damage_point = -1;
            }
        }
        app.btlaniTime = 0;
        app.btl_chr_flg[act] |= 2;
        app.btl_pha = 4;
        btl_msg_log_set(app, japan ? item_nam_tbl[item] : e_item_nam_tbl[item], string.Empty, -1);
        // As in the field menu, items with flag KEY_DIR_19 and without USER_KEY_BUTTON_MAX are
        // kept.
        if ((item_dat_tbl[item][0] & KEY_DIR_19) == 0 || (item_dat_tbl[item][0] & USER_KEY_BUTTON_MAX) != 0)
        {
            item_chk(app, item, 0);
        }
    }

    /// <summary>
    /// Sets the starting action counters of one side after btl_que_tbl_set ordered the queue.
    /// Modes 0/1 (party/enemies) start at a full gauge. Modes 2/3 give the party/enemies the
    /// first turns: counters 0, 1, 2... in queue order, so they act before anyone else.
    /// </summary>
    private void act_time_ini(GameLib app, int mode)
    {
        int first = 0;
        int end = btl_ply_max;
        if (mode == 1 || mode == 3)
        {
            first = btl_ply_max;
            end = app.btl_chr_max;
        }
        int order = 0;
        for (int q = 0; q < app.btl_chr_max; q++)
        {
            int c = btl_act_que_tbl[q];
            if (c < first || c >= end)
            {
                continue;
            }
            app.btl_act_que_time_cnt[c] = mode >= 2 ? order : app.btl_act_stn_time * KEY_DIR_7;
            order++;
        }
    }

    /// <summary>
    /// Returns 1 while a damage number (a negative amount) is on screen for idx.
    /// </summary>
    private int dam_draw_now_chk(GameLib app, int idx)
    {
        for (int i = 0; i < app.dam_req_idx_max; i++)
        {
            if (app.req_dam_tbl[i][0] == idx && app.req_dam_tbl[i][3] != -1 && app.req_dam_tbl[i][4] == 0 && app.req_dam_tbl_num[i] < 0)
            {
                return 1;
            }
        }
        return 0;
    }

    /// <summary>
    /// Draws the 160-pixel backdrop column at x from image slot KEY_DIR_17, moved by the battle
    /// scroll offsets. A wider image is cut into columns that repeat. While an effect shakes the
    /// screen, the backdrop jumps 2 pixels up and down on alternate frames.
    /// </summary>
    private void btl_map_draw(GameLib app, int x)
    {
        int tex = all_img[KEY_DIR_17];
        int w = tex == -1 ? 0 : tex_getWidth(tex);
        if (w <= 0)
        {
            return;
        }
        int u = (x % w + w) % w;
        int y = 0;
        if (back_shake)
        {
            y = (app.sysTim & 1) != 0 ? 2 : -2;
        }
        SprReq(tex, x + app.btl_scr_ofs_x + app.btl_scr_ofs_x2 + app.btl_scr_ofs_x3, y, u, 0, Math.Min(160, w - u), tex_getHeight(tex), 0, 0, 100, 100, 0, -1, 0);
    }

    /// <summary>
    /// Empties the lists of skills learned in this battle (1-based numbers, 0 ends a list).
    /// </summary>
    private void get_skill_tbl_clear(GameLib app)
    {
        for (int i = 0; i < 4; i++)
        {
            app.get_skill_tbl_idx[i] = 0;
            for (int j = 0; j < app.btl_get_skill[i].Length; j++)
            {
                app.btl_get_skill[i][j] = 0;
            }
        }
    }

    /// <summary>
    /// Takes exp from the exp still needed (668 + chr * 2) of party slot idx. Each level reached
    /// is queued in lvup_cnt[3] for the result screen, and the need for the following level is
    /// added. Fallen or absent members and level 998 get nothing.
    /// </summary>
    private void exp_dat_set(GameLib app, int idx, int exp)
    {
        int chr = app.scr_hensu[269 + idx];
        if (chr < 0 || chr_hp_get(app, chr, 1) <= 0 || (app.btl_chr_flg[idx] & 524288) != 0)
        {
            return;
        }
        int lv = app.scr_hensu[273 + chr] + app.lvup_cnt[3][idx];
        if (lv >= 998)
        {
            return;
        }
        int rest = sint_get(app, app.scr_hensu, 668 + chr * 2) - exp;
        while (rest <= 0 && lv < 998)
        {
            app.lvup_cnt[3][idx]++;
            lv++;
            if (lv < 98)
            {
                rest += ply_next_lv[lv];
            }
            else if (lv < 998)
            {
                rest += 1100000;
            }
        }
        sint_set(app, app.scr_hensu, 668 + chr * 2, Math.Max(rest, 0));
    }

    /// <summary>
    /// Recomputes the burst skills a character has mastered, in its own block of KEY_DIR_10
    /// skills: those the equipped weapon teaches, and the first (weapon level / KEY_DIR_ANA_ALL)
    /// of the block. Modes 0 and 1 take a party slot, modes 2 and 3 a character number. Mode 0
    /// (battle results) also lists each newly learned skill in btl_get_skill.
    /// </summary>
    private void bskill_master_chk(GameLib app, int idx, int mode)
    {
        int chr = mode <= 1 ? app.scr_hensu[269 + idx] : idx;
        if (chr < 0 || chr > 3)
        {
            return;
        }
        int wep = app.scr_hensu[330 + chr];
        bool hasWep = wep >= KEY_DIR_ANA_ALL3 && wep < 144;
        int mastered = hasWep ? get_wep_jyukuren(app, wep) / KEY_DIR_ANA_ALL : 0;
        for (int i = 0; i < KEY_DIR_10; i++)
        {
            int skl = chr * KEY_DIR_10 + i;
            int on = hasWep && (i < mastered || fast_skl_on_chk(app, chr, wep, skl) != 0) ? 1 : 0;
            int was = sint_bit_get(app, app.scr_hensu, 368 + chr * 8, 8, skl + 1) != 0 ? 1 : 0;
            if (on == was)
            {
                continue;
            }
            sint_bit_set(app, app.scr_hensu, 368 + chr * 8, 8, skl + 1, on);
            if (on != 0 && mode == 0)
            {
                int n = now_get_skill_max(app, idx);
                if (n < app.btl_get_skill[idx].Length)
                {
                    app.btl_get_skill[idx][n] = (short)(skl + 1);
                }
            }
        }
    }

    /// <summary>
    /// Equips chr with the strongest item of the list built for slot app.selEqu (weapon strength
    /// or armour defence from get_soubi_dat), if it beats the equipped one.
    /// </summary>
    private void saikyou_soubi_set(GameLib app, int chr)
    {
        int best = -1;
        int bestVal = get_soubi_dat(app, app.scr_hensu[soubi_idx_tbl[app.selEqu] + chr]);
        for (int i = 0; i < app.have_item_list_max; i++)
        {
            int item = app.have_item_list[i];
            if (item == 9999)
            {
                continue;
            }
            int val = get_soubi_dat(app, item);
            if (val > bestVal)
            {
                best = item;
                bestVal = val;
            }
        }
        if (best != -1)
        {
            item_soubi(app, app.selEqu, best, chr, -1);
        }
    }

    /// <summary>
    /// Runs after each script command. Its only hint is its name; the frame's own check,
    /// ijyou_soubi_chk, puts a slot a command left out of its item range back to the value kept
    /// at the frame start, so that check is run here while those values are kept.
    /// </summary>
    private void dortevia_soubi_chk(GameLib app)
    {
        if (app.keep_data_chk_start != 0)
        {
            ijyou_soubi_chk(app);
        }
    }
}
