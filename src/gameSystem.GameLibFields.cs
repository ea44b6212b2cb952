/*
 * Declares the per-instance state of the nested GameLib class as public, mutable instance fields,
 * with no methods, constructors or initializers alongside them. Each GameLib object carries its
 * own copy of every field, and each field starts at its type's default: zero, false, '\0' or null.
 * Nothing here checks values or enforces relations between fields, so whatever code reads and
 * writes them must keep related fields consistent. The declared type of each field (sbyte, byte,
 * short, int, long, float, bool, char or string) fixes its range and how arithmetic on it behaves.
 */
using UnityEngine;

///＜@＞ *************************************************************
///-@-ゲーム内で使用する構造体および定数の定義
/// **********************************************************

public partial class gameSystem{

	public partial class GameLib {
		/// <summary>
		/// Stored as sbyte, so it ranges from -128 to 127. C# has no implicit sbyte-to-bool
		/// conversion, so any truth test must compare it against a number.
		/// </summary>
		public sbyte 	lock_flg;
		/// <summary>
		/// Strings start as null, not empty. Calling an instance member on this field before it is
		/// assigned throws NullReferenceException, while concatenating it with + treats null as an
		/// empty string.
		/// </summary>
		public string 	num_str_buff;
		/// <summary>
		/// Arithmetic on short values is done in int, so storing a result back here needs an
		/// explicit cast. In an unchecked context, 32767 + 1 cast to short becomes -32768.
		/// </summary>
		public short 	next_not_flip_cnt;
		public string 	str_buff;
		/// <summary>
		/// Declared as a 64-bit long. An int literal shifted with &lt;&lt; uses only the low five
		/// bits of the shift count, so 1 &lt;&lt; 32 yields 1, and a bit at position 32 or above
		/// needs a long operand such as 1L.
		/// </summary>
		public long	key;
		public long	joy_chk;
		/// <summary>
		/// This field is separate from joy_mem, declared a few lines below. The two names differ
		/// only by a trailing letter, so each must be referred to by its exact name.
		/// </summary>
		public long	joy_memo;
		/// <summary>
		/// This long field is separate from the sbyte field joyCnt_cnt declared further down. The
		/// two have different ranges, and assigning this one to the other needs an explicit,
		/// truncating cast.
		/// </summary>
		public long joyCnt;		///＜＜26＞＞
		public long joySripKey;		///＜＜26＞＞
		public long joy_mem;
		/// <summary>
		/// The leading underscore is part of the name. No field of the same name without the
		/// underscore is declared.
		/// </summary>
		public int 	_not_key_cnt;
		/// <summary>
		/// Four distinct long fields carry similar names: _joyOld here, plus joyKeyOld, joyAddOld
		/// and joyOld further down. Each keeps its own value, so writing one never changes the
		/// others.
		/// </summary>
		public long 	_joyOld;
		public int 	fontHeight;
		public int 	fonty;
		public int 	endFlg;
		public int 	_cur_before;
		public int 	menu_one_select_cnt;
		public int 	bold_flg;
		public int 	bold_col;
		public int 	bold_flg_type;
		public int 	_sensor_pause_flg;
		/// <summary>
		/// This field is independent of srnd2_num and of the four long fields srnd_x, srnd_y,
		/// srnd_z and srnd_w declared later. All of them start at zero.
		/// </summary>
		public long	srnd_num;	///＜＜71-66-711＞＞
		public long	srnd2_num;	///＜＜75-712-715＞＞
		public int 	vib_cnt;
		/// <summary>
		/// Unlike the many sbyte fields, this one and end_idx are unsigned bytes with a range of 0
		/// to 255. In an unchecked context, subtracting 1 from 0 and casting back to byte gives
		/// 255.
		/// </summary>
		public byte 	game_end_flg;
		public byte 	end_idx;
		public long	menuKeyChk;
		/// <summary>
		/// This field and analog_key_dir_flg_old are both long, while analog_key_dir_idx_old below
		/// is an int. Copying between the long and int fields needs an explicit cast that drops the
		/// upper 32 bits.
		/// </summary>
		public long analog_key_dir_flg	;
		public long analog_key_dir_flg_old	;
		public long joyKeyOld	;
		public long joy	;
		public long joyTrg;
		public long joyAdd;
		public long joyAddTrg ;
		public long joyAddOld;
		public long joy_wait;
		public long joyOld	;
		/// <summary>
		/// The underscore-prefixed ints (_soundFlg, _sensor_pause_flg, _cur_before, _not_key_cnt)
		/// sit beside plain-named fields, and no field shares any of their names without the
		/// prefix.
		/// </summary>
		public int 	_soundFlg;
		public int 	bgm_no	;
		public int 	bgm_wait	;
		public int 	err_code;	///＜＜102-10-1＞＞
		public int 	analog_gage_y	;	///＜＜101-10-101＞＞
		public int 	analog_key_dir_idx_old	;
		public int 	analog_gage_x_w	;
		public int 	analog_gage_y_w	;
		public int 	key_spr_not_draw	;		///＜＜101-21-1＞＞
		public int 	key_pad_not_draw	;		///＜＜101-21-2＞＞
		/// <summary>
		/// This flag is a bool, while most flags declared around it are sbyte or int. It can be
		/// tested directly, but it cannot be assigned a number or used in arithmetic.
		/// </summary>
		public bool 	bup_get_flg	;
		/// <summary>
		/// This is a different field from selNum, declared further down. Both are int and both
		/// start at zero, so mixing up the two names compiles without any warning.
		/// </summary>
		public int 	_selNum;
		public int 	key_deg	;		///＜＜101-01-1＞
		public int 	mnuFlg;
		/// <summary>
		/// This field and not_flip_cnt_w are short. In an unchecked context, counting past 32767
		/// wraps to negative values.
		/// </summary>
		public short 	not_flip_cnt;
		public short 	not_flip_cnt_w;
		public sbyte 	sys_key_req_hosei_flg;
		/// <summary>
		/// The map dimension fields here are short. A product of two of them is computed as int, so
		/// 200 * 200 gives 40000 correctly, but casting that product back to short in an unchecked
		/// context gives -25536.
		/// </summary>
		public short 	map_size_x;
		public short 	map_size_y;
		public short 	map_put_size_x;
		public short 	map_put_size_y;
		public short 	map_cel_size;
		public short 	map_cel_line_x;
		public short 	mini_map_put_size_x;
		public short 	mini_map_put_size_y;
		public short 	mini_map_pos;
		public sbyte 	mini_map_wait;
		public short 	map_emy_flg;
		/// <summary>
		/// This field and map_reload_flg are int even though the surrounding map fields are short.
		/// Assigning one of these ints to a short field therefore needs a cast.
		/// </summary>
		public int  	map_rewrite_flg;
		public int 	map_reload_flg;
		public int 	scr_tobi_flg;
		public int 	scr_loop_flg;
		/// <summary>
		/// The scroll coordinate and limit fields are plain ints with no enforced ordering. Nothing
		/// here keeps scr_x between scr_min_x and scr_max_x; any clamping is left to the code that
		/// updates them.
		/// </summary>
		public int 	scr_x;
		public int 	scr_y;
		public int 	scr_min_x;
		public int 	scr_min_y;
		public int 	scr_max_x;
		public int 	scr_max_y;
		public int 	scr_put_size_x;
		public int 	scr_put_size_y;
		public sbyte 	enco_chk_flg;
		public int 	scr_put_dot_size_x;
		public int 	scr_put_dot_size_y;
		public int 	scr_ofs_x;
		public int 	scr_ofs_y;
		public int 	btl_scr_ofs_x;
		public int 	btl_scr_ofs_x_sub;
		public int 	btl_scr_ofs_x2;
		public int 	btl_scr_ofs_x3;
		public int 	btl_scr_ofs_spd;
		public int 	mini_scr_x;
		public int 	mini_scr_y;
		public int 	mini_scr_put_size_x;
		public int 	mini_scr_put_size_y;
		public int 	mini_scr_put_dot_size_x;
		public int 	mini_scr_put_dot_size_y;
		public int 	v2_scr_idx;
		public int 	v2_scr_chr;
		/// <summary>
		/// Declared as sbyte, so it holds at most 127. Adding 1 to 127 and casting back in an
		/// unchecked context gives -128.
		/// </summary>
		public sbyte 	scr_stop_cnt;
		public sbyte 	genFlg;
		public sbyte 	delFlg;
		public int 	genCnt;
		/// <summary>
		/// These three buffers are int, while the key and joy fields above are long. Storing a long
		/// in one of them needs an explicit cast, which keeps only the low 32 bits.
		/// </summary>
		public int 	ONKeyBuff;
		public int 	KeyBuff;
		public int 	UNKeyBuff;

