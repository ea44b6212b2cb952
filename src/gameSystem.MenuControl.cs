/*
 * Runs the whole in-game menu for one call of menu_ctrl: it reads the key bits in app.joyTrg and
 * app.joyCnt, changes the menu state kept on the GameLib object, and asks for sounds, effects and
 * dialogs. The bits of app.mnuFlg pick the active mode, tested in this order: item target
 * selection (128), world-map jump (1048576), skill target selection (8192), the auto-equip
 * question (524288), the list rebuild question (SYS_KEY_BUTTON_ON), the detail list (32768), an
 * open submenu (KEY_DIR_3), and otherwise the top menu column. Party data is read and written
 * through fixed offsets in app.scr_hensu, where 269 + slot gives the character number used by all
 * the other offsets. At the end mnuFlg is ORed into cptDrw, so every mode bit also asks for a
 * redraw.
 */
using UnityEngine;

public partial class gameSystem
{
        /// <summary>
        /// Entry and exit points of each mode are spread over this one method: a flag set in one
        /// branch (for example bit 128 at 1785) is handled in an earlier branch on a later call, so
        /// a change to how a mode opens must be matched where it is tested and cleared. Soft-key
        /// labels (sftKeyChg, sftKeyChg2) are first given defaults, then input handling may
        /// override them in the same call.
        /// </summary>
        private void menu_ctrl(GameLib app)
        {
            // Scratch locals shared by every branch: idx is both a loop counter and a temporary,
            // target usually holds a character number, and cnt is reused as a unit counter in the
            // item effects and as a chest counter in the chest-count effect.
            int idx, target, cnt, chrNo, boxMax, boxBits;
            // Only the stat-increase dialog at 728 and 732 builds text here; every other dialog
            // passes a literal.
            string message = string.Empty;
            // Default soft-key labels are worked out only when no skill detail is shown and the
            // world-map jump bit is clear; in both of those states the labels are set by their own
            // branches instead.
            if (app.show_skill_flg == 0 && (app.mnuFlg & 1048576) == 0)
            {
                // The quest menu (6) keeps whatever sftKeyChg it set itself, for example
                // KEY_DIR_13 at 2656; every other menu starts each call from 3.
                if (app.selMnu != 6)
                {
                    app.sftKeyChg = 3;
                }
                // Only the item menu (0) and skill menu (1) get a computed second label here;
                // other menus set sftKeyChg2 inside their own branches.
                if (app.selMnu == 0 || app.selMnu == 1)
                {
                    // Needs the submenu bit KEY_DIR_3 set and none of the bits in 8320 (128 and
                    // 8192, the two target-selection modes) or 32768 (the detail list), so the
                    // label matches a plain list view.
                    if ((app.mnuFlg & KEY_DIR_3) != 0 && (app.mnuFlg & 8320) == 0 && (app.mnuFlg & 32768) == 0)
                    {
                        if (app.selMnu == 1)
                        {
                            // In the skill menu the second label is offered only while the list
                            // has focus (selTyp 1) and the shown member's entry at 330 + character
                            // is non-negative; the 512 key handler at 2125 is the action this
                            // label stands for.
                            if (app.scr_hensu[330 + app.scr_hensu[269 + app.show_chr]] >= 0 && app.selTyp == 1)
                            {
                                app.sftKeyChg2 = KEY_DIR_4;
                            }
                        }
                        else if (app.item_chg_flg == 0)
                        {
                            // Item menu with the list focused: label 14 by default, 0 when the
                            // list is empty, so a key with nothing to act on shows no label.
                            if (app.selTyp != 0)
                            {
                                app.sftKeyChg2 = 14;
                                if (app.have_item_list_max == 0)
                                {
                                    app.sftKeyChg2 = 0;
                                }
                                // Groups other than 0 use label 11 only when at least 6 items
                                // exist, since the 512 handler at 1827 pages by 6 and does nothing
                                // on a shorter list.
                                if (app.selMnu == 0 && app.selGrp != 0)
                                {
                                    app.sftKeyChg2 = 11;
                                    if (app.have_item_list_max < 6)
                                    {
                                        app.sftKeyChg2 = 0;
                                    }
                                    // Group 1 shows KEY_DIR_4 only when the highlighted item's
                                    // flag byte is exactly 1, the same test the 512 handler at
                                    // 1843 uses before opening that item's detail list.
                                    if (app.selGrp == 1)
                                    {
                                        app.sftKeyChg2 = 0;
                                        if (item_dat_tbl[app.have_item_list[app.itemIdx]][0] == 1)
                                        {
                                            app.sftKeyChg2 = KEY_DIR_4;
                                        }
                                    }
                                }
                            }
                        }
                        else if (app.selOdr == 2)
                        {
                            // While an item reorder is active and the rebuild question has already
                            // run (selOdr 2), the first soft label is hidden.
                            app.sftKeyChg = 0;
                        }
                    }
                }
            }
            // Bit 128 is item target selection, entered from the item list at 1785 or 1817 after
            // an item is chosen.
            if ((app.mnuFlg & 128) != 0)
            {
                // A non-zero use_item_time is a short lock-out after the last unit of an item was
                // used (set to 8 at 885); input is ignored until it counts down. A negative value
                // is never decremented and keeps input blocked.
                if (app.use_item_time != 0)
                {
                    if (app.use_item_time > 0)
                    {
                        app.use_item_time--;
                        if (app.use_item_time == 0)
                        {
                            // -8321 is the complement of 8320, so this clears both
                            // target-selection bits (128 and 8192) and returns to the item list
                            // once the countdown reaches zero.
                            app.mnuFlg &= -8321;
                            app.use_item_num = -1;
                            app.use_item_chr = -1;
                            app.item_use_mode = 0;
                            // Removes the heal sprites started by effect_request during the use.
                            efe_all_reset(0, 0);
                        }
                    }
                }
                else
                {
                    // keyHit marks a touch selection of a member, which is treated as a confirm in
                    // the same call.
                    int keyHit = 0;
                    // Touch keys are only read when none of the joyCnt bits in 1225 are set; the
                    // mask 125829120 holds the member keys, and get_sc_key_idx turns the hit key
                    // into the slot index.
                    if ((app.joyCnt & 1225L) == 0L && (app.joyTrg & 125829120L) != 0L)
                    {
                        app.selUse = get_sc_key_idx(app.joyTrg & 125829120L);
                        sel_ctrl_init(app, 0, app.selUse, app.player_max);
                        keyHit = 1;
                    }
                    // 1792 is 256, 512 and 1024 together. The inner test at 90 leaves out 256, so
                    // bit 256 on its own falls through to the else at 903 and cancels target
                    // selection.
                    if ((app.joyTrg & 1792L) != 0L || keyHit == 1)
                    {
                        // useCount is how many units of the item one confirm may use; each effect
                        // branch loops up to this count.
                        int useCount = 1;
                        if ((app.joyTrg & 1536L) != 0L || keyHit == 1)
                        {
                            // With bit 512 (and no touch) every held unit is tried: the count at
                            // scr_flg[560 + item] is the same counter the list code at 1777 checks
                            // for non-zero, e.g. 5 held gives useCount 5.
                            if ((app.joyTrg & 512L) != 0L && keyHit == 0)
                            {
                                useCount = app.scr_flg[560 + app.have_item_list[app.itemIdx]];
                            }
                            // useOk decides whether usedNum units are consumed at 874; 0 means
                            // nothing is consumed. The combined HP/SP branch briefly uses 2 as a
                            // counter of stats still below maximum.
                            int useOk = 1;
                            // usedNum counts units that actually had an effect; the consume loop
                            // at 878 runs exactly this many times.
                            int usedNum = 0;
                            // Sum of random increases from the stat items, shown in one dialog
                            // after the loop.
                            int addTotal = 0;
                            // Column 0 of item_dat_tbl holds flag bits: KEY_DIR_3 is tested at 104
                            // to allow use, and KEY_DIR_19 and USER_KEY_BUTTON_MAX at 876 decide
                            // whether units may be consumed.
                            sbyte itemFlags = item_dat_tbl[app.have_item_list[app.itemIdx]][0];
                            sbyte stop;
                            // Column 2 chooses the effect branch below; it is read once here so
                            // later list changes cannot alter it mid-use.
                            int effectType = item_dat_tbl[app.have_item_list[app.itemIdx]][2];
                            // In item_use_mode 4 no effect runs; useOk then stays 1 only when slot
                            // 0 is selected (872), and since usedNum stays 0 nothing is consumed
                            // either way.
                            if (app.item_use_mode != 4)
                            {
                                // Items without the KEY_DIR_3 flag reach the else at 859 and only
                                // show a cannot-use dialog.
                                if ((itemFlags & KEY_DIR_3) != 0)
                                {
                                    snd_req_sub(app, KEY_DIR_4, 1);
                                    int maxVal, addVal, statVal;
                                    // Single-target effects act on the character in the selected
                                    // slot; the party-wide loops overwrite target per member.
                                    target = app.scr_hensu[269 + app.selUse];
                                    int loopMax, member, healed;
                                    // HP restore: effect types up to 5 take a fixed amount from
                                    // item_heal_hp_add_tbl[effectType - 1], while KEY_DIR_27
                                    // restores half the maximum, e.g. max 800 gives 400.
                                    if (effectType <= 5 || effectType == KEY_DIR_27)
                                    {
                                        // Outer loop runs once per unit; the inner loop covers one
                                        // member, or every member when item_use_mode is 2.
                                        for (cnt = 0; cnt < useCount; cnt++)
                                        {
                                            healed = 0;
                                            loopMax = 1;
                                            // Mode 2 is set at 1783 for the party-wide effect
                                            // types, so the same item then tries every slot.
                                            if (app.item_use_mode == 2)
                                            {
                                                loopMax = app.player_max;
                                            }
                                            stop = 0;
                                            // healed counts members restored during this unit; a
                                            // unit counts as used if at least one member gained
                                            // HP.
                                            for (member = 0; member < loopMax; member++)
                                            {
                                                if (app.item_use_mode == 2)
                                                {
                                                    // selUse is moved to each member so the sprite at
                                                    // 151 lands on that member's row. Because usedNum
                                                    // only rises after the member loop, every healed
                                                    // member gets a sprite during the first unit and
                                                    // none during later units.
                                                    app.selUse = member;
                                                    target = app.scr_hensu[269 + member];
                                                }
                                                // chr_hp_get with 0 reads the maximum and with 1 the
                                                // current HP, as the comparisons below show.
                                                maxVal = chr_hp_get(app, target, 0);
                                                if (chr_hp_get(app, target, 1) < maxVal)
                                                {
                                                    // Members at 0 HP are skipped: the else branch below
                                                    // refuses them instead of reviving.
                                                    if (chr_hp_get(app, target, 1) > 0)
                                                    {
                                                        if (effectType == KEY_DIR_27)
                                                        {
                                                            addVal = maxVal >> 1;
                                                        }
                                                        else
                                                        {
                                                            // The table is indexed from 1, so effect type 1
                                                            // reads entry 0.
                                                            addVal = item_heal_hp_add_tbl[effectType - 1];
                                                        }
                                                        // HP is stored as two shorts at 278 + character * 2
                                                        // and changed through sint_add and sint_set; the add
                                                        // can overshoot and is clamped after, e.g. max 500,
                                                        // current 450, add 100 gives 550, then 500.
                                                        sint_add(app, app.scr_hensu, 278 + (target << 1), addVal);
                                                        if (chr_hp_get(app, target, 1) > maxVal)
                                                        {
                                                            sint_set(app, app.scr_hensu, 278 + (target << 1), maxVal);
                                                        }
                                                        // gchr_hp[0] takes the restored value so it matches
                                                        // the stored HP.
                                                        app.gchr_hp[0] = chr_hp_get(app, target, 1);
                                                        // Sound and the redraw bit are requested only during
                                                        // the first unit, so using 5 units plays one sound.
                                                        if (usedNum == 0)
                                                        {
                                                            app.cptDrw |= 2;
                                                            snd_req_sub(app, KEY_DIR_6, 1);
                                                            // (game_disp_width - 640) / 2 centres a 640-wide
                                                            // layout; 211 is the HP column and each slot row is
                                                            // 91 pixels down from 134. With width 960 and slot 1
                                                            // this gives x 371, y 225.
                                                            effect_request(241, (game_disp_width - 640) / 2 + 3 + 208, 134 + (app.selUse * 91), 0, 0);
                                                        }
                                                        healed++;
                                                    }
                                                    else if (healed == 0 && member == app.player_max - 1 || app.item_use_mode != 2)
                                                    {
                                                        // Reached when the member is down: in single-target
                                                        // modes any failure ends the use, in party mode only
                                                        // when the last slot is reached with no one healed
                                                        // this unit. The dialog appears only if no earlier
                                                        // unit worked, so using 3 units where the second
                                                        // fails still consumes 1.
                                                        if (usedNum == 0)
                                                        {
                                                            useOk = 0;
                                                            app.dialogFlg = 2;
                                                            if (japan)
                                                            {
                                                                dialog(app, "使用できません!");
                                                            }
                                                            else
                                                            {
                                                                dialog(app, "Cannot use!");
                                                            }
                                                        }
                                                        // stop carries the failure out of the member loop so
                                                        // the unit loop ends at 193 as well.
                                                        stop = 1;
                                                        break;
                                                    }
                                                }
                                                else if (healed == 0 && member == app.player_max - 1 || app.item_use_mode != 2)
                                                {
                                                    // Same rule as 157 for a member already at full HP,
                                                    // with the already-at-maximum message instead.
                                                    if (usedNum == 0)
                                                    {
                                                        useOk = 0;
                                                        app.dialogFlg = 2;
                                                        if (japan)
                                                        {
                                                            dialog(app, "すでに最大値です!");
                                                        }
                                                        else
                                                        {
                                                            dialog(app, "Already at max!");
                                                        }
                                                    }
                                                    stop = 1;
                                                    break;
                                                }
                                            }
                                            // After a failure no more units are tried, keeping
                                            // usedNum at the count that worked.
                                            if (stop != 0)
                                            {
                                                break;
                                            }
                                            // A unit in which nobody was healed is not counted and
                                            // so not consumed.
                                            if (healed != 0)
                                            {
                                                usedNum++;
                                            }
                                        }
                                    }
                                    else if (effectType <= 10 || effectType == KEY_DIR_29)
                                    {
                                        // SP restore covers effect types 6 to 10 and KEY_DIR_29
                                        // (half the maximum) with the same unit and member loops
                                        // as the HP branch. Here the down check comes first, so a
                                        // downed member gives the cannot-use message even if its
                                        // SP is not full.
                                        for (cnt = 0; cnt < useCount; cnt++)
                                        {
                                            healed = 0;
                                            loopMax = 1;
                                            if (app.item_use_mode == 2)
                                            {
                                                loopMax = app.player_max;
                                            }
                                            stop = 0;
                                            for (member = 0; member < loopMax; member++)
                                            {
                                                if (app.item_use_mode == 2)
                                                {
                                                    app.selUse = member;
                                                    target = app.scr_hensu[269 + member];
                                                }
                                                // SP can only be restored on members with HP above
                                                // 0.
                                                if (chr_hp_get(app, target, 1) > 0)
                                                {
                                                    // Maximum SP is the sum of the shorts at 290, 306
                                                    // and 294 + character, truncated to short; the same
                                                    // sum is used in the combined branch at 325.
                                                    maxVal = (short)(app.scr_hensu[290 + target] + app.scr_hensu[306 + target] + app.scr_hensu[294 + target]);
                                                    // Current SP is one short at 286 + character, unlike
                                                    // HP's two-short pair.
                                                    if (app.scr_hensu[286 + target] < maxVal)
                                                    {
                                                        if (effectType == KEY_DIR_29)
                                                        {
                                                            addVal = maxVal >> 1;
                                                        }
                                                        else
                                                        {
                                                            // The table is indexed from 6; an entry of -2 means
                                                            // restore to the maximum, so the clamp below then
                                                            // leaves SP exactly full.
                                                            addVal = item_heal_mp_add_tbl[effectType - 6];
                                                            if (addVal == -2)
                                                            {
                                                                addVal = maxVal;
                                                            }
                                                        }
                                                        // The add may overshoot before the clamp, e.g. max
                                                        // 120, current 100, add 50 gives 150, then 120.
                                                        app.scr_hensu[286 + target] += (short)addVal;
                                                        if (app.scr_hensu[286 + target] > maxVal)
                                                        {
                                                            app.scr_hensu[286 + target] = (short)maxVal;
                                                        }
                                                        if (usedNum == 0)
                                                        {
                                                            app.cptDrw |= 2;
                                                            snd_req_sub(app, KEY_DIR_6, 1);
                                                            // Same sprite rule as 151 but at x offset 355, the
                                                            // SP column.
                                                            effect_request(241, (game_disp_width - 640) / 2 + 3 + 352, 134 + (app.selUse * 91), 0, 0);
                                                        }
                                                        healed++;
                                                    }
                                                    else if (healed == 0 && member == app.player_max - 1 || app.item_use_mode != 2)
                                                    {
                                                        // Full-SP case: same stop rules as 157.
                                                        if (usedNum == 0)
                                                        {
                                                            useOk = 0;
                                                            app.dialogFlg = 2;
                                                            if (japan)
                                                            {
                                                                dialog(app, "すでに最大値です!");
                                                            }
                                                            else
                                                            {
                                                                dialog(app, "Already at max!");
                                                            }
                                                        }
                                                        stop = 1;
                                                        break;
                                                    }
                                                }
                                                else if (healed == 0 && member == app.player_max - 1 || app.item_use_mode != 2)
                                                {
                                                    // Down-member case: same stop rules as 157.
                                                    if (usedNum == 0)
                                                    {
                                                        useOk = 0;
                                                        app.dialogFlg = 2;
                                                        if (japan)
                                                        {
                                                            dialog(app, "使用できません!");
                                                        }
                                                        else
                                                        {
                                                            dialog(app, "Cannot use!");
                                                        }
                                                    }
                                                    stop = 1;
                                                    break;
                                                }
                                            }
                                            // As at 193, a failure ends all remaining units.
                                            if (stop != 0)
                                            {
                                                break;
                                            }
                                            if (healed != 0)
                                            {
                                                usedNum++;
                                            }
                                        }
                                    }
                                    else if (effectType <= 14)
                                    {
                                        // Combined HP and SP restore for effect types 11 to 14
                                        // works on the one target from 108 only; there is no
                                        // member loop here.
                                        for (cnt = 0; cnt < useCount; cnt++)
                                        {
                                            // A downed target gets the cannot-use path at 372 and
                                            // ends the loop.
                                            if (chr_hp_get(app, target, 1) > 0)
                                            {
                                                // useOk starts at 2 and loses 1 for each stat
                                                // already full, so 0 after both checks means neither
                                                // stat changed; HP full and SP not full leaves 1.
                                                useOk = 2;
                                                maxVal = chr_hp_get(app, target, 0);
                                                // HP part, with the same store and clamp as 141.
                                                if (chr_hp_get(app, target, 1) < maxVal)
                                                {
                                                    // Row 0 of item_heal_hmp_add_tbl holds HP amounts
                                                    // and row 1 SP amounts, both indexed by effectType -
                                                    // 11.
                                                    addVal = item_heal_hmp_add_tbl[0][effectType - 11];
                                                    sint_add(app, app.scr_hensu, 278 + (target << 1), addVal);
                                                    if (chr_hp_get(app, target, 1) > maxVal)
                                                    {
                                                        sint_set(app, app.scr_hensu, 278 + (target << 1), maxVal);
                                                    }
                                                    app.gchr_hp[0] = chr_hp_get(app, target, 1);
                                                    if (usedNum == 0)
                                                    {
                                                        // The HP sprite is requested only on the first unit.
                                                        effect_request(241, (game_disp_width - 640) / 2 + 3 + 208, 134 + (app.selUse * 91), 0, 0);
                                                    }
                                                }
                                                else
                                                {
                                                    useOk--;
                                                }
                                                // SP part, computed the same way as 223.
                                                maxVal = (short)(app.scr_hensu[290 + target] + app.scr_hensu[306 + target] + app.scr_hensu[294 + target]);
                                                if (app.scr_hensu[286 + target] < maxVal)
                                                {
                                                    // Same column as 309 in the SP row.
                                                    addVal = item_heal_hmp_add_tbl[1][effectType - 11];
                                                    app.scr_hensu[286 + target] += (short)addVal;
                                                    if (app.scr_hensu[286 + target] > maxVal)
                                                    {
                                                        app.scr_hensu[286 + target] = (short)maxVal;
                                                    }
                                                    if (usedNum == 0)
                                                    {
                                                        effect_request(241, (game_disp_width - 640) / 2 + 3 + 352, 134 + (app.selUse * 91), 0, 0);
                                                    }
                                                }
                                                else
                                                {
                                                    useOk--;
                                                }
                                                // At least one stat rose, so the unit counts.
                                                // usedNum is at most cnt here, which is below
                                                // useCount, so the sound and redraw are requested
                                                // for every counted unit.
                                                if (useOk != 0)
                                                {
                                                    useOk = 1;
                                                    if (usedNum < useCount)
                                                    {
                                                        app.cptDrw |= 2;
                                                        snd_req_sub(app, KEY_DIR_6, 1);
                                                    }
                                                    usedNum++;
                                                }
                                                else
                                                {
                                                    // Both stats were full: the dialog only on the first
                                                    // unit, then the loop ends. useOk is 0 at this point
                                                    // but 389 sets it back to 1 if earlier units worked.
                                                    if (usedNum == 0)
                                                    {
                                                        app.dialogFlg = 2;
                                                        if (japan)
                                                        {
                                                            dialog(app, "すでに最大値です!");
                                                        }
                                                        else
                                                        {
                                                            dialog(app, "Already at max!");
                                                        }
                                                    }
                                                    break;
                                                }
                                            }
                                            else
                                            {
                                                // Target down: cannot-use message only if nothing
                                                // was applied yet, then stop.
                                                if (usedNum == 0)
                                                {
                                                    useOk = 0;
                                                    if (japan)
                                                    {
                                                        dialog(app, "使用できません!");
                                                    }
                                                    else
                                                    {
                                                        dialog(app, "Cannot use!");
                                                    }
                                                }
                                                break;
                                            }
                                        }
                                        // Any applied unit makes the use succeed, whatever the
                                        // later units did.
                                        if (usedNum != 0)
                                        {
                                            useOk = 1;
                                        }
                                    }
                                    else if (effectType == KEY_DIR_3)
                                    {
                                        // Status cure for one status bit; the branch acts once
                                        // whatever useCount is, so at most one unit is consumed.
                                        // -513 clears bit 512 only.
                                        if ((app.scr_hensu[464 + target] & SYS_KEY_BUTTON_OFF) != 0)
                                        {
                                            //そのキャラクターの毒状態を解除する
                                            app.scr_hensu[464 + target] &= -513;
                                            // Sound, redraw and a dialog confirm the cure;
                                            // dialogFlg 2 is set before each dialog in this
                                            // branch.
                                            app.cptDrw |= 2;
                                            snd_req_sub(app, KEY_DIR_6, 1);
                                            app.dialogFlg = 2;
                                            if (japan)
                                            {
                                                dialog(app, "猛毒が回復しました");
                                            }
                                            else
                                            {
                                                dialog(app, "Poison cured!");
                                            }
                                            // One unit consumed on success; useOk stays 1.
                                            usedNum++;
                                        }
                                        else
                                        {
                                            useOk = 0;
                                            app.dialogFlg = 2;
                                            if (japan)
                                            {
                                                dialog(app, "使用できません!");
                                            }
                                            else
                                            {
                                                dialog(app, "Cannot use!");
                                            }
                                        }
                                    }
                                    else if (effectType == KEY_DIR_4)
                                    {
                                        // Same as 394 for the SYS_KEY_BUTTON_MOVE_END bit; -1025
                                        // clears bit 1024 only.
                                        if ((app.scr_hensu[464 + target] & SYS_KEY_BUTTON_MOVE_END) != 0)
                                        {
                                            //そのキャラクターの麻痺状態を解除する
                                            app.scr_hensu[464 + target] &= -1025;
                                            app.cptDrw |= 2;
                                            snd_req_sub(app, KEY_DIR_6, 1);
                                            app.dialogFlg = 2;
                                            if (japan)
                                            {
                                                dialog(app, "麻痺が回復しました");
                                            }
                                            else
                                            {
                                                dialog(app, "Paralysis cured!");
                                            }
                                            usedNum++;
                                        }
                                        else
                                        {
                                            useOk = 0;
                                            app.dialogFlg = 2;
                                            if (japan)
                                            {
                                                dialog(app, "使用できません!");
                                            }
                                            else
                                            {
                                                dialog(app, "Cannot use!");
                                            }
                                        }
                                    }
                                    else if (effectType == KEY_DIR_2)
                                    {
                                        // The test looks at the bits in 30208 (512, 1024, 4096,
                                        // 8192 and 16384), while the mask -32768 keeps only bit 15
                                        // and above, so every lower status bit is cleared, not
                                        // just those five. Bit 15 is the floating flag used at
                                        // 556, so it survives the cure.
                                        if ((app.scr_hensu[464 + target] & 30208) != 0)
                                        {
                                            //そのキャラクターの異常状態を解除する
                                            app.scr_hensu[464 + target] &= -32768;
                                            app.cptDrw |= 2;
                                            snd_req_sub(app, KEY_DIR_6, 1);
                                            app.dialogFlg = 2;
                                            if (japan)
                                            {
                                                dialog(app, "状態異常が回復しました");
                                            }
                                            else
                                            {
                                                dialog(app, "Abnormal status cured!");
                                            }
                                            usedNum++;
                                        }
                                        else
                                        {
                                            useOk = 0;
                                            app.dialogFlg = 2;
                                            if (japan)
                                            {
                                                dialog(app, "使用できません!");
                                            }
                                            else
                                            {
                                                dialog(app, "Cannot use!");
                                            }
                                        }
                                    }
                                    //アイテム効果　スキルゲージ回復
                                    else if (effectType >= KEY_SENSOR_INIT && effectType <= 58)
                                    {
                                        // Skill gauge restore for effect types KEY_SENSOR_INIT to
                                        // 58. The gauge is the short at 521 + character, capped at
                                        // 500, e.g. 420 + 100 gives 520 and is clamped to 500.
                                        for (cnt = 0; cnt < useCount; cnt++)
                                        {
                                            // Needs the target alive and a non-negative gauge; a
                                            // negative gauge is treated like a downed target.
                                            if (chr_hp_get(app, target, 1) > 0 && app.scr_hensu[521 + target] >= 0)
                                            {
                                                if (app.scr_hensu[521 + target] < 500)
                                                {
                                                    // The table is indexed from KEY_SENSOR_INIT, so the
                                                    // first gauge item reads entry 0.
                                                    addVal = item_skill_gage_add_tbl[effectType - KEY_SENSOR_INIT];
                                                    app.scr_hensu[521 + target] += (short)addVal;
                                                    if (app.scr_hensu[521 + target] > 500)
                                                    {
                                                        app.scr_hensu[521 + target] = 500;
                                                    }
                                                    if (usedNum == 0)
                                                    {
                                                        app.cptDrw |= 2;
                                                        snd_req_sub(app, KEY_DIR_6, 1);
                                                        // Gauge sprite sits at x offset 368 and y 104, above
                                                        // the HP and SP rows.
                                                        effect_request(241, (game_disp_width - 640) / 2 + 3 + 365, 104 + (app.selUse * 91), 0, 0);
                                                    }
                                                    usedNum++;
                                                }
                                                else
                                                {
                                                    // Gauge already full: message only on the first
                                                    // unit, then stop.
                                                    if (usedNum == 0)
                                                    {
                                                        useOk = 0;
                                                        app.dialogFlg = 2;
                                                        if (japan)
                                                        {
                                                            dialog(app, "すでに最大値です!");
                                                        }
                                                        else
                                                        {
                                                            dialog(app, "Already at max!");
                                                        }
                                                    }
                                                    break;
                                                }
                                            }
                                            else
                                            {
                                                // Down or negative gauge: cannot-use message only on
                                                // the first unit, then stop.
                                                if (usedNum == 0)
                                                {
                                                    useOk = 0;
                                                    app.dialogFlg = 2;
                                                    if (japan)
                                                    {
                                                        dialog(app, "使用できません!");
                                                    }
                                                    else
                                                    {
                                                        dialog(app, "Cannot use!");
                                                    }
                                                }
                                                break;
                                            }
                                        }
                                    }
                                    else if (effectType == KEY_DIR_ANA_ALL4)
                                    {
                                        //使用者が空中かどうかをトグルする
                                        if (chr_hp_get(app, target, 1) > 0)
                                        {
                                            // Toggles bit 15 (32768) of the status word; the |=
                                            // with -32768 on this short sets just that bit. The
                                            // short at 1135 + character is zeroed on both
                                            // transitions.
                                            if ((app.scr_hensu[464 + target] & 32768) == 0)
                                            {
                                                app.scr_hensu[464 + target] |= -32768;
                                                app.scr_hensu[1135 + target] = 0;
                                                app.cptDrw |= 2;
                                                snd_req_sub(app, KEY_DIR_6, 1);
                                                app.dialogFlg = 2;
                                                if (japan)
                                                {
                                                    dialog(app, "浮遊状態になりました");
                                                }
                                                else
                                                {
                                                    dialog(app, "Rose from the ground!");
                                                }
                                                usedNum++;
                                            }
                                            else if (fly_down_chk(app, btl_narabi_idx_get(app, target)) != 0)
                                            {
                                                // Landing needs fly_down_chk, given the member's
                                                // battle order index, to return non-zero; otherwise
                                                // the no-effect dialog is shown and nothing is
                                                // consumed. 32767 clears only bit 15.
                                                app.scr_hensu[464 + target] &= 32767;
                                                app.scr_hensu[1135 + target] = 0;
                                                app.cptDrw |= 2;
                                                snd_req_sub(app, KEY_DIR_6, 1);
                                                app.dialogFlg = 2;
                                                if (japan)
                                                {
                                                    dialog(app, "地上に降りました");
                                                }
                                                else
                                                {
                                                    dialog(app, "Returned to the ground!");
                                                }
                                                usedNum++;
                                            }
                                            else
                                            {
                                                useOk = 0;
                                                app.dialogFlg = 2;
                                                if (japan)
                                                {
                                                    dialog(app, "効果がありませんでした!");
                                                }
                                                else
                                                {
                                                    dialog(app, "No effect!");
                                                }
                                            }

                                        }
                                        else
                                        {
                                            // A downed member can neither rise nor land.
                                            useOk = 0;
                                            app.dialogFlg = 2;
                                            if (japan)
                                            {
                                                dialog(app, "使用できません!");
                                            }
                                            else
                                            {
                                                dialog(app, "Cannot use!");
                                            }
                                        }
                                    }
                                    else if (effectType == KEY_DIR_19)
                                    {
                                        // Effect KEY_DIR_19 has no target check: it writes script
                                        // variables 0, 3, 7, 645 and 646, closes the whole menu
                                        // (mnuFlg 0, soft keys cleared, map redraw) and counts one
                                        // unit, so 876 still consumes it even though the menu is
                                        // gone.
                                        app.scr_hensu[646] = 0;
                                        app.scr_hensu[645] = 200;
                                        snd_req_sub(app, KEY_DIR_6, 1);
                                        app.scr_hensu[3] = KEY_DIR_24;
                                        app.scr_hensu[0] = 1;
                                        app.map_rewrite_flg = 1;
                                        // Clearing mnuFlg here means the OR at 3079 adds nothing
                                        // to cptDrw this call.
                                        app.mnuFlg = 0;
                                        app.scr_hensu[7] = 0;
                                        app.sftKeyChg = 0;
                                        app.sftKeyChg2 = 0;
                                        app.not_flip_cnt = 2;
                                        usedNum++;
                                    }
                                    else if (effectType >= KEY_DIR_13 && effectType < KEY_DIR_19)
                                    {
                                        // Stat items use effect types KEY_DIR_13 up to, not
                                        // including, KEY_DIR_19; effectType - KEY_DIR_13 indexes
                                        // both get_stat and the six names at 705. Each unit rolls
                                        // a random increase.
                                        for (cnt = 0; cnt < useCount; cnt++)
                                        {
                                            if (chr_hp_get(app, target, 1) > 0)
                                            {
                                                // For a non-negative random value the default roll
                                                // is 1 to 3; KEY_DIR_13 rolls 10 to 16 and
                                                // KEY_DIR_14 rolls 8 to 14.
                                                addVal = (short)(NextRandom(app) % 3 + 1);
                                                if (effectType == KEY_DIR_13)
                                                {
                                                    addVal = (short)(NextRandom(app) % 7 + 10);
                                                }
                                                if (effectType == KEY_DIR_14)
                                                {
                                                    addVal = (short)(NextRandom(app) % 7 + 8);
                                                }
                                                // Cap tested before adding: 99999 for the KEY_DIR_13
                                                // stat, 9999 for all others.
                                                maxVal = 9999;
                                                if (effectType == KEY_DIR_13)
                                                {
                                                    maxVal = 99999;
                                                }
                                                else if (effectType == KEY_DIR_14)
                                                {
                                                    maxVal = 9999;
                                                }
                                                // The stat is read through get_stat with flag 0 and
                                                // truncated to short before the cap test.
                                                statVal = (short)get_stat(app, target, effectType - KEY_DIR_13, 0);
                                                if (statVal < maxVal)
                                                {
                                                    // Applied through stat_add_set; addTotal keeps the
                                                    // sum for the dialog.
                                                    stat_add_set(app, target, effectType - KEY_DIR_13, addVal, 1);
                                                    addTotal += addVal;
                                                    usedNum++;
                                                }
                                                else
                                                {
                                                    // The dialog needs both no successful unit and the
                                                    // last requested unit. With useCount above 1 a
                                                    // first-unit failure breaks out at cnt 0, so no
                                                    // dialog is shown and, with usedNum 0, nothing is
                                                    // consumed.
                                                    if (usedNum == 0 && cnt == useCount - 1)
                                                    {
                                                        useOk = 0;
                                                        app.dialogFlg = 2;
                                                        if (japan)
                                                        {
                                                            dialog(app, "すでに最大値です!");
                                                        }
                                                        else
                                                        {
                                                            dialog(app, "Already at max!");
                                                        }
                                                    }
                                                    break;
                                                }
                                            }
                                            else
                                            {
                                                // Same rule as 667 for a downed target.
                                                if (usedNum == 0 && cnt == useCount - 1)
                                                {
                                                    useOk = 0;
                                                    app.dialogFlg = 2;
                                                    if (japan)
                                                    {
                                                        dialog(app, "使用できません!");
                                                    }
                                                    else
                                                    {
                                                        dialog(app, "Cannot use!");
                                                    }
                                                }
                                                break;
                                            }
                                        }
                                        // One dialog sums all units: three units rolling 2, 3 and
                                        // 1 on STR read "STR increased by 6!".
                                        if (usedNum != 0)
                                        {
                                            string[] statNamesJp;
                                            string[] statNamesEn;
                                            statNamesJp = new string[]
                                            {
                        "MAXHP",
                        "MAXSP",
                        "STR",
                        "VIT",
                        "INT",
                        "SPD"
                                            };
                                            statNamesEn = new string[]
                                            {
                        "Max HP",
                        "Max SP",
                        "STR",
                        "VIT",
                        "INT",
                        "SPD"
                                            };
                                            app.cptDrw |= 2;
                                            snd_req_sub(app, KEY_DIR_6, 1);
                                            app.dialogFlg = 2;
                                            if (japan)
                                            {
                                                // The Japanese and English name tables have the same
                                                // order, so one index serves both.
                                                message = string.Format("{0}が{1}増加しました", statNamesJp[effectType - KEY_DIR_13], addTotal);
                                            }
                                            else
                                            {
                                                message = string.Format("{0} increased by {1}!", statNamesEn[effectType - KEY_DIR_13], addTotal);
                                            }
                                            dialog(app, message);
                                        }
                                    }
                                    else if (effectType == KEY_DIR_22)
                                    {
                                        // Effect KEY_DIR_22 closes the menu and writes the same
                                        // script variables as 621, whether or not the use
                                        // succeeds.
                                        app.scr_hensu[3] = KEY_DIR_20;
                                        app.scr_hensu[0] = 1;
                                        app.map_rewrite_flg = 1;
                                        app.mnuFlg = 0;
                                        app.scr_hensu[7] = 0;
                                        app.sftKeyChg = 0;
                                        app.sftKeyChg2 = 0;
                                        app.not_flip_cnt = 2;
                                        // A negative first entry of map_escape_tbl for the current
                                        // map (scr_hensu[229]) blocks the use: scr_hensu[233] is
                                        // set to 2 if it was 0, and the item is not consumed.
                                        if (map_escape_tbl[app.scr_hensu[229]][0] < 0)
                                        {
                                            if (app.scr_hensu[233] == 0)
                                            {
                                                app.scr_hensu[233] = 2;
                                            }
                                            useOk = 0;
                                        }
                                        // Reset here because the menu has already been closed
                                        // above.
                                        app.item_use_mode = 0;
                                        // Success needs scr_hensu[233] to be 0, either on entry or
                                        // after the block above left it alone; only then is
                                        // ply_atr_now_eve cleared and one unit counted.
                                        if (app.scr_hensu[233] == 0)
                                        {
                                            app.ply_atr_now_eve = -1;
                                            usedNum++;
                                        }
                                        else
                                        {
                                            useOk = 0;
                                        }
                                    }
                                    else if (effectType == KEY_DIR_23)
                                    {
                                        // Effect KEY_DIR_23 counts unopened chests on the current
                                        // map; its result code goes into scr_hensu[644] and picks
                                        // the message.
                                        cnt = 0;
                                        // A map with no chests gets code 10.
                                        boxMax = map_item_max_get(app, app.scr_hensu[229]);
                                        if (boxMax == 0)
                                        {
                                            app.scr_hensu[644] = 10;
                                        }
                                        else
                                        {
                                            // The two shorts at 557 + scr_hensu[267] * 2 form one
                                            // 32-bit set of opened flags: the second short is
                                            // shifted left by KEY_DIR_3 and masked to the upper 16
                                            // bits (4294901760), the first kept in the lower 16
                                            // bits (65535).
                                            boxBits = (int)((app.scr_hensu[557 + app.scr_hensu[267] * 2 + 1] << KEY_DIR_3) & 4294901760L | app.scr_hensu[557 + app.scr_hensu[267] * 2] & 65535);
                                            // Counts chests whose tbox_map_idx_tbl entry is the
                                            // current map and whose bit in boxBits is set.
                                            for (idx = 0; idx < KEY_DIR_19; idx++)
                                            {
                                                if (app.tbox_map_idx_tbl[idx] == app.scr_hensu[229] && (boxBits & (1 << idx)) != 0)
                                                {
                                                    cnt++;
                                                }
                                            }
                                            // Remaining chests are boxMax minus the opened ones
                                            // found, e.g. 5 on the map and 3 bits set leaves 2,
                                            // stored for the dialog.
                                            if (boxMax - cnt > 0)
                                            {
                                                app.code_put_work[0] = boxMax - cnt;
                                                app.scr_hensu[644] = KEY_DIR_17;
                                            }
                                            else
                                            {
                                                app.scr_hensu[644] = KEY_DIR_7;
                                            }
                                        }
                                        // dialogFlg is set for all the outcomes below.
                                        app.dialogFlg = 2;
                                        int msgType = 0;
                                        // Code KEY_DIR_27 refuses use and consumes nothing.
                                        if (app.scr_hensu[644] == KEY_DIR_27)
                                        {
                                            useOk = 0;
                                            if (japan)
                                            {
                                                dialog(app, "ここでは使えません!");
                                            }
                                            else
                                            {
                                                dialog(app, "Cannot use here!");
                                            }
                                        }
                                        else
                                        {
                                            // Any code other than KEY_DIR_7 and KEY_DIR_17 leaves
                                            // msgType 0, which shows the no-chest message.
                                            if (app.scr_hensu[644] == KEY_DIR_7)
                                            {
                                                msgType = 3;
                                            }
                                            else if (app.scr_hensu[644] == KEY_DIR_17)
                                            {
                                                msgType = 4;
                                            }
                                            if (msgType == 0)
                                            {
                                                if (japan)
                                                {
                                                    dialog(app, "ここには､宝箱はありません･･");
                                                }
                                                else
                                                {
                                                    dialog(app, "There are no treasure chests here...");
                                                }
                                            }
                                            else if (msgType == 3)
                                            {
                                                if (japan)
                                                {
                                                    dialog(app, "ここの宝箱は全て収集済みです!");
                                                }
                                                else
                                                {
                                                    dialog(app, "All treasure chests here have been opened!");
                                                }
                                            }
                                            else if (msgType == 4)
                                            {
                                                if (japan)
                                                {
                                                    // The count goes into diaSubStr and the dialog gets
                                                    // the leading text, e.g. "There are " plus "2
                                                    // unopened treasure chests!".
                                                    app.diaSubStr = string.Format("{0}個あります!", app.code_put_work[0]);
                                                    dialog(app, "ここには､開けていない宝箱が");
                                                }
                                                else
                                                {
                                                    app.diaSubStr = string.Format("{0} unopened treasure chests!", app.code_put_work[0]);
                                                    dialog(app, "There are ");
                                                }
                                            }
                                            // Every outcome except code KEY_DIR_27 consumes one
                                            // unit.
                                            usedNum++;
                                        }
                                    }
                                }
                                else
                                {
                                    // Reached for items without the KEY_DIR_3 flag.
                                    useOk = 0;
                                    if (japan)
                                    {
                                        dialog(app, "使えません");
                                    }
                                    else
                                    {
                                        dialog(app, "Cannot use!");
                                    }
                                }
                            }
                            else if (app.selUse != 0)
                            {
                                // In mode 4 only slot 0 keeps useOk at 1; with usedNum still 0
                                // nothing is consumed either way.
                                useOk = 0;
                            }
                            // Consumption is skipped when every attempt failed.
                            if (useOk != 0)
                            {
                                // Units may be consumed only when flag KEY_DIR_19 is clear or
                                // USER_KEY_BUTTON_MAX is set; otherwise only the cannot-discard
                                // message appears.
                                if ((itemFlags & KEY_DIR_19) == 0 || (itemFlags & USER_KEY_BUTTON_MAX) != 0)
                                {
                                    // item_chk and item_reset run once per counted unit, so using
                                    // 3 units makes three calls.
                                    for (cnt = 0; cnt < usedNum; cnt++)
                                    {
                                        item_chk(app, app.have_item_list[app.itemIdx], 0);
                                        // When the held count reaches 0 for a restore item (effect
                                        // type up to 14, or the gauge range), the countdown at 63
                                        // starts and leaves target selection after 8 calls; other
                                        // effect types set no countdown.
                                        if (get_have_item_num(app, app.have_item_list[app.itemIdx], 0) == 0)
                                        {
                                            if (effectType <= 14 || effectType >= KEY_SENSOR_INIT && effectType <= 58)
                                            {
                                                app.use_item_time = 8;
                                            }
                                        }
                                        // item_reset runs after each unit, not only the last.
                                        item_reset(app, 3, 2);
                                    }
                                }
                                else if (japan)
                                {
                                    dialog(app, "捨てられません");
                                }
                                else
                                {
                                    dialog(app, "Cannot discard!");
                                }
                            }
                        }
                        else
                        {
                            // Cancel: clears use state and bit 128 (-129) and removes any sprites,
                            // returning to the item list.
                            snd_req_sub(app, KEY_DIR_4, 1);
                            app.use_item_num = -1;
                            app.use_item_chr = -1;
                            app.use_item_time = 0;
                            app.item_use_mode = 0;
                            // Only bit 128 is cleared here, unlike the -8321 mask used after the
                            // countdown.
                            app.mnuFlg &= -129;
                            efe_all_reset(0, 0);
                        }
                        // Redraw bit 2 is requested after any use or cancel.
                        app.cptDrw |= 2;
                    }
                    else
                    {
                        // No confirm or cancel key: sel_ctrl moves the member cursor and returns
                        // the new slot.
                        app.selUse = sel_ctrl(app);
                    }
                }
            }
            else
            {
                // Bit 1048576 is world-map jump mode, set at 1795 when a KEY_DIR_25 item passes
                // btl_tereport_chk.
                if ((app.mnuFlg & 1048576) != 0)
                {
                    // efe_draw_flg 0 means no transition effect is playing, so input is read;
                    // otherwise the else at 1016 runs the effect.
                    if (app.efe_draw_flg == 0)
                    {
                        // map_jump_flg is the step: 0 browsing destinations, 1 yes/no question, 2
                        // jump committed with the effect started.
                        if (app.map_jump_flg == 0)
                        {
                            // Moves itemIdx over the destination list built for the map view.
                            app.itemIdx = item_list_ctrl(app, app.itemIdx, app.itemIdxSta, 0, 4);
                        }
                        else if ((app.joyCnt & 1225L) == 0L && (app.joyTrg & 25165824L) != 0L)
                        {
                            // Touch on the yes/no keys (mask 25165824) picks the answer offset by
                            // menu_idx_start and sets the _KEY_DIR_SELECT bit so the block below
                            // treats it as a confirm in this call.
                            idx = app.menu_idx_start + get_sc_key_idx(app.joyTrg & 25165824L);
                            app.selAsk = idx;
                            sel_ctrl_init(app, 1, app.selAsk, 2);
                            app.joyTrg |= _KEY_DIR_SELECT;
                        }
                        // Confirm acts on the question (step 1) or opens it (step 0).
                        if ((app.joyTrg & _KEY_DIR_SELECT) != 0L)
                        {
                            if (app.map_jump_flg == 1)
                            {
                                snd_req_sub(app, KEY_DIR_4, 1);
                                // Answer 0 commits the jump: step 2 and effect 14 start, and the
                                // effect end at 1017 performs the warp.
                                if (app.selAsk == 0)
                                {
                                    // From here efe_draw_flg becomes non-zero, so input stops
                                    // until the effect ends.
                                    app.map_jump_flg++;
                                    efe_set(app, 14, 10, 0, 0, 0);
                                    app.sftKeyChg = 0;
                                    app.sftKeyChg2 = 0;
                                    // From the item menu item_chk is called with item number
                                    // KEY_DIR_13; from any other entry the counter 652 is
                                    // increased instead.
                                    if ((app.mnuFlg & KEY_DIR_3) != 0 && app.selMnu == 0)
                                    {
                                        item_chk(app, KEY_DIR_13, 0);
                                    }
                                    else
                                    {
                                        Update_Counter(app, 652, 1);
                                    }
                                    // Clears both target-selection bits (the complement of 8320)
                                    // so the menu does not resume a use after the warp.
                                    app.mnuFlg &= -8321;
                                    app.item_use_mode = 0;
                                }
                                else
                                {
                                    app.map_jump_flg--;
                                }
                            }
                            else
                            {
                                // From browsing, confirm opens the question with the cursor on
                                // answer 1.
                                app.selAsk = 1;
                                snd_req_sub(app, KEY_DIR_4, 1);
                                sel_ctrl_init(app, 1, 1, 2);
                                app.map_jump_flg++;
                            }
                        }
                        else if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L)
                        {
                            // Cancel steps back one stage; going below browsing leaves the world
                            // map entirely.
                            snd_req_sub(app, KEY_DIR_4, 1);
                            app.map_jump_flg--;
                            // Leaving restores the list position saved at 1792 and clears the
                            // world-map bit (-1048577).
                            if (app.map_jump_flg < 0)
                            {
                                app.map_jump_flg = 0;
                                app.mnuFlg &= -1048577;
                                app.have_item_list_max = 0;
                                app.itemIdx = app.itemIdxKeep;
                                app.itemIdxSta = app.itemIdxStaKeep;
                                // Bit 8192 set means the jump was started from the skill menu, so
                                // the skill list is rebuilt instead of the item list.
                                if ((app.mnuFlg & 8192) != 0)
                                {
                                    app.sftKeyChg2 = 0;
                                    // In skill mode the list is rebuilt from the member's own
                                    // entries, keeping only non-negative values.
                                    for (idx = 0; idx < app.scr_hensu[1289 + app.scr_hensu[269 + app.show_chr]]; idx++)
                                    {
                                        // Each character's entries form a block of 94 shorts from
                                        // 1293, with the count at 1289 + character; character 2's
                                        // block starts at 1481.
                                        if (app.scr_hensu[1293 + idx + app.scr_hensu[269 + app.show_chr] * 94] >= 0)
                                        {
                                            app.have_item_list_idx[app.have_item_list_max] = (short)idx;
                                            app.have_item_list[app.have_item_list_max++] = app.scr_hensu[1293 + idx + app.scr_hensu[269 + app.show_chr] * 94];
                                        }
                                    }
                                }
                                else
                                {
                                    // The item path rebuilds the list with kind 0 and restores
                                    // label 14.
                                    app.sftKeyChg2 = 14;
                                    item_list_make(app, 0);
                                }
                            }
                        }
                        else if (app.map_jump_flg == 1)
                        {
                            // While the question is open, sel_ctrl moves between the answers.
                            app.selAsk = sel_ctrl(app);
                        }
                        else if (app.map_jump_flg == 0 && drag_button_stat_chk(0) == 0)
                        {
                            // List cursor keys are read only while no drag gesture is active.
                            item_csr_ctrl(app, 4, app.have_item_list_max, 1);
                            drag_button_idx_chk(0, app.itemIdxSta);
                            sbar_key_chk(app);
                        }
                    }
                    else
                    {
                        // disp_efe_ctrl advances the transition; bit 128 of efe_draw_flg marks its
                        // end, when the warp is set up.
                        disp_efe_ctrl(app);
                        // The warp fields below are read by game phase 11, set here together with
                        // sync_time.
                        if ((app.efe_draw_flg & 128) != 0)
                        {
                            // map_jump_flg is reset first so the menu starts clean on return.
                            app.map_jump_flg = 0;
                            image_delete(app, 1);
                            app.sync_time = KEY_DIR_ALL;
                            app.gamPha = 11;
                            // Destination tile coordinates from map_jump_pos_tbl are scaled by
                            // KEY_DIR_27 to positions; map 0, facing 3.
                            app.worpPosX = map_jump_pos_tbl[app.have_item_list[app.itemIdx]][0] * KEY_DIR_27;
                            app.worpPosY = map_jump_pos_tbl[app.have_item_list[app.itemIdx]][1] * KEY_DIR_27;
                            app.worpMuki = 3;
                            app.worpMap = 0;
                            app.scr_hensu[267] = 0;
                            app.scr_hensu[229] = 0;
                            app.worpFlg = 2;
                            app.scr_hensu[6] = 6;
                            app.map_rewrite_flg = 1;
                            app.map_reload_flg = 1;
                            efe_set(app, KEY_DIR_0, 10, 0, 0, 0);
                            app.map_effect_mode = 2;
                            // When scr_flg[KEY_SENSOR_INIT] or scr_flg[KEY_DIR_24] is set, the
                            // ship moves to its own table position; scr_hensu 222/223, gchr slot 1
                            // and gchr slot 0 all get the same scaled value.
                            if (app.scr_flg[KEY_SENSOR_INIT] != 0 || app.scr_flg[KEY_DIR_24] != 0)
                            {
                                app.scr_flg[KEY_DIR_26] = 3;
                                app.scr_flg[KEY_SENSOR_INIT] = 1;
                                app.scr_hensu[222] = app.gchr_x[1] = app.gchr_x[0] = (short)(ship_jump_pos_tbl[app.have_item_list[app.itemIdx]][0] * KEY_DIR_27);
                                app.scr_hensu[223] = app.gchr_y[1] = app.gchr_y[0] = (short)(ship_jump_pos_tbl[app.have_item_list[app.itemIdx]][1] * KEY_DIR_27);
                            }
                            // The airship test runs after the ship one and also writes gchr slot
                            // 0, so when both apply the airship position is the one left in slot
                            // 0.
                            if (app.scr_flg[58] != 0 || app.scr_flg[KEY_DIR_24] == 2)
                            {
                                app.air_ship_addy = 0;
                                app.air_ship_ofy = 0;
                                app.scr_flg[KEY_DIR_27] = 3;
                                app.scr_flg[58] = 1;
                                app.scr_hensu[93] = app.gchr_x[2] = app.gchr_x[0] = (short)(air_ship_jump_pos_tbl[app.have_item_list[app.itemIdx]][0] * KEY_DIR_27);
                                app.scr_hensu[94] = app.gchr_y[2] = app.gchr_y[0] = (short)(air_ship_jump_pos_tbl[app.have_item_list[app.itemIdx]][1] * KEY_DIR_27);
                            }
                            // scr_flg[KEY_DIR_24] is cleared only after both tests above have read
                            // it.
                            app.scr_flg[KEY_DIR_24] = 0;
                            // After rebuilding the full list (kind -1), each held item's bit item
                            // + 1 is set in the KEY_DIR_7-wide bit array at 408; the same marking
                            // runs at 1723.
                            item_list_make(app, -1);
                            for (idx = 0; idx < app.have_item_list_max; idx++)
                            {
                                if (sint_bit_get(app, app.scr_hensu, 408, KEY_DIR_7, app.have_item_list[idx] + 1) == 0)
                                {
                                    sint_bit_set(app, app.scr_hensu, 408, KEY_DIR_7, app.have_item_list[idx] + 1, 1);
                                }
                            }
                        }
                        else
                        {
                            // Effect still running: draw its next step.
                            efe_draw(app);
                        }
                    }
                }
                else if ((app.mnuFlg & 8192) != 0)
                {
                    // Bit 8192 is skill target selection, entered at 2116; the countdown works
                    // like 63 but keeps use_item_num.
                    if (app.use_item_time != 0)
                    {
                        // A negative value is never decremented and keeps input blocked, as at 63.
                        if (app.use_item_time > 0)
                        {
                            app.use_item_time--;
                            if (app.use_item_time == 0)
                            {
                                // Leaves both target modes when the countdown ends.
                                app.mnuFlg &= -8321;
                                app.use_item_chr = -1;
                                app.item_use_mode = 0;
                                efe_all_reset(0, 0);
                            }
                        }
                    }
                    else
                    {
                        // Touch on a member key selects that slot and sets the _KEY_DIR_SELECT bit
                        // so it is applied in this call.
                        if ((app.joyCnt & 1225L) == 0L && (app.joyTrg & 125829120L) != 0L)
                        {
                            idx = get_sc_key_idx(app.joyTrg & 125829120L);
                            app.selUse = idx;
                            sel_ctrl_init(app, 0, app.selUse, app.player_max);
                            // The forced bit lets the 1280 test below catch a touch.
                            app.joyTrg |= _KEY_DIR_SELECT;
                        }
                        // 1280 is 256 and 1024; within it _KEY_DIR_SELECT applies the skill and
                        // _KEY_DIR_SOFT1 leaves the mode, each tested separately.
                        if ((app.joyTrg & 1280L) != 0L)
                        {
                            snd_req_sub(app, KEY_DIR_4, 1);
                            // The SP cost and heal amount are computed before any member is
                            // touched.
                            if ((app.joyTrg & _KEY_DIR_SELECT) != 0L)
                            {
                                // Columns of skill_data_tbl used here: 0 for the cost lookup, 2
                                // the kind (9 allows targets), 3 single (0) or party, 8 the effect
                                // code.
                                int skillNo = app.have_item_list[app.itemIdx];
                                int skillKind = skill_data_tbl[skillNo][2];
                                int skillEffect = skill_data_tbl[skillNo][8];
                                // The cost uses the caster's battle order index from
                                // btl_narabi_idx_get.
                                int spCost = ace_shouhi_sp_get(app, btl_narabi_idx_get(app, app.use_item_chr), skill_data_tbl[skillNo][0], skillNo);
                                // The heal amount comes from the caster's maximum HP through
                                // heel_hp_damage_get, and one value is used for every target.
                                int healAmount = heel_hp_damage_get(app, chr_hp_get(app, app.use_item_chr, 0), skillNo);
                                int endIdx;
                                int maxHp;
                                // Kind 9 acts on the selected slot or, when column 3 is non-zero,
                                // on every slot; any other kind acts on slot 0 only.
                                if (skillKind == 9)
                                {
                                    if (skill_data_tbl[skillNo][3] == 0)
                                    {
                                        target = app.selUse;
                                        endIdx = target + 1;
                                    }
                                    else
                                    {
                                        target = 0;
                                        endIdx = app.player_max;
                                    }
                                }
                                else
                                {
                                    target = 0;
                                    endIdx = 1;
                                }
                                // changed counts members affected; zero means no SP is spent.
                                int changed = 0;
                                for (idx = target; idx < endIdx; idx++)
                                {
                                    chrNo = app.scr_hensu[269 + idx];
                                    //スキル効果　状態異常回復
                                    if (skillEffect == KEY_DIR_4)
                                    {
                                        // Same test and mask as the item cure at 460.
                                        if ((app.scr_hensu[464 + chrNo] & 30208) != 0)
                                        {
                                            app.scr_hensu[464 + chrNo] &= -32768;
                                            changed++;
                                        }
                                    }
                                    //スキル効果 浮遊状態へ変化
                                    else if (skillEffect == 133)
                                    {
                                        // Same toggle as the item at 556, counted once per member
                                        // that rose or landed.
                                        if ((app.scr_hensu[464 + chrNo] & 32768) == 0)
                                        {
                                            app.scr_hensu[464 + chrNo] |= -32768;
                                            app.scr_hensu[1135 + chrNo] = 0;
                                            changed++;
                                        }
                                        else if (fly_down_chk(app, btl_narabi_idx_get(app, chrNo)) != 0)
                                        {
                                            app.scr_hensu[464 + chrNo] &= 32767;
                                            app.scr_hensu[1135 + chrNo] = 0;
                                            changed++;
                                        }

                                    }
                                    else if (chr_hp_get(app, chrNo, 1) > 0)
                                    {
                                        // The heal target is capped at 99999 even when the maximum
                                        // is higher, e.g. max 120000 heals only to 99999.
                                        maxHp = chr_hp_get(app, chrNo, 0);
                                        if (maxHp > 99999)
                                        {
                                            maxHp = 99999;
                                        }
                                        // Only members below that cap are healed, and the add is
                                        // clamped like the item heal.
                                        if (chr_hp_get(app, chrNo, 1) < maxHp)
                                        {
                                            sint_add(app, app.scr_hensu, 278 + (chrNo << 1), healAmount);
                                            if (chr_hp_get(app, chrNo, 1) > maxHp)
                                            {
                                                sint_set(app, app.scr_hensu, 278 + (chrNo << 1), maxHp);
                                            }
                                            changed++;
                                            effect_request(241, (game_disp_width - 640) / 2 + 3 + 208, 134 + (app.selUse * 91), 0, 0);
                                        }
                                    }
                                }
                                app.cptDrw |= 2;
                                // No member changed: cure or float skills report cannot-use, heals
                                // report already-at-maximum; SP is not deducted.
                                if (changed == 0)
                                {
                                    if (skillEffect == 133 || skillEffect == KEY_DIR_4)
                                    {
                                        if (japan)
                                        {
                                            dialog(app, "使用できません!");
                                        }
                                        else
                                        {
                                            dialog(app, "Cannot use!");
                                        }
                                    }
                                    else if (japan)
                                    {
                                        dialog(app, "すでに最大値です!");
                                    }
                                    else
                                    {
                                        dialog(app, "Already at max!");
                                    }
                                }
                                else
                                {
                                    // On success counter 652 is increased and the cure or float
                                    // message is shown; heals show no dialog.
                                    snd_req_sub(app, KEY_DIR_6, 1);
                                    Update_Counter(app, 652, 1);
                                    //スキル効果　状態異常回復
                                    if (skillEffect == KEY_DIR_4)
                                    {
                                        if (japan)
                                        {
                                            dialog(app, "状態異常が回復しました");
                                        }
                                        else
                                        {
                                            dialog(app, "Abnormal status cured!");
                                        }
                                    }
                                    //スキル効果 浮遊状態へ変化
                                    else if (skillEffect == 133)
                                    {
                                        if (japan)
                                        {
                                            dialog(app, "浮遊状態が変化しました");
                                        }
                                        else
                                        {
                                            dialog(app, "Float status changed!");
                                        }
                                    }
                                    // The cost is taken once from the shown member, whatever the
                                    // number of targets. If what is left is below the cost the
                                    // countdown starts, e.g. SP 30 and cost 12 leave 18, the next
                                    // use leaves 6 and starts it.
                                    app.scr_hensu[286 + app.scr_hensu[269 + app.show_chr]] -= (short)spCost;
                                    if (app.scr_hensu[286 + app.scr_hensu[269 + app.show_chr]] < spCost)
                                    {
                                        app.use_item_time = 8;
                                    }
                                }
                            }
                            // Cancel clears bit 8192 (-8193) and returns to member selection.
                            if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L)
                            {
                                app.mnuFlg &= -8193;
                                app.show_chr_sel = 1;
                                app.item_use_mode = 0;
                                efe_all_reset(0, 0);
                            }
                            app.cptDrw |= 2;
                        }
                        else
                        {
                            app.selUse = sel_ctrl(app);
                        }
                    }
                }
                else if ((app.mnuFlg & 524288) != 0)
                {
                    // Bit 524288 is the auto-equip question set at 2388: selAsk 1 asks which
                    // choice (selOdr 0 or 1), selAsk 2 is the follow-up step, 0 leaves the member
                    // cursor active.
                    int keyHit = 0;
                    // Touch answers are read only while the question is shown.
                    if (app.selAsk == 1 && (app.joyCnt & 1225L) == 0L && (app.joyTrg & 25165824L) != 0L)
                    {
                        idx = app.menu_idx_start + get_sc_key_idx(app.joyTrg & 25165824L);
                        app.selOdr = (sbyte)idx;
                        keyHit = 1;
                    }
                    // 33555712 is 33554432 plus 256 and 1024; the inner test drops 256, so 256
                    // alone reaches the _KEY_DIR_SOFT1 check at 1292.
                    if ((app.joyTrg & 33555712L) != 0L || keyHit == 1)
                    {
                        snd_req_sub(app, KEY_DIR_4, 1);
                        if ((app.joyTrg & 33555456L) != 0L || keyHit == 1)
                        {
                            if (app.selAsk == 1)
                            {
                                // A non-zero choice applies saikyou_soubi_set to every party
                                // member, building each one's list with soubi_list_set_sub first;
                                // choice 0 does only the shown member. The shown member's list is
                                // rebuilt afterwards in both cases.
                                if (app.selOdr != 0)
                                {
                                    // The loop runs over player_num_get, not player_max.
                                    for (idx = 0; idx < player_num_get(app); idx++)
                                    {
                                        chrNo = app.scr_hensu[269 + idx];
                                        soubi_list_set_sub(app, chrNo, app.selEqu);
                                        saikyou_soubi_set(app, chrNo);
                                    }
                                    soubi_list_set(app, app.scr_hensu[269 + app.show_chr], app.selEqu);
                                }
                                else
                                {
                                    chrNo = app.scr_hensu[269 + app.show_chr];
                                    soubi_list_set(app, chrNo, app.selEqu);
                                    saikyou_soubi_set(app, chrNo);
                                    soubi_list_set(app, chrNo, app.selEqu);
                                }
                                // The next confirm takes the selAsk 2 step and closes the
                                // question.
                                app.selAsk = 2;
                            }
                            else if (app.selAsk == 2)
                            {
                                // Closing puts the slot cursor back on selEqu and clears bit
                                // 524288 (-524289).
                                sel_ctrl_sub_init(app, 2, app.selEqu, 4, 2, 2);
                                snd_req_sub(app, KEY_DIR_4, 1);
                                app.mnuFlg &= -524289;
                                app.selAsk = 0;
                                app.selOdr = 0;
                                app.sftKeyChg2 = KEY_DIR_8;
                                app.itemIdx = 0;
                                app.itemIdxSta = 0;
                                app.item_use_mode = 0;
                            }
                        }
                        else if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L)
                        {
                            // Cancel clears the bit without changing selAsk and relabels soft key
                            // 1.
                            app.mnuFlg &= -524289;
                            app.sftKeyChg2 = KEY_DIR_8;
                            if (japan)
                            {
                                _setSoftLabel(app, 1, "最強");
                            }
                            else
                            {
                                _setSoftLabel(app, 1, "Strongest");
                            }
                            sel_ctrl_sub_init(app, 2, app.selEqu, 4, 2, 2);
                        }
                        app.cptDrw |= 2;
                    }
                    else if (app.selAsk == 0)
                    {
                        // With no question shown the member cursor is moved.
                        app.selUse = sel_ctrl(app);
                    }
                    else if ((app.joyTrg & 192L) != 0L && app.selAsk == 1)
                    {
                        // 192 holds 64 and 128; either key flips the choice, since (selOdr + 1) &
                        // 1 turns 0 into 1 and 1 into 0.
                        snd_req_sub(app, KEY_DIR_3, 1);
                        app.selOdr = app.selOdr + 1 & 1;
                    }
                }
                else if ((app.mnuFlg & SYS_KEY_BUTTON_ON) != 0)
                {
                    // The SYS_KEY_BUTTON_ON bit is the rebuild question opened at 1992 or 2298
                    // with selOdr 1; selOdr 2 means the rebuild has run and any key in 8389632
                    // (8388608 plus 1024) closes it.
                    if (app.selOdr == 2)
                    {
                        // Closing also ends the reorder (item_chg_flg 0) and clears bit 256
                        // (-257).
                        if ((app.joyTrg & 8389632L) != 0L)
                        {
                            snd_req_sub(app, KEY_DIR_4, 1);
                            app.mnuFlg &= -257;
                            app.sftKeyChg = 3;
                            app.sftKeyChg2 = KEY_DIR_2;
                            app.selOdr = 0;
                            app.item_chg_flg = 0;
                            app.item_chg_sel = -1;
                            app.sftKeyChg2 = 14;
                        }
                    }
                    else
                    {
                        int keyHit = 0;
                        // Touch picks the answer offset by menu_idx_start and counts as a confirm.
                        if ((app.joyCnt & 1225L) == 0L && (app.joyTrg & 25165824L) != 0L)
                        {
                            idx = app.menu_idx_start + get_sc_key_idx(app.joyTrg & 25165824L);
                            app.selOdr = idx;
                            sel_ctrl_init(app, 1, app.selOdr, 2);
                            keyHit = 1;
                        }
                        if ((app.joyTrg & _KEY_DIR_SELECT) != 0L || keyHit == 1)
                        {
                            snd_req_sub(app, KEY_DIR_4, 1);
                            // Answer 0 rebuilds the list from scratch and sets selOdr 2 so the
                            // next call waits at 1320; answer 1 only closes the question.
                            if (app.selOdr == 0)
                            {
                                app.have_item_list_max = 0;
                                app.itemIdxSta = 0;
                                app.itemIdx = 0;
                                if (app.selMnu == 0)
                                {
                                    // Item menu: have_item_list_init and item_list_make(0) rebuild
                                    // the list, and the drag area is set up again for the new
                                    // count.
                                    have_item_list_init(app);
                                    item_list_make(app, 0);
                                    drag_button_init(0, 1, 272, 79, app.have_item_list_max, 3, 2, null);
                                    drag_area_set(0, (game_disp_width - 640) / 2 + KEY_DIR_ANA_ALL2, KEY_DIR_22, 544, 416, key_area_tbl2, 0, KEY_DIR_ANA_ALL);
                                    drag_button_idx_chk(0, app.itemIdxSta);
                                }
                                else
                                {
                                    // Skill menu: the shown member's list is rebuilt and filled
                                    // with magic_list_set for the selected group's attribute.
                                    chrNo = app.scr_hensu[269 + app.show_chr];
                                    have_skill_list_init(app, chrNo);
                                    magic_list_set(app, chrNo, app.use_zoku_tbl[app.selGrp], 0);
                                }
                                // The first soft label is hidden while the result is shown.
                                app.sftKeyChg = 0;
                                app.selOdr = 2;
                            }
                            else
                            {
                                // Answer 1 clears the question bit and keeps the reorder mode
                                // open.
                                app.mnuFlg &= -257;
                                app.sftKeyChg2 = KEY_DIR_2;
                            }
                        }
                        else if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L)
                        {
                            // Cancel behaves like answer 1.
                            snd_req_sub(app, KEY_DIR_4, 1);
                            app.mnuFlg &= -257;
                            app.sftKeyChg2 = KEY_DIR_2;

                        }
                        else
                        {
                            // Otherwise the answer cursor moves.
                            app.selOdr = sel_ctrl(app);
                        }
                    }
                }
                else
                {
                    // Bit 32768 is the detail list, opened from several menus (1857, 2074, 2140,
                    // 2484); cancel backs out one level at a time.
                    if ((app.mnuFlg & 32768) != 0)
                    {
                        // chrNo is the shown member's character number, used by every step below.
                        chrNo = app.scr_hensu[269 + app.show_chr];
                        // Cancel levels, tested in order: the selEqu 2 sub-list of menu 3, the
                        // selJyu sub-list, leaving the detail list, and lastly the selSys 1
                        // sub-list back to its parent.
                        if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L)
                        {
                            snd_req_sub(app, KEY_DIR_4, 1);
                            // Returns to the level list opened at 1487 and restores the position
                            // saved at 1489.
                            if (app.selEqu == 2 && app.selMnu == 3)
                            {
                                app.selEqu = 0;
                                jyukuren_item_set(app);
                                app.sftKeyChg2 = KEY_DIR_29;
                                app.itemIdx = app.itemIdxKeep2;
                                app.itemIdxSta = app.itemIdxStaKeep2;
                                drag_area_set(0, (game_disp_width - 640) / 2 + KEY_DIR_ANA_ALL2, KEY_DIR_22, 544, 416, key_area_tbl2, 0, KEY_DIR_ANA_ALL);
                                drag_button_idx_chk(0, app.itemIdxSta);
                            }
                            else if (app.selJyu != 0)
                            {
                                // Leaves the selJyu sub-list and resets the cursor to the top.
                                app.selJyu = 0;
                                app.itemIdx = app.itemIdxSta = 0;
                                app.sftKeyChg2 = KEY_DIR_22;
                                drag_area_set(0, (game_disp_width - 640) / 2 + KEY_DIR_ANA_ALL2, KEY_DIR_22, 544, 416, key_area_tbl2, 0, KEY_DIR_ANA_ALL);
                                drag_button_idx_chk(0, app.itemIdxSta);
                            }
                            else if (app.selSys == 0 || app.selMnu == 1 || app.selMnu == 0 || (app.mnuFlg & 4096) != 0)
                            {
                                // Leaving the detail list: each menu rebuilds its own list and
                                // drag area because the detail view replaced them.
                                app.selSys = 0;
                                app.mnuFlg &= -32769;
                                app.sftKeyChg2 = KEY_DIR_23;
                                // Status menu: also clears show_skill_flg, ending the skill view.
                                if (app.selMnu == 3)
                                {
                                    app.itemIdx = app.itemIdxSta = 0;
                                    app.show_skill_flg = app.show_hissatu_flg = 0;
                                    drag_area_set(0, (game_disp_width - 640) / 2 + KEY_DIR_ANA_ALL2, KEY_DIR_22, 544, 416, key_area_tbl2, 0, KEY_DIR_ANA_ALL);
                                    drag_button_idx_chk(0, app.itemIdxSta);
                                }
                                else if (app.selMnu == 1)
                                {
                                    // Skill menu: restores the position saved at 2128 and rebuilds
                                    // with the member's equipped weapon from chr_soubi_wep_tbl.
                                    app.itemIdx = app.itemIdxKeep;
                                    app.itemIdxSta = app.itemIdxStaKeep;
                                    app.sftKeyChg2 = KEY_DIR_4;
                                    use_skill_list_set(app, chr_soubi_wep_tbl[app.scr_hensu[269 + app.show_chr]][0], app.scr_hensu[269 + app.show_chr], 1);
                                    drag_button_init(0, 1, 272, 76, app.have_item_list_max, 3, 2, null);
                                    drag_area_set(0, (game_disp_width - 640) / 2 + KEY_DIR_ANA_ALL2, KEY_DIR_22, 544, 416, key_area_tbl2, 0, KEY_DIR_ANA_ALL);
                                    drag_button_idx_chk(0, app.itemIdxSta);
                                }
                                else if (app.shop_jump_flg != 0)
                                {
                                    // With shop_jump_flg set the shop layout is restored: mnuMax
                                    // rows and key_area_tbl5.
                                    app.itemIdx = app.itemIdxKeep;
                                    app.itemIdxSta = app.itemIdxStaKeep;
                                    app.sftKeyChg2 = 0;
                                    app.not_flip_cnt = 2;
                                    app.selAsk = 0;
                                    app.selGrp = 1;
                                    drag_button_init(0, 1, 269, 73, app.mnuMax, 3, 2, null);
                                    drag_area_set(0, (game_disp_width - 640) / 2 + KEY_DIR_ANA_ALL2, KEY_DIR_16, 538, 319, key_area_tbl5, 0, KEY_DIR_ANA_ALL);
                                    drag_button_idx_chk(0, app.menu_idx_start);
                                }
                                else if (app.selMnu == 0)
                                {
                                    // Item menu: returns to group 1, the list the detail view was
                                    // opened from at 1847, with positions saved at 1848.
                                    item_list_make(app, 1);
                                    app.selGrp = 1;
                                    app.sftKeyChg2 = KEY_DIR_4;
                                    app.itemIdx = app.itemIdxKeep2;
                                    app.itemIdxSta = app.itemIdxStaKeep2;
                                    drag_button_init(0, 1, 272, 79, app.have_item_list_max, 3, 2, null);
                                    drag_area_set(0, (game_disp_width - 640) / 2 + KEY_DIR_ANA_ALL2, KEY_DIR_22, 544, 416, key_area_tbl2, 0, KEY_DIR_ANA_ALL);
                                    drag_button_idx_chk(0, app.itemIdxSta);
                                }
                                else
                                {
                                    // Remaining menus rebuild the slot 0 list for the member.
                                    soubi_list_set(app, chrNo, 0);
                                    app.itemIdx = app.itemIdxKeep;
                                    app.itemIdxSta = app.itemIdxStaKeep;
                                    drag_button_init(0, 1, 272, 79, app.have_item_list_max, 3, 2, null);
                                    drag_area_set(0, (game_disp_width - 640) / 2 + KEY_DIR_ANA_ALL2, KEY_DIR_22, 544, 416, key_area_tbl2, 0, KEY_DIR_ANA_ALL);
                                    drag_button_idx_chk(0, app.itemIdxSta);
                                }
                                // not_flip_cnt is set to 2 after any of these rebuilds.
                                app.not_flip_cnt = 2;
                            }
                            else
                            {
                                // selSys 1 in another menu: return to the parent list and its
                                // saved position.
                                app.selSys = 0;
                                jyukuren_item_set(app);
                                app.itemIdx = app.itemIdxKeep2;
                                app.itemIdxSta = app.itemIdxStaKeep2;
                                drag_area_set(0, (game_disp_width - 640) / 2 + KEY_DIR_ANA_ALL2, KEY_DIR_22, 544, 416, key_area_tbl2, 0, KEY_DIR_ANA_ALL);
                                drag_button_idx_chk(0, app.itemIdxSta);
                            }
                        }
                        else if ((app.joyTrg & 512L) != 0L && app.selEqu == 0 && app.selMnu != 0)
                        {
                            // Key 512 opens a deeper level only on the slot cursor (selEqu 0) and
                            // outside the item menu.
                            if (app.selSys == 0)
                            {
                                // Status menu: the level list (selEqu 2) opens, saving the
                                // position for 1401.
                                if (app.selMnu == 3)
                                {
                                    snd_req_sub(app, KEY_DIR_4, 1);
                                    app.selEqu = 2;
                                    jyukuren_item_set(app);
                                    app.itemIdxKeep2 = app.itemIdx;
                                    app.itemIdxStaKeep2 = app.itemIdxSta;
                                    app.itemIdx = app.itemIdxSta = 0;
                                    app.sftKeyChg2 = 0;
                                    drag_area_set(0, (game_disp_width - 640) / 2 + KEY_DIR_ANA_ALL2, KEY_DIR_22, 544, 416, key_area_tbl2, 0, KEY_DIR_ANA_ALL);
                                    drag_button_idx_chk(0, app.itemIdxSta);
                                }
                                else if (app.scr_hensu[jyukurendo_hen_tbl[chrNo][0] + app.itemIdx] != -1)
                                {
                                    // A highlighted entry that is not -1 opens its list. The entry
                                    // is written into 330 + character for bskill_master_chk and
                                    // use_skill_list_set, then the old value is put back and
                                    // bskill_master_chk runs again, so the stored value stays the
                                    // same.
                                    snd_req_sub(app, KEY_DIR_4, 1);
                                    app.selGrp = app.have_item_list[app.itemIdx];
                                    app.itemIdxKeep2 = app.itemIdx;
                                    app.itemIdxStaKeep2 = app.itemIdxSta;
                                    idx = app.scr_hensu[330 + chrNo];
                                    // The temporary value is the highlighted list entry.
                                    app.scr_hensu[330 + chrNo] = app.have_item_list[app.itemIdx];
                                    bskill_master_chk(app, chrNo, 3);
                                    use_skill_list_set(app, 0, chrNo, 3);
                                    // Restored from idx saved at 1502.
                                    app.scr_hensu[330 + chrNo] = (short)idx;
                                    bskill_master_chk(app, chrNo, 3);
                                    app.itemIdx = app.itemIdxSta = 0;
                                    app.selSys = 1;
                                    app.sftKeyChg2 = 0;
                                    drag_area_set(0, (game_disp_width - 640) / 2 + KEY_DIR_ANA_ALL2, KEY_DIR_22, 544, 416, key_area_tbl2, 0, KEY_DIR_ANA_ALL);
                                    drag_button_idx_chk(0, app.itemIdxSta);
                                }
                            }
                            else if (app.scr_hensu[330 + chrNo] != -1 && app.selJyu == 0 && app.selMnu == 1)
                            {
                                // The sub-list opens only when scr_hensu[KEY_DIR_7] is at least
                                // 140 or scr_hensu[667] is set, the same gate as the label at
                                // 2130.
                                if (app.scr_hensu[KEY_DIR_7] >= 140 || app.scr_hensu[667] != 0)
                                {
                                    snd_req_sub(app, KEY_DIR_4, 1);
                                    app.itemIdxKeep3 = app.itemIdx;
                                    app.itemIdx = app.itemIdxSta = 0;
                                    app.selGrp = app.scr_hensu[330 + app.scr_hensu[269 + app.show_chr]];
                                    use_skill_list_set(app, 0, app.scr_hensu[269 + app.show_chr], 3);
                                    app.selJyu = 1;
                                    app.sftKeyChg2 = 0;
                                    drag_area_set(0, (game_disp_width - 640) / 2 + KEY_DIR_ANA_ALL2, KEY_DIR_22, 544, 416, key_area_tbl2, 0, KEY_DIR_ANA_ALL);
                                    drag_button_idx_chk(0, app.itemIdxSta);
                                }
                            }
                        }
                        else
                        {
                            // No cancel or 512: move the list cursor and handle select.
                            app.itemIdx = item_list_ctrl(app, app.itemIdx, app.itemIdxSta, 0, 8);
                            // In the selJyu sub-list, select toggles the entry's bit in the 8-wide
                            // array at 400.
                            if (app.selSys == 1 && app.selJyu == 1 && (app.joyTrg & _KEY_DIR_SELECT) != 0L)
                            {
                                // activeNum counts entries that would still count if this one were
                                // toggled; it limits when a bit may be set.
                                int activeNum = 0;
                                // Each character owns KEY_DIR_10 bit positions starting at chrNo *
                                // KEY_DIR_10.
                                for (idx = chrNo * KEY_DIR_10; idx < chrNo * KEY_DIR_10 + KEY_DIR_10; idx++)
                                {
                                    if (sint_bit_get(app, app.scr_hensu, 368 + chrNo * 8, 8, idx + 1) != 0)
                                    {
                                        // An owned entry (bit in the array at 368 + chrNo * 8)
                                        // counts when its 400 bit is clear or its position is at
                                        // or past the limit read from 689 + (weapon -
                                        // KEY_DIR_ANA_ALL3) divided by KEY_DIR_ANA_ALL.
                                        if (sint_bit_get(app, app.scr_hensu, 400, 8, idx + 1) == 0 || app.scr_hensu[689 + (app.scr_hensu[330 + chrNo] - KEY_DIR_ANA_ALL3)] / KEY_DIR_ANA_ALL <= idx - chrNo * KEY_DIR_10)
                                        {
                                            activeNum++;
                                        }
                                    }
                                }
                                // The toggle needs itemIdx below the selGrp limit. A set bit can
                                // always be cleared; a clear bit can be set only when activeNum is
                                // above 3.
                                if (app.scr_hensu[689 + (app.selGrp - KEY_DIR_ANA_ALL3)] / KEY_DIR_ANA_ALL > app.itemIdx && (activeNum > 3 || sint_bit_get(app, app.scr_hensu, 400, 8, app.have_item_list[app.itemIdx] + 1) != 0))
                                {
                                    snd_req_sub(app, KEY_DIR_3, 1);
                                    // (bit + 1) & 1 flips the bit: 0 becomes 1 and 1 becomes 0.
                                    sint_bit_set(app, app.scr_hensu, 400, 8, app.have_item_list[app.itemIdx] + 1, sint_bit_get(app, app.scr_hensu, 400, 8, app.have_item_list[app.itemIdx] + 1) + 1 & 1);
                                }
                            }
                            else if (app.selSys == 0)
                            {
                                // Cursor moves only when no drag is active.
                                if (drag_button_stat_chk(0) == 0)
                                {
                                    if (app.selEqu == 2)
                                    {
                                        item_csr_ctrl(app, 4, app.have_item_list_max, 2);
                                    }
                                    else
                                    {
                                        // Row count comes from the character's range in
                                        // jyukurendo_hen_tbl, e.g. first 700 and last 709 give 10
                                        // rows.
                                        item_csr_ctrl(app, 4, jyukurendo_hen_tbl[chrNo][1] - jyukurendo_hen_tbl[chrNo][0] + 1, 2);
                                    }
                                    drag_button_idx_chk(0, app.itemIdxSta);
                                    sbar_key_chk(app);
                                }
                                // Labels: status menu shows KEY_DIR_29 only on its top level;
                                // others show KEY_DIR_4 unless the entry is -1 or the level list
                                // is open.
                                if (app.selMnu == 3)
                                {
                                    app.sftKeyChg2 = KEY_DIR_29;
                                    if (app.selEqu != 0)
                                    {
                                        app.sftKeyChg2 = 0;
                                    }
                                }
                                else if (app.selMnu != 0)
                                {
                                    app.sftKeyChg2 = KEY_DIR_4;
                                    if (app.scr_hensu[jyukurendo_hen_tbl[chrNo][0] + app.itemIdx] == -1 || app.selEqu == 2)
                                    {
                                        app.sftKeyChg2 = 0;
                                    }
                                }
                            }
                            else if (drag_button_stat_chk(0) == 0)
                            {
                                // selSys 1 list: plain cursor movement.
                                item_csr_ctrl(app, 4, app.have_item_list_max, 2);
                                drag_button_idx_chk(0, app.itemIdxSta);
                                sbar_key_chk(app);
                            }
                        }
                    }
                    else if ((app.mnuFlg & KEY_DIR_3) != 0)
                    {
                        // The KEY_DIR_3 bit means a submenu is open; a redraw is requested on
                        // every call.
                        app.cptDrw |= 2;
                        // The back key is _KEY_DIR_SOFT1 in most menus but 512 in the quest menu,
                        // which was opened with 512 at 2799.
                        if (app.selMnu != 6 && (app.joyTrg & _KEY_DIR_SOFT1) != 0L || app.selMnu == 6 && (app.joyTrg & 512L) != 0L)
                        {
                            snd_req_sub(app, KEY_DIR_4, 1);
                            // Back steps, first match only: the prompt from 2756, the equipment
                            // item list, the reorder, the formation pick, list focus, and last
                            // leaving the submenu.
                            if ((app.mnuFlg & USER_KEY_BUTTON_MAX) != 0)
                            {
                                // -65 clears bit 64, the same mask used at 2781 and 2980.
                                app.mnuFlg &= -65;
                                // In phase KEY_DIR_21 battle_flg, set false when the prompt opened
                                // at 2758, is set back to true.
                                if (app.gamPha == KEY_DIR_21)
                                {
                                    app.battle_flg = true;
                                }
                            }
                            else if (app.show_equ_sel != 0)
                            {
                                // Steps back from the equipment item list; at 0 the slot cursor
                                // returns and the label follows the menu.
                                app.show_equ_sel--;
                                if (app.show_equ_sel == 0)
                                {
                                    app.itemIdx = 0;
                                    app.itemIdxSta = 0;
                                    if (app.selMnu == 2)
                                    {
                                        app.sftKeyChg2 = KEY_DIR_8;
                                    }
                                    else
                                    {
                                        app.sftKeyChg2 = 14;
                                    }
                                }
                            }
                            else if (app.item_chg_flg > 0)
                            {
                                // Reorder: 2 drops the picked entry back to 1, and 1 leaves
                                // reorder mode at 0.
                                app.item_chg_flg--;
                                if (app.item_chg_flg == 1)
                                {
                                    app.item_chg_sel = -1;
                                    app.sftKeyChg2 = KEY_DIR_2;
                                }
                                else if (app.item_chg_flg == 0)
                                {
                                    app.sftKeyChg2 = 14;
                                }
                            }
                            else if (app.sub_menu_flg != 0)
                            {
                                // Formation sub-view: with nothing picked it closes; with a pick
                                // pending the pick is dropped and the cursor goes back to it.
                                if (app.selCurPos < 0)
                                {
                                    app.sub_menu_flg = 0;
                                    app.sftKeyChg2 = KEY_DIR_16;
                                }
                                else
                                {
                                    app.selPos = app.selCurPos;
                                    app.selCurPos = -1;
                                }
                            }
                            else if (app.selTyp != 0)
                            {
                                // List focus goes back to the tab or member row; the skill menu
                                // also resets its member cursor.
                                app.selTyp = 0;
                                if (app.selMnu != 6)
                                {
                                    app.sftKeyChg2 = 0;
                                }
                                else
                                {
                                    app.sftKeyChg = 0;
                                }
                                if (app.selMnu == 1)
                                {
                                    sel_ctrl_sub_init(app, 1, app.show_chr, app.player_max, 1, 1);
                                }
                            }
                            else if (app.show_skill_flg == 0 && app.selCurPos < 0)
                            {
                                // In phase KEY_DIR_21 the menu returns straight to the battle
                                // command row and the method returns, skipping the cptDrw update
                                // at the end.
                                if (app.gamPha == KEY_DIR_21)
                                {
                                    app.mnuFlg = 0;
                                    app.map_rewrite_flg = 1;
                                    app.scr_hensu[7] = 0;
                                    app.joyTrg &= -257L;
                                    app.not_flip_cnt = 2;
                                    app.btl_jump = 0;
                                    app.sftKeyChg = 2;
                                    app.sftKeyChg2 = 6;
                                    sel_ctrl_sub_init(app, 2, app.selBtlBk, 6, 3, 1);
                                    app.ply_stat_draw_flg = 1;
                                    app.sync_time = 78;
                                    app.ply_stat_draw_flg = 2;
                                    // Returning here keeps cptDrw from picking up the cleared
                                    // mnuFlg.
                                    return;
                                }
                                // -17 clears bit 16 before returning to the menu column.
                                app.mnuFlg &= -17;
                                app.map_rewrite_flg = 1;
                                app.sftKeyChg2 = 0;
                                if (app.selMnu == 4)
                                {
                                    // Formation menu: image_ptn[1] is set from the first slot's
                                    // character (scr_hensu[269]) offset by KEY_DIR_15, and the
                                    // images loaded at 2916 and 2917 are freed.
                                    app.image_ptn[1] = (sbyte)(KEY_DIR_15 + app.scr_hensu[269]);
                                    sel_ctrl_sub_init(app, 2, app.selMnu, 6, 3, 1);
                                    app.sftKeyChg = 3;
                                    app.sftKeyChg2 = KEY_DIR_14;
                                    image_delete(app, KEY_DIR_5);
                                    image_delete(app, KEY_DIR_6);
                                }
                                else if (app.selMnu == 5)
                                {
                                    // System menu: when entered from battle (btl_jump non-zero) it
                                    // returns to the battle selection rather than the menu column.
                                    if (app.btl_jump == 0)
                                    {
                                        app.sftKeyChg = 3;
                                        app.sftKeyChg2 = KEY_DIR_14;
                                        sel_ctrl_sub_init(app, 2, app.selMnu, 6, 3, 1);
                                    }
                                    else
                                    {
                                        app.btl_jump = 0;
                                        app.sftKeyChg = 2;
                                        app.sftKeyChg2 = 0;
                                        sel_ctrl_sub_init(app, 2, app.selBtlBk, 6, 3, 1);
                                        app.ply_stat_draw_flg = 1;
                                        app.sync_time = 78;
                                        app.ply_stat_draw_flg = 2;
                                    }
                                }
                                else if (app.selMnu == 0 || app.selMnu == 6)
                                {
                                    // Quest and item menus return to selSys, which holds the menu
                                    // that was active when the quest list opened at 2801.
                                    app.selMnu = app.selSys;
                                    sel_ctrl_sub_init(app, 2, app.selMnu, 6, 3, 1);
                                    app.sftKeyChg = 3;
                                    app.sftKeyChg2 = KEY_DIR_14;
                                    if (app.selMnu == 0)
                                    {
                                        // Back on the item menu, every held item's bit is marked
                                        // as at 1052.
                                        item_list_make(app, -1);
                                        for (idx = 0; idx < app.have_item_list_max; idx++)
                                        {
                                            if (sint_bit_get(app, app.scr_hensu, 408, KEY_DIR_7, app.have_item_list[idx] + 1) == 0)
                                            {
                                                sint_bit_set(app, app.scr_hensu, 408, KEY_DIR_7, app.have_item_list[idx] + 1, 1);
                                            }
                                        }
                                    }
                                }
                                else if (app.selMnu == 2 || app.selMnu == 1 || app.selMnu == 3)
                                {
                                    // Skill, equipment and status menus return to member selection
                                    // instead of the menu column.
                                    app.show_chr_sel = 1;
                                    sel_ctrl_sub_init(app, 1, app.show_chr, app.player_max, 1, 1);
                                    if (app.selMnu == 1)
                                    {
                                        // use_skill_list_set is called once for each non-zero lock
                                        // entry, always with the shown member.
                                        for (target = 0; target < 4; target++)
                                        {
                                            if (app.have_item_type_lock_chk[target] != 0)
                                            {
                                                use_skill_list_set(app, app.scr_hensu[269 + app.show_chr], app.scr_hensu[269 + app.show_chr], 2);
                                            }
                                        }
                                    }
                                }
                            }
                            else if (app.selCurPos >= 0)
                            {
                                // A pending formation pick is dropped and the cursor moves back to
                                // it.
                                app.selPos = app.selCurPos;
                                app.selSubPos = app.scr_hensu[514 + app.scr_hensu[269 + app.selPos]];
                                app.selCurPos = -1;
                            }
                        }
                        else if (app.selMnu == 0)
                        {
                            // 32896 is 32768 and 128; the item list is handled only outside the
                            // detail and target modes.
                            if ((app.mnuFlg & 32896) == 0)
                            {
                                // item_chg_flg 0 is normal browsing; otherwise the reorder branch
                                // at 1970 runs.
                                if (app.item_chg_flg == 0)
                                {
                                    int keyHit = 0;
                                    if (app.selTyp != 0)
                                    {
                                        // List focused: move the cursor, then handle select and
                                        // 512.
                                        app.itemIdx = item_list_ctrl(app, app.itemIdx, app.itemIdxSta, 4, 6);
                                        if ((app.joyTrg & _KEY_DIR_SELECT) != 0L)
                                        {
                                            // Only item numbers below KEY_DIR_ANA_ALL3 can be used
                                            // from the list.
                                            if (app.have_item_list_max > 0 && app.have_item_list[app.itemIdx] < KEY_DIR_ANA_ALL3)
                                            {
                                                idx = 560;
                                                target = app.have_item_list[app.itemIdx];
                                                // The held count lives at scr_flg[560 + item] below
                                                // 265 and at scr_flg[500 + item - 265] from 265,
                                                // e.g. item 270 reads scr_flg[505].
                                                if (app.have_item_list[app.itemIdx] >= 265)
                                                {
                                                    idx = 500;
                                                    target = app.have_item_list[app.itemIdx] - 265;
                                                }
                                                // Use needs at least one held and the KEY_DIR_3
                                                // flag; otherwise select does nothing.
                                                if (app.scr_flg[idx + target] != 0 && (item_dat_tbl[app.have_item_list[app.itemIdx]][0] & KEY_DIR_3) != 0)
                                                {
                                                    snd_req_sub(app, KEY_DIR_4, 1);
                                                    app.sftKeyChg2 = 0;
                                                    // Effect types KEY_DIR_19, 22, 23, 27 and 29 work on
                                                    // the whole party, so mode 2 is set with a one-entry
                                                    // cursor and the loops at 112 and 205 go over every
                                                    // member.
                                                    if (item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_19 || item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_22 || item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_23 || item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_27 || item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_29)
                                                    {
                                                        app.item_use_mode = 2;
                                                        sel_ctrl_init(app, 0, app.selUse, 1);
                                                        app.mnuFlg |= 128;
                                                        app.sftKeyChg2 = KEY_DIR_12;
                                                    }
                                                    else if (item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_25)
                                                    {
                                                        // KEY_DIR_25 opens the world-map jump when
                                                        // btl_tereport_chk allows; the list position is
                                                        // saved for the cancel at 980.
                                                        if (btl_tereport_chk(app, 0) != 0)
                                                        {
                                                            app.itemIdxKeep = app.itemIdx;
                                                            app.itemIdxStaKeep = app.itemIdxSta;
                                                            world_map_show_init(app);
                                                            app.mnuFlg |= 1048576;
                                                            app.sftKeyChg2 = 0;
                                                            // The drag buttons are set up for the destination
                                                            // list before the mode runs.
                                                            drag_button_init(0, 1, 0, 80, app.have_item_list_max, 4, 1, null);
                                                        }
                                                        else
                                                        {
                                                            app.sftKeyChg = 0;
                                                            app.sftKeyChg2 = 0;
                                                            if (japan)
                                                            {
                                                                dialog(app, "使用出来ませんでした｡");
                                                            }
                                                            else
                                                            {
                                                                dialog(app, "Could not use!");
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // Every other effect chooses one member out of
                                                        // player_max.
                                                        app.item_use_mode = 1;
                                                        sel_ctrl_init(app, 0, app.selUse, app.player_max);
                                                        app.mnuFlg |= 128;
                                                        app.sftKeyChg2 = KEY_DIR_12;
                                                    }
                                                    // use_item_num and last_cur_col are saved in all
                                                    // three branches, including the refused teleport.
                                                    app.use_item_num = app.have_item_list[app.itemIdx];
                                                    app.last_cur_col = app.cur_col;
                                                }
                                            }
                                        }
                                        else if ((app.joyTrg & 512L) != 0L)
                                        {
                                            // Key 512 in group 2 pages down by 6, clamped so the
                                            // last page is full: 14 items from start 0 go to 6,
                                            // then to 8 (12 + 6 is past 14, so 14 - 6).
                                            if (app.selGrp == 2)
                                            {
                                                // On the last page nothing happens and no sound
                                                // plays.
                                                if (app.itemIdxSta + 6 < app.have_item_list_max)
                                                {
                                                    snd_req_sub(app, KEY_DIR_4, 1);
                                                    app.itemIdxSta += 6;
                                                    if (app.itemIdxSta + 6 >= app.have_item_list_max)
                                                    {
                                                        app.itemIdxSta = app.have_item_list_max - 6;
                                                    }
                                                    app.itemIdx = app.itemIdxSta;
                                                    drag_button_idx_chk(0, app.itemIdxSta);
                                                }
                                            }
                                            else if (app.selGrp == 1)
                                            {
                                                // In group 1, an item whose flag byte is exactly 1
                                                // opens the detail list for the character in its
                                                // column 1.
                                                if (item_dat_tbl[app.have_item_list[app.itemIdx]][0] == 1)
                                                {
                                                    snd_req_sub(app, KEY_DIR_4, 1);
                                                    chrNo = item_dat_tbl[app.have_item_list[app.itemIdx]][1];
                                                    app.selGrp = app.have_item_list[app.itemIdx];
                                                    app.itemIdxKeep2 = app.itemIdx;
                                                    app.itemIdxStaKeep2 = app.itemIdxSta;
                                                    // Same temporary swap as 1498, applied to the
                                                    // character taken from the item.
                                                    idx = app.scr_hensu[330 + chrNo];
                                                    app.scr_hensu[330 + chrNo] = app.have_item_list[app.itemIdx];
                                                    bskill_master_chk(app, chrNo, 3);
                                                    use_skill_list_set(app, 0, chrNo, 3);
                                                    app.scr_hensu[330 + chrNo] = (short)idx;
                                                    bskill_master_chk(app, chrNo, 3);
                                                    // selSys 1 and bit 32768 put cancel handling at 1472
                                                    // through 1390.
                                                    app.selSys = 1;
                                                    app.mnuFlg |= 32768;
                                                    app.selJyu = 0;
                                                    app.itemIdx = app.itemIdxSta = 0;
                                                    app.sftKeyChg2 = 0;
                                                    drag_button_init(0, 1, 272, 79, app.have_item_list_max, 4, 2, null);
                                                }
                                            }
                                            else if ((app.mnuFlg & 1048576) == 0 && app.selGrp == 0 && app.have_item_list_max > 0 && app.selGrp == 0)
                                            {
                                                // Group 0 with items enters reorder mode; the first
                                                // select then picks an entry.
                                                snd_req_sub(app, KEY_DIR_4, 1);
                                                app.item_chg_flg = 1;
                                                app.item_chg_sel = -1;
                                                app.sftKeyChg2 = KEY_DIR_2;
                                            }
                                        }
                                        else if (drag_button_stat_chk(0) == 0)
                                        {
                                            // Cursor keys move within the list when no drag is
                                            // active.
                                            item_csr_ctrl(app, 3, app.have_item_list_max, 2);
                                            drag_button_idx_chk(0, app.itemIdxSta);
                                            sbar_key_chk(app);
                                        }
                                    }
                                    // Tab touch keys (mask 125829120) switch the group; touching
                                    // the current tab while tabs have focus acts as a select.
                                    if ((app.mnuFlg & 1048576) == 0 && (app.joyCnt & 1225L) == 0L && (app.joyTrg & 125829120L) != 0L)
                                    {
                                        idx = get_sc_key_idx(app.joyTrg & 125829120L);
                                        // A different tab sets keyHit so the tab code below runs
                                        // even with the list focused.
                                        if (app.selGrp != idx)
                                        {
                                            app.selGrp = idx;
                                            keyHit = 1;
                                        }
                                        else if (app.selTyp == 0)
                                        {
                                            app.joyTrg |= _KEY_DIR_SELECT;
                                        }
                                    }
                                    // Tab handling runs when the tabs have focus or a tab was
                                    // touched.
                                    if (app.selTyp == 0 || keyHit == 1)
                                    {
                                        if ((app.joyTrg & 192L) != 0L || keyHit == 1)
                                        {
                                            if ((app.mnuFlg & 1048576) == 0)
                                            {
                                                // Tabs 0 to 3 map to list kinds 0, 1, 3 and 4, so
                                                // tab 2 calls item_list_make with 3.
                                                int[] groupTbl = new int[]
                                                {
                            0,
                            1,
                            3,
                            4
                                                };
                                                // Keys 128 and 64 cycle the tab with wrap: 0 going
                                                // left gives 3, 3 going right gives 0.
                                                if (keyHit == 0)
                                                {
                                                    if ((app.joyTrg & 128L) != 0L)
                                                    {
                                                        app.selGrp--;
                                                        if (app.selGrp < 0)
                                                        {
                                                            app.selGrp = 3;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        app.selGrp++;
                                                        if (app.selGrp >= 4)
                                                        {
                                                            app.selGrp = 0;
                                                        }
                                                    }
                                                }
                                                // A tab change rebuilds the list and puts the cursor
                                                // at the top.
                                                item_list_make(app, groupTbl[app.selGrp]);
                                                app.itemIdx = 0;
                                                app.itemIdxSta = 0;
                                                drag_button_idx_chk(0, app.itemIdxSta);
                                                // The visited tab is marked in
                                                // have_item_type_lock_chk.
                                                app.have_item_type_lock_chk[app.selGrp] = 1;
                                                snd_req_sub(app, KEY_DIR_3, 1);
                                                drag_button_init(0, 1, 272, 79, app.have_item_list_max, 3, 2, null);
                                            }
                                        }
                                        else if ((app.joyTrg & _KEY_DIR_SELECT) != 0L)
                                        {
                                            // Select moves focus into the list and sets the label
                                            // with the rules from 29 to 48, using the first entry
                                            // for the group 1 test.
                                            app.selTyp = 1;
                                            app.sftKeyChg2 = 14;
                                            if (app.selGrp != 0)
                                            {
                                                app.sftKeyChg2 = 11;
                                                if (app.have_item_list_max < 6)
                                                {
                                                    app.sftKeyChg2 = 0;
                                                }
                                                if (app.selGrp == 1)
                                                {
                                                    app.sftKeyChg2 = 0;
                                                    if (item_dat_tbl[app.have_item_list[0]][0] == 1)
                                                    {
                                                        app.sftKeyChg2 = KEY_DIR_4;
                                                    }
                                                }
                                            }
                                            else if (app.have_item_list_max == 0)
                                            {
                                                app.sftKeyChg2 = 0;
                                            }
                                            snd_req_sub(app, KEY_DIR_4, 1);
                                            drag_button_init(0, 1, 272, 79, app.have_item_list_max, 3, 2, null);
                                        }
                                        // Any key in mask 8455716864 while the tabs have focus
                                        // moves the cursor at once and focuses the list.
                                        if (app.selTyp == 0 && (app.joyTrg & 8455716864L) != 0L)
                                        {
                                            app.itemIdx = item_list_ctrl(app, app.itemIdx, app.itemIdxSta, 4, 6);
                                            app.selTyp = 1;
                                            drag_button_init(0, 1, 272, 79, app.have_item_list_max, 3, 2, null);
                                        }
                                    }
                                }
                                else
                                {
                                    // Reorder: the first select stores the picked index (state 2),
                                    // the second swaps it with the cursor entry in the list based
                                    // at 1142 and returns to state 1.
                                    app.itemIdx = item_list_ctrl(app, app.itemIdx, app.itemIdxSta, 4, 6);
                                    if ((app.joyTrg & _KEY_DIR_SELECT) != 0L)
                                    {
                                        snd_req_sub(app, KEY_DIR_4, 1);
                                        // The increment turns 1 into 2 on the first pick and 2
                                        // into 3 on the second, which takes the swap path.
                                        app.item_chg_flg++;
                                        if (app.item_chg_flg == 2)
                                        {
                                            app.item_chg_sel = (short)app.itemIdx;
                                            app.sftKeyChg2 = 0;
                                        }
                                        else
                                        {
                                            // have_item_list_chg is given the base offset of the
                                            // stored list, so the swap changes the saved order,
                                            // not just the display.
                                            have_item_list_chg(app, 1142, app.item_chg_sel, app.itemIdx);
                                            app.item_chg_flg = 1;
                                            app.item_chg_sel = -1;
                                            app.sftKeyChg2 = KEY_DIR_2;
                                        }
                                    }
                                    else if (app.item_chg_flg == 1 && (app.joyTrg & 512L) != 0L)
                                    {
                                        // 512 with nothing picked opens the rebuild question at
                                        // 1320 with the cursor on answer 1.
                                        snd_req_sub(app, KEY_DIR_4, 1);
                                        app.sftKeyChg2 = 0;
                                        app.mnuFlg |= SYS_KEY_BUTTON_ON;
                                        app.selOdr = 1;
                                        sel_ctrl_init(app, 1, app.selOdr, 2);
                                    }
                                    else if (drag_button_stat_chk(0) == 0)
                                    {
                                        // Cursor moves when no drag is active.
                                        item_csr_ctrl(app, 3, app.have_item_list_max, 2);
                                        drag_button_idx_chk(0, app.itemIdxSta);
                                    }
                                }
                            }
                        }
                        else if (app.selMnu == 3)
                        {
                            // A value of 1 in scr_hensu[239] disables every input of the status
                            // menu.
                            if (app.scr_hensu[239] != 1)
                            {
                                if (app.show_skill_flg == 0)
                                {
                                    if (app.item_chg_flg == 0)
                                    {
                                        // Touch on a member key switches the shown member.
                                        if ((app.joyCnt & 1225L) == 0L && (app.joyTrg & 125829120L) != 0L)
                                        {
                                            idx = get_sc_key_idx(app.joyTrg & 125829120L);
                                            if (app.show_chr != idx)
                                            {
                                                app.show_chr = (sbyte)idx;
                                                app.selPos = 0;
                                                if (app.show_skill_flg >= 1)
                                                {
                                                    app.itemIdx = 0;
                                                    app.itemIdxSta = 0;
                                                    app.show_skill_flg = 1;
                                                    app.have_item_list_max = 0;
                                                    use_skill_list_set(app, chr_soubi_wep_tbl[app.scr_hensu[269 + app.show_chr]][0], app.scr_hensu[269 + app.show_chr], 1);
                                                }
                                                snd_req_sub(app, KEY_DIR_3, 1);
                                            }
                                        }
                                        // Held keys 128 and 64 (joyCnt) cycle members with wrap,
                                        // for parties of more than one.
                                        if ((app.joyCnt & 192L) != 0L && player_num_get(app) > 1)
                                        {
                                            snd_req_sub(app, KEY_DIR_3, 1);
                                            if ((app.joyCnt & 128L) != 0L)
                                            {
                                                app.show_chr--;
                                                if (app.show_chr < 0)
                                                {
                                                    app.show_chr = (sbyte)(player_num_get(app) - 1);
                                                }
                                            }
                                            else
                                            {
                                                app.show_chr++;
                                                if (app.show_chr >= player_num_get(app))
                                                {
                                                    app.show_chr = 0;
                                                }
                                            }
                                            app.selPos = 0;
                                            if (app.show_skill_flg >= 1)
                                            {
                                                app.itemIdx = 0;
                                                app.itemIdxSta = 0;
                                                app.show_skill_flg = 1;
                                                app.have_item_list_max = 0;
                                                use_skill_list_set(app, chr_soubi_wep_tbl[app.scr_hensu[269 + app.show_chr]][0], app.scr_hensu[269 + app.show_chr], 1);
                                            }
                                        }
                                    }
                                    // 512 opens the detail list with every selection index reset
                                    // and the jyukuren list built.
                                    if ((app.joyTrg & 512L) != 0L)
                                    {
                                        snd_req_sub(app, KEY_DIR_4, 1);
                                        app.show_skill_flg = 1;
                                        app.show_hissatu_flg = 0;
                                        snd_req_sub(app, KEY_DIR_4, 1);
                                        app.itemIdx = 0;
                                        app.itemIdxSta = 0;
                                        app.selGrp = 0;
                                        app.selOdr = 0;
                                        app.selSys = 0;
                                        app.selEqu = 0;
                                        jyukuren_item_set(app);
                                        app.sftKeyChg2 = KEY_DIR_29;
                                        app.mnuFlg |= 32768;
                                        app.selJyu = 0;
                                        drag_button_init(0, 1, 272, 79, app.have_item_list_max, 4, 2, null);
                                    }
                                }
                            }
                        }
                        else if (app.selMnu == 1)
                        {
                            // Skill menu: outside the detail list, normal browsing or reorder.
                            if ((app.mnuFlg & 32768) == 0)
                            {
                                // item_chg_flg 0 is normal browsing; otherwise reorder at 2279.
                                if (app.item_chg_flg == 0)
                                {
                                    int keyHit = 0;
                                    if (app.selTyp != 0)
                                    {
                                        // List focused: cursor first, then select and 512.
                                        app.itemIdx = item_list_ctrl(app, app.itemIdx, app.itemIdxSta, 4, 6);
                                        // Select on a non-empty list tries to use the highlighted
                                        // skill.
                                        if ((app.joyTrg & _KEY_DIR_SELECT) != 0L && app.have_item_list_max > 0)
                                        {
                                            // skill_use_chk returning 0 allows use; it is given
                                            // the member's current SP at 286 + character.
                                            if (skill_use_chk(app, app.scr_hensu[269 + app.show_chr], app.have_item_list[app.itemIdx], app.scr_hensu[286 + app.scr_hensu[269 + app.show_chr]], 0) == 0)
                                            {
                                                snd_req_sub(app, KEY_DIR_4, 1);
                                                // Kind 9 with column 3 equal to 0 uses mode 5
                                                // (choose one member); party kind 9 and every other
                                                // kind use mode 6.
                                                if (skill_data_tbl[app.have_item_list[app.itemIdx]][2] == 9)
                                                {
                                                    if (skill_data_tbl[app.have_item_list[app.itemIdx]][3] == 0)
                                                    {
                                                        app.item_use_mode = 5;
                                                        sel_ctrl_sub_init(app, 0, app.selUse, app.player_max, 1, 1);
                                                    }
                                                    else
                                                    {
                                                        app.item_use_mode = 6;
                                                        sel_ctrl_init(app, 1, app.selUse, 1);
                                                    }
                                                }
                                                else
                                                {
                                                    app.item_use_mode = 6;
                                                    sel_ctrl_init(app, 1, app.selUse, 1);
                                                }
                                                // The skill number and caster are kept for the cost
                                                // and heal lookups at 1100.
                                                app.use_item_num = app.have_item_list[app.itemIdx];
                                                app.use_item_chr = app.scr_hensu[269 + app.show_chr];
                                                // Bit 8192 moves control to the branch at 1069 from
                                                // the next call.
                                                app.mnuFlg |= 8192;
                                                app.sftKeyChg2 = 0;
                                                app.show_chr_sel = 0;
                                                // The cursor is set up again over the whole party
                                                // for all modes, after the mode-specific call above.
                                                sel_ctrl_sub_init(app, 0, app.selUse, app.player_max, 1, 1);
                                                app.not_flip_cnt = 1;
                                            }
                                        }
                                        else if ((app.joyTrg & 512L) != 0L)
                                        {
                                            // 512 opens the detail list and saves the list
                                            // position for restore at 1428.
                                            snd_req_sub(app, KEY_DIR_4, 1);
                                            app.selOdr = 0;
                                            app.selSys = 1;
                                            app.itemIdxKeep = app.itemIdx;
                                            app.itemIdxStaKeep = app.itemIdxSta;
                                            // Same gate as 1517: the sub-list label shows only
                                            // when the sub-list can open.
                                            if (app.scr_hensu[KEY_DIR_7] >= 140 || app.scr_hensu[667] != 0)
                                            {
                                                app.sftKeyChg2 = KEY_DIR_22;
                                            }
                                            else
                                            {
                                                app.sftKeyChg2 = 0;
                                            }
                                            // selGrp takes the member's entry at 330 + character
                                            // so the list is built for it.
                                            app.selGrp = app.scr_hensu[330 + app.scr_hensu[269 + app.show_chr]];
                                            use_skill_list_set(app, 0, app.scr_hensu[269 + app.show_chr], 3);
                                            app.mnuFlg |= 32768;
                                            app.selJyu = 0;
                                            drag_button_init(0, 1, 272, 79, app.have_item_list_max, 4, 2, null);
                                            drag_area_set(0, (game_disp_width - 640) / 2 + KEY_DIR_ANA_ALL2, KEY_DIR_22, 544, 416, key_area_tbl2, 0, KEY_DIR_ANA_ALL);
                                            drag_button_idx_chk(0, app.itemIdxSta);
                                        }
                                        else if (drag_button_stat_chk(0) == 0)
                                        {
                                            item_csr_ctrl(app, 3, app.have_item_list_max, 2);
                                            drag_button_idx_chk(0, app.itemIdxSta);
                                            sbar_key_chk(app);
                                        }
                                    }
                                    // Member touch keys; touching the shown member with the member
                                    // row focused acts as select.
                                    if ((app.joyCnt & 1225L) == 0L && (app.joyTrg & 125829120L) != 0L)
                                    {
                                        idx = get_sc_key_idx(app.joyTrg & 125829120L);
                                        if (app.show_chr != idx)
                                        {
                                            app.show_chr = (sbyte)idx;
                                            keyHit = 1;
                                        }
                                        else if (app.selTyp == 0)
                                        {
                                            app.joyTrg |= _KEY_DIR_SELECT;
                                        }
                                    }
                                    if (app.selTyp == 0 || keyHit == 1)
                                    {
                                        // Member change: with keys, sel_ctrl returns the new
                                        // member; a touch resets the cursor onto the touched
                                        // member.
                                        if ((app.joyTrg & 192L) != 0L || keyHit == 1)
                                        {
                                            if (keyHit == 0)
                                            {
                                                app.show_chr = (sbyte)sel_ctrl(app);
                                            }
                                            else
                                            {
                                                sel_ctrl_sub_init(app, 1, app.show_chr, app.player_max, 1, 1);
                                            }
                                            // The skill list is rebuilt for the new member and the
                                            // drag area uses the member layout (key_area_tbl7).
                                            use_skill_list_set(app, 0, app.scr_hensu[269 + app.show_chr], 2);
                                            app.itemIdx = app.itemIdxSta = 0;
                                            drag_button_init(0, 1, 272, 79, app.have_item_list_max, 3, 2, null);
                                            drag_area_set(0, (game_disp_width - 640) / 2 + KEY_DIR_ANA_ALL2, 121, 544, 328, key_area_tbl7, 0, KEY_DIR_ANA_ALL);
                                            drag_button_idx_chk(0, app.itemIdxSta);
                                            // If the new member is down or has the
                                            // SYS_KEY_BUTTON_MOVE_END status bit, or has no usable
                                            // groups, focus stays on the member row.
                                            if (chr_hp_get(app, app.scr_hensu[269 + app.show_chr], 1) > 0 && (app.scr_hensu[464 + app.scr_hensu[269 + app.show_chr]] & SYS_KEY_BUTTON_MOVE_END) == 0)
                                            {
                                                use_zoku_set(app, app.scr_hensu[269 + app.show_chr], 0);
                                                if (app.use_zoku_max == 0)
                                                {
                                                    app.selTyp = 0;
                                                }
                                            }
                                            else
                                            {
                                                app.selTyp = 0;
                                            }
                                            snd_req_sub(app, KEY_DIR_3, 1);
                                        }
                                        else if ((app.joyTrg & _KEY_DIR_SELECT) != 0L)
                                        {
                                            // Select on the member row opens the list only for a
                                            // member that is alive, lacks that status bit and has
                                            // groups from use_zoku_set.
                                            if (chr_hp_get(app, app.scr_hensu[269 + app.show_chr], 1) > 0 && (app.scr_hensu[464 + app.scr_hensu[269 + app.show_chr]] & SYS_KEY_BUTTON_MOVE_END) == 0)
                                            {
                                                chrNo = app.scr_hensu[269 + app.show_chr];
                                                // use_zoku_max 0 after use_zoku_set means no groups,
                                                // so a message is shown instead.
                                                use_zoku_set(app, chrNo, 0);
                                                if (app.use_zoku_max == 0)
                                                {
                                                    app.mnuFlg &= -17;
                                                    if (japan)
                                                    {
                                                        dialog(app, "スキルを扱える状態ではありません");
                                                    }
                                                    else
                                                    {
                                                        dialog(app, "Cannot use skills!");
                                                    }
                                                }
                                                else
                                                {
                                                    app.selPos = 0;
                                                    app.selGrp = 0;
                                                    app.itemIdx = 0;
                                                    app.itemIdxSta = 0;
                                                    app.selTyp = 1;
                                                    app.have_item_list_max = 0;
                                                    use_skill_list_set(app, 0, chrNo, 2);
                                                    // Only the shown member's lock entry is set; the
                                                    // others are cleared.
                                                    for (idx = 0; idx < 4; idx++)
                                                    {
                                                        app.have_item_type_lock_chk[idx] = 0;
                                                    }
                                                    app.have_item_type_lock_chk[app.show_chr] = 1;
                                                    app.selTyp = 1;
                                                    drag_button_init(0, 1, 272, 79, app.have_item_list_max, 3, 2, null);
                                                    drag_area_set(0, (game_disp_width - 640) / 2 + KEY_DIR_ANA_ALL2, 121, 544, 328, key_area_tbl7, 0, KEY_DIR_ANA_ALL);
                                                    drag_button_idx_chk(0, app.itemIdxSta);
                                                }
                                            }
                                            else
                                            {
                                                app.mnuFlg &= -17;
                                                if (japan)
                                                {
                                                    dialog(app, "使用できる状態ではありません!");
                                                }
                                                else
                                                {
                                                    dialog(app, "Cannot use!");
                                                }
                                            }
                                            // Label rules as at 29 to 48.
                                            app.sftKeyChg2 = 0;
                                            if (app.selGrp != 0)
                                            {
                                                app.sftKeyChg2 = 11;
                                                if (app.have_item_list_max < 6)
                                                {
                                                    app.sftKeyChg2 = 0;
                                                }
                                                if (app.selGrp == 1)
                                                {
                                                    app.sftKeyChg2 = 0;
                                                    if (item_dat_tbl[app.have_item_list[0]][0] == 1)
                                                    {
                                                        app.sftKeyChg2 = KEY_DIR_4;
                                                    }
                                                }
                                            }
                                            else if (app.have_item_list_max == 0)
                                            {
                                                app.sftKeyChg2 = 0;
                                            }
                                            snd_req_sub(app, KEY_DIR_4, 1);
                                        }
                                        // As at 1960, a key in mask 8455716864 moves focus into
                                        // the list at once.
                                        if (app.selTyp == 0 && (app.joyTrg & 8455716864L) != 0L)
                                        {
                                            app.itemIdx = item_list_ctrl(app, app.itemIdx, app.itemIdxSta, 4, 6);
                                            app.selTyp = 1;
                                        }
                                    }
                                }
                                else if ((app.joyTrg & _KEY_DIR_SELECT) != 0L)
                                {
                                    // Skill reorder works like 1970 on the member's own list at
                                    // 1293 + character * 94.
                                    snd_req_sub(app, KEY_DIR_4, 1);
                                    app.item_chg_flg++;
                                    if (app.item_chg_flg == 2)
                                    {
                                        app.item_chg_sel = (short)app.itemIdx;
                                        app.sftKeyChg2 = 0;
                                    }
                                    else
                                    {
                                        // Swaps the stored order of the two entries in that
                                        // member's block.
                                        have_item_list_chg(app, 1293 + app.scr_hensu[269 + app.show_chr] * 94, app.item_chg_sel, app.itemIdx);
                                        app.item_chg_flg = 1;
                                        app.item_chg_sel = -1;
                                        app.sftKeyChg2 = KEY_DIR_2;
                                    }
                                }
                                else if (app.item_chg_flg == 1 && (app.joyTrg & 512L) != 0L)
                                {
                                    // As at 1990, opens the rebuild question.
                                    snd_req_sub(app, KEY_DIR_4, 1);
                                    app.sftKeyChg2 = 0;
                                    app.mnuFlg |= SYS_KEY_BUTTON_ON;
                                    app.selOdr = 1;
                                    sel_ctrl_init(app, 1, app.selOdr, 2);
                                }
                                else
                                {
                                    // Reorder cursor keys.
                                    item_csr_ctrl(app, 6, app.have_item_list_max, 1);
                                    drag_button_idx_chk(0, app.itemIdxSta);
                                }
                            }
                        }
                        else if (app.selMnu == 2)
                        {
                            // Equipment menu: show_equ_sel 0 is the slot and member view, 1 the
                            // list of items for the slot.
                            if (app.show_equ_sel == 0)
                            {
                                // The slot view runs only while the auto-equip question (bit
                                // 524288) is closed.
                                if ((app.mnuFlg & 524288) == 0)
                                {
                                    int keyHit = 0;
                                    // Touch on a slot key (mask 2013265920): the returned index is
                                    // reduced by 4 to give the slot, and select is forced with the
                                    // list focused.
                                    if ((app.joyCnt & 1225L) == 0L && (app.joyTrg & 2013265920L) != 0L)
                                    {
                                        idx = get_sc_key_idx(app.joyTrg & 2013265920L) - 4;
                                        app.selEqu = (sbyte)idx;
                                        sel_ctrl_sub_init(app, 2, app.selEqu, 4, 2, 2);
                                        soubi_list_set(app, app.scr_hensu[269 + app.show_chr], app.selEqu);
                                        if (app.selEqu != idx)
                                        {
                                            keyHit = 1;
                                            soubi_list_set(app, app.scr_hensu[269 + app.show_chr], app.selEqu);
                                        }
                                        app.joyTrg |= _KEY_DIR_SELECT;
                                        app.selTyp = 1;
                                        app.sftKeyChg2 = KEY_DIR_8;
                                    }
                                    // With focus on slots, select opens the slot list, 512 opens
                                    // the question and other keys move the slot cursor.
                                    if (app.selTyp != 0)
                                    {
                                        if ((app.joyTrg & _KEY_DIR_SELECT) != 0L)
                                        {
                                            // An empty list shows the no-orbs message instead of
                                            // opening.
                                            if (app.have_item_list_max > 0)
                                            {
                                                snd_req_sub(app, KEY_DIR_4, 1);
                                                // Slot 1 needs the entry at 330 + character and slot
                                                // 3 the entry at 334 + character to be other than
                                                // -1, as the messages tell the player.
                                                if (app.selEqu == 1 && app.scr_hensu[330 + app.scr_hensu[269 + app.show_chr]] == -1)
                                                {
                                                    if (japan)
                                                    {
                                                        dialog(app, "武器を装備して下さい!");
                                                    }
                                                    else
                                                    {
                                                        dialog(app, "Equip a weapon!");
                                                    }
                                                }
                                                else if (app.selEqu == 3 && app.scr_hensu[334 + app.scr_hensu[269 + app.show_chr]] == -1)
                                                {
                                                    if (japan)
                                                    {
                                                        dialog(app, "防具を装備して下さい!");
                                                    }
                                                    else
                                                    {
                                                        dialog(app, "Equip some armor!");
                                                    }
                                                }
                                                else
                                                {
                                                    // Slots 0 and 2 show label KEY_DIR_23 in the open
                                                    // list.
                                                    app.show_equ_sel = 1;
                                                    app.itemIdx = 0;
                                                    app.itemIdxSta = 0;
                                                    app.sftKeyChg2 = 0;
                                                    if (app.selEqu == 0 || app.selEqu == 2)
                                                    {
                                                        app.sftKeyChg2 = KEY_DIR_23;
                                                    }
                                                    drag_button_init(0, 1, 272, 79, app.have_item_list_max, 3, 2, null);
                                                }
                                            }
                                            else if (japan)
                                            {
                                                dialog(app, "装備できる魔石をもっていません");
                                            }
                                            else
                                            {
                                                dialog(app, "No orbs to equip!");
                                            }
                                        }
                                        else if ((app.joyTrg & 512L) != 0L)
                                        {
                                            // Opens the auto-equip question at 1246 with choice 1
                                            // preselected.
                                            snd_req_sub(app, KEY_DIR_4, 1);
                                            app.selAsk = 1;
                                            app.selOdr = 1;
                                            app.sftKeyChg2 = 0;
                                            app.mnuFlg |= 524288;
                                        }
                                        else if (keyHit == 0)
                                        {
                                            // When no slot was touched, sel_ctrl moves the slot
                                            // cursor and the list follows.
                                            app.selEqu = sel_ctrl(app);
                                            soubi_list_set(app, app.scr_hensu[269 + app.show_chr], app.selEqu);
                                            app.sftKeyChg2 = KEY_DIR_8;
                                        }
                                    }
                                    // keyHit is reused for member switching, separate from the
                                    // slot touch.
                                    keyHit = 0;
                                    if ((app.joyCnt & 1225L) == 0L && (app.joyTrg & 125829120L) != 0L)
                                    {
                                        idx = get_sc_key_idx(app.joyTrg & 125829120L);
                                        if (app.show_chr != idx)
                                        {
                                            app.show_chr = (sbyte)idx;
                                            keyHit = 1;
                                        }
                                        else if (app.selTyp == 0)
                                        {
                                            app.joyTrg |= _KEY_DIR_SELECT;
                                        }
                                    }
                                    if (app.selTyp == 0 || keyHit == 1)
                                    {
                                        if ((app.joyCnt & 192L) != 0L || keyHit == 1)
                                        {
                                            // Member cycling uses held keys 64 and 128 and wraps
                                            // over player_max; a single member makes no change.
                                            if (app.player_max > 1)
                                            {
                                                snd_req_sub(app, KEY_DIR_3, 1);
                                                if (keyHit == 0)
                                                {
                                                    if ((app.joyCnt & 128L) != 0L)
                                                    {
                                                        app.show_chr--;
                                                        if (app.show_chr < 0)
                                                        {
                                                            app.show_chr = (sbyte)(app.player_max - 1);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        app.show_chr++;
                                                        if (app.show_chr >= app.player_max)
                                                        {
                                                            app.show_chr = 0;
                                                        }
                                                    }
                                                }
                                                // After any member change the list goes back to the
                                                // top and is rebuilt for the new member.
                                                app.itemIdx = 0;
                                                app.itemIdxSta = 0;
                                                soubi_list_set(app, app.scr_hensu[269 + app.show_chr], app.selEqu);
                                                use_zoku_set(app, app.scr_hensu[269 + app.show_chr], 2);
                                            }
                                        }
                                        else if ((app.joyTrg & _KEY_DIR_SELECT) != 0L)
                                        {
                                            // Select on the member row focuses the slots.
                                            snd_req_sub(app, KEY_DIR_4, 1);
                                            app.selTyp = 1;
                                            app.sftKeyChg2 = KEY_DIR_8;
                                        }
                                    }
                                }
                            }
                            else if ((app.mnuFlg & 32768) == 0)
                            {
                                // Item list for the slot, outside the detail list.
                                app.itemIdx = item_list_ctrl(app, app.itemIdx, app.itemIdxSta, 4, 6);
                                if ((app.joyTrg & _KEY_DIR_SELECT) != 0L)
                                {
                                    // Equipping is allowed for the 9999 entry, for even slots, for
                                    // items with a non-zero effect column, or when ace_soubi_chk
                                    // returns 0; otherwise select does nothing.
                                    if (app.have_item_list[app.itemIdx] == 9999 || (app.selEqu & 1) == 0 || item_dat_tbl[app.have_item_list[app.itemIdx]][2] != 0 || ace_soubi_chk(app, app.show_chr, app.have_item_list[app.itemIdx]) == 0)
                                    {
                                        snd_req_sub(app, KEY_DIR_4, 1);
                                        // item_soubi applies the choice to the member, then the
                                        // slot view returns with a fresh list.
                                        item_soubi(app, app.selEqu, app.have_item_list[app.itemIdx], app.scr_hensu[269 + app.show_chr], -1);
                                        app.show_equ_sel = 0;
                                        soubi_list_set(app, app.scr_hensu[269 + app.show_chr], app.selEqu);
                                        app.itemIdx = 0;
                                        app.itemIdxSta = 0;
                                        app.sftKeyChg2 = KEY_DIR_8;
                                    }
                                }
                                else if ((app.joyTrg & 512L) != 0L && (app.selEqu & 1) == 0)
                                {
                                    // 512 on an even slot opens the detail list and saves the
                                    // position for 1462.
                                    snd_req_sub(app, KEY_DIR_4, 1);
                                    app.selOdr = 0;
                                    app.selSys = 0;
                                    app.itemIdxKeep = app.itemIdx;
                                    app.itemIdxStaKeep = app.itemIdxSta;
                                    app.sftKeyChg2 = 0;
                                    if (app.have_item_list_max > 0)
                                    {
                                        jyukuren_item_set(app);
                                        // If the cursor is row 8 or beyond, the window start is
                                        // moved so it stays visible: index 10 gives start 3.
                                        if (app.itemIdx >= 8)
                                        {
                                            app.itemIdxSta = app.itemIdx - 7;
                                        }
                                    }
                                    app.mnuFlg |= 32768;
                                    app.selJyu = 0;
                                    drag_button_init(0, 1, 272, 79, app.have_item_list_max, 4, 2, null);
                                }
                                else if (drag_button_stat_chk(0) == 0)
                                {
                                    // Cursor keys; the label is recomputed each call.
                                    item_csr_ctrl(app, 3, app.have_item_list_max, 2);
                                    drag_button_idx_chk(0, app.itemIdxSta);
                                    app.sftKeyChg2 = 0;
                                    if (app.selEqu == 0 || app.selEqu == 2)
                                    {
                                        app.sftKeyChg2 = KEY_DIR_23;
                                    }
                                    sbar_key_chk(app);
                                }
                            }
                        }
                        else if (app.selMnu == 4)
                        {
                            // Formation menu: touch mask 2139095040 picks either a member (no pick
                            // pending) or a grid cell.
                            if ((app.joyCnt & 1225L) == 0L && (app.joyTrg & 2139095040L) != 0L)
                            {
                                idx = get_sc_key_idx(app.joyTrg & 2139095040L);
                                // With no pick pending the touched index is a slot and its stored
                                // row is copied into selSubPos.
                                if (app.selCurPos < 0)
                                {
                                    app.selPos = (short)idx;
                                    app.selSubPos = app.scr_hensu[514 + app.scr_hensu[269 + app.selPos]];
                                    app.joyTrg |= _KEY_DIR_SELECT;
                                }
                                else
                                {
                                    // With a pick pending the index is a grid cell four wide: 6
                                    // gives column 2, row 1.
                                    app.selPos = (short)(idx % 4);
                                    app.selSubPos = (short)(idx / 4);
                                    app.joyTrg |= _KEY_DIR_SELECT;
                                }
                            }
                            // joyCnt bits 1 and 8 move left and right with wrap; with no pick, the
                            // row cursor follows the member's stored row.
                            if ((app.joyCnt & 1L) != 0L)
                            {
                                app.selPos--;
                                if (app.selPos < 0)
                                {
                                    app.selPos += (short)app.player_max;
                                }
                                if (app.selCurPos < 0)
                                {
                                    app.selSubPos = app.scr_hensu[514 + app.scr_hensu[269 + app.selPos]];
                                }
                                if (app.player_max > 1)
                                {
                                    snd_req_sub(app, KEY_DIR_3, 1);
                                }
                            }
                            else if ((app.joyCnt & 8L) != 0L)
                            {
                                // Moving right wraps at player_max.
                                app.selPos++;
                                if (app.selPos >= app.player_max)
                                {
                                    app.selPos = 0;
                                }
                                if (app.selCurPos < 0)
                                {
                                    app.selSubPos = app.scr_hensu[514 + app.scr_hensu[269 + app.selPos]];
                                }
                                if (app.player_max > 1)
                                {
                                    snd_req_sub(app, KEY_DIR_3, 1);
                                }
                            }
                            else if ((app.joyCnt & 192L) != 0L)
                            {
                                // Keys 64 and 128 switch between rows 0 and 1, only while a pick
                                // is pending.
                                if (app.selCurPos >= 0)
                                {
                                    if ((app.joyCnt & 64L) != 0L)
                                    {
                                        app.selSubPos++;
                                        if (app.selSubPos >= 2)
                                        {
                                            app.selSubPos = 0;
                                        }
                                    }
                                    else if ((app.joyCnt & 128L) != 0L)
                                    {
                                        app.selSubPos--;
                                        if (app.selSubPos < 0)
                                        {
                                            app.selSubPos = 1;
                                        }
                                    }
                                    snd_req_sub(app, KEY_DIR_3, 1);
                                }
                            }
                            else if ((app.joyTrg & _KEY_DIR_SELECT) != 0L)
                            {
                                // First select picks a member; the second writes the new row and
                                // swaps the two slots.
                                snd_req_sub(app, KEY_DIR_4, 1);
                                if (app.selCurPos < 0)
                                {
                                    // The picked member's old row is kept in selCurSubPos for the
                                    // swap below.
                                    app.selCurPos = app.selPos;
                                    app.selCurSubPos = app.scr_hensu[514 + app.scr_hensu[269 + app.selCurPos]];
                                }
                                else
                                {
                                    // The picked member takes the chosen row. If the target is a
                                    // different slot already on that row, it takes the picked
                                    // member's old row.
                                    app.scr_hensu[514 + app.scr_hensu[269 + app.selCurPos]] = app.selSubPos;
                                    if (app.selPos != app.selCurPos && app.selSubPos == app.scr_hensu[514 + app.scr_hensu[269 + app.selPos]])
                                    {
                                        app.scr_hensu[514 + app.scr_hensu[269 + app.selPos]] = app.selCurSubPos;
                                    }
                                    // The character numbers of the two slots are swapped. Example:
                                    // slot 0 holds A on row 0 and slot 2 holds C on row 1; picking
                                    // slot 0 and confirming slot 2 on row 1 gives A row 1, C row
                                    // 0, then slot 0 holds C and slot 2 holds A.
                                    idx = app.scr_hensu[269 + app.selCurPos];
                                    app.scr_hensu[269 + app.selCurPos] = app.scr_hensu[269 + app.selPos];
                                    app.scr_hensu[269 + app.selPos] = (short)idx;
                                    app.selCurPos = -1;
                                }
                            }
                        }
                        else if (app.selMnu == 6)
                        {
                            // Quest menu: show_quest 0 and 1 are two lists, switched with 64 and
                            // 128 or touch.
                            int keyHit = 0;
                            if ((app.joyCnt & 1225L) == 0L && (app.joyTrg & 25165824L) != 0L)
                            {
                                idx = get_sc_key_idx(app.joyTrg & 25165824L);
                                if (app.show_quest != idx)
                                {
                                    keyHit = 1;
                                }
                                else if (app.selTyp == 0)
                                {
                                    app.joyTrg |= _KEY_DIR_SELECT;
                                }
                            }
                            if (app.selTyp == 0 || keyHit == 1)
                            {
                                // Keys 64 and 128 flip the list; touch 16777216 moves only to list
                                // 1 and 8388608 only to list 0.
                                if ((app.joyTrg & 192L) != 0L || keyHit == 1 && (app.joyTrg & 25165824L) != 0L)
                                {
                                    snd_req_sub(app, KEY_DIR_3, 1);
                                    idx = 0;
                                    // idx becomes 1 when the list actually changes, so the scroll
                                    // reset below runs once.
                                    if (app.show_quest == 0 && ((app.joyTrg & 192L) != 0L || (app.joyTrg & 16777216L) != 0L))
                                    {
                                        idx = 1;
                                        app.show_quest = 1;
                                        set_quest_list(app, 1);
                                        // Counts for the shown list are stored at 277 and 632 for
                                        // the display.
                                        app.scr_hensu[277] = get_quest_num(app, 0, 1);
                                        app.scr_hensu[632] = get_quest_num(app, 1, 1);
                                    }
                                    else if (app.show_quest == 1 && ((app.joyTrg & 192L) != 0L || (app.joyTrg & 8388608L) != 0L))
                                    {
                                        idx = 1;
                                        app.show_quest = 0;
                                        set_quest_list(app, 0);
                                        app.scr_hensu[277] = get_quest_num(app, 0, 0);
                                        app.scr_hensu[632] = get_quest_num(app, 1, 0);
                                    }
                                    // The list has two entries per row, so the count is rounded up
                                    // to even: 9 entries give 10.
                                    if (idx != 0)
                                    {
                                        app.itemIdxSta = 0;
                                        // The cursor starts at get_top_quest_no; negative means
                                        // none, giving 0.
                                        app.itemIdx = get_top_quest_no(app);
                                        if (app.itemIdx < 0)
                                        {
                                            app.itemIdx = 0;
                                        }
                                        else if (app.have_item_list_max + (app.have_item_list_max & 1) > 6 && app.itemIdx >= app.have_item_list_max + (app.have_item_list_max & 1) - 6)
                                        {
                                            // A cursor within the last 6 entries shows the last
                                            // full page: 10 rounded, top 7, start 4.
                                            app.itemIdxSta = app.have_item_list_max + (app.have_item_list_max & 1) - 6;
                                        }
                                        else if (app.itemIdx >= 6)
                                        {
                                            // Otherwise a cursor at 6 or more starts the window at
                                            // its even index: 7 gives 6.
                                            app.itemIdxSta = app.itemIdx - (app.itemIdx & 1);
                                        }
                                        drag_button_init(0, 1, 275, 78, app.have_item_list_max, 3, 2, null);
                                        drag_button_idx_chk(0, app.itemIdxSta);
                                    }
                                }
                                else if ((app.joyTrg & _KEY_DIR_SELECT) != 0L)
                                {
                                    // Select moves focus into the list.
                                    snd_req_sub(app, KEY_DIR_4, 1);
                                    app.sftKeyChg = KEY_DIR_13;
                                    app.selTyp = 1;
                                    drag_button_idx_chk(0, app.itemIdxSta);
                                }
                            }
                            // With the list focused, item_list_ctrl moves the cursor two columns
                            // wide.
                            if (app.selTyp != 0)
                            {
                                app.itemIdx = item_list_ctrl(app, app.itemIdx, app.itemIdxSta, 2, 6);
                            }
                            else if (app.selTyp == 0 && (app.joyTrg & 2113929216L) != 0L)
                            {
                                // As at 1960, a key in mask 2113929216 moves focus into the list
                                // at once.
                                drag_button_idx_chk(0, app.itemIdxSta);
                                app.itemIdx = item_list_ctrl(app, app.itemIdx, app.itemIdxSta, 2, 6);
                                app.selTyp = 1;
                                app.sftKeyChg = KEY_DIR_13;
                            }
                            if (app.selTyp != 0)
                            {
                                // _KEY_DIR_SOFT1 jumps to the next entry from
                                // get_quest_no_end_num; a negative result leaves the cursor
                                // unchanged and makes no sound.
                                if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L)
                                {
                                    idx = app.itemIdx;
                                    app.itemIdx = get_quest_no_end_num(app, 0, app.itemIdx, 1);
                                    if (app.itemIdx < 0)
                                    {
                                        app.itemIdx = idx;
                                    }
                                    else
                                    {
                                        snd_req_sub(app, KEY_DIR_4, 1);
                                        // Scrolling is only adjusted for more than 6 entries; the
                                        // window is 6 entries and must start on an even index.
                                        if (app.have_item_list_max > 6)
                                        {
                                            if (app.itemIdx > app.itemIdxSta + 5)
                                            {
                                                app.itemIdxSta = app.itemIdx - 5;
                                            }
                                            else if (app.itemIdx < app.itemIdxSta)
                                            {
                                                if (app.itemIdx < 6)
                                                {
                                                    app.itemIdxSta = 0;
                                                }
                                                else
                                                {
                                                    app.itemIdxSta = app.itemIdx - 5;
                                                }
                                            }
                                            // Rounds the start up to even: 12 entries, start 0,
                                            // jump to 8 gives 8 - 5 = 3, then 4.
                                            app.itemIdxSta = app.itemIdxSta + (app.itemIdxSta & 1);
                                            drag_button_idx_chk(0, app.itemIdxSta);
                                        }
                                    }
                                }
                                else if (drag_button_stat_chk(0) == 0)
                                {
                                    item_csr_ctrl(app, 3, app.have_item_list_max, 2);
                                    drag_button_idx_chk(0, app.itemIdxSta);
                                    sbar_key_chk(app);
                                }
                            }
                        }
                        else if (app.selMnu == 5)
                        {
                            // System menu: without the USER_KEY_BUTTON_MAX prompt, choose an
                            // entry; with it, answer the prompt.
                            if ((app.mnuFlg & USER_KEY_BUTTON_MAX) == 0)
                            {
                                // Touch picks the entry and forces select.
                                if ((app.joyCnt & 1225L) == 0L && (app.joyTrg & 528482304L) != 0L)
                                {
                                    app.selSys = get_sc_key_idx(app.joyTrg & 528482304L);
                                    sel_ctrl_sub_init(app, 2, app.selSys, 6, 3, 1);
                                    app.joyTrg |= _KEY_DIR_SELECT;
                                }
                                // Select leads to the entry's game phase when allowed.
                                if ((app.joyTrg & _KEY_DIR_SELECT) != 0L)
                                {
                                    // Entry 0 needs scr_flg[KEY_DIR_2] 0, scr_hensu[230] 0 and no
                                    // battle jump; entry 5 needs no battle jump; other entries
                                    // always pass the test.
                                    if (app.scr_flg[KEY_DIR_2] == 0 && app.scr_hensu[230] == 0 && app.btl_jump == 0 && app.selSys == 0 || (app.btl_jump == 0 && app.selSys == 5 || (app.joyTrg & _KEY_DIR_SELECT) != 0L && app.selSys != 0 && app.selSys != 5))
                                    {
                                        snd_req_sub(app, KEY_DIR_4, 1);
                                        // Entry 3 is refused while scr_flg[221] is set, with a
                                        // message.
                                        if (app.selSys != 3 || app.scr_flg[221] == 0)
                                        {
                                            app.last_cur_col = app.cur_col;
                                            app.bk_gamPha = app.gamPha;
                                            app.bk_bgm = app.bgm_no;
                                            app.not_flip_cnt = 1;
                                            // The current phase, BGM and cursor colour are saved
                                            // before switching to sys_menu_chg_pha[selSys].
                                            app.gamPha = sys_menu_chg_pha[app.selSys];
                                            app.selOpt = 0;
                                            app.help_idx = app.help_sub_idx = 0;
                                        }
                                        else if (japan)
                                        {
                                            dialog(app, "現在は利用できません");
                                        }
                                        else
                                        {
                                            dialog(app, "Cannot use at this time!");
                                        }
                                    }
                                }
                                else if ((app.joyCnt & DEF_KEY_MOVE) != 0L)
                                {
                                    // Held movement keys (DEF_KEY_MOVE) move the cursor.
                                    app.selSys = sel_ctrl(app);
                                }
                                else if ((app.joyCnt & 512L) != 0L)
                                {
                                    // Held 512 opens the prompt: battle_flg is cleared, and 1602
                                    // or 2785 set it back in battle phase when the prompt closes.
                                    app.mnuFlg |= USER_KEY_BUTTON_MAX;
                                    app.selAsk = 1;
                                    app.battle_flg = false;
                                    app.selNum = app.selSys = 7;
                                    snd_req_sub(app, KEY_DIR_4, 1);
                                }
                            }
                            else
                            {
                                // Prompt: touch on the answer keys picks the answer and confirms.
                                int keyHit = 0;
                                if ((app.joyCnt & 1225L) == 0L && (app.joyTrg & 25165824L) != 0L)
                                {
                                    idx = get_sc_key_idx(app.joyTrg & 25165824L);
                                    app.selAsk = idx;
                                    keyHit = 1;
                                }
                                // Answer 0 sets scr_hensu[6] to 1 and leaves the prompt open;
                                // answer 1 closes it.
                                if ((app.joyTrg & _KEY_DIR_SELECT) != 0L || keyHit == 1)
                                {
                                    if (app.selAsk == 0)
                                    {
                                        app.scr_hensu[6] = 1;
                                    }
                                    else
                                    {
                                        // Closing clears bit 64 and resets the selection to 0.
                                        snd_req_sub(app, KEY_DIR_4, 1);
                                        app.mnuFlg &= -65;
                                        app.selNum = app.selSys = 0;
                                        if (app.gamPha == KEY_DIR_21)
                                        {
                                            app.battle_flg = true;
                                        }
                                    }
                                }
                                else if ((app.joyCnt & 192L) != 0L)
                                {
                                    // Keys 64 and 128 flip the answer with (selAsk + 1) & 1.
                                    snd_req_sub(app, KEY_DIR_3, 1);
                                    app.selAsk = app.selAsk + 1 & 1;
                                }
                            }
                        }
                    }
                    else if ((app.joyTrg & 512L) != 0L && app.show_chr_sel == 0 && app.menu_act_time == 0)
                    {
                        // At the top column, 512 opens the quest list when no member selection or
                        // menu delay is active; -9 clears bit 8 of cptDrw.
                        app.cptDrw &= -9;
                        app.mnuFlg |= KEY_DIR_3;
                        // The current menu is kept in selSys so closing the quest list returns to
                        // it (1717).
                        app.selSys = app.selMnu;
                        snd_req_sub(app, KEY_DIR_4, 1);
                        // Quest list state: list 0, the first soft label hidden, no formation
                        // pick.
                        app.selMnu = 6;
                        app.show_quest = 0;
                        app.sftKeyChg = 0;
                        app.sftKeyChg2 = 3;
                        app.selCurPos = -1;
                        set_quest_list(app, 0);
                        app.selTyp = 0;
                        app.itemIdxSta = 0;
                        // Same window rule as 2633.
                        app.itemIdx = get_top_quest_no(app);
                        if (app.itemIdx < 0)
                        {
                            app.itemIdx = 0;
                        }
                        else if (app.have_item_list_max + (app.have_item_list_max & 1) > 6 && app.itemIdx >= app.have_item_list_max + (app.have_item_list_max & 1) - 6)
                        {
                            app.itemIdxSta = app.have_item_list_max + (app.have_item_list_max & 1) - 6;
                        }
                        else if (app.itemIdx >= 6)
                        {
                            app.itemIdxSta = app.itemIdx - (app.itemIdx & 1);
                        }
                        drag_button_init(0, 1, 275, 78, app.have_item_list_max, 3, 2, null);
                        drag_button_idx_chk(0, app.itemIdxSta);
                    }
                    else if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L)
                    {
                        // Cancel: from member selection it returns to the menu column; otherwise
                        // the whole menu closes and the method returns.
                        snd_req_sub(app, KEY_DIR_4, 1);
                        // Member selection ends and the menu cursor is set up again.
                        if (app.show_chr_sel != 0)
                        {
                            app.show_chr_sel = 0;
                            sel_ctrl_sub_init(app, 2, app.selMnu, 6, 3, 1);
                            app.sftKeyChg2 = KEY_DIR_14;
                        }
                        else
                        {
                            // Closing clears mnuFlg and bit 256 of joyTrg so the key does not act
                            // again, and pad_chg_wait 5 delays pad changes.
                            app.map_rewrite_flg = 1;
                            app.mnuFlg = 0;
                            app.pad_chg_wait = 5;
                            app.scr_hensu[7] = 0;
                            app.joyTrg &= -257L;
                            app.sftKeyChg = 2;
                            // In phase KEY_DIR_0 the map images and pad drawing are restored;
                            // label KEY_DIR_7 is offered only when the same conditions as entry 0
                            // of the system menu hold.
                            if (app.gamPha == KEY_DIR_0)
                            {
                                app.sftKeyChg2 = 0;
                                if (app.scr_flg[KEY_DIR_2] == 0 && app.scr_hensu[230] == 0 && app.btl_jump == 0)
                                {
                                    app.sftKeyChg2 = KEY_DIR_7;
                                }
                                // The images are freed and then set up again for the map view.
                                menu_bup_clear(app);
                                image_ptn_set_name(app, "bup", 5, bup_all8_ptn, 562, 8, 128);
                                app.key_spr_not_draw = 0;
                                app.key_pad_not_draw = 0;
                            }
                            else if (app.gamPha == KEY_DIR_21)
                            {
                                app.sftKeyChg2 = 0;
                                app.sftKeyChg2 = 6;
                            }
                            app.not_flip_cnt = 2;
                            // The return skips the cptDrw update, since mnuFlg is 0.
                            return;
                        }
                    }
                    else
                    {
                        // Top column: touch or select opens a menu, or confirms a member when
                        // member selection is active.
                        int keyHit = 0;
                        // Touch keys are read only with no menu delay and none of the joyCnt bits
                        // in 1225.
                        if (app.menu_act_time == 0 && (app.joyCnt & 1225L) == 0L)
                        {
                            if (app.show_chr_sel == 0)
                            {
                                if ((app.joyTrg & 528482304L) != 0L)
                                {
                                    app.selMnu = get_sc_key_idx(app.joyTrg & 528482304L);
                                    sel_ctrl_sub_init(app, 2, app.selMnu, 6, 3, 1);
                                    keyHit = 1;
                                }
                            }
                            else if ((app.joyTrg & 125829120L) != 0L)
                            {
                                app.show_chr = (sbyte)get_sc_key_idx(app.joyTrg & 125829120L);
                                keyHit = 1;
                            }
                        }
                        // A touch counts as select.
                        if ((app.joyTrg & _KEY_DIR_SELECT) != 0L || keyHit == 1)
                        {
                            // Opening a menu resets all shared cursors and use state, since every
                            // menu reuses the same fields.
                            if (app.show_chr_sel == 0 && app.menu_act_time == 0)
                            {
                                snd_req_sub(app, KEY_DIR_4, 1);
                                app.cptDrw &= -9;
                                app.mnuFlg |= KEY_DIR_3;
                                app.itemIdxSta = 0;
                                app.itemIdx = 0;
                                app.show_stat_sel = 0;
                                app.show_chr = 0;
                                app.selGrp = 0;
                                app.selSys = 0;
                                app.selCurPos = -1;
                                app.selCurSubPos = -1;
                                app.item_use_mode = 0;
                                app.use_item_time = 0;
                                app.use_item_num = -1;
                                app.use_item_chr = -1;
                                app.selEqu = 0;
                                app.selUse = 0;
                                app.selSubMnu = 0;
                                app.sftKeyChg2 = 0;
                                // Formation menu: party size, cursor and the stored row of slot 0
                                // are set, and two image sets are loaded; 1693 frees them.
                                if (app.selMnu == 4)
                                {
                                    app.sub_menu_flg = 0;
                                    app.player_max = (sbyte)player_num_get(app);
                                    app.selCurPos = -1;
                                    app.selPos = 0;
                                    // The cursor covers player_max slots.
                                    sel_ctrl_sub_init(app, 0, 0, app.player_max, 1, 0);
                                    app.selSubPos = app.scr_hensu[514 + app.scr_hensu[269 + app.selPos]];
                                    image_ptn_set_name(app, "set", KEY_DIR_5, bt_cha_ptn, 452, KEY_DIR_9, 128);
                                    image_ptn_set_name(app, "set", KEY_DIR_6, bt_cha2_ptn, 478, KEY_DIR_10, 128);
                                }
                                else if (app.selMnu == 1)
                                {
                                    // Skill, equipment and status menus first choose a member; -17
                                    // clears bit 16 while keeping the submenu bit.
                                    app.sftKeyChg2 = 0;
                                    app.show_chr_sel = 1;
                                    app.mnuFlg &= -17;
                                    sel_ctrl_sub_init(app, 1, app.show_chr, app.player_max, 1, 1);
                                }
                                else if (app.selMnu == 2)
                                {
                                    app.sftKeyChg2 = 0;
                                    app.show_chr_sel = 1;
                                    app.mnuFlg &= -17;
                                    sel_ctrl_sub_init(app, 1, app.show_chr, app.player_max, 1, 1);
                                }
                                else if (app.selMnu == 3)
                                {
                                    app.sftKeyChg2 = 0;
                                    app.show_chr_sel = 1;
                                    app.mnuFlg &= -17;
                                    sel_ctrl_sub_init(app, 1, app.show_chr, app.player_max, 1, 1);
                                }
                                else if (app.selMnu == 0)
                                {
                                    // Item menu: group 0 list and only tab 0 marked in
                                    // have_item_type_lock_chk.
                                    app.have_item_list_max = 0;
                                    app.selGrp = 0;
                                    app.selTyp = 0;
                                    app.selSys = 0;
                                    app.itemIdx = 0;
                                    app.itemIdxSta = 0;
                                    app.item_chg_sel = -1;
                                    app.player_max = (sbyte)player_num_get(app);
                                    item_list_make(app, 0);
                                    app.sftKeyChg2 = 0;
                                    // The first tab is marked, matching the group 0 list just
                                    // built.
                                    app.have_item_type_lock_chk[0] = 1;
                                    app.have_item_type_lock_chk[1] = 0;
                                    app.have_item_type_lock_chk[2] = 0;
                                    app.have_item_type_lock_chk[3] = 0;
                                }
                                else if (app.selMnu == 5)
                                {
                                    // System menu: the current phase and BGM are saved for the
                                    // phase switch at 2736.
                                    app.selSys = 0;
                                    app.selGrp = 0;
                                    app.sftKeyChg = 3;
                                    app.sftKeyChg2 = 9;
                                    sel_ctrl_sub_init(app, 2, app.selSys, 6, 3, 1);
                                    app.bk_gamPha = app.gamPha;
                                    app.bk_bgm = app.bgm_no;
                                    app.selOpt = 0;
                                    app.help_idx = app.help_sub_idx = 0;
                                    app.help_idx_sta = 0;
                                    app.not_flip_cnt = 1;
                                }
                                else if ((app.joyTrg & _KEY_DIR_SELECT) != 0L)
                                {
                                    // Any other menu value runs the prompt answer handling, like
                                    // 2774.
                                    if (app.selAsk == 0)
                                    {
                                        app.scr_hensu[6] = 1;
                                    }
                                    else
                                    {
                                        snd_req_sub(app, KEY_DIR_4, 1);
                                        app.mnuFlg &= -65;
                                        if (app.gamPha == KEY_DIR_21)
                                        {
                                            app.battle_flg = true;
                                        }
                                    }
                                }
                                else if ((app.joyCnt & 9L) != 0L)
                                {
                                    // Movement bits 1 and 8 flip the prompt answer.
                                    snd_req_sub(app, KEY_DIR_3, 1);
                                    app.selAsk = app.selAsk + 1 & 1;
                                }
                            }
                            else if (app.show_chr_sel != 0)
                            {
                                // A member was chosen from member selection; the submenu bit is
                                // set again for the chosen menu.
                                snd_req_sub(app, KEY_DIR_4, 1);
                                app.mnuFlg |= KEY_DIR_3;
                                // Status menu opens with group 0 and label KEY_DIR_MOVE.
                                if (app.selMnu == 3)
                                {
                                    app.sftKeyChg2 = KEY_DIR_MOVE;
                                    app.selGrp = 0;
                                }
                                else if (app.selMnu == 2)
                                {
                                    // Equipment menu opens on slot 0 with that slot's list built
                                    // and focus on the slots.
                                    app.show_equ_sel = 0;
                                    app.selEqu = 0;
                                    app.selAsk = 0;
                                    sel_ctrl_sub_init(app, 2, app.selEqu, 4, 2, 2);
                                    chrNo = app.scr_hensu[269 + app.show_chr];
                                    soubi_list_set(app, chrNo, 0);
                                    use_zoku_set(app, chrNo, 2);
                                    app.selTyp = 1;
                                    app.sftKeyChg2 = KEY_DIR_8;
                                }
                                else if (chr_hp_get(app, app.scr_hensu[269 + app.show_chr], 1) > 0 && (app.scr_hensu[464 + app.scr_hensu[269 + app.show_chr]] & SYS_KEY_BUTTON_MOVE_END) == 0)
                                {
                                    // Skill menu opens only for a member that is alive and lacks
                                    // the SYS_KEY_BUTTON_MOVE_END bit, as at 2199.
                                    chrNo = app.scr_hensu[269 + app.show_chr];
                                    use_zoku_set(app, chrNo, 0);
                                    if (app.use_zoku_max == 0)
                                    {
                                        app.mnuFlg &= -17;
                                        if (japan)
                                        {
                                            dialog(app, "スキルを扱える状態ではありません");
                                        }
                                        else
                                        {
                                            dialog(app, "Cannot use skills!");
                                        }
                                    }
                                    else
                                    {
                                        app.selPos = 0;
                                        app.selGrp = 0;
                                        app.itemIdx = 0;
                                        app.itemIdxSta = 0;
                                        app.selTyp = 1;
                                        app.have_item_list_max = 0;
                                        use_skill_list_set(app, 0, chrNo, 2);
                                        for (idx = 0; idx < 4; idx++)
                                        {
                                            app.have_item_type_lock_chk[idx] = 0;
                                        }
                                        app.have_item_type_lock_chk[app.show_chr] = 1;
                                        drag_button_init(0, 1, 272, 79, app.have_item_list_max, 3, 2, null);
                                    }
                                }
                                else
                                {
                                    // Down or blocked member: the submenu bit stays set and a
                                    // message is shown.
                                    app.mnuFlg &= -17;
                                    if (japan)
                                    {
                                        dialog(app, "使用できる状態ではありません!");
                                    }
                                    else
                                    {
                                        dialog(app, "Cannot use with current status!");
                                    }
                                }
                            }
                        }
                        else if (app.show_chr_sel == 0 && app.menu_act_time == 0)
                        {
                            // With nothing confirmed, held movement keys move the menu cursor.
                            if ((app.joyCnt & DEF_KEY_MOVE) != 0L)
                            {
                                app.selMnu = sel_ctrl(app);
                            }
                        }
                        else if (app.show_chr_sel != 0 && (app.joyCnt & 192L) != 0L)
                        {
                            // During member selection, keys 64 and 128 move the member cursor.
                            app.show_chr = (sbyte)sel_ctrl(app);
                        }
                    }
                }
            }
            // In phase 10 with mnuFlg exactly KEY_DIR_19, redraw bit 1 is also requested.
            if (app.gamPha == 10 && app.mnuFlg == KEY_DIR_19)
            {
                app.cptDrw |= 1;
            }
            // Every set bit of mnuFlg becomes a redraw request, so a mode change is drawn in the
            // call it happens.
            app.cptDrw |= app.mnuFlg;
        }
}
