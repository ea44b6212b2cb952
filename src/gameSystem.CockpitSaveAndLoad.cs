/*
 * Draws the on-screen control overlay (a frame sprite with a direction indicator, a pad button,
 * soft-key labels and their touch regions) and provides small drawing and lookup helpers. It also
 * saves and loads game state. game_save copies the live scr_flg/scr_hensu arrays into the mem_
 * copies, packs them into any_buff (0x385 flag bytes, then the variables from offset 0x385) and
 * writes data slot 1+save_no; game_load reverses this. Slot 3 is a special record, marked by
 * spc_record_flg only while a save, load or check runs. map_img_free releases map-scene textures,
 * and map_img_set reloads them one stage per call, keyed by map_img_set_cnt.
 */
using UnityEngine;

public partial class gameSystem
{
	private void cock_waku_draw(GameLib app, int mode)
	{
		int i;
		int image_id;
		int ckpt_k;
		int wakuTy;
		int j;
		int l;
		int size;
		int cycle;
		int m;
		int padWait;
		int ptn;
		
		// Frame scale is 100, or 80 when sys_save[KEY_DIR_15] is 2. i and padWait default to 3 and
		// become 0 only when the frame or pad branch runs; they are stored into touch_area_wait
		// and pad_area_wait at the end.
		wakuTy = 100;
		l = 0;
		// Key requests below run with sys_key_req_non_flg cleared; the saved value is restored on
		// the last line.
		sbyte temporaryId = app.sys_key_req_non_flg;
		m = 0;
		// m is 1 when scr_hensu[247] is 3, 5, 6, 7, 8 or 9, which forces the overlay on whatever
		// the phase or message state.
		if ((((app.scr_hensu[247] == 5) || (app.scr_hensu[247] == 9)) || (app.scr_hensu[247] == 7)) || (((app.scr_hensu[247] == 8) || (app.scr_hensu[247] == 3)) || (app.scr_hensu[247] == 6)))
		{
			m = 1;
		}

		i = 3;
		padWait = 3;
		if ((app.gamPha != KEY_DIR_0) || (m != 0) || ((!this.Scr_lock_chk(app) && (app.scr_msg_wait == 0)) || (this.Scr_lock_chk(app) && (app.scr_msg_wait == 2))))
		{
			if ((app.key_spr_not_draw == 0) && (app.sys_save[KEY_DIR_15] != 0))
			{
				size = ((game_disp_width - 120) - 55) + KEY_DIR_SC_UP;
				cycle = ((game_disp_height - 120) - 83) + KEY_DIR_SC_UP;
				// A nonzero wait skips drawing for this frame, but i is still reset to 0, so
				// drawing resumes on the next frame after the overlay reappears.
				if (app.touch_area_wait == 0)
				{
					if (app.sys_save[KEY_DIR_15] == 2)
					{
						wakuTy = 80;
					}
					image_id = app.sys_save[199];
					if ((app.scr_flg[KEY_DIR_24] != 0) || ((app.scr_flg[58] != 0) && (app.gchr_x[2] == app.gchr_x[0]) && (app.gchr_y[2] == app.gchr_y[0])))
					{
						if ((image_id == 0) && ((app.mnuFlg & KEY_DIR_19) == 0))
						{
							image_id = KEY_DIR_ANA_ALL;
						}
					}
					// Texture 1 is shown while SELECT is held and not_flip_cnt is 0; texture 0 is
					// shown otherwise.
					if ((app.not_flip_cnt == 0) && ((app.joy & _KEY_DIR_SELECT) != 0L))
					{
						this.SprReqSub(this.sys_tex_font[1], size, cycle, 0, 0, this.get_sys_image_size(1, 0), this.get_sys_image_size(1, 1), 0, 0, wakuTy, wakuTy, 0, -1, 0, image_id, 100);
					}
					else
					{
						this.SprReqSub(this.sys_tex_font[0], size, cycle, 0, 0, this.get_sys_image_size(0, 0), this.get_sys_image_size(0, 1), 0, 0, wakuTy, wakuTy, 0, -1, 0, image_id, 100);
					}
					size = 14 + app.key_disp_ofs[0].OffsetX;
					cycle = 210 + app.key_disp_ofs[0].OffsetY;
					if (app.key_deg != -1)
					{
						long[] keys = new long[]   {
								64L,
								65L,
								1L,
								0x81L,
								0x80L,
								0x88L,
								8L,
								0x48L
						};

						// image_id is reused as the loop counter. The first flag set decides the
						// texture: bit 0x40 gives 3, else bit 1 gives 4, else bit 0x80 gives 5,
						// else 6. For example, 0x48 gives 3, 0x81 gives 4, 0x88 gives 5 and 8
						// gives 6.
						for (image_id = 0; image_id < 8; image_id++)
						{
							if (app.analog_key_dir_flg == keys[image_id])
							{
								ckpt_k = 6;
								if ((keys[image_id] & 0x40L) != 0L)
								{
									ckpt_k = 3;
								}
								else if ((keys[image_id] & 1L) != 0L)
								{
									ckpt_k = 4;
								}
								else if ((keys[image_id] & 0x80L) != 0L)
								{
									ckpt_k = 5;
								}
								this.SprReqSub(this.sys_tex_font[ckpt_k], size, cycle, 0, 0, this.get_sys_image_size(ckpt_k, 0), this.get_sys_image_size(ckpt_k, 1), 0, 0, wakuTy, wakuTy, 0, -1, 0, app.sys_save[199], 100);
								break;
							}
						}
						// No match leaves the counter at 8, so texture 2 is drawn instead.
						if (image_id == 8)
						{
							this.SprReqSub(this.sys_tex_font[2], size, cycle, 0, 0, this.get_sys_image_size(2, 0), this.get_sys_image_size(2, 1), 0, 0, wakuTy, wakuTy, 0, -1, 0, app.sys_save[199], 100);
						}
					}
					else
					{
						this.SprReqSub(this.sys_tex_font[2], size, cycle, 0, 0, this.get_sys_image_size(2, 0), this.get_sys_image_size(2, 1), 0, 0, wakuTy, wakuTy, 0, -1, 0, app.sys_save[199], 100);
					}
				}
				i = 0;
			}
			else if ((app.scr_flg[KEY_DIR_24] != 0) || ((app.scr_flg[58] != 0) && (app.gchr_x[2] == app.gchr_x[0]) && (app.gchr_y[2] == app.gchr_y[0])))
			{
				if (app.scr_hensu[247] != 3)
				{
					size = ((game_disp_width - 120) - 55) + KEY_DIR_SC_UP;
					cycle = ((game_disp_height - 120) - 83) + KEY_DIR_SC_UP;
					if ((((app.touch_area_wait == 0) && ((app.mnuFlg & KEY_DIR_19) == 0)) && (((app.gamPha != KEY_DIR_26) && (app.gamPha != KEY_DIR_21)) && ((app.gamPha != KEY_DIR_12) && (app.gamPha != KEY_DIR_12) && (app.gamPha != KEY_DIR_13))) && (app.gamPha != KEY_DIR_14)))
					{
						if (app.sys_save[KEY_DIR_15] == 2)
						{
							wakuTy = 80;
						}
						image_id = app.sys_save[199];
						if (image_id == 0)
						{
							image_id = KEY_DIR_ANA_ALL;
						}
						if ((app.not_flip_cnt == 0) && ((app.joy & _KEY_DIR_SELECT) != 0L))
						{
							this.SprReqSub(this.sys_tex_font[1], size, cycle, 0, 0, this.get_sys_image_size(1, 0), this.get_sys_image_size(1, 1), 0, 0, wakuTy, wakuTy, 0, -1, 0, image_id, 100);
						}
						else
						{
							this.SprReqSub(this.sys_tex_font[0], size, cycle, 0, 0, this.get_sys_image_size(0, 0), this.get_sys_image_size(0, 1), 0, 0, wakuTy, wakuTy, 0, -1, 0, image_id, 100);
						}
					}
					i = 0;
				}
			}
			if (app.key_pad_not_draw == 0)
			{
				if (app.pad_area_wait == 0)
				{
					j = 150;
					if ((app.not_flip_cnt == 0) && ((app.joy & _KEY_DIR_31) != 0L))
					{
						// all_ptn holds four ints per pattern, so 0x588 is pattern 0x162 times 4,
						// and 0x4f0 is pattern 0x13c times 4. This matches the image index used.
						ptn = 0x588;
						this.SprReqSub(this.all_img[app.all_idx[0x162]], ((game_disp_width - 150) - 0x3b) + j - 10, game_disp_height - KEY_DIR_18, app.all_ptn[ptn], app.all_ptn[ptn + 1], app.all_ptn[ptn + 2], app.all_ptn[ptn + 3], 0, 0, KEY_DIR_ANA_ALL, KEY_DIR_ANA_ALL, 0, -1, 0, app.sys_save[199], 100);
					}
					else
					{
						ptn = 0x4f0;
						this.SprReqSub(this.all_img[app.all_idx[0x13c]], ((game_disp_width - 150) - 0x3b) + j - 10, game_disp_height - KEY_DIR_18, app.all_ptn[ptn], app.all_ptn[ptn + 1], app.all_ptn[ptn + 2], app.all_ptn[ptn + 3], 0, 0, KEY_DIR_ANA_ALL, KEY_DIR_ANA_ALL, 0, -1, 0, app.sys_save[199], 100);
					}
					// l records the pad height so that the bottom touch region below stops above
					// the pad.
					l = KEY_DIR_27;
				}
				padWait = 0;
			}
		}
		app.touch_area_wait = (sbyte)i;
		app.pad_area_wait = (sbyte)padWait;
		app.sys_key_req_non_flg = 0;
		if ((app.gamPha != KEY_DIR_21) || (app.btl_jump == 1))
		{
			ckpt_k = 0;
			// When the message window is raised, both soft keys and their touch boxes move down by
			// 0x74.
			if (app.scr_msg_disp_up_flg != 0)
			{
				ckpt_k = 0x74;
			}
			if (app.c_menu_return[0] != 0)
			{
				this.draw_ptn(app, 0x133, 0, 0 + ckpt_k);
				this.__setColor(app, 0xffffff);
				this.setHutiColor(app, 0);
				if (japan)
				{
					// c_menu_return[0] indexes the label table for the left key (request id 8) and
					// c_menu_return[1] the right key (id 9). japan picks the table.
					this.drawString_sub(app, sftKeyTbl[app.c_menu_return[0]], 60, 11 + ckpt_k, 5);
				}
				else
				{
					this.drawString_sub(app, e_sftKeyTbl[app.c_menu_return[0]], 60, 11 + ckpt_k, 5);
				}
				this.sys_key_req(8, 0, 0 + ckpt_k, KEY_ALL_WORK_IDX, 66, 1, 2);
			}
			if (app.c_menu_return[1] != 0)
			{
				this.draw_ptn(app, 0x133, game_disp_width - KEY_ALL_WORK_IDX, 0 + ckpt_k);
				this.__setColor(app, 0xffffff);
				this.setHutiColor(app, 0);
				if (japan)
				{
					this.drawString_sub(app, sftKeyTbl[app.c_menu_return[1]], (game_disp_width - KEY_ALL_WORK_IDX) + 60, 11 + ckpt_k, 5);
				}
				else
				{
					this.drawString_sub(app, e_sftKeyTbl[app.c_menu_return[1]], (game_disp_width - KEY_ALL_WORK_IDX) + 60, 11 + ckpt_k, 5);
				}
				this.sys_key_req(9, game_disp_width - KEY_ALL_WORK_IDX, 0 + ckpt_k, KEY_ALL_WORK_IDX, 66, 1, 2);
			}
		}
		if (((app.gamPha != 99) && ((app.mnuFlg & KEY_DIR_ASTER) == 0)) && ((app.title_jump == 0) && !app.battle_flg))
		{
			ckpt_k = 0;
			if (app.scr_msg_disp_up_flg != 0)
			{
				this.sys_key_req(KEY_DIR_26, 0, 0, game_disp_width, 108, 1, 2);
				ckpt_k = 110;
			}
			// The region's bottom edge is always at game_disp_height minus l. With ckpt_k 0 and l
			// 0 it starts at height-396 and is 396 tall; with ckpt_k 110 it starts at height-286
			// and is 286 tall.
			this.sys_key_req(KEY_DIR_27, 0, ((game_disp_height - 116) + ckpt_k) - 280, game_disp_width, ((116 - ckpt_k) + 280) - l, 1, 2);
		}
		app.sys_key_req_non_flg = temporaryId;
	}

