/*
 * Battle and field helpers that all read and write the shared GameLib state in app, mostly the
 * scr_hensu slot array and the btl_* per-slot arrays. They raise and cap gauges and counters, step
 * the battle camera, and draw enemy weapon parts with mirroring. They also pick and redirect
 * attack targets, resolve stealing into steal_msg, snapshot and restore equipment, and compute
 * icon patterns and per-place counters. Some need a set call order: chr_soubi_keep must run before
 * ijyou_soubi_chk so there are saved values to restore, and emy_wep_no_set fills btl_ewep_no,
 * which emy_wep_set reads. nor_atk_tag_set clears the hit flags itself before filling them.
 */
using System;

// フィールド画面や戦闘画面の制御処理群

public partial class gameSystem
{
	/// <summary>
	/// Counts distinct values among getItem[0..get_item_cnt-1], plus one extra row when the list is
	/// not empty. Example: items {5, 5, 7} give 2 distinct values plus 1, so 3; an empty list gives
	/// 0.
	/// </summary>
	int get_item_draw_height(GameLib app)
	{
		int a;
		int b;
		int y = 0;

		for (a = 0; a < app.get_item_cnt; a++)
		{
			for (b = a - 1; b >= 0; b--)
			{
				if (app.getItem[a] == app.getItem[b])
				{
					break;
				}
			}
			// b only drops below 0 when no earlier entry matched, so each value is counted at its
			// first occurrence only.
			if (b < 0) { y++; }
		}
		if (app.get_item_cnt > 0) { y++; }

		return (y);
	}

	/// <summary>
	/// Adds num to equipment-use counters capped at 9999, indexed by the item number held in the
	/// character's equipment slot. The weapon counter always grows; mode 2 also grows a second
	/// weapon counter, and mode 1 grows a per-character armor counter. A slot holding -1 skips its
	/// block.
	/// </summary>
	void jyukuren_gauge_add(GameLib app, int chr, int num, int mode)
	{
		if (app.scr_hensu[330 + chr + (0 * 4)] != -1)
		{
			// 武器の熟練度
			int acc = app.scr_hensu[(689 + app.scr_hensu[330 + chr + (0 * 4)]) - KEY_DIR_ANA_ALL3];
			app.scr_hensu[(689 + app.scr_hensu[330 + chr + (0 * 4)]) - KEY_DIR_ANA_ALL3] += (short)num;
			if (app.scr_hensu[(689 + app.scr_hensu[330 + chr + (0 * 4)]) - KEY_DIR_ANA_ALL3] > 9999)
			{
				app.scr_hensu[(689 + app.scr_hensu[330 + chr + (0 * 4)]) - KEY_DIR_ANA_ALL3] = 9999;
			}
			if (mode == 2)
			{
				// Example: counter 9990 and num 20 cap at 9999, so this second counter gains 9,
				// not 20.
				app.scr_hensu[781 + app.scr_hensu[330 + chr + (0 * 4)] - KEY_DIR_ANA_ALL3] += (short)(app.scr_hensu[(689 + app.scr_hensu[330 + chr + (0 * 4)]) - KEY_DIR_ANA_ALL3] - acc);
				if (app.scr_hensu[781 + app.scr_hensu[330 + chr + (0 * 4)] - KEY_DIR_ANA_ALL3] > 9999)
				{
					app.scr_hensu[781 + app.scr_hensu[330 + chr + (0 * 4)] - KEY_DIR_ANA_ALL3] = 9999;
				}
			}
		}

		// 330 + chr + 4 is the same slot as 334 + chr read below; in any mode other than 1 this
		// block changes nothing.
		if (app.scr_hensu[330 + chr + (1 * 4)] != -1)
		{
			// 防具種は武器の後の144番目から
			if (mode == 1)
			{
				app.scr_hensu[(919 + (chr * KEY_DIR_ANA_ALL3)) + app.scr_hensu[334 + chr] - 144] += (short)num;
				if (app.scr_hensu[(919 + (chr * KEY_DIR_ANA_ALL3)) + app.scr_hensu[334 + chr] - 144] > 9999)
				{
					app.scr_hensu[(919 + (chr * KEY_DIR_ANA_ALL3)) + app.scr_hensu[334 + chr] - 144] = 9999;
				}
			}
		}
	}

	/// <summary>
	/// In battle, only positive gains are doubled by accessory 236, so losses are never doubled.
	/// The result is clamped to 0..500. Example: 490 plus 15 doubled to 30 gives 520, stored as
	/// 500.
	/// </summary>
	void bskill_gauge_add(GameLib app, int chr, int num)
	{
		if ((app.battle_flg == true) && (num > 0))
		{
			// アクセサリ236番を装備していれば倍のゲージを得る
			if (ace_soubi_chk(app, btl_narabi_idx_get(app, chr), 236) != 0)
			{
				num = num + num;
			}
		}

		// During battle a gauge of -1 is left untouched; outside battle it is updated anyway,
		// starting from -1.
		if ((app.scr_hensu[521 + chr] != -1) || (app.battle_flg == false))
		{
			app.scr_hensu[521 + chr] = (short)(app.scr_hensu[521 + chr] + num);
			if (app.scr_hensu[521 + chr] > 500)
			{
				app.scr_hensu[521 + chr] = 500;
			}
			else if (app.scr_hensu[521 + chr] < 0)
			{
				app.scr_hensu[521 + chr] = 0;
			}
		}
		return;
	}

