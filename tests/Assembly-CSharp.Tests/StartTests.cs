using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using Globals;
using UnityEngine;
using Xunit;

public class StartTests
{
	// Runs frames as the player does, holding the given keys for the first of them.
	private static void Frames(GameObject prefab, HashSet<MonoBehaviour> started, int count, params KeyCode[] keys)
	{
		for (int i = 0; i < count; i++)
		{
			Player.Frame(prefab, started, i == 0 ? keys : new KeyCode[0]);
		}
	}

	[Fact]
	public void AFirstStartShowsTheIntroThenTheTitleAndANewGameReachesTheField()
	{
		GameObject prefab = NewScene();
		HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();
		Player.StartNew(prefab, started);
		gameSystem.GameLib app = GlobalState.game_system.gameLibWork;

		// 32 frames of the start screen, then the intro page that only a first start shows, and
		// that takes no input for its first three seconds.
		Frames(prefab, started, 100);
		Assert.Equal(2, GlobalState.GameMode);
		Assert.Equal(110, app.gamPha);

		// A tap anywhere leaves the intro for the logos and the title.
		Player.Frame(prefab, started, new KeyCode[0], new Vector2(480f, 320f));
		Frames(prefab, started, 20);
		Assert.Equal(7, app.gamPha);
		Assert.DoesNotContain((sbyte)0, app.sys_save[102..109]);   // each pad slot has its default button

		// The title takes the first press of the key pad's confirm button (K down, P up) as a pick
		// of "New Game" and the second as the choice.
		for (int i = 0; i < 2; i++)
		{
			Frames(prefab, started, 1, KeyCode.K);
			Frames(prefab, started, 10, KeyCode.P);
		}
		Assert.Equal(13, app.gamPha);
	}

	// Frames holding the key in every one of them, as an arrow key is held down, then one without:
	// a key pressed as another is let go would walk diagonally.
	internal static void Hold(GameObject prefab, HashSet<MonoBehaviour> started, int count, KeyCode key)
	{
		for (int i = 0; i < count; i++)
		{
			Player.Frame(prefab, started, new[] { key });
		}
		Frames(prefab, started, 1);
	}

	// The pad's confirm button: K goes down, P comes up.
	private static void Confirm(GameObject prefab, HashSet<MonoBehaviour> started)
	{
		Frames(prefab, started, 1, KeyCode.K);
		Frames(prefab, started, 5, KeyCode.P);
	}

	// Whether the last frame queued texture tno as a size x size square at (x, y).
	private static bool Drawn(int tno, float x, float y, float size)
	{
		for (int i = 0; i < gameSystem.req_tno.Length; i++)
		{
			Vector3[] v = gameSystem.req_vert[i];
			if (gameSystem.req_tno[i] == tno && v[0].x == x && v[0].y == y && v[2].x == x + size && v[2].y == y + size)
			{
				return true;
			}
		}
		return false;
	}

