/*
 * Holds the field and battle support routines that share the save-variable array scr_hensu and the
 * other GameLib state. A touch is snapped to the grid, stored as a walk target, and turned into
 * direction bits in the input mask on later frames until the player reaches it. Character stats
 * are kept per stat as base, bonus and equipment-add slots. lv_base_data_get gives the base from
 * the level, and all_stat_add and stat_add_set recompute the add slots, apply the caps and pull
 * the current values down to the new maxima. Further routines place the map target, choose and
 * load enemy groups, and look up table-driven values.
 */
using UnityEngine;

public partial class gameSystem
{
    /// <summary>
    /// Stores the target on both the movement and the display coordinates. touch_pos_chg_key later
    /// clears each movement axis on its own as it is reached, while the display copy stays until
    /// both axes are done.
    /// </summary>
    private void ply_next_pos_set(gameSystem.GameLib app, int x, int y, int talk_id)
	{
		app.ply_next_pos_x = (short)x;
		app.ply_next_pos_y = (short)y;
		app.ply_next_pos_disp_x = app.ply_next_pos_x;
		app.ply_next_pos_disp_y = app.ply_next_pos_y;
		app.ply_next_talk_id = (short)talk_id;
	}
	
	private void ply_next_pos_init(gameSystem.GameLib app)
	{
		app.ply_next_pos_x = -1;
		app.ply_next_pos_y = -1;
		app.ply_next_pos_disp_x = -1;
		app.ply_next_pos_disp_y = -1;
		app.ply_next_talk_id = -1;
	}
	
	/// <summary>
	/// Returns 1 while either axis still has a pending target.
	/// </summary>
	private int ply_next_pos_move_chk(gameSystem.GameLib app)
	{
		int result = 0;
		if (app.ply_next_pos_x != -1 || app.ply_next_pos_y != -1)
		{
			result = 1;
		}
		return result;
	}
	
	/// <summary>
	/// Called with the frame's input mask. A new touch replaces the target, and when mjoy holds no
	/// keys the method writes direction bits toward the target. Any key input cancels the target
	/// instead.
	/// </summary>
	private void touch_pos_chg_key(gameSystem.GameLib app, ref int mjoy, int spd)
	{
		int hit, talk_id = -1;
		if (touch_pos_x[0] != -1)
		{
			int pos_x, pos_y;
			if (app.map_stop_err_flg == 0)
			{
				// Integer division then multiplication rounds the map coordinate down to a
				// multiple of KEY_DIR_27. With a step of s, a point at 3s+5 becomes 3s.
				pos_x = (touch_pos_x[0] + app.scr_x) / KEY_DIR_27 * KEY_DIR_27;
				pos_y = (touch_pos_y[0] + app.scr_y) / KEY_DIR_27 * KEY_DIR_27;
			}
			else
			{
				// While map_stop_err_flg is set, the horizontal offset map_stop_err_ofx is removed
				// before snapping. The vertical axis is unaffected.
				pos_x = (touch_pos_x[0] + app.scr_x - app.map_stop_err_ofx) / KEY_DIR_27 * KEY_DIR_27;
				pos_y = (touch_pos_y[0] + app.scr_y) / KEY_DIR_27 * KEY_DIR_27;
			}
			hit = hit_chk2(app, (short)pos_x, (short)pos_y, 0, 0);
			// In these two scr_flg modes no character lookup is done, and only a hit value at or
			// above the map's threshold marks the target with 9999.
			if (app.scr_flg[KEY_DIR_24] == 2 || app.scr_flg[KEY_DIR_24] == 1)
			{
				if (hit >= map_hit_tbl[(int)map_png_tbl[(int)app.scr_hensu[267]][0]][0])
				{
					talk_id = 9999;
				}
			}
			else
			{
				// A negative result is treated as no character at that cell. Only then does the
				// hit threshold decide the 9999 marker.
				talk_id = chr_idx_search(app, 0, (short)pos_x, (short)pos_y, 1);
				if (talk_id < 0 && hit >= map_hit_tbl[(int)map_png_tbl[(int)app.scr_hensu[267]][0]][0])
				{
					talk_id = 9999;
				}
			}
			// Resetting the last-position values means a fresh touch cannot match a stale position
			// in the stuck check below.
			app.ply_old_x = -1;
			app.ply_old_y = -1;
			ply_next_pos_set(app, pos_x, pos_y, talk_id);
		}
		if (mjoy == 0)
		{
			int diff;
			if (app.ply_next_pos_x >= 0)
			{
				// Once the remaining distance on an axis is less than spd either way, that axis is
				// cleared. This keeps the steering from overshooting and oscillating around the
				// target.
				diff = app.ply_next_pos_x - app.gchr_x[0];
				if (diff <= -spd)
				{
					mjoy |= 128;
				}
				else if (diff >= spd)
				{
					mjoy |= USER_KEY_BUTTON_MAX;
				}
				else
				{
					app.ply_next_pos_x = -1;
				}
			}
			if (app.ply_next_pos_y >= 0)
			{
				diff = app.ply_next_pos_y - app.gchr_y[0];
				if (diff <= -spd)
				{
					mjoy |= 1;
				}
				else if (diff >= spd)
				{
					mjoy |= 8;
				}
				else
				{
					app.ply_next_pos_y = -1;
				}
			}
			// When the player holds the same position as ply_old while moving diagonally (a bit
			// from 192 and a bit from 9 both set), the 192 bits are cleared so only the vertical
			// movement remains.
			if (mjoy != 0 && app.ply_old_x == app.gchr_x[0] && app.ply_old_y == app.gchr_y[0] && (mjoy & 192L) != 0L && (mjoy & 9L) != 0L)
			{
				mjoy &= -193;
			}
		}
		else if (app.ply_next_pos_x != -1 || app.ply_next_pos_y != -1)
		{
			ply_next_pos_init(app);
		}
		// When both axes are finished, the display position and talk id are cleared as well, so
		// the target fully resets.
		if (app.ply_next_pos_x == -1 && app.ply_next_pos_y == -1)
		{
			app.ply_next_pos_disp_x = -1;
			app.ply_next_pos_disp_y = -1;
			app.ply_next_talk_id = -1;
		}
	}
	
