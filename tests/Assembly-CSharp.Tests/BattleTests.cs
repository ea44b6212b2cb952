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

	[Theory]
	[InlineData(30, 1)]
	[InlineData(1, 0)]
	public void AnArenaBattleWonMarksItsRuleClearedAndALostOneDoesNot(int hp, int cleared)
	{
		app.scr_hensu[278] = (short)hp;
		app.scr_hensu[242] = 100;     // rank 1's fee
		// Down, right and down to step 5,10, right along row 10 to 15,10, above the arena's person,
		// and face him; talk.
		StartTests.Hold(prefab, started, 2, KeyCode.DownArrow);
		StartTests.Hold(prefab, started, 4, KeyCode.RightArrow);
		StartTests.Hold(prefab, started, 12, KeyCode.DownArrow);
		StartTests.Hold(prefab, started, 20, KeyCode.RightArrow);
		StartTests.Hold(prefab, started, 2, KeyCode.DownArrow);
		Frames(5);
		Confirm();
		Frames(30);
		// Rank 1, its first rule, then yes (left) to the fee: its battle against group 1.
		Confirm();
		Frames(10);
		Confirm();
		Frames(10);
		Player.Frame(prefab, started, new[] { KeyCode.A });
		Player.Frame(prefab, started, new[] { KeyCode.Q });
		Confirm();
		Frames(30);
		Assert.Equal((34, 0), (app.gamPha, app.scr_hensu[242]));
		for (int i = 0; i < 100 && app.gamPha != 13; i++)
		{
			Confirm();
			Frames(4);
		}
		Frames(10);
		// The script goes on after the battle: rank 0 * 3 + rule 0, and the arena's flag is cleared.
		Assert.Equal((cleared, 0, 0), ((int)app.scr_flg[gameSystem.KEY_ALL_WORK_IDX], (int)app.scr_flg[87], (int)app.scr_hensu[3]));
	}

	[Fact]
	public void ATapInsideTheEscapeButtonRunsAway()
	{
		// An encounter; the button is 72 x 120 at (642, 66) of the 720 x 480 layout, which the
		// 960 x 640 screen shows 4/3 as large, its y from the bottom: its middle is (904, 472).
		app.scr_hensu[278] = 999;
		app.scr_hensu[519] = gs.map_monster_group_tbl[1][0];
		app.gamPha = gameSystem.KEY_DIR_19;
		Frames(60);
		for (int i = 0; i < 40 && app.gamPha != 13; i++)
		{
			Player.Frame(prefab, started, new KeyCode[0], new Vector2(904f, 472f));
			Frames(60);
		}
		Assert.Equal(13, app.gamPha);
		Assert.Equal(0, app.scr_hensu[273]);
	}
}
