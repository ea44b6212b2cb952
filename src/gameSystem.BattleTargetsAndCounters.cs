/*
 * Handles battle targeting: counters and follow-up attacks, the shared target table, skill area
 * selection, enemy row swaps, cursor column search, clamped record counters, one pending sound
 * request and stepwise movement sequences. Indexes below btl_ply_max are party members and those
 * from btl_ply_max to btl_chr_max are enemies, as the name lookups in btl_tuigeki_chk show.
 * Throughout, btl_act_que_tbl[0] is treated as the acting character. btl_target_reset must run
 * before a round of btl_target_set calls, because each set call writes into the first slot still
 * holding -1. A movement sequence starts in chr_mov_req_tbl_sub and moves on one step per
 * chr_mov_tbl_req_chk call, both going through chr_mov_req_tbl.
 */
using UnityEngine;

public partial class gameSystem
{
	/// <summary>
	/// Takes one of two paths for character idx. If idx is alive, has a counter-enabling bit and
	/// none of the blocking bits, it sets up idx's counter against the acting character and
	/// returns. Otherwise, if idx is down or carries flag 0x00020000, it may set up another attack
	/// by the acting character after a random roll.
	/// </summary>
	private void btl_tuigeki_chk(GameLib app, int idx)
	{
		int ptn1 = 0;
		int ptn2 = 0;
		if (app.btl_chr_hp[idx] > 0) {
            // Either a bit from the btl_chr_flg mask or the SYS_KEY_BUTTON_ON bit of btl_chr_stat
            // is enough to enter the counter path.
            if ((((app.btl_chr_flg[idx] & 134285312) != 0) || ((app.btl_chr_stat[idx] & SYS_KEY_BUTTON_ON) != 0) )) {
                // Bit 8 of other_flg is set below once a counter starts, so this path runs at most
                // once until the follow-up path clears that bit again.
                if ((((app.btl_chr_flg[idx] & 1048576) == 0) && ((app.other_flg & 0x08) == 0)) && ((app.btl_chr_stat[idx] & 0x0C00) == 0)) {
                    int i = 0;
                    // Every character still flagged with bit 2 stops its pending move. When
                    // sys_save[9] is 1, a moving one is sent back through chr_move_req and marked
                    // with flg2 0x00800000. That mark lets the follow-up path keep its offsets.
                    while (i < app.btl_chr_max) {
                        if ((app.btl_chr_flg[i] & 2) != 0) {
                            if (app.sys_save[9] == 1) {
                                if ((btl_chr_move_x[i] != 0) || (btl_chr_move_y[i] != 0)) {
                                    // Folds the gap between the rest point and the center into the
                                    // move. Example: move_y 10, down_y 200, ChrCenterY 180 gives
                                    // 10 - 20 = -10.
                                    btl_chr_move_y[i] = (short) (btl_chr_move_y[i] - (btl_chr_down_y[i] - ChrCenterY[i]));
                                    this.chr_move_req(app, i, 0, 0, i + 1, 4, 2, 0);
                                    app.btl_chr_flg2[i] |= 0x00800000;
                                }
                            }
                            else {
                                btl_chr_move_x[i] = 0;
                                btl_chr_move_y[i] = 0;
                            }
                            app.btl_chr_flg[i] &= -3;
                        }
                        i++;
                    }
                    app.ane_dam_snd_flg = false;
                    app.skl_combo_draw_num_sub = app.skl_combo_draw_num = app.skl_combo_num = 0;
                    app.btl_pha = 4;
                    app.other_flg |= 8;
                    // Saves the current target. The follow-up path restores idx from keep_Target
                    // and then sets it back to -1.
                    app.keep_Target = app.Attack_Target;
                    app.btl_com_dat = 1;
                    app.moji_time = 6;
                    // The counterattacker's weapon picks the spread. Weapons 0x5b and 0x73 check
                    // every enemy passing zen_tag_chk. Weapons 0x61 and 0x8e check living enemies
                    // without flag 0x00020000 that share the acting character's btl_chr_pos or
                    // have size 4. Any other weapon checks only the acting character.
                    // nor_atk_hit_flg keeps each target's result from attack_hit_flg.
                    if ((this.CheckChrWeapon(app, idx, 0x5b) != 0) || (this.CheckChrWeapon(app, idx, 0x73) != 0)) {
                        for (i = this.btl_ply_max; i < app.btl_chr_max; i++) {
                            app.nor_atk_hit_flg[i] = false;
                            if (this.zen_tag_chk(app, i) != 0) {
                                this.atk_hit_chk(app, idx, i, 0);
                                app.nor_atk_hit_flg[i] = app.attack_hit_flg;
                            }
                        }
                    }
                    else if ((this.CheckChrWeapon(app, idx, 0x61) != 0) || (this.CheckChrWeapon(app, idx, 0x8e) != 0)) {
                        for (i = this.btl_ply_max; i < app.btl_chr_max; i++) {
                            app.nor_atk_hit_flg[i] = false;
                            if ((this.btl_chr_pos[this.btl_act_que_tbl[0]] == this.btl_chr_pos[i]) || (app.btl_chr_size[i] == 4)) {
                                if ((app.btl_chr_hp[i] > 0) && ((app.btl_chr_flg[i] & 0x00020000) == 0)) {
                                    this.atk_hit_chk(app, idx, i, 0);
                                    app.nor_atk_hit_flg[i] = app.attack_hit_flg;
                                }
                            }
                        }
                    }
                    else {
                        // The last argument is 1 for this single-target check and 0 in the group
                        // loops above.
                        this.atk_hit_chk(app, idx, this.btl_act_que_tbl[0], 1);
                        app.nor_atk_hit_flg[this.btl_act_que_tbl[0]] = app.attack_hit_flg;
                    }
                    app.keep_snd_wait = app.keep_atk_wait = 0;
                    // Default timing is 5, or 4 under auto battle. The party branch below may
                    // raise it to 7 and then applies the auto check again, so auto battle always
                    // wins.
                    app.startbtlaniTime = app.btlaniTime = 5;
                    if (app.btl_auto_flg) {
                        app.btlaniTime = 4;
                    }
                    // A party member countering. 0x10d equals 269, so scr_hensu[0x10d + idx] is
                    // the same per-member slot that chr_mov_req_tbl reads as scr_hensu[269 + idx].
                    if (idx < this.btl_ply_max) {
                        if (app.scr_hensu[0x10d + idx] == 2) {
                            app.startbtlaniTime = app.btlaniTime = 7;
                        }
                        if (app.btl_auto_flg) {
                            app.btlaniTime = 4;
                        }
                        app.btl_chr_flg[idx] |= 2;
                        app.btl_effect = 13;
                        this.atk_hit_draw_flg = true;
                        app.skl_combo_draw_num_sub = app.skl_combo_draw_num = app.skl_combo_num = 0;
                        // Hit effects are created only on a hit, outside auto battle and its
                        // change check, and when sys_save[9] is 1. For multi-target weapons one
                        // effect is set per hit enemy, and battle_efe_idx keeps the value from the
                        // last call.
                        if (((app.attack_hit_flg && !app.btl_auto_flg) && !app.btl_auto_flg_chg_chk_flg) && (app.sys_save[9] == 1)) {
                            app.battle_efe_idx = (short) this.btl_nor_atk_efe_set(app, idx, this.btl_act_que_tbl[0] + 1);
                            if (((((this.CheckChrWeapon(app, idx, 0x5b) != 0) || (this.CheckChrWeapon(app, idx, 0x61) != 0)) || (this.CheckChrWeapon(app, idx, 0x73) != 0)) || (this.CheckChrWeapon(app, idx, 0x8e) != 0))) {
                                for (i = this.btl_ply_max; i < app.btl_chr_max; i++) {
                                    if (app.nor_atk_hit_flg[i]) {
                                        app.battle_efe_idx = (short) this.btl_nor_atk_efe_set(app, idx, i + 1);
                                    }
                                }
                            }
                            else {
                                app.battle_efe_idx = (short) this.btl_nor_atk_efe_set(app, idx, this.btl_act_que_tbl[0] + 1);
                            }
                        }
                        app.btl_keep_sp = app.btl_chr_sp_write[idx];
                        if (japan) {
                            this.btl_msg_log_set(app, app.ply_name_tbl[app.scr_hensu[0x10d + idx]], "のカウンター！", 10);
                        }
                        else {
                            this.btl_msg_log_set(app, app.ply_name_tbl[app.scr_hensu[0x10d + idx]], " countered!", 10);
                        }
                    }
                    else {
                        app.btl_effect = 20;
                        app.btl_chr_flg[this.btl_act_que_tbl[0]] &= -3;
                        app.btlemyTime = 4;
                        if (app.btl_auto_flg) {
                            app.btlemyTime = 2;
                        }
                        if ((app.attack_hit_flg && !app.btl_auto_flg) && !app.btl_auto_flg_chg_chk_flg) {
                            app.battle_efe_idx = (short) this.btl_nor_atk_efe_set(app, idx, this.btl_act_que_tbl[0] + 1);
                        }
                        if (japan) {
                            this.btl_msg_log_set(app, this.emy_name_get(app, idx), "のカウンター!", 10);
                        }
                        else {
                            this.btl_msg_log_set(app, this.emy_name_get(app, idx), " countered!", 10);
                        }
                    }
                    // Returning here keeps the follow-up check below from running in the same call
                    // once a counter has been set up.
                    return;
                }
            }
        }
        if ((app.btl_chr_hp[idx] <= 0) || ((app.btl_chr_flg[idx] & 0x00020000) != 0)) {
            // Needs both bits 0x10 and 0x20 of other_flg clear. It passes when NextRandom % 100 is
            // below datk_rand_get for the acting character; a rate of 30 passes for remainders 0
            // to 29.
            if ((((app.other_flg & 0x30) == 0) && (((this.NextRandom(app) % 100)) < this.datk_rand_get(app, this.btl_act_que_tbl[0])))) {
                // Counts living enemies not flagged 0x000a0000; with none left no further attack
                // is queued.
                ptn1 = this.living_chr_get(app, 1);
                if (ptn1 != 0) {
                    // Clears per-character damage state for a fresh attack. Offsets of a character
                    // with bit 2 are zeroed unless the counter path marked it with 0x00800000.
                    // -8388609 is ~0x00800000 and -524289 is ~0x00080000, so each line clears one
                    // bit.
                    for (int i = 0; i < app.btl_chr_max; i++) {
                        if ((app.btl_chr_flg[i] & 2) != 0) {
                            if ((app.btl_chr_flg2[i] & 0x00800000) == 0) {
                                btl_chr_move_x[i] = 0;
                                btl_chr_move_y[i] = 0;
                            }
                            app.btl_chr_flg2[i] &= -8388609;
                        }
                        app.dam_keep_tbl[i] = 0;
                        app.over_kill_num[i] = 0;
                        app.renkei_atk_chr_idx[i] = 0;
                        app.btl_chr_flg2[i] &= -524289;
                    }
                    app.ane_dam_snd_flg = false;
                    app.keep_snd_wait = app.keep_atk_wait = 0;
                    this.btl_attack_dat_set(app);
                    // Setting 0x20 blocks this roll from repeating through the 0x30 test above.
                    // Clearing 8 (-9 is ~8) re-enables the counter path.
                    app.other_flg |= 0x20;
                    app.other_flg &= -9;
                    app.atk_tuigeki_flg = false;
                    if (app.keep_Target != -1) {
                        idx = app.keep_Target;
                    }
                    app.atk_btl_wait = 0;
                    app.damage_wait = 0;
                    app.keep_Target = -1;
                    ptn2 = idx;
                    // If the saved target is gone, fast_tag_set picks a replacement on its side.
                    // selUse is offset by btl_ply_max for enemies to make a full character index.
                    if ((app.btl_chr_hp[idx] <= 0) || ((app.btl_chr_flg[idx] & 0x00020000) != 0)) {
                        if (idx < this.btl_ply_max) {
                            this.fast_tag_set(app, 0);
                            app.Attack_Target = (short) app.selUse;
                        }
                        else {
                            this.fast_tag_set(app, 1);
                            app.Attack_Target = (short) (app.selUse + this.btl_ply_max);
                        }
                    }
                    // Marks the acting character with bit 2 again and lets nor_atk_tag_set settle
                    // the final target.
                    app.btl_chr_flg[this.btl_act_que_tbl[0]] |= 2;
                    app.Attack_Target = (short) this.nor_atk_tag_set(app, this.btl_act_que_tbl[0], app.Attack_Target);
                }
            }
        }
	}

