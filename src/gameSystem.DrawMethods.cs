using System;

public partial class gameSystem
{
	// ---- Patterns: all_idx maps a pattern to its image slot, all_ptn holds its cut (x, y, w, h).

	private void draw_ptn(GameLib app, int ptn, int x, int y)
	{
		draw_ptn_sub(app, ptn, x, y, 100, 100, 0);
	}

	private void draw_ptn_size(GameLib app, int ptn, int x, int y, int size)
	{
		draw_ptn_sub(app, ptn, x, y, size, size, 0);
	}

	private void draw_ptn_center(GameLib app, int ptn, int x, int y)
	{
		// Centred on x by the pattern width, as draw_ptn_center2 does in half-resolution units.
		x -= (app.all_ptn[ptn * 4 + 2] & 0xffff) / 2;
		draw_ptn(app, ptn, x, y);
	}

	private void draw_ptn_sub(GameLib app, int ptn, int x, int y, int zoomx, int zoomy, int alpha_flg)
	{
		// Callers give one zoom for both axes. trans_mode bit 4 mirrors, its low bits turn by 90.
		drawTex3D_old(app, ptn, x, y, 0, alpha_flg, zoomx, (app.trans_mode & 3) * 90, app.trans_mode & 4, -1);
	}

	// As drawTex3D_old, but the cut of pattern ptn is taken from image slot img.
	private void draw_ptn_img_scale(GameLib app, int ptn, int x, int y, int img, int scale, int alpha_flg)
	{
		int alpha = 100;
		int flg = 0;
		int p = ptn * 4;
		if (alpha_flg == 1)
		{
			alpha = KEY_DIR_ANA_ALL;
		}
		else if (alpha_flg == 2)
		{
			flg = 4096;
		}
		if ((app.trans_mode & 4) != 0)
		{
			sprite_hanten_flg = 1;
		}
		SprReqSub(all_img[img], x, y, app.all_ptn[p], app.all_ptn[p + 1], app.all_ptn[p + 2], app.all_ptn[p + 3], 0, 0, scale, scale, (app.trans_mode & 3) * 90, -1, flg, alpha, 100);
		sprite_hanten_flg = 0;
	}

	private void draw_ptn_img(GameLib app, int ptn, int x, int y, int img)
	{
		draw_ptn_img_scale(app, ptn, x, y, img, 100, 0);
	}

	/// <summary>
	/// Draws the pattern only inside the rectangle (cx, cy, cw, ch); the caller's clip comes back
	/// afterwards.
	/// </summary>
	private void draw_ptn_clip(GameLib app, int ptn, int x, int y, int cx, int cy, int cw, int ch)
	{
		bool keepFlg = clip_enable_flg;
		setClipPush();
		setClip(cx, cy, cw, ch);
		clip_enable_flg = true;
		draw_ptn(app, ptn, x, y);
		setClipPop();
		clip_enable_flg = keepFlg;
	}

	// A dying sprite is cut from below as draw_kage_delete cuts its shadow: the bottom line rises a
	// fifth of height (from top_y) per step btldeathTime has run down from 5. rate is the zoom.
	private void draw_chr_delete(GameLib app, int ptn, int x, int y, int img, int rate, int top_y, int height)
	{
		if (app.btldeathTime <= 0 || rate <= 0)
		{
			return;
		}
		int p = ptn * 4;
		int line = top_y + height - height / 5 * (5 - app.btldeathTime);
		int ht = (line - y) * 100 / rate;
		if (ht > (app.all_ptn[p + 3] & 0xffff))
		{
			ht = app.all_ptn[p + 3] & 0xffff;
		}
		if (ht <= 0)
		{
			return;
		}
		if ((app.trans_mode & 4) != 0)
		{
			sprite_hanten_flg = 1;
		}
		SprReqSub(all_img[img], x, y, app.all_ptn[p], app.all_ptn[p + 1], app.all_ptn[p + 2], ht, 0, 0, rate, rate, (app.trans_mode & 3) * 90, -1, 0, 100, 100);
		sprite_hanten_flg = 0;
	}

