/*
 * Declares the storage of gameSystem.GameLib as public instance arrays whose lengths are fixed by
 * their initializers, plus the KATAMUKI_KEY holder for tilt key state and a private drawing
 * delegate type. The initializers run whenever a GameLib is constructed, so each instance
 * allocates every buffer here, more than 1.5 million elements in all, most of it in any_buff,
 * read_buff and scr_data. Jagged arrays get only their outer level, and each row stays null until
 * assigned. Groups that share a length, such as the 105-entry gchr_ fields or the 10-entry
 * btl_chr_ fields, can be walked with one index bound.
 */
using UnityEngine;

public partial class gameSystem
{
    public partial class GameLib
    {
        /// <summary>
        /// sbyte elements hold -128 to 127, so a byte value of 200 written here reads back as -56;
        /// masking with &amp; 0xFF recovers 200.
        /// </summary>
        public sbyte[] local_buff = new sbyte[1024];

        /// <summary>
        /// Elements start null, unlike dia_sub_str below, so reading Length on an unassigned label
        /// throws NullReferenceException.
        /// </summary>
        public string[] soft_label = new string[2];

        public sbyte[] menu_return = new sbyte[2];

        public sbyte[] menu_end = new sbyte[2];

        public sbyte[] c_menu_return = new sbyte[2];

        public long[] _joyCnterOld = new long[6];

        public sbyte[] data_work = new sbyte[3700];

        /// <summary>
        /// All 200 flags are false on construction; a slot reads true only after code sets it.
        /// </summary>
        public bool[] texture_load_flg = new bool[200];

        /// <summary>
        /// Unlike soft_label, all five entries start as string.Empty, so they can be measured or
        /// compared without a null check.
        /// </summary>
        public string[] dia_sub_str = new string[]
        {
            string.Empty,
            string.Empty,
            string.Empty,
            string.Empty,
            string.Empty
        };

        public sbyte[] sys_save = new sbyte[256];

        /// <summary>
        /// Only the 234 row slots exist; each map_data[i] is null until an inner array is assigned,
        /// so indexing into a row before that throws NullReferenceException.
        /// </summary>
        public sbyte[][] map_data = new sbyte[234][];

        /// <summary>
        /// Has 117 row slots, half of map_data's 234, so a row index valid for map_data can be out
        /// of range here; for example, 200 throws IndexOutOfRangeException.
        /// </summary>
        public sbyte[][] map_atr_data = new sbyte[117][];

        /// <summary>
        /// Shares the 234-row count of map_data and map_ex_data, so the three accept the same row
        /// index.
        /// </summary>
        public sbyte[][] map_emy_data = new sbyte[234][];

        public sbyte[][] map_ex_data = new sbyte[234][];

        /// <summary>
        /// Every v2_scr_ and v2_mini_scr_ array has two entries, so each accepts only index 0 or 1.
        /// </summary>
        public int[] v2_scr_x = new int[2];

        public int[] v2_scr_y = new int[2];

        public int[] v2_scr_min_x = new int[2];

        public int[] v2_scr_min_y = new int[2];

        public int[] v2_scr_max_x = new int[2];

        public int[] v2_scr_max_y = new int[2];

        public int[] v2_scr_put_size_x = new int[2];

        public int[] v2_scr_put_size_y = new int[2];

        public int[] v2_scr_ofs_x = new int[2];

        public int[] v2_scr_ofs_y = new int[2];

        public int[] v2_scr_put_dot_size_x = new int[2];

        public int[] v2_scr_put_dot_size_y = new int[2];

        public int[] v2_mini_scr_x = new int[2];

        public int[] v2_mini_scr_y = new int[2];

        public int[] v2_mini_scr_put_size_x = new int[2];

        public int[] v2_mini_scr_put_size_y = new int[2];

        public int[] v2_mini_scr_put_dot_size_x = new int[2];

        public int[] v2_mini_scr_put_dot_size_y = new int[2];

        /// <summary>
        /// The 50 row slots are null until each is given a short array.
        /// </summary>
        public short[][] scr_stop = new short[50][];

        /// <summary>
        /// These three strings start as string.Empty rather than null.
        /// </summary>
        public string diaStr = string.Empty;

        public string diaSubStr = string.Empty;

        public string diaSubStr2 = string.Empty;

