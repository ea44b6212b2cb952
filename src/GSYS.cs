/*
 * Drives the game's per-frame loop on a Unity MonoBehaviour. Start sets up sound, the shared
 * gameSystem and frame timing. Update does one of two things: it paints a full-screen fill while
 * the app is paused, resuming or reloading map images, or it runs one game step through
 * system_exec and then sleeps to hold the frame rate. OnApplicationPause and OnPreRender share
 * static flags with Update, so a pause first waits for queued frames to render before cameras and
 * sound are shut down. Web view requests arrive through static methods that only store parameters
 * and a command index, and webViewCtrl carries them out at the end of the next system_exec.
 */
using Globals;
using Slb;
using System;
using System.Threading;
using UnityEngine;

public class GSYS : MonoBehaviour
{
	/// <summary>
	/// Carries the previous frame's oversleep, in the same 16.16 fixed-point milliseconds as the
	/// timers, so the next sleep is shortened by it.
	/// </summary>
	private long error;

	private static int snd_wait = 100;

	private static int back_bgm = -1;

	public static int fps;

	/// <summary>
	/// Target frame length in 16.16 fixed-point milliseconds, set in Start from fps.
	/// </summary>
	private long idealSleep;

	private long oldTime;

	/// <summary>
	/// Timestamps are milliseconds shifted left by 16, matching idealSleep.
	/// </summary>
	private long newTime;

	public float lastCollect;

	public float lastCollectNum;

	public static float delta;

	public static float lastDeltaTime;

	public static int allocRate;

	public float lastAllocSet = -9999f;

	public int lastAllocMemory;

	public static int allocMem;

	public static int collectAlloc;

	public static int peakAlloc;

	/// <summary>
	/// Set to 1 after each game frame and cleared by OnPreRender. drender_wait polls it to learn
	/// that a queued frame has gone through rendering.
	/// </summary>
	private static int render_wait_flg;

	private static int render_wait_flg_pre;

	/// <summary>
	/// Number of coming Update calls that only paint the full-screen fill. pause_draw_fill_cnt
	/// counts how many such frames actually ran, and OnApplicationPause checks that count.
	/// </summary>
	private static int pause_draw_cnt;

	private static int pause_draw_fill_cnt;

	private static int on_draw_image;

	private static int pause_set_flg;

	private int fno;

	private int fno2;

	private int offy;

	/// <summary>
	/// Frames left for the start screen in mode 1; mode 0 sets it to 32.
	/// </summary>
	private int game_init_wait;

	public static bool btl_release_tex_flg;

	public static bool btl_release_tex_flg2;

	public static bool game_btl_flg;

	/// <summary>
	/// Set by the sysFile reads. Update clears it and calls Resources.UnloadUnusedAssets once,
	/// right after the game step.
	/// </summary>
	public static byte res_unload_req_flg;

	/// <summary>
	/// Set when the app is paused. Update then paints only the fill until sys_pause_cnt runs out or
	/// a resume clears it.
	/// </summary>
	private static int sys_pause_flg;

	private static int sys_pause_cnt;

	private WebViewObject webViewObject;

	private static string webView_url;

	private static int webView_ml;

	private static int webView_mt;

	private static int webView_mr;

	private static int webView_md;

	/// <summary>
	/// Pending web view command: 1 opens, 2 closes, 0 means none. webViewCtrlSubIdx holds 1 for
	/// page up and 2 for page down, and it is only looked at when this index is 0.
	/// </summary>
	private static int webViewCtrlIdx;

	private static int webViewCtrlSubIdx;

	/// <summary>
	/// Order matters here. SoundDriver.snd_init looks up its audio source under
	/// GlobalState.base_camera, so the camera must be found first, and the sample table is
	/// registered and loaded before the game system starts.
	/// </summary>
	private void Start()
	{
		GlobalState.sys_error_flg = 0;
		GSYS.fps = Def.FPS;
		GlobalState.GameMode = 0;
		GlobalState.app_dir = Application.persistentDataPath + "/";
		GlobalState.app_dir = string.Empty;
		GlobalState.base_camera = GameObject.Find("MainCamera");
		GlobalState.main_camear = GlobalState.base_camera.GetComponent<Camera>();
		GlobalState.touch_particle = (ParticleScript)GameObject.Find("Particle").GetComponent("ParticleScript");
		SoundDriver.snd_init();
		SoundDriver.snd_table_set(GTbl.sample_table, 0, 0, 0);
		SoundDriver.snd_table_trans();
		GlobalState.game_system = new gameSystem();
		GlobalState.game_system.camera = GlobalState.main_camear;
		GlobalState.game_system.game_sys_init();
		this.error = 0L;
		// With fps 15, 65536000 / 15 = 4369066, which is about 66.67 ms in 16.16 fixed point.
		this.idealSleep = (long)(65536000 / GSYS.fps);
		this.newTime = (long)(Time.realtimeSinceStartup * 1000f) << 16;
		this.webViewInit();
	}

