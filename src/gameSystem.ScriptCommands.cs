/*
 * Script-command helpers that run sound requests, a one-shot random-variable draw,
 * numeric-argument parsing from script and message strings, text drawing with history capture,
 * spawning and removal of event characters, warps, monsters and objects from byte-code records,
 * event start and lock checks, a byte-coded character-movement interpreter, and message-history
 * upkeep. All state is shared through the GameLib passed in, chiefly the scr_hensu and scr_flg
 * arrays and the per-slot gchr_* and worp_* arrays. char_make_ctrl refreshes event characters
 * first and then, when any exist, runs the warp, monster and object passes in that order.
 * chr_mov_ctrl and chr_mov_code_get hand off through chr_mov_flg: 0 is idle, 2 means read the next
 * code, and 1 means a step is running until its mover reports back.
 */
using System;
using System.Text;

public partial class gameSystem
{
	/// <summary>
	/// Track 0 is music, where 0x63 saves the playing tune in bk_bgm and stops it and 0x62 replays
	/// the saved one; track 1 passes 1 to snd_req_sub and every other track passes 2.
	/// </summary>
	private void scr_snd_req(gameSystem.GameLib app, int track, int num)
	{
		if (track == 0)
		{
			if (num == 0x63)
			{
				app.bk_bgm = app.bgm_no;
				bgm_stop(app);
			}
			else if (num == 0x62)
			{
				bgm_req(app, (int)app.bk_bgm);
			}
			else
			{
				bgm_req(app, num);
			}
		}
		else if (track == 1)
		{
			snd_req_sub(app, num, 1);
		}
		else
		{
			snd_req_sub(app, num, 2);
		}
	}

	/// <summary>
	/// Acts only for variable 0x21D. A nonzero limit in scr_hensu[0xE2] sets it to NextRandom
	/// modulo that limit, then zeroes the limit, so each limit gives a single draw.
	/// </summary>
	private void hen_calc_chk(gameSystem.GameLib app, int idx)
	{
		int num = idx;
		if (num != 0x21D)
		{
			return;
		}
		if (app.scr_hensu[0xE2] != 0)
		{
			app.scr_hensu[0x21D] = (short)(this.NextRandom(app) % (int)app.scr_hensu[0xE2]);
			app.scr_hensu[0xE2] = 0;
		}
	}

	/// <summary>
	/// Reads "name=v1,v2;"-style arguments starting at idx: the text before '=' goes to msg_cmd_str
	/// and each value ended by a char of end is appended to msg_num. Parsing goes on only while the
	/// ending char is ','; a second '=' stops at once.
	/// </summary>
	private void msg_cmd_get(gameSystem.GameLib app, string str, int idx, string end)
	{
		app.str_end_cod = '\0';
		app.msg_num_cnt = 0;
		char cmdFound = '\0';
		int length = str.Length;
		int num = idx;
		for (; idx < length; idx++)
		{
			char ch = str[idx];
			if (ch == '=')
			{
				if (cmdFound != '\0')
				{
					return;
				}
				app.msg_cmd_str = str.Substring(num, idx - num);
				num = idx + 1;
				cmdFound = '\u0001';
			}
			int length2 = end.Length;
			for (int i = 0; i < length2; i++)
			{
				if (ch == end[i])
				{
					// A value is hex when it starts with "0x". The '0' and 'x' count as zero
					// digits, so "0x1F" runs 0, 0, 1, 15 and gives 31.
					string text = str.Substring(num, 2);
					int num2;
					if (text == "0x")
					{
						num2 = 0;
						for (int j = num; j < idx; j++)
						{
							char digitChar = str[j];
							int num3 = 0;
							if (digitChar >= '0' && digitChar <= '9')
							{
								num3 = digitChar - 48;
							}
							else if (digitChar >= 'A' && digitChar <= 'F')
							{
								num3 = (int)(digitChar - 'A' + '\n');
							}
							else if (digitChar >= 'a' && digitChar <= 'f')
							{
								num3 = (int)(digitChar - 'a' + '\n');
							}
							num2 *= 16;
							num2 += num3;
						}
					}
					else
					{
						// Decimal text that int.Parse rejects, such as an empty value between two
						// commas, is stored as 0.
						try
						{
							num2 = int.Parse(str.Substring(num, idx - num));
						}
						catch (Exception)
						{
							num2 = 0;
						}
					}
					// str_num_idx and str_end_cod let the caller resume after the terminator and
					// see which one ended the value.
					app.str_num_idx = (short)(idx + 1);
					app.str_end_cod = ch;
					app.msg_num[app.msg_num_cnt] = num2;
					app.msg_num_cnt++;
					if (ch != ',')
					{
						return;
					}
					num = idx + 1;
				}
			}
		}
	}

