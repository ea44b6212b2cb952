/*
 * Holds effect playback state as fields only, split between static arrays shared by every
 * gameSystem instance and per-instance tables and parameters. The effect buffer is a set of
 * parallel arrays where one index names one slot, and now_buff_no picks the slot being played. The
 * parsed tables keep one file slot whose inner arrays stay null until assigned, and five field
 * groups hold the parameters of the current move, rotate, circle, rectangle or line command.
 * efe_tex_center's 278 entries are two for each of 139 patterns, so image 1's anchors start at
 * index 160. System.Linq serves only ply_next_lv, whose entries run 20, 40 and so on up to 1960 at
 * level 97.
 */
using System.Linq;

/// <summary>
/// Effect playback state of gameSystem: the 60-slot effect buffer, the parsed effect file and the
/// move, rotate, circle, rectangle and line parameters of the command being played.
/// </summary>
public partial class gameSystem
{
    // The 60-slot effect buffer; the static constructor creates every array.
    public static short[] efe_buff_data_efe_no;
    /// <summary>
    /// Positions are shorts, so a stored x or y lies within -32768..32767.
    /// </summary>
    public static short[] efe_buff_data_x;
    public static short[] efe_buff_data_y;
    public static short[] efe_buff_data_efe_file_no;
    /// <summary>
    /// The sbyte counters and flags of a slot can hold only -128..127.
    /// </summary>
    public static sbyte[] efe_buff_data_wait_cnt;
    public static sbyte[] efe_buff_data_end_flg;
    public static sbyte[] efe_buff_data_efe_ani_end_idx;
    public static sbyte[] efe_buff_data_ply_speed;
    public static sbyte[] efe_buff_data_ply_spd_cnt;
    public static sbyte[] efe_buff_data_mode;
    public static sbyte[] efe_buff_data_mk_wait;
    public static sbyte[] efe_buff_data_shake_cnt;
    public static short[] efe_buff_data_flg;
    public static short[] all_efe_time;
    public static sbyte[] efe_ply_mode;
    /// <summary>
    /// Jagged: each slot's row is its own array, null until it is created.
    /// </summary>
    public static sbyte[][] efe_ani_cnt;
    public static sbyte[][] efe_ani_idx;
    // Slot being played.
    public static sbyte now_buff_no;

    // Record counts of the parsed file, one short each.
    public static short[] PtnDataCnt;
    public static short[] MPtnDataCnt;
    public static short[] RPtnDataCnt;
    public static short[] EPtnDataCnt;
    public static short[] LiPtnDataCnt;
    public static short[] EnPtnDataCnt;
    public static short[] SiPtnDataCnt;
    public static short[] KmPtnDataCnt;

    // Draw request queues; the static constructor creates the outer arrays.
    public static short[][] si_req_data;
    /// <summary>
    /// Each queue is jagged, so its rows can differ in length and must be created before they are
    /// indexed.
    /// </summary>
    public static short[][] li_req_data;
    public static short[][] en_req_data;
    public static short[][] li_chk_buff;
    public static short[][] li_other_data;
    public static short[][] req_chk_buff;

    // Parsed effect data. efe_req accepts file 0 only, so each table has one file slot.
    public short[][][] ply_efe_data = new short[1][][];
    /// <summary>
    /// The size tables are sbyte, so a size above 127 cannot be stored in them.
    /// </summary>
    public sbyte[][] ply_efe_size = new sbyte[1][];
    public short[][][] ply_img_data = new short[1][][];
    public sbyte[][] ply_img_no = new sbyte[1][];
    public sbyte[][] ply_cut_no = new sbyte[1][];
    public sbyte[][] ply_img_size = new sbyte[1][];
    public short[][][] ply_mov_data = new short[1][][];
    public sbyte[][] ply_mov_size = new sbyte[1][];
    public short[][][] ply_rol_data = new short[1][][];
    public sbyte[][] ply_rol_size = new sbyte[1][];
    public short[][][] ply_li_data = new short[1][][];
    public sbyte[][] ply_li_size = new sbyte[1][];
    public short[][][] ply_lip_data = new short[1][][];
    public sbyte[][] ply_lip_size = new sbyte[1][];
    public short[][][] ply_en_data = new short[1][][];
    public sbyte[][] ply_en_size = new sbyte[1][];
    public short[][][] ply_si_data = new short[1][][];
    public sbyte[][] ply_si_size = new sbyte[1][];
    public short[][][] ply_km_data = new short[1][][];
    public sbyte[][] ply_km_size = new sbyte[1][];
    /// <summary>
    /// A short, so the count tops out at 32767.
    /// </summary>
    public short efe_num_max;

