// Key, touch, drag and iCade state, and the system-menu cursor.
public partial class gameSystem
{
    // Key indices: entry i of key_idx_flg_tbl is the flag of index i, and _KEY_DIR_x is the bit
    // 1L << KEY_DIR_x (KEY_DIR_n = n + 13, as gameSystem.FieldPlayerAndScript.cs and
    // icade_key_code_tbl show).
    public const int KEY_DIR_0 = 13;
    /// <summary>
    /// Key index n sits at n + 13, so KEY_DIR_5 is 18 and KEY_DIR_31 is 44. Several of these
    /// constants are also passed as plain numbers by the drawing code, so changing one also moves
    /// those uses.
    /// </summary>
    public const int KEY_DIR_5 = 18;
    /// <summary>
    /// Besides being a key index, scr_hensu[KEY_DIR_6] (entry 19) holds the arena's rule cursor
    /// that tougijyou_menu_draw highlights in selSys 1 and 2.
    /// </summary>
    public const int KEY_DIR_6 = 19;
    public const int KEY_DIR_8 = 21;
    public const int KEY_DIR_10 = 23;
    public const int KEY_DIR_12 = 25;
    public const int KEY_DIR_13 = 26;
    public const int KEY_DIR_18 = 31;
    public const int KEY_DIR_20 = 33;
    public const int KEY_DIR_26 = 39;
    public const int KEY_DIR_28 = 41;
    public const int KEY_DIR_29 = 42;
    public const int KEY_DIR_30 = 43;
    public const int KEY_DIR_31 = 44;
    /// <summary>
    /// KEY_DIR_SC_UP doubles as the 45-pixel height of the title window in menu_main_draw and
    /// hall_head_draw.
    /// </summary>
    public const int KEY_DIR_SC_UP = 45;
    public const int KEY_DIR_SC_DN = 46;
    public const int KEY_DIR_MENU = 47;   // img_type_tbl holds 47 entries
    /// <summary>
    /// The two enemy-area rows after areas 0..48 in map_monster_group_tbl are KEY_DIR_SHARP (49)
    /// and KEY_DIR_SHARP + 1 (50), which fills all 51 rows of that table.
    /// </summary>
    public const int KEY_DIR_SHARP = 49;
    /// <summary>
    /// The four analog keys 50..53 pair with flick slots 0..3. KEY_DIR_ANA_ALL4 (53) is also the y
    /// of the money line in menu_main_draw, and KEY_DIR_ANA_ALL (50) is the y offset passed to the
    /// dojo's drag area.
    /// </summary>
    public const int KEY_DIR_ANA_ALL = 50;
    public const int KEY_DIR_ANA_ALL2 = 51;
    public const int KEY_DIR_ANA_ALL3 = 52;
    public const int KEY_DIR_ANA_ALL4 = 53;
    public const int KEY_SENSOR_INIT = 54;
    public const int KEY_DIR_ALL = 55;
    // Third dialog line (0, KEY_DIR_15, KEY_DIR_MAX); KEY_DIR_MAX + 144 clears all 200 scr_label.
    public const int KEY_DIR_MAX = 56;
    // {75, 100, KEY_ALL_WORK_IDX, 150} and chr_move_req(.., KEY_ALL_WORK_IDX ..) / (.., -120 ..).
    public const int KEY_ALL_WORK_IDX = 120;

