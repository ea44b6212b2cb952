using System;
using System.Linq;
using System.Reflection;
using Xunit;

// The field menu's results from a new game: the hero's level rows, the healing item, the
// weapons, the learned skill, the status, the quest list and the monster guide. Items come as
// a script gives them (item_chk), keys as the menu reads them, one menu_ctrl a frame.
public class FieldMenuTests
{
	private readonly gameSystem gs = new gameSystem();
	private readonly gameSystem.GameLib app;

	public FieldMenuTests()
	{
		app = gs.gameLibWork;
		Call("app_mem_init", app);
		Call("game_data_init", app);
	}

	private object Call(string name, params object[] a)
	{
		MethodInfo m = typeof(gameSystem).GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
			.Single(x => x.Name == name && x.GetParameters().Length == a.Length);
		return m.Invoke(gs, a);
	}

	private int CallI(string name, params object[] a) => Convert.ToInt32(Call(name, a));

	private void Give(int item, int count)
	{
		app.item_chk_cnt = count;
		Call("item_chk", app, item, 1);
	}

	// One frame with the key pressed, then one with none.
	private void Key(long key)
	{
		app.joyTrg = app.joyCnt = key;
		Call("menu_ctrl", app);
		app.joyTrg = app.joyCnt = 0;
		Call("menu_ctrl", app);
	}

	// The menu as player_main opens it on the menu key (the field needs a map to get there),
	// then these keys.
	private void OpenMenu(params long[] keys)
	{
		app.mnuFlg = gameSystem.KEY_DIR_19;
		app.selMnu = 0;
		Call("sel_ctrl_sub_init", app, 2, 0, 6, 3, 1);
		app.player_max = (sbyte)CallI("player_num_get", app);
		foreach (long k in keys)
		{
			Key(k);
		}
	}

	private const long Select = gameSystem._KEY_DIR_SELECT, Right = 64L, Down = 8L;

	[Fact]
	public void HealingItemHealsTheHurtHeroByItsAmountAndIsUsedUp()
	{
		Give(1, 3);
		Call("sint_set", app, app.scr_hensu, 278, 5);
		// Items, the consumables, the first item, then the hero as its target.
		OpenMenu(Select, Select, Select, Select);
		Assert.Equal(5 + 20, CallI("chr_hp_get", app, 0, 1));
		Assert.Equal(2, app.scr_flg[560 + 1]);
	}

	[Fact]
	public void EquippingAWeaponChangesStrengthAndStrongestTakesTheStrongerOne()
	{
		Give(53, 1);
		Give(54, 1);
		Assert.Equal(8 + 3, CallI("chr_full_para_get", app, 0, 0));
		// Equipment, the hero, the weapon slot, then the list's second entry ("remove" first).
		OpenMenu(Right, Right, Select, Select, Select, Right, Select);
		Assert.Equal(53, app.scr_hensu[330]);
		Assert.Equal(8 + 6, CallI("chr_full_para_get", app, 0, 0));
		// Soft key 2 asks "strongest"; confirm.
		Key(512L);
		Key(Select);
		Assert.Equal(54, app.scr_hensu[330]);
		Assert.Equal(8 + 10, CallI("chr_full_para_get", app, 0, 0));
		Assert.Equal(new sbyte[] { 1, 1, 0 }, app.scr_flg.Skip(560 + 52).Take(3));
		// Past the ask, the slot below the weapon, its orb slot, takes the orb.
		Give(196, 1);
		Key(Select);
		Key(Down);
		Key(Select);
		Key(Select);
		Assert.Equal((196, 0), (app.scr_hensu[338], (int)app.scr_flg[560 + 196]));
	}

	[Fact]
	public void SkillScreenListsTheSkillTheStartWeaponTeaches()
	{
		OpenMenu(Right, Select, Select);
		Assert.Equal(new short[] { 0 }, app.have_item_list.Take(app.have_item_list_max));
	}

	[Fact]
	public void StatusOpensOnTheHeroOfLevelOne()
	{
		OpenMenu(Down, Select, Select);
		Assert.Equal((3, gameSystem.KEY_DIR_3), (app.selMnu, app.mnuFlg & gameSystem.KEY_DIR_3));
		// What the screen draws: max and current HP, strength and the weapon's share, the next
		// level's need.
		Assert.Equal((30, 30), (CallI("chr_hp_get", app, 0, 0), CallI("chr_hp_get", app, 0, 1)));
		Assert.Equal((8, 3), (app.scr_hensu[310] + app.scr_hensu[350] + app.scr_hensu[448], CallI("wep_atk_chg_chk", app, 0, 52)));
		Assert.Equal(20, CallI("sint_get", app, app.scr_hensu, 668));
		// A win of 25 exp makes one level, not 98.
		Call("exp_dat_set", app, 0, 25);
		Assert.Equal(1, app.lvup_cnt[3][0]);
	}

	[Fact]
	public void QuestAndGuideListsNumberFromOne()
	{
		// Quest 2 under way: the quest key lists rows 1..3, the third (Mq.03) quest 2.
		app.scr_flg[400 + 2] = 1;
		OpenMenu(512L);
		Assert.Equal(new short[] { 0, 1, 2 }, app.have_item_list.Take(app.have_item_list_max));
		// The guide: its monster rows (headings excluded) are numbered 1, 2, 3 ...
		app.have_item_list_max = 0;
		Call("paint_zukan_list_make", app);
		int[] rows = Enumerable.Range(0, app.have_item_list_max).Where(i => app.have_item_list[i] >= -1).ToArray();
		Assert.Equal(Enumerable.Range(1, 172), rows.Select(i => CallI("zukan_no_get", app, i)));
	}

	[Fact]
	public void NewGameOwnsOnlyTheStartWeaponSoTheTrainingHallOffersOnlyOwnedOnes()
	{
		Assert.Equal(0, app.scr_hensu[689]);
		Assert.All(app.scr_hensu.Skip(690).Take(91), v => Assert.Equal(-1, v));
		Give(54, 1);
		Assert.Equal(0, app.scr_hensu[689 + 2]);
		// The hall's weapon choice for the hero: "none", then the weapons owned but the one held.
		app.player_max = 1;
		app.joyTrg = Select;
		Call("DojoControl", app);
		Assert.Equal(new short[] { 9999, 54 }, app.have_item_list.Take(app.have_item_list_max));
	}
}
