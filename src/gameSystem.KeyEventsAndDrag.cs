/*
 * Turns touch, on-screen stick and tilt-sensor input into per-frame key bit flags and drag or
 * flick results. key_ctrl runs once per frame: it sets the menu return/end flags from the soft-key
 * labels, applies the stick direction, tilt and sys_key_ctrl bits, and then _key_set and _key_make
 * derive the held, newly pressed and accumulated bits. Back and menu events are stored by
 * onKeyEventBack and onKeyEventMenu and merged into the trigger bits once by _key_make. The drag
 * helpers keep two slots, 0 and 1, in parallel arrays; drag_area_set must arm a slot before
 * drag_ctrl reports anything for it. Direction bits throughout are 1, 8, 64 and 128, and the mask
 * 0xC9 covers all four.
 */
using UnityEngine;


public partial class gameSystem {
	public void sys_katamui_sensor_ctrl()
	{
		// num is the X dead zone, which may be widened below; array receives the three axis angles
		// from each deg_calc call.
		int num = 0;
		short[] array = new short[3];
		_katamuki_key_work._katamuki_key = 0L;
		// With no sensor input the key bits stay cleared from the line above.
		if (sensor_data_in == 0)
		{
			return;
		}
		// The baseline is taken again from the current reading on every frame while init_wait is
		// positive, so later tilt is measured from the pose seen on the last wait frame. It is
		// also taken while _sys_katamuki.x still holds 9999.
		if (_sys_katamuki.x == 9999f || _sys_katamuki.init_wait > 0)
		{
			_sys_katamuki = _sys_now_katamuki;
			sys_katamuki_deg_calc(_sys_katamuki, array);
			_katamuki_key_work.base_degx = array[0];
			_katamuki_key_work.base_degy = array[1];
			_katamuki_key_work.base_degz = array[2];
			sys_katamuki_deg_calc(_sys_now_katamuki, array);
			_katamuki_key_work.now_degx = array[0];
			_katamuki_key_work.now_degy = array[1];
			_katamuki_key_work.now_degz = array[2];
			_katamuki_key_work.mv_degx = _katamuki_key_work.now_degx;
			_katamuki_key_work.mv_degy = _katamuki_key_work.now_degy;
			_katamuki_key_work.mv_degz = _katamuki_key_work.now_degz;
			sys_katamuki_deg_calc2(_sys_now_katamuki, array);
			_katamuki_key_work.nor_degx = array[0];
			_katamuki_key_work.nor_degy = array[1];
			_katamuki_key_work.nor_degz = array[2];
			chk_sensor_deg(_katamuki_key_work.nor_degx, _katamuki_key_work.nor_degy, _katamuki_key_work.nor_degz);
		}
		if (_sys_katamuki.init_wait > 0)
		{
			_sys_katamuki.init_wait--;
		}
		else if (_sys_katamuki.x != 9999f)
		{
			// Each axis offset is the current angle relative to the baseline from deg_ofs_calc.
			// Signed values decide the direction and absolute values are compared with the dead
			// zones.
			sys_katamuki_deg_calc(_sys_now_katamuki, array);
			_katamuki_key_work.now_degx = array[0];
			_katamuki_key_work.now_degy = array[1];
			_katamuki_key_work.now_degz = array[2];
			int num5 = (int)deg_ofs_calc(_katamuki_key_work.now_degx, _katamuki_key_work.base_degx);
			int num3 = (int)deg_ofs_calc(_katamuki_key_work.now_degy, _katamuki_key_work.base_degy);
			int num6 = (int)deg_ofs_calc(_katamuki_key_work.now_degz, _katamuki_key_work.base_degz);
			int num2 = num5;
			int num4 = num6;
			if (num2 < 0)
			{
				num2 *= -1;
			}
			if (num3 < 0)
			{
				num3 *= -1;
			}
			if (num4 < 0)
			{
				num4 *= -1;
			}
			_katamuki_key_work._katamuki_key = 0L;
			// Z tilt past _key_asobiy sets bit 1 for a negative offset or bit 8 for a positive
			// one, and stores the magnitude as the up/down power.
			if ((long)num4 >= _katamuki_key_work._key_asobiy)
			{
				if (num6 < 0)
				{
					_katamuki_key_work._katamuki_key |= 1L;
				}
				else
				{
					_katamuki_key_work._katamuki_key |= 8L;
				}
				if (num6 < 0)
				{
					_katamuki_key_work._katamuki_key |= 1L;
				}
				else
				{
					_katamuki_key_work._katamuki_key |= 8L;
				}
				_katamuki_key_work._katamuki_power_up_down = (short)num4;
			}
			num = _katamuki_key_work._key_asobix;
			// While a Z bit is set, the X dead zone grows by 20%, so diagonal input needs more
			// sideways tilt. For example, a dead zone of 50 becomes 50*120/100 = 60.
			if ((_katamuki_key_work._katamuki_key & 9) != 0L)
			{
				num = num * 120 / 100;
			}
			// X tilt past the dead zone sets bit 128 for a negative offset or bit 64 for a
			// positive one, and stores the magnitude as the right/left power.
			if (num2 >= num)
			{
				if (num5 < 0)
				{
					_katamuki_key_work._katamuki_key |= 128L;
				}
				else
				{
					_katamuki_key_work._katamuki_key |= 64L;
				}
				_katamuki_key_work._katamuki_power_right_left = (short)num2;
			}
		}
		else
		{
			_katamuki_key_work._katamuki_key = 0L;
		}
	}

