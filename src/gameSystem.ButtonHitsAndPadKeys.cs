/*
 * Turns on-screen button records, iCade button events and keyboard keys into joy bitmasks and
 * menu-cursor state held in GameLib. Each used row of sys_button_key (column KEY_DIR_MOVE not -1)
 * holds a hit rectangle in columns 0..3, a base rectangle in 4..7, a tag in KEY_DIR_0, a bit
 * position in column 11 and a countdown in column 14. sys_key_chk widens these rectangles through
 * sys_key_resize before hit-testing a touch point, and sys_key_time_chk frees rows whose countdown
 * runs out. iCade presses enter through icade_setState, which keeps held flags and cursor deltas,
 * while save slots 102..108 assign buttons to rows of icade_joy_tbl. icade_joy_data_work_set must
 * be rerun after those slots change so that icade_joy_data_get and the action helpers read the
 * current mapping.
 */
using UnityEngine;

//-----------------------------------------------------------------------
// game public system
//-----------------------------------------------------------------------
public partial class gameSystem
{
	//-----------------------------------------------------------------------
	// ベクターの近い場所を探す
	//-----------------------------------------------------------------------
	private int chk_dim_near_idx(int idx)
	{
		// Returns the row whose grid key comes next after the key of row idx, or -1 if there is
		// none. The key is (y/4)*SYS_KEY_BUTTON_MOVE_END + x/4 from the hit rectangle origin, so
		// rows are ordered by 4-pixel row, then 4-pixel column; for example x=37, y=10 gives cell
		// column 9 in cell row 2. Only used rows whose column 11 is 10 or 13..43 are candidates.
		int i;
		// Starts above any real key so the first candidate is taken; the strict less-than keeps
		// the lower row index when two rows share a key.
		int near = 9999999;
		int check_idx;
		int	mx, my;
		mx = my = 0;
		check_idx = -1;
		// With idx -1 the key stays -1, so the search returns the candidate with the lowest
		// nonnegative key.
		if(idx!=-1){
			mx = (int)sys_button_key[idx, 0] / 4;
		 	my = (int)sys_button_key[idx, 1] / 4;
			// From here idx is the key to beat, not a row index.
			idx = (int)my * SYS_KEY_BUTTON_MOVE_END + mx;
		}
		for(i=0;i<KEY_ALL_WORK_IDX;i++){
			if(sys_button_key[i, KEY_DIR_MOVE] != -1 ){
				// The listed values fall through to the key check; any other value in column 11
				// skips the row.
				switch((int)sys_button_key[i, 11]){
					case 10 :		break;
					case 13 :		break;
					case 14 :		break;
					case 15 :		break;
					case 16 :		break;
					case 17 :		break;
					case 18 :		break;
					case 19 :		break;
					case 20 :		break;
					case 21 :		break;
					case 22 :		break;
					case 23 :		break;
					case 24 :		break;
					case 25 :		break;
					case 26 :		break;
					case 27 :		break;
					case 28 :		break;
					case 29 :		break;
					case 30 :		break;
					case 31 :		break;
					case 32 :		break;
					case 33 :		break;
					case 34 :		break;
					case 35 :		break;
					case 36 :		break;
					case 37 :		break;
					case 38 :		break;
					case 39 :		break;
					case 40 :		break;
					case 41 :		break;
					case 42 :		break;
					case 43 :		break;
					default:		continue;
				}
				mx = (int)sys_button_key[i, 0] / 4;
			 	my = (int)sys_button_key[i, 1] / 4;
				var new_idx = (int)my * SYS_KEY_BUTTON_MOVE_END + mx;
				// Strictly greater excludes row idx itself and any row in the same 4-pixel cell.
				if(new_idx < near && new_idx > idx) {
					near = new_idx;
					check_idx = i;
				}
			}
		}
		return check_idx;
	}