	private int check_free_size(gameSystem.GameLib app, int size)
	{
		return 1;
	}
	
	private void clip_display(gameSystem.GameLib app, int x, int y, int wh, int ht)
	{}
	
	private void reset_clip_display(gameSystem.GameLib app)
	{}
	
	private int file_free_size(gameSystem.GameLib app)
	{
		return 1;
	}
	
	private void _paint_err(gameSystem.GameLib app)
	{
	}
	
	/// <summary>
	/// The base value of stat get_stat for character idx comes from the level at
	/// scr_hensu[273+idx]. The table row is scaled by the percent for the character's growth rank,
	/// then the fixed correction is added. For example, a row value of 500 at rank percent 110
	/// gives 550 plus the correction.
	/// </summary>
	private int lv_base_data_get(gameSystem.GameLib app, int get_stat, int idx)
	{
		int result;
		if (app.scr_hensu[273 + idx] < 99)
		{
			result = stat_tbl[(int)app.scr_hensu[273 + idx]][get_stat] * lvup_par_tbl[(int)chr_up_rank[idx][get_stat]] / 100 + chr_stat_hosei[idx][get_stat];
		}
		else
		{
			// From level 99 on, the value stays at row 98 and grows linearly: stat 0 by
			// KEY_DIR_ANA_ALL per level, stat 1 by 7, and the rest by 2. At level 101 the factor
			// is 101+1-99=3, so stat 1 gains 21.
			result = stat_tbl[98][get_stat] * lvup_par_tbl[(int)chr_up_rank[idx][get_stat]] / 100 + chr_stat_hosei[idx][get_stat];
			if (get_stat == 0)
			{
				result += (app.scr_hensu[273 + idx] + 1 - 99) * KEY_DIR_ANA_ALL;
			}
			else if (get_stat == 1)
			{
				result += (app.scr_hensu[273 + idx] + 1 - 99) * 7;
			}
			else
			{
				result += (app.scr_hensu[273 + idx] + 1 - 99) * 2;
			}
		}
		return result;
	}
	
	/// <summary>
	/// Rebuilds all six base stats at the current level. Each stat_add_set call in mode 1 with num
	/// 0 applies the caps and reruns all_stat_add.
	/// </summary>
	private void lvup_dat_set(gameSystem.GameLib app, int idx, int exp_flg)
	{
		sint_set(app, app.scr_hensu, 298 + (idx << 1), lv_base_data_get(app, 0, idx));
		stat_add_set(app, idx, 0, 0, 1);
		app.scr_hensu[290 + idx] = (short)lv_base_data_get(app, 1, idx);
		stat_add_set(app, idx, 1, 0, 1);
		app.scr_hensu[310 + idx] = (short)lv_base_data_get(app, 2, idx);
		stat_add_set(app, idx, 2, 0, 1);
		app.scr_hensu[318 + idx] = (short)lv_base_data_get(app, 3, idx);
		stat_add_set(app, idx, 3, 0, 1);
		app.scr_hensu[322 + idx] = (short)lv_base_data_get(app, 4, idx);
		stat_add_set(app, idx, 4, 0, 1);
		app.scr_hensu[326 + idx] = (short)lv_base_data_get(app, 5, idx);
		stat_add_set(app, idx, 5, 0, 1);
		// Slot 286 is set to base+bonus+add of stat 1 (slots 290, 306 and 294), so that value
		// starts at its maximum.
		sint_set(app, app.scr_hensu, 278 + idx * 2, chr_hp_get(app, idx, 0));
		app.scr_hensu[286 + idx] = (short)(app.scr_hensu[290 + idx] + app.scr_hensu[306 + idx] + app.scr_hensu[294 + idx]);
		// Below level 98 the next threshold comes from ply_next_lv by level. From 98 to 997 it is
		// a fixed 1100000, and from 998 it is zero. exp_flg 0 adds to the stored value, 2
		// overwrites it, and any other flag leaves it alone except at 998 and above.
		if (app.scr_hensu[273 + idx] < 98)
		{
			if (exp_flg == 0)
			{
				sint_add(app, app.scr_hensu, 668 + idx * 2, ply_next_lv[(int)app.scr_hensu[273 + idx]]);
			}
			else if (exp_flg == 2)
			{
				sint_set(app, app.scr_hensu, 668 + idx * 2, ply_next_lv[(int)app.scr_hensu[273 + idx]]);
			}
		}
		else if (app.scr_hensu[273 + idx] < 998)
		{
			if (exp_flg == 0)
			{
				sint_add(app, app.scr_hensu, 668 + idx * 2, 1100000);
			}
			else if (exp_flg == 2)
			{
				sint_set(app, app.scr_hensu, 668 + idx * 2, 1100000);
			}
		}
		else
		{
			sint_set(app, app.scr_hensu, 668 + idx * 2, 0);
		}
	}
	
