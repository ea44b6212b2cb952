public partial class gameSystem {

  // パーティーメンバー1人分のステータス表示
  void ply_stat_one_draw(GameLib app, int x, int y, int party_idx, int mode, int act_flg) {
    // Draws one party member's status panel. `mode` chooses both the data source and the layout.
    // `mode` 10 reads save slot `act_flg`, `mode` 1 reads the battle arrays, and every other mode
    // reads the live script variables. In `mode` 1, `act_flg` also picks which pieces of the
    // battle panel are drawn.
    int chr;
    int ico_cnt;
    int hp, hp_max, sp, sp_max, lv, skill, col, ofs_x, keta;
    short stat;
    // In `mode` 10, `party_idx` is already the character number. Every other mode maps the party
    // slot to a character through `scr_hensu[269 + party_idx]`.
    if (mode == 10) {
      chr = party_idx;
    }
    else {
      chr = app.scr_hensu[269 + party_idx];
    }
    ico_cnt = 0;
    // A negative character number marks an empty slot, and nothing is drawn for it.
    if (chr < 0) {
      return;
    }
    if (mode == 10) {
      // セーブデータから取得
      hp = (app.sav_tmp_dat[act_flg][21 + party_idx * 2] & 0xffff) + ((app.sav_tmp_dat[act_flg][21 + party_idx * 2 + 1] & 0xffff) << 16);
      sp = app.sav_tmp_dat[act_flg][33 + party_idx];
      // HP values span two consecutive 16-bit entries, low half first. Masking with `0xffff` stops
      // a negative short from sign-extending. For example, low -1 and high 1 combine to 65535 +
      // 65536 = 131071.
      hp_max = (app.sav_tmp_dat[act_flg][51 + party_idx * 2] & 0xffff) + ((app.sav_tmp_dat[act_flg][51 + party_idx * 2 + 1] & 0xffff) << 16);
      sp_max = app.sav_tmp_dat[act_flg][59 + party_idx];
      stat = app.sav_tmp_dat[act_flg][39 + party_idx];
      // The level is stored zero-based, so 1 is added for display. The other branches do the same.
      lv = app.sav_tmp_dat[act_flg][15 + party_idx] + 1;
      skill = app.sav_tmp_dat[act_flg][65 + party_idx];
    }
    else if (mode != 1) {
      // `chr_hp_get` with flag 1 supplies the current HP and with flag 0 supplies the maximum. The
      // maximum SP is the sum of three per-character variables.
      hp = chr_hp_get(app, chr, 1);
      sp = app.scr_hensu[286 + chr];
      hp_max = chr_hp_get(app, chr, 0);
      sp_max = app.scr_hensu[290 + chr] + app.scr_hensu[306 + chr] + app.scr_hensu[294 + chr];
      stat = app.scr_hensu[464 + chr];
      lv = app.scr_hensu[273 + chr] + 1;
      skill = app.scr_hensu[521 + chr];
    }
    else {
      // 戦闘中
      hp = app.btl_chr_hp_write[party_idx];
      // The battle values are indexed by party slot, while level and skill still come from the
      // character's script variables.
      sp = app.btl_chr_sp_write[party_idx];
      hp_max = app.btl_chr_hp_max[party_idx];
      sp_max = app.btl_chr_sp_max[party_idx];
      stat = app.btl_chr_stat[party_idx];
      lv = app.scr_hensu[273 + chr] + 1;
      skill = app.scr_hensu[521 + chr];
    }
    if (mode == 6) {
      draw_ptn(app, 540 + chr * 7, x + 4, y + 4);
      stat_gage_draw(app, hp, hp_max, 0, x + 129, y + 63, 137, 8);
      stat_gage_draw(app, sp, sp_max, 1, x + 273, y + 63, 137, 8);
      setHutiColor(app, 0);
      __setColor(app, 0xffffff);
      drawString_sub(app, app.ply_name_tbl[chr], x + 177, y + 13, 5);
      if (skill != -1) {
        bskill_gauge_draw(app, skill, x + 347, y + 19, 64);
      }
      col = 0;
      // The number colour is 3 at zero or negative HP and 1 when HP is under a fifth of the
      // maximum. The division is integer division: with `hp_max` 103 the threshold is 20, so HP 19
      // gives colour 1 and HP 20 gives colour 0.
      if (hp <= 0) {
        col = 3;
      }
      else if (hp_max / 5 > hp) {
        col = 1;
      }
      draw_ptn(app, 153, x + 129, y + 45);
      draw_kazu_img(app, hp_max, 1, x + 254, y + 45, col, 1);
      draw_ptn_size(app, 12, x + 254 - 50 + 2, y + 45, 92);
      draw_kazu_img(app, hp, 1, x + 254 - 60 + 2, y + 45, col, 1);
      // The SP numbers keep only colour 3, so the low-HP colour is never applied to SP.
      if (col != 3) {
        col = 0;
      }
      draw_ptn(app, 154, x + 129 + 144, y + 45);
      draw_kazu_img(app, sp_max, 1, x + 398, y + 45, col, 1);
      draw_ptn_size(app, 12, x + 398 - 50 + 2, y + 45, 92);
      draw_kazu_img(app, sp, 1, x + 398 - 60 + 2, y + 45, col, 1);
      draw_ptn(app, 156, x + 430, y + 18);
      draw_kazu_img(app, chr_full_para_get(app, chr, 2), 1, x + 500, y + 18, 0, 1);
      draw_ptn(app, 157, x + 430, y + 18 + 33);
      draw_kazu_img(app, chr_full_para_get(app, chr, 3), 1, x + 500, y + 18 + 33, 0, 1);
      draw_ptn(app, 158, x + 430 + 102, y + 18);
      draw_kazu_img(app, chr_full_para_get(app, chr, 4), 1, x + 500 + 102, y + 18, 0, 1);
      draw_ptn(app, 159, x + 430 + 102, y + 18 + 33);
      draw_kazu_img(app, chr_full_para_get(app, chr, 5), 1, x + 500 + 102, y + 18 + 33, 0, 1);
      sys_stat_ico_draw(app, x + 274, y + 18, stat, 1);
    }
    else if (mode == 7) {
      drawTexCutHalf(app, 540 + chr * 7, 174, 3, 1);
    }
    else if (mode != 1 && mode != 10 && mode != 2 && mode != 8 && mode != 9 && mode != 5) {
      drawTexCutHalf(app, 539 + chr * 7, x + 100, y + 2, 1);
      // Levels up to 99 are drawn directly. Above 99, the code draws 99 and then the excess
      // through `kakko_num_draw`, shifting both left by 10 × (3 + `keta`) pixels. For example,
      // `keta` 1 gives a 40-pixel shift.
      if (lv - 1 < 99) {
        draw_ptn(app, 155, x + 106, y + 6);
        draw_kazu(app, lv, 1, x + 148, y + 6);
      }
      else {
        keta = kazu_keta_get(app, lv - 99);
        draw_ptn(app, 155, x + 106 - 10 * (6 - (3 - keta)), y + 6);
        draw_kazu(app, 99, 1, x + 148 - 10 * (6 - (3 - keta)), y + 6);
        kakko_num_draw(app, lv - 99, x + 148, y + 6, keta, 0);
      }
      stat_gage_draw(app, hp, hp_max, 0, x + 4, y + 27, 71, 4);
      stat_gage_draw(app, sp, sp_max, 1, x + 4, y + 40, 71, 4);
      setHutiColor(app, 0);
      __setColor(app, 0xffffff);
      drawString_sub(app, app.ply_name_tbl[chr], x + 10, y + 5, 4);
      if (skill != -1) {
        // `ico_cnt` counts the icons drawn, namely the skill gauge and the status icons that
        // `sys_stat_ico_draw` reports with a nonzero return. When the count is zero, pattern 187 +
        // `chr` fills the space instead.
        ico_cnt++;
        bskill_gauge_draw(app, skill, x + 77, y + 35, 32);
      }
      col = 0;
      if (hp <= 0) {
        col = 3;
      }
      else if (hp_max / 5 > hp) {
        col = 1;
      }
      draw_ptn(app, 153, x + 4, y + 19);
      draw_kazu_img(app, hp_max, 1, x + 69, y + 19, col, 1);
      draw_ptn_size(app, 12, x + 69 - 50 + 1, y + 19, 92);
      draw_kazu_img(app, hp, 1, x + 69 - 60 + 1, y + 19, col, 1);
      if (col != 3) {
        col = 0;
      }
      draw_ptn(app, 154, x + 4, y + 19 + 13);
      draw_kazu_img(app, sp_max, 1, x + 69, y + 19 + 13, col, 1);
      draw_ptn_size(app, 12, x + 69 - 50 + 1, y + 19 + 13, 92);
      draw_kazu_img(app, sp, 1, x + 69 - 60 + 1, y + 19 + 13, col, 1);
      if (sys_stat_ico_draw(app, x + 77, y + 22, stat, 1) != 0) {
        ico_cnt++;
      }
      if (ico_cnt == 0) {
        draw_ptn(app, 187 + chr, x + 83, y + 25);
      }
    }
    else if (mode == 2) {
      // Compact layout for `mode` 2, which shows the HP and SP numbers without their maximums.
      draw_ptn(app, 536 + chr * 7, x + 2, y + 2);
      draw_ptn(app, 155, x + 3, y + 3);
      if (lv - 1 < 99) {
        draw_kazu(app, lv, 1, x + 53 - 60, y + 3);
      }
      else {
        keta = kazu_keta_get(app, lv - 99);
        draw_kazu(app, 99, 1, x + 53 - 60, y + 3);
        kakko_num_draw(app, lv - 99, x + 53 - 10 * (3 - keta), y + 3, keta, 0);
      }
      sys_stat_ico_draw(app, x + 13, y + 41, stat, 1);
      stat_gage_draw(app, hp, hp_max, 0, x + 38, y + 28, 21, 4);
      stat_gage_draw(app, sp, sp_max, 1, x + 38, y + 41, 21, 4);
      if (skill != -1) {
        bskill_gauge_draw(app, skill, x + 38, y + 46, 21);
      }
      col = 0;
      if (hp <= 0) {
        col = 3;
      }
      else if (hp_max / 5 > hp) {
        col = 1;
      }
      draw_kazu_img(app, hp, 1, x + 53, y + 19, col, 1);
      if (col != 3) {
        col = 0;
      }
      draw_kazu_img(app, sp, 1, x + 53, y + 32, col, 1);
    }
    else if (mode == 10 || mode == 5 || (app.btl_chr_flg[party_idx] & 0x80000) == 0) {
      // `ofs_x` shifts the panel by a quarter of the screen width minus 160. For example, a width
      // of 960 gives 80.
      ofs_x = game_disp_width / 4 - 160;
      if (mode == 1) {
        // Face expressions are chosen in priority order. Expression 2 applies to the first actor
        // in `btl_act_que_tbl` during phase 4, phase 32 or a combo, unless `btl_com_dat` is 3, and
        // also when status bit `0x100` is set. Expression 3 applies below a fifth of max HP, using
        // `btl_chr_hp` rather than the `hp` variable, or when any bit in `0x7e00` is set.
        // Expression 1 applies when `btl_moji_flg` bit `0x100` is set. Otherwise -1 is passed.
        if (act_flg == 0 || act_flg == 1) {
          // 顔グラフィックの表情切り替え
          if (btl_act_que_tbl[0] == party_idx && app.btl_com_dat != 3 && (app.btl_pha == 4 || app.btl_pha == 32 || app.bcombo_ply_flg) || (stat & 0x100) != 0) {
            btl_face_chg(app, x + 4, y + 4, chr, 3, 2, 2, ofs_x, act_flg);
          }
          else if (app.btl_chr_hp_max[party_idx] / 5 > app.btl_chr_hp[party_idx] || (stat & 0x7e00) != 0) {
            btl_face_chg(app, x + 4, y + 4, chr, 3, 3, 3, ofs_x, act_flg);
          }
          else if ((app.btl_moji_flg & 0x100) != 0) {
            btl_face_chg(app, x + 4, y + 4, chr, 3, 1, 1, ofs_x, act_flg);
          }
          else {
            btl_face_chg(app, x + 4, y + 4, chr, 3, -1, -1, ofs_x, act_flg);
          }
        }
        else if (act_flg == 2) {
          // In battle, `act_flg` 2 draws only the status icons on top of the face, passing 0 as
          // the last argument. Outside battle, 1 is passed.
          stat_icon_draw(app, party_idx, stat, x, y, 0);
        }
      }
      else {
        if (mode == 5) {
          // `mode` 5 raises the face by 30 pixels and passes 5 instead of 3.
          btl_face_chg(app, x + 4, y + 4 - 30, chr, 5, -1, -1, ofs_x, 2);
        }
        else {
          btl_face_chg(app, x + 4, y + 4, chr, 3, -1, -1, ofs_x, 2);
        }
        if (lv - 1 < 99) {
          draw_ptn(app, 155, x + 101 + ofs_x, y + 6);
          draw_kazu(app, lv, 1, x + 143 + ofs_x, y + 6);
        }
        else {
          keta = kazu_keta_get(app, lv - 99);
          draw_ptn(app, 155, x + 101 - 10 * (6 - (3 - keta)) + ofs_x, y + 6);
          draw_kazu(app, 99, 1, x + 143 - 10 * (6 - (3 - keta)) + ofs_x, y + 6);
          kakko_num_draw(app, lv - 99, x + 143 + ofs_x, y + 6, keta, 0);
        }
        stat_icon_draw(app, party_idx, stat, x, y, 1);
      }
      if (mode == 1) {
        // In battle, `act_flg` 0 and 1 draw only the face. Values 2 and 3 draw the gauges through
        // the `*2` variants, passing `act_flg` - 2, which is 0 or 1. Only value 2 also draws the
        // HP and SP numbers.
        if (act_flg == 2 || act_flg == 3) {
          stat_gage_draw2(app, hp, hp_max, 0, x + 114 + ofs_x, y + 56, 42, 8, act_flg - 2);
          stat_gage_draw2(app, sp, sp_max, 1, x + 114 + ofs_x, y + 82, 42, 8, act_flg - 2);
          if (skill != -1) {
            bskill_gauge_draw2(app, skill, x + 114 + ofs_x, y + 91, 42, act_flg - 2);
          }
        }
        if (act_flg == 2) {
          col = 0;
          if (hp <= 0) {
            col = 3;
          }
          else if (hp_max / 5 > hp) {
            col = 1;
          }
          draw_kazu_img(app, hp, 1, x + 142 + ofs_x, y + 38, col, 1);
          if (col != 3) {
            col = 0;
          }
          draw_kazu_img(app, sp, 1, x + 142 + ofs_x, y + 64, col, 1);
        }
      }
      else {
        stat_gage_draw(app, hp, hp_max, 0, x + 114 + ofs_x, y + 56, 42, 8);
        stat_gage_draw(app, sp, sp_max, 1, x + 114 + ofs_x, y + 82, 42, 8);
        if (skill != -1) {
          bskill_gauge_draw(app, skill, x + 114 + ofs_x, y + 91, 42);
        }
        col = 0;
        if (hp <= 0) {
          col = 3;
        }
        else if (hp_max / 5 > hp) {
          col = 1;
        }
        draw_kazu_img(app, hp, 1, x + 142 + ofs_x, y + 38, col, 1);
        if (col != 3) {
          col = 0;
        }
        draw_kazu_img(app, sp, 1, x + 142 + ofs_x, y + 64, col, 1);
      }
    }
  }
  	// 魔法習得一覧をリストにセットする
	  void magic_list_set(GameLib app, int mag_chr, int zoku, int mode) {
	    int i;
	    // The list is emptied first, so any mode other than 0 returns an empty list and the flag
	    // loop below does nothing.
	    app.have_item_list_max = 0;
	    if (mode == 0) {
	      // Character `mag_chr` has `scr_hensu[1289 + mag_chr]` entries, stored in a block of 94
	      // variables starting at 1293 + `mag_chr` × 94.
	      for (i = 0; i < app.scr_hensu[1289 + mag_chr]; i++) {
	        // Only non-negative entries with a type value below 11 are listed; for zoku == 3
	        // every such entry passes regardless of its attribute bits.
	        if (app.scr_hensu[1293 + mag_chr *  94 + i] >= 0 &&
	            skill_data_tbl[app.scr_hensu[1293 + mag_chr *  94 + i]][2] < 11) {
	          // `zoku` 1 tests attribute bit 0, `zoku` 2 tests bit 1, and so on.
	          if ((skill_data_tbl[app.scr_hensu[1293 + mag_chr *  94 + i]][1] & (1 << (zoku - 1))) != 0 &&
	              app.scr_hensu[1293 + mag_chr *  94 + i] >= 0
	              || (zoku == 3 && app.scr_hensu[1293 + mag_chr *  94 + i] >= 0)) {
	            // `have_item_list_idx` keeps each entry's original position in the character's
	            // block, while `have_item_list` holds the skill number.
	            app.have_item_list_idx[app.have_item_list_max] = (short)i;
	            app.have_item_list[app.have_item_list_max++] = app.scr_hensu[1293 + mag_chr *  94 + i];
	          }
	        }
	      }
	    }
	    for (i = 0; i < app.have_item_list_max; i++) {
	      // Every listed skill gets its flag set in the bit area at variable 1127, using bit
	      // number skill + 1, if that flag was still clear.
	      if (app.have_item_list[i] >= 0 && sint_bit_get(app, app.scr_hensu, 1127, 8, app.have_item_list[i] + 1) == 0) {
	        sint_bit_set(app, app.scr_hensu, 1127, 8, app.have_item_list[i] + 1, 1);
	      }
	    }
	  }
  	// 装備一覧をリストにセットする
	  void soubi_list_set(GameLib app, int soubi_chr, int mode) {
	    int i;
	    // `kind` is the equipment type bit tested against each item's type mask in
	    // `item_dat_tbl[i][0]`.
	    int kind = soubi_type_tbl[mode];
	    app.have_item_list_max = 0;
	    // 9999 is placed first only when the character has a non-empty value in this slot. It lies
	    // outside the 265 item numbers scanned below.
	    if (app.scr_hensu[soubi_idx_tbl[mode] + soubi_chr] != -1) {
	      app.have_item_list[app.have_item_list_max++] = 9999;
	    }
	    // An item is listed when it is owned, its type mask contains `kind`, and bit `soubi_chr`
	    // of `item_dat_tbl[i][3]` is set. With `soubi_chr` -1, that last check is skipped.
	    for (i = 0; i < 265; i++) {
	      if (app.scr_flg[560 + i] > 0 && (item_dat_tbl[i][0] & (1 << kind)) != 0) {
	        if (soubi_chr == -1 || (item_dat_tbl[i][3] & (1 << soubi_chr) ) != 0) {
	          app.have_item_list[app.have_item_list_max++] = (short)i;
	        }
	      }
	    }
	    // For character 3 only, the item held in variable 533 + 3 (`kind` 1) or 338 + 3 (`kind` 3)
	    // is appended if it is owned, even though its type mask lacks `kind`.
	    if (soubi_chr == 3) {
	      if (kind == 1 && app.scr_hensu[533 + soubi_chr] != -1) {
	        if (app.scr_flg[560 + app.scr_hensu[533 + soubi_chr]] > 0 &&
	            (item_dat_tbl[app.scr_hensu[533 + soubi_chr]][0] & (1 << kind)) == 0) {
	          app.have_item_list[app.have_item_list_max++] = app.scr_hensu[533 + soubi_chr];
	        }
	      }
	      else if (kind == 3 && app.scr_hensu[338 + soubi_chr] != -1) {
	        if ((item_dat_tbl[app.scr_hensu[338 + soubi_chr]][0] & (1 << kind)) == 0 &&
	            app.scr_flg[560 + app.scr_hensu[338 + soubi_chr]] > 0) {
	          app.have_item_list[app.have_item_list_max++] = app.scr_hensu[338 + soubi_chr];
	        }
	      }
	    }
	  }
	  // 装備一覧をリストにセットする
	  void soubi_list_set_sub(GameLib app, int soubi_chr, int mode) {
	    int i;
	    int kind = soubi_type_tbl[mode];
	    app.have_item_list_max = 0;
	    // Unlike `soubi_list_set`, this always starts with 9999 and always requires the character
	    // bit.
	    app.have_item_list[app.have_item_list_max++] = 9999;
	    for (i = 0; i < 265; i++) {
	      if (app.scr_flg[560 + i] > 0 && (item_dat_tbl[i][0] & (1 << kind)) != 0 && (item_dat_tbl[i][3] & (1 << soubi_chr) ) != 0) {
	        // For modes 0 and 1, when the slot holds an item, only items whose
	        // `item_dat_tbl[i][1]` value matches that item's are listed. Modes above 1 skip this
	        // check.
	        if (mode > 1 || app.scr_hensu[soubi_idx_tbl[mode] + soubi_chr] < 0 ||
	            item_dat_tbl[i][1] == item_dat_tbl[(app.scr_hensu[soubi_idx_tbl[mode] + soubi_chr])][1]) {
	          app.have_item_list[app.have_item_list_max++] = (short)i;
	        }
	      }
	    }
	  }
	  // アイテム一覧の再設定
	  void item_reset(GameLib app, int dsp, int retu) {
	    int num;
	    // `selGrp` values 0, 1 and 2 map to categories 0, 1 and 4 for `item_list_make`.
	    int[] kubun_tbl = {0, 1, 4};
	    app.have_item_list_max = 0;
	    item_list_make(app, kubun_tbl[app.selGrp]);
	    if (retu == 1) {
	      // １列のままなら何も変更しない
	      num = app.have_item_list_max;
	    }
	    else {
	      // The count is rounded up to a whole number of rows. For example, 7 items with `retu` 2
	      // give (7 + 1) / 2 × 2 = 8.
	      num = (app.have_item_list_max + retu - 1) / (retu) * (retu);
	    }
	    // When the list fits in `dsp` rows, only a cursor sitting one past the last item is pulled
	    // back by one.
	    if (num < dsp * retu) {
	      if (app.itemIdx > 0 && app.itemIdx == app.have_item_list_max) {
	        app.itemIdx--;
	      }
	    }
	    else if (app.itemIdxSta + (dsp * retu) >= num) {
	      // When the window runs past the end, it scrolls back one row only if the count fills its
	      // last row. For example, with `dsp` 4, `retu` 2, 8 items and `itemIdxSta` 2: 2 + 8 = 10
	      // ≠ 8 and 8 % 2 == 0, so the start becomes 0 and the cursor moves back 2.
	      if (app.itemIdxSta + (dsp * retu) != num && app.have_item_list_max % (retu) == 0) {
	        app.itemIdxSta -= retu;
	        app.itemIdx -= retu;
	      }
	      if (app.itemIdx > 0 && app.itemIdx >= app.have_item_list_max) {
	        app.itemIdx--;
	      }
	    }
	    // ドラッグボタンの設定
	    drag_button_init(0, 1, (272), 79, app.have_item_list_max, 3, 2, null);
	    drag_area_set(0, ((game_disp_width - 640) / 2 + (50 + 1)), 113, 544, 337, key_area_tbl, 0, KEY_DIR_ANA_ALL);
	    drag_button_idx_chk(0, app.itemIdxSta);
	  }
	  // 持っている個数の取得
	  int get_have_item_num(
	      		GameLib app,
		      	int item_no,	// アイテムNo
		      	int flg	// 0:装備中も含む 1：含めない
		      ) {
		    int kazu = 0;
		    if (item_no < 0) {
		      return 0;
		    }
		    // Items 0–264 keep their counts at `scr_flg[560 + item_no]`, and higher numbers keep
		    // theirs at `scr_flg[500 + item_no - 265]`.
		    if (item_no <  265) {
		      kazu =  app.scr_flg[560 +  item_no];
		    }
		    else{
		      kazu =  app.scr_flg[500 +  item_no - 265];
		    }
		    // With `flg` 0, items whose type mask has any of the low four bits also count copies
		    // held in party members' slot variables.
		    if ((item_dat_tbl[item_no][0] & 15) != 0 && flg == 0) {
		      int i;
		      int chk;
		      // The variable base is 330 by default, 334 when bit 2 is set, and 338 when bit 1 or
		      // bit 3 is set. Bit 2 is tested first, so it wins when both apply.
		      int hinsi = 330;
		      if ((item_dat_tbl[item_no][0] & ( 1 << 2)) != 0) {
		        hinsi = 334;
		      }
		      else if ((item_dat_tbl[item_no][0] & 10) != 0) {
		        hinsi = 338;
		      }
		      for (i = 0; i < 4
		          ; i++) {
		        // The loop scans at most four party slots and stops at the first empty one.
		        chk = app.scr_hensu[269 + i];
		        if (chk < 0) {
		          break;
		        }
		        if (app.scr_hensu[hinsi + chk] == item_no) {
		          kazu++;
		        }
		        // For base 338, variable 533 + `chr` is also checked, so an item found in both
		        // places counts twice.
		        if (hinsi == 338 && app.scr_hensu[533 + chk] == item_no) {
		          kazu++;
		        }
		      }
		    }
		    return kazu;
		  }
}
