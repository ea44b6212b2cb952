/*
 * Runs the shop screen one frame at a time, and looks up skill timing and effect numbers from
 * small tables. select_shop_item is a state machine over GameLib fields. shop_sel_flg 0 browses
 * the list, 1 to 9 shows a yes/no prompt, and 10 and above waits after a deal; while browsing,
 * selTyp 0 moves the list cursor and a non-zero selTyp adjusts a quantity or opens a skill
 * preview. Pending counts build up in shop_buy_num_list and a running total in shop_all_price, and
 * in the shown code they reach inventory and currency only when the prompt's first choice is
 * confirmed. menu_proc is a simpler list picker, while the skill helpers search tables keyed by
 * skill index that end in a 999 sentinel row.
 */
using System;
using System.Xml.Serialization;
using System.Xml.XPath;
using System.Xml.Schema;
using UnityEngine;
/// <summary>
/// アプリケーションクラス
/// </summary>
public partial class gameSystem
{
    /// <summary>
    /// Runs one frame of shop input; the mode parameter is not read, and shop_mode picks the
    /// variant. Modes 0, 2 and 4 buy (item_chk flag 1) and modes 1, 3 and 5 sell (flag 0), and only
    /// modes 0 and 1 settle money through hen_gold_add. The branches are tested in order: trigger
    /// bit 256 first, then an open prompt or post-deal state, then list mode, then quantity mode,
    /// so exactly one of them acts per frame.
    /// </summary>
    private void select_shop_item(gameSystem.GameLib app, int mode)
    {
        int idx;
        // sub is scratch: it saves itemIdxSta in list mode and holds the skill slot offset in
        // quantity mode.
        int sub=0;
        // Six rows are visible; item_csr_move_sub receives listRows / 2, which is 3.
        int listRows=6;
        int coin=0;
        // Bit 4096 of cptDrw is set on every shop frame and is cleared only on the path that
        // leaves the shop.
        app.cptDrw|=4096;
        // While a dialog is open no input is handled, but the draw bit above has already been set.
        if (app.dialogFlg != 0) {
            return;
        }
        // Trigger bit 256 backs out one level: quantity mode to list mode, prompt to browsing, or
        // browsing out of the shop. In the post-deal states (10 and above) it does nothing.
        if ((app.joyTrg & 256L) != 0L) {
            if (app.selTyp != 0) {
                app.selTyp=0;
                // sftKeyChg2 becomes 0 when nothing is to be paid or the list is empty, otherwise
                // 47, 48 or 49 by shop_mode, with modes 2 to 5 sharing 49; the same choice is
                // repeated in list mode and when group 0 is confirmed.
                if (app.shop_all_price <= 0 || app.mnuMax <= 0) {
                    app.sftKeyChg2=0;
                } else if (app.shop_mode == 0) {
                    app.sftKeyChg2=47;
                } else if (app.shop_mode == 1) {
                    app.sftKeyChg2=48;
                } else {
                    app.sftKeyChg2=49;
                }
                this.snd_req_sub(app, 17, 1);
            } else if (app.shop_sel_flg < 10) {
                this.snd_req_sub(app, 17, 1);
                if (app.shop_sel_flg != 0) {
                    app.shop_sel_flg=0;
                } else {
                    // When scr_hensu[246] is 3, variables 246, 247 and 537 are reset and
                    // not_flip_cnt is 1. Otherwise scr_hensu[3] becomes 32 for modes 2 to 5 or 25
                    // for modes 0 and 1, scr_hensu[0] becomes 1 and not_flip_cnt is 3.
                    if (app.scr_hensu[(int)246] == 3) {
                        app.scr_hensu[(int)537]=0;
                        app.scr_hensu[(int)246]=1;
                        app.scr_hensu[(int)247]=0;
                        app.not_flip_cnt=1;
                    } else {
                        if (app.shop_mode == 2 || app.shop_mode == 3 || app.shop_mode == 4 || app.shop_mode == 5) {
                            app.scr_hensu[(int)3]=32;
                            app.scr_hensu[(int)0]=1;
                            app.not_flip_cnt=3;
                        } else {
                            app.scr_hensu[(int)3]=25;
                            app.scr_hensu[(int)0]=1;
                            app.not_flip_cnt=3;
                            // Only modes 0 and 1 set shop_sel_wait.
                            app.shop_sel_wait=3;
                        }
                    }
                    // Both exit paths redraw the map, clear the shop draw bit (-4097 is every bit
                    // but 4096) and delete images 18 and 19.
                    app.map_rewrite_flg=1;
                    app.cptDrw&=-4097;
                    this.image_delete(app, 18);
                    this.image_delete(app, 19);
                }
            }
        } else if (app.shop_sel_flg != 0) {
            // A touch key picks a prompt choice directly, and then bit 1024 is forced on so the
            // confirm code below runs in this same frame.
            if (app.shop_sel_flg < 10) {
                if ((app.joyTrg & 58720256L) != 0L) {
                    idx=get_sc_key_idx(app.joyTrg & 125829120L);
                    app.selMnu=(sbyte)idx;
                    this.sel_ctrl_init(app, 1, (int)app.selMnu, 2);
                    app.joyTrg|=1024L;
                }
                if ((app.joyTrg & 1024L) != 0L) {
                    this.snd_req_sub(app, 17, 1);
                    app.shop_sel_flg=0;
                    // selMnu 0 is the first choice; confirming any other choice only closes the
                    // prompt and applies nothing.
                    if (app.selMnu == 0) {
                        app.sftKeyChg=0;
                        // Negating the total for modes 0 and 2 turns it into a payment, so the
                        // later currency add subtracts. For example, two items at 50 give -100.
                        if (app.shop_mode == 0 || app.shop_mode == 2) {
                            app.shop_all_price *= -1;
                        }
                        // Each entry with a non-zero count is applied through item_chk, with the
                        // count passed in item_chk_cnt, and its count is then cleared so that a
                        // rebuilt list starts at zero.
                        idx=0;
                        for (;idx < app.mnuMax;idx++) {
                            if (app.shop_buy_num_list[(int)idx] > 0) {
                                if (app.shop_mode == 0 || app.shop_mode == 2 || app.shop_mode == 4) {
                                    app.item_chk_cnt=app.shop_buy_num_list[(int)idx];
                                    this.item_chk(app, (int)app.shop_item_list[(int)idx], 1);
                                } else if (app.shop_mode == 1 || app.shop_mode == 3 || app.shop_mode == 5) {
                                    app.item_chk_cnt=app.shop_buy_num_list[(int)idx];
                                    this.item_chk(app, (int)app.shop_item_list[(int)idx], 0);
                                }
                                app.shop_buy_num_list[(int)idx]=0;
                            }
                        }
                        // Modes 0 and 1 settle through hen_gold_add, modes 2 and 4 through
                        // scr_hensu[224], and modes 3 and 5 change no currency here.
                        if (app.shop_mode != 2 && app.shop_mode != 3 && app.shop_mode != 4 && app.shop_mode != 5) {
                            this.hen_gold_add(app, app.shop_all_price);
                        } else if (app.shop_mode == 2 || app.shop_mode == 4) {
                            // scr_hensu[224] is widened to int for the add and is clamped at 0
                            // after narrowing back to short. A negative total also adds its
                            // magnitude to the sint value at index 430, capped at 999999999; for
                            // example, -300 adds 300.
                            coin=(int)app.scr_hensu[(int)224];
                            coin+=(int)app.shop_all_price;
                            app.scr_hensu[(int)224]=(short)coin;
                            if (app.scr_hensu[(int)224] < 0) {
                                app.scr_hensu[(int)224]=0;
                            }
                            if (app.shop_all_price < 0) {
                                this.sint_add(app, app.scr_hensu, (int)430, app.shop_all_price * -1);
                                if (this.sint_get(app, app.scr_hensu, (int)430) > 999999999) {
                                    this.sint_set(app, app.scr_hensu, (int)430, 999999999);
                                }
                            }
                        }
                        // The total is cleared before the next state is chosen. Buying modes go to
                        // 10, 12 or 14 and wait there, and selling modes rebuild the list from
                        // what is still owned and go to 11, 13 or 15.
                        app.shop_all_price=0;
                        if (app.shop_mode == 0) {
                            app.shop_sel_flg=10;
                        } else if (app.shop_mode == 1) {
                            // The mode 1 sell list holds items 0 to 264 flagged from scr_flg[560]
                            // and items 265 to 298 flagged from scr_flg[500], skipping any whose
                            // price entry is -1. Sell prices are half the table price by integer
                            // division, so 75 sells for 37, and other negative prices are stored
                            // as -1, which blocks raising the count.
                            this.have_item_list_reset(app);
                            app.mnuMax=0;
                            idx=0;
                            for (;idx < 265;idx++) {
                                if (app.scr_flg[(int)(560 + idx)] != 0 && this.item_price_tbl[(int)idx] != -1) {
                                    if (gameSystem.japan) {
                                        app.menu_one_page_data[(int)app.mnuMax]=gameSystem.item_nam_tbl[(int)idx];
                                    } else {
                                        app.menu_one_page_data[(int)app.mnuMax]=gameSystem.e_item_nam_tbl[(int)idx];
                                    }
                                    app.shop_item_list[(int)app.mnuMax]=(short)idx;
                                    if (this.item_price_tbl[(int)idx] >= 0) {
                                        app.shop_price_list[(int)app.mnuMax]=this.item_price_tbl[(int)idx] / 2;
                                    } else {
                                        app.shop_price_list[(int)app.mnuMax]=-1;
                                    }
                                    app.shop_buy_num_list[(int)app.mnuMax]=0;
                                    app.mnuMax++;
                                }
                            }
                            idx=0;
                            // Item ids from 265 up map to flags by 500 + (id - 265); for example,
                            // id 270 reads scr_flg[505].
                            for (;idx < 34;idx++) {
                                if (app.scr_flg[(int)(500 + idx)] != 0 && this.item_price_tbl[(int)(idx + 265)] != -1) {
                                    app.shop_item_list[(int)app.mnuMax]=(short)(idx + 265);
                                    if (gameSystem.japan) {
                                        app.menu_one_page_data[(int)app.mnuMax]=gameSystem.item_nam_tbl[(int)app.shop_item_list[(int)app.mnuMax]];
                                    } else {
                                        app.menu_one_page_data[(int)app.mnuMax]=gameSystem.e_item_nam_tbl[(int)app.shop_item_list[(int)app.mnuMax]];
                                    }
                                    if (this.item_price_tbl[(int)app.shop_item_list[(int)app.mnuMax]] >= 0) {
                                        app.shop_price_list[(int)app.mnuMax]=this.item_price_tbl[(int)app.shop_item_list[(int)app.mnuMax]] / 2;
                                    } else {
                                        app.shop_price_list[(int)app.mnuMax]=-1;
                                    }
                                    app.shop_buy_num_list[(int)app.mnuMax]=0;
                                    app.mnuMax++;
                                }
                            }
                            // Keeps the 6-row window valid after the list shrinks. With fewer than
                            // 6 entries the window starts at 0. Otherwise, if the window would run
                            // to or past the end, the start becomes mnuMax - 6 and the cursor
                            // drops by the overshoot: mnuMax 8, start 4 and cursor 5 give
                            // overshoot 2, start 2 and cursor 3.
                            if (app.mnuMax < 6) {
                                app.menu_idx_start=0;
                            } else if (app.menu_idx_start + 6 >= app.mnuMax) {
                                sbyte val = (sbyte)app.menu_csr;
                                val-=(sbyte)(app.menu_idx_start + 6 - app.mnuMax);
                                app.menu_csr=val;
                                app.menu_idx_start=(sbyte)(app.mnuMax - 6);
                            }
                            // The cursor is then stepped back one at a time until it is a valid
                            // index; with an empty list it is left as it is.
                            while (app.mnuMax > 0 && app.menu_csr >= app.mnuMax) {
                                sbyte val = (sbyte)app.menu_csr;
                                val--;
                                app.menu_csr=val;
                            }
                            app.shop_sel_flg=11;
                            // The drag list is re-initialised with the new entry count and synced
                            // to the window start.
                            this.drag_button_init(0, (int)1, (int)269, (int)73, (int)app.mnuMax, (int)3, (int)2, null);
                            this.drag_button_idx_chk(0, (int)app.menu_idx_start);
                        } else if (app.shop_mode == 2) {
                            app.shop_sel_flg=12;
                        } else if (app.shop_mode == 3) {
                            // Mode 3 rebuilds its list only from owned items 196 to 264 and moves
                            // to state 13.
                            this.have_item_list_reset(app);
                            app.mnuMax=0;
                            idx=196;
                            for (;idx < 265;idx++) {
                                if (app.scr_flg[(int)(560 + idx)] != 0) {
                                    if (gameSystem.japan) {
                                        app.menu_one_page_data[(int)app.mnuMax]=gameSystem.item_nam_tbl[(int)idx];
                                    } else {
                                        app.menu_one_page_data[(int)app.mnuMax]=gameSystem.e_item_nam_tbl[(int)idx];
                                    }
                                    app.shop_item_list[(int)app.mnuMax]=(short)idx;
                                    sub=0;
                                    for (;sub < 49;sub++) {
                                    }
                                    if (sub >= 49) {
                                        app.shop_price_list[(int)app.mnuMax]=-1;
                                    }
                                    app.shop_buy_num_list[(int)app.mnuMax]=0;
                                    app.mnuMax++;
                                }
                            }
                            if (app.mnuMax < 6) {
                                app.menu_idx_start=0;
                            } else if (app.menu_idx_start + 6 >= app.mnuMax) {
                                sbyte val = (sbyte)app.menu_csr;
                                val-=(sbyte)(app.menu_idx_start + 6 - app.mnuMax);
                                app.menu_csr=val;
                                app.menu_idx_start=(sbyte)(app.mnuMax - 6);
                            }
                            while (app.mnuMax > 0 && app.menu_csr >= app.mnuMax) {
                                sbyte val = (sbyte)app.menu_csr;
                                val--;
                                app.menu_csr=val;
                            }
                            app.shop_sel_flg=13;
                            this.drag_button_init(0, (int)1, (int)269, (int)73, (int)app.mnuMax, (int)3, (int)2, null);
                            this.drag_button_idx_chk(0, (int)app.menu_idx_start);
                        } else if (app.shop_mode == 4) {
                            app.shop_sel_flg=14;
                        } else if (app.shop_mode == 5) {
                            // Mode 5 scans items 265 to 298 with flags from scr_flg[500] and moves
                            // to state 15.
                            this.have_item_list_reset(app);
                            app.mnuMax=0;
                            idx=265;
                            for (;idx < 299;idx++) {
                                if (app.scr_flg[(int)(500 + idx - 265)] != 0) {
                                    sub=0;
                                    for (;sub < 49;sub++) {
                                    }
                                    if (sub < 49) {
                                        if (gameSystem.japan) {
                                            app.menu_one_page_data[(int)app.mnuMax]=gameSystem.item_nam_tbl[(int)idx];
                                        } else {
                                            app.menu_one_page_data[(int)app.mnuMax]=gameSystem.e_item_nam_tbl[(int)idx];
                                        }
                                        app.shop_item_list[(int)app.mnuMax]=(short)idx;
                                        app.shop_buy_num_list[(int)app.mnuMax]=0;
                                        app.mnuMax++;
                                    }
                                }
                            }
                            if (app.mnuMax < 6) {
                                app.menu_idx_start=0;
                            } else if (app.menu_idx_start + 6 >= app.mnuMax) {
                                sbyte val = (sbyte)app.menu_csr;
                                val-=(sbyte)(app.menu_idx_start + 6 - app.mnuMax);
                                app.menu_csr=val;
                                app.menu_idx_start=(sbyte)(app.mnuMax - 6);
                            }
                            while (app.mnuMax > 0 && app.menu_csr >= app.mnuMax) {
                                sbyte val = (sbyte)app.menu_csr;
                                val--;
                                app.menu_csr=val;
                            }
                            app.shop_sel_flg=15;
                            this.drag_button_init(0, (int)1, (int)269, (int)73, (int)app.mnuMax, (int)3, (int)2, null);
                            this.drag_button_idx_chk(0, (int)app.menu_idx_start);
                        }
                    }
                } else {
                    // With no choice confirmed, sel_ctrl moves the prompt cursor and its result
                    // replaces selMnu.
                    app.selMnu=this.sel_ctrl(app);
                }
            } else if ((app.joyTrg & 8389632L) != 0L) {
                app.sftKeyChg=3;
                this.snd_req_sub(app, 17, 1);
                app.shop_sel_flg=0;
            }
        } else if (app.selTyp == 0) {
            // item_list_ctrl works on itemIdx and itemIdxSta, so the shop cursor and window start
            // are swapped into them for the call. The result is copied back and the saved values
            // are restored, leaving the item-menu position unchanged.
            idx=(int)app.itemIdx;
            sub=(int)app.itemIdxSta;
            app.itemIdx=app.menu_csr;
            app.itemIdxSta=app.menu_idx_start;
            app.itemIdx=this.item_list_ctrl(app, (int)app.itemIdx, (int)app.itemIdxSta, (int)0, (int)listRows);
            app.menu_csr=(sbyte)app.itemIdx;
            app.menu_idx_start=(sbyte)app.itemIdxSta;
            app.itemIdx=(short)idx;
            app.itemIdxSta=(short)sub;
            // Bit 512 opens the prompt only when something is to be paid and the list is not
            // empty: mode 0 uses state 1, mode 1 state 2 and mode 2 state 4. For other modes
            // shop_sel_flg stays 0.
            if ((app.joyTrg & 512L) != 0L) {
                if (app.shop_all_price > 0 && app.mnuMax > 0) {
                    idx=0;
                    if (app.shop_mode == 0) {
                        app.shop_sel_flg=1;
                    } else if (app.shop_mode == 1) {
                        app.shop_sel_flg=2;
                    } else if (app.shop_mode == 2) {
                        app.shop_sel_flg=4;
                    }
                    // idx was just set to 0, so the confirm sound always plays here.
                    if (idx == 0) {
                        this.snd_req_sub(app, 17, 1);
                    }
                    // The prompt starts with selMnu 1, the second choice, selected.
                    app.selMnu=1;
                    this.sel_ctrl_init(app, 1, (int)app.selMnu, 2);
                    app.sftKeyChg2=0;
                }
            } else if ((app.joyTrg & 1024L) != 0L) {
                app.selTyp=1;
                app.selGrp=1;
                app.selAsk=0;
                app.sftKeyChg2=0;
                this.snd_req_sub(app, 17, 1);
            } else {
                // The cursor moves only when the drag list is not active. scr_hensu[257], the
                // repeat counter of quantity mode, is reset so that the next quantity change
                // starts one step per frame.
                if (this.drag_button_stat_chk(0) == 0) {
                    int[] csrPos=new int[2];
                    csrPos[0]=(int)app.menu_csr;
                    csrPos[1]=(int)app.menu_idx_start;
                    this.item_csr_move_sub(app, csrPos, listRows / 2, (int)app.mnuMax, (int)2);
                    app.menu_csr=(sbyte)csrPos[0];
                    app.menu_idx_start=(sbyte)csrPos[1];
                    this.drag_button_idx_chk(0, (int)app.menu_idx_start);
                }
                app.scr_hensu[(int)257]=0;
                if (app.shop_all_price <= 0 || app.mnuMax <= 0) {
                    app.sftKeyChg2=0;
                } else if (app.shop_mode == 0) {
                    app.sftKeyChg2=47;
                } else if (app.shop_mode == 1) {
                    app.sftKeyChg2=48;
                } else {
                    app.sftKeyChg2=49;
                }
                this.sbar_key_chk(app);
            }
        } else {
            // In quantity mode, touch keys choose a group directly (key 2 gives 0, key 3 gives 2,
            // any other gives 1) and force bit 1024 so the choice is confirmed this frame.
            if ((app.joyTrg & 125829120L) != 0L) {
                idx=get_sc_key_idx(app.joyTrg & 125829120L);
                if (idx == 2) {
                    idx=0;
                } else if (idx == 3) {
                    idx=2;
                } else {
                    idx=1;
                }
                app.selGrp=(sbyte)idx;
                app.joyTrg|=1024L;
            }
            // In group 1, held bits change the count. scr_hensu[257] counts held frames up to 10.
            // Below 10 each loop stops after one step, so the count moves 1 per frame; at 10 it
            // moves up to 5 per frame. The sound plays only when the first step of a frame
            // succeeds.
            if (app.selGrp == 1) {
                if ((app.joyCnt & 8388736L) != 0L) {
                    app.scr_hensu[(int)257]++;
                    if (app.scr_hensu[(int)257] >= 10) {
                        app.scr_hensu[(int)257]=10;
                    }
                    idx=0;
                    for (;idx < 5;idx++) {
                        // Decreasing stops at 0 and takes each unit's price off the total.
                        if (app.shop_buy_num_list[(int)app.menu_csr] > 0) {
                            if (idx == 0) {
                                this.snd_req_sub(app, 16, 1);
                            }
                            sbyte val = app.shop_buy_num_list[(int)app.menu_csr];
                            val--;
                            app.shop_buy_num_list[(int)app.menu_csr]=val;
                            app.shop_all_price-=app.shop_price_list[(int)app.menu_csr];
                        }
                        if (app.scr_hensu[(int)257] < 10) {
                            break;
                        }
                    }
                    app.selAsk=0;
                } else if ((app.joyCnt & 16777280L) != 0L) {
                    app.scr_hensu[(int)257]++;
                    if (app.scr_hensu[(int)257] >= 10) {
                        app.scr_hensu[(int)257]=10;
                    }
                    // Buying modes raise the count only while the price is not negative and owned
                    // plus pending stays below 99. The new total must also fit the funds: mode 0
                    // checks the sint value at index 242 with sint_cmp, and modes 2 and 4 check
                    // scr_hensu[224]. For example, funds 500, total 450 and price 60 give 510,
                    // which is over 500, so nothing is added.
                    if (app.shop_mode == 0 || app.shop_mode == 2 || app.shop_mode == 4) {
                        idx=0;
                        for (;idx < 5;idx++) {
                            if (app.shop_mode == 0) {
                                if (app.shop_price_list[(int)app.menu_csr] >= 0 && this.sint_cmp(app, app.scr_hensu, (int)242, app.shop_all_price + app.shop_price_list[(int)app.menu_csr]) >= 0 && this.get_have_item_num(app, (int)app.shop_item_list[(int)app.menu_csr], (int)0) + app.shop_buy_num_list[(int)app.menu_csr] < 99) {
                                    if (idx == 0) {
                                        this.snd_req_sub(app, 16, 1);
                                    }
                                    sbyte val = app.shop_buy_num_list[(int)app.menu_csr];
                                    val++;
                                    app.shop_buy_num_list[(int)app.menu_csr]=val;
                                    app.shop_all_price+=app.shop_price_list[(int)app.menu_csr];
                                }
                            } else if (app.shop_price_list[(int)app.menu_csr] >= 0 && app.scr_hensu[(int)224] >= app.shop_all_price + app.shop_price_list[(int)app.menu_csr] && this.get_have_item_num(app, (int)app.shop_item_list[(int)app.menu_csr], (int)0) + app.shop_buy_num_list[(int)app.menu_csr] < 99) {
                                if (idx == 0) {
                                    this.snd_req_sub(app, 16, 1);
                                }
                                sbyte val = app.shop_buy_num_list[(int)app.menu_csr];
                                val++;
                                app.shop_buy_num_list[(int)app.menu_csr]=val;
                                app.shop_all_price+=app.shop_price_list[(int)app.menu_csr];
                            }
                            if (app.scr_hensu[(int)257] < 10) {
                                break;
                            }
                        }
                    } else {
                        // Selling modes raise the count only while more is owned than is already
                        // pending, so the count never exceeds the owned amount.
                        idx=0;
                        for (;idx < 5;idx++) {
                            if (app.shop_price_list[(int)app.menu_csr] >= 0 && this.get_have_item_num(app, (int)app.shop_item_list[(int)app.menu_csr], (int)1) - app.shop_buy_num_list[(int)app.menu_csr] > 0) {
                                if (idx == 0) {
                                    this.snd_req_sub(app, 16, 1);
                                }
                                sbyte val = app.shop_buy_num_list[(int)app.menu_csr];
                                val++;
                                app.shop_buy_num_list[(int)app.menu_csr]=val;
                                app.shop_all_price+=app.shop_price_list[(int)app.menu_csr];
                            }
                            if (app.scr_hensu[(int)257] < 10) {
                                break;
                            }
                        }
                    }
                    // selAsk records the last direction: 0 after a decrease, 1 after an increase.
                    app.selAsk=1;
                } else {
                    // With neither direction held, the repeat counter resets.
                    app.scr_hensu[(int)257]=0;
                }
            }
            // Bits 1 and 8 step selGrp down and up, never below 0.
            if ((app.joyTrg & 1) != 0L) {
                if (app.selGrp > 0) {
                    sbyte val = (sbyte)app.selGrp;
                    val--;
                    app.selGrp=val;
                    this.snd_req_sub(app, 16, 1);
                }
            } else if ((app.joyTrg & 8L) != 0L) {
                // Group 2 is reachable only when item_dat_tbl[item][0] is 1; otherwise stepping up
                // stops at group 1.
                if ((this.item_dat_tbl[(int)app.shop_item_list[(int)app.menu_csr]][(int)0] == 1 && app.selGrp < 2) || app.selGrp == 0) {
                    sbyte val = (sbyte)app.selGrp;
                    val++;
                    app.selGrp=val;
                    this.snd_req_sub(app, 16, 1);
                }
            } else if ((app.joyTrg & 1024L) != 0L) {
                if (app.selGrp == 0) {
                    if (app.shop_all_price <= 0 || app.mnuMax <= 0) {
                        app.sftKeyChg2=0;
                    } else if (app.shop_mode == 0) {
                        app.sftKeyChg2=47;
                    } else if (app.shop_mode == 1) {
                        app.sftKeyChg2=48;
                    } else {
                        app.sftKeyChg2=49;
                    }
                    app.selTyp=0;
                    this.snd_req_sub(app, 17, 1);
                } else if (app.selGrp == 2) {
                    this.snd_req_sub(app, 17, 1);
                    sub=(int)this.item_dat_tbl[(int)app.shop_item_list[(int)app.menu_csr]][(int)1];
                    app.selGrp=(sbyte)app.shop_item_list[(int)app.menu_csr];
                    app.itemIdxKeep=(int)app.itemIdx;
                    app.itemIdxStaKeep=(int)app.itemIdxSta;
                    idx=(int)app.scr_hensu[(int)(330 + sub)];
                    app.scr_hensu[(int)(330 + sub)]=app.shop_item_list[(int)app.menu_csr];
                    bskill_master_chk(app, sub, 3);
                    this.use_skill_list_set(app, 0, sub, 3);
                    app.scr_hensu[(int)(330 + sub)]=(short)idx;
                    bskill_master_chk(app, sub, 3);
                    // selSys, mnuFlg bit 32768 and shop_jump_flg are set, and the drag list is
                    // re-initialised for have_item_list_max entries.
                    app.selSys=1;
                    app.mnuFlg|=32768;
                    app.itemIdx=app.itemIdxSta=0;
                    app.sftKeyChg2=0;
                    app.selMnu=0;
                    app.selJyu=0;
                    app.shop_jump_flg=1;
                    this.drag_button_init(0, (int)1, (int)272, (int)79, (int)app.have_item_list_max, (int)4, (int)2, null);
                }
            }
        }
    }
    /// <summary>
    /// Handles one frame of a list menu and returns the chosen index. It returns -1 when nothing is
    /// chosen, when a dialog is open or when max is 0 or less. The background rectangle is filled
    /// first whenever bcol is not -1, even on those early returns.
    /// </summary>
    private int menu_proc(gameSystem.GameLib app, string[] tbl, int dsp_max, int max, int x, int y, int sizex, int sizey, int bcol, int scol, int ncol, int height, int flg)
    {
        int picked;
        int idx;
        int result=-1;
        if (bcol != -1) {
            this.__setColor(app, bcol);
            this._fillRect(x, y, sizex, sizey);
        }
        if (app.dialogFlg != 0 || max <= 0) {
            return result;
        }
        picked=0;
        // A touch key picks start + key index, but only while none of joyCnt bits 1225 are held
        // and the result is below max; for example, start 4 and key 1 pick 5.
        if ((app.joyCnt & 1225L) == 0L && (app.joyTrg & 58720256L) != 0L) {
            idx=(int)app.menu_idx_start + get_sc_key_idx(app.joyTrg & 58720256L);
            if (idx < max) {
                app.menu_csr=(sbyte)idx;
                picked=1;
            }
        }
        // Confirm bit 1024 or a touch pick returns the current cursor as an absolute index.
        if ((app.joyTrg & 1024L) != 0L || picked != 0) {
            this.snd_req_sub(app, 17, 1);
            return (int)app.menu_csr;
        }
        // Otherwise the cursor and window start are passed in an array so that item_csr_move_sub
        // can update both, with dsp_max rows visible.
        int[] csrPos=new int[2];
        csrPos[0]=(int)app.menu_csr;
        csrPos[1]=(int)app.menu_idx_start;
        this.item_csr_move_sub(app, csrPos, dsp_max, max, 1);
        app.menu_csr=(sbyte)csrPos[0];
        app.menu_idx_start=(sbyte)csrPos[1];
        return result;
    }
    /// <summary>
    /// Finds the row whose first value is skl_idx and returns its wait at position wait_idx plus
    /// wait_ofs, or 0 when no row matches. Each row is a skill index followed by its waits.
    /// wait_idx and max must stay within that row's wait count, or the array index throws
    /// IndexOutOfRangeException.
    /// </summary>
    private int skill_draw_dam_wait_get(gameSystem.GameLib app, int skl_idx, int wait_idx, int max)
    {
        int i;
        int row;
        int rows;
        short[][] waitTbl=new short[][]{new short[]{   0,
    10,
    13,
    16                                  },
new short[]{   2,
    6,
    9,
    12,
    15,
    18                                  },
new short[]{   10,
    6,
    10,
    14,
    18,
    22,
    26,
    30,
    34,
    38                                  },
new short[]{   16,
    6,
    10,
    14,
    18,
    22,
    26,
    30,
    34,
    38                                  },
new short[]{   20,
    20,
    23,
    26                                  },
new short[]{   24,
    3,
    6                                  },
new short[]{   31,
    13,
    21,
    29,
    37,
    45,
    53,
    61,
    69,
    77                                  },
new short[]{   35,
    23,
    27,
    31,
    35,
    39,
    43,
    47,
    50,
    53,
    56,
    59,
    62,
    65,
    68,
    71,
    74,
    77,
    80                                  },
new short[]{   39,
    3,
    6,
    9,
    12,
    15,
    18,
    21,
    24,
    27,
    30,
    33,
    36,
    39,
    42,
    45,
    48,
    51,
    54                                  },
new short[]{   43,
    4,
    9,
    14,
    19                                  },
new short[]{   47,
    6,
    10                                  },
new short[]{   57,
    24,
    25,
    26                                  },
new short[]{   63,
    4,
    10,
    16,
    22,
    28,
    34,
    40,
    46,
    52                                  },
new short[]{   75,
    6,
    14,
    22,
    30,
    38,
    46,
    54,
    62,
    70                                  },
new short[]{   85,
    24,
    30,
    36,
    42,
    48,
    54,
    60,
    66,
    72,
    78                                  },
new short[]{   88,
    4,
    10,
    16,
    22,
    28,
    34,
    40,
    46,
    52                                  },
new short[]{   90,
    27,
    32,
    37,
    42,
    47,
    52,
    57,
    62,
    67,
    71,
    75,
    79,
    83,
    87,
    90,
    93,
    96,
    91                                  },
new short[]{   113,
    3,
    6,
    9                                  },
new short[]{   121,
    3,
    7,
    11,
    15                                  },
new short[]{   142,
    2,
    5,
    8,
    11,
    14                                  },
new short[]{   173,
    6,
    9,
    12,
    15,
    18,
    21,
    24,
    27                                  },
new short[]{   177,
    4,
    7                                  },
new short[]{   179,
    3,
    6                                  },
new short[]{   180,
    3,
    6                                  },
new short[]{   186,
    1,
    4,
    7                                  },
new short[]{   187,
    1,
    4,
    7,
    10,
    13,
    16,
    19                                  },
new short[]{   188,
    1,
    4,
    7,
    10,
    13,
    15,
    17,
    19,
    21,
    23                                  },
new short[]{   191,
    11,
    15,
    19,
    23                                  },
new short[]{   192,
    11,
    15,
    19,
    23,
    27,
    31                                  },
new short[]{   999,
            }
        };
        // The final 999 row is a sentinel that the search skips by using Length - 1.
        rows=waitTbl.Length - 1;
        for (row=0;row < rows;row++) {
            if (waitTbl[row][0] == skl_idx) {
                // On the first lookup (wait_idx 0), outside auto battle and with sys_save[9] at 1,
                // the first max waits are copied into req_dam_sound and the last one is raised by
                // 5. For example, skill 43 with max 4 gives 4, 9, 14 and 24, each plus wait_ofs.
                if (wait_idx == 0 && !app.btl_auto_flg && app.sys_save[(int)9]==1) {
                    i=0;
                    for (;i < max;i++) {
                        // Stored as sbyte, so each wait plus wait_ofs, and the extra 5 on the
                        // last, must stay within 127.
                        this.req_dam_sound[(int)i]=(sbyte)(waitTbl[row][1 + i] + wait_ofs);
                        if (i == max - 1) {
                            sbyte val = this.req_dam_sound[(int)i];
                            val+=5;
                            this.req_dam_sound[(int)i]=val;
                        }
                    }
                    // After the loop i equals max, so snd_set_idx_max rises to max if it was
                    // lower; with max 0 nothing is copied.
                    if (app.snd_set_idx_max < (short)i) {
                        app.snd_set_idx_max=(short)i;
                    }
                }
                // For example, skill 24 with wait_idx 1 returns 6 + wait_ofs.
                return waitTbl[row][1 + wait_idx] + wait_ofs;
            }
        }
        return 0;
    }
    /// <summary>
    /// Requests an effect timed ahead of wait for the given skill. Rows hold skill index, effect
    /// number and lead, and the effect starts at wait minus the lead with tag + 1. For example,
    /// skill 20 requests effect 248 at wait - 5. Only the first matching row is used, and an
    /// unmatched skill requests nothing.
    /// </summary>
    private void skl_ran_efe_req(gameSystem.GameLib app, int skl_idx, int wait, int tag)
    {
        // Nothing is requested in auto battle or when sys_save[9] is not 1.
        if (app.btl_auto_flg || app.sys_save[(int)9] != 1) {
            return;
        }
        int row;
        int rows;
        short[][] efeTbl=new short[][]{new short[]{   2,
    327,
    0                                  },
new short[]{   10,
    327,
    0                                  },
new short[]{   16,
    338,
    0                                  },
new short[]{   20,
    248,
    5                                  },
new short[]{   31,
    344,
    3                                  },
new short[]{   35,
    43,
    0                                  },
new short[]{   39,
    346,
    5                                  },
new short[]{   43,
    347,
    5                                  },
new short[]{   63,
    145,
    5                                  },
new short[]{   75,
    365,
    3                                  },
new short[]{   85,
    375,
    5                                  },
new short[]{   88,
    101,
    15                                  },
new short[]{   90,
    405,
    2                                  },
new short[]{   113,
    164,
    5                                  },
new short[]{   121,
    157,
    5                                  },
new short[]{   142,
    191,
    5                                  },
new short[]{   173,
    311,
    6                                  },
new short[]{   177,
    26,
    4                                  },
new short[]{   179,
    7,
    3                                  },
new short[]{   180,
    8,
    3                                  },
new short[]{   186,
    260,
    1                                  },
new short[]{   187,
    260,
    1                                  },
new short[]{   188,
    260,
    1                                  },
new short[]{   191,
    269,
    2                                  },
new short[]{   192,
    269,
    2                                  },
new short[]{  999,
            }
        };
        rows=efeTbl.Length - 1;
        for (row=0;row < rows;row++) {
            if (efeTbl[row][0] == skl_idx) {
                // The returned value from effect_request is stored in battle_efe_idx, replacing
                // any earlier one.
                app.battle_efe_idx=(short)this.effect_request((int)efeTbl[row][1], (int)0, (int)0, tag + 1, wait - efeTbl[row][2]);
                break;
            }
        }
    }
    /// <summary>
    /// Same lookup and gating as skl_ran_efe_req, but the effect starts after wait by the third
    /// column. For example, skill 75 requests effect 68 at wait + 8, and skill 63 requests effect
    /// 146 at wait itself.
    /// </summary>
    private void skl_ran_end_efe_req(gameSystem.GameLib app, int skl_idx, int wait, int tag)
    {
        if (app.btl_auto_flg || app.sys_save[(int)9] != 1) {
            return;
        }
        int row;
        int rows;
        short[][] efeTbl=new short[][]{new short[]{   2,
    16,
    3                                  },
new short[]{   10,
    16,
    3                                  },
new short[]{   16,
    16,
    3                                  },
new short[]{   35,
    44,
    3                                  },
new short[]{   63,
    146,
    0                                  },
new short[]{   75,
    68,
    8                                  },
new short[]{   85,
    94,
    6                                  },
new short[]{   90,
    289,
    3                                  },
new short[]{  999,
            }
        };
        rows=efeTbl.Length - 1;
        for (row=0;row < rows;row++) {
            if (efeTbl[row][0] == skl_idx) {
                app.battle_efe_idx=(short)this.effect_request((int)efeTbl[row][1], (int)0, (int)0, tag + 1, wait + efeTbl[row][2]);
                break;
            }
        }
    }
    private void chr_non_draw_req(gameSystem.GameLib app, int skl_no, int chr_no)
    {
    }
    /// <summary>
    /// Sets img_hanten_mode to 1 when efe_no is in the list (only 14, before the 999 sentinel),
    /// during battle, and when the current buffer's efe_buff_data_mode minus 1 is below
    /// btl_ply_max. This method never sets it back to 0.
    /// </summary>
    private void chr_hanten_efe_set(gameSystem.GameLib app, int efe_no)
    {
        int i;
        int cnt;
        short[] efeTbl=new short[]{   14,
    999            };
        if (app.battle_flg && gameSystem.efe_buff_data_mode[(int)gameSystem.now_buff_no] - 1 < this.btl_ply_max) {
            cnt=efeTbl.Length - 1;
            for (i=0;i < cnt;i++) {
                if (efe_no == (int)efeTbl[i]) {
                    gameSystem.img_hanten_mode=1;
                    break;
                }
            }
        }
    }
    /// <summary>
    /// Picks an effect number: 8 when ply is not below btl_ply_max, 2 when idx is negative, and
    /// otherwise the four-entry table value chosen by scr_hensu[269 + ply], which must be 0 to 3.
    /// For example, the value 2 gives 398.
    /// </summary>
    private int get_btl_atk_efe_no(gameSystem.GameLib app, int ply, int idx, int mochite, int mode)
    {
        int efeNo;
        short[] efeTbl=new short[]{   0,
    1,
    398,
    4            };
        efeNo=8;
        if (ply < (int)this.btl_ply_max) {
            if (idx < 0) {
                efeNo=2;
            } else {
                efeNo=(int)efeTbl[(int)app.scr_hensu[(int)(269 + ply)]];
            }
        }
        return efeNo;
    }
    private void dam_sound_req(gameSystem.GameLib app, int skl_idx, int num, int wait)
    {
    }
    class FontStrReqPos
    {
        public float x;
        public float y;
        public float Right;
        public float Bottom;
        public Color col;
        public int flg;
        public string str;
        public int cx;
        public int cy;
        public int cw;
        public int ch;
        public FontStrReqPos()
        {
        }
    }
    public class KeyOfs
    {
        public short OffsetX;
        public short OffsetY;
        public KeyOfs()
        {
        }
    }
    public class KATAMUKI
    {
        public float x;
        public float y;
        public float z;
        public int init_wait;
        public KATAMUKI()
        {
            this.x=this.y=this.z=0f;
            this.init_wait=0;
        }
    }
    /// <summary>
    /// Holds key and analog direction state. The constructor zeroes the analog direction and gauge
    /// fields, and the other fields keep their C# defaults of 0 or null.
    /// </summary>
    public class GameWork
    {
        public long analog_key_dir_flg;
        public long analog_key_dir_flg_old;
        public int analog_key_dir_idx;
        public int analog_key_dir_idx_old;
        public int key_deg;
        public int key_dis;
        public int analog_gage_x;
        public int analog_gage_y;
        public int analog_gage_x_w;
        public int analog_gage_y_w;
        public string msg;
        public long key_buff;
        public long key;
        public long key_trg;
        public long key_cnter;
        public long key_cnt;
        public int gameMode;
        public GameWork()
        {
            this.analog_key_dir_flg=0L;
            this.analog_key_dir_flg_old=0L;
            this.analog_key_dir_idx=0;
            this.analog_key_dir_idx_old=0;
            this.analog_gage_x=this.analog_gage_y=this.analog_gage_x_w=this.analog_gage_y_w=0;
        }
    }
}
