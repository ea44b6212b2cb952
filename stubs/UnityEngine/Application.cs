// Stands in for the Unity engine: the application, time, logging and the device.
using System;
using System.Diagnostics;
using System.IO;

namespace UnityEngine
{
	// Unity's own numbers.
	public enum RuntimePlatform
	{
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, IPhonePlayer = 8, LinuxPlayer = 13,
	}

	public static class Application
	{
		// The folder for save files: ./save under the working folder, made when first asked for.
		public static string persistentDataPath
		{
			get
			{
				string path = Path.Combine(Directory.GetCurrentDirectory(), "save");
				Directory.CreateDirectory(path);
				return path;
			}
		}

		public static RuntimePlatform platform =>
			OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer :
			OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer : RuntimePlatform.LinuxPlayer;

		// Read by the player, which ends when the game asks to quit.
		public static bool quitRequested { get; private set; }

		public static void Quit() => quitRequested = true;

		// Opens nothing: there is no browser.
		public static void OpenURL(string url) { }
	}

	public static class Time
	{
		private static readonly Stopwatch clock = Stopwatch.StartNew();

		public static float realtimeSinceStartup => (float)clock.Elapsed.TotalSeconds;

		// Time at the start of this frame; a frame counts at most a third of a second, as in Unity.
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }

		private static float lastRealtime;

		// The player's hook: starts the next frame.
		public static void NextFrame()
		{
			float now = realtimeSinceStartup;
			deltaTime = Math.Min(now - lastRealtime, 1f / 3f);
			lastRealtime = now;
			time += deltaTime;
		}
	}

	public static class Debug
	{
		public static void Log(object message) => Console.Error.WriteLine(message);
	}

	public static class Handheld
	{
		// No motor here; it counts the requests.
		public static void Vibrate() { }
	}
}
