public partial class gameSystem {
	/// <summary>
	/// Returns dam after a fixed chain of integer adjustments. Each step truncates, so reordering
	/// steps changes results. Mode 0 reads the str/def bonus arrays and mode 1 the mnd/mdef arrays;
	/// any other mode skips that stat stage. Most later steps depend on the skill row at
	/// app.skillIdxSta and on flag bits of use_idx and target_idx. The method can also increase
	/// app.dam_req_num, so repeated calls are not independent.
	/// </summary>
	private int add_para_hosei_dam_get(GameLib app, int use_idx, int target_idx, int dam, int mode) {
		int add, lp, zoku, typ;
		// The two tables are read in pairs: ace_no_tbl[i] counts only when the target's zoku
		// equals ace_zoku_tbl[i].
		int[] ace_no_tbl   = {219, 220, 221, 222};
		int[] ace_zoku_tbl = {1, 2, 3, 5};
		if (mode == 0) {
			add = app.btl_chr_add_str[use_idx] + app.btl_chr_add_str2[use_idx];
			if (add != 0) {
				// A positive total counts the first bonus twice, while a negative total uses the
				// plain sum. Example: str 10, str2 5 gives factor 25, so 200 becomes 250.
				if (add > 0) {
					dam += dam * ((app.btl_chr_add_str[use_idx] << 1) + app.btl_chr_add_str2[use_idx]) / 100;
				} else {
					dam += dam * add / 100;
				}
			}
			add = app.btl_chr_add_def[target_idx] + app.btl_chr_add_def2[target_idx];
			// When skill column 8 is 174, a positive defense total is ignored but a negative one
			// still applies. Subtracting a negative percentage raises the damage.
			if (skill_data_tbl[app.skillIdxSta][8] != 174 || add < 0) {
				if (add != 0) {
					dam -= dam * add / 100;
				}
			}
		} else if (mode == 1) {
			add = app.btl_chr_add_mnd[use_idx] + app.btl_chr_add_mnd2[use_idx];
			if (add != 0) {
				if (add > 0) {
					dam += dam * ((app.btl_chr_add_mnd[use_idx] << 1) + app.btl_chr_add_mnd2[use_idx]) / 100;
				} else {
					dam += dam * add / 100;
				}
			}
			add = app.btl_chr_add_mdef[target_idx] + app.btl_chr_add_mdef2[target_idx];
			if (add != 0) {
				// The mirror of the attack rule: column 8 value 220 ignores a positive mdef total.
				// A negative total doubles its first part, so mdef -10 with mdef2 0 turns 100 into
				// 120.
				if (skill_data_tbl[app.skillIdxSta][8] != 220 || add < 0) {
					if (add < 0) {
						dam -= dam * ((app.btl_chr_add_mdef[target_idx] << 1) + app.btl_chr_add_mdef2[target_idx]) / 100;
					} else {
						dam -= dam * add / 100;
					}
				}
			}
		}
		// Only targets at or above btl_ply_max get this stage. Their zoku comes from btl_mst_zoku,
		// indexed from zero by subtracting btl_ply_max.
		if (target_idx >= btl_ply_max) {
			zoku = app.btl_mst_zoku[target_idx - btl_ply_max];
			// Needs bit 1024 set and the sign bit (int.MinValue) clear. Subtracting dam >> 1 keeps
			// the odd remainder, so 101 becomes 51.
			if ((app.btl_chr_flg2[target_idx] & 1024) != 0 && (app.btl_chr_flg2[target_idx] & int.MinValue) == 0) {
				dam -= dam >> 1;
			}
			if (zoku == 5) {
				if (skill_data_tbl[app.skillIdxSta][9] == 219) {
					dam += dam * 35 / 100;
				}
				if (CheckChrWeapon(app, use_idx, 112) != 0) {
					// Multiplies by 2.4; 100 becomes 240.
					dam = dam * 24 / 10;
				}
			}
			// Only the first table entry whose accessory is equipped and whose zoku matches
			// applies. Each count returned by ace_soubi_chk adds 30%, so a count of 2 adds 60%.
			for (lp=0; lp<4; ++lp) {
				if (ace_soubi_chk(app, use_idx, ace_no_tbl[lp]) != 0 && zoku == ace_zoku_tbl[lp]) {
					dam += dam * 3 * ace_soubi_chk(app, use_idx, ace_no_tbl[lp]) / 10;
					break;
				}
			}
		}
		// With target bit 4 set, skill value 124 in column 8 or 9 adds 20%. Without that bit,
		// column 9 value 179 rescales dam by the percentage stored in column 12.
		if ((app.btl_chr_flg2[target_idx] & 4) != 0) {
			if (skill_data_tbl[app.skillIdxSta][8] == 124 || skill_data_tbl[app.skillIdxSta][9] == 124) {
				dam += dam / 5;
			}
		} else if (skill_data_tbl[app.skillIdxSta][9] == 179) {
			dam = dam * skill_data_tbl[app.skillIdxSta][12] / 100;
		}
		// The same flag gives +30% when use_idx is below btl_ply_max and +50% otherwise.
		if ((app.btl_chr_flg2[use_idx] & 2048) != 0) {
			if (use_idx < btl_ply_max) {
				dam += dam * 30 / 100;
			} else {
				dam += dam >> 1;
			}
		}
		if ((app.btl_chr_flg2[use_idx] & 256) != 0) {
			dam += dam;
		}
		if ((app.btl_chr_flg2[target_idx] & 256) != 0) {
			dam += dam;
		}
		// These are exclusive: bit 256 (+50%) takes priority over bit 2048 (-25%) on the user.
		if ((app.btl_chr_stat[use_idx] & 256) != 0) {
			dam += dam >> 1;
		} else if ((app.btl_chr_stat[use_idx] & 2048) != 0) {
			dam -= dam >> 2;
		}
		if ((app.btl_chr_stat[target_idx] & 256) != 0) {
			dam += dam >> 1;
		}
		// Applies only when the two indexes lie on opposite sides of btl_ply_max and the target's
		// btl_chr_vector is nonzero.
		if ((target_idx < btl_ply_max && use_idx >= btl_ply_max) || (target_idx >= btl_ply_max && use_idx < btl_ply_max)) {
			if (app.btl_chr_vector[target_idx] != 0) {
				dam <<= 1;
			}
		}
		if (app.nakama_kougeki_flg) {
			dam >>= 1;
		}
		if (app.skl_combo_num > 0) {
			// Integer division means every full 5 combos adds 10%. A combo of 4 adds nothing, and
			// 12 adds 20%.
			dam += dam * (app.skl_combo_num / 5) / 10;
		}
		// Command values 9 and 2 share one set of equipment checks and value 1 has another. Any
		// other command skips both.
		if (app.btl_com_dat == 9 || app.btl_com_dat == 2) {
			if ((app.btl_chr_flg2[target_idx] & 131072) != 0) {
				dam >>= 1;
			}
			if (skill_data_tbl[app.skillIdxSta][9] == 160 && !app.btl_esc_flg) {
				dam >>= 1;
			}
			if (CheckChrWeapon(app, use_idx, 140) != 0) {
				dam += dam >> 1;
			}
			// Armor 190 doubles and takes precedence; armor 194 halves only when 190 is absent.
			if (CheckChrArmor(app, target_idx, 190) != 0) {
				dam += dam;
			} else if (CheckChrArmor(app, target_idx, 194) != 0) {
				dam >>= 1;
			}
		} else if (app.btl_com_dat == 1) {
			if (CheckChrWeapon(app, use_idx, 65) != 0 || CheckChrWeapon(app, target_idx, 65) != 0) {
				dam += dam;
			}
			if (CheckChrArmor(app, target_idx, 194) != 0) {
				// In the command-1 branch, armor 194 multiplies by 4 instead of halving.
				dam <<= 2;
			}
		}
		if ((app.btl_chr_flg2[use_idx] & 1073741824) != 0) {
			dam >>= 1;
		}
		if ((app.btl_chr_flg2[target_idx] & 1073741824) != 0) {
			dam += dam;
		}
		if (skill_data_tbl[app.skillIdxSta][8] == 189 && btl_chr_pos[target_idx] != 0) {
			dam >>= 1;
		}
		if ((app.btl_chr_flg[use_idx] & 8388608) != 0 && btl_act_que_tbl[0] == use_idx) {
			dam += dam;
		}
		if (CheckChrWeapon(app, use_idx, 96) != 0 && (app.btl_chr_sp_max[use_idx] >> 1) <= app.btl_chr_sp_write[use_idx]) {
			dam += dam;
		} else if (CheckChrWeapon(app, use_idx, 141) != 0 && app.btl_keep_sp % 10 == 0) {
			dam += dam;
		}
		if (CheckChrWeapon(app, target_idx, 96) != 0 && (app.btl_chr_sp_max[target_idx] >> 1) > app.btl_chr_sp_write[target_idx]) {
			dam += dam;
		}
		// Accessory 228 multiplies by (1 + count) and accessory 229 divides by (1 + count). Both
		// are checked on the user and on the target, so their effects stack.
		if (ace_soubi_chk(app, use_idx, 228) != 0) {
			dam += dam * ace_soubi_chk(app, use_idx, 228);
		}
		if (ace_soubi_chk(app, target_idx, 228) != 0) {
			dam += dam * ace_soubi_chk(app, target_idx, 228);
		}
		if (ace_soubi_chk(app, use_idx, 229) != 0) {
			dam /= 1 + ace_soubi_chk(app, use_idx, 229);
		}
		if (ace_soubi_chk(app, target_idx, 229) != 0) {
			dam /= 1 + ace_soubi_chk(app, target_idx, 229);
		}
		if (app.bcombo_ply_flg) {
			if (use_idx < btl_ply_max) {
				dam = dam * 7 / 10;
			} else {
				dam = dam * 8 / 10;
			}
		}
		// These two truncating steps combine to about 96%: 100 becomes 80, then 96.
		dam = dam * 80 / 100;
		dam = dam * 120 / 100;
		// Skipped when 187 is in column 8 or 9, or when the command is 9. Otherwise it handles
		// repeated hits tracked through app.dam_req_num.
		if (skill_data_tbl[app.skillIdxSta][8] != 187 && skill_data_tbl[app.skillIdxSta][9] != 187 && app.btl_com_dat != 9) {
			typ = skill_data_tbl[app.skillIdxSta][3];
			if (typ == 12 || typ == 14 || typ == 9 || typ == 5 || skill_data_tbl[app.skillIdxSta][2] == 1) {
				if (skill_data_tbl[app.skillIdxSta][9] == 226) {
					// Column 9 value 226 adds half the damage for each earlier hit without raising
					// the count. With dam_req_num 3, 100 becomes 200.
					dam += (dam >> 1) * (app.dam_req_num - 1);
				} else {
					// Each earlier hit removes 5%; a count of 2 removes 10%. The count then rises
					// unless column 9 is 197 and the target differs from dam_req_idx.
					dam -= dam * (app.dam_req_num * 5) / 100;
					if (skill_data_tbl[app.skillIdxSta][9] != 197 || app.dam_req_idx == target_idx) {
						app.dam_req_num++;
					}
				}
			} else if (skill_data_tbl[app.skillIdxSta][8] == 214) {
				// Compares (area - 6) % 3 for the target and for top_tag_idx, at 5% per step. A
				// target at area 8 against top area 6 gives a difference of 2, removing 10%; a
				// negative difference adds damage.
				dam -= dam * (((app.btl_chr_area[target_idx] - 6) % 3 - (app.btl_chr_area[app.top_tag_idx] - 6) % 3) * 5) / 100;
			}
		}
		return dam;
	}

