// Stands in for the game's native binding plug-in: no store, no network, no controller. Purchases
// answer unpaid, the tamper check reports failure, and requests are only recorded.
using UnityEngine;

public static class Binding
{
	// Points the purchase dialog adds: 0 here; only a test's own call sets another answer.
	public static int pointsAddedForTests;

	public static bool exePluginOpen { get; private set; }
	public static bool priritecPluginOpen { get; private set; }
	// The last purchase request (buy or chk) and whether its dialog is still shown.
	public static string pointRequest { get; private set; }
	public static bool pointDialogOpen { get; private set; }
	public static bool newsOpen { get; private set; }
	public static int newsX { get; private set; }
	public static int newsY { get; private set; }
	public static string lastRequest { get; private set; }

	public static string mem_path => Application.persistentDataPath + "/";

	public static string ver_str_get() => typeof(Binding).Assembly.GetName().Version.ToString(3);

	public static void exe_plugin_init() => exePluginOpen = true;

	public static void exe_plugin_end() => exePluginOpen = false;

	public static void priritec_plugin_init() => priritecPluginOpen = true;

	// Drops any open dialog and leaves the plug-in ready for the next call.
	public static void priritec_plugin_reset()
	{
		pointDialogOpen = false;
		priritecPluginOpen = true;
	}

	public static void priritec_plugin_end()
	{
		pointDialogOpen = false;
		priritecPluginOpen = false;
	}

	public static void priritec_point_buy()
	{
		pointRequest = "buy";
		pointDialogOpen = true;
	}

	public static void priritec_point_chk()
	{
		pointRequest = "chk";
		pointDialogOpen = true;
	}

	// -1 while the dialog is shown; with no store it closes at once and gives 0.
	public static int priritec_point_dialog()
	{
		pointDialogOpen = false;
		return 0;
	}

	public static int user_priritec_point_add_get() => pointsAddedForTests;

	// Nonzero means the tamper check failed; here it always fails.
	public static int crack_chk() => 1;

	public static bool netWorkCheck() => false;

	public static int xplay_chk() => 0;

	public static int xplay_key_chk() => 0;

	public static int jump_web_page2(string url, string err_url)
	{
		lastRequest = url;
		return 0;
	}

	public static void otoiawase_req(string appId) => lastRequest = appId;

	public static void news_req(int x, int y)
	{
		newsX = x;
		newsY = y;
		newsOpen = true;
	}

	public static void news_release() => newsOpen = false;
}
