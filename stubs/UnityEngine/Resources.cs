// Stands in for the Unity engine: assets loaded by name from Assets/Resources under the working
// folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		public byte[] bytes { get; }

		internal TextAsset(byte[] bytes)
		{
			this.bytes = bytes;
		}

		public string text => Encoding.UTF8.GetString(bytes);
	}

	public static class Resources
	{
		// The kind of asset each file extension gives, tried in this order.
		private static readonly (string ext, Func<string, byte[], Object> make)[] kinds =
		{
			(".bytes", (n, b) => new TextAsset(b)),
			(".txt", (n, b) => new TextAsset(b)),
			(".png", Image),
			(".jpg", Image),
			(".wav", (n, b) => new AudioClip()),
			(".ogg", (n, b) => new AudioClip()),
			(".mp3", (n, b) => new AudioClip()),
			(".ttf", (n, b) => new Font(n)),
			(".otf", (n, b) => new Font(n)),
		};

		// Loaded assets by path; as in Unity, loading a loaded asset again gives the same object.
		private static readonly Dictionary<string, WeakReference<Object>> loaded = new Dictionary<string, WeakReference<Object>>();

		private static Object Image(string name, byte[] data)
		{
			Texture2D t = new Texture2D(2, 2, TextureFormat.ARGB32, false);
			t.LoadImage(data);
			return t;
		}

		// Null when no file has that name, as in Unity.
		public static Object Load(string path)
		{
			if (loaded.TryGetValue(path, out WeakReference<Object> r) && r.TryGetTarget(out Object held) && held)
			{
				return held;
			}
			string file = Path.Combine(Directory.GetCurrentDirectory(), "Assets", "Resources", path);
			foreach ((string ext, Func<string, byte[], Object> make) in kinds)
			{
				if (File.Exists(file + ext))
				{
					Object asset = make(Path.GetFileName(path), File.ReadAllBytes(file + ext));
					asset.name = Path.GetFileName(path);
					loaded[path] = new WeakReference<Object>(asset);
					return asset;
				}
			}
			return null;
		}

		public static void UnloadAsset(Object assetToUnload)
		{
			foreach (string path in loaded.Keys.ToArray())
			{
				if (loaded[path].TryGetTarget(out Object o) && ReferenceEquals(o, assetToUnload)) loaded.Remove(path);
			}
		}

		// Forgets the assets that nothing holds any more.
		public static void UnloadUnusedAssets()
		{
			foreach (string path in loaded.Keys.ToArray())
			{
				if (!loaded[path].TryGetTarget(out _)) loaded.Remove(path);
			}
		}
	}
}
