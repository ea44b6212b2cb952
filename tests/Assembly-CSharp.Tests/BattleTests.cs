using System.Collections.Generic;
using Globals;
using UnityEngine;
using Xunit;

// A battle against the start map's group, played through the game's own frames from the field:
// the pad's confirm button is K going down, then P going up.
public class BattleTests
{
	private readonly GameObject prefab;
	private readonly HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();
	private readonly gameSystem gs;
	private readonly gameSystem.GameLib app;

	// A new game, through the intro and the title, to the field; the hero at 30 HP.
	public BattleTests()
	{
		prefab = StartTests.NewScene();
		Player.StartNew(prefab, started);
		Frames(100);
		Player.Frame(prefab, started, new KeyCode[0], new Vector2(480f, 320f));
		Frames(20);
		for (int i = 0; i < 2; i++)
		{
			Confirm();
			Frames(10);
		}
		Frames(40);
		gs = GlobalState.game_system;
		app = gs.gameLibWork;
		Assert.Equal(13, app.gamPha);
		// Level 1 of the hero, as the level rows give it: HP, strength, defence, speed; 20 exp to go.
		short[] h = app.scr_hensu;
		h[278] = h[298] = 30;
		h[310] = 11;
		h[318] = 6;
		h[326] = 5;
		gs.ply_next_lv[0] = 20;
		gs.ply_next_lv[1] = 40;
		h[668] = 20;
	}

	private void Frames(int count)
	{
		for (int i = 0; i < count; i++)
		{
			Player.Frame(prefab, started, new KeyCode[0]);
		}
	}

	private void Confirm()
	{
		Player.Frame(prefab, started, new[] { KeyCode.K });
		Player.Frame(prefab, started, new[] { KeyCode.P });
	}

	[Fact]
	public void AScriptBattleWonShowsTheResultsAndReturnsToTheField()
	{
		// \G(g=0,p=1) of a script: the battle against area 1's group, whose loss would end the game.
		app.scr_hensu[246] = 2;
		app.scr_hensu[247] = 0;
		app.scr_hensu[519] = gs.map_monster_group_tbl[1][0];
		int items = app.scr_flg[560 + 1];
		int gold = app.scr_hensu[242];
		int heroLow = 30;
		bool results = false;
		for (int i = 0; i < 100 && !(results && app.gamPha == 13); i++)
		{
			Confirm();
			Frames(4);
			heroLow = System.Math.Min(heroLow, (int)app.btl_chr_hp[0]);
			results |= app.btl_pha == 19;
		}
		Assert.True(results);
		Assert.Equal(13, app.gamPha);
		Assert.InRange(heroLow, 1, 29);
		// 20 exp: one level; 10 gold; item 1 twice, the drop and the monster's own item, both sure in
		// a battle that may not be fled.
		Assert.Equal(1, app.scr_hensu[273]);
		Assert.Equal(gold + 10, app.scr_hensu[242]);
		Assert.Equal(items + 2, app.scr_flg[560 + 1]);
	}

	[Fact]
	public void ALostEncounterOffersTheGameOverChoicesAndTheRetryFightsTheSameGroup()
	{
		// An encounter on area 1 with the hero at 1 HP: the field goes to the battle with the group
		// once the encounter's screen effect ends.
		app.scr_hensu[278] = 1;
		app.scr_hensu[519] = gs.map_monster_group_tbl[1][0];
		app.gamPha = gameSystem.KEY_DIR_19;
		for (int i = 0; i < 30 && app.gamPha != 39; i++)
		{
			Confirm();
			Frames(4);
		}
		Assert.Equal(39, app.gamPha);
		// Continue (100 KRP, none held), retry from the start, back to the title: the cursor
		// starts on the first; one step down and a confirm fight the battle again.
		Frames(10);
		Assert.Equal(0, app.selAsk);
		Player.Frame(prefab, started, new[] { KeyCode.DownArrow });
		Frames(10);
		Assert.Equal(1, app.selAsk);
		Confirm();
		Frames(5);
		Assert.Equal(34, app.gamPha);
		Assert.Equal(new short[] { 30, -1 }, new[] { app.btl_emy_no[0], app.mon_grp_tbl[1] });
		Assert.Equal(40, app.btl_chr_hp[1]);
	}
}