	/// <summary>
	/// Stores idx in the first free (-1) slot of btl_tag_set_tbl and returns the index actually
	/// stored. Outside phases 6, 7 and 22 the target may first be swapped for a covering party
	/// member, then reflected back to the acting character. If all 336 slots are used, nothing is
	/// stored and idx comes back unchanged.
	/// </summary>
	private short btl_target_set(GameLib app, int idx)
	{
		const int MAX = 0x150; // 336
		for (int i = 0; i < MAX; i++) {
			if (app.btl_tag_set_tbl[i] == -1) {
				if (((app.btl_pha != 7) && (app.btl_pha != 6)) && (app.btl_pha != 22)) {
					// Covering applies only to a normal command (btl_com_dat 1) aimed at a party
					// member other than the actor. btl_chr_kabau_get can return idx itself, which
					// is ignored here.
					if (((idx < this.btl_ply_max) && (idx != this.btl_act_que_tbl[0])) && (app.btl_com_dat == 1)) {
						int idx2 = idx;
						idx2 = this.btl_chr_kabau_get(app, idx2);
						if ((idx2 != -1) && (idx != idx2)) {
							this.kabau_set(app, idx, idx2);
							idx = idx2;
						}
					}
					// A reflected target becomes the acting character. The original target gets a
					// draw timer of 3, and each reflection adds 5 to reflect_cnt.
					if ((idx != this.btl_act_que_tbl[0]) && (this.reflect_chk(app, idx) != 0)) {
						app.btl_ref_draw_time[idx] = 3;
						idx = this.btl_act_que_tbl[0];
						app.reflect_cnt += 5;
					}
				}
				app.btl_tag_set_tbl[i] = (short) idx;
				// tag_set_idx_max stays one past the highest slot used, so readers can stop
				// scanning there.
				if (app.tag_set_idx_max < (i + 1)) {
					app.tag_set_idx_max = (short) (i + 1);
				}
				// top_tag_idx keeps the target in the lowest column (area - 6) % 3, and an earlier
				// target wins ties. Example: area 9 (column 0) replaces area 7 (column 1).
				if (((app.top_tag_idx == -1) || ((app.btl_chr_area[idx] - 6) % 3) < ((app.btl_chr_area[app.top_tag_idx] - 6) % 3))) {
					app.top_tag_idx = (sbyte) idx;
				}
				break;
			}
		}
		return (short) idx;
	}

