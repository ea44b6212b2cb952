/*
 * Draws text, images, shapes, gradients and textures through the lower-level drawing calls, and
 * runs the on-screen pad placement menu. Most "Half" helpers turn the shared alpha_mode into a
 * blend flag (0 gives 1, 1 gives 2, anything else gives 3) and pass it to a matching "Poly"
 * routine. Circles, round rectangles and rotated rectangles are built from line and triangle
 * primitives. Text styling goes through drawString_sub, which depends on now_col being kept up to
 * date by __setColor. The pad menu is used in the order menu_setting_init, then menu_setting_ctrl
 * and menu_setting_draw each frame, then menu_setting_ret, and all of them share state in app
 * fields.
 */
using System;
using UnityEngine;

public partial class gameSystem {

	/// <summary>
	/// Fixed-point multiply with KEY_DIR_3 fraction bits: the product is formed in long and shifted
	/// right once, so the result keeps the same scale as each input.
	/// </summary>
	private int fixmul(GameLib app, long x, long y) {
		return (int)(x * y >> KEY_DIR_3);
	}

	/// <summary>
	/// Fixed-point divide: x is shifted left by KEY_DIR_3 before dividing, so the quotient keeps
	/// the fraction bits that a plain integer divide would lose.
	/// </summary>
	private int fixdiv(GameLib app, long x, long y) {
		return (int)((x << KEY_DIR_3) / y);
	}

	private void j_drawString(GameLib app, String str, int x, int y, int flg) {
		if ((flg & 1) != 0) {
			_drawStringWidthCenter(str, x, y);
		} else {
			_drawStringWidth(str, x, y);
		}
	}

	/// <summary>
	/// Bits of type: 1 centers the text; 2 draws it twice, one pixel apart, as bold; 4 outlines it
	/// in huti_col at the four neighbouring pixels and then draws it in now_col; 8 draws a
	/// huti-free shadow in shadow_col one pixel down and right. Bit 2 wins over 4, and 4 over 8.
	/// Every variant adds app.fonty to y, so y is the top of the text line.
	/// </summary>
	private void drawString_sub(GameLib app, String str, int x, int y, int type) {
		int align = 0;

		if ((type & 1) != 0) {
			align |= 1;
		}
		if ((type & 2) != 0) {
			j_drawString(app, str, x, y + app.fonty, align);
			j_drawString(app, str, x + 1, y + app.fonty, align);
		} else if ((type & 4) != 0) {
			_setColor(app.huti_col);
			j_drawString(app, str, x - 1, y + app.fonty, align);
			j_drawString(app, str, x, y + app.fonty - 1, align);
			j_drawString(app, str, x + 1, y + app.fonty, align);
			j_drawString(app, str, x, y + app.fonty + 1, align);
			// The colour is restored from now_col and not from a parameter, so callers must set
			// the text colour with __setColor and not _setColor, or the fill colour will be wrong.
			__setColor(app, now_col);
			j_drawString(app, str, x, y + app.fonty, align);
		} else if ((type & 8) != 0) {
			_setColor(app.shadow_col);
			j_drawString(app, str, x + 1, y + 1 + app.fonty, align);
			__setColor(app, now_col);
			j_drawString(app, str, x, y + app.fonty, align);
		} else {
			j_drawString(app, str, x, y + app.fonty, align);
		}
	}

	/// <summary>
	/// Indexes beyond SYS_KEY_BUTTON_ON are ignored. Cells are laid out row by row, map_cel_line_x
	/// per row. For example, with 10 cells per row and a cell size of 16, idx 23 is column 3, row
	/// 2, so the source is (48, 32).
	/// </summary>
	private void drawImageNum(GameLib app, int idx, int x, int y) {
		if (idx >= SYS_KEY_BUTTON_ON) {
			return;
		}
		int xx = idx % app.map_cel_line_x * app.map_cel_size;
		int yy = idx / app.map_cel_line_x * app.map_cel_size;
		drawAtPointMapBuff_Write(map_write_texture, x, y, xx, yy, app.map_cel_size, app.map_cel_size, 1);
	}

	private void _drawImageNum(GameLib app, int idx, int x, int y) {
		java__drawImageNum(idx, x, y, 0);
	}

	private void _drawImageNumCenter(GameLib app, int idx, int x, int y) {
		java__drawImageNum(idx, x, y, 1);
	}

	/// <summary>
	/// A rounded rectangle whose corner diameters equal its full width and height has no straight
	/// edges left, so it is an ellipse with radii rx and ry.
	/// </summary>
	private void fillCircle(GameLib app, int x, int y, int rx, int ry) {
		fillRoundRect(x - rx, y - ry, rx * 2, ry * 2, rx * 2, ry * 2);
	}

	private void drawCircle(GameLib app, int x, int y, int rx, int ry) {
		drawRoundRect(x - rx, y - ry, rx * 2, ry * 2, rx * 2, ry * 2);
	}

