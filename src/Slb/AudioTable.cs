/*
 * Pairs a name with a flag that gives its kind of sound. The CH_ constants number the playback
 * channels, and the AFLG_ constants are the values that flag takes.
 */
namespace Slb {
	public class AudioTable {
		public const int CH_BGM = 0;
		public const int CH_SE = 1;
		public const int CH_SE_MAX = 3;
		public const int CH_ZIN = 4;

		public const int AFLG_NULL = 0;
		public const int AFLG_SE = 1;
		public const int AFLG_BGM = 2;
		public const int AFLG_ZIN = 3;

		public string name;
		public int flg;

		//--------------------------------------------------------------
		//●コンストラクタ
		public AudioTable( string _name, int _flg ) {
			name = _name;
			flg = _flg;
		}
	}
}
