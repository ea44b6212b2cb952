/*
 * Keeps item counts in app.scr_flg and draws battle UI and battle results, all through the shared
 * GameLib state. item_chk adds, removes or checks an item count, using app.item_chk_cnt as the
 * amount and resetting it to 1 afterward. draw_item_bar_sub and cur_disp draw a scroll bar and a
 * cursor band, and EMY_BLINK_EFE places and draws an enemy sprite. stat_chg_draw and btl_efe_draw
 * queue damage or heal displays, sounds and status changes for the character in
 * btl_act_que_tbl[0], and set app.btl_pha to KEY_DIR_19 when a step is done.
 */
using UnityEngine;

public partial class gameSystem
{
	/// <summary>
	/// flg 1 adds item_chk_cnt, flg 0 subtracts it, and flg 2 only checks that the count is at
	/// least item_chk_cnt. The result is 1 when the stored count is positive and, in check mode,
	/// not below item_chk_cnt; otherwise it is 0. scr_flg[2] gets 2 at 99 or more, 1 when positive,
	/// else 0. item_chk_cnt is reset to 1 on every call, so any larger amount must be set before
	/// each call.
	/// </summary>
	int item_chk(GameLib app, int num, int flg)
	{
		// itemId keeps the full id for the name, list and range checks, while num becomes an
		// offset inside its flag block.
		int itemId = num;
		int retFlg = 1;
		int text2Flg = 0;
		int itemNo = 560;

		// A zero slot in add mode is taken from scr_hensu[538], and that value is cleared so it is
		// used only once. itemId takes that value too.
		if (flg == 1 && num == 0)
		{
			num = app.scr_hensu[538];
			itemId = num;
			app.scr_hensu[538] = 0;
		}
		// Ids from 265 up are counted in the block at scr_flg[500] and lower ids in the block at
		// 560; for example id 270 uses scr_flg[505] and id 12 uses scr_flg[572].
		if (num >= 265)
		{
			itemNo = 500;
			num -= 265;
		}
		if (flg == 1)
		{
			if (app.item_chk_cnt > 0)
			{
				// The held-item list gains the id when its count was zero or the list lacks it,
				// but only for ids below KEY_DIR_ANA_ALL3 or from 265 up.
				if (app.scr_flg[itemNo + num] == 0 || have_item_list_chk(app, itemId) == 0)
				{
					if (itemId < KEY_DIR_ANA_ALL3 || itemId >= 265)
					{
						have_item_list_add(app, itemId);
					}
				}
				// The & 255 reads the sbyte count as 0 to 255 before adding, and the sum is capped
				// at 99; for example 95 plus 10 stores 99.
				int count = (int)(app.scr_flg[itemNo + num] & 255) + (int)app.item_chk_cnt;
				if (count > 99)
				{
					count = 99;
				}
				app.scr_flg[itemNo + num] = (sbyte)count;
				// Weapon-range ids that get_wep_jyukuren reports as -1 have their scr_hensu entry
				// from 689 zeroed, and armor ids 144 to 195 zero up to four entries from 919, one
				// per k with stride KEY_DIR_ANA_ALL3.
				if ((itemId >= KEY_DIR_ANA_ALL3 && itemId < 144) && get_wep_jyukuren(app, itemId) == -1)
				{
					app.scr_hensu[689 + (itemId - KEY_DIR_ANA_ALL3)] = 0;
				}
				else if ((itemId >= 144 && itemId < 196))
				{
					for (int k = 0; k < 4; k++)
					{
						if (get_amr_jyukuren(app, k, itemId) == -1)
						{
							app.scr_hensu[919 + k * KEY_DIR_ANA_ALL3 + (itemId - 144)] = 0;
						}
					}
				}
				else if (itemId == 265)
				{
					takara_chizu_set(app);
				}
			}
		}
		else if (flg == 0 && app.item_chk_cnt > 0)
		{
			// When the count reaches zero or below, the flag is zeroed and, for list-tracked ids,
			// the held-item list is rebuilt by have_item_list_reset.
			int count = (int)(app.scr_flg[itemNo + num] & 255) - (int)app.item_chk_cnt;
			if (count <= 0)
			{
				app.scr_flg[itemNo + num] = 0;
                if (itemId < KEY_DIR_ANA_ALL3 || itemId >= 265) {
					have_item_list_reset(app);
				}
			}
			else
			{
				if (count > 99)
				{
					count = 99;
				}
				app.scr_flg[itemNo + num] = (sbyte)count;
			}
		}
		// Outside check mode the item name is placed in code_put_work_str[0], taken from the
		// Japanese or English table by the japan flag.
		if (flg != 2)
		{
			app.chrMakChk = true;
			if(japan) {
				app.code_put_work_str[0] = item_nam_tbl[itemId];
			} else {
				app.code_put_work_str[0] = e_item_nam_tbl[itemId];
			}
			int i;
			// i stops at the first item_base_tbl entry above itemId, or at 5 when none is, so i -
			// 1 is the item's category.
			for (i = 0; i < 5; i++)
			{
				if (itemId < item_base_tbl[i])
				{
					break;
				}
			}
			// The category goes in the high byte and the offset from that category's base in the
			// low byte; with bases 0 and 100, id 130 stores (1 << 8) | 30 = 286.
			app.scr_hensu[258] = (short)((i - 1 << 8) | (itemId - item_base_tbl[i - 1]));
		}
		if (app.scr_flg[itemNo + num] >= 99)
		{
			text2Flg = 2;
		}
		else if (app.scr_flg[itemNo + num] > 0)
		{
			text2Flg = 1;
		}
		else
		{
			retFlg = 0;
		}
		int result = (int)app.scr_flg[itemNo + num];
		// Check mode fails when the stored count is below the requested amount, even if it is
		// positive.
		if (flg == 2 && result < (int)app.item_chk_cnt)
		{
			retFlg = 0;
		}
		app.scr_flg[2] = (sbyte)text2Flg;
		app.item_chk_cnt = 1;
		return retFlg;
	}

