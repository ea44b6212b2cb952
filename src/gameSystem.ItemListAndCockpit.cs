/*
 * Draws menu lists as grids of cells, handles cursor and select input for those lists, and draws
 * the per-frame cockpit overlay. item_list_draw lays out entries row by row, x_line per row,
 * starting at draw_idx_sta. It picks dimming, labels and extra widgets for each cell from
 * draw_type. It stores that type in app.now_item_list_draw_mode, and item_list_ctrl reads it on
 * its next call to decide whether a tap only moves the cursor or also fires select, so drawing
 * should run before input handling. cock_disp runs the pending cockpit redraw bits, any
 * full-screen fill, effects, the map name and top messages.
 */
using UnityEngine;

public partial class gameSystem
{
	/// <summary>
	/// Draws one visible page of list. Cell i shows entry idx = draw_idx_sta + i at drawX = x + (i
	/// % x_line) * xwh and drawY = y + (i / x_line) * wht, with a wh by ht box. For example, x_line
	/// 2, xwh 300 and wht 60 put i = 3 at column 1, row 1, which is (x + 300, y + 60). now_sel gets
	/// the normal cursor and stop_sel gets cursor style 1. A negative sys_key_st registers no touch
	/// areas.
	/// </summary>
	private void item_list_draw(gameSystem.GameLib app, int x, int y, int wh, int ht, int xwh, int wht, short[] list, string[] draw_str_tbl, ref int draw_idx_sta, int draw_dip_max, int list_max, int x_line, int now_sel, int stop_sel, int draw_type, int sys_key_st)
	{
		// Saved so the caller's clip flag can be restored after drag-mode clipping; it is only
		// restored when dragMode is nonzero.
		bool clipFlg = this.clip_enable_flg;
		int orgX = x;
		int orgY = y;
		// Can move x, y and draw_idx_sta through ref while the list is being dragged. A nonzero
		// result turns on clipping and the extra row below.
		int dragMode = this.drag_button_draw_ctrl(0, ref x, ref y, ref draw_idx_sta);
		// Cleared in drag mode so the now_sel cursor is hidden while scrolling; the stop_sel
		// highlight still draws.
		int curEnable = 1;
		int chrIdx = 0;
		int stockNum = 0;
		// Window style for window_draw. Any draw_type not matched by the branches below keeps this
		// value.
		int winType = 2097152;
		if (dragMode != 0)
		{
			int lineW;
			// The clip width uses the column pitch, or the cell width when xwh is 0.
			lineW = ((xwh != 0) ? xwh : wh);
			// Pushed here and popped at the end, so the caller's clip rectangle survives this
			// draw.
			this.setClipPush();
			this.clip_enable_flg = true;
			if (draw_type == 6 || draw_type == 11)
			{
				// Clip height is the row pitch times the visible rows, minus the gap after the
				// last row. For example, wht 60, ht 50, draw_dip_max 6 and x_line 2 give 60 * 3 -
				// 10 = 170. Type 6 widens the clip left by 275 because its labels are drawn at
				// drawX - 275.
				this.setClip(orgX - 275, orgY, lineW * x_line + 275, wht * draw_dip_max / x_line - (wht - ht));
			}
			else if (draw_type == 5)
			{
				// Type 5 widens the clip left by KEY_DIR_8 to cover its marker, which is drawn
				// left of drawX.
				this.setClip(orgX - gameSystem.KEY_DIR_8, orgY, lineW * x_line + gameSystem.KEY_DIR_8, wht * draw_dip_max / x_line - (wht - ht));
			}
			else
			{
				this.setClip(orgX, orgY, lineW * x_line, wht * draw_dip_max / x_line - (wht - ht));
			}
			// When entries remain past the page, one more row is drawn, and the clip cuts it off.
			// For example, list_max 20, draw_dip_max 6, draw_idx_sta 10 and x_line 2 draw 8 cells.
			if (draw_idx_sta < list_max - draw_dip_max)
			{
				draw_dip_max += x_line;
			}
			curEnable = 0;
		}
		if (draw_type == 0 || draw_type == 1 || draw_type == 3 || draw_type == 4 || draw_type == 2 || draw_type == 8 || draw_type == 9)
		{
			winType = 8388608;
		}
		else if (draw_type == 6 || draw_type == 7)
		{
			winType = 16777216;
		}
		else if (draw_type == 5 || draw_type == 10)
		{
			winType = 33554432;
		}
		// idx advances with i and is restored after the type 6 shift. The loop stops early at
		// list_max, so a short last page leaves cells empty.
		int idx = draw_idx_sta;
		for (int i = 0; i < draw_dip_max; i++)
		{
			if (idx >= list_max)
			{
				break;
			}
			int drawX = x + i % x_line * xwh;
			int drawY = y + i / x_line * wht;
			if (draw_type != 11)
			{
				// Type 11 draws no cell window; its cursor is drawn across the full display width
				// instead.
				this.window_draw(app, drawX, drawY, wh, ht, winType);
			}
			if (sys_key_st >= 0)
			{
				// Registers each cell's rectangle as touch key slot sys_key_st + i, so slots
				// follow the visible position, not the entry index.
				this.sys_key_req(sys_key_st + i, drawX, drawY, wh, ht, 1, 2);
			}
			// Flags for drawString_sub. Bit 4 is set on the cursor row, and the dimming branches
			// below reset the value to 0. Some call sites OR in 1.
			int strFlg = 0;
			this.__setColor(app, 16777215);
			// Only drawn when not dragging. The stop_sel branch is an else, so a row that is both
			// now_sel and stop_sel shows only the now_sel cursor.
			if (idx == now_sel && curEnable != 0)
			{
				if (draw_type != 11)
				{
					this.cur_disp(app, drawX + 4, drawY + 4, wh - 8, ht - 10, 0);
				}
				else
				{
					this.cur_disp(app, 0, drawY + 4, gameSystem.game_disp_width, ht - 10, 0);
				}
				this.__setColor(app, 16776960);
				this.setHutiColor(app, 0);
				strFlg |= 4;
			}
			else if (idx == stop_sel)
			{
				if (draw_type != 11)
				{
					this.cur_disp(app, drawX + 4, drawY + 4, wh - 8, ht - 10, 1);
				}
				else
				{
					this.cur_disp(app, 0, drawY + 4, gameSystem.game_disp_width, ht - 10, 1);
				}
				this.__setColor(app, 16777215);
			}
			// Type 0 dims an item when its item_dat_tbl flags lack the KEY_DIR_3 bits, selGrp is 0
			// and scr_hensu[247] is not 3. The cursor row and the item_chg_sel row get their own
			// shades unless mnuFlg has the SYS_KEY_BUTTON_ON bit.
			if (draw_type == 0 && (this.item_dat_tbl[(int)list[idx]][0] & gameSystem.KEY_DIR_3) == 0 && app.selGrp == 0 && app.scr_hensu[247] != 3)
			{
				strFlg = 0;
				this.__setColor(app, 11842740);
				if ((app.mnuFlg & gameSystem.SYS_KEY_BUTTON_ON) == 0)
				{
					if (idx == now_sel)
					{
						this.__setColor(app, 5526612);
					}
					if (app.item_chg_sel == idx && idx != now_sel)
					{
						this.__setColor(app, 9737364);
					}
				}
			}
			else if (draw_type == 1)
			{
				int useErr;
				// Outside battle the character comes from scr_hensu[269 + show_chr] and the SP
				// value from scr_hensu[286 + chrIdx]. In battle both come from the head of
				// btl_act_que_tbl. A nonzero skill_use_chk result dims the row.
				if (!app.battle_flg)
				{
					chrIdx = app.scr_hensu[269 + app.show_chr];
					useErr = this.skill_use_chk(app, chrIdx, (int)list[idx], app.scr_hensu[286 + chrIdx], 0);
				}
				else
				{
					chrIdx = app.scr_hensu[269 + (int)this.btl_act_que_tbl[0]];
					useErr = this.skill_use_chk(app, chrIdx, (int)list[idx], app.btl_chr_sp_write[(int)this.btl_act_que_tbl[0]], 1);
				}
				if (useErr != 0)
				{
					strFlg = 0;
					this.__setColor(app, 11842740);
					if (idx == now_sel)
					{
						this.__setColor(app, 5526612);
					}
				}
				else if (idx != now_sel && app.battle_flg && (int)this.skill_data_tbl[(int)list[idx]][1] == 2)
				{
					this.__setColor(app, 15628288);
				}
			}
			else if (draw_type == 3)
			{
				// Type 3: 9999 is the unequip entry and is never dimmed. Other items are dimmed
				// when item_dat_tbl column 2 is 0 and ace_soubi_chk returns nonzero.
				if (list[idx] != 9999 && (int)this.item_dat_tbl[(int)list[idx]][2] == 0 && this.ace_soubi_chk(app, app.show_chr, (int)list[idx]) != 0)
				{
					this.__setColor(app, 9737364);
					if (idx == now_sel)
					{
						this.__setColor(app, 5526612);
					}
					strFlg = 0;
				}
			}
			else if (draw_type == 6 && idx == 11 && app.btl_jump != 0)
			{
				strFlg = 0;
				this.__setColor(app, 9737364);
				if (now_sel == idx && (app.selGrp != 0 || app.title_jump != 0))
				{
					this.__setColor(app, 5526612);
				}
			}
			else if (draw_type == 7)
			{
				// Shop rows are dimmed when the price is negative or the item cannot be added. In
				// mode 0, sint_cmp of scr_hensu at 242 against the running total plus this price
				// is negative; in mode 2, scr_hensu[224] is below that sum. In both modes, held
				// plus queued count reaching 99 also dims; for example 95 held and 4 queued give
				// 99.
				if (app.shop_price_list[idx] < 0 || (app.shop_mode == 0 && (this.sint_cmp(app, app.scr_hensu, 242, app.shop_all_price + app.shop_price_list[idx]) < 0 || this.get_have_item_num(app, (int)list[idx], 0) + app.shop_buy_num_list[idx] >= 99)) || (app.shop_mode == 2 && (app.scr_hensu[224] < app.shop_all_price + app.shop_price_list[idx] || this.get_have_item_num(app, (int)list[idx], 0) + app.shop_buy_num_list[idx] >= 99)))
				{
					this.__setColor(app, 9737364);
					if (idx == now_sel)
					{
						this.__setColor(app, 5526612);
					}
					strFlg = 0;
				}
			}
			else if (draw_type == 9)
			{
				// stockNum is also printed later for this row. When selCurPos is set, one is taken
				// off for the entry at selCurPos and one more for the group-1 cursor row. For
				// example, stock 1 at selCurPos drops to 0.
				stockNum = app.scr_flg[560 + (int)list[idx]];
				if (app.selCurPos != -1)
				{
					if (app.selCurPos == idx)
					{
						stockNum--;
					}
					if (app.selGrp == 1 && now_sel == idx)
					{
						stockNum--;
					}
					// Entries on the other side of the 200 boundary from the entry at selCurPos
					// are dimmed, as is any row with no stock left.
					if ((list[(int)app.selCurPos] < 200 && list[idx] >= 200) || (list[(int)app.selCurPos] >= 200 && list[idx] < 200) || stockNum <= 0)
					{
						strFlg = 0;
						this.__setColor(app, 9737364);
						if (idx == now_sel && app.selGrp == 0)
						{
							this.__setColor(app, 5526612);
						}
					}
				}
			}
			else if (draw_type == 11 && (this.get_have_item_num(app, this.kakin_item_para[idx][2], 0) >= (int)this.kakin_item_para[idx][4] || this.sint_get(app, app.kakin_hensu, 0) < (int)this.kakin_item_para[idx][0]))
			{
				strFlg = 0;
				this.__setColor(app, 11842740);
				if (idx == now_sel)
				{
					this.__setColor(app, 5526612);
				}
			}
			// Types 2, 4 and 5 draw their own text further down, so only the other types get a
			// name label here.
			switch (draw_type)
			{
			case 2:
				break;
			case 4:
				break;
			default:
				if (draw_type != 5)
				{
					if (draw_type == 3 && list[idx] == 9999)
					{
						if (gameSystem.japan)
						{
							this.drawString_sub(app, "装備解除", drawX + gameSystem.KEY_DIR_28, drawY + 11, strFlg);
						}
						else
						{
							this.drawString_sub(app, "Unequip", drawX + gameSystem.KEY_DIR_28, drawY + 11, strFlg);
						}
					}
					else if (draw_type == 6)
					{
						if (app.title_jump != 0 && idx == 11)
						{
							// With title_jump set, row 11 shows the next string, which matches the
							// idx shift used for its value in the type 6 block below.
							this.drawString_sub(app, draw_str_tbl[idx + 1], drawX - 275, drawY + gameSystem.KEY_DIR_4, strFlg);
						}
						else
						{
							this.drawString_sub(app, draw_str_tbl[idx], drawX - 275, drawY + gameSystem.KEY_DIR_4, strFlg);
						}
					}
					else if (draw_type == 7)
					{
						this.drawString_sub(app, draw_str_tbl[idx], drawX + gameSystem.KEY_DIR_28, drawY + 11, strFlg);
					}
					else if (draw_type == 8 && list[idx] == 9999)
					{
						if (gameSystem.japan)
						{
							// In type 8, 9999 is the entry that skips the transfer. The Japanese
							// label takes two lines and the English one takes one.
							this.drawString_sub(app, "愛着度の転移を", drawX + wh / 2, drawY + 11, strFlg | 1);
							this.drawString_sub(app, "行わない", drawX + wh / 2, drawY + 11 + gameSystem.KEY_DIR_19, strFlg | 1);
						}
						else
						{
							this.drawString_sub(app, "Do not transfer weapon level", drawX + wh / 2, drawY + 11, strFlg | 1);
						}
					}
					else if (draw_type == 10)
					{
						// Type 10 centers its label in the cell. Like the default case, it indexes
						// strings by the entry value rather than the row.
						this.drawString_sub(app, draw_str_tbl[(int)list[idx]], drawX + wh / 2, drawY + gameSystem.KEY_DIR_9, strFlg | 1);
					}
					else
					{
						// The default indexes draw_str_tbl by the entry value, while types 6 and 7
						// index by row position.
						this.drawString_sub(app, draw_str_tbl[(int)list[idx]], drawX + gameSystem.KEY_DIR_28, drawY + 11, strFlg);
					}
				}
				break;
			}
			// Type 1 rows add an SP cost figure from ace_shouhi_sp_get and a per-character icon
			// 187 + chrIdx. chrIdx is rechecked here with the same rule as the dimming step.
			if (draw_type == 1)
			{
				if (!app.battle_flg)
				{
					chrIdx = app.scr_hensu[269 + app.show_chr];
				}
				else
				{
					chrIdx = app.scr_hensu[269 + (int)this.btl_act_que_tbl[0]];
				}
				this.draw_ptn(app, 186, drawX + 197, drawY + gameSystem.KEY_DIR_SC_DN);
				if (!app.battle_flg)
				{
					this.draw_kazu(app, this.ace_shouhi_sp_get(app, app.show_chr, (int)this.skill_data_tbl[(int)list[idx]][0], (int)list[idx]), 1, drawX + 242, drawY + gameSystem.KEY_DIR_30);
				}
				else
				{
					this.draw_kazu(app, this.ace_shouhi_sp_get(app, (int)this.btl_act_que_tbl[0], (int)this.skill_data_tbl[(int)list[idx]][0], (int)list[idx]), 1, drawX + 242, drawY + gameSystem.KEY_DIR_30);
				}
				this.draw_ptn(app, 187 + chrIdx, drawX + 10, drawY + 10);
			}
			else if (draw_type == 0)
			{
				this.draw_ptn(app, this.item_icon_ptn_get(app, (int)list[idx]), drawX + 10, drawY + 10);
				// Type 0 counts: ids below KEY_DIR_ANA_ALL3 use scr_flg[560 + id]. Ids from there
				// up to 264 show two get_have_item_num values split by a small pattern. Ids from
				// 265 on use scr_flg[500 + id - 265]; for example, id 270 reads scr_flg[505].
				if (list[idx] < 265)
				{
					if (list[idx] < gameSystem.KEY_DIR_ANA_ALL3)
					{
						this.draw_kazu(app, app.scr_flg[560 + (int)list[idx]], 1, drawX + 242, drawY + gameSystem.KEY_DIR_30);
					}
					else
					{
						this.draw_kazu(app, this.get_have_item_num(app, (int)list[idx], 1), 1, drawX + 242 - gameSystem.KEY_DIR_14 - 2, drawY + gameSystem.KEY_DIR_30);
						this.draw_ptn_size(app, gameSystem.KEY_DIR_MOVE, drawX + 242 - gameSystem.KEY_DIR_5 - 2, drawY + gameSystem.KEY_DIR_30, 92);
						this.draw_kazu(app, this.get_have_item_num(app, (int)list[idx], 0), 1, drawX + 242, drawY + gameSystem.KEY_DIR_30);
					}
				}
				else
				{
					this.draw_kazu(app, app.scr_flg[500 + (int)list[idx] - 265], 1, drawX + 242, drawY + gameSystem.KEY_DIR_30);
				}
				// The marker is drawn when the bit for id + 1 in the scr_hensu bit field at 408 is
				// clear.
				if (this.sint_bit_get(app, app.scr_hensu, 408, gameSystem.KEY_DIR_7, (int)(list[idx] + 1)) == 0)
				{
					int markPtn = 648;
					this.SprReqSub(this.all_img[(int)app.all_idx[162]], drawX + 10 - 8, drawY + gameSystem.KEY_DIR_30 - 3, app.all_ptn[markPtn], app.all_ptn[markPtn + 1], app.all_ptn[markPtn + 2], app.all_ptn[markPtn + 3], 0, 0, 150, 150, 0, -1, 0, 100, 100);
				}
			}
			else if (draw_type == 3)
			{
				// nowPower is the stat of the item equipped in slot selEqu. It is only computed
				// when that id is at least KEY_DIR_ANA_ALL3 and the slot is 0 or 2; otherwise it
				// stays 0.
				chrIdx = app.scr_hensu[269 + app.show_chr];
				int nowPower = 0;
				if (app.scr_hensu[this.soubi_idx_tbl[app.selEqu] + chrIdx] >= gameSystem.KEY_DIR_ANA_ALL3)
				{
					if (app.selEqu == 0)
					{
						nowPower = this.wep_atk_chg_chk(app, chrIdx, app.scr_hensu[this.soubi_idx_tbl[app.selEqu] + chrIdx]);
					}
					else if (app.selEqu == 2)
					{
						nowPower = this.amr_def_chg_chk(app, chrIdx, app.scr_hensu[this.soubi_idx_tbl[app.selEqu] + chrIdx]);
					}
				}
				if (list[idx] != 9999)
				{
					this.draw_kazu(app, this.get_have_item_num(app, (int)list[idx], 1), 1, drawX + 243 - gameSystem.KEY_DIR_14 - 2, drawY + gameSystem.KEY_DIR_30);
					this.draw_ptn_size(app, gameSystem.KEY_DIR_MOVE, drawX + 243 - gameSystem.KEY_DIR_5 - 2, drawY + gameSystem.KEY_DIR_30, 92);
					this.draw_kazu(app, this.get_have_item_num(app, (int)list[idx], 0), 1, drawX + 243, drawY + gameSystem.KEY_DIR_30);
					// Only even slots compare power. A gain draws pattern 252, moved by -curTim; a
					// loss draws 253, moved by +curTim; equal draws neither. For example, now 40
					// and new 55 give +15 with arrowType 0.
					if ((app.selEqu & 1) == 0)
					{
						int newPower = 0;
						if (app.selEqu == 0)
						{
							newPower = this.wep_atk_chg_chk(app, chrIdx, (int)list[idx]);
						}
						else if (app.selEqu == 2)
						{
							newPower = this.amr_def_chg_chk(app, chrIdx, (int)list[idx]);
						}
						int arrowType = 0;
						if (newPower > nowPower)
						{
							arrowType = 0;
							this.draw_ptn(app, 252, drawX + 78, drawY + gameSystem.KEY_DIR_SC_DN - app.curTim);
						}
						else if (newPower < nowPower)
						{
							arrowType = 1;
							this.draw_ptn(app, 253, drawX + 78, drawY + gameSystem.KEY_DIR_SC_DN + app.curTim);
						}
						// The equipped item shows the equipped label instead of the difference.
						// Odd slots, in the else branch, only show that label.
						if ((int)list[idx] == app.scr_hensu[this.soubi_idx_tbl[app.selEqu] + chrIdx])
						{
							if (gameSystem.japan)
							{
								this.drawString_sub(app, "装備中", drawX + 84, drawY + gameSystem.KEY_DIR_30, strFlg);
							}
							else
							{
								this.drawString_sub(app, "E", drawX + 84, drawY + gameSystem.KEY_DIR_30, strFlg);
							}
						}
						else
						{
							this.kigou_num_draw(app, newPower - nowPower, drawX + 135 + 4, drawY + gameSystem.KEY_DIR_30, 4, arrowType);
						}
					}
					else if ((int)list[idx] == app.scr_hensu[this.soubi_idx_tbl[app.selEqu] + chrIdx])
					{
						if (gameSystem.japan)
						{
							this.drawString_sub(app, "装備中", drawX + 84, drawY + gameSystem.KEY_DIR_30, strFlg);
						}
						else
						{
							this.drawString_sub(app, "E", drawX + 84, drawY + gameSystem.KEY_DIR_30, strFlg);
						}
					}
				}
			}
			else if (draw_type == 5)
			{
				// Type 5 entries: values above -1 are named rows with a marker when their bit at
				// scr_hensu 903 is set. -1 is an unknown row. Values below -1 are headings whose
				// negation indexes the heading table; for example, -3 reads zukan_kasira_str[3].
				string text = string.Empty;
				if ((int)list[idx] > -1)
				{
					this.drawString_sub(app, draw_str_tbl[idx], drawX + 138, drawY + gameSystem.KEY_DIR_8, strFlg | 1);
					if (this.sint_bit_get(app, app.scr_hensu, 903, gameSystem.KEY_DIR_2, (int)(list[idx] + 1)) != 0)
					{
						int markPtn = 648;
						this.SprReqSub(this.all_img[(int)app.all_idx[162]], drawX - gameSystem.KEY_DIR_MOVE - 8, drawY + gameSystem.KEY_DIR_14 - 3, app.all_ptn[markPtn], app.all_ptn[markPtn + 1], app.all_ptn[markPtn + 2], app.all_ptn[markPtn + 3], 0, 0, 150, 150, 0, -1, 0, 100, 100);
					}
				}
				else if ((int)list[idx] == -1)
				{
					if (gameSystem.japan)
					{
						this.drawString_sub(app, "？？？？？？？？？", drawX + 138, drawY + gameSystem.KEY_DIR_8, strFlg | 1);
					}
					else
					{
						this.drawString_sub(app, "???", drawX + 138, drawY + gameSystem.KEY_DIR_8, strFlg | 1);
					}
				}
				else if (gameSystem.japan)
				{
					text = string.Format("【{0}】", gameSystem.zukan_kasira_str[(int)(list[idx] * -1)]);
					this.drawString_sub(app, text, drawX + 138, drawY + gameSystem.KEY_DIR_8, strFlg | 1);
				}
				else
				{
					text = string.Format("【{0}】", gameSystem.e_zukan_kasira_str[(int)(list[idx] * -1)]);
					this.drawString_sub(app, text, drawX + 138, drawY + gameSystem.KEY_DIR_8, strFlg | 1);
				}
			}
			else if (draw_type == 6)
			{
				// idx is shifted past row 11 when title_jump is set so row 11 reads row 12's
				// setting. It is restored at the end so the loop's entry counting is unchanged.
				int saveIdx = idx;
				if (app.title_jump != 0 && idx == 11)
				{
					idx++;
				}
				int optVal;
				// A sys_sav_tbl value of -1 means the row has no saved value, so 0 is shown.
				if (this.sys_sav_tbl[idx] != -1)
				{
					optVal = app.sys_save[(int)this.sys_sav_tbl[idx]];
				}
				else
				{
					optVal = 0;
				}
				// Option kind 0 shows 0 when sys_save[7] is 1, and otherwise shows the value
				// divided by 10; for example, 70 selects string 7. Kind 3 is masked with KEY_DIR_2
				// before it is used as an index.
				if (this.opt_dat_idx[idx] == 0)
				{
					if (app.sys_save[7] == 1)
					{
						optVal = 0;
					}
					else
					{
						optVal /= 10;
					}
				}
				if (this.opt_dat_idx[idx] == 3)
				{
					optVal &= gameSystem.KEY_DIR_2;
				}
				if (gameSystem.japan)
				{
					this.drawString_sub(app, gameSystem.opt_dat_str[(int)this.opt_dat_idx[idx]][optVal], drawX + 111, drawY + gameSystem.KEY_DIR_10, strFlg | 1);
				}
				else
				{
					this.drawString_sub(app, gameSystem.e_opt_dat_str[(int)this.opt_dat_idx[idx]][optVal], drawX + 111, drawY + gameSystem.KEY_DIR_10, strFlg | 1);
				}
				idx = saveIdx;
			}
			else if (draw_type == 2)
			{
				// Type 2 reads per-item progress from scr_hensu[hensuBase + itemNo - itemBase].
				// For example, itemBase 144 and itemNo 150 read slot hensuBase + 6. The bases stay
				// 0 unless selSys is 0 and the selJyu / scr_hensu condition below holds.
				int itemBase = 0;
				int hensuBase = 0;
				chrIdx = app.scr_hensu[269 + app.show_chr];
				if (app.selMnu == 0)
				{
					chrIdx = (int)this.item_dat_tbl[app.selGrp][1];
				}
				if (app.selJyu != 1 || (app.scr_hensu[gameSystem.KEY_DIR_7] < 140 && app.scr_hensu[667] == 0))
				{
					if (app.selSys == 0)
					{
						if (app.selEqu == 0)
						{
							itemBase = (int)this.jyukurendo_hen_tbl[chrIdx][2];
							hensuBase = (int)this.jyukurendo_hen_tbl[chrIdx][0];
						}
						else
						{
							itemBase = 144;
							hensuBase = 919 + chrIdx * gameSystem.KEY_DIR_ANA_ALL3;
						}
					}
				}
				int itemNo = (int)list[idx];
				if (app.selSys == 0)
				{
					// In the progress slot, -1 means not obtained and shows the unknown label,
					// 9999 shows the max label, and any other value is drawn as a gauge.
					if ((int)app.scr_hensu[hensuBase + (itemNo - itemBase)] != -1)
					{
						this.drawString_sub(app, draw_str_tbl[itemNo], drawX + gameSystem.KEY_DIR_28, drawY + 11, strFlg);
						if ((int)app.scr_hensu[hensuBase + (itemNo - itemBase)] != 9999)
						{
							this.jyukuren_gauge_draw(app, (int)app.scr_hensu[hensuBase + (itemNo - itemBase)], drawX + 131 - 2, drawY + gameSystem.KEY_DIR_MENU, 70, 0);
						}
						else
						{
							this.__setColor(app, 16776960);
							this.setHutiColor(app, 0);
							if (gameSystem.japan)
							{
								this.drawString_sub(app, "愛着度最大", drawX + 131, drawY + gameSystem.KEY_DIR_29, 5);
							}
							else
							{
								this.drawString_sub(app, "Level max", drawX + 131, drawY + gameSystem.KEY_DIR_29, 5);
							}
						}
					}
					else
					{
						if (gameSystem.japan)
						{
							this.drawString_sub(app, "？？？？？？？？", drawX + gameSystem.KEY_DIR_29, drawY + 11, strFlg);
						}
						else
						{
							this.drawString_sub(app, "???", drawX + gameSystem.KEY_DIR_29, drawY + 11, strFlg);
						}
						this.__setColor(app, 16777215);
						this.setHutiColor(app, 0);
						if (itemNo < 144)
						{
							if (gameSystem.japan)
							{
								this.drawString_sub(app, "未獲得武器", drawX + 131, drawY + gameSystem.KEY_DIR_29, 5);
							}
							else
							{
								this.drawString_sub(app, "Unknown", drawX + 131, drawY + gameSystem.KEY_DIR_29, 5);
							}
						}
						else if (gameSystem.japan)
						{
							this.drawString_sub(app, "未獲得防具", drawX + 131, drawY + gameSystem.KEY_DIR_29, 5);
						}
						else
						{
							this.drawString_sub(app, "Unknown", drawX + 131, drawY + gameSystem.KEY_DIR_29, 5);
						}
					}
					// Icon 200 marks the item stored at scr_hensu[330 + chrIdx] or [334 + chrIdx].
					// Otherwise slot 0 uses the item's own icon and other slots use 191.
					if (app.scr_hensu[330 + chrIdx] == itemNo || app.scr_hensu[334 + chrIdx] == itemNo)
					{
						this.draw_ptn(app, 200, drawX + 10, drawY + 10);
					}
					else if (app.selEqu == 0)
					{
						this.draw_ptn(app, 187 + (int)this.item_dat_tbl[itemNo][1], drawX + 10, drawY + 10);
					}
					else
					{
						this.draw_ptn(app, 191, drawX + 10, drawY + 10);
					}
				}
				else
				{
					// selSys nonzero lists skills. Ids of 0 or more are named skills. Negative
					// entries are locked slots that show a name and unlock cost when their bit at
					// scr_hensu 1127 is set, and the unknown label otherwise.
					string text2 = string.Empty;
					int skillShown = 0;
					if (itemNo >= 0)
					{
						// The color before the fast_skl_on_chk dimming is restored after the cost
						// is drawn, so later text on the row uses it.
						int saveCol = now_col;
						if (idx != now_sel && this.fast_skl_on_chk(app, chrIdx, app.selGrp, itemNo) == 0)
						{
							this.__setColor(app, 11141019);
						}
						skillShown = 1;
						if (gameSystem.japan)
						{
							this.drawString_sub(app, gameSystem.skill_name_tbl[itemNo], drawX + gameSystem.KEY_DIR_28, drawY + 11, strFlg);
						}
						else
						{
							this.drawString_sub(app, gameSystem.e_skill_name_tbl[itemNo], drawX + gameSystem.KEY_DIR_28, drawY + 11, strFlg);
						}
						if (app.selJyu != 1)
						{
							this.draw_ptn(app, 186, drawX + 197, drawY + gameSystem.KEY_DIR_SC_DN);
							this.draw_kazu(app, this.ace_shouhi_sp_get(app, app.show_chr, (int)this.skill_data_tbl[(int)list[idx]][0], (int)list[idx]), 1, drawX + 242, drawY + gameSystem.KEY_DIR_30);
						}
						this.__setColor(app, saveCol);
					}
					else if (this.sint_bit_get(app, app.scr_hensu, 1127, 8, chrIdx * gameSystem.KEY_DIR_10 + idx + 1) != 0)
					{
						skillShown = 1;
						this.__setColor(app, 11842740);
						if (idx == now_sel && app.selGrp != 0)
						{
							this.__setColor(app, 5526612);
						}
						if (gameSystem.japan)
						{
							this._drawString(gameSystem.skill_name_tbl[chrIdx * gameSystem.KEY_DIR_10 + idx], drawX + gameSystem.KEY_DIR_28, drawY + 11);
						}
						else
						{
							this._drawString(gameSystem.e_skill_name_tbl[chrIdx * gameSystem.KEY_DIR_10 + idx], drawX + gameSystem.KEY_DIR_28, drawY + 11);
						}
						// The cost shown is (idx + 1) * KEY_DIR_ANA_ALL. When neither unlock
						// condition holds, text2 stays empty and an empty string is drawn.
						if (app.scr_hensu[gameSystem.KEY_DIR_7] >= 140 || app.scr_hensu[667] != 0)
						{
							if (gameSystem.japan)
							{
								text2 = string.Format("{0}Pで使用可", idx * gameSystem.KEY_DIR_ANA_ALL + gameSystem.KEY_DIR_ANA_ALL);
							}
							else
							{
								text2 = string.Format("Can use at {0}P", idx * gameSystem.KEY_DIR_ANA_ALL + gameSystem.KEY_DIR_ANA_ALL);
							}
						}
						this.drawStringCenter(text2, drawX + 133, drawY + gameSystem.KEY_DIR_26);
					}
					else if (gameSystem.japan)
					{
						this.drawString_sub(app, "？？？？？？？？", drawX + gameSystem.KEY_DIR_28, drawY + 11, strFlg);
					}
					else
					{
						this.drawString_sub(app, "???", drawX + gameSystem.KEY_DIR_28, drawY + 11, strFlg);
					}
					// For rows below scr_hensu[689 + selGrp - KEY_DIR_ANA_ALL3] / KEY_DIR_ANA_ALL,
					// a switch state is shown; for example, a quotient of 3 covers rows 0 to 2. A
					// set bit at scr_hensu 400 shows Off. Later rows show the cost needed to set
					// them.
					if (app.selJyu == 1 && (app.scr_hensu[gameSystem.KEY_DIR_7] >= 140 || app.scr_hensu[667] != 0) && skillShown != 0)
					{
						if (list[idx] >= 0 && app.scr_hensu[689 + (app.selGrp - gameSystem.KEY_DIR_ANA_ALL3)] / gameSystem.KEY_DIR_ANA_ALL > idx)
						{
							if (this.sint_bit_get(app, app.scr_hensu, 400, 8, (int)(list[idx] + 1)) != 0)
							{
								if (gameSystem.japan)
								{
									this.drawString_sub(app, "ＯＦＦ", drawX + 133, drawY + gameSystem.KEY_DIR_26, strFlg | 1);
								}
								else
								{
									this.drawString_sub(app, "Off", drawX + 133, drawY + gameSystem.KEY_DIR_26, strFlg | 1);
								}
							}
							else if (gameSystem.japan)
							{
								this.drawString_sub(app, "Ｏ\u3000Ｎ", drawX + 133, drawY + gameSystem.KEY_DIR_26, strFlg | 1);
							}
							else
							{
								this.drawString_sub(app, "On", drawX + 133, drawY + gameSystem.KEY_DIR_26, strFlg | 1);
							}
						}
						else
						{
							this.__setColor(app, 11842740);
							if (idx == now_sel && app.selGrp != 0)
							{
								this.__setColor(app, 5526612);
							}
							if (gameSystem.japan)
							{
								text2 = string.Format("{0}Pで設定可", idx * gameSystem.KEY_DIR_ANA_ALL + gameSystem.KEY_DIR_ANA_ALL);
							}
							else
							{
								text2 = string.Format("Can set at {0}P", idx * gameSystem.KEY_DIR_ANA_ALL + gameSystem.KEY_DIR_ANA_ALL);
							}
							this.drawStringCenter(text2, drawX + 133, drawY + gameSystem.KEY_DIR_26);
						}
					}
					this.draw_ptn(app, 187 + chrIdx, drawX + 10, drawY + 10);
				}
			}
			else if (draw_type == 4)
			{
				string text3;
				// The quest number is idx + 1 as two digits; for example, idx 6 gives "Mq.07", or
				// "Sq.07" when show_quest is nonzero. Both languages use the same format.
				if (app.show_quest == 0)
				{
					if (gameSystem.japan)
					{
						text3 = string.Format("Mq.{0}{1}", (idx + 1) / 10, (idx + 1) % 10);
					}
					else
					{
						text3 = string.Format("Mq.{0}{1}", (idx + 1) / 10, (idx + 1) % 10);
					}
				}
				else if (gameSystem.japan)
				{
					text3 = string.Format("Sq.{0}{1}", (idx + 1) / 10, (idx + 1) % 10);
				}
				else
				{
					text3 = string.Format("Sq.{0}{1}", (idx + 1) / 10, (idx + 1) % 10);
				}
				this.drawString_sub(app, text3, drawX + gameSystem.KEY_DIR_0, drawY + 9, strFlg);
				// quest_narabi_tbl holds 75 entries per show_quest value. The quest's scr_flg[400
				// + n] state is 0 for unknown, 1 for current, 2 for resolved, and any other value
				// for available again.
				int questNo = (int)this.quest_narabi_tbl[idx + app.show_quest * 75];
				if (app.scr_flg[400 + questNo] == 0)
				{
					if (gameSystem.japan)
					{
						this.drawString_sub(app, "？？？？？？？？？", drawX + 14, drawY + gameSystem.KEY_DIR_28, strFlg);
					}
					else
					{
						this.drawString_sub(app, "???", drawX + 14, drawY + gameSystem.KEY_DIR_28, strFlg);
					}
				}
				else if (app.scr_flg[400 + questNo] != 0)
				{
					this.drawString_sub(app, this.get_pname_chg(app, draw_str_tbl[questNo]), drawX + 14, drawY + gameSystem.KEY_DIR_28, strFlg);
					if (app.scr_flg[400 + questNo] == 1)
					{
						this.__setColor(app, 16776960);
						if (gameSystem.japan)
						{
							this.drawString_sub(app, "遂行中", drawX + 182, drawY + 9, strFlg);
						}
						else
						{
							this.drawString_sub(app, "Current", drawX + 182, drawY + 9, strFlg);
						}
					}
					else if (app.scr_flg[400 + questNo] == 2)
					{
						this.__setColor(app, 10066329);
						if (gameSystem.japan)
						{
							this.drawString_sub(app, "解決済", drawX + 182, drawY + 9, strFlg);
						}
						else
						{
							this.drawString_sub(app, "Resolved", drawX + 182, drawY + 9, strFlg);
						}
					}
					else
					{
						this.__setColor(app, 65535);
						if (gameSystem.japan)
						{
							this.drawString_sub(app, "再受可", drawX + 182, drawY + 9, strFlg);
						}
						else
						{
							this.drawString_sub(app, "Available", drawX + 182, drawY + 9, strFlg);
						}
					}
				}
			}
			else if (draw_type == 7)
			{
				// Shop row: queued count, then the price with a mode-dependent pattern, or a minus
				// mark when the price is negative. Ids from KEY_DIR_ANA_ALL3 up to 264 show two
				// held counts, and other ids show one.
				this.draw_kazu(app, app.shop_buy_num_list[idx], 1, drawX + 150, drawY + gameSystem.KEY_DIR_29);
				if (app.shop_price_list[idx] >= 0)
				{
					this.draw_kazu(app, app.shop_price_list[idx], 1, drawX + 216, drawY + gameSystem.KEY_DIR_29);
					if (app.shop_mode == 2)
					{
						this.draw_ptn(app, 320, drawX + 216 + gameSystem.KEY_DIR_0, drawY + gameSystem.KEY_DIR_29 + 2);
					}
					else
					{
						this.draw_ptn(app, 270, drawX + 216 + gameSystem.KEY_DIR_0, drawY + gameSystem.KEY_DIR_29 + 4);
					}
				}
				else
				{
					this.minus_draw(app, drawX + 216, drawY + gameSystem.KEY_DIR_29, 5, 0, 1);
				}
				if (list[idx] < gameSystem.KEY_DIR_ANA_ALL3 || (int)list[idx] >= 265)
				{
					this.draw_kazu(app, this.get_have_item_num(app, (int)list[idx], 0), 1, drawX + 113, drawY + gameSystem.KEY_DIR_29);
				}
				else
				{
					this.draw_kazu(app, this.get_have_item_num(app, (int)list[idx], 0), 1, drawX + 113, drawY + gameSystem.KEY_DIR_29);
					this.draw_ptn_size(app, gameSystem.KEY_DIR_MOVE, drawX + 113 - gameSystem.KEY_DIR_7 + 2, drawY + gameSystem.KEY_DIR_29, 92);
					this.draw_kazu(app, this.get_have_item_num(app, (int)list[idx], 1), 1, drawX + 113 - gameSystem.KEY_DIR_17 + 2, drawY + gameSystem.KEY_DIR_29);
				}
				this.draw_ptn(app, this.item_icon_ptn_get(app, (int)list[idx]), drawX + 10, drawY + 10);
			}
			else if (draw_type == 8)
			{
				// get_wep_jyukuren is called once per use. A result of 0 or less dims the row, and
				// its cursor check uses app.itemIdx rather than now_sel. -1 draws no gauge, and
				// 9999 draws the max label.
				chrIdx = app.scr_hensu[269 + app.show_chr];
				if (list[idx] != 9999)
				{
					if (this.get_wep_jyukuren(app, (int)list[idx]) <= 0)
					{
						strFlg = 0;
						this.__setColor(app, 11842740);
						if (idx == app.itemIdx && app.selGrp != 0)
						{
							this.__setColor(app, 5526612);
						}
					}
					if (this.get_wep_jyukuren(app, (int)list[idx]) != -1)
					{
						if (this.get_wep_jyukuren(app, (int)list[idx]) != 9999)
						{
							this.jyukuren_gauge_draw(app, this.get_wep_jyukuren(app, (int)list[idx]), drawX + 131 - 2, drawY + gameSystem.KEY_DIR_MENU, 70, 0);
						}
						else
						{
							this.__setColor(app, 16776960);
							this.setHutiColor(app, 0);
							if (gameSystem.japan)
							{
								this.drawString_sub(app, "愛着度最大", drawX + 131, drawY + gameSystem.KEY_DIR_MENU, 5);
							}
							else
							{
								this.drawString_sub(app, "Level max", drawX + 131, drawY + gameSystem.KEY_DIR_MENU, 5);
							}
						}
					}
					this.draw_ptn(app, 187 + chrIdx, drawX + 10, drawY + 10);
				}
			}
			else if (draw_type == 9)
			{
				// stockNum keeps the reductions from the dimming step. The side of the 200
				// boundary picks pattern 193 or 273.
				this.draw_kazu(app, stockNum, 1, drawX + 242, drawY + gameSystem.KEY_DIR_30);
				this.draw_ptn(app, 192, drawX + 10, drawY + 10);
				if ((int)list[idx] < 200)
				{
					this.draw_ptn(app, 193, drawX + 169, drawY + gameSystem.KEY_DIR_26);
				}
				else
				{
					this.draw_ptn(app, 273, drawX + 169, drawY + gameSystem.KEY_DIR_26);
				}
			}
			else if (draw_type == 11)
			{
				// Draws the price from kakin_item_para column 0 and the icon pattern from column
				// 1, indexed by the entry value.
				this.draw_kazu(app, (int)this.kakin_item_para[(int)list[idx]][0], 1, drawX + gameSystem.SYS_KEY_BUTTON_OFF, drawY + 11 + 4);
				this.draw_ptn(app, (int)this.kakin_item_para[(int)list[idx]][1], drawX - gameSystem.KEY_DIR_ANA_ALL2, drawY + 11 - 2);
			}
			idx++;
		}
		if (dragMode != 0)
		{
			this.setClipPop();
			this.clip_enable_flg = clipFlg;
		}
		// item_list_ctrl reads this value to choose how taps behave, so it reflects the most
		// recent list drawn.
		app.now_item_list_draw_mode = draw_type;
	}

