/*
 * Advances a script that mixes message text and bytecode by one step per call. When a message
 * pointer is set or a wait is pending, it reads bytes from scr_data into the page lines scr_msg
 * and the matching a_msg builders, and acts on control sequences embedded in the text. In mode 0
 * it then handles soft keys and the state held in scr_msg_wait: 2 runs a choice prompt, 3 waits
 * for effects and moving characters, 4 closes a page without input, 5 waits on an external flag,
 * and any other value advances on input. When no message is open, it interprets opcodes from
 * scr_idx through get_scr_code until one opens a message or asks to stop. Nearly all state lives
 * on app and is shared with the helper methods called here, so the order of these steps within a
 * frame matters.
 */
using System.Linq;
using System.Text;
using UnityEngine;





public partial class gameSystem  {


    /// <summary>
    /// Returns 1 when the message branch ran or a soft-key early return fired, and 0 when only
    /// bytecode ran, even if that bytecode opened a message. The mode argument controls pacing.
    /// Mode 1 removes the speed and wait terms from the inner read loop's condition. Mode 0 reads
    /// one byte per call unless scr_msg_spd is zero and no wait or wait counter is pending.
    /// Soft-key handling and the scr_msg_wait dispatch below run only in mode 0.
    /// </summary>
    private int RunScriptStep(gameSystem.GameLib app, int mode)
    {
        int result = 0;
        int code;
        int nextCode;
        int speedCode;
        int lineCount;
        int i;
        int endFlg;
        int nameFlg;
        int nameNo;
        int nameMax;
        int nameLen;
        int jumpOnly;
        int noText;
        int hasCode;
        int msgActive;
        int topMsgState;
        // Set by a command byte followed by a byte in the KEY_DIR_ASTER..57 range. The next
        // line-end byte then erases the current line instead of moving to the next one. The flag
        // is initialised once per call and is cleared after each line-end byte.
        int keepLine = 0;
        int again;
        int addCount;
        int startIdx;
        // Shared scratch builder used for concatenation. Each use empties it afterwards, so the
        // next user always starts from an empty buffer.
        StringBuilder sb = new StringBuilder();
        string str;
        bool decided;
        int keySelected;
        int button;
        int stop;
        int op;
        int arg1;
        int arg2;
        int arg3;
        int arg4;
        int arg5;
        int tblAddr;
        int idxAddr;
        int idx;
        int actionId;
        int makeBase;
        int actionIdx;
        int value;
        int workIdx;
        int valid;
        int kind;
        int num;
        int count;
        int gold;
        int itemId;
        int itemNum;
        int itemIdx;
        int itemCnt;

        // The text reader runs while a message is being read or a wait left by an earlier frame is
        // still pending. Only when neither holds does the bytecode interpreter in the else branch
        // run.
        if (app.scr_msg_idx != -1 || app.scr_msg_wait != 0)
        {
            // The outer loop repeats only when a pass ends with scr_msg_wait 6, a page that held
            // nothing but jump commands. In that case the next message is loaded and read within
            // the same call, so an empty page is never shown for a frame.
            do
            {
                // Per-pass summary flags. jumpOnly stays 1 while every inline command starts with
                // byte 106. noText stays 1 until a visible character is appended. hasCode becomes
                // 1 at the first inline command. msgActive records that a byte was consumed. The
                // page-end commands combine these flags to choose between waiting for a key and
                // advancing on their own.
                jumpOnly = 1;
                noText = 1;
                hasCode = 0;
                msgActive = 0;
                // topMsgState is 1 when this pass switched on top-message mode, and 2 once the
                // pass has merged or rewound for it. While it is 2, or while top_msg_flg is 2,
                // nothing more is appended to scr_msg.
                topMsgState = 0;
                do
                {
                    if (app.scr_msg_idx != -1)
                    {
                        // Masking with 255 keeps the byte in 0..255, so the comparisons with 255
                        // and with the lead-byte ranges below do not depend on the sign of the
                        // element type.
                        code = app.scr_data[app.scr_msg_idx] & 255;
                        // A 255 followed by a byte of 252 or more ends the message text. The
                        // pointer is kept in scr_msg_idx_mem and cleared, which also ends the
                        // inner loop. Wait 1, which waits for a key, is requested unless
                        // old_scr_msg_wait shows the previous page already ended without input.
                        if (code == 255 && (app.scr_data[app.scr_msg_idx + 1] & 255) >= 252)
                        {
                            if (app.old_scr_msg_wait == 0)
                            {
                                app.scr_msg_wait = 1;
                            }
                            app.scr_msg_idx_mem = app.scr_msg_idx;
                            app.scr_msg_idx = -1;
                        }
                        // While any wait is pending no byte is consumed and the pointer stays put.
                        // Reading resumes on a later frame, after the dispatch below has cleared
                        // the wait.
                        if (app.scr_msg_idx != -1 && app.scr_msg_wait == 0)
                        {
                            msgActive = 1;
                            // scr_msg_wait_cnt is loaded by the pause command and counted down
                            // once per byte read. While it is non-zero, the mode 0 loop condition
                            // stops after a single byte, which slows the text for that many bytes.
                            if (app.scr_msg_wait_cnt != 0)
                            {
                                app.scr_msg_wait_cnt--;
                            }
                            if (code == 0)
                            {
                                if (app.old_scr_msg_wait == 0)
                                {
                                    if (app.scr_msg_line < 3)
                                    {
                                        if (keepLine == 0)
                                        {
                                            app.scr_msg_line++;
                                        }
                                        else
                                        {
                                            app.scr_msg[app.scr_msg_line] = string.Empty;
                                            app.a_msg[app.scr_msg_line].Length = 0;
                                            if (app.scr_msg_line == 0)
                                            {
                                                noText = 1;
                                                hasCode = 0;
                                                msgActive = 0;
                                                jumpOnly = 1;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        app.scr_msg_wait = 1;
                                    }
                                }
                                app.scr_msg_idx++;
                                keepLine = 0;
                            }
                            else
                            {
                                // str collects what will be appended to scr_msg, and addCount is
                                // how many characters that adds to the typing counters. Inline
                                // commands leave addCount at 0, so they never delay the reveal.
                                // startIdx lets top-message handling rewind and re-read this byte.
                                str = string.Empty;
                                addCount = 0;
                                startIdx = app.scr_msg_idx;
                                app.scr_msg_idx++;
                                nextCode = app.scr_data[app.scr_msg_idx] & 255;
                                // Bytes 128–159 and 224 and above are Shift-JIS lead bytes. The
                                // pair is converted as one character and the pointer moves past
                                // both bytes. The character is also appended to a_msg and clears
                                // msg_null_flg.
                                if (code >= 128 && (code < 160 || code >= 224))
                                {
                                    str = sjis_to_unicode(app.scr_data, app.scr_msg_idx - 1, 2);
                                    app.scr_msg_idx++;
                                    noText = 0;
                                    app.msg_null_flg = 0;
                                    addCount = 1;
                                    app.a_msg[app.scr_msg_line].Append(str);
                                }
                                else if (code == 92)
                                {
                                    // The byte after this introducer selects a command. Each
                                    // branch moves scr_msg_idx past its own argument bytes. Only
                                    // the introducer itself was already skipped at the increment
                                    // above.
                                    if (nextCode == 71)
                                    {
                                        // Wait 5 hands control to the wait 5 branch in the
                                        // dispatch. That branch resumes only when scr_hensu[246]
                                        // becomes 1.
                                        msg_game_set(app);
                                        app.scr_msg_wait = 5;
                                    }
                                    else if (nextCode == 80)
                                    {
                                        // Appends the marker "%@" to the line and counts it in
                                        // sel_cnt. It also widens rnd_line_sta..rnd_line_end to
                                        // cover the current line, so a later shuffle command knows
                                        // which lines hold choices.
                                        str = "%@";
                                        app.scr_msg_idx++;
                                        app.sel_cnt++;
                                        if (app.rnd_line_sta > app.scr_msg_line)
                                        {
                                            app.rnd_line_sta = app.scr_msg_line;
                                        }
                                        if (app.rnd_line_end < app.scr_msg_line)
                                        {
                                            app.rnd_line_end = app.scr_msg_line;
                                        }
                                    }
                                    else if (nextCode == 85)
                                    {
                                        // Opens a choice prompt. An optional following byte in the
                                        // KEY_DIR_ASTER..57 range gives an offset, and uin_sindo
                                        // is that offset plus one, or 1 when there is none. For
                                        // example, KEY_DIR_ASTER+2 gives 3. Later the answer is
                                        // looked up with the key 4000 + sel_idx + (uin_sindo − 1)
                                        // × 10, so with uin_sindo 3 and choice 1 the key is 4021.
                                        speedCode = app.scr_data[app.scr_msg_idx + 1] & 255;
                                        app.uin_sindo = 0;
                                        if (speedCode >= KEY_DIR_ASTER && speedCode <= 57)
                                        {
                                            app.uin_sindo = (short)(speedCode - KEY_DIR_ASTER);
                                            app.scr_msg_idx++;
                                        }
                                        app.uin_sindo++;
                                        app.scr_msg_wait = 2;
                                        app.scr_msg_idx++;
                                        app.not_flip_cnt = 1;
                                        if (app.shop_sel_wait != 0)
                                        {
                                            app.not_flip_cnt = app.shop_sel_wait;
                                        }
                                    }
                                    else if (nextCode == 67)
                                    {
                                        // Reads one character as an integer into can_idx, the
                                        // choice taken when the menu button is used in the prompt.
                                        // int.Parse throws if that character is not a digit.
                                        app.can_idx = int.Parse(sjis_to_unicode(app.scr_data, app.scr_msg_idx + 1, 1));
                                        app.scr_msg_idx += 2;
                                    }
                                    else if (nextCode == 82)
                                    {
                                        // Shuffles the choice lines. Lines
                                        // rnd_line_sta..rnd_line_end are copied to rnd_msg_tmp,
                                        // and a row of rnd_sel_tbl is picked: 0–1 for two lines,
                                        // 0–7 otherwise. Line rnd_line_sta+i then receives the
                                        // temporary line given by entry i of that row. rnd_idx is
                                        // kept so the selection code can map the on-screen
                                        // position back through the same row.
                                        lineCount = app.rnd_line_end - app.rnd_line_sta + 1;
                                        for (i = 0; i < lineCount; i++)
                                        {
                                            app.rnd_msg_tmp[i] = app.scr_msg[app.rnd_line_sta + i];
                                        }
                                        if (lineCount == 2)
                                        {
                                            app.rnd_idx = NextRandom(app) & 1;
                                        }
                                        else
                                        {
                                            app.rnd_idx = NextRandom(app) & 7;
                                        }
                                        for (i = 0; i < lineCount; i++)
                                        {
                                            app.scr_msg[app.rnd_line_sta + i] = app.rnd_msg_tmp[rnd_sel_tbl[app.rnd_idx][i]];
                                        }
                                        app.scr_msg_idx++;
                                    }
                                    else if (nextCode == 84)
                                    {
                                        app.kaiwa_sel_flg = 1;
                                        app.kaiwa_time = 0;
                                        // Starts a timed choice. Three characters are parsed,
                                        // divided by 10, and capped at KEY_DIR_17, so "120" gives
                                        // 12. kaiwa_time restarts at 0, and the prompt accepts the
                                        // current choice once kaiwa_time reaches 270.
                                        app.kaiwa_time_add = (sbyte)int.Parse(sjis_to_unicode(app.scr_data, app.scr_msg_idx + 1, 3));
                                        app.kaiwa_time_add /= 10;
                                        if (app.kaiwa_time_add > KEY_DIR_17)
                                        {
                                            app.kaiwa_time_add = KEY_DIR_17;
                                        }
                                        app.scr_msg_idx += 4;
                                    }
                                    else if (nextCode == 83)
                                    {
                                        // Preselects the choice from one digit and zeroes column 2
                                        // of that choice's uin_posi entry.
                                        app.sel_idx = (sbyte)int.Parse(sjis_to_unicode(app.scr_data, app.scr_msg_idx + 1, 1));
                                        app.scr_msg_idx += 2;
                                        app.uin_posi[(int)app.sel_idx][2] = 0;
                                    }
                                    else if (nextCode == 75 || nextCode == 78)
                                    {
                                        // Page-break commands; byte 78 also sets mov_next_chk,
                                        // which the wait 3 branch turns into mov_next_flg. Outside
                                        // top-message mode, the page waits for a key (wait 1). If
                                        // the page had commands but no text, it closes by itself
                                        // (wait 4). If every command was also a jump, wait 6 makes
                                        // the outer loop load the next message at once.
                                        if (nextCode == 78)
                                        {
                                            app.mov_next_chk = true;
                                        }
                                        app.scr_msg_idx++;
                                        if (app.top_msg_flg == 0)
                                        {
                                            app.scr_msg_wait = 1;
                                            if (noText != 0 && hasCode != 0)
                                            {
                                                app.scr_msg_wait = 4;
                                                if (jumpOnly == 1)
                                                {
                                                    app.scr_msg_wait = 6;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            ws_clear(sb);

                                            del_msg_com(app, app.scr_msg[app.scr_msg_line]);
                                            del_msg_str(app, sb, app.scr_msg[app.scr_msg_line]);
                                            app.scr_msg[app.scr_msg_line] = sb.ToString();

                                            sb.Length = 0;
                                            if (app.scr_msg_line > 0)
                                            {
                                                app.scr_msg[app.scr_msg_line - 1] += app.scr_msg[app.scr_msg_line];

                                                app.scr_msg[app.scr_msg_line] = string.Empty;
                                                app.scr_msg_line = 0;
                                            }
                                            app.top_msg_flg = 2;
                                            topMsgState = 0;
                                        }
                                    }
                                    else if (nextCode == 87)
                                    {
                                        // Pause: waits for a key, and keeps the next KEY_DIR_17
                                        // bytes at one per frame through scr_msg_wait_cnt.
                                        app.scr_msg_wait_cnt = KEY_DIR_17;
                                        app.scr_msg_wait = 1;
                                        app.scr_msg_idx++;
                                    }
                                    else if (nextCode == 77)
                                    {
                                        // Sets uin_cnt_max from one digit, parsed with int.Parse.
                                        app.uin_cnt_max = (sbyte)int.Parse(sjis_to_unicode(app.scr_data, app.scr_msg_idx + 1, 1));
                                        app.scr_msg_idx += 2;
                                    }
                                    else if (nextCode == 69)
                                    {
                                        // Explicit end of text. It behaves like the 255 end marker
                                        // above, but a page that had commands and no visible text
                                        // closes with wait 4 instead of waiting for a key.
                                        app.scr_msg_idx_mem = app.scr_msg_idx;
                                        app.scr_msg_idx = -1;
                                        if (app.old_scr_msg_wait == 0)
                                        {
                                            app.scr_msg_wait = 1;
                                        }
                                        if (noText != 0 && hasCode != 0)
                                        {
                                            app.scr_msg_wait = 4;
                                        }
                                    }
                                    else if (nextCode >= KEY_DIR_ASTER && nextCode <= 57)
                                    {
                                        // Only the introducer byte has been consumed here. The
                                        // range byte that follows is read as the next byte in a
                                        // later iteration.
                                        keepLine = 1;
                                    }
                                }
                                else
                                {
                                    // Single-byte path. A KEY_DIR_24 byte opens an inline command
                                    // that runs up to the next KEY_DIR_24, or up to a 0 or 255.
                                    // The closing KEY_DIR_24 is consumed, but a 0 or 255 is left
                                    // for the main loop to handle. The command text, including its
                                    // opening character, ends up in str and is appended to scr_msg
                                    // without adding to the typing counters.
                                    str = sjis_to_unicode(app.scr_data, app.scr_msg_idx - 1, 1);
                                    if (code == KEY_DIR_24)
                                    {
                                        endFlg = 0;
                                        nameFlg = 0;
                                        code = app.scr_data[app.scr_msg_idx] & 255;
                                        hasCode = 1;
                                        // Any command whose first character is not byte 106 makes
                                        // the page more than a jump.
                                        if (code != 106)
                                        {
                                            jumpOnly = 0;
                                        }
                                        // Byte 110 starts a name substitution. Byte 84 switches on
                                        // top-message mode, and that is recorded in topMsgState 1
                                        // so this same pass is not rewound at the check below.
                                        if (code == 110)
                                        {
                                            nameFlg = 1;
                                        }
                                        else if (code == 84)
                                        {
                                            app.top_msg_flg = 1;
                                            topMsgState = 1;
                                        }
                                        do
                                        {
                                            code = app.scr_data[app.scr_msg_idx] & 255;
                                            if (code == 0 || code == 255)
                                            {
                                                endFlg = 1;
                                            }
                                            else
                                            {
                                                if (code != KEY_DIR_24)
                                                {
                                                    sb.Append(str);
                                                    sb.Append(sjis_to_unicode(app.scr_data, app.scr_msg_idx, 1));
                                                    str = sb.ToString();
                                                    sb.Length = 0;
                                                }
                                                else
                                                {
                                                    endFlg = 1;
                                                }
                                                app.scr_msg_idx++;
                                            }
                                        }
                                        while (endFlg == 0);
                                        if (nameFlg != 0)
                                        {
                                            // Position 0 holds the opener and position 1 the
                                            // command letter. Positions 2 and 3 are single digits:
                                            // the name number and the maximum length. Name numbers
                                            // 4 and 5 are computed values. Any other number takes
                                            // an entry from the player name table, cut to at most
                                            // nameMax characters, so a 6-character name with
                                            // nameMax 4 gives its first 4 characters.
                                            nameNo = int.Parse(str.Substring(2, 1));
                                            nameMax = int.Parse(str.Substring(3, 1));
                                            // Name 4 is chosen in priority order. If scr_flg[157]
                                            // is set, it is the long value read by slong_get at
                                            // scr_hensu index 433. Otherwise, if scr_flg[158] is
                                            // set, it is btl_total_dam. Otherwise it is a group
                                            // name from the table for the current language, at
                                            // index scr_hensu[KEY_DIR_5] × 4 +
                                            // scr_hensu[KEY_DIR_15].
                                            if (nameNo == 4)
                                            {
                                                if (app.scr_flg[157] != 0)
                                                {
                                                    str = string.Format("{0}", slong_get(app, app.scr_hensu, 433));
                                                }
                                                else if (app.scr_flg[158] != 0)
                                                {
                                                    str = string.Format("{0}", app.btl_total_dam);
                                                }
                                                else if (japan)
                                                {
                                                    str = tougijyou_emy_grp_name[app.scr_hensu[KEY_DIR_5] * 4 + app.scr_hensu[KEY_DIR_15]];
                                                }
                                                else
                                                {
                                                    str = e_tougijyou_emy_grp_name[app.scr_hensu[KEY_DIR_5] * 4 + app.scr_hensu[KEY_DIR_15]];
                                                }
                                            }
                                            else if (nameNo == 5)
                                            {
                                                // Name 5 reports a find. scr_hensu[428] is −1 for
                                                // nothing. Item 274 gives scr_hensu[442] points only
                                                // when sys_save[KEY_DIR_6] is set, and reads as
                                                // empty otherwise. Any other item shows its name
                                                // with the count in scr_hensu[442]. The "%C9"
                                                // sequence is kept in the text exactly as written.
                                                if (app.scr_hensu[428] == -1)
                                                {
                                                    if (japan)
                                                    {
                                                        str = "からっぽだった･･";
                                                    }
                                                    else
                                                    {
                                                        str = "It was empty...";
                                                    }
                                                }
                                                else if (app.scr_hensu[428] == 274)
                                                {
                                                    if (app.sys_save[KEY_DIR_6] != 0)
                                                    {
                                                        if (japan)
                                                        {
                                                            str = string.Format("KRP%C9を{0}ポイント 手に入れた!", app.scr_hensu[442]);
                                                        }
                                                        else
                                                        {
                                                            str = string.Format("Received %C9{0} Norverio Points!", app.scr_hensu[442]);
                                                        }
                                                    }
                                                    else if (japan)
                                                    {
                                                        str = "からっぽだった･･";
                                                    }
                                                    else
                                                    {
                                                        str = "It was empty...";
                                                    }
                                                }
                                                else if (japan)
                                                {
                                                    str = string.Format("{0}%C9を{1}個 手に入れた!", item_nam_tbl[(int)app.scr_hensu[428]], app.scr_hensu[442]);
                                                }
                                                else
                                                {
                                                    str = string.Format("{0} %C9x {1}", e_item_nam_tbl[(int)app.scr_hensu[428]], app.scr_hensu[442]);
                                                }
                                            }
                                            else
                                            {
                                                if (japan)
                                                {
                                                    nameLen = ply_name_tbl[nameNo].Length;
                                                }
                                                else
                                                {
                                                    nameLen = e_ply_name_tbl[nameNo].Length;
                                                }
                                                if (nameMax > nameLen)
                                                {
                                                    nameMax = nameLen;
                                                }
                                                if (japan)
                                                {
                                                    str = ply_name_tbl[nameNo].Substring(0, nameMax);
                                                }
                                                else
                                                {
                                                    str = e_ply_name_tbl[nameNo].Substring(0, nameMax);
                                                }
                                            }
                                            // The substituted text counts by its length, so it is
                                            // revealed like ordinary typed characters.
                                            addCount = str.Length;
                                            app.a_msg[app.scr_msg_line].Append(str);
                                        }
                                    }
                                    else
                                    {
                                        noText = 0;
                                        app.msg_null_flg = 0;
                                        addCount = 1;
                                        app.a_msg[app.scr_msg_line].Append(str);
                                    }
                                    // When top-message mode is on and this pass did not start it,
                                    // this byte is not kept. The mode is switched off, the page
                                    // closes through wait 4, and the pointer returns to startIdx.
                                    // The same byte is then read again as the first byte after the
                                    // page change.
                                    if (app.top_msg_flg != 0 && topMsgState == 0)
                                    {
                                        app.top_msg_flg = 0;
                                        app.scr_msg_wait = 4;
                                        topMsgState = 2;
                                        app.scr_msg_idx = startIdx;
                                    }
                                }
                                // Any non-zero byte clears old_scr_msg_wait. Only a line end that
                                // comes straight after an auto-closed page is swallowed.
                                app.old_scr_msg_wait = 0;
                                // Each appended character adds 1 to its line's count and 10 to
                                // scr_msg_cnt_max, so the reveal counter runs in tenths of a
                                // character. For example, five characters raise the maximum by 50.
                                // Appending stops once the line index passes 3 or a top-message
                                // merge or rewind has happened.
                                if (app.top_msg_flg != 2 && topMsgState != 2 && app.scr_msg_line < 3)
                                {
                                    sb.Append(app.scr_msg[app.scr_msg_line]);
                                    sb.Append(str);
                                    app.scr_msg[app.scr_msg_line] = sb.ToString();

                                    sb.Length = 0;
                                    app.scr_msg_cnt[app.scr_msg_line] += addCount;
                                    app.scr_msg_cnt_max += addCount * 10;
                                }
                            }
                        }
                    }
                }
                while (app.scr_msg_idx != -1 && (mode == 1 || (app.scr_msg_spd == 0 && app.scr_msg_wait == 0 && app.scr_msg_wait_cnt == 0)));

                // Wait 6 is consumed here. scr_msg_code_set and next_msg_set load the following
                // message, and the read starts again.
                again = 0;
                if (app.scr_msg_wait == 6)
                {
                    scr_msg_code_set(app);

                    next_msg_set(app, 0);
                    again = 1;
                }
            }
            while (again != 0);
            // Soft-key labels are cleared every frame unless the page is waiting on state 5. The
            // mode 0 code below sets them again.
            if (app.scr_msg_wait != 5)
            {
                app.sftKeyChg = 0;
                app.sftKeyChg2 = 0;
            }
            // The message flags are copied into the draw bits. While an effect with state 1–3 in
            // its low seven bits is drawing, or more effects are requested than tefe_lock_cnt
            // allows, the bits in mask 520 are removed unless mov_next_flg is set.
            app.cptDrw |= app.msgFlg;
            if ((app.efe_draw_flg & 127) == 2 || (app.efe_draw_flg & 127) == 3 || (app.efe_draw_flg & 127) == 1 || effect_req_cnt > app.tefe_lock_cnt)
            {
                if (!app.mov_next_flg)
                {
                    app.cptDrw &= ~520;
                }
            }
            if (mode == 0)
            {
                // The skip soft key is offered only when scr_flg[180], mes_worp_flg,
                // scr_hensu[246] and scr_flg[156] are all zero.
                app.map_rewrite_flg = 1;
                if (app.scr_flg[180] == 0 && app.mes_worp_flg == 0 && app.scr_hensu[246] == 0 && app.scr_flg[156] == 0)
                {
                    app.sftKeyChg = KEY_DIR_24;
                    if ((app.joyTrg & _KEY_DIR_SOFT1) != 0)
                    {
                        // Skipping drops the current message and sets scr_flg[156] to 2, which
                        // hides this key afterwards. It clears character movement and loads the
                        // next message. Column 6 of the first KEY_DIR_17 top-message rows is
                        // capped at 2, and any row with a positive column 5 gets 9999 in column 0
                        // and empty text. Returning here skips the rest of the frame's wait
                        // handling.
                        snd_req_sub(app, KEY_DIR_4, 1);
                        app.scr_flg[156] = 2;
                        app.old_scr_msg_wait = 0;
                        app.scr_msg_wait = 1;
                        app.scr_msg_idx = -1;
                        app.move_chr_cnt = 0;
                        app.move_act_flg = 0;
                        next_msg_set(app, 1);
                        for (i = 0; i < KEY_DIR_17; i++)
                        {
                            if (app.top_msg_tbl[i][6] > 2)
                            {
                                app.top_msg_tbl[i][6] = 2;
                            }
                            if (app.top_msg_tbl[i][5] > 0)
                            {
                                app.top_msg_tbl[i][0] = 9999;
                                app.top_msg[i] = string.Empty;
                            }
                        }
                        return 1;
                    }
                }
                // The second soft-key row is offered only outside shop and menu states. That rules
                // out scr_flg[177] set, scr_hensu[247] equal to 3, 5, 6, 7, 8 or 9, scr_hensu[537]
                // non-zero, and the shop message flag.
                if (app.scr_flg[177] == 0 && app.scr_hensu[247] != 5 && app.scr_hensu[247] != 9 && app.scr_hensu[537] == 0 && app.scr_msg_shop_msg_flg == 0 && app.scr_hensu[247] != 7 && app.scr_hensu[247] != 8 && app.scr_hensu[247] != 6 && app.scr_hensu[247] != 3)
                {
                    // The label of the first key follows the auto flags when scr_hensu[667] is
                    // set. It is empty when scr_flg[112] is set, KEY_DIR_3 when scr_flg[110] is
                    // on, and KEY_DIR_ANA_ALL otherwise.
                    if (app.scr_hensu[667] != 0 && app.scr_flg[KEY_DIR_ALL] == 0 && app.scr_msg_shop_msg_flg == 0)
                    {
                        if (app.scr_flg[112] != 0)
                        {
                            app.sftKeyChg = 0;
                        }
                        else if (app.scr_flg[110] != 0)
                        {
                            app.sftKeyChg = KEY_DIR_3;
                        }
                        else
                        {
                            app.sftKeyChg = KEY_DIR_ANA_ALL;
                        }
                    }
                    app.sftKeyChg2 = KEY_DIR_25;
                    // Trigger bit 512 plays the sound, adds bit 2097152 to the draw flags, and
                    // ends the frame early.
                    if ((app.joyTrg & 512) != 0)
                    {
                        snd_req_sub(app, KEY_DIR_4, 1);
                        app.sftKeyChg2 = 0;
                        app.cptDrw |= 2097152;
                        return 1;
                    }
                    if ((app.joyTrg & _KEY_DIR_SOFT1) != 0 && app.scr_hensu[667] != 0)
                    {
                        snd_req_sub(app, KEY_DIR_4, 1);
                        // Toggles scr_flg[110] between 0 and 1. While it is 1, the advance test
                        // below moves on without a select press, which works as an auto-advance
                        // mode.
                        app.scr_flg[110] = (sbyte)((app.scr_flg[110] + 1) & 1);
                    }
                }
                if (app.scr_msg_wait == 2)
                {
                    // uin_cnt is filled elsewhere with two entries per choice, so the number of
                    // choices is uin_cnt / 2. The prompt is handled only in frames where that
                    // count is positive, and it is reset at the end of each frame. The page types
                    // at the message speed until its first choice is drawn, which registers it.
                    app.scr_msg_put_cnt = System.Math.Min(app.scr_msg_put_cnt + app.scr_msg_cnt_add, app.scr_msg_cnt_max);
                    if (app.uin_cnt > 0)
                    {
                        decided = false;
                        keySelected = 0;
                        // With this menu bit set, the button answers at once. It picks can_idx
                        // when one was given. Otherwise it picks choice sel_cnt/2 − 1 when sel_cnt
                        // is at least 4, so sel_cnt 6 gives 2, and choice 0 otherwise.
                        if ((app.mnuFlg & KEY_DIR_3) != 0)
                        {
                            button = SYS_KEY_BUTTON_ON;
                            app.sftKeyChg = 3;
                            if ((app.joyTrg & button) != 0)
                            {
                                if (app.can_idx == -1)
                                {
                                    if (app.sel_cnt >= 4)
                                    {
                                        app.sel_idx = (short)(app.sel_cnt / 2 - 1);
                                    }
                                    else
                                    {
                                        app.sel_idx = 0;
                                    }
                                }
                                else
                                {
                                    app.sel_idx = (short)app.can_idx;
                                }
                                decided = true;
                            }
                        }
                        else if (app.scr_hensu[3] == KEY_DIR_10 || app.scr_hensu[3] == KEY_DIR_11 || app.scr_hensu[3] == KEY_DIR_12 || app.scr_hensu[3] == KEY_DIR_18 || app.scr_hensu[3] == KEY_DIR_19 || app.scr_hensu[3] == KEY_DIR_17 || app.scr_hensu[3] == KEY_DIR_23)
                        {
                            button = SYS_KEY_BUTTON_ON;
                            app.sftKeyChg = 3;
                            if ((app.joyTrg & button) != 0)
                            {
                                if (app.scr_hensu[3] == KEY_DIR_17)
                                {
                                    app.sel_idx = 1;
                                }
                                else
                                {
                                    app.sel_idx = 2;
                                }
                                decided = true;
                            }
                        }
                        else if (app.scr_hensu[3] == 4 && app.scr_flg[KEY_DIR_ALL] != 0)
                        {
                            app.sftKeyChg = 3;
                            if ((app.joyTrg & _KEY_DIR_SOFT1) != 0)
                            {
                                app.sel_idx = 9;
                                decided = true;
                            }
                        }
                        // A direct-choice key counts only when none of the joyCnt bits in 1225 are
                        // held. The pressed bits in 58720256 are turned into a choice index by
                        // get_sc_key_idx.
                        if ((app.joyCnt & 1225) == 0 && !decided && (app.joyTrg & 58720256) != 0)
                        {
                            app.sel_idx = (short)get_sc_key_idx(app.joyTrg & 58720256);
                            keySelected = 1;
                        }
                        // An answer is accepted when a button decided it, a direct key chose it,
                        // select was pressed, or the timed choice reached 270.
                        if (decided || keySelected != 0 || (app.joyTrg & _KEY_DIR_SELECT) != 0 || (app.kaiwa_sel_flg != 0 && app.kaiwa_time >= 270))
                        {
                            snd_req_sub(app, KEY_DIR_4, 1);
                            app.scr_msg_wait = 0;
                            // Cursor and direct-key answers refer to the on-screen order, so they
                            // go back through the shuffle row to the script's own order.
                            // Button-decided answers already use script numbering and skip this
                            // step. rnd_idx −1 means no shuffle took place.
                            if (!decided && app.rnd_idx != -1)
                            {
                                app.sel_idx = (short)rnd_sel_tbl[app.rnd_idx][(int)app.sel_idx];
                            }
                            app.scr_hensu[4] = app.sel_idx;
                            // scr_hensu[4] keeps the answer, and the reply text is looked up from
                            // the current pointer with the key described at the prompt command.
                            // Every per-message side-effect flag is then cleared, so nothing from
                            // the prompt page carries into the reply.
                            app.scr_msg_idx = chk_scr_msg(app, app.scr_msg_idx, 4000 + app.sel_idx + (app.uin_sindo - 1) * 10);
                            scr_msg_clr(app);
                            app.scr_snd_req_flg = app.scr_bgm_req_flg = 0;
                            app.mes_medal_flg = 0;
                            app.mes_vib_flg = app.mes_gold_flg = 0;
                            app.mes_flg_bit = app.mes_hen_bit = app.item_set_flg = app.item_clr_flg = app.tefe_set_flg = app.top_msg_set_flg = 0;
                            app.cptDrw &= ~8;
                            if (app.scr_hensu[7] == 0)
                            {
                                app.map_rewrite_flg = 1;
                            }
                            // Redraw is held for 3 frames, or none for prompt type KEY_DIR_20. The
                            // menu bit 64 is removed from both flag sets and the cursor colour
                            // restored. The page goes to history, and scr_select_wait 8 keeps a
                            // held select from also skipping the reply.
                            bup_set(app, 0, 3);
                            app.not_flip_cnt = 3;
                            if (app.scr_hensu[3] == KEY_DIR_20)
                            {
                                app.not_flip_cnt = 0;
                            }
                            if ((app.mnuFlg & USER_KEY_BUTTON_MAX) != 0)
                            {
                                app.mnuFlg &= ~64;
                                app.cptDrw &= ~64;
                                app.cur_col = app.last_cur_col;
                                app.map_rewrite_flg = 1;
                            }
                            msg_rireki_set(app);
                            app.scr_select_wait = 8;
                        }
                        else if (app.scr_msg_shop_msg_flg == 0)
                        {
                            if ((app.joyCnt & 8) != 0)
                            {
                                app.sel_idx++;
                                app.sel_idx %= (short)(app.uin_cnt / 2);
                                snd_req_sub(app, KEY_DIR_3, 1);
                            }
                            else if ((app.joyCnt & 1) != 0)
                            {
                                app.sel_idx--;
                                if (app.sel_idx < 0)
                                {
                                    app.sel_idx += (short)(app.uin_cnt / 2);
                                }
                                snd_req_sub(app, KEY_DIR_3, 1);
                            }
                        }
                        else if ((app.joyCnt & 64) != 0)
                        {
                            app.sel_idx++;
                            app.sel_idx %= (short)(app.uin_cnt / 2);
                            snd_req_sub(app, KEY_DIR_3, 1);
                        }
                        else if ((app.joyCnt & 128) != 0)
                        {
                            app.sel_idx--;
                            if (app.sel_idx < 0)
                            {
                                app.sel_idx += (short)(app.uin_cnt / 2);
                            }
                            snd_req_sub(app, KEY_DIR_3, 1);
                        }
                    }
                    // Reset every frame so a prompt is only handled in frames that registered its
                    // choices again.
                    app.uin_cnt = 0;
                }
                else if (app.scr_msg_wait == 5)
                {
                    // Wait 5 holds until scr_hensu[246] becomes 1. It then clears that flag, loads
                    // the next message, resets the prompt state and hides the box.
                    if (app.scr_hensu[246] == 1)
                    {
                        app.scr_hensu[246] = 0;
                        next_msg_set(app, 0);
                        bup_init(app);
                        app.uin_cnt_max = 0;
                        app.uin_sindo = app.sel_idx = app.uin_cnt = 0;
                        app.map_rewrite_flg = 1;
                        app.cptDrw &= ~8;
                    }
                }
                else if (app.scr_msg_wait == 3)
                {
                    // Wait 3 first runs any drawing effect. Bit 128 marks it finished, so it is
                    // cleared instead. After that, once the effect-request count is within the
                    // lock, it waits for moving characters. A count of 0, or 1 with move_aft_eve
                    // set, allows the next message. A pending mov_next_chk bypasses that wait and
                    // becomes mov_next_flg.
                    if (app.efe_draw_flg != 0)
                    {
                        if ((app.efe_draw_flg & 128) == 0)
                        {
                            disp_efe_ctrl(app);
                        }
                        else
                        {
                            app.efe_draw_flg = 0;
                        }
                    }
                    else if (effect_req_cnt <= app.tefe_lock_cnt)
                    {
                        if (app.move_chr_cnt == 0 || (app.move_aft_eve != -1 && app.move_chr_cnt == 1) || app.mov_next_chk)
                        {
                            if (app.mov_next_chk)
                            {
                                app.mov_next_flg = true;
                                app.mov_next_chk = false;
                            }
                            next_msg_set(app, 0);
                        }
                    }

                    app.cptDrw &= ~app.msgFlg;
                }
                else if (app.scr_msg_wait == 4)
                {
                    // Wait 4 closes a page without input. The box is hidden and old_scr_msg_wait
                    // set, so the next page's leading line end is ignored. The state then moves to
                    // wait 3 so effects and movement finish before the next message.
                    scr_msg_code_set(app);
                    app.cptDrw &= ~app.msgFlg;
                    app.old_scr_msg_wait = 1;
                    scr_msg_clr(app);
                    app.scr_msg_wait = 3;
                    mes_chr_make_chk(app);
                }
                else
                {
                    // Input advances the page only on a pass that read no bytes and while no
                    // effect is active. A held bit in 1649267441664L, with none of the 1225 bits
                    // held, is treated as a held select.
                    if (msgActive == 0 && (app.efe_draw_flg == 0 || (app.efe_draw_flg & 128) != 0) && effect_req_cnt <= app.tefe_lock_cnt)
                    {
                        if ((app.joyCnt & 1225) == 0 && (app.joyCnt & 1649267441664L) != 0)
                        {
                            app.joyCnt |= _KEY_DIR_SELECT;
                        }
                        // For scr_select_wait frames after an answer, a held select cannot
                        // advance. The counter still counts down below.
                        if (app.scr_select_wait == 0 || (app.joyCnt & _KEY_DIR_SELECT) == 0)
                        {
                            // The page advances in three cases. Visible text advances on select or
                            // in auto mode, unless a movement-next is pending. A movement-next
                            // advances once characters stop. An empty page advances once its
                            // effect has finished and needs no key.
                            if ((app.msg_null_flg == 0 && !app.mov_next_flg && ((app.joyCnt & _KEY_DIR_SELECT) != 0 || app.scr_flg[110] != 0))
                                || (app.mov_next_flg && (app.move_chr_cnt == 0 || (app.move_aft_eve != -1 && app.move_chr_cnt == 1)))
                                || (app.msg_null_flg == 1 && (app.efe_draw_flg & 128) != 0 && app.efe_draw_key_wait == 0))
                            {
                                // Auto mode is dropped when scr_flg[112] is set.
                                if (app.scr_flg[110] != 0 && app.scr_flg[112] != 0)
                                {
                                    app.scr_flg[110] = 0;
                                }
                                if ((app.efe_draw_flg & 128) != 0 && app.efe_draw_key_wait == 0)
                                {
                                    app.scr_msg_put_cnt = app.scr_msg_cnt_max;
                                }
                                app.mov_next_flg = false;
                                // The first advance completes the typing, and the next one logs
                                // the page and loads the next message. For example, with
                                // scr_msg_put_cnt at 30 of 80, one press sets it to 80, and the
                                // following press calls next_msg_set.
                                if (app.scr_msg_put_cnt < app.scr_msg_cnt_max)
                                {
                                    app.scr_msg_put_cnt = app.scr_msg_cnt_max;
                                }
                                else
                                {
                                    msg_rireki_set(app);
                                    next_msg_set(app, 1);
                                }
                            }
                            else
                            {
                                // When no advance condition holds, the counter is set to the full
                                // page.
                                app.scr_msg_put_cnt = app.scr_msg_cnt_max;
                            }
                        }
                        if (app.scr_select_wait != 0)
                        {
                            app.scr_select_wait--;
                        }
                    }
                    else
                    {
                        // While bytes are still being read or an effect is active, the reveal
                        // counter is held at the full page. A movement-next page also keeps its
                        // effect running here.
                        app.scr_msg_put_cnt = app.scr_msg_cnt_max;

                        if (app.mov_next_flg && app.efe_draw_flg != 0)
                        {
                            if ((app.efe_draw_flg & 128) == 0)
                            {
                                disp_efe_ctrl(app);
                            }
                            else
                            {
                                app.efe_draw_flg = 0;
                            }
                        }
                    }
                }
            }
            result = 1;
        }
        else
        {
            // Each opcode is read with mode 0 and scr_idx moves past it. Operands are read from
            // scr_idx + 0, 2, 4 and so on, and each opcode then adds its own operand span. The
            // loop ends as soon as an opcode sets a message pointer or asks to stop.
            stop = 0;
            app.uin_sindo = 0;
            do
            {
                op = get_scr_code(app, app.scr_idx++, 0);
                switch (op)
                {
                    // Sets a flag. A non-zero value for flags 230–399 is written only when
                    // flg_eve_sys_set_chk allows that event, while zeros are always written. Flags
                    // 1, KEY_SENSOR_INIT and 58 have side effects: the last two record the facing
                    // of character 0 into KEY_DIR_26 or KEY_DIR_27. Any flag other than KEY_DIR_23
                    // sets chrMakChk for the end opcode.
                    case 23:
                        arg1 = get_scr_code(app, app.scr_idx, 1);
                        arg2 = get_scr_code(app, app.scr_idx + 2, 1);
                        if (arg2 == 0 || arg1 < 230 || arg1 >= 400 || flg_eve_sys_set_chk(app, arg1 - 230))
                        {
                            app.scr_flg[arg1] = (sbyte)arg2;
                        }
                        if (arg1 == 1)
                        {
                            app.gchr_image_num[app.eve_chr_num] = KEY_DIR_23;
                        }
                        else if (arg1 == KEY_SENSOR_INIT && arg2 == 1 && app.scr_flg[KEY_DIR_24] == 1)
                        {
                            app.scr_flg[KEY_DIR_26] = app.gchr_muki[0];
                        }
                        else if (arg1 == 58 && arg2 == 1 && app.scr_flg[KEY_DIR_24] == 2)
                        {
                            app.scr_flg[KEY_DIR_27] = app.gchr_muki[0];
                        }
                        app.scr_idx += 4;
                        if (arg1 != KEY_DIR_23)
                        {
                            app.chrMakChk = true;
                        }
                        break;
                    // Sets a variable. For KEY_DIR_MOVE, value 3 becomes a random number from 0 to
                    // scr_hensu[555], so 4 gives 0–4. Value 14 becomes 30000 + makParDat[0], value
                    // 2 is kept, and any other value becomes 0.
                    case 24:
                        arg1 = get_scr_code(app, app.scr_idx, 1);
                        arg2 = get_scr_code(app, app.scr_idx + 2, 1);
                        if (arg1 == KEY_DIR_MOVE && arg2 != 2)
                        {
                            if (arg2 == 3)
                            {
                                arg2 = NextRandom(app) % (app.scr_hensu[555] + 1);
                            }
                            else if (arg2 == 14)
                            {
                                arg2 = 30000 + app.makParDat[0];
                            }
                            else
                            {
                                arg2 = 0;
                            }
                        }
                        app.scr_hensu[arg1] = (short)arg2;
                        // Writing variable 248 runs an event check. Value 0 stores 9999 in
                        // variable 245, checks it, and sets flag 230 + map_msg_eve when that is
                        // below 901 and the event is allowed. Value 1 runs the full check, and
                        // value 2 re-checks variable 245.
                        if (arg1 == 248)
                        {
                            if (arg2 == 0)
                            {
                                arg3 = 9999;
                                app.scr_hensu[245] = (short)arg3;
                                eve_msg_go_chk_sub(app, (short)arg3);
                                if (arg3 == 9999)
                                {
                                    arg4 = 230 + app.map_msg_eve;
                                    if (arg4 < 901 && flg_eve_sys_set_chk(app, arg4 - 230))
                                    {
                                        app.scr_flg[arg4] = 1;
                                    }
                                }
                            }
                            else if (arg2 == 1)
                            {
                                eve_msg_go_chk(app);
                            }
                            else if (arg2 == 2)
                            {
                                eve_msg_go_chk_sub(app, app.scr_hensu[245]);
                            }
                        }
                        else if (arg1 == 245 && arg2 == 9998)
                        {
                            app.scr_hensu[245] = chk_event(app, 0, app.scr_hensu[556]);
                        }
                        else if (arg1 == 537)
                        {
                            shop_menu_make(app, app.scr_hensu[537], app.makParDat[0]);
                            if (app.scr_hensu[4] != 2)
                            {
                                image_ptn_set_name(app, "set", KEY_DIR_5, bt_cha_ptn, 452, KEY_DIR_9, 128);
                                image_ptn_set_name(app, "set", KEY_DIR_6, bt_cha2_ptn, 478, KEY_DIR_10, 128);
                            }
                        }
                        app.scr_idx += 4;
                        app.chrMakChk = true;
                        break;
                    // Jumps to the target at +4 when the flag equals the value, and otherwise
                    // skips the 6 operand bytes.
                    case 25:
                        arg1 = get_scr_code(app, app.scr_idx, 1);
                        arg2 = get_scr_code(app, app.scr_idx + 2, 1);
                        arg3 = get_scr_code(app, app.scr_idx + 4, 2);
                        if (app.scr_flg[arg1] == arg2)
                        {
                            app.scr_idx = arg3;
                        }
                        else
                        {
                            app.scr_idx += 6;
                        }
                        break;
                    // Jumps when chk_hensu reports true for the variable, the value and the
                    // comparison kind given first.
                    case 26:
                        arg1 = get_scr_code(app, app.scr_idx, 1);
                        arg2 = get_scr_code(app, app.scr_idx + 2, 1);
                        arg3 = get_scr_code(app, app.scr_idx + 4, 1);
                        arg4 = get_scr_code(app, app.scr_idx + 6, 2);
                        if (chk_hensu(app, arg2, arg3, arg1) != 0)
                        {
                            app.scr_idx = arg4;
                        }
                        else
                        {
                            app.scr_idx += 8;
                        }
                        break;
                    // Copies a flag or a variable into the work slot given first. The flag table
                    // is used when op equals KEY_DIR_14.
                    case 27:
                    case 28:
                        arg1 = get_scr_code(app, app.scr_idx, 2);
                        arg2 = get_scr_code(app, app.scr_idx + 2, 1);
                        if (op == KEY_DIR_14)
                        {
                            arg2 = app.scr_flg[arg2];
                        }
                        else
                        {
                            arg2 = app.scr_hensu[arg2];
                        }
                        set_scr_work(app, arg1, arg2);
                        app.scr_idx += 4;
                        break;
                    // Opens a message found by chk_scr_msg. A non-negative result clears the
                    // message state and ends the loop, because scr_msg_idx is now set. joy_wait 3
                    // is set either way.
                    case 22:
                    case 37:
                        app.joy_wait = 3;
                        arg1 = get_scr_code(app, app.scr_idx, op != KEY_DIR_9 ? 1 : 2);
                        arg2 = get_scr_code(app, app.scr_idx + 2, 1);
                        app.scr_msg_idx = chk_scr_msg(app, arg1, arg2);
                        if (app.scr_msg_idx != -1)
                        {
                            scr_msg_clr(app);
                        }
                        app.scr_idx += 4;
                        break;
                    // Stores a value into a work slot. op decides the width used to read the
                    // value.
                    case 21:
                    case 32:
                        arg2 = get_scr_code(app, app.scr_idx + 2, op != KEY_DIR_8 ? 2 : 1);
                        arg1 = get_scr_code(app, app.scr_idx, 2);
                        set_scr_work(app, arg1, arg2);
                        app.scr_idx += 4;
                        break;
                    // Opcodes 9–14 compare two operands as ==, !=, <, >, <= and >=. Each jumps to
                    // the target at +4 on true and skips 6 bytes on false.
                    case 9:
                        arg1 = get_scr_code(app, app.scr_idx, 1);
                        arg2 = get_scr_code(app, app.scr_idx + 2, 1);
                        if (arg1 == arg2)
                        {
                            app.scr_idx = get_scr_code(app, app.scr_idx + 4, 2);
                        }
                        else
                        {
                            app.scr_idx += 6;
                        }
                        break;
                    case 10:
                        arg1 = get_scr_code(app, app.scr_idx, 1);
                        arg2 = get_scr_code(app, app.scr_idx + 2, 1);
                        if (arg1 != arg2)
                        {
                            app.scr_idx = get_scr_code(app, app.scr_idx + 4, 2);
                        }
                        else
                        {
                            app.scr_idx += 6;
                        }
                        break;
                    case 11:
                        arg1 = get_scr_code(app, app.scr_idx, 1);
                        arg2 = get_scr_code(app, app.scr_idx + 2, 1);
                        if (arg1 < arg2)
                        {
                            app.scr_idx = get_scr_code(app, app.scr_idx + 4, 2);
                        }
                        else
                        {
                            app.scr_idx += 6;
                        }
                        break;
                    case 12:
                        arg1 = get_scr_code(app, app.scr_idx, 1);
                        arg2 = get_scr_code(app, app.scr_idx + 2, 1);
                        if (arg1 > arg2)
                        {
                            app.scr_idx = get_scr_code(app, app.scr_idx + 4, 2);
                        }
                        else
                        {
                            app.scr_idx += 6;
                        }
                        break;
                    case 13:
                        arg1 = get_scr_code(app, app.scr_idx, 1);
                        arg2 = get_scr_code(app, app.scr_idx + 2, 1);
                        if (arg1 <= arg2)
                        {
                            app.scr_idx = get_scr_code(app, app.scr_idx + 4, 2);
                        }
                        else
                        {
                            app.scr_idx += 6;
                        }
                        break;
                    case 14:
                        arg1 = get_scr_code(app, app.scr_idx, 1);
                        arg2 = get_scr_code(app, app.scr_idx + 2, 1);
                        if (arg1 >= arg2)
                        {
                            app.scr_idx = get_scr_code(app, app.scr_idx + 4, 2);
                        }
                        else
                        {
                            app.scr_idx += 6;
                        }
                        break;
                    // Arithmetic on a work slot. The same operand is read with mode 1 as the left
                    // value and with mode 2 as the destination. Division or remainder by zero
                    // gives 0, so 7 / 0 stores 0.
                    case 15:
                    case 16:
                    case 17:
                    case 18:
                    case 19:
                        arg1 = get_scr_code(app, app.scr_idx, 1);
                        arg3 = get_scr_code(app, app.scr_idx, 2);
                        arg2 = get_scr_code(app, app.scr_idx + 2, 1);
                        switch (op)
                        {
                            case 15:
                                arg1 += arg2;
                                break;
                            case 16:
                                arg1 -= arg2;
                                break;
                            case 17:
                                arg1 *= arg2;
                                break;
                            case 18:
                                if (arg2 == 0)
                                {
                                    arg1 = 0;
                                }
                                else
                                {
                                    arg1 /= arg2;
                                }
                                break;
                            case 19:
                                if (arg2 == 0)
                                {
                                    arg1 = 0;
                                }
                                else
                                {
                                    arg1 %= arg2;
                                }
                                break;
                        }
                        set_scr_work(app, arg3, arg1);
                        app.scr_idx += 4;
                        break;
                    case 255:
                        app.scr_idx += 2;
                        break;
                    // End of this run. When a flag or variable has changed and scr_hensu[1] names
                    // an action, characters are rebuilt once if scr_action_chk finds that action.
                    // scr_idx already points past this opcode, so the next call continues after
                    // it.
                    case 0:
                        if (app.chrMakChk && app.scr_hensu[1] != 0)
                        {
                            if (scr_action_chk(app, app.scr_hensu[1], tbl_make_base[0], tbl_make_makFlg[0]) >= 0)
                            {
                                char_make_ctrl(app);
                            }
                            app.chrMakChk = false;
                        }
                        stop = 1;
                        break;
                    // Jump through a table. A one-unit index is read from idxAddr, and entry idx ×
                    // 2 of the table holds the target. With base 100 and index 3, the target is
                    // read at 106.
                    case 4:
                        tblAddr = get_scr_code(app, app.scr_idx, 2);
                        idxAddr = get_scr_code(app, app.scr_idx + 2, 2);
                        idx = get_scr_code(app, idxAddr, 1);
                        tblAddr += idx * 2;
                        app.scr_idx = get_scr_code(app, tblAddr, 2);
                        break;
                    case 1:
                        app.scr_idx = get_scr_code(app, app.scr_idx, 2);
                        break;
                    // Table call. The return address, past the 4 operand bytes, is pushed only
                    // while fewer than 7 are stacked.
                    case 35:
                        if (app.ret_cnt < 7)
                        {
                            tblAddr = get_scr_code(app, app.scr_idx, 2);
                            idxAddr = get_scr_code(app, app.scr_idx + 2, 2);
                            idx = get_scr_code(app, idxAddr, 1);
                            tblAddr += idx * 2;
                            app.ret_idx[app.ret_cnt++] = app.scr_idx + 4;
                            app.scr_idx = get_scr_code(app, tblAddr, 2);
                        }
                        break;
                    // Direct call that pushes the address after the target operand. op decides the
                    // width used to read the target.
                    case 29:
                    case 30:
                        if (app.ret_cnt < 7)
                        {
                            app.ret_idx[app.ret_cnt++] = app.scr_idx + 2;
                            app.scr_idx = get_scr_code(app, app.scr_idx, op != KEY_DIR_16 ? 1 : 2);
                        }
                        break;
                    // Return pops the latest address. With an empty stack it does nothing beyond
                    // consuming the opcode.
                    case 31:
                        if (app.ret_cnt > 0)
                        {
                            app.scr_idx = app.ret_idx[--app.ret_cnt];
                        }
                        break;
                    // Opens a message at a direct offset and ends the loop.
                    case 2:
                        app.joy_wait = 3;
                        app.scr_msg_idx = get_scr_code(app, app.scr_idx, 2);
                        app.scr_idx += 2;
                        scr_msg_clr(app);
                        break;
                    // Stores a value into a work slot, using 1 when the value is 0 and skipping
                    // negative slots.
                    case 3:
                        value = get_scr_code(app, app.scr_idx, 1);
                        if (value == 0)
                        {
                            value = 1;
                        }
                        workIdx = get_scr_code(app, app.scr_idx + 2, 2);
                        if (workIdx >= 0)
                        {
                            set_scr_work(app, workIdx, value);
                        }
                        app.scr_idx += 4;
                        break;
                    // Opcodes 6–8 look up an action in the make table for op − 6. On a match the
                    // index is advanced to the data that follows. Opcode 6 rebuilds characters.
                    // Opcode 7 stores a type byte in scr_hensu[3], and also rebuilds and stops for
                    // type 4 or KEY_DIR_9 while gchr_flg[0] is zero. Opcode 8 opens a message.
                    case 6:
                    case 7:
                    case 8:
                        actionId = get_scr_code(app, app.scr_idx, 2);
                        app.scr_idx += 2;
                        makeBase = tbl_make_base[op - 6];
                        actionIdx = scr_action_chk(app, actionId, makeBase, tbl_make_makFlg[op - 6]);
                        if (actionIdx >= 0)
                        {
                            actionIdx++;
                            switch (op)
                            {
                                case 6:
                                    char_make_ctrl(app);
                                    break;
                                case 7:
                                    app.scr_hensu[3] = (short)get_byte_code(app, actionIdx);
                                    if (app.gchr_flg[0] == 0)
                                    {
                                        if (app.scr_hensu[3] == 4 || app.scr_hensu[3] == KEY_DIR_9)
                                        {
                                            char_make_ctrl(app);
                                            stop = 1;
                                        }
                                    }
                                    break;
                                case 8:
                                    app.scr_msg_idx = get_scr_code(app, actionIdx, 2);
                                    break;
                            }
                        }
                        break;
                    // Warp. When character 0 has no HP only the operand is skipped. Otherwise an
                    // operand of 99 sets worpFlg 1, and any other value sets 2.
                    case 33:
                        worp_chr_clr(app);
                        if (app.gchr_hp[0] == 0)
                        {
                            app.scr_idx += 2;
                            break;
                        }
                        efe_wait_set(app, 1);
                        arg1 = get_scr_code(app, app.scr_idx, 1);
                        app.worpPosX = -1;
                        if (arg1 == 99)
                        {
                            app.worpFlg = 1;
                        }
                        else
                        {
                            app.worpFlg = 2;
                        }
                        // The parameter count picks the form. One value selects a map, or state 3
                        // for −64 to −60. More than three give position, facing and map. Three
                        // warp in place. Zero build the map from scr_hensu[267] × 4 +
                        // scr_hensu[268], so 2 and 1 give map 9.
                        if (app.makParCnt == 1)
                        {
                            switch (app.makParDat[0])
                            {
                                case -64:
                                case -63:
                                case -62:
                                case -61:
                                case -60:
                                    app.scr_hensu[6] = 3;
                                    break;
                                default:
                                    app.worpMap = (sbyte)app.makParDat[0];
                                    app.scr_hensu[6] = 6;
                                    break;
                            }
                        }
                        else if (app.makParCnt > 3)
                        {
                            app.worpPosX = app.makParDat[0];
                            app.worpPosY = app.makParDat[1];
                            app.worpMuki = (sbyte)app.makParDat[2];
                            app.worpMap = (sbyte)app.makParDat[3];
                            app.scr_hensu[6] = 6;
                        }
                        else if (app.makParCnt == 3)
                        {
                            chara_worp(app, (short)app.makParDat[0], (short)app.makParDat[1], (sbyte)app.makParDat[2]);
                            if (app.scr_tobi_flg != 0)
                            {
                                app.scr_tobi_flg = 2;
                            }
                        }
                        else if (app.makParCnt == 0)
                        {
                            app.worpMap = (sbyte)((app.scr_hensu[267] << 2) + app.scr_hensu[268]);
                            app.scr_hensu[6] = 6;
                        }
                        app.scr_idx += 2;
                        break;
                    // If movement is not finished, scr_idx steps back onto this opcode and the
                    // loop stops, so the same move is retried on the next call.
                    case 34:
                        arg1 = get_scr_code(app, app.scr_idx, 2);
                        if (chr_mov_ctrl(app, arg1))
                        {
                            app.scr_idx += 2;
                        }
                        else
                        {
                            app.scr_idx--;
                            stop = 1;
                        }
                        break;
                    // Checks an item into scr_flg[1] unless the item operand is 65535. The third
                    // operand is kept in item_chk_cnt.
                    case 36:
                        arg1 = get_scr_code(app, app.scr_idx, 1);
                        arg2 = get_scr_code(app, app.scr_idx + 2, 1);
                        app.item_chk_cnt = get_scr_code(app, app.scr_idx + 4, 1);
                        if (arg1 != 65535)
                        {
                            app.scr_flg[1] = (sbyte)item_chk(app, arg1, arg2);
                        }
                        app.scr_idx += 6;
                        break;
                    case 38:
                        // Value 6666 stores 20000 + high byte × 1000 + low byte of scr_hensu[258],
                        // so 0x0305 gives 23005. The same operand is then read again with mode 2
                        // as the work slot.
                        arg1 = get_scr_code(app, app.scr_idx, 1);
                        if (arg1 == 6666)
                        {
                            arg1 = get_scr_code(app, app.scr_idx, 2);
                            arg2 = 20000 + (app.scr_hensu[258] >> 8 & 255) * 1000 + (app.scr_hensu[258] & 255);
                            set_scr_work(app, arg1, arg2);
                            app.scr_idx += 2;
                            break;
                        }
                        arg1 = get_scr_code(app, app.scr_idx, 2);
                        // Builds a code from the parameters, starting from scr_hensu[10], with 200
                        // treated as 0. With four or more parameters, a flag test on makParDat[2]
                        // can make the result 8888. With three or more, the code is 30000 + p0 ×
                        // 10000 + p1 × 100 + p2 % 100, so 1, 2 and 345 give 40245. With two it is
                        // p0 × 100 + p1 % 100, so 3 and 7 give 307.
                        arg2 = app.scr_hensu[10];
                        if (arg2 == 200)
                        {
                            arg2 = 0;
                        }
                        valid = 1;
                        if (app.makParCnt >= 4)
                        {
                            if (app.makParDat[3] == 0)
                            {
                                if (app.scr_flg[app.makParDat[2]] != 0)
                                {
                                    valid = 0;
                                }
                            }
                            else if (app.scr_flg[app.makParDat[2]] != 1 && app.scr_flg[app.makParDat[2]] != 2 && app.scr_flg[app.makParDat[2]] != 4)
                            {
                                valid = 0;
                            }
                        }
                        if (valid != 0)
                        {
                            if (app.makParCnt >= 3)
                            {
                                arg2 = app.makParDat[2] % 100;
                                arg2 += 30000 + app.makParDat[0] * 10000 + app.makParDat[1] * 100;
                            }
                            else
                            {
                                if (app.makParCnt >= 2)
                                {
                                    arg2 = app.makParDat[1];
                                }
                                arg2 %= 100;
                                if (app.makParCnt >= 1)
                                {
                                    arg2 += app.makParDat[0] * 100;
                                }
                            }
                        }
                        else
                        {
                            arg2 = 8888;
                        }
                        set_scr_work(app, arg1, arg2);
                        app.scr_idx += 2;
                        break;
                    case 39:
                        arg1 = get_scr_code(app, app.scr_idx, 2);
                        // Collects the treasure whose three parameters start at chkChrHit × 3:
                        // kind, number and count. Kind 6 is gold worth count × number, and it is
                        // added only if the total stays at or below 99999999. Otherwise scr_flg[2]
                        // becomes 2 and the gold is not added. Any other kind gives item
                        // item_base_tbl[kind] + number.
                        if (app.chkChrHit >= 0)
                        {
                            itemId = -1;
                            kind = app.makParDat[app.chkChrHit * 3] & 255;
                            num = app.makParDat[app.chkChrHit * 3 + 1] & 255;
                            count = app.makParDat[app.chkChrHit * 3 + 2] & 255;
                            if (kind == 6)
                            {
                                count *= num;
                                gold = sint_get(app, app.scr_hensu, 242);
                                gold += count;
                                if (gold <= 99999999)
                                {
                                    sint_set(app, app.scr_hensu, 242, gold);
                                    app.scr_flg[2] = 1;
                                }
                                else
                                {
                                    app.scr_flg[2] = 2;
                                }
                                if (japan)
                                {
                                    app.code_put_work_str[0] = string.Format("{0} GOLD", count);
                                }
                                else
                                {
                                    app.code_put_work_str[0] = string.Format("{0} gold", count);
                                }
                                app.code_put_work[0] = 1;
                            }
                            else
                            {
                                app.item_col_idx = item_col_tbl[kind];
                                itemId = item_base_tbl[kind] + num;
                                app.item_col_idx2 = item_icon_ptn_get(app, itemId);
                                item_chk(app, itemId, 2);
                                if (japan)
                                {
                                    app.code_put_work_str[0] = item_nam_tbl[itemId];
                                }
                                else
                                {
                                    app.code_put_work_str[0] = e_item_nam_tbl[itemId];
                                }
                                app.code_put_work[0] = count;
                            }
                            // scr_hensu[520] receives the amount shown, which is gold or the item
                            // count.
                            app.scr_hensu[520] = (short)app.code_put_work[0];
                            if (app.scr_flg[2] != 2)
                            {
                                snd_req_sub(app, 11, 2);
                                itemNum = get_map_item_num(app, app.scr_hensu[267], app.scr_hensu[268]);
                                itemIdx = app.eve_chr_num - app.tboxIdx + itemNum;
                                itemCnt = get_map_item_cnt(app, app.scr_hensu[267], app.scr_hensu[268]);
                                // When the chest index is within this map's item count, its bit at
                                // index itemIdx + 1 is set in the bit area that starts at 557 +
                                // map × 2. The map cells under the chest keep only their low 6
                                // bits. Map 0 changes one cell, and other maps change a 2×2 block.
                                if (itemCnt > 0 && app.eve_chr_num - app.tboxIdx < itemCnt)
                                {
                                    sint_bit_set(app, app.scr_hensu, 557 + app.scr_hensu[267] * 2, 2, itemIdx + 1, 1);
                                    Update_Counter(app, 656, 1);
                                    if (app.scr_hensu[267] == 0)
                                    {
                                        app.map_ex_data[app.gchr_x[app.eve_chr_num] / app.map_cel_size][app.gchr_y[app.eve_chr_num] / app.map_cel_size] &= 63;
                                    }
                                    else
                                    {
                                        for (i = 0; i < 4; i++)
                                        {
                                            app.map_ex_data[app.gchr_x[app.eve_chr_num] / app.map_cel_size + i / 2][app.gchr_y[app.eve_chr_num] / app.map_cel_size + i % 2] &= 63;
                                        }
                                    }
                                }
                                app.gchr_flg[app.eve_chr_num] |= 536870912;
                            }
                            // The work slot receives the item id, or −1 for gold.
                            arg2 = itemId;
                            set_scr_work(app, arg1, arg2);
                            app.gchr_image_num[app.eve_chr_num] = KEY_DIR_24;
                        }
                        app.scr_idx += 2;
                        break;
                    // Reads the table entry at index × 2 into a work slot, like the jump table but
                    // storing the value instead of jumping.
                    case 40:
                        arg1 = get_scr_code(app, app.scr_idx, 2);
                        tblAddr = get_scr_code(app, app.scr_idx + 2, 2);
                        idxAddr = get_scr_code(app, app.scr_idx + 4, 2);
                        idx = get_scr_code(app, idxAddr, 1);
                        tblAddr += idx * 2;
                        arg2 = get_scr_code(app, tblAddr, 2);
                        set_scr_work(app, arg1, arg2);
                        app.scr_idx += 6;
                        break;
                    // Copies makParDat[n] into the work slot only when that parameter exists.
                    case 41:
                        arg2 = get_scr_code(app, app.scr_idx, 1);
                        if (app.makParCnt > arg2)
                        {
                            arg1 = get_scr_code(app, app.scr_idx + 2, 2);
                            set_scr_work(app, arg1, app.makParDat[arg2]);
                        }
                        app.scr_idx += 4;
                        break;
                    // The effect opcode runs over several calls. The first call starts the effect,
                    // then rewinds onto the opcode and stops. Later calls drive it with
                    // disp_efe_ctrl until it reports done, then skip the 10 operand bytes and
                    // clear the effect flag.
                    case 42:
                        arg1 = get_scr_code(app, app.scr_idx, 1);
                        if (app.efe_draw_flg == 0)
                        {
                            arg2 = get_scr_code(app, app.scr_idx + 2, 1);
                            arg3 = get_scr_code(app, app.scr_idx + 4, 1);
                            arg4 = get_scr_code(app, app.scr_idx + 6, 1);
                            arg5 = get_scr_code(app, app.scr_idx + 8, 1);
                            efe_set(app, arg1, arg2, arg3, arg4, arg5);
                            app.scr_idx--;
                            stop = 1;
                        }
                        else if (disp_efe_ctrl(app))
                        {
                            app.scr_idx += 10;
                            app.efe_draw_flg = 0;
                        }
                        else
                        {
                            app.scr_idx--;
                            stop = 1;
                        }
                        break;
                    // Plays a sound, taking its number from makParDat[0] when the operand is 5555.
                    // Only numbers below KEY_DIR_7 are requested.
                    case 45:
                        arg1 = get_scr_code(app, app.scr_idx, 1);
                        if (arg1 == 5555)
                        {
                            arg1 = app.makParDat[0] & 255;
                        }
                        if (arg1 < KEY_DIR_7)
                        {
                            snd_req_sub(app, arg1, 1);
                        }
                        app.scr_idx += 2;
                        break;
                    // Operand 9999 stops the music, and any other value requests that track.
                    case 43:
                        arg1 = get_scr_code(app, app.scr_idx, 1);
                        if (arg1 == 9999)
                        {
                            snd_stop(app, 0);
                        }
                        else
                        {
                            bgm_req(app, arg1);
                        }
                        app.scr_idx += 2;
                        break;
                    case 44:
                        app.scr_idx += 2;
                        break;
                }
            }
            while (app.scr_msg_idx == -1 && stop == 0);
        }
        // Stays 0 unless the message branch ran.
        return result;
    }

    /// <summary>
    /// Empties the builder by setting its length to 0, which keeps its capacity for reuse.
    /// </summary>
    private static void ws_clear(StringBuilder sb)
    {
        sb.Length = 0;
    }
}
