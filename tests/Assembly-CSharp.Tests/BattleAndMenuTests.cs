using System;
using System.Linq;
using System.Reflection;
using Xunit;

// Battle, equipment, training hall and the point shop, through the game's own methods.
public class BattleAndMenuTests
{
	static object Call(object o, string name, params object[] a)
	{
		MethodInfo m = typeof(gameSystem).GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
			.Single(x => x.Name == name && x.GetParameters().Length == a.Length);
		return m.Invoke(o, a);
	}

	static int CallI(object o, string name, params object[] a) => Convert.ToInt32(Call(o, name, a));

	static (gameSystem gs, gameSystem.GameLib app) Make()
	{
		gameSystem gs = new gameSystem();
		gameSystem.GameLib app = gs.gameLibWork;
		Call(gs, "app_mem_init", app);
		// The seeds the game's own init gives its random generator.
		app.srnd_x = 123456789L;
		app.srnd_y = 362436069L;
		app.srnd_z = 521288629L;
		app.srnd_w = 88675123L;
		app.item_chk_cnt = 1;
		for (int i = 0; i < 4; i++)
		{
			app.scr_hensu[269 + i] = (short)i;
			app.scr_hensu[330 + i] = app.scr_hensu[334 + i] = app.scr_hensu[338 + i] = app.scr_hensu[533 + i] = -1;
		}
		return (gs, app);
	}

	// Four party slots (areas 0-3) and the given enemies (areas 6, 7...), all standing at 100 HP.
	static (gameSystem gs, gameSystem.GameLib app) Battle(int enemies)
	{
		var (gs, app) = Make();
		Call(gs, "btl_init", app);
		gs.btl_ply_max = 4;
		app.btl_emy_max = (short)enemies;
		app.btl_chr_max = (short)(4 + enemies);
		for (int i = 0; i < app.btl_chr_max; i++)
		{
			app.btl_chr_hp[i] = app.btl_chr_hp_write[i] = app.btl_chr_hp_max[i] = 100;
			app.btl_chr_area[i] = (short)(i < 4 ? i : 2 + i);
			gs.btl_act_que_tbl[i] = (short)i;
		}
		return (gs, app);
	}

	[Fact]
	public void BattleMessageShowsPushesDownAndExpires()
	{
		var (gs, app) = Battle(1);
		Call(gs, "btl_msg_log_set", app, "Hero", " attacks", 2);
		Call(gs, "btl_msg_log_set", app, "Fire", "", -1);
		Assert.Equal(("Fire", "Hero attacks"), (app.btl_msg_log_tbl, app.btl_msg_log_tbl2));
		// Each battle frame (btl_moji_disp) draws the log, then counts its timers down.
		Call(gs, "btl_msg_log_ctrl", app);
		Assert.Equal("Hero attacks", app.btl_msg_log_tbl2);
		Call(gs, "btl_msg_log_ctrl", app);
		Assert.Null(app.btl_msg_log_tbl2);
		for (int i = 0; i < 30; i++)
		{
			Call(gs, "btl_msg_log_ctrl", app);
		}
		Assert.Equal("Fire", app.btl_msg_log_tbl);
		// A kept line (-1) goes when the next turn starts, with whatever is below it.
		Call(gs, "btl_msg_log_set2", app, "Burns!", 5);
		Call(gs, "btl_data_ini", app);
		Assert.Equal((null, null), (app.btl_msg_log_tbl, app.btl_msg_log_tbl2));
		// A timed line still showing is left to the next turn.
		Call(gs, "btl_msg_log_set", app, "", "Preemptive strike!", 8);
		Call(gs, "btl_data_ini", app);
		Assert.Equal("Preemptive strike!", app.btl_msg_log_tbl);
	}

	[Fact]
	public void DoomCountsDownThreeTurnsThenEnds()
	{
		var (gs, app) = Battle(1);
		// As the lock skill sets it: counter KEY_DIR_3 on flag 67108864, starting at 6 of 9.
		Call(gs, "btl_chr_flg_set", app, 0, 67108864);
		Call(gs, "stat_counter_set", app, 0, gameSystem.KEY_DIR_3, 9, 9);
		app.btl_chr_stat_counter[0][gameSystem.KEY_DIR_3] = 6;
		var ends = Enumerable.Range(0, 3).Select(_ => CallI(gs, "stat_counter_reset", app, 0, gameSystem.KEY_DIR_3, 67108864, 1)).ToArray();
		Assert.Equal(new[] { 0, 0, 1 }, ends);
		Assert.Equal(0, app.btl_chr_flg[0] & 67108864);
	}

