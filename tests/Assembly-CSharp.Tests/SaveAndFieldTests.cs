using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;

// Save data and the field: the numbers and bits kept in the variable arrays, save slots, a new
// game, play time, the map's scroll stops and the event script.
public class SaveAndFieldTests : IDisposable
{
	private readonly gameSystem gs = new gameSystem();
	private readonly gameSystem.GameLib app;
	private readonly string dir = Directory.CreateTempSubdirectory("savetest").FullName;

	public SaveAndFieldTests()
	{
		app = gs.gameLibWork;
		Call("app_mem_init", app);
		gs.mem_path = dir + "/";
	}

	public void Dispose() => Directory.Delete(dir, true);

	private object Call(string name, params object[] a)
	{
		MethodInfo m = typeof(gameSystem).GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
			.Single(x => x.Name == name && x.GetParameters().Length == a.Length);
		return m.Invoke(gs, a);
	}

	private int Sint(short[] d, int idx) => (int)Call("sint_get", app, d, idx);

	// Corrections of 100 + 10 * chr HP and 20 + chr SP on the level-1 row (30 HP, 10 SP).
	private void StatTables()
	{
		for (int c = 0; c < 4; c++)
		{
			gs.chr_stat_hosei[c][0] = (short)(100 + 10 * c);
			gs.chr_stat_hosei[c][1] = (short)(20 + c);
		}
		gs.ply_next_lv[0] = 30;
	}

	[Fact]
	public void GoldPastSixteenBitsIsAddedAndComparedAsTheShopDoes()
	{
		short[] h = app.scr_hensu;
		Call("sint_set", app, h, 242, 70000);
		Call("sint_add", app, h, 242, -5000);
		Assert.Equal(65000, Sint(h, 242));
		Call("sint_add", app, h, 242, 600);
		// Low word first, as the load list reads gold back (gameSystem.ScreenRoutine.cs).
		Assert.Equal(65600, (h[243] & 0xffff) << 16 | (h[242] & 0xffff));
		Assert.Equal(0, (int)Call("sint_cmp", app, h, 242, 65600));
		Assert.Equal(-1, (int)Call("sint_cmp", app, h, 242, 65601));
		Assert.Equal(1, (int)Call("sint_cmp", app, h, 242, 65599));
		// Experience to the next level may pass below 0 (gameSystem.EncounterMapNameAndItemLists.cs
		// caps it after the add).
		Call("sint_set", app, h, 668, 3);
		Call("sint_add", app, h, 668, -5);
		Assert.Equal(-2, Sint(h, 668));
	}

	[Fact]
	public void ChestBitsNumberFromOneLowBitFirstAsTheChestCounterReadsThem()
	{
		short[] h = app.scr_hensu;
		int at = 557 + 3 * 2;
		foreach (int bit in new[] { 1, 16, 17 })
		{
			Call("sint_bit_set", app, h, at, 2, bit, 1);
		}
		Call("sint_bit_set", app, h, at, 2, 5, 1);
		Call("sint_bit_set", app, h, at, 2, 5, 0);
		// The mask gameSystem.MenuControl.cs builds from the pair: chest idx is bit idx.
		int mask = (int)((h[at + 1] << 16) & 0xffff0000L | h[at] & 0xffff);
		Assert.Equal(1 << 0 | 1 << 15 | 1 << 16, mask);
		Assert.Equal(1, (int)Call("sint_bit_get", app, h, at, 2, 16));
		Assert.Equal(0, (int)Call("sint_bit_get", app, h, at, 2, 5));
		// Bits outside the field neither read nor touch the next map's pair.
		Call("sint_bit_set", app, h, at, 2, 33, 1);
		Call("sint_bit_set", app, h, at, 2, 0, 1);
		Assert.Equal(0, h[at + 2] | h[at - 1]);
		Assert.Equal(0, (int)Call("sint_bit_get", app, h, at, 2, 33));
	}

	// Writes the running game to slot as the save menu does (gameSystem.ScreenPhases.cs).
	private int SaveSlot(int slot)
	{
		Call("data_move_byte2byte", app.any_buff, app.scr_flg, 0, 0, 901);
		Call("data_move_short2byte", app.any_buff, app.scr_hensu, 901, 0, 1669);
		return (int)Call("data_idx_save", app, app.any_buff, 1 + slot, 0, 4239);
	}