        /// <summary>
        /// 2876 entries is exactly four times all_idx's 719 (719 × 4 = 2876).
        /// </summary>
        public short[] all_ptn = new short[2876];

        public short[] all_idx = new short[719];

        public sbyte[] img_type_tbl = new sbyte[47];

        public sbyte[] resDat = new sbyte[1200];

        public short[] efe_draw_slide_x = new short[30];

        public short[] efe_draw_slide_spd = new short[30];

        /// <summary>
        /// Both rows are null until assigned.
        /// </summary>
        public sbyte[][] atrWlk = new sbyte[2][];

        public short[] mov_yuka_x = new short[2];

        public short[] mov_yuka_y = new short[2];

        public short[] mov_yuka_chk_chr = new short[2];

        public sbyte[] trwWlk = new sbyte[2];

        /// <summary>
        /// Largest buffer here: 1,048,576 sbyte elements, one mebibyte, allocated with every
        /// GameLib instance and zero-filled by the runtime.
        /// </summary>
        public sbyte[] any_buff = new sbyte[1048576];

        /// <summary>
        /// The shop_ and have_item_list arrays all hold 360 entries, so one index bound covers them
        /// all.
        /// </summary>
        public short[] shop_item_list = new short[360];

        /// <summary>
        /// Prices use int, so they can exceed the short limit of 32767 that the item number arrays
        /// have.
        /// </summary>
        public int[] shop_price_list = new int[360];

        /// <summary>
        /// sbyte counts wrap above 127; for example, 127 + 1 cast back to sbyte gives -128.
        /// </summary>
        public sbyte[] shop_buy_num_list = new sbyte[360];

        public short[] have_item_list = new short[360];

        public short[] have_item_list_idx = new short[360];

        public short[] have_item_type_lock_chk = new short[4];

        /// <summary>
        /// Its 100 row slots, each null until assigned, match the 100-entry worp_ arrays further
        /// down.
        /// </summary>
        public sbyte[][] map_worp = new sbyte[100][];

        public string[] zukan_mon_name_tbl = new string[360];

        public short[] tmp_hensu = new short[282];

        /// <summary>
        /// Shares its outer count of 3 with sav_tmp_dat_name, and both have null rows until
        /// assigned.
        /// </summary>
        public short[][] sav_tmp_dat = new short[3][];

        public string[][] sav_tmp_dat_name = new string[3][];

        public short[] kakin_hensu = new short[2];

        /// <summary>
        /// Eight name slots, each null until assigned.
        /// </summary>
        public string[] ply_name_tbl = new string[8];

        public short[] input_name = new short[5];

        public sbyte[][] map_item_max_keep_tbl = new sbyte[4][];

        public sbyte[] tbox_map_idx_tbl = new sbyte[32];

        public short[][] map_mon_put_dat = new short[6][];

        public short[] map_mon_use_img = new short[3];

        public short[][] map_mon_pat_tbl = new short[3][];

        public short[][] monster_dat_tbl = new short[6][];

        public short[] monster_dat_keep_tbl = new short[20];

        public short[] mon_grp_tbl = new short[6];

        public short[] mon_set_area_tbl = new short[6];

        public short[] kp_mon_set_area_tbl = new short[6];

        public sbyte[] kp_big_small_flg = new sbyte[6];

        public short[] now_monster_group_tbl = new short[6];

        public int[] efe_para_fix = new int[4];

        public int[] e_pos = new int[2];

        /// <summary>
        /// Has 300 row slots against texture_load_flg's 200, so an index such as 250 is valid here
        /// but throws there.
        /// </summary>
        public short[][] _tex_size = new short[300][];

        /// <summary>
        /// All 256 entries are zero until filled; a long can hold any unsigned 32-bit value, such
        /// as 4294967295, without going negative.
        /// </summary>
        public long[] crc_table = new long[256];

        public short[] getItem = new short[12];

        public short[] image_ptn = new short[69];

        public short[] keep_wep_tbl = new short[4];

        public short[] keep_amr_tbl = new short[4];

        public short[] keep_ace_tbl = new short[4];

        public short[] keep_ace_tbl2 = new short[4];

        public short[] keep_custom_para = new short[2];

        public short[] doujyo_tenkan_wep_no = new short[4];

        public int[] ret_btl_pha = new int[5];

        public short[] steal_item_no = new short[6];

        public short[] btl_emy_no = new short[6];