		public short draw_gage_flg;
		public short draw_gage_len;

		/// <summary>
		/// This field is separate from init_flg, declared further down. The two names differ only
		/// by the leading underscore.
		/// </summary>
		public int _init_flg;

		public int sysTim;
		public int curTim;
		public int gamPha;		///＜＜4-1-1＞＞
		public int gamMod;
		public int errNum;
		/// <summary>
		/// gamIniFlg and gamIniFlg2 are bools that start false. They are independent of the int
		/// fields gamPha and bk_gamPha declared beside them.
		/// </summary>
		public bool gamIniFlg;
		public bool gamIniFlg2;
		public int bk_gamPha;		///＜＜1＞＞
		public int bk_bgm;
		public int bk_bgm2;
	
		/// <summary>
		/// The string fields _itm_kakin_url, _ichk_kakin_url, vermk and daymk all start as null
		/// until code assigns them.
		/// </summary>
		public string _itm_kakin_url;
		public string _ichk_kakin_url;
		public string vermk;
		public string daymk;
		public int mov_vec;		///＜＜4-1-2＞＞
		public int mov_joy_old;
		public sbyte joyCnt_cnt;
		public int key_stat;
		/// <summary>
		/// intFlg is a plain bool and _intEve is a separate bool with a leading underscore. Both
		/// start false.
		/// </summary>
		public bool intFlg;
		public bool _intEve;
		public int huti_col;		///＜＜4-1-3＞＞		///＜＜26＞＞	///＜＜28-15-1＞＞
		public int shadow_col;		///＜＜28-15-2＞＞
		public int paint_flg;
		public bool now_not_flip_flg;
		public int pause_flg;
		public int ret_title;
		public sbyte paint_sub_flg;
		public sbyte key_pause_flg;
		public sbyte quick_save_flg;	///＜＜28-15-7＞＞
		public sbyte quick_save_cansel;
		public int btl_pause_flg;
		public int dialogFlg;
		public int diaTim;
		/// <summary>
		/// Each of selNum, selMax, selVec, selXlen and selLoopMode has a bk_-prefixed int
		/// counterpart declared right after it. selOpt and selOptSta have no such counterpart.
		/// </summary>
		public int selNum;
		public int bk_selNum;
		public int selMax;
		public int bk_selMax;
		public int selVec;
		public int bk_selVec;
		public int selXlen;
		public int bk_selXlen;
		public int selLoopMode;
		public int bk_selLoopMode;
		public int selOpt;		///＜＜4-1-4＞＞
		public int selOptSta;
		public int menu_sel;
		public int snd_wait;
		public int vib_time_cnt;		///＜＜5-0-1＞＞
		/// <summary>
		/// startGameTime and suspendTime are long, so they can hold values beyond the int limit of
		/// 2147483647. Subtracting one from the other also gives a long.
		/// </summary>
		public long startGameTime;		///＜＜25＞＞
		public long suspendTime;		///＜＜25＞＞
		/// <summary>
		/// Declared as int and starting at zero. If code divides by it before assigning a value,
		/// the division throws DivideByZeroException.
		/// </summary>
		public int draw_tex_scale;
		public sbyte taiken_save_flg;
		public int sftKeyChg;		///＜＜4-0-1＞＞
		public int sftKeyNum;
		public int sftKeyChg2;		///＜＜4-0-2＞＞
		public int sftKeyNum2;
		public int bk_sftKeyChg;
		public int bk_sftKeyChg2;
		public sbyte shpFlg;	///＜＜4-1-1＞＞
		public sbyte ttlDsp;
		public short cut_cen_idx;	///＜＜4-1-5＞＞
		public bool cut_cen_data_flg;
		public sbyte cut_cancel_flg;
		public bool map_op_del_flg;		///＜＜4-1-9＞＞
		public sbyte get_res_mode;
		public sbyte get_res_mode_idx;
		public int efe_draw_time;		///＜＜4-2＞＞
		public	int efe_draw_st_time;
		public int efe_draw_flg;
		public int efe_draw_spd;
		public int efe_draw_next_bg;
		public int efe_draw_key_wait;
		public short map_effect_mode;
		public short jidou_on_off_tim;
		public sbyte btl_atr_wait;
		public sbyte mapNum;		///＜＜4-4＞＞
		public sbyte fldNum;
		public sbyte plaNum;
		public sbyte proPha;
		public short pro_fill_ht;		///＜＜4-16＞＞
		public sbyte pro_str_idx;		///＜＜28-24-0＞＞
		public int shop_all_price;		///＜＜4-17＞＞
		public sbyte datIni;
		public short have_item_list_max;		///＜＜4-17-2＞＞
		public sbyte continue_flg;		///＜＜4-18＞＞
		public sbyte con_mst_flg;
		public sbyte worpFlg;		///＜＜4-19＞＞
		public int worpPosX;
		public int worpPosY;
		public int worpPosZ;
		public sbyte worpMuki;
		public short worpMap;
		public sbyte worpWalk;
		public sbyte map_worp_cnt;
		public sbyte map_worp_make_flg;
		public sbyte help_idx;
		public sbyte help_sub_idx;
		public short help_idx_sta;
		public short help_idx_sta_add;
		public bool ebuki_chg_flg;
		/// <summary>
		/// This flag is sbyte and is unrelated to the bool q_save_flg and the sbyte quick_save_flg
		/// declared elsewhere, which are separate storage.
		/// </summary>
		public sbyte clr_save_flg;	///＜＜4-1-2＞＞
		public short input_chr_no;
		public sbyte cur_input_idx;
		public short name_input_idx;
		public short name_input_mode;
		public short name_input_end;
		public short name_input_csr_x;
		public short name_input_csr_y;
		public sbyte efe_wait_pha;
		public sbyte efe_wait_worp_muki;
		public short efe_wait_worp_x;
		public short efe_wait_worp_y;
		public sbyte ply_stat_draw_flg;
		public sbyte gage_disp_flg;
		public int tex_draw_mode;
		public int efe_cam_idx;
		public int efe_cam_time;		///＜＜4-1-1＞＞
		public short trans_mode;		///＜＜23＞＞		///＜＜28-28-2＞＞
		public int nearest_mode;
		public sbyte color_kye_mode;		///＜＜26＞＞
		public int logo_idx;
		public int logo_cnt;
		public int fade_cnt;		///＜＜26＞＞	///＜＜28-17-1＞＞
		public int sync_time;