	/// <summary>
	/// Empties all 336 target slots and the reflect counters, so the next btl_target_set call
	/// starts at slot 0.
	/// </summary>
	private void btl_target_reset(GameLib app)
	{
		const int MAX = 0x150;
		app.reflect_cnt = 0;
		app.reflect_cnt_keep = 0;
		for (int i = 0; i < MAX; i++) {
			app.btl_tag_set_tbl[i] = -1;
		}
		app.tag_set_idx_max = 0;
		app.top_tag_idx = -1;
	}

	/// <summary>
	/// Adds skill targets through btl_target_set, limited to idx's side unless a branch widens it.
	/// A normal command by a party actor whose scr_hensu[330 + ...] entry is not negative uses the
	/// same weapon spread as a counter. Anything else is chosen by column 3 of the current skill's
	/// skill_data_tbl row.
	/// </summary>
	private void skl_target_set(GameLib app, int idx)
	{
		int start = 0;
		int end = this.btl_ply_max;
		if (idx >= this.btl_ply_max) {
			start = this.btl_ply_max;
			end = app.btl_chr_max;
		}
		if (((app.btl_com_dat == 1) && (this.btl_act_que_tbl[0] < this.btl_ply_max)) && (app.scr_hensu[330 + app.scr_hensu[0x10d + this.btl_act_que_tbl[0]]] >= 0)) {
			if ((this.CheckChrWeapon(app, this.btl_act_que_tbl[0], 0x5b) != 0) || (this.CheckChrWeapon(app, this.btl_act_que_tbl[0], 0x73) != 0)) {
				for (int i = start; i < end; i++) {
					if (this.zen_tag_chk(app, i) != 0) {
						this.btl_target_set(app, i);
					}
				}
				return;
			}
			if ((this.CheckChrWeapon(app, this.btl_act_que_tbl[0], 0x61) != 0) || (this.CheckChrWeapon(app, this.btl_act_que_tbl[0], 0x8e) != 0)) {
				for (int i = start; i < end; i++) {
					if ((this.btl_chr_pos[idx] == this.btl_chr_pos[i]) || (app.btl_chr_size[i] == 4)) {
						if ((app.btl_chr_hp[i] > 0) && ((app.btl_chr_flg[i] & 0x00020000) == 0)) {
							this.btl_target_set(app, i);
						}
					}
				}
				return;
			}
			this.btl_target_set(app, idx);
			return;
		}
		// Categories 0, 1 and 4 hit only idx.
		if (((this.skill_data_tbl[app.skillIdxSta][3] == 0) || (this.skill_data_tbl[app.skillIdxSta][3] == 1)) || (this.skill_data_tbl[app.skillIdxSta][3] == 4)) {
			this.btl_target_set(app, idx);
		}
		else if ((this.skill_data_tbl[app.skillIdxSta][3] == 13) || (this.skill_data_tbl[app.skillIdxSta][3] == 14)) {
			// Categories 13 and 14 cover both sides. They are tested before the >= 11 branch, so
			// that branch only sees 11, 12 and 15 or more.
			for (int i = 0; i < app.btl_chr_max; i++) {
				if (this.zen_tag_chk(app, i) != 0) {
					this.btl_target_set(app, i);
				}
			}
		}
		else if (this.skill_data_tbl[app.skillIdxSta][3] >= 11) {
			if (this.skill_data_tbl[app.skillIdxSta][2] >= 9) {
				if (idx < this.btl_ply_max) {
					start = 0;
					end = this.btl_ply_max;
				}
				else {
					start = this.btl_ply_max;
					end = app.btl_chr_max;
				}
			}
			for (int i = start; i < end; i++) {
				if (this.zen_tag_chk(app, i) != 0) {
					this.btl_target_set(app, i);
				}
			}
		}
		else if ((this.skill_data_tbl[app.skillIdxSta][3] == 8) || (this.skill_data_tbl[app.skillIdxSta][3] == 9)) {
			for (int i = start; i < end; i++) {
				if ((this.btl_chr_pos[idx] == this.btl_chr_pos[i]) || (app.btl_chr_size[i] == 4)) {
					if (this.zen_tag_chk(app, i) != 0) {
						this.btl_target_set(app, i);
					}
				}
			}
		}
		else if (this.skill_data_tbl[app.skillIdxSta][3] == 6) {
			if (idx < this.btl_ply_max) {
				this.btl_target_set(app, idx);
			}
			else if (this.skill_data_tbl[app.skillIdxSta][3] == 6) {
				for (int i = start; i < end; i++) {
					int col = (app.btl_chr_area[idx] - 6) % 3;
					if ((col == ((app.btl_chr_area[i] - 6) % 3)) || (((col != 2) && (((col + 1) == ((app.btl_chr_area[i] - 6) % 3))) && (app.btl_chr_size[i] == 3)))) {
						if (app.btl_chr_hp[i] > 0) {
							this.btl_target_set(app, i);
						}
					}
				}
			}
		}
		else if ((this.skill_data_tbl[app.skillIdxSta][3] == 3) || (this.skill_data_tbl[app.skillIdxSta][3] == 5)) {
			for (int i = start; i < end; i++) {
				if ((this.btl_chr_pos[i] == 0) || (app.btl_chr_size[i] == 4)) {
					if (this.zen_tag_chk(app, i) != 0) {
						this.btl_target_set(app, i);
					}
				}
			}
		}
		else if (this.skill_data_tbl[app.skillIdxSta][3] == 10) {
			for (int i = start; i < end; i++) {
				if ((this.btl_chr_pos[i] == 1) || (app.btl_chr_size[i] == 4)) {
					if (app.btl_chr_hp[i] > 0) {
						this.btl_target_set(app, i);
					}
				}
			}
		}
	}