	/// <summary>
	/// Recomputes the equipment add slot of all six stats for character chr from the percent
	/// bonuses of the four equipped slots. Stat 0 lives in two-slot values at index+chr*2 and is
	/// capped at 99999. Stats 1 to 5 are single shorts at index+chr and are capped at 9999.
	/// </summary>
	private void all_stat_add(gameSystem.GameLib app, int chr)
	{
		int i, j, total, equip_num;
		int[] add_idx_tbl = new int[]
		{
			259,
			294,
			448,
			452,
			460,
			456
		};
		int[] bonus_idx_tbl = new int[]
		{
			342,
			306,
			350,
			354,
			362,
			358,
			472,
			476
		};
		int[] base_idx_tbl = new int[]
		{
			298,
			290,
			310,
			318,
			322,
			326
		};
		equip_num = 4;
		int[] equip_par = new int[6];
		i = 0;
		while (i < 6)
		{
			equip_par[i] = 0;
			i++;
		}
		i = 0;
		while (i < equip_num)
		{
			// A negative equip slot counts as empty. The stored number minus KEY_DIR_ANA_ALL3
			// selects the percent row.
			if (app.scr_hensu[soubi_idx_tbl[i] + chr] >= 0)
			{
				for (j = 0; j < 6; j++)
				{
					equip_par[j] += equ_up_stat_tbl[(int)(app.scr_hensu[soubi_idx_tbl[i] + chr] - KEY_DIR_ANA_ALL3)][j];
				}
			}
			i++;
		}
		i = 0;
		while (i < 6)
		{
			// Clamping to -100 means an add can at most cancel base+bonus, leaving a total of 0
			// and never below it.
			if (equip_par[i] < -100)
			{
				equip_par[i] = -100;
			}
			if (i == 0)
			{
				total = sint_get(app, app.scr_hensu, base_idx_tbl[i] + chr * 2) + sint_get(app, app.scr_hensu, bonus_idx_tbl[i] + chr * 2);
				// For example, base 200, bonus 50 and a percent of 20 give an add of 50, for a
				// total of 300.
				sint_set(app, app.scr_hensu, add_idx_tbl[i] + chr * 2, total * equip_par[i] / 100);
				total = sint_get(app, app.scr_hensu, base_idx_tbl[i] + chr * 2) + sint_get(app, app.scr_hensu, bonus_idx_tbl[i] + chr * 2) + sint_get(app, app.scr_hensu, add_idx_tbl[i] + chr * 2);
				// The cap is enforced by shrinking the add, not the base. The two-slot value at
				// 278 is then lowered if it exceeds the new total.
				if (total > 99999)
				{
					sint_set(app, app.scr_hensu, add_idx_tbl[i] + chr * 2, 99999 - (sint_get(app, app.scr_hensu, base_idx_tbl[i] + chr * 2) + sint_get(app, app.scr_hensu, bonus_idx_tbl[i] + chr * 2)));
				}
				if (sint_get(app, app.scr_hensu, base_idx_tbl[i] + chr * 2) + sint_get(app, app.scr_hensu, bonus_idx_tbl[i] + chr * 2) + sint_get(app, app.scr_hensu, add_idx_tbl[i] + chr * 2) < sint_get(app, app.scr_hensu, 278 + chr * 2))
				{
					sint_set(app, app.scr_hensu, 278 + chr * 2, sint_get(app, app.scr_hensu, base_idx_tbl[i] + chr * 2) + sint_get(app, app.scr_hensu, bonus_idx_tbl[i] + chr * 2) + sint_get(app, app.scr_hensu, add_idx_tbl[i] + chr * 2));
				}
			}
			else if (i == 1)
			{
				total = (int)(app.scr_hensu[base_idx_tbl[i] + chr] + app.scr_hensu[bonus_idx_tbl[i] + chr]);
				app.scr_hensu[add_idx_tbl[i] + chr] = (short)(total * equip_par[i] / 100);
				total = (int)(app.scr_hensu[base_idx_tbl[i] + chr] + app.scr_hensu[bonus_idx_tbl[i] + chr] + app.scr_hensu[add_idx_tbl[i] + chr]);
				if (total > 9999)
				{
					app.scr_hensu[add_idx_tbl[i] + chr] = (short)(9999 - (app.scr_hensu[base_idx_tbl[i] + chr] + app.scr_hensu[bonus_idx_tbl[i] + chr]));
				}
				// The stored stat 1 current value at 286 is likewise pulled down to the new
				// maximum. Stats 2 to 5 have no current value to adjust.
				if ((int)(app.scr_hensu[base_idx_tbl[i] + chr] + app.scr_hensu[bonus_idx_tbl[i] + chr] + app.scr_hensu[add_idx_tbl[i] + chr]) < (int)app.scr_hensu[286 + chr])
				{
					app.scr_hensu[286 + chr] = (short)(app.scr_hensu[base_idx_tbl[i] + chr] + app.scr_hensu[bonus_idx_tbl[i] + chr] + app.scr_hensu[add_idx_tbl[i] + chr]);
				}
			}
			else
			{
				total = (int)(app.scr_hensu[base_idx_tbl[i] + chr] + app.scr_hensu[bonus_idx_tbl[i] + chr]);
				app.scr_hensu[add_idx_tbl[i] + chr] = (short)(total * equip_par[i] / 100);
				total = (int)(app.scr_hensu[base_idx_tbl[i] + chr] + app.scr_hensu[bonus_idx_tbl[i] + chr] + app.scr_hensu[add_idx_tbl[i] + chr]);
				if (total > 9999)
				{
					app.scr_hensu[add_idx_tbl[i] + chr] = (short)(9999 - (app.scr_hensu[base_idx_tbl[i] + chr] + app.scr_hensu[bonus_idx_tbl[i] + chr]));
				}
			}
			i++;
		}
	}
	