	/// <summary>
	/// Gives the victory gauge bonus at most once until res_bonus_end_flg is cleared elsewhere.
	/// Each qualifying party slot gains cnt * 15 through bskill_gauge_add, after mapping the slot
	/// to a character through scr_hensu[269 + idx]. Example: 3 qualifying survivors give each 45.
	/// </summary>
	void bskill_bonus(GameLib app)
	{
		int idx;
		int cnt = 0;

		// 勝利ゲージボーナス
		if (app.res_bonus_end_flg == false)
		{
			// The flag is set before any work, so a repeated call in the same result phase does
			// nothing.
			app.res_bonus_end_flg = true;

			// 1人でも勝利したキャラの生き残りが居るか
			for (idx = 0; idx < btl_ply_max; idx++)
			{
				// A survivor must have HP above 0, flag bit 0x80000 clear and btl_chr_turn equal
				// to 0; the same test is repeated when handing out the bonus.
				if ((app.btl_chr_hp[idx] > 0) &&
					((app.btl_chr_flg[idx] & 0x80000) == 0) && (app.btl_chr_turn[idx] == 0)) { cnt++; }
			}
			// 短縮なら全滅でも連鎖
			if (app.btl_short_cut_num >= KEY_DIR_3) { cnt = 2; }
			if (cnt > 0)
			{
				// 生き残りキャラにも勝利ゲージを入れる
				for (idx = 0; idx < btl_ply_max; idx++)
				{
					if ((app.btl_chr_hp[idx] > 0) && ((app.btl_chr_flg[idx] & 0x80000) == 0) &&
						(app.btl_chr_turn[idx] == 0) && (app.scr_hensu[521 + app.scr_hensu[269 + idx]] != -1))
					{
						// Each grant also requests an effect placed 104 pixels lower per slot;
						// battle_efe_idx keeps only the last request.
						bskill_gauge_add(app, app.scr_hensu[269 + idx], (cnt * 15));

						// 演出追加
						app.battle_efe_idx
						  = (short)effect_request(243, 470, 83 + idx * 104, 0, 0); // 勝利した際の親密度ゲージ増加演出
					}
				}
			}
		}

		return;
	}

	// カメラ移動処理
	void camera_move(GameLib app)
	{
		// Moves btl_scr_ofs_x toward btl_scr_ofs_x_sub by btl_scr_ofs_spd per call and clamps so
		// it never overshoots. Example: from 0 toward 10 at speed 4, it goes 4, 8, 10.
		if (app.btl_scr_ofs_x_sub != app.btl_scr_ofs_x)
		{
			if (app.btl_scr_ofs_x < app.btl_scr_ofs_x_sub)
			{
				app.btl_scr_ofs_x += app.btl_scr_ofs_spd;
				if (app.btl_scr_ofs_x > app.btl_scr_ofs_x_sub)
				{
					app.btl_scr_ofs_x = app.btl_scr_ofs_x_sub;
				}
			}
			else if (app.btl_scr_ofs_x > app.btl_scr_ofs_x_sub)
			{
				app.btl_scr_ofs_x -= app.btl_scr_ofs_spd;
				if (app.btl_scr_ofs_x < app.btl_scr_ofs_x_sub)
				{
					app.btl_scr_ofs_x = app.btl_scr_ofs_x_sub;
				}
			}
		}
		return;
	}

	/// <summary>
	/// Mode 0 selects texture mode 0 and light 0; every other mode selects texture mode 2 and light
	/// 1.
	/// </summary>
	void nor_3d_init(GameLib app, int mode)
	{
		if (mode == 0) { app.tex_draw_mode = 0; }
		else { app.tex_draw_mode = 2; }

		// 以下OpenGLの環境設定（初期描画設定）
		if (mode == 0) { set_glLight(0); }
		else { set_glLight(1); }

		return;
	}

	/// <summary>
	/// Stores the index of the first emy_wep_tbl row whose column 0 equals emy_no, or -1. The last
	/// row is never searched because max is Length - 1, and the index is stored as sbyte.
	/// </summary>
	void emy_wep_no_set(GameLib app, int idx, int emy_no)
	{
		int a;
		int max = emy_wep_tbl.Length - 1;

		app.btl_ewep_no[idx] = -1;
		for (a = 0; a < max; a++)
		{
			if (emy_wep_tbl[a][0] == emy_no)
			{
				app.btl_ewep_no[idx] = (sbyte)a;
				break;
			}
		}
		return;
	}