        public short[][] btl_emy_pos_ofs = new short[6][];

        public short[][] btl_get_skill = new short[4][];

        public short[][] ran_move_tag_pos = new short[7][];

        public short[][] atk_btl_dat_keep = new short[2][];

        public short[] btl_emy_lv = new short[6];

        public sbyte[] req_sound = new sbyte[2];

        public sbyte[][] lvup_cnt = new sbyte[4][];

        public sbyte[][] lvup_ani = new sbyte[4][];

        public sbyte[] get_skill_tbl_idx = new sbyte[4];

        public sbyte[][] btl_mon_ev_cnt = new sbyte[6][];

        /// <summary>
        /// Only the outer 336 slots exist; both inner levels must be allocated before
        /// btl_dam_moji[i][j][k] can be read.
        /// </summary>
        public sbyte[][][] btl_dam_moji = new sbyte[336][][];

        public sbyte[] ran_move_wait = new sbyte[7];

        public sbyte[] eishou_efe_buf_keep = new sbyte[4];

        public sbyte[] area_emy_idx_tbl = new sbyte[6];

        public sbyte[] btl_ewep_no = new sbyte[6];

        public sbyte[] keep_chr_narabi = new sbyte[4];

        public sbyte[] rerays_orb_cnt = new sbyte[4];

        public sbyte[] h_rerays_orb_cnt = new sbyte[4];

        public sbyte[] stat_icon_draw_time = new sbyte[6];

        /// <summary>
        /// The six rows of this and btl_mon_ev_chk are null until assigned.
        /// </summary>
        public bool[][] steal_end_chk = new bool[6][];

        public bool[][] btl_mon_ev_chk = new bool[6][];

        public bool[] dam_bar_write_flg = new bool[6];

        public bool[] dam_tenmetu_flg = new bool[6];

        public string[] steal_msg = new string[6];

        public short[] mst_img_tbl = new short[9];

        /// <summary>
        /// The btl_chr_ arrays from here on hold 10 entries each, while btl_mst_ and btl_emy_
        /// arrays hold 6, so an index of 6 to 9 fits the former but throws on the latter.
        /// </summary>
        public int[] btl_chr_ptn = new int[10];

        /// <summary>
        /// HP and SP arrays are int, whereas the stat arrays below are short, where a value above
        /// 32767 cast into them wraps; for example, 40000 becomes -25536.
        /// </summary>
        public int[] btl_chr_hp = new int[10];

        public int[] btl_chr_hp_write = new int[10];

        public int[] btl_chr_hp_max = new int[10];

        public int[] btl_chr_sp = new int[10];

        public int[] btl_chr_sp_max = new int[10];

        public int[] btl_chr_sp_write = new int[10];

        public int[] btl_chr_flg = new int[10];

        public int[] btl_chr_flg2 = new int[10];

        public int[] dam_keep_tbl = new int[10];

        public short[] btl_chr_str = new short[10];

        public short[] btl_chr_str2 = new short[10];

        public short[] btl_chr_atk2 = new short[10];

        public short[] btl_chr_def = new short[10];

        public short[] btl_chr_def2 = new short[10];

        public short[] btl_chr_vit = new short[10];

        public short[] btl_chr_mnd = new short[10];

        public short[] btl_chr_mdef = new short[10];

        public short[] btl_chr_agl = new short[10];

        public short[] btl_chr_agl2 = new short[10];

        public short[] btl_chr_stat = new short[10];

        public short[] btl_chr_size = new short[10];

        public short[] btl_chr_area = new short[10];

        public short[] btl_chr_turn = new short[10];

        public short[] btl_chr_skill = new short[10];

        public short[] btl_chr_img_no = new short[10];

        public short[] btl_chr_img_idx = new short[10];

        public short[] btl_chr_add_str = new short[10];

        public short[] btl_chr_add_def = new short[10];

        public short[] btl_chr_add_agl = new short[10];

        public short[] btl_chr_add_mnd = new short[10];

        public short[] btl_chr_add_mdef = new short[10];

        public short[] btl_chr_add_str2 = new short[10];

        public short[] btl_chr_add_def2 = new short[10];

        public short[] btl_chr_add_agl2 = new short[10];

        public short[] btl_chr_add_mnd2 = new short[10];

        public short[] btl_chr_add_mdef2 = new short[10];