		public int init_flg;

		/// <summary>
		/// The four long fields srnd_x, srnd_y, srnd_z and srnd_w all start at zero, and nothing
		/// here gives them any other starting value.
		/// </summary>
		public long srnd_x;
		public long srnd_y;
		public long srnd_z;
		public long srnd_w;

		public short recordstore_err;		///＜＜106-107-3＞＞

		/// <summary>
		/// Declared as int rather than bool, so any nonzero value counts as set only if the reading
		/// code compares it against zero.
		/// </summary>
		public int crc_table_computed;

		/***********************************
		//@125-126-1:sgameSystem<より>
		***********************************/
		public int gamPhaMem;	///＜＜125-126-1＞＞

		////////////////////////@126	
		public int debIdx;
		/// <summary>
		/// The deb-prefixed fields are ints that start at zero.
		/// </summary>
		public int debExpFlg;
		public int debSklExpFlg;
		public int debBtlFlg;
		public int debGldNum;
		public int debComIdx;
		public int debRituMax;
		public int debItemMax;
		public int debIdxSta;
		////////////////////////@126	
		public int player_walk_end_flg;		///＜＜5-1-1/＞＞
		public short eveChrCnt;					///＜＜4-9-1＞＞
		public short pshChr;
		public short scr_btl_field;		///＜＜4-10-1＞＞
		public short btl_back_img_no;		///＜＜10-2-6＞＞
		public short gousei_kekka_item;
		public short gousei_kingaku;
		public sbyte keep_data_chk_start;
		/// <summary>
		/// Battle counters in this area use int, short and sbyte. Values are copied between them
		/// with casts, and a narrowing cast silently wraps an out-of-range value.
		/// </summary>
		public int btl_pha;		///＜＜4-10-1＞＞
		public int ret_btl_pha_idx;
		public int btl_get_exp;
		public int btl_get_gold;
		public int btl_get_exp_bonus;
		public int btl_get_gold_bonus;
		public int btl_effect;		///＜＜28-16-2＞＞
		public int skillIdxSta;
		public int moji_time;
		public int dam_ani_time;	///＜＜28-25-3＞＞
		public int btl_damage_point;
		public int all_damage_point;	///＜＜28-18-1＞＞
		public int ref_dam_pt;
		public int keep_skl_no;
		public int btl_keep_sp;
		public short btl_get_skill_point;
		public short btl_get_skill_point_bonus;
		public short btl_get_jyukuren_point;
		public short keep_get_sp;
		public short btl_mst_max;		///＜＜4-10-2＞＞
		public short Attack_Target;
		public short keep_Target;	///＜＜28-18-3＞＞
		public short btl_chr_death;
		public short btl_ply_death;
		public short btl_act_stn_time;		///＜＜28-30-1＞＞
		public short other_flg;
		public short battle_efe_idx;
		public short loop_exp_point;
		public short rare_percentage_up;
		public short speak_tbl_idx;
		public short btl_all_trun;
		public short skl_combo_num;	///＜＜4-11-3＞＞
		public short skl_combo_draw_num_max;
		public short skl_combo_draw_num;
		public short skl_combo_draw_num_sub;
		public short act_chr_idx;
		public short takara_spd;	///＜＜4-12-1＞＞
		public short takara_item_idx;
		public short chizu_item_no;
		public short dam_req_idx_max;	///＜＜11-0-1＞＞
		public short tag_set_idx_max;
		public short snd_set_idx_max;
		public short stan_chk_dam_idx;		///＜＜16-8-9＞＞		///＜＜28-18-5＞＞
		public short circle_add_ang;		///＜＜23-6＞＞
		public short efe_chk_cnt;		///＜＜24-137＞＞
		public short keep_burst_skl;		///＜＜27-55＞＞
		public short emy_bg_gauge_num;		///＜＜28-2-2＞＞
		public short btl_short_cut_num;
		/// <summary>
		/// This group of sbyte timers each holds at most 127. A countdown that keeps decrementing
		/// past -128 in an unchecked context wraps to 127.
		/// </summary>
		public sbyte btlaniTime;	///＜＜4-10-3＞＞
		public sbyte btlaniTime2;
		public sbyte btlemyTime;
		public sbyte startbtlaniTime;
		public sbyte btldeathTime;	///＜＜68＞＞
		public sbyte result_wait;
		public sbyte get_item_wait;		///＜＜28-29-0＞＞
		public sbyte win_ani_wait;
		public sbyte com_ani_wait;
		public sbyte sys_win_tim;
		public sbyte atk_btl_wait;		///＜＜4-11-1＞＞
		public sbyte end_efe_time;
		public sbyte forward_cnt;		///＜＜4-11-4＞＞
		public sbyte back_cnt;
		public sbyte get_item_cnt;
		public sbyte area_check;
		public sbyte keep_ev_no;
		public sbyte keep_ev_chr;
		public sbyte result_phase;		///＜＜4-13-1＞＞
		public sbyte ran_move_tag_tbl_idx;
		public sbyte ran_move_mode;		///＜＜25＞＞
		public sbyte btl_move_wait;		///＜＜28-25-2＞＞
		public sbyte dam_draw_position;
		public sbyte double_atk_death_time;		///＜＜66＞＞
		public sbyte reflect_cnt;		///＜＜26-32＞＞
		public sbyte reflect_cnt_keep;		///＜＜28-18-6＞＞
		public sbyte mov_chk_cnt;
		public sbyte get_exp_late;		///＜＜28-28-1＞＞
		public sbyte get_gold_late;
		public sbyte damage_wait;
		public sbyte keep_bgm_no;
		public sbyte bcombo_num_max	;
		public sbyte bcombo_num_idx	;
		public sbyte rand_inori_no;		///＜＜28-28-3＞＞
		public sbyte stan_hit_num	;		///＜＜5-2-3＞＞
		public sbyte takara_num	;		///＜＜28-28-8＞＞
		public sbyte kibako_idx;		///＜＜28-28-9＞＞
		public sbyte keep_mon_num	;
		public sbyte keep_mon_idx	;
		public sbyte chr_def_flg	;
		public sbyte dam_req_num;		///＜＜28-33-2＞＞
		public sbyte dam_req_idx;
		public sbyte stan_skl_type;		///＜＜16-0-2＞＞
		public sbyte keep_atk_wait;
		public sbyte keep_snd_wait;
		public sbyte keep_act_chr_idx;		///＜＜26-86＞＞
		public sbyte keep_tuigeki_idx;		///＜＜27-24-0＞＞
		public sbyte pt_mov_idx;		///＜＜28-13-1＞＞
		public sbyte top_tag_idx;		///＜＜28-15-4＞＞
		public sbyte accele_wait;
		public sbyte act_wait;		///＜＜66＞＞
		public sbyte ane_btl_ani_cnt;
		public sbyte atc_end_idx;		///＜＜67＞＞
		public sbyte chr_kill_cnt;
		public sbyte nor_atk_hit_chk;
		public sbyte aven_flg;	///＜＜75-172-3＞＞
		/// <summary>
		/// The long run of bool flags that begins here all start false. Each one is independent
		/// storage that nothing here resets.
		/// </summary>
		public bool attack_hit_flg;		///＜＜4-10-4＞＞
		public bool btl_end_flg	;		///＜＜4-11-2＞＞
		public bool back_draw;
		public bool ncall_flg	;
		public bool effect_draw_end;	///＜＜4-15-2＞＞
		public bool btl_menu_flg;		///＜＜4-16-3＞＞
		public bool btl_esc_flg;
		public bool draw_dam_num_chk;		///＜＜28-36-2＞＞
		public bool battle_flg;		///＜＜4-25-1＞＞
		public bool jskl_set_flg;
		public bool btl_auto_flg;		///＜＜4-25-2＞＞
		public bool battle_end_flg;
		public bool btl_auto_chg_flg;		///＜＜4-25-3＞＞
		public bool chr_move_flg;		///＜＜4-25-4＞＞
		public bool flash_req_flg;		///＜＜18-4＞＞
		public bool btl_ranaway_flg;
		public bool btl_auto_flg_chg_chk_flg;		///＜＜27-64-1＞＞
		public bool result_start_flg;		///＜＜27-84-1＞＞
		public bool kaiwa_flg;		///＜＜28-15-3＞＞
		public bool inferno_flg;		///＜＜28-13-3＞＞
		public bool esc_win_flg;		///＜＜28-17-2＞＞
		public bool death_set_flg;		///＜＜28-23-3＞＞
		public bool kakure_end_flg;		///＜＜28-23-5＞＞
		public bool mahi_sleep_flg;		///＜＜28-24-1＞＞
		public bool sensei_flg;		///＜＜28-25-1＞＞
		public bool fuiuchi_flg;		///＜＜28-26-1＞＞
		public bool dam_limit_flg;		///＜＜28-27-2＞＞
		public bool kabau_flg;		///＜＜28-28-4＞＞
		public bool dam_ref_flg;		///＜＜28-28-5＞＞
		public bool atk_auto_flg;		///＜＜28-28-6＞＞
		public bool heel_flg;		///＜＜28-28-7＞＞
		public bool kakuri_chk_flg;		///＜＜28-28-10＞＞
		public bool ran_dam_flg;		///＜＜28-28-11＞＞
		public bool nor_atk_heel_flg;		///＜＜28-30-2＞＞
		public bool tag_set_flg;		///＜＜28-31-1＞＞
		public bool win_ret_ani_flg;		///＜＜28-32-8＞＞	///＜＜28-35-2＞＞
		public bool nakama_kougeki_flg;		///＜＜28-36-1＞＞
		public bool zako_boss_flg;		///＜＜28-36-4＞＞
		public bool btl_result_flg;
		public bool res_bonus_end_flg;		///＜＜28-37-1＞＞
		public bool fa_tuika_dam_flg;		///＜＜29-3-1＞＞
		public bool act_chr_flg;		///＜＜29-4-1＞＞
		public bool bcombo_ply_flg	;		///＜＜29-11-1＞＞
		public bool hoshoku_flg	;		///＜＜31-4-1＞＞
		public bool semi_auto_flg;		///＜＜33-5-2＞＞
		public bool repeat_flg;		///＜＜39-24-1＞＞
		public bool repeat_end_flg;
		public bool she_hit_flg	;		///＜＜41-49-2＞＞
		public bool she_miss_flg	;		///＜＜41-49-3＞＞
		public bool jyogai_flg;		///＜＜41-55-6＞＞
		public bool zenmetu_flg	;		///＜＜43-69-1＞＞
		public bool skl_combo_num_flg;	///＜＜75-550-3＞＞
		public bool konran_tag_chg_flg;
		public bool kibako_set_flg;
		public bool kibako_open_flg;
		public bool all_escape_flg;
		public bool btl_exp_up_flg;
		public bool btl_gold_up_flg;
		public bool atk_hit_draw_flg;
		public bool ane_dam_snd_flg;
		public bool ev_atk_flg;
		public bool non_death_flg;
		public bool non_mov_flg;
		public bool therion_hit_flg;
		public bool auto_kinshi_flg;
		public bool shuffle_flg;
		public bool subsuteyu_flg;	///＜＜75-464-71＞＞
		public bool atk_tuigeki_flg;
		public bool skl_hatudou_miss_flg;
		public bool red_msg_flg;	///＜＜75-516-2＞＞
		public bool half_dam_hit_flg;		///＜＜106-13-1＞＞
		public bool rand_dam_req_flg;	///＜＜106-84-1＞＞
		public sbyte steal_msg_idx;	///＜＜106-89-2＞＞
		public bool steal_msg_flg;
		/// <summary>
		/// btl_total_dam is long, while btl_damage_point and all_damage_point are int. Adding an
		/// int to this field widens the int first, so the sum only overflows beyond 2^63 - 1.
		/// </summary>
		public long btl_total_dam;
		public int btl_moji_flg;		///＜＜110-101-71＞＞
		public int btl_com_dat;	///＜＜110-136-1＞＞
		public short use_zoku_max;		///＜＜110-163-1＞＞
		public short btl_emy_max;
		public short btl_chr_max;
		public int ev_req_dam_tbl_num;
		/// <summary>
		/// btl_msg_log_tbl and btl_msg_log_tbl2 are single strings, not arrays, and they start as
		/// null.
		/// </summary>
		public string btl_msg_log_tbl;	///＜＜111-169-1＞＞
		public string btl_msg_log_tbl2;
		public short btl_msg_log_time;
		public short btl_msg_log_time2;
		public bool btl_skl_msg_flg;		///＜＜143-10-1＞＞

