using System.Collections.Generic;
using Globals;
using UnityEngine;
using Xunit;

public class StartTests
{
	// Runs frames as the player does, holding the given keys for one frame each.
	private static void Frames(GameObject prefab, HashSet<MonoBehaviour> started, int count, params KeyCode[] keys)
	{
		for (int i = 0; i < count; i++)
		{
			Player.Frame(prefab, started, i == 0 ? keys : new KeyCode[0]);
		}
	}

	[Fact]
	public void TheGameStartsShowsTheTitleAndANewGameReachesTheField()
	{
		GameObject prefab = Player.BuildScene();
		HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();
		Player.StartNew(prefab, started);
		gameSystem.GameLib app = GlobalState.game_system.gameLibWork;

		// 32 frames of the start screen, then the title.
		Frames(prefab, started, 60);
		Assert.Equal(2, GlobalState.GameMode);
		Assert.Equal(7, app.gamPha);

		// The title takes its first press of the key pad's confirm button (K down, P up) as a
		// pick of "New Game" and the second as the choice.
		for (int i = 0; i < 2; i++)
		{
			Frames(prefab, started, 1, KeyCode.K);
			Frames(prefab, started, 10, KeyCode.P);
		}
		Assert.Equal(13, app.gamPha);
	}
}