	//-----------------------------------------------------------------------
	// 表示座標のリサイズ
	//-----------------------------------------------------------------------
	private void sys_key_resize()
	{
		// Rebuilds every used row's hit rectangle from its base rectangle, then grows it by up to
		// KEY_DIR_2 pixels per side without overlapping other rows. Because sys_key_chk calls this
		// on every touch, growth never accumulates across calls.
		int j, i, w;
		// 表示値ラベルの座標に移動
		for(i=0;i<KEY_ALL_WORK_IDX;i++){
			var ds = (int)sys_button_key[i, KEY_DIR_MOVE];
			if(ds != -1){
				// Columns 4..7 are copied into 0..3 so each call starts from the base layout.
				sys_button_key[i, 0] = sys_button_key[i, 4];
				sys_button_key[i, 1] = sys_button_key[i, 5];
				sys_button_key[i, 2] = sys_button_key[i, 6];
				sys_button_key[i, 3] = sys_button_key[i, 7];
			}
		}
		// Each pass tries one pixel on each side, so growth is spread across the sides; within a
		// pass, rows earlier in the table claim a contested pixel first.
		for(w=0;w<KEY_DIR_2;w++){
			for(i=0;i<KEY_ALL_WORK_IDX;i++){
				var ds = (int)sys_button_key[i, KEY_DIR_MOVE];
				//空白セルはスルー
				if(ds != -1){
					// Each direction re-reads columns 0..3, so a side accepted earlier in this
					// pass is kept while the next is tested. Example: x=10, w=20 tested left gives
					// x1=9, x2=30; with no hit the row becomes x=9, w=21.
					for(j=0;j<4;j++){
						var x1 = (int)sys_button_key[i, 0];
						var y1 = (int)sys_button_key[i, 1];
						var x2 = (int)sys_button_key[i, 0] + (int)sys_button_key[i, 2];
						var y2 = (int)sys_button_key[i, 1] + (int)sys_button_key[i, 3];
						bool hit = false;
						switch(j){		// 方向毎
							case 0 : x1--; break;
							case 1 : y1--; break;
							case 2 : x2++; break;
							case 3 : y2++; break;
						}
						for(int k=0; k<KEY_ALL_WORK_IDX; k++){
							int pos_key;	// 位置の一致をチェック
							int push_key;	// 同じセルの一致をチェック
							pos_key  = (int)sys_button_key[k, KEY_DIR_MOVE];
							push_key = (int)sys_button_key[k, KEY_DIR_0];
							// Rows whose KEY_DIR_0 column is 5 never block growth, so other
							// buttons may spread over them.
							if(pos_key != -1 && i != k && push_key != 5){
								// 空白セルはスルー

								var x12 = (int)sys_button_key[k, 0];
								var y12 = (int)sys_button_key[k, 1];
								var x22 = (int)sys_button_key[k, 0] + (int)sys_button_key[k, 2];
								var y22 = (int)sys_button_key[k, 1] + (int)sys_button_key[k, 3];
								//同位置チェック
								if(x1 < x22 && x2 > x12 && y1 < y22 && y2 > y12){
									// Reached only on a real overlap: strict comparisons mean
									// rectangles that merely share an edge do not collide, so two
									// rows can grow until they touch. A row whose base rectangle
									// already overlaps another cannot grow in any direction.
									hit = true;
									break;
								}
							}
						}
						if(!hit){
							sys_button_key[i, 0] = x1;		// X座標
							sys_button_key[i, 1] = y1;		// Y座標
							sys_button_key[i, 2] = x2 - x1;	// 横幅
							sys_button_key[i, 3] = y2 - y1;	// 縦幅
						}
					}
				}
			}
		}
	}

	//-----------------------------------------------------------------------
	// キーチェック
	//-----------------------------------------------------------------------
	private void sys_key_chk(int x, int y, int action)
	{
		// Handles a touch at (x, y) for action 1, 2 or 3 and ignores every other action. For
		// actions 1 and 3 each used row whose hit rectangle contains the point can move the cursor
		// and set its joy bit; action 2 runs the same scan without changing state.
		int k;
		// Counts rows that have added bits to f.joy during this call.
		int chk_buf = 0;
		GameLib f = gameLibWork;
		switch(action)
		{
			case 1 :
			case 2 :
			case 3 :
				break;
			default:
				return;
		}
		sys_key_resize();
		// キーチェック
		for(k=0;k<KEY_ALL_WORK_IDX;k++){							// キー登録数分ループ

			var dp = (int)sys_button_key[k, KEY_DIR_MOVE];
			if(dp != -1){												// sys_button_key[x][12]が-1以外

				// The rectangle is half-open, so x equal to left plus width falls outside.
				if(x>=sys_button_key[k, 0] && x<(sys_button_key[k, 0]+sys_button_key[k, 2]) && y>=sys_button_key[k, 1] && y<(sys_button_key[k, 1]+sys_button_key[k, 3])){
					if(action == 1 || action == 3){
						if(sys_button_key[k, KEY_DIR_0] == 1){
							// Rows tagged 1 move the cursor to the value in their KEY_DIR_MOVE
							// column.
							f.selNum = f._selNum = (int)dp;
						}

						// Once a bit has been pushed to joy in this call, a row tagged 5 ends the
						// scan before its own bit or any later row is applied.
						if(chk_buf > 0 && sys_button_key[k, KEY_DIR_0] == 5){
							break;
						}

						if(icade_not_flip_flg == 0){
							// The bit position comes from column 11; the shift is done on a long
							// so each value below 64 gives a distinct bit.
							long push = 1L << (int)sys_button_key[k, 11];

							// Bits reach joy and joyAdd only while icade_btn_on_cnt is positive,
							// trigger bits are set only on action 1, and icade_joy_mem records the
							// bit either way.
							if(icade_btn_on_cnt > 0){
								f.joy |= push;
								f.joyAdd |= push;
								if(action == 1) {
									f.joyTrg |= push;
									f.joyAddTrg |= push;
								}
								chk_buf++;
							}
							icade_joy_mem |= push;
						}
					}
				}
			}
		}
	}

	//-----------------------------------------------------------------------
	// タイムチェック
	//-----------------------------------------------------------------------
	private void sys_key_time_chk()
	{
		// Counts down column 14 of each used row once per call and frees the row when the count
		// reaches zero or below; a row set to 3 survives two calls and is freed on the third.
		for(int k=0;k<KEY_ALL_WORK_IDX;k++){
			var dp = (int)sys_button_key[k, KEY_DIR_MOVE];
			if(dp != -1){
				if(--sys_button_key[k, 14] <= 0){
					sys_button_key[k, KEY_DIR_MOVE] = -1;
				}
			}
		}
	}