	// 出現武器
	void emy_wep_set(GameLib app, int idx, int emy_no, int x, int y,
					 int mode, int del_flg, int alpha_flg)
	{
		// Each table row holds the part count in column 1, then five values per part from column
		// 2: pattern, x offset, y offset, draw phase and transform mode. Only parts whose phase
		// equals mode are drawn. idx -1 reads entry 0, never mirrors and always draws.
		int data_no, a;
		int i, j, xx, k;
		int e_wep_idx = idx - btl_ply_max;

		if (idx == -1) { e_wep_idx = 0; }

		if (app.btl_ewep_no[e_wep_idx] != -1)
		{
			data_no = app.btl_ewep_no[e_wep_idx];

			for (a = 0; a < emy_wep_tbl[data_no][1]; a++)
			{
				// mode 0:描画前 1:キャラ後 2:描画後
				if (emy_wep_tbl[data_no][5 + a * 5] == mode)
				{
					i = emy_wep_tbl[data_no][2 + a * 5];
					// trans_mode is shared drawing state; it is put back to 0 after each part so
					// later draws are unaffected.
					app.trans_mode = emy_wep_tbl[data_no][6 + a * 5];
					xx = emy_wep_tbl[data_no][3 + a * 5];
					k = 0;
					// キャラのベクトルに合わせてパーツを反転
					if ((idx != -1) && (app.btl_chr_vector[idx] != 0))
					{
						j = app.trans_mode;
						// Mirroring shifts the mode by 4 and then swaps 1 and 3 within the group
						// of four. Example: 1 becomes 5 then 7, 3 becomes 7 then 5, and 0 becomes
						// 4.
						if (app.trans_mode < 4) { app.trans_mode = (short)(app.trans_mode + 4); }
						else { app.trans_mode = (short)(app.trans_mode - 4); }
						if (j % 4 == 1) { app.trans_mode = (short)(app.trans_mode + 2); }
						else if (j % 4 == 3) { app.trans_mode = (short)(app.trans_mode - 2); }

						// x坐標
						if (j % 2 == 0)
						{
							// The mirrored x is measured from the character's right edge, using
							// the low 16 bits of the pattern's all_ptn entry at offset 2 when the
							// original mode is even and offset 3 when it is odd.
							xx = app.btl_chr_width[idx] - xx - (app.all_ptn[i * 4 + 2] & 0xffff);
						}
						else
						{
							xx = app.btl_chr_width[idx] - xx - (app.all_ptn[i * 4 + 3] & 0xffff);
						}
					}

					if ((del_flg == 0) || (idx == -1))
					{
						draw_ptn_sub(app, i, x + xx, y + emy_wep_tbl[data_no][4 + a * 5] + k, 100, 100,
						  alpha_flg);
					}
					else
					{
						// With del_flg set for a real slot, the part is passed to
						// draw_parts_delete together with that slot's top y and height instead of
						// being drawn.
						draw_parts_delete(app, i, x + xx, y + emy_wep_tbl[data_no][4 + a * 5],
						  btl_chr_top_y[idx], (btl_chr_down_y[idx] - btl_chr_top_y[idx]));
					}

					app.trans_mode = 0;
				}
			}
		}
		return;
	}

	// 混乱の場合のみ行動主にターゲットを変えるか確認して設定
	int konran_skl_tag_chk(GameLib app, int idx, int tag, int skl_idx)
	{
		// Returns the actor idx itself for the listed monster commands when skill column 11 is -2.
		// Otherwise two random rolls are taken before tag_emy_chr_chg_chk, so they are consumed
		// even when no change is allowed. A redirect only happens when the roll picks the opposite
		// side; then konran_tag_chg_flg is set.
		int ktag;
		int die_chk = 0;

		// 変えないモンスタースキル
		if ((app.btl_com_dat == 2) || (app.btl_com_dat == 9))
		{
			if (skill_data_tbl[skl_idx][11] == -2)
			{
				return (idx);
			}
		}

		// 元々の対象者は 20% で維持
		if ((NextRandom(app) % 100) < KEY_DIR_7) { return (tag); }

		// 50% で変更先を味方側と魔物側で切り替える
		if ((NextRandom(app) % 100) < KEY_DIR_ANA_ALL) { die_chk = 1; }

		// 変更が必要なのか判断し、出来ないなら元々の対象を返す
		if (tag_emy_chr_chg_chk(app) == 0) { return (tag); }

		if (die_chk == 0)
		{
			// 魔物が対象なら味方から選び直す
			if (tag >= btl_ply_max)
			{
				ktag = (NextRandom(app) % btl_ply_max);
				tag = target_reset(app, ktag, 1);
				app.konran_tag_chg_flg = true;
			}
		}
		else
		{
			// 味方が対象なら魔物の数から選び直す
			if (tag < btl_ply_max)
			{
				ktag = (NextRandom(app) % app.btl_emy_max);
				tag = target_reset(app, ktag, 1);
				app.konran_tag_chg_flg = true;
			}
		}

		return (tag);
	}