        public short[] btl_chr_str_keep = new short[10];

        public short[] btl_chr_def_keep = new short[10];

        public short[] btl_chr_mnd_keep = new short[10];

        public short[] btl_chr_mdef_keep = new short[10];

        public short[] btl_chr_agl_keep = new short[10];

        public short[] btl_chr_width = new short[10];

        public short[] btl_chr_height = new short[10];

        public short[] btl_chr_keep_move_x = new short[10];

        public short[] btl_chr_keep_move_y = new short[10];

        /// <summary>
        /// Each of the 10 rows is null until given its own short array.
        /// </summary>
        public short[][] btl_chr_move_req_pos = new short[10][];

        public short[] btl_chr_ptn_chg = new short[10];

        public short[] mov_chr_x = new short[10];

        public short[] mov_chr_y = new short[10];

        public short[] mov_chr_ptn = new short[10];

        public short[] btl_mst_thk = new short[6];

        /// <summary>
        /// These sbyte[10][] fields allocate only the outer level, so every row starts null.
        /// </summary>
        public sbyte[][] btl_chr_move_req_mode = new sbyte[10][];

        public sbyte[][] btl_chr_req_mov_dat = new sbyte[10][];

        public sbyte[][] btl_chr_stat_counter = new sbyte[10][];

        public sbyte[][] btl_stat_chk_start_cnt = new sbyte[10][];

        public sbyte[][] btl_stat_chk_max_cnt = new sbyte[10][];

        public sbyte[] btl_chr_skill_tag = new sbyte[10];

        public sbyte[] btl_mst_tag_thk = new sbyte[6];

        public sbyte[] btl_mst_zoku = new sbyte[6];

        public sbyte[] btl_mst_zoku_keep = new sbyte[6];

        public sbyte[] btl_mst_skl_tbl_no = new sbyte[6];

        public sbyte[] btl_ref_draw_time = new sbyte[10];

        public sbyte[] skill_fore_use_flg = new sbyte[6];

        public sbyte[] btl_chr_vector = new sbyte[10];

        public sbyte[] over_kill_num = new sbyte[10];

        public sbyte[] btl_chr_ptn_chg_req = new sbyte[10];

        public sbyte[] renkei_atk_chr_idx = new sbyte[10];

        public sbyte[] edri_efe_buf_keep = new sbyte[10];

        public sbyte[] btl_req_wait_time = new sbyte[10];

        /// <summary>
        /// These bool arrays start with all 10 entries false.
        /// </summary>
        public bool[] nor_atk_hit_flg = new bool[10];

        public bool[] nor_atk_cri_flg = new bool[10];

        public bool[] renkei_atk_hit_flg = new bool[10];

        public bool[] renkei_atk_clr_flg = new bool[10];

        public bool[] action_two_flg = new bool[10];

        public short[] use_zoku_tbl = new short[6];

        public short[] kyuusyuu_para_tbl = new short[4];

        /// <summary>
        /// Shares its 336 length with req_dam_tbl, btl_tag_set_tbl and btl_dam_moji, so one index
        /// bound covers all four.
        /// </summary>
        public int[] req_dam_tbl_num = new int[336];

        public short[][] req_dam_tbl = new short[336][];

        public short[] btl_tag_set_tbl = new short[336];

        public short[] ev_req_dam_tbl = new short[5];

        public short[][] btl_emy_skill = new short[6][];

        public sbyte[] btl_chr_death_turn = new sbyte[6];

        public string[] btl_mon_name = new string[6];

        public int[] btl_act_que_time_cnt = new int[10];

        /// <summary>
        /// All 94 entries start false.
        /// </summary>
        public bool[] tougijyo_skl_use_chk = new bool[94];

        /// <summary>
        /// The four rows are null until assigned.
        /// </summary>
        public bool[][] tougijyo_kyoutuu_chk = new bool[4][];

        /// <summary>
        /// MoveChr and the move_ arrays have 12 slots, while the wk_move_ arrays below have 16, so
        /// an index of 12 to 15 is valid only for the wk_move_ set.
        /// </summary>
        public int[] MoveChr = new int[12];

        public int[] move_pos_idx = new int[12];

        public int[] move_pos_cnt = new int[12];

        public int[] move_lop_flg = new int[12];

        public int[] move_wait_time = new int[12];

        public short[] move_chr_spd_mem = new short[12];