		public int	move_chr_cnt;
		public int	move_act_flg;
		public int	move_lop_chr;
		public int	move_aft_eve;
		public int	npc_eve_req;
		public int	draw_chr_line;	///＜＜35-27-1＞＞
		public int	cptDrw;

		////////////////////////@31
		///***メニュー制御***
		public short msgFlg;
		/// <summary>
		/// The sel-prefixed menu fields are ints starting at zero, separate from the short
		/// selCurPos, selPos and related fields declared later.
		/// </summary>
		public int selMnu;		///＜＜19＞＞
		public int selItm;
		public int selUse;
		public int selSys;
		public int selAsk;
		public int selBtl;
		public int selBtlBk;
		public int selEqu;		///＜＜29-7-1＞＞
		public int selOdr;
		public int selSubMnu;		///＜＜36-3-1＞＞	///＜＜75-804-6＞＞
		public int selGrp;		///＜＜37-10-1＞＞
		public int selJyu;		///＜＜39-3-1＞＞
		public int selTyp;		///＜＜39-7-1＞＞
		public int selErr;		///＜＜39-31-1＞＞

		public sbyte opt_ver_draw_flg;		///＜＜42-52-1＞＞	///＜＜75-979-4＞＞
		public sbyte sub_menu_flg;		///＜＜48-43-1＞＞
		/// <summary>
		/// Map coordinate pairs such as map_ply_x and map_ply_y are short. Assigning one from an
		/// int coordinate like ply_old_x needs a cast.
		/// </summary>
		public short map_ply_x;		///＜＜50-51-1＞＞
		public short map_ply_y;
		public short map_ship_x;
		public short map_ship_y;
		public short map_airship_x;
		public short map_airship_y;		///＜＜50-51-2＞＞
		public short otakara_x;
		public short otakara_y;
		public sbyte map_jump_flg;
		public sbyte title_jump;		///＜＜50-51-3＞＞
		public sbyte btl_jump;
		public sbyte menu_act_time;
		public sbyte hikitugi_jump;
		public sbyte zukan_jump_flg;
		public sbyte circle_size;
		public sbyte kakin_jump_flg;	///＜＜62-31-1＞＞
		public sbyte kakin_end_wait;
		public int keep_dm_point;	///＜＜64-34-1＞＞
		public short bup_active_num;		///＜＜68-18-1＞＞
		public sbyte face_type;		///＜＜72-4-1＞＞	///＜＜75-1015-4＞＞
		public sbyte mouse_type;		///＜＜72-4-2＞＞
		///＜*****************************************
		///＜@: アイテム用
		///＜*****************************************
		public int tboxIdx;		///＜＜75-310-5＞＞
		public int itemIdx;
		public int itemIdxSta;
		public sbyte item_csr_mode;		///＜＜75-481-5＞＞	///＜＜75-481-7＞＞
		public sbyte img_lod_cnt;		///＜＜75-482-6＞＞

