/*
 * Runs the field-step logic for the game object `app`. encounter_chk decides on each eligible step
 * whether a battle starts: it picks a monster group from the table row for the player's cell and
 * stores it in scr_hensu[519], then updates step counters that depend on equipment. map_name_chk
 * arms a map-name banner, and map_name_ctrl moves it through phases 1, 2, 3 and back to 0, calling
 * map_name_draw on each active frame. map_chr_img_set loads up to three monster images for a map.
 * The have_item and have_skill functions keep lists of owned items and skills in scr_hensu, and
 * item_list_make filters them into have_item_list for one item group.
 */
using System;
using UnityEngine;

public partial class gameSystem {
	/// <summary>
	/// Rolls only when no message is waiting, the player is not moving, the map allows enemies and
	/// scr_flg[KEY_DIR_24] is below 2. A chosen group sets saki_no, which also stops the
	/// scr_hensu[645] countdown at the end of the method.
	/// </summary>
	private void encounter_chk( GameLib app ) {
		int i;
		int j;
		int tmp;
		int tmp2 = 0;
		int tmp3;
		int c = 0;
		int x = 0;
		int state_p = 0;
		int saki_no = 0;
		
		i = 0;
		if( app.scr_msg_wait == 0 && app.chr_mov_flg == 0 ) {
			Update_Counter( app, 648, 1 );
		}
		if( x == 9999 ) {
			x = 1;
		} else {
			x = 0;
		}
		// On map 0 (scr_hensu[267] == 0) the tile is not read, so state_p stays 0.
		if( app.scr_hensu[267] != 0 ) {
			state_p = app.map_data[app.gchr_x[0] / KEY_DIR_7][app.gchr_y[0] / KEY_DIR_7] & 0xFF;
		}
		// Checks run when the map's MyukaRanges low bound is -1, or when the tile lies outside the
		// pair. With the pair [10,20], tile 15 skips all encounter logic and tile 21 allows it.
		if( MyukaRanges[(int)map_png_tbl[app.scr_hensu[267]][0]][0] == -1 || state_p < MyukaRanges[(int)map_png_tbl[app.scr_hensu[267]][0]][0] || state_p > MyukaRanges[(int)map_png_tbl[app.scr_hensu[267]][0]][1] ) {
			if( tmp2 == 0 && app.scr_msg_wait == 0 && app.chr_mov_flg == 0 && app.map_emy_flg != 0 && app.scr_flg[KEY_DIR_24] < 2 && x == 0 ) {
				app.enco_chk_flg = 1;
				// A nonnegative index means a character stands on the player's spot, and c = 1
				// then blocks the encounter.
				i = chr_idx_search( app, 0, app.gchr_x[0], app.gchr_y[0], 4 );
				if( i >= 0 ) {
					c = 1;
				}
				if( c == 0 ) {
					i = app.gchr_x[0] / app.map_cel_size;
					tmp3 = app.gchr_y[0] / app.map_cel_size;
					// A negative enemy-area cell on any map but 0 also blocks the encounter (c =
					// 2).
					if( app.map_emy_data[i][tmp3] < 0 && app.scr_hensu[267] != 0 ) {
						c = 2;
					}
					// If anyone wears equipment 209, all three counters are cleared. The delay
					// then ends, scr_flg[870] == 0 forces a roll, and scr_hensu[637] drops below
					// 1, so encounter_init runs.
					if( all_ace_soubi_chk( app, 209 ) != 0 ) {
						app.scr_hensu[631] = 0;
						app.scr_flg[870] = 0;
						app.scr_hensu[637] = 0;
					}
					if( c == 0 ) {
						// While scr_hensu[631] is positive, each step only counts it down.
						if( app.scr_hensu[631] > 0 ) {
							app.scr_hensu[631]--;
						} else {
							i = 0;
							tmp3 = 0;
							// A roll happens only on the step where scr_flg[870] is exactly 0. It
							// then goes to -1 and stays there in this method, so no further roll
							// occurs until it is set again.
							if( app.scr_flg[870] == 0 ) {
								tmp3 = 1;
							}
							if( app.scr_flg[870] >= 0 ) {
								app.scr_flg[870]--;
							}
							// When this step counter reaches 0 or less, encounter_init runs before
							// the roll.
							app.scr_hensu[637]--;
							if( app.scr_hensu[637] <= 0 ) {
								encounter_init( app );
							}
							if( tmp3 != 0 ) {
								i = app.gchr_x[0] / app.map_cel_size;
								tmp3 = app.gchr_y[0] / app.map_cel_size;
								// -1 means no encounter. Each branch below either stores a group
								// or leaves -1.
								app.scr_hensu[519] = -1;
								// Both bounds are KEY_DIR_SC_DN, so this is an equality test. The
								// group row is KEY_DIR_SHARP, or the next row when the player's y
								// is below 3000 or above 6600.
								if( app.scr_hensu[267] == 0 && ( app.map_data[i][tmp3] & 0xFF ) >= KEY_DIR_SC_DN && ( app.map_data[i][tmp3] & 0xFF ) <= KEY_DIR_SC_DN ) {
									// scr_hensu[658] alternates here: an encounter sets it to 1
									// and the next roll clears it with no battle. Wearing 209
									// skips the alternation.
									if( app.scr_hensu[658] == 0 || all_ace_soubi_chk( app, 209 ) != 0 ) {
										app.scr_hensu[658] = 1;
										tmp = 0;
										if( app.gchr_y[0] < 3000 || app.gchr_y[0] > 6600 ) {
											tmp = 1;
										}
										// The modulus is Length - 1, so the row's last entry is
										// never chosen. A row of 5 entries gives j from 0 to 3.
										j = NextRandom( app ) % ( map_monster_group_tbl[KEY_DIR_SHARP + tmp].Length - 1 );
										app.scr_hensu[519] = map_monster_group_tbl[KEY_DIR_SHARP + tmp][j];
									} else {
										app.scr_hensu[658] = 0;
									}
								} else if( app.map_emy_data[i][tmp3] >= 0 ) {
									// The flag is set to 1 only when equipment 208 is worn, so the
									// every-other-roll pattern applies only with 208. Without it,
									// every roll picks a group.
									if( app.scr_hensu[658] == 0 ) {
										app.scr_hensu[658] = 0;
										if( all_ace_soubi_chk( app, 208 ) != 0 ) {
											app.scr_hensu[658] = 1;
										}
										tmp = app.map_emy_data[i][tmp3];
										j = NextRandom( app ) % ( map_monster_group_tbl[tmp].Length - 1 );
										app.scr_hensu[519] = map_monster_group_tbl[tmp][j];
									} else {
										app.scr_hensu[658] = 0;
									}
								}
								// scr_hensu[665] is set to 1 only for the enco_hosei_get call and
								// restored afterwards.
								i = app.scr_hensu[665];
								app.scr_hensu[665] = 1;
								// A positive enco_hosei_get result while scr_hensu[645] is nonzero
								// cancels the encounter, and equipment 195 also cancels it.
								if( app.scr_hensu[645] != 0 && enco_hosei_get( app ) > 0 ) {
									app.scr_hensu[519] = -1;
								}
								app.scr_hensu[665] = (short)i;
								if( all_amr_soubi_chk( app, 195 ) != 0 ) {
									app.scr_hensu[519] = -1;
								}
								// A valid group starts the battle transition: an effect and a
								// sound, soft keys cleared, and the next-position reset.
								if( app.scr_hensu[519] >= 0 ) {
									efe_set( app, 5, 6, 0, 0, 0 );
									app.map_effect_mode = 1;
									snd_req_sub( app, KEY_DIR_MOVE, 1 );
									saki_no = 1;
									app.sftKeyChg = 0;
									app.sftKeyChg2 = 0;
									ply_next_pos_init( app );
								}
							}
						}
					}
				}
			}
		}
		// Per-step upkeep that runs whether or not an encounter started.
		if( app.scr_msg_wait == 0 && app.chr_mov_flg == 0 ) {
			i = 0;
			while( i < 4 ) {
				// A negative value skips the slot. Otherwise the value indexes the per-character
				// counters below.
				tmp = app.scr_hensu[269 + i];
				if( tmp >= 0 ) {
					if( ace_soubi_chk( app, i, 210 ) != 0 ) {
						// For a slot wearing 210, the two-word counter at 668 + tmp*2 is
						// decremented. If it reaches 0 or less it is reset to 1 with no gain.
						// Otherwise the three-word value at 676 + tmp*3 grows by 1, capped at
						// 999999999. For example, a counter of 5 becomes 4 and adds 1; a counter
						// of 1 becomes 0, is reset to 1, and adds nothing.
						if( app.scr_hensu[273 + tmp] + 1 < 999 ) {
							sint_add( app, app.scr_hensu, 668 + ( tmp << 1 ), -1 );
							if( sint_get( app, app.scr_hensu, 668 + ( tmp << 1 ) ) <= 0 ) {
								sint_set( app, app.scr_hensu, 668 + ( tmp << 1 ), 1 );
							} else {
								slong_add( app, app.scr_hensu, 676 + ( tmp * 3 ), 1 );
								if( slong_get( app, app.scr_hensu, 676 + ( tmp * 3 ) ) > 999999999L ) {
									slong_set( app, app.scr_hensu, 676 + ( tmp * 3 ), 999999999L );
								}
							}
						}
					}
				}
				++i;
			}
			// Equipment 211 adds 1 gold per step.
			if( all_ace_soubi_chk( app, 211 ) != 0 ) {
				hen_gold_add( app, 1 );
			}
			// When the countdown reaches 0, an entry (0, KEY_DIR_20) is appended to eat_keep_data.
			if( app.scr_hensu[645] > 0 && saki_no == 0 ) {
				app.scr_hensu[645]--;
				if( app.scr_hensu[645] <= 0 ) {
					app.eat_keep_data[app.eat_keep_max][0] = 0;
					app.eat_keep_data[app.eat_keep_max][1] = KEY_DIR_20;
					app.eat_keep_max++;
				}
			}
		}
	}
	