	private void draw_parts_delete(GameLib app, int ptn, int x, int y, int top_y, int height)
	{
		draw_chr_delete(app, ptn, x, y, app.all_idx[ptn], 100, top_y, height);
	}

	// ---- Images: a slot's texture sits in all_img, and img_type_tbl 1 tells draw_chr_sub to use it.

	private void image_delete(GameLib app, int idx)
	{
		Iimage_free(idx);
		app.img_type_tbl[idx] = 0;
	}

	/// <summary>
	/// Loads resource name_NNN (num, three digits) into slot imgIdx and its patterns from ptnIdx
	/// on; pal 128 keeps the file's palette. Centre points are stored while cut_cen_data_flg is set.
	/// </summary>
	private void image_ptn_set_name(GameLib app, string name, int imgIdx, short[] ptnTbl, int ptnIdx, int num, int pal)
	{
		java_image_ptn_set_file(app, string.Format("{0}_{1:D3}", name, num), imgIdx, ptnTbl, ptnIdx, pal, app.cut_cen_data_flg ? 1 : 0);
		app.img_type_tbl[imgIdx] = 1;
	}

	private void image_ptn_set_name_png(GameLib app, string name, int imgIdx, short[] ptnTbl, int ptnIdx, int num, int pal)
	{
		java_image_ptn_set_file_png(app, string.Format("{0}_{1:D3}", name, num), imgIdx, ptnTbl, ptnIdx, pal, app.cut_cen_data_flg ? 1 : 0);
		app.img_type_tbl[imgIdx] = 1;
	}

	private void image_ptn_setE(GameLib app, string name, int imgIdx, short[] ptnTbl, int ptnIdx, int num, int pal)
	{
		// Outside Japan the "e" files are loaded, as image_set_tblE does.
		if (!japan)
		{
			name = "e" + name;
		}
		image_ptn_set_name(app, name, imgIdx, ptnTbl, ptnIdx, num, pal);
	}

	/// <summary>
	/// Loads like image_ptn_set_name (callers give pal -1: the file's own palette), then makes the
	/// texture again with each palette entry's brightness times (r, g, b) / 128. The palette
	/// follows the header, at KEY_DIR_28 where java_image_ptn_set_file puts its palettes.
	/// </summary>
	private void image_ptn_setRGB(GameLib app, string name, int num, int imgIdx, short[] ptnTbl, int ptnIdx, int pal, int r, int g, int b)
	{
		image_ptn_set_name(app, name, imgIdx, ptnTbl, ptnIdx, num, 128);
		int len;
		byte[] png = sysFile.fread_buff(string.Format("{0}_{1:D3}", name, num), out len);
		if (all_img[imgIdx] == -1 || len <= KEY_DIR_28 || png[KEY_DIR_28 - 4] != 'P')
		{
			return;
		}
		int end = KEY_DIR_28 + (png[KEY_DIR_28 - 8] << 24 | png[KEY_DIR_28 - 7] << 16 | png[KEY_DIR_28 - 6] << 8 | png[KEY_DIR_28 - 5]);
		int[] tint = { r, g, b };
		for (int i = KEY_DIR_28; i + 2 < end; i += 3)
		{
			int gray = (png[i] * 30 + png[i + 1] * 59 + png[i + 2] * 11) / 100;
			for (int c = 0; c < 3; c++)
			{
				png[i + c] = (byte)Math.Min(255, gray * tint[c] / 128);
			}
		}
		// The chunk's CRC (type and data) is written anew, or the PNG would not load.
		uint crc = 0xFFFFFFFF;
		for (int i = KEY_DIR_28 - 4; i < end; i++)
		{
			crc ^= png[i];
			for (int k = 0; k < 8; k++)
			{
				crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
			}
		}
		crc = ~crc;
		for (int i = 0; i < 4; i++)
		{
			png[end + i] = (byte)(crc >> (24 - i * 8));
		}
		sbyte[] buf = new sbyte[len];
		Buffer.BlockCopy(png, 0, buf, 0, len);
		java_image_set(buf, imgIdx, len);
	}