	/// <summary>
	/// With mode 0, the bonus is set to num with no clamp or recompute. With mode 1, num is added
	/// to the bonus, the base is lowered so that base+bonus fits the cap, and all_stat_add is
	/// rerun. With any other mode, stats 2 to 5 have their base reset from the level. Every mode
	/// then applies the final cap.
	/// </summary>
	private void stat_add_set(gameSystem.GameLib app, int chr, int idx, int num, int mode)
	{
		int total;
		int[] add_idx_tbl = new int[]
		{
			259,
			294,
			448,
			452,
			460,
			456
		};
		int[] bonus_idx_tbl = new int[]
		{
			342,
			306,
			350,
			354,
			362,
			358
		};
		int[] base_idx_tbl = new int[]
		{
			298,
			290,
			310,
			318,
			322,
			326
		};
		if (mode == 0)
		{
			if (idx == 0)
			{
				sint_set(app, app.scr_hensu, bonus_idx_tbl[idx] + (chr << 1), num);
			}
			else
			{
				app.scr_hensu[bonus_idx_tbl[idx] + chr] = (short)num;
			}
		}
		else if (mode == 1)
		{
			if (idx == 0)
			{
				sint_add(app, app.scr_hensu, bonus_idx_tbl[idx] + (chr << 1), num);
				total = sint_get(app, app.scr_hensu, base_idx_tbl[idx] + (chr << 1)) + sint_get(app, app.scr_hensu, bonus_idx_tbl[idx] + (chr << 1));
				if (total > 99999)
				{
					// Unlike all_stat_add, the overflow here is taken out of the base. For
					// example, a base of 9990 with a bonus of 20 becomes 9979.
					sint_set(app, app.scr_hensu, base_idx_tbl[idx] + (chr << 1), 99999 - sint_get(app, app.scr_hensu, bonus_idx_tbl[idx] + (chr << 1)));
				}
			}
			else
			{
				app.scr_hensu[bonus_idx_tbl[idx] + chr] += (short)num;
				total = (int)(app.scr_hensu[base_idx_tbl[idx] + chr] + app.scr_hensu[bonus_idx_tbl[idx] + chr]);
				if (total > 9999)
				{
					app.scr_hensu[base_idx_tbl[idx] + chr] = (short)(9999 - app.scr_hensu[bonus_idx_tbl[idx] + chr]);
				}
			}
			all_stat_add(app, chr);
		}
		else if (idx > 1)
		{
			app.scr_hensu[base_idx_tbl[idx] + chr] = (short)lv_base_data_get(app, idx, chr);
		}
		// The final pass lowers the base so that base+bonus+add stays within the cap. For stats 0
		// and 1 it also pulls the current value at 278 or 286 down to the total.
		if (idx == 0)
		{
			total = sint_get(app, app.scr_hensu, base_idx_tbl[idx] + chr * 2) + sint_get(app, app.scr_hensu, bonus_idx_tbl[idx] + chr * 2) + sint_get(app, app.scr_hensu, add_idx_tbl[idx] + chr * 2);
			if (total > 99999)
			{
				sint_set(app, app.scr_hensu, base_idx_tbl[idx] + chr * 2, 99999 - (sint_get(app, app.scr_hensu, bonus_idx_tbl[idx] + chr * 2) + sint_get(app, app.scr_hensu, add_idx_tbl[idx] + chr * 2)));
			}
			if (sint_get(app, app.scr_hensu, base_idx_tbl[idx] + chr * 2) + sint_get(app, app.scr_hensu, bonus_idx_tbl[idx] + chr * 2) + sint_get(app, app.scr_hensu, add_idx_tbl[idx] + chr * 2) < sint_get(app, app.scr_hensu, 278 + chr * 2))
			{
				sint_set(app, app.scr_hensu, 278 + chr * 2, sint_get(app, app.scr_hensu, base_idx_tbl[idx] + chr * 2) + sint_get(app, app.scr_hensu, bonus_idx_tbl[idx] + chr * 2) + sint_get(app, app.scr_hensu, add_idx_tbl[idx] + chr * 2));
			}
		}
		else if (idx == 1)
		{
			total = (int)(app.scr_hensu[base_idx_tbl[idx] + chr] + app.scr_hensu[bonus_idx_tbl[idx] + chr] + app.scr_hensu[add_idx_tbl[idx] + chr]);
			if (total > 9999)
			{
				app.scr_hensu[base_idx_tbl[idx] + chr] = (short)(9999 - (app.scr_hensu[bonus_idx_tbl[idx] + chr] + app.scr_hensu[add_idx_tbl[idx] + chr]));
			}
			if ((int)(app.scr_hensu[base_idx_tbl[idx] + chr] + app.scr_hensu[bonus_idx_tbl[idx] + chr] + app.scr_hensu[add_idx_tbl[idx] + chr]) < (int)app.scr_hensu[286 + chr])
			{
				app.scr_hensu[286 + chr] = (short)(app.scr_hensu[base_idx_tbl[idx] + chr] + app.scr_hensu[bonus_idx_tbl[idx] + chr] + app.scr_hensu[add_idx_tbl[idx] + chr]);
			}
		}
		else
		{
			total = (int)(app.scr_hensu[base_idx_tbl[idx] + chr] + app.scr_hensu[bonus_idx_tbl[idx] + chr] + app.scr_hensu[add_idx_tbl[idx] + chr]);
			if (total > 9999)
			{
				app.scr_hensu[base_idx_tbl[idx] + chr] = (short)(9999 - (app.scr_hensu[bonus_idx_tbl[idx] + chr] + app.scr_hensu[add_idx_tbl[idx] + chr]));
			}
		}
	}
	