	private void draw_kazu_big(GameLib app, int data, int zketa, int psX, int psY)
	{
		// Digits are drawn right to left, 14 pixels apart, starting at psX. zketa is the minimum
		// digit count, padded with zeros. For example, data 7 with zketa 3 draws 7, 0, 0 at psX,
		// psX-14 and psX-28. The do-while draws one 0 for data 0.
		do
		{
			int digit = data % 10;
			data /= 10;
			this.draw_ptn(app, 0 + digit, psX, psY);
			psX -= 14;
			if (zketa != 0)
			{
				zketa--;
			}
		}
		while ((data != 0) || (zketa != 0));
	}

	private void menu_ckpt_item_draw(GameLib app, int menu_item, int x, int y, int menu_item_type, int menu_item_sel, int key_req)
	{
		// Item types 0 to 3 map to patterns 1, 0, 2 and 3. A nonzero key_req registers a fixed 200
		// by 80 touch box at x, y.
		int[] ptnTbl = new int[] { 1, 0, 2, 3 };

		this.draw_ptn(app, ptnTbl[menu_item_type], x, y);
		int wh = 200;
		int ht = 80;
		if (key_req != 0)
		{
			this.sys_key_req(key_req, x, y, wh, ht, 1, 2);
		}
	}

	private int get_ptn_width(GameLib app, int ptn)
	{
		// all_ptn stores four values per pattern; entry 2 is read here as the width and entry 3 as
		// the height.
		int idx = ptn * 4;
		return (app.all_ptn[idx + 2] * 1);
	}

