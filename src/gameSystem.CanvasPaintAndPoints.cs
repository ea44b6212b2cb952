public partial class gameSystem
{
	/// <summary>
	/// Puts the GameLib state back to its startup defaults and sets up font, drawing surface and
	/// news window. Setting _init_flg to 1 partway through is what lets paint start drawing.
	/// </summary>
	public void kreisCanvas(GameLib app)
	{
		app.init_flg = 0;
		app_mem_init(app);
		app.sftKeyChg = -1;
		app.sftKeyNum = 0;
		_setSoftLabel(app, 0, string.Empty);
		app.sftKeyChg2 = -1;
		app.sftKeyNum2 = 0;
		_setSoftLabel(app, 1, string.Empty);
		// The chained assignment zeroes all six joystick fields in one statement.
		app.joy = (app.joyTrg = (app.joyOld = (app.joyCnt = (app.joy_wait = app.joy_mem = 0L))));
		app.key_stat = 0;
		app.srnd_num = 13L;
		app.srnd_x = 123456789L;
		app.srnd_y = 362436069L;
		app.srnd_z = 521288629L;
		app.srnd_w = 88675123L;
		app.sysTim = 0;
		app.gamPha = (app.gamMod = (app.errNum = 0));
		app.datIni = 0;
		app.fonty = 0;
		app.fontHeight = 15;
		app.get_res_mode = 0;
		app.get_res_mode_idx = 0;
		setHutiColor(app, 0);
		setFont(0, 22);
		app.trans_mode = 0;
		app.nearest_mode = 0;
		app.color_kye_mode = 1;
		app.sync_time = 90;
		app.cut_cancel_flg = 0;
		for (int i = 0; i < gameSystem.KEY_DIR_MENU; i++)
		{
			app.img_type_tbl[i] = 0;
		}
		app.intFlg = (app._intEve = false);
		// The whole sys_save range is cleared first, so the specific defaults assigned after this
		// loop survive. Reversing the order would wipe them.
		for (int i = 0; i < gameSystem.SYS_KEY_BUTTON_ON; i++)
		{
			app.sys_save[i] = 0;
		}
		app.sys_save[1] = 40;
		app.sys_save[4] = (app.sys_save[9] = (app.sys_save[11] = 1));
		app.sys_save[10] = 4;
		app.sys_save[12] = 0;
		app.sys_save[13] = 1;
		app.sys_save[199] = 70;
		app.sys_save[27] = 0;
		app.sys_save[28] = 0;
		app.sys_save[198] = 0;
		app.sys_save[29] = 1;
		app.sys_save[37] = 1;
		icade_btn_data_init();
		app._init_flg = 1;
		app.item_chk_cnt = 1;
		app.map_reload_flg = 0;
		app.draw_tex_scale = 100;
		app.enco_chk_flg = 0;
		app.keep_data_chk_start = 0;
		app.gage_disp_flg = 0;
		app.gamPhaMem = 0;
		app.map_op_del_flg = false;
		this.btl_atr_wait = 0;
		app.shop_jump_flg = 0;
		app.jidou_on_off_tim = 0;
		this.yuka_dam_wait = false;
		for (int i = 0; i < gameSystem.SYS_KEY_BUTTON_ON; i++)
		{
			all_img[i] = -1;
			img_load_type[i] = 0;
		}
		font_init();
		back_draw_cnt = 0;
		app.key_spr_not_draw = 1;
		app.key_pad_not_draw = 1;
		// mem_path is copied from Binding while the plugin is open, between its init and end
		// calls.
		Binding.exe_plugin_init();
		mem_path = Binding.mem_path;
		Binding.exe_plugin_end();
		g2d_init(gameSystem.game_disp_width, gameSystem.game_disp_height);
		set_draw_ofs(0f, 0f);
		iosFlag = 0;
		news_window_init();
	}
	public void paint(GameLib app)
	{
		// On resume, startGameTime is moved forward by the time spent suspended, so the pause is
		// not counted. For example, start 1000, suspended at 5000, now 8000 gives 3000 + 1000 =
		// 4000. A negative gap is treated as zero, and a negative sum falls back to the old start
		// or the current time.
		if (app.startGameTime != 0L && app.suspendTime != 0L)
		{
			long num = currentTimeMillis();
			num -= app.suspendTime;
			if (num < 0L)
			{
				num = 0L;
			}
			num += app.startGameTime;
			if (num < 0L)
			{
				num = app.startGameTime;
				if (num < 0L)
				{
					num = currentTimeMillis();
				}
			}
			app.startGameTime = num;
			app.suspendTime = 0L;
			key_buf_clear();
			app.joy = (app.joyTrg = (app.joyOld = (app.joyCnt = (app.joy_wait = app.joy_mem = 0L))));
		}
		// A flag of 1 blacks the screen once below and becomes 2. From the next frame on, only the
		// end dialog is drawn.
		if (app.game_end_flg > 1)
		{
			draw_end_dialog(app);
			return;
		}
		// Until kreisCanvas has finished, nothing is drawn unless there is an error to show.
		if (app.err_code == 0 && app._init_flg == 0)
		{
			return;
		}
		if (app.err_code == 0)
		{
			if (app.dialogFlg != 0 || app.draw_gage_flg == 0)
			{
				// paint_sub_flg keeps paint_sub from being entered again while it is already
				// running.
				if (app.paint_sub_flg == 0)
				{
					app.paint_sub_flg = 1;
					paint_sub(app);
					app.paint_sub_flg = 0;
				}
			}
			else
			{
				draw_gage(app, app.draw_gage_len);
			}
		}
		else
		{
			app.not_flip_cnt = 0;
			this._paint_err(app);
		}
		if (app.game_end_flg == 1)
		{
			fillRectRGB(0, 0, game_disp_width, game_disp_height, -2147483648, 0, 1);
			app.game_end_flg = 2;
		}
		// With clipping off, four strips in colour 0 cover the margins just outside the game area.
		this.clip_enable_flg = false;
		this.__setColor(app, 0);
		this._fillRect(-10, -10, game_disp_width + 20, 10);
		this._fillRect(-10, game_disp_height, game_disp_width + 20, 10);
		this._fillRect(-10, 0, 11, game_disp_height);
		this._fillRect(game_disp_width + screen_ofx, 0, 10, game_disp_height);
		this.clip_enable_flg = true;
	}
	private void draw_win_cur_area(GameLib app, int x, int y, int wh, int ht, int mode, long key_req)
	{
		int num = 0;
		// Bit 8192 asks for a cursor inset 4 px inside the window. It is cleared before
		// window_draw sees mode.
		if ((mode & 8192) != 0)
		{
			num = 1;
			mode &= -8193;
		}
		this.window_draw(app, x, y, wh, ht, mode);
		if (num != 0)
		{
			this.cur_disp(app, x + 4, y + 4, wh - 8, ht - 8, 0);
		}
		if (key_req != 0L)
		{
			// The correction flag is off only for this registration and is then turned back on.
			app.sys_key_req_hosei_flg = 0;
			this.sys_key_req((int)key_req, x, y, wh, ht, 1, 2);
			app.sys_key_req_hosei_flg = 1;
		}
	}
	private long tap_key_get(int keySta, int keyCnt)
	{
		// Tap key numbers start at 23 in sc_key_tbl. For example, keySta 25 with keyCnt 3 ORs
		// entries 2 to 4.
		keySta -= 23;
		long num = 0L;
		for (int i = keySta; i < keySta + keyCnt; i++)
		{
			num |= gameSystem.sc_key_tbl[i];
		}
		return num;
	}
	private int get_tap_key_idx(long trg, int keySta, int keyCnt)
	{
		int sc_key_idx = this.get_sc_key_idx(trg & this.tap_key_get(keySta, keyCnt));
		// The table index is turned back into a position relative to keySta, so table index 3 with
		// keySta 25 gives 1.
		return sc_key_idx - (keySta - 23);
	}
	private void kakin_point_set(GameLib app, int setPoint)
	{
		// Zero or negative amounts are ignored.
		if (setPoint > 0)
		{
			this.kakin_point_add(app, setPoint);
		}
	}
	private void kakin_point_add(GameLib app, int addPoint)
	{
		int num = this.sint_get(app, app.kakin_hensu, 0);
		num += addPoint;
		// The stored total is capped, so 99990 plus 20 is stored as 99999, and the value is saved
		// right away.
		if (num > 99999)
		{
			num = 99999;
		}
		this.sint_set(app, app.kakin_hensu, 0, num);
		this.data_idx_save_short(app, app.kakin_hensu, 5, 0, 2);
	}
}
