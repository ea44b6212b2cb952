/*
 * Parses inline script commands from SJIS-encoded script bytes and acts on message-flow events:
 * game setup values, conditional and explicit jumps, shop menu lists, and moving on to the next
 * message. cmd_dat_get reads one name=value pair and leaves its results in app.get_cmd,
 * app.get_dat and app.str_num_idx. msg_game_set calls it repeatedly until it returns nonzero. When
 * a wait is pending, next_msg_set clears the per-message flags and then calls msg_jmp_chk, which
 * consumes msg_if_jyoken and msg_jmp_flg to move scr_msg_idx or queue a map warp.
 */
using UnityEngine;

public partial class gameSystem
{
	/// <summary>
	/// Works as a four-state scanner. State 0 skips to '(' or ','; state 1 reads the name up to
	/// '='; state 2 reads the value up to ',' or ')'; state 3 looks for '\' or '('. For
	/// "(g=3,p=1)\" at index 0, the first call returns 0 with get_cmd "g", get_dat 3 and
	/// str_num_idx 4. A call from index 4 returns 1 with get_cmd "p" and str_num_idx 9.
	/// </summary>
	private int cmd_dat_get(GameLib app, sbyte[] str, int idx)
	{
		string text = string.Empty;
		int num2 = (app.str_num_idx = idx);
		app.str_end_cod = '\0';
		int num3 = 0;
		int num4 = 1;
		while (num3 < 4)
		{
			sbyte b = str[idx];
			switch (num3)
			{
			case 0:
				if (b == 40 || b == 44)
				{
					num2 = idx;
					num3 = 1;
				}
				// The name starts one byte after the '(' or ',' delimiter, because num2 is set to
				// the delimiter position and then incremented.
				num2++;
				break;
			case 1:
				if (b == 61)
				{
					app.get_cmd = sjis_to_unicode(str, num2, idx - num2);
					num2 = idx + 1;
					num3 = 2;
				}
				break;
			case 2:
				if (b == 44 || b == 41)
				{
					// The length includes the terminator, so str_num_get receives text such as
					// "3," and stops at ",)".
					text = sjis_to_unicode(str, num2, idx - num2 + 1);
					app.get_dat = str_num_get(app, text, 0, ",)");
					if (b == 44)
					{
						app.str_num_idx = idx;
						// A ',' means another pair follows in the same group, so 0 is returned and
						// the caller loops.
						num4 = 0;
						num3 = 4;
						break;
					}
					num3 = 3;
				}
				break;
			case 3:
				if (b == 92)
				{
					app.str_num_idx = idx;
					num3 = 4;
				}
				else if (b == 40)
				{
					app.str_num_idx = idx;
					num3 = 4;
					num4 = 0;
				}
				break;
			}
			idx++;
		}
		return num4;
	}