    /// <summary>
    /// Each mask is one bit of a long key word at the index of its key. _KEY_DIR_MOVE is bit 12,
    /// which matches KEY_DIR_MOVE as the 12-entry size of the iCade arrays.
    /// </summary>
    public const long _KEY_DIR_CANCEL = 1L << 11;
    public const long _KEY_DIR_MOVE = 1L << 12;
    public const long _KEY_DIR_0 = 1L << 13;
    public const long _KEY_DIR_1 = 1L << 14;
    public const long _KEY_DIR_2 = 1L << 15;
    public const long _KEY_DIR_3 = 1L << 16;
    public const long _KEY_DIR_4 = 1L << 17;
    public const long _KEY_DIR_5 = 1L << 18;
    public const long _KEY_DIR_6 = 1L << 19;
    public const long _KEY_DIR_7 = 1L << 20;
    public const long _KEY_DIR_8 = 1L << 21;
    public const long _KEY_DIR_9 = 1L << 22;
    public const long _KEY_DIR_14 = 1L << 27;
    public const long _KEY_DIR_15 = 1L << 28;
    public const long _KEY_DIR_16 = 1L << 29;
    public const long _KEY_DIR_17 = 1L << 30;
    /// <summary>
    /// From bit 31 up, the shift must start from the long 1L. An int shift keeps only the low five
    /// bits of its count, so 1 &lt;&lt; 32 would give 1, and 1 &lt;&lt; 31 would give a negative
    /// int.
    /// </summary>
    public const long _KEY_DIR_18 = 1L << 31;
    public const long _KEY_DIR_19 = 1L << 32;
    public const long _KEY_DIR_20 = 1L << 33;
    public const long _KEY_DIR_21 = 1L << 34;
    public const long _KEY_DIR_22 = 1L << 35;
    public const long _KEY_DIR_23 = 1L << 36;
    public const long _KEY_DIR_25 = 1L << 38;
    public const long _KEY_DIR_26 = 1L << 39;
    public const long _KEY_DIR_27 = 1L << 40;
    public const long _KEY_DIR_28 = 1L << 41;
    public const long _KEY_DIR_29 = 1L << 42;
    public const long _KEY_DIR_31 = 1L << 44;
    public const long _KEY_DIR_SC_UP = 1L << 45;
    public const long _KEY_DIR_SC_DN = 1L << 46;
    public const long _KEY_DIR_MENU = 1L << 47;
    public const long _KEY_DIR_ASTER = 1L << 48;
    public const long _KEY_DIR_SHARP = 1L << 49;
    public const long _KEY_DIR_ANA_ALL = 1L << 50;
    public const long _KEY_DIR_ANA_ALL2 = 1L << 51;
    public const long _KEY_DIR_ANA_ALL3 = 1L << 52;
    public const long _KEY_DIR_ANA_ALL4 = 1L << 53;
    public const long _KEY_SENSOR_INIT = 1L << 54;

    // Button events (high byte, beside SYS_KEY_BUTTON_ON = 256), as key_on_proc's cases read them.
    public const int SYS_KEY_BUTTON_OFF = 512;
    /// <summary>
    /// The event codes step by 256: ON 1, OFF 2, MOVE 3 and MOVE_END 4 in the high byte. For
    /// example, 768 &gt;&gt; 8 is 3.
    /// </summary>
    public const int SYS_KEY_BUTTON_MOVE = 768;
    public const int SYS_KEY_BUTTON_MOVE_END = 1024;

    // Set by the static constructor.
    public static long BFIXED;
    public static int SYS_TOUCH_MAX;
    public static int TOUCH_CTRL_MAX;
    public static long[] key_idx_flg_tbl;
    public static long[] sc_key_tbl;
    public static short[][] icade_key_code_tbl;
    public static string[] sftKeyTbl;
    public static string[] e_sftKeyTbl;
    public static string[] icade_opt_str;
    public static string[] icade_opt_btn_str;
    public static long[,] touch_posi_work;
    public static long old_key;
    public static KATAMUKI_KEY _katamuki_key_work;
    public static KATAMUKI _sys_katamuki;
    public static KATAMUKI _sys_now_katamuki;
    public static int[,,] sys_touch_on_buff;
    public static int[,,] sys_touch_off_buff;
    public static int[] sys_touch_on_cnt;
    public static int[] sys_touch_off_cnt;
    public static int[] key_reset_buff;
    public static long[] sys_on_key_buff;
    public static long[] sys_off_key_buff;
    public static long[] last_sys_key_buff;
    public static long[,] sys_button_key;
    public static int[,] sys_key_ana;
    public static int[] sys_button_set_idx;
    public static int[,,] sys_button_set_move;
    public static int[,] sys_buton_old_posi;
    public static int[] sys_key_proc;
    public static int[] sys_key_draw_proc;
    public static int[] key_newx;
    public static int[] key_newy;
    public static int[] key_newidx;
    public static int[] key_flgp;
    public static long sys_key_old_cnt;
    public static long sys_key_old_cnt_w;
    public static int key_up_down_flg;

    // Key and touch buffers.
    public long sys_key_buff_idx;
    public long end_off_key;
    public long in_key_work;
    public long out_key_work;
    public long backKeyTrg;
    public long backKeyChk;
    public long menuKeyTrg;
    public int sys_key_req_wait;
    public int sys_key_spd_x;
    public int sys_key_spd_y;
    public int key_ctrl_move_flg;
    public int key_reset_buff_idx;
    public int sys_touch_swap;
    public int sys_touch_now_idx;
    public int touch_time;
    public int sensor_data_in;
    public int syswindow_key_on_wait;
    public int xplay_flg;
    public int xplay_chk_cnt;
    public int last_mv_x;
    public int last_mv_y;
    public int last_mv_timer;
    // Touch slots 0..2.
    public int[] old_mv_x = new int[3];
    public int[] old_mv_y = new int[3];
    public int[] old_mv_x2 = new int[3];
    public int[] old_mv_y2 = new int[3];
    public int[] touch_pos_x = new int[3];
    public int[] touch_pos_y = new int[3];
    public int[] last_touch_pos_x = new int[3];
    public int[] last_touch_pos_y = new int[3];
    public int[] first_touch_pos_x = new int[3];
    public int[] first_touch_pos_y = new int[3];
    // -9999: the rotated origin is not worked out yet.
    public int calac_key_x = -9999;
    public int calac_key_y = -9999;
    public int touch_offwidth;
    public int touch_offheight;
    public int touch_screen_width;
    public int touch_screen_height;

