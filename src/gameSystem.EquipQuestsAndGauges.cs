/*
 * Implements equipment changes, quest-list building and searching, map item counting, party-wide
 * percentage damage, and the drawing of bar gauges and party status panels. item_soubi writes the
 * equipped item into scr_hensu and cascades into other slots through recursive calls. It then
 * recomputes stats and adjusts inventory counts in scr_flg. The quest helpers share one
 * convention: quest_narabi_tbl positions 0..74 form the first block and 75..98 the second, and a
 * quest's state sits in scr_flg[400 + quest]. set_quest_list must fill have_item_list before
 * get_quest_no_end_num walks it. Several gauge routines come in pairs whose mode 0 pass draws only
 * backgrounds and whose other pass draws only the bars.
 */
using UnityEngine;

public partial class gameSystem {
    /// <summary>
    /// Equips item_no, or ini_soubi when that is not negative, into the slot that mode selects for
    /// soubi_chr; 9999 empties the slot and is stored as -1. Unless ini_soubi is -2, the change can
    /// cascade into a recursive call that empties a linked slot. The item the slot held before goes
    /// back into its scr_flg count. The new item is taken from its count only when ini_soubi is
    /// negative.
    /// </summary>
    private void item_soubi(gameSystem.GameLib app, int mode, int item_no, int soubi_chr, int ini_soubi) {
        // Turns the slot type of this mode into a single bit, so the branches below can compare it
        // against 1, 2, 4 and 8.
        int slotType = 1 << soubi_type_tbl[mode];
        int oldItem;
        short newItem;
        if (ini_soubi < 0) {
            newItem = (short)item_no;
        } else {
            newItem = (short)ini_soubi;
        }
        // Read before the overwrite, so the replaced item can be returned to inventory and checked
        // against item 218 further down.
        oldItem = app.scr_hensu[soubi_idx_tbl[mode] + soubi_chr];
        if (newItem == 9999) {
            app.scr_hensu[soubi_idx_tbl[mode] + soubi_chr] = -1;
        } else {
            app.scr_hensu[soubi_idx_tbl[mode] + soubi_chr] = newItem;
        }
        if (slotType == 2) {
            ootaka_soubi_chk(app);
            // Empties the mode 3 slot when all of these hold: its item has flag bit 2 in
            // item_dat_tbl, and it is not the same item as the one in the 338 slot.
            if (ini_soubi != -2 && app.scr_hensu[533 + soubi_chr] != -1 && (item_dat_tbl[app.scr_hensu[533 + soubi_chr]][0] & 2) != 0 && app.scr_hensu[338 + soubi_chr] != app.scr_hensu[533 + soubi_chr]) {
                item_soubi(app, 3, 9999, soubi_chr, ini_soubi);
            }
        } else if (slotType == 8) {
            ootaka_soubi_chk(app);
            if (ini_soubi != -2) {
                // Clears this character's three values at 488 + chr*3 and the one at 525 + chr
                // whenever this slot changes, unless ini_soubi is -2.
                app.scr_hensu[488 + soubi_chr * 3] = 0;
                app.scr_hensu[525 + soubi_chr] = 0;
                app.scr_hensu[489 + soubi_chr * 3] = 0;
                app.scr_hensu[490 + soubi_chr * 3] = 0;
                // The reverse of the slotType 2 check: empties the mode 1 slot when its item has
                // flag bit 8 and differs from the item in the 533 slot.
                if (app.scr_hensu[338 + soubi_chr] != -1 && (item_dat_tbl[app.scr_hensu[338 + soubi_chr]][0] & 8) != 0 && app.scr_hensu[338 + soubi_chr] != app.scr_hensu[533 + soubi_chr]) {
                    item_soubi(app, 1, 9999, soubi_chr, ini_soubi);
                }
                // Sets bit 15 of the 464 value while ace_soubi_chk reports item 218 equipped. The
                // OR with -32768 also sets every higher bit of an int. party_dmg skips any
                // character whose value has bit 32768 set. When 218 was the item just removed, the
                // AND with 32767 clears bit 15 and everything above it. Both branches reset 1135 +
                // chr.
                if (ace_soubi_chk(app, btl_narabi_idx_get(app, soubi_chr), 218) != 0) {
                    app.scr_hensu[464 + soubi_chr] |= -32768;
                    app.scr_hensu[1135 + soubi_chr] = 0;
                } else if (oldItem == 218) {
                    app.scr_hensu[464 + soubi_chr] &= 32767;
                    app.scr_hensu[1135 + soubi_chr] = 0;
                }
            }
        } else if (slotType == 4) {
            ootaka_soubi_chk(app);
            // Emptying this slot also empties the mode 3 slot.
            if (ini_soubi != -2 && newItem == 9999) {
                item_soubi(app, 3, 9999, soubi_chr, ini_soubi);
            }
        } else if (slotType == 1 && ini_soubi != -2) {
            // Runs bskill_master_chk for the character, and emptying this slot also empties the
            // mode 1 slot.
            bskill_master_chk(app, soubi_chr, 2);
            if (newItem == 9999) {
                item_soubi(app, 1, 9999, soubi_chr, ini_soubi);
            }
        }
        // Recomputes stats only after every cascade has finished, so the totals include the slots
        // those cascades emptied.
        all_stat_add(app, soubi_chr);
        // Inventory counts live at scr_flg[560 + item]. Example: with ini_soubi -1, replacing item
        // 144 with 150 increments scr_flg[704] and decrements scr_flg[710]. An empty old slot (-1)
        // returns nothing.
        if (oldItem >= 0) {
            app.scr_flg[560 + oldItem]++;
        }
        if (ini_soubi < 0 && newItem != 9999) {
            app.scr_flg[560 + newItem]--;
        }
    }
    /// <summary>
    /// Maps an item number to its base value. Numbers from KEY_DIR_ANA_ALL3 up to 143 index
    /// wep_str_tbl from that base. Numbers 144..195 index amr_def_tbl, so item 150 reads
    /// amr_def_tbl[6]. Any other number yields 0.
    /// </summary>
    private int get_soubi_dat(gameSystem.GameLib app, int item_no) {
        int value = 0;
        if (item_no >= KEY_DIR_ANA_ALL3 && item_no < 144) {
            value = wep_str_tbl[item_no - KEY_DIR_ANA_ALL3];
        } else if (item_no >= 144 && item_no < 196) {
            value = amr_def_tbl[item_no - 144];
        }
        return value;
    }
    /// <summary>
    /// Fills have_item_list with quest numbers taken in quest_narabi_tbl order for one block (mode
    /// 0: positions 0..74, otherwise 75..98). It stops at the last quest whose flag is nonzero, so
    /// gaps with flag 0 before that point stay in the list.
    /// </summary>
    private void set_quest_list(gameSystem.GameLib app, int mode) {
        int first = 0;
        int end = 75;
        if (mode != 0) {
            first = 75;
            end = 99;
        }
        int idx;
        int lastIdx = 0;
        idx = first;
        // Records the last position with a nonzero flag. If none is found, lastIdx stays 0. Mode 0
        // then still lists position 0, while in mode 1 the loop below starts at 75, which is past
        // lastIdx + 1 = 1, and the list stays empty.
        for (; idx < end; idx++) {
            if (app.scr_flg[400 + quest_narabi_tbl[idx]] != 0) {
                lastIdx = idx;
            }
        }
        app.have_item_list_max = 0;
        idx = first;
        for (; idx < lastIdx + 1; idx++) {
            app.have_item_list[app.have_item_list_max++] = quest_narabi_tbl[idx];
        }
    }
    /// <summary>
    /// Counts quests in the block chosen by mode. With flg 0 it counts those whose flag is 2 or 3;
    /// with any other flg it counts every quest whose flag is nonzero.
    /// </summary>
    private short get_quest_num(gameSystem.GameLib app, int flg, int mode) {
        int idx, first, end;
        short count = 0;
        first = 0;
        end = 75;
        if (mode != 0) {
            first = 75;
            end = 99;
        }
        for (idx = first; idx < end; idx++) {
            if (flg == 0) {
                if (app.scr_flg[400 + quest_narabi_tbl[idx]] == 2 || app.scr_flg[400 + quest_narabi_tbl[idx]] == 3) {
                    count++;
                }
            } else if (app.scr_flg[400 + quest_narabi_tbl[idx]] != 0) {
                count++;
            }
        }
        return count;
    }
    /// <summary>
    /// Moves the list cursor to the nearest other quest whose flag equals 1, searching backward
    /// when vec is 0 and forward otherwise. If nothing lies in that direction, it wraps around. It
    /// returns -1 only when no listed quest has flag 1. Positions index the block chosen by
    /// show_quest times 75, so show_quest must match the mode used for set_quest_list.
    /// </summary>
    private short get_quest_no_end_num(gameSystem.GameLib app, int flg, int now_csr, int vec) {
        short result = -1;
        int idx;
        if (vec == 0) {
            idx = now_csr - 1;
            for (; idx >= 0; idx--) {
                if (app.scr_flg[400 + quest_narabi_tbl[idx + app.show_quest * 75]] == 1) {
                    result = (short)idx;
                    break;
                }
            }
            // idx only falls below 0 when the first loop found nothing. The wrap search then
            // starts at the list's end and may land on now_csr itself.
            if (idx < 0) {
                idx = app.have_item_list_max - 1;
                for (; idx >= 0; idx--) {
                    if (app.scr_flg[400 + quest_narabi_tbl[idx + app.show_quest * 75]] == 1) {
                        result = (short)idx;
                        break;
                    }
                }
            }
        } else {
            idx = now_csr + 1;
            for (; idx < app.have_item_list_max; idx++) {
                if (app.scr_flg[400 + quest_narabi_tbl[idx + app.show_quest * 75]] == 1) {
                    result = (short)idx;
                    break;
                }
            }
            // Example: with 5 entries, now_csr 3 and flag 1 only at position 1, the first loop
            // checks position 4 and fails, and this wrap returns 1.
            if (idx >= app.have_item_list_max) {
                idx = 0;
                for (; idx < app.have_item_list_max; idx++) {
                    if (app.scr_flg[400 + quest_narabi_tbl[idx + app.show_quest * 75]] == 1) {
                        result = (short)idx;
                        break;
                    }
                }
            }
        }
        return result;
    }
    /// <summary>
    /// Sums the per-place item maxima of places 0..pla-1 on this map, giving the offset where place
    /// pla's items start; pla 0 gives 0.
    /// </summary>
    private int get_map_item_num(gameSystem.GameLib app, int map, int pla) {
        int idx;
        int total = 0;
        for (idx = 0; idx < pla; idx++) {
            total += map_item_max_tbl[map][idx];
        }
        return total;
    }
    private int get_map_item_cnt(gameSystem.GameLib app, int map, int pla) {
        int count = map_item_max_tbl[map][pla];
        return count;
    }
    /// <summary>
    /// Subtracts dmg percent of each targeted member's chr_hp_get value from the value at 278 +
    /// chr*2. It targets one character when idx matches a party member, or every member when idx is
    /// negative. Members whose 464 value has bit 32768 set are skipped. The return value counts the
    /// members hit.
    /// </summary>
    private int party_dmg(gameSystem.GameLib app, int idx, int dmg) {
        int slot, chr, hpDmg;
        int hitCount = 0;
        for (slot = 0; slot < 4; slot++) {
            chr = app.scr_hensu[269 + slot];
            if (chr >= 0) {
                if (idx == chr || idx < 0) {
                    if ((app.scr_hensu[464 + chr] & 32768) == 0) {
                        hpDmg = chr_hp_get(app, chr, 0);
                        // Integer percent with a floor of 1. For example, 250 at 10 percent takes
                        // 25, while 5 at 10 percent rounds to 0 and is raised to 1.
                        hpDmg = hpDmg * dmg / 100;
                        if (hpDmg == 0) {
                            hpDmg = 1;
                        }
                        sint_add(app, app.scr_hensu, 278 + (chr << 1), -hpDmg);
                        // Damage from here never brings the value below 1.
                        if (chr_hp_get(app, chr, 1) <= 0) {
                            sint_set(app, app.scr_hensu, 278 + (chr << 1), 1);
                        }
                        // idx -2 hits the whole party like any negative idx. It also ORs
                        // SYS_KEY_BUTTON_OFF into each hit member's 464 value and zeroes their 444
                        // value.
                        if (idx == -2) {
                            app.scr_hensu[464 + chr] |= SYS_KEY_BUTTON_OFF;
                            app.scr_hensu[444 + chr] = 0;
                        }
                        hitCount++;
                    }
                }
            }
        }
        return hitCount;
    }
    /// <summary>
    /// Draws a framed gauge. The bar area is inset 2 pixels on each side. It has two rows in the
    /// first colour of colors[col] and two in the second, and the part past the bar is filled with
    /// the empty colour. When num_max is not positive, only the frame is drawn. col must be 0..2.
    /// </summary>
    private void stat_gage_draw(gameSystem.GameLib app, int num, int num_max, int col, int x, int y, int wid, int hgt) {
        int len;
        int[][] colors = new int[][]{new int[]{16776960, 16744192, 0}, new int[]{65535, 32767, 0}, new int[]{16766689, 16715903, 0}};
        window_back_fill_draw(app, x, y, wid, hgt);
        x += 2;
        y += 2;
        wid -= 4;
        hgt -= 4;
        if (num_max > 0) {
            // Fixed-point ratio: wid is scaled up by KEY_DIR_6 bits before dividing by num_max,
            // and scaled back down after multiplying by num. This keeps small fractions from
            // truncating to zero early.
            len = (wid << KEY_DIR_6) / num_max;
            len = len * num >> KEY_DIR_6;
            // Any nonzero num shows at least 1 pixel, and num equal to num_max fills the whole
            // width, so rounding can't make a full gauge look short.
            if (num > 0 && len == 0) {
                len = 1;
            } else if (num_max == num) {
                len = wid;
            }
            if (num != 0) {
                __setColor(app, colors[col][0]);
                _drawLine(x, y, x + len - 1, y);
                _drawLine(x, y + 1, x + len - 1, y + 1);
                __setColor(app, colors[col][1]);
                _drawLine(x, y + 2, x + len - 1, y + 2);
                _drawLine(x, y + 3, x + len - 1, y + 3);
                __setColor(app, 9371648);
                _fillRect(x + len, y, wid - len, hgt);
            } else {
                __setColor(app, 9371648);
                _fillRect(x, y, wid, hgt);
            }
        }
    }
    /// <summary>
    /// Same gauge as stat_gage_draw split into two passes: mode 0 draws only the frame, and any
    /// other mode draws only the bar. To get the same picture, both calls need the same
    /// coordinates, with mode 0 first, since the frame would cover the bar.
    /// </summary>
    private void stat_gage_draw2(gameSystem.GameLib app, int num, int num_max, int col, int x, int y, int wid, int hgt, int mode) {
        int len;
        int[][] colors = new int[][]{new int[]{16776960, 16744192, 0}, new int[]{65535, 32767, 0}, new int[]{16766689, 16715903, 0}};
        if (mode == 0) {
            window_back_fill_draw(app, x, y, wid, hgt);
        } else {
            x += 2;
            y += 2;
            wid -= 4;
            hgt -= 4;
            if (num_max > 0) {
                len = (wid << KEY_DIR_6) / num_max;
                len = len * num >> KEY_DIR_6;
                if (num > 0 && len == 0) {
                    len = 1;
                } else if (num_max == num) {
                    len = wid;
                }
                if (num != 0) {
                    __setColor(app, colors[col][0]);
                    _drawLine(x, y, x + len - 1, y);
                    _drawLine(x, y + 1, x + len - 1, y + 1);
                    __setColor(app, colors[col][1]);
                    _drawLine(x, y + 2, x + len - 1, y + 2);
                    _drawLine(x, y + 3, x + len - 1, y + 3);
                    __setColor(app, 9371648);
                    _fillRect(x + len, y, wid - len, hgt);
                } else {
                    __setColor(app, 9371648);
                    _fillRect(x, y, wid, hgt);
                }
            }
        }
    }
    /// <summary>
    /// Draws a 7-pixel-high gauge with a 1-pixel inset. The bar is a top line, a 3-row body and a
    /// bottom line, and the unfilled part is 5 rows of colors[3]. It uses 16.16 fixed point.
    /// Example: wid 100 gives 98 inside; num 3 of 10 gives 98*65536/10 = 642252, times 3 is
    /// 1926756, divided by 65536 is 29 pixels.
    /// </summary>
    private void vol_gage_draw(gameSystem.GameLib app, int num, int num_max, int x, int y, int wid) {
        int len;
        int[] colors = new int[]{16777143, 16630018, 16477186, 9437194};
        window_back_fill_draw(app, x, y, wid, 7);
        wid -= 2;
        x++;
        y++;
        if (num_max > 0) {
            len = wid * 65536 / num_max;
            len = len * num / 65536;
            if (num > 0 && len == 0) {
                len = 1;
            } else if (num_max == num) {
                len = wid;
            }
            if (num != 0) {
                __setColor(app, colors[0]);
                _drawLine(x, y, x + len - 1, y);
                __setColor(app, colors[1]);
                _fillRect(x, y + 1, len, 3);
                __setColor(app, colors[2]);
                _drawLine(x, y + 4, x + len - 1, y + 4);
            }
            // Filled separately from the bar, so it also covers a num of 0 and is skipped when the
            // bar reaches the full width.
            if (wid - len != 0) {
                __setColor(app, colors[3]);
                _fillRect(x + len, y, wid - len, 5);
            }
        }
    }
    /// <summary>
    /// Draws a 14-pixel-high gauge whose level is num / 100; its colours come from levelColors,
    /// whose five entries cover levels 0..4. The bar shows progress within the level. Example: 237
    /// gives level 2 and a 37 percent bar. At exactly 500 the whole bar blinks, switching colour
    /// when bit 1 of sysTim changes. The level digit is drawn in a 10x10 box right of the bar,
    /// which is why wid is reduced by KEY_DIR_MOVE.
    /// </summary>
    private void bskill_gauge_draw(gameSystem.GameLib app, int num, int x, int y, int wid) {
        int len, level;
        int[] blinkColors = new int[]{16777215, 16711680};
        int[][] levelColors = new int[][]{new int[]{35016, 116222}, new int[]{45226, 130761}, new int[]{7324672, 12123649}, new int[]{16678145, 16701697}, new int[]{15466496, 16678145}};
        window_back_fill_draw(app, x, y, wid, 14);
        wid -= KEY_DIR_MOVE;
        level = num / 100;
        if (num == 500) {
            __setColor(app, blinkColors[(app.sysTim & 2) >> 1]);
            _fillRect(x + 2, y + 2, wid, 10);
        } else {
            // The whole area gets the base colour first; the level-coloured bar is then drawn over
            // its left part.
            num %= 100;
            __setColor(app, 16711680);
            _fillRect(x + 2, y + 2, wid, 10);
            len = wid * 65536 / 100;
            len = len * num / 65536;
            if (num > 0 && len == 0) {
                len = 1;
            } else if (num == 100) {
                len = wid;
            }
            if (len != 0) {
                __setColor(app, levelColors[level][0]);
                _drawLine(x + 2, y + 2, x + 2 + len - 1, y + 2);
                _drawLine(x + 2, y + 3, x + 2 + len - 1, y + 3);
                __setColor(app, levelColors[level][1]);
                _fillRect(x + 2, y + 4, len, 7);
                __setColor(app, levelColors[level][0]);
                _drawLine(x + 2, y + 10, x + 2 + len - 1, y + 10);
                _drawLine(x + 2, y + 11, x + 2 + len - 1, y + 11);
            }
        }
        __setColor(app, 0);
        _fillRect(x + wid + 2, y + 2, 10, 10);
        draw_kazu_img(app, level, 1, x + wid + 2, y, 6, 1);
    }
    /// <summary>
    /// Two-pass form of bskill_gauge_draw. Mode 0 draws the frame, a framed box and the level
    /// digit; any other mode draws only the bar. Each pass reduces wid from the caller's value, so
    /// both calls must pass the same wid and num.
    /// </summary>
    private void bskill_gauge_draw2(gameSystem.GameLib app, int num, int x, int y, int wid, int mode) {
        int len, level;
        int[] blinkColors = new int[]{16777215, 16711680};
        int[][] levelColors = new int[][]{new int[]{35016, 116222}, new int[]{45226, 130761}, new int[]{7324672, 12123649}, new int[]{16678145, 16701697}, new int[]{15466496, 16678145}};
        if (mode == 0) {
            window_back_fill_draw(app, x, y, wid, 14);
        } else {
            wid -= KEY_DIR_MOVE;
            level = num / 100;
            if (num == 500) {
                __setColor(app, blinkColors[(app.sysTim & 2) >> 1]);
                _fillRect(x + 2, y + 2, wid, 10);
            } else {
                num %= 100;
                __setColor(app, 16711680);
                _fillRect(x + 2, y + 2, wid, 10);
                len = wid * 65536 / 100;
                len = len * num / 65536;
                if (num > 0 && len == 0) {
                    len = 1;
                } else if (num == 100) {
                    len = wid;
                }
                if (len != 0) {
                    __setColor(app, levelColors[level][0]);
                    _drawLine(x + 2, y + 2, x + 2 + len - 1, y + 2);
                    _drawLine(x + 2, y + 3, x + 2 + len - 1, y + 3);
                    __setColor(app, levelColors[level][1]);
                    _fillRect(x + 2, y + 4, len, 7);
                    __setColor(app, levelColors[level][0]);
                    _drawLine(x + 2, y + 10, x + 2 + len - 1, y + 10);
                    _drawLine(x + 2, y + 11, x + 2 + len - 1, y + 11);
                }
            }
        }
        if (mode == 0) {
            wid -= KEY_DIR_MOVE;
            level = num / 100;
            window_back_fill_draw(app, x + wid + 2, y + 2, 10, 10);
            draw_kazu_img(app, level, 1, x + wid + 2, y, 6, 1);
        }
    }
    /// <summary>
    /// Draws num as digits with pattern 271 beside them. With mode 0 they sit right of the gauge;
    /// otherwise they sit at a fixed 86-pixel offset above it. They move 10 pixels right once num
    /// reaches four digits. The gauge shows progress within the current hundred. Mode 0 draws its
    /// own gradient bar; any other mode delegates to stat_gage_draw with a maximum of 100 and
    /// colour row 2.
    /// </summary>
    private void jyukuren_gauge_draw(gameSystem.GameLib app, int num, int x, int y, int wid, int mode) {
        int len;
        int digitOfs = 0;
        int hgt = 14;
        if (num >= 1000) {
            digitOfs = 10;
        }
        if (mode == 0) {
            draw_ptn(app, 271, x + wid + 8 + KEY_DIR_17 + digitOfs + 4, y + 1);
            draw_kazu(app, num, 1, x + wid + 8 + KEY_DIR_7 + digitOfs + 2, y - 1);
        } else {
            draw_ptn(app, 271, x + 86 + 4, y - KEY_DIR_5 + 2);
            draw_kazu(app, num, 1, x + 86 - KEY_DIR_MOVE + 2, y - KEY_DIR_5 - 1);
        }
        if (mode == 0) {
            window_back_fill_draw(app, x, y, wid + 1, hgt + 1);
            wid -= 3;
            hgt -= 3;
            if (num > 0) {
                if (num == 9999) {
                    num = 100;
                } else {
                    // Maps num to 1..100 instead of 0..99, so an exact multiple of 100 shows full.
                    // For example, 200 gives 100, 201 gives 1 and 250 gives 50. 9999 is forced to
                    // full, and 0 stays empty.
                    num = (num - 1) % 100 + 1;
                }
            }
            if (num == 100) {
                len = wid;
            } else {
                len = wid * 65536 / 100;
                len = len * num / 65536;
                if (num > 0 && len == 0) {
                    len = 1;
                }
                __setColor(app, 6951634);
                _fillRect(x + len + 2, y + 2, wid - len, hgt);
            }
            if (len != 0) {
                gradationV(app, x + 2, y + 2, len, hgt, 16766689, 1044743);
            }
        } else {
            if (num > 0) {
                if (num == 9999) {
                    num = 100;
                } else {
                    num = (num - 1) % 100 + 1;
                }
            }
            stat_gage_draw(app, num, 100, 2, x, y, wid, 8);
        }
    }
    /// <summary>
    /// Draws an experience bar of num out of next in a 7-pixel frame with a 1-pixel inset. next is
    /// the divisor, so it must be nonzero unless it equals num. The unfilled part is painted first,
    /// and the filled part is a vertical gradient.
    /// </summary>
    private void exp_gauge_draw(gameSystem.GameLib app, int num, int x, int y, int wid, int next) {
        window_back_fill_draw(app, x, y, wid, 7);
        wid -= 2;
        int len;
        if (num == next) {
            len = wid;
        } else {
            len = wid * 65536 / next;
            len = len * num / 65536;
            if (num > 0 && len == 0) {
                len = 1;
            }
            __setColor(app, 12543);
            _fillRect(x + len + 1, y + 1, wid - len, 5);
        }
        if (len != 0) {
            gradationV(app, x + 1, y + 1, len, 5, 16772309, 16744731);
        }
    }
    /// <summary>
    /// Draws the party's status panels. Mode 0 draws a row of four equal cells at y 340. Any other
    /// mode draws a column of rows 91 pixels apart, starting at y 78, inside a centred 640-pixel
    /// area shifted by ofs_x. In both layouts, the slot equal to lock_num gets cursor style 1, and
    /// the slot equal to cur (or every slot when cur is 99) gets the selection cursor.
    /// </summary>
    private void party_stat_draw(gameSystem.GameLib app, int cur, int lock_num, int mode, int mnu_sel, int ofs_x) {
        // Skips drawing entirely while character selection is off, any of the cptDrw bits in
        // 532496 is set, and selMnu is 2, 3 or 4.
        if (app.show_chr_sel == 0 && (app.cptDrw & 532496) != 0) {
            if (app.selMnu == 4 || app.selMnu == 3 || app.selMnu == 2) {
                return;
            }
        }
        int slot, chr, px, py, selected, winWidth, colOfs;
        if (mode == 0) {
            int ptnIdx = 1272;
            slot = 0;
            for (; slot < 4; slot++) {
                // The sprite scale is the cell width as a percentage of 160; an 800-pixel display
                // gives 200-pixel cells drawn at 125.
                SprReqSub(all_img[app.all_idx[318]], slot * (game_disp_width / 4), 340, app.all_ptn[ptnIdx], app.all_ptn[ptnIdx + 1], app.all_ptn[ptnIdx + 2], app.all_ptn[ptnIdx + 3], 0, 0, game_disp_width / 4 * 100 / 160, 128, 0, -1, 0, 100, 100);
            }
            slot = 0;
            for (; slot < 4; slot++) {
                window_draw(app, slot * (game_disp_width / 4), 340, game_disp_width / 4, 140, 32768);
            }
            slot = 0;
            for (; slot < 4; slot++) {
                selected = 0;
                chr = app.scr_hensu[269 + slot];
                px = 0 + slot * (game_disp_width / 4);
                py = 340;
                if (chr >= 0) {
                    if (slot == lock_num) {
                        cur_disp(app, px + 4, py + 4, game_disp_width / 4 - 8, 130, 1);
                    } else if (cur >= 0) {
                        if (slot == cur || cur == 99) {
                            selected = 1;
                            cur_disp(app, px + 4, py + 4, game_disp_width / 4 - 8, 130, 0);
                        }
                    }
                    ply_stat_one_draw(app, px, py + KEY_DIR_17, slot, 5, selected);
                    ptnIdx = 1268;
                    SprReqSub(all_img[app.all_idx[317]], px + 4, py + 4, app.all_ptn[ptnIdx], app.all_ptn[ptnIdx + 1], app.all_ptn[ptnIdx + 2], app.all_ptn[ptnIdx + 3], 0, 0, game_disp_width / 4 * 100 / 160, 100, 0, -1, 0, 100, 100);
                    __setColor(app, 16777215);
                    drawStringCenter(app.ply_name_tbl[chr], px + 4 + (game_disp_width / 4 - 8) / 2, py + 5);
                    if (app.show_chr_sel == 1) {
                        // Touch regions are registered per occupied slot only while show_chr_sel
                        // is 1, with key codes counting up from KEY_DIR_10.
                        sys_key_req(KEY_DIR_10 + slot, px, py, game_disp_width / 4, 140, 1, 2);
                    }
                }
            }
        } else {
            winWidth = 173;
            colOfs = 0;
            if (mode == 2) {
                winWidth = 632;
            }
            slot = 0;
            for (; slot < 4; slot++) {
                // A fourth row is drawn only when player_max is 4.
                if (slot == 3 && app.player_max != 4) {
                    break;
                }
                chr = app.scr_hensu[269 + slot];
                // Example: with game_disp_width 800 and ofs_x 0, panels start at x 83.
                px = (game_disp_width - 640) / 2 + 3 + colOfs + ofs_x;
                py = 78 + 91 * slot;
                // Mode 1 shows the selection through the window style rather than a cursor,
                // registers no touch regions, and draws nothing while mnu_sel is 3. Mode 2 uses
                // 632-pixel windows; other modes use 173.
                if (mode != 1) {
                    if (chr >= 0) {
                        selected = 0;
                        window_draw(app, px, py, winWidth, 87, 2097152);
                        if (slot == lock_num) {
                            cur_disp(app, px + 4, py + 4, winWidth - 8, 77, 1);
                        } else if (cur >= 0) {
                            if (slot == cur || cur == 99) {
                                selected = 1;
                                cur_disp(app, px + 4, py + 4, winWidth - 8, 77, 0);
                            }
                        }
                        ply_stat_one_draw(app, px, py, slot, 6, selected);
                        sys_key_req(KEY_DIR_10 + slot, px, py, winWidth, 87, 1, 2);
                    }
                } else {
                    selected = 0;
                    if (chr >= 0 && mnu_sel != 3) {
                        if (slot == lock_num) {
                            window_draw(app, px, py, 173, KEY_DIR_SHARP, KEY_DIR_5);
                        } else if (cur >= 0 && (slot == cur || cur == 99)) {
                            selected = 1;
                            window_draw(app, px, py, 173, KEY_DIR_SHARP, KEY_DIR_21);
                        } else {
                            window_draw(app, px, py, 173, KEY_DIR_SHARP, 10);
                        }
                        ply_stat_one_draw(app, px, py, slot, 6, selected);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Draws a four-cell status strip at x, y. In mode 1 it adds decorative lines and marks the
    /// acting party member. It then draws each occupied slot's status in four layer passes, 0 to 3.
    /// Each layer finishes for all cells before the next starts, so later layers overlap
    /// neighbouring cells. Other modes mark the slot at selCurPos and draw each member once.
    /// </summary>
    private void ply_stat_one_draw_sub(gameSystem.GameLib app, int x, int y, int mode) {
        int slot, idx, selected, actSlot, chr, baseX, baseY;
        int cellWidth = game_disp_width / 4;
        idx = 1272;
        slot = 0;
        for (; slot < 4; slot++) {
            // These background sprites are placed at y 370 whatever y is passed in.
            SprReqSub(all_img[app.all_idx[318]], slot * (game_disp_width / 4), 370, app.all_ptn[idx], app.all_ptn[idx + 1], app.all_ptn[idx + 2], app.all_ptn[idx + 3], 0, 0, game_disp_width / 4 * 100 / 160, 100, 0, -1, 0, 100, 100);
        }
        slot = 0;
        for (; slot < 4; slot++) {
            if (mode == 1) {
                window_draw(app, x + slot * cellWidth, y, cellWidth, 110, 268435456);
            } else {
                window_draw(app, x + slot * cellWidth, y, cellWidth, 110, 32768);
            }
        }
        if (mode == 1) {
            int cellX, ptn, ptnWidth;
            int[] lineParts = new int[]{276, 277, 278, -1};
            slot = 0;
            for (; slot < 4; slot++) {
                cellX = x + slot * cellWidth;
                window_line_draw(app, cellX, y, cellWidth);
                window_line_draw(app, cellX, y + 110 - 4, cellWidth);
                idx = 0;
                // Uses the first of patterns 276, 277 and 278 that fits within the cell width,
                // centred at the top and bottom edges; if none fits, no pattern is drawn.
                for (; lineParts[idx] != -1; idx++) {
                    ptn = lineParts[idx];
                    ptnWidth = get_ptn_width(app, ptn);
                    if (cellWidth >= ptnWidth) {
                        draw_ptn(app, ptn, cellX + (cellWidth - ptnWidth) / 2, y);
                        draw_ptn(app, ptn, cellX + (cellWidth - ptnWidth) / 2, y + 110 - 4);
                        break;
                    }
                }
            }
            actSlot = btl_act_que_tbl[0];
            // The acting member is marked only when the scroll offset has settled (btl_scr_ofs_x
            // equals btl_scr_ofs_x_sub) and act_chr_flg is set.
            if (app.btl_scr_ofs_x != app.btl_scr_ofs_x_sub || !app.act_chr_flg) {
                actSlot = -1;
            }
            baseX = x;
            baseY = y;
            if (actSlot != -1 && actSlot < btl_ply_max && app.scr_hensu[269 + actSlot] >= 0) {
                x = baseX + actSlot * cellWidth;
                y = baseY;
                cur_disp(app, x + 4, y + 4, cellWidth - 8, 102, 0);
            }
            slot = 0;
            for (; slot < 4; slot++) {
                x = baseX + slot * cellWidth;
                y = baseY;
                if (app.scr_hensu[269 + slot] >= 0) {
                    ply_stat_one_draw(app, x, y, slot, mode, 0);
                }
            }
            slot = 0;
            for (; slot < 4; slot++) {
                x = baseX + slot * cellWidth;
                y = baseY;
                if (app.scr_hensu[269 + slot] >= 0) {
                    ply_stat_one_draw(app, x, y, slot, mode, 1);
                }
            }
            slot = 0;
            for (; slot < 4; slot++) {
                x = baseX + slot * cellWidth;
                y = baseY;
                if (app.scr_hensu[269 + slot] >= 0) {
                    ply_stat_one_draw(app, x, y, slot, mode, 2);
                }
            }
            slot = 0;
            for (; slot < 4; slot++) {
                x = baseX + slot * cellWidth;
                y = baseY;
                if (app.scr_hensu[269 + slot] >= 0) {
                    ply_stat_one_draw(app, x, y, slot, mode, 3);
                }
            }
        } else {
            actSlot = app.selCurPos;
            baseX = x;
            baseY = y;
            slot = 0;
            for (; slot < 4; slot++) {
                selected = 0;
                chr = app.scr_hensu[269 + slot];
                x = baseX + slot * cellWidth;
                y = baseY;
                if (chr >= 0 && slot == actSlot) {
                    selected = 1;
                    cur_disp(app, x + 4, y + 4, cellWidth - 8, 102, 0);
                }
                if (chr >= 0) {
                    ply_stat_one_draw(app, x, y, slot, mode, selected);
                }
            }
        }
        // Counts ply_stat_draw_flg down by one for each call made while not_flip_cnt is 0,
        // stopping at 0.
        if (app.ply_stat_draw_flg > 0 && app.not_flip_cnt == 0) {
            app.ply_stat_draw_flg--;
        }
    }
}
