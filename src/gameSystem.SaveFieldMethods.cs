using System;

public partial class gameSystem
{
	// ---- Numbers and bits kept in the short arrays of the save data (scr_hensu, mem_hensu,
	// kakin_hensu). A sint is a signed 32-bit value over two shorts, low word first, as slong_get
	// keeps 48 bits over three.

	private int sint_get(GameLib app, short[] dat, int idx)
	{
		return (dat[idx] & 0xffff) | (dat[idx + 1] << 16);
	}

	private void sint_set(GameLib app, short[] dat, int idx, int val)
	{
		dat[idx] = (short)(val & 0xffff);
		dat[idx + 1] = (short)(val >> 16 & 0xffff);
	}

	private void sint_add(GameLib app, short[] dat, int idx, int add)
	{
		// Wraps past 32 bits, as slong_add does past 48; the callers cap after the add.
		sint_set(app, dat, idx, sint_get(app, dat, idx) + add);
	}

	private int sint_cmp(GameLib app, short[] dat, int idx, int val)
	{
		int now = sint_get(app, dat, idx);
		if (now < val)
		{
			return -1;
		}
		return now > val ? 1 : 0;
	}

	/// <summary>
	/// Bit bit (from 1) of the size shorts from idx, low bit of the first short first: the pair at
	/// 557 that gameSystem.MenuControl.cs reads as one mask shows the order. Outside the field it
	/// reads 0.
	/// </summary>
	private int sint_bit_get(GameLib app, short[] dat, int idx, int size, int bit)
	{
		bit--;
		if (bit < 0 || bit >= size << 4)
		{
			return 0;
		}
		return dat[idx + (bit >> 4)] >> (bit & 15) & 1;
	}

	private void sint_bit_set(GameLib app, short[] dat, int idx, int size, int bit, int val)
	{
		bit--;
		if (bit < 0 || bit >= size << 4)
		{
			return;
		}
		if (val != 0)
		{
			dat[idx + (bit >> 4)] |= (short)(1 << (bit & 15));
		}
		else
		{
			dat[idx + (bit >> 4)] &= (short)~(1 << (bit & 15));
		}
	}

	/// <summary>
	/// Play time in ms: the time saved with the data (scr_hensu 250..253, low word first, as the
	/// save menu writes it) plus the time since startGameTime, counted up to suspendTime while the
	/// app is suspended.
	/// </summary>
	private long now_get_game_time(GameLib app)
	{
		long time = (app.scr_hensu[250] & 0xffffL) | (app.scr_hensu[251] & 0xffffL) << 16
			| (app.scr_hensu[252] & 0xffffL) << 32 | (app.scr_hensu[253] & 0xffffL) << 48;
		if (app.startGameTime != 0L)
		{
			long now = app.suspendTime != 0L ? app.suspendTime : currentTimeMillis();
			if (now > app.startGameTime)
			{
				time += now - app.startGameTime;
			}
		}
		return time;
	}

	/// <summary>
	/// The data of a new game: every flag and variable cleared, no weapon owned but the hero's
	/// default weapon (the one the carry-over gives an empty slot 330), the hero alone in the party
	/// with it, each character at level 1 with full HP and SP, no names entered, and the saved
	/// default difficulty. It starts on the field and in the country that the script command
	/// clrsav gives back as the start.
	/// </summary>
	private void game_data_init(GameLib app)
	{
		int i, chr;
		for (i = 0; i < 901; i++)
		{
			app.mem_flg[i] = app.scr_flg[i] = 0;
		}
		for (i = 0; i < 1669; i++)
		{
			app.mem_hensu[i] = app.scr_hensu[i] = 0;
		}
		app.scr_hensu[267] = KEY_DIR_MOVE;
		app.scr_hensu[229] = KEY_DIR_MOVE;
		// The "none" values the code tests for: no follow-up event, no jump label, no found item.
		app.scr_hensu[245] = 9999;
		app.scr_hensu[545] = 9999;
		app.scr_hensu[428] = -1;
		app.scr_hensu[665] = app.sys_save[KEY_DIR_0];
		for (chr = 0; chr < 4; chr++)
		{
			// A negative party slot or equipment slot is empty.
			app.scr_hensu[269 + chr] = (short)(chr == 0 ? 0 : -1);
			for (i = 0; i < 4; i++)
			{
				app.scr_hensu[soubi_idx_tbl[i] + chr] = -1;
			}
			name_data_set(app, string.Empty, chr);
			lvup_dat_set(app, chr, 2);
		}
		for (i = 0; i < 8; i++)
		{
			name_str_set(app, i);
		}
		// Weapon levels (689 + weapon - 52): -1 is a weapon never owned; the hero owns the first.
		for (i = 689; i <= 780; i++)
		{
			app.scr_hensu[i] = -1;
		}
		app.scr_hensu[689] = 0;
		// Given as initial equipment, so no stock is taken; the hero's HP and SP follow it.
		item_soubi(app, 0, 9999, 0, KEY_DIR_ANA_ALL3);
		sint_set(app, app.scr_hensu, 278, chr_hp_get(app, 0, 0));
		app.scr_hensu[286] = (short)(app.scr_hensu[290] + app.scr_hensu[306] + app.scr_hensu[294]);
	}