	private int get_ptn_height(GameLib app, int ptn)
	{
		int idx = ptn * 4;
		return (app.all_ptn[idx + 3] * 1);
	}
	private void draw_cur_area(GameLib app, int x, int y, int wh, int ht, int mode, long key_req)
	{
		this.draw_cur_area_sub(app, x, y, wh, ht, mode, key_req, 0, 0, 0, 0);
	}
	private void draw_cur_area_sub(GameLib app, int x, int y, int wh, int ht, int mode, long key_req, int key_ofx, int key_ofy, int key_addw, int key_addh)
	{
		// Mode 3 skips the cursor drawing but still registers the touch region. The offsets and
		// extra size apply only to that region.
		if (mode != 3)
		{
			this.cur_disp(app, x, y, wh, ht, mode);
		}
		if (key_req != 0)
		{
			// The correction flag is off only for this request and is left at 1 afterwards,
			// whatever it was before.
			app.sys_key_req_hosei_flg = 0;
			this.sys_key_req((int)key_req, x + key_ofx, y + key_ofy, wh + key_addw, ht + key_addh, 1, 2);
			app.sys_key_req_hosei_flg = 1;
		}
	}
	
	private int sys_stat_ico_draw_sub(GameLib app, int x, int y, int stat, int mode)
	{
		// The count includes bit 0x8000 as well as the two icon bits, although only the two icon
		// bits draw anything.
		int count = 0;
		if ((stat & SYS_KEY_BUTTON_OFF) != 0)
		{
			count++;
		}
		if ((stat & SYS_KEY_BUTTON_MOVE_END) != 0)
		{
			count++;
		}
		if ((stat & 0x8000) != 0)
		{
			count++;
		}
		int psX = x;
		int psY = y;
		if ((stat & SYS_KEY_BUTTON_OFF) != 0)
		{
			// (sysTim & 2) >> 1 alternates between 0 and 1 every two ticks, so each icon blinks
			// between two adjacent patterns.
			this.draw_ptn(app, 240 + ((app.sysTim & 2) >> 1), psX, psY);
			// Mode 0 lays the icons out horizontally and other modes lay them out vertically. The
			// second icon does not advance the position.
			if (mode == 0)
			{
				psX += KEY_DIR_9;
			}
			else
			{
				psY += KEY_DIR_9;
			}
		}
		if ((stat & SYS_KEY_BUTTON_MOVE_END) != 0)
		{
			this.draw_ptn(app, 0xf1 + ((app.sysTim & 2) >> 1), psX, psY);
		}
		return count;
	}