		public int itemIdxKeep;	///＜＜75-570-3＞＞
		public int itemIdxKeep2;
		public int itemIdxKeep3;
		public int itemIdxStaKeep;
		public int itemIdxStaKeep2;
		public sbyte item_use_mode;	///＜＜75-570-4＞＞
		public sbyte use_item_time;	///＜＜75-570-27＞＞
		public short use_item_num;
		public short use_item_chr;
		public sbyte item_show_mode;	///＜＜75-570-29＞＞
		
		/// <summary>
		/// Declared as sbyte, so it can hold at most 127.
		/// </summary>
		public sbyte player_max;	///＜＜75-771-11＞＞
		
		public short selCurPos;	///＜＜75-782-1＞＞
		public short selCurSubPos;
		public short selPos;
		public short selSubPos;
		public int eve_chr_num;	///＜＜75-864-1＞＞		///＜＜75-865-1＞＞
		public short air_ship_ofy;	///＜＜75-864-4＞＞
		public sbyte air_ship_addy;
		public sbyte movKey;	///＜＜75-864-10＞＞

		public sbyte magTrg;		///＜＜75-888-2＞＞
		
		public sbyte iniMesFlg;		///＜＜75-941-72＞＞
		
		public int ply_atr_now_eve;		///＜＜75-1006-1＞＞
		public bool ply_atr_now_eve_set_flg;	///＜＜75-1024-4＞＞
		
