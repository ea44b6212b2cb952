/*
 * Turns effect animation records into per-frame draw requests for the effect player. MoveDataSet,
 * RollDataSet, EnDataInit, SiDataInit and LiDataInit copy one record into the efe_* fields. They
 * find it in the ply_*_data tables through the file number of the current buffer, now_buff_no.
 * set_mov_point, set_en_data and set_si_data then work out position, Han and size for the frame
 * count in efe_ani_cnt. The Play_* and request_* methods claim free slots in fixed request tables
 * and stamp each with draw_counter. request_end advances draw_counter and resets the per-request
 * modifiers, so alpha, scale, rotation, flip, oku_flg and non_draw_flg must be set anew before
 * each Play_* call.
 */
using UnityEngine;
using Globals;
public partial class gameSystem
{
    /// <summary>
    /// Writes the current point of a moving effect into pos[0..1] from the efe_mov_ani_* fields set
    /// by MoveDataSet and from the frame counter efe_ani_cnt[now_buff_no][efe_idx]. It reads and
    /// also rewrites the shared fields mov_samx, mov_samy, pmx and pmy. While the counter is below
    /// UpStart the result is the start point.
    /// </summary>
    private void set_mov_point(int[] pos, int efe_idx)
    {
        int add_x, add_y;
        int i, ang1, ang2;
        short ang, m_ang, ang_b, asa;
        sbyte fa_flg;

        int[] wk = new int[2];

        fa_flg = 0;
        add_x = 0;
        add_y = 0;

        // The start point is the default result and is returned unchanged until the counter
        // reaches UpStart.
        pos[0] = efe_mov_ani_Fx;
        pos[1] = efe_mov_ani_Fy;

        if (efe_mov_ani_UpStart <= efe_ani_cnt[(int)now_buff_no][efe_idx])
        {
            if (efe_mov_ani_Hang == 0)
            {
                // Sums Upx*i for i from 0 to n inclusive, where n = counter - UpStart, so the
                // extra offset grows as a triangular number. Example: Upx 2 and n 3 give
                // 2*(0+1+2+3) = 12.
                for (i = 0; i <= efe_ani_cnt[(int)now_buff_no][efe_idx] - efe_mov_ani_UpStart; i++)
                {
                    add_x += efe_mov_ani_Upx * i;
                    add_y += efe_mov_ani_Upy * i;
                }

                // pmx holds the sign of Ex - Fx, as MoveDataSet sets it, so the point moves toward
                // Ex and is clamped so it never passes it. Example: Fx 100, Ex 40, pmx -1,
                // mov_samx 30 and add_x 12 give 100 - 42 = 58, which is still above 40 and is
                // kept.
                if (pmx < 0)
                {
                    pos[0] -= mov_samx + add_x;
                    if (pos[0] < efe_mov_ani_Ex) pos[0] = efe_mov_ani_Ex;
                }
                else
                {
                    pos[0] += mov_samx + add_x;
                    if (pos[0] > efe_mov_ani_Ex) pos[0] = efe_mov_ani_Ex;
                }
                if (pmy < 0)
                {
                    pos[1] -= mov_samy + add_y;
                    if (pos[1] < efe_mov_ani_Ey) pos[1] = efe_mov_ani_Ey;
                }
                else
                {
                    pos[1] += mov_samy + add_y;
                    if (pos[1] > efe_mov_ani_Ey) pos[1] = efe_mov_ani_Ey;
                }
            }
            else
            {
                // In the path with Hang set, mov_samx and mov_samy are divided by the elapsed
                // frame count to get a per-step amount. The result is written back into the shared
                // fields. The check keeps the divisor nonzero.
                if ((efe_ani_cnt[(int)now_buff_no][efe_idx] - efe_mov_ani_UpStart) > 0)
                {
                    mov_samx = (short)(mov_samx / (efe_ani_cnt[(int)now_buff_no][efe_idx] - efe_mov_ani_UpStart));
                    mov_samy = (short)(mov_samy / (efe_ani_cnt[(int)now_buff_no][efe_idx] - efe_mov_ani_UpStart));
                }
                ang1 = efe_mov_ani_Hang;
                ang1 = ang_b = hosei_ang_return((short)ang1);
                // Below 180, ang_b keeps the angle and asa is -1. Otherwise ang_b becomes 360
                // minus the angle and asa is 1, so ang_b is always the distance to 0 or 360 on the
                // nearer side. Example: Hang 300 gives ang_b 60 and asa 1.
                if (ang1 < 180)
                {
                    asa = -1;
                }
                else
                {
                    ang_b = (short)(360 - ang_b);
                    asa = 1;
                }
                // m_ang is the value sub_deg_get gives for the start and end points. Every step is
                // rotated by ang - m_ang, so a step with ang equal to m_ang is not rotated.
                m_ang = sub_deg_get(Globals.GlobalState.game_system.gameLibWork, efe_mov_ani_Fx, efe_mov_ani_Fy, efe_mov_ani_Ex, efe_mov_ani_Ey);
                // Replays every step from UpStart up to the current frame and moves pos through
                // set_mov_xy each time. The path is therefore rebuilt from the start point on each
                // call rather than stored between frames.
                for (i = 0; i < (efe_ani_cnt[(int)now_buff_no][efe_idx] - efe_mov_ani_UpStart); i++)
                {
                    add_x = mov_samx + (efe_mov_ani_Upx * i);
                    add_y = mov_samy + (efe_mov_ani_Upy * i);
                    ang = (short)(m_ang + ang1);
                    // From step AngStart on, ang is taken again from the current point toward the
                    // end point. While fa_flg is 0, the offset ang1 is also stepped.
                    if (efe_mov_ani_AngStart <= i)
                    {
                        ang = sub_deg_get(Globals.GlobalState.game_system.gameLibWork, pos[0], pos[1], efe_mov_ani_Ex, efe_mov_ani_Ey);
                        if (fa_flg == 0)
                        {
                            // Shift binds looser than division, so this is ((ang_b / (koma -
                            // UpStart)) << 1) + Sang*i, signed by asa. Example: ang_b 60, koma -
                            // UpStart 10, Sang 1 and i 2 give 12 + 2 = 14. asa -1 makes it -14,
                            // which moves ang1 toward 0.
                            ang2 = (short)(((ang_b / (efe_mov_ani_koma - efe_mov_ani_UpStart) << 1) + (efe_mov_ani_Sang * i)) * asa);
                            ang1 += ang2;
                            ang1 = hosei_ang_return((short)ang1);
                            // Once this test passes, ang1 is zeroed and fa_flg latches, so ang1 is
                            // not stepped again for the rest of this call.
                            if ((0 + ang2) > ang1 || (360 - ang2) < ang1)
                            {
                                ang1 = 0;
                                fa_flg = 1;
                            }
                            ang += (short)ang1;
                        }
                        // Near zero (at most KEY_DIR_7, or 340 and above), the step becomes the
                        // remaining distance divided by the remaining steps, koma - i - UpStart.
                        // pmx and pmy are then rebuilt from its sign. Example: 30 units left in
                        // the negative direction over 3 steps gives add_x -10, then pmx -1 and
                        // add_x 10.
                        if (ang1 <= KEY_DIR_7 || ang1 >= 340)
                        {
                            add_x = (efe_mov_ani_Ex - pos[0]) / (efe_mov_ani_koma - i - efe_mov_ani_UpStart);
                            add_y = (efe_mov_ani_Ey - pos[1]) / (efe_mov_ani_koma - i - efe_mov_ani_UpStart);
                            int tmp1 = 1;
                            // tmp1 is cast to sbyte to set both direction fields to 1 before the
                            // sign checks.
                            pmy = pmx = (sbyte)tmp1;
                            if (add_x < 0)
                            {
                                pmx = -1;
                                add_x *= -1;
                            }
                            if (add_y < 0)
                            {
                                pmy = -1;
                                add_y *= -1;
                            }
                        }
                    }
                    // When a rotation is applied, a zero component is raised to 1, so spr_rotate
                    // is never given a (0,0) step in that case.
                    if ((ang - m_ang) != 0)
                    {
                        if (add_x == 0)
                        {
                            add_x = 1;
                        }
                        if (add_y == 0)
                        {
                            add_y = 1;
                        }
                    }
                    // The step goes into spr_rotate through wk, and the values are read back from
                    // wk after the call before set_mov_xy applies them to pos.
                    wk[0] = add_x;
                    wk[1] = add_y;
                    spr_rotate(ang - m_ang, 0, 0, wk);
                    add_x = wk[0];
                    add_y = wk[1];
                    set_mov_xy(pos, add_x, add_y);
                }
            }
            // On the last frame (counter equals koma - 1), or when koma is 1, the point snaps
            // exactly to the end point. This removes any error left by integer steps.
            if ((efe_mov_ani_koma - 1) == efe_ani_cnt[(int)now_buff_no][efe_idx] || (efe_mov_ani_koma == 1))
            {
                pos[0] = efe_mov_ani_Ex;
                pos[1] = efe_mov_ani_Ey;
            }
        }
    }