	/// <summary>
	/// Splits the height into dankai bands. Each band takes the colour interpolated at its own
	/// offset pos over sy - 1. With sy 100 and dankai 4, bands are 25 rows tall at pos 0, 25, 50
	/// and 75. The loop stops once a full band no longer fits, so with sy 10 and dankai 3 (bands of
	/// 3), row 9 is left unfilled.
	/// </summary>
	private void fillRectGradationY(GameLib app, int x1, int y1, int sx, int sy, int col, int col2, int dankai) {
		int h, s;
		int r = (col >> KEY_DIR_3) & 255;
		int g = (col >> 8) & 255;
		int b = col & 255;
		int r2 = (col2 >> KEY_DIR_3) & 255;
		int g2 = (col2 >> 8) & 255;
		int b2 = col2 & 255;
		h = y1 + sy;
		s = sy / dankai;
		// A dankai larger than sy would give a band height of 0, and the loop would never advance.
		if (s < 1) {
			s = 1;
		}
		for (int pos = 0; y1 <= h - s; y1 += s) {
			int r_wk = r + (r2 - r) * pos / (sy - 1);
			int g_wk = g + (g2 - g) * pos / (sy - 1);
			int b_wk = b + (b2 - b) * pos / (sy - 1);
			__setColor(app, (r_wk << KEY_DIR_3) + (g_wk << 8) + b_wk);
			_fillRect(x1, y1, sx, s);
			pos += s;
		}
	}

	private void fillRectHalf(GameLib app, int x, int y, int z, int wh, int ht, int color) {
		if (alpha_mode == 0) {
			fillRectPoly(x, y, z, wh, ht, color, 1);
		} else if (alpha_mode == 1) {
			fillRectPoly(x, y, z, wh, ht, color, 2);
		} else {
			fillRectPoly(x, y, z, wh, ht, color, 3);
		}
	}

	private void fillRectHalfAng(GameLib app, int x, int y, int z, int wh, int ht, int color, int ang) {
		if (alpha_mode == 0) {
			fillRectPolyAng(x, y, z, wh, ht, color, 1, ang);
		} else if (alpha_mode == 1) {
			fillRectPolyAng(x, y, z, wh, ht, color, 2, ang);
		} else {
			fillRectPolyAng(x, y, z, wh, ht, color, 3, ang);
		}
	}

	/// <summary>
	/// The single colour is wrapped in a one-element array because drawPoly_col takes a colour
	/// table.
	/// </summary>
	private void fillRectPoly(int x, int y, int z, int wh, int ht, int color, int flg) {
		int[] col_test = new []{color};
		drawPoly_col(x, y, wh, ht, 0, col_test, col_test.Length, flg);
	}

	private void fillTriangleHalf(GameLib app, int x1, int y1, int x2, int y2, int x3, int y3, int z, int color) {
		if (alpha_mode == 0) {
			fillTrianglePoly(x1, y1, x2, y2, x3, y3, z, color, 1);
		} else if (alpha_mode == 1) {
			fillTrianglePoly(x1, y1, x2, y2, x3, y3, z, color, 2);
		} else {
			fillTrianglePoly(x1, y1, x2, y2, x3, y3, z, color, 3);
		}
	}

	private void fillTrianglePoly(int x1, int y1, int x2, int y2, int x3, int y3, int z, int color, int flg) {
		int[] col_test = new []{color};
		// The three vertices are packed as x,y pairs, so the table holds six entries.
		int[] x_times = new []{x1, y1, x2, y2, x3, y3};
		drawTriangle_col(x_times, x_times.Length, 0, col_test, col_test.Length, flg);
	}

	private void drawTex3D(GameLib app, int img_idx, int x, int y, int z, int alpha_flg, int size) {
		// app.all_idx maps an image number to the texture that contains it.
		drawTex3D_img(app, app.all_idx[img_idx], img_idx, x, y, z, alpha_flg, size);
	}

	private void drawTex3D_img(GameLib app, int tex_idx, int img_idx, int x, int y, int z, int alpha_flg, int size) {
		drawTex3D_img_sub(app, tex_idx, img_idx, x, y, z, alpha_flg, size, 0, 0, 0, 0);
	}

	/// <summary>
	/// app.all_ptn holds four entries per image: the cut x, y, width and height inside the texture,
	/// each in its low 16 bits. size is a percentage. Nothing is drawn unless tex_idx is
	/// non-negative and that texture's load flag is set.
	/// </summary>
	private void drawTex3D_img_sub(GameLib app, int tex_idx, int img_idx, int x, int y, int z, int alpha_flg, int size, int cx, int cy, int cw, int ch) {
		int idx = img_idx * 4;
		int w = app.all_ptn[idx + 2] & 65535;
		int h = app.all_ptn[idx + 3] & 65535;
		int resizeW = w * size / 100;
		int resizeH = h * size / 100;
		if (tex_idx >= 0 && app.texture_load_flg[tex_idx] == true) {
			int x2 = x;
			int y2 = y;
			// Odd trans_mode values 1, 3, 5 and 7 swap the scaled width and height.
			if (app.trans_mode == 1 || app.trans_mode == 3 || app.trans_mode == 5 || app.trans_mode == 7) {
				w = resizeW;
				resizeW = resizeH;
				resizeH = w;
			}
			if (x < 0) {
				resizeW += x;
				x = 0;
			}
			if (y < 0) {
				resizeH += y;
				y = 0;
			}
			drawTex_base(app, tex_idx, x2, y2, z, alpha_flg, app.all_ptn[idx] & 65535, app.all_ptn[idx + 1] & 65535, app.all_ptn[idx + 2] & 65535, app.all_ptn[idx + 3] & 65535, size);
			i3d_flush(app);
		}
	}