	/// <summary>
	/// Parses one number that may have a leading '+' and a '.' fraction, returns its integer part
	/// and leaves the fraction in str_num_dec over the divisor str_num_car. It returns 0 with
	/// str_end_cod still '\0' when no terminator from end is found.
	/// </summary>
	private int str_num_get(gameSystem.GameLib app, string str, int idx, string end)
	{
		if (idx < str.Length && str[idx] == '+')
		{
			idx++;
		}
		int num = 0;
		int num2 = idx;
		app.str_end_cod = '\0';
		int num3 = 0;
		app.str_num_dec = 0;
		app.str_num_car = 10;
		// A leading apostrophe forces base 16. num2 was set before the skip, so the apostrophe is
		// read as a zero digit: "'1F;" gives 31.
		if (idx < str.Length && str[idx] == '\'')
		{
			app.str_num_car = 16;
			idx++;
		}
		for (; idx < str.Length; idx++)
		{
			char ch = str[idx];
			int length = end.Length;
			for (int i = 0; i < length; i++)
			{
				// '.' ends the integer part even if it is not in end, but only while end is
				// non-empty, because the check sits inside the loop over end.
				if (ch == end[i] || ch == '.')
				{
					string text = str.Substring(num2, 2);
					if (text == "0x" || app.str_num_car == 16)
					{
						app.str_num_car = 16;
						int num4 = 0;
						for (int j = num2; j < idx; j++)
						{
							char digitChar = str[j];
							int num5 = 0;
							if (digitChar >= '0' && digitChar <= '9')
							{
								num5 = digitChar - '0';
							}
							else if (digitChar >= 'A' && digitChar <= 'F')
							{
								num5 = (int)(digitChar - 'A' + '\n');
							}
							else if (digitChar >= 'a' && digitChar <= 'f')
							{
								num5 = (int)(digitChar - 'a' + '\n');
							}
							num4 *= 16;
							num4 += num5;
						}
						num = num4;
					}
					else
					{
						try
						{
							num = int.Parse(str.Substring(num2, idx - num2));
						}
						catch (Exception)
						{
							num = 0;
						}
					}
					// The integer part is kept in num3 and scanning goes on past the '.' to read
					// the fraction digits.
					if (ch == '.')
					{
						num3 = num;
						num2 = idx + 1;
						app.str_num_dec = 1;
						break;
					}
					// After a fraction the divisor is the base raised to the number of fraction
					// digits. For "12.34;" this returns 12 with str_num_dec 34 and str_num_car
					// 100; "1.05" gives 5 over 100.
					if (app.str_num_dec != 0)
					{
						app.str_num_dec = num;
						num = num3;
						num3 = app.str_num_car;
						for (int k = num2 + 1; k < idx; k++)
						{
							num3 *= app.str_num_car;
						}
						app.str_num_car = num3;
					}
					app.str_num_idx = (short)(idx + 1);
					app.str_end_cod = ch;
					return num;
				}
			}
		}
		return 0;
	}

	/// <summary>
	/// Wait mode 4 draws nothing. The text is also appended to the current history line unless a
	/// shop message is up or wait mode is 2.
	/// </summary>
	private void code_string_draw(gameSystem.GameLib app, string str, int x, int y, int col, int cen, int bold)
	{
		if (app.scr_msg_wait == 4)
		{
			return;
		}
		if (app.scr_msg_shop_msg_flg == 0 && app.scr_msg_wait != 2)
		{
			app.now_scr_msg[(int)app.scr_keep_msg_idx2] += str;
		}
		this.__setColor(app, this.col_tbl[col]);
		// Any nonzero colour index forces the outlined style, so a caller's bold value is only
		// used with colour 0.
		if (col != 0)
		{
			bold = 3;
		}
		if (bold == 0)
		{
			if (cen != 0)
			{
				this.drawStringCenter(str, x, y);
			}
			else
			{
				this._drawString(str, x, y);
			}
		}
		else if (bold == 2 || bold == 3)
		{
			// Style 2 is style 3 with the colour replaced by a fixed value. Both set the outline
			// colour to 0 and call drawString_sub with 5 when centred or 4 when not; other nonzero
			// styles pass 3 or 2.
			if (bold == 2)
			{
				this.__setColor(app, 16776960);
			}
			this.setHutiColor(app, 0);
			if (cen != 0)
			{
				this.drawString_sub(app, str, x, y, 5);
			}
			else
			{
				this.drawString_sub(app, str, x, y, 4);
			}
		}
		else if (cen != 0)
		{
			this.drawString_sub(app, str, x, y, 3);
		}
		else
		{
			this.drawString_sub(app, str, x, y, 2);
		}
	}