	private int get_sc_key_idx(long key)
	{
		int index;
		// Returns the lowest index whose mask shares any bit with key, or -1 when none does.
		int result = -1;
		for (index = 0; index < sc_key_tbl.Length; index++)
		{
			if ((key & sc_key_tbl[index]) != 0)
			{
				result = index;
				break;
			}
		}
		return result;
	}

	private int get_mon_image_size(int idx, int size_flg)
	{
		// The table holds pairs per image. size_flg 1 reads the second entry; any other value
		// reads the first.
		int ofs = 0;
		if (size_flg == 1)
		{
			ofs = 1;
		}
		return this.monster_image_size[(idx * 2) + ofs];
	}
	private int get_sys_image_size(int idx, int size_flg)
	{
		int ofs = 0;
		if (size_flg == 1)
		{
			ofs = 1;
		}
		return this.image_file_size[(idx * 2) + ofs];
	}
	private short view_in_hosei_get(GameLib app, short pos, sbyte muki)
	{
		short limit;
		// Directions 0 and 2 test pos against the horizontal screen edges and 3 and 1 against the
		// vertical ones. Past an edge, the result is half the excess of the drawn size over 240,
		// e.g. 40 for a size of 320; any other direction returns 0.
		short hosei = 0;
		sbyte dir = muki;
		switch (dir)
		{
			case 0:
				limit = (short)(app.scr_x - KEY_DIR_27);
				if (pos <= limit)
				{
					hosei = (short)((app.scr_put_dot_size_x - 240) / 2);
				}
				break;

			case 2:
				limit = (short)(app.scr_x + app.scr_put_dot_size_x);
				if (pos >= limit)
				{
					hosei = (short)((app.scr_put_dot_size_x - 240) / 2);
				}
				break;

			case 3:
				limit = (short)(app.scr_y - KEY_DIR_27);
				if (pos <= limit)
				{
					hosei = (short)((app.scr_put_dot_size_y - 240) / 2);
				}
				break;

			case 1:
				limit = (short)(app.scr_y + app.scr_put_dot_size_y);
				// pos < limit exits with 0, which is the same as case 2's >= test.
				if (pos < limit)
				{
					break;
				}
				hosei = (short)((app.scr_put_dot_size_y - 240) / 2);
				break;
		}
		return hosei;
	}