	/// <summary>
	/// center_flg makes (x, y) the texture's centre by subtracting half of _tex_size. The scale
	/// comes from app.draw_tex_scale and not from a parameter.
	/// </summary>
	private void drawTex(GameLib app, int tex_idx, int x, int y, int alpha_flg, int center_flg, int clip_flg) {
		if (tex_idx >= 0 && app.texture_load_flg[tex_idx] == true) {
			int w = app._tex_size[tex_idx][0];
			int h = app._tex_size[tex_idx][1];
			if (center_flg != 0) {
				x -= w / 2;
				y -= h / 2;
			}
			drawTex_base(app, tex_idx, x, y, 0, alpha_flg, 0, 0, w, h, app.draw_tex_scale);
			// A clip_flg of 2 skips i3d_flush, which leaves the flush to the caller.
			if (clip_flg != 2) {
				i3d_flush(app);
			}
		}
	}

	/// <summary>
	/// cut_tbl holds the source x, y, width and height. Centring uses the cut size, not the full
	/// texture size, and the scale is fixed at 100 percent.
	/// </summary>
	private void drawTex_cut(GameLib app, int tex_idx, int x, int y, int alpha_flg, int center_flg, int clip_flg, int[] cut_tbl) {
		if (tex_idx >= 0 && app.texture_load_flg[tex_idx] == true) {
			if (center_flg != 0) {
				x -= cut_tbl[2] / 2;
				y -= cut_tbl[3] / 2;
			}
			drawTex_base(app, tex_idx, x, y, 0, alpha_flg, cut_tbl[0], cut_tbl[1], cut_tbl[2], cut_tbl[3], 100);
			i3d_flush(app);
		}
	}

	private void drawTex_base(GameLib app, int tex_idx, int x, int y, int z, int alpha_flg, int cut_x, int cut_y, int cut_wh, int cut_ht, int size) {}

	private void drawTexHalf(GameLib app, int tex, int x, int y, int z, int w, int h, int tx, int ty, int tw, int th, int ang, int hanten) {
		// Only when both the angle and the flip flag are zero does the plain path run. Any
		// rotation or flip uses the angled routine.
		if (ang == 0 && hanten == 0) {
			if (alpha_mode == 0) {
				drawTexPoly(app, tex, x, y, z, w, h, tx, ty, tw, th, 1);
			} else if (alpha_mode == 1) {
				drawTexPoly(app, tex, x, y, z, w, h, tx, ty, tw, th, 2);
			} else {
				drawTexPoly(app, tex, x, y, z, w, h, tx, ty, tw, th, 3);
			}
		} else if (alpha_mode == 0) {
			drawTexPolyAng(app, tex, x, y, z, w, h, tx, ty, tw, th, 1, ang, hanten);
		} else if (alpha_mode == 1) {
			drawTexPolyAng(app, tex, x, y, z, w, h, tx, ty, tw, th, 2, ang, hanten);
		} else {
			drawTexPolyAng(app, tex, x, y, z, w, h, tx, ty, tw, th, 3, ang, hanten);
		}
	}

	private void drawTexNorHalf(GameLib app, int tex, int x, int y, int z, int w, int h, int tx, int ty, int tw, int th) {
		if (alpha_mode == 0) {
			drawTexNorPoly(app, tex, x, y, z, w, h, tx, ty, tw, th, 1);
		} else if (alpha_mode == 1) {
			drawTexNorPoly(app, tex, x, y, z, w, h, tx, ty, tw, th, 2);
		} else {
			drawTexNorPoly(app, tex, x, y, z, w, h, tx, ty, tw, th, 3);
		}
	}

	private void drawTexPoly(GameLib app, int tex, int x, int y, int z, int w, int h, int tx, int ty, int tw, int th, int flg) {}

	private void drawTexPolyAng(GameLib app, int tex, int x, int y, int z, int w, int h, int tx, int ty, int tw, int th, int flg, int ang, int hanten) {}

	private void drawTexNorPoly(GameLib app, int tex, int x, int y, int z, int w, int h, int tx, int ty, int tw, int th, int flg) {}

	private void drawRectHalf(GameLib app, int x, int y, int z, int w, int h, int color, int ang) {
		if (ang == 0) {
			if (alpha_mode == 0) {
				drawRectPoly(app, x, y, z, w, h, color, 1);
			} else if (alpha_mode == 1) {
				drawRectPoly(app, x, y, z, w, h, color, 2);
			} else {
				drawRectPoly(app, x, y, z, w, h, color, 3);
			}
		} else if (alpha_mode == 0) {
			drawRectPolyAng(app, x, y, z, w, h, color, 1, ang);
		} else if (alpha_mode == 1) {
			drawRectPolyAng(app, x, y, z, w, h, color, 2, ang);
		} else {
			drawRectPolyAng(app, x, y, z, w, h, color, 3, ang);
		}
	}