	/// <summary>
	/// Each slot's makFlgIdx entry is a byte-code offset, and 0 means no record. Active slots whose
	/// record is gone are cleared; inactive slots that have a record are built. Active slots that
	/// still have a record are left as they are.
	/// </summary>
	private void char_make_ctrl(gameSystem.GameLib app)
	{
		app.eveChrCnt = (short)app.makFlgCnt;
		for (int i = 0; i < app.eveChrCnt; i++)
		{
			int num = (int)app.makFlgIdx[i];
			sbyte chrIdx = (sbyte)i;
			if ((app.gchr_flg[(int)chrIdx] & 1) != 0)
			{
				if (num == 0)
				{
					app.gchr_flg[(int)chrIdx] = 0;
					// The hit attributes at the old position are cleared with false before the
					// redraw request, so the vacated cells stop blocking.
					this.set_hit_atr(app, (short)app.gchr_old_x[(int)chrIdx], (short)app.gchr_old_y[(int)chrIdx], (int)app.gchr_atr_size_x[(int)chrIdx], (int)app.gchr_atr_size_y[(int)chrIdx], false);
					app.map_rewrite_flg = 1;
					if (app.gchr_char_type[(int)chrIdx] == 12)
					{
						this.mini_map_point_set(app, (int)app.gchr_x[(int)chrIdx], (int)app.gchr_y[(int)chrIdx], (int)app.gchr_atr_size_x[(int)chrIdx], (int)app.gchr_atr_size_y[(int)chrIdx], 1);
					}
				}
			}
			else if (num != 0)
			{
				// Byte +1 splits into the low 6 bits and the top 2 bits. Byte +2 splits into its
				// high and low nibbles. Bytes +12 and +13 are skipped, and +14 is the last
				// argument.
				sbyte typeBits = (sbyte)this.get_byte_code(app, num + 1);
				sbyte moveBits = (sbyte)this.get_byte_code(app, num + 2);
				this.gchr_Chara(app, i, (short)this.get_byte_code(app, num + 3), (short)this.get_byte_code(app, num + 4), (sbyte)(typeBits & 63), (sbyte)(typeBits >> 6 & 3), (sbyte)(moveBits >> 4 & 15), (sbyte)(moveBits & 15), (short)this.get_byte_code(app, num + 5), (short)this.get_byte_code(app, num + 6), (short)this.get_byte_code(app, num + 7), (short)this.get_byte_code(app, num + 8), (short)this.get_byte_code(app, num + 9), (sbyte)this.get_byte_code(app, num + 10), (sbyte)this.get_byte_code(app, num + 11), (short)this.get_byte_code(app, num + 14));
			}
		}
		// The warp, monster and object passes run only when there is at least one event-character
		// slot.
		if (app.eveChrCnt > 0)
		{
			this.worp_make_ctrl(app);
			this.sub_mst_make_ctrl(app);
			this.sub_obj_make_ctrl(app);
		}
	}