    // 円データ ********************************************
    private void set_en_data(int[] Han, int efe_idx)
    {
        int i;
        // Gives Han[0] = FHan + UpHan*n + UpKHan*(0+1+...+n), where n is the frame counter.
        // Example: FHan 10, UpHan 2, UpKHan 1 and n 3 give 10 + 6 + 6 = 22.
        Han[0] = efe_en_ani_FHan;
        Han[0] += efe_en_ani_UpHan * efe_ani_cnt[(int)now_buff_no][efe_idx];
        for (i = 0; i <= efe_ani_cnt[(int)now_buff_no][efe_idx]; i++)
        {
            Han[0] += efe_en_ani_UpKHan * i;
        }
        // A negative growth rate can shrink the result to 0 but never below it.
        if (Han[0] < 0) Han[0] = 0;
    }

    // 四角データ ******************************************
    private void set_si_data(int[] size, int efe_idx)
    {
        // Works out size[0] and size[1] for the current frame. Each moves from the F value toward
        // the E value over efe_si_ani_koma frames. It has a linear share and an accelerating share
        // from UpSoku, and is finally clamped at the E value.
        int i, soku_x, soku_y, move_haba, haba, taka;
        short haba_asa = 1, taka_asa = 1;
        size[0] = efe_si_ani_FHaba;
        size[1] = efe_si_ani_FTaka;
        soku_x = 0;
        soku_y = 0;
        haba = efe_si_ani_EHaba - efe_si_ani_FHaba;
        taka = efe_si_ani_ETaka - efe_si_ani_FTaka;
        // haba_asa and taka_asa record whether each size shrinks (-1) or grows (1). The clamps at
        // the end and the acceleration terms use them.
        if (haba < 0)
        {
            haba_asa = -1;
            haba *= -1;
        }
        if (taka < 0)
        {
            taka_asa = -1;
            taka *= -1;
        }
        // move_haba is |UpSoku|. For each size that changes, the loop totals move_haba*i over all
        // koma frames. Example: UpSoku 2 and koma 4 give 2*(0+1+2+3) = 12.
        move_haba = efe_si_ani_UpSoku;
        if (move_haba < 0) move_haba *= -1;
        for (i = 0; i < efe_si_ani_koma; i++)
        {
            if (efe_si_ani_EHaba != efe_si_ani_FHaba)
            {
                soku_x += move_haba * i;
            }
            if (efe_si_ani_ETaka != efe_si_ani_FTaka)
            {
                soku_y += move_haba * i;
            }
        }
        if (soku_x < 0) soku_x *= -1;
        if (soku_y < 0) soku_y *= -1;
        // If the acceleration total exceeds the signed change, the constant share is 0. Otherwise
        // it is (change - total) / koma. A shrinking size has a negative signed change, so it
        // always takes the 0 branch.
        if ((efe_si_ani_EHaba - efe_si_ani_FHaba) < soku_x)
        {
            soku_x = 0;
        }
        else
        {
            soku_x = (efe_si_ani_EHaba - efe_si_ani_FHaba - soku_x) / efe_si_ani_koma;
        }
        if ((efe_si_ani_ETaka - efe_si_ani_FTaka) < soku_y)
        {
            soku_y = 0;
        }
        else
        {
            soku_y = (efe_si_ani_ETaka - efe_si_ani_FTaka - soku_y) / efe_si_ani_koma;
        }
        // Adds the per-frame share times (counter + 1), covering frames 0 to counter. Example:
        // FHaba 10, EHaba 50, koma 4, UpSoku 2 and counter 1 give soku_x (40-12)/4 = 7. That
        // yields 10 + (7+10)*2 = 44, and the loop below adds 2 to reach 46, under the clamp of 50.
        size[0] += (soku_x * haba_asa + (efe_si_ani_EHaba - efe_si_ani_FHaba) / efe_si_ani_koma) * (efe_ani_cnt[(int)now_buff_no][efe_idx] + 1);
        size[1] += (soku_y * taka_asa + (efe_si_ani_ETaka - efe_si_ani_FTaka) / efe_si_ani_koma) * (efe_ani_cnt[(int)now_buff_no][efe_idx] + 1);
        for (i = 0; i <= efe_ani_cnt[(int)now_buff_no][efe_idx]; i++)
        {
            if (efe_si_ani_EHaba != efe_si_ani_FHaba)
            {
                size[0] += move_haba * haba_asa * i;
            }
            if (efe_si_ani_ETaka != efe_si_ani_FTaka)
            {
                size[1] += move_haba * taka_asa * i;
            }
        }
        // The clamp follows the direction of travel: a growing size is capped at the E value from
        // above, a shrinking one from below.
        if (haba_asa == 1)
        {
            if (size[0] > efe_si_ani_EHaba) size[0] = efe_si_ani_EHaba;
        }
        else
        {
            if (size[0] < efe_si_ani_EHaba) size[0] = efe_si_ani_EHaba;
        }
        if (taka_asa == 1)
        {
            if (size[1] > efe_si_ani_ETaka) size[1] = efe_si_ani_ETaka;
        }
        else
        {
            if (size[1] < efe_si_ani_ETaka) size[1] = efe_si_ani_ETaka;
        }
    }
    /// <summary>
    /// Queues one image request for entry def_idx of group img_no at x,y, after moving x,y by an
    /// anchor offset, then calls request_end. efe_tex_sizeX gives each group's base offset into the
    /// pairs of efe_tex_center.
    /// </summary>
    private void Play_Image_Ptn(short img_no, short cut_no, short def_idx, int x, int y, int mode)
    {
        int[] efe_tex_sizeX = { 0, 160, 212, 264, 274, 276 };
        int img_top;
        int array_top = efe_img_top_get(img_no);
        // all_ptn is read in groups of four, so the global entry index is multiplied by 4. Entries
        // +2 and +3 of the group supply the anchor offsets below.
        int ptn = (array_top + efe_img_top_add(img_no, def_idx)) * 4;
        // efe_tex_center holds x,y pairs, so the local index is doubled. Example: img_no 1 with
        // local index 3 reads efe_tex_center[166] and [167].
        int size = efe_tex_sizeX[img_no] + (efe_img_top_add(img_no, def_idx) << 1);
        // Mode 0 subtracts half of both all_ptn values. Other modes use the efe_tex_center pair
        // when either value is nonzero. Otherwise they subtract half of entry +2 horizontally and
        // all of entry +3 vertically.
        if (mode == 0)
        {
            x -= Globals.GlobalState.game_system.gameLibWork.all_ptn[ptn + 2] / 2;
            y -= Globals.GlobalState.game_system.gameLibWork.all_ptn[ptn + 3] / 2;
        }
        else
        {
            if ((efe_tex_center[size]) != 0 || (efe_tex_center[size + 1] != 0))
            {
                x -= efe_tex_center[size];
                y -= efe_tex_center[size + 1];
            }
            else
            {
                x -= Globals.GlobalState.game_system.gameLibWork.all_ptn[ptn + 2] / 2;
                y -= Globals.GlobalState.game_system.gameLibWork.all_ptn[ptn + 3];
            }
        }
        // When the low byte of tenmetu_draw_flg is nonzero, the request is made only on frames
        // where all_efe_time is even.
        if (((tenmetu_draw_flg & 0xff) == 0) || ((all_efe_time[(int)now_buff_no] % 2) == 0))
        {
            if (non_draw_flg == false)
            {
                img_top = array_top + efe_img_top_add(img_no, (int)def_idx);
                request_img_data(img_top, (int)x, (int)y);
            }
        }
        // request_end runs whether or not a request was queued, so the modifiers reset and
        // draw_counter advances either way.
        request_end();
    }
    //////////////////////////////////////////////////////////////////////////
    private int efe_img_top_get(int img_no)
    {
        // img_no must be 0 to 5. Other values throw IndexOutOfRangeException.
        int[] efe_tex_top = { 372, 452, 478, 504, 509, 510 };
        return efe_tex_top[img_no];
    }
    //////////////////////////////////////////////////////////////////////////
    private int efe_img_top_add(int img_no, int img_def)
    {
        // With img_chg_flg set and img_no above 0, img_def is reduced by the counts of successive
        // groups, starting at img_no - 1, until it fits inside one. Example: img_no 2 and img_def
        // 30 subtract 26 to give 4, which fits in the next count of 26. Otherwise img_def is
        // returned unchanged.
        int i;
        int[] efe_tex_nums = { 80, 26, 26, 5, 1, 1 };
        if ((img_chg_flg != 0) && (img_no > 0))
        {
            for (i = img_no - 1; i < efe_tex_nums.Length; i++)
            {
                if (img_def < efe_tex_nums[i]) break;
                img_def -= efe_tex_nums[i];
            }
        }
        return (int)img_def;
    }
    //////////////////////////////////////////////////////////////////////////
    private void request_img_data(int img_idx, int x, int y)
    {
        // The value stored in slot 3 is draw_counter minus oku_low_set. It is therefore 270 lower
        // for requests made with oku_flg set than for others at the same counter.
        int i, oku_low_set;

        oku_low_set = -20;
        if (oku_flg != 0)
        {
            oku_low_set = 250;
        }
        // Takes the first of 100 slots whose entry 0 is -1. If all are taken, the request is
        // dropped and no record is added to req_chk_buff.
        for (i = 0; i < 100; i++)
        {
            if (img_req_data[i][0] == -1)
            {
                img_req_data[i][0] = (short)img_idx;
                img_req_data[i][1] = (short)x;
                img_req_data[i][2] = (short)y;
                img_req_data[i][3] = (short)(draw_counter - oku_low_set);
                img_req_data[i][4] = img_alpha_level;
                img_req_data[i][7] = img_hanten_mode;
                // The stored scale chains img_scale_level with the move and roll scales, shifting
                // right by KEY_DIR_MOVE after each multiply. request_end resets both of those
                // scales to 0x1000.
                img_req_data[i][5] = (short)(((((img_scale_level * efe_mov_ani_scale) >> KEY_DIR_MOVE) * efe_rol_ani_scale) >> KEY_DIR_MOVE));
                img_req_data[i][6] = img_kaiten_ang;
                request_chk_data_set(i, 0);
                // Indices 452 to 503 cover the groups that efe_tex_top starts at 452 and 478, each
                // 26 entries long in efe_tex_nums.
                if (img_idx >= 452 && img_idx < 504)
                {
                    efe_chr_draw_flg = true;
                }
                break;
            }
        }
    }
    //////////////////////////////////////////////////////////////////////////
    private void request_si_data(int wid, int hei, int rgb, int x, int y, int nflg)
    {
        // Slots are scanned up to USER_KEY_BUTTON_MAX, and a slot counts as free when entry 9 is
        // -1. The request is dropped if none is free.
        int i, oku_low_set;
        oku_low_set = -20;
        if (oku_flg != 0)
        {
            oku_low_set = 250;
        }
        for (i = 0; i < USER_KEY_BUTTON_MAX; i++)
        {
            if (si_req_data[i][9] == -1)
            {
                si_req_data[i][0] = (short)wid;
                si_req_data[i][1] = (short)hei;
                // The packed rgb is split into 8-bit channels. Example: 0x336699 gives 0x33, 0x66
                // and 0x99.
                si_req_data[i][2] = (short)((rgb & 0xff0000) >> 16);
                si_req_data[i][3] = (short)((rgb & 0xff00) >> 8);
                si_req_data[i][4] = (short)(rgb & 0xff);
                si_req_data[i][5] = (short)x;
                si_req_data[i][6] = (short)y;
                si_req_data[i][7] = (short)(draw_counter - oku_low_set);
                si_req_data[i][8] = (short)nflg;
                si_req_data[i][9] = img_alpha_level;
                si_req_data[i][10] = (short)(((((img_scale_level * efe_mov_ani_scale) >> KEY_DIR_MOVE) * efe_rol_ani_scale) >> KEY_DIR_MOVE));
                si_req_data[i][11] = img_kaiten_ang;
                request_chk_data_set(i, 1);
                break;
            }
        }
    }//////////////////////////////////////////////////////////////////////////
    /// <summary>
    /// Returns the slot used, or -1 when all 100 are taken, so the caller can pass it to
    /// request_li_all_data. A slot is free only when entries 0 and 2 are both -1. Unlike the other
    /// request methods, this adds no req_chk_buff record.
    /// </summary>
    private short request_li_data(int x1, int y1, int x2, int y2)
    {
        int i, oku_low_set;

        oku_low_set = -20;
        if (oku_flg != 0)
        {
            oku_low_set = 250;
        }
        for (i = 0; i < 100; i++)
        {
            if ((li_req_data[i][0] == -1) && (li_req_data[i][2] == -1))
            {
                li_req_data[i][0] = (short)x1;
                li_req_data[i][1] = (short)y1;
                li_req_data[i][2] = (short)x2;
                li_req_data[i][3] = (short)y2;
                li_req_data[i][4] = (short)(draw_counter - oku_low_set);
                return (short)i;
            }
        }
        return -1;
    }
    /// <summary>
    /// Fills the colour, alpha, scale and angle for a slot from request_li_data. An idx of -1 would
    /// index out of range, so the full case must be handled by the caller.
    /// </summary>
    private void request_li_all_data(int idx, int rgb)
    {
        li_other_data[idx][0] = (short)((rgb & 0xff0000) >> 16);
        li_other_data[idx][1] = (short)((rgb & 0xff00) >> 8);
        li_other_data[idx][2] = (short)(rgb & 0xff);
        li_other_data[idx][3] = img_alpha_level;
        li_other_data[idx][4] = (short)(((((img_scale_level * efe_mov_ani_scale) >> KEY_DIR_MOVE) * efe_rol_ani_scale) >> KEY_DIR_MOVE));
        li_other_data[idx][5] = img_kaiten_ang;
    }
    //////////////////////////////////////////////////////////////////////////
    private void request_en_data(int rx, int ry, int x, int y, int nflg, int rgb)
    {

        int i, oku_low_set;
        oku_low_set = -20;
        if (oku_flg != 0)
        {
            oku_low_set = 250;
        }
        // Scans KEY_DIR_17 slots and treats entry 9 as the free marker. Unlike the image and si
        // tables, this stores no rotation angle.
        for (i = 0; i < KEY_DIR_17; i++)
        {
            if (en_req_data[i][9] == -1)
            {
                en_req_data[i][0] = (short)rx;
                en_req_data[i][1] = (short)ry;
                en_req_data[i][2] = (short)x;
                en_req_data[i][3] = (short)y;
                en_req_data[i][4] = (short)(draw_counter - oku_low_set);
                en_req_data[i][5] = (short)nflg;
                en_req_data[i][6] = (short)((rgb & 0xff0000) >> 16);
                en_req_data[i][7] = (short)((rgb & 0xff00) >> 8);
                en_req_data[i][8] = (short)(rgb & 0xff);
                en_req_data[i][9] = img_alpha_level;
                en_req_data[i][10] = (short)(((((img_scale_level * efe_mov_ani_scale) >> KEY_DIR_MOVE) * efe_rol_ani_scale) >> KEY_DIR_MOVE));
                request_chk_data_set(i, 3);
                break;
            }
        }
    }
    //////////////////////////////////////////////////////////////////////////
    private void request_chk_data_set(int idx, int mode)
    {
        // Records the kind of request (0 image, 1 si, 3 en, as the shown callers pass) and its
        // slot in the first free of 100 entries. When the buffer is full, the record is lost while
        // the request slot stays filled.
        int i;
        for (i = 0; i < 100; i++)
        {
            if (req_chk_buff[i][0] == -1)
            {
                req_chk_buff[i][0] = (short)mode;
                req_chk_buff[i][1] = (short)idx;
                break;
            }
        }
    }
    /// <summary>
    /// Returns the first of 90 li_chk_buff entries whose entry 0 is -1, or -1 when none is free.
    /// </summary>
    private int lichk_buff_idx_get()
    {
        int idx;
        for (idx = 0; idx < 90; idx++)
        {
            if (li_chk_buff[idx][0] == -1)
            {
                return idx;
            }
        }
        return -1;
    }
    //////////////////////////////////////////////////////////////////////////
    private void request_end()
    {
        // Each finished request moves draw_counter on by 2, so later requests are stamped with
        // larger values. The fields below return to their defaults: scale 100, the two animation
        // scales 0x1000, and no flip, alpha or angle.
        draw_counter += 2;
        img_kaiten_ang = 0;
        img_alpha_level = 0;
        img_hanten_mode = 0;
        img_scale_level = 100;
        efe_mov_ani_scale = 0x1000;
        efe_rol_ani_scale = 0x1000;
        oku_flg = 0;
        non_draw_flg = false;
    }
    //////////////////////////////////////////////////////////////////////////
    private void Play_Ptn_En(int Han, int rgb, int X, int Y, int thi, int flg, int koma)
    {
        int i, j, wx, wx1;
        int cnt2 = 0;

        if (((tenmetu_draw_flg & 0xff) == 0) || ((all_efe_time[(int)now_buff_no] % 2) == 0))
        {
            wx = X - (Han);
            wx1 = Y - (Han);

            // With flg 0, up to thi requests are queued with rx and ry values of Han, Han-1 and so
            // on, stopping below 0. Example: Han 5 and thi 3 give 5, 4 and 3. Any other flg queues
            // one request with nflg 1.
            if (flg == 0)
            {
                for (i = 0; i < thi; i++)
                {
                    j = Han - i;
                    if (j < 0) break;
                    if (non_draw_flg == false)
                    {
                        request_en_data(j, j, X, Y, 0, rgb);
                    }
                }
            }
            else
            {
                if (non_draw_flg == false)
                {
                    request_en_data(Han, Han, X, Y, 1, rgb);
                }
            }
        }
        request_end();
    }
    //////////////////////////////////////////////////////////////////////////
    private void Play_Ptn_Si(int Haba, int Taka, int rgb, int rgb2, int X, int Y, int thi, int flg, int flg2, int koma)
    {
        int i, j, wx, wx1, ward;
        int nFlg;
        int rgb3;

        if (((tenmetu_draw_flg & 0xff) == 0) || ((all_efe_time[(int)now_buff_no] % 2) == 0))
        {
            if (non_draw_flg == false)
            {
                // The top-left corner is the centre minus half the size. When now_sstd % 2 is 1, Y
                // is treated as the bottom edge instead.
                wx = X - (Haba / 2);
                wx1 = Y - (Taka / 2);
                if ((now_sstd % 2) == 1)
                {
                    wx1 = Y - (Taka);
                }

                // A single colour, or flg 0, goes through request_si_data. Otherwise flg2 picks a
                // fillRectGraY or fillRectGraX call with the two colours.
                if ((rgb == rgb2) || (flg == 0))
                {
                    if (flg == 0)
                    {
                        // Queues thi nested outlines, each 2 smaller in both sizes and shifted by
                        // 1. Example: Haba 20, Taka 10 and thi 3 give 20x10, 18x8 and 16x6. The
                        // loop stops when the width would go negative.
                        for (i = 0; i < thi; i++)
                        {
                            j = Haba - i * 2;
                            ward = Taka - i * 2;
                            if (j < 0) break;
                            request_si_data(j, ward, rgb, wx + i, wx1 + i, 0);
                        }
                    }
                    else
                    {
                        request_si_data(Haba, Taka, rgb, wx, wx1, 1);
                    }
                }
                else if (flg2 == 0)
                {
                    fillRectGraY(Globals.GlobalState.game_system.gameLibWork, wx, wx1, wx + Haba, wx1 + Taka, rgb2, rgb, rgb2, 5);
                }
                else if (flg2 == 1)
                {
                    fillRectGraX(Globals.GlobalState.game_system.gameLibWork, wx, wx1, wx + Haba, wx1 + Taka, rgb2, rgb, rgb2, 5);
                }
                else if (flg2 == 2)
                {
                    // The two steps reduce to the smaller of the two packed values: rgb2 - (rgb2 -
                    // rgb) is rgb, and rgb - (rgb - rgb2) is rgb2. The comparison is made on whole
                    // packed integers, not per channel.
                    if (rgb < rgb2)
                    {
                        rgb3 = rgb2 - rgb;
                        rgb3 = rgb2 - rgb3;
                    }
                    else
                    {
                        rgb3 = rgb - rgb2;
                        rgb3 = rgb - rgb3;
                    }
                    fillRectGraY(Globals.GlobalState.game_system.gameLibWork, wx, wx1, wx + Haba, wx1 + Taka, rgb, rgb3, rgb2, 5);
                }
                else if (flg2 == 3)
                {
                    if (rgb < rgb2)
                    {
                        rgb3 = rgb2 - rgb;
                        rgb3 = rgb2 - rgb3;
                    }
                    else
                    {
                        rgb3 = rgb - rgb2;
                        rgb3 = rgb - rgb3;
                    }
                    // flg2 3 passes the colours as rgb2, rgb3, rgb, the reverse of the order flg2
                    // 2 uses.
                    fillRectGraX(Globals.GlobalState.game_system.gameLibWork, wx, wx1, wx + Haba, wx1 + Taka, rgb2, rgb3, rgb, 5);
                }
            }
        }
        request_end();
    }
    //////////////////////////////////////////////////////////////////////////
    private int Rtern_Standard_point(short No, short[] pos, int idx)
    {
        // Shifts pos by a reference point chosen by No and idx. Every path returns 0x1000.
        int Std = 0;
        short[] tmppos = new short[2];
        int ban, scale;
        ban = idx - 1;
        scale = 0x1000;
        // idx 99 only removes the scroll offset of gameLibWork and ignores No.
        if (idx == 99)
        {
            pos[0] -= (short)Globals.GlobalState.game_system.gameLibWork.scr_x;
            pos[1] -= (short)Globals.GlobalState.game_system.gameLibWork.scr_y;
            return scale;
        }

        switch (No)
        {
            case 2:
                // A negative idx selects character -idx - 1. Example: idx -3 gives 2. A positive
                // idx gives idx - 1 in cases 2 and 3, and btl_act_que_tbl[0] in cases 4 and 5.
                if (idx < 0)
                {
                    ban = (idx * -1) - 1;
                }
                pos[0] += (short)(pos_x_get(ban, (int)ChrCenterX[ban]) + btl_chr_move_x[ban]);
                pos[1] += (short)(pos_y_get(ban, ChrCenterY[ban]) + btl_chr_move_y[ban]);
                break;
            case 3:
                if (idx < 0)
                {
                    ban = (idx * -1) - 1;
                }
                // Std works out to the larger of btl_chr_down_y and ChrCenterY. Example: 40 and 60
                // give 60.
                if (btl_chr_down_y[ban] < ChrCenterY[ban])
                {
                    Std = btl_chr_down_y[ban] + (ChrCenterY[ban] - btl_chr_down_y[ban]);
                }
                else
                {
                    Std = btl_chr_down_y[ban];
                }
                pos[0] += (short)(pos_x_get(ban, (int)btl_chr_down_x[ban]) + btl_chr_move_x[ban]);
                pos[1] += (short)(pos_y_get(ban, Std) + btl_chr_move_y[ban]);
                break;
            case 4:
                if (idx < 0)
                {
                    ban = (idx * -1) - 1;
                }
                else
                {
                    ban = btl_act_que_tbl[0];
                }
                pos[0] += (short)(pos_x_get(ban, (int)ChrCenterX[ban]) + btl_chr_move_x[ban]);
                pos[1] += (short)(pos_y_get(ban, ChrCenterY[ban]) + btl_chr_move_y[ban]);
                break;
            case 5:
                if (idx < 0)
                {
                    ban = (idx * -1) - 1;
                }
                else
                {
                    ban = btl_act_que_tbl[0];
                }
                if (btl_chr_down_y[ban] < ChrCenterY[ban])
                {
                    Std = btl_chr_down_y[ban] + (ChrCenterY[ban] - btl_chr_down_y[ban]);
                }
                else
                {
                    Std = btl_chr_down_y[ban];
                }
                pos[0] += (short)(pos_x_get(ban, (int)btl_chr_down_x[ban]) + btl_chr_move_x[ban]);
                pos[1] += (short)(pos_y_get(ban, Std) + btl_chr_move_y[ban]);
                break;
            // Any other No offsets by the centre of the game display.
            default:
                pos[0] += (short)(game_disp_width / 2);
                pos[1] += (short)(game_disp_height / 2);
                break;
        }
        return scale;
    }
    //////////////////////////////////////////////////////////////////////////
    private void MoveDataSet(int read_no, int idx, int next_data, int efe_idx)
    {
        // Loads one movement record and prepares the shared step fields that set_mov_point reads.
        // Entries 0 and 1 of the row are the reference kinds. Each idx has a block of 14 entries
        // starting at idx*14 + 2, and its coordinates are doubled.
        int x1, y1, i, file_no;
        short[] wpos = new short[2];

        // Only the low 16 bits of the buffer's file number select the table.
        file_no = efe_buff_data_efe_file_no[(int)now_buff_no] & 0xffff;

        efe_mov_ani_sstd = ply_mov_data[file_no][read_no][0];
        efe_mov_ani_estd = ply_mov_data[file_no][read_no][1];
        efe_mov_ani_Fx = (short)(ply_mov_data[file_no][read_no][idx * 14 + 2] * 2);
        efe_mov_ani_Fy = (short)(ply_mov_data[file_no][read_no][idx * 14 + 3] * 2);
        efe_mov_ani_Ex = (short)(ply_mov_data[file_no][read_no][idx * 14 + 4] * 2);
        efe_mov_ani_Ey = (short)(ply_mov_data[file_no][read_no][idx * 14 + 5] * 2);
        efe_mov_ani_Upx = ply_mov_data[file_no][read_no][idx * 14 + 6];
        efe_mov_ani_Upy = ply_mov_data[file_no][read_no][idx * 14 + 7];
        efe_mov_ani_UpStart = (sbyte)ply_mov_data[file_no][read_no][idx * 14 + 8];
        efe_mov_ani_koma = (sbyte)ply_mov_data[file_no][read_no][idx * 14 + 9];
        efe_mov_ani_Hang = ply_mov_data[file_no][read_no][idx * 14 + 10];
        efe_mov_ani_Sang = (sbyte)ply_mov_data[file_no][read_no][idx * 14 + 11];
        efe_mov_ani_AngStart = (sbyte)ply_mov_data[file_no][read_no][idx * 14 + KEY_DIR_MOVE];
        efe_mov_kaiten_ang = ply_mov_data[file_no][read_no][idx * 14 + KEY_DIR_0];
        efe_mov_kaiten_Up = ply_mov_data[file_no][read_no][idx * 14 + 14];
        efe_mov_kaiten_KUp = ply_mov_data[file_no][read_no][idx * 14 + KEY_DIR_2];
        // A nonzero buffer mode shifts both ends through Rtern_Standard_point, stores its return
        // in Fs and Es, and clears non_draw_flg. Mode 0 leaves the points unshifted with scale
        // 0x1000.
        if (efe_buff_data_mode[(int)now_buff_no] != 0)
        {
            wpos[0] = efe_mov_ani_Fx;
            wpos[1] = efe_mov_ani_Fy;
            efe_mov_ani_Fs = (short)Rtern_Standard_point(efe_mov_ani_sstd, wpos, efe_buff_data_mode[(int)now_buff_no]);
            efe_mov_ani_Fx = wpos[0];
            efe_mov_ani_Fy = wpos[1];
            wpos[0] = efe_mov_ani_Ex;
            wpos[1] = efe_mov_ani_Ey;
            efe_mov_ani_Es = (short)Rtern_Standard_point(efe_mov_ani_estd, wpos, efe_buff_data_mode[(int)now_buff_no]);
            efe_mov_ani_Ex = wpos[0];
            efe_mov_ani_Ey = wpos[1];
            non_draw_flg = false;
        }
        else
        {
            efe_mov_ani_Fs = 0x1000;
            efe_mov_ani_Es = 0x1000;
        }
        // pmx and pmy keep the direction of travel, and x1 and y1 become distances. set_mov_point
        // relies on these signs.
        x1 = efe_mov_ani_Ex - efe_mov_ani_Fx;
        y1 = efe_mov_ani_Ey - efe_mov_ani_Fy;
        pmx = 1;
        if (x1 < 0)
        {
            pmx = -1;
            x1 *= -1;
        }
        pmy = 1;
        if (y1 < 0)
        {
            pmy = -1;
            y1 *= -1;
        }
        mov_samx = 0;
        mov_samy = 0;
        // Totals Upx*i over the koma - UpStart steps. Example: Upx 2 and 5 steps give
        // 2*(0+1+2+3+4) = 20.
        for (i = 0; i < (efe_mov_ani_koma - efe_mov_ani_UpStart); i++)
        {
            mov_samx += (short)(efe_mov_ani_Upx * i);
            mov_samy += (short)(efe_mov_ani_Upy * i);
        }
        if ((efe_mov_ani_koma - efe_mov_ani_UpStart) > 1)
        {
            // Takes the distance left after the acceleration total and scales it by steps elapsed
            // over steps minus one. Example: x1 100, total 20, 5 steps and 2 elapsed give (80*2)/4
            // = 40.
            mov_samx = (short)((((x1 - mov_samx) * (efe_ani_cnt[(int)now_buff_no][efe_idx] - efe_mov_ani_UpStart))) / (efe_mov_ani_koma - efe_mov_ani_UpStart - 1));
            mov_samy = (short)((((y1 - mov_samy) * (efe_ani_cnt[(int)now_buff_no][efe_idx] - efe_mov_ani_UpStart))) / (efe_mov_ani_koma - efe_mov_ani_UpStart - 1));
        }
        else
        {
            mov_samx = 0;
            mov_samy = 0;
        }
        // A negative result, such as before UpStart or when the acceleration total exceeds the
        // distance, becomes 0.
        if (mov_samx < 0)
        {
            mov_samx = 0;
        }
        if (mov_samy < 0)
        {
            mov_samy = 0;
        }
        ply_mov_len = ply_mov_size[file_no][read_no];
    }