	private int get_image_size(GameLib app, int idx, int size_flg)
	{
		// Size of the texture in the slot, 0 when it is empty; size_flg 1 gives the height.
		if (size_flg == 1)
		{
			return Iget_image_height(all_img[idx]);
		}
		return Iget_image_width(all_img[idx]);
	}

	private void ctl_img_free(GameLib app)
	{
		// The screen images of slots 1 to 4 (title, world map and the like); bup faces from slot 5
		// and the map and battle slots have their own free calls.
		for (int i = 1; i <= 4; i++)
		{
			image_delete(app, i);
		}
	}

	// ---- Numbers. Patterns 0-9 are the digits, 10 '+', 11 '-', 12 '/', 13 ':' as their callers use
	// them; 14 and 15 are taken to be the brackets.

	/// <summary>
	/// Signed difference: '+' at x (or the '-' that draw_kazu_img puts there), then the digits
	/// left-aligned after it in colour col, capped at keta digits.
	/// </summary>
	private void kigou_num_draw(GameLib app, int num, int x, int y, int keta, int col)
	{
		int v = num < 0 ? -num : num;
		int max = 1;
		for (int i = 0; i < keta; i++)
		{
			max *= 10;
		}
		if (v > max - 1)
		{
			v = max - 1;
		}
		if (num > 0)
		{
			draw_ptn_size(app, 10, x, y, 92);
		}
		draw_kazu_img(app, num < 0 ? -v : v, 1, x + 10 * kazu_keta_get(app, v), y, col, 1);
	}

	/// <summary>
	/// "(num)" drawn leftward from x like draw_kazu: ')' at x, the digits before it, and '(' keta
	/// places further left, so the opening bracket stays put for a given keta.
	/// </summary>
	private void kakko_num_draw(GameLib app, int num, int x, int y, int keta, int col)
	{
		draw_ptn_size(app, 15, x, y, 92);
		draw_kazu_img(app, num, 1, x - 10, y, col, 1);
		draw_ptn_size(app, 14, x - 10 * (keta + 1), y, 92);
	}

	/// <summary>
	/// keta dashes in place of a number, drawn leftward from x 10 pixels apart with the minus sign
	/// that draw_kazu_img uses for colour col.
	/// </summary>
	private void minus_draw(GameLib app, int x, int y, int keta, int col, int img_no)
	{
		for (int i = 0; i < keta; i++)
		{
			draw_ptn_img(app, 11 + col * 14, x - i * 10, y, 7);
		}
	}

	/// <summary>
	/// The number as text in the current colour, ending where draw_kazu's last digit would end
	/// (psX + 10); zketa pads with leading zeros.
	/// </summary>
	private void draw_kazu_str(GameLib app, int data, int zketa, int psX, int psY)
	{
		string text = data.ToString("D" + zketa);
		_drawString(text, psX + 10 - get_str_width(text), psY);
	}

	// ---- Status marks. Raised stat k (bit k) shows icon 174+k with the up arrow 252, a lowered one
	// (bit k+4) the down arrow 253, as the battle popups draw them.

	/// <summary>
	/// Status icons at the corner of a member's face. In battle (mode 0) the raised and lowered stats
	/// come first; the ailment icons follow through sys_stat_ico_draw.
	/// </summary>
	private void stat_icon_draw(GameLib app, int party_idx, int stat, int x, int y, int mode)
	{
		x += 4;
		y += 4;
		if (mode == 0)
		{
			for (int k = 0; k < 4; k++)
			{
				int arrow = (stat & (1 << k)) != 0 ? 252 : ((stat & (16 << k)) != 0 ? 253 : 0);
				if (arrow != 0)
				{
					draw_ptn(app, 174 + k, x, y);
					draw_ptn(app, arrow, x + 18, y);
					x += 32;
				}
			}
		}
		sys_stat_ico_draw(app, x, y, stat, 0);
	}

