/*
 * Turns raw Unity input and queued font requests into the game's per-frame state, then runs one
 * frame of system control. Queued font strings become clipped, textured quads in the req_* arrays,
 * keyed like the request dictionary. onTouchEvent reads up to three touches, or the mouse, and
 * converts them to view coordinates. It gives each one a slot from 0 to 2 and sends start, move
 * and end events through onTouchEventSub into the ring buffer sys_touch_on_buff. old_mv_x/old_mv_y
 * hold -1 while a slot is free. game_exec runs each frame: touch input, which not_flip_cnt_ctrl
 * can suppress, then sound, keys, billing states, paint, the gameMode steps and the on-screen key
 * area requests.
 */
using UnityEngine;
/// <summary>
///  ゲーム用：システムルーチン
/// </summary>
public partial class gameSystem
{
    #region  //------ 動的フォント画像作成
    /// <summary>
    /// Builds one quad per pending request in font_str_req_dict and writes it at the same key into
    /// req_vert, req_uv, req_col, req_vcnt, req_flg and req_tno. Only the glyph of the first
    /// character is used. A request whose glyph lookup fails gets no output and is still discarded,
    /// because the dictionary is cleared at the end.
    /// </summary>
    private void dynamic_font_pos_recalc()
    {
        CharacterInfo cInfo;
        
        // With font_render_flg at 0, every requested string is rasterized into the font texture
        // before any lookup, so GetCharacterInfo below can find the glyphs.
        if (font_render_flg == 0)
        {
            foreach (FontStrReqPos info in font_str_req_dict.Values)
            {
                tex_font_res.RequestCharactersInTexture(info.str);
            }        
        }

        // Iterates by key so the same integer indexes every req_* array written below.
        foreach (int key in font_str_req_dict.Keys)
        {
            FontStrReqPos info = font_str_req_dict[key];
            
            Rect rect;
            // Half a pixel is added below the quad's bottom edge; further down it is converted to
            // UV units and applied to the matching texture edge.
            float xofs = 0.5f;

            // Each offset records how many pixels the quad is trimmed on that side to stay inside
            // the box cx, cy, cw, ch; 0 means no trim on that side.
            float upofs = 0;
            float downofs = 0;
            float leftofs = 0;
            float rightofs = 0;

            // Reads info.str[0], so the string must be non-empty; an empty string throws
            // IndexOutOfRangeException here.
            if (tex_font_res.GetCharacterInfo(info.str[0], out cInfo) == true)
            {
                rect = cInfo.uv;


                //------ 左端がチェックboxの枠を超えている場合
                if (info.x < info.cx)
                {
                    // Example: x = 10 and cx = 16 give leftofs = 6, and x moves to 16, so the quad
                    // loses its 6 leftmost pixels and the UV is pulled in by the matching amount
                    // below.
                    leftofs = info.cx - info.x;
                    info.x = info.cx;
                }

                //------ 上端がチェックboxの枠を超えている場合
                if (info.y < info.cy)
                {
                    upofs = info.cy - info.y;
                    info.y = info.cy;
                }

                //------ 右端がチェックboxの枠を超えている場合
                if (info.Right > (info.cx + info.cw))
                {
                    // Right and Bottom are assigned directly, so the clipped edges replace the
                    // stored ones for the set_vert call below.
                    rightofs = info.Right - (info.cx + info.cw);
                    info.Right = info.cx + info.cw;
                }

                //------ 下端がチェックboxの枠を超えている場合
                if (info.Bottom > (info.cy + info.ch))
                {
                    downofs = info.Bottom - (info.cy + info.ch);
                    info.Bottom = info.cy + info.ch;
                }


                
                // Every font quad is tagged with texture entry 199; the pixel-to-UV conversions
                // below divide by that same entry's width and height.
                req_tno[key] = 199;
                // Corners go top-left, top-right, bottom-right, bottom-left, and both bottom
                // corners are lowered by xofs pixels. req_uv[key][0..3] below follows the same
                // corner order.
                set_vert(req_vert[key],
                          info.x,
                          info.y,
                          info.Right,
                          info.y,
                          info.Right,
                          info.Bottom + xofs,
                          info.x,
                          info.Bottom + xofs);
                
                // For a flipped glyph, the code applies the vertical trims (up, down, xofs) to u
                // and divides them by texture width. It applies the horizontal trims (left, right)
                // to v and divides them by height.
                if (cInfo.flipped == true)
                {
                    // Pixel to UV: with a width of 1024, xofs 0.5 becomes about 0.00049. A zero
                    // offset skips the division, although dividing it would still give zero.
                    xofs /= TextureTable[199].width;
                    if (upofs != 0)
                    {
                        upofs /= TextureTable[199].width;
                    }
                    if (leftofs != 0)
                    {
                        leftofs /= TextureTable[199].height;
                    }
                    if (downofs != 0)
                    {
                        downofs /= TextureTable[199].width;
                    }
                    if (rightofs != 0)
                    {
                        rightofs /= TextureTable[199].height;
                    }                    
                    
                    // In the flipped layout, u runs from rect.x + rect.width at the top corners to
                    // rect.x at the bottom corners. v runs from rect.y on the left to rect.y +
                    // rect.height on the right.
                    req_uv[key][0] = new Vector2(rect.x + rect.width - upofs, rect.y - leftofs);
                    req_uv[key][1] = new Vector2(rect.x + rect.width - upofs, rect.y + rect.height + rightofs); 
                    req_uv[key][2] = new Vector2(rect.x - xofs + downofs    , rect.y + rect.height + rightofs);
                    req_uv[key][3] = new Vector2(rect.x - xofs + downofs    , rect.y - leftofs);
                }
                else
                {
                    // For an unflipped glyph the axes match: horizontal trims go on u and are
                    // divided by width, while vertical trims and xofs go on v and are divided by
                    // height.
                    xofs /= TextureTable[199].height;
                    if (upofs != 0)
                    {
                        upofs /= TextureTable[199].height;
                    }
                    if (leftofs != 0)
                    {
                        leftofs /= TextureTable[199].width;
                    }
                    if (downofs != 0)
                    {
                        downofs /= TextureTable[199].height;
                    }
                    if (rightofs != 0)
                    {
                        rightofs /= TextureTable[199].width;
                    }                    
                    
                    // Top corners take v from rect.y + rect.height shifted by upofs. Bottom
                    // corners take rect.y + xofs - downofs. Left and right edges are pulled in by
                    // leftofs and rightofs.
                    req_uv[key][0] = new Vector2(rect.x + leftofs, rect.y + rect.height + upofs);
                    req_uv[key][1] = new Vector2(rect.x + rect.width - rightofs, rect.y + rect.height + upofs); 
                    req_uv[key][2] = new Vector2(rect.x + rect.width - rightofs, rect.y + xofs - downofs);
                    req_uv[key][3] = new Vector2(rect.x + leftofs              , rect.y + xofs - downofs);
                }
                // All four vertices get the request's colour, so the quad is tinted uniformly.
                for (int i = 0; i < 4; i++)
                {
                    req_col[key][i] = info.col;
                }
                // Each quad has four vertices, and req_flg keeps the caller's flags with bit 0
                // forced on.
                req_vcnt[key] = 4;
                req_flg[key] = info.flg | 1;

            }
        }
        // Each request is processed once; the req_* entries written above stay as they are until
        // overwritten.
        font_str_req_dict.Clear();
    }
    #endregion