        /// <summary>
        /// Rows of this and the following move_ jagged arrays are null until each is assigned.
        /// </summary>
        public short[][] move_pos_x = new short[12][];

        public short[][] move_pos_y = new short[12][];

        public short[][] move_spd = new short[12][];

        public short[][] move_wait = new short[12][];

        public sbyte[][] move_muki = new sbyte[12][];

        public sbyte[][] move_jmp = new sbyte[12][];

        public sbyte[][] move_pyon_cnt = new sbyte[12][];

        public int[][] move_flg_set = new int[12][];

        public int[][] move_flg_clr = new int[12][];

        public sbyte[][] move_pyon_rot = new sbyte[12][];

        public sbyte[][] move_ang = new sbyte[12][];

        public sbyte[][] move_ang_cnt = new sbyte[12][];

        /// <summary>
        /// The wk_move_ arrays are flat, so all 16 entries of each exist and start at zero, unlike
        /// the null rows of the move_ arrays.
        /// </summary>
        public short[] wk_move_pos_x = new short[16];

        public short[] wk_move_pos_y = new short[16];

        public short[] wk_move_spd = new short[16];

        public short[] wk_move_wait = new short[16];

        public sbyte[] wk_move_muki = new sbyte[16];

        public sbyte[] wk_move_jmp = new sbyte[16];

        public sbyte[] wk_move_pyon_cnt = new sbyte[16];

        public int[] wk_move_flg_set = new int[16];

        public int[] wk_move_flg_clr = new int[16];

        public sbyte[] wk_move_pyon_rot = new sbyte[16];

        public sbyte[] wk_move_ang = new sbyte[16];

        public sbyte[] wk_move_ang_cnt = new sbyte[16];

        public sbyte[][] move_pru_cnt = new sbyte[12][];

        public sbyte[] wk_move_pru_cnt = new sbyte[16];

        /// <summary>
        /// move_efe_para[i] has the same type, sbyte[][], as the whole wk_move_efe_para, so one can
        /// be assigned to the other; the same holds for the snd pair below.
        /// </summary>
        public sbyte[][][] move_efe_para = new sbyte[12][][];

        public sbyte[][] wk_move_efe_para = new sbyte[16][];

        public sbyte[][][] move_snd_para = new sbyte[12][][];

        public sbyte[][] wk_move_snd_para = new sbyte[16][];

        /// <summary>
        /// Only the outer 12 slots exist across four levels; move_fset_para[i] has the type
        /// short[][][], the same as wk_move_fset_para, and likewise for the hset and cmd pairs.
        /// </summary>
        public short[][][][] move_fset_para = new short[12][][][];

        public short[][][] wk_move_fset_para = new short[16][][];

        public short[][][][] move_hset_para = new short[12][][][];

        public short[][][] wk_move_hset_para = new short[16][][];

        public short[][][][] move_cmd_para = new short[12][][][];

        public short[][][] wk_move_cmd_para = new short[16][][];

        /// <summary>
        /// The gchr_ arrays all hold 105 entries, so one slot index reaches the matching value in
        /// each.
        /// </summary>
        public int[] gchr_atr_size_x = new int[105];

        public int[] gchr_atr_size_y = new int[105];

        public int[] gchr_flg = new int[105];

        public int[] gchr_flg2 = new int[105];

        public short[] gchr_x = new short[105];

        public short[] gchr_y = new short[105];

        /// <summary>
        /// gchr_z, gchr_object_z and gchr_make_z are int while gchr_old_z and gchr_bef_z are short,
        /// so casting a z of 40000 into the short arrays gives -25536.
        /// </summary>
        public int[] gchr_z = new int[105];

        public short[] gchr_old_x = new short[105];

        public short[] gchr_old_y = new short[105];

        public short[] gchr_old_z = new short[105];

        public short[] gchr_object_x = new short[105];

        public short[] gchr_object_y = new short[105];

        public int[] gchr_object_z = new int[105];

        public short[] gchr_bef_z = new short[105];

        public short[] gchr_add_pru = new short[105];

        public sbyte[] gchr_add_pru_cnt = new sbyte[105];

        public sbyte[] gchr_rot_add = new sbyte[105];

        public sbyte[] gchr_rot_muki = new sbyte[105];

        public sbyte[] gchr_ang_cnt = new sbyte[105];

