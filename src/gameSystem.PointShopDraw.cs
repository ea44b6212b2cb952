/*
 * Draws one frame of the points shop screens, choosing what to show from the selection state held
 * on app. selSys picks the top menu or a sub-screen, selGrp picks the sub-screen, selItm picks the
 * step inside the item shop, selAsk is the highlighted choice and itemIdx is the listed item. The
 * japan flag chooses between paired Japanese and English strings at each text step. Most option
 * rows are drawn and then passed, with the same rectangle, to sys_key_req under ids counted up
 * from 23, so input handling elsewhere depends on those ids and the drawn positions staying in
 * step. Text colour is shared state, so it is set again before each label.
 */
using System;

public partial class gameSystem
{
	/// <summary>
	/// In the code shown, the only app field this assigns directly is sys_key_req_non_flg, which it
	/// restores within the same branch. app.itemIdxSta is passed by ref to item_list_draw, which
	/// may change it.
	/// </summary>
	private void kakin_menu_draw(GameLib app)
	{
		string str;
		// Horizontal offset that centres an 852-wide layout on the display: with a display width
		// of 640 the image is drawn at x = -(212/2) = -106, and widths above 852 give a positive
		// x.
		_drawImageNum(app, 36, -((852 - game_disp_width) / 2), 0);
		// (game_disp_width - 640)/2 is the margin that centres a 640-wide layout and is used
		// throughout; for a width of 852 it is 106, so this header window starts at x 265.
		window_draw(app, (game_disp_width - 640) / 2 + 159, 0, 372, 45, 128);
		__setColor(app, 16777215);
		setHutiColor(app, 0);
		// When scr_hensu[247] is 6, the header reads as a review title and the points balance is
		// left out; the same value adds thank-you lines on the review screen further down.
		if (app.scr_hensu[247] != 6)
		{
			if (japan)
			{
				drawString_sub(app, "クレイシアポイント", (game_disp_width - 640) / 2 + 171, 10, 4);
			}
			else
			{
				drawString_sub(app, "Kreisia Points", (game_disp_width - 640) / 2 + 171, 10, 4);
			}
			// Balance read through sint_get on app.kakin_hensu at index 0, the same read used for
			// the 10400 limit check on the buy-points row.
			draw_kazu(app, sint_get(app, app.kakin_hensu, 0), 1, (game_disp_width - 640) / 2 + 507, 16);
		}
		else if (japan)
		{
			drawString_sub(app, "レビュー", (game_disp_width - 640) / 2 + 171, 10, 4);
		}
		else
		{
			drawString_sub(app, "Review", (game_disp_width - 640) / 2 + 171, 10, 4);
		}
		// selSys 0 draws the main list of options with the current selGrp highlighted; selSys 1
		// draws the screen for the chosen option.
		if (app.selSys == 0)
		{
			int menuCount = 3;
			int menuOffsetY = 0;
			// With crack_flg 0 a fourth review row is added and all rows move up 33 pixels so four
			// fit above the help panel at y 364: the rows land at 67, 147, 227 and 307 instead of
			// 100, 180 and 260.
			if (crack_flg == 0)
			{
				menuCount = 4;
				menuOffsetY = 33;
			}
			window_draw(app, game_disp_width / 2 - 286, 100 - menuOffsetY, 572, 48, 129);
			window_draw(app, game_disp_width / 2 - 286, 180 - menuOffsetY, 572, 48, 129);
			window_draw(app, game_disp_width / 2 - 286, 260 - menuOffsetY, 572, 48, 129);
			if (menuCount == 4)
			{
				window_draw(app, game_disp_width / 2 - 286, 340 - menuOffsetY, 572, 48, 129);
			}
			// Ids 23 to 26 follow the row order, so the row at index n is requested as 23 + n,
			// using the window's exact rectangle.
			sys_key_req(23, game_disp_width / 2 - 286, 100 - menuOffsetY, 572, 48, 1, 2);
			sys_key_req(24, game_disp_width / 2 - 286, 180 - menuOffsetY, 572, 48, 1, 2);
			sys_key_req(25, game_disp_width / 2 - 286, 260 - menuOffsetY, 572, 48, 1, 2);
			if (menuCount == 4)
			{
				sys_key_req(26, game_disp_width / 2 - 286, 340 - menuOffsetY, 572, 48, 1, 2);
			}
			// Help panel across the bottom; only the highlighted row writes its explanation into
			// it, at y 376, 408 and 440.
			window_draw(app, 0, 364, game_disp_width, 116, 128);
			__setColor(app, 16777215);
			// Each row label starts with flags 1; the highlighted row ORs in 4 and switches to the
			// highlight colour, which is why the colour is reset before the next label at the
			// buy-points and update rows.
			int buyItemFlags = 1;
			if (app.selGrp == 0)
			{
				if (japan)
				{
					_drawString("クレイシアポイント（ＫＲＰ）を使用して", (game_disp_width - 640) / 2 + 17 + 75, 376);
					_drawString("アイテムを購入します。", (game_disp_width - 640) / 2 + 17 + 75, 408);
					_drawString("セーブすると情報が保存されます。", (game_disp_width - 640) / 2 + 17 + 75, 440);
				}
				else
				{
					_drawString("Uses Kreisia Points (KRP) to purchase rare items.", (game_disp_width - 640) / 2 + 17 + 75, 376);
					_drawString("Saving after making a purchase will cause any new", (game_disp_width - 640) / 2 + 17 + 75, 408);
					_drawString("information to be saved.", (game_disp_width - 640) / 2 + 17 + 75, 440);
				}
				// Cursor is inset 4 pixels on each side of the 572 by 48 window, hence 564 by 40.
				cur_disp(app, game_disp_width / 2 - 286 + 4, 100 - menuOffsetY + 4, 564, 40, 0);
				draw_ptn(app, 275, game_disp_width / 2 - 286, 100 - menuOffsetY);
				buyItemFlags |= 4;
				__setColor(app, 16776960);
				setHutiColor(app, 0);
			}
			if (japan)
			{
				drawString_sub(app, "アイテムを購入する", game_disp_width / 2, 110 - menuOffsetY, buyItemFlags);
			}
			else
			{
				drawString_sub(app, "Buy an item", game_disp_width / 2, 110 - menuOffsetY, buyItemFlags);
			}
			int buyPointFlags = 1;
			__setColor(app, 16777215);
			if (app.selGrp == 1)
			{
				// At a balance of 10400 or more the cursor still shows on this row with the limit
				// message, but bit 4 stays off and the label uses the dimmed colour set just
				// before it; a balance of 10400 takes this branch and 10399 the normal one.
				if (sint_get(app, app.kakin_hensu, 0) >= 10400)
				{
					if (japan)
					{
						_drawString("クレイシアポイント（ＫＲＰ）の所持制限を", (game_disp_width - 640) / 2 + 17 + 75, 376);
						_drawString("超えています。ポイントを消費した後、新たにポイントを", (game_disp_width - 640) / 2 + 17 + 75, 408);
						_drawString("ご購入ください。", (game_disp_width - 640) / 2 + 17 + 75, 440);
					}
					else
					{
						_drawString("The current limit of Kreisia Points has been exceeded.", (game_disp_width - 640) / 2 + 17 + 75, 376);
						_drawString("Please use those already available before attempting", (game_disp_width - 640) / 2 + 17 + 75, 408);
						_drawString("to purchase more.", (game_disp_width - 640) / 2 + 17 + 75, 440);
					}
					cur_disp(app, game_disp_width / 2 - 286 + 4, 180 - menuOffsetY + 4, 564, 40, 0);
					draw_ptn(app, 275, game_disp_width / 2 - 286, 180 - menuOffsetY);
					__setColor(app, 9737364);
				}
				else
				{
					if (japan)
					{
						_drawString("データ保存後、購入画面へ移行します。", (game_disp_width - 640) / 2 + 17 + 75, 376);
					}
					else
					{
						_drawString("Point purchases will be confirmed once saved.", (game_disp_width - 640) / 2 + 17 + 75, 376);
					}
					__setColor(app, 16711680);
					setHutiColor(app, 0);
					if (japan)
					{
						drawString_sub(app, "ポイントの購入は有料コンテンツです。", (game_disp_width - 640) / 2 + 17 + 75, 408, 4);
					}
					else
					{
						drawString_sub(app, "Point purchases are paid download content.", (game_disp_width - 640) / 2 + 17 + 75, 408, 4);
					}
					cur_disp(app, game_disp_width / 2 - 286 + 4, 180 - menuOffsetY + 4, 564, 40, 0);
					draw_ptn(app, 275, game_disp_width / 2 - 286, 180 - menuOffsetY);
					buyPointFlags |= 4;
					__setColor(app, 16776960);
					setHutiColor(app, 0);
				}
			}
			if (japan)
			{
				// Label y is 110 - menuOffsetY + 80, which is 10 below the second row's top, the
				// same 10-pixel drop used for the first row's label.
				drawString_sub(app, "ポイントを購入する", game_disp_width / 2, 110 - menuOffsetY + 80, buyPointFlags);
			}
			else
			{
				drawString_sub(app, "Buy Kreisia Points", game_disp_width / 2, 110 - menuOffsetY + 80, buyPointFlags);
			}
			int updateFlags = 1;
			__setColor(app, 16777215);
			if (app.selGrp == 2)
			{
				if (japan)
				{
					_drawString("データ保存後、情報取得の通信を実行。", (game_disp_width - 640) / 2 + 17 + 75, 376);
				}
				else
				{
					_drawString("An information acquisition will occur once saved.", (game_disp_width - 640) / 2 + 17 + 75, 376);
				}
				__setColor(app, 16711680);
				setHutiColor(app, 0);
				if (japan)
				{
					drawString_sub(app, "未反映分のポイントを", (game_disp_width - 640) / 2 + 17 + 75, 408, 4);
					drawString_sub(app, "アプリへ反映させます。", (game_disp_width - 640) / 2 + 17 + 75, 440, 4);
				}
				else
				{
					drawString_sub(app, "This will cause Kreisia Points purchased on the site", (game_disp_width - 640) / 2 + 17 + 75, 408, 4);
					drawString_sub(app, "to be listed in the application.", (game_disp_width - 640) / 2 + 17 + 75, 440, 4);
				}
				cur_disp(app, game_disp_width / 2 - 286 + 4, 260 - menuOffsetY + 4, 564, 40, 0);
				draw_ptn(app, 275, game_disp_width / 2 - 286, 260 - menuOffsetY);
				updateFlags |= 4;
				__setColor(app, 16776960);
				setHutiColor(app, 0);
			}
			if (japan)
			{
				drawString_sub(app, "ポイント情報の更新", game_disp_width / 2, 270 - menuOffsetY, updateFlags);
			}
			else
			{
				drawString_sub(app, "Update point information", game_disp_width / 2, 270 - menuOffsetY, updateFlags);
			}
			if (menuCount == 4)
			{
				// Row y before the shift; it equals the fourth window's 340 only when
				// ITM_KAKIN_PHA_PT_REV is 3, and the highlight check below compares selGrp with
				// the same constant.
				int reviewY = 100 + 80 * gameSystem.ITM_KAKIN_PHA_PT_REV;
				int reviewFlags = 1;
				__setColor(app, 16777215);
				if (app.selGrp == gameSystem.ITM_KAKIN_PHA_PT_REV)
				{
					if (japan)
					{
						_drawString("データ保存後､Google Playにアクセスします。", (game_disp_width - 640) / 2 + 17 + 75, 376);
					}
					else
					{
						_drawString("This accesses Google Play after saving the game.", (game_disp_width - 640) / 2 + 17 + 75, 376);
					}
					__setColor(app, 16711680);
					setHutiColor(app, 0);
					if (japan)
					{
						drawString_sub(app, "あなたのご意見・ご感想はゲームの発展に", (game_disp_width - 640) / 2 + 17 + 75, 408, 4);
						drawString_sub(app, "役立てられます！", (game_disp_width - 640) / 2 + 17 + 75, 440, 4);
					}
					else
					{
						drawString_sub(app, "Your ideas will help make our games even better!", (game_disp_width - 640) / 2 + 17 + 75, 408, 4);
					}
					cur_disp(app, game_disp_width / 2 - 286 + 4, reviewY - menuOffsetY + 4, 564, 40, 0);
					draw_ptn(app, 275, game_disp_width / 2 - 286, reviewY - menuOffsetY);
					reviewFlags |= 4;
					__setColor(app, 16776960);
					setHutiColor(app, 0);
				}
				if (japan)
				{
					drawString_sub(app, "レビューを書く", game_disp_width / 2, reviewY + 10 - menuOffsetY, reviewFlags);
				}
				else
				{
					drawString_sub(app, "Write a review", game_disp_width / 2, reviewY + 10 - menuOffsetY, reviewFlags);
				}
			}
		}
		else if (app.selSys == 1)
		{
			if (app.selGrp == 0)
			{
				// Judging by the text each step draws, selItm runs through the item shop: 0 is a
				// notice, 1 buy or quit, 2 to 4 the item list with description, confirm and done,
				// 5 the save prompt, 6 save cancelled.
				if (app.selItm == 0)
				{
					__setColor(app, 16777215);
					if (japan)
					{
						drawStringCenter("ポイントでの買い物終了後", game_disp_width / 2, game_disp_height / 2 - 76);
						drawStringCenter("データのセーブが必要となります。", game_disp_width / 2, game_disp_height / 2 - 28);
						drawStringCenter("画面をタップして買い物画面へ", game_disp_width / 2, game_disp_height / 2 + 120);
					}
					else
					{
						drawStringCenter("After using Kreisia Points, it will be necessary to", game_disp_width / 2, game_disp_height / 2 - 76);
						drawStringCenter("save the data for the purchase to take effect.", game_disp_width / 2, game_disp_height / 2 - 28);
						drawStringCenter("Tap the screen to proceed to the purchase screen.", game_disp_width / 2, game_disp_height / 2 + 120);
					}
					// The whole screen is passed as one key area with id 23, matching the prompt
					// to tap the screen.
					sys_key_req(23, 0, 0, game_disp_width, game_disp_height, 1, 2);
				}
				else if (app.selItm == 1)
				{
					string[] shopLabels = new string[] { "アイテム購入", "買い物終了" };
					string[] eShopLabels = new string[] { "Buy an item", "Quit shopping" };
					for (int i = 0; i < 2; i++)
					{
						int shopFlags = 1;
						__setColor(app, 16777215);
						if (app.selAsk == i)
						{
							// Options sit 64 pixels apart with the cursor 6 pixels above each
							// label; on a 480-high display the labels are at y 208 and 272 and the
							// cursors at 202 and 266.
							cur_disp(app, 0, game_disp_height / 2 - 32 + i * 64 - 6, game_disp_width, 38, 0);
							__setColor(app, 16776960);
							setHutiColor(app, 0);
							shopFlags |= 4;
						}
						if (japan)
						{
							drawString_sub(app, shopLabels[i], game_disp_width / 2, game_disp_height / 2 - 32 + i * 64, shopFlags);
						}
						else
						{
							drawString_sub(app, eShopLabels[i], game_disp_width / 2, game_disp_height / 2 - 32 + i * 64, shopFlags);
						}
						sys_key_req(23 + i, 0, game_disp_height / 2 - 32 + i * 64 - 6, game_disp_width, 38, 1, 2);
					}
				}
				else if (app.selItm >= 2 && app.selItm <= 4)
				{
					window_draw(app, 0, 374, game_disp_width, 106, 128);
					__setColor(app, 16777215);
					if (app.selItm == 2)
					{
						// Buying is offered while the owned count of item
						// kakin_item_para[itemIdx][2] is below kakin_item_para[itemIdx][4]; with a
						// limit of 3, counts 0 to 2 show the description and a count of 3 shows
						// the cannot-buy text.
						if (get_have_item_num(app, this.kakin_item_para[app.itemIdx][2], 0) < this.kakin_item_para[app.itemIdx][4])
						{
							// Description source depends on the have_item_list value. Below 3 it
							// indexes kakin_item_setumei directly. At 12 and above it is shifted
							// down by 9, so 12 reads entry 3 and 14 reads entry 5. Values 3 to 11
							// use two lines of item_setumei_tbl, at twice the item id and the next
							// index.
							if (app.have_item_list[app.itemIdx] < 3)
							{
								if (japan)
								{
									_drawString(gameSystem.kakin_item_setumei[app.have_item_list[app.itemIdx]], (game_disp_width - 640) / 2 + 17 + 75, 382);
								}
								else
								{
									_drawString(gameSystem.e_kakin_item_setumei[app.have_item_list[app.itemIdx]], (game_disp_width - 640) / 2 + 17 + 75, 382);
								}
							}
							else if (app.have_item_list[app.itemIdx] >= 12)
							{
								if (japan)
								{
									_drawString(gameSystem.kakin_item_setumei[app.have_item_list[app.itemIdx] - 12 + 3], (game_disp_width - 640) / 2 + 17 + 75, 382);
								}
								else
								{
									_drawString(gameSystem.e_kakin_item_setumei[app.have_item_list[app.itemIdx] - 12 + 3], (game_disp_width - 640) / 2 + 17 + 75, 382);
								}
							}
							else if (japan)
							{
								_drawString(gameSystem.item_setumei_tbl[this.kakin_item_para[app.itemIdx][2] * 2], (game_disp_width - 640) / 2 + 17 + 75, 382);
								_drawString(gameSystem.item_setumei_tbl[this.kakin_item_para[app.itemIdx][2] * 2 + 1], (game_disp_width - 640) / 2 + 17 + 75, 414);
							}
							else
							{
								_drawString(gameSystem.e_item_setumei_tbl[this.kakin_item_para[app.itemIdx][2] * 2], (game_disp_width - 640) / 2 + 17 + 75, 382);
								_drawString(gameSystem.e_item_setumei_tbl[this.kakin_item_para[app.itemIdx][2] * 2 + 1], (game_disp_width - 640) / 2 + 17 + 75, 414);
							}
							// The limit minus one is the largest count at which buying is still
							// offered; a limit of 1 gives the line for not owned only, and a limit
							// of 4 gives the line for 3 or less, each followed by the current
							// count.
							if (this.kakin_item_para[app.itemIdx][4] - 1 == 0)
							{
								if (japan)
								{
									str = String.Format("※未所持時にのみ購入可(現所持数:{0})", get_have_item_num(app, this.kakin_item_para[app.itemIdx][2], 0));
								}
								else
								{
									str = String.Format("※May only be purchased when not owned. (Stock: {0})", get_have_item_num(app, this.kakin_item_para[app.itemIdx][2], 0));
								}
								_drawString(str, (game_disp_width - 640) / 2 + 17 + 75, 446);
							}
							else
							{
								if (japan)
								{
									str = String.Format("※{0}個以下所持時に購入可(現所持数:{1})", this.kakin_item_para[app.itemIdx][4] - 1, get_have_item_num(app, this.kakin_item_para[app.itemIdx][2], 0));
								}
								else
								{
									str = String.Format("※May be purchased when have {0} or less. (Stock: {1})", this.kakin_item_para[app.itemIdx][4] - 1, get_have_item_num(app, this.kakin_item_para[app.itemIdx][2], 0));
								}
								_drawString(str, (game_disp_width - 640) / 2 + 17 + 75, 446);
							}
						}
						else
						{
							__setColor(app, 65535);
							if (japan)
							{
								_drawString("所持限界数を超えるため", (game_disp_width - 640) / 2 + 17 + 75, 382);
								_drawString("購入する事が出来ません", (game_disp_width - 640) / 2 + 17 + 75, 414);
							}
							else
							{
								_drawString("This item cannot be purchased as the current", (game_disp_width - 640) / 2 + 17 + 75, 382);
								_drawString("inventory has exceeded limits for a transaction.", (game_disp_width - 640) / 2 + 17 + 75, 414);
							}
						}
					}
					// Called on each of steps 2 to 4, so the list's drag area is set during the
					// confirm and done steps as well.
					drag_area_set(0, 0, 26, game_disp_width, 388, this.key_area_tbl9, 0, 50);
					if (japan)
					{
						// itemIdxSta is passed by ref, so item_list_draw may move the first
						// visible row; the scroll bar drawn at the end of this branch reads it
						// afterwards, with the same 6 and have_item_list_max.
						item_list_draw(app, (game_disp_width - 640) / 2 + 57, 76, game_disp_width, 48, 0, 48, app.have_item_list, gameSystem.kakin_item_list, ref app.itemIdxSta, 6, app.have_item_list_max, 1, app.itemIdx, -1, 11, -1);
					}
					else
					{
						item_list_draw(app, (game_disp_width - 640) / 2 + 57, 76, game_disp_width, 48, 0, 48, app.have_item_list, gameSystem.e_kakin_item_list, ref app.itemIdxSta, 6, app.have_item_list_max, 1, app.itemIdx, -1, 11, -1);
					}
					if (app.selItm == 3)
					{
						__setColor(app, 16777215);
						if (japan)
						{
							drawStringCenter("このアイテムを購入しますか？", game_disp_width / 2, 398);
						}
						else
						{
							drawStringCenter("Buy this item?", game_disp_width / 2, 398);
						}
						// Yes and no buttons sit 184 pixels apart: with a margin of 0, the cursor
						// boxes start at x 157 and 341 and the labels at 186 and 370.
						for (int i = 0; i < 2; i++)
						{
							__setColor(app, 16777215);
							int askFlags = 0;
							if (app.selAsk == i)
							{
								cur_disp(app, (game_disp_width - 640) / 2 + 187 - 30 + i * 184, 426, 124, 34, 0);
								__setColor(app, 16776960);
								setHutiColor(app, 0);
								askFlags |= 4;
							}
							if (japan)
							{
								drawString_sub(app, gameSystem.ask_str[i], (game_disp_width - 640) / 2 + 216 - 30 + i * 184, 430, askFlags);
							}
							else
							{
								drawString_sub(app, gameSystem.e_ask_str[i], (game_disp_width - 640) / 2 + 216 - 30 + i * 184, 430, askFlags);
							}
							sys_key_req(23 + i, (game_disp_width - 640) / 2 + 187 - 30 + i * 184, 426, 124, 34, 1, 2);
						}
					}
					else if (app.selItm == 4)
					{
						// Done step names the item at itemIdx from kakin_item_list or
						// e_kakin_item_list, the same lists passed to item_list_draw.
						__setColor(app, 16776960);
						if (japan)
						{
							str = String.Format("{0}を", gameSystem.kakin_item_list[app.itemIdx]);
							drawStringCenter(str, game_disp_width / 2, 389);
							drawStringCenter("購入しました！", game_disp_width / 2, 421);
						}
						else
						{
							str = String.Format("{0}", gameSystem.e_kakin_item_list[app.itemIdx]);
							drawStringCenter(str, game_disp_width / 2, 389);
							drawStringCenter("purchased!", game_disp_width / 2, 421);
						}
						sys_key_req(23, 0, 0, game_disp_width, game_disp_height, 1, 2);
					}
					// Scroll bar sits at margin + 614, to the right of the list, and uses the
					// itemIdxSta value left by item_list_draw.
					draw_item_bar_sub(app, (game_disp_width - 640) / 2 + 2 + 612, 96, app.itemIdxSta, 6, app.have_item_list_max, 1, 228);
				}
				else if (app.selItm == 5)
				{
					__setColor(app, 16777215);
					if (japan)
					{
						drawStringCenter("現在のデータをセーブします｡", game_disp_width / 2, 100);
						drawStringCenter("「いいえ」を選ぶと購入結果は", game_disp_width / 2, 378);
						drawStringCenter("全てキャンセルされます。　", game_disp_width / 2, 410);
					}
					else
					{
						drawStringCenter("Save the current game data?", game_disp_width / 2, 100);
						drawStringCenter("Selecting ”No” will cancel the current purchase.", game_disp_width / 2, 378);
						drawStringCenter("The entire transaction has been canceled.", game_disp_width / 2, 410);
					}
					// Save prompt rows are 56 apart around the vertical centre; on a 480-high
					// display the labels are at y 213 and 269 and the cursors at 206 and 262.
					for (int i = 0; i < 2; i++)
					{
						int saveFlags = 1;
						__setColor(app, 16777215);
						if (app.selAsk == i)
						{
							cur_disp(app, 0, game_disp_height / 2 - 28 + i * 56 - 6, game_disp_width, 38, 0);
							__setColor(app, 16776960);
							setHutiColor(app, 0);
							saveFlags |= 4;
						}
						if (japan)
						{
							drawString_sub(app, gameSystem.ask_str[i], game_disp_width / 2, game_disp_height / 2 - 27 + i * 56, saveFlags);
						}
						else
						{
							drawString_sub(app, gameSystem.e_ask_str[i], game_disp_width / 2, game_disp_height / 2 - 27 + i * 56, saveFlags);
						}
						sys_key_req(23 + i, 0, game_disp_height / 2 - 28 + i * 56 - 6, game_disp_width, 34, 1, 2);
					}
				}
				else if (app.selItm == 6)
				{
					__setColor(app, 16777215);
					if (japan)
					{
						drawStringCenter("データのセーブを", game_disp_width / 2, 134);
						drawStringCenter("キャンセルしました。", game_disp_width / 2, 166);
						drawStringCenter("決定ボタンで戻ります。", game_disp_width / 2, 358);
					}
					else
					{
						drawStringCenter("Data save canceled.", game_disp_width / 2, 134);
						drawStringCenter("Press the Confirm button to return to the game.", game_disp_width / 2, 358);
					}
					__setColor(app, 16776960);
					setHutiColor(app, 0);
					// 5 is 1 with bit 4 set, the same value the highlighted labels get, and the
					// highlight colour is set just above.
					int cancelFlags = 5;
					if (japan)
					{
						drawString_sub(app, "アイテムの購入は", game_disp_width / 2, 230, cancelFlags);
						drawString_sub(app, "キャンセルされました。", game_disp_width / 2, 262, cancelFlags);
					}
					else
					{
						drawString_sub(app, "Item purchase canceled.", game_disp_width / 2, 230, cancelFlags);
					}
					sys_key_req(23, 0, 0, game_disp_width, game_disp_height, 1, 2);
				}
			}
			else if (app.selGrp == 4)
			{
				// Web view group is drawn entirely by web_view_ctrl_draw.
				web_view_ctrl_draw(app);
			}
			else if (app.selGrp == 1)
			{
				// textOffsetY is 0 for the upper text and becomes -32 for the lower text and the
				// yes/no row, so in Japanese that row moves up from y 230 to 198; the English
				// branch leaves it at 0.
				int textOffsetY = 0;
				__setColor(app, 16777215);
				if (japan)
				{
					// sys_key_req_non_flg is saved, set to 0 for the single request with id 25 on
					// the notice button, then restored, so the yes/no requests after it run with
					// the caller's value.
					sbyte savedNonFlag = app.sys_key_req_non_flg;
					drawStringCenter("ポイントを購入するには、購入画面で", game_disp_width / 2, 76 + textOffsetY);
					drawStringCenter("手続きを行う必要があります。", game_disp_width / 2, 76 + textOffsetY + 32);
					drawStringCenter("データセーブ後に通信が発生します。", game_disp_width / 2, 76 + textOffsetY + 64);
					textOffsetY = -32;
					drawStringCenter("購入手続き後、アプリに復帰する際､購入情報を確認する", game_disp_width / 2, 300 + textOffsetY);
					drawStringCenter("ための通信が発生致しますが､復帰しなかった場合は、", game_disp_width / 2, 300 + textOffsetY + 32);
					drawStringCenter("「ポイント情報の更新」を選択し、手動で行って下さい。", game_disp_width / 2, 300 + textOffsetY + 64);
					int buttonWidth = 300;
					int buttonHeight = 40;
					// Button is centred horizontally: on a 640-wide display x = (640 - 300) / 2 =
					// 170.
					int buttonX = (game_disp_width - buttonWidth) / 2;
					int buttonY = 380;
					window_draw(app, buttonX, buttonY, buttonWidth, buttonHeight, 129);
					app.sys_key_req_non_flg = 0;
					sys_key_req(25, buttonX, buttonY, buttonWidth, buttonHeight, 1, 2);
					app.sys_key_req_non_flg = savedNonFlag;
					__setColor(app, 16776960);
					setHutiColor(app, 0);
					drawString_sub(app, "特定商取引法に基づく表記", game_disp_width / 2, buttonY + 6, 5);
				}
				else
				{
					drawStringCenter("In order to buy Kreisia Points, please follow the", game_disp_width / 2, 76);
					drawStringCenter("instructions as listed on the purchase screen.", game_disp_width / 2, 108);
					drawStringCenter("Would you like to save the current game and", game_disp_width / 2, 140);
					drawStringCenter("transfer there now?", game_disp_width / 2, 172);
					drawStringCenter("After making a point purchase, a data transmission", game_disp_width / 2, 300);
					drawStringCenter("will occur upon resuming the game. However, in the", game_disp_width / 2, 332);
					drawStringCenter("case the game will not be resumed, the transaction", game_disp_width / 2, 364);
					drawStringCenter("must be confirmed by manually selecting the option", game_disp_width / 2, 396);
					drawStringCenter("to ”Update point information.”", game_disp_width / 2, 428);
				}
				for (int i = 0; i < 2; i++)
				{
					__setColor(app, 16777215);
					int askFlags = 1;
					if (app.selAsk == i)
					{
						// Yes and no sit 156 pixels apart around the centre; with a width of 640
						// the cursors start at x 191 and 347 and the labels at 242 and 398.
						cur_disp(app, game_disp_width / 2 - 129 + i * 156, 230 + textOffsetY, 96, 38, 0);
						__setColor(app, 16776960);
						setHutiColor(app, 0);
						askFlags |= 4;
					}
					if (japan)
					{
						drawString_sub(app, gameSystem.ask_str[i], game_disp_width / 2 - 78 + i * 156, 236 + textOffsetY, askFlags);
					}
					else
					{
						// English label y has no textOffsetY, which is 0 on this path anyway.
						drawString_sub(app, gameSystem.e_ask_str[i], game_disp_width / 2 - 78 + i * 156, 236, askFlags);
					}
					sys_key_req(23 + i, game_disp_width / 2 - 129 + i * 156, 230 + textOffsetY, 96, 38, 1, 2);
				}
			}
			else if (app.selGrp == gameSystem.ITM_KAKIN_PHA_PT_REV)
			{
				__setColor(app, 16777215);
				int reviewOffsetY = 0;
				// For scr_hensu[247] equal to 6, two thank-you lines are added and the rest of the
				// screen moves down 96, so the buttons go from y 322 to 418.
				if (app.scr_hensu[247] == 6)
				{
					if (japan)
					{
						drawStringCenter("この度は巡界のクレイシアをプレイいただき", game_disp_width / 2, 88);
						drawStringCenter("誠にありがとうございます！", game_disp_width / 2, 120);
					}
					else
					{
						drawStringCenter("We would like to take this opportunity to thank you", game_disp_width / 2, 88);
						drawStringCenter("for playing Journey to Kreisia!", game_disp_width / 2, 120);
					}
					reviewOffsetY = 96;
				}
				if (japan)
				{
					drawStringCenter("このアプリのレビューをGoogle Playに書いてみませんか？", game_disp_width / 2, 88 + reviewOffsetY);
					drawStringCenter("あなたのご意見・ご感想はゲームの発展に役立てられます！", game_disp_width / 2, 120 + reviewOffsetY);
				}
				else
				{
					drawStringCenter("Come write a review on Google Play!", game_disp_width / 2, 88 + reviewOffsetY);
					drawStringCenter("Your ideas will help make our games even better!", game_disp_width / 2, 120 + reviewOffsetY);
				}
				if (japan)
				{
					drawStringCenter("「レビューを書く」を選択すると､セーブ画面に", game_disp_width / 2, 216 + reviewOffsetY);
					drawStringCenter("移行し、セーブ完了後に通信を行います。", game_disp_width / 2, 248 + reviewOffsetY);
				}
				else
				{
					drawStringCenter("Selecting ”Write a review” will take you to the save", game_disp_width / 2, 216 + reviewOffsetY);
					drawStringCenter("screen and after saving a transmission will occur.", game_disp_width / 2, 248 + reviewOffsetY);
				}
				string[] reviewLabels = new string[] { "レビューを書く", "戻る" };
				string[] eReviewLabels = new string[] { "Write a review", "Return" };
				for (int i = 0; i < 2; i++)
				{
					__setColor(app, 16777215);
					int askFlags = 1;
					if (app.selAsk == i)
					{
						// Buttons are 196 apart: on a 640-wide display the cursors start at x 155
						// and 351 and the labels at 222 and 418.
						cur_disp(app, game_disp_width / 2 - 89 - 76 + i * 196, 322 + reviewOffsetY, 136, 38, 0);
						__setColor(app, 16776960);
						setHutiColor(app, 0);
						askFlags |= 4;
					}
					if (japan)
					{
						drawString_sub(app, reviewLabels[i], game_disp_width / 2 - 98 + i * 196, 328 + reviewOffsetY, askFlags);
					}
					else
					{
						drawString_sub(app, eReviewLabels[i], game_disp_width / 2 - 98 + i * 196, 328 + reviewOffsetY, askFlags);
					}
					// Key areas use the cursor boxes' rectangles, 136 by 38, so a tap on either
					// box matches what is highlighted.
					sys_key_req(23 + i, game_disp_width / 2 - 89 - 76 + i * 196, 322 + reviewOffsetY, 136, 38, 1, 2);
				}
			}
			else
			{
				// Groups not matched above, such as selGrp 2 from the main list, get the update
				// confirmation with yes and no at y 250.
				__setColor(app, 16777215);
				if (japan)
				{
					drawStringCenter("ポイント情報の更新をするには", game_disp_width / 2, 92);
					drawStringCenter("通信を行う必要があります｡", game_disp_width / 2, 124);
					drawStringCenter("データセーブ完了後にポイント情報の", game_disp_width / 2, 188);
					drawStringCenter("更新のために通信を行います｡", game_disp_width / 2, 216);
				}
				else
				{
					drawStringCenter("Selecting ”Yes” will cause point information for", game_disp_width / 2, 92);
					drawStringCenter("Journey to Kreisia to be manually updated.", game_disp_width / 2, 124);
					drawStringCenter("In order to confirm the current point information,", game_disp_width / 2, 188);
					drawStringCenter("a transmission will be required.", game_disp_width / 2, 216);
				}
				for (int i = 0; i < 2; i++)
				{
					__setColor(app, 16777215);
					int askFlags = 1;
					if (app.selAsk == i)
					{
						cur_disp(app, game_disp_width / 2 - 129 + i * 156, 250, 96, 38, 0);
						__setColor(app, 16776960);
						setHutiColor(app, 0);
						askFlags |= 4;
					}
					if (japan)
					{
						drawString_sub(app, gameSystem.ask_str[i], game_disp_width / 2 - 78 + i * 156, 256, askFlags);
					}
					else
					{
						drawString_sub(app, gameSystem.e_ask_str[i], game_disp_width / 2 - 78 + i * 156, 256, askFlags);
					}
					sys_key_req(23 + i, game_disp_width / 2 - 129 + i * 156, 250, 96, 38, 1, 2);
				}
			}
		}
	}
}
