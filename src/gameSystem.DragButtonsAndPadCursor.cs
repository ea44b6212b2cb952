public partial class gameSystem {
	/*----------------------------------------------------------------------------
		ドラッグリスト用ボタン処理
	*/// ---------------------------------------------------------------------------
	int drag_button_ctrl( int drag_id ,ref int list_start,ref int list_idx,bool flick_on ){
		
		// Runs one frame of a scrollable button list. It reads the drag state from drag_ctrl, then
		// does one of three things: advances inertia, eases a snap correction toward zero, or
		// turns a live drag offset into whole-cell index steps plus a pixel remainder. Results
		// land in drag_btn_idx, drag_btn_add_idx and drag_btn_add_posx/posy, which
		// drag_button_draw_ctrl reads, so this must run before drawing. Returns -1, or loop_x when
		// drag_ctrl reports state 6.
		int drag_ret,x,y,ofsx,ofsy,loop_x;
		int ret_code = 0;
		int w,h,num,retu,gyo,addy,add_idx;
		int ret_val = -1;
		
		// An unconfigured list id returns -1 without touching any per-list state.
		if( drag_set_flg[drag_id] == 0 ){
			return	-1;
		}
		
		w = drag_btn_width[drag_id];		// 1コマ横幅
		h = drag_btn_height[drag_id];		// 1コマ縦幅
		num = drag_btn_list_all_num[drag_id];	// 合計数
		retu = drag_btn_retu[drag_id];	// 横並び数
		gyo = drag_btn_gyo[drag_id];		// 画面に何コマ表示するかの個数
				
		drag_btn_stat[drag_id] = 0;		// 状態初期化
		// drag_ctrl fills ofsx/ofsy with the raw drag offset and loop_x with the value handed back
		// to the caller on state 6.
		drag_ret = drag_ctrl( drag_id,out ofsx,out ofsy,out loop_x,flick_on );		// ドラッグコントロール

		// Leaves early when state 7 has no correction left, when every item fits on screen (num <=
		// gyo*retu) outside state 6, or when state 6 would step past the last item. drag_btn_stat
		// is already 0 here, so the drawer sees no scrolling.
		if( drag_ret == 7 && drag_btn_hoseix[drag_id] == 0 && drag_btn_hoseiy[drag_id] == 0 || 
			( num <= gyo * retu && drag_ret != 6 ) || ( drag_ret == 6 && drag_btn_idx[drag_id] + loop_x >= num ) ){
			// これ以上スクロールなし
			return -1;
		}else if( drag_ret == 7 ){
			// スクロール戻し中
			drag_ret = 0;
		}
		
		drag_btn_stat[drag_id] = drag_ret;		// ドラッグリスト状態
		add_idx = 0;
		
		// Inertia takes priority over correction and touch handling. Only one axis moves per
		// frame, and horizontal speed wins if both are set.
		if( drag_btn_spdx[drag_id] != 0 || drag_btn_spdy[drag_id] != 0 ){
			// 慣性移動中
			if( drag_btn_spdx[drag_id] != 0 ){
				// 横移動
				
				// 横加速計算
				drag_btn_addx[drag_id] += drag_btn_spdx[drag_id];
				
				// 減速計算
				if( drag_btn_spdx[drag_id] > 0 ){
					// Speed moves 5 toward zero each frame, so a flick speed of 40 adds 40, 35, 30
					// and so on to addx until its magnitude drops under 10.
					drag_btn_spdx[drag_id] -= 5;
				}else if( drag_btn_spdx[drag_id] < 0 ){
					drag_btn_spdx[drag_id] += 5;
				}
				
				ofsx = drag_btn_addx[drag_id];		// オフセット計算
				
				// Integer division truncates toward zero and % keeps the dividend's sign. With
				// w=100 and x=-250 the index gains 2, the remainder 50 is not over w/2, and hoseix
				// becomes -50. With x=-270 the remainder 70 is over 50, so the index gains 3 and x
				// becomes 100+(-70)=30.
				if( drag_btn_spdx[drag_id] < 10 && drag_btn_spdx[drag_id] > -10 ){
					// 強制スクロール開始
					drag_btn_addx[drag_id] = 0;
					x = ofsx;			// 一時退避
					ofsx = 0;
					
					if( x < 0 && drag_btn_idx[drag_id] < num - gyo ){
						// 左に戻す
						drag_btn_idx[drag_id] += ( x * -1 / w );
						// num - gyo is the last start index that still fills gyo cells. Clamping
						// there drops the remainder, so no correction phase follows.
						if( drag_btn_idx[drag_id] > num - gyo ){
							// 端は突き抜けない
							drag_btn_idx[drag_id] = num - gyo;
						}else{
							if( ( x * -1 % w ) > ( w / 2 ) ){
								// ほぼ半分ならスクロール位置右に1つページをスライド
								drag_btn_idx[drag_id]++;
								x = w + ( x % w );
								// The remainder is positive here, so it is walked back toward zero
								// with a negative step.
								drag_btn_hosei_addx[drag_id] = -10;	// 補正加算値
							}else{
								drag_btn_hosei_addx[drag_id] = 10;	// 補正加算値
							}
							// hoseix holds the leftover pixels and hosei_addx the step with the
							// opposite sign; the correction branch below applies them on later
							// frames.
							drag_btn_hoseix[drag_id] = x % w;
							ofsx = drag_btn_hoseix[drag_id];
							ret_code = 1;
						}
					}else if( x > 0 && drag_btn_idx[drag_id] > 0 ){
						// 右に戻す
						drag_btn_idx[drag_id] += ( x * -1 / w ) - 1;
						x = ( x % w ) - w;
						if( drag_btn_idx[drag_id] < 0 ){
							// 端は突き抜けない
							drag_btn_idx[drag_id] = 0;
						}else{
							if( ( x * -1 % w ) > ( w / 2 ) ){
								// ほぼ半分ならスクロール位置右に1つページをスライド
								drag_btn_idx[drag_id]++;
								x = w + ( x % w );
								drag_btn_hosei_addx[drag_id] = -10;	// 補正加算値
							}else{
								drag_btn_hosei_addx[drag_id] = 10;	// 補正加算値
							}
							drag_btn_hoseix[drag_id] = x % w;
							ofsx = drag_btn_hoseix[drag_id];
							ret_code = 1;
						}
					}
				}else{
					// 移動中
					ret_code = 1;
				}
			}else{
				// 縦移動

				// 縦加速計算
				drag_btn_addy[drag_id] += drag_btn_spdy[drag_id];
				
				// 減速計算
				if( drag_btn_spdy[drag_id] > 0 ){
					drag_btn_spdy[drag_id] -= 5;
				}else if( drag_btn_spdy[drag_id] < 0 ){
					drag_btn_spdy[drag_id] += 5;
				}
				
				ofsy = drag_btn_addy[drag_id];		// オフセット計算
				
				// Vertical inertia stops once |spdy| is under 5, not 10, and moves the index by
				// whole rows of retu cells. With h=100, retu=3 and y=-250 the index advances 2
				// rows, which is 6 cells.
				if( drag_btn_spdy[drag_id] < 5 && drag_btn_spdy[drag_id] > -5 ){
					// 強制スクロール終了
					drag_btn_addy[drag_id] = 0;
					y = ofsy;			// 一時退避
					ofsy = 0;
					
					if( y < 0 && drag_btn_idx[drag_id] < num - gyo * retu ){
						// 上に戻す
						drag_btn_idx[drag_id] += ( y * -1 / h ) * retu;
						if( drag_btn_idx[drag_id] > num - gyo * retu ){
							// 端は突き抜けない
							drag_btn_idx[drag_id] = num - gyo * retu;
						}else{
							if( ( y * -1 % h ) > ( h / 2 ) ){
								// ほぼ半分ならスクロール位置下に1つページをスライド
								drag_btn_idx[drag_id] += retu;
								y = h + ( y % h );
								// Vertical inertia corrections step by 5 pixels per frame, while
								// touch corrections further down use 10.
								drag_btn_hosei_addy[drag_id] = -5;	// 補正加算値
							}else{
								drag_btn_hosei_addy[drag_id] = 5;	// 補正加算値
							}
							drag_btn_hoseiy[drag_id] = y % h;
							ofsy = drag_btn_hoseiy[drag_id];
						}
						// Unlike the horizontal branch, ret_code is set even when the index was
						// clamped at the end.
						ret_code = 1;
					}else if( y > 0 && drag_btn_idx[drag_id] > 0 ){
						// 下に戻す
						drag_btn_idx[drag_id] += ( y * -1 / h ) * retu - retu;
						y = ( y % h ) - h;
						if( drag_btn_idx[drag_id] < 0 ){
							// 端は突き抜けない
							drag_btn_idx[drag_id] = 0;
						}else{
							if( ( y * -1 % h ) > ( h / 2 ) ){
								// ほぼ半分ならスクロール位置上に1つページをスライド
								drag_btn_idx[drag_id] += retu;
								y = h + ( y % h );
								drag_btn_hosei_addy[drag_id] = -5;	// 補正加算値
							}else{
								drag_btn_hosei_addy[drag_id] = 5;	// 補正加算値
							}
							drag_btn_hoseiy[drag_id] = y % h;
							ofsy = drag_btn_hoseiy[drag_id];
						}
						ret_code = 1;
					}
				}else{
					// 移動中
					ret_code = 1;
				}
			}
		}else if( drag_btn_hoseix[drag_id] != 0 || drag_btn_hoseiy[drag_id] != 0 ){
			// 補正移動中
			if( drag_btn_hoseix[drag_id] != 0 ){
				// 横に補正移動中
				drag_btn_hoseix[drag_id] += drag_btn_hosei_addx[drag_id];
				// Correction ends when the magnitude falls under 10 or reaches a full cell. From
				// -50 with step +10 the values are -40, -30, -20, -10, then 0, which stops it.
				loop_x = drag_btn_hoseix[drag_id];
				if( loop_x < 0 )	{loop_x *= -1;}
				if( loop_x < 10 || loop_x >= w ){
					drag_btn_hoseix[drag_id] = 0;
					drag_btn_hosei_addx[drag_id] = 0;
				}
				ofsx = drag_btn_hoseix[drag_id];
				ret_code = 1;
			}
			if( drag_btn_hoseiy[drag_id] != 0 ){
				// 縦に補正移動中
				drag_btn_hoseiy[drag_id] += drag_btn_hosei_addy[drag_id];
				loop_x = drag_btn_hoseiy[drag_id];
				if( loop_x < 0 )	{loop_x *= -1;}
				if( loop_x < 10 || loop_x >= h ){
					drag_btn_hoseiy[drag_id] = 0;
					drag_btn_hosei_addy[drag_id] = 0;
				}
				ofsy = drag_btn_hoseiy[drag_id];
				ret_code = 1;
			}
		}else if( drag_ret == 0 || ( drag_ret >= 2 && drag_ret <= 5 ) ){
			// タッチ中
			if( ofsx != 0 || ofsy != 0 ){
				x = ofsx;			// 一時退避
				y = ofsy;			// 一時退避
				ofsx = 0;
				ofsy = 0;
								
				if( drag_btn_mode[drag_id] == 0 ){
					// 左右スクロール
					if( x < 0 && drag_btn_idx[drag_id] < num - gyo ){
						// 左に戻す
						drag_btn_idx[drag_id] += ( x * -1 / w );
						if( drag_btn_idx[drag_id] > num - gyo ){
							// 端は突き抜けない
							drag_btn_idx[drag_id] = num - gyo;
						}else{
							if( ( x * -1 % w ) > ( w / 2 ) ){
								// ほぼ半分ならスクロール位置右に1つページをスライド
								drag_btn_idx[drag_id]++;
								x = w + ( x % w );
								drag_btn_hosei_addx[drag_id] = -10;	// 補正加算値
							}else{
								drag_btn_hosei_addx[drag_id] = 10;	// 補正加算値
							}
							drag_btn_hoseix[drag_id] = x % w;
							ofsx = drag_btn_hoseix[drag_id];
							ret_code = 1;
						}
					}else if( x > 0 && drag_btn_idx[drag_id] > 0 ){
						// 右に戻す
						drag_btn_idx[drag_id] += ( x * -1 / w ) - 1;
						x = ( x % w ) - w;
						if( drag_btn_idx[drag_id] < 0 ){
							// 端は突き抜けない
							drag_btn_idx[drag_id] = 0;
						}else{
							if( ( x * -1 % w ) > ( w / 2 ) ){
								// ほぼ半分ならスクロール位置右に1つページをスライド
								drag_btn_idx[drag_id]++;
								x = w + ( x % w );
								drag_btn_hosei_addx[drag_id] = -10;	// 補正加算値
							}else{
								drag_btn_hosei_addx[drag_id] = 10;	// 補正加算値
							}
							drag_btn_hoseix[drag_id] = x % w;
							ofsx = drag_btn_hoseix[drag_id];
							ret_code = 1;
						}
					}
				}else{
					// 上下スクロール
					if( y < 0 && drag_btn_idx[drag_id] < num - gyo * retu ){
						// 上に戻す
						drag_btn_idx[drag_id] += ( y * -1 / h ) * retu;
						if( drag_btn_idx[drag_id] > num - gyo * retu ){
							// 端は突き抜けない
							drag_btn_idx[drag_id] = num - gyo * retu;
						}else{
							if( ( y * -1 % h ) > ( h / 2 ) ){
								// ほぼ半分ならスクロール位置下に1つページをスライド
								drag_btn_idx[drag_id] += retu;
								y = h + ( y % h );
								drag_btn_hosei_addy[drag_id] = -10;	// 補正加算値
							}else{
								drag_btn_hosei_addy[drag_id] = 10;	// 補正加算値
							}
							drag_btn_hoseiy[drag_id] = y % h;
							ofsy = drag_btn_hoseiy[drag_id];
							ret_code = 1;
						}
					}else if( y > 0 && drag_btn_idx[drag_id] > 0 ){
						// 下に戻す
						drag_btn_idx[drag_id] += ( y * -1 / h ) * retu - retu;
						y = ( y % h ) - h;
						if( drag_btn_idx[drag_id] < 0 ){
							// 端は突き抜けない
							drag_btn_idx[drag_id] = 0;
						}else{
							if( ( y * -1 % h ) > ( h / 2 ) ){
								// ほぼ半分ならスクロール位置上に1つページをスライド
								drag_btn_idx[drag_id] += retu;
								y = h + ( y % h );
								drag_btn_hosei_addy[drag_id] = -10;	// 補正加算値
							}else{
								drag_btn_hosei_addy[drag_id] = 10;	// 補正加算値
							}
							drag_btn_hoseiy[drag_id] = y % h;
							ofsy = drag_btn_hoseiy[drag_id];
							ret_code = 1;
						}
					}
				}
			}
		}else if( drag_ret == 1 ){
			// 指を離した
			ret_code = 2;
		}else if( drag_ret == 6 ){
			// loop_x from drag_ctrl becomes the return value; every other path returns -1.
			ret_val = loop_x;
		}
				
		// Splits whatever offset remains into add_idx, which counts cells not committed to
		// drag_btn_idx, and a pixel offset smaller than one cell. Both ends are clamped.
		if( ret_code != 0 ){
			x = ofsx;			// 一時退避
			y = ofsy;			// 一時退避
			
			if( drag_btn_mode[drag_id] == 0 ){
				if( ofsx < 0 ){
					// 左に戻す
					add_idx = ( ofsx * -1 / w );
					ofsx = ofsx % w;
					if( drag_btn_idx[drag_id] + add_idx >= num - gyo ){
						// 端は突き抜けない
						ofsx = 0;
						drag_btn_idx[drag_id] = num - gyo;
						add_idx = 0;
						// On release (ret_code 2) at an end, the dragged distance is folded into
						// drag_start_x/y, so the next drag measures from the clamped position.
						if( ret_code == 2 ){
							// スクロール値を現在地に反映
							drag_start_x[drag_id] = x + drag_start_x[drag_id];
							drag_start_y[drag_id] = y + drag_start_y[drag_id];
						}
					}
				}else if( ofsx > 0 ){
					// 右に戻す
					add_idx = ( ofsx * -1 / w ) - 1;
					ofsx = ( ofsx % w ) - w;

					if( drag_btn_idx[drag_id] + add_idx < 0 ){
						// 端は突き抜けない
						ofsx = 0;
						drag_btn_idx[drag_id] = 0;
						add_idx = 0;
						if( ret_code == 2 ){
							// スクロール値を現在地に反映
							drag_start_x[drag_id] = x + drag_start_x[drag_id];
							drag_start_y[drag_id] = y + drag_start_y[drag_id];
						}
					}
				}
			}else{
				if( ofsy < 0 ){
					// 上に戻す
					add_idx = ( ofsy * -1 / h ) * retu;
					ofsy = ofsy % h;
					// Rounds the item count up to whole rows so a last partial row can scroll
					// fully into view. For example, num=10 and retu=3 give 12.
					addy = ( ( num + ( retu - 1 ) ) / retu ) * retu;
					if( drag_btn_idx[drag_id] + add_idx >= addy - gyo * retu ){
						// 端は突き抜けない
						ofsy = 0;
						drag_btn_idx[drag_id] = addy - gyo * retu;
						add_idx = 0;
						if( ret_code == 2 ){
							// スクロール値を現在地に反映
							drag_start_x[drag_id] = x + drag_start_x[drag_id];
							drag_start_y[drag_id] = y + drag_start_y[drag_id];
						}
					}
				}else if( ofsy > 0 ){
					// 下に戻す
					add_idx = ( ofsy * -1 / h ) * retu - retu;
					ofsy = ( ofsy % h ) - h;
					if( drag_btn_idx[drag_id] + add_idx < 0 ){
						// 端は突き抜けない
						ofsy = 0;
						drag_btn_idx[drag_id] = 0;
						add_idx = 0;
						if( ret_code == 2 ){
							// スクロール値を現在地に反映
							drag_start_x[drag_id] = x + drag_start_x[drag_id];
							drag_start_y[drag_id] = y + drag_start_y[drag_id];
						}
					}
				}
			}
		}
		
		// list_start always receives the committed index. The pending add_idx is kept separately
		// for drawing.
		list_start = drag_btn_idx[drag_id];
		// list_idx is pulled into the visible window only while at rest, which keeps a selected
		// cell on screen.
		if( ofsx == 0 && ofsy == 0 ){
			// スクロール停止中
			if( list_idx < list_start + add_idx ){
				// リストが上に出ている時は調整
				list_idx = list_start + add_idx + ( list_idx % retu );
			}else if( list_idx >= list_start + add_idx + gyo * retu ){
				// リストが下に出ている時は調整
				list_idx = list_idx - ( ( list_idx - ( list_start + add_idx + gyo * retu ) ) / retu + 1 ) * retu;
			}
		}
		
		// These three values are the only outputs drag_button_draw_ctrl reads from this frame.
		drag_btn_add_idx[drag_id] = add_idx;
		drag_btn_add_posx[drag_id] = ofsx;
		drag_btn_add_posy[drag_id] = ofsy;
		
		return ret_val;
	}
		
	/*----------------------------------------------------------------------------
		ドラッグリスト用ボタン処理 描画用
	*/// ---------------------------------------------------------------------------
	int drag_button_draw_ctrl( int drag_id,ref int x,ref int y,ref int list_start ){
		
		// Applies the offsets stored by the last drag_button_ctrl call to a caller's draw
		// position. Returns 1 after shifting x/y and setting list_start to the committed plus
		// pending index. Returns 0 with the ref arguments untouched when nothing is scrolling.
		int idx,num,retu,gyo;
		int ofsx,ofsy;
		int add_count;	
		GameLib lpWork = gameLibWork;

		// An unconfigured list id draws without any offset.
		if( drag_set_flg[drag_id] == 0 ){
			return	0;
		}
		
		num = drag_btn_list_all_num[drag_id];	// 合計数
		retu = drag_btn_retu[drag_id];	// 横並び数
		gyo = drag_btn_gyo[drag_id];		// 画面に何コマ表示するかの個数
		
		idx = drag_btn_idx[drag_id];		// 現在のスクロール地
		idx += drag_btn_add_idx[drag_id];	// スクロール補正を加算

		if( drag_btn_mode[drag_id] == 0 ){
			add_count = gyo;		// 従来の描画個数
			if( drag_btn_add_posx[drag_id] != 0 || drag_btn_add_posy[drag_id] != 0 || drag_btn_hoseix[drag_id] != 0 || drag_btn_hoseiy[drag_id] != 0 || drag_btn_spdx[drag_id] != 0 || drag_btn_spdy[drag_id] != 0 ){
				// 表示位置調整中なら+1をプラス
				add_count++;
			}
		}else{
			add_count = gyo * retu;		// 従来の描画個数
			if( drag_btn_add_posx[drag_id] != 0 || drag_btn_add_posy[drag_id] != 0 || drag_btn_hoseix[drag_id] != 0 || drag_btn_hoseiy[drag_id] != 0 || drag_btn_spdx[drag_id] != 0 || drag_btn_spdy[drag_id] != 0 ){
				// 表示位置調整中なら+retu：横並び数をプラス
				add_count += retu;
			}
		}
		ofsx = ofsy = 0;
		// An offset applies only while the state is 1 or inertia or a correction is active, and
		// only on the axis chosen by drag_btn_mode.
		if( drag_btn_stat[drag_id] == 1 || drag_btn_spdx[drag_id] != 0 || drag_btn_spdy[drag_id] != 0 || 
			drag_btn_hoseix[drag_id] != 0 || drag_btn_hoseiy[drag_id] != 0 ){
			if( drag_btn_mode[drag_id] == 0 ){
				ofsx = drag_btn_add_posx[drag_id];	// 画面X座標オフセット
			}else{
				ofsy = drag_btn_add_posy[drag_id];	// 画面Y座標オフセット
			}
		}
		
		if( ofsx != 0 || ofsy != 0 || drag_btn_stat[drag_id] == 1 ){
			x = (int)( x + ofsx );
			y = (int)( y + ofsy );
			// Unlike drag_button_ctrl's result, this list_start includes the pending add_idx.
			list_start = drag_btn_idx[drag_id] + drag_btn_add_idx[drag_id];
			return 1;
		}
		return	0;
	}
	/// <summary>
	/// Detects a flick that starts inside the rectangle from st_x to st_x+st_wh and from st_y to
	/// st_y+st_ht, using per-key slots indexed by key_idx - KEY_DIR_ANA_ALL. Returns -1 for no
	/// flick, 0 or 2 for horizontal, and 1 or 3 for vertical.
	/// </summary>
	public	int flick_chk( int key_idx,int x,int y,int wh,int ht,int st_x,int st_y,int st_wh,int st_ht ){
	
		int wk = (int)( key_idx - KEY_DIR_ANA_ALL ) ;
		int work,work2,wait,flick;
		int ret = -1;
		
		// flick_end_flg is set again only on a release that was actually measured, flick or not.
		flick_end_flg = 0;
		
		// Any DEF_KEY_MOVE bit in joy cancels tracking for this slot.
		if( (gameLibWork.joy & DEF_KEY_MOVE) != 0 ){
			// ホールドアウト
			flick_start_x[wk] = -1;
			flick_start_y[wk] = -1;
			flick_time[wk] = 0;
			return	-1;
		}
	
		if( touch_pos_x[0] != -1 ){
			// タッチしている
			work = touch_pos_x[0]; 
			work2 =  touch_pos_y[0];
			// Only x is shifted by screen_ofx for the hit test. The stored start is the raw touch
			// position, which is compared with the raw last_touch_pos on release.
			if( ( (int)(work - screen_ofx) > st_x) && ( (int)(work - screen_ofx) < (st_x + st_wh)) && (work2 > st_y) && (work2 < (st_y + st_ht)) ){
				
				// The start point is captured on the first frame inside, and flick_time stays at 1
				// while the finger remains inside.
				if( flick_time[wk] == 0 ){
					flick_start_x[wk] = work;
					flick_start_y[wk] = work2;
				}
				flick_time[wk] = 1;
			}else{
				// Once the finger is outside, the counter climbs and caps at 10. A release counts
				// only while it is still below 10.
				if( flick_time[wk] < 10 ){
					flick_time[wk]++;
				}
			}
		}else{
			// 指を離した
			if( flick_start_x[wk] >= 0 ){
				if( flick_time[wk] < 10 && last_touch_pos_x[0] != -1 ){
					wait = flick_start_x[wk] - last_touch_pos_x[0];
					if( wait < 0 )	{wait = wait * -1;}
					flick = flick_start_y[wk] - last_touch_pos_y[0];
					if( flick < 0 )	{flick = flick * -1;}
				
					// KEY_DIR_7 is used as the distance threshold on either axis. The larger
					// distance decides the axis, and a tie goes horizontal.
					if( wait > KEY_DIR_7 || flick > KEY_DIR_7 ){
						if( wait >= flick ){
							// 横フリック
							ret = 2;
							// The result is 0 when the release x is greater than the start x,
							// otherwise 2.
							if( flick_start_x[wk] - last_touch_pos_x[0] < 0 ){
								// LEFT
								ret = 0;
							}
						}else{
							// 縦フリック
							ret = 1;
							// The result is 3 when the release y is greater than the start y,
							// otherwise 1.
							if( flick_start_y[wk] - last_touch_pos_y[0] < 0 ){
								// UP
								ret = 3;
							}
						}
					}
					flick_end_flg = 1;
				}
			}
		
			// Slots reset on every release, so each flick needs a fresh touch.
			flick_start_x[wk] = -1;
			flick_start_y[wk] = -1;
			flick_time[wk] = 0;
		}
		return ret;
	}
	
	/*----------------------------------------------------------------------------
		キーバッファクリア
	*/// ---------------------------------------------------------------------------
	void	 key_buf_clear(){
		// Returns all key, analog and touch input state to idle. The off buffers use -1 and button
		// slots use -1 to mean unset.
		int i,k;
		int	j;
		
		gameLibWork.analog_key_dir_flg = 0;
		gameLibWork.analog_key_dir_flg_old = 0;
		gameLibWork.analog_key_dir_idx_old = 0;
		sys_key_old_cnt = 0;
		sys_key_old_cnt_w = 0;
		
		touch_ctrl_init();		// タッチ情報初期化

		sys_on_key_buff[0] = 0;
		sys_off_key_buff[0] = -1;
		sys_on_key_buff[1] = 0;
		sys_off_key_buff[1] = -1;
		last_sys_key_buff[0] = 0;
		last_sys_key_buff[1] = 0;
		sys_key_buff_idx = 0;
		
		for( j = 0;j < KEY_ALL_WORK_IDX;j++ ){
			for( i = 0;i < 8;i++ ){
				// Clears eight slots per work index. The KEY_DIR_MOVE slot is cleared separately
				// below.
				sys_button_key[j,i] = -1;
			}
			sys_key_ana[j,0] = 0;
			sys_key_ana[j,1] = 0;
			for( i = 0;i < 3;i++ ){
				for( k = 0;k < 2;k++ ){
					sys_button_set_move[j,i,k] = -1;
				}
			}
			sys_key_proc[j] = 0;
			sys_key_draw_proc[j] = 0;
			sys_button_set_idx[j] = -1;		// マルチタッチ用可変ボタン配置用　リセット
			sys_button_key[j,KEY_DIR_MOVE] = -1;
		}
		// Three remembered move positions reset to -1.
		for( j = 0;j < 3;j++ ){
			old_mv_x[j] = -1;
			old_mv_y[j] = -1;
			old_mv_x2[j] = -1;
			old_mv_y2[j] = -1;
		}
	}//		key_buf_clear
	
	

	/*----------------------------------------------------------------------------
		画面端ディム用コントロールキー　初期化
	*/// ---------------------------------------------------------------------------
	void dim_key_work_init(){
		// Allocates 10 columns of 10 rows. The table is indexed [column][row] and must exist
		// before check_dim_key_get or any cursor function runs.
		for ( int i = 0; i < 10; i++ ) {
			check_key_dim_tbl[i] = new int[10];
		}
	}
	void dim_key_work_free(){
		for ( int i = 0; i < 10; i++ ) {
			check_key_dim_tbl[i] = null;
		}
	}
	void dim_key_reset(){
		sys_key_flg = sys_key_wait = 0;		// 画面端ディム対応
		sys_menu_csr_add_x = sys_menu_csr_add_y = 0;
		sys_menu_csr_add_x_old = sys_menu_csr_add_y_old = 0;
	}
	
	void check_dim_key_init(){
		check_key_dim_sx = check_key_dim_sy = 0;
		// Placeholders only. check_dim_key_get overwrites both when it places a button.
		check_key_dim_min_x = 9999;
		check_key_dim_min_y = 9999;
		check_key_dim_min_idx = -1;
		
		sys_menu_csr_select = 0;
		sys_menu_csr_add_x = 0;
		sys_menu_csr_add_y = 0;
		sys_menu_csr_add_x_old = sys_menu_csr_add_y_old = 0;
		
		check_dim_key_csr_init();
		
		dim_key_flg = 0;
		// -1 means no button is pressed or triggered.
		icade_btn_num = icade_btn_num_trg = -1;
		icade_cur_snd_ok = 1;
		icade_cur_loop_typ = 0;
	}
	void check_dim_key_csr_init(){
		check_dim_key_csr_x = check_dim_key_csr_y = 0;
		check_dim_key_csr_num = -1;
		check_dim_key_csr_num_chg_wait = 0;
	}
	/// <summary>
	/// Requests a cursor jump. check_dim_key_get matches num against each button's KEY_DIR_MOVE
	/// slot after wait of its calls, and a negative wait defers the jump until the grid has
	/// buttons.
	/// </summary>
	void check_dem_key_csr_pos_set( int num, int wait ){
		check_dim_key_csr_num = num;
		check_dim_key_csr_num_chg_wait = wait;
	}
	int check_dim_csr_idx(){
		// Converts the grid cell under the cursor to a button index, then to that button's
		// KEY_DIR_MOVE slot.
		int wk = check_key_dim_tbl[check_dim_key_csr_x][check_dim_key_csr_y];
		wk = (int)sys_button_key[wk,KEY_DIR_MOVE];
		return wk;
	}
	
	/*----------------------------------------------------------------------------
		画面端ディム用コントロール
	*/// ---------------------------------------------------------------------------
	void dim_key_move_ctrl(){
		
		// Per frame, merges cursor and pad input into gameLibWork's joy bits and moves the cursor
		// with key repeat. It ends by clearing dim_key_flg and tag_typ_flg, so those flags affect
		// only the frame they were set in.
		int	dim_key_flg_old = dim_key_flg;
		long tag_joy;
		
		GameLib lpWork = gameLibWork;

		int wk;
		icade_opt_chg_btn = -1;
		icade_page_over = 0;

		icade_joy_mem = 0;

		// With flag 4096 and a fresh press of button 4 or higher, a cursor button whose KEY_DIR_0
		// slot equals KEY_DIR_MOVE is recorded as an option change, and the press is consumed.
		if( ( tag_typ_flg & 4096 ) != 0 && sys_key_flg == 1 && icade_btn_num >= 4 ){
			wk = check_key_dim_tbl[check_dim_key_csr_x][check_dim_key_csr_y];
			if( wk != -1 ){
				int co = (int)sys_button_key[wk, KEY_DIR_0];
				if( co == KEY_DIR_MOVE ){
					int co2 = (int)sys_button_key[wk, KEY_DIR_MOVE];
					icade_opt_chg_num = co2;
					icade_opt_chg_btn = icade_btn_num;
					sys_key_flg = 0;
				}
			}
		}

		
		// Select state 1 moves to 2. The cursor cell is remembered so the release at state below 0
		// can report the same button.
		if( sys_menu_csr_select == 1 ){
			// マルチタッチ中
			sys_key_flg = 0;
			sys_menu_csr_select = 2;
			if( dim_key_flg_old != 0 ){
				// 十字キーON
				sys_menu_csr_select_idx = wk = check_key_dim_tbl[check_dim_key_csr_x][check_dim_key_csr_y];
				// The third argument of sys_key_chk is 1 on press and 2 on release.
				sys_key_chk( (int)sys_button_key[wk,0],(int)sys_button_key[wk,0+1],1 );
			}else{
				// ボタンON
				tag_joy = icade_joy_data_get( icade_btn_num );
				if( icade_btn_on_cnt > 0 ){
					// 連続入力中は他のボタン入力無視
					gameLibWork.joyTrg |= tag_joy;
				}
				icade_joy_mem |= tag_joy;
			}
			sys_menu_csr_add_x = sys_menu_csr_add_y = 0;
		}else if( sys_menu_csr_select < 0 ){
			// マルチタッチ中
			sys_key_flg = 0;
			sys_menu_csr_select = 0;
			if( dim_key_flg_old != 0 ){
				// 十字キーON
				sys_key_chk( (int)sys_button_key[sys_menu_csr_select_idx,0],(int)sys_button_key[sys_menu_csr_select_idx,0+1],2 );
			}
			sys_menu_csr_add_x = sys_menu_csr_add_y = 0;
		}
		
		// Moving sys_key_flg from 1 to 2 makes the press triggers fire once per press.
		if( sys_key_flg == 1 ){
			sys_move_key_timer = 0;
			sys_key_flg = 2;
			tag_joy = icade_joy_data_get( icade_btn_num );
			
			// Each tag flag removes one bit from the pressed bits. The same flags make
			// dim_key_csr_move emit those bits when the cursor crosses a page edge.
			if( ( tag_typ_flg & 8192 ) != 0 ){
				tag_joy &= ~64L;
			}
			if( ( tag_typ_flg & 16384 ) != 0 ){
				tag_joy &= ~128L;
			}

			if( ( tag_typ_flg & 32768 ) != 0 ){
				tag_joy &= ~8L;
			}
			if( ( tag_typ_flg & 65536 ) != 0 ){
				tag_joy &= ~1L;
			}
			lpWork.joyTrg |= tag_joy;
			lpWork.joyAddTrg |= tag_joy;
			icade_joy_mem |= tag_joy;

			btntrg_tag_typ_set();	// アナログ十字→ボタン
			if( code_escape_on ){
				onKeyEventBack( 1 );
			}
			if( code_menu_on ){
				onKeyEventMenu();
			}
		}
		// Held bits go to joy and joyAdd, not the trigger fields, and are masked by the same tag
		// flags.
		tag_joy = icade_joy_data_get( KEY_DIR_MOVE );
		tag_joy |= dim_key_tag_dir_btn_get( 1920 );
		
		if( ( tag_typ_flg & 8192 ) != 0 ){
			tag_joy &= ~64L;
		}
		if( ( tag_typ_flg & 16384 ) != 0 ){
			tag_joy &= ~128L;
		}

		if( ( tag_typ_flg & 32768 ) != 0 ){
			tag_joy &= ~8L;
		}
		if( ( tag_typ_flg & 65536 ) != 0 ){
			tag_joy &= ~1L;
		}
		lpWork.joy |= tag_joy;
		lpWork.joyAdd |= tag_joy;
		icade_joy_mem |= tag_joy;
		
		if( sys_key_flg != 0 ){
			// The first move happens at timer 0. When the timer reaches KEY_DIR_MOVE it is set
			// back to 4, so later repeats come every KEY_DIR_MOVE-4 frames. The deltas are
			// restored from the _old copies because the line below zeroes them after every move.
			if( sys_move_key_timer == 0 || sys_move_key_timer >= KEY_DIR_MOVE ){
				if( sys_move_key_timer >= KEY_DIR_MOVE ){
					sys_move_key_timer = 4;
					sys_menu_csr_add_x = sys_menu_csr_add_x_old;
					sys_menu_csr_add_y = sys_menu_csr_add_y_old;

					btntrg_tag_typ_set();	// アナログ十字→ボタン
				}else{
					sys_menu_csr_add_x_old = sys_menu_csr_add_x;
					sys_menu_csr_add_y_old = sys_menu_csr_add_y;
				}
				dim_key_csr_move( sys_menu_csr_add_x,sys_menu_csr_add_y );
				sys_menu_csr_add_x = sys_menu_csr_add_y = 0;
			}
		}
		
		// State 3 blocks input for one more pass before returning to 0.
		if( sys_key_flg == 3 ){
			// 次の描画以降からキーを押せる様にする
			sys_key_flg = 0;
		}
		
		if( sys_key_flg == 0 && sys_key_wait > 0 ){
			sys_key_wait--;
		}
		sys_move_key_timer++;
		dim_key_flg = 0;
		tag_typ_flg = 0;
		
		icade_cur_snd_ok = 1;
		icade_cur_loop_typ = 0;
		icase_joy_act_clr();
		
		// 99999 marks input as held and is excluded from the countdown. The counter only runs down
		// from a value set elsewhere.
		if( icade_joy_mem != 0 ){
			// 何らかの入力中はオートリピート処理対象外にする
			icade_btn_on_cnt = 99999;
		}else if( icade_btn_on_cnt > 0 && icade_btn_on_cnt != 99999 ){
			// オートリピート判定
			icade_btn_on_cnt--;
		}
		
	}//		void dim_key_move_ctrl()
	
	
	/*----------------------------------------------------------------------------
		タグに指定ボタンIDを指定したときのアナログ十字キーの入力状態を返す
	*///--------------------------------------------------------------------------
	void btntrg_tag_typ_set(){
		
		// Derives one direction from the cursor deltas, with horizontal taking priority: 3 left, 1
		// right, 0 up, 2 down, or -1 for none. Tag flags then map that direction to button bits.
		long work;
		int wk;

		GameLib lpWork = gameLibWork;
		wk = -1;
		if( sys_menu_csr_add_x < 0 ){
			wk = 3;		// 左
		}else if( sys_menu_csr_add_x > 0 ){
			wk = 1;		// 右
		}else if( sys_menu_csr_add_y < 0 ){
			wk = 0;		// 上
		}else if( sys_menu_csr_add_y > 0 ){
			wk = 2;		// 下
		}
		
		// Flag 2048 records any direction as the triggered button number.
		if( ( tag_typ_flg & 2048 ) != 0 ){
			if( wk == 3 ||
				wk == 1 ||
				wk == 0 ||
				wk == 2 ){
				icade_btn_num_trg = wk;
			}
		}

		// wk holds a single direction, so at most one of the four flag checks below can add bits.
		if( ( tag_typ_flg & 128 ) != 0 && wk == 0 ){
			work = dim_key_tag_dir_btn_get( 128 );
			lpWork.joyTrg |= work;
			lpWork.joyAddTrg |= work;
			icade_joy_mem |= work;
		}else if( ( tag_typ_flg & SYS_KEY_BUTTON_OFF ) != 0 && wk == 2 ){
			work = dim_key_tag_dir_btn_get( SYS_KEY_BUTTON_OFF );
			lpWork.joyTrg |= work;
			lpWork.joyAddTrg |= work;
			icade_joy_mem |= work;
		}
		if( ( tag_typ_flg & SYS_KEY_BUTTON_MOVE_END ) != 0 && wk == 3 ){
			work = dim_key_tag_dir_btn_get( SYS_KEY_BUTTON_MOVE_END );
			lpWork.joyTrg |= work;
			lpWork.joyAddTrg |= work;
			icade_joy_mem |= work;
		}else if( ( tag_typ_flg & SYS_KEY_BUTTON_ON ) != 0 && wk == 1 ){
			work = dim_key_tag_dir_btn_get( SYS_KEY_BUTTON_ON );
			lpWork.joyTrg |= work;
			lpWork.joyAddTrg |= work;
			icade_joy_mem |= work;
		}
	}	
	
	
	/*----------------------------------------------------------------------------
		画面端ディム用カーソル移動処理
	*/// ---------------------------------------------------------------------------
	void dim_key_csr_move( int addx,int addy ){
		
		GameLib lpWork = gameLibWork;
		// Runs only when the grid has at least one row and a delta is nonzero.
		if( check_key_dim_y > 0 ){
			if( addx != 0 || addy != 0 ){
				int old_x = check_dim_key_csr_x;
				int old_y = check_dim_key_csr_y;
				int lx = 0;
				int ly = 0;
				check_dim_key_csr_x += addx;
				check_dim_key_csr_y += addy;
				// Columns wrap at 10. Going past column 9 lands on column 0 and marks lx as 1.
				if( check_dim_key_csr_x >= 10 ){
					check_dim_key_csr_x = 0;
					lx = 1;
				}
				while( check_dim_key_csr_y < 0 ){
					check_dim_key_csr_y += check_key_dim_y;
				}
				// Going past the last row lands on row 0; this loop body runs once.
				while( check_dim_key_csr_y >= check_key_dim_y ){
					check_dim_key_csr_y = 0;
				}
				while( check_dim_key_csr_x < 0 ){
					check_dim_key_csr_x += 10;
				}
				// Rows are filled from column 0, with -1 after the last button. Moving right onto
				// an empty cell wraps to column 0. Other moves, or any move when
				// icade_cur_loop_typ is 0, step left until a filled cell. With loop type 1,
				// vertical moves wrap down to row 0 or step up. For example, moving down from
				// column 5 to a row of three buttons ends at column 2.
				while( check_dim_key_csr_x >= 0 && check_dim_key_csr_y >= 0 && check_key_dim_tbl[check_dim_key_csr_x][check_dim_key_csr_y] == -1 ){
					if( addx > 0 ){
						check_dim_key_csr_x = 0;
						lx = 1;
					}else if( addx < 0 || icade_cur_loop_typ == 0 ){
						check_dim_key_csr_x--;
						lx = -1;
					}
					if( icade_cur_loop_typ == 1 ){
						if( addy > 0 ){
							if( addx == 0 && check_dim_key_csr_y == 0 ){
								check_dim_key_csr_x--;
							}
							check_dim_key_csr_y = 0;
							ly = 1;
						}else if( addy < 0 ){
							check_dim_key_csr_y--;
							ly = -1;
						}
					}
				}
				// The skip loop stops once a coordinate goes negative, so both are clamped back to
				// 0.
				if( check_dim_key_csr_x < 0 ){
					check_dim_key_csr_x = 0;
				}
				if( check_dim_key_csr_y < 0 ){
					check_dim_key_csr_y = 0;
				}
				
				int snd_flg = icade_cur_snd_ok;
				if( lx != 0 || ly != 0 ){
					// ページ端カーソル移動
					long joy = 0;
					// A page-edge move emits the bit for that direction only when its tag flag is
					// set, and then silences the move sound.
					if( lx > 0 && ( tag_typ_flg & 8192 ) != 0 ){
						joy |= 64L;
					}else if( lx < 0 && ( tag_typ_flg & 16384 ) != 0 ){
						joy |= 128L;
					}
					if( ly > 0 && ( tag_typ_flg & 32768 ) != 0 ){
						joy |= 8L;
					}else if( ly < 0 && ( tag_typ_flg & 65536 ) != 0 ){
						joy |= 1L;
					}
					
					if( joy != 0 ){
						lpWork.joyTrg |= joy;
						lpWork.joyAddTrg |= joy;
						icade_joy_mem |= joy;
						icade_page_over = 1;
						icade_page_over_x = check_dim_key_csr_x;
						icade_page_over_y = check_dim_key_csr_y;
						snd_flg = 0;
					}
				}
				// Reports the move only when the cursor changed cell and dim_key_flg is set for
				// this frame.
				if( old_x != check_dim_key_csr_x || old_y != check_dim_key_csr_y ){
					if( dim_key_flg != 0 ){
						icade_csr_move_num_set( check_dim_key_csr_x, check_dim_key_csr_y, snd_flg );
					}
				}
			}
		}
	}

	/*----------------------------------------------------------------------------
		画面端ディムがある場合、キーデータ取得
	*/// ---------------------------------------------------------------------------
	void check_dim_key_get(){
		// Rebuilds the cursor grid. It calls chk_dim_near_idx repeatedly with the last placed
		// button, and each new button takes the next column. A button whose y/4 is greater than
		// the previous one's starts a new row. For example, buttons at y 100, 100 and 200 fill
		// columns 0 and 1 of row 0, then column 0 of row 1.
		int	cx,cy,lx;
		int	stop_set = 0;
		check_key_dim_min_idx = -1;
		check_key_dim_x = check_key_dim_y = 0;
		check_key_dim_x_max = check_key_dim_y_max = 0;
		while( stop_set == 0 ){
			lx = chk_dim_near_idx( check_key_dim_min_idx );
			// The first button found starts the grid at column 0, row 0.
			if( check_key_dim_min_idx == -1 && lx != -1 ){
				check_key_dim_sx = check_key_dim_sy = 0;
				check_key_dim_min_idx = lx;
			}else if( lx != -1 ){
				cx = (int)sys_button_key[lx,0] / 4;
				cy = (int)sys_button_key[lx,1] / 4;
				// Pads the rest of the row with -1 so the cursor's skip logic finds where the row
				// ends.
				if( cy > check_key_dim_min_y ){
					for( int i = check_key_dim_x;i < 10;i++ ){
						check_key_dim_tbl[i][check_key_dim_y] = -1;
					}
					check_key_dim_y++;
					check_key_dim_y_max = check_key_dim_y;
					if( check_key_dim_x_max < check_key_dim_x ){
						check_key_dim_x_max = check_key_dim_x;
					}
					check_key_dim_x = 0;
				}
				check_key_dim_min_idx = lx;
			}else{
				stop_set = 1;
			}
			if( stop_set == 0 && check_key_dim_min_idx != -1 ){
				// Stores the button and remembers its quantized position for the next row test.
				check_key_dim_tbl[check_key_dim_x][check_key_dim_y] = check_key_dim_min_idx;
				check_key_dim_min_x = (int)sys_button_key[check_key_dim_min_idx,0] / 4;
				check_key_dim_min_y = (int)sys_button_key[check_key_dim_min_idx,1] / 4;
				check_key_dim_x++;
			}
		}
		// Closes the final row in the same way as a row break.
		if( check_key_dim_x > 0 ){
			for( int i = check_key_dim_x;i < 10;i++ ){
				check_key_dim_tbl[i][check_key_dim_y] = -1;
			}
			check_key_dim_y++;
			check_key_dim_y_max = check_key_dim_y;
			if( check_key_dim_x_max < check_key_dim_x ){
				check_key_dim_x_max = check_key_dim_x;
			}
		}
		

		if( check_dim_key_csr_num != -1 ){
			// A negative wait becomes 0 once the grid has buttons, so the jump happens on this
			// call.
			if( check_dim_key_csr_num_chg_wait < 0 && check_key_dim_x_max > 0 && check_key_dim_y_max > 0 ){
				check_dim_key_csr_num_chg_wait = 0;
			}
			
			if( check_dim_key_csr_num_chg_wait == 0 ){
				if( check_key_dim_x_max > 0 && check_key_dim_y_max > 0 ){
					int find_flg = 0;
					int find_x,find_y;
					find_x = find_y = 0;
					for ( int i = 0; i < check_key_dim_y_max; i++ ) {
						for (int j = 0; j < check_key_dim_x_max; j++) {
							// check_key_dim_min_idx is reused as the scan variable and keeps the
							// last scanned cell afterwards.
							check_key_dim_min_idx = check_key_dim_tbl[j][i];
							if( check_key_dim_min_idx != -1 ){
								lx = (int)sys_button_key[check_key_dim_min_idx,KEY_DIR_MOVE];
								if( lx == check_dim_key_csr_num ){
									// カーソル指定位置と同じ
									find_x = j;
									find_y = i;
									find_flg = 1;
									break;
								}
							}
						}
						if( find_flg != 0 ){
							break;
						}
					}
					// If no button matches, find_x and find_y stay 0 and the cursor goes to the
					// top-left cell.
					check_dim_key_csr_x = find_x;
					check_dim_key_csr_y = find_y;
				}else{
					check_dim_key_csr_x = check_dim_key_csr_y = 0;
				}
				check_dim_key_csr_num = -1;
			}else if( check_dim_key_csr_num_chg_wait > 0 ){
				check_dim_key_csr_num_chg_wait--;
			}
		}
		
	}
	//	check_dim_key_get
}