	/// <summary>
	/// Modes 256 and 768 with key_idx 50 to 53 copy that button's third move position into
	/// analog_gage_x_w2/y_w2 at key_idx - 50. For example, key_idx 52 writes index 2. Any other
	/// mode or index changes only gameWork.msg.
	/// </summary>
	public void key_on_proc(int key_idx, int key_mode)
	{
		int num = 0;
		int num2 = 0;
		gameWork.msg = string.Empty;
		num = 0;
		switch (key_mode)
		{
		case 256:
			if (key_idx >= 50 && key_idx <= 53)
			{
				num = 1;
				num2 = key_idx - 50;
			}
			break;
		case 512:
		case 1024:
			break;
		case 768:
			if (key_idx >= 50 && key_idx <= 53)
			{
				num = 1;
				num2 = key_idx - 50;
			}
			break;
		}
		if (num != 0)
		{
			gameLibWork.analog_gage_x_w2[num2] = sys_button_set_move[key_idx, 2, 0];
			gameLibWork.analog_gage_y_w2[num2] = sys_button_set_move[key_idx, 2, 1];
		}
	}

	public void key_on_proc_menu(int key_idx, int key_mode)
	{
	}

	/// <summary>
	/// Maps a touch on an on-screen stick to direction bits. Modes 512 and 1024 clear the direction
	/// state and return. Mode 256 reads move slot 0 and mode 768 reads slot 2.
	/// </summary>
	public void key_on_proc_ana(int key_idx, int key_mode)
	{
		int num = 0;
		int num2 = 0;
		num = 0;
		switch (key_mode)
		{
		case 512:
			gameLibWork.analog_key_dir_flg = 0L;
			gameLibWork.analog_key_dir_flg_old = 0L;
			gameLibWork.analog_key_dir_idx_old = 0;
			break;
		case 1024:
			gameLibWork.analog_key_dir_flg = 0L;
			gameLibWork.analog_key_dir_flg_old = 0L;
			gameLibWork.analog_key_dir_idx_old = 0;
			break;
		case 256:
			num = 1;
			num2 = 0;
			break;
		case 768:
			num = 2;
			num2 = 2;
			break;
		}
		if (num == 0)
		{
			return;
		}
		int num5 = 9999;
		int num6 = 9999;
		// The stick centre is the button's stored x, less entry 8, plus half of entries 6 and 8
		// together. The y centre is built the same way from entries 5, 9 and 7.
		int num7 = (int)(sys_button_key[key_idx, 4] - sys_button_key[key_idx, 8] + (sys_button_key[key_idx, 6] + sys_button_key[key_idx, 8]) / 2);
		int num8 = (int)(sys_button_key[key_idx, 5] - sys_button_key[key_idx, 9] + (sys_button_key[key_idx, 7] + sys_button_key[key_idx, 9]) / 2);
		num5 = sys_button_set_move[key_idx, num2, 0] - num7;
		if (num5 < 0)
		{
			num5 *= -1;
		}
		num6 = sys_button_set_move[key_idx, num2, 1] - num8;
		if (num6 < 0)
		{
			num6 *= -1;
		}
		int num9 = (int)Mathf.Sqrt(num5 * num5 + num6 * num6);
		// The direction is only read when the touch lies within sys_button_key[key_idx, 6] of the
		// centre, measured as a straight-line distance.
		if (num9 >= 0 && num9 <= sys_button_key[key_idx, 6])
		{
			long num3 = 0L;
			int num24 = 4;
			int num10 = get_distance(num7, num8, sys_button_set_move[key_idx, num2, 0], sys_button_set_move[key_idx, num2, 1]);
			if (japan)
			{
				// Inside the central dead zone (KEY_DIR_7 or KEY_DIR_9, depending on japan), the
				// previous direction in old_key is reported once and then cleared.
				if (num10 < KEY_DIR_7)
				{
					gameLibWork.analog_key_dir_flg = old_key;
					gameLibWork.analog_key_dir_flg_old = old_key;
					old_key = 0L;
					return;
				}
			}
			else if (num10 < KEY_DIR_9)
			{
				gameLibWork.analog_key_dir_flg = old_key;
				gameLibWork.analog_key_dir_flg_old = old_key;
				old_key = 0L;
				return;
			}
			// The angle is in units of 4096 per turn. Adding half a sector (512) before dividing
			// by 1024 centres each of the four sectors on its axis. For example, an angle of 1000
			// becomes 1512, giving sector 1; doubled, that is 2, which selects bit 8.
			int num4 = search_deg4096(num7, num8, sys_button_set_move[key_idx, num2, 0], sys_button_set_move[key_idx, num2, 1]);
			gameLibWork.key_deg = num4;
			gameWork.key_dis = 1000;
			if (num24 == 4)
			{
				num4 += 4096 / num24 / 2;
				while (num4 < 0)
				{
					num4 += 4096;
				}
				while (num4 >= 4096)
				{
					num4 -= 4096;
				}
				num4 /= 4096 / num24;
				if (num24 == 4)
				{
					num4 *= 2;
				}
				// With four sectors the index is doubled, so the values 0, 2, 4 and 6 give 64, 8,
				// 128 and 1. The odd cases pair two of those bits.
				switch (num4)
				{
				case 0:
					num3 |= 0x40;
					break;
				case 1:
					num3 |= 0x48;
					break;
				case 2:
					num3 |= 8;
					break;
				case 3:
					num3 |= 0x88;
					break;
				case 4:
					num3 |= 0x80;
					break;
				case 5:
					num3 |= 0x81;
					break;
				case 6:
					num3 |= 1;
					break;
				case 7:
					num3 |= 0x41;
					break;
				}
			}
			else
			{
				int num25;
				int num26;
				if (japan)
				{
					num25 = J_DIR_8DIR;
					num26 = J_DIR_4DIR;
				}
				else
				{
					num25 = E_DIR_8DIR;
					num26 = E_DIR_4DIR;
				}
				num4 += num26 / 2;
				while (num4 < 0)
				{
					num4 += 4096;
				}
				while (num4 >= 4096)
				{
					num4 -= 4096;
				}
				if (num4 < num26)
				{
					num3 |= 0x40;
				}
				else if (num4 < num26 + num25)
				{
					num3 |= 0x48;
				}
				else if (num4 < num26 + num25 + num26)
				{
					num3 |= 8;
				}
				else if (num4 < num26 + num25 + num26 + num25)
				{
					num3 |= 0x88;
				}
				else if (num4 < num26 + num25 + num26 + num25 + num26)
				{
					num3 |= 0x80;
				}
				else if (num4 < num26 + num25 + num26 + num25 + num26 + num25)
				{
					num3 |= 0x81;
				}
				else if (num4 < num26 + num25 + num26 + num25 + num26 + num25 + num26)
				{
					num3 |= 1;
				}
				else
				{
					num3 |= 0x41;
				}
			}
			// old_key keeps this direction so the dead-zone branch can report it again until
			// key_ctrl consumes it.
			old_key = num3;
			gameLibWork.analog_key_dir_flg = num3;
			gameLibWork.analog_key_dir_flg_old = num3;
			gameLibWork.analog_key_dir_idx_old = num4;
		}
		else
		{
			// A touch outside the stick radius clears all direction state and marks the last
			// sector index as -1.
			if (gameLibWork.analog_key_dir_idx_old != -1)
			{
				gameLibWork.analog_key_dir_flg = gameLibWork.analog_key_dir_flg_old;
			}
			old_key = 0L;
			gameLibWork.analog_key_dir_idx_old = -1;
			gameLibWork.analog_key_dir_flg = 0L;
			gameLibWork.analog_key_dir_flg_old = 0L;
		}
	}