	[Fact]
	public void StatusWearsOffWithinItsTurnWindowAndTakesItsBonus()
	{
		var (gs, app) = Battle(1);
		var seen = new System.Collections.Generic.HashSet<int>();
		for (int trial = 0; trial < 200; trial++)
		{
			// Strength down (stat bits 34, counter 8) for 5 to 8 turns, as para_chg_dat_set gives it.
			Call(gs, "btl_stat_flg_set", app, 0, 2, 0);
			app.btl_chr_add_str[0] = -20;
			Call(gs, "stat_counter_set", app, 0, 8, 5, 8);
			int turn = 1;
			while (CallI(gs, "stat_counter_reset", app, 0, 8, gameSystem.KEY_DIR_21, 0) == 0)
			{
				turn++;
			}
			seen.Add(turn);
			Assert.Equal(0, app.btl_chr_stat[0] & 34);
			Assert.Equal(0, app.btl_chr_add_str[0]);
		}
		Assert.Equal(new[] { 5, 6, 7, 8 }, seen.OrderBy(x => x));
	}

	[Fact]
	public void AttackCursorStartsOnTheFrontmostLivingEnemy()
	{
		var (gs, app) = Battle(3);
		app.btl_pha = 7;
		app.btl_com_dat = 1;
		app.btl_chr_hp[4] = 0;      // area 6, fallen
		app.btl_chr_area[5] = 8;
		app.btl_chr_area[6] = 7;
		Call(gs, "fast_tag_set", app, 1);
		Assert.Equal(2, app.selUse);
		Assert.Equal(1, app.area_check);
		Assert.Equal(new short[] { 6, -1 }, app.btl_tag_set_tbl.Take(2));
		Assert.True(app.tag_set_flg);
	}

	// Items 10 and 11 heal the whole party (flag 1 << 30); item 11 revives (type KEY_DIR_9, flag 512).
	[Theory]
	[InlineData(10, new short[] { 0, 3 })]
	[InlineData(11, new short[] { 1 })]
	public void HitAllItemTakesTheLivingOrOnlyTheFallen(int item, short[] targets)
	{
		var (gs, app) = Battle(1);
		gs.item_effect_no_tbl[10][1] = 1 | 1 << 30;
		gs.item_dat_tbl[11][2] = gameSystem.KEY_DIR_9;
		gs.item_effect_no_tbl[11][1] = 512 | 1 << 30;
		app.btl_pha = 6;
		app.btl_com_dat = 3;
		app.have_item_list[0] = (short)item;
		app.itemIdx = 0;
		app.btl_chr_hp[1] = 0;
		app.btl_chr_hp[2] = 0;
		app.btl_chr_flg[2] = 524288;  // left the battle: neither healed nor revived
		Call(gs, "fast_tag_set", app, 0);
		Assert.Equal(targets, app.btl_tag_set_tbl.Take(app.tag_set_idx_max));
		Assert.Equal(targets[0], app.selUse);
	}

