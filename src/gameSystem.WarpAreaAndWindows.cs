public partial class gameSystem
{
	/// <summary>
	/// Warps player character 0 to a chip position and facing. When efe_wait_pha is 1, it only
	/// stores the target in the efe_wait_worp_* fields and returns, leaving the actual move for
	/// later. q_save_flg is set before that check, so it is raised even on a deferred warp whenever
	/// scr_hensu[230] is zero.
	/// </summary>
	void chara_worp(GameLib app, short chipx, short chipy, sbyte muki)
	{
		if (app.scr_hensu[230] == 0)
		{
			app.q_save_flg = true;
		}
		if (app.efe_wait_pha == 1)
		{
			app.efe_wait_worp_x = (short)(chipx);
			app.efe_wait_worp_y = (short)(chipy);
			app.efe_wait_worp_muki = (sbyte)(muki);
			return;
		}
		// The chained assignments make the object position and the current position the same
		// value, and the scroll origin below is then copied from that position.
		app.gchr_object_x[0] = app.gchr_x[0] = (short)(chipx);
		app.gchr_object_y[0] = app.gchr_y[0] = (short)(chipy);
		app.scr_x = (short)(app.gchr_x[0]);
		app.scr_y = (short)(app.gchr_y[0]);
		app.gchr_muki[0] = app.gchr_move_muki[0] = (sbyte)(muki);
		char_view_change(app, 0);
		app.player_walk_end_flg = (sbyte)0;
		app.map_rewrite_flg = (sbyte)1;
		// Clearing this flag turns off the main scroll view test in chk_scr_area until something
		// sets it again.
		app.scr_flg[KEY_DIR_0] = (sbyte)0;
		ply_next_pos_init(app);
		// The event under the new position is looked up only once ply_make_end_flg is true;
		// otherwise ply_atr_now_eve keeps its old value.
		if (app.ply_make_end_flg)
		{
			app.ply_atr_now_eve = (sbyte)(talk_chk(app, app.gchr_x[0], app.gchr_y[0], app.gchr_muki[0], 0));
		}
	}
	void worp_pos_para_set(GameLib app)
	{
		// Fills the make parameters in the order x, y, facing, with makParCnt matching the three
		// entries written.
		app.makParCnt = 3;
		app.makParDat[0] = app.gchr_make_x[0];
		app.makParDat[1] = app.gchr_make_y[0];
		app.makParDat[2] = app.gchr_make_muki[0];
	}

	/// <summary>
	/// Returns true when character num's box at x,y overlaps any sub view or the main view, with
	/// each view widened on every side by ofs plus KEY_DIR_27. The comparisons are strict, so a box
	/// that only touches the widened edge does not count.
	/// </summary>
	bool chk_scr_area(GameLib app, int num, int x, int y, int ofs)
	{
		int i;
		int cx;
		int cy;
		cx = app.gchr_atr_size_x[num];
		cy = app.gchr_atr_size_y[num];
		// Only the x size is tested; a non-positive width replaces both sizes with a KEY_DIR_27
		// square.
		if (cx <= 0)
		{
			cx = cy = KEY_DIR_27;
		}
		// The bound is inclusive, so scr_hensu[542] = 2 checks views 0, 1 and 2, and a negative
		// value checks none.
		for (i = 0; (i <= app.scr_hensu[542]); i++)
		{
			if ((((x + cx) > ((app.v2_scr_x[i] - ofs) - KEY_DIR_27))
				&& (x < ((app.v2_scr_x[i] + ofs) + app.v2_scr_put_dot_size_x[i] + KEY_DIR_27))))
			{
				if ((((y + cy) > ((app.v2_scr_y[i] - ofs) - KEY_DIR_27))
					&& (y < ((app.v2_scr_y[i] + ofs) + app.v2_scr_put_dot_size_y[i] + KEY_DIR_27))))
				{
					return (true);
				}
			}
		}
		// The main scroll view is tested only while scr_flg[KEY_DIR_0] is set. Both horizontal
		// edges come from scr_x, while both vertical edges come from scr_y.
		if ((((app.scr_flg[KEY_DIR_0] != 0)
			&& ((x + cx) > ((app.scr_x - ofs) - KEY_DIR_27)))
			&& (x < ((app.scr_x + ofs) + app.scr_put_dot_size_x + KEY_DIR_27))))
		{
			if ((((y + cy) > ((app.scr_y - ofs) - KEY_DIR_27))
				&& (y < ((app.scr_y + ofs) + app.scr_put_dot_size_y + KEY_DIR_27)))) 
			{
				return (true);
			}
		}
		return (false);
	}

	void menu_bup_get(GameLib app)
	{
		// Sets the flag and loads four bup pattern sets into the same four slots that
		// menu_bup_clear deletes. Slot 4 is deleted here and is not reloaded by the clear.
		app.bup_get_flg = true;
		image_delete(app, 4);
		image_ptn_set_name(app, "bup", KEY_DIR_30, bup_all_ptn, 534, 0, 128);
		image_ptn_set_name(app, "bup", KEY_DIR_31, bup_all1_ptn, 541, 1, 128);
		image_ptn_set_name(app, "bup", KEY_DIR_SC_UP, bup_all2_ptn, 548, 2, 128);
		image_ptn_set_name(app, "bup", KEY_DIR_SC_DN, bup_all3_ptn, 555, 3, 128);
	}

	void menu_bup_clear(GameLib app)
	{
		app.bup_get_flg = false;
		image_delete(app, KEY_DIR_30);
		image_delete(app, KEY_DIR_31);
		image_delete(app, KEY_DIR_SC_UP);
		image_delete(app, KEY_DIR_SC_DN);
	}

	void window_line_draw(GameLib app, int x, int y, int wh)
	{
		int cen_pt = 1260;
		// Stretches the four-value pattern at all_ptn[1260..1263] horizontally to wh * 10 percent,
		// for example wh 40 gives 400, while keeping the vertical scale at 100.
		SprReqSub(
			all_img[app.all_idx[315]],
			x,
			y,
			app.all_ptn[cen_pt + 0],
			app.all_ptn[cen_pt + 1],
			app.all_ptn[cen_pt + 2],
			app.all_ptn[cen_pt + 3],
			0,
			0,
			wh * 100 / 10,
			100,
			0,
			-1,
			0,
			100,
			100);
		return;
	}

	void window_back_fill_draw(GameLib app, int x, int y, int wh, int ht)
	{
		int cen_pt = 1284;
		// Both axes scale by half the size in percent, for example wh 6 and ht 4 give 300 and 200.
		SprReqSub(
			all_img[app.all_idx[321]],
			x,
			y,
			app.all_ptn[cen_pt + 0],
			app.all_ptn[cen_pt + 1],
			app.all_ptn[cen_pt + 2],
			app.all_ptn[cen_pt + 3],
			0,
			0,
			wh * 100 / 2,
			ht * 100 / 2,
			0,
			-1,
			0,
			100,
			100);
	}

	void window_draw(GameLib app, int x, int y, int wh, int ht, int mode)
	{
		float zr;
		// Mode bits are tested in this order and only the first matching branch runs, so mode 4
		// wins over every other bit.
		if ((mode & 4) != 0)
		{
			window_draw_sub(app, x, y, wh, ht, (0x20000 | 1));
		}
		else if ((mode & (1 << 27)) != 0)
		{
			window_draw_sub(app, x, y, wh, ht, (0x20000 | 0x8000));
		}
		else if ((mode & 0x10038) != 0)
		{
			// Mode 0x8000 falls through to the 0x106080C0 branch. There window_draw_sub gets
			// 0x8000 | 0x20000 | 0x40000, which draws lines and side bars but skips its gradation
			// because bit 15 is set. The interior is then filled here, inset by 2 on each side.
			window_draw(app, x, y, wh, ht, 0x8000);
			if ((mode & KEY_DIR_3) != 0)
			{
				cur_disp(app, (x + 2), (y + 2), (wh - 4), (ht - 4), 1);
			}
			else if ((mode & KEY_DIR_19) != 0)
			{
				cur_disp(app, (x + 2), (y + 2), (wh - 4), (ht - 4), 0);
			}
			else if ((mode & (0x10000 | 2)) != 0)
			{
				gradation(app, (x + 2), (y + 2), (wh - 4), (ht - 4), 0x4b894b, 0x1d3a1c);
			}
			// Bit 2 is not in the 0x10038 mask, so it only affects this corner choice when another
			// bit has already selected the branch.
			if ((mode & 2) != 0)
			{
				draw_ptn(app, 274, x, y);
			}
			else
			{
				draw_ptn(app, 275, x, y);
			}
		}
		else if ((mode & 0x106080C0) != 0)
		{
			window_draw_sub(app, x, y, wh, ht, mode | 0x20000 | 0x40000);
		}
		else if ((mode & 0x1800) != 0)
		{
			// Draws a one-pixel bevel: the first colour on the top and left edges, the second on
			// the bottom and right, and the third only on the bottom-left and top-right corner
			// pixels. The interior is filled inset by 1.
			__setColor(app, (int)(0x00a5d3db));
			_drawLine(
				x,
				y,
				x + wh - 2,
				y);
			_drawLine(
				x,
				y + 1,
				x,
				y + ht - 2);
			__setColor(app, (int)(0x000d2218));
			_drawLine(
				x + 1,
				y + ht - 1,
				x + wh - 1,
				y + ht - 1);
			_drawLine(
				x + wh - 1,
				y + 1,
				x + wh - 1,
				y + ht - 2);
			__setColor(app, (int)(0x00579f9d));
			_drawLine(
				x,
				y + ht - 1,
				x,
				y + ht - 1);
			_drawLine(
				x + wh - 1,
				y,
				x + wh - 1,
				y);
			if ((mode & 0x1000) != 0)
			{
				cur_disp(app, (x + 1), (y + 1), (wh - 2), (ht - 2), 0);
			}
			else
			{
				gradation(app, (x + 1), (y + 1), (wh - 2), (ht - 2), 0x5da9a8, 0x2e524a);
			}
		}
		else if ((mode & 0x100) != 0)
		{
			window_draw(app, x, y, wh, ht, 0x8000);
			gradation(app, (x + 2), (y + 2), (wh - 4), (ht - 4), 0x5da9a8, 0x2e524a);
		}
		else if ((mode & 0x2000) != 0)
		{
			__setColor(app, (int)(0x00193524));
			_fillRect(
				x,
				y,
				wh,
				ht);
		}
		else if ((mode & (1 << 23)) != 0)
		{
			// zr is wh divided by the pattern width, for example 200 over 100 gives 2.0, and is
			// nudged just above the exact ratio before the horizontal stretch.
			zr = ((float)wh / (float)get_ptn_width(app, 335));
			zr += 0.00009f;
			draw_ptn_sub2F(app, 335, x, y, zr, 1f, 0, 100, 100, 0, 0, 0, 0, 0, 0);
		}
		else if ((mode & (1 << 24)) != 0)
		{
			zr = ((float)wh / (float)get_ptn_width(app, 336));
			zr += 0.00009f;
			draw_ptn_sub2F(app, 336, x, y, zr, 1f, 0, 100, 100, 0, 0, 0, 0, 0, 0);
		}
		else if ((mode & (1 << 25)) != 0)
		{
			zr = ((float)wh / (float)get_ptn_width(app, 338));
			zr += 0.00009f;
			draw_ptn_sub2F(app, 338, x, y, zr, 1f, 0, 100, 100, 0, 0, 0, 0, 0, 0);
		}
	}
	void window_draw_sub(GameLib app, int x, int y, int wh, int ht, int mode)
	{
		int i;
		int w;
		int tix = 0;
		int[] pta = {276, 277, 278, -1};
		int ofx;
		int ofy;
		int wex;
		int we4;
		ofx = ofy = 0;
		// Bit 17 insets the fill by 4 vertically and bit 18 by 4 horizontally on both sides, so wh
		// 100 gives a fill of width 92 starting at x + 4.
		if ((mode & (1 << 17)) != 0)
		{
			ofy = 4;
		}
		wex = we4 = 0;
		if ((mode & ((1 << 22) | (1 << 21))) != 0)
		{
			wex = 7;
			we4 = 8;
		}
		if ((mode & (1 << 18)) != 0)
		{
			ofx = 4;
		}
		if ((mode & ((1 << 22) | 1)) != 0)
		{
			gradation(app, (x + ofx), (y + ofy), (wh - (ofx * 2)), (ht - (ofy * 2)), 0x498949, 0x193b19);
		}
		else if ((mode & (1 << 19)) != 0)
		{
			gradation(app, (x + ofx), (y + ofy), (wh - (ofx * 2)), (ht - (ofy * 2)), 0xFF3636, 0x9F0000);
		}
		else if ((mode & ((1 << 28) | (1 << 15))) == 0)
		{
			gradation(app, (x + ofx), (y + ofy), (wh - (ofx * 2)), (ht - (ofy * 2)), 0x399ae5, 0x212b6d);
		}
		if (((mode & (1 << 17)) != 0) && ((mode & (1 << 28)) == 0))
		{
			window_line_draw(app, (x + wex), y, (wh - (wex * 2)));
			window_line_draw(app, (x + wex), (y + ht - 4), (wh - (wex * 2)));
			// Walks the -1-terminated list and centres the first pattern whose width fits within
			// wh on the top and bottom lines. If none fits, no pattern is drawn.
			for (i = 0; (pta[i] != -1); i++)
			{
				tix = pta[i];
				w = get_ptn_width(app, tix);
				if (wh >= w)
				{
					draw_ptn(app, tix, (x + ((wh - w) / 2)), y);
					draw_ptn(app, tix, (x + ((wh - w) / 2)), (y + ht - 4));
					break;
				}
			}
		}
		if ((mode & (1 << 18)) != 0)
		{
			__setColor(app, 0xE8B506);
			if (we4 != 0)
			{
				// Side bars are 2 pixels wide: gold at the outer edges and black just inside. With
				// we4 = 8 both start at y + 8 and have height ht - 16. Otherwise, for ht 40, the
				// outer bars are 36 tall and the inner bars 34.
				_fillRect(x, (y + 2 + we4 - 2), 2, (ht - 4 - ((we4 * 2) - 4)));
				_fillRect((x + wh - 2), (y + 2 + we4 - 2), 2, (ht - 4 - ((we4 * 2) - 4)));
				__setColor(app, 0);
				_fillRect((x + 2), (y + 2 + we4 - 2), 2, (ht - 6 - ((we4 * 2) - 6)));
				_fillRect((x + wh - 4), (y + 2 + we4 - 2), 2, (ht - 6 - ((we4 * 2) - 6)));
			}
			else
			{
				_fillRect(x, (y + 2), 2, (ht - 4));
				_fillRect((x + wh - 2), (y + 2), 2, (ht - 4));
				__setColor(app, 0);
				_fillRect((x + 2), (y + 2), 2, (ht - 6));
				_fillRect((x + wh - 4), (y + 2), 2, (ht - 6));
			}
		}
		if ((mode & (1 << 20)) != 0)
		{
			draw_ptn(app, 274, x, y);
		}
		else if ((mode & (1 << 7)) != 0)
		{
			if ((mode & 2) != 0)
			{
				draw_ptn(app, 274, x, y);
			}
			else
			{
				draw_ptn(app, 275, x, y);
			}
		}
		else if ((mode & ((1 << 22) | (1 << 21))) != 0)
		{
			// The four corner patterns sit at offsets 7 and 8 from the right and bottom, matching
			// the wex and we4 insets of the lines and bars.
			draw_ptn(app, 311, x, y);
			draw_ptn(app, 312, (x + wh - 7), y);
			draw_ptn(app, 313, x, (y + ht - 8));
			draw_ptn(app, 314, (x + wh - 7), (y + ht - 8));
		}
	}

	void name_window_draw(GameLib app, int x, int y, int wh, int ht)
	{
		// Mode 128 reaches window_draw_sub with bits 17 and 18 added, giving a blue gradation,
		// lines, side bars and corner pattern 275.
		window_draw(app, x, y, wh, ht, 128);
	}

	void char_font_set(GameLib app, int flg)
	{
		int i;
		// Each flg bit loads an independent group of patterns, so several groups can be loaded in
		// one call.
		if ((flg & 1) != 0)
		{
			image_ptn_set_name(app, "set", 6, sys00_ptn, 0, 0, 128);

			image_ptn_setE(app, "set", KEY_DIR_23, null, (-1), 3, 128);

			app.map_put_size_x = (short)(map_put_sizex);
			app.map_put_size_y = KEY_DIR_11;
			app.map_cel_size = KEY_DIR_7;
			app.map_cel_line_x = KEY_DIR_12;
			mov_yuka_chk_init(app);

			map_png_set(app, map_png_tbl[1][0]);

			// cut_cen_data_flg and cut_cen_idx are set immediately before the pattern loads and
			// the flag is cleared after them, bracketing those calls.
			app.cut_cen_data_flg = true;
			app.cut_cen_idx = 264;
			image_ptn_set_name(app, "set", KEY_DIR_16, maho01_ptn, 504, KEY_DIR_12, 128);
			app.cut_cen_idx = 160;
			// Copies KEY_DIR_ANA_ALL3 coordinate pairs starting at index 160; i = 2 writes indices
			// 164 and 165 from ptn_senter_point[4] and [5].
			for (i = 0; i < KEY_DIR_ANA_ALL3; i++)
			{
				efe_tex_center[app.cut_cen_idx + (i << 1) + 0] = ptn_senter_point[(i << 1) + 0];
				efe_tex_center[app.cut_cen_idx + (i << 1) + 1] = ptn_senter_point[(i << 1) + 1];
			}
			app.cut_cen_data_flg = false;

			image_ptn_set_name(app, "bup", 5, bup_all8_ptn, 562, 8, (int)(128));

			image_ptn_set_name(app, "set", 7, sys01_ptn, 324, 1, 128);
			app_image_load();
		}

		if ((flg & KEY_DIR_3) != 0)
		{
			// scr_hensu[519] values 95 and 89 select the alternate weapon patterns and also skip
			// the two mon0 loads below.
			if ((app.scr_hensu[519] == 95) || (app.scr_hensu[519] == 89))
			{
				image_ptn_set_name(app, "set", KEY_DIR_18, mon_buki2_ptn, 530, KEY_DIR_14, 128);
			}
			else
			{
				image_ptn_set_name(app, "set", KEY_DIR_18, mon_buki_ptn, 511, KEY_DIR_13, 128);
			}
			image_ptn_set_name(app, "set", KEY_DIR_2, bt_cha_ptn, 452, KEY_DIR_9, 128);
			image_ptn_set_name(app, "set", KEY_DIR_3, bt_cha2_ptn, 478, KEY_DIR_10, 128);

			app.cut_cen_idx = 0;
			app.cut_cen_data_flg = true;
			image_ptn_set_name(app, "set", KEY_DIR_15, maho00_ptn, 372, KEY_DIR_11, 128);
			if ((app.scr_hensu[519] != 95) && (app.scr_hensu[519] != 89))
			{
				string nm = "mon0";
				app.cut_cen_idx = 274;
				image_ptn_set_name(app, nm, KEY_DIR_19, mon00_ptn, 509, 0, 128);
				app.cut_cen_idx = 276;
				image_ptn_set_name(app, nm, KEY_DIR_20, mon01_ptn, 510, 1, 128);
			}
			app.cut_cen_data_flg = false;

			menu_bup_get(app);
		}
		if ((flg & 2) != 0)
		{
			int num = (int)(chr_ptn_idx_tbl.Length - 1);
			// Copies entries 1 through Length - 2, so a ten-entry table copies 1..8, then entry 1
			// is overwritten with KEY_DIR_15.
			for (i = 1; i < num; i++)
			{
				app.image_ptn[i] = chr_ptn_idx_tbl[i];
			}
			app.image_ptn[1] = KEY_DIR_15;
		}
		if ((flg & KEY_DIR_19) != 0)
		{
			image_ptn_set_name(app, "set", 9, null, -1, KEY_DIR_19, 128);
			image_ptn_set_name(app, "set", KEY_DIR_29, null, -1, 142, 128);
		}
		if ((flg & USER_KEY_BUTTON_MAX) != 0)
		{
			image_ptn_set_name(app, "set", 9, null, -1, KEY_DIR_18, 128);
			// Uses the mini_map2_tbl entry unless scr_hensu[667] is zero or the entry is -1;
			// otherwise the index is 142 plus scr_hensu[267], for example 3 gives 145.
			if ((app.scr_hensu[667] != 0) && (mini_map2_tbl[app.scr_hensu[267]] != -1))
			{
				image_ptn_set_name(app, "set", KEY_DIR_29, null, -1, mini_map2_tbl[app.scr_hensu[267]], 128);
			}
			else
			{
				image_ptn_set_name(app, "set", KEY_DIR_29, null, -1, (142 + app.scr_hensu[267]), 128);
			}
		}
	}
}