	/// <summary>
	/// Sums up the three slot records (901 flag bytes, 1669 two-byte variables) in sav_tmp_dat:
	/// [0] in use (bit 2: clear data), [1..3] play time, [7..8] gold, [9..12] party, [13] place,
	/// per character [15] level, [21] HP, [33] SP, [39] status, [51] max HP, [59] max SP, [65]
	/// burst gauge (as ply_stat_one_draw mode 10 reads them), [71] difficulty, [74..75] coins.
	/// </summary>
	private void save_item_make(GameLib app)
	{
		int slot, i, chr;
		short[] hensu = new short[1669];
		for (slot = 0; slot < 3; slot++)
		{
			short[] dat = app.sav_tmp_dat[slot];
			for (i = 0; i < dat.Length; i++)
			{
				dat[i] = 0;
			}
			for (i = 0; i < 4; i++)
			{
				app.sav_tmp_dat_name[slot][i] = string.Empty;
			}
			if (data_idx_load(app, app.any_buff, 1 + slot, 4239) < 4239)
			{
				continue;
			}
			data_move_byte2short(hensu, app.any_buff, 0, 901, 1669);
			// The clear save (clrsav) marks its data with 667, so does a game carried over from it.
			dat[0] = (short)(hensu[667] != 0 ? 3 : 1);
			dat[1] = hensu[254];
			dat[2] = hensu[255];
			dat[3] = hensu[SYS_KEY_BUTTON_ON];
			sint_set(app, dat, 7, sint_get(app, hensu, 242));
			dat[13] = hensu[229];
			for (i = 0; i < 4; i++)
			{
				chr = hensu[269 + i];
				dat[9 + i] = (short)chr;
				if (chr >= 0 && chr < 4)
				{
					app.sav_tmp_dat_name[slot][i] = japan ? chr_name_tbl[chr] : e_chr_name_tbl[chr];
				}
			}
			for (chr = 0; chr < 4; chr++)
			{
				dat[15 + chr] = hensu[273 + chr];
				sint_set(app, dat, 21 + (chr << 1), sint_get(app, hensu, 278 + (chr << 1)));
				dat[33 + chr] = hensu[286 + chr];
				dat[39 + chr] = hensu[464 + chr];
				sint_set(app, dat, 51 + (chr << 1), chr_hp_get_sub(app, hensu, chr, 0));
				dat[59 + chr] = (short)(hensu[290 + chr] + hensu[306 + chr] + hensu[294 + chr]);
				dat[65 + chr] = hensu[521 + chr];
			}
			dat[71] = hensu[665];
			dat[74] = hensu[224];
			// Shown under the same rule as time_gold_draw.
			dat[75] = (short)(hensu[KEY_DIR_7] >= 160 || hensu[667] != 0 ? 1 : 0);
		}
	}

