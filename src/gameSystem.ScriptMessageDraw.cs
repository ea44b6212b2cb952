/*
 * Draws the speaker name plate and up to three lines of script message text at the bottom of the
 * screen, or near the top when scr_msg_disp_up_flg is set, and records what was drawn in
 * now_scr_msg (slot 0 for the name, slots 1 to 3 for lines). scr_msg_draw reveals text gradually:
 * scr_msg_put_cnt divided by 10 is the number of characters shown, spread over the lines by their
 * scr_msg_cnt counts. In choice mode it also draws a cursor and registers a key region per option.
 * scr_flg_set and scr_hensu_set write script flags and variables only inside fixed index ranges
 * unless scr_unprotect_flg is 1, which scr_hensu_set toggles through index 9999.
 * scr_eve_move_para_set reads comma-separated numbers up to ')' into move parameter tables chosen
 * by a command letter.
 */
using UnityEngine;

public partial class gameSystem
{
  private void scr_name_draw(GameLib app)
  {
    int wid;
    int x;
    int y;
    int hei;
    int py;
    sbyte fl_sheep = 0;

    // A name_win_cod of 99 suppresses the name plate entirely.
    if (app.name_win_cod == 99)
    {
      return;
    }
    // Bit 128 is masked off, so only effect modes 1, 2 and 3 in the low seven bits hide the name,
    // and mov_next_flg overrides even those.
    if (((app.efe_draw_flg == 0) || app.mov_next_flg) || ((((app.efe_draw_flg & 127) != 2) && ((app.efe_draw_flg & 127) != 3)) && ((app.efe_draw_flg & 127) != 1)))
    {
      if (effect_req_cnt <= app.tefe_lock_cnt)
      {
        wid = 272;
        hei = KEY_DIR_27;
        // Centred horizontally, so a width of 800 gives x = 264; y sits just above the 116-pixel
        // message band unless the message is shown up.
        x = (game_disp_width - wid) / 2;
        y = game_disp_height - 116 - hei;
        if (app.scr_msg_disp_up_flg != 0)
        {
          y = 116;
        }
        // The suffix is added only when all_amr_soubi_chk(app, 195) is nonzero and the name index
        // is not one of the listed exclusions.
        if (((all_amr_soubi_chk(app, 195) != 0) &&
                        (app.name_win_idx != KEY_DIR_21)) &&
            ((app.name_win_idx != 58) &&
             (((app.name_win_idx != KEY_DIR_13) &&
               (app.name_win_idx != KEY_DIR_12)) &&
              (app.name_win_idx != 87))))
        {
          fl_sheep = 1;
        }
        py = y + 4;
        name_window_draw(app, x, y, wid, hei);
        // Indices 0 to 8 have their own colour; every index from 9 up shares chr_name_col[9].
        if (app.name_win_idx < 9)
        {
          __setColor(app, this.chr_name_col[(int) app.name_win_idx]);
        }
        else
        {
          __setColor(app, this.chr_name_col[9]);
        }
        setHutiColor(app, 0);
        if (fl_sheep != 0)
        {
          // If the name without its last character is exactly "2", the label becomes that prefix
          // plus the suffix and "2"; otherwise the suffix is appended to the full name.
          string str = get_chr_name(app, app.name_win_idx);
          int i = str.Length;
          string s = str.Substring(0,i-1);
          if (s == "2") {
            if (japan) {
              str = string.Format("{0}羊2", s);
            } else {
              str = string.Format("{0} Sheep 2", s);
            }
          } else {
            if (japan) {
              str += "羊";
            } else {
              str += " Sheep";
            }
          }
          drawString_sub(app, str, (x + (wid / 2)), py, 1);
          app.now_scr_msg[0] = str;
        }
        else
        {
          drawString_sub(app, get_chr_name(app, app.name_win_idx), (x + (wid / 2)), py, 1);
          app.now_scr_msg[0] = get_chr_name(app, app.name_win_idx);
        }
        // A name equal to keep_scr_name is not recorded again, so slot 0 is left empty.
        if (app.now_scr_msg[0] == app.keep_scr_name)
        {
          app.now_scr_msg[0] = string.Empty;
        }
      }
    }
  }

