public partial class gameSystem
{
	/// <summary>
	/// Draws the layers requested by the bit mask flg in a fixed order and returns a mask of the
	/// blocks it handled; for example, flg = 2 | 8 with the KEY_DIR_3 bit clear returns with 2 and
	/// 8 set. flg is a local copy that the method edits as it goes. Some blocks clear bits so that
	/// later blocks skip, and the message block ORs in app.cptDrw, so only blocks placed after it
	/// see those extra bits. All blocks share the current colour, so each one sets its colour
	/// before drawing text.
	/// </summary>
	private int cock_wrt(GameLib app, int flg)
	{
		// ret gets one bit per handled block. A block sets its bit even when an inner condition
		// skipped the drawing, as the bit-1 block and the world map block do.
		int ret = 0;
		// These scratch variables are reused across blocks for unrelated things (slot index,
		// character id, pattern number, style flags), so each block assigns them before reading
		// them.
		int i_l, i_z, i_k, i_h, i_i;
		int sl = 0;
		int w = 0;
		string buf;
		string ws = string.Empty;
		/* ウィンドウ描画 */
		if ((flg & 1) != 0)
		{
			// Bit 1 is reported in ret without any drawing in this method.
			ret |= 1;
		}
		if ((flg & 2) != 0)
		{
			// In phase KEY_DIR_21 only one character panel is drawn, and only while
			// app.btl_result_flg is false and app.btl_jump is not 1. Every other phase draws the
			// whole party panel through party_stat_draw, using app.selMnu.
			if (app.gamPha == KEY_DIR_21)
			{
				if (!app.btl_result_flg)
				{
					if (app.btl_jump != 1)
					{
						ply_stat_one_draw_sub(app, 0, 370, 1);
					}
				}
			}
			else
			{
				party_stat_draw(app, -1, -1, 1, app.selMnu, 0);
			}
			// When the KEY_DIR_3 bit is also set, bit 8 is cleared from flg, so the message window
			// below is skipped unless app.scr_msg_win_put_flg forces it. Bit 8 is still reported
			// in ret.
			if ((flg & KEY_DIR_3) != 0)
			{
				flg &= ~8;
				ret |= 8;
			}
			ret |= 2;
		}
		if ((flg & SYS_KEY_BUTTON_MOVE_END) != 0)
		{
			// First of three passes for the SYS_KEY_BUTTON_MOVE_END bit. This one sets the message
			// code before any window is drawn; the message text and the name are drawn by the
			// later passes, after the window.
			scr_msg_code_set(app);
			// Only the low seven bits of app.efe_draw_flg are compared (value & 127), so a value
			// of 130 matches the same way 2 does.
			if (((app.efe_draw_flg & 127) == 2)
				|| ((app.efe_draw_flg & 127) == 3)
				|| ((app.efe_draw_flg & 127) == 1)
				|| ((app.efe_draw_flg & 127) == 14)
				|| ((app.efe_draw_flg & 127) == KEY_DIR_0)
				|| ((app.efe_draw_flg & 127) == KEY_DIR_3)
				|| ((app.efe_draw_flg & 127) == KEY_DIR_2))
			{
				// For these effect values the message window is hidden by clearing bit 8, unless
				// app.mov_next_flg is true.
				if (!app.mov_next_flg)
				{
					flg &= ~8;
				}
			}
			// The bit is reported here, and again by the two later passes for the same bit; OR-ing
			// it more than once leaves ret unchanged.
			ret |= SYS_KEY_BUTTON_MOVE_END;
		}
		if (app.scr_flg[KEY_DIR_MAX] != 0)
		{
			if ((app.gamPha == KEY_DIR_0) || (app.gamPha == KEY_DIR_27))
			{
				if (app.mnuFlg == 0)
				{
					// alpha_mode holds scr_flg[KEY_DIR_MAX] minus one for this single fill (a flag
					// value of 3 gives 2). It is reset to 0 right after so that later drawing is
					// unaffected. i3d_flush then sends the queued drawing before the mini map is
					// layered on top.
					alpha_mode = (sbyte)(app.scr_flg[KEY_DIR_MAX] - 1);
					fillRectHalf(app, 0, 0, 0, game_disp_width, game_disp_height, sint_get(app, app.scr_hensu, 231));
					alpha_mode = 0;
					i3d_flush(app);
					// The mini map is skipped while scr_flg[57] is set, while Scr_lock_chk returns
					// true, or while scr_msg_wait is non-zero.
					if ((app.scr_flg[57] == 0)
						&& !Scr_lock_chk(app)
						&& (app.scr_msg_wait == 0))
					{
						mini_map_draw(app);
					}
				}
			}
		}
		// scr_flg[59] value 2 covers the whole screen with colour 0 and value 4 with colour
		// 16777215; other values draw nothing. As with the fill above, this only happens in phases
		// KEY_DIR_0 and KEY_DIR_27 when mnuFlg is 0.
		if ((app.scr_flg[59] == 2) || (app.scr_flg[59] == 4))
		{
			if ((app.gamPha == KEY_DIR_0) || (app.gamPha == KEY_DIR_27))
			{
				if (app.mnuFlg == 0)
				{
					if (app.scr_flg[59] == 2)
					{
						__setColor(app,0);
					}
					else
					{
						__setColor(app,16777215);
					}
					_fillRect(0, 0, game_disp_width, game_disp_height);
				}
			}
		}
		// The skip label appears only when scr_flg[110] is set, scr_flg[112] is clear, the phase
		// is KEY_DIR_0 and scr_msg_wait is not 2.
		if ((app.scr_flg[110] != 0)
			&& (app.scr_flg[112] == 0)
			&& (app.gamPha == KEY_DIR_0)
			&& (app.scr_msg_wait != 2))
		{
			// The label goes to the edge the message window does not use: at the bottom when
			// scr_msg_disp_up_flg moves the window up, otherwise at the top.
			if (app.scr_msg_disp_up_flg != 0)
			{
				name_window_draw(app, 0, game_disp_height - KEY_DIR_27, 108, KEY_DIR_27);
				__setColor(app,16777215);
				// japan picks the Japanese text, otherwise the English one. The same split repeats
				// through the whole method, and each Japanese table is indexed the same way as its
				// e_ counterpart.
				if (japan)
				{
					_drawString("ｽｷｯﾌﾟ中", KEY_DIR_2, game_disp_height - KEY_DIR_17);
				}
				else
				{
					_drawString("Skipping...", KEY_DIR_2, game_disp_height - KEY_DIR_17);
				}
			}
			else
			{
				name_window_draw(app, 0, KEY_DIR_ASTER, 108, KEY_DIR_27);
				__setColor(app,16777215);
				if (japan)
				{
					_drawString("ｽｷｯﾌﾟ中", KEY_DIR_2, KEY_DIR_MAX);
				}
				else
				{
					_drawString("Skipping...", KEY_DIR_2, KEY_DIR_MAX);
				}
			}
		}
		if ((flg & SYS_KEY_BUTTON_OFF) != 0)
		{
			// The three bust slots are walked from 2 down to 0, so slot 0 is drawn after slots 1
			// and 2.
			for (i_l = 2; i_l >= 0; i_l--)
			{
				int y = 0;
				i_k = 0;
				// A slot whose bupNum is 0 draws nothing.
				if (app.bupNum[i_l] != 0)
				{
					// An image value of KEY_DIR_5 or more first fills the top 136 pixels across
					// the whole width with colour 0.
					if (app.bupImg[i_l] >= KEY_DIR_5)
					{
						__setColor(app,0);
						_fillRect(0, 0, game_disp_width, 136);
					}
					// Pattern numbers above 629 are not drawn. When the message window sits at the
					// top, each bust is pushed down by 116 pixels, the same height the window
					// block below uses.
					if (app.bupNum[i_l] <= 629)
					{
						if (app.scr_msg_disp_up_flg != 0)
						{
							y = 116;
						}
						int ox = app.bupPosX[i_l];
						int oy = app.bupPosY[i_l] + y;
						draw_ptn(app,app.bupNum[i_l],ox,oy);
						// Each bupChr value owns eight consecutive patterns. face_type 1 to 4
						// picks 562 + 8*bupChr + (face_type - 1), and mouse_type 1 to 4 picks from
						// the four starting at 566; for example, bupChr 2 with face_type 3 gives
						// 580. face_pos_tbl columns 0 and 1 hold the face offset from the bust
						// position, and columns 2 and 3 the mouth offset.
						if (app.face_type > 0)
						{
							draw_ptn(app, 562 + app.bupChr[i_l] * 8 + (app.face_type - 1), ox+face_pos_tbl[app.bupChr[i_l]][0], oy+face_pos_tbl[app.bupChr[i_l]][1]);
						}
						if (app.mouse_type > 0)
						{
							draw_ptn(app, 566 + app.bupChr[i_l] * 8 + (app.mouse_type - 1), ox+face_pos_tbl[app.bupChr[i_l]][2], oy+face_pos_tbl[app.bupChr[i_l]][3]);
						}
					}
				}
			}
		}
		// The message window is drawn for bit 8, or whenever app.scr_msg_win_put_flg is set, even
		// if bit 8 was cleared earlier in this call.
		if (((flg & 8) != 0) || (app.scr_msg_win_put_flg != 0))
		{
			int i_i2;
			int e = 0;
			w = 0;
			if (app.scr_msg_disp_up_flg != 0)
			{
				// w moves the window from the bottom to the top. Its y is game_disp_height - 116 +
				// w - e, so a height of 480 gives w = -364 and a window starting at -e.
				w = 0 - (game_disp_height - 116);
			}
			// In wait type 2 outside a shop, with uin_cnt_max 3, the window grows upward by
			// KEY_DIR_ANA_ALL. e both raises its top and adds to its height.
			if ((app.scr_msg_shop_msg_flg == 0)
				&& (app.scr_msg_wait == 2)
				&& (app.uin_cnt_max == 3))
			{
				e = KEY_DIR_ANA_ALL;
			}
			// app.all_ptn stores four values per pattern, so pattern 353 starts at index 1412.
			// Those four values are passed in order to SprReqSub, and the image comes from
			// all_img[app.all_idx[353]].
			i_k = 353 * 4;
			// The backing is laid as four tiles, each a quarter of the screen wide. The horizontal
			// scale percent is width/4*100/160 + 1: a width of 852 gives 213 and then 134, while
			// 640 gives 101. The vertical percent starts at 106 and rises with e in proportion to
			// the pattern's fourth value.
			for (i_i2 = 0; i_i2 < 4; i_i2++)
			{
				SprReqSub(all_img[app.all_idx[353]], i_i2 * (game_disp_width / 4), game_disp_height - 116 + w - e, app.all_ptn[i_k], app.all_ptn[i_k + 1], app.all_ptn[i_k + 2], app.all_ptn[i_k + 3], 0, 0, game_disp_width / 4 * 100 / 160 + 1, 106 + (e * 100 / app.all_ptn[i_k + 3]), 0, -1, 0, 100, 100);
			}
			// The window frame is drawn over the tiles with the same top and the height 116 + e.
			window_draw(app, 0, game_disp_height - 116 + w - e, game_disp_width, 116 + e, 8);
			// yad_plate_flg 1 shows a plate with the sint_get value at scr_hensu 242 and pattern
			// 270, and 2 shows scr_hensu[224] with a suffix string; any other value shows no
			// plate. The x base (game_disp_width - 640)/2 centres a 640-pixel layout, for example
			// 106 on an 852-wide screen.
			if (app.yad_plate_flg == 1)
			{
				name_window_draw(app, (game_disp_width-640)/2+493, 286, 132, KEY_DIR_29);
				__setColor(app,16777215);
				draw_kazu(app, sint_get(app, app.scr_hensu, 242), 1, (game_disp_width-640)/2+493 + 90, 300);
				draw_ptn(app, 270, (game_disp_width-640)/2+493 + 90 + KEY_DIR_6, 304);
			}
			else if (app.yad_plate_flg == 2)
			{
				name_window_draw(app, (game_disp_width-640)/2+493, 286, 132, KEY_DIR_29);
				__setColor(app,16777215);
				if (japan)
				{
					_drawString("枚", (game_disp_width-640)/2+493 + 102, 300);
				}
				else
				{
					_drawString("", (game_disp_width-640)/2+493 + 102, 300);
				}
				draw_kazu(app, app.scr_hensu[224], 1, (game_disp_width-640)/2+493 + 90, 300);
			}
			ret |= 8;
		}
		if ((flg & SYS_KEY_BUTTON_MOVE_END) != 0)
		{
			// The message text is drawn after the window so it lands on top of it. app.cptDrw is
			// then ORed into flg, so blocks below this point also run for those bits in the same
			// call, while blocks above do not.
			scr_msg_draw(app);
			flg |= app.cptDrw;
			ret |= SYS_KEY_BUTTON_MOVE_END;
		}
		/* メニューメイン */
		if (((flg & KEY_DIR_19) != 0) && ((flg & 532496) == 0))
		{
			// This block needs the KEY_DIR_19 bit and none of bits 16, 8192 and 524288 (532496 is
			// their sum). The main menu itself is skipped on menu 6 or while mnuFlg has 1048576.
			if ((app.selMnu != 6) && ((app.mnuFlg & 1048576) == 0))
			{
				menu_main_draw(app, 0, flg);
			}
			// KEY_DIR_19 is reported only when the KEY_DIR_3 block will not run; when that block
			// runs, it reports its own bit instead.
			if ((flg & KEY_DIR_3) == 0)
			{
				ret |= KEY_DIR_19;
			}
		}
		if ((flg & KEY_DIR_3) != 0)
		{
			// mn and mj each hold seven titles indexed by app.selMnu, so selMnu must stay between
			// 0 and 6.
			string[] mn = new string[]{ "アイテム", "スキル", "装\u3000備", "ステータス", "隊\u3000列", "システム", "クエスト" };
			string[] mj = new string[] { "Item", "Skill", "Equipment", "Status", "Formation", "System", "Quest" };
			// The backdrop image is shifted left by half of 852 minus the screen width: -106 on a
			// 640-wide screen and 0 at 852.
			_drawImageNum(app, KEY_DIR_23, -((852 - game_disp_width) / 2), 0);
			// Every menu except 4 uses a 322-wide title window and hides the title and clock while
			// show_skill_flg or mnuFlg bit 32768 is set. Menu 4 widens the window to 481 and
			// always shows its title, with no clock.
			if (app.selMnu != 4)
			{
				window_draw(app, (game_disp_width - 640) / 2 + 159, 0, 322, KEY_DIR_SC_UP, 128);
				if ((app.show_skill_flg == 0) && ((app.mnuFlg & 32768) == 0))
				{
					__setColor(app,16777215);
					setHutiColor(app, 0);
					if (japan)
					{
						drawString_sub(app, mn[app.selMnu], (game_disp_width - 640) / 2 + 171, 10, 4);
					}
					else
					{
						drawString_sub(app, mj[app.selMnu], (game_disp_width - 640) / 2 + 171, 10, 4);
					}
					// The clock shares the title's hiding condition.
					draw_now_time(app, (game_disp_width - 640) / 2 + 313, 14);
				}
			}
			else
			{
				window_draw(app, (game_disp_width - 640) / 2 + 159, 0, 481, KEY_DIR_SC_UP, 128);
				__setColor(app,16777215);
				setHutiColor(app,0);
				if (japan)
				{
					drawString_sub(app, mn[app.selMnu], (game_disp_width - 640) / 2 + 171, 10, 4);
				}
				else
				{
					drawString_sub(app, mj[app.selMnu], (game_disp_width - 640) / 2 + 171, 10, 4);
				}
			}
			// Status menu (3). With show_skill_flg 0 the full page is drawn; otherwise the skill
			// list replaces it unless mnuFlg has 32768.
			if (app.selMnu == 3)
			{
				if (app.show_skill_flg == 0)
				{
					// The bottom box is a gradient under a window frame 4 pixels larger on each
					// side. The same pairing is used for the portrait panels and the tabs below.
					gradation(app, 4, 404, game_disp_width - 8, 72, 4950347, 1915420);
					window_draw(app, 0, 400, game_disp_width, 80, 8);
					window_line_draw(app, 0, 152, game_disp_width);
					w = get_ptn_width(app, 276);
					draw_ptn(app, 276, (game_disp_width - w) / 2, 152);
					// Four party slots read character ids from scr_hensu[269] to [272], and -1
					// leaves a slot with no panel and no touch area. A slot's x is the centring
					// offset + 7 + 161*slot, so slot 2 on a 640-wide screen lands at 329.
					for (i_l = 0; i_l < 4; i_l++)
					{
						i_z = (int)(app.scr_hensu[269 + i_l]);
						if (i_z != -1)
						{
							// The shown character's slot gets cur_disp, with style 0 while selTyp
							// is 0 and style 1 otherwise. Other slots get a plain gradient.
							if (i_l == app.show_chr)
							{
								if (app.selTyp == 0)
								{
									cur_disp(app, (game_disp_width - 640) / 2 + 7 + 4 + i_l * 161, 74, 135, 67, 0);
								}
								else
								{
									cur_disp(app, (game_disp_width - 640) / 2 + 7 + 4 + i_l * 161, 74, 135, 67, 1);
								}
							}
							else
							{
								gradation(app,(game_disp_width - 640) / 2 + 7 + 4 + i_l * 161, 74, 135, 67, 4950347, 1915420);
							}
							window_draw(app,(game_disp_width - 640) / 2 + 7 + i_l * 161, 70, 143, 75, 8);
							// When selTyp is 0, the shown portrait is drawn through SprReqSub with
							// icade_col_par_get() as the last argument, instead of through
							// draw_ptn. Pattern 538 + 7*id is the portrait; its four all_ptn
							// values start at pattern*4.
							if (i_l == app.show_chr && app.selTyp == 0)
							{
								i_k = 538 + i_z * 7;
								SprReqSub(all_img[app.all_idx[i_k]], (game_disp_width - 640) / 2 + 7 + 4 + i_l * 161, 74, app.all_ptn[i_k * 4], app.all_ptn[i_k * 4 + 1], app.all_ptn[i_k * 4 + 2], app.all_ptn[i_k * 4 + 3], 0, 0, 100, 100, 0, -1, 0, 100, icade_col_par_get());
							}
							else
							{
								draw_ptn(app, 538 + i_z * 7, (game_disp_width - 640) / 2 + 7 + 4 + i_l * 161, 74);
							}
							draw_ptn(app,275, (game_disp_width - 640) / 2 + 7 + i_l * 161, 70);
							// Each drawn panel registers touch area KEY_DIR_10 + slot over the
							// same 143 by 75 box.
							sys_key_req(KEY_DIR_10+i_l, (game_disp_width - 640) / 2 + 7 + i_l * 161, 70, 143, 75, 1, 2);
						}
					}
					// The rest of the page reads the character in slot app.show_chr, so that slot
					// must hold an id and not -1.
					i_z = (int)(app.scr_hensu[269 + app.show_chr]);
					__setColor(app,16777215);
					setHutiColor(app,0);
					// The name comes from app.ply_name_tbl by character id, drawn with style 1.
					drawString_sub(app, app.ply_name_tbl[i_z], (game_disp_width - 640) / 2 + 7 + 110, 152 + 5, 1);
					draw_ptn(app,536 + i_z * 7, (game_disp_width - 640) / 2 + 7 + 440, 182 + 5);
					// Two rows cover four equipment slots. The icon and its value use slot 0 for
					// row 0 and slot 2 for row 1, while the names use slots 2*row and 2*row + 1,
					// so row 0 names slots 0 and 1 and row 1 names slots 2 and 3. A negative
					// scr_hensu value at soubi_idx_tbl[slot] + id hides the value and prints
					// dashes.
					for (i_l = 0; i_l < 2; i_l++)
					{
						if (i_l == 0)
						{
							// Pattern 187 + id is the character's own weapon icon; row 1 always
							// uses 191.
							draw_ptn(app,187 + i_z, (game_disp_width - 640) / 2 + 71, 250);
							if (app.scr_hensu[soubi_idx_tbl[i_l] + i_z] >= 0)
							{
								draw_kazu(app, get_wep_jyukuren(app, app.scr_hensu[soubi_idx_tbl[i_l] + i_z]), 1, (game_disp_width - 640) / 2 + 342, 259);
								draw_ptn(app,271, (game_disp_width - 640) / 2 + 344 + 10, 261);
							}
						}
						else
						{
							draw_ptn(app,191, (game_disp_width - 640) / 2 + 71, 325);
							if (app.scr_hensu[soubi_idx_tbl[i_l + 1] + i_z] >= 0)
							{
								draw_kazu(app, get_amr_jyukuren(app, i_z, app.scr_hensu[soubi_idx_tbl[i_l + 1] + i_z]), 1, (game_disp_width - 640) / 2 + 7 + 335, 324);
								draw_ptn(app,271, (game_disp_width - 640) / 2 + 7 + 337 + 10, 326);
							}
						}
						draw_ptn(app,192, (game_disp_width - 640) / 2 + 143, 279 + i_l * 75 + 10);
						draw_ptn(app, 258, (game_disp_width - 640) / 2 + 7 + 74, 266 + i_l * 75 + 10);
						__setColor(app,16777215);
						if (app.scr_hensu[soubi_idx_tbl[i_l << 1] + i_z] >= 0)
						{
							if (japan){
								_drawString(item_nam_tbl[app.scr_hensu[soubi_idx_tbl[i_l << 1] + i_z]],(game_disp_width - 640) / 2 + 102, 241  + i_l * 65 + 10);
							}
							else
							{
								_drawString(e_item_nam_tbl[app.scr_hensu[soubi_idx_tbl[i_l << 1] + i_z]],(game_disp_width - 640) / 2 + 102, 241  + i_l * 65 + 10);
							}
						}
						else
						{
							if (japan){
								_drawString("----------------",(game_disp_width - 640) / 2 + 102, 241  + i_l * 75 + 10);
							}
							else
							{
								_drawString("----------------",(game_disp_width - 640) / 2 + 102, 241  + i_l * 75 + 10);
							}
						}
						if (app.scr_hensu[soubi_idx_tbl[(i_l << 1) + 1] + i_z] >= 0)
						{
							if (japan){
								_drawString(item_nam_tbl[app.scr_hensu[soubi_idx_tbl[(i_l << 1) + 1] + i_z]],(game_disp_width - 640) / 2 + 174, 280  + i_l * 75 + 10);
							}
							else
							{
								_drawString(e_item_nam_tbl[app.scr_hensu[soubi_idx_tbl[(i_l << 1) + 1] + i_z]],(game_disp_width - 640) / 2 + 174, 280  + i_l * 75 + 10);
							}
						}
						else
						{
							if (japan){
								_drawString("----------------",(game_disp_width - 640) / 2 + 174, 280 + i_l * 75 + 10);
							}
							else
							{
								_drawString("----------------",(game_disp_width - 640) / 2 + 174, 280 + i_l * 75 + 10);
							}
						}
					}
					// chr_hp_get(..., 1) is compared against chr_hp_get(..., 0) as a current value
					// against its maximum, both here and in the clamp further down. The second
					// gauge compares scr_hensu[286 + id] with the sum of entries 290, 306 and 294.
					stat_gage_draw(app, chr_hp_get(app, i_z, 1), chr_hp_get(app, i_z, 0), 0, (game_disp_width-640)/2+68, 204, 127, 8);
					stat_gage_draw(app, app.scr_hensu[286 + i_z], app.scr_hensu[290 + i_z] + app.scr_hensu[306 + i_z] + app.scr_hensu[294 + i_z], 1,(game_disp_width-640)/2+212, 204, 127, 8);
					__setColor(app,16777215);
					// Five profile fields per character id come from profile_data or
					// e_profile_data.
					if (japan)
					{
						ws = string.Format("身長:{0}",profile_data[i_z][0]);
						_drawString(ws, (game_disp_width-640)/2+100, 411);
						ws = string.Format("体重:{0}",profile_data[i_z][1]);
						_drawString(ws, (game_disp_width-640)/2+280, 411);
						ws = string.Format("年齢:{0}",profile_data[i_z][2]);
						_drawString(ws, (game_disp_width-640)/2+448, 411);
						ws = string.Format("好き:{0}",profile_data[i_z][3]);
						_drawString(ws, (game_disp_width-640)/2+118, 443);
						ws = string.Format("苦手:{0}",profile_data[i_z][4]);
						_drawString(ws, (game_disp_width-640)/2+382, 443);
					}
					else
					{
						ws = string.Format("Height: {0}",e_profile_data[i_z][0]);
						_drawString(ws, (game_disp_width-640)/2+100, 411);
						ws = string.Format("Weight: {0}",e_profile_data[i_z][1]);
						_drawString(ws, (game_disp_width-640)/2+280, 411);
						ws = string.Format("Age: {0}",e_profile_data[i_z][2]);
						_drawString(ws, (game_disp_width-640)/2+448, 411);
						ws = string.Format("Likes: {0}",e_profile_data[i_z][3]);
						_drawString(ws, (game_disp_width-640)/2+118, 443);
						ws = string.Format("Dislikes: {0}",e_profile_data[i_z][4]);
						_drawString(ws, (game_disp_width-640)/2+382, 443);
					}
					// The gauge at scr_hensu[521 + id] is skipped when that entry is -1.
					if (app.scr_hensu[521 + i_z] != -1)
					{
						bskill_gauge_draw(app, app.scr_hensu[521 + i_z], (game_disp_width - 640) / 2 + 286, 161, USER_KEY_BUTTON_MAX);
					}
					// Only the status bits stored at scr_hensu[464 + id] are passed, with mode 1.
					sys_stat_ico_draw(app, (game_disp_width - 640) / 2 + 594, 161, app.scr_hensu[464+ i_z], 1);
					draw_ptn(app, 155, (game_disp_width - 640) / 2 + 172, 160);
					// Stored levels below 99 show as value + 1. From 99 up the display stays at 99
					// and adds value - 98 in brackets, so a stored 120 shows 99 and 22. The
					// bracket shifts 10 pixels for each unit kazu_keta_get returns below 3.
					if (app.scr_hensu[273 + i_z] < 99)
					{
						draw_kazu(app, app.scr_hensu[273 + i_z] + 1, 1, (game_disp_width - 640) / 2 + 213, 160);
					}
					else
					{
						draw_kazu(app, 99, 1, (game_disp_width - 640) / 2 + 213, 160);
						kakko_num_draw(app, app.scr_hensu[273 + i_z] - 98, (game_disp_width - 640) / 2 + 213 + 60 - 10 * (3 - kazu_keta_get(app, app.scr_hensu[273 + i_z] - 98)), 160, kazu_keta_get(app, app.scr_hensu[273 + i_z] - 98), 0);
					}
					// i_l becomes the number style. It is 3 when the current value is 0 or less, 1
					// when it is below a tenth of the maximum (maximum 500, current 49), and 0
					// otherwise. Style 1 is cleared before the second pair so only the first pair
					// uses it, while style 3 carries over.
					i_l = 0;
					if (chr_hp_get(app, i_z, 1) <= 0)
					{
						i_l = 3;
					}
					else if (((chr_hp_get(app, i_z, 0) / 10) > chr_hp_get(app, i_z, 1)))
					{
						i_l = 1;
					}
					// Each pair is the maximum at the right, a separator pattern, and the current
					// value 60 pixels to its left.
					draw_ptn(app, 153, (game_disp_width - 640) / 2 + 68, 186);
					draw_kazu_img(app, chr_hp_get(app, i_z, 0), 1, (game_disp_width - 640) / 2 + 193, 186, i_l, 1);
					draw_ptn_size(app, KEY_DIR_MOVE, (game_disp_width - 640) / 2 + 193 - KEY_DIR_ANA_ALL + 2, 186, 92);
					draw_kazu_img(app, chr_hp_get(app, i_z, 1), 1, (game_disp_width - 640) / 2 + 193 - 60 + 2, 186, i_l, 1);
					if (i_l == 1)
					{
						i_l = 0;
					}
					draw_ptn(app, 154, (game_disp_width - 640) / 2 + 68 + 144, 186);
					draw_kazu_img(app, app.scr_hensu[290 + i_z] + app.scr_hensu[306 + i_z] + app.scr_hensu[294 + i_z], 1, (game_disp_width - 640) / 2 + 193 + 144, 186, i_l, 1);
					draw_ptn_size(app, KEY_DIR_MOVE, (game_disp_width - 640) / 2 + 193 + 144 - KEY_DIR_ANA_ALL + 2, 186, 92);
					draw_kazu_img(app, app.scr_hensu[286 + i_z], 1, (game_disp_width - 640) / 2 + 193 + 144 - 60 + 2, 186, i_l, 1);

					draw_ptn(app, 169, (game_disp_width - 640) / 2 + 68, 222);
					// The long value at scr_hensu 676 + 3*id is read through slong_get, three
					// entries per character.
					draw_kazu_long(app, slong_get(app, app.scr_hensu, 676+i_z*3), 1, (game_disp_width - 640) / 2 + 201, 222);

					draw_ptn(app, 172, (game_disp_width - 640) / 2 + 68 + 164, 222);
					// Stored levels of 998 or more replace the sint value at 668 + 2*id with
					// minus_draw.
					if (app.scr_hensu[273 + i_z] < 998)
					{
						draw_kazu(app, sint_get(app, app.scr_hensu, 668 + (i_z << 1)), 1, (game_disp_width - 640) / 2 + 201 + 164, 222);
					}
					else
					{
						minus_draw(app, (game_disp_width - 640) / 2 + 201 + 164, 222, 7, 0, 1);
					}
					draw_ptn(app, 156, (game_disp_width - 640) / 2 + 369, 160);
					// Each of the four stats is the sum of three scr_hensu entries for the
					// character, capped at 9999 for display; 6000 + 3000 + 2000 shows 9999.
					i_l = app.scr_hensu[310 + i_z] + app.scr_hensu[350 + i_z] + app.scr_hensu[448 + i_z];
					if (i_l > 9999)
					{
						i_l = 9999;
					}
					draw_kazu(app, i_l, 1, (game_disp_width - 640) / 2 + 439, 160);
					draw_ptn(app, 157, (game_disp_width - 640) / 2 + 369, 193);
					i_l = app.scr_hensu[318 + i_z] + app.scr_hensu[354 + i_z] + app.scr_hensu[452 + i_z];
					if (i_l > 9999)
					{
						i_l = 9999;
					}
					draw_kazu(app, i_l, 1, (game_disp_width - 640) / 2 + 439, 193);
					draw_ptn(app, 158, (game_disp_width - 640) / 2 + 369 + 102, 160);
					i_l = app.scr_hensu[322 + i_z] + app.scr_hensu[362 + i_z] + app.scr_hensu[460 + i_z];
					if (i_l > 9999)
					{
						i_l = 9999;
					}
					draw_kazu(app, i_l, 1, (game_disp_width - 640) / 2 + 439 + 102, 160);
					draw_ptn(app, 159, (game_disp_width - 640) / 2 + 369 + 102, 193);
					i_l = app.scr_hensu[326 + i_z] + app.scr_hensu[358 + i_z] + app.scr_hensu[456 + i_z];
					if (i_l > 9999)
					{
						i_l = 9999;
					}
					draw_kazu(app, i_l, 1, (game_disp_width - 640) / 2 + 439 + 102, 193);
					draw_ptn(app, 160, (game_disp_width - 640) / 2 + 401, 254);
					i_h = app.scr_hensu[310 + i_z] + app.scr_hensu[350 + i_z] + app.scr_hensu[448 + i_z];
					if (i_h > 9999)
					{
						i_h = 9999;
					}
					// Weapon ids start at KEY_DIR_ANA_ALL3 and armor ids at 144, and lower values
					// skip the extra. i_h becomes the base plus the table value and i_k the base
					// plus wep_atk_chg_chk, and only a non-zero difference is drawn. For example,
					// base 100, table 20 and check 30 give a total of 120 with an extra 10.
					if (app.scr_hensu[330 + i_z] >= KEY_DIR_ANA_ALL3)
					{
						i_k = i_h + wep_atk_chg_chk(app, i_z, app.scr_hensu[330 + i_z]);
						i_h += wep_str_tbl[app.scr_hensu[330 + i_z] - KEY_DIR_ANA_ALL3];
						if ((i_k - i_h) != 0)
						{
							draw_kazu(app, i_k - i_h, 1, (game_disp_width - 640) / 2 + 519 - 10 * (4 - kazu_keta_get(app, i_k - i_h)) + 3, 254);
							draw_ptn_size(app, 10, (game_disp_width - 640) / 2 + 519 - KEY_DIR_27 + 2, 254, 92);
						}
					}
					// The total is drawn after the difference, with i_h already holding the base
					// plus the table value.
					draw_kazu(app, i_h, 1, (game_disp_width - 640) / 2 + 519 - KEY_DIR_ANA_ALL + 2, 254);
					draw_ptn(app, 161, (game_disp_width - 640) / 2 + 401, 329);
					i_h = app.scr_hensu[318 + i_z] + app.scr_hensu[354 + i_z] + app.scr_hensu[452 + i_z];
					if (i_h > 9999)
					{
						i_h = 9999;
					}
					// Same scheme for the armor slot at scr_hensu[334 + id], using amr_def_tbl
					// indexed by id - 144 and amr_def_chg_chk.
					if (app.scr_hensu[334 + i_z] >= 144)
					{
						i_k = i_h + amr_def_chg_chk(app, i_z, app.scr_hensu[334 + i_z]);
						i_h += amr_def_tbl[app.scr_hensu[334 + i_z] - 144];
						if ((i_k - i_h) != 0)
						{
							draw_kazu(app, i_k - i_h, 1, (game_disp_width - 640) / 2 + 519 - 10 * (4 - kazu_keta_get(app, i_k - i_h)), 329);
							draw_ptn_size(app, 10, (game_disp_width - 640) / 2 + 519 - KEY_DIR_27 + 2, 329, 92);
						}
					}
					draw_kazu(app, i_h, 1, (game_disp_width - 640) / 2 + 519 - KEY_DIR_ANA_ALL + 2, 329);
				}
				else if ((app.mnuFlg & 32768) == 0)
				{
					__setColor(app,16777215);
					setHutiColor(app, 0);
					if (japan)
					{
						drawString_sub(app, "スキル", (game_disp_width - 640) / 2 + 159 + 12, 10, 4);
					}
					else
					{
						drawString_sub(app, "Skill", (game_disp_width - 640) / 2 + 159 + 12, 10, 4);
					}
					chr_skill_draw(app, 4);
				}
			}
			else if (app.selMnu == 0)
			{
				// The item menu (0) draws unless mnuFlg has any of 1048576, 32768 or 128 (1081472
				// is their sum).
				if ((app.mnuFlg & 1081472) == 0)
				{
					item_chk_menu_draw(app, 0);
				}
			}
			else if (app.selMnu == 1)
			{
				// The skill menu (1) also yields to 8192 (1089536 = 1048576 + 32768 + 8192).
				if ((app.mnuFlg & 1089536) == 0)
				{
					chr_skill_draw(app, 0);
				}
			}
			else if (app.selMnu == 2)
			{
				if ((app.mnuFlg & 32768) == 0)
				{
					gradation(app, 4, 404, game_disp_width - 8, 72, 4950347, 1915420);
					window_draw(app, 0, 400, game_disp_width, 80, 8);
					// cx and cy hold the current slot box corner; i_z2 and cw are used only by the
					// chooser view and the stat block.
					int i_z2, cw, cx, cy;
					// Equip menu (2). show_equ_sel 0 shows the party and the four slots; any other
					// value shows the item chooser with a before-and-after comparison.
					if (app.show_equ_sel == 0)
					{
						window_line_draw(app, 0, 152, game_disp_width);
						w = get_ptn_width(app, 276);
						draw_ptn(app, 276, (game_disp_width - w) / 2, 152);
						for (i_l = 0; i_l < 4; i_l++)
						{
							i_z = (int)(app.scr_hensu[269 + i_l]);
							if (i_z != -1)
							{
								if (i_l == app.show_chr)
								{
									if (app.selTyp == 0)
									{
										cur_disp(app, (game_disp_width - 640) / 2 + 7 + 4 + i_l * 161, 74, 135, 67, 0);
									}
									else
									{
										cur_disp(app, (game_disp_width - 640) / 2 + 7 + 4 + i_l * 161, 74, 135, 67, 1);
									}
								}
								else
								{
									gradation(app,(game_disp_width - 640) / 2 + 7 + 4 + i_l * 161, 74, 135, 67, 4950347, 1915420);
								}
								window_draw(app,(game_disp_width - 640) / 2 + 7 + i_l * 161, 70, 143, 75, 8);
								if (i_l == app.show_chr && app.selTyp == 0)
								{
									i_k = 538 + i_z * 7;
									SprReqSub(all_img[app.all_idx[i_k]], (game_disp_width - 640) / 2 + 7 + 4 + i_l * 161, 74, app.all_ptn[i_k * 4], app.all_ptn[i_k * 4 + 1], app.all_ptn[i_k * 4 + 2], app.all_ptn[i_k * 4 + 3], 0, 0, 100, 100, 0, -1, 0, 100, icade_col_par_get());
								}
								else
								{
									draw_ptn(app, 538 + i_z * 7, (game_disp_width - 640) / 2 + 7 + 4 + i_l * 161, 74);
								}
								draw_ptn(app,275, (game_disp_width - 640) / 2 + 7 + i_l * 161, 70);
								sys_key_req(KEY_DIR_10+i_l, (game_disp_width - 640) / 2 + 7 + i_l * 161, 70, 143, 75, 1, 2);
							}
						}
						// All slot contents below belong to the party member in slot show_chr.
						i_z = (int)(app.scr_hensu[269 + app.show_chr]);
						__setColor(app,16777215);
						// Slots 0 and 2 are 305-wide boxes on the upper row, at x offsets 10 and
						// 325, and show a value. Slots 1 and 3 are 244-wide boxes on the lower row
						// at 70 + 315*(slot/2), that is 70 and 385, with no value. Touch areas
						// KEY_DIR_14 + slot are skipped while mnuFlg has 524288.
						for (i_l = 0; i_l < 4; i_l++)
						{
							if (i_l == 0)
							{
								cx = (game_disp_width - 640) / 2 + 10;
								cy = 166;
								window_draw(app, cx, cy, 305, 74, 2097152);
								if (app.selTyp != 0 && app.selEqu == i_l)
								{
									cur_disp(app, cx + 4, cy + 4, 297, USER_KEY_BUTTON_MAX, 0);
								}
								draw_ptn(app, 187 + i_z, cx + 11, cy + KEY_DIR_11);
								if (app.scr_hensu[soubi_idx_tbl[i_l] + i_z] >= 0)
								{
									draw_kazu(app, get_wep_jyukuren(app, app.scr_hensu[soubi_idx_tbl[i_l] + i_z]), 1, cx + 271, cy + KEY_DIR_16);
									draw_ptn(app, 271, cx + 273 + 10, cy + KEY_DIR_18);
								}
								if ((app.mnuFlg & 524288) == 0)
								{
									sys_key_req(KEY_DIR_14+i_l, cx, cy, 305, 74, 1, 2);
								}
							}
							else if (i_l == 2)
							{
								cx = (game_disp_width - 640) / 2 + 10 + 315;
								cy = 166;
								window_draw(app, cx, cy, 305, 74, 2097152);
								if (app.selTyp != 0 && app.selEqu == i_l)
								{
									cur_disp(app, cx + 4, cy + 4, 297, USER_KEY_BUTTON_MAX, 0);
								}
								draw_ptn(app, 191, cx + 11, cy + KEY_DIR_11);
								if (app.scr_hensu[soubi_idx_tbl[i_l] + i_z] >= 0)
								{
									draw_kazu(app, get_amr_jyukuren(app, i_z, app.scr_hensu[soubi_idx_tbl[i_l] + i_z]), 1, cx + 271, cy + KEY_DIR_16);
									draw_ptn(app, 271, cx + 273 + 10, cy + KEY_DIR_18);
								}
								if ((app.mnuFlg & 524288) == 0)
								{
									sys_key_req(KEY_DIR_14+i_l, cx, cy, 305, 74, 1, 2);
								}
							}
							else
							{
								cx = (game_disp_width - 640) / 2 + 70 + (i_l / 2) * 315;
								cy = 244;
								window_draw(app, cx, cy, 244, 74, 2097152);
								if (app.selTyp != 0 && app.selEqu == i_l)
								{
									cur_disp(app, cx + 4, cy + 4, 236, USER_KEY_BUTTON_MAX, 0);
								}
								draw_ptn(app,192, cx + 11, cy + KEY_DIR_11);
								if ((app.mnuFlg & 524288) == 0)
								{
									sys_key_req(KEY_DIR_14+i_l, cx, cy, 244, 74, 1, 2);
								}
							}
							__setColor(app,16777215);
							i_k = 0;
							// Only the selected slot (selEqu) while selTyp is non-zero gets the
							// description box and the highlight. i_k then becomes 4, the style
							// passed to drawString_sub for its name, and stays 0 for the other
							// slots.
							if (app.selTyp != 0)
							{
								if (i_l == app.selEqu)
								{
									if (app.scr_hensu[soubi_idx_tbl[app.selEqu] + i_z] >= 0)
									{
										// Descriptions show only for ids of KEY_DIR_ANA_ALL3 or
										// more. Each id has two lines, at item_setumei_tbl[2*id]
										// and [2*id + 1], and the second line passes through
										// get_pname_chg.
										if (app.scr_hensu[soubi_idx_tbl[i_l] + i_z] >= KEY_DIR_ANA_ALL3)
										{
											if (japan){
												_drawString(item_setumei_tbl[(int)(app.scr_hensu[soubi_idx_tbl[app.selEqu] + i_z]) << 1],(game_disp_width - 640) / 2 + KEY_DIR_4+75, 412);
												_drawString(get_pname_chg(app, item_setumei_tbl[((int)(app.scr_hensu[soubi_idx_tbl[app.selEqu] + i_z]) << 1) + 1]),(game_disp_width - 640) / 2 + KEY_DIR_4+75, 444);
											}
											else
											{
												_drawString(e_item_setumei_tbl[(int)(app.scr_hensu[soubi_idx_tbl[app.selEqu] + i_z]) << 1],(game_disp_width - 640) / 2 + KEY_DIR_4+75, 412);
												_drawString(get_pname_chg(app, e_item_setumei_tbl[((int)(app.scr_hensu[soubi_idx_tbl[app.selEqu] + i_z]) << 1) + 1]),(game_disp_width - 640) / 2 + KEY_DIR_4+75, 444);
											}
											// Bit 1 of item_dat_tbl[id][0] selects the weapon
											// figures and bit 4 the armor figures. The lower
											// number is the check result minus the table value,
											// and the upper number is the table value.
											if ((item_dat_tbl[app.scr_hensu[soubi_idx_tbl[app.selEqu] + i_z]][0] & 1) != 0)
											{
												draw_ptn(app, 272, (game_disp_width-640)/2+544, 457);
												draw_kazu(app, wep_atk_chg_chk(app, i_z, app.scr_hensu[soubi_idx_tbl[app.selEqu] + i_z]) - wep_str_tbl[app.scr_hensu[soubi_idx_tbl[app.selEqu] + i_z] - KEY_DIR_ANA_ALL3], 1, (game_disp_width-640)/2+620, 457);
												draw_ptn(app, 160, (game_disp_width-640)/2+544, 433);
												draw_kazu(app, wep_str_tbl[app.scr_hensu[soubi_idx_tbl[app.selEqu] + i_z] - KEY_DIR_ANA_ALL3], 1, (game_disp_width-640)/2+620, 433);
												draw_ptn_size(app, 10, (game_disp_width-640)/2+620-KEY_DIR_17+2, 433, 92);
											}
											else if ((item_dat_tbl[app.scr_hensu[soubi_idx_tbl[app.selEqu] + i_z]][0] & 4) != 0)
											{
												draw_ptn(app, 272, (game_disp_width-640)/2+544, 457);
												draw_kazu(app, amr_def_chg_chk(app, i_z, app.scr_hensu[soubi_idx_tbl[app.selEqu] + i_z]) - amr_def_tbl[app.scr_hensu[soubi_idx_tbl[app.selEqu] + i_z] - 144], 1, (game_disp_width-640)/2+620, 457);
												draw_ptn(app, 161, (game_disp_width-640)/2+544, 433);
												draw_kazu(app, amr_def_tbl[app.scr_hensu[soubi_idx_tbl[app.selEqu] + i_z] - 144], 1, (game_disp_width-640)/2+620, 433);
												draw_ptn_size(app, 10, (game_disp_width-640)/2+620-KEY_DIR_17+2, 433, 92);
											}
										}
									}
									else
									{
										if (japan){
											// An empty slot writes a fixed notice in the
											// description box instead.
											_drawString("何も装備されていません", (game_disp_width-640)/2+KEY_DIR_4+75, 412);
										}
										else
										{
											_drawString("Nothing equipped.", (game_disp_width-640)/2+KEY_DIR_4+75, 412);
										}
									}
									__setColor(app,16776960);
									setHutiColor(app, 0);
									i_k = 4;
								}
							}
							if (app.scr_hensu[soubi_idx_tbl[i_l] + i_z] >= 0)
							{
								if (japan)
								{
									drawString_sub(app, item_nam_tbl[app.scr_hensu[soubi_idx_tbl[i_l] + i_z]], cx + KEY_DIR_29, cy + KEY_DIR_12, i_k);
								}
								else
								{
									drawString_sub(app, e_item_nam_tbl[app.scr_hensu[soubi_idx_tbl[i_l] + i_z]], cx + KEY_DIR_29, cy + KEY_DIR_12, i_k);
								}
							}
							else
							{
								if (japan){
									drawString_sub(app, "----------------", cx + KEY_DIR_29, cy + KEY_DIR_12, i_k);
								}
								else
								{
									drawString_sub(app, "----------------", cx + KEY_DIR_29, cy + KEY_DIR_12, i_k);
								}
							}
						}
						__setColor(app,16777215);
						if (app.selTyp == 0)
						{
							if (japan){
								// In the selection step (selTyp 0) the description box holds a
								// prompt.
								_drawString("誰の装備を変更するか選択してください。", (game_disp_width-640)/2+KEY_DIR_4+75, 412);
							}
							else
							{
								_drawString("Select a character to equip.", (game_disp_width-640)/2+KEY_DIR_4+75, 412);
							}
						}
					}
					else
					{
						i_z = (int)(app.scr_hensu[269 + app.show_chr]);
						__setColor(app,16777215);
						// A list entry of 9999 is the removal choice and gets its own text instead
						// of a description.
						if (app.have_item_list[app.itemIdx]!=9999)
						{
							if (japan){
								_drawString(item_setumei_tbl[(int)(app.have_item_list[app.itemIdx]) << 1],(game_disp_width - 640) / 2 + KEY_DIR_4+75, 412);
								_drawString(get_pname_chg(app, item_setumei_tbl[((int)(app.have_item_list[app.itemIdx]) << 1) + 1]),(game_disp_width - 640) / 2 + KEY_DIR_4+75, 444);
							}
							else
							{
								_drawString(e_item_setumei_tbl[(int)(app.have_item_list[app.itemIdx]) << 1],(game_disp_width - 640) / 2 + KEY_DIR_4+75, 412);
								_drawString(get_pname_chg(app, e_item_setumei_tbl[((int)(app.have_item_list[app.itemIdx]) << 1) + 1]),(game_disp_width - 640) / 2 + KEY_DIR_4+75, 444);
							}
							if ((item_dat_tbl[app.have_item_list[app.itemIdx]][0] & 1) != 0)
							{
								draw_ptn(app, 272, (game_disp_width-640)/2+544, 457);
								draw_kazu(app, wep_atk_chg_chk(app, i_z, app.have_item_list[app.itemIdx]) - wep_str_tbl[app.have_item_list[app.itemIdx] - KEY_DIR_ANA_ALL3], 1, (game_disp_width-640)/2+620, 457);
								draw_ptn(app, 160, (game_disp_width-640)/2+544, 433);
								draw_kazu(app, wep_str_tbl[app.have_item_list[app.itemIdx] - KEY_DIR_ANA_ALL3], 1, (game_disp_width-640)/2+620, 433);
								draw_ptn_size(app, 10, (game_disp_width-640)/2+620-KEY_DIR_17+2, 433, 92);
							}
							else if ((item_dat_tbl[app.have_item_list[app.itemIdx]][0] & 4) != 0)
							{
								draw_ptn(app, 272, (game_disp_width-640)/2+544, 457);
								draw_kazu(app, amr_def_chg_chk(app, i_z, app.have_item_list[app.itemIdx]) - amr_def_tbl[app.have_item_list[app.itemIdx] - 144], 1, (game_disp_width-640)/2+620, 457);
								draw_ptn(app, 161, (game_disp_width-640)/2+544, 433);
								draw_kazu(app, amr_def_tbl[app.have_item_list[app.itemIdx] - 144], 1, (game_disp_width-640)/2+620, 433);
								draw_ptn_size(app, 10, (game_disp_width-640)/2+620-KEY_DIR_17+2, 433, 92);
							}
						}
						else
						{
							if (japan){
								_drawString("装備を外します", (game_disp_width-640)/2+KEY_DIR_4+75, 412);
							}
							else
							{
								_drawString("Removes equipment.", (game_disp_width-640)/2+KEY_DIR_4+75, 412);
							}
						}
					}
					// The stat block moves with the view. In the chooser it is raised by 243, its
					// columns are 283 apart and its rows KEY_DIR_11 apart; otherwise these are 0,
					// 315 and KEY_DIR_12.
					cw = 0;
					int e = 315;
					int j = KEY_DIR_12;
					if (app.show_equ_sel != 0)
					{
						cw = 243;
						e = 283;
						j = KEY_DIR_11;
					}
					draw_ptn(app, 160, (game_disp_width - 640) / 2 + 113, 325 - cw);
					draw_ptn(app, 161, (game_disp_width - 640) / 2 + 113 + e, 325 - cw);
					draw_ptn(app, 156, (game_disp_width - 640) / 2 + 113,  325+j-cw);
					draw_ptn(app, 157, (game_disp_width - 640) / 2 + 113 + e,  325+j-cw);
					draw_ptn(app, 158, (game_disp_width - 640) / 2 + 113,  325+j*2-cw);
					draw_ptn(app, 159, (game_disp_width - 640) / 2 + 113 + e,  325+j*2-cw);
					int cq, chx, chy, cha, chh, chi;
					// cq and chx are four-entry sums capped at 9999 before the weapon or armor
					// check value is added, so the shown total can pass 9999 by that amount. chy,
					// cha, chh and chi are three-entry sums with no cap. These six are the
					// before-values for the comparison below.
					cq = app.scr_hensu[310 + i_z] + app.scr_hensu[350 + i_z] + app.scr_hensu[448 + i_z] + app.scr_hensu[472 + i_z];
					if (cq > 9999)
					{
						cq = 9999;
					}
					if(app.scr_hensu[330 + i_z]>=KEY_DIR_ANA_ALL3)
					{
						cq+=wep_atk_chg_chk(app, i_z, app.scr_hensu[330 + i_z]);
					}
					draw_kazu(app, cq, 1, (game_disp_width - 640) / 2 + 241 - KEY_DIR_ANA_ALL - 2,  325 - cw);
					chx = app.scr_hensu[318 + i_z] + app.scr_hensu[354 + i_z] + app.scr_hensu[452 + i_z] + app.scr_hensu[476 + i_z];
					if (chx > 9999)
					{
						chx = 9999;
					}
					if(app.scr_hensu[334 + i_z]>=144)
					{
						chx+=amr_def_chg_chk(app, i_z, app.scr_hensu[334 + i_z]);
					}
					draw_kazu(app, chx, 1, (game_disp_width - 640) / 2 + 241 - KEY_DIR_ANA_ALL-2+e,  325 - cw);
					chy = app.scr_hensu[310 + i_z] + app.scr_hensu[350 + i_z] + app.scr_hensu[448 + i_z];
					draw_kazu(app, chy, 1, (game_disp_width - 640) / 2 + 241 - KEY_DIR_ANA_ALL - 2,  325+j-cw);
					cha = app.scr_hensu[318 + i_z] + app.scr_hensu[354 + i_z] + app.scr_hensu[452 + i_z];
					draw_kazu(app, cha, 1, (game_disp_width - 640) / 2 + 241 - KEY_DIR_ANA_ALL-2+e,  325+j-cw);
					chh = app.scr_hensu[322 + i_z] + app.scr_hensu[362 + i_z] + app.scr_hensu[460 + i_z];
					draw_kazu(app, chh, 1, (game_disp_width - 640) / 2 + 241 - KEY_DIR_ANA_ALL - 2,  325+j*2-cw);
					chi = app.scr_hensu[326 + i_z] + app.scr_hensu[358 + i_z] + app.scr_hensu[456 + i_z];
					draw_kazu(app, chi, 1, (game_disp_width - 640) / 2 + 241 - KEY_DIR_ANA_ALL-2+e,  325+j*2-cw);
					// Chooser view. Two divider lines frame the comparison rows, and the current
					// item of the selected slot is shown with its extra. Ids below 144 count as
					// weapons and 144 to 195 as armor.
					if (app.show_equ_sel != 0)
					{
						window_line_draw(app, 0, 75, game_disp_width);
						window_line_draw(app, 0, 154, game_disp_width);
						w = get_ptn_width(app, 276);
						draw_ptn(app, 276, (game_disp_width - w) / 2, 75);
						draw_ptn(app, 276, (game_disp_width - w) / 2, 154);
						__setColor(app,16777215);
						if (app.scr_hensu[soubi_idx_tbl[app.selEqu] + i_z] >= KEY_DIR_ANA_ALL3)
						{
							if (japan){
								ws = string.Format("現在装備:{0}",item_nam_tbl[app.scr_hensu[soubi_idx_tbl[app.selEqu] + i_z]]);
							}
							else
							{
								ws = string.Format("Current equipment: {0}",e_item_nam_tbl[app.scr_hensu[soubi_idx_tbl[app.selEqu] + i_z]]);
							}
						}
						else
						{
							if (japan){
								ws = string.Format("現在装備:なし");
							}
							else
							{
								ws = string.Format("Current equipment: None");
							}
						}
						// ws is drawn at y KEY_DIR_SHARP, the same spot the 32768 block uses for
						// its item line.
						_drawString(ws, (game_disp_width-640)/2+66, KEY_DIR_SHARP);
						i_l = 0;
						if (app.scr_hensu[soubi_idx_tbl[app.selEqu] + i_z] >= KEY_DIR_ANA_ALL3)
						{
							if (app.scr_hensu[soubi_idx_tbl[app.selEqu] + i_z] < 144)
							{
								draw_ptn(app, 160, (game_disp_width - 640) / 2 + 452, KEY_DIR_ANA_ALL4);
								i_k = i_l + wep_atk_chg_chk(app, i_z, app.scr_hensu[soubi_idx_tbl[app.selEqu] + i_z]);
								i_l += wep_str_tbl[app.scr_hensu[soubi_idx_tbl[app.selEqu] + i_z] - KEY_DIR_ANA_ALL3];
								if ((i_k - i_l) != 0)
								{
									draw_kazu(app, i_k - i_l, 1, (game_disp_width - 640) / 2 + 570 - 10 * (4 - kazu_keta_get(app, i_k - i_l)), KEY_DIR_ANA_ALL4);
									draw_ptn_size(app, 10, (game_disp_width - 640) / 2 + 570 - KEY_DIR_27 + 2, KEY_DIR_ANA_ALL4, 92);
								}
								draw_kazu(app, i_l, 1, (game_disp_width - 640) / 2 + 570 - KEY_DIR_ANA_ALL + 2, KEY_DIR_ANA_ALL4);
							}
							else if (app.scr_hensu[soubi_idx_tbl[app.selEqu] + i_z] < 196)
							{
								draw_ptn(app, 161, (game_disp_width - 640) / 2 + 452, KEY_DIR_ANA_ALL4);
								i_k = i_l + amr_def_chg_chk(app, i_z, app.scr_hensu[soubi_idx_tbl[app.selEqu] + i_z]);
								i_l += amr_def_tbl[app.scr_hensu[soubi_idx_tbl[app.selEqu] + i_z] - 144];
								if ((i_k - i_l) != 0)
								{
									draw_kazu(app,i_k - i_l, 1, (game_disp_width - 640) / 2 + 570 - 10 * (4 - kazu_keta_get(app, i_k - i_l)), KEY_DIR_ANA_ALL4);
									draw_ptn_size(app,10, (game_disp_width - 640) / 2 + 570 - KEY_DIR_27 + 2, KEY_DIR_ANA_ALL4, 92);
								}
								draw_kazu(app,i_l, 1, (game_disp_width - 640) / 2 + 570 - KEY_DIR_ANA_ALL + 2, KEY_DIR_ANA_ALL4);
							}
						}
						// Before the preview, the slot's item, the chr_hp_get(..., 1) value and
						// scr_hensu[286 + id] are saved. item_soubi with -2 then equips the
						// highlighted list entry, and the stats are recomputed from scr_hensu, so
						// they reflect that entry.
						i_z2 = app.scr_hensu[soubi_idx_tbl[app.selEqu] + i_z];
						int i_k2 = chr_hp_get(app, i_z, 1);
						short i_i2 = app.scr_hensu[286 + i_z];
						// The character argument is scr_hensu[269 + show_chr], the same id held in
						// i_z.
						item_soubi(app, app.selEqu, app.have_item_list[app.itemIdx], app.scr_hensu[269 + app.show_chr], - (2));
						i_l = app.scr_hensu[310 + i_z] + app.scr_hensu[350 + i_z] + app.scr_hensu[448 + i_z] + app.scr_hensu[472 + i_z];
						if (i_l > 9999)
						{
							i_l = 9999;
						}
						if(app.scr_hensu[330 + i_z]>=KEY_DIR_ANA_ALL3)
						{
							i_l+=wep_atk_chg_chk(app, i_z, app.scr_hensu[330 + i_z]);
						}
						// i_k is the sign style for kigou_num_draw: 1 when the previewed value is
						// lower, 2 when it is higher, 0 when equal. For example, cq 120 and a
						// previewed 130 draw a difference of 10 with style 2.
						i_k = 0;
						if (i_l < cq)
						{
							i_k = 1;
						}
						else if (i_l > cq)
						{
							i_k = 2;
						}
						kigou_num_draw(app, i_l - cq, (game_disp_width-640)/2+236 + 4, 83, 4, i_k);
						i_l = app.scr_hensu[318 + i_z] + app.scr_hensu[354 + i_z] + app.scr_hensu[452 + i_z] + app.scr_hensu[476 + i_z];
						if (i_l > 9999)
						{
							i_l = 9999;
						}
						if(app.scr_hensu[334 + i_z]>=144)
						{
							i_l+=amr_def_chg_chk(app, i_z, app.scr_hensu[334 + i_z]);
						}
						i_k = 0;
						if (i_l < chx)
						{
							i_k = 1;
						}
						else if (i_l > chx)
						{
							i_k = 2;
						}
						kigou_num_draw(app, i_l - chx, (game_disp_width-640)/2+236 + 4+e, 83, 4, i_k);
						i_l = app.scr_hensu[310 + i_z] + app.scr_hensu[350 + i_z] + app.scr_hensu[448 + i_z];
						i_k = 0;
						if (i_l < chy)
						{
							i_k = 1;
						}
						else if (i_l > chy)
						{
							i_k = 2;
						}
						kigou_num_draw(app, i_l - chy, (game_disp_width-640)/2+236 + 4, 107, 4, i_k);
						i_l = app.scr_hensu[318 + i_z] + app.scr_hensu[354 + i_z] + app.scr_hensu[452 + i_z];
						i_k = 0;
						if (i_l < cha)
						{
							i_k = 1;
						}
						else if (i_l > cha)
						{
							i_k = 2;
						}
						kigou_num_draw(app, i_l - cha, (game_disp_width-640)/2+236 + 4+e, 107, 4, i_k);
						i_l = app.scr_hensu[322 + i_z] + app.scr_hensu[362 + i_z] + app.scr_hensu[460 + i_z];
						i_k = 0;
						if (i_l < chh)
						{
							i_k = 1;
						}
						else if (i_l > chh)
						{
							i_k = 2;
						}
						kigou_num_draw(app, i_l - chh, (game_disp_width-640)/2+236 + 4, 131, 4, i_k);
						i_l = app.scr_hensu[326 + i_z] + app.scr_hensu[358 + i_z] + app.scr_hensu[456 + i_z];
						i_k = 0;
						if (i_l < chi)
						{
							i_k = 1;
						}
						else if (i_l > chi)
						{
							i_k = 2;
						}
						kigou_num_draw(app, i_l - chi, (game_disp_width-640)/2+236 + 4+e, 131, 4, i_k);
						// The saved item is equipped again, or 9999 when the slot was empty
						// (negative), and soubi_list_set rebuilds the list for that slot. This
						// must come after all six comparisons, otherwise they would read the
						// restored data.
						if (i_z2 >= 0)
						{
							item_soubi(app, app.selEqu, i_z2, app.scr_hensu[269 + app.show_chr], - (2));
						}
						else
						{
							item_soubi(app, app.selEqu, 9999, app.scr_hensu[269 + app.show_chr], - (2));
						}
						soubi_list_set(app, app.scr_hensu[269 + app.show_chr], app.selEqu);
						// The saved values are written back through sint_set and direct
						// assignment, then each is clamped to its current maximum; a current value
						// of 150 with a maximum of 140 becomes 140. Without this step the values
						// changed by the preview would remain.
						sint_set(app, app.scr_hensu, 278 + (i_z << 1), i_k2);
						app.scr_hensu[286 + i_z] = i_i2;
						if (chr_hp_get(app, i_z, 1) > chr_hp_get(app, i_z, 0))
						{
							sint_set(app, app.scr_hensu, 278 + (i_z << 1), chr_hp_get(app, i_z, 0));
						}
						if (app.scr_hensu[286 + i_z] > app.scr_hensu[290 + i_z] + app.scr_hensu[306 + i_z] + app.scr_hensu[294 + i_z])
						{
							app.scr_hensu[286 + i_z] = (short)(app.scr_hensu[290 + i_z] + app.scr_hensu[306 + i_z] + app.scr_hensu[294 + i_z]);
						}
						// drag_area_set fixes the list's drag region before item_list_draw.
						// item_list_draw receives app.itemIdxSta by ref, so it may move the scroll
						// start, and draw_item_bar_sub then reads the updated value.
						drag_area_set(0, (game_disp_width - 640) / 2 + KEY_DIR_ANA_ALL2, 113, 544, 337, key_area_tbl, 0, KEY_DIR_ANA_ALL);
						if (japan)
						{
							item_list_draw(app, (game_disp_width - 640) / 2 + KEY_DIR_ANA_ALL2, 163, 266, 74, 272, 79, app.have_item_list, item_nam_tbl, ref app.itemIdxSta, 6, app.have_item_list_max, 2, app.itemIdx, -1, 3, -1);
						}
						else
						{
							item_list_draw(app, (game_disp_width - 640) / 2 + KEY_DIR_ANA_ALL2, 163, 266, 74, 272, 79, app.have_item_list, e_item_nam_tbl, ref app.itemIdxSta, 6, app.have_item_list_max, 2, app.itemIdx, -1, 3, -1);
						}
						draw_item_bar_sub(app, (game_disp_width - 640) / 2 + 2 + 612, 190, app.itemIdxSta, 3, app.have_item_list_max, 2, 178);
					}
				}
			}
			else if (app.selMnu == 4)
			{
				// Formation menu (4). Two fixed columns, each with a heading and two rate labels;
				// the second column sits 449 pixels to the right.
				gradation(app, (game_disp_width - 640) / 2 + KEY_DIR_18 + 4, 183, 119, KEY_DIR_24, 4950347, 1915420);
				window_draw(app, (game_disp_width - 640) / 2 + KEY_DIR_18, 179, 127, KEY_DIR_SC_UP, 8);
				gradation(app, (game_disp_width - 640) / 2 + KEY_DIR_18 + 449 + 4, 183, 119, KEY_DIR_24, 4950347, 1915420);
				window_draw(app, (game_disp_width - 640) / 2 + KEY_DIR_18 + 449, 179, 127, KEY_DIR_SC_UP, 8);
				__setColor(app,16777215);
				if (japan){
					drawStringCenter("ＦＲＯＮＴ", (game_disp_width-640)/2+95, 189);
					drawStringCenter("ＢＡＣＫ", (game_disp_width-640)/2+95+449, 189);
					drawStringCenter("与ダメージ", (game_disp_width-640)/2+95, 228);
					drawStringCenter("被ダメージ", (game_disp_width-640)/2+95, 292);
					drawStringCenter("与ダメージ", (game_disp_width-640)/2+95+449, 228);
					drawStringCenter("被ダメージ", (game_disp_width-640)/2+95+449, 292);
					drawStringCenter("１００％", (game_disp_width-640)/2+95, 260);
					drawStringCenter("１００％", (game_disp_width-640)/2+95, 324);
					drawStringCenter("７５％", (game_disp_width-640)/2+95+449, 260);
					drawStringCenter("７５％", (game_disp_width-640)/2+95+449, 324);
				}
				else
				{
					drawStringCenter("Vanguard", (game_disp_width - 640) / 2 + 95, 189);
					drawStringCenter("Rearguard", (game_disp_width - 640) / 2 + 95 + 449, 189);
					drawStringCenter("Attack", (game_disp_width - 640) / 2 + 95, 228);
					drawStringCenter("Damage", (game_disp_width - 640) / 2 + 95, 292);
					drawStringCenter("Attack", (game_disp_width - 640) / 2 + 95 + 449, 228);
					drawStringCenter("Damage", (game_disp_width - 640) / 2 + 95 + 449, 292);
					drawStringCenter("100%", (game_disp_width - 640) / 2 + 95, 260);
					drawStringCenter("100%", (game_disp_width - 640) / 2 + 95, 324);
					drawStringCenter("75%", (game_disp_width - 640) / 2 + 95 + 449, 260);
					drawStringCenter("75%", (game_disp_width - 640) / 2 + 95 + 449, 324);
				}
				// A selCurPos below 0 means no character has been picked yet, which also changes
				// the touch areas below.
				if (app.selCurPos < 0)
				{
					if (japan){
						_drawString("移動させるキャラを選んで下さい｡", (game_disp_width-640)/2+320, 11);
					}
					else
					{
						_drawString("Select a character.", (game_disp_width - 640) / 2 + 320, 11);
					}
				}
				else
				{
					if (japan){
						_drawString("移動先のエリアを選んで下さい｡", (game_disp_width-640)/2+320, 11);
					}
					else
					{
						_drawString("Select an area to move to.", (game_disp_width - 640) / 2 + 320, 11);
					}
				}
				__setColor(app,16776960);
				// With a character picked, both the front and back cell of each row get touch
				// areas (KEY_DIR_10 + row and KEY_DIR_14 + row). Before that, only the cell in the
				// row's current column is touchable; the column comes from scr_hensu[514 + id], at
				// 148 pixels per column.
				for (i_l = 0; i_l < app.player_max; i_l++)
				{
					draw_ptn(app, 263, (game_disp_width-640)/2+206 + i_l * 4, 95 + i_l * 96);
					draw_ptn(app, 263, (game_disp_width-640)/2+206 + 148 + i_l * 4, 95 + i_l * 96);
					if (app.selCurPos >= 0)
					{
						sys_key_req(KEY_DIR_10+i_l, (game_disp_width-640)/2+206 + i_l * 4 - KEY_DIR_17, 95 + i_l * 96 - KEY_DIR_SC_UP, 128, 90, 1, 2);
						sys_key_req(KEY_DIR_14+i_l, (game_disp_width-640)/2+206 + 148 + i_l * 4 - KEY_DIR_17, 95 + i_l * 96 - KEY_DIR_SC_UP, 128, 90, 1, 2);
					}
					else
					{
						i_k = app.scr_hensu[514 + app.scr_hensu[269 + i_l]];
						sys_key_req(KEY_DIR_10+i_l, (game_disp_width - 640) / 2 + 206 + i_l * 4 + i_k * 148 - 30, 95 + i_l * 96 - KEY_DIR_SC_UP, 128, 90, 1, 2);
					}
				}
				// The panels are flushed first, so the cursors and characters are drawn after
				// them.
				i3d_flush(app);
				// The picked position gets cursor style 1 and selPos gets style 0. Cells are 148
				// pixels apart by column and 96 by row, with a 4-pixel slant per row.
				if (app.selCurPos >= 0)
				{
					sl = app.selCurSubPos;
					w = app.selCurPos;
					cur_disp(app, (game_disp_width-640)/2+206+w*4+sl*148, 95+w*96, 68, KEY_DIR_26, 1);
				}
				sl = app.selSubPos;
				w = app.selPos;
				cur_disp(app, (game_disp_width-640)/2+206+w*4+sl*148, 95+w*96, 68, KEY_DIR_26, 0);
				for (i_l = 0; i_l < app.player_max; i_l++)
				{
					i_z = (int)(app.scr_hensu[269 + i_l]);
					sl = app.scr_hensu[514 + i_z];
					w = i_l;
					i_k = btl_ptn_start[i_z];
					if (i_l == app.selPos)
					{
						// Only the selected row is animated. idling_ptn_tbl[id][0] is the cycle
						// length and each frame lasts two ticks: a length of 8 with sysTim 13
						// gives 13 % 8 = 5, then 5 >> 1 = 2, so entry 3 is used.
						i_k = btl_ptn_start[i_z] + idling_ptn_tbl[i_z][((app.sysTim % idling_ptn_tbl[i_z][0]) >> 1) + 1];
						nor_3d_init(app, 1);
						act_cha_light(app);
					}
					// ptn_senter_point holds an x,y pair per pattern, counted from pattern 452.
					// The pair is subtracted so the pattern's anchor lands on the cell point.
					draw_ptn(app, i_k, (game_disp_width - 640) / 2 + 238 + sl * 148 + w * 4 - ptn_senter_point[(i_k - 452) << 1], 125 + (w * 96) - ptn_senter_point[((i_k - 452) << 1) + 1]);
					// After each character the queue is flushed and the 3D modes are reset, so the
					// light set for the selected row does not reach the next one.
					i3d_flush(app);
					gb_3d_init(app, 1);
					nor_3d_init(app, 0);
				}
			}
			else if (app.selMnu == 6)
			{
				// Quest menu (6). Two tabs, with titles from mh or mw by tab index.
				string[] mh = new string[] { "メインクエスト", "サブクエスト" };
				string[] mw = new string[] { "Main Quest", "Subquest" };
				window_line_draw(app, 0, 109, game_disp_width);
				w = get_ptn_width(app, 276);
				draw_ptn(app, 276, (game_disp_width - w) / 2, 109);
				gradation(app, (game_disp_width-640)/2+92+4, 57, 196, KEY_DIR_29, 4950347, 1915420);
				window_draw(app, (game_disp_width - 640) / 2 + 92, KEY_DIR_ANA_ALL4, 204, KEY_DIR_ANA_ALL3, 4194304);
				gradation(app, (game_disp_width-640)/2+92+254+4, 57, 196, KEY_DIR_29, 4950347, 1915420);
				window_draw(app, (game_disp_width - 640) / 2 + 92 + 254, KEY_DIR_ANA_ALL4, 204, KEY_DIR_ANA_ALL3, 4194304);
				for (i_l = 0; i_l < 2; i_l++)
				{
					__setColor(app,16777215);
					setHutiColor(app, 0);
					// i_z here is a text style for drawString_sub: 1, with bit 4 added for the
					// active tab.
					i_z = 1;
					if (i_l == app.show_quest)
					{
						if (app.selTyp == 0)
						{
							cur_disp(app, (game_disp_width - 640) / 2 + 92 + 4 + i_l * 254, 57, 196, KEY_DIR_29, 0);
						}
						else
						{
							cur_disp(app, (game_disp_width - 640) / 2 + 92 + 4 + i_l * 254, 57, 196, KEY_DIR_29, 1);
						}
						__setColor(app,16776960);
						setHutiColor(app,0);
						i_z |= 4;
					}
					if (japan){
						drawString_sub(app, mh[i_l], (game_disp_width - 640) / 2 + 92 + 102 + i_l * 254, 62, 5);
					}
					else
					{
						drawString_sub(app, mw[i_l], (game_disp_width - 640) / 2 + 92 + 102 + i_l * 254, 62, 5);
					}
					sys_key_req(KEY_DIR_10+i_l, (game_disp_width - 640) / 2 + 92 + i_l * 254, KEY_DIR_ANA_ALL4, 204, KEY_DIR_ANA_ALL3, 1, 2);
				}
				// While a tab is being chosen, the drag area is zeroed and the list is drawn with
				// -1 as its cursor.
				if (app.selTyp == 0)
				{
					drag_area_set(0, 0, 0, 0, 0, key_area_tbl, 0, KEY_DIR_ANA_ALL);
					if (japan)
					{
						item_list_draw(app, (game_disp_width - 640) / 2 + KEY_DIR_ASTER, 117, 269, 74, 275, 78, app.have_item_list, quest_name_tbl, ref app.itemIdxSta, 6, app.have_item_list_max, 2, -1, -1, 4, KEY_DIR_12);
					}
					else
					{
						item_list_draw(app, (game_disp_width - 640) / 2 + KEY_DIR_ASTER, 117, 269, 74, 275, 78, app.have_item_list, e_quest_name_tbl, ref app.itemIdxSta, 6, app.have_item_list_max, 2, -1, -1, 4, KEY_DIR_12);
					}
				}
				else
				{
					drag_area_set(0, (game_disp_width - 640) / 2 + KEY_DIR_ASTER, 67, 550, 334, key_area_tbl, 0, KEY_DIR_ANA_ALL);
					if (japan)
					{
						item_list_draw(app, (game_disp_width - 640) / 2 + KEY_DIR_ASTER, 117, 269, 74, 275, 78, app.have_item_list, quest_name_tbl, ref app.itemIdxSta, 6, app.have_item_list_max, 2, app.itemIdx, -1, 4, -1);
					}
					else
					{
						item_list_draw(app, (game_disp_width - 640) / 2 + KEY_DIR_ASTER, 117, 269, 74, 275, 78, app.have_item_list, e_quest_name_tbl, ref app.itemIdxSta, 6, app.have_item_list_max, 2, app.itemIdx, -1, 4, -1);
					}
					if (app.have_item_list_max > 0)
					{
						// quest_narabi_tbl maps a list position to a quest number, with 75 entries
						// per tab. When scr_flg[400 + quest] is non-zero, five description lines
						// are shown; when it is zero, a notice replaces them.
						i_l = quest_narabi_tbl[app.itemIdx + (app.show_quest * 75)];
						if (app.scr_flg[400 + i_l] != 0)
						{
							if (app.selTyp != 0)
							{
								for (i_k = 0; i_k < 5; i_k++)
								{
									__setColor(app,16777215);
									// On the second tab the first description line uses colour
									// 65535.
									if (app.show_quest == 1)
									{
										if (i_k == 0)
										{
											__setColor(app,65535);
										}
									}
									if (japan)
									{
										drawStringCenter(get_pname_chg(app, quest_setumei_tbl[i_l][i_k]),game_disp_width / 2,352 + i_k * KEY_DIR_19);
									}
									else
									{
										drawStringCenter(get_pname_chg(app, e_quest_setumei_tbl[i_l][i_k]),game_disp_width / 2,352 + i_k * KEY_DIR_19);
									}
								}
								// Quests 74, 77 and 80 add a remaining count: a target minus a
								// counter in scr_flg. For example, 8 - scr_flg[205] with 3 counted
								// shows 5.
								if (i_l == 74)
								{
									if (japan){
										buf = string.Format("残り討伐数：{0}",(8 - app.scr_flg[205]));
									}
									else
									{
										buf = string.Format("Left to kill: {0}",(8 - app.scr_flg[205]));
									}
									drawStringCenter(buf,game_disp_width / 2, 448);
								}
								else if (i_l == 77)
								{
									if (japan){
										buf = string.Format("残り討伐数：{0}",(KEY_DIR_0 - app.scr_flg[207]));
									}
									else
									{
										buf = string.Format("Left to kill: {0}",(KEY_DIR_0 - app.scr_flg[207]));
									}
									drawStringCenter(buf,game_disp_width / 2, 448);
								}
								else if (i_l == 80)
								{
									if (japan){
										buf = string.Format("残り討伐数：{0}",(KEY_DIR_7 - app.scr_flg[227]));
									}
									else
									{
										buf = string.Format("Left to kill: {0}",(KEY_DIR_7 - app.scr_flg[227]));
									}
									drawStringCenter(buf,game_disp_width / 2, 448);
								}
							}
						}
						else
						{
							__setColor(app,16777215);
							if (japan){
								drawStringCenter("まだ受注していないクエストです｡", game_disp_width/ 2,352);
							}
							else
							{
								drawStringCenter("Quest not yet accepted.", game_disp_width / 2, 352);
							}
						}
					}
				}
				// With an empty list, the no-quest text is drawn; otherwise, when selTyp is 0, the
				// tab prompt is drawn.
				if (app.have_item_list_max == 0)
				{
					__setColor(app,16777215);
					if (japan)
					{
						drawStringCenter("受注しているクエストがありません", game_disp_width / 2, 241);
					}
					else
					{
						drawStringCenter("There are currently no quests.", game_disp_width / 2, 241);
					}
				}
				else if (app.selTyp == 0)
				{
					__setColor(app,16777215);
					if (japan)
					{
						drawStringCenter("どちらのクエストリストを閲覧しますか？", game_disp_width / 2, 352);
					}
					else
					{
						drawStringCenter("Select a quest type to view.", game_disp_width / 2, 352);
					}
				}
				draw_item_bar_sub(app, (game_disp_width - 640) / 2 + 2 + 612, 146, app.itemIdxSta, 3, app.have_item_list_max, 2, 172);
			}
			else if (app.selMnu == 5)
			{
				window_line_draw(app, 10, 318, game_disp_width - KEY_DIR_7);
				w = get_ptn_width(app, 276);
				draw_ptn(app, 276, 10+((game_disp_width-KEY_DIR_7-w)/2), 318);
				// System menu (5). Six icons from patterns 291 to 296 in a 3 by 2 grid. mx is a
				// quarter of the extra width and widens the gaps: 852 gives 53, so the columns are
				// 270 apart.
				int mx = (game_disp_width - 640) / 2 / 2;
				for (i_l = 0; i_l < 6; i_l++)
				{
					i_z = 291 + i_l;
					// Icon 0 gets KEY_DIR_ANA_ALL as the last SprReqSub argument instead of 100
					// when btl_jump, scr_flg[KEY_DIR_2] or scr_hensu[230] is set, and icon 5 gets
					// it when btl_jump is set. This test comes first, so such an icon never takes
					// the 110 percent selected look, which is shifted 10 left and 4 up.
					if (((i_l == 0) && ((app.btl_jump != 0) || (app.scr_flg[KEY_DIR_2] != 0) || (app.scr_hensu[230] != 0))) || ((i_l == 5) && (app.btl_jump != 0)))
					{
						SprReqSub(all_img[app.all_idx[i_z]], (game_disp_width - 640) / 2 + 2 + i_l % 3 * (217 + mx) - mx, 81 + i_l / 3 * 102, app.all_ptn[i_z * 4], app.all_ptn[i_z * 4 + 1], app.all_ptn[i_z * 4 + 2], app.all_ptn[i_z * 4 + 3], 0, 0, 100, 100, 0, -1, 0, 100, KEY_DIR_ANA_ALL);
					}
					else if (i_l == app.selSys)
					{
						SprReqSub(all_img[app.all_idx[i_z]], (game_disp_width - 640) / 2 + 2 + i_l % 3 * (217 + mx) - 10 - mx, 81 + i_l / 3 * 102 - 4, app.all_ptn[i_z * 4], app.all_ptn[i_z * 4 + 1], app.all_ptn[i_z * 4 + 2], app.all_ptn[i_z * 4 + 3], 0, 0, 110, 110, 0, -1, 0, 100, icade_col_par_get());
					}
					else
					{
						SprReqSub(all_img[app.all_idx[i_z]], (game_disp_width - 640) / 2 + 2 + i_l % 3 * (217 + mx) - mx, 81 + i_l / 3 * 102, app.all_ptn[i_z * 4], app.all_ptn[i_z * 4 + 1], app.all_ptn[i_z * 4 + 2], app.all_ptn[i_z * 4 + 3], 0, 0, 100, 100, 0, -1, 0, 100, 100);
					}
					// Touch areas are skipped while mnuFlg has USER_KEY_BUTTON_MAX.
					if ((app.mnuFlg & USER_KEY_BUTTON_MAX) == 0)
					{
						sys_key_req(KEY_DIR_10+i_l, (game_disp_width - 640) / 2 + 2 + i_l % 3 * (217 + mx) - mx, 81 + i_l / 3 * 102, 203, 81, 1, 2);
					}
					// Pattern 319 is overlaid on icon 5 while scr_hensu[918] is non-zero.
					if (i_l==5&& app.scr_hensu[918]!=0)
					{
						draw_ptn(app, 319, (game_disp_width - 640) / 2 + 2 + i_l % 3 * (217 + mx) - mx+126, 81 + i_l / 3 * 102+7);
					}
				}
				party_stat_draw(app, -1, -1, 0, app.selMnu, 0);
				// i_l is an x shift. It is 60 when only one figure shows; when
				// scr_hensu[KEY_DIR_7] is 160 or more, or scr_hensu[667] is set, the second figure
				// appears and the first moves back by 60.
				i_l = 60;
				if (app.scr_hensu[KEY_DIR_7] >= 160 || app.scr_hensu[667] != 0)
				{
					draw_ptn(app, 151, (game_disp_width-640)/2+364, KEY_DIR_ANA_ALL4);
					draw_kazu(app, app.scr_hensu[224], 1, (game_disp_width-640)/2+456, KEY_DIR_ANA_ALL4);
					i_l = 0;
				}
				draw_ptn(app, 150, (game_disp_width-640)/2+177+i_l, KEY_DIR_ANA_ALL4);
				draw_kazu(app, sint_get(app, app.scr_hensu, 242), 1, (game_disp_width-640)/2+315+i_l, KEY_DIR_ANA_ALL4);
				// selSys 7 has no description line; the same value opens the return dialog below.
				if (app.selSys != 7)
				{
					__setColor(app,16777215);
					if (japan){
						drawStringCenter(sys_menu_setume[app.selSys], game_disp_width / 2, 292);
					}
					else
					{
						drawStringCenter(e_sys_menu_setume[app.selSys], game_disp_width / 2, 292);
					}
				}
			}
			// The frame is drawn for every menu except 4 unless show_skill_flg is set or mnuFlg
			// has any of 524288, 32768, 8192 or 128 (565376 is their sum). Menu 4 only checks
			// USER_KEY_BUTTON_MAX.
			if (app.selMnu != 4)
			{
				if ((app.show_skill_flg == 0) && ((app.mnuFlg & 565376) == 0))
				{
					cock_waku_draw(app, 0);
				}
			}
			else if ((app.mnuFlg & USER_KEY_BUTTON_MAX) == 0)
			{
				cock_waku_draw(app, 0);
			}
			ret |= KEY_DIR_3;
			// Bit 32 is cleared in the local flg, so any later test of that bit in this call reads
			// it as off.
			flg &= ~32;
		}
		if ((flg & USER_KEY_BUTTON_MAX) != 0)
		{
			__setColor(app,16777215);
			// The return dialog opens on joyTrg bit 512 or selSys 7, with selAsk as the yes/no
			// cursor. The frame is drawn whether or not the dialog opens.
			if (((app.joyTrg & 512) != 0) || (app.selSys == 7))
			{
				fillRectPoly(0, 0, 0, game_disp_width, game_disp_height, 0, 1);
				window_draw(app, 0, 189, game_disp_width, 103, 128);
				__setColor(app,16777215);
				if (japan)
				{
					drawStringCenter("タイトルに戻りますか?", game_disp_width / 2, 201);
				}
				else
				{
					drawStringCenter("Return to title?", game_disp_width / 2, 201);
				}
				yes_no_window(app, (game_disp_width - 640) / 2 + 91, 232, app.selAsk, 0);
			}
			cock_waku_draw(app, 0);
			ret |= USER_KEY_BUTTON_MAX;
		}
		if ((flg & 32768) != 0)
		{
			int i_w = 0, i_n = 0, i_o = 0, i_r = 0;
			if (app.shop_jump_flg == 1)
			{
				// shop_jump_flg 1 draws the backdrop and title window that the KEY_DIR_3 block
				// would otherwise provide.
				_drawImageNum(app, KEY_DIR_23, -((852 - game_disp_width) / 2), 0);
				window_draw(app, (game_disp_width - 640) / 2 + 159, 0, 322, KEY_DIR_SC_UP, 128);
			}
			// The character is the shown party member, except on the item menu, where it comes
			// from item_dat_tbl[selGrp][1].
			i_z = (int)(app.scr_hensu[269 + app.show_chr]);
			if (app.selMnu == 0)
			{
				i_z = item_dat_tbl[app.selGrp][1];
			}
			// i_r counts the character's KEY_DIR_10 skill slots whose bit is set in the field read
			// by sint_bit_get at 368 + 8*id, and that are either clear in the field at 400 or at
			// or beyond scr_hensu[689 + weapon - KEY_DIR_ANA_ALL3] / KEY_DIR_ANA_ALL. Bits are
			// passed as i_l + 1.
			for (i_l = i_z * KEY_DIR_10; i_l < i_z * KEY_DIR_10 + KEY_DIR_10; i_l++)
			{
				if (sint_bit_get(app, app.scr_hensu, 368 + i_z * 8, 8, i_l + 1) != 0)
				{
					if ((sint_bit_get(app, app.scr_hensu, 400, 8, i_l + 1) == 0) || (app.scr_hensu[689 + (app.scr_hensu[330 + i_z] - KEY_DIR_ANA_ALL3)] / KEY_DIR_ANA_ALL <= (i_l - i_z * KEY_DIR_10)))
					{
						i_r++;
					}
				}
			}
			gradation(app, 4, 404, game_disp_width - 8, 72, 4950347, 1915420);
			window_draw(app, 0, 400, game_disp_width, 80, 8);
			window_line_draw(app, 0, 75, game_disp_width);
			w = get_ptn_width(app, 276);
			draw_ptn(app, 276, (game_disp_width - w) / 2, 75);
			__setColor(app,16777215);
			// The normal heading shows unless selJyu is 1 and either scr_hensu[KEY_DIR_7] is 140
			// or more or scr_hensu[667] is set. In that case i_r picks the notice, and more than
			// three counted slots give the first text.
			if ((app.selJyu != 1) || ((app.scr_hensu[KEY_DIR_7] < 140) && (app.scr_hensu[667] == 0)))
			{
				if (app.selMnu != 0)
				{
					drawStringCenter(app.ply_name_tbl[i_z], (game_disp_width - 640) / 2 + 171 + 200, 10);
				}
				setHutiColor(app, 0);
				// i_n and i_o set up the obtained check below. Weapons use
				// jyukurendo_hen_tbl[id][2] as the first item id and jyukurendo_hen_tbl[id][0] as
				// the start index; armor uses 144 and 919 + id*KEY_DIR_ANA_ALL3.
				if (app.selSys == 0)
				{
					if (app.selEqu == 0)
					{
						i_n = jyukurendo_hen_tbl[i_z][2];
						i_o = jyukurendo_hen_tbl[i_z][0];
						if (japan){
							drawString_sub(app, "武器愛着度", (game_disp_width - 640) / 2 + 171, 10, 4);
						}
						else
						{
							drawString_sub(app, "Weapon level", (game_disp_width - 640) / 2 + 171, 10, 4);
						}
					}
					else
					{
						i_n = 144;
						i_o = 919 + i_z * KEY_DIR_ANA_ALL3;
						if (japan){
							drawString_sub(app, "防具愛着度", (game_disp_width - 640) / 2 + 171, 10, 4);
						}
						else
						{
							drawString_sub(app, "Armor level", (game_disp_width - 640) / 2 + 171, 10, 4);
						}
					}
				}
				else
				{
					if (japan){
						drawString_sub(app, "技リスト", (game_disp_width - 640) / 2 + 171, 10, 4);
					}
					else
					{
						drawString_sub(app, "Skill List", (game_disp_width - 640) / 2 + 171, 10, 4);
					}
				}
			}
			else if (i_r > 3)
			{
				if (japan){
					drawStringCenter("ＯＦＦ：バーストスキルに含まない", game_disp_width / 2, 10);
				}
				else
				{
					drawStringCenter("Burst Skills cannot be turned off.", game_disp_width / 2, 10);
				}
			}
			else
			{
				if (japan){
					drawStringCenter("ＯＮの技が最低３つ必要です", game_disp_width / 2, 10);
				}
				else
				{
					drawStringCenter("At least 3 skills must be selected.", game_disp_width / 2, 10);
				}
			}
			if (app.selSys == 0)
			{
				if (app.scr_hensu[soubi_idx_tbl[app.selEqu] + i_z] >= 0)
				{
					if (japan){
						ws = string.Format("現在装備:{0}",item_nam_tbl[app.scr_hensu[soubi_idx_tbl[app.selEqu] + i_z]]);
					}
					else
					{
						ws = string.Format("Current equipment: {0}",e_item_nam_tbl[app.scr_hensu[soubi_idx_tbl[app.selEqu] + i_z]]);
					}
					_drawString(ws, (game_disp_width-640)/2+66, KEY_DIR_SHARP);
					// The gauge reads scr_hensu[689 + weapon id - KEY_DIR_ANA_ALL3], and a
					// negative stored value is drawn as 0.
					i_h = app.scr_hensu[soubi_idx_tbl[app.selEqu] + i_z] - KEY_DIR_ANA_ALL3;
					if (app.scr_hensu[689 + i_h] >= 0)
					{
						jyukuren_gauge_draw(app, app.scr_hensu[689 + i_h], (game_disp_width - 640) / 2 + 454 - 2, KEY_DIR_MAX, 70, 0);
					}
					else
					{
						jyukuren_gauge_draw(app, 0, (game_disp_width - 640) / 2 + 454 - 2, KEY_DIR_MAX, 70, 0);
					}
				}
				else
				{
					if (japan){
						_drawString("現在装備:なし", (game_disp_width-640)/2+66, KEY_DIR_SHARP);
					}
					else
					{
						_drawString("Current equipment: None", (game_disp_width-640)/2+66, KEY_DIR_SHARP);
					}
				}
			}
			else
			{
				if (app.selJyu == 1)
				{
					if (japan){
						ws = string.Format("現在装備:{0}",item_nam_tbl[app.selGrp]);
					}
					else
					{
						ws = string.Format("Current equipment: {0}",e_item_nam_tbl[app.selGrp]);
					}
					_drawString(ws, (game_disp_width-640)/2+66, KEY_DIR_SHARP);
				}
				else
				{
					if (japan){
						ws = string.Format("選択武器:{0}",item_nam_tbl[app.selGrp]);
					}
					else
					{
						ws = string.Format("Selected weapon: {0}",e_item_nam_tbl[app.selGrp]);
					}
					_drawString(ws, (game_disp_width-640)/2+66, KEY_DIR_SHARP);
				}
				if (app.scr_hensu[689 + (app.selGrp - KEY_DIR_ANA_ALL3)]>=0)
				{
					jyukuren_gauge_draw(app, app.scr_hensu[689 + (app.selGrp - KEY_DIR_ANA_ALL3)], (game_disp_width - 640) / 2 + 454 - 2, KEY_DIR_MAX, 70, 0);
				}
				else
				{
					jyukuren_gauge_draw(app, 0, (game_disp_width - 640) / 2 + 454 - 2, KEY_DIR_MAX, 70, 0);
				}
			}
			// The drag region is fixed before the list is drawn, as in the equip chooser. This
			// list shows 8 entries per page instead of 6.
			drag_area_set(0, (game_disp_width - 640) / 2 + KEY_DIR_ANA_ALL2, KEY_DIR_22, 544, 416, key_area_tbl2, 0, KEY_DIR_ANA_ALL);
			if (japan)
			{
				item_list_draw(app, (game_disp_width - 640) / 2 + KEY_DIR_ANA_ALL2, 85, 266, 74, 272, 79, app.have_item_list, item_nam_tbl, ref app.itemIdxSta, 8, app.have_item_list_max, 2, app.itemIdx, -1, 2, -1);
			}
			else
			{
				item_list_draw(app, (game_disp_width - 640) / 2 + KEY_DIR_ANA_ALL2, 85, 266, 74, 272, 79, app.have_item_list, e_item_nam_tbl, ref app.itemIdxSta, 8, app.have_item_list_max, 2, app.itemIdx, -1, 2, -1);
			}
			// i_l is the highlighted list entry and decides which description is shown below.
			i_l = app.have_item_list[app.itemIdx];
			i_w = app.itemIdx - app.itemIdxSta;
			int mx = (game_disp_width - 640) / 2 + KEY_DIR_ANA_ALL2 + (i_w % 2) * 272;
			int my = 85 + (i_w / 2) * 79;
			__setColor(app,16777215);
			if (app.selSys == 0)
			{
				// A stored -1 at i_o + (item id - i_n) gets a fixed text for weapons or armor
				// instead of the description. For armor id 150 and character c, that index is 919
				// + c*KEY_DIR_ANA_ALL3 + 6.
				if (app.scr_hensu[i_o + (i_l - i_n)] != -1)
				{
					if (japan){
						_drawString(item_setumei_tbl[i_l << 1],(game_disp_width - 640) / 2 + KEY_DIR_4+75, 412);
						_drawString(get_pname_chg(app, item_setumei_tbl[(i_l << 1) + 1]),(game_disp_width - 640) / 2 + KEY_DIR_4+75, 444);
					}
					else
					{
						_drawString(e_item_setumei_tbl[i_l << 1],(game_disp_width - 640) / 2 + KEY_DIR_4+75, 412);
						_drawString(get_pname_chg(app, e_item_setumei_tbl[(i_l << 1) + 1]),(game_disp_width - 640) / 2 + KEY_DIR_4+75, 444);
					}
				}
				else
				{
					if (app.selEqu == 0)
					{
						if (japan){
							_drawString("まだ手に入れた事がない武器です",(game_disp_width - 640) / 2 + KEY_DIR_4+75, 412);
						}
						else
						{
							_drawString("Unobtained weapon.",(game_disp_width - 640) / 2 + KEY_DIR_4+75, 412);
						}
					}
					else
					{
						if (japan){
							_drawString("まだ手に入れた事がない防具です",(game_disp_width - 640) / 2 + KEY_DIR_4+75, 412);
						}
						else
						{
							_drawString("Unobtained armor.",(game_disp_width - 640) / 2 + KEY_DIR_4+75, 412);
						}
					}
				}
			}
			else
			{
				// On the skill side, a non-negative entry is a skill number with two description
				// lines. A negative entry looks up slot id*KEY_DIR_10 + itemIdx: it is described
				// if its bit in the field at 1127 is set, and otherwise shows itemIdx times
				// KEY_DIR_ANA_ALL as the amount needed.
				if (i_l >= 0)
				{
					if (japan){
						_drawString(skill_setumei_tbl[i_l << 1], (game_disp_width-640)/2+KEY_DIR_4+75, 412);
						_drawString(skill_setumei_tbl[(i_l << 1) + 1], (game_disp_width-640)/2+KEY_DIR_4+75, 444);
					}
					else
					{
						_drawString(e_skill_setumei_tbl[i_l << 1], (game_disp_width-640)/2+KEY_DIR_4+75, 412);
						_drawString(e_skill_setumei_tbl[(i_l << 1) + 1], (game_disp_width-640)/2+KEY_DIR_4+75, 444);
					}
				}
				else
				{
					if (sint_bit_get(app, app.scr_hensu, 1127, 8, i_z * KEY_DIR_10 + app.itemIdx + 1) != 0)
					{
						if (japan){
							_drawString(skill_setumei_tbl[(i_z * KEY_DIR_10 + app.itemIdx) << 1], (game_disp_width-640)/2+KEY_DIR_4+75, 412);
							_drawString(skill_setumei_tbl[((i_z * KEY_DIR_10 + app.itemIdx) << 1) + 1],(game_disp_width - 640) / 2 + KEY_DIR_4+75, 444);
						}
						else
						{
							_drawString(e_skill_setumei_tbl[(i_z * KEY_DIR_10 + app.itemIdx) << 1], (game_disp_width-640)/2+KEY_DIR_4+75, 412);
							_drawString(e_skill_setumei_tbl[((i_z * KEY_DIR_10 + app.itemIdx) << 1) + 1],(game_disp_width - 640) / 2 + KEY_DIR_4+75, 444);
						}
					}
					else
					{
						if (japan){
							_drawString("この武器では未解放の技です",(game_disp_width - 640) / 2 + KEY_DIR_4+75, 412);
							ws = string.Format("愛着度{0}Pで使用可能に",(app.itemIdx * KEY_DIR_ANA_ALL));
						}
						else
						{
							_drawString("No skill has been learned from this weapon.",(game_disp_width - 640) / 2 + KEY_DIR_4+75, 412);
							ws = string.Format("Can use when reach {0}P",(app.itemIdx * KEY_DIR_ANA_ALL));
						}
						_drawString(ws,(game_disp_width - 640) / 2 + KEY_DIR_4+75, 444);
					}
				}
			}
			// The frame comes after the list and bar.
			draw_item_bar_sub(app, (game_disp_width - 640) / 2 + 2 + 612, 101, app.itemIdxSta, 4, app.have_item_list_max, 2, 258);
			cock_waku_draw(app, 0);
			ret |= 32768;
		}
		if ((flg & 8320) != 0)
		{
			// Item modes 6 and 2 pass 99 to party_stat_draw in place of the selected target.
			if ((app.item_use_mode == 6) || (app.item_use_mode == 2))
			{
				i_l = 99;
			}
			else
			{
				i_l = app.selUse;
			}
			party_stat_draw(app, i_l, -1, 2, app.selMnu, 0);
			__setColor(app,16777215);
			if (japan){
				_drawString("誰に使いますか？", (game_disp_width-640)/2+KEY_DIR_4, KEY_DIR_ANA_ALL);
			}
			else
			{
				_drawString("Use on who?", (game_disp_width - 640) / 2 + KEY_DIR_4, KEY_DIR_ANA_ALL);
			}
			// Bit 8192 shows the skill name and the first skill_data_tbl value. Otherwise the item
			// is shown: the list entry, or app.use_item_num when mnuFlg has 128.
			if ((flg & 8192) != 0)
			{
				if (japan){
					drawString_sub(app, skill_name_tbl[app.have_item_list[app.itemIdx]], (game_disp_width - 640) / 2 + 389,KEY_DIR_ANA_ALL, 0);
				}
				else
				{
					drawString_sub(app, e_skill_name_tbl[app.have_item_list[app.itemIdx]], (game_disp_width - 640) / 2 + 389,KEY_DIR_ANA_ALL, 0);
				}
				draw_kazu(app, skill_data_tbl[app.have_item_list[app.itemIdx]][0], 1, (game_disp_width - 640) / 2 + 605, KEY_SENSOR_INIT);
			}
			else
			{
				if (japan){
					drawStringCenter("最大限：使用可能な限度まで使います。", game_disp_width / 2, 444);
				}
				else
				{
					drawStringCenter("Maximum use: Use until full.", game_disp_width / 2, 444);
				}
				if ((app.mnuFlg & 128) == 0)
				{
					i_z = app.have_item_list[app.itemIdx];
				}
				else
				{
					i_z = app.use_item_num;
				}
				if (japan){
					drawString_sub(app, item_nam_tbl[i_z], (game_disp_width - 640) / 2 + 389,KEY_DIR_ANA_ALL, 0);
				}
				else
				{
					drawString_sub(app, e_item_nam_tbl[i_z], (game_disp_width - 640) / 2 + 389,KEY_DIR_ANA_ALL, 0);
				}
				// Item ids below 265 keep their count at scr_flg[560 + id] and higher ones at
				// scr_flg[500 + id - 265]; id 270 reads scr_flg[505].
				if (i_z < 265)
				{
					draw_kazu(app, app.scr_flg[560 + i_z], 1, (game_disp_width - 640) / 2 + 605, KEY_SENSOR_INIT);
				}
				else
				{
					draw_kazu(app, app.scr_flg[500 + i_z - 265], 1, (game_disp_width - 640) / 2 + 605, KEY_SENSOR_INIT);
				}
			}
			window_line_draw(app, 0, 471, game_disp_width);
			w = get_ptn_width(app, 276);
			draw_ptn(app, 276, (game_disp_width - w) / 2, 471);
			cock_waku_draw(app, 0);
			ret |= 8320;
		}
		if ((flg & 1048576) != 0)
		{
			// The world map is skipped while map_effect_mode is 2, but the bit is still reported.
			if (app.map_effect_mode != 2)
			{
				world_map_show(app);
			}
			ret |= 1048576;
		}
		if ((flg & 524288) != 0)
		{
			fillRectPoly(0, 0, 0, game_disp_width, game_disp_height, 0, 1);
			window_draw(app, 0, 189, game_disp_width, 103, 128);
			__setColor(app,16777215);
			// selAsk 1 shows the question with selOdr as the cursor, and 2 shows the result. The
			// result text depends on whether selOdr is 1.
			if (app.selAsk == 1)
			{
				if (japan){
					drawStringCenter("誰の装備を最強にしますか?", game_disp_width / 2, 201);
				}
				else
				{
					drawStringCenter("Equip strongest equipment to who?", game_disp_width / 2, 201);
				}
				yes_no_window(app, (game_disp_width - 640) / 2 + 91, 232, app.selOdr, 1);
			}
			else if (app.selAsk == 2)
			{
				if (app.selOdr == 1)
				{
					if (japan){
						drawStringCenter("全員の装備を最強にしました", game_disp_width / 2, 228);
					}
					else
					{
						drawStringCenter("The party's strongest equipment was equipped!", game_disp_width / 2, 228);
					}
				}
				else
				{
					if (japan){
						drawStringCenter("装備を最強にしました", game_disp_width / 2, 228);
					}
					else
					{
						drawStringCenter("Strongest equipment was equipped!", game_disp_width / 2, 228);
					}
				}
				// The marker's y follows curTim, and a full-screen touch area KEY_DIR_12 waits for
				// input.
				draw_ptn(app, 253, game_disp_width - KEY_DIR_15, 262 + app.curTim);
				sys_key_req(KEY_DIR_12, 0, 0, game_disp_width, game_disp_height, 1, 2);
			}
			cock_waku_draw(app, 0);
			ret |= 524288;
		}
		if ((flg & SYS_KEY_BUTTON_ON) != 0)
		{
			fillRectPoly(0, 0, 0, game_disp_width, game_disp_height, 0, 1);
			window_draw(app, 0, 189, game_disp_width, 103, 128);
			__setColor(app,16777215);
			// selOdr 2 shows the done message with a full-screen area KEY_DIR_10. Any other value
			// shows the question with selOdr as the cursor.
			if (app.selOdr == 2)
			{
				if (japan){
					drawStringCenter("整頓しました", game_disp_width / 2, 228);
				}
				else
				{
					drawStringCenter("Inventory organized!", game_disp_width / 2, 228);
				}
				draw_ptn(app, 253, game_disp_width - KEY_DIR_15, 262 + app.curTim);
				sys_key_req(KEY_DIR_10, 0, 0, game_disp_width, game_disp_height, 1, 2);
			}
			else
			{
				if (japan){
					drawStringCenter("自動で整頓しますか?", game_disp_width / 2, 201);
				}
				else
				{
					drawStringCenter("Auto-organize?", game_disp_width / 2, 201);
				}
				yes_no_window(app, (game_disp_width - 640) / 2 + 91, 232, app.selOdr, 0);
			}
			ret |= SYS_KEY_BUTTON_ON;
		}
		if ((flg & SYS_KEY_BUTTON_MOVE_END) != 0)
		{
			// The name is drawn after every window and menu above.
			scr_name_draw(app);
			ret |= SYS_KEY_BUTTON_MOVE_END;
		}
		if ((flg & 2048) != 0)
		{
			int ly, la, lj;
			// Battle results. A header with the totals, bonuses and the combo figure, then one
			// 104-pixel row per party slot starting at y USER_KEY_BUTTON_MAX.
			_drawImageNum(app, KEY_DIR_23, -((852 - game_disp_width) / 2), 0);
			window_draw(app, (game_disp_width - 640) / 2, 0, 640, USER_KEY_BUTTON_MAX, 128);
			__setColor(app,16777215);
			setHutiColor(app,0);
			if (japan){
				drawString_sub(app, "戦\u3000果", (game_disp_width - 640) / 2+KEY_DIR_12, 9, 4);
			}
			else
			{
				drawString_sub(app, "Results", (game_disp_width - 640) / 2+KEY_DIR_12, 9, 4);
			}
			draw_ptn(app, 169, (game_disp_width - 640) / 2 + 204, KEY_DIR_MOVE);
			draw_kazu(app, app.btl_get_exp, 1, (game_disp_width - 640) / 2 + 306, 11);
			draw_ptn(app, 150, (game_disp_width - 640) / 2 + 336, 11);
			draw_kazu(app, app.btl_get_gold, 1, (game_disp_width - 640) / 2 + 458, 11);
			draw_ptn(app, 218, (game_disp_width - 640) / 2 + KEY_DIR_12, KEY_DIR_23);
			kakko_num_draw(app, app.btl_get_exp_bonus, (game_disp_width - 640) / 2 +316, KEY_DIR_23, 6, 0);
			kakko_num_draw(app, app.btl_get_gold_bonus, (game_disp_width - 640) / 2 +468, KEY_DIR_23, 6, 0);
			draw_ptn(app, 216, (game_disp_width - 640) / 2 + 564, 11);
			draw_ptn(app, 217, (game_disp_width - 640) / 2 + 597, KEY_DIR_23);
			draw_kazu_img(app, app.skl_combo_draw_num_max, 1, (game_disp_width - 640) / 2 + 582, KEY_DIR_23, 0, 1);
			for (i_l = 0; i_l < btl_ply_max; i_l++)
			{
				// Slots whose btl_chr_flg has bit 524288 are skipped, leaving their row blank.
				if ((app.btl_chr_flg[i_l] & 524288) != 0)
				{
					continue;
				}
				ly = (game_disp_width - 640) / 2;
				la = USER_KEY_BUTTON_MAX + (i_l * 104);
				i_z = (int)(app.scr_hensu[269 + i_l]);
				window_draw(app, ly, la, 640, 104, 131);
				__setColor(app,16777215);
				// Rows are indexed by battle slot, while names and stored data use the character
				// id from scr_hensu[269 + slot].
				drawStringCenter(app.ply_name_tbl[i_z],ly + 123, la + 8);
				stat_gage_draw(app, app.btl_chr_hp[i_l], app.btl_chr_hp_max[i_l], 0, ly + 62, la + 57, 142, 8);
				stat_gage_draw(app, app.btl_chr_sp[i_l], app.btl_chr_sp_max[i_l], 1, ly + 62, la + 57 + KEY_DIR_17, 142, 8);
				if (app.scr_hensu[521 + i_z] >= 0)
				{
					bskill_gauge_draw(app, app.scr_hensu[521 + i_z], ly + 436, la + 14, USER_KEY_BUTTON_MAX);
				}
				// The pose is the idle frame. It becomes 9 when the current value is below a fifth
				// of the maximum (maximum 500, current 99) or status bits 1536 are set, and 7 when
				// the value equals the maximum.
				i_h = idling_ptn_tbl[i_z][((app.sysTim % idling_ptn_tbl[i_z][0]) >> 1) + 1];
				if (((app.btl_chr_hp_max[i_l] / 5 > app.btl_chr_hp[i_l]) || ((app.scr_hensu[464 + i_z] & 1536) != 0)))
				{
					i_h = 9;
				}
				else if (app.btl_chr_hp_max[i_l] == app.btl_chr_hp[i_l])
				{
					i_h = 7;
				}
				draw_ptn(app, btl_ptn_start[i_z] + i_h, ly + 560 - ptn_senter_point[(btl_ptn_start[i_z] + i_h - 452) << 1], la + 93 - ptn_senter_point[((btl_ptn_start[i_z] + i_h - 452) << 1) + 1]);
				// Style 3 marks a slot at 0 or below, and that slot's level figures use colour
				// 8421504.
				i_k = 0;
				if (app.btl_chr_hp[i_l] <= 0)
				{
					i_k = 3;
				}
				__setColor(app,16777215);
				if (i_k == 3)
				{
					__setColor(app,8421504);
				}
				draw_ptn(app,155, ly + 268, la + KEY_DIR_MOVE);
				if (app.scr_hensu[273 + i_z] < 99)
				{
					draw_kazu(app, app.scr_hensu[273 + i_z] + 1, 1, ly + 367 - 60, la + KEY_DIR_MOVE);
				}
				else
				{
					draw_kazu(app, 99, 1, ly + 367 - 60, la + KEY_DIR_MOVE);
					kakko_num_draw(app, app.scr_hensu[273 + i_z] - 98, ly + 367 - 10 * (3 - kazu_keta_get(app, app.scr_hensu[273 + i_z] - 98)), la + KEY_DIR_MOVE, kazu_keta_get(app, app.scr_hensu[273 + i_z] - 98), 0);
				}
				draw_ptn(app,172, ly + 268, la + KEY_DIR_26);
				// The gauge uses the level plus pending levels from lvup_cnt[3]. Below 98 it reads
				// ply_next_lv at that index; up to a stored 997 it uses a fixed scale of 1100000;
				// from 998 it draws a full gauge and minus_draw.
				if (app.scr_hensu[273 + i_z] + app.lvup_cnt[3][i_l] < 98)
				{
					stat_gage_draw(app, ply_next_lv[app.scr_hensu[273 + i_z] + app.lvup_cnt[3][i_l]] - sint_get(app, app.scr_hensu, 668 + (i_z << 1)), ply_next_lv[app.scr_hensu[273 + i_z] + app.lvup_cnt[3][i_l]],2, ly + 268, la + 59, 124, 8);
					draw_kazu_img(app, sint_get(app, app.scr_hensu, 668 + (i_z << 1)), 1, ly + 380, la + KEY_DIR_26, i_k, 1);
				}
				else if (app.scr_hensu[273 + i_z] < 998)
				{
					stat_gage_draw(app, 1100000 - sint_get(app, app.scr_hensu, 668 + (i_z << 1)), 1100000, 2, ly + 268, la + 59, 124, 8);
					draw_kazu_img(app, sint_get(app, app.scr_hensu, 668 + (i_z << 1)), 1, ly + 380, la + KEY_DIR_26, i_k, 1);
				}
				else
				{
					stat_gage_draw(app, 100, 100, 2, ly + 268, la + 58, 124, 8);
					minus_draw(app, ly + 380, la + KEY_DIR_29, 7, 0, 1);
				}
				// Same styles as on the status page: 3 at 0 or below, 1 below a fifth of the
				// maximum, and 1 is cleared to 0 before the second pair.
				i_k = 0;
				if (app.btl_chr_hp[i_l] <= 0)
				{
					i_k = 3;
				}
				else if ((app.btl_chr_hp_max[i_l] / 5 > app.btl_chr_hp[i_l]))
				{
					i_k = 1;
				}


				draw_ptn(app,153, ly + 62, la + KEY_DIR_26);
				draw_kazu_img(app, app.btl_chr_hp_max[i_l], 1, ly + 192, la + KEY_DIR_26, i_k, 1);
				draw_ptn_size(app,KEY_DIR_MOVE, ly + 192 - KEY_DIR_ANA_ALL + 1, la + KEY_DIR_26, 92);
				draw_kazu_img(app, app.btl_chr_hp[i_l], 1, ly + 192 - 60 + 1, la + KEY_DIR_26, i_k, 1);
				if (i_k == 1)
				{
					i_k = 0;
				}
				draw_ptn(app,154, ly + 62, la + KEY_DIR_26 + KEY_DIR_17);
				draw_kazu_img(app, app.btl_chr_sp_max[i_l], 1, ly + 192, la + KEY_DIR_26 + KEY_DIR_17, i_k, 1);
				draw_ptn_size(app,KEY_DIR_MOVE, ly + 192 - KEY_DIR_ANA_ALL + 1, la + KEY_DIR_26 + KEY_DIR_17, 92);
				draw_kazu_img(app, app.btl_chr_sp[i_l], 1, ly + 192 - 60 + 1, la + KEY_DIR_26 + KEY_DIR_17, i_k, 1);
				// Only the status bits in 34304 are passed to the icon.
				sys_stat_ico_draw(app, ly + 460, la + KEY_DIR_ASTER, app.btl_chr_stat[i_l] & 34304, 2);

				if (app.scr_hensu[330 + i_z] >= 0)
				{
					draw_ptn(app, 187 + i_z, ly+ 268 - 2, la + 70);
					// The gauge index is the weapon id minus KEY_DIR_ANA_ALL3, drawn only while
					// the weapon entry is 0 or more.
					jyukuren_gauge_draw(app, app.scr_hensu[689 + (app.scr_hensu[330 + i_z] - KEY_DIR_ANA_ALL3)], ly + 294 - 2, la + 88, 98, 1);
				}
				// While result_phase has bit 1, each call advances lvup_ani[3]. Once it passes 4,
				// one pending level is applied through lvup_dat_set and the counter restarts, so
				// each level takes five calls and two pending levels take ten.
				if ((app.result_phase & 1) != 0)
				{
					if (app.lvup_cnt[3][i_l] > 0)
					{
						app.lvup_ani[3][i_l]++;
						if (app.lvup_ani[3][i_l] > 4)
						{
							app.lvup_cnt[3][i_l]--;
							app.lvup_ani[3][i_l] = 0;
							app.scr_hensu[273 + i_z]++;
							lvup_dat_set(app, i_z, 1);
						}
					}
				}
				// After the slide below finishes it sets SYS_KEY_BUTTON_MOVE_END in btl_chr_flg,
				// and from then on the banner is drawn in place. Skill numbers in btl_get_skill
				// are looked up with - 1.
				if ((app.btl_chr_flg[i_l] & SYS_KEY_BUTTON_MOVE_END) != 0)
				{
					if (app.lvup_ani[0][i_l] >= 5)
					{
						window_draw(app, ly + 128 - KEY_DIR_ANA_ALL + 160, la + KEY_DIR_MAX, 402, KEY_DIR_31, 128);
						__setColor(app,16777215);
						if (japan){
							ws = string.Format("{0}が解放された！",skill_name_tbl[app.btl_get_skill[i_l][app.get_skill_tbl_idx[i_l]] - 1]);
						}
						else
						{
							ws = string.Format("{0} learned!",e_skill_name_tbl[app.btl_get_skill[i_l][app.get_skill_tbl_idx[i_l]] - 1]);
						}
						_drawString(ws, ly + 172 - KEY_DIR_ANA_ALL + 160, la + 66);
						draw_ptn(app, skl_icon_ptn_get(app, i_z, app.btl_get_skill[i_l][app.get_skill_tbl_idx[i_l]] - 1), ly + 128 + 4 - KEY_DIR_ANA_ALL + 160, la + USER_KEY_BUTTON_MAX);
					}
					else if (app.get_skill_tbl_idx[i_l] - 1 != -1)
					{
						window_draw(app, ly + 128 - KEY_DIR_ANA_ALL + 160, la + KEY_DIR_MAX, 402, KEY_DIR_31, 128);
						__setColor(app,16777215);
						if (japan){
							ws = string.Format("{0}が解放された！",skill_name_tbl[app.btl_get_skill[i_l][app.get_skill_tbl_idx[i_l] - 1] - 1]);
						}
						else
						{
							ws = string.Format("{0} learned!",e_skill_name_tbl[app.btl_get_skill[i_l][app.get_skill_tbl_idx[i_l] - 1] - 1]);
						}
						_drawString(ws, ly + 172 - KEY_DIR_ANA_ALL + 160, la + 66);
						draw_ptn(app, skl_icon_ptn_get(app, i_z, app.btl_get_skill[i_l][app.get_skill_tbl_idx[i_l] - 1] - 1), ly + 128 + 4 - KEY_DIR_ANA_ALL + 160, la + USER_KEY_BUTTON_MAX);
					}
				}
			}
			// With result_phase bit 4, a slot with a value above 0 and skills left slides its
			// banner down. The offset is 90 - lvup_ani[0]*KEY_DIR_5, clipped to the slot's row. An
			// entry of -1 draws nothing, but the counter still advances.
			if ((app.result_phase & 4) != 0)
			{
				for (i_l = 0; i_l < btl_ply_max; i_l++)
				{
					if ((app.btl_chr_hp[i_l] > 0) && (app.get_skill_tbl_idx[i_l] < now_get_skill_max(app, i_l)))
					{
						i_z = (int)(app.scr_hensu[269 + i_l]);
						ly = 0;
						la = USER_KEY_BUTTON_MAX + (i_l * 104);
						if ((app.btl_get_skill[i_l][app.get_skill_tbl_idx[i_l]] != -1) && (app.lvup_ani[0][i_l] < 5))
						{
							window_draw(app, ly + 128 - KEY_DIR_ANA_ALL + 160, la + KEY_DIR_MAX - (90 - app.lvup_ani[0][i_l] * KEY_DIR_5), 402, KEY_DIR_31, 128);
							__setColor(app,16777215);
							if (japan){
								ws = string.Format("{0}が解放された！",skill_name_tbl[app.btl_get_skill[i_l][app.get_skill_tbl_idx[i_l]] - 1]);
							}
							else
							{
								ws = string.Format("{0} learned!",e_skill_name_tbl[app.btl_get_skill[i_l][app.get_skill_tbl_idx[i_l]] - 1]);
							}
							_drawString(ws, ly + 172 - KEY_DIR_ANA_ALL + 160, la + 66 - (90 - app.lvup_ani[0][i_l] * KEY_DIR_5));
							draw_ptn_clip(app, skl_icon_ptn_get(app, i_z, app.btl_get_skill[i_l][app.get_skill_tbl_idx[i_l]] - 1), ly + 128 + 4 - KEY_DIR_ANA_ALL + 160, la + USER_KEY_BUTTON_MAX - (90 - app.lvup_ani[0][i_l] * KEY_DIR_5), ly,la,640,104);
						}
						// The counter stops at 5. Only the call that first reaches 5 resets
						// lvup_ani[1] and sets the flag, so later calls do not repeat it.
						app.lvup_ani[0][i_l]++;
						if (app.lvup_ani[0][i_l] >= 5)
						{
							if (app.lvup_ani[0][i_l] == 5)
							{
								app.lvup_ani[1][i_l] = 0;
								app.btl_chr_flg[i_l] |= SYS_KEY_BUTTON_MOVE_END;
							}
							app.lvup_ani[0][i_l] = 5;
						}
					}
				}
			}
			// Items appear only with no battle effect active (battle_efe_idx -1 or its
			// efe_buff_data_efe_no -1). btlaniTime grows to 4, and the window opens by
			// get_item_draw_height around y 254, 32 pixels per unit.
			if (((app.result_phase & 2) != 0) && (app.get_item_cnt > 0))
			{
				int sx = 0;
				if ((app.battle_efe_idx == -1) || (efe_buff_data_efe_no[app.battle_efe_idx] == -1))
				{
					if (app.btlaniTime != 0)
					{
						sx = get_item_draw_height(app);
						window_draw(app, 0, 254-(sx << 4), game_disp_width, (sx << 5) + KEY_DIR_MOVE, 128);
					}
					// Text appears only once btlaniTime has reached 4.
					if (app.btlaniTime == 4)
					{
						int sy = 0;
						setFont(0, KEY_DIR_9);
						__setColor(app,16777215);
						// Duplicates are merged. lj counts equal ids; a single id prints its name,
						// and a repeated id prints the name with its count only at its first
						// position, where the backward search finds no earlier match. For example,
						// ids 5, 7, 5 print id 5 with 2, then id 7, and sy moves 32 pixels per
						// printed line.
						for (i_l = 0; i_l < app.get_item_cnt; i_l++)
						{
							lj = 0;
							for (i_h = 0; i_h < app.get_item_cnt; i_h++)
							{
								if (app.getItem[i_l] == app.getItem[i_h])
								{
									lj++;
								}
							}
							if (lj == 1)
							{
								if (japan){
									drawStringCenter(item_nam_tbl[app.getItem[i_l]], game_disp_width / 2, 254 - (sx << 4) + (sy << 5) + KEY_DIR_23);
								}
								else
								{
									drawStringCenter(e_item_nam_tbl[app.getItem[i_l]], game_disp_width / 2, 254 - (sx << 4) + (sy << 5) + KEY_DIR_23);
								}
								sy++;
							}
							else
							{
								i_h = -1;
								if (i_l != 0)
								{
									for (i_h = i_l - 1; i_h >= 0; i_h--)
									{
										if (app.getItem[i_l] == app.getItem[i_h])
										{
											break;
										}
									}
								}
								if (i_h < 0)
								{
									if (japan){
										ws = string.Format("{0} × {1}",item_nam_tbl[app.getItem[i_l]],lj);
									}
									else
									{
										ws = string.Format("{0} x{1}",e_item_nam_tbl[app.getItem[i_l]],lj);
									}
									drawStringCenter(ws, game_disp_width / 2, 254 - (sx << 4) + (sy << 5) + KEY_DIR_23);
									sy++;
								}
							}
						}
						if (app.get_item_cnt > 0)
						{
							__setColor(app,16776960);
							if (japan){
								drawStringCenter("獲得アイテム", game_disp_width / 2, 254 - (sx << 4) + 4);
							}
							else
							{
								drawStringCenter("Items:", game_disp_width / 2, 254 - (sx << 4) + 4);
							}
							_drawLine(game_disp_width/2-140, 254 - (sx << 4) + KEY_DIR_17, game_disp_width/2+140, 254 - (sx << 4) + KEY_DIR_17);
							_drawLine(game_disp_width/2-140, 254 - (sx << 4) + KEY_DIR_18, game_disp_width/2+140, 254 - (sx << 4) + KEY_DIR_18);
						}
					}
					app.btlaniTime++;
					if (app.btlaniTime > 4)
					{
						app.btlaniTime = 4;
					}
				}
			}
			// The whole screen becomes touch area KEY_DIR_11. Effects 0 and 3 are queued with 500
			// and flushed with draw_3d_flg off, and draw_counter is reset.
			sys_key_req(KEY_DIR_11, 0, 0, game_disp_width, game_disp_height, 1, 2);
			draw_3d_flg = false;
			draw_req_effect(0, 500);
			draw_req_effect(3, 500);
			i3d_flush(app);
			draw_counter = 0;
			ret |= 2048;
			// Bit 16384 is cleared in the local flg.
			flg &= ~16384;
		}
		if ((flg & 4) != 0)
		{
			// Battle item or skill window. ty is 66 per step of win_ani_wait and offsets the
			// windows; a wait of 2 gives 132. The character is the party slot at
			// btl_act_que_tbl[0].
			int ty = 0;
			i_z = (int)(app.scr_hensu[269 + btl_act_que_tbl[0]]);
			ty = 66 * app.win_ani_wait;
			_drawImageNum(app, KEY_DIR_23, -((852 - game_disp_width) / 2), 0);
			window_draw(app, (game_disp_width - 640) / 2 +12 + 147, ty, 481, KEY_DIR_SC_UP, 128);
			gradation(app, (game_disp_width - 640) / 2 + 4, 290 - ty +8, 632, 68, 4950347, 1915420);
			window_draw(app, (game_disp_width - 640) / 2, 290 - ty +4, 640, 76, 8);
			draw_ptn(app, 307, 0, -ty);
			__setColor(app,16777215);
			setHutiColor(app, 0);
			if (japan){
				drawString_sub(app, "戻る", 60, 11 - ty, 5);
			}
			else
			{
				drawString_sub(app, "Return", 60, 11 - ty, 5);
			}
			if (app.item_show_mode == 1)
			{
				setHutiColor(app, 0);
				if (japan){
					drawString_sub(app, "アイテム", (game_disp_width - 640) / 2 +12 + 159, 10 - ty, 4);
				}
				else
				{
					drawString_sub(app, "Item", (game_disp_width - 640) / 2 +12 + 159, 10 - ty, 4);
				}
				// With an empty list a notice is drawn instead; a negative entry draws no
				// description.
				if (app.have_item_list_max > 0)
				{
					if (app.have_item_list[app.itemIdx] >= 0)
					{
						if (japan){
							_drawString(item_setumei_tbl[(int)(app.have_item_list[app.itemIdx]) << 1],(game_disp_width - 640) / 2 + KEY_DIR_4, 290 - ty + 14);
							_drawString(get_pname_chg(app, item_setumei_tbl[((int)(app.have_item_list[app.itemIdx]) << 1) + 1]),(game_disp_width - 640) / 2 + KEY_DIR_4, 290 - ty + 14 + KEY_DIR_19);
						}
						else
						{
							_drawString(e_item_setumei_tbl[(int)(app.have_item_list[app.itemIdx]) << 1],(game_disp_width - 640) / 2 + KEY_DIR_4, 290 - ty + 14);
							_drawString(get_pname_chg(app, e_item_setumei_tbl[((int)(app.have_item_list[app.itemIdx]) << 1) + 1]),(game_disp_width - 640) / 2 + KEY_DIR_4, 290 - ty + 14 + KEY_DIR_19);
						}
					}
				}
				else
				{
					if (japan){
						drawStringCenter("使用可能アイテムがありません",game_disp_width/2, 157 - ty);
					}
					else
					{
						drawStringCenter("No usable items!",game_disp_width/2, 157 - ty);
					}
				}
				// The item and skill lists share the drag region from key_area_tbl7 and differ
				// only in the name table and the mode argument (0 or 1).
				drag_area_set(0, (game_disp_width - 640) / 2 + KEY_DIR_ANA_ALL2, KEY_DIR_2, 544, 328, key_area_tbl7, 0, KEY_DIR_ANA_ALL);
				if (japan)
				{
					item_list_draw(app, (game_disp_width - 640) / 2 + KEY_DIR_ANA_ALL2, 65, 266, 74, 272, 76, app.have_item_list, item_nam_tbl, ref app.itemIdxSta, 6, app.have_item_list_max, 2, app.itemIdx, -1, 0, -1);
				}
				else
				{
					item_list_draw(app, (game_disp_width - 640) / 2 + KEY_DIR_ANA_ALL2, 65, 266, 74, 272, 76, app.have_item_list, e_item_nam_tbl, ref app.itemIdxSta, 6, app.have_item_list_max, 2, app.itemIdx, -1, 0, -1);
				}
				draw_item_bar_sub(app, (game_disp_width - 640) / 2 + 640 - KEY_DIR_11 - ty, 82, app.itemIdxSta, 3, app.have_item_list_max, 2, 170);
			}
			else
			{
				setHutiColor(app, 0);
				if (japan){
					drawString_sub(app, "スキル", (game_disp_width - 640) / 2 +12 + 159, 10 - ty, 4);
					drawString("橙色文字:魔法属性の技", (game_disp_width - 640) / 2 + 327, 11 - ty);
				}
				else
				{
					drawString_sub(app, "Skill", (game_disp_width - 640) / 2 +12 + 159, 10 - ty, 4);
					drawString("Orange Text: Magic elemental skills", (game_disp_width - 640) / 2 + 327, 11 - ty);
				}
				drag_area_set(0, (game_disp_width - 640) / 2 + KEY_DIR_ANA_ALL2, KEY_DIR_2, 544, 328, key_area_tbl7, 0, KEY_DIR_ANA_ALL);
				if (japan)
				{
					item_list_draw(app, (game_disp_width - 640) / 2 + KEY_DIR_ANA_ALL2, 65, 266, 74, 272, 76, app.have_item_list, skill_name_tbl, ref app.itemIdxSta, 6, app.have_item_list_max, 2, app.itemIdx, -1, 1, -1);
				}
				else
				{
					item_list_draw(app, (game_disp_width - 640) / 2 + KEY_DIR_ANA_ALL2, 65, 266, 74, 272, 76, app.have_item_list, e_skill_name_tbl, ref app.itemIdxSta, 6, app.have_item_list_max, 2, app.itemIdx, -1, 1, -1);
				}
				__setColor(app,16777215);
				if (app.have_item_list_max > 0)
				{
					if (app.have_item_list[app.itemIdx] >= 0)
					{
						if (japan){
							_drawString(skill_setumei_tbl[app.have_item_list[app.itemIdx] << 1],(game_disp_width - 640) / 2 + KEY_DIR_4, 290 - ty + 14);
							_drawString(skill_setumei_tbl[(app.have_item_list[app.itemIdx] << 1) + 1],(game_disp_width - 640) / 2 + KEY_DIR_4, 290 - ty + 14 + KEY_DIR_19);
						}
						else
						{
							_drawString(e_skill_setumei_tbl[app.have_item_list[app.itemIdx] << 1],(game_disp_width - 640) / 2 + KEY_DIR_4, 290 - ty + 14);
							_drawString(e_skill_setumei_tbl[(app.have_item_list[app.itemIdx] << 1) + 1],(game_disp_width - 640) / 2 + KEY_DIR_4, 290 - ty + 14 + KEY_DIR_19);
						}
					}
				}
				else
				{
					if (japan){
						drawStringCenter("使用可能技がありません", game_disp_width / 2, 157 - ty);
					}
					else
					{
						drawStringCenter("No usable skills!", game_disp_width / 2, 157 - ty);
					}
				}
				draw_item_bar_sub(app, (game_disp_width - 640) / 2 + 640 - KEY_DIR_11 - ty, 91, app.itemIdxSta, 3, app.have_item_list_max, 2, 170);
			}
			// sys_key_req_non_flg is saved, set to 0 for the Return area 8, and put back, so the
			// caller's value applies to every later request.
			sbyte tw = app.sys_key_req_non_flg;
			app.sys_key_req_non_flg = 0;
			sys_key_req(8, 0, 0-ty, 119, 65, 1, 2);
			app.sys_key_req_non_flg = tw;
			ret |= 4;
		}
		// The shop block runs only when the 32768 block does not.
		if (((flg & 4096) != 0) && ((flg & 32768) == 0))
		{
			// Titles are indexed by shop_mode, and modes 3 to 5 have empty titles. itm is the
			// number of entries per page, 6, in two columns.
			string[] txs = new string[] { "購\u3000入", "売\u3000却", "交\u3000換",string.Empty,string.Empty, string.Empty };
			string[] txj = new string[] { "Buy", "Sell", "Exchange",string.Empty, string.Empty, string.Empty };
			int itm = 6;
			_drawImageNum(app, KEY_DIR_23, -((852 - game_disp_width) / 2), 0);
			window_draw(app, (game_disp_width - 640) / 2 +12 + 147, 0, 322, KEY_DIR_SC_UP, 128);
			window_draw(app, 0, 298, game_disp_width, 74, 128);
			// Four quarter-width panels along the bottom hold the per-member figures drawn further
			// down.
			gradation(app, 0, 376, game_disp_width, 100, 4950347, 1915420);
			for (i_l = 0; i_l < 4; i_l++)
			{
				window_draw(app, i_l*(game_disp_width/4), 372, game_disp_width/4, 100+8, 32768);
			}
			draw_now_time(app, (game_disp_width - 640) / 2 + 313, 14);
			window_line_draw(app, 0, 72 + 1, game_disp_width);
			w = get_ptn_width(app, 276);
			draw_ptn(app, 276, (game_disp_width - w) / 2, 72 + 1);
			__setColor(app,16777215);
			setHutiColor(app, 0);
			if (japan){
				drawString_sub(app, txs[app.shop_mode], (game_disp_width - 640) / 2 + 159 + 12, 10, 4);
			}
			else
			{
				drawString_sub(app, txj[app.shop_mode], (game_disp_width - 640) / 2 + 159 + 12, 10, 4);
			}
			if (app.shop_sel_flg != 0)
			{
				item_list_draw(app, (game_disp_width - 640) / 2 + KEY_DIR_ANA_ALL2, 79, 266, 70, 269, 73, app.shop_item_list, app.menu_one_page_data, ref app.menu_idx_start, itm, app.mnuMax, 2, app.menu_csr, -1, 7, -1);
			}
			else
			{
				// While a confirm dialog is open, the drag region is not set.
				drag_area_set(0, (game_disp_width - 640) / 2 + KEY_DIR_ANA_ALL2, KEY_DIR_16, 538, 73 * (itm / 2) + 100, key_area_tbl5, 0, KEY_DIR_ANA_ALL);
				item_list_draw(app, (game_disp_width - 640) / 2 + KEY_DIR_ANA_ALL2, 79, 266, 70, 269, 73, app.shop_item_list, app.menu_one_page_data, ref app.menu_idx_start, itm, app.mnuMax, 2, app.menu_csr, -1, 7, -1);
			}
			draw_item_bar_sub(app, (game_disp_width - 640) / 2 + 2 + 640, 100, app.menu_idx_start, 3, app.mnuMax, 2, 172);
			__setColor(app,16777215);
			if (japan){
				_drawString("合計", (game_disp_width - 640) / 2 + 377, KEY_DIR_ASTER);
			}
			else
			{
				_drawString("Total: ", (game_disp_width - 640) / 2 + 377, KEY_DIR_ASTER);
			}
			// With mnuMax 0 an empty-list notice replaces the description.
			if (app.mnuMax > 0)
			{
				if (japan){
					_drawString(item_setumei_tbl[(int)(app.shop_item_list[app.menu_csr]) << 1],(game_disp_width - 640) / 2 + KEY_DIR_5, 307);
					_drawString(get_pname_chg(app, item_setumei_tbl[((int)(app.shop_item_list[app.menu_csr]) << 1) + 1]),(game_disp_width - 640) / 2 + KEY_DIR_5, 339);
				}
				else
				{
					_drawString(e_item_setumei_tbl[(int)(app.shop_item_list[app.menu_csr]) << 1],(game_disp_width - 640) / 2 + KEY_DIR_5, 307);
					_drawString(get_pname_chg(app, e_item_setumei_tbl[((int)(app.shop_item_list[app.menu_csr]) << 1) + 1]),(game_disp_width - 640) / 2 + KEY_DIR_5, 339);
				}
				if ((item_dat_tbl[(int)app.shop_item_list[app.menu_csr]][0] & 1) != 0)
				{
					draw_ptn(app, 160, (game_disp_width - 640) / 2 + 554, 350);
					draw_kazu(app, wep_str_tbl[app.shop_item_list[app.menu_csr] - KEY_DIR_ANA_ALL3], 1, (game_disp_width - 640) / 2 + 620, 348);
					draw_ptn_size(app, 10, (game_disp_width - 640) / 2 + 620 - KEY_DIR_17 + 2, 348, 92);
				}
				else if ((item_dat_tbl[(int)app.shop_item_list[app.menu_csr]][0] & 4) != 0)
				{
					draw_ptn(app, 161, (game_disp_width - 640) / 2 + 554, 350);
					draw_kazu(app, amr_def_tbl[app.shop_item_list[app.menu_csr] - 144], 1, (game_disp_width - 640) / 2 + 620, 348);
					draw_ptn_size(app, 10, (game_disp_width - 640) / 2 + 620 - KEY_DIR_17 + 2, 348, 92);
				}
			}
			else
			{
				__setColor(app,16777215);
				setHutiColor(app, 0);
				if (japan){
					drawString_sub(app, "売却できる物がありません",game_disp_width/2, 120 - 5, 5);
				}
				else
				{
					drawString_sub(app, "Nothing to sell!",game_disp_width/2, 120 - 5, 5);
				}
			}
			// Modes 0 and 1 show the value at scr_hensu 242 read through sint_get, and other modes
			// show scr_hensu[224]. The total below follows the same split.
			if ((app.shop_mode == 0) || (app.shop_mode == 1))
			{
				draw_ptn(app, 150, (game_disp_width - 640) / 2 + 117, KEY_DIR_ANA_ALL3);
				draw_kazu(app, sint_get(app, app.scr_hensu, 242), 1, (game_disp_width - 640) / 2 + 249, KEY_DIR_ANA_ALL3);
			}
			else
			{
				draw_ptn(app, 151, (game_disp_width - 640) / 2 + 117, KEY_DIR_ANA_ALL3);
				draw_kazu(app, app.scr_hensu[224], 1, (game_disp_width - 640) / 2 + 249, KEY_DIR_ANA_ALL3);
			}
			// For equipment (ids below 196 with item_dat_tbl bit 1 or 4) each member gets
			// soubi_para_draw in its quarter, with 0 for ids below 144 and 2 from 144. Otherwise
			// each member's first battle pattern is drawn there.
			if ((app.mnuMax > 0) && (app.shop_item_list[app.menu_csr] < 196) && ((item_dat_tbl[(int)app.shop_item_list[app.menu_csr]][0] & (1 + 4)) != 0))
			{
				for (i_l = 0; i_l < app.player_max; i_l++)
				{
					i_h = 0;
					if (app.shop_item_list[app.menu_csr] >= 144)
					{
						i_h = 2;
					}
					soubi_para_draw(app, app.scr_hensu[269 + i_l], app.shop_item_list[app.menu_csr], i_l * (game_disp_width/4), 372, i_h);
				}
			}
			else
			{
				for (i_l = 0; i_l < app.player_max; i_l++)
				{
					draw_ptn(app, btl_ptn_start[(int)app.scr_hensu[269 + i_l]], game_disp_width/4-KEY_DIR_26-ptn_senter_point[(btl_ptn_start[(int)app.scr_hensu[269 + i_l]] - 452) << 1] + i_l * (game_disp_width/4), game_disp_height-KEY_DIR_7-ptn_senter_point[((btl_ptn_start[(int)app.scr_hensu[269 + i_l]] - 452) << 1) + 1]);
				}
			}
			if ((app.shop_mode == 0) || (app.shop_mode == 1))
			{
				draw_ptn(app, 270, (game_disp_width - 640) / 2 + 499 + KEY_DIR_0, KEY_DIR_MAX);
				draw_kazu(app, app.shop_all_price, 1, (game_disp_width - 640) / 2 + 499, KEY_DIR_ANA_ALL3);
			}
			else
			{
				draw_kazu(app, app.shop_all_price, 1, (game_disp_width - 640) / 2 + 499, KEY_DIR_ANA_ALL3);
			}
			if (app.shop_sel_flg != 0)
			{
				fillRectPoly(0, 0, 0, game_disp_width, game_disp_height, 0, 1);
				window_draw(app, 0, 189, game_disp_width, 103, 128);
				__setColor(app,16777215);
				// shop_sel_flg below 10 is a question (1 buy, 2 sell, 4 exchange) with selMnu as
				// the cursor. 10 and above are results with a full-screen area KEY_DIR_10.
				if (app.shop_sel_flg < 10)
				{
					if (app.shop_sel_flg == 1)
					{
						if (japan){
							drawStringCenter("以上を購入しますか？", game_disp_width / 2, 201);
						}
						else
						{
							drawStringCenter("Buy the above?", game_disp_width / 2, 201);
						}
					}
					else if (app.shop_sel_flg == 2)
					{
						if (japan){
							drawStringCenter("以上を売却しますか？", game_disp_width / 2, 201);
						}
						else
						{
							drawStringCenter("Sell the above?", game_disp_width / 2, 201);
						}
					}
					else if (app.shop_sel_flg == 4)
					{
						if (japan){
							drawStringCenter("以上を交換しますか？", game_disp_width / 2, 201);
						}
						else
						{
							drawStringCenter("Exchange the above?", game_disp_width / 2, 201);
						}
					}
					yes_no_window(app, (game_disp_width - 640) / 2 + 91, 232, app.selMnu, 0);
				}
				else
				{
					draw_ptn(app, 253, game_disp_width - KEY_DIR_15, 262 + app.curTim);
					if (app.shop_sel_flg == 10)
					{
						if (japan){
							drawStringCenter("購入しました", game_disp_width / 2, 228);
						}
						else
						{
							drawStringCenter("Made the purchase!", game_disp_width / 2, 228);
						}
					}
					else if (app.shop_sel_flg == 11)
					{
						if (japan){
							drawStringCenter("売却しました", game_disp_width / 2, 228);
						}
						else
						{
							drawStringCenter("Made the sale!", game_disp_width / 2, 228);
						}
					}
					else if (app.shop_sel_flg == KEY_DIR_MOVE)
					{
						if (japan){
							drawStringCenter("交換しました", game_disp_width / 2, 228);
						}
						else
						{
							drawStringCenter("Made the exchange!", game_disp_width / 2, 228);
						}
					}
					sys_key_req(KEY_DIR_10, 0, 0, game_disp_width, game_disp_height, 1, 2);
				}
			}

			// The quantity dialog is shown while selTyp is non-zero, over whatever the shop drew.
			if (app.selTyp != 0)
			{
				/* 数量選択 */
				fillRectPoly(0, 0, 0, game_disp_width, game_disp_height, 0, 1);
				window_draw(app, 0, 175, game_disp_width, 117, 128);
				__setColor(app,16777215);
				if (japan){
					_drawString("所持数", (game_disp_width-640)/2+156, 192);
				}
				else
				{
					_drawString("Stock: ", (game_disp_width - 640) / 2 + 156, 192);
				}
				if (app.shop_mode == 0)
				{
					if (japan){
						_drawString("購入数", (game_disp_width-640)/2+284, 192);
					}
					else
					{
						_drawString("Quantity: ", (game_disp_width - 640) / 2 + 284, 192);
					}
				}
				else if (app.shop_mode == 1)
				{
					if (japan){
						_drawString("売却数", (game_disp_width-640)/2+284, 192);
					}
					else
					{
						_drawString("Quantity: ", (game_disp_width - 640) / 2 + 284, 192);
					}
				}
				else
				{
					if (japan){
						_drawString("交換数", (game_disp_width-640)/2+284, 192);
					}
					else
					{
						_drawString("Quantity: ", (game_disp_width - 640) / 2 + 284, 192);
					}
				}
				if (japan){
					_drawString("金額", (game_disp_width-640)/2+424, 192);
				}
				else
				{
					_drawString("Total: ", (game_disp_width - 640) / 2 + 424, 192);
				}
				// Ids below KEY_DIR_ANA_ALL3 or from 265 show one count. Ids in between show two
				// counts, from get_have_item_num with 0 and with 1.
				if (((app.shop_item_list[app.menu_csr] < KEY_DIR_ANA_ALL3) || (app.shop_item_list[app.menu_csr] >= 265)))
				{
					draw_kazu(app, get_have_item_num(app, app.shop_item_list[app.menu_csr], 0), 1, (game_disp_width - 640) / 2 + 206 - KEY_DIR_7 - 5, 224);
				}
				else
				{
					draw_kazu(app, get_have_item_num(app, app.shop_item_list[app.menu_csr], 0), 1, (game_disp_width - 640) / 2 + 206, 224);
					draw_ptn_size(app, KEY_DIR_MOVE, (game_disp_width - 640) / 2 + 206 - KEY_DIR_7 + 2, 224, 92);
					draw_kazu(app, get_have_item_num(app, app.shop_item_list[app.menu_csr], 1), 1, (game_disp_width - 640) / 2 + 206 - KEY_DIR_17 + 2, 224);
				}
				// The line total is the quantity times the unit price, both from per-row lists
				// indexed by menu_csr.
				draw_kazu(app, app.shop_buy_num_list[app.menu_csr], 1, (game_disp_width - 640) / 2 + 320-5*(2-kazu_keta_get(app,app.shop_buy_num_list[app.menu_csr])), 224);
				draw_kazu(app, app.shop_buy_num_list[app.menu_csr] * app.shop_price_list[app.menu_csr], 1, (game_disp_width - 640) / 2 + 464, 224);
				if (app.selGrp == 1)
				{
					yes_no_window(app, (game_disp_width - 640) / 2 + 91, 246, app.selAsk, 2);
				}
				else
				{
					yes_no_window(app, (game_disp_width - 640) / 2 + 91, 246, -1, 2);
				}
				// Row 0 is minus and row 1 is plus. selAsk highlights one with colour 16776960 and
				// style bit 4. A disabled button switches to colour 5526612 and style 1. Minus is
				// disabled at a quantity of 0 or less.
				for (i_l = 0; i_l < 2; i_l++)
				{
					__setColor(app,16777215);
					i_h = 1;
					if (i_l == app.selAsk)
					{
						__setColor(app,16776960);
						setHutiColor(app, 0);
						i_h |= 4;
					}
					if ((app.shop_buy_num_list[app.menu_csr] <= 0) && (i_l == 0))
					{
						__setColor(app,5526612);
						i_h = 1;
					}
					else if (i_l == 1)
					{
						// Plus is disabled for a negative price, when the held count plus the
						// quantity reaches 99 (97 held and 2 chosen), or when funds are short.
						// Buying compares the value at 242 through sint_cmp with the total plus
						// one unit, modes 2 and 4 compare scr_hensu[224], and selling checks that
						// the held count (argument 1) minus the quantity stays above 0.
						if ((app.shop_mode == 0) || (app.shop_mode == 2) || (app.shop_mode == 4))
						{
							if (app.shop_mode == 0)
							{
								if ((app.shop_price_list[app.menu_csr] < 0) || (sint_cmp(app, app.scr_hensu, 242, app.shop_all_price + app.shop_price_list[app.menu_csr]) < 0) || (get_have_item_num(app, app.shop_item_list[app.menu_csr], 0) + app.shop_buy_num_list[app.menu_csr] >= 99))
								{
									__setColor(app,5526612);
									i_h = 1;
								}
							}
							else
							{
								if ((app.shop_price_list[app.menu_csr] < 0) || (app.scr_hensu[224] < app.shop_all_price + app.shop_price_list[app.menu_csr]) || (get_have_item_num(app, app.shop_item_list[app.menu_csr], 0) + app.shop_buy_num_list[app.menu_csr] >= 99))
								{
									__setColor(app,5526612);
									i_h = 1;
								}
							}
						}
						else
						{
							if ((app.shop_price_list[app.menu_csr] < 0) || (get_have_item_num(app, app.shop_item_list[app.menu_csr], 1) - app.shop_buy_num_list[app.menu_csr] <= 0))
							{
								__setColor(app,5526612);
								i_h = 1;
							}
						}
					}
					if (i_l == 1)
					{
						if (japan){
							drawString_sub(app, "＋", (game_disp_width-640)/2+91+102+i_l*254, SYS_KEY_BUTTON_ON, i_h);
						}
						else
						{
							drawString_sub(app, "＋", (game_disp_width-640)/2+91+102+i_l*254, SYS_KEY_BUTTON_ON, i_h);
						}
					}
					else
					{
						if (japan){
							drawString_sub(app, "－", (game_disp_width-640)/2+91+102+i_l*254, SYS_KEY_BUTTON_ON, i_h);
						}
						else
						{
							drawString_sub(app, "－", (game_disp_width-640)/2+91+102+i_l*254, SYS_KEY_BUTTON_ON, i_h);
						}
					}
				}
				// The confirm button, area KEY_DIR_12, is enlarged through SprReqSub while selGrp
				// is 0.
				if (app.selGrp != 0)
				{
					draw_ptn(app, 308, game_disp_width/2-57, 129);
				}
				else
				{
					i_h = 308;
					SprReqSub(all_img[app.all_idx[i_h]], game_disp_width/2-57-6, 127, app.all_ptn[i_h * 4], app.all_ptn[i_h * 4 + 1], app.all_ptn[i_h * 4 + 2], app.all_ptn[i_h * 4 + 3], 0, 0, 110, 110, 0, -1, 0, 100, icade_col_par_get());
				}
				sys_key_req(KEY_DIR_12, game_disp_width/2 - 103, 131, 206, KEY_SENSOR_INIT, 1, 2);
				__setColor(app,16777215);
				i_h = 1;
				if (app.selGrp == 0)
				{
					__setColor(app,16776960);
					setHutiColor(app, 0);
					i_h |= 4;
				}
				if (japan){
					drawString_sub(app, "決\u3000定", game_disp_width/2, 136+5, i_h);
				}
				else
				{
					drawString_sub(app, "Confirm", game_disp_width/2, 136+5, i_h);
				}
				// Only items whose item_dat_tbl[id][0] is exactly 1 get the skill list button,
				// area KEY_DIR_13, highlighted by selGrp 2.
				if (item_dat_tbl[(int)app.shop_item_list[app.menu_csr]][0] == 1)
				{
					if (app.selGrp != 2)
					{
						draw_ptn(app, 308, game_disp_width/2-57, 337);
					}
					else
					{
						i_h = 308;
						SprReqSub(all_img[app.all_idx[i_h]], game_disp_width/2-57-6, 335, app.all_ptn[i_h * 4], app.all_ptn[i_h * 4 + 1], app.all_ptn[i_h * 4 + 2], app.all_ptn[i_h * 4 + 3], 0, 0, 110, 110, 0, -1, 0, 100, icade_col_par_get());
					}
					sys_key_req(KEY_DIR_13, game_disp_width/2 - 103, 339, 206, KEY_SENSOR_INIT, 1, 2);
					__setColor(app,16777215);
					i_h = 1;
					if (app.selGrp == 2)
					{
						__setColor(app,16776960);
						setHutiColor(app, 0);
						i_h |= 4;
					}
					if (japan){
						drawString_sub(app, "技リスト", game_disp_width/2+4, 349, i_h);
					}
					else
					{
						drawString_sub(app, "Skill List", game_disp_width/2+4, 349, i_h);
					}
				}
			}
			ret |= 4096;
		}
		if ((flg & 33554432) != 0)
		{
			// Each of the remaining bits hands off to one helper and reports its bit.
			orb_gousei_draw(app);
			ret |= 33554432;
		}
		if ((flg & 131072) != 0)
		{
			_drawImageNum(app, KEY_DIR_23, -((852 - game_disp_width) / 2), 0);
			window_draw(app, (game_disp_width - 640) / 2 +12 + 147, 0, 322, KEY_DIR_SC_UP, 128);
			__setColor(app,16777215);
			setHutiColor(app, 0);
			if (japan){
				drawString_sub(app, "アイテム", (game_disp_width - 640) / 2 +12 + 159, 10, 4);
			}
			else
			{
				drawString_sub(app, "Item", (game_disp_width - 640) / 2 +12 + 159, 10, 4);
			}
			draw_now_time(app, (game_disp_width - 640) / 2 + 313, 14);
			item_chk_menu_draw(app, 1);
			ret |= 131072;
		}
		if ((flg & 8388608) != 0)
		{
			doujyou_menu_draw(app);
			ret |= 8388608;
		}
		if ((flg & 16777216) != 0)
		{
			kakin_menu_draw(app);
			ret |= 16777216;
		}
		if ((flg & 262144) != 0)
		{
			tougijyou_menu_draw(app);
			ret |= 262144;
		}
		// Bits that reach here without a matching block are not echoed in ret.
		return ret;
	}
}