		public bool sbar_u_on;
		public bool sbar_d_on;
		public bool yuka_dam_wait;
		
		public bool ply_make_end_flg;
		
		/// <summary>
		/// cur_col and last_cur_col are plain ints, and nothing ties their values to each other.
		/// </summary>
		public int cur_col;		///＜＜75-1406-2＞＞
		public int last_cur_col;
		public sbyte kaiwa_sel_flg;		///＜＜75-1408-1＞＞
		public int kaiwa_time;
		public short kaiwa_time_add;		///＜＜114-71-71＞＞
		
		///＜*****************************************
		///@:menuClass用	///＜＜75-2891-13＞＞
		///＜*****************************************
		public sbyte show_stat_sel;
		public sbyte show_chr;
		public sbyte show_skill_flg;		///＜＜75-2891-20＞＞
		public sbyte show_hissatu_flg;
		public sbyte show_chr_sel;
		public sbyte show_equ_sel;
		public sbyte show_quest;		///＜＜75-2891-21＞＞
		public sbyte show_item_sel;		///＜＜75-2891-23＞＞
		public sbyte show_quest_sel;
		public sbyte item_chg_flg;		///＜＜75-2891-35＞＞
		public short item_chg_sel;

		public sbyte name_win_idx;
		public sbyte name_win_cod;		///＜＜75-2891-33＞＞
		
		///＜*****************************************
		///	＞新マップ用
		///＜*****************************************
		public int worp_chr_idx;		///＜＜75-3052-1＞＞
		public int worp_chr_cnt;
		public int worp_hit_idx;
		public sbyte worp_snd_flg;		///＜＜75-3075-1＞＞
		