	/// <summary>
	/// Unity calls this before the camera renders, so clearing the flags here tells drender_wait
	/// that the queued frame reached rendering.
	/// </summary>
	private void OnPreRender()
	{
		GSYS.render_wait_flg = 0;
		GSYS.render_wait_flg_pre = 0;
	}

	/// <summary>
	/// Blocks until OnPreRender clears the flags, for at most 100 rounds. Each round sleeps 10 ms;
	/// once render_wait_flg_pre is 0, it also counts render_wait_flg down and sleeps 30 ms more.
	/// The wait therefore ends within about 4 seconds even if nothing renders, and both flags are
	/// cleared on exit.
	/// </summary>
	private void drender_wait()
	{
		for (int i = 0; i < 100 && GSYS.render_wait_flg > 0; i++)
		{
			Thread.Sleep(10);
			if (GSYS.render_wait_flg_pre == 0)
			{
				if (GSYS.render_wait_flg > 0)
				{
					GSYS.render_wait_flg--;
				}
				Thread.Sleep(30);
			}
		}
		GSYS.render_wait_flg = 0;
		GSYS.render_wait_flg_pre = 0;
	}

	/// <summary>
	/// Checks run in priority order and each early branch returns. mv_req_flg, the system pause,
	/// pause_draw_cnt and a map image reload each replace the game step with fill frames; the game
	/// step runs only when none of them is set.
	/// </summary>
	private void Update()
	{
		if (GlobalState.mv_req_flg != 0)
		{
			if (GlobalState.game_system != null)
			{
				GlobalState.game_system.req_init();
				GlobalState.game_system.g2d_req_init(GlobalState.game_system.layer_zoom[GlobalState.game_system.cam_layer]);
				// Paints and flushes a 960 by 640 rectangle, keeping the screen covered without
				// advancing the game.
				GlobalState.game_system.fillRectRGB(0, 0, 960, 640, -2147483648, 0, 1);
				GlobalState.game_system.req_flush(1);
				GlobalState.game_system.req_end();
			}
			return;
		}
		if (GSYS.sys_pause_flg != 0)
		{
			// sys_pause_cnt starts at 1000 in OnApplicationPause, so this branch lasts at most
			// 1000 frames unless a resume clears the flag first.
			if (GSYS.sys_pause_cnt > 0)
			{
				GSYS.sys_pause_cnt--;
			}
			else
			{
				GSYS.sys_pause_flg = 0;
			}
			if (GlobalState.game_system != null)
			{
				GlobalState.game_system.req_init();
				GlobalState.game_system.g2d_req_init(GlobalState.game_system.layer_zoom[GlobalState.game_system.cam_layer]);
				GlobalState.game_system.fillRectRGB(0, 0, 960, 640, -2147483648, 0, 1);
				GlobalState.game_system.req_flush(1);
				GlobalState.game_system.req_end();
			}
			return;
		}
		if (GSYS.pause_draw_cnt > 0)
		{
			GSYS.pause_draw_fill_cnt++;
			GSYS.pause_draw_cnt--;
			if (GlobalState.game_system != null)
			{
				GlobalState.game_system.req_init();
				GlobalState.game_system.g2d_req_init(GlobalState.game_system.layer_zoom[GlobalState.game_system.cam_layer]);
				GlobalState.game_system.fillRectRGB(0, 0, 960, 640, -2147483648, 0, 1);
				GlobalState.game_system.req_flush(1);
				GlobalState.game_system.req_end();
			}
			return;
		}
		// Reloads map images, one call per frame, after a resume. Each nonzero return of
		// map_img_set is counted; when the count reaches Def.IMG_MAP_SET_MAX (4), the reload ends
		// and two more fill frames are queued. The collections around the call free memory before
		// and after the images are built.
		if (GlobalState.game_system.map_img_set_flg != 0)
		{
			GC.Collect();
			GC.WaitForPendingFinalizers();
			GC.Collect();
			if (GlobalState.game_system.map_img_set(GlobalState.game_system.gameLibWork) != 0)
			{
				GlobalState.game_system.map_img_set_cnt++;
				if (GlobalState.game_system.map_img_set_cnt == Def.IMG_MAP_SET_MAX)
				{
					GlobalState.game_system.map_img_set_flg = 0;
					GSYS.pause_draw_cnt += 2;
				}
			}
			GC.Collect();
			GC.WaitForPendingFinalizers();
			GC.Collect();
			GlobalState.game_system.req_init();
			GlobalState.game_system.g2d_req_init(GlobalState.game_system.layer_zoom[GlobalState.game_system.cam_layer]);
			GlobalState.game_system.fillRectRGB(0, 0, 960, 640, -2147483648, 0, 1);
			GlobalState.game_system.req_flush(1);
			GlobalState.game_system.req_end();
			GlobalState.game_system.req_init();
			GlobalState.game_system.g2d_req_init(GlobalState.game_system.layer_zoom[GlobalState.game_system.cam_layer]);
			GlobalState.game_system.fillRectRGB(0, 0, 960, 640, -2147483648, 0, 1);
			GlobalState.game_system.req_flush(1);
			GlobalState.game_system.req_end();
			return;
		}
		else
		{
			// oldTime becomes the end of the previous sleep, so the time measured below covers the
			// whole game step.
			this.oldTime = this.newTime;
			// Repeats the game step while not_render_flg is set, so several logic steps can run in
			// one Unity frame before anything is shown.
			do
			{
				GlobalState.game_system.req_init();
				GlobalState.game_system.g2d_req_init(GlobalState.game_system.layer_zoom[GlobalState.game_system.cam_layer]);
				GlobalState.GameMode = this.system_exec(GlobalState.GameMode);
				if (GSYS.res_unload_req_flg != 0)
				{
					GSYS.res_unload_req_flg = 0;
					Resources.UnloadUnusedAssets();
				}
				GlobalState.game_system.not_flip_cnt_ctrl();
				GlobalState.game_system.req_flush(1);
				GlobalState.game_system.req_end();
			}
			while (GlobalState.game_system.not_render_flg != 0);
			// Marks a frame as queued; OnPreRender clears both flags once it is drawn.
			GSYS.render_wait_flg = 1;
			GSYS.render_wait_flg_pre = 1;
			this.newTime = (long)(Time.realtimeSinceStartup * 1000f) << 16;
			// The sleep is the ideal frame time, minus the time the step took, minus last frame's
			// oversleep. At 15 fps, a 40 ms step leaves about 26.67 ms, and if the last sleep
			// overran by 1 ms, about 25.67 ms. Anything under 131072 (2 ms) is raised to 2 ms.
			long num = this.idealSleep - (this.newTime - this.oldTime) - this.error;
			if (num < 131072L)
			{
				num = 131072L;
			}
			this.oldTime = this.newTime;
			// Shifting right by 16 turns the fixed-point value back into whole milliseconds.
			Thread.Sleep((int)(num >> 16));
			this.newTime = (long)(Time.realtimeSinceStartup * 1000f) << 16;
			// Actual minus requested sleep, carried into the next frame.
			this.error = this.newTime - this.oldTime - num;
			return;
		}
	}

