/*
 * Draws enemy HP bars and enemy sprites in battle, runs the two kinds of tiles that move
 * characters on the field map, and answers small battle and party queries. The tile code tracks up
 * to two characters in mov_yuka slots, where 200 marks an empty slot and slot 0 starts out holding
 * character 0. Each slot stores a pending push in mov_yuka_x/y. The per-step checks add that push
 * to the character's target position only once the character has reached its previous target.
 * emy_draw_rate_get supplies the percent scale shared by the HP bar width, the sprite, its shadow
 * and its touch area.
 */
using System;
using UnityEngine;

// <summary>
// ゲームシステムベース
// </summary>
public partial class gameSystem
{
	/// <summary>
	/// Draws a background strip, then a filled part (image 322, pattern 1288) and a remaining part
	/// (image 323, pattern 1292), then an icon 10 px higher. The bar width always loses KEY_DIR_0
	/// pixels because off - cut equals the starting off. When x - 1 &lt; KEY_DIR_0, off grows by
	/// cut so the bar shifts right, and j becomes x - 1 so the icon lands at x = 1.
	/// </summary>
	private void stat_emy_hp_draw(gameSystem.GameLib app, int num, int num_max, int zoku, int x, int y, int wid, int hgt, int idx)
	{
		int off;
		int oldX;
		int cut;
		int n = gameSystem.KEY_DIR_0;
		int j = n;
		cut = n;
		off = n;
		if (x - 1 - off < 0)
		{
			j = x - 1;
			cut = gameSystem.KEY_DIR_0 - (x - 1);
			off = off + cut;
		}
		wid = wid - (off - cut);
		window_back_fill_draw(app, x + (int)off, y + hgt - 2, wid, 2);
		if (num_max > 0)
		{
			// The fill is computed in fixed point and truncated after the divide, e.g. wid 76,
			// num_max 200, num 100 gives 38 px. num_max of 0 skips the bar images entirely.
			oldX = (int)((wid << gameSystem.KEY_DIR_6) / num_max);
			oldX = oldX * (int)num >> gameSystem.KEY_DIR_6;
			// Any HP above zero shows at least 1 px, and full HP fills exactly wid, so truncation
			// never leaves a gap.
			if ((num > 0) && (oldX == 0))
			{
				oldX = 1;
			}
			else if (num_max == num)
			{
				oldX = wid;
			}
			int vx;
			if (num != 0)
			{
				vx = ((int)1288);
				// The horizontal scale argument is the pixel width times 100 / 9, e.g. 38 px gives
				// 422.
				SprReqSub(
					all_img[(int)app.all_idx[(int)322]],
					x + (int)off,
					y,
					(int)app.all_ptn[vx],
					(int)app.all_ptn[vx + 1],
					(int)app.all_ptn[vx + 2],
					(int)app.all_ptn[vx + 3],
					(int)0,
					(int)0,
					oldX * 100 / 9,
					(int)100,
					(int)0,
					(int)-1,
					0,
					(int)100,
					(int)100
				);
				vx = ((int)1292);
				// The remaining part starts where the filled part ends, so the two images together
				// cover wid.
				SprReqSub(
					all_img[(int)app.all_idx[(int)323]],
					x + (int)off + (int)oldX,
					y,
					(int)app.all_ptn[vx],
					(int)app.all_ptn[vx + 1],
					(int)app.all_ptn[vx + 2],
					(int)app.all_ptn[vx + 3],
					(int)0,
					(int)0,
					(wid - oldX) * 100 / 9,
					(int)100,
					(int)0,
					(int)-1,
					0,
					(int)100,
					(int)100
				);
			}
			else
			{
				// At zero HP, only the remaining-part image is drawn, across the whole width.
				vx = ((int)1292);
				SprReqSub(
					all_img[(int)app.all_idx[(int)323]],
					x + (int)off,
					y,
					(int)app.all_ptn[vx],
					(int)app.all_ptn[vx + 1],
					(int)app.all_ptn[vx + 2],
					(int)app.all_ptn[vx + 3],
					(int)0,
					(int)0,
					wid * 100 / 9,
					(int)100,
					(int)0,
					(int)-1,
					0,
					(int)100,
					(int)100
				);
			}
		}
		// zoku 0 uses pattern 194, and zoku n uses 194 + n.
		if (zoku != 0)
		{
			draw_ptn(app, (int)(195 + (zoku - 1)), x - (int)j, y - 10);
		}
		else
		{
			draw_ptn(app, 194, x - (int)j, y - 10);
		}
	}

	/// <summary>
	/// Draws nothing when the maximum HP is not positive.
	/// </summary>
	private void emy_hp_bar_draw(gameSystem.GameLib app, int idx, int x, int y)
	{
		if (app.btl_chr_hp_max[idx] > 0)
		{
			int w = app.btl_chr_width[idx] * emy_draw_rate_get(app, idx) / 100 - gameSystem.KEY_DIR_19;
			int barW;
			barW = w;
			if (w < 76)
			{
				barW = 76;
			}
			x = x + ((int)w + gameSystem.KEY_DIR_19 >> 1) - ((int)barW >> 1);
			int ofsY = 8;
			// Characters of size 2 or more get the bar 4 px above y instead of 8.
			if (app.btl_chr_size[idx] >= 2)
			{
				ofsY = 4;
			}
			if ((app.btl_chr_flg2[idx] & 0x2000000) != 0)
			{
				barW = 76;
			}
			y -= ofsY;
			// Keeps the bar at y 52 or lower on screen.
			if (y < 52)
			{
				y = 52;
			}
			// With either of these flags set and no bcombo_ply_flg, the bar is drawn empty,
			// whatever the HP.
			if (((0 != (app.btl_chr_flg2[idx] & 0x200000)) ||
			     (0 != (app.btl_chr_flg[idx] & 0x20000))) &&
			    !app.bcombo_ply_flg
			   )
			{
				stat_emy_hp_draw(
					app,
					(int)0,
					(int)app.btl_chr_hp_max[(int)idx],
					(int)app.btl_mst_zoku[(int)idx - (int)(btl_ply_max - app.keep_mon_num)],
					x,
					(int)y,
					(int)barW,
					(int)8,
					(int)idx
				);
			}
			else
			{
				stat_emy_hp_draw(
					app,
					(int)app.btl_chr_hp_write[(int)idx],
					(int)app.btl_chr_hp_max[(int)idx],
					(int)app.btl_mst_zoku[(int)idx - (int)(btl_ply_max - app.keep_mon_num)],
					x,
					(int)y,
					(int)barW,
					(int)8,
					(int)idx
				);
			}
		}
	}