	/// <summary>
	/// The banner starts only when idx changes and no cancel is pending. Otherwise the banner is
	/// hidden and the cancel flag is cleared, so one cancel suppresses one change. An idx of 0 or
	/// less hides the banner.
	/// </summary>
	private void map_name_chk( GameLib app, int idx ) {
		if( app.map_name_idx != idx && app.map_name_cancel == 0 ) {
			app.map_name_idx = idx;
			if( idx > 0 ) {
				app.map_name_pos_x = 480;
				app.map_name_pos_x2 = 0;
				app.map_disp_col = 0;
				app.map_disp_col_time = 0;
				// Places a 640-wide layout centred on game_disp_width, offset by 79.
				app.map_name_x = (short)((game_disp_width - 640) / 2 + 79);
				app.map_name_y = 226;
				app.map_name_pha = 1;
				app.map_name_cnt = KEY_DIR_11;
			} else {
				app.map_name_pha = 0;
			}
		} else {
			app.map_name_pha = 0;
			app.map_name_idx = idx;
			app.map_name_cancel = 0;
		}
	}
	
	/// <summary>
	/// Advances only while eveChrCnt &gt; 0. Phase 1 moves x by KEY_DIR_17 per frame and brightens
	/// the text. When the counter drops below KEY_DIR_4, x snaps to map_name_pos_x, the text is
	/// fully bright and map_disp_col_time is 7. Phase 2 holds until the counter is below 7. Phase 3
	/// reverses the motion until the counter is negative, then hides the banner.
	/// </summary>
	private void map_name_ctrl( GameLib app ) {
		int r;
		int g;
		int b;
		
		if( app.map_name_pha != 0 && app.eveChrCnt > 0 ) {
			if( app.map_name_pha == 1 ) {
				if( app.map_name_cnt < KEY_DIR_4 ) {
					app.map_name_x = (short)app.map_name_pos_x;
					app.map_name_pha = 2;
					app.map_disp_col = KEY_DIR_3 | 255 << KEY_DIR_3 | 255 << 8 | 255;
					app.map_disp_col_time = 7;
				} else {
					app.map_name_x = (short)(app.map_name_x + KEY_DIR_17);
					app.map_name_cnt--;
					// Grey level is KEY_DIR_23 times the step, packed into the colour word with
					// shifts.
					r = g = b = KEY_DIR_23 * app.map_disp_col_time;
					app.map_disp_col = b << KEY_DIR_3 | r << KEY_DIR_3 | g << 8 | b;
					app.map_disp_col_time++;
				}
			} else if( app.map_name_pha == 2 ) {
				if( app.map_name_cnt < 7 ) {
					app.map_name_pha = 3;
				} else {
					app.map_name_cnt--;
				}
			} else if( app.map_name_pha == 3 ) {
				if( app.map_name_cnt < 0 ) {
					app.map_name_pha = 0;
					app.map_disp_col = 0;
				} else {
					app.map_name_x = (short)(app.map_name_x - KEY_DIR_17);
					app.map_name_cnt--;
					r = g = b = KEY_DIR_23 * app.map_disp_col_time;
					app.map_disp_col = b << KEY_DIR_3 | r << KEY_DIR_3 | g << 8 | b;
					app.map_disp_col_time--;
				}
			}
			// Every active frame redraws the banner and sets map_rewrite_flg.
			if( app.map_name_pha != 0 ) {
				map_name_draw( app, app.map_name_idx, app.map_name_x, 0, app.map_name_y );
				app.map_rewrite_flg = 1;
			}
		}
	}
	