	/// <summary>
	/// Status marks above each living enemy: all of them while a target is chosen (mode 0),
	/// otherwise only while its stat_icon_draw_time runs, which is counted down here.
	/// </summary>
	private void btl_stat_ptn_draw(GameLib app, int mode)
	{
		for (int a = btl_ply_max; a < app.btl_chr_max; a++)
		{
			int t = a - btl_ply_max;
			if (app.btl_chr_hp[a] <= 0)
			{
				continue;
			}
			if (mode != 0)
			{
				if (app.stat_icon_draw_time[t] <= 0)
				{
					continue;
				}
				app.stat_icon_draw_time[t]--;
			}
			stat_icon_draw(app, a, app.btl_chr_stat[a], app.mov_chr_x[a] + app.btl_chr_width[a] * emy_draw_rate_get(app, a) / 200 - 20, app.mov_chr_y[a] - 24, 0);
		}
	}

	private void tag_sel_draw(GameLib app)
	{
		// While a target is chosen (phases 6 and 7) a bobbing down arrow marks each one in
		// btl_tag_set_tbl, centred over the top of the character, scrolled as the sprites are.
		if (app.btl_pha != 6 && app.btl_pha != 7)
		{
			return;
		}
		int w = get_ptn_width(app, 253);
		int h = get_ptn_height(app, 253);
		for (int i = 0; i < app.tag_set_idx_max; i++)
		{
			int t = app.btl_tag_set_tbl[i];
			if (t < 0)
			{
				continue;
			}
			int top = t < btl_ply_max ? ChrCenterY[t] - (app.btl_chr_height[t] >> 1) : btl_chr_top_y[t];
			draw_ptn(app, 253, pos_x_get(app, t, ChrCenterX[t]) + app.btl_scr_ofs_x + app.btl_scr_ofs_x2 - w / 2, top - h + app.curTim);
		}
	}

	// ---- Portraits (bup): slots 0-2, drawn by cock_wrt from bupNum/bupPosX/bupPosY/bupImg/bupChr.

	private void bup_init(GameLib app)
	{
		for (int i = 0; i < 3; i++)
		{
			app.bupNum[i] = 0;
			app.bupOldNum[i] = -1;
			app.bupImg[i] = 0;
			app.bupChr[i] = 0;
		}
		app.face_type = 0;
		app.mouse_type = 0;
	}

	/// <summary>
	/// Puts portrait num (0 hides) in slot 0 (left), 1 (right) or 2 (centre); slot 3 sets all three.
	/// Portraits 1 to 28 are the seven patterns of each of the four bup sets (patterns 534 on, set
	/// (num-1)/7), standing on the message window; the sets are loaded if the menu has not done so.
	/// </summary>
	private void bup_set(GameLib app, int num, int slot)
	{
		if (slot >= 3)
		{
			for (int i = 0; i < 3; i++)
			{
				bup_set(app, num, i);
			}
			return;
		}
		app.bupOldNum[slot] = (sbyte)num;
		app.bupNum[slot] = 0;
		if (num < 1 || num > 28)
		{
			return;
		}
		if (!app.bup_get_flg)
		{
			menu_bup_get(app);
		}
		int ptn = 533 + num;
		int w = app.all_ptn[ptn * 4 + 2] & 0xffff;
		app.bupChr[slot] = (short)((num - 1) / 7);
		app.bupImg[slot] = (sbyte)app.bupChr[slot];
		app.bupNum[slot] = (short)ptn;
		app.bupPosY[slot] = (short)(game_disp_height - 116 - (app.all_ptn[ptn * 4 + 3] & 0xffff));
		app.bupPosX[slot] = (short)(slot == 0 ? 0 : (slot == 1 ? game_disp_width - w : (game_disp_width - w) / 2));
	}

	private int bup_disp_chk(GameLib app)
	{
		// 1 while any slot shows a portrait.
		for (int i = 0; i < 3; i++)
		{
			if (app.bupNum[i] != 0)
			{
				return 1;
			}
		}
		return 0;
	}