	private int srnd(int num)
	{
		int num2 = GlobalState.rnd_num / 3;
		GlobalState.rnd_num = (GlobalState.rnd_num + 9 >> 1) + (GlobalState.rnd_num + 5);
		num2 %= num;
		return num2;
	}

	/// <summary>
	/// Mode 0 sets up the start screen and moves to mode 1. Mode 1 draws the start screen for 32
	/// frames, then calls init_start_end and moves to mode 2. Mode 2 runs game_exec each frame, and
	/// any other value does nothing. Web view commands are handled after the step in every mode.
	/// </summary>
	private int system_exec(int mode)
	{
		int result = mode;
		int num = mode;
		if (num != 0)
		{
			if (num != 1)
			{
				if (num == 2)
				{
					GlobalState.game_system.game_exec();
				}
			}
			else if (this.game_init_wait > 0)
			{
				this.game_init_wait--;
				GlobalState.game_system.init_start_draw();
			}
			else
			{
				result = 2;
				GlobalState.game_system.init_start_end();
			}
		}
		else
		{
			this.game_init_wait = 32;
			GlobalState.game_system.image_set_tblE(7);
			result = 1;
		}
		this.webViewCtrl();
		return result;
	}

	/// <summary>
	/// On pause it stops sound, waits for queued frames to render and turns the cameras off. On
	/// resume it turns the cameras back on and reloads sound. Both events toggle the map images
	/// through gameLibWork.suspendTime and run a full garbage collection.
	/// </summary>
	private void OnApplicationPause(bool pause)
	{
		GSYS.pause_draw_fill_cnt = 0;
		int num = 0;
		if (pause)
		{
			// The current BGM number is kept in back_bgm before the clips are released, so it can
			// be restarted on resume.
			if (SoundDriver.init_flg != 0)
			{
				SoundDriver.snd_drv_pause(1);
				Thread.Sleep(50);
				GSYS.back_bgm = SoundDriver.old_bgm_no;
				SoundDriver.snd_table_release();
			}
			if (GlobalState.game_system != null)
			{
				if (GlobalState.mv_req_flg == 0)
				{
					// num is shared by both loops, so the first runs at most three rounds and the
					// second at least one. Each round waits on drender_wait and re-arms the flags.
					// The loops stop early once Update has painted more than two fill frames.
					do
					{
						this.drender_wait();
						num++;
						GSYS.render_wait_flg = (GSYS.render_wait_flg_pre = 1);
					}
					while (GSYS.pause_draw_fill_cnt <= 2 && num < 3);
					Thread.Sleep(100);
					if (SoundDriver.init_flg != 0)
					{
						SoundDriver.se_stop(-1);
					}
					do
					{
						this.drender_wait();
						num++;
						GSYS.render_wait_flg = (GSYS.render_wait_flg_pre = 1);
					}
					while (GSYS.pause_draw_fill_cnt <= 2 && num < 3);
					Thread.Sleep(100);
					// Cameras are disabled only after the fill frames have rendered, so the last
					// frame shown before the pause is the fill.
					GlobalState.game_system.g2d_camera_disable();
					GlobalState.game_system.camera.enabled = false;
					Thread.Sleep(100);
				}
				else
				{
					Thread.Sleep(100);
					if (SoundDriver.init_flg != 0)
					{
						SoundDriver.se_stop(-1);
					}
				}
			}
			else if (SoundDriver.init_flg != 0)
			{
				SoundDriver.se_stop(-1);
			}
			Thread.Sleep(100);
		}
		else
		{
			GSYS.sys_pause_flg = 0;
			if (GlobalState.game_system != null)
			{
				GlobalState.game_system.g2d_camera_enable();
				GlobalState.game_system.camera.enabled = true;
			}
		}
		GSYS.pause_draw_cnt = 100;
		GSYS.render_wait_flg = 0;
		GSYS.render_wait_flg_pre = 0;
		// snd_table_trans reloads the flag 1 clips and the released BGM slot. snd_resume then
		// restarts the saved BGM after a wait of 15.
		if (SoundDriver.init_flg != 0 && !pause)
		{
			SoundDriver.snd_table_trans();
			SoundDriver.snd_drv_pause(0);
			if (GSYS.back_bgm != -1)
			{
				SoundDriver.snd_resume(GSYS.back_bgm, 15);
			}
			GlobalState.mv_req_flg = 0;
		}
		if (GlobalState.game_system != null)
		{
			// A suspendTime of 0 means the map images are loaded: they are freed and the time is
			// stored. A nonzero value means they were freed earlier, so the reload in Update is
			// started. Because this runs on both pause and resume, the two events alternate
			// between freeing and reloading.
			if (GlobalState.game_system.gameLibWork.suspendTime == 0L)
			{
				GlobalState.game_system.map_img_free(GlobalState.game_system.gameLibWork);
				GlobalState.game_system.gameLibWork.suspendTime = GlobalState.game_system.currentTimeMillis();
			}
			else
			{
				GlobalState.game_system.map_img_set_flg = 1;
				GlobalState.game_system.map_img_set_cnt = 0;
				// With startGameTime 0, the stored time is cleared again right away.
				if (GlobalState.game_system.gameLibWork.startGameTime == 0L)
				{
					GlobalState.game_system.gameLibWork.suspendTime = 0L;
				}
			}
		}
		Thread.Sleep(1);
		GC.Collect();
		GC.WaitForPendingFinalizers();
		GC.Collect();
		Resources.UnloadUnusedAssets();
		Thread.Sleep(2);
		// Whichever event this was, the next three Update calls paint only the fill.
		GSYS.pause_draw_cnt = 3;
		if (pause)
		{
			GSYS.sys_pause_flg = 1;
		}
		GSYS.sys_pause_cnt = 1000;
	}

