/*
 * Moves field characters step by step toward per-character target coordinates, runs their scripted
 * waypoint routes, and keeps a packed occupancy and attribute grid in step with where they stand.
 * gchr_think is the per-frame driver: it advances the current motion through gchr_move_add, plays
 * the hop, spin, angle and squash counters, and once a character has arrived pulls the next
 * waypoint from the move_* tables. gchr_move turns a direction code into a new target, checking
 * the destination with hit_chk, get_atr_data and get_muki_atr before committing. set_hit_atr
 * writes occupancy bits into the same map_atr_data bytes that get_atr_data reads back. All state
 * lives in per-character arrays on app, and index 0 is handled as the player.
 */
using UnityEngine;

using static System.Diagnostics.Debug;

public partial class gameSystem
{

    /// <summary>
    /// Runs one frame for character num. It returns 0 when the character was already at rest, the
    /// gchr_move_add result (2 on arrival, 255 while still moving or held) when it moved, or 2 when
    /// arriving after a push starts an event. Script steps are only consumed on a frame where the
    /// character is idle, so a waypoint's target is always reached before the next waypoint is
    /// read.
    /// </summary>
    int gchr_think(GameLib app, int num, int flg)
    {
        int dis;
        int gMove = 0;
        int gFlg = 1;
        int gMemNum;
        short wk_s16;
        int view_idx;
        int chr_hit_num = 1;

        // Index into the move_* script tables for this character. Every script access below is
        // guarded by a check against -1, so a result of -1 skips all scripted behaviour.
        chr_hit_num = move_chr_chk(app, num);
        dis = sub_dis_get(app, app.gchr_x[num], app.gchr_y[num], app.gchr_x[0], app.gchr_y[0]);
        // Any unfinished position or a live hop, squash, spin or angle counter means the character
        // is busy this frame.
        if (app.gchr_x[num] != app.gchr_object_x[num] ||
                app.gchr_y[num] != app.gchr_object_y[num] ||
                app.gchr_old_z[num] != 0 || app.gchr_add_pru_cnt[num] != 0 ||
                app.gchr_rot_add[num] != 0 || app.gchr_ang_idx[num] != 0)
        {
            // Busy by default. It is set back to 1 only if everything has finished by the end of
            // this frame, so the script can advance without waiting a further frame.
            gFlg = 0;
            gMove = gchr_move_add(app, num);
            app.gchr_stp_cnt[num] = 0;
            // While the player is actually moving and no script lock or message wait is active,
            // the held direction is stored in scr_flg[KEY_DIR_22]. The order of tests gives left
            // priority over right, then down, then up; a select trigger stores -1 only when no
            // direction is held.
            if (num == 0 && gMove != 0 && !Scr_lock_chk(app) && app.scr_msg_wait == 0)  //自機
            {
                if ((app.joyCnt & 128) != 0)	//左キー
                {
                    app.scr_flg[KEY_DIR_22] = 2;
                }
                else if ((app.joyCnt & 64) != 0)   //右キー
                {
                    app.scr_flg[KEY_DIR_22] = 0;
                }
                else if ((app.joyCnt & 1) != 0)	//下キー
                {
                    app.scr_flg[KEY_DIR_22] = 1;
                }
                else if ((app.joyCnt & 8) != 0)	//上キー
                {
                    app.scr_flg[KEY_DIR_22] = 3;
                }
                else if ((app.joyTrg & _KEY_DIR_SELECT) != 0)	//selectボタンでキャンセル
                {
                    app.scr_flg[KEY_DIR_22] = -1;
                }
            }
            //屈伸用処理
            if (app.gchr_add_pru_cnt[num] != 0)
            {
                // Squash toggle. gchr_add_pru alternates between 1 and 0 each frame, and
                // gchr_add_pru_cnt drops on each 0 frame, so a count of N lasts 2N frames. For
                // example, N=2 gives pru 0, 1, 0, 0 over four frames before the counter stops.
                if (app.gchr_add_pru[num] == 0)
                {
                    app.gchr_add_pru_cnt[num]--;
                    if (app.gchr_add_pru_cnt[num] == 0)
                    {
                        app.gchr_add_pru[num] = 0;
                    }
                    else
                    {
                        app.gchr_add_pru[num] = 1;
                    }
                }
                else
                {
                    app.gchr_add_pru[num] = 0;
                }
            }
            // Spin, one quarter step per frame: rot_add 1 turns by -1 and any other nonzero value
            // turns by +1, wrapping with &3. The waypoint code sets gchr_rot_muki to the starting
            // facing, so the spin ends after a full turn. For example, facing 2 with rot_add 2
            // goes 3, 0, 1, 2 and then stops.
            if (app.gchr_rot_add[num] != 0)
            {
                gMemNum = 1;
                if (app.gchr_rot_add[num] == 1)
                {
                    gMemNum = -1;
                }
                app.gchr_muki[num] += (sbyte)gMemNum;
                app.gchr_muki[num] &= 3;
                if (app.gchr_muki[num] == app.gchr_rot_muki[num])
                {
                    app.gchr_rot_add[num] = 0;
                }
            }
            // Angle cycling: ang_idx 1 steps +1 and any other nonzero value steps -1, wrapping
            // with &3. Each return to 0 uses up one of gchr_ang_cnt, so the count is the number of
            // full four-step cycles.
            if (app.gchr_ang_idx[num] != 0)
            {
                gMemNum = 1;
                if (app.gchr_ang_idx[num] != 1)
                {
                    gMemNum = -1;
                }
                app.gchr_ang[num] += (sbyte)gMemNum;
                app.gchr_ang[num] &= 3;
                if (app.gchr_ang[num] == 0)
                {
                    app.gchr_ang_cnt[num]--;
                    if (app.gchr_ang_cnt[num] <= 0)
                    {
                        app.gchr_ang_idx[num] = 0;
                    }
                }
            }
            // Hop: gchr_old_z is the number of bounces left and gchr_object_z is the vertical
            // speed. If gchr_bef_z is nonzero, the facing also turns one step per frame during the
            // hop.
            if (app.gchr_old_z[num] != 0)
            {
                if (app.gchr_bef_z[num] != 0)
                {
                    gMemNum = 1;
                    if (app.gchr_bef_z[num] == 1)
                    {
                        gMemNum = -1;
                    }
                    app.gchr_muki[num] += (sbyte)gMemNum;
                    app.gchr_muki[num] &= 3;
                }
                // Gravity of 32768 per frame. From the launch speed of 73728 the height goes
                // 40960, 49152, 24576 and then falls below zero, where it is clamped to 0. Each
                // bounce therefore takes four frames, and the speed is reloaded from gchr_make_z
                // for the next bounce.
                app.gchr_object_z[num] -= 32768;
                app.gchr_z[num] += app.gchr_object_z[num];
                if (app.gchr_z[num] <= 0)
                {
                    app.gchr_z[num] = 0;
                    app.gchr_old_z[num]--;
                    if (app.gchr_old_z[num] > 0)
                    {
                        app.gchr_object_z[num] = app.gchr_make_z[num];
                    }
                }
            }
            else
            {
                // Only checked when no hop is running. If every motion finished this frame, the
                // character is marked idle so the script block below can run now.
                if (chr_hit_num != -1 && app.gchr_x[num] == app.gchr_object_x[num] &&
                        app.gchr_y[num] == app.gchr_object_y[num] &&
                        app.gchr_add_pru_cnt[num] == 0 && app.gchr_rot_add[num] == 0 &&
                        app.gchr_ang_idx[num] == 0)
                {
                    int mem = mov_yuka_ctrl_idx_get(app, num);
                    if (mem != -1)
                    {
                        // On a moving floor with a nonzero offset, the target is written into the
                        // waypoint slot at the current move_pos_idx.
                        if (app.mov_yuka_x[mem] != 0 || app.mov_yuka_y[mem] != 0)
                        {
                            app.move_pos_x[chr_hit_num][app.move_pos_idx[chr_hit_num]] = app.gchr_object_x[num];
                            app.move_pos_y[chr_hit_num][app.move_pos_idx[chr_hit_num]] = app.gchr_object_y[num];
                        }
                    }
                    gFlg = 1;
                }
            }
            // The encounter check runs only when the player stands exactly on its target and
            // mov_yuka_chk reports 0.
            if (num == 0 && app.gchr_x[num] == app.gchr_object_x[num] &&
                    app.gchr_y[num] == app.gchr_object_y[num] && mov_yuka_chk(app, 0) == 0)
            {
                encounter_chk(app);
            }
        }
        // Script and push handling run only when idle and gchr_flg bit 2 is clear.
        if (gFlg != 0 && (app.gchr_flg[num] & 2) == 0)
        {
            // The character that the player pushed has finished its slide. A facing of 1 is reset
            // to 0, the push marker is cleared, and an event is looked up at its new spot.
            if (app.pshChr == num)
            {
                //右（横）向きならば戻す
                if (app.gchr_muki[num] == 1)
                {
                    app.gchr_muki[num] = 0;
                }

                app.pshChr = -1;
                // When an event is found, scr_flg[10] and scr_hensu[11] record the push and the
                // pushed index before Scr_event_go_chk is asked to start it. Returning 2 skips the
                // script step for this frame.
                int eve_idx = chr_idx_search(app, num, app.gchr_object_x[num], app.gchr_object_y[num], 0);
                if (eve_idx != -1)
                {
                    app.scr_flg[10] = 2;
                    app.scr_hensu[11] = (short)num;
                    if (Scr_event_go_chk(app, (sbyte)eve_idx))
                    {
                        return 2;
                    }
                }
            }

            app.gchr_flg[num] &= ~0x200;

            // mov_yuka_chk must return 0 here for the route to advance.
            if (chr_hit_num != -1 && mov_yuka_chk(app, num) == 0)
            {
                // A waypoint's wait is spent one frame per call before the next entry is read.
                if (app.move_wait_time[chr_hit_num] > 0)
                {
                    app.move_wait_time[chr_hit_num]--;
                }
                else if (app.move_pos_idx[chr_hit_num] < app.move_pos_cnt[chr_hit_num])
                {
                    int r_mem = 0;
                    // Each waypoint stores its data at move_pos_idx in parallel tables. It sets
                    // the new target, and for the player also ply_old_x and ply_old_y.
                    app.gchr_object_x[num] = app.move_pos_x[chr_hit_num][app.move_pos_idx[chr_hit_num]];
                    app.gchr_object_y[num] = app.move_pos_y[chr_hit_num][app.move_pos_idx[chr_hit_num]];
                    if (num == 0)
                    {
                        app.ply_old_x = app.gchr_object_x[num];
                        app.ply_old_y = app.gchr_object_y[num];
                    }
                    // A jump entry teleports the character instead of walking. For the player this
                    // sets q_save_flg when scr_hensu[230] is 0.
                    if (app.move_jmp[chr_hit_num][app.move_pos_idx[chr_hit_num]] != 0)
                    {
                        app.gchr_x[num] = app.move_pos_x[chr_hit_num][app.move_pos_idx[chr_hit_num]];
                        app.gchr_y[num] = app.move_pos_y[chr_hit_num][app.move_pos_idx[chr_hit_num]];
                        if (num == 0)
                        {
                            if (app.scr_hensu[230] == 0)
                            {
                                app.q_save_flg = true;
                            }
                        }
                        // After a teleport inside a view region, scr_flg[KEY_DIR_0] is cleared
                        // when the new position lies outside that view's min and max bounds, and
                        // char_view_change is then called.
                        view_idx = v2_chr_view_chk(app, num);
                        if (view_idx != -1)
                        {
                            if (app.v2_scr_min_x[view_idx] > app.gchr_x[num] ||
                                    app.v2_scr_max_x[view_idx] < app.gchr_x[num] ||
                                    app.v2_scr_min_y[view_idx] > app.gchr_y[num] ||
                                    app.v2_scr_max_y[view_idx] < app.gchr_y[num])
                            {
                                app.scr_flg[KEY_DIR_0] = 0;
                            }
                            char_view_change(app, num);
                            r_mem = 1;
                        }
                    }
                    app.gchr_spd[num] = app.move_spd[chr_hit_num][app.move_pos_idx[chr_hit_num]];
                    app.gchr_ang[num] = app.move_ang[chr_hit_num][app.move_pos_idx[chr_hit_num]];
                    // The facing is changed only if gchr_flg bit 128 is clear, or if gchr_flg2 bit
                    // 8 overrides it.
                    if ((app.gchr_flg[num] & 128) == 0 || (app.gchr_flg2[num] & 8) != 0)
                    {
                        // 127 means "face where you are going". The facing is taken from the angle
                        // between the current position and the new target, and only when the
                        // character is not already standing on it.
                        if (app.move_muki[chr_hit_num][app.move_pos_idx[chr_hit_num]] == 127)
                        {
                            if (app.gchr_x[num] != app.move_pos_x[chr_hit_num][app.move_pos_idx[chr_hit_num]] || app.gchr_y[num] != app.move_pos_y[chr_hit_num][app.move_pos_idx[chr_hit_num]])
                            {
                                wk_s16 = sub_deg_get(app, app.gchr_x[num], app.gchr_y[num], app.gchr_object_x[num], app.gchr_object_y[num]);
                                // The angle from sub_deg_get is offset by KEY_DIR_SC_UP, divided
                                // into 90-degree sectors and wrapped with &3 to give one of four
                                // facings.
                                app.gchr_muki[num] = (sbyte)((wk_s16 + KEY_DIR_SC_UP) / 90 & 3);
                                r_mem = 1;
                            }
                        }
                        else
                        {
                            app.gchr_muki[num] = app.move_muki[chr_hit_num][app.move_pos_idx[chr_hit_num]];
                            r_mem = 1;
                        }
                    }
                    // Loaded after the step's other effects, so the wait only starts counting on
                    // the next idle frame.
                    app.move_wait_time[chr_hit_num] = app.move_wait[chr_hit_num][app.move_pos_idx[chr_hit_num]];

                    //フラグセット
                    if (app.move_flg_set[chr_hit_num][app.move_pos_idx[chr_hit_num]] != 0)
                    {
                        // The waypoint's flag bits are ORed into gchr_flg. If they include
                        // KEY_DIR_19, the character's occupancy at gchr_old_x and gchr_old_y is
                        // cleared from the attribute grid.
                        app.gchr_flg[num] |= app.move_flg_set[chr_hit_num][app.move_pos_idx[chr_hit_num]];
                        if ((app.move_flg_set[chr_hit_num][app.move_pos_idx[chr_hit_num]] & KEY_DIR_19) != 0)
                        {
                            set_hit_atr(app, app.gchr_old_x[num], app.gchr_old_y[num], app.gchr_atr_size_x[num], app.gchr_atr_size_y[num], false);
                            r_mem = 1;
                        }
                    }
                    if (app.move_flg_clr[chr_hit_num][app.move_pos_idx[chr_hit_num]] != 0)
                    {
                        app.gchr_flg[num] &= ~app.move_flg_clr[chr_hit_num][app.move_pos_idx[chr_hit_num]];
                        r_mem = 1;
                    }
                    // A nonzero hop count starts a hop at speed 73728, and move_pyon_rot becomes
                    // the spin direction used during the hop. Without a hop, the same value starts
                    // a standing full-turn spin instead.
                    if (app.move_pyon_cnt[chr_hit_num][app.move_pos_idx[chr_hit_num]] != 0)
                    {
                        app.gchr_old_z[num] = app.move_pyon_cnt[chr_hit_num][app.move_pos_idx[chr_hit_num]];
                        app.gchr_object_z[num] = app.gchr_make_z[num] = 73728;
                        app.gchr_bef_z[num] = app.move_pyon_rot[chr_hit_num][app.move_pos_idx[chr_hit_num]];
                        r_mem = 1;
                    }
                    else if (app.move_pyon_rot[chr_hit_num][app.move_pos_idx[chr_hit_num]] != 0)
                    {
                        app.gchr_rot_add[num] = app.move_pyon_rot[chr_hit_num][app.move_pos_idx[chr_hit_num]];
                        app.gchr_rot_muki[num] = app.gchr_muki[num];
                        r_mem = 1;
                    }
                    // An angle cycle counts up (idx 1), or counts down when the waypoint's angle
                    // is 3 (idx 2). In both cases it starts from angle 0.
                    if (app.move_ang_cnt[chr_hit_num][app.move_pos_idx[chr_hit_num]] != 0)
                    {
                        app.gchr_ang_cnt[num] = app.move_ang_cnt[chr_hit_num][app.move_pos_idx[chr_hit_num]];
                        app.gchr_ang_idx[num] = 1;
                        if (app.move_ang[chr_hit_num][app.move_pos_idx[chr_hit_num]] == 3)
                        {
                            app.gchr_ang_idx[num] = 2;
                        }
                        app.gchr_ang[num] = 0;
                        r_mem = 1;
                    }
                    // Starts the squash toggle in its up phase.
                    if (app.move_pru_cnt[chr_hit_num][app.move_pos_idx[chr_hit_num]] != 0)
                    {
                        app.gchr_add_pru_cnt[num] = app.move_pru_cnt[chr_hit_num][app.move_pos_idx[chr_hit_num]];
                        app.gchr_add_pru[num] = 1;
                        r_mem = 1;
                    }
                    // The first effect parameter being 0 means no effect. Each parameter is masked
                    // to its low byte before efe_set is called.
                    if (app.move_efe_para[chr_hit_num][app.move_pos_idx[chr_hit_num]][0] != 0)
                    {
                        efe_set(app, app.move_efe_para[chr_hit_num][app.move_pos_idx[chr_hit_num]][0] & 0xff, app.move_efe_para[chr_hit_num][app.move_pos_idx[chr_hit_num]][1] & 0xff, app.move_efe_para[chr_hit_num][app.move_pos_idx[chr_hit_num]][2] & 0xff, app.move_efe_para[chr_hit_num][app.move_pos_idx[chr_hit_num]][3] & 0xff, app.move_efe_para[chr_hit_num][app.move_pos_idx[chr_hit_num]][4] & 0xff);
                    }
                    // 99 in the first sound slot means no sound.
                    if (app.move_snd_para[chr_hit_num][app.move_pos_idx[chr_hit_num]][0] != 99)
                    {
                        scr_snd_req(app, app.move_snd_para[chr_hit_num][app.move_pos_idx[chr_hit_num]][0] & 0xff, app.move_snd_para[chr_hit_num][app.move_pos_idx[chr_hit_num]][1] & 0xff);
                    }
                    gMemNum = 0;
                    // Only slot 0 of the flag and variable set tables is read, and -1 in its first
                    // field means nothing to set.
                    for (; gMemNum < 1; gMemNum++)
                    {
                        if (app.move_fset_para[chr_hit_num][app.move_pos_idx[chr_hit_num]][gMemNum][0] != -1)
                        {
                            scr_flg_set(app, app.move_fset_para[chr_hit_num][app.move_pos_idx[chr_hit_num]][gMemNum][0],
                                    app.move_fset_para[chr_hit_num][app.move_pos_idx[chr_hit_num]][gMemNum][1]);
                        }
                        if (app.move_hset_para[chr_hit_num][app.move_pos_idx[chr_hit_num]][gMemNum][0] != -1)
                        {
                            scr_hensu_set(app, app.move_hset_para[chr_hit_num][app.move_pos_idx[chr_hit_num]][gMemNum][0],
                                    app.move_hset_para[chr_hit_num][app.move_pos_idx[chr_hit_num]][gMemNum][1]);
                        }
                    }
                    gMemNum = 0;
                    for (; gMemNum < 1; gMemNum++)
                    {
                        short cmd;
                        cmd = app.move_cmd_para[chr_hit_num][app.move_pos_idx[chr_hit_num]][gMemNum][0];
                        // Only command 86 is handled: it starts vibration, with the duration taken
                        // from the second field.
                        if (cmd == 86)
                        {
                            vib_time_set(app, app.move_cmd_para[chr_hit_num][app.move_pos_idx[chr_hit_num]][gMemNum][1]);
                        }
                    }
                    // Advanced before the end test, so an index equal to move_pos_cnt means the
                    // route is used up.
                    app.move_pos_idx[chr_hit_num]++;
                    // The route is removed right away when this last step had no visible effect,
                    // does not loop, has no wait, and leaves the character already standing on its
                    // target.
                    if (r_mem == 0 && app.move_lop_flg[chr_hit_num] == 0 && app.move_wait_time[chr_hit_num] == 0 && app.move_pos_idx[chr_hit_num] >= app.move_pos_cnt[chr_hit_num] && app.gchr_object_x[num] == app.gchr_x[num] && app.gchr_object_y[num] == app.gchr_y[num])
                    {
                        move_chr_kill(app, num);
                    }
                }
                else
                {
                    // At the end of the route, a looping route starts again at entry 0 and any
                    // other route is removed.
                    if (app.move_lop_flg[chr_hit_num] != 0)
                    {
                        app.move_pos_idx[chr_hit_num] = 0;
                    }
                    else
                    {
                        move_chr_kill(app, num);
                    }
                }
            }
        }
        return gMove;
    }