	/// <summary>
	/// Script warps take slots 0 to makWorpCnt-1. Tile values are multiplied by 40 to give pixels.
	/// </summary>
	private void worp_make_ctrl(gameSystem.GameLib app)
	{
		app.worp_chr_cnt = (int)app.makWorpCnt;
		for (int i = 0; i < app.worp_chr_cnt; i++)
		{
			int num = (int)app.makWorpIdx[i];
			if (app.worp_flg[i] != 0)
			{
				if (num == 0)
				{
					app.worp_flg[i] = 0;
					this.mini_map_point_set(app, (int)app.worp_x[i], (int)app.worp_y[i], (int)app.worp_atr_size_x[i], (int)app.worp_atr_size_y[i], 1);
					if (app.worp_image_num[i] != 0)
					{
						app.map_rewrite_flg = 1;
					}
				}
			}
			else if (num != 0)
			{
				sbyte imageBits = (sbyte)this.get_byte_code(app, num + 1);
				sbyte flagBits = (sbyte)this.get_byte_code(app, num + 2);
				app.worp_flg[i] = 1;
				app.worp_x[i] = (short)(this.get_byte_code(app, num + 3) * 40);
				app.worp_y[i] = (short)(this.get_byte_code(app, num + 4) * 40);
				app.worp_image_num[i] = (sbyte)(imageBits & 63);
				app.worp_muki[i] = (sbyte)(imageBits >> 6 & 3);
				app.worp_atr_size_x[i] = (short)(this.get_byte_code(app, num + 5) * 40);
				app.worp_atr_size_y[i] = (short)(this.get_byte_code(app, num + 6) * 40);
				// Half the destination extent, rounded down to whole 40-pixel cells, is added to
				// the target. A byte of 4 gives 3*40/2=60, then 60-20=40; a byte of 0 or 1 gives
				// 0.
				int offsetX = (this.get_byte_code(app, num + 11) - 1) * 40 / 2;
				int offsetY = (this.get_byte_code(app, num + 12) - 1) * 40 / 2;
				if (offsetX < 0)
				{
					offsetX = 0;
				}
				if (offsetY < 0)
				{
					offsetY = 0;
				}
				offsetX -= offsetX % 40;
				offsetY -= offsetY % 40;
				app.worp_para[i][0] = this.get_byte_code(app, num + 7) * 40 + offsetX;
				app.worp_para[i][1] = this.get_byte_code(app, num + 8) * 40 + offsetY;
				app.worp_para[i][2] = (sbyte)this.get_byte_code(app, num + 9);
				app.worp_para[i][3] = (sbyte)this.get_byte_code(app, num + 10);
				// A fourth parameter of -49 limits the warp to three parameters; any other value
				// keeps four.
				if (app.worp_para[i][3] == -49)
				{
					app.worp_para_cnt[i] = 3;
				}
				else
				{
					app.worp_para_cnt[i] = 4;
				}
				app.worp_map_name[i] = (sbyte)this.get_byte_code(app, num + 13);
				app.worp_bit_num[i] = (sbyte)this.get_byte_code(app, num + 14);
				if (app.worp_bit_num[i] != 0)
				{
					this.mini_map_point_set(app, (int)app.worp_x[i], (int)app.worp_y[i], (int)app.worp_atr_size_x[i], (int)app.worp_atr_size_y[i], 2);
				}
			}
		}
		// Map-defined warps are added after the script warps only once, guarded by
		// map_worp_make_flg. They use flag 8, positions in map_cel_size units, sizes in 40-pixel
		// units and always three parameters.
		if (app.map_worp_make_flg == 0)
		{
			int worp_chr_cnt = app.worp_chr_cnt;
			for (int i = 0; i < app.map_worp_cnt; i++)
			{
				app.worp_flg[worp_chr_cnt] = 8;
				app.worp_x[worp_chr_cnt] = (short)((int)(app.map_worp[i][0] & 255) * (int)app.map_cel_size);
				app.worp_y[worp_chr_cnt] = (short)((int)(app.map_worp[i][1] & 255) * (int)app.map_cel_size);
				app.worp_image_num[worp_chr_cnt] = 0;
				app.worp_muki[worp_chr_cnt] = app.map_worp[i][2];
				app.worp_atr_size_x[worp_chr_cnt] = (short)(app.map_worp[i][3] * 40);
				app.worp_atr_size_y[worp_chr_cnt] = (short)(app.map_worp[i][4] * 40);
				int offsetX = (app.map_worp[i][8] - 1) * 40 / 2;
				int offsetY = (app.map_worp[i][9] - 1) * 40 / 2;
				if (offsetX < 0)
				{
					offsetX = 0;
				}
				if (offsetY < 0)
				{
					offsetY = 0;
				}
				offsetX -= offsetX % 40;
				offsetY -= offsetY % 40;
				app.worp_para[worp_chr_cnt][0] = (int)(app.map_worp[i][5] & 255) * (int)app.map_cel_size + offsetX;
				app.worp_para[worp_chr_cnt][1] = (int)(app.map_worp[i][6] & 255) * (int)app.map_cel_size + offsetY;
				app.worp_para[worp_chr_cnt][2] = app.map_worp[i][2];
				app.worp_para_cnt[worp_chr_cnt] = 3;
				app.worp_map_name[worp_chr_cnt] = 0;
				app.worp_bit_num[worp_chr_cnt] = 0;
				this.mini_map_point_set(app, (int)app.worp_x[worp_chr_cnt], (int)app.worp_y[worp_chr_cnt], (int)app.worp_atr_size_x[worp_chr_cnt], (int)app.worp_atr_size_y[worp_chr_cnt], 2);
				worp_chr_cnt++;
			}
			app.map_worp_make_flg = 1;
		}
		// The map warp count is added on every call, so worp_chr_cnt still includes the map warps
		// once they have been built.
		app.worp_chr_cnt += app.map_worp_cnt;
	}