	/// <summary>
	/// Draws a vertical scroll bar whose knob size and position scale dsp_max and idx against
	/// line_max in 16.16 fixed point. With retu columns, the visible count becomes rows times
	/// columns and line_max is rounded up to a whole row; for example line_max 7 with retu 2
	/// becomes 8.
	/// </summary>
	void draw_item_bar_sub(GameLib app, int x, int y, int idx, int dsp_max, int line_max, int retu, int all_ht)
	{
		all_ht -= KEY_DIR_19;
		int knobPos;
		int knobHt;
		int trackHt = all_ht - KEY_DIR_MOVE;
		y += KEY_DIR_13;
		if (retu > 1)
		{
			dsp_max *= retu;
			line_max = (line_max + (retu - 1)) / retu * retu;
		}
		// When every line fits on screen, the knob fills the whole track.
		if (line_max <= dsp_max)
		{
			knobPos = 0;
			knobHt = trackHt;
		}
		else
		{
			// With trackHt 100, line_max 20 and dsp_max 5, the knob is 25 tall; at idx 3 its top
			// is 3 * 327680 / 65536 = 15.
			knobHt = (int)((long)trackHt * 65536L / line_max * dsp_max / 65536L);
			knobPos = (int)(idx * (trackHt * 65536L / line_max) / 65536L);
			// At the last scroll position the sum reduces to knobHt = trackHt - knobPos, so
			// rounding never leaves a gap under the knob.
			if (line_max - dsp_max == idx)
			{
				knobHt += y + KEY_DIR_MOVE + trackHt - (y + KEY_DIR_MOVE + knobPos + knobHt);
			}
			// The fill below uses knobHt - 1, so a height of 1 is raised to 2 to keep the knob
			// visible.
			if (knobHt == 1)
			{
				knobHt = 2;
			}
		}
		// End-cap patterns 210 and 211 sit just above and below the frame, which is drawn in three
		// colors from outside in.
		draw_ptn(app, 210, x, y - KEY_DIR_13);
		draw_ptn(app, 211, x, y + all_ht - 1);
		__setColor(app, 0);
		_drawRect(x, y, KEY_DIR_8, all_ht);
		_drawRect(x + 1, y + 1, KEY_DIR_6, all_ht - 2);
		_fillRect(x + 4, y + 4, 14, all_ht - 7);
		__setColor(app, 16766358);
		_drawRect(x + 2, y + 2, KEY_DIR_4, all_ht - 4);
		_drawRect(x + 3, y + 3, KEY_DIR_2, all_ht - 6);
		__setColor(app, 16738558);
		_fillRect(x + 6, y + 6 + knobPos, 10, knobHt - 1);
		__setColor(app, 12395452);
		// Two one-pixel rows under the knob fill form its bottom edge.
		_drawLine(x + 6, y + 6 + knobPos + knobHt - 1, x + KEY_DIR_2, y + 6 + knobPos + knobHt - 1);
		_drawLine(x + 6, y + 7 + knobPos + knobHt - 1, x + KEY_DIR_2, y + 7 + knobPos + knobHt - 1);
	}

	/// <summary>
	/// Mode 0 cycles colors through cur_col_idx_tbl[0] by sysTim % 6, mode 2 uses color 0 and every
	/// other mode color 4. The top half shades from the first color to the second and the bottom
	/// half back, so the band is symmetric; an odd ht gives the lower half the extra row.
	/// </summary>
	void cur_disp(GameLib app, int x, int y, int wh, int ht, int mode)
	{
		int colIdx;
		if (mode == 0)
		{
			colIdx = (int)cur_col_idx_tbl[mode][app.sysTim % 6];
		}
		else if (mode == 2)
		{
			colIdx = 0;
		}
		else
		{
			colIdx = 4;
		}
		int halfHt = ht >> 1;
		fillRectGradationRGB(x, y, wh, halfHt, cur_col_tbl[colIdx][0], cur_col_tbl[colIdx][1], 100, 100, 0);
		fillRectGradationRGB(x, y + halfHt, wh, ht - halfHt, cur_col_tbl[colIdx][1], cur_col_tbl[colIdx][0], 100, 100, 0);
	}