	/// <summary>
	/// Returns 1 when any tracked touch slot with old_mv_x set has its old_mv_x2/y2 point inside
	/// the half-open rectangle [sx,ex) by [sy,ey), and 0 otherwise.
	/// </summary>
	private int last_move_chk(int sx, int sy, int ex, int ey)
	{
		int result = 0;
		for (int i = 0; i < 3; i++)
		{
			if (old_mv_x[i] != -1 && sx <= old_mv_x2[i] && ex > old_mv_x2[i] && sy <= old_mv_y2[i] && ey > old_mv_y2[i])
			{
				return 1;
			}
		}
		return result;
	}

	/// <summary>
	/// Matches a screen point to one of three touch slots, where old_mv_x of -1 marks a free slot.
	/// Position (0,0) counts as no touch and gives -1.
	/// </summary>
	private int getPointerId(int x, int y, int ofs, int ofs_add)
	{
		if (x == 0 && y == 0)
		{
			return -1;
		}
		int num = 9999;
		int result = -1;
		int num2 = ofs + ofs_add;
		int num3 = -1;
		// An active slot within ofs+ofs_add on both axes is returned at once. For example, with
		// 10+5 a slot at (110,95) matches a touch at (100,100). Otherwise the slot nearest by
		// |dx|+|dy| is remembered.
		for (int i = 0; i < 3; i++)
		{
			if (old_mv_x[i] == -1)
			{
				if (num3 == -1)
				{
					num3 = i;
				}
				continue;
			}
			int num4 = old_mv_x[i] - x;
			if (num4 < 0)
			{
				num4 *= -1;
			}
			int num5 = old_mv_y[i] - y;
			if (num5 < 0)
			{
				num5 *= -1;
			}
			if (num4 <= num2 && num5 <= num2)
			{
				return i;
			}
			int num6 = num4 + num5;
			if (num > num6)
			{
				result = i;
				num = num6;
			}
		}
		// With ofs 0 the nearest active slot is returned, or -1 if none is active. With a nonzero
		// ofs, the first free slot is preferred over the nearest.
		if (ofs == 0)
		{
			return result;
		}
		if (num3 == -1)
		{
			return result;
		}
		return num3;
	}

