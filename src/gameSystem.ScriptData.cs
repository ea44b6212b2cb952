public partial class gameSystem {

    /// <summary>
    /// Finds the first position `a` whose table entry is greater than idx and returns idx - (a -
    /// 1). If the first entry already exceeds idx, a is 0 and the result is idx + 1. The Japanese
    /// branch checks at most 11 entries; if none exceeds idx, a ends at 11.
    /// </summary>
    private int zukan_no_get(GameLib app, int idx) {
        if (japan) {
            int a;
            for (a = 0; a < 11; a++) {
                if (mon_zukan_atama_tbl[a] > idx) {
                    break;
                }
            }
            return idx - (a - 1);
        }
        // The other branch has no fixed length and scans e_mon_zukan_atama_tbl up to its 9999
        // sentinel. Example: the first entry above idx is at i = 3, so the result is idx - 2.
        int i;
        for (i = 0; e_mon_zukan_atama_tbl[i] != 9999; i++) {
            if (e_mon_zukan_atama_tbl[i] > idx) {
                break;
            }
        }
        return idx - (i - 1);
    }

    private int chr_hp_get(GameLib app, int chr, int mode) {
        // Reads from the live script variable array. chr_hp_get_sub takes the array as a
        // parameter, so it can also be run on another copy.
        return chr_hp_get_sub(app, app.scr_hensu, chr, mode);
    }

    /// <summary>
    /// Each character owns two slots per field, so chr &lt;&lt; 1 is the stride. For chr = 2, mode
    /// 1 reads offset 282. Mode 0 returns the sum of modes 2, 3 and 4. Any mode outside 0 to 4
    /// returns 0.
    /// </summary>
    private int chr_hp_get_sub(GameLib app, short[] hensu, int chr, int mode) {
        int ret;
        if (mode == 0) {
            ret = sint_get(app, hensu, 298 + (chr << 1)) + sint_get(app, hensu, 342 + (chr << 1)) + sint_get(app, hensu, 259 + (chr << 1));
        } else if (mode == 1) {
            ret = sint_get(app, hensu, 278 + (chr << 1));
        } else if (mode == 2) {
            ret = sint_get(app, hensu, 298 + (chr << 1));
        } else if (mode == 3) {
            ret = sint_get(app, hensu, 342 + (chr << 1));
        } else if (mode != 4) {
            ret = 0;
        } else {
            ret = sint_get(app, hensu, 259 + (chr << 1));
        }
        return ret;
    }

    private void jyukuren_item_set(GameLib app) {
        int i;
        short listCnt;
        // When selEqu is 0, the list becomes KEY_DIR_10 consecutive item numbers. They start at
        // the base in column 2 of the jyukurendo_hen_tbl row picked by the shown character's value
        // in scr_hensu[269 + show_chr].
        if (app.selEqu == 0) {
            // The 9999 entry is the empty-list marker. This step converts the selected item number
            // into its position in the new list. Example: base 40 and selected item 43 give
            // itemIdx 3, and the rebuilt list puts item 43 at index 3.
            if (app.selMnu != 3 && app.have_item_list[app.itemIdx] != 9999) {
                app.itemIdx = app.have_item_list[app.itemIdx] - jyukurendo_hen_tbl[(int) app.scr_hensu[269 + app.show_chr]][2];
            }
            app.have_item_list_max = 0;
            for (i = jyukurendo_hen_tbl[(int) app.scr_hensu[269 + app.show_chr]][2]; i < jyukurendo_hen_tbl[(int) app.scr_hensu[269 + app.show_chr]][2] + KEY_DIR_10; i++) {
                listCnt = app.have_item_list_max;
                app.have_item_list_max = (short) (listCnt + 1);
                app.have_item_list[(int) listCnt] = (short) i;
            }
            app.sftKeyChg2 = KEY_DIR_4;
            return;
        }
        int flag = app.have_item_list[app.itemIdx];
        app.have_item_list_max = 0;
        // Otherwise the list is rebuilt from item numbers 144 up to, but not including, KEY_DIR_17
        // + 166. An item is kept only if bit scr_hensu[269 + show_chr] of its item_dat_tbl column
        // 3 is set.
        for (i = 144; i < KEY_DIR_17 + 166; i++) {
            if ((item_dat_tbl[i][3] & (1 << app.scr_hensu[269 + app.show_chr])) != 0) {
                // When the item being added is the one selected before the rebuild, itemIdx moves
                // to its new position, so the cursor follows the item. This is skipped under
                // selMnu 3 or when the old entry was 9999.
                if (!(app.selMnu == 3 || app.have_item_list[app.itemIdx] == 9999 || flag != i)) {
                    app.itemIdx = app.have_item_list_max;
                }
                listCnt = app.have_item_list_max;
                app.have_item_list_max = (short) (listCnt + 1);
                app.have_item_list[(int) listCnt] = (short) i;
            }
        }
    }

    /// <summary>
    /// item_no and item_no2 are positions in have_item_list, not item numbers. The first item's
    /// number picks the group: below 200 uses the 196–199 table, otherwise the 200–209 table. The
    /// result is -1 when either item falls outside that group's range, including when the two items
    /// come from different groups.
    /// </summary>
    private int orb_gousei_kekka_get(GameLib app, int item_no, int item_no2) {
        int i;
        int j;
        int ret = -1;
        if (app.have_item_list[item_no] < 200) {
            for (i = 196; i < 200; i++) {
                if (app.have_item_list[item_no] == i) {
                    for (j = 196; j < 200; j++) {
                        if (app.have_item_list[item_no2] == j) {
                            // The table is indexed relative to the group start. Example: items 197
                            // and 199 read gousei_orb_tblB[1][3].
                            ret = gousei_orb_tblB[i - 196][j - 196];
                            break;
                        }
                    }
                }
            }
        } else {
            for (i = 200; i < 210; i++) {
                if (app.have_item_list[item_no] == i) {
                    for (j = 200; j < 210; j++) {
                        if (app.have_item_list[item_no2] == j) {
                            ret = gousei_orb_tblA[i - 200][j - 200];
                            break;
                        }
                    }
                }
            }
        }
        return ret;
    }

    private int mon_jakuten_get(GameLib app, int zoku) {
        // zoku must be 0 to 5; any other value throws IndexOutOfRangeException. Example: zoku 3
        // returns 1.
        return new[]{0, 2, 2, 1, 1, 0}[zoku];
    }

    private void burst_chain_chk(GameLib app) {
        // Success percentages, indexed by bcombo_num_max - 1. bcombo_num_max must therefore be 1
        // to 5.
        int[] jumpRateTbl = new int[]{KEY_DIR_7, KEY_DIR_17, KEY_DIR_27, KEY_DIR_ANA_ALL, 60};
        int chk;
        int chr_idx = 0;
        // -1 means no candidate found yet. It stays -1 when the random roll fails, which makes the
        // rest of the method do nothing.
        int nokori_min = -1;
        int off_plus = 0;
        // Narrows the gauge track on narrow displays. A width of 640 gives off_plus 80 and a track
        // of 470. A width of 800 gives a margin of exactly 80 and no reduction.
        if ((game_disp_width - 640) / 2 < 80) {
            off_plus = 80 - ((game_disp_width - 640) / 2);
        }
        if (NextRandom(app) % 100 < jumpRateTbl[app.bcombo_num_max - 1]) {
            for (int i = 0; i < app.btl_chr_max; i++) {
                // Candidates must be alive, must not be the character that just finished
                // attacking, and must have an index below btl_ply_max. Among them, the one with
                // the smallest remaining queue count wins; on ties the earlier queue entry is
                // kept.
                if (app.btl_chr_hp[btl_act_que_tbl[i]] > 0 && btl_act_que_tbl[i] != app.atc_end_idx && btl_act_que_tbl[i] < btl_ply_max && (nokori_min == -1 || app.btl_act_que_time_cnt[btl_act_que_tbl[i]] < nokori_min)) {
                    nokori_min = app.btl_act_que_time_cnt[btl_act_que_tbl[i]];
                    chr_idx = btl_act_que_tbl[i];
                }
            }
        }
        // A chosen character whose count is already 0 is left alone.
        if (nokori_min != -1 && app.btl_act_que_time_cnt[chr_idx] != 0) {
            efe_req(0, 240, 0, 0, app.atc_end_idx + 1, 0, 0);
            efe_req(0, 240, 0, 0, chr_idx + 1, 0, 0);
            // Places the marker in proportion to the remaining count, capped at the track width.
            // Example: with off_plus 0, a count equal to btl_act_stn_time * KEY_DIR_7 gives 550.
            chk = ((550 - off_plus) * app.btl_act_que_time_cnt[chr_idx]) / (app.btl_act_stn_time * KEY_DIR_7);
            if (chk > 550 - off_plus) {
                chk = 550 - off_plus;
            }
            efe_req(0, 239, chk + 60 + 8, 10, 0, 0, 0);
            // A zero count makes this character act next. The per-character value at 521 indexed
            // by scr_hensu[269 + chr_idx] grows by KEY_DIR_ANA_ALL and is capped at 500.
            app.btl_act_que_time_cnt[chr_idx] = 0;
            app.scr_hensu[521 + app.scr_hensu[269 + chr_idx]] += KEY_DIR_ANA_ALL;
            if (app.scr_hensu[521 + app.scr_hensu[269 + chr_idx]] > 500) {
                app.scr_hensu[521 + app.scr_hensu[269 + chr_idx]] = (short) 500;
            }
            act_que_time_cnt_zero_chk(app);
            snd_req_sub(app, KEY_DIR_6, 1);
        }
    }

    private int fast_skl_on_chk(GameLib app, int chr, int wep, int skl_no) {
        int i;
        int ptr_end;
        int ret = 0;
        // A wep of -1 means no weapon and returns 0. Otherwise the weapon id is rebased by
        // KEY_DIR_ANA_ALL3 to index wep_use_skill_tbl.
        if (wep != -1) {
            wep -= KEY_DIR_ANA_ALL3;
            ptr_end = wep_use_skill_tbl[wep].Length - 1;
            // The loop stops one entry short of the row length, so the last element of each row is
            // never compared.
            for (i = 0; i < ptr_end; i++) {
                // Skill numbers are grouped per character in blocks of KEY_DIR_10, and table
                // entries are 1-based. Example: chr 2 with entry 4 matches skill 2*KEY_DIR_10 + 3.
                if (skl_no == (chr * KEY_DIR_10) + wep_use_skill_tbl[wep][i] - 1) {
                    ret = 1;
                    break;
                }
            }
        }
        return ret;
    }

    private void skl_on_off_num_chk(GameLib app, int chr) {
        if (get_wep_type(app, chr, 0) != -1) {
            int num_on = 0;
            // Fills have_item_list with this character's skills for the equipped weapon type (mode
            // 2). This overwrites whatever list was there.
            use_skill_list_set(app, get_wep_type(app, chr, 0), chr, 2);
            for (int i = 0; i < app.have_item_list_max; i++) {
                // An entry is counted when its bit in the bitfield at scr_hensu 400 is clear. It
                // is also counted when its position within the character's KEY_DIR_10 block is at
                // or past the weapon's value at 689 divided by KEY_DIR_ANA_ALL. The weapon offset
                // uses the same KEY_DIR_ANA_ALL3 rebase as fast_skl_on_chk.
                if (sint_bit_get(app, app.scr_hensu, 400, 8, app.have_item_list[i] + 1) == 0 || app.scr_hensu[689 + (app.scr_hensu[330 + chr] - KEY_DIR_ANA_ALL3)] / KEY_DIR_ANA_ALL <= app.have_item_list[i] - (chr * KEY_DIR_10)) {
                    num_on++;
                }
            }
            // Keeps at least three counted entries. Bits are cleared on the earliest list entries
            // that still have them set, one per step, until the count reaches 3 or the list runs
            // out.
            if (num_on < 3) {
                for (int i = 0; i < app.have_item_list_max; i++) {
                    if (sint_bit_get(app, app.scr_hensu, 400, 8, app.have_item_list[i] + 1) != 0) {
                        sint_bit_set(app, app.scr_hensu, 400, 8, app.have_item_list[i] + 1, 0);
                        num_on++;
                        if (num_on >= 3) {
                            break;
                        }
                    }
                }
            }
        }
    }

    private void ref_dam_set(GameLib app, int idx) {
        // dam_ref_flg keeps this from running twice until something clears it. Every damage here
        // targets the character at the head of btl_act_que_tbl.
        if (!app.dam_ref_flg) {
            int a;
            // The first case deals a percentage of the target's max HP, taken from column 11. When
            // column 9 equals KEY_DIR_MAX, the rate is forced to 5%. Example: max HP 350 at 5%
            // gives 17 after integer division. The result is raised to at least 1.
            if (skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_21 || skill_data_tbl[app.skillIdxSta][8] == 223 || (skill_data_tbl[app.skillIdxSta][9] == KEY_DIR_MAX && skill_data_tbl[app.skillIdxSta][KEY_DIR_0] != 99)) {
                a = (app.btl_chr_hp_max[btl_act_que_tbl[0]] * skill_data_tbl[app.skillIdxSta][11]) / 100;
                if (skill_data_tbl[app.skillIdxSta][9] == KEY_DIR_MAX) {
                    a = (app.btl_chr_hp_max[btl_act_que_tbl[0]] * 5) / 100;
                }
                if (a <= 0) {
                    a = 1;
                }
                dam_draw_req(app, btl_act_que_tbl[0], a * -1, 8, 7, 3);
                app.dam_ref_flg = true;
            } else if (skill_data_tbl[app.skillIdxSta][8] == 172 || skill_data_tbl[app.skillIdxSta][8] == 193 || skill_data_tbl[app.skillIdxSta][8] == 203) {
                if (skill_data_tbl[app.skillIdxSta][KEY_DIR_0] != 0) {
                    a = skill_data_tbl[app.skillIdxSta][KEY_DIR_0];
                    if (app.btl_chr_hp_write[btl_act_que_tbl[0]] - 1 < a) {
                        a = app.btl_chr_hp_write[btl_act_que_tbl[0]];
                    }
                    dam_draw_req(app, btl_act_que_tbl[0], a * -1, 8, 7, 3);
                }
                app.dam_ref_flg = true;
            } else if (skill_data_tbl[app.skillIdxSta][9] == 93) {
                app.btl_damage_point = dam_draw_req(app, btl_act_que_tbl[0], (app.btl_chr_hp_write[btl_act_que_tbl[0]] - 1) * -1, 8, 7, 3);
                app.dam_keep_tbl[btl_act_que_tbl[0]] += (short) (app.btl_damage_point * -1);
                dam_draw_req(app, btl_act_que_tbl[0], (app.btl_chr_sp_write[btl_act_que_tbl[0]] - 1) * -1, KEY_DIR_5, 7, 6);
                app.dam_ref_flg = true;
            }
            // Pending reflected damage is applied whichever case matched above. The value is
            // negated around damage_counter_stop so that function sees a negative amount. It is
            // cleared after drawing so it is applied once.
            if (app.ref_dam_pt != 0) {
                app.ref_dam_pt = damage_counter_stop(app, app.ref_dam_pt * -1, 0) * -1;
                dam_draw_req(app, btl_act_que_tbl[0], app.ref_dam_pt, 8, 7, 3);
                app.dam_ref_flg = true;
                app.ref_dam_pt = 0;
            }
        }
    }

    private void scr_init(GameLib app, int datIdx) {
        int i, j;
        int idx;
        int size = 0;
        short datSize = 0;
        // scr_msg_clr runs before scr_hensu[7] is reset below, so it uses the layout index left
        // from before. That index must be 0 or 1.
        scr_msg_clr(app);
        app.sel_idx = 0;
        app.uin_sindo = 0;
        app.uin_cnt = 0;
        app.uin_cnt_max = 0;
        app.scr_idx = -1;
        app.scr_msg_idx_mem = -1;
        app.scr_msg_idx = -1;
        app.scr_msg_wait_cnt = 0;
        app.old_scr_msg_wait = 0;
        app.scr_msg_wait = 0;
        app.scr_msg_spd = 0;
        app.mes_flg_bit = 0;
        app.mes_hen_bit = 0;
        app.item_set_cnt = 0;
        app.item_clr_cnt = 0;
        app.tefe_set_cnt = 0;
        app.top_msg_set_cnt = 0;
        app.mes_flg_cnt = 0;
        app.mes_hen_cnt = 0;
        app.item_set_flg = 0;
        app.item_clr_flg = 0;
        app.tefe_set_flg = 0;
        app.top_msg_set_flg = 0;
        app.mes_medal_flg = 0;
        app.mes_vib_flg = 0;
        app.mes_gold_flg = 0;
        app.scr_bgm_req_flg = 0;
        // datSize is 0 at this point, so this and scr_hensu[7] are both set to 0.
        app.scr_snd_req_flg = datSize;
        app.mes_clear_save_flg = 0;
        i = 0;
        while (i < 60) {
            app.tefe_lock_tbl[i] = -1;
            i++;
        }
        app.tefe_lock_cnt = 0;
        i = 0;
        while (i < 30) {
            app.top_msg_tbl[i][0] = (short) 9999;
            app.top_msg[i] = "";
            i++;
        }
        app.top_msg_tbl_cnt = 0;
        app.top_msg_flg = 0;
        app.top_msg_id = 0;
        app.mes_worp_flg = 0;
        app.msg_null_flg = 1;
        app.mini_map_wait = 0;
        // Only datIdx 0 loads a file. It picks the Japanese or English data and uses
        // scr_hensu[267] + 1 as the record selector. For any other datIdx, size stays 0: no labels
        // are found and scr_idx stays -1.
        if (datIdx == 0) {
            size = scr_file_read(app, japan ? "mstr" : "emstr", app.scr_data, 0, app.scr_hensu[267] + 1);
        }
        i = 0;
        while (i < KEY_DIR_MAX + 144) {
            app.scr_label[i] = 0;
            i++;
        }
        app.scr_item_idx_tbl_idx = 0;
        i = 0;
        while (i < 4) {
            app.scr_item_idx[i] = -1;
            i++;
        }
        i = 0;
        while (i < 4) {
            app.now_scr_msg[i] = "";
            i++;
        }
        app.scr_keep_msg_idx2 = 0;
        j = 0;
        // Builds the label table from three-byte markers: 255, 252, then the label number. The
        // loop bound keeps i + 2 inside the data. Because the second byte is exactly 252, (252 &
        // 3) is 0 and the label index is just the third byte.
        for (i = 0; i < size - 3; i++) {
            if ((app.scr_data[i] & 255) == 255 && (app.scr_data[i + 1] & 255) == 252) {
                idx = ((app.scr_data[i + 1] & 3) * SYS_KEY_BUTTON_ON) + (app.scr_data[i + 2] & 255);
                // The label points just past its marker. The first label found also becomes the
                // starting script position.
                app.scr_label[idx] = i + 3;
                if (app.scr_idx == -1) {
                    app.scr_idxw = i + 3;
                    app.scr_idx = i + 3;
                }
                // Together with the loop's own increment, this skips all three marker bytes, so a
                // label number is never read as a new marker.
                i += 2;
            }
        }
        app.chrMakChk = false;
        app.mov_next_chk = false;
        app.mov_next_flg = false;
        app.ret_cnt = 0;
        app.scr_flg[KEY_DIR_4] = 0;
        app.scr_flg[KEY_DIR_3] = 0;
        app.scr_flg[KEY_DIR_0] = 0;
        app.scr_flg[0] = 0;
        app.scr_flg[23] = 0;
        for (i = 6; i <= 9; i++) {
            app.scr_flg[i] = 0;
        }
        app.scr_hensu[0] = (short) 0;
        app.scr_hensu[6] = 0;
        app.scr_hensu[7] = datSize;
        app.scr_hensu[248] = 9999;
        app.makParCnt = 0;
        app.set_par_flg = 0;
        app.name_win_cod = 99;
        app.yad_plate_flg = 0;
        app.scr_msg_disp_up_flg = 0;
        app.scr_msg_win_put_flg = 0;
        app.msg_jmp_flg = 0;
        app.msg_if_jyoken = -1;
        app.msg_jmp_x = -1;
        app.msg_jmp_y = -1;
        app.msg_jmp_muki = -1;
        app.ply_atr_now_eve_set_flg = true;
        app.keep_scr_name = "";
        app.scr_unprotect_flg = 0;
        app.scr_select_wait = 0;
    }

    private void set_scr_work(GameLib app, int idx, int num) {
        // Stores num as a 16-bit little-endian pair. Example: 0x1234 writes 0x34 then 0x12. Bytes
        // above 127 become negative sbytes, which the readers undo with & 255.
        app.scr_data[idx] = (sbyte) (num & 255);
        app.scr_data[idx + 1] = (sbyte) ((num >> 8) & 255);
    }

    private int get_scr_code(GameLib app, int idx, int mode) {
        // The raw bytes and any label index are left in app.get_w, get_w2 and get_lidx as shared
        // state after the call.
        app.get_w = app.scr_data[idx] & 255;
        app.get_w2 = app.scr_data[idx + 1] & 255;
        if (mode == 0) {
            // In mode 0 the result is one byte. The pair 255, 252 reports 255 as the end/label
            // marker.
            if (app.get_w == 255 && app.get_w2 == 252) {
                return 255;
            }
            // A first byte of 252 to 254 is a reference. Its low two bits and the next byte form a
            // label index: bytes 253, 5 give (1 << 8) + 5 = 261. The byte at that label is
            // returned in its place.
            if (app.get_w != 255 && app.get_w >= 252) {
                app.get_lidx = ((app.get_w & 3) << 8) + app.get_w2;
                app.get_w = app.scr_data[app.scr_label[app.get_lidx]] & 255;
            }
        } else if (app.get_w != 255 && app.get_w >= 252) {
            app.get_lidx = ((app.get_w & 3) << 8) + app.get_w2;
            if (mode == 2) {
                return app.scr_label[app.get_lidx];
            }
            app.get_w = app.scr_data[app.scr_label[app.get_lidx]] & 255;
            app.get_w += (app.scr_data[app.scr_label[app.get_lidx] + 1] & 255) << 8;
            app.get_w &= 65535;
        } else {
            if (mode == 2) {
                return -1;
            }
            app.get_w += app.get_w2 << 8;
            app.get_w &= 65535;
        }
        return app.get_w;
    }

    private int get_byte_code(GameLib app, int idx) {
        // Masks the signed storage back to 0–255.
        return app.scr_data[idx] & 255;
    }

    private void scr_msg_clr(GameLib app) {
        int i;
        // Layout tables for two message window styles, indexed by scr_hensu[7].
        int[] xTbl = new int[]{USER_KEY_BUTTON_MAX, 76};
        int[] yTbl = new int[]{186, 191};
        short[] wTbl = new short[]{(short) 1544, (short) 1072};
        for (i = 0; i < 3; i++) {
            app.scr_msg[i] = "";
            app.scr_msg_cnt[i] = 0;
        }
        app.scr_msg_put_cnt = 0;
        app.scr_msg_cnt_max = 0;
        app.rnd_line_sta = 10;
        app.rnd_line_end = 0;
        app.rnd_idx = -1;
        app.can_idx = -1;
        app.kaiwa_sel_flg = 0;
        app.sel_cnt = 0;
        app.sel_idx = 0;
        app.uin_cnt = 0;
        app.uin_cnt_max = 0;
        app.scr_msg_wait_cnt = 0;
        app.scr_msg_wait = 0;
        app.scr_msg_line = 0;
        app.scr_msg_x = xTbl[app.scr_hensu[7]];
        app.scr_msg_y = yTbl[app.scr_hensu[7]];
        app.uin_posi[0][2] = 0;
        app.msgFlg = wTbl[app.scr_hensu[7]];
        app.cur_msg_len = 0;
        app.msg_null_flg = 1;
        app.scr_msg_up_flg = 0;
        // Empties the three a_msg buffers by setting their Length to zero.
        app.a_msg[0].Length = 0;
        app.a_msg[1].Length = 0;
        app.a_msg[2].Length = 0;
        app.sync_time = 90;
    }

    private int hensu_chk_data_get(GameLib app, int hensu_no, int num) {
        int i;
        int ret = app.scr_hensu[hensu_no];
        int flag = hensu_no;
        // Variable 91 is a membership test rather than a stored value. It returns num if any of
        // scr_hensu[269] to [272] holds num, otherwise -1. Example: num 5 in slot 271 gives 5.
        if (flag != 91) {
        } else {
            ret = -1;
            for (i = 0; i < 4; i++) {
                if (app.scr_hensu[269 + i] == num) {
                    ret = num;
                    break;
                }
            }
        }
        return ret;
    }

    private int chk_hensu(GameLib app, int hensu_no, int num, int mode) {
        int chk = hensu_chk_data_get(app, hensu_no, num);
        // The mode codes are the script tag bytes 251 to 246, meaning >=, <=, >, <, == and !=. Any
        // other mode returns 0.
        switch (mode) {
            case 251:
                if (chk >= num) {
                    return 1;
                }
                break;
            case 250:
                if (chk <= num) {
                    return 1;
                }
                break;
            case 249:
                if (chk > num) {
                    return 1;
                }
                break;
            case 248:
                if (chk < num) {
                    return 1;
                }
                break;
            case 247:
                if (chk == num) {
                    return 1;
                }
                break;
            case 246:
                return chk != num ? 1 : 0;
            default:
                break;
        }
        return 0;
    }

    private int chk_data(GameLib app, int chk_code, int param, int cnt) {
        int ret = 0;
        app.item_chk_cnt = cnt;
        // Returns 1 when item_chk in mode 2 yields exactly param. cnt is passed through
        // app.item_chk_cnt rather than as an argument.
        return item_chk(app, chk_code, 2) == param ? 1 : ret;
    }

    private int chk_flg(GameLib app, int flg_no, int num, int mode) {
        int chk = app.scr_flg[flg_no];
        // Same comparison set as chk_hensu, but with tag codes 245 to 240 and applied to scr_flg.
        switch (mode) {
            case 245:
                if (chk >= num) {
                    return 1;
                }
                break;
            case 244:
                if (chk <= num) {
                    return 1;
                }
                break;
            case 243:
                if (chk > num) {
                    return 1;
                }
                break;
            case 242:
                if (chk < num) {
                    return 1;
                }
                break;
            case 241:
                if (chk == num) {
                    return 1;
                }
                break;
            case 240:
                return chk != num ? 1 : 0;
            default:
                break;
        }
        return 0;
    }

    /// <summary>
    /// Walks records that each start with a header tag (255, 254 or 230) of base_size bytes,
    /// followed by condition and action codes. flag drops to 0 at the first failing condition.
    /// Actions run only while flag is still set, so their position relative to conditions matters.
    /// makFlg 1 indexes every record. makFlg 2 resumes from scr_hensu[2]. Other values return the
    /// first passing record or -1.
    /// </summary>
    private int scr_action_chk(GameLib app, int start_idx, int base_size, int makFlg) {
        int recIdx;
        int prevTag;
        int flag;
        int skipFlg;
        int tag;
        int cnt;
        int prm;
        int prm2;
        int prm3;
        int num;
        int mode;
        int mask;
        int hitFlg;
        int chrIdx;
        int posX;
        int posY;
        int areaW;
        int areaH;
        bool hit;
        int lockFlg = 0;
        int resetFlg = 0;
        // Indices may arrive sign-extended from short storage, so they are treated as unsigned
        // 16-bit.
        start_idx &= 65535;
        app.set_par_flg = 0;
        app.makFlgCnt = 0;
        app.makWorpCnt = 0;
        app.makObjCnt = 0;
        app.makMstCnt = 0;
        app.makMedalCnt = 0;
        if (makFlg == 2) {
            start_idx = app.scr_hensu[2] & 65535;
            app.scr_hensu[3] = 0;
            // While scr_hensu[11] is neither 0 nor 200, a record that passes is still rejected.
            // The exception is a record that set resetFlg through tag 238 or a mode-0 tag 232.
            if (!(app.scr_hensu[11] == 0 || app.scr_hensu[11] == 200)) {
                lockFlg = 1;
            }
        }
        recIdx = start_idx;
        prevTag = get_byte_code(app, start_idx);
        // A resume point at the 254 terminator means everything has been scanned. The position is
        // rewound to 0 and -1 is returned.
        if (makFlg == 2 && prevTag == 254) {
            app.scr_hensu[2] = (short) 0;
            return -1;
        }
        flag = 1;
        skipFlg = 0;
        // When the byte after the header equals KEY_DIR_0 and scr_flg[2] is set, the record's
        // conditions are still checked but its actions are skipped.
        if (get_byte_code(app, start_idx + 1) == KEY_DIR_0 && app.scr_flg[2] != 0) {
            skipFlg = 1;
        }
        start_idx += base_size;
        while (true) {
            tag = get_byte_code(app, start_idx);
            if (tag == 255 || tag == 254 || tag == 230) {
                if (flag == 1 && lockFlg == 1 && resetFlg == 0) {
                    flag = 0;
                }
                resetFlg = 0;
                // The record is finished. In makFlg 1 it is always stored, and a failing record is
                // stored as 0. In other modes a failing record is skipped unless the terminator
                // 254 was reached.
                if (makFlg == 1 || (flag == 0 && tag != 254)) {
                    if (makFlg == 1) {
                        // The previous header decides the list. A 230 header with high nibble
                        // KEY_DIR_0 in its third byte goes to makWorpIdx, and nibble 14 goes to
                        // makMedalIdx. All other records go to makFlgIdx, up to 105 entries.
                        if (prevTag == 230) {
                            mode = get_byte_code(app, recIdx + 2) >> 4;
                            if (mode == KEY_DIR_0) {
                                app.makWorpIdx[app.makWorpCnt] = flag == 1 ? recIdx : 0;
                                app.makWorpCnt++;
                            } else if (mode == 14) {
                                app.makMedalIdx[app.makMedalCnt] = flag == 1 ? recIdx : 0;
                                app.makMedalCnt++;
                            }
                        } else if (app.makFlgCnt < 105) {
                            app.makFlgIdx[app.makFlgCnt] = flag == 1 ? recIdx : 0;
                            app.makFlgCnt++;
                        }
                        if (tag == 254) {
                            return 0;
                        }
                    }
                    flag = 1;
                    skipFlg = 0;
                    if (get_byte_code(app, start_idx + 1) == KEY_DIR_0 && app.scr_flg[2] != 0) {
                        skipFlg = 1;
                    }
                    recIdx = start_idx;
                    start_idx += base_size;
                    prevTag = tag;
                } else {
                    // Saving the next header's position lets the next makFlg 2 call continue after
                    // the record returned here.
                    if (makFlg == 2) {
                        app.scr_hensu[2] = (short) start_idx;
                    }
                    if (flag != 0) {
                        return recIdx;
                    }
                    return -1;
                }
            } else {
                cnt = 0;
                switch (tag) {
                    case 252:
                    case 253:
                        // Tag 252 requires each listed flag to be 0. Tag 253 requires flags 6–9 to
                        // already have bit scr_flg[10] set, and every other listed flag to equal
                        // 1. A listed flag is checked on the pass after it is read, and the loop
                        // stops at the first byte of 230 or above.
                        mask = tag == 253 ? 1 : 0;
                        prm = -1;
                        cnt = 1;
                        do {
                            if (prm != -1) {
                                if (mask != 0) {
                                    if (prm >= 6 && prm <= 9) {
                                        mask = app.scr_flg[prm] | (1 << app.scr_flg[10]);
                                    } else {
                                        mask = 1;
                                    }
                                }
                                if (app.scr_flg[prm] != mask) {
                                    flag = 0;
                                }
                            }
                            tag = get_byte_code(app, start_idx + cnt);
                            if (tag < 230) {
                                prm = tag;
                                cnt++;
                            }
                        } while (tag < 230);
                        break;
                    case 240:
                    case 241:
                    case 242:
                    case 243:
                    case 244:
                    case 245:
                        mode = tag;
                        prm = get_byte_code(app, start_idx + 1);
                        prm2 = get_byte_code(app, start_idx + 2);
                        if (chk_flg(app, prm, prm2, mode) == 0) {
                            flag = 0;
                        }
                        cnt = 3;
                        break;
                    case 246:
                    case 247:
                    case 248:
                    case 249:
                    case 250:
                    case 251:
                        mode = tag;
                        prm = get_byte_code(app, start_idx + 1);
                        prm2 = get_byte_code(app, start_idx + 2);
                        // Before comparing variable 241 for equality, its value is refreshed. It
                        // gets chk_event's result while scr_flg[230 + prm2] is 0, and 9999
                        // otherwise.
                        if (prm == 241 && mode == 247) {
                            if (app.scr_flg[230 + prm2] == 0) {
                                app.scr_hensu[241] = (short) chk_event(app, 4, app.scr_hensu[267]);
                            } else {
                                app.scr_hensu[241] = (short) 9999;
                            }
                        }
                        if (chk_hensu(app, prm, prm2, mode) == 0) {
                            flag = 0;
                        }
                        cnt = 3;
                        break;
                    case 239:
                        num = 1;
                        prm = get_byte_code(app, start_idx + 1);
                        prm2 = get_byte_code(app, start_idx + 2);
                        prm3 = get_byte_code(app, start_idx + 3);
                        cnt = 4;
                        // An optional count byte below 230 follows the three parameters; the count
                        // defaults to 1. The item code is item_base_tbl[prm] + prm2.
                        tag = get_byte_code(app, start_idx + 4);
                        if (tag < 230) {
                            num = tag;
                            cnt++;
                        }
                        if (chk_data(app, item_base_tbl[prm] + prm2, prm3, num) == 0) {
                            flag = 0;
                        }
                        break;
                    case 237:
                    case 238:
                        if (tag == 238) {
                            resetFlg = 1;
                        }
                        // Tag 237 tests scr_hensu[10] and tag 238 tests scr_hensu[11] against a
                        // list of values; one match is enough. chkChrHit keeps the list position
                        // of the last match, or -1 if none matched.
                        chrIdx = tag - 237;
                        hitFlg = 0;
                        cnt = 1;
                        app.chkChrHit = -1;
                        while (true) {
                            prm = get_byte_code(app, start_idx + cnt);
                            if (prm >= 230) {
                                if (flag != 0) {
                                    flag = hitFlg;
                                }
                                break;
                            }
                            if (app.scr_hensu[10 + chrIdx] == prm) {
                                hitFlg = 1;
                                app.chkChrHit = cnt - 1;
                            }
                            cnt++;
                        }
                        break;
                    case 231:
                        prm = get_byte_code(app, start_idx + 1);
                        hit = false;
                        cnt = 4;
                        // Coordinates are stored as bytes scaled by KEY_DIR_27. With the area bit
                        // set, the test is an inclusive rectangle; otherwise both coordinates must
                        // match exactly.
                        posX = get_byte_code(app, start_idx + 2) * KEY_DIR_27;
                        posY = get_byte_code(app, start_idx + 3) * KEY_DIR_27;
                        if ((prm & KEY_DIR_2) == 1) {
                            cnt = 6;
                            areaW = get_byte_code(app, start_idx + 4) * KEY_DIR_27;
                            areaH = get_byte_code(app, start_idx + 5) * KEY_DIR_27;
                            if (app.scr_hensu[551] >= posX && app.scr_hensu[551] <= posX + areaW && app.scr_hensu[552] >= posY && app.scr_hensu[552] <= posY + areaH) {
                                hit = true;
                            }
                        } else if (app.scr_hensu[551] == posX && app.scr_hensu[552] == posY) {
                            hit = true;
                        }
                        if (!hit) {
                            flag = 0;
                        }
                        break;
                    case 236:
                        if (flag != 0) {
                            app.makParCnt = 0;
                            app.set_par_flg = 1;
                        }
                        // All parameter bytes are read, even when flag is 0, so that start_idx
                        // still advances past them.
                        cnt = 1;
                        while (true) {
                            prm = get_byte_code(app, start_idx + cnt);
                            if (prm >= 230) {
                                break;
                            }
                            if (flag != 0) {
                                app.makParDat[app.makParCnt] = (sbyte) prm;
                                app.makParCnt++;
                            }
                            cnt++;
                        }
                        break;
                    case 235:
                        if (flag != 0 && skipFlg == 0) {
                            prm = get_byte_code(app, start_idx + 1);
                            prm2 = get_byte_code(app, start_idx + 2);
                            // Flags 6–9 are bit sets: a nonzero prm2 sets bit scr_flg[10], and
                            // zero clears it. Other flags take prm2 directly.
                            if (prm >= 6 && prm <= 9) {
                                if (prm2 != 0) {
                                    prm2 = app.scr_flg[prm] | (1 << app.scr_flg[10]);
                                } else {
                                    prm2 = app.scr_flg[prm] & ~(1 << app.scr_flg[10]);
                                }
                            }
                            app.scr_flg[prm] = (sbyte) prm2;
                            app.chrMakChk = true;
                        }
                        cnt = 3;
                        break;
                    case 234:
                        if (flag != 0 && skipFlg == 0) {
                            prm = get_byte_code(app, start_idx + 1);
                            prm2 = get_byte_code(app, start_idx + 2);
                            app.scr_hensu[prm] = (short) prm2;
                            app.chrMakChk = true;
                        }
                        cnt = 3;
                        break;
                    case 233:
                        if (flag != 0 && skipFlg == 0) {
                            prm = get_byte_code(app, start_idx + 1);
                            prm2 = get_byte_code(app, start_idx + 2);
                            item_chk(app, prm, prm2);
                        }
                        cnt = 3;
                        break;
                    case 232:
                        mode = get_byte_code(app, start_idx + 1);
                        cnt = 2;
                        while (true) {
                            prm = get_byte_code(app, start_idx + cnt);
                            if (prm >= 230) {
                                break;
                            }
                            if (flag != 0 && skipFlg == 0) {
                                // Applies to each listed character. Mode 0 clears bit 16, resets
                                // the character and re-registers it on the map, and it also marks
                                // the record as allowed under the lock. Mode 1 sets bits 194, and
                                // mode 2 clears them.
                                if (mode == 0) {
                                    app.gchr_flg[prm] &= -17;
                                    gchr_Reset(app, prm);
                                    chr_idx_search(app, prm, app.gchr_x[prm], app.gchr_y[prm], 1);
                                    app.map_rewrite_flg = 1;
                                    resetFlg = 1;
                                } else if (mode == 1) {
                                    app.gchr_flg[prm] |= 194;
                                } else if (mode == 2) {
                                    app.gchr_flg[prm] &= -195;
                                }
                            }
                            cnt++;
                        }
                        break;
                    default:
                        break;
                }
                start_idx += cnt;
            }
        }
    }

    /// <summary>
    /// Scans forward one byte at a time. References are resolved through get_scr_code mode 0, so a
    /// 252–254 reference is compared by the byte it points to. The scan stops with -1 at a 255, 252
    /// marker before any match test.
    /// </summary>
    private int chk_scr_dat(GameLib app, int start_idx, int chk_dat) {
        int szJis;
        int chk_dat2 = chk_dat & 255;
        while (true) {
            szJis = get_scr_code(app, start_idx, 0);
            if (szJis == 255 && (app.scr_data[start_idx + 1] & 255) == 252) {
                return -1;
            }
            if (szJis == chk_dat2) {
                return start_idx;
            }
            start_idx++;
        }
    }

    private int chk_scr_msg(GameLib app, int start, int chknum) {
        int i;
        int j;
        int ret = -1;
        int code;
        string number = string.Empty;
        app.scr_now_chk_msg = -1;
        // Treats a negative start as an unsigned 16-bit position.
        if (start < 0) {
            start &= 65535;
        }
        do {
            // Finds the next byte 92, then reads the digit characters that follow it.
            start = chk_scr_dat(app, start, 92);
            if (start >= 0) {
                i = 1;
                j = 0;
                while (true) {
                    code = get_scr_code(app, start + i, 0);
                    if (code < 48 || code > 57) {
                        j = 1;
                    } else {
                        number += (char) code;
                        i++;
                    }
                    if (j != 0) {
                        break;
                    }
                }
                // Only a run of digits ending in code 0 counts. An empty or unparsable number
                // becomes 0. Example: 92,'1','2',0 at p with chknum 12 returns p + 4, just past
                // the 0.
                if (code == 0) {
                    try {
                        code = int.Parse(number);
                    } catch (System.Exception) {
                        code = 0;
                    }
                    number = string.Empty;
                    // 9999 matches any chknum. The matched number is kept in app.scr_now_chk_msg.
                    if (code == chknum || code == 9999) {
                        ret = (start + i) + 1;
                        app.scr_now_chk_msg = code;
                    }
                }
                // Steps past this 92 so the next search does not find it again. The loop ends on a
                // match or when chk_scr_dat reports the end marker.
                start++;
            }
            if (ret != -1 && start >= 0) {
                break;
            }
        } while (start >= 0);
        return ret;
    }
}