	/// <summary>
	/// Outlines the rectangle as four separate lines, starting at the top-left corner and going
	/// clockwise, with y growing downward.
	/// </summary>
	private void drawRectPoly(GameLib app, int x, int y, int z, int w, int h, int color, int flg) {
		drawLinePoly(x, y, x + w, y, z, color, flg);
		drawLinePoly(x + w, y, x + w, y + h, z, color, flg);
		drawLinePoly(x + w, y + h, x, y + h, z, color, flg);
		drawLinePoly(x, y + h, x, y, z, color, flg);
	}

	/// <summary>
	/// Unlike drawRectPoly, the corners run from y upward to y - h, so (x, y) is the bottom-left
	/// corner. All four corners rotate about the centre (x + w/2, y - h/2).
	/// </summary>
	private void drawRectPolyAng(GameLib app, int x, int y, int z, int w, int h, int color, int flg, int ang) {
		int[] pos = new int[]{x, y, x + w, y, x + w, y - h, x, y - h};
		if (ang != 0) {
			// The angle is negated and then wrapped into 0..359. For example, 30 becomes 330, and
			// -400 becomes 400 and then 40.
			ang *= -1;
			for (; ang >= 360; ang -= 360) {}
			for (; ang < 0; ang += 360) {}
			// app.e_pos is a shared two-entry scratch buffer that spr_rotate2 rotates in place.
			// Each corner is copied in, rotated and copied back before the next one, so anything
			// else held in e_pos is overwritten.
			app.e_pos[0] = pos[0];
			app.e_pos[1] = pos[1];
			spr_rotate2(ang, x + (w >> 1), y - (h >> 1), app.e_pos);
			pos[0] = app.e_pos[0];
			pos[1] = app.e_pos[1];
			app.e_pos[0] = pos[2];
			app.e_pos[1] = pos[3];
			spr_rotate2(ang, x + (w >> 1), y - (h >> 1), app.e_pos);
			pos[2] = app.e_pos[0];
			pos[3] = app.e_pos[1];
			app.e_pos[0] = pos[4];
			app.e_pos[1] = pos[5];
			spr_rotate2(ang, x + (w >> 1), y - (h >> 1), app.e_pos);
			pos[4] = app.e_pos[0];
			pos[5] = app.e_pos[1];
			app.e_pos[0] = pos[6];
			app.e_pos[1] = pos[7];
			spr_rotate2(ang, x + (w >> 1), y - (h >> 1), app.e_pos);
			pos[6] = app.e_pos[0];
			pos[7] = app.e_pos[1];
		}
		drawLinePoly(pos[0], pos[1], pos[2], pos[3], z, color, flg);
		drawLinePoly(pos[2], pos[3], pos[4], pos[5], z, color, flg);
		drawLinePoly(pos[4], pos[5], pos[6], pos[7], z, color, flg);
		drawLinePoly(pos[6], pos[7], pos[0], pos[1], z, color, flg);
	}

	private void drawLineHalf(GameLib app, int x, int y, int x2, int y2, int z, int color) {
		if (alpha_mode == 0) {
			drawLinePoly(x, y, x2, y2, z, color, 1);
		} else if (alpha_mode == 1) {
			drawLinePoly(x, y, x2, y2, z, color, 2);
		} else {
			drawLinePoly(x, y, x2, y2, z, color, 3);
		}
	}

	private void drawLinePoly(int x, int y, int x2, int y2, int z, int color, int flg) {
		// The packed colour is split into red (shifted by KEY_DIR_3), green and blue bytes before
		// the line is drawn.
		setColor(color >> KEY_DIR_3 & 255, color >> 8 & 255, color & 255, 0);
		_drawLine(x, y, x2, y2);
	}

	private void drawCircleHalf(GameLib app, int rx, int ry, int cen_x, int cen_y, int z, int color, int fast_angle, int angle_max) {
		if (alpha_mode == 0) {
			drawCirclePoly(rx, ry, cen_x, cen_y, z, color, fast_angle, angle_max, 1);
		} else if (alpha_mode == 1) {
			drawCirclePoly(rx, ry, cen_x, cen_y, z, color, fast_angle, angle_max, 2);
		} else {
			drawCirclePoly(rx, ry, cen_x, cen_y, z, color, fast_angle, angle_max, 3);
		}
	}

	/// <summary>
	/// Draws the arc as straight segments from angle i to i + KEY_DIR_5, scaling the cos_get and
	/// sin_get values by _KEY_DIR_3 to get pixel offsets. The last segment starts at or before
	/// angle_max, so the arc can end up to one step past angle_max.
	/// </summary>
	private void drawCirclePoly(int rx, int ry, int cen_x, int cen_y, int z, int color, int fast_angle, int angle_max, int flg) {
		for (int i = fast_angle; i <= angle_max; i += KEY_DIR_5) {
			int n = i + KEY_DIR_5;
			int n2 = (int)(cos_get(i) * rx / _KEY_DIR_3);
			int n3 = (int)(sin_get(i) * ry / _KEY_DIR_3);
			int n4 = (int)(cos_get(n) * rx / _KEY_DIR_3);
			int n5 = (int)(sin_get(n) * ry / _KEY_DIR_3);
			drawLinePoly(n2 + cen_x, n3 + cen_y, n4 + cen_x, n5 + cen_y, z, color, flg);
		}
	}