	/// <summary>
	/// Creates the web view only when none exists; a request while one is open does nothing. On
	/// macOS and iOS it first defines window.Unity.call, which passes a message by loading a
	/// temporary iframe with a 'unity:' URL. On every platform it then makes page clicks call
	/// Unity.call('clicked').
	/// </summary>
	private void webViewReqProc(string url, int wl, int wt, int wr, int wd)
	{
		if (this.webViewObject == null)
		{
			this.webViewObject = (WebViewObject)base.gameObject.AddComponent(typeof(WebViewObject));
			this.webViewObject.WebViewBundleNameSet("priritec.bradezo.kreis");
			this.webViewObject.Init(null);
			this.webViewObject.LoadURL(url);
			this.webViewObject.SetMargins(wl, wt, wr, wd);
			this.webViewObject.SetScrollable(true);
			this.webViewObject.SetVisibility(true);
			switch (Application.platform)
			{
			case RuntimePlatform.OSXEditor:
			case RuntimePlatform.OSXPlayer:
			case RuntimePlatform.IPhonePlayer:
				this.webViewObject.EvaluateJS("window.addEventListener('load', function() {\twindow.Unity = {\t\tcall:function(msg) {\t\t\tvar iframe = document.createElement('IFRAME');\t\t\tiframe.setAttribute('src', 'unity:' + msg);\t\t\tdocument.documentElement.appendChild(iframe);\t\t\tiframe.parentNode.removeChild(iframe);\t\t\tiframe = null;\t\t}\t}}, false);");
				break;
			}
			this.webViewObject.EvaluateJS("window.addEventListener('load', function() {\twindow.addEventListener('click', function() {\t\tUnity.call('clicked');\t}, false);}, false);");
		}
	}