	/// <summary>
	/// x is the total width of two lines built from gradation halves, centred on screen at y and y
	/// + KEY_DIR_19.
	/// </summary>
	private void map_name_draw( GameLib app, int idx, int x, int x2, int y ) {
		int i;
		String s;
		
		gradationV( app, game_disp_width / 2 - ( x >> 1 ), y, x >> 1, 1, 16777215, 16777215 );
		gradationV( app, game_disp_width / 2, y, x >> 1, 1, 16777215, 16777215 );
		gradationV( app, game_disp_width / 2 - ( x >> 1 ), y + KEY_DIR_19, x >> 1, 1, 16777215, 16777215 );
		gradationV( app, game_disp_width / 2, y + KEY_DIR_19, x >> 1, 1, 16777215, 16777215 );
		if( app.map_name_cnt >= 1 ) {
			__setColor( app, app.map_disp_col );
			setHutiColor( app, 0 );
			// Below step 7, letters are drawn in pairs from both ends. Their offsets from centre
			// are scaled by map_disp_col_time/7, so the text spreads out from the centre. For len
			// 5 at step 0, letters 0, 4, 1, 3 and then 2 are all drawn at the centre. At step 7
			// the whole string is drawn once.
			if( app.map_disp_col_time < 7 ) {
				int len;
				
				if( japan ) {
					len = map_str[idx].Length;
				} else {
					len = e_map_str[idx].Length;
				}
				for( i = 0; i < len >> 1; i++ ) {
					if( japan ) {
						s = map_str[idx].Substring( i, 1 );
					} else {
						s = e_map_str[idx].Substring( i, 1 );
					}
					drawString_sub( app,
							s,
							game_disp_width / 2 + ( i * KEY_DIR_11 - ( len - 1 ) * KEY_DIR_MOVE ) * app.map_disp_col_time / 7,
							230,
							5 );
					if( japan ) {
						s = map_str[idx].Substring( len - i - 1, 1 );
					} else {
						s = e_map_str[idx].Substring( len - i - 1, 1 );
					}
					drawString_sub( app,
							s,
							game_disp_width / 2 + ( ( len - i - 1 ) * KEY_DIR_11 - ( len - 1 ) * KEY_DIR_MOVE ) * app.map_disp_col_time / 7,
							230,
							5 );
				}
				if( ( len & 1 ) != 0 ) {
					if( japan ) {
						s = map_str[idx].Substring( len >> 1, 1 );
					} else {
						s = e_map_str[idx].Substring( len >> 1, 1 );
					}
					drawString_sub( app,
							s,
							game_disp_width / 2,
							230,
							5 );
				}
			} else {
				if( japan ) {
					drawString_sub( app, map_str[idx], game_disp_width / 2, 230, 5 );
				} else {
					drawString_sub( app, e_map_str[idx], game_disp_width / 2, 230, 5 );
				}
			}
		}
	}
	