	// 盗む用
	void skill_steal_set(GameLib app, int idx)
	{
		// Makes one attempt, or two when skill column 11 is 3. Each attempt writes one entry at
		// steal_msg_idx and advances it, even for party targets. Column 11 equal to 2 forces the
		// second item slot, and 0 forces the first. If the chosen slot is already taken or holds
		// -1, the attempt reports failure even when the other slot still has an item.
		int per = 80;
		int a;
		int max = 1;

		// 2倍盗み
		if (skill_data_tbl[app.skillIdxSta][11] == 3) { max = 2; }

		for (a = 0; a < max; a++)
		{
			if (idx >= btl_ply_max)
			{
				if ((app.steal_end_chk[idx - btl_ply_max][0] == false) ||
					(app.steal_end_chk[idx - btl_ply_max][1] == false))
				{
					if ((NextRandom(app) % 100) < per)
					{
						// Reset to -1 so the check after the slot choice can tell whether anything
						// was taken in this attempt.
						app.steal_item_no[app.steal_msg_idx] = -1;

						// 85% または条件によって1行目を対象
						if ((((NextRandom(app) % 100) < 85) || (skill_data_tbl[app.skillIdxSta][11] == 0)) &&
							(skill_data_tbl[app.skillIdxSta][11] != 2))
						{
							// 1行目
							if ((app.steal_end_chk[idx - btl_ply_max][0] == false) &&
								(app.monster_dat_tbl[idx - btl_ply_max][15] != -1))
							{
								app.steal_item_no[app.steal_msg_idx]
								  = app.monster_dat_tbl[idx - btl_ply_max][15];
								app.steal_end_chk[idx - btl_ply_max][0] = true;
							}
						}
						else
						{
							// それ以外は2行目を対象
							if ((app.steal_end_chk[idx - btl_ply_max][1] == false) &&
								(app.monster_dat_tbl[idx - btl_ply_max][16] != -1))
							{
								app.steal_item_no[app.steal_msg_idx]
								  = app.monster_dat_tbl[idx - btl_ply_max][16];
								app.steal_end_chk[idx - btl_ply_max][1] = true;
							}
						}

						// 盗めるアイテムがあった場合は盗み成功メッセージ
						if (app.steal_item_no[app.steal_msg_idx] != -1)
						{
							// ストックしているアイテムの数が99個未満の場合のみ加算する
							if (get_have_item_num(app, app.steal_item_no[app.steal_msg_idx], 0) < 99)
							{
								// At 99 or more held, the item is not added, but the success
								// message below is still written.
								item_chk(app, app.steal_item_no[app.steal_msg_idx], 1);
							}

							if (japan == true)
							{
								// 盗みメッセージ
								app.steal_msg[app.steal_msg_idx] =
								    String.Format("{0}を盗んだ", item_nam_tbl[app.steal_item_no[app.steal_msg_idx]]);
							}
							else
							{
								// 盗みメッセージ(海外版)
								app.steal_msg[app.steal_msg_idx] =
								    String.Format("{0} stolen!", e_item_nam_tbl[app.steal_item_no[app.steal_msg_idx]]);
							}
						}
						else
						{
							if ((app.monster_dat_tbl[idx - btl_ply_max][15] == -1) &&
								(app.monster_dat_tbl[idx - btl_ply_max][16] == -1))
							{
								if (japan == true)
								{
									app.steal_msg[app.steal_msg_idx]
									  = string.Format("{0}は盗める物がない", emy_name_get(app, idx));
								}
								else
								{
									app.steal_msg[app.steal_msg_idx]
									  = string.Format("Nothing to steal {0}!", emy_name_get(app, idx));

								}

							}
							else
							{
								if (japan == true)
								{
									app.steal_msg[app.steal_msg_idx]
									  = string.Format("{0}から盗めなかった", emy_name_get(app, idx));
								}
								else
								{
									app.steal_msg[app.steal_msg_idx]
									  = string.Format("Could not steal from {0}!", emy_name_get(app, idx));

								}
							}
						}
					}
					else
					{
						// スキルが失敗した場合かつ1行目2行目に盗めるものがない場合はこれ以上盗めない
						if ((app.monster_dat_tbl[idx - btl_ply_max][15] == -1) &&
							(app.monster_dat_tbl[idx - btl_ply_max][16] == -1))
						{
							// Both slots are marked finished, so later attempts go straight to the
							// nothing-to-steal branch without rolling.
							app.steal_end_chk[idx - btl_ply_max][0] = true;
							app.steal_end_chk[idx - btl_ply_max][1] = true;
							if (japan == true)
							{
								app.steal_msg[app.steal_msg_idx]
								  = string.Format("{0}は盗める物がない", emy_name_get(app, idx));
							}
							else
							{
								app.steal_msg[app.steal_msg_idx]
								  = string.Format("Nothing to steal {0}!", emy_name_get(app, idx));

							}
						}
						else
						{
							if (japan == true)
							{
								app.steal_msg[app.steal_msg_idx]
								  = string.Format("{0}から盗めなかった", emy_name_get(app, idx));
							}
							else
							{
								app.steal_msg[app.steal_msg_idx]
								  = string.Format("Could not steal from {0}!", emy_name_get(app, idx));

							}
						}
					}
				}
				else
				{
					// 1行目2行目は盗まれきった場合
					if (japan == true)
					{
						app.steal_msg[app.steal_msg_idx] = string.Format("{0}は盗める物がない", emy_name_get(app, idx));
					}
					else
					{
						// 盗めない海外版
						app.steal_msg[app.steal_msg_idx]
						  = string.Format("Nothing to steal {0}!", emy_name_get(app, idx));
					}
				}
			}
			else
			{
				// 対象が魔物ではなくキャラだった場合
				if (japan == true)
				{
					app.steal_msg[app.steal_msg_idx] = "仲間から盗むなんてとんでもない!";
				}
				else
				{
					// 海外版
					app.steal_msg[app.steal_msg_idx] = "Stealing from a companion? How shameless!";
				}
			}
			app.steal_msg_idx++;
		}

		return;
	}

