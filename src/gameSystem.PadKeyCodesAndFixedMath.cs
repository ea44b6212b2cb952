/*
 * Turns keyboard and joypad state into virtual button presses and releases, and supplies integer
 * fixed-point math and reset helpers for battle and effect state. icade_key_event_chk is the entry
 * point. It finds the first row of icade_key_code_tbl whose key produced a down or up event,
 * resolves that row's button index and calls icade_buttonDown or icade_buttonUp. When no row
 * fires, it instead releases buttons that are still marked pressed but whose keys are no longer
 * held. Angles flow through search_deg4096, _atan2, _atan, fix_mul and fix_div, and distances flow
 * through get_sqrt.
 */
using UnityEngine;

public partial class gameSystem
{
	//
	// ゲームシステムのコードの読み替え関数群
	//


	bool key_code_event_now_chk(int code)
	{
		// Codes outside 0–39 match no case and report false.
		bool now = false;
		switch (code) {
		case 0:		now = Input.GetKey (KeyCode.W);	break;
		case 1:		now = Input.GetKey (KeyCode.D);	break;
		case 2:		now = Input.GetKey (KeyCode.X);	break;
		case 3:		now = Input.GetKey (KeyCode.A);	break;
		case 4:		now = Input.GetKey (KeyCode.Y);	break;
		case 5:		now = Input.GetKey (KeyCode.H);	break;
		case 6:		now = Input.GetKey (KeyCode.U);	break;
		case 7:		now = Input.GetKey (KeyCode.J);	break;
		case 8:		now = Input.GetKey (KeyCode.I);	break;
		case 9:		now = Input.GetKey (KeyCode.K);	break;
		case 10:	now = Input.GetKey (KeyCode.O);	break;
		case 11:	now = Input.GetKey (KeyCode.L);	break;
		case 12:	now = Input.GetKey (KeyCode.E);	break;
		case 13:	now = Input.GetKey (KeyCode.C);	break;
		case 14:	now = Input.GetKey (KeyCode.Z);	break;
		case 15:	now = Input.GetKey (KeyCode.Q);	break;
		case 16:	now = Input.GetKey (KeyCode.T);	break;
		case 17:	now = Input.GetKey (KeyCode.R);	break;
		case 18:	now = Input.GetKey (KeyCode.F);	break;
		case 19:	now = Input.GetKey (KeyCode.N);	break;
		case 20:	now = Input.GetKey (KeyCode.M);	break;
		case 21:	now = Input.GetKey (KeyCode.P);	break;
		case 22:	now = Input.GetKey (KeyCode.G);	break;
		case 23:	now = Input.GetKey (KeyCode.V);	break;
		case 24:	now = Input.GetKey (KeyCode.UpArrow   );	break;
		case 25:	now = Input.GetKey (KeyCode.RightArrow);	break;
		case 26:	now = Input.GetKey (KeyCode.DownArrow );	break;
		case 27:	now = Input.GetKey (KeyCode.LeftArrow );	break;
		case 28:	now = Input.GetKey (KeyCode.JoystickButton0);	break;
		case 29:	now = Input.GetKey (KeyCode.JoystickButton1);	break;
		case 30:	now = Input.GetKey (KeyCode.JoystickButton2);	break;
		case 31:	now = Input.GetKey (KeyCode.JoystickButton3);	break;
		case 32:	now = Input.GetKey (KeyCode.LeftShift);	break;
		case 33:	now = Input.GetKey (KeyCode.RightShift);	break;
		case 34:	now = Input.GetKey (KeyCode.Return);	break;
		case 35:	now = Input.GetKey (KeyCode.F1);	break;
		case 36:	now = Input.GetKey (KeyCode.F2);	break;
		case 37:	now = Input.GetKey (KeyCode.F3);	break;
		case 38:	now = Input.GetKey (KeyCode.F4);	break;
		case 39:	now = Input.GetKey (KeyCode.F5);	break;
		}
		return now;
	}


	int icade_key_idx_get()
	{
		int id;
		// Scans rows until column 0 is -1. Column 3 picks whether the row waits for a key-down (0)
		// or key-up (other) event, and the first row that fires wins, so row order sets priority.
		// Returns -1 when nothing fired.
		int ret = -1;
		// 種類
		for(id = 0; icade_key_code_tbl[id][0] != -1; id++){
			// キー
			if(icade_key_code_tbl[id][3] == 0){
				if(key_code_event_down_chk(icade_key_code_tbl[id][0])){
					ret = id;
					break;
				}
			}else{
				if(key_code_event_up_chk(icade_key_code_tbl[id][0])){
					ret = id;
					break;
				}
			}
		}
		return ret;
	}


	int icade_key_code_idx_get(int id)
	{
		// Column 2 holds the button index directly or, with bit 12 set, an index into
		// gameLibWork.sys_save in its low 12 bits whose stored value is used instead; for example,
		// 0x1005 yields sys_save[5].
		int idx = icade_key_code_tbl[id][2];
		if((idx & (1 << 12)) != 0){
			idx &= ((1 << 12) - 1);
			idx = gameLibWork.sys_save[idx];
		}
		return idx;
	}