  private void scr_msg_draw(GameLib app)
  {
    int i2;
    int top = 0;

    int i3 = 0;
    int i4 = 11;
    // With the message shown up, top cancels the bottom offset, so y becomes 10 and x moves right
    // by 10.
    if (app.scr_msg_disp_up_flg != 0)
    {
      top = -(game_disp_height - 116);
      i4 = 10;
      i3 = 10;
    }
    if (app.scr_msg_up_flg != 0)
    {
      if (app.uin_cnt_max == 2)
      {
        i4 -= 10;
      }
      else
      {
        i4 -= KEY_DIR_MOVE;
      }
    }
    int x = ((game_disp_width - 432) / 2) + i3;
    // Example: height 480 with no flags gives y = 364 + 11 = 375.
    int y = ((game_disp_height - 116) + i4) + top;
    int i5 = KEY_DIR_19;
    int i6 = 0;
    // In choice mode outside a shop, the text block shifts vertically by the number of options.
    if ((app.scr_msg_shop_msg_flg == 0) && (app.scr_msg_wait == 2))
    {
      if (app.uin_cnt_max == 1)
      {
        y += KEY_DIR_3;
      }
      else if (app.uin_cnt_max == 2)
      {
        y += 8;
      }
      else if (app.uin_cnt_max == 3)
      {
        y -= KEY_DIR_29;
      }
    }
    // The cursor appears only when the selected option's third uin_posi entry is nonzero.
    if ((app.scr_msg_wait == 2) && (app.uin_posi[app.sel_idx][2] != 0))
    {
      if (app.scr_msg_shop_msg_flg != 0)
      {
        // Shop choices are three 186x68 boxes 230 pixels apart, registered as KEY_DIR_10 to
        // KEY_DIR_12; the cursor is inset 4 pixels inside the selected box.
        int i11 = (game_disp_width - 640) / 2;
        window_draw(app, i11, 148, 186, 68, 4194304);
        window_draw(app, i11 + 230, 148, 186, 68, 4194304);
        window_draw(app, i11 + 460, 148, 186, 68, 4194304);
        sys_key_req(KEY_DIR_10, i11, 148, 186, 68, 1, 2);
        sys_key_req(KEY_DIR_11, i11 + 230, 148, 186, 68, 1, 2);
        sys_key_req(KEY_DIR_12, i11 + 460, 148, 186, 68, 1, 2);
        cur_disp(app, ((i11 + 4) + (app.sel_idx * 230)), 152, 178, 58, 0);
      }
      else
      {
        // Each option row becomes a key region 6 pixels above its uin_posi y, 460 wide in English
        // and 260 in Japanese.
        int i12 = !japan ? 460 : 260;
        cur_disp(app, (game_disp_width / 2) - (i12 / 2), app.uin_posi[app.sel_idx][1] - 6, i12, KEY_DIR_25, 0);
        for (int i13 = 0; i13 < app.uin_cnt_max; i13++)
        {
          sys_key_req(KEY_DIR_10 + i13, (game_disp_width / 2) - (i12 / 2), app.uin_posi[i13][1] - 6, i12, KEY_DIR_ALL, 1, 2);
        }
      }
    }
    if ((app.scr_msg_wait == 2) && (app.scr_msg_shop_msg_flg == 0))
    {
      i5 = KEY_DIR_ANA_ALL;
    }
    int i7 = app.scr_msg_put_cnt / 10;
    int i8 = 0;
    app.scr_keep_msg_idx2 = 1;
    for (i2 = 0; (i2 < 3) && (i2 <= app.scr_msg_line); i2++)
    {
      if ((i2 == 0) || (i7 > i8))
      {
        int i9 = i7 - i8;
        int i10 = i9 >= app.scr_msg_cnt[i2] ? app.scr_msg_cnt[i2] : i9;
        app.now_scr_msg[app.scr_keep_msg_idx2] = string.Empty;
        if ((i2 == 0) && (app.scr_msg_shop_msg_flg != 0))
        {
          if (japan)
          {
            app.now_scr_msg[app.scr_keep_msg_idx2] = "どうなさいますか？";
            _code_drawString(app, "どうなさいますか？", 0, 65535, ((game_disp_width - 640) / 2) + KEY_DIR_11, 374, 0, 65535);
          }
          else
          {
            app.now_scr_msg[app.scr_keep_msg_idx2] = "What would you like to do?";
            _code_drawString(app, "What would you like to do?", 0, 65535, ((game_disp_width - 640) / 2) + KEY_DIR_11, 374, 0, 65535);
          }
          // In shop mode the lines are laid out side by side, 230 pixels apart at a fixed y, to
          // sit inside the three boxes.
          x = ((game_disp_width - 640) / 2) + USER_KEY_BUTTON_MAX;
          y = 170;
          i6 = 230;
          i5 = 0;
        }
        app.cur_msg_len = (short) get_str_width(app.a_msg[i2].ToString());
        _code_drawString(app, app.scr_msg[i2], 0, 65535, x + (i2 * i6), y + (i2 * i5), 0, i10);
        i8 += app.scr_msg_cnt[i2];
        i7 = app.scr_msg_put_cnt / 10;
        app.scr_keep_msg_idx2++;
      }
    }
    // The prompt arrow appears only when the message is fully revealed in wait mode 1 and no
    // blocking effect is active; curTim makes it bob by 2 pixels per step.
    if ((((app.scr_msg_wait == 1) && (app.scr_hensu[7] == 0)) && ((app.scr_msg_put_cnt == app.scr_msg_cnt_max) && !app.mov_next_flg)) && ((app.efe_draw_flg == 0) || (((app.msg_null_flg == 0) && ((app.efe_draw_flg & 128) != 0)) || (((app.efe_draw_flg & 128) != 0) && (app.efe_draw_key_wait == 2)))))
    {
      if (japan)
      {
        draw_ptn(app, 253, (game_disp_width / 2) + 216, (((game_disp_height - 116) + 86) + top) + (app.curTim * 2));
      }
      else
      {
        draw_ptn(app, 253, (game_disp_width / 2) + 216 + KEY_DIR_23, (((game_disp_height - 116) + 86) + top) + (app.curTim * 2));
      }
    }

    mes_chr_make_chk(app);
  }

