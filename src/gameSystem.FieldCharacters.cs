public partial class gameSystem
{
	private void gchr_Chara(GameLib app, int num, short x, short y, sbyte image_num, sbyte muki, sbyte char_type, sbyte move_type, short char_hp, short char_str, short char_def1, short char_def2, short char_spd, sbyte char_think, sbyte char_dam, short char_eve)
	{
		short makeX;
		short makeY;
		int[][] thinkFlags = new int[][]
		{
			new int[] { 64, 0 },
			new int[] { 256, 0 },
			new int[] { 128, 0 },
			new int[] { 128, 8 }
		};
		if (num >= 105)
		{
			return;
		}
		// The incoming x and y are in cell units; multiplying by KEY_DIR_27 converts them to the
		// dot coordinates that every gchr_ position array holds.
		x *= KEY_DIR_27;
		y *= KEY_DIR_27;
		// For slot 0 with a pending warp, the position and facing passed in are first saved to
		// scr_hensu 663, 664 and 518. They are then replaced by the stored warp position when
		// worpPosX is not negative. Clearing worpFlg afterwards makes this happen once per warp.
		if (num == 0 && app.worpFlg != 0)
		{
			app.scr_hensu[663] = x;
			app.scr_hensu[664] = y;
			app.scr_hensu[518] = muki;
			if (app.worpPosX >= 0)
			{
				x = (short)app.worpPosX;
				y = (short)app.worpPosY;
				muki = app.worpMuki;
			}
			if (app.worpFlg == 2)
			{
				app.worpWalk = 0;
				app.quick_save_flg = 2;
			}
			app.worpFlg = 0;
		}
		app.gchr_flg[num] |= 1;
		app.gchr_image_num[num] = image_num;
		// These offsets are added after scaling, so char_def2 and char_spd shift the position in
		// dots, not cells.
		x += char_def2;
		y += char_spd;
		app.gchr_make_x[num] = makeX = x;
		app.gchr_make_y[num] = makeY = y;
		app.gchr_make_muki[num] = app.gchr_muki[num] = app.gchr_move_muki[num] = muki;
		app.gchr_make_ang[num] = app.gchr_ang[num] = (sbyte)char_eve;
		app.gchr_move_type[num] = move_type;
		app.gchr_ptn_cnt[num] = 0;
		app.gchr_think_cnt[num] = 0;
		app.gchr_stp_cnt[num] = 0;
		// Old, object and current positions start out equal. gchr_disp relies on current equal to
		// object position to choose the standing frames for images up to 7.
		app.gchr_old_x[num] = (app.gchr_object_x[num] = (app.gchr_x[num] = x));
		app.gchr_old_y[num] = (app.gchr_object_y[num] = (app.gchr_y[num] = y));
		app.gchr_char_type[num] = char_type;
		app.gchr_atr_type[num] = 1;
		// char_str and char_def1 give the collision size in cells; it is stored in dots, matching
		// the position arrays.
		app.gchr_atr_size_x[num] = (short)(char_str * KEY_DIR_27);
		app.gchr_atr_size_y[num] = (short)(char_def1 * KEY_DIR_27);
		// A char_think value from 1 to 4 selects a row of thinkFlags. Column 0 is ORed into
		// gchr_flg and column 1 into gchr_flg2; for example, 4 sets 128 and 8.
		if (char_think != 0)
		{
			app.gchr_flg[num] |= thinkFlags[char_think - 1][0];
			app.gchr_flg2[num] |= thinkFlags[char_think - 1][1];
		}
		// HP is stored at ten times the given value, so char_hp 5 gives 50; slot 0 is later forced
		// to 1.
		app.gchr_hp[num] = (app.gchr_hp_max[num] = (short)(char_hp * 10));
		app.gchr_make_z[num] = (app.gchr_object_z[num] = (app.gchr_z[num] = 0));
		app.gchr_old_z[num] = app.gchr_bef_z[num] = 0;
		app.gchr_add_pru[num] = 0;
		app.gchr_add_pru_cnt[num] = app.gchr_rot_add[num] = 0;
		app.gchr_ang_idx[num] = 0;
		if (num == 0)
		{
			// When continuing, the position, spawn point and facing come back from scr_hensu 551
			// to 554 and 662, which the writes below store on every slot-0 setup.
			if (app.continue_flg != 0)
			{
				x = app.scr_hensu[551];
				app.gchr_old_x[num] = app.gchr_object_x[num] = app.gchr_x[num] = x;
				y = app.scr_hensu[552];
				app.gchr_old_y[num] = app.gchr_object_y[num] = app.gchr_y[num] = y;
				makeX = app.scr_hensu[553];
				makeY = app.scr_hensu[554];
				muki = (sbyte)app.scr_hensu[662];
				app.gchr_make_muki[num] = app.gchr_muki[num] = app.gchr_move_muki[num] = muki;
				app.gchr_make_ang[num] = app.gchr_ang[num] = 0;
				app.continue_flg = 0;
				app.quick_save_cansel = 0;
				app.ply_old_x = x;
				app.ply_old_y = y;
			}
			else if (app.worpWalk != 0)
			{
				// An even facing moves along x by (muki - 1) cells per 4 steps of worpWalk, so 0
				// goes left and 2 goes right. An odd facing moves along y by (2 - muki), so 1 goes
				// down and 3 goes up. For example, worpWalk 8 with muki 2 adds 2 * KEY_DIR_27.
				// Values below 4 give no shift because of integer division.
				if ((muki & 1) == 0)
				{
					x += (short)((muki - 1) * (app.worpWalk / 4) * KEY_DIR_27);
					app.gchr_old_x[num] = app.gchr_object_x[num] = app.gchr_x[num] = x;
				}
				else
				{
					y += (short)((2 - muki) * (app.worpWalk / 4) * KEY_DIR_27);
					app.gchr_old_y[num] = app.gchr_object_y[num] = app.gchr_y[num] = y;
				}
			}
			if (app.scr_hensu[267] == 0)
			{
				app.scr_hensu[220] = app.gchr_x[0];
				app.scr_hensu[221] = app.gchr_y[0];
			}
			app.gchr_hp[num] = (app.gchr_hp_max[num] = 1);
			// Writing the final position back here is what lets a later continue restore exactly
			// this spawn.
			app.scr_hensu[551] = x;
			app.scr_hensu[552] = y;
			app.scr_hensu[553] = (app.gchr_make_x[0] = makeX);
			app.scr_hensu[554] = (app.gchr_make_y[0] = makeY);
			app.scr_hensu[662] = muki;
			// chara_worp runs only after the object position and facing are settled, so it
			// receives the restored or shifted values.
			chara_worp(app, (short)app.gchr_object_x[0], (short)app.gchr_object_y[0], (sbyte)app.gchr_muki[0]);
			app.gchr_flg[num] |= 24576;
			// Slot 0 gets collision type 0, while every other slot keeps the 1 set above.
			app.gchr_atr_type[num] = 0;
			app.scr_hensu[92] = app.gchr_muki[0];
		}
		else if (num == 1 && image_num == 57)
		{
			x = app.scr_hensu[222];
			app.gchr_make_x[num] = app.gchr_old_x[num] = app.gchr_object_x[num] = app.gchr_x[num] = x;
			y = app.scr_hensu[223];
			app.gchr_make_y[num] = app.gchr_old_y[num] = app.gchr_object_y[num] = app.gchr_y[num] = y;
			muki = app.scr_flg[39];
			app.gchr_make_muki[num] = app.gchr_muki[num] = app.gchr_move_muki[num] = muki;
			app.gchr_make_ang[num] = app.gchr_ang[num] = 0;
			app.gchr_flg[num] |= 64;
		}
		else if (num == 2 && image_num == 58)
		{
			x = app.scr_hensu[93];
			app.gchr_make_x[num] = app.gchr_old_x[num] = app.gchr_object_x[num] = app.gchr_x[num] = x;
			y = app.scr_hensu[94];
			app.gchr_make_y[num] = app.gchr_old_y[num] = app.gchr_object_y[num] = app.gchr_y[num] = y;
			muki = app.scr_flg[40];
			app.gchr_make_muki[num] = app.gchr_muki[num] = app.gchr_move_muki[num] = muki;
			app.gchr_make_ang[num] = app.gchr_ang[num] = 0;
			app.gchr_flg[num] |= 64;
		}
		else if (image_num == 31)
		{
			// Flag 16777216 makes gchr_ptn_add advance this character's animation twice as fast.
			app.gchr_flg[num] |= 16777216;
			if (num == 3)
			{
				// Slot 3's position is drawn at random only while either stored coordinate is -1;
				// after that the stored pair is reused. Each try picks offsets of 0–173 and 0–176
				// cells from bases 1080 and 1160 dots. A cell is rejected if its map_data low byte
				// is at least KEY_DIR_19 or equals 10. It is also rejected if it lies in one of
				// the listed cell rectangles, is cell 101,195, sits on slot 2's stored position,
				// or matches the first ten entries of either jump table. The loop repeats until a
				// cell passes.
				if (app.scr_hensu[510] == -1 || app.scr_hensu[511] == -1)
				{
					int offset;
					int cellX;
					int cellY;
					bool placeable;
					do
					{
						offset = NextRandom(app) % 174;
						offset *= KEY_DIR_27;
						app.scr_hensu[510] = (short)(1080 + offset);
						offset = NextRandom(app) % 177;
						offset *= KEY_DIR_27;
						app.scr_hensu[511] = (short)(1160 + offset);
						placeable = true;
						cellX = app.scr_hensu[510] / KEY_DIR_27;
						cellY = app.scr_hensu[511] / KEY_DIR_27;
						if ((app.map_data[cellX][cellY] & 255) >= KEY_DIR_19 || (app.map_data[cellX][cellY] & 255) == 10)
						{
							placeable = false;
						}
						else if (cellX >= KEY_DIR_25 && cellX < KEY_DIR_ANA_ALL && cellY >= 186 && cellY < 197 || (cellX >= 122 && cellX < 130 && cellY >= 194 && cellY < 201 || (cellX >= 181 && cellX < 194 && cellY >= 152 && cellY < 165 || (cellX == 101 && cellY == 195 || (app.scr_hensu[93] == app.scr_hensu[510] && app.scr_hensu[94] == app.scr_hensu[511])))))
						{
							placeable = false;
						}
						for (int jumpIdx = 0; jumpIdx < 10; jumpIdx++)
						{
							if (map_jump_pos_tbl[jumpIdx][0] == cellX && map_jump_pos_tbl[jumpIdx][1] == cellY)
							{
								placeable = false;
								break;
							}
							if (air_ship_jump_pos_tbl[jumpIdx][0] == cellX && air_ship_jump_pos_tbl[jumpIdx][1] == cellY)
							{
								placeable = false;
								break;
							}
						}
					}
					while (!placeable);
				}
				app.gchr_make_x[num] = app.gchr_old_x[num] = app.gchr_object_x[num] = app.gchr_x[num] = app.scr_hensu[510];
				app.gchr_make_y[num] = app.gchr_old_y[num] = app.gchr_object_y[num] = app.gchr_y[num] = app.scr_hensu[511];
			}
		}
		else if (image_num == 36)
		{
			// tboxIdx remembers the first slot using image 36, so later chests number themselves
			// from it. For example, tboxIdx 20, num 22 and map_item_num 5 give itemIdx 7.
			if (app.tboxIdx == -1)
			{
				app.tboxIdx = num;
			}
			int map_item_num = get_map_item_num(app, (int)app.scr_hensu[267], (int)app.scr_hensu[268]);
			int itemIdx = num - app.tboxIdx + map_item_num;
			int map_item_cnt = get_map_item_cnt(app, (int)app.scr_hensu[267], (int)app.scr_hensu[268]);
			// If the index is in range and bit itemIdx + 1 is set in the two scr_hensu words at
			// 557 + 2 * scr_hensu[267], the chest is shown with image KEY_DIR_24 and flag
			// 536870912. Its map_ex_data cells keep only their low six bits. Otherwise those cells
			// get every bit from 6 upward set.
			if (itemIdx < KEY_DIR_19 && num - app.tboxIdx < map_item_cnt && sint_bit_get(app, app.scr_hensu, (int)(557 + app.scr_hensu[267] * 2), 2, itemIdx + 1) != 0)
			{
				app.gchr_image_num[num] = KEY_DIR_24;
				app.gchr_flg[num] |= 536870912;
				if (app.scr_hensu[267] == 0)
				{
					app.map_ex_data[x / app.map_cel_size][y / app.map_cel_size] &= 63;
				}
				else
				{
					// Away from area 0 the chest covers 2×2 cells. cell / 2 and cell % 2 visit
					// offsets (0,0), (0,1), (1,0) and (1,1).
					int cell = 0;
					while (cell < 4)
					{
						app.map_ex_data[x / app.map_cel_size + cell / 2][y / app.map_cel_size + cell % 2] &= 63;
						cell++;
					}
				}
			}
			else if (app.scr_hensu[267] == 0)
			{
				app.map_ex_data[x / app.map_cel_size][y / app.map_cel_size] |= -64;
			}
			else
			{
				int cell = 0;
				while (cell < 4)
				{
					app.map_ex_data[x / app.map_cel_size + cell / 2][y / app.map_cel_size + cell % 2] |= -64;
					cell++;
				}
			}
			// map_item_max_add is called on both paths, with char_dam - 1 and the computed item
			// index.
			map_item_max_add(app, char_dam - 1, itemIdx);
		}
		else if (char_type == 12)
		{
			mini_map_point_set(app, (int)app.gchr_x[num], (int)app.gchr_y[num], (int)app.gchr_atr_size_x[num], (int)app.gchr_atr_size_y[num], 2);
		}
		else if (char_type == 13)
		{
			// Overwriting gchr_flg2 with 2 discards any think bits set above. For move types 0 to
			// 2, worp_chr_idx keeps the last slot seen, while mst_chr_idx and obj_chr_idx keep the
			// lowest one. Each of these three is turned into char_type 2 with move_type 1 and flag
			// 16, and that flag makes gchr_chk_life return false.
			app.gchr_flg2[num] = 2;
			switch (move_type)
			{
			case 0:
				app.worp_chr_idx = num;
				app.gchr_flg[num] |= 16;
				app.gchr_char_type[num] = 2;
				app.gchr_move_type[num] = 1;
				break;
			case 1:
				if (app.mst_chr_idx > num)
				{
					app.mst_chr_idx = num;
				}
				app.gchr_flg[num] |= 16;
				app.gchr_char_type[num] = 2;
				app.gchr_move_type[num] = 1;
				break;
			case 2:
				if (app.obj_chr_idx > num)
				{
					app.obj_chr_idx = num;
				}
				app.gchr_flg[num] |= 16;
				app.gchr_char_type[num] = 2;
				app.gchr_move_type[num] = 1;
				break;
			case 3:
				break;
			}
		}
	}

	private bool gchr_chk_life(GameLib app, int num)
	{
		// A slot is live when bit 1 is set and bit 16 is clear. For example, flags 1 give true and
		// flags 17 give false.
		return (app.gchr_flg[num] & 17) == 1;
	}

	private void gchr_Reset(GameLib app, int num)
	{
		// The hit attribute is cleared at the current object position before that position is
		// overwritten; in the reverse order the clear would land on the spawn cells. Animation
		// counters and z are left unchanged.
		set_hit_atr(app, (short)app.gchr_object_x[num], (short)app.gchr_object_y[num], (int)app.gchr_atr_size_x[num], (int)app.gchr_atr_size_y[num], false);
		app.gchr_old_x[num] = (app.gchr_object_x[num] = (app.gchr_x[num] = app.gchr_make_x[num]));
		app.gchr_old_y[num] = (app.gchr_object_y[num] = (app.gchr_y[num] = app.gchr_make_y[num]));
		app.gchr_muki[num] = app.gchr_move_muki[num] = app.gchr_make_muki[num];
		app.gchr_ang[num] = app.gchr_make_ang[num];
	}

	private void draw_chr(GameLib app, int idx, int x, int y, short pat, int alpha)
	{
		// Zero clip width and height disable the optional clip rectangle in draw_chr_sub.
		draw_chr_sub(app, idx, x, y, pat, alpha, 0, 0, 0, 0);
	}

	private void draw_chr_sub(GameLib app, int idx, int x, int y, short pat, int alpha, int cx2, int cy2, int cwh2, int cht2)
	{
		// Each pattern is six consecutive ints in CharacterPatterns. Entries 0 and 1 are the
		// source position, 2 and 3 the size, and 4 and 5 the anchor subtracted from the draw
		// position.
		int[] pattern = new int[6];
		pat *= 6;
		int num = 0;
		while (num < 6)
		{
			pattern[num] = this.CharacterPatterns[pat + num];
			num++;
		}
		int height = pattern[3];
		int offsetX = pattern[4];
		int offsetY = pattern[5];
		int width = pattern[2];
		int rightEdge = app.scr_put_dot_size_x + app.map_write_ofx + app.map_offset_x + app.map_stop_err_ofx;
		// Horizontal early-out: a sprite past the right edge has its width trimmed and is skipped
		// if nothing remains, and a sprite wholly left of zero is skipped.
		if (x - offsetX + width > rightEdge)
		{
			width = app.scr_put_dot_size_x - (x - offsetX);
			if (width <= 0)
			{
				return;
			}
		}
		else if (x - offsetX + width <= 0)
		{
			return;
		}
		x += app.scr_ofs_x;
		y += app.scr_ofs_y;
		// Bit 4 of trans_mode flips the sprite for this call only; sprite_hanten_flg is cleared at
		// the end on every path that reaches it. The low two bits give a rotation in 90-degree
		// steps, so trans_mode 5 means flipped and turned 90.
		if ((app.trans_mode & 4) != 0)
		{
			this.sprite_hanten_flg = 1;
		}
		int rotation = (app.trans_mode & 3) * 90;
		if (app.img_type_tbl[idx] == 1)
		{
			// An all_img entry of -1 leaves the sprite undrawn.
			if (this.all_img[idx] != -1)
			{
				SprReqSub(this.all_img[idx], x - offsetX, y - offsetY, pattern[0], pattern[1], pattern[2], height, 0, 0, 100, 100, rotation, 0, 0, alpha, 100);
			}
		}
		else if (app.img_type_tbl[idx] == 2)
		{
			int a = x - offsetX;
			int b = y - offsetY;
			int[] array = new int[4];
			array[0] = pattern[0] & 255;
			array[1] = pattern[1] & 255;
			int num6 = width;
			int num7 = height;
			// Odd modes rotate by 90 or 270 degrees, so the on-screen width and height swap before
			// clipping.
			if (app.trans_mode == 1 || app.trans_mode == 3 || app.trans_mode == 5 || app.trans_mode == 7)
			{
				num = num6;
				num6 = num7;
				num7 = num;
			}
			// The clipped sizes here only decide whether anything is visible. drawTex_cut still
			// receives the unclipped position and the pattern's 8-bit source rectangle.
			if (a < 0)
			{
				num6 += a;
				a = 0;
			}
			if (b < 0)
			{
				num7 += b;
				b = 0;
			}
			if (cwh2 != 0 && cht2 != 0)
			{
				if (cx2 > a)
				{
					num6 -= cx2 - a;
					a = cx2;
				}
				if (cy2 > b)
				{
					num7 -= cy2 - b;
					b = cy2;
				}
				if (cx2 + cwh2 < a + num6)
				{
					num6 -= a + num6 - (cx2 + cwh2);
				}
				if (cy2 + cht2 < b + num7)
				{
					num7 -= b + num7 - (cy2 + cht2);
				}
			}
			if (a + num6 > gameSystem.game_disp_width)
			{
				num6 = gameSystem.game_disp_width - a;
			}
			if (b + num7 > gameSystem.game_disp_height)
			{
				num7 = gameSystem.game_disp_height - b;
			}
			if (num6 > 0 && num7 > 0)
			{
				array[2] = pattern[2] & 255;
				array[3] = pattern[3] & 255;
				drawTex_cut(app, idx, x - offsetX, y - offsetY, alpha, 0, 1, array);
			}
		}
		this.sprite_hanten_flg = 0;
	}

	private void draw_chr_trans(GameLib app, int idx, int x, int y, short[] tbl, int flg, int alpha)
	{
		int height = tbl[3] & 255;
		int offsetX = tbl[4] & 255;
		int offsetY = tbl[5] & 255;
		if (app.img_type_tbl[idx] == 1)
		{
			IdrawImageNumCut(idx, x - offsetX, y - offsetY, (int)tbl[0], (int)tbl[1], (int)tbl[2], height);
		}
		else if (app.img_type_tbl[idx] == 2)
		{
			// Single-bit flg values 1 to 64 map to trans_mode 1 to 7; any other value means no
			// transform. trans_mode is set back to 0 only when a draw happens.
			switch (flg)
			{
			case 1:
				app.trans_mode = 1;
				break;
			case 2:
				app.trans_mode = 2;
				break;
			case 4:
				app.trans_mode = 3;
				break;
			case 8:
				app.trans_mode = 4;
				break;
			case 16:
				app.trans_mode = 5;
				break;
			case 32:
				app.trans_mode = 6;
				break;
			case 64:
				app.trans_mode = 7;
				break;
			default:
				app.trans_mode = 0;
				break;
			}
			int num4 = x - offsetX;
			int num5 = y - offsetY;
			int[] array = new int[4];
			array[0] = ((int)tbl[0] & 255);
			array[1] = ((int)tbl[1] & 255);
			array[2] = ((int)tbl[2] & 255);
			array[3] = ((int)tbl[3] & 255);
			int num8 = array[2];
			int num7 = array[3];
			if (num4 < 0)
			{
				num8 += num4;
				num4 = 0;
			}
			if (num5 < 0)
			{
				num7 += num5;
				num5 = 0;
			}
			// Odd modes swap the checked width and height, as in draw_chr_sub.
			if (app.trans_mode == 1 || app.trans_mode == 3 || app.trans_mode == 5 || app.trans_mode == 7)
			{
				array[2] = num8;
				num8 = num7;
				num7 = array[2];
			}
			if (num8 > 0 && num7 > 0)
			{
				drawTex_cut(app, idx, x - offsetX, y - offsetY, alpha, 0, 1, array);
				app.trans_mode = 0;
			}
		}
	}

	private void draw_chr_tbl(GameLib app, int idx, int x, int y, short[] tbl)
	{
		int height = tbl[3] & 255;
		int offsetX = tbl[4] & 255;
		int offsetY = tbl[5] & 255;
		if (app.img_type_tbl[idx] == 1)
		{
			IdrawImageNumCut(idx, x - offsetX, y - offsetY, (int)tbl[0], (int)tbl[1], (int)tbl[2], height);
			return;
		}
		if (app.img_type_tbl[idx] == 2)
		{
			int num4 = x - offsetX;
			int num5 = y - offsetY;
			int[] array = new int[4];
			array[0] = ((int)tbl[0] & 255);
			array[1] = ((int)tbl[1] & 255);
			int num6 = (array[2] = ((int)tbl[2] & 255));
			int num7 = (array[3] = ((int)tbl[3] & 255));
			if (num4 < 0)
			{
				num6 += num4;
				num4 = 0;
			}
			if (num5 < 0)
			{
				num7 += num5;
				num5 = 0;
			}
			if (num6 > 0 && num7 > 0)
			{
				// This variant never transforms and passes alpha 0.
				drawTex_cut(app, idx, x - offsetX, y - offsetY, 0, 0, 1, array);
			}
		}
	}

	private void gchr_disp(GameLib app, int num)
	{
		// Flag 32 or image 0 hides the character. Flag 256 makes it blink by drawing only on odd
		// sysTim ticks.
		if ((app.gchr_flg[num] & 32) != 0 || (int)app.gchr_image_num[num] == 0)
		{
			return;
		}
		if ((app.gchr_flg[num] & 256) != 0 && (app.sysTim & 1) == 0)
		{
			return;
		}
		int screenX = (int)app.gchr_x[num] - app.scr_x + app.map_write_ofx + app.map_offset_x + app.map_stop_err_ofx;
		int screenY = (int)app.gchr_y[num] - app.scr_y + app.map_write_ofy + app.map_offset_y;
		// z is fixed point at 4096 per dot and lifts the sprite upward; for example, z 8192 raises
		// it 2 dots.
		screenY -= (int)((int)app.gchr_z[num] / 4096f);
		if (app.gchr_add_pru_cnt[num] != 0)
		{
			screenX += (int)app.gchr_add_pru[num];
		}
		int pattern;
		if ((int)app.gchr_image_num[num] >= 36)
		{
			// With bit 32768 set, the low 15 bits are the pattern itself. Otherwise the frame is
			// looked up at facing * 4 + ptn_cnt / 3, so the counter's 0–11 range covers four
			// frames per facing; for example, muki 2 with count 7 gives index 10.
			pattern = (int)app.image_ptn[(int)app.gchr_image_num[num]];
			if ((pattern & 32768) == 0)
			{
				pattern = (int)this.CharacterPatternTable[pattern][(int)app.gchr_muki[num] * 4 + (int)app.gchr_ptn_cnt[num] / 3];
			}
			else
			{
				pattern &= 32767;
			}
			draw_chr(app, 9, screenX, screenY, (short)pattern, 100);
			// Image 46 repeats the same frame every 40 dots down its collision height.
			if ((int)app.gchr_image_num[num] == 46)
			{
				int row = 1;
				while (row < (int)app.gchr_atr_size_y[num] / 40)
				{
					draw_chr(app, 9, screenX, screenY + row * 40, (short)pattern, 100);
					row++;
				}
			}
		}
		else if ((int)app.gchr_image_num[num] >= 32)
		{
			// Images 32 to 35 index map_mon_put_dat, where 9999 means nothing to draw. A nonzero
			// low byte mirrors the sprite through flag 8, and the high byte chooses alpha 0 or 1.
			int monIdx = (int)app.gchr_image_num[num] - 32;
			if (app.map_mon_put_dat[monIdx][0] != 9999)
			{
				int imageIdx = app.map_mon_put_dat[monIdx][0];
				int flip = app.map_mon_put_dat[monIdx][1] & 255;
				int flipAlpha = app.map_mon_put_dat[monIdx][1] & 65280;
				if (flip == 0)
				{
					draw_chr_tbl(app, imageIdx, screenX, screenY, app.map_mon_pat_tbl[imageIdx - 12]);
				}
				else if (flipAlpha == 0)
				{
					draw_chr_trans(app, imageIdx, screenX, screenY, app.map_mon_pat_tbl[imageIdx - 12], 8, 0);
				}
				else
				{
					draw_chr_trans(app, imageIdx, screenX, screenY, app.map_mon_pat_tbl[imageIdx - 12], 8, 1);
				}
			}
		}
		else
		{
			int ptnIdx = 0;
			pattern = (int)app.image_ptn[(int)app.gchr_image_num[num]];
			if ((pattern & 32768) == 0)
			{
				ptnIdx = (int)app.gchr_muki[num] * 4 + (int)app.gchr_ptn_cnt[num] / 3;
				pattern = (int)this.CharacterPatternTable[(int)app.image_ptn[(int)app.gchr_image_num[num]]][ptnIdx];
			}
			else
			{
				pattern &= 32767;
			}
			// For slot 0, scr_flg[37] value 1 draws image 57's frame instead. Any other nonzero
			// value draws pattern 162, or 163 once air_ship_ofy exceeds 24, with image 58's frame
			// raised by air_ship_ofy above it. Both return before the shadow and the scr_hensu
			// updates below.
			if (num == 0 && (int)app.scr_flg[37] != 0)
			{
				if ((int)app.scr_flg[37] == 1)
				{
					draw_chr(app, 9, screenX, screenY, this.CharacterPatternTable[(int)app.image_ptn[57]][(int)app.gchr_muki[num] * 4 + (int)app.gchr_ptn_cnt[num] / 3], 100);
					return;
				}
				pattern = 162;
				if ((int)app.air_ship_ofy > 24)
				{
					pattern = 163;
				}
				draw_chr(app, 9, screenX + 4, screenY, (short)pattern, 100);
				draw_chr(app, 9, screenX, screenY - (int)app.air_ship_ofy, this.CharacterPatternTable[(int)app.image_ptn[58]][(int)app.gchr_muki[num] * 4 + (int)app.gchr_ptn_cnt[num] / 3], 100);
				return;
			}
			app.trans_mode = 0;
			if ((int)app.gchr_ang[num] != 0)
			{
				app.trans_mode = app.gchr_ang[num];
			}
			int imageNum = (int)app.gchr_image_num[num];
			// While all_amr_soubi_chk(app, 195) is nonzero, images below 29, and image 31 facing
			// 3, are drawn as image 29. ptnIdx is still 0 here when the original pattern was a
			// direct one.
			if (all_amr_soubi_chk(app, 195) != 0)
			{
				if (imageNum < 29 || (imageNum == 31 && (int)app.gchr_muki[num] == 3))
				{
					imageNum = 29;
					pattern = (int)app.image_ptn[imageNum];
					if ((pattern & 32768) == 0)
					{
						pattern = (int)this.CharacterPatternTable[(int)app.image_ptn[imageNum]][ptnIdx];
					}
					else
					{
						pattern &= 32767;
					}
				}
			}
			// Facing 0 for images below 30 is drawn mirrored; adding the angle, as in 1 + 4 = 5,
			// combines the mirror with a rotation.
			if ((int)app.gchr_muki[num] == 0 && imageNum < 30)
			{
				app.trans_mode = 4;
				if ((int)app.gchr_ang[num] != 0)
				{
					app.trans_mode = (short)((int)app.gchr_ang[num] + 4);
				}
			}
			// Images up to 7 that are not moving use the row 6 further on in
			// CharacterPatternTable. Image 1 is excluded while mini_map_wait is nonzero.
			if (imageNum <= 7 && (int)app.gchr_x[num] == (int)app.gchr_object_x[num] && (int)app.gchr_y[num] == (int)app.gchr_object_y[num])
			{
				if ((int)app.gchr_image_num[num] != 1 || app.mini_map_wait == 0)
				{
					pattern = (int)this.CharacterPatternTable[(int)app.image_ptn[imageNum] + 6][ptnIdx];
				}
			}
			__setColor(app, 0);
			if (imageNum != 31)
			{
				// Angled characters get a 40×10 shadow, with a different offset depending on
				// gchr_ang_idx. Others get 28×10. Flag bit 31 suppresses the shadow in both cases.
				if ((int)app.gchr_ang[num] != 0 && (int)app.gchr_ang[num] != 2)
				{
					int num8 = 40;
					int num9 = 10;
					if ((int)app.gchr_ang_idx[num] != 0)
					{
						screenX -= 6;
						screenY += 6;
						if ((app.gchr_flg[num] & -2147483648) == 0)
						{
							fillRoundRect(screenX + 4, screenY + 24, num8, num9, num8, num9);
						}
					}
					else
					{
						if ((app.gchr_flg[num] & -2147483648) == 0)
						{
							fillRoundRect(screenX + 4, screenY + 30, num8, num9, num8, num9);
						}
						screenY += 18;
					}
					if (imageNum == 29)
					{
						if ((int)app.gchr_ang[num] == 1)
						{
							screenX += 10;
						}
						else if ((int)app.gchr_ang[num] == 3)
						{
							screenX -= 16;
						}
					}
				}
				else if ((app.gchr_flg[num] & -2147483648) == 0)
				{
					int num10 = 28;
					int num11 = 10;
					// Adding z / 4096 back cancels the lift applied to screenY, so the shadow
					// stays on the ground under a raised sprite.
					if ((int)app.gchr_z[num] != 0 && (int)app.gchr_old_z[num] > 0)
					{
						fillRoundRect(screenX + 6, screenY + 30 + (int)((int)app.gchr_z[num] / 4096f), num10, num11, num10, num11);
					}
					else
					{
						fillRoundRect(screenX + 6, screenY + 30, num10, num11, num10, num11);
					}
				}
			}
			draw_chr(app, (int)this.img_ofs_tbl[imageNum], screenX, screenY, (short)pattern, 100);
			app.trans_mode = 0;
			if (num == 0)
			{
				// Slot 0 also records a point 20 dots into its sprite, moved 40 dots toward its
				// facing: 3 adds to y, 1 subtracts from y, 0 adds to x and 2 subtracts from x.
				app.scr_hensu[234] = (short)(screenX + 20);
				app.scr_hensu[235] = (short)(screenY + 20);
				if ((int)app.gchr_muki[0] == 3)
				{
					app.scr_hensu[235] += 40;
				}
				else if ((int)app.gchr_muki[0] == 1)
				{
					app.scr_hensu[235] -= 40;
				}
				else if ((int)app.gchr_muki[0] == 0)
				{
					app.scr_hensu[234] += 40;
				}
				else if ((int)app.gchr_muki[0] == 2)
				{
					app.scr_hensu[234] -= 40;
				}
			}
		}
	}

	private void gchr_cnt_ctrl(GameLib app, int num)
	{
		// Hidden characters with flag 32 do not animate.
		if ((int)(app.gchr_flg[num] & 32) == 0)
		{
			gchr_ptn_add(app, num, 1);
		}
	}

	private void gchr_ptn_add(GameLib app, int num, int add)
	{
		int pattern = (int)app.image_ptn[(int)app.gchr_image_num[num]];
		// Direct patterns and characters with flag 64 keep a fixed frame.
		if ((pattern & 32768) == 0 && (app.gchr_flg[num] & 64) == 0)
		{
			if ((app.gchr_flg[num] & 16777216) != 0)
			{
				add *= 2;
			}
			// The counter wraps modulo 12; for example, 11 + 2 gives 1. A -1 entry in the frame
			// table marks a shorter cycle, and the counter restarts at 0 when it reaches one.
			app.gchr_ptn_cnt[num] = (sbyte)((app.gchr_ptn_cnt[num] + add) % 12);
			if ((int)this.CharacterPatternTable[(int)app.image_ptn[(int)app.gchr_image_num[num]]][(int)app.gchr_muki[num] * 4 + (int)app.gchr_ptn_cnt[num] / 3] == -1)
			{
				app.gchr_ptn_cnt[num] = 0;
			}
		}
	}
}