	// 漏れキー対応
	void icade_key_err_release_chk()
	{
		int id, idx, pool, already, release2;
		// release2 collects buttons to release, and already marks buttons found with a key still
		// held. A button is released only if every qualifying row for it finds its key up: the
		// first held key sets already and clears its release bit, and later rows for that button
		// then skip the release.
		release2 = 0;
		already = 0;

		for(id = 0; icade_key_code_tbl[id][0] != -1; id++){
			// ボタンキー種類
			if(icade_key_code_tbl[id][1] == 1){
				// ボタンキー
				if(icade_key_code_tbl[id][3] == 1){
					idx = icade_key_code_idx_get(id);
					int type = icade_key_code_tbl[id][4];
					// 押されている
					if(icade_button_selected[idx] && ((icade_button_type[idx] & (1 << type)) != 0)){
				  	// 多重検出は、漏れと判断する(現在入力された／現在入力がない)
				  	pool = 1 << idx;
						if((already & pool) == 0 && key_code_event_now_chk(icade_key_code_tbl[id][0]) == false){
							icade_button_type_now = (short)type;
							release2 |= pool;
						}else{
							already |= pool;
							release2 &= ~pool;
						}
					}
				}
			}
		}

		// 漏れキーあり
		if(release2 != 0){
			// Only bits below KEY_DIR_MOVE are released, one icade_buttonUp call per set bit.
			for(id = 0; id < KEY_DIR_MOVE; id++){
				if((release2 & (1 << id)) != 0){
					icade_buttonUp(1 << id);
				}
			}
		}
	}

	// ゲームパッド・キーボードイベント処理
	public void icade_key_event_chk()
	{
		// 押す
		int id = icade_key_idx_get();
		if(id >= 0){
			int idx = icade_key_code_idx_get(id);
			// Column 4 becomes icade_button_type_now before the down or up call, and column 1
			// decides press (0) or release.
			icade_button_type_now = icade_key_code_tbl[id][4];
			// ボタンを押した
			if(icade_key_code_tbl[id][1] == 0){
				icade_buttonDown(1 << idx);
			// ボタンを離した
			}else{
				icade_buttonUp(1 << idx);
			}
		// 漏れ
		}else{
			// The leak check runs only when no table row fired.
			icade_key_err_release_chk();
		}

		// icade_active is set on every call, whether or not a key fired.
		if(!icade_active){
			icade_active = true;
		}
	}


	//FIXED演算
	public int fix_div(int x, int y)
	{
		// Scales x by _KEY_DIR_MOVE before dividing so the quotient stays in fixed-point scale; y
		// must not be 0.
		return((int)(x * _KEY_DIR_MOVE / y));
	}

	public int fix_mul(int x, int y)
	{
		// Widens to long before multiplying, then divides by BFIXED to return to fixed-point
		// scale.
		return((int)((long)x * (long)y / BFIXED));
	}


	//アークタンジェント
	public int _atan(int x)
	{
		int i, minus, r;
		int pi = 12867;
		int unit = 4096;
		// For x beyond ±unit, x becomes unit/x and the result uses atan(x) = ±π/2 − atan(1/x),
		// keeping the series input within ±unit.
		if(x > unit){
			minus = 1;
			x = fix_div(unit, x);
		}else if(x < -unit){
			minus = -1;
			x = fix_div(unit, x);
		}else{
			minus = 0;
		}

		// Evaluates a continued fraction from the innermost term outward. Each pass divides i²
		// times x² by a denominator built from i, unit and the previous r, and the angle is then x
		// divided by (unit + r).
		for(r = 0, i = 3; i >= 1; i--){
			int temp = fix_mul(i << KEY_DIR_MOVE, i << KEY_DIR_MOVE); 
			 
			temp = fix_mul(temp, x);
			temp = fix_mul(temp, x);

			int temp2 = fix_mul(8192, i << KEY_DIR_MOVE) + unit + r;
			r = fix_div(temp, temp2);
		}
 
		if(minus > 0){
			return fix_div(pi, 8192) - fix_div(x, unit + r);
		}else if(minus < 0){
			return -fix_div(pi, 8192) - fix_div(x, unit + r);
		}else{
			return fix_div(x, unit + r);
		}
	}


