/*
 * Runs per-frame menu logic for three selection screens, plus battle helpers: a message-text
 * substitution routine, attack-phase setup, and the turn-order gauge. Each menu method reads the
 * bit masks app.joyTrg and app.joyCnt and moves through small state machines held in app fields
 * (selSys, selEqu, selGrp, selTyp, selAsk). Confirmed choices write into the shared app.scr_hensu
 * and app.scr_flg arrays. The battle helpers share btl_act_que_tbl, which que_tbl_reset keeps
 * sorted by each live character's remaining wait. btl_attack_dat_set and the gauge drawing read
 * the front slot of that table, so the queue must be built before they run.
 */
using UnityEngine;

public partial class gameSystem
{ 

	/// <summary>
	/// Three states in selSys: 0 picks a party row, or the extra row at index player_max that
	/// applies all choices; 1 is a yes/no confirm; 2 waits to leave. While selEqu is 1, a sub-list
	/// instead picks the entry stored for the selected row.
	/// </summary>
	void DojoControl(GameLib app)
	{
		int idx, wepNo;
		int cost = 0;

		// Sets this screen's bit in cptDrw on every call, before any input is handled.
		app.cptDrw |= 8388608;
		if (app.selEqu == 0)
		{
			if (app.selSys == 0)
			{
				// A direct pick works only while none of the joyCnt bits in 1225 are held.
				// get_sc_key_idx turns the triggered bit into a row, and the list is
				// re-initialised with player_max + 1 rows. The select bit is then OR-ed in, so the
				// same frame goes on as if select had been pressed.
				if ((app.joyCnt & 1225L) == 0L && (app.joyTrg & 260046848L) != 0L)
				{
					app.selGrp = get_sc_key_idx(app.joyTrg & 260046848L);
					sel_ctrl_init(app, 0, app.selGrp, app.player_max + 1);
					app.joyTrg |= _KEY_DIR_SELECT;
				}
				// wepNo stays -1 for the extra row. For a party row it is read through two
				// lookups: the scr_hensu value at 269 + row gives the offset added to 330.
				wepNo = -1;
				if (app.selGrp != app.player_max)
				{
					wepNo = app.scr_hensu[330 + app.scr_hensu[269 + app.selGrp]];
				}
				if ((app.joyTrg & _KEY_DIR_SELECT) != 0L)
				{
					if (app.selGrp == app.player_max)
					{
						// Cost is the sum over rows whose entry is not 9999 of get_wep_jyukuren ×
						// 6. For example, entries worth 10 and 25 give 60 + 150 = 210. If the sum
						// is 0 or the scr_hensu 242 value is below it, select does nothing and no
						// sound plays.
						for (idx = 0; idx < app.player_max; idx++)
						{
							wepNo = app.doujyo_tenkan_wep_no[idx];
							if (wepNo != 9999)
							{
								cost += get_wep_jyukuren(app, wepNo) * 6;
							}
						}
						if (cost != 0 && sint_get(app, app.scr_hensu, 242) >= cost)
						{
							snd_req_sub(app, KEY_DIR_4, 1);
							// selAsk starts at 1, so the cursor opens on the second option; only
							// selAsk 0 commits in state 1.
							app.selSys = 1;
							app.selAsk = 1;
							app.sftKeyChg = 3;
							app.sftKeyChg2 = 0;
						}
					}
					else if (wepNo != -1 && get_wep_jyukuren(app, wepNo) < 9999)
					{
						// Builds the sub-list for the selected row, then switches input to it
						// through selEqu.
						snd_req_sub(app, KEY_DIR_4, 1);
						app.selEqu = 1;
						app.itemIdx = app.itemIdxSta = 0;
						app.have_item_list_max = 0;
						// The first entry is 9999, so the list is never empty; picking it stores
						// 9999 for the row.
						app.have_item_list[app.have_item_list_max++] = 9999;
						// Scans KEY_DIR_10 consecutive ids starting at KEY_DIR_ANA_ALL3 +
						// (scr_hensu[269 + row] × KEY_DIR_10). It skips the row's current entry
						// and every id whose get_wep_jyukuren is -1.
						for (idx = KEY_DIR_ANA_ALL3 + app.scr_hensu[269 + app.selGrp] * KEY_DIR_10;
							 idx < KEY_DIR_ANA_ALL3 + app.scr_hensu[269 + app.selGrp] * KEY_DIR_10 + KEY_DIR_10; idx++)
						{
							if (wepNo != idx && get_wep_jyukuren(app, idx) != -1)
							{
								app.have_item_list[app.have_item_list_max++] = (short)idx;
							}
						}
						drag_button_init(0, 1, 272, 79, app.have_item_list_max, 4, 2, null);
					}
				}
				else if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L)
				{
					// Leaving from state 0 sets scr_hensu[97] to 99 and not_flip_cnt to 1. The
					// exit from state 2 below sets 0 and 2 instead.
					snd_req_sub(app, KEY_DIR_4, 1);
					app.scr_hensu[246] = 1;
					app.scr_hensu[247] = 0;
					app.not_flip_cnt = 1;
					app.scr_hensu[97] = 99;
					image_delete(app, KEY_DIR_5);
					image_delete(app, KEY_DIR_6);
				}
				else
				{
					app.selGrp = sel_ctrl(app);
				}
			}
			else if (app.selSys == 1)
			{
				// The same direct-pick pattern as the row list, but over the two options of the
				// confirm.
				if ((app.joyTrg & 25165824L) != 0L)
				{
					app.selAsk = get_sc_key_idx(app.joyTrg & 25165824L);
					app.joyTrg |= _KEY_DIR_SELECT;
				}
				if ((app.joyTrg & _KEY_DIR_SELECT) != 0L)
				{
					snd_req_sub(app, KEY_DIR_4, 1);
					if (app.selAsk == 0)
					{
						// Both get_wep_jyukuren reads happen while the row's entry is still set.
						// Only after them are the scr_hensu slots at 689 and 781 (offset by entry
						// − KEY_DIR_ANA_ALL3) zeroed and the entry reset to 9999. Each committed
						// row is then passed to bskill_master_chk.
						for (idx = 0; idx < app.player_max; idx++)
						{
							if (app.doujyo_tenkan_wep_no[idx] != 9999)
							{
								jyukuren_gauge_add(app, app.scr_hensu[269 + idx], get_wep_jyukuren(app, app.doujyo_tenkan_wep_no[idx]), 2);
								hen_gold_add(app, get_wep_jyukuren(app, app.doujyo_tenkan_wep_no[idx]) * -6);
								app.scr_hensu[689 + (app.doujyo_tenkan_wep_no[idx] - KEY_DIR_ANA_ALL3)] = 0;
								app.scr_hensu[781 + (app.doujyo_tenkan_wep_no[idx] - KEY_DIR_ANA_ALL3)] = 0;
								app.doujyo_tenkan_wep_no[idx] = 9999;
								bskill_master_chk(app, app.scr_hensu[269 + idx], 2);
							}
						}
						app.selSys = 2;
						app.sftKeyChg = 0;
						app.sftKeyChg2 = 0;
					}
					else
					{
						app.selSys = 0;
						app.sftKeyChg = 4;
						app.sftKeyChg2 = 0;
					}
				}
				else if ((app.joyCnt & 192L) != 0L)
				{
					snd_req_sub(app, KEY_DIR_3, 1);
					// + binds tighter than &, so this flips 0 to 1 and 1 to 0.
					app.selAsk = app.selAsk + 1 & 1;
				}
				else if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L)
				{
					snd_req_sub(app, KEY_DIR_4, 1);
					app.sftKeyChg = 4;
					app.sftKeyChg2 = 0;
					app.selSys = 0;
				}
			}
			else if (app.selSys == 2 && (app.joyTrg & 8389632L) != 0L)
			{
				app.selSys = 0;
				snd_req_sub(app, KEY_DIR_4, 1);
				app.scr_hensu[97] = 0;
				app.scr_hensu[246] = 1;
				app.scr_hensu[247] = 0;
				app.not_flip_cnt = 2;
				image_delete(app, KEY_DIR_5);
				image_delete(app, KEY_DIR_6);
			}
		}
		else
		{
			// item_list_ctrl is called every frame before the key checks, so itemIdx is current
			// when select is tested.
			app.itemIdx = item_list_ctrl(app, app.itemIdx, app.itemIdxSta, 2, 8);
			if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L)
			{
				snd_req_sub(app, KEY_DIR_4, 1);
				app.selEqu = 0;
			}
			else if ((app.joyTrg & _KEY_DIR_SELECT) != 0L)
			{
				// Only the 9999 entry or an id with a positive get_wep_jyukuren value is accepted.
				// Other picks are silently ignored and the list stays open.
				if (app.have_item_list[app.itemIdx] == 9999 || get_wep_jyukuren(app, app.have_item_list[app.itemIdx]) > 0)
				{
					snd_req_sub(app, KEY_DIR_4, 1);
					// Stores the pick for the row chosen earlier in selGrp; it is only acted on
					// when the extra row is confirmed.
					app.doujyo_tenkan_wep_no[app.selGrp] = app.have_item_list[app.itemIdx];
					app.selEqu = 0;
				}
			}
			else if (drag_button_stat_chk(0) == 0)
			{
				item_csr_ctrl(app, 4, app.have_item_list_max, 2);
				drag_button_idx_chk(0, app.itemIdxSta);
				sbar_key_chk(app);
			}
		}
	}

    /// <summary>
    /// A nonzero selTyp means a message is open, set to 1 when the fee cannot be paid. It absorbs
    /// all input until a bit of the 8389888 mask closes it. selSys 0 picks a group, 1 picks an
    /// option stored in scr_hensu[KEY_DIR_6], 2 asks yes/no.
    /// </summary>
    void TournamentControl(GameLib app)
    {
		app.cptDrw |= 262144;
		if (app.selTyp != 0)
		{
			if ((app.joyTrg & 8389888L) != 0L)
			{
				app.selTyp = 0;
				snd_req_sub(app, KEY_DIR_4, 1);
			}
			return;
		}

		int idx, cnt;
		if (app.selSys == 0)
		{
			if ((app.joyTrg & 125829120L) != 0L)
			{
				// Counts nonzero scr_hensu values among the KEY_DIR_MOVE slots from 72, clamping
				// any above 999 to 999 along the way. Fewer than 9 nonzero gives 3 rows, 9 or more
				// gives 4. The same count is repeated when stepping back from state 1.
				app.selGrp = get_sc_key_idx(app.joyTrg & 125829120L);
				cnt = 0;
				for (idx = 0; idx < KEY_DIR_MOVE; idx++)
				{
					if (app.scr_hensu[72 + idx] > 999)
					{
						app.scr_hensu[72 + idx] = 999;
					}
					if (app.scr_hensu[72 + idx] != 0)
					{
						cnt++;
					}
				}
				if (cnt < 9)
				{
					sel_ctrl_init(app, 1, app.selGrp, 3);
				}
				else
				{
					sel_ctrl_init(app, 1, app.selGrp, 4);
				}
				app.joyTrg |= _KEY_DIR_SELECT;
			}
			if ((app.joyTrg & _KEY_DIR_SELECT) != 0L)
			{
				// Group 0 can always be entered. Group g > 0 needs all three scr_flg values at
				// KEY_ALL_WORK_IDX + (g − 1) × 3 onward to be nonzero. For g = 2 those are offsets
				// +3, +4 and +5. Otherwise select is ignored without sound.
				if (app.selGrp == 0 ||
					(app.scr_flg[KEY_ALL_WORK_IDX + (app.selGrp - 1) * 3] != 0 &&
					 app.scr_flg[KEY_ALL_WORK_IDX + (app.selGrp - 1) * 3 + 1] != 0 &&
					 app.scr_flg[KEY_ALL_WORK_IDX + (app.selGrp - 1) * 3 + 2] != 0))
				{
					snd_req_sub(app, KEY_DIR_4, 1);
					app.selSys = 1;
					// Opens the option list at cursor 0. scr_hensu[KEY_DIR_6] is not reset here,
					// only when backing out of state 1.
					sel_ctrl_init(app, 1, 0, 3);
					app.sftKeyChg = 3;
				}
			}
			else if ((app.joyCnt & 192L) != 0L)
			{
				app.selGrp = sel_ctrl(app);
			}
			else if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L)
			{
				snd_req_sub(app, KEY_DIR_4, 1);
				// scr_hensu[KEY_DIR_5] gets 99 on leaving, whereas a paid entry stores selGrp
				// there.
				app.scr_hensu[KEY_DIR_5] = 99;
				app.scr_hensu[246] = 1;
				app.scr_hensu[247] = 0;
				app.not_flip_cnt = 1;
			}
		}
		else if (app.selSys == 1)
		{
			if ((app.joyTrg & 58720256L) != 0L)
			{
				// The direct pick writes the option straight into scr_hensu[KEY_DIR_6] as well as
				// into the list cursor.
				idx = get_sc_key_idx(app.joyTrg & 58720256L);
				app.scr_hensu[KEY_DIR_6] = (short)idx;
				sel_ctrl_init(app, 1, app.scr_hensu[KEY_DIR_6], 3);
				app.joyTrg |= _KEY_DIR_SELECT;
			}
			if ((app.joyTrg & _KEY_DIR_SELECT) != 0L)
			{
				snd_req_sub(app, KEY_DIR_4, 1);
				app.selSys = 2;
				app.selAsk = 1;
			}
			else if ((app.joyCnt & 192L) != 0L)
			{
				app.scr_hensu[KEY_DIR_6] = (short)sel_ctrl(app);
			}
			else if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L)
			{
				// Backing out resets the option to 0 and rebuilds the group list with the same
				// 3-or-4 row rule.
				app.scr_hensu[KEY_DIR_6] = 0;
				snd_req_sub(app, KEY_DIR_4, 1);
				app.sftKeyChg = 4;
				app.selSys--;
				cnt = 0;
				for (idx = 0; idx < KEY_DIR_MOVE; idx++)
				{
					if (app.scr_hensu[72 + idx] > 999)
					{
						app.scr_hensu[72 + idx] = 999;
					}
					if (app.scr_hensu[72 + idx] != 0)
					{
						cnt++;
					}
				}
				if (cnt < 9)
				{
					sel_ctrl_init(app, 1, app.selGrp, 3);
				}
				else
				{
					sel_ctrl_init(app, 1, app.selGrp, 4);
				}
			}
		}
		else
		{
			if ((app.joyTrg & 25165824L) != 0L)
			{
				app.selAsk = get_sc_key_idx(app.joyTrg & 25165824L);
				app.joyTrg |= _KEY_DIR_SELECT;
			}
			if ((app.joyTrg & _KEY_DIR_SELECT) != 0L)
			{
				snd_req_sub(app, KEY_DIR_4, 1);
				if (app.selAsk == 0)
				{
					// The fee is tougijyou_sankahi_list[selGrp], compared to the scr_hensu 242
					// value. On success the group is recorded, scr_flg[87] is set,
					// scr_hensu[KEY_DIR_15] is cleared and the fee is deducted.
					if (sint_get(app, app.scr_hensu, 242) >= tougijyou_sankahi_list[app.selGrp])
					{
						app.scr_hensu[KEY_DIR_5] = (short)app.selGrp;
						app.scr_hensu[246] = 1;
						app.scr_hensu[247] = 0;
						app.scr_flg[87] = 1;
						app.scr_hensu[KEY_DIR_15] = 0;
						hen_gold_add(app, tougijyou_sankahi_list[app.selGrp] * -1);
						app.not_flip_cnt = 1;
					}
					else
					{
						// Too little money opens the message handled at the top of the method;
						// selSys stays 2.
						app.selTyp = 1;
					}
				}
				else
				{
					app.selSys = 1;
				}
			}
			else if ((app.joyCnt & 192L) != 0L)
			{
				snd_req_sub(app, KEY_DIR_3, 1);
				// This screen's yes/no toggle uses the held mask joyCnt, as in DojoControl.
				app.selAsk = app.selAsk + 1 & 1;
			}
			else if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L)
			{
				snd_req_sub(app, KEY_DIR_4, 1);
				app.selSys = 1;
			}
		}
    }

    /// <summary>
    /// selTyp 0 is normal input; 1, 2 and 3 are messages closed by the 8389632 mask. selGrp 0 picks
    /// two list entries, 1 confirms, 2 shows the result. selCurPos is the first pick, or -1 when
    /// none has been made.
    /// </summary>
    void orb_gousei_ctrl(GameLib app)
    {
		app.cptDrw |= 33554432;
		if (app.selTyp == 0)
		{
			// With an empty list the pick and confirm logic is skipped, but the result and
			// back-key handling further down still run.
			if (app.have_item_list_max > 0)
			{
				int idx;
				if (app.selGrp == 0)
				{
					app.sftKeyChg2 = KEY_DIR_28;
					// The old index is kept so the preview in gousei_kekka_item is recomputed only
					// when the cursor moved and a first pick exists.
					idx = app.itemIdx;
					app.itemIdx = item_list_ctrl(app, app.itemIdx, app.itemIdxSta, 0, 8);
					if (idx != app.itemIdx && app.selCurPos != -1)
					{
						app.gousei_kekka_item = (short)orb_gousei_kekka_get(app, app.selCurPos, app.itemIdx);
					}
					if ((app.joyTrg & _KEY_DIR_SELECT) != 0L)
					{
						if (app.selCurPos == -1)
						{
							snd_req_sub(app, KEY_DIR_4, 1);
							// The first pick fixes the price: 3000 if its id is below 200,
							// otherwise 20000.
							app.selCurPos = (short)app.itemIdx;
							if (app.have_item_list[app.selCurPos] < 200)
							{
								app.gousei_kingaku = 3000;
							}
							else
							{
								app.gousei_kingaku = 20000;
							}
							app.gousei_kekka_item = (short)orb_gousei_kekka_get(app, app.selCurPos, app.itemIdx);
						}
						else if ((app.have_item_list[app.selCurPos] < 200 && app.have_item_list[app.itemIdx] < 200) ||
								 (app.have_item_list[app.selCurPos] >= 200 && app.have_item_list[app.itemIdx] >= 200))
						{
							// A second pick needs both ids on the same side of 200. Reusing the
							// first entry needs its scr_flg value at 560 + id to be above 1; the
							// list rebuild below treats above 0 as present.
							if (app.selCurPos != app.itemIdx || app.scr_flg[560 + app.have_item_list[app.selCurPos]] > 1)
							{
								snd_req_sub(app, KEY_DIR_4, 1);
								app.selGrp = 1;
								app.selAsk = 1;
								app.sftKeyChg2 = 0;
							}
						}
					}
					else if ((app.joyTrg & 512L) != 0L)
					{
						app.selTyp = 1;
						snd_req_sub(app, KEY_DIR_4, 1);
						app.sftKeyChg = 0;
						app.sftKeyChg2 = 0;
					}
					else if ((app.joyCnt & DEF_KEY_MOVE) != 0L && drag_button_stat_chk(0) == 0)
					{
						item_csr_ctrl(app, 3, app.have_item_list_max, 2);
						if (app.selCurPos != -1)
						{
							app.gousei_kekka_item = (short)orb_gousei_kekka_get(app, app.selCurPos, app.itemIdx);
						}
						drag_button_idx_chk(0, app.itemIdxSta);
					}
				}
				else if (app.selGrp != 2)
				{
					if ((app.joyTrg & 25165824L) != 0L)
					{
						app.selAsk = get_sc_key_idx(app.joyTrg & 25165824L);
						app.joyTrg |= _KEY_DIR_SELECT;
					}
					if ((app.joyTrg & _KEY_DIR_SELECT) != 0L)
					{
						snd_req_sub(app, KEY_DIR_4, 1);
						if (app.selAsk == 0)
						{
							// Money is checked first, then that the result's held count is below
							// 99; a failure sets message 3 or 2 respectively.
							if (sint_get(app, app.scr_hensu, 242) >= app.gousei_kingaku)
							{
								if (get_have_item_num(app, app.gousei_kekka_item, 0) < 99)
								{
									// Adds the result with mode 1, then removes both inputs with
									// mode 0, before any list indexes change.
									item_chk(app, app.gousei_kekka_item, 1);
									item_chk(app, app.have_item_list[app.itemIdx], 0);
									item_chk(app, app.have_item_list[app.selCurPos], 0);
									hen_gold_add(app, app.gousei_kingaku * -1);
									app.selGrp = 2;
									app.selCurPos = -1;
									app.sftKeyChg = 0;
									// Rebuilds the list from ids 196 to 209 whose scr_flg value at
									// 560 + id is above 0. It then clamps itemIdxSta to count − 6
									// (not below 0) and itemIdx to count − 1. With 4 entries,
									// itemIdxSta becomes 0; an empty list leaves itemIdx at -1.
									app.have_item_list_max = 0;
									for (idx = 196; idx < 210; idx++)
									{
										if (app.scr_flg[560 + idx] > 0)
										{
											app.have_item_list[app.have_item_list_max++] = (short)idx;
										}
									}
									if (app.itemIdxSta > app.have_item_list_max - 6)
									{
										app.itemIdxSta = app.have_item_list_max - 6;
										if (app.itemIdxSta < 0)
										{
											app.itemIdxSta = 0;
										}
									}
									if (app.itemIdx >= app.have_item_list_max)
									{
										app.itemIdx = app.have_item_list_max - 1;
									}
									// Clears the select bit so later checks in this same call do
									// not act on it again.
									app.joyTrg &= ~_KEY_DIR_SELECT;
								}
								else
								{
									app.selTyp = 2;
									app.sftKeyChg = 0;
									app.sftKeyChg2 = 0;
								}
							}
							else
							{
								app.selTyp = 3;
								app.sftKeyChg = 0;
								app.sftKeyChg2 = 0;
							}
						}
						else
						{
							app.selGrp = 0;
						}
					}
					else if ((app.joyTrg & 192L) != 0L)
					{
						// Unlike the other screens, this toggle uses joyTrg.
						snd_req_sub(app, KEY_DIR_3, 1);
						app.selAsk = app.selAsk + 1 & 1;
					}
				}
			}
			// The result state closes on any bit of the 8389632 mask and clears the preview item.
			if (app.selGrp == 2)
			{
				if ((app.joyTrg & 8389632L) != 0L)
				{
					snd_req_sub(app, KEY_DIR_4, 1);
					app.gousei_kekka_item = -1;
					app.selGrp = 0;
					app.sftKeyChg = 3;
				}
			}
			else if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L)
			{
				snd_req_sub(app, KEY_DIR_4, 1);
				// Back steps out one level: the confirm goes back to picking, a first pick is
				// undone along with its price and preview, and with nothing picked the screen is
				// left.
				if (app.selGrp != 0)
				{
					app.selGrp--;
				}
				else if (app.selCurPos != -1)
				{
					app.selCurPos = -1;
					app.gousei_kingaku = 0;
					app.gousei_kekka_item = -1;
				}
				else
				{
					app.scr_hensu[246] = 1;
					app.scr_hensu[247] = 0;
					app.not_flip_cnt = 1;
				}
			}
		}
		else if ((app.joyTrg & 8389632L) != 0L)
		{
			// Closing any message restores sftKeyChg to 3; only message 1 also restores
			// sftKeyChg2.
			app.sftKeyChg = 3;
			if (app.selTyp == 1)
			{
				app.sftKeyChg2 = KEY_DIR_28;
			}
			app.selTyp = 0;
			snd_req_sub(app, KEY_DIR_4, 1);
		}
    }

    /// <summary>
    /// Copies name one character at a time and replaces each "%" code with text. For example, "%P0
    /// wins" becomes ply_name_tbl[0] + " wins": "%" is read at 0, "P" at 1, the digit at 2, and the
    /// loop resumes at 3. An empty name returns an empty string.
    /// </summary>
    string	get_pname_chg( GameLib app, string name)  
    {
        string text;
        string result;
        string part;
        int nameNo = 0;

        text = "";
        result = "";
        if (name != "")
        {
            for (int pos = 0; pos < name.Length; pos++)
            {
                part = name.Substring(pos, 1);
                if (part == "%")      
                {
                    // The character after "%" is always consumed. If it is not "P", nameNo keeps
                    // its earlier value, starting at 0.
                    pos++;
                    if (name[pos] == 'P')  
                    {
                        pos++;
                        nameNo = int.Parse(name.Substring(pos, 1));
                    }
                    // Digits 0 to 3 take a player name, 4 takes a number or group name depending
                    // on flags, and higher digits take a result text based on scr_hensu[428].
                    if (nameNo < 4)
                    {
                        part = app.ply_name_tbl[nameNo];	
                    }
                    else if (nameNo == 4)
                    {                               
                        if (app.scr_flg[157] != 0)
                        {
                            // scr_flg[157] is checked before scr_flg[158], so it wins when both
                            // are set.
                            part = string.Format("{0}", slong_get(app, app.scr_hensu, 433));
                        }
                        else if (app.scr_flg[158] != 0)
                        {
                            part = string.Format("{0}", app.btl_total_dam);
                        }
                        else if (japan)
                        {
                            // The group name is indexed by 4 × scr_hensu[18] + scr_hensu[28].
                            part = tougijyou_emy_grp_name[4 * app.scr_hensu[18] + app.scr_hensu[28]];
                        }
                        else
                        {
                            part = e_tougijyou_emy_grp_name[4 * app.scr_hensu[18] + app.scr_hensu[28]];
                        }
                    }
                    else if (app.scr_hensu[428] == -1)
                    {
                        if (japan)
                        {
                            part = "からっぽだった･･";
                        }
                        else
                        {
                            part = "It was empty...";
                        }
                    }
                    else if (app.scr_hensu[428] == 274)
                    {
                        if (app.sys_save[KEY_DIR_6] != 0)
                        {
                            if (japan)
                            {
                                // "%C9" inside substituted text is appended as-is; substituted
                                // parts are not scanned again.
                                part = string.Format("KRP%C9を{0}ポイント 手に入れた!", app.scr_hensu[442]);
                            }
                            else
                            {
                                part = string.Format("Received %C9{0} Kreisia Points!", app.scr_hensu[442]);
                            }
                        }
                        else
                        {
                            if (japan)
                            {
                                part = "からっぽだった･･";
                            }
                            else
                            {
                                part = "It was empty...";
                            }
                        }
                    }
                    else
                    {
                        if (japan)
                        {
                            // The count shown comes from scr_hensu[442]; the item name is indexed
                            // by scr_hensu[428].
                            part = string.Format("{0}%C9を{1}個 手に入れた!", item_nam_tbl[app.scr_hensu[428]], app.scr_hensu[442]);
                        }
                        else
                        {
                            part = string.Format("{0} %C9x {1}", e_item_nam_tbl[app.scr_hensu[428]], app.scr_hensu[442]);
                        }
                    }
                }
                text = text + part;
            }
            result = text;
        }
        return result;
    }

    /// <summary>
    /// Prepares the attack phase for the character in btl_act_que_tbl[0], so the queue must be
    /// sorted first. It ends by setting btl_pha to 4 and bit 2 in that character's btl_chr_flg.
    /// </summary>
    void btl_attack_dat_set( GameLib app)
    {
        app.skillIdxSta = 0;
        // btlaniTime starts at 5, becomes 7 when that character's scr_hensu value at 269 + index
        // is 2, and is forced back to 5 in auto mode.
        app.btlaniTime = app.startbtlaniTime = 5;
        if (app.scr_hensu[269 + btl_act_que_tbl[0]] == 2)
        {
            app.btlaniTime = app.startbtlaniTime = 7;
        }
        app.atk_btl_wait = 4;
        // atk_btl_wait is 4 unless sys_save[9] is 0.
        if (app.sys_save[9] == 0)
        {
            app.atk_btl_wait = 0;
        }
        app.atk_btl_dat_keep[0][0] = -1;
        app.atk_btl_dat_keep[1][0] = -1;
        if (app.btl_auto_flg)
        {
            app.btlaniTime = 5;
            app.atk_auto_flg = true;
        }
        else
        {
            app.atk_auto_flg = false;
        }
        app.selBtl = 5;
        app.btl_com_dat = 1;
        app.btl_effect = KEY_DIR_0;
        app.btl_pha = 4;
        app.btl_chr_flg[btl_act_que_tbl[0]] = (short)(app.btl_chr_flg[btl_act_que_tbl[0]] | 2);
    }


    /// <summary>
    /// A nonzero mode only draws the turn gauge. Mode 0 only advances wait counters and rebuilds
    /// the queue. The act_wait countdown can run in either mode.
    /// </summary>
    void	que_tbl_move_chk( GameLib app , int mode ){
        int idx, pos, tagIdx, tagPos, maxTime, loopCnt, agl; 
        int offset  = 0;
        bool zeroFound = false;

        // offset keeps the left margin (game_disp_width − 640) / 2 + offset at least 80. A
        // 640-wide display gets offset 80, so the bar starts at x 142. At 840 wide the margin is
        // already 100, so offset is 0.
        if ((game_disp_width - 640) / 2 < 80)
        {
            offset = 80 - (game_disp_width - 640) / 2;
        }
        if (mode != 0 )
        {
            __setColor(app, 16250632);
            _drawLine(62 + (game_disp_width - 640) / 2 + offset, 0, 639 + (game_disp_width - 640) / 2 + offset, 0);
            _drawLine(62 + (game_disp_width - 640) / 2 + offset, 1, 639 + (game_disp_width - 640) / 2 + offset, 1);
            _drawLine(62 + (game_disp_width - 640) / 2 + offset, 8, 639 + (game_disp_width - 640) / 2 + offset, 8);
            _drawLine(62 + (game_disp_width - 640) / 2 + offset, 9, 639 + (game_disp_width - 640) / 2 + offset, 9);
            __setColor(app,7491110);
            _drawLine(62 + (game_disp_width - 640) / 2 + offset, 2, 639 + (game_disp_width - 640) / 2 + offset, 2);
            _drawLine(62 + (game_disp_width - 640) / 2 + offset, 3, 639 + (game_disp_width - 640) / 2 + offset, 3);
            _drawLine(62 + (game_disp_width - 640) / 2 + offset, 10, 639 + (game_disp_width - 640) / 2 + offset, 10);
            _drawLine(62 + (game_disp_width - 640) / 2 + offset, 11, 639 + (game_disp_width - 640) / 2 + offset, 11);
            __setColor(app, 13286912);
            _fillRect(62 + (game_disp_width - 640) / 2 + offset, 4, 578, 4);
            draw_ptn(app, 262, (game_disp_width - 640) / 2 + offset, 0);
        }

        // Ticks only while no character is ready, kakure_end_flg is false and act_wait has run
        // out.
        if (!app.act_chr_flg && !app.kakure_end_flg && mode == 0 && app.act_wait <= 0)
        {
            loopCnt = 0;
            while (true)
            {
                zeroFound = act_que_time_cnt_zero_chk(app);
                if (!zeroFound)
                {
                    for (idx = 0; idx < app.btl_chr_max; idx++)
                    {
                        if (app.btl_chr_hp[idx] > 0)
                        {
                            // Effective agility is agl + agl2 + agl × (add_agl + add_agl2) / 100.
                            // With 50, 10, 20 and 0 this gives 50 + 10 + 10 = 70. Each live
                            // counter drops by that amount and is clamped at 0.
                            agl = app.btl_chr_agl[idx] + app.btl_chr_agl2[idx] + app.btl_chr_agl[idx] * (app.btl_chr_add_agl[idx] + app.btl_chr_add_agl2[idx]) / 100;
                            app.btl_act_que_time_cnt[idx] -= agl;
                            if (app.btl_act_que_time_cnt[idx] <= 0)
                            {
                                app.btl_act_que_time_cnt[idx] = 0;
                            }
                        }
                    }
                    act_que_time_cnt_zero_chk(app);
                }
                que_tbl_reset(app);
                // Outside auto mode each call ticks once. In auto mode it repeats until someone is
                // ready, and after 201 passes it forces act_chr_flg.
                if (app.act_chr_flg || zeroFound || !app.btl_auto_flg)
                {
                    break;
                }
                loopCnt++;
                if (loopCnt > 200)
                {
                    app.act_chr_flg = true;
                    break;
                }
            }
        }
        else if (app.act_wait != 0)
        {
            // Runs whenever the tick branch is skipped and act_wait is nonzero, so a negative
            // act_wait keeps decreasing.
            app.act_wait--;
        }

        if (mode != 0)
        {
            // Icon x is (550 − offset) × counter / maxTime, clamped to 550 − offset. With offset
            // 80, a counter at half of maxTime lands at 235. Slots are drawn back to front, so the
            // front of the queue is painted last.
            maxTime = app.btl_act_stn_time * KEY_DIR_7;
            for (idx = app.btl_chr_max - 1; idx >= 0; idx--)
            {
                if (app.btl_chr_hp[btl_act_que_tbl[idx]] > 0)
                {
                    pos = (550 - offset) * app.btl_act_que_time_cnt[btl_act_que_tbl[idx]] / maxTime;
                    if (pos > 550 - offset)
                    {
                        pos = 550 - offset;
                    }
                    if (btl_act_que_tbl[idx] < btl_ply_max)
                    {
                        draw_ptn(app, 254 + app.scr_hensu[269 + btl_act_que_tbl[idx]], pos + 60 + (game_disp_width - 640) / 2 + offset, 0);
                        // The bit-4 marker is drawn for every queued character except the one in
                        // front.
                        if ((app.btl_chr_flg[btl_act_que_tbl[idx]] & 4) != 0 && idx != 0)
                        {
                            draw_ptn(app, 204, pos + 60 + (game_disp_width - 640) / 2 + offset, 10);
                        }
                    }
                    else
                    {
                        draw_ptn(app, 259 + mon_jakuten_get(app, app.btl_mst_zoku[btl_act_que_tbl[idx] - btl_ply_max]), pos + 60 + (game_disp_width - 640) / 2 + offset, 0);
                        draw_ptn(app, 163 + (btl_act_que_tbl[idx] - btl_ply_max), pos + 60 + 8 + (game_disp_width - 640) / 2 + offset, KEY_DIR_9);
                        if ((app.btl_chr_flg[btl_act_que_tbl[idx]] & 4) != 0 && idx != 0)
                        {
                            draw_ptn(app, 204, pos + 60 + (game_disp_width - 640) / 2 + offset, KEY_DIR_7);
                        }
                    }
                }
            }
            if (app.btl_pha == 7 || app.btl_pha == 6 || app.btl_pha == 4)
            {
                // The target markers show only in phases 4, 6 and 7, and blink on two of every
                // four sysTim frames.
                if (app.sysTim % 4 < 2 && app.Attack_Target != -1)
                {
                    // Loops over the first btl_chr_max − btl_chr_death queue slots. Each is
                    // searched for among the 336 entries of btl_tag_set_tbl, and a marker is drawn
                    // when found.
                    for (idx = 0; idx < app.btl_chr_max - app.btl_chr_death; idx++)
                    {
                        for (tagIdx = 0; tagIdx < 336; tagIdx++)
                        {
                            if (btl_act_que_tbl[idx] == app.btl_tag_set_tbl[tagIdx])
                            {
                                break;
                            }
                        }
                        if (tagIdx < 336)
                        {
                            tagPos = (550 - offset) * app.btl_act_que_time_cnt[btl_act_que_tbl[idx]] / maxTime;
                            if (tagPos > 550 - offset)
                            {
                                tagPos = 550 - offset;
                            }
                            if (btl_act_que_tbl[idx] < btl_ply_max)
                            {
                                draw_ptn(app, 205, tagPos + 60 + (game_disp_width - 640) / 2 + offset, 10);
                            }
                            else
                            {
                                draw_ptn(app, 205, tagPos + 60 + (game_disp_width - 640) / 2 + offset, KEY_DIR_7);
                            }
                        }
                    }
                }
                // For a front player with bit 4 outside phase 4, a blinking marker shows the
                // selected skill's wait. It starts from skill_data_tbl[skillIdxSta][4] − 10 (0
                // when skillIdxSta is 94 or more). It drops 5 more, not below 0, when the skill
                // matches that character's scr_hensu entry. The result is scaled by maxTime / 10,
                // reduced by agility and converted to pixels. With a table value of 12, maxTime
                // 1000, agility 70 and offset 80: 2 becomes 200, then 130, then 61 px.
                if (btl_act_que_tbl[0] < btl_ply_max && (app.btl_chr_flg[btl_act_que_tbl[0]] & 4) != 0 && app.btl_pha != 4)
                {
                    agl = app.btl_chr_agl[btl_act_que_tbl[0]] + app.btl_chr_agl2[btl_act_que_tbl[0]] + app.btl_chr_agl[btl_act_que_tbl[0]] * (app.btl_chr_add_agl[btl_act_que_tbl[0]] + app.btl_chr_add_agl2[btl_act_que_tbl[0]]) / 100;
                    if (app.skillIdxSta >= 94)
                    {
                        pos = 0;
                    }
                    else
                    {
                        pos = skill_data_tbl[app.skillIdxSta][4] - 10;
                        if (app.skillIdxSta >= 0 &&
                            app.scr_hensu[330 + app.scr_hensu[269 + btl_act_que_tbl[0]]] != -1 &&
                            app.skillIdxSta == app.scr_hensu[330 + app.scr_hensu[269 + btl_act_que_tbl[0]]] - KEY_DIR_ANA_ALL3)
                        {
                            pos -= 5;
                            if (pos < 0)
                            {
                                pos = 0;
                            }
                        }
                        pos = pos * (app.btl_act_stn_time * KEY_DIR_7) / 10;
                    }
                    pos -= agl;
                    if (pos < 0)
                    {
                        pos = 0;
                    }
                    pos = (550 - offset) * pos / maxTime;
                    if (pos > 550 - offset - 10)
                    {
                        pos = 550 - offset - 10;
                    }
                    if (app.sysTim % 4 < 2)
                    {
                        draw_ptn(app, 206, 80 + pos + (game_disp_width - 640) / 2 + offset, 0);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Finds the lowest-indexed live character whose counter is 0 or less. It zeroes that counter,
    /// rebuilds the queue, sets act_chr_flg and returns true. If none is found, it changes nothing
    /// and returns false.
    /// </summary>
    bool act_que_time_cnt_zero_chk(GameLib app)
    {
        bool found = false;

        for (int idx = 0; idx < app.btl_chr_max; idx++)
        {
            if (app.btl_chr_hp[idx] > 0 && app.btl_act_que_time_cnt[idx] <= 0)
            {
                app.btl_act_que_time_cnt[idx] = 0;
                que_tbl_reset(app);
                app.act_chr_flg = true;
                found = true;
                break;
            }
        }
        return found;
    }

    /// <summary>
    /// Insertion-sorts live character indexes into btl_act_que_tbl by ascending counter; slots past
    /// the live count are left untouched. Shifting stops on ≤, so ties keep index order. Counters
    /// 30, 0, 30 give 1, 0, 2. With no live character, slot 0 stays -1.
    /// </summary>
    void que_tbl_reset(GameLib app)
    {
        int chr, slot;
        int count = 1;

        btl_act_que_tbl[0] = -1;
        for (chr = 0; chr < app.btl_chr_max; chr++)
        {
            if (app.btl_chr_hp[chr] > 0)
            {
                if (btl_act_que_tbl[0] == -1)
                {
                    // The first live character fills slot 0 without incrementing count, so count
                    // ends equal to the number of live characters.
                    btl_act_que_tbl[0] = (short)chr;
                }
                else
                {
                    for (slot = count - 1; slot >= 0; slot--)
                    {
                        if (app.btl_act_que_time_cnt[btl_act_que_tbl[slot]] <= app.btl_act_que_time_cnt[chr])
                        {
                            break;
                        }
                        btl_act_que_tbl[slot + 1] = btl_act_que_tbl[slot];
                    }
                    btl_act_que_tbl[slot + 1] = (short)chr;
                    count++;
                }
            }
        }
    }

}
