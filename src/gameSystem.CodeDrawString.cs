/*
 * Walks a script message from index start, sending ordinary characters to code_string_draw and
 * acting on '%' control codes. These codes change flags and variables, items, money, portraits,
 * sound, effects, jumps, warps and map-character moves. put_cnt selects the pass: 65534 runs
 * command side effects without drawing, 65535 draws and runs them, and lower values draw at most
 * put_cnt characters while skipping guarded side effects. Counters and bit masks kept on app, such
 * as mes_flg_cnt with mes_flg_bit, stop a command from acting again while its bit stays set.
 * Returns 1 if an E, e or T code was met; otherwise -1 when the whole string was read and 0 when
 * it stopped early.
 */
using System.Text;

public partial class gameSystem {
    /// <summary>
    /// 文字描画サブ
    /// </summary>
    private int _code_drawString(GameLib app, string menustr, int start, int len, int x, int y, int put_flg, int put_cnt) {
        // These locals are scratch shared by the control codes below. arg1 to arg7 are reassigned
        // by each code that uses them, so their meaning changes from case to case. Only x, y,
        // color, attr, centerFlg, put_flg, put_cnt, lineOffset and pendStr carry state from one
        // token to the next.
        int i, j, k, l, n;
        char c, peek;
        int startX, arg1, arg2, arg3, arg4, arg5, arg6, arg7, strLen, color, centerFlg, attr, result, digits, keepPos;
        int member, level, maxLv, cnt, mapNo, label, posX, posY, muki, mapArg, quoted, viewNo, flgIdx, viewPos;
        int chrNo, moveIdx, ptIdx, actFlg, loopFlg, aftEve, pyonFlg, cmdIdx, escBase, escIdx, msgIdx, tblIdx;
        bool moreParts, scanNext;
        int[] paraCnt, equipTbl;
        string pendStr, drawnStr, src;
        // One builder is reused for every concatenation. Each use appends, copies the result into
        // pendStr and then sets Length to 0, so the builder is empty again before the next use.
        StringBuilder sb = new StringBuilder();
        // Counts only ordinary characters added through the default branch. Control codes and text
        // inserted by W or w do not raise it. The check after the switch compares it with put_cnt
        // to stop after that many characters.
        int charCnt = 0;
        // Vertical shift added to y for most draws. The '@' code writes 0 to it again, and no code
        // here sets another value.
        int lineOffset = 0;
        // A len of 0 is taken as the limit SYS_KEY_BUTTON_OFF. len caps loop iterations, not
        // characters; see the loop below.
        if (len == 0) {
            len = SYS_KEY_BUTTON_OFF;
        }
        // Stays 0 unless an E, e or T code is met. A nonzero value is returned in place of the
        // end-of-string status.
        result = 0;
        // Left margin that every newline restores; x itself moves right as text segments are
        // drawn.
        startX = x;
        attr = 0;
        // put_flg packs three settings: bits 0-7 are the centering flag, bits 8-11 the starting
        // color, and bit 15 the draw-at-once flag. For example 0x8203 gives centerFlg 3, color 2
        // and put_flg 32768, while 0x0100 gives centerFlg 0, color 1 and put_flg 0.
        centerFlg = put_flg & 255;
        color = (put_flg & 3840) >> 8;
        // From here put_flg is either 0 or 32768. A nonzero value lets each character be drawn as
        // soon as it is read (see the check after the switch). C and B set it, and G clears it so
        // that centered text is collected first.
        put_flg &= 32768;
        // pendStr holds characters read but not yet drawn. drawnStr collects each segment drawn by
        // the per-character path.
        pendStr = string.Empty;
        drawnStr = string.Empty;
        // Width passed to NumKeta and StrKeta by W and w. No code here changes it from 0.
        digits = 0;

        //--------------------------------
        // センタリング指定時は文字列幅の半分だけ左へずらす。
        //--------------------------------
        if (put_flg > 0 && centerFlg != 0) {
            // Centering from put_flg needs both bit 15 and a nonzero centering byte, and it
            // measures the whole of menustr, not only the part from start. Example: a width of 120
            // moves x left by 60, so the text's middle lands on the x passed in.
            x -= get_str_width(menustr) >> 1;  // 幅を２で割る。
        }

        // src and menustr are the same string. Indexing reads src, while the parsing helpers are
        // handed menustr together with app.str_num_idx.
        strLen = menustr.Length;
        src = menustr;
        i = start;
        // i is the read position and j counts iterations. Each control code, with its arguments,
        // uses one iteration because its case moves i past its own text. So len limits tokens
        // rather than characters, and the loop's i++ then steps to the first unread character.
        for (j = 0; i < strLen && j < len; i++, j++) {
            c = src[i];
            switch (c) {
                //--------------------------------
                // 改行
                //--------------------------------
                case '\n':
                    // A newline flushes pending text on the current line, except on the 65534
                    // pass, which draws nothing. It then moves down one font height and back to
                    // startX. pendStr is cleared even when nothing was drawn.
                    if (put_cnt != 65534 && pendStr.Length > 0) {
                        code_string_draw(app, pendStr, x, y, color, centerFlg, attr);
                    }
                    y += app.fontHeight;
                    x = startX;
                    pendStr = string.Empty;
                    break;

                //--------------------------------
                // 制御プリフィックス
                //--------------------------------
                case '%':
                    // The '%' is consumed and i now points at the code letter; c is switched from
                    // here on to that letter.
                    c = src[++i]; // 文字取得。

                    // A single digit right after the letter becomes arg1 by subtracting
                    // KEY_DIR_ASTER from it, and the length test keeps this peek inside the
                    // string. W, w, C and B use this digit, while other codes overwrite arg1 with
                    // numbers they parse.
                    if (src.Length > i + 1 && src[i + 1] >= '0' && src[i + 1] <= '9') {
                        arg1 = src[i + 1] - KEY_DIR_ASTER;  // 制御コードの引数を取得。
                    } else {
                        arg1 = 0;
                    }
                    // i now points one past the letter. Example with "%C3ab": the letter C is at 1
                    // and i becomes 2, on the digit. The C case leaves i there, and the loop's i++
                    // moves to 3, the 'a', so the digit counts as consumed.
                    i++; // 制御コードの次の位置へ

                    switch (c) {
                        //--------------------------------
                        // 選択肢位置の登録
                        //--------------------------------
                        case '@':
                            // '@' records a selectable point and changes lineOffset, uin_posi,
                            // attr and put_cnt. Nothing is recorded on the 65534 pass, so
                            // registration happens on drawing passes only.
                            if (put_cnt != 65534) {
                                lineOffset = 0; // 行ずらし

                                //-------------------------------------------
                                // ユーザーインターフェイス座標設定
                                //-------------------------------------------
                                tblIdx = (app.uin_cnt & 1) * 2;
                                // Each uin_posi row holds two x,y pairs. uin_cnt selects row
                                // uin_cnt / 2 and, by its low bit, columns 0-1 or 2-3; for uin_cnt
                                // 3 that is row 1, columns 2 and 3. The x stored is where the next
                                // text would start: the current x plus the width of text still
                                // pending.
                                app.uin_posi[app.uin_cnt / 2][tblIdx] = (short)(get_str_width(pendStr) + x);    // ユーザーインターフェイスＸ座標設定
                                app.uin_posi[app.uin_cnt / 2][tblIdx + 1] = (short)y;                          // ユーザーインターフェイスＹ座標設定
                                // An even count starts a new row. When that row is the one in
                                // app.sel_idx, attr becomes 2 and stays 2 for everything drawn
                                // later in this call, unless a B code changes it.
                                if (app.uin_cnt % 2 == 0 && app.sel_idx == app.uin_cnt / 2) {
                                    attr = 2;
                                }
                                app.uin_cnt++;

                                // On a partial pass (put_cnt below 65534), reaching a selectable
                                // point sets scr_msg_put_cnt to scr_msg_cnt_max and raises put_cnt
                                // to 990. Later characters then count against that limit instead
                                // of the caller's.
                                if (put_cnt < 65535) {
                                    app.scr_msg_put_cnt = app.scr_msg_cnt_max;
                                    put_cnt = 990;
                                }
                            }
                            // '@' takes no argument, so i steps back onto the letter and the
                            // loop's i++ lands on the character after it. Without this step that
                            // character would be skipped as if it were a digit argument.
                            i--;
                            break;

                        case '~':
                            // '~' consumes three characters after the letter without looking at
                            // them. i is already on the first, += 2 moves it to the third, and the
                            // loop's i++ steps past that.
                            i += 2;
                            break;

                        case 'U':
                        case 'f':
                        case 'F':
                        case 'D':

                            //--------------------------------
                            // フラグ変更
                            //--------------------------------
                            app.str_num_idx = i + 1;

                            // The letter is followed by a parenthesized list parsed from i + 1,
                            // with the position kept in app.str_num_idx. F and f read a flag index
                            // and a value. U and D read only the index and leave arg2 at 0, so D
                            // stores 0 and U is given 1 below.
                            arg2 = 0;
                            switch (c) {
                                case 'F':
                                case 'f':
                                    arg1 = str_num_get(app, menustr, app.str_num_idx, ",)");
                                    arg2 = str_num_get(app, menustr, app.str_num_idx, ",)");
                                    break;
                                default:
                                    arg1 = str_num_get(app, menustr, app.str_num_idx, ")");
                                    break;
                            }

                            // i is set one before app.str_num_idx, so the loop's i++ resumes
                            // exactly where parsing stopped, after the list.
                            i = app.str_num_idx - 1;

                            // Acts only on passes at or above 65534, and only while bit
                            // mes_flg_cnt of mes_flg_bit is clear, so a flag code applied once is
                            // not applied again while its bit stays set. f adds to the current
                            // flag: f with index 12 and value 3, when scr_flg[12] is 2, stores 5.
                            // F stores the value as given. The counter advances only when the code
                            // acts.
                            if (put_cnt >= 65534 && (app.mes_flg_bit & (1 << app.mes_flg_cnt)) == 0) {
                                if (c == 'U') {
                                    arg2 = 1;
                                } else if (c == 'f') {
                                    arg2 += app.scr_flg[arg1];
                                }
                                scr_flg_set(app, arg1, arg2);

                                app.chrMakChk = true;  // マップキャラ作り直し
                                app.mes_flg_bit |= 1 << (app.mes_flg_cnt & KEY_DIR_18);
                                app.mes_flg_cnt++;
                            }
                            break;

                        case 'A':
                        case 'H':
                            //--------------------------------
                            // 変数変更(A=加算、H=代入)
                            //--------------------------------
                            app.str_num_idx = i + 1;
                            // A and H read a variable index and a value. A adds to
                            // scr_hensu[index], so A with 5 and -2 when the variable is 10 stores
                            // 8; H stores the value as given. Like the flag codes, each acts only
                            // on passes at or above 65534 and only while its bit in mes_hen_bit,
                            // counted by mes_hen_cnt, is clear.
                            arg1 = str_num_get(app, menustr, app.str_num_idx, ",)");
                            arg2 = str_num_get(app, menustr, app.str_num_idx, ",)");
                            i = app.str_num_idx - 1;

                            if (put_cnt >= 65534 && (app.mes_hen_bit & (1 << app.mes_hen_cnt)) == 0) {
                                if (c == 'A') {
                                    arg2 += app.scr_hensu[arg1];
                                }
                                scr_hensu_set(app, arg1, arg2);

                                app.chrMakChk = true;  // マップキャラ作り直し
                                app.mes_hen_bit |= 1 << (app.mes_hen_cnt & KEY_DIR_18);
                                app.mes_hen_cnt++;
                            }
                            break;

                        case 'W':
                            //--------------------------------
                            // 数値の埋め込み
                            //--------------------------------
                            sb.Append(pendStr);
                            // The digit after W picks the code_put_work entry; for example %W2
                            // uses code_put_work[2]. NumKeta turns the entry into text with digits
                            // as the width. The text joins the pending text, so it is drawn with
                            // that segment but does not raise charCnt.
                            sb.Append(NumKeta(app, app.code_put_work[arg1], digits));
                            pendStr = sb.ToString();
                            sb.Length = 0;
                            break;

                        case 'w':
                            //--------------------------------
                            // 文字列の埋め込み
                            //--------------------------------
                            keepPos = 0;
                            // A digit of 2 or more means the slot two lower, with keepPos set: %w3
                            // reads code_put_work_str[1] and leaves x alone. %w1 reads slot 1 and
                            // then moves x left by half the width of all pending text, which
                            // centers that text on x.
                            if (arg1 >= 2) {
                                arg1 -= 2;
                                keepPos = 1;
                            }
                            sb.Append(pendStr);
                            sb.Append(StrKeta(app, app.code_put_work_str[arg1], digits));
                            pendStr = sb.ToString();
                            sb.Length = 0;
                            if (keepPos == 0) {
                                x -= get_str_width(pendStr) >> 1;
                            }
                            // When scr_hensu[520] is nonzero, an item icon from item_col_idx2 is
                            // drawn just left of x, offset by KEY_DIR_3 and 2 pixels up. x then
                            // moves right by KEY_DIR_7 to leave room for it. The 65534 pass skips
                            // this.
                            if (app.scr_hensu[520] != 0 && put_cnt != 65534) {
                                draw_ptn(app, app.item_col_idx2, x - KEY_DIR_3, y + lineOffset - 2);
                                x += KEY_DIR_7;
                            }
                            break;

                        case 'C':
                            //--------------------------------
                            // 文字色変更
                            //--------------------------------
                            if (put_cnt != 65534 && put_flg == 0 && pendStr.Length > 0) {
                                // Changing color first draws the pending text in the old color, so
                                // each color covers only its own characters. If centering was on,
                                // x is set so that a line of width cur_msg_len is centered (screen
                                // width 480 and cur_msg_len 200 give 140), and centering is turned
                                // off so later segments follow left to right. With put_flg set,
                                // pending text is already drawn per character, so only the
                                // centering reset runs.
                                if (centerFlg != 0) {
                                    x = game_disp_width / 2 - app.cur_msg_len / 2;
                                    app.cur_msg_len = 0;
                                    centerFlg = 0;
                                }
                                code_string_draw(app, pendStr, x, y + lineOffset, color, centerFlg, attr);
                                x += get_str_width(pendStr);
                                pendStr = string.Empty;
                            } else if (centerFlg != 0) {
                                centerFlg = 0;
                                x = game_disp_width / 2 - app.cur_msg_len / 2;
                                app.cur_msg_len = 0;
                            }
                            color = arg1;
                            if (color == 7) {
                                // アイテム色の場合はアイコンを描画
                                if (app.scr_hensu[520] == 0 && put_cnt != 65534 && app.item_col_idx2 != -1) {
                                    if (japan) {
                                        draw_ptn(app, app.item_col_idx2, x - KEY_DIR_3, y + lineOffset - 2);
                                        x += KEY_DIR_7;
                                    } else {
                                        draw_ptn(app, app.item_col_idx2, x - 2, y + lineOffset - 2);
                                        x += KEY_DIR_15;
                                    }
                                }
                                color = app.item_col_idx;
                            }
                            // From here on, each character is drawn as soon as it is read, until a
                            // G code clears this again.
                            put_flg = 32768;
                            break;

                        case 'G':
                            //--------------------------------
                            // センタリング開始
                            //--------------------------------
                            x = game_disp_width / 2;
                            // Centering starts at mid-screen with put_flg 0 and centerFlg 1. This
                            // turns off per-character drawing, so the text gathers in pendStr
                            // until a C, a newline or the flush after the loop draws it. On a
                            // partial pass, scr_msg_put_cnt is also raised to scr_msg_cnt_max.
                            put_flg = 0;
                            centerFlg = 1;
                            if (put_cnt < 65534) {
                                app.scr_msg_put_cnt = app.scr_msg_cnt_max;
                            }
                            break;

                        case 'B':
                            //--------------------------------
                            // 描画属性変更
                            //--------------------------------
                            if (put_cnt != 65534 && put_flg == 0 && pendStr.Length > 0) {
                                // Like C, B flushes pending text with the old attribute before the
                                // digit becomes the new attr. It then switches to drawing each
                                // character at once.
                                code_string_draw(app, pendStr, x, y + lineOffset, color, centerFlg, attr);
                                x += get_str_width(pendStr);
                                pendStr = string.Empty;
                            }
                            attr = arg1;
                            put_flg = 32768;
                            break;

                        case 'K':
                            //--------------------------------
                            // メダル加算
                            //--------------------------------
                            peek = src[i];
                            // K needs a '(' right after the letter; otherwise only the letter and
                            // any digit are consumed. The amount is added to scr_hensu[224],
                            // clamped to 0..9999, once while mes_medal_flg is 0. A negative amount
                            // also adds its absolute value to the value at 430 through sint_add,
                            // capped at 999999999. Example: 224 at 50 with K(-30) leaves 20 and
                            // adds 30 at 430.
                            if (peek == '(') {
                                app.str_num_idx = i + 1;
                                arg1 = str_num_get(app, menustr, app.str_num_idx, ",)");
                                i = app.str_num_idx - 1;
                                if (put_cnt >= 65534 && app.mes_medal_flg == 0) {
                                    app.scr_hensu[224] += (short)arg1;
                                    if (app.scr_hensu[224] >= 9999) {
                                        app.scr_hensu[224] = 9999;
                                    } else if (app.scr_hensu[224] < 0) {
                                        app.scr_hensu[224] = 0;
                                    }
                                    if (arg1 < 0) {
                                        sint_add(app, app.scr_hensu, 430, arg1 * -1);
                                        if (sint_get(app, app.scr_hensu, 430) > 999999999) {
                                            sint_set(app, app.scr_hensu, 430, 999999999);
                                        }
                                    }
                                    app.mes_medal_flg = 1;
                                }
                            }
                            break;

                        case 'h':
                            //--------------------------------
                            // 立ち絵セット
                            //--------------------------------
                            app.face_type = 0;   // クリック顔指定リセット
                            // h resets face_type and mouse_type on every pass, drawing passes
                            // included. It takes three fixed digits, a slot and a two-digit
                            // number: %h105 reads slot 1, number 5. On passes at or above 65534,
                            // bup_set runs for slot 3 or when the number differs from
                            // bupOldNum[slot]; otherwise cptDrw is ORed with 513. i += 2 plus the
                            // loop step consumes all three digits.
                            app.mouse_type = 0;  // マウスカーソル指定リセット
                            if (put_cnt >= 65534) {
                                arg1 = int.Parse(menustr.Substring(i, 1));
                                arg2 = int.Parse(menustr.Substring(i + 1, 2));

                                if (arg1 == 3 || app.bupOldNum[arg1] != arg2) {
                                    bup_set(app, arg2, arg1);
                                } else {
                                    app.cptDrw |= 513; // 同じキャラに変更ある場合有り
                                }
                            }
                            i += 2;
                            break;

                        case 'l':
                            //--------------------------------
                            // 立ち絵セット(クリック顔・マウスカーソル指定付き)
                            //--------------------------------
                            if (put_cnt >= 65534) {
                                // l takes seven fixed digits: a slot, a two-digit number, a
                                // two-digit face type and a two-digit cursor type. The last two go
                                // to face_type and mouse_type before the portrait check. Here the
                                // resets happen only on passes at or above 65534. i += 6 plus the
                                // loop step consumes the seven digits on every pass.
                                app.face_type = 0;   // クリック顔指定リセット
                                app.mouse_type = 0;  // マウスカーソル指定リセット
                                arg1 = int.Parse(menustr.Substring(i, 1));
                                arg2 = int.Parse(menustr.Substring(i + 1, 2));
                                arg3 = int.Parse(menustr.Substring(i + 3, 2));
                                arg4 = int.Parse(menustr.Substring(i + 5, 2));
                                app.face_type = (sbyte)arg3;   // クリック顔指定
                                app.mouse_type = (sbyte)arg4;  // マウスカーソル指定

                                arg1 = 0;
                                if (arg1 == 3 || app.bupOldNum[arg1] != arg2) {
                                    bup_set(app, arg2, arg1);
                                } else {
                                    app.cptDrw |= 513; // 同じキャラに変更ある場合有り
                                }
                            }

                            i += 6;
                            break;

                        case 'E':
                            //--------------------------------
                            // エフェクト使用
                            //--------------------------------
                            result = 1;
                            // E makes the call return 1. With '(' it reads five numbers, the first
                            // into arg2 and the second into arg1, which is the order efe_set
                            // receives them. Without '(' it reads nine fixed digits split 1, 2, 2,
                            // 2, 2, and consumes them with i += 8 plus the loop step.
                            peek = src[i];

                            // While efe_draw_flg is 0 the effect is set up. Once it is nonzero,
                            // each command pass calls disp_efe_ctrl instead, until bit 128 of
                            // efe_draw_flg appears. The argument text is skipped in both branches
                            // so the read position stays aligned with the string.
                            if (app.efe_draw_flg == 0) {
                                if (peek == '(') {
                                    // エフェクトセット
                                    app.str_num_idx = i + 1;
                                    arg2 = str_num_get(app, menustr, app.str_num_idx, ",)");
                                    arg1 = str_num_get(app, menustr, app.str_num_idx, ",)");
                                    arg3 = str_num_get(app, menustr, app.str_num_idx, ",)");
                                    arg4 = str_num_get(app, menustr, app.str_num_idx, ",)");
                                    arg5 = str_num_get(app, menustr, app.str_num_idx, ",)");
                                    i = app.str_num_idx - 1;
                                    if (put_cnt >= 65534) {
                                        efe_set(app, arg2, arg1, arg3, arg4, arg5);
                                    }
                                } else {
                                    // エフェクトセット
                                    if (put_cnt >= 65534) {
                                        arg1 = int.Parse(menustr.Substring(i, 1));
                                        efe_set(app, arg1, int.Parse(menustr.Substring(i + 1, 2)), int.Parse(menustr.Substring(i + 3, 2)), int.Parse(menustr.Substring(i + 5, 2)), int.Parse(menustr.Substring(i + 7, 2)));
                                    }
                                    i += 8;
                                }
                                // After set-up, a next-background value of 99 becomes 0 and a
                                // value of 9 becomes scr_hensu[556]; other values are kept as they
                                // are.
                                if (put_cnt >= 65534) {
                                    if (app.efe_draw_next_bg == 99) {
                                        app.efe_draw_next_bg = 0;
                                    } else if (app.efe_draw_next_bg == 9) {
                                        app.efe_draw_next_bg = app.scr_hensu[556];
                                    }
                                }
                            } else {
                                if (put_cnt >= 65534 && (app.efe_draw_flg & 128) == 0) {
                                    disp_efe_ctrl(app);   // エフェクト表示呼び出し

                                    // When the disp_efe_ctrl call has set bit 128, a nonzero
                                    // efe_draw_key_wait is changed to 2.
                                    if ((app.efe_draw_flg & 128) != 0) {
                                        if (app.efe_draw_key_wait != 0) {
                                            app.efe_draw_key_wait = 2;
                                        }
                                    }
                                }
                                if (peek == '(') {
                                    app.str_num_idx = i + 1;
                                    str_num_get(app, menustr, app.str_num_idx, ")");
                                    i = app.str_num_idx - 1;
                                } else {
                                    i += 8;
                                }
                            }
                            break;

                        case 'M':
                            // M takes fixed digits: one for the kind and two for the number, so
                            // %M012 is kind 0, number 12. Kind 0 is guarded by scr_bgm_req_flg and
                            // every other kind by scr_snd_req_flg, so each is requested once while
                            // its flag stays set. All three digits are consumed on every pass.
                            if (put_cnt >= 65534) {
                                //--------------------------------
                                // BGM演奏。 SE演奏。
                                //--------------------------------
                                arg1 = int.Parse(menustr.Substring(i, 1));
                                arg2 = int.Parse(menustr.Substring(i + 1, 2));
                                if (arg1 == 0) {
                                    if (app.scr_bgm_req_flg == 0) {
                                        scr_snd_req(app, arg1, arg2);
                                        app.scr_bgm_req_flg = 1;
                                    }
                                } else {
                                    if (app.scr_snd_req_flg == 0) {
                                        scr_snd_req(app, arg1, arg2);
                                        app.scr_snd_req_flg = 1;
                                    }
                                }
                            }
                            i += 2;
                            break;

                        case 'N':
                            //--------------------------------
                            // 名前ウィンドウ
                            //--------------------------------
                            if (put_cnt >= 65534) {
                                // N takes two fixed digits. A changed code is stored in
                                // name_win_cod: 99 sets bup_active_num to -1, codes below 9 use
                                // the same number, and codes of 9 or above use 14. So %N03 gives 3
                                // and %N12 gives 14. name_win_idx keeps the last code other than
                                // 99, and repeating the current code changes nothing.
                                arg1 = int.Parse(menustr.Substring(i, 2)); // 引数のチェック
                                if (app.name_win_cod != arg1) {
                                    app.name_win_cod = (sbyte)arg1;
                                    if (app.name_win_cod != 99) {
                                        app.name_win_idx = app.name_win_cod;

                                        // ９以降は対応するBUPが無いので例外処理。
                                        if (app.name_win_cod < 9) {
                                            app.bup_active_num = app.name_win_cod;
                                        } else {
                                            app.bup_active_num = 14;
                                        }
                                    } else {
                                        app.bup_active_num = -1; // 名前ウィンドウ非表示
                                    }
                                }
                            }
                            i++;
                            break;

                        case 'i':
                        case 'I':
                            //--------------------------------
                            // アイテム増減(i=入手、I=削除)
                            //--------------------------------
                            peek = src[i];
                            if (peek == '(') {
                                app.str_num_idx = i + 1;
                                arg3 = str_num_get(app, menustr, app.str_num_idx, ",)");
                                arg1 = str_num_get(app, menustr, app.str_num_idx, ",)");
                                arg2 = 1;
                                if (app.str_end_cod != ')') {
                                    arg2 = str_num_get(app, menustr, app.str_num_idx, ",)");
                                }
                                i = app.str_num_idx - 1;

                                if (c == 'i' && put_cnt >= 65534) {
                                    if ((app.item_set_flg & (1 << app.item_set_cnt)) == 0) {
                                        app.item_col_idx = item_col_tbl[arg3];
                                        app.item_col_idx2 = item_icon_ptn_get(app, item_base_tbl[arg3] + arg1);
                                        app.item_chk_cnt = arg2;
                                        app.scr_flg[1] = (sbyte)item_chk(app, item_base_tbl[arg3] + arg1, 1);
                                        app.item_set_flg |= 1 << (app.item_set_cnt & KEY_DIR_18);
                                        app.item_set_cnt++;
                                    }
                                } else {
                                    if (put_cnt >= 65534 && (app.item_clr_flg & (1 << app.item_clr_cnt)) == 0) {
                                        app.item_col_idx = item_col_tbl[arg3];
                                        app.item_col_idx2 = item_icon_ptn_get(app, item_base_tbl[arg3] + arg1);
                                        app.item_chk_cnt = arg2;
                                        app.scr_flg[1] = (sbyte)item_chk(app, item_base_tbl[arg3] + arg1, 0);
                                        app.item_clr_flg |= 1 << (app.item_clr_cnt & KEY_DIR_18);
                                        app.item_clr_cnt++;
                                    }
                                }
                            } else {
                                // Without '(' two fixed digits give the item number directly, and
                                // only scr_flg[1] and the mask change. i++ plus the loop step
                                // consumes both digits.
                                if (c == 'i' && put_cnt >= 65534) {
                                    if ((app.item_set_flg & (1 << app.item_set_cnt)) == 0) {
                                        arg1 = int.Parse(menustr.Substring(i, 2));
                                        app.scr_flg[1] = (sbyte)item_chk(app, arg1, 1);
                                        app.item_set_flg |= 1 << (app.item_set_cnt & KEY_DIR_18);
                                        app.item_set_cnt++;
                                    }
                                } else {
                                    if (put_cnt >= 65534) {
                                        arg1 = int.Parse(menustr.Substring(i, 2));
                                        if ((app.item_clr_flg & (1 << app.item_clr_cnt)) == 0) {
                                            app.scr_flg[1] = (sbyte)item_chk(app, arg1, 0);
                                            app.item_clr_flg |= 1 << (app.item_clr_cnt & KEY_DIR_18);
                                            app.item_clr_cnt++;
                                        }
                                    }
                                }
                                i++;
                            }
                            break;

                        case 'j':
                            //--------------------------------
                            // 条件ジャンプの条件チェック
                            //--------------------------------
                            app.str_num_idx = i + 1;
                            // j tests conditions and picks a jump target. It acts only on passes
                            // at or above 65534 while msg_if_jyoken is -1; otherwise the list is
                            // only skipped to ')'. arg2 is 0 while conditions are read. arg1
                            // becomes 1 as soon as one fails, and later serves as an index into
                            // the stored targets.
                            app.str_end_cod = '\0';
                            arg1 = arg2 = 0;
                            if (put_cnt >= 65534 && app.msg_if_jyoken == -1) {
                                app.msg_if_jmp_cnt = 0;
                                // Each turn of the loop reads one item. Conditions end at '&',
                                // ':', ',' or ')', and targets at '#', ':', ',' or ')'. Conditions
                                // chained before a ':' must all hold for arg1 to stay 0.
                                while (app.str_end_cod != ')') {
                                    if (arg2 == 0) {
                                        msg_cmd_get(app, menustr, app.str_num_idx, "&:,)");
                                        if (app.msg_num_cnt > 0) {
                                            // Each test sets arg1 to 1 when it fails. fon needs
                                            // bit 0 of the flag set, fof needs it clear, and feq
                                            // needs equality. fde passes when the flag is at least
                                            // the value, fse when it is at most. A name that
                                            // matches no test leaves arg1 as it is.
                                            if (app.msg_cmd_str == "fon") {
                                                if ((app.scr_flg[app.msg_num[0]] & 1) == 0) {
                                                    arg1 = 1;
                                                }
                                            } else if (app.msg_cmd_str == "fof") {
                                                if ((app.scr_flg[app.msg_num[0]] & 1) != 0) {
                                                    arg1 = 1;
                                                }
                                            } else if (app.msg_cmd_str == "feq") {
                                                if (app.scr_flg[app.msg_num[0]] != app.msg_num[1]) {
                                                    arg1 = 1;
                                                }
                                            } else if (app.msg_cmd_str == "fde") {
                                                if (app.scr_flg[app.msg_num[0]] < app.msg_num[1]) {
                                                    arg1 = 1;
                                                }
                                            } else if (app.msg_cmd_str == "fse") {
                                                if (app.scr_flg[app.msg_num[0]] > app.msg_num[1]) {
                                                    arg1 = 1;
                                                }
                                            } else if (app.msg_cmd_str == "heq") {
                                                // heq and hne compare through hensu_chk_data_get
                                                // after hen_calc_chk on the same variable. hde and
                                                // hse test scr_hensu directly, passing at or above
                                                // and at or below the value. hbit passes when
                                                // sint_bit_get returns nonzero for bit number
                                                // msg_num[2] + 1.
                                                hen_calc_chk(app, app.msg_num[0]);
                                                if (hensu_chk_data_get(app, app.msg_num[0], app.msg_num[1]) != app.msg_num[1]) {
                                                    arg1 = 1;
                                                }
                                            } else if (app.msg_cmd_str == "hne") {
                                                hen_calc_chk(app, app.msg_num[0]);
                                                if (hensu_chk_data_get(app, app.msg_num[0], app.msg_num[1]) == app.msg_num[1]) {
                                                    arg1 = 1;
                                                }
                                            } else if (app.msg_cmd_str == "hde") {
                                                hen_calc_chk(app, app.msg_num[0]);
                                                if (app.scr_hensu[app.msg_num[0]] < app.msg_num[1]) {
                                                    arg1 = 1;
                                                }
                                            } else if (app.msg_cmd_str == "hse") {
                                                hen_calc_chk(app, app.msg_num[0]);
                                                if (app.scr_hensu[app.msg_num[0]] > app.msg_num[1]) {
                                                    arg1 = 1;
                                                }
                                            } else if (app.msg_cmd_str == "hbit") {
                                                hen_calc_chk(app, app.msg_num[0]);
                                                if (sint_bit_get(app, app.scr_hensu, app.msg_num[0], app.msg_num[1], app.msg_num[2] + 1) == 0) {
                                                    arg1 = 1;
                                                }
                                            } else if (app.msg_cmd_str == "ieq") {
                                                // Item tests map an item number n,
                                                // item_base_tbl[category] + index, to a flag. Below
                                                // 265 the flag is scr_flg[560 + n], otherwise
                                                // scr_flg[500 + n - 265], so n = 270 reads
                                                // scr_flg[505]. Only the low 8 bits are compared
                                                // with msg_num[2].
                                                k = app.msg_num[0];
                                                if (item_base_tbl[k] + app.msg_num[1] < 265) {
                                                    flgIdx = 560 + item_base_tbl[k] + app.msg_num[1];
                                                } else {
                                                    flgIdx = 500 + item_base_tbl[k] + app.msg_num[1] - 265;
                                                }
                                                if ((app.scr_flg[flgIdx] & 255) != app.msg_num[2]) {
                                                    arg1 = 1;
                                                }
                                            } else if (app.msg_cmd_str == "ide") {
                                                k = app.msg_num[0];
                                                if (item_base_tbl[k] + app.msg_num[1] < 265) {
                                                    flgIdx = 560 + item_base_tbl[k] + app.msg_num[1];
                                                } else {
                                                    flgIdx = 500 + item_base_tbl[k] + app.msg_num[1] - 265;
                                                }
                                                if ((app.scr_flg[flgIdx] & 255) < app.msg_num[2]) {
                                                    arg1 = 1;
                                                }
                                            } else if (app.msg_cmd_str == "ise") {
                                                k = app.msg_num[0];
                                                if (item_base_tbl[k] + app.msg_num[1] < 265) {
                                                    flgIdx = 560 + item_base_tbl[k] + app.msg_num[1];
                                                } else {
                                                    flgIdx = 500 + item_base_tbl[k] + app.msg_num[1] - 265;
                                                }
                                                if ((app.scr_flg[flgIdx] & 255) > app.msg_num[2]) {
                                                    arg1 = 1;
                                                }
                                            } else if (app.msg_cmd_str == "geq") {
                                                // geq, gde and gse compare the value sint_get reads
                                                // at 242 with the first number. sklchk passes when
                                                // the bit for skill msg_num[1] + 1 is set in the
                                                // block at 368 + member × 8, the same block that
                                                // sklset writes.
                                                if (sint_get(app, app.scr_hensu, 242) != app.msg_num[0]) {
                                                    arg1 = 1;
                                                }
                                            } else if (app.msg_cmd_str == "gde") {
                                                if (sint_get(app, app.scr_hensu, 242) < app.msg_num[0]) {
                                                    arg1 = 1;
                                                }
                                            } else if (app.msg_cmd_str == "gse") {
                                                if (sint_get(app, app.scr_hensu, 242) > app.msg_num[0]) {
                                                    arg1 = 1;
                                                }
                                            } else if (app.msg_cmd_str == "sklchk") {
                                                if (sint_bit_get(app, app.scr_hensu, 368 + app.msg_num[0] * 8, 8, app.msg_num[1] + 1) == 0) {
                                                    arg1 = 1;
                                                }
                                            }

                                            // A ':' after a condition ends the conditions, so the
                                            // items that follow are read as jump targets.
                                            if (app.str_end_cod == ':') {
                                                arg2 = 1;
                                            }
                                        }
                                    } else {
                                        // A target starting with a quote sets msg_if_jmp_lavel_adr
                                        // to 1 for that entry. A target is a label alone, using
                                        // the map in scr_hensu[267], or, when a ',' follows the
                                        // first number, map, x, y, facing and label; x, y and
                                        // facing default to -1. Targets are separated by ':',
                                        // because a ',' would start the long form.
                                        app.msg_if_jmp_lavel_adr[app.msg_if_jmp_cnt] = 0;
                                        if (menustr[app.str_num_idx] == '\'') {
                                            app.msg_if_jmp_lavel_adr[app.msg_if_jmp_cnt] = 1;
                                        }
                                        mapNo = app.scr_hensu[267];
                                        label = str_num_get(app, menustr, app.str_num_idx, "#:,)");

                                        posX = posY = muki = -1;
                                        if (app.str_end_cod == ',') {
                                            mapNo = label;
                                            posX = str_num_get(app, menustr, app.str_num_idx, ",)");
                                            posY = str_num_get(app, menustr, app.str_num_idx, ",)");
                                            muki = str_num_get(app, menustr, app.str_num_idx, ",)");
                                            label = str_num_get(app, menustr, app.str_num_idx, "#:,)");
                                        }
                                        app.msg_if_jmp_map[app.msg_if_jmp_cnt] = mapNo;
                                        app.msg_if_jmp_lavel[app.msg_if_jmp_cnt] = label;
                                        app.msg_if_jmp_x[app.msg_if_jmp_cnt] = posX;
                                        app.msg_if_jmp_y[app.msg_if_jmp_cnt] = posY;
                                        app.msg_if_jmp_muki[app.msg_if_jmp_cnt] = muki;
                                        app.msg_if_jmp_cnt++;

                                        // '#' closes one clause. If its conditions held and its
                                        // first label is nonzero, the rest of the list is skipped
                                        // and only that target remains. Otherwise arg1, arg2 and
                                        // the target count are reset, so reading starts over with
                                        // the next clause's conditions, and the first clause whose
                                        // conditions all hold wins.
                                        if (app.str_end_cod == '#') {
                                            if (arg1 == 0) {
                                                if (app.msg_if_jmp_lavel[arg1] != 0) {
                                                    str_num_get(app, menustr, app.str_num_idx, ")");
                                                    app.msg_if_jmp_cnt = 1;
                                                } else {
                                                    arg1 = arg2 = 0;
                                                    app.msg_if_jmp_cnt = 0;
                                                }
                                            } else {
                                                arg1 = arg2 = 0;
                                                app.msg_if_jmp_cnt = 0;
                                            }
                                        }
                                    }
                                }
                                // arg1 is 0 when every condition held and 1 otherwise, so success
                                // chooses the first stored target and failure the second. One
                                // failing condition with two targets gives msg_if_jyoken 1. A
                                // label of 0 chooses nothing and clears the count, and a failed
                                // condition with a single target chooses nothing.
                                if (arg1 < app.msg_if_jmp_cnt) {
                                    if (app.msg_if_jmp_lavel[arg1] != 0) {
                                        app.msg_if_jyoken = arg1;
                                    } else {
                                        app.msg_if_jmp_cnt = 0;
                                    }
                                }
                            } else {
                                // On other passes, or when a target is already chosen, the
                                // argument text is only skipped.
                                str_num_get(app, menustr, app.str_num_idx, ")");
                            }

                            i = app.str_num_idx - 1;
                            break;

                        case 'J':
                        case 'R':
                            //--------------------------------
                            // 強制ジャンプ
                            //--------------------------------
                            peek = src[i];
                            // J and R need '(' and read a label, or map, x, y, facing and label
                            // when a ',' follows the first number; missing parts default to the
                            // map in scr_hensu[267] and -1. Only one jump is stored, while
                            // msg_jmp_flg is 0: a quote before the first number gives 3, R gives 2
                            // and J gives 1.
                            if (peek == '(') {
                                quoted = 0;
                                app.str_num_idx = i + 1;

                                mapNo = app.scr_hensu[267];
                                if (menustr[app.str_num_idx] == '\'') {
                                    quoted = 1;
                                }

                                label = str_num_get(app, menustr, app.str_num_idx, ",)");
                                posX = posY = muki = -1;
                                if (app.str_end_cod == ',') {
                                    mapNo = label;
                                    posX = str_num_get(app, menustr, app.str_num_idx, ",)");
                                    posY = str_num_get(app, menustr, app.str_num_idx, ",)");
                                    muki = str_num_get(app, menustr, app.str_num_idx, ",)");
                                    label = str_num_get(app, menustr, app.str_num_idx, ",)");
                                }
                                i = app.str_num_idx - 1;
                                if (put_cnt >= 65534) {
                                    if (app.msg_jmp_flg == 0) {
                                        if (quoted != 0) {
                                            app.msg_jmp_flg = 3;
                                        } else if (c == 'R') {
                                            app.msg_jmp_flg = 2;
                                        } else {
                                            app.msg_jmp_flg = 1;
                                        }
                                        app.msg_jmp_lavel = label;
                                        app.msg_jmp_map = mapNo;
                                        app.msg_jmp_x = posX;
                                        app.msg_jmp_y = posY;
                                        app.msg_jmp_muki = muki;
                                    }
                                }
                            }
                            break;

                        case 'c':
                            //--------------------------------
                            // 制御コマンド集
                            //--------------------------------
                            app.str_num_idx = i + 1;
                            // c runs a list of commands separated by ','. msg_cmd_get leaves a
                            // name in msg_cmd_str and its numbers in msg_num, counted by
                            // msg_num_cnt. A command acts only on passes at or above 65534 and
                            // only when it came with at least one number. The text is read on
                            // every pass, so i ends after ')'.
                            app.str_end_cod = '\0';
                            while (app.str_end_cod != ')') {
                                msg_cmd_get(app, menustr, app.str_num_idx, ",)");
                                if (put_cnt >= 65534 && app.msg_num_cnt > 0) {
                                    //--------------------------------
                                    // 体力を回復する
                                    // 引数…1＝全回復、2＝１／４回復、その他＝１／２回復
                                    //--------------------------------
                                    if (app.msg_cmd_str == "yad") {
                                        // yad works on slots 0 to 3 by number. Argument 1 sets the
                                        // value at 278 + 2k to chr_hp_get(k, 0), sets
                                        // scr_hensu[286 + k] to the sum of [290 + k], [306 + k]
                                        // and [294 + k], and keeps only the top bit of [464 + k].
                                        // Argument 2 adds a quarter of chr_hp_get(k, 0) and half
                                        // the sum, and other arguments add half of both, capped:
                                        // full 200 and current 50 give 100 with argument 2 and 150
                                        // with 3.
                                        for (k = 0; k < 4; k++) {
                                            if (app.msg_num[0] == 1) {
                                                sint_set(app, app.scr_hensu, 278 + (k << 1), chr_hp_get(app, k, 0));
                                                app.scr_hensu[286 + k] = (short)(app.scr_hensu[290 + k] + app.scr_hensu[306 + k] + app.scr_hensu[294 + k]);
                                                app.scr_hensu[464 + k] &= short.MinValue;
                                            } else if (app.msg_num[0] == 2) {
                                                sint_add(app, app.scr_hensu, 278 + (k << 1), chr_hp_get(app, k, 0) >> 2);
                                                app.scr_hensu[286 + k] += (short)((app.scr_hensu[290 + k] + app.scr_hensu[306 + k] + app.scr_hensu[294 + k]) >> 1);
                                                if (chr_hp_get(app, k, 1) > chr_hp_get(app, k, 0)) {
                                                    sint_set(app, app.scr_hensu, 278 + (k << 1), chr_hp_get(app, k, 0));
                                                }
                                                if (app.scr_hensu[286 + k] > app.scr_hensu[290 + k] + app.scr_hensu[306 + k] + app.scr_hensu[294 + k]) {
                                                    app.scr_hensu[286 + k] = (short)(app.scr_hensu[290 + k] + app.scr_hensu[306 + k] + app.scr_hensu[294 + k]);
                                                }
                                            } else {
                                                sint_add(app, app.scr_hensu, 278 + (k << 1), chr_hp_get(app, k, 0) >> 1);
                                                app.scr_hensu[286 + k] += (short)((app.scr_hensu[290 + k] + app.scr_hensu[306 + k] + app.scr_hensu[294 + k]) >> 1);
                                                if (chr_hp_get(app, k, 1) > chr_hp_get(app, k, 0)) {
                                                    sint_set(app, app.scr_hensu, 278 + (k << 1), chr_hp_get(app, k, 0));
                                                }
                                                if (app.scr_hensu[286 + k] > app.scr_hensu[290 + k] + app.scr_hensu[306 + k] + app.scr_hensu[294 + k]) {
                                                    app.scr_hensu[286 + k] = (short)(app.scr_hensu[290 + k] + app.scr_hensu[306 + k] + app.scr_hensu[294 + k]);
                                                }
                                            }
                                        }
                                    } else if (app.msg_cmd_str == "ot_set") {
                                        //---------------------------------
                                        // ＯＴ装備品描画制御
                                        //---------------------------------
                                        if (app.scr_hensu[428] != -1 && (app.sys_save[KEY_DIR_6] != 0 || app.scr_hensu[428] != 274)) {
                                            // The item in scr_hensu[428] is used unless it is -1,
                                            // or it is 274 while sys_save[KEY_DIR_6] is 0. Its
                                            // number picks a color category: below
                                            // KEY_DIR_ANA_ALL3 gives 0, below 144 gives 1, below
                                            // 265 gives 2, and anything else 4. Color, drawing
                                            // color and icon are set, and for items other than 274
                                            // item_chk gets the count in scr_hensu[442] and mode
                                            // 1. Otherwise color and icon are cleared.
                                            arg3 = 4;
                                            if (app.scr_hensu[428] < KEY_DIR_ANA_ALL3) {
                                                arg3 = 0;
                                            } else if (app.scr_hensu[428] < 144) {
                                                arg3 = 1;
                                            } else if (app.scr_hensu[428] < 265) {
                                                arg3 = 2;
                                            }
                                            app.item_col_idx = item_col_tbl[arg3];
                                            color = app.item_col_idx;

                                            app.item_col_idx2 = item_icon_ptn_get(app, app.scr_hensu[428]);
                                            if (app.scr_hensu[428] != 274) {
                                                app.item_chk_cnt = app.scr_hensu[442];
                                                item_chk(app, app.scr_hensu[428], 1);
                                            }
                                        } else {
                                            app.item_col_idx = 0;
                                            color = 0;
                                            app.item_col_idx2 = -1;
                                        }
                                        // When scr_hensu[529] is not -1, bit number scr_hensu[529]
                                        // + 1 is set in the block at 530. The counter at 505 is
                                        // then raised through Update_Counter in either case.
                                        if (app.scr_hensu[529] != -1) {
                                            sint_bit_set(app, app.scr_hensu, 530, 2, app.scr_hensu[529] + 1, 1);
                                        }
                                        Update_Counter(app, 505, 1);
                                    } else if (app.msg_cmd_str == "ot_end") {
                                        //--------------------------------
                                        // ＯＴ終了時の装備品状態を保存
                                        //--------------------------------
                                        if (app.sys_save[KEY_DIR_6] != 0 || app.scr_hensu[428] != 274) {
                                            // Only item 274 needs work here. When
                                            // sys_save[KEY_DIR_6] is set, the count in
                                            // scr_hensu[442] is added at kakin_hensu index 0 and
                                            // saved with data_idx_save_short. The sys_save entry
                                            // is then cleared and sys_save is saved with
                                            // data_idx_save.
                                            if (app.scr_hensu[428] == 274) {
                                                if (app.sys_save[KEY_DIR_6] != 0) {
                                                    sint_add(app, app.kakin_hensu, 0, app.scr_hensu[442]);
                                                    data_idx_save_short(app, app.kakin_hensu, 5, 0, 2);
                                                }
                                                app.sys_save[KEY_DIR_6] = 0;
                                                data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
                                            }
                                        }
                                    } else if (app.msg_cmd_str == "cof") {
                                        //--------------------------------
                                        // 行動キャラ削減
                                        // 引数…ＣＨＲＮＯ．
                                        //--------------------------------
                                        for (k = 0; k < 4; k++) {
                                            // cof finds the character number in the party list at
                                            // scr_hensu[269..272] and closes the gap, writing -1
                                            // into the last slot, so [2, 5, 7, -1] without 5
                                            // becomes [2, 7, -1, -1]. If every remaining member
                                            // reads 0 or less from chr_hp_get(id, 1), the value at
                                            // 278 + 2 × leader is set to 1.
                                            if (app.scr_hensu[269 + k] == app.msg_num[0]) {
                                                break;
                                            }
                                        }
                                        if (k < 4) {
                                            for (n = k; n < 3; n++) {
                                                app.scr_hensu[269 + n] = app.scr_hensu[269 + n + 1];
                                            }
                                            app.scr_hensu[269 + n] = -1;

                                            cnt = 0;
                                            for (k = 0; k < 4; k++) {
                                                if (app.scr_hensu[269 + k] < 0) {
                                                    break;
                                                }
                                                if (chr_hp_get(app, app.scr_hensu[269 + k], 1) <= 0) {
                                                    cnt++;
                                                }
                                            }
                                            if (k == cnt) {
                                                sint_set(app, app.scr_hensu, 278 + (app.scr_hensu[269] << 1), 1);
                                            }
                                        }
                                    } else if (app.msg_cmd_str == "con") {
                                        //--------------------------------
                                        // 行動キャラ追加
                                        // 引数…ＣＨＲＮＯ．
                                        //--------------------------------
                                        for (k = 0; k < 4; k++) {
                                            // con looks for the character or for the first empty
                                            // slot. Finding the character sets k to 4, so nothing
                                            // is added, and a full list of four adds nothing
                                            // either. Otherwise the character fills the empty
                                            // slot.
                                            if (app.scr_hensu[269 + k] == app.msg_num[0]) {
                                                k = 4;
                                                break;
                                            }
                                            if (app.scr_hensu[269 + k] < 0) {
                                                break;
                                            }
                                        }
                                        if (k < 4) {
                                            equipTbl = new int[] { 330, 338, 334, 533 };
                                            app.scr_hensu[269 + k] = (short)app.msg_num[0];

                                            // 持てる装備可数を越えていたら一つ削る
                                            for (k = 0; k < 4; k++) {
                                                // Each of the four equipment entries at 330, 338,
                                                // 334 and 533 plus the character number is checked
                                                // when it is 0 or more. If more than 99 of that item
                                                // are held, one is removed with item_chk, and bit
                                                // item + 1 is set in the block at 408.
                                                if (app.scr_hensu[equipTbl[k] + app.msg_num[0]] >= 0) {
                                                    if (get_have_item_num(app, app.scr_hensu[equipTbl[k] + app.msg_num[0]], 0) > 99) {
                                                        item_chk(app, app.scr_hensu[equipTbl[k] + app.msg_num[0]], 0);
                                                    }
                                                    sint_bit_set(app, app.scr_hensu, 408, KEY_DIR_7, app.scr_hensu[equipTbl[k] + app.msg_num[0]] + 1, 1);
                                                }
                                            }
                                        }
                                    } else if (app.msg_cmd_str == "psav") {
                                        //--------------------------------
                                        // パーティー配列と戦闘隊の退避・復帰
                                        // 引数0＝退避、1＝復帰
                                        //--------------------------------
                                        if (app.msg_num[0] == 0) {
                                            // psav with 0 copies the four party slots into scr_flg
                                            // starting at KEY_DIR_28, and each present member's
                                            // scr_hensu[514 + id] into scr_flg starting at
                                            // KEY_DIR_MENU; psav with 1 copies them back. The
                                            // values pass through sbyte, so they must fit
                                            // -128..127 to come back unchanged. Other arguments do
                                            // nothing.
                                            for (k = 0; k < 4; k++) {
                                                app.scr_flg[KEY_DIR_28 + k] = (sbyte)app.scr_hensu[269 + k];
                                                if (app.scr_hensu[269 + k] >= 0) {
                                                    app.scr_flg[KEY_DIR_MENU + k] = (sbyte)app.scr_hensu[514 + app.scr_hensu[269 + k]];
                                                }
                                            }
                                        } else if (app.msg_num[0] == 1) {
                                            for (k = 0; k < 4; k++) {
                                                app.scr_hensu[269 + k] = app.scr_flg[KEY_DIR_28 + k];
                                                if (app.scr_hensu[269 + k] >= 0) {
                                                    app.scr_hensu[514 + app.scr_hensu[269 + k]] = app.scr_flg[KEY_DIR_MENU + k];
                                                }
                                            }
                                        }
                                    } else if (app.msg_cmd_str == "cset") {
                                        //--------------------------------
                                        // MES内でのモブキャラ表示用の処理
                                        //--------------------------------
                                        if (app.msg_num[0] < 4) {
                                            // cset sets image_ptn[1] to KEY_DIR_15 plus the
                                            // argument when that is below 4, and otherwise to
                                            // KEY_DIR_15 plus the party leader's number in
                                            // scr_hensu[269].
                                            app.image_ptn[1] = (sbyte)(KEY_DIR_15 + app.msg_num[0]);
                                        } else {
                                            app.image_ptn[1] = (sbyte)(KEY_DIR_15 + app.scr_hensu[269]);
                                        }
                                    } else if (app.msg_cmd_str == "vlock") {
                                        //--------------------------------
                                        // ビューカメラ座標固定の切替
                                        // 引数　０＝固定解除　１＝カメラ座標を現在のスクロール位置に固定する。
                                        //--------------------------------
                                        if (app.scr_flg[KEY_DIR_0] != (sbyte)app.msg_num[0]) {
                                            // vlock acts only when the argument differs from
                                            // scr_flg[KEY_DIR_0], and then flips the flag, so an
                                            // argument of 2 while locked unlocks. Locking copies
                                            // scr_x and scr_y to both the view target and the
                                            // current view, so the camera holds the scroll it had.
                                            if (app.scr_flg[KEY_DIR_0] == 0) {
                                                app.scr_flg[KEY_DIR_0] = 1;
                                                viewPos = app.scr_x;
                                                app.view_object_x = viewPos;
                                                app.view_x = viewPos;
                                                viewPos = app.scr_y;
                                                app.view_object_y = viewPos;
                                                app.view_y = viewPos;
                                            } else {
                                                app.scr_flg[KEY_DIR_0] = 0;
                                            }
                                        }
                                    } else if (app.msg_cmd_str == "vchar") {
                                        //--------------------------------
                                        // ビューカメラ用Ｍキャラ決定処理
                                        //--------------------------------
                                        viewNo = 0;
                                        // vchar binds view viewNo, which is 0 or the second
                                        // number, to a map character. Only when scr_hensu[543 +
                                        // viewNo] differs does it compute the scroll for that
                                        // character's position and save it into the v2 arrays. It
                                        // then records the character and passes the scroll limits
                                        // to v2_scr_stop_set.
                                        if (app.msg_num_cnt >= 2) {
                                            viewNo = app.msg_num[1];
                                        }
                                        if (app.scr_hensu[543 + viewNo] != (short)app.msg_num[0]) {
                                            chrNo = app.msg_num[0];
                                            map_stop_set(app, app.gchr_x[chrNo], app.gchr_y[chrNo]);
                                            scroll_base_pos_get(app, app.gchr_x[chrNo], app.gchr_y[chrNo]);
                                            app.v2_scr_x[viewNo] = app.scr_x;
                                            app.v2_scr_y[viewNo] = app.scr_y;
                                            app.v2_mini_scr_x[viewNo] = app.mini_scr_x;
                                            app.v2_mini_scr_y[viewNo] = app.mini_scr_y;
                                            app.scr_hensu[543 + viewNo] = (short)chrNo;
                                            v2_scr_stop_set(app, 0, app.scr_min_x, app.scr_min_y, app.scr_max_x, app.scr_max_y);
                                        }
                                    } else if (app.msg_cmd_str == "lset") {
                                        //--------------------------------
                                        // レベル設定
                                        // 引数１＝対象者
                                        // 引数２＝設定の仕方(0＝パーティー最高レベル＋引数３、
                                        //         1＝引数３のキャラと同じレベル、その他＝引数３－１)
                                        // 引数３＝加算値、キャラ番号または固定値
                                        //--------------------------------
                                        if (app.msg_num[0] < 4) {
                                            // lset works on member numbers below 4, and a level of
                                            // -1 means no change, so a level is never lowered.
                                            // Mode 0 adds the third number to the party's highest
                                            // level, only when that exceeds the member's own:
                                            // party max 20, own 15 and add 2 give 22, capped at
                                            // 998. Mode 1 copies the level of the character in the
                                            // third number, and other modes use the third number
                                            // minus 1. A new level runs lvup_dat_set and
                                            // bskill_master_chk.
                                            level = app.msg_num[2];
                                            if (app.msg_num[1] == 0) {
                                                maxLv = app.scr_hensu[273 + app.msg_num[0]];
                                                for (k = 0; k < 4; k++) {
                                                    if (app.scr_hensu[269 + k] >= 0 && maxLv < app.scr_hensu[273 + app.scr_hensu[269 + k]]) {
                                                        maxLv = app.scr_hensu[273 + app.scr_hensu[269 + k]];
                                                    }
                                                }
                                                if (maxLv > app.scr_hensu[273 + app.msg_num[0]]) {
                                                    maxLv += level;
                                                    if (maxLv <= app.scr_hensu[273 + app.msg_num[0]]) {
                                                        maxLv = -1;
                                                    } else if (maxLv >= 998) {
                                                        maxLv = 998;
                                                    }
                                                    level = maxLv;
                                                } else {
                                                    level = -1;
                                                }
                                            } else if (app.msg_num[1] == 1) {
                                                level = app.scr_hensu[273 + level];
                                                if (level < app.scr_hensu[273 + app.msg_num[0]]) {
                                                    level = -1;
                                                }
                                            } else {
                                                level--;
                                                if (level < app.scr_hensu[273 + app.msg_num[0]]) {
                                                    level = -1;
                                                }
                                            }
                                            if (level >= 0) {
                                                app.scr_hensu[273 + app.msg_num[0]] = (short)level;
                                                lvup_dat_set(app, app.msg_num[0], 2);
                                                bskill_master_chk(app, btl_narabi_idx_get(app, app.msg_num[0]), 1);
                                            }
                                        }
                                    } else if (app.msg_cmd_str == "ydplt") {
                                        //--------------------------------
                                        // プレート表示判定フラグのセット
                                        //--------------------------------
                                        app.yad_plate_flg = (sbyte)app.msg_num[0];
                                    } else if (app.msg_cmd_str == "mwin") {
                                        //--------------------------------
                                        // MES描画ウィンドウの表示切替命令
                                        //--------------------------------
                                        if (app.scr_msg_disp_up_flg != app.msg_num[0]) {
                                            app.scr_msg_disp_up_flg = (sbyte)app.msg_num[0];
                                        }
                                    } else if (app.msg_cmd_str == "mbit") {
                                        //--------------------------------
                                        // MES用符号付変数のビット設定
                                        //--------------------------------
                                        sint_bit_set(app, app.scr_hensu, 633, 3, 0 + app.msg_num[0] + 1, 1);
                                    } else if (app.msg_cmd_str == "clrsav") {
                                        //--------------------------------
                                        // データクリアー前の共通処理。
                                        // 現在のデータを退避し、主人公・国・座標等を初期値に戻す。
                                        //--------------------------------
                                        if (app.mes_clear_save_flg == 0) {
                                            // clrsav runs once while mes_clear_save_flg is 0. It
                                            // restores the four slots as yad with 1 does, copies
                                            // 901 flags and 1669 variables into mem_flg and
                                            // mem_hensu, and resets fields in those copies only.
                                            // The live scr_ arrays keep their values. Start map,
                                            // country and position depend on mem_flg[163], and
                                            // positions are stored as twice the listed numbers.
                                            for (k = 0; k < 4; k++) {
                                                sint_set(app, app.scr_hensu, 278 + (k << 1), chr_hp_get(app, k, 0));
                                                app.scr_hensu[286 + k] = (short)(app.scr_hensu[290 + k] + app.scr_hensu[306 + k] + app.scr_hensu[294 + k]);
                                                app.scr_hensu[464 + k] &= short.MinValue;
                                            }
                                            for (k = 0; k < 901; k++) {
                                                app.mem_flg[k] = app.scr_flg[k];
                                            }
                                            for (k = 0; k < 1669; k++) {
                                                app.mem_hensu[k] = app.scr_hensu[k];
                                            }
                                            app.mem_hensu[3] = 0;  //  Ｇ
                                            app.mem_hensu[0] = 0;  //  ＬＶ
                                            app.mem_hensu[2] = 0;  //  ＥＸＰ
                                            app.mem_flg[KEY_DIR_23] = 0;   //  一人旅フラグ
                                            app.mem_hensu[10] = 200;       //  ＨＰ
                                            app.mem_hensu[11] = 200;       //  ＷＨＰ
                                            app.mem_hensu[7] = 1;          //  方向

                                            if (app.mem_flg[163] == 0) {            // ＯＴ主人公
                                                app.mem_hensu[267] = KEY_DIR_MOVE;  //  ＭＡＰ
                                                app.mem_hensu[229] = KEY_DIR_MOVE;  //  国
                                                app.mem_hensu[551] = 660 * 2;       //  Ｘ
                                                app.mem_hensu[552] = 200 * 2;       //  Ｙ
                                            } else {
                                                app.mem_hensu[267] = KEY_DIR_11;    //  ＭＡＰ
                                                app.mem_hensu[229] = KEY_DIR_11;    //  国
                                                app.mem_hensu[551] = 1840 * 2;      //  Ｘ
                                                app.mem_hensu[552] = 740 * 2;       //  Ｙ
                                            }
                                            app.mem_hensu[90] = 1;     //  パーティー人数
                                            app.mem_hensu[667] = 1;    //  味方の数

                                            app.mes_clear_save_flg = 1;
                                            app.mem_flg[198] = 0;  //転職フラグクリア
                                            app.mem_flg[163] = 0;
                                            app.mem_flg[KEY_DIR_MAX] = 0;
                                        }
                                    } else if (app.msg_cmd_str == "sklset") {
                                        //--------------------------------
                                        // スキル習得(引数１＝パーティーのオーダー番号、引数２＝SKILL番号)
                                        //--------------------------------
                                        if (sint_bit_get(app, app.scr_hensu, 368 + (app.msg_num[0] * 8), 8, app.msg_num[1] + 1) == 0) {
                                            // The skill bit is set only while it is clear, so
                                            // have_skill_list_add runs once per skill however
                                            // often the command is met.
                                            sint_bit_set(app, app.scr_hensu, 368 + (app.msg_num[0] * 8), 8, app.msg_num[1] + 1, 1);
                                            //--------------------------------
                                            // スキル一覧表に登録
                                            //--------------------------------
                                            have_skill_list_add(app, app.msg_num[0], app.msg_num[1]);
                                        }
                                    } else if (app.msg_cmd_str == "equ_reset") {
                                        //--------------------------------
                                        // 装備品を外して装備欄をブランクにする処理。
                                        //--------------------------------
                                        member = app.msg_num[0];
                                        // Equipment is taken off through item_soubi only when the
                                        // member number is below 4 and scr_hensu[330 + member]
                                        // holds 61.
                                        if (member < 4 && app.scr_hensu[330 + member] == 61) {
                                            item_soubi(app, 0, 9999, member, -1);
                                        }
                                    } else if (app.msg_cmd_str == "sg_set") {
                                        //--------------------------------
                                        // スキルゲージ加算（引数１＝変更する人 引数２＝加算値）
                                        //--------------------------------
                                        member = app.msg_num[0];
                                        // The member number is checked against 4 before
                                        // bskill_gauge_add receives it with the amount.
                                        if (member < 4) {
                                            bskill_gauge_add(app, member, app.msg_num[1]);
                                        }
                                    } else if (app.msg_cmd_str == "msg_up") {
                                        //--------------------------------
                                        // MES文中でのウィンドウサイズアップフラグ
                                        //--------------------------------
                                        app.scr_msg_up_flg = 1;
                                    } else if (app.msg_cmd_str == "half") {
                                        //--------------------------------
                                        // 半分間引きエフェクト起動
                                        //--------------------------------
                                        if (app.scr_flg[KEY_DIR_MAX] != app.msg_num[0] || (app.msg_num[0] >= 1 && sint_cmp(app, app.scr_hensu, 231, app.msg_num[1]) != 0)) {
                                            // half stores its mode in scr_flg[KEY_DIR_MAX] when
                                            // the mode changes, or when a nonzero mode comes with
                                            // a value that sint_cmp finds different from the one
                                            // at 231. The value is stored only for a nonzero mode,
                                            // so mode 0 leaves 231 as it was.
                                            app.scr_flg[KEY_DIR_MAX] = (sbyte)app.msg_num[0];
                                            if (app.scr_flg[KEY_DIR_MAX] != 0) {
                                                sint_set(app, app.scr_hensu, 231, app.msg_num[1]);
                                            }
                                        }
                                    } else if (app.msg_cmd_str == "win_put") {
                                        //--------------------------------
                                        // メッセージウィンドウを表示状態にしておくコマンド
                                        //--------------------------------
                                        if (app.scr_msg_win_put_flg != app.msg_num[0]) {
                                            app.scr_msg_win_put_flg = (sbyte)app.msg_num[0];
                                        }
                                    } else if (app.msg_cmd_str == "sh_msg") {
                                        //--------------------------------
                                        // ＳＨＯＰ専用のメッセージフラグのオン／オフコマンド。
                                        // オンの間はメッセージを一括表示する。
                                        //--------------------------------
                                        if (app.scr_msg_shop_msg_flg != (sbyte)app.msg_num[0]) {
                                            // sh_msg stores a changed state, and switching it on
                                            // sets not_flip_cnt to 2. While it is on, each command
                                            // pass that meets it sets scr_msg_put_cnt to
                                            // scr_msg_cnt_max.
                                            app.scr_msg_shop_msg_flg = (sbyte)app.msg_num[0];
                                            if (app.scr_msg_shop_msg_flg != 0) {
                                                app.not_flip_cnt = 2;
                                            }
                                        }
                                        if (app.scr_msg_shop_msg_flg != 0) {
                                            app.scr_msg_put_cnt = app.scr_msg_cnt_max;
                                        }
                                    } else if (app.msg_cmd_str == "enc_lok") {
                                        //--------------------------------
                                        // モンスターエンカウントロック用
                                        //--------------------------------
                                        if (app.scr_hensu[549] != app.msg_num[0]) {
                                            // enc_lok, tre_lok and escnum each store their
                                            // argument, when it differs, in one variable: 549, 550
                                            // or 237. Index 237 is the number that the escape
                                            // lookup in the t code matches against.
                                            app.scr_hensu[549] = (short)app.msg_num[0];
                                        }
                                    } else if (app.msg_cmd_str == "tre_lok") {
                                        //--------------------------------
                                        // 宝箱ロック用
                                        //--------------------------------
                                        if (app.scr_hensu[550] != app.msg_num[0]) {
                                            app.scr_hensu[550] = (short)app.msg_num[0];
                                        }
                                    } else if (app.msg_cmd_str == "escnum") {
                                        //--------------------------------
                                        // 脱出先番号の変更命令。
                                        //--------------------------------
                                        if (app.scr_hensu[237] != app.msg_num[0]) {
                                            app.scr_hensu[237] = (short)app.msg_num[0];
                                        }
                                    } else if (app.msg_cmd_str == "mckl") {
                                        //--------------------------------
                                        // 移動しているＭＡＰキャラの移動を強制終了する処理。
                                        //--------------------------------
                                        if (app.move_chr_cnt > 0 && move_chr_chk(app, app.msg_num[0]) != -1) {
                                            // mckl acts only when some character is moving and
                                            // move_chr_chk finds this one. It cancels a pending
                                            // after-move event for the character and kills its
                                            // move, then sets the target x and y to where it
                                            // stands. A nonzero old z is cleared along with z, and
                                            // the z target goes back to gchr_make_z.
                                            if (app.move_aft_eve == app.msg_num[0]) {
                                                app.move_aft_eve = -1;
                                            }
                                            move_chr_kill(app, app.msg_num[0]);
                                            if (app.gchr_object_x[app.msg_num[0]] != app.gchr_x[app.msg_num[0]]) {
                                                app.gchr_object_x[app.msg_num[0]] = app.gchr_x[app.msg_num[0]];  // 移動先Ｘ座標
                                            }
                                            if (app.gchr_object_y[app.msg_num[0]] != app.gchr_y[app.msg_num[0]]) {
                                                app.gchr_object_y[app.msg_num[0]] = app.gchr_y[app.msg_num[0]];  // 移動先Ｙ座標
                                            }
                                            if (app.gchr_old_z[app.msg_num[0]] != 0) {
                                                app.gchr_old_z[app.msg_num[0]] = 0;
                                                app.gchr_z[app.msg_num[0]] = 0;                    // Ｚ座標
                                                app.gchr_object_z[app.msg_num[0]] = app.gchr_make_z[app.msg_num[0]];  // 移動先Ｚ座標
                                            }
                                        }
                                    } else if (app.msg_cmd_str == "mycs") {
                                        //--------------------------------
                                        // 移動床制御キャラリストに追加
                                        //--------------------------------
                                        if (mov_yuka_ctrl_idx_get(app, app.msg_num[0]) == -1) {
                                            // mycs adds the character to the moving-floor control
                                            // list only if mov_yuka_ctrl_idx_get does not find it
                                            // there, and mycc removes it only if found.
                                            mov_yuka_ctrl_chr_set(app, app.msg_num[0]);
                                        }
                                    } else if (app.msg_cmd_str == "mycc") {
                                        //--------------------------------
                                        // 移動床制御キャラリストから削除
                                        //--------------------------------
                                        if (mov_yuka_ctrl_idx_get(app, app.msg_num[0]) != -1) {
                                            mov_yuka_ctrl_chr_clr(app, app.msg_num[0]);
                                        }
                                    }
                                    // dortevia_soubi_chk runs after each command that reached this
                                    // point with numbers, whether or not its name matched one of
                                    // the branches above.
                                    dortevia_soubi_chk(app);
                                }
                            }
                            i = app.str_num_idx - 1;

                            break;

                        case 'V':
                            //--------------------------------
                            // 振動命令
                            //--------------------------------
                            if (put_cnt >= 65534) {
                                // V takes two fixed digits as the time for vib_time_set, used once
                                // while mes_vib_flg is 0. i++ plus the loop step consumes both
                                // digits on every pass.
                                arg1 = int.Parse(menustr.Substring(i, 2));
                                if (app.mes_vib_flg == 0) {
                                    vib_time_set(app, arg1);
                                    app.mes_vib_flg = 1;
                                }
                            }
                            i++;
                            break;

                        case 'e':
                            //--------------------------------
                            // 戦闘エフェクト発生／停止
                            //--------------------------------
                            result = 1;
                            // e makes the call return 1. It needs '(' and reads five numbers, and
                            // the first four go to effect_request as first, second, third, 0 and
                            // fourth. A second or third number of -1 is replaced by scr_hensu[234]
                            // or scr_hensu[235].
                            peek = src[i];
                            if (peek == '(') {
                                app.str_num_idx = i + 1;
                                arg2 = str_num_get(app, menustr, app.str_num_idx, ",)");
                                arg1 = str_num_get(app, menustr, app.str_num_idx, ",)");
                                arg3 = str_num_get(app, menustr, app.str_num_idx, ",)");
                                arg4 = str_num_get(app, menustr, app.str_num_idx, ",)");
                                arg5 = str_num_get(app, menustr, app.str_num_idx, ",)");
                                i = app.str_num_idx - 1;
                                if (arg1 == -1) {
                                    arg1 = app.scr_hensu[234];
                                }
                                if (arg3 == -1) {
                                    arg3 = app.scr_hensu[235];
                                }
                                if (put_cnt >= 65534 && (app.tefe_set_flg & (1 << app.tefe_set_cnt)) == 0) {
                                    // A first number of 9999 stops an effect instead: the effect
                                    // held in lock slot fifth − 1 is killed with efe_kill,
                                    // back_shake is cleared and the slot freed. Otherwise a
                                    // positive fifth number stores the new effect index in that
                                    // slot, so a later 9999 with the same slot can stop it. Each e
                                    // acts once per bit of tefe_set_flg.
                                    if (arg2 == 9999) {
                                        if (app.tefe_lock_tbl[arg5 - 1] >= 0) {
                                            efe_kill(app.tefe_lock_tbl[arg5 - 1]);
                                            back_shake = false;
                                            app.tefe_lock_tbl[arg5 - 1] = -1;
                                            app.tefe_lock_cnt--;
                                        }
                                    } else {
                                        app.battle_efe_idx = (short)effect_request(arg2, arg1, arg3, 0, arg4);
                                        if (arg5 > 0) {
                                            app.tefe_lock_tbl[arg5 - 1] = app.battle_efe_idx;
                                            app.tefe_lock_cnt++;
                                        }
                                    }
                                    app.tefe_set_flg |= 1 << (app.tefe_set_cnt & KEY_DIR_18);
                                    app.tefe_set_cnt++;
                                }
                            }
                            break;

                        case 't':
                            //--------------------------------
                            // ワープ先の指定
                            //--------------------------------
                            app.str_num_idx = i + 1;

                            // t builds a warp target that starts from map 207, character 0's
                            // current tile (pixel position divided by KEY_DIR_27) and its facing.
                            // Letters r, u, l and d set facing 0, 1, 2 and 3 and consume the next
                            // character, and x and y read tile numbers. Any other character is
                            // passed over until ')'.
                            mapNo = 207;                            // マップ番号
                            posX = app.gchr_x[0] / KEY_DIR_27;      // Ｘ座標
                            posY = app.gchr_y[0] / KEY_DIR_27;      // Ｙ座標
                            muki = app.gchr_muki[0];                // 向き
                            app.str_end_cod = '\0';

                            while (app.str_end_cod != ')') {
                                app.str_end_cod = src[app.str_num_idx];
                                app.str_num_idx++;
                                switch (app.str_end_cod) {
                                    case 'r':                // 向き右
                                        muki = 0;
                                        app.str_end_cod = src[app.str_num_idx];
                                        app.str_num_idx++;
                                        break;

                                    case 'u':                // 向き上
                                        muki = 1;
                                        app.str_end_cod = src[app.str_num_idx];
                                        app.str_num_idx++;
                                        break;

                                    case 'x':                // Ｘ座標
                                        posX = str_num_get(app, menustr, app.str_num_idx, ",)");
                                        break;

                                    case 'y':                // Ｙ座標
                                        posY = str_num_get(app, menustr, app.str_num_idx, ",)");
                                        break;

                                    // A number starting with '0' is parsed again from that '0'. It
                                    // becomes the map only when the character after the '0' is
                                    // 'x'; otherwise it is read and dropped.
                                    case '0':                // マップ番号指定
                                        peek = src[app.str_num_idx];
                                        mapArg = str_num_get(app, menustr, app.str_num_idx - 1, ",)");  // マップ番号
                                        if (peek == 'x') {
                                            mapNo = mapArg;
                                        }
                                        break;

                                    case 'l':                // 向き左
                                        muki = 2;
                                        app.str_end_cod = src[app.str_num_idx];
                                        app.str_num_idx++;
                                        break;

                                    case 'd':                // 向き下
                                        muki = 3;
                                        app.str_end_cod = src[app.str_num_idx];
                                        app.str_num_idx++;
                                        break;
                                }
                            }
                            i = app.str_num_idx - 1;

                            // The warp is stored once while mes_worp_flg is 0. Tiles are turned
                            // back into pixels by multiplying by KEY_DIR_27, and worpFlg is set to
                            // 2.
                            if (put_cnt >= 65534 && app.mes_worp_flg == 0) {
                                app.worpPosX = posX * KEY_DIR_27;
                                app.worpPosY = posY * KEY_DIR_27;
                                app.worpMuki = (sbyte)muki;
                                app.worpMap = (short)mapNo;
                                app.worpFlg = 2;
                                app.mes_worp_flg = 1;

                                //--------------------------------
                                // 脱出フラグ時は国ごとの脱出先を参照する。
                                //--------------------------------
                                if (app.scr_flg[KEY_DIR_ANA_ALL4] == 1) {
                                    // When scr_flg[KEY_DIR_ANA_ALL4] is 1, the target becomes the
                                    // escape point of the country in scr_hensu[229]. A row
                                    // starting with 9999 points into the map_escape_ex tables,
                                    // whose entries row[1] to row[1] + row[2] − 1 are searched for
                                    // one whose index + 1 equals scr_hensu[237]. A match supplies
                                    // map × 4, tile position and an optional new country; no match
                                    // keeps the player's map, pixel position and facing. The flag
                                    // then becomes 2.
                                    if (map_escape_tbl[app.scr_hensu[229]][0] == 9999) {
                                        escBase = map_escape_tbl[app.scr_hensu[229]][1];
                                        for (escIdx = 0; escIdx < map_escape_tbl[app.scr_hensu[229]][2]; escIdx++) {
                                            if (map_escape_ex_idx_tbl[escBase + escIdx] + 1 == app.scr_hensu[237]) {
                                                break;
                                            }
                                        }
                                        if (escIdx < map_escape_tbl[app.scr_hensu[229]][2]) {
                                            app.worpMap = (short)(map_escape_ex_tbl[escBase + escIdx][0] << 2);
                                            app.worpPosX = map_escape_ex_tbl[escBase + escIdx][1] * KEY_DIR_27;
                                            app.worpPosY = map_escape_ex_tbl[escBase + escIdx][2] * KEY_DIR_27;
                                            if (map_escape_ex_tbl[escBase + escIdx][3] >= 0) {
                                                app.scr_hensu[229] = map_escape_ex_tbl[escBase + escIdx][3];
                                                // A new country number from 1 to 8 is also copied
                                                // into scr_hensu[666]; country 0 and numbers above 8
                                                // leave it unchanged.
                                                if (app.scr_hensu[229] <= 8 && app.scr_hensu[229] != 0) {
                                                    app.scr_hensu[666] = app.scr_hensu[229]; // 属性強化戦闘地
                                                }
                                            }
                                        } else {
                                            app.worpMap = (short)(app.scr_hensu[267] << 2);
                                            app.worpPosX = app.gchr_x[0];   // X座標
                                            app.worpPosY = app.gchr_y[0];   // Y座標
                                            app.worpMuki = app.gchr_muki[0];// 向き
                                        }
                                    } else {
                                        app.worpMap = (short)(map_escape_tbl[app.scr_hensu[229]][0] << 2);
                                        app.worpPosX = map_escape_tbl[app.scr_hensu[229]][1] * KEY_DIR_27;
                                        app.worpPosY = map_escape_tbl[app.scr_hensu[229]][2] * KEY_DIR_27;
                                        if (map_escape_tbl[app.scr_hensu[229]][3] >= 0) {
                                            app.scr_hensu[229] = map_escape_tbl[app.scr_hensu[229]][3];
                                            if (app.scr_hensu[229] <= 8 && app.scr_hensu[229] != 0) {
                                                app.scr_hensu[666] = app.scr_hensu[229]; // 属性強化戦闘地
                                            }
                                        }
                                    }
                                    app.scr_flg[KEY_DIR_ANA_ALL4] = 2;
                                } else if (app.scr_flg[62] != 0) {
                                    app.worpPosX = app.scr_hensu[234];  // Ｘ座標
                                    app.worpPosY = app.scr_hensu[235];  // Ｙ座標
                                    app.worpMuki = (sbyte)app.scr_hensu[236];  // 向き
                                    app.scr_flg[KEY_DIR_ANA_ALL4] = 3;
                                }
                                // Any scr_hensu[245] other than 9999 is passed to flg_eve_sys_set
                                // after the warp is stored, whichever branch chose it.
                                if (app.scr_hensu[245] != 9999) {
                                    flg_eve_sys_set(app, app.scr_hensu[245]);
                                }
                            }
                            break;

                        case 'm':
                            //--------------------------------
                            // マップキャラ移動
                            //--------------------------------
                            paraCnt = new int[2];
                            // m builds a move of one or more parts for one map character, whose
                            // number is read from just after the letter up to '('. Each part is a
                            // parameter list ending in ')', kept in the wk_move arrays at ptIdx.
                            // '+(' starts the next part, while '+E', '+A' and '+L' set flags and
                            // skip four characters from the '+'. Scanning stops at the end of the
                            // string or at anything other than '+'.
                            aftEve = 0;
                            pyonFlg = 0;
                            cmdIdx = 0;
                            app.str_num_idx = i;
                            loopFlg = actFlg = ptIdx = 0;

                            chrNo = str_num_get(app, menustr, app.str_num_idx, "(");
                            moreParts = true;
                            while (moreParts) {
                                if (ptIdx == 0) {
                                    // Numbers 200 and 201 move the camera: the first part starts
                                    // from view 0's saved scroll, the view is placed there and the
                                    // speed is 6. Other numbers start from the character's
                                    // position and speed. Later parts start where the previous
                                    // part ends.
                                    if (chrNo == 200 || chrNo == 201) {
                                        viewPos = app.wk_move_pos_x[ptIdx] = (short)app.v2_scr_x[0];
                                        app.view_object_x = viewPos;
                                        app.view_x = viewPos;
                                        viewPos = app.wk_move_pos_y[ptIdx] = (short)app.v2_scr_y[0];
                                        app.view_object_y = viewPos;
                                        app.view_y = viewPos;
                                        app.wk_move_spd[ptIdx] = 6;
                                    } else {
                                        app.wk_move_pos_x[ptIdx] = app.gchr_x[chrNo];   // 移動先Ｘ座標
                                        app.wk_move_pos_y[ptIdx] = app.gchr_y[chrNo];   // 移動先Ｙ座標
                                        app.wk_move_spd[ptIdx] = app.gchr_spd[chrNo];
                                    }
                                } else {
                                    app.wk_move_pos_x[ptIdx] = app.wk_move_pos_x[ptIdx - 1];
                                    app.wk_move_pos_y[ptIdx] = app.wk_move_pos_y[ptIdx - 1];
                                    app.wk_move_spd[ptIdx] = app.wk_move_spd[ptIdx - 1];
                                }
                                // Every other field of a part starts empty: facing 127, no
                                // rotation, wait or jump, no flag bits, sound 99, and single-entry
                                // parameter arrays set to -1 or 0.
                                app.wk_move_muki[ptIdx] = 127; // (-1)向き
                                app.wk_move_ang[ptIdx] = 0;    // 回転
                                app.wk_move_wait[ptIdx] = 0;   // ウェイト
                                app.wk_move_jmp[ptIdx] = 0;    // ジャンプ
                                app.wk_move_flg_set[ptIdx] = app.wk_move_flg_clr[ptIdx] = 0;
                                app.wk_move_pyon_cnt[ptIdx] = 0;
                                app.wk_move_pyon_rot[ptIdx] = 0;
                                app.wk_move_ang_cnt[ptIdx] = 0;
                                app.wk_move_pru_cnt[ptIdx] = 0;
                                app.wk_move_efe_para[ptIdx][0] = 0;    // ＰＡＲＡ
                                app.wk_move_snd_para[ptIdx][0] = 99;   // パラ
                                for (l = 0; l < 1; l++) {
                                    app.wk_move_fset_para[ptIdx][l][0] = -1;
                                    app.wk_move_hset_para[ptIdx][l][0] = -1;
                                }
                                for (l = 0; l < 2; l++) {
                                    paraCnt[l] = 0;
                                }
                                for (l = 0; l < 1; l++) {
                                    app.wk_move_cmd_para[ptIdx][l][0] = 0;
                                }
                                cmdIdx = 0;
                                // A part that follows a 'pc' parameter starts at position 0,0 with
                                // a jump and keeps str_end_cod. So if 'pc' was the last parameter,
                                // the inner loop is skipped and the new part takes no parameters
                                // of its own.
                                if (pyonFlg != 0) {
                                    pyonFlg = 0;
                                    app.wk_move_pos_x[ptIdx] = app.wk_move_pos_y[ptIdx] = 0;
                                    app.wk_move_jmp[ptIdx] = 1;
                                } else {
                                    app.str_end_cod = '\0';
                                }
                                // Parameters are read up to ')'. Each case leaves str_num_idx
                                // after the character that ended it, either through str_num_get or
                                // by reading that character into str_end_cod.
                                while (app.str_end_cod != ')') {
                                    peek = src[app.str_num_idx];
                                    app.str_num_idx++;

                                    switch (peek) {
                                        case 'D':                  // 移動パラメータ
                                        case 'U':
                                            // D and U share the count paraCnt[0] with F, while H
                                            // counts in paraCnt[1]. These counts are the entry
                                            // index passed to scr_eve_move_para_set, and they
                                            // start again from 0 for each part.
                                            scr_eve_move_para_set(app, menustr, src, peek, ptIdx, paraCnt[0], 1);
                                            paraCnt[0]++;
                                            break;

                                        case 'E':                  // エフェクトパラメータ
                                            scr_eve_move_para_set(app, menustr, src, peek, ptIdx, 0, 5);
                                            break;

                                        case 'F':                  // フラグパラメータ
                                            scr_eve_move_para_set(app, menustr, src, peek, ptIdx, paraCnt[0], 2);
                                            paraCnt[0]++;
                                            break;

                                        case 'H':                  // 変数パラメータ
                                            scr_eve_move_para_set(app, menustr, src, peek, ptIdx, paraCnt[1], 2);
                                            paraCnt[1]++;
                                            break;

                                        case 'M':                  // サウンド
                                            // M splits its number into hundreds and remainder, so
                                            // 512 gives the sound values 5 and 12.
                                            arg1 = str_num_get(app, menustr, app.str_num_idx, ",)");
                                            app.wk_move_snd_para[ptIdx][0] = (sbyte)(arg1 / 100 & 255);
                                            app.wk_move_snd_para[ptIdx][1] = (sbyte)(arg1 % 100 & 255);
                                            break;

                                        case 'V':                  // コマンド
                                            // V stores the letter itself and its number as a
                                            // command entry and advances cmdIdx within the part.
                                            arg1 = str_num_get(app, menustr, app.str_num_idx, ",)");
                                            app.wk_move_cmd_para[ptIdx][cmdIdx][0] = (short)peek;
                                            app.wk_move_cmd_para[ptIdx][cmdIdx][1] = (short)arg1;
                                            cmdIdx++;
                                            break;

                                        case 'v':                  // 画面端基準の移動先指定
                                            // v places the target relative to the screen edge. r
                                            // starts at scr_x + scr_put_dot_size_x and l one tile
                                            // left of scr_x, and each then moves further out by
                                            // the given tiles and fraction. u and d do the same
                                            // vertically.
                                            peek = src[app.str_num_idx];
                                            app.str_num_idx++;
                                            arg2 = str_num_get(app, menustr, app.str_num_idx, ",)");
                                            switch (peek) {
                                                case 'r':
                                                    app.wk_move_pos_x[ptIdx] = (short)(app.scr_x + app.scr_put_dot_size_x);
                                                    app.wk_move_pos_x[ptIdx] += (short)(arg2 * KEY_DIR_27);
                                                    app.wk_move_pos_x[ptIdx] += (short)(app.str_num_dec * KEY_DIR_27 / app.str_num_car);
                                                    break;
                                                case 'u':
                                                    app.wk_move_pos_y[ptIdx] = (short)(app.scr_y - KEY_DIR_27);
                                                    app.wk_move_pos_y[ptIdx] -= (short)(arg2 * KEY_DIR_27);
                                                    app.wk_move_pos_y[ptIdx] -= (short)(app.str_num_dec * KEY_DIR_27 / app.str_num_car);
                                                    break;
                                                case 'l':
                                                    app.wk_move_pos_x[ptIdx] = (short)(app.scr_x - KEY_DIR_27);
                                                    app.wk_move_pos_x[ptIdx] -= (short)(arg2 * KEY_DIR_27);
                                                    app.wk_move_pos_x[ptIdx] -= (short)(app.str_num_dec * KEY_DIR_27 / app.str_num_car);
                                                    break;
                                                case 'd':
                                                    app.wk_move_pos_y[ptIdx] = (short)(app.scr_y + app.scr_put_dot_size_y);
                                                    app.wk_move_pos_y[ptIdx] += (short)(arg2 * KEY_DIR_27);
                                                    app.wk_move_pos_y[ptIdx] += (short)(app.str_num_dec * KEY_DIR_27 / app.str_num_car);
                                                    break;
                                            }
                                            break;

                                        case 'g':                  // 回転
                                            // g sets a rotation (r 1, u 0, l 3, d 2) with an
                                            // optional count. When no count follows, the separator
                                            // is consumed here instead.
                                            peek = src[app.str_num_idx];
                                            app.str_num_idx++;
                                            switch (peek) {
                                                case 'r':
                                                    app.wk_move_ang[ptIdx] = 1;
                                                    break;
                                                case 'u':
                                                    app.wk_move_ang[ptIdx] = 0;
                                                    break;
                                                case 'l':
                                                    app.wk_move_ang[ptIdx] = 3;
                                                    break;
                                                case 'd':
                                                    app.wk_move_ang[ptIdx] = 2;
                                                    break;
                                            }
                                            if (src[app.str_num_idx] != ',' && src[app.str_num_idx] != ')') {
                                                app.wk_move_ang_cnt[ptIdx] = (sbyte)str_num_get(app, menustr, app.str_num_idx, ",)");
                                            } else {
                                                app.str_end_cod = src[app.str_num_idx];
                                                app.str_num_idx++;
                                            }
                                            break;

                                        case 'x':                  // Ｘ座標
                                            // x and y set an absolute tile, converted with
                                            // KEY_DIR_27, plus a share of a tile from
                                            // app.str_num_dec / app.str_num_car after the parse. A
                                            // value of 255 means character 0's current position
                                            // instead.
                                            posX = str_num_get(app, menustr, app.str_num_idx, ",)");
                                            if (posX != 255) {
                                                app.wk_move_pos_x[ptIdx] = (short)(posX * KEY_DIR_27);
                                                app.wk_move_pos_x[ptIdx] += (short)(app.str_num_dec * KEY_DIR_27 / app.str_num_car);
                                            } else {
                                                app.wk_move_pos_x[ptIdx] = app.gchr_x[0];
                                            }
                                            break;

                                        case 'y':                  // Ｙ座標
                                            posY = str_num_get(app, menustr, app.str_num_idx, ",)");
                                            if (posY != 255) {
                                                app.wk_move_pos_y[ptIdx] = (short)(posY * KEY_DIR_27);
                                                app.wk_move_pos_y[ptIdx] += (short)(app.str_num_dec * KEY_DIR_27 / app.str_num_car);
                                            } else {
                                                app.wk_move_pos_y[ptIdx] = app.gchr_y[0];
                                            }
                                            break;

                                        case 's':                  // スピード
                                            // Speed is doubled when stored, so s3 stores 6.
                                            app.wk_move_spd[ptIdx] = (short)str_num_get(app, menustr, app.str_num_idx, ",)");
                                            app.wk_move_spd[ptIdx] *= 2;
                                            break;

                                        case 'w':                  // ウエイト
                                            app.wk_move_wait[ptIdx] = (short)str_num_get(app, menustr, app.str_num_idx, ",)");
                                            break;

                                        case 'r':                  // 歩数方向＋
                                            // r, u, l and d followed by a number move relative to
                                            // the part's current target, r and d adding and u and
                                            // l subtracting. Without a number they set the facing
                                            // to 0, 1, 2 or 3 and consume the separator.
                                            if (src[app.str_num_idx] != ',' && src[app.str_num_idx] != ')') {
                                                posX = str_num_get(app, menustr, app.str_num_idx, ",)");
                                                app.wk_move_pos_x[ptIdx] += (short)(posX * KEY_DIR_27);
                                                app.wk_move_pos_x[ptIdx] += (short)(app.str_num_dec * KEY_DIR_27 / app.str_num_car);
                                            } else {
                                                app.wk_move_muki[ptIdx] = 0;
                                                app.str_end_cod = src[app.str_num_idx];
                                                app.str_num_idx++;
                                            }
                                            break;

                                        case 'u':                  // 歩数方向−
                                            if (src[app.str_num_idx] != ',' && src[app.str_num_idx] != ')') {
                                                posY = str_num_get(app, menustr, app.str_num_idx, ",)");
                                                app.wk_move_pos_y[ptIdx] -= (short)(posY * KEY_DIR_27);
                                                app.wk_move_pos_y[ptIdx] -= (short)(app.str_num_dec * KEY_DIR_27 / app.str_num_car);
                                            } else {
                                                app.wk_move_muki[ptIdx] = 1;
                                                app.str_end_cod = src[app.str_num_idx];
                                                app.str_num_idx++;
                                            }
                                            break;

                                        case 'l':                  // 歩数方向−
                                            if (src[app.str_num_idx] != ',' && src[app.str_num_idx] != ')') {
                                                posX = str_num_get(app, menustr, app.str_num_idx, ",)");
                                                app.wk_move_pos_x[ptIdx] -= (short)(posX * KEY_DIR_27);
                                                app.wk_move_pos_x[ptIdx] -= (short)(app.str_num_dec * KEY_DIR_27 / app.str_num_car);
                                            } else {
                                                app.wk_move_muki[ptIdx] = 2;
                                                app.str_end_cod = src[app.str_num_idx];
                                                app.str_num_idx++;
                                            }
                                            break;

                                        case 'd':                  // 歩数方向＋
                                            if (src[app.str_num_idx] != ',' && src[app.str_num_idx] != ')') {
                                                posY = str_num_get(app, menustr, app.str_num_idx, ",)");
                                                app.wk_move_pos_y[ptIdx] += (short)(posY * KEY_DIR_27);
                                                app.wk_move_pos_y[ptIdx] += (short)(app.str_num_dec * KEY_DIR_27 / app.str_num_car);
                                            } else {
                                                app.wk_move_muki[ptIdx] = 3;
                                                app.str_end_cod = src[app.str_num_idx];
                                                app.str_num_idx++;
                                            }
                                            break;

                                        case 'f':                  // 記憶位置へジャンプ
                                            // f jumps to the position saved at scr_hensu[663] and
                                            // [664], with the facing from [518]. Like j, it sets
                                            // quick_save_flg to 2.
                                            app.wk_move_pos_x[ptIdx] = app.scr_hensu[663];
                                            app.wk_move_pos_y[ptIdx] = app.scr_hensu[664];
                                            app.wk_move_muki[ptIdx] = (sbyte)app.scr_hensu[518];
                                            app.wk_move_jmp[ptIdx] = 1;
                                            app.str_end_cod = src[app.str_num_idx];
                                            app.str_num_idx++;
                                            app.quick_save_flg = 2;
                                            break;

                                        case 'j':                  // ジャンプ
                                            app.wk_move_jmp[ptIdx] = 1;
                                            app.str_end_cod = src[app.str_num_idx];
                                            app.str_num_idx++;
                                            app.quick_save_flg = 2;
                                            break;

                                        case 't':
                                            // t, q, c and h each set or clear one bit in the
                                            // part's flag masks. A value of 1 goes to the set mask
                                            // and any other number to the clear mask.
                                            arg1 = str_num_get(app, menustr, app.str_num_idx, ",)");
                                            if (arg1 == 1) {
                                                app.wk_move_flg_set[ptIdx] |= SYS_KEY_BUTTON_ON;
                                            } else {
                                                app.wk_move_flg_clr[ptIdx] |= SYS_KEY_BUTTON_ON;
                                            }
                                            break;

                                        case 'p':                  // ぴょんジャンプ
                                            // pc and po put the target on character 0 and consume
                                            // the next separator. po jumps, while pc appends an
                                            // extra part (see pyonFlg). pr reads a count into
                                            // pru_cnt, and any other character after p starts a
                                            // number for pyon_cnt.
                                            peek = src[app.str_num_idx];
                                            switch (peek) {
                                                case 'c':
                                                    pyonFlg = 1;
                                                    app.wk_move_pos_x[ptIdx] = app.gchr_x[0];
                                                    app.wk_move_pos_y[ptIdx] = app.gchr_y[0];
                                                    app.str_num_idx++;
                                                    app.str_end_cod = src[app.str_num_idx];
                                                    app.str_num_idx++;
                                                    break;
                                                case 'o':
                                                    app.wk_move_pos_x[ptIdx] = app.gchr_x[0];
                                                    app.wk_move_pos_y[ptIdx] = app.gchr_y[0];
                                                    app.wk_move_jmp[ptIdx] = 1;
                                                    app.str_num_idx++;
                                                    app.str_end_cod = src[app.str_num_idx];
                                                    app.str_num_idx++;
                                                    break;
                                                case 'r':
                                                    app.str_num_idx++;
                                                    app.wk_move_pru_cnt[ptIdx] = (sbyte)str_num_get(app, menustr, app.str_num_idx, ",)");
                                                    break;
                                                default:
                                                    app.wk_move_pyon_cnt[ptIdx] = (sbyte)str_num_get(app, menustr, app.str_num_idx, ",)");
                                                    break;
                                            }
                                            break;

                                        case 'k':                  // ぴょん回転
                                            app.wk_move_pyon_rot[ptIdx] = (sbyte)str_num_get(app, menustr, app.str_num_idx, ",)");
                                            break;

                                        case 'q':
                                            arg1 = str_num_get(app, menustr, app.str_num_idx, ",)");
                                            if (arg1 == 1) {
                                                app.wk_move_flg_set[ptIdx] |= USER_KEY_BUTTON_MAX;
                                            } else {
                                                app.wk_move_flg_clr[ptIdx] |= USER_KEY_BUTTON_MAX;
                                            }
                                            break;

                                        case 'c':
                                            arg1 = str_num_get(app, menustr, app.str_num_idx, ",)");
                                            if (arg1 == 1) {
                                                app.wk_move_flg_set[ptIdx] |= KEY_DIR_19;
                                            } else {
                                                app.wk_move_flg_clr[ptIdx] |= KEY_DIR_19;
                                            }
                                            break;

                                        case 'h':
                                            arg1 = str_num_get(app, menustr, app.str_num_idx, ",)");
                                            if (arg1 == 1) {
                                                app.wk_move_flg_set[ptIdx] |= int.MinValue;
                                            } else {
                                                app.wk_move_flg_clr[ptIdx] |= int.MinValue;
                                            }
                                            break;
                                    }
                                }
                                // Characters below 105 whose part changes position but has speed 0
                                // are given speed 6, so that the move can progress.
                                if (chrNo < 105) {
                                    if (app.wk_move_pos_x[ptIdx] != app.gchr_x[chrNo] || app.wk_move_pos_y[ptIdx] != app.gchr_y[chrNo]) {
                                        if (app.wk_move_spd[ptIdx] == 0) {
                                            app.wk_move_spd[ptIdx] = 6;
                                        }
                                    }
                                }

                                // The continuation scan is skipped after a 'pc' part, so the
                                // appended part is built straight away.
                                ptIdx++;
                                scanNext = true;
                                while (scanNext) {
                                    if (pyonFlg != 0) {
                                        scanNext = false;
                                    } else {
                                        //--------------------------------
                                        // 続きの指定を確認
                                        //--------------------------------
                                        if (app.str_num_idx >= strLen) {
                                            moreParts = scanNext = false;
                                        } else {
                                            peek = src[app.str_num_idx];
                                            if (peek == '+') {
                                                peek = src[app.str_num_idx + 1];
                                                switch (peek) {
                                                    case '(':                       // 次の移動指定
                                                        app.str_num_idx += 2;
                                                        scanNext = false;
                                                        break;
                                                    case 'E':
                                                        aftEve = 1;
                                                        app.str_num_idx += 4;
                                                        actFlg = 1;
                                                        break;
                                                    case 'A':
                                                        app.str_num_idx += 4;
                                                        actFlg = 1;
                                                        break;
                                                    case 'L':
                                                        app.str_num_idx += 4;
                                                        loopFlg = 1;
                                                        break;
                                                }
                                            } else {
                                                moreParts = scanNext = false;
                                            }
                                        }
                                    }
                                }
                            }
                            // This equals i = str_num_idx − 1, so the loop resumes after the last
                            // part or suffix.
                            i += app.str_num_idx - i - 1;

                            // The parts are copied into a movement slot from
                            // move_chr_make_idx_get, but only on passes at or above 65534 and only
                            // when a slot of 0 or more is returned. move_pos_cnt holds the number
                            // of parts. Camera numbers 200 and 201 also set scr_flg[KEY_DIR_0],
                            // the lock flag that vlock toggles.
                            if (put_cnt >= 65534) {
                                moveIdx = move_chr_make_idx_get(app, chrNo);
                                if (moveIdx >= 0) {
                                    if (aftEve != 0) {
                                        app.move_aft_eve = chrNo;
                                    }
                                    app.move_act_flg |= actFlg;
                                    app.move_lop_flg[moveIdx] = loopFlg;
                                    if (loopFlg != 0) {
                                        app.move_lop_chr = chrNo;
                                    }
                                    app.move_wait_time[moveIdx] = 0;
                                    app.move_pos_idx[moveIdx] = 0;
                                    app.move_pos_cnt[moveIdx] = ptIdx;
                                    if (chrNo < 105) {
                                        app.move_chr_spd_mem[moveIdx] = app.gchr_spd[chrNo];
                                    } else if (chrNo == 200 || chrNo == 201) {
                                        app.scr_flg[KEY_DIR_0] = 1;
                                    }
                                    for (k = 0; k < ptIdx; k++) {
                                        app.move_pos_x[moveIdx][k] = app.wk_move_pos_x[k];
                                        app.move_pos_y[moveIdx][k] = app.wk_move_pos_y[k];
                                        app.move_spd[moveIdx][k] = app.wk_move_spd[k];
                                        app.move_ang[moveIdx][k] = app.wk_move_ang[k];
                                        app.move_ang_cnt[moveIdx][k] = app.wk_move_ang_cnt[k];
                                        app.move_muki[moveIdx][k] = app.wk_move_muki[k];
                                        app.move_wait[moveIdx][k] = app.wk_move_wait[k];
                                        app.move_jmp[moveIdx][k] = app.wk_move_jmp[k];
                                        app.move_flg_set[moveIdx][k] = app.wk_move_flg_set[k];
                                        app.move_flg_clr[moveIdx][k] = app.wk_move_flg_clr[k];
                                        app.move_pyon_cnt[moveIdx][k] = app.wk_move_pyon_cnt[k];
                                        app.move_pyon_rot[moveIdx][k] = app.wk_move_pyon_rot[k];
                                        app.move_pru_cnt[moveIdx][k] = app.wk_move_pru_cnt[k];
                                        for (l = 0; l < 5; l++) {
                                            app.move_efe_para[moveIdx][k][l] = app.wk_move_efe_para[k][l];
                                        }
                                        for (l = 0; l < 2; l++) {
                                            app.move_snd_para[moveIdx][k][l] = app.wk_move_snd_para[k][l];
                                        }
                                        for (n = 0; n < 1; n++) {
                                            for (l = 0; l < 2; l++) {
                                                app.move_fset_para[moveIdx][k][n][l] = app.wk_move_fset_para[k][n][l];
                                            }
                                            for (l = 0; l < 2; l++) {
                                                app.move_hset_para[moveIdx][k][n][l] = app.wk_move_hset_para[k][n][l];
                                            }
                                        }
                                        for (n = 0; n < 1; n++) {
                                            for (l = 0; l < 2; l++) {
                                                app.move_cmd_para[moveIdx][k][n][l] = app.wk_move_cmd_para[k][n][l];
                                            }
                                        }
                                    }
                                }
                            }
                            break;

                        case 'y':
                            //--------------------------------
                            // 所持金加算
                            //--------------------------------
                            peek = src[i];
                            // y adds the parenthesized amount through hen_gold_add, once while
                            // mes_gold_flg is 0.
                            if (peek == '(') {
                                app.str_num_idx = i + 1;
                                arg1 = str_num_get(app, menustr, app.str_num_idx, ",)");
                                i = app.str_num_idx - 1;
                                if (put_cnt >= 65534 && app.mes_gold_flg == 0) {
                                    hen_gold_add(app, arg1);
                                    app.mes_gold_flg = 1;
                                }
                            }
                            break;

                        case 'T':
                            //---------------------------------
                            // 画面上部メッセージの登録
                            //---------------------------------
                            result = 1;
                            // T makes the call return 1 and reads seven numbers. A slot from
                            // get_top_msg_idx, if 0 or more, gets x = (first − KEY_ALL_WORK_IDX) ×
                            // 2 + half the screen width and y = second × 2. It also gets its own
                            // index, the fourth to sixth numbers, and the seventh twice. Each T
                            // acts once per bit of top_msg_set_flg.
                            peek = src[i];
                            if (peek == '(') {
                                app.str_num_idx = i + 1;
                                arg2 = str_num_get(app, menustr, app.str_num_idx, ",)");
                                arg1 = str_num_get(app, menustr, app.str_num_idx, ",)");
                                arg3 = str_num_get(app, menustr, app.str_num_idx, ",)");
                                arg4 = str_num_get(app, menustr, app.str_num_idx, ",)");
                                arg5 = str_num_get(app, menustr, app.str_num_idx, ",)");
                                arg6 = str_num_get(app, menustr, app.str_num_idx, ",)");
                                arg7 = str_num_get(app, menustr, app.str_num_idx, ",)");
                                i = app.str_num_idx - 1;
                                if (put_cnt >= 65534 && (app.top_msg_set_flg & (1 << app.top_msg_set_cnt)) == 0) {
                                    msgIdx = get_top_msg_idx(app);
                                    if (msgIdx >= 0) {
                                        app.top_msg_tbl[msgIdx][0] = (short)((arg2 - KEY_ALL_WORK_IDX) * 2 + game_disp_width / 2);
                                        app.top_msg_tbl[msgIdx][1] = (short)(arg1 * 2);
                                        app.top_msg_tbl[msgIdx][2] = (short)msgIdx;
                                        app.top_msg_tbl[msgIdx][3] = (short)arg4;
                                        app.top_msg_tbl[msgIdx][4] = (short)arg5;
                                        app.top_msg_tbl[msgIdx][5] = (short)arg6;
                                        app.top_msg_tbl[msgIdx][7] = app.top_msg_tbl[msgIdx][6] = (short)arg7;
                                        app.top_msg_tbl_cnt++;
                                        app.top_msg_set_flg |= 1 << (app.top_msg_set_cnt & KEY_DIR_18);
                                        app.top_msg_set_cnt++;
                                    }
                                }
                            }
                            break;

                        case 'd':
                            //---------------------------------
                            // ゲームフェーズを５に設定
                            //---------------------------------
                            app.gamPha = 5;
                            // d sets gamPha to 5 on every pass, drawing passes included, and
                            // consumes nothing beyond its letter and any digit.
                            break;
                    }
                    break;

                //--------------------------------
                // 通常文字の場合は描画待ち文字列に追加
                //--------------------------------
                default:
                    // Ordinary characters join the pending text and are counted. Whether they are
                    // drawn now is decided after the switch.
                    sb.Append(pendStr);
                    sb.Append(c);
                    pendStr = sb.ToString();
                    sb.Length = 0;
                    charCnt++;  // 文字数カウント
                    break;
            }
            // Per-character drawing applies when centering is off and either put_flg is set or the
            // pass is partial. On a 65535 pass with put_flg 0, text is drawn only by a newline, C,
            // B or the flush after the loop.
            if (put_flg > 0 && centerFlg == 0 || put_cnt < 65534 && centerFlg == 0) {
                if (put_cnt != 65534 && pendStr.Length > 0) {
                    // Pending text is drawn while charCnt is within put_cnt, or without limit on a
                    // 65535 pass. With put_cnt 3, the first three characters are drawn one by one,
                    // and the break after the third leaves the for-loop, so later codes are not
                    // run.
                    if (put_cnt == 65535 || charCnt <= put_cnt) {
                        drawnStr += pendStr;
                        code_string_draw(app, pendStr, x, y + lineOffset, color, centerFlg, attr);
                        x += get_str_width(pendStr);
                        pendStr = string.Empty;
                        if (put_cnt != 65535 && charCnt == put_cnt) {
                            break;
                        }
                    } else if (charCnt > put_cnt) {
                        pendStr = string.Empty;
                        break;
                    }
                }
            }
        }
        // Text still pending, such as centered text or text gathered with put_flg 0, is drawn
        // here, except on the 65534 pass.
        if (put_cnt != 65534 && pendStr.Length > 0) {
            code_string_draw(app, pendStr, x, y + lineOffset, color, centerFlg, attr);
        }
        // A nonzero result takes priority, so a string with an E code returns 1 even when it was
        // read to the end.
        if (result != 0) {
            return result;
        }
        // -1 means every character was read. 0 means the loop stopped early, either by reaching
        // len iterations or by the put_cnt break.
        if (i >= strLen) {
            return -1;
        } else {
            return 0;
        }
    }
}
