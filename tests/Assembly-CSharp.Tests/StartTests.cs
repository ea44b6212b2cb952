using System.Collections.Generic;
using System.IO;
using System.Reflection;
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

	[Fact]
	public void AResumeOnTheTitleReloadsTheMapImagesAndTheMusicComesBack()
	{
		if (Directory.Exists(Application.persistentDataPath))
		{
			Directory.Delete(Application.persistentDataPath, true);
		}
		GameObject prefab = Player.BuildScene();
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