	/// <summary>
	/// Slot idx of the load and save lists at (x, y), 630 x 98, on the cursor in yellow. The slot
	/// under the cursor also fills the four party panels at the bottom of the screen.
	/// </summary>
	private void save_item_draw(GameLib app, int idx, int x, int y, int csr)
	{
		short[] dat = app.sav_tmp_dat[idx];
		string[] names = japan ? map_str : e_map_str;
		string[][] opt = japan ? opt_dat_str : e_opt_dat_str;
		int i, chr;
		window_draw(app, x, y, 630, 98, 2097152);
		// A slot is a touch key only while the list itself takes input.
		if ((app.gamPha == KEY_DIR_8 || app.gamPha == KEY_DIR_12) && app.genCnt == 0)
		{
			sys_key_req(KEY_DIR_10 + idx, x, y, 630, 98, 1, 2);
		}
		__setColor(app, 16777215);
		setHutiColor(app, 0);
		if (idx == csr)
		{
			cur_disp(app, x + 4, y + 4, 622, 90, 0);
			__setColor(app, 16776960);
		}
		string head = string.Format(japan ? "Data.{0}" : "Data {0}", idx + 1);
		if ((dat[0] & 2) != 0)
		{
			head += "☆";
		}
		if ((dat[0] & 4) != 0)
		{
			head += "★";
		}
		drawString_sub(app, head, x + 12, y + 6, 4);
		if (dat[0] == 0)
		{
			drawString_sub(app, japan ? "データがありません" : "No data", x + 315, y + 36, 5);
			return;
		}
		if (dat[13] >= 0 && dat[13] < names.Length)
		{
			drawString_sub(app, names[dat[13]], x + 150, y + 6, 4);
		}
		if (dat[71] >= 0 && dat[71] < opt[11].Length)
		{
			drawString_sub(app, string.Format(japan ? "難易度:{0}" : "Difficulty: {0}", opt[11][dat[71]]), x + 420, y + 38, 4);
		}
		for (i = 0; i < 4; i++)
		{
			drawString_sub(app, app.sav_tmp_dat_name[idx][i], x + 12 + i * 150, y + 68, 4);
		}
		// Play time laid out as draw_now_time, gold and coins as time_gold_draw.
		draw_ptn(app, 152, x + 420, y + 8);
		draw_kazu(app, dat[1], 1, x + 420 + 112 - KEY_DIR_23, y + 8);
		draw_ptn(app, 13, x + 420 + 112 - KEY_DIR_11, y + 8);
		draw_kazu(app, dat[2], 2, x + 420 + 112, y + 8);
		draw_ptn(app, 13, x + 420 + 112 + KEY_DIR_MOVE, y + 8);
		draw_kazu(app, dat[3], 2, x + 420 + 112 + KEY_DIR_23, y + 8);
		draw_ptn(app, 150, x + 12, y + 40);
		draw_kazu(app, sint_get(app, dat, 7), 1, x + 12 + 140, y + 40);
		if (dat[75] != 0)
		{
			draw_ptn(app, 151, x + 180, y + 40);
			draw_kazu(app, dat[74], 1, x + 180 + 140, y + 40);
		}
		if (idx == csr)
		{
			for (i = 0; i < 4; i++)
			{
				chr = dat[9 + i];
				if (chr >= 0 && chr < 4)
				{
					ply_stat_one_draw(app, i * (game_disp_width / 4), 370, chr, 10, idx);
				}
			}
		}
	}

	/// <summary>
	/// Carries out the request that the frame left in scr_hensu[6]: 1 back to the title (the
	/// "Return to title?" answer of the system menu, on the field or in battle), 6 the map change
	/// of a warp to worpMap (field × 4 + place, 207 the map in use) once the closing effect is
	/// over, 3 the warps -64 to -60 that end the game, which go to the screens after the ending
	/// (phase 50, then the clear save).
	/// </summary>
	private void game_end_chk(GameLib app)
	{
		int req = app.scr_hensu[6];
		if (req == 1)
		{
			app.scr_hensu[6] = 0;
			app.mnuFlg = 0;
			app.cptDrw = 0;
			// The title reloads the points, so a continue paid in this battle is saved first.
			if (app.btl_shouhi_agp_num != 0)
			{
				kakin_point_add(app, app.btl_shouhi_agp_num);
				app.btl_shouhi_agp_num = 0;
			}
			app.gamPha = 5;
			return;
		}
		if ((req != 3 && req != 6) || app.efe_wait_pha == 1)
		{
			return;
		}
		app.scr_hensu[6] = 0;
		if (req == 3)
		{
			app.mnuFlg = 0;
			app.gamPha = 50;
		}
		else if (app.gamPha != 11)
		{
			// A jump that already set phase 11 (world map jump) has chosen the map itself.
			if (app.worpMap != 207)
			{
				app.scr_hensu[267] = (short)((app.worpMap & 255) >> 2);
				app.scr_hensu[268] = (short)(app.worpMap & 3);
			}
			app.mnuFlg = 0;
			app.gamPha = 11;
		}
	}