	/// <summary>
	/// Replays the touch events buffered since the last frame. sys_touch_swap toggles between 0 and
	/// 1: the buffer just filled is read while the other one is emptied to collect new events. Each
	/// entry holds type (0 on, 1 move, 2 off), x and y.
	/// </summary>
	private void sys_touch_ctrl()
	{
		old_ev_time++;
		key_up_down_flg = 0;
		key_ctrl_move_flg = 1;
		sys_touch_now_idx = sys_touch_swap;
		int num = (sys_touch_swap = sys_touch_swap + 1 & 1);
		sys_touch_on_cnt[num] = (sys_touch_off_cnt[num] = 0);
		in_key_work = (out_key_work = 0L);
		key_reset_buff_idx = 0;
		for (int i = 0; i < sys_touch_on_cnt[sys_touch_now_idx]; i++)
		{
			if (sys_touch_on_buff[sys_touch_now_idx, i, 0] == 0)
			{
				sys_key_button_on(sys_touch_on_buff[sys_touch_now_idx, i, 1], sys_touch_on_buff[sys_touch_now_idx, i, 2], 1);
			}
			else if (sys_touch_on_buff[sys_touch_now_idx, i, 0] == 1)
			{
				sys_key_button_move(sys_touch_on_buff[sys_touch_now_idx, i, 1], sys_touch_on_buff[sys_touch_now_idx, i, 2], 1);
			}
			else if (sys_touch_on_buff[sys_touch_now_idx, i, 0] == 2)
			{
				sys_key_button_off(sys_touch_on_buff[sys_touch_now_idx, i, 1], sys_touch_on_buff[sys_touch_now_idx, i, 2], 1);
			}
		}
		// When button 12 has a position (x not -1) and no tracked touch lies inside its rectangle,
		// any leftover stick direction and both sys_on_key_buff entries are cleared.
		if (sys_button_key[12, 4] != -1)
		{
			int num2 = (int)sys_button_key[12, 4];
			int num3 = (int)sys_button_key[12, 5];
			int ex = num2 + (int)sys_button_key[12, 6];
			int ey = num3 + (int)sys_button_key[12, 7];
			int num4 = last_move_chk(num2, num3, ex, ey);
			if (num4 == -1 || (num4 == 0 && gameLibWork.analog_key_dir_flg != 0L))
			{
				gameLibWork.analog_key_dir_flg = 0L;
				gameLibWork.analog_key_dir_flg_old = 0L;
				gameLibWork.analog_key_dir_idx_old = 0;
				num = 0;
				while (num < 2)
				{
					sys_on_key_buff[num] = 0L;
					num++;
				}
			}
		}
		key_ctrl_move_flg = 0;
	}