    // Request and play bookkeeping.
    public int effect_req_cnt;
    public short efe_req_idx_start;
    public int effect_data_num;
    /// <summary>
    /// Static, unlike the fields around it, so a single count is shared by all gameSystem
    /// instances.
    /// </summary>
    public static int g3d_req_cnt;
    /// <summary>
    /// Ten rows, each null until assigned.
    /// </summary>
    public short[][] one_draw_efe_idx = new short[10][];
    public short keep_efe_idx;
    public bool roll_bun_data_flg;
    public bool now_effect_draw_flg;
    public bool efe_chr_draw_flg;
    public sbyte now_sstd;
    public int efe_pri;
    public int efe_cam_idx;
    public int efe_cam_time;
    public bool efe_cam_idx_off_flg;
    // Image anchors, two per pattern: 80, 26, 26, 5, 1 and 1 patterns of effect images 0..5.
    public short[] efe_tex_center = new short[278];
    // Next-level experience for levels 0..97; placeholders, 20 more for each level.
    public int[] ply_next_lv = Enumerable.Range(0, 98).Select(i => 20 * (i + 1)).ToArray();

    // Move command.
    public short efe_mov_ani_sstd;
    public short efe_mov_ani_estd;
    public short efe_mov_ani_Fx;
    public short efe_mov_ani_Fy;
    public short efe_mov_ani_Ex;
    public short efe_mov_ani_Ey;
    public short efe_mov_ani_Upx;
    public short efe_mov_ani_Upy;
    public sbyte efe_mov_ani_UpStart;
    public sbyte efe_mov_ani_koma;
    public short efe_mov_ani_Hang;
    public sbyte efe_mov_ani_Sang;
    public sbyte efe_mov_ani_AngStart;
    public short efe_mov_ani_Fs;
    public short efe_mov_ani_Es;
    public short efe_mov_ani_scale;
    public short efe_mov_kaiten_ang;
    public short efe_mov_kaiten_Up;
    public short efe_mov_kaiten_KUp;
    /// <summary>
    /// Like ply_rol_len, ply_en_len, ply_si_len and ply_li_len, this length is an sbyte and holds
    /// at most 127.
    /// </summary>
    public sbyte ply_mov_len;

    // Rotate command.
    public short ply_rol_bun;
    public short efe_rol_ani_sstd;
    public short efe_rol_ani_Fx;
    public short efe_rol_ani_Fy;
    public short efe_rol_ani_FHan;
    public short efe_rol_ani_FKaku;
    public short efe_rol_ani_UpHan;
    public short efe_rol_ani_UpKaku;
    public short efe_rol_ani_UpKHan;
    public short efe_rol_ani_UpKKaku;
    public sbyte efe_rol_ani_UpHStart;
    public sbyte efe_rol_ani_UpKStart;
    public sbyte efe_rol_ani_koma;
    public short efe_rol_ani_scale;
    public short efe_rol_kaiten_ang;
    public short efe_rol_kaiten_Up;
    public short efe_rol_kaiten_KUp;
    public sbyte ply_rol_len;

    // Circle command.
    public sbyte efe_en_ani_rflg;
    public short efe_en_ani_FHan;
    public sbyte efe_en_ani_UpHan;
    public sbyte efe_en_ani_UpKHan;
    public sbyte efe_en_ani_Thi;
    public sbyte efe_en_ani_R;
    public sbyte efe_en_ani_G;
    public sbyte efe_en_ani_B;
    public sbyte efe_en_ani_koma;
    public sbyte efe_en_ani_nflg;
    public sbyte ply_en_len;

    // Rectangle command.
    public sbyte efe_si_ani_rflg;
    public short efe_si_ani_FHaba;
    public short efe_si_ani_FTaka;
    public short efe_si_ani_EHaba;
    public short efe_si_ani_ETaka;
    public sbyte efe_si_ani_UpSoku;
    public sbyte efe_si_ani_Thi;
    public sbyte efe_si_ani_R1;
    public sbyte efe_si_ani_G1;
    public sbyte efe_si_ani_B1;
    public sbyte efe_si_ani_R2;
    public sbyte efe_si_ani_G2;
    public sbyte efe_si_ani_B2;
    public sbyte efe_si_ani_gflg;
    public sbyte efe_si_ani_koma;
    public sbyte efe_si_ani_nflg;
    public sbyte ply_si_len;

    // Line command.
    public sbyte efe_li_ani_rflg;
    public sbyte efe_li_ani_R1;
    public sbyte efe_li_ani_G1;
    public sbyte efe_li_ani_B1;
    public sbyte efe_li_ani_line_num;
    public sbyte efe_li_ani_koma;
    /// <summary>
    /// Closes the line group, as a ply_*_len field closes each of the other four command groups.
    /// </summary>
    public sbyte ply_li_len;
}