	void EMY_BLINK_EFE(GameLib app, int idx, bool flg)
	{
		// X centers the sprite by subtracting half the width scaled by emy_draw_rate_get percent
		// and adds both screen scroll offsets; Y lifts the sprite by its scaled height from the
		// base point.
		int drawX = (int)btl_chr_down_x[idx] - (int)app.btl_chr_width[idx] / 2 * emy_draw_rate_get(app, idx) / 100 + (int)(app.btl_scr_ofs_x + app.btl_scr_ofs_x2);
		int drawY = (int)btl_chr_down_y[idx] - (int)app.btl_chr_height[idx] * emy_draw_rate_get(app, idx) / 100;
		// While damage numbers show on a monster without the USER_KEY_BUTTON_MAX bit in column
		// KEY_DIR_6, the sprite drops one pixel and shifts left or right on alternate frames to
		// shake.
		if (app.draw_dam_num_chk && dam_draw_now_chk(app, idx) != 0 && (app.monster_dat_tbl[(int)idx - (int)btl_ply_max][KEY_DIR_6] & USER_KEY_BUTTON_MAX) == 0)
		{
			drawY++;
			if (app.sysTim % 2 == 0)
			{
				drawX--;
			}
			else
			{
				drawX++;
			}
		}
		// Characters with the flag2 bit 4 bob by an 8-frame offset table unless scr_hensu[519] is
		// 89 or 95.
		if ((app.btl_chr_flg2[idx] & 4) != 0 && app.scr_hensu[519] != 89 && app.scr_hensu[519] != 95)
		{
			drawY += (int)fuyuu_pos_ofs[app.sysTim % 8];
		}
		int imgIdx = app.btl_chr_img_idx[idx];
		// When flg is true nothing is drawn; otherwise the same pattern is drawn four times in
		// mode 2.
		if (!flg)
		{
			emy_draw_ptn_sub(app, idx, app.btl_chr_ptn[idx], imgIdx, drawX, drawY, 2);
			emy_draw_ptn_sub(app, idx, app.btl_chr_ptn[idx], imgIdx, drawX, drawY, 2);
			emy_draw_ptn_sub(app, idx, app.btl_chr_ptn[idx], imgIdx, drawX, drawY, 2);
			emy_draw_ptn_sub(app, idx, app.btl_chr_ptn[idx], imgIdx, drawX, drawY, 2);
		}
	}