	private void map_chr_img_free( GameLib app ) {
		image_delete( app, 0 );
		image_delete( app, 10 );
		image_delete( app, KEY_DIR_MOVE );
		image_delete( app, KEY_DIR_0 );
		image_delete( app, 14 );
	}
	
	/// <summary>
	/// Each row of map_mon_png_tbl holds triples (pattern, placement value, palette), ending at -1,
	/// with at most 6 triples. Triples are packed into 3 image slots, KEY_DIR_MOVE + j. 9999 marks
	/// an unused entry.
	/// </summary>
	private void map_chr_img_set( GameLib app, int map_num ) {
		image_ptn_set_name( app, "set",  0, null, -1, KEY_DIR_7, 128 );
		image_ptn_set_name( app, "set", 10, null, -1, KEY_DIR_8, 128 );
		int i;
		for( i = 0; i < 6; ++i ) {
			app.map_mon_put_dat[i][0] = 9999;
		}
		for( i = 0; i < 3; ++i ) {
			app.map_mon_use_img[i] = 9999;
		}
		i = 0;
		while( i / 3 < 6 && map_mon_png_tbl[map_num][i] != -1 ) {
			int ptn_num;
			int html;
			int j;
			int a;
			
			ptn_num = map_mon_png_tbl[map_num][i];
			html = map_mon_png_tbl[map_num][i + 2];
			// Palette 128 gives suffix 0; any other value gives palette + 1. The slot key is
			// pattern | suffix<<8. For example, pattern 3 with palette 2 gives key 771 and image
			// "mon3".
			if( html == 128 ) {
				a = 0;
			} else {
				a = html + 1;
			}
			for( j = 0; j < 3; j++ ) {
				// A matching key reuses the loaded slot, and an empty slot receives a new image.
				if( app.map_mon_use_img[j] == 9999 || app.map_mon_use_img[j] == ( map_mon_png_tbl[map_num][i] | a << 8 ) ) {
					break;
				}
			}
			// When all three slots hold other keys, the remaining triples are ignored.
			if( j < 3 ) {
				String png_name;
				
				// Patterns from KEY_DIR_7 upward use the "bos" images, with KEY_DIR_7 subtracted.
				if( ptn_num < KEY_DIR_7 ) {
					if( html == 128 ) {
						png_name = "mon0";
					} else {
						png_name = String.Format( "mon{0}", a );
					}
				} else {
					if( html == 128 ) {
						png_name = "bos0";
					} else {
						png_name = String.Format( "bos{0}", a );
					}
					ptn_num -= KEY_DIR_7;
				}
				if( app.map_mon_use_img[j] == 9999 ) {
					image_ptn_set_name( app,
							png_name,
							KEY_DIR_MOVE + j,
							null,
							-1,
							ptn_num,
							128 );
					app.map_mon_use_img[j] = (short)( map_mon_png_tbl[map_num][i] | a << 8 );
				}
				app.map_mon_put_dat[i / 3][0] = (short)( KEY_DIR_MOVE + j );
				app.map_mon_put_dat[i / 3][1] = map_mon_png_tbl[map_num][i + 1];
				app.map_mon_pat_tbl[j][0] = 0;
				app.map_mon_pat_tbl[j][1] = 0;
				// Frames start at the full image size. When the adjusted pattern equals KEY_DIR_7,
				// the width is split into thirds and x starts at the third frame.
				app.map_mon_pat_tbl[j][2] = (short)get_image_size( app, KEY_DIR_MOVE + j, 0 );
				app.map_mon_pat_tbl[j][3] = (short)get_image_size( app, KEY_DIR_MOVE + j, 1 );
				app.map_mon_pat_tbl[j][4] = 0;
				app.map_mon_pat_tbl[j][5] = 0;
				if( ptn_num == KEY_DIR_7 ) {
					app.map_mon_pat_tbl[j][2] /= 3;
					app.map_mon_pat_tbl[j][0] = (short)( app.map_mon_pat_tbl[j][2] << 1 );
				}
				i += 3;
			} else {
				break;
			}
		}
	}
	