	private int tag_sel_chk(GameLib app, int tag)
	{
		int index;
		int found = 0;
		// Scans only the first 0x150 entries and returns 1 on the first match, otherwise 0.
		for (index = 0; index < 0x150; index++)
		{
			if (app.btl_tag_set_tbl[index] == tag)
			{
				found = 1;
				break;
			}
		}
		return found;
	}
	private int game_save(GameLib app, long timew, int save_no)
	{
		// The elapsed-time value is split into four 16-bit pieces using shifts KEY_DIR_3,
		// KEY_DIR_19 and KEY_DIR_ASTER. It is then converted to hours and minutes. For example,
		// 7,384,000 ms is 7384 s, giving 2 hours and a remainder of 184 s, which is 3 minutes.
		app.startGameTime = this.currentTimeMillis();
		app.scr_hensu[250] = (short)(timew & 0xffffL);
		app.scr_hensu[0xfb] = (short)((timew >> KEY_DIR_3) & 0xffffL);
		app.scr_hensu[0xfc] = (short)((timew >> KEY_DIR_19) & 0xffffL);
		app.scr_hensu[0xfd] = (short)((timew >> KEY_DIR_ASTER) & 0xffffL);
		timew /= 1000L;
		app.scr_hensu[0xfe] = (short)(timew / 3600L);
		timew = timew % 3600L;
		app.scr_hensu[0xff] = (short)(timew / 60L);
		// The time fields are written before this copy, so the mem_ arrays and the saved buffer
		// include them.
		int index = 0;
		while (index < 0x385)
		{
			app.mem_flg[index] = app.scr_flg[index];
			index++;
		}
		index = 0;
		while (index < 0x685)
		{
			app.mem_hensu[index] = app.scr_hensu[index];
			index++;
		}
		// Flags 110 and 0x70 are cleared only in the mem_ copy; the buffer is packed from the scr_
		// arrays.
		app.mem_flg[110] = 0;
		app.mem_flg[0x70] = 0;
		this.spc_record_flg = 0;
		// Slot 3 records the player's current position and facing into both arrays. Other slots
		// call q_save with the stored values unless clr_save_flg is set.
		if (save_no == 3)
		{
			this.spc_record_flg = 1;
			app.mem_hensu[0x227] = app.scr_hensu[0x227] = app.gchr_object_x[0];
			app.mem_hensu[0x228] = app.scr_hensu[0x228] = app.gchr_object_y[0];
			app.mem_hensu[0x296] = app.scr_hensu[0x296] = app.gchr_muki[0];
		}
		else if (app.clr_save_flg == 0)
		{
			this.q_save(app, app.scr_hensu[0x227], app.scr_hensu[0x228], app.scr_hensu[0x296]);
		}
		// The byte count 0x108f equals 0x385 plus twice 0x685, matching two bytes per variable.
		this.data_move_byte2byte(app.any_buff, app.scr_flg, 0, 0, 0x385);
		this.data_move_short2byte(app.any_buff, app.scr_hensu, 0x385, 0, 0x685);
		int result = this.data_idx_save(app, app.any_buff, 1 + save_no, 0, 0x108f);
		// A normal save stores the slot number in sys_save[3]; a slot 3 save sets
		// sys_save[KEY_DIR_11], which quick_save_chk reads. Only the data-slot write result is
		// returned.
		if (this.spc_record_flg == 0)
		{
			app.sys_save[3] = (sbyte)save_no;
			this.data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
		}
		else
		{
			this.spc_record_flg = 0;
			app.sys_save[KEY_DIR_11] = 1;
			this.data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
		}
		this.spc_record_flg = 0;
		return result;
	}

