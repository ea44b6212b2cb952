public partial class gameSystem {
  /// <summary>
  /// Applies the effect of the skill row app.skillIdxSta in skill_data_tbl to battle slot idx, such
  /// as damage, healing, status changes, gauge transfers and miss popups. Columns 2, 3, 8, 9 and 11
  /// choose the branch, and columns 7, 11, KEY_DIR_0 and KEY_DIR_MOVE supply its values. It updates
  /// app.btl_pha, the animation timers and app.attack_hit_flg as it goes, and returns 0, 1 or 2.
  /// Slots below btl_ply_max are players and the rest are enemies; enemy-only arrays are indexed by
  /// idx - btl_ply_max. Calls to dam_draw_req queue popups with a delay argument, and this method
  /// staggers those delays per target.
  /// </summary>
  private int skill_effect_draw_end( GameLib app , int idx ) {
    int rnd_work = 0;
    // Extra delay added to this target's requests. It is nonzero only in the staggered reflect
    // case set up below, and is otherwise 0.
    int dam_wait_work_cnt = 0;
    // Delay passed to effect requests. It starts at 7 when column 2 is 7 or less and at 0 when
    // column 2 is 8. It grows by 4 after stat changes and resets to 4 after a miss popup, so later
    // requests in the same call are offset.
    int eff_wait = 0;
    int tbl_idx;
    int result = 0;
    // Set by branches that can fail. It is checked at the end of each slot pass, and again at the
    // end for the guard failures that route to the shared miss path.
    bool miss_flg = false;
    // Returns 0 without changing anything in three cases. The first is when the enemy timer runs
    // while the acting slot is an enemy. The second is when the target is an enemy at 0 HP or less
    // and column 8 is not KEY_DIR_7, the code the revive branch further down handles. The third is
    // when column 9 is KEY_DIR_MAX while app.chr_move_flg is set.
    if ( ( app.btlemyTime != 0 && this.btl_act_que_tbl[0] >= btl_ply_max ) || ( app.btl_chr_hp[idx] <= 0 && idx >= btl_ply_max && this.skill_data_tbl[app.skillIdxSta][8] != KEY_DIR_7 ) || ( this.skill_data_tbl[app.skillIdxSta][9] == KEY_DIR_MAX && app.chr_move_flg ) ) {
      return 0;
    }
    // Everything below, including the final Attack_Target write, runs only when battle_efe_idx is
    // -1 or the buff entry it points at is -1. Otherwise the method returns 0 with no change.
    if ( app.battle_efe_idx == -1 || efe_buff_data_efe_no[(int)app.battle_efe_idx] == -1 ) {
      // A target at 0 HP or less gets only a miss popup (value 0, mode 4, no delay) and phase
      // KEY_DIR_19, unless column 8 is KEY_DIR_7 or 92. miss_flg stays false, so the shared miss
      // path at the end does not add a second popup.
      if ( app.btl_chr_hp[idx] <= 0 && this.skill_data_tbl[app.skillIdxSta][8] != KEY_DIR_7 && this.skill_data_tbl[app.skillIdxSta][8] != 92 ) {
        this.dam_draw_req( app , idx , 0 , 0 , 4 , 0 );
        app.btl_pha = KEY_DIR_19;
      } else {
        // Five nested guards come first. Each one that fails calls ref_dam_set and sets miss_flg
        // for the shared miss path. The first checks btl_chr_flg bit 524288. The next two check
        // bit 4 of btl_chr_flg2 against column 9 values 140 and 126. The last two are
        // ace_shade_chk tests.
        if ( ( app.btl_chr_flg[idx] & 524288 ) == 0 ) {
          if ( ( app.btl_chr_flg2[idx] & 4 ) == 0 || this.skill_data_tbl[app.skillIdxSta][9] != 140 ) {
            if ( ( app.btl_chr_flg2[idx] & 4 ) != 0 || this.skill_data_tbl[app.skillIdxSta][9] != 126 ) {
              if ( this.ace_shade_chk( app , idx ) == 0 ) {
                dam_wait_work_cnt = 0;
                // Staggered reflect applies when the target is the acting slot, reflect_cnt is
                // nonzero and reflect_cnt is at least reflect_cnt_keep. In that case the keep
                // value becomes this call's delay and then grows by 5. Example: reflect_cnt 10
                // with keep 5 gives delay 5, then delay 10, and a third call sees 10 < 15 and uses
                // 0.
                if ( idx == this.btl_act_que_tbl[0] && app.reflect_cnt != 0 && app.reflect_cnt >= app.reflect_cnt_keep ) {
                  dam_wait_work_cnt = app.reflect_cnt_keep;
                  app.reflect_cnt_keep += 5;
                }
                // Column 8 codes KEY_DIR_28, 135 and 159 pass even when ace_shade_chk is nonzero.
                // Any other code needs ace_shade_chk to return 0.
                if ( this.skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_28 || this.skill_data_tbl[app.skillIdxSta][8] == 135 || this.skill_data_tbl[app.skillIdxSta][8] == 159 || this.ace_shade_chk( app , idx ) == 0 ) {
                  // Column 2 picks the handler. Values up to 8 take the attack and status path,
                  // and 9 or 10 take the support path. Other values do nothing here but still
                  // reach the Attack_Target write.
                  if ( this.skill_data_tbl[app.skillIdxSta][2] <= 8 ) {
                    // idx is copied back from this value after the slot loop and drain handling,
                    // so the follow-up and reflection steps use the original target.
                    int idx_work_cnt = idx;
                    miss_flg = false;
                    result = 0;
                    app.dam_ani_time = 4;
                    app.btlaniTime = app.startbtlaniTime = 7;
                    // -5 and -513 are the complements of 4 and 512. These two lines clear bit 4 in
                    // the actor's btl_chr_flg and bit 512 in its btl_chr_flg2 before any effect
                    // applies.
                    app.btl_chr_flg[this.btl_act_que_tbl[0]] &= -5;
                    app.btl_chr_flg2[this.btl_act_que_tbl[0]] &= -513;
                    if ( this.skill_data_tbl[app.skillIdxSta][2] <= 7 ) {
                      eff_wait = 7;
                    }
                    // The slot loop runs only when column 3 is none of KEY_DIR_MOVE, 14, 9 or 5
                    // and column 2 is not 1. The same test gates the damage calculation below and
                    // the first miss popup case at the end.
                    if ( this.skill_data_tbl[app.skillIdxSta][3] != KEY_DIR_MOVE && this.skill_data_tbl[app.skillIdxSta][3] != 14 && this.skill_data_tbl[app.skillIdxSta][3] != 9 && this.skill_data_tbl[app.skillIdxSta][3] != 5 && this.skill_data_tbl[app.skillIdxSta][2] != 1 ) {
                      // A target with btl_chr_def of -1, or with btl_chr_flg bit 1073741824 set,
                      // skips the slots. It gets a miss popup unless column 8 is -1 or 74, and
                      // eff_wait becomes 4.
                      if ( app.btl_chr_def[idx] != -1 && ( app.btl_chr_flg[idx] & 1073741824 ) == 0 ) {
                        // Two passes read effect codes from columns 8 and 9. Each pass clears
                        // attack_hit_flg and sets phase KEY_DIR_19, so a branch that lands must
                        // set the flag again. Branches that can fail also set miss_flg, which the
                        // end of the pass turns into a miss popup.
                        for ( int ii = 0; ii < 2; ii++ ) {
                          tbl_idx = 8 + ii;
                          app.attack_hit_flg = false;
                          app.btl_pha = KEY_DIR_19;
                          // Codes 9, 10, KEY_DIR_MOVE, KEY_DIR_0 and 14 pass the same code to
                          // kyoutuu_stat_set, with column 11 as the value, and mark the pass as
                          // missable. These branches do not set attack_hit_flg themselves, and the
                          // end-of-pass miss check reads it.
                          if ( this.skill_data_tbl[app.skillIdxSta][tbl_idx] == 9 ) {
                            miss_flg = true;
                            kyoutuu_stat_set( app , idx , 9 , 0 , this.skill_data_tbl[app.skillIdxSta][11] , eff_wait , 0 );
                          } else if ( this.skill_data_tbl[app.skillIdxSta][tbl_idx] == 10 ) {
                            miss_flg = true;
                            kyoutuu_stat_set( app , idx , 10 , 0 , this.skill_data_tbl[app.skillIdxSta][11] , eff_wait , 0 );
                            // With column KEY_DIR_0 equal to 98, status 10 is followed by status
                            // 11 using the same column 11 value and a last argument of 1.
                            if ( this.skill_data_tbl[app.skillIdxSta][KEY_DIR_0] == 98 ) {
                              kyoutuu_stat_set( app , idx , 11 , 0 , this.skill_data_tbl[app.skillIdxSta][11] , eff_wait , 1 );
                            }
                          } else if ( this.skill_data_tbl[app.skillIdxSta][tbl_idx] == KEY_DIR_MOVE ) {
                            miss_flg = true;
                            kyoutuu_stat_set( app , idx , KEY_DIR_MOVE , 0 , this.skill_data_tbl[app.skillIdxSta][11] , eff_wait , 0 );
                            // Code KEY_DIR_MOVE also sets btl_chr_flg bit 262144, whether or not
                            // the status landed.
                            app.btl_chr_flg[idx] |= 262144;
                          } else if ( this.skill_data_tbl[app.skillIdxSta][tbl_idx] == KEY_DIR_0 ) {
                            miss_flg = true;
                            int stat_val = this.skill_data_tbl[app.skillIdxSta][11];
                            // With column KEY_DIR_0 equal to 99, the status value comes from
                            // column KEY_DIR_MOVE instead of column 11.
                            if ( this.skill_data_tbl[app.skillIdxSta][KEY_DIR_0] == 99 ) {
                              stat_val = this.skill_data_tbl[app.skillIdxSta][KEY_DIR_MOVE];
                            }
                            kyoutuu_stat_set( app , idx , KEY_DIR_0 , 0 , stat_val , eff_wait , 0 );
                          } else if ( this.skill_data_tbl[app.skillIdxSta][tbl_idx] == 14 ) {
                            miss_flg = true;
                            kyoutuu_stat_set( app , idx , 14 , 0 , this.skill_data_tbl[app.skillIdxSta][11] , eff_wait , 0 );
                          } else if ( this.skill_data_tbl[app.skillIdxSta][tbl_idx] == 62 ) {
                            // Code 62 tries status 10. Only if attack_hit_flg is set after that
                            // call does it also apply status 9 with a fixed value of 200.
                            miss_flg = true;
                            kyoutuu_stat_set( app , idx , 10 , 0 , this.skill_data_tbl[app.skillIdxSta][11] , eff_wait , 0 );
                            if ( app.attack_hit_flg ) {
                              kyoutuu_stat_set( app , idx , 9 , 0 , 200 , eff_wait , 0 );
                            }
                          } else if ( this.skill_data_tbl[app.skillIdxSta][tbl_idx] == 167 ) {
                            // Code 167 acts on app.rand_inori_no and counts as a hit even when the
                            // roll does not apply. The roll applies in three cases: below 14 on a
                            // player, from 14 up to but not including KEY_DIR_11 on an enemy, or
                            // KEY_DIR_11 or more on either side. A roll that does not apply only
                            // zeroes dam_ani_time.
                            app.attack_hit_flg = true;
                            if ( ( app.rand_inori_no < 14 && idx < btl_ply_max ) || ( ( app.rand_inori_no >= 14 && app.rand_inori_no < KEY_DIR_11 && idx >= btl_ply_max ) || app.rand_inori_no >= KEY_DIR_11 ) ) {
                              // The case labels group one outcome across the three ranges; for
                              // example 0, 14 and 24 all refill HP. In this switch, result 2 is
                              // used by the refill, raise, gauge-restore, reflect and combo
                              // outcomes, and 1 by the status, lowering and damage outcomes.
                              switch ( app.rand_inori_no ) {
                                case 0:
                                case 14:
                                case 24:
                                  app.dam_ani_time = 0;
                                  // HP is refilled by passing the target's full btl_chr_hp_max as
                                  // the value with kind 0. The next case does the same with
                                  // btl_chr_sp_max and kind 1.
                                  this.dam_draw_req( app , idx , app.btl_chr_hp_max[idx] , 0 , 4 , dam_wait_work_cnt + eff_wait );
                                  result = 2;
                                  break;
                                case 1:
                                case 15:
                                case 25:
                                  app.dam_ani_time = 0;
                                  this.dam_draw_req( app , idx , app.btl_chr_sp_max[idx] , 1 , 4 , dam_wait_work_cnt + eff_wait );
                                  result = 2;
                                  break;
                                case 9:
                                case 19:
                                case 27:
                                  // all_stat_set runs with 1, then status 8 is applied at value
                                  // 100 and a log line is added.
                                  this.all_stat_set( app , idx , 1 );
                                  kyoutuu_stat_set( app , idx , 8 , 0 , 100 , dam_wait_work_cnt + eff_wait , 1 );
                                  if ( japan ) {
                                    this.btl_msg_log_set( app , "状態異常が付与された" , string.Empty , KEY_DIR_4 );
                                  } else {
                                    this.btl_msg_log_set( app , "Hit with abnormal status!" , string.Empty , KEY_DIR_4 );
                                  }
                                  result = 1;
                                  break;
                                case 10:
                                case 20:
                                case 28:
                                  // Sets btl_chr_vector to 1 and btl_chr_flg bit 32768. The
                                  // code-144 branches below set the same bit but toggle the vector
                                  // instead.
                                  app.btl_chr_vector[idx] = 1;
                                  app.btl_chr_flg[idx] |= 32768;
                                  result = 1;
                                  break;
                                case 11:
                                case 21:
                                  // Raises all parameters through para_all_up_set with KEY_DIR_27.
                                  // The matching lowering case uses para_all_down_set with 100 and
                                  // a last argument of 0.
                                  this.para_all_up_set( app , idx , KEY_DIR_27 , dam_wait_work_cnt + eff_wait );
                                  app.dam_ani_time = 0;
                                  result = 2;
                                  break;
                                case 12:
                                case 22:
                                case 29:
                                  this.para_all_down_set( app , idx , KEY_DIR_27 , 100 , dam_wait_work_cnt + eff_wait , 0 );
                                  app.dam_ani_time = 0;
                                  result = 1;
                                  break;
                                case 8:
                                case 18:
                                case 26:
                                  result = 0;
                                  // A player, or any target while btl_esc_flg is set, gets bit
                                  // 67108864 through btl_chr_flg_set. It also gets
                                  // stat_counter_set on KEY_DIR_3, after which that counter is
                                  // overwritten with 6. Other enemies take a damage hit instead,
                                  // scaled by the column 7 percentage.
                                  if ( app.btl_esc_flg || idx < btl_ply_max ) {
                                    rnd_work = NextRandom( app ) % 3;
                                    this.btl_chr_flg_set( app , idx , 67108864 );
                                    this.stat_counter_set( app , idx , KEY_DIR_3 , 9 , 9 );
                                    app.btl_chr_stat_counter[idx][KEY_DIR_3] = 6;
                                    result = 1;
                                  } else {
                                    app.dam_limit_flg = true;
                                    app.btl_damage_point = this.btl_damage_get( app , this.btl_act_que_tbl[0] , idx , 0 );
                                    long d = app.btl_damage_point;
                                    // The damage is widened to long before the percentage multiply
                                    // so the product cannot overflow int. Example: 30000 at 150
                                    // gives 45000. dam_limit_flg is held true only around this
                                    // request.
                                    app.btl_damage_point = (int)( d * this.skill_data_tbl[app.skillIdxSta][7] / 100 );
                                    app.btl_damage_point = this.dam_draw_req_sub( app , idx , app.btl_damage_point , dam_wait_work_cnt + eff_wait , 0 );
                                    app.dam_limit_flg = false;
                                    if ( app.btl_damage_point != 0 ) {
                                      this.skl_combo_num_add( app , this.btl_act_que_tbl[0] );
                                    }
                                    // dam_keep_tbl adds the negated amount returned by
                                    // dam_draw_req_sub. It is the pending-damage total that the
                                    // HP-1 checks and the overkill tally compare with current HP.
                                    app.dam_keep_tbl[idx] += app.btl_damage_point * -1;
                                    app.btl_damage_point = 0;
                                  }
                                  break;
                                case 4:
                                  // Eligible targets drop to 1 HP. When written HP is above 1 and
                                  // current HP minus 1 still exceeds pending damage, hp_write - 1
                                  // is queued with mode KEY_DIR_9; for example, written HP 120
                                  // queues 119. Otherwise a 0 request is made, but the HP-1
                                  // message is logged either way. Ineligible enemies get a miss
                                  // popup.
                                  if ( app.btl_esc_flg || idx < btl_ply_max ) {
                                    app.dam_limit_flg = true;
                                    if ( app.btl_chr_hp_write[idx] > 1 && (int)app.btl_chr_hp[idx] - 1 > app.dam_keep_tbl[idx] ) {
                                      app.btl_damage_point = this.dam_draw_req_sub( app , idx , app.btl_chr_hp_write[idx] - 1 , dam_wait_work_cnt + eff_wait , KEY_DIR_9 );
                                    } else {
                                      app.btl_damage_point = this.dam_draw_req_sub( app , idx , 0 , dam_wait_work_cnt + eff_wait , KEY_DIR_9 );
                                    }
                                    app.dam_limit_flg = false;
                                    if ( japan ) {
                                      this.btl_msg_log_set( app , "HPが1になった･･" , string.Empty , KEY_DIR_4 );
                                    } else {
                                      this.btl_msg_log_set( app , "HP decreased to 1..." , string.Empty , KEY_DIR_4 );
                                    }
                                    app.dam_keep_tbl[idx] += app.btl_damage_point * -1;
                                  } else {
                                    this.dam_draw_req( app , idx , 0 , 0 , 4 , dam_wait_work_cnt + eff_wait );
                                  }
                                  result = 1;
                                  break;
                                case 5:
                                  if ( app.btl_esc_flg || idx < btl_ply_max ) {
                                    app.dam_limit_flg = true;
                                    // This is the SP counterpart. It passes the negated amount
                                    // (sp_write - 1) to dam_draw_req with kind KEY_DIR_5 and mode
                                    // 7, so SP 80 yields -79. When the check fails it shows a miss
                                    // popup, but the SP-1 message is still logged.
                                    if ( app.btl_chr_sp_write[idx] > 1 && (int)app.btl_chr_sp[idx] - 1 > app.dam_keep_tbl[idx] ) {
                                      app.btl_damage_point = this.dam_draw_req( app , idx , ( app.btl_chr_sp_write[idx] - 1 ) * -1 , KEY_DIR_5 , 7 , dam_wait_work_cnt + eff_wait );
                                    } else {
                                      this.dam_draw_req( app , idx , 0 , 0 , 4 , dam_wait_work_cnt + eff_wait );
                                    }
                                    app.dam_limit_flg = false;
                                    if ( japan ) {
                                      this.btl_msg_log_set( app , "SPが1になった･･" , string.Empty , KEY_DIR_4 );
                                    } else {
                                      this.btl_msg_log_set( app , "SP decreased to 1..." , string.Empty , KEY_DIR_4 );
                                    }
                                  } else {
                                    this.dam_draw_req( app , idx , 0 , 0 , 4 , dam_wait_work_cnt + eff_wait );
                                  }
                                  result = 1;
                                  break;
                                case 6:
                                  // The target's burst gauge is stored at scr_hensu[521 +
                                  // scr_hensu[269 + idx]], and an entry of -1 makes the outcome do
                                  // nothing. This case sets the gauge to 0, and the next one sets
                                  // it to 500, the cap the gauge transfer below also uses.
                                  if ( app.scr_hensu[521 + (int)app.scr_hensu[269 + idx]] != -1 ) {
                                    app.scr_hensu[521 + (int)app.scr_hensu[269 + idx]] = 0;
                                    if ( japan ) {
                                      this.btl_msg_log_set( app , "バーストゲージが0になった･･" , string.Empty , KEY_DIR_4 );
                                    } else {
                                      this.btl_msg_log_set( app , "Burst Gauge was reduced to 0..." , string.Empty , KEY_DIR_4 );
                                    }
                                    result = 1;
                                  } else {
                                    if ( japan ) {
                                      this.btl_msg_log_set( app , "なにもおこらなかった･･" , string.Empty , KEY_DIR_4 );
                                    } else {
                                      this.btl_msg_log_set( app , "Nothing happened..." , string.Empty , KEY_DIR_4 );
                                    }
                                    app.dam_ani_time = 0;
                                  }
                                  break;
                                case 7:
                                  if ( app.scr_hensu[521 + (int)app.scr_hensu[269 + idx]] != -1 ) {
                                    app.scr_hensu[521 + (int)app.scr_hensu[269 + idx]] = 500;
                                    if ( japan ) {
                                      this.btl_msg_log_set( app , "バーストゲージが回復" , string.Empty , KEY_DIR_4 );
                                    } else {
                                      this.btl_msg_log_set( app , "Burst Gauge restored!" , string.Empty , KEY_DIR_4 );
                                    }
                                    result = 2;
                                    app.dam_ani_time = 0;
                                  } else {
                                    if ( japan ) {
                                      this.btl_msg_log_set( app , "なにもおこらなかった･･" , string.Empty , KEY_DIR_4 );
                                    } else {
                                      this.btl_msg_log_set( app , "Nothing happened..." , string.Empty , KEY_DIR_4 );
                                    }
                                    app.dam_ani_time = 0;
                                  }
                                  break;
                                case 2:
                                case 16:
                                  // Hits only targets whose btl_chr_pos is 0, for a fixed 10924
                                  // under dam_limit_flg. Other targets get no request, and result
                                  // is left as it was.
                                  if ( this.btl_chr_pos[idx] == 0 ) {
                                    app.dam_limit_flg = true;
                                    app.btl_damage_point = this.dam_draw_req_sub( app , idx , 10924 , dam_wait_work_cnt + eff_wait , 0 );
                                    app.dam_limit_flg = false;
                                    result = 1;
                                    if ( app.btl_damage_point != 0 ) {
                                      this.skl_combo_num_add( app , this.btl_act_que_tbl[0] );
                                    }
                                    app.dam_keep_tbl[idx] += app.btl_damage_point * -1;
                                  }
                                  break;
                                case 3:
                                case 17:
                                  // A fixed amount with no dam_limit_flg: 8848 for enemies, twice
                                  // the 4424 used for players. Nonzero damage adds to the actor's
                                  // combo count.
                                  if ( idx < btl_ply_max ) {
                                    app.btl_damage_point = this.dam_draw_req_sub( app , idx , 4424 , dam_wait_work_cnt + eff_wait , 0 );
                                  } else {
                                    app.btl_damage_point = this.dam_draw_req_sub( app , idx , 8848 , dam_wait_work_cnt + eff_wait , 0 );
                                  }
                                  result = 1;
                                  if ( app.btl_damage_point != 0 ) {
                                    this.skl_combo_num_add( app , this.btl_act_que_tbl[0] );
                                  }
                                  app.dam_keep_tbl[idx] += app.btl_damage_point * -1;
                                  break;
                                case 13:
                                case 23:
                                case 30:
                                  // The reflect pattern is ref_ere_del first, then flag 8192 and
                                  // stat_counter_set(7, 5, 8). Codes KEY_DIR_19, 139 and 227 below
                                  // follow the same order with their own bits.
                                  this.ref_ere_del( app , idx );
                                  app.attack_hit_flg = true;
                                  this.btl_chr_flg_set( app , idx , 8192 );
                                  this.stat_counter_set( app , idx , 7 , 5 , 8 );
                                  result = 2;
                                  if ( japan ) {
                                    this.btl_msg_log_set( app , "魔法反射効果付与" , string.Empty , KEY_DIR_4 );
                                  } else {
                                    this.btl_msg_log_set( app , "Reflect!" , string.Empty , KEY_DIR_4 );
                                  }
                                  break;
                                case 31:
                                  // Doubles the pending combo by adding skl_combo_draw_num_sub to
                                  // itself and to skl_combo_num, each clamped to 999. For example,
                                  // sub 12 and total 40 become 24 and 52. The message reports the
                                  // amount added, and btl_target_reset runs. With no pending
                                  // combo, nothing happens.
                                  if ( app.skl_combo_draw_num_sub != 0 ) {
                                    string combo_str = string.Empty;
                                    int combo_add = (int)app.skl_combo_draw_num_sub;
                                    app.skl_combo_draw_num_sub += (short)combo_add;
                                    app.skl_combo_num += (short)combo_add;
                                    if ( (int)app.skl_combo_num > 999 ) {
                                      app.skl_combo_num = 999;
                                    }
                                    if ( (int)app.skl_combo_draw_num_sub > 999 ) {
                                      app.skl_combo_draw_num_sub = 999;
                                    }
                                    if ( japan ) {
                                      combo_str = string.Format( "{0}回コンボ数が増加!!" , combo_add );
                                    } else {
                                      combo_str = string.Format( "{0}-hit combo increased!" , combo_add );
                                    }
                                    this.btl_msg_log_set2( app , combo_str , KEY_DIR_4 );
                                    app.attack_hit_flg = true;
                                    result = 2;
                                    app.skl_combo_num_flg = true;
                                    app.dam_ani_time = 0;
                                    this.btl_target_reset( app );
                                  } else {
                                    if ( japan ) {
                                      this.btl_msg_log_set( app , "なにもおこらなかった･･" , string.Empty , KEY_DIR_4 );
                                    } else {
                                      this.btl_msg_log_set( app , "Nothing happened..." , string.Empty , KEY_DIR_4 );
                                    }
                                    app.dam_ani_time = 0;
                                  }
                                  break;
                                case 32:
                                  if ( japan ) {
                                    this.btl_msg_log_set( app , "なにもおこらなかった･･" , string.Empty , KEY_DIR_4 );
                                  } else {
                                    this.btl_msg_log_set( app , "Nothing happened..." , string.Empty , KEY_DIR_4 );
                                  }
                                  app.dam_ani_time = 0;
                                  break;
                              }
                            } else {
                              app.dam_ani_time = 0;
                            }
                          } else if ( this.skill_data_tbl[app.skillIdxSta][tbl_idx] == 101 ) {
                            // all_stat_set runs with 0, and this counts as a hit without a roll.
                            this.all_stat_set( app , idx , 0 );
                            app.attack_hit_flg = true;
                          } else if ( this.skill_data_tbl[app.skillIdxSta][tbl_idx] == 99 ) {
                            // Code 99 counts as a hit even when the roll fails. Eligible targets
                            // are players, or any target while btl_esc_flg is set, that lack bit
                            // 67108864. They roll against the column KEY_DIR_MOVE percentage. On
                            // success, counter KEY_DIR_3 becomes 9 minus column 11 (plus
                            // NextRandom % 3 when column KEY_DIR_0 is 99); for example, column 11
                            // of 3 gives 6. Targets already holding the bit, or not eligible,
                            // miss.
                            app.attack_hit_flg = true;
                            if ( ( app.btl_esc_flg || idx < btl_ply_max ) && ( app.btl_chr_flg[idx] & 67108864 ) == 0 ) {
                              if ( NextRandom( app ) % 100 < this.skill_data_tbl[app.skillIdxSta][KEY_DIR_MOVE] ) {
                                int lock_val = this.skill_data_tbl[app.skillIdxSta][11];
                                if ( this.skill_data_tbl[app.skillIdxSta][KEY_DIR_0] == 99 ) {
                                  lock_val += NextRandom( app ) % 3;
                                }
                                this.btl_chr_flg_set( app , idx , 67108864 );
                                this.stat_counter_set( app , idx , KEY_DIR_3 , 9 , 9 );
                                app.btl_chr_stat_counter[idx][KEY_DIR_3] = (sbyte)( 9 - lock_val );
                              }
                            } else {
                              miss_flg = true;
                              app.attack_hit_flg = false;
                            }
                          } else if ( this.skill_data_tbl[app.skillIdxSta][8] == 144 ) {
                            if ( idx < btl_ply_max || app.btl_esc_flg ) {
                              app.attack_hit_flg = true;
                              app.btl_chr_vector[idx] = (sbyte)( ( app.btl_chr_vector[idx] + 1 ) & 1 );
                              app.btl_chr_flg[idx] |= 32768;
                              break;
                            }
                          } else if ( this.skill_data_tbl[app.skillIdxSta][tbl_idx] == 95 ) {
                            miss_flg = true;
                            // Code 95 picks one of five statuses at value 100 from NextRandom %
                            // 150. The bounds KEY_DIR_17, 60, 90 and KEY_ALL_WORK_IDX are tested
                            // in order, so each is a cumulative upper limit. Rolls past the last
                            // bound give status 14.
                            int rnd_val = NextRandom( app ) % 150;
                            if ( rnd_val < KEY_DIR_17 ) {
                              kyoutuu_stat_set( app , idx , 9 , 0 , 100 , eff_wait , 0 );
                            } else if ( rnd_val < 60 ) {
                              kyoutuu_stat_set( app , idx , 10 , 0 , 100 , eff_wait , 0 );
                            } else if ( rnd_val < 90 ) {
                              kyoutuu_stat_set( app , idx , KEY_DIR_MOVE , 0 , 100 , eff_wait , 0 );
                            } else if ( rnd_val < KEY_ALL_WORK_IDX ) {
                              kyoutuu_stat_set( app , idx , KEY_DIR_0 , 0 , 100 , eff_wait , 0 );
                            } else {
                              kyoutuu_stat_set( app , idx , 14 , 0 , 100 , eff_wait , 0 );
                            }
                          } else if ( this.skill_data_tbl[app.skillIdxSta][tbl_idx] == 4 ) {
                            // Codes 4 to 7 lower the stat with the same number by column 11,
                            // passed negated, then add 4 to eff_wait so later requests are offset.
                            // With column KEY_DIR_0 equal to 99, code 4 also applies status
                            // KEY_DIR_0 from column KEY_DIR_MOVE.
                            int down_val = this.skill_data_tbl[app.skillIdxSta][11];
                            kyoutuu_stat_set( app , idx , 4 , down_val * -1 , 0 , eff_wait , 1 );
                            eff_wait += 4;
                            if ( this.skill_data_tbl[app.skillIdxSta][KEY_DIR_0] == 99 ) {
                              kyoutuu_stat_set( app , idx , KEY_DIR_0 , 0 , this.skill_data_tbl[app.skillIdxSta][KEY_DIR_MOVE] , eff_wait , 0 );
                            }
                            app.attack_hit_flg = true;
                          } else if ( this.skill_data_tbl[app.skillIdxSta][tbl_idx] == 5 ) {
                            int down_val = this.skill_data_tbl[app.skillIdxSta][11] * -1;
                            kyoutuu_stat_set( app , idx , 5 , down_val , 0 , eff_wait , 1 );
                            eff_wait += 4;
                            app.attack_hit_flg = true;
                          } else if ( this.skill_data_tbl[app.skillIdxSta][tbl_idx] == 6 ) {
                            int down_val = this.skill_data_tbl[app.skillIdxSta][11] * -1;
                            if ( this.skill_data_tbl[app.skillIdxSta][KEY_DIR_0] == 99 ) {
                              // With column KEY_DIR_0 equal to 99, the amount is a fixed -20
                              // instead of the negated column 11.
                              down_val = -20;
                            }
                            kyoutuu_stat_set( app , idx , 6 , down_val , 0 , eff_wait , 1 );
                            eff_wait += 4;
                            app.attack_hit_flg = true;
                          } else if ( this.skill_data_tbl[app.skillIdxSta][tbl_idx] == 7 ) {
                            kyoutuu_stat_set( app , idx , 7 , this.skill_data_tbl[app.skillIdxSta][11] * -1 , 0 , eff_wait , 1 );
                            eff_wait += 4;
                            // With column KEY_DIR_0 equal to 99, status 9 follows at value
                            // KEY_DIR_ANA_ALL, offset by the 4 just added.
                            if ( this.skill_data_tbl[app.skillIdxSta][KEY_DIR_0] == 99 ) {
                              kyoutuu_stat_set( app , idx , 9 , 0 , KEY_DIR_ANA_ALL , eff_wait , 0 );
                            }
                            app.attack_hit_flg = true;
                          } else if ( this.skill_data_tbl[app.skillIdxSta][tbl_idx] == 78 ) {
                            app.attack_hit_flg = true;
                            // Code 78 advances the action gauge. max_time is btl_act_stn_time *
                            // KEY_DIR_7 and the step is half of that. For enemies without
                            // btl_esc_flg the step is shifted right by 2, to an eighth of max.
                            // Example: max 800 gives a step of 400, or 100 for such an enemy, and
                            // a gauge at 600 stops at 800 instead of 1000. Gauges already at max
                            // are not changed.
                            int add_time = app.btl_act_stn_time * KEY_DIR_7 / 2;
                            int max_time = app.btl_act_stn_time * KEY_DIR_7;
                            if ( app.btl_act_que_time_cnt[idx] < max_time ) {
                              if ( idx >= btl_ply_max && app.btl_esc_flg == false ) {
                                add_time >>= 2;
                              }
                              app.btl_act_que_time_cnt[idx] += add_time;
                              if ( app.btl_act_que_time_cnt[idx] >= max_time ) {
                                app.btl_act_que_time_cnt[idx] = max_time;
                              }
                            }
                          } else if ( this.skill_data_tbl[app.skillIdxSta][tbl_idx] == 80 ) {
                            // Code 80 lowers all parameters by column 11 with 100. The delay is
                            // dam_wait_work_cnt alone, without eff_wait.
                            this.para_all_down_set( app , idx , this.skill_data_tbl[app.skillIdxSta][11] , 100 , dam_wait_work_cnt , 0 );
                          } else if ( this.skill_data_tbl[app.skillIdxSta][tbl_idx] == 102 ) {
                            // Code 102 sets HP and SP to 1 and updates the _write copies. For
                            // players both are also saved to scr_hensu, using the index stored at
                            // scr_hensu[269 + idx]. HP goes through sint_set at 278 plus twice
                            // that index, and SP is written as a short at 286 plus that index.
                            miss_flg = true;
                            if ( app.btl_esc_flg || idx < btl_ply_max ) {
                              app.attack_hit_flg = true;
                              app.btl_chr_hp[idx] = 1;
                              app.btl_chr_hp_write[idx] = app.btl_chr_hp[idx];
                              app.btl_chr_sp[idx] = 1;
                              app.btl_chr_sp_write[idx] = app.btl_chr_sp[idx];
                              if ( idx < btl_ply_max ) {
                                this.sint_set( app , app.scr_hensu , 278 + ( app.scr_hensu[269 + idx] << 1 ) , app.btl_chr_hp[idx] );
                                app.scr_hensu[286 + app.scr_hensu[269 + idx]] = (short)app.btl_chr_sp[idx];
                              }
                            }
                          } else if ( this.skill_data_tbl[app.skillIdxSta][tbl_idx] == 91 ) {
                            miss_flg = true;
                            if ( app.btl_esc_flg || idx < btl_ply_max ) {
                              result = 0;
                              app.attack_hit_flg = true;
                              // Code 91 swaps HP and SP, clamping each to the other's maximum.
                              // Example: HP 50 of 500 with SP 800 of 300 becomes HP 500 and SP 50.
                              // If the new HP is 0 or less, btl_death_set is called.
                              int hp_work = app.btl_chr_hp[idx];
                              app.btl_chr_hp[idx] = app.btl_chr_sp[idx];
                              if ( app.btl_chr_hp[idx] > app.btl_chr_hp_max[idx] ) {
                                app.btl_chr_hp[idx] = app.btl_chr_hp_max[idx];
                              }
                              app.btl_chr_hp_write[idx] = app.btl_chr_hp[idx];
                              app.btl_chr_sp[idx] = hp_work;
                              if ( app.btl_chr_sp[idx] > app.btl_chr_sp_max[idx] ) {
                                app.btl_chr_sp[idx] = app.btl_chr_sp_max[idx];
                              }
                              app.btl_chr_sp_write[idx] = app.btl_chr_sp[idx];
                              if ( idx < btl_ply_max ) {
                                this.sint_set( app , app.scr_hensu , 278 + ( app.scr_hensu[269 + idx] << 1 ) , app.btl_chr_hp[idx] );
                                app.scr_hensu[286 + app.scr_hensu[269 + idx]] = (short)app.btl_chr_sp[idx];
                              }
                              if ( app.btl_chr_hp_write[idx] <= 0 ) {
                                this.btl_death_set( app , idx , 0 );
                              }
                              if ( japan ) {
                                this.btl_msg_log_set2( app , "HPとSPが入れ替わった" , KEY_DIR_4 );
                              } else {
                                this.btl_msg_log_set2( app , "HP and SP have been swapped!" , KEY_DIR_4 );
                              }
                            }
                          } else if ( this.skill_data_tbl[app.skillIdxSta][tbl_idx] == KEY_DIR_28 ) {
                            // Code KEY_DIR_28 sets phase KEY_DIR_20. With column 7 of 0 on a
                            // living target, it checks stat bits 2, 1, 4 and 8 in turn. For each
                            // bit that is set, it zeroes the matching add value, clears the bit
                            // and resets its counter. A positive mdef bonus is also zeroed.
                            app.btl_pha = KEY_DIR_20;
                            if ( this.skill_data_tbl[app.skillIdxSta][7] == 0 && app.btl_chr_hp[idx] > 0 ) {
                              if ( ( app.btl_chr_stat[idx] & 2 ) != 0 ) {
                                app.btl_chr_add_str[idx] = 0;
                                this.btl_stat_flg_set( app , idx , 2 , 1 );
                                this.stat_counter_set( app , idx , 8 , 0 , 0 );
                              }
                              if ( ( app.btl_chr_stat[idx] & 1 ) != 0 ) {
                                app.btl_chr_add_agl[idx] = 0;
                                this.btl_stat_flg_set( app , idx , 1 , 1 );
                                this.stat_counter_set( app , idx , 10 , 0 , 0 );
                              }
                              if ( ( app.btl_chr_stat[idx] & 4 ) != 0 ) {
                                app.btl_chr_add_def[idx] = 0;
                                this.btl_stat_flg_set( app , idx , 4 , 1 );
                                this.stat_counter_set( app , idx , 9 , 0 , 0 );
                              }
                              if ( ( app.btl_chr_stat[idx] & 8 ) != 0 ) {
                                app.btl_chr_add_mnd[idx] = 0;
                                this.btl_stat_flg_set( app , idx , 8 , 1 );
                                this.stat_counter_set( app , idx , 11 , 0 , 0 );
                              }
                              if ( app.btl_chr_add_mdef[idx] > 0 ) {
                                app.btl_chr_add_mdef[idx] = 0;
                              }
                              app.attack_hit_flg = true;
                            } else if ( this.skill_data_tbl[app.skillIdxSta][7] == 2 ) {
                              app.attack_hit_flg = true;
                              // Runs only while inferno_flg is still false, then sets it. On a
                              // player target, a random player index is chosen. If that player is
                              // alive, their HP drops to 1, and every other living player with SP
                              // above 1 drops to SP 1. If the chosen player is dead, no HP
                              // changes. An enemy target gets a miss popup instead.
                              if ( app.inferno_flg == false ) {
                                app.inferno_flg = true;
                                if ( idx < btl_ply_max ) {
                                  int chr_max = btl_ply_max;
                                  int hp_one_idx = NextRandom( app ) % btl_ply_max;
                                  for ( int ci = 0; ci < chr_max; ci++ ) {
                                    if ( app.btl_chr_hp[ci] > 0 ) {
                                      if ( ci != hp_one_idx ) {
                                        if ( app.btl_chr_sp[ci] > 1 ) {
                                          app.btl_chr_sp[ci] = 1;
                                          app.btl_chr_sp_write[ci] = 1;
                                          if ( ci < btl_ply_max ) {
                                            app.scr_hensu[286 + app.scr_hensu[269 + ci]] = (short)app.btl_chr_sp[ci];
                                          }
                                        }
                                      } else {
                                        app.btl_chr_hp[ci] = 1;
                                        app.btl_chr_hp_write[ci] = 1;
                                        if ( ci < btl_ply_max ) {
                                          this.sint_set( app , app.scr_hensu , 278 + ( app.scr_hensu[269 + ci] << 1 ) , app.btl_chr_hp[ci] );
                                        }
                                      }
                                    }
                                  }
                                } else {
                                  this.dam_draw_req( app , idx , 0 , 0 , 4 , dam_wait_work_cnt + eff_wait );
                                  eff_wait += 4;
                                }
                              }
                            }
                          } else if ( this.skill_data_tbl[app.skillIdxSta][tbl_idx] == KEY_DIR_29 ) {
                            // When jyogai_flg is set and the target is a player or btl_esc_flg is
                            // set, jyogai_set runs and the method returns 0 at once. This also
                            // skips Attack_Target. Otherwise, on players, column 11 of 0 sets
                            // btl_chr_pos to 1 and column 11 of 1 sets it to 0. An ineligible
                            // target with column 11 of -1 misses.
                            if ( idx < btl_ply_max || ( app.jyogai_flg && app.btl_esc_flg ) ) {
                              if ( app.jyogai_flg ) {
                                this.jyogai_set( app , idx );
                                return 0;
                              }
                              if ( this.skill_data_tbl[app.skillIdxSta][11] == 0 ) {
                                this.btl_chr_pos[idx] = 1;
                              } else if ( this.skill_data_tbl[app.skillIdxSta][11] == 1 ) {
                                this.btl_chr_pos[idx] = 0;
                              }
                            } else if ( this.skill_data_tbl[app.skillIdxSta][11] == -1 ) {
                              miss_flg = true;
                            }
                          } else if ( this.skill_data_tbl[app.skillIdxSta][tbl_idx] == 200 ) {
                            // Code 200 zeroes SP, including the saved value for players, with no
                            // roll. result is then set back to 0 before the end-of-pass update
                            // raises it to 1.
                            app.attack_hit_flg = true;
                            app.btl_chr_sp[idx] = 0;
                            app.btl_chr_sp_write[idx] = app.btl_chr_sp[idx];
                            if ( idx < btl_ply_max ) {
                              app.scr_hensu[286 + app.scr_hensu[269 + idx]] = (short)app.btl_chr_sp[idx];
                            }
                            if ( japan ) {
                              this.btl_msg_log_set( app , "SPが0になった" , string.Empty , KEY_DIR_4 );
                            } else {
                              this.btl_msg_log_set( app , "SP decreased to 0..." , string.Empty , KEY_DIR_4 );
                            }
                            result = 0;
                          } else if ( this.skill_data_tbl[app.skillIdxSta][tbl_idx] == KEY_DIR_8 || ( this.skill_data_tbl[app.skillIdxSta][tbl_idx] == 205 && ( app.btl_chr_flg2[idx] & 4 ) != 0 ) ) {
                            miss_flg = true;
                            if ( ( this.skill_data_tbl[app.skillIdxSta][KEY_DIR_0] == 99 && ( app.btl_chr_stat[idx] & KEY_DIR_2 ) != 0 ) || ( this.skill_data_tbl[app.skillIdxSta][KEY_DIR_0] == 98 && idx >= btl_ply_max && app.btl_mst_zoku[idx - btl_ply_max] == 4 ) ) {
                              int death_rate = this.skill_data_tbl[app.skillIdxSta][11];
                              if ( app.btl_esc_flg || idx < btl_ply_max ) {
                                if ( NextRandom( app ) % 100 < death_rate && idx >= btl_ply_max ) {
                                  result = 1;
                                  app.attack_hit_flg = true;
                                  app.dam_ani_time = app.btlaniTime = 0;
                                  this.btl_death_set( app , idx , 0 );
                                  // A kill sets phase 5, clears the log and leaves the slot loop,
                                  // so the miss check is skipped.
                                  app.btl_pha = 5;
                                  this.btl_msg_log_clear( app );
                                  break;
                                }
                              }
                            }
                          } else if ( this.skill_data_tbl[app.skillIdxSta][tbl_idx] == KEY_DIR_14 ) {
                            // Raises parameter indices 0 to 3 by column 7, each request 3 later
                            // than the previous one: offsets +0, +3, +6 and +9.
                            int para_val = this.skill_data_tbl[app.skillIdxSta][7];
                            this.para_chg_dat_set( app , idx , para_val , eff_wait + dam_wait_work_cnt , 0 , 5 , 8 , 11 , KEY_DIR_27 , 1 );
                            this.para_chg_dat_set( app , idx , para_val , eff_wait + dam_wait_work_cnt + 3 , 1 , 5 , 8 , KEY_DIR_MOVE , KEY_DIR_27 , 1 );
                            this.para_chg_dat_set( app , idx , para_val , eff_wait + dam_wait_work_cnt + 6 , 2 , 5 , 8 , KEY_DIR_0 , KEY_DIR_27 , 1 );
                            this.para_chg_dat_set( app , idx , para_val , eff_wait + dam_wait_work_cnt + 9 , 3 , 5 , 8 , 14 , KEY_DIR_27 , 1 );
                            app.attack_hit_flg = true;
                            result = 2;
                          } else if ( this.skill_data_tbl[app.skillIdxSta][8] == 8 ) {
                            kyoutuu_stat_set( app , idx , 8 , 0 , this.skill_data_tbl[app.skillIdxSta][11] , eff_wait , 1 );
                            app.attack_hit_flg = true;
                            result = 0;
                            break;
                          }
                          // A missable pass that did not land shows a miss popup, unless the slot
                          // code is -1 or 74. eff_wait is then reset to 4 rather than increased.
                          if ( miss_flg && app.attack_hit_flg == false && this.skill_data_tbl[app.skillIdxSta][tbl_idx] != -1 && this.skill_data_tbl[app.skillIdxSta][tbl_idx] != 74 ) {
                            app.btl_pha = KEY_DIR_19;
                            this.dam_draw_req( app , idx , 0 , 0 , 4 , dam_wait_work_cnt + eff_wait );
                            eff_wait = 4;
                          }
                          miss_flg = false;
                          // Each completed pass raises result from 0 to 1, but keeps a 2 set by a
                          // branch.
                          if ( result != 2 ) {
                            result = 1;
                          }
                        }
                      } else {
                        if ( this.skill_data_tbl[app.skillIdxSta][8] != -1 && this.skill_data_tbl[app.skillIdxSta][8] != 74 ) {
                          this.dam_draw_req( app , idx , 0 , 0 , 4 , dam_wait_work_cnt + eff_wait );
                        }
                        app.btl_pha = KEY_DIR_19;
                        eff_wait = 4;
                      }
                      // Column 8 of 74 calls skill_steal_set after either the slot loop or the
                      // defended-target popup.
                      if ( this.skill_data_tbl[app.skillIdxSta][8] == 74 ) {
                        this.skill_steal_set( app , idx );
                      }
                    } else {
                      // When column 3 or column 2 excludes the slot loop, only code 78 in column 8
                      // still advances the action gauge, using the same step and cap as above.
                      if ( this.skill_data_tbl[app.skillIdxSta][8] == 78 ) {
                        int add_time = app.btl_act_stn_time * KEY_DIR_7 / 2;
                        int max_time = app.btl_act_stn_time * KEY_DIR_7;
                        if ( app.btl_act_que_time_cnt[idx] < max_time ) {
                          if ( idx >= btl_ply_max && app.btl_esc_flg == false ) {
                            add_time >>= 2;
                          }
                          app.btl_act_que_time_cnt[idx] += add_time;
                          if ( app.btl_act_que_time_cnt[idx] >= max_time ) {
                            app.btl_act_que_time_cnt[idx] = max_time;
                          }
                        }
                      }
                      app.btl_pha = KEY_DIR_19;
                    }
                    idx = idx_work_cnt;
                    app.btl_damage_point = 0;
                    // This is the damage step for column 2 up to 7, and it forces attack_hit_flg
                    // true first. If column 2 is 3 or column 8 is 57, and column 8 is not
                    // KEY_DIR_25 or 136, damage comes from btl_damage_get mode 0 scaled by a
                    // percentage. All other skills use mode 1, unscaled.
                    if ( this.skill_data_tbl[app.skillIdxSta][2] <= 7 ) {
                      app.attack_hit_flg = true;
                      if ( this.skill_data_tbl[app.skillIdxSta][3] != KEY_DIR_MOVE && this.skill_data_tbl[app.skillIdxSta][3] != 14 && this.skill_data_tbl[app.skillIdxSta][3] != 9 && this.skill_data_tbl[app.skillIdxSta][3] != 5 && this.skill_data_tbl[app.skillIdxSta][2] != 1 ) {
                        if ( ( this.skill_data_tbl[app.skillIdxSta][2] == 3 || this.skill_data_tbl[app.skillIdxSta][8] == 57 ) && this.skill_data_tbl[app.skillIdxSta][8] != KEY_DIR_25 && this.skill_data_tbl[app.skillIdxSta][8] != 136 ) {
                          app.btl_damage_point = this.btl_damage_get( app , this.btl_act_que_tbl[0] , idx , 0 );
                          // Only damage above 1 is scaled. The percentage starts at column 7 and
                          // is adjusted by column 8. Code 112 swaps in column KEY_DIR_0 on a roll
                          // below column 11. Code 223 scales the percentage by the actor's HP
                          // ratio. Code 185 uses column 11 when the target has flg2 bit 4.
                          if ( app.btl_damage_point > 1 ) {
                            int dam_skill_val = this.skill_data_tbl[app.skillIdxSta][7];
                            if ( this.skill_data_tbl[app.skillIdxSta][8] == 112 ) {
                              if ( NextRandom( app ) % 100 < this.skill_data_tbl[app.skillIdxSta][11] ) {
                                dam_skill_val = this.skill_data_tbl[app.skillIdxSta][KEY_DIR_0];
                              }
                            } else if ( this.skill_data_tbl[app.skillIdxSta][8] == 223 ) {
                              // Multiplying first keeps the ratio from truncating to 0. Example:
                              // column 7 of 120 with written HP 300 of max 600 gives 120 * 300 /
                              // 600 = 60.
                              dam_skill_val = ( dam_skill_val * app.btl_chr_hp_write[this.btl_act_que_tbl[0]] / app.btl_chr_hp_max[this.btl_act_que_tbl[0]] );
                            } else if ( this.skill_data_tbl[app.skillIdxSta][8] == 221 ) {
                              // Code 221 reads the actor's counter at scr_hensu[273 +
                              // scr_hensu[269 + actor]] and adds 1. With column KEY_DIR_0 of 0,
                              // base damage becomes that number times column 11 (counter 2 with
                              // column 11 of 30 gives 90), before the column 7 percentage.
                              // Otherwise an odd counter-plus-one doubles the percentage.
                              if ( this.skill_data_tbl[app.skillIdxSta][KEY_DIR_0] == 0 ) {
                                app.btl_damage_point = ( app.scr_hensu[273 + (int)app.scr_hensu[269 + this.btl_act_que_tbl[0]]] + 1 ) * this.skill_data_tbl[app.skillIdxSta][11];
                              } else if ( ( ( app.scr_hensu[273 + (int)app.scr_hensu[269 + this.btl_act_que_tbl[0]]] + 1 ) & 1 ) != 0 ) {
                                dam_skill_val <<= 1;
                              }
                            } else if ( this.skill_data_tbl[app.skillIdxSta][8] == 185 && ( app.btl_chr_flg2[idx] & 4 ) != 0 ) {
                              dam_skill_val = this.skill_data_tbl[app.skillIdxSta][11];
                            }
                            long d = app.btl_damage_point;
                            // The value is widened to long before multiplying by the percentage,
                            // then passed through damage_counter_stop.
                            app.btl_damage_point = (int)( d * dam_skill_val / 100 );
                            app.btl_damage_point = this.damage_counter_stop( app , app.btl_damage_point , 0 );
                          }
                        } else {
                          app.btl_damage_point = this.btl_damage_get( app , this.btl_act_que_tbl[0] , idx , 1 );
                        }
                        if ( app.attack_hit_flg == false ) {
                          app.btl_damage_point = 0;
                        }
                        // Any positive damage sets result to 1. Zero or negative values leave it
                        // unchanged.
                        if ( app.btl_damage_point >= 1 ) {
                          result = 1;
                        }
                        app.btlaniTime = 8;
                        // Column 8 KEY_DIR_10 picks a drain variant by column 11. Variants 1, 0
                        // and 3 move amounts from the target to the actor. Variant 2 takes burst
                        // gauge, and other values are plain damage. damage_wait grows by 3 after
                        // each actor request, so drains on several targets are staggered.
                        if ( this.skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_10 ) {
                          int hit_dam = 0;
                          if ( this.skill_data_tbl[app.skillIdxSta][11] == 1 ) {
                            app.attack_hit_flg = true;
                            // The SP drain (kind 1) takes the negated damage from the target. The
                            // target request's return value is negated again and applied to the
                            // actor, at delay 5 + damage_wait. Sound 14 plays when the actor's
                            // amount is nonzero.
                            app.btl_damage_point = this.dam_draw_req( app , idx , app.btl_damage_point * -1 , 1 , 7 , dam_wait_work_cnt );
                            app.btl_damage_point = this.dam_draw_req( app , this.btl_act_que_tbl[0] , app.btl_damage_point * -1 , 1 , 7 , 5 + app.damage_wait );
                            if ( app.btl_damage_point != 0 ) {
                              this.snd_req_set( app , 14 , 5 + app.damage_wait );
                            }
                            app.damage_wait += 3;
                          } else if ( this.skill_data_tbl[app.skillIdxSta][11] == 3 || this.skill_data_tbl[app.skillIdxSta][11] == 0 ) {
                            app.attack_hit_flg = true;
                            if ( idx != this.btl_act_que_tbl[0] || this.skill_data_tbl[app.skillIdxSta][11] == 0 || this.skill_data_tbl[app.skillIdxSta][11] == 3 ) {
                              // Damage is applied to the target and kept in hit_dam. The negated
                              // return value then heals the actor's HP with kind 0.
                              app.btl_damage_point = this.dam_draw_req_sub( app , idx , app.btl_damage_point , dam_wait_work_cnt , 0 );
                              hit_dam = (int)app.btl_damage_point;
                              if ( this.skill_data_tbl[app.skillIdxSta][11] == 3 ) {
                                // Variant 3 also gives the actor a quarter as a kind 1 request,
                                // the kind the SP refill above uses. Example: 200 / 4 * -1 = -50.
                                this.dam_draw_req( app , this.btl_act_que_tbl[0] , app.btl_damage_point / 4 * -1 , 1 , 7 , KEY_DIR_0 + app.damage_wait );
                                app.btl_damage_point = this.dam_draw_req( app , this.btl_act_que_tbl[0] , app.btl_damage_point * -1 , 0 , 7 , 5 + app.damage_wait );
                              } else {
                                app.btl_damage_point = this.dam_draw_req( app , this.btl_act_que_tbl[0] , app.btl_damage_point * -1 , 0 , 7 , 5 + app.damage_wait );
                              }
                              if ( app.btl_damage_point != 0 ) {
                                this.snd_req_set( app , 14 , 5 + app.damage_wait );
                              }
                              app.damage_wait += 3;
                            }
                          } else if ( this.skill_data_tbl[app.skillIdxSta][11] == 2 ) {
                            // Only player targets lose gauge. The amount taken is min(100, the
                            // target's gauge), so a gauge at 60 adds 60 to emy_bg_gauge_num.
                            // bskill_gauge_add then applies -100 to that gauge index.
                            if ( idx < btl_ply_max ) {
                              app.attack_hit_flg = true;
                              int gauge_val = 100;
                              if ( (int)app.scr_hensu[521 + (int)app.scr_hensu[269 + idx]] < gauge_val ) {
                                gauge_val = (int)app.scr_hensu[521 + (int)app.scr_hensu[269 + idx]];
                              }
                              app.emy_bg_gauge_num += (short)gauge_val;
                              this.bskill_gauge_add( app , (int)app.scr_hensu[269 + idx] , -100 );
                            }
                          } else {
                            app.btl_damage_point = this.dam_draw_req_sub( app , idx , app.btl_damage_point , dam_wait_work_cnt , 0 );
                            hit_dam = (int)app.btl_damage_point;
                          }
                          // hit_dam restores the target's amount after the actor requests
                          // overwrote btl_damage_point. For variants 1 and 2 it stays 0.
                          app.btl_damage_point = hit_dam;
                          // The overkill tally is skipped for variants 1 and 2 and when the
                          // target has equipment 249 or non_death_chk is set. It increments only
                          // when the pending damage reaches the current HP.
                          if ( this.skill_data_tbl[app.skillIdxSta][11] != 1 && this.skill_data_tbl[app.skillIdxSta][11] != 2 && this.ace_soubi_chk( app , idx , 249 ) == 0 && this.non_death_chk( app , idx ) == 0 ) {
                            app.dam_keep_tbl[idx] += app.btl_damage_point * -1;
                            if ( app.btl_chr_hp[idx] <= app.dam_keep_tbl[idx] ) {
                              app.over_kill_num[idx]++;
                            }
                          }
                          if ( app.btl_damage_point != 0 ) {
                            this.skl_combo_num_add( app , this.btl_act_que_tbl[0] );
                          }
                        } else {
                          // half_dam_hit_flg picks mode KEY_DIR_9 and is cleared right after, so
                          // it affects only one hit.
                          if ( app.half_dam_hit_flg ) {
                            app.btl_damage_point = this.dam_draw_req_sub( app , idx , app.btl_damage_point , dam_wait_work_cnt , KEY_DIR_9 );
                          } else {
                            app.btl_damage_point = this.dam_draw_req_sub( app , idx , app.btl_damage_point , dam_wait_work_cnt , 0 );
                          }
                          app.half_dam_hit_flg = false;
                          if ( this.ace_soubi_chk( app , idx , 249 ) == 0 && this.non_death_chk( app , idx ) == 0 ) {
                            app.dam_keep_tbl[idx] += app.btl_damage_point * -1;
                            if ( app.btl_chr_hp[idx] <= app.dam_keep_tbl[idx] ) {
                              app.over_kill_num[idx]++;
                            }
                          }
                          if ( app.btl_damage_point != 0 ) {
                            this.skl_combo_num_add( app , this.btl_act_que_tbl[0] );
                          }
                          // Column 9 of 225 turns damage into combo hits: the negated damage mod
                          // 100, shifted right by 1. A returned -250 gives 250 % 100 = 50, halved
                          // to 25. The result is added to both combo counters, each capped at 999,
                          // and result becomes 2.
                          if ( this.skill_data_tbl[app.skillIdxSta][9] == 225 ) {
                            string combo_str = string.Empty;
                            int combo_add = ( app.btl_damage_point * -1 % 100 >> 1 );
                            app.skl_combo_draw_num_sub += (short)combo_add;
                            app.skl_combo_num += (short)combo_add;
                            if ( (int)app.skl_combo_num > 999 ) {
                              app.skl_combo_num = 999;
                            }
                            if ( (int)app.skl_combo_draw_num_sub > 999 ) {
                              app.skl_combo_draw_num_sub = 999;
                            }
                            if ( japan ) {
                              combo_str = string.Format( "{0}回コンボ数が増加!!" , combo_add );
                            } else {
                              combo_str = string.Format( "{0}-hit combo increased!" , combo_add );
                            }
                            this.btl_msg_log_set2( app , combo_str , KEY_DIR_MOVE );
                            app.attack_hit_flg = true;
                            result = 2;
                            app.skl_combo_num_flg = true;
                          }
                          app.btl_damage_point = 0;
                        }
                        // Drain skills leave phase KEY_DIR_20 and set both animation timers to 6,
                        // overriding the 8 set above.
                        if ( this.skill_data_tbl[app.skillIdxSta][8] != -1 && this.skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_10 ) {
                          app.btl_pha = KEY_DIR_20;
                          app.btlaniTime = app.startbtlaniTime = 6;
                        }
                      }
                      // ran_dam_flg forces result to 1, even when the damage was 0.
                      if ( app.ran_dam_flg ) {
                        result = 1;
                      }
                      // Follow-up effects run only for targets whose btl_chr_def is not -1.
                      if ( app.btl_chr_def[idx] != -1 ) {
                        // Column 9 of 144 rolls a column 11 percentage, with the rate set to 0 for
                        // enemies without btl_esc_flg. On success it toggles btl_chr_vector
                        // between 0 and 1 with (v + 1) & 1 and sets btl_chr_flg bit 32768. On
                        // failure it shows a miss popup delayed by 7 plus the reflect delay.
                        if ( this.skill_data_tbl[app.skillIdxSta][9] == 144 ) {
                          int turn_rate = this.skill_data_tbl[app.skillIdxSta][11];
                          if ( idx >= btl_ply_max && app.btl_esc_flg == false ) {
                            turn_rate = 0;
                          }
                          if ( NextRandom( app ) % 100 < turn_rate ) {
                            app.attack_hit_flg = true;
                            app.btl_chr_vector[idx] = (sbyte)( ( app.btl_chr_vector[idx] + 1 ) & 1 );
                            app.btl_chr_flg[idx] |= 32768;
                          } else {
                            this.dam_draw_req( app , idx , 0 , 0 , 4 , 7 + dam_wait_work_cnt );
                          }
                        } else if ( this.skill_data_tbl[app.skillIdxSta][9] == 11 || ( this.skill_data_tbl[app.skillIdxSta][9] == 10 && this.skill_data_tbl[app.skillIdxSta][KEY_DIR_0] == 99 ) ) {
                          kyoutuu_stat_set( app , idx , 11 , 0 , this.skill_data_tbl[app.skillIdxSta][KEY_DIR_MOVE] , eff_wait , 1 );
                        } else if ( this.skill_data_tbl[app.skillIdxSta][9] == 8 ) {
                          kyoutuu_stat_set( app , idx , 8 , 0 , this.skill_data_tbl[app.skillIdxSta][KEY_DIR_MOVE] , eff_wait , 1 );
                        } else if ( this.skill_data_tbl[app.skillIdxSta][8] == 133 ) {
                          if ( ( ( app.btl_chr_flg2[idx] & 4 ) == 0 && this.skill_data_tbl[app.skillIdxSta][KEY_DIR_0] != 99 ) || this.skill_data_tbl[app.skillIdxSta][KEY_DIR_0] == 98 ) {
                            app.btl_chr_flg2[idx] |= 4;
                            app.btl_chr_stat[idx] |= -32768;
                            this.stat_counter_set( app , idx , KEY_DIR_7 , 5 , 5 );
                          } else if ( fly_down_chk( app , idx ) != 0 ) {
                            app.btl_chr_flg2[idx] &= -5;
                            app.btl_chr_stat[idx] &= 32767;
                          } else {
                            this.dam_draw_req( app , idx , 0 , 0 , 4 , 7 + dam_wait_work_cnt );
                          }
                        } else if ( this.skill_data_tbl[app.skillIdxSta][8] == 228 ) {
                          // Column 8 of 228 requests a full HP refill 4 frames later, plus an
                          // effect on slot idx + 1. This happens when either protection check is
                          // nonzero, or when current HP still exceeds the pending damage in
                          // dam_keep_tbl.
                          if ( ace_soubi_chk( app , idx , 249 ) != 0 || this.non_death_chk( app , idx ) != 0 || (int)app.btl_chr_hp[idx] > app.dam_keep_tbl[idx] ) {
                            eff_wait += 4;
                            this.dam_draw_req( app , idx , app.btl_chr_hp_max[idx] , 0 , 7 , eff_wait + dam_wait_work_cnt );
                            this.effect_request( KEY_DIR_MENU , 0 , 0 , idx + 1 , 0 );
                          }
                        }
                      }
                      // Every target that reaches the damage step gets ref_dam_set here. Each
                      // failed guard above also calls it before taking the miss path.
                      this.ref_dam_set( app , idx );
                      // Column 9 of KEY_DIR_MAX moves the actor back with chr_move_req, passing
                      // its slot + 1. It also sets SYS_KEY_BUTTON_OFF in other_flg, except for
                      // skill 106.
                      if ( this.skill_data_tbl[app.skillIdxSta][9] == KEY_DIR_MAX ) {
                        this.chr_move_req( app , this.btl_act_que_tbl[0] , 0 , 0 , this.btl_act_que_tbl[0] + 1 , 5 , 0 , 0 );
                        if ( app.skillIdxSta != 106 ) {
                          app.other_flg |= SYS_KEY_BUTTON_OFF;
                        }
                      }
                    } else if ( this.skill_data_tbl[app.skillIdxSta][9] == 11 ) {
                      kyoutuu_stat_set( app , idx , 11 , 0 , this.skill_data_tbl[app.skillIdxSta][KEY_DIR_MOVE] , eff_wait , 1 );
                    }
                  } else if ( this.skill_data_tbl[app.skillIdxSta][2] == 10 || this.skill_data_tbl[app.skillIdxSta][2] == 9 ) {
                    app.btl_pha = KEY_DIR_19;
                    app.btlaniTime = app.startbtlaniTime = 7;
                    int idx_work_cnt2 = idx;
                    // A target whose btl_chr_def is -1 misses with result 0. This does not apply
                    // when column 8 is KEY_DIR_MENU or KEY_DIR_SC_UP.
                    if ( app.btl_chr_def[idx] == -1 && this.skill_data_tbl[app.skillIdxSta][8] != KEY_DIR_MENU && this.skill_data_tbl[app.skillIdxSta][8] != KEY_DIR_SC_UP ) {
                      this.dam_draw_req( app , idx , 0 , 0 , 4 , 7 + dam_wait_work_cnt );
                      app.attack_hit_flg = false;
                      result = 0;
                    } else if ( this.skill_data_tbl[app.skillIdxSta][2] == 10 ) {
                      app.btl_chr_flg[this.btl_act_que_tbl[0]] &= -5;
                      app.btl_chr_flg2[this.btl_act_que_tbl[0]] &= -513;
                      // Uses the same two-pass scheme as the attack loop. result is preset to 2 on
                      // the first pass, and branches that set 0 override it. Any code that does
                      // not set attack_hit_flg, including codes with no branch, ends its pass with
                      // a miss popup.
                      for ( int ii2 = 0; ii2 < 2; ii2++ ) {
                        tbl_idx = 8 + ii2;
                        app.attack_hit_flg = false;
                        if ( ii2 == 0 ) {
                          result = 2;
                        }
                        // Codes 1, 2, 0 and 3 each raise one parameter index by column 7, and
                        // eff_wait becomes 4 so the second pass is offset. On the second pass,
                        // code 0 uses column 11 when column KEY_DIR_0 is 99. Code 3 with 99 also
                        // calls btl_statu_reset with mask 30208.
                        if ( this.skill_data_tbl[app.skillIdxSta][tbl_idx] == 1 ) {
                          int para_val = this.skill_data_tbl[app.skillIdxSta][7];
                          this.para_chg_dat_set( app , idx , para_val , eff_wait + dam_wait_work_cnt , 1 , 5 , 8 , KEY_DIR_MOVE , KEY_DIR_27 , 1 );
                          eff_wait = 4;
                          app.attack_hit_flg = true;
                        } else if ( this.skill_data_tbl[app.skillIdxSta][tbl_idx] == 2 ) {
                          int para_val = this.skill_data_tbl[app.skillIdxSta][7];
                          this.para_chg_dat_set( app , idx , para_val , eff_wait + dam_wait_work_cnt , 2 , 5 , 8 , KEY_DIR_0 , KEY_DIR_27 , 1 );
                          eff_wait = 4;
                          app.attack_hit_flg = true;
                        } else if ( this.skill_data_tbl[app.skillIdxSta][tbl_idx] == 0 ) {
                          int para_val = this.skill_data_tbl[app.skillIdxSta][7];
                          if ( tbl_idx == 9 && this.skill_data_tbl[app.skillIdxSta][KEY_DIR_0] == 99 ) {
                            para_val = this.skill_data_tbl[app.skillIdxSta][11];
                          }
                          this.para_chg_dat_set( app , idx , para_val , eff_wait + dam_wait_work_cnt , 0 , 5 , 8 , 11 , KEY_DIR_27 , 1 );
                          eff_wait = 4;
                          app.attack_hit_flg = true;
                        } else if ( this.skill_data_tbl[app.skillIdxSta][tbl_idx] == 3 ) {
                          int para_val = this.skill_data_tbl[app.skillIdxSta][7];
                          this.para_chg_dat_set( app , idx , para_val , eff_wait + dam_wait_work_cnt , 3 , 5 , 8 , 14 , KEY_DIR_27 , 1 );
                          if ( this.skill_data_tbl[app.skillIdxSta][KEY_DIR_0] == 99 ) {
                            this.btl_statu_reset( app , idx , 30208 );
                          }
                          eff_wait = 4;
                          app.attack_hit_flg = true;
                        } else if ( this.skill_data_tbl[app.skillIdxSta][tbl_idx] == 8 ) {
                          kyoutuu_stat_set( app , idx , 8 , 0 , this.skill_data_tbl[app.skillIdxSta][11] , eff_wait , 1 );
                          app.attack_hit_flg = true;
                          result = 0;
                        } else if ( this.skill_data_tbl[app.skillIdxSta][tbl_idx] == KEY_DIR_20 ) {
                          app.attack_hit_flg = true;
                          if ( this.skill_data_tbl[app.skillIdxSta][11] == 0 ) {
                            this.btl_chr_flg_set( app , idx , 1073741824 );
                          } else {
                            this.btl_chr_flg_set( app , idx , 4194304 );
                          }
                        } else if ( this.skill_data_tbl[app.skillIdxSta][tbl_idx] == KEY_DIR_19 ) {
                          this.ref_ere_del( app , idx );
                          app.attack_hit_flg = true;
                          this.btl_chr_flg_set( app , idx , 16384 );
                          this.stat_counter_set( app , idx , 14 , 2 , 3 );
                          result = 0;
                        } else if ( this.skill_data_tbl[app.skillIdxSta][tbl_idx] == 108 ) {
                          app.attack_hit_flg = true;
                          app.btl_chr_flg2[idx] &= -257;
                          app.btl_chr_flg2[idx] |= 2048;
                          this.stat_counter_set( app , idx , KEY_DIR_10 , 5 , 8 );
                          result = 0;
                        } else if ( this.skill_data_tbl[app.skillIdxSta][tbl_idx] == 149 ) {
                          // Code 149 applies to players, to any target while btl_esc_flg is set,
                          // or when column 3 is 1. It raises parameter 0 unless column KEY_DIR_0
                          // is 99. When the target is the actor, bcombo_num_idx jumps to
                          // bcombo_num_max. Other targets get a miss popup with no delay.
                          if ( app.btl_esc_flg || idx < btl_ply_max || this.skill_data_tbl[app.skillIdxSta][3] == 1 ) {
                            app.attack_hit_flg = true;
                            app.btl_chr_flg2[idx] &= -2049;
                            app.btl_chr_flg2[idx] |= SYS_KEY_BUTTON_ON;
                            this.stat_counter_set( app , idx , KEY_DIR_10 , 5 , 8 );
                            result = 0;
                            if ( this.skill_data_tbl[app.skillIdxSta][KEY_DIR_0] != 99 ) {
                              this.para_chg_dat_set( app , idx , this.skill_data_tbl[app.skillIdxSta][7] , eff_wait + dam_wait_work_cnt , 0 , 5 , 8 , 11 , KEY_DIR_27 , 1 );
                            }
                            if ( idx == this.btl_act_que_tbl[0] ) {
                              app.bcombo_num_idx = app.bcombo_num_max;
                            }
                          } else {
                            this.dam_draw_req( app , idx , 0 , 0 , 4 , 0 );
                          }
                        } else if ( this.skill_data_tbl[app.skillIdxSta][tbl_idx] == 110 ) {
                          app.attack_hit_flg = true;
                          app.btl_chr_flg2[idx] |= 131072;
                          this.stat_counter_set( app , idx , KEY_DIR_13 , 5 , 8 );
                          result = 0;
                        } else if ( this.skill_data_tbl[app.skillIdxSta][tbl_idx] == KEY_DIR_14 ) {
                          // This is skipped only when column KEY_DIR_0 is 96 and the target is the
                          // actor, yet it counts as a hit either way. It raises parameters 0 and 1
                          // at offsets +0 and +3, and column KEY_DIR_0 adds more. 99 lowers stats
                          // 6 and 7 by column 7 at +6 and +9. 98 raises parameter 3. 97 and 96
                          // raise parameters 2 and 3 and add HP and SP refills of 99999 and 9999.
                          if ( this.skill_data_tbl[app.skillIdxSta][KEY_DIR_0] != 96 || this.btl_act_que_tbl[0] != idx ) {
                            int para_val = this.skill_data_tbl[app.skillIdxSta][7];
                            this.para_chg_dat_set( app , idx , para_val , eff_wait + dam_wait_work_cnt , 0 , 5 , 8 , 11 , KEY_DIR_27 , 1 );
                            this.para_chg_dat_set( app , idx , para_val , eff_wait + dam_wait_work_cnt + 3 , 1 , 5 , 8 , KEY_DIR_MOVE , KEY_DIR_27 , 1 );
                            if ( this.skill_data_tbl[app.skillIdxSta][KEY_DIR_0] == 99 ) {
                              kyoutuu_stat_set( app , idx , 6 , para_val * -1 , 0 , eff_wait + dam_wait_work_cnt + 6 , 1 );
                              kyoutuu_stat_set( app , idx , 7 , para_val * -1 , 0 , eff_wait + dam_wait_work_cnt + 9 , 1 );
                            } else if ( this.skill_data_tbl[app.skillIdxSta][KEY_DIR_0] == 98 ) {
                              this.para_chg_dat_set( app , idx , para_val , eff_wait + dam_wait_work_cnt + 6 , 3 , 5 , 8 , 14 , KEY_DIR_27 , 1 );
                            } else if ( this.skill_data_tbl[app.skillIdxSta][KEY_DIR_0] == 97 || this.skill_data_tbl[app.skillIdxSta][KEY_DIR_0] == 96 ) {
                              this.para_chg_dat_set( app , idx , para_val , eff_wait + dam_wait_work_cnt + 6 , 2 , 5 , 8 , KEY_DIR_0 , KEY_DIR_27 , 1 );
                              this.para_chg_dat_set( app , idx , para_val , eff_wait + dam_wait_work_cnt + 9 , 3 , 5 , 8 , 14 , KEY_DIR_27 , 1 );
                              this.dam_draw_req( app , idx , 99999 , 0 , 7 , eff_wait + dam_wait_work_cnt + KEY_DIR_MOVE );
                              this.dam_draw_req( app , idx , 9999 , 1 , 7 , eff_wait + dam_wait_work_cnt + KEY_DIR_3 );
                              if ( this.skill_data_tbl[app.skillIdxSta][KEY_DIR_0] == 96 ) {
                                this.btl_statu_reset( app , idx , 30208 );
                              }
                            }
                          }
                          app.attack_hit_flg = true;
                        } else if ( this.skill_data_tbl[app.skillIdxSta][tbl_idx] == 158 ) {
                          app.attack_hit_flg = true;
                          app.btl_chr_flg[idx] |= 8388608;
                          this.stat_counter_set( app , idx , KEY_DIR_8 , 2 , 2 );
                        } else if ( this.skill_data_tbl[app.skillIdxSta][tbl_idx] == 83 ) {
                          app.attack_hit_flg = true;
                          if ( this.skill_data_tbl[app.skillIdxSta][7] == 0 ) {
                            this.btl_chr_flg_set( app , idx , 2048 );
                            this.stat_counter_set( app , idx , KEY_DIR_11 , 5 , 8 );
                          } else if ( this.skill_data_tbl[app.skillIdxSta][7] == 1 ) {
                            this.btl_chr_flg_set( app , idx , 65536 );
                          }
                          result = 0;
                        } else if ( this.skill_data_tbl[app.skillIdxSta][tbl_idx] == 224 ) {
                          app.attack_hit_flg = true;
                          this.btl_chr_flg_set2( app , idx , 8192 );
                          this.stat_counter_set( app , idx , KEY_DIR_12 , 5 , 8 );
                          result = 0;
                        } else if ( this.skill_data_tbl[app.skillIdxSta][tbl_idx] == 222 ) {
                          // Code 222 heals HP when the roll is below KEY_DIR_ANA_ALL. The HP
                          // amount is the actor's mnd times column 7 / 100, capped at column
                          // KEY_DIR_0. Otherwise it heals SP by mnd times column 7 / 1000, capped
                          // at column 11 and raised to at least 1. Example: mnd 200 with column 7
                          // of 150 gives 300 HP or 30 SP.
                          app.attack_hit_flg = true;
                          if ( NextRandom( app ) % 100 < KEY_DIR_ANA_ALL ) {
                            int heal_val = app.btl_chr_mnd[this.btl_act_que_tbl[0]] * this.skill_data_tbl[app.skillIdxSta][7] / 100;
                            if ( heal_val > this.skill_data_tbl[app.skillIdxSta][KEY_DIR_0] ) {
                              heal_val = this.skill_data_tbl[app.skillIdxSta][KEY_DIR_0];
                            }
                            this.dam_draw_req( app , idx , heal_val , 0 , 7 , eff_wait + dam_wait_work_cnt );
                          } else {
                            int heal_val = app.btl_chr_mnd[this.btl_act_que_tbl[0]] * this.skill_data_tbl[app.skillIdxSta][7] / 1000;
                            if ( heal_val > this.skill_data_tbl[app.skillIdxSta][11] ) {
                              heal_val = this.skill_data_tbl[app.skillIdxSta][11];
                            } else if ( heal_val == 0 ) {
                              heal_val = 1;
                            }
                            this.dam_draw_req( app , idx , heal_val , 1 , 7 , eff_wait + dam_wait_work_cnt );
                          }
                        } else if ( this.skill_data_tbl[app.skillIdxSta][tbl_idx] == 147 ) {
                          // Moves up to column 7 of burst gauge from the actor to a player target,
                          // limited by what the actor holds and capped at 500 on the receiver.
                          // Example: column 7 of 100, actor gauge 70 and target gauge 460 moves
                          // 70, and the target ends at 500. An empty actor gauge counts as a miss,
                          // but result is still 2.
                          if ( idx < btl_ply_max ) {
                            app.attack_hit_flg = true;
                            int gauge_val = this.skill_data_tbl[app.skillIdxSta][7];
                            if ( gauge_val > (int)app.scr_hensu[521 + (int)app.scr_hensu[269 + this.btl_act_que_tbl[0]]] ) {
                              gauge_val = (int)app.scr_hensu[521 + (int)app.scr_hensu[269 + this.btl_act_que_tbl[0]]];
                            }
                            if ( gauge_val != 0 ) {
                              app.scr_hensu[521 + (int)app.scr_hensu[269 + this.btl_act_que_tbl[0]]] -= (short)gauge_val;
                              app.scr_hensu[521 + (int)app.scr_hensu[269 + idx]] += (short)gauge_val;
                              if ( (int)app.scr_hensu[521 + (int)app.scr_hensu[269 + idx]] > 500 ) {
                                app.scr_hensu[521 + (int)app.scr_hensu[269 + idx]] = 500;
                              }
                            } else {
                              app.attack_hit_flg = false;
                            }
                            result = 2;
                          }
                        } else if ( this.skill_data_tbl[app.skillIdxSta][tbl_idx] == KEY_DIR_23 ) {
                          // Code KEY_DIR_23 sets flag 2097152 and counter KEY_DIR_9 on the acting
                          // slot, not on the target.
                          app.attack_hit_flg = true;
                          this.btl_chr_flg_set( app , this.btl_act_que_tbl[0] , 2097152 );
                          this.stat_counter_set( app , this.btl_act_que_tbl[0] , KEY_DIR_9 , 5 , 5 );
                          result = 0;
                        } else if ( this.skill_data_tbl[app.skillIdxSta][tbl_idx] == 139 ) {
                          // Codes 139 and 227 set flg2 bits 16384 and 65536 with counter
                          // KEY_DIR_4, after ref_ere_del. Each prints a two-part message through
                          // both log calls.
                          this.ref_ere_del( app , idx );
                          app.attack_hit_flg = true;
                          app.btl_chr_flg2[idx] |= 16384;
                          this.stat_counter_set( app , idx , KEY_DIR_4 , 3 , 5 );
                          if ( japan ) {
                            this.btl_msg_log_set( app , "魔法スキルダメージを暫く" , string.Empty , KEY_DIR_2 );
                            this.btl_msg_log_set2( app , "反射するようになった!" , KEY_DIR_2 );
                          } else {
                            this.btl_msg_log_set( app , "Magic skill damage is temporarily being" , string.Empty , KEY_DIR_2 );
                            this.btl_msg_log_set2( app , " reflected!" , KEY_DIR_2 );
                          }
                        } else if ( this.skill_data_tbl[app.skillIdxSta][tbl_idx] == 227 ) {
                          this.ref_ere_del( app , idx );
                          app.attack_hit_flg = true;
                          app.btl_chr_flg2[idx] |= 65536;
                          this.stat_counter_set( app , idx , KEY_DIR_4 , 3 , 5 );
                          if ( japan ) {
                            this.btl_msg_log_set( app , "物理スキルダメージを暫く" , string.Empty , KEY_DIR_2 );
                            this.btl_msg_log_set2( app , "反射するようになった!" , KEY_DIR_2 );
                          } else {
                            this.btl_msg_log_set( app , "Physical skill damage is temporarily being" , string.Empty , KEY_DIR_2 );
                            this.btl_msg_log_set2( app , " reflected!" , KEY_DIR_2 );
                          }
                        } else if ( this.skill_data_tbl[app.skillIdxSta][tbl_idx] == 150 ) {
                          // A roll below KEY_DIR_ANA_ALL sets flg2 bit 128 and clears 32768.
                          // Otherwise it sets 32768 and clears 128, so only one of the two is set
                          // after this code. Both outcomes set counter KEY_DIR_6 to 99, 99, and
                          // moji_time to 8.
                          app.attack_hit_flg = true;
                          if ( NextRandom( app ) % 100 < KEY_DIR_ANA_ALL ) {
                            app.btl_chr_flg2[idx] &= -32769;
                            app.btl_chr_flg2[idx] |= 128;
                            if ( japan ) {
                              this.btl_msg_log_set( app , "物理攻撃に強くなったようだ" , string.Empty , KEY_DIR_MOVE );
                            } else {
                              this.btl_msg_log_set( app , "Physical attacks strengthened!" , string.Empty , KEY_DIR_MOVE );
                            }
                            this.stat_counter_set( app , idx , KEY_DIR_6 , 99 , 99 );
                          } else {
                            app.btl_chr_flg2[idx] &= -129;
                            app.btl_chr_flg2[idx] |= 32768;
                            if ( japan ) {
                              this.btl_msg_log_set( app , "魔法攻撃に強くなったようだ" , string.Empty , KEY_DIR_MOVE );
                            } else {
                              this.btl_msg_log_set( app , "Magic attacks strengthened!" , string.Empty , KEY_DIR_MOVE );
                            }
                            this.stat_counter_set( app , idx , KEY_DIR_6 , 99 , 99 );
                          }
                          app.moji_time = 8;
                        } else if ( this.skill_data_tbl[app.skillIdxSta][tbl_idx] == KEY_DIR_7 ) {
                          // Revive applies when the target is a player or the actor is an enemy,
                          // and only while the target's HP is 0 or less. revival_set uses column
                          // 7. With column KEY_DIR_0 of 99, it also zeroes the target's action
                          // gauge and sets subsuteyu_flg.
                          if ( idx < btl_ply_max || this.btl_act_que_tbl[0] >= btl_ply_max ) {
                            if ( (int)app.btl_chr_hp[idx] <= 0 ) {
                              this.revival_set( app , idx , this.skill_data_tbl[app.skillIdxSta][7] );
                              app.btl_pha = KEY_DIR_19;
                              this.btl_msg_log_clear( app );
                              app.btlaniTime = 0;
                              app.attack_hit_flg = true;
                              if ( this.skill_data_tbl[app.skillIdxSta][KEY_DIR_0] == 99 ) {
                                app.btl_act_que_time_cnt[idx] = 0;
                                app.subsuteyu_flg = true;
                              }
                            }
                          }
                        } else if ( this.skill_data_tbl[app.skillIdxSta][tbl_idx] == 84 ) {
                          // On any slot other than the actor, code 84 zeroes the target's action
                          // gauge and sets subsuteyu_flg. On the actor it only requests a mode 3
                          // popup with delay 2.
                          if ( idx != this.btl_act_que_tbl[0] ) {
                            app.btl_act_que_time_cnt[idx] = 0;
                            app.subsuteyu_flg = true;
                            app.attack_hit_flg = true;
                            app.btlaniTime = 0;
                          } else {
                            this.dam_draw_req( app , idx , 0 , 0 , 3 , 2 );
                          }
                        } else if ( this.skill_data_tbl[app.skillIdxSta][tbl_idx] == 61 ) {
                          app.attack_hit_flg = true;
                          // Restores column 7 percent of max SP with kind 1. Example: max 400 at
                          // 25 gives 400 * 25 / 100 = 100.
                          app.btl_damage_point = app.btl_chr_sp_max[idx] * this.skill_data_tbl[app.skillIdxSta][7] / 100;
                          this.dam_draw_req( app , idx , app.btl_damage_point , 1 , 4 , dam_wait_work_cnt );
                        } else if ( this.skill_data_tbl[app.skillIdxSta][tbl_idx] == 176 ) {
                          app.attack_hit_flg = true;
                          app.get_gold_late = app.get_exp_late = 4;
                          result = 0;
                        } else if ( this.skill_data_tbl[app.skillIdxSta][tbl_idx] == KEY_DIR_MENU || this.skill_data_tbl[app.skillIdxSta][tbl_idx] == KEY_DIR_SC_UP ) {
                          app.btl_moji_flg &= -4;
                          if ( this.skill_data_tbl[app.skillIdxSta][tbl_idx] != KEY_DIR_SC_UP || ( app.other_flg & SYS_KEY_BUTTON_MOVE_END ) != 0 ) {
                            app.other_flg &= -1025;
                            app.btlaniTime = 0;
                            app.btl_pha = 5;
                            this.btl_msg_log_clear( app );
                            app.attack_hit_flg = true;
                          }
                          result = 0;
                        }
                        app.btl_damage_point = 0;
                        // A pass that did not land shows a miss popup, except for codes -1, 141,
                        // 216 and 217. eff_wait is then reset to 4.
                        if ( app.attack_hit_flg == false && this.skill_data_tbl[app.skillIdxSta][tbl_idx] != -1 && this.skill_data_tbl[app.skillIdxSta][tbl_idx] != 141 && this.skill_data_tbl[app.skillIdxSta][tbl_idx] != 216 && this.skill_data_tbl[app.skillIdxSta][tbl_idx] != 217 ) {
                          app.btl_pha = KEY_DIR_19;
                          this.dam_draw_req( app , idx , 0 , 0 , 4 , dam_wait_work_cnt + eff_wait );
                          eff_wait = 4;
                        }
                      }
                    } else if ( this.skill_data_tbl[app.skillIdxSta][2] == 9 ) {
                      // Column 2 of 9 is healing. Column 8 of KEY_DIR_4 calls btl_statu_reset with
                      // mask 30208. Other codes heal the amount from heel_hp_damage_get on the
                      // target's HP max, or the fixed column KEY_DIR_MOVE for code 72. eff_wait
                      // then grows by 4.
                      if ( this.skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_4 ) {
                        result = 2;
                        this.btl_statu_reset( app , idx , 30208 );
                      } else {
                        app.btl_damage_point = this.skill_data_tbl[app.skillIdxSta][7];
                        result = 2;
                        app.attack_hit_flg = true;
                        app.btl_damage_point = this.heel_hp_damage_get( app , (int)app.btl_chr_hp_max[idx] , app.skillIdxSta );
                        if ( this.skill_data_tbl[app.skillIdxSta][8] == 72 ) {
                          app.btl_damage_point = this.skill_data_tbl[app.skillIdxSta][KEY_DIR_MOVE];
                        }
                        this.dam_draw_req( app , idx , app.btl_damage_point , 0 , 7 , eff_wait + dam_wait_work_cnt );
                        eff_wait += 4;
                      }
                      app.btl_pha = KEY_DIR_19;
                    }
                    idx = idx_work_cnt2;
                    // Support skills with column 9 of KEY_DIR_MAX also move the actor back. Unlike
                    // the attack path, they do not touch other_flg.
                    if ( this.skill_data_tbl[app.skillIdxSta][9] == KEY_DIR_MAX ) {
                      this.chr_move_req( app , this.btl_act_que_tbl[0] , 0 , 0 , this.btl_act_que_tbl[0] + 1 , 5 , 0 , 0 );
                    }
                    this.ref_dam_set( app , idx );
                  }
                } else {
                  // The second ace_shade_chk returned nonzero and column 8 is not one of the three
                  // exempt codes.
                  this.ref_dam_set( app , idx );
                  miss_flg = true;
                }
              } else {
                // The first ace_shade_chk returned nonzero.
                this.ref_dam_set( app , idx );
                miss_flg = true;
              }
            } else {
              // flg2 bit 4 is clear while column 9 is 126.
              this.ref_dam_set( app , idx );
              miss_flg = true;
            }
          } else {
            // flg2 bit 4 is set while column 9 is 140.
            this.ref_dam_set( app , idx );
            miss_flg = true;
          }
        } else {
          // btl_chr_flg bit 524288 is set on the target.
          this.ref_dam_set( app , idx );
          miss_flg = true;
        }
      }
      // This is the shared miss path. Attack-type skills, and support or column 2 of 8 skills, get
      // a miss popup delayed only by dam_wait_work_cnt. Other skills with column 9 of KEY_DIR_MAX
      // move the actor back instead.
      if ( miss_flg ) {
        if ( this.skill_data_tbl[app.skillIdxSta][3] != KEY_DIR_MOVE && this.skill_data_tbl[app.skillIdxSta][3] != 14 && this.skill_data_tbl[app.skillIdxSta][3] != 9 && this.skill_data_tbl[app.skillIdxSta][3] != 5 && this.skill_data_tbl[app.skillIdxSta][2] != 1 ) {
          this.dam_draw_req( app , idx , 0 , 0 , 4 , dam_wait_work_cnt );
        } else if ( this.skill_data_tbl[app.skillIdxSta][2] == 10 || this.skill_data_tbl[app.skillIdxSta][2] == 8 ) {
          this.dam_draw_req( app , idx , 0 , 0 , 4 , dam_wait_work_cnt );
        } else if ( this.skill_data_tbl[app.skillIdxSta][9] == KEY_DIR_MAX ) {
          this.chr_move_req( app , this.btl_act_que_tbl[0] , 0 , 0 , this.btl_act_que_tbl[0] + 1 , 5 , 0 , 0 );
          if ( app.skillIdxSta != 106 ) {
            app.other_flg |= SYS_KEY_BUTTON_OFF;
          }
        }
        // Phase KEY_DIR_20 set earlier is kept, and any other phase becomes KEY_DIR_19.
        // attack_hit_flg and ran_move_mode are cleared.
        if ( app.btl_pha != KEY_DIR_20 ) {
          app.btl_pha = KEY_DIR_19;
        }
        app.attack_hit_flg = false;
        app.ran_move_mode = 0;
      }
      // Records the target slot. idx was copied back from its saved value, so this is the slot
      // passed in.
      app.Attack_Target = (short)idx;
    }
    return result;
  }
}