    // Flick slots, one per key KEY_DIR_ANA_ALL..KEY_DIR_ANA_ALL4.
    public int[] flick_start_x = new int[4];
    public int[] flick_start_y = new int[4];
    public int[] flick_time = new int[4];
    public int flick_end_flg;

    // Drag areas and drag lists, ids 0 and 1.
    public int[] drag_set_flg = new int[2];
    public int[] drag_reset_flg = new int[2];
    public int[] drag_start_x = new int[2];
    public int[] drag_start_y = new int[2];
    public int[] drag_end_x = new int[2];
    public int[] drag_end_y = new int[2];
    public int[] drag_idx = new int[2];
    public int[] drag_mode = new int[2];
    public int[] drag_time = new int[2];
    public int[] drag_wait = new int[2];
    public int[] drag_area_x = new int[2];
    public int[] drag_area_y = new int[2];
    public int[] drag_area_wh = new int[2];
    public int[] drag_area_ht = new int[2];
    /// <summary>
    /// Both rows stay null until an area is set. drag_area_set is passed one of the key_area_tbl
    /// arrays; the dojo passes key_area_tbl2 for id 0.
    /// </summary>
    public int[][] drag_key_area = new int[2][];
    public int[] drag_key_area_ofx = new int[2];
    public int[] drag_key_area_ofy = new int[2];
    public int[] drag_btn_mode = new int[2];
    public int[] drag_btn_width = new int[2];
    public int[] drag_btn_height = new int[2];
    public int[] drag_btn_list_all_num = new int[2];
    public int[] drag_btn_retu = new int[2];
    public int[] drag_btn_gyo = new int[2];
    /// <summary>
    /// There is one draw callback per drag id, and each stays null until it is assigned.
    /// </summary>
    private DragBtnDrawDelegate[] drag_btn_func = new DragBtnDrawDelegate[2];
    public int[] drag_btn_stat = new int[2];
    public int[] drag_btn_idx = new int[2];
    public int[] drag_btn_add_idx = new int[2];
    public int[] drag_btn_spdx = new int[2];
    public int[] drag_btn_spdy = new int[2];
    public int[] drag_btn_addx = new int[2];
    public int[] drag_btn_addy = new int[2];
    public int[] drag_btn_hoseix = new int[2];
    public int[] drag_btn_hoseiy = new int[2];
    public int[] drag_btn_hosei_addx = new int[2];
    public int[] drag_btn_hosei_addy = new int[2];
    public int[] drag_btn_add_posx = new int[2];
    public int[] drag_btn_add_posy = new int[2];

    // Tap cells of the drag lists: x, y, w, h per visible cell, from the drag area's x and its
    // y plus key_area_ofy, laid out as the item_list_draw call beside each drag_area_set.
    public int[] key_area_tbl = { 0, 0, 266, 74, 272, 0, 266, 74, 0, 79, 266, 74, 272, 79, 266, 74, 0, 158, 266, 74, 272, 158, 266, 74 };
    /// <summary>
    /// This table holds 8 cells in 4 rows of the same grid. The dojo uses it with drag y KEY_DIR_22
    /// (35) plus offset KEY_DIR_ANA_ALL (50), which gives 85. That is the y of its item_list_draw
    /// call, whose 8 rows of 266 x 74 at 272 x 79 match this table.
    /// </summary>
    public int[] key_area_tbl2 = { 0, 0, 266, 74, 272, 0, 266, 74, 0, 79, 266, 74, 272, 79, 266, 74, 0, 158, 266, 74, 272, 158, 266, 74, 0, 237, 266, 74, 272, 237, 266, 74 };
    /// <summary>
    /// This table is one column of 4 cells, 276 x 67, each starting 72 below the previous one.
    /// </summary>
    public int[] key_area_tbl3 = { 0, 0, 276, 67, 0, 72, 276, 67, 0, 144, 276, 67, 0, 216, 276, 67 };
    // Option rows: the label 275 left of the 222-wide cell, the drag area's width of 497.
    public int[] key_area_tbl4 = { 0, 0, 497, 70, 0, 76, 497, 70, 0, 152, 497, 70, 0, 228, 497, 70, 0, 304, 497, 70 };
    /// <summary>
    /// These 6 cells are 266 x 70 on a stride of 269 x 73.
    /// </summary>
    public int[] key_area_tbl5 = { 0, 0, 266, 70, 269, 0, 266, 70, 0, 73, 266, 70, 269, 73, 266, 70, 0, 146, 266, 70, 269, 146, 266, 70 };
    /// <summary>
    /// These 4 single-column cells are 186 x 68, with a row stride of 80.
    /// </summary>
    public int[] key_area_tbl6 = { 0, 0, 186, 68, 0, 80, 186, 68, 0, 160, 186, 68, 0, 240, 186, 68 };
    public int[] key_area_tbl7 = { 0, 0, 266, 74, 272, 0, 266, 74, 0, 76, 266, 74, 272, 76, 266, 74, 0, 152, 266, 74, 272, 152, 266, 74 };
    /// <summary>
    /// This table holds the same values as key_area_tbl7: 6 cells at 272 x 76 stride.
    /// </summary>
    public int[] key_area_tbl8 = { 0, 0, 266, 74, 272, 0, 266, 74, 0, 76, 266, 74, 272, 76, 266, 74, 0, 152, 266, 74, 272, 152, 266, 74 };
    // Full-width rows; 852 is the widest game_disp_width.
    public int[] key_area_tbl9 = { 0, 0, 852, 48, 0, 48, 852, 48, 0, 96, 852, 48, 0, 144, 852, 48, 0, 192, 852, 48, 0, 240, 852, 48 };
    // item_list_ctrl needs get_sc_key_idx(key_def_tbl[k]) == k, so these are sc_key_tbl's keys.
    public long[] key_def_tbl = sc_key_tbl;