	/// <summary>
	/// Only skills whose column 8 is KEY_DIR_10 are handled. btl_damage_point is negated, shared
	/// among living characters on the acting character's side, shown on each target, and then
	/// cleared with btlaniTime.
	/// </summary>
	void stat_chg_draw(GameLib app, int idx)
	{
		int start = 0;
		int reflectWait = 0;
		int livingCnt = 0;
		int waitOfs = 0;
		int damage = app.btl_damage_point * -1;
		app.btl_pha = KEY_DIR_19;
		if ((int)skill_data_tbl[(int)app.skillIdxSta][8] == KEY_DIR_10)
		{
			app.Attack_Target = btl_act_que_tbl[0];
			// Column 11 values of 4 or more cover the whole side of btl_act_que_tbl[0]: players 0
			// to btl_ply_max, or enemies btl_ply_max to btl_chr_max, with livingCnt counted on
			// that side.
			if ((int)skill_data_tbl[(int)app.skillIdxSta][11] >= 4)
			{
				start = 0;
				int end = (int)btl_ply_max;
				reflectWait = 0;
				waitOfs = 0;
				livingCnt = living_chr_get(app, 0);
				if ((int)btl_act_que_tbl[0] >= (int)btl_ply_max)
				{
					start = (int)btl_ply_max;
					end = (int)app.btl_chr_max;
					livingCnt = living_chr_get(app, 1);
				}
				for (int i = start; i < end; i++)
				{
					int target = i;
					waitOfs = 0;
					// With reflection on a command-2 action, each other target is redirected to
					// the acting character and its display waits 5 frames longer than the previous
					// one.
					if (reflect_chk(app, idx) != 0 && i != (int)btl_act_que_tbl[0] && app.btl_com_dat == 2)
					{
						app.btl_ref_draw_time[target] = 3;
						target = (int)btl_act_que_tbl[0];
						reflectWait += 5;
						waitOfs = reflectWait;
					}
					// Targets with no HP or the 524288 flag get no display.
					if (app.btl_chr_hp[target] > 0 && (app.btl_chr_flg[target] & 524288) == 0)
					{
						if (!app.btl_auto_flg && app.sys_save[9] == 1)
						{
                            app.battle_efe_idx = (short)efe_req(0, KEY_DIR_12, 0, 0, target + 1, 4, 0);
						}
						if (ace_shade_chk(app, target) == 0 && damage != 0)
						{
							// Type 5 shows a quarter share in kind 1; other types show a full
							// share, and type 6 also queues a quarter share later. With damage 100
							// and 3 living, the share is 33 and the extra value is 8. Every shown
							// value is at least 1.
							if ((int)skill_data_tbl[(int)app.skillIdxSta][11] == 5)
							{
								int dam = damage / 4 / livingCnt;
								if (dam <= 0)
								{
									dam = 1;
								}
								dam_draw_req(app, target, dam, 1, 7, KEY_DIR_2 + waitOfs);
							}
							else
							{
								int dam = damage / livingCnt;
								if (dam <= 0)
								{
									dam = 1;
								}
								dam_draw_req(app, target, dam, 0, 7, KEY_DIR_2 + waitOfs);
                                if ((int)skill_data_tbl[(int)app.skillIdxSta][11] == 6) {
									dam = damage / livingCnt >> 2;
									if (dam <= 0)
									{
										dam = 1;
									}
									dam_draw_req(app, target, dam, 1, 7, KEY_DIR_10 + waitOfs);
								}
							}
						}
						else
						{
							// Zero damage or a positive ace_shade_chk shows 0 in mode 4.
							dam_draw_req(app, target, 0, 0, 4, KEY_DIR_2 + waitOfs);
						}
					}
				}
				if (damage > 0)
				{
					snd_req_set(app, 14, KEY_DIR_2);
				}
			}
			if ((int)skill_data_tbl[(int)app.skillIdxSta][11] == 3)
			{
				if (!app.btl_auto_flg && app.sys_save[9] == 1)
				{
                    app.battle_efe_idx = (short)efe_req(0, KEY_DIR_12, 0, 0, (int)btl_act_que_tbl[0] + 1, 4, 0);
				}
				snd_req_set(app, 14, 5);
				damage = 0;
			}
			else if (damage > 0 && livingCnt == 0)
			{
				if (!app.btl_auto_flg && app.sys_save[9] == 1)
				{
                    app.battle_efe_idx = (short)efe_req(0, KEY_DIR_12, 0, 0, (int)btl_act_que_tbl[0] + 1, 4, 0);
				}
				snd_req_set(app, 14, 5);
			}
		}
		app.btlaniTime = 0;
		app.btl_damage_point = 0;
	}

