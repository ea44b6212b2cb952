public partial class gameSystem
{
	/// <summary>
	/// Applies a clamped change to one of a character's four battle stat modifiers and then
	/// requests the matching damage-number display. Modes 0 to 3 raise agl, str, def or mnd up to
	/// the ceiling max. Modes 4 to 7 lower the same stats down to the floor max. attack_hit_flg is
	/// cleared first and set only when the modifier actually changes, so callers can read it
	/// afterwards to learn whether the change landed.
	/// </summary>
	private void para_chg_dat_set(GameLib app, int idx, int chg_num, int wait, int mode, int s_tim, int e_tim, int d_flg, int max, int miss_flg)
	{
		app.attack_hit_flg = false;
		// A btl_chr_def entry of -1 skips the change; the method can only show the miss display,
		// and only when miss_flg is nonzero.
		if (app.btl_chr_def[idx] != -1)
		{
			switch (mode)
			{
			case 0:
				// The ceiling clamp trims chg_num so that the sum stops at max. Example: modifier
				// 2, chg_num 3, max 4 gives sum 5, so chg_num becomes 3 - 1 = 2 and the modifier
				// ends at 4. At the ceiling, chg_num drops to 0 and nothing changes.
				if (app.btl_chr_add_agl[idx] + chg_num > max)
				{
					chg_num -= app.btl_chr_add_agl[idx] + chg_num - max;
				}
				if (chg_num > 0)
				{
					app.btl_chr_add_agl[idx] += (short)chg_num;
					if (app.btl_chr_add_agl[idx] == 8)
					{
						app.btl_chr_add_agl[idx] = 0;
					}
					app.attack_hit_flg = true;
					// The sign of the new modifier picks the flag pair. Positive sets the first
					// flag to 0 and the second to 1, negative does the reverse, and zero sets both
					// to 1. Every stat branch below repeats this pattern with its own pair of flag
					// values and counter id.
					if (app.btl_chr_add_agl[idx] > 0)
					{
						btl_stat_flg_set(app, idx, 1, 0);
						btl_stat_flg_set(app, idx, KEY_DIR_3, 1);
					}
					else if (app.btl_chr_add_agl[idx] < 0)
					{
						btl_stat_flg_set(app, idx, 1, 1);
						btl_stat_flg_set(app, idx, KEY_DIR_3, 0);
					}
					else
					{
						btl_stat_flg_set(app, idx, 1, 1);
						btl_stat_flg_set(app, idx, KEY_DIR_3, 1);
					}
					// The counter id passed to stat_counter_set differs per stat: 10 for agl, 8
					// for str, 9 for def and 11 for mnd. The same ids are reused by the lowering
					// modes.
					stat_counter_set(app, idx, 10, s_tim, e_tim);
				}
				break;
			case 1:
				if (app.btl_chr_add_str[idx] + chg_num > max)
				{
					chg_num -= app.btl_chr_add_str[idx] + chg_num - max;
				}
				if (chg_num > 0)
				{
					app.btl_chr_add_str[idx] += (short)chg_num;
					if (app.btl_chr_add_str[idx] == 8)
					{
						app.btl_chr_add_str[idx] = 0;
					}
					app.attack_hit_flg = true;
					if (app.btl_chr_add_str[idx] > 0)
					{
						btl_stat_flg_set(app, idx, 2, 0);
						btl_stat_flg_set(app, idx, KEY_DIR_19, 1);
					}
					else if (app.btl_chr_add_str[idx] < 0)
					{
						btl_stat_flg_set(app, idx, 2, 1);
						btl_stat_flg_set(app, idx, KEY_DIR_19, 0);
					}
					else
					{
						btl_stat_flg_set(app, idx, 2, 1);
						btl_stat_flg_set(app, idx, KEY_DIR_19, 1);
					}
					stat_counter_set(app, idx, 8, s_tim, e_tim);
				}
				break;
			case 2:
				if (app.btl_chr_add_def[idx] + chg_num > max)
				{
					chg_num -= app.btl_chr_add_def[idx] + chg_num - max;
				}
				if (chg_num > 0)
				{
					app.btl_chr_add_def[idx] += (short)chg_num;
					if (app.btl_chr_add_def[idx] == 8)
					{
						app.btl_chr_add_def[idx] = 0;
					}
					app.attack_hit_flg = true;
					if (app.btl_chr_add_def[idx] > 0)
					{
						btl_stat_flg_set(app, idx, 4, 0);
						btl_stat_flg_set(app, idx, USER_KEY_BUTTON_MAX, 1);
					}
					else if (app.btl_chr_add_def[idx] < 0)
					{
						btl_stat_flg_set(app, idx, 4, 1);
						btl_stat_flg_set(app, idx, USER_KEY_BUTTON_MAX, 0);
					}
					else
					{
						btl_stat_flg_set(app, idx, 4, 1);
						btl_stat_flg_set(app, idx, USER_KEY_BUTTON_MAX, 1);
					}
					stat_counter_set(app, idx, 9, s_tim, e_tim);
				}
				break;
			case 3:
				if (app.btl_chr_add_mnd[idx] + chg_num > max)
				{
					chg_num -= app.btl_chr_add_mnd[idx] + chg_num - max;
				}
				if (chg_num > 0)
				{
					app.btl_chr_add_mnd[idx] += (short)chg_num;
					if (app.btl_chr_add_mnd[idx] == 8)
					{
						app.btl_chr_add_mnd[idx] = 0;
					}
					app.attack_hit_flg = true;
					if (app.btl_chr_add_mnd[idx] > 0)
					{
						btl_stat_flg_set(app, idx, 8, 0);
						btl_stat_flg_set(app, idx, 128, 1);
					}
					else if (app.btl_chr_add_mnd[idx] < 0)
					{
						btl_stat_flg_set(app, idx, 8, 1);
						btl_stat_flg_set(app, idx, 128, 0);
					}
					else
					{
						btl_stat_flg_set(app, idx, 8, 1);
						btl_stat_flg_set(app, idx, 128, 1);
					}
					stat_counter_set(app, idx, 11, s_tim, e_tim);
				}
				// mdef is overwritten with mnd even when no change was applied, so both stay equal
				// after any mode 3 or mode 7 call.
				app.btl_chr_add_mdef[idx] = app.btl_chr_add_mnd[idx];
				break;
			case 4:
				// Here max works as a floor, so the test is reversed. Example: modifier -1,
				// chg_num -3, max -2 gives sum -4, which is below -2. chg_num becomes -3 - (-2) =
				// -1 and the modifier ends at -2. At the floor, chg_num becomes 0 and the chg_num
				// < 0 test below skips the change.
				if (app.btl_chr_add_agl[idx] + chg_num < max)
				{
					chg_num -= app.btl_chr_add_agl[idx] + chg_num - max;
				}
				if (chg_num < 0)
				{
					app.btl_chr_add_agl[idx] += (short)chg_num;
					if (app.btl_chr_add_agl[idx] == 8)
					{
						app.btl_chr_add_agl[idx] = 0;
					}
					app.attack_hit_flg = true;
					if (app.btl_chr_add_agl[idx] > 0)
					{
						btl_stat_flg_set(app, idx, 1, 0);
						btl_stat_flg_set(app, idx, KEY_DIR_3, 1);
					}
					else if (app.btl_chr_add_agl[idx] < 0)
					{
						btl_stat_flg_set(app, idx, 1, 1);
						btl_stat_flg_set(app, idx, KEY_DIR_3, 0);
					}
					else
					{
						btl_stat_flg_set(app, idx, 1, 1);
						btl_stat_flg_set(app, idx, KEY_DIR_3, 1);
					}
					stat_counter_set(app, idx, 10, s_tim, e_tim);
				}
				break;
			case 5:
				if (app.btl_chr_add_str[idx] + chg_num < max)
				{
					chg_num -= app.btl_chr_add_str[idx] + chg_num - max;
				}
				if (chg_num < 0)
				{
					app.btl_chr_add_str[idx] += (short)chg_num;
					if (app.btl_chr_add_str[idx] == 8)
					{
						app.btl_chr_add_str[idx] = 0;
					}
					app.attack_hit_flg = true;
					if (app.btl_chr_add_str[idx] > 0)
					{
						btl_stat_flg_set(app, idx, 2, 0);
						btl_stat_flg_set(app, idx, KEY_DIR_19, 1);
					}
					else if (app.btl_chr_add_str[idx] < 0)
					{
						btl_stat_flg_set(app, idx, 2, 1);
						btl_stat_flg_set(app, idx, KEY_DIR_19, 0);
					}
					else
					{
						btl_stat_flg_set(app, idx, 2, 1);
						btl_stat_flg_set(app, idx, KEY_DIR_19, 1);
					}
					stat_counter_set(app, idx, 8, s_tim, e_tim);
				}
				break;
			case 6:
				if (app.btl_chr_add_def[idx] + chg_num < max)
				{
					chg_num -= app.btl_chr_add_def[idx] + chg_num - max;
				}
				if (chg_num < 0)
				{
					app.btl_chr_add_def[idx] += (short)chg_num;
					if (app.btl_chr_add_def[idx] == 8)
					{
						app.btl_chr_add_def[idx] = 0;
					}
					app.attack_hit_flg = true;
					if (app.btl_chr_add_def[idx] > 0)
					{
						btl_stat_flg_set(app, idx, 4, 0);
						btl_stat_flg_set(app, idx, USER_KEY_BUTTON_MAX, 1);
					}
					else if (app.btl_chr_add_def[idx] < 0)
					{
						btl_stat_flg_set(app, idx, 4, 1);
						btl_stat_flg_set(app, idx, USER_KEY_BUTTON_MAX, 0);
					}
					else
					{
						btl_stat_flg_set(app, idx, 4, 1);
						btl_stat_flg_set(app, idx, USER_KEY_BUTTON_MAX, 1);
					}
					stat_counter_set(app, idx, 9, s_tim, e_tim);
				}
				break;
			case 7:
				if (app.btl_chr_add_mnd[idx] + chg_num < max)
				{
					chg_num -= app.btl_chr_add_mnd[idx] + chg_num - max;
				}
				if (chg_num < 0)
				{
					app.btl_chr_add_mnd[idx] += (short)chg_num;
					if (app.btl_chr_add_mnd[idx] == 8)
					{
						app.btl_chr_add_mnd[idx] = 0;
					}
					app.attack_hit_flg = true;
					if (app.btl_chr_add_mnd[idx] > 0)
					{
						btl_stat_flg_set(app, idx, 8, 0);
						btl_stat_flg_set(app, idx, 128, 1);
					}
					else if (app.btl_chr_add_mnd[idx] < 0)
					{
						btl_stat_flg_set(app, idx, 8, 1);
						btl_stat_flg_set(app, idx, 128, 0);
					}
					else
					{
						btl_stat_flg_set(app, idx, 8, 1);
						btl_stat_flg_set(app, idx, 128, 1);
					}
					stat_counter_set(app, idx, 11, s_tim, e_tim);
				}
				app.btl_chr_add_mdef[idx] = app.btl_chr_add_mnd[idx];
				break;
			}
			// A call that changes nothing shows kind 4 only when miss_flg asks for it. A
			// successful change shows kind 3 with the caller's d_flg.
			if (!app.attack_hit_flg)
			{
				if (miss_flg != 0)
				{
					dam_draw_req(app, idx, 0, 0, 4, wait);
				}
			}
			else
			{
				dam_draw_req(app, idx, 0, d_flg, 3, wait);
				// Indices at or above btl_ply_max are enemy slots, as IsBattleMonster also
				// assumes, so the status icon timer array is indexed from zero by subtracting
				// btl_ply_max.
				if (idx >= btl_ply_max)
				{
					app.stat_icon_draw_time[idx - btl_ply_max] = KEY_DIR_ANA_ALL;
				}
			}
		}
		else if (miss_flg != 0)
		{
			dam_draw_req(app, idx, 0, 0, 4, wait);
		}
	}

	/// <summary>
	/// Returns 1 if idx appears among the first tag_set_idx_max entries of btl_tag_set_tbl,
	/// otherwise 0. The scan stops at the first match.
	/// </summary>
	private int target_set_chk(GameLib app, int idx)
	{
		int i;
		int wRet = 0;
		for (i = 0; i < app.tag_set_idx_max; i++)
		{
			if (app.btl_tag_set_tbl[i] == idx)
			{
				wRet = 1;
				break;
			}
		}
		return wRet;
	}
	/// <summary>
	/// Rebuilds use_zoku_tbl from empty. It holds a single entry of 1 when the weapon slot of
	/// character number chr is not -1, and no entries otherwise. Here chr indexes the per-character
	/// block directly, not through the party slot table.
	/// </summary>
	private void use_zoku_set(GameLib app, int chr, int mode)
	{
		app.use_zoku_max = 0;
		if (app.scr_hensu[330 + chr] != -1)
		{
			app.use_zoku_tbl[app.use_zoku_max++] = 1;
		}
	}
	/// <summary>
	/// Linear search of have_item_list for item_idx, giving the first matching position. It returns
	/// -1 when the item is absent or the list is empty.
	/// </summary>
	private int have_item_list_idx_get(GameLib app, int item_idx, int mode)
	{
		int i;
		int idx = -1;
		for (i = 0; i < app.have_item_list_max; i++)
		{
			if (app.have_item_list[i] == item_idx)
			{
				idx = i;
				break;
			}
		}
		return idx;
	}
	/// <summary>
	/// Party slot idx is mapped to a character number through scr_hensu[269 + idx], and that number
	/// picks the weapon entry at offset 330. Enemy indices, at btl_ply_max or above, always give 0.
	/// </summary>
	private int CheckChrWeapon(GameLib app, int idx, int wep_no)
	{
		int wRet = 0;
		// The idx < btl_ply_max test comes first, so the short-circuit keeps enemy indices from
		// reaching the party slot lookup.
		if (idx < btl_ply_max && app.scr_hensu[330 + app.scr_hensu[269 + idx]] == wep_no)
		{
			wRet++;
		}
		return wRet;
	}
	/// <summary>
	/// Counts how many of the first player_num_get slots wear armor item_no. Each character adds at
	/// most 1.
	/// </summary>
	private int all_amr_soubi_chk(GameLib app, int item_no)
	{
		int i;
		int wRet = 0;
		for (i = 0; i < player_num_get(app); i++)
		{
			if (CheckChrArmor(app, i, item_no) != 0)
			{
				wRet++;
			}
		}
		return wRet;
	}
	/// <summary>
	/// Armor is read from offset 330 + 4 in the per-character block. Outside gamPha KEY_DIR_21 any
	/// idx is checked; in that phase only indices below btl_ply_max are checked.
	/// </summary>
	private int CheckChrArmor(GameLib app, int idx, int amr_no)
	{
		int wRet = 0;
		if (app.gamPha != KEY_DIR_21 || idx < btl_ply_max)
		{
			if (app.scr_hensu[334 + app.scr_hensu[269 + idx]] == amr_no)
			{
				wRet++;
			}
		}
		return wRet;
	}
	/// <summary>
	/// Unlike the armor and weapon counters, this sums raw match counts. One character holding
	/// item_no in both accessory slots contributes 2.
	/// </summary>
	private int all_ace_soubi_chk(GameLib app, int item_no)
	{
		int i;
		int wRet = 0;
		for (i = 0; i < player_num_get(app); i++)
		{
			wRet += ace_soubi_chk(app, i, item_no);
		}
		return wRet;
	}
	/// <summary>
	/// Counts party members, among the first player_num_get slots, whose equipped weapon equals
	/// wep_no.
	/// </summary>
	private int all_wep_soubi_chk(GameLib app, int wep_no)
	{
		int i;
		int wRet = 0;
		for (i = 0; i < player_num_get(app); i++)
		{
			if (CheckChrWeapon(app, i, wep_no) != 0)
			{
				wRet++;
			}
		}
		return wRet;
	}
	/// <summary>
	/// Checks both accessory entries, at offsets 338 and 533, so the result is 0, 1 or 2. Outside
	/// battle any idx is checked; in battle only indices below btl_ply_max are.
	/// </summary>
	private int ace_soubi_chk(GameLib app, int idx, int item_no)
	{
		int wRet = 0;
		if (!app.battle_flg || idx < btl_ply_max)
		{
			if (app.scr_hensu[338 + app.scr_hensu[269 + idx]] == item_no)
			{
				wRet++;
			}
			if (app.scr_hensu[533 + app.scr_hensu[269 + idx]] == item_no)
			{
				wRet++;
			}
		}
		return wRet;
	}
	/// <summary>
	/// Returns 1 only for an enemy index whose btl_emy_no entry equals chr_no. Player indices
	/// always give 0.
	/// </summary>
	private int IsBattleMonster(GameLib app, int idx, int chr_no)
	{
		int wRet = 0;
		if (idx >= btl_ply_max && app.btl_emy_no[idx - btl_ply_max] == chr_no)
		{
			wRet = 1;
		}
		return wRet;
	}
	/// <summary>
	/// The row is the character number in party slot ply_idx, and the column is pt_time. The rows
	/// have 5, 5, 7 and 4 entries, so pt_time must stay within the row of that character. The
	/// character number must be 0 to 3.
	/// </summary>
	private int attack_ptn_get(GameLib app, int ply_idx, int pt_time)
	{
		short[][] array = new short[][]
		{
			new short[]
			{
				454,
				454,
				455,
				456,
				456
			},
			new short[]
			{
				467,
				467,
				468,
				469,
				469
			},
			new short[]
			{
				482,
				479,
				480,
				480,
				480,
				481,
				482
			},
			new short[]
			{
				493,
				494,
				495,
				494
			}
		};
		return (int)array[(int)app.scr_hensu[269 + ply_idx]][pt_time];
	}
	/// <summary>
	/// Only player indices are shifted. When btl_chr_pos is 1, x moves by KEY_DIR_ANA_ALL3; every
	/// other case returns x unchanged.
	/// </summary>
	private int pos_x_get(GameLib app, int idx, int x)
	{
		if (idx < btl_ply_max)
		{
			if (btl_chr_pos[idx] == 1)
			{
				x += KEY_DIR_ANA_ALL3;
			}
			else if (btl_chr_pos[idx] == 1)
			{
				x += KEY_DIR_ANA_ALL3;
			}
		}
		return x;
	}
	/// <summary>
	/// Advances and draws the KEY_DIR_17 top message slots once per call. In each row, column 0 is
	/// the x position, with 9999 marking a free slot. Column 1 is y, column 2 the top_msg text
	/// index and column 3 the colour table index. Column 4 holds style bits, column 5 a start
	/// delay, column 6 the remaining frames and column 7 the starting frame count.
	/// </summary>
	private void top_msg_draw(GameLib app)
	{
		int i;
		for (i = 0; i < KEY_DIR_17; i++)
		{
			if (app.top_msg_tbl[i][0] != 9999)
			{
				// While the delay in column 5 is positive, it only counts down and nothing is
				// drawn.
				if (app.top_msg_tbl[i][5] > 0)
				{
					app.top_msg_tbl[i][5] -= 1;
				}
				else
				{
					if (app.top_msg_tbl[i][6] > 0)
					{
						int a = 4;
						this.setHutiColor(app, 0);
						// Bit 2 of the style clears the default value 4 of a, and bit 1 adds 1,
						// before a is passed to drawString_sub.
						if ((app.top_msg_tbl[i][4] & 2) != 0)
						{
							a = 0;
						}
						if ((app.top_msg_tbl[i][4] & 1) == 1)
						{
							a |= 1;
							this.setHutiColor(app, 0);
						}
						int b;
						int c;
						int d;
						int i2 = 5727085;
						// This branch and the next fade the text and the band colour in and out.
						// On the first and last frames each 8-bit channel is scaled to KEY_DIR_20
						// percent; on the second and second-to-last frames, to 66 percent.
						// Example: a channel of 200 becomes 200 * 66 / 100 = 132. The middle
						// frames use the unscaled table colour.
						if (app.top_msg_tbl[i][7] - app.top_msg_tbl[i][6] == 0 || app.top_msg_tbl[i][6] == 1)
						{
							b = (top_msg_col_tbl[(int)app.top_msg_tbl[i][3]] >> KEY_DIR_3 & 255) * KEY_DIR_20 / 100;
							c = (top_msg_col_tbl[(int)app.top_msg_tbl[i][3]] >> 8 & 255) * KEY_DIR_20 / 100;
							d = (top_msg_col_tbl[(int)app.top_msg_tbl[i][3]] & 255) * KEY_DIR_20 / 100;
							__setColor(app, b << KEY_DIR_3 | c << 8 | d);
							b = (i2 >> KEY_DIR_3 & 255) * KEY_DIR_20 / 100;
							c = (i2 >> 8 & 255) * KEY_DIR_20 / 100;
							d = (i2 & 255) * KEY_DIR_20 / 100;
							i2 = (b << KEY_DIR_3 | c << 8 | d);
						}
						else if (app.top_msg_tbl[i][7] - app.top_msg_tbl[i][6] == 1 || app.top_msg_tbl[i][6] == 2)
						{
							b = (top_msg_col_tbl[(int)app.top_msg_tbl[i][3]] >> KEY_DIR_3 & 255) * 66 / 100;
							c = (top_msg_col_tbl[(int)app.top_msg_tbl[i][3]] >> 8 & 255) * 66 / 100;
							d = (top_msg_col_tbl[(int)app.top_msg_tbl[i][3]] & 255) * 66 / 100;
							__setColor(app, b << KEY_DIR_3 | c << 8 | d);
							b = (i2 >> KEY_DIR_3 & 255) * 66 / 100;
							c = (i2 >> 8 & 255) * 66 / 100;
							d = (i2 & 255) * 66 / 100;
							i2 = (b << KEY_DIR_3 | c << 8 | d);
						}
						else
						{
							__setColor(app, top_msg_col_tbl[(int)app.top_msg_tbl[i][3]]);
						}
						// The background band is drawn only when scr_flg[179] is 1. It starts 8
						// above the text y and spans the full display width.
						if (app.scr_flg[179] == 1)
						{
							fillRectRGB(0, (int)app.top_msg_tbl[i][1] - 8, game_disp_width, KEY_DIR_27, 0 | (i2 & 255) << KEY_DIR_11, 0, 1);
						}
						drawString_sub(app, get_pname_chg(app, app.top_msg[(int)app.top_msg_tbl[i][2]]), (int)app.top_msg_tbl[i][0], (int)app.top_msg_tbl[i][1], a);
						app.top_msg_tbl[i][6] -= 1;
					}
					// This check runs after the decrement, so a message is retired on the same
					// call that draws its last frame.
					if (app.top_msg_tbl[i][6] == 0)
					{
						// The finished text is copied into now_scr_msg and logged through
						// msg_rireki_set before its top_msg entry is cleared. After that the slot
						// is freed with 9999 and top_msg_tbl_cnt drops by one. Reversing this
						// order would log an empty string.
						app.keep_scr_name = string.Empty;
						app.now_scr_msg[0] = string.Empty;
						app.now_scr_msg[1] = get_pname_chg(app, app.top_msg[(int)app.top_msg_tbl[i][2]]);
						msg_rireki_set(app);
						app.top_msg_tbl[i][0] = 9999;
						app.top_msg[(int)app.top_msg_tbl[i][2]] = string.Empty;
						app.top_msg_tbl_cnt -= 1;
					}
				}
			}
		}
	}
	/// <summary>
	/// Finds the party slot, 0 to 3, holding character number chr. A character that is absent also
	/// returns 0, the same as slot 0; use btl_narabi_idx_get2 when absence must be told apart.
	/// </summary>
	private int btl_narabi_idx_get(GameLib app, int chr)
	{
		int i;
		int idx = 0;
		for (i = 0; i < 4; i++)
		{
			if (app.scr_hensu[269 + i] == chr)
			{
				idx = i;
				break;
			}
		}
		return idx;
	}
	/// <summary>
	/// Same search as btl_narabi_idx_get, except that it returns -1 when chr is in no party slot.
	/// </summary>
	private int btl_narabi_idx_get2(GameLib app, int chr)
	{
		int i;
		int idx = -1;
		for (i = 0; i < 4; i++)
		{
			if (app.scr_hensu[269 + i] == chr)
			{
				idx = i;
				break;
			}
		}
		return idx;
	}
	/// <summary>
	/// Stores the action and its data in the per-character blocks at offsets 480 and 484. The block
	/// is selected by the character number in party slot idx, not by the slot itself.
	/// </summary>
	private void semi_auto_dat_set(GameLib app, int idx, int koudou, int dat)
	{
		app.scr_hensu[480 + app.scr_hensu[269 + idx]] = (short)koudou;
		app.scr_hensu[484 + app.scr_hensu[269 + idx]] = (short)dat;
	}
	/// <summary>
	/// Computes the first list index to show so that itemIdx stays visible, rounded up to an even
	/// index. Example: itemIdx 8 gives 8 - 6 + 1 = 3, which is odd, so the result is 4. Any itemIdx
	/// below 6 gives 0.
	/// </summary>
	private int item_idx_start_get(GameLib app, int mode)
	{
		int wRet = 0;
		int a = 6;
		if (mode == 2)
		{
			a = 6;
		}
		if (app.itemIdx >= a)
		{
			wRet = app.itemIdx - a + 1;
			if (wRet % 2 == 1)
			{
				wRet++;
			}
		}
		return wRet;
	}
	/// <summary>
	/// Returns a percentage of max_hp taken from column 7 of the skill's data row, truncated by
	/// integer division. Example: max_hp 500 with a value of 30 gives 150.
	/// </summary>
	private int heel_hp_damage_get(GameLib app, int max_hp, int skl_no)
	{
		int wRet = max_hp * skill_data_tbl[skl_no][7] / 100;
		return wRet;
	}
	/// <summary>
	/// Draws the skill viewing screen, and only while bit 8192 of mnuFlg is clear. The layout is
	/// 640 wide and centred by (game_disp_width - 640) / 2. It shows four party portraits spaced
	/// 161 apart, the chosen character's current weapon and proficiency gauge, and that character's
	/// skill list and description. When item_chg_flg is set, it also shows a swap prompt.
	/// </summary>
	private void chr_skill_draw(GameLib app, int m_mode)
	{
		if ((app.mnuFlg & 8192) == 0)
		{
			gradation(app, 4, 404, game_disp_width - 8, 72, 4950347, 1915420);
			window_draw(app, 0, 400, game_disp_width, 80, 8);
			window_line_draw(app, 0, 165, game_disp_width);
			int num = get_ptn_width(app, 276);
			draw_ptn(app, 276, (game_disp_width - num) / 2, 165);
			int num2 = 0;
			int num3;
			while (num2 < 4)
			{
				num3 = (int)app.scr_hensu[269 + num2];
				// Empty party slots, marked -1, get no portrait and no key area. The slot index
				// still advances, so the positions stay fixed.
				if (num3 != -1)
				{
					if (num2 == app.show_chr)
					{
						if (app.selTyp == 0)
						{
							cur_disp(app, (game_disp_width - 640) / 2 + 7 + 4 + num2 * 161, 71, 135, 67, 0);
						}
						else
						{
							cur_disp(app, (game_disp_width - 640) / 2 + 7 + 4 + num2 * 161, 71, 135, 67, 1);
						}
					}
					else
					{
						gradation(app, (game_disp_width - 640) / 2 + 7 + 4 + num2 * 161, 71, 135, 67, 4950347, 1915420);
					}
					window_draw(app, (game_disp_width - 640) / 2 + 7 + num2 * 161, 67, 143, 75, 8);
					// Only the selected portrait in character select mode, selTyp 0, is drawn
					// through SprReqSub with the icade_col_par_get colour. The others use plain
					// draw_ptn with pattern 538 + character * 7.
					if (num2 == app.show_chr && app.selTyp == 0)
					{
						int num4 = 538 + num3 * 7;
						SprReqSub((int)this.all_img[(int)app.all_idx[num4]], (game_disp_width - 640) / 2 + 7 + 4 + num2 * 161, 71, (int)app.all_ptn[num4 * 4], (int)app.all_ptn[num4 * 4 + 1], (int)app.all_ptn[num4 * 4 + 2], (int)app.all_ptn[num4 * 4 + 3], 0, 0, 100, 100, 0, -1, 0, 100, icade_col_par_get());
					}
					else
					{
						draw_ptn(app, 538 + num3 * 7, (game_disp_width - 640) / 2 + 7 + 4 + num2 * 161, 71);
					}
					sys_key_req(KEY_DIR_10 + num2, (game_disp_width - 640) / 2 + 7 + num2 * 161, 67, 143, 75, 1, 2);
				}
				num2++;
			}
			num3 = (int)app.scr_hensu[269 + (int)app.show_chr];
			__setColor(app, 16777215);
			// The weapon line and gauge appear only when the character's weapon entry at offset
			// 330 is 0 or more, which also keeps the name table index valid.
			if (app.scr_hensu[330 + num3] >= 0)
			{
				string s;
				if (gameSystem.japan)
				{
					s = string.Format("現在装備:{0}", gameSystem.item_nam_tbl[(int)app.scr_hensu[330 + num3]]);
				}
				else
				{
					s = string.Format("Current equipment: {0}", gameSystem.e_item_nam_tbl[(int)app.scr_hensu[330 + num3]]);
				}
				this._drawString(s, (game_disp_width - 640) / 2 + 67, 142);
				jyukuren_gauge_draw(app, this.get_wep_jyukuren(app, (int)app.scr_hensu[330 + num3]), (game_disp_width - 640) / 2 + 454 - 2, 148, 70, 0);
			}
			// num2 is reused here: it becomes the skill id under itemIdx, or stays -1 when the
			// list is empty. This hides the whole list section for characters with no skills.
			num2 = -1;
			if (app.have_item_list_max > 0)
			{
				num2 = (int)app.have_item_list[(int)app.itemIdx];
			}
			if (num2 >= 0)
			{
				int num5 = 6;
				if (app.selOdr != 0 || app.show_hissatu_flg != 0 || m_mode == 0)
				{
					// Swap mode highlights both itemIdx and item_chg_sel. Character select mode
					// draws without a cursor and passes KEY_DIR_14. Skill browsing highlights
					// itemIdx alone. Only the branches with a cursor register the drag area.
					if (app.item_chg_flg != 0)
					{
						drag_area_set(0, (game_disp_width - 640) / 2 + KEY_DIR_ANA_ALL2, 121, 544, 328, this.key_area_tbl7, 0, KEY_DIR_ANA_ALL);
						if (gameSystem.japan)
						{
							item_list_draw(app, (game_disp_width - 640) / 2 + KEY_DIR_ANA_ALL2, 171, 266, 74, 272, 76, app.have_item_list, gameSystem.skill_name_tbl, ref app.itemIdxSta, num5, (int)app.have_item_list_max, 2, (int)app.itemIdx, (int)app.item_chg_sel, 1, -1);
						}
						else
						{
							item_list_draw(app, (game_disp_width - 640) / 2 + KEY_DIR_ANA_ALL2, 171, 266, 74, 272, 76, app.have_item_list, gameSystem.e_skill_name_tbl, ref app.itemIdxSta, num5, (int)app.have_item_list_max, 2, (int)app.itemIdx, (int)app.item_chg_sel, 1, -1);
						}
					}
					else if (app.selTyp == 0)
					{
						if (gameSystem.japan)
						{
							item_list_draw(app, (game_disp_width - 640) / 2 + KEY_DIR_ANA_ALL2, 171, 266, 74, 272, 76, app.have_item_list, gameSystem.skill_name_tbl, ref app.itemIdxSta, num5, (int)app.have_item_list_max, 2, -1, -1, 1, KEY_DIR_14);
						}
						else
						{
							item_list_draw(app, (game_disp_width - 640) / 2 + KEY_DIR_ANA_ALL2, 171, 266, 74, 272, 76, app.have_item_list, gameSystem.e_skill_name_tbl, ref app.itemIdxSta, num5, (int)app.have_item_list_max, 2, -1, -1, 1, KEY_DIR_14);
						}
					}
					else
					{
						drag_area_set(0, (game_disp_width - 640) / 2 + KEY_DIR_ANA_ALL2, 121, 544, 328, this.key_area_tbl7, 0, KEY_DIR_ANA_ALL);
						if (gameSystem.japan)
						{
							item_list_draw(app, (game_disp_width - 640) / 2 + KEY_DIR_ANA_ALL2, 171, 266, 74, 272, 76, app.have_item_list, gameSystem.skill_name_tbl, ref app.itemIdxSta, num5, (int)app.have_item_list_max, 2, (int)app.itemIdx, -1, 1, -1);
						}
						else
						{
							item_list_draw(app, (game_disp_width - 640) / 2 + KEY_DIR_ANA_ALL2, 171, 266, 74, 272, 76, app.have_item_list, gameSystem.e_skill_name_tbl, ref app.itemIdxSta, num5, (int)app.have_item_list_max, 2, (int)app.itemIdx, -1, 1, -1);
						}
					}
				}
				else if (gameSystem.japan)
				{
					item_list_draw(app, (game_disp_width - 640) / 2 + KEY_DIR_ANA_ALL2, 171, 266, 74, 272, 76, app.have_item_list, gameSystem.skill_name_tbl, ref app.itemIdxSta, num5, (int)app.have_item_list_max, 2, -1, -1, 1, -1);
				}
				else
				{
					item_list_draw(app, (game_disp_width - 640) / 2 + KEY_DIR_ANA_ALL2, 171, 266, 74, 272, 76, app.have_item_list, gameSystem.e_skill_name_tbl, ref app.itemIdxSta, num5, (int)app.have_item_list_max, 2, -1, -1, 1, -1);
				}
				if ((app.mnuFlg & SYS_KEY_BUTTON_ON) == 0)
				{
					__setColor(app, 16777215);
					if (app.selTyp == 0)
					{
						if (gameSystem.japan)
						{
							this.drawStringCenter("どのキャラの技を閲覧するか選択して下さい", game_disp_width / 2, 428);
						}
						else
						{
							this.drawStringCenter("Select a character whose skills to view.", game_disp_width / 2, 428);
						}
					}
					else if (gameSystem.japan)
					{
						// Each skill has two description lines, stored at indices 2 * skill and 2
						// * skill + 1 of the description table.
						this._drawString(gameSystem.skill_setumei_tbl[(int)(app.have_item_list[(int)app.itemIdx] << 1)], (game_disp_width - 640) / 2 + KEY_DIR_4 + 75, 412);
						this._drawString(gameSystem.skill_setumei_tbl[(int)((app.have_item_list[(int)app.itemIdx] << 1) + 1)], (game_disp_width - 640) / 2 + KEY_DIR_4 + 75, 444);
					}
					else
					{
						this._drawString(gameSystem.e_skill_setumei_tbl[(int)(app.have_item_list[(int)app.itemIdx] << 1)], (game_disp_width - 640) / 2 + KEY_DIR_4 + 75, 412);
						this._drawString(gameSystem.e_skill_setumei_tbl[(int)((app.have_item_list[(int)app.itemIdx] << 1) + 1)], (game_disp_width - 640) / 2 + KEY_DIR_4 + 75, 444);
					}
				}
				// num5 is the number of visible entries, 6. Halving it passes 3 to the scroll bar,
				// matching the list's layout of 2 entries per row.
				draw_item_bar_sub(app, (game_disp_width - 640) / 2 + 2 + 612 + 5, 185, app.itemIdxSta, num5 >> 1, (int)app.have_item_list_max, 2, 170);
			}
			if (app.item_chg_flg != 0 && app.item_chg_flg != 0)
			{
				string str;
				if (gameSystem.japan)
				{
					str = "先";
				}
				else
				{
					str = "to.";
				}
				// A swap flag of 1 asks for the source entry; any other nonzero value asks for the
				// destination.
				if (app.item_chg_flg == 1)
				{
					if (gameSystem.japan)
					{
						str = "元";
					}
					else
					{
						str = "from.";
					}
				}
				string s;
				if (gameSystem.japan)
				{
					s = string.Format("入れ替え{0}を選んで下さい", str);
				}
				else
				{
					s = string.Format("Select a space to move {0}", str);
				}
				window_draw(app, (game_disp_width - 640) / 2 + 159, 0, 322, KEY_DIR_SC_UP, 128);
				__setColor(app, 16777215);
				this.drawStringCenter(s, game_disp_width / 2, 10);
			}
		}
	}
	/// <summary>
	/// Counts the party slots, out of 4, whose character number is 0 or more. The all_*_soubi_chk
	/// loops use this count as their upper slot bound.
	/// </summary>
	private int player_num_get(GameLib app)
	{
		int i;
		int wRet = 0;
		for (i = 0; i < 4; i++)
		{
			if (app.scr_hensu[269 + i] >= 0)
			{
				wRet++;
			}
		}
		return wRet;
	}
}