	/// <summary>
	/// With mode 0, returns the stored total including the equipment add. With any other mode,
	/// returns the level-derived base plus the bonus, without the equipment add.
	/// </summary>
	private int get_stat(gameSystem.GameLib app, int chr, int idx, int mode)
	{
		int[] add_idx_tbl = new int[]
		{
			259,
			294,
			448,
			452,
			460,
			456
		};
		int[] bonus_idx_tbl = new int[]
		{
			342,
			306,
			350,
			354,
			362,
			358
		};
		int[] base_idx_tbl = new int[]
		{
			298,
			290,
			310,
			318,
			322,
			326
		};
		if (idx == 0)
		{
			if (mode == 0)
			{
				return (int)(sint_get(app, app.scr_hensu, base_idx_tbl[idx] + (chr << 1)) + sint_get(app, app.scr_hensu, bonus_idx_tbl[idx] + (chr << 1)) + sint_get(app, app.scr_hensu, add_idx_tbl[idx] + (chr << 1)));
			}
			return lv_base_data_get(app, idx, chr) + sint_get(app, app.scr_hensu, bonus_idx_tbl[idx] + (chr << 1));
		}
		else
		{
			if (mode == 0)
			{
				return (int)(app.scr_hensu[base_idx_tbl[idx] + chr] + app.scr_hensu[bonus_idx_tbl[idx] + chr] + app.scr_hensu[add_idx_tbl[idx] + chr]);
			}
			return lv_base_data_get(app, idx, chr) + (int)app.scr_hensu[bonus_idx_tbl[idx] + chr];
		}
	}
	
	/// <summary>
	/// Picks the next target position and the values for slots 428 and 442. It first tries a fixed
	/// table and otherwise falls back to a random choice. It also places character slot 3 at the
	/// position when scr_hensu[267] is 0.
	/// </summary>
	private void takara_chizu_set(gameSystem.GameLib app)
	{
		int i;
		int rnd;
		int tbl_num;
		int cell_x;
		int cell_y;
		int j;
		sbyte ok_flg;
		
		// Slot 428 left at -1 means no target. That happens when no row matches and
		// scr_hensu[KEY_DIR_9] is below 130, and it skips the final block.
		app.scr_hensu[529] = -1;
		app.scr_hensu[428] = -1;
		// The last table row is never scanned. In each row, column 2 chooses whether column 3
		// indexes scr_flg (1) or scr_hensu (0), and the value there must equal column 4.
		tbl_num = takara_chizu_tbl.Length - 1;
		i = 0;
		while (i < tbl_num)
		{
			if (takara_chizu_tbl[i][2] == 1 && app.scr_flg[(int)takara_chizu_tbl[i][3]] == takara_chizu_tbl[i][4])
			{
				// Rows whose bit i+1 in the bit field at 530 is already set are skipped. The first
				// row that qualifies wins, and its coordinates are stored doubled.
				if (sint_bit_get(app, app.scr_hensu, 530, 2, i + 1) == 0)
				{
					app.scr_hensu[510] = (short)(takara_chizu_tbl[i][0] * 2);
					app.scr_hensu[511] = (short)(takara_chizu_tbl[i][1] * 2);
					app.scr_hensu[428] = takara_chizu_tbl[i][5];
					app.scr_hensu[442] = takara_chizu_tbl[i][6];
					app.scr_hensu[529] = (short)i;
					break;
				}
			}
			else if (takara_chizu_tbl[i][2] == 0 && app.scr_hensu[(int)takara_chizu_tbl[i][3]] == takara_chizu_tbl[i][4] && sint_bit_get(app, app.scr_hensu, 530, 2, i + 1) == 0)
			{
				app.scr_hensu[510] = (short)(takara_chizu_tbl[i][0] * 2);
				app.scr_hensu[511] = (short)(takara_chizu_tbl[i][1] * 2);
				app.scr_hensu[428] = takara_chizu_tbl[i][5];
				app.scr_hensu[442] = takara_chizu_tbl[i][6];
				app.scr_hensu[529] = (short)i;
				break;
			}
			i++;
		}
		if (i == tbl_num && app.scr_hensu[KEY_DIR_9] >= 130)
		{
			if (app.scr_hensu[267] == 0)
			{
				// Draws cell-aligned positions until one passes every check. There is no retry
				// limit, so this relies on some cell in the range being valid.
				do
				{
					rnd = NextRandom(app) % 174;
					rnd *= KEY_DIR_27;
					app.scr_hensu[510] = (short)(1080 + rnd);
					rnd = NextRandom(app) % 177;
					rnd *= KEY_DIR_27;
					app.scr_hensu[511] = (short)(1160 + rnd);
					ok_flg = 1;
					cell_x = (int)(app.scr_hensu[510] / KEY_DIR_27);
					cell_y = (int)(app.scr_hensu[511] / KEY_DIR_27);
					// The cell is rejected if its low byte is at or above KEY_DIR_19 or equals 10,
					// if it lies in one of the excluded rectangles or on the point stored in
					// scr_hensu 93/94, or if it matches any of the first 10 entries of either jump
					// table.
					if ((app.map_data[cell_x][cell_y] & 255) >= KEY_DIR_19 || (app.map_data[cell_x][cell_y] & 255) == 10)
					{
						ok_flg = 0;
					}
					else if (
						(cell_x >= KEY_DIR_25 && cell_x < KEY_DIR_ANA_ALL && cell_y >= 186 && cell_y < 197) ||
						(cell_x >= 122 && cell_x < 130 && cell_y >= 194 && cell_y < 201) ||
						(cell_x >= 181 && cell_x < 194 && cell_y >= 152 && cell_y < 165) ||
						(cell_x == 101 && cell_y == 195) ||
						(app.scr_hensu[93] == app.scr_hensu[510] && app.scr_hensu[94] == app.scr_hensu[511])
					)
					{
						ok_flg = 0;
					}
					j = 0;
					while (j < 10)
					{
						if (map_jump_pos_tbl[j][0] == cell_x && map_jump_pos_tbl[j][1] == cell_y)
						{
							ok_flg = 0;
							break;
						}
						if (air_ship_jump_pos_tbl[j][0] == cell_x && air_ship_jump_pos_tbl[j][1] == cell_y)
						{
							ok_flg = 0;
							break;
						}
						j++;
					}
				} while (ok_flg == 0);
			}
			else
			{
				app.scr_hensu[511] = -1;
				app.scr_hensu[510] = -1;
			}
			if (NextRandom(app) % 100 < KEY_DIR_7)
			{
				short[] item_tbl = new short[]
				{
					5,
					70,
					10,
					95,
					KEY_DIR_ANA_ALL,
					100
				};
				// item_tbl holds (value, upper bound) pairs that are used cumulatively. A roll
				// below 70 gives 5, one below 95 gives 10, and the rest get KEY_DIR_ANA_ALL. For
				// example, a roll of 80 gives 10. The last bound of 100 guarantees a match.
				i = NextRandom(app) % 100;
				int k = 0;
				while (k < 3)
				{
					if (i < (int)item_tbl[(k << 1) + 1])
					{
						app.scr_hensu[442] = item_tbl[k << 1];
						break;
					}
					k++;
				}
				app.scr_hensu[428] = 274;
			}
			else
			{
				app.scr_hensu[428] = app.chizu_item_no;
				// The count is 1 to 10, forced to 1 when the value in 428 is 259 or higher.
				app.scr_hensu[442] = (short)(NextRandom(app) % 10 + 1);
				if (app.scr_hensu[428] >= 259)
				{
					app.scr_hensu[442] = 1;
				}
			}
		}
		if (app.scr_hensu[428] != -1)
		{
			app.scr_flg[77] = 1;
			// For the value 274, the flag is written into sys_save and saved immediately through
			// data_idx_save.
			if (app.scr_hensu[428] == 274)
			{
				app.sys_save[KEY_DIR_6] = 1;
				data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
			}
			if (app.scr_hensu[267] == 0)
			{
				app.gchr_make_x[3] = app.gchr_old_x[3] = app.gchr_object_x[3] = app.gchr_x[3] = app.scr_hensu[510];
				app.gchr_make_y[3] = app.gchr_old_y[3] = app.gchr_object_y[3] = app.gchr_y[3] = app.scr_hensu[511];
			}
		}
	}
	