	private void fillCircleHalf(GameLib app, int rx, int ry, int cen_x, int cen_y, int z, int color, int fast_angle, int angle_max) {
		if (alpha_mode == 0) {
			fillCirclePoly(rx, ry, cen_x, cen_y, z, color, fast_angle, angle_max, 1);
		} else if (alpha_mode == 1) {
			fillCirclePoly(rx, ry, cen_x, cen_y, z, color, fast_angle, angle_max, 2);
		} else {
			fillCirclePoly(rx, ry, cen_x, cen_y, z, color, fast_angle, angle_max, 3);
		}
	}

	/// <summary>
	/// Same stepping as drawCirclePoly, but each step fills a triangle fanned out from the centre,
	/// so the slice is solid.
	/// </summary>
	private void fillCirclePoly(int rx, int ry, int cen_x, int cen_y, int z, int color, int fast_angle, int angle_max, int flg) {
		for (int i = fast_angle; i <= angle_max; i += KEY_DIR_5) {
			int i2 = i + KEY_DIR_5;
			int i3 = (int)(cos_get(i) * rx / _KEY_DIR_3);
			int i4 = (int)(sin_get(i) * ry / _KEY_DIR_3);
			int i5 = (int)(cos_get(i2) * rx / _KEY_DIR_3);
			int i6 = (int)(sin_get(i2) * ry / _KEY_DIR_3);
			fillTrianglePoly(i3 + cen_x, i4 + cen_y, i5 + cen_x, i6 + cen_y, cen_x, cen_y, z, color, flg);
		}
	}

	/// <summary>
	/// Corner sizes are clamped to the box. The shape is three rectangles (top strip, middle,
	/// bottom strip) plus four quarter-ellipse fans. With y growing downward, angles 0-89 fill the
	/// bottom-right corner, 90-179 the bottom-left, 180-269 the top-left and 270-359 the top-right.
	/// For example, w 100, h 60 and rw = rh = 20 give strips 80 wide and 10 tall at the top and
	/// bottom, and a 100 x 40 middle.
	/// </summary>
	private void fillRoundRectPoly(GameLib app, int w, int h, int rw, int rh, int x, int y, int z, int color, int flg) {
		if (rw > w) {
			rw = w;
		}
		if (rh > h) {
			rh = h;
		}
		int rw_half = rw / 2;
		int rh_half = rh / 2;
		fillRectPoly(x + rw_half, y, z, w - rw, rh_half, color, flg);
		fillRectPoly(x, y + rh_half, z, w, h - rh, color, flg);
		fillRectPoly(x + rw_half, y + h - rh_half, z, w - rw, rh_half, color, flg);
		fillCirclePoly(rw_half, rh_half, x + rw_half, y + rh_half, z, color, 180, 269, flg);
		fillCirclePoly(rw_half, rh_half, x + w - rw_half, y + rh_half, z, color, 270, 359, flg);
		// The bottom corner centres sit one row higher than h - rh_half.
		fillCirclePoly(rw_half, rh_half, x + w - rw_half, y + h - rh_half - 1, z, color, 0, 89, flg);
		fillCirclePoly(rw_half, rh_half, x + rw_half, y + h - rh_half - 1, z, color, 90, 179, flg);
	}

	private void i3d_flush(GameLib app) {}

	/// <summary>
	/// now_col records the current colour so that drawString_sub can restore it after drawing an
	/// outline or shadow.
	/// </summary>
	private void __setColor(GameLib app, int col) {
		_setColor(col);
		now_col = col;
	}

	private void setHutiColor(GameLib app, int col) {
		app.huti_col = col;
	}

	private void setShadowColor(GameLib app, int col) {
		app.shadow_col = col;
	}

	/// <summary>
	/// Blends row by row from col at the top to col2 at the bottom. For example, red going from 0
	/// to 90 over h 10 gives 0, 10, ..., 90. oro holds the last distinct colour, oya the first row
	/// of the pending block, cc its row count, and ko counts colour changes since the last fill. A
	/// rectangle is filled only on every second change, using the newest run's colour over all rows
	/// since oya, so neighbouring shades merge into wider bands. Whatever is still pending after
	/// the loop is filled with the final colour.
	/// </summary>
	private void gradation(GameLib app, int x, int y, int w, int h, int col, int col2) {
		int oro = -1;
		int oya = 0;
		int c;
		int cc = 1;
		int ko = 0;
		// A height of 1 is raised to 2 so that h - 1 is never zero in the interpolation.
		if (h == 1) {
			h = 2;
		}
		int g = 0;
		int b = g;
		int r = g;
		for (c = 0; c < h; c++) {
			int r2 = (col >> KEY_DIR_3) & 255;
			int g2 = (col >> 8) & 255;
			int b2 = col & 255;
			int r3 = (col2 >> KEY_DIR_3) & 255;
			int g3 = (col2 >> 8) & 255;
			int b3 = col2 & 255;
			r = r2 + ((r3 - r2) * c) / (h - 1);
			g = g2 + ((g3 - g2) * c) / (h - 1);
			b = b2 + ((b3 - b2) * c) / (h - 1);
			cc++;
			if (oro != (r << KEY_DIR_3) + (g << 8) + b) {
				if (ko >= 1) {
					if (oro != -1) {
						__setColor(app, oro);
						_fillRect(x, y + oya, w, cc);
					} else {
						__setColor(app, (r << KEY_DIR_3) + (g << 8) + b);
						_drawLine(x, y, x + w - 1, y);
					}
					oya = c + 1;
					cc = 0;
					ko = 0;
				} else {
					ko++;
				}
				oro = (r << KEY_DIR_3) + (g << 8) + b;
			}
		}
		if (cc != 0) {
			__setColor(app, (r << KEY_DIR_3) + (g << 8) + b);
			_fillRect(x, y + oya, w, cc);
		}
	}