	private void key_ctrl()
	{
		// Soft-key labels that match the return or end texts, or entries 3 and 1 of e_sftKeyTbl,
		// set menu_return or menu_end for that soft key. onKeyEventBack reads these flags.
		gameLibWork.analog_gage_y = gameLibWork.analog_gage_y_w;
        gameLibWork.menu_return[0] = (gameLibWork.menu_return[1] =  0);
		gameLibWork.menu_end[0] = (gameLibWork.menu_end[1] = 0);
		int num = 0;
		if (gameLibWork.soft_label[0] != null)
		{
			if (gameLibWork.soft_label[0] == "戻る" || gameLibWork.soft_label[0] == "やめる")
			{
				gameLibWork.menu_return[0] = 1;
			}
			if (gameLibWork.soft_label[0] == "終了")
			{
				gameLibWork.menu_end[0] = 1;
			}
			if (gameLibWork.soft_label[0] == e_sftKeyTbl[3])
			{
				gameLibWork.menu_return[0] = 1;
			}
			if (gameLibWork.soft_label[0] == e_sftKeyTbl[1])
			{
				gameLibWork.menu_end[0] = 1;
			}
		}
		if (gameLibWork.soft_label[1] != null)
		{
			if (gameLibWork.soft_label[1] == "戻る")
			{
				gameLibWork.menu_return[1] = 1;
			}
			if (gameLibWork.soft_label[1] == "終了")
			{
				gameLibWork.menu_end[1] = 1;
			}
			if (gameLibWork.soft_label[1] == e_sftKeyTbl[3])
			{
				gameLibWork.menu_return[1] = 1;
			}
			if (gameLibWork.soft_label[1] == e_sftKeyTbl[1])
			{
				gameLibWork.menu_end[1] = 1;
			}
		}
		num = sys_key_buff_idx_chg();
		// The stick direction only counts when chk_key_req_ana allows it. The tilt bits are then
		// written to _katamuki_key_work. The held key is seeded from analog_key_dir_flg.
		if (chk_key_req_ana() == 0)
		{
			gameLibWork.analog_key_dir_flg = 0L;
		}
		sys_katamui_sensor_ctrl();
		gameWork.key = gameLibWork.analog_key_dir_flg;
		long num2;
		// A result of -1 from sys_key_ctrl discards every key source for this frame.
		if ((num2 = sys_key_ctrl(num)) == -1)
		{
			gameLibWork.analog_key_dir_flg = 0L;
			gameWork.key = 0L;
			gameWork.key_trg = 0L;
			gameLibWork.joyTrg = 0L;
			num2 = 0L;
		}
		gameWork.key |= num2;
		_key_set(gameLibWork, gameWork.key);
		_key_make(gameLibWork);
		gameWork.key_trg = gameLibWork.joyTrg;
		// Once any direction bit is held, old_key is cleared so the stick's dead-zone branch
		// cannot repeat a direction that has already been used.
		if ((gameLibWork.joy & 0xC9) != 0)
		{
			old_key = 0L;
		}
	}

	public void _key_set(GameLib app, long now_key)
	{
		gameLibWork.joyKeyOld = gameLibWork.joy;
		gameLibWork.joy = now_key;
	}

	/// <summary>
	/// joyTrg holds the newly pressed bits. For example, joyOld 0x40 and joy 0x48 give joyTrg 0x08.
	/// joyAdd ORs this frame with the previous one, and joyAddTrg holds the edges of that union.
	/// </summary>
	public void _key_make(GameLib app)
	{
		long joy = gameLibWork.joy;
		gameLibWork.joyTrg = (joy ^ gameLibWork.joyOld) & joy;
		gameLibWork.joyAdd = joy | gameLibWork.joyOld;
		gameLibWork.joyAddTrg = (gameLibWork.joyAdd ^ gameLibWork.joyAddOld) & gameLibWork.joyAdd;
		// Back and menu triggers are merged once and then zeroed, so each event fires on a single
		// frame.
		gameLibWork.joyTrg |= backKeyTrg;
		backKeyTrg = 0L;
		gameLibWork.joyTrg |= menuKeyTrg;
		menuKeyTrg = 0L;
		// While either not_flip_cnt counter is nonzero, all input is blanked and joy_wait is set
		// to 2, which keeps input blanked for two more calls afterwards.
		if (gameLibWork.not_flip_cnt != 0 || gameLibWork.not_flip_cnt_w != 0)
		{
			gameLibWork.joyTrg = 0L;
			gameLibWork.joy = 0L;
			gameLibWork.joy_wait = 2L;
			gameLibWork.joyAdd = 0L;
			gameLibWork.joyAddTrg = 0L;
		}
		else if (gameLibWork.joy_wait > 0)
		{
			gameLibWork.joy_wait--;
			gameLibWork.joyTrg = 0L;
			gameLibWork.joy = 0L;
			gameLibWork.joyAdd = 0L;
			gameLibWork.joyAddTrg = 0L;
		}
		// joyOld stores the reading before blanking, so a key held through blanked frames gives no
		// trigger when blanking ends.
		gameLibWork.joyAddOld = gameLibWork.joyAdd;
		gameLibWork.joyOld = joy;
	}