	private void game_load(GameLib app, int load_no)
	{
		// spc_record_flg stays set for slot 3 until the special branch clears it, after unpacking.
		if (load_no == 3)
		{
			this.spc_record_flg = 1;
		}
		// Both live and mem_ arrays are zeroed first, so anything not loaded or restored below
		// stays zero.
		int index = 0;
		while (index < 0x385)
		{
			app.mem_flg[index] = app.scr_flg[index] = 0;
			index++;
		}
		index = 0;
		while (index < 0x685)
		{
			app.mem_hensu[index] = app.scr_hensu[index] = 0;
			index++;
		}
		if (this.spc_record_flg == 0)
		{
			// A plain load unpacks the slot and calls load_set(false).
			if (app.hikitugi_jump == 0)
			{
				this.data_idx_load(app, app.any_buff, 1 + load_no, 0x108f);
				this.data_move_byte2byte(app.scr_flg, app.any_buff, 0, 0, 0x385);
				this.data_move_byte2short(app.scr_hensu, app.any_buff, 0, 0x385, 0x685);
				this.load_set(app, false);
			}
			else
			{
				// For a carry-over jump, new_game_set runs first. The slot is then unpacked, and
				// the listed flag and variable ranges are copied back from the mem_ arrays as they
				// stand after new_game_set, replacing the loaded values.
				this.new_game_set(app);
				this.data_idx_load(app, app.any_buff, 1 + load_no, 0x108f);
				this.data_move_byte2byte(app.scr_flg, app.any_buff, 0, 0, 0x385);
				this.data_move_byte2short(app.scr_hensu, app.any_buff, 0, 0x385, 0x685);
				// Flags 500 to 0x365 and 0x367 to 0x37a are restored; flag 0x366 keeps its loaded
				// value.
				index = 500;
				while (index < 0x230)
				{
					app.scr_flg[index] = app.mem_flg[index];
					index++;
				}
				index = 0x230;
				while (index < 0x366)
				{
					app.scr_flg[index] = app.mem_flg[index];
					index++;
				}
				index = 0x367;
				while (index < 0x37b)
				{
					app.scr_flg[index] = app.mem_flg[index];
					index++;
				}
				// Variables 250 to 0xff include the play-time fields that game_save writes.
				index = 250;
				while (index <= 0xff)
				{
					app.scr_hensu[index] = app.mem_hensu[index];
					index++;
				}
				index = 0;
				while (index < 4)
				{
					this.sint_set(app, app.scr_hensu, 0x103 + (index * 2), this.sint_get(app, app.mem_hensu, 0x103 + (index * 2)));
					app.scr_hensu[0x126 + index] = app.mem_hensu[0x126 + index];
					app.scr_hensu[0x111 + index] = app.mem_hensu[0x111 + index];
					app.scr_hensu[0x209 + index] = app.mem_hensu[0x209 + index];
					app.scr_hensu[0x20d + index] = app.mem_hensu[0x20d + index];
					app.scr_hensu[0x215 + index] = app.mem_hensu[0x215 + index];
					app.scr_hensu[0x1d8 + index] = app.mem_hensu[0x1d8 + index];
					app.scr_hensu[0x1dc + index] = app.mem_hensu[0x1dc + index];
					index++;
				}
				index = 0x116;
				while (index <= 0x1a9)
				{
					app.scr_hensu[index] = app.mem_hensu[index];
					index++;
				}
				index = 0x1c0;
				while (index <= 0x1cf)
				{
					app.scr_hensu[index] = app.mem_hensu[index];
					index++;
				}
				index = 0x1e8;
				while (index <= 0x205)
				{
					app.scr_hensu[index] = app.mem_hensu[index];
					index++;
				}
				index = 0x288;
				while (index <= 0x291)
				{
					app.scr_hensu[index] = app.mem_hensu[index];
					index++;
				}
				index = 0x1ad;
				while (index <= 0x1b9)
				{
					app.scr_hensu[index] = app.mem_hensu[index];
					index++;
				}
				index = 0x29c;
				while (index < 0x685)
				{
					app.scr_hensu[index] = app.mem_hensu[index];
					index++;
				}
				// A stored -1 in variable 330 is replaced by KEY_DIR_ANA_ALL3.
				if (app.scr_hensu[330] == -1)
				{
					app.scr_hensu[330] = KEY_DIR_ANA_ALL3;
				}
				this.item_soubi(app, 0, 0x270f, 0, -1);
				this.item_soubi(app, 2, 0x270f, 0, -1);
				this.item_soubi(app, 1, 0x270f, 0, -1);
				this.item_soubi(app, 3, 0x270f, 0, -1);
				app.scr_hensu[0xe0] = app.mem_hensu[0xe0];
				app.scr_hensu[0xe1] = app.mem_hensu[0xe1];
				app.scr_hensu[0xf2] = app.mem_hensu[0xf2];
				app.scr_hensu[0xf3] = app.mem_hensu[0xf3];
				app.scr_hensu[0x222] = app.mem_hensu[0x222];
				app.scr_hensu[0x223] = app.mem_hensu[0x223];
				app.scr_hensu[0x28d] = app.mem_hensu[0x28d];
				app.scr_hensu[0x299] = app.mem_hensu[0x299];
				app.scr_hensu[0x29b] = app.mem_hensu[0x29b];
				app.scr_hensu[0x1ad] = app.mem_hensu[0x1ad];
				app.hikitugi_jump = 0;
				// The restored value at 0x299 is mirrored into sys_save and written to record 0 at
				// once.
				app.sys_save[KEY_DIR_0] = (sbyte)app.scr_hensu[0x299];
				this.data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
				index = 0;
				while (index < 4)
				{
					this.name_str_set(app, index);
					index++;
				}
				app.scr_flg[0x71] = app.mem_flg[0x71];
				app.scr_flg[0xcc] = app.mem_flg[0xcc];
				index = 0;
				while (index < 4)
				{
					this.sint_set(app, app.scr_hensu, 0x116 + (index * 2), this.chr_hp_get(app, index, 0));
					// Each of the four entries at 0x11e is rebuilt as the sum of the matching
					// entries at 0x122, 0x132 and 0x126.
					app.scr_hensu[0x11e + index] = (short)((app.scr_hensu[0x122 + index] + app.scr_hensu[0x132 + index]) + app.scr_hensu[0x126 + index]);
					app.scr_hensu[0x1d0 + index] = 0;
					index++;
				}
				app.scr_hensu[0x290] = 0;
				// item_chk_cnt is set from a flag before each item_chk call, and items whose flag
				// is zero are skipped.
				app.item_chk_cnt = app.scr_flg[0x24a];
				if (app.item_chk_cnt != 0)
				{
					this.item_chk(app, KEY_DIR_13, 0);
				}
				app.item_chk_cnt = app.scr_flg[0x26d];
				if (app.item_chk_cnt != 0)
				{
					this.item_chk(app, 0x3d, 0);
				}
				// Items 0x109 to 0x12a read flags 500 onward; for example, item 0x10a reads
				// scr_flg[501]. Items 0x11a, 0x11b and 0x120 are skipped.
				index = 0x109;
				while (index < 0x12b)
				{
					if (((index != 0x11a) && (index != 0x11b)) && (index != 0x120))
					{
						app.item_chk_cnt = app.scr_flg[(500 + index) - 0x109];
						if (app.item_chk_cnt != 0)
						{
							this.item_chk(app, index, 0);
						}
					}
					index++;
				}
				this.have_item_list_reset(app);
				app.title_jump = 0;
			}
			// On both non-special paths, the kept message history is emptied and its index is
			// reset.
			index = 0;
			while (index < KEY_DIR_0)
			{
				app.scr_keep_msg[index] = string.Empty;
				app.scr_keep_name_idx[index] = -1;
				index++;
			}
			app.scr_keep_msg_idx = 0;
		}
		else
		{
			// The special record is unpacked and mirrored into the mem_ arrays. The flag is
			// cleared before load_set(true).
			this.data_idx_load(app, app.any_buff, 1 + load_no, 0x108f);
			this.data_move_byte2byte(app.scr_flg, app.any_buff, 0, 0, 0x385);
			this.data_move_byte2short(app.scr_hensu, app.any_buff, 0, 0x385, 0x685);
			index = 0;
			while (index < 0x385)
			{
				app.mem_flg[index] = app.scr_flg[index];
				index++;
			}
			index = 0;
			while (index < 0x685)
			{
				app.mem_hensu[index] = app.scr_hensu[index];
				index++;
			}
			this.spc_record_flg = 0;
			this.load_set(app, true);
		}
		this.game_q_save_flg = 1L;
	}