	/// <summary>
	/// Monster slots start at mst_chr_idx. A removed monster is not cleared: it keeps flag 17, flg2
	/// bit 2 and char type 2. Only slots already marked that way are rebuilt when their record
	/// comes back, with -1 as the last argument.
	/// </summary>
	private void sub_mst_make_ctrl(gameSystem.GameLib app)
	{
		app.mst_chr_cnt = (int)app.makMstCnt;
		for (int i = 0; i < app.mst_chr_cnt; i++)
		{
			int num = (int)app.makMstIdx[i];
			int num2 = i + app.mst_chr_idx;
			if ((app.gchr_flg[num2] & 1) != 0 && (app.gchr_flg2[num2] & 2) == 0)
			{
				if (num == 0)
				{
					app.gchr_flg[num2] = 17;
					app.gchr_flg2[num2] = 2;
					app.gchr_char_type[num2] = 2;
					app.map_rewrite_flg = 1;
				}
			}
			else if (num != 0 && (app.gchr_flg2[num2] & 2) != 0)
			{
				app.gchr_flg[num2] = 0;
				app.gchr_flg2[num2] = 0;
				sbyte typeBits = (sbyte)this.get_byte_code(app, num + 1);
				sbyte moveBits = (sbyte)this.get_byte_code(app, num + 2);
				this.gchr_Chara(app, num2, (short)this.get_byte_code(app, num + 3), (short)this.get_byte_code(app, num + 4), (sbyte)(typeBits & 63), (sbyte)(typeBits >> 6 & 3), (sbyte)(moveBits >> 4 & 15), (sbyte)(moveBits & 15), (short)this.get_byte_code(app, num + 5), (short)this.get_byte_code(app, num + 6), (short)this.get_byte_code(app, num + 7), (short)this.get_byte_code(app, num + 8), (short)this.get_byte_code(app, num + 9), (sbyte)this.get_byte_code(app, num + 10), (sbyte)this.get_byte_code(app, num + 11), -1);
			}
		}
	}

	/// <summary>
	/// Works the same way as the monster pass, but on the object range that starts at obj_chr_idx.
	/// </summary>
	private void sub_obj_make_ctrl(gameSystem.GameLib app)
	{
		app.obj_chr_cnt = (int)app.makObjCnt;
		for (int i = 0; i < app.obj_chr_cnt; i++)
		{
			int num = (int)app.makObjIdx[i];
			int num2 = i + app.obj_chr_idx;
			if ((app.gchr_flg[num2] & 1) != 0 && (app.gchr_flg2[num2] & 2) == 0)
			{
				if (num == 0)
				{
					app.gchr_flg[num2] = 17;
					app.gchr_flg2[num2] = 2;
					app.gchr_char_type[num2] = 2;
					app.map_rewrite_flg = 1;
				}
			}
			else if (num != 0 && (app.gchr_flg2[num2] & 2) != 0)
			{
				app.gchr_flg[num2] = 0;
				app.gchr_flg2[num2] = 0;
				sbyte typeBits = (sbyte)this.get_byte_code(app, num + 1);
				sbyte moveBits = (sbyte)this.get_byte_code(app, num + 2);
				this.gchr_Chara(app, num2, (short)this.get_byte_code(app, num + 3), (short)this.get_byte_code(app, num + 4), (sbyte)(typeBits & 63), (sbyte)(typeBits >> 6 & 3), (sbyte)(moveBits >> 4 & 15), (sbyte)(moveBits & 15), (short)this.get_byte_code(app, num + 5), (short)this.get_byte_code(app, num + 6), (short)this.get_byte_code(app, num + 7), (short)this.get_byte_code(app, num + 8), (short)this.get_byte_code(app, num + 9), (sbyte)this.get_byte_code(app, num + 10), (sbyte)this.get_byte_code(app, num + 11), -1);
			}
		}
	}

	/// <summary>
	/// Starts an event only if the target lacks bit 536870912, is not char type 1, and no event is
	/// pending (scr_flg[36] and scr_hensu[3] are both zero). Returns true only when the event was
	/// started.
	/// </summary>
	private bool Scr_event_go_chk(gameSystem.GameLib app, sbyte ev_num)
	{
		bool result = false;
		if ((app.gchr_flg[(int)ev_num] & 536870912) == 0 && app.scr_flg[36] == 0 && app.scr_hensu[3] == 0 && app.gchr_char_type[(int)ev_num] != 1)
		{
			app.scr_hensu[2] = app.scr_hensu[15];
			app.scr_hensu[10] = (short)(ev_num & 255);
			app.scr_hensu[551] = app.gchr_object_x[0];
			app.scr_hensu[552] = app.gchr_object_y[0];
			int num = this.scr_action_chk(app, (int)app.scr_hensu[15], this.tbl_make_base[1], this.tbl_make_makFlg[1]);
			if (num >= 0)
			{
				// Byte +1 of the matched action is the event kind, and 0 means none. Kind 22 also
				// needs a message for the map, and kind 4 clears makParCnt unless set_par_flg is
				// set.
				int num2 = this.get_byte_code(app, num + 1);
				if (num2 != 0)
				{
					bool flag = true;
					if (num2 == 22 && !this.eve_msg_go_chk(app))
					{
						flag = false;
					}
					if (flag)
					{
						if (num2 == 4 && app.set_par_flg == 0)
						{
							app.makParCnt = 0;
						}
						app.movKey = 0;
						app.eve_chr_num = ev_num;
						app.scr_hensu[3] = (short)num2;
						app.scr_hensu[0] = 2;
						// Setting scr_hensu[3] and scr_flg[36] blocks further starts here and
						// makes Scr_lock_chk report locked.
						app.scr_flg[36] = 1;
						result = true;
					}
				}
			}
		}
		return result;
	}