	/// <summary>
	/// Only the first matching case adds a bit: 256 for return on soft key 0, 512 for soft key 1,
	/// 1024 while a dialog is open, then any pending backKeyChk bits. Otherwise, in mode 0,
	/// game_end_flg is set once and input is blanked for three _key_make calls.
	/// </summary>
	public void onKeyEventBack(int mode)
	{
		if (gameLibWork.menu_return[0] == 1)
		{
			backKeyTrg |= 256L;
		}
		else if (gameLibWork.menu_return[1] == 1)
		{
			backKeyTrg |= 512L;
		}
		else if (gameLibWork.dialogFlg != 0)
		{
			backKeyTrg |= 1024L;
		}
		else if (backKeyChk != 0)
		{
			backKeyTrg |= backKeyChk;
			backKeyChk = 0L;
		}
		else if (mode == 0 && gameLibWork.game_end_flg == 0)
		{
			gameLibWork.game_end_flg = 1;
			gameLibWork.joy_wait = 3L;
		}
	}

	/// <summary>
	/// Moves pending menuKeyChk bits into menuKeyTrg, which the next _key_make merges into joyTrg.
	/// </summary>
	public void onKeyEventMenu()
	{
		if (gameLibWork.menuKeyChk != 0)
		{
			menuKeyTrg |= gameLibWork.menuKeyChk;
			gameLibWork.menuKeyChk = 0L;
		}
	}

	/// <summary>
	/// drag_wait starts at 5, so drag_ctrl returns 0 for the first five calls after init.
	/// </summary>
	public void drag_area_init()
	{
		for (int i = 0; i < 2; i++)
		{
			drag_set_flg[i] = 0;
			drag_reset_flg[i] = 0;
			drag_start_x[i] = -1;
			drag_start_y[i] = -1;
			drag_end_x[i] = -1;
			drag_end_y[i] = -1;
			drag_idx[i] = -1;
			drag_mode[i] = 0;
			drag_time[i] = 0;
			drag_key_area[i] = null;
			drag_wait[i] = 5;
		}
	}

	public void drag_area_reset()
	{
		for (int i = 0; i < 2; i++)
		{
			drag_reset_flg[i] = 1;
		}
	}

	/// <summary>
	/// Only slots still marked by drag_area_reset are cleared. drag_area_set and drag_ctrl both
	/// clear that mark, so slots used since the reset survive.
	/// </summary>
	public void drag_area_clr()
	{
		for (int i = 0; i < 2; i++)
		{
			if (drag_set_flg[i] == 1 && drag_reset_flg[i] == 1)
			{
				drag_set_flg[i] = 0;
				drag_start_x[i] = -1;
				drag_start_y[i] = -1;
				drag_end_x[i] = -1;
				drag_end_y[i] = -1;
				drag_idx[i] = -1;
				drag_mode[i] = 0;
				drag_time[i] = 0;
				drag_key_area[i] = null;
				drag_wait[i] = 5;
			}
		}
	}

	public void drag_ctrl_wait_set(int drag_id, int wait)
	{
		drag_wait[drag_id] = wait;
	}

	/// <summary>
	/// For a drag already under way, moves the start point to the current position of the slot's
	/// own touch inside the area. Later move_add values are then measured from there.
	/// </summary>
	public void drag_ctrl_start_pos_set(int drag_id)
	{
		if (drag_start_x[drag_id] == -1)
		{
			return;
		}
		int num = drag_area_x[drag_id];
		int num2 = drag_area_y[drag_id];
		int num3 = drag_area_wh[drag_id];
		int num4 = drag_area_ht[drag_id];
		int num5;
		for (num5 = 0; num5 < 3; num5++)
		{
			if (touch_pos_x[num5] != -1 && last_touch_pos_x[num5] == -1 && ((drag_idx[drag_id] == -1 || drag_idx[drag_id] == num5) && (drag_idx[drag_id] != -1 && touch_pos_x[num5] > num && touch_pos_x[num5] < num + num3 && touch_pos_y[num5] > num2 && touch_pos_y[num5] < num2 + num4)))
			{
				break;
			}
		}
		if (num5 < 3)
		{
			drag_start_x[drag_id] = touch_pos_x[num5];
			drag_start_y[drag_id] = touch_pos_y[num5];
		}
	}

	/// <summary>
	/// Arms a slot with its rectangle and optional key table. The call is ignored while
	/// sys_key_req_non_flg is nonzero.
	/// </summary>
	public void drag_area_set(int drag_id, int x, int y, int wh, int ht, int[] key_area_tbl, int key_area_ofx, int key_area_ofy)
	{
		if (gameLibWork.sys_key_req_non_flg == 0)
		{
			drag_set_flg[drag_id] = 1;
			drag_reset_flg[drag_id] = 0;
			drag_area_x[drag_id] = x;
			drag_area_y[drag_id] = y;
			drag_area_wh[drag_id] = wh;
			drag_area_ht[drag_id] = ht;
			drag_key_area[drag_id] = key_area_tbl;
			drag_key_area_ofx[drag_id] = key_area_ofx;
			drag_key_area_ofy[drag_id] = key_area_ofy;
		}
	}