	[Fact]
	public void SaveSlotIsWrittenReadBackAndSummedUpForTheSlotList()
	{
		StatTables();
		Call("game_data_init", app);
		short[] h = app.scr_hensu;
		h[270] = 2;
		Call("sint_set", app, h, 242, 123456);
		Call("sint_set", app, h, 278 + 4, 50);
		h[229] = 7;
		h[254] = 1; h[255] = 2; h[256] = 5;
		h[273 + 2] = 3;
		h[464 + 2] = 3;
		h[521 + 2] = 7;
		h[665] = 2;
		h[224] = 30;
		h[gameSystem.KEY_DIR_7] = 160;
		app.scr_flg[100] = -5;
		Assert.Equal(4239, SaveSlot(0));
		h[667] = 1;
		Assert.Equal(4239, SaveSlot(2));

		// The record: 901 flag bytes, then the variables as little-endian shorts.
		byte[] file = File.ReadAllBytes(Path.Combine(dir, "savedata1"));
		Assert.Equal(4239, file.Length);
		Assert.Equal(251, file[100]);
		Assert.Equal(new byte[] { 0x40, 0xe2, 0x01, 0x00 }, file.Skip(901 + 242 * 2).Take(4));
		Array.Clear(app.any_buff);
		Assert.Equal(4239, (int)Call("data_idx_load", app, app.any_buff, 1, 4239));
		short[] back = new short[1669];
		Call("data_move_byte2short", back, app.any_buff, 0, 901, 1669);
		h[667] = 0;
		Assert.Equal(h, back);
		Assert.Equal(-1, (int)Call("data_idx_load", app, app.any_buff, 2, 4239));

		Call("save_item_make", app);
		short[] d = app.sav_tmp_dat[0];
		Assert.Equal(new short[] { 1, 0, 3 }, app.sav_tmp_dat.Select(s => s[0]));
		Assert.Equal(new short[] { 1, 2, 5 }, d.Skip(1).Take(3));
		Assert.Equal(123456, (d[8] & 0xffff) << 16 | (d[7] & 0xffff));
		// The party, then the place.
		Assert.Equal(new short[] { 0, 2, -1, -1, 7 }, d.Skip(9).Take(5));
		string[] names = gameSystem.japan ? gameSystem.chr_name_tbl : gameSystem.e_chr_name_tbl;
		Assert.Equal(new[] { names[0], names[2], "", "" }, app.sav_tmp_dat_name[0]);
		// Character 2 as ply_stat_one_draw mode 10 reads it: HP, max HP, SP max, level, status.
		Assert.Equal(50, (d[21 + 4] & 0xffff) + ((d[22 + 4] & 0xffff) << 16));
		Assert.Equal(150, (d[51 + 4] & 0xffff) + ((d[52 + 4] & 0xffff) << 16));
		Assert.Equal(new short[] { 3, 32, 3, 7 }, new[] { d[15 + 2], d[59 + 2], d[39 + 2], d[65 + 2] });
		Assert.Equal(new short[] { 2, 30, 1 }, new[] { d[71], d[74], d[75] });
	}

	[Fact]
	public void NewGameClearsTheOldOneAndStartsTheHeroAloneAtFullHp()
	{
		StatTables();
		Array.Fill(app.scr_flg, (sbyte)7);
		Array.Fill(app.mem_flg, (sbyte)7);
		Array.Fill(app.scr_hensu, (short)7);
		Array.Fill(app.mem_hensu, (short)7);
		app.sys_save[gameSystem.KEY_DIR_0] = 2;
		Call("game_data_init", app);
		short[] h = app.scr_hensu;
		Assert.All(app.mem_hensu, v => Assert.Equal(0, v));
		Assert.All(app.scr_flg.Take(871), v => Assert.Equal(0, v));
		// No names entered.
		Assert.All(app.scr_flg.Skip(871).Take(20), v => Assert.Equal(-1, v));
		Assert.Equal(new short[] { 0, -1, -1, -1 }, h.Skip(269).Take(4));
		Assert.Equal(gameSystem.KEY_DIR_ANA_ALL3, h[330]);
		Assert.Equal(new short[] { -1, -1, -1 }, new[] { h[338], h[334], h[533] });
		for (int c = 0; c < 4; c++)
		{
			Assert.Equal(130 + 10 * c, Sint(h, 278 + 2 * c));
			Assert.Equal(130 + 10 * c, (int)Call("chr_hp_get", app, c, 0));
			Assert.Equal(30 + c, h[286 + c]);
			Assert.Equal(30, Sint(h, 668 + 2 * c));
		}
		Assert.Equal(0, Sint(h, 242));
		Assert.Equal(new short[] { 0, 0, 0, 0 }, h.Skip(250).Take(4));
		Assert.Equal(new short[] { 9999, 9999, -1, 2 }, new[] { h[245], h[545], h[428], h[665] });
		// The start field and country, as the script command clrsav gives them back.
		Assert.Equal(new short[] { 12, 0, 12 }, new[] { h[267], h[268], h[229] });
	}