	private void msg_game_set(GameLib app)
	{
		// Steps past the current byte so the scanner starts inside the command.
		app.scr_msg_idx++;
		app.scr_hensu[246] = 2;
		int num = 0;
		while (num == 0)
		{
			num = cmd_dat_get(app, app.scr_data, app.scr_msg_idx);
			if (app.get_cmd == "g")
			{
				app.scr_hensu[247] = (short)app.get_dat;
			}
			else if (app.get_cmd == "p")
			{
				app.scr_hensu[519] = (short)app.get_dat;
			}
			else if (app.get_cmd == "f")
			{
				app.scr_btl_field = (short)app.get_dat;
			}
			// At most four item entries are stored; any further itm/wep/amr/ace/eve values are
			// read and dropped.
			if (app.scr_item_idx_tbl_idx < 4)
			{
				if (app.get_cmd == "itm")
				{
					app.scr_item_idx[app.scr_item_idx_tbl_idx++] = (short)app.get_dat;
				}
				else if (app.get_cmd == "wep")
				{
					// Category numbers are shifted into one combined item index, so wep=3 is
					// stored as 55, and eve values start at 265.
					app.scr_item_idx[app.scr_item_idx_tbl_idx++] = (short)(app.get_dat + 52);
				}
				else if (app.get_cmd == "amr")
				{
					app.scr_item_idx[app.scr_item_idx_tbl_idx++] = (short)(app.get_dat + 144);
				}
				else if (app.get_cmd == "ace")
				{
					app.scr_item_idx[app.scr_item_idx_tbl_idx++] = (short)(app.get_dat + 196);
				}
				else if (app.get_cmd == "eve")
				{
					app.scr_item_idx[app.scr_item_idx_tbl_idx++] = (short)(app.get_dat + 265);
				}
			}
			// Resumes from the terminator position so the next cmd_dat_get call sees the ',' or
			// '(' that ended the last pair.
			app.scr_msg_idx = app.str_num_idx;
		}
		// Checks the byte after the terminating '\'. 'K' skips both bytes. 'E' saves the position
		// and sets scr_msg_idx to -1, which later code treats as the end of the script.
		int num2 = app.scr_data[app.scr_msg_idx + 1] & 0xFF;
		if (num2 == 75)
		{
			app.scr_msg_idx += 2;
		}
		else if (num2 == 69)
		{
			app.scr_msg_idx_mem = app.scr_msg_idx;
			app.scr_msg_idx = -1;
		}
		app.name_win_cod = 99;
		bup_set(app, 0, 3);
		app.sftKeyChg = 0;
		app.sftKeyChg2 = 0;
	}

	private void msg_jmp_chk(GameLib app)
	{
		if (app.msg_if_jyoken != -1)
		{
			// Only choices 0 and 1 are taken, and only when they are within msg_if_jmp_cnt and
			// have a positive label. Any other choice still clears the condition below without
			// jumping.
			if (app.msg_if_jyoken >= 0 && app.msg_if_jyoken <= 1 && app.msg_if_jyoken < app.msg_if_jmp_cnt && app.msg_if_jmp_lavel[app.msg_if_jyoken] > 0)
			{
				// A nonzero address selects mode 3, where the label is used directly as the script
				// index. Mode 1 searches for the label with chk_scr_msg.
				if (app.msg_if_jmp_lavel_adr[app.msg_if_jyoken] != 0)
				{
					app.msg_jmp_flg = 3;
				}
				else
				{
					app.msg_jmp_flg = 1;
				}
				app.msg_jmp_lavel = app.msg_if_jmp_lavel[app.msg_if_jyoken];
				app.msg_jmp_map = app.msg_if_jmp_map[app.msg_if_jyoken];
				app.msg_jmp_x = app.msg_if_jmp_x[app.msg_if_jyoken];
				app.msg_jmp_y = app.msg_if_jmp_y[app.msg_if_jyoken];
				app.msg_jmp_muki = app.msg_if_jmp_muki[app.msg_if_jyoken];
			}
			app.msg_if_jyoken = -1;
			app.uin_sindo = (app.sel_idx = (app.uin_cnt = 0));
			app.uin_cnt_max = 0;
		}
		if (app.msg_jmp_flg == 0)
		{
			return;
		}
		// Labels from 10000 to 10169 also set the current event number. For example, label 10005
		// gives 5. flg_eve_sys_set receives the previous event value before it is overwritten.
		int num = app.msg_jmp_lavel - 10000;
		if (num >= 0 && num < 170)
		{
			flg_eve_sys_set(app, app.scr_hensu[245]);
			app.map_msg_eve = (app.scr_hensu[245] = (short)num);
		}
		app.scr_hensu[545] = (short)app.msg_jmp_lavel;
		if (app.msg_jmp_map == app.scr_hensu[267])
		{
			// A script that ended with 'E' restores its saved position before the jump, so the
			// search starts from real data.
			if (app.scr_msg_idx == -1)
			{
				app.scr_msg_idx = app.scr_msg_idx_mem;
			}
			if (app.msg_jmp_flg == 3)
			{
				app.scr_msg_idx = app.msg_jmp_lavel;
			}
			else if (app.msg_jmp_flg == 2)
			{
				// Mode 2 is never set here. It searches from the index held in scr_hensu[240]
				// instead of the current position.
				app.scr_msg_idx = chk_scr_msg(app, app.scr_hensu[240], app.msg_jmp_lavel);
			}
			else
			{
				app.scr_msg_idx = chk_scr_msg(app, app.scr_msg_idx, app.msg_jmp_lavel);
			}
			// A negative x means no reposition. Coordinates are scaled by 40 before the warp, and
			// x is reset so the warp happens only once.
			if (app.msg_jmp_x >= 0)
			{
				chara_worp(app, (short)(app.msg_jmp_x * 40), (short)(app.msg_jmp_y * 40), (sbyte)app.msg_jmp_muki);
				app.msg_jmp_x = -1;
			}
			app.scr_hensu[545] = 9999;
		}
		else
		{
			// For a different map, only the warp request fields are filled in. The destination
			// coordinates use the same ×40 scaling.
			app.scr_hensu[6] = 6;
			app.worpPosX = app.msg_jmp_x * 40;
			app.worpPosY = app.msg_jmp_y * 40;
			app.worpMuki = (sbyte)app.msg_jmp_muki;
			app.worpMap = (short)app.msg_jmp_map;
			app.worpFlg = 2;
			app.mes_worp_flg = 1;
		}
		app.msg_jmp_flg = 0;
		app.uin_sindo = (app.sel_idx = (app.uin_cnt = 0));
		app.uin_cnt_max = 0;
	}

