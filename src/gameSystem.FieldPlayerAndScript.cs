/*
 * Runs one field frame and draws the field's characters. run_scr steps the script and handles
 * effect waits, queued NPC events, menus and shops. It then calls player_main for the player and
 * updates every active event character's thinking, scripted movement and hit-attribute area.
 * player_main handles, in turn: queued eat messages, the air_ship rise and descent, walk-end
 * events and floor damage, the menu and system keys, and turning joystick bits into a direction
 * 0–3 for gchr_move. chr_idx_search finds characters by warp hit, box containment or distance, and
 * worp_hit_para_set copies warp data into the warp character. char_disp draws characters, sorting
 * some by y first. All of these share state only through the GameLib fields and the save counters
 * below.
 */
using System.Linq;
using UnityEngine;
public partial class gameSystem{
    /// <summary>
    /// These constants are also used as plain numbers: indices into scr_flg and sys_save, gchr_flg
    /// bit masks, distances and phase values. For example, KEY_DIR_19 (32) is a flag mask in
    /// chr_idx_search, the mnuFlg value set when the menu opens, and the air_ship_ofy ceiling.
    /// </summary>
    public const int KEY_DIR_MOVE = 12;
    public const int KEY_DIR_2 = 15;
    public const int KEY_DIR_3 = 16;
    public const int KEY_DIR_4 = 17;
    public const int KEY_DIR_7 = 20;
    public const int KEY_DIR_9 = 22;
    public const int KEY_DIR_11 = 24;
    public const int KEY_DIR_14 = 27;
    public const int KEY_DIR_15 = 28;
    public const int KEY_DIR_16 = 29;
    public const int KEY_DIR_17 = 30;
    public const int KEY_DIR_19 = 32;
    public const int KEY_DIR_21 = 34;
    public const int KEY_DIR_22 = 35;
    public const int KEY_DIR_23 = 36;
    public const int KEY_DIR_24 = 37;
    public const int KEY_DIR_25 = 38;
    public const int KEY_DIR_27 = 40;
    public const int KEY_DIR_ASTER = 48;
    /// <summary>
    /// Bit masks tested against app.joyTrg, which player_main reads as trigger bits for action,
    /// menu and the extra phase change.
    /// </summary>
    public const long _KEY_DIR_SELECT = 1024L;
    public const long _KEY_DIR_SOFT1 = 256L;
    public const long _KEY_DIR_24 = 137438953472L;
    /// <summary>
    /// 201 is 128+64+8+1, the four direction bits. player_main maps 128 to m=2, 64 to 0, 1 to 1 and
    /// 8 to 3.
    /// </summary>
    public const long DEF_KEY_MOVE = 201L;
    public const int SYS_KEY_BUTTON_ON = 256;
    public const int USER_KEY_BUTTON_MAX = 64;
    public static bool japan;
    /// <summary>
    /// Counts newly pressed directions since the last automatic save. Each new press adds 1 and
    /// sets game_q_save_wait to 1. After release, the first idle frame only decrements the wait,
    /// and the second calls game_save(...,3) and resets this counter, provided scr_hensu[230] is 0.
    /// </summary>
    private long game_q_save_flg;
    private long game_q_save_wait;
    /// <summary>
    /// Set after floor damage so the same floor does not hurt again at once. It is cleared when a
    /// direction is held or newly pressed, and when sysTim % 68 reaches 32.
    /// </summary>
    public bool yuka_dam_wait;
    /// <summary>
    /// Only counted down here: player_main decrements it while nonzero, and periodic floor damage
    /// needs it at 0.
    /// </summary>
    public sbyte btl_atr_wait;
    // No line fills these: the map image set of each field and place (31 fields x 4 places, set 0
    // everywhere), and the first tile number of each of the 9 sets that blocks the way (none does).
    private short[][] map_hit_tbl = Enumerable.Range(0, 9).Select(i => new short[] { 256, 256, 256, 256 }).ToArray();
    /// <summary>
    /// Only the expression map_hit_tbl[map_png_tbl[set][0]][0] is read here. It gives the tile
    /// number below which hit_chk2 results are accepted in the air_ship landing and the
    /// ahead-of-player check.
    /// </summary>
    private sbyte[][] map_png_tbl = Enumerable.Range(0, 31).Select(i => new sbyte[4]).ToArray();
    /// <summary>
    /// Name tables read by player_main, picked by the japan flag and indexed by
    /// eat_keep_data[..][0] and [..][1]. Nothing here fills them.
    /// </summary>
    private static string[] ply_name_tbl;
    private static string[] item_nam_tbl;
    private static string[] e_ply_name_tbl;
    private static string[] e_item_nam_tbl;
    /// <summary>
    /// Places character worp_chr_idx at warp entry worp_hit_idx. It sets the make, old, object and
    /// current positions to the same point, so the character starts with no move in progress.
    /// </summary>
    private void worp_hit_para_set(gameSystem.GameLib app){
        int num = app.worp_hit_idx;
        app.gchr_flg[app.worp_chr_idx] = 1;
        app.gchr_make_x[app.worp_chr_idx] = app.gchr_old_x[app.worp_chr_idx] = app.gchr_object_x[app.worp_chr_idx] = app.gchr_x[app.worp_chr_idx] = app.worp_x[num];
        app.gchr_make_y[app.worp_chr_idx] = app.gchr_old_y[app.worp_chr_idx] = app.gchr_object_y[app.worp_chr_idx] = app.gchr_y[app.worp_chr_idx] = app.worp_y[num];
        app.gchr_muki[app.worp_chr_idx] = app.worp_muki[num];
        app.gchr_atr_size_x[app.worp_chr_idx] = app.worp_atr_size_x[num];
        app.gchr_atr_size_y[app.worp_chr_idx] = app.worp_atr_size_y[num];
        app.worp_snd_flg = 1;
        // worp_map_name is stored with 1 added, so 0 means no name. For example, 4 puts 3 in
        // scr_hensu[229], and because that is in 1..8 it is also copied to scr_hensu[666]. A
        // stored 1 gives 0, which is not copied.
        if(app.worp_map_name[num] > 0) {
            app.scr_hensu[229] = (short)(app.worp_map_name[num] - 1);
            if(app.scr_hensu[229] <= 8 && app.scr_hensu[229] != 0) {
                app.scr_hensu[666] = app.scr_hensu[229];
            }
        }
        // Only when scr_flg[64] is set. The bit number goes to scr_hensu[237], and the bit is set
        // through sint_bit_set on the area starting at scr_hensu[633] with width 3, but only if
        // sint_bit_get reports it clear.
        if(app.worp_bit_num[num] > 0 && app.scr_flg[USER_KEY_BUTTON_MAX] != 0) {
            app.scr_hensu[237] = app.worp_bit_num[num];
            if(sint_bit_get(app, app.scr_hensu, 633, 3, app.worp_bit_num[num]) == 0) {
                sint_bit_set(app, app.scr_hensu, 633, 3, app.worp_bit_num[num], 1);
            }
        }
    }
    /// <summary>
    /// Sets bit 16 on the warp character. Because run_scr skips the hit-attribute update for
    /// characters with bit 16 or 32 (mask 48), this character stops refreshing its hit area. Index
    /// 0 and values of 105 or above are left untouched.
    /// </summary>
    private void worp_chr_clr(gameSystem.GameLib app){
        if(app.worp_chr_idx > 0 && app.worp_chr_idx < 105) {
            app.gchr_flg[app.worp_chr_idx] |= KEY_DIR_3;
        }
    }
    /// <summary>
    /// Returns the index of a character matching point (x,y) for searcher my, -1 if none, or 256
    /// from the warp shortcut. Modes 0 and 4 check warps first and scan from the last character
    /// down. Other modes scan upward from 0.
    /// </summary>
    private int chr_idx_search(gameSystem.GameLib app, int my, short x, short y, int mode){
        int idx2, plus, end, pos;
        int hit = -1;
        if(mode == 0 || mode == 4) {
            hit = worp_hit_chk(app, my, x, y, 0);
            // A warp hit by a searcher of char type 1 returns 256 rather than the warp's index,
            // and no warp data is applied.
            if(hit >= 0 && app.gchr_char_type[my] == 1) {
                return SYS_KEY_BUTTON_ON;
            }
        }
        switch(mode) {
        case 0:
        case 4:
            idx2 = app.eveChrCnt - 1;
            plus = -1;
            end = -1;
            break;
        default:
            idx2 = 0;
            plus = 1;
            end = app.eveChrCnt;
            break;
        }
        do {
            bool judg = false;
            // Modes 2 and 5 and up match by distance: sub_dis_get on both points shifted by 20,
            // accepted under 40. Modes 0, 1, 3 and 4 use the warp and box test below.
            if(mode > 1 && mode != 3 && mode != 4) {
                pos = sub_dis_get(app, x + KEY_DIR_7, y + KEY_DIR_7, app.gchr_x[idx2] + KEY_DIR_7, app.gchr_y[idx2] + KEY_DIR_7);
                if(pos < KEY_DIR_27) {
                    judg = true;
                }
            } else {
                // When the scan reaches the warp index it returns at once. Warp data is applied
                // only outside mode 4, and only when the warp is not the event the player already
                // stands on.
                if(hit >= 0 && idx2 == hit) {
                    if(mode != 4 && hit != app.ply_atr_now_eve) {
                        worp_hit_para_set(app);
                    }
                    return hit;
                }
                // The searcher's box at (x,y) with its own size must lie wholly inside the other
                // character's object box. For example, a 40x40 searcher at (80,120) fits a 40x40
                // box at (80,120), but not one at (80,100).
                if(x >= app.gchr_object_x[idx2] && x + app.gchr_atr_size_x[my] <= app.gchr_object_x[idx2] + app.gchr_atr_size_x[idx2] && y >= app.gchr_object_y[idx2] && y + app.gchr_atr_size_y[my] <= app.gchr_object_y[idx2] + app.gchr_atr_size_y[idx2]) {
                    judg = true;
                }
            }
            // A match also needs the candidate to be someone else, alive, and with flag bit 32
            // clear.
            if(idx2 != my && gchr_chk_life(app, idx2) && (app.gchr_flg[idx2] & KEY_DIR_19) == 0 && judg) {
                return idx2;
            }
            idx2 += plus;
        } while(idx2 != end);
        return -1;
    }
    /// <summary>
    /// Moves pos by size along the axis picked by cod (0 or 1), only when muki's low bit equals
    /// cod. muki 0 and 3 add and muki 1 and 2 subtract. For example, muki_pos_get(app,1,100,3,40)
    /// gives 140, and with muki 1 gives 60.
    /// </summary>
    private short muki_pos_get(gameSystem.GameLib app, int cod, short pos, sbyte muki, int size){
        if((muki & 1) == cod) {
            if((muki + 1 & 2) == 0) {
                pos += (short)size;
            }else {
                pos -= (short)size;
            }
        }
        return pos;
    }
    /// <summary>
    /// Per-frame field driver. The script always advances first. Then exactly one of effect wait,
    /// menu, effect drawing, shop or player input runs, and finally every active character is moved
    /// and its hit area refreshed.
    /// </summary>
    private void run_scr(gameSystem.GameLib app){
        int i;
        int re;
        int l = 0;
        RunScriptStep(app, 0);
        if(app.eveChrCnt == 0) {
            return;
        }
        app.ply_make_end_flg = true;
        // While an effect wait is running, nothing else moves. Phase 2 is advanced to 3 through
        // efe_wait_set before the effect is drawn.
        if(app.efe_wait_pha != 0) {
            if(app.efe_wait_pha == 2) {
                efe_wait_set(app, 3);
            }
            disp_efe_ctrl(app);
            app.map_rewrite_flg = 1;
            return;
        }
        // Automatic and ice floor movement is checked only when no message is shown or pending.
        if(app.scr_msg_idx == -1 && app.scr_msg_wait == 0) {
            jidou_yuka_mov_chk(app);
            ice_yuka_mov_chk(app);
        }
        // A queued NPC event starts only when the script is idle (scr_hensu[0]==0),
        // player_walk_end_flg is not 7, and the player has finished its step (current position
        // equals object position). The request moves into scr_hensu[11] and is cleared, so it
        // fires once.
        if(app.npc_eve_req != -1 && app.scr_hensu[0] == 0 && app.player_walk_end_flg != 7 && app.gchr_x[0] == app.gchr_object_x[0] && app.gchr_y[0] == app.gchr_object_y[0]) {
            app.scr_hensu[3] = 0;
            app.scr_hensu[10] = 200;
            app.scr_hensu[11] = (short)app.npc_eve_req;
            app.scr_hensu[0] = 4;
            app.scr_flg[KEY_DIR_23] = 1;
            app.npc_eve_req = -1;
        }
        if(!Scr_lock_chk(app)) {
            if(app.mnuFlg != 0) {
                if(app.mnuFlg == KEY_DIR_19) {
                    app.map_rewrite_flg = 1;
                }
                menu_ctrl(app);
                return;
            }
            // Runs effect drawing until bit 128 of efe_draw_flg appears. The finishing frame
            // resets the effect, and map_effect_mode 1 changes gamPha to 32. The &= -9 clears bit
            // 8 of cptDrw.
            if(app.scr_msg_wait == 0 && app.efe_draw_flg != 0 && (app.efe_draw_flg & 128) == 0) {
                disp_efe_ctrl(app);
                app.map_rewrite_flg = 1;
                app.cptDrw &= -9;
                if((app.efe_draw_flg & 128) != 0) {
                    switch(app.map_effect_mode) {
                    case 1:
                        app.gamPha = KEY_DIR_19;
                        break;
                    case 2:
                    default:
                        break;
                    }
                    app.map_effect_mode = 0;
                    app.efe_draw_flg = 0;
                }
                return;
            }
            // A nonzero scr_hensu[537] keeps the field in the shop. Item selection is skipped
            // while mnuFlg has bit 32768.
            if(app.scr_hensu[537] != 0) {
                if(app.shop_sel_flg < 10) {
                    app.sftKeyChg = 3;
                }
                if((app.mnuFlg & 32768) == 0) {
                    select_shop_item(app, app.scr_hensu[537]);
                }
                return;
            }
            player_main(app);
            // If player_main left a message waiting, the pending next position is reset so no
            // queued step survives it.
            if(app.scr_msg_wait != 0) {
                ply_next_pos_init(app);
            }
        }else {
            ply_next_pos_init(app);
            naname_idou_init(app);
        }
        // Skipped on a frame when player_main has just opened the menu (mnuFlg set to 32). The
        // lock state is read once, before view_scrl_ctrl, for the whole loop.
        if(app.mnuFlg == 0) {
            app.map_rewrite_flg = 1;
            bool scr_lock = Scr_lock_chk(app);
            view_scrl_ctrl(app);
            for(i = 0;i < app.eveChrCnt;i++) {
                if(app.gchr_flg[i] != 0) {
                    re = 0;
                    // Non-player characters always think. The player (i 0) thinks here only under
                    // a script lock or when move_play_chk holds, since free input is handled in
                    // player_main. re stays 0 when thinking did not run or returned 0, and then
                    // scripted movement from chr_mov_code_get applies.
                    if(i != 0 || scr_lock || move_play_chk(app, i)) {
                        re = 1;
                        if(move_char_chk(app, i) || (app.scr_msg_idx == -1 && app.scr_msg_wait == 0)) {
                            re = gchr_think(app, i, 0);
                            if(i == 0) {
                                app.map_rewrite_flg = 1;
                            }
                        }
                    }
                    if(re == 0 && chr_mov_code_get(app, i)) {
                        gchr_move(app, i, app.chr_mov_cod, app.chr_mov_dis, 2, app.chr_mov_spd, 1);
                    }
                    // The hit area is moved in two steps: the area at the old position is cleared
                    // (false), then the area at the object position is set (true). Types 2, 11, 12
                    // and 15 and characters with flag bit 16 or 32 are left out.
                    if((app.gchr_flg[i] & KEY_DIR_ASTER) == 0) {
                        if(app.gchr_char_type[i] != 2 && app.gchr_char_type[i] != 11 && app.gchr_char_type[i] != KEY_DIR_MOVE && app.gchr_char_type[i] != KEY_DIR_2) {
                            set_hit_atr(app, app.gchr_old_x[i], app.gchr_old_y[i], app.gchr_atr_size_x[i], app.gchr_atr_size_y[i], false);
                        }
                        if(l == 0) {
                            gchr_cnt_ctrl(app, i);
                        }
                        // The new area is not set for a character with flag bit 8 and no hp,
                        // unless scr_flg[15] is on.
                        if(app.gchr_char_type[i] != 2 && app.gchr_char_type[i] != 11 && app.gchr_char_type[i] != KEY_DIR_MOVE && app.gchr_char_type[i] != KEY_DIR_2 && (app.gchr_flg[i] & KEY_DIR_ASTER) == 0 && (app.scr_flg[KEY_DIR_2] != 0 || (app.gchr_flg[i] & 8) == 0 || app.gchr_hp[i] > 0)) {
                            set_hit_atr(app, app.gchr_object_x[i], app.gchr_object_y[i], app.gchr_atr_size_x[i], app.gchr_atr_size_y[i], true);
                        }
                    }
                    // Saving the object position as old is what lets the next frame clear exactly
                    // the area set now.
                    app.gchr_old_x[i] = app.gchr_object_x[i];
                    app.gchr_old_y[i] = app.gchr_object_y[i];
                }
            }
        }
    }
    /// <summary>
    /// Player input and walk-end handling for one frame. Several early returns make each frame do
    /// at most one of: an eat message, the air_ship movement, or normal walking.
    /// </summary>
    private void player_main(gameSystem.GameLib app){
        bool to_battle_flg;
        int hit;
        int j;
        int k;
        int m;
        int bef_ply_x;
        int bef_ply_y;
        int addMapPng;
        int playerDelta;
        int r = 0;
        int j2 = 0;
        int j3 = -1;
        int w;
        int floor_no = 0;
        int poison = 0;
        app.map_rewrite_flg = 1;
        // Cycles 0..67 with the system timer. Periodic floor damage fires at 0, yuka_dam_wait is
        // cleared at 32, and the walk-end damage test accepts values under 32.
        int x72 = app.sysTim % 68;
        // Takes one queued eat entry per frame from the end of the queue. For example, with
        // eat_keep_max 2, entry 1 is used and 1 entry remains. A negative item index gives empty
        // names and sets scr_hensu[646] to 1. Either way script 38 is started.
        if(app.eat_keep_max != 0) {
            app.scr_hensu[646] = 0;
            if(app.eat_keep_data[app.eat_keep_max - 1][1] >= 0) {
                if(japan) {
                    app.code_put_work_str[0] = ply_name_tbl[app.eat_keep_data[app.eat_keep_max - 1][0]];
                    app.code_put_work_str[1] = item_nam_tbl[app.eat_keep_data[app.eat_keep_max - 1][1]];
                }else {
                    app.code_put_work_str[0] = e_ply_name_tbl[app.eat_keep_data[app.eat_keep_max - 1][0]];
                    app.code_put_work_str[1] = e_item_nam_tbl[app.eat_keep_data[app.eat_keep_max - 1][1]];
                }
            }else {
                app.code_put_work_str[0] = string.Empty;
                app.code_put_work_str[1] = string.Empty;
                app.scr_hensu[646] = 1;
            }
            app.scr_hensu[3] = KEY_DIR_25;
            app.scr_hensu[0] = 1;
            app.eat_keep_max--;
            return;
        }
        if(move_play_chk(app, 0)) {
            return;
        }
        if(app.move_aft_eve != -1 && app.move_chr_cnt == 1 && (app.scr_msg_wait == 3 || app.mov_next_flg)) {
            return;
        }
        if(app.ply_atr_now_eve_set_flg) {
            app.ply_atr_now_eve = chr_idx_search(app, 0, app.gchr_x[0], app.gchr_y[0], 4);
            app.ply_atr_now_eve_set_flg = false;
        }
        // air_ship_ofy moves by air_ship_addy each frame, and walking is blocked meanwhile.
        // Falling to 0 tries a landing. Rising stops at 32. For example, addy -4 from 32 reaches 0
        // after 8 frames.
        if(app.air_ship_addy != 0) {
            app.air_ship_ofy += app.air_ship_addy;
            app.sftKeyChg = 0;
            app.sftKeyChg2 = 0;
            if(app.air_ship_ofy <= 0) {
                j3 = chr_idx_search(app, 0, app.gchr_x[0], app.gchr_y[0], 0);
                k = 0;
                // Landing needs no character at the spot and a tile number from 10 up to below the
                // table threshold, other than 34, 35 and 36. Otherwise air_ship_addy becomes 4 and
                // the ship goes back up. A successful landing starts script 16 with the spot
                // stored in gchr_x/y[2] and scr_hensu[93]/[94].
                if(j3 < 0) {
                    hit = hit_chk2(app, app.gchr_x[0], app.gchr_y[0], 0, 0);
                    if(hit < map_hit_tbl[map_png_tbl[0][0]][0] && hit >= 10 && (hit < KEY_DIR_22 || hit > KEY_DIR_23) && hit != KEY_DIR_21) {
                        k = 1;
                    }
                }
                if(k == 0) {
                    app.air_ship_ofy = 0;
                    app.air_ship_addy = 4;
                }else {
                    app.air_ship_addy = 0;
                    app.air_ship_ofy = 0;
                    app.scr_hensu[3] = KEY_DIR_16;
                    app.scr_hensu[0] = 1;
                    app.scr_hensu[93] = app.gchr_x[2] = app.gchr_x[0];
                    app.scr_hensu[94] = app.gchr_y[2] = app.gchr_y[0];
                }
            }else if(app.air_ship_ofy >= KEY_DIR_19) {
                app.air_ship_ofy = KEY_DIR_19;
                app.air_ship_addy = 0;
            }
            return;
        }
        if((app.gchr_flg[0] & 3072) == 0) {
            app.sftKeyChg = 2;
            app.sftKeyChg2 = 0;
            if(app.scr_flg[KEY_DIR_2] == 0 && app.scr_hensu[230] == 0 && app.btl_jump == 0) {
                app.sftKeyChg2 = KEY_DIR_7;
            }
        }
        // The rest runs only when the player's own think step returns 0.
        if(gchr_think(app, 0, 1) == 0) {
            if(app.scr_hensu[267] == 0) {
                app.scr_hensu[220] = app.gchr_x[0];
                app.scr_hensu[221] = app.gchr_y[0];
            }
            app.gchr_flg[0] &= -129;
            app.scr_flg[10] = 0;
            // The initial message is started once: value 1 gives script 4, and any other value
            // gives script 22 plus eve_msg_go_chk.
            if(app.iniMesFlg != 0) {
                switch(app.iniMesFlg) {
                case 1:
                    app.scr_hensu[3] = 4;
                    break;
                case 2:
                default:
                    app.scr_hensu[3] = KEY_DIR_9;
                    eve_msg_go_chk(app);
                    break;
                }
                app.scr_hensu[0] = 1;
                app.iniMesFlg = 0;
                return;
            }else {
                // quick_save_flg is reset every frame. It is set to 1 when the warp walk countdown
                // ends, and becomes 2 if an event also starts on that frame.
                if(app.quick_save_flg != 0) {
                    app.quick_save_flg = 0;
                    app.quick_save_cansel = 0;
                }
                // Step-end work runs once per step: it needs walk-end bit 4 and no push character,
                // and it clears player_walk_end_flg.
                if(app.pshChr == -1 && (app.player_walk_end_flg & 4) != 0) {
                    if(app.worpWalk != 0) {
                        app.worpWalk--;
                        if(app.worpWalk == 0) {
                            app.quick_save_flg = 1;
                        }
                    }
                    app.player_walk_end_flg = 0;
                    if(app.gchr_hp[0] > 0) {
                        if(app.worpWalk == 0) {
                            j3 = talk_chk(app, app.gchr_x[0], app.gchr_y[0], app.gchr_muki[0], 0);
                            // Type 11 characters are found only while scr_flg[37] is 2, and in
                            // that state only type 11 characters are found.
                            if(j3 != -1) {
                                if(app.scr_flg[KEY_DIR_24] != 2 && app.gchr_char_type[j3] == 11) {
                                    j3 = -1;
                                }else if(app.scr_flg[KEY_DIR_24] == 2 && app.gchr_char_type[j3] != 11) {
                                    j3 = -1;
                                }
                            }
                        }
                        if(j3 != -1) {
                            app.scr_hensu[11] = 0;
                            // An event fires only if it differs from the one already stood on and
                            // Scr_event_go_chk accepts it. scr_flg[34] records whether the player
                            // and the event face the same way. scr_flg[35]=-1 drops the remembered
                            // walking direction.
                            if(app.ply_atr_now_eve != j3 && Scr_event_go_chk(app, (sbyte)j3)) {
                                app.scr_flg[KEY_DIR_21] = 0;
                                if(app.gchr_muki[0] == app.gchr_muki[j3]) {
                                    app.scr_flg[KEY_DIR_21] = 1;
                                }
                                if(app.quick_save_flg != 0) {
                                    app.quick_save_flg = 2;
                                }
                                app.mini_map_wait = 0;
                                app.ply_atr_now_eve = j3;
                                app.scr_flg[KEY_DIR_22] = -1;
                            }else {
                                // A refused event other than type 9 is dropped. A type 9 keeps j3
                                // set, which blocks the movement block below for this frame.
                                if(app.gchr_char_type[j3] != 9) {
                                    if(app.ply_atr_now_eve != j3) {
                                        app.ply_atr_now_eve = -1;
                                    }
                                    j3 = -1;
                                }
                            }
                            app.worp_snd_flg = 0;
                        }else {
                            app.ply_atr_now_eve = -1;
                            k = 0;
                            // The floor damage test compares the tile under the player with the
                            // range atrWlk[0][0]..atrWlk[0][1]. Map set 3 calls party_dmg with
                            // other arguments and does not set yuka_dam_wait.
                            if(app.atrWlk[0][0] != -1 && !app.yuka_dam_wait) {
                                floor_no = hit_chk2(app, app.gchr_x[0], app.gchr_y[0], 0, 0);
                                if(floor_no >= app.atrWlk[0][0] && floor_no <= app.atrWlk[0][1] && app.scr_hensu[540] == 0 && (app.atrWlk[1][0] == -1 || (floor_no > app.atrWlk[0][1] + app.atrWlk[1][0] && floor_no <= app.atrWlk[0][1] && map_png_tbl[app.scr_hensu[267]][0] != 5 || x72 < KEY_DIR_19))) {
                                    if(map_png_tbl[app.scr_hensu[267]][0] == 3) {
                                        if(party_dmg(app, -2, 7) != 0) {
                                            k = poison = 1;
                                            snd_req_sub(app, KEY_DIR_2, 1);
                                            efe_set(app, 1, 1, 1, 3, 0);
                                        }
                                    }else if(party_dmg(app, -1, KEY_DIR_2) != 0) {
                                        k = poison = 1;
                                        snd_req_sub(app, KEY_DIR_2, 1);
                                        efe_set(app, 1, 1, 1, 3, 0);
                                        app.yuka_dam_wait = true;
                                    }
                                }
                            }
                        }
                    }else {
                        // With no hp left the player gets no input handling this frame.
                        return;
                    }
                }
                // Input is read only with no event chosen, no effect running or the effect
                // finished, and the player's think counter idle (or tnk_act_chk true with no push
                // character).
                if(j3 == -1 && ((app.efe_draw_flg == 0 || (app.efe_draw_flg & 128) != 0) && (app.gchr_think_cnt[0] == 0 || tnk_act_chk(app, 0) && app.pshChr == -1))) {
                    app.genFlg = 1;
                    if(j2 == 0 && app.worpWalk == 0) {
                        app.delFlg = 0;
                        app.genFlg = 0;
                        // Opens the field menu: it records the player's object position and
                        // direction in scr_hensu[551], [552] and [662], resets every menu
                        // selection field, and loads the menu images.
                        if(app.movKey == 0 && (app.joyTrg & _KEY_DIR_SOFT1) != 0L && app.scr_flg[81] == 0) {
                            snd_req_sub(app, KEY_DIR_4, 1);
                            app.mnuFlg = KEY_DIR_19;
                            app.sftKeyChg = 3;
                            app.sftKeyChg2 = KEY_DIR_14;
                            app.scr_hensu[7] = 1;
                            app.selMnu = 0;
                            sel_ctrl_sub_init(app, 2, app.selMnu, 6, 3, 1);
                            app.scr_hensu[551] = app.gchr_object_x[0];
                            app.scr_hensu[552] = app.gchr_object_y[0];
                            app.scr_hensu[662] = app.gchr_muki[0];
                            app.scr_flg[KEY_DIR_22] = -1;
                            app.cur_col = 0;
                            app.show_stat_sel = 0;
                            app.show_chr = 0;
                            app.show_skill_flg = 0;
                            app.show_hissatu_flg = 0;
                            app.show_chr_sel = 0;
                            app.sub_menu_flg = 0;
                            app.menu_act_time = 0;
                            app.item_chg_flg = 0;
                            app.player_max = (sbyte)player_num_get(app);
                            app.scr_hensu[277] = get_quest_num(app, 0, 0);
                            app.scr_hensu[632] = get_quest_num(app, 1, 0);
                            app.map_name_pha = 0;
                            image_delete(app, 5);
                            app.img_pup_face_pt_del_flg = true;
                            menu_bup_get(app);
                        }else if(app.movKey == 0 && app.scr_flg[139] != 0 && (app.joyTrg & _KEY_DIR_24) != 0L && app.scr_flg[81] == 0) {
                            snd_req_sub(app, KEY_DIR_4, 1);
                            app.bk_gamPha = app.gamPha;
                            app.gamPha = KEY_DIR_27;
                            app.sync_time = 90;
                            map_chr_img_free(app);
                            app.not_flip_cnt = 2;
                        }else if(app.movKey == 0 && (app.joyTrg & 512L) != 0L) {
                            if(app.scr_flg[KEY_DIR_2] == 0 && app.scr_hensu[230] == 0 && app.btl_jump == 0) {
                                snd_req_sub(app, KEY_DIR_4, 1);
                                app.bk_gamPha = app.gamPha;
                                app.bk_bgm = app.bgm_no;
                                app.gamPha = KEY_DIR_11;
                                app.selMnu = 5;
                                app.title_jump = 1;
                                app.selGrp = 0;
                                app.selSys = 0;
                                app.sync_time = 90;
                                app.scr_hensu[7] = 1;
                                app.scr_hensu[551] = app.gchr_object_x[0];
                                app.scr_hensu[552] = app.gchr_object_y[0];
                                app.scr_hensu[662] = app.gchr_muki[0];
                                app.player_max = (sbyte)player_num_get(app);
                                app.scr_hensu[277] = get_quest_num(app, 0, 0);
                                app.scr_hensu[632] = get_quest_num(app, 1, 0);
                                map_chr_img_free(app);
                                menu_bup_get(app);
                                app.not_flip_cnt = 2;
                            }
                        }else {
                            // An action comes from the select trigger, magTrg, or a queued talk
                            // target that talk_chk mode 1 still finds in front of the player.
                            if((app.movKey == 0 && ((app.joyTrg & _KEY_DIR_SELECT) != 0L || app.magTrg != 0 || app.ply_next_talk_id != -1 && app.ply_next_talk_id == talk_chk(app, app.gchr_x[0], app.gchr_y[0], app.gchr_muki[0], 1)))) {
                                j3 = -1;
                                app.scr_flg[KEY_DIR_22] = -1;
                                if((app.joyTrg & _KEY_DIR_SELECT) != 0L) {
                                    j3 = talk_chk(app, app.gchr_x[0], app.gchr_y[0], app.gchr_muki[0], 1);
                                }else if(app.ply_next_talk_id != -1) {
                                    j3 = app.ply_next_talk_id;
                                }
                                app.mini_map_wait = 0;
                                to_battle_flg = false;
                                // On foot (scr_flg[37]==0) a type 8 target is tried as an event.
                                // If a queued talk fails, the queue is cleared and walking is
                                // allowed this frame.
                                if(app.scr_flg[KEY_DIR_24] == 0 && j3 != -1 && app.gchr_char_type[j3] == 8) {
                                    to_battle_flg = Scr_event_go_chk(app, (sbyte)j3);
                                    if(!to_battle_flg && app.ply_next_talk_id != -1) {
                                        app.ply_next_talk_id = -1;
                                        j3 = -1;
                                        app.genFlg = 1;
                                    }else {
                                        // The target turns to face the player: (muki+2)&3, so a
                                        // player facing 1 makes it face 3. This only happens when
                                        // its flag bits 64 and 128 are clear and its image number
                                        // is 2..30.
                                        if(to_battle_flg && (app.gchr_flg[j3] & 192) == 0 && app.gchr_image_num[j3] >= 2 && app.gchr_image_num[j3] <= KEY_DIR_17) {
                                            app.gchr_muki[j3] = (sbyte)(app.gchr_muki[0] + 2 & 3);
                                        }
                                        if((app.gchr_flg[j3] & 536870912) == 0) {
                                            snd_req_sub(app, KEY_DIR_4, 1);
                                        }
                                        app.keep_scr_name = string.Empty;
                                        app.scr_hensu[247] = 0;
                                    }
                                }else if(app.scr_hensu[267] == 0) {
                                    if(app.scr_flg[KEY_DIR_24] == 0) {
                                        j3 = talk_chk(app, app.gchr_x[0], app.gchr_y[0], app.gchr_muki[0], 3);
                                        if(j3 == 2 && app.scr_flg[58] != 0) {
                                            app.scr_hensu[3] = KEY_DIR_15;
                                            app.scr_hensu[0] = 1;
                                            app.air_ship_ofy = 0;
                                            app.air_ship_addy = 4;
                                            snd_req_sub(app, KEY_DIR_4, 1);
                                        }
                                    }else if(app.scr_flg[KEY_DIR_24] == 1) {
                                        // Looks at the point 40 units ahead of the player.
                                        // Stepping off is allowed when that tile is under the
                                        // threshold and holds no character, or holds one of type
                                        // 11 or 15 or with image 58.
                                        bef_ply_x = muki_pos_get(app, 0, app.gchr_x[0], app.gchr_muki[0], KEY_DIR_27);
                                        bef_ply_y = muki_pos_get(app, 1, app.gchr_y[0], app.gchr_muki[0], KEY_DIR_27);
                                        hit = hit_chk2(app, (short)bef_ply_x, (short)bef_ply_y, 0, 0);
                                        if(hit < map_hit_tbl[0][0]) {
                                            hit = chr_idx_search(app, 0, (short)bef_ply_x, (short)bef_ply_y, 1);
                                            if(hit < 0 || app.gchr_char_type[hit] == 11 || app.gchr_char_type[hit] == KEY_DIR_2 || app.gchr_image_num[hit] == 58) {
                                                app.scr_hensu[3] = KEY_DIR_14;
                                                app.scr_hensu[0] = 1;
                                                app.scr_hensu[222] = app.gchr_x[1] = app.gchr_x[0];
                                                app.scr_hensu[223] = app.gchr_y[1] = app.gchr_y[0];
                                                snd_req_sub(app, KEY_DIR_4, 1);
                                            }
                                        }
                                    }else if(app.scr_flg[KEY_DIR_24] == 2) {
                                        app.air_ship_addy = -4;
                                        snd_req_sub(app, KEY_DIR_4, 1);
                                    }
                                }
                            }else if((app.gchr_flg[0] & 3072) == 0) {
                                app.genFlg = 1;
                                if(app.q_save_flg) {
                                    q_save(app, app.gchr_x[0], app.gchr_y[0], app.gchr_muki[0]);
                                    app.q_save_flg = false;
                                }
                            }
                        }
                    }
                    // playerDelta is the per-frame speed passed to gchr_move: 10, or 8 when
                    // scr_hensu[267] is 0. The direction comes from the warp walk facing, then a
                    // pending diagonal, then the joystick.
                    if(app.genFlg == 1) {
                        app.gchr_think_cnt[0] = 0;
                        m = -1;
                        playerDelta = 10;
                        if(app.scr_hensu[267] == 0) {
                            playerDelta = 8;
                        }
                        if(app.worpWalk != 0) {
                            m = app.gchr_muki[0];
                        }else if(app.naname_idou_flg) {
                            m = naname_idou_set(app);
                            app.naname_idou_flg = false;
                        }else if(j2 == 0 && app.movKey == 0) {
                            naname_idou_chk(app, app.joy);
                            // r holds only the direction bits pressed this frame. For example, old
                            // 64 and joy 65 give (64^65)&65&201 = 1, so m becomes 1.
                            r = (int)((app.joy ^ app.mov_joy_old) & app.joy & DEF_KEY_MOVE);
                            if(app.sys_save[KEY_DIR_15] == 0) {
                                touch_pos_chg_key(app, ref r, playerDelta);
                            }
                            // When no new direction is pressed and the held bits are unchanged,
                            // the previous direction in mov_vec is kept.
                            if((r & DEF_KEY_MOVE) == 0L && (app.joy & DEF_KEY_MOVE) != 0L && (app.mov_joy_old & DEF_KEY_MOVE) == (app.joy & DEF_KEY_MOVE)) {
                                m = app.mov_vec;
                            }else {
                                w = (int)((app.mov_joy_old & app.joy | r) & DEF_KEY_MOVE);
                                // When several new bits arrive together, 128 wins, then 64, then
                                // 1, then 8. For example, r=128|8 gives m=2.
                                if((r & 128L) != 0L) {
                                    m = 2;
                                }else if((r & 64L) != 0L) {
                                    m = 0;
                                }else if((r & 1L) != 0L) {
                                    m = 1;
                                }else if((r & 8L) != 0L) {
                                    m = 3;
                                }
                                if(m == -1) {
                                    if(game_q_save_wait > 0L) {
                                        game_q_save_wait--;
                                    }else if(game_q_save_flg > 0L && app.scr_hensu[230] == 0) {
                                        game_q_save_flg = 0L;
                                        game_save(app, now_get_game_time(app), 3);
                                    }
                                }else {
                                    game_q_save_flg++;
                                    game_q_save_wait = 1L;
                                }
                            }
                            if((app.joy & DEF_KEY_MOVE) != 0L) {
                                app.yuka_dam_wait = false;
                            }else if((r & DEF_KEY_MOVE) != 0L) {
                                app.yuka_dam_wait = false;
                            }
                            // With no new press, the held bits decide, with the same priority.
                            if(m == -1) {
                                if((app.joy & 128L) != 0L) {
                                    m = 2;
                                }else if((app.joy & 64L) != 0L) {
                                    m = 0;
                                }else if((app.joy & 1L) != 0L) {
                                    m = 1;
                                }else if((app.joy & 8L) != 0L) {
                                    m = 3;
                                }
                            }
                            app.mov_joy_old = (int)app.joy;
                            app.mov_vec = m;
                        }
                        // scr_flg[17] latches movKey after a press. Later frames with no direction
                        // then keep walking the current facing at double playerDelta, with flag
                        // bits 64 and 128 set.
                        if(m >= 0) {
                            if(app.scr_flg[KEY_DIR_3] != 0) {
                                app.movKey = 1;
                            }
                        }else if(app.movKey == 1 || j2 != 0) {
                            app.gchr_flg[0] |= 192;
                            m = app.gchr_muki[0];
                            playerDelta *= 2;
                        }
                        // With sys_save[5] on, the remembered direction in scr_flg[35] keeps the
                        // player walking with no input. It is reset to -1 whenever a step is
                        // blocked or an event or menu starts.
                        if(app.sys_save[5] != 0 && m < 0 && app.scr_flg[KEY_DIR_22] >= 0) {
                            m = app.scr_flg[KEY_DIR_22];
                        }
                        // Each step is 40 units. sys_save[11] sets the speed to 20, and
                        // scr_flg[18] halves it. For example, 8 with scr_flg[18] gives 4. When
                        // scr_flg[37] is 2 these are overridden with 20, or 40 under sys_save[11].
                        if(m >= 0) {
                            app.scr_flg[KEY_DIR_22] = (sbyte)m;
                            j = KEY_DIR_27;
                            if(app.sys_save[11] != 0) {
                                playerDelta = KEY_DIR_7;
                            }
                            app.mini_map_wait = 8;
                            if(app.scr_flg[KEY_DIR_4] != 0) {
                                playerDelta /= 2;
                            }
                            app.player_walk_end_flg = 1;
                            if(app.scr_flg[KEY_DIR_24] == 2) {
                                playerDelta = KEY_DIR_7;
                                if(app.sys_save[11] != 0) {
                                    playerDelta = KEY_DIR_27;
                                }
                                j = KEY_DIR_27;
                            }
                            app.ply_old_x = app.gchr_x[0];
                            app.ply_old_y = app.gchr_y[0];
                            bef_ply_x = app.gchr_object_x[0];
                            bef_ply_y = app.gchr_object_y[0];
                            gchr_move(app, 0, (sbyte)m, (short)j, 0, playerDelta, 1);
                            app.scr_hensu[92] = app.gchr_muki[0];
                            // An unchanged object position means the step was blocked. If
                            // sys_save[28] is 0, ply_next_pos_move_chk allows it, and r holds one
                            // of bits 128/64 and one of bits 1/8, the move is retried on the other
                            // pair. For example, r=128|8 first tries 2 and then 3.
                            if(bef_ply_x == app.gchr_object_x[0] && bef_ply_y == app.gchr_object_y[0]) {
                                app.scr_flg[KEY_DIR_22] = -1;
                                if(app.sys_save[KEY_DIR_15] == 0 && ply_next_pos_move_chk(app) != 0 && (r & 192L) != 0L && (r & 9L) != 0L) {
                                    if(m == 2 || m == 0) {
                                        if((r & 1L) != 0L) {
                                            m = 1;
                                        }else {
                                            m = 3;
                                        }
                                    }else if((r & 128L) != 0L) {
                                        m = 2;
                                    }else {
                                        m = 0;
                                    }
                                    gchr_move(app, 0, (sbyte)m, (short)j, 0, playerDelta, 1);
                                    app.scr_hensu[92] = app.gchr_muki[0];
                                }
                            }
                        }
                    }
                }
                // magTrg is consumed whether or not it led to an action.
                app.magTrg = 0;
            }
        }
        // Periodic floor damage, at most once per 68 frames (x72==0), and only while character 1
        // is not mid-step. The range runs from atrWlk[0][0] up to atrWlk[0][0] minus atrWlk[1][0].
        // For example, 100 and -5 give tiles 100..105.
        if(app.atrWlk[1][0] != -1 && app.atrWlk[1][1] != -1 && poison == 0 && app.scr_hensu[540] == 0 && x72 == 0 && app.btl_atr_wait == 0 && !Scr_lock_chk(app) && app.scr_msg_wait == 0 && !app.yuka_dam_wait) {
            if(app.gchr_x[1] == app.gchr_object_x[1] && app.gchr_y[1] == app.gchr_object_y[1]) {
                addMapPng = hit_chk2(app, app.gchr_x[0], app.gchr_y[0], 0, 0);
                if(addMapPng >= app.atrWlk[0][0] && addMapPng <= app.atrWlk[0][0] + app.atrWlk[1][0] * -1 && party_dmg(app, -1, KEY_DIR_2) != 0) {
                    snd_req_sub(app, KEY_DIR_2, 1);
                    efe_set(app, 1, 1, 1, 3, 0);
                    app.yuka_dam_wait = true;
                }
            }
        }else if(app.btl_atr_wait != 0) {
            app.btl_atr_wait--;
        }
        if(x72 == KEY_DIR_19) {
            app.yuka_dam_wait = false;
        }
    }
    /// <summary>
    /// False for a character with flag bit 16384 and no hp. Otherwise true when flag bit 8192 is
    /// set or no script lock holds.
    /// </summary>
    private bool tnk_act_chk(gameSystem.GameLib app, int num){
        bool rt = false;
        if((app.gchr_flg[num] & 16384) != 0 && app.gchr_hp[num] == 0) {
            return rt;
        }
        if((app.gchr_flg[num] & 8192) != 0 || !Scr_lock_chk(app)) {
            rt = true;
        }
        return rt;
    }
    private void naname_idou_init(gameSystem.GameLib app){
        app.kp_mjoy = 0L;
        app.naname_idou_flg = false;
    }
    /// <summary>
    /// Turns the stored diagonal input into a direction: 1 for bit 1, otherwise 3 for bit 8. It
    /// also clears the pending state so it is used once.
    /// </summary>
    private int naname_idou_set(gameSystem.GameLib app){
        int rt = 0;
        if((app.kp_mjoy & 1L) != 0L) {
            rt = 1;
        }else if((app.kp_mjoy & 8L) != 0L) {
            rt = 3;
        }
        app.kp_mjoy = 0L;
        app.naname_idou_flg = false;
        return rt;
    }
    /// <summary>
    /// Marks a diagonal as pending when bit 1 or 8 comes together with bit 128 or 64.
    /// naname_idou_flg is checked before this call in player_main, so the stored value is used on a
    /// later call.
    /// </summary>
    private void naname_idou_chk(gameSystem.GameLib app, long mjoy){
        if((mjoy & 1L) != 0L) {
            if((mjoy & 192L) != 0L) {
                app.kp_mjoy = mjoy;
                app.naname_idou_flg = true;
            }
        }else if((mjoy & 8L) != 0L && (mjoy & 192L) != 0L) {
            app.kp_mjoy = mjoy;
            app.naname_idou_flg = true;
        }
    }
    /// <summary>
    /// Characters from the last index down that are alive and on screen are drawn. Those 40 to 79
    /// wide (width/40 == 1), other than types 2 and 12, are collected. The rest are drawn at once,
    /// before any collected one.
    /// </summary>
    private void char_disp(gameSystem.GameLib app){
        int idx;
        int idx2;
        int j, in_idx;
        // Holds up to 105 indices, so eveChrCnt must not exceed 105.
        short[] disp_chr_no = new short[105];
        idx = 0;
        j = app.eveChrCnt - 1;
        while(j >= 0) {
            if(gchr_chk_life(app, j) && chk_scr_area(app, j, app.gchr_x[j], app.gchr_y[j], 0)) {
                if(app.gchr_atr_size_x[j] / KEY_DIR_27 == 1 && app.gchr_char_type[j] != 2 && app.gchr_char_type[j] != KEY_DIR_MOVE) {
                    disp_chr_no[idx++] = (short)j;
                }else {
                    gchr_disp(app, j);
                }
            }
            j--;
        }
        j = 0;
        // Bubble sort by ascending gchr_y. The strict < keeps characters with equal y in
        // collection order, which is higher index first.
        while(j < idx - 1) {
            for(idx2 = idx - 1;idx2 > j;idx2--) {
                if(app.gchr_y[disp_chr_no[idx2]] < app.gchr_y[disp_chr_no[idx2 - 1]]) {
                    in_idx = (int)disp_chr_no[idx2];
                    disp_chr_no[idx2] = disp_chr_no[idx2 - 1];
                    disp_chr_no[idx2 - 1] = (short)in_idx;
                }
            }
            j++;
        }
        // Lower y is drawn first, so characters further down the screen are drawn over those above
        // them. For example, y values 120 and 80 are drawn as 80 then 120.
        j = 0;
        while(j < idx) {
            gchr_disp(app, (int)disp_chr_no[j]);
            j++;
        }
    }
}
