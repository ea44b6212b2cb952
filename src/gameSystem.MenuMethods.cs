public partial class gameSystem
{
	/// <summary>
	/// Field main menu (mnuFlg KEY_DIR_19), the state menu_ctrl keeps: six commands in a 3 x 2 grid
	/// (selMnu, touch keys KEY_DIR_10 + i), then the party strip for picking a member while
	/// show_chr_sel is set (party_stat_draw registers those keys). ofs_x shifts the layout; no touch
	/// areas are added while the prompt layer (USER_KEY_BUTTON_MAX) is in flg.
	/// </summary>
	private void menu_main_draw(GameLib app, int ofs_x, int flg)
	{
		string[] mn = new string[] { "アイテム", "スキル", "装\u3000備", "ステータス", "隊\u3000列", "システム" };
		string[] mj = new string[] { "Item", "Skill", "Equipment", "Status", "Formation", "System" };
		int i, x, y, type;
		int bx = (game_disp_width - 640) / 2 + ofs_x;
		// The same column spread as the system icon grid.
		int mx = (game_disp_width - 640) / 2 / 2;
		window_draw(app, bx + 159, 0, 322, KEY_DIR_SC_UP, 128);
		__setColor(app, 16777215);
		setHutiColor(app, 0);
		drawString_sub(app, japan ? "メニュー" : "Menu", bx + 171, 10, 4);
		draw_now_time(app, bx + 313, 14);
		for (i = 0; i < 6; i++)
		{
			x = bx + 2 + i % 3 * (217 + mx) - mx;
			y = 81 + i / 3 * 102;
			window_draw(app, x, y, 203, 81, 2097152);
			__setColor(app, 16777215);
			type = 1;
			if (i == app.selMnu)
			{
				// While a member is picked for the command, its cursor stays in the locked style.
				cur_disp(app, x + 4, y + 4, 195, 73, app.show_chr_sel != 0 ? 1 : 0);
				__setColor(app, 16776960);
				setHutiColor(app, 0);
				type |= 4;
			}
			drawString_sub(app, japan ? mn[i] : mj[i], x + 101, y + 26, type);
			if (app.show_chr_sel == 0 && (flg & USER_KEY_BUTTON_MAX) == 0)
			{
				sys_key_req(KEY_DIR_10 + i, x, y, 203, 81, 1, 2);
			}
		}
		party_stat_draw(app, app.show_chr_sel != 0 ? app.show_chr : -1, -1, 0, app.selMnu, 0);
		// Money as on the system screen: the second currency only past progress 160 or with 667.
		i = 60;
		if (app.scr_hensu[KEY_DIR_7] >= 160 || app.scr_hensu[667] != 0)
		{
			draw_ptn(app, 151, bx + 364, KEY_DIR_ANA_ALL4);
			draw_kazu(app, app.scr_hensu[224], 1, bx + 456, KEY_DIR_ANA_ALL4);
			i = 0;
		}
		draw_ptn(app, 150, bx + 177 + i, KEY_DIR_ANA_ALL4);
		draw_kazu(app, sint_get(app, app.scr_hensu, 242), 1, bx + 315 + i, KEY_DIR_ANA_ALL4);
	}

	/// <summary>
	/// Shop cell of one party member for a weapon (slot 0) or armour (slot 2): the member, and the
	/// attack or defence change the item would give against the one in soubi_idx_tbl[slot]. A
	/// member who cannot equip it is drawn dimmed with no figure.
	/// </summary>
	private void soubi_para_draw(GameLib app, int chr, int item, int x, int y, int slot)
	{
		int ptn = btl_ptn_start[chr];
		int px = x + game_disp_width / 4 - KEY_DIR_26 - ptn_senter_point[(ptn - 452) << 1];
		int py = game_disp_height - KEY_DIR_7 - ptn_senter_point[((ptn - 452) << 1) + 1];
		int cx = x + game_disp_width / 8;
		if ((item_dat_tbl[item][3] & (1 << chr)) == 0)
		{
			draw_ptn_sub2(app, ptn, px, py, 100, 100, 0, 100, KEY_DIR_ANA_ALL, 0, 0, 0, 0, 0, -1);
			return;
		}
		draw_ptn(app, ptn, px, py);
		int now = app.scr_hensu[soubi_idx_tbl[slot] + chr];
		int nowPower, newPower;
		// Both checks give 0 outside their id range, so an empty slot (-1) counts as 0.
		if (slot == 0)
		{
			nowPower = wep_atk_chg_chk(app, chr, now);
			newPower = wep_atk_chg_chk(app, chr, item);
		}
		else
		{
			nowPower = amr_def_chg_chk(app, chr, now);
			newPower = amr_def_chg_chk(app, chr, item);
		}
		__setColor(app, 16777215);
		setHutiColor(app, 0);
		if (item == now)
		{
			drawString_sub(app, japan ? "装備中" : "E", cx, y, 5);
			return;
		}
		// Sign colour as on the equipment screen: 1 when the stat drops, 2 when it rises.
		int type = 0;
		if (newPower < nowPower)
		{
			type = 1;
			draw_ptn(app, 253, cx - 60, y + app.curTim);
		}
		else if (newPower > nowPower)
		{
			type = 2;
			draw_ptn(app, 252, cx - 60, y - app.curTim);
		}
		kigou_num_draw(app, newPower - nowPower, cx + 40, y, 4, type);
	}

	/// <summary>
	/// Training hall (DojoControl). selEqu 0: one row per member with the equipped weapon and the
	/// source weapon whose level moves onto it (doujyo_tenkan_wep_no, 9999 none), then the execute
	/// row (index player_max) with the fee of 6 gold per level point; selSys 1 asks, selSys 2 shows
	/// the result. selEqu 1: the source list of member selGrp.
	/// </summary>
	private void doujyou_menu_draw(GameLib app)
	{
		int idx, chr, wepNo, src, x, y, type;
		int cost = 0;
		int bx = (game_disp_width - 640) / 2;
		hall_head_draw(app, japan ? "道\u3000場" : "Dojo");
		if (app.selEqu != 0)
		{
			// item_list_draw's level-transfer rows take the member from show_chr.
			app.show_chr = (sbyte)app.selGrp;
			chr = app.scr_hensu[269 + app.selGrp];
			wepNo = app.scr_hensu[330 + chr];
			window_line_draw(app, 0, 75, game_disp_width);
			x = get_ptn_width(app, 276);
			draw_ptn(app, 276, (game_disp_width - x) / 2, 75);
			__setColor(app, 16777215);
			_drawString(string.Format(japan ? "現在装備:{0}" : "Current equipment: {0}", japan ? item_nam_tbl[wepNo] : e_item_nam_tbl[wepNo]), bx + 66, KEY_DIR_SHARP);
			jyukuren_gauge_draw(app, get_wep_jyukuren(app, wepNo), bx + 454 - 2, KEY_DIR_MAX, 70, 0);
			drag_area_set(0, bx + KEY_DIR_ANA_ALL2, KEY_DIR_22, 544, 416, key_area_tbl2, 0, KEY_DIR_ANA_ALL);
			item_list_draw(app, bx + KEY_DIR_ANA_ALL2, 85, 266, 74, 272, 79, app.have_item_list, japan ? item_nam_tbl : e_item_nam_tbl, ref app.itemIdxSta, 8, app.have_item_list_max, 2, app.itemIdx, -1, 8, -1);
			draw_item_bar_sub(app, bx + 2 + 612, 101, app.itemIdxSta, 4, app.have_item_list_max, 2, 258);
			src = app.have_item_list[app.itemIdx];
			__setColor(app, 16777215);
			if (src == 9999)
			{
				_drawString(japan ? "愛着度の転移を行わない" : "Do not transfer weapon level", bx + KEY_DIR_4 + 75, 412);
			}
			else
			{
				_drawString((japan ? item_setumei_tbl : e_item_setumei_tbl)[src << 1], bx + KEY_DIR_4 + 75, 412);
				_drawString(get_pname_chg(app, (japan ? item_setumei_tbl : e_item_setumei_tbl)[(src << 1) + 1]), bx + KEY_DIR_4 + 75, 444);
			}
			return;
		}
		for (idx = 0; idx < app.player_max; idx++)
		{
			if (app.doujyo_tenkan_wep_no[idx] != 9999)
			{
				cost += get_wep_jyukuren(app, app.doujyo_tenkan_wep_no[idx]) * 6;
			}
		}
		for (idx = 0; idx <= app.player_max; idx++)
		{
			x = bx + 10;
			y = 52 + idx * 68;
			window_draw(app, x, y, 620, 64, 2097152);
			__setColor(app, 16777215);
			type = 0;
			if (idx == app.selGrp)
			{
				cur_disp(app, x + 4, y + 4, 612, 56, app.selSys == 0 ? 0 : 1);
				__setColor(app, 16776960);
				setHutiColor(app, 0);
				type = 4;
			}
			if (app.selSys == 0)
			{
				sys_key_req(KEY_DIR_10 + idx, x, y, 620, 64, 1, 2);
			}
			if (idx == app.player_max)
			{
				// Greyed as DojoControl refuses it: no transfer set, or too little gold.
				if (cost == 0 || sint_get(app, app.scr_hensu, 242) < cost)
				{
					__setColor(app, 9737364);
					type = 0;
				}
				drawString_sub(app, japan ? "実\u3000行" : "Execute", x + 310, y + 18, type | 1);
				draw_kazu(app, cost, 1, x + 580, y + 18);
				draw_ptn(app, 270, x + 593, y + 22);
				break;
			}
			chr = app.scr_hensu[269 + idx];
			wepNo = app.scr_hensu[330 + chr];
			src = app.doujyo_tenkan_wep_no[idx];
			draw_ptn(app, 187 + chr, x + 11, y + 11);
			// No weapon, or one at the maximum level, takes no transfer.
			if (wepNo == -1 || get_wep_jyukuren(app, wepNo) >= 9999)
			{
				__setColor(app, 9737364);
				type = 0;
			}
			if (wepNo >= 0)
			{
				drawString_sub(app, japan ? item_nam_tbl[wepNo] : e_item_nam_tbl[wepNo], x + 60, y + 6, type);
				jyukuren_gauge_draw(app, get_wep_jyukuren(app, wepNo), x + 380, y + 10, 70, 0);
			}
			else
			{
				drawString_sub(app, "----------------", x + 60, y + 6, type);
			}
			if (src != 9999)
			{
				__setColor(app, 16777215);
				drawString_sub(app, "←" + (japan ? item_nam_tbl[src] : e_item_nam_tbl[src]), x + 60, y + 34, 0);
				draw_kazu(app, get_wep_jyukuren(app, src) * 6, 1, x + 580, y + 34);
				draw_ptn(app, 270, x + 593, y + 38);
			}
		}
		__setColor(app, 16777215);
		if (app.selGrp < app.player_max)
		{
			_drawString(japan ? "愛着度を移す武器を選んでください。" : "Select a weapon to take its level from.", bx + KEY_DIR_4 + 75, 412);
		}
		else
		{
			_drawString(japan ? "選んだ武器の愛着度を転移します。" : "Transfers the levels of the chosen weapons.", bx + KEY_DIR_4 + 75, 412);
		}
		_drawString(japan ? "費用は愛着度1Pにつき6Gです。" : "The fee is 6G per level point.", bx + KEY_DIR_4 + 75, 444);
		if (app.selSys == 1)
		{
			hall_msg_draw(app, string.Format(japan ? "{0}Gで愛着度を転移しますか？" : "Transfer the levels for {0}G?", cost), true);
		}
		else if (app.selSys == 2)
		{
			hall_msg_draw(app, japan ? "愛着度を転移しました！" : "Weapon levels transferred!", false);
		}
	}

	/// <summary>
	/// Arena entry (TournamentControl). selSys 0: the ranks with their fee, greyed until all three
	/// rules of the rank before are cleared (scr_flg from KEY_ALL_WORK_IDX), a fourth once nine
	/// records (scr_hensu 72 on) are set. selSys 1: the three rules of rank selGrp with prize and
	/// record, cursor scr_hensu[KEY_DIR_6]; selSys 2 asks for the fee. selTyp 1: too little gold.
	/// </summary>
	private void tougijyou_menu_draw(GameLib app)
	{
		int idx, k, n, x, y, type, rankMax;
		int bx = (game_disp_width - 640) / 2;
		hall_head_draw(app, japan ? "闘技場" : "Arena");
		n = 0;
		for (idx = 0; idx < KEY_DIR_MOVE; idx++)
		{
			if (app.scr_hensu[72 + idx] != 0)
			{
				n++;
			}
		}
		rankMax = n < 9 ? 3 : 4;
		for (idx = 0; idx < (app.selSys == 0 ? rankMax : 3); idx++)
		{
			x = bx + 10;
			y = 60 + idx * 80;
			window_draw(app, x, y, 620, 72, 2097152);
			__setColor(app, 16777215);
			type = 0;
			if (idx == (app.selSys == 0 ? app.selGrp : app.scr_hensu[KEY_DIR_6]))
			{
				cur_disp(app, x + 4, y + 4, 612, 64, app.selSys == 2 ? 1 : 0);
				__setColor(app, 16776960);
				setHutiColor(app, 0);
				type = 4;
			}
			if (app.selSys < 2 && app.selTyp == 0)
			{
				sys_key_req(KEY_DIR_10 + idx, x, y, 620, 72, 1, 2);
			}
			if (app.selSys == 0)
			{
				n = 0;
				for (k = 0; k < 3; k++)
				{
					if (app.scr_flg[KEY_ALL_WORK_IDX + idx * 3 + k] != 0)
					{
						n++;
					}
				}
				// Open as in TournamentControl: rank 0, or every rule of the rank before cleared.
				if (idx != 0 && (app.scr_flg[KEY_ALL_WORK_IDX + (idx - 1) * 3] == 0 || app.scr_flg[KEY_ALL_WORK_IDX + (idx - 1) * 3 + 1] == 0 || app.scr_flg[KEY_ALL_WORK_IDX + (idx - 1) * 3 + 2] == 0))
				{
					__setColor(app, 9737364);
					type = 0;
				}
				drawString_sub(app, string.Format(japan ? "ランク{0}" : "Rank {0}", idx + 1), x + 40, y + 20, type);
				drawString_sub(app, string.Format(japan ? "クリア {0}/3" : "Cleared {0}/3", n), x + 240, y + 20, type);
				draw_kazu(app, tougijyou_sankahi_list[idx], 1, x + 580, y + 20);
				draw_ptn(app, 270, x + 593, y + 24);
			}
			else
			{
				n = app.selGrp * 3 + idx;
				drawString_sub(app, japan ? tougijyou_jyouken_list[n] : e_tougijyou_jyouken_list[n], x + 20, y + 8, type);
				drawString_sub(app, (japan ? "賞品:" : "Prize: ") + (japan ? tougijyou_shouhin_list[n] : e_tougijyou_shouhin_list[n]), x + 20, y + 38, type);
				if (app.scr_flg[KEY_ALL_WORK_IDX + n] != 0)
				{
					drawString_sub(app, japan ? "クリア済" : "Cleared", x + 560, y + 8, type | 1);
				}
				draw_kazu(app, app.scr_hensu[72 + n], 1, x + 600, y + 38);
			}
		}
		__setColor(app, 16777215);
		_drawString(string.Format(japan ? "参加費:{0}G" : "Entry fee: {0}G", tougijyou_sankahi_list[app.selGrp]), bx + KEY_DIR_4 + 75, 412);
		if (app.selTyp != 0)
		{
			hall_msg_draw(app, japan ? "所持金が足りません!" : "Not enough money!", false);
		}
		else if (app.selSys == 2)
		{
			hall_msg_draw(app, string.Format(japan ? "参加費{0}Gを支払いますか？" : "Pay the {0}G entry fee?", tougijyou_sankahi_list[app.selGrp]), true);
		}
	}

	// Backdrop, title window, help band and gold of the dojo and arena screens.
	private void hall_head_draw(GameLib app, string title)
	{
		int bx = (game_disp_width - 640) / 2;
		_drawImageNum(app, KEY_DIR_23, -((852 - game_disp_width) / 2), 0);
		window_draw(app, bx + 159, 0, 322, KEY_DIR_SC_UP, 128);
		gradation(app, 4, 404, game_disp_width - 8, 72, 4950347, 1915420);
		window_draw(app, 0, 400, game_disp_width, 80, 8);
		__setColor(app, 16777215);
		setHutiColor(app, 0);
		drawString_sub(app, title, bx + 171, 10, 4);
		draw_ptn(app, 150, bx + 159 + 162, 14);
		draw_kazu(app, sint_get(app, app.scr_hensu, 242), 1, bx + 159 + 302, 14);
	}

	// The darkened message band over those screens: a yes/no question on selAsk, or a notice that
	// a touch anywhere (KEY_DIR_10) closes.
	private void hall_msg_draw(GameLib app, string msg, bool ask)
	{
		fillRectPoly(0, 0, 0, game_disp_width, game_disp_height, 0, 1);
		window_draw(app, 0, 189, game_disp_width, 103, 128);
		__setColor(app, 16777215);
		if (ask)
		{
			drawStringCenter(msg, game_disp_width / 2, 201);
			yes_no_window(app, (game_disp_width - 640) / 2 + 91, 232, app.selAsk, 0);
			return;
		}
		drawStringCenter(msg, game_disp_width / 2, 228);
		draw_ptn(app, 253, game_disp_width - KEY_DIR_15, 262 + app.curTim);
		sys_key_req(KEY_DIR_10, 0, 0, game_disp_width, game_disp_height, 1, 2);
	}

	// Cursor of the point shop's top menu at selGrp over the rows kakin_menu_draw shows: three, and
	// the review row (ITM_KAKIN_PHA_PT_REV) too while crack_flg is 0.
	private void kakin_sel_ctrl_init(GameLib app)
	{
		int max = 3;
		if (crack_flg == 0)
		{
			max = ITM_KAKIN_PHA_PT_REV + 1;
		}
		sel_ctrl_init(app, 1, app.selGrp, max);
	}
}