	// 反撃対象フラグクリア
	void nor_atk_flg_reset(GameLib app)
	{
		// Clears the hit and critical flags for the first 10 battle slots before a new physical
		// attack.
		for (int a = 0; a < 10; a++)
		{
			app.nor_atk_hit_flg[a] = false;
			app.nor_atk_cri_flg[a] = false;
		}

		return;
	}

	// 物理攻撃系の対象取得
	int nor_atk_tag_set(GameLib app, int act_idx, int tag_idx)
	{
		// The confusion check runs before the side is chosen, so a redirected target also changes
		// which side is scanned. Flag2 bit 0x40000000 forces the single-target path whatever
		// weapon is held. In the multi-target paths each hit stores its own result, and the
		// returned tag_idx is the last target processed.
		int a, tg_idx2, dx;

		// 再反撃初期化
		nor_atk_flg_reset(app);

		dam_sound_reset(app);
		btl_target_reset(app);

		// 混乱した時は対象変更
		if ((app.btl_chr_stat[act_idx] & 8192) != 0 || (app.scr_flg[87] != 0 &&
			(app.scr_hensu[19] + app.scr_hensu[18] * 3) == 10))
		{
			// Skill index 0 is passed, so the monster-command exception in konran_skl_tag_chk
			// depends on skill 0's data.
			tag_idx = (short)konran_skl_tag_chk(app, act_idx, tag_idx, 0);
		}

		tg_idx2 = 0;
		dx = btl_ply_max;
		if (tag_idx >= btl_ply_max)
		{
			tg_idx2 = btl_ply_max;
			dx = app.btl_chr_max;
		}

		if ((app.btl_chr_flg2[act_idx] & 0x40000000) == 0)
		{
			// 全体攻撃
			if ((CheckChrWeapon(app, act_idx, 91) != 0) || (CheckChrWeapon(app, act_idx, 115) != 0))
			{
				for (a = tg_idx2; a < dx; a++)
				{
					if (zen_tag_chk(app, a) != 0)
					{
						tag_idx = (short)a;
						tag_idx = (short)btl_target_set(app, tag_idx);
						atk_hit_chk(app, act_idx, tag_idx, 0);
						app.nor_atk_hit_flg[tag_idx] = app.attack_hit_flg;
					}
				}
			}
			else if ((CheckChrWeapon(app, act_idx, 97) != 0) || (CheckChrWeapon(app, act_idx, 142) != 0))
			{
				// 並び攻撃（隣列）の場合
				for (a = tg_idx2; a < dx; a++)
				{
					// Targets share the row of tag_idx or have size 4; tag_idx is replaced by each
					// hit below.
					if ((btl_chr_pos[tag_idx] == btl_chr_pos[a]) || (app.btl_chr_size[a] == 4))
					{
						// 対象キャラが生きていて透明状態でない場合は攻撃する
						if ((app.btl_chr_hp[a] > 0) &&
						((app.btl_chr_flg[a] & 0x20000) == 0))
						{
							tag_idx = (short)a;
							tag_idx = (short)btl_target_set(app, tag_idx);
							atk_hit_chk(app, act_idx, tag_idx, 0);
							app.nor_atk_hit_flg[tag_idx] = app.attack_hit_flg;
						}
					}
				}
			}
			else
			{
				// 単体攻撃の場合
				tag_idx = (short)btl_target_set(app, tag_idx);
				atk_hit_chk(app, act_idx, tag_idx, 0);

				app.nor_atk_hit_flg[tag_idx] = app.attack_hit_flg;
			}
		}
		else
		{
			tag_idx = (short)btl_target_set(app, tag_idx);
			atk_hit_chk(app, act_idx, tag_idx, 0);

			app.nor_atk_hit_flg[tag_idx] = app.attack_hit_flg;
		}

		// 攻撃演出
		for (a = 0; a < app.tag_set_idx_max; a++)
		{
			if (app.btl_tag_set_tbl[a] != -1)
			{
				if (app.nor_atk_hit_flg[app.btl_tag_set_tbl[a]])
				{
					if (((app.btl_chr_flg2[act_idx] & 0x80000) == 0) &&
					(app.btl_auto_flg_chg_chk_flg == false) && (app.sys_save[9] == 1) &&
					(app.btl_auto_flg == false))
					{
						// The effect gets the target slot plus 1, and it only plays when the shown
						// flag and auto-battle conditions hold and sys_save[9] is 1.
						app.battle_efe_idx = (short)btl_nor_atk_efe_set(app,
						  act_idx, (int)(app.btl_tag_set_tbl[a] + 1));
					}
				}
			}
		}
		return (tag_idx);
	}

