/*
 * Runs one frame of a turn-based battle as a state machine keyed on app.btl_pha. The character
 * whose turn it is always sits at btl_act_que_tbl[0]. Indices below btl_ply_max are party members
 * and higher indices are enemies, whose per-enemy arrays use the index minus btl_ply_max. The
 * phases cover waiting for the actor (0, 1), scripted monster events from btl_mon_thk_tbl (29,
 * 30), start-of-turn status handling (26), action execution, the command menu or enemy AI (2),
 * target and list menus (6, 7, 8, 9), the escape roll (12), the post-action wait (32),
 * end-of-action bookkeeping (5), and the victory, reward and defeat screens (27, 16 to 19, 28).
 * Most phases return early and resume on the next call, so lasting state lives on app and on
 * shared tables, and goto chains let one frame run through several phases.
 */
using UnityEngine;

public partial class gameSystem
{
    /// <summary>
    /// Handles the current phase, plus any phases reached by goto fall-through, then returns.
    /// Phases that wait on timers, effects or input just return until their condition clears, so
    /// the battle only advances through repeated calls with the same app.
    /// </summary>
    private void btl_main(GameLib app)
    {
        // Scratch integers shared by every phase, whose meaning changes from case to case. Values
        // survive a goto into the next case: case 29 leaves sub and loop set for the event
        // bookkeeping, and case 32 leaves sub set for the decision to fall into case 5.
        int idx = 0;
        int sub = 0;
        int flag = 0;
        int tmp = 0;
        int cnt = 0;
        int loop = 0;
        // Extra delay for the per-target hit effects requested in phase 2. The random-hit loop
        // overwrites it for each hit, so effects requested before that loop use this starting
        // value of 4.
        int waitTime = 4;
        int efeNo = 0;
        int chrNo = 0;
        int k = 0;
        int hitCount = 0;
        int prevSel = 0;
        int keyMode = 0;
        int len = 0;
        // eventHit is the per-entry match flag in both think-table scans. eventDone stops case
        // 30's generic completion block when event 107 has already recorded itself.
        bool eventHit = false;
        bool eventDone = false;
        // skipTurn is set in case 26 when a status or rule costs the actor its turn. autoChanged
        // is true only in the frame that auto battle was switched on; phases 6 to 9 copy it into
        // btl_auto_chg_flg so the next frame abandons the open menu.
        bool skipTurn = false;
        bool autoChanged = false;
        string msgHead = string.Empty;

        // An open field menu takes the whole frame. While scr_hensu[636] is zero and mnuFlg is
        // nonzero, menu_ctrl handles input and no battle phase runs; mnuFlg equal to KEY_DIR_19
        // also requests a map redraw.
        if (app.scr_hensu[636] == 0 && app.mnuFlg != 0)
        {
            if (app.mnuFlg == KEY_DIR_19)
            {
                app.map_rewrite_flg = 1;
            }
            menu_ctrl(app);
            return;
        }

        // Key bit 512 toggles auto battle, but only during a battle that has not ended and while
        // auto_kinshi_flg is clear. Switching it on clears sftKeyChg and raises autoChanged, and
        // the status panel is asked to redraw with value 2.
        if (app.battle_flg && !app.battle_end_flg && !app.auto_kinshi_flg && (app.joyTrg & 512L) != 0L)
        {
            app.btl_auto_flg = !app.btl_auto_flg;
            app.sftKeyChg2 = 6;
            app.btl_auto_flg_chg_chk_flg = true;
            if (app.btl_auto_flg)
            {
                app.sftKeyChg = 0;
                app.sftKeyChg2 = KEY_DIR_3;
                autoChanged = true;
            }
            app.ply_stat_draw_flg = 2;
        }

        // Runs in the frame after auto was switched on inside a menu phase. The actor's pending
        // choice is dropped and the battle goes back to phase 2, where the auto checks pick an
        // action. The command cursor is rebuilt with six entries when scr_hensu[KEY_DIR_7] is at
        // least 140 or scr_hensu[667] is set (the same test that unlocks the command 0 shortcut),
        // and with five otherwise.
        if (app.btl_auto_chg_flg)
        {
            app.btl_auto_chg_flg = false;
            // -268435461 is the complement of 268435460, so bits 4 and 268435456 of the actor's
            // flags are cleared. Bit 4 is the committed-action flag that phase 2 tests.
            app.btl_chr_flg[btl_act_que_tbl[0]] &= -268435461;
            app.btl_pha = 2;
            // -4194817 clears btl_moji_flg bits 512 and 4194304, leaving the other message bits
            // alone.
            app.btl_moji_flg &= -4194817;
            if (btl_act_que_tbl[0] < btl_ply_max)
            {
                if (app.scr_hensu[KEY_DIR_7] >= 140 || app.scr_hensu[667] != 0)
                {
                    sel_ctrl_init(app, 0, app.selBtl, 6);
                }
                else
                {
                    sel_ctrl_init(app, 0, app.selBtl, 5);
                }
            }
        }

        // The repeat key (_KEY_DIR_23) cancels an open target or list phase for a party member,
        // unless semi-auto is already replaying a stored command. The return-phase stack is
        // emptied by resetting ret_btl_pha_idx, and skillIdxSta returns to 0 so no skill stays
        // half-chosen.
        if ((app.joyTrg & _KEY_DIR_23) != 0L && !app.semi_auto_flg && btl_act_que_tbl[0] < btl_ply_max
            && (app.btl_pha == 7 || app.btl_pha == 6 || app.btl_pha == KEY_DIR_9 || app.btl_pha == 8 || app.btl_pha == 9))
        {
            app.btl_chr_flg[btl_act_que_tbl[0]] &= -268435461;
            app.btl_pha = 2;
            app.btl_moji_flg &= -4194817;
            app.skillIdxSta = 0;
            app.ret_btl_pha_idx = 0;
            app.ply_stat_draw_flg = 1;
        }

        switch (app.btl_pha)
        {
        // Battle entry. The command cursor starts on entry 5 and the timers and message bits are
        // cleared. In escapable battles each of six enemy slots gets a random start of 0 to 2 in
        // btl_mst_skl_tbl_no, the skill rotation used by AI actions 8 and 9.
        case 0:
            app.btl_pha = 1;
            app.selBtl = 5;
            sel_ctrl_sub_init(app, 2, app.selBtl, 6, 3, 1);
            app.btlaniTime = 0;
            app.btl_moji_flg = 0;
            if (app.btl_esc_flg)
            {
                for (idx = 0; idx < 6; idx++)
                {
                    app.btl_mst_skl_tbl_no[idx] = (sbyte)(NextRandom(app) % 3);
                }
            }
            app.non_death_flg = false;
            app.ply_stat_draw_flg = 1;
            goto case 1;

        // Waits until the acting character is ready: act_chr_flg set, kakure_end_flg clear, no
        // message timer, no movement, and the screen offset back at btl_scr_ofs_x_sub. efe_chk_cnt
        // counts the waiting frames, and past 200 it forces these conditions clear so a stuck
        // animation cannot freeze the battle.
        case 1:
            app.efe_chk_cnt++;
            if (app.efe_chk_cnt > 200)
            {
                app.moji_time = 0;
                btl_msg_log_clear(app);
                app.chr_move_flg = false;
                app.kakure_end_flg = false;
                app.ScreenOffsetX = app.btl_scr_ofs_x_sub;
            }
            if (!app.act_chr_flg || app.kakure_end_flg || app.moji_time != 0 || app.chr_move_flg)
            {
                return;
            }
            if (app.ScreenOffsetX != app.btl_scr_ofs_x_sub)
            {
                return;
            }
            // Ready: reset the per-action data and go to phase KEY_DIR_16. Before the event scan,
            // a party actor with weapon 65 gets aven_flg on a KEY_DIR_7 percent roll. aven_flg is
            // one of the conditions that makes phase 2 attack without menu input.
            app.efe_chk_cnt = 0;
            app.btl_pha = KEY_DIR_16;
            btl_data_ini(app);
            if (CheckChrWeapon(app, btl_act_que_tbl[0], 65) != 0 && NextRandom(app) % 100 < KEY_DIR_7)
            {
                app.aven_flg = 1;
            }
            goto case 29;

        // Scans each enemy's think row for a scripted event that is due. Element 0 of a row
        // selects the targeting table; 6-int entries follow from offset 1 holding the condition
        // type, a parameter, an action code, a gating flag, a further field and a usage limit. An
        // entry whose first int is -1 ends the row. Action codes of 101 and above are events
        // handled here; lower codes are ordinary actions chosen by the AI in phase 2.
        case 29:
            app.startbtlaniTime = 0;
            app.btl_effect = 0;
            for (loop = 0; loop < app.btl_emy_max; loop++)
            {
                sub = 0;
                while (true)
                {
                    eventHit = false;
                    // Dead enemies, and enemies that already hold a committed action (flag 4), are
                    // skipped. idx -1 tells the outer loop to move on to the next enemy.
                    if (app.btl_chr_hp[loop + btl_ply_max] <= 0 || (app.btl_chr_flg[loop + btl_ply_max] & 4) != 0)
                    {
                        idx = -1;
                        break;
                    }
                    len = btl_mon_thk_tbl[app.btl_mst_thk[loop]].Length;
                    // Running past the end of the row also ends the scan for this enemy without an
                    // event.
                    if (1 + sub * 6 >= len)
                    {
                        idx = -1;
                        break;
                    }
                    var ownThk = btl_mon_thk_tbl[app.btl_mst_thk[loop]];
                    idx = ownThk[1 + sub * 6];
                    tmp = ownThk[1 + sub * 6 + 1];
                    // btl_mon_ev_chk marks entries that already fired. A marked entry is not
                    // evaluated, so eventHit stays false, until phase 5 clears the mark while the
                    // usage limit still allows more.
                    if (!app.btl_mon_ev_chk[loop][sub])
                    {
                        switch (idx)
                        {
                        // HP threshold as a percentage of max, tested on every actor's turn. With
                        // hp_max 5000 and parameter 30, the event is due once this enemy's HP is
                        // 1500 or less.
                        case 1:
                            if (app.btl_chr_hp[btl_ply_max + loop] <= app.btl_chr_hp_max[btl_ply_max + loop] * tmp / 100)
                            {
                                eventHit = true;
                            }
                            break;
                        // Due on this enemy's own turn when its turn count is a multiple of the
                        // parameter; parameter 3 fires on turns 3, 6, 9.
                        case 2:
                            if (app.btl_chr_turn[btl_ply_max + loop] % tmp == 0 && loop + btl_ply_max == btl_act_que_tbl[0])
                            {
                                eventHit = true;
                            }
                            break;
                        // Due on this enemy's own turn when the turn count equals the parameter
                        // exactly.
                        case 11:
                            if (app.btl_chr_turn[btl_ply_max + loop] == tmp && loop + btl_ply_max == btl_act_que_tbl[0])
                            {
                                eventHit = true;
                            }
                            break;
                        // Same HP percentage test as type 1, but only on this enemy's own turn.
                        case 9:
                            if (app.btl_chr_hp[btl_ply_max + loop] <= app.btl_chr_hp_max[btl_ply_max + loop] * tmp / 100 && loop + btl_ply_max == btl_act_que_tbl[0])
                            {
                                eventHit = true;
                            }
                            break;
                        // Due on this enemy's own turn if any enemy slot's btl_chr_death_turn has
                        // reached the parameter.
                        case 12:
                            for (k = 0; k < app.btl_chr_max - btl_ply_max; k++)
                            {
                                if (app.btl_chr_death_turn[k] >= tmp && loop + btl_ply_max == btl_act_que_tbl[0])
                                {
                                    eventHit = true;
                                }
                            }
                            break;
                        // emy_bg_gauge_num is compared in hundreds: parameter 3 needs a value of
                        // 300 or more, on the enemy's own turn.
                        case 17:
                            if (app.emy_bg_gauge_num >= tmp * 100 && loop + btl_ply_max == btl_act_que_tbl[0])
                            {
                                eventHit = true;
                            }
                            break;
                        // Depends only on scr_hensu[330] being 61, whoever is acting.
                        case 18:
                            if (app.scr_hensu[330] == 61)
                            {
                                eventHit = true;
                            }
                            break;
                        // On its own turn, counts living party members that carry btl_chr_flg bit
                        // 8192. The event is due when at least the parameter's number of them are
                        // affected.
                        case 13:
                            if (loop + btl_ply_max == btl_act_que_tbl[0])
                            {
                                int confusedNum = 0;
                                for (k = 0; k < btl_ply_max; k++)
                                {
                                    if (app.btl_chr_hp[k] > 0 && (app.btl_chr_flg[k] & 8192) != 0)
                                    {
                                        confusedNum++;
                                    }
                                }
                                if (confusedNum >= tmp)
                                {
                                    eventHit = true;
                                }
                            }
                            break;
                        // Due on its own turn when the living-enemy count from living_chr_get(app,
                        // 1) is at or below the parameter; parameter 1 means this enemy is the
                        // last one standing.
                        case 4:
                            if (living_chr_get(app, 1) <= tmp && loop + btl_ply_max == btl_act_que_tbl[0])
                            {
                                eventHit = true;
                            }
                            break;
                        // Counts downed party slots whose character id (scr_hensu[269 + slot])
                        // differs from the parameter. A count of btl_ply_max - 1 means every
                        // member other than one slot is down. With four slots and parameter 2, the
                        // event is due once the three slots not holding character 2 have 0 HP.
                        // Type 7 fires on any turn; type 10 needs the enemy's own turn, which flag
                        // remembers.
                        case 7:
                        case 10:
                            hitCount = 0;
                            flag = idx;
                            for (k = 0; k < btl_ply_max; k++)
                            {
                                if (app.scr_hensu[269 + k] != tmp && app.btl_chr_hp[k] <= 0)
                                {
                                    hitCount++;
                                }
                            }
                            if (hitCount == btl_ply_max - 1 && (flag != 10 || loop + btl_ply_max == btl_act_que_tbl[0]))
                            {
                                eventHit = true;
                            }
                            break;
                        // Due whenever any party slot holds the character id given by the
                        // parameter.
                        case 8:
                            for (k = 0; k < btl_ply_max; k++)
                            {
                                if (app.scr_hensu[269 + k] == tmp)
                                {
                                    eventHit = true;
                                    break;
                                }
                            }
                            break;
                        }
                    }
                    // Only a match whose action code is 101 or more stops the scan as an event. A
                    // match with a lower code is ignored here and the next entry is examined.
                    if (eventHit && ownThk[1 + sub * 6 + 2] >= 101)
                    {
                        break;
                    }
                    // A next entry starting with -1 ends the row. idx picks up that -1, so the
                    // outer loop treats this enemy as having no event.
                    if (ownThk[1 + (sub + 1) * 6] == -1)
                    {
                        idx = ownThk[1 + (sub + 1) * 6];
                        break;
                    }
                    sub++;
                }
                // idx other than -1 means an event entry was found (idx holds its condition type),
                // so the scan stops at this enemy with loop and sub pointing at it.
                if (idx != -1)
                {
                    break;
                }
            }
            // No enemy has a due event. The battle goes to phase KEY_DIR_13, or to phase 5 when
            // every party member is already down.
            if (loop == app.btl_emy_max)
            {
                app.btl_pha = KEY_DIR_13;
                if (app.btl_ply_death == btl_ply_max)
                {
                    app.btl_pha = 5;
                }
                return;
            }
            // The entry offset and enemy slot are kept for case 30. keep_ev_no / 6 recovers sub
            // later: offset 13 (sub 2) divides back to 2, because the leading 1 is lost in integer
            // division.
            app.keep_ev_no = (sbyte)(1 + sub * 6);
            app.keep_ev_chr = (sbyte)loop;
            goto case 30;

        // Executes the found event. The action code at entry offset +2 selects the behaviour, and
        // offsets +3 and +4 are its arguments. Most events finish in one frame. Speech events wait
        // for btlaniTime to reach 0, and the startbtlaniTime test (it was zeroed in case 29)
        // ensures a line is only started once per event.
        case 30:
            app.btl_pha = KEY_DIR_17;
            var evThk = btl_mon_thk_tbl[app.btl_mst_thk[app.keep_ev_chr]];
            idx = evThk[app.keep_ev_no + 2];
            switch (idx)
            {
            // 113 makes the next actor-start in case 26 lose the turn with the rebound message;
            // that case clears non_mov_flg again.
            case 113:
                app.non_mov_flg = true;
                break;
            // 114 sets flag2 bit 262144 on the current actor, which phase 5 treats as a second
            // action for this round.
            case 114:
                app.btl_chr_flg2[btl_act_que_tbl[0]] |= 262144;
                break;
            case 112:
                app.non_death_flg = false;
                break;
            // 106 moves every party slot, using argument +3 as the offset and argument +4 as the
            // movement mode.
            case 106:
                for (k = 0; k < btl_ply_max; k++)
                {
                    chr_move_req(app, k, evThk[app.keep_ev_no + 3], 0, k + 1, evThk[app.keep_ev_no + 4], 0, 2);
                }
                break;
            // 104 fills ev_req_dam_tbl from a one-row table, so argument +3 has to be 0; argument
            // +4 goes into slot 4. damage_bunkai_set returns a count k. From 4 upward, slot 3 of
            // req_dam_tbl row 335 is lengthened by k - 2 and slot 6 copies it: k = 6 adds 4.
            case 104:
                {
                    int[][] evDamTbl = { new int[] { 187, 113, 79481 } };
                    int[] evDam = evDamTbl[evThk[app.keep_ev_no + 3]];
                    app.ev_req_dam_tbl[0] = 0;
                    app.ev_req_dam_tbl[1] = (short)evDam[0];
                    app.ev_req_dam_tbl[2] = (short)evDam[1];
                    app.ev_req_dam_tbl_num = evDam[2];
                    app.ev_req_dam_tbl[3] = 7;
                    app.ev_req_dam_tbl[4] = evThk[app.keep_ev_no + 4];
                    k = damage_bunkai_set(app, 335, app.ev_req_dam_tbl_num);
                    if (k >= 4)
                    {
                        app.req_dam_tbl[335][3] += (short)(k - 2);
                        app.req_dam_tbl[335][6] = app.req_dam_tbl[335][3];
                    }
                }
                break;
            // Speech events 102, 109 and 111 show line +4. When argument +3 is 2 or more it names
            // a formation position (value minus 2) whose occupant must be alive; otherwise the
            // line is skipped and the event completes without text. Escapable battles use the
            // shorter KEY_DIR_2 duration.
            case 102:
            case 109:
            case 111:
                if (app.startbtlaniTime == 0)
                {
                    k = 1;
                    if (evThk[app.keep_ev_no + 3] >= 2 && app.btl_chr_hp[btl_narabi_idx_get(app, evThk[app.keep_ev_no + 3] - 2)] <= 0)
                    {
                        k = 0;
                    }
                    if (k != 0)
                    {
                        app.moji_time = app.btlaniTime = (sbyte)KEY_DIR_27;
                        app.startbtlaniTime = app.btlaniTime;
                        app.speak_tbl_idx = evThk[app.keep_ev_no + 4];
                        app.Attack_Target = -1;
                        app.btl_moji_flg |= SYS_KEY_BUTTON_MOVE_END;
                        app.kaiwa_flg = true;
                        if (app.btl_esc_flg)
                        {
                            btl_msg_set(app, app.speak_tbl_idx, KEY_DIR_2);
                            app.moji_time = app.btlaniTime = (sbyte)KEY_DIR_2;
                        }
                        else
                        {
                            btl_msg_set(app, app.speak_tbl_idx, KEY_DIR_27);
                        }
                    }
                }
                break;
            // 110 plays a run of lines. It starts at fast_msg_tbl_idx_get(app, 1) and moves to the
            // next index each time btlaniTime reaches 0, up to fast_msg_tbl_idx_get(app, 2)
            // inclusive. Once past the last line btlaniTime stays 0, and the completion block
            // below closes the event.
            case 110:
                if (app.startbtlaniTime == 0)
                {
                    app.moji_time = app.btlaniTime = (sbyte)KEY_DIR_27;
                    app.startbtlaniTime = app.btlaniTime;
                    app.speak_tbl_idx = (short)fast_msg_tbl_idx_get(app, 1);
                    app.Attack_Target = -1;
                    app.btl_moji_flg |= SYS_KEY_BUTTON_MOVE_END;
                    app.kaiwa_flg = true;
                    btl_msg_set(app, app.speak_tbl_idx, KEY_DIR_27);
                }
                else if (app.btlaniTime == 0)
                {
                    app.speak_tbl_idx++;
                    if (app.speak_tbl_idx <= fast_msg_tbl_idx_get(app, 2))
                    {
                        app.moji_time = app.btlaniTime = (sbyte)KEY_DIR_27;
                        app.startbtlaniTime = app.btlaniTime;
                        app.btl_moji_flg |= SYS_KEY_BUTTON_MOVE_END;
                        app.kaiwa_flg = true;
                        btl_msg_set(app, app.speak_tbl_idx, KEY_DIR_27);
                    }
                }
                break;
            // 107 forces the actor to commit a skill whose id is argument +4 plus 128. The default
            // target is a random party slot corrected by target_reset. Support types 9 and 10
            // target the actor, or the first dead enemy when the skill's effect code is KEY_DIR_7,
            // and range 1 always targets the actor.
            case 107:
                app.btl_chr_skill[btl_act_que_tbl[0]] = (short)(evThk[app.keep_ev_no + 4] + 128);
                app.btl_chr_skill_tag[btl_act_que_tbl[0]] = (sbyte)target_reset(app, NextRandom(app) % btl_ply_max, 0);
                if (skill_data_tbl[app.btl_chr_skill[btl_act_que_tbl[0]]][2] == 10 || skill_data_tbl[app.btl_chr_skill[btl_act_que_tbl[0]]][2] == 9)
                {
                    app.btl_chr_skill_tag[btl_act_que_tbl[0]] = (sbyte)btl_act_que_tbl[0];
                    if (skill_data_tbl[app.btl_chr_skill[btl_act_que_tbl[0]]][8] == KEY_DIR_7)
                    {
                        for (int emy = btl_ply_max; emy < app.btl_chr_max; emy++)
                        {
                            if (app.btl_chr_hp[emy] <= 0)
                            {
                                app.btl_chr_skill_tag[btl_act_que_tbl[0]] = (sbyte)emy;
                                break;
                            }
                        }
                    }
                }
                if (skill_data_tbl[app.btl_chr_skill[btl_act_que_tbl[0]]][3] == 1)
                {
                    app.btl_chr_skill_tag[btl_act_que_tbl[0]] = (sbyte)btl_act_que_tbl[0];
                }
                // Flag 4 marks the action as committed, so phase 2 runs this skill instead of
                // asking the AI. The event records itself here because eventDone skips the
                // completion block below.
                app.btl_chr_flg[btl_act_que_tbl[0]] |= 4;
                app.btlaniTime = 0;
                app.btl_pha = KEY_DIR_13;
                app.btl_mon_ev_chk[app.keep_ev_chr][app.keep_ev_no / 6] = true;
                app.btl_mon_ev_cnt[app.keep_ev_chr][app.keep_ev_no / 6]++;
                eventDone = true;
                // Combo counters restart whenever the acting side switches between party and
                // enemies; case 26 and the end of this block keep act_chr_idx current for this
                // test.
                if (btl_act_que_tbl[0] >= btl_ply_max && app.act_chr_idx < btl_ply_max || btl_act_que_tbl[0] < btl_ply_max && app.act_chr_idx >= btl_ply_max)
                {
                    app.skl_combo_num = 0;
                    app.skl_combo_draw_num = 0;
                    app.skl_combo_draw_num_sub = 0;
                }
                app.act_chr_idx = btl_act_que_tbl[0];
                break;
            // 103 sets btl_ranaway_flg, which makes the enemy AI in phase 2 turn any choice into
            // fleeing.
            case 103:
                app.btl_ranaway_flg = true;
                app.btlaniTime = 0;
                break;
            }
            // Completion once the timer has run out: return to KEY_DIR_16 and mark the entry as
            // fired. For speech events, every enemy of the same species (equal btl_emy_no) gets
            // the mark too, so a group of identical monsters speaks the line only once.
            if (app.btlaniTime == 0 && !eventDone)
            {
                app.btl_pha = KEY_DIR_16;
                if (idx == 102 || idx == 109 || idx == 110 || idx == 111)
                {
                    app.kaiwa_flg = false;
                    btl_msg_log_clear(app);
                    for (k = 0; k < app.btl_emy_max; k++)
                    {
                        if (app.btl_emy_no[app.keep_ev_chr] == app.btl_emy_no[k])
                        {
                            app.btl_mon_ev_chk[k][app.keep_ev_no / 6] = true;
                            app.btl_mon_ev_cnt[k][app.keep_ev_no / 6]++;
                        }
                    }
                }
                else
                {
                    app.btl_mon_ev_chk[app.keep_ev_chr][app.keep_ev_no / 6] = true;
                    app.btl_mon_ev_cnt[app.keep_ev_chr][app.keep_ev_no / 6]++;
                }
            }
            return;

        // Start of the actor's turn. Applies per-turn effects, ticks status counters and decides
        // whether the turn is lost, then falls into phase 2 with btlaniTime 5. cptDrw bit 16384 is
        // requested here and in the other action phases.
        case 26:
            skipTurn = false;
            app.cptDrw |= 16384;
            app.btl_com_dat = 8;
            // This block runs unless the actor carries flag 524288 with neither the MOVE_END
            // status nor non_mov_flg. flag becomes 1 only when no action is committed (flag 4
            // clear). So the instant-death checks and per-turn numbers apply at the start of a
            // fresh turn, not when a previously committed action is about to fire.
            if ((app.btl_chr_flg[btl_act_que_tbl[0]] & 524288) == 0 || (app.btl_chr_stat[btl_act_que_tbl[0]] & SYS_KEY_BUTTON_MOVE_END) != 0 || app.non_mov_flg)
            {
                flag = 0;
                if ((app.btl_chr_flg[btl_act_que_tbl[0]] & 4) == 0)
                {
                    flag = 1;
                }
                if (flag == 1)
                {
                    // other_flg bits 64 and 4096 mark a per-turn sequence in progress, and the
                    // death checks are skipped while either is set. Accessory 249 (a KEY_DIR_7
                    // percent roll) and actor flag 67108864 (when stat_counter_reset returns
                    // nonzero) both play effect 197 and set death_set_flg. Phase 32 then calls
                    // btl_death_set on the actor; death_set_flg also stops a second trigger.
                    if (ace_soubi_chk(app, btl_act_que_tbl[0], 249) != 0 && (app.other_flg & 4160) == 0 && NextRandom(app) % 100 < KEY_DIR_7)
                    {
                        app.battle_efe_idx = (short)efe_req(0, 197, 0, 0, btl_act_que_tbl[0] + 1, 0, 0);
                        app.btl_pha = KEY_DIR_19;
                        app.death_set_flg = true;
                        return;
                    }
                    if (!app.death_set_flg && (app.btl_chr_flg[btl_act_que_tbl[0]] & 67108864) != 0 && (app.other_flg & 4160) == 0 && stat_counter_reset(app, btl_act_que_tbl[0], KEY_DIR_3, 67108864, 1) != 0)
                    {
                        app.battle_efe_idx = (short)efe_req(0, 197, 0, 0, btl_act_que_tbl[0] + 1, 0, 0);
                        app.btl_pha = KEY_DIR_19;
                        app.death_set_flg = true;
                        return;
                    }
                }
                // First per-turn sequence, using other_flg bit 4096 and triggered by status 2048
                // or accessories 234, 235 or 261. The first frame requests the numbers and
                // returns. Later frames come back to the pending branch, wait for battle_efe_idx's
                // effect and the damage numbers to finish, clear bit 4096, close the sequence with
                // btl_act_end(app, 1) and carry on. It does not run while the second sequence
                // (USER_KEY_BUTTON_MAX) is pending.
                if ((app.btl_chr_stat[btl_act_que_tbl[0]] & 2048) != 0 || ace_soubi_chk(app, btl_act_que_tbl[0], 234) != 0 || ace_soubi_chk(app, btl_act_que_tbl[0], 235) != 0 || ace_soubi_chk(app, btl_act_que_tbl[0], 261) != 0)
                {
                    if ((app.other_flg & USER_KEY_BUTTON_MAX) == 0)
                    {
                        if ((app.other_flg & 4096) != 0)
                        {
                            if (app.battle_efe_idx != -1 && efe_buff_data_efe_no[app.battle_efe_idx] != -1 || app.draw_dam_num_chk)
                            {
                                return;
                            }
                            app.other_flg &= -4097;
                            btl_act_end(app, 1);
                            app.btl_pha = KEY_DIR_13;
                        }
                        else
                        {
                            // idx staggers the displays: each request starts 5 frames after the
                            // previous one, at offsets 3, 8, 13 and 18.
                            idx = 0;
                            if (flag == 1)
                            {
                                if ((app.btl_chr_stat[btl_act_que_tbl[0]] & 2048) != 0)
                                {
                                    app.other_flg |= 4096;
                                    // Status 2048 requests hp_max / KEY_DIR_7, capped at 2000.
                                    app.btl_damage_point = app.btl_chr_hp_max[btl_act_que_tbl[0]] / KEY_DIR_7;
                                    if (app.btl_damage_point > 2000)
                                    {
                                        app.btl_damage_point = 2000;
                                    }
                                    dam_draw_req(app, btl_act_que_tbl[0], app.btl_damage_point, 0, 4, 3 + idx);
                                    idx += 5;
                                }
                                if (ace_soubi_chk(app, btl_act_que_tbl[0], 234) != 0)
                                {
                                    app.other_flg |= 4096;
                                    // Accessory 234 scales with the value ace_soubi_chk returns,
                                    // at 10 percent per unit: hp_max 3000 with value 2 gives 600.
                                    // Accessory 261 requests the full hp_max and is only checked
                                    // when 234 is absent.
                                    app.btl_damage_point = app.btl_chr_hp_max[btl_act_que_tbl[0]] * 10 * ace_soubi_chk(app, btl_act_que_tbl[0], 234) / 100;
                                    dam_draw_req(app, btl_act_que_tbl[0], app.btl_damage_point, 0, 4, 3 + idx);
                                    idx += 5;
                                }
                                else if (ace_soubi_chk(app, btl_act_que_tbl[0], 261) != 0)
                                {
                                    app.other_flg |= 4096;
                                    app.btl_damage_point = app.btl_chr_hp_max[btl_act_que_tbl[0]];
                                    dam_draw_req(app, btl_act_que_tbl[0], app.btl_damage_point, 0, 4, 3 + idx);
                                    idx += 5;
                                }
                                if (ace_soubi_chk(app, btl_act_que_tbl[0], 235) != 0)
                                {
                                    app.other_flg |= 4096;
                                    // Accessory 235 works the same way on SP with display type 1:
                                    // sp_max 400 with value 1 gives 40.
                                    app.btl_damage_point = app.btl_chr_sp_max[btl_act_que_tbl[0]] * 10 * ace_soubi_chk(app, btl_act_que_tbl[0], 235) / 100;
                                    dam_draw_req(app, btl_act_que_tbl[0], app.btl_damage_point, 1, 4, 3 + idx);
                                    idx += 5;
                                }
                            }
                            // Nothing was requested, so there is nothing to wait for and the turn
                            // continues.
                            if (idx != 0)
                            {
                                return;
                            }
                        }
                    }
                }
                // Second per-turn sequence, for the status bits in 16896. In the pending branch it
                // waits, clears other_flg bit 64 and closes with btl_act_end. An actor killed by
                // it goes to phase 5 with other_flg KEY_DIR_3; phase 5 reads that bit as a turn
                // cut short and adds no action delay.
                if ((app.btl_chr_stat[btl_act_que_tbl[0]] & 16896) != 0)
                {
                    if ((app.other_flg & USER_KEY_BUTTON_MAX) != 0)
                    {
                        if (app.battle_efe_idx != -1 && efe_buff_data_efe_no[app.battle_efe_idx] != -1 || app.draw_dam_num_chk)
                        {
                            return;
                        }
                        app.other_flg &= -65;
                        idx = btl_act_que_tbl[0];
                        btl_act_end(app, 1);
                        if (app.btl_chr_hp[idx] > 0)
                        {
                            app.btl_pha = KEY_DIR_13;
                        }
                        else
                        {
                            app.btl_pha = 5;
                            app.other_flg |= KEY_DIR_3;
                            return;
                        }
                    }
                    else
                    {
                        // First frame of the second sequence. Each status applies only when
                        // stat_counter_reset returns 0 for it. USER_KEY_BUTTON_MAX is set even
                        // when no number ends up drawn, so the pending branch runs on the next
                        // frame.
                        cnt = 0;
                        tmp = 0;
                        if (flag == 1)
                        {
                            if (stat_counter_reset(app, btl_act_que_tbl[0], 1, SYS_KEY_BUTTON_OFF, 0) == 0)
                            {
                                if ((app.btl_chr_stat[btl_act_que_tbl[0]] & SYS_KEY_BUTTON_OFF) != 0)
                                {
                                    // HP loss is 3 to 5 percent of hp_max (NextRandom % 3 + 3),
                                    // capped at 200 and at least 1: hp_max 2000 with a roll of 4
                                    // gives 80. It is sent as a negative value with type 8.
                                    sub = NextRandom(app) % 3 + 3;
                                    app.btl_damage_point = app.btl_chr_hp_max[btl_act_que_tbl[0]] * sub / 100;
                                    if (app.btl_damage_point > 200)
                                    {
                                        app.btl_damage_point = 200;
                                    }
                                    else if (app.btl_damage_point <= 0)
                                    {
                                        app.btl_damage_point = 1;
                                    }
                                    tmp += 5;
                                    cnt = 1;
                                    dam_draw_req(app, btl_act_que_tbl[0], app.btl_damage_point * -1, 8, 7, 3 + tmp);
                                }
                                app.other_flg |= USER_KEY_BUTTON_MAX;
                            }
                            if (stat_counter_reset(app, btl_act_que_tbl[0], 6, 16384, 0) == 0)
                            {
                                if ((app.btl_chr_stat[btl_act_que_tbl[0]] & 16384) != 0)
                                {
                                    // SP loss is 8 to 10 percent of sp_max, capped at 500 and at
                                    // least 1: sp_max 300 with a roll of 9 gives 27. A character
                                    // with 0 SP shows 0 at the fixed offset 3 instead.
                                    sub = NextRandom(app) % 3 + 8;
                                    app.btl_damage_point = app.btl_chr_sp_max[btl_act_que_tbl[0]] * sub / 100;
                                    if (app.btl_damage_point > 500)
                                    {
                                        app.btl_damage_point = 500;
                                    }
                                    else if (app.btl_damage_point <= 0)
                                    {
                                        app.btl_damage_point = 1;
                                    }
                                    tmp += 5;
                                    cnt = 1;
                                    if (app.btl_chr_sp[btl_act_que_tbl[0]] == 0)
                                    {
                                        dam_draw_req(app, btl_act_que_tbl[0], 0, 8, 7, 3);
                                    }
                                    else
                                    {
                                        dam_draw_req(app, btl_act_que_tbl[0], app.btl_damage_point * -1, KEY_DIR_5, 7, 3 + tmp);
                                    }
                                }
                                app.other_flg |= USER_KEY_BUTTON_MAX;
                            }
                        }
                        // cnt is set only when a number was requested; return and let the pending
                        // branch wait for it.
                        if (cnt != 0)
                        {
                            return;
                        }
                    }
                }
            }
            // Status counters tick once per turn here. That happens when the actor has neither
            // flag 524288 nor 4, when it has flag 4 together with the MOVE_END status, or when
            // non_mov_flg is set. Each call passes a counter slot, the status bits and which word
            // holds them: 0 for btl_chr_stat, 1 for btl_chr_flg, 2 for btl_chr_flg2, matching the
            // word tested before the call.
            if ((app.btl_chr_flg[btl_act_que_tbl[0]] & 524292) == 0 || ((app.btl_chr_flg[btl_act_que_tbl[0]] & 4) != 0 && (app.btl_chr_stat[btl_act_que_tbl[0]] & SYS_KEY_BUTTON_MOVE_END) != 0 || app.non_mov_flg))
            {
                if ((app.btl_chr_stat[btl_act_que_tbl[0]] & 16384) != 0)
                {
                    stat_counter_reset(app, btl_act_que_tbl[0], 6, 16384, 0);
                }
                if ((app.btl_chr_stat[btl_act_que_tbl[0]] & 32768) != 0)
                {
                    stat_counter_reset(app, btl_act_que_tbl[0], KEY_DIR_7, 32768, 0);
                    // When status 32768 has just expired, flag2 bit 4 is cleared together with it.
                    if ((app.btl_chr_stat[btl_act_que_tbl[0]] & 32768) == 0)
                    {
                        app.btl_chr_flg2[btl_act_que_tbl[0]] &= -5;
                    }
                }
                if ((app.btl_chr_flg[btl_act_que_tbl[0]] & 8192) != 0)
                {
                    stat_counter_reset(app, btl_act_que_tbl[0], 7, 8192, 1);
                }
                if ((app.btl_chr_flg[btl_act_que_tbl[0]] & 16793600) != 0)
                {
                    stat_counter_reset(app, btl_act_que_tbl[0], 14, 16384, 1);
                }
                if ((app.btl_chr_flg2[btl_act_que_tbl[0]] & 131072) != 0)
                {
                    stat_counter_reset(app, btl_act_que_tbl[0], KEY_DIR_13, 131072, 2);
                }
                if ((app.btl_chr_flg2[btl_act_que_tbl[0]] & 2304) != 0)
                {
                    stat_counter_reset(app, btl_act_que_tbl[0], KEY_DIR_10, 2304, 2);
                }
                if ((app.btl_chr_flg2[btl_act_que_tbl[0]] & 8192) != 0)
                {
                    stat_counter_reset(app, btl_act_que_tbl[0], KEY_DIR_12, 8192, 2);
                }
                if ((app.btl_chr_flg[btl_act_que_tbl[0]] & 2048) != 0)
                {
                    stat_counter_reset(app, btl_act_que_tbl[0], KEY_DIR_11, 2048, 1);
                }
                if ((app.btl_chr_flg2[btl_act_que_tbl[0]] & 81920) != 0)
                {
                    stat_counter_reset(app, btl_act_que_tbl[0], KEY_DIR_4, 81920, 2);
                }
                if ((app.btl_chr_flg2[btl_act_que_tbl[0]] & 32896) != 0)
                {
                    stat_counter_reset(app, btl_act_que_tbl[0], KEY_DIR_6, 32896, 2);
                }
                if ((app.btl_chr_flg2[btl_act_que_tbl[0]] & int.MinValue) != 0)
                {
                    stat_counter_reset(app, btl_act_que_tbl[0], KEY_DIR_2, int.MinValue, 2);
                }
                if ((app.btl_chr_flg[btl_act_que_tbl[0]] & 8388608) != 0)
                {
                    stat_counter_reset(app, btl_act_que_tbl[0], KEY_DIR_8, 8388608, 1);
                }
                if ((app.btl_chr_flg[btl_act_que_tbl[0]] & 2097152) != 0)
                {
                    stat_counter_reset(app, btl_act_que_tbl[0], KEY_DIR_9, 2097152, 1);
                }
                if ((app.btl_chr_stat[btl_act_que_tbl[0]] & KEY_DIR_21) != 0)
                {
                    stat_counter_reset(app, btl_act_que_tbl[0], 8, KEY_DIR_21, 0);
                }
                if ((app.btl_chr_stat[btl_act_que_tbl[0]] & 68) != 0)
                {
                    stat_counter_reset(app, btl_act_que_tbl[0], 9, 68, 0);
                }
                if ((app.btl_chr_stat[btl_act_que_tbl[0]] & KEY_DIR_4) != 0)
                {
                    stat_counter_reset(app, btl_act_que_tbl[0], 10, KEY_DIR_4, 0);
                }
                if ((app.btl_chr_stat[btl_act_que_tbl[0]] & 136) != 0)
                {
                    stat_counter_reset(app, btl_act_que_tbl[0], 11, 136, 0);
                }
                // Statuses that can cost the turn. Each one sets a btl_moji_flg bit that chooses
                // the log line below, sends the turn to phase 5 with a 6-frame message and sets
                // mahi_sleep_flg. Status 8192 costs the turn only on a KEY_DIR_7 percent roll
                // while its counter returns 0.
                if ((app.btl_chr_stat[btl_act_que_tbl[0]] & 8192) != 0 && stat_counter_reset(app, btl_act_que_tbl[0], 5, 8192, 0) == 0 && NextRandom(app) % 100 < KEY_DIR_7)
                {
                    app.btl_moji_flg |= 4096;
                    app.btl_moji_flg &= -1048625;
                    app.btl_pha = 5;
                    app.moji_time = app.btlaniTime = 6;
                    skipTurn = true;
                    app.mahi_sleep_flg = true;
                }
                // Status 2048 costs the turn on a 10 percent roll; once it has worn off,
                // btl_chr_add_agl2 returns to 0. The SYS_KEY_BUTTON_ON status is only handled when
                // 2048 is absent, and when it expires kyoutuu_stat_set applies stat 11 with value
                // 200 and effect 131 plays.
                if ((app.btl_chr_stat[btl_act_que_tbl[0]] & 2048) != 0)
                {
                    if (stat_counter_reset(app, btl_act_que_tbl[0], 3, 2048, 0) == 0 && NextRandom(app) % 100 < 10)
                    {
                        app.btl_moji_flg |= KEY_DIR_19;
                        app.btl_moji_flg &= -1052689;
                        app.btl_pha = 5;
                        app.moji_time = app.btlaniTime = 6;
                        skipTurn = true;
                        app.mahi_sleep_flg = true;
                    }
                    if ((app.btl_chr_stat[btl_act_que_tbl[0]] & 2048) == 0)
                    {
                        app.btl_chr_add_agl2[btl_act_que_tbl[0]] = 0;
                    }
                }
                else if ((app.btl_chr_stat[btl_act_que_tbl[0]] & SYS_KEY_BUTTON_ON) != 0)
                {
                    stat_counter_reset(app, btl_act_que_tbl[0], 0, SYS_KEY_BUTTON_ON, 0);
                    if ((app.btl_chr_stat[btl_act_que_tbl[0]] & SYS_KEY_BUTTON_ON) == 0)
                    {
                        kyoutuu_stat_set(app, btl_act_que_tbl[0], 11, 0, 200, 0, 0);
                        efe_req(0, 131, 0, 0, btl_act_que_tbl[0] + 1, 0, 0);
                    }
                }
                // Status 4096 (the 'is sleeping' line) and MOVE_END (the 'cannot move' line) cost
                // the turn every time their counter returns 0, with no roll.
                if ((app.btl_chr_stat[btl_act_que_tbl[0]] & 4096) != 0 && stat_counter_reset(app, btl_act_que_tbl[0], 4, 4096, 0) == 0)
                {
                    app.btl_moji_flg |= 524288;
                    app.btl_moji_flg &= -1052689;
                    app.btl_pha = 5;
                    app.moji_time = app.btlaniTime = 6;
                    skipTurn = true;
                    app.mahi_sleep_flg = true;
                }
                if ((app.btl_chr_stat[btl_act_que_tbl[0]] & SYS_KEY_BUTTON_MOVE_END) != 0 && stat_counter_reset(app, btl_act_que_tbl[0], 2, SYS_KEY_BUTTON_MOVE_END, 0) == 0)
                {
                    app.btl_moji_flg |= KEY_DIR_3;
                    app.btl_moji_flg &= -1052705;
                    app.btl_pha = 5;
                    app.moji_time = app.btlaniTime = 6;
                    skipTurn = true;
                    app.mahi_sleep_flg = true;
                }
                // Turn-loss checks that need no status, run only when none of the above fired. A
                // nonzero btl_chr_vector is consumed silently; case 12 sets it on every living
                // party member after a successful escape.
                if (!app.mahi_sleep_flg)
                {
                    if (app.btl_chr_vector[btl_act_que_tbl[0]] != 0)
                    {
                        app.btl_chr_vector[btl_act_que_tbl[0]] = 0;
                        app.btl_pha = 5;
                        skipTurn = true;
                        app.mahi_sleep_flg = true;
                    }
                    else
                    {
                        bool embarrassed = false;
                        // Armor 193 or 188 costs the turn on a KEY_DIR_2 percent roll, with a
                        // longer 14-frame message.
                        if ((CheckChrArmor(app, btl_act_que_tbl[0], 193) != 0 || CheckChrArmor(app, btl_act_que_tbl[0], 188) != 0) && NextRandom(app) % 100 < KEY_DIR_2)
                        {
                            if (japan)
                            {
                                btl_msg_log_set(app, "恥ずかしさがこみ上げてきた･･", string.Empty, KEY_DIR_MOVE);
                            }
                            else
                            {
                                btl_msg_log_set(app, "has been filled with embarrassment...", string.Empty, KEY_DIR_MOVE);
                            }
                            app.btl_pha = 5;
                            app.moji_time = app.btlaniTime = 14;
                            skipTurn = true;
                            app.mahi_sleep_flg = true;
                            embarrassed = true;
                        }
                        if (!embarrassed)
                        {
                            // non_mov_flg comes from event 113 and is used up by this single lost
                            // turn.
                            if (app.non_mov_flg)
                            {
                                app.non_mov_flg = false;
                                if (japan)
                                {
                                    btl_msg_log_set(app, emy_name_get(app, btl_act_que_tbl[0]), "は反動で動けない･･", KEY_DIR_MOVE);
                                }
                                else
                                {
                                    btl_msg_log_set(app, emy_name_get(app, btl_act_que_tbl[0]), " cannot move due to rebound...", KEY_DIR_MOVE);
                                }
                                app.btl_pha = 5;
                                app.moji_time = app.btlaniTime = (sbyte)KEY_DIR_MOVE;
                                skipTurn = true;
                                app.mahi_sleep_flg = true;
                            }
                            else if (btl_act_que_tbl[0] >= btl_ply_max && app.btl_chr_agl[btl_act_que_tbl[0]] == 0 && app.btl_emy_no[btl_act_que_tbl[0] - btl_ply_max] >= 125 && app.btl_emy_no[btl_act_que_tbl[0] - btl_ply_max] < 135)
                            {
                                if (japan)
                                {
                                    btl_msg_log_set(app, emy_name_get(app, btl_act_que_tbl[0]), "は静かに佇んでいる･･", KEY_DIR_MOVE);
                                }
                                else
                                {
                                    btl_msg_log_set(app, emy_name_get(app, btl_act_que_tbl[0]), " is standing around doing nothing...", KEY_DIR_MOVE);
                                }
                                app.btl_pha = 5;
                                app.moji_time = app.btlaniTime = (sbyte)KEY_DIR_MOVE;
                                skipTurn = true;
                                app.mahi_sleep_flg = true;
                            }
                        }
                    }
                    // Combo counters restart when the acting side switches, and act_chr_idx then
                    // records the new actor.
                    if (btl_act_que_tbl[0] >= btl_ply_max && app.act_chr_idx < btl_ply_max || btl_act_que_tbl[0] < btl_ply_max && app.act_chr_idx >= btl_ply_max)
                    {
                        app.skl_combo_num = 0;
                        app.skl_combo_draw_num = 0;
                        app.skl_combo_draw_num_sub = 0;
                    }
                    app.act_chr_idx = btl_act_que_tbl[0];
                }
                app.ply_stat_draw_flg = 1;
                // The log line follows the btl_moji_flg bit set above, tested in this fixed order.
                // Party members are named through ply_name_tbl by character id and enemies through
                // emy_name_get. The three-line variants pick one line with NextRandom % 3.
                if ((app.btl_moji_flg & KEY_DIR_3) != 0)
                {
                    if (btl_act_que_tbl[0] < btl_ply_max)
                    {
                        if (japan)
                        {
                            btl_msg_log_set(app, app.ply_name_tbl[app.scr_hensu[269 + btl_act_que_tbl[0]]], "は動けない！", KEY_DIR_MOVE);
                        }
                        else
                        {
                            btl_msg_log_set(app, app.ply_name_tbl[app.scr_hensu[269 + btl_act_que_tbl[0]]], " cannot move!", KEY_DIR_MOVE);
                        }
                    }
                    else if (japan)
                    {
                        btl_msg_log_set(app, emy_name_get(app, btl_act_que_tbl[0]), "は動けない！", KEY_DIR_MOVE);
                    }
                    else
                    {
                        btl_msg_log_set(app, emy_name_get(app, btl_act_que_tbl[0]), " cannot move!", KEY_DIR_MOVE);
                    }
                }
                else if ((app.btl_moji_flg & 524288) != 0)
                {
                    if (btl_act_que_tbl[0] < btl_ply_max)
                    {
                        if (japan)
                        {
                            btl_msg_log_set(app, app.ply_name_tbl[app.scr_hensu[269 + btl_act_que_tbl[0]]], "は眠っている･･", KEY_DIR_MOVE);
                        }
                        else
                        {
                            btl_msg_log_set(app, app.ply_name_tbl[app.scr_hensu[269 + btl_act_que_tbl[0]]], " is sleeping...", KEY_DIR_MOVE);
                        }
                    }
                    else if (japan)
                    {
                        btl_msg_log_set(app, emy_name_get(app, btl_act_que_tbl[0]), "は眠っている･･", KEY_DIR_MOVE);
                    }
                    else
                    {
                        btl_msg_log_set(app, emy_name_get(app, btl_act_que_tbl[0]), " is sleeping...", KEY_DIR_MOVE);
                    }
                }
                else if ((app.btl_moji_flg & KEY_DIR_19) != 0)
                {
                    if (btl_act_que_tbl[0] < btl_ply_max)
                    {
                        if (japan)
                        {
                            string[] lines = { "ため息が止まらない･･", "耳穴の掃除中････", "瞑想するように寝ている･･" };
                            msgHead = string.Format("{0}は", app.ply_name_tbl[app.scr_hensu[269 + btl_act_que_tbl[0]]]);
                            btl_msg_log_set(app, msgHead, lines[NextRandom(app) % 3], KEY_DIR_MOVE);
                        }
                        else
                        {
                            string[] lines = { "cannot help but sigh...", "is cleaning their ears...", "is sleeping as if in meditation..." };
                            msgHead = string.Format("{0} ", app.ply_name_tbl[app.scr_hensu[269 + btl_act_que_tbl[0]]]);
                            btl_msg_log_set(app, msgHead, lines[NextRandom(app) % 3], KEY_DIR_MOVE);
                        }
                    }
                    else if (japan)
                    {
                        string[] lines = { "やる気が出ない･･", "諦めたようだ･･", "逃げようとしている･･" };
                        msgHead = string.Format("{0}は", emy_name_get(app, btl_act_que_tbl[0]));
                        btl_msg_log_set(app, msgHead, lines[NextRandom(app) % 3], KEY_DIR_MOVE);
                    }
                    else
                    {
                        string[] lines = { "has no motivation to do anything...", "has given up hope...", "is trying to flee..." };
                        msgHead = string.Format("{0} ", emy_name_get(app, btl_act_que_tbl[0]));
                        btl_msg_log_set(app, msgHead, lines[NextRandom(app) % 3], KEY_DIR_MOVE);
                    }
                }
                else if ((app.btl_moji_flg & 4096) != 0)
                {
                    if (btl_act_que_tbl[0] < btl_ply_max)
                    {
                        if (japan)
                        {
                            string[] lines = { "何かを悟った･･かも?", "左手のあだ名を考え中･･", "3点倒立に挑戦中･･" };
                            msgHead = string.Format("{0}は", app.ply_name_tbl[app.scr_hensu[269 + btl_act_que_tbl[0]]]);
                            btl_msg_log_set(app, msgHead, lines[NextRandom(app) % 3], KEY_DIR_MOVE);
                        }
                        else
                        {
                            string[] lines = { "may have been enlightened… or not...", "is thinking of a nickname for their left hand...", "is trying to do a handstand..." };
                            msgHead = string.Format("{0} ", app.ply_name_tbl[app.scr_hensu[269 + btl_act_que_tbl[0]]]);
                            btl_msg_log_set(app, msgHead, lines[NextRandom(app) % 3], KEY_DIR_MOVE);
                        }
                    }
                    else if (japan)
                    {
                        string[] lines = { "ガクガクしている･･", "すごく回っている･･", "こちらを眺めている･･" };
                        msgHead = string.Format("{0}は", emy_name_get(app, btl_act_que_tbl[0]));
                        btl_msg_log_set(app, msgHead, lines[NextRandom(app) % 3], KEY_DIR_MOVE);
                    }
                    else
                    {
                        string[] lines = { "is trembling...", "is twirling around in place...", "is looking this way..." };
                        msgHead = string.Format("{0} ", emy_name_get(app, btl_act_que_tbl[0]));
                        btl_msg_log_set(app, msgHead, lines[NextRandom(app) % 3], KEY_DIR_MOVE);
                    }
                }
                // A lost turn keeps only the actor flag bits inside mask 129658880, removes a
                // party member's eishou effect and returns. Every path that set skipTurn has
                // already chosen phase 5.
                if (skipTurn)
                {
                    app.btl_chr_flg[btl_act_que_tbl[0]] &= 129658880;
                    if (btl_act_que_tbl[0] < btl_ply_max)
                    {
                        efe_kill(app.eishou_efe_buf_keep[btl_act_que_tbl[0]]);
                        app.eishou_efe_buf_keep[btl_act_que_tbl[0]] = -1;
                    }
                    return;
                }
            }
            else
            {
                if (btl_act_que_tbl[0] >= btl_ply_max && app.act_chr_idx < btl_ply_max || btl_act_que_tbl[0] < btl_ply_max && app.act_chr_idx >= btl_ply_max)
                {
                    app.skl_combo_num = 0;
                    app.skl_combo_draw_num = 0;
                    app.skl_combo_draw_num_sub = 0;
                }
                app.act_chr_idx = btl_act_que_tbl[0];
            }
            for (idx = 0; idx < 6; idx++)
            {
                app.stat_icon_draw_time[idx] = 0;
            }
            // btlaniTime 5 is the value phase 2 tests to run its one-time setup for a committed
            // action.
            app.btl_pha = 2;
            app.moji_time = app.btlaniTime = 5;
            goto case 2;

        // Main action phase. A committed action (flag 4) is executed; otherwise a party member
        // gets the command menu and an enemy's AI chooses an action. Enemy actors set btlemyTime
        // to 4, or 2 in auto mode.
        case 2:
            app.cptDrw |= 16384;
            if (btl_act_que_tbl[0] >= btl_ply_max)
            {
                app.btlemyTime = 4;
                if (app.btl_auto_flg)
                {
                    app.btlemyTime = 2;
                }
            }
            app.keep_Target = -1;
            back_shake = false;
            // NextRandom is advanced once per frame while a committed action waits here, so the
            // later rolls depend on how many frames the wait lasted.
            if ((app.btl_chr_flg[btl_act_que_tbl[0]] & 4) != 0)
            {
                NextRandom(app);
                // One-time setup, recognised by btlaniTime 5 as case 26 leaves it. The stored
                // skill and target are loaded from btl_chr_skill and btl_chr_skill_tag.
                if (app.btlaniTime == 5)
                {
                    chrNo = app.scr_hensu[269 + btl_act_que_tbl[0]];
                    app.Attack_Target = app.btl_chr_skill_tag[btl_act_que_tbl[0]];
                    app.skillIdxSta = app.btl_chr_skill[btl_act_que_tbl[0]];
                    // Party burst (flag2 bit 8). The first hit sets bcombo_ply_flg and takes the
                    // hit count from the gauge in hundreds, so a gauge of 350 allows 3 hits; later
                    // hits zero btlaniTime to skip the wait. Each hit draws a random skill from
                    // the list that use_skill_list_set builds for the weapon type.
                    if ((app.btl_chr_flg2[btl_act_que_tbl[0]] & 8) != 0 && btl_act_que_tbl[0] < btl_ply_max)
                    {
                        if (!app.bcombo_ply_flg)
                        {
                            app.bcombo_ply_flg = true;
                            app.bcombo_num_idx = 0;
                            app.bcombo_num_max = (sbyte)(app.scr_hensu[521 + chrNo] / 100);
                            // Under the scr_flg[87] rule whose value (scr_hensu[KEY_DIR_6] + 3 *
                            // scr_hensu[KEY_DIR_5]) is 11, slot 2 of tougijyo_kyoutuu_chk records
                            // the burst; the command menu refuses a second one.
                            if (app.scr_flg[87] != 0 && app.scr_hensu[KEY_DIR_6] + 3 * app.scr_hensu[KEY_DIR_5] == 11)
                            {
                                app.tougijyo_kyoutuu_chk[btl_act_que_tbl[0]][2] = true;
                            }
                        }
                        else
                        {
                            app.btlaniTime = 0;
                        }
                        if (get_wep_type(app, chrNo, 0) != -1)
                        {
                            use_skill_list_set(app, get_wep_type(app, chrNo, 0), chrNo, 4);
                        }
                        idx = 0;
                        // Accessory 225 narrows the draw to the last three entries of the list;
                        // with 5 entries idx becomes 2 and the roll covers entries 2 to 4.
                        if (ace_soubi_chk(app, btl_act_que_tbl[0], 225) != 0 && app.have_item_list_max > 3)
                        {
                            idx = app.have_item_list_max - 3;
                        }
                        // With accessory 223, a support skill (type 9 or 10) is kept only on a
                        // KEY_DIR_12 percent roll; otherwise the loop draws again.
                        while (true)
                        {
                            app.skillIdxSta = app.have_item_list[NextRandom(app) % (app.have_item_list_max - idx) + idx];
                            if (ace_soubi_chk(app, btl_act_que_tbl[0], 223) == 0 || (skill_data_tbl[app.skillIdxSta][2] != 9 && skill_data_tbl[app.skillIdxSta][2] != 10 || NextRandom(app) % 100 < KEY_DIR_12))
                            {
                                break;
                            }
                        }
                        // Accessory 224 repeats the previous hit's skill from the second hit on.
                        if (ace_soubi_chk(app, btl_act_que_tbl[0], 224) != 0 && app.bcombo_num_idx != 0)
                        {
                            app.skillIdxSta = app.keep_burst_skl;
                        }
                        // Support skills aim at the actor, except those with effect code
                        // KEY_DIR_7, which take their target from fast_tag_set(app, 0) through
                        // selUse.
                        if (skill_data_tbl[app.skillIdxSta][2] == 9 || skill_data_tbl[app.skillIdxSta][2] == 10)
                        {
                            if (skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_7)
                            {
                                app.btl_com_dat = 2;
                                fast_tag_set(app, 0);
                                app.Attack_Target = (short)app.selUse;
                                btl_target_reset(app);
                            }
                            else
                            {
                                app.Attack_Target = btl_act_que_tbl[0];
                            }
                        }
                        app.keep_burst_skl = (short)app.skillIdxSta;
                        app.bcombo_num_idx++;
                    }
                    // Enemy burst through skill 185. Each hit picks from a per-species list:
                    // species KEY_DIR_14, species 1, or the default. The trailing -1 is excluded
                    // because the roll uses Length - 1. The first hit sets flag2 bit 8 and the hit
                    // count: 3 by default, 4 for species 1 and 5 for species KEY_DIR_14.
                    if (app.skillIdxSta == 185 && btl_act_que_tbl[0] >= btl_ply_max)
                    {
                        int[][] burstSkills =
                        {
                            new int[] { 187, 189, 191, 128, 161, -1 },
                            new int[] { 187, 188, 189, 190, 191, 192, 125, 164, 145, 168, -1 },
                            new int[] { 118, 125, 145, 186, 187, 190, 192, 195, 169, -1 }
                        };
                        app.keep_burst_skl = (short)app.skillIdxSta;
                        int[] pick;
                        if (app.btl_emy_no[btl_act_que_tbl[0] - btl_ply_max] == KEY_DIR_14)
                        {
                            pick = burstSkills[2];
                        }
                        else if (app.btl_emy_no[btl_act_que_tbl[0] - btl_ply_max] == 1)
                        {
                            pick = burstSkills[1];
                        }
                        else
                        {
                            pick = burstSkills[0];
                        }
                        app.skillIdxSta = pick[NextRandom(app) % (pick.Length - 1)];
                        if ((app.btl_chr_flg2[btl_act_que_tbl[0]] & 8) == 0)
                        {
                            app.emy_bg_gauge_num = 0;
                            app.bcombo_num_idx = 0;
                            app.bcombo_num_max = 3;
                            if (app.btl_emy_no[btl_act_que_tbl[0] - btl_ply_max] == 1)
                            {
                                app.bcombo_num_max = 4;
                            }
                            else if (app.btl_emy_no[btl_act_que_tbl[0] - btl_ply_max] == KEY_DIR_14)
                            {
                                app.bcombo_num_max = 5;
                            }
                            app.btl_chr_flg2[btl_act_que_tbl[0]] |= 8;
                            app.bcombo_ply_flg = true;
                        }
                        app.bcombo_num_idx++;
                    }
                    // btl_com_dat 2 means a skill. Column 1 of 0 or 1 switches to command 9 unless
                    // column 9 is 118; command 9 uses the other damage mode and the column 7
                    // scaling in the hit loop.
                    app.btl_effect = KEY_DIR_2;
                    app.btl_com_dat = 2;
                    if (skill_data_tbl[app.skillIdxSta][1] == 1 || skill_data_tbl[app.skillIdxSta][1] == 0)
                    {
                        app.btl_com_dat = 9;
                        if (skill_data_tbl[app.skillIdxSta][9] == 118)
                        {
                            app.btl_com_dat = 2;
                        }
                    }
                    // Front-row ranges 3, 4 and 5 aimed at the party fail when no living party
                    // member stands in the front row (btl_chr_pos 0). Every failure below follows
                    // the same pattern: clear attack_hit_flg, set skl_hatudou_miss_flg so phase 32
                    // removes the eishou effect, show a 0 on the actor, log the reason and go to
                    // KEY_DIR_19.
                    if (app.Attack_Target < btl_ply_max && (skill_data_tbl[app.skillIdxSta][3] == 3 || skill_data_tbl[app.skillIdxSta][3] == 4 || skill_data_tbl[app.skillIdxSta][3] == 5))
                    {
                        sub = 0;
                        for (idx = 0; idx < btl_ply_max; idx++)
                        {
                            if (btl_chr_pos[idx] == 0 && app.btl_chr_hp[idx] > 0)
                            {
                                sub++;
                            }
                        }
                        if (sub == 0)
                        {
                            app.attack_hit_flg = false;
                            app.skl_hatudou_miss_flg = true;
                            app.btl_pha = KEY_DIR_19;
                            dam_draw_req(app, btl_act_que_tbl[0], 0, 0, 4, 0);
                            if (japan)
                            {
                                btl_msg_log_set(app, "前列にターゲットが居なかった･･", string.Empty, KEY_DIR_MOVE);
                            }
                            else
                            {
                                btl_msg_log_set(app, "No target in the vanguard...", string.Empty, KEY_DIR_MOVE);
                            }
                            return;
                        }
                    }
                    // Range 10 needs a rear-row target. On the party side, living members in row 1
                    // or of size 4 count. On the enemy side back_cnt is the count, and the living
                    // enemies are counted only when back_cnt is 0.
                    if (skill_data_tbl[app.skillIdxSta][3] == 10)
                    {
                        sub = app.Attack_Target < btl_ply_max ? 0 : app.back_cnt;
                        if (app.Attack_Target < btl_ply_max)
                        {
                            for (idx = 0; idx < btl_ply_max; idx++)
                            {
                                if ((btl_chr_pos[idx] == 1 || app.btl_chr_size[idx] == 4) && app.btl_chr_hp[idx] > 0)
                                {
                                    sub++;
                                }
                            }
                        }
                        else if (app.back_cnt == 0)
                        {
                            for (idx = btl_ply_max; idx < app.btl_chr_max; idx++)
                            {
                                if ((btl_chr_pos[idx] == 1 || app.btl_chr_size[idx] == 4) && app.btl_chr_hp[idx] > 0)
                                {
                                    sub++;
                                }
                            }
                        }
                        if (sub == 0)
                        {
                            app.attack_hit_flg = false;
                            app.skl_hatudou_miss_flg = true;
                            app.btl_pha = KEY_DIR_19;
                            dam_draw_req(app, btl_act_que_tbl[0], 0, 0, 4, 0);
                            if (japan)
                            {
                                btl_msg_log_set(app, "後列にターゲットが居なかった･･", string.Empty, KEY_DIR_MOVE);
                            }
                            else
                            {
                                btl_msg_log_set(app, "No target in the rearguard...", string.Empty, KEY_DIR_MOVE);
                            }
                            return;
                        }
                    }
                    // Skills below 94 with these spread ranges cannot be used by a side whose only
                    // living member is the user.
                    if (app.skillIdxSta >= 0 && app.skillIdxSta < 94
                        && (skill_data_tbl[app.skillIdxSta][3] == KEY_DIR_MOVE || skill_data_tbl[app.skillIdxSta][3] == 14 || skill_data_tbl[app.skillIdxSta][3] == 9 || skill_data_tbl[app.skillIdxSta][3] == 5 || skill_data_tbl[app.skillIdxSta][2] == 1 && skill_data_tbl[app.skillIdxSta][3] == 11)
                        && (app.Attack_Target < btl_ply_max && btl_act_que_tbl[0] < btl_ply_max && living_chr_get(app, 0) <= 1 || app.Attack_Target >= btl_ply_max && btl_act_que_tbl[0] >= btl_ply_max && living_chr_get(app, 1) <= 1))
                    {
                        app.attack_hit_flg = false;
                        app.skl_hatudou_miss_flg = true;
                        app.btl_pha = KEY_DIR_19;
                        dam_draw_req(app, btl_act_que_tbl[0], 0, 0, 4, 0);
                        if (japan)
                        {
                            btl_msg_log_set(app, "自分のみをターゲットに出来ません", string.Empty, KEY_DIR_MOVE);
                        }
                        else
                        {
                            btl_msg_log_set(app, "Cannot target self only!", string.Empty, KEY_DIR_MOVE);
                        }
                        return;
                    }
                    // Effect code KEY_DIR_ANA_ALL2 used by an enemy needs at least column 11
                    // living members of its own species without MOVE_END; 'Not enough members!'
                    // otherwise.
                    if (skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_ANA_ALL2 && btl_act_que_tbl[0] >= btl_ply_max)
                    {
                        sub = 0;
                        for (idx = 0; idx < app.btl_chr_max - btl_ply_max; idx++)
                        {
                            if (app.btl_emy_no[btl_act_que_tbl[0] - btl_ply_max] == app.btl_emy_no[idx] && app.btl_chr_hp[idx + btl_ply_max] > 0 && (app.btl_chr_stat[idx + btl_ply_max] & SYS_KEY_BUTTON_MOVE_END) == 0)
                            {
                                sub++;
                            }
                        }
                        if (sub < skill_data_tbl[app.skillIdxSta][11])
                        {
                            app.attack_hit_flg = false;
                            app.skl_hatudou_miss_flg = true;
                            app.btl_pha = KEY_DIR_19;
                            dam_draw_req(app, btl_act_que_tbl[0], 0, 0, 4, 0);
                            if (japan)
                            {
                                btl_msg_log_set(app, "しかし人数が足らない!", string.Empty, KEY_DIR_MOVE);
                            }
                            else
                            {
                                btl_msg_log_set(app, "Not enough members!", string.Empty, KEY_DIR_MOVE);
                            }
                            return;
                        }
                    }
                    // An actor hit by MOVE_END, or carrying flag2 1073742080, after committing
                    // simply fizzles without a message.
                    if ((app.btl_chr_stat[btl_act_que_tbl[0]] & SYS_KEY_BUTTON_MOVE_END) != 0 || (app.btl_chr_flg2[btl_act_que_tbl[0]] & 1073742080) != 0)
                    {
                        app.attack_hit_flg = false;
                        app.skl_hatudou_miss_flg = true;
                        app.btl_pha = KEY_DIR_19;
                        dam_draw_req(app, btl_act_que_tbl[0], 0, 0, 4, 0);
                        return;
                    }
                    // The burst cost is paid on a party burst's first hit only: hits times 100
                    // gauge, so 300 for three hits. Weapon 119 or armor 187 can make it free on a
                    // KEY_DIR_17 percent roll. A member below a fifth of max HP pays half, 150
                    // instead of 300.
                    if (app.bcombo_ply_flg)
                    {
                        if (!app.repeat_flg && btl_act_que_tbl[0] < btl_ply_max && app.bcombo_num_idx == 1)
                        {
                            idx = app.bcombo_num_max * 100;
                            sub = app.scr_hensu[269 + btl_act_que_tbl[0]];
                            if (app.scr_hensu[521 + sub] < idx)
                            {
                                app.bcombo_ply_flg = false;
                                app.attack_hit_flg = false;
                                app.btl_pha = KEY_DIR_19;
                                dam_draw_req(app, btl_act_que_tbl[0], 0, 0, 4, 0);
                                if (japan)
                                {
                                    btl_msg_log_set(app, "しかしゲージが足らなかった", string.Empty, KEY_DIR_MOVE);
                                }
                                else
                                {
                                    btl_msg_log_set(app, "Not enough power the Burst Gauge…", string.Empty, KEY_DIR_MOVE);
                                }
                                return;
                            }
                            if (CheckChrWeapon(app, btl_act_que_tbl[0], 119) != 0 && NextRandom(app) % 100 < KEY_DIR_17)
                            {
                                item_kouka_msg_set(app, 119, 1);
                                idx = 0;
                            }
                            else if (CheckChrArmor(app, btl_act_que_tbl[0], 187) != 0 && NextRandom(app) % 100 < KEY_DIR_17)
                            {
                                item_kouka_msg_set(app, 187, 1);
                                idx = 0;
                            }
                            if (app.btl_chr_hp[btl_act_que_tbl[0]] >= app.btl_chr_hp_max[btl_act_que_tbl[0]] / 5)
                            {
                                app.scr_hensu[521 + sub] -= (short)idx;
                            }
                            else
                            {
                                app.scr_hensu[521 + sub] -= (short)(idx >> 1);
                            }
                        }
                    }
                    else
                    {
                        // Normal SP cost from column 0 of the committed skill. For party members
                        // ace_shouhi_sp_get adjusts it: -1 means spend all current SP, and -2
                        // means spend all but one SP while HP drops to 1. Repeat mode charges
                        // nothing and skips the check.
                        idx = skill_data_tbl[app.btl_chr_skill[btl_act_que_tbl[0]]][0];
                        if (btl_act_que_tbl[0] < btl_ply_max)
                        {
                            idx = ace_shouhi_sp_get(app, btl_act_que_tbl[0], idx, app.btl_chr_skill[btl_act_que_tbl[0]]);
                        }
                        if (idx == -1)
                        {
                            idx = app.btl_chr_sp_write[btl_act_que_tbl[0]];
                        }
                        else if (idx == -2)
                        {
                            idx = app.btl_chr_sp_write[btl_act_que_tbl[0]] - 1;
                            app.btl_chr_hp[btl_act_que_tbl[0]] = 1;
                            app.btl_chr_hp_write[btl_act_que_tbl[0]] = 1;
                        }
                        if (!app.repeat_flg)
                        {
                            if (app.btl_chr_sp_write[btl_act_que_tbl[0]] < idx)
                            {
                                btl_msg_log_clear(app);
                                app.attack_hit_flg = false;
                                app.skl_hatudou_miss_flg = true;
                                app.btl_pha = KEY_DIR_19;
                                dam_draw_req(app, btl_act_que_tbl[0], 0, 0, 4, 0);
                                if (japan)
                                {
                                    btl_msg_log_set(app, "しかしSPが足らなかった!", string.Empty, KEY_DIR_MOVE);
                                }
                                else
                                {
                                    btl_msg_log_set(app, "Not enough SP!", string.Empty, KEY_DIR_MOVE);
                                }
                                return;
                            }
                            // btl_keep_sp stores the SP from before the cost; effect codes 172 and
                            // 188 derive hit counts from it. Party SP is mirrored into
                            // scr_hensu[286 + character id].
                            app.btl_keep_sp = app.btl_chr_sp_write[btl_act_que_tbl[0]];
                            app.btl_chr_sp_write[btl_act_que_tbl[0]] -= idx;
                            app.btl_chr_sp[btl_act_que_tbl[0]] = app.btl_chr_sp_write[btl_act_que_tbl[0]];
                            if (btl_act_que_tbl[0] < btl_ply_max)
                            {
                                chrNo = app.scr_hensu[269 + btl_act_que_tbl[0]];
                                app.scr_hensu[286 + chrNo] = (short)app.btl_chr_sp[btl_act_que_tbl[0]];
                            }
                        }
                    }
                    if (japan)
                    {
                        btl_msg_log_set(app, skill_name_tbl[app.skillIdxSta], string.Empty, -1);
                    }
                    else
                    {
                        btl_msg_log_set(app, e_skill_name_tbl[app.skillIdxSta], string.Empty, -1);
                    }
                    // Effect code 210 logs the committed skill's name as a second line;
                    // btl_chr_skill can differ from skillIdxSta after a burst draw.
                    if (skill_data_tbl[app.btl_chr_skill[btl_act_que_tbl[0]]][8] == 210)
                    {
                        if (japan)
                        {
                            btl_msg_log_set2(app, skill_name_tbl[app.btl_chr_skill[btl_act_que_tbl[0]]], -1);
                        }
                        else
                        {
                            btl_msg_log_set2(app, e_skill_name_tbl[app.btl_chr_skill[btl_act_que_tbl[0]]], -1);
                        }
                    }
                    if (app.btl_com_dat == 2)
                    {
                        app.btl_skl_msg_flg = true;
                    }
                    // Effect 6 plays only for a party member's skill below 94 when sys_save[9] is
                    // 1, auto is off and ev_atk_flg is clear. Auto mode or sys_save[9] of 0 zeroes
                    // btlaniTime instead, so no wait follows.
                    if (btl_act_que_tbl[0] < btl_ply_max && !app.ev_atk_flg && !app.btl_auto_flg && app.sys_save[9] == 1 && app.btl_chr_skill[btl_act_que_tbl[0]] < 94)
                    {
                        app.battle_efe_idx = (short)efe_req(0, 6, 0, 0, btl_act_que_tbl[0] + 1, 0, 0);
                    }
                    if (app.btl_auto_flg || app.sys_save[9] == 0)
                    {
                        app.btlaniTime = 0;
                    }
                    snd_req_sub(app, KEY_DIR_6, 1);
                }
                // Outside a burst the wait counts btlaniTime down by one per frame, with
                // btl_moji_flg bit 128 set while it runs; the rest of the action starts when it
                // reaches 0.
                if (!app.bcombo_ply_flg)
                {
                    if (app.btlaniTime != 0)
                    {
                        app.btl_moji_flg |= 128;
                        app.btlaniTime--;
                    }
                    if (app.btlaniTime != 0)
                    {
                        return;
                    }
                }
                if (btl_act_que_tbl[0] < btl_ply_max)
                {
                    efe_kill(app.eishou_efe_buf_keep[btl_act_que_tbl[0]]);
                    app.eishou_efe_buf_keep[btl_act_que_tbl[0]] = -1;
                }
                // Status 8192, or the scr_flg[87] rule value 10, lets konran_skl_tag_chk replace
                // the target.
                if ((app.btl_chr_stat[btl_act_que_tbl[0]] & 8192) != 0 || app.scr_flg[87] != 0 && app.scr_hensu[KEY_DIR_6] + 3 * app.scr_hensu[KEY_DIR_5] == 10)
                {
                    app.selBtl = 3;
                    app.Attack_Target = (short)konran_skl_tag_chk(app, btl_act_que_tbl[0], app.Attack_Target, app.skillIdxSta);
                }
                // Range 1 targets the user, and effect code KEY_DIR_23 also needs formation
                // position 1 alive. Column 11 of -7 forces formation position 0. Column 11 of -6
                // turns a self-target into the first other living ally and fails when the user is
                // alone.
                if (skill_data_tbl[app.skillIdxSta][3] == 1)
                {
                    app.Attack_Target = btl_act_que_tbl[0];
                    if (skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_23 && app.btl_chr_hp_write[btl_narabi_idx_get(app, 1)] <= 0)
                    {
                        app.attack_hit_flg = false;
                        app.btl_pha = KEY_DIR_19;
                        dam_draw_req(app, btl_act_que_tbl[0], 0, 0, 4, 0);
                        if (japan)
                        {
                            btl_msg_log_set2(app, "対象が見つかりませんでした･･", KEY_DIR_MOVE);
                        }
                        else
                        {
                            btl_msg_log_set2(app, "Target not found...", KEY_DIR_MOVE);
                        }
                        return;
                    }
                }
                else if (skill_data_tbl[app.skillIdxSta][11] == -7)
                {
                    if (app.btl_chr_hp[btl_narabi_idx_get(app, 0)] > 0)
                    {
                        app.Attack_Target = (short)btl_narabi_idx_get(app, 0);
                    }
                    else
                    {
                        app.attack_hit_flg = false;
                        app.btl_pha = KEY_DIR_19;
                        dam_draw_req(app, btl_act_que_tbl[0], 0, 0, 4, 0);
                        if (japan)
                        {
                            btl_msg_log_set2(app, "対象が見つかりませんでした･･", KEY_DIR_MOVE);
                        }
                        else
                        {
                            btl_msg_log_set2(app, "Target not found...", KEY_DIR_MOVE);
                        }
                        return;
                    }
                }
                else if (skill_data_tbl[app.skillIdxSta][11] == -6 && app.Attack_Target == btl_act_que_tbl[0])
                {
                    if (living_chr_get(app, 0) > 1)
                    {
                        for (idx = 0; idx < btl_ply_max; idx++)
                        {
                            if (app.btl_chr_hp[idx] > 0 && idx != btl_act_que_tbl[0])
                            {
                                app.Attack_Target = (short)idx;
                                break;
                            }
                        }
                    }
                    else
                    {
                        app.attack_hit_flg = false;
                        app.btl_pha = KEY_DIR_19;
                        dam_draw_req(app, btl_act_que_tbl[0], 0, 0, 4, 0);
                        if (japan)
                        {
                            btl_msg_log_set2(app, "対象が見つかりませんでした･･", KEY_DIR_MOVE);
                        }
                        else
                        {
                            btl_msg_log_set2(app, "Target not found...", KEY_DIR_MOVE);
                        }
                        return;
                    }
                }
                // For effect codes outside KEY_DIR_2 to KEY_DIR_7, a dead target is replaced. Row
                // ranges 8 and 9 take a living member of the same row; column range 6 against
                // enemies takes a living enemy of the same column ((area - 6) % 3, so areas 6, 9,
                // 12 share column 0). Both loops keep the last match, not the first.
                if (skill_data_tbl[app.skillIdxSta][8] < KEY_DIR_2 || skill_data_tbl[app.skillIdxSta][8] > KEY_DIR_7)
                {
                    if (app.btl_chr_hp[app.Attack_Target] <= 0)
                    {
                        cnt = 0;
                        loop = btl_ply_max;
                        if (app.Attack_Target >= btl_ply_max)
                        {
                            cnt = btl_ply_max;
                            loop = app.btl_chr_max;
                        }
                        if (skill_data_tbl[app.skillIdxSta][3] == 8 || skill_data_tbl[app.skillIdxSta][3] == 9)
                        {
                            for (idx = cnt; idx < loop; idx++)
                            {
                                if (btl_chr_pos[app.Attack_Target] == btl_chr_pos[idx] && app.btl_chr_hp[idx] > 0)
                                {
                                    app.Attack_Target = (short)idx;
                                }
                            }
                        }
                        else if (skill_data_tbl[app.skillIdxSta][3] == 6 && app.Attack_Target >= btl_ply_max)
                        {
                            for (idx = cnt; idx < loop; idx++)
                            {
                                if ((app.btl_chr_area[app.Attack_Target] - 6) % 3 == (app.btl_chr_area[idx] - 6) % 3 && app.btl_chr_hp[idx] > 0)
                                {
                                    app.Attack_Target = (short)idx;
                                }
                            }
                        }
                    }
                    app.Attack_Target = target_reset(app, app.Attack_Target, 0);
                    // Enemy users mirror the target into selUse as an index relative to its side.
                    if (btl_act_que_tbl[0] >= btl_ply_max)
                    {
                        app.selUse = app.Attack_Target;
                        if (app.Attack_Target >= btl_ply_max)
                        {
                            app.selUse = app.Attack_Target - btl_ply_max;
                        }
                    }
                }
                // Phase 4 is a holding phase; the requests made below decide when the battle moves
                // on. moji_time is kept for effect code 216.
                app.btlaniTime = 0;
                app.btl_moji_flg = 0;
                if (skill_data_tbl[app.skillIdxSta][8] != 216)
                {
                    app.moji_time = 0;
                }
                app.btl_pha = 4;
                // Usage counters for party members: 652 for skills, 546 for other commands.
                // Repeats are not counted.
                if (btl_act_que_tbl[0] < btl_ply_max && !app.repeat_flg)
                {
                    if (app.btl_com_dat == 2)
                    {
                        Update_Counter(app, 652, 1);
                    }
                    else
                    {
                        Update_Counter(app, 546, 1);
                    }
                }
                efeNo = skill_data_tbl[app.skillIdxSta][10];
                // Column 9 equal to KEY_DIR_MAX moves the user to the target with a flash when
                // sys_save[9] is 1 and auto is off. Effect code KEY_DIR_29 with column 11 -1 may
                // also push the target away in escapable battles, on a KEY_DIR_12 percent roll,
                // while the damage kept so far is below its HP; jyogai_flg marks this.
                if (skill_data_tbl[app.skillIdxSta][9] == KEY_DIR_MAX)
                {
                    if (!app.btl_auto_flg && app.sys_save[9] == 1)
                    {
                        app.btl_move_wait = 4;
                        chr_move_req(app, btl_act_que_tbl[0], 0, 0, app.Attack_Target + 1, 1, 0, 0);
                        app.flash_req_flg = true;
                    }
                    if (skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_29 && skill_data_tbl[app.skillIdxSta][11] == -1 && NextRandom(app) % 100 < KEY_DIR_12 && app.btl_esc_flg && app.dam_keep_tbl[app.Attack_Target] < app.btl_chr_hp[app.Attack_Target])
                    {
                        app.jyogai_flg = true;
                        if (app.Attack_Target < btl_ply_max)
                        {
                            chr_move_req(app, app.Attack_Target, KEY_ALL_WORK_IDX, 0, app.Attack_Target + 1, 3, 0, 2);
                        }
                        else
                        {
                            chr_move_req(app, app.Attack_Target, -120, 0, app.Attack_Target + 1, 3, 0, 2);
                        }
                    }
                }
                // skl_target_set fills btl_tag_set_tbl. The first usable entry becomes the
                // representative target; dead entries count only for effect code KEY_DIR_7. If
                // none qualifies, the action ends with 'Target not found'.
                skl_target_set(app, app.Attack_Target);
                app.Attack_Target = -1;
                for (idx = 0; idx < app.tag_set_idx_max; idx++)
                {
                    if (app.btl_tag_set_tbl[idx] != -1 && (skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_7 || app.btl_chr_hp[app.btl_tag_set_tbl[idx]] > 0))
                    {
                        app.Attack_Target = app.btl_tag_set_tbl[idx];
                        break;
                    }
                }
                if (app.Attack_Target == -1)
                {
                    app.attack_hit_flg = false;
                    app.btl_pha = KEY_DIR_19;
                    dam_draw_req(app, btl_act_que_tbl[0], 0, 0, 4, 0);
                    if (japan)
                    {
                        btl_msg_log_set(app, "対象が見つかりませんでした･･", string.Empty, KEY_DIR_MOVE);
                    }
                    else
                    {
                        btl_msg_log_set(app, "Target not found...", string.Empty, KEY_DIR_MOVE);
                    }
                    return;
                }
                // Under the scr_flg[87] rule value 11, party skill use outside a burst is
                // recorded: skills 92 and 93 in tougijyo_kyoutuu_chk slots 0 and 1, any other in
                // tougijyo_skl_use_chk.
                if (app.scr_flg[87] != 0 && app.scr_hensu[KEY_DIR_6] + 3 * app.scr_hensu[KEY_DIR_5] == 11 && btl_act_que_tbl[0] < btl_ply_max && !app.bcombo_ply_flg)
                {
                    if (app.skillIdxSta == 92)
                    {
                        app.tougijyo_kyoutuu_chk[btl_act_que_tbl[0]][0] = true;
                    }
                    else if (app.skillIdxSta == 93)
                    {
                        app.tougijyo_kyoutuu_chk[btl_act_que_tbl[0]][1] = true;
                    }
                    else
                    {
                        app.tougijyo_skl_use_chk[app.skillIdxSta] = true;
                    }
                }
                // Non-random skills get tag_req_wait_set for their target. The random-hit ranges
                // skip it because they set a wait per hit below.
                if (skill_data_tbl[app.skillIdxSta][3] != KEY_DIR_MOVE && skill_data_tbl[app.skillIdxSta][3] != 14 && skill_data_tbl[app.skillIdxSta][3] != 9 && skill_data_tbl[app.skillIdxSta][3] != 5 && skill_data_tbl[app.skillIdxSta][2] != 1)
                {
                    tag_req_wait_set(app, app.Attack_Target);
                }
                // One hit effect per distinct target. The inner scan looks for an earlier equal
                // entry, and cnt stays negative only when there is none. A negative effect number
                // is a one-draw effect: it is made positive and registered with
                // one_draw_efe_no_set, and one_draw_efe_chk then blocks further requests.
                // battle_efe_idx keeps the last effect started, which later phases wait on.
                if (!app.btl_auto_flg && app.sys_save[9] == 1 && efeNo != -1)
                {
                    app.battle_efe_idx = -1;
                    sub = 0;
                    for (idx = 0; idx < app.tag_set_idx_max; idx++)
                    {
                        if (app.btl_tag_set_tbl[idx] == -1)
                        {
                            continue;
                        }
                        cnt = -1;
                        if (idx > 0)
                        {
                            for (cnt = idx - 1; cnt >= 0; cnt--)
                            {
                                if (app.btl_tag_set_tbl[idx] == app.btl_tag_set_tbl[cnt])
                                {
                                    break;
                                }
                            }
                        }
                        if (cnt < 0)
                        {
                            int[] efePos = new int[2];
                            if (one_draw_efe_chk(efeNo, 0) == 0)
                            {
                                if (efeNo < 0)
                                {
                                    efeNo *= -1;
                                    one_draw_efe_no_set(efeNo, 0);
                                }
                                pos_mov_efe_chk(efeNo, app.Attack_Target + 1, efePos);
                                sub = effect_request(efeNo, efePos[0], efePos[1], app.btl_tag_set_tbl[idx] + 1, waitTime + app.btl_req_wait_time[app.btl_tag_set_tbl[idx]]);
                                if (sub != -1)
                                {
                                    app.battle_efe_idx = (short)sub;
                                }
                            }
                        }
                    }
                }
                if (!app.btl_auto_flg && app.sys_save[9] == 1 && app.skillIdxSta >= 0)
                {
                    chr_non_draw_req(app, app.skillIdxSta, btl_act_que_tbl[0]);
                }
                dam_sound_reset(app);
                hitCount = 0;
                // Random-hit block for ranges KEY_DIR_MOVE, 14, 9 and 5, and for type 1 skills.
                // cnt is the number of hits. dam_keep_tbl accumulates damage per target and is
                // cleared first unless a burst is running, so a burst totals overkill across its
                // hits.
                if (skill_data_tbl[app.skillIdxSta][3] == KEY_DIR_MOVE || skill_data_tbl[app.skillIdxSta][3] == 14 || skill_data_tbl[app.skillIdxSta][3] == 9 || skill_data_tbl[app.skillIdxSta][3] == 5 || skill_data_tbl[app.skillIdxSta][2] == 1)
                {
                    int targetNum = 1;
                    int tagNum = 0;
                    // targets and tagList hold up to ten targets. tagList's last slot stays 999 as
                    // a guard, and the collection loop below stops at ten. picked marks side slots
                    // (up to six) already hit by effect code 164.
                    int[] targets = { -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1 };
                    int[] tagList = { -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, 999 };
                    int[] picked = { -1, -1, -1, -1, -1, -1 };
                    if (!app.bcombo_ply_flg)
                    {
                        for (idx = 0; idx < 10; idx++)
                        {
                            app.dam_keep_tbl[idx] = 0;
                        }
                    }
                    // Base hit count is column 11; effect code KEY_ALL_WORK_IDX adds a random 0 to
                    // column KEY_DIR_0.
                    cnt = skill_data_tbl[app.skillIdxSta][11];
                    if (skill_data_tbl[app.skillIdxSta][8] == KEY_ALL_WORK_IDX)
                    {
                        cnt += NextRandom(app) % (skill_data_tbl[app.skillIdxSta][KEY_DIR_0] + 1);
                    }
                    else if (skill_data_tbl[app.skillIdxSta][8] == 172)
                    {
                        int hpNow = app.btl_chr_hp_write[btl_act_que_tbl[0]];
                        if (skill_data_tbl[app.skillIdxSta][11] == 0)
                        {
                            cnt = hpNow % 10;
                        }
                        else if (skill_data_tbl[app.skillIdxSta][11] == 1)
                        {
                            cnt = hpNow % 1000 / 100;
                        }
                        else if (skill_data_tbl[app.skillIdxSta][11] == 2)
                        {
                            cnt = hpNow % 100 / 10;
                        }
                        else if (skill_data_tbl[app.skillIdxSta][11] == 4)
                        {
                            cnt = app.btl_keep_sp % 10;
                        }
                        else if (skill_data_tbl[app.skillIdxSta][11] == 5)
                        {
                            cnt = abs(app, hpNow % 100 / 10 - app.btl_keep_sp % 100 / 10);
                        }
                        else if (skill_data_tbl[app.skillIdxSta][11] == 6)
                        {
                            cnt = (hpNow % 100 / 10 + hpNow % 10) / 2;
                        }
                        else
                        {
                            cnt = hpNow % 100 / 10 + hpNow % 10;
                        }
                        if (cnt <= 0)
                        {
                            cnt = 1;
                        }
                    }
                    else if (skill_data_tbl[app.skillIdxSta][8] == 188)
                    {
                        cnt = app.btl_keep_sp % 100 / 10;
                        if (cnt <= 0)
                        {
                            cnt = 1;
                        }
                    }
                    // Effect code 164 hits each other living member of the target side once. An
                    // enemy hitting its own side of four living enemies gets 3 hits; against the
                    // party the count is all living members.
                    if (skill_data_tbl[app.skillIdxSta][8] == 164)
                    {
                        if (app.Attack_Target >= btl_ply_max)
                        {
                            cnt = living_chr_get(app, 1);
                            if (btl_act_que_tbl[0] >= btl_ply_max)
                            {
                                cnt--;
                            }
                        }
                        else
                        {
                            cnt = living_chr_get(app, 0);
                            if (btl_act_que_tbl[0] < btl_ply_max)
                            {
                                cnt--;
                            }
                        }
                    }
                    hitCount = cnt;
                    app.dam_draw_position = 0;
                    // Two-hit skills start the damage number position at 5; each hit then advances
                    // it, wrapping from 7 back to 0.
                    if (cnt == 2)
                    {
                        app.dam_draw_position = 5;
                    }
                    for (idx = 0; idx < app.tag_set_idx_max; idx++)
                    {
                        if (app.btl_tag_set_tbl[idx] != -1)
                        {
                            tagList[tagNum] = app.btl_tag_set_tbl[idx];
                            app.dam_req_idx = (sbyte)tagList[tagNum];
                            tagNum++;
                            if (tagList.Length - 1 <= tagNum)
                            {
                                break;
                            }
                        }
                    }
                    // Targets are cleared once before the loop; every hit re-selects its target
                    // through btl_target_set.
                    btl_target_reset(app);
                    for (idx = 0; idx < cnt; idx++)
                    {
                        // Per-hit delay is skill_draw_dam_wait_get plus 4, or 0 in auto mode or
                        // when sys_save[9] is 0.
                        waitTime = skill_draw_dam_wait_get(app, app.skillIdxSta, idx, cnt) + 4;
                        if (app.btl_auto_flg || app.sys_save[9] == 0)
                        {
                            waitTime = 0;
                        }
                        // Type 1 skills hit every collected target on every iteration.
                        if (skill_data_tbl[app.skillIdxSta][2] == 1)
                        {
                            targetNum = 0;
                            for (tmp = 0; tmp < tagNum; tmp++)
                            {
                                targets[tmp] = tagList[tmp];
                                targetNum++;
                            }
                        }
                        else if (skill_data_tbl[app.skillIdxSta][8] == 164)
                        {
                            while (true)
                            {
                                if (app.Attack_Target >= btl_ply_max)
                                {
                                    sub = NextRandom(app) % (app.btl_chr_max - btl_ply_max) + btl_ply_max;
                                    if (app.btl_chr_hp[sub] > 0 && picked[sub - btl_ply_max] == -1)
                                    {
                                        picked[sub - btl_ply_max] = 1;
                                        break;
                                    }
                                }
                                else
                                {
                                    sub = NextRandom(app) % btl_ply_max;
                                    if (app.btl_chr_hp[sub] > 0 && picked[sub] == -1 && btl_act_que_tbl[0] != sub)
                                    {
                                        picked[sub] = 1;
                                        break;
                                    }
                                }
                            }
                            targets[0] = sub;
                            targetNum = 1;
                        }
                        else
                        {
                            // Other skills pick a random living entry of tagList. When every entry
                            // is dead the hit falls on the side's first index, 0 or btl_ply_max.
                            for (tmp = 0; tmp < tagNum; tmp++)
                            {
                                if (app.btl_chr_hp[tagList[tmp]] > 0)
                                {
                                    break;
                                }
                            }
                            if (tmp == tagNum)
                            {
                                sub = btl_ply_max;
                                if (app.Attack_Target < btl_ply_max)
                                {
                                    sub = 0;
                                }
                            }
                            else
                            {
                                while (true)
                                {
                                    sub = tagList[NextRandom(app) % tagNum];
                                    if (app.btl_chr_hp[sub] > 0)
                                    {
                                        break;
                                    }
                                }
                            }
                            targets[0] = sub;
                            targetNum = 1;
                        }
                        for (tmp = 0; tmp < targetNum; tmp++)
                        {
                            sub = targets[tmp];
                            // Reflection marks the reflector for 3 frames and sends the damage
                            // calculation back onto the user.
                            if (target_set_chk(app, sub) == 0)
                            {
                                sub = btl_target_set(app, sub);
                            }
                            app.attack_hit_flg = true;
                            app.other_flg &= -257;
                            app.renkei_atk_clr_flg[sub] = false;
                            nor_atk_flg_reset(app);
                            if (reflect_chk(app, sub) != 0)
                            {
                                app.btl_ref_draw_time[sub] = 3;
                                sub = btl_act_que_tbl[0];
                            }
                            // Skills use btl_damage_get mode 1. Command 9 uses mode 0 and, for a
                            // nonzero type, scales by column 7 percent through a long product so
                            // large values stay in range: 800 at 150 gives 1200.
                            if (app.btl_com_dat == 2)
                            {
                                app.btl_damage_point = btl_damage_get(app, btl_act_que_tbl[0], sub, 1);
                            }
                            else
                            {
                                app.btl_damage_point = btl_damage_get(app, btl_act_que_tbl[0], sub, 0);
                                if (app.btl_damage_point > 1 && skill_data_tbl[app.skillIdxSta][2] != 0)
                                {
                                    app.btl_damage_point = (int)((long)app.btl_damage_point * skill_data_tbl[app.skillIdxSta][7] / 100L);
                                }
                            }
                            if (app.btl_damage_point > 1)
                            {
                                app.ran_dam_flg = true;
                            }
                            // ace_shade_chk on the target cancels the damage entirely.
                            if (ace_shade_chk(app, sub) != 0)
                            {
                                app.btl_damage_point = 0;
                            }
                            // Effect code 145 keeps the hit flag but zeroes the damage on three
                            // rolls in four.
                            if (skill_data_tbl[app.skillIdxSta][8] == 145)
                            {
                                app.attack_hit_flg = true;
                                if (NextRandom(app) % 100 < 75)
                                {
                                    app.btl_damage_point = 0;
                                }
                            }
                            // dam_draw_req_sub returns the value actually shown, which replaces
                            // btl_damage_point; rand_dam_req_flg is set only around the call.
                            app.rand_dam_req_flg = true;
                            app.btl_damage_point = dam_draw_req_sub(app, sub, app.btl_damage_point, waitTime, 0);
                            app.rand_dam_req_flg = false;
                            // Unless the target has accessory 249 or non_death_chk protects it,
                            // the damage (which arrives negative) adds to dam_keep_tbl. Each hit
                            // landing once that total reaches current HP counts as overkill.
                            if (ace_soubi_chk(app, sub, 249) == 0 && non_death_chk(app, sub) == 0)
                            {
                                app.dam_keep_tbl[sub] += app.btl_damage_point * -1;
                                if (app.btl_chr_hp[sub] <= app.dam_keep_tbl[sub])
                                {
                                    app.over_kill_num[sub]++;
                                }
                            }
                            if (app.btl_damage_point != 0)
                            {
                                skl_combo_num_add(app, btl_act_que_tbl[0]);
                            }
                            // Effect codes KEY_DIR_0 and 14 also apply their status, with column
                            // KEY_DIR_MOVE as power, three frames after the hit. This needs damage
                            // to have landed and the target's btl_chr_def not to be -1.
                            if (app.btl_damage_point != 0 && app.btl_chr_def[sub] != -1)
                            {
                                if (skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_0)
                                {
                                    kyoutuu_stat_set(app, sub, KEY_DIR_0, 0, skill_data_tbl[app.skillIdxSta][KEY_DIR_MOVE], waitTime + 3, 1);
                                }
                                else if (skill_data_tbl[app.skillIdxSta][8] == 14)
                                {
                                    kyoutuu_stat_set(app, sub, 14, 0, skill_data_tbl[app.skillIdxSta][KEY_DIR_MOVE], waitTime + 3, 1);
                                }
                            }
                            skl_ran_efe_req(app, app.skillIdxSta, waitTime, sub);
                        }
                        app.dam_draw_position++;
                        if (app.dam_draw_position >= 7)
                        {
                            app.dam_draw_position = 0;
                        }
                        // The closing effect is requested once, after the last hit, for the last
                        // target.
                        if (idx == cnt - 1)
                        {
                            skl_ran_end_efe_req(app, app.skillIdxSta, waitTime, sub);
                        }
                    }
                    app.dam_draw_position = 0;
                }
                else if (skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_SC_UP || skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_MENU)
                {
                    sub = 0;
                    for (idx = btl_ply_max; idx < app.btl_chr_max; idx++)
                    {
                        if ((app.btl_chr_size[idx] == 4 || app.btl_chr_size[idx] == 3) && app.btl_chr_hp[idx] > 0)
                        {
                            sub++;
                        }
                    }
                    if (app.btl_mst_max < 6 - sub && app.btl_emy_max > 1)
                    {
                        // Searches areas from 6 upward for one with no living occupant that no
                        // large enemy covers. A size-4 enemy covers its whole column; a size-3
                        // enemy in the same row covers cells depending on its column (column 0 or
                        // 1 blocks cells 0 and 1, column 2 blocks 1 and 2). tmp ends on the first
                        // free area.
                        for (tmp = 6; tmp < KEY_DIR_MOVE; tmp++)
                        {
                            for (idx = btl_ply_max; idx < app.btl_chr_max; idx++)
                            {
                                if (app.btl_chr_area[idx] == tmp && app.btl_chr_hp[idx] > 0)
                                {
                                    break;
                                }
                            }
                            if (idx == app.btl_chr_max)
                            {
                                for (cnt = btl_ply_max; cnt < app.btl_chr_max; cnt++)
                                {
                                    if (app.btl_chr_size[cnt] == 4 && app.btl_chr_hp[cnt] > 0)
                                    {
                                        if ((app.btl_chr_area[cnt] - 6) % 3 == (tmp - 6) % 3)
                                        {
                                            break;
                                        }
                                    }
                                    else if (app.btl_chr_size[cnt] == 3 && app.btl_chr_hp[cnt] > 0 && (app.btl_chr_area[cnt] - 6) / 3 == (tmp - 6) / 3)
                                    {
                                        if ((app.btl_chr_area[cnt] - 6) % 3 == 0 && (tmp - 6) % 3 != 2)
                                        {
                                            break;
                                        }
                                        if ((app.btl_chr_area[cnt] - 6) % 3 == 1 && (tmp - 6) % 3 != 2)
                                        {
                                            break;
                                        }
                                        if ((app.btl_chr_area[cnt] - 6) % 3 == 2 && (tmp - 6) % 3 != 0)
                                        {
                                            break;
                                        }
                                    }
                                }
                                if (cnt == app.btl_chr_max)
                                {
                                    break;
                                }
                            }
                        }
                        // The new monster reuses the first dead slot among the first six enemy
                        // slots.
                        for (idx = btl_ply_max; idx < btl_ply_max + 6; idx++)
                        {
                            if (app.btl_chr_hp[idx] <= 0)
                            {
                                break;
                            }
                        }
                        // deadEnemies is the death total minus the party's dead. When any enemy is
                        // dead, one is dropped from the death, enemy and character counts so the
                        // queue length stays consistent.
                        app.btl_mst_max++;
                        int deadEnemies = app.btl_chr_death - (btl_ply_max - living_chr_get(app, 0));
                        if (deadEnemies > 0)
                        {
                            app.btl_chr_death--;
                            app.btl_emy_max--;
                            app.btl_chr_max--;
                        }
                        // btl_chr_max points at the reused slot while the monster is built, then
                        // becomes one past the previous count.
                        sub = app.btl_chr_max;
                        app.btl_chr_max = (short)idx;
                        app.ncall_flg = true;
                        // Rates in percent for the copy. Flag2 4194304 on the summoner gives 200
                        // stats, 75 speed, 300 HP and 180 for column 8, at level 5; flag2 16777216
                        // gives 75 for column 8 and 200 speed. Either bit is copied to the new
                        // monster, otherwise 4194304 is cleared.
                        int statRate = 100;
                        int speedRate = 100;
                        int hpRate = 100;
                        int specRate = 100;
                        int summonLv = app.monster_dat_tbl[btl_act_que_tbl[0] - btl_ply_max][1];
                        if ((app.btl_chr_flg2[btl_act_que_tbl[0]] & 4194304) != 0)
                        {
                            statRate = 200;
                            speedRate = 75;
                            hpRate = 300;
                            specRate = 180;
                            summonLv = 5;
                            app.btl_chr_flg2[idx] |= 4194304;
                        }
                        else if ((app.btl_chr_flg2[btl_act_que_tbl[0]] & 16777216) != 0)
                        {
                            specRate = 75;
                            speedRate = 200;
                            app.btl_chr_flg2[idx] |= 16777216;
                        }
                        else
                        {
                            app.btl_chr_flg2[idx] &= -4194305;
                        }
                        // scr_hensu[665] (0 to 3) scales the rates. Index 2 turns 100 stats into
                        // 150, or 200 into 300, and speed uses rateC at that index.
                        int[] rateA = { 75, 100, 150, 200 };
                        int[] rateB = { 75, 100, 135, 150 };
                        int[] rateC = { 75, 100, KEY_ALL_WORK_IDX, 150 };
                        statRate = statRate * rateA[app.scr_hensu[665]] / 100;
                        speedRate = speedRate * rateC[app.scr_hensu[665]] / 100;
                        hpRate = hpRate * rateA[app.scr_hensu[665]] / 100;
                        specRate = specRate * rateB[app.scr_hensu[665]] / 100;
                        // Under scr_flg[87] every rate returns to 100 and HP gets KEY_DIR_ANA_ALL
                        // extra percent. A summoner whose monster column 8 is -1 keeps column 8 at
                        // 100.
                        if (app.scr_flg[87] != 0)
                        {
                            statRate = 100;
                            speedRate = 100;
                            hpRate = 100;
                            specRate = 100;
                            hpRate += KEY_DIR_ANA_ALL;
                        }
                        else if (app.monster_dat_tbl[btl_act_que_tbl[0] - btl_ply_max][8] == -1)
                        {
                            specRate = 100;
                        }
                        var mon = app.monster_dat_tbl[btl_act_que_tbl[0] - btl_ply_max];
                        btl_chr_make(app, 1, mon[5] * hpRate / 100, mon[5] * hpRate / 100, mon[6] * statRate / 100, mon[6] * statRate / 100, mon[7] * statRate / 100, mon[7] * statRate / 100, mon[8] * specRate / 100, 0, mon[9] * statRate / 100, mon[10] * statRate / 100, mon[11] * speedRate / 100, mon[0], 0, 0, summonLv, tmp);
                        area_emy_idx_set(app, tmp, idx, app.btl_chr_size[idx]);
                        app.ncall_flg = false;
                        app.btl_emy_no[idx - btl_ply_max] = app.btl_emy_no[btl_act_que_tbl[0] - btl_ply_max];
                        emy_wep_no_set(app, idx - btl_ply_max, app.btl_emy_no[idx - btl_ply_max]);
                        app.btl_mon_name[idx - btl_ply_max] = app.btl_mon_name[btl_act_que_tbl[0] - btl_ply_max];
                        app.btl_chr_flg2[idx] &= -1029;
                        app.btl_chr_vector[idx] = 0;
                        btl_chr_pos[idx] = 1;
                        // The new monster waits one full turn (btl_act_stn_time * KEY_DIR_7). It
                        // counts as back row unless its area is below 9, in which case it moves to
                        // the front-row count.
                        app.btl_act_que_time_cnt[idx] = app.btl_act_stn_time * KEY_DIR_7;
                        app.back_cnt++;
                        if (app.btl_chr_area[idx] < 9)
                        {
                            btl_chr_pos[idx] = 0;
                            app.forward_cnt++;
                            app.back_cnt--;
                        }
                        // It is added at the end of the living part of the action queue.
                        btl_act_que_tbl[sub - app.btl_chr_death] = (short)idx;
                        app.btl_mst_thk[idx - btl_ply_max] = app.btl_mst_thk[btl_act_que_tbl[0] - btl_ply_max];
                        // Targeting style comes from btl_mon_tag_thk_tbl, indexed by element 0 of
                        // the think row: pairs of chance and style, the first successful roll
                        // wins, the first pair is the fallback. For {30, 2, 100, 5}: 30 percent
                        // style 2, otherwise style 5.
                        var tagThk = btl_mon_tag_thk_tbl[btl_mon_thk_tbl[app.btl_mst_thk[idx - btl_ply_max]][0]];
                        tmp = 0;
                        while (true)
                        {
                            cnt = tagThk[tmp];
                            if (NextRandom(app) % 100 < cnt)
                            {
                                break;
                            }
                            tmp += 2;
                            len = tagThk.Length - 1;
                            if (tmp >= len)
                            {
                                tmp = 0;
                                break;
                            }
                        }
                        app.btl_mst_tag_thk[idx - btl_ply_max] = tagThk[tmp + 1];
                        app.btl_mst_zoku[idx - btl_ply_max] = (sbyte)app.monster_dat_tbl[btl_act_que_tbl[0] - btl_ply_max][KEY_DIR_MOVE];
                        monster_skill_tbl_set(app, idx - btl_ply_max, app.monster_dat_tbl[btl_act_que_tbl[0] - btl_ply_max][KEY_DIR_5] - 1, 5);
                        monster_data_copy(app, idx - btl_ply_max, btl_act_que_tbl[0] - btl_ply_max, 0);
                        jskill_chk(app, idx);
                        app.btl_chr_max = (short)(sub + 1);
                        app.btl_moji_flg |= 2;
                        app.btlaniTime = 5;
                        if (japan)
                        {
                            btl_msg_log_set(app, emy_name_get(app, btl_act_que_tbl[0]), "が現れた", KEY_DIR_MOVE);
                        }
                        else
                        {
                            btl_msg_log_set(app, emy_name_get(app, btl_act_que_tbl[0]), " appeared!", KEY_DIR_MOVE);
                        }
                        // KEY_DIR_SC_UP clears the log and sets other_flg SYS_KEY_BUTTON_MOVE_END
                        // with a 5-frame wait; KEY_DIR_MENU keeps the 'appeared' line.
                        if (skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_SC_UP)
                        {
                            btl_msg_log_clear(app);
                            app.btl_moji_flg &= -3;
                            app.other_flg |= SYS_KEY_BUTTON_MOVE_END;
                            app.startbtlaniTime = app.btlaniTime = 5;
                        }
                        app.moji_time = 7;
                    }
                    else
                    {
                        app.btl_moji_flg |= 1;
                        if (japan)
                        {
                            btl_msg_log_set(app, string.Empty, "だが､来てくれなかった･･", KEY_DIR_MOVE);
                        }
                        else
                        {
                            btl_msg_log_set(app, string.Empty, "No reinforcements came...", KEY_DIR_MOVE);
                        }
                        if (skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_SC_UP)
                        {
                            btl_msg_log_clear(app);
                            app.attack_hit_flg = false;
                            app.btl_moji_flg &= -2;
                            dam_draw_req(app, btl_act_que_tbl[0], 0, 0, 4, 0);
                            app.btl_pha = KEY_DIR_19;
                        }
                        app.moji_time = 7;
                    }
                }
                // Damage sound for skills below 94 when animations run; hitCount is 0 unless the
                // random-hit block ran.
                if (app.skillIdxSta >= 0 && app.skillIdxSta < 94 && !app.btl_auto_flg && app.sys_save[9] == 1)
                {
                    dam_sound_req(app, app.skillIdxSta, hitCount, 0);
                }
                // Effect code 167 rolls rand_inori_no in 0 to 32 and rerolls once if it is
                // KEY_DIR_8, so that value can still come out of the second roll.
                if (skill_data_tbl[app.skillIdxSta][8] == 167)
                {
                    app.rand_inori_no = (sbyte)(NextRandom(app) % 132 / 4);
                    if (app.rand_inori_no == KEY_DIR_8)
                    {
                        app.rand_inori_no = (sbyte)(NextRandom(app) % 132 / 4);
                    }
                }
                wait_ofs = 0;
                // other_flg bit 4 asks phase 5 to add the skill's recovery time. Enemies whose
                // monster column KEY_DIR_6 has SYS_KEY_BUTTON_OFF are exempt.
                if (btl_act_que_tbl[0] < btl_ply_max || (app.monster_dat_tbl[btl_act_que_tbl[0] - btl_ply_max][KEY_DIR_6] & SYS_KEY_BUTTON_OFF) == 0)
                {
                    app.other_flg |= 4;
                }
            }
            else if (btl_act_que_tbl[0] < btl_ply_max)
            {
                if (!app.btl_auto_flg && (app.btl_chr_flg2[btl_act_que_tbl[0]] & SYS_KEY_BUTTON_ON) == 0 && ace_soubi_chk(app, btl_act_que_tbl[0], 241) == 0 && app.aven_flg == 0 && CheckChrWeapon(app, btl_act_que_tbl[0], 90) == 0 && CheckChrWeapon(app, btl_act_que_tbl[0], 91) == 0 && CheckChrWeapon(app, btl_act_que_tbl[0], 110) == 0)
                {
                    app.sftKeyChg = 2;
                    app.sftKeyChg2 = 6;
                }
                // btl_menu_flg marks the menu as open; phase 5 clears it. The actor keeps only the
                // flag bits in mask 129658880.
                app.btl_menu_flg = true;
                app.btl_chr_flg[btl_act_que_tbl[0]] &= 129658880;
                // btl_moji_flg bit 16777216 holds a message before input is read. Any key clears
                // it at once; otherwise btlaniTime must run out first.
                if ((app.btl_moji_flg & 16777216) != 0)
                {
                    if (app.btlaniTime > 0)
                    {
                        app.btlaniTime--;
                    }
                    if (app.joyTrg != 0L)
                    {
                        app.btlaniTime = 0;
                        app.joyTrg = 0L;
                        app.moji_time = 1;
                        btl_msg_log_clear(app);
                    }
                    if (app.btlaniTime > 0)
                    {
                        return;
                    }
                }
                // Attacks without input under auto mode, flag2 SYS_KEY_BUTTON_ON, aven_flg from
                // phase 1, accessory 241 or weapons 90, 91 or 110. Weapon 89 re-rolls over every
                // index, party included, until it finds a living one that btl_atk_chk accepts;
                // otherwise the target comes from fast_tag_set through selUse.
                if (app.btl_auto_flg || (app.btl_chr_flg2[btl_act_que_tbl[0]] & SYS_KEY_BUTTON_ON) != 0 || app.aven_flg != 0 || ace_soubi_chk(app, btl_act_que_tbl[0], 241) != 0 || CheckChrWeapon(app, btl_act_que_tbl[0], 91) != 0 || CheckChrWeapon(app, btl_act_que_tbl[0], 90) != 0 || CheckChrWeapon(app, btl_act_que_tbl[0], 110) != 0)
                {
                    btl_attack_dat_set(app);
                    btl_target_reset(app);
                    fast_tag_set(app, 1);
                    if (CheckChrWeapon(app, btl_act_que_tbl[0], 89) != 0)
                    {
                        do
                        {
                            app.Attack_Target = (short)(NextRandom(app) % app.btl_chr_max);
                        }
                        while (app.btl_chr_hp[app.Attack_Target] <= 0 || btl_atk_chk(app, app.Attack_Target) == 0);
                    }
                    else
                    {
                        app.Attack_Target = target_reset(app, app.selUse + btl_ply_max, 0);
                    }
                    app.Attack_Target = (short)nor_atk_tag_set(app, btl_act_que_tbl[0], app.Attack_Target);
                    return;
                }
                // Command keys, or a burst hit waiting for its command. The early returns ignore
                // shortcuts the current setup forbids. These are command 0 keys with weapon 134 or
                // rule value 5, command 0 when already used under rule 11, no registered burst
                // skill (scr_hensu[330 + id] of -1), or a locked burst. Command 6 is refused
                // without btl_esc_flg.
                if ((app.joyTrg & 70850184192L) != 0L || app.bcombo_ply_flg)
                {
                    chrNo = app.scr_hensu[269 + btl_act_que_tbl[0]];
                    if ((app.joyTrg & 150994944L) != 0L && (CheckChrWeapon(app, btl_act_que_tbl[0], 134) != 0 || app.scr_flg[87] != 0 && app.scr_hensu[KEY_DIR_6] + 3 * app.scr_hensu[KEY_DIR_5] == 5))
                    {
                        return;
                    }
                    if ((app.joyTrg & 16777216L) != 0L && app.scr_flg[87] != 0 && app.scr_hensu[KEY_DIR_6] + 3 * app.scr_hensu[KEY_DIR_5] == 11 && app.tougijyo_kyoutuu_chk[btl_act_que_tbl[0]][2])
                    {
                        return;
                    }
                    if ((app.joyTrg & 16777216L) != 0L && app.scr_hensu[330 + app.scr_hensu[269 + btl_act_que_tbl[0]]] == -1)
                    {
                        return;
                    }
                    if ((app.joyTrg & _KEY_DIR_17) != 0L && !app.btl_esc_flg)
                    {
                        return;
                    }
                    if ((app.joyTrg & 16777216L) != 0L && app.scr_hensu[KEY_DIR_7] < 140 && app.scr_hensu[667] == 0)
                    {
                        return;
                    }
                    // Each shortcut bit maps to a command index 0 to 6 in selBtlBk. Actor flag2
                    // 1073741824 disables the shortcuts.
                    if (!app.bcombo_ply_flg && (app.joyTrg & 2130706432L) != 0L)
                    {
                        app.selBtlBk = 0;
                        app.esc_win_flg = false;
                        if ((app.btl_chr_flg2[btl_act_que_tbl[0]] & 1073741824) != 0)
                        {
                            return;
                        }
                        if ((app.joyTrg & 16777216L) != 0L)
                        {
                            app.selBtlBk = 0;
                        }
                        else if ((app.joyTrg & 33554432L) != 0L)
                        {
                            app.selBtlBk = 1;
                        }
                        else if ((app.joyTrg & 67108864L) != 0L)
                        {
                            app.selBtlBk = 2;
                        }
                        else if ((app.joyTrg & _KEY_DIR_14) != 0L)
                        {
                            app.selBtlBk = 3;
                        }
                        else if ((app.joyTrg & _KEY_DIR_15) != 0L)
                        {
                            app.selBtlBk = 4;
                        }
                        else if ((app.joyTrg & _KEY_DIR_16) != 0L)
                        {
                            app.selBtlBk = 5;
                        }
                        else if ((app.joyTrg & _KEY_DIR_17) != 0L)
                        {
                            app.selBtlBk = 6;
                        }
                        app.selNum = app.selBtlBk;
                    }
                    if (app.selBtl != app.selBtlBk)
                    {
                        app.selBtl = app.selBtlBk;
                    }
                    // Repeat key: reuse the command stored at scr_hensu[480 + character id] and
                    // enter semi-auto. During a burst, only a stored command 3 is taken.
                    if ((app.joyTrg & _KEY_DIR_23) != 0L)
                    {
                        app.esc_win_flg = false;
                        if (!app.bcombo_ply_flg || app.scr_hensu[480 + chrNo] == 3)
                        {
                            app.selBtl = app.scr_hensu[480 + chrNo];
                            if (app.selBtl == 5 || app.selBtl == 3 || app.selBtl == 2)
                            {
                                app.selBtlBk = app.selBtl;
                            }
                            app.semi_auto_flg = true;
                        }
                    }
                    else if (app.esc_win_flg)
                    {
                        app.esc_win_flg = false;
                        app.selBtl = 6;
                        app.selBtlBk = 6;
                    }
                    // Last validity checks for the chosen command. Refused commands reset the
                    // cursor, drop semi-auto and wait for another key.
                    if (app.selBtlBk == 3)
                    {
                        if (CheckChrWeapon(app, btl_act_que_tbl[0], 134) != 0 || app.scr_flg[87] != 0 && app.scr_hensu[KEY_DIR_6] + 3 * app.scr_hensu[KEY_DIR_5] == 5)
                        {
                            app.semi_auto_flg = false;
                            sel_ctrl_sub_init(app, 2, app.selBtlBk, 6, 3, 1);
                            return;
                        }
                    }
                    else
                    {
                        if (!app.btl_esc_flg && app.selBtlBk == 6)
                        {
                            app.semi_auto_flg = false;
                            sel_ctrl_sub_init(app, 2, app.selBtlBk, 6, 3, 1);
                            return;
                        }
                        if (app.selBtlBk == 0)
                        {
                            if (app.scr_hensu[KEY_DIR_7] < 140 && app.scr_hensu[667] == 0 || (CheckChrWeapon(app, btl_act_que_tbl[0], 134) != 0 || app.scr_hensu[521 + app.scr_hensu[269 + btl_act_que_tbl[0]]] < 100 || get_wep_type(app, app.scr_hensu[269 + btl_act_que_tbl[0]], 0) == -1 || (app.scr_flg[87] != 0 && app.scr_hensu[KEY_DIR_6] + 3 * app.scr_hensu[KEY_DIR_5] == 5 || app.scr_hensu[330 + app.scr_hensu[269 + btl_act_que_tbl[0]]] == -1)))
                            {
                                app.semi_auto_flg = false;
                                sel_ctrl_sub_init(app, 2, app.selBtlBk, 6, 3, 1);
                                return;
                            }
                            if (app.scr_flg[87] != 0 && app.scr_hensu[KEY_DIR_6] + 3 * app.scr_hensu[KEY_DIR_5] == 11 && app.tougijyo_kyoutuu_chk[btl_act_que_tbl[0]][2])
                            {
                                app.semi_auto_flg = false;
                                sel_ctrl_sub_init(app, 2, app.selBtlBk, 6, 3, 1);
                                return;
                            }
                        }
                    }
                    // flag 1 means the phase comes from nextPha below. The item and skill repeat
                    // paths set it to 0 because they jump straight into targeting.
                    flag = 1;
                    app.btlaniTime = 0;
                    snd_req_sub(app, KEY_DIR_4, 1);
                    app.btl_chr_flg[btl_act_que_tbl[0]] &= 129658880;
                    tmp = 0;
                    switch (app.selBtl)
                    {
                    // Command 5 is the normal attack (btl_com_dat 1), targeting enemies.
                    case 5:
                        app.btl_com_dat = 1;
                        app.area_check = 0;
                        tmp = 1;
                        if (!app.btl_auto_flg)
                        {
                            btl_msg_log_clear(app);
                            fast_tag_set(app, 1);
                        }
                        break;
                    // Commands 2 and 3 build have_item_list. Items qualify when their id is at
                    // most KEY_DIR_ANA_ALL3 and item_dat_tbl column 0 has bit 128. With the repeat
                    // key, the remembered entry (scr_hensu[484 + id]) is reused: the current phase
                    // and the list phase (8 or 9) are pushed so that cancelling lands in the list.
                    case 2:
                    case 3:
                        tmp = 1;
                        app.itemIdx = 0;
                        app.itemIdxSta = 0;
                        app.selSubMnu = 0;
                        app.win_ret_ani_flg = false;
                        app.win_ani_wait = 0;
                        app.selGrp = 1;
                        app.have_item_list_max = 0;
                        chrNo = app.scr_hensu[269 + btl_act_que_tbl[0]];
                        if (app.selBtl == 2)
                        {
                            btl_msg_log_clear(app);
                            app.item_show_mode = 1;
                            for (idx = 0; idx < app.scr_hensu[1141]; idx++)
                            {
                                if (app.scr_hensu[1142 + idx] <= KEY_DIR_ANA_ALL3 && (item_dat_tbl[app.scr_hensu[1142 + idx]][0] & 128) != 0)
                                {
                                    app.have_item_list[app.have_item_list_max++] = app.scr_hensu[1142 + idx];
                                }
                            }
                            if ((app.joyTrg & _KEY_DIR_23) != 0L)
                            {
                                idx = have_item_list_idx_get(app, app.scr_hensu[484 + chrNo], app.selBtl);
                                if (idx != -1)
                                {
                                    app.itemIdx = idx;
                                    app.itemIdxSta = item_idx_start_get(app, app.selBtl);
                                    app.selUse = 0;
                                    app.ret_btl_pha[app.ret_btl_pha_idx++] = app.btl_pha;
                                    app.ret_btl_pha[app.ret_btl_pha_idx++] = 8;
                                    app.btl_pha = 6;
                                    app.btl_com_dat = 3;
                                    app.tag_set_flg = false;
                                    // Item kind KEY_DIR_11 targets enemies in phase 7, with the
                                    // item's effect number as skillIdxSta; other items target
                                    // allies in phase 6.
                                    if (item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_11)
                                    {
                                        app.area_check = 0;
                                        app.btl_pha = 7;
                                        app.skillIdxSta = item_effect_no_tbl[app.have_item_list[app.itemIdx]][3];
                                        fast_tag_set(app, 1);
                                    }
                                    else
                                    {
                                        fast_tag_set(app, 0);
                                    }
                                    flag = 0;
                                    app.sftKeyChg = 3;
                                }
                                else
                                {
                                    app.semi_auto_flg = false;
                                }
                            }
                            else
                            {
                                drag_button_init(0, 1, 272, 76, app.have_item_list_max, 3, 2, null);
                            }
                        }
                        else if (app.selBtl == 3)
                        {
                            btl_msg_log_clear(app);
                            app.item_show_mode = 3;
                            if (get_wep_type(app, chrNo, 0) != -1)
                            {
                                use_skill_list_set(app, get_wep_type(app, chrNo, 0), chrNo, 2);
                            }
                            app.selSubMnu = 0;
                            app.use_zoku_max = 1;
                            if ((app.joyTrg & _KEY_DIR_23) != 0L)
                            {
                                if (get_wep_type(app, chrNo, 0) != -1)
                                {
                                    use_skill_list_set(app, chrNo, chrNo, 2);
                                }
                                idx = have_item_list_idx_get(app, app.scr_hensu[484 + chrNo], app.selBtl);
                                if (idx != -1)
                                {
                                    app.itemIdx = idx;
                                    app.itemIdxSta = item_idx_start_get(app, app.selBtl);
                                    app.skillIdxSta = app.have_item_list[app.itemIdx];
                                    app.btl_com_dat = 2;
                                    // skill_use_chk returning 0 means the stored skill is usable.
                                    // Otherwise semi-auto is dropped and the regular flow shows
                                    // the list.
                                    if (skill_use_chk(app, chrNo, app.skillIdxSta, app.btl_chr_sp_write[btl_act_que_tbl[0]], 1) == 0)
                                    {
                                        app.sftKeyChg = 3;
                                        if (app.selBtl != 3)
                                        {
                                            app.sftKeyChg2 = 6;
                                        }
                                        app.selUse = 0;
                                        app.ret_btl_pha[app.ret_btl_pha_idx++] = app.btl_pha;
                                        app.ret_btl_pha[app.ret_btl_pha_idx++] = 9;
                                        app.btl_chr_flg[btl_act_que_tbl[0]] |= 4;
                                        app.btl_chr_skill[btl_act_que_tbl[0]] = (short)app.skillIdxSta;
                                        sub = app.skillIdxSta;
                                        if (skill_data_tbl[sub][2] == 9 || skill_data_tbl[sub][2] == 10)
                                        {
                                            app.btl_pha = 6;
                                            app.tag_set_flg = false;
                                            fast_tag_set(app, 0);
                                        }
                                        else
                                        {
                                            app.btl_pha = 7;
                                            app.tag_set_flg = false;
                                            app.area_check = 0;
                                            fast_tag_set(app, 1);
                                        }
                                        app.auto_kinshi_flg = false;
                                        flag = 0;
                                    }
                                    else
                                    {
                                        app.semi_auto_flg = false;
                                    }
                                }
                                else
                                {
                                    app.semi_auto_flg = false;
                                }
                            }
                            else
                            {
                                drag_button_init(0, 1, 272, 76, app.have_item_list_max, 3, 2, null);
                            }
                        }
                        app.not_flip_cnt = 1;
                        break;
                    // Command 0 sets up a burst: flag 4 and flag2 bit 8 mark it committed with
                    // skill 0, and enemy targeting begins.
                    case 0:
                        tmp = 1;
                        btl_msg_log_clear(app);
                        if (get_wep_type(app, chrNo, 0) != -1)
                        {
                            use_skill_list_set(app, get_wep_type(app, chrNo, 0), chrNo, 2);
                        }
                        app.sftKeyChg = 3;
                        app.sftKeyChg2 = 6;
                        app.skillIdxSta = 0;
                        app.btl_chr_skill[btl_act_que_tbl[0]] = 0;
                        app.selUse = 0;
                        app.area_check = 0;
                        app.tag_set_flg = false;
                        app.btl_com_dat = 2;
                        app.btl_chr_flg[btl_act_que_tbl[0]] |= 4;
                        app.btl_chr_flg2[btl_act_que_tbl[0]] |= 8;
                        fast_tag_set(app, 1);
                        app.auto_kinshi_flg = false;
                        break;
                    // Command 4 sets flag 1, calls bskill_gauge_add with 6 and ends the turn
                    // through phase 5; weapon 92 also resets nor_atk_hit_chk.
                    case 4:
                        app.btl_chr_flg[btl_act_que_tbl[0]] |= 1;
                        bskill_gauge_add(app, app.scr_hensu[269 + btl_act_que_tbl[0]], 6);
                        semi_auto_dat_set(app, btl_act_que_tbl[0], app.selBtl, 0);
                        if (CheckChrWeapon(app, btl_act_que_tbl[0], 92) != 0)
                        {
                            app.nor_atk_hit_chk = 0;
                        }
                        break;
                    // Command 1 swaps the member's row and animates the move by the change in its
                    // x position; nextPha maps it back to phase 2.
                    case 1:
                        idx = pos_x_get(app, btl_act_que_tbl[0], 0);
                        if (btl_chr_pos[btl_act_que_tbl[0]] == 1)
                        {
                            btl_chr_pos[btl_act_que_tbl[0]] = 0;
                        }
                        else
                        {
                            btl_chr_pos[btl_act_que_tbl[0]] = 1;
                        }
                        btl_chr_move_x[btl_act_que_tbl[0]] = (short)(idx - pos_x_get(app, btl_act_que_tbl[0], 0));
                        chr_move_req(app, btl_act_que_tbl[0], 0, 0, btl_act_que_tbl[0] + 1, 3, 0, 0);
                        break;
                    case 6:
                        app.btl_com_dat = 6;
                        semi_auto_dat_set(app, btl_act_que_tbl[0], app.selBtl, 0);
                        if (CheckChrWeapon(app, btl_act_que_tbl[0], 92) != 0)
                        {
                            app.nor_atk_hit_chk = 0;
                        }
                        break;
                    }
                    // nextPha maps the command index to a phase: 0 and 5 to 7, 1 to 2, 2 to 8, 3
                    // to 9, 4 to 5, 6 to KEY_DIR_MOVE. Commands 1 and 4 push no return phase.
                    if (flag != 0)
                    {
                        int[] nextPha = { 7, 2, 8, 9, 5, 7, KEY_DIR_MOVE };
                        if (app.selBtl != 1 && app.selBtl != 4)
                        {
                            app.ret_btl_pha[app.ret_btl_pha_idx++] = app.btl_pha;
                        }
                        app.btl_pha = nextPha[app.selBtl];
                        app.sftKeyChg = 0;
                        if (tmp != 0 && !app.bcombo_ply_flg)
                        {
                            app.sftKeyChg = 3;
                        }
                    }
                }
                else if ((app.btl_chr_flg2[btl_act_que_tbl[0]] & 1073741824) == 0 && (app.joyTrg & DEF_KEY_MOVE) != 0L)
                {
                    app.selBtlBk = sel_ctrl(app);
                    if (app.scr_hensu[KEY_DIR_7] < 140 && app.scr_hensu[667] == 0 && app.selBtlBk == 0)
                    {
                        if ((app.joyTrg & 64L) != 0L)
                        {
                            app.selBtlBk = 1;
                        }
                        else if ((app.joyTrg & 128L) != 0L)
                        {
                            app.selBtlBk = 2;
                        }
                        else if ((app.joyTrg & 1L | 8L) != 0L)
                        {
                            app.selBtlBk = 1;
                        }
                        sel_ctrl_sub_init(app, 2, app.selBtlBk, 6, 3, 1);
                    }
                    app.selBtl = app.selBtlBk;
                }
            }
            else
            {
                cnt = 0;
                idx = 0;
                tmp = 0;
                app.btlaniTime = 0;
                eventHit = false;
                app.btl_pha = 4;
                app.btl_chr_flg[btl_act_que_tbl[0]] &= 129658880;
                app.sftKeyChg = 0;
                loop = app.btl_mst_tag_thk[btl_act_que_tbl[0] - btl_ply_max];
                // A 5 percent roll overrides the style with 7, party slot 0, while slot 0 is
                // alive.
                if (app.btl_chr_hp[0] > 0 && NextRandom(app) % 100 < 5)
                {
                    loop = 7;
                }
                switch (loop)
                {
                case 7:
                    app.Attack_Target = 0;
                    break;
                // Styles 1 and 2 start from the first living member and switch to any later one
                // with a lower HP percentage, or for style 2 a lower defence; ties keep the
                // earlier slot.
                case 1:
                case 2:
                    for (idx = 0; idx < btl_ply_max; idx++)
                    {
                        if (app.btl_chr_hp[idx] > 0)
                        {
                            break;
                        }
                    }
                    for (sub = idx + 1; sub < btl_ply_max; sub++)
                    {
                        if (app.btl_chr_hp[sub] > 0)
                        {
                            if (app.btl_mst_tag_thk[btl_act_que_tbl[0] - btl_ply_max] == 2)
                            {
                                if (app.btl_chr_def[idx] > app.btl_chr_def[sub])
                                {
                                    idx = sub;
                                }
                            }
                            else if (app.btl_chr_hp[idx] * 100 / app.btl_chr_hp_max[idx] > app.btl_chr_hp[sub] * 100 / app.btl_chr_hp_max[sub])
                            {
                                idx = sub;
                            }
                        }
                    }
                    app.Attack_Target = (short)idx;
                    break;
                // Style 4 targets the party member who comes first in the action queue.
                case 4:
                    for (idx = 0; idx < app.btl_chr_max - app.btl_chr_death; idx++)
                    {
                        if (btl_act_que_tbl[idx] < btl_ply_max)
                        {
                            break;
                        }
                    }
                    app.Attack_Target = btl_act_que_tbl[idx];
                    break;
                // Style 6 walks the front-row members (btl_chr_pos 0), taking each on a
                // KEY_DIR_ANA_ALL percent roll and repeating full passes until one is taken. With
                // nobody in the front row, target_reset(app, 0, 0) decides.
                case 6:
                    sub = -1;
                    tmp = 0;
                    while (true)
                    {
                        for (idx = 0; idx < btl_ply_max; idx++)
                        {
                            if (btl_chr_pos[idx] == 0)
                            {
                                tmp++;
                                if (NextRandom(app) % 100 < KEY_DIR_ANA_ALL)
                                {
                                    sub = idx;
                                    break;
                                }
                            }
                        }
                        if (sub != -1 || tmp == 0)
                        {
                            break;
                        }
                    }
                    if (tmp == 0)
                    {
                        sub = target_reset(app, 0, 0);
                    }
                    app.Attack_Target = (short)sub;
                    break;
                // Style 3 targets the first queued party member with a committed action (flag 4),
                // otherwise a random slot.
                case 3:
                    for (idx = 0; idx < app.btl_chr_max - app.btl_chr_death; idx++)
                    {
                        if (btl_act_que_tbl[idx] < btl_ply_max && (app.btl_chr_flg[btl_act_que_tbl[idx]] & 4) != 0)
                        {
                            break;
                        }
                    }
                    if (idx < app.btl_chr_max - app.btl_chr_death)
                    {
                        app.Attack_Target = btl_act_que_tbl[idx];
                    }
                    else
                    {
                        app.Attack_Target = (short)(NextRandom(app) % btl_ply_max);
                    }
                    break;
                // Styles 9 and above target the party slot whose character id is the style minus 9
                // (style 10 means id 1), and fall back to a random slot.
                default:
                    if (app.btl_mst_tag_thk[btl_act_que_tbl[0] - btl_ply_max] >= 9)
                    {
                        for (idx = 0; idx < btl_ply_max; idx++)
                        {
                            if (app.scr_hensu[269 + idx] == app.btl_mst_tag_thk[btl_act_que_tbl[0] - btl_ply_max] - 9)
                            {
                                break;
                            }
                        }
                        if (idx < btl_ply_max)
                        {
                            app.Attack_Target = (short)idx;
                            break;
                        }
                    }
                    app.Attack_Target = (short)(NextRandom(app) % btl_ply_max);
                    break;
                }
                // Armor 186 draws the attack on a KEY_DIR_7 percent roll; the first living wearer
                // who passes wins.
                for (idx = 0; idx < btl_ply_max; idx++)
                {
                    if (CheckChrArmor(app, idx, 186) != 0 && app.btl_chr_hp[idx] > 0 && NextRandom(app) % 100 < KEY_DIR_7)
                    {
                        app.Attack_Target = (short)idx;
                        break;
                    }
                }
                app.Attack_Target = target_reset(app, app.Attack_Target, 0);
                app.btl_chr_skill_tag[btl_act_que_tbl[0]] = (sbyte)app.Attack_Target;
                // Walks the think entries in order. An entry is considered while its usage limit
                // at offset +5 is 0 (unlimited) or above its count so far.
                var thinkTbl = btl_mon_thk_tbl[app.btl_mst_thk[btl_act_que_tbl[0] - btl_ply_max]];
                idx = 0;
                sub = 0;
                while (true)
                {
                    len = thinkTbl.Length;
                    if (1 + sub * 6 >= len)
                    {
                        sub = 0;
                        break;
                    }
                    eventHit = false;
                    if (thinkTbl[1 + sub * 6 + 5] == 0 || thinkTbl[1 + sub * 6 + 5] > app.btl_mon_ev_cnt[btl_act_que_tbl[0] - btl_ply_max][sub])
                    {
                        idx = thinkTbl[1 + sub * 6];
                        tmp = thinkTbl[1 + sub * 6 + 1];
                        switch (idx)
                        {
                        case 0:
                            eventHit = true;
                            break;
                        case 1:
                            if (app.btl_chr_hp[btl_act_que_tbl[0]] <= app.btl_chr_hp_max[btl_act_que_tbl[0]] * tmp / 100)
                            {
                                eventHit = true;
                            }
                            break;
                        case 2:
                            if (app.btl_chr_turn[btl_act_que_tbl[0]] % tmp == 0)
                            {
                                eventHit = true;
                            }
                            break;
                        // Type 11 in escapable battles also needs a KEY_DIR_ANA_ALL percent roll.
                        case 11:
                            if (app.btl_chr_turn[btl_act_que_tbl[0]] == tmp && (!app.btl_esc_flg || NextRandom(app) % 100 < KEY_DIR_ANA_ALL))
                            {
                                eventHit = true;
                            }
                            break;
                        // Type 12 also retargets to the enemy whose death turn matched, the last
                        // one found.
                        case 12:
                            for (cnt = 0; cnt < app.btl_chr_max - btl_ply_max; cnt++)
                            {
                                if (app.btl_chr_death_turn[cnt] >= tmp)
                                {
                                    eventHit = true;
                                    app.Attack_Target = (short)(cnt + btl_ply_max);
                                }
                            }
                            break;
                        case 4:
                            if (living_chr_get(app, 1) <= tmp)
                            {
                                eventHit = true;
                            }
                            break;
                        // Type 5 counts living monsters of the same species without statuses 5120,
                        // against the parameter.
                        case 5:
                            {
                                int alive = 0;
                                for (cnt = 0; cnt < app.btl_chr_max - btl_ply_max; cnt++)
                                {
                                    if (app.btl_emy_no[btl_act_que_tbl[0] - btl_ply_max] == app.btl_emy_no[cnt] && app.btl_chr_hp[cnt + btl_ply_max] > 0 && (app.btl_chr_stat[cnt + btl_ply_max] & 5120) == 0)
                                    {
                                        alive++;
                                    }
                                }
                                if (alive >= tmp)
                                {
                                    eventHit = true;
                                }
                            }
                            break;
                        }
                    }
                    // A gating flag of 1 makes the entry count only when the actor is weakened. It
                    // is ignored while btl_chr_add_agl, btl_chr_add_str, btl_chr_add_def and
                    // btl_chr_add_mnd are all non-negative and no status in 30208 is set.
                    if (eventHit && thinkTbl[1 + sub * 6 + 3] == 1 && app.btl_chr_add_agl[btl_act_que_tbl[0]] >= 0 && app.btl_chr_add_str[btl_act_que_tbl[0]] >= 0 && app.btl_chr_add_def[btl_act_que_tbl[0]] >= 0 && app.btl_chr_add_mnd[btl_act_que_tbl[0]] >= 0 && (app.btl_chr_stat[btl_act_que_tbl[0]] & 30208) == 0)
                    {
                        eventHit = false;
                    }
                    // The first matching entry with an action below 101 is taken and its count
                    // raised if it has a limit; codes of 101 and above are the events handled in
                    // case 29. Running off the end falls back to entry 0.
                    if (eventHit && thinkTbl[1 + sub * 6 + 2] < 101)
                    {
                        if (thinkTbl[1 + sub * 6 + 5] != 0)
                        {
                            app.btl_mon_ev_cnt[btl_act_que_tbl[0] - btl_ply_max][sub]++;
                        }
                        break;
                    }
                    sub++;
                }
                // btl_mon_act_tbl[actNo] holds pairs of chance and action tried in order. If no
                // roll succeeds, the first pair's action is used.
                sub = 1 + sub * 6;
                int actNo = thinkTbl[sub + 2];
                int actPos = 0;
                while (true)
                {
                    sub = btl_mon_act_tbl[actNo][actPos];
                    if (NextRandom(app) % 100 < sub)
                    {
                        break;
                    }
                    actPos += 2;
                    len = btl_mon_act_tbl[actNo].Length - 1;
                    if (actPos >= len)
                    {
                        actPos = 0;
                        break;
                    }
                }
                // Action 0 is a normal attack (KEY_DIR_7). Action 1 flees (KEY_DIR_8) unless a
                // burst is running. Any other action uses a skill (KEY_DIR_2). btl_ranaway_flg
                // forces fleeing and flag2 1073742080 forces an attack.
                switch (btl_mon_act_tbl[actNo][actPos + 1])
                {
                case 0:
                    app.btl_effect = KEY_DIR_7;
                    break;
                case 1:
                    app.btl_effect = KEY_DIR_8;
                    if (app.bcombo_ply_flg)
                    {
                        app.btl_effect = KEY_DIR_7;
                    }
                    break;
                default:
                    app.btl_effect = KEY_DIR_2;
                    break;
                }
                if (app.btl_ranaway_flg)
                {
                    app.btl_effect = KEY_DIR_8;
                }
                if ((app.btl_chr_flg2[btl_act_que_tbl[0]] & 1073742080) != 0)
                {
                    app.btl_effect = KEY_DIR_7;
                }
                // A nonzero failReason means the skill fell back to an attack after its target had
                // moved to the enemy side, so the attack target is reset onto the party.
                int failReason = 0;
                if (app.btl_effect == KEY_DIR_2)
                {
                    // Only monsters whose column KEY_DIR_5 is nonzero have skills. The list takes
                    // up to five skills, skipping -120 placeholders and types 11 and above, so
                    // later skills shift down when one is skipped.
                    if (app.monster_dat_tbl[btl_act_que_tbl[0] - btl_ply_max][KEY_DIR_5] != 0)
                    {
                        app.have_item_list_max = 0;
                        int skillNum = 5;
                        for (cnt = 0; cnt < skillNum; cnt++)
                        {
                            sub = app.btl_emy_skill[btl_act_que_tbl[0] - btl_ply_max][cnt];
                            if (sub != -120 && skill_data_tbl[sub][2] < 11)
                            {
                                app.have_item_list[app.have_item_list_max++] = (short)sub;
                            }
                        }
                        // A skill announced by action 10 on the previous turn forces list slot 4
                        // now and clears the request.
                        if (app.skill_fore_use_flg[btl_act_que_tbl[0] - btl_ply_max] != 0)
                        {
                            app.skillIdxSta = app.have_item_list[4];
                            app.skill_fore_use_flg[btl_act_que_tbl[0] - btl_ply_max] = 0;
                        }
                        else
                        {
                            // Weighted pick on a 1 to 10 roll: 1 to 2 gives slot 1, 3 to 4 slot 2,
                            // 5 slot 3 and 6 slot 4, each only if the list is long enough,
                            // otherwise slot 0.
                            cnt = NextRandom(app) % 10 + 1;
                            app.skillIdxSta = 0;
                            if (cnt <= 2 && app.have_item_list_max >= 2)
                            {
                                app.skillIdxSta = 1;
                            }
                            else if (cnt <= 4 && app.have_item_list_max >= 3)
                            {
                                app.skillIdxSta = 2;
                            }
                            else if (cnt <= 5 && app.have_item_list_max >= 4)
                            {
                                app.skillIdxSta = 3;
                            }
                            else if (cnt <= 6 && app.have_item_list_max >= 5)
                            {
                                app.skillIdxSta = 4;
                            }
                            app.skillIdxSta = app.have_item_list[app.skillIdxSta];
                            // Actions 3 and up override the pick. 10 takes slot 3 and queues slot
                            // 4 for next turn. 8 and 9 step through btl_mst_skl_tbl_no, with 9
                            // wrapping before slot 4. 3 to 7 take slot action minus 3, so action 5
                            // uses slot 2.
                            if (btl_mon_act_tbl[actNo][actPos + 1] >= 3)
                            {
                                if (btl_mon_act_tbl[actNo][actPos + 1] == 10)
                                {
                                    app.skillIdxSta = app.have_item_list[3];
                                    app.skill_fore_use_flg[btl_act_que_tbl[0] - btl_ply_max] = 1;
                                }
                                else if (btl_mon_act_tbl[actNo][actPos + 1] >= 8)
                                {
                                    app.skillIdxSta = app.have_item_list[app.btl_mst_skl_tbl_no[btl_act_que_tbl[0] - btl_ply_max]];
                                    app.btl_mst_skl_tbl_no[btl_act_que_tbl[0] - btl_ply_max]++;
                                    if (app.btl_mst_skl_tbl_no[btl_act_que_tbl[0] - btl_ply_max] >= skillNum || btl_mon_act_tbl[actNo][actPos + 1] == 9 && app.btl_mst_skl_tbl_no[btl_act_que_tbl[0] - btl_ply_max] >= skillNum - 1)
                                    {
                                        app.btl_mst_skl_tbl_no[btl_act_que_tbl[0] - btl_ply_max] = 0;
                                    }
                                }
                                else
                                {
                                    app.skillIdxSta = app.have_item_list[btl_mon_act_tbl[actNo][actPos + 1] - 3];
                                }
                            }
                        }
                        app.btl_chr_skill[btl_act_que_tbl[0]] = (short)app.skillIdxSta;
                        // With enough SP the target is chosen; without it the monster attacks
                        // instead.
                        if (app.btl_chr_sp_write[btl_act_que_tbl[0]] >= skill_data_tbl[app.skillIdxSta][0])
                        {
                            // Type 9 targets the first living enemy below max HP and fails when
                            // there is none. Type 10 covers self range or column 11 -2, -6
                            // (another living enemy), KEY_DIR_MENU (self), KEY_DIR_SC_UP (self
                            // while btl_mst_max is below 4), and KEY_DIR_7 (the first dead enemy);
                            // otherwise a random enemy.
                            if (skill_data_tbl[app.skillIdxSta][2] == 9 || skill_data_tbl[app.skillIdxSta][2] == 10)
                            {
                                if (skill_data_tbl[app.skillIdxSta][2] == 9)
                                {
                                    for (idx = btl_ply_max; idx < app.btl_chr_max; idx++)
                                    {
                                        if (app.btl_chr_hp[idx] > 0 && app.btl_chr_hp[idx] < app.btl_chr_hp_max[idx])
                                        {
                                            app.Attack_Target = (short)idx;
                                            break;
                                        }
                                    }
                                    if (idx == app.btl_chr_max)
                                    {
                                        failReason = 1;
                                        app.btl_effect = KEY_DIR_7;
                                    }
                                }
                                else if (skill_data_tbl[app.skillIdxSta][3] == 1 || skill_data_tbl[app.skillIdxSta][11] == -2)
                                {
                                    app.Attack_Target = btl_act_que_tbl[0];
                                }
                                else if (skill_data_tbl[app.skillIdxSta][11] == -6)
                                {
                                    idx = app.btl_chr_max;
                                    if (living_chr_get(app, 1) > 0)
                                    {
                                        for (idx = btl_ply_max; idx < app.btl_chr_max; idx++)
                                        {
                                            if (app.btl_chr_hp[idx] > 0 && idx != btl_act_que_tbl[0])
                                            {
                                                app.Attack_Target = (short)idx;
                                                break;
                                            }
                                        }
                                    }
                                    if (idx == app.btl_chr_max)
                                    {
                                        app.btl_effect = KEY_DIR_7;
                                    }
                                }
                                else if (skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_MENU)
                                {
                                    app.Attack_Target = btl_act_que_tbl[0];
                                }
                                else if (skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_SC_UP)
                                {
                                    if (app.btl_mst_max < 4)
                                    {
                                        app.Attack_Target = btl_act_que_tbl[0];
                                    }
                                    else
                                    {
                                        failReason = 2;
                                        app.btl_effect = KEY_DIR_7;
                                    }
                                }
                                else if (skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_7)
                                {
                                    if (app.btl_chr_hp[app.Attack_Target] > 0)
                                    {
                                        for (idx = btl_ply_max; idx < app.btl_chr_max; idx++)
                                        {
                                            if (app.btl_chr_hp[idx] <= 0)
                                            {
                                                app.Attack_Target = (short)idx;
                                                break;
                                            }
                                        }
                                        if (idx == app.btl_chr_max)
                                        {
                                            failReason = 3;
                                            app.btl_effect = KEY_DIR_7;
                                        }
                                    }
                                }
                                else
                                {
                                    idx = NextRandom(app) % app.btl_emy_max;
                                    app.Attack_Target = target_reset(app, idx + btl_ply_max, 1);
                                }
                            }
                            // Effect code 66 wants a party member with status KEY_DIR_2 and moves
                            // to the first one. Codes 0 to 3 fail when the target already has
                            // status bit 1 << code, so code 2 tests bit 4.
                            if (skill_data_tbl[app.skillIdxSta][8] == 66)
                            {
                                if ((app.btl_chr_stat[app.Attack_Target] & KEY_DIR_2) == 0)
                                {
                                    for (idx = 0; idx < btl_ply_max; idx++)
                                    {
                                        if ((app.btl_chr_stat[idx] & KEY_DIR_2) != 0)
                                        {
                                            break;
                                        }
                                    }
                                    if (idx != btl_ply_max)
                                    {
                                        app.Attack_Target = (short)idx;
                                    }
                                    else
                                    {
                                        app.btl_effect = KEY_DIR_7;
                                    }
                                }
                            }
                            else if (skill_data_tbl[app.skillIdxSta][8] >= 0 && skill_data_tbl[app.skillIdxSta][8] <= 3 && (app.btl_chr_stat[app.Attack_Target] & 1 << skill_data_tbl[app.skillIdxSta][8]) != 0)
                            {
                                app.btl_effect = KEY_DIR_7;
                                failReason = 1;
                            }
                            // Commits the skill. KEY_DIR_28 searches the party from the target
                            // onward, wrapping at btl_ply_max, for a member with status KEY_DIR_2.
                            // The target goes into btl_chr_skill_tag, flag 4 is set and the cast
                            // message is logged with a KEY_DIR_MOVE frame wait.
                            if (app.btl_effect != KEY_DIR_7)
                            {
                                if (skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_28)
                                {
                                    sub = app.Attack_Target;
                                    for (idx = 0; idx < btl_ply_max; idx++)
                                    {
                                        if ((app.btl_chr_stat[sub] & KEY_DIR_2) != 0)
                                        {
                                            app.Attack_Target = (short)sub;
                                            break;
                                        }
                                        sub++;
                                        if (sub == app.Attack_Target)
                                        {
                                            break;
                                        }
                                        if (sub == btl_ply_max)
                                        {
                                            sub = 0;
                                        }
                                    }
                                }
                                app.btl_chr_skill_tag[btl_act_que_tbl[0]] = (sbyte)app.Attack_Target;
                                app.btl_effect = KEY_DIR_11;
                                app.btl_moji_flg |= 2048;
                                app.btlaniTime = KEY_DIR_MOVE;
                                app.moji_time = 11;
                                app.btl_chr_flg[btl_act_que_tbl[0]] |= 4;
                                app.have_item_list_max = 0;
                                btl_target_reset(app);
                                skl_target_set(app, app.Attack_Target);
                                if (japan)
                                {
                                    btl_msg_log_set(app, string.Empty, "発動準備開始･･", 10);
                                }
                                else
                                {
                                    btl_msg_log_set(app, string.Empty, "Preparing to cast...", 10);
                                }
                            }
                        }
                        else
                        {
                            app.btl_effect = KEY_DIR_7;
                        }
                    }
                    else
                    {
                        app.btl_effect = KEY_DIR_7;
                    }
                }
                else if (app.btl_effect == KEY_DIR_8)
                {
                    app.btlaniTime = 5;
                    app.Attack_Target = 0;
                    app.btlemyTime = 0;
                    if (japan)
                    {
                        btl_msg_log_set(app, emy_name_get(app, btl_act_que_tbl[0]), "は逃げ出した", 10);
                    }
                    else
                    {
                        btl_msg_log_set(app, emy_name_get(app, btl_act_que_tbl[0]), " fled!", 10);
                    }
                    return;
                }
                // Normal attack path: reset skillIdxSta and flag 4, apply konran_skl_tag_chk under
                // status 8192 or rule value 10, lock the target and run atk_hit_chk. The hit
                // result is stored per target, and the hit effect plays only on a hit when
                // animations run.
                if (app.btl_effect == KEY_DIR_7)
                {
                    app.skillIdxSta = 0;
                    app.btl_pha = 4;
                    app.btl_chr_flg[btl_act_que_tbl[0]] &= -5;
                    if (app.Attack_Target >= btl_ply_max && failReason != 0)
                    {
                        app.Attack_Target = target_reset(app, 0, 1);
                    }
                    if ((app.btl_chr_stat[btl_act_que_tbl[0]] & 8192) != 0 || app.scr_flg[87] != 0 && app.scr_hensu[KEY_DIR_6] + 3 * app.scr_hensu[KEY_DIR_5] == 10)
                    {
                        app.Attack_Target = (short)konran_skl_tag_chk(app, btl_act_que_tbl[0], app.Attack_Target, 0);
                    }
                    app.btlaniTime = 3;
                    if (app.btl_auto_flg)
                    {
                        app.btlaniTime = 0;
                    }
                    app.btl_com_dat = 1;
                    app.Attack_Target = btl_target_set(app, app.Attack_Target);
                    atk_hit_chk(app, btl_act_que_tbl[0], app.Attack_Target, 0);
                    app.nor_atk_hit_flg[app.Attack_Target] = app.attack_hit_flg;
                    if (app.attack_hit_flg && !app.btl_auto_flg && app.sys_save[9] == 1)
                    {
                        app.battle_efe_idx = (short)effect_request(8, 0, 0, app.Attack_Target + 1, 1);
                    }
                }
            }
            return;

        // Ally target selection for items, skills and attacks. Number keys jump to a party slot,
        // enemy area keys switch to phase 7, cancel pops ret_btl_pha, confirm commits, and up/down
        // cycles. While btl_moji_flg bit 8192 shows a refusal message, any key only dismisses it.
        case 6:
            app.cptDrw |= 16384;
            app.btl_auto_chg_flg = autoChanged;
            if ((app.btl_moji_flg & 8192) == 0)
            {
                keyMode = 0;
                // Direct keys are ignored while joyCnt bits 1225 are held or cancel is pressed.
                if ((app.joyCnt & 1225L) == 0L && (app.joyTrg & _KEY_DIR_SOFT1) == 0L)
                {
                    if ((app.joyTrg & 251658240L) != 0L)
                    {
                        keyMode = 1;
                        prevSel = app.selUse;
                        app.selUse = get_sc_key_idx(app.joyTrg & 251658240L) - 1;
                        // tag_sel_chk returning nonzero sets keyMode 2, which the confirm test
                        // accepts, and keeps the previous slot.
                        if (tag_sel_chk(app, app.selUse) != 0)
                        {
                            keyMode = 2;
                            app.selUse = prevSel;
                        }
                        else
                        {
                            cnt = 0;
                            // Checks the chosen slot. Self-range skills force the user. Item kinds
                            // KEY_DIR_9 or KEY_DIR_10, or skills with effect code KEY_DIR_7, need
                            // a slot at 0 HP. Others need a living slot, and front-row ranges 3, 4
                            // and 5 need btl_chr_pos 0. Flag 524288 rules a slot out either way,
                            // and invalid keys restore the previous slot.
                            if (skill_data_tbl[app.skillIdxSta][3] == 1 || skill_data_tbl[app.skillIdxSta][11] == -2)
                            {
                                app.selUse = btl_act_que_tbl[0];
                                cnt = 1;
                            }
                            else
                            {
                                if (app.btl_com_dat == 3 && (item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_9 || item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_10) || app.btl_com_dat == 2 && skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_7)
                                {
                                    if (app.btl_chr_hp[app.selUse] <= 0 && (app.btl_chr_flg[app.selUse] & 524288) == 0)
                                    {
                                        cnt = 1;
                                    }
                                }
                                else if ((app.btl_chr_flg[app.selUse] & 524288) == 0 && app.btl_chr_hp[app.selUse] > 0)
                                {
                                    if (app.btl_com_dat == 2 || app.btl_com_dat == 9 || app.btl_com_dat == 3)
                                    {
                                        if (skill_data_tbl[app.skillIdxSta][3] != 3 && skill_data_tbl[app.skillIdxSta][3] != 5 && skill_data_tbl[app.skillIdxSta][3] != 4 || btl_chr_pos[app.selUse] == 0)
                                        {
                                            cnt = 1;
                                        }
                                    }
                                    else
                                    {
                                        cnt = 1;
                                    }
                                }
                                if (cnt == 0)
                                {
                                    app.selUse = prevSel;
                                }
                                else if (prevSel != app.selUse)
                                {
                                    snd_req_sub(app, KEY_DIR_3, 1);
                                }
                            }
                        }
                    }
                    else if ((app.joyTrg & 16911433728L) != 0L && tag_emy_chr_chg_chk(app) != 0)
                    {
                        app.btl_pha = 7;
                        app.tag_set_flg = false;
                        app.area_check = 0;
                        app.selUse = 0;
                        fast_tag_set(app, 1);
                        prevSel = app.area_check;
                        idx = app.selUse;
                        keyMode = 1;
                        sub = 0;
                        cnt = 0;
                        sbyte area = (sbyte)(6 + get_sc_key_idx(app.joyTrg & 16911433728L) - 5);
                        while (area != app.btl_chr_area[sub + btl_ply_max])
                        {
                            sub++;
                            if (sub >= app.btl_emy_max)
                            {
                                sub = 0;
                            }
                            cnt++;
                            if (cnt >= 100)
                            {
                                break;
                            }
                        }
                        app.selUse = sub;
                        app.area_check = (sbyte)(area - 6);
                        cnt = 0;
                        if (app.btl_com_dat == 2 || app.btl_com_dat == 9 || app.btl_com_dat == 3)
                        {
                            if (skill_data_tbl[app.skillIdxSta][3] != 3 && skill_data_tbl[app.skillIdxSta][3] != 5 && skill_data_tbl[app.skillIdxSta][3] != 4 || btl_chr_pos[app.selUse + btl_ply_max] == 0)
                            {
                                cnt = 1;
                            }
                        }
                        else if (btl_atk_chk(app, app.selUse + btl_ply_max) != 0)
                        {
                            cnt = 1;
                        }
                        if (cnt == 0)
                        {
                            app.selUse = idx;
                            app.area_check = (sbyte)prevSel;
                        }
                        snd_req_sub(app, KEY_DIR_3, 1);
                        fast_tag_set_sub(app, 1, 1);
                        app.joy_wait = 2L;
                    }
                }
                // Cancel pops the return stack, and reaching its bottom reopens the command menu.
                // The pending skill, committed flags and semi-auto are cleared.
                if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L)
                {
                    snd_req_sub(app, KEY_DIR_4, 1);
                    app.ret_btl_pha_idx--;
                    app.btl_pha = app.ret_btl_pha[app.ret_btl_pha_idx];
                    app.skillIdxSta = 0;
                    app.sftKeyChg2 = 6;
                    if (app.ret_btl_pha_idx == 0)
                    {
                        app.sftKeyChg = 2;
                        sel_ctrl_sub_init(app, 2, app.selBtl, 6, 3, 1);
                    }
                    app.moji_time = 0;
                    app.btl_chr_flg[btl_act_que_tbl[0]] &= -268435461;
                    app.btl_tag_set_tbl[0] = -1;
                    app.semi_auto_flg = false;
                    drag_button_init(0, 1, 272, 79, app.have_item_list_max, 3, 2, null);
                }
                else if (((app.joyTrg & _KEY_DIR_SELECT) != 0L || keyMode == 2 || app.semi_auto_flg && (app.joyTrg & _KEY_DIR_23) != 0L) && app.tag_set_flg || app.skillIdxSta < 94 && (skill_data_tbl[app.skillIdxSta][11] == -2 || skill_data_tbl[app.skillIdxSta][3] == 1))
                {
                    autoChanged = false;
                    app.btl_auto_chg_flg = false;
                    app.semi_auto_flg = false;
                    if (skill_data_tbl[app.skillIdxSta][11] != -2 && skill_data_tbl[app.skillIdxSta][3] != 1)
                    {
                        snd_req_sub(app, KEY_DIR_4, 1);
                    }
                    // Effect codes 84, KEY_DIR_26, and KEY_DIR_29 with column 11 -1, cannot target
                    // the user. A 10-frame message under bit 8192 blocks input until dismissed.
                    if (app.selUse == btl_act_que_tbl[0] && app.skillIdxSta < 94
                        && (skill_data_tbl[app.skillIdxSta][8] == 84 || skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_26 || skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_29 && skill_data_tbl[app.skillIdxSta][11] == -1))
                    {
                        app.moji_time = app.btlaniTime = 10;
                        app.btl_moji_flg |= 8192;
                        btl_msg_log_clear(app);
                        app.joyTrg = 0L;
                        if (japan)
                        {
                            btl_msg_log_set(app, string.Empty, "自分に使用することは出来ない", 10);
                        }
                        else
                        {
                            btl_msg_log_set(app, string.Empty, "Cannot use on self!", 10);
                        }
                    }
                    else if (app.selBtl == 5)
                    {
                        btl_attack_dat_set(app);
                        app.Attack_Target = (short)app.selUse;
                        app.Attack_Target = (short)nor_atk_tag_set(app, btl_act_que_tbl[0], app.Attack_Target);
                        semi_auto_dat_set(app, btl_act_que_tbl[0], app.selBtl, 0);
                        app.nakama_kougeki_flg = true;
                        app.sftKeyChg = 0;
                    }
                    else if (app.selBtl == 0)
                    {
                        snd_req_sub(app, KEY_DIR_4, 1);
                        app.btl_chr_skill_tag[btl_act_que_tbl[0]] = (sbyte)app.selUse;
                        app.btl_pha = 5;
                        app.sftKeyChg2 = 6;
                        app.sftKeyChg = 0;
                    }
                    else
                    {
                        idx = 0;
                        if (app.skillIdxSta >= 0 && app.skillIdxSta < 94
                            && (skill_data_tbl[app.skillIdxSta][3] == KEY_DIR_MOVE || skill_data_tbl[app.skillIdxSta][3] == 14 || skill_data_tbl[app.skillIdxSta][3] == 9 || skill_data_tbl[app.skillIdxSta][3] == 5 || skill_data_tbl[app.skillIdxSta][2] == 1 && skill_data_tbl[app.skillIdxSta][3] == 11)
                            && living_chr_get(app, 0) <= 1)
                        {
                            app.moji_time = app.btlaniTime = 10;
                            app.btl_moji_flg |= 8192;
                            btl_msg_log_clear(app);
                            app.joyTrg = 0L;
                            if (japan)
                            {
                                btl_msg_log_set(app, string.Empty, "自分のみをターゲットに出来ません", 10);
                            }
                            else
                            {
                                btl_msg_log_set(app, string.Empty, "Cannot target self only!", 10);
                            }
                            idx = 1;
                        }
                        if (idx == 0)
                        {
                            app.btl_damage_point = 0;
                            app.sftKeyChg = 0;
                            // Items are applied now through btl_item_use_dat_set, with mode 0 for
                            // kind KEY_DIR_11 and 1 otherwise. Skills only store their target and
                            // end the turn through phase 5, so they fire on the next turn.
                            if (app.selBtl == 2)
                            {
                                app.Attack_Target = (short)app.selUse;
                                if ((app.btl_chr_stat[btl_act_que_tbl[0]] & 8192) != 0 || app.scr_flg[87] != 0 && app.scr_hensu[KEY_DIR_6] + 3 * app.scr_hensu[KEY_DIR_5] == 10)
                                {
                                    app.Attack_Target = (short)konran_skl_tag_chk(app, btl_act_que_tbl[0], app.Attack_Target, 0);
                                    btl_target_reset(app);
                                    btl_target_set(app, app.Attack_Target);
                                }
                                snd_req_sub(app, KEY_DIR_6, 1);
                                if (item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_11)
                                {
                                    btl_item_use_dat_set(app, app.itemIdx, 0, app.Attack_Target);
                                }
                                else
                                {
                                    btl_item_use_dat_set(app, app.itemIdx, 1, app.Attack_Target);
                                }
                                semi_auto_dat_set(app, btl_act_que_tbl[0], app.selBtl, app.have_item_list[app.itemIdx]);
                            }
                            else if (app.selBtl == 3)
                            {
                                app.btl_chr_skill_tag[btl_act_que_tbl[0]] = (sbyte)app.selUse;
                                app.btl_pha = 5;
                                app.sftKeyChg2 = 6;
                                semi_auto_dat_set(app, btl_act_que_tbl[0], app.selBtl, app.skillIdxSta);
                                if (app.skillIdxSta < 94 && skill_data_tbl[app.skillIdxSta][8] == 146)
                                {
                                    app.btl_chr_flg2[btl_act_que_tbl[0]] |= SYS_KEY_BUTTON_OFF;
                                }
                                // The eishou effect handle is kept per member so it can be removed
                                // when the skill fires or fizzles. If it also became
                                // battle_efe_idx, that index is cleared so the post-action wait
                                // does not track it.
                                app.eishou_efe_buf_keep[btl_act_que_tbl[0]] = (sbyte)effect_request(5, 0, 0, btl_act_que_tbl[0] + 1, 0);
                                if (app.battle_efe_idx == app.eishou_efe_buf_keep[btl_act_que_tbl[0]])
                                {
                                    app.battle_efe_idx = -1;
                                }
                            }
                            app.nakama_kougeki_flg = true;
                            if (CheckChrWeapon(app, btl_act_que_tbl[0], 92) != 0)
                            {
                                app.nor_atk_hit_chk = 0;
                            }
                        }
                    }
                    // Snapshot of SP at the moment of choosing.
                    app.btl_keep_sp = app.btl_chr_sp_write[btl_act_que_tbl[0]];
                }
                else if ((app.joyCnt & 9L) != 0L && keyMode == 0)
                {
                    idx = 1;
                    prevSel = app.selUse;
                    if ((app.joyCnt & 1L) != 0L)
                    {
                        idx = -1;
                    }
                    if (skill_data_tbl[app.skillIdxSta][3] == 8 || skill_data_tbl[app.skillIdxSta][3] == 9)
                    {
                        app.selUse = emy_pos_sel_get(app, 2, idx);
                        app.selUse -= idx;
                    }
                    sub = app.selUse;
                    cnt = 0;
                    while (true)
                    {
                        if (app.skillIdxSta < 94 && (skill_data_tbl[app.skillIdxSta][3] == 1 || skill_data_tbl[app.skillIdxSta][11] == -2))
                        {
                            app.selUse = btl_act_que_tbl[0];
                            break;
                        }
                        if (skill_data_tbl[app.skillIdxSta][11] == -7)
                        {
                            app.selUse = btl_narabi_idx_get(app, 0);
                            break;
                        }
                        app.selUse += idx;
                        if (app.selUse < 0)
                        {
                            app.selUse += btl_ply_max;
                        }
                        else if (app.selUse >= btl_ply_max)
                        {
                            app.selUse = 0;
                        }
                        if (app.btl_com_dat == 3 && item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_9 || app.btl_com_dat == 2 && app.skillIdxSta < 94 && skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_7)
                        {
                            if (app.btl_chr_hp[app.selUse] <= 0 && (app.btl_chr_flg[app.selUse] & 524288) == 0)
                            {
                                break;
                            }
                            if (sub == app.selUse)
                            {
                                app.selUse += idx;
                                if (app.selUse < 0)
                                {
                                    app.selUse += btl_ply_max;
                                }
                                else if (app.selUse >= btl_ply_max)
                                {
                                    app.selUse = 0;
                                }
                                if ((app.btl_chr_flg[app.selUse] & 524288) == 0)
                                {
                                    break;
                                }
                                sub = app.selUse;
                            }
                        }
                        else if ((app.btl_chr_flg[app.selUse] & 524288) == 0 && app.btl_chr_hp[app.selUse] > 0)
                        {
                            if (app.btl_com_dat == 2 || app.btl_com_dat == 9 || app.btl_com_dat == 3)
                            {
                                if ((skill_data_tbl[app.skillIdxSta][3] != 3 && skill_data_tbl[app.skillIdxSta][3] != 5 && skill_data_tbl[app.skillIdxSta][3] != 4 || btl_chr_pos[app.selUse] == 0) && (skill_data_tbl[app.skillIdxSta][11] != -6 || app.selUse != btl_act_que_tbl[0]))
                                {
                                    break;
                                }
                            }
                            else
                            {
                                break;
                            }
                        }
                        if (cnt > 100)
                        {
                            app.selUse = prevSel;
                            break;
                        }
                        cnt++;
                    }
                    // The cursor sound plays only when the slot changed, and not for range 11 and
                    // above while choosing a skill.
                    if (prevSel != app.selUse && (app.btl_com_dat != 2 && app.btl_com_dat != 9 || skill_data_tbl[app.skillIdxSta][3] < 11))
                    {
                        snd_req_sub(app, KEY_DIR_3, 1);
                    }
                }
                else if ((app.joyTrg & 128L) != 0L && keyMode == 0 && tag_emy_chr_chg_chk(app) != 0)
                {
                    app.btl_pha = 7;
                    app.tag_set_flg = false;
                    app.area_check = 0;
                    app.selUse = 0;
                    fast_tag_set(app, 1);
                    snd_req_sub(app, KEY_DIR_3, 1);
                }
            }
            else if (app.joyTrg != 0L)
            {
                app.btlaniTime = 0;
                app.joyTrg = 0L;
                app.moji_time = 1;
                btl_msg_log_clear(app);
                app.not_flip_cnt = 1;
            }
            return;

        // Enemy target selection, mirroring phase 6 with enemies addressed by area. area_check is
        // btl_chr_area minus 6, and selUse holds the enemy slot.
        case 7:
            app.cptDrw |= 16384;
            app.btl_auto_chg_flg = autoChanged;
            keyMode = 0;
            if ((app.joyCnt & 1225L) == 0L && (app.joyTrg & _KEY_DIR_SOFT1) == 0L)
            {
                // Party number keys switch back to ally targeting, checking the chosen slot as
                // phase 6 does.
                if ((app.joyTrg & 251658240L) != 0L)
                {
                    keyMode = 1;
                    sub = get_sc_key_idx(app.joyTrg & 251658240L) - 1;
                    if (tag_emy_chr_chg_chk(app) != 0)
                    {
                        app.btl_pha = 6;
                        app.tag_set_flg = false;
                        app.area_check = 0;
                        app.selUse = 0;
                        Debug.Log("app.area_check:" + app.area_check);
                        fast_tag_set(app, 0);
                        Debug.Log("app.area_check2:" + app.area_check);
                        snd_req_sub(app, KEY_DIR_3, 1);
                        prevSel = app.area_check;
                        Debug.Log("app.selUse:" + app.selUse);
                        app.selUse = sub;
                        Debug.Log("app.selUse2:" + app.selUse);
                        cnt = 0;
                        if (skill_data_tbl[app.skillIdxSta][3] == 1 || skill_data_tbl[app.skillIdxSta][11] == -2)
                        {
                            app.selUse = btl_act_que_tbl[0];
                            cnt = 1;
                        }
                        else if (app.btl_com_dat == 3 && (item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_9 || item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_10) || app.btl_com_dat == 2 && skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_7)
                        {
                            if (app.btl_chr_hp[app.selUse] <= 0 && (app.btl_chr_flg[app.selUse] & 524288) == 0)
                            {
                                cnt = 1;
                            }
                        }
                        else if ((app.btl_chr_flg[app.selUse] & 524288) == 0 && app.btl_chr_hp[app.selUse] > 0)
                        {
                            if (app.btl_com_dat == 2 || app.btl_com_dat == 9 || app.btl_com_dat == 3)
                            {
                                if (skill_data_tbl[app.skillIdxSta][3] != 3 && skill_data_tbl[app.skillIdxSta][3] != 5 && skill_data_tbl[app.skillIdxSta][3] != 4 || btl_chr_pos[app.selUse] == 0)
                                {
                                    cnt = 1;
                                }
                            }
                            else
                            {
                                cnt = 1;
                            }
                        }
                        Debug.Log("app.selUse3:" + app.selUse);
                        if (cnt == 0)
                        {
                            app.selUse = prevSel;
                        }
                        Debug.Log("app.selUse4:" + app.selUse);
                        fast_tag_set_sub(app, 0, 1);
                        Debug.Log("app.selUse10:" + app.selUse);
                        app.joy_wait = 2L;
                    }
                }
                else if ((app.joyTrg & 16911433728L) != 0L)
                {
                    prevSel = app.area_check;
                    idx = app.selUse;
                    keyMode = 1;
                    sub = 0;
                    cnt = 0;
                    sbyte area = (sbyte)(6 + get_sc_key_idx(app.joyTrg & 16911433728L) - 5);
                    while (area != app.btl_chr_area[sub + btl_ply_max])
                    {
                        sub++;
                        if (sub >= app.btl_emy_max)
                        {
                            sub = 0;
                        }
                        cnt++;
                        if (cnt >= 100)
                        {
                            break;
                        }
                    }
                    int keepSel = app.selUse;
                    int keepArea = app.area_check;
                    app.selUse = sub;
                    app.area_check = (sbyte)(area - 6);
                    if (tag_sel_chk(app, app.selUse + btl_ply_max) != 0)
                    {
                        keyMode = 2;
                        app.selUse = keepSel;
                        app.area_check = (sbyte)keepArea;
                    }
                    else
                    {
                        cnt = 0;
                        if (app.btl_com_dat == 2 || app.btl_com_dat == 9 || app.btl_com_dat == 3)
                        {
                            if (skill_data_tbl[app.skillIdxSta][3] != 3 && skill_data_tbl[app.skillIdxSta][3] != 5 && skill_data_tbl[app.skillIdxSta][3] != 4 || btl_chr_pos[app.selUse + btl_ply_max] == 0)
                            {
                                cnt = 1;
                            }
                        }
                        else if (btl_atk_chk(app, app.selUse + btl_ply_max) != 0)
                        {
                            cnt = 1;
                        }
                        if (cnt == 0)
                        {
                            app.selUse = idx;
                            app.area_check = (sbyte)prevSel;
                        }
                        if (prevSel != app.area_check && (app.btl_com_dat != 2 && app.btl_com_dat != 9 || skill_data_tbl[app.skillIdxSta][3] < 11))
                        {
                            snd_req_sub(app, KEY_DIR_3, 1);
                        }
                    }
                    app.joy_wait = 2L;
                }
            }
            // Cancel pops the return stack. When the menu came from a flag2 1073741824 actor, the
            // cursor is rebuilt as a single entry with command 5. Flags 2 and 4 and flag2 8 are
            // cleared.
            if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L)
            {
                snd_req_sub(app, KEY_DIR_4, 1);
                app.ret_btl_pha_idx--;
                app.btl_pha = app.ret_btl_pha[app.ret_btl_pha_idx];
                app.sftKeyChg2 = 6;
                if (app.ret_btl_pha_idx == 0)
                {
                    app.sftKeyChg = 2;
                    if ((app.btl_chr_flg2[btl_act_que_tbl[0]] & 1073741824) == 0)
                    {
                        sel_ctrl_sub_init(app, 2, app.selBtl, 6, 3, 1);
                    }
                    else
                    {
                        sel_ctrl_init(app, 0, 0, 1);
                        app.selBtlBk = 5;
                    }
                }
                app.skillIdxSta = 0;
                app.btl_chr_flg[btl_act_que_tbl[0]] &= -7;
                app.btl_chr_flg2[btl_act_que_tbl[0]] &= -9;
                app.btl_tag_set_tbl[0] = -1;
                app.semi_auto_flg = false;
                drag_button_init(0, 1, 272, 79, app.have_item_list_max, 3, 2, null);
            }
            else if (((app.joyTrg & _KEY_DIR_SELECT) != 0L || keyMode == 2 || app.semi_auto_flg && (app.joyTrg & _KEY_DIR_23) != 0L) && app.tag_set_flg || CheckChrWeapon(app, btl_act_que_tbl[0], 89) != 0 && app.btl_com_dat == 1)
            {
                autoChanged = false;
                app.btl_auto_chg_flg = false;
                app.semi_auto_flg = false;
                app.sftKeyChg = 0;
                app.btl_pha = 5;
                if (app.selBtl == 5)
                {
                    btl_attack_dat_set(app);
                    app.Attack_Target = (short)(app.selUse + btl_ply_max);
                    if (CheckChrWeapon(app, btl_act_que_tbl[0], 89) != 0)
                    {
                        do
                        {
                            app.Attack_Target = (short)(NextRandom(app) % app.btl_chr_max);
                        }
                        while (app.btl_chr_hp[app.Attack_Target] <= 0 || btl_atk_chk(app, app.Attack_Target) == 0);
                    }
                    else
                    {
                        snd_req_sub(app, KEY_DIR_4, 1);
                    }
                    app.Attack_Target = (short)nor_atk_tag_set(app, btl_act_que_tbl[0], app.Attack_Target);
                    semi_auto_dat_set(app, btl_act_que_tbl[0], app.selBtl, 0);
                }
                else if (app.selBtl == 3)
                {
                    snd_req_sub(app, KEY_DIR_4, 1);
                    app.btl_chr_skill_tag[btl_act_que_tbl[0]] = (sbyte)(app.selUse + btl_ply_max);
                    app.sftKeyChg2 = 6;
                    semi_auto_dat_set(app, btl_act_que_tbl[0], app.selBtl, app.skillIdxSta);
                    if (app.skillIdxSta < 94 && skill_data_tbl[app.skillIdxSta][8] == 146)
                    {
                        app.btl_chr_flg2[btl_act_que_tbl[0]] |= SYS_KEY_BUTTON_OFF;
                    }
                    app.eishou_efe_buf_keep[btl_act_que_tbl[0]] = (sbyte)effect_request(5, 0, 0, btl_act_que_tbl[0] + 1, 0);
                    if (app.battle_efe_idx == app.eishou_efe_buf_keep[btl_act_que_tbl[0]])
                    {
                        app.battle_efe_idx = -1;
                    }
                }
                else if (app.selBtl == 0)
                {
                    snd_req_sub(app, KEY_DIR_4, 1);
                    app.btl_chr_skill_tag[btl_act_que_tbl[0]] = (sbyte)(app.selUse + btl_ply_max);
                }
                else if (app.selBtl == 2)
                {
                    snd_req_sub(app, KEY_DIR_4, 1);
                    app.Attack_Target = (short)app.selUse;
                    snd_req_sub(app, KEY_DIR_6, 1);
                    if (item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_11)
                    {
                        btl_item_use_dat_set(app, app.itemIdx, 0, app.Attack_Target + btl_ply_max);
                    }
                    else
                    {
                        btl_item_use_dat_set(app, app.itemIdx, 1, app.Attack_Target + btl_ply_max);
                    }
                    semi_auto_dat_set(app, btl_act_que_tbl[0], app.selBtl, app.have_item_list[app.itemIdx]);
                }
                if (app.selBtl != 5 && CheckChrWeapon(app, btl_act_que_tbl[0], 92) != 0)
                {
                    app.nor_atk_hit_chk = 0;
                }
                app.btl_keep_sp = app.btl_chr_sp_write[btl_act_que_tbl[0]];
            }
            else if ((app.joyCnt & 9L) != 0L && keyMode == 0)
            {
                idx = 1;
                if ((app.joyCnt & 1L) != 0L)
                {
                    idx = -1;
                }
                if (skill_data_tbl[app.skillIdxSta][3] == 8 || skill_data_tbl[app.skillIdxSta][3] == 9)
                {
                    app.area_check = (sbyte)emy_pos_sel_get(app, 1, idx);
                    idx = 1;
                }
                else if (skill_data_tbl[app.skillIdxSta][3] == 6)
                {
                    app.area_check = (sbyte)emy_pos_sel_get(app, 0, idx);
                    idx *= -1;
                }
                tmp = app.selUse;
                prevSel = app.area_check;
                cnt = 0;
                loop = 0;
                while (true)
                {
                    app.selUse = 0;
                    app.area_check += (sbyte)idx;
                    if (app.area_check < 0)
                    {
                        app.area_check = (sbyte)KEY_DIR_0;
                    }
                    else if (app.area_check > KEY_DIR_0)
                    {
                        app.area_check = 0;
                    }
                    while (app.area_check + 6 != app.btl_chr_area[app.selUse + btl_ply_max])
                    {
                        app.selUse++;
                        if (app.selUse >= app.btl_emy_max)
                        {
                            app.selUse = 0;
                            app.area_check += (sbyte)idx;
                            if (app.area_check < 0)
                            {
                                app.area_check = (sbyte)KEY_DIR_0;
                            }
                            else if (app.area_check > KEY_DIR_0)
                            {
                                app.area_check = 0;
                            }
                        }
                        if (cnt >= 100)
                        {
                            app.selUse = tmp;
                            break;
                        }
                        cnt++;
                    }
                    // A living enemy is accepted when it is size 4, in the back row for ranges
                    // other than 3, 4 and 5, or in the front row for any range but 10; attacks use
                    // btl_atk_chk. Both loops give up after about 100 steps.
                    if (app.btl_chr_hp[app.selUse + btl_ply_max] > 0)
                    {
                        if (app.btl_com_dat == 2 || app.btl_com_dat == 9 || app.btl_com_dat == 3)
                        {
                            if (app.btl_chr_size[app.selUse + btl_ply_max] == 4 || (skill_data_tbl[app.skillIdxSta][3] != 3 && skill_data_tbl[app.skillIdxSta][3] != 5 && skill_data_tbl[app.skillIdxSta][3] != 4 && btl_chr_pos[app.selUse + btl_ply_max] == 1 || skill_data_tbl[app.skillIdxSta][3] != 10 && btl_chr_pos[app.selUse + btl_ply_max] == 0))
                            {
                                break;
                            }
                        }
                        else if (btl_atk_chk(app, app.selUse + btl_ply_max) != 0)
                        {
                            break;
                        }
                    }
                    if (loop > 100)
                    {
                        break;
                    }
                    loop++;
                }
                if (prevSel != app.area_check && (app.btl_com_dat != 2 && app.btl_com_dat != 9 || skill_data_tbl[app.skillIdxSta][3] < 11))
                {
                    snd_req_sub(app, KEY_DIR_3, 1);
                }
            }
            else if ((app.joyTrg & 64L) != 0L && keyMode == 0 && tag_emy_chr_chg_chk(app) != 0)
            {
                app.btl_pha = 6;
                app.tag_set_flg = false;
                app.area_check = 0;
                app.selUse = 0;
                fast_tag_set(app, 0);
                snd_req_sub(app, KEY_DIR_3, 1);
            }
            return;