	/// <summary>
	/// scr_hensu[661] becomes 1 only when all_ace_soubi_chk finds 207. Both mov_yuka_chk and
	/// jidou_yuka_mov_chk then leave the player alone. Entries 540 and 367 are always cleared.
	/// </summary>
	private void ootaka_soubi_chk(gameSystem.GameLib app)
	{
		app.scr_hensu[661] = 0;
		if (all_ace_soubi_chk(app, 207) != 0)
		{
			app.scr_hensu[661] = 1;
		}
		app.scr_hensu[540] = 0;
		app.scr_hensu[367] = 0;
	}

	// <summary>
	// 反射チェック
	// </summary>
	private int reflect_chk(gameSystem.GameLib app, int idx)
	{
		// Returns 1 only when btl_com_dat is 2, the target has flag 8192 or armor 178, and the
		// skill's column 8 is not 41, 159 or 135. Every other command yields 0.
		int result = 0;
		if (app.btl_com_dat == 2)
		{
			if (skill_data_tbl[app.skillIdxSta][8] == 41
			    || skill_data_tbl[app.skillIdxSta][8] == 159
			    || skill_data_tbl[app.skillIdxSta][8] == 135
			   )
			{
				return result;
			}
		}
		if ((app.btl_chr_flg[idx] & 8192) != 0
		    || CheckChrArmor(app, idx, 178) != 0
		   )
		{
			result = 1;
			if (app.btl_com_dat != 2)
			{
				result = 0;
			}
		}
		return result;
	}

	/// <summary>
	/// Returns 1 (allowed) unless a blocking case applies. The checks only run outside phase
	/// KEY_DIR_21, or when the selected item (selBtl 2) is KEY_DIR_12 or KEY_DIR_13.
	/// </summary>
	private int btl_tereport_chk(gameSystem.GameLib app, int mode)
	{
		int result = 1;
		if (app.gamPha != gameSystem.KEY_DIR_21
		    || (app.selBtl == 2 && app.have_item_list[app.itemIdx] == gameSystem.KEY_DIR_12)
		    || (app.selBtl == 2 && app.have_item_list[app.itemIdx] == gameSystem.KEY_DIR_13))
		{
			// In mode 0, a nonzero scr_hensu[267] or [233] blocks. In any other mode, a negative
			// first entry in map_escape_tbl for the map in scr_hensu[229] blocks.
			if (mode == 0)
			{
				if ((app.scr_hensu[267] != 0) || (app.scr_hensu[233] != 0))
				{
					result = 0;
				}
			}
			else if (map_escape_tbl[(int)app.scr_hensu[229]][0] < 0)
			{
				result = 0;
			}
		}
		return result;
	}

	private void mov_yuka_chk_init(gameSystem.GameLib app)
	{
		// Clears both pushes and marks both slots empty with 200, then gives slot 0 to character
		// 0.
		for (int i = 0; i < 2; i++)
		{
			app.mov_yuka_x[i] = 0;
			app.mov_yuka_y[i] = 0;
			app.mov_yuka_chk_chr[i] = 200;
		}
		app.mov_yuka_chk_chr[0] = 0;
	}