	[Fact]
	public void HealingItemInBattleHealsItsTargetAndIsUsedUp()
	{
		var (gs, app) = Battle(1);
		const int potion = 3;
		gs.item_dat_tbl[potion][2] = 2;               // HP type 2
		gs.item_effect_no_tbl[potion][1] = 1;
		gs.item_heal_hp_add_tbl[1] = 50;
		app.scr_flg[560 + potion] = 2;
		app.have_item_list[0] = potion;
		app.btl_chr_hp[1] = app.btl_chr_hp_write[1] = 30;
		app.btl_pha = 6;
		app.btl_com_dat = 3;
		Call(gs, "fast_tag_set_sub", app, 0, 0);
		app.selUse = 1;
		Call(gs, "fast_tag_set_sub", app, 0, 1);
		Call(gs, "btl_item_use_dat_set", app, 0, 1, 1);
		Assert.Equal((4, 14, 50), (app.btl_pha, app.btl_effect, app.btl_damage_point));
		Assert.Equal(1, app.scr_flg[560 + potion]);
		string[] names = (string[])typeof(gameSystem).GetField(gameSystem.japan ? "item_nam_tbl" : "e_item_nam_tbl", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
		Assert.Equal(names[potion], app.btl_msg_log_tbl);
		Call(gs, "btl_efe_draw", app, 1);
		int req = Enumerable.Range(0, 336).First(i => app.req_dam_tbl[i][0] == 1);
		Assert.Equal(50, app.req_dam_tbl_num[req]);
		Assert.Equal(gameSystem.KEY_DIR_19, app.btl_pha);
	}

	[Theory]
	[InlineData(0, 100, 124)]   // 100 * 100 / 100, 96% after the stat rules, front row 30% more
	[InlineData(1, 100, 77)]    // back row: a fifth less
	public void EnemyBlowDependsOnTheTargetsRow(int row, int atk, int expected)
	{
		var (gs, app) = Battle(1);
		app.btl_com_dat = 1;
		app.btl_chr_str[4] = (short)atk;
		app.btl_chr_def[0] = 100;
		gs.btl_chr_pos[0] = (sbyte)row;
		gs.btl_chr_pos[4] = 0;
		for (int i = 0; i < 20; i++)
		{
			int dam = CallI(gs, "btl_damage_get", app, 4, 0, 0);
			Assert.InRange(dam, expected - expected / 10, expected + expected / 10);
		}
	}

	[Fact]
	public void WinExperienceQueuesLevelUpsAndTheNextNeed()
	{
		var (gs, app) = Battle(1);
		gs.ply_next_lv[5] = 100;
		gs.ply_next_lv[6] = 200;
		gs.ply_next_lv[7] = 400;
		app.scr_hensu[273 + 0] = 4;          // shown as level 5
		Call(gs, "sint_set", app, app.scr_hensu, 668, 30);
		app.scr_hensu[273 + 1] = 4;
		Call(gs, "sint_set", app, app.scr_hensu, 668 + 2, 30);
		Call(gs, "sint_set", app, app.scr_hensu, 278 + 0, 10);  // HP
		Call(gs, "sint_set", app, app.scr_hensu, 278 + 2, 0);   // fallen
		Call(gs, "exp_dat_set", app, 0, 200);
		Call(gs, "exp_dat_set", app, 0, 50);
		Call(gs, "exp_dat_set", app, 1, 200);
		// 30 + 100 + 200 are needed for two levels; 250 leaves 80 of the third.
		Assert.Equal(2, app.lvup_cnt[3][0]);
		Assert.Equal(80, CallI(gs, "sint_get", app, app.scr_hensu, 668));
		Assert.Equal(0, app.lvup_cnt[3][1]);
		Assert.Equal(30, CallI(gs, "sint_get", app, app.scr_hensu, 668 + 2));
	}

	[Fact]
	public void BestEquipmentTakesTheStrongestOwnedWeapon()
	{
		var (gs, app) = Make();
		int[] str = { 10, 30, 20 };
		for (int k = 0; k < 3; k++)
		{
			int wep = 53 + k;
			gs.item_dat_tbl[wep][0] = 1;      // weapon kind
			gs.item_dat_tbl[wep][3] = 1;      // character 0 may wield it
			gs.wep_str_tbl[wep - 52] = (short)str[k];
			app.scr_flg[560 + wep] = 1;
		}
		Call(gs, "item_soubi", app, 0, 53, 0, -1);
		app.selEqu = 0;
		Call(gs, "soubi_list_set", app, 0, 0);
		Call(gs, "saikyou_soubi_set", app, 0);
		Assert.Equal(54, app.scr_hensu[330]);
		Assert.Equal(new sbyte[] { 1, 0, 1 }, app.scr_flg.Skip(560 + 53).Take(3));
	}

	[Fact]
	public void EachSubSlotKeepsItsOwnAccessory()
	{
		var (gs, app) = Make();
		gs.item_dat_tbl[200][0] = 2;  // accessory of the first sub slot
		gs.item_dat_tbl[201][0] = 8;  // accessory of the second
		app.scr_flg[560 + 200] = app.scr_flg[560 + 201] = 1;
		Call(gs, "item_soubi", app, 1, 200, 0, -1);
		Call(gs, "item_soubi", app, 3, 201, 0, -1);
		// 338 and 533 are the two accessory slots (ijyou_soubi_chk, con).
		Assert.Equal((200, 201), (app.scr_hensu[338], app.scr_hensu[533]));
		Assert.Equal(2, CallI(gs, "ace_soubi_chk", app, 0, 200) + CallI(gs, "ace_soubi_chk", app, 0, 201));
	}

	[Fact]
	public void TrainingHallMovesWeaponLevelsForSixGoldAPoint()
	{
		var (gs, app) = Make();
		app.player_max = 1;
		app.scr_hensu[330] = 53;
		app.scr_hensu[689 + 1] = 10;    // equipped weapon's level
		app.scr_hensu[689 + 2] = 20;    // source weapon 54
		app.doujyo_tenkan_wep_no[0] = 54;
		app.selGrp = 1;                 // the execute row
		Call(gs, "sint_set", app, app.scr_hensu, 242, 100);
		app.joyTrg = gameSystem._KEY_DIR_SELECT;
		Call(gs, "DojoControl", app);
		Assert.Equal(0, app.selSys);    // 120G needed
		Call(gs, "sint_set", app, app.scr_hensu, 242, 500);
		Call(gs, "DojoControl", app);
		Assert.Equal(1, app.selSys);
		app.selAsk = 0;
		Call(gs, "DojoControl", app);
		Assert.Equal(380, CallI(gs, "sint_get", app, app.scr_hensu, 242));
		Assert.Equal((30, 0), (app.scr_hensu[689 + 1], app.scr_hensu[689 + 2]));
		Assert.Equal(9999, app.doujyo_tenkan_wep_no[0]);
	}

	[Fact]
	public void PointShopOffersNoReviewRowWhileTheTamperCheckFails()
	{
		var (gs, app) = Make();
		gs.crack_flg = CallI(gs, "crack_chk");
		app.selGrp = 0;
		Call(gs, "kakin_sel_ctrl_init", app);
		Assert.Equal(3, app.selMax);
	}

	[Fact]
	public void BuyingPointsAddsNoPoints()
	{
		var (gs, app) = Make();
		Call(gs, "sint_set", app, app.kakin_hensu, 0, 0);
		// The shop's "buy points" row, answered yes.
		app.selSys = 1;
		app.selGrp = 1;
		app.selAsk = 0;
		app.joyTrg = gameSystem._KEY_DIR_SELECT;
		Call(gs, "kakin_chk_ctrl", app);
		Assert.Equal(1, app.kakin_jump_flg);
		// After the save it asks the store (kakin_jump_flg + 5), then waits for the dialog.
		gs.kakin_req_flg = app.kakin_jump_flg + 5;
		gs.game_exec();
		Assert.Equal((8, "buy"), (gs.kakin_req_flg, Binding.pointRequest));
		gs.game_exec();
		Assert.Equal(0, gs.kakin_req_flg);
		Assert.Equal(0, CallI(gs, "sint_get", app, app.kakin_hensu, 0));
	}

	[Fact]
	public void ShopItemNeedsEnoughPoints()
	{
		var (gs, app) = Make();
		Call(gs, "sint_set", app, app.kakin_hensu, 0, 0);
		// The first line: ten of item 33 for 100 points.
		app.have_item_list[0] = 0;
		app.have_item_list_max = 1;
		app.selSys = 1;
		app.selGrp = 0;
		app.selItm = 2;
		app.joyTrg = gameSystem._KEY_DIR_SELECT;
		Call(gs, "kakin_chk_ctrl", app);
		Assert.Equal(2, app.selItm);
		// With points held the same choice asks, and yes spends them on the item.
		Call(gs, "sint_set", app, app.kakin_hensu, 0, 150);
		Call(gs, "kakin_chk_ctrl", app);
		Assert.Equal(3, app.selItm);
		app.selAsk = 0;
		Call(gs, "kakin_chk_ctrl", app);
		Assert.Equal((10, 50), ((int)app.scr_flg[560 + 33], CallI(gs, "sint_get", app, app.kakin_hensu, 0)));
	}
}