        // Item list (phase 8) and skill list (phase 9). item_list_ctrl moves the cursor.
        // win_ret_ani_flg, set by cancel, closes the window on the next frame and pops the return
        // stack.
        case 8:
        case 9:
            app.cptDrw |= 4;
            app.btl_auto_chg_flg = autoChanged;
            if (app.bcombo_ply_flg)
            {
                app.sftKeyChg = 3;
                app.sftKeyChg2 = 0;
            }
            if (app.win_ret_ani_flg)
            {
                app.ret_btl_pha_idx--;
                app.btl_pha = app.ret_btl_pha[app.ret_btl_pha_idx];
                if (app.ret_btl_pha_idx == 0)
                {
                    app.sftKeyChg = 2;
                    app.sftKeyChg2 = 6;
                    sel_ctrl_sub_init(app, 2, app.selBtlBk, 6, 3, 1);
                }
                app.skillIdxSta = 0;
                app.btl_chr_flg[btl_act_que_tbl[0]] &= -268435461;
                app.item_show_mode = 0;
                app.cptDrw &= -5;
                app.win_ret_ani_flg = false;
            }
            app.itemIdx = item_list_ctrl(app, app.itemIdx, app.itemIdxSta, 0, 6);
            if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L)
            {
                snd_req_sub(app, KEY_DIR_4, 1);
                if (!app.bcombo_ply_flg)
                {
                    app.win_ret_ani_flg = true;
                }
                else
                {
                    btl_attack_dat_set(app);
                    btl_target_reset(app);
                    app.Attack_Target = app.btl_chr_skill_tag[btl_act_que_tbl[0]];
                    app.area_check = (sbyte)(app.btl_chr_area[app.Attack_Target] - 4);
                    app.Attack_Target = (short)nor_atk_tag_set(app, btl_act_que_tbl[0], app.Attack_Target);
                    app.sftKeyChg = 0;
                    app.sftKeyChg2 = 6;
                    app.ply_stat_draw_flg = 1;
                }
            }
            else if ((app.joyTrg & _KEY_DIR_SELECT) != 0L && app.win_ani_wait == 0)
            {
                app.ply_stat_draw_flg = 1;
                autoChanged = false;
                app.btl_auto_chg_flg = false;
                if (app.have_item_list_max > 0)
                {
                    if (app.btl_pha == 8)
                    {
                        if ((item_dat_tbl[app.have_item_list[app.itemIdx]][0] & 128) != 0)
                        {
                            sub = app.btl_pha;
                            app.btl_pha = 6;
                            app.btl_com_dat = 3;
                            app.tag_set_flg = false;
                            app.not_flip_cnt = 1;
                            if (item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_11)
                            {
                                app.area_check = 0;
                                app.btl_pha = 7;
                                app.skillIdxSta = item_effect_no_tbl[app.have_item_list[app.itemIdx]][3];
                                fast_tag_set(app, 1);
                            }
                            else
                            {
                                fast_tag_set(app, 0);
                            }
                            snd_req_sub(app, KEY_DIR_4, 1);
                            app.ret_btl_pha[app.ret_btl_pha_idx++] = sub;
                        }
                    }
                    else if (app.btl_pha == 9)
                    {
                        app.selUse = 0;
                        app.btl_com_dat = 2;
                        app.skillIdxSta = app.have_item_list[app.itemIdx];
                        app.ret_btl_pha[app.ret_btl_pha_idx++] = app.btl_pha;
                        chrNo = app.scr_hensu[269 + btl_act_que_tbl[0]];
                        if (skill_use_chk(app, chrNo, app.skillIdxSta, app.btl_chr_sp_write[btl_act_que_tbl[0]], 1) == 0)
                        {
                            snd_req_sub(app, KEY_DIR_4, 1);
                            app.btl_chr_flg[btl_act_que_tbl[0]] |= 4;
                            app.btl_chr_skill[btl_act_que_tbl[0]] = (short)app.skillIdxSta;
                            app.not_flip_cnt = 1;
                            app.auto_kinshi_flg = false;
                            app.tag_set_flg = false;
                            if (skill_data_tbl[app.skillIdxSta][2] == 9 || skill_data_tbl[app.skillIdxSta][2] == 10)
                            {
                                app.btl_pha = 6;
                                fast_tag_set(app, 0);
                            }
                            else
                            {
                                app.btl_pha = 7;
                                app.area_check = 0;
                                fast_tag_set(app, 1);
                            }
                        }
                        else
                        {
                            app.ret_btl_pha_idx--;
                            app.btl_pha = app.ret_btl_pha[app.ret_btl_pha_idx];
                        }
                    }
                }
            }
            else if (app.win_ani_wait == 0 && drag_button_stat_chk(0) == 0)
            {
                item_csr_ctrl(app, 3, app.have_item_list_max, 2);
                drag_button_idx_chk(0, app.itemIdxSta);
                sbar_key_chk(app);
            }
            return;

        // Escape attempt. The first pass, while actor flag KEY_DIR_11 is clear, rolls and logs the
        // result; once the actor carries KEY_DIR_11, btlaniTime counts down and the phase moves
        // on.
        case 12:
            if ((app.btl_chr_flg[btl_act_que_tbl[0]] & KEY_DIR_11) == 0)
            {
                sub = 0;
                for (idx = btl_ply_max; idx < app.btl_chr_max; idx++)
                {
                    // Effective agility is btl_chr_agl plus btl_chr_agl2 plus btl_chr_agl times
                    // the summed percentage modifiers / 100, halved under statuses 11264. Agility
                    // 60 with +50 percent gives 90.
                    tmp = app.btl_chr_agl[idx] + app.btl_chr_agl2[idx] + app.btl_chr_agl[idx] * (app.btl_chr_add_agl[idx] + app.btl_chr_add_agl2[idx]) / 100;
                    if ((app.btl_chr_stat[idx] & 11264) != 0)
                    {
                        tmp >>= 1;
                    }
                    sub += tmp;
                }
                sub /= app.btl_emy_max;
                // Threshold is the enemy average times 1.5 plus 10: an average of 40 gives 70.
                sub = sub + sub / 2 + 10;
                int agility = app.btl_chr_agl[btl_act_que_tbl[0]] + app.btl_chr_agl2[btl_act_que_tbl[0]] + app.btl_chr_agl[btl_act_que_tbl[0]] * (app.btl_chr_add_agl[btl_act_que_tbl[0]] + app.btl_chr_add_agl2[btl_act_que_tbl[0]]) / 100;
                // Succeeds when the actor's agility beats the roll plus 1 (roll 0 to threshold -
                // 1), or automatically on the actor's first turn with sensei_flg, and only if
                // btl_esc_flg allows escaping. Agility 50 against 70 wins on rolls 0 to 48, 49
                // chances in 70.
                if ((agility > NextRandom(app) % sub + 1 || app.sensei_flg && app.btl_chr_turn[btl_act_que_tbl[0]] == 1) && app.btl_esc_flg)
                {
                    // Success wipes the rewards and keeps only flag 524288. Party statuses 34304
                    // are saved to scr_hensu[464 + id], and living members get btl_chr_vector 1.
                    // Actor flag 8 marks the escape for case 17.
                    app.btl_mst_max = 0;
                    app.btl_get_exp = 0;
                    app.btl_get_gold = 0;
                    app.get_item_cnt = 0;
                    app.btl_get_jyukuren_point = 0;
                    app.btl_get_skill_point_bonus = 0;
                    app.btl_get_gold_bonus = 0;
                    app.btl_get_exp_bonus = 0;
                    for (idx = 0; idx < app.btl_chr_max; idx++)
                    {
                        app.btl_chr_flg[btl_act_que_tbl[idx]] &= 524288;
                        app.btl_chr_flg2[btl_act_que_tbl[idx]] &= -2126511100;
                        if (idx < btl_ply_max)
                        {
                            tmp = app.scr_hensu[269 + idx];
                            app.scr_hensu[464 + tmp] = (short)(app.btl_chr_stat[idx] & 34304);
                            if (app.btl_chr_hp[idx] > 0)
                            {
                                app.btl_chr_vector[idx] = 1;
                            }
                        }
                    }
                    app.btl_chr_flg[btl_act_que_tbl[0]] |= 8;
                    if (btl_ply_max != 1)
                    {
                        if (japan)
                        {
                            btl_msg_log_set(app, app.ply_name_tbl[app.scr_hensu[269 + btl_act_que_tbl[0]]], "たちは逃げ出した", 10);
                        }
                        else
                        {
                            btl_msg_log_set(app, app.ply_name_tbl[app.scr_hensu[269 + btl_act_que_tbl[0]]], " and party fled!", 10);
                        }
                    }
                    else if (japan)
                    {
                        btl_msg_log_set(app, app.ply_name_tbl[app.scr_hensu[269 + btl_act_que_tbl[0]]], "は逃げ出した", 10);
                    }
                    else
                    {
                        btl_msg_log_set(app, app.ply_name_tbl[app.scr_hensu[269 + btl_act_que_tbl[0]]], " fled!", 10);
                    }
                    efe_all_reset(0, 0);
                    app.sftKeyChg = 0;
                    app.sftKeyChg2 = 0;
                    app.battle_flg = false;
                }
                else
                {
                    app.btlaniTime = 0;
                    app.btl_chr_flg[btl_act_que_tbl[0]] |= KEY_DIR_3;
                    if (japan)
                    {
                        btl_msg_log_set(app, string.Empty, "まわりこまれた！", 10);
                    }
                    else
                    {
                        btl_msg_log_set(app, string.Empty, "Cut off in escape!", 10);
                    }
                }
                // Display time is 8 frames after a success, otherwise one less than the current
                // moji_time.
                if ((app.btl_chr_flg[btl_act_que_tbl[0]] & 8) != 0)
                {
                    app.btlaniTime = 8;
                }
                else
                {
                    app.btlaniTime = (sbyte)(app.moji_time - 1);
                }
                app.moji_time = app.btlaniTime;
            }
            else
            {
                app.btlaniTime--;
                if (app.btlaniTime <= 0)
                {
                    app.btlaniTime = 0;
                    app.btl_pha = KEY_DIR_3;
                    if ((app.btl_chr_flg[btl_act_que_tbl[0]] & KEY_DIR_3) != 0)
                    {
                        app.btl_pha = 5;
                        app.btl_chr_flg[btl_act_que_tbl[0]] &= -17;
                        app.btl_chr_flg[btl_act_que_tbl[0]] &= -5;
                    }
                }
            }
            return;

        // Holding phase: only the redraw bit is requested, and nothing in this method moves the
        // battle out of it.
        case 4:
            app.cptDrw |= 16384;
            return;

        // Post-action wait. sub stays 0 unless a burst has hits left, in which case the same frame
        // falls into phase 5.
        case 32:
            sub = 0;
            // First waits for battle_efe_idx's effect. After KEY_ALL_WORK_IDX frames the effect
            // slot is forced free.
            if (app.battle_efe_idx == -1 || efe_buff_data_efe_no[app.battle_efe_idx] == -1 || app.efe_chk_cnt > KEY_ALL_WORK_IDX)
            {
                if (app.efe_chk_cnt > KEY_ALL_WORK_IDX)
                {
                    efe_buff_data_efe_no[app.battle_efe_idx] = -1;
                    app.battle_efe_idx = -1;
                }
                // Then waits for damage numbers, movement, ran_move_tag_tbl_idx and messages, with
                // a 100-frame cap. An animated burst with hits left skips this wait so its hits
                // follow each other.
                if (!app.draw_dam_num_chk && !app.chr_move_flg && app.ran_move_tag_tbl_idx == -1 && app.moji_time == 0 || (app.mov_chk_cnt > 100 || app.bcombo_ply_flg && app.bcombo_num_idx < app.bcombo_num_max && !app.btl_auto_flg && app.sys_save[9] == 1))
                {
                    int usedSkill = app.skillIdxSta;
                    if (!app.bcombo_ply_flg || app.bcombo_num_idx == app.bcombo_num_max)
                    {
                        btl_msg_log_clear(app);
                    }
                    // other_flg KEY_DIR_3 (a turn ended by a per-turn effect) skips the
                    // post-action effects.
                    if ((app.other_flg & KEY_DIR_3) == 0)
                    {
                        if (app.skl_hatudou_miss_flg)
                        {
                            if (btl_act_que_tbl[0] < btl_ply_max)
                            {
                                efe_kill(app.eishou_efe_buf_keep[btl_act_que_tbl[0]]);
                                app.eishou_efe_buf_keep[btl_act_que_tbl[0]] = -1;
                            }
                            app.skl_hatudou_miss_flg = false;
                        }
                        // death_set_flg from case 26 kills the actor now. Otherwise effect code
                        // 165 cuts HP to a tenth (1234 becomes 123, at least 1), KEY_DIR_27 with
                        // column KEY_DIR_0 of 1 leaves 1 HP, and column 9 of 215 applies stat 11
                        // at 100. Party HP is written back at scr_hensu 278 + 2 * id.
                        if (app.death_set_flg)
                        {
                            btl_death_set(app, btl_act_que_tbl[0], 0);
                            app.death_set_flg = false;
                        }
                        else if (skill_data_tbl[app.skillIdxSta][8] == 165)
                        {
                            app.btl_chr_hp[btl_act_que_tbl[0]] = app.btl_chr_hp[btl_act_que_tbl[0]] / 10;
                            if (app.btl_chr_hp[btl_act_que_tbl[0]] <= 0)
                            {
                                app.btl_chr_hp[btl_act_que_tbl[0]] = 1;
                            }
                            app.btl_chr_hp_write[btl_act_que_tbl[0]] = app.btl_chr_hp[btl_act_que_tbl[0]];
                            if (btl_act_que_tbl[0] < btl_ply_max)
                            {
                                sint_set(app, app.scr_hensu, 278 + (app.scr_hensu[269 + btl_act_que_tbl[0]] << 1), app.btl_chr_hp[btl_act_que_tbl[0]]);
                            }
                        }
                        else if (skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_27 && skill_data_tbl[app.skillIdxSta][KEY_DIR_0] == 1)
                        {
                            app.btl_chr_hp[btl_act_que_tbl[0]] = 1;
                            app.btl_chr_hp_write[btl_act_que_tbl[0]] = 1;
                            if (btl_act_que_tbl[0] < btl_ply_max)
                            {
                                sint_set(app, app.scr_hensu, 278 + (app.scr_hensu[269 + btl_act_que_tbl[0]] << 1), 1);
                            }
                        }
                        else if (skill_data_tbl[app.skillIdxSta][9] == 215)
                        {
                            kyoutuu_stat_set(app, btl_act_que_tbl[0], 11, 0, 100, 0, 0);
                            efe_req(0, 248, 0, 0, btl_act_que_tbl[0] + 1, 0, 0);
                        }
                        // Characters with flag2 2097152 die here. The pass below repeats this only
                        // when no burst is running or its last hit has been dealt.
                        for (idx = 0; idx < app.btl_chr_max; idx++)
                        {
                            if ((app.btl_chr_flg2[idx] & 2097152) != 0)
                            {
                                btl_death_set(app, idx, 0);
                            }
                        }
                    }
                    for (idx = 0; idx < app.btl_chr_max; idx++)
                    {
                        efe_kill(app.edri_efe_buf_keep[idx]);
                        app.edri_efe_buf_keep[idx] = -1;
                    }
                    if (!app.bcombo_ply_flg || app.bcombo_num_idx == app.bcombo_num_max)
                    {
                        for (idx = 0; idx < app.btl_chr_max; idx++)
                        {
                            if ((app.btl_chr_flg2[idx] & 2097152) != 0)
                            {
                                btl_death_set(app, idx, 0);
                            }
                        }
                    }
                    // btl_act_end(0) closes the action, and the combo display takes the running
                    // combo count.
                    btl_act_end(app, 0);
                    app.efe_chk_cnt = 0;
                    app.mov_chk_cnt = 0;
                    app.skl_combo_draw_num_sub = app.skl_combo_draw_num = app.skl_combo_num;
                    if (app.bcombo_ply_flg && app.bcombo_num_idx < app.bcombo_num_max)
                    {
                        sub = 1;
                    }
                    // Effect code 198 applies stat 4 at -40 on the user after any command other
                    // than an attack.
                    if (app.btl_com_dat != 1 && skill_data_tbl[usedSkill][8] == 198)
                    {
                        kyoutuu_stat_set(app, btl_act_que_tbl[0], 4, -40, 0, 0, 0);
                    }
                }
                else
                {
                    app.mov_chk_cnt++;
                }
            }
            else
            {
                app.efe_chk_cnt++;
            }
            if (sub == 0)
            {
                return;
            }
            goto case 5;

        // End of action. Handles queued steal messages, burst continuation, the kibako sequence,
        // death animations and revivals, then decides defeat, victory or the next turn.
        case 5:
            app.btl_effect = -1;
            btl_target_reset(app);
            // Steal messages are shown from the last stored one down. One frame arms steal_msg_flg
            // and the next shows the line. Below 10 frames left, confirm keys cut the wait and the
            // key hint is requested.
            if (app.steal_msg_idx != 0)
            {
                if (app.moji_time < 10 && (app.joyTrg & 16778240L) != 0L)
                {
                    app.moji_time = 0;
                }
                if (app.moji_time < 10)
                {
                    sys_key_req(KEY_DIR_11, 0, 0, game_disp_width, game_disp_height, 1, 2);
                }
                if (app.moji_time == 0)
                {
                    if (app.steal_msg_flg)
                    {
                        btl_msg_log_clear(app);
                        btl_msg_log_set2(app, app.steal_msg[app.steal_msg_idx - 1], KEY_DIR_2);
                        app.steal_msg_idx--;
                        app.steal_msg_flg = false;
                    }
                    else
                    {
                        app.steal_msg_flg = true;
                    }
                }
                return;
            }
            // A burst with hits left re-commits the actor and returns to phase 2 once the message
            // timer is 0.
            if (app.bcombo_ply_flg && app.bcombo_num_idx < app.bcombo_num_max)
            {
                if (app.moji_time == 0)
                {
                    app.btl_chr_flg[btl_act_que_tbl[0]] |= 4;
                    btl_data_ini(app);
                    app.btl_pha = 2;
                }
                return;
            }
            // kibako sequence: the first frame calls get_takara_set. Later frames wait for the
            // message (keys skip it below 7 frames), then kill characters with flag 131072 and
            // clear the kibako state.
            if (!app.kibako_set_flg && app.kibako_open_flg)
            {
                get_takara_set(app, app.kibako_idx, 1);
                app.kibako_set_flg = true;
            }
            else if (app.kibako_set_flg)
            {
                if (app.moji_time < 7 && (app.joyTrg & 16778240L) != 0L)
                {
                    app.moji_time = 0;
                }
                if (app.moji_time < 7)
                {
                    sys_key_req(KEY_DIR_11, 0, 0, game_disp_width, game_disp_height, 1, 2);
                }
                if (app.moji_time == 0)
                {
                    for (idx = 0; idx < app.btl_chr_max; idx++)
                    {
                        if ((app.btl_chr_flg[idx] & 131072) != 0)
                        {
                            btl_death_set(app, idx, 0);
                        }
                    }
                    btl_msg_log_clear(app);
                    app.kibako_set_flg = false;
                    app.kibako_open_flg = false;
                    app.takara_num = 0;
                }
                if (app.moji_time != 0)
                {
                    return;
                }
            }
            // If any enemy carries flag KEY_DIR_19, the phase waits for btldeathTime to drop to
            // -50. Auto mode counts four per frame, so the wait is about a quarter as long.
            idx = btl_ply_max;
            while ((app.btl_chr_flg[idx] & KEY_DIR_19) == 0)
            {
                idx++;
                if (idx == app.btl_chr_max)
                {
                    break;
                }
            }
            if (idx != app.btl_chr_max)
            {
                app.btldeathTime--;
                if (app.btl_auto_flg)
                {
                    app.btldeathTime -= 3;
                }
                if (app.btldeathTime > -50)
                {
                    return;
                }
            }
            // Syncs the display HP and starts revivals for characters that just died. A party
            // member with a rerays_orb_cnt uses one, and flag2 67108864 grants a single revival;
            // both set flag2 USER_KEY_BUTTON_MAX and play effect KEY_DIR_SC_DN. Characters with
            // flag2 bits 65 are left out.
            for (idx = 0; idx < app.btl_chr_max; idx++)
            {
                if ((app.btl_chr_flg2[idx] & 65) != 0)
                {
                    continue;
                }
                app.btl_chr_hp_write[idx] = app.btl_chr_hp[idx];
                if (app.btl_chr_hp[idx] <= 0 && (app.btl_chr_flg[idx] & 524288) == 0)
                {
                    if (idx < btl_ply_max && app.rerays_orb_cnt[idx] != 0)
                    {
                        app.battle_efe_idx = (short)efe_req(0, KEY_DIR_SC_DN, 0, 0, idx + 1, 0, 0);
                        app.btl_chr_flg2[idx] |= USER_KEY_BUTTON_MAX;
                        app.rerays_orb_cnt[idx]--;
                        app.efe_chk_cnt = 0;
                        snd_req_sub(app, 14, 1);
                    }
                    if ((app.btl_chr_flg2[idx] & 67108864) != 0)
                    {
                        app.battle_efe_idx = (short)efe_req(0, KEY_DIR_SC_DN, 0, 0, idx + 1, 0, 0);
                        app.btl_chr_flg2[idx] &= -67108865;
                        app.btl_chr_flg2[idx] |= USER_KEY_BUTTON_MAX;
                        app.efe_chk_cnt = 0;
                        snd_req_sub(app, 14, 1);
                    }
                }
            }
            // Waits up to 100 frames for the revival effect and message.
            if (app.battle_efe_idx != -1 && efe_buff_data_efe_no[app.battle_efe_idx] != -1 || app.moji_time != 0)
            {
                if (app.efe_chk_cnt > 100)
                {
                    if (app.battle_efe_idx >= 0)
                    {
                        efe_buff_data_efe_no[app.battle_efe_idx] = -1;
                        app.battle_efe_idx = -1;
                    }
                    app.moji_time = 0;
                }
                else
                {
                    app.efe_chk_cnt++;
                }
                return;
            }
            // Revives dead characters. Flag2 bit 1 revives with KEY_DIR_17 and resets the turn
            // count and event marks for index btl_ply_max and enemy slot 0. USER_KEY_BUTTON_MAX
            // revives with 100 under fukkatu_flg (and the gauge becomes 500 if not negative), with
            // KEY_DIR_ANA_ALL for accessory 240 or 250 (250 also zeroes the wait count), else
            // KEY_DIR_17.
            for (idx = 0; idx < app.btl_chr_max; idx++)
            {
                if (app.btl_chr_hp[idx] > 0 || (app.btl_chr_flg[idx] & 524288) != 0)
                {
                    continue;
                }
                if ((app.btl_chr_flg2[idx] & 1) != 0)
                {
                    revival_set(app, idx, KEY_DIR_17);
                    app.btl_chr_turn[btl_ply_max] = 0;
                    for (sub = 0; sub < KEY_DIR_13; sub++)
                    {
                        app.btl_mon_ev_cnt[0][sub] = 0;
                        app.btl_mon_ev_chk[0][sub] = false;
                    }
                }
                else if ((app.btl_chr_flg2[idx] & USER_KEY_BUTTON_MAX) != 0)
                {
                    if (app.fukkatu_flg)
                    {
                        revival_set(app, idx, 100);
                        if (app.scr_hensu[521 + app.scr_hensu[269 + idx]] >= 0)
                        {
                            app.scr_hensu[521 + app.scr_hensu[269 + idx]] = 500;
                        }
                    }
                    else if (ace_soubi_chk(app, idx, 240) != 0)
                    {
                        revival_set(app, idx, KEY_DIR_ANA_ALL);
                    }
                    else if (ace_soubi_chk(app, idx, 250) != 0)
                    {
                        revival_set(app, idx, KEY_DIR_ANA_ALL);
                        app.btl_act_que_time_cnt[idx] = 0;
                    }
                    else
                    {
                        revival_set(app, idx, KEY_DIR_17);
                    }
                }
            }
            app.ply_stat_draw_flg = 1;
            // btl_moji_flg bits 1048592 keep the phase here while btlaniTime counts down.
            if ((app.btl_moji_flg & 1048592) != 0)
            {
                app.btlaniTime--;
                return;
            }
            // Every party member is down: rewards are cleared and the defeat phase KEY_DIR_15
            // begins.
            if (app.btl_ply_death == btl_ply_max)
            {
                app.bcombo_ply_flg = false;
                app.auto_kinshi_flg = false;
                app.btl_get_exp = 0;
                app.btl_get_gold = 0;
                app.get_item_cnt = 0;
                app.btl_get_jyukuren_point = 0;
                app.btl_get_skill_point_bonus = 0;
                app.btl_get_gold_bonus = 0;
                app.btl_get_exp_bonus = 0;
                app.other_flg = 0;
                app.btl_end_flg = false;
                app.btl_pha = KEY_DIR_15;
                // Outside the scr_hensu[246] / [247] == 2 setup, a full wipe is announced with
                // zenmetu_flg and music 7. The flag is cleared again if any party slot holds flag
                // 524288, which picks 'Lost the battle' instead. With that setup
                // scr_flg[KEY_DIR_25] records the loss.
                if (app.scr_hensu[246] == 0 || app.scr_hensu[247] != 2)
                {
                    app.btl_moji_flg = 0;
                    app.btl_moji_flg |= USER_KEY_BUTTON_MAX;
                    app.moji_time = 150;
                    app.btl_auto_flg = false;
                    app.zenmetu_flg = true;
                    bgm_req(app, 7);
                    for (idx = 0; idx < btl_ply_max; idx++)
                    {
                        if ((app.btl_chr_flg[idx] & 524288) != 0)
                        {
                            break;
                        }
                    }
                    if (idx != btl_ply_max)
                    {
                        app.zenmetu_flg = false;
                    }
                }
                if (app.scr_hensu[246] != 0 && app.scr_hensu[247] == 2)
                {
                    app.scr_flg[KEY_DIR_25] = 0;
                }
                app.btlaniTime = 0;
                app.sftKeyChg = 0;
                app.sftKeyChg2 = 0;
                app.battle_end_flg = true;
                app.battle_flg = false;
                for (idx = 0; idx < app.btl_chr_max; idx++)
                {
                    btl_chr_move_x[idx] = 0;
                    btl_chr_move_y[idx] = 0;
                    if (idx < btl_ply_max)
                    {
                        efe_kill(app.eishou_efe_buf_keep[idx]);
                        app.eishou_efe_buf_keep[idx] = -1;
                    }
                    efe_kill(app.edri_efe_buf_keep[idx]);
                    app.edri_efe_buf_keep[idx] = -1;
                }
                if (app.zenmetu_flg)
                {
                    if (japan)
                    {
                        btl_msg_log_set(app, "全滅した･･", string.Empty, 150);
                    }
                    else
                    {
                        btl_msg_log_set(app, "The party was swoon...", string.Empty, 150);
                    }
                }
                else if (japan)
                {
                    btl_msg_log_set(app, "敗北した･･", string.Empty, 150);
                }
                else
                {
                    btl_msg_log_set(app, "Lost the battle...", string.Empty, 150);
                }
                return;
            }
            // Victory when no monsters remain beyond takara_num, or in scr_hensu[519] 124 battles
            // once btl_all_trun reaches KEY_DIR_7 and the actor has no committed action or its
            // turn was cut short.
            if (app.btl_mst_max - app.takara_num == 0 || app.scr_hensu[519] == 124 && app.btl_all_trun >= KEY_DIR_7 && ((app.btl_chr_flg[btl_act_que_tbl[0]] & 4) == 0 || (app.other_flg & KEY_DIR_3) != 0))
            {
                app.bcombo_ply_flg = false;
                app.auto_kinshi_flg = false;
                app.moji_time = app.btlaniTime = 1;
                // The message is held for KEY_DIR_ANA_ALL frames when btl_short_cut_num is below
                // KEY_DIR_3, otherwise one frame.
                if (app.btl_short_cut_num < KEY_DIR_3)
                {
                    app.moji_time = app.btlaniTime = (sbyte)KEY_DIR_ANA_ALL;
                }
                app.btl_auto_flg = false;
                app.btl_end_flg = true;
                app.btl_pha = KEY_DIR_14;
                app.other_flg = 0;
                for (idx = 0; idx < btl_ply_max; idx++)
                {
                    app.btl_chr_flg[idx] &= 524288;
                    app.btl_chr_flg2[idx] &= 4;
                    btl_chr_move_x[idx] = 0;
                    btl_chr_move_y[idx] = 0;
                    efe_kill(app.eishou_efe_buf_keep[idx]);
                    app.eishou_efe_buf_keep[idx] = -1;
                    efe_kill(app.edri_efe_buf_keep[idx]);
                    app.edri_efe_buf_keep[idx] = -1;
                }
                if (app.scr_hensu[246] != 0 && app.scr_hensu[247] == 2)
                {
                    app.scr_flg[KEY_DIR_25] = 1;
                }
                // The victory sound replaces the music except in battle kinds 94, 95, 88, 89, 124
                // and under scr_flg[87].
                if (app.scr_hensu[519] != 94 && app.scr_hensu[519] != 95 && app.scr_hensu[519] != 88 && app.scr_hensu[519] != 89 && app.scr_flg[87] == 0 && app.scr_hensu[519] != 124)
                {
                    bgm_stop(app);
                    snd_req_sub(app, 9, 2);
                }
                app.sftKeyChg = 0;
                app.sftKeyChg2 = 0;
                app.battle_end_flg = true;
                app.battle_flg = false;
            }
            else
            {
                bool twoAction = false;
                app.atc_end_idx = 0;
                app.moji_time = 0;
                app.btl_menu_flg = false;
                app.btl_pha = 1;
                app.fukkatu_flg = false;
                sub = 1;
                // The actor has just committed a skill, so its next turn comes after column 4
                // minus 10 tenths of a turn; column 4 of 25 gives 1.5 turns. Bursts, and monsters
                // with column KEY_DIR_6 bit 128, get no delay and act again at once. A party
                // member's registered skill (scr_hensu[330 + id] minus KEY_DIR_ANA_ALL3) saves 5
                // tenths.
                if ((app.btl_chr_flg[btl_act_que_tbl[0]] & 4) != 0 && !app.mahi_sleep_flg && (app.other_flg & KEY_DIR_3) == 0)
                {
                    if (app.bcombo_ply_flg || (app.btl_chr_flg2[btl_act_que_tbl[0]] & 8) != 0)
                    {
                        sub = 0;
                    }
                    else
                    {
                        sub = skill_data_tbl[app.skillIdxSta][4] - 10;
                    }
                    if (sub != 0)
                    {
                        if (btl_act_que_tbl[0] >= btl_ply_max && (app.monster_dat_tbl[btl_act_que_tbl[0] - btl_ply_max][KEY_DIR_6] & 128) != 0)
                        {
                            sub = 0;
                        }
                        else
                        {
                            if (btl_act_que_tbl[0] < btl_ply_max && app.skillIdxSta >= 0 && app.scr_hensu[330 + app.scr_hensu[269 + btl_act_que_tbl[0]]] != -1 && app.skillIdxSta == app.scr_hensu[330 + app.scr_hensu[269 + btl_act_que_tbl[0]]] - KEY_DIR_ANA_ALL3)
                            {
                                sub -= 5;
                                if (sub < 0)
                                {
                                    sub = 0;
                                }
                            }
                            app.btl_act_que_time_cnt[btl_act_que_tbl[0]] += sub * (app.btl_act_stn_time * KEY_DIR_7) / 10;
                        }
                    }
                }
                else
                {
                    if (((app.btl_chr_flg2[btl_act_que_tbl[0]] & 262144) != 0 || app.action_two_flg[btl_act_que_tbl[0]]) && (app.other_flg & KEY_DIR_3) == 0)
                    {
                        twoAction = true;
                    }
                    if ((app.btl_chr_flg2[btl_act_que_tbl[0]] & 262144) != 0 && !app.action_two_flg[btl_act_que_tbl[0]] && (app.other_flg & KEY_DIR_3) == 0 && (app.btl_chr_stat[btl_act_que_tbl[0]] & 2048) == 0)
                    {
                        for (idx = 0; idx < app.btl_chr_max - app.btl_chr_death; idx++)
                        {
                            if ((app.btl_chr_flg2[btl_act_que_tbl[idx]] & 8388608) == 0)
                            {
                                btl_chr_move_x[btl_act_que_tbl[idx]] = 0;
                                btl_chr_move_y[btl_act_que_tbl[idx]] = 0;
                            }
                            app.btl_chr_flg2[btl_act_que_tbl[idx]] &= -8388609;
                            app.btl_chr_flg[btl_act_que_tbl[idx]] &= -134512641;
                            app.btl_chr_flg2[btl_act_que_tbl[idx]] &= -1048577;
                            if (idx >= btl_ply_max)
                            {
                                app.dam_bar_write_flg[idx - btl_ply_max] = false;
                            }
                        }
                        app.other_flg &= -5;
                    }
                    else
                    {
                        // Column 9 of 141 sets ev_atk_flg, which stops the time cost below and the
                        // queue re-sort.
                        if (skill_data_tbl[app.skillIdxSta][9] == 141)
                        {
                            app.ev_atk_flg = true;
                        }
                        if (app.repeat_flg)
                        {
                            app.repeat_flg = false;
                            app.repeat_end_flg = false;
                        }
                        for (idx = 0; idx < app.btl_chr_max - app.btl_chr_death; idx++)
                        {
                            if (app.btl_chr_hp[btl_act_que_tbl[idx]] > 0 && (app.btl_chr_flg2[btl_act_que_tbl[idx]] & 8388608) == 0)
                            {
                                btl_chr_move_x[btl_act_que_tbl[idx]] = 0;
                                btl_chr_move_y[btl_act_que_tbl[idx]] = 0;
                            }
                            app.btl_chr_flg2[btl_act_que_tbl[idx]] &= -8388609;
                            app.btl_chr_flg[btl_act_que_tbl[idx]] &= -134512641;
                            app.btl_chr_flg2[btl_act_que_tbl[idx]] &= -1048577;
                        }
                        for (idx = btl_ply_max; idx < app.btl_chr_max; idx++)
                        {
                            app.dam_bar_write_flg[idx - btl_ply_max] = false;
                        }
                        // A full turn is added, plus recovery when other_flg bit 4 is set: column
                        // 5 minus 10, halved, in tenths. With a full turn of 1000, column 5 of 20
                        // adds 500 more. Bursts use 7 tenths, and accessory 255 removes the
                        // recovery for skills.
                        sub = app.btl_act_stn_time * KEY_DIR_7;
                        if ((app.other_flg & KEY_DIR_3) == 0 && !app.ev_atk_flg)
                        {
                            app.btl_chr_flg[btl_act_que_tbl[0]] &= -5;
                            app.btl_chr_flg2[btl_act_que_tbl[0]] &= -513;
                            app.btl_act_que_time_cnt[btl_act_que_tbl[0]] += sub;
                        }
                        if ((app.other_flg & 4) != 0)
                        {
                            if ((app.other_flg & KEY_DIR_3) == 0 && !app.ev_atk_flg)
                            {
                                app.skillIdxSta = app.btl_chr_skill[btl_act_que_tbl[0]];
                                tmp = (skill_data_tbl[app.skillIdxSta][5] - 10) / 2;
                                if (app.bcombo_ply_flg || (app.btl_chr_flg2[btl_act_que_tbl[0]] & 8) != 0)
                                {
                                    tmp = 7;
                                }
                                else if (tmp > 0 && (app.btl_com_dat == 9 || app.btl_com_dat == 2) && ace_soubi_chk(app, btl_act_que_tbl[0], 255) != 0)
                                {
                                    tmp = 0;
                                }
                                app.btl_act_que_time_cnt[btl_act_que_tbl[0]] += tmp * (app.btl_act_stn_time * KEY_DIR_7) / 10;
                            }
                            app.other_flg &= -5;
                        }
                    }
                    app.btl_chr_flg2[btl_act_que_tbl[0]] &= -9;
                }
                app.atc_end_idx = (sbyte)btl_act_que_tbl[0];
                // Status 2048 wastes a pending second action with the lazy message. The re-sort
                // scans the queue from the back down to position 1 and inserts the actor at the
                // first position whose entry has a smaller wait count, shifting the entries in
                // front forward. For [A 90, B 50, C 80, D 120] the result is [B, C, A, D].
                if ((app.other_flg & KEY_DIR_3) == 0 && sub != 0 && !app.ev_atk_flg)
                {
                    if ((app.btl_chr_stat[btl_act_que_tbl[0]] & 2048) != 0 && twoAction && !app.ev_atk_flg && !app.action_two_flg[app.atc_end_idx])
                    {
                        app.action_two_flg[app.atc_end_idx] = true;
                        if (btl_act_que_tbl[0] < btl_ply_max)
                        {
                            if (japan)
                            {
                                btl_msg_log_set(app, app.ply_name_tbl[app.scr_hensu[269 + btl_act_que_tbl[0]]], "はやる気がない", KEY_DIR_MOVE);
                            }
                            else
                            {
                                btl_msg_log_set(app, app.ply_name_tbl[app.scr_hensu[269 + btl_act_que_tbl[0]]], " has no motivation to do anything...", KEY_DIR_MOVE);
                            }
                        }
                        else if (japan)
                        {
                            btl_msg_log_set(app, emy_name_get(app, btl_act_que_tbl[0]), "はなまけている", KEY_DIR_MOVE);
                        }
                        else
                        {
                            btl_msg_log_set(app, emy_name_get(app, btl_act_que_tbl[0]), " is being lazy...", KEY_DIR_MOVE);
                        }
                    }
                    if ((app.btl_chr_flg2[btl_act_que_tbl[0]] & 262144) == 0 || app.action_two_flg[app.atc_end_idx] || (app.btl_chr_flg[btl_act_que_tbl[0]] & 4) != 0 && !app.mahi_sleep_flg && (app.other_flg & KEY_DIR_3) == 0)
                    {
                        sub = btl_act_que_tbl[0];
                        for (idx = app.btl_chr_max - app.btl_chr_death - 1; idx > 0; idx--)
                        {
                            if (app.btl_act_que_time_cnt[sub] > app.btl_act_que_time_cnt[btl_act_que_tbl[idx]])
                            {
                                for (tmp = 0; tmp < idx; tmp++)
                                {
                                    btl_act_que_tbl[tmp] = btl_act_que_tbl[tmp + 1];
                                }
                                btl_act_que_tbl[idx] = (short)sub;
                                app.btlaniTime = 0;
                                break;
                            }
                        }
                    }
                }
                // The two-action flag toggles after each uncommitted turn, so the second action is
                // followed by a normal re-sort.
                if ((app.btl_chr_flg[app.atc_end_idx] & 4) == 0 && (app.other_flg & KEY_DIR_3) == 0 && twoAction && !app.ev_atk_flg)
                {
                    app.action_two_flg[app.atc_end_idx] = !app.action_two_flg[app.atc_end_idx];
                }
                // Clearing act_chr_flg makes phase 1 wait until it is set again before the next
                // actor starts.
                if (!app.action_two_flg[app.atc_end_idx] || !twoAction)
                {
                    app.act_chr_flg = false;
                }
                // Event marks are cleared for entries still under their usage limit, or with a
                // limit of 100, so they can fire again.
                btl_emy_pos_chg_chk(app);
                for (idx = 0; idx < app.btl_emy_max; idx++)
                {
                    for (sub = 0; sub < KEY_DIR_13; sub++)
                    {
                        if (app.btl_mon_ev_chk[idx][sub] && (btl_mon_thk_tbl[app.btl_mst_thk[idx]][1 + sub * 6 + 5] > app.btl_mon_ev_cnt[idx][sub] || btl_mon_thk_tbl[app.btl_mst_thk[idx]][1 + sub * 6 + 5] == 100))
                        {
                            app.btl_mon_ev_chk[idx][sub] = false;
                        }
                    }
                }
                // A party burst that ran to the end checks for a chain through burst_chain_chk.
                if (app.bcombo_ply_flg && app.atc_end_idx < btl_ply_max && (app.other_flg & KEY_DIR_3) == 0)
                {
                    burst_chain_chk(app);
                }
                app.other_flg &= -17;
                app.ply_stat_draw_flg = 1;
                app.bcombo_ply_flg = false;
                app.auto_kinshi_flg = false;
                // ev_atk_flg ends after effect codes 204, KEY_DIR_28 or 67.
                if (app.ev_atk_flg && (skill_data_tbl[app.skillIdxSta][8] == 204 || skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_28 || skill_data_tbl[app.skillIdxSta][8] == 67))
                {
                    app.ev_atk_flg = false;
                }
                app.ane_dam_snd_flg = false;
            }
            return;

        // Victory message phase. While btlaniTime counts down the text is rewritten each frame,
        // and a confirm key below KEY_DIR_27 frames shortens it to one frame; then case 16
        // follows.
        case 27:
            app.btl_pha = KEY_DIR_14;
            app.btlaniTime--;
            if (app.btl_end_flg)
            {
                if (app.btlaniTime != 0)
                {
                    app.btl_moji_flg = 0;
                    app.btl_moji_flg |= SYS_KEY_BUTTON_ON;
                    btl_msg_log_clear(app);
                    if (japan)
                    {
                        btl_msg_log_set(app, string.Empty, "戦いに勝利しました！", 1);
                    }
                    else
                    {
                        btl_msg_log_set(app, string.Empty, "Victory!", 1);
                    }
                    if (app.scr_hensu[519] == 124)
                    {
                        if (japan)
                        {
                            btl_msg_log_set(app, string.Empty, "受付嬢Ｍ「ふぅ…しゅーりょうです～」", 1);
                        }
                        else
                        {
                            btl_msg_log_set(app, string.Empty, "Receptionist: Whew… That's it folks!", 1);
                        }
                        // The first win against this opponent sets its bit in the fields at 888
                        // and 903 and raises scr_hensu[918].
                        if (sint_bit_get(app, app.scr_hensu, 888, KEY_DIR_2, app.btl_emy_no[0] + 1) == 0)
                        {
                            sint_bit_set(app, app.scr_hensu, 888, KEY_DIR_2, app.btl_emy_no[0] + 1, 1);
                            sint_bit_set(app, app.scr_hensu, 903, KEY_DIR_2, app.btl_emy_no[0] + 1, 1);
                            app.scr_hensu[918] = 1;
                        }
                    }
                    else if (btl_act_que_tbl[0] < btl_ply_max && app.scr_hensu[519] != 94 && app.scr_hensu[519] != 95 && app.scr_hensu[519] != 88 && app.scr_hensu[519] != 89)
                    {
                        chrNo = app.scr_hensu[269 + btl_act_que_tbl[0]];
                        // The actor comments by character id: at 80 percent HP or more one line,
                        // below a fifth another, nothing in between.
                        if (app.btl_chr_hp[btl_act_que_tbl[0]] >= app.btl_chr_hp_max[btl_act_que_tbl[0]] * 80 / 100)
                        {
                            if (japan)
                            {
                                string[] lines = { "「これが俺たちの力だ！」", "「フフッ、楽勝でしたね！」", "「フン、この程度か…」", "「おや、もう終わりかい？」" };
                                btl_msg_log_set(app, app.ply_name_tbl[chrNo], lines[chrNo], 1);
                            }
                            else
                            {
                                string[] lines = { ": That's what teamwork looks like!", ": Piece of cake with the frosting included!", ": Humph! I expected more than that.", ": Oh dear, is that all?" };
                                btl_msg_log_set(app, app.ply_name_tbl[chrNo], lines[chrNo], 1);
                            }
                        }
                        else if (app.btl_chr_hp[btl_act_que_tbl[0]] < app.btl_chr_hp_max[btl_act_que_tbl[0]] / 5)
                        {
                            if (japan)
                            {
                                string[] lines = { "「死ぬかと思った…」", "「危ないところでした…」", "「この程度では…屈しない！」", "「生きてる…のか…」" };
                                btl_msg_log_set(app, app.ply_name_tbl[chrNo], lines[chrNo], 1);
                            }
                            else
                            {
                                string[] lines = { ": Man, I thought that was it for us all...", ": That was a closer than shaved ice...", ": We will NEVER bend to their will!", ": Did we make it through that alive…?" };
                                btl_msg_log_set(app, app.ply_name_tbl[chrNo], lines[chrNo], 1);
                            }
                        }
                    }
                    if ((app.joyTrg & 16778240L) != 0L && app.btlaniTime < KEY_DIR_27)
                    {
                        app.moji_time = app.btlaniTime = 1;
                    }
                    if (app.btlaniTime < KEY_DIR_27)
                    {
                        sys_key_req(KEY_DIR_11, 0, 0, game_disp_width, game_disp_height, 1, 2);
                    }
                    return;
                }
                app.btlaniTime = 0;
            }
            goto case 16;

        // Leaves battle mode. With btl_short_cut_num below KEY_DIR_3 an end effect runs for
        // KEY_DIR_3 frames; otherwise efe_draw_flg 128 is set and the result starts at once.
        case 16:
            app.battle_flg = false;
            if (app.btl_short_cut_num < KEY_DIR_3)
            {
                app.end_efe_time = KEY_DIR_3;
            }
            else
            {
                app.efe_draw_flg |= 128;
            }
            app.btl_pha = KEY_DIR_4;
            goto case 17;

        // After the end effect, escapes (actor flag 8) and the battle kinds listed skip the reward
        // screen. Per-character statuses and counters are saved and gamPha changes directly. Other
        // battles go to result phase KEY_DIR_5.
        case 17:
            if (app.end_efe_time == 0)
            {
                if ((app.btl_chr_flg[btl_act_que_tbl[0]] & 8) != 0 || app.scr_hensu[519] == 94 || app.scr_hensu[519] == 95 || app.scr_hensu[519] == 88 || app.scr_hensu[519] == 89 || app.scr_hensu[519] == 124 || app.scr_flg[87] != 0)
                {
                    for (idx = 0; idx < app.player_max; idx++)
                    {
                        chrNo = app.scr_hensu[269 + idx];
                        app.btl_chr_flg2[idx] &= 4;
                        if (idx < btl_ply_max)
                        {
                            app.scr_hensu[464 + chrNo] = (short)(app.btl_chr_stat[idx] & 34304);
                            // Status SYS_KEY_BUTTON_OFF saves counter 1 at scr_hensu[444 + id],
                            // and MOVE_END saves counter 2 at [468 + id].
                            if ((app.btl_chr_stat[idx] & SYS_KEY_BUTTON_OFF) != 0)
                            {
                                app.scr_hensu[444 + chrNo] = app.btl_chr_stat_counter[idx][1];
                            }
                            if ((app.btl_chr_stat[idx] & SYS_KEY_BUTTON_MOVE_END) != 0)
                            {
                                app.scr_hensu[468 + chrNo] = app.btl_chr_stat_counter[idx][2];
                            }
                        }
                    }
                    app.efe_draw_flg = 0;
                    app.scr_flg[59] = 0;
                    app.gamPha = KEY_DIR_MENU;
                    app.sync_time = 0;
                    app.result_start_flg = true;
                    app.btl_pha = 0;
                    app.btl_chr_flg[btl_act_que_tbl[0]] &= -9;
                }
                else
                {
                    app.btl_pha = KEY_DIR_5;
                    app.scr_flg[59] = 0;
                    app.result_start_flg = true;
                    app.efe_draw_flg = 0;
                    app.not_flip_cnt = 2;
                }
            }
            else
            {
                app.ply_stat_draw_flg = 1;
            }
            // Waits for the end effect unless btl_short_cut_num allows skipping straight to
            // rewards.
            if (app.btl_short_cut_num < KEY_DIR_3)
            {
                return;
            }
            goto case 18;

        // Reward calculation. Skill points gain +7 for two enemies, +14 for three and +KEY_DIR_8
        // for four or more, but only when some experience was earned.
        case 18:
            app.sftKeyChg = 0;
            app.sftKeyChg2 = 0;
            app.btl_pha = KEY_DIR_6;
            if (app.btl_get_exp != 0)
            {
                if (app.btl_emy_max == 2)
                {
                    app.btl_get_skill_point += 7;
                }
                else if (app.btl_emy_max == 3)
                {
                    app.btl_get_skill_point += 14;
                }
                else if (app.btl_emy_max >= 4)
                {
                    app.btl_get_skill_point += KEY_DIR_8;
                }
            }
            // Multipliers in order: base rates, then one more multiple per count from
            // all_ace_soubi_chk for 252 and 253. The combo bonus is one percent per 5 of
            // skl_combo_draw_num_max, so 50 gives 10 percent. The up flags add half again, then
            // the deb multipliers apply.
            app.btl_get_exp = app.btl_get_exp * app.get_exp_late;
            app.btl_get_gold = app.btl_get_gold * app.get_gold_late;
            app.btl_get_exp = app.btl_get_exp * (all_ace_soubi_chk(app, 252) + 1);
            app.btl_get_gold = app.btl_get_gold * (all_ace_soubi_chk(app, 253) + 1);
            app.btl_get_exp_bonus += app.btl_get_exp * (app.skl_combo_draw_num_max / 5) / 100;
            app.btl_get_gold_bonus += app.btl_get_gold * (app.skl_combo_draw_num_max / 5) / 100;
            app.btl_get_skill_point_bonus += (short)(app.skl_combo_draw_num_max / 5);
            if (app.btl_exp_up_flg)
            {
                app.btl_get_exp_bonus += app.btl_get_exp >> 1;
            }
            if (app.btl_gold_up_flg)
            {
                app.btl_get_gold_bonus += app.btl_get_gold >> 1;
            }
            app.btl_get_exp *= app.debExpFlg + 1;
            app.btl_get_gold *= app.debGldNum + 1;
            app.btl_get_skill_point *= (short)(app.debSklExpFlg + 1);
            // Caps keep the displayed totals to six digits for exp and gold and three for skill
            // points.
            if (app.btl_get_exp > 999999)
            {
                app.btl_get_exp = 999999;
            }
            if (app.btl_get_gold > 999999)
            {
                app.btl_get_gold = 999999;
            }
            if (app.btl_get_skill_point > 999)
            {
                app.btl_get_skill_point = 999;
            }
            app.keep_get_sp = app.btl_get_skill_point;
            // Step size for the exp counter from the magnitude of btl_get_exp. 500 passes the 20
            // and 200 tests, giving idx 2 and a step of 8 * 1 * 2 + 6 = 22; 5000 gives 54 and very
            // large totals 102.
            idx = 0;
            sub = 10;
            while (idx < 4)
            {
                if (app.btl_get_exp / (sub * 2) == 0)
                {
                    break;
                }
                idx++;
                sub *= 10;
            }
            app.loop_exp_point = (short)(8 * (idx - 1) * idx + 6);
            // Per member: save statuses and counters, then give exp only to living members without
            // flag 524288 (capped at 999999999). Their jyukuren gauge rises by 10 in unescapable
            // battles and 1 otherwise, with battle_flg set around that call.
            for (idx = 0; idx < btl_ply_max; idx++)
            {
                chrNo = app.scr_hensu[269 + idx];
                app.btl_chr_flg2[idx] &= 4;
                app.scr_hensu[464 + chrNo] = (short)(app.btl_chr_stat[idx] & 34304);
                if ((app.btl_chr_stat[idx] & SYS_KEY_BUTTON_OFF) != 0)
                {
                    app.scr_hensu[444 + chrNo] = app.btl_chr_stat_counter[idx][1];
                }
                if ((app.btl_chr_stat[idx] & SYS_KEY_BUTTON_MOVE_END) != 0)
                {
                    app.scr_hensu[468 + chrNo] = app.btl_chr_stat_counter[idx][2];
                }
                if ((app.btl_chr_stat[idx] & 32768) != 0)
                {
                    app.scr_hensu[1135 + chrNo] = app.btl_chr_stat_counter[idx][KEY_DIR_7];
                }
                if (chr_hp_get(app, chrNo, 1) > 0 && (app.btl_chr_flg[idx] & 524288) == 0)
                {
                    slong_add(app, app.scr_hensu, 676 + chrNo * 3, app.btl_get_exp + app.btl_get_exp_bonus);
                    if (slong_get(app, app.scr_hensu, 676 + chrNo * 3) > 999999999L)
                    {
                        slong_set(app, app.scr_hensu, 676 + chrNo * 3, 999999999L);
                    }
                    // A negative value at 668 + 2 * id is clamped to 0.
                    if (sint_get(app, app.scr_hensu, 668 + chrNo * 2) < 0)
                    {
                        sint_set(app, app.scr_hensu, 668 + chrNo * 2, 0);
                    }
                    app.battle_flg = true;
                    if (!app.btl_esc_flg)
                    {
                        jyukuren_gauge_add(app, chrNo, 10, 1);
                    }
                    else
                    {
                        jyukuren_gauge_add(app, chrNo, 1, 1);
                    }
                    app.battle_flg = false;
                }
            }
            // Dropped items are added unless the party already holds 99 of them.
            for (idx = 0; idx < app.get_item_cnt; idx++)
            {
                if (app.getItem[idx] >= 0 && get_have_item_num(app, app.getItem[idx], 0) < 99)
                {
                    item_chk(app, app.getItem[idx], 1);
                }
            }
            hen_gold_add(app, app.btl_get_gold);
            hen_gold_add(app, app.btl_get_gold_bonus);
            app.genCnt = 0;
            app.result_phase = 1;
            app.btl_result_flg = true;
            app.btlaniTime2 = 0;
            goto case 19;

        // Result screen. Bit KEY_DIR_19 of result_phase is the closing state: once the effect ends
        // and btlaniTime2 reaches 0, gamPha returns to KEY_DIR_MENU.
        case 19:
            app.sftKeyChg = 0;
            app.sftKeyChg2 = 0;
            app.cptDrw |= 2048;
            if ((app.result_phase & KEY_DIR_19) != 0)
            {
                if (app.battle_efe_idx == -1 || efe_buff_data_efe_no[app.battle_efe_idx] == -1)
                {
                    if (app.btlaniTime2 == 0)
                    {
                        app.result_phase = 0;
                        app.gamPha = KEY_DIR_MENU;
                        app.sync_time = 0;
                        efe_all_reset(0, 0);
                    }
                    else
                    {
                        app.btlaniTime2--;
                    }
                }
            }
            else
            {
                int prevExp = app.btl_get_exp;
                int prevExpBonus = app.btl_get_exp_bonus;
                bool showItems = false;
                if (app.btl_get_exp > 0)
                {
                    // After 5 waiting frames, a confirm key sets result_wait to 6 and counting
                    // starts. Each frame then removes loop_exp_point, from the bonus first, and a
                    // further confirm key drains the current pool at once.
                    if (app.result_wait >= 5)
                    {
                        if (app.result_wait == 6)
                        {
                            if (app.btl_get_exp_bonus > 0)
                            {
                                app.btl_get_exp_bonus -= app.loop_exp_point;
                                if (app.btl_get_exp_bonus < 0)
                                {
                                    app.btl_get_exp_bonus = 0;
                                }
                            }
                            else
                            {
                                app.btl_get_exp -= app.loop_exp_point;
                                if (app.btl_get_exp < 0)
                                {
                                    app.btl_get_exp = 0;
                                }
                            }
                            if ((app.joyTrg & 16778240L) != 0L)
                            {
                                if (prevExpBonus > 0)
                                {
                                    app.btl_get_exp_bonus = 0;
                                }
                                else
                                {
                                    app.btl_get_exp = 0;
                                }
                                app.joyTrg &= -16778241L;
                            }
                        }
                        else if ((app.joyTrg & 16778240L) != 0L)
                        {
                            app.result_wait = 6;
                        }
                    }
                    else
                    {
                        app.result_wait++;
                    }
                }
                // The amount drained this frame is passed to exp_dat_set for every party slot, so
                // members level up as the numbers run.
                if (prevExpBonus != app.btl_get_exp_bonus)
                {
                    sub = prevExpBonus - app.btl_get_exp_bonus;
                    for (idx = 0; idx < btl_ply_max; idx++)
                    {
                        exp_dat_set(app, idx, sub);
                    }
                }
                else if (prevExp != app.btl_get_exp)
                {
                    sub = prevExp - app.btl_get_exp;
                    for (idx = 0; idx < btl_ply_max; idx++)
                    {
                        exp_dat_set(app, idx, sub);
                    }
                }
                if ((app.result_phase & 2) != 0)
                {
                    if (app.btlaniTime == 4)
                    {
                        showItems = true;
                    }
                }
                else if ((app.result_phase & 4) == 0)
                {
                    // Result phase 1: once exp is drained and no level-up animation runs, burst
                    // skill mastery is checked. The screen then moves to skill acquisition (4),
                    // items (2) or waits for a key to finish.
                    if (app.btl_get_exp == 0 && party_lvup_ani_end_chk(app, -1) == 0)
                    {
                        for (idx = 0; idx < btl_ply_max; idx++)
                        {
                            if (chr_hp_get(app, app.scr_hensu[269 + idx], 1) > 0 && (app.btl_chr_flg[idx] & 524288) == 0)
                            {
                                bskill_master_chk(app, idx, 0);
                            }
                        }
                        if (party_skill_get_chk(app, 0) != 0)
                        {
                            app.result_phase = 4;
                        }
                        else
                        {
                            showItems = true;
                            if (app.get_item_cnt != 0)
                            {
                                app.btlaniTime = 0;
                                showItems = false;
                                app.result_phase = 2;
                                app.get_item_wait = 3;
                                bskill_bonus(app);
                            }
                        }
                    }
                }
                else if ((app.joyTrg & 16778240L) != 0L)
                {
                    tmp = 0;
                    if (party_skill_get_chk(app, 0) != 0)
                    {
                        tmp = 1;
                        if (party_lvup_ani_end_chk(app, 5) != 0)
                        {
                            for (idx = 0; idx < btl_ply_max; idx++)
                            {
                                if (app.lvup_ani[0][idx] == 5)
                                {
                                    app.get_skill_tbl_idx[idx]++;
                                    if (app.get_skill_tbl_idx[idx] > now_get_skill_max(app, idx))
                                    {
                                        app.get_skill_tbl_idx[idx] = (sbyte)now_get_skill_max(app, idx);
                                    }
                                    app.lvup_ani[0][idx] = 0;
                                }
                            }
                        }
                    }
                    if (tmp == 0 || party_skill_get_chk(app, 1) == btl_ply_max)
                    {
                        app.not_flip_cnt = 2;
                        if (app.get_item_cnt != 0)
                        {
                            app.not_flip_cnt = 0;
                            app.btlaniTime = 0;
                            app.result_phase = 2;
                            app.get_item_wait = 3;
                            bskill_bonus(app);
                        }
                        else
                        {
                            app.result_phase = KEY_DIR_19;
                            bskill_bonus(app);
                            app.btlaniTime2 = 3;
                            app.not_flip_cnt = 0;
                        }
                    }
                }
                // Item display: a confirm key after get_item_wait and the effect have run out
                // moves to the closing state.
                if (showItems)
                {
                    bskill_bonus(app);
                    if ((app.joyTrg & 16778240L) != 0L && app.get_item_wait == 0 && (app.battle_efe_idx == -1 || efe_buff_data_efe_no[app.battle_efe_idx] == -1))
                    {
                        app.not_flip_cnt = 2;
                        app.result_phase = KEY_DIR_19;
                    }
                    if (app.get_item_wait != 0)
                    {
                        app.get_item_wait--;
                    }
                }
            }
            return;

        // Defeat ending. A confirm key after 5 frames, or KEY_ALL_WORK_IDX frames with no key,
        // starts the end effect. At its last frame a wipe goes to gamPha KEY_DIR_25 unless the
        // scr_hensu[246] / [247] == 2 setup applies, and a loss without a wipe returns to
        // KEY_DIR_MENU.
        case 28:
            if (app.end_efe_time != 0)
            {
                if (app.end_efe_time <= 1)
                {
                    if ((app.scr_hensu[246] == 0 || app.scr_hensu[247] == 0) && !app.btl_esc_flg && app.zenmetu_flg)
                    {
                        app.gamPha = KEY_DIR_25;
                    }
                    else if (app.scr_hensu[246] != 0 && app.scr_hensu[247] == 2 || !app.zenmetu_flg)
                    {
                        app.gamPha = KEY_DIR_MENU;
                        app.sync_time = 0;
                    }
                    else
                    {
                        app.gamPha = KEY_DIR_25;
                    }
                    app.scr_flg[59] = 0;
                }
                app.ply_stat_draw_flg = 1;
            }
            else if (app.btlaniTime > 5 && (app.joyTrg & 16778240L) != 0L || app.btlaniTime > KEY_ALL_WORK_IDX)
            {
                app.end_efe_time = KEY_DIR_3;
            }
            if (app.btlaniTime > 5 && app.btlaniTime <= KEY_ALL_WORK_IDX)
            {
                sys_key_req(KEY_DIR_11, 0, 0, game_disp_width, game_disp_height, 1, 2);
            }
            app.btlaniTime++;
            return;

        default:
            return;
        }
    }
}