	[Fact]
	public void ScriptGameCommandWithNoScreenStartsTheBattle()
	{
		app.gamPha = gameSystem.KEY_DIR_0;
		app.scr_hensu[246] = 2;
		app.scr_hensu[247] = 2;
		Call("paint_scr", app);
		Assert.Equal((32, 3), (app.gamPha, (int)app.scr_hensu[246]));
	}

	[Theory]
	[InlineData(13, 3, 1)]   // field 3, place 1
	[InlineData(207, 5, 2)]  // the map in use, reloaded
	public void WarpToAnotherMapLoadsItsFieldAndPlace(int worpMap, int field, int place)
	{
		app.gamPha = gameSystem.KEY_DIR_0;
		app.scr_hensu[267] = 5;
		app.scr_hensu[268] = 2;
		app.scr_hensu[6] = 6;
		app.worpMap = (short)worpMap;
		Call("game_end_chk", app);
		Assert.Equal(new[] { 11, field, place, 0 }, new[] { app.gamPha, app.scr_hensu[267], app.scr_hensu[268], app.scr_hensu[6] });
	}

	[Fact]
	public void PlayTimeIsTheSavedTimeWithTheTimeSinceStartStoppedWhileSuspended()
	{
		// 74 days in ms, every word with its top bit set where it can be: split as the save menu does.
		long saved = 0x1_8000_8000L;
		short[] h = app.scr_hensu;
		for (int i = 0; i < 4; i++)
		{
			h[250 + i] = (short)(saved >> (16 * i) & 0xffff);
		}
		Assert.Equal(saved, (long)Call("now_get_game_time", app));
		long now = gs.currentTimeMillis();
		app.startGameTime = now - 5000;
		long t = (long)Call("now_get_game_time", app);
		Assert.InRange(t, saved + 5000, saved + 5000 + 2000);
		app.suspendTime = now - 3000;
		Assert.Equal(saved + 2000, (long)Call("now_get_game_time", app));
	}

	[Theory]
	[InlineData(100, 100, 0, 0, 1200, 800, 0)]     // in a wide area: its edges
	[InlineData(1300, 100, 1200, 0, 1840, 400, 160)] // in a narrow area: centred
	[InlineData(1900, 1000, 0, 0, 2000, 1600, 0)]  // in none: the whole map
	public void ScrollStopsFollowTheAreaThePlayerStandsIn(int x, int y, int minX, int minY, int maxX, int maxY, int ofx)
	{
		app.map_size_x = 50;
		app.map_size_y = 40;
		app.map_cel_size = 40;
		app.scr_put_dot_size_x = 640;
		app.scr_stop[0] = new short[] { 0, 0, 1200, 800 };
		app.scr_stop[1] = new short[] { 1200, 0, 1520, 400 };
		app.scr_stop_cnt = 2;
		Call("map_stop_set", app, x, y);
		Assert.Equal(new[] { minX, minY, maxX, maxY, ofx, ofx != 0 ? 1 : 0 },
			new[] { app.scr_min_x, app.scr_min_y, app.scr_max_x, app.scr_max_y, app.map_stop_err_ofx, app.map_stop_err_flg });
	}