	/// <summary>
	/// Row of a field and place in the map tables (map_ptn_chg_tbl, map_emy_chg_tbl), packed as
	/// mapNum is: field × 4 + place. Row 0 is the field map.
	/// </summary>
	private int map_idx_get(GameLib app, int map_num, int pla_num)
	{
		return (map_num << 2) + pla_num;
	}

	/// <summary>
	/// Records of the map in pack mbin{no}_ (entry as for the tiles in mbin_ and mbin1_, the
	/// enemies in mbin4_): a little-endian count, then size bytes each from any_buff[2]. Returns
	/// the count, at most max.
	/// </summary>
	private int map_rec_read(GameLib app, int no, int map_num, int pla_num, int size, int max)
	{
		short[] tbl = map_ptn_chg_tbl[map_idx_get(app, map_num, pla_num)];
		// A missing pack leaves read_buff as it was: with its header cleared it gives no records
		// rather than those of the last pack read.
		Array.Clear(app.read_buff, 0, tbl[1] * 4 + 8);
		int n = dataset_read_name(app, string.Format("mbin{0}_{1:D3}", no, tbl[0]), tbl[1], app.any_buff, 0);
		if (n < 2)
		{
			return 0;
		}
		return Math.Min((app.any_buff[0] & 0xff) + ((app.any_buff[1] & 0xff) << 8), Math.Min(max, (n - 2) / size));
	}

	/// <summary>
	/// Reads the map's scroll stop areas into scr_stop (pack mbin2_): x1, y1, x2, y2 in cells per
	/// area, x2 and y2 excluded, kept inside the map's limits. The field map's areas move with its
	/// 12-cell border. The area where the player will stand (continue or warp target) applies.
	/// </summary>
	private void map_stop_get(GameLib app, int map_num, int pla_num)
	{
		int ofs = map_idx_get(app, map_num, pla_num) == 0 ? 12 * app.map_cel_size : 0;
		int i, k, v;
		int cnt = map_rec_read(app, 2, map_num, pla_num, 4, app.scr_stop.Length);
		for (i = 0; i < cnt; i++)
		{
			for (k = 0; k < 4; k++)
			{
				v = (app.any_buff[2 + i * 4 + k] & 0xff) * app.map_cel_size + ofs;
				if ((k & 1) == 0)
				{
					v = Math.Max(app.scr_min_x, Math.Min(v, app.scr_max_x));
				}
				else
				{
					v = Math.Max(app.scr_min_y, Math.Min(v, app.scr_max_y));
				}
				app.scr_stop[i][k] = (short)v;
			}
		}
		app.scr_stop_cnt = (sbyte)cnt;
		int x = -1;
		int y = -1;
		if (app.continue_flg != 0)
		{
			x = app.scr_hensu[551];
			y = app.scr_hensu[552];
		}
		else if (app.worpFlg != 0 && app.worpPosX >= 0)
		{
			x = app.worpPosX;
			y = app.worpPosY;
		}
		map_stop_set(app, x, y);
		v2_scr_stop_set(app, 0, app.scr_min_x, app.scr_min_y, app.scr_max_x, app.scr_max_y);
	}