	private int quick_save_chk(GameLib app)
	{
		int result = 0;
		// Returns 1 when sys_save[KEY_DIR_11] is nonzero, which game_save sets after a slot 3
		// save.
		this.spc_record_flg = 1;
		if (app.sys_save[KEY_DIR_11] != 0)
		{
			result = 1;
		}
		this.spc_record_flg = 0;
		return result;
	}
	public void map_img_free(GameLib app)
	{
		this.image_delete(app, 6);
		this.image_delete(app, 7);
		this.image_delete(app, KEY_DIR_23);
		this.image_delete(app, KEY_DIR_16);
		// Only non-null font textures are destroyed, and their handles are set to -1.
		for (int i = 0; i < 7; i++)
		{
			if (TextureTable[sys_tex_font[i]] != null)
			{
				UnityEngine.Object.Destroy(TextureTable[sys_tex_font[i]]);
				TextureTable[sys_tex_font[i]] = null;
				sys_tex_font[i] = -1;
			}
		}
		this.Iimage_free(KEY_DIR_26);
		if (app.scr_hensu[0x10b] != 0)
		{
			this.Iimage_free(KEY_DIR_14);
		}
		if (!app.img_pup_face_pt_del_flg)
		{
			this.image_delete(app, 5);
		}
		if (app.bup_get_flg)
		{
			this.menu_bup_clear(app);
			// bup_get_flg stays true, so the HIJYOU stage of map_img_set fetches the images again.
			app.bup_get_flg = true;
		}
		if (app.gamPha == KEY_DIR_0)
		{
			this.map_chr_img_free(app);
		}
		if (app.battle_flg)
		{
			this.image_delete(app, KEY_DIR_18);
			this.image_delete(app, KEY_DIR_2);
			this.image_delete(app, KEY_DIR_3);
			this.image_delete(app, KEY_DIR_15);
			this.image_delete(app, KEY_DIR_19);
			this.image_delete(app, KEY_DIR_20);
			this.image_delete(app, KEY_DIR_17);
		}
		else
		{
			this.image_delete(app, KEY_DIR_29);
			this.image_delete(app, 9);
			if (app.selMnu == 4)
			{
				this.image_delete(app, KEY_DIR_5);
				this.image_delete(app, KEY_DIR_6);
			}
		}
		// TextureTable[199] is the same entry (0xc7) that the font stage of map_img_set reloads.
		Resources.UnloadAsset(tex_font_res.material.mainTexture);
		tex_font_res.material.mainTexture = null;
		TextureTable[199] = null;
		app.reset_cnt = 0;
		// Collecting twice around the pending finalizers lets UnloadUnusedAssets release textures
		// no longer referenced.
		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();
		System.GC.Collect();
		Resources.UnloadUnusedAssets();
	}
	public int map_img_set(GameLib app)
	{
		// Each call runs the one stage selected by map_img_set_cnt. The font stage and unknown
		// values leave result at 0. After ten zero results in a row, 1 is returned and the counter
		// resets; any stage returning 1 also resets it.
		int result = 0;
		if (map_img_set_cnt == Globals.Def.IMG_MAP_SET_FONT)
		{
			TextureTable[0xc7] = Resources.Load("font/ume-pgc5_copy_img") as Texture2D;
			tex_font_res.material.mainTexture = TextureTable[0xc7];
		}
		else if (map_img_set_cnt == Globals.Def.IMG_MAP_SET_JYOU)
		{
			this.image_ptn_set_name(app, "set", 6, this.sys00_ptn, 0, 0, 0x80);
			this.image_ptn_set_name(app, "set", 7, this.sys01_ptn, 0x144, 1, 0x80);
			this.image_ptn_setE(app, "set", KEY_DIR_23, null, -1, 3, 0x80);
			// cut_cen_data_flg is true only around the KEY_DIR_16 load, with cut_cen_idx set to
			// 0x108.
			app.cut_cen_idx = 0x108;
			app.cut_cen_data_flg = true;
			this.image_ptn_set_name(app, "set", KEY_DIR_16, this.maho01_ptn, 0x1f8, KEY_DIR_12, 0x80);
			app.cut_cen_data_flg = false;
			app_image_load();
			// Map area KEY_DIR_7 uses map image 7, and areas KEY_DIR_11 and KEY_DIR_16 use 8.
			// Other areas look up map_png_tbl by area and the value at 0x10c.
			if (app.scr_hensu[0x10b] == KEY_DIR_7)
			{
				this.map_png_set(app, 7);
			}
			else if ((app.scr_hensu[0x10b] == KEY_DIR_11) || (app.scr_hensu[0x10b] == KEY_DIR_16))
			{
				this.map_png_set(app, 8);
			}
			else
			{
				this.map_png_set(app, this.map_png_tbl[app.scr_hensu[0x10b]][app.scr_hensu[0x10c]]);
			}
			result = 1;
		}
		else if (map_img_set_cnt == Globals.Def.IMG_MAP_SET_HIJYOU)
		{
			if (!app.img_pup_face_pt_del_flg)
			{
				this.image_ptn_set_name(app, "bup", 5, this.bup_all8_ptn, 0x232, 8, 0x80);
			}
			if (app.bup_get_flg)
			{
				this.menu_bup_get(app);
			}
			if (app.gamPha == KEY_DIR_0)
			{
				this.map_chr_img_set(app, app.scr_hensu[0x10b]);
			}
			result = 1;
		}
		else if (map_img_set_cnt == Globals.Def.IMG_MAP_SET_BTL_MAP)
		{
			if (app.battle_flg)
			{
				// When scr_hensu[0x207] is 0x5f or 0x59, the alternate weapon sheet is loaded and
				// the two monster sheets are skipped.
				if ((app.scr_hensu[0x207] == 0x5f) || (app.scr_hensu[0x207] == 0x59))
				{
					this.image_ptn_set_name(app, "set", KEY_DIR_18, this.mon_buki2_ptn, 0x212, KEY_DIR_14, 0x80);
				}
				else
				{
					this.image_ptn_set_name(app, "set", KEY_DIR_18, this.mon_buki_ptn, 0x1ff, KEY_DIR_13, 0x80);
				}
				this.image_ptn_set_name(app, "set", KEY_DIR_2, this.bt_cha_ptn, 0x1c4, KEY_DIR_9, 0x80);
				this.image_ptn_set_name(app, "set", KEY_DIR_3, this.bt_cha2_ptn, 0x1de, KEY_DIR_10, 0x80);
				app.cut_cen_idx = 0;
				app.cut_cen_data_flg = true;
				this.image_ptn_set_name(app, "set", KEY_DIR_15, this.maho00_ptn, 0x174, KEY_DIR_11, 0x80);
				if ((app.scr_hensu[0x207] != 0x5f) && (app.scr_hensu[0x207] != 0x59))
				{
					string str = "mon0";
					this.image_ptn_set_name(app, str, KEY_DIR_19, this.mon00_ptn, 0x1fd, 0, 0x80);
					this.image_ptn_set_name(app, str, KEY_DIR_20, this.mon01_ptn, 510, 1, 0x80);
				}
				app.cut_cen_data_flg = false;
				int bgNo = app.btl_back_img_no;
				int bgSet = 0;
				// Backgrounds KEY_DIR_0, 14 and KEY_DIR_2 come from set btbg1 as images 7, 8 and
				// 10. Any other number is used directly from btbg0.
				if ((app.btl_back_img_no == KEY_DIR_0) || (app.btl_back_img_no == 14) || (app.btl_back_img_no == KEY_DIR_2))
				{
					bgSet = 1;
					if (app.btl_back_img_no == KEY_DIR_0)
					{
						bgNo = 7;
					}
					else if (app.btl_back_img_no == 14)
					{
						bgNo = 8;
					}
					else if (app.btl_back_img_no == KEY_DIR_2)
					{
						bgNo = 10;
					}
				}
				string bgName = string.Format("btbg{0}", bgSet);
				this.image_ptn_set_name(app, bgName, KEY_DIR_17, null, -1, 0 + bgNo, 0x80);
			}
			else
			{
				if (app.scr_hensu[0x10b] == 0)
				{
					this.image_ptn_set_name(app, "set", 9, null, -1, KEY_DIR_19, 0x80);
					this.image_ptn_set_name(app, "set", KEY_DIR_29, null, -1, 0x8e, 0x80);
				}
				else
				{
					this.image_ptn_set_name(app, "set", 9, null, -1, KEY_DIR_18, 0x80);
					// A second mini-map is used only when scr_hensu[0x29b] is nonzero and the
					// table entry is not -1. Otherwise the image is 0x8e plus the area number.
					if ((app.scr_hensu[0x29b] == 0) || (this.mini_map2_tbl[app.scr_hensu[0x10b]] == -1))
					{
						this.image_ptn_set_name(app, "set", KEY_DIR_29, null, -1, 0x8e + app.scr_hensu[0x10b], 0x80);
					}
					else
					{
						this.image_ptn_set_name(app, "set", KEY_DIR_29, null, -1, this.mini_map2_tbl[app.scr_hensu[0x10b]], 0x80);
					}
				}
				if (app.selMnu == 4)
				{
					this.image_ptn_set_name(app, "set", KEY_DIR_5, this.bt_cha_ptn, 0x1c4, KEY_DIR_9, 0x80);
					this.image_ptn_set_name(app, "set", KEY_DIR_6, this.bt_cha2_ptn, 0x1de, KEY_DIR_10, 0x80);
				}
			}
			result = 1;
		}
		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();
		System.GC.Collect();
		Resources.UnloadUnusedAssets();
		if (result == 0)
		{
			app.reset_cnt++;
			if (app.reset_cnt >= 10)
			{
				app.reset_cnt = 0;
				result = 1;
			}
		}
		else
		{
			app.reset_cnt = 0;
		}
		return result;
	}
}