	/// <summary>
	/// With mode 0, btl_mon_name is filled compactly with the names of the non-negative group
	/// entries and an empty string is returned. Entries after the last name are not cleared. Any
	/// other mode returns the name of tbl_idx directly. The japan flag chooses the table.
	/// </summary>
	private string btl_mon_name_get(gameSystem.GameLib app, int tbl_idx, int mode)
	{
		string str = string.Empty;
		if (mode == 0)
		{
			int name_idx = 0;
			for (int i = 0; i < 6; i++)
			{
				int mon_no = app.mon_grp_tbl[i];
				if (mon_no >= 0)
				{
					if (japan)
					{
						app.btl_mon_name[name_idx] = monster_name_tbl[mon_no];
					}
					else
					{
						app.btl_mon_name[name_idx] = e_monster_name_tbl[mon_no];
					}
					name_idx++;
				}
			}
		}
		else
		{
			if (japan)
			{
				return monster_name_tbl[tbl_idx];
			}
			return e_monster_name_tbl[tbl_idx];
		}
		return str;
	}
	
	/// <summary>
	/// Copies max skill ids. Any id at or above skill_data_tbl.Length-1 is replaced by 0, and
	/// negative ids pass through unchanged.
	/// </summary>
	private void monster_skill_tbl_set(gameSystem.GameLib app, int chr_idx, int tbl_idx, int max)
	{
		int skill_data_tbl_length = skill_data_tbl.Length - 1;
		for (int i = 0; i < max; i++)
		{
			app.btl_emy_skill[chr_idx][i] = monster_skill_tbl[tbl_idx][i];
			if (app.btl_emy_skill[chr_idx][i] >= skill_data_tbl_length)
			{
				app.btl_emy_skill[chr_idx][i] = 0;
			}
		}
	}
	
