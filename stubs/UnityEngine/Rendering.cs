// Stands in for the Unity engine: cameras, meshes, materials, textures and particles. They keep
// what they are given and draw nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum CameraClearFlags { Skybox = 1, Depth = 3 }

	public enum FilterMode { Point = 0, Bilinear = 1 }


	public enum TextureFormat { ARGB32 = 5 }

	// The device's screen; the game is laid out for 960x640.
	public static class Screen
	{
		public static int width { get; } = 960;
		public static int height { get; } = 640;
	}

	public class Camera : Behaviour
	{
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public int cullingMask { get; set; } = -1;
		public float depth { get; set; }
		public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;

		// The part of the screen that rect covers, in pixels.
		public int pixelWidth => (int)(Screen.width * rect.width);
		public int pixelHeight => (int)(Screen.height * rect.height);

		// Nothing here sets a custom matrix, so the camera always follows its transform and
		// projection settings: the resets have nothing to undo.
		public void ResetWorldToCameraMatrix()
		{
		}

		public void ResetProjectionMatrix()
		{
		}
	}

	public class Mesh : Object
	{
		private readonly List<int[]> subMeshes = new List<int[]> { new int[0] };

		public Vector3[] vertices { get; set; } = new Vector3[0];
		public Vector2[] uv { get; set; } = new Vector2[0];
		public Color[] colors { get; set; } = new Color[0];

		public int subMeshCount
		{
			get => subMeshes.Count;
			set
			{
				while (subMeshes.Count > value) subMeshes.RemoveAt(subMeshes.Count - 1);
				while (subMeshes.Count < value) subMeshes.Add(new int[0]);
			}
		}

		public void Clear()
		{
			vertices = new Vector3[0];
			uv = new Vector2[0];
			colors = new Color[0];
			for (int i = 0; i < subMeshes.Count; i++) subMeshes[i] = new int[0];
		}

		public void SetTriangles(int[] triangles, int submesh) => subMeshes[submesh] = triangles;
	}

	public class MeshFilter : Component
	{
		public Mesh mesh { get; set; }
	}

	public class Renderer : Component
	{
		public Material[] materials { get; set; } = new Material[0];
	}

	public class MeshRenderer : Renderer
	{
	}

	public class Shader : Object
	{
		internal readonly string source;

		internal Shader(string source)
		{
			this.source = source;
		}
	}

	public class Material : Object
	{
		// Built from shader source text.
		public Material(string contents)
		{
			shader = new Shader(contents);
		}

		public Shader shader { get; set; }
		public Texture mainTexture { get; set; }
	}

	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
		public uint updateCount { get; protected set; }
	}

	public class Texture2D : Texture
	{
		// Made on first use: most textures are only sized, never read back.
		private Color[] pixels;

		public TextureFormat format { get; }

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			this.width = width;
			this.height = height;
			this.format = format;
		}

		// Takes the size from the PNG or JPEG header; pixel data is not decoded. Like Unity,
		// data it cannot read leaves an 8x8 texture and false.
		public bool LoadImage(byte[] data)
		{
			int[] size = PngSize(data) ?? JpegSize(data);
			width = size?[0] ?? 8;
			height = size?[1] ?? 8;
			pixels = null;
			updateCount++;
			return size != null;
		}

		private static int BigEndian(byte[] d, int at, int bytes)
		{
			int v = 0;
			for (int i = 0; i < bytes; i++) v = v << 8 | d[at + i];
			return v;
		}

		private static int[] PngSize(byte[] d)
		{
			byte[] sig = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
			if (d == null || d.Length < 24 || d[12] != 'I' || d[13] != 'H' || d[14] != 'D' || d[15] != 'R') return null;
			for (int i = 0; i < 8; i++) if (d[i] != sig[i]) return null;
			return new[] { BigEndian(d, 16, 4), BigEndian(d, 20, 4) };
		}

		// Walks the JPEG segments to the first start-of-frame (SOF0..SOF15 but DHT, JPG, DAC).
		private static int[] JpegSize(byte[] d)
		{
			if (d == null || d.Length < 4 || d[0] != 0xFF || d[1] != 0xD8) return null;
			int p = 2;
			while (p + 9 < d.Length && d[p] == 0xFF)
			{
				int marker = d[p + 1];
				if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
				{
					return new[] { BigEndian(d, p + 7, 2), BigEndian(d, p + 5, 2) };
				}
				p += 2 + BigEndian(d, p + 2, 2);
			}
			return null;
		}

		private Color[] Pixels() => pixels ??= new Color[width * height];

		// Rows from the bottom up, as in Unity.
		public Color[] GetPixels(int miplevel) => (Color[])Pixels().Clone();

		// Copies from the screen, where nothing is drawn: the area reads back as black.
		public void ReadPixels(Rect source, int destX, int destY)
		{
			Color[] p = Pixels();
			for (int y = 0; y < (int)source.height && destY + y < height; y++)
			{
				for (int x = 0; x < (int)source.width && destX + x < width; x++)
				{
					p[(destY + y) * width + destX + x] = Color.black;
				}
			}
		}

		public void Apply() => updateCount++;
	}

	public class ParticleSystem : Component
	{
		private float startTime;

		public bool loop { get; set; } = true;
		public float duration { get; set; } = 5f;
		public float startLifetime { get; set; } = 5f;

		internal override void Attached()
		{
			base.Attached();
			startTime = Time.time;
		}

		// Nothing is emitted; a system that does not loop is alive until its last particle of
		// the last burst would have died.
		public bool IsAlive() => loop || Time.time - startTime < duration + startLifetime;
	}
}