    // Screen-edge cursor grid (10 x 10, rows made by dim_key_work_init).
    public int[][] check_key_dim_tbl = new int[10][];
    public int check_key_dim_x;
    public int check_key_dim_y;
    public int check_key_dim_x_max;
    public int check_key_dim_y_max;
    public int check_key_dim_sx;
    public int check_key_dim_sy;
    public int check_key_dim_min_x;
    public int check_key_dim_min_y;
    public int check_key_dim_min_idx;
    public int check_dim_key_csr_x;
    public int check_dim_key_csr_y;
    public int check_dim_key_csr_num;
    public int check_dim_key_csr_num_chg_wait;
    public int dim_key_flg;
    public int sys_key_flg;
    public int sys_key_wait;
    public int sys_move_key_timer;
    public int sys_menu_csr_add_x;
    public int sys_menu_csr_add_y;
    public int sys_menu_csr_add_x_old;
    public int sys_menu_csr_add_y_old;
    public int sys_menu_csr_select;
    public int sys_menu_csr_select_idx;

    // System menu entries 0..5: save, load, options, points, help, enemy guide (the phases the
    // title's load/option/help picks, kakin_chk_ctrl's return to 3 and zukan's badge 918 show).
    public int[] sys_menu_chg_pha = { 24, 20, 17, 62, 14, 15 };
    /// <summary>
    /// This holds the Japanese description lines of the six entries, alongside e_sys_menu_setume's
    /// six in the other language.
    /// </summary>
    public static string[] sys_menu_setume = { "", "", "", "", "", "" };

    // iCade buttons 0..11 (0..3 up, right, down, left).
    public bool icade_active;
    /// <summary>
    /// Every per-button array is sized KEY_DIR_MOVE, which gives buttons 0..11.
    /// </summary>
    public bool[] icade_button_selected = new bool[KEY_DIR_MOVE];
    public short[] icade_button_type = new short[KEY_DIR_MOVE];
    public short icade_button_type_now;
    public sbyte[] icade_joy_act = new sbyte[KEY_DIR_MOVE];
    public sbyte[] icade_joy_act_chk = new sbyte[KEY_DIR_MOVE];
    public sbyte[] icade_joy_data_idx = new sbyte[KEY_DIR_MOVE];
    // Rows 0..3 the directions, rows 4..10 save slots 102..108: 102 confirm (決定/攻撃), 103 the
    // menu code -3 (戻る/メニュー), 104 the escape code -2; the rest send nothing.
    public long[][] icade_joy_tbl =
    {
        new long[] { 1L }, new long[] { 64L }, new long[] { 8L }, new long[] { 128L },
        new long[] { _KEY_DIR_SELECT }, new long[] { -3L }, new long[] { -2L },
        new long[] { 0L }, new long[] { 0L }, new long[] { 0L }, new long[] { 0L }
    };
    public long icade_joy_mem;
    public int icade_btn_num;
    public int icade_btn_num_trg;
    public int icade_btn_on_cnt;
    public int icade_cur_loop_typ;
    public int icade_cur_snd_ok;
    public int icade_not_flip_flg;
    public int icade_opt_chg_btn;
    public int icade_opt_chg_num;
    public int icade_page_over;
    public int icade_page_over_x;
    public int icade_page_over_y;

    // Effect move sums.
    public short mov_samx;
    public short mov_samy;
}