	/// <summary>
	/// When btl_retry_flg is set, the existing mon_grp_tbl is kept and only the monster data is
	/// reloaded. Otherwise a new group is built first. Mode 0 rolls a random group for tbl_idx
	/// values below 60. Mode 1 uses the single monster tbl_idx. Everything else, including mode 0
	/// with tbl_idx of 60 or more, copies the table row.
	/// </summary>
	private void mosnter_set(gameSystem.GameLib app, int tbl_idx, int mode)
	{
		int idx, count, try_cnt, mon_area, n2;
		short[] kind_tbl = new short[9];
		sbyte kind_num = 0;
		sbyte ra_set = KEY_DIR_12;
		if (app.btl_retry_flg == 0)
		{
			if (app.scr_hensu[519] == KEY_DIR_28 || app.scr_hensu[519] == KEY_DIR_ANA_ALL2)
			{
				ra_set = 100;
			}

			// init monster grop tables
			for (int n = 0; n < 6; n++)
			{
				app.mon_grp_tbl[n] = -1;
				app.mon_set_area_tbl[n] = -1;
				app.kp_mon_set_area_tbl[n] = -1;
				app.kp_big_small_flg[n] = 0;
			}
			n2 = 0;

			if (mode == 0 && tbl_idx < 60)
			{
				if (monster_group_tbl[tbl_idx][5] == monster_group_tbl[tbl_idx][4])
				{
					count = monster_group_tbl[tbl_idx][5];
				}
				else
				{
					// The count is uniform over the inclusive range from column 4 to column 5. For
					// example, a range of 2 to 4 gives NextRandom%3+2.
					count = NextRandom(app) % ((int)monster_group_tbl[tbl_idx][5] - (int)monster_group_tbl[tbl_idx][4] + 1) + (int)monster_group_tbl[tbl_idx][4];
				}
				mon_area = (int)monster_group_tbl[tbl_idx][6];
				try_cnt = 0;
				int limit_cnt = 0;
				idx = 0;
				while (idx < count)
				{
					// The weighted pick uses column 0 below KEY_DIR_27, column 1 below 66, column
					// 2 below 90, and column 3 otherwise. A -1 result leaves idx unchanged, so the
					// slot is drawn again.
					int rnd = NextRandom(app) % 100;
					if (rnd < KEY_DIR_27)
					{
						app.mon_grp_tbl[idx + n2] = (short)monster_group_tbl[tbl_idx][0];
					}
					else if (rnd < 66)
					{
						app.mon_grp_tbl[idx + n2] = (short)monster_group_tbl[tbl_idx][1];
					}
					else if (rnd < 90)
					{
						app.mon_grp_tbl[idx + n2] = (short)monster_group_tbl[tbl_idx][2];
					}
					else
					{
						app.mon_grp_tbl[idx + n2] = (short)monster_group_tbl[tbl_idx][3];
					}
					if (app.mon_grp_tbl[idx + n2] != -1)
					{
						// Column 6 names one monster limited to column 7 copies. Once the limit is
						// reached, further picks of it are redrawn without advancing idx.
						if (mon_area != -1 && monster_group_tbl[tbl_idx][7] != -1 && mon_area == (int)app.mon_grp_tbl[idx + n2])
						{
							if (limit_cnt < (int)monster_group_tbl[tbl_idx][7])
							{
								int m = 0;
								while (m < 9)
								{
									if (kind_tbl[m] == app.mon_grp_tbl[idx + n2])
									{
										break;
									}
									m++;
								}
								if (m == 9)
								{
									kind_tbl[kind_num++] = app.mon_grp_tbl[idx + n2];
								}
								limit_cnt++;
								idx++;
							}
						}
						else
						{
							int m = 0;
							while (m < 9)
							{
								if (kind_tbl[m] == app.mon_grp_tbl[idx + n2])
								{
									break;
								}
								m++;
							}
							if (m == 9)
							{
								kind_tbl[kind_num++] = app.mon_grp_tbl[idx + n2];
							}
							idx++;
						}
					}
					try_cnt++;
					// After 200 draws in total, the loop gives up: KEY_DIR_17 is written into the
					// first slot and idx is advanced once.
					if (try_cnt > 200)
					{
						app.mon_grp_tbl[0 + n2] = KEY_DIR_17;
						idx++;
						break;
					}
				}
				// An extra chest entry is appended only to groups of 2 to 4 with fewer than 3
				// distinct kinds, at a chance of ra_set percent. Its number is 125 plus the chest
				// index, and with a further KEY_DIR_12 percent chance plus 5 more.
				if (idx < 5 && kind_num < 3 && idx > 1 && NextRandom(app) % 100 < ra_set)
				{
					int kibako_no = haichi_kibako_idx(app);
					if (kibako_no >= 0)
					{
						kibako_no += 125;
						if (NextRandom(app) % 100 < KEY_DIR_12)
						{
							kibako_no += 5;
						}
						app.mon_grp_tbl[idx + n2] = (short)kibako_no;
						idx++;
						kind_num++;
					}
				}
			}
			else if (mode == 1)
			{
				app.mon_grp_tbl[0] = (short)tbl_idx;
			}
			else
			{
				int monster_group_tbl_length = monster_group_tbl[tbl_idx].Length - 1;
				for (idx = 0; idx < monster_group_tbl_length; idx++)
				{
					app.mon_grp_tbl[idx + n2] = monster_group_tbl[tbl_idx][idx];
				}
			}
		}
		// Bytes 2 and 3 of the "set" resource give, little-endian, the number of 16-bit fields per
		// monster, and the records start at byte 4.
		res_data_read_dl(app, "set", KEY_DIR_28, app.any_buff, 1048576, 0, 0);
		n2 = ((int)app.any_buff[3] & 255) << 8 | ((int)app.any_buff[2] & 255);
		try_cnt = 0;
		// monster dat tbl 
		for (idx = 0; idx < 6; idx++)
		{
			// try_cnt serves as a compact output index, so negative group entries leave no gap in
			// monster_dat_tbl.
			int mon_offset = app.mon_grp_tbl[idx];
			if (mon_offset >= 0)
			{
				for (int n = 0; n <= 4; n++)
				{
					app.monster_dat_tbl[try_cnt][n] = monster_dat_tbl2[mon_offset][n];
				}
				app.btl_emy_lv[try_cnt] = monster_dat_tbl2[mon_offset][2];
				for (int n = 0; n < n2; n++)
				{
					// For example, monster 3 with 10 fields reads field 1 at 4+((3*10+1)<<1)=66,
					// low byte first.
					count = 4 + ((mon_offset * n2 + n) << 1);
					app.monster_dat_tbl[try_cnt][5 + n] = (short)(((int)app.any_buff[count + 1] & 255) << 8 | ((int)app.any_buff[count] & 255));
				}
				try_cnt++;
			}
		}
	}
	