	/// <summary>
	/// Returns the new selection. A tap reported by drag_button_ctrl, or a shortcut key, moves the
	/// cursor to sel_sta plus that offset with a sound. For modes 0, 1, 3, 7, 9 and 11 a tap on the
	/// already selected row, or on a row at or past chk_key_max, does not move the cursor; a repeat
	/// tap fires select. Other modes move and select in one tap.
	/// </summary>
	private int item_list_ctrl(gameSystem.GameLib app, int now_sel, int sel_sta, int chk_key_str, int chk_key_max)
	{
		int dragIdx = this.drag_button_ctrl(0, ref app.itemIdxSta, ref app.itemIdx, false);
		if (dragIdx != -1)
		{
			int selIdx = sel_sta + dragIdx;
			if (app.now_item_list_draw_mode == 0 || app.now_item_list_draw_mode == 1 || app.now_item_list_draw_mode == 3 || app.now_item_list_draw_mode == 9 || app.now_item_list_draw_mode == 11 || app.now_item_list_draw_mode == 7)
			{
				if (dragIdx < chk_key_max)
				{
					if (now_sel != selIdx)
					{
						this.snd_req_sub(app, gameSystem.KEY_DIR_3, 1);
						now_sel = selIdx;
					}
					else
					{
						app.joyTrg |= gameSystem._KEY_DIR_SELECT;
					}
				}
			}
			else
			{
				this.snd_req_sub(app, gameSystem.KEY_DIR_3, 1);
				now_sel = selIdx;
				app.joyTrg |= gameSystem._KEY_DIR_SELECT;
			}
			return now_sel;
		}
		// Without a tap, the selection follows app.itemIdx, which drag_button_ctrl can change
		// through ref.
		if (now_sel != app.itemIdx)
		{
			now_sel = app.itemIdx;
		}
		// Shortcut keys are skipped while joyCnt has any bit of mask 1225. Only the first matching
		// key is handled: it moves the cursor, or sets select if it is already there.
		for (int i = 0; i < chk_key_max; i++)
		{
			if ((app.joyCnt & 1225L) == 0L && (app.joyTrg & this.key_def_tbl[chk_key_str + i]) != 0L)
			{
				int keyIdx = this.get_sc_key_idx(app.joyTrg & this.key_def_tbl[chk_key_str + i]) - chk_key_str;
				if (now_sel != sel_sta + keyIdx)
				{
					this.snd_req_sub(app, gameSystem.KEY_DIR_3, 1);
					now_sel = sel_sta + keyIdx;
					break;
				}
				app.joyTrg |= gameSystem._KEY_DIR_SELECT;
				break;
			}
		}
		return now_sel;
	}

