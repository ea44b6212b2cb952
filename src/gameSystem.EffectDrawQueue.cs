public partial class gameSystem
{
/// <summary>
/// Scans the current buffer's effect command data forward from idx and returns 1 when it reaches a
/// command whose high byte is one of four end markers and the animation index at that position is
/// not 255. It returns 0 otherwise. idx must already be within the data, because the first element
/// is read before any bound check.
/// </summary>
private int efe_end_pat_chk(int idx)
{
	int data_idx = 0;
	int my_end = 0;
	int ret = 0;
	data_idx = idx;
	while (true)
	{
		{
			var dg_ret = ply_efe_data[efe_buff_data_efe_file_no[now_buff_no]][efe_buff_data_efe_no[now_buff_no]][data_idx];
			// Only the high byte is compared. The low byte of the command is ignored here.
			if ((dg_ret & 0xff00) == SYS_KEY_BUTTON_ON || (dg_ret & 0xff00) == 0x0600 || ((dg_ret & 0xff00) == 0x1200) || ((dg_ret & 0xff00) == SYS_KEY_BUTTON_OFF))
			{
				my_end++;
				break;
			}
		}
		data_idx++;
		// When no marker is found, data_idx ends equal to the data size. my_end stays 0, so the
		// efe_ani_idx lookup below is skipped by short-circuit evaluation.
		if (data_idx >= ply_efe_size[efe_buff_data_efe_file_no[now_buff_no]][efe_buff_data_efe_no[now_buff_no]])
		{
			break;
		}
	}
	if (my_end != 0 && (efe_ani_idx[now_buff_no][data_idx] & 0xff) != 255)
	{
		ret = 1;
		return ret;
	}
	return ret;
}
/// <summary>
/// Keeps the low byte of each channel and packs them as 0xRRGGBB. For example, (1, 2, 3) gives
/// 0x010203, and 0x1FF for red contributes only 0xFF.
/// </summary>
private int PackRgb(int r, int g, int b)
{
	return ((r & 0xff) << 16 | (g & 0xff) << 8 | (b & 0xff));
}
/// <summary>
/// Stores in spr_turn_x and spr_turn_y the offset reached by moving dis units at angle ang, scaled
/// by efe_rol_ani_scale.
/// </summary>
private void spr_turn(int dis, int ang)
{
	long scale = efe_rol_ani_scale;
	// The product is formed in long because scale is long, so it cannot overflow int before the
	// shift and the division by _KEY_DIR_3. The final short cast truncates the result.
	spr_turn_x = (short)((cos_get((short)ang) * dis * scale >> KEY_DIR_MOVE) / _KEY_DIR_3);
	spr_turn_y = (short)((sin_get((short)ang) * dis * scale >> KEY_DIR_MOVE) / _KEY_DIR_3);
}
/// <summary>
/// Rotates pos in place about (cx, cy). The direction is mirrored according to the signs of pmx and
/// pmy.
/// </summary>
private void spr_rotate(int rt, int cx, int cy, int[] pos)
{
	// These empty loops reduce rt into 0..359. For example, 725 becomes 5 and -30 becomes 330.
	for (; rt >= 360; rt -= 360)
	{
	}
	for (; rt < 0; rt += 360)
	{
	}
	// The angle is kept when exactly one of pmx and pmy is negative. It is negated when both are
	// negative or both are non-negative. A negated value of -1..-359 is wrapped once more by
	// sin_get.
	if (pmy >= 0)
	{
		if (pmx < 0)
		{
			rt = rt;
		}
		else
		{
			rt = -rt;
		}
	}
	else if (pmx >= 0)
	{
		rt = rt;
	}
	else
	{
		rt = -rt;
	}
	int ss = sin_get(rt);
	int cc = cos_get(rt);
	int tx = pos[0] - cx;
	int ty = pos[1] - cy;
	// Each product is divided by _KEY_DIR_3 separately, so truncation happens per term rather than
	// once on the sum.
	pos[0] = (int)(tx * cc / _KEY_DIR_3 - ty * ss / _KEY_DIR_3 + cx);
	pos[1] = (int)(tx * ss / _KEY_DIR_3 + ty * cc / _KEY_DIR_3 + cy);
}
/// <summary>
/// Performs the same rotation as spr_rotate, but without normalising or mirroring the angle.
/// Callers must pass an angle that a single 360 wrap in sin_get can bring into 0..359, as
/// draw_line_3d does.
/// </summary>
private void spr_rotate2(int rt, int cx, int cy, int[] pos)
{
	int ss = sin_get(rt);
	int cc = cos_get(rt);
	int tx = pos[0] - cx;
	int ty = pos[1] - cy;
	pos[0] = (int)(tx * cc / _KEY_DIR_3 - ty * ss / _KEY_DIR_3 + cx);
	pos[1] = (int)(tx * ss / _KEY_DIR_3 + ty * cc / _KEY_DIR_3 + cy);
}
/// <summary>
/// Adds ux and uy to pos, subtracting instead on each axis whose pmx or pmy is negative.
/// </summary>
private void set_mov_xy(int[] pos, int ux, int uy)
{
	if (pmx < 0)
	{
		pos[0] -= ux;
	}
	else
	{
		pos[0] += ux;
	}
	if (pmy < 0)
	{
		pos[1] -= uy;
	}
	else
	{
		pos[1] += uy;
	}
}
/// <summary>
/// Clears the effect camera state and the effect counter before dispatching a request. It returns
/// the result of the last effect request made.
/// </summary>
private int effect_request(int efe_no, int x, int y, int mode, int wait)
{
	efe_cam_idx = -1;
	efe_cam_time = 2;
	efe_cam_idx_off_flg = false;
	effect_data_num = 0;
	// Numbers from 325 upward select a row of the link table in ani_link_req. Lower numbers
	// request one effect directly, which leaves effect_data_num at 1.
	if (efe_no >= 325)
	{
		return ani_link_req(efe_no, x, y, mode, wait);
	}
	effect_data_num++;
	return efe_req(0, efe_no, x, y, mode, wait, 0);
}
/// <summary>
/// Flushes all 100 draw request slots for the given mode and depth limit. The position and cut
/// doubling flags are cleared during the flush and restored afterwards.
/// </summary>
private void draw_req_effect(int mode, int z_mode)
{
	int i = 0;
	int tpos = draw_pos_bai_flg;
	int tcut = draw_cut_bai_flg;
	draw_pos_bai_flg = 0;
	draw_cut_bai_flg = 0;
	// The slots are visited in index order, so that order is the drawing order among the queued
	// shapes.
	for (i = 0; i < 100; i++)
	{
		draw_req_effect_sub(mode, z_mode, i);
	}
	draw_counter = 0;
	draw_pos_bai_flg = tpos;
	draw_cut_bai_flg = tcut;
}
/// <summary>
/// Each req_chk_buff row holds a type (0 image, 1 rectangle, 2 line group, 3 circle) and an index
/// into that type's data table. A shape is drawn only when its mode field is at most mode and its z
/// is below z_mode. Drawing it clears its data row, and clears the slot only when something was
/// drawn. A slot that does not pass the filter stays queued for a later call.
/// </summary>
private void draw_req_effect_sub(int mode, int z_mode, int idx)
{
	int i = 0;
	int sta_idx = 0;
	int li_num = 0;
	int lix1 = 0;
	int kado_flg = 0;
	i = idx;
	if (req_chk_buff[i][0] != -1)
	{
		if (req_chk_buff[i][0] == 0)
		{
			sta_idx = req_chk_buff[i][1];
			// For images, field 4 is compared with mode and field 3 is the depth.
			if (img_req_data[sta_idx][0] != -1 && img_req_data[sta_idx][4] <= mode && img_req_data[sta_idx][3] < z_mode)
			{
				drawTex3D_old(Globals.GlobalState.game_system.gameLibWork, img_req_data[sta_idx][0], img_req_data[sta_idx][1], img_req_data[sta_idx][2], img_req_data[sta_idx][3], img_req_data[sta_idx][4], img_req_data[sta_idx][5], img_req_data[sta_idx][6], img_req_data[sta_idx][7], efe_pri);
				request_img_data_clear(img_req_data, sta_idx, 100, 8);
				lix1 = 1;
			}
		}
		else if (req_chk_buff[i][0] == 1)
		{
			sta_idx = req_chk_buff[i][1];
			if (si_req_data[sta_idx][8] != -1 && si_req_data[sta_idx][9] <= mode && si_req_data[sta_idx][7] < z_mode)
			{
				// A width of exactly 240 ignores position and scale and draws a display-sized
				// rectangle at the origin. draw_sikaku_3d doubles the half-width and half-height
				// passed here.
				if (si_req_data[sta_idx][0] == 240)
				{
					kado_flg = 1;
				}
				if (kado_flg != 0)
				{
					draw_sikaku_3d(0, 0, si_req_data[sta_idx][7], game_disp_width / 2, game_disp_height / 2, (si_req_data[sta_idx][2] & 0xffff) << 16 | (si_req_data[sta_idx][3] & 0xffff) << 8 | si_req_data[sta_idx][4] & 0xffff, si_req_data[sta_idx][8], si_req_data[sta_idx][9], si_req_data[sta_idx][11]);
					kado_flg = 0;
				}
				else
				{
					// Field 10 is a percent scale, and the x shift keeps the centre fixed once
					// draw_sikaku_3d doubles the width. For example, w=100 at 50% gives x+50 and
					// width 50 (100 after doubling), so the centre stays at x+100 as for the
					// unscaled 200.
					draw_sikaku_3d(si_req_data[sta_idx][5] +((si_req_data[sta_idx][0] >> 1) - (si_req_data[sta_idx][0] >> 1) * si_req_data[sta_idx][10] / 100) * 2 + ScreenOffsetX, si_req_data[sta_idx][6] +((si_req_data[sta_idx][1] >> 1) - (si_req_data[sta_idx][1] >> 1) * si_req_data[sta_idx][10] / 100) * 2, si_req_data[sta_idx][7], si_req_data[sta_idx][0] * si_req_data[sta_idx][10] / 100, si_req_data[sta_idx][1] * si_req_data[sta_idx][10] / 100, (si_req_data[sta_idx][2] & 0xffff) << 16 | (si_req_data[sta_idx][3] & 0xffff) << 8 | si_req_data[sta_idx][4] & 0xffff, si_req_data[sta_idx][8], si_req_data[sta_idx][9], si_req_data[sta_idx][11]);
				}
				request_img_data_clear(si_req_data, sta_idx, USER_KEY_BUTTON_MAX, KEY_DIR_MOVE);
				lix1 = 1;
			}
		}
		else if (req_chk_buff[i][0] == 2)
		{
			// For a line group, li_chk_buff lists up to 100 line indices and li_other_data holds
			// the shared settings. Those settings are colour (0..2), a field compared with mode
			// and passed as alpha (3), percent scale (4) and angle (5).
			li_num = req_chk_buff[i][1];
			sta_idx = 0;
			for (; sta_idx < 100; sta_idx++)
			{
				if (li_chk_buff[li_num][sta_idx] != -1 && li_req_data[li_chk_buff[li_num][sta_idx]][0] != -1 && li_other_data[li_num][3] <= mode && li_req_data[li_chk_buff[li_num][sta_idx]][4] < z_mode)
				{
					// The subtraction binds before the shift, so le is half of x2-x1. Both ends
					// move toward the midpoint by the scale. For example, x 0..100 at 50% becomes
					// 25..75.
					int le = li_req_data[li_chk_buff[li_num][sta_idx]][2] - li_req_data[li_chk_buff[li_num][sta_idx]][0] >> 1;
					int lu = li_req_data[li_chk_buff[li_num][sta_idx]][3] - li_req_data[li_chk_buff[li_num][sta_idx]][1] >> 1;
					draw_line_3d(li_req_data[li_chk_buff[li_num][sta_idx]][0] + le - le * li_other_data[li_num][4] / 100 + ScreenOffsetX, li_req_data[li_chk_buff[li_num][sta_idx]][1] + lu - lu * li_other_data[li_num][4] / 100, li_req_data[li_chk_buff[li_num][sta_idx]][2] - le + le * li_other_data[li_num][4] / 100 + ScreenOffsetX, li_req_data[li_chk_buff[li_num][sta_idx]][3] - lu + lu * li_other_data[li_num][4] / 100, li_req_data[li_chk_buff[li_num][sta_idx]][4], (li_other_data[li_num][0] & 0xffff) << 16 | (li_other_data[li_num][1] & 0xffff) << 8 | li_other_data[li_num][2] & 0xffff, li_other_data[li_num][3], li_other_data[li_num][5]);
					request_img_data_clear(li_req_data, li_chk_buff[li_num][sta_idx], 100, 5);
					lix1 = 1;
				}
			}
			// The whole index list of the group is cleared once any one of its lines has been
			// drawn. li_other_data is left as it is.
			if (lix1 != 0)
			{
				request_img_data_clear(li_chk_buff, li_num, 90, 100);
			}
		}
		else if (req_chk_buff[i][0] == 3)
		{
			{
				sta_idx = req_chk_buff[i][1];
				// For circles, fields 0 and 1 are radii scaled by the percent in field 10. Fields
				// 2 and 3 are the centre, 4 the depth, 5 the fill flag, 6..8 the colour and 9 both
				// the mode filter and the alpha.
				if (en_req_data[sta_idx][5] != -1 && en_req_data[sta_idx][9] <= mode && en_req_data[sta_idx][4] < z_mode)
				{
					draw_circle_3d(en_req_data[sta_idx][0] * en_req_data[sta_idx][10] / 100, en_req_data[sta_idx][1] * en_req_data[sta_idx][10] / 100, en_req_data[sta_idx][2] + ScreenOffsetX, en_req_data[sta_idx][3], en_req_data[sta_idx][4], (en_req_data[sta_idx][6] & 0xffff) << 16 | (en_req_data[sta_idx][7] & 0xffff) << 8 | en_req_data[sta_idx][8] & 0xffff, en_req_data[sta_idx][5], en_req_data[sta_idx][9]);
					request_img_data_clear(en_req_data, sta_idx, KEY_DIR_17, 11);
					lix1 = 1;
				}
			}
		}
		if (lix1 != 0)
		{
			request_img_data_clear(req_chk_buff, i, 100, 2);
		}
		lix1 = 0;
	}
}
/// <summary>
/// Marks every row of every request table as empty (-1). The sizes match those used when single
/// rows are cleared in draw_req_effect_sub.
/// </summary>
private void request_data_reset()
{
	request_img_data_clear(img_req_data, -1, 100, 8);
	request_img_data_clear(si_req_data, -1, USER_KEY_BUTTON_MAX, KEY_DIR_MOVE);
	request_img_data_clear(req_chk_buff, -1, 100, 2);
	request_img_data_clear(li_req_data, -1, 100, 5);
	request_img_data_clear(li_chk_buff, -1, 90, 100);
	request_img_data_clear(li_other_data, -1, 90, 6);
	request_img_data_clear(en_req_data, -1, KEY_DIR_17, 11);
}
/// <summary>
/// An idx of -1 clears the first data_max fields of rows 0..req_max-1. Any other idx clears only
/// that row. Empty slots are recognised elsewhere by -1 in their key field.
/// </summary>
private void request_img_data_clear(short[][] req_data, int idx, int req_max, int data_max)
{
	int i = 0;
	if (idx == -1)
	{
		for (i = 0; i < req_max; i++)
		{
			for (int j = 0; j < data_max; j++)
			{
				req_data[i][j] = -1;
			}
		}
	}
	else
	{
		for (i = 0; i < data_max; i++)
		{
			req_data[idx][i] = -1;
		}
	}
}
private void draw_sikaku_3d(int x, int y, int z, int w, int h, int color, int nflg, int alpha, int ang)
{
	// Only the size is doubled here; x and y are used as given.
	w *= 2;
	h *= 2;
	// Alpha 2 and 3 select blend modes 1 and 2. Any other nonzero alpha uses the half primitives
	// with whatever alpha_mode is already set, which is normally 0 because every draw helper
	// resets it.
	if (alpha == 2)
	{
		alpha_mode = 1;
	}
	else if (alpha == 3)
	{
		alpha_mode = 2;
	}
	if (nflg != 0)
	{
		if (alpha != 0)
		{
			fillRectHalfAng(x, y, z, w, h, color, ang);
			draw_3d_flg = true;
		}
		else
		{
			__setColor(Globals.GlobalState.game_system.gameLibWork, color);
			if (ang == 0)
			{
				// draw_3d_flg records that batched 3D primitives were issued. It is flushed and
				// cleared before a direct 2D call, and set again after each 3D-path call.
				if (draw_3d_flg)
				{
					i3d_flush();
					draw_3d_flg = false;
				}
				fillRect(x + sys_2d_ofs_x, y + sys_2d_ofs_y, w, h);
			}
			else
			{
				fillRectPolyAng(x, y, z, w, h, color, 0, ang);
				draw_3d_flg = true;
			}
		}
	}
	else if (alpha != 0)
	{
		drawRectHalf(x, y, z, w, h, color, ang);
		draw_3d_flg = true;
	}
	else
	{
		__setColor(Globals.GlobalState.game_system.gameLibWork, color);
		if (ang == 0)
		{
			if (draw_3d_flg)
			{
				i3d_flush();
				draw_3d_flg = false;
			}
			drawRect(x, y, w, h);
		}
		else
		{
			drawRectPolyAng(x, y, z, w, h, color, 0, ang);
			draw_3d_flg = true;
		}
	}
	// Resetting the blend mode here keeps a blended shape from affecting later draws.
	alpha_mode = 0;
}
/// <summary>
/// Doubles only the centre; the radii are passed unchanged. Otherwise it follows the same alpha and
/// flush rules as draw_sikaku_3d, always drawing a full 0..359 arc.
/// </summary>
private void draw_circle_3d(int rx, int ry, int cen_x, int cen_y, int z, int color, int nflg, int alpha)
{
	cen_x *= 2;
	cen_y *= 2;
	if (alpha == 2)
	{
		alpha_mode = 1;
	}
	else if (alpha == 3)
	{
		alpha_mode = 2;
	}
	if (nflg != 0)
	{
		if (alpha != 0)
		{
			fillCircleHalf(rx, ry, cen_x, cen_y, z, color, 0, 359);
			draw_3d_flg = true;
		}
		else
		{
			if (draw_3d_flg)
			{
				i3d_flush();
				draw_3d_flg = false;
			}
			__setColor(Globals.GlobalState.game_system.gameLibWork, color);
			_fillCircle(cen_x, cen_y, rx, ry);
		}
	}
	else if (alpha != 0)
	{
		drawCircleHalf(rx, ry, cen_x, cen_y, z, color, 0, 359);
		draw_3d_flg = true;
	}
	else
	{
		if (draw_3d_flg)
		{
			i3d_flush();
			draw_3d_flg = false;
		}
		__setColor(Globals.GlobalState.game_system.gameLibWork, color);
		_drawCircle(cen_x, cen_y, rx, ry);
	}
	alpha_mode = 0;
}
/// <summary>
/// Doubles position, size and corner radii together before choosing between the blended, filled and
/// outlined primitives.
/// </summary>
private void draw_kadomaru_3d(int w, int h, int rw, int rh, int x, int y, int z, int color, int nflg, int alpha)
{
	x *= 2;
	y *= 2;
	w *= 2;
	h *= 2;
	rw *= 2;
	rh *= 2;
	if (alpha == 2)
	{
		alpha_mode = 1;
	}
	else if (alpha == 3)
	{
		alpha_mode = 2;
	}
	if (nflg != 0)
	{
		if (alpha != 0)
		{
			fillRoundRectHalf(w, h, rw, rh, x, y, z, color);
			draw_3d_flg = true;
		}
		else
		{
			if (draw_3d_flg)
			{
				i3d_flush();
				draw_3d_flg = false;
			}
			__setColor(Globals.GlobalState.game_system.gameLibWork, color);
			fillRoundRect(x, y, w, h, rw, rh);
		}
	}
	else if (alpha != 0)
	{
		drawRoundRectHalf(w, h, rw, rh, x, y, z, color);
		draw_3d_flg = true;
	}
	else
	{
		if (draw_3d_flg)
		{
			i3d_flush();
			draw_3d_flg = false;
		}
		__setColor(Globals.GlobalState.game_system.gameLibWork, color);
		drawRoundRect(x, y, w, h, rw, rh);
	}
	alpha_mode = 0;
}
/// <summary>
/// Draws a line, optionally rotated about its own midpoint. Coordinates are not doubled here. An
/// angle of 0 skips the rotation.
/// </summary>
private void draw_line_3d(int x, int y, int x2, int y2, int z, int color, int alpha, int ang)
{
	int[] pos = new int[2];
	if (ang != 0)
	{
		// Normalising to 0..359 first meets the range that spr_rotate2 requires.
		for (; ang >= 360; ang -= 360)
		{
		}
		for (; ang < 0; ang += 360)
		{
		}
		int pox = x + (x2 - x >> 1);
		int poy = y + (y2 - y >> 1);
		pos[0] = x;
		pos[1] = y;
		spr_rotate2(ang, pox, poy, pos);
		x = pos[0];
		y = pos[1];
		pos[0] = x2;
		pos[1] = y2;
		spr_rotate2(ang, pox, poy, pos);
		x2 = pos[0];
		y2 = pos[1];
	}
	if (alpha == 2)
	{
		alpha_mode = 1;
	}
	else if (alpha == 3)
	{
		alpha_mode = 2;
	}
	if (alpha != 0)
	{
		drawLineHalf(x, y, x2, y2, z, color);
		draw_3d_flg = true;
	}
	else
	{
		if (draw_3d_flg)
		{
			i3d_flush();
			draw_3d_flg = false;
		}
		__setColor(Globals.GlobalState.game_system.gameLibWork, color);
		_drawLine(x, y, x2, y2);
	}
	alpha_mode = 0;
}
/// <summary>
/// Resets all running effects and then empties the draw request tables.
/// </summary>
private void effect_work_init()
{
	efe_all_reset(0, 0);
	request_data_reset();
}
/// <summary>
/// Records a (number, delay) pair in the first of 10 free slots. When all 10 slots are taken, the
/// pair is not recorded.
/// </summary>
private void one_draw_efe_no_set(int no, int wait)
{
	int i = 0;
	for (i = 0; i < 10; i++)
	{
		if (one_draw_efe_idx[i][0] == -1)
		{
			one_draw_efe_idx[i][0] = (short)no;
			one_draw_efe_idx[i][1] = (short)(wait);
			break;
		}
	}
}
/// <summary>
/// Returns 1 when the exact (number, delay) pair has been recorded, and 0 otherwise.
/// </summary>
private int one_draw_efe_chk(int no, int wait)
{
	int i = 0;
	int ret = 0;
	for (i = 0; i < 10; i++)
	{
		if (one_draw_efe_idx[i][0] == no && one_draw_efe_idx[i][1] == wait)
		{
			ret = 1;
			break;
		}
	}
	return ret;
}
/// <summary>
/// Expands a link animation into several effect requests with extra delays. It returns the result
/// of the last request made, or -1 if no request was made.
/// </summary>
private int ani_link_req(int ani_no, int x, int y, int mode, int wait)
{
	int i;
	int ret = -1;
	int efe_no;
	int t_x,
	 t_y;
	int[] pos = new int[2];
	// Each row holds pairs of effect number and delay, ended by -1 at an even position. A negative
	// effect number means the effect plays once per (number, delay) pair. For example, ani_no 325
	// selects row 0, which lists effect 3 with delay 0 and effect 4 with delay 1.
	short[][] link_tbl = new short[][]{new short[] {3, 0, 4, 1, -1}, new short[] {KEY_DIR_MOVE, 8, 11, 0, -1}, new short[] {KEY_DIR_2, 0, 14, 1, -1}, new short[] {KEY_DIR_5, 0, KEY_DIR_6, KEY_DIR_4, 9, KEY_DIR_17, -1}, new short[] {KEY_DIR_7, 0, KEY_DIR_8, 14, -1}, new short[] {KEY_DIR_9, 0, KEY_DIR_10, KEY_DIR_2, -1}, new short[] {-103, 0, 104, KEY_DIR_0, 9, KEY_DIR_11, -1}, new short[] {KEY_DIR_MOVE, 8, 105, 0, -1}, new short[] {KEY_DIR_2, 0, 246, 1, -1}, new short[] {106, 0, 107, KEY_DIR_5, -1}, new short[] {-109, 0, -110, 8, -21, KEY_DIR_9, -1}, new short[] {111, 0, 112, 8, 113, KEY_DIR_5, KEY_DIR_3, KEY_DIR_17, -1}, new short[] {114, 0, -1}, new short[] {KEY_DIR_2, 0, 148, 1, -1}, new short[] {116, 0, 117, 10, 118, KEY_DIR_17, 119, KEY_DIR_19, KEY_ALL_WORK_IDX, KEY_DIR_31, -1}, new short[] {122, KEY_DIR_MOVE, 121, 0, 123, KEY_DIR_MOVE, 149, KEY_DIR_13, -1}, new short[] {-124, 0, 221, 14, 9, KEY_DIR_11, -1}, new short[] {222, 0, 227, KEY_DIR_8, 228, KEY_DIR_19, 229, KEY_DIR_21, -1}, new short[] {-30, 0, -31, 0, KEY_DIR_19, KEY_DIR_2, -1}, new short[] {KEY_DIR_23, 0, KEY_DIR_24, 3, -1}, new short[] {-38, 0, -39, 0, -1}, new short[] {KEY_DIR_SHARP, 0, KEY_DIR_ASTER, 0, -1}, new short[] {KEY_DIR_ANA_ALL3, 0, KEY_DIR_ANA_ALL4, 5, -1}, new short[] {-223, 0, -224, 9, -54, 9, -225, KEY_DIR_17, KEY_DIR_12, KEY_DIR_ANA_ALL3, 9, 86, -1}, new short[] {KEY_DIR_MAX, 0, -57, 6, -62, 10, 58, KEY_DIR_3, -1}, new short[] {-61, 0, 60, 10, -1}, new short[] {63, 0, USER_KEY_BUTTON_MAX, 5, 249, 8, 9, KEY_DIR_11, -1}, new short[] {-125, 0, 126, KEY_DIR_MOVE, 9, KEY_DIR_7, -1}, new short[] {-128, 0, -129, KEY_DIR_5, -127, KEY_DIR_5, -1}, new short[] {-130, 0, 131, KEY_DIR_0, 9, KEY_DIR_21, -1}, new short[] {-133, 0, -134, 4, -135, KEY_DIR_17, -1}, new short[] {136, 0, 137, 4, -1}, new short[] {-138, 0, -139, KEY_DIR_7, -1}, new short[] {-141, 3, -140, 0, -1}, new short[] {-236, 0, -142, 4, -143, 4, -235, KEY_DIR_3, -1}, new short[] {136, 0, 137, 4, -1}, new short[] {67, 0, 68, KEY_DIR_3, 69, KEY_DIR_3, -1}, new short[] {-67, 0, -71, 0, -68, KEY_DIR_3, -1}, new short[] {-73, 0, -74, 0, -75, 2, -68, KEY_DIR_11, -1}, new short[] {-67, 0, -68, KEY_DIR_3, KEY_DIR_19, 10, 9, KEY_DIR_21, -1}, new short[] {76, 0, 77, 2, -1}, new short[] {67, 0, 69, 0, 68, KEY_DIR_3, -1}, new short[] {-79, 0, -73, 0, -78, 0, -68, KEY_DIR_11, -1}, new short[] {81, 10, 80, 0, -1}, new short[] {83, 0, 82, 0, -1}, new short[] {-84, 0, -73, 0, -85, 0, -68, KEY_DIR_11, -1}, new short[] {-86, 0, 232, 3, -1}, new short[] {-87, 0, -73, 0, -88, 0, -68, KEY_DIR_11, -1}, new short[] {-73, 0, 89, 0, 9, KEY_DIR_11, -1}, new short[] {73, 0, 90, 14, -1}, new short[] {92, 0, 93, 1, -1}, new short[] {-95, 0, -96, 0, -1}, new short[] {231, 10, 97, 10, 80, 0, -1}, new short[] {-98, 0, -99, 10, -100, 10, -1}, new short[] {-102, 0, 230, KEY_DIR_23, -1}, new short[] {150, 0, 151, 10, -1}, new short[] {-173, 0, 172, 0, -1}, new short[] {177, 0, 176, 10, -1}, new short[] {-179, 0, -180, 0, -1}, new short[] {181, 0, 182, 0, -1}, new short[] {-181, 0, -182, 0, -183, 0, -1}, new short[] {-187, 0, 188, 0, -1}, new short[] {-189, 0, 190, 0, -1}, new short[] {-195, 0, 196, 0, -1}, new short[] {201, 0, 202, 0, -1}, new short[] {203, 0, 204, 0, -1}, new short[] {-205, 0, -206, 2, -1}, new short[] {207, 0, 208, 0, -1}, new short[] {214, 0, 215, 0, -1}, new short[] {216, 0, 217, 0, 218, 4, -1}, new short[] {KEY_DIR_27, 0, KEY_DIR_MENU, 2, -1}, new short[] {KEY_DIR_SC_DN, 0, KEY_DIR_27, KEY_DIR_MOVE, -1}, new short[] {KEY_DIR_15, 0, KEY_DIR_16, 3, -1}, new short[] {2, 4, -1}, new short[] {KEY_DIR_12, 0, KEY_DIR_12, 3, -1}, new short[] {-273, 0, -274, 0, -275, KEY_DIR_7, -277, KEY_DIR_15, -276, KEY_DIR_15, -278, KEY_DIR_25, -1}, new short[] {-30, 0, -31, 0, KEY_DIR_19, KEY_DIR_2, -1}, new short[] {-244, 0, -245, 5, -1}, new short[] {-280, 0, -283, 10, 281, 10, 282, KEY_DIR_6, -284, KEY_DIR_14, -1}, new short[] {-290, 0, -291, 10, -294, 11, -292, 11, -293, KEY_DIR_8, -295, KEY_DIR_25, -1}, new short[] {286, 0, 287, 0, 320, 0, -1}, new short[] {-288, 0, -301, KEY_DIR_MOVE, -296, KEY_DIR_MOVE, -298, KEY_DIR_0, -297, KEY_DIR_31, -299, KEY_DIR_SC_UP, 300, 78, -1}, new short[] {308, 0, 309, 4, -1}, new short[] {-303, 0, 304, 0, -1}, new short[] {-317, 0, 316, 0, -1}, new short[] {-312, 0, -313, 0, -314, 10, -1}, new short[] {-250, 0, -251, 0, -1}, new short[] {-253, 0, -252, 0, -1}, new short[] {-254, 0, -255, 8, SYS_KEY_BUTTON_ON, KEY_DIR_15, -1}, new short[] {-257, 0, -258, 14, -1}, new short[] {-263, 0, 264, 0, -1}, new short[] {-265, 0, 266, 0, -1}, new short[] {-267, 0, -268, 0, -1}, new short[] {-270, 0, -268, 0, -1}};
	// With only row 0 present and its entry set to -1, the mode always stays the caller's.
	short[][] req_chr = new short[][]{new short[]{-1}}
	;
	int efe_set_mode = mode;
	ani_no -= 325;
	int start_idx_buff = efe_req_idx_start;
	// The caller's wait is added to each entry's delay.
	for (i = 0; link_tbl[ani_no][0 + i * 2] != -1; i++)
	{
		efe_no = (link_tbl[ani_no][0 + i * 2]);
		// The sign marks a play-once entry. The checks further down read the raw table value, so a
		// negative entry falls to the unconditional request below, using its absolute number.
		if (efe_no < 0)
		{
			efe_no *= -1;
		}
		// An entry already recorded as played is skipped, but it is still counted in
		// effect_data_num.
		if (one_draw_efe_chk(efe_no, link_tbl[ani_no][1 + i * 2]) == 0)
		{
			if (link_tbl[ani_no][0 + i * 2] < 0)
			{
				one_draw_efe_no_set(efe_no, link_tbl[ani_no][1 + i * 2]);
			}
			mode = efe_set_mode;
			if (ani_no < req_chr.Length && (0 + i) < req_chr[ani_no].Length && req_chr[ani_no][0 + i] != -1)
			{
				if (req_chr[ani_no][0 + i] >= 10)
				{
					mode = (btl_narabi_idx_get(Globals.GlobalState.game_system.gameLibWork, req_chr[ani_no][0 + i] - 10) + 1) * -1;
				}
				else
				{
					mode = btl_narabi_idx_get(Globals.GlobalState.game_system.gameLibWork, req_chr[ani_no][0 + i]) + 1;
				}
			}
			pos[0] = 0;
			pos[1] = 0;
			pos_mov_efe_chk(efe_no, mode, pos);
			t_x = pos[0];
			t_y = pos[1];
			// Entries at or above 2048 are requested only when mode-1 is at least btl_ply_max.
			// Entries at or above SYS_KEY_BUTTON_MOVE_END are requested only when mode-1 is below
			// btl_ply_max. In both cases the threshold is subtracted from the number.
			if (link_tbl[ani_no][0 + i * 2] >= 2048)
			{
				efe_no = link_tbl[ani_no][0 + i * 2] -(2048);
				if (mode - 1 >= btl_ply_max)
				{
					ret = efe_req(0, efe_no, t_x, t_y, mode, link_tbl[ani_no][1 + i * 2] + wait, 0);
				}
			}
			else if (link_tbl[ani_no][0 + i * 2] >= SYS_KEY_BUTTON_MOVE_END)
			{
				efe_no = link_tbl[ani_no][0 + i * 2] -(SYS_KEY_BUTTON_MOVE_END);
				if (mode - 1 < btl_ply_max)
				{
					ret = efe_req(0, efe_no, t_x, t_y, mode, link_tbl[ani_no][1 + i * 2] + wait, 0);
				}
			}
			// This check is a separate if rather than part of the chain above. Any entry below
			// SYS_KEY_BUTTON_OFF reaches the unconditional request in its else branch.
			if (link_tbl[ani_no][0 + i * 2] >= SYS_KEY_BUTTON_OFF)
			{
				efe_no = (link_tbl[ani_no][0 + i * 2]) -(SYS_KEY_BUTTON_OFF);
				if (mode - 1 != btl_act_que_tbl[0])
				{
					ret = efe_req(0, efe_no, t_x, t_y, mode, link_tbl[ani_no][1 + i * 2] + wait, 0);
				}
			}
			else
			{
				ret = efe_req(0, efe_no, t_x, t_y, mode, link_tbl[ani_no][1 + i * 2] + wait, 0);
			}
		}
		// The request start index is restored after each entry, so every part of the link starts
		// its search from the same place. It is set to 0 once the row ends.
		efe_req_idx_start = (short)start_idx_buff;
		effect_data_num++;
	}
	efe_req_idx_start = 0;
	return ret;
}
/// <summary>
/// Adds a character-relative screen offset to efe_pos for effects listed in efe_num. Flag 0 shifts
/// x and flag 1 shifts y.
/// </summary>
private void pos_mov_efe_chk(int efe_idx, int tag, int[] efe_pos)
{
	int i = 0;
	int[][] efe_num = new int[][]{new int[]{110, 1}, new int[]{KEY_DIR_21, 0}, new int[]{KEY_DIR_26, 1}, new int[]{57, 1}, new int[]{62, 1}, new int[]{127, 0}, new int[]{134, 1}, new int[]{139, 1}, new int[]{141, 0}, new int[]{142, 1}, new int[]{143, 1}, new int[]{145, 1}, new int[]{71, 0}, new int[]{178, 0}, new int[]{KEY_DIR_21, 0}, new int[]{276, 1}, new int[]{286, 0}, new int[]{287, 0}, new int[]{293, 1}, new int[]{314, 0}, new int[]{205, 0}, new int[]{206, 0}, new int[]{-1}}
	;
	// tag is a 1-based character slot, so values of 0 or less leave efe_pos unchanged.
	if (tag > 0)
	{
		tag--;
		for (i = 0; i < efe_num.Length; i++)
		{
			// Only the first matching row is used, so a number listed twice takes its earlier
			// flag.
			if (efe_num[i][0] == efe_idx)
			{
				if (efe_num[i][1] == 0)
				{
					efe_pos[0] += pos_x_get(tag, ChrCenterX[tag]) -(game_disp_width / 2) + KEY_DIR_3;
				}
				else if (efe_num[i][1] == 1)
				{
					efe_pos[1] += ChrCenterY[tag] -(game_disp_height / 2) + KEY_DIR_3;
				}
				break;
			}
		}
	}
}
private void _setColor(int col)
{
	setColor(col);
}
/// <summary>
/// Doubles the position when draw_pos_bai_flg is set and then adds the 2D offset. An image slot
/// holding -1 is skipped.
/// </summary>
private void java__drawImageNum(int idx, int x, int y, int center)
{
	if (draw_pos_bai_flg != 0)
	{
		x *= 2;
		y *= 2;
	}
	x += sys_2d_ofs_x;
	y += sys_2d_ofs_y;
	if (all_img[idx] != -1)
	{
		int sz_x = tex_getWidth(all_img[idx]);
		int sz_y = tex_getHeight(all_img[idx]);
		// Centring subtracts half the texture size after the doubling step.
		if (center != 0)
		{
			x -= sz_x / 2;
			y -= sz_y / 2;
		}
		drawImage(all_img[idx], x, y, 0f, 0f, sz_x, sz_y, 1f, 1f, 0f, 0, 0, new UnityEngine.Color(1f, 1f, 1f, 1f), 0, sprite_hanten_flg);
	}
}
private void fillRoundRect(int x, int y, int sx, int sy, int aw, int ah)
{
	fillRoundRectPoly(sx, sy, aw, ah, x, y, 0, now_col, 0);
}
private void fillRect(int x1, int y1, int sx, int dankai_sz)
{
	__fillRect(x1, y1, sx, dankai_sz);
}
/// <summary>
/// Uses cos(a) = sin(90 - a). For example, 180 becomes -90, then 270, which gives -sin90_tbl[90].
/// </summary>
private int cos_get(int ang)
{
	ang = 90 - ang;
	if (ang < 0)
	{
		ang += 360;
	}
	return sin_get(ang);
}
/// <summary>
/// Reads the quarter-wave table sin90_tbl with symmetry. For example, 200 gives -sin90_tbl[20] and
/// 135 gives sin90_tbl[45].
/// </summary>
private int sin_get(int ang)
{
	int ret = 1;
	// Only one 360 wrap is applied, so inputs must lie in -360..719.
	if (ang < 0)
	{
		ang += 360;
	}
	else if (ang >= 360)
	{
		ang -= 360;
	}
	if (ang > 180)
	{
		ang -= 180;
		ret = -1;
	}
	if (ang <= 90)
	{
		ret *= sin90_tbl[ang];
	}
	else if (ang <= 180)
	{
		ret *= sin90_tbl[180 - ang];
	}
	return ret;
}
private void _fillRect(int x, int y, int sx, int sy)
{
	if (draw_pos_bai_flg != 0)
	{
		x *= 2;
		y *= 2;
		sx *= 2;
		sy *= 2;
	}
	x += sys_2d_ofs_x;
	y += sys_2d_ofs_y;
	__fillRect(x, y, sx, sy);
}
private void _drawLine(int sx, int sy, int ex, int ey)
{
	drawLine(sx, sy, ex, ey);
}
/// <summary>
/// Reads the whole file and copies up to data_size bytes into data starting at sta_idx. It returns
/// the number of bytes copied, or -1 when nothing was read.
/// </summary>
private int file_read(string fname, sbyte[] data, int sta_idx, int data_size)
{
	int sz = 0;
	byte[] b = sysFile.fread_buff(fname, out sz);
	if (b == null)
	{
		return -1;
	}
	// A file shorter than requested limits the copy to the file length.
	if (data_size > sz)
	{
		data_size = sz;
	}
	// BlockCopy works on raw bytes, so the byte array can fill the sbyte array directly.
	System.Buffer.BlockCopy(b, 0, data, sta_idx, data_size);
	b = null;
	return data_size;
}
private int _drawStringWidthCenter(string str, int x, int y)
{
	if (draw_pos_bai_flg != 0)
	{
		x *= 2;
		y *= 2;
	}
	x += sys_2d_ofs_x;
	y += sys_2d_ofs_y;
	_drawStringCenter(str, x, y);
	return 0;
}
private void _drawStringWidth(string str, int x, int y)
{
	if (draw_pos_bai_flg != 0)
	{
		x *= 2;
		y *= 2;
	}
	x += sys_2d_ofs_x;
	y += sys_2d_ofs_y;
	drawString(str, x, y);
}
/// <summary>
/// The position is doubled by draw_pos_bai_flg and the source rectangle by draw_cut_bai_flg. The 2D
/// offset is added only when mode is nonzero.
/// </summary>
private void drawAtPointMapBuff_Write(int tex_idx, int x, int y, int wx, int wy, int szx, int szy, int mode)
{
	if (draw_pos_bai_flg != 0)
	{
		x *= 2;
		y *= 2;
	}
	if (draw_cut_bai_flg != 0)
	{
		wx *= 2;
		wy *= 2;
		szx *= 2;
		szy *= 2;
	}
	if (mode != 0)
	{
		x += sys_2d_ofs_x;
		y += sys_2d_ofs_y;
	}
	if (tex_idx != -1)
	{
		drawImage(tex_idx, x, y, wx, wy, szx, szy, 1f, 1f, 0f, 0, 0, new UnityEngine.Color(1f, 1f, 1f, 1f), 0, 0);
	}
}
private void drawRoundRect(int x, int y, int sx, int sy, int aw, int ah)
{
	drawRoundRectPoly(sx, sy, aw, ah, x, y, 0, now_col, 1);
}
/// <summary>
/// Keeps the low 24 bits of color and sets the top byte through the added constant. Addition binds
/// tighter than |, so it applies to the shifted red byte. Flag 1 gives a top byte of 0x80. Flags 0
/// and 2 subtract 0x01000000, which gives 0xFF. Flag 2 also enables blend mode 1 for the call, and
/// other flag values draw nothing.
/// </summary>
private void fillRectPolyAng(int x, int y, int z, int wh, int ht, int color, int flg, int ang)
{
	if (flg == 1)
	{
		fillRectRGB(x, y, wh, ht, (color & 0xff & 0xff) |((color >> 8 & 0xff & 0xff) << 8) |((color >> 16 & 0xff & 0xff) << 16)+(unchecked((int) 0x80000000)), 0, 1);
		return;
	}
	if (flg == 0)
	{
		fillRectRGB(x, y, wh, ht, (color & 0xff & 0xff) |((color >> 8 & 0xff & 0xff) << 8) |((color >> 16 & 0xff & 0xff) << 16)-16777216, 0, 1);
		return;
	}
	if (flg == 2)
	{
		alpha_mode = 1;
		fillRectRGB(x, y, wh, ht, (color & 0xff & 0xff) |((color >> 8 & 0xff & 0xff) << 8) |((color >> 16 & 0xff & 0xff) << 16)-16777216, 0, 1);
		alpha_mode = 0;
		return;
	}
}
/// <summary>
/// Uses only col[0], with the same colour packing as fillRectPolyAng. Mode 1 draws with top byte
/// 0x80, mode 2 draws with top byte 0xFF in blend mode 1, and other modes draw nothing.
/// </summary>
private void drawPoly_col(int x, int y, int szx, int szy, int deg, int[] col, int col_cnt, int blend_mode)
{
	if (blend_mode == 1)
	{
		fillRectRGB(x, y, szx, szy, (col[0] & 0xff & 0xff) |((col[0] >> 8 & 0xff & 0xff) << 8) |((col[0] >> 16 & 0xff & 0xff) << 16)+(unchecked((int) 0x80000000)), 0, 1);
		return;
	}
	if (blend_mode == 2)
	{
		alpha_mode = 1;
		fillRectRGB(x, y, szx, szy, (col[0] & 0xff & 0xff) |((col[0] >> 8 & 0xff & 0xff) << 8) |((col[0] >> 16 & 0xff & 0xff) << 16)-16777216, 0, 1);
		alpha_mode = 0;
		return;
	}
}
} //class end
