using System.Linq;

/// <summary>
/// Field map, script, menu, shop, save, text, web view and platform state and tables of
/// gameSystem. Tables that no line fills hold zeros in the shape their readers index, unless the
/// code states a value (-1 is "none" where the readers test for it).
/// </summary>
public partial class gameSystem
{
    // The game's one GameLib, and the start-up state that the static constructor creates.
    public GameLib gameLibWork = new GameLib();
    public static GameWork gameWork;
    public static long old_ev_time;
    public string mem_path;
    public string ver_str;
    public int iosFlag;
    public bool isAndroid;
    public bool isIphone5;
    public bool isIpad;
    public byte map_put_sizex;
    public float sound_main_vol;
    public int next_control_free;
    public int spc_record_flg;
    public int map_img_set_cnt;
    public int map_img_set_flg;
    // map_chr_img_set and map_png_set load the field's tile picture into image (and texture) 39.
    public int map_write_texture = 39;
    public bool code_escape_on;
    public bool code_menu_on;
    public long game_q_save_data;
    // The fixed-point pi of _atan2.
    public const int search_fixpi = 12867;

    // Purchases and the tamper check.
    public int crack_flg;
    public int kakin_req_flg;
    public int kakin_ans_flg;
    public int kakin_cancel_flg;
    public static int ITM_KAKIN_PHA_PT_REV;
    // The 25 lines of kakin_item_list: price in points, icon pattern (item_icon_ptn_get's), item,
    // count, owned-count bound (bought only while fewer are owned). The items and counts are the
    // ones the lines name; placeholder prices, and bounds that keep a purchase within 99.
    public short[][] kakin_item_para = new short[][]
    {
        new short[] { 100, 212, 33, 10, 90 },
        new short[] { 100, 212, 43, 15, 85 },
        new short[] { 100, 212, 44, 15, 85 },
        new short[] { 100, 192, 257, 1, 1 },
        new short[] { 100, 192, 258, 1, 1 },
        new short[] { 100, 192, 207, 1, 1 },
        new short[] { 100, 192, 259, 1, 1 },
        new short[] { 100, 192, 260, 1, 1 },
        new short[] { 100, 192, 261, 1, 1 },
        new short[] { 100, 192, 262, 1, 1 },
        new short[] { 100, 192, 263, 1, 1 },
        new short[] { 100, 192, 264, 1, 1 },
        new short[] { 100, 212, 4, 15, 85 },
        new short[] { 100, 212, 9, 15, 85 },
        new short[] { 100, 212, 12, 15, 85 },
        new short[] { 100, 212, 13, 15, 85 },
        new short[] { 100, 212, 14, 15, 85 },
        new short[] { 100, 212, 19, 15, 85 },
        new short[] { 100, 212, 35, 5, 95 },
        new short[] { 100, 212, 36, 10, 90 },
        new short[] { 100, 212, 38, 10, 90 },
        new short[] { 100, 212, 37, 10, 90 },
        new short[] { 100, 212, 39, 10, 90 },
        new short[] { 100, 212, 40, 10, 90 },
        new short[] { 100, 212, 41, 10, 90 },
    };

    // Web view and news banner.
    public bool network_act;
    public byte news_flg;
    public byte web_view_ctrl_pha;
    public string web_view_url;
    public int web_view_window_x;
    public int web_view_window_y;
    public int web_view_window_w;
    public int web_view_window_h;
    public int web_view_ml;
    public int web_view_mt;
    public int web_view_mr;
    public int web_view_md;

    // Analog pad sectors.
    public static int J_DIR_4DIR;
    public static int J_DIR_8DIR;
    public static int E_DIR_4DIR;
    public static int E_DIR_8DIR;

    // Start-up: loading steps per get_res_mode, each row ending in 4 (mode 1 fills the gauge
    // 0, 90, 180, 270, 360; mode 2 loads the map); one logo, then the title (phase 5).
    public sbyte[][] get_res_mode_tbl = new sbyte[][] { new sbyte[] { 1, 2, 3, 7, 9, 4 }, new sbyte[] { 8, 4 } };
    public int[] logo_cnt_tim = new int[1];
    public int[] logo_pha_chg = new int[] { 5 };