	//-----------------------------------------------------------------------
	// キー配置のリクエスト
	//-----------------------------------------------------------------------
	private void sys_key_req_num_tag(int num, int tag)
	{
		// Tag 0 only stores num and tag, leaving dim_key_flg and tag_typ_flg as they were.
		if(tag != 0)
		{
			int  t_pos1 = (int)tag;
			switch(t_pos1)
			{
				case 1 :
					dim_key_flg = 1;
					break;
			}
			// Only the low five bits of the tag select the flag bit, so tags 1 and 33 both set bit
			// 1.
			tag_typ_flg |= 1 << (int)(tag & 31);	// タグの種類
		}
		sys_key_req_num = num;
		sys_key_req_tag = tag;
	}

	//-----------------------------------------------------------------------
	// icade初期化もろもろ
	//-----------------------------------------------------------------------
	private void icade_btn_data_init()
	{
		int		i;
		GameLib	f = gameLibWork;
		// Default button assignment for save slots 102..108; the -1 end marker is not copied.
		short[] data = {9, 11, 4, 8, 10, 5, 6, -1};

		for( i = 0; data[i] != -1; i++ ) {
			f.sys_save[102+i] = (sbyte)data[i];
		}
	}
		
	//-----------------------------------------------------------------------
	// icade初期化チェック
	//-----------------------------------------------------------------------
	private bool icade_btn_data_init_chk()
	{
		// Zero counts as unassigned; the defaults written by icade_btn_data_init are all nonzero,
		// so this returns false right after it.
		bool ret;
		int i;
		GameLib f = gameLibWork;
		
		ret = false;
		if( f.sys_save[102] == 0 ) {
			ret = true;
		}
		else{
			// A zero in any of slots 102..108 reports that initialisation is needed.
			for( i = 102; i <= 108; i++ ) {
				if( f.sys_save[i] == 0 ) {
					ret = true;
					break;
				}
			}
		}
		
		return ret;
	}
	
	//-----------------------------------------------------------------------
	// キー入力操作
	//-----------------------------------------------------------------------
	private void icade_key_ctrl() {
		check_dim_key_get();
		dim_key_move_ctrl();
	}

	/// <summary>
	/// Clears pending actions for buttons 0..KEY_DIR_MOVE-1; 0 means no action, which makes
	/// icase_joy_act_chk return 0 for action-checked buttons.
	/// </summary>
	private void icase_joy_act_clr()
	{
		for(var i=0; i<KEY_DIR_MOVE; i++){
			icade_joy_act[i] = 0;
		}
	}
	
	/// <summary>
	/// Maps a keyboard code to its table row and then to a button index before recording the
	/// action; codes absent from icade_key_code_tbl are ignored.
	/// </summary>
	private void xplay_btn_act_req(int keyCode, int type)
	{
		var check_idx = icade_key_code_tbl_idx_get(keyCode);
		if(check_idx != -1){
			var idx = icade_key_code_idx_get(check_idx);
			icase_joy_act_req_set(idx, type);
		}
	}
	
	/// <summary>
	/// Accepts only save slots 102..108 and records the action on the button number stored in that
	/// slot.
	/// </summary>
	private void icase_joy_act_req(int idx, int type)
	{
		if(idx >= 102 && idx <= 108 ){
			var push_idx = gameLibWork.sys_save[idx];
			icase_joy_act_req_set(push_idx, type);
		}
	}

	private void icase_joy_act_req_set(int idx, int type)
	{
		// Only buttons 4 and up whose action flag is nonzero accept actions; type is stored plus
		// one so 0 keeps meaning none, e.g. type 0 stores 1 and later selects column 0 of the joy
		// table row.
		if(idx >= 4 && idx < KEY_DIR_MOVE && (int)icade_joy_act_chk[idx] != 0 ){
			//アクション毎の状態値を設定
			icade_joy_act[ idx ] = (sbyte)(type+1);
		}
	}

	/// <summary>
	/// Looks up the joy table row assigned to button idx. Action-checked buttons return the column
	/// picked by their pending action (action 2 gives column 1) and 0 when none is pending; other
	/// buttons always return column 0.
	/// </summary>
	private long icase_joy_act_chk(int idx)
	{
		var ret = 0L;
		
		var r_idx = icade_joy_data_idx[idx];
		
		if( icade_joy_act_chk[ idx ] != 0 ){
			//アクション毎の状態値を取得
			var act = icade_joy_act[ idx ];
			if(act > 0){
				ret = icade_joy_tbl[r_idx][act - 1];
			}
		}else{
			ret = icade_joy_tbl[r_idx][ 0 ];
		}
		
		return ret;
	}