        public sbyte[] gchr_ang_idx = new sbyte[105];

        public sbyte[] gchr_image_num = new sbyte[105];

        public sbyte[] gchr_char_type = new sbyte[105];

        public sbyte[] gchr_muki = new sbyte[105];

        public sbyte[] gchr_move_muki = new sbyte[105];

        public sbyte[] gchr_move_type = new sbyte[105];

        public sbyte[] gchr_atr_type = new sbyte[105];

        public short[] gchr_make_x = new short[105];

        public short[] gchr_make_y = new short[105];

        public int[] gchr_make_z = new int[105];

        public short[] gchr_spd = new short[105];

        public sbyte[] gchr_ang = new sbyte[105];

        public sbyte[] gchr_ptn_cnt = new sbyte[105];

        public sbyte[] gchr_make_muki = new sbyte[105];

        public sbyte[] gchr_make_ang = new sbyte[105];

        public sbyte[] gchr_old_move = new sbyte[105];

        public sbyte[] gchr_think_cnt = new sbyte[105];

        public int[] gchr_hp_max = new int[105];

        public sbyte[] gchr_stp_cnt = new sbyte[105];

        /// <summary>
        /// HP and its maximum are int, unlike most of the short and sbyte gchr_ fields.
        /// </summary>
        public int[] gchr_hp = new int[105];

        /// <summary>
        /// keep_msg_game and the bup arrays hold three entries each.
        /// </summary>
        public short[] keep_msg_game = new short[3];

        public short[] bupNum = new short[3];

        public short[] bupPosX = new short[3];

        public short[] bupPosY = new short[3];

        public sbyte[] bupOldNum = new sbyte[3];

        public sbyte[] bupImg = new sbyte[3];

        public short[] bupChr = new short[3];

        /// <summary>
        /// The worp_ arrays all hold 100 entries, matching map_worp's row count.
        /// </summary>
        public sbyte[] worp_flg = new sbyte[100];

        public short[] worp_x = new short[100];

        public short[] worp_y = new short[100];

        public int[] worp_atr_size_x = new int[100];

        public int[] worp_atr_size_y = new int[100];

        public sbyte[] worp_image_num = new sbyte[100];

        public sbyte[] worp_muki = new sbyte[100];

        public sbyte[] worp_height = new sbyte[100];

        public sbyte[] worp_para_cnt = new sbyte[100];

        /// <summary>
        /// Each of the 100 rows is null until given an int array.
        /// </summary>
        public int[][] worp_para = new int[100][];

        public sbyte[] worp_map_name = new sbyte[100];

        public sbyte[] worp_bit_num = new sbyte[100];

        public short[] scr_item_idx = new short[4];

        /// <summary>
        /// makFlgIdx has 105 entries like the gchr_ arrays, makWorpIdx has 100 like the worp_
        /// arrays, and makMstIdx has 10 like the btl_chr_ arrays.
        /// </summary>
        public int[] makFlgIdx = new int[105];

        public int[] makWorpIdx = new int[100];

        public int[] makMstIdx = new int[10];

        public int[] makObjIdx = new int[60];

        /// <summary>
        /// A one-element array, so only index 0 is valid.
        /// </summary>
        public int[] makMedalIdx = new int[1];

        public int[] makParDat = new int[64];

        /// <summary>
        /// 135,000 sbyte elements, zero-filled on construction and subject to the same -128 to 127
        /// range as local_buff.
        /// </summary>
        public sbyte[] scr_data = new sbyte[135000];

        public int[] scr_label = new int[200];

        /// <summary>
        /// scr_hensu and every mem_hensu array hold 1669 entries, and every flag array holds 901,
        /// so a whole-array copy between any two of a kind fits exactly.
        /// </summary>
        public short[] scr_hensu = new short[1669];

        public short[] mem_hensu = new short[1669];

        public sbyte[] scr_flg = new sbyte[901];

        public sbyte[] mem_flg = new sbyte[901];

        public short[] mem_hensu_q = new short[1669];

        public sbyte[] mem_flg_q = new sbyte[901];

        public short[] mem_hensu_btl = new short[1669];

        public sbyte[] mem_flg_btl = new sbyte[901];

        /// <summary>
        /// scr_msg has 3 slots and now_scr_msg has 4; all are null until assigned.
        /// </summary>
        public string[] scr_msg = new string[3];