	/// <summary>
	/// Finds the first of the 6 btl_emy_no slots holding no and returns that slot (0 to 5), or -1.
	/// The slot is not the battle index. The battle index is btl_ply_max plus the slot. Mode 0
	/// rejects slots whose hp is 0 or below or whose flag2 has bit 2097152. Any other mode requires
	/// flg bit 32.
	/// </summary>
	private int mon_no_idx_get(GameLib app, int no, int mode) {
		int lp, idx = -1;
		for (lp=0; lp<6; ++lp) {
			if (app.btl_emy_no[lp] == no) {
				idx = lp;
				break;
			}
		}
		if (idx != -1) {
			int chr = btl_ply_max + idx;
			if (mode == 0) {
				if (app.btl_chr_hp[chr] <= 0 || (app.btl_chr_flg2[chr] & 2097152) != 0) {
					idx = -1;
				}
			} else if ((app.btl_chr_flg[chr] & 32) == 0) {
				idx = -1;
			}
		}
		return idx;
	}

	/// <summary>
	/// Runs one frame of the item list screen. selTyp 0 handles leaving and entering the list;
	/// selTyp 1 moves the cursor inside it. The group switch at the end runs in both cases.
	/// </summary>
	private void item_chk_ctrl(GameLib app) {
		int lp, no, num;
		// Bit 17 of cptDrw is set again on every frame this handler runs.
		app.cptDrw  |= 1 << 17;
		app.sftKeyChg = 4;
		app.itemIdx    = item_list_ctrl(app, app.itemIdx, app.itemIdxSta, 4, 6);
		if (app.selTyp == 0) {
			if ((app.joyTrg & _KEY_DIR_SOFT1) != 0) {
				snd_req_sub(app, KEY_DIR_4, 1);
				// Leaving resets scr_hensu 246/247 and rebuilds the full list (argument -1). It
				// then sets, in the bit field starting at scr_hensu[408], a bit at position item+1
				// for every held item.
				app.scr_hensu[97]  = 99;
				app.scr_hensu[246] = 1;
				app.scr_hensu[247] = 0;
				app.not_flip_cnt   = 1;
				app.scr_item_idx_tbl_idx = 0;
				item_list_make(app , -1);
				for (lp=0; lp<app.have_item_list_max; ++lp) {
					if (sint_bit_get(app, app.scr_hensu, 408, KEY_DIR_7, app.have_item_list[lp]+1) == 0) {
						sint_bit_set(app, app.scr_hensu , 408, KEY_DIR_7, app.have_item_list[lp]+1, 1);
					}
				}
			} else if ((app.joyTrg & _KEY_DIR_SELECT) != 0) {
				app.selTyp = 1;
				app.sftKeyChg2 = 14;
				// Soft-key choice: 14 by default. Nonzero groups use 11, or 0 with fewer than 6
				// items. Group 1 uses 0 unless its first item's item_dat_tbl column 0 is 1. Group
				// 0 with an empty list uses 0. scr_hensu[247] == 3 overrides all of these with 0.
				if (app.selGrp != 0) {
					app.sftKeyChg2 = 11;
					if (app.have_item_list_max < 6) {
						app.sftKeyChg2 = 0;
					}
					if (app.selGrp == 1) {
						app.sftKeyChg2 = 0;
						if (item_dat_tbl[(int)app.have_item_list[0]][0] == 1) {
							app.sftKeyChg2 = KEY_DIR_4;
						}
					}
				} else if (app.have_item_list_max == 0) {
					app.sftKeyChg2 = 0;
				}
				if (app.scr_hensu[247] == 3) {
					app.sftKeyChg2 = 0;
				}
				snd_req_sub(app, KEY_DIR_4, 1);
				drag_button_init(0, 1, 272, 79, app.have_item_list_max, 3, 2, null);
			}
			// Any bit in this mask also enters list mode. The cursor is re-run through
			// item_list_ctrl first.
			if (app.selTyp == 0 && (app.joyTrg & 8455716864L) != 0) {
				app.itemIdx    = item_list_ctrl(app, app.itemIdx, app.itemIdxSta, 4, 6);
				app.selTyp     = 1;
				drag_button_init(0, 1, 272, 79, app.have_item_list_max, 3, 2, null);
			}
		} else {
			if ((app.joyTrg & _KEY_DIR_SELECT) != 0) {
				// Selecting does nothing while the list is empty, which keeps
				// have_item_list[app.itemIdx] from being read.
				if (app.have_item_list_max > 0) {
					snd_req_sub(app, KEY_DIR_4, 1);
					// 98 is kept when the chosen item matches none of the 4 scr_item_idx slots;
					// otherwise the matching slot index is stored.
					app.scr_hensu[97] = 98;
					for (lp=0; lp<4; ++lp) {
						if (app.scr_item_idx[lp] == app.have_item_list[app.itemIdx]) {
							app.scr_hensu[97] = (short)lp;
							break;
						}
					}
					app.scr_hensu[246] = 1;
					app.scr_hensu[247] = 0;
					app.not_flip_cnt   = 2;
					app.scr_item_idx_tbl_idx = 0;
					item_list_make(app, -1);
					for (lp=0; lp<app.have_item_list_max; ++lp) {
						if (sint_bit_get(app, app.scr_hensu, 408, KEY_DIR_7, app.have_item_list[lp]+1) == 0) {
							sint_bit_set(app, app.scr_hensu , 408, KEY_DIR_7, app.have_item_list[lp]+1, 1);
						}
					}
				}
			} else if ((app.joyTrg & _KEY_DIR_SOFT1) != 0) {
				snd_req_sub(app, KEY_DIR_4, 1);
				app.selTyp = 0;
			} else if (drag_button_stat_chk(0) == 0) {
				item_csr_ctrl(app, 3, app.have_item_list_max, 2);
				drag_button_idx_chk(0, app.itemIdxSta);
				sbar_key_chk(app);
			}
		}
		num = 0;
		// A shortcut key is taken only while none of the joyCnt bits in 1225 are held. A different
		// group sets num to force a list rebuild below. Pressing the current group's key in selTyp
		// 0 adds SELECT to joyTrg, but only after this call's SELECT check has already run.
		if ((app.joyCnt & 1225) == 0 && (app.joyTrg & 125829120L) != 0) {
			no = get_sc_key_idx(app.joyTrg & 125829120L);
			if (app.selGrp != no) {
				app.selGrp = no;
				num        = 1;
			}
			else if (app.selTyp == 0) {
				app.joyTrg |= _KEY_DIR_SELECT;
			}
		}
		if (app.selTyp == 0 || num == 1) {
			// Bit 128 steps the group back and the other bit in 192 steps it forward, wrapping
			// within 0 to 3. sel_ary_tbl maps groups to list types 0, 1, 3, 4, skipping 2.
			if ((app.joyTrg & 192L) != 0 || num == 1) {
				int[] sel_ary_tbl = {0, 1, 3, 4};
				if (num == 0) {
					if ((app.joyTrg & 128L) != 0) {
						app.selGrp--;
						if (app.selGrp < 0) {
							app.selGrp = 3;
						}
					} else {
						app.selGrp++;
						if (app.selGrp >= 4) {
							app.selGrp = 0;
						}
					}
				}
				item_list_make(app , sel_ary_tbl[app.selGrp]);
				app.itemIdx    = 0;
				app.itemIdxSta = 0;
				snd_req_sub(app, KEY_DIR_3, 1);
				app.have_item_type_lock_chk[app.selGrp] = 1;
				drag_button_init(0, 1, 272, 79, app.have_item_list_max, 3, 2, null);
			}
		}
	}