	//ボタンにジョイデータ値を割り当て
	private void icade_joy_data_work_set()
	{
		// Rebuilds the button-to-row tables from save slots 102..108. Buttons 0..3 keep rows 0..3
		// and are never action-checked; each button i from 4 up takes the first slot holding i,
		// uses row 4 plus the slot offset, and is action-checked only for slots 105..108 per
		// btn_chk. Example: sys_save[105] = 8 gives button 8 row 7 with checking on. Buttons found
		// in no slot keep their earlier entries.
		int i, j, k, idx;
		GameLib f = gameLibWork;
		sbyte[] btn_chk = new sbyte[]{ 0, 0, 0, 1, 1, 1, 1 };
		
		icade_joy_data_idx[0]	= 0;
		icade_joy_data_idx[1]	= 1;
		icade_joy_data_idx[2]	= 2;
		icade_joy_data_idx[3]	= 3;
		
		icade_joy_act_chk[0]	= 0;
		icade_joy_act_chk[1]	= 0;
		icade_joy_act_chk[2]	= 0;
		icade_joy_act_chk[3]	= 0;
		
		for(i = 4; i < KEY_DIR_MOVE; i++ ) {
			idx = -1;
			
			for(j = 102; j <= 108; j++ ) {
				if( f.sys_save[j] == i ) {
					idx = j;
					break;
				}
			}
			
			if( idx != -1 ) {
				k = idx - 102;
				icade_joy_data_idx[i]	= (sbyte)(4 + k);
				icade_joy_act_chk[i]	= (sbyte)btn_chk[k];
			}
		}
		
		// Pending actions are cleared so none recorded under the old mapping carries over.
		icase_joy_act_clr();
	}

	//-----------------------------------------------------------------------
	// icadeジョイデータ取得
	//-----------------------------------------------------------------------
	private long icade_joy_data_get(int btnNum) {
		// Combines the joy values of held buttons selected by btnNum. The escape and menu flags
		// are reset on every call, including the early return, so they reflect only the latest
		// lookup.
		long		ret = 0L;
		code_escape_on = code_menu_on = false;

		// 共通処理
		if( btnNum < 0 || icade_not_flip_flg != 0 ){
			return 0;
		}
		int num;
		long wbtn, result;
		// icadeのビットマスク作成
		if( btnNum >= KEY_DIR_MOVE ) {
			// 0xFFF covers buttons 0..11; a smaller btnNum selects one button, e.g. 3 gives mask
			// 8.
			wbtn = 0xFFF;
		}else{
			wbtn = 1 << btnNum;
		}
		for( num = 0; num < KEY_DIR_MOVE; num++ ) {
			if( ( wbtn & (1 << num) ) != 0 && icade_button_selected[num] ) {
				// コードデータ取得
				result = icase_joy_act_chk(num);
				
				// Values -2 and -3 are signals rather than bits and are kept out of the result.
				if( result == -2 ) {
					// エスケープ
					code_escape_on = true;
				}else
				if( result == -3 ) {
					// メニュー
					code_menu_on = true;
				}else
				if( result != 0 ) {
					ret |= result;
					// Any movement bit resets key_deg and is also accumulated into
					// analog_key_dir_flg, which this method never clears.
					if(( result & DEF_KEY_MOVE) != 0 ){
						gameLibWork.key_deg = 0;
						gameLibWork.analog_key_dir_flg |= result;
					}
				}
			}
		}
		return ret;
	}

	//-----------------------------------------------------------------------
	// キーコードテーブル検索
	//-----------------------------------------------------------------------
	private int sys_button_key_idx_get(int typ, int dat)
	{
		// Linear search returning the first used row whose column typ equals dat, or -1.
		int		i;
		int		ret = -1;
		for( i = 0; i < KEY_ALL_WORK_IDX; i++ ) {
			if( sys_button_key[i, KEY_DIR_MOVE] != -1 && sys_button_key[i, typ] == dat ) {
				ret = i;
				break;
			}
		}
		return ret;
	}

	//-----------------------------------------------------------------------
	// キータグジョイ値取得
	//-----------------------------------------------------------------------
	private long dim_key_tag_joy_get(int tag)
	{
		// Turns a tag into one joy bit taken from the first used row with that tag in KEY_DIR_0.
		// Tag 0, an unmatched tag or bit position 0 all give 0; a column 11 value of 5 gives 0x20.
		long		joy = 0;
		if( tag != 0 ) {
			var dat_idx = sys_button_key_idx_get(KEY_DIR_0, tag);
			if( dat_idx != -1 ) {
				int push = (int)sys_button_key[dat_idx, 11];
				if( push != 0 ) {
					joy = 1L << push;
				}
			}
		}
		return joy;
	}

	//-----------------------------------------------------------------------
	// キータグ方向ジョイ値取得
	//-----------------------------------------------------------------------
	private long dim_key_tag_dir_btn_get(int tagFlg)
	{
		// Up is checked before down and left before right, so at most one bit per axis is added; a
		// diagonal hold can add one vertical and one horizontal bit.
		long		joy = 0;
		int			tag = 0;
		if( (tagFlg & 0x80) != 0 && icade_button_selected[0] ) {			// 上
			tag = 7;
		}else
		if( (tagFlg & SYS_KEY_BUTTON_OFF) != 0 && icade_button_selected[2] ) {	// 下
			tag = 9;
		}
		joy |= dim_key_tag_joy_get(tag);
		tag = 0;
		if( (tagFlg & SYS_KEY_BUTTON_MOVE_END) != 0 && icade_button_selected[3] ) {	// 左
			tag = 10;
		}else
		if( (tagFlg & SYS_KEY_BUTTON_ON) != 0 && icade_button_selected[1] ) {// 右
			tag = 8;
		}
		joy |= dim_key_tag_joy_get(tag);
		
		return joy;
	}

