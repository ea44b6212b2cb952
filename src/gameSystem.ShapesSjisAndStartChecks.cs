/*
 * Provides the low-level drawing, text and platform services of the game system. Shape helpers
 * break rectangles, rounded rectangles and ellipses into line, rectangle and arc calls, and
 * alpha_mode picks their blend flag. A Shift-JIS lookup table is loaded into uni and then used to
 * turn byte strings into text. Draw requests queued in the shared req_* arrays are built by
 * req_flush into one mesh per camera layer, split into submeshes with cached materials. req_init
 * resets the layer, g2d_req_init binds that layer's camera and mesh, and req_flush fills the mesh
 * and moves to the next layer; the remaining members run the exit dialog, a web view, textures and
 * native plugin calls.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;

public partial class gameSystem
{
    /// <summary>
    /// Outlines a w by h rectangle with its top-left at (x, y) as four drawLinePoly edges at depth
    /// z, optionally rotated by ang degrees about its centre.
    /// </summary>
    void drawRectPolyAng(
      int x,
      int y,
      int z,
      int w,
      int h,
      int color,
      int flg,
      int ang)
    {
        // Corners are stored as x,y pairs in the order top-left, top-right, bottom-right,
        // bottom-left. The edges below join each pair to the next and close back to the first.
        int[] pts = new int[8]{ x, y, x + w, y, x + w, y + h, x, y + h };
        if (ang != 0)
        {
            // Brings ang into 0..359 before rotating, so 725 becomes 5 and -90 becomes 270.
            for (; ang >= 360; ang -= 360) { }
            for (; ang < 0; ang += 360) { }
            // Each corner is copied into the shared e_pos scratch pair, rotated in place by
            // spr_rotate2 around (x + w/2, y + h/2), and copied back. The shifts round the halves
            // down, and every call overwrites e_pos.
            this.e_pos[0] = pts[0];
            this.e_pos[1] = pts[1];
            this.spr_rotate2(ang, x + (w >> 1), y + (h >> 1), this.e_pos);
            pts[0] = this.e_pos[0];
            pts[1] = this.e_pos[1];
            this.e_pos[0] = pts[2];
            this.e_pos[1] = pts[3];
            this.spr_rotate2(ang, x + (w >> 1), y + (h >> 1), this.e_pos);
            pts[2] = this.e_pos[0];
            pts[3] = this.e_pos[1];
            this.e_pos[0] = pts[4];
            this.e_pos[1] = pts[5];
            this.spr_rotate2(ang, x + (w >> 1), y + (h >> 1), this.e_pos);
            pts[4] = this.e_pos[0];
            pts[5] = this.e_pos[1];
            this.e_pos[0] = pts[6];
            this.e_pos[1] = pts[7];
            this.spr_rotate2(ang, x + (w >> 1), y + (h >> 1), this.e_pos);
            pts[6] = this.e_pos[0];
            pts[7] = this.e_pos[1];
        }
        this.drawLinePoly(pts[0], pts[1], pts[2], pts[3], z, color, flg);
        this.drawLinePoly(pts[2], pts[3], pts[4], pts[5], z, color, flg);
        this.drawLinePoly(pts[4], pts[5], pts[6], pts[7], z, color, flg);
        this.drawLinePoly(pts[6], pts[7], pts[0], pts[1], z, color, flg);
    }
    /// <summary>
    /// Fills an elliptical arc through fillCirclePoly, with flag 1 when alpha_mode is 0 and flag 2
    /// when it is 1. Any other alpha_mode draws nothing.
    /// </summary>
    void fillCircleHalf(
      int rx,
      int ry,
      int cen_x,
      int cen_y,
      int z,
      int color,
      int fast_angle,
      int angle_max)
    {
        if (this.alpha_mode == 0)
        {
            this.fillCirclePoly(rx, ry, cen_x, cen_y, z, color, fast_angle, angle_max, 1);
        }
        else
        {
            if (this.alpha_mode != 1)
                return;
            this.fillCirclePoly(rx, ry, cen_x, cen_y, z, color, fast_angle, angle_max, 2);
        }
    }
    /// <summary>
    /// Fills an ellipse centred on (x, y) by asking fillRoundRect for a 2rx by 2ry box whose corner
    /// size equals the whole box. For example, x=100 and rx=10 give a left edge of 90 and a width
    /// of 20.
    /// </summary>
    void _fillCircle(int x, int y, int rx, int ry)
    {
        this.fillRoundRect(x - rx, y - ry, rx * 2, ry * 2, rx * 2, ry * 2);
    }
    /// <summary>
    /// Outline counterpart of fillCircleHalf: flag 1 for alpha_mode 0, flag 2 for alpha_mode 1, and
    /// nothing for other modes.
    /// </summary>
    void drawCircleHalf(
      int rx,
      int ry,
      int cen_x,
      int cen_y,
      int z,
      int color,
      int fast_angle,
      int angle_max)
    {
        if (this.alpha_mode == 0)
        {
            this.drawCirclePoly(rx, ry, cen_x, cen_y, z, color, fast_angle, angle_max, 1);
        }
        else
        {
            if (this.alpha_mode != 1)
                return;
            this.drawCirclePoly(rx, ry, cen_x, cen_y, z, color, fast_angle, angle_max, 2);
        }
    }
    /// <summary>
    /// Outlines an ellipse around (x, y) the same way _fillCircle fills one, using drawRoundRect
    /// with corners as large as the box.
    /// </summary>
    void _drawCircle(int x, int y, int rx, int ry)
    {
        this.drawRoundRect(x - rx, y - ry, rx * 2, ry * 2, rx * 2, ry * 2);
    }
    /// <summary>
    /// Always passes flag 1 to fillRoundRectPoly, whatever alpha_mode is.
    /// </summary>
    void fillRoundRectHalf(
      int w,
      int h,
      int rw,
      int rh,
      int x,
      int y,
      int z,
      int color)
    {
        this.fillRoundRectPoly(w, h, rw, rh, x, y, z, color, 1);
    }
    /// <summary>
    /// Fills a rounded rectangle from three bands plus four quarter-ellipse corners. rw and rh are
    /// full corner diameters, so each corner has radii rw/2 and rh/2.
    /// </summary>
    void fillRoundRectPoly(
      int w,
      int h,
      int rw,
      int rh,
      int x,
      int y,
      int z,
      int color,
      int flg)
    {
        // Corners larger than the box are clamped to it, so rw = w makes the ends fully round.
        if (rw > w)
            rw = w;
        if (rh > h)
            rh = h;
        int halfRw = rw / 2;
        int halfRh = rh / 2;
        this.drawLinePoly(x + halfRw, y + 2, x + halfRw, y + h - 2, z, color, flg);
        this.drawLinePoly(x + 2, y + halfRh, x + w - 2, y + halfRh, z, color, flg);
        // The bands are a top strip between the corners, a full-width middle band and a bottom
        // strip. For w=100, h=60 and rw=rh=20, the top strip starts at x+10 and is 80 by 10, the
        // middle band starts at y+10 and is 100 by 40, and the bottom strip starts at y+50 and is
        // 80 by 10.
        this.fillRectPolyAng(x + halfRw, y, z, w - rw, halfRh, color, flg, 0);
        this.fillRectPolyAng(x, y + halfRh, z, w, h - rh, color, flg, 0);
        this.fillRectPolyAng(x + halfRw, y + h - halfRh, z, w - rw, halfRh, color, flg, 0);
        // Corner arcs cover 180-269 at top-left, 270-359 at top-right, 0-89 at bottom-right and
        // 90-179 at bottom-left. The bottom centres sit one pixel above y + h - halfRh.
        this.fillCirclePoly(halfRw, halfRh, x + halfRw, y + halfRh, z, color, 180, 269, flg);
        this.fillCirclePoly(halfRw, halfRh, x + w - halfRw, y + halfRh, z, color, 270, 359, flg);
        this.fillCirclePoly(halfRw, halfRh, x + w - halfRw, y + h - halfRh - 1, z, color, 0, 89, flg);
        this.fillCirclePoly(halfRw, halfRh, x + halfRw, y + h - halfRh - 1, z, color, 90, 179, flg);
    }
    /// <summary>
    /// Always uses flag 1, like fillRoundRectHalf.
    /// </summary>
    void drawRoundRectHalf(
      int w,
      int h,
      int rw,
      int rh,
      int x,
      int y,
      int z,
      int color)
    {
        this.drawRoundRectPoly(w, h, rw, rh, x, y, z, color, 1);
    }
    /// <summary>
    /// Outlines a rounded rectangle, clamping rw and rh as fillRoundRectPoly does. It draws four
    /// straight edges that stop where the corner arcs begin, then the same four quarter arcs.
    /// </summary>
    void drawRoundRectPoly(
      int w,
      int h,
      int rw,
      int rh,
      int x,
      int y,
      int z,
      int color,
      int flg)
    {
        if (rw > w)
            rw = w;
        if (rh > h)
            rh = h;
        int halfRw = rw / 2;
        int halfRh = rh / 2;
        this.drawLinePoly(x + halfRw, y, x + w - halfRw, y, z, color, flg);
        this.drawLinePoly(x + w, y + halfRh, x + w, y + h - halfRh, z, color, flg);
        this.drawLinePoly(x + w - halfRw, y + h, x + halfRw, y + h, z, color, flg);
        this.drawLinePoly(x, y + h - halfRh, x, y + halfRh, z, color, flg);
        this.drawCirclePoly(halfRw, halfRh, x + halfRw, y + halfRh, z, color, 180, 269, flg);
        this.drawCirclePoly(halfRw, halfRh, x + w - halfRw, y + halfRh, z, color, 270, 359, flg);
        this.drawCirclePoly(halfRw, halfRh, x + w - halfRw, y + h - halfRh - 1, z, color, 0, 89, flg);
        this.drawCirclePoly(halfRw, halfRh, x + halfRw, y + h - halfRh - 1, z, color, 90, 179, flg);
    }
    /// <summary>
    /// Unpacks color with red in bits 16-23, green in 8-15 and blue in 0-7, each scaled to 0..1.
    /// alpha_mode 0 draws at half alpha with normal blending; every other mode draws opaque with
    /// additive blending.
    /// </summary>
    void drawLineHalf(int x, int y, int x2, int y2, int z, int color)
    {
        if (this.alpha_mode == 0)
        {
            this.drawLine(x, y, x2, y2, new Color((float)((color >> 16 & (int)byte.MaxValue)) / (float)byte.MaxValue, (float)((color >> 8 & (int)byte.MaxValue)) / (float)byte.MaxValue, (float)((color & (int)byte.MaxValue)) / (float)byte.MaxValue, 0.5f), 1f, Globals.Def.SPR_BLEND_NORMAL);
        }
        else
        {
            this.drawLine(x, y, x2, y2, new Color((float)((color >> 16 & (int)byte.MaxValue)) / (float)byte.MaxValue, (float)((color >> 8 & (int)byte.MaxValue)) / (float)byte.MaxValue, (float)((color & (int)byte.MaxValue)) / (float)byte.MaxValue, 1f), 1f, Globals.Def.SPR_BLEND_ADD);
        }
    }
    /// <summary>
    /// When draw_pos_bai_flg is set, position and size are doubled before the 2D offsets are added,
    /// and the offsets themselves are not scaled. For example, x=10 with an offset of 5 lands at
    /// 25. The colour comes from req_col2.
    /// </summary>
    void drawRect(float x, float y, float w, float h)
    {
        if (this.draw_pos_bai_flg != 0)
        {
            x *= 2f;
            y *= 2f;
            w *= 2f;
            h *= 2f;
        }
        x += this.sys_2d_ofs_x;
        y += this.sys_2d_ofs_y;
        this.drawRect(x, y, w, h, this.req_col2);
    }
    /// <summary>
    /// Reads a little-endian 16-bit value: bytes 0x34 then 0x12 give 0x1234. The cast to short
    /// makes values from 0x8000 up negative.
    /// </summary>
    private short get_s_data_buff(byte[] buff, int pos)
    {
        return (short)((int)buff[pos] + ((int)buff[pos + 1] << 8));
    }
    /// <summary>
    /// Writes the low two bytes of data at pos, low byte first; higher bits are dropped.
    /// </summary>
    private void set_s_data_buff(int data, byte[] buff, int pos)
    {
        for (int index = 0; index < 2; ++index)
            buff[pos + index] = (byte)(data >> index * 8 & (int)byte.MaxValue);
    }
    /// <summary>
    /// Reads four bytes at pos as a little-endian 32-bit int, least significant byte first.
    /// </summary>
    private int get_i_data_buff(byte[] buff, int pos)
    {
        return (int)buff[pos] + ((int)buff[pos + 1] << 8) | (int)buff[pos + 2] << 16 | (int)buff[pos + 3] << 24;
    }
    /// <summary>
    /// Writes data as four little-endian bytes, the inverse of get_i_data_buff.
    /// </summary>
    private void set_i_data_buff(int data, byte[] buff, int pos)
    {
        for (int index = 0; index < 4; ++index)
            buff[pos + index] = (byte)(data >> index * 8 & (int)byte.MaxValue);
    }
    /// <summary>
    /// Converts degrees to radians, so 180 gives pi.
    /// </summary>
    private float toRadians(float f)
    {
        return (float)((double)f * System.Math.PI / 180.0);
    }
    /// <summary>
    /// Takes the absolute value by negation. int.MinValue has no positive counterpart, so unchecked
    /// negation returns it unchanged.
    /// </summary>
    private int j_abs(int num)
    {
        if (num < 0)
            num *= -1;
        return num;
    }
    /// <summary>
    /// Fills uni from the resource read as "sjis". Tokens of hex digits are separated by tab, CR or
    /// LF and alternate between a key and the character it maps to: tokens "8140" then "3000" map
    /// key 0x8140 to char U+3000. Runs of separators yield no empty tokens. A token that is not hex
    /// makes Convert.ToInt32 throw a FormatException.
    /// </summary>
    public void sjis_tbl_set()
    {
        // 0 while expecting a key, 1 while expecting its value.
        int state = 0;
        int length;
        byte[] buff = sysFile.fread_buff("sjis", out length);
        System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
        int key = 0;
        for (int index = 0; index < length; ++index)
        {
            if ((int)buff[index] != 9 && (int)buff[index] != 13 && (int)buff[index] != 10)
            {
                // Each byte becomes one char, so the file is read as single-byte text.
                stringBuilder.Append((char)buff[index]);
            }
            else
            {
                if (stringBuilder.Length > 0)
                {
                    if (state == 0)
                    {
                        key = Convert.ToInt32(stringBuilder.ToString(), 16);
                        state = 1;
                    }
                    else
                    {
                        char value = (char)Convert.ToInt32(stringBuilder.ToString(), 16);
                        this.uni.Add((object)key, (object)value);
                        state = 0;
                    }
                    stringBuilder.Length = 0;
                }
            }
        }
        // A last token with no separator after it is still stored, as a value under the current
        // key.
        if (stringBuilder.Length <= 0)
            return;
        char ch = (char)Convert.ToInt32(stringBuilder.ToString(), 16);
        this.uni.Add((object)key, (object)ch);
    }
    /// <summary>
    /// Converts up to length bytes from start into a string through uni. Codes missing from uni are
    /// dropped rather than replaced.
    /// </summary>
    private string sjis_to_unicode(sbyte[] buff, int start, int length)
    {
        System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
        for (int index = 0; index < length && start + index < buff.Length; ++index)
        {
            // The sbyte is reinterpreted as 0..255 so lead-byte ranges can be compared.
            byte lead = (byte)buff[start + index];
            if ((int)lead >= 128)
            {
                // Bytes 128-159 and 224-255 start a two-byte code built as lead*256+trail; 0x82
                // then 0xA0 gives 0x82A0, and advancing index consumes the trail byte. Bytes
                // 160-223 and bytes below 128 fall through to the single-byte lookup.
                if ((int)lead < 160 || (int)lead >= 224)
                {
                    byte trail = (byte)buff[start + index + 1];
                    ++index;
                    int code = (int)lead << 8 | (int)trail;
                    if (this.uni.ContainsKey((object)code))
                    {
                        char ch = (char)this.uni[(object)code];
                        stringBuilder.Append(ch);
                    }
                    continue;
                }
            }
            int single = (int)lead;
            if (this.uni.ContainsKey((object)single))
                stringBuilder.Append(this.uni[(object)single]);
        }
        return stringBuilder.ToString();
    }
    /// <summary>
    /// Runs the exit confirmation according to game_end_flg. State 2 releases the news window,
    /// selects choice 1, resets the cursor and moves to 3. State 3 draws the two-choice dialog and
    /// reads input. Choosing the highlighted option again confirms it: choice 0 quits the
    /// application, and choice 1 sets the flag to 4, which req_init turns back to 0.
    /// </summary>
    private void draw_end_dialog(gameSystem.GameLib app)
    {
        int saveBaiFlg = this.draw_pos_bai_flg;
        if (gameLibWork.game_end_flg == 2)
        {
            this.news_window_release();
            gameLibWork.end_idx = (byte)1;
            this.icade_key_csr_init();
        }
        // The dialog is laid out in unscaled coordinates, so draw_pos_bai_flg is forced to 0 here
        // and restored afterwards. sysTim advances and curTim cycles 0, 1, 2.
        if (gameLibWork.game_end_flg >= 2)
        {
            ++app.sysTim;
            app.curTim = app.sysTim % 3;
            this.draw_pos_bai_flg = 0;
            if (gameLibWork.game_end_flg > 2)
            {
                // Key request suppression is cleared while the dialog runs and put back before
                // leaving.
                sbyte save_sys_key_req_non_flg = app.sys_key_req_non_flg;
                app.sys_key_req_non_flg = (sbyte)0;
                this.sys_2d_ofs_x = 0;
                this.sys_2d_ofs_y = 0;
                this.__setColor(app, 0);
                // Covers the whole screen before drawing the dialog window on top.
                this._fillRect(0, 0, game_disp_width, game_disp_height);
                this.window_draw(app, 150, 90, 500, 300, 128);
                app.end_idx = (byte)this.icade_key_csr_get((int)app.end_idx);
                this.__setColor(app, 16777215);
                if (japan)
                    this.drawStringCenter("ゲームを終了しますか?", 400, 150);
                else
                    this.drawStringCenter("Do you want to exit?", 400, 150);
                for (int index = 0; index < 2; ++index)
                {
                    // The choice under the cursor gets cursor style 0 and the other gets style 3.
                    int csr = 3;
                    if (index == (int)app.end_idx)
                        csr = 0;
                    this.sys_key_req_num_tag(index, 1);
                    this.window_draw(app, 264, 231 + index * 72, 272, KEY_DIR_31, 4194304);
                    this.draw_cur_area(app, 268, 235 + index * 72, 264, KEY_DIR_21, csr, KEY_DIR_10 + index);
                    this.__setColor(app, 16777215);
                    int flg = 1;
                    if (index == (int)app.end_idx)
                    {
                        this.__setColor(app, 16773542);
                        this.setHutiColor(app, 16738052);
                        // Only the highlighted choice gets flag bit 4, together with its highlight
                        // and outline colours.
                        flg |= 4;
                    }
                    if (japan)
                        this.drawString_sub(app, ask_str[index], 400, 240 + index * 72, flg);
                    else
                        this.drawString_sub(app, e_ask_str[index], 400, 240 + index * 72, flg);
                }
                this.sys_2d_ofs_x = 0;
                this.sys_2d_ofs_y = 0;
                // A press of one of the masked keys is mapped to a choice index. Pressing the
                // highlighted choice confirms it; pressing the other one moves the cursor there
                // and plays a different sound.
                if ((app.joyTrg & 25165824L) != 0L)
                {
                    int scKeyIdx = this.get_sc_key_idx(app.joyTrg & 25165824L);
                    if ((int)app.end_idx == scKeyIdx)
                    {
                        this.snd_req_sub(app, KEY_DIR_4, 1);
                        if (scKeyIdx == 0)
                            Application.Quit();
                        else
                            app.game_end_flg = (byte)4;
                    }
                    else
                    {
                        app.end_idx = (byte)scKeyIdx;
                        this.icade_key_csr_set((int)app.end_idx);
                        this.snd_req_sub(app, 16, 1);
                    }
                }
                app.sys_key_req_non_flg = save_sys_key_req_non_flg;
            }
            else
                gameLibWork.game_end_flg = (byte)3;
            this.draw_pos_bai_flg = saveBaiFlg;
        }
    }
    /// <summary>
    /// Stores the offset in draw_pofs; g2d_init resets it to 0.
    /// </summary>
    private void set_draw_pofs(float _pofs)
    {
        this.draw_pofs = _pofs;
    }
    /// <summary>
    /// Clears the screen to colour 0 with no 2D offset, then draws the texture in slot
    /// sys_tex_font[7] centred. For example, a 400-wide image on an 800-wide display starts at
    /// x=200.
    /// </summary>
    public void init_start_draw()
    {
        this.sys_2d_ofs_x = 0;
        this.sys_2d_ofs_y = 0;
        this.__setColor(gameLibWork, 0);
        this._fillRect(0, 0, game_disp_width, game_disp_height);
        int tex = this.sys_tex_font[7];
        int texW = this.tex_getWidth(tex);
        int texH = this.tex_getHeight(tex);
        int x = (game_disp_width - texW) / 2;
        int y = (game_disp_height - texH) / 2;
        this.SprReq(tex, x, y, -1, -1, -1, -1, 0, 0, 100, 100, 0, -1, 0);
    }
    /// <summary>
    /// Frees the texture init_start_draw shows, marks its slot -1 and raises
    /// GSYS.res_unload_req_flg.
    /// </summary>
    public void init_start_end()
    {
        this.deleteTexture(this.sys_tex_font[7]);
        this.sys_tex_font[7] = -1;
        GSYS.res_unload_req_flg = 1;
    }
    /// <summary>
    /// Binding calls opened with priritec_plugin_reset are closed with priritec_plugin_end straight
    /// after, so each pair stays balanced.
    /// </summary>
    private int crack_chk()
    {
        Binding.priritec_plugin_reset();
        int result = Binding.crack_chk();
        Binding.priritec_plugin_end();
        return result;
    }
    /// <summary>
    /// Passes straight through to Binding without the reset/end pair.
    /// </summary>
    private int xplay_chk()
    {
        return Binding.xplay_chk();
    }
    private int xplay_key_chk()
    {
        return Binding.xplay_key_chk();
    }
    /// <summary>
    /// Mode 0 queries Binding.netWorkCheck and caches the answer in network_act; any other mode
    /// returns the cached value.
    /// </summary>
    private bool network_act_chk(int mode)
    {
        if (mode == 0)
            this.network_act = Binding.netWorkCheck();
        return this.network_act;
    }
    private int jump_web_page2(string url, string err_url)
    {
        Binding.priritec_plugin_reset();
        int result = Binding.jump_web_page2(url, err_url);
        Binding.priritec_plugin_end();
        return result;
    }
    private void otoiawase_req()
    {
        Binding.priritec_plugin_reset();
        Binding.otoiawase_req("APP_ID_PLACEHOLDER");
        Binding.priritec_plugin_end();
    }
    /// <summary>
    /// news_flg records whether the news window is open: 0 for closed, 1 for open.
    /// </summary>
    private void news_window_init()
    {
        this.news_flg = (byte)0;
    }
    /// <summary>
    /// Opens the news window once; further calls do nothing until news_window_release clears the
    /// flag. The window is placed 4 pixels right of view_x and 80 pixels above the camera's bottom
    /// edge.
    /// </summary>
    private void news_window_ctrl()
    {
        if ((int)this.news_flg != 0)
            return;
        int x = (int)((double)this.view_x + 4.0);
        int y = (int)((double)this.camera.pixelHeight - 80.0);
        this.news_flg = (byte)1;
        // This plugin reset is matched by priritec_plugin_end in news_window_release, not in this
        // method.
        Binding.priritec_plugin_reset();
        Binding.news_req(x, y);
    }
    /// <summary>
    /// Closes the news window and ends the plugin session only if one was opened.
    /// </summary>
    private void news_window_release()
    {
        if ((int)this.news_flg == 0)
            return;
        Binding.news_release();
        Binding.priritec_plugin_end();
        this.news_flg = (byte)0;
    }
    /// <summary>
    /// Advances the web view phase by one step per call. Phase 1 checks the network and either
    /// opens the view (phase 2) or switches to the error box (phase 3). In phase 2 or 3, the SOFT1
    /// key closes it, returns 1 for that call and goes back to phase 0. Phase 0 returns 0 and does
    /// nothing.
    /// </summary>
    private int web_view_ctrl(gameSystem.GameLib app)
    {
        int result = 0;
        switch (web_view_ctrl_pha)
        {
            case 1:
                if (this.network_act_chk(0))
                {
                    GSYS.webViewReq(web_view_url, web_view_ml, web_view_mt, web_view_mr, web_view_md);
                    web_view_ctrl_pha = 2;
                }
                else
                {
                    web_view_ctrl_pha = 3;
                }
                break;
            case 2:
                if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L)
                {
                    GSYS.webViewExit();
                    result = 1;
                    web_view_ctrl_pha = 0;
                }
                break;
            case 3:
                if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L)
                {
                    GSYS.webViewExit();
                    result = 1;
                    web_view_ctrl_pha = 0;
                }
                break;
        }
        return result;
    }
    /// <summary>
    /// Draws a translucent frame extending 10 pixels beyond the web view rectangle on each side. In
    /// phase 3 it also fills the rectangle and centres a connection-failure message, raised by
    /// KEY_DIR_MOVE above the middle.
    /// </summary>
    private void web_view_ctrl_draw(gameSystem.GameLib app)
    {
        int margin = 10;
        int w = this.web_view_window_w + margin * 2;
        int h = web_view_window_h + margin * 2;
        int x = web_view_window_x - margin;
        int y = this.web_view_window_y - margin;
        this.fillRectRGB(x, y, w, h, -1728053248, 0, 1);
        switch (web_view_ctrl_pha)
        {
            case 3:
                int textOfs = KEY_DIR_MOVE;
                int width = web_view_window_w;
                int height = web_view_window_h;
                int renderX = web_view_window_x;
                int renderY = web_view_window_y;
                this.__setColor(app, 16777215);
                this.fillRect(renderX, renderY, width, height);
                this.__setColor(app, 0);
                this.drawStringCenter("通信できませんでした。通信状況をご確認ください。", game_disp_width / 2, renderY + height / 2 - textOfs);
                break;
        }
    }
    /// <summary>
    /// Takes a web view rectangle in game coordinates and converts it into pixel margins from each
    /// screen edge. It then sets phase 1 so that web_view_ctrl opens the view on its next call.
    /// </summary>
    private void web_view_req(string url, int mx, int my, int mw, int mh)
    {
        float scale = this.view_scale;
        float pixelWidth = (float)Globals.GlobalState.main_camear.pixelWidth;
        float pixelHeight = (float)Globals.GlobalState.main_camear.pixelHeight;
        int screenWidth = (int)this.screen_width;
        int screenHeight = (int)this.screen_height;
        // The game area is scaled by view_scale and centred in the camera; a negative centring
        // offset is clamped to 0.
        float scaledW = (float)System.Math.Round((double)((float)screenWidth * scale));
        float scaledH = (float)System.Math.Round((double)((float)screenHeight * scale));
        float ofsX = (pixelWidth - scaledW) / 2f;
        if ((double)ofsX < 0.0)
            ofsX = 0.0f;
        float ofsY = (pixelHeight - scaledH) / 2f;
        if ((double)ofsY < 0.0)
            ofsY = 0.0f;
        // Example: a screen 800 wide, scale 1.5 and a camera 1400 pixels wide give a scaled width
        // of 1200 and ofsX 100. With mx=100 and mw=200, ml = 150+100 = 250, the right edge is
        // 450+100 = 550, and mr = 1400-550 = 850.
        float left = (float)System.Math.Round((double)((float)mx * scale));
        float top = (float)System.Math.Round((double)((float)my * scale));
        int ml = (int)((double)left + (double)ofsX);
        int mt = (int)((double)top + (double)ofsY);
        float right = (float)System.Math.Round((double)((float)(mx + mw) * scale));
        float bottom = (float)System.Math.Round((double)((float)(my + mh) * scale));
        int mr = (int)((double)pixelWidth - ((double)right + (double)ofsX));
        int md = (int)((double)pixelHeight - ((double)bottom + (double)ofsY));
        this.web_view_window_x = mx;
        this.web_view_window_y = my;
        this.web_view_window_w = mw;
        this.web_view_window_h = mh;
        this.web_view_url = url;
        this.web_view_ml = ml;
        this.web_view_mt = mt;
        this.web_view_mr = mr;
        this.web_view_md = md;
        this.web_view_ctrl_pha = (byte)1;
    }
    private void web_view_exit()
    {
        GSYS.webViewExit();
    }
    private void web_view_pageUp()
    {
        GSYS.webViewPageUp();
    }
    private void web_view_pageDown()
    {
        GSYS.webViewPageDown();
    }
    /// <summary>
    /// Toggles the cameras in slots 1-9; Unity's bool conversion skips slots that are null or
    /// destroyed.
    /// </summary>
    public void g2d_camera_enable()
    {
        for (int index = 1; index < 10; ++index)
        {
            if ((bool)((UnityEngine.Object)gameSystem.gcam_tbl[index]))
                gameSystem.gcam_tbl[index].camera.enabled = true;
        }
    }
    public void g2d_camera_disable()
    {
        for (int index = 1; index < 10; ++index)
        {
            if ((bool)((UnityEngine.Object)gameSystem.gcam_tbl[index]))
                gameSystem.gcam_tbl[index].camera.enabled = false;
        }
    }
    /// <summary>
    /// Creates nine camera/mesh pairs in slots 1-9 and leaves slot 0 null. It also allocates 3000
    /// four-vertex request slots and resets material caching and clipping.
    /// </summary>
    private void g2d_init(int w, int h)
    {
        // With culling mask 0 the main camera renders no layer, so all 2D output comes from the
        // layer cameras.
        this.camera.cullingMask = 0;
        gameSystem.gcam_tbl[0] = (GameObject)null;
        for (int index = 1; index < 10; ++index)
        {
            gameSystem.gcam_tbl[index] = new GameObject();
            gameSystem.gcam_tbl[index].name = "camera " + (object)index;
            gameSystem.gcam_tbl[index].AddComponent<Camera>();
            // Depth-only clearing lets each layer camera draw over what the earlier ones produced.
            gameSystem.gcam_tbl[index].camera.clearFlags = CameraClearFlags.Depth;
            gameSystem.gobj2d_tbl[index] = new GameObject();
            gameSystem.gobj2d_tbl[index].name = "mesh " + (object)index;
            gameSystem.gobj2d_tbl[index].AddComponent<MeshFilter>();
            gameSystem.gobj2d_tbl[index].AddComponent<MeshRenderer>();
            gameSystem.gobj2d_tbl[index].GetComponent<MeshFilter>().mesh = new Mesh();
            this.layer_zoom[index] = 1f;
        }
        gameSystem.mtl_dict = new Dictionary<long, int>();
        gameSystem.mtl_idx = 0;
        for (int index = 0; index < 3000; ++index)
        {
            gameSystem.req_vert[index] = new Vector3[4];
            gameSystem.req_uv[index] = new Vector2[4];
            gameSystem.req_col[index] = new Color[4];
        }
        this.pofs = 0.0f;
        this.draw_pofs = 0.0f;
        gameSystem.fonty = 2;
        this.tex_font_init();
        for (int index = 0; index < 10; ++index)
            this.save_clip[index] = new int[4];
        this.disp_width = w;
        this.disp_height = h;
        this.save_clip_idx = 0;
        this.setClip(0, 0, game_disp_width, game_disp_height);
    }
    /// <summary>
    /// Fits the disp_width by disp_height game area into the camera with one uniform scale and
    /// centres it. For a 1280x720 camera and an 800x600 game, scaleX is 1.6 and scaleY is 1.2, so
    /// the scale is 1.2. That gives a 960x720 view at x=160, a viewport x of 0.125 and a width of
    /// 0.75.
    /// </summary>
    private void g2d_camera_init(float zoom)
    {
        float scaleX = (float)this.camera.pixelWidth / this.disp_width;
        float scaleY = (float)this.camera.pixelHeight / this.disp_height;
        this.gcam.camera.ResetWorldToCameraMatrix();
        this.gcam.camera.ResetProjectionMatrix();
        this.gcam.camera.depth = (float)this.cam_layer;
        // Each layer camera renders only the Unity layer equal to its cam_layer, and its depth
        // makes later layers draw on top.
        this.gcam.camera.cullingMask = 1 << this.cam_layer;
        if ((double)scaleX < (double)scaleY)
            this.view_scale = scaleX;
        else
            this.view_scale = scaleY;
        float viewW = this.disp_width * this.view_scale;
        float viewH = this.disp_height * this.view_scale;
        float viewX = ((float)this.camera.pixelWidth - viewW) / 2f;
        float viewY = ((float)this.camera.pixelHeight - viewH) / 2f;
        this.gcam.camera.rect = new Rect(viewX / (float)this.camera.pixelWidth, viewY / (float)this.camera.pixelHeight, viewW / (float)this.camera.pixelWidth, viewH / (float)this.camera.pixelHeight);
        // The orthographic half-height is half the game height divided by zoom, so zoom 2 shows
        // half as much.
        this.gcam.camera.orthographicSize = this.disp_height / 2f / zoom;
        this.view_x = viewX;
        this.view_y = viewY;
        this.gcam.camera.orthographic = true;
        this.gcam.camera.nearClipPlane = 0.3f;
        this.gcam.camera.farClipPlane = 3001f;
        // The camera sits over the game area's centre, shifted half a pixel, at z 3000. The
        // 180-degree turn about X makes it look toward smaller z, with screen y growing downward.
        this.gcam.camera.transform.position = new Vector3((float)((double)this.disp_width / 2.0 + 0.5), (float)((double)this.disp_height / 2.0 + 0.5), 3000f);
        this.gcam.camera.transform.rotation = new Quaternion(1f, 0.0f, 0.0f, 0.0f);
    }
    /// <summary>
    /// Starts a new run of layers: hides every layer camera and mesh, empties both request counts
    /// and selects layer 1. An exit flag of 4 is cleared here.
    /// </summary>
    public void req_init()
    {
        for (int index = 1; index < 10; ++index)
        {
            gameSystem.gcam_tbl[index].SetActiveRecursively(false);
            gameSystem.gobj2d_tbl[index].SetActiveRecursively(false);
        }
        req_cnt = 0;
        gameSystem.g3d_req_cnt = 0;
        this.cam_layer = 1;
        if (gameLibWork.game_end_flg != (byte)4)
            return;
        gameLibWork.game_end_flg = (byte)0;
    }
    /// <summary>
    /// Binds gcam and gobj2d to the current cam_layer slot and sets up its camera for zoom. It puts
    /// the mesh on the matching Unity layer so only that camera sees it. This must run before
    /// req_flush, which builds into gobj2d.
    /// </summary>
    public void g2d_req_init(float zoom)
    {
        this.gcam = gameSystem.gcam_tbl[this.cam_layer];
        this.gobj2d = gameSystem.gobj2d_tbl[this.cam_layer];
        this.g2d_camera_init(zoom);
        this.gobj2d.layer = this.cam_layer;
        this.gcam.SetActiveRecursively(true);
        this.gobj2d.SetActiveRecursively(true);
    }
    /// <summary>
    /// Returns a cached material for a combination of table indices and a texture number. The
    /// shader is compiled from text only the first time that combination is seen.
    /// </summary>
    private Material makeMaterial(
      int properties_idx,
      int zwrite_idx,
      int dblend_idx,
      int cull_idx,
      int bind_idx,
      int combine_idx,
      int tno)
    {
        Material material;
        // Packs the indices as decimal digits, multiplies by 1000 and adds tno. zwrite 1, blend 2,
        // cull 1, bind 1, combine 0 and tno 5 give 11210*1000+5 = 11210005. Keys stay distinct
        // only while each index is below 10 and tno is below 1000.
        long key = ((long)properties_idx + (long)(zwrite_idx * 10) + (long)(dblend_idx * 100) + (long)(cull_idx * 1000) + (long)(bind_idx * 10000) + (long)(combine_idx * 100000)) * 1000L + (long)tno;
        if (gameSystem.mtl_dict.ContainsKey(key))
        {
            int mtlNo = gameSystem.mtl_dict[key];
            material = gameSystem.mtl_tbl[mtlNo];
        }
        else
        {
            string shaderHead = "Shader \"Material\" {";
            // Only textured shaders (bind_idx 1) declare _MainTex and get a SetTexture stage.
            if (bind_idx == 1)
                shaderHead = shaderHead + "\tProperties {\t\t_MainTex (\"Texture\", 2D) = \"white\" {}\t" + gameSystem.properties_tbl[properties_idx] + "\t}";
            string shaderBody = shaderHead + "\tSubShader {\t\tPass {\t\t" + gameSystem.zwrite_tbl[zwrite_idx] + "\t\t" + gameSystem.blend_tbl[dblend_idx] + "\t\t" + gameSystem.cull_tbl[cull_idx] + "\t\t\tLighting Off\tZTest Less\tAlphaTest Greater 0\t\t\tBindChannels {\t\t\t\tBind \"Vertex\", vertex\t\t\t\tBind \"Color\", color\t\t\t" + gameSystem.bind_tbl[bind_idx] + "\t\t\t}";
            if (bind_idx == 1)
                shaderBody = shaderBody + "\t\t\tSetTexture [_MainTex] {\t\t\t" + gameSystem.combine_tbl[combine_idx] + "\t\t\t}";
            string shaderSrc = shaderBody + "} } }";
            gameSystem.mtl_dict.Add(key, gameSystem.mtl_idx);
            material = gameSystem.mtl_tbl[gameSystem.mtl_idx] = new Material(shaderSrc);
            ++gameSystem.mtl_idx;
        }
        // The texture is reassigned on every call, cached or not, so the material follows the
        // current TextureTable entry.
        if (bind_idx == 1)
            material.mainTexture = (Texture)gameSystem.TextureTable[tno];
        return material;
    }
    /// <summary>
    /// Drops the references held in the first 200 slots of mtl_tbl.
    /// </summary>
    private void deleteMaterial()
    {
        for (int index = 0; index < 200; ++index)
        {
            if ((bool)((UnityEngine.Object)gameSystem.mtl_tbl[index]))
                gameSystem.mtl_tbl[index] = (Material)null;
        }
    }
    /// <summary>
    /// Turns the queued draw requests into the current layer's mesh. Requests are sorted when mode
    /// is 0. Consecutive requests sharing flags, and the texture too when textured, become one
    /// submesh, and each submesh gets its material from makeMaterial.
    /// </summary>
    public void req_flush(int mode)
    {
        int vertCnt = 0;
        MeshRenderer meshRenderer = this.gobj2d.GetComponent<MeshRenderer>();
        MeshFilter meshFilter = this.gobj2d.GetComponent<MeshFilter>();
        Mesh mesh = meshFilter.mesh;
        int triCnt = 0;
        int mtlCnt = 0;
        int curMtl = -1;
        int vertOfs = 0;
        int triOfs = 0;
        int next = 0;
        int[] sortKeys = new int[1];
        this.dynamic_font_pos_recalc();
        mesh.Clear();
        if (mode == 0)
        {
            sortKeys = new int[req_cnt];
            for (int reqIdx = 0; reqIdx < req_cnt; ++reqIdx)
            {
                int sortKey = 0;
                int type = gameSystem.req_flg[reqIdx] & 3;
                int blend = gameSystem.req_flg[reqIdx] & 240;
                for (int v = 0; v < (int)gameSystem.req_vcnt[reqIdx]; ++v)
                {
                    if ((double)gameSystem.req_col[reqIdx][v].a != 1.0)
                    {
                        sortKey |= 33554432;
                        break;
                    }
                }
                if (blend == 16)
                    sortKey |= 33554432;
                if (type == 1)
                {
                    sortKey |= 16777216;
                    sortKey |= (int)gameSystem.req_tno[reqIdx] << 12;
                }
                // The index occupies the low 12 bits, and masking with 4095 below recovers it.
                sortKey |= reqIdx;
                sortKeys[reqIdx] = sortKey;
            }
            System.Array.Sort<int>(sortKeys);
        }
        // The first pass counts vertices and triangle indices and closes a submesh whenever the
        // next request differs in flags or, for textured requests, in texture. A request of v
        // vertices adds (v-2)*3 indices: 3 for a triangle, 6 for a quad.
        for (int i = 0; i < req_cnt; ++i)
        {
            int cur;
            if (mode == 0)
            {
                cur = sortKeys[i] & 4095;
                // For the last request, next keeps its old value, but the i == req_cnt - 1 test
                // below ends the group before next is read.
                if (i < req_cnt - 1)
                    next = sortKeys[i + 1] & 4095;
            }
            else
            {
                cur = i;
                // Mode 1 keeps submission order. next runs past the end only on the last request,
                // and the same test handles that case first.
                next = i + 1;
            }
            int type = gameSystem.req_flg[cur] & 3;
            gameSystem.req_mtl[cur] = (int)((ushort)mtlCnt);
            vertCnt += (int)gameSystem.req_vcnt[cur];
            triCnt += ((int)gameSystem.req_vcnt[cur] - 2) * 3;
            if (i == req_cnt - 1 || (int)gameSystem.req_flg[cur] != (int)gameSystem.req_flg[next] || type == 1 && (int)gameSystem.req_tno[cur] != (int)gameSystem.req_tno[next])
            {
                gameSystem.mtl_tcnt[mtlCnt] = triCnt;
                gameSystem.mtl_flg[mtlCnt] = gameSystem.req_flg[cur];
                gameSystem.mtl_tno[mtlCnt] = (int)gameSystem.req_tno[cur];
                // mtl_s keeps bits 24-30 of the key. Mode 1 always sets bit 25, so unsorted
                // submeshes always get zwrite index 1.
                if (mode == 0)
                    gameSystem.mtl_s[mtlCnt] = sortKeys[i] & 2130706432;
                else
                    gameSystem.mtl_s[mtlCnt] = 33554432;
                ++mtlCnt;
                triCnt = 0;
            }
        }
        mesh.subMeshCount = mtlCnt;
        Vector3[] vertices = new Vector3[vertCnt];
        Vector2[] uvs = new Vector2[vertCnt];
        Color[] colors = new Color[vertCnt];
        int[][] triangles = new int[mtlCnt][];
        for (int i = 0; i < mtlCnt; ++i)
            triangles[i] = new int[gameSystem.mtl_tcnt[i]];
        Material[] materials = new Material[mtlCnt];
        // The second pass copies vertices, UVs (textured requests only) and colours into shared
        // buffers. It writes triangle indices into the request's submesh and restarts the index
        // offset when the submesh changes.
        for (int i = 0; i < req_cnt; ++i)
        {
            int cur;
            if (mode == 0)
            {
                cur = sortKeys[i] & 4095;
            }
            else
            {
                cur = i;
            }
            int type = gameSystem.req_flg[cur] & 3;
            if (curMtl != (int)gameSystem.req_mtl[cur])
            {
                triOfs = 0;
                curMtl = (int)gameSystem.req_mtl[cur];
            }
            for (int v = 0; v < (int)gameSystem.req_vcnt[cur]; ++v)
                vertices[vertOfs + v] = gameSystem.req_vert[cur][v];
            if (type == 1)
            {
                for (int v = 0; v < (int)gameSystem.req_vcnt[cur]; ++v)
                    uvs[vertOfs + v] = gameSystem.req_uv[cur][v];
            }
            for (int v = 0; v < (int)gameSystem.req_vcnt[cur]; ++v)
                colors[vertOfs + v] = gameSystem.req_col[cur][v];
            // Vertices 0, 1, 2 form the first triangle, and a quad adds 2, 3, 0.
            triangles[curMtl][triOfs] = vertOfs;
            triangles[curMtl][triOfs + 1] = vertOfs + 1;
            triangles[curMtl][triOfs + 2] = vertOfs + 2;
            if ((int)gameSystem.req_vcnt[cur] == 4)
            {
                triangles[curMtl][triOfs + 3] = vertOfs + 2;
                triangles[curMtl][triOfs + 4] = vertOfs + 3;
                triangles[curMtl][triOfs + 5] = vertOfs;
            }
            vertOfs += (int)gameSystem.req_vcnt[cur];
            triOfs += ((int)gameSystem.req_vcnt[cur] - 2) * 3;
        }
        mesh.vertices = vertices;
        mesh.uv = uvs;
        mesh.colors = colors;
        for (int i = 0; i < mtlCnt; ++i)
        {
            int type = gameSystem.mtl_flg[i] & 3;
            int blend = gameSystem.mtl_flg[i] & 240;
            int blendIdx = blend >> 4;
            Material material = (Material)null;
            mesh.SetTriangles(triangles[i], i);
            int zwrite_idx;
            // Bit 25 of the kept key picks zwrite entry 1 instead of 0.
            if ((gameSystem.mtl_s[i] & 33554432) == 0)
            {
                zwrite_idx = 0;
            }
            else
            {
                zwrite_idx = 1;
            }
            if (type == 1)
            {
                int combine_idx;
                // Texture slot 199 uses combine entry 1; every other texture uses entry 0.
                if (gameSystem.mtl_tno[i] != 199)
                {
                    combine_idx = 0;
                }
                else
                {
                    combine_idx = 1;
                }
                material = this.makeMaterial(0, zwrite_idx, blendIdx, 1, 1, combine_idx, gameSystem.mtl_tno[i]);
            }
            else
            {
                material = this.makeMaterial(0, zwrite_idx, blendIdx, 1, 0, 0, 0);
            }
            materials[i] = material;
        }
        meshRenderer.materials = materials;
        // Counts are reset and cam_layer advanced only when something was queued, so an empty
        // flush leaves the same layer current.
        if (req_cnt <= 0 && gameSystem.g3d_req_cnt <= 0)
            return;
        req_cnt = 0;
        gameSystem.g3d_req_cnt = 0;
        ++this.cam_layer;
    }
    /// <summary>
    /// Replaces texture slot no with an image decoded from the named file. Type 0 uses point
    /// filtering and any other type bilinear, and LoadImage replaces the 4x4 starting size. Success
    /// returns no; any exception is swallowed and -1 is returned.
    /// </summary>
    private int makeTexture(int no, string name, int type)
    {
        int result = -1;
        try
        {
            this.deleteTexture(no);
            if (type == 0)
            {
                gameSystem.TextureTable[no] = new Texture2D(4, 4, TextureFormat.ARGB32, false);
                gameSystem.TextureTable[no].filterMode = FilterMode.Point;
            }
            else
            {
                gameSystem.TextureTable[no] = new Texture2D(4, 4, TextureFormat.ARGB32, false);
                gameSystem.TextureTable[no].filterMode = FilterMode.Bilinear;
            }
            int len;
            gameSystem.TextureTable[no].LoadImage(sysFile.fread_buff(name, out len));
            result = no;
        }
        catch (System.Exception)
        {
        }
        return result;
    }
    /// <summary>
    /// Same as the name-based overload, but decodes from a byte array already in memory.
    /// </summary>
    private int makeTexture(int no, byte[] buff, int type)
    {
        int result = -1;
        try
        {
            this.deleteTexture(no);
            if (type == 0)
            {
                gameSystem.TextureTable[no] = new Texture2D(4, 4, TextureFormat.ARGB32, false);
                gameSystem.TextureTable[no].filterMode = FilterMode.Point;
            }
            else
            {
                gameSystem.TextureTable[no] = new Texture2D(4, 4, TextureFormat.ARGB32, false);
                gameSystem.TextureTable[no].filterMode = FilterMode.Bilinear;
            }
            gameSystem.TextureTable[no].LoadImage(buff);
            result = no;
        }
        catch (System.Exception)
        {
        }
        return result;
    }
    /// <summary>
    /// Loads slot no from Resources by path and releases the previous entry with UnloadAsset,
    /// matching how assets loaded this way are freed. A missing or non-Texture2D asset leaves the
    /// slot null while still returning no.
    /// </summary>
    private int makeTexture_png(int no, string name, int type)
    {
        int result = -1;
        try
        {
            this.deleteTexture2(no);
            gameSystem.TextureTable[no] = (object)Resources.Load(name) as Texture2D;
            result = no;
        }
        catch (System.Exception)
        {
        }
        return result;
    }
    /// <summary>
    /// Destroys a texture made with new Texture2D and clears its slot; empty slots are ignored.
    /// </summary>
    public void deleteTexture(int no)
    {
        if (!((UnityEngine.Object)gameSystem.TextureTable[no] != (UnityEngine.Object)null))
            return;
        UnityEngine.Object.Destroy((UnityEngine.Object)gameSystem.TextureTable[no]);
        gameSystem.TextureTable[no] = (Texture2D)null;
    }
    /// <summary>
    /// Unloads a Resources-loaded texture instead of destroying it and clears its slot; empty slots
    /// are ignored.
    /// </summary>
    public void deleteTexture2(int no)
    {
        if (!((UnityEngine.Object)gameSystem.TextureTable[no] != (UnityEngine.Object)null))
            return;
        Resources.UnloadAsset((UnityEngine.Object)gameSystem.TextureTable[no]);
        gameSystem.TextureTable[no] = (Texture2D)null;
    }
    /// <summary>
    /// Returns the pixel size of the texture in slot no; the slot must hold a texture.
    /// </summary>
    private int tex_getWidth(int no)
    {
        return gameSystem.TextureTable[no].width;
    }
    private int tex_getHeight(int no)
    {
        return gameSystem.TextureTable[no].height;
    }
    /// <summary>
    /// pofs is reset to 0 by g2d_init.
    /// </summary>
    private void set_pofs(float ofs)
    {
        this.pofs = ofs;
    }
    private void set_draw_ofs(float ofx, float ofy)
    {
        this.draw_ofx = ofx;
        this.draw_ofy = ofy;
    }
}
