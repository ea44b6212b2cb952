// Stands in for the game's native binding plug-in: no store, no controller. Purchases answer
// unpaid, the tamper check reports failure, the network check asks this machine, and requests are
// only recorded.
using System.Net.NetworkInformation;
using UnityEngine;

public static class Binding
{
	// Points the purchase dialog adds: 0 here; only a test's own call sets another answer.
	public static int pointsAddedForTests;

	// True makes the network check answer "no network"; only a test's own call sets it.
	public static bool noNetworkForTests;

	// The last purchase request (buy or chk).
	public static string pointRequest { get; private set; }

	public static string mem_path => Application.persistentDataPath + "/";

	public static string ver_str_get() => typeof(Binding).Assembly.GetName().Version.ToString(3);

	// With no native side there is nothing to open, close or show for these.
	public static void exe_plugin_init() { }

	public static void exe_plugin_end() { }

	public static void priritec_plugin_init() { }

	public static void priritec_plugin_reset() { }

	public static void priritec_plugin_end() { }

	public static void news_req(int x, int y) { }

	public static void news_release() { }

	public static void otoiawase_req(string appId) { }

	public static void priritec_point_buy() => pointRequest = "buy";

	public static void priritec_point_chk() => pointRequest = "chk";

	// -1 while the dialog is shown; with no store it closes at once and gives 0.
	public static int priritec_point_dialog() => 0;

	public static int user_priritec_point_add_get() => pointsAddedForTests;

	// Nonzero means the tamper check failed; here it always fails.
	public static int crack_chk() => 1;

	// Whether this machine has a network interface up (loopback and tunnels aside).
	public static bool netWorkCheck() => !noNetworkForTests && NetworkInterface.GetIsNetworkAvailable();

	public static int xplay_chk() => 0;

	public static int xplay_key_chk() => 0;

	public static int jump_web_page2(string url, string err_url) => 0;
}