    /// <summary>
    /// 画面のサイズを決定
    /// </summary>
    public void screen_size_set()
    {
        // Platform flags are tested in order and the first true one wins; the else branch covers
        // everything else. game_disp_height is 480 in every branch, and the width keeps the
        // screen's aspect ratio. For example, 1136 / 640 × 480 = 852, and 1024 × 768 gives 640 ×
        // 480.
        if (isAndroid)
        {
            screen_width = 800;
            screen_height = 480;

            game_disp_width = 800;
            game_disp_height = 480;

            map_put_sizex = (byte)27;
        }
        else if (isIphone5)
        {
            screen_width = 1136;
            screen_height = 640;

            game_disp_width = 852;
            game_disp_height = 480;

            map_put_sizex = (byte)30;
        }
        else if (isIpad)
        {
            screen_width = 1024;
            screen_height = 768;

            game_disp_width = 640;
            game_disp_height = 480;

            map_put_sizex = (byte)19;
        }
        else
        {
            screen_width = 960;
            screen_height = 640;

            game_disp_width = 720;
            game_disp_height = 480;

            map_put_sizex = (byte)23;
        }
    
        // screen_ofx is reset to 0 on every path.
        screen_ofx = 0;
    }

    #region //------------------------ タッチイベント
    /// <summary>
    /// Runs once per frame from game_exec unless rendering is suppressed. It clears last frame's
    /// positions, handles the back, menu or icade keys, then converts touches or mouse input into
    /// slot events and positions.
    /// </summary>
    public void onTouchEvent()
    {
        int i, j, k, x, y, phase;
        int key_num;
        // tch_wm is 0 at this point, which selects the touch branch below. Inside the Ended case
        // it is reused to hold key_num so the count can be restored.
        int tch_wm = 0;
        // tch_lp holds the touch entry just handled as a start or end, so the move pass skips it;
        // -1 means no entry is skipped.
        int tch_lp = -1;
        Touch t;        
        
        // Resetting to -1 first means any slot without input this frame reports -1.
        touch_pos_clr();

        // Only one of back, menu or icade handling runs per frame; the icade check is skipped on a
        // frame where Escape or Menu is pressed.
        if (Input.GetKeyDown(KeyCode.Escape))
        {   //------------------------------------Androidの場合は「戻る」を意味する
            onKeyEventBack(0);
        }
        else if (Input.GetKeyDown(KeyCode.Menu))
        {   //------------------------------------Androidの場合は「メニュー」を意味する
            onKeyEventMenu();
        }
        else
        {
            icade_key_event_chk();
        }

        x = y = 0;

        if (tch_wm == 0)
        {
            //------ タッチエリア(同時)
            key_num = Input.touchCount;
            // At most three touches are processed, matching the three slots used throughout; extra
            // fingers are ignored.
            if (key_num > 3)
            {
                key_num = 3;
            }

            for (j = 0; j < Input.touchCount; j++)
            {
                if (j >= 3)
                {
                    break;
                }

                t = Input.GetTouch(j);
                tch_lp = j;
                x = (int)t.position.x;
                y = (int)t.position.y;
                // Unity measures y from the bottom, so it is flipped to a top origin. Example:
                // pixelHeight 480 and touch y 100 give 380.
                y = (int)(camera.pixelHeight - y);

                // Screen to view coordinates: with view_x 40, view_scale 2 and x 240, key_newx is
                // (240 - 40) / 2 = 100.
                key_newx[j] = (int)((x - view_x) / view_scale);
                key_newy[j] = (int)((y - view_y) / view_scale);

                // sx and sy are the search sizes passed to getPointerId: 0 × 80 while a finger
                // moves, KEY_DIR_13 on each side for any other phase.
                int sx = 0;
                int sy = 80;

                if (t.phase != TouchPhase.Moved)
                {
                    sx = KEY_DIR_13;
                    sy = KEY_DIR_13;
                }

                if (gameLibWork != null)
                {
                    // When sys_save[KEY_DIR_12] is 0, a fingerId below 3 is used as the slot
                    // directly. A higher fingerId is looked up with getPointerId at 1× and then 2×
                    // the search size, and slot 2 is the fallback, so this branch never leaves -1.
                    if (gameLibWork.sys_save[KEY_DIR_12] == 0)
                    {
                        key_newidx[j] = t.fingerId;

                        if(key_newidx[j] >= 3)
                        {
                            int l = 1;

                            key_newidx[j] = -1;
                            // l takes only the values 1 and 2, and the loop stops at the first
                            // lookup that returns a slot other than -1.
                            for (; (key_newidx[j] == -1) && (l < 3); l++)
                            {
                                key_newidx[j] = getPointerId(key_newx[j], key_newy[j] ,sx * l, sy * l);
                            }
                        }
                        
                        if (key_newidx[j] == -1)
                        {//----------------予備
                            key_newidx[j] = 2;
                        }
                    }
                    else
                    {
                        key_newidx[j] = getPointerId(key_newx[j], key_newy[j], sx, sy);
                    }
                }
                else
                {
                    key_newidx[j] = getPointerId(key_newx[j], key_newy[j], sx, sy);
                }
            }

            // Second pass: each touch entry is handled by phase. The Ended case may lower key_num
            // while it runs but restores it before the next entry.
            for (j = 0; j < key_num; j++)
            {
                tch_lp = j;
                t = Input.GetTouch(j);

                switch (t.phase)
                {
                    // Began and Stationary both flag every entry that has a slot. A start event
                    // (ev 0) is sent only for slots still free (old_mv_x == -1), so a stationary
                    // finger does not restart its slot.
                    case TouchPhase.Began:
                    case TouchPhase.Stationary:
                        for (k = 0; k < 3; k++)
                        {
                            key_flgp[k] = 0;
                        }

                        for (k = 0; k < key_num; k++)
                        {
                            x = key_newx[k];
                            y = key_newy[k];
                            i = key_newidx[k];

                            if (i != -1)
                            {
                                key_flgp[k] = 1;
                            }
                        }

                        // sys_key_old_cnt is -1 after key_old_posi_work_init and is raised to 0
                        // before the first start is counted.
                        if (sys_key_old_cnt < 0)
                        {
                            sys_key_old_cnt = 0;
                        }

                        for (k = 0; k < 3; k++)
                        {
                            // Entries at or beyond key_num keep flag 0 from the clear above, so
                            // stale slot numbers there are not started.
                            if ((key_flgp[k] != 0) && (old_mv_x[key_newidx[k]] == -1))
                            {
                                onTouchEventSub(key_newidx[k], key_newx[k], key_newy[k], 0);
                                sys_key_old_cnt++;
                            }
                        }

                        // Only the first two entries spawn particles and update touch_pos.
                        // make_particle receives the x, y left by the flag loop above, which is
                        // the last touch entry's position. set_touch_pos uses entry j.
                        if (j < 2)
                        {
                            if (gameLibWork.sys_save[KEY_DIR_16] != 0)
                            {
                                Globals.GlobalState.touch_particle.make_particle(x, y);
                            }
                            set_touch_pos(key_newidx[j], key_newx[j], key_newy[j]);
                            if (t.phase == TouchPhase.Began)
                            {
                                set_first_touch_pos(key_newidx[j], key_newx[j], key_newy[j]);
                            }
                        }
                        break;

                    // Ended and Canceled: when every touch has been counted as started, end events
                    // go to the ending entry and to any flagged entries whose slot is active.
                    // Otherwise only entry j's slot ends.
                    case TouchPhase.Ended:
                    case TouchPhase.Canceled:
                        tch_wm = key_num;
                        
                        // Example: two touches were started (sys_key_old_cnt 2) and one lifts. 2
                        // >= 2, so one end event is sent, key_num drops to 1 and becomes
                        // sys_key_old_cnt, then key_num is restored to 2.
                        if (sys_key_old_cnt >= key_num)
                        {
                            for (k = 0; k < 3; k++)
                            {
                                key_flgp[k] = (sbyte)1;
                            }

                            // The flags are inverted here: entries that still have a slot are
                            // cleared, so only entry j and entries past key_num can end.
                            for (k = 0; k < key_num; k++)
                            {
                                x = key_newx[k];
                                y = key_newy[k];
                                i = key_newidx[k];

                                if (i != -1)
                                {
                                    key_flgp[k] = 0;
                                }
                            }

                            if (key_newidx[j] != -1)
                            {
                                // key_flgp is indexed by touch entry, so the ending touch j is
                                // marked here.
                                key_flgp[j] = 1;
                            }

                            for (k = 0; k < 3; k++)
                            {
                                if ((key_flgp[k] != 0) && (key_newidx[k] != -1))
                                {
                                    if (old_mv_x[key_newidx[k]] != -1)
                                    {
                                        // The end event reports the last stored position of touch k's
                                        // slot rather than the current touch position.
                                        onTouchEventSub(key_newidx[k], old_mv_x[key_newidx[k]], old_mv_y[key_newidx[k]], 1);
                                        key_num--;
                                    }
                                }
                            }
                        }
                        else
                        {
                            i = key_newidx[j];
                            if (i != -1)
                            {
                                if (old_mv_x[i] != -1)
                                {
                                    onTouchEventSub(i, old_mv_x[i], old_mv_y[i], 1);
                                }
                            }
                        }

                        // The last-touch position uses entry j's converted position this frame,
                        // while the end event above reports the slot's stored position.
                        set_last_touch_pos(key_newidx[j], key_newx[j], key_newy[j]);

                        sys_key_old_cnt = key_num;
                        key_num = tch_wm;
                        break;
                }
                // A Moved entry is not skipped by the move pass; for any other phase, entry j was
                // just started or ended and is skipped.
                if (t.phase == TouchPhase.Moved)
                {
                    tch_lp = -1;
                }

                // This move pass runs inside the per-touch loop, so it repeats once per touch
                // entry. onTouchEventSub also drops moves smaller than 3 units on both axes.
                for (k = 0; k < key_num; k++)
                {
                    if (key_newidx[k] != -1)
                    {
                        x = key_newx[k];
                        y = key_newy[k];
                        i = key_newidx[k];

                        // Only entries whose slot is already active send move events (ev 2), and
                        // only when the position changed.
                        if ( (k != tch_lp) && (old_mv_x[i] != -1) )
                        {
                            if ((old_mv_x[i] != x) || (old_mv_y[i] != y))
                            {
                                onTouchEventSub(i, x, y, 2);

                                if (k < 2)
                                {
                                    if (gameLibWork.sys_save[KEY_DIR_16] != 0)
                                    {
                                        Globals.GlobalState.touch_particle.make_particle(x, y);
                                    }
                                    set_touch_pos(key_newidx[k], key_newx[k], key_newy[k]);
                                }
                            }
                        }
                    }
                }
            }
            
        }
        else
        {
            //------ タッチエリア(マウス)
            if ((Input.GetMouseButtonDown(0) == true) ||
                (Input.GetMouseButtonUp(0) == true) ||
                (Input.GetMouseButton(0) == true))
            {
                // Mouse input follows the touch logic with a single entry 0. Here key_flgp is
                // indexed by slot rather than by entry.
                tch_lp = j = 0;
                key_num = 1;

                int sx = 0;
                int sy = 80;
                // Input.GetMouseButton is true on the press frame as well, so the KEY_DIR_13
                // search size applies only on the release frame.
                if (Input.GetMouseButton(0) == false)
                {
                    sx = KEY_DIR_13;
                    sy = KEY_DIR_13;
                }

                x = (int)Input.mousePosition.x;
                y = (int)Input.mousePosition.y;
                y = (int)(camera.pixelHeight - y);

                key_newx[j] = (int)((x - view_x) / view_scale);
                key_newy[j] = (int)((y - view_y) / view_scale);

                if (gameLibWork != null)
                {
                    if (gameLibWork.sys_save[KEY_DIR_12] == 0)
                    {
                        // With sys_save[KEY_DIR_12] at 0, the mouse uses slot 0; otherwise
                        // getPointerId chooses the slot.
                        key_newidx[j] = 0; //位置指定なし

                        if (key_newidx[j] >= 3)
                        {
                            key_newidx[j] = getPointerId(key_newx[j], key_newy[j], sx, sy);
                        }
                    }
                    else
                    {
                        key_newidx[j] = getPointerId(key_newx[j], key_newy[j], sx, sy);
                    }
                }
                else
                {
                    key_newidx[j] = getPointerId(key_newx[j], key_newy[j], sx, sy);
                }

                // This branch covers every frame the button is pressed or held; only the release
                // frame goes to the else branch.
                if ((Input.GetMouseButtonDown(0) == true) || (Input.GetMouseButton(0) == true))
                {
                    for (i = 0; i < 3; i++)
                    {
                        key_flgp[i] = 0;
                    }
                    
                    for (j = 0; j < key_num; j++)
                    {
                        x = key_newx[j];
                        y = key_newy[j];
                        i = key_newidx[j];

                        if (i != -1)
                        {
                            key_flgp[i] = 1;
                        }
                    }

                    if (sys_key_old_cnt < 0)
                    {
                        sys_key_old_cnt = 0;
                    }

                    // A start event is sent only when the slot is free, so holding the button
                    // produces one start.
                    for (i = 0; i < 3; i++)
                    {
                        if ((key_flgp[i] != 0) && (old_mv_x[i] == -1))
                        {
                            onTouchEventSub(i, key_newx[i], key_newy[i], 0);
                            sys_key_old_cnt++;
                        }
                    }

                    if (gameLibWork.sys_save[KEY_DIR_16] != 0)
                    {
                        Globals.GlobalState.touch_particle.make_particle(x, y);
                    }
                    set_touch_pos(key_newidx[0], key_newx[0], key_newy[0]);
                    if (Input.GetMouseButtonDown(0) == true)
                    {
                        set_first_touch_pos(key_newidx[0], key_newx[0], key_newy[0]);
                    }
                }
                else if (Input.GetMouseButtonUp(0) == true)
                {
                    // phase holds key_num so the count can be restored after end events lower it,
                    // as tch_wm does in the touch branch.
                    phase = key_num;
                    if (sys_key_old_cnt >= key_num)
                    {
                        for (i = 0; i < 3; i++)
                        {
                            key_flgp[i] = (sbyte)1;
                        }

                        for (j = 0; j < key_num; j++)
                        {
                            x = key_newx[j];
                            y = key_newy[j];
                            i = key_newidx[j];

                            if (i != -1)
                            {
                                key_flgp[i] = 0;
                            }
                        }

                        // The released pointer's slot is flagged so it ends even though it was
                        // cleared above.
                        if (key_newidx[tch_lp] != -1)
                        {
                            key_flgp[key_newidx[tch_lp]] = 1;
                        }

                        for (i = 0; i < 3; i++)
                        {
                            if ((key_flgp[i] != 0) && (old_mv_x[i] != -1))
                            {
                                onTouchEventSub(i, old_mv_x[i], old_mv_y[i], 1);
                                key_num--;
                            }
                        }
                    }
                    else
                    {
                        i = key_newidx[tch_lp];
                        if (i != -1)
                        {
                            if (old_mv_x[i] != -1)
                            {
                                onTouchEventSub(i, old_mv_x[i], old_mv_y[i], 1);
                            }
                        }
                    }

                    set_last_touch_pos(key_newidx[0], key_newx[0], key_newy[0]);

                    sys_key_old_cnt = key_num;
                    key_num = phase;
                }

                // While the button is held, entry 0 goes through the move pass; on the release
                // frame it is skipped.
                if (Input.GetMouseButton(0) == true)
                {
                    tch_lp = -1;
                }

                for (j = 0; j < key_num; j++)
                {
                    if (key_newidx[j] != -1)
                    {
                        x = key_newx[j];
                        y = key_newy[j];
                        i = key_newidx[j];
                        
                        if ((j != tch_lp) && (old_mv_x[i] != -1))
                        {
                            if ((old_mv_x[i] != x) || (old_mv_y[i] != y))
                            {
                                onTouchEventSub(i, x, y, 2);
                            }
                        }

                        // Unlike the touch branch, entry 0 updates its particle and touch_pos on
                        // every pass, whether or not a move event was sent.
                        if (j == 0)
                        {
                            if (gameLibWork.sys_save[KEY_DIR_16] != 0)
                            {
                                Globals.GlobalState.touch_particle.make_particle(x, y);
                            }
                            set_touch_pos(key_newidx[j], key_newx[j], key_newy[j]);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Handles one slot event, with ev 0 for start, 1 for end and 2 for move. It stores the raw
    /// position in old_mv_x/y and converts it to canvas coordinates in old_mv_x2/y2, then appends a
    /// record to the ring buffer. On end it frees the slot by resetting all four to -1.
    /// </summary>
    public void onTouchEventSub(int idx, int x, int y, int ev)
    {
        int xx, yy;

        if (ev == 2)
        {
            // Example: old x 100 and new x 102 give xx 2. If yy is also under 3 the move is
            // dropped without updating the stored position, so slow drags add up until one axis
            // reaches 3.
            xx = old_mv_x[idx] - x;
            yy = old_mv_y[idx] - y;
            if (xx < 0)
            {
                xx *= (-1);
            }
            if (yy < 0)
            {
                yy *= (-1);
            }

            if ((xx < 3) && (yy < 3))
            {
                return;
            }
        }

        old_mv_x[idx] = x;
        old_mv_y[idx] = y;

        //------ 画面180度回転
        if (canvas_rotate == 180.0f)
        {
            // -9999 marks the rotation offsets as not yet computed. They are computed on first use
            // and reused afterwards, until something resets calac_key_x.
            if (calac_key_x == -9999)
            {
                calac_key_x = sys_width - (touch_offwidth + touch_screen_width);
                calac_key_y = sys_height - (touch_offheight + touch_screen_height);
            }

            //------------------------ タッチ位置の仮算出
            x = x - calac_key_x;
            y = y - calac_key_y;

            //--------------- 左右上下座標位置を反転する
            x = touch_screen_width - x;
            // Mirrors both axes for the 180-degree canvas: with touch_screen_width 800, an x of
            // 100 after the offset becomes 700.
            y = touch_screen_height - y;
        }
        else
        {
            //----------- タッチ有効位置オフセットを減算する
            x = x - touch_offwidth;
            y = y - touch_offheight;
        }

        //------------------------ 座標位置を拡大率分で割っておく
        x = (int)(x / canvas_scale);//--------- X軸
        y = (int)(y / canvas_scale);//--------- Y軸

        old_mv_x2[idx] = x;
        old_mv_y2[idx] = y;



        // sv is the write position. The counter wraps to 0 after SYS_TOUCH_MAX writes, so older
        // records in that row are overwritten. sys_touch_swap picks which first-dimension row is
        // written.
        int sv = sys_touch_on_cnt[sys_touch_swap];
        sys_touch_on_cnt[sys_touch_swap] = (sys_touch_on_cnt[sys_touch_swap] + 1) % SYS_TOUCH_MAX;
        switch (ev)
        {
            //----------------------------------------- 開始時
            case 0:
                // Record layout is kind, x, y. The kind codes are 0 for start, 2 for end and 1 for
                // move, so they differ from the ev numbering.
                sys_touch_on_buff[sys_touch_swap, sv, 0] = 0;
                sys_touch_on_buff[sys_touch_swap, sv, 1] = x;
                sys_touch_on_buff[sys_touch_swap, sv, 2] = y;
                break;
            //----------------------------------------- 終了時
            case 1:
                sys_touch_on_buff[sys_touch_swap, sv, 0] = 2;
                sys_touch_on_buff[sys_touch_swap, sv, 1] = x;
                sys_touch_on_buff[sys_touch_swap, sv, 2] = y;
                // Resetting the slot to -1 only after the record is written makes the next start
                // event for this slot pass the free-slot check.
                old_mv_x[idx] = -1;
                old_mv_y[idx] = -1;
                old_mv_x2[idx] = -1;
                old_mv_y2[idx] = -1;
                break;
            //----------------------------------------- 移動時
            case 2:
                sys_touch_on_buff[sys_touch_swap, sv, 0] = 1;
                sys_touch_on_buff[sys_touch_swap, sv, 1] = x;
                sys_touch_on_buff[sys_touch_swap, sv, 2] = y;
                break;
        }
    }

    /// <summary>
    /// Clamps the position to 0..disp_width and 0..disp_height inclusive; for example, x -5 becomes
    /// 0. So this setter never stores the -1 that touch_pos_clr writes.
    /// </summary>
    public void set_touch_pos(int idx, int x, int y)
    {
        touch_pos_x[idx] = x;
        touch_pos_y[idx] = y;
        if (touch_pos_x[idx] < 0)
        {
            touch_pos_x[idx] = 0;
        }
        else if (touch_pos_x[idx] > disp_width)
        {
            touch_pos_x[idx] = disp_width;
        }

        if (touch_pos_y[idx] < 0)
        {
            touch_pos_y[idx] = 0;
        }
        else if (touch_pos_y[idx] > disp_height)
        {
            touch_pos_y[idx] = disp_height;
        }
    }

    /// <summary>
    /// Same clamping as set_touch_pos, applied to the release position.
    /// </summary>
    public void set_last_touch_pos(int idx, int x, int y)
    {
        last_touch_pos_x[idx] = x;
        last_touch_pos_y[idx] = y;
        if (last_touch_pos_x[idx] < 0)
        {
            last_touch_pos_x[idx] = 0;
        }
        else if (last_touch_pos_x[idx] > disp_width)
        {
            last_touch_pos_x[idx] = disp_width;
        }

        if (last_touch_pos_y[idx] < 0)
        {
            last_touch_pos_y[idx] = 0;
        }
        else if (last_touch_pos_y[idx] > disp_height)
        {
            last_touch_pos_y[idx] = disp_height;
        }
    }

    /// <summary>
    /// Same clamping as set_touch_pos, applied to the press position.
    /// </summary>
    public void set_first_touch_pos(int idx, int x, int y)
    {
        first_touch_pos_x[idx] = x;
        first_touch_pos_y[idx] = y;
        if (first_touch_pos_x[idx] < 0)
        {
            first_touch_pos_x[idx] = 0;
        }
        else if (first_touch_pos_x[idx] > disp_width)
        {
            first_touch_pos_x[idx] = disp_width;
        }

        if (first_touch_pos_y[idx] < 0)
        {
            first_touch_pos_y[idx] = 0;
        }
        else if (first_touch_pos_y[idx] > disp_height)
        {
            first_touch_pos_y[idx] = disp_height;
        }
    }

    /// <summary>
    /// Runs at the start of every onTouchEvent, so first and last positions are only non-negative
    /// on the frame of the press or release.
    /// </summary>
    public void touch_pos_clr()
    {
        for (int i = 0; i < 3; i++)
        {
            touch_pos_x[i] = -1;
            touch_pos_y[i] = -1;
            last_touch_pos_x[i] = -1;
            last_touch_pos_y[i] = -1;
            first_touch_pos_x[i] = -1;
            first_touch_pos_y[i] = -1;
        }
    }

    #endregion
    


    #region ├───sysfnc
    //----------
    public void game_exec()
    {
        // Set to 1 only when the movement key area is requested this frame; otherwise key_deg is
        // reset near the end.
        int move_key_flg = 0;
        
        // Touch reading is skipped on frames not_flip_cnt_ctrl marks, but the rest of the frame
        // still runs.
        if (not_render_flg == 0)
        {
            //------------------------タッチ
            onTouchEvent();
        }
        Slb.SoundDriver.snd_drv_ctrl();
        sys_touch_ctrl();
        key_ctrl();
        icade_key_ctrl();

        // sys_key_req is called with -2 before this frame's key area requests and with -3 after
        // them, with drag_area_reset and drag_area_clr around the same span.
        sys_key_req(-2, -1, -1, -1, -1, 0, 0);

        drag_area_reset();

        // Billing steps: 6 starts a purchase and 7 starts a point check, and both move to 8. While
        // at 8, each frame polls the dialog, and -1 returns at once, skipping paint and everything
        // after it. Any other result adds the points, ends the plugin and returns to 0.
        if (kakin_req_flg == 8)
        {
                if (Binding.priritec_point_dialog() == -1)
                {
                    return;
                }
                kakin_point_set(gameLibWork, Binding.user_priritec_point_add_get());

            Binding.priritec_plugin_end();
            kakin_req_flg = 0;
        }
        //------ 課金処理中はシステム系処理を止める
        if (kakin_req_flg == 0 || kakin_ans_flg != 0 || kakin_cancel_flg != 0)
        {
            // paint runs only when no billing request is pending, or when an answer or cancel flag
            // is set. A frame that has just moved from 8 to 0 paints too.
            paint(gameLibWork);
        }
        else
        {
            if (kakin_req_flg == 6)
            {
                kakin_req_flg = 8;
                Binding.priritec_plugin_init();
                Binding.priritec_point_buy();
            }
            else if (kakin_req_flg == 7)
            {
                kakin_req_flg = 8;
                Binding.priritec_plugin_init();
                Binding.priritec_point_chk();

            }
            else if (kakin_req_flg != 0)
            {
                // Any other pending value ends the plugin and clears the request.
                Binding.priritec_plugin_end();
                kakin_req_flg = 0;
            }
        }

        draw_pos_bai_flg = 0; //-------Android等でドット4帖が6帖で表示されるのを修正

        vib_ctrl();

        // Startup steps: mode 0 initialises and goes to 1, then 3, then 4, one step per frame.
        // Modes 4 and above run the per-frame key layout in default.
        switch (gameWork.gameMode)
        {
            case 0:
                sys_window_flg = KEY_DIR_19;
                syswindow_key_on_wait = 0;
                crack_flg = crack_chk();
                xplay_ctrl_init();
                gameWork.gameMode = 1;
                break;
                
            case 1:
                gameWork.gameMode = 3;
                break;
                
            case 2:
                gameWork.gameMode = 3;
                break;
                
            case 3:
                // not_flip_cnt 2 makes not_flip_cnt_ctrl suppress touch reading for the next three
                // calls.
                gameLibWork.not_flip_cnt = 2;
                gameWork.gameMode = 4;
                break;
                
            default:
                {
                move_key_flg = 0;
                xplay_ctrl();

                // The flag is cleared while this block makes its key requests and restored at the
                // end, so these requests always see 0.
                sbyte tmp_key_non  = gameLibWork.sys_key_req_non_flg;
                gameLibWork.sys_key_req_non_flg = 0;

                //------------ キーウィンドウ
                if ((gameLibWork.key_spr_not_draw == 0) && 
                    (gameLibWork.sys_save[KEY_DIR_15] != 0) && 
                     (gameLibWork.gamPha != 7) &&
                     (gameLibWork.gamPha != 110))
                {
                    //------ ----------------------------キーウィンドウ表示
                    int  messe_f = 0; 
                    int  bai;

                    // Any bit of mask 545 in sys_window_flg cancels the keep-visible countdown.
                    if ((sys_window_flg & 545) != 0)
                    {
                        syswindow_key_on_wait = 0;
                    }

                    // Script variable 247 selects message and input states. messe_f is set only
                    // when the menu bit is clear and gamPha is none of the excluded phases.
                    if ((gameLibWork.scr_hensu[247] == 5) ||//メッセージ表示
                        (gameLibWork.scr_hensu[247] == 9) ||//メッセージ表示
                        (gameLibWork.scr_hensu[247] == 7) ||//メッセージ表示
                        (gameLibWork.scr_hensu[247] == 8) ||//メッセージ表示
                        (gameLibWork.scr_hensu[247] == 3) ||//入力表示０
                        (gameLibWork.scr_hensu[247] == 6))  //入力表示１
                    {
                        if (((gameLibWork.mnuFlg & KEY_DIR_19) == 0) &&
                            (gameLibWork.gamPha != KEY_DIR_26) &&
                            (gameLibWork.gamPha != KEY_DIR_21) &&
                            (gameLibWork.gamPha != KEY_DIR_12) &&
                            (gameLibWork.gamPha != KEY_DIR_12) &&
                            (gameLibWork.gamPha != KEY_DIR_13) &&
                            (gameLibWork.gamPha != KEY_DIR_14))
                        {
                            messe_f = 1;
                        }
                            
                    }

                    // Keys are laid out when the phase is not KEY_DIR_0, when a message is
                    // showing, or when scr_msg_wait matches the lock state: 0 unlocked, 2 locked.
                    if ((gameLibWork.gamPha != KEY_DIR_0) ||
                        (messe_f != 0) ||
                        ((!Scr_lock_chk(gameLibWork) && (gameLibWork.scr_msg_wait     == 0)) ||
                         ( Scr_lock_chk(gameLibWork) && (gameLibWork.scr_msg_wait     == 2))
                        ))
                    {
                        // A positive syswindow_key_on_wait keeps the keys laid out even when the
                        // window flags would hide them. It drops by one per default frame at the
                        // end of this block.
                        if (syswindow_key_on_wait > 0 ||
                            (((sys_window_flg & 257) == 0) &&
                             ((((sys_window_flg & KEY_DIR_19) == 0) && ((sys_window_flg & KEY_DIR_3) != 0))||
                              ((sys_window_flg & KEY_DIR_MENU) == 0))
                            ))
                        {
                            if ((sys_window_flg & KEY_DIR_3) != 0)
                            {
                                if (syswindow_key_on_wait < KEY_DIR_0)
                                {
                                    syswindow_key_on_wait = KEY_DIR_0;
                                }
                            }

                            // bai is a percentage, 100 or 80. The math divides by 2 before
                            // scaling: a sum of 101 gives 50, then 50 × 80 / 100 = 40.
                            bai = 100;
                            if (gameLibWork.sys_save[KEY_DIR_15] == 2)
                            {
                                bai = 80;
                            }

                            int key2_disp_pos_x = (game_disp_width  - 175 + KEY_DIR_SC_UP - KEY_DIR_7) / 2;
                            int key2_disp_pos_y = (game_disp_height - 173 + KEY_DIR_SC_UP - KEY_DIR_22) / 2;

                            sys_key_reqS(10,
                                         key2_disp_pos_x, key2_disp_pos_y,
                                         (get_sys_image_size(0, 0) + KEY_DIR_27) / 2 * bai / 100,
                                         (get_sys_image_size(0, 1) + 8) / 2 * bai / 100,
                                         1, 2);

                            //------------------- 移動キー（α）
                            int sax = 0, say = 0, chk_wx = 0, chk_wy = 0;//移動キーの位置調整用変数
                            // While key_deg is not -1, the movement area is widened by 140 on
                            // every side: shifted by -140 and enlarged by 280.
                            if (gameLibWork.key_deg != -1)
                            {
                                sax = -140;
                                say = -140;
                                chk_wx = 280;
                                chk_wy = 280;
                            }
                            // key_deg is reset only after the widening above, so the current frame
                            // still uses the enlarged area.
                            if ((gameLibWork.joy & DEF_KEY_MOVE) == 0)
                            {
                                gameLibWork.key_deg = -1;
                            }

                            int mv_w = get_sys_image_size(2, 0);
                            int mv_h = get_sys_image_size(2, 1);
                            key2_disp_pos_x = (int)gameLibWork.key_disp_ofs[0].OffsetX;
                            key2_disp_pos_y = game_disp_height - mv_w + (int)gameLibWork.key_disp_ofs[0].OffsetY;
                            int marginKey = KEY_DIR_17;
                            

                            move_key_flg = 1;
                            sys_key_req_num_tag(0, 6);
                            // The margin is added on each side before the percentage scale, while
                            // the widening values are added after it and stay unscaled.
                            sys_key_req(KEY_DIR_MOVE,
                                        key2_disp_pos_x - marginKey + sax,
                                        key2_disp_pos_y - marginKey + say,
                                        (mv_w + marginKey * 2) * bai / 100 + chk_wx,
                                        (mv_h + marginKey * 2) * bai / 100 + chk_wy,
                                        1, 3);

                            if (gameLibWork.menu_return[0] == 0)
                            {
                                gameLibWork.menuKeyChk = _KEY_DIR_SOFT1;
                            }

                            
                        }
                        else if ((sys_window_flg & 1) != 0)
                        {
                            // When bit 1 is set and the keys are not laid out, key 10 covers the
                            // whole game display.
                            sys_key_req(10, 0, 0, game_disp_width, game_disp_height, 2, 2);
                        }

                    }
                    if (gameLibWork.menu_return[0] == 1)
                    {
                        gameLibWork.menuKeyChk = _KEY_DIR_SOFT1;
                    }
                }
                else
                {
                    //------ 戦闘か特別領域
                    if ((gameLibWork.scr_flg[KEY_DIR_24] != 0) ||
                        ((gameLibWork.scr_flg[58]  != 0) &&
                         (gameLibWork.gchr_x[2] == gameLibWork.gchr_x[0]) &&
                         (gameLibWork.gchr_y[2] == gameLibWork.gchr_y[0])))
                    {
                        if (gameLibWork.scr_hensu[247] != 3)
                        {
                                if ((gameLibWork.gamPha != KEY_DIR_0) ||
                                    ((!Scr_lock_chk(gameLibWork) && (gameLibWork.scr_msg_wait     == 0)) ||
                                     ( Scr_lock_chk(gameLibWork) && (gameLibWork.scr_msg_wait     == 2))
                                    ))
                                {
                                    if (syswindow_key_on_wait > 0 ||
                                        (((sys_window_flg & 257) == 0) &&
                                         ((((sys_window_flg & KEY_DIR_19) == 0) && ((sys_window_flg & KEY_DIR_3) != 0)) ||
                                          ((sys_window_flg & KEY_DIR_MENU) == 0))
                                        ))
                                    {
                                        //------------------- 決定系キー
                                        if ((gameLibWork.mnuFlg & KEY_DIR_19) == 0)
                                        {
                                            int bai = 100;
                                            if (gameLibWork.sys_save[KEY_DIR_15] == 2)
                                            {
                                                bai = 80;
                                            }


                                            int key2_disp_pos_x = (game_disp_width - 175 + KEY_DIR_SC_UP - KEY_DIR_7) / 2;
                                            int key2_disp_pos_y = (game_disp_height - 173 + KEY_DIR_SC_UP - KEY_DIR_22) / 2;

                                            sys_key_reqS(10,
                                                         key2_disp_pos_x, key2_disp_pos_y,
                                                         (get_sys_image_size(0, 0) + KEY_DIR_27) / 2 * bai / 100,
                                                         (get_sys_image_size(0, 1) + 8) / 2 * bai / 100,
                                                         1, 2);
                                        }
                                    }

                                }

                                gameLibWork.menuKeyChk = _KEY_DIR_SOFT1;
                        }else{
                            gameLibWork.menuKeyChk = _KEY_DIR_SOFT1;
                        }
                    }
                    else
                    {
                        gameLibWork.menuKeyChk = _KEY_DIR_SOFT1;
                    }
                }
                
                //----------------------- スペース・メッセージ表示中
                if (gameLibWork.key_pad_not_draw == 0)
                {
                    int msg_f = 0;

                    if ((gameLibWork.scr_hensu[247] == 5) ||//メッセージ表示
                        (gameLibWork.scr_hensu[247] == 9) ||//メッセージ表示
                        (gameLibWork.scr_hensu[247] == 7) ||//メッセージ表示
                        (gameLibWork.scr_hensu[247] == 8) ||//メッセージ表示
                        (gameLibWork.scr_hensu[247] == 6) ||//入力表示１
                        (gameLibWork.scr_hensu[247] == 3))  //入力表示０
                    {
                        msg_f = 1;
                    }
                    
                    if ((gameLibWork.gamPha != KEY_DIR_0) ||
                        (msg_f != 0) ||
                        ((!Scr_lock_chk(gameLibWork) && (gameLibWork.scr_msg_wait     == 0)) ||
                         ( Scr_lock_chk(gameLibWork) && (gameLibWork.scr_msg_wait     == 2))
                        ))
                    {
                        sys_key_req(KEY_DIR_31, game_disp_width - KEY_DIR_MAX - KEY_DIR_12, game_disp_height - KEY_DIR_28, 76, KEY_DIR_29, 1, 2);
                    }
                }
                gameLibWork.sys_key_req_non_flg = tmp_key_non;

                // Bits in mask 913 are cleared every default frame after use, so they last only if
                // set again each frame.
                sys_window_flg &= ~913;

                if (syswindow_key_on_wait > 0)
                {
                    syswindow_key_on_wait--;
                }
                }
                break;
        }

        // With no movement key requested this frame, the stored direction is dropped.
        if (move_key_flg == 0)
        {
            //------移動キー（α）コントロール
            gameLibWork.key_deg = -1;
        }

        //キー入力チェック
        sys_key_req(-3, -1, -1, -1, -1, 0, 0);
        
        //キーイベント終了
        sys_key_ctrl_end();

        drag_area_clr();
    }

    //画面フリップのコントロール
    public void not_flip_cnt_ctrl()
    {
        // Trace: not_flip_cnt 2 sets not_flip_cnt_w to 3. The next three calls set not_render_flg
        // to 1 while counting down to 0, and the fourth call leaves it at 0, so a count of N
        // suppresses N + 1 frames.
        not_render_flg = 0;
        if (gameLibWork.not_flip_cnt > 0)
        {
            gameLibWork.not_flip_cnt_w = (short)(gameLibWork.not_flip_cnt + 1);
            gameLibWork.not_flip_cnt = 0;
        }

        if (gameLibWork.not_flip_cnt_w > 0)
        {
            gameLibWork.not_flip_cnt_w--;
            not_render_flg = 1;
        }
    }

    //-------- タッチ、キーウェイト等タッチパッド状態記録用workを初期化
    private void key_old_posi_work_init()
    {
        // All three slots are marked free, and sys_key_old_cnt is set to -1, which onTouchEvent
        // raises to 0 before its first start.
        int i;
        for (i = 0; i < 3; i++)
        {
            old_mv_x[i] = old_mv_y[i] = -1;
        }

        old_ev_time = 0;
        sys_key_old_cnt = -1;

        last_mv_y = last_mv_x = -1;
        last_mv_timer = 0;
    }

    //------ ゲーム起動時にシステム初期化
    public void game_sys_init()
    {
        // screen_size_set must come first because sys_key_init receives the game display size it
        // sets, with height passed before width.
        screen_size_set();
        backKeyTrg = backKeyChk = 0;
        touch_time = 0;
        menuKeyTrg = 0;
        gameLibWork.menuKeyChk = 0;

        key_old_posi_work_init();

        //------ キー情報クリア
        sys_key_init(game_disp_height, game_disp_width);
        sys_key_req_init();
        gameLibWork.vib_cnt = 0;

        sjis_tbl_set();

        kreisCanvas(gameLibWork);
    }
    
    //---------- システム用のバイブ制御（1フレームに1回ずつバイブを消化する）
    public void vib_ctrl()
    {
        // Uses at most one vibration per frame, so a vib_cnt of 3 spreads over three frames.
        if (gameLibWork.vib_cnt > 0)
        {
            Handheld.Vibrate();
            gameLibWork.vib_cnt--;
        }
    }

    //------ XPLAY検出系
    private void xplay_ctrl_init()
    {
        // Setting the counter to 0 makes the first xplay_ctrl call poll the controller at once.
        xplay_flg = xplay_chk();

        xplay_chk_cnt = 0;


    }
    /// <summary>
    /// With xplay_flg set, the controller is polled once every KEY_DIR_17 + 1 frames, and
    /// sys_save[KEY_DIR_14] follows the result. Otherwise that setting follows whether
    /// icade_btn_on_cnt is positive.
    /// </summary>
    private void xplay_ctrl()
    {
        if (xplay_flg != 0)
        {
            //------ コントローラー検出フラグが立っていたら
            int cnt;
            
            //------ チェックタイミングになったら
            if (xplay_chk_cnt == 0)
            {
                if (xplay_key_chk() != 0)
                {
                    // 99999 keeps icade_btn_on_cnt positive while a controller is detected; 0
                    // clears it.
                    cnt = 99999;

                    //------ 今まではコントローラー未接続
                    if (gameLibWork.sys_save[KEY_DIR_14] == 0)
                    {
                        //------コントローラー表示に切り替える
                        gameLibWork.sys_save[KEY_DIR_14] = 1;
                    }
                }
                else
                {
                    cnt = 0;
    
                    //------ 今まではコントローラー接続を検出
                    if (gameLibWork.sys_save[KEY_DIR_14] != 0)
                    {
                        //------コントローラー表示を撤回
                        gameLibWork.sys_save[KEY_DIR_14] = 0;
                    }
                }
                    
                icade_btn_on_cnt = cnt;

                xplay_chk_cnt = KEY_DIR_17;
            }
            else
            {
                //------ チェックウェイト
                xplay_chk_cnt--;
            }
        }
        else
        {
            //------ コントローラーが未接続でもicade検出の場合もある

            //------ 操作キーを表示
            if (icade_btn_on_cnt > 0)
            {
                //------ 今まではコントローラー未接続
                if (gameLibWork.sys_save[KEY_DIR_14] == 0)
                {
                    //------コントローラー表示に切り替える
                    gameLibWork.sys_save[KEY_DIR_14] = 1;
                }
            }
            else
            //------ 操作キーを非表示
            {
                //--- 今まではコントローラー接続を検出
                if (gameLibWork.sys_save[KEY_DIR_14] != 0)
                {
                    gameLibWork.sys_save[KEY_DIR_14] = 0;
                }
            }
        }
    }    
    #endregion


    #region ├──Draw

    /// <summary>
    /// Picks a cell from a grid map_cel_line_x cells wide. With 16 per line, size 32 and idx 35:
    /// column 3 gives 96, row 2 gives 64. Indices at or above SYS_KEY_BUTTON_ON draw nothing.
    /// </summary>
    private void id_drawImageNum(GameLib app, int idx, int x, int y)
    {
        int i, j;

        if (idx >= SYS_KEY_BUTTON_ON)
        {
            return;
        }

        i = (idx % app.map_cel_line_x) * app.map_cel_size;
        j = (idx / app.map_cel_line_x) * app.map_cel_size;

        drawAtPointMapBuff_Write_id(
            map_write_texture, x, y,
            i, j,
            app.map_cel_size, app.map_cel_size,
            1);
    }

    /// <summary>
    /// Returns the magnitude. int.MinValue times -1 overflows in an unchecked context and stays
    /// int.MinValue.
    /// </summary>
    private int abs(GameLib app, int num)
    {
        if (num < 0)
        {
            num *= -1;
        }
        return num;
    }
        #endregion

}