	private void webViewExitProc()
	{
		if (this.webViewObject != null)
		{
			// Hides and destroys the page. The next request creates a new WebViewObject.
			this.webViewObject.SetVisibility(false);
			UnityEngine.Object.Destroy(this.webViewObject);
			this.webViewObject = null;
		}
	}

	private void webViewPageUpProc()
	{
		if (this.webViewObject != null)
		{
			this.webViewObject.ViewPageUp();
		}
	}

	private void webViewPageDownProc()
	{
		if (this.webViewObject != null)
		{
			this.webViewObject.ViewPageDown();
		}
	}

	private void webViewInit()
	{
		GSYS.webViewCtrlIdx = 0;
		GSYS.webViewCtrlSubIdx = 0;
	}

	/// <summary>
	/// Runs at most one command per frame, and each handled index is reset to 0. Open and close
	/// take priority over paging. A second request made before this runs replaces the first.
	/// </summary>
	private void webViewCtrl()
	{
		if (GSYS.webViewCtrlIdx == 1)
		{
			this.webViewReqProc(GSYS.webView_url, GSYS.webView_ml, GSYS.webView_mt, GSYS.webView_mr, GSYS.webView_md);
			GSYS.webViewCtrlIdx = 0;
		}
		else if (GSYS.webViewCtrlIdx == 2)
		{
			this.webViewExitProc();
			GSYS.webViewCtrlIdx = 0;
		}
		else if (GSYS.webViewCtrlSubIdx == 1)
		{
			this.webViewPageUpProc();
			GSYS.webViewCtrlSubIdx = 0;
		}
		else if (GSYS.webViewCtrlSubIdx == 2)
		{
			this.webViewPageDownProc();
			GSYS.webViewCtrlSubIdx = 0;
		}
	}

	/// <summary>
	/// Only stores the URL, the four margins and the command. The web view itself is created in
	/// webViewCtrl during the next game step.
	/// </summary>
	public static void webViewReq(string url, int wl, int wt, int wr, int wd)
	{
		GSYS.webView_url = url;
		GSYS.webView_ml = wl;
		GSYS.webView_mt = wt;
		GSYS.webView_mr = wr;
		GSYS.webView_md = wd;
		GSYS.webViewCtrlIdx = 1;
	}

	public static void webViewExit()
	{
		GSYS.webViewCtrlIdx = 2;
	}

	public static void webViewPageUp()
	{
		GSYS.webViewCtrlSubIdx = 1;
	}

	public static void webViewPageDown()
	{
		GSYS.webViewCtrlSubIdx = 2;
	}
}