	/// <summary>
	/// Rebuilds the owned-item list, with its count at scr_hensu[1141] and entries from 1142. It
	/// first adds owned items 0 to 264 whose item_dat_tbl flags match mask 176. It then adds set
	/// flags from scr_flg[500], numbered from 265.
	/// </summary>
	private void have_item_list_init( GameLib app ) {
		int i;
		int cnt;
		
		app.scr_hensu[1141] = (short)( cnt = 0 );
		i = 0;
		for( ; i < 265; ++i ) {
			if( app.scr_flg[560 + i] != 0 && ( item_dat_tbl[i][0] & 176 ) != 0 ) {
				app.scr_hensu[1142 + cnt] = (short)i;
				app.scr_hensu[1141]++;
				cnt++;
			}
		}
		i = 0;
		while( i < KEY_DIR_21 ) {
			if( app.scr_flg[500 + i] != 0 ) {
				app.scr_hensu[1142 + cnt] = (short)( i + 265 );
				app.scr_hensu[1141]++;
				cnt++;
			}
			++i;
		}
	}
	
	/// <summary>
	/// Linear search that returns 1 if item_no is in the list, else 0.
	/// </summary>
	private int have_item_list_chk( GameLib app, int item_no ) {
		int i;
		int ret;
		
		ret = 0;
		for( i = 0; i < app.scr_hensu[1141]; i++ ) {
			if( app.scr_hensu[1142 + i] == item_no ) {
				ret = 1;
				break;
			}
		}
		return ret;
	}
	