    /// <summary>
    /// Tries to start a one-step move of movesize in direction code for character num, at the given
    /// speed. If the destination is clear, it sets the target, marks occupancy and takes the first
    /// step at once. If not, it counts blocked frames, and for the player it may start pushing a
    /// type 4 character that stands in front.
    /// </summary>
    void gchr_move(GameLib app, int num, sbyte code, short movesize, int flg, int speed, int chrSiz)
    {
        int hit = 0;
        int atr = 0;
        int gMemX;
        int i;
        short nx, ny, nx2, ny2;
        short nz2 = 0;
        short nsizex2;
        short nsizey2;
        int bit_mem;
        sbyte s;

        // Negative codes repeat gchr_old_move. -2 also zeroes the step and the speed, so the
        // facing is refreshed but the character does not move.
        if (code < 0)           // 待機
        {
            if (code == -2)
            {         // setMoveなし
                movesize = 0;
                speed = 0;
            }
            code = app.gchr_old_move[num];
        }
        app.gchr_spd[num] = (short)speed;
        nx = app.gchr_x[num];
        ny = app.gchr_y[num];
        // Cases 0 to 3 move along one axis. Cases 4 to 7 move diagonally and fold code to 0 or 2,
        // so the facing and stored move stay horizontal.
        if ((code & KEY_DIR_3) == 0)
        {
            switch (code & KEY_DIR_2)
            {
                case 0:
                    nx += movesize; nx2 = (short)(nx + movesize); bit_mem = (int)movesize;
                    break;
                case 1:
                    ny -= movesize; ny2 = ny; bit_mem = (int)(-movesize);
                    break;
                case 2:
                    nx -= movesize; nx2 = nx; bit_mem = (int)(-movesize);
                    break;
                case 3:
                    ny += movesize; ny2 = (short)(ny + movesize); bit_mem = movesize;
                    break;
                case 4:
                    nx += movesize; ny -= movesize; code = 0; nz2 = (short)-1;
                    break;
                case 5:
                    nx -= movesize; ny -= movesize; code = 2; nz2 = (short)-1;
                    break;
                case 6:
                    nx -= movesize; ny += movesize; code = 2; nz2 = (short)1;
                    break;
                case 7:
                    nx += movesize; ny += movesize; code = 0; nz2 = (short)1;
                    break;
            }
        }
        app.gchr_move_muki[num] = (sbyte)(code & KEY_DIR_2);
        // When gchr_flg bit 128 is set, the facing is not changed, and the character can move
        // without turning.
        if ((app.gchr_flg[num] & 128) == 0)
        {
            app.gchr_muki[num] = (sbyte)(code & KEY_DIR_2);
        }
        s = app.gchr_muki[num];
        if ((app.gchr_flg[num] & 0xc00) != 0)
        {
            s = app.gchr_move_muki[num];
        }
        // With speed 0, only the facing changes, with no collision check and no new target.
        if ((code & KEY_DIR_3) == 0 && speed != 0)
        {
            code &= KEY_DIR_2;

            if (chrSiz > 1)
            {
            }
            else
            {
                ny2 = ny;
                nx2 = nx;
                if (app.gchr_move_muki[num] == 0)
                {
                    nx2 = (short)(nx + movesize);
                }
                else if (app.gchr_move_muki[num] == 3)
                {
                    ny2 = (short)(ny + movesize);
                }
                // hit is the packed attribute of the destination cell, and atr holds the bits of
                // it that matter for the move direction, taken with get_muki_atr.
                hit = hit_chk(app, nx, ny, 0, 0);	//自分の足元アトリビュート
                atr = get_muki_atr(app, hit, app.gchr_move_muki[num]);	//移動方向のアトリビュート
                // Player with scr_flg[KEY_DIR_24] set. In mode 1, the move is allowed only where
                // no blocking character stands and hit_chk2 finds tile KEY_DIR_SC_DN; every other
                // case sets hit to 0x55, which blocks the step. In any other nonzero mode, all
                // collision is cleared.
                if (num == 0 && app.scr_flg[KEY_DIR_24] != 0)
                {
                    if (app.scr_flg[KEY_DIR_24] == 1)
                    {
                        int idx_mem = chr_idx_search(app, 0, nx, ny, 0);
                        if (idx_mem == -1 || app.gchr_char_type[idx_mem] == 2 ||
                                app.gchr_char_type[idx_mem] == 11 || app.gchr_char_type[idx_mem] == KEY_DIR_MOVE || app.gchr_char_type[idx_mem] == KEY_DIR_2)
                        {
                            gMemX = hit_chk2(app, nx, ny, 0, 0);	//頭乗せ相手の足元アトリビュート
                            if (gMemX >= KEY_DIR_SC_DN && gMemX <= KEY_DIR_SC_DN)
                            {
                                hit = atr = 0;
                            }
                            else
                            {
                                hit = 0x55;
                            }
                        }
                        else
                        {
                            hit = 0x55;
                        }
                    }
                    else
                    {
                        hit = hit_chk2(app, nx, ny, 0, 0);	//頭乗せアトリビュート先
                        hit = atr = 0;
                    }
                }
                // For type 1 characters on a destination with no occupancy bits, a character
                // search result of 0x100, or a type 2 or KEY_DIR_MOVE character there, sets all
                // occupancy bits.
                if (app.gchr_char_type[num] == 1 && (hit & 0xaa) == 0)   //主人公
                {
                    i = chr_idx_search(app, num, nx, ny, 0);
                    if (i == 0x100 ||
                            (i != -1 && (app.gchr_char_type[i] == 2 || app.gchr_char_type[i] == KEY_DIR_MOVE)))
                    {
                        hit |= 0xAA;
                    }
                }
            }
            // Direction bits 0xa block the move unless flg is 2 or the mover's type is one of
            // those listed. Inside, the low bits 0x55 block unless gchr_flg bit 0x40000 is set.
            if ((atr & 0xa) == 0 || flg == 2 || app.gchr_char_type[num] == 2 ||
                       app.gchr_char_type[num] == 9 || app.gchr_char_type[num] == 10 || app.gchr_char_type[num] == 11 || app.gchr_char_type[num] == KEY_DIR_MOVE || app.gchr_char_type[num] == KEY_DIR_2) // 主人公、ダミー、姫、教師、キャラ向きなしは無視
            {
                // 移動先にキャラがいたら停止 40ds
                if ((hit & 0x55) == 0 || ((app.gchr_flg[num] & 0x40000) != 0))
                {
                    // Commits the move: the direction is stored for repeats, the target is set,
                    // the character's footprint is marked at the target and the first frame of
                    // motion is applied. For the player, bit 2 of player_walk_end_flg is raised.
                    if (num == 0)
                    {
                        app.player_walk_end_flg |= 2;
                    }
                    app.gchr_old_move[num] = code;
                    app.gchr_object_x[num] = nx;
                    app.gchr_object_y[num] = ny;
                    // Types 2, 11, KEY_DIR_MOVE and KEY_DIR_2 move without marking the grid.
                    if (app.gchr_char_type[num] != 2 && app.gchr_char_type[num] != 11 && app.gchr_char_type[num] != KEY_DIR_MOVE && app.gchr_char_type[num] != KEY_DIR_2)
                    {
                        set_hit_atr(app, app.gchr_object_x[num], app.gchr_object_y[num], app.gchr_atr_size_x[num], app.gchr_atr_size_y[num], true);
                    }
                    gchr_move_add(app, num);			//移動加算
                    if (num == 0 && app.gchr_x[num] == app.gchr_object_x[num] &&
                            app.gchr_y[num] == app.gchr_object_y[num] && mov_yuka_chk(app, 0) == 0)
                    {
                        encounter_chk(app);
                    }
                }
                else
                {
                    // Blocked-frame counter, capped at 80.
                    if (app.gchr_stp_cnt[num] < 80)
                    {
                        app.gchr_stp_cnt[num]++;
                    }
                    if (num == 0)
                    {
                        app.movKey = 0;

                        //シーフの勇者歩き用調整
                        if (app.worpWalk != 0)	//八百万の神チェック用
                        {
                            // worpWalk is put back to 1 (if nonzero) and player_walk_end_flg bit 4
                            // is raised, just as when a move ends.
                            app.worpWalk = (int)1;
                            app.player_walk_end_flg |= 4;
                        }
                    }
                }
            }
            else
            {
                // タイル停止または先がキャラまたは壁
                if (app.gchr_hp[num] > 0)	//キャラが生きていたら
                {
                    // Only characters with hp above 0 react to being blocked.
                    if (app.gchr_stp_cnt[num] < 80)
                    {
                        app.gchr_stp_cnt[num]++;
                    }
                    if (num == 0)
                    {
                        app.movKey = 0;
                        // Looks for a character one KEY_DIR_27 step ahead of the player's facing,
                        // unless gchr_flg[0] bits 0xc0 are set.
                        int hinan = talk_chk(app, app.gchr_x[0], app.gchr_y[0], app.gchr_muki[0], 1);
                        if (hinan != -1 && (app.gchr_flg[0] & 0xc0) == 0)	//頭の上に乗せる処理へ
                        {
                            // A living type 1 character ahead ends the call with no push.
                            if (app.gchr_char_type[hinan] == 1 && app.gchr_hp[hinan] > 0)
                            {
                                return;
                            }
                            else if (app.gchr_char_type[hinan] == 4 && app.gchr_muki[hinan] != 0)	//その場向きを戻すのは教師のみ
                            {
                                // The Manhattan distance between the player and the character
                                // ahead must be at most KEY_DIR_27 for a push.
                                nsizex2 = (short)(app.gchr_x[hinan] - app.gchr_x[0]);
                                if (nsizex2 < 0)
                                {
                                    nsizex2 *= -1;
                                }
                                nsizey2 = (short)(app.gchr_y[hinan] - app.gchr_y[0]);
                                if (nsizey2 < 0)
                                {
                                    nsizey2 *= -1;
                                }
                                nsizex2 += nsizey2;
                                if (nsizex2 <= KEY_DIR_27)
                                {
                                    // New spots for both, 40 units ahead in the move direction.
                                    // The push happens only if the pushed character's spot has
                                    // attribute 0.
                                    nsizex2 = muki_pos_get(app, 0, app.gchr_x[0], code, 40);
                                    nsizey2 = muki_pos_get(app, 1, app.gchr_y[0], code, 40);
                                    nx = muki_pos_get(app, 0, app.gchr_x[hinan], code, 40);
                                    ny = muki_pos_get(app, 1, app.gchr_y[hinan], code, 40);
                                    atr = hit_chk(app, nx, ny, 0, 0);
                                    // Both characters get targets, occupancy and speed 10. pshChr
                                    // records the pushed one, and gchr_think_cnt of 1 holds each
                                    // of them in gchr_move_add for one call before they slide.
                                    if (atr == 0)
                                    {
                                        app.player_walk_end_flg |= 2;
                                        app.gchr_old_move[num] = code;
                                        app.gchr_object_x[num] = (short)nsizex2;
                                        app.gchr_object_y[num] = (short)nsizey2;
                                        set_hit_atr(app, app.gchr_object_x[num], app.gchr_object_y[num], app.gchr_atr_size_x[num], app.gchr_atr_size_y[num], true);
                                        app.gchr_think_cnt[num] = 1;
                                        app.pshChr = (short)hinan;
                                        app.gchr_think_cnt[app.pshChr] = 1;
                                        app.gchr_spd[app.pshChr] = 10;
                                        app.gchr_ang[app.pshChr] = 0;
                                        app.gchr_old_move[app.pshChr] = code;
                                        app.gchr_object_x[app.pshChr] = (short)nx;
                                        app.gchr_object_y[app.pshChr] = (short)ny;
                                        set_hit_atr(app, app.gchr_object_x[app.pshChr], app.gchr_object_y[app.pshChr], app.gchr_atr_size_x[num], app.gchr_atr_size_y[num], true);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Moves character num one frame toward its target, up to gchr_spd on each axis. Returns 2 on
    /// arrival and 255 while still moving or held.
    /// </summary>
    int gchr_move_add(GameLib app, int num)
    {
        int ret = 2;
        int i;
        int j;

        //頭の上に乗せられている時
        if (app.pshChr == num && app.gchr_think_cnt[num] != 0)
        {
            // The pushed character waits here for gchr_think_cnt frames before it starts to move.
            app.gchr_think_cnt[num]--;
            return 255;
        }

        // gchr_flg bit 0x10000 freezes movement.
        if ((app.gchr_flg[num] & 0x10000) != 0)
        {
            return 255;
        }
        short nX, nY;
        // Each axis is clamped on its own. For example, a target 10 to the right and 3 up at speed
        // 4 moves 4 right and 3 up, so diagonal steps can be faster than straight ones.
        i = nX = (short)(app.gchr_object_x[num] - app.gchr_x[num]);
        j = nY = (short)(app.gchr_object_y[num] - app.gchr_y[num]);
        if (nX < 0)
        {
            nX *= -1;
        }
        if (nY < 0)
        {
            nY *= -1;
        }
        if (nX > app.gchr_spd[num])
        {
            nX = (short)app.gchr_spd[num];
        }
        if (nY > app.gchr_spd[num])
        {
            nY = (short)app.gchr_spd[num];
        }
        if (i < 0)
        {
            nX *= -1;
        }
        if (j < 0)
        {
            nY *= -1;
        }
        app.gchr_x[num] += nX;
        app.gchr_y[num] += nY;
        if (app.gchr_x[num] != app.gchr_object_x[num] || app.gchr_y[num] != app.gchr_object_y[num])
        {
            ret = 255;
        }
        if (ret == 2)
        {
            if (num == 0)
            {
                app.player_walk_end_flg |= 4;
            }
        }
        return ret;
    }

    /// <summary>
    /// Picks the bits of an 8-bit cell attribute that matter for moving in facing muki. Facing 1
    /// uses the upper nibble shifted down, facing 3 uses the lower bits, and facings 0 and 2 merge
    /// two fields. Any other facing gives 0.
    /// </summary>
    int get_muki_atr(GameLib app, int hit, int muki)
    {
        int atr = 0;
        switch ((int)muki)
        {
            case 0:
                atr = ((hit >> 2) & KEY_DIR_MOVE) | (hit & 3);
                break;
            case 1:
                atr = (hit >> 4) & KEY_DIR_2;
                break;
            case 2:
                atr = ((hit >> 4) & KEY_DIR_MOVE) | ((hit >> 2) & 3);
                break;
            case 3:
                atr = hit & KEY_DIR_2;
                break;
        }
        return atr;
    }

    /// <summary>
    /// Sets (flg true) or clears the occupancy bits for a sizX by sizY footprint at pixel position
    /// x, y. Each step of KEY_DIR_27 covers one grid cell. map_atr_data packs four grid columns per
    /// byte at 2 bits each, and this touches only the high bit of each pair.
    /// </summary>
    void set_hit_atr(GameLib app, short x, short y, int sizX, int sizY, bool flg)
    {
        int i, j, k;
        int l = 0;

        // Sizes become cell counts. Sizes below KEY_DIR_27 give 0, and nothing is written.
        sizX /= KEY_DIR_27;
        sizY /= KEY_DIR_27;
        for (; l < sizY; l++)
        {
            for (int m = 0; m < sizX; m++)
            {
                j = (short)((x + m * KEY_DIR_27) / KEY_DIR_7);
                k = (short)((y + l * KEY_DIR_27) / KEY_DIR_7);
                // The first cell outside the grid (twice map_size on each axis) ends the whole
                // call, so any remaining cells are left as they were.
                if (j < 0 || j >= app.map_size_x * 2 || k < 0 || k >= app.map_size_y * 2)
                {
                    return;
                }
                // Column j lives in byte i = j / 4. Each write covers grid columns j and j+1 in
                // rows k and k+1. For example, j = 6 gives i = 1 and j % 4 = 2, which sets 0x08
                // and 0x02 of byte 1 in both rows.
                i = j / 4;
                if (flg)
                {
                    if (j % 4 == 0)
                    {
                        app.map_atr_data[i][k] |= unchecked((sbyte)(0x80 | 0x20));
                        app.map_atr_data[i][k + 1] |= unchecked((sbyte)(0x80 | 0x20));
                    }
                    else if (j % 4 == 1)
                    {
                        app.map_atr_data[i][k] |= (0x20 | 0x08);
                        app.map_atr_data[i][k + 1] |= (0x20 | 0x08);
                    }
                    else if (j % 4 == 2)
                    {
                        app.map_atr_data[i][k] |= (0x08 | 0x02);
                        app.map_atr_data[i][k + 1] |= (0x08 | 0x02);
                    }
                    else
                    {
                        // Column 3 of a byte pairs with column 0 of the next byte, so the write
                        // spills into byte i+1.
                        app.map_atr_data[i][k] |= 0x02;
                        app.map_atr_data[i + 1][k] |= unchecked((sbyte)0x80);
                        app.map_atr_data[i][k + 1] |= 0x02;
                        app.map_atr_data[i + 1][k + 1] |= unchecked((sbyte)0x80);
                    }
                }
                else
                {
                    if (j % 4 == 0)
                    {
                        app.map_atr_data[i][k] &= unchecked((sbyte)~(0x80 | 0x20));
                        app.map_atr_data[i][k + 1] &= unchecked((sbyte)~(0x80 | 0x20));
                    }
                    else if (j % 4 == 1)
                    {
                        app.map_atr_data[i][k] &= ~(0x20 | 0x08);
                        app.map_atr_data[i][k + 1] &= ~(0x20 | 0x08);
                    }
                    else if (j % 4 == 2)
                    {
                        app.map_atr_data[i][k] &= ~(0x08 | 0x02);
                        app.map_atr_data[i][k + 1] &= ~(0x08 | 0x02);
                    }
                    else
                    {
                        app.map_atr_data[i][k] &= ~0x02;
                        app.map_atr_data[i + 1][k] &= unchecked((sbyte)~0x80);
                        app.map_atr_data[i][k + 1] &= ~0x02;
                        app.map_atr_data[i + 1][k + 1] &= unchecked((sbyte)~0x80);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Looks up the raw map tile for pixel position x, y, moved by chrDis in direction muki. It
    /// stores the snapped pixel position in hitX and hitY and returns 255 outside the map.
    /// </summary>
    int hit_chk2(GameLib app, short x, short y, sbyte muki, short chrDis)
    {
        x = muki_pos_get(app, 0, (short)(x / app.map_cel_size), muki, (short)(chrDis / app.map_cel_size));
        y = muki_pos_get(app, 1, (short)(y / app.map_cel_size), muki, (short)(chrDis / app.map_cel_size));
        app.hitX = (short)(x * app.map_cel_size);
        app.hitY = (short)(y * app.map_cel_size);
        if (x < 0 || x >= app.map_size_x || y < 0 || y >= app.map_size_y)
        {
            return 255;
        }
        return app.map_data[x][y] & 0xff;
    }

    /// <summary>
    /// Attribute-grid version of hit_chk2. Positions are in cells of KEY_DIR_7 on a grid twice the
    /// map size in each axis. It stores the snapped position in hitX and hitY and returns
    /// SYS_KEY_BUTTON_ON outside the grid.
    /// </summary>
    int hit_chk(GameLib app, short x, short y, sbyte muki, short chrDis)
    {
        x = muki_pos_get(app, 0, (short)(x / KEY_DIR_7), muki, (short)(chrDis / KEY_DIR_7));
        y = muki_pos_get(app, 1, (short)(y / KEY_DIR_7), muki, (short)(chrDis / KEY_DIR_7));
        app.hitX = (short)(x * KEY_DIR_7);
        app.hitY = (short)(y * KEY_DIR_7);
        if (x < 0 || x >= app.map_size_x * 2 || y < 0 || y >= app.map_size_y * 2)
        {
            return SYS_KEY_BUTTON_ON;
        }
        return get_atr_data(app, x * KEY_DIR_7, y * KEY_DIR_7);
    }

    /// <summary>
    /// Builds an 8-bit attribute for the two-by-two grid cells starting at x, y. Bits 7-6 hold
    /// column x of row y, bits 5-4 column x+1 of row y, and bits 3-0 the same two columns of row
    /// y+1. The high bit of each field, mask 0xAA, is the occupancy bit set by set_hit_atr.
    /// </summary>
    short get_atr_data(GameLib app, int x, int y)
    {
        x /= KEY_DIR_7;
        y /= KEY_DIR_7;
        int atr;
        int i = x / 4;
        if (x % 4 == 0)
        {
            atr = (app.map_atr_data[i][y] & 0xf0) | ((app.map_atr_data[i][y + 1] >> 4) & 0x0f);
        }
        else if (x % 4 == 1)
        {
            atr = ((app.map_atr_data[i][y] << 2) & 0xf0) | ((app.map_atr_data[i][y + 1] >> 2) & 0x0f);
        }
        else if (x % 4 == 2)
        {
            atr = ((app.map_atr_data[i][y] << 4) & 0xf0) | (app.map_atr_data[i][y + 1] & 0x0f);
        }
        else
        {
            // The last column in a byte takes its neighbour from byte i+1, so four shifts are
            // needed here in place of two.
            atr = ((app.map_atr_data[i][y] << 6) & 0xc0) | ((app.map_atr_data[i + 1][y] >> 2) & 0x30) | ((app.map_atr_data[i][y + 1] << 2) & 0xc) | ((app.map_atr_data[i + 1][y + 1] >> 6) & 3);
        }
        return (short)atr;
    }

    /// <summary>
    /// Returns 1 if tile ptn appears in the map_data area starting at pixel position x, y, or 0
    /// otherwise. Mode 0 checks every second column and every row, and other modes check every
    /// second column and row, over size_x*2 by size_y*2 tiles.
    /// </summary>
    int map_ptn_chk(GameLib app, int x, int y, int size_x, int size_y, int ptn, int mode)
    {
        x /= app.map_cel_size;
        y /= app.map_cel_size;
        int i, j;
        if (mode == 0)
        {
            for (i = 0; i < size_x * 2; i += 2)
            {
                for (j = 0; j < size_y * 2; j++)
                {
                    if ((app.map_data[x + i][y + j] & 0xFF) == ptn)
                    {
                        return 1;
                    }
                }
            }
        }
        else
        {
            for (i = 0; i < size_x * 2; i += 2)
            {
                for (j = 0; j < size_y * 2; j += 2)
                {
                    if ((app.map_data[x + i][y + j] & 0xFF) == ptn)
                    {
                        return 1;
                    }
                }
            }
        }
        return 0;
    }

    /// <summary>
    /// Finds a character at x, y, or one KEY_DIR_27 step ahead in facing muki for modes other than
    /// 0 and 3. Returns its index or -1.
    /// </summary>
    int talk_chk(GameLib app, short x, short y, sbyte muki, int mode)
    {
        int hit;
        switch (mode)
        {
            case 0:
            case 3:
                break;
            default:
                x = muki_pos_get(app, 0, x, muki, KEY_DIR_27);
                y = muki_pos_get(app, 1, y, muki, KEY_DIR_27);
                break;
        }
        hit = hit_chk(app, x, y, 0, 0);
        // Except in modes 0, 3 and 5, no occupancy bit at the spot means no character there, and
        // -1 is returned without searching.
        switch (mode)
        {
            case 0:
            case 3:
            case 5:
                break;
            default:
                if ((hit & 0xaa) == 0)
                {
                    return -1;
                }
                break;
        }
        int i;
        // Other modes return only characters outside the types 2, 9, 10, 11, KEY_DIR_MOVE and
        // KEY_DIR_2. Modes 0 and 3 return only characters inside that set.
        i = chr_idx_search(app, 0, x, y, mode);
        if (i != -1)
        {
            switch (mode)
            {
                case 0:
                case 3:
                    break;
                default:
                    if (app.gchr_char_type[i] != 2 && app.gchr_char_type[i] != 11 &&
                           app.gchr_char_type[i] != 9 && app.gchr_char_type[i] != 10 &&
                           app.gchr_char_type[i] != KEY_DIR_MOVE && app.gchr_char_type[i] != KEY_DIR_2)
                    {
                        return i;
                    }
                    break;
            }
            if ((mode == 0 || mode == 3) && (app.gchr_char_type[i] == 2 ||
                       app.gchr_char_type[i] == 11 || app.gchr_char_type[i] == 9 ||
                       app.gchr_char_type[i] == 10 || app.gchr_char_type[i] == KEY_DIR_MOVE || app.gchr_char_type[i] == KEY_DIR_2))
            {
                return i;
            }
        }

        return -1;
    }
    /// <summary>
    /// True when warp i lies more than 24 units before x, y and less than KEY_DIR_11 units past it,
    /// on both axes.
    /// </summary>
    bool worp_hani_chk(GameLib app, int x, int y, int i)
    {
        int X = app.worp_x[i] - x;
        int Y = app.worp_y[i] - y;

        if (X > -24 && X < KEY_DIR_11 && Y > -24 && Y < KEY_DIR_11)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns the warp at character num's position. A type 1 character gets the warp index. The
    /// player of any other type gets worp_chr_idx, with the warp's parameters copied into
    /// makParDat. Otherwise it returns -1.
    /// </summary>
    int worp_hit_chk(GameLib app, int num, short x, short y, int mode)
    {
        // Characters other than the player that are not type 1, or the player while
        // scr_flg[KEY_DIR_24] is set, never trigger warps. This also assigns KEY_DIR_4 to the
        // flags of the worp_chr_idx character, replacing all its bits.
        if ((num != 0 && app.gchr_char_type[num] != 1) || (num == 0 && app.scr_flg[KEY_DIR_24] != 0))
        {
            app.gchr_flg[app.worp_chr_idx] = KEY_DIR_4;
            return -1;
        }
        for (int i = 0; i < app.worp_chr_cnt; i++)
        {
            if (app.worp_flg[i] != 0)
            {
                //八百万の神当たり判定処理
                if ((x >= app.worp_x[i] && (x + app.gchr_atr_size_x[num]) <= (app.worp_x[i] + app.worp_atr_size_x[i]) && y >= app.worp_y[i] && (y + app.gchr_atr_size_y[num]) <= (app.worp_y[i] + app.worp_atr_size_y[i])) || (mode == 1 && worp_hani_chk(app, x, y, i)))
                {
                    // A hit needs the character's box to lie wholly inside an enabled warp's box,
                    // or, in mode 1, to be near it by worp_hani_chk.
                    if (app.gchr_char_type[num] == 1)
                    {
                        return i;
                    }
                    // Only the player reaches this point, since non-player characters here must be
                    // type 1. The warp index and its parameter list are saved for later use.
                    app.worp_hit_idx = i;
                    app.makParCnt = app.worp_para_cnt[i];
                    for (int k = 0; k < app.makParCnt; k++)
                    {
                        app.makParDat[k] = app.worp_para[i][k];
                    }
                    // Warp flag 8 moves the destination in parameters 0 and 1 one KEY_DIR_27 step
                    // in the direction held in parameter 2.
                    if ((app.worp_flg[i] & 8) != 0)
                    {
                        app.makParDat[0] = muki_pos_get(app, 0, (short)app.makParDat[0], (sbyte)app.makParDat[2], KEY_DIR_27);
                        app.makParDat[1] = muki_pos_get(app, 1, (short)app.makParDat[1], (sbyte)app.makParDat[2], KEY_DIR_27);
                    }
                    return app.worp_chr_idx;
                }
            }
        }
        return -1;
    }
}
