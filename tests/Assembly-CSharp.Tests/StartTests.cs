using System.Collections.Generic;
using System.IO;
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
		if (Directory.Exists(Application.persistentDataPath))
		{
			Directory.Delete(Application.persistentDataPath, true);
		}
		GameObject prefab = Player.BuildScene();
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

		// The title takes the first press of the key pad's confirm button (K down, P up) as a pick
		// of "New Game" and the second as the choice.
		for (int i = 0; i < 2; i++)
		{
			Frames(prefab, started, 1, KeyCode.K);
			Frames(prefab, started, 10, KeyCode.P);
		}
		Assert.Equal(13, app.gamPha);
	}
}