	private void have_item_list_add( GameLib app, int item_no ) {
		// The list holds at most 147 entries. Additions past that are silently dropped.
		if( app.scr_hensu[1141] < 147 ) {
			int item_idx;
			
			item_idx = app.scr_hensu[1141];
			app.scr_hensu[1142 + item_idx] = (short)item_no;
			app.scr_hensu[1141]++;
		}
	}
	
	/// <summary>
	/// Compacts the list in order, dropping entries whose ownership flag is no longer positive.
	/// </summary>
	private void have_item_list_reset( GameLib app ) {
		int i;
		int cnt;
		int flg;
		short[] work = new short[147];
		
		cnt = 0;
		for( i = 0; i < app.scr_hensu[1141]; i++ ) {
			if( app.scr_hensu[1142 + i] < KEY_DIR_ANA_ALL3 ) {
				flg = app.scr_flg[560 + app.scr_hensu[1142 + i]];
			} else {
				flg = app.scr_flg[500 + ( app.scr_hensu[1142 + i] - 265 )];
			}
			if( flg > 0 ) {
				work[cnt] = app.scr_hensu[1142 + i];
				cnt++;
			}
		}
		for( i = 0; i < cnt; i++ ) {
			app.scr_hensu[1142 + i] = work[i];
		}
		app.scr_hensu[1141] = (short)cnt;
	}
	