	/// <summary>
	/// Scroll limits for a view on (x, y): the stop area that holds it, or the whole map. An area
	/// narrower than the view is centred: map_stop_err_ofx shifts the drawing and the touch
	/// positions, and the limits keep the scroll at its left edge.
	/// </summary>
	private void map_stop_set(GameLib app, int x, int y)
	{
		int i;
		int min_x = 0;
		int min_y = 0;
		int max_x = app.map_size_x * app.map_cel_size;
		int max_y = app.map_size_y * app.map_cel_size;
		for (i = 0; i < app.scr_stop_cnt; i++)
		{
			short[] st = app.scr_stop[i];
			if (x >= st[0] && x < st[2] && y >= st[1] && y < st[3])
			{
				min_x = st[0];
				min_y = st[1];
				max_x = st[2];
				max_y = st[3];
				break;
			}
		}
		app.scr_min_x = min_x;
		app.scr_min_y = min_y;
		app.scr_max_x = max_x;
		app.scr_max_y = max_y;
		app.map_stop_err_flg = 0;
		app.map_stop_err_ofx = 0;
		if (max_x - min_x < app.scr_put_dot_size_x)
		{
			app.map_stop_err_flg = 1;
			app.map_stop_err_ofx = (short)((app.scr_put_dot_size_x - (max_x - min_x)) / 2);
			app.scr_max_x = min_x + app.scr_put_dot_size_x;
		}
	}

	/// <summary>
	/// Reads the map's own warps into map_worp (pack mbin3_): 10 bytes per warp as
	/// gameSystem.ScriptCommands.cs reads them (cell x, y, facing, size x, y, target x, y, -,
	/// target size x, y). They are made into warp characters once per map, so map_worp_make_flg
	/// starts over. On the field map the cells move with the 12-cell border.
	/// </summary>
	private void map_worp_get(GameLib app, int map_num, int pla_num)
	{
		int i, k;
		int ofs = map_idx_get(app, map_num, pla_num) == 0 ? 12 : 0;
		int cnt = map_rec_read(app, 3, map_num, pla_num, 10, app.map_worp.Length);
		for (i = 0; i < cnt; i++)
		{
			for (k = 0; k < 10; k++)
			{
				app.map_worp[i][k] = app.any_buff[2 + i * 10 + k];
				if (k == 0 || k == 1 || k == 5 || k == 6)
				{
					app.map_worp[i][k] = (sbyte)((app.map_worp[i][k] & 0xff) + ofs);
				}
			}
		}
		app.map_worp_cnt = (sbyte)cnt;
		app.map_worp_make_flg = 0;
	}

