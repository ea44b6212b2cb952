// Stands in for the Unity player: builds the scene the scripts look up, calls Start once, then
// Update and OnPreRender each frame. Each line of standard input is one frame and names the keys
// held in it by their KeyCode names, and "touch:X,Y" holds a finger at that screen pixel (origin at
// the bottom left, as Unity gives it); "pause" and "resume" call OnApplicationPause.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Player
{
	// Where the finger was in the last frame, if it was down.
	private static Vector2? lastTouch;

	public static int Main(string[] args)
	{
		int frames = int.MaxValue;
		for (int i = 0; i + 1 < args.Length; i++)
		{
			if (args[i] == "--frames")
			{
				frames = int.Parse(args[i + 1]);
			}
		}
		GameObject prefab = BuildScene();
		HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();
		StartNew(prefab, started);
		for (int frame = 0; frame < frames; frame++)
		{
			string line = Console.In.ReadLine();
			if (line == null)
			{
				break;
			}
			line = line.Trim();
			if (line == "pause" || line == "resume")
			{
				Send(Behaviours(prefab), "OnApplicationPause", line == "pause");
				continue;
			}
			List<KeyCode> keys = new List<KeyCode>();
			Vector2? touch = null;
			foreach (string name in line.Split(' ', StringSplitOptions.RemoveEmptyEntries))
			{
				string[] xy = name.StartsWith("touch:") ? name.Substring(6).Split(',') : null;
				if (xy != null && xy.Length == 2 && float.TryParse(xy[0], out float x) && float.TryParse(xy[1], out float y))
				{
					touch = new Vector2(x, y);
				}
				else if (Enum.TryParse(name, out KeyCode key))
				{
					keys.Add(key);
				}
				else
				{
					Console.Error.WriteLine("unknown key: " + name);
				}
			}
			Frame(prefab, started, keys, touch);
			if (Application.quitRequested)
			{
				break;
			}
		}
		return 0;
	}

	// One frame: new behaviours start, then every behaviour updates and the camera renders.
	public static void Frame(GameObject prefab, HashSet<MonoBehaviour> started, IEnumerable<KeyCode> keys, Vector2? touch = null)
	{
		Time.NextFrame();
		Touch[] touches = new Touch[0];
		if (touch != null)
		{
			TouchPhase phase = lastTouch == null ? TouchPhase.Began : lastTouch.Equals(touch) ? TouchPhase.Stationary : TouchPhase.Moved;
			touches = new[] { new Touch { position = touch.Value, phase = phase } };
		}
		else if (lastTouch != null)
		{
			touches = new[] { new Touch { position = lastTouch.Value, phase = TouchPhase.Ended } };
		}
		lastTouch = touch;
		Input.SetHeldKeys(keys, touches);
		StartNew(prefab, started);
		Send(Behaviours(prefab), "Update");
		Send(Behaviours(prefab).Where(b => b.GetComponent<Camera>() != null), "OnPreRender");
	}

	// MainCamera (Camera, AudioSource, GSYS) with its child SEObject (AudioSource), and Particle,
	// whose ParticleScript copies a one-shot particle prefab that is kept out of the frame loop.
	public static GameObject BuildScene()
	{
		GameObject main = new GameObject("MainCamera");
		main.AddComponent<Camera>();
		main.AddComponent<AudioSource>();
		GameObject se = new GameObject("SEObject");
		se.AddComponent<AudioSource>();
		se.transform.parent = main.transform;
		GameObject prefab = new GameObject("particle");
		prefab.AddComponent<ParticleSystem>().loop = false;
		prefab.AddComponent<StarParticleController>();
		GameObject particle = new GameObject("Particle");
		particle.AddComponent<ParticleScript>().particle = prefab;
		main.AddComponent<GSYS>();
		return prefab;
	}

	public static void StartNew(GameObject prefab, HashSet<MonoBehaviour> started)
	{
		foreach (MonoBehaviour b in Behaviours(prefab).Where(b => started.Add(b)).ToArray())
		{
			Send(new[] { b }, "Start");
		}
	}

	private static IEnumerable<MonoBehaviour> Behaviours(GameObject prefab) =>
		UnityEngine.Object.FindObjectsOfType<MonoBehaviour>().Where(b => b.gameObject != prefab && b.enabled);

	// Unity calls these messages by name, whether the method is public or not.
	private static void Send(IEnumerable<MonoBehaviour> behaviours, string message, params object[] args)
	{
		foreach (MonoBehaviour b in behaviours.ToArray())
		{
			MethodInfo m = b.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (m != null && b)
			{
				m.Invoke(b, m.GetParameters().Length == 0 ? null : args);
			}
		}
	}
}