	// ---- Dialog buttons.

	/// <summary>
	/// Two 204 x 52 buttons 254 apart, the cursor on sel; button i registers key KEY_DIR_10 + i
	/// (entry i of sc_key_tbl). Labels: mode 0 yes/no, 1 the shown member or all, 3 carry over or
	/// start anew; the shop (mode 2) puts its own where these go, at x + 102 + i * 254, y + 10.
	/// </summary>
	private void yes_no_window(GameLib app, int x, int y, int sel, int mode)
	{
		string[] label = null;
		if (mode == 0)
		{
			label = japan ? ask_str : e_ask_str;
		}
		else if (mode == 1)
		{
			label = new string[] { get_chr_name(app, app.scr_hensu[269 + app.show_chr]), japan ? sftKeyTbl[39] : e_sftKeyTbl[39] };
		}
		else if (mode == 3)
		{
			label = japan ? new string[] { "データの引継ぎ", "はじめから" } : new string[] { "Carry over data", "Start from the beginning" };
		}
		for (int i = 0; i < 2; i++)
		{
			int bx = x + i * 254;
			int type = 1;
			window_draw(app, bx, y, 204, KEY_DIR_ANA_ALL3, 4194304);
			sys_key_req(KEY_DIR_10 + i, bx, y, 204, KEY_DIR_ANA_ALL3, 1, 2);
			__setColor(app, 16777215);
			if (i == sel)
			{
				cur_disp(app, bx + 4, y + 4, 196, KEY_DIR_29, 0);
				__setColor(app, 16776960);
				setHutiColor(app, 0);
				type |= 4;
			}
			if (label != null)
			{
				drawString_sub(app, label[i], bx + 102, y + 10, type);
			}
		}
	}

	// ---- Scroll views. GameLib's v2_scr_* arrays keep up to two views; scr_hensu[542] is the last
	// view index in use and scr_hensu[543 + i] the character view i follows. v2_scr_idx is the
	// view whose values the live scr_* fields hold.

	/// <summary>
	/// Sets view idx: its place on screen, the character it follows (v2_scr_chr for view 0) and its
	/// size in map cells. It starts centred on that character; the stop limits come afterwards with
	/// v2_scr_stop_set, and the mini map takes the size set for the map in mini_map_put_size.
	/// </summary>
	private void v2_scr_data_set(GameLib app, int idx, int ofs_x, int ofs_y, int chr, int size_x, int size_y)
	{
		app.scr_hensu[543 + idx] = (short)chr;
		if (idx == 0)
		{
			app.v2_scr_chr = chr;
		}
		app.v2_scr_ofs_x[idx] = ofs_x;
		app.v2_scr_ofs_y[idx] = ofs_y;
		app.v2_scr_put_size_x[idx] = size_x;
		app.v2_scr_put_size_y[idx] = size_y;
		app.v2_scr_put_dot_size_x[idx] = size_x * app.map_cel_size;
		app.v2_scr_put_dot_size_y[idx] = size_y * app.map_cel_size;
		app.v2_mini_scr_put_size_x[idx] = app.mini_map_put_size_x;
		app.v2_mini_scr_put_size_y[idx] = app.mini_map_put_size_y;
		app.v2_mini_scr_put_dot_size_x[idx] = app.mini_map_put_size_x * app.map_cel_size;
		app.v2_mini_scr_put_dot_size_y[idx] = app.mini_map_put_size_y * app.map_cel_size;
		app.v2_scr_x[idx] = Math.Max(0, app.gchr_x[chr] + KEY_DIR_27 / 2 - app.v2_scr_put_dot_size_x[idx] / 2);
		app.v2_scr_y[idx] = Math.Max(0, app.gchr_y[chr] + KEY_DIR_27 / 2 - app.v2_scr_put_dot_size_y[idx] / 2);
		app.v2_mini_scr_x[idx] = Math.Max(0, app.gchr_x[chr] + KEY_DIR_27 / 2 - app.v2_mini_scr_put_dot_size_x[idx] / 2);
		app.v2_mini_scr_y[idx] = Math.Max(0, app.gchr_y[chr] + KEY_DIR_27 / 2 - app.v2_mini_scr_put_dot_size_y[idx] / 2);
	}