	/// <summary>
	/// One field frame after run_scr. The script's \G command waits with 246 = 2 and 247 = g
	/// (msg_game_set) until 246 is 1. It is taken once (246 becomes 3): by the shop the script
	/// built in 537, which select_shop_item ends so, else by a screen, which takes the input until
	/// it leaves with 246 = 1, 247 = 0. Screens, after the key window's list in
	/// gameSystem.TouchInputAndGameLoop.cs: 3 item input, 5 dojo, 6 point shop review, 7 arena, 8
	/// orb fusion, 9 point shop. Any other g is a battle against group p (519) on field f, as
	/// btl_main and paint_battle_exit read 246 and 247, whose end sets 246 to 1. Otherwise the
	/// scroll follows the view character and the map is drawn; cock_disp draws the cptDrw layers.
	/// </summary>
	private void paint_scr(GameLib app)
	{
		int i;
		int cnt = 0;
		int call = app.scr_hensu[247];
		bool screen = call == 3 || (call >= 5 && call <= 9);
		if (app.scr_hensu[246] == 2 && (app.scr_hensu[537] != 0 || !screen))
		{
			app.scr_hensu[246] = 3;
			if (app.scr_hensu[537] == 0)
			{
				app.gamPha = KEY_DIR_19;
			}
		}
		if (app.scr_hensu[246] == 2)
		{
			app.scr_hensu[246] = 3;
			app.selTyp = 0;
			app.selAsk = 0;
			app.selGrp = 0;
			app.selSys = 0;
			app.itemIdx = 0;
			app.itemIdxSta = 0;
			app.sftKeyChg = 4;
			app.sftKeyChg2 = 0;
			app.player_max = (sbyte)player_num_get(app);
			switch (call)
			{
			case 3:
				// As the item menu starts: the first tab, and it marked as opened.
				app.item_chg_sel = -1;
				item_list_make(app, 0);
				app.have_item_type_lock_chk[0] = 1;
				for (i = 1; i < 4; i++)
				{
					app.have_item_type_lock_chk[i] = 0;
				}
				drag_button_init(0, 1, 272, 79, app.have_item_list_max, 3, 2, null);
				break;
			case 5:
				app.selEqu = 0;
				for (i = 0; i < 4; i++)
				{
					app.doujyo_tenkan_wep_no[i] = 9999;
				}
				sel_ctrl_init(app, 0, 0, app.player_max + 1);
				break;
			case 6:
			case 9:
				// As phase 62 opens the shop; the review opens on its own row, as after a save.
				app.sftKeyChg = 3;
				kakin_sel_ctrl_init(app);
				if (call == 6)
				{
					app.selGrp = ITM_KAKIN_PHA_PT_REV;
					app.selSys = 1;
					app.sftKeyChg = 4;
				}
				break;
			case 7:
				// A fourth rank opens once nine records are set, as in TournamentControl.
				app.scr_hensu[KEY_DIR_6] = 0;
				for (i = 0; i < KEY_DIR_MOVE; i++)
				{
					if (app.scr_hensu[72 + i] != 0)
					{
						cnt++;
					}
				}
				sel_ctrl_init(app, 1, 0, cnt < 9 ? 3 : 4);
				break;
			case 8:
				// The orbs held, items 196 to 209, as orb_gousei_ctrl rebuilds the list.
				app.selCurPos = -1;
				app.gousei_kingaku = 0;
				app.gousei_kekka_item = -1;
				app.sftKeyChg = 3;
				app.have_item_list_max = 0;
				for (i = 196; i < 210; i++)
				{
					if (app.scr_flg[560 + i] > 0)
					{
						app.have_item_list[app.have_item_list_max++] = (short)i;
					}
				}
				drag_button_init(0, 1, 272, 79, app.have_item_list_max, 3, 2, null);
				break;
			}
		}
		if (app.scr_hensu[246] == 3 && app.scr_hensu[537] != 0)
		{
			select_shop_item(app, app.scr_hensu[537]);
		}
		if (app.scr_hensu[246] != 3 || app.scr_hensu[537] != 0)
		{
			call = 0;
		}
		switch (call)
		{
		case 3:
			item_chk_ctrl(app);
			break;
		case 5:
			DojoControl(app);
			break;
		case 6:
		case 9:
			kakin_chk_ctrl(app);
			break;
		case 7:
			TournamentControl(app);
			break;
		case 8:
			orb_gousei_ctrl(app);
			break;
		default:
			// The field itself, as under a dialog; the main menu alone leaves it in view around
			// its windows (run_scr keeps map_rewrite_flg set for it).
			if (app.gamPha == KEY_DIR_0 && app.scr_hensu[537] == 0)
			{
				if (app.mnuFlg == 0)
				{
					scroll_map(app, app.gchr_x[app.v2_scr_chr] + KEY_DIR_27 / 2, app.gchr_y[app.v2_scr_chr] + KEY_DIR_27 / 2);
					app.v2_scr_x[app.v2_scr_idx] = app.scr_x;
					app.v2_scr_y[app.v2_scr_idx] = app.scr_y;
					app.v2_mini_scr_x[app.v2_scr_idx] = app.mini_scr_x;
					app.v2_mini_scr_y[app.v2_scr_idx] = app.mini_scr_y;
				}
				if ((app.mnuFlg == 0 || app.mnuFlg == KEY_DIR_19) && app.map_rewrite_flg != 0)
				{
					v2_ctrl_draw(app);
				}
			}
			break;
		}
		cock_disp(app);
	}

	/// <summary>
	/// Row of the quest list (set_quest_list) holding the first quest in progress, or -1.
	/// </summary>
	private int get_top_quest_no(GameLib app)
	{
		return get_quest_no_end_num(app, 0, -1, 1);
	}
}