	/// <summary>
	/// Clears map_rewrite_flg, then runs the pending cockpit redraw bits. A full-screen fill
	/// follows if scr_flg[59] asks for one. Effects, the map name and top messages are drawn last,
	/// on top.
	/// </summary>
	private void cock_disp(gameSystem.GameLib app)
	{
		if (app.map_rewrite_flg != 0)
		{
			app.map_rewrite_flg = 0;
		}
		// app.cptDrw is cleared before cock_wrt so any bits it sets during the call survive.
		// Afterwards only the bits cock_wrt did not report as written are kept; for example,
		// pending 0b101 with 0b001 written leaves 0b100.
		int cptDrw = app.cptDrw;
		app.cptDrw = 0;
		int written = this.cock_wrt(app, cptDrw);
		app.cptDrw |= (cptDrw & ~written);
		// Values 1 and 3 fill the whole display, and 5 and 6 leave the bottom 116 pixels. 1 and 5
		// use one color and 3 and 6 another. Other nonzero values only set the color.
		if (app.scr_flg[59] != 0)
		{
			this.__setColor(app, 0);
			if (app.scr_flg[59] == 1 || app.scr_flg[59] == 5)
			{
				if (app.scr_flg[59] == 5)
				{
					this._fillRect(0, 0, gameSystem.game_disp_width, gameSystem.game_disp_height - 116);
				}
				else
				{
					this._fillRect(0, 0, gameSystem.game_disp_width, gameSystem.game_disp_height);
				}
			}
			else if (app.scr_flg[59] == 3 || app.scr_flg[59] == 6)
			{
				this.__setColor(app, 16777215);
				if (app.scr_flg[59] == 6)
				{
					this._fillRect(0, 0, gameSystem.game_disp_width, gameSystem.game_disp_height - 116);
				}
				else
				{
					this._fillRect(0, 0, gameSystem.game_disp_width, gameSystem.game_disp_height);
				}
			}
		}
		// Effects are skipped when bit 128 of efe_draw_flg is set.
		if (app.efe_draw_flg != 0 && (app.efe_draw_flg & 128) == 0)
		{
			this.efe_draw(app);
		}
		this.map_name_ctrl(app);
		if (app.top_msg_tbl_cnt > 0)
		{
			this.top_msg_draw(app);
		}
	}
}