	/// <summary>
	/// The same band-merging blend as gradation, but it runs across columns from left to right, so
	/// w takes the role of h.
	/// </summary>
	private void gradationV(GameLib app, int x, int y, int w, int h, int col, int col2) {
		int oro = -1;
		int oya = 0;
		int c;
		int cc = 1;
		int ko = 0;
		if (w == 1) {
			w = 2;
		}
		int g = 0;
		int b = g;
		int r = g;
		for (c = 0; c < w; c++) {
			int r2 = (col >> KEY_DIR_3) & 255;
			int g2 = (col >> 8) & 255;
			int b2 = col & 255;
			int r3 = (col2 >> KEY_DIR_3) & 255;
			int g3 = (col2 >> 8) & 255;
			int b3 = col2 & 255;
			r = r2 + ((r3 - r2) * c) / (w - 1);
			g = g2 + ((g3 - g2) * c) / (w - 1);
			b = b2 + ((b3 - b2) * c) / (w - 1);
			cc++;
			if (oro != (r << KEY_DIR_3) + (g << 8) + b) {
				if (ko >= 1) {
					if (oro != -1) {
						__setColor(app, oro);
						_fillRect(x + oya, y, cc, h);
					} else {
						__setColor(app, (r << KEY_DIR_3) + (g << 8) + b);
						_drawLine(x, y, x, y + h - 1);
					}
					oya = c + 1;
					cc = 0;
					ko = 0;
				} else {
					ko++;
				}
				oro = (r << KEY_DIR_3) + (g << 8) + b;
			}
		}
		if (cc != 0) {
			__setColor(app, (r << KEY_DIR_3) + (g << 8) + b);
			_fillRect(x + oya, y, cc, h);
		}
	}

	/// <summary>
	/// Draws a button as a gradient inset 4 pixels, with a window frame on top. When csr equals
	/// idx, it also draws the cursor and pattern 275, and a text colour equal to that one value is
	/// replaced and switched to outlined text. The label is centred (type bit 1). The button's area
	/// is then registered as a touch key for key.
	/// </summary>
	private void draw_ptn_key(GameLib app, String str, int x, int y, int w, int h, int key, int idx, int csr, int col) {
		int type;
		int col_param = 100;
		gradation(app, x + 4, y + 4, w - 8, h - 8, 4950347, 1915420);
		window_draw(app, x, y, w, h, 8);
		if (icade_active && csr == idx && app.sys_save[KEY_DIR_14] != 0) {
			col_param = icade_col_par_get();
		}
		type = 1;
		if (csr == idx) {
			cur_disp(app, x + 4, y + 4, w - 8, h - 8, 0);
			draw_ptn(app, 275, x, y);
			if (col == 16777215) {
				type |= 4;
				col = 16776960;
				setHutiColor(app, 0);
			}
		}
		__setColor(app, col);
		setFont(0, KEY_DIR_5);
		drawString_sub(app, str, x + w / 2, y + KEY_DIR_MOVE, type);
		sys_key_req_num_tag(idx, 1);
		sys_key_req(key, x, y, w, h, 1, 2);
	}

	private void key_pos_chg(GameLib app, int ofx, int ofy) {
		// 9999 means "leave this axis unchanged", so one call can move only x or only y.
		if (ofx != 9999) {
			app.key_disp_ofs[0].OffsetX = (short)ofx;
		}
		if (ofy != 9999) {
			app.key_disp_ofs[0].OffsetY = (short)ofy;
		}
	}

	/// <summary>
	/// Each coordinate is stored as two bytes, low byte first, in sys_save slots 200-203, and the
	/// whole table is then written out. For example, x = 300 is stored as 44 and 1. A negative
	/// value keeps its low 16 bits, so -5 is stored as 251 and 255.
	/// </summary>
	private void key_pos_save(GameLib app, int x, int y) {
		app.sys_save[200] = (sbyte)(x & 255);
		app.sys_save[201] = (sbyte)(x >> 8 & 255);
		app.sys_save[202] = (sbyte)(y & 255);
		app.sys_save[203] = (sbyte)(y >> 8 & 255);
		data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
	}

	/// <summary>
	/// While the menu is open, selEqu and genCnt hold the pad offset being edited, starting from
	/// the current one. selAsk is the highlighted item: 0 is transparency, 1 is confirm and 2 is
	/// reset. The key sprite and the pad stay hidden until the menu closes.
	/// </summary>
	private void menu_setting_init(GameLib app) {
		app.selAsk = 0;
		app.genFlg = 0;
		app.selEqu = app.key_disp_ofs[0].OffsetX;
		app.genCnt = app.key_disp_ofs[0].OffsetY;
		app.sub_menu_flg = 1;
		app.key_spr_not_draw = 1;
		app.key_pad_not_draw = 1;
		app.sftKeyChg2 = 0;
	}