	private void mosnter_set_skl(gameSystem.GameLib app, int mon_no)
	{
		int pos = 0;
		int i = 0;
		res_data_read_dl(app, "set", KEY_DIR_28, app.any_buff, 1048576, 0, 0);
		int field_num = ((int)app.any_buff[3] & 255) << 8 | ((int)app.any_buff[2] & 255);
		for (i = 0; i < field_num; i++)
		{
			// Because + binds tighter than <<, this is (mon_no*field_num+i)<<1, the same layout
			// used in mosnter_set.
			pos = 4 + (mon_no * field_num + i << 1);
			app.monster_dat_keep_tbl[5 + i] = (short)(((int)app.any_buff[pos + 1] & 255) << 8 | ((int)app.any_buff[pos] & 255));
		}
	}
	
	/// <summary>
	/// Finds the first row, excluding the last, whose column 0 equals scr_hensu[519] and returns
	/// its column mode. If no row matches, row 0 is used.
	/// </summary>
	private int fast_msg_tbl_idx_get(gameSystem.GameLib app, int mode)
	{
		int result;
		{
			int tbl_no = 0;
			int fast_msg_tbl_idx_tbl_length = fast_msg_tbl_idx_tbl.Length - 1;
			for (int i = 0; i < fast_msg_tbl_idx_tbl_length; i++)
			{
				if ((int)fast_msg_tbl_idx_tbl[i][0] == (int)app.scr_hensu[519])
				{
					tbl_no = i;
					break;
				}
			}
			result = fast_msg_tbl_idx_tbl[tbl_no][mode];
		}
		return result;
	}
	
	/// <summary>
	/// Returns 1 if emy_no appears in column 0 of any row except the last, and 0 otherwise.
	/// </summary>
	private int wep_soubi_mon_chk(gameSystem.GameLib app, int emy_no)
	{
		int result = 0;
		{
			int emy_wep_tbl_length = emy_wep_tbl.Length - 1;
			for (int i = 0; i < emy_wep_tbl_length; i++)
			{
				if ((int)emy_wep_tbl[i][0] == emy_no)
				{
					result = 1;
					break;
				}
			}
		}
		return result;
	}
	
	/// <summary>
	/// Compares the party's average level with the reference level of the current area and returns
	/// the hosei_tbl entry for the difference.
	/// </summary>
	private int enco_hosei_get(gameSystem.GameLib app)
	{
		int idx;
		int avg_lv;
		int cell_x = app.gchr_x[0] / app.map_cel_size;
		int cell_y = app.gchr_y[0] / app.map_cel_size;
		avg_lv = 0;
		idx = 0;
		while (idx < player_num_get(app))
		{
			// scr_hensu[269+idx] gives the member, and that member's level is at 273 plus the
			// member. The average uses integer division, which throws DivideByZeroException if
			// player_num_get returns 0.
			avg_lv += (int)app.scr_hensu[273 + (int)app.scr_hensu[269 + idx]];
			idx++;
		}
		avg_lv /= player_num_get(app);
		int area;
		// The two comparisons together mean the cell equals KEY_DIR_SC_DN. There the reference row
		// is chosen by y: row KEY_DIR_SHARP, or the next row when y is below 3000 or above 6600.
		if (app.scr_hensu[267] == 0 && (int)(app.map_data[cell_x][cell_y] & 255) >= KEY_DIR_SC_DN && (int)(app.map_data[cell_x][cell_y] & 255) <= KEY_DIR_SC_DN)
		{
			area = 0;
			if (app.gchr_y[0] < 3000 || app.gchr_y[0] > 6600)
			{
				area = 1;
			}
			idx = avg_lv - map_monster_lv_tbl[KEY_DIR_SHARP + area];
		}
		else
		{
			area = (int)app.map_emy_data[cell_x][cell_y];
			if (area >= 0)
			{
				idx = avg_lv - map_monster_lv_tbl[area];
			}
			else
			{
				idx = 0;
			}
		}
		// The difference is clamped to the range from 0 to hosei_tbl.Length-2. For example, an
		// average of 30 against a reference of 25 reads entry 5. When scr_hensu[665] is 2 or more,
		// entry 0 is always used.
		if (idx < 0)
		{
			idx = 0;
		}
		int hosei_tbl_length = hosei_tbl.Length - 1;
		if (idx >= hosei_tbl_length)
		{
			idx = hosei_tbl_length - 1;
		}
		if ((int)app.scr_hensu[665] >= 2)
		{
			idx = 0;
		}
		return hosei_tbl[idx];
	}
	
	/// <summary>
	/// Returns -1 when the cell has no area number. Otherwise it starts at takara_tbl's maximum for
	/// the area and, per step, keeps lowering with a 25% chance. For example, with a maximum of 3
	/// it returns 3 three times in four.
	/// </summary>
	private int haichi_kibako_idx(gameSystem.GameLib app)
	{
		int result = -1;
		int x = app.gchr_x[0] / app.map_cel_size;
		int y = app.gchr_y[0] / app.map_cel_size;
		short emy_num = app.map_emy_data[x][y];
		if (emy_num >= 0)
		{
			sbyte kibako_max = takara_tbl[emy_num];
			result = (int)kibako_max;
			{
				int cnt = (int)kibako_max;
				for (int i = 0; i < cnt; i++)
				{
					if (NextRandom(app) % 100 < 75 || result == 0)
					{
						break;
					}
					result--;
				}
			}
		}
		return result;
	}
	
	/// <summary>
	/// Takes the message by language, replaces names through get_pname_chg, and logs it for time.
	/// red_msg_flg is cleared afterwards.
	/// </summary>
	private void btl_msg_set(gameSystem.GameLib app, int sp_idx, int time)
	{
		if (japan)
		{
			btl_msg_log_set(app, string.Empty, get_pname_chg(app, btl_msg_tbl[sp_idx]), time);
		}
		else
		{
			btl_msg_log_set(app, string.Empty, get_pname_chg(app, e_btl_msg_tbl[sp_idx]), time);
		}
		app.red_msg_flg = false;
	}
}