	private void shop_menu_make(GameLib app, int num, int shop_no)
	{
		int num2 = 0;
		app.mnuMax = 0;
		app.scr_hensu[537] = (short)num;
		// Mode 1 lists items 0–264 whose shop bitmask includes bit shop_no. It then filters by
		// category bits: mask 0xB0 when scr_hensu[244] is 0, mask 0x0F when it is 1.
		if (num == 1)
		{
			for (num2 = 0; num2 < 265; num2++)
			{
				if ((item_shop_tbl[num2] & (1 << shop_no)) == 0)
				{
					continue;
				}
				if ((app.scr_hensu[244] == 0 && (item_dat_tbl[num2][0] & 0xB0) != 0) || (app.scr_hensu[244] == 1 && (item_dat_tbl[num2][0] & 0xF) != 0))
				{
					if (japan)
					{
						app.menu_one_page_data[app.mnuMax] = item_nam_tbl[num2];
					}
					else
					{
						app.menu_one_page_data[app.mnuMax] = e_item_nam_tbl[num2];
					}
					app.shop_item_list[app.mnuMax] = (short)num2;
					app.shop_price_list[app.mnuMax] = item_price_tbl[num2];
					app.shop_buy_num_list[app.mnuMax] = 0;
					app.mnuMax++;
				}
			}
			app.shop_mode = 0;
			app.shop_all_price = 0;
			app.selSubMnu = 0;
		}
		else if (num == 2)
		{
			for (num2 = 0; num2 < 265; num2++)
			{
				// Mode 2 lists owned items that are not priced -1. The first pass uses flags from
				// 560 and the second uses flags from 500 for items 265–298.
				if (app.scr_flg[560 + num2] != 0 && item_price_tbl[num2] != -1)
				{
					if (japan)
					{
						app.menu_one_page_data[app.mnuMax] = item_nam_tbl[num2];
					}
					else
					{
						app.menu_one_page_data[app.mnuMax] = e_item_nam_tbl[num2];
					}
					app.shop_item_list[app.mnuMax] = (short)num2;
					if (item_price_tbl[num2] >= 0)
					{
						// The offer is half the price, using integer division, so 75 becomes 37.
						// Other negative prices become -1.
						app.shop_price_list[app.mnuMax] = item_price_tbl[num2] / 2;
					}
					else
					{
						app.shop_price_list[app.mnuMax] = -1;
					}
					app.shop_buy_num_list[app.mnuMax] = 0;
					app.mnuMax++;
				}
			}
			for (num2 = 0; num2 < 34; num2++)
			{
				if (app.scr_flg[500 + num2] != 0 && item_price_tbl[num2 + 265] != -1)
				{
					app.shop_item_list[app.mnuMax] = (short)(num2 + 265);
					if (japan)
					{
						app.menu_one_page_data[app.mnuMax] = item_nam_tbl[app.shop_item_list[app.mnuMax]];
					}
					else
					{
						app.menu_one_page_data[app.mnuMax] = e_item_nam_tbl[app.shop_item_list[app.mnuMax]];
					}
					if (item_price_tbl[app.shop_item_list[app.mnuMax]] >= 0)
					{
						app.shop_price_list[app.mnuMax] = item_price_tbl[app.shop_item_list[app.mnuMax]] / 2;
					}
					else
					{
						app.shop_price_list[app.mnuMax] = -1;
					}
					app.shop_buy_num_list[app.mnuMax] = 0;
					app.mnuMax++;
				}
			}
			app.shop_mode = 1;
			app.shop_all_price = 0;
		}
		else if (num == 7)
		{
			// Guild table entries are (price, item) pairs. The list shows 30 entries, or 49 once
			// scr_hensu[667] is set.
			int num3 = 30;
			if (app.scr_hensu[667] != 0)
			{
				num3 = 49;
			}
			num2 = 0;
			app.shop_mode = 2;
			while (num2 < num3)
			{
				if (japan)
				{
					app.menu_one_page_data[app.mnuMax] = item_nam_tbl[item_guild_shop_tbl[num2 * 2 + 1]];
				}
				else
				{
					app.menu_one_page_data[app.mnuMax] = e_item_nam_tbl[item_guild_shop_tbl[num2 * 2 + 1]];
				}
				app.shop_item_list[app.mnuMax] = item_guild_shop_tbl[num2 * 2 + 1];
				app.shop_price_list[app.mnuMax] = item_guild_shop_tbl[num2 * 2];
				app.shop_buy_num_list[app.mnuMax] = 0;
				app.mnuMax++;
				num2++;
			}
			app.shop_all_price = 0;
			app.sftKeyChg2 = 11;
		}
		else if (num == 8)
		{
			// Mode 8 lists owned items from 196 to 264 as unpriced (-1) when scr_hensu[244] is 2.
			// Otherwise it lists owned items from 265 to 298.
			if (app.scr_hensu[244] == 2)
			{
				for (num2 = 196; num2 < 265; num2++)
				{
					if (app.scr_flg[560 + num2] != 0)
					{
						if (japan)
						{
							app.menu_one_page_data[app.mnuMax] = item_nam_tbl[num2];
						}
						else
						{
							app.menu_one_page_data[app.mnuMax] = e_item_nam_tbl[num2];
						}
						app.shop_item_list[app.mnuMax] = (short)num2;
						app.shop_price_list[app.mnuMax] = -1;
						app.shop_buy_num_list[app.mnuMax] = 0;
						app.mnuMax++;
					}
				}
				app.shop_mode = 3;
			}
			else
			{
				for (num2 = 265; num2 < 299; num2++)
				{
					if (app.scr_flg[500 + num2 - 265] != 0)
					{
						if (japan)
						{
							app.menu_one_page_data[app.mnuMax] = item_nam_tbl[num2];
						}
						else
						{
							app.menu_one_page_data[app.mnuMax] = e_item_nam_tbl[num2];
						}
						app.shop_item_list[app.mnuMax] = (short)num2;
						app.shop_buy_num_list[app.mnuMax] = 0;
						app.mnuMax++;
					}
				}
				app.shop_mode = 5;
			}
			app.shop_all_price = 0;
		}
		app.shop_jump_flg = (app.shop_sel_flg = 0);
		app.shop_sel_wait = 0;
		app.menu_csr = 0;
		app.menu_idx_start = 0;
		app.player_max = (sbyte)player_num_get(app);
		app.selTyp = 0;
		// mnuMax, set above, gives the row count for the draggable list.
		drag_button_init(0, 1, 269, 73, app.mnuMax, 3, 2, null);
	}

