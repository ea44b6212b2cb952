/*
 * Fixed limits and codes shared across the game. FPS sets GSYS's frame timing, and SeMax and ChMax
 * size SoundDriver's clip and channel arrays. IMG_MAP_SET_MAX is the number of successful
 * map_img_set calls GSYS waits for after a resume.
 */
namespace Globals
{
	public class Def
	{
		public static readonly int NUL = -1;

		public static readonly int FPS = 15;

		public static readonly int TexMax = 80;

		public static readonly int SprMax = 1200;

		public static readonly int FontSprMax = 256;

		public static readonly int FillSprMax = 256;

		public static readonly int MAP_PARTS_MAX = 256;

		public static readonly int SeMax = 32;

		public static readonly int ChMax = 4;

		/// <summary>
		/// Sizes SoundDriver.audio_name, though the sound code only walks its first SeMax entries.
		/// </summary>
		public static readonly int SoundFileMax = 100;

		public static readonly int TEXT_FLG_SHADOW = 1;

		public static readonly int SPR_BLEND_NORMAL = 0;

		public static readonly int SPR_BLEND_HALF = 1;

		public static readonly int SPR_BLEND_ADD = 2;

		public static readonly int SPR_BLEND_LIGHT_OFF = 3;

		public static readonly int IMG_MAP_SET_JYOU = 1;

		public static readonly int IMG_MAP_SET_HIJYOU = 2;

		public static readonly int IMG_MAP_SET_BTL_MAP = 3;

		public static readonly int IMG_MAP_SET_FONT = 0;

		public static readonly int IMG_MAP_SET_MAX = 4;
	}
}
