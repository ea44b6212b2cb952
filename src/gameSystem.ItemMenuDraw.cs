/*
 * Draws one frame of the item-viewing menu: a gradient footer window, four category tabs, a
 * description panel for the current item, an optional swap prompt, and the scrolling item list
 * with its bar. Which variant appears depends on the mode argument and on state in app: the mnuFlg
 * bits, selGrp, selTyp, itemIdx, item_chg_flg and use_item_num. Every text element picks its
 * Japanese or English table by the japan flag. Tab touch regions are registered through
 * sys_key_req during drawing, so drawing and input setup share one pass.
 */
using System.Linq;

public partial class gameSystem {

	/*
	 * アイテム表示メニュー描画
	 */
	void item_chk_menu_draw( GameLib app, int mode )
	{
		int			idx, ii;
		// str, estr and btmp are parallel per category, all indexed by the tab loop's idx from 0
		// to 3.
		string[]	str	= { "消耗品", "武　具", "装飾品", "貴重品" };
		string[]	estr	= { "Items", "Equipment", "Accessories", "Key Items" };
		int[]		btmp	= { 212, 213, 284, 214 };
		string		tmp		= "";
		string		tmp2	= "";



		gradation( app, 4, 404, ( game_disp_width - 8 ), 72, 4950347, 1915420 );
		window_draw( app, 0, 400, game_disp_width, 80, 8 );
		window_line_draw( app, 0, 153, game_disp_width );
		// idx briefly holds the pattern width to center pattern 276; for example, width 200 on a
		// 640-wide display gives x = 220.
		idx = get_ptn_width( app, 276 );
		draw_ptn( app, 276, ( ( game_disp_width - idx ) / 2 ), 153 );

		// A nonzero mode adds a top window prompting the player to pick an item.
		if( mode != 0 ) {
			window_draw( app, ( ( game_disp_width - 640 ) / 2 ) + 159, 0, 322, KEY_DIR_SC_UP, 128 );
			setHutiColor( app, 0 );
			__setColor( app, 16777215 );

			if( japan ) {
				drawString_sub( app, "アイテムを選択して下さい", (game_disp_width / 2), 10, 5 );
			} else {
				drawString_sub( app, "Select an item.", (game_disp_width / 2), 10, 5 );
			}
		}

		// Tabs sit 160 pixels apart, starting 7 pixels into a 640-wide area centered on the
		// display; on a 640 display, tab 2 starts at x = 327.
		for( idx = 0; idx < 4; idx++ ) {
			window_draw( app, ( ( ( game_disp_width - 640 ) / 2 ) + 7 ) + ( idx * 160 ), 68, 145, 60, 4194304 );
			// ii is the flag value passed to drawString_sub; the selected tab adds 4 to it and
			// also gets a different color.
			ii = 1;

			if( idx == app.selGrp ) {
				// The cursor's last argument is 0 only when the button bit is clear or mode is 1,
				// and selTyp is 0; otherwise it is 1.
				if( ( ( ( app.mnuFlg & SYS_KEY_BUTTON_ON ) == 0 ) || ( mode == 1 ) ) && ( app.selTyp == 0 ) ) {
					cur_disp( app, ( ( ( ( game_disp_width - 640 ) / 2 ) + 7 ) + ( idx * 160 ) ) + 4, 72, 137, KEY_DIR_ANA_ALL, 0 );
				} else {
					cur_disp( app, ( ( ( ( game_disp_width - 640 ) / 2 ) + 7 ) + ( idx * 160 ) ) + 4, 72, 137, KEY_DIR_ANA_ALL, 1 );
				}

				__setColor( app, 16776960 );
				setHutiColor( app, 0 );
				ii |= 4;
			}

			__setColor( app, 16777215 );

			if( japan ) {
				drawString_sub( app, str[idx], ( ( ( game_disp_width - 640 ) / 2 ) + 7 + ( idx * 160 ) ) + 87, 86, ii );
			} else {
				drawString_sub( app, estr[idx], ( ( ( game_disp_width - 640 ) / 2 ) + 7 + ( idx * 160 ) ) + 87, 86, ii );
			}
			draw_ptn( app, btmp[idx], ( ( ( game_disp_width - 640 ) / 2 ) + 7 + ( idx * 160 ) ) + 8, 85 );

			// Tab hit areas are registered under ids KEY_DIR_10 + idx, and only when the button
			// bit is clear or mode is 1.
			if( ( ( app.mnuFlg & SYS_KEY_BUTTON_ON ) == 0 ) || ( mode == 1 ) ) {
				sys_key_req( KEY_DIR_10 + idx, ( ( ( game_disp_width - 640 ) / 2 ) + 7 ) + ( idx * 160 ), 68, 145, 60, 1, 2 );
			}
		}

		// idx is reused as the item id to describe; -1 means no item qualified.
		idx = -1;

		if( app.have_item_list_max > 0 ) {
			// The flag is read at one of two scr_flg offsets chosen by the id; id 10 checks
			// scr_flg[570], while id 270 checks scr_flg[505].
			if( ( ( app.have_item_list[app.itemIdx] < 265 ) && ( app.scr_flg[560 + app.have_item_list[app.itemIdx]] != 0 ) ) || ( ( app.have_item_list[app.itemIdx] >= 265 ) && ( app.scr_flg[( 500 + app.have_item_list[app.itemIdx] ) - 265] != 0 ) ) ) {
				// If mnuFlg bit 128 is set and mode is nonzero, use_item_num is described instead
				// of the list entry.
				if( ( app.mnuFlg & 128 ) == 0 || ( mode == 0 ) ) {
					idx = app.have_item_list[app.itemIdx];
				} else {
					idx = app.use_item_num;
				}
			}
		} else if( app.use_item_num >= 0 ) {
			// With an empty list, a nonnegative use_item_num is still described.
			idx = app.use_item_num;
		}

		__setColor( app, 16777215 );

		// Ids of 299 and above draw no description; only idx == -1 produces the empty-inventory
		// message.
		if( ( idx >= 0 ) && ( idx < 299 ) ) {
			if( app.selTyp != 0 ) {
				if( japan ) {
					// Each item has two description entries: idx << 1 is the first line and the
					// next entry is the second, which passes through get_pname_chg; id 5 uses
					// entries 10 and 11.
					_drawString( item_setumei_tbl[idx << 1], ( ( game_disp_width - 640 ) / 2 ) + KEY_DIR_4 + 75, 412 );
					_drawString(get_pname_chg(app, item_setumei_tbl[(idx << 1) + 1]), ((game_disp_width - 640) / 2) + KEY_DIR_4 + 75, 444);
				} else {
					_drawString( e_item_setumei_tbl[idx << 1], ( ( game_disp_width - 640 ) / 2 ) + KEY_DIR_4 + 75, 412 );
					_drawString(get_pname_chg(app, e_item_setumei_tbl[(idx << 1) + 1]), ((game_disp_width - 640) / 2) + KEY_DIR_4 + 75, 444);
				}

				// Bit 1 selects wep_str_tbl, offset by KEY_DIR_ANA_ALL3. Bit 4 selects
				// amr_def_tbl, offset by 144, so id 150 reads amr_def_tbl[6]. If both bits are
				// set, bit 1 wins.
				if( ( item_dat_tbl[idx][0] & 1 ) != 0 ) {
					draw_ptn( app, 160, ( ( ( game_disp_width - 640 ) / 2 ) + KEY_DIR_4 ) + 527, 436 );
					draw_kazu( app, wep_str_tbl[idx - KEY_DIR_ANA_ALL3], 1, ( ( ( game_disp_width - 640 ) / 2 ) + 620 ), 436 );
					draw_ptn_size( app, 10, ( ( ( game_disp_width - 640 ) / 2 ) + 620 ) - KEY_DIR_17 - 1, 436, 92 );
				} else if( ( item_dat_tbl[idx][0] & 4 ) != 0 ) {
					draw_ptn( app, 161, ( ( ( game_disp_width - 640 ) / 2 ) + KEY_DIR_4 ) + 527, 436 );
					draw_kazu( app, amr_def_tbl[idx - 144], 1, ( ( ( game_disp_width - 640 ) / 2 ) + 620 ), 436 );
					draw_ptn_size( app, 10, ( ( ( game_disp_width - 640 ) / 2 ) + 620 ) - KEY_DIR_17 - 1, 436, 92 );
				}
			} else if( japan ) {
				drawStringCenter( "どの種類のアイテムを閲覧するか選択して下さい", ( game_disp_width / 2 ), 428 );
			} else {
				drawStringCenter( "Select a category to view.", ( game_disp_width / 2 ), 428 );
			}
		} else if( idx == -1 ) {
			if( japan ) {
				drawStringCenter( "なにも所持していません", (game_disp_width / 2), 428 );
			} else {
				drawStringCenter( "No inventory!", (game_disp_width / 2), 428 );
			}
		}

		// The swap prompt appears only in mode 0; item_chg_flg 1 uses the source wording and any
		// other nonzero value the destination wording.
		if( ( app.item_chg_flg != 0 ) && ( mode == 0 ) ) {
			if( japan ) {
				tmp	= "先";
			} else {
				tmp = "to.";
			}
			if( app.item_chg_flg == 1 ) {
				if( japan ) {
					tmp = "元";
				} else {
					tmp = "from.";
				}
			}
			window_draw( app, ( ( game_disp_width - 640 ) / 2 ) + 159, 0, 322, KEY_DIR_SC_UP, 128 );
			__setColor( app, 16777215 );


			if( japan ) {
				tmp2	= string.Format( "入れ替え{0}を選んで下さい", tmp );
			} else {
				tmp2	= string.Format( "Select a space to move {0}", tmp );
			}
			drawStringCenter( tmp2, game_disp_width / 2, 10 );
		}

		// There are four list variants. With the button bit set, both index arguments are -1. In
		// swap mode, itemIdx and item_chg_sel are passed and a drag area is set. With selTyp 0,
		// KEY_DIR_14 is the last argument. Otherwise itemIdx is passed and a drag area is set.
		// itemIdxSta goes by ref.
		if( ( app.mnuFlg & SYS_KEY_BUTTON_ON ) != 0 ) {
			if( japan ) {
				item_list_draw( app, ( ( ( game_disp_width - 640 ) / 2 ) + 51 ), 163, 266, 74, 272, 79, app.have_item_list, item_nam_tbl, ref app.itemIdxSta, 6, app.have_item_list_max, 2, -1, -1, 0, -1 );
			} else {
				item_list_draw( app, ( ( ( game_disp_width - 640 ) / 2 ) + 51 ), 163, 266, 74, 272, 79, app.have_item_list, e_item_nam_tbl, ref app.itemIdxSta, 6, app.have_item_list_max, 2, -1, -1, 0, -1 );
			}
		} else if( ( app.item_chg_flg != 0 ) && ( mode == 0 ) ) {
			drag_area_set( 0, ( ( game_disp_width - 640 ) / 2 ) + 51, 113, 544, 337, key_area_tbl, 0, KEY_DIR_ANA_ALL );

			if( japan ) {
				item_list_draw( app, ( ( ( game_disp_width - 640 ) / 2 ) + 51 ), 163, 266, 74, 272, 79, app.have_item_list, item_nam_tbl, ref app.itemIdxSta, 6, app.have_item_list_max, 2, app.itemIdx, app.item_chg_sel, 0, -1 );
			} else {
				item_list_draw( app, ( ( ( game_disp_width - 640 ) / 2 ) + 51 ), 163, 266, 74, 272, 79, app.have_item_list, e_item_nam_tbl, ref app.itemIdxSta, 6, app.have_item_list_max, 2, app.itemIdx, app.item_chg_sel, 0, -1 );
			}
		} else if( app.selTyp == 0 ) {
			if( japan ) {
				item_list_draw( app, ( ( ( game_disp_width - 640 ) / 2 ) + 51 ), 163, 266, 74, 272, 79, app.have_item_list, item_nam_tbl, ref app.itemIdxSta, 6, app.have_item_list_max, 2, -1, -1, 0, KEY_DIR_14 );
			} else {
				item_list_draw( app, ( ( ( game_disp_width - 640 ) / 2 ) + 51 ), 163, 266, 74, 272, 79, app.have_item_list, e_item_nam_tbl, ref app.itemIdxSta, 6, app.have_item_list_max, 2, -1, -1, 0, KEY_DIR_14 );
			}
		} else {
			drag_area_set( 0, ( ( game_disp_width - 640 ) / 2 ) + 51, 113, 544, 337, key_area_tbl, 0, KEY_DIR_ANA_ALL );
			if( japan ) {
				item_list_draw( app, ( ( ( game_disp_width - 640 ) / 2 ) + 51 ), 163, 266, 74, 272, 79, app.have_item_list, item_nam_tbl, ref app.itemIdxSta, 6, app.have_item_list_max, 2, app.itemIdx, -1, 0, -1 );
			} else {
				item_list_draw( app, ( ( ( game_disp_width - 640 ) / 2 ) + 51 ), 163, 266, 74, 272, 79, app.have_item_list, e_item_nam_tbl, ref app.itemIdxSta, 6, app.have_item_list_max, 2, app.itemIdx, -1, 0, -1 );
			}
		}

		// The bar is drawn after the list, so it uses itemIdxSta as item_list_draw left it.
		draw_item_bar_sub( app, ( ( ( game_disp_width - 640 ) / 2 ) + 2 ) + 612, 185, app.itemIdxSta, 3, app.have_item_list_max, 2, 170 );
	}
}