	private void next_msg_set(GameLib app, int snd_flg)
	{
		// The chained assignment leaves num at 0. Later, num is used to clear scr_flg[13].
		short num = (app.scr_snd_req_flg = (app.scr_bgm_req_flg = 0));
		app.mes_vib_flg = 0;
		app.mes_gold_flg = 0;
		app.mes_medal_flg = 0;
		app.mes_clear_save_flg = 0;
		if (app.efe_draw_flg == 0 && snd_flg != 0)
		{
			// The advance sound plays only when the caller requests it and no effect is being
			// drawn.
			snd_req_sub(app, 17, 1);
		}
		if (!app.mov_next_flg)
		{
			app.efe_draw_flg = 0;
			app.efe_draw_key_wait = 0;
		}
		app.msg_null_flg = 1;
		// A pending wait means the current message is being closed. Phase 13 delays with joy_wait;
		// other phases delay with not_flip_cnt.
		if (app.scr_msg_wait != 0)
		{
			if (app.gamPha == 13)
			{
				app.joy_wait = 2L;
			}
			else
			{
				app.not_flip_cnt = 2;
			}
			app.mes_flg_bit = (app.mes_hen_bit = (app.item_set_flg = (app.item_clr_flg = (app.tefe_set_flg = (app.top_msg_set_flg = 0)))));
			app.old_scr_msg_wait = 1;
			scr_msg_clr(app);
			// -1 means the script has finished. The code restores the window and state, and turns
			// the event character back to its original facing unless flag bits 0xC0 are set.
			if (app.scr_msg_idx == -1)
			{
				app.cptDrw &= -9;
				if (app.scr_hensu[7] == 0)
				{
					app.map_rewrite_flg = 1;
				}
				app.name_win_cod = 99;
				bup_set(app, 0, 3);
				app.yad_plate_flg = 0;
				app.scr_msg_disp_up_flg = 0;
				app.scr_msg_win_put_flg = 0;
				app.scr_flg[110] = 0;
				if ((app.gchr_flg[app.eve_chr_num] & 0xC0) == 0 && app.gchr_image_num[app.eve_chr_num] >= 2 && app.gchr_image_num[app.eve_chr_num] <= 30)
				{
					app.gchr_muki[app.eve_chr_num] = app.gchr_make_muki[app.eve_chr_num];
				}
				if (app.gamPha == 13)
				{
					ctl_img_free(app);
				}
				// scr_flg[13] is cleared only when no characters are moving, or when one is moving
				// and an after-move event is pending. Otherwise the wait becomes 3.
				if (app.move_chr_cnt <= 0 || (app.move_aft_eve != -1 && app.move_chr_cnt <= 1))
				{
					if (app.scr_flg[13] != 0)
					{
						app.scr_flg[13] = (sbyte)num;
					}
				}
				else
				{
					app.scr_msg_wait = 3;
				}
				app.scr_unprotect_flg = 0;
			}
			mes_worp_chk(app);
			// Runs after the warp check so a chosen or explicit jump can override scr_msg_idx,
			// including the -1 end marker.
			msg_jmp_chk(app);
			app.scr_now_chk_msg = -1;
		}
		else if (app.scr_msg_spd > 0)
		{
			app.scr_msg_spd = 0;
		}
	}
}