	private void v2_scr_push(GameLib app, int idx)
	{
		// Makes view idx the live one.
		app.v2_scr_idx = idx;
		app.scr_x = app.v2_scr_x[idx];
		app.scr_y = app.v2_scr_y[idx];
		app.scr_ofs_x = app.v2_scr_ofs_x[idx];
		app.scr_ofs_y = app.v2_scr_ofs_y[idx];
		app.scr_put_size_x = app.v2_scr_put_size_x[idx];
		app.scr_put_size_y = app.v2_scr_put_size_y[idx];
		app.scr_put_dot_size_x = app.v2_scr_put_dot_size_x[idx];
		app.scr_put_dot_size_y = app.v2_scr_put_dot_size_y[idx];
		app.mini_scr_x = app.v2_mini_scr_x[idx];
		app.mini_scr_y = app.v2_mini_scr_y[idx];
		app.mini_scr_put_size_x = app.v2_mini_scr_put_size_x[idx];
		app.mini_scr_put_size_y = app.v2_mini_scr_put_size_y[idx];
		app.mini_scr_put_dot_size_x = app.v2_mini_scr_put_dot_size_x[idx];
		app.mini_scr_put_dot_size_y = app.v2_mini_scr_put_dot_size_y[idx];
		app.map_rewrite_flg = 1;
	}

	private void v2_scr_stop_set(GameLib app, int idx, int min_x, int min_y, int max_x, int max_y)
	{
		app.v2_scr_min_x[idx] = min_x;
		app.v2_scr_min_y[idx] = min_y;
		app.v2_scr_max_x[idx] = max_x;
		app.v2_scr_max_y[idx] = max_y;
	}

	private int v2_chr_view_chk(GameLib app, int num)
	{
		// The view that follows character num, or -1; with one view only v2_scr_chr is followed.
		if (app.scr_hensu[542] > 0)
		{
			for (int i = app.scr_hensu[542]; i >= 0; i--)
			{
				if (app.scr_hensu[543 + i] == num)
				{
					return i;
				}
			}
			return -1;
		}
		return num == app.v2_scr_chr ? 0 : -1;
	}

	/// <summary>
	/// Centres the view that follows character num on it again. The live view goes through
	/// scroll_base_pos_get; another view is placed within its own stop limits.
	/// </summary>
	private void char_view_change(GameLib app, int num)
	{
		int view = v2_chr_view_chk(app, num);
		if (view < 0)
		{
			return;
		}
		if (view == app.v2_scr_idx)
		{
			scroll_base_pos_get(app, app.gchr_x[num], app.gchr_y[num]);
			app.v2_scr_x[view] = app.scr_x;
			app.v2_scr_y[view] = app.scr_y;
			app.v2_mini_scr_x[view] = app.mini_scr_x;
			app.v2_mini_scr_y[view] = app.mini_scr_y;
			return;
		}
		app.v2_scr_x[view] = scroll_center_get(app.gchr_x[num], KEY_DIR_27, app.v2_scr_put_dot_size_x[view], app.v2_scr_min_x[view], app.v2_scr_max_x[view]);
		app.v2_scr_y[view] = scroll_center_get(app.gchr_y[num], KEY_DIR_27, app.v2_scr_put_dot_size_y[view], app.v2_scr_min_y[view], app.v2_scr_max_y[view]);
	}

	// Origin of a view dot pixels wide that centres an object of the given size at pos, kept
	// inside min..max (min wins when the area is narrower than the view).
	private int scroll_center_get(int pos, int size, int dot, int min, int max)
	{
		return Math.Max(min, Math.Min(pos + size / 2 - dot / 2, max - dot));
	}

	private int scroll_base_x_get(GameLib app, int x, int size)
	{
		return scroll_center_get(x, size, app.scr_put_dot_size_x, app.scr_min_x, app.scr_max_x);
	}