	//アークタンジェント２
	public int _atan2(int y, int x)
	{
		int ret = 0;
		int pi = 12867;
		// The origin returns 0, and points on the axes get pi/2, -pi/2 or pi directly, so fix_div
		// never divides by x = 0.
		if(x == 0 && y == 0){
			ret = 0;
		}else if(x == 0){
			if(y > 0){
				ret = pi / 2;
			}else{
				ret = -pi / 2;
			}
		}else if(y == 0 && x < 0){
			ret = pi;
		}else{
			// temp = y/x folds each quadrant onto _atan. For example, y>0 with x<0 gives a
			// negative temp, and adding pi lifts the result into the second quadrant. Results span
			// -pi to pi, and y = 0 with x > 0 reaches the last branch and returns 0.
			int temp = fix_div(y, x);
			if(y > 0 && x > 0){
				ret = _atan(temp);
			}else if(y > 0 && x < 0){
				ret =  _atan(temp) + pi;
			}else if(y < 0 && x < 0){
				ret = -(_atan(-temp) + pi);
			}else{
				ret = -_atan(-temp);
			}
		}
		return ret;
	}


	//追尾用度数算出
	public int search_deg4096(int x1, int y1, int x2, int y2)
	{
		int cal_deg;
		int cal_th = 100;
		int div_4096 = search_fixpi * cal_th / 128 / KEY_DIR_3;

		// Both deltas are scaled by 10 before the angle is taken.
		int ang_h = _atan2((y2 - y1) * 10, (x2 - x1) * 10);
		if(ang_h < 0){
			// Negative angles are moved up by twice search_fixpi.
			ang_h = search_fixpi * 2 + ang_h;
		}
		// Adding half of div_4096 before dividing rounds to the nearest step instead of down; the
		// result is then clamped to 4095.
		cal_deg = (ang_h * cal_th + div_4096 / 2) / div_4096;
		if(cal_deg >= 4096){
			cal_deg = 4095;
		}
		return(cal_deg);
	}


	//距離算出
	public int get_distance(int x1, int y1, int x2, int y2)
	{ 
		// Floor of the Euclidean distance: (0,0) to (3,4) gives get_sqrt(25) = 5.
		return get_sqrt((x1 - x2) * (x1 - x2) + (y1 - y2) * (y1 - y2));
	}


	public int get_sqrt(long r)
	{
		long r2; 
		// Newton iteration against r − 1 yields the floor square root, stopping once the estimate
		// stops shrinking. For 10 the guesses go 10, 5, 3, 3, so it returns 3. Inputs of 1 or less
		// come back unchanged.
		long r4 = r - 1; 

		if(r4 > 0){
			do{ 
				r2 = r; 
				r = (r4 / r + r) / 2;
			} while(r2 > r);
		}
		return (int)r;
	}




	// バトルワーク初期化
	void btl_chr_work_init()
	{
		int i;
		// Clears the first 10 slots of each per-character battle array.
		for(i = 0; i < 10; i++){
			btl_chr_pos[i] = 0;
			btl_chr_down_x[i] = 0;
			btl_chr_down_y[i] = 0;
			btl_chr_top_y [i] = 0;
			ChrCenterX [i] = 0;
			ChrCenterY [i] = 0;
			btl_chr_move_x[i] = 0;
			btl_chr_move_y[i] = 0;
			btl_chr_move_x2[i] = 0;
			btl_chr_move_y2[i] = 0;
		}
	}


	// ３Ｄ更新用
	void i3d_flush()
	{

	}


	// バトル画面用％
	int pos_x_get(int idx, int x)
	{
		// Only indices below btl_ply_max whose btl_chr_pos is 1 are shifted by KEY_DIR_ANA_ALL3;
		// all others pass through.
		if(idx < btl_ply_max && btl_chr_pos[idx] == 1){
			x += KEY_DIR_ANA_ALL3;
		}
		return x;
	}

	// バトル画面用％
	int pos_y_get(int idx, int y)
	{
		return y;
	}


	// バトル画面用％
	// 画面のスクロール
	void camera_ofs_set(int ofs_x, int spd)
	{
		btl_scr_ofs_x_sub = ofs_x;
		btl_scr_ofs_spd = spd;
		// A speed of 0 is stored as 1, so btl_scr_ofs_spd is never left at 0.
		if(btl_scr_ofs_spd == 0){
			btl_scr_ofs_spd = 1;
		}
	}


	// ダンジョン％
	// エフェクト
	void efe_hen_init(int bmp_st, int cut_st)
	{
		// Resets effect state to defaults: multipliers of 1, zeroed offsets and angles, scale 100,
		// and -1 in the buffer, image and priority slots.
		pmx = 1;
		pmy = 1;
		ply_rol_len = 0;
		ply_mov_len = 0;
		ply_rol_bun = 0;
		mov_samx = 0;
		mov_samy = 0;
		wait_ofs = 0;
		non_draw_flg  = false;
		now_buff_no   = -1;
		tenmetu_draw_flg = 0;
		oku_flg          = 0;
		now_sstd         = 0;
		img_alpha_level  = 0;
		img_hanten_mode  = 0;
		img_kaiten_ang   = 0;
		img_scale_level  = 100;
		keep_efe_idx = 0;
		keep_img_no  = -1;
		roll_bun_data_flg = false;
		efe_pri = -1;
	}
}