    // 回転ABCのデータ準備
    private void RollDataSet(int read_no, int idx)
    {
        // Loads one roll record with the same 14-entry block layout. Only the start point is
        // shifted. The return of Rtern_Standard_point goes into efe_rol_ani_scale, which
        // request_end resets to 0x1000 after the next request.
        int file_no;
        short[] wpos = new short[2];

        file_no = efe_buff_data_efe_file_no[(int)now_buff_no] & 0xffff;

        ply_rol_bun = ply_rol_data[file_no][read_no][0];
        efe_rol_ani_sstd = ply_rol_data[file_no][read_no][1];
        efe_rol_ani_Fx = (short)(ply_rol_data[file_no][read_no][idx * 14 + 2] * 2);
        efe_rol_ani_Fy = (short)(ply_rol_data[file_no][read_no][idx * 14 + 3] * 2);
        efe_rol_ani_FHan = (short)(ply_rol_data[file_no][read_no][idx * 14 + 4] * 2);
        efe_rol_ani_FKaku = ply_rol_data[file_no][read_no][idx * 14 + 5];
        efe_rol_ani_UpHan = (short)(ply_rol_data[file_no][read_no][idx * 14 + 6] * 2);
        efe_rol_ani_UpKaku = ply_rol_data[file_no][read_no][idx * 14 + 7];
        efe_rol_ani_UpKHan = (short)(ply_rol_data[file_no][read_no][idx * 14 + 8] * 2);
        efe_rol_ani_UpKKaku = ply_rol_data[file_no][read_no][idx * 14 + 9];
        efe_rol_ani_UpHStart = (sbyte)ply_rol_data[file_no][read_no][idx * 14 + 10];
        efe_rol_ani_UpKStart = (sbyte)ply_rol_data[file_no][read_no][idx * 14 + 11];
        efe_rol_ani_koma = (sbyte)ply_rol_data[file_no][read_no][idx * 14 + KEY_DIR_MOVE];
        efe_rol_kaiten_ang = ply_rol_data[file_no][read_no][idx * 14 + KEY_DIR_0];
        efe_rol_kaiten_Up = ply_rol_data[file_no][read_no][idx * 14 + 14];
        efe_rol_kaiten_KUp = ply_rol_data[file_no][read_no][idx * 14 + KEY_DIR_2];
        if (efe_buff_data_mode[(int)now_buff_no] != 0)
        {
            wpos[0] = efe_rol_ani_Fx;
            wpos[1] = efe_rol_ani_Fy;
            efe_rol_ani_scale = (short)Rtern_Standard_point(efe_rol_ani_sstd, wpos, efe_buff_data_mode[(int)now_buff_no]);
            efe_rol_ani_Fx = wpos[0];
            efe_rol_ani_Fy = wpos[1];
        }
        else
        {
            efe_rol_ani_scale = 0x1000;
        }
        ply_rol_len = ply_rol_size[file_no][read_no];
    }
    // 円のデータ準備
    private void EnDataInit(int en_no, int idx)
    {
        int file_no;

        // The record holds a row flag in entry 0, then blocks of 9 entries starting at idx*9 + 1.
        file_no = efe_buff_data_efe_file_no[(int)now_buff_no] & 0xffff;
        efe_en_ani_rflg = (sbyte)ply_en_data[file_no][en_no][0];
        efe_en_ani_FHan = ply_en_data[file_no][en_no][idx * 9 + 1];
        efe_en_ani_UpHan = (sbyte)ply_en_data[file_no][en_no][idx * 9 + 2];
        efe_en_ani_UpKHan = (sbyte)ply_en_data[file_no][en_no][idx * 9 + 3];
        efe_en_ani_Thi = (sbyte)ply_en_data[file_no][en_no][idx * 9 + 4];
        efe_en_ani_R = (sbyte)ply_en_data[file_no][en_no][idx * 9 + 5];
        efe_en_ani_G = (sbyte)ply_en_data[file_no][en_no][idx * 9 + 6];
        efe_en_ani_B = (sbyte)ply_en_data[file_no][en_no][idx * 9 + 7];
        efe_en_ani_koma = (sbyte)ply_en_data[file_no][en_no][idx * 9 + 8];
        efe_en_ani_nflg = (sbyte)ply_en_data[file_no][en_no][idx * 9 + 9];
        ply_en_len = ply_en_size[file_no][en_no];
    }