        public string[] now_scr_msg = new string[4];

        /// <summary>
        /// Shares its 13-entry length with scr_keep_name_idx.
        /// </summary>
        public string[] scr_keep_msg = new string[13];

        public short[] scr_keep_name_idx = new short[13];

        public int[] ret_idx = new int[8];

        public short[][] uin_posi = new short[4][];

        public string[] rnd_msg_tmp = new string[4];

        public short[] tefe_lock_tbl = new short[60];

        /// <summary>
        /// The 30 rows are null until assigned, and top_msg below shares this count of 30.
        /// </summary>
        public short[][] top_msg_tbl = new short[30][];

        public string[] top_msg = new string[30];

        public int[] msg_num = new int[3];

        public int[] msg_if_jmp_map = new int[2];

        public int[] msg_if_jmp_lavel = new int[2];

        public int[] msg_if_jmp_x = new int[2];

        public int[] msg_if_jmp_y = new int[2];

        public int[] msg_if_jmp_muki = new int[2];

        public short[] msg_if_jmp_lavel_adr = new short[2];

        public int[] scr_msg_cnt = new int[3];

        /// <summary>
        /// The four rows are null until assigned.
        /// </summary>
        public int[][] eat_keep_data = new int[4][];

        public int[] code_put_work = new int[10];

        public string[] code_put_work_str = new string[10];

        /// <summary>
        /// Holds 360 strings, the same count as the shop and have_item lists, all null until
        /// assigned.
        /// </summary>
        public string[] menu_one_page_data = new string[360];

        /// <summary>
        /// Each of the three slots already holds its own empty StringBuilder, so Append works at
        /// once, and Clear empties one for reuse without a new allocation.
        /// </summary>
        public System.Text.StringBuilder[] a_msg = new System.Text.StringBuilder[]
        {
            new System.Text.StringBuilder(),
            new System.Text.StringBuilder(),
            new System.Text.StringBuilder()
        };

        /// <summary>
        /// 350 × 1024 = 358,400 sbyte elements, the second largest buffer after any_buff.
        /// </summary>
        public sbyte[] read_buff = new sbyte[358400];

        public short[] turn_command_set_chr = new short[4];

        public int[] analog_gage_x_w2 = new int[4];

        public int[] analog_gage_y_w2 = new int[4];

        /// <summary>
        /// The eleven entries start at KeyOfs' default value.
        /// </summary>
        public gameSystem.KeyOfs[] key_disp_ofs = new gameSystem.KeyOfs[11];
    }

    /// <summary>
    /// Holds tilt key state; every short, int and long field starts at zero, and the constructor
    /// fills in the three KATAMUKI fields.
    /// </summary>
    public class KATAMUKI_KEY
    {
        public gameSystem.KATAMUKI _katamuki_key_pos;

        public gameSystem.KATAMUKI _katamuki_key_pos_old;

        public gameSystem.KATAMUKI _katamuki_key_move_spd;

        public long _katamuki_key;

        public int _key_asobix;

        public int _key_asobiy;

        /// <summary>
        /// The five deg groups give one short per axis x, y and z, so each value is limited to
        /// -32768 to 32767.
        /// </summary>
        public short base_degx;

        public short base_degy;

        public short base_degz;

        public short nor_degx;

        public short nor_degy;

        public short nor_degz;

        public short now_degx;

        public short now_degy;

        public short now_degz;

        public short mv_degx;

        public short mv_degy;

        public short mv_degz;

        public short spd_degx;

        public short spd_degy;

        public short spd_degz;

        public short _katamuki_power_right_left;

        public short _katamuki_power_up_down;

        /// <summary>
        /// Gives each of the three KATAMUKI fields a new instance, so position, old position and
        /// speed start separate and none is null.
        /// </summary>
        public KATAMUKI_KEY()
        {
            this._katamuki_key_pos = new gameSystem.KATAMUKI();
            this._katamuki_key_pos_old = new gameSystem.KATAMUKI();
            this._katamuki_key_move_spd = new gameSystem.KATAMUKI();
        }
    }

    /// <summary>
    /// Private to gameSystem, so only code inside gameSystem and its nested types, such as GameLib,
    /// can name it; a target must return void and take a GameLib plus three ints.
    /// </summary>
    private delegate void DragBtnDrawDelegate(gameSystem.GameLib app, int csr, int x, int y);
}