	private void menu_setting_ctrl(GameLib app) {
		int sel;
		int keyw = 0;
		int x_min = 14;
		int y_min = 210;
		// Input is read only while no menu animation is running, the title menu is not closing,
		// and selGrp or title_jump is set.
		if (app.menu_act_time == 0 && app.title_menu_end_flg == 0 && (app.selGrp != 0 || app.title_jump != 0)) {
			// A direct press on one of the masked keys selects the matching item and acts as if
			// select had been pressed.
			if ((app.joyCnt & 1225) == 0 && (app.joyTrg & 58720256) != 0) {
				sel = get_sc_key_idx(app.joyTrg & 58720256);
				app.selAsk = sel;
				keyw = 1;
			}
			if ((app.joy & _KEY_DIR_ANA_ALL2) != 0) {
				int w = get_sys_image_size(2, 0);
				int ht = get_sys_image_size(2, 1);
				if (app.sys_save[KEY_DIR_15] == 2) {
					w = w * 80 / 100;
					ht = ht * 80 / 100;
				}
				// Puts the pad's centre on the touch point, as an offset from the base (14, 210).
				// For example, a touch at x 100 with a pad 64 wide gives selEqu 54. A touch at x
				// 10 would give -36, which is clamped to -14, so the pad sits at screen x 0. The y
				// offset is held between 80 and game_disp_height.
				app.selEqu = app.analog_gage_x_w2[1] - (w / 2) - x_min;
				app.genCnt = app.analog_gage_y_w2[1] - (ht / 2) - y_min;
				if (x_min + app.selEqu < 0) {
					app.selEqu = 0 - x_min;
				} else if (x_min + app.selEqu + w > 320) {
					app.selEqu = 320 - x_min - w;
				}
				if (y_min + app.genCnt < 80) {
					app.genCnt = 80 - y_min;
				} else if (y_min + app.genCnt + ht > game_disp_height) {
					app.genCnt = game_disp_height - y_min - ht;
				}
			} else if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || keyw == 1) {
				snd_req_sub(app, KEY_DIR_4, 1);
				// Confirm applies and saves the offset, shows the pad again and leaves the
				// submenu. sftKeyChg2 is set only when the menu was not entered from the title
				// screen.
				if (app.selAsk == 1) {
					key_pos_chg(app, app.selEqu, app.genCnt);
					key_pos_save(app, app.selEqu, app.genCnt);
					app.key_spr_not_draw = 0;
					app.key_pad_not_draw = 0;
					app.not_flip_cnt = 2;
					app.genFlg = 0;
					app.genCnt = 0;
					app.sub_menu_flg = 0;
					if (app.title_jump == 0) {
						app.sftKeyChg2 = KEY_DIR_10;
					}
				} else if (app.selAsk == 2) {
					app.selEqu = 0;
					app.genCnt = 0;
					if (app.sys_save[KEY_DIR_15] == 2) {
						app.genCnt = game_disp_height - (210 + get_sys_image_size(2, 1) * 80 / 100);
					}
				} else if (app.selAsk == 0) {
					// Transparency steps 0, 10, ..., 100 and then wraps back to 0. Each step is
					// saved at once.
					app.sys_save[199] += 10;
					if (app.sys_save[199] > 100) {
						app.sys_save[199] = 0;
					}
					data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
				}
			} else if ((app.joyCnt & 192) != 0) {
				snd_req_sub(app, KEY_DIR_3, 1);
				// Bit 64 moves forward and the other bit moves back, and both wrap through the
				// three items.
				if ((app.joyCnt & 64) != 0) {
					app.selAsk++;
					if (app.selAsk >= 3) {
						app.selAsk = 0;
					}
				} else {
					app.selAsk--;
					if (app.selAsk < 0) {
						app.selAsk = 2;
					}
				}
			}
		}
		// Closing from the title menu, or cancelling with soft key 1, leaves without saving. The
		// pad keeps its last applied position, because key_pos_chg is not called here.
		if (app.title_menu_end_flg != 0) {
			app.sub_menu_flg = 0;
			app.genFlg = 0;
			app.genCnt = 0;
			app.key_spr_not_draw = 0;
			app.key_pad_not_draw = 0;
			app.not_flip_cnt = 2;
			if (app.title_jump == 0) {
				app.sftKeyChg2 = KEY_DIR_10;
			}
		} else if ((app.joyTrg & _KEY_DIR_SOFT1) != 0) {
			snd_req_sub(app, KEY_DIR_4, 1);
			app.genFlg = 0;
			app.genCnt = 0;
			app.sub_menu_flg = 0;
			app.not_flip_cnt = 2;
			app.key_spr_not_draw = 0;
			app.key_pad_not_draw = 0;
			if (app.title_jump == 0) {
				app.sftKeyChg2 = KEY_DIR_10;
			}
		}
	}

	private void menu_setting_draw(GameLib app) {
		// sys_key_req_non_flg is cleared so that this screen's touch areas register, and it is
		// restored at the end of the draw.
		sbyte key = app.sys_key_req_non_flg;
		String[] str = new []{"決定", "ﾘｾｯﾄ"};
		String[] str2 = new []{"Confirm", "Reset"};
		int i;
		app.sys_key_req_non_flg = 0;
		__setColor(app, 16777215);
		setHutiColor(app, 0);
		if (japan) {
			// (game_disp_width - 640) / 2 centres a layout 640 pixels wide. The same offset is
			// used for every right-hand element.
			drawString_sub(app, "パッドの設定", (game_disp_width - 640) / 2 + 171, 10, 4);
		} else {
			drawString_sub(app, "D-Pad Settings", (game_disp_width - 640) / 2 + 171, 10, 4);
		}
		draw_now_time(app, (game_disp_width - 640) / 2 + 313, 14);
		fillRectRGB(0, 80, 320, 400, -1291911168, 0, 1);
		int x = 14 + app.selEqu;
		int y = 210 + app.genCnt;
		int sc = 100;
		if (app.sys_save[KEY_DIR_15] == 2) {
			sc = sc * 80 / 100;
		}
		// The pad is drawn at the base plus the edited offset, at 100 or 80 percent size, with
		// sys_save[199] as its alpha.
		SprReqSub(sys_tex_font[2], x, y, 0, 0, get_sys_image_size(2, 0), get_sys_image_size(2, 1), 0, 0, sc, sc, 0, -1, 0, app.sys_save[199], 100);
		// Registers the whole left panel as the drag area that menu_setting_ctrl reads through the
		// analog bits.
		sys_key_req(KEY_DIR_ANA_ALL2, 0, 80, 320, 400, 1, 2);
		__setColor(app, 16777215);
		if (japan) {
			drawStringCenter("赤色のエリア内であれば", (game_disp_width - 640) / 2 + 481, 205);
			drawStringCenter("方向キーの位置を", (game_disp_width - 640) / 2 + 481, 237);
			drawStringCenter("自由に配置できます。", (game_disp_width - 640) / 2 + 481, 269);
			_drawString("パッドの透明度", (game_disp_width - 640) / 2 + 326, 95);
		} else {
			drawStringCenter("The D-Pad may be placed as desired", (game_disp_width - 640) / 2 + 481, 205);
			drawStringCenter("anywhere within the red-colored area.", (game_disp_width - 640) / 2 + 481, 237);
			drawStringCenter(string.Empty, (game_disp_width - 640) / 2 + 481, 269);
			_drawString("Transparency", (game_disp_width - 640) / 2 + 326, 95);
		}
		for (i = 0; i < 2; i++) {
			window_draw(app, (game_disp_width - 640) / 2 + 350 + (i * 160), 380, 122, 70, 2097152);
			int type = 1;
			__setColor(app, 16777215);
			// Button i corresponds to selAsk i + 1, so 0 is confirm and 1 is reset. Their touch
			// keys are KEY_DIR_11 + i.
			if (i == app.selAsk - 1) {
				cur_disp(app, (game_disp_width - 640) / 2 + 350 + 4 + (i * 160), 384, 114, 60, 0);
				__setColor(app, 16776960);
				setHutiColor(app, 0);
				type |= 4;
			}
			sys_key_req(KEY_DIR_11 + i, (game_disp_width - 640) / 2 + 350 + (i * 160), 380, 122, 70, 1, 2);
			if (japan) {
				drawString_sub(app, str[i], (game_disp_width - 640) / 2 + 350 + 61 + (i * 160), 403, type);
			} else {
				drawString_sub(app, str2[i], (game_disp_width - 640) / 2 + 350 + 61 + (i * 160), 403, type);
			}
		}
		window_draw(app, (game_disp_width - 640) / 2 + 512, 74, 122, 70, 2097152);
		sys_key_req(KEY_DIR_10, (game_disp_width - 640) / 2 + 512, 74, 122, 70, 1, 2);
		__setColor(app, 16777215);
		if (app.selAsk == 0) {
			String text;
			if (japan) {
				text = string.Format("{0}％", app.sys_save[199]);
			} else {
				text = string.Format("{0}%", app.sys_save[199]);
			}
			cur_disp(app, (game_disp_width - 640) / 2 + 512 + 4, 78, 114, 60, 0);
			__setColor(app, 16776960);
			setHutiColor(app, 0);
			// Type 5 is centred (1) plus outlined (4). The unselected branch uses plain centred
			// text (1).
			drawString_sub(app, text, (game_disp_width - 640) / 2 + 512 + 61, 97, 5);
		} else {
			String text2;
			if (japan) {
				text2 = string.Format("{0}％", app.sys_save[199]);
			} else {
				text2 = string.Format("{0}%", app.sys_save[199]);
			}
			drawString_sub(app, text2, (game_disp_width - 640) / 2 + 512 + 61, 97, 1);
		}
		app.sys_key_req_non_flg = key;
	}

	/// <summary>
	/// genFlg nonzero means an offset is still pending, so it is applied and saved before the
	/// editing fields are cleared.
	/// </summary>
	private void menu_setting_ret(GameLib app) {
		if (app.genFlg != 0) {
			key_pos_chg(app, app.selEqu, app.genCnt);
			key_pos_save(app, app.selEqu, app.genCnt);
		}
		app.genFlg = 0;
		app.genCnt = 0;
		app.selEqu = 0;
	}
}