	/// <summary>
	/// Mode 0 sets bits and, for an enemy, restarts its status icon timer at 0x32; any other mode
	/// clears them. Both casts to short keep only the low 16 bits of flg.
	/// </summary>
	private void btl_stat_flg_set(GameLib app, int idx, int flg, int mode)
	{
		if (mode == 0) {
			app.btl_chr_stat[idx] |= (short) flg;
			if (idx >= this.btl_ply_max) {
				app.stat_icon_draw_time[idx - this.btl_ply_max] = 0x32;
			}
		}
		else {
			app.btl_chr_stat[idx] &= (short) ~flg;
		}
	}

	/// <summary>
	/// Counts the leading non-zero skill ids of idx, up to 30; anything after the first zero is not
	/// counted.
	/// </summary>
	private int now_get_skill_max(GameLib app, int idx)
	{
		const int KEY_DIR_17 = 30;
		int num = 0;
		while (num < KEY_DIR_17) {
			if (app.btl_get_skill[idx][num] == 0) {
				break;
			}
			num++;
		}
		return num;
	}

	/// <summary>
	/// Counts living characters without flags 0x00020000 or 0x00080000. Mode 1 counts enemies, any
	/// other mode counts party members, and mode 2 also skips those with stat bit 0x0400.
	/// </summary>
	private int living_chr_get(GameLib app, int mode)
	{
		int num = 0;
		int btl_ply_max = this.btl_ply_max;
		int num3 = 0;
		if (mode == 1) {
			num = this.btl_ply_max;
			btl_ply_max = app.btl_chr_max;
		}
		for (int i = num; i < btl_ply_max; i++) {
			if ((app.btl_chr_hp[i] > 0) && ((app.btl_chr_flg[i] & 0x000a0000) == 0)) {
				if ((mode != 2) || ((app.btl_chr_stat[i] & 0x0400) == 0)) {
					num3++;
				}
			}
		}
		return num3;
	}