	/// <summary>
	/// Returns 0 when idle or waiting, 1 while dragging, 6 for a tap on a key-table entry (its
	/// index goes to key_on_area), 2 to 5 for a flick, and 7 when a direction key cancels the drag.
	/// </summary>
	public int drag_ctrl(int drag_id, out int move_add_pos_x, out int move_add_pos_y, out int key_on_area, bool flick_on)
	{
		int num = 0;
		move_add_pos_x = 0;
		move_add_pos_y = 0;
		key_on_area = -1;
		if (gameLibWork.sys_key_req_non_flg != 0 || drag_set_flg[drag_id] == 0)
		{
			return 0;
		}
		if (drag_wait[drag_id] > 0)
		{
			drag_wait[drag_id]--;
			return 0;
		}
		int num2 = drag_area_x[drag_id];
		int num3 = drag_area_y[drag_id];
		int num4 = drag_area_wh[drag_id];
		int num5 = drag_area_ht[drag_id];
		drag_reset_flg[drag_id] = 0;
		if ((gameLibWork.joy & 0xC9) != 0)
		{
			drag_start_x[drag_id] = -1;
			drag_start_y[drag_id] = -1;
			drag_idx[drag_id] = -1;
			drag_mode[drag_id] = 0;
			drag_time[drag_id] = 0;
			return 7;
		}
		int num6;
		// Looks for a touch with a current position and last_touch_pos_x of -1, limited to the
		// slot's tracked touch once one exists. It must have first touched inside the area, or,
		// when already tracked, be inside it now. The rectangle bounds are exclusive.
		for (num6 = 0; num6 < 3; num6++)
		{
			if (touch_pos_x[num6] != -1 && last_touch_pos_x[num6] == -1 && (drag_idx[drag_id] == -1 || drag_idx[drag_id] == num6) && ((first_touch_pos_x[num6] > num2 && first_touch_pos_x[num6] < num2 + num4 && first_touch_pos_y[num6] > num3 && first_touch_pos_y[num6] < num3 + num5) || (drag_idx[drag_id] != -1 && touch_pos_x[num6] > num2 && touch_pos_x[num6] < num2 + num4 && touch_pos_y[num6] > num3 && touch_pos_y[num6] < num3 + num5)))
			{
				break;
			}
		}
		if (num6 < 3)
		{
			drag_idx[drag_id] = num6;
			// drag_time stops at 10, which is the flick time limit checked below.
			if (drag_time[drag_id] < 10)
			{
				drag_time[drag_id]++;
			}
			int num7 = touch_pos_x[num6];
			int num8 = touch_pos_y[num6];
			drag_end_x[drag_id] = num7;
			drag_end_y[drag_id] = num8;
			if (drag_start_x[drag_id] == -1)
			{
				drag_start_x[drag_id] = num7;
				drag_start_y[drag_id] = num8;
			}
			else
			{
				move_add_pos_x = num7 - drag_start_x[drag_id];
				move_add_pos_y = num8 - drag_start_y[drag_id];
				// Until the touch moves 10 or more from its start, the offset is reported as zero
				// and mode stays 0, so small jitter still counts as a tap.
				if (drag_mode[drag_id] == 0)
				{
					if (get_distance(drag_start_x[drag_id], drag_start_y[drag_id], num7, num8) >= 10)
					{
						drag_mode[drag_id] = 1;
					}
					else
					{
						move_add_pos_x = (move_add_pos_y = 0);
					}
				}
			}
			num = drag_mode[drag_id];
		}
		else
		{
			if (drag_mode[drag_id] == 0 && drag_start_x[drag_id] != -1)
			{
				// The key table holds four ints per entry: x, y, width and height, relative to the
				// area origin plus the key offsets. The first entry containing the end point wins.
				if (drag_key_area[drag_id] != null)
				{
					num2 += drag_key_area_ofx[drag_id];
					num3 += drag_key_area_ofy[drag_id];
					int num9 = drag_key_area[drag_id].Length / 4;
					for (int i = 0; i < num9; i++)
					{
						if (drag_end_x[drag_id] > num2 + drag_key_area[drag_id][i * 4] && drag_end_x[drag_id] < num2 + drag_key_area[drag_id][i * 4] + drag_key_area[drag_id][i * 4 + 2] && drag_end_y[drag_id] > num3 + drag_key_area[drag_id][i * 4 + 1] && drag_end_y[drag_id] < num3 + drag_key_area[drag_id][i * 4 + 1] + drag_key_area[drag_id][i * 4 + 3])
						{
							key_on_area = i;
							break;
						}
					}
					if (key_on_area >= 0)
					{
						num = 6;
					}
				}
			}
			else if (flick_on && drag_time[drag_id] < 10 && drag_mode[drag_id] == 1)
			{
				// A flick needs flick_on, a release within 10 frames and more than 20 of travel on
				// an axis. The larger axis decides. For example, a start at (100,200) and a
				// release at (160,210) give dx 60 and dy 10, and x grew, so the result is 2.
				// Shrinking x gives 4, shrinking y gives 3 and growing y gives 5.
				num = drag_mode[drag_id];
				for (num6 = 0; num6 < 3 && (last_touch_pos_x[num6] == -1 || drag_idx[drag_id] != num6); num6++)
				{
				}
				if (num6 < 3)
				{
					int num10 = drag_start_x[drag_id] - last_touch_pos_x[num6];
					if (num10 < 0)
					{
						num10 *= -1;
					}
					int num11 = drag_start_y[drag_id] - last_touch_pos_y[num6];
					if (num11 < 0)
					{
						num11 *= -1;
					}
					if (num10 > 20 || num11 > 20)
					{
						if (num10 >= num11)
						{
							num = 4;
							if (drag_start_x[drag_id] - last_touch_pos_x[num6] < 0)
							{
								num = 2;
							}
						}
						else
						{
							num = 3;
							if (drag_start_y[drag_id] - last_touch_pos_y[num6] < 0)
							{
								num = 5;
							}
						}
					}
				}
				move_add_pos_x = drag_end_x[drag_id] - drag_start_x[drag_id];
				move_add_pos_y = drag_end_y[drag_id] - drag_start_y[drag_id];
			}
			else if (drag_mode[drag_id] == 1)
			{
				move_add_pos_x = drag_end_x[drag_id] - drag_start_x[drag_id];
				move_add_pos_y = drag_end_y[drag_id] - drag_start_y[drag_id];
			}
			// Any release ends tracking, so the next touch starts a new drag. drag_end keeps the
			// last position.
			drag_idx[drag_id] = -1;
			drag_time[drag_id] = 0;
			drag_start_x[drag_id] = -1;
			drag_start_y[drag_id] = -1;
			drag_mode[drag_id] = 0;
		}
		return num;
	}

