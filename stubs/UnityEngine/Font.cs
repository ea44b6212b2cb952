// Stands in for the Unity engine: fonts and the immediate-mode GUI, with fixed glyph cells.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct CharacterInfo
	{
		public int index;
		public Rect uv;
		public Rect vert;
		public float width;
		public bool flipped;
	}

	// A dynamic font: each character asked for gets the next cell of its texture. A full texture
	// starts over empty, so earlier glyphs must be asked for again, as in Unity.
	public class Font : Object
	{
		private const int TextureSize = 1024;
		private readonly Dictionary<char, int> cells = new Dictionary<char, int>();

		public int fontSize { get; } = 22;
		public Material material { get; }

		public Font(string name)
		{
			this.name = name;
			material = new Material("Font") { mainTexture = new Texture2D(TextureSize, TextureSize, TextureFormat.ARGB32, false) };
		}

		// Advance of one character: half a cell below U+1100, a full cell above.
		internal static int Advance(char c, int size) => c < 0x1100 ? (size + 1) / 2 : size;

		public void RequestCharactersInTexture(string characters)
		{
			int cell = fontSize + 2;
			int perTexture = (TextureSize / cell) * (TextureSize / cell);
			foreach (char c in characters)
			{
				if (cells.ContainsKey(c)) continue;
				if (cells.Count == perTexture) cells.Clear();
				cells[c] = cells.Count;
			}
		}

		public bool GetCharacterInfo(char ch, out CharacterInfo info)
		{
			info = new CharacterInfo();
			if (!cells.TryGetValue(ch, out int k)) return false;
			int cell = fontSize + 2;
			int perRow = TextureSize / cell;
			float t = TextureSize;
			info.index = ch;
			info.width = Advance(ch, fontSize);
			info.uv = new Rect(k % perRow * cell / t, k / perRow * cell / t, info.width / t, fontSize / t);
			info.vert = new Rect(0f, 0f, info.width, -fontSize);
			return true;
		}
	}

	public class GUIContent
	{
		public string text;

		public GUIContent(string text)
		{
			this.text = text;
		}
	}

	public class GUIStyle
	{
		public Font font;
		public int fontSize;
		public RectOffset margin = new RectOffset();
		public RectOffset padding = new RectOffset();

		// The built-in font is taken as 16 pixels.
		public Vector2 CalcSize(GUIContent content)
		{
			int size = fontSize > 0 ? fontSize : font != null ? font.fontSize : 16;
			int w = 0;
			foreach (char c in content.text) w += Font.Advance(c, size);
			return new Vector2(w + padding.horizontal, size + padding.vertical);
		}
	}

	public class GUISkin : Object
	{
		public GUIStyle label { get; set; } = new GUIStyle();
	}

	// Draws nothing; it keeps the last label it was given.
	public static class GUI
	{
		public static GUISkin skin { get; set; } = new GUISkin();
		public static Color color { get; set; } = new Color(1f, 1f, 1f, 1f);

		// Draws nothing: the renderer is not rebuilt.
		public static void Label(Rect position, string text) { }
	}
}