	[Fact]
	public void MapStopAreasAreReadFromTheMapsFileAndTheContinuePointPicksOne()
	{
		// Field 2, place 1 is row 9 of the map tables; its data is entry 0 of pack 999.
		Assert.Equal(9, (int)Call("map_idx_get", app, 2, 1));
		gs.map_ptn_chg_tbl[9] = new short[] { 999, 0 };
		byte[] areas = { 2, 0, 0, 0, 10, 10, 20, 20, 60, 50 };
		byte[] pack = new byte[] { 8, 0, 0, 0, (byte)(8 + areas.Length), 0, 0, 0 }.Concat(areas).ToArray();
		string res = Path.Combine("Assets", "Resources", "mbin2_999.bytes");
		Directory.CreateDirectory(Path.GetDirectoryName(res));
		File.WriteAllBytes(res, pack);
		try
		{
			app.map_cel_size = 40;
			app.map_size_x = 50;
			app.map_size_y = 40;
			app.scr_max_x = 2000;
			app.scr_max_y = 1600;
			app.scr_put_dot_size_x = 640;
			app.continue_flg = 1;
			app.scr_hensu[551] = 900;
			app.scr_hensu[552] = 900;
			Call("map_stop_get", app, 2, 1);
		}
		finally
		{
			File.Delete(res);
		}
		Assert.Equal(2, app.scr_stop_cnt);
		// The second area, its bottom kept inside the map.
		Assert.Equal(new short[] { 800, 800, 2000, 1600 }, app.scr_stop[1]);
		Assert.Equal(new[] { 800, 800, 2000, 1600 }, new[] { app.scr_min_x, app.scr_min_y, app.scr_max_x, app.scr_max_y });
		Assert.Equal(new[] { 800, 800, 2000, 1600 }, new[] { app.v2_scr_min_x[0], app.v2_scr_min_y[0], app.v2_scr_max_x[0], app.v2_scr_max_y[0] });
	}

	[Fact]
	public void WarpWithNoLeadCharacterIsSkippedWithItsOperand()
	{
		byte[] code = { 33, 1, 0, 24, 47, 1, 3, 0, 0 };   // warp to map 1, var 303 = 3, end
		code.Select(b => (sbyte)b).ToArray().CopyTo(app.scr_data, 0);
		app.scr_msg_idx = -1;
		app.eveChrCnt = 0;
		app.gchr_hp[0] = 0;
		Call("run_scr", app);
		Assert.Equal((0, 3), ((int)app.worpFlg, (int)app.scr_hensu[303]));
	}

	[Fact]
	public void AngleToAPointAboveIsTakenOnItsOwnSide()
	{
		Assert.Equal((short)37, Call("sub_deg_get", app, 0, 0, 4, -3));
		Assert.Equal((short)143, Call("sub_deg_get", app, 0, 0, -4, -3));
	}

	[Fact]
	public void EventScriptSetsFlagsAndVariablesComputesJumpsAndReturns()
	{
		byte[] code =
		{
			23, 100, 0, 1, 0,                 // 0: flag 100 = 1
			24, 44, 1, 0xd2, 0x04,            // 5: var 300 = 1234
			15, 252, 0, 7, 0,                 // 10: work(label 0) += 7
			18, 252, 1, 0, 0,                 // 15: work(label 1) /= 0 gives 0
			25, 100, 0, 1, 0, 252, 2,         // 20: flag 100 == 1: to label 2 (32)
			24, 45, 1, 1, 0,                  // 27..: skipped (var 301 = 1)
			26, 247, 0, 44, 1, 0xd3, 0x04, 252, 2, // 32: var 300 == 1235? no
			24, 46, 1, 9, 0,                  // 41: var 302 = 9
			30, 70, 0,                        // 46: call 70
			0,                                // 49: end
		};
		code.Select(b => (sbyte)b).ToArray().CopyTo(app.scr_data, 0);
		byte[] sub = { 24, 47, 1, 3, 0, 31 };   // 70: var 303 = 3, return
		sub.Select(b => (sbyte)b).ToArray().CopyTo(app.scr_data, 70);
		app.scr_label[0] = 100;
		app.scr_label[1] = 102;
		app.scr_label[2] = 32;
		app.scr_data[100] = 5;
		app.scr_data[102] = 50;
		app.scr_msg_idx = -1;
		app.eveChrCnt = 0;
		Call("run_scr", app);
		Assert.Equal(1, app.scr_flg[100]);
		Assert.Equal(new short[] { 1234, 0, 9, 3 }, app.scr_hensu.Skip(300).Take(4));
		Assert.Equal(new sbyte[] { 12, 0, 0, 0 }, app.scr_data.Skip(100).Take(4));
		Assert.Equal(50, app.scr_idx);
		Assert.Equal(0, app.ret_cnt);
	}
}
