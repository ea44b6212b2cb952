public partial class gameSystem {
    /// <summary>
    /// Stores everything efe_draw and disp_efe_ctrl read on each frame. efe_draw_time counts down
    /// from time, and efe_draw_st_time keeps the start, so elapsed frames = st_time - time. Some
    /// effect numbers also get per-row slide data or fixed-point edge rates computed here. time
    /// must be positive for disp_efe_ctrl ever to see the counter reach 0.
    /// </summary>
    private void efe_set(gameSystem.GameLib app, int flg, int time, int spd, int bg, int key_wait) {
        int a;
        app.efe_draw_flg = flg;
        app.efe_draw_st_time = app.efe_draw_time = time;
        app.efe_draw_spd = spd;
        app.efe_draw_next_bg = bg;
        // A bg of 9 is replaced by the value in scr_hensu[556] rather than used directly.
        if (bg == 9)
            app.efe_draw_next_bg = app.scr_hensu[556];
        app.efe_draw_key_wait = key_wait;
        // Effects 4 and 5 use 30 rows. Each row gets a random start x of -(80 + 0..29 * 5), which
        // is -80 to -225 when NextRandom is non-negative.
        if (flg == 5 || flg == 4) {
            a = 0;
            while (a < 30) {
                app.efe_draw_slide_x[a] = (short)-(80 + (NextRandom(app) % 30) * 5);
                // The speed is in 1/32 pixel per frame, so that after time frames the row has
                // moved from its start to game_disp_width + 200. Example: width 240, x = -100,
                // time 20 gives (240+200+100)*32/20 = 864, and 20*864/32 = 540 pixels. time must
                // be non-zero because of the division.
                app.efe_draw_slide_spd[a] = (short)((game_disp_width + 40 + 160 - app.efe_draw_slide_x[a]) * 32 / time);
                a++;
            }
        } else if (flg == 20 || flg == 19) {
            a = 0;
            while (a < 15) {
                // Rows 0..14 start staggered left by 16 pixels each, at 0, -16, ... -224.
                app.efe_draw_slide_x[a] = (short)-(16 * a);
                // The speed is a whole number of pixels per frame covering 1.5 screen widths over
                // time frames. Example: width 240, time 20 gives 360/20 = 18.
                app.efe_draw_slide_spd[a] = (short)((game_disp_width / 2 + game_disp_width) / time);
                a++;
            }
            a = 15;
            while (a < 30) {
                // Rows 15..29 start at -120 and step right by 16, ending at 104.
                app.efe_draw_slide_x[a] = (short)(-120 + 16 * (a - 15));
                app.efe_draw_slide_spd[a] = (short)((game_disp_width / 2 + game_disp_width) / time);
                a++;
            }
        } else if (flg == 12 || flg == 11) {
            // Only the stored speed and background are zeroed. The local spd and bg keep the
            // caller's values and are used below as the x and y point where the four bars meet.
            app.efe_draw_spd = app.efe_draw_next_bg = 0;
            // The clamp only protects the divisions below. efe_draw_time was already stored from
            // the original time.
            if (time <= 0)
                time = 1;
            // A value of 120 for either coordinate means the screen centre.
            if (bg == 120)
                bg = game_disp_height / 2;
            if (spd == 120)
                spd = game_disp_width / 2;
            // Shift binds looser than minus, so the next lines shift (height - bg) and (width -
            // spd). Each entry is a 20.12 fixed-point growth per frame for the top, bottom, left
            // and right bars. Example: bg 50, time 4 gives (50<<12)/4 = 51200, which is 12.5
            // pixels per frame.
            app.efe_para_fix[0] = (bg << 12) / time;
            app.efe_para_fix[1] = (game_disp_height - bg << 12) / time;
            app.efe_para_fix[2] = (spd << 12) / time;
            app.efe_para_fix[3] = (game_disp_width - spd << 12) / time;
        }
    }
    /// <summary>
    /// Draws one frame of the effect chosen by efe_draw_flg, using the elapsed frame count to place
    /// its shapes. After disp_efe_ctrl ORs in 128 the value matches no case, so nothing is drawn.
    /// </summary>
    private void efe_draw(gameSystem.GameLib app) {
        int sta_y = game_disp_height;
        int a;
        int b;
        int i;
        int sta_x = 0;
        int f2;
        int back_y = game_disp_height - 116;
        int f;
        int r = game_disp_width;
        // With draw_pos_bai_flg clear, the 2D drawing offsets are reset so the effect is drawn in
        // plain screen coordinates.
        if (draw_pos_bai_flg == 0) {
            sta_y = game_disp_height;
            r = game_disp_width;
            sys_2d_ofs_x = 0;
            sys_2d_ofs_y = 0;
        }
        // In game phase 34 the string canvas is flushed first. Drawing is shifted right by 160
        // when btl_retry_flg is set, and the effects that use r cover only half the width.
        if (app.gamPha == 34) {
            str_canvas_flush();
            if (app.btl_retry_flg != 0) {
                sys_2d_ofs_x = 160;
                sys_2d_ofs_y = 0;
            } else {
                sys_2d_ofs_x = 0;
                sys_2d_ofs_y = 0;
            }
            r = game_disp_width / 2;
        }
        switch (app.efe_draw_flg) {
            case 10:
            case 1:
                back_y = game_disp_height;
                // The fill in the colour col_tbl[next_bg] only happens on frames where time is a
                // multiple of spd, so spd must be non-zero. sta_x is still 0, so the fill starts
                // at the top-left corner.
                if (app.efe_draw_time % app.efe_draw_spd == 0) {
                    __setColor(app, col_tbl[app.efe_draw_next_bg]);
                    _fillRect(0, sta_x, r, back_y);
                }
                app.map_rewrite_flg = 1;
                break;
            case 2:
                __setColor(app, 0);
                // The bar width shrinks from r/12 - 2 by spd per elapsed frame and is clamped at
                // 0. Each bar is right-aligned in its 20-pixel cell. Example: r 240, elapsed 3,
                // spd 2 gives a = 20 - 6 - 2 = 12, so bar 0 spans x 8..20.
                a = r / 12 - (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_spd - 2;
                if (a < 0)
                    a = 0;
                // A non-zero next_bg overrides the height of the bars.
                if (app.efe_draw_next_bg != 0)
                    sta_y = app.efe_draw_next_bg;
                i = 0;
                while (i < 12) {
                    _fillRect(i * 20 + 20 - a, sta_x, a, sta_y);
                    i++;
                }
                app.map_rewrite_flg = 1;
                break;
            case 3:
                __setColor(app, 0);
                // This is the reverse of effect 2: bars start 2 pixels wide, grow by spd per frame
                // left-aligned in each cell, and are capped at r/12.
                a = (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_spd + 2;
                if (a > r / 12)
                    a = r / 12;
                if (app.efe_draw_next_bg != 0)
                    sta_y = app.efe_draw_next_bg;
                i = 0;
                while (i < 12) {
                    _fillRect(i * 20, sta_x, a, sta_y);
                    i++;
                }
                app.map_rewrite_flg = 1;
                break;
            case 5:
                i = 0;
                while (i < 30) {
                    __setColor(app, 0);
                    // Each 16-pixel row draws an arrow head from 2-pixel slices 16, 32, 48, 64,
                    // 48, 32 and 16 wide, starting at b. The head advances by slide_spd/32 pixels
                    // per elapsed frame.
                    b = app.efe_draw_slide_x[i] + 16 + (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[i] / 32;
                    _fillRect(b, i * 16, 16, 2);
                    _fillRect(b, i * 16 + 2, 32, 2);
                    _fillRect(b, i * 16 + 4, 48, 2);
                    _fillRect(b, i * 16 + 6, 64, 2);
                    _fillRect(b, i * 16 + 8, 48, 2);
                    _fillRect(b, i * 16 + 10, 32, 2);
                    _fillRect(b, i * 16 + 12, 16, 2);
                    // The solid tail runs from the row's start x to exactly b, so the tail and
                    // head stay joined.
                    _fillRect(app.efe_draw_slide_x[i], i * 16, 16 + (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[i] / 32, 16);
                    i++;
                }
                break;
            case 4:
                i = 0;
                while (i < 30) {
                    __setColor(app, 0);
                    // Each 8-pixel row has a left-pointing triangle whose slices all end at b and
                    // are 32 wide at the middle. The solid fill to its right covers up to the
                    // screen edge, so it shrinks as b moves right.
                    b = app.efe_draw_slide_x[i] + (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[i] / 32;
                    _fillRect(b - 8, i * 8, 8, 1);
                    _fillRect(b - 16, i * 8 + 1, 16, 1);
                    _fillRect(b - 24, i * 8 + 2, 24, 1);
                    _fillRect(b - 32, i * 8 + 3, 32, 1);
                    _fillRect(b - 24, i * 8 + 4, 24, 1);
                    _fillRect(b - 16, i * 8 + 5, 16, 1);
                    _fillRect(b - 8, i * 8 + 6, 8, 1);
                    // The width is clamped to 0 once b passes the right edge.
                    _fillRect(b, i * 8, game_disp_width - b < 0 ? 0 : game_disp_width - b, 8);
                    i++;
                }
                break;
            case 6:
                __setColor(app, 0);
                i = 0;
                while (i < 8) {
                    // Band i appears only once elapsed + 1 is greater than i, so the bands start
                    // one after another.
                    if (1 + app.efe_draw_st_time - app.efe_draw_time <= i)
                        break;
                    // The thickness grows by 2 per frame since the band appeared and is capped at
                    // 15. The rect is shifted up by min(elapsed, 7). Band 0 therefore grows
                    // symmetrically around y = 7, spanning 7 - e to 7 + e.
                    f = 1 + (1 + app.efe_draw_st_time - app.efe_draw_time - i - 1) * 2;
                    if (f > 15)
                        f = 15;
                    f2 = 1 + app.efe_draw_st_time - app.efe_draw_time - 1;
                    if (f2 > 7)
                        f2 = 7;
                    _fillRect(0, 7 + i * 15 - f2, r, f);
                    _fillRect(0, game_disp_height - 8 - i * 15 - f2, r, f);
                    i++;
                }
                break;
            case 8:
                __setColor(app, 0);
                // 7864320 is 120 × 65536, so a = 120 * time / st_time in 16.16 fixed point. The
                // border thickness falls from 120 to 0 as time counts down. Example: st_time 20,
                // time 10 gives 393216 * 10 / 65536 = 60.
                a = app.efe_draw_time * (7864320 / app.efe_draw_st_time) / 65536;
                i = 0;
                while (i < 2) {
                    _fillRect(0, 0, game_disp_width, a);
                    _fillRect(0, game_disp_height - a, game_disp_width, a);
                    i++;
                }
                i = 0;
                while (i < 2) {
                    // The side bars fill only the space between the top and bottom bars, so the
                    // corners are not drawn twice.
                    _fillRect(0, a, a, game_disp_height - a * 2);
                    _fillRect(game_disp_width - a, a, a, game_disp_height - a * 2);
                    i++;
                }
                app.map_rewrite_flg = 1;
                break;
            case 9:
                __setColor(app, 0);
                // This is the same border as effect 8 but driven by elapsed frames, so the
                // thickness grows from 0 toward 120.
                a = (app.efe_draw_st_time - app.efe_draw_time) * (7864320 / app.efe_draw_st_time) / 65536;
                i = 0;
                while (i < 2) {
                    _fillRect(0, 0, game_disp_width, a);
                    _fillRect(0, game_disp_height - a, game_disp_width, a);
                    i++;
                }
                i = 0;
                while (i < 2) {
                    _fillRect(0, a, a, game_disp_height - a * 2);
                    _fillRect(game_disp_width - a, a, a, game_disp_height - a * 2);
                    i++;
                }
                app.map_rewrite_flg = 1;
                break;
            case 11:
            case 12:
                __setColor(app, 0);
                // Effect 11 uses the remaining time, so its bars shrink. Effect 12 uses elapsed
                // frames, so its bars close in. The extra 1 counts the current frame.
                b = app.efe_draw_flg != 12 ? app.efe_draw_time : app.efe_draw_st_time - app.efe_draw_time;
                b++;
                // sta_x and f are reused to hold the bottom bar height and the right bar width.
                // Example: top rate 51200 with b = 4 gives 51200 * 4 / 4096 = 50, which is the bg
                // row passed to efe_set.
                sta_x = (int)(app.efe_para_fix[1] * b / 4096f);
                f = (int)(app.efe_para_fix[3] * b / 4096f);
                _fillRect(0, 0, game_disp_width, (int)(app.efe_para_fix[0] * b / 4096f));
                _fillRect(0, game_disp_height - sta_x, game_disp_width, sta_x);
                _fillRect(0, 0, (int)(app.efe_para_fix[2] * b / 4096f), game_disp_height);
                _fillRect(game_disp_width - f, 0, f, game_disp_height);
                break;
            case 13:
            case 14:
                // Effect 13 fades out from the remaining time, and effect 14 fades in from elapsed
                // frames. 255/st_time is divided first, so st_time 20 steps by 12 per frame and
                // peaks at 240, not 255.
                if (app.efe_draw_flg == 13)
                    a = 255 / app.efe_draw_st_time * app.efe_draw_time;
                else {
                    b = app.efe_draw_st_time - app.efe_draw_time;
                    a = 255 / app.efe_draw_st_time * b;
                    if (a > 255)
                        a = 255;
                }
                // The black fill carries its alpha in the top byte. alpha_mode is set only around
                // this fill and is reset to 0 before i3d_flush.
                alpha_mode = 2;
                if (app.efe_draw_next_bg != 0)
                    sta_y = app.efe_draw_next_bg;
                fillRectRGB(0, 0, r, sta_y, 0 | (a & 255) << 24, 0, 1);
                alpha_mode = 0;
                i3d_flush(app);
                break;
            case 15:
            case 16:
                if (app.efe_draw_flg == 15)
                    a = 255 / app.efe_draw_st_time * app.efe_draw_time;
                else {
                    b = app.efe_draw_st_time - app.efe_draw_time;
                    a = 255 / app.efe_draw_st_time * b;
                    if (a > 255)
                        a = 255;
                }
                alpha_mode = 1;
                if (app.efe_draw_next_bg != 0)
                    sta_y = app.efe_draw_next_bg;
                // 16777215 is 0xFFFFFF, so this is the white version of effects 13 and 14, drawn
                // with alpha_mode 1 and always at full width rather than r.
                fillRectRGB(0, 0, game_disp_width, sta_y, 16777215 | (a & 255) << 24, 0, 1);
                alpha_mode = 0;
                i3d_flush(app);
                break;
            case 17:
                // The angle climbs from 0 toward 180 in integer steps of 180/st_time. The alpha
                // follows sin_get at that angle, scaled by spd and divided by 65536, then masked
                // to 8 bits.
                sta_x = 180 / app.efe_draw_st_time * (app.efe_draw_st_time - app.efe_draw_time);
                a = app.efe_draw_spd * sin_get(sta_x) / 65536;
                alpha_mode = 2;
                fillRectRGB(0, 0, game_disp_width, game_disp_height, 0 | (a & 255) << 24, 0, 1);
                alpha_mode = 0;
                i3d_flush(app);
                break;
            case 18:
                sta_x = 180 / app.efe_draw_st_time * (app.efe_draw_st_time - app.efe_draw_time);
                a = app.efe_draw_spd * sin_get(sta_x) / 65536;
                alpha_mode = 1;
                fillRectRGB(0, 0, game_disp_width, game_disp_height, 16777215 | (a & 255) << 24, 0, 1);
                alpha_mode = 0;
                i3d_flush(app);
                break;
            case 20:
                __setColor(app, 0);
                i = 0;
                while (i < 30) {
                    // Even rows grow rightward from their slide_x by slide_spd per frame. Each row
                    // is split into 3, 3 and 2 pixel slices whose widths step by 4. Upper rows put
                    // the longest slice on top and lower rows on the bottom, giving a stepped tip.
                    b = (app.efe_draw_st_time - app.efe_draw_time + 1) * app.efe_draw_slide_spd[i];
                    if (i < 15) {
                        _fillRect(app.efe_draw_slide_x[i], i * 8, b + 8, 3);
                        _fillRect(app.efe_draw_slide_x[i], i * 8 + 3, b + 4, 3);
                        _fillRect(app.efe_draw_slide_x[i], i * 8 + 6, b, 2);
                    } else {
                        _fillRect(app.efe_draw_slide_x[i], i * 8, b, 2);
                        _fillRect(app.efe_draw_slide_x[i], i * 8 + 2, b + 4, 3);
                        _fillRect(app.efe_draw_slide_x[i], i * 8 + 5, b + 8, 3);
                    }
                    i += 2;
                }
                i = 1;
                while (i < 30) {
                    b = (app.efe_draw_st_time - app.efe_draw_time + 1) * app.efe_draw_slide_spd[i];
                    // Odd rows mirror the even ones from the right edge. f is the left x such that
                    // the bar ends slide_x pixels from that edge.
                    f = game_disp_width - app.efe_draw_slide_x[i] - b;
                    if (i < 15) {
                        _fillRect(f - 8, i * 8, b + 8, 3);
                        _fillRect(f - 4, i * 8 + 3, b + 4, 3);
                        _fillRect(f, i * 8 + 6, b, 2);
                    } else {
                        _fillRect(f, i * 8, b, 2);
                        _fillRect(f - 4, i * 8 + 2, b + 4, 3);
                        _fillRect(f - 8, i * 8 + 5, b + 8, 3);
                    }
                    i += 2;
                }
                break;
            case 19:
                __setColor(app, 0);
                i = 0;
                while (i < 30) {
                    // The bars start 360 wide and shrink by slide_spd per elapsed frame, so effect
                    // 19 uncovers the screen in the reverse of effect 20.
                    b = 360 - (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[i];
                    if (i < 15) {
                        _fillRect(app.efe_draw_slide_x[i], i * 8, b + 8, 3);
                        _fillRect(app.efe_draw_slide_x[i], i * 8 + 3, b + 4, 3);
                        _fillRect(app.efe_draw_slide_x[i], i * 8 + 6, b, 2);
                    } else {
                        _fillRect(app.efe_draw_slide_x[i], i * 8, b, 2);
                        _fillRect(app.efe_draw_slide_x[i], i * 8 + 2, b + 4, 3);
                        _fillRect(app.efe_draw_slide_x[i], i * 8 + 5, b + 8, 3);
                    }
                    i += 2;
                }
                i = 1;
                while (i < 30) {
                    b = 360 - (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[i];
                    // The left edge of odd rows moves right by the same amount their width
                    // shrinks. The right edge therefore stays fixed at width/2 + 360 - slide_x.
                    // Example: width 240 and slide_x -16 give 256.
                    f = -(game_disp_width / 2) - app.efe_draw_slide_x[i] + (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[i];
                    if (i < 15) {
                        _fillRect(f, i * 8, b, 3);
                        _fillRect(f + 4, i * 8 + 3, b - 4, 3);
                        _fillRect(f + 8, i * 8 + 6, b - 8, 2);
                    } else {
                        _fillRect(f + 8, i * 8, b - 8, 2);
                        _fillRect(f + 4, i * 8 + 2, b - 4, 3);
                        _fillRect(f, i * 8 + 5, b, 3);
                    }
                    i += 2;
                }
                // The offsets are set to 0 for the fixed stepped wedges below and then put back to
                // 160, which is the value set for this case in phase 34.
                if (app.btl_retry_flg != 0) {
                    sys_2d_ofs_x = 0;
                    sys_2d_ofs_y = 0;
                    i = 0;
                    while (i < 30) {
                        // Even rows get a left wedge 80 - i*8 wide, so only rows below 10 draw
                        // anything.
                        if (80 - i * 8 > 0)
                            _fillRect(0, i * 8, 80 - i * 8, 8);
                        i += 2;
                    }
                    i = 1;
                    while (i < 30) {
                        if (108 - (i - 1) * 8 > 0)
                            _fillRect(292 + (i - 1) * 8, i * 8, 108 - (i - 1) * 8, 8);
                        i += 2;
                    }
                    sys_2d_ofs_x = 160;
                    sys_2d_ofs_y = 0;
                }
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// Advances the active effect by one frame and returns true on the frame the counter reaches 0.
    /// Effects 2, 4, 8, 11, 13, 15 and 19 clear scr_flg[59] on their first tick, which is detected
    /// by time still equalling the start.
    /// </summary>
    private bool disp_efe_ctrl(gameSystem.GameLib app) {
        bool end = false;
        if (app.efe_draw_time == app.efe_draw_st_time && (app.efe_draw_flg == 2 || app.efe_draw_flg == 4 || app.efe_draw_flg == 8 || app.efe_draw_flg == 11 || app.efe_draw_flg == 13 || app.efe_draw_flg == 15 || app.efe_draw_flg == 19))
            app.scr_flg[59] = 0;
        app.efe_draw_time--;
        if (app.efe_draw_time == 0) {
            end = true;
            // Effects 3, 5, 6, 9, 12, 14, 16 and 20 set not_flip_cnt to 1 when they end and store
            // 1 in scr_flg[59], or 3 for effect 16.
            if (app.efe_draw_flg == 3 || app.efe_draw_flg == 6 || app.efe_draw_flg == 5 || app.efe_draw_flg == 9 || app.efe_draw_flg == 12 || app.efe_draw_flg == 14 || app.efe_draw_flg == 16 || app.efe_draw_flg == 20) {
                app.not_flip_cnt = 1;
                if (app.efe_draw_flg != 16)
                    app.scr_flg[59] = 1;
                else {
                    app.scr_flg[59] = 3;
                }
            }
            // Bit 128 marks the effect as finished. efe_draw then matches no case, while the low
            // bits still show which effect ran.
            app.efe_draw_flg |= 128;
            // Phase 1 is the closing effect 12 started by efe_wait_set(1). When it ends, any
            // pending warp runs and the -1 marker clears it. If scr_hensu[6] is 0, the opening
            // effect 11 starts at once. Otherwise the phase stays at 2 and no opening starts here.
            if (app.efe_wait_pha == 1) {
                app.efe_wait_pha = 2;
                if (app.efe_wait_worp_x != -1) {
                    chara_worp(app, app.efe_wait_worp_x, app.efe_wait_worp_y, app.efe_wait_worp_muki);
                    app.efe_wait_worp_x = -1;
                }
                if (app.scr_hensu[6] == 0)
                    efe_wait_set(app, 3);
            } else if (app.efe_wait_pha == 3) {
                app.efe_wait_pha = 0;
                app.efe_draw_flg = 0;
            }
        }
        return end;
    }
    /// <summary>
    /// Works out the on-screen point of a character, 20 pixels in from its map position less the
    /// scroll. It then starts the 4-frame effect centred there: closing for pha 1, opening for pha
    /// 3. Other pha values start nothing.
    /// </summary>
    private void efe_wait_set(gameSystem.GameLib app, int pha) {
        int msg_x;
        int msg_y;
        // When scr_hensu[542] is positive, the slots from that index down to 0 are searched for
        // one holding character 0. That slot's own scroll position and offset are then used
        // instead of the global scroll.
        if (app.scr_hensu[542] > 0) {
            int chr = 0;
            int scr_idx;
            for (scr_idx = app.scr_hensu[542]; scr_idx >= 0; scr_idx--) {
                if (app.scr_hensu[543 + scr_idx] == chr)
                    break;
            }
            if (app.map_stop_err_flg == 0) {
                msg_x = app.gchr_x[chr] - app.v2_scr_x[scr_idx] + 20 + app.v2_scr_ofs_x[scr_idx];
                msg_y = app.gchr_y[chr] - app.v2_scr_y[scr_idx] + 20 + app.v2_scr_ofs_y[scr_idx];
            } else {
                // While map_stop_err_flg is set, map_stop_err_ofx shifts only the x coordinate.
                msg_x = app.gchr_x[chr] - app.v2_scr_x[scr_idx] + 20 + app.v2_scr_ofs_x[scr_idx] + app.map_stop_err_ofx;
                msg_y = app.gchr_y[chr] - app.v2_scr_y[scr_idx] + 20 + app.v2_scr_ofs_y[scr_idx];
            }
        } else if (app.map_stop_err_flg == 0) {
            msg_x = app.gchr_x[app.v2_scr_chr] - app.scr_x + 20;
            msg_y = app.gchr_y[app.v2_scr_chr] - app.scr_y + 20;
        } else {
            msg_x = app.gchr_x[app.v2_scr_chr] - app.scr_x + 20 + app.map_stop_err_ofx;
            msg_y = app.gchr_y[app.v2_scr_chr] - app.scr_y + 20;
        }
        switch (pha) {
            case 1:
                // efe_set takes x as spd and y as bg, which matches how effects 11 and 12 split
                // the screen into four bars.
                efe_set(app, 12, 4, msg_x, msg_y, 0);
                app.efe_wait_pha = 1;
                break;
            case 3:
                efe_set(app, 11, 4, msg_x, msg_y, 0);
                app.efe_wait_pha = 3;
                break;
        }
    }
    /// <summary>
    /// Returns the number of the first event in row chk_num of eve_field_map_tbl that is not yet
    /// marked in scr_flg[230 + ev_no] and whose conditions all pass. It returns 9999 if none
    /// qualifies. A negative event number ends the scan early. The last entry of the row and the
    /// last word of each entry are never read.
    /// </summary>
    private short chk_event(gameSystem.GameLib app, int place, int chk_num) {
        int cnt;
        int len;
        short i;
        short k;
        short ev_no;
        short cond_dat;
        short type;
        short d_num;
        short d_dat;
        short[][][] event_tbl = eve_field_map_tbl;
        short found = 9999;
        cnt = event_tbl[chk_num].Length - 1;
        for (i = 0; i < cnt; i++) {
            ev_no = event_tbl[chk_num][i][0];
            if (ev_no < 0)
                break;
            if (app.scr_flg[230 + ev_no] != 0)
                continue;
            cond_dat = 0;
            len = event_tbl[chk_num][i].Length - 1;
            // An entry with no condition words passes.
            if (len > 1) {
                for (k = 1; k < len; k++) {
                    // The upper 7 bits of a word give the condition type and the low 9 bits give
                    // an index from 0 to 511. Types with a bit in 0x4E00 take the following word
                    // as their operand. Example: 0x0410 followed by 3 requires scr_hensu[16] == 3.
                    type = (short)(event_tbl[chk_num][i][k] & 0xFE00);
                    d_num = (short)(event_tbl[chk_num][i][k] & 0x1FF);
                    d_dat = 0;
                    if ((type & 0x4E00) != 0) {
                        k++;
                        d_dat = event_tbl[chk_num][i][k];
                    }
                    // cond_dat set to 1 means the entry fails. Type 0x2000 needs the flag set,
                    // 0x1000 needs it clear, 0x0200 needs the value >= the operand, 0x0400 needs
                    // it equal, 0x0800 needs it <= the operand, and 0x4000 needs an item count >=
                    // the operand. Any other type passes.
                    switch (type) {
                        case 0x2000:
                            if (app.scr_flg[d_num] == 0)
                                cond_dat = 1;
                            break;
                        case 0x1000:
                            if (app.scr_flg[d_num] != 0)
                                cond_dat = 1;
                            break;
                        case 0x0200:
                            if (app.scr_hensu[d_num] < d_dat)
                                cond_dat = 1;
                            break;
                        case 0x0400:
                            if (app.scr_hensu[d_num] != d_dat)
                                cond_dat = 1;
                            break;
                        case 0x0800:
                            if (app.scr_hensu[d_num] > d_dat)
                                cond_dat = 1;
                            break;
                        case 0x4000:
                            if ((short)get_have_item_num(app, d_num, 0) < d_dat)
                                cond_dat = 1;
                            break;
                    }
                    if (cond_dat != 0)
                        break;
                }
            }
            if (cond_dat == 0) {
                found = ev_no;
                break;
            }
        }
        return found;
    }
    private void opt_csr_ctrl(gameSystem.GameLib app, int dsp_max, int max) {
        // The cursor and the window top go through a two-element array so item_csr_move_sub can
        // update both. The results are copied back afterwards. Options always use single-column
        // mode 0.
        int[] csr = new int[]{app.selOpt, app.selOptSta};
        app.item_csr_mode = 0;
        item_csr_move_sub(app, csr, dsp_max, max, 1);
        app.selOpt = csr[0];
        app.selOptSta = csr[1];
    }
    private void item_csr_ctrl(gameSystem.GameLib app, int dsp_max, int max, int retu) {
        int[] csr = new int[]{app.itemIdx, app.itemIdxSta};
        // Only retu 1 selects mode 0. Any other value, including 0, selects mode 1, which keeps
        // left and right moves inside the current row.
        if (retu == 1)
            app.item_csr_mode = 0;
        else
            app.item_csr_mode = 1;
        item_csr_move_sub(app, csr, dsp_max, max, retu);
        app.itemIdx = csr[0];
        app.itemIdxSta = csr[1];
    }
    /// <summary>
    /// csr[0] is the selected index and csr[1] the first visible index. dsp_max is the number of
    /// visible rows and retu the number of columns. Bits 1 and 8 of joyCnt move back or forward a
    /// whole row, and bits 128 and 64 step back or forward by item or page. A sound plays only when
    /// the selected index changes.
    /// </summary>
    private void item_csr_move_sub(gameSystem.GameLib app, int[] csr, int dsp_max, int max, int retu) {
        int csr_chk;
        int sta_chk;
        int idx_row;
        int max_adj;
        int joyTrg;
        csr_chk = csr[0];
        // An empty list leaves the cursor untouched and plays no sound.
        if (max <= 0)
            return;
        if (retu == 1 || retu == 0) {
            max_adj = max;
            joyTrg = (int)app.joyTrg;
            // retu 0 is treated as one column but reads the held-key state joyCnt instead of the
            // fresh-press state joyTrg.
            if (retu == 0) {
                retu = 1;
                joyTrg = (int)app.joyCnt;
            }
        } else {
            // max is rounded up to whole rows. Example: max 7 and retu 2 give max_adj 8.
            max_adj = (max + (retu - 1)) / retu * retu;
            joyTrg = (int)app.joyCnt;
        }
        if ((app.joyCnt & 1) != 0) {
            csr[0] -= retu;
            if (csr[0] < csr[1]) {
                csr[1] -= retu;
                // Moving back past the first row wraps the window to the last page, or to 0 if
                // everything fits. Mode 0 jumps to the last item. Mode 1 keeps the column and
                // steps back a row if that slot is empty. Example: max 7, retu 2, csr 1 gives -1 +
                // 8 = 7, which is at least 7, so 5.
                if (csr[1] < 0) {
                    if (max <= dsp_max * retu) {
                        csr[1] = 0;
                    } else {
                        csr[1] = max_adj - dsp_max * retu;
                    }
                    if (app.item_csr_mode == 0) {
                        csr[0] = max - 1;
                    } else {
                        csr[0] += max_adj;
                        if (csr[0] >= max) {
                            csr[0] -= retu;
                        }
                    }
                }
            }
        } else if ((app.joyCnt & 8) != 0) {
            csr[0] += retu;
            // Moving forward past the window scrolls one row. Once the window passes the last page
            // or the cursor passes max, both wrap to the top. Mode 1 keeps the column (csr %
            // retu).
            if (csr[0] >= csr[1] + dsp_max * retu) {
                if (max <= dsp_max * retu) {
                    if (csr[0] >= max) {
                        if (app.item_csr_mode == 0) {
                            csr[0] = 0;
                        } else {
                            csr[0] %= retu;
                        }
                    } else {
                        csr[0] %= max;
                    }
                } else {
                    csr[1] += retu;
                    if (((csr[1] > (max_adj - dsp_max * retu))) || (csr[0] >= max)) {
                        csr[1] = 0;
                        if (app.item_csr_mode == 0) {
                            csr[0] = 0;
                        } else {
                            csr[0] %= retu;
                        }
                    }
                }
            } else if (csr[0] >= max) {
                if (app.item_csr_mode == 0) {
                    csr[0] = 0;
                } else {
                    csr[0] %= retu;
                }
                csr[1] = 0;
            } else {
                csr[0] %= max;
            }
        } else if ((joyTrg & 128) != 0) {
            if (retu == 1) {
                // In a single column this pages back by dsp_max, clamped at 0. The cursor jumps to
                // the new top only if the window actually moved.
                if (max > dsp_max) {
                    sta_chk = csr[1];
                    csr[1] -= dsp_max;
                    if (csr[1] < 0) {
                        csr[1] = 0;
                    }
                    if (sta_chk != csr[1]) {
                        csr[0] = csr[1];
                    }
                }
            } else {
                if (app.item_csr_mode == 0) {
                    csr[0]--;
                    if (csr[0] < csr[1]) {
                        csr[1] -= retu;
                        if (csr[1] < 0) {
                            if (max_adj <= dsp_max * retu) {
                                csr[1] = 0;
                            } else {
                                csr[1] = max_adj - dsp_max * retu;
                            }
                            csr[0] = max - 1;
                        }
                    }
                } else {
                    // Mode 1 wraps within the row. Example: retu 3, max 7, csr 3 gives 2, which is
                    // in row 0 rather than row 1, so 5 is kept because it is below 7.
                    idx_row = csr[0] / retu;
                    csr[0]--;
                    if ((csr[0] < 0) || ((csr[0] / retu) != idx_row)) {
                        csr[0] += retu;
                        while (csr[0] >= max) {
                            csr[0]--;
                        }
                    }
                }
            }
        } else if ((joyTrg & 64) != 0) {
            if (retu == 1) {
                if (max > dsp_max) {
                    sta_chk = csr[1];
                    csr[1] += dsp_max;

                    // Paging forward is clamped so the window top is never past max - dsp_max.
                    // Example: max 10, dsp_max 4, top 4 gives 8, which is pulled back to 6.
                    if ((csr[1] + dsp_max) > max) {
                        csr[1] -= ((csr[1] + dsp_max) - max);
                    }

                    if (sta_chk != csr[1]) {
                        csr[0] = csr[1];
                    }
                }
            } else {
                if (app.item_csr_mode == 0) {
                    csr[0]++;
                    if (csr[0] >= (csr[1] + dsp_max * retu)) {
                        if (max < dsp_max * retu) {
                            csr[0] %= max;
                        } else {
                            csr[1] += retu;
                            if (csr[1] > (max_adj - dsp_max * retu)) {
                                csr[1] = 0;
                                csr[0] = 0;
                            }
                        }
                    } else if (csr[0] == max) {
                        csr[0] = 0;
                        csr[1] = 0;
                    } else {
                        csr[0] %= max;
                    }
                } else {
                    idx_row = csr[0] / retu;
                    csr[0]++;
                    // Stepping past the last column returns to the row's first column, and
                    // stepping past max returns to the row start. Example: retu 3, csr 5 gives 6,
                    // which is in row 2, so it goes back to 3.
                    if ((csr[0] / retu) != idx_row) {
                        csr[0] -= retu;
                    } else if (csr[0] >= max) {
                        csr[0] = idx_row * retu;
                    }
                }
            }
        }
        if (csr_chk != csr[0]) {
            snd_req_sub(app, 16, 1);
        }
    }
    /// <summary>
    /// Characters 0 to 3 use the name stored in ply_name_tbl. Others use the table for the current
    /// language, passed through get_pname_chg.
    /// </summary>
    private string get_chr_name(gameSystem.GameLib app, int chr_no) {
        string name;
        if (chr_no < 4) {
            return app.ply_name_tbl[chr_no];
        }
        if (japan) {
            name = get_pname_chg(app, chr_name_tbl[chr_no]);
        } else {
            name = get_pname_chg(app, e_chr_name_tbl[chr_no]);
        }

        return name;
    }
    /// <summary>
    /// Resets a stored player name to the language's default from the character table.
    /// </summary>
    private void name_str_set(gameSystem.GameLib app, int chr_no) {
        if (japan) {
            app.ply_name_tbl[chr_no] = chr_name_tbl[chr_no];
        } else {
            app.ply_name_tbl[chr_no] = e_chr_name_tbl[chr_no];
        }
    }
    private void name_data_set(gameSystem.GameLib app, string name, int chr_no) {
        int i;
        for (i = 0; i < 5; i++) {
            // Fills the character's five slots from 871 + chr_no*5 with -1. name_data_get reads -1
            // & 255 as 255, so the input length returns to 0.
            app.scr_flg[871 + chr_no * 5 + i] = -1;
        }
    }
    private void name_data_get(gameSystem.GameLib app, int chr_no) {
        int i;
        app.name_input_idx = 0;
        for (i = 0; i < 5; i++) {
            // The length counts every slot not equal to 255, not only the leading ones.
            app.input_name[i] = (short)((app.scr_flg[871 + chr_no * 5 + i]) & 255);
            if (app.input_name[i] != 255) {
                app.name_input_idx++;
            }
        }
    }
    private string get_quest_setumei_chg(gameSystem.GameLib app, string name) {
        return name;
    }
    /// <summary>
    /// Copies name one character at a time and replaces each "&amp;P&lt;digit&gt;" with that
    /// player's name. An index of 4 or more, or a non-zero title_jump, gives "???" instead,
    /// full-width in Japanese. An empty name returns an empty string.
    /// </summary>
    private string get_tut_pname_chg(gameSystem.GameLib app, string name) {
        var sb = new System.Text.StringBuilder();
        string setumei = string.Empty;
        string char_data;
        int i;
        int plynum = 0;
        if (name != string.Empty) {
            for (i = 0; i < name.Length; i++) {
                char_data = name.Substring(i, 1);
                if (char_data == "&") {
                    i++;
                    // Only one digit is parsed. After "&" with another letter, that letter is
                    // dropped and the previous plynum, 0 at first, is used.
                    if (name[i] == 'P') {
                        i++;
                        plynum = int.Parse(name.Substring(i, 1));
                    }
                    if (app.title_jump == 0) {
                        if (plynum < 4) {
                            char_data = app.ply_name_tbl[plynum];
                        } else {
                            if (japan) {
                                char_data = "？？？";
                            } else {
                                char_data = "???";
                            }
                        }
                    } else {
                        if (japan) {
                            char_data = "？？？";
                        } else {
                            char_data = "???";
                        }
                    }
                }
                sb.Append(char_data);
            }

            setumei = sb.ToString();
        }
        return setumei;
    }
}