	/// <summary>
	/// idx names the scr_hensu slot to update, and unknown slots do nothing. Sum-type slots add
	/// data and clamp at 9,999,999 (0x98967f), 999,999 (0xf423f), 99,999 (0x1869f) or 9,999
	/// (0x270f). The sint_ helpers serve the slots whose caps need more than a short.
	/// </summary>
	private void Update_Counter(GameLib app, int idx, int data)
	{
		int num;
		int num2;
		int num3;
		int num4;
		int num5;
		switch (idx) {
			case 648:
			{
				this.sint_add(app, app.scr_hensu, 0x288, data);
				num = this.sint_get(app, app.scr_hensu, 0x288);
				if (num >= 0x98967f) {
					this.sint_set(app, app.scr_hensu, 0x288, 0x98967f);
				}
				return;
			}
			case 650:
			{
				this.sint_add(app, app.scr_hensu, 0x28a, data);
				num = this.sint_get(app, app.scr_hensu, 0x28a);
				if (num >= 0xf423f) {
					this.sint_set(app, app.scr_hensu, 0x28a, 0xf423f);
				}
				return;
			}
			case 652:
			{
				this.sint_add(app, app.scr_hensu, 0x28c, data);
				num = this.sint_get(app, app.scr_hensu, 0x28c);
				if (num >= 0x1869f) {
					this.sint_set(app, app.scr_hensu, 0x28c, 0x1869f);
				}
				return;
			}
			case 500:
			{
				this.sint_add(app, app.scr_hensu, 500, data);
				num = this.sint_get(app, app.scr_hensu, 500);
				if (num >= 0x1869f) {
					this.sint_set(app, app.scr_hensu, 500, 0x1869f);
				}
				return;
			}
			case 502:
			{
				app.scr_hensu[502] = (short) (app.scr_hensu[502] + ((short) data));
				num = app.scr_hensu[502];
				if (num >= 0x270f) {
					app.scr_hensu[502] = 0x270f;
				}
				return;
			}
			case 0x1fd:
			{
				app.scr_hensu[0x1fd] = (short) (app.scr_hensu[0x1fd] + ((short) data));
				if (app.scr_hensu[0x1fd] >= 0x270f) {
					app.scr_hensu[0x1fd] = 0x270f;
				}
				return;
			}
			// Record-type slot: keeps the larger of the stored value and data, capped at 9,999.
			case 0x1fa:
			{
				if (data > app.scr_hensu[0x1fa]) {
					app.scr_hensu[0x1fa] = (short) data;
					if (app.scr_hensu[0x1fa] >= 0x270f) {
						app.scr_hensu[0x1fa] = 0x270f;
					}
				}
				return;
			}
			// Ignores data and adds exactly one.
			case 0x1f9:
			{
				app.scr_hensu[0x1f9]++;
				if (app.scr_hensu[0x1f9] >= 0x270f) {
					app.scr_hensu[0x1f9] = 0x270f;
				}
				return;
			}
			case 0x28e:
			{
				// Here data is capped before the comparison, so the stored record never exceeds
				// 999,999.
				if (data > 0xf423f) {
					data = 0xf423f;
				}
				num = this.sint_get(app, app.scr_hensu, 0x28e);
				if (data > num) {
					this.sint_set(app, app.scr_hensu, 0x28e, data);
				}
				return;
			}
			case 0x1fb:
			{
				if (data > 0xf423f) {
					data = 0xf423f;
				}
				if (data > this.sint_get(app, app.scr_hensu, 0x1fb)) {
					this.sint_set(app, app.scr_hensu, 0x1fb, data);
				}
				return;
			}
			case 0x222:
			{
				this.sint_add(app, app.scr_hensu, 0x222, data);
				num = this.sint_get(app, app.scr_hensu, 0x222);
				if (num >= 0x1869f) {
					this.sint_set(app, app.scr_hensu, 0x222, 0x1869f);
				}
				return;
			}
			case 0x2b0:
			{
				if (data > app.scr_hensu[0x2b0]) {
					app.scr_hensu[0x2b0] = (short) data;
					if (app.scr_hensu[0x2b0] >= 0x270f) {
						app.scr_hensu[0x2b0] = 0x270f;
					}
				}
				return;
			}
			case 0x290:
				break;
			default:
				return;
		}
		// Slot 0x290 is recomputed rather than added: it becomes the number of set bits across 31
		// two-short words starting at scr_hensu[0x22d], so at most 992.
		num4 = num = 0;
		for (num2 = 0; num2 < 0x1f; num2++) {
			// The odd slot is the high half. Masking the low half stops sign extension: a low
			// short of -1 adds 16 bits, not 32.
			num5 = (app.scr_hensu[0x22d + (num2 * 2) + 1] << 0x10) | (app.scr_hensu[0x22d + (num2 * 2)] & 0xFFFF);
			for (num3 = 0; num3 < 0x20; num3++) {
				if ((num5 & (((int) 1) << num3)) != 0) {
					num++;
				}
			}
			num4 += this.get_map_item_num(app, num2, 4);
		}
		app.scr_hensu[0x290] = (short) num;
	}

	/// <summary>
	/// Sets a flag bit and marks the attack as a hit. When the first req_dam_tbl entry is -1, it
	/// also jumps to phase 5 with the animation timer at 0.
	/// </summary>
	private void btl_chr_flg_set(GameLib app, int idx, int flg)
	{
		app.btl_chr_flg[idx] |= flg;
		app.attack_hit_flg = true;
		if (app.req_dam_tbl[0][0] == -1) {
			app.btlaniTime = 0;
			app.btl_pha = 5;
		}
	}