	/// <summary>
	/// Runs the menu for the kakin_hensu point balance. selSys 0 is the group menu and selSys 1 the
	/// chosen group's flow, with selItm and selAsk tracking steps and yes/no choices. Groups 1, 2,
	/// 4 and ITM_KAKIN_PHA_PT_REV either jump to phase KEY_DIR_11 or run a web view. Group 0 is an
	/// item exchange paid from kakin_hensu slot 0.
	/// </summary>
	private  void kakin_chk_ctrl(GameLib app){
		int no, i, j;

		int msgSel=0;
		app.cptDrw  |= 1 << 24;

			if(app.selSys == 0) {
			// Unlike the item screen, the SELECT bit added here is seen by the SELECT check
			// further down in this same call.
			if ((app.joyCnt & 1225) == 0 && (app.joyTrg & 125829120L) != 0) {
					no = get_sc_key_idx(app.joyTrg & 125829120L);
					app.selGrp = no;
					kakin_sel_ctrl_init(app);
					app.joyTrg |= _KEY_DIR_SELECT;
			}
			if ((app.joyTrg & _KEY_DIR_SOFT1) != 0) {
				snd_req_sub(app, KEY_DIR_4, 1);
				// In phase 63, cancelling switches gamPha to KEY_DIR_0 and opens a 6-entry
				// selection at selSys 3, instead of clearing scr_hensu 246/247.
				if (app.gamPha != 63) {
					app.scr_hensu[246] = 1;
					app.scr_hensu[247] = 0;
				} else {
					app.gamPha    = KEY_DIR_0;
					app.sftKeyChg2 = 9;
					app.selSys     = 3;
					sel_ctrl_sub_init(app, 2, app.selSys, 6, 3, 1);
				}
				app.not_flip_cnt = 1;
				app.kakin_jump_flg = 0;
			} else if ((app.joyTrg & _KEY_DIR_SELECT) != 0) {
					// Group 1 cannot be opened once slot 0 of kakin_hensu reaches 10400; the press
					// is then ignored without a sound.
					if (app.selGrp != 1 || sint_get(app, app.kakin_hensu, 0) < 10400) {

						snd_req_sub(app, KEY_DIR_4, 1);
						app.sftKeyChg = 3;
						app.selSys    = 1;
						app.selItm    = 0;
						app.selAsk    = 1;
						if (app.selGrp == 0) {
							app.itemIdx    = 0;
							app.itemIdxSta = 0;
							app.have_item_list_max = 0;
							// Group 0 lists the row numbers 0 to KEY_DIR_12 - 1, which later index
							// kakin_item_para.
							int pnt_max = KEY_DIR_12;
							for (i=0; i<pnt_max; ++i) {
								app.have_item_list[app.have_item_list_max++] = (short)i;
							}
							app.sftKeyChg = 0;
						}
					}
			} else {
				app.selGrp = (sbyte)sel_ctrl(app);
			}
		} else if(app.selSys == 1) {
			if(app.selGrp == 0) {
				if(app.selItm == 0) {
					if ((app.joyTrg & 8389632) != 0) {
						snd_req_sub(app, KEY_DIR_4, 1);
						app.selItm = 1;
						app.selAsk = 0;
						// The balance and all 901 scr_flg entries are snapshotted here. Answering
						// no at selItm 5 restores them from this snapshot.
						app.keep_dm_point = sint_get(app, app.kakin_hensu, 0);
						for (i=0; i<901; ++i) {
							app.mem_flg[i] = app.scr_flg[i];
						}
					}
				}
				else if(app.selItm == 1) {
					if ((app.joyCnt & 1225) == 0 && (app.joyTrg & 25165824L) != 0) {
							no = get_sc_key_idx(app.joyTrg & 25165824L);
							app.selAsk = no;
							app.joyTrg |= _KEY_DIR_SELECT;
					}
					if ((app.joyTrg & _KEY_DIR_SELECT) != 0) {
						snd_req_sub(app, KEY_DIR_4, 1);
						if(app.selAsk == 0) {
							app.selItm = 2;
							app.sftKeyChg = 3;
							drag_button_init(0, 1, game_disp_width, 79, app.have_item_list_max, 6, 1, null);
							app.not_flip_cnt = 1;
							app.key_area_set_wait = 0;
						}
						else if (app.keep_dm_point != sint_get(app, app.kakin_hensu, 0)) {
							app.selItm    = 5;
							app.selAsk    = 1;
						} else {
							app.sftKeyChg = 4;
							if (app.gamPha == 63) {
								app.sftKeyChg = 3;
							}
							app.selSys    = 0;
						}
 					} else if((app.joyTrg & 9L) != 0) {
						snd_req_sub(app, KEY_DIR_3, 1);
						// Toggles selAsk between 0 and 1.
						app.selAsk = (app.selAsk + 1) & 1;
					}
				}
				else if(app.selItm == 2) {
					// Input is ignored while key_area_set_wait counts down. The wait is set to 3
					// when returning to the list.
					if (app.key_area_set_wait == 0) {
						app.itemIdx    = item_list_ctrl(app, app.itemIdx, app.itemIdxSta, 0, 6);
						if ((app.joyTrg & _KEY_DIR_SOFT1) != 0) {
							snd_req_sub(app, KEY_DIR_4, 1);
							app.selItm = 1;
							app.sftKeyChg  = 0;
						} else if ((app.joyTrg & _KEY_DIR_SELECT) != 0) {
							// Buying needs the held count of item column 2 to be below the limit
							// in column 4, and the balance to cover the cost in column 0.
							// Otherwise the press does nothing.
							if( get_have_item_num(app, kakin_item_para[app.itemIdx][2] , 0) < kakin_item_para[app.itemIdx][4]	&&
								sint_get(app, app.kakin_hensu, 0) >= kakin_item_para[app.itemIdx][0]) {
								snd_req_sub(app, KEY_DIR_4, 1);
								app.selItm = 3;
								app.selAsk = 1;
							}
						} else {
							if (drag_button_stat_chk(0) == 0) {
								item_csr_ctrl(app, 6, app.have_item_list_max, 1);
								drag_button_idx_chk(0, app.itemIdxSta);
								sbar_key_chk(app);
							}
						}
					} else {
						app.key_area_set_wait--;
					}
				}
				else if(app.selItm == 3) {
					if ((app.joyCnt & 1225) == 0 && (app.joyTrg & 25165824L) != 0) {
							no = get_sc_key_idx(app.joyTrg & 25165824L);
							app.selAsk = no;
							app.joyTrg |= _KEY_DIR_SELECT;
					}
					if ((app.joyTrg & _KEY_DIR_SOFT1) != 0) {
						snd_req_sub(app, KEY_DIR_4, 1);
						app.selItm = 2;
					} else if ((app.joyTrg & _KEY_DIR_SELECT) != 0) {
						snd_req_sub(app, KEY_DIR_4, 1);
						if (app.selAsk == 0) {
							// The amount given comes from column 3, and the cost is then
							// subtracted. A cost of 300 on a balance of 1000 leaves 700.
							app.item_chk_cnt = (short)kakin_item_para[app.itemIdx][3];
							item_chk(app, kakin_item_para[app.itemIdx][2], 1);
							sint_add(app, app.kakin_hensu, 0, kakin_item_para[app.itemIdx][0] * -1);
							app.selItm = 4;
							app.sftKeyChg = 0;
						} else {
							app.selItm  = 2;
							app.key_area_set_wait = 3;
						}
					} else if ((app.joyTrg & 192L) != 0) {
						snd_req_sub(app, KEY_DIR_3, 1);
						app.selAsk = (app.selAsk + 1) & 1;
					}
				}
				else if(app.selItm == 4) {
					if ((app.joyTrg & 8389632) != 0) {
						snd_req_sub(app, KEY_DIR_4, 1);
						app.selItm  = 2;
						app.key_area_set_wait = 3;
						app.sftKeyChg = 3;
					}
				}
				else if(app.selItm == 5) {
					if ((app.joyCnt & 1225) == 0 && (app.joyTrg & 25165824L) != 0) {
							no = get_sc_key_idx(app.joyTrg & 25165824L);
							app.selAsk = no;
							app.joyTrg |= _KEY_DIR_SELECT;
					}
					if ((app.joyTrg & _KEY_DIR_SELECT) != 0) {
						snd_req_sub(app, KEY_DIR_4, 1);
						if(app.selAsk == 0) {
							// The phase, BGM, position and facing of gchr 0, and both quest
							// numbers are saved before jumping to KEY_DIR_11. kakin_jump_flg
							// records which path jumped: 3 here, 1, 2 and 4 in the other groups.
							app.bk_gamPha  = app.gamPha;
							app.bk_bgm     = app.bgm_no;
							app.gamPha     = KEY_DIR_11;
							app.kakin_jump_flg = 3;
							app.not_flip_cnt = 2;
							app.scr_hensu[551] = app.gchr_object_x[0];
							app.scr_hensu[552] = app.gchr_object_y[0];
							app.scr_hensu[662] = app.gchr_muki[0];
							app.scr_hensu[277] = (short)get_quest_num(app, 0,0);
							app.scr_hensu[632] = (short)get_quest_num(app, 1,0);
							menu_bup_get(app);
						}
						else {
							app.selItm = 6;
							// Undoes every exchange made since the snapshot by restoring the
							// balance and flags, then resets the held item list.
							sint_set(app, app.kakin_hensu, 0, app.keep_dm_point);
							for (i=0; i<901; ++i) {
								app.scr_flg[i] = app.mem_flg[i];
							}
							have_item_list_reset(app);
						}
					} else if((app.joyTrg & 9L) != 0) {
					   snd_req_sub(app, KEY_DIR_3, 1);
					   app.selAsk = (app.selAsk + 1) & 1;
					}
				}
				else if(app.selItm == 6) {
					if ((app.joyTrg & 8389632) != 0) {
						snd_req_sub(app, KEY_DIR_4, 1);
						app.sftKeyChg = 4;
						if (app.gamPha == 63) {
							app.sftKeyChg = 3;
						}
						app.selSys    = 0;
					}
				}
			}
			else if(app.selGrp == 1) {
				// This key opens a web view and moves to group 4. web_view_ctrl there returns to
				// group 1 once it reports nonzero.
				if ((app.joyCnt & 1225) == 0 && (app.joyTrg & 33554432L) != 0) {
					snd_req_sub(app, KEY_DIR_4, 1);
					app.selGrp = 4;
					j = KEY_DIR_7;
					i = 74;
					// Width takes the side margin j off both sides. Height takes off the top
					// offset 74 and a bottom margin of KEY_DIR_7.
					int w = game_disp_width - (j * 2);
					int h = game_disp_height - (i + KEY_DIR_7);
					web_view_req("http://www.publisher.example/asct/asct.html",j,i,w,h);
				}
				else if ((app.joyCnt & 1225) == 0 && (app.joyTrg & 25165824L) != 0) {
					no = get_sc_key_idx(app.joyTrg & 25165824L);
					app.selAsk = no;
					app.joyTrg |= _KEY_DIR_SELECT;
				}
				if ((app.joyTrg & _KEY_DIR_SOFT1) != 0) {
					snd_req_sub(app, KEY_DIR_4, 1);
					app.selSys = 0;
					app.sftKeyChg = 4;
					if (app.gamPha == 63) {
						app.sftKeyChg = 3;
					}
				} else if ((app.joyTrg & _KEY_DIR_SELECT) != 0) {
					snd_req_sub(app, KEY_DIR_4, 1);
					if(app.selAsk == 0) {
						app.bk_gamPha  = app.gamPha;
						app.bk_bgm     = app.bgm_no;
						app.gamPha     = KEY_DIR_11;
						app.kakin_jump_flg = 1;
						app.selSys     = 0;
						app.not_flip_cnt = 2;
						app.scr_hensu[551] = app.gchr_object_x[0];
						app.scr_hensu[552] = app.gchr_object_y[0];
						app.scr_hensu[662] = app.gchr_muki[0];
						app.scr_hensu[277] = (short)get_quest_num(app, 0,0);
						app.scr_hensu[632] = (short)get_quest_num(app, 1,0);
						menu_bup_get(app);
					}
					else {
						app.selSys    = 0;
						app.sftKeyChg = 4;
						if (app.gamPha == 63) {
							app.sftKeyChg = 3;
						}
					}
				} else if((app.joyTrg & 192L) != 0) {
					snd_req_sub(app, KEY_DIR_3, 1);
					app.selAsk = (app.selAsk + 1) & 1;
				}
			}
			else if(app.selGrp == 2) {
				if ((app.joyCnt & 1225) == 0 && (app.joyTrg & 25165824L) != 0) {
					no = get_sc_key_idx(app.joyTrg & 25165824L);
					app.selAsk = no;
					app.joyTrg |= _KEY_DIR_SELECT;
				}
				if ((app.joyTrg & _KEY_DIR_SOFT1) != 0) {
					snd_req_sub(app, KEY_DIR_4, 1);
					app.selSys = 0;
					app.sftKeyChg = 4;
					if (app.gamPha == 63) {
						app.sftKeyChg = 3;
					}
				} else if ((app.joyTrg & _KEY_DIR_SELECT) != 0) {
					snd_req_sub(app, KEY_DIR_4, 1);
					if(app.selAsk == 0) {
						app.bk_gamPha  = app.gamPha;
						app.bk_bgm     = app.bgm_no;
						app.gamPha     = KEY_DIR_11;
						app.kakin_jump_flg = 2;
						app.selSys     = 0;
						app.not_flip_cnt = 2;
						app.scr_hensu[551] = app.gchr_object_x[0];
						app.scr_hensu[552] = app.gchr_object_y[0];
						app.scr_hensu[662] = app.gchr_muki[0];
						app.scr_hensu[277] = (short)get_quest_num(app, 0,0);
						app.scr_hensu[632] = (short)get_quest_num(app, 1,0);
						menu_bup_get(app);
					}
					else {
						app.selSys    = 0;
						app.sftKeyChg = 4;
						if (app.gamPha == 63) {
							app.sftKeyChg = 3;
						}
					}
				} else if((app.joyTrg & 192L) != 0) {
				   snd_req_sub(app, KEY_DIR_3, 1);
				   app.selAsk = (app.selAsk + 1) & 1;
				}
			}
			else if(app.selGrp == ITM_KAKIN_PHA_PT_REV) {
				if ((app.joyCnt & 1225) == 0 && (app.joyTrg & 25165824L) != 0) {
					no = get_sc_key_idx(app.joyTrg & 25165824L);
					app.selAsk = no;
					// Here the shortcut sets msgSel instead of adding SELECT, and the branch below
					// accepts either.
					msgSel = 1;
				}
				if ((app.joyTrg & _KEY_DIR_SOFT1) != 0) {
					snd_req_sub(app, KEY_DIR_4, 1);
					// When scr_hensu[247] is 6, cancelling or answering no resets scr_hensu
					// 246/247 instead of returning to selSys 0.
					if(app.scr_hensu[247] == 6){
						app.scr_hensu[246] = 1;
						app.scr_hensu[247] = 0;
					}else{
						app.selSys = 0;
						app.sftKeyChg = 4;
						if (app.gamPha == 63) {
							app.sftKeyChg = 3;
						}
					}
				} else if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || msgSel != 0) {
					snd_req_sub(app, KEY_DIR_4, 1);
					if(app.selAsk == 0) {
						app.bk_gamPha  = app.gamPha;
						app.bk_bgm     = app.bgm_no;
						app.gamPha     = KEY_DIR_11;
						app.kakin_jump_flg = 4;
						app.selSys     = 0;
						app.not_flip_cnt = 2;
						app.scr_hensu[551] = app.gchr_object_x[0];
						app.scr_hensu[552] = app.gchr_object_y[0];
						app.scr_hensu[662] = app.gchr_muki[0];
						app.scr_hensu[277] = (short)get_quest_num(app, 0,0);
						app.scr_hensu[632] = (short)get_quest_num(app, 1,0);
						menu_bup_get(app);
					}else if(app.scr_hensu[247] == 6){
						app.scr_hensu[246] = 1;
						app.scr_hensu[247] = 0;
					}else{
						   app.selSys    = 0;
						   app.sftKeyChg = 4;
						   if (app.gamPha == 63) {
							   app.sftKeyChg = 3;
						   }
					}
				} else if((app.joyTrg & 192L) != 0) {
				   snd_req_sub(app, KEY_DIR_3, 1);
				   app.selAsk = (app.selAsk + 1) & 1;
				}
			}else if(app.selGrp == 4) {
				var isReturn = web_view_ctrl(app);
				if(isReturn != 0) {
					snd_req_sub(app, KEY_DIR_4, 1);
					app.selGrp = 1;
				}
			}
		}
	}
}