    // Help pages 0..9: line counts of help and e_help, pictures #00..#32, unlock conditions.
    public int[] help_str_cnt = new int[] { 32, 11, 35, 90, 72, 51, 18, 8, 52, 86 };
    public int[] e_help_str_cnt = new int[] { 32, 11, 35, 90, 72, 51, 18, 8, 52, 86 };
    public short[][] help_ptn_tbl = Enumerable.Range(0, 33).Select(i => new short[] { -1, 0, 0 }).ToArray();
    public short[][] e_help_ptn_tbl = Enumerable.Range(0, 33).Select(i => new short[] { -1, 0, 0 }).ToArray();
    public short[][] help_draw_jyouken = Enumerable.Range(0, 10).Select(i => new short[] { -1, 0 }).ToArray();
    public short[] help_00_ptn = new short[22 * 4 + 1];

    // Options 0..12: choice row of opt_dat_str, sys_save slot (-1 for the two actions, as the
    // defaults in gameSystem.CanvasPaintAndPoints.cs and the option reset show), and the wrap
    // limit (option 0 steps by 10).
    public sbyte[] opt_dat_idx = new sbyte[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12 };
    public sbyte[] sys_sav_tbl = new sbyte[] { 1, 4, 5, 11, 10, 9, 8, KEY_DIR_MOVE, KEY_DIR_15, KEY_DIR_16, -1, KEY_DIR_0, -1 };
    public int[] opt_idx_cnt = new int[] { 110, 2, 2, 2, 9, 2, 2, 4, 3, 2, 1, 4, 1 };
    public static string[] opt_idx_str = Enumerable.Repeat("", 13).ToArray();
    public static string[] e_opt_idx_str = Enumerable.Repeat("", 13).ToArray();
    public static string[] e_sys_menu_setume = Enumerable.Repeat("", 6).ToArray();

    // Quests: 75 main and 24 sub in list order, five description lines each.
    public short[] quest_narabi_tbl = Enumerable.Range(0, 99).Select(i => (short)i).ToArray();
    public static string[] quest_name_tbl = Enumerable.Repeat("", 99).ToArray();
    public static string[] e_quest_name_tbl = Enumerable.Repeat("", 99).ToArray();
    public static string[][] quest_setumei_tbl = Enumerable.Range(0, 99).Select(i => Enumerable.Repeat("", 5).ToArray()).ToArray();
    public static string[][] e_quest_setumei_tbl = Enumerable.Range(0, 99).Select(i => Enumerable.Repeat("", 5).ToArray()).ToArray();

    // Fields 0..30, four places each (mapNum = field * 4 + place).
    public short[][] map_ptn_chg_tbl = Enumerable.Range(0, 31 * 4).Select(i => new short[2]).ToArray();
    public short[][] map_emy_chg_tbl = Enumerable.Range(0, 31 * 4).Select(i => new short[2]).ToArray();
    public short[][] map_item_max_tbl = Enumerable.Range(0, 31).Select(i => new short[4]).ToArray();
    public short[][] map_mon_png_tbl = Enumerable.Range(0, 31).Select(i => new short[] { -1 }).ToArray();
    public short[] mini_map2_tbl = Enumerable.Repeat((short)-1, 31).ToArray();
    public short[] req_snd_no_tbl = new short[31];
    // Per field: event rows, closed by one row the scan skips.
    public short[][][] eve_field_map_tbl = Enumerable.Range(0, 31).Select(i => new short[][] { new short[1] }).ToArray();
    // Tile pictures 0..8: conveyor and ice tile ranges.
    public short[][] MyukaRanges = Enumerable.Range(0, 9).Select(i => new short[] { -1, -1 }).ToArray();
    public short[][] KyukaTbl = Enumerable.Range(0, 9).Select(i => new short[] { -1, -1 }).ToArray();
    // Patterns 654..718 of the png map picture (every entry is loaded).
    public short[] map_ex_ptn = new short[65 * 4];
    // Enemy areas 0..48, then KEY_DIR_SHARP + 0 and + 1 on the world map; the last entry of a row
    // is never drawn. Area 1 (the start map's) meets group 1; placeholder values.
    public short[][] map_monster_group_tbl = Enumerable.Range(0, 51).Select(i => i == 1 ? new short[] { 1, -1 } : new short[2]).ToArray();
    public short[] map_monster_lv_tbl = new short[51];
    public sbyte[] takara_tbl = new sbyte[51];
    // Treasure map spots, closed by one row the scan skips.
    public short[][] takara_chizu_tbl = new short[][] { new short[7] };

