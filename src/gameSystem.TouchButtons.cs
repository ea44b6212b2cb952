/**
 * システム関連のソースコード
 */
using UnityEngine;

public partial class gameSystem {
    /// <summary>
    /// Copied into column KEY_DIR_MOVE of every slot that sys_key_req_sub writes; after writing,
    /// sys_key_req_sub calls sys_key_req_num_tag(-1, 0).
    /// </summary>
    private int sys_key_req_num;
    /// <summary>
    /// Copied into column KEY_DIR_0 of every slot that sys_key_req_sub writes, alongside
    /// sys_key_req_num.
    /// </summary>
    private int sys_key_req_tag;

    /// <summary>
    /// Marks all TOUCH_CTRL_MAX touch records free by putting -1 in column 0. Also resets the touch
    /// counter, the one-frame tap mask end_off_key and the four flick start points (-1 means no
    /// flick has started).
    /// </summary>
    public void touch_ctrl_init() {
        for (int z = 0; z < TOUCH_CTRL_MAX; z++) {
            touch_posi_work[z, 0] = -1;
        }
        touch_time = 0;
        end_off_key = 0;

        int i = 0;
        for (; i < 4; i++) {
            flick_start_x[i] = -1;
            flick_start_y[i] = -1;
            flick_time[i] = 0;
        }
    }

