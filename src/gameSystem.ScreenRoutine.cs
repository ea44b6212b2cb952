/*
 * Runs one frame of a screen state machine. Each call first does a one-time blank-screen start,
 * then services an open dialog, then a staged resource-loading sequence. Only when none of those
 * is active does it advance the frame counters and dispatch on app.gamPha. The phases cover
 * startup storage checks, logo fades, the title menu, the load and save slot screens, a clear-data
 * save prompt, a map screen and text pages. Soft-key labels are mostly queued in
 * sftKeyChg/sftKeyChg2 and applied once at the end of the method. All state lives in the GameLib
 * instance passed in, so each phase depends on fields set by earlier calls.
 */
using UnityEngine;

  public partial class gameSystem {

	/// <summary>
	/// Called with the shared game state each time the screen is painted. The dialog and loading
	/// guards return before the phase switch, so while either is active sysTim does not advance and
	/// no phase code runs.
	/// </summary>
	void brew_paint_sub(gameSystem.GameLib app) {
		int		i=1;
		int		w,sta,i2,sta2,d1,u,max;
		long		tim,tim2;
		
		// First call only: init_flg goes from 0 to 1, the screen is blackened and draw_gage gets
		// -1. The method returns before key_proc, so input is first polled on the second call.
		if(app.init_flg==0) {
			app.init_flg++;
			__setColor(app,0x000000);
			_fillRect( 0, 0, game_disp_width, game_disp_height);
			setFont(0,KEY_DIR_9);
			draw_gage(app,-1);
			return;
		}
		setFont(0,KEY_DIR_9);
		
		// Input is polled before every branch below, so the dialog, loading and phase code all see
		// this frame's joyTrg.
		key_proc(app);
		// keep_data_chk_start brackets the frame: chr_soubi_keep runs here before any phase code,
		// and ijyou_soubi_chk runs at the very end.
		if(app.keep_data_chk_start!=0) {
			chr_soubi_keep(app);
		}
		// While dialogFlg is set the dialog is redrawn every frame and this block always returns.
		// Nothing else runs until the select key closes it.
		if(app.dialogFlg!=0) {
			dialog(app,"rewrite");
			
			if((app.joyTrg&_KEY_DIR_SELECT)!=0) {
				// not_flip_cnt is set to 2 only when the dialog was opened from phase KEY_DIR_0 or
				// 10.
				if(app.gamPha==KEY_DIR_0||app.gamPha==10) {
					app.not_flip_cnt=2;
				}
				app.diaSubStr="";
				app.diaSubStr2="";
				app.map_rewrite_flg=1;
				app.dialogFlg=0;
				// Bit 0x080000 in mnuFlg picks how selection is rebuilt after the dialog: the
				// right soft key is forced to KEY_DIR_8, and selection is reinitialised in mode 2
				// over player_max entries.
				if((app.mnuFlg&0x080000)!=0) {
					app.sftKeyChg=app.sftKeyNum;
					app.sftKeyNum=0;
					
					app.sftKeyChg2=KEY_DIR_8;
					app.sftKeyNum2=KEY_DIR_8;
					
					sel_ctrl_init(app,2, app.selUse, app.player_max);
				}
				else {
					// Copying sftKeyNum into sftKeyChg and zeroing sftKeyNum re-queues the shown
					// labels, so the label code at the end of the method rewrites them unless the
					// old value was 0. That code only runs on a later call, because this block
					// returns first.
					app.sftKeyChg=app.sftKeyNum;
					app.sftKeyNum=0;
					
					app.sftKeyChg2=app.sftKeyNum2;
					app.sftKeyNum2=0;
	
					snd_req_sub(app,KEY_DIR_4,1);
					// A pending item or skill use resumes only if it is still possible. Modes 1
					// and 2 need get_have_item_num to be non-zero. Modes 5 and 6 need
					// scr_hensu[286+use_item_chr] to be at least skill_data_tbl[use_item_num][0].
					// Modes 2 and 6 limit the target choice to 1 entry; modes 1 and 5 use
					// player_max.
					if(app.item_use_mode!=0) {
						u=0;
						if(app.item_use_mode==1||app.item_use_mode==2) {
							if(get_have_item_num(app,app.use_item_num,0)!=0) {
								u=1;
								if(app.item_use_mode==2) {
									sel_ctrl_init(app,0,
												app.selUse,1);
								}
								else {
									sel_ctrl_init(app,0,
												app.selUse,
												app.player_max);
								}	
							}
						}
						else if(app.item_use_mode==5||app.item_use_mode==6) {
							if(app.scr_hensu[286+app.use_item_chr]>=skill_data_tbl[app.use_item_num][0]) {
								u=1;
								if(app.item_use_mode==6) {
									sel_ctrl_init(app,0,
												app.selUse,
												1);
								}
								else {
									sel_ctrl_init(app,0,
												app.selUse,
												app.player_max);
								}	
							}
						}
						// When the use cannot continue, or the mode is any other non-zero value,
						// bits 0x2000 and 0x0080 are cleared from mnuFlg and every use_item field
						// returns to its idle value (-1 or 0).
						if(u==0) {
							app.mnuFlg&=~(0x2000|0x0080);
							app.use_item_num=-1;
							app.use_item_time=0;
							app.use_item_chr=-1;
							app.item_use_mode=0;
						}
					}
				}
			}
			return;
		}
		// Staged loading: get_res_mode selects row get_res_mode-1 of get_res_mode_tbl, and
		// get_res_mode_idx steps through that row one entry per call, spreading the work over
		// several frames. Codes 1, 2, 3, 7 and 9 set the gauge to 0, 90, 180, 270 and 360. Code 3
		// also loads fonts 1 and 2, code 8 loads map data, and codes 5, 6 and 10 do nothing.
		if(app.get_res_mode!=0) {
			switch(get_res_mode_tbl[app.get_res_mode-1][app.get_res_mode_idx]) {
				case	5:
					break;
				case	6:
					break;
				case	1:
					app.draw_gage_len=0;
					break;
				case	2:
					app.draw_gage_len=90;
					break;
				case	3:
					char_font_set(app,1);
					char_font_set(app,2);
					app.draw_gage_len=180;
					break;
				case	7:
					app.draw_gage_len=270;
					break;
				case	9:
					app.draw_gage_len=360;
					break;
				// Map data is reloaded only when field scr_hensu[267] or place scr_hensu[268]
				// differs from the cached fldNum/plaNum. Field 0 uses half of map_put_sizex
				// rounded up (9 gives 5) plus its own cell and mini-map sizes; every other field
				// uses the full width.
				case	8:
					if(app.fldNum!=app.scr_hensu[267]||app.plaNum!=app.scr_hensu[268]) {
						if(app.scr_hensu[267]==0) {
							app.map_put_size_x=(short)((map_put_sizex+1)/2);
							app.map_put_size_y=KEY_DIR_MOVE;
							app.map_cel_size=KEY_DIR_27;
							app.map_cel_line_x=KEY_DIR_MOVE;
							app.mini_map_put_size_x=KEY_DIR_11;
							app.mini_map_put_size_y=KEY_DIR_11;
						}
						else {
							app.map_put_size_x=(short)map_put_sizex;
							app.map_put_size_y=KEY_DIR_11;
							app.map_cel_size=KEY_DIR_7;
							app.map_cel_line_x=KEY_DIR_12;
							app.mini_map_put_size_x=KEY_DIR_ASTER;
							app.mini_map_put_size_y=KEY_DIR_ASTER;
						}
						mov_yuka_chk_init(app);
						app.enco_chk_flg=0;
						// Fields KEY_DIR_7, KEY_DIR_11 and KEY_DIR_16 use the fixed image sets 7
						// and 8. All other fields look up their set in map_png_tbl by field and
						// place.
						if(app.scr_hensu[267]==KEY_DIR_7) {
							map_png_set(app,7);
						}
						else if(app.scr_hensu[267]==KEY_DIR_11||app.scr_hensu[267]==KEY_DIR_16) {
							map_png_set(app,8);
						}
						else {
							map_png_set(app,map_png_tbl[app.scr_hensu[267]][app.scr_hensu[268]]);
						}
						map_emy_tbl_get(app,app.scr_hensu[267],app.scr_hensu[268]);
						// Caching field and place here means a later code-8 step on the same map
						// skips the reload. It then only reapplies the font, and only when
						// map_op_del_flg is true.
						app.fldNum=(sbyte)app.scr_hensu[267];
						app.plaNum=(sbyte)app.scr_hensu[268];
						if(app.scr_hensu[267]==0) {
							char_font_set(app,KEY_DIR_19);
						}
						else {
							char_font_set(app,USER_KEY_BUTTON_MAX);
						}
						app.map_op_del_flg=false;
					}
					else {
						if(app.map_op_del_flg==true) {
							if(app.scr_hensu[267]==0) {
								char_font_set(app,KEY_DIR_19);
							}
							else {
								char_font_set(app,USER_KEY_BUTTON_MAX);
							}
						}
					}
					// map_chr_img_set runs on every code-8 step, whether or not the map changed.
					map_chr_img_set(app,app.scr_hensu[267]);
					break;
				case	10:
					break;
			}
			// The index advances before the end check, which looks at the next entry. A code 4 is
			// therefore never dispatched: it ends the row by clearing get_res_mode, and the
			// following call resumes normal phase processing.
			app.get_res_mode_idx++;
			// Mode 1 shows progress with the gauge length set above. Other modes draw a black
			// screen with a centred loading text, unless scr_flg[111] is set, which leaves the
			// screen plain black.
			if(app.get_res_mode==1) {
				draw_gage(app,app.draw_gage_len);
			}
			else {
				__setColor(app,0x000000);
				_fillRect( 0, 0, game_disp_width, game_disp_height);
				if(app.scr_flg[111]==0) {
					__setColor(app,0xffffff);
					if(japan) {
						_drawStringWidthCenter( "Now Loading...", game_disp_width/2 , game_disp_height/2+app.fonty);
					}
					else {
						_drawStringWidthCenter( "Now loading...", game_disp_width/2 , game_disp_height/2+app.fonty);
					}
				}
			}
			if(get_res_mode_tbl[app.get_res_mode-1][app.get_res_mode_idx]==4) {
				app.get_res_mode=0;
				app.get_res_mode_idx=0;
			}
			return;
		}
		// The counters advance only on frames that reach phase processing. curTim cycles 0, 1, 2
		// and is added to cursor and prompt-marker positions so they bob by up to 2.
		app.sysTim++;
		app.curTim = app.sysTim % 3;

		// Phase dispatch. A gamPha value with no case here runs only the soft-key update that
		// follows the switch.
		switch (app.gamPha) {
			// Phase 0 is the startup sequence, one gamMod step per call: 0 checks free storage, 20
			// opens the record store, 3 loads or resets the system save, 1 marks the save as
			// initialised, and 2 starts loading mode 1. Both labels are blanked and both queues
			// set to -1, so the label code at the end leaves them blank.
			case 0:
			_setSoftLabel(app,0,"");
			app.sftKeyChg=-1;
			app.sftKeyNum=0;

			_setSoftLabel(app,1,"");
			app.sftKeyChg2=-1;
			app.sftKeyNum2=0;

			__setColor(app,0x000000);
			_fillRect( 0, 0, game_disp_width, game_disp_height);

			// gage_disp_flg is set by step 3 and cleared by step 2, so the gauge is drawn at
			// length 0 only on the call that runs step 2.
			if(app.gage_disp_flg!=0&&app.gamMod==2) {
				draw_gage(app,0);
			}
			else {
				draw_gage(app,-1);
			}
			__setColor(app,0xffffff);
			switch (app.gamMod) {
				case 0:
					// With no free space, err_code becomes 1 and the call returns with gamMod
					// unchanged. On the next call err_code is non-zero, the check is skipped, and
					// gamMod moves to KEY_DIR_7.
					if(app.err_code==0) {
						if(file_free_size(app)==0) {
							app.err_code=1;
							return;
						}
					}
					app.gamMod=KEY_DIR_7;
					break;

				case 20:
					
					// _initRecordStore reports failure through err_code. On failure gamMod stays
					// 20, so this step runs again on the next call.
					_initRecordStore(app);
					if(app.err_code!=0){
						return;
					}
					app.gamMod=3;
					break;

				case 3:
					// The system-save record is first read into any_buff as a probe. If gamIniFlg
					// is set or the first byte is 0, all game state is zeroed: 901 flags, 1669
					// variables, 3×94 temporaries and two kakin_hensu entries. Setup then
					// continues at step 1.
					data_idx_load(app,app.any_buff,0,app.sys_save.Length);

					if(app.gamIniFlg||app.any_buff[0]==0) {

						app.gamIniFlg=false;
						for(i=0;i<901;i++) {
							app.scr_flg[i]=0;
						}
						for(i=0;i<1669;i++) {
							app.scr_hensu[i]=0;
						}
						for (i=0;i<3;i++) {
							for (i2=0;i2<94;i2++) {
								app.tmp_hensu[i*94+i2]=0;
							}
						}
						app.kakin_hensu[0]=0;
						app.kakin_hensu[1]=0;
						
						app.gamMod=1;
						snd_vol_chg(app);
					}
					else {
						// Otherwise the record is read into sys_save itself. A non-zero
						// sys_save[0] means step 1 has run before, so setup jumps to step 2.
						data_idx_load(app,app.sys_save,0,app.sys_save.Length);
						snd_vol_chg(app);

						if(app.sys_save[0]==0) {
							app.gamMod=1;
						}
						else {							
							app.gamMod=2;
						}
					}
					app.gage_disp_flg=1;
					break;

				case 1:
					// The record is written only when sys_save[0] was not yet 1, so later boots do
					// not write it again.
					if(app.sys_save[0]!=1) {
						app.sys_save[0]=1;
						data_idx_save(app,app.sys_save,0,0,SYS_KEY_BUTTON_ON);
					}
					app.gamMod=2;
					break;

				case 2:
					// Arms loading mode 1 from entry 0 with an empty gauge. The loading block at
					// the top takes over from the next call, and phase 2 runs once its table row
					// ends.
					app.get_res_mode=1;
					app.get_res_mode_idx=0;
					app.draw_gage_len=0;
					app.gamPha=2;
					
					effect_data_set(app,0);
					
					app.gage_disp_flg=0;
					break;
			}
			break;
		// Phases 2 and 3 load logo image 10+logo_idx into slot 1 and start its display timer.
		// Phase 2 first resets logo_idx to 0. Phase 3 keeps logo_idx, so it shows whichever logo
		// phase 4 last advanced to.
		case 2:
		case 3:
			if(app.gamPha==2) {
				_setSoftLabel(app,0,"");
				app.sftKeyChg=-1;
				app.sftKeyNum=0;
				app.logo_idx=0;
				app.fade_cnt=0;
			}
			
			image_ptn_set_name(app,"set",1,null,-1,10+app.logo_idx,128);
			app.logo_cnt=logo_cnt_tim[app.logo_idx];
			app.fade_cnt=5;
			app.gamPha=4;
			break;

		case 4:
			__setColor(app,0xffffff);
			_fillRect( 0, 0, game_disp_width, game_disp_height);
			_drawImageNum(app,1,(game_disp_width-get_image_size(app,1,0))/2,(game_disp_height-get_image_size(app,1,1))/2);
			// The overlay packs the level 255*fade_cnt/5 into several byte positions with opaque
			// alpha and draws it in blend mode 3. fade_cnt 5 gives 255, 2 gives 102 and 0 gives 0,
			// so the overlay strength follows fade_cnt.
			fillRectPolyAng( 0,0, 0, game_disp_width, game_disp_height,(255*app.fade_cnt/5&0xff)|((255*app.fade_cnt/5&0xff)<<8)|((255*app.fade_cnt/5&0xff)<<KEY_DIR_3)|unchecked((int)0xff000000),3,0);
			i3d_flush(app);
			// logo_cnt counts down from logo_cnt_tim. While 5 or more frames remain, fade_cnt
			// falls by one per frame toward 0. Over the last five frames it rises by one each (0
			// back to 5 as logo_cnt reaches 0). The call after that takes the next phase from
			// logo_pha_chg.
			if(app.logo_cnt==0) {
				app.gamPha=logo_pha_chg[app.logo_idx];
				app.logo_idx++;
			}
			else {
				app.logo_cnt--;
				if(app.logo_cnt<5) {
					app.fade_cnt++;
				}
				else {
					if(app.fade_cnt!=0) {
						app.fade_cnt--;
					}
				}
			}
			break;
		// Phases 5–7 form the title menu. Phase 5 resets menus, sound, images and session timers
		// and loads the title image into slot 1. Phases 5 and 6 rebuild the selection, and all
		// three fall through to the per-frame code of phase 7.
		case 5:
		case 6:
		case 7:
			if(app.gamPha==5) {
				// kakin_hensu is reloaded from record 5, the same record the save screen writes
				// with data_idx_save_short.
				data_idx_load_short(app,app.kakin_hensu,5,4);
				app.joy_wait=6;
				app.joyTrg=0;
				app.selOpt=0;
				app.selOptSta=0;
				app.mnuFlg&=~0x20f0;
				app.scr_flg[59]=0;
				app.cptDrw=app.mnuFlg;
				snd_stop(app,0);
				ctl_img_free(app);
				btl_chr_img_init(app);
				map_chr_img_free(app);
				app.fldNum=-1;
				app.plaNum=-1;
				app.startGameTime=app.suspendTime=0;
				app.cur_col=0;
				app.clr_save_flg=0;
				app.keep_data_chk_start=0;
				image_ptn_set_name(app,"set",1,null,-1,11,128);
			}
			if(app.gamPha==5||app.gamPha==6) {
				sta=0;
				app.ttlDsp=0;
				app.worpWalk=0;
				
				app.naname_idou_flg=false;
				app.mini_map_wait=0;
				app.mini_map_pos=255;

				sta2=0;

				// save_item_make fills sav_tmp_dat. If any of the three slots has a non-zero first
				// entry, ttlDsp becomes 1 and the cursor starts at 2 (the entry that is greyed
				// when ttlDsp is 0); otherwise it starts at 0.
				save_item_make(app);

				for(i=0;i<3;i++){
					if(app.sav_tmp_dat[i][0]!=0) {
						sta2=1;
						break;
					}
				}

				if(sta2!=0) {
					app.ttlDsp=1;
					sta=2;
				}
				// Selection is set up for 5 entries. When sys_save[KEY_DIR_10] is 0, the second
				// call replaces this with 7 entries.
				sel_ctrl_init(app,0,sta,5);

				app.endFlg=0;

				app.genFlg=0;
				app.genCnt=0;

				app.sftKeyChg=1;
				app.sftKeyChg2=7;
				if(app.sys_save[KEY_DIR_10]==0) {
					sel_ctrl_init(app,0,sta,7);
				}
				app.taiken_save_flg=0;

				app.efe_wait_pha=0;
				app.efe_wait_worp_x=-1;
				
				// bk_gamPha 6 is where the load and save screens return on cancel. Phase 6
				// rebuilds the selection without repeating the phase-5 reset.
				app.bk_bgm=0;
				app.bk_gamPha=6;
				app.gamPha=7;
				app.keep_data_chk_start=0;

				app.selGrp=0;
				app.hikitugi_jump=0;
			}

			// These jump flags are cleared on every title frame, so any value set elsewhere does
			// not survive once the title is shown.
			app.kakin_jump_flg=0;
			app.zukan_jump_flg=0;
			app.title_jump=0;
			app.btl_jump=0;
			app.menu_act_time=0;
			app.sync_time=90;
			bgm_req(app,0);

			// selGrp 1 is the new-game question, opened below when sys_save[6] is set (phase 44
			// sets it). selAsk 0 opens the load screen in carry-over mode (hikitugi_jump 1);
			// selAsk 1 starts a new game. Soft key 1 closes the question and clears bit 0x100 from
			// joyTrg for the rest of the frame.
			if(app.selGrp==1) {
				if((app.joyTrg&_KEY_DIR_SELECT)!=0) {
					if(app.selAsk==0) {
						snd_req_sub(app,KEY_DIR_4,1);
						app.hikitugi_jump=1;
						app.gamPha=KEY_DIR_7;
						app.selMnu=5;
						app.title_jump=1;
						app.selGrp=app.selSys=1;
					}
					else {
						new_game_set(app);
						app.not_flip_cnt=2;
					}
				}
				else if((app.joyTrg&_KEY_DIR_SOFT1)!=0) {
					snd_req_sub(app,KEY_DIR_4,1);
					app.selGrp=0;
					app.joyTrg&=~0x100L;
				}
				else if((app.joyTrg&0x09)!=0) {
					snd_req_sub(app,KEY_DIR_3,1);
					// Bits 0x09 toggle selAsk between 0 and 1.
					app.selAsk=(app.selAsk+1)&1;
				}
			}
			if(app.selGrp==0) {
				// A choice fires when endFlg is set, or when select is pressed with the exit popup
				// closed, no fade running, and not on entry 2 while no slot holds data. Entries 3,
				// 4, 2 and 6 jump to their phases. Any other entry starts a new game directly,
				// unless sys_save[6] is set, in which case it opens the selGrp 1 question.
				if(app.endFlg!=0||(app.genCnt==0&&(app.joyTrg&_KEY_DIR_SELECT)!=0&&(app.selNum!=2||app.ttlDsp!=0)&&app.fade_cnt==0)) {
					_setSoftLabel(app,1,"");
					app.sftKeyChg2=-1;
					app.sftKeyNum2=0;

					_setSoftLabel(app,0,"");
					app.sftKeyChg=-1;
					app.sftKeyNum=0;

					app.joy_wait=2;
					if(app.endFlg==0) {
						snd_req_sub(app,KEY_DIR_4,1);
					}
					app.continue_flg=0;
					app.worpFlg=0;
					app.efe_draw_flg=0;
					if(app.selNum==3) {
						app.sftKeyChg=3;
						app.selOpt=0;
						app.selOptSta=0;
						app.gamPha=KEY_DIR_4;
						app.selMnu=5;
						app.title_jump=1;
						app.selGrp=app.selSys=2;
					}
					else if(app.selNum==4) {
						app.help_sub_idx=0;
						app.help_idx=0;
						app.help_idx_sta=0;
						app.sftKeyChg=3;
						app.selMnu=5;
						app.gamPha=14;
						app.title_jump=1;
						app.selGrp=app.selSys=4;
					}
					else if(app.selNum==2) {
						app.gamPha=KEY_DIR_7;
						app.selMnu=5;
						app.title_jump=1;
						app.selGrp=app.selSys=1;
					}
					else if(app.selNum==6) {
						app.gamPha=904;
						snd_stop(app,0);
					}
					else if(app.sys_save[6]==0) {
						new_game_set(app);
					}
					else {
						app.selGrp++;
						app.sftKeyChg=3;
						app.sftKeyChg2=0;
						app.selAsk=0;
					}
					// The break leaves the switch at once, so the menu is not drawn on the frame a
					// choice is made.
					break;
				}
			}

			// Labels are indexed by entry number; five of each match the five rows drawn below.
			string[]	mes={"NEW GAME","LOAD GAME","OPTION","HELP","購入"};
			string[]	e_mes={"New Game","Load Game","Option","Help","Confirm purchase information"};

			// Input is read only once fade_cnt is 0. A non-zero genCnt means the exit popup is
			// open or still opening; it accepts keys only from genCnt 3. Bits 0x09 in joyCnt
			// toggle genFlg. Soft key 1, or select with genFlg non-zero, closes the popup; select
			// with genFlg 0 leaves it open.
			if(app.fade_cnt==0) {
				if(app.genCnt!=0) {
					snd_on_off_chk(app);
					if(app.genCnt>=3) {
						if((app.joyCnt&0x09)!=0) {
							app.genFlg=(sbyte)((app.genFlg+1)&1);
							snd_req_sub(app,KEY_DIR_3,1);
						}
						else if((app.joyTrg&_KEY_DIR_SELECT)!=0||(app.joyTrg&_KEY_DIR_SOFT1)!=0) {
							snd_req_sub(app,KEY_DIR_4,1);
							if((app.joyTrg&_KEY_DIR_SELECT)==0||app.genFlg!=0) {
								app.genCnt=0;
								app.sftKeyChg=1;
								app.sftKeyChg2=7;
							}
						}
					}
				}
				else if((app.joyTrg&_KEY_DIR_SOFT1)!=0) {
					app.genCnt=1;
					app.genFlg=1;
					app.sftKeyChg=3;
					app.sftKeyChg2=0;
					snd_req_sub(app,KEY_DIR_4,1);
				}
				else if(app.gamPha==7&&(app.joyTrg&0x200)!=0&&app.selGrp==0) {
					app.gamPha=KEY_DIR_SC_UP;
					snd_stop(app,0);
				}
				else if(app.selGrp==0) {
					snd_on_off_chk(app);
					sel_ctrl(app);
					// While entry 2 is greyed, a cursor that lands on it makes sel_ctrl run a
					// second time in the same frame with the same input.
					if(app.ttlDsp==0&&app.selNum==2) {
						sel_ctrl(app);
					}
				}
			}

			__setColor(app,0x000000);
			_fillRect( 0, 0, game_disp_width, game_disp_height);
			_drawImageNum(app,1,0,0);

			// Rows start at y 167 and are 14 apart, so entry 4 is at 223. The cursor pattern is
			// placed left of the centred label and shifted by curTim.
			int	max_y=5,y=167;
			for(i=0;i<max_y;i++) {
				if(i==app.selNum&&app.fade_cnt==0&&app.selGrp==0) {
					if(japan) {
						draw_ptn(app,203,game_disp_width/2-(get_str_width(mes[i])>>1)-KEY_DIR_MOVE+app.curTim,y+14*i);
					}
					else {
						draw_ptn(app,203,game_disp_width/2-(get_str_width(e_mes[i])>>1)-KEY_DIR_MOVE+app.curTim,y+14*i);
					}
				}
				// Entry 2 is grey while ttlDsp is 0. Otherwise the selected entry turns yellow,
				// but only after the fade ends.
				if(app.ttlDsp==0&&i==2) {
					__setColor(app,0xa5a5a5);
					setHutiColor(app,0);
				}
				else {
					__setColor(app,0xffffff);
					setHutiColor(app,0);
					if(i==app.selNum&&app.fade_cnt==0) {
						__setColor(app,0xffff00);
						setHutiColor(app,0);
					}
				}
				if(japan) {
					drawString_sub(app,mes[i],game_disp_width/2,y+14*i,5);
				}
				else {
					drawString_sub(app,e_mes[i],game_disp_width/2,y+14*i,5);
				}
			}

			// The exit popup grows with genCnt, which increases by one per frame until it reaches
			// 3. At 3 the window is 240 wide and 3*KEY_DIR_7+9 high, and only then are the
			// question and choices drawn.
			if(app.genCnt!=0) {
				window_draw(app,game_disp_width/2-app.genCnt*KEY_DIR_27,game_disp_height/2-app.genCnt*10,app.genCnt*80,app.genCnt*KEY_DIR_7+9,8192);
				window_draw(app,game_disp_width/2-app.genCnt*KEY_DIR_27,game_disp_height/2-app.genCnt*10,app.genCnt*80,app.genCnt*KEY_DIR_7+9,USER_KEY_BUTTON_MAX);
				if(app.genCnt>=3) {
					__setColor(app,0xffffff);
					if(japan) {
						drawStringCenter( "ｱﾌﾟﾘを終了しますか?" ,game_disp_width/2,game_disp_height/2-app.genCnt*10+11-4);
					}
					else {
						drawStringCenter( "End application?" ,game_disp_width/2,game_disp_height/2-app.genCnt*10+11-4);
					}
					for(i=0;i<2;i++) {
						__setColor(app,0xffffff);

						w=1;
						// Bit 4 in w marks the highlighted choice for drawString_sub.
						if(i==app.genFlg) {
							cur_disp(app,2,game_disp_height/2-app.genCnt*10+5+(i+1)*KEY_DIR_6,236,KEY_DIR_25,0);

							__setColor(app,0xffff00);
							setHutiColor(app,0);
							w|=4;
						}
						if(japan) {
							drawString_sub(app,ask_str[i],game_disp_width/2,game_disp_height/2-app.genCnt*10+9+(i+1)*KEY_DIR_6,w);
						}
						else {
							drawString_sub(app,e_ask_str[i],game_disp_width/2,game_disp_height/2-app.genCnt*10+9+(i+1)*KEY_DIR_6,w);
						}
					}
				}
				else {
					app.genCnt++;
				}
			}
			else if(app.selGrp==1) {
				string[]	start_mes={"データの引継ぎ","はじめから"};
				string[]	e_start_mes={"Carry over data","Start from the beginning"};

				window_draw(app,game_disp_width/2-KEY_ALL_WORK_IDX,game_disp_height/2-KEY_DIR_17,240,69,8192);
				window_draw(app,game_disp_width/2-KEY_ALL_WORK_IDX,game_disp_height/2-KEY_DIR_17,240,69,USER_KEY_BUTTON_MAX);

				__setColor(app,0xffffff);
				if(japan) {
					drawStringCenter( "どちらで始めますか？" ,game_disp_width/2,game_disp_height/2-KEY_DIR_17+11-4);
				}
				else {
					drawStringCenter( "Select an option." ,game_disp_width/2,game_disp_height/2-KEY_DIR_17+11-4);
				}
				for(i=0;i<2;i++) {
					__setColor(app,0xffffff);

					w=1;
					if(i==app.selAsk) {
						cur_disp(app,2,game_disp_height/2-KEY_DIR_17+5+(i+1)*KEY_DIR_6,236,KEY_DIR_25,0);

						__setColor(app,0xffff00);
						setHutiColor(app,0);
						w|=4;
					}
					if(japan) {
						drawString_sub(app,start_mes[i],game_disp_width/2,game_disp_height/2-KEY_DIR_17+9+(i+1)*KEY_DIR_6,w);
					}
					else {
						drawString_sub(app,e_start_mes[i],game_disp_width/2,game_disp_height/2-KEY_DIR_17+9+(i+1)*KEY_DIR_6,w);
					}
				}
			}
			// The title fade counts down by one per frame from whatever value phase 4 left. Until
			// it reaches 0, input above is ignored and the cursor is hidden.
			if(app.fade_cnt!=0) {
				fillRectPolyAng( 0,0, 0, game_disp_width, game_disp_height,(255*app.fade_cnt/5&0xff)|((255*app.fade_cnt/5&0xff)<<8)|((255*app.fade_cnt/5&0xff)<<KEY_DIR_3)|unchecked((int)0xff000000),3,0);
				i3d_flush(app);
				app.fade_cnt--;
			}
			break;
		// Phase 44 is the clear-data save prompt. On select it sets sys_save[6]=1 (later used by
		// the title's new-game question) and writes the system save. It then loads two battle
		// pattern image sets and enters phase KEY_DIR_11 with clr_save_flg set, which changes how
		// the save screen behaves.
		case 44:

			snd_on_off_chk(app);

			if((app.joyTrg&_KEY_DIR_SELECT)!=0){
				snd_req_sub(app,KEY_DIR_4,1);

				app.gamPha=KEY_DIR_11;
				app.selMnu=5;
				
				app.title_jump=1;
				app.selGrp=app.selSys=0;

				app.sftKeyChg=9;
				app.clr_save_flg=1;

				app.sys_save[6]=1;
				data_idx_save(app,app.sys_save,0,0,SYS_KEY_BUTTON_ON);

				image_ptn_set_name(app,"set",KEY_DIR_5,bt_cha_ptn,452,KEY_DIR_9,128);
				image_ptn_set_name(app,"set",KEY_DIR_6,bt_cha2_ptn,478,KEY_DIR_10,128);
			}
			__setColor(app,0x000000);
			// The height expression comes to 116, so only a 116-high band at the top is cleared.
			_fillRect( 0, 0, game_disp_width, game_disp_height-(game_disp_height-116));

			window_draw(app,0,game_disp_height-116,game_disp_width,116,4);

			__setColor(app,0xffffff);
			if(japan) {
				drawStringCenter( "クリアデータをセーブします｡" ,game_disp_width/2,game_disp_height-116+10);
			}
			else {
				drawStringCenter( "Save Clear Data." ,game_disp_width/2,game_disp_height-116+10);
			}
			draw_ptn(app,253,226,game_disp_height-116+86+app.curTim);
			break;

		// Phase 11 frees control, battle and map character images and starts loading mode 2. When
		// continuing a game (continue_flg), it also resets worpWalk and sets efe_wait_pha 2. Phase
		// processing resumes at KEY_DIR_MOVE once the loading row ends.
		case 11:
			ctl_img_free(app);
			btl_chr_img_init(app);
			map_chr_img_free(app);
			if(app.continue_flg!=0) {
				app.worpWalk=0;
				app.efe_wait_pha=2;
			}
			app.get_res_mode=2;
			app.get_res_mode_idx=0;
			app.draw_gage_len=0;
			app.gamPha=KEY_DIR_MOVE;
			app.sftKeyChg=0;
			break;

		case 12:
			// mapNum packs field*4+place, so field 3 place 1 gives 13. Place values 0–3 keep the
			// pairs distinct.
			app.mapNum=(sbyte)((app.scr_hensu[267]<<2)+app.scr_hensu[268]);
			gchr_init(app);
			scr_init(app,0);
			app.scr_hensu[0]=3;
			effect_work_init();
			map_bgm_req_set(app);
			app.air_ship_ofy=0;
			app.air_ship_addy=0;
			// A pending scr_flg[62] on field 0 is consumed here: it sets the airship offset, sets
			// scr_flg[KEY_DIR_24] to 2 and clears 58. If scr_flg[KEY_DIR_ANA_ALL4] is 3, it also
			// starts effect 11.
			if(app.scr_flg[62]!=0&&app.scr_hensu[267]==0) {
				app.air_ship_ofy=KEY_DIR_19;
				app.scr_flg[62]=0;
				app.scr_flg[KEY_DIR_24]=2;
				app.scr_flg[58]=0;
				if(app.scr_flg[KEY_DIR_ANA_ALL4]==3) {
					efe_set(app,11,4,KEY_ALL_WORK_IDX,KEY_ALL_WORK_IDX,0);
					app.scr_flg[KEY_DIR_ANA_ALL4]=0;
				}
			}
			if(app.continue_flg!=0&&app.scr_flg[KEY_DIR_24]==2) {
				app.air_ship_ofy=KEY_DIR_19;
			}
			// A fresh entry clears the KEY_DIR_7 variables from scr_hensu[100] and resets
			// encounters. A continued game may instead seed scr_hensu[631] with NextRandom%4+1,
			// which is 1–4 for a non-negative random value. This happens only when 631 and 645 are
			// 0 and scr_flg[870] is 0–3.
			if(app.continue_flg==0) {
				for(i=0;i<KEY_DIR_7;i++) {
					app.scr_hensu[100+i]=0;
				}
				encounter_init(app);
			}
			else if(app.scr_hensu[631]==0&&app.scr_hensu[645]==0&&app.scr_flg[870]>=0&&app.scr_flg[870]+1<5) {
				app.scr_hensu[631]=(short)(NextRandom(app)%4+1);
			}
			app.scr_hensu[230]=0;
			app.mnuFlg=0;
			app.selMnu=0;
			app.map_rewrite_flg=1;
			app.gamPha=KEY_DIR_0;
			app.joy_wait=8;
			app.map_effect_mode=0;
			map_ptn_tbl_get(app,app.scr_hensu[267],app.scr_hensu[268]);
			map_ex_ptn_tbl_get(app,app.scr_hensu[267],app.scr_hensu[268]);
			app.scr_loop_flg=0;
			// Only field 0 scrolls in a loop.
			if(app.scr_hensu[267]==0) {
				app.scr_loop_flg=1;
			}
			// The scroll layer is configured, pushed, then bounded by scr_min/scr_max. Stop and
			// warp data for the same field and place are fetched after that.
			v2_scr_data_set(app,0,0,0,0,app.map_put_size_x,app.map_put_size_y);
			v2_scr_push(app,0);
			v2_scr_stop_set(app,0,app.scr_min_x,app.scr_min_y,app.scr_max_x,app.scr_max_y);
			map_stop_get(app,app.scr_hensu[267],app.scr_hensu[268]);
			map_worp_get(app,app.scr_hensu[267],app.scr_hensu[268]);
			// scr_flg[60] is a one-shot request: consuming it sets scr_flg[59] to 1; without it,
			// 59 is cleared.
			if(app.scr_flg[60]==0) {
				app.scr_flg[59]=0;
			}
			else {
				app.scr_flg[59]=1;
				app.scr_flg[60]=0;
			}
			app.scr_btl_field=-1;
			__setColor(app,0x000000);
			_fillRect( 0, 0, game_disp_width, game_disp_height);
			map_name_chk(app,app.scr_hensu[229]);
			if(app.scr_flg[KEY_DIR_ANA_ALL4]>=2) {
				efe_set(app,11,4,KEY_ALL_WORK_IDX,KEY_ALL_WORK_IDX,0);
				app.scr_flg[KEY_DIR_ANA_ALL4]=0;
			}
			// 9999 in map_escape_tbl is the value that keeps scr_hensu[237]; any other first entry
			// clears it.
			if(map_escape_tbl[app.scr_hensu[229]][0]!=9999) {
				app.scr_hensu[237]=0;
			}
			break;

		// Phases 20–23 form the load slot screen. Phase 20 runs once: it copies the selection
		// state into the bk_ fields for cancel, rebuilds the slot summaries, and puts the cursor
		// on the last saved slot sys_save[3]. It then moves to KEY_DIR_8, the slot list; KEY_DIR_9
		// is the yes/no prompt.
		case 20:
		case 21:
		case 22:
		case 23:
			if(app.gamPha==20) {
				app.sftKeyChg=3;

				app.bk_selNum=app.selNum;
				app.bk_selVec=app.selVec;
				app.bk_selMax=app.selMax;
				app.bk_selXlen=app.selXlen;
				app.bk_selLoopMode=app.selLoopMode;

				app.menu_csr=app.sys_save[3];
				app.menu_idx_start=0;
				save_item_make(app);

				app.gamPha=KEY_DIR_8;
				app.sftKeyChg2=9;
				app.genCnt=0;
				app.genFlg=0;
				app.delFlg=0;
				app.selGrp=1;
				if(app.title_jump!=0) {
					app.sftKeyChg2=0;
				}
			}
			string	str2="";
		
			sta2=0;
			
			snd_on_off_chk(app);
			
			window_draw(app,0,0,game_disp_width,game_disp_height,8192);
			window_draw(app,0,1,game_disp_width,KEY_DIR_8,128);
		
			window_draw(app,2,KEY_DIR_9,236,113,65);

			window_draw(app,2,135,61,KEY_DIR_ANA_ALL,32768);

			gradation(app,2,188,game_disp_width-4,KEY_DIR_ANA_ALL,0x4B894B,0x1D3A1C);

			for(i=0;i<4;i++) {
				window_draw(app,i*60,186,60,KEY_DIR_ALL,32768);
			}

			__setColor(app,0xffffff);
			setHutiColor(app,0);
			if(app.hikitugi_jump==0) {
				if(japan) {
					drawString_sub(app,"ロード",6,6,4);
				}
				else {
					drawString_sub(app,"Load",6,6,4);
				}
			}
			else {
				if(japan) {
					drawString_sub(app,"引継ぎ",6,6,4);
				}
				else {
					drawString_sub(app,"Carry over",6,6,4);
				}
			}


			if(app.title_jump==0) {
				draw_now_time(app,165,8);
			}

			// When sys_save[KEY_DIR_8] is non-zero, the value sint_get reads at index 0 of
			// kakin_hensu is shown in the header.
			if(app.sys_save[KEY_DIR_8]!=0) {
				draw_kazu(app,sint_get(app,app.kakin_hensu, 0),1,138,8);
			}
			if(app.gamPha==KEY_DIR_8) {
				if(app.genCnt==0) {
					// menu_proc reads the slot list only while the popup is closed and selGrp or
					// title_jump is set; otherwise menu_sel is -1.
					if(app.selGrp!=0||app.title_jump!=0) {
						app.menu_sel=menu_proc(app,app.menu_one_page_data,3,3,-1,-1,95,0,-1,app.cur_col,-1,USER_KEY_BUTTON_MAX,3);
					}
					else {
						app.menu_sel=-1;
					}
				}
				else {
					app.menu_sel=-1;
				}

				for(i=0;i<3;i++) {
					save_item_draw(app,i,(game_disp_width-640)/2+5,65+102*i,app.menu_csr);
				}
				// u moves the first counter down by KEY_DIR_MOVE when the slot has no second value
				// (entry 75 is 0). With a second value, the counters sit at 148 and 160.
				u=KEY_DIR_MOVE;
				if(app.sav_tmp_dat[app.menu_csr][75]!=0) {
					u=0;
				}

				if(app.sav_tmp_dat[app.menu_csr][0]!=0) {
					__setColor(app,0xffffff);
					if(japan) {
						str2=string.Format("難易度:{0}",opt_dat_str[11][app.sav_tmp_dat[app.menu_csr][71]]);
					}
					else {
						str2=string.Format( "Difficulty: {0}",e_opt_dat_str[11][app.sav_tmp_dat[app.menu_csr][71]] );
					}
					drawStringCenter(str2,139,154);
					// The counter joins entry 8 (shifted left by KEY_DIR_3) with the low 16 bits
					// of entry 7 of the slot summary.
					draw_kazu(app,((app.sav_tmp_dat[app.menu_csr][8]&0xffff)<<KEY_DIR_3)|(app.sav_tmp_dat[app.menu_csr][7]&0xffff),1,KEY_DIR_ANA_ALL3,148+u);

					if(app.sav_tmp_dat[app.menu_csr][75]!=0) {
						draw_kazu(app,app.sav_tmp_dat[app.menu_csr][74],1,KEY_DIR_ANA_ALL3,160);
					}
				}
				else {
					draw_kazu(app,0,1,KEY_DIR_ANA_ALL3,148+u);
				}
				draw_ptn(app,150,8,138+u);
				if(app.sav_tmp_dat[app.menu_csr][75]!=0) {
					draw_ptn(app,151,8,160);
				}
				if(app.selGrp!=0||app.title_jump!=0) {

					// A slot is accepted only if it holds data, no 0x300 bit is in joyTrg, and, in
					// carry-over mode, the cursor slot's first entry has bit 0x02 or 0x04.
					// Otherwise a dialog opens and the dialog block at the top handles the
					// following frames.
					if(app.menu_sel!=-1&&(app.joyTrg&0x300)==0) {
						if(app.sav_tmp_dat[app.menu_sel][0]!=0) {
							if(app.hikitugi_jump==0 || (app.sav_tmp_dat[app.menu_csr][0]&(0x02|0x04))!=0) {
								sel_ctrl_init(app,1,1,2);
								app.gamPha=KEY_DIR_9;
								app.sftKeyChg2=0;
							}
							else {
								if(japan) {
									dialog(app,"☆か★付きデータを選択して下さい");
								}
								else {
									dialog(app,"Select the data with a ☆ or a ★.");
								}
							}
						}
					}
				}
			}
			else if(app.gamPha==KEY_DIR_9) {
				for(i=0;i<3;i++) {
					save_item_draw(app,i,(game_disp_width-640)/2+5,65+102*i,app.menu_csr);
				}
				window_draw(app,0,125,game_disp_width,KEY_DIR_ANA_ALL,128);

				__setColor(app,0xffffff);
				if(app.hikitugi_jump==0) {
					if(japan) {
						str2=string.Format( "Data.{0}をロードしますか?" ,app.menu_sel+1);
					}
					else {
						str2=string.Format( "Load Data {0}?" ,app.menu_sel+1);
					}
					drawStringCenter(str2,game_disp_width/2,135);
				}
				else {
					if(japan) {
						str2=string.Format( "Data.{0}から引継ぎますか?" ,app.menu_sel+1);
					}
					else {
						str2=string.Format( "Carry over Data {0}?" ,app.menu_sel+1);
					}
					drawStringCenter(str2,game_disp_width/2,135);
				}

				// d1 is the yes/no index from sel_ctrl, which was started at 1 by sel_ctrl_init.
				// Index 1 returns to the slot list.
				d1=sel_ctrl(app);

				for(i=0;i<2;i++) {
					__setColor(app,0xffffff);

					w=0;
					if(i==d1) {
						cur_disp(app,62+d1*68,149,KEY_DIR_ASTER,KEY_DIR_21,0);

						__setColor(app,0xffff00);
						setHutiColor(app,0);
						w|=4;
					}
					if(japan) {
						drawString_sub(app,ask_str[i],68+i*68,151,w);
					}
					else {
						drawString_sub(app,e_ask_str[i],68+i*68,151,w);
					}
				}
				if((app.joyTrg&_KEY_DIR_SELECT)!=0&&(app.joyTrg&_KEY_DIR_SOFT1)==0) {
					if(d1==1) {
						snd_req_sub(app,KEY_DIR_4,1);
						app.gamPha=KEY_DIR_8;

						app.sftKeyChg2=0;
					}
					else {
						// On yes, sound stops and images 1–3 are deleted. The slot record
						// 1+menu_sel is then read: 4239 bytes, which is 901 flag bytes plus 2×1669
						// bytes of shorts starting at byte 901.
						app.sync_time=KEY_DIR_ALL;
						snd_stop(app,0);

						image_delete(app,1);
						image_delete(app,2);
						image_delete(app,3);
						if(app.hikitugi_jump==0) {

							data_idx_load(app,app.any_buff,1+app.menu_sel,4239);
							
							data_move_byte2byte(app.scr_flg, app.any_buff,0,0,901);
							data_move_byte2short(app.scr_hensu, app.any_buff,0,901,1669);
							
							
							load_set(app,false);
						}
						else {
							// Carry-over first starts a new game, reads the slot into
							// mem_flg/mem_hensu, and then copies only chosen flag and variable
							// ranges into the live state. Everything else keeps its new-game
							// value.
							new_game_set(app);
							data_idx_load(app,app.any_buff,1+app.menu_sel,4239);
							data_move_byte2byte(app.mem_flg,app.any_buff,0,0,901);
							data_move_byte2short(app.mem_hensu,app.any_buff,0,901,1669);

							for(i=500;i<560;i++) {
								app.scr_flg[i]=app.mem_flg[i];
							}
							for(i=560;i<870;i++) {
								app.scr_flg[i]=app.mem_flg[i];
							}
							for(i=871;i<891;i++) {
								app.scr_flg[i]=app.mem_flg[i];
							}

							for(i=250;i<=SYS_KEY_BUTTON_ON;i++) {
								app.scr_hensu[i]=app.mem_hensu[i];
							}
							for(i=0;i<4;i++) {
								// Four 2-short values at 259+2i are copied through
								// sint_get/sint_set, together with single entries from several
								// per-character ranges.
								sint_set(app,app.scr_hensu,259+(i<<1), sint_get(app,app.mem_hensu,259+(i<<1)));
								app.scr_hensu[294+i]=app.mem_hensu[294+i];
								app.scr_hensu[273+i]=app.mem_hensu[273+i];

								app.scr_hensu[521+i]=app.mem_hensu[521+i];
								app.scr_hensu[525+i]=app.mem_hensu[525+i];
								app.scr_hensu[533+i]=app.mem_hensu[533+i];
								app.scr_hensu[472+i]=app.mem_hensu[472+i];
								app.scr_hensu[476+i]=app.mem_hensu[476+i];
							}

							for(i=278;i<=425;i++) {
								app.scr_hensu[i]=app.mem_hensu[i];
							}

							for(i=448;i<=463;i++) {
								app.scr_hensu[i]=app.mem_hensu[i];
							}
							for(i=488;i<=517;i++) {
								app.scr_hensu[i]=app.mem_hensu[i];
							}
							for(i=648;i<=657;i++) {
								app.scr_hensu[i]=app.mem_hensu[i];
							}
							for(i=429;i<=441;i++) {
								app.scr_hensu[i]=app.mem_hensu[i];
							}

							for(i=668;i<1669;i++) {
								app.scr_hensu[i]=app.mem_hensu[i];
							}
							// A carried scr_hensu[330] of -1 is replaced with KEY_DIR_ANA_ALL3.
							if(app.scr_hensu[330]==-1) {
								app.scr_hensu[330]=KEY_DIR_ANA_ALL3;
							}

							item_soubi(app,0,9999,0,-1);
							item_soubi(app,2,9999,0,-1);
							item_soubi(app,1,9999,0,-1);
							item_soubi(app,3,9999,0,-1);

							app.scr_hensu[224]=app.mem_hensu[224];
							app.scr_hensu[225]=app.mem_hensu[225];
							app.scr_hensu[242]=app.mem_hensu[242];
							app.scr_hensu[243]=app.mem_hensu[243];

							app.scr_hensu[546]=app.mem_hensu[546];
							app.scr_hensu[547]=app.mem_hensu[547];
							app.scr_hensu[661]=app.mem_hensu[661];

							app.scr_hensu[665]=app.mem_hensu[665];
							app.scr_hensu[667]=app.mem_hensu[667];
							app.scr_hensu[429]=app.mem_hensu[429];
							app.hikitugi_jump=0;

							// The carried scr_hensu[665] is also stored in sys_save[KEY_DIR_0] and
							// written to storage immediately.
							app.sys_save[KEY_DIR_0]=(sbyte)app.scr_hensu[665];
							data_idx_save(app,app.sys_save,0,0,SYS_KEY_BUTTON_ON);

							for(i=0;i<4;i++) {
								name_str_set(app,i);
							}

							app.scr_flg[113]=app.mem_flg[113];
							app.scr_flg[204]=app.mem_flg[204];
							
							// For each of the four characters, HP is set from chr_hp_get, and
							// scr_hensu[286+i] is rebuilt as the sum of entries 290+i, 306+i and
							// 294+i (10+5+3 gives 18). Entry 464+i is cleared.
							for(i=0;i<4;i++) {
								sint_set(app,app.scr_hensu,278+(i<<1),chr_hp_get(app,i,0));
								app.scr_hensu[286+i]=(short)(app.scr_hensu[290+i]+app.scr_hensu[306+i]+app.scr_hensu[294+i]);
								app.scr_hensu[464+i]=0;
							}

							app.scr_hensu[656]=0;

							// item_chk re-runs for items whose counts are kept in scr_flg. The
							// count for item KEY_DIR_13 is in 586 and for item 61 in 621. Items
							// 265–298, except 282, 283 and 288, use scr_flg[500+i-265], so item
							// 270 reads scr_flg[505]. Zero counts skip the call.
							app.item_chk_cnt=app.scr_flg[586];
							if(app.item_chk_cnt!=0) {
								item_chk(app,KEY_DIR_13,0);
							}
							app.item_chk_cnt=app.scr_flg[621];
							if(app.item_chk_cnt!=0) {
								item_chk(app,61,0);
							}
							for(i=265;i<299;i++) {
								if(i!=282&&i!=283&&i!=288) {
									app.item_chk_cnt=app.scr_flg[500+i-265];
									if(app.item_chk_cnt != 0) {
										item_chk(app,i,0);
									}
								}
							}

							have_item_list_reset(app);
							app.title_jump=0;
						}

						// Both load paths clear KEY_DIR_0 kept messages and set sta2, so the
						// cancel check below cannot also fire this frame.
						for(i=0;i<KEY_DIR_0;i++) {
							app.scr_keep_msg[i]="";
							app.scr_keep_name_idx[i]=-1;
						}
						app.scr_keep_msg_idx=0;
						sta2=1;
					}
				}
				else if((app.joyTrg&_KEY_DIR_SOFT1)!=0) {
					snd_req_sub(app,KEY_DIR_4,1);
					app.gamPha=KEY_DIR_8;
					sta2=1;

					app.sftKeyChg2=0;
				}
			}
			// Cancel from the slot list restores the selection state saved on entry and returns to
			// bk_gamPha with its music. title_jump and btl_jump clear their own mnuFlg bits.
			// sftKeyChg2 ends as 7 because the later assignment wins.
			if((app.joyTrg&_KEY_DIR_SOFT1)!=0&&sta2==0&&app.genCnt==0) {
				snd_req_sub(app,KEY_DIR_4,1);

				app.selNum=app.bk_selNum;
				app.selVec=app.bk_selVec;
				app.selMax=app.bk_selMax;
				app.selXlen=app.bk_selXlen;
				app.selLoopMode=app.bk_selLoopMode;
				app.gamPha=app.bk_gamPha;

				bgm_req(app,app.bk_bgm);
				
				sel_ctrl_sub_init(app,2,app.selSys,6,3,1);
				if(app.title_jump!=0) {
					app.mnuFlg&=~0x00000010;
					app.sftKeyChg2=0;

					app.sftKeyChg2=7;
				}
				if(app.btl_jump!=0) {
					app.mnuFlg&=~0x00000020;
					app.sftKeyChg=3;
					app.sftKeyChg2=0;

					app.scr_hensu[7]=0;
					app.joyTrg&=~0x100L;
				}

				app.map_rewrite_flg=1;
				app.title_jump=0;
			}
			break;

		// Phases 24–27 form the save slot screen. Phase 24 sets up as phase 20 does, also sets
		// scr_flg[KEY_DIR_22] to -1, and moves to KEY_DIR_12, the slot list. KEY_DIR_13 is the
		// yes/no prompt, and the final else shows the saved message. clr_save_flg changes the
		// labels and makes the save write the mem_ arrays rather than the live state.
		case 24:
		case 25:
		case 26:
		case 27:
			if(app.gamPha==24) {
				app.sftKeyChg=3;

				app.bk_selNum=app.selNum;
				app.bk_selVec=app.selVec;
				app.bk_selMax=app.selMax;
				app.bk_selXlen=app.selXlen;
				app.bk_selLoopMode=app.selLoopMode;

				app.scr_flg[KEY_DIR_22]=(sbyte)-1;
				app.menu_csr=app.sys_save[3];
				app.menu_idx_start=0;
				save_item_make(app);


				app.gamPha=KEY_DIR_12;

				if(app.title_jump==1) {
					app.sftKeyChg2=0;
				}
				if(app.clr_save_flg!=0) {
					app.sftKeyChg=9;
					app.sftKeyChg2=0;
				}

				app.genCnt=0;
				app.genFlg=0;
				app.delFlg=0;
				app.selGrp=1;
			}
			string	str;
		
			sta2=0;
			
			snd_on_off_chk(app);
			
			window_draw(app,0,0,game_disp_width,game_disp_height,8192);
			window_draw(app,0,1,game_disp_width,KEY_DIR_8,128);
		
			window_draw(app,2,KEY_DIR_9,236,113,65);

			window_draw(app,2,135,61,KEY_DIR_ANA_ALL,32768);

			gradation(app,2,188,game_disp_width-4,KEY_DIR_ANA_ALL,0x4B894B,0x1D3A1C);

			for(i=0;i<4;i++) {
				window_draw(app,i*60,186,60,KEY_DIR_ALL,32768);
			}

			__setColor(app,0xffffff);
			setHutiColor(app,0);

			if(japan) {
				drawString_sub(app,"セーブ",6,6,4);
			}
			else {
				drawString_sub(app,"Save",6,6,4);
			}

			draw_now_time(app,165,8);

			if(app.sys_save[KEY_DIR_8]!=0) {
				draw_kazu(app,sint_get(app,app.kakin_hensu, 0),1,138,9);
			}
			if(app.gamPha==KEY_DIR_12) {
				if(app.genCnt==0) {
					if(app.selGrp!=0||app.title_jump!=0) {
						app.menu_sel=menu_proc(app,app.menu_one_page_data,3,3,-1,-1,95,0,-1,app.cur_col,-1,USER_KEY_BUTTON_MAX,3);
					}
					else {
						app.menu_sel=-1;
					}
				}
				else {
					app.menu_sel=-1;
				}

				for(i=0;i<3;i++) {
					save_item_draw(app,i,(game_disp_width-640)/2+5,65+102*i,app.menu_csr);
				}
				u=KEY_DIR_MOVE;
				if(app.sav_tmp_dat[app.menu_csr][75]!=0) {
					u=0;
				}

				if(app.sav_tmp_dat[app.menu_csr][0]!=0) {
					__setColor(app,0xffffff);
					if(japan) {
						str=string.Format( "難易度:{0}",opt_dat_str[11][app.sav_tmp_dat[app.menu_csr][71]]);
					}
					else {
						str=string.Format( "Difficulty: {0}" ,e_opt_dat_str[11][app.sav_tmp_dat[app.menu_csr][71]]);
					}
					drawStringCenter(str,139,154);
					draw_kazu(app,((app.sav_tmp_dat[app.menu_csr][8]&0xffff)<<KEY_DIR_3)|(app.sav_tmp_dat[app.menu_csr][7]&0xffff),1,KEY_DIR_ANA_ALL3,148+u);

					if(app.sav_tmp_dat[app.menu_csr][75]!=0) {
						draw_kazu(app,app.sav_tmp_dat[app.menu_csr][74],1,KEY_DIR_ANA_ALL3,160);
					}
				}
				else {
					draw_kazu(app,0,1,KEY_DIR_ANA_ALL3,148+u);
				}
				draw_ptn(app,150,8,138+u);
				if(app.sav_tmp_dat[app.menu_csr][75]!=0) {
					draw_ptn(app,151,8,160);
				}
				// While the return-to-title popup is open (genCnt non-zero), keys 0x40/0x80 toggle
				// genFlg only up to genCnt 2. Keys 0x100/0x400 answer it. Select at genCnt 1 with
				// genFlg 0 goes to phase 5; every other answer lowers genCnt by one, never below
				// 0.
				if(app.selGrp!=0||app.title_jump!=0||app.clr_save_flg!=0||app.genCnt!=0) {
					if(app.menu_sel!=-1&&(app.joyTrg&0x300)==0&&app.genCnt==0) {
						sel_ctrl_init(app,1,1,2);
						app.gamPha=KEY_DIR_13;
						app.sftKeyChg=3;
						app.sftKeyChg2=0;

					}
					else if(app.genCnt!=0) {
						if((app.joyCnt&(0x40|0x80))!=0) {
							if(app.genCnt<=2) {
								app.genFlg=(sbyte)((app.genFlg+1)&1);
								snd_req_sub(app,KEY_DIR_3,1);
							}	
						}
						else if((app.joyTrg&(0x100|0x400))!=0) {
							snd_req_sub(app,KEY_DIR_4,1);
							if((app.joyTrg&_KEY_DIR_SELECT)!=0) {
								if(app.genCnt==1&&app.genFlg==0) {
									app.gamPha=5;
								}
								else {
									app.sftKeyChg=9;
									if(app.clr_save_flg==0) {
										app.sftKeyChg=3;
										app.sftKeyChg2=9;
									}
									else {
										app.sftKeyChg=9;
										app.sftKeyChg2=0;

									}
									
									app.genCnt--;
									if(app.genCnt<0) {
										app.genCnt=0;
									}
								}
							}
							else {
								app.sftKeyChg=9;
								if(app.clr_save_flg==0) {
									app.sftKeyChg=3;
									app.sftKeyChg2=9;
								}
								else {
									app.sftKeyChg=9;
									app.sftKeyChg2=0;
								}
								
								app.genCnt--;
								if(app.genCnt<0) {
									app.genCnt=0;
								}
							}
						}
					
						if(app.genCnt==1) {
							window_draw(app,0,125,game_disp_width,KEY_DIR_ANA_ALL,128);

							__setColor(app,0xffffff);
							if(japan) {
								drawStringCenter( "タイトルに戻りますか?" ,game_disp_width/2,135);
							}
							else {
								drawStringCenter( "Return to title?" ,game_disp_width/2,135);
							}
							for(i=0;i<2;i++) {
								__setColor(app,0xffffff);

								w=0;
								if(i==app.genFlg) {
									cur_disp(app,62+app.genFlg*68,149,KEY_DIR_ASTER,KEY_DIR_21,0);

									__setColor(app,0xffff00);
									setHutiColor(app,0);
									w|=4;
								}
								if(japan) {
									drawString_sub(app, ask_str[i] ,68+i*68,151,w);
								}
								else {
									drawString_sub(app, e_ask_str[i] ,68+i*68,151,w);
								}
							}
						}
						else {
							// When genCnt is above 1 nothing is drawn, and this break leaves the
							// switch, skipping the cancel check at the end of the case.
							break;
						}
					}
				}
			}
			else if(app.gamPha==KEY_DIR_13) {
				for(i=0;i<3;i++) {
					save_item_draw(app,i,(game_disp_width-640)/2+5,65+102*i,app.menu_csr);
				}
				window_draw(app,0,125,game_disp_width,KEY_DIR_ANA_ALL,128);

				__setColor(app,0xffffff);
				if(japan) {
					str=string.Format( "Data.{0}にセーブしますか?" ,app.menu_sel+1);
				}
				else {
					str=string.Format( "Save to Data {0}?" ,app.menu_sel+1);
				}
				drawStringCenter(str,game_disp_width/2,135);

				// Play time is read once here, before the choice is handled, so the saved time
				// matches the frame the prompt was answered.
				tim=tim2=now_get_game_time(app);
				d1=sel_ctrl(app);

				for(i=0;i<2;i++) {
					__setColor(app,0xffffff);

					w=0;
					if(i==d1) {
						cur_disp(app,62+d1*68,149,KEY_DIR_ASTER,KEY_DIR_21,0);

						__setColor(app,0xffff00);
						setHutiColor(app,0);
						w|=4;
					}
					if(japan) {
						drawString_sub(app,ask_str[i],68+i*68,151,w);
					}
					else {
						drawString_sub(app,e_ask_str[i],68+i*68,151,w);
					}
				}
				if((app.joyTrg&_KEY_DIR_SELECT)!=0&&(app.joyTrg&_KEY_DIR_SOFT1)==0) {
					app.gamPha=KEY_DIR_12;
					snd_req_sub(app,KEY_DIR_4,1);
					if(app.clr_save_flg!=0) {
						app.sftKeyChg=9;
					}

					if(d1==0) {
						// Entries 246, 247 and 7 are kept in keep_msg_game before a kakin_jump
						// save changes them. They are restored after the save only when
						// kakin_jump_flg is 3.
						app.keep_msg_game[0]=app.scr_hensu[246];
						app.keep_msg_game[1]=app.scr_hensu[247];
						app.keep_msg_game[2]=app.scr_hensu[7];

						if(app.kakin_jump_flg!=0) {
							app.scr_hensu[7]=1;

							app.scr_hensu[246]=0;
							app.scr_hensu[247]=0;
						}

						// Normal save: play time in milliseconds is split into four 16-bit parts
						// in scr_hensu[250..253], using shifts 0, KEY_DIR_3, KEY_DIR_19 and
						// KEY_DIR_ASTER. It is then split into hours, minutes and seconds in 254,
						// 255 and SYS_KEY_BUTTON_ON; 3,725,000 ms gives 1 h, 2 min, 5 s.
						if(app.clr_save_flg==0) {
							app.startGameTime=currentTimeMillis();

							app.scr_hensu[250]=(short)(tim&0xffff);
							app.scr_hensu[251]=(short)((tim>>KEY_DIR_3)&0xffff);
							app.scr_hensu[252]=(short)((tim>>KEY_DIR_19)&0xffff);
							app.scr_hensu[253]=(short)((tim>>KEY_DIR_ASTER)&0xffff);

							tim/=1000;
							app.scr_hensu[254]=(short)(tim/3600);tim%=3600;
							app.scr_hensu[255]=(short)(tim/60);tim%=60;
							app.scr_hensu[SYS_KEY_BUTTON_ON]=(short)tim;

							// The live state is copied into mem_ so that flags 110 and 112 are
							// cleared only in the saved copy. It is then packed into any_buff in
							// the same 901 + 2×1669 layout the load reads.
							for(i=0;i<901;i++) {
								app.mem_flg[i]=app.scr_flg[i];
							}
							for(i=0;i<1669;i++) {
								app.mem_hensu[i]=app.scr_hensu[i];
							}
							app.mem_flg[110]=0;
							app.mem_flg[112]=0;
							q_save(app,app.scr_hensu[551],app.scr_hensu[552],app.scr_hensu[662]);

							data_move_byte2byte(app.any_buff,app.mem_flg,0,0,901);
							data_move_short2byte(app.any_buff,app.mem_hensu,901,0,1669);
							data_idx_save(app,app.any_buff,1+app.menu_sel,0,4239);
						}
						else {
							// A clear-data save writes the time into mem_hensu only; the rest of
							// the mem_ arrays are saved as they already stand.
							app.startGameTime=currentTimeMillis();
					
							app.mem_hensu[250]=(short)(tim&0xffff);
							app.mem_hensu[251]=(short)((tim>>KEY_DIR_3)&0xffff);
							app.mem_hensu[252]=(short)((tim>>KEY_DIR_19)&0xffff);
							app.mem_hensu[253]=(short)((tim>>KEY_DIR_ASTER)&0xffff);

							tim/=1000;
							app.mem_hensu[254]=(short)(tim/3600);tim%=3600;
							app.mem_hensu[255]=(short)(tim/60);tim%=60;
							app.mem_hensu[SYS_KEY_BUTTON_ON]=(short)tim;
							app.mem_flg[110]=0;
							app.mem_flg[112]=0;

							data_move_byte2byte(app.any_buff,app.mem_flg,0,0,901);
							data_move_short2byte(app.any_buff,app.mem_hensu,901,0,1669);
							data_idx_save(app,app.any_buff,1+app.menu_sel,0,4239);

						}
						// sys_save[3] remembers the slot, so the next load or save screen opens on
						// it. The system save and kakin_hensu record 5 are written as well.
						app.sys_save[3]=(sbyte)app.menu_sel;
						data_idx_save(app,app.sys_save,0,0,SYS_KEY_BUTTON_ON);

						data_idx_save_short(app,app.kakin_hensu,5,0,2);

						app.sftKeyChg=0;
						sta2=1;

						save_item_make(app);
						app.gamPha=KEY_DIR_14;
					}
					else {
						app.sftKeyChg2=0;
					}
				}
				else if((app.joyTrg&_KEY_DIR_SOFT1)!=0) {
					snd_req_sub(app,KEY_DIR_4,1);
					app.gamPha=KEY_DIR_12;
					sta2=1;

					if(app.clr_save_flg!=0) {
						app.sftKeyChg=9;
					}
					app.sftKeyChg2=0;
				}
			}
			else {
				sta2=1;

				for(i=0;i<3;i++) {
					save_item_draw(app,i,(game_disp_width-640)/2+5,65+102*i,app.menu_csr);
				}
				window_draw(app,0,125,game_disp_width,KEY_DIR_ANA_ALL,128);

				__setColor(app,0xffffff);
				if(japan) {
					str=string.Format( "Data.{0}にセーブしました" ,app.menu_sel+1);
				}
				else {
					str=string.Format( "Saved to Data {0}." ,app.menu_sel+1);
				}
				drawStringCenter(str,game_disp_width/2,144);
				draw_ptn(app,253,226,162+app.curTim);

				// Confirming the message returns to the slot list unless a kakin_jump is pending.
				// In that case phase KEY_SENSOR_INIT is set; value 1 stops music and rewrites the
				// system save. Value 3 overrides the phase by restoring the earlier selection,
				// phase and music, plus the kept variables.
				if((app.joyTrg&_KEY_DIR_SELECT)!=0) {
					snd_req_sub(app,KEY_DIR_4,1);
					if(app.clr_save_flg==0) {
						app.sftKeyChg=3;
					}
					else {
						app.sftKeyChg=9;
					}
					app.genCnt=0;

					app.sftKeyChg2=0;

					app.gamPha=KEY_DIR_12;
					if(app.kakin_jump_flg!=0) {
						app.gamPha=KEY_SENSOR_INIT;
						if(app.kakin_jump_flg==1) {
							bgm_stop(app);
							data_idx_save(app,app.sys_save,0,0,SYS_KEY_BUTTON_ON);
						}
						else if(app.kakin_jump_flg==3) {
							app.selNum=app.bk_selNum;
							app.selVec=app.bk_selVec;
							app.selMax=app.bk_selMax;
							app.selXlen=app.bk_selXlen;
							app.selLoopMode=app.bk_selLoopMode;
							app.gamPha=app.bk_gamPha;

							bgm_req(app,app.bk_bgm);
							app.selSys=0;

							app.sftKeyChg=4;
							app.sftKeyChg2=0;

							sel_ctrl_init(app,0,0,3);
							app.scr_hensu[246]=app.keep_msg_game[0];
							app.scr_hensu[247]=app.keep_msg_game[1];
							app.scr_hensu[7]=app.keep_msg_game[2];
						}
					}
				}
			}
			// Cancel from the list normally restores the earlier selection, phase and music, with
			// extra steps that depend on kakin_jump_flg, title_jump and btl_jump. During a
			// clear-data or taiken save it instead opens the return-to-title popup with genFlg 1
			// preselected.
			if(sta2==0&&app.genCnt==0&&(app.joyTrg&_KEY_DIR_SOFT1)!=0) {
				snd_req_sub(app,KEY_DIR_4,1);
				if(app.clr_save_flg==0&&app.taiken_save_flg==0) {
					app.selNum=app.bk_selNum;
					app.selVec=app.bk_selVec;
					app.selMax=app.bk_selMax;
					app.selXlen=app.bk_selXlen;
					app.selLoopMode=app.bk_selLoopMode;
					app.gamPha=app.bk_gamPha;

					bgm_req(app,app.bk_bgm);
					if(app.kakin_jump_flg==0) {
						sel_ctrl_sub_init(app,2,app.selSys,6,3,1);
					}
					else {
						if(app.kakin_jump_flg!=3) {
							app.sftKeyChg=4;
							app.sftKeyChg2=0;

							sel_ctrl_init(app,0,0,3);
						}
						else {
							app.sftKeyChg=0;
							app.selSys=1;
							app.selGrp=0;
						}
					}
					if(app.title_jump!=0) {
						app.sftKeyChg2=KEY_DIR_7;
						app.sync_time=KEY_DIR_ALL;
						app.mnuFlg&=~0x00000030;
						app.map_rewrite_flg=1;

						app.scr_hensu[7]=0;
					}
					if(app.btl_jump!=0) {
						app.mnuFlg&=~0x00000020;
						app.sftKeyChg=3;
						app.sftKeyChg2=0;

						app.scr_hensu[7]=0;
						app.joyTrg&=~0x100L;
					}
					app.title_jump=0;
					app.kakin_jump_flg=0;
				}
				else {
					app.genCnt=1;
					app.genFlg=1;
					app.sftKeyChg=3;
					app.sftKeyChg2=0;
				}
			}
			break;

		// Phases 40 and 41 show the world map; phase 40 initialises once and switches to
		// KEY_DIR_28. Input is read only when efe_draw_flg and map_jump_flg are both 0. Keys in
		// mask 0x5000100 close the map: to phase KEY_DIR_3 with a rebuilt list when zukan_jump_flg
		// is 1, otherwise back to bk_gamPha.
		case 40:
		case 41:
			if(app.gamPha==40) {
				app.gamPha=KEY_DIR_28;
				app.sftKeyChg=3;

				app.map_name_pha=0;
				app.sftKeyChg2=0;

				app.player_max=(sbyte)player_num_get(app);
				app.selCurPos=app.show_chr=0;
				world_map_show_init(app);
			}

			app.sync_time=90;

			snd_on_off_chk(app);

			if(app.map_jump_flg!=4) {
				world_map_show(app);
			}
			if(app.efe_draw_flg==0&&app.map_jump_flg==0) {
				if((app.joyTrg&0x5000100L)!=0) {
					snd_req_sub(app,KEY_DIR_4,1);
					image_delete(app,1);
					
					if(app.zukan_jump_flg==1) {
						app.selCurPos=-1;
						app.itemIdx=app.itemIdxKeep;
						app.itemIdxSta=app.itemIdxStaKeep;
						app.gamPha=KEY_DIR_3;
						app.zukan_jump_flg=0;
						app.sftKeyChg2=KEY_DIR_27;
						alpha_mode=0;

						if(japan) {
							// Every table entry except the last gets a list slot. The slot holds
							// the entry when its value is below -1 or its bit (value+1) from
							// scr_hensu[873] is set, and -1 otherwise. have_item_list_max
							// therefore always ends at the table length minus 1.
							max=mon_zukan_narabi_tbl.Length-1;
							app.have_item_list_max=0;
							for(i=0;i<max;i++) {
								app.have_item_list[app.have_item_list_max]=-1;
								if(mon_zukan_narabi_tbl[i]<-1 ||
									sint_bit_get(app,app.scr_hensu,873,KEY_DIR_2,mon_zukan_narabi_tbl[i]+1)!=0) {

									app.have_item_list[app.have_item_list_max]=mon_zukan_narabi_tbl[i];
								}
								app.have_item_list_max++;
							}
						}
						else {
							max=e_mon_zukan_narabi_tbl.Length-1;
							app.have_item_list_max=0;
							for(i=0;i<max;i++) {
								app.have_item_list[app.have_item_list_max]=-1;
								if(e_mon_zukan_narabi_tbl[i]<-1 ||
									sint_bit_get(app,app.scr_hensu,873,KEY_DIR_2,e_mon_zukan_narabi_tbl[i]+1)!=0) {

									app.have_item_list[app.have_item_list_max]=e_mon_zukan_narabi_tbl[i];
								}
								app.have_item_list_max++;
							}
						}
					}
					else {
						app.gamPha=app.bk_gamPha;
						app.sync_time=KEY_DIR_ALL;
					}
				}
				else {
					// With no exit key, the list cursor, drag position and scroll bar are updated
					// instead.
					item_csr_ctrl(app,4,app.have_item_list_max,1);
					drag_button_idx_chk(0,app.itemIdxSta);
					sbar_key_chk(app);
				}
			}
			break;

		// Phase 50 clears scr_flg[110], blackens the screen, stops music, requests BGM 0 and moves
		// to KEY_DIR_ASTER.
		case 50:
			app.gamPha=KEY_DIR_ASTER;
			app.scr_flg[110]=0;

			app.selGrp=0;
			app.sftKeyChg=KEY_DIR_5;
			app.sftKeyChg2=0;

			__setColor(app,0x000000);
			_fillRect( 0, 0, game_disp_width, game_disp_height);

			bgm_stop(app);

			bgm_req(app,0);
			app.bk_bgm=0;
			break;
		// Phase 48 shows text pages. Page 0 shows 14 or 10 lines depending on scr_flg[202], and
		// page 1 shows 11 lines. Soft key 1 goes from page 0 to 1; on page 1 it clears the screen
		// and moves to KEY_DIR_31.
		case 48:
			snd_on_off_chk(app);

			window_draw(app,0,0,game_disp_width,game_disp_height,4);

			__setColor(app,0xffffff);
			if(app.selGrp==0) {
				if(app.scr_flg[202]==0) {
					for(i=0;i<14;i++) {
						if(japan) {
							drawStringCenter(deb_setumei_str[i], game_disp_width/2,KEY_DIR_31+i*14);
						}
						else {
							drawStringCenter(e_deb_setumei_str[i], game_disp_width/2,KEY_DIR_31+i*14);
						}
					}
				}
				else {
					for(i=0;i<10;i++) {
						if(japan) {
							drawStringCenter(deb_setumei_str2[i], game_disp_width/2,155+i*14);
						}
						else {
							drawStringCenter(e_deb_setumei_str2[i], game_disp_width/2,155+i*14);
						}
					}
				}
			}
			else {
				for(i=0;i<11;i++) {
					if(japan) {
						drawStringCenter(deb_setumei_str3[i], game_disp_width/2,KEY_DIR_30+i*14);
					}
					else {
						drawStringCenter(e_deb_setumei_str3[i], game_disp_width/2,KEY_DIR_30+i*14);
					}
				}
			}

			if((app.joyTrg&_KEY_DIR_SOFT1)!=0) {
				snd_req_sub(app,KEY_DIR_4,1);

				if(app.selGrp==0) {
					app.selGrp++;
				}
				else {
					app.gamPha=KEY_DIR_31;
					app.selGrp=0;

					app.sftKeyChg=0;

					__setColor(app,0x000000);
					_fillRect( 0, 0, game_disp_width, game_disp_height);
				}
			}
			break;
		}

		// When soft_all_chg_chk is non-zero, both labels are set to entry 0. The queued changes
		// below run after this, so they can replace those labels in the same frame.
		if(soft_all_chg_chk(app)!=0) {
			if(japan) {
				_setSoftLabel(app,1,sftKeyTbl[0]);
				_setSoftLabel(app,0,sftKeyTbl[0]);
			}
			else {
				_setSoftLabel(app,1,e_sftKeyTbl[0]);
				_setSoftLabel(app,0,e_sftKeyTbl[0]);
			}
		}
		// A queued label is written only if it differs from the one shown, and the queue always
		// resets to -1. Queuing the current value does nothing; zeroing sftKeyNum first forces a
		// rewrite.
		if(app.sftKeyChg!=-1) {
			if(app.sftKeyNum!=app.sftKeyChg) {
				if(japan) {
					_setSoftLabel(app,0,sftKeyTbl[app.sftKeyChg]);
				}
				else {
					_setSoftLabel(app,0,e_sftKeyTbl[app.sftKeyChg]);
				}
				app.sftKeyNum=app.sftKeyChg;
			}
			app.sftKeyChg=-1;
		}
		
		if(app.sftKeyChg2!=-1) {
			if(app.sftKeyNum2!=app.sftKeyChg2) {
				if(japan) {
					_setSoftLabel(app,1,sftKeyTbl[app.sftKeyChg2]);
				}
				else {
					_setSoftLabel(app,1,e_sftKeyTbl[app.sftKeyChg2]);
				}
				app.sftKeyNum2=app.sftKeyChg2;
			}
			app.sftKeyChg2=-1;
		}
		
		// Second half of the keep_data_chk_start bracket, run after every phase on frames that
		// reach this point.
		if(app.keep_data_chk_start!=0) {
			ijyou_soubi_chk(app);
		}
	}		
}
