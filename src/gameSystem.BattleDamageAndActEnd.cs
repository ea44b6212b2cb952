/*
 * Shows and applies the per-frame effects of battle damage requests, then commits them when an
 * action ends. dam_draw runs each frame over req_dam_tbl up to dam_req_idx_max. For every live
 * entry it draws a number or marker at the target, and on the entry's first drawn frame it moves
 * the amount into the displayed btl_chr_hp_write / btl_chr_sp_write values. btl_act_end later adds
 * the same req_dam_tbl_num amounts to the real btl_chr_hp / btl_chr_sp, resolves deaths, clears
 * the entries and may pick a target for btl_tuigeki_chk. btl_statu_reset clears status flags,
 * counters and stat bonuses chosen by a bit mask.
 */
using UnityEngine;

public partial class gameSystem
{
	private void dam_draw(gameSystem.GameLib app)
	{
		int num = 0;
		int num2 = 0;
		int num3 = 0;
		int num5 = 0;
		int num6 = 0;
		int i = 0;
		// Vertical offsets for static numbers, read as array[7 - timer]; with the timer at 7 the
		// offset is 0, and at 5 it is 15, so the number is drawn 15 pixels higher.
		sbyte[] array = new sbyte[]
		{
			0,
			7,
			15,
			6,
			0,
			3,
			0,
			0
		};
		// Offsets for kinds 11–14, read as array2[3 - timer]; only timers 0..3 give a valid index.
		sbyte[] array2 = new sbyte[]
		{
			-2,
			3,
			10,
			18
		};
		// Seven (x, y) offset pairs, selected by column 5 of an entry: x at [col5*2], y at
		// [col5*2+1].
		sbyte[] array3 = new sbyte[]
		{
			0,
			0,
			-20,
			9,
			24,
			-9,
			24,
			12,
			16,
			-9,
			-9,
			-10,
			20,
			4
		};
		// Stays true only if some entry or the event entry is still showing this frame.
		app.draw_dam_num_chk = false;
		while (i < app.dam_req_idx_max)
		{
			// A slot is live while column 0 (target index) and column 3 (frame timer) are both not
			// -1.
			if (app.req_dam_tbl[i][0] != -1 && app.req_dam_tbl[i][3] != -1)
			{
				app.draw_dam_num_chk = true;
				// If the target's committed HP is already 0, the else branch below stops the
				// display without applying anything.
				if (app.btl_chr_hp[(int)app.req_dam_tbl[i][0]] > 0)
				{
					// Column 4 is a start delay: while it is nonzero it is only decremented and
					// nothing is drawn.
					if (app.req_dam_tbl[i][4] == 0)
					{
						// Kind 9 frees the slot at once (target -1, amount 0, kind 0). The timer
						// still ticks below, but the slot is no longer live from the next frame
						// on.
						if (app.req_dam_tbl[i][2] == 9)
						{
							app.other_flg = (short)(app.other_flg | 512);
							app.req_dam_tbl[i][0] = -1;
							app.req_dam_tbl_num[i] = 0;
							app.req_dam_tbl[i][2] = 0;
						}
						else
						{
							// Screen x is the target's centre plus its move offset, passed through
							// pos_x_get, plus both scroll offsets; y is the lowered position plus
							// move offset, minus half the character height.
							num = this.pos_x_get(app, (int)app.req_dam_tbl[i][0], (int)(ChrCenterX[(int)app.req_dam_tbl[i][0]] + btl_chr_move_x[(int)app.req_dam_tbl[i][0]])) + app.btl_scr_ofs_x + app.btl_scr_ofs_x2;
							num2 = (int)(btl_chr_down_y[(int)app.req_dam_tbl[i][0]] + btl_chr_move_y[(int)app.req_dam_tbl[i][0]] - (app.btl_chr_height[(int)app.req_dam_tbl[i][0]] >> 1));
							// num3 is the magnitude to draw; the sign of req_dam_tbl_num picks the
							// branch, with negative meaning loss and positive meaning gain.
							num3 = (int)app.req_dam_tbl_num[i];
							if (num3 < 0)
							{
								num3 *= -1;
							}
							if (app.req_dam_tbl_num[i] < 0)
							{
								// Indexes at or above btl_ply_max are enemies; dam_bar_write_flg
								// is indexed from the first enemy.
								if (app.req_dam_tbl[i][0] >= btl_ply_max)
								{
									app.dam_bar_write_flg[(int)app.req_dam_tbl[i][0] - (int)btl_ply_max] = true;
									if (app.req_dam_tbl[i][2] != 22)
									{
										this.Update_Counter(app, 654, (short)num3);
									}
								}
								int num4 = this.kazu_keta_get(app, num3);
								// Horizontal shift scales with the kazu_keta_get result. With
								// array3 x = 24 and a result of 3: 24/4*3 = 18. With -9 the
								// integer division gives -2 per unit.
								num6 = (int)array3[(int)app.req_dam_tbl[i][5] * 2] / 4 * num4;
								num5 = (int)array3[(int)app.req_dam_tbl[i][5] * 2 + 1];
								if (app.req_dam_tbl[i][2] != 22)
								{
									// Small results, or auto battle, use the static image path;
									// otherwise btl_kazu_ani_draw animates. The clamp to 7 keeps 7
									// - timer a valid index into array.
									if (num4 < 4 || app.btl_auto_flg || app.btl_auto_flg_chg_chk_flg)
									{
										if (app.req_dam_tbl[i][3] > 7)
										{
											app.req_dam_tbl[i][3] = 7;
											app.req_dam_tbl[i][6] = app.req_dam_tbl[i][3];
										}
										if (app.req_dam_tbl[i][2] == 6)
										{
											this.draw_btl_kazu_img(app, num3, 1, num + num6, num2 + 5 - (int)array[7 - (int)app.req_dam_tbl[i][3]] + num5, 3, 0);
										}
										else
										{
											this.draw_btl_kazu_img(app, num3, 1, num + num6, num2 + 5 - (int)array[7 - (int)app.req_dam_tbl[i][3]] + num5, 0, 0);
										}
									}
									else if (app.req_dam_tbl[i][2] == 6)
									{
										this.btl_kazu_ani_draw(app, i, num + num6, num2 + 5 + num5, num4, 3, 0);
									}
									else
									{
										this.btl_kazu_ani_draw(app, i, num + num6, num2 + 5 + num5, num4, 0, 0);
									}
								}
								// In auto battle a timer of 2 jumps to 0, so after the decrement
								// below the entry expires this frame.
								if (app.btl_auto_flg && app.req_dam_tbl[i][3] == 2)
								{
									app.req_dam_tbl[i][3] = 0;
								}
								// Column 7 counts drawn frames and is 0 only on the first one, so
								// the HP/SP change and the counters are applied exactly once per
								// request.
								if (app.req_dam_tbl[i][7] == 0)
								{
									if (app.req_dam_tbl[i][0] < btl_ply_max)
									{
										if (app.req_dam_tbl[i][2] != 8 && app.req_dam_tbl[i][2] != 18)
										{
											this.bskill_gauge_add(app, app.scr_hensu[(int)(269 + app.req_dam_tbl[i][0])], 10);
										}
										if (app.req_dam_tbl[i][2] != 22)
										{
											this.Update_Counter(app, 507, (short)num3);
										}
									}
									if (app.req_dam_tbl[i][2] != 21 && app.req_dam_tbl[i][2] != 8 && app.req_dam_tbl[i][2] != 18)
									{
										// Kinds 21, 8 and 18 do not add to the combo count; the
										// count is capped at 999 before the possible extra
										// increment from ace_soubi_chk.
										app.skl_combo_draw_num_sub = (short)(app.skl_combo_draw_num_sub + 1);
										if (app.skl_combo_draw_num_sub > 999)
										{
											app.skl_combo_draw_num_sub = 999;
										}
										if (this.ace_soubi_chk(app, app.req_dam_tbl[i][1], 256) != 0)
										{
											app.skl_combo_draw_num_sub = (short)(app.skl_combo_draw_num_sub + 1);
										}
										app.skl_combo_num_flg = true;
										// The combo counter and its recorded maximum change only
										// while the acting character (head of btl_act_que_tbl) is
										// a player.
										if (btl_act_que_tbl[0] < btl_ply_max)
										{
											this.Update_Counter(app, 688, (short)app.skl_combo_draw_num_sub);
											if (app.skl_combo_draw_num_max < app.skl_combo_draw_num_sub)
											{
												app.skl_combo_draw_num_max = app.skl_combo_draw_num_sub;
											}
										}
									}
									// HP-affecting kinds only; kinds 1 and 18 go to SP below, kind
									// 10 falls through, and a displayed HP already at 0 is left
									// alone.
									if (app.req_dam_tbl[i][2] != 1 && app.req_dam_tbl[i][2] != 18 && app.req_dam_tbl[i][2] != 10 && app.btl_chr_hp_write[(int)app.req_dam_tbl[i][0]] > 0)
									{
										app.btl_chr_hp_write[(int)app.req_dam_tbl[i][0]] = (short)(app.btl_chr_hp_write[(int)app.req_dam_tbl[i][0]] + app.req_dam_tbl_num[i]);
										if (app.btl_chr_hp_write[(int)app.req_dam_tbl[i][0]] <= 0)
										{
											// Kind 8, or a nonzero result from ace_soubi_chk with
											// 249 or from non_death_chk, holds displayed HP at 1.
											// Otherwise, if the target is the actor itself,
											// bcombo_num_idx jumps to its max, ending the combo.
											if (app.req_dam_tbl[i][2] == 8 || this.ace_soubi_chk(app, app.req_dam_tbl[i][0], 249) != 0 || this.non_death_chk(app, app.req_dam_tbl[i][0]) != 0)
											{
												app.btl_chr_hp_write[(int)app.req_dam_tbl[i][0]] = 1;
											}
											else if (app.req_dam_tbl[i][0] == btl_act_que_tbl[0])
											{
												app.bcombo_num_idx = app.bcombo_num_max;
											}
										}
										// While scr_hensu[519] is 124, damage to enemies is summed
										// rather than kept. An amount of -1200 adds 1200 to
										// btl_total_dam. A new high is stored through slong_set at
										// 433 and raises flags, and displayed HP is refilled to
										// max.
										if (app.req_dam_tbl[i][0] >= btl_ply_max && app.scr_hensu[519] == 124)
										{
											app.btl_total_dam += (int)app.req_dam_tbl_num[i] * -1;
											if (this.slong_get(app, app.scr_hensu, 433) < app.btl_total_dam)
											{
												this.slong_set(app, app.scr_hensu, 433, app.btl_total_dam);
												if (app.btl_total_dam >= 50000000L)
												{
													app.scr_flg[159] = 1;
												}
												app.scr_flg[160] = 1;
											}
											app.btl_chr_hp_write[(int)app.req_dam_tbl[i][0]] = app.btl_chr_hp_max[(int)app.req_dam_tbl[i][0]];
										}
									}
									else if (app.req_dam_tbl[i][2] == 1 || app.req_dam_tbl[i][2] == 18)
									{
										// SP loss for kinds 1 and 18, floored at 0.
										app.btl_chr_sp_write[(int)app.req_dam_tbl[i][0]] = (short)(app.btl_chr_sp_write[(int)app.req_dam_tbl[i][0]] + app.req_dam_tbl_num[i]);
										if (app.btl_chr_sp_write[(int)app.req_dam_tbl[i][0]] < 0)
										{
											app.btl_chr_sp_write[(int)app.req_dam_tbl[i][0]] = 0;
										}
									}
								}
							}
							else if (app.req_dam_tbl_num[i] > 0)
							{
								// Gains of kind 1 or 10 restore SP up to btl_chr_sp_max. The
								// number rises as the timer falls: the offset is (4 - timer)*2, so
								// a timer of 4 gives 0 and a timer of 1 gives 6 pixels up.
								if (app.req_dam_tbl[i][2] == 1 || app.req_dam_tbl[i][2] == 10)
								{
									this.draw_btl_kazu_img(app, num3, 1, num, num2 - ((int)(4 - app.req_dam_tbl[i][3]) << 1), 2, 0);
									if (app.req_dam_tbl[i][7] == 0)
									{
										app.btl_chr_sp_write[(int)app.req_dam_tbl[i][0]] = (short)(app.btl_chr_sp_write[(int)app.req_dam_tbl[i][0]] + app.req_dam_tbl_num[i]);
										if (app.btl_chr_sp_write[(int)app.req_dam_tbl[i][0]] > app.btl_chr_sp_max[(int)app.req_dam_tbl[i][0]])
										{
											app.btl_chr_sp_write[(int)app.req_dam_tbl[i][0]] = app.btl_chr_sp_max[(int)app.req_dam_tbl[i][0]];
										}
									}
								}
								else
								{
									// Other gains add to displayed HP; the upper bound is applied
									// by the clamp after this chain.
									this.draw_btl_kazu_img(app, num3, 1, num, num2 - ((int)(4 - app.req_dam_tbl[i][3]) << 1), 1, 0);
									if (app.req_dam_tbl[i][0] >= btl_ply_max && app.btl_chr_hp_write[(int)app.req_dam_tbl[i][0]] > 0)
									{
										app.dam_bar_write_flg[(int)app.req_dam_tbl[i][0] - (int)btl_ply_max] = true;
									}
									if (app.req_dam_tbl[i][7] == 0 && app.req_dam_tbl[i][2] != 1 && app.req_dam_tbl[i][2] != 10 && app.btl_chr_hp_write[(int)app.req_dam_tbl[i][0]] > 0)
									{
										app.btl_chr_hp_write[(int)app.req_dam_tbl[i][0]] = (short)(app.btl_chr_hp_write[(int)app.req_dam_tbl[i][0]] + app.req_dam_tbl_num[i]);
									}
								}
							}
							else if (app.req_dam_tbl[i][2] == 3)
							{
								if ((app.btl_chr_flg2[(int)app.req_dam_tbl[i][1]] & 524288) != 0 && app.req_dam_tbl[i][7] == 0)
								{
									app.other_flg = (short)(app.other_flg | 512);
								}
							}
							else if (app.req_dam_tbl[i][2] == 11)
							{
								// Kinds 11–14 share pattern 252 and differ only in the second
								// pattern; y comes from array2.
								int yy = num2 - (int)array2[3 - (int)app.req_dam_tbl[i][3]];
								this.draw_ptn(app, 252, num + 6, yy);
								this.draw_ptn(app, 174, num - 12, yy);
							}
							else if (app.req_dam_tbl[i][2] == 12)
							{
								int yy2 = num2 - (int)array2[3 - (int)app.req_dam_tbl[i][3]];
								this.draw_ptn(app, 252, num + 6, yy2);
								this.draw_ptn(app, 175, num - 12, yy2);
							}
							else if (app.req_dam_tbl[i][2] == 13)
							{
								int yy3 = num2 - (int)array2[3 - (int)app.req_dam_tbl[i][3]];
								this.draw_ptn(app, 252, num + 6, yy3);
								this.draw_ptn(app, 176, num - 12, yy3);
							}
							else if (app.req_dam_tbl[i][2] == 14)
							{
								int yy4 = num2 - (int)array2[3 - (int)app.req_dam_tbl[i][3]];
								this.draw_ptn(app, 252, num + 6, yy4);
								this.draw_ptn(app, 177, num - 12, yy4);
							}
							else if (app.req_dam_tbl[i][2] == 15)
							{
								// Kinds 15–18 move down 3 pixels per frame: a timer of 6 gives
								// num2-3, and a timer of 0 gives num2+15.
								int yy5 = num2 - 3 + (6 - (int)app.req_dam_tbl[i][3]) * 3;
								this.draw_ptn(app, 253, num + 6, yy5);
								this.draw_ptn(app, 174, num - 12, yy5);
							}
							else if (app.req_dam_tbl[i][2] == 16)
							{
								int yy6 = num2 - 3 + (6 - (int)app.req_dam_tbl[i][3]) * 3;
								this.draw_ptn(app, 253, num + 6, yy6);
								this.draw_ptn(app, 175, num - 12, yy6);
							}
							else if (app.req_dam_tbl[i][2] == 17)
							{
								int yy7 = num2 - 3 + (6 - (int)app.req_dam_tbl[i][3]) * 3;
								this.draw_ptn(app, 253, num + 6, yy7);
								this.draw_ptn(app, 176, num - 12, yy7);
							}
							else if (app.req_dam_tbl[i][2] == 18)
							{
								int yy8 = num2 - 3 + (6 - (int)app.req_dam_tbl[i][3]) * 3;
								this.draw_ptn(app, 253, num + 6, yy8);
								this.draw_ptn(app, 177, num - 12, yy8);
							}
							else if (app.req_dam_tbl[i][2] == 19)
							{
								// Kind 19 draws pattern 215 at the array3 offset, sinking as the
								// timer falls.
								int xx = num - 24 + (int)array3[(int)app.req_dam_tbl[i][5] * 2];
								int yy9 = num2 + 8 - (6 - (int)app.req_dam_tbl[i][3]) * 3 + (int)array3[(int)app.req_dam_tbl[i][5] * 2 + 1];
								this.draw_ptn(app, 215, xx, yy9);
								// On the last frame, a player actor gains gauge and SP_max/20 (300
								// gives +15), capped at max. This is written straight into
								// btl_chr_sp and the script variable rather than waiting for
								// btl_act_end.
								if (app.req_dam_tbl[i][3] == 0 && btl_act_que_tbl[0] < btl_ply_max)
								{
									this.bskill_gauge_add(app, app.scr_hensu[(int)(269 + btl_act_que_tbl[0])], 15);
									app.btl_chr_sp_write[(int)btl_act_que_tbl[0]] = (short)(app.btl_chr_sp_write[(int)btl_act_que_tbl[0]] + app.btl_chr_sp_max[(int)btl_act_que_tbl[0]] / 20);
									if (app.btl_chr_sp_write[(int)btl_act_que_tbl[0]] > app.btl_chr_sp_max[(int)btl_act_que_tbl[0]])
									{
										app.btl_chr_sp_write[(int)btl_act_que_tbl[0]] = (short)app.btl_chr_sp_max[(int)btl_act_que_tbl[0]];
									}
									app.btl_chr_sp[(int)btl_act_que_tbl[0]] = app.btl_chr_sp_write[(int)btl_act_que_tbl[0]];
									app.scr_hensu[286 + (int)app.scr_hensu[(int)(269 + btl_act_que_tbl[0])]] = (short)app.btl_chr_sp[(int)btl_act_que_tbl[0]];
								}
							}
							else
							{
								// Any other zero-amount kind draws pattern 221 below the number
								// position, also shifted by array3.
								this.draw_ptn(app, 221, num - 15 + (int)array3[(int)app.req_dam_tbl[i][5] * 2], num2 + ((int)app.btl_chr_height[(int)app.req_dam_tbl[i][0]] >> 2) - 2 - (4 - (int)app.req_dam_tbl[i][3]) * 2 + (int)array3[(int)app.req_dam_tbl[i][5] * 2 + 1]);
							}
							// Every drawn frame clamps displayed HP to 0..max, with the same
							// survive-at-1 checks as above.
							if (app.btl_chr_hp_write[(int)app.req_dam_tbl[i][0]] <= 0)
							{
								app.btl_chr_hp_write[(int)app.req_dam_tbl[i][0]] = 0;
								if (this.ace_soubi_chk(app, app.req_dam_tbl[i][0], 249) != 0 || this.non_death_chk(app, app.req_dam_tbl[i][0]) != 0)
								{
									app.btl_chr_hp_write[(int)app.req_dam_tbl[i][0]] = 1;
								}
							}
							if (app.btl_chr_hp_write[(int)app.req_dam_tbl[i][0]] > app.btl_chr_hp_max[(int)app.req_dam_tbl[i][0]])
							{
								app.btl_chr_hp_write[(int)app.req_dam_tbl[i][0]] = app.btl_chr_hp_max[(int)app.req_dam_tbl[i][0]];
							}
						}
						// The timer counts down while column 7 counts up. On expiry the entry's
						// six btl_dam_moji cells are cleared, but column 0 is kept until
						// btl_act_end frees the slot.
						app.req_dam_tbl[i][3]--;
						app.req_dam_tbl[i][7]++;
						if (app.req_dam_tbl[i][3] < 0)
						{
							app.req_dam_tbl[i][3] = -1;
							app.req_dam_tbl[i][7] = 0;
							app.req_dam_tbl[i][4] = 0;
							for (int j = 0; j < 6; j++)
							{
								app.btl_dam_moji[i][j][0] = -1;
								app.btl_dam_moji[i][j][1] = -1;
								app.btl_dam_moji[i][j][2] = 0;
							}
						}
					}
					else
					{
						app.req_dam_tbl[i][4]--;
					}
				}
				else
				{
					app.req_dam_tbl[i][3] = -1;
					app.req_dam_tbl[i][6] = -1;
					app.req_dam_tbl[i][4] = 0;
				}
			}
			i++;
		}
		// The single event entry uses [1] x, [2] y, [3] timer and [4] delay, and keeps its moji
		// cells in btl_dam_moji row 335, passed as the index to btl_kazu_ani_draw.
		if (app.ev_req_dam_tbl[0] != -1)
		{
			app.draw_dam_num_chk = true;
			if (app.ev_req_dam_tbl[4] == 0)
			{
				int num4 = this.kazu_keta_get(app, app.ev_req_dam_tbl_num);
				if (num4 < 4)
				{
					this.draw_btl_kazu_img(app, app.ev_req_dam_tbl_num, 1, (int)app.ev_req_dam_tbl[1], (int)app.ev_req_dam_tbl[2] - (int)array[7 - (int)app.ev_req_dam_tbl[3]], 0, 0);
				}
				else
				{
					this.btl_kazu_ani_draw(app, 335, (int)app.ev_req_dam_tbl[1], (int)app.ev_req_dam_tbl[2], num4, 0, 0);
				}
				app.ev_req_dam_tbl[3]--;
				if (app.ev_req_dam_tbl[3] < 0)
				{
					app.ev_req_dam_tbl[0] = -1;
					app.ev_req_dam_tbl[3] = -1;
					app.ev_req_dam_tbl[4] = (app.ev_req_dam_tbl[2] = (app.ev_req_dam_tbl[1] = 0));
					for (int j = 0; j < 6; j++)
					{
						app.btl_dam_moji[335][j][0] = -1;
						app.btl_dam_moji[335][j][1] = -1;
						app.btl_dam_moji[335][j][2] = 0;
					}
				}
			}
			else
			{
				app.ev_req_dam_tbl[4]--;
				// Auto battle or sys_save[9] == 0 skips the rest of the event delay.
				if (app.btl_auto_flg || app.sys_save[9] == 0)
				{
					app.ev_req_dam_tbl[4] = 0;
				}
			}
		}
	}
	/// <summary>
	/// Commits pending damage requests and closes the current action. All 336 slots are scanned
	/// regardless of dam_req_idx_max. Amounts go into the real HP/SP, clamped, with deaths or
	/// survive-at-1 handled and player values copied into script variables. While scanning, it
	/// chooses at most one index for btl_tuigeki_chk. Unless mode is 1, it then clears per-action
	/// character flags, returns moved characters, and calls ikari_set(…, 1) on living enemies when
	/// an enemy died.
	/// </summary>
	private void btl_act_end(gameSystem.GameLib app, int mode)
	{
		// num is the index handed to btl_tuigeki_chk. b records how it was chosen: 0 none yet, 1
		// first match, 2 status-based. b2 becomes 1 if any enemy died.
		int num = -1;
		sbyte b = 0;
		sbyte b2 = 0;
		app.btl_pha = 5;
		// Committing waits while a player combo is still running, so its requests keep
		// accumulating.
		if (app.bcombo_num_idx >= app.bcombo_num_max || !app.bcombo_ply_flg)
		{
			for (int i = 0; i < 336; i++)
			{
				if (app.req_dam_tbl[i][0] != -1)
				{
					// Bit 131072 or a dead target skips the HP/SP update; kind 18 is handled in
					// the else branch even for such targets.
					if (app.btl_chr_hp[(int)app.req_dam_tbl[i][0]] > 0 && (app.btl_chr_flg[(int)app.req_dam_tbl[i][0]] & 131072) == 0 && app.req_dam_tbl[i][2] != 18)
					{
						if (app.req_dam_tbl[i][2] != 1 && app.req_dam_tbl[i][2] != 10)
						{
							app.btl_chr_hp[(int)app.req_dam_tbl[i][0]] = (short)(app.btl_chr_hp[(int)app.req_dam_tbl[i][0]] + app.req_dam_tbl_num[i]);
							if (app.btl_chr_hp[(int)app.req_dam_tbl[i][0]] > app.btl_chr_hp_max[(int)app.req_dam_tbl[i][0]])
							{
								app.btl_chr_hp[(int)app.req_dam_tbl[i][0]] = (short)app.btl_chr_hp_max[(int)app.req_dam_tbl[i][0]];
							}
							if (app.btl_chr_hp[(int)app.req_dam_tbl[i][0]] < 0)
							{
								app.btl_chr_hp[(int)app.req_dam_tbl[i][0]] = 0;
							}
							// The scr_hensu[519] == 124 mode keeps enemies at full HP here as
							// well.
							if (app.scr_hensu[519] == 124 && app.req_dam_tbl[i][0] >= btl_ply_max)
							{
								app.btl_chr_hp[(int)app.req_dam_tbl[i][0]] = (short)app.btl_chr_hp_max[(int)app.req_dam_tbl[i][0]];
							}
							if (app.req_dam_tbl_num[i] < 0)
							{
								if ((app.btl_chr_flg[(int)app.req_dam_tbl[i][0]] & 262144) == 0)
								{
									// 12288 is bits 4096 and 8192, so btl_statu_reset clears
									// counters 4 and 5 and no stat bonuses.
									this.btl_statu_reset(app, app.req_dam_tbl[i][0], 12288);
								}
								if ((app.btl_chr_flg[(int)app.req_dam_tbl[i][0]] & 32768) == 0)
								{
									app.btl_chr_vector[(int)app.req_dam_tbl[i][0]] = 0;
								}
								if (app.req_dam_tbl[i][2] != 8)
								{
									if ((app.btl_chr_flg2[(int)app.req_dam_tbl[i][0]] & 512) != 0)
									{
										// -513 and -5 clear bits 512 and 4; a player also loses
										// its kept effect buffer.
										app.btl_chr_flg2[(int)app.req_dam_tbl[i][0]] &= -513;
										app.btl_chr_flg[(int)app.req_dam_tbl[i][0]] &= -5;
										if (app.req_dam_tbl[i][0] < btl_ply_max)
										{
											this.efe_kill(app.eishou_efe_buf_keep[(int)app.req_dam_tbl[i][0]]);
											app.eishou_efe_buf_keep[(int)app.req_dam_tbl[i][0]] = -1;
										}
									}
									// monster_dat_tbl and btl_emy_no are indexed by target minus
									// (btl_ply_max - keep_mon_num).
									if (app.req_dam_tbl[i][0] >= btl_ply_max && (app.monster_dat_tbl[(int)app.req_dam_tbl[i][0] - (btl_ply_max - app.keep_mon_num)][19] & 256) != 0)
									{
										if (app.btl_emy_no[(int)app.req_dam_tbl[i][0] - (int)(btl_ply_max - app.keep_mon_num)] >= 130)
										{
											app.all_ptn[(int)app.btl_chr_ptn[(int)app.req_dam_tbl[i][0]] * 4] = 164;
											app.btl_chr_agl[(int)app.req_dam_tbl[i][0]] = app.takara_spd;
											app.takara_num = 0;
										}
									}
									else if (app.btl_chr_hp_write[(int)app.req_dam_tbl[i][0]] > 0)
									{
										this.ikari_set(app, app.req_dam_tbl[i][0], 2);
									}
								}
							}
						}
						else
						{
							app.btl_chr_sp[(int)app.req_dam_tbl[i][0]] = (short)(app.btl_chr_sp[(int)app.req_dam_tbl[i][0]] + app.req_dam_tbl_num[i]);
							if (app.btl_chr_sp[(int)app.req_dam_tbl[i][0]] > app.btl_chr_sp_max[(int)app.req_dam_tbl[i][0]])
							{
								app.btl_chr_sp[(int)app.req_dam_tbl[i][0]] = (short)app.btl_chr_sp_max[(int)app.req_dam_tbl[i][0]];
							}
							if (app.btl_chr_sp[(int)app.req_dam_tbl[i][0]] < 0)
							{
								app.btl_chr_sp[(int)app.req_dam_tbl[i][0]] = 0;
							}
						}
						// Final HP check on the committed value. Kind 8 or the protection checks
						// set both HP copies to 1; otherwise btl_death_set runs.
						if (app.btl_chr_hp[(int)app.req_dam_tbl[i][0]] <= 0)
						{
							if (app.req_dam_tbl[i][2] == 8)
							{
								app.btl_chr_hp[(int)app.req_dam_tbl[i][0]] = 1;
								app.btl_chr_hp_write[(int)app.req_dam_tbl[i][0]] = 1;
							}
							else if (this.ace_soubi_chk(app, app.req_dam_tbl[i][0], 249) != 0 || this.non_death_chk(app, app.req_dam_tbl[i][0]) != 0)
							{
								app.btl_chr_hp[(int)app.req_dam_tbl[i][0]] = 1;
								app.btl_chr_hp_write[(int)app.req_dam_tbl[i][0]] = 1;
							}
							else
							{
								this.btl_death_set(app, app.req_dam_tbl[i][0], 0);
								if (app.req_dam_tbl[i][0] >= btl_ply_max)
								{
									b2 = 1;
								}
							}
						}
						if (app.req_dam_tbl[i][0] < btl_ply_max)
						{
							// Player HP is stored as an int at 278 + 2*slot and SP at 286 + slot,
							// where slot comes from scr_hensu[269 + index].
							this.sint_set(app, app.scr_hensu, 278 + (int)((int)app.scr_hensu[(int)(269 + app.req_dam_tbl[i][0])] << 1), (int)app.btl_chr_hp[(int)app.req_dam_tbl[i][0]]);
							app.scr_hensu[286 + (int)app.scr_hensu[(int)(269 + app.req_dam_tbl[i][0])]] = (short)app.btl_chr_sp[(int)app.req_dam_tbl[i][0]];
						}
					}
					else if (app.req_dam_tbl[i][2] == 18)
					{
						app.btl_chr_sp[(int)app.req_dam_tbl[i][0]] = (short)(app.btl_chr_sp[(int)app.req_dam_tbl[i][0]] + app.req_dam_tbl_num[i]);
						if (app.btl_chr_sp[(int)app.req_dam_tbl[i][0]] < 0)
						{
							app.btl_chr_sp[(int)app.req_dam_tbl[i][0]] = 0;
						}
						if (app.req_dam_tbl[i][0] < btl_ply_max)
						{
							app.scr_hensu[286 + (int)app.scr_hensu[(int)(269 + app.req_dam_tbl[i][0])]] = (short)app.btl_chr_sp[(int)app.req_dam_tbl[i][0]];
						}
					}
					// Selection for btl_tuigeki_chk applies only to kinds 2 and 6 or while
					// nor_atk_heel_flg is set, and only when the two sides differ or a kept choice
					// is pending.
					if (app.req_dam_tbl[i][2] == 2 || app.nor_atk_heel_flg || app.req_dam_tbl[i][2] == 6)
					{
						if (app.btl_com_dat != 9)
						{
							if ((btl_act_que_tbl[0] < btl_ply_max && app.req_dam_tbl[i][0] >= btl_ply_max) || (btl_act_que_tbl[0] >= btl_ply_max && app.req_dam_tbl[i][0] < btl_ply_max) || app.atk_tuigeki_flg)
							{
								// With any of these four weapons, a pending kept index wins. Next
								// comes a dead or flagged target, remembered in keep_tuigeki_idx
								// for later. Last comes a target whose btl_chr_stat has bit 256
								// and none of 7168, which also sets Attack_Target.
								if (this.CheckChrWeapon(app, btl_act_que_tbl[0], 91) != 0 || this.CheckChrWeapon(app, btl_act_que_tbl[0], 97) != 0 || this.CheckChrWeapon(app, btl_act_que_tbl[0], 115) != 0 || this.CheckChrWeapon(app, btl_act_que_tbl[0], 142) != 0)
								{
									if (b == 0 && app.atk_tuigeki_flg)
									{
										num = (int)app.keep_tuigeki_idx;
										app.other_flg &= -33;
										b = 1;
										app.atk_tuigeki_flg = false;
									}
									else if (app.btl_chr_hp[(int)app.req_dam_tbl[i][0]] <= 0 || (app.btl_chr_flg[(int)app.req_dam_tbl[i][0]] & 131072) != 0)
									{
										if (b == 0)
										{
											num = (int)app.req_dam_tbl[i][0];
											app.other_flg &= -33;
											b = 1;
										}
										app.keep_tuigeki_idx = (sbyte)app.req_dam_tbl[i][0];
										app.atk_tuigeki_flg = true;
									}
									else if (b != 2 && (app.other_flg & 8) == 0 && (app.btl_chr_stat[(int)app.req_dam_tbl[i][0]] & 7168) == 0 && (app.btl_chr_stat[(int)app.req_dam_tbl[i][0]] & 256) != 0)
									{
										num = (int)app.req_dam_tbl[i][0];
										app.Attack_Target = (short)num;
										app.other_flg &= -33;
										b = 2;
									}
								}
								else if (b == 0)
								{
									num = (int)app.req_dam_tbl[i][0];
									app.other_flg &= -33;
									b = 1;
								}
							}
						}
						app.nor_atk_heel_flg = false;
					}
					// Frees the slot; btl_tuigeki_chk is called only after the loop, so it sees
					// every committed HP.
					app.req_dam_tbl[i][0] = -1;
					app.req_dam_tbl[i][1] = 0;
					app.req_dam_tbl_num[i] = 0;
					app.req_dam_tbl[i][2] = 0;
				}
			}
			app.stan_chk_dam_idx = -1;
			app.dam_req_idx_max = 0;
			if (num != -1)
			{
				this.btl_tuigeki_chk(app, num);
			}
		}
		// Mode 1 commits damage but skips the flag cleanup below.
		if (mode != 1)
		{
			// Re-checked because btl_tuigeki_chk runs in between.
			if (app.btl_pha == 5)
			{
				if ((app.other_flg & 16) == 0)
				{
					// -5 and -513 clear bits 4 and 512 on the actor unless other_flg bit 16 is
					// set.
					app.btl_chr_flg[(int)btl_act_que_tbl[0]] &= -5;
					app.btl_chr_flg2[(int)btl_act_que_tbl[0]] &= -513;
				}
				for (int i = 0; i < app.btl_chr_max; i++)
				{
					if ((app.btl_chr_flg[i] & 2) != 0)
					{
						if (app.sys_save[9] == 1)
						{
							// With sys_save[9] == 1 a displaced character is sent back through
							// chr_move_req after y is rebased; otherwise its offsets snap to 0.
							if (btl_chr_move_x[i] != 0 || btl_chr_move_y[i] != 0)
							{
								btl_chr_move_y[i] -= (short)(btl_chr_down_y[i] - ChrCenterY[i]);
								this.chr_move_req(app, i, 0, 0, i + 1, 4, 1, 0);
							}
						}
						else
						{
							btl_chr_move_x[i] = 0;
							btl_chr_move_y[i] = 0;
						}
						app.btl_chr_flg2[i] |= 8388608;
					}
					// -268435459 clears bits 2 and 268435456; -524289 clears bit 524288.
					app.btl_chr_flg[i] &= -268435459;
					app.btl_chr_flg2[i] &= -524289;
				}
				app.other_flg &= -257;
				this.nor_atk_flg_reset(app);
				// The same combo condition as at entry, so an unfinished player combo keeps its
				// request count.
				if (app.bcombo_num_idx >= app.bcombo_num_max || !app.bcombo_ply_flg)
				{
					app.dam_req_idx_max = 0;
				}
			}
			if (b2 != 0)
			{
				for (int i = btl_ply_max; i < app.btl_chr_max; i++)
				{
					if (app.btl_chr_hp_write[i] > 0)
					{
						this.ikari_set(app, i, 1);
					}
				}
			}
		}
		app.ply_stat_draw_flg = 1;
	}
	/// <summary>
	/// Clears the statuses in flg through btl_stat_flg_set with 1, then resets one counter per
	/// status bit. Bit 512 maps to counter 1, 1024 to 2, 4096 to 4, 8192 to 5 and 16384 to 6. Any
	/// bit of each pair 1|16, 2|32, 4|64 and 8|128 zeroes the agility, strength, defence, or mind
	/// and magic-defence bonuses. For example, 12288 resets counters 4 and 5 only.
	/// </summary>
	private void btl_statu_reset(gameSystem.GameLib app, int idx, int flg)
	{
		this.btl_stat_flg_set(app, idx, flg, 1);
		if ((flg & 512) != 0)
		{
			this.stat_counter_set(app, idx, 1, 0, 0);
		}
		if ((flg & 1024) != 0)
		{
			this.stat_counter_set(app, idx, 2, 0, 0);
		}
		if ((flg & 4096) != 0)
		{
			this.stat_counter_set(app, idx, 4, 0, 0);
		}
		if ((flg & 16384) != 0)
		{
			this.stat_counter_set(app, idx, 6, 0, 0);
		}
		if ((flg & 8192) != 0)
		{
			this.stat_counter_set(app, idx, 5, 0, 0);
		}
		if ((flg & 17) != 0)
		{
			app.btl_chr_add_agl[idx] = 0;
		}
		if ((flg & 34) != 0)
		{
			app.btl_chr_add_str[idx] = 0;
		}
		if ((flg & 68) != 0)
		{
			app.btl_chr_add_def[idx] = 0;
		}
		if ((flg & 136) != 0)
		{
			app.btl_chr_add_mnd[idx] = 0;
			app.btl_chr_add_mdef[idx] = 0;
		}
	}
}