	private int scroll_base_y_get(GameLib app, int y, int size)
	{
		return scroll_center_get(y, size, app.scr_put_dot_size_y, app.scr_min_y, app.scr_max_y);
	}

	private void scroll_base_pos_get(GameLib app, int x, int y)
	{
		// Main and mini map scroll centred on a character (KEY_DIR_27 square) at (x, y).
		app.scr_x = scroll_base_x_get(app, x, KEY_DIR_27);
		app.scr_y = scroll_base_y_get(app, y, KEY_DIR_27);
		app.mini_scr_x = scroll_center_get(x, KEY_DIR_27, app.mini_scr_put_dot_size_x, app.scr_min_x, app.scr_max_x);
		app.mini_scr_y = scroll_center_get(y, KEY_DIR_27, app.mini_scr_put_dot_size_y, app.scr_min_y, app.scr_max_y);
		app.map_rewrite_flg = 1;
	}

	/// <summary>
	/// Redraws the field under a dialog: each view shows its crop of the map picture (slot 39, see
	/// map_png_set) at its scroll position and the characters over it, clipped to the view. Views
	/// other than the live one borrow the live scroll fields and give them back.
	/// </summary>
	private void v2_ctrl_draw(GameLib app)
	{
		int views = app.scr_hensu[542] > 0 ? app.scr_hensu[542] + 1 : 1;
		int keepX = app.scr_x;
		int keepY = app.scr_y;
		int keepOfsX = app.scr_ofs_x;
		int keepOfsY = app.scr_ofs_y;
		bool keepFlg = clip_enable_flg;
		for (int i = 0; i < views; i++)
		{
			int w = app.scr_put_dot_size_x;
			int h = app.scr_put_dot_size_y;
			if (views > 1 && i != app.v2_scr_idx)
			{
				app.scr_x = app.v2_scr_x[i];
				app.scr_y = app.v2_scr_y[i];
				app.scr_ofs_x = app.v2_scr_ofs_x[i];
				app.scr_ofs_y = app.v2_scr_ofs_y[i];
				w = app.v2_scr_put_dot_size_x[i];
				h = app.v2_scr_put_dot_size_y[i];
			}
			setClipPush();
			setClip(app.scr_ofs_x, app.scr_ofs_y, w, h);
			clip_enable_flg = true;
			IdrawImageNumCut(39, app.scr_ofs_x + app.map_write_ofx + app.map_offset_x + app.map_stop_err_ofx, app.scr_ofs_y + app.map_write_ofy + app.map_offset_y, app.scr_x, app.scr_y, w, h);
			char_disp(app);
			setClipPop();
			app.scr_x = keepX;
			app.scr_y = keepY;
			app.scr_ofs_x = keepOfsX;
			app.scr_ofs_y = keepOfsY;
		}
		clip_enable_flg = keepFlg;
	}

	// ---- Vibration and data.

	private void vib_time_set(GameLib app, int time)
	{
		// time frames of vibration for vib_ctrl, one per frame, when the vibration option (option 1)
		// is on; 99 stops it at once.
		if (time == 99)
		{
			app.vib_cnt = 0;
			return;
		}
		if (app.sys_save[sys_sav_tbl[1]] != 0)
		{
			app.vib_cnt = time;
		}
	}

	private int res_data_read_dl(GameLib app, string name, int num, sbyte[] data, int size, int ofs, int mode)
	{
		// Resource name_NNN into data from ofs, at most size bytes; the byte count, or -1.
		if (app.errNum != 0)
		{
			return -1;
		}
		return file_read(string.Format("{0}_{1:D3}", name, num), data, ofs, size);
	}

	private int bdat_get(GameLib app, sbyte[] buf, int ofs, int size)
	{
		// size bytes from ofs as one little-endian number, as the game's data files store them.
		int ret = 0;
		for (int i = 0; i < size; i++)
		{
			ret |= (buf[ofs + i] & 255) << (i * 8);
		}
		return ret;
	}
}