	/// <summary>
	/// Same as btl_chr_flg_set but for btl_chr_flg2.
	/// </summary>
	private void btl_chr_flg_set2(GameLib app, int idx, int flg)
	{
		app.btl_chr_flg2[idx] |= flg;
		app.attack_hit_flg = true;
		if (app.req_dam_tbl[0][0] == -1) {
			app.btlaniTime = 0;
			app.btl_pha = 5;
		}
	}

	/// <summary>
	/// Returns the first party member with flag 0x00200000 and no blocking flag or status, or -1.
	/// Members already marked 0x08000000 by kabau_set are skipped. The target must be alive, not
	/// yet covered (flg2 0x00100000) and have scr_hensu[0x10d + idx] equal to 1.
	/// </summary>
	private int btl_chr_kabau_get(GameLib app, int idx)
	{
		int num = -1;
		for (int i = 0; i < this.btl_ply_max; i++) {
			if ((((((((app.btl_chr_flg[i] & 0x00200000) != 0) && ((app.btl_chr_flg[i] & 0x08000000) == 0)) && ((app.btl_chr_stat[i] & 0x2400) == 0)) && ((app.btl_chr_flg[i] & 0x00080024) == 0)) && (app.btl_chr_hp[idx] > 0)) && ((app.btl_chr_flg2[idx] & 0x00100000) == 0)) && (app.scr_hensu[0x10d + idx] == 1)) {
				num = i;
				break;
			}
		}
		return num;
	}

	/// <summary>
	/// Sends k_idx to 15 pixels left of the target at the same height and marks both sides so
	/// neither covers or is covered again. Example: target (300, 200), cover at (250, 220) gives a
	/// move of (35, -20).
	/// </summary>
	private void kabau_set(GameLib app, int target_idx, int k_idx)
	{
		int num = (this.pos_x_get(app, target_idx, this.btl_chr_down_x[target_idx]) - 15);
		int num2 = this.btl_chr_down_y[target_idx];
		int num3 = this.pos_x_get(app, k_idx, this.btl_chr_down_x[k_idx]);
		int num4 = this.btl_chr_down_y[k_idx];
		this.btl_chr_move_x[k_idx] = (short) (num - num3);
		this.btl_chr_move_y[k_idx] = (short) (num2 - num4);
		app.btl_chr_flg[k_idx] |= 0x08000000;
		app.btl_chr_flg2[target_idx] |= 0x00100000;
	}

	/// <summary>
	/// Runs only when back_cnt is non-zero and forward_cnt is zero. Every enemy then swaps rows:
	/// area 9 or more moves to area - 3 (pos 0), smaller areas to area + 3 (pos 1).
	/// </summary>
	private void btl_emy_pos_chg_chk(GameLib app)
	{
		if ((app.back_cnt != 0) && (app.forward_cnt == 0)) {
			for (int i = this.btl_ply_max; i < app.btl_chr_max; i++) {
				this.area_data_del(app, i);
				if (app.btl_chr_area[i] >= 9) {
					this.btl_chr_pos[i] = 0;
					app.btl_chr_area[i] -= 3;
				}
				else {
					this.btl_chr_pos[i] = 1;
					app.btl_chr_area[i] += 3;
				}
				this.area_emy_idx_set(app, app.btl_chr_area[i], i, app.btl_chr_size[i]);
				// Picks the btl_chr_cen_pos_tbl row from area and size: size 1 or 5 adds 14, 2
				// adds 0x15, 3 adds 0x1c, 4 adds 0x23, each after subtracting 6. Example: area 7,
				// size 2 gives 22. Other sizes use the raw area.
				int idx = app.btl_chr_area[i];
				if (app.btl_chr_size[i] == 1) {
					idx = (idx - 6) + 14;
				}
				else if (app.btl_chr_size[i] == 2) {
					idx = (idx - 6) + 0x15;
				}
				else if (app.btl_chr_size[i] == 3) {
					idx = (idx - 6) + 0x1c;
				}
				else if (app.btl_chr_size[i] == 4) {
					idx = (idx - 6) + 0x23;
				}
				else if (app.btl_chr_size[i] == 5) {
					idx = (idx - 6) + 14;
				}
				int num2 = this.ChrCenterX[i];
				int num3 = this.ChrCenterY[i];
				// Centers the 640-wide layout on the screen: a width of 800 shifts every x by 80.
				// down_y adds half the height, scaled by the percent from emy_draw_rate_get.
				this.btl_chr_down_x[i] = (short) (((game_disp_width - 640) / 2) + this.btl_chr_cen_pos_tbl[idx][0]);
				this.btl_chr_down_y[i] = (short) (this.btl_chr_cen_pos_tbl[idx][1] + (((app.btl_chr_height[i] >> 1) * this.emy_draw_rate_get(app, i)) / 100));
				this.ChrCenterX[i] = (short) (((game_disp_width - 640) / 2) + this.btl_chr_cen_pos_tbl[idx][0]);
				this.ChrCenterY[i] = this.btl_chr_cen_pos_tbl[idx][1];
				// The offsets are old center minus new center, and chr_move_req receives them for
				// the move.
				this.btl_chr_move_x[i] = (short) (num2 - this.ChrCenterX[i]);
				this.btl_chr_move_y[i] = (short) (num3 - this.ChrCenterY[i]);
				this.chr_move_req(app, i, 0, 0, i + 1, 5, 0, 0);
				app.stat_icon_draw_time[i - this.btl_ply_max] = 0;
			}
			// Moves the count into forward_cnt so the swap won't run again until forward_cnt is
			// back to zero.
			app.forward_cnt = app.back_cnt;
			app.back_cnt = 0;
		}
	}