	/// <summary>
	/// Returns the smallest part y offset over every row matching the enemy, starting from 0, so
	/// the result is never above 0. Example: offsets -10, 5 and -30 give -30; all-positive offsets
	/// give 0. Unlike emy_wep_no_set, it keeps scanning past the first match.
	/// </summary>
	int get_mon_pt_top_get(GameLib app, int idx)
	{
		int a, b, e_no;
		int min_or_max = 0;

		e_no = app.btl_emy_no[idx - btl_ply_max];
		int max = emy_wep_tbl.Length - 1;

		for (a = 0; a < max; a++)
		{
			if (emy_wep_tbl[a][0] == e_no)
			{
				for (b = 0; b < emy_wep_tbl[a][1]; b++)
				{
					if (min_or_max > emy_wep_tbl[a][4 + b * 5]) { min_or_max = emy_wep_tbl[a][4 + b * 5]; }
				}
			}
		}

		return (min_or_max);
	}

	// 相手魔物(主人公)->自分魔物(味方)と入れ替わる事があるもの判定
	int tag_emy_chr_chg_chk(GameLib app)
	{
		// Returns 1 when the confusion redirect may happen and 0 when it may not. selBtl 2 tests
		// the item effect mask, selBtl 3 tests skill data, and any other value allows the
		// redirect.
		int f = 1;

		if (app.selBtl == 2)
		{
			if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][1] & 0x40190B00) != 0)
			{
				f = 0;
			}
		}
		else if (app.selBtl == 3)
		{
			if ((skill_data_tbl[app.skillIdxSta][3] == KEY_DIR_MOVE) ||
				(skill_data_tbl[app.skillIdxSta][3] == 14) ||
				(skill_data_tbl[app.skillIdxSta][3] == 9) || (skill_data_tbl[app.skillIdxSta][3] == 5) ||
				((skill_data_tbl[app.skillIdxSta][2] == 1) && (skill_data_tbl[app.skillIdxSta][3] == 11)))
			{
				// 1人でのハマリ対策
				if ((living_chr_get(app, 0) <= 1) &&
					((app.skillIdxSta >= 0) && (app.skillIdxSta < 94)))
				{
					f = 0;
					return (f);
				}
			}
			// 状態解除系などは対象を変えない
			if ((skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_7) ||
				(skill_data_tbl[app.skillIdxSta][8] == 60) ||
				(skill_data_tbl[app.skillIdxSta][8] == 147) ||
			  (skill_data_tbl[app.skillIdxSta][11] == -7) ||
			  (skill_data_tbl[app.skillIdxSta][8] == 176) ||
			  (skill_data_tbl[app.skillIdxSta][8] == 67) ||
			  (skill_data_tbl[app.skillIdxSta][3] == 1)) { f = 0; }

			// 前列に生存者がいる場合のみ変更可
			else if ((skill_data_tbl[app.skillIdxSta][3] == 3)
			 || (skill_data_tbl[app.skillIdxSta][3] == 5)
			 || (skill_data_tbl[app.skillIdxSta][3] == 4))
			{
				f = 0;
				for (int a = 0; a < btl_ply_max; a++) {
					if (btl_chr_pos[a] == 0 && app.btl_chr_hp[a] > 0) {
						f = 1;
						break;
					}
				}
			}
			// 後列または大型キャラに生存者がいる場合のみ変更可
			else if ((skill_data_tbl[app.skillIdxSta][3] == 10))
			{
				f = 0;
				for (int a = 0; a < btl_ply_max; a++) {
					if ((btl_chr_pos[a] == 1 || app.btl_chr_size[a] == 4) && app.btl_chr_hp[a] > 0) {
						f = 1;
						break;
					}
				}
			}

		}
		return (f);
	}

	// 装備枠の範囲外になった装備を保存値に戻す
	void ijyou_soubi_chk(GameLib app)
	{
		// For each of the four characters, a non-negative slot outside its valid range is restored
		// from the saved value when that value is in range, and is set to -1 otherwise. Weapons
		// use KEY_DIR_ANA_ALL3..143, armor 144..195, and both accessory slots 196..264. Example:
		// armor 200 with a saved value of 150 becomes 150, and with a saved value of 210 becomes
		// -1.
		int a;

		for (a = 0; a < 4; a++)
		{
			// 武器
			if (app.scr_hensu[330 + a] >= 0)
			{
				if ((app.scr_hensu[330 + a] < KEY_DIR_ANA_ALL3) || (app.scr_hensu[330 + a] >= 144))
				{
					if ((app.keep_wep_tbl[a] < KEY_DIR_ANA_ALL3) || (app.keep_wep_tbl[a] >= 144))
					{
						app.scr_hensu[330 + a] = -1;
					}
					else
					{
						app.scr_hensu[330 + a] = app.keep_wep_tbl[a];
					}
				}
			}
			// 防具
			if (app.scr_hensu[334 + a] >= 0)
			{
				if ((app.scr_hensu[334 + a] < 144) || (app.scr_hensu[334 + a] >= 196))
				{
					if ((app.keep_amr_tbl[a] < 144) || (app.keep_amr_tbl[a] >= 196))
					{
						app.scr_hensu[334 + a] = -1;
					}
					else
					{
						app.scr_hensu[334 + a] = app.keep_amr_tbl[a];
					}
				}
			}
			// アクセサリ1
			if (app.scr_hensu[338 + a] >= 0)
			{
				if ((app.scr_hensu[338 + a] < 196) || (app.scr_hensu[338 + a] >= 265))
				{
					if ((app.keep_ace_tbl[a] < 196) || (app.keep_ace_tbl[a] >= 265))
					{
						app.scr_hensu[338 + a] = -1;
					}
					else
					{
						app.scr_hensu[338 + a] = app.keep_ace_tbl[a];
					}
				}
			}
			// アクセサリ2
			if (app.scr_hensu[533 + a] >= 0)
			{
				if ((app.scr_hensu[533 + a] < 196) || (app.scr_hensu[533 + a] >= 265))
				{
					if ((app.keep_ace_tbl2[a] < 196) || (app.keep_ace_tbl2[a] >= 265))
					{
						app.scr_hensu[533 + a] = -1;
					}
					else
					{
						app.scr_hensu[533 + a] = app.keep_ace_tbl2[a];
					}
				}
			}
		}
	}

	// 装備枠チェックに引っかかった場合に戻せるように保存
	void chr_soubi_keep(GameLib app)
	{
		// Copies all four slots of the four characters so ijyou_soubi_chk has values to fall back
		// on.
		int a;

		for (a = 0; a < 4; a++)
		{
			app.keep_wep_tbl[a] = app.scr_hensu[330 + a];
			app.keep_amr_tbl[a] = app.scr_hensu[334 + a];
			app.keep_ace_tbl[a] = app.scr_hensu[338 + a];
			app.keep_ace_tbl2[a] = app.scr_hensu[533 + a];
		}
	}

	// 装備込み能力値計算
	int chr_full_para_get(GameLib app, int chr, int mode)
	{
		// Sums three scr_hensu slots chosen by mode. Modes 0 and 1 also add the weapon or armor
		// bonus when the slot holds an item in range, while 2 and 3 give the same sums without it.
		// Any other mode returns 0. Only the upper cap of 9999 is applied.
		int tk = 0;
		if ((mode == 0) || (mode == 2))
		{
			tk = app.scr_hensu[310 + chr] + app.scr_hensu[350 + chr] + app.scr_hensu[448 + chr];
			if ((mode == 0) && (app.scr_hensu[330 + chr] >= KEY_DIR_ANA_ALL3))
			{
				tk += wep_atk_chg_chk(app, chr, app.scr_hensu[330 + chr]);
			}
		}
		else if ((mode == 1) || (mode == 3))
		{
			tk = app.scr_hensu[318 + chr] + app.scr_hensu[354 + chr] + app.scr_hensu[452 + chr];
			if ((mode == 1) && (app.scr_hensu[334 + chr] >= 144))
			{
				tk += amr_def_chg_chk(app, chr, app.scr_hensu[334 + chr]);
			}
		}
		else if (mode == 4)
		{
			tk = app.scr_hensu[322 + chr] + app.scr_hensu[362 + chr] + app.scr_hensu[460 + chr];
		}
		else if (mode == 5)
		{
			tk = app.scr_hensu[326 + chr] + app.scr_hensu[358 + chr] + app.scr_hensu[456 + chr];
		}

		if (tk > 9999) { tk = 9999; }

		return (tk);
	}

	int item_icon_ptn_get(GameLib app, int item_no)
	{
		// Item numbers below KEY_DIR_ANA_ALL3 or at 299 and above get 212. Weapons take 187 plus
		// their column-1 value; 144..195 get 191, 196..264 get 192, and 265..298 get 214.
		int ptn = 212;

		if (item_no < KEY_DIR_ANA_ALL3)
		{
			ptn = 212;
		}
		else if (item_no < 144)
		{
			ptn = item_dat_tbl[item_no][1] + 187;
		}
		else if (item_no < 196) { ptn = 191; }
		else if (item_no < 265) { ptn = 192; }
		else if (item_no < 299) { ptn = 214; }

		return (ptn);
	}

	/// <summary>
	/// The result depends only on chr; app and skl_no are not read.
	/// </summary>
	int skl_icon_ptn_get(GameLib app, int chr, int skl_no)
	{
		// キャラ固有のアイコン
		int ptn_idx = 187 + chr;

		return (ptn_idx);
	}

	/// <summary>
	/// Returns how many of the six flags are set, whatever the mode. Each icon is drawn at x - (n -
	/// 1) * 4 and y - (height - 1) * 4, and n or height then drops by 4, moving the next icon 16
	/// pixels. Example in mode 0 with two flags: the first icon is at x, y + 4 and the second at x
	/// + 16. Mode 2 steps downward instead. 0x4000 is drawn before 0x2000.
	/// </summary>
	int sys_stat_ico_draw(GameLib app, int x, int y, int stat, int mode)
	{
		int n = 0;
		int height;
		int ret = n;

		height = n;

		n = 0;

		if ((stat & SYS_KEY_BUTTON_OFF) != 0) { n++; }

		if ((stat & SYS_KEY_BUTTON_MOVE_END) != 0) { n++; }

		if ((stat & 0x1000) != 0) { n++; }

		if ((stat & 0x2000) != 0) { n++; }

		if ((stat & 0x4000) != 0) { n++; }

		if ((stat & 0x8000) != 0) { n++; }

		ret = n;

		if (mode == 0)
		{
			n = 1;
		}
		if (mode == 2)
		{
			height = n;
			n = 1;
		}

		// ボタンオフアイコン
		if ((stat & SYS_KEY_BUTTON_OFF) != 0)
		{
			draw_ptn(app, 240, x - ((n - 1) << 2), y - ((height - 1) << 2));

			if (mode != 2) { n = n - 4; }
			else { height = height - 4; }
		}

		// 移動後ボタン入力可アイコン
		if ((stat & SYS_KEY_BUTTON_MOVE_END) != 0)
		{
			draw_ptn(app, 241, x - ((n - 1) << 2), y - ((height - 1) << 2));

			if (mode != 2) { n = n - 4; }
			else { height = height - 4; }
		}

		if ((stat & 0x1000) != 0)
		{
			draw_ptn(app, 242, x - ((n - 1) << 2), y - ((height - 1) << 2));

			if (mode != 2) { n = n - 4; }
			else { height = height - 4; }
		}

		if ((stat & 0x4000) != 0)
		{
			draw_ptn(app, 243, x - ((n - 1) << 2), y - ((height - 1) << 2));

			if (mode != 2) { n = n - 4; }
			else { height = height - 4; }
		}
		if ((stat & 0x2000) != 0)
		{
			draw_ptn(app, 244, x - ((n - 1) << 2), y - ((height - 1) << 2));

			if (mode != 2) { n = n - 4; }
			else { height = height - 4; }
		}
		if ((stat & 0x8000) != 0)
		{
			draw_ptn(app, 247, x - ((n - 1) << 2), y - ((height - 1) << 2));
		}

		return (ret);
	}

	/// <summary>
	/// Adds one to the counter for a place in the four-entry table, taking the first entry that is
	/// 0 or already holds that place. With -1, entry 0 always matches and is rewritten with
	/// scr_hensu[229]. When all four entries hold other places, nothing is recorded.
	/// </summary>
	void map_item_max_add(GameLib app, int tbox_pla_no, int tbox_idx)
	{
		int a;

		for (a = 0; a < 4; a++)
		{
			if ((app.map_item_max_keep_tbl[a][0] == 0) || (app.map_item_max_keep_tbl[a][0] == tbox_pla_no)
				|| (tbox_pla_no == -1))
			{
				if (tbox_pla_no == -1) { tbox_pla_no = app.scr_hensu[229]; }

				app.tbox_map_idx_tbl[tbox_idx] = (sbyte)tbox_pla_no;

				app.map_item_max_keep_tbl[a][0] = (sbyte)tbox_pla_no;
				app.map_item_max_keep_tbl[a][1]++;
				break;
			}
		}

		return;
	}

	/// <summary>
	/// Returns the counter of the first entry holding sav_pla_no, or 0 when none does.
	/// </summary>
	int map_item_max_get(GameLib app, int sav_pla_no)
	{
		int a;
		int ret = 0;

		for (a = 0; a < 4; a++)
		{
			if (app.map_item_max_keep_tbl[a][0] == sav_pla_no)
			{
				ret = app.map_item_max_keep_tbl[a][1];
				break;
			}
		}

		return (ret);
	}
}
