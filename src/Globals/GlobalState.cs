/*
 * Holds program-wide static state that any code can reach without an instance: shared scene
 * objects, the main camera, a touch particle effect, the game system, the application directory
 * and a few flags. Every field starts empty or null except GameMode and rnd_num.
 */
using UnityEngine;
//--------------------------------------------------------------

namespace Globals {
	public class GlobalState {
		/// <summary>
		/// Starts at Def.NUL, so any code that reads it before a mode is assigned sees that value.
		/// </summary>
		public static int GameMode = Def.NUL;

		//● 各オブジェクト
		public static GameObject sys_object = null;
		public static GameObject stop_object = null;
		public static GameObject base_camera = null;
		public static GameObject base_light = null;
		public static GameObject base_atlas = null;
		public static GameObject base_font_sprite = null;
		public static GameObject fill_object = null;
		public static GameObject audio_object = null;
		public static Camera main_camear = null;
		public static GameObject map_sprite = null;
		public static GameObject map_sprite_clip = null;
		public static ParticleScript touch_particle = null;

		public static int rnd_num = 13;

		//--------------------------------------------------------------
		//● アプリケーションディレクトリ指定
		public static string app_dir = string.Empty;
		public static int mv_req_flg = 0;
		public static int sys_error_flg = 0;

		public static gameSystem game_system = null;
	}
}