	/// <summary>
	/// Finds where the cursor goes next, starting from area_check - 1 and returning that if nothing
	/// alive is found. Mode 0 scans enemy columns, mode 1 enemy rows, and other modes party
	/// positions.
	/// </summary>
	private int emy_pos_sel_get(GameLib app, int mode, int add)
	{
		int num3;
		int num4;
		int num = 0;
		int num2 = app.area_check - 1;
		// With add 1 the start column is the one after area_check's column (0→1, 1→2, 2→0),
		// otherwise the one before. Failed columns rotate the same way for up to three tries.
		// Example: area_check 4 with add 1 starts at column 2, and a living enemy in area 8
		// returns 2 + 1 = 3.
		if (mode == 0) {
			if (add != 1) {
				num = 1;
				if ((app.area_check % 3) == 0) {
					num = 2;
				}
				else if ((app.area_check % 3) == 1) {
					num = 0;
				}
			}
			else if ((app.area_check % 3) == 0) {
				num = 1;
			}
			else if ((app.area_check % 3) == 1) {
				num = 2;
			}
			num3 = 0;
			while (num3 < 3) {
				for (num4 = this.btl_ply_max; num4 < app.btl_chr_max; num4++) {
					if ((((app.btl_chr_area[num4] - 6) % 3) == num) && (app.btl_chr_hp[num4] > 0)) {
						num2 = (app.btl_chr_area[num4] - 6) + add;
						break;
					}
				}
				if (num4 != app.btl_chr_max) {
					break;
				}
				if (add != 1) {
					if ((num % 3) == 0) {
						num = 2;
					}
					else if ((num % 3) == 1) {
						num = 0;
					}
					else {
						num = 1;
					}
				}
				else if ((num % 3) == 0) {
					num = 1;
				}
				else if ((num % 3) == 1) {
					num = 2;
				}
				else {
					num = 0;
				}
				num3++;
			}
		}
		else if (mode == 1) {
			// Starts in the other row (area_check / 3 of 0 selects row 1) and tries both rows; a
			// match returns area - 6 - 1.
			num = 0;
			if ((app.area_check / 3) == 0) {
				num = 1;
			}
			num3 = 0;
			while (num3 < 2) {
				for (num4 = this.btl_ply_max; num4 < app.btl_chr_max; num4++) {
					if ((((app.btl_chr_area[num4] - 6) / 3) == num) && (app.btl_chr_hp[num4] > 0)) {
						num2 = (app.btl_chr_area[num4] - 6) - 1;
						break;
					}
				}
				if (num4 != app.btl_chr_max) {
					break;
				}
				if (num == 0) {
					num = 1;
				}
				else if (num == 1) {
					num = 0;
				}
				num3++;
			}
		}
		else {
			// Starts from the column next to selUse's position and returns the first living party
			// member whose btl_chr_pos % 3 matches, using the same rotation as mode 0.
			if (add != 1) {
				num = 1;
				if (this.btl_chr_pos[app.selUse] == 0) {
					num = 2;
				}
				else if (this.btl_chr_pos[app.selUse] == 1) {
					num = 0;
				}
			}
			else {
				num = 0;
				if (this.btl_chr_pos[app.selUse] == 0) {
					num = 1;
				}
				else if (this.btl_chr_pos[app.selUse] == 1) {
					num = 2;
				}
			}
			num3 = 0;
			while (num3 < 3) {
				for (num4 = 0; num4 < this.btl_ply_max; num4++) {
					if (((this.btl_chr_pos[num4] % 3) == num) && (app.btl_chr_hp[num4] > 0)) {
						num2 = num4;
						break;
					}
				}
				if (num4 != this.btl_ply_max) {
					break;
				}
				if (add != 1) {
					if ((num % 3) == 0) {
						num = 2;
					}
					else if ((num % 3) == 1) {
						num = 0;
					}
					else {
						num = 1;
					}
				}
				else if ((num % 3) == 0) {
					num = 1;
				}
				else if ((num % 3) == 1) {
					num = 2;
				}
				else {
					num = 0;
				}
				num3++;
			}
		}
		return num2;
	}

	/// <summary>
	/// Holds only one pending sound, so a new request replaces an unplayed one. Auto battle divides
	/// the delay by 4 with integer division: 10 becomes 2. Both values are cast to sbyte.
	/// </summary>
	private void snd_req_set(GameLib app, int no, int wait)
	{
		if (app.btl_auto_flg) {
			wait /= 4;
		}
		app.req_sound[0] = (sbyte) no;
		app.req_sound[1] = (sbyte) wait;
	}

	/// <summary>
	/// Call once per frame. The delay counts down and the sound plays on the first call that finds
	/// it at 0 or below; a wait of 2 plays on the third call. The slot then returns to -1.
	/// </summary>
	private void snd_req_chk(GameLib app)
	{
		if (app.req_sound[0] != -1) {
			if (app.req_sound[1] <= 0) {
				app.req_sound[1] = 0;
				this.snd_req_sub(app, app.req_sound[0], 1);
				app.req_sound[0] = -1;
			}
			else {
				app.req_sound[1]--;
			}
		}
	}