    /// <summary>
    /// Hit test against the registered button rectangles. Column 0 is x, 1 is y, 2 is width and 3
    /// is height, and x = -1 marks an empty slot. Both edges are inclusive, so x = 10 with width 20
    /// accepts 10 through 30. The first match in slot order wins, so where rectangles overlap the
    /// lower index takes the touch. Returns -1 when nothing is hit.
    /// </summary>
    public int touch_posi_key_chk(int xw, int yw) {
        for (int i = 0; i < KEY_ALL_WORK_IDX; i++) {
            if (sys_button_key[i, 0] != -1 &&
                sys_button_key[i, 0] <= xw &&
                xw <= sys_button_key[i, 0] + sys_button_key[i, 2] &&
                sys_button_key[i, 1] <= yw &&
                yw <= sys_button_key[i, 1] + sys_button_key[i, 3]
            ) {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// mode is not read. Returns 0 when the point lies on the KEY_DIR_MOVE slot, and 1 for any
    /// other slot or for no hit. The button handlers use the result as the row in
    /// sys_buton_old_posi and last_sys_key_buff, so a touch on the move area and all other touches
    /// keep separate records.
    /// </summary>
    public int touch_posi_idx_chk(int x, int y, int mode) {
        int num = touch_posi_key_chk(x, y);
        if (num == KEY_DIR_MOVE) {
            return 0;
        }
        return 1;
    }

    /// <summary>
    /// Clears all five columns of a touch record. Column 4 is the key that sys_key_button_move
    /// compares against, so freeing the record also drops that tracked key.
    /// </summary>
    public void touch_posi_idx_free(int idx) {
        touch_posi_work[idx, 0] = -1;
        touch_posi_work[idx, 1] = -1;
        touch_posi_work[idx, 2] = -1;
        touch_posi_work[idx, 3] = -1;
        touch_posi_work[idx, 4] = -1;
    }

    /// <summary>
    /// Returns 0 only when both the saved count and the current sys_key_old_cnt are zero, so the
    /// current count must be zero on two calls in a row. The saved count is then refreshed for the
    /// next call.
    /// </summary>
    public int touch_posi_ctrl() {
        int ret = 1;
        if (sys_key_old_cnt_w == 0 && sys_key_old_cnt == 0) {
            ret = 0;
        }

        sys_key_old_cnt_w = sys_key_old_cnt;
        touch_time++;

        return ret;
    }

    /// <summary>
    /// Flips the active buffer index between 0 and 1 and returns the index that was active before
    /// the flip. For example, 0 returns 0 and leaves the index at 1. The handlers write presses
    /// into the active buffer while sys_key_ctrl reads both buffers.
    /// </summary>
    public int sys_key_buff_idx_chg() {
        int w = (int)sys_key_buff_idx;
        sys_key_buff_idx = (sys_key_buff_idx + 1) & 1;
        return w;
    }

    /// <summary>
    /// Reports whether an analog move area is registered, by checking column 0 of slot
    /// KEY_DIR_MOVE.
    /// </summary>
    public int chk_key_req_ana() {
        if (sys_button_key[KEY_DIR_MOVE, 0] != -1) {
            return 1;
        }
        return 0;
    }

    /// <summary>
    /// Merges the two on/off buffer pairs into one pressed-key mask per frame. When touch_posi_ctrl
    /// reports no touches on two calls, the analog direction state and both on buffers are cleared
    /// first.
    /// </summary>
    public long sys_key_ctrl(int idx) {
        int i;

        if (touch_posi_ctrl() == 0) {
            gameLibWork.analog_key_dir_flg = 0;
            gameLibWork.analog_key_dir_flg_old = 0;
            gameLibWork.analog_key_dir_idx_old = 0;

            for (i = 0; i < 2; i++) {
                sys_on_key_buff[i] = 0;
            }
        }
        long buff_tou = 0;
        long buff_blk = 0;

        // buff_tou collects every key pressed in either buffer, and buff_blk collects every key
        // released in either buffer.
        for (i = 0; i < 2; i++) {
            buff_tou |= sys_on_key_buff[i];
            buff_blk |= sys_off_key_buff[i];
        }

        // A key that is both pressed and released since the last call was a quick tap. It is kept
        // in end_off_key so that it is reported for this frame and then removed by
        // sys_key_ctrl_end.
        end_off_key = buff_tou & buff_blk;

        // Taps are taken out of the release mask, so they survive the next line. For example, if
        // on holds bit 4 and off holds bits 4 and 8, then end_off_key is 4, buff_blk becomes 8,
        // and 4 is returned as pressed while 8 is not.
        buff_blk &= ~end_off_key;
        buff_tou &= ~buff_blk;

        // Released keys are cleared from the stored press state, and the release buffers are
        // emptied so that each release is applied once.
        for (i = 0; i < 2; i++) {
            sys_on_key_buff[i] &= ~buff_blk;
            sys_off_key_buff[i] = 0;
        }

        // While a request wait is counting down, the call returns -1, which as a long has every
        // bit set. The buffers have already been updated above. The button handlers also ignore
        // touches until the wait reaches zero.
        if (sys_key_req_wait > 0) {
            sys_key_req_wait--;
            return (-1);
        }
        return buff_tou;
    }

    /// <summary>
    /// Must be called after the frame has used the result of sys_key_ctrl. It drops the tapped keys
    /// from both on buffers, so a tap reads as pressed for exactly one sys_key_ctrl call.
    /// </summary>
    public void sys_key_ctrl_end() {
        for (int i = 0; i < 2; i++) {
            sys_on_key_buff[i] &= ~end_off_key;
        }
    }

    /// <summary>
    /// Full reset of the key system. Every slot is emptied, the on buffers are set to 0 and the off
    /// buffers to -1, so every key reads as released.
    /// </summary>
    public void sys_key_work_init() {
        touch_ctrl_init();

        sys_on_key_buff[0] = 0;
        sys_off_key_buff[0] = -1;
        sys_on_key_buff[1] = 0;
        sys_off_key_buff[1] = -1;

        last_sys_key_buff[0] = 0;
        last_sys_key_buff[1] = 0;

        sys_key_buff_idx = 0;

        // Only columns 0 to 7 and column KEY_DIR_MOVE are reset here. Column 0 being -1 is what
        // makes a slot empty for every hit test.
        for (int i = 0; i < KEY_ALL_WORK_IDX; i++) {
            for (int j = 0; j < 8; j++) {
                sys_button_key[i, j] = -1;
            }
            sys_key_ana[i, 0] = 0;
            sys_key_ana[i, 1] = 0;
            for (int j = 0; j < 3; j++) {
                for (int k = 0; k < 2; k++) {
                    sys_button_set_move[i, j, k] = -1;
                }
            }
            sys_key_proc[i] = 0;
            sys_key_draw_proc[i] = 0;
            sys_button_set_idx[i] = -1;
            sys_button_key[i, KEY_DIR_MOVE] = -1;
        }
        sys_key_req_num_tag(-1, 0);
        check_dim_key_init();
        check_dim_key_csr_init();
    }

    /// <summary>
    /// Initial setup. The screen size is stored before the slot reset, and the tilt state is set up
    /// last with play values 11 and 9.
    /// </summary>
    public void sys_key_init(int sx, int sy) {
        dim_key_work_init();
        icade_init();

        touch_ctrl_init();
        SysScreenSizeX = sx;
        SysScreenSizeY = sy;

        sys_key_work_init();

        drag_area_init();

        sys_key_spd_x = sys_key_spd_y = 0;

        sys_katamuki_init(11, 9);
    }

    /// <summary>
    /// Reads the draw_prog value stored for each slot. Cases 0, 1 and 2 take no action in this
    /// method.
    /// </summary>
    public void sys_key_all_draw_proc() {
        for (int i = 0; i < KEY_ALL_WORK_IDX; i++) {
            switch (sys_key_draw_proc[i]) {
                case 0:
                    break;
                case 1:
                    break;
                case 2:
                    break;
            }
        }
    }

    /// <summary>
    /// When the correction flag is set, a positive width under 64 or height under 32 is widened to
    /// that size, keeping the box centred. For example, x = 100 with szx = 40 becomes x = 88 with
    /// szx = 64. Zero and negative sizes pass through unchanged, so the all -1 release form is not
    /// altered.
    /// </summary>
    public void sys_key_req(int key_dir, int x, int y, int szx, int szy, int draw_prog, int proc_prog) {
        int i;
        if (gameLibWork.sys_key_req_hosei_flg != 0) {
            i = 64;
            int j = 32;
            if (0 < szx && szx < i) {
                x -= (i - szx) / 2;
                szx = i;
            }
            if (0 < szy && szy < j) {
                y -= (j - szy) / 2;
                szy = j;
            }
        }
        sys_key_req_sub(key_dir, x, y, szx, szy, 0, 0, draw_prog, proc_prog);
    }

    /// <summary>
    /// Doubles position and size before registering. The minimum-size correction in sys_key_req is
    /// therefore applied to the doubled values.
    /// </summary>
    public void sys_key_reqS(int key_dir, int x, int y, int szx, int szy, int draw_prog, int proc_prog) {
        sys_key_req(key_dir, x * 2, y * 2, szx * 2, szy * 2, draw_prog, proc_prog);
    }

    /// <summary>
    /// Same as sys_key_req_sub, but also stores the analog values in sys_key_ana. The size
    /// correction is not applied.
    /// </summary>
    public void sys_key_req_ana(int key_dir, int x, int y, int szx, int szy, int ana_x, int ana_y, int draw_prog, int proc_prog) {
        sys_key_req_sub(key_dir, x, y, szx, szy, ana_x, ana_y, draw_prog, proc_prog);
    }

    /// <summary>
    /// Registers, updates or releases button slots. It only does anything when the suppress flag is
    /// clear, key_dir is negative or proc_prog is 0.
    /// </summary>
    public void sys_key_req_sub(int key_dir, int x, int y, int szx, int szy, int ana_x, int ana_y, int draw_prog, int proc_prog) {
        if (gameLibWork.sys_key_req_non_flg == 0 || key_dir < 0 || proc_prog == 0) {
            int i;
            int j;
            int k;
            int l;
            int orgx = x;
            int orgy = y;
            int orgszx = szx;
            int orgszy = szy;
            int organa_x = ana_x;
            int organa_y = ana_y;
            int xofs;
            int yofs;
            // A negative key_dir selects every slot from 0 to KEY_DIR_MAX - 1. The value -2 only
            // marks every slot for a deferred release. The value -3 releases each marked slot
            // through sys_key_req with an all -1 rectangle and clears its mark. Other negative
            // values, including -1 and -5, apply this call's rectangle to every slot.
            if (key_dir < 0) {
                l = 0;
                k = KEY_DIR_MAX;
                int w1 = key_dir;
                switch (w1) {
                    case -5:
                    case -1:
                        break;
                    case -2: {
                            for (; l < k; l++) {
                                sys_req_release_req[l] = 1;
                            }
                            return;
                        }
                    case -3: {
                            for (; l < k; l++) {
                                if (sys_req_release_req[l] != 0) {
                                    sys_key_req(l, -1, -1, -1, -1, 0, 0);
                                    sys_req_release_req[l] = 0;
                                }
                            }
                            return;
                        }
                }
            } else {
                l = key_dir;
                k = key_dir + 1;
            }
            // The inputs are restored on each pass, because the clipping below changes them for
            // each slot.
            for (; l < k; l++) {
                xofs = yofs = 0;

                x = orgx;
                y = orgy;
                szx = orgszx;
                szy = orgszy;
                ana_x = organa_x;
                ana_y = organa_y;

                sys_req_release_req[l] = 0;

                // i records whether the slot was empty before this call. Only a newly filled slot
                // has its press state reset, so re-registering a live button keeps its current
                // press.
                i = 0;
                if (sys_button_key[l, 0] == -1) {
                    i = 1;
                }

                // Any value other than the all -1 form is a registration. A negative origin is
                // clipped to 0 and the size is shrunk by the same amount. For example, x = -10
                // with szx = 50 stores x = 0 and szx = 40, and column 8 holds 10.
                if (x != -1 || y != -1 || szx != -1 || szy != -1) {
                    if (x < 0) {
                        szx += x;
                        xofs = x;
                        x = 0;
                    }
                    if (y < 0) {
                        szy += y;
                        yofs = y;
                        y = 0;
                    }
                } else {
                    // The all -1 form releases the slot. Analog slots have their gauge and their
                    // current point cleared. The move slot has its direction state cleared.
                    if (l >= KEY_DIR_ANA_ALL && l <= KEY_DIR_ANA_ALL4) {
                        j = l - KEY_DIR_ANA_ALL;
                        gameWork.analog_gage_x = 0;
                        gameLibWork.analog_gage_y = 0;
                        gameLibWork.analog_gage_x_w2[j] = 0;
                        gameLibWork.analog_gage_y_w2[j] = 0;
                        sys_button_set_move[l, 2, 0] = -1;
                        sys_button_set_move[l, 2, 1] = -1;
                    } else if (l == KEY_DIR_MOVE) {
                        gameLibWork.analog_key_dir_flg = 0;
                        gameLibWork.analog_key_dir_flg_old = 0;
                        gameLibWork.analog_key_dir_idx_old = 0;
                    }
                    // Unless key_dir is -5, the key is also forced to read as released in both
                    // buffer pairs. A -5 release therefore empties the slots without touching the
                    // current press state.
                    if (key_dir != -5) {
                        sys_off_key_buff[0] |= key_idx_flg_tbl[l];
                        sys_off_key_buff[1] |= key_idx_flg_tbl[l];
                        sys_on_key_buff[0] &= ~key_idx_flg_tbl[l];
                        sys_on_key_buff[1] &= ~key_idx_flg_tbl[l];
                    }
                }

                // Columns 4 to 7 keep the clipped rectangle and columns 8 and 9 keep the clipped
                // amount. Columns 0 to 3 are the rectangle the hit tests use. On a release they
                // become -1, so the slot no longer matches any hit test.
                sys_button_key[l, 4] = x;
                sys_button_key[l, 5] = y;
                sys_button_key[l, 6] = szx;
                sys_button_key[l, 7] = szy;
                sys_button_key[l, 8] = -xofs;
                sys_button_key[l, 9] = -yofs;
                sys_button_key[l, 0] = x;
                sys_button_key[l, 1] = y;
                sys_key_ana[l, 0] = ana_x;
                sys_key_ana[l, 1] = ana_y;
                sys_button_key[l, 2] = szx;
                sys_button_key[l, 3] = szy;
                if (i != 0) {
                    sys_button_set_idx[l] = -1;
                }
                sys_key_proc[l] = proc_prog;
                sys_key_draw_proc[l] = draw_prog;
                sys_button_key[l, 11] = key_dir;
                sys_button_key[l, KEY_DIR_MOVE] = sys_key_req_num;
                sys_button_key[l, KEY_DIR_0] = sys_key_req_tag;
                sys_button_key[l, 14] = 2;
            }

            // Runs once after every selected slot has been written with the current
            // sys_key_req_num and sys_key_req_tag.
            sys_key_req_num_tag(-1, 0);
        }
    }

    /// <summary>
    /// Sends an OFF event to the handler of every live slot. The handler is chosen by sys_key_proc:
    /// 1 is the menu handler, 2 the plain handler and 3 the analog handler. It then resets the
    /// buffers so every key reads as released and clears the request wait. The slots themselves
    /// stay registered.
    /// </summary>
    public void sys_key_req_init() {
        touch_ctrl_init();
        for (int i = 0; i < KEY_ALL_WORK_IDX; i++) {
            if (sys_button_key[i, 0] != -1) {
                switch (sys_key_proc[i]) {
                    case 0:
                        break;
                    case 1:
                        key_on_proc_menu(i, SYS_KEY_BUTTON_OFF);
                        break;
                    case 2:
                        key_on_proc(i, SYS_KEY_BUTTON_OFF);
                        break;
                    case 3:
                        key_on_proc_ana(i, SYS_KEY_BUTTON_OFF);
                        break;
                }
            }
        }
        sys_on_key_buff[0] = 0;
        sys_off_key_buff[0] = -1;
        sys_on_key_buff[1] = 0;
        sys_off_key_buff[1] = -1;
        last_sys_key_buff[0] = 0;
        last_sys_key_buff[1] = 0;

        sys_key_req_wait = 0;
    }

    /// <summary>
    /// Empties one slot directly. Indexes out of range are ignored. Unlike a release through
    /// sys_key_req_sub, the on/off buffers and columns 8 and above are left as they are.
    /// </summary>
    public void sys_key_release(int key_dir) {
        int i = key_dir;
        if (i >= 0 && i < KEY_ALL_WORK_IDX) {
            for (int j = 0; j < 8; j++) {
                sys_button_key[i, j] = -1;
            }
            for (int j = 0; j < 3; j++) {
                for (int k = 0; k < 2; k++) {
                    sys_button_set_move[i, j, k] = -1;
                }
            }
            sys_key_proc[i] = 0;
        }
    }

    /// <summary>
    /// Handles a touch going down. With mode 0 it only ORs every slot under the point into
    /// in_key_work, so overlapping slots all count.
    /// </summary>
    public void sys_key_button_on(int x, int y, int mode) {
        int i;
        int j;
        int k;
        int xw = x;
        int yw = y;
        int old_idx = touch_posi_idx_chk(x, y, mode);

        if (old_idx == -1) {
            return;
        }

        if (sys_key_req_wait != 0) {
            return;
        }

        j = xw;
        k = yw;
        if (old_idx != -1) {
            // With a nonzero mode, the first slot under the point becomes pressed. Its start point
            // is saved in set_move row 0, and row 1 is cleared. Row 2, the current point, is set
            // only if the slot was not already held. The handler receives ON.
            if (mode != 0) {
                sys_buton_old_posi[old_idx, 0] = j;
                sys_buton_old_posi[old_idx, 1] = k;
                sys_buton_old_posi[old_idx, 2] = -1;
            }
            for (i = 0; i < KEY_ALL_WORK_IDX; i++) {
                if (sys_button_key[i, 0] != -1 &&
                    sys_button_key[i, 0] <= j &&
                    j <= sys_button_key[i, 0] + sys_button_key[i, 2] &&
                    sys_button_key[i, 1] <= k &&
                    k <= sys_button_key[i, 1] + sys_button_key[i, 3]
                ) {
                    if (mode != 0) {
                        sys_buton_old_posi[old_idx, 2] = i;
                        sys_button_set_move[i, 0, 0] = x;
                        sys_button_set_move[i, 0, 1] = y;
                        sys_button_set_move[i, 1, 0] = -1;
                        sys_button_set_move[i, 1, 1] = -1;

                        if (sys_button_set_idx[i] == -1) {
                            sys_button_set_move[i, 2, 0] = x;
                            sys_button_set_move[i, 2, 1] = y;
                        }
                        switch (sys_key_proc[i]) {
                            case 0:
                                break;
                            case 1:
                                key_on_proc_menu(i, SYS_KEY_BUTTON_ON);
                                break;
                            case 2:
                                key_on_proc(i, SYS_KEY_BUTTON_ON);
                                break;
                            case 3:
                                key_on_proc_ana(i, SYS_KEY_BUTTON_ON);
                                break;
                        }

                        // The key is cleared from both off buffers so that a release pending from
                        // earlier in the frame cannot cancel this press. It is then set in the
                        // active on buffer.
                        sys_off_key_buff[(int)sys_key_buff_idx] &= ~key_idx_flg_tbl[i];
                        sys_off_key_buff[(int)((sys_key_buff_idx + 1) & 1)] &= ~key_idx_flg_tbl[i];

                        sys_on_key_buff[(int)sys_key_buff_idx] |= key_idx_flg_tbl[i];

                        // The key is remembered for this touch record, so that a later move or off
                        // event also releases it.
                        last_sys_key_buff[old_idx] = key_idx_flg_tbl[i];
                        sys_button_set_idx[i] = SYS_KEY_BUTTON_ON;
                        return;
                    } else {
                        in_key_work |= key_idx_flg_tbl[i];
                    }
                }
            }
        }
    }

    /// <summary>
    /// Handles a touch that is moving. l is the first slot under the point. os_key_num is the key
    /// this touch held before, taken from column 4 of the touch record, and it is kept only when
    /// the finger has left that key.
    /// </summary>
    public void sys_key_button_move(int x, int y, int mode) {
        int i;
        int j;
        int k;
        int l;
        int os_key_num;

        int old_idx = touch_posi_idx_chk(x, y, mode);

        if (old_idx == -1) {
            return;
        }

        if (sys_key_req_wait != 0) {
            return;
        }

        j = x;
        k = y;
        i = 0;
        l = -1;
        for (; i < KEY_ALL_WORK_IDX && l == -1; i++) {
            if (sys_button_key[i, 0] != -1 &&
                sys_button_key[i, 0] <= j &&
                j <= sys_button_key[i, 0] + sys_button_key[i, 2] &&
                sys_button_key[i, 1] <= k &&
                k <= sys_button_key[i, 1] + sys_button_key[i, 3]
            ) {
                l = i;
            }
        }
        os_key_num = -1;
        if (l != -1) {
            if (touch_posi_work[old_idx, 4] == l) {
            } else {
                os_key_num = (int)touch_posi_work[old_idx, 4];
            }
        } else {
            // When the finger is on no slot and no key is tracked, every live slot within 320
            // units of the point on both axes receives OFF and is cleared. For example, a box
            // spanning x 100 to 150 with the touch at x = 460 gives a gap of 310, so that slot is
            // released.
            os_key_num = (int)touch_posi_work[old_idx, 4];
            if (os_key_num != KEY_DIR_MOVE && os_key_num == -1) {
                i = 0;
                for (; i < KEY_ALL_WORK_IDX; i++) {
                    if (sys_button_key[i, 0] != -1) {
                        int xxx = 0;
                        int yyy = 0;
                        if (j < sys_button_key[i, 0]) {
                            xxx = (int)(sys_button_key[i, 0] - j);
                        } else if (j > sys_button_key[i, 0] + sys_button_key[i, 2]) {
                            xxx = (int)(j - (sys_button_key[i, 0] + sys_button_key[i, 2]));
                        }
                        if (k < sys_button_key[i, 1]) {
                            yyy = (int)(sys_button_key[i, 1] - k);
                        } else if (k > sys_button_key[i, 1] + sys_button_key[i, 3]) {
                            yyy = (int)(k - (sys_button_key[i, 1] + sys_button_key[i, 3]));
                        }
                        if (xxx < 320 && yyy < 320) {
                            sys_button_set_move[i, 1, 0] = x;
                            sys_button_set_move[i, 1, 1] = y;
                            sys_button_set_move[i, 2, 0] = x;
                            sys_button_set_move[i, 2, 1] = y;
                            switch (sys_key_proc[i]) {
                                case 0:
                                    break;
                                case 1:
                                    key_on_proc_menu(i, SYS_KEY_BUTTON_OFF);
                                    break;
                                case 2:
                                    key_on_proc(i, SYS_KEY_BUTTON_OFF);
                                    break;
                                case 3:
                                    key_on_proc_ana(i, SYS_KEY_BUTTON_OFF);
                                    break;
                            }

                            sys_off_key_buff[(int)sys_key_buff_idx] |= (key_idx_flg_tbl[i] | last_sys_key_buff[old_idx]);
                            last_sys_key_buff[old_idx] = 0;
                            sys_button_set_idx[i] = -1;
                            sys_buton_old_posi[old_idx, 2] = -1;
                        }
                    }
                }
            }
        }
        // A touch that started on the move area keeps driving it after leaving the area: the move
        // slot is not released and is treated as the target. The bounds check below then returns
        // early if the point is outside the box.
        if (os_key_num == KEY_DIR_MOVE) {
            os_key_num = -1;
            l = KEY_DIR_MOVE;
        }
        {
            sys_buton_old_posi[old_idx, 0] = j;
            sys_buton_old_posi[old_idx, 1] = k;
            sys_buton_old_posi[old_idx, 2] = -1;
        }
        // The slot the finger slid off receives OFF. Its key and the last key of this touch are
        // queued for release.
        if (os_key_num != -1) {
            if (mode != 0) {
                i = os_key_num;
                sys_button_set_move[i, 1, 0] = x;
                sys_button_set_move[i, 1, 1] = y;
                sys_button_set_move[i, 2, 0] = x;
                sys_button_set_move[i, 2, 1] = y;
                switch (sys_key_proc[i]) {
                    case 0:
                        break;
                    case 1:
                        key_on_proc_menu(i, SYS_KEY_BUTTON_OFF);
                        break;
                    case 2:
                        key_on_proc(i, SYS_KEY_BUTTON_OFF);
                        break;
                    case 3:
                        key_on_proc_ana(i, SYS_KEY_BUTTON_OFF);
                        break;
                }

                sys_off_key_buff[(int)sys_key_buff_idx] |= (key_idx_flg_tbl[i] | last_sys_key_buff[old_idx]);
                last_sys_key_buff[old_idx] = 0;
                sys_button_set_idx[i] = -1;
                sys_buton_old_posi[old_idx, 2] = -1;
            }
        }
        if (l != -1) {
            i = l;
            if (sys_button_key[i, 0] <= j && j <= sys_button_key[i, 0] + sys_button_key[i, 2]) {
                if (sys_button_key[i, 1] <= k && k <= sys_button_key[i, 1] + sys_button_key[i, 3]) {
                    if (mode != 0) {
                        // A slot whose flag includes _KEY_DIR_MOVE and is not yet in the MOVE
                        // state is handled as a fresh press through sys_key_button_on.
                        if ((key_idx_flg_tbl[i] & _KEY_DIR_MOVE) != 0) {
                            if (sys_button_set_idx[i] == -1 || (sys_button_set_idx[i] & SYS_KEY_BUTTON_MOVE) == 0) {
                                sys_key_button_on(j, k, mode);
                                return;
                            }
                        }
                        // Move-type slots, and slots already in the MOVE state, stay pressed and
                        // update their current point. Their handler receives MOVE. A plain button
                        // that is entered by sliding onto it is not pressed.
                        if (((key_idx_flg_tbl[i] & _KEY_DIR_MOVE) != 0) ||
                            (sys_button_set_idx[i] != -1 && (sys_button_set_idx[i] & SYS_KEY_BUTTON_MOVE) != 0)) {
                            sys_on_key_buff[(int)sys_key_buff_idx] |= key_idx_flg_tbl[i];
                            last_sys_key_buff[old_idx] = key_idx_flg_tbl[i];
                            sys_button_set_idx[i] = SYS_KEY_BUTTON_MOVE;
                            sys_button_set_move[i, 2, 0] = x;
                            sys_button_set_move[i, 2, 1] = y;
                            switch (sys_key_proc[i]) {
                                case 0:
                                    break;
                                case 1:
                                    key_on_proc_menu(i, SYS_KEY_BUTTON_MOVE);
                                    break;
                                case 2:
                                    key_on_proc(i, SYS_KEY_BUTTON_MOVE);
                                    break;
                                case 3:
                                    key_on_proc_ana(i, SYS_KEY_BUTTON_MOVE);
                                    break;
                            }
                            sys_buton_old_posi[old_idx, 2] = i;
                        }
                        return;
                    }
                    in_key_work |= key_idx_flg_tbl[i];
                    return;
                }
                return;
            }
        }
        // This point is reached only when the finger is on no slot. The current position is saved
        // with no key attached.
        if (mode != 0) {

            sys_buton_old_posi[old_idx, 0] = j;
            sys_buton_old_posi[old_idx, 1] = k;
            sys_buton_old_posi[old_idx, 2] = -1;
        }
    }

    /// <summary>
    /// Handles a touch being lifted. The target is the slot under the point or, failing that, the
    /// slot this touch was last recorded on.
    /// </summary>
    public void sys_key_button_off(int x, int y, int mode) {
        int i;
        int j;
        int k;
        int l;
        int old_idx = touch_posi_idx_chk(x, y, mode);

        if (old_idx == -1) {
            return;
        }

        if (sys_key_req_wait != 0) {
            return;
        }

        j = x;
        k = y;
        if (mode != 0) {
            sys_buton_old_posi[old_idx, 0] = j;
            sys_buton_old_posi[old_idx, 1] = k;
        }
        i = 0;
        l = -1;
        for (; i < KEY_ALL_WORK_IDX && l == -1; i++) {
            if (sys_button_key[i, 0] != -1 &&
                sys_button_key[i, 0] <= j &&
                j <= sys_button_key[i, 0] + sys_button_key[i, 2] &&
                sys_button_key[i, 1] <= k &&
                k <= sys_button_key[i, 1] + sys_button_key[i, 3]
            ) {
                l = i;
            }
        }
        if (l == -1) {
            l = sys_buton_old_posi[old_idx, 2];
        }
        // With no target, every live slot within 160 units of the point receives OFF and is
        // cleared. This radius is half of the one used for a move.
        if (l == -1) {
            i = 0;
            for (; i < KEY_ALL_WORK_IDX; i++) {
                if (sys_button_key[i, 0] != -1) {
                    int xxx = 0;
                    int yyy = 0;
                    if (j < sys_button_key[i, 0]) {
                        xxx = (int)(sys_button_key[i, 0] - j);
                    } else if (j > sys_button_key[i, 0] + sys_button_key[i, 2]) {
                        xxx = (int)(j - (sys_button_key[i, 0] + sys_button_key[i, 2]));
                    }
                    if (k < sys_button_key[i, 1]) {
                        yyy = (int)(sys_button_key[i, 1] - k);
                    } else if (k > sys_button_key[i, 1] + sys_button_key[i, 3]) {
                        yyy = (int)(k - (sys_button_key[i, 1] + sys_button_key[i, 3]));
                    }
                    if (xxx < 160 && yyy < 160) {
                        sys_button_set_move[i, 1, 0] = x;
                        sys_button_set_move[i, 1, 1] = y;
                        sys_button_set_move[i, 2, 0] = x;
                        sys_button_set_move[i, 2, 1] = y;
                        switch (sys_key_proc[i]) {
                            case 0:
                                break;
                            case 1:
                                key_on_proc_menu(i, SYS_KEY_BUTTON_OFF);
                                break;
                            case 2:
                                key_on_proc(i, SYS_KEY_BUTTON_OFF);
                                break;
                            case 3:
                                key_on_proc_ana(i, SYS_KEY_BUTTON_OFF);
                                break;
                        }

                        sys_off_key_buff[(int)sys_key_buff_idx] |= (key_idx_flg_tbl[i] | last_sys_key_buff[old_idx]);
                        last_sys_key_buff[old_idx] = 0;
                        sys_button_set_idx[i] = -1;
                        sys_buton_old_posi[old_idx, 2] = -1;
                    }
                }
            }
            return;
        }
        // The touch record is freed first. Then, with a nonzero mode, the slot receives OFF and
        // both its key and this touch's last key are queued in the active off buffer. With mode 0
        // only out_key_work is updated.
        if (l != -1) {
            i = l;
            if (old_idx != -1) {
                touch_posi_idx_free(old_idx);
            }
            if (mode != 0) {
                sys_button_set_move[i, 1, 0] = x;
                sys_button_set_move[i, 1, 1] = y;
                sys_button_set_move[i, 2, 0] = x;
                sys_button_set_move[i, 2, 1] = y;
                switch (sys_key_proc[i]) {
                    case 0:
                        break;
                    case 1:
                        key_on_proc_menu(i, SYS_KEY_BUTTON_OFF);
                        break;
                    case 2:
                        key_on_proc(i, SYS_KEY_BUTTON_OFF);
                        break;
                    case 3:
                        key_on_proc_ana(i, SYS_KEY_BUTTON_OFF);
                        break;
                }

                sys_off_key_buff[(int)sys_key_buff_idx] |= (key_idx_flg_tbl[i] | last_sys_key_buff[old_idx]);
                last_sys_key_buff[old_idx] = 0;
                sys_button_set_idx[i] = -1;
                sys_buton_old_posi[old_idx, 2] = -1;
                return;
            }
            out_key_work |= key_idx_flg_tbl[l];
        }
    }

    /// <summary>
    /// Resets the tilt state. The value 9999 is used as a marker for a sensor value or position not
    /// yet read, and init_wait starts at 10. After the reset it calls sys_katamui_sensor_ctrl.
    /// </summary>
    public void sys_katamuki_init(int asobix, int asobiy) {
        int i = 0;

        _sys_katamuki.x = 9999;
        _sys_katamuki.init_wait = 10;
        for (; _sys_katamuki.x == 9999 && i < 5000; i++) {
        }

        _katamuki_key_work.now_degz = _katamuki_key_work.now_degx = _katamuki_key_work.now_degy = 0;
        _katamuki_key_work.base_degz = _katamuki_key_work.base_degx = _katamuki_key_work.base_degy = 0;
        _katamuki_key_work.mv_degz = _katamuki_key_work.mv_degx = _katamuki_key_work.mv_degy = 0;

        _katamuki_key_work._katamuki_key = 0;
        _katamuki_key_work._key_asobiy = asobiy;

        _katamuki_key_work._katamuki_key_pos.x = _katamuki_key_work._katamuki_key_pos.y = _katamuki_key_work._katamuki_key_pos.z = 9999;
        _katamuki_key_work._katamuki_key_pos_old.x = _katamuki_key_work._katamuki_key_pos_old.y = _katamuki_key_work._katamuki_key_pos_old.z = 9999;
        _katamuki_key_work._katamuki_key_move_spd.x = _katamuki_key_work._katamuki_key_move_spd.y = _katamuki_key_work._katamuki_key_move_spd.z = 0;

        _katamuki_key_work._katamuki_power_right_left = 0;
        _katamuki_key_work._katamuki_power_up_down = 0;

        sys_katamui_sensor_ctrl();
    }

    /// <summary>
    /// Note the argument order to Atan2: the x difference is passed first. The angle is therefore
    /// measured from +y toward +x, in the range -π to π. For example, dx = 1 with dy = 0 gives π/2,
    /// and dx = 0 with dy = 1 gives 0.
    /// </summary>
    public float line_rad_get(int sx, int sy, int ex, int ey) {
        sx = ex - sx;
        sy = ey - sy;
        return (float)Mathf.Atan2(sx, sy);
    }

    /// <summary>
    /// The tilt vector is scaled by 1000 and truncated to integers. The first angle compares wx
    /// with the length of (wx, wz), signed by the sign of wy. The other two angles use the pairs
    /// (wx, wz) and (wz, wy).
    /// </summary>
    public void sys_katamuki_deg_calc(KATAMUKI katamuki, short[] degxyz) {
        int wx = (int)(katamuki.x * 1000);
        int wy = (int)(katamuki.y * 1000);
        int wz = (int)(katamuki.z * 1000);
        int y;
        if (wy < 0) {
            y = -1;
        } else {
            y = 1;
        }

        // Radians are converted to truncated degrees, and adding 180 moves the range -180..180 to
        // 0..360. The modulo maps 360 to 0. For example, -π/2 gives -90, which becomes 90.
        degxyz[0] = (short)(line_rad_get(0, 0, wx, (int)(y * Mathf.Sqrt(wx * wx + wz * wz))) * 180 / PI);
        degxyz[0] += 180;
        while (degxyz[0] < 0) {
            degxyz[0] += 360;
        }
        degxyz[0] %= 360;
        degxyz[1] = (short)(line_rad_get(0, 0, wx, wz) * 180 / PI);
        degxyz[1] += 180;
        while (degxyz[1] < 0) {
            degxyz[1] += 360;
        }
        degxyz[1] %= 360;
        degxyz[2] = (short)(line_rad_get(0, 0, wz, wy) * 180 / PI);
        degxyz[2] += 180;
        while (degxyz[2] < 0) {
            degxyz[2] += 360;
        }
        degxyz[2] %= 360;
    }

    /// <summary>
    /// Same as sys_katamuki_deg_calc except that the first angle uses (wx, wy) directly.
    /// </summary>
    public void sys_katamuki_deg_calc2(KATAMUKI katamuki, short[] degxyz) {
        int wx = (int)(katamuki.x * 1000);
        int wy = (int)(katamuki.y * 1000);
        int wz = (int)(katamuki.z * 1000);

        degxyz[0] = (short)(line_rad_get(0, 0, wx, wy) * 180 / PI);
        degxyz[0] += 180;
        while (degxyz[0] < 0) {
            degxyz[0] += 360;
        }
        degxyz[0] %= 360;
        degxyz[1] = (short)(line_rad_get(0, 0, wx, wz) * 180 / PI);
        degxyz[1] += 180;
        while (degxyz[1] < 0) {
            degxyz[1] = 360;
        }
        degxyz[1] %= 360;
        degxyz[2] = (short)(line_rad_get(0, 0, wz, wy) * 180 / PI);
        degxyz[2] += 180;
        while (degxyz[2] < 0) {
            degxyz[2] += 360;
        }
        degxyz[2] %= 360;
    }

    /// <summary>
    /// Each angle is computed from one pair of scaled axes, (wx, wy), (wx, wz) and (wz, wy), and
    /// mapped into 0 to 359 as in sys_katamuki_deg_calc.
    /// </summary>
    public void sys_katamuki_nor_deg_calc(KATAMUKI katamuki, short[] degxyz) {
        int wx = (int)(katamuki.x * 1000);
        int wy = (int)(katamuki.y * 1000);
        int wz = (int)(katamuki.z * 1000);

        degxyz[0] = (short)(line_rad_get(0, 0, wx, wy) * 180 / PI);
        degxyz[0] += 180;
        while (degxyz[0] < 0) {
            degxyz[0] += 360;
        }
        degxyz[0] %= 360;
        degxyz[1] = (short)(line_rad_get(0, 0, wx, wz) * 180 / PI);
        degxyz[1] += 180;
        while (degxyz[1] < 0) {
            degxyz[1] += 360;
        }
        degxyz[1] %= 360;
        degxyz[2] = (short)(line_rad_get(0, 0, wz, wy) * 180 / PI);
        degxyz[2] += 180;
        while (degxyz[2] < 0) {
            degxyz[2] += 360;
        }
        degxyz[2] %= 360;
    }

    /// <summary>
    /// Returns the signed shortest turn from sdeg to ddeg for angles in the range 0 to 359. For
    /// example, 350 to 10 gives 20, and 10 to 350 gives -20. When both directions are equal the
    /// positive value is returned, so 0 to 180 gives 180, and equal angles give 0.
    /// </summary>
    public int deg_ofs_calc(int sdeg, int ddeg) {
        int w0;
        int w1;
        if (sdeg > ddeg) {
            w0 = sdeg - ddeg;
            w1 = 360 - sdeg + ddeg;
            if (w0 < w1) {
                return -w0;
            } else {
                return w1;
            }
        } else {
            w0 = sdeg + (360 - ddeg);
            w1 = ddeg - sdeg;
            if (w0 < w1) {
                return -w0;
            } else {
                return w1;
            }
        }
    }

    /// <summary>
    /// Same comparison as deg_ofs_calc, but returns the size of the shorter turn. For example, 350
    /// to 10 and 10 to 350 both give 20.
    /// </summary>
    public int abs_deg_ofs_calc(int sdeg, int ddeg) {
        int w0;
        int w1;
        if (sdeg > ddeg) {
            w0 = sdeg - ddeg;
            w1 = 360 - sdeg + ddeg;
            if (w0 < w1) {
                if (w0 < 0) {
                    return -w0;
                } else {
                    return w0;
                }
            } else {
                if (w1 < 0) {
                    return -w1;
                } else {
                    return w1;
                }
            }
        } else {
            w0 = sdeg + (360 - ddeg);
            w1 = ddeg - sdeg;
            if (w0 < w1) {
                if (w0 < 0) {
                    return -w0;
                } else {
                    return w0;
                }
            } else {
                if (w1 < 0) {
                    return -w1;
                } else {
                    return w1;
                }
            }
        }
    }

    /// <summary>
    /// Puts the tilt reading back into its waiting state: no sensor data, the 9999 marker and a
    /// wait of 10.
    /// </summary>
    public void sys_katamuki_deg_init() {
        sensor_data_in = 0;
        _sys_katamuki.x = 9999;
        _sys_katamuki.init_wait = 10;
    }

    /// <summary>
    /// Returns 1 while init_wait is above zero and 0 once it has run down.
    /// </summary>
    public int sys_katamui_sensor_init_chk() {
        if (_sys_katamuki.init_wait > 0) {
            return 1;
        }
        return 0;
    }

    /// <summary>
    /// Returns 1 only when all three angles fall in their bands. degx must be within 90 of 0,
    /// wrapping around 360. degy must be at most KEY_DIR_SC_UP or at least 295. degz must be from
    /// KEY_DIR_17 to 70.
    /// </summary>
    public int chk_sensor_deg(int degx, int degy, int degz) {
        if ((degx <= 90 || degx >= 270) &&
            (degy <= KEY_DIR_SC_UP || degy >= 295) &&
            (degz >= KEY_DIR_17 && degz <= 70)) {
            return 1;
        }
        return 0;
    }
}