	void btl_efe_draw(GameLib app, int idx)
	{
		// Skips drawing on an enemy turn once the enemy target is dead, when auto battle is off
		// and sys_save[9] is nonzero.
		if (app.btlemyTime != 0 && (int)btl_act_que_tbl[0] >= (int)btl_ply_max && app.btl_chr_hp[idx] <= 0 && idx >= (int)btl_ply_max && !app.btl_auto_flg && app.sys_save[9] != 0)
		{
			return;
		}
		switch (app.btl_effect)
		{
		case 14:
			// Item use runs only at btlaniTime 0 and after any queued battle effect has ended
			// (index -1 or buffer entry -1).
			if (app.btlaniTime == 0 && (app.battle_efe_idx == -1 || efe_buff_data_efe_no[app.battle_efe_idx] == -1))
			{
				app.attack_hit_flg = true;
				if (app.btl_chr_def[idx] == -1)
				{
					dam_draw_req(app, idx, 0, 0, 4, 0);
					app.btl_pha = KEY_DIR_19;
					return;
				}
				// The item's column 1 is a bit set that picks the effect and column 2 its value.
				int itemNo = app.have_item_list[app.itemIdx];
				int effFlg = item_effect_no_tbl[itemNo][1];
				int effVal = item_effect_no_tbl[itemNo][2];
				if (app.btl_chr_hp[idx] > 0)
				{
					app.dam_draw_position = 0;
					// A btl_damage_point of -1 without bit 4194304 means a non-HP effect; the
					// first matching bit in this chain decides it.
					if (app.btl_damage_point == -1 && (effFlg & 4194304) == 0)
					{
						app.btl_pha = KEY_DIR_19;
						if ((effFlg & SYS_KEY_BUTTON_OFF) != 0)
						{
							dam_draw_req(app, idx, 0, 0, 4, 0);
						}
						else if ((effFlg & 4096) != 0)
						{
							para_chg_dat_set(app, idx, effVal, 0, 1, 5, 8, KEY_DIR_MOVE, KEY_DIR_27, 1);
						}
						else if ((effFlg & 8192) != 0)
						{
							para_chg_dat_set(app, idx, effVal, 0, 2, 5, 8, KEY_DIR_0, KEY_DIR_27, 1);
						}
						else if ((effFlg & 16384) != 0)
						{
							para_chg_dat_set(app, idx, effVal, 0, 0, 5, 8, 11, KEY_DIR_27, 1);
						}
						else if ((effFlg & 32768) != 0)
						{
							para_chg_dat_set(app, idx, effVal, 0, 3, 5, 8, 14, KEY_DIR_27, 1);
						}
						else if ((effFlg & 8388608) != 0)
						{
							para_all_up_set(app, idx, effVal, 0);
						}
						else if ((effFlg & 262144) != 0)
						{
							ref_ere_del(app, idx);
							btl_chr_flg_set(app, idx, 16777216);
							stat_counter_set(app, idx, 14, 3, 5);
						}
						else if ((effFlg & 1073741824) != 0)
						{
							if (effVal == 0)
							{
								app.btl_exp_up_flg = true;
							}
							else
							{
								app.btl_gold_up_flg = true;
							}
							btl_target_reset(app);
						}
						else if ((effFlg & 536870912) != 0)
						{
							kyoutuu_stat_set(app, idx, 8, 0, effVal, 0, 1);
						}
						else if ((effFlg & 268435456) != 0)
						{
							kyoutuu_stat_set(app, idx, 11, 0, effVal, 0, 1);
						}
						else if ((effFlg & 2048) != 0)
						{
							// Each character's skill gauge is found through scr_hensu[269 + idx],
							// raised by a table amount for the item and capped at 500.
							int gageIdx = 521 + app.scr_hensu[269 + idx];
							app.scr_hensu[gageIdx] += item_skill_gage_add_tbl[item_dat_tbl[itemNo][2] - KEY_SENSOR_INIT];
							if (app.scr_hensu[gageIdx] > 500)
							{
								app.scr_hensu[gageIdx] = 500;
							}
						}
						else if ((effFlg & 2097152) != 0)
						{
							// The first use sets the float bit and a status bit and starts a
							// counter; a second use removes both only when fly_down_chk allows it,
							// else 0 is shown.
							if ((app.btl_chr_flg2[idx] & 4) == 0)
							{
								app.btl_chr_flg2[idx] |= 4;
								app.btl_chr_stat[idx] |= -32768;
								stat_counter_set(app, idx, KEY_DIR_7, 5, 5);
							}
							else if (fly_down_chk(app, idx) != 0)
							{
								app.btl_chr_flg2[idx] &= -5;
								app.btl_chr_stat[idx] &= 32767;
							}
							else
							{
								dam_draw_req(app, idx, 0, 0, 4, 7);
							}
						}
						else
						{
							btl_statu_reset(app, idx, effVal);
						}
						// -268435457 is the complement of bit 268435456, so only that bit is
						// cleared on the acting character.
						app.btl_chr_flg[(int)btl_act_que_tbl[0]] &= -268435457;
						snd_req_sub(app, 14, 1);
					}
					else
					{
						// Bit 2 shows an SP heal, after an HP heal when bit 1 is also set; a
						// damage point of -2 means full SP and item type KEY_DIR_29 half SP.
						if ((effFlg & 2) != 0)
						{
							if ((effFlg & 1) != 0)
							{
								dam_draw_req(app, idx, item_heal_hmp_add_tbl[0][item_dat_tbl[itemNo][2] - 11], 0, 4, 0);
								app.dam_draw_position = 0;
								if (app.btl_damage_point == -2)
								{
									dam_draw_req(app, idx, app.btl_chr_sp_max[idx], 1, 4, 4);
								}
								else if (item_dat_tbl[itemNo][2] == KEY_DIR_29)
								{
									dam_draw_req(app, idx, app.btl_chr_sp_max[idx] >> 1, 1, 4, 4);
								}
								else
								{
									dam_draw_req(app, idx, app.btl_damage_point, 1, 4, 4);
								}
							}
							else if (app.btl_damage_point == -2)
							{
								dam_draw_req(app, idx, app.btl_chr_sp_max[idx], 1, 4, 4);
							}
							else if (item_dat_tbl[itemNo][2] == KEY_DIR_29)
							{
								dam_draw_req(app, idx, app.btl_chr_sp_max[idx] >> 1, 1, 4, 4);
							}
							else
							{
								dam_draw_req(app, idx, app.btl_damage_point, 1, 4, 0);
							}
							snd_req_sub(app, 14, 1);
						}
						else if ((effFlg & SYS_KEY_BUTTON_ON) != 0)
						{
							if (effVal == 0)
							{
								dam_draw_req(app, idx, app.btl_chr_hp_max[idx] >> 1, 0, 4, 0);
							}
							else
							{
								dam_draw_req(app, idx, app.btl_chr_sp_max[idx] >> 1, 1, 4, 0);
							}
							snd_req_sub(app, 14, 1);
						}
						else
						{
							dam_draw_req(app, idx, app.btl_damage_point, 0, 4, 0);
							snd_req_sub(app, 14, 1);
						}
						app.btl_pha = KEY_DIR_19;
					}
				}
				else if ((effFlg & SYS_KEY_BUTTON_OFF) != 0)
				{
					revival_set(app, idx, effVal);
					app.btl_pha = KEY_DIR_19;
					btl_msg_log_clear(app);
					app.btl_chr_flg[(int)btl_act_que_tbl[0]] &= -268435457;
					snd_req_sub(app, 14, 1);
				}
				else
				{
					dam_draw_req(app, idx, 0, 0, 4, 0);
					app.btl_pha = KEY_DIR_19;
				}
			}
			return;
		case KEY_DIR_0:
		case KEY_DIR_7:
			break;
		default:
			return;
		}
		int attacker = btl_act_que_tbl[0];
		int target = idx;
		// On a counter (other_flg bit 8) the roles swap: Attack_Target hits the acting character.
		if ((app.other_flg & 8) != 0)
		{
			attacker = app.Attack_Target;
			target = (int)btl_act_que_tbl[0];
		}
		app.other_flg &= -513;
		// A critical, or a SYS_KEY_BUTTON_ON attack, on the hit frame sets SYS_KEY_BUTTON_OFF and
		// vibrates.
		if ((atk_hit_draw_flg && !app.ane_dam_snd_flg) || (attacker >= (int)btl_ply_max && app.btlaniTime == 3))
		{
			if ((app.other_flg & SYS_KEY_BUTTON_ON) != 0 || app.nor_atk_cri_flg[target])
			{
				app.other_flg |= SYS_KEY_BUTTON_OFF;
				vib_time_set(app, 3);
			}
		}
		if (app.btlaniTime == 0)
		{
			int procRate = KEY_DIR_20;
			int wait = app.keep_atk_wait;
			int hitWait = 0;
			int work;
			app.btl_damage_point = btl_damage_get(app, attacker, target, 0);
			// A miss, or a target with flag 524288, deals 0.
			if (!app.nor_atk_hit_flg[target] || (app.btl_chr_flg[target] & 524288) != 0)
			{
				app.btl_damage_point = 0;
				if (CheckChrWeapon(app, attacker, 92) != 0)
				{
					app.nor_atk_hit_chk = 0;
				}
			}
			else if (attacker < (int)btl_ply_max && app.btl_damage_point > 1 && (app.btl_chr_flg2[attacker] & 1073741824) == 0 && app.btl_chr_def[target] != -1)
			{
				if ((app.other_flg & 8) != 0)
				{
					if ((app.btl_chr_flg[attacker] & 65536) != 0)
					{
						// On a counter with the 65536 flag damage becomes 32.2 times larger, for
						// example 100 to 3220, and a status change is tried; the other flags
						// multiply by 8 or 3.
						app.btl_damage_point = app.btl_damage_point * 322 / 10;
						app.attack_hit_flg = false;
						btl_status_set(app, target, 10, 100);
						if (app.attack_hit_flg)
						{
							stat_counter_set(app, target, 2, 5, 8);
						}
						app.dam_limit_flg = true;
					}
					else if ((app.btl_chr_flg[attacker] & 134217728) != 0)
					{
						app.btl_damage_point *= 8;
					}
					else if ((app.btl_chr_flg[attacker] & 2048) != 0)
					{
						app.btl_damage_point *= 3;
					}
				}
				app.btl_damage_point = nor_atk_dam_chk_chk(app, attacker, target, app.btl_damage_point);
				// A landed hit always deals at least 1 after nor_atk_dam_chk_chk.
				if (app.btl_damage_point <= 0)
				{
					app.btl_damage_point = 1;
				}
			}
			int yoffs = 2;
			// Criticals and combo-clear hits wait 4 frames more and use a larger y offset, which
			// later adds 5 to keep_snd_wait.
			if ((app.other_flg & SYS_KEY_BUTTON_ON) != 0 || app.renkei_atk_clr_flg[attacker] || app.nor_atk_cri_flg[target])
			{
				wait += 4;
				yoffs = 6;
			}
			int baseDamage = app.btl_damage_point;
			int hitNum = 1;
			for (int i = 0; i < hitNum; i++)
			{
				app.btl_damage_point = baseDamage;
				// Weapon 63 on a SYS_KEY_BUTTON_ON hit kills outright when btl_esc_flg is set or
				// the target is a player; procRate 0 then blocks the random extra effects below.
				if (CheckChrWeapon(app, attacker, 63) != 0 && (app.other_flg & SYS_KEY_BUTTON_ON) != 0 && (app.btl_esc_flg || target < (int)btl_ply_max))
				{
					btl_death_set(app, target, 0);
					procRate = 0;
					item_kouka_msg_set(app, 63, 0);
				}
				else
				{
					if (app.scr_flg[87] != 0 && (int)app.scr_hensu[KEY_DIR_6] + 3 * (int)app.scr_hensu[KEY_DIR_5] == 7 && target < (int)btl_ply_max)
					{
						btl_death_set(app, target, 0);
						procRate = 0;
					}
					else
					{
						app.all_damage_point = app.btl_damage_point;
						// With accessory 251 and positive damage, plu_hit_dam_set takes over the
						// display.
						if (app.btl_damage_point < 1 || ace_soubi_chk(app, attacker, 251) == 0)
						{
							app.btl_damage_point = dam_draw_req_sub(app, target, app.btl_damage_point, wait, yoffs);
							app.btl_damage_point *= -1;
							app.all_damage_point = app.btl_damage_point;
							if (app.btl_damage_point != 0 && ace_soubi_chk(app, target, 249) == 0 && non_death_chk(app, target) == 0)
							{
								// Damage taken in this action builds up in dam_keep_tbl, and
								// over_kill_num grows once the total reaches the target's HP.
								app.dam_keep_tbl[target] += app.btl_damage_point;
								if ((int)app.btl_chr_hp[target] <= app.dam_keep_tbl[target])
								{
									app.over_kill_num[target]++;
								}
								skl_combo_num_add(app, attacker);
							}
							hitWait = wait;
							if (hitNum != 1)
							{
								wait += 5;
								app.dam_draw_position++;
							}
						}
						else
						{
							plu_hit_dam_set(app, target, app.btl_damage_point, wait, 5, 1, attacker, yoffs);
						}
					}
				}
			}
			if (yoffs == 6)
			{
				app.keep_snd_wait += 5;
			}
			// Weapon 139 shows a negative value of half the attacker's btl_chr_hp_write when the
			// target outlasts the damage taken in this action.
			if ((int)app.btl_chr_hp[target] > app.dam_keep_tbl[target] && CheckChrWeapon(app, attacker, 139) != 0)
			{
				dam_draw_req(app, attacker, ((int)app.btl_chr_hp_write[attacker] >> 1) * -1, KEY_DIR_8, 7, wait + 1);
			}
			if (app.btl_damage_point != 0 && app.btl_com_dat == 1)
			{
				if (CheckChrWeapon(app, attacker, 68) != 0)
				{
					app.skillIdxSta = 1;
					skill_steal_set(app, target);
					// A steal that got nothing (item -1) has its last message removed.
					if (app.steal_msg_idx > 0 && app.steal_item_no[app.steal_msg_idx - 1] == -1)
					{
						app.steal_msg[app.steal_msg_idx - 1] = string.Empty;
						app.steal_msg_idx--;
					}
				}
				else if (CheckChrWeapon(app, attacker, 135) != 0)
				{
					string str = string.Empty;
					// Weapon 135 adds the last digit of the damage to both combo counters, capped
					// at 999; damage 347 adds 7.
					work = app.btl_damage_point % 10;
					if (work != 0)
					{
						app.skl_combo_draw_num_sub += (short)work;
						app.skl_combo_num += (short)work;
						if (app.skl_combo_num > 999)
						{
							app.skl_combo_num = 999;
						}
						if (app.skl_combo_draw_num_sub > 999)
						{
							app.skl_combo_draw_num_sub = 999;
						}
						if(japan) {
							str = string.Format("{0}回コンボ数が増加!!", work);
						} else {
							str = string.Format("{0}-hit combo increased!", work);
						}
						btl_msg_log_set2(app, str, KEY_DIR_MOVE);
						app.attack_hit_flg = true;
						app.skl_combo_num_flg = true;
					}
				}
				else if ((app.btl_chr_flg2[attacker] & 1073741824) == 0)
				{
					if (CheckChrWeapon(app, attacker, 116) != 0)
					{
						work = app.all_damage_point / 10;
						if (work <= 0)
						{
							work = 1;
						}
						if (app.btlaniTime == 0)
						{
							wait += 10;
						}
						dam_draw_req(app, attacker, work, 1, 7, hitWait + 1);
						app.damage_wait += 4;
					}
					if (ace_soubi_chk(app, attacker, 243) != 0)
					{
						// Accessories 243, 244 and 245 scale damage by their ace_soubi_chk value,
						// and damage_wait staggers each display by 4 or 5 frames.
						work = app.btl_damage_point * ace_soubi_chk(app, attacker, 243) / 3;
						if (work <= 0)
						{
							work = 1;
						}
						dam_draw_req(app, attacker, work, 0, 7, hitWait + (int)app.damage_wait);
						app.damage_wait += 4;
					}
					else if (ace_soubi_chk(app, attacker, 244) != 0)
					{
						work = app.btl_damage_point * ace_soubi_chk(app, attacker, 244) / KEY_DIR_7;
						if (work <= 0)
						{
							work = 1;
						}
						dam_draw_req(app, attacker, work, 1, 7, hitWait + 1);
						app.damage_wait += 4;
					}
					else if (ace_soubi_chk(app, attacker, 245) != 0)
					{
						work = app.btl_damage_point * ace_soubi_chk(app, attacker, 245) / 6;
						if (work <= 0)
						{
							work = 1;
						}
						dam_draw_req(app, attacker, work, 0, 7, hitWait + (int)app.damage_wait);
						app.damage_wait += 5;
						work = app.btl_damage_point * ace_soubi_chk(app, attacker, 245) / KEY_DIR_17;
						if (work <= 0)
						{
							work = 1;
						}
						dam_draw_req(app, attacker, work, 1, 7, hitWait + (int)app.damage_wait);
						app.damage_wait += 5;
					}
					if (app.btl_chr_def[target] != -1)
					{
						if (CheckChrWeapon(app, attacker, 97) != 0 || (CheckChrWeapon(app, attacker, 114) != 0 && target >= (int)btl_ply_max && (app.btl_mst_zoku[target - (int)btl_ply_max] == 1 || app.btl_mst_zoku[target - (int)btl_ply_max] == 3 || app.btl_mst_zoku[target - (int)btl_ply_max] == 4)))
						{
							// Weapon 97, or 114 on zoku 1, 3 or 4 enemies, advances the target's
							// queue timer up to btl_act_stn_time * KEY_DIR_7; enemies get a
							// quarter of the step unless btl_esc_flg is set.
							work = app.btl_act_stn_time * KEY_DIR_7 / 2 >> 2;
							int timeMax = app.btl_act_stn_time * KEY_DIR_7;
							if ((int)app.btl_act_que_time_cnt[target] < timeMax)
							{
								if (target >= (int)btl_ply_max && !app.btl_esc_flg)
								{
									work >>= 2;
								}
								app.btl_act_que_time_cnt[target] += (short)work;
								if ((int)app.btl_act_que_time_cnt[target] > timeMax)
								{
									app.btl_act_que_time_cnt[target] = (short)timeMax;
								}
							}
						}
						else if (CheckChrWeapon(app, attacker, 133) != 0 && target >= (int)btl_ply_max && app.btl_mst_zoku[target - (int)btl_ply_max] == 2)
						{
							kyoutuu_stat_set(app, target, 10, 0, 100, hitWait + 5, 0);
							if (app.attack_hit_flg)
							{
								item_kouka_msg_set(app, 133, 1);
							}
						}
					}
					// Each weapon effect here triggers with a procRate-percent chance.
					if (NextRandom(app) % 100 < procRate && app.btl_chr_def[target] != -1)
					{
						if (CheckChrWeapon(app, attacker, 87) != 0)
						{
							dam_draw_req(app, target, app.btl_damage_point / 5, 0, 7, wait + 3);
						}
						else if (CheckChrWeapon(app, attacker, 113) != 0)
						{
							kyoutuu_stat_set(app, target, KEY_DIR_0, 0, 100, hitWait + 5, 0);
							if (app.attack_hit_flg)
							{
								kyoutuu_stat_set(app, target, 14, 0, 200, hitWait + 8, 0);
								item_kouka_msg_set(app, 113, 1);
							}
						}
						else if (CheckChrWeapon(app, attacker, 143) != 0)
						{
							all_stat_set(app, target, 0);
						}
					}
					if ((app.btl_chr_flg2[attacker] & 524288) != 0 && app.btlaniTime == 0)
					{
						renkei_dam_set(app, target);
					}
				}
			}
			if ((int)app.btl_chr_hp[target] > 0)
			{
				if (app.nor_atk_hit_flg[target] && app.btl_chr_def[target] != -1 && attacker < (int)btl_ply_max)
				{
					app.attack_hit_flg = false;
				}
				app.dam_draw_position = 0;
			}
			// During animation the hit is checked again and stored as the target's hit flag.
			if (app.btlaniTime != 0)
			{
				app.dam_draw_position = 1;
				atk_hit_chk(app, attacker, target, 1);
				app.nor_atk_hit_flg[target] = app.attack_hit_flg;
			}
		}
		if (app.btl_effect == KEY_DIR_0)
		{
			// ane_dam_snd_flg lets the effect-0 hit sound play once per attack; other effects mark
			// a miss with bit 536870912, which is cleared at btlaniTime 0.
			if (app.nor_atk_hit_flg[target] && atk_hit_draw_flg && !app.ane_dam_snd_flg)
			{
				app.ane_dam_snd_flg = true;
				snd_req_sub(app, KEY_DIR_2, 1);
			}
		}
		else if (!app.nor_atk_hit_flg[target])
		{
			app.btl_chr_flg[target] |= 536870912;
		}
		if (app.btlaniTime == 0)
		{
			app.btl_chr_flg[target] &= -536870913;
			if (app.btl_effect != KEY_DIR_0 && app.nor_atk_hit_flg[target])
			{
				snd_req_sub(app, KEY_DIR_2, 1);
				app.dam_ani_time = 4;
			}
			app.btl_pha = KEY_DIR_19;
		}
	}
}