  private void scr_msg_code_set(GameLib app)
  {
    // The per-message counters are zeroed before the lines are drawn.
    app.mes_flg_cnt = app.mes_hen_cnt = app.item_set_cnt = app.item_clr_cnt = app.tefe_set_cnt = app.top_msg_set_cnt = 0;
    for (int i = 0; (i < 3) && (i <= app.scr_msg_line); i++)
    {
      app.cur_msg_len = (short) get_str_width(app.a_msg[i].ToString());
      // Lines are spaced by fontHeight from scr_msg_x and scr_msg_y, with a character limit of
      // 65534 instead of the 65535 used elsewhere.
      _code_drawString(app, app.scr_msg[i], 0, 65535, app.scr_msg_x, app.scr_msg_y + (i * app.fontHeight), 0, 65534);
    }
  }

  private void scr_flg_set(GameLib app, int idx, int data)
  {
    // Writes outside KEY_DIR_ANA_ALL4 to 499 are silently ignored while protection is on; data is
    // truncated to sbyte.
    if (((idx >= KEY_DIR_ANA_ALL4) && (idx <= 499)) || (app.scr_unprotect_flg == 1))
    {
      app.scr_flg[idx] = (sbyte) data;
    }
  }

  private void scr_hensu_set(GameLib app, int idx, int data)
  {
    // Index 9999 is not a variable but the switch that lifts or restores the range check.
    if (idx == 9999)
    {
      app.scr_unprotect_flg = (sbyte) data;
    }
    else if (((idx >= KEY_DIR_5) && (idx <= 237)) || (app.scr_unprotect_flg == 1))
    {
      app.scr_hensu[idx] = (short) data;
    }
  }

  private void scr_eve_move_para_set(GameLib app, string menustr, string cp_str, char cod, int pcnt, int idxcnt, int pmax)
  {
        int paracnt = 0;
        int pa;
        switch (cod)
        {
        // For 'V' the letter itself fills slot 0 and both counters rise, so numbers start at slot
        // 1 and only that slot is kept because of the paracnt < 2 check.
        case 'V':
            app.wk_move_cmd_para[pcnt][idxcnt][0] = (short)cod;
            paracnt++;
            pmax++;
            break;

        default:
            break;
        }
        app.str_num_idx++;
        app.str_end_cod = '\0';
        // Nothing in this loop sets str_end_cod, so the loop relies on str_num_get to set it to
        // ')'; numbers past pmax are read and discarded.
        while (app.str_end_cod != ')')
        {
            pa = str_num_get(app, menustr, app.str_num_idx, ",)");
            if (paracnt < pmax)
            {
                switch (cod)
                {
                    case 'V':
                        if (paracnt < 2)
                        {
                            app.wk_move_cmd_para[pcnt][idxcnt][paracnt] = (short)pa;
                        }
                        break;
                    case 'U':
                    case 'D':
                    case 'F':
                        app.wk_move_fset_para[pcnt][idxcnt][paracnt] = (short)pa;
                        break;
                    case 'E':
                        app.wk_move_efe_para[pcnt][paracnt] = (sbyte)pa;
                        break;
                    case 'H':
                        app.wk_move_hset_para[pcnt][idxcnt][paracnt] = (short)pa;
                        break;
                }
            }
            paracnt++;
        }
        // The character at the updated index is taken from cp_str before the index moves past it.
        app.str_end_cod = cp_str[app.str_num_idx];
        app.str_num_idx++;
        switch (cod)
        {
            // 'D' and 'U' store a trailing 0 or 1 one slot past the last number read.
            case 'D':
                app.wk_move_fset_para[pcnt][idxcnt][paracnt] = 0;
                break;
            case 'U':
                app.wk_move_fset_para[pcnt][idxcnt][paracnt] = 1;
                break;
        }
    }
}