		public int mst_chr_idx;		///＜＜75-3078-1＞＞
		public int mst_chr_cnt;
		
		public int obj_chr_idx;		///＜＜75-3078-2＞＞
		public int obj_chr_cnt;
		
		public sbyte map_half_poly_flg;		///＜＜75-3083-1＞＞
		public int map_half_poly_col;
		
		public short hitX;		///＜＜75-3084-1＞＞
		public short hitY;
		
		public int item_chk_cnt;		///＜＜75-3086-66＞＞
		
		///＜＜112-191-1＞＞
		public int view_x;
		public int view_y;
		public int view_object_x;
		public int view_object_y;
		public int view_spd;
		
		public short map_name_x;		///＜＜112-191-3＞＞
		public short map_name_y;
		public int map_disp_col;
		public short map_disp_col_time;
		
		public short map_name_pos_x;
		public short map_name_pos_x2;
		
		public int map_name_idx;
		
		public sbyte map_name_pha;		///＜＜112-191-4＞＞
		public sbyte map_name_cnt;
		public sbyte map_name_cancel;
		
		public sbyte scr_item_idx_tbl_idx;
		
		/// <summary>
		/// makFlgCnt is short, while the other mak-prefixed counters below are int. Summing them
		/// together is done in int.
		/// </summary>
		public short makFlgCnt;		///＜＜112-194-20＞＞
		
		public int makWorpCnt;		///＜＜112-194-23＞＞
		public int makMstCnt;
		public int makObjCnt;
		public int makMedalCnt;
		
		public int chkChrHit;		///＜＜112-263-13＞＞
		public int makParCnt;
		///＜＜112-269-6＞＞
		public bool chrMakChk;
		public bool mov_next_chk  	;
		public bool mov_next_flg  	;
		public int set_par_flg;
		
		/// <summary>
		/// chr_mov_dis is short and chr_mov_idx is int, while the other chr_mov_ fields are sbyte.
		/// Assigning across these types needs casts.
		/// </summary>
		public sbyte chr_mov_flg;		///＜＜112-279-6＞＞
		public sbyte chr_mov_num;
		public sbyte chr_mov_cod;
		public sbyte chr_mov_ply;
		public sbyte chr_mov_spd;
		public short chr_mov_dis;
		public int chr_mov_idx;
		
		public bool q_save_flg;		///＜＜127-131-5＞＞
		////////////////////////@130		
		public short q_active;	///＜＜130-117-1＞＞

		////////////////////////@131		
		public short mem_scr_btl_field;	///＜＜130-117-1＞＞	///＜＜131-261-1＞＞
		public sbyte btl_retry_flg;	///＜＜110-117-1＞＞
		
		/// <summary>
		/// The scr_msg_ fields are int. The similarly named sbyte fields scr_keep_msg_idx and
		/// scr_keep_msg_idx2 have a much smaller range, so copying an int index into them truncates
		/// it.
		/// </summary>
		public int scr_idx;
		public int scr_idxw;
		public int scr_msg_idx;
		public int scr_msg_idx_mem;
		public int scr_msg_line;
		public int scr_msg_wait_cnt;
		public int scr_msg_wait;
		public int old_scr_msg_wait;
		public int scr_msg_spd;
		public int scr_msg_x;
		public int scr_msg_y;			///＜＜110-185-70/＞＞
		
		///＜⊂外部変数＞
		public string keep_scr_name;
		
		///＜＜110-185-72＞＞
		public sbyte scr_keep_msg_idx;
		public sbyte scr_keep_msg_idx2;
		public int ret_cnt;
		public short uin_cnt;
		public short uin_cnt_max;
		public short uin_sindo;
		public short sel_idx;
		
		///＜＜110-185-73＞＞
		public short cur_msg_len;
		public int scr_now_chk_msg;
		public int can_idx;
		public int sel_cnt;
		
		///＜＜130-154-41＞＞
		public int rnd_line_sta;		///＜＜130-155-31＞＞
		public int rnd_line_end;
		///＜＜131-162-2＞＞
		public int rnd_idx;
		
		///＜＜110-185-81＞＞
		public int mes_flg_cnt;
		public int mes_flg_bit;
		public int mes_hen_cnt;
		public int mes_hen_bit;
		public int mes_worp_flg;		///＜＜110-185-82＞＞
		public sbyte mes_vib_flg;		///＜＜110-185-81＞＞
		public sbyte mes_gold_flg;
		public sbyte mes_medal_flg;
		public short scr_snd_req_flg;
		public short scr_bgm_req_flg;		///＜＜131-224-3＞＞
		public int msg_null_flg;
		
		///＜＜110-185-83＞＞
		public int item_set_flg;
		public int item_clr_flg;
		public int tefe_set_flg;
		public int top_msg_set_flg;
		public int item_set_cnt;		///＜＜131-296-3＞＞
		public int item_clr_cnt;
		public int tefe_set_cnt;
		public int top_msg_set_cnt;
		///＜＜130-155-33＞＞	///＜＜131-162-4＞＞
		public sbyte tefe_lock_cnt;
		public sbyte yad_plate_flg;
		///＜＜112-191-22＞＞
		public sbyte top_msg_tbl_cnt;
		public sbyte top_msg_flg;
		public sbyte top_msg_id;
		
		///＜＜112-198-72＞＞
		public int str_num_idx;
		public int str_num_dec;
		public int str_num_car;
		