    // 四角のデータ準備
    private void SiDataInit(int si_no, int idx)
    {
        int file_no;

        // Each idx block has a stride of KEY_DIR_2 entries and starts at idx*KEY_DIR_2 + 1, after
        // the row flag in entry 0.
        file_no = efe_buff_data_efe_file_no[(int)now_buff_no] & 0xffff;
        efe_si_ani_rflg = (sbyte)ply_si_data[file_no][si_no][0];
        efe_si_ani_FHaba = ply_si_data[file_no][si_no][idx * KEY_DIR_2 + 1];
        efe_si_ani_FTaka = ply_si_data[file_no][si_no][idx * KEY_DIR_2 + 2];
        efe_si_ani_EHaba = ply_si_data[file_no][si_no][idx * KEY_DIR_2 + 3];
        efe_si_ani_ETaka = ply_si_data[file_no][si_no][idx * KEY_DIR_2 + 4];
        efe_si_ani_UpSoku = (sbyte)ply_si_data[file_no][si_no][idx * KEY_DIR_2 + 5];
        efe_si_ani_Thi = (sbyte)ply_si_data[file_no][si_no][idx * KEY_DIR_2 + 6];
        efe_si_ani_R1 = (sbyte)ply_si_data[file_no][si_no][idx * KEY_DIR_2 + 7];
        efe_si_ani_G1 = (sbyte)ply_si_data[file_no][si_no][idx * KEY_DIR_2 + 8];
        efe_si_ani_B1 = (sbyte)ply_si_data[file_no][si_no][idx * KEY_DIR_2 + 9];
        efe_si_ani_R2 = (sbyte)ply_si_data[file_no][si_no][idx * KEY_DIR_2 + 10];
        efe_si_ani_G2 = (sbyte)ply_si_data[file_no][si_no][idx * KEY_DIR_2 + 11];
        efe_si_ani_B2 = (sbyte)ply_si_data[file_no][si_no][idx * KEY_DIR_2 + KEY_DIR_MOVE];
        efe_si_ani_gflg = (sbyte)ply_si_data[file_no][si_no][idx * KEY_DIR_2 + KEY_DIR_0];
        efe_si_ani_koma = (sbyte)ply_si_data[file_no][si_no][idx * KEY_DIR_2 + 14];
        efe_si_ani_nflg = (sbyte)ply_si_data[file_no][si_no][idx * KEY_DIR_2 + KEY_DIR_2];
        ply_si_len = ply_si_size[file_no][si_no];
    }

    // 線のデータ準備
    private void LiDataInit(int li_no, int idx)
    {
        int file_no;

        // Entries 0 to 3 (the flag and one colour) are shared by every idx. Each idx then adds a
        // pair starting at idx*2 + 4.
        file_no = efe_buff_data_efe_file_no[(int)now_buff_no] & 0xffff;
        efe_li_ani_rflg = (sbyte)ply_li_data[file_no][li_no][0];
        efe_li_ani_R1 = (sbyte)ply_li_data[file_no][li_no][1];
        efe_li_ani_G1 = (sbyte)ply_li_data[file_no][li_no][2];
        efe_li_ani_B1 = (sbyte)ply_li_data[file_no][li_no][3];
        efe_li_ani_line_num = (sbyte)ply_li_data[file_no][li_no][idx * 2 + 4];
        efe_li_ani_koma = (sbyte)ply_li_data[file_no][li_no][idx * 2 + 5];
        ply_li_len = ply_li_size[file_no][li_no];
    }
}