	/// <summary>
	/// The checks run in order. A pending NPC event request locks unless player_walk_end_flg is 7.
	/// Wait mode 3 without mov_next_chk then unlocks even if the flags that follow are set.
	/// </summary>
	private bool Scr_lock_chk(gameSystem.GameLib app)
	{
		if (app.npc_eve_req != -1 && app.player_walk_end_flg != 7)
		{
			return true;
		}
		if (app.scr_msg_wait == 3 && !app.mov_next_chk)
		{
			return false;
		}
		if (app.scr_flg[36] != 0 || app.scr_hensu[3] != 0 || app.chr_mov_flg != 0 || app.scr_msg_idx != -1 || app.scr_msg_wait != 0)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Returns true only on the call where the script's end code is reached with the mover at its
	/// target.
	/// </summary>
	private bool chr_mov_ctrl(gameSystem.GameLib app, int idx)
	{
		bool result = false;
		if (app.chr_mov_flg == 0)
		{
			app.chr_mov_ply = 0;
			app.chr_mov_idx = 0;
			app.chr_mov_flg = 2;
			app.chr_mov_num = 0;
			app.chr_mov_spd = 10;
			app.chr_mov_dis = 40;
			// Bit 262144 marks the current mover. The end code and the mover switch both clear it
			// with -262337, which also clears the 192 bits.
			app.gchr_flg[(int)app.chr_mov_num] |= 262144;
		}
		if (app.chr_mov_flg == 2)
		{
			bool flag = true;
			while (flag)
			{
				sbyte movCode = (sbyte)this.get_byte_code(app, idx + (int)app.chr_mov_idx);
				sbyte movCase = movCode;
				switch (movCase)
				{
				case -128:
					// The end code does not advance chr_mov_idx, so it is checked again on each
					// call until the mover reaches its object position.
					if (app.gchr_x[(int)app.chr_mov_num] == app.gchr_object_x[(int)app.chr_mov_num] && app.gchr_y[(int)app.chr_mov_num] == app.gchr_object_y[(int)app.chr_mov_num])
					{
						if (app.chr_mov_ply != 0)
						{
							app.player_walk_end_flg = 7;
						}
						app.gchr_flg[(int)app.chr_mov_num] &= -262337;
						app.chr_mov_flg = 0;
						result = true;
					}
					else
					{
						app.map_rewrite_flg = 1;
					}
					flag = false;
					continue;
				case -127:
					app.gchr_flg[(int)app.chr_mov_num] &= -262337;
					app.chr_mov_idx++;
					// The byte after -127 is the index of the next character to move.
					app.chr_mov_num = (sbyte)this.get_byte_code(app, idx + (int)app.chr_mov_idx);
					app.gchr_flg[(int)app.chr_mov_num] |= 262144;
					app.chr_mov_idx++;
					continue;
				case -126:
					app.gchr_flg[(int)app.chr_mov_num] |= 192;
					app.chr_mov_idx++;
					continue;
				case -125:
					app.gchr_flg[(int)app.chr_mov_num] &= -193;
					app.chr_mov_idx++;
					continue;
				// Steps one 40-pixel cell in the mover's current facing. In event 27 that facing
				// is also copied to scr_flg[39] and gchr_muki[1].
				case -123:
					if (app.scr_hensu[3] == 27)
					{
						sbyte muki = app.gchr_muki[(int)app.chr_mov_num];
						app.scr_flg[39] = muki;
						app.gchr_muki[1] = muki;
					}
					app.chr_mov_dis = 40;
					app.chr_mov_cod = app.gchr_muki[(int)app.chr_mov_num];
					app.map_rewrite_flg = 1;
					app.chr_mov_ply = 1;
					app.chr_mov_flg = 1;
					app.chr_mov_idx++;
					flag = false;
					continue;
				// Moves off screen in the current direction at speed 20. The distance runs to the
				// view edge plus one cell; for direction 1 with gchr_y 200 and scr_y 0 it is 240.
				case -124:
					app.scr_flg[13] = 1;
					app.view_x = app.view_object_x = app.scr_x;
					app.view_y = app.view_object_y = app.scr_y;
					app.chr_mov_spd = 20;
					switch (app.chr_mov_cod)
					{
					case 0:
						app.chr_mov_dis = (short)((int)app.scr_x + this.map_put_sizex * 40 - (int)app.gchr_x[(int)app.chr_mov_num]);
						break;
					case 1:
						app.chr_mov_dis = (short)((int)app.gchr_y[(int)app.chr_mov_num] - (int)app.scr_y + 40);
						break;
					case 2:
						app.chr_mov_dis = (short)((int)app.gchr_x[(int)app.chr_mov_num] - (int)app.scr_x + 40);
						break;
					case 3:
						app.chr_mov_dis = (short)((int)app.scr_y + 960 - (int)app.gchr_y[(int)app.chr_mov_num]);
						break;
					}
					movCode = (sbyte)app.chr_mov_cod;
					break;
				}
				// Any other byte, and -124 after its distance is set, is stored as the direction
				// code; the interpreter then waits in state 1.
				app.map_rewrite_flg = 1;
				if (app.chr_mov_num == 0)
				{
					app.chr_mov_ply = 1;
				}
				app.chr_mov_cod = (sbyte)movCode;
				app.chr_mov_flg = 1;
				app.chr_mov_idx++;
				flag = false;
			}
		}
		return result;
	}

	/// <summary>
	/// The mover's step code calls this when its step ends. It returns the interpreter to state 2
	/// only if that character is the current mover.
	/// </summary>
	private bool chr_mov_code_get(gameSystem.GameLib app, int num)
	{
		bool result = false;
		if (app.chr_mov_flg == 1 && (int)app.chr_mov_num == num)
		{
			app.chr_mov_flg = 2;
			result = true;
		}
		return result;
	}

	private bool eve_msg_go_chk(gameSystem.GameLib app)
	{
		// The event found is stored in both map_msg_eve and scr_hensu[245] before the message
		// check.
		app.map_msg_eve = (app.scr_hensu[245] = this.chk_event(app, 4, (int)app.scr_hensu[267]));
		return this.eve_msg_go_chk_sub(app, app.scr_hensu[245]);
	}

	private bool eve_msg_go_chk_sub(gameSystem.GameLib app, short ev_num)
	{
		// 9999 means no event. Otherwise the message id is 10000 plus the event, and it is kept in
		// scr_hensu[248] only if chk_scr_msg finds it.
		if (ev_num != 9999)
		{
			int num = 10000 + (int)ev_num;
			int num2 = this.chk_scr_msg(app, (int)app.scr_hensu[240], num);
			if (num2 != -1)
			{
				app.scr_hensu[248] = (short)num;
				this.scr_msg_clr(app);
				return true;
			}
		}
		app.scr_hensu[248] = 9999;
		return false;
	}

	/// <summary>
	/// chrMakChk is a one-shot request. It is consumed even when no action matches.
	/// </summary>
	private void mes_chr_make_chk(gameSystem.GameLib app)
	{
		if (app.chrMakChk && app.scr_hensu[1] != 0)
		{
			if (this.scr_action_chk(app, (int)app.scr_hensu[1], this.tbl_make_base[0], this.tbl_make_makFlg[0]) >= 0)
			{
				this.char_make_ctrl(app);
			}
			app.chrMakChk = false;
		}
	}

	private void mes_worp_chk(gameSystem.GameLib app)
	{
		if (app.mes_worp_flg != 0)
		{
			// A full map load is used when the target is another map (207 counts as the current
			// one) or scr_flg[63] is set. The map name is cancelled unless scr_flg[178] was set,
			// and scr_flg[178] is reset after one use.
			if ((app.worpMap != 207 && app.worpMap != app.mapNum) || app.scr_flg[63] != 0)
			{
				this.set_map_pos(app, (int)app.scr_hensu[229]);
				app.scr_hensu[6] = 6;
				if (app.scr_flg[178] == 0)
				{
					app.map_name_cancel = 1;
				}
				app.scr_flg[178] = 0;
			}
			else
			{
				// Within the same map the character is only moved, and the effect is shown when
				// scr_flg[53] is 2.
				this.chara_worp(app, (short)app.worpPosX, (short)app.worpPosY, app.worpMuki);
				if (app.scr_flg[53] == 2)
				{
					this.efe_set(app, 11, 4, 120, 120, 0);
					app.scr_flg[53] = 0;
				}
			}
			app.mes_worp_flg = 0;
		}
	}

	/// <summary>
	/// Accepts events 0 to 169 that are not in the cancel table. The table's last entry is not
	/// compared.
	/// </summary>
	private bool flg_eve_sys_set_chk(gameSystem.GameLib app, int eve)
	{
		bool result = true;
		if (eve >= 0 && eve < 170)
		{
			int num = this.flg_eve_sys_set_cancel_tbl.Length - 1;
			for (int i = 0; i < num; i++)
			{
				if (eve == (int)this.flg_eve_sys_set_cancel_tbl[i])
				{
					result = false;
					break;
				}
			}
		}
		else
		{
			result = false;
		}
		return result;
	}

	private void flg_eve_sys_set(gameSystem.GameLib app, int eve)
	{
		if (this.flg_eve_sys_set_chk(app, eve))
		{
			// Event flags therefore fill scr_flg[230] to scr_flg[399].
			app.scr_flg[230 + eve] = 1;
		}
	}

	/// <summary>
	/// Returns the first of the 30 rows whose first cell is 9999, or -1 when none is free.
	/// </summary>
	private int get_top_msg_idx(gameSystem.GameLib app)
	{
		int result = -1;
		for (int i = 0; i < 30; i++)
		{
			if (app.top_msg_tbl[i][0] == 9999)
			{
				result = i;
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// Returns the first empty top_msg entry among 30, or -1.
	/// </summary>
	private int get_top_msg_idx2(gameSystem.GameLib app)
	{
		int result = -1;
		for (int i = 0; i < 30; i++)
		{
			if ((int)app.top_msg[i].Length <= 0)
			{
				result = i;
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// Stores the text after the first ')' that follows "T(" in a free top_msg slot, so
	/// "abcT(3)Hello" stores "Hello". Text without "T(" is ignored.
	/// </summary>
	private void del_msg_com(gameSystem.GameLib app, string msg)
	{
		int num = msg.Length;
		int i = 0;
		while (i < num)
		{
			if (msg[i] == 'T' && i + 1 < num && msg[i + 1] == '(')
			{
				break;
			}
			i++;
		}
		int num2 = 0;
		while (i < num)
		{
			if (num2 == 0 && msg[i] == ')')
			{
				if (i < num)
				{
					int num3 = this.get_top_msg_idx2(app);
					if (num3 >= 0)
					{
						app.top_msg[num3] = msg.Substring(i + 1);
						// An empty remainder becomes " ", so the slot still counts as used by
						// get_top_msg_idx2.
						if (app.top_msg[num3] == string.Empty)
						{
							app.top_msg[num3] = " ";
						}
					}
				}
				num2 = 1;
			}
			i++;
		}
	}

	/// <summary>
	/// Keeps only the '%'...')' segments, ')' included, so "a%c(1)b" gives "%c(1)". A segment with
	/// no ')' runs to the end.
	/// </summary>
	private void del_msg_str(gameSystem.GameLib app, StringBuilder ret_msg, string msg)
	{
		int num = msg.Length;
		int i = 0;
		while (i < num)
		{
			if (msg[i] == '%')
			{
				while (i < num)
				{
					ret_msg.Append(msg.Substring(i, 1));
					if (msg[i] == ')')
					{
						break;
					}
					i++;
				}
			}
			i++;
		}
	}

	/// <summary>
	/// Drops each '%'...'%' segment and keeps the rest, so "Hi %n% there" gives "Hi  there". An
	/// unclosed '%' drops the rest of the text.
	/// </summary>
	private void del_com_str(gameSystem.GameLib app, StringBuilder ret_msg, string msg)
	{
		int num = msg.Length;
		int i = 0;
		while (i < num)
		{
			if (msg[i] == '%')
			{
				i++;
				while (i < num)
				{
					if (msg[i] == '%')
					{
						break;
					}
					i++;
				}
			}
			else
			{
				ret_msg.Append(msg.Substring(i, 1));
			}
			i++;
		}
	}

	/// <summary>
	/// Moves up to four current lines into the 13-entry history. When it is full, the oldest is
	/// dropped and the rest shift down. Lines that are empty or " " are skipped and left in place.
	/// </summary>
	private void msg_rireki_set(gameSystem.GameLib app)
	{
		for (int i = 0; i < 4; i++)
		{
			if (app.now_scr_msg[i] != string.Empty)
			{
				if (app.now_scr_msg[i] != " ")
				{
					if (app.scr_keep_msg_idx == 13)
					{
						for (int j = 1; j < 13; j++)
						{
							app.scr_keep_msg[j - 1] = app.scr_keep_msg[j];
							app.scr_keep_name_idx[j - 1] = app.scr_keep_name_idx[j];
						}
						app.scr_keep_msg_idx -= 1;
					}
					app.scr_keep_msg[(int)app.scr_keep_msg_idx] = app.now_scr_msg[i];
					app.scr_keep_name_idx[(int)app.scr_keep_msg_idx] = -1;
					if (i == 0)
					{
						app.scr_keep_name_idx[(int)app.scr_keep_msg_idx] = 1;
						app.keep_scr_name = app.now_scr_msg[i];
					}
					app.now_scr_msg[i] = string.Empty;
					app.scr_keep_msg_idx += 1;
				}
			}
		}
	}
}