	/// <summary>
	/// Sets a slot's scroll-button list layout; dsp_max is stored in drag_btn_gyo. It also zeroes
	/// the motion state: state, index, speeds, additions and correction values.
	/// </summary>
	private void drag_button_init(int drag_id, int mode, int width, int height, int list_all_num, int dsp_max, int retu, DragBtnDrawDelegate func)
	{
		drag_btn_mode[drag_id] = mode;
		drag_btn_width[drag_id] = width;
		drag_btn_height[drag_id] = height;
		drag_btn_list_all_num[drag_id] = list_all_num;
		drag_btn_retu[drag_id] = retu;
		drag_btn_gyo[drag_id] = dsp_max;
		drag_btn_func[drag_id] = func;
		drag_btn_stat[drag_id] = 0;
		drag_btn_idx[drag_id] = 0;
		drag_btn_add_idx[drag_id] = 0;
		drag_btn_spdx[drag_id] = 0;
		drag_btn_spdy[drag_id] = 0;
		drag_btn_addx[drag_id] = 0;
		drag_btn_addy[drag_id] = 0;
		drag_btn_hoseix[drag_id] = 0;
		drag_btn_hoseiy[drag_id] = 0;
		drag_btn_hosei_addx[drag_id] = 0;
		drag_btn_hosei_addy[drag_id] = 0;
		drag_btn_add_posx[drag_id] = 0;
		drag_btn_add_posy[drag_id] = 0;
	}

	/// <summary>
	/// list_start becomes the current index only while the list is fully at rest, so outside
	/// changes never jump a list that is still moving.
	/// </summary>
	private void drag_button_idx_chk(int drag_id, int list_start)
	{
		if (drag_btn_stat[drag_id] == 0 && drag_btn_spdx[drag_id] == 0 && drag_btn_spdy[drag_id] == 0 && drag_btn_hoseix[drag_id] == 0 && drag_btn_hoseiy[drag_id] == 0 && list_start != drag_btn_idx[drag_id])
		{
			drag_btn_idx[drag_id] = list_start;
		}
	}

	/// <summary>
	/// Returns 1 when the slot is armed and its state, speed or correction is nonzero, meaning the
	/// list is still in motion.
	/// </summary>
	private int drag_button_stat_chk(int drag_id)
	{
		int result = 0;
		if (drag_set_flg[drag_id] == 0)
		{
			return 0;
		}
		if (drag_btn_stat[drag_id] != 0 || drag_btn_spdx[drag_id] != 0 || drag_btn_spdy[drag_id] != 0 || drag_btn_hoseix[drag_id] != 0 || drag_btn_hoseiy[drag_id] != 0)
		{
			result = 1;
		}
		return result;
	}
}