		/// <summary>
		/// This char field starts as '\0', the default value of char.
		/// </summary>
		public char str_end_cod;
		public sbyte msg_jmp_flg;		///＜＜110-185-71＞＞
		public int msg_jmp_lavel;
		public int msg_jmp_map;
		public int msg_jmp_x;		///＜＜110-185-72＞＞
		public int msg_jmp_y;
		public int msg_jmp_muki;
		/// <summary>
		/// msg_cmd_str and get_cmd are separate strings that both start as null.
		/// </summary>
		public string msg_cmd_str;
		public int msg_num_cnt;		///＜＜110-185-73＞＞
		public int msg_if_jmp_cnt;
		public int msg_if_jyoken;
		public int map_msg_eve;
		public int scr_msg_cnt_max;	///＜＜110-185-74＞＞
		public int scr_msg_put_cnt;
		public int scr_msg_cnt_add;
		public int scr_msg_disp_up_flg;
		
		public sbyte scr_msg_up_flg;		///＜＜110-185-75＞＞
		public sbyte scr_msg_win_put_flg;
		public sbyte scr_msg_shop_msg_flg;
		public sbyte mes_clear_save_flg;		///＜＜114-83-1＞＞
		
		public int get_w;		///＜＜110-185-76＞＞
		public int get_w2;
		public int get_lidx;
		public string get_cmd;
		public int get_dat;
		
		/// <summary>
		/// Declared as int and starting at zero.
		/// </summary>
		public int eat_keep_max;		///＜＜110-185-81＞＞
		
		public int item_col_idx;		///＜＜110-185-91＞＞
		public int item_col_idx2;		///＜＜131-3845-4＞＞
		
		public sbyte shop_mode;		///＜＜110-185-101＞＞
		
		public sbyte shop_sel_flg;		///＜＜110-185-102＞＞	///＜＜131-526-3＞＞
		public sbyte shop_sel_wait;		///＜＜130-155-31＞＞
		
		public sbyte shop_jump_flg;		///＜＜130-155-32＞＞
		
		///＜＜110-185-111＞＞
		public int menu_csr;
		public int menu_idx_start;
		public short mnuMax;
		public bool non_chr_mode_flg;
		public sbyte scr_unprotect_flg;		///＜＜110-185-200＞＞
		
		public sbyte map_stop_err_flg;		///＜＜131-292-2＞＞
		public short map_stop_err_sizex;
		public short map_stop_err_ofx;
		
		public short sys_sc_flg;		///＜＜132-24-1＞＞
		
		public short emy_draw_add_cnt;		///＜＜66＞＞	///＜＜160-2-1＞＞
		public short btl_emy_efe_idx;		///＜＜66＞＞	///＜＜160-2-2＞＞
		
		public short map_write_ofx;		///＜＜131-166-4＞＞
		public short map_write_ofy;
		public short map_offset_x;		///＜＜131-166-5＞＞
		public short map_offset_y;
		
		public short btl_tut_flg;		///＜＜131-174-1＞＞
		
		/// <summary>
		/// The turn_ fields are short, while sp_win_flg is sbyte.
		/// </summary>
		public short command_ini_wait_time;		///＜＜131-189-21＞＞
		public short turn_command_pha;		///＜＜131-189-22＞＞
		public short turn_command_idx;		///＜＜131-189-23＞＞
		public short turn_stat_chk_cnt;		///＜＜131-189-24＞＞
		public short turn_command_ret_flg;		///＜＜131-189-25＞＞
		public short turn_end_flg;		///＜＜131-189-26＞＞
		public sbyte sp_win_flg;		///＜＜131-189-27＞＞
		
		///＜＜131-224-3＞＞
		public short ply_next_pos_wait;
		public short ply_next_pos_x;
		public short ply_next_pos_y;
		public short ply_next_pos_disp_x;
		public short ply_next_pos_disp_y;
		public short ply_next_talk_id;
	
		///＜＜131-224-4＞＞
		public int ply_old_x;
		public int ply_old_y;
		
		public sbyte title_menu_end_flg;		///＜＜131-421-4＞＞
		///＜＜131-421-5＞＞
		public sbyte scr_select_wait;
		public sbyte touch_area_wait;
		public sbyte pad_area_wait;	///＜＜131-421-5＞＞	///＜＜133-384-4＞＞
		public sbyte pad_chg_wait;
		
		/// <summary>
		/// kp_mjoy is another long field, independent of all the joy and key fields above.
		/// </summary>
		public long kp_mjoy;
	
		public bool naname_idou_flg;	///＜＜132-24-9＞＞
		
		/// <summary>
		/// The only float field. A float has a 24-bit significand, so once its value passes
		/// 16777216, adding 1 no longer changes it.
		/// </summary>
		public float   time_f;		///＜＜131-5412-5＞＞
		
		public short btl_shouhi_agp_num;		///＜＜131-578-2＞＞
		
		///＜＜144-172-3＞＞
		public short q_selAsk;
		public short q_active2;
		
		public bool fukkatu_flg;		///＜＜150-8-1＞＞
		
		public int now_item_list_draw_mode;	///＜＜150-35-2＞＞
		
		public sbyte img_gray_down_flg;	///＜＜150-35-4＞＞
		
		public sbyte  sys_key_req_non_flg;	///＜＜160-4-8＞＞
		public bool img_pup_face_pt_del_flg;		///＜＜160-7-3＞＞
		
		/// <summary>
		/// reset_cnt and key_area_set_wait are short, so in an unchecked context counting past
		/// 32767 wraps to negative values.
		/// </summary>
		public short reset_cnt;		///＜＜175-105-1＞＞
		///＜＜175-105-2＞＞
		public short key_area_set_wait;
		
	
	}

}