	/// <summary>
	/// Swaps two entries in have_item_list and in the scr_hensu list, at the positions recorded in
	/// have_item_list_idx, so both stay in the same order.
	/// </summary>
	private void have_item_list_chg( GameLib app, int idx, int chg_src, int chg_dst ) {
		int tmp;
		
		tmp = app.scr_hensu[idx + app.have_item_list_idx[chg_src]];
		app.scr_hensu[idx + app.have_item_list_idx[chg_src]] = app.scr_hensu[idx + app.have_item_list_idx[chg_dst]];
		app.scr_hensu[idx + app.have_item_list_idx[chg_dst]] = (short)tmp;
		tmp = app.have_item_list[chg_src];
		app.have_item_list[chg_src] = app.have_item_list[chg_dst];
		app.have_item_list[chg_dst] = (short)tmp;
	}
	
	/// <summary>
	/// Each character has a count at 1289 + chr and entries from 1293 + chr*94. Skill i is listed
	/// when bit i+1 of the 8-word bitfield at 368 + chr*8 is set, its table type is below
	/// KEY_DIR_MOVE, and scr_hensu[330 + chr] is nonnegative.
	/// </summary>
	private void have_skill_list_init( GameLib app, int chr ) {
		int i;
		int cnt;
		int sch;
		int skl;
		int eqp;
		
		sch = app.scr_hensu[488 + chr * 3];
		skl = app.scr_hensu[489 + chr * 3];
		eqp = app.scr_hensu[490 + chr * 3];
		app.scr_hensu[1289 + chr] = (short)( cnt = 0 );
		for( i = 0; i < 94; i++ ) {
			if( sint_bit_get( app, app.scr_hensu, 368 + chr * 8, 8, i + 1 ) != 0 && 
					skill_data_tbl[i][2] < KEY_DIR_MOVE && app.scr_hensu[330 + chr] >= 0 ) {
				app.scr_hensu[1293 + cnt + chr * 94] = (short)i;
				app.scr_hensu[1289 + chr]++;
				cnt++;
			}
		}
	}
	
	/// <summary>
	/// Appends without checking for duplicates. A negative number, a full list (94 entries) or a
	/// filtered type is ignored.
	/// </summary>
	private void have_skill_list_add( GameLib app, int chr, int skill_no ) {
		if( skill_no >= 0 && app.scr_hensu[1289 + chr] < 94 &&
				skill_data_tbl[skill_no][2] < KEY_DIR_MOVE ) {
			app.scr_hensu[1293 + app.scr_hensu[1289 + chr] + chr * 94] = (short)skill_no;
			app.scr_hensu[1289 + chr]++;
		}
	}
	