	// The objects another start left in the scene would update along with this one's.
	internal static void ClearScene()
	{
		foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>())
		{
			UnityEngine.Object.Destroy(t.gameObject);
		}
	}

	// A first start's scene: no other scene left, no save.
	internal static GameObject NewScene()
	{
		ClearScene();
		if (Directory.Exists(Application.persistentDataPath))
		{
			Directory.Delete(Application.persistentDataPath, true);
		}
		return Player.BuildScene();
	}

	// A first start: the intro takes a tap once three seconds have passed; then New Game on the title.
	private static gameSystem.GameLib NewGame(GameObject prefab, HashSet<MonoBehaviour> started)
	{
		Player.StartNew(prefab, started);
		Frames(prefab, started, 60);
		for (int i = 0; i < 10; i++)
		{
			Thread.Sleep(340);
			Frames(prefab, started, 1);
		}
		Player.Frame(prefab, started, new KeyCode[0], new Vector2(480f, 320f));
		Frames(prefab, started, 20);
		Confirm(prefab, started);
		Confirm(prefab, started);
		Frames(prefab, started, 20);
		return GlobalState.game_system.gameLibWork;
	}

	[Fact]
	public void ANewGameWalksTheStartMapMeetsWallsTalksWarpsAndShowsTheMiniMap()
	{
		GameObject prefab = NewScene();
		HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();
		try
		{
			gameSystem.GameLib app = NewGame(prefab, started);

			// The start map (field 12): the hero as one 40 x 40 cell at step 3,3, and, while he
			// stands, the mini map's picture in its window at the top left.
			Assert.Equal(48, app.mapNum);
			Array.Fill(gameSystem.req_tno, -1);
			Frames(prefab, started, 1);
			Assert.True(Drawn(GlobalState.game_system.all_img[0], 120, 120, 40));
			Assert.True(Drawn(GlobalState.game_system.all_img[42], 4, 52, 96));

			// Up: the wall border stops him one step below the top.
			Hold(prefab, started, 10, KeyCode.UpArrow);
			Assert.Equal(40, app.gchr_y[0]);

			// Back down and one step right, facing the person: his page asks, Down picks No, and
			// its answer closes; then the hero walks again.
			Hold(prefab, started, 4, KeyCode.DownArrow);
			Hold(prefab, started, 2, KeyCode.RightArrow);
			Frames(prefab, started, 5);
			Confirm(prefab, started);
			Assert.Equal(1, app.scr_hensu[3]);
			Frames(prefab, started, 30);
			Assert.Equal(4, app.uin_cnt);
			Hold(prefab, started, 1, KeyCode.DownArrow);
			Frames(prefab, started, 5);
			Confirm(prefab, started);
			Assert.Equal(1, app.scr_hensu[4]);
			Confirm(prefab, started);
			Assert.Equal(0, app.scr_hensu[3]);
			Assert.Equal(0, app.scr_flg[36]);
			Hold(prefab, started, 2, KeyCode.LeftArrow);
			Assert.Equal(120, app.gchr_x[0]);

			// Five steps down is the warp to field 13; two steps left there, its warp back.
			Hold(prefab, started, 10, KeyCode.DownArrow);
			Frames(prefab, started, 10);
			Assert.Equal(52, app.mapNum);
			Hold(prefab, started, 4, KeyCode.LeftArrow);
			Frames(prefab, started, 10);
			Assert.Equal(48, app.mapNum);
			Assert.Equal(200, app.gchr_x[0]);
			Assert.Equal(320, app.gchr_y[0]);
		}
		finally
		{
			ClearScene();
		}
	}

	[Fact]
	public void TheStartMapsPersonsRunTheirEventsGiftAndShopThroughTheScript()
	{
		GameObject prefab = NewScene();
		HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();
		try
		{
			gameSystem.GameLib app = NewGame(prefab, started);
			// Down, right and down to step 7,10, above the gift person, and face him.
			Hold(prefab, started, 2, KeyCode.DownArrow);
			Hold(prefab, started, 8, KeyCode.RightArrow);
			Hold(prefab, started, 12, KeyCode.DownArrow);
			Hold(prefab, started, 2, KeyCode.DownArrow);
			Frames(prefab, started, 5);
			Confirm(prefab, started);
			Frames(prefab, started, 30);
			// Three healing items, weapon 53, orb 196 and 5000G (gold's low word at 242).
			Assert.Equal((6, 3, 1, 1), (app.scr_hensu[3], (int)app.scr_flg[560 + 1], (int)app.scr_flg[560 + 53], (int)app.scr_flg[560 + 196]));
			Assert.Equal((5000, 0), (app.scr_hensu[242], app.scr_hensu[243]));
			Confirm(prefab, started);
			Assert.Equal(0, app.scr_hensu[3]);
			// A second talk only gets a line: the gift is given once.
			Frames(prefab, started, 5);
			Confirm(prefab, started);
			Frames(prefab, started, 30);
			Assert.Equal((6, 3, 5000), (app.scr_hensu[3], (int)app.scr_flg[560 + 1], app.scr_hensu[242]));
			Confirm(prefab, started);

			// Two steps right, the shop: its first answer opens shop 1's item list (the talk
			// block's EC tag) once its page is closed.
			Hold(prefab, started, 8, KeyCode.RightArrow);
			Hold(prefab, started, 2, KeyCode.DownArrow);
			Frames(prefab, started, 5);
			Confirm(prefab, started);
			Frames(prefab, started, 40);
			Confirm(prefab, started);
			Frames(prefab, started, 10);
			Confirm(prefab, started);
			Frames(prefab, started, 10);
			Assert.Equal((1, 1, 20), ((int)app.scr_hensu[537], (int)app.shop_item_list[0], app.shop_price_list[0]));
		}
		finally
		{
			ClearScene();
		}
	}

	[Fact]
	public void AResumeOnTheTitleReloadsTheMapImagesAndTheMusicComesBack()
	{
		GameObject prefab = NewScene();
		HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();
		Player.StartNew(prefab, started);
		Frames(prefab, started, 100);
		Player.Frame(prefab, started, new KeyCode[0], new Vector2(480f, 320f));
		Frames(prefab, started, 20);
		AudioSource music = GlobalState.main_camear.audio;
		Assert.True(music.isPlaying);

		// As the player sends it: pause, frames, resume.
		GSYS sys = GlobalState.base_camera.GetComponent<GSYS>();
		MethodInfo pause = typeof(GSYS).GetMethod("OnApplicationPause", BindingFlags.Instance | BindingFlags.NonPublic);
		pause.Invoke(sys, new object[] { true });
		Frames(prefab, started, 5);
		Assert.False(music.isPlaying);
		pause.Invoke(sys, new object[] { false });
		Frames(prefab, started, 40);
		Assert.Equal(0, GlobalState.game_system.map_img_set_flg);
		Assert.NotNull(gameSystem.TextureTable[199]);
		Assert.True(music.isPlaying);
		Assert.Equal(7, GlobalState.game_system.gameLibWork.gamPha);
	}
}