    // Map names 0..32 (scr_hensu[229]): escape target (field, x, y, next name) and warp position.
    public short[][] map_escape_tbl = Enumerable.Range(0, 33).Select(i => new short[4]).ToArray();
    public short[] map_escape_ex_idx_tbl = new short[1];
    public short[][] map_escape_ex_tbl = new short[][] { new short[4] };
    public short[][] map_pos_tbl = Enumerable.Range(0, 32).Select(i => new short[2]).ToArray();

    // World map: the 10 warp destinations, 48 points (bits at scr_hensu[633]) and a closing row.
    public short[][] map_jump_pos_tbl = Enumerable.Range(0, 10).Select(i => new short[2]).ToArray();
    public short[][] ship_jump_pos_tbl = Enumerable.Range(0, 10).Select(i => new short[2]).ToArray();
    public short[][] air_ship_jump_pos_tbl = Enumerable.Range(0, 10).Select(i => new short[2]).ToArray();
    public short[][] map_bit_tbl = Enumerable.Range(0, 10).Select(i => new short[2]).ToArray();
    public short[] mini_map_town_point = new short[10];
    public short[][] world_point_tbl = Enumerable.Range(0, 49).Select(i => new short[3]).ToArray();
    public short[] setumei_ico_x = new short[3];

    // Script events: the cancel list closes with one skipped entry. Arena fees by rank; rank 0,
    // the one open from the start, takes a placeholder 100G.
    public short[] flg_eve_sys_set_cancel_tbl = new short[1];
    public int[] tougijyou_sankahi_list = new int[] { 100, 0, 0, 0 };

    // Text tables; the static constructor fills them.
    public static string[] ask_str;
    public static string[] map_str;
    public static string[] mini_map_str;
    public static string[] seisoku_point_name;
    public static string[] zukan_kasira_str;
    public static string[] tougijyou_jyouken_list;
    public static string[] tougijyou_emy_grp_name;
    public static string[] tougijyou_shouhin_list;
    public static string[] hako_name_tbl;
    public static string[][] profile_data;
    public static string[] kakin_item_list;
    public static string[] kakin_item_setumei;
    public static string[] deb_setumei_str;
    public static string[] deb_setumei_str2;
    public static string[] deb_setumei_str3;
    public static string[] shokai_msg_str;
    public static string[] help_head;
    public static string[][] help;
    public static string[][] opt_dat_str;
    public static string[] opt_setumei_tbl;
    public static string[] e_ask_str;
    public static string[] e_map_str;
    public static string[] e_chr_name_tbl;
    public static string[] e_mini_map_str;
    public static string[] e_seisoku_point_name;
    public static string[] e_zukan_kasira_str;
    public static string[] e_tougijyou_jyouken_list;
    public static string[] e_tougijyou_emy_grp_name;
    public static string[] e_tougijyou_shouhin_list;
    public static string[] e_hako_name_tbl;
    public static string[][] e_profile_data;
    public static string[] e_kakin_item_list;
    public static string[] e_kakin_item_setumei;
    public static string[] e_deb_setumei_str;
    public static string[] e_deb_setumei_str2;
    public static string[] e_deb_setumei_str3;
    public static string[] e_shokai_msg_str;
    public static string[] e_help_head;
    public static string[][] e_help;
    public static string[][] e_opt_dat_str;
    public static string[] e_opt_setumei_tbl;
}