	/// <summary>
	/// Returns the slot that holds cidx, or -1 if neither does.
	/// </summary>
	private int mov_yuka_ctrl_idx_get(gameSystem.GameLib app, int cidx)
	{
		for (int i = 0; i < 2; i++)
		{
			if (app.mov_yuka_chk_chr[i] == cidx)
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// Reuses the slot that already holds cidx, otherwise takes the first empty one, otherwise
	/// returns -1. For example, slots {200, 5} and cidx 5 return 1, not the free slot 0.
	/// </summary>
	private int mov_yuka_ctrl_chr_set(gameSystem.GameLib app, int cidx)
	{
		int i;
		int no = -1;
		for (i = 0; i < 2; i++)
		{
			if (app.mov_yuka_chk_chr[i] == 200)
			{
				if (no == -1)
				{
					no = i;
				}
			}
			else if (app.mov_yuka_chk_chr[i] == cidx)
			{
				no = i;
				break;
			}
		}
		if (no != -1)
		{
			app.mov_yuka_chk_chr[no] = (short)cidx;
		}
		return no;
	}

	/// <summary>
	/// Frees the slot that holds cidx and zeroes its push, returning the slot or -1.
	/// </summary>
	private int mov_yuka_ctrl_chr_clr(gameSystem.GameLib app, int cidx)
	{
		for (int i = 0; i < 2; i++)
		{
			if (app.mov_yuka_chk_chr[i] == cidx)
			{
				app.mov_yuka_chk_chr[i] = 200;
				app.mov_yuka_x[i] = 0;
				app.mov_yuka_y[i] = 0;
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// Returns 1 while the character stands aligned on a tile that moves it, or is still being
	/// moved. Character 0 always uses slot 0 without a lookup. Any other character must already be
	/// registered, or the result is 0.
	/// </summary>
	private int mov_yuka_chk(gameSystem.GameLib app, int cidx)
	{
		int i, yuka;
		int pNum = 0;
		if (0 != cidx)
		{
			pNum = mov_yuka_ctrl_idx_get(app, cidx);
			if (-1 == pNum)
			{
				return 0;
			}
		}
		int result = 0;
		// scr_hensu[267] selects a map_png_tbl row, whose column 0 picks the rows of MyukaRanges
		// and KyukaTbl used below. A value of 0 disables everything here.
		if (app.scr_hensu[267] != 0)
		{
			// The player is skipped while either scr_hensu[540] or scr_hensu[661] is set.
			// ootaka_soubi_chk sets 661 from equipment 207.
			if (cidx != 0 || (app.scr_hensu[540] == 0 && app.scr_hensu[661] == 0))
			{
				// The tile is the low 8 bits of the map_data cell that contains the character's
				// position.
				yuka = app.map_data[(int)app.gchr_x[cidx] / gameSystem.KEY_DIR_7]
					[(int)app.gchr_y[cidx] / gameSystem.KEY_DIR_7] & 255;
				// By && / || precedence, this holds if the range exists and contains the tile, or
				// if a push is already pending.
				if (MyukaRanges[(int)map_png_tbl[(int)app.scr_hensu[267]][0]][0] != -1
				    && yuka >= (int)MyukaRanges[(int)map_png_tbl[(int)app.scr_hensu[267]][0]][0]
				    && yuka <= (int)MyukaRanges[(int)map_png_tbl[(int)app.scr_hensu[267]][0]][1]
				    || (app.mov_yuka_x[pNum] != 0
				        || app.mov_yuka_y[pNum] != 0)
				   )
				{
					if (app.gchr_x[cidx] % gameSystem.KEY_DIR_27 == 0
					    && app.gchr_y[cidx] % gameSystem.KEY_DIR_27 == 0
					   )
					{
						// Only the first four values of the range count here. These are the
						// fixed-direction tiles that jidou_yuka_mov_chk_sub handles, not the
						// [2]..[3] span.
						for (i = 0; i < 4; i++)
						{
							if (yuka == MyukaRanges[(int)map_png_tbl[(int)app.scr_hensu[267]][0]][0] + i)
							{
								result = 1;
								break;
							}
						}
						if (result != 0)
						{
							return result;
						}
					}
				}
				// Only character 0 is tested against the KyukaTbl range, the one
				// ice_yuka_mov_chk_sub slides on.
				if (cidx == 0)
				{
					if (KyukaTbl[(int)map_png_tbl[(int)app.scr_hensu[267]][0]][0] != -1
					    || app.mov_yuka_x[pNum] != 0
					    || app.mov_yuka_y[pNum] != 0
					   )
					{
						if (app.gchr_x[cidx] % gameSystem.KEY_DIR_27 == 0
						    && app.gchr_y[cidx] % gameSystem.KEY_DIR_27 == 0
						    && yuka >= (int)KyukaTbl[(int)map_png_tbl[(int)app.scr_hensu[267]][0]][0]
						    && yuka <= (int)KyukaTbl[(int)map_png_tbl[(int)app.scr_hensu[267]][0]][1]
						   )
						{
							result = 1;
						}
					}
				}
				if (result == 0)
				{
					// As a fallback, a pending push or a target position the character has not
					// reached yet still counts as moving.
					if (app.mov_yuka_x[pNum] != 0 ||
					    app.mov_yuka_y[pNum] != 0 ||
					    app.gchr_object_x[cidx] != app.gchr_x[cidx] ||
					    app.gchr_object_y[cidx] != app.gchr_y[cidx]
					   )
					{
						result = 1;
					}
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Runs only when scr_hensu[267] is nonzero. A slot is handled only once its character has
	/// reached its target, so a push is added once per step of movement.
	/// </summary>
	private void jidou_yuka_mov_chk(gameSystem.GameLib app)
	{
		if (0 == app.scr_hensu[267])
		{
			return;
		}
		for (int pNum = 0; pNum < 2; pNum++)
		{
			int cidx = app.mov_yuka_chk_chr[pNum];
			if (cidx != 200)
			{
				// Slot 0 is skipped while scr_hensu[540] or [661] is set.
				if (pNum != 0 || (app.scr_hensu[540] == 0 && app.scr_hensu[661] == 0))
				{
					if (app.gchr_object_x[cidx] == app.gchr_x[cidx]
					    && app.gchr_object_y[cidx] == app.gchr_y[cidx])
					{
						jidou_yuka_mov_chk_sub(app, cidx, pNum);
					}
				}
			}
		}
	}

	/// <summary>
	/// Tiles start+0 to start+3 push right, up, left and down by 40 and set the facing to 0 to 3.
	/// Tiles in the [2]..[3] span pick the direction from the clock.
	/// </summary>
	private void jidou_yuka_mov_chk_sub(gameSystem.GameLib app, int cidx, int midx)
	{
		int yuka;
		// bak records that this call chose a direction. This lets the push apply even while the
		// slide flag 0x800 from the other tile kind is set.
		sbyte bak = 0;
		int cell = gameSystem.KEY_DIR_7;
		yuka = app.map_data[(int)app.gchr_x[cidx] / cell][(int)app.gchr_y[cidx] / cell] & 255;
		if (MyukaRanges[(int)map_png_tbl[(int)app.scr_hensu[267]][0]][0] != -1
		    && yuka >= (int)MyukaRanges[(int)map_png_tbl[(int)app.scr_hensu[267]][0]][0]
		    && yuka <= (int)MyukaRanges[(int)map_png_tbl[(int)app.scr_hensu[267]][0]][1]
		    || (app.mov_yuka_x[midx] != 0
		        || app.mov_yuka_y[midx] != 0
		       )
		   )
		{
			if (app.gchr_x[cidx] % gameSystem.KEY_DIR_27 == 0
			    && app.gchr_y[cidx] % gameSystem.KEY_DIR_27 == 0
			    && MyukaRanges[(int)map_png_tbl[(int)app.scr_hensu[267]][0]][0] != -1
			   )
			{
				if (yuka == MyukaRanges[(int)map_png_tbl[(int)app.scr_hensu[267]][0]][0])
				{
					app.mov_yuka_x[midx] = 0x0028;
					app.mov_yuka_y[midx] = 0;
					app.gchr_move_muki[cidx] = 0;
					if ((app.gchr_flg[cidx] & 2048) != 0)
					{
						bak = 1;
					}
				}
				else if (yuka == MyukaRanges[(int)map_png_tbl[(int)app.scr_hensu[267]][0]][0] + 1)
				{
					app.mov_yuka_x[midx] = 0;
					app.mov_yuka_y[midx] = -40;
					app.gchr_move_muki[cidx] = 1;
					if ((app.gchr_flg[cidx] & 2048) != 0)
					{
						bak = 1;
					}
				}
				else if (yuka == MyukaRanges[(int)map_png_tbl[(int)app.scr_hensu[267]][0]][0] + 2)
				{
					app.mov_yuka_x[midx] = -40;
					app.mov_yuka_y[midx] = 0;
					app.gchr_move_muki[cidx] = 2;
					if ((app.gchr_flg[cidx] & 2048) != 0)
					{
						bak = 1;
					}
				}
				else if (yuka == MyukaRanges[(int)map_png_tbl[(int)app.scr_hensu[267]][0]][0] + 3)
				{
					app.mov_yuka_x[midx] = 0;
					app.mov_yuka_y[midx] = 0x0028;
					app.gchr_move_muki[cidx] = 3;
					if ((app.gchr_flg[cidx] & 2048) != 0)
					{
						bak = 1;
					}
				}
				else if (yuka >= (int)MyukaRanges[(int)map_png_tbl[(int)app.scr_hensu[267]][0]][2]
				         && yuka <= (int)MyukaRanges[(int)map_png_tbl[(int)app.scr_hensu[267]][0]][3])
				{
					// (sysTim % 64) >> 4 cycles 0 to 3, changing every 16 ticks. For example,
					// sysTim 37 gives 2, a push of (-40, 0).
					app.gchr_move_muki[cidx]
						= (sbyte)(((int)0 + ((int)app.sysTim % 64 >> 4)));
					app.mov_yuka_x[midx] = 0;
					app.mov_yuka_y[midx] = 0;
					if (app.gchr_move_muki[cidx] == 0)
					{
						app.mov_yuka_x[midx] = 0x0028;
					}
					else if (app.gchr_move_muki[cidx] == 1)
					{
						app.mov_yuka_y[midx] = -40;
					}
					else if (app.gchr_move_muki[cidx] == 2)
					{
						app.mov_yuka_x[midx] = -40;
					}
					else if (app.gchr_move_muki[cidx] == 3)
					{
						app.mov_yuka_y[midx] = 0x0028;
					}
					if ((app.gchr_flg[cidx] & 2048) != 0)
					{
						bak = 1;
					}
				}
				else if ((app.gchr_flg[cidx] & 0x0400) != 0)
				{
					app.mov_yuka_x[midx] = 0;
					app.mov_yuka_y[midx] = 0;
					app.gchr_flg[cidx] &= (unchecked((int)0xfffffbbf));
				}
			}
		}
		// Without flag 0x800, or with a direction chosen this call, the push moves the target one
		// step and sets flags 0x400 and 0x40.
		if ((app.gchr_flg[cidx] & 2048) == 0 || bak == 1)
		{
			if (app.mov_yuka_x[midx] != 0 || app.mov_yuka_y[midx] != 0)
			{
				app.gchr_object_x[cidx] += app.mov_yuka_x[midx];
				app.gchr_object_y[cidx] += app.mov_yuka_y[midx];
				app.gchr_spd[cidx] = 0x0028;
				app.gchr_flg[cidx] |= (0x400 + 0x40);
				// For character 0, this also resets the shift-key state and sets scr_flg[0x23] to
				// -1.
				if (cidx == 0)
				{
					app.sftKeyChg = 0;
					app.sftKeyChg2 = 0;
					app.scr_flg[0x0023] = -1;
				}
				// When sys_save[KEY_DIR_15] is 0, pending touch movement is discarded, so it does
				// not fight the push.
				if (app.sys_save[gameSystem.KEY_DIR_15] == 0)
				{
					touch_pos_clr();
					ply_next_pos_init(app);
				}
			}
		}
	}

	/// <summary>
	/// Mirrors jidou_yuka_mov_chk, but slot 0 is skipped only for scr_hensu[540], not for [661].
	/// </summary>
	private void ice_yuka_mov_chk(gameSystem.GameLib app)
	{
		if (0 == app.scr_hensu[267])
		{
			return;
		}
		for (int pNum = 0; pNum < 2; pNum++)
		{
			int cIdx = app.mov_yuka_chk_chr[pNum];
			if (cIdx != 200)
			{
				if (pNum != 0 || 0 == app.scr_hensu[540])
				{
					if (app.gchr_object_x[cIdx] == app.gchr_x[cIdx]
					    && app.gchr_object_y[cIdx] == app.gchr_y[cIdx])
					{
						ice_yuka_mov_chk_sub(app, cIdx, pNum);
					}
				}
			}
		}
	}

	/// <summary>
	/// Does nothing while mnuFlg bit 0x20 is set. On an aligned KyukaTbl tile, the character keeps
	/// going in its facing direction until the next tile is blocked.
	/// </summary>
	private void ice_yuka_mov_chk_sub(gameSystem.GameLib app, int cidx, int midx)
	{
		if ((app.mnuFlg & 0x0020) == 0)
		{
			int yuka, s, t, nm;
			int cell = gameSystem.KEY_DIR_7;
			if (0 == app.scr_hensu[267])
			{
				return;
			}
			yuka = app.map_data[(int)app.gchr_x[cidx] / cell][(int)app.gchr_y[cidx] / cell] & 255;
			if (KyukaTbl[(int)map_png_tbl[(int)app.scr_hensu[267]][0]][0] != -1
			    || app.mov_yuka_x[midx] != 0
			    || app.mov_yuka_y[midx] != 0
			   )
			{
				if (app.gchr_x[cidx] % gameSystem.KEY_DIR_27 == 0
				    && app.gchr_y[cidx] % gameSystem.KEY_DIR_27 == 0
				    && yuka >= (int)KyukaTbl[(int)map_png_tbl[(int)app.scr_hensu[267]][0]][0]
				    && yuka <= (int)KyukaTbl[(int)map_png_tbl[(int)app.scr_hensu[267]][0]][1]
				   )
				{
					s = t = 0;
					// Facing 0 and 3 step by KEY_DIR_27, facing 1 and 2 by -40. A facing outside 0
					// to 3 leaves s and t at 0, so the probe reads the character's own tile.
					if (app.gchr_move_muki[cidx] == 0)
					{
						s = gameSystem.KEY_DIR_27;
						t = 0;
					}
					else if (app.gchr_move_muki[cidx] == 1)
					{
						s = 0;
						t = -40;
					}
					else if (app.gchr_move_muki[cidx] == 2)
					{
						s = -40;
						t = 0;
					}
					else if (app.gchr_move_muki[cidx] == 3)
					{
						s = 0;
						t = gameSystem.KEY_DIR_27;
					}
					nm = get_atr_data(app, app.gchr_x[cidx] + s, app.gchr_y[cidx] + t);
					// get_atr_data returning 0 lets the slide continue. Any other value stops it
					// and clears bits 0x800 and 0x40 (0xfffff7bf).
					if (nm == 0)
					{
						app.mov_yuka_x[midx] = (short)s;
						app.mov_yuka_y[midx] = (short)t;
						if (app.sys_save[gameSystem.KEY_DIR_15] == 0)
						{
							touch_pos_clr();
							ply_next_pos_init(app);
						}
					}
					else
					{
						app.mov_yuka_x[midx] = 0;
						app.mov_yuka_y[midx] = 0;
						app.gchr_flg[cidx] &= (unchecked((int)0xfffff7bf));
					}
				}
				else if ((app.gchr_flg[cidx] & 0x0800) != 0)
				{
					app.mov_yuka_x[midx] = 0;
					app.mov_yuka_y[midx] = 0;
					app.gchr_flg[cidx] &= (unchecked((int)0xfffff7bf));
				}
			}
			// The slide is not applied while the other push (flag 0x400) is active. Otherwise it
			// moves the target and sets 0x800 and 0x40.
			if ((app.gchr_flg[cidx] & 0x0400) == 0)
			{
				if (app.mov_yuka_x[midx] != 0 || app.mov_yuka_y[midx] != 0)
				{
					app.gchr_object_x[cidx] += app.mov_yuka_x[midx];
					app.gchr_object_y[cidx] += app.mov_yuka_y[midx];
					app.gchr_spd[cidx] = 0x0028;
					app.gchr_flg[cidx] |= (0x800 + 0x40);
					app.sftKeyChg = 0;
					app.sftKeyChg2 = 0;
				}
			}
		}
	}

	/// <summary>
	/// Draws, in order: a shadow, the weapon layer emy_wep_set mode 0, the scaled sprite (twice
	/// with flag 0x10000000), touch areas in battle phases 6 and 7, and weapon layer mode 1. The
	/// flg argument picks a black (0) or light shadow and is passed on to the sprite.
	/// </summary>
	void emy_draw_ptn_sub(gameSystem.GameLib app, int idx, int ptn, int ptn2, int x, int y, int flg)
	{
		int rate, w, sh, h, ofsY;
		sbyte grayFlg = 0;
		rate = emy_draw_rate_get(app, idx);
		// In target selection (phase 7), enemies that the current command cannot hit are drawn
		// greyed. The end of this method restores normal drawing after the sprite.
		if (app.btl_pha == 7 && (app.btl_chr_flg2[idx] & 2) == 0)
		{
			if (app.btl_com_dat == 1
			    && btl_atk_chk(app, idx) == 0
			    && CheckChrWeapon(app, btl_act_que_tbl[0], 89) == 0
			    && CheckChrWeapon(app, btl_act_que_tbl[0], 91) == 0
			    && CheckChrWeapon(app, btl_act_que_tbl[0], 97) == 0
			    && CheckChrWeapon(app, btl_act_que_tbl[0], 115) == 0
			    && CheckChrWeapon(app, btl_act_que_tbl[0], 142) == 0
			    || (app.btl_com_dat != 1
			        && app.btl_chr_size[idx] != 4
			        && (skill_data_tbl[(int)app.skillIdxSta][3] >= 3
			            && skill_data_tbl[(int)app.skillIdxSta][3] <= 5
			            && btl_chr_pos[idx] == 1
			            || skill_data_tbl[(int)app.skillIdxSta][3] == 10
			            && btl_chr_pos[idx] == 0))
			   )
			{
				// Greying flushes queued drawing and sets a light of 1200 with img_gray_down_flg.
				// The end of the method undoes this only when grayFlg was set here.
				i3d_flush(app);
				nor_3d_init(app, 1);
				gb_3d_light(app, 1200);
				app.img_gray_down_flg = grayFlg = (sbyte)(1);
			}
		}
		ofsY = 0;
		h = 0;
		// The shadow is the character width by a quarter of it (at least KEY_DIR_7), both scaled
		// by rate. For example, width 80 at rate 125 gives a 100 × 25 shadow.
		w = app.btl_chr_width[idx];
		sh = w >> 2;
		if (sh < gameSystem.KEY_DIR_7)
		{
			sh = gameSystem.KEY_DIR_7;
		}
		// Monster type 6 on scr_hensu[519] 95 or 89 shifts left 40 and down 0x72 (114).
		if (app.monster_dat_tbl[idx - btl_ply_max][1] == 6)
		{
			if (app.scr_hensu[519] == 95
			    || app.scr_hensu[519] == 89
			   )
			{
				h -= 0x0028;
				ofsY += 0x0072;
			}
		}
		if (app.monster_dat_tbl[idx - btl_ply_max][1] == 4)
		{
			ofsY -= 12;
		}
		// Flag 4 without bits 0x2000002 bobs the shadow using fuyuu_pos_ofs over an 8-tick cycle.
		// This and the type-4 shift apply only to the shadow, because both offsets are reset
		// before the sprite.
		if ((app.btl_chr_flg2[idx] & 4) != 0 && (app.btl_chr_flg2[idx] & 33554434) == 0)
		{
			ofsY += fuyuu_pos_ofs[app.sysTim % 8] * -1 + 4;
		}
		// 301990914 is 0x12000402. Any of those bits hides the shadow unless the sign bit is set.
		if ((app.btl_chr_flg2[idx] & 301990914) == 0 || (app.btl_chr_flg2[idx] & int.MinValue) != 0)
		{
			if (flg == 0)
			{
				__setColor(app, 0x000000);
				fillRoundRect(x + ((int)app.btl_chr_width[idx] >> 1) - ((int)w >> 1) + (int)h,
				              y + app.btl_chr_height[idx] * rate / 100 - ((int)sh >> 1) * rate / 100 + (int)ofsY,
				              (int)w * rate / 100,
				              (int)sh * rate / 100,
				              (int)w * rate / 100,
				              (int)sh * rate / 100
				             );
			}
			else
			{
				__setColor(app, 0xf0f0f0);
				fillRoundRect(x + ((int)app.btl_chr_width[idx] >> 1) - ((int)w >> 1) + (int)h,
				              y + app.btl_chr_height[idx] * rate / 100 - ((int)sh >> 1) * rate / 100 + (int)ofsY,
				              (int)w * rate / 100,
				              (int)sh * rate / 100,
				              (int)w * rate / 100,
				              (int)sh * rate / 100
				             );
			}
		}
		// Shadow offsets are reset so that the sprite's offsets are computed on their own.
		ofsY = 0;
		h = 0;
		if (app.monster_dat_tbl[idx - btl_ply_max][1] == 6)
		{
			if (app.scr_hensu[519] == 95
			    || app.scr_hensu[519] == 89
			   )
			{
				h -= 0x0028;
				ofsY += 0x0072;
			}
		}
		// flg becomes 1 for flag 0x400 without the sign bit, or 2 for flag 0x10000000. The weapon
		// layers and sprite then use the changed value.
		if (flg == 0 && (app.btl_chr_flg2[idx] & 0x0400) != 0 && (app.btl_chr_flg2[idx] & int.MinValue) == 0)
		{
			flg = 1;
		}
		else if ((app.btl_chr_flg2[idx] & 0x10000000) != 0)
		{
			flg = 2;
		}
		emy_wep_set(app,
		            idx,
		            app.btl_emy_no[idx - btl_ply_max],
		            x + app.btl_emy_pos_ofs[idx - btl_ply_max][0],
		            y + app.btl_emy_pos_ofs[idx - btl_ply_max][1],
		            0,
		            0,
		            flg
		           );
		// With flag 0x2000000, no sprite is drawn, only a fixed touch area: 100 × 100 for enemy
		// slot 1, 85 × 94 for slot 2.
		if ((app.btl_chr_flg2[idx] & 33554432) == 0)
		{
			// With a nonzero btl_chr_vector, drawing uses trans_mode 4. x is moved by the
			// character width minus the pattern width, taken from the low 16 bits of all_ptn.
			if (0 != app.btl_chr_vector[idx])
			{
				app.trans_mode = 0x0004;
				draw_ptn_img_scale(app,
				                   ptn,
				                   x - ((int)app.all_ptn[ptn * 4 + 2] & 65535) + (int)app.btl_chr_width[idx] + (int)app.btl_emy_pos_ofs[idx - btl_ply_max][0] + (int)h,
				                   y + (int)app.btl_emy_pos_ofs[idx - btl_ply_max][1] + (int)ofsY,
				                   ptn2,
				                   rate,
				                   flg
				                  );
				if ((app.btl_chr_flg2[idx] & 0x10000000) != 0)
				{
					draw_ptn_img_scale(app,
					                   ptn,
					                   x - ((int)app.all_ptn[ptn * 4 + 2] & 65535) + (int)app.btl_chr_width[idx] + (int)app.btl_emy_pos_ofs[idx - btl_ply_max][0] + (int)h,
					                   y + (int)app.btl_emy_pos_ofs[idx - btl_ply_max][1] + (int)ofsY,
					                   ptn2,
					                   rate,
					                   flg
					                  );
				}
				if (0x0006 == app.btl_pha || 0x0007 == app.btl_pha)
				{
					// The touch area id is KEY_DIR_15 + btl_chr_area - 6, sized by the scaled
					// width and height.
					sys_key_req(gameSystem.KEY_DIR_15 + app.btl_chr_area[idx] - 6,
					            x - ((int)app.all_ptn[ptn * 4 + 2] & 65535) + (int)app.btl_chr_width[idx] + (int)app.btl_emy_pos_ofs[idx - btl_ply_max][0] + (int)h,
					            y + (int)app.btl_emy_pos_ofs[idx - btl_ply_max][1] + (int)ofsY,
					            (int)app.btl_chr_width[idx] * emy_draw_rate_get(app, idx) / 100,
					            (int)app.btl_chr_height[idx] * emy_draw_rate_get(app, idx) / 100,
					            1,
					            2
					           );
				}
			}
			else
			{
				draw_ptn_img_scale(app,
				                   ptn,
				                   x + (int)app.btl_emy_pos_ofs[idx - btl_ply_max][0] + (int)h,
				                   y + (int)app.btl_emy_pos_ofs[idx - btl_ply_max][1] + (int)ofsY,
				                   ptn2,
				                   rate,
				                   flg
				                  );
				if ((app.btl_chr_flg2[idx] & 0x10000000) != 0)
				{
					draw_ptn_img_scale(app,
					                   ptn,
					                   x + (int)app.btl_emy_pos_ofs[idx - btl_ply_max][0] + (int)h,
					                   y + (int)app.btl_emy_pos_ofs[idx - btl_ply_max][1] + (int)ofsY,
					                   ptn2,
					                   rate,
					                   flg
					                  );
				}
				if (0x0006 == app.btl_pha || 0x0007 == app.btl_pha)
				{
					if (app.monster_dat_tbl[idx - btl_ply_max][1] != 6)
					{
						sys_key_req(gameSystem.KEY_DIR_15 + app.btl_chr_area[idx] - 6,
						            x + (int)app.btl_emy_pos_ofs[idx - btl_ply_max][0] + (int)h,
						            y + (int)app.btl_emy_pos_ofs[idx - btl_ply_max][1] + (int)ofsY,
						            (int)app.btl_chr_width[idx] * emy_draw_rate_get(app, idx) / 100,
						            (int)app.btl_chr_height[idx] * emy_draw_rate_get(app, idx) / 100,
						            1,
						            2
						           );
					}
					else
					{
						// Type 6 uses a fixed 136 × 128 touch area, 232 px to the right.
						sys_key_req(gameSystem.KEY_DIR_15 + app.btl_chr_area[idx] - 6,
						            x + (int)app.btl_emy_pos_ofs[idx - btl_ply_max][0] + (int)h + 232,
						            y + (int)app.btl_emy_pos_ofs[idx - btl_ply_max][1] + (int)ofsY,
						            136,
						            128,
						            1,
						            2
						           );
					}
				}
			}
		}
		else
		{
			int[] off_tbl = {100, 100, 85, 94};
			if (0x0006 == app.btl_pha || 0x0007 == app.btl_pha)
			{
				sys_key_req(gameSystem.KEY_DIR_15 + app.btl_chr_area[idx] - 6,
				            x + (int)app.btl_emy_pos_ofs[idx - btl_ply_max][0],
				            y + (int)app.btl_emy_pos_ofs[idx - btl_ply_max][1],
				            off_tbl[(idx - btl_ply_max - 1) * 2],
				            off_tbl[(idx - btl_ply_max - 1) * 2 + 1],
				            1,
				            2
				           );
			}
		}
		emy_wep_set(app,
		            idx,
		            app.btl_emy_no[idx - btl_ply_max],
		            x + app.btl_emy_pos_ofs[idx - btl_ply_max][0],
		            y + app.btl_emy_pos_ofs[idx - btl_ply_max][1],
		            1,
		            0,
		            flg
		           );
		if (grayFlg != 0)
		{
			i3d_flush(app);
			gb_3d_init(app, 1);
			app.img_gray_down_flg = 0;
		}
		// trans_mode and the 3D mode are always reset, so later draws are unaffected.
		app.trans_mode = 0;
		nor_3d_init(app, 0);
	}

	/// <summary>
	/// Scale percent: 100 for party members and plain enemies. Flag 0x400000 gives 125 (110 with
	/// btl_esc_flg and a nonzero type), 0x1000000 gives 75 (50 for a nonzero type), and 0x10000000
	/// gives 150, checked in that order.
	/// </summary>
	private int emy_draw_rate_get(gameSystem.GameLib app, int idx)
	{
		{
			int result = 100;
			if (idx >= btl_ply_max)
			{
				if ((app.btl_chr_flg2[idx] & 0x400000) != 0)
				{
					result = 125;
					if (app.btl_esc_flg && app.monster_dat_tbl[idx - btl_ply_max][1] != 0)
					{
						result = 110;
					}
				}
				else if ((app.btl_chr_flg2[idx] & 0x1000000) != 0)
				{
					result = 75;
					if (app.monster_dat_tbl[idx - (int)btl_ply_max][1] != 0)
					{
						result = 50;
					}
				}
				else if ((app.btl_chr_flg2[idx] & 0x10000000) != 0)
				{
					result = 150;
				}
			}
			return result;
		}
	}

	// <summary>
	// 戦闘中モンスター名称取得
	// </summary>
	private String emy_name_get(gameSystem.GameLib app, int idx)
	{
		// With btl_esc_flg, the same size flags add a prefix. The English prefixes end with a
		// space.
		String buf = string.Empty;
		// <summary>
		// 大型種のみでの戦闘時は名前を変える
		// </summary>
		if (app.btl_esc_flg)
		{
			if ((app.btl_chr_flg2[idx] & 0x400000) != 0)
			{
				if (japan)
				{
					buf = "ドン";
				}
				else
				{
					buf = "Goliath ";
				}

			}
			else if ((app.btl_chr_flg2[idx] & 0x1000000) != 0)
			{
				if (japan)
				{
					buf = "ザコ";
				}
				else
				{
					buf = "Picayune ";
				}

			}
		}
		if (idx >= btl_ply_max)
		{
			// Enemy numbers 130 to 135 with btl_chr_agl 0 take their name from hako_name_tbl or
			// e_hako_name_tbl. Other enemies use btl_mon_name. A party index returns only the
			// prefix, or an empty string.
			if (app.btl_emy_no[idx - btl_ply_max] >= 130
			    && app.btl_emy_no[idx - btl_ply_max] < 136
			    && 0 == app.btl_chr_agl[idx]
			   )
			{
				if (japan)
				{
					buf += hako_name_tbl[app.btl_emy_no[idx - btl_ply_max] - 130];
				}
				else
				{
					buf += e_hako_name_tbl[app.btl_emy_no[idx - btl_ply_max] - 130];
				}
			}
			else
			{
				buf += app.btl_mon_name[idx - btl_ply_max];
			}
		}
		return buf;
	}

	/// <summary>
	/// 100 for a party member with accessory 248, otherwise 0. Enemies always get 0.
	/// </summary>
	private int datk_rand_get(gameSystem.GameLib app, int idx)
	{
		int jagB = 0;
		if (idx < btl_ply_max)
		{
			if (ace_soubi_chk(app, idx, 248) != 0)
			{
				jagB = 100;
			}
		}
		return jagB;
	}

	private int ace_shouhi_sp_get(gameSystem.GameLib app, int idx, int sp, int skl_idx)
	{
		// Clamping applies only when skl_idx is outside 0 to 137: above 9999 becomes 9999, and
		// negative becomes 1.
		if (skl_idx < 0 || skl_idx >= 138)
		{
			if (sp > 9999)
			{
				sp = 9999;
			}
			else if (sp < 0)
			{
				sp = 1;
			}
		}
		if (app.battle_flg)
		{
			// In phase 2, with armor 180 and flag 4, a random roll under KEY_DIR_12 in 100 halves
			// the cost and shows item message 180.
			if (CheckChrArmor(app, idx, 180) != 0
			    && NextRandom(app) % 100 < gameSystem.KEY_DIR_12
			    && 0x0002 == app.btl_pha
			    && (app.btl_chr_flg[idx] & 4) != 0
			   )
			{
				sp >>= 1;
				item_kouka_msg_set(app, 180, 1);
			}
			if (ace_soubi_chk(app, idx, 254) != 0)
			{
				// The cost is divided by accessory 254's result plus one. For example, a result of
				// 2 turns 90 into 30.
				sp /= ace_soubi_chk(app, idx, 254) + 1;
			}
		}
		return sp;
	}

	private int btl_atk_chk(gameSystem.GameLib app, int tag)
	{
		// Returns 1 when the acting character btl_act_que_tbl[0] can reach the target. That holds
		// for a party target without bits 0xA0000, or a target at btl_chr_pos 0.
		int result = 0;
		if (tag < btl_ply_max && (app.btl_chr_flg[tag] & 655360) == 0)
		{
			result = 1;
		}
		else if (btl_chr_pos[tag] == 0
		         || app.scr_hensu[330 + app.scr_hensu[269 + btl_act_que_tbl[0]]] >= 0
		         && (item_dat_tbl[(int)app.scr_hensu[330 + app.scr_hensu[269 + btl_act_que_tbl[0]]]][1] == 1
		             || item_dat_tbl[(int)app.scr_hensu[330 + app.scr_hensu[269 + btl_act_que_tbl[0]]]][1] == 3)
		         && (app.btl_chr_flg2[(int)btl_act_que_tbl[0]] & 1 << 30) == 0
		        )
		{
			result = 1;
		}
		else if (app.btl_chr_area[tag] >= 9
		         && area_chr_chk(app, app.btl_chr_area[tag] - 3) == 0
		        )
		{
			result = 1;
		}
		return result;
	}

	/// <summary>
	/// Returns column 0 of chr_soubi_wep_tbl for chr, whatever mode is.
	/// </summary>
	private int get_wep_type(gameSystem.GameLib app, int chr, int mode)
	{
		return chr_soubi_wep_tbl[chr][0];
	}

	private void time_gold_draw(gameSystem.GameLib app, int ofs_y)
	{
		int h, m;
		long s;
		int ofs = 0 + ofs_y;
		// When scr_hensu[KEY_DIR_7] is at least 160 or [667] is set, the row moves up 4 px and an
		// extra value, scr_hensu[224], is drawn at the fixed y 13.
		if (app.scr_hensu[gameSystem.KEY_DIR_7] >= 160 || app.scr_hensu[667] != 0)
		{
			ofs -= 4;
		}
		draw_ptn(app, 150, 87, 8 + ofs);
		draw_kazu(app, sint_get(app, app.scr_hensu, 242), 1, 153, 8 + ofs);
		// Converts milliseconds to hours and minutes. For example, 3,725,000 ms is 3725 s, giving
		// h = 1 and m = 2, shown as 1:02.
		s = now_get_game_time(app);
		s /= 1000;
		h = (int)(s / 3600);
		s %= 3600;
		m = (int)(s / 60);
		s %= 60;
		draw_ptn(app, 152, 168, 8 + ofs);
		draw_kazu(app, h, 1, 206, 8 + ofs);
		// Bit 2 of sysTim blinks the separator: shown for 4 ticks, hidden for 4.
		if ((app.sysTim & 4) >> 2 == 0)
		{
			draw_ptn(app, 13, 212, 8 + ofs);
		}
		draw_kazu(app, m, 2, 224, 8 + ofs);
		if (app.scr_hensu[gameSystem.KEY_DIR_7] >= 160 || app.scr_hensu[667] != 0)
		{
			draw_ptn(app, 151, 139, 13);
			draw_kazu(app, app.scr_hensu[224], 1, 184, 13);
		}
	}

	/// <summary>
	/// With time -1, returns 1 if any party member has a positive counter in any of the four
	/// lvup_ani or lvup_cnt rows. Otherwise returns 1 if any member's lvup_ani[0] equals time.
	/// </summary>
	private int party_lvup_ani_end_chk(gameSystem.GameLib app, int time)
	{
		int i;
		int vx = 0;
		for (i = 0; i < btl_ply_max; i++)
		{
			if (time == -1)
			{
				if (app.lvup_ani[0][i] > 0 ||
				    app.lvup_cnt[0][i] > 0 ||
				    app.lvup_ani[1][i] > 0 ||
				    app.lvup_cnt[1][i] > 0 ||
				    app.lvup_ani[2][i] > 0 ||
				    app.lvup_cnt[2][i] > 0 ||
				    app.lvup_ani[3][i] > 0 ||
				    app.lvup_cnt[3][i] > 0
				   )
				{
					vx = 1;
					break;
				}
			}
			else if (app.lvup_ani[0][i] == time)
			{
				vx = 1;
				break;
			}
		}
		return vx;
	}

	/// <summary>
	/// Mode 0 returns 1 if any member has a nonzero now_get_skill_max. Any other mode counts the
	/// members whose get_skill_tbl_idx has reached that maximum.
	/// </summary>
	private int party_skill_get_chk(gameSystem.GameLib app, int mode)
	{
		int i, vx = 0;
		if (0 == mode)
		{
			for (i = 0; i < btl_ply_max; i++)
			{
				if (now_get_skill_max(app, i) != 0)
				{
					vx = 1;
					break;
				}
			}
		}
		else
		{
			for (i = 0; i < btl_ply_max; i++)
			{
				if (app.get_skill_tbl_idx[i] >= now_get_skill_max(app, i))
				{
					vx++;
				}
			}
		}
		return vx;
	}
}