	/// <summary>
	/// Rebuilds have_item_list and its max for one group. Group 0 also records list positions in
	/// have_item_list_idx, which have_item_list_chg uses. Groups 4 and 5 filter the saved list, and
	/// group -1 merges the ranges enabled in have_item_type_lock_chk. Other groups scan ownership
	/// flags between item_base_tbl[grp] and item_base_tbl[grp+1].
	/// </summary>
	private void item_list_make( GameLib app, int item_grp ) {
		int i;
		
		app.have_item_list_max = 0;
		if( item_grp == 0 ) {
			i = 0;
			for( ; i < app.scr_hensu[1141]; ++i ) {
				if( app.scr_hensu[1142 + i] >= 0 && app.scr_hensu[1142 + i] < KEY_DIR_ANA_ALL3 ) {
					app.have_item_list_idx[app.have_item_list_max] = (short)i;
					app.have_item_list[app.have_item_list_max++] = app.scr_hensu[1142 + i];
				}
			}
		} else if( item_grp == 4 ) {
			i = 0;
			for( ; i < app.scr_hensu[1141]; ++i ) {
				if( app.scr_hensu[1142 + i] >= item_base_tbl[4] && app.scr_hensu[1142 + i] < 299 ) {
					app.have_item_list[app.have_item_list_max++] = app.scr_hensu[1142 + i];
				}
			}
		} else if( item_grp == 1 ) {
			i = KEY_DIR_ANA_ALL3;
			for( ; i < 196; ++i ) {
				if( app.scr_flg[560 + i] > 0 ) {
					app.have_item_list[app.have_item_list_max++] = (short)i;
				}
			}
		} else if( item_grp == 3 ) {
			i = 196;
			for( ; i < 265; ++i ) {
				if( app.scr_flg[560 + i] > 0 ) {
					app.have_item_list[app.have_item_list_max++] = (short)i;
				}
			}
		} else if( item_grp == 5 ) {
			i = 0;
			for( ; i < app.scr_hensu[1141]; ++i ) {
				app.have_item_list[app.have_item_list_max++] = app.scr_hensu[1142 + i];
			}
		} else if( item_grp == -1 ) {
			if( app.have_item_type_lock_chk[0] != 0 ) {
				i = 0;
				for( ; i < KEY_DIR_ANA_ALL3; ++i ) {
					if( app.scr_flg[560 + i] > 0 ) {
						app.have_item_list[app.have_item_list_max++] = (short)i;
					}
				}
			}
			if( app.have_item_type_lock_chk[1] != 0 ) {
				i = KEY_DIR_ANA_ALL3;
				for( ; i < 196; ++i ) {
					if( app.scr_flg[560 + i] > 0 ) {
						app.have_item_list[app.have_item_list_max++] = (short)i;
					}
				}
			}
			if( app.have_item_type_lock_chk[2] != 0 ) {
				i = 196;
				for( ; i < 265; ++i ) {
					if( app.scr_flg[560 + i] > 0 ) {
						app.have_item_list[app.have_item_list_max++] = (short)i;
					}
				}
			}
			if( app.have_item_type_lock_chk[3] != 0 ) {
				i = 0;
				for( ; i < KEY_DIR_21; ++i ) {
					if( app.scr_flg[500 + i] != 0 ) {
						app.have_item_list[app.have_item_list_max++] = (short)( i + 265 );
					}
				}
			}
		} else {
			int s = item_base_tbl[item_grp];
			int e = item_base_tbl[item_grp + 1];
			i = s;
			for( ; i < e; ++i ) {
				if( app.scr_flg[560 + i] != 0 ) {
					app.have_item_list[app.have_item_list_max] = (short)i;
					app.have_item_list_max++;
				}
			}
		}
	}
	
	
	/// <summary>
	/// rnd is a percent chance. For idx, equipment 232 sets it to 0. When btl_esc_flg is false,
	/// enemies (idx &gt;= btl_ply_max) get 10, except for status 9. A value of 200 skips both
	/// changes and exceeds any roll from 0 to 99.
	/// </summary>
	private void btl_status_set( GameLib app, int idx, int status_idx, int rnd ) {
		if( rnd != 200 && ace_soubi_chk( app, idx, 232 ) != 0 ) {
			rnd = 0;
		}
		if( app.btl_esc_flg == false && idx >= btl_ply_max && rnd != 200 && status_idx != 9 ) {
			rnd = 10;
		}
		if( NextRandom( app ) % 100 < rnd ) {
			btl_stat_flg_set( app, idx, 1 << status_idx, 0 );
			app.attack_hit_flg = true;
		}
		// attack_hit_flg is not cleared here, so an earlier hit also triggers the weapon-138
		// effect.
		if( app.attack_hit_flg && CheckChrWeapon( app, idx, 138 ) != 0 ) {
			app.btl_chr_flg2[idx] |= 2097152;
			app.battle_efe_idx = (short)efe_req( 0, 197, 0, 0, idx + 1, 0, 0 );
			item_kouka_msg_set( app, 138, 0 );
		}
	}
	
}