	//-----------------------------------------------------------------------
	// キー位置情報取得
	//-----------------------------------------------------------------------
	private int icade_pos_num_get(int x, int y)
	{
		// check_key_dim_tbl maps a grid cell to a row index or -1; an empty cell yields -1, and so
		// does a row whose KEY_DIR_MOVE column is -1.
		int chk_idx, pos_num;
		GameLib f = gameLibWork;
		chk_idx = check_key_dim_tbl[x][y];
		pos_num = -1;
		if( chk_idx != -1 ) {
			pos_num = (int)sys_button_key[chk_idx, KEY_DIR_MOVE];
		}
		return pos_num;
	}

	//-----------------------------------------------------------------------
	// カーソル位置設定
	//-----------------------------------------------------------------------
	private void icade_csr_move_num_set(int x, int y, int snd)
	{
		int chk_idx;
		GameLib f = gameLibWork;
		chk_idx = icade_pos_num_get(x, y);
		// Negative numbers leave the cursor unchanged; selNum and _selNum are always set together,
		// and the sound plays only when snd is nonzero.
		if( chk_idx >= 0 ) {
			f.selNum = f._selNum = chk_idx;
			if(snd != 0){ 
				snd_req_sub(f, KEY_DIR_3, 1);
			}
		}
	}
	//-----------------------------------------------------------------------
	// モードエディット
	//-----------------------------------------------------------------------
	private void icade_opt_chk(sbyte[] idx_cnt_tbl, sbyte[] syssave_idx_tbl, sbyte[] typ_tbl)
	{
		GameLib	f = gameLibWork;
		int chk_dim_key_csr_y, chk_idx, typ, i, k;
		int wk, r_idx, r_val, j;
		
		// A pending direction trigger is handled once and reset to -1 at the end of this block.
		if( icade_btn_num_trg != -1 ) {
			if( icade_btn_num_trg == 1 ) {
				// Triggers 1 and 3 wrap the column at the row ends: trigger 1 at column 0 sets the
				// last column (count minus one) and trigger 3 at the last column sets 0, updating
				// only check_dim_key_csr_x; otherwise the cursor is placed at the current column.
				if( check_dim_key_csr_x == 0 ) {
					check_dim_key_csr_x = idx_cnt_tbl[check_dim_key_csr_y]-1;
				}else{
					icade_csr_move_num_set(check_dim_key_csr_x, check_dim_key_csr_y, 0);
				}
			}else
			if( icade_btn_num_trg == 3 ) {
				if( check_dim_key_csr_x == idx_cnt_tbl[check_dim_key_csr_y]-1 ) {
					check_dim_key_csr_x = 0;
				}else{
					icade_csr_move_num_set(check_dim_key_csr_x, check_dim_key_csr_y, 0);
				}
			}
			
			// Vertical triggers rederive the column for the current row: button rows (type 1)
			// start at column 0, other rows at the value stored in their save slot.
			if( icade_btn_num_trg == 0 || icade_btn_num_trg == 2 ) {
				chk_dim_key_csr_y = check_dim_key_csr_y;
				typ = 0;
				if( typ_tbl != null ) {
					typ = (int)typ_tbl[chk_dim_key_csr_y];
				}
				chk_idx = syssave_idx_tbl[chk_dim_key_csr_y];

				switch ( typ )
				{
					default :
						check_dim_key_csr_x = f.sys_save[chk_idx];
						break;
					case 1 : // ボタン
						check_dim_key_csr_x = 0;
						break;
				}

				icade_csr_move_num_set(check_dim_key_csr_x, check_dim_key_csr_y, 0);
			}
			icade_btn_num_trg = -1;
		}
		if( icade_opt_chg_btn != -1 && typ_tbl != null ) {
			/* 対象セルの取得 */
			k = 0;
			// Converts the flat cell number icade_opt_chg_num into a row by subtracting row
			// lengths; with counts {3, 2} and number 4, row 0 covers 0..2, j becomes 3, and row 1
			// covering 3..4 is chosen. The number must fall within the table or the walk runs past
			// its end.
			j = i = 0;
			while( true )
			{
				
				i = idx_cnt_tbl[k];		//それぞれのタイトルの行数の反復
				if( icade_opt_chg_num < j + i )
				{
					break;
				}
				j += i;		//行数分だけ進める
				k++;
			}
			chk_dim_key_csr_y = k;
			chk_idx = syssave_idx_tbl[chk_dim_key_csr_y];
			r_val = f.sys_save[chk_idx];

			if( r_val != icade_opt_chg_btn )
			{
				// Assignment is a swap: any other button row already holding the new button gets
				// this row's old value, so the new button is not left on two button rows. The scan
				// stops at the first zero in syssave_idx_tbl.
				for( i = 0; syssave_idx_tbl[i] != 0; i++ ) 
				{
					if( chk_dim_key_csr_y != i && typ_tbl[i] == 1 )
					{
						wk = syssave_idx_tbl[i];
						r_idx = f.sys_save[wk];
						if( r_idx == icade_opt_chg_btn )
						{
							/* ボタンと入れ替え */
							f.sys_save[wk] = (sbyte)r_val;
							f.sys_save[chk_idx] = (sbyte)icade_opt_chg_btn;	
							snd_req_sub(f, KEY_DIR_4, 1);
							// The changed slots are saved and the joy tables rebuilt right after
							// each swap so later input uses the new mapping.
							data_idx_save(f, f.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
							icade_joy_data_work_set();
						}
					}
				}
			}
		}
	}
	//-----------------------------------------------------------------------
	// カーソルの座標、拡大率を遷移
	//-----------------------------------------------------------------------
	private int icade_csr_zoom_get()
	{
		int i;
		int[] w = new int[]{ 100, 101, 102, 103, 104, 105, 105, 104, 103, 102, 101, 100, -1 };
		GameLib f = gameLibWork;
		
		// Counts entries before the -1 marker (12 here), and sysTim modulo that count cycles the
		// scale from 100 up to 105 and back; sysTim 17 gives index 5, value 105.
		for(i = 0; w[i] != -1; i++) {}
		
		return w[f.sysTim % i];
	}
	
	private int icade_col_par_get()
	{
		int i;
		int[] w = new int[]{ 100, 87, 75, 62, 50, 50, 62, 75, 87, 100, -1};
		GameLib f = gameLibWork;
		
		// Ten entries, so the percentage repeats every ten ticks; sysTim 13 gives index 3, value
		// 62.
		for( i = 0; w[i] != -1; i++ ) {}
	
		return w[f.sysTim % i];
	}

	private int icade_fnt_col_get()
	{
		int i;
		int[] w = new int[]{ 0xffffff, 0xe0e0e0, 0xc0c0c0, 0xa0a0a0, 0x808080, 0x808080, 0xa0a0a0, 0xc0c0c0, 0xe0e0e0, 0xffffff, -1};

		GameLib f = gameLibWork;
		// Uses the same ten-step rhythm as icade_col_par_get, so the grey level moves in step with
		// that percentage; sysTim 4 gives 0x808080.
		for(i = 0; w[i] != -1; i++) {}
		return w[f.sysTim % i];
	}
	
	/// <summary>
	/// True when any of buttons 0..3 is held; icade_setState treats these as the direction buttons.
	/// </summary>
	private bool icade_move_key_on()
	{
		bool ret = false;
		for(int i = 0; i <= 3; i++) {
			if(icade_button_selected[i]) {
				ret = true;
				break;
			}
		}
		return ret;
	}
	
	private void icade_key_csr_init()
	{
		// -1 marks the cursor as unset until icade_key_csr_get or icade_key_csr_set assigns it.
		gameLibWork._selNum = -1;
	}
	
	private int icade_key_csr_get(int csr)
	{
		// Only the first call after a reset uses csr; later calls return the stored cursor and
		// ignore csr.
		if(gameLibWork._selNum == -1) {
			icade_key_csr_set(csr);
		}
		return gameLibWork._selNum;
	}
	
	//カーソルの設定
	private void icade_key_csr_set(int csr) {
		gameLibWork._selNum = csr;
		check_dem_key_csr_pos_set(csr, -1);
	}
	
	//icade初期化
	private void icade_init()
	{
		// Clears held and type state for all buttons; icade_button_type_now -1 stops
		// icade_setState from recording button types until it is set.
		for(int i = 0; i < KEY_DIR_MOVE; i++ ) {
			icade_button_selected[i]	= false;
			icade_button_type[i]		= 0;
		}
		dim_key_reset();
		code_escape_on = code_menu_on = false;
		icade_button_type_now = -1;
		icade_btn_on_cnt	= 0;
		icade_joy_mem	= 0;
	}
	
	private void icade_setState(bool state, int button)
	{
		// button is a single-bit mask; bit n (1, 2, 4 ... 2048) maps to button n, and any other
		// value, including combined bits, is ignored.
		int btnNum = -1;
		
		switch (button)
		{
			case 1:
				btnNum = 0;
				break;
			case 2:
				btnNum = 1;
				break;
			case 4:
				btnNum = 2;
				break;
			case 8:
				btnNum = 3;
				break;
			case 16:
				btnNum = 4;
				break;
			case 32:
				btnNum = 5;
				break;
			case 64:
				btnNum = 6;
				break;
			case 128:
				btnNum = 7;
				break;
			case 256:
				btnNum = 8;
				break;
			case 512:
				btnNum = 9;
				break;
			case 1024:
				btnNum = 10;
				break;
			case 2048:
				btnNum = 11;
				break;
		}

		if(btnNum >= 0 && icade_active) {
			
			// While a type is active, a press adds its bit to the button's type mask and a release
			// clears the whole mask.
			if( icade_button_type_now != -1 ) {
				if( state ) {
					icade_button_type[ btnNum ] |= (short)(1 << icade_button_type_now);
				}else{
					icade_button_type[ btnNum ] = 0;
				}
			}
			   
			// Only a change of held state acts, so repeated events with the same state do nothing
			// beyond type recording.
			if(icade_button_selected[btnNum] != state) {
				icade_button_selected[btnNum] = state;
				// A press starts a key sequence only when sys_key_flg is 0: it sets flag 1, a wait
				// of 8 and the button number, then a cursor delta for buttons 0..3 (0 y-1, 2 y+1,
				// 3 x-1, 1 x+1) or selection for the button stored in slot 102.
				if(state && sys_key_flg == 0) {
					sys_key_flg = 1;
					sys_key_wait = 8;
					
					icade_btn_num = btnNum;
					
					if( btnNum < 4 ) {	// 方向ボタン
						switch ( btnNum ) {
							case 0 :				sys_menu_csr_add_x = 0;		sys_menu_csr_add_y = -1;	break;
							case 2 :				sys_menu_csr_add_x = 0;		sys_menu_csr_add_y = 1;		break;
							case 3 :				sys_menu_csr_add_x = -1;	sys_menu_csr_add_y = 0;		break;
							default:				sys_menu_csr_add_x = 1;		sys_menu_csr_add_y = 0;		break;
						}
					}else{
						if(btnNum == gameLibWork.sys_save[102]) {
							sys_menu_csr_select = 1;
						}
					}
				}else{
					// This branch covers releases and also presses that arrive while sys_key_flg
					// is nonzero; either moves a running sequence to 3, and for buttons 4 and up
					// turns selection state 2 into -1 and anything else into 0.
					if(sys_key_flg != 0) {
						sys_key_flg = 3;
					}
					
					if(btnNum >= 4) {
						if(sys_menu_csr_select == 2) {
							sys_menu_csr_select = -1;
						}else{
							sys_menu_csr_select = 0;
						}
					}
				}
			}
		}
	}
	
	private void icade_buttonDown(int button) {
		icade_setState(true, button);
	}
	
	private void icade_buttonUp(int button) {
		icade_setState(false, button);
	}

	//入力チェック
	private int icade_key_code_tbl_idx_get(int keyCode)
	{
		int i;
		int ret = -1;
		
		// Scans rows until one whose first entry is -1, returning the first row matching keyCode
		// or -1.
		for(i = 0; icade_key_code_tbl[i][0] != -1; i++) {
			if(icade_key_code_tbl[i][0] == keyCode) {
				ret = i;
				break;
			}
		}
		
		return ret;
	}

	//入力監視
	private bool key_code_event_down_chk(int code) {
		// Codes 0..39 name fixed Unity keys: letters for 0..23, arrows for 24..27 (up, right,
		// down, left), joystick buttons 0..3 for 28..31, then the shifts, Return and F1..F5.
		// GetKeyDown is true only in the frame the key goes down, and other codes return false.
		bool ret = false;
		switch ( code )
		{
			case 0:
				ret = Input.GetKeyDown( KeyCode.W );
				break;
			case 1:
				ret = Input.GetKeyDown( KeyCode.D );
				break;
			case 2:
				ret = Input.GetKeyDown( KeyCode.X );
				break;
			case 3:
				ret = Input.GetKeyDown( KeyCode.A );
				break;
			case 4:
				ret = Input.GetKeyDown( KeyCode.Y );
				break;
			case 5:
				ret = Input.GetKeyDown( KeyCode.H );
				break;
			case 6:
				ret = Input.GetKeyDown( KeyCode.U );
				break;
			case 7:
				ret = Input.GetKeyDown( KeyCode.J );
				break;
			case 8:
				ret = Input.GetKeyDown( KeyCode.I );
				break;
			case 9:
				ret = Input.GetKeyDown( KeyCode.K );
				break;
			case 10:
				ret = Input.GetKeyDown( KeyCode.O );
				break;
			case 11:
				ret = Input.GetKeyDown( KeyCode.L );
				break;
			case 12:
				ret = Input.GetKeyDown( KeyCode.E );
				break;
			case 13:
				ret = Input.GetKeyDown( KeyCode.C );
				break;
			case 14:
				ret = Input.GetKeyDown( KeyCode.Z );
				break;
			case 15:
				ret = Input.GetKeyDown( KeyCode.Q );
				break;
			case 16:
				ret = Input.GetKeyDown( KeyCode.T );
				break;
			case 17:
				ret = Input.GetKeyDown( KeyCode.R );
				break;
			case 18:
				ret = Input.GetKeyDown( KeyCode.F );
				break;
			case 19:
				ret = Input.GetKeyDown( KeyCode.N );
				break;
			case 20:
				ret = Input.GetKeyDown( KeyCode.M );
				break;
			case 21:
				ret = Input.GetKeyDown( KeyCode.P );
				break;
			case 22:
				ret = Input.GetKeyDown( KeyCode.G );
				break;
			case 23:
				ret = Input.GetKeyDown( KeyCode.V );
				break;
			case 24:
				ret = Input.GetKeyDown( KeyCode.UpArrow );
				break;
			case 25:
				ret = Input.GetKeyDown( KeyCode.RightArrow );
				break;
			case 26:
				ret = Input.GetKeyDown( KeyCode.DownArrow );
				break;
			case 27:
				ret = Input.GetKeyDown( KeyCode.LeftArrow );
				break;
			case 28:
				ret = Input.GetKeyDown( KeyCode.JoystickButton0 );
				break;
			case 29:
				ret = Input.GetKeyDown( KeyCode.JoystickButton1 );
				break;
			case 30:
				ret = Input.GetKeyDown( KeyCode.JoystickButton2 );
				break;
			case 31:
				ret = Input.GetKeyDown( KeyCode.JoystickButton3 );
				break;
			case 32:
				ret = Input.GetKeyDown( KeyCode.LeftShift );
				break;
			case 33:
				ret = Input.GetKeyDown( KeyCode.RightShift );
				break;
			case 34:
				ret = Input.GetKeyDown( KeyCode.Return );
				break;
			case 35:
				ret = Input.GetKeyDown( KeyCode.F1 );
				break;
			case 36:
				ret = Input.GetKeyDown( KeyCode.F2 );
				break;
			case 37:
				ret = Input.GetKeyDown( KeyCode.F3 );
				break;
			case 38:
				ret = Input.GetKeyDown( KeyCode.F4 );
				break;
			case 39:
				ret = Input.GetKeyDown( KeyCode.F5 );
				break;
		}
		return ret;
	}
	
	private bool key_code_event_up_chk(int code ) {
		// Uses the same code numbering as key_code_event_down_chk with GetKeyUp, true only in the
		// frame the key is released; both switches must change together to keep codes paired.
		bool ret = false;
		switch ( code )
		{
			case 0:
				ret = Input.GetKeyUp( KeyCode.W );
				break;
			case 1:
				ret = Input.GetKeyUp( KeyCode.D );
				break;
			case 2:
				ret = Input.GetKeyUp( KeyCode.X );
				break;
			case 3:
				ret = Input.GetKeyUp( KeyCode.A );
				break;
			case 4:
				ret = Input.GetKeyUp( KeyCode.Y );
				break;
			case 5:
				ret = Input.GetKeyUp( KeyCode.H );
				break;
			case 6:
				ret = Input.GetKeyUp( KeyCode.U );
				break;
			case 7:
				ret = Input.GetKeyUp( KeyCode.J );
				break;
			case 8:
				ret = Input.GetKeyUp( KeyCode.I );
				break;
			case 9:
				ret = Input.GetKeyUp( KeyCode.K );
				break;
			case 10:
				ret = Input.GetKeyUp( KeyCode.O );
				break;
			case 11:
				ret = Input.GetKeyUp( KeyCode.L );
				break;
			case 12:
				ret = Input.GetKeyUp( KeyCode.E );
				break;
			case 13:
				ret = Input.GetKeyUp( KeyCode.C );
				break;
			case 14:
				ret = Input.GetKeyUp( KeyCode.Z );
				break;
			case 15:
				ret = Input.GetKeyUp( KeyCode.Q );
				break;
			case 16:
				ret = Input.GetKeyUp( KeyCode.T );
				break;
			case 17:
				ret = Input.GetKeyUp( KeyCode.R );
				break;
			case 18:
				ret = Input.GetKeyUp( KeyCode.F );
				break;
			case 19:
				ret = Input.GetKeyUp( KeyCode.N );
				break;
			case 20:
				ret = Input.GetKeyUp( KeyCode.M );
				break;
			case 21:
				ret = Input.GetKeyUp( KeyCode.P );
				break;
			case 22:
				ret = Input.GetKeyUp( KeyCode.G );
				break;
			case 23:
				ret = Input.GetKeyUp( KeyCode.V );
				break;
			case 24:
				ret = Input.GetKeyUp( KeyCode.UpArrow );
				break;
			case 25:
				ret = Input.GetKeyUp( KeyCode.RightArrow );
				break;
			case 26:
				ret = Input.GetKeyUp( KeyCode.DownArrow );
				break;
			case 27:
				ret = Input.GetKeyUp( KeyCode.LeftArrow );
				break;
			case 28:
				ret = Input.GetKeyUp( KeyCode.JoystickButton0 );
				break;
			case 29:
				ret = Input.GetKeyUp( KeyCode.JoystickButton1 );
				break;
			case 30:
				ret = Input.GetKeyUp( KeyCode.JoystickButton2 );
				break;
			case 31:
				ret = Input.GetKeyUp( KeyCode.JoystickButton3 );
				break;
			case 32:
				ret = Input.GetKeyUp( KeyCode.LeftShift );
				break;
			case 33:
				ret = Input.GetKeyUp( KeyCode.RightShift );
				break;
			case 34:
				ret = Input.GetKeyUp( KeyCode.Return );
				break;
			case 35:
				ret = Input.GetKeyUp( KeyCode.F1 );
				break;
			case 36:
				ret = Input.GetKeyUp( KeyCode.F2 );
				break;
			case 37:
				ret = Input.GetKeyUp( KeyCode.F3 );
				break;
			case 38:
				ret = Input.GetKeyUp( KeyCode.F4 );
				break;
			case 39:
				ret = Input.GetKeyUp( KeyCode.F5 );
				break;
		}
		return ret;
	}
}