	/// <summary>
	/// Starts sequence req_tbl_no for idx at step 0 and runs that step now with the given wait. The
	/// stored step is the next one to run, or -1 when done.
	/// </summary>
	private void chr_mov_req_tbl_sub(GameLib app, int idx, int req_tbl_no, int mode, int wait)
	{
		app.btl_chr_req_mov_dat[idx][0] = (sbyte) mode;
		app.btl_chr_req_mov_dat[idx][1] = (sbyte) req_tbl_no;
		app.btl_chr_req_mov_dat[idx][2] = 0;
		app.btl_chr_req_mov_dat[idx][2] = (sbyte) this.chr_mov_req_tbl(app, idx, app.btl_chr_req_mov_dat[idx][1], app.btl_chr_req_mov_dat[idx][2], app.btl_chr_req_mov_dat[idx][0], wait);
	}

	/// <summary>
	/// Runs the next step with no wait, and resets the slot to idle (-1, 0, 0) once chr_mov_req_tbl
	/// reports -1.
	/// </summary>
	private void chr_mov_tbl_req_chk(GameLib app, int idx)
	{
		if (app.btl_chr_req_mov_dat[idx][0] != -1) {
			app.btl_chr_req_mov_dat[idx][2] = (sbyte) this.chr_mov_req_tbl(app, idx, app.btl_chr_req_mov_dat[idx][1], app.btl_chr_req_mov_dat[idx][2], app.btl_chr_req_mov_dat[idx][0], 0);
			if (app.btl_chr_req_mov_dat[idx][2] == -1) {
				app.btl_chr_req_mov_dat[idx][0] = -1;
				app.btl_chr_req_mov_dat[idx][1] = 0;
				app.btl_chr_req_mov_dat[idx][2] = 0;
			}
		}
	}

	/// <summary>
	/// Each sequence row starts with its step count, then five values per step: x, y, target mode
	/// (-1 keeps the current one), the move type for chr_move_req, and a pattern offset (-1 for
	/// none). mode is one-based, hence btl_chr_width[mode - 1]. Example: widths 40 and 30 give x =
	/// 20 + 10 + 30 - 1 = 59.
	/// </summary>
	private int chr_mov_req_tbl(GameLib app, int idx, int req_tbl_no, int tbl_idx, int mode, int wait)
	{
		int num = 0;
		int num2;
		int num3;
		int num4;
		int num5;
		int[][] numArray = new int[][] { new int[] { 3, (app.btl_chr_width[mode - 1] >> 1) + 10 + app.btl_chr_width[idx] - 1, 0, -1, 2, 2, (app.btl_chr_width[mode - 1] >> 1) + 10 + app.btl_chr_width[idx] - 1, 0, -1, 3, 14, 0, 0, idx + 1, 3, 2 }, new int[] { 3, (app.btl_chr_width[mode - 1] >> 1) + 10 + app.btl_chr_width[idx] - 1, 0, -1, 1, 2, (app.btl_chr_width[mode - 1] >> 1) + 10 + app.btl_chr_width[idx] - 1, 0, -1, 3, 14, 0, 0, idx + 1, 1, 2 }, new int[] { 2, 0, 0, idx + 1, 1, 1, 0, 0, idx + 1, 12, 2 } };

		num = this.pos_x_get(app, idx, 0);
		// Pattern change requests are cleared on every call, so only the step that sets them
		// leaves them active.
		app.btl_chr_ptn_chg[idx] = -1;
		app.btl_chr_ptn_chg_req[idx] = -1;
		if ((tbl_idx < numArray[req_tbl_no][0]) && (req_tbl_no < 3)) {
			num4 = app.btl_chr_ptn[idx];
			num5 = this.get_wep_type(app, app.scr_hensu[269 + idx], 0);
			num3 = numArray[req_tbl_no][(tbl_idx * 5) + 5];
			if (num3 != -1) {
				app.btl_chr_ptn_chg[idx] = (short) (num4 + num3);
				// Offset 14 swaps in an attack pattern whose argument depends on the member's
				// scr_hensu[269 + idx] value. For 3 it is half of ane_btl_ani_cnt. For 2 it is 5
				// minus the step's move type, otherwise 4 minus it; a move type of 3 gives 1.
				if (num3 == 14) {
					app.btl_chr_ptn_chg_req[idx] = (sbyte) num3;
					if (app.scr_hensu[269 + idx] == 3) {
						app.btl_chr_ptn_chg[idx] = (short) this.attack_ptn_get(app, idx, app.ane_btl_ani_cnt >> 1);
					}
					else if (app.scr_hensu[269 + idx] == 2) {
						app.btl_chr_ptn_chg[idx] = (short) this.attack_ptn_get(app, idx, 5 - numArray[req_tbl_no][(tbl_idx * 5) + 4]);
					}
					else {
						app.btl_chr_ptn_chg[idx] = (short) this.attack_ptn_get(app, idx, 4 - numArray[req_tbl_no][(tbl_idx * 5) + 4]);
					}
				}
			}
			if (numArray[req_tbl_no][(tbl_idx * 5) + 3] != -1) {
				mode = numArray[req_tbl_no][(tbl_idx * 5) + 3];
			}
			num2 = numArray[req_tbl_no][(tbl_idx * 5) + 1];
			// x is absolute only when moving relative to itself. Toward another character it
			// becomes a distance from idx's current x.
			if (mode != (idx + 1)) {
				num2 -= num;
			}
			num3 = numArray[req_tbl_no][(tbl_idx * 5) + 2];
			// When the member's scr_hensu[269 + idx] value is 1 or 3, steps keep their pattern
			// change but don't move.
			if ((app.scr_hensu[269 + idx] == 1) || (app.scr_hensu[269 + idx] == 3)) {
				num2 = num3 = 0;
				mode = idx + 1;
			}
			this.chr_move_req(app, idx, num2, num3, mode, numArray[req_tbl_no][(tbl_idx * 5) + 4], 0, wait);
			tbl_idx++;
		}
		else {
			return -1;
		}
		return tbl_idx;
	}
}
