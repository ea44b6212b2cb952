using System;
using System.Linq;
using System.Reflection;
using Globals;
using UnityEngine;
using Xunit;

// The screens and message codes that the start map's events reach, through the game's own
// methods: the ask, items and gold, the inn, the shop, the arena and orb synthesis.
public class EventTests : IDisposable
{
	private readonly GameObject main = new GameObject("EventCamera");
	private readonly gameSystem gs;
	private readonly gameSystem.GameLib app;

	// The scene the start builds (the main camera), and a game set up as the start sets it up, so
	// that the screens and message windows draw.
	public EventTests()
	{
		Camera cam = main.AddComponent<Camera>();
		main.AddComponent<AudioSource>();
		GlobalState.base_camera = main;
		GlobalState.main_camear = cam;
		gs = new gameSystem { camera = cam };
		gs.game_sys_init();
		gs.font_render_flg = 0;   // the font is shared by every game made here: ask for glyphs as a first start does
		gs.req_init();
		gs.g2d_req_init(gs.layer_zoom[gs.cam_layer]);
		app = gs.gameLibWork;
		Call("app_mem_init", app);
		app.item_chk_cnt = 1;
		app.scr_msg_idx = -1;
		app.gamPha = gameSystem.KEY_DIR_0;
		app.scr_hensu[269] = 0;
		for (int i = 1; i < 4; i++)
		{
			app.scr_hensu[269 + i] = -1;
		}
		// The message window's tile (pattern 353) as set 7's patterns give it.
		app.all_ptn[353 * 4 + 3] = 106;
		// The sjis table's ASCII rows, which message text and codes go through.
		for (int c = 0x20; c < 0x7f; c++)
		{
			gs.uni[c] = (char)c;
		}
	}

	public void Dispose() => UnityEngine.Object.Destroy(main);

	private object Call(string name, params object[] a)
	{
		MethodInfo m = typeof(gameSystem).GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
			.Single(x => x.Name == name && x.GetParameters().Length == a.Length);
		return m.Invoke(gs, a);
	}

	private int Gold() => (int)Call("sint_get", app, app.scr_hensu, 242);

	// Message bytes as a script holds them: 00 ends a line, '|' ends an answer section (FF FF),
	// and FF FF ends the message. Put at 100 and started as script op 2 starts a message.
	private void Message(string text)
	{
		var b = text.SelectMany(ch => ch == '\n' ? new byte[] { 0 } : ch == '|' ? new byte[] { 255, 255 } : new[] { (byte)ch })
			.Concat(new byte[] { 255, 255 }).Select(x => (sbyte)x).ToArray();
		b.CopyTo(app.scr_data, 100);
		app.scr_msg_idx = 100;
		Call("scr_msg_clr", app);
		Step();
	}

	// One script step with these keys (joyTrg), as run_scr runs it each field frame.
	private void Step(long trg = 0, long cnt = 0)
	{
		app.joyTrg = trg;
		app.joyCnt = cnt;
		Call("RunScriptStep", app, 0);
	}

	// One field frame of a screen the script handed over to, with these keys.
	private void Screen(long trg = 0, long cnt = 0)
	{
		app.joyTrg = trg;
		app.joyCnt = cnt;
		gs.req_init();
		gs.g2d_req_init(gs.layer_zoom[gs.cam_layer]);
		Call("paint_scr", app);
		gs.req_flush(1);
		gs.req_end();
	}

	[Theory]
	[InlineData(0, "Me too!")]
	[InlineData(1, "A pity.")]
	public void AskTakesEachAnswerToItsOwnSection(int answer, string text)
	{
		Message("Like cats?\n\\PYes\\P\n\\PNo\\P\\U\n\\4000\nMe too!|\\4001\nA pity.");
		Assert.Equal(2, app.scr_msg_wait);
		for (int i = 0; i <= answer; i++)
		{
			// The drawn page marks its choices (two marks each); down moves to the next.
			app.scr_msg_put_cnt = app.scr_msg_cnt_max;
			Call("scr_msg_draw", app);
			Assert.Equal(4, app.uin_cnt);
			Step(i < answer ? 0 : gameSystem._KEY_DIR_SELECT, i < answer ? 8 : 0);
		}
		Assert.Equal(answer, app.scr_hensu[4]);
		Step();
		Assert.Equal(text, app.scr_msg[0]);
		Assert.Equal(1, app.scr_msg_wait);
	}

	[Fact]
	public void CodesGiveItemsAndGold()
	{
		Message("%i(0,1,3)%%y(500)%\\E");
		Step();
		Step();
		Assert.Equal((3, 500), ((int)app.scr_flg[560 + 1], Gold()));
	}

	[Fact]
	public void ItemCodeForItemZeroGivesTheItemTheScriptVariableHolds()
	{
		app.scr_hensu[538] = 7;
		Message("%i00%\\E");
		Step();
		Step();
		Assert.Equal((1, 7), ((int)app.scr_flg[560 + 7], (int)app.scr_hensu[1142]));   // counted and in the owned list
	}

	[Fact]
	public void InnRestoresHpAndSp()
	{
		Call("sint_set", app, app.scr_hensu, 298, 100);   // max HP
		Call("sint_set", app, app.scr_hensu, 278, 10);
		app.scr_hensu[290] = 20;                          // max SP
		app.scr_hensu[286] = 0;
		Message("%c(yad=1)%\\E");
		Step();
		Assert.Equal((100, 20), ((int)Call("chr_hp_get", app, 0, 1), (int)app.scr_hensu[286]));
	}

	[Fact]
	public void ShopSellsAtItsPriceAndBuysBackForHalf()
	{
		gs.item_dat_tbl[1][0] = 16;     // item 1 is of the items kind (scr_hensu[244] = 0)
		Call("sint_set", app, app.scr_hensu, 242, 100);
		// Script: var 537 = 1, with the shop number that the talk block's EC tag put in makParDat.
		app.makParDat[0] = 1;
		new sbyte[] { 24, 0x19, 0x02, 1, 0, 0 }.CopyTo(app.scr_data, 10);
		app.scr_idx = 10;
		Step();
		Assert.Equal((1, 1, 20), (app.mnuMax, (int)app.shop_item_list[0], app.shop_price_list[0]));
		Message("\\G(g=0)\\E");
		Assert.Equal((2, 5), ((int)app.scr_hensu[246], (int)app.scr_msg_wait));
		foreach (var sell in new[] { false, true })
		{
			if (sell)
			{
				app.scr_flg[560 + 196] = 1;               // an orb, which has no price
				Call("shop_menu_make", app, 2, 1);
				Assert.Equal((1, 10), (app.mnuMax, app.shop_price_list[0]));
			}
			Screen(gameSystem._KEY_DIR_SELECT);      // to the amount
			Screen(0, 64);                            // one more
			Screen(1);                                // back to the row
			Screen(gameSystem._KEY_DIR_SELECT);
			Screen(512);                              // the trade's soft key asks
			Screen(0, 128);                           // yes
			Screen(gameSystem._KEY_DIR_SELECT);
			Screen(gameSystem._KEY_DIR_SELECT);       // past the notice
		}
		Assert.Equal((90, 0), (Gold(), (int)app.scr_flg[560 + 1]));
		Screen(gameSystem._KEY_DIR_SOFT1);            // leave: the message goes on
		Assert.Equal((0, 1), ((int)app.scr_hensu[537], (int)app.scr_hensu[246]));
	}

	[Fact]
	public void ArenaTakesTheRankFeeThenItsBattleStarts()
	{
		Call("sint_set", app, app.scr_hensu, 242, 150);
		Message("\\G(g=7)\\E");
		Screen();
		Screen(gameSystem._KEY_DIR_SELECT);           // rank 1
		Screen(gameSystem._KEY_DIR_SELECT);           // no rule
		Screen(0, 128);                               // pay: yes
		Screen(gameSystem._KEY_DIR_SELECT);
		Assert.Equal((50, 1, 0), (Gold(), (int)app.scr_hensu[246], (int)app.scr_hensu[18]));
		Assert.Equal(1, app.scr_flg[87]);
		Step();
		Assert.Equal(-1, app.scr_msg_idx);
		Message("\\G(g=2,p=1)\\E");
		Screen();
		Assert.Equal((32, 1), (app.gamPha, (int)app.scr_hensu[519]));
	}

	[Fact]
	public void OrbSynthesisTurnsTwoOrbsIntoTheResultForItsPrice()
	{
		Call("sint_set", app, app.scr_hensu, 242, 5000);
		app.scr_flg[560 + 196] = 1;
		app.scr_flg[560 + 197] = 1;
		app.scr_flg[560 + 200] = 1;
		Message("\\G(g=8)\\E");
		Screen();
		Assert.Equal(new short[] { 196, 197, 200 }, app.have_item_list.Take(app.have_item_list_max));
		Screen(gameSystem._KEY_DIR_SELECT);           // first orb
		Screen(0, 8);                                 // down to 200, of the other rank: no product
		Screen(gameSystem._KEY_DIR_SELECT);           // not taken
		Assert.Equal((-1, 0), ((int)app.gousei_kekka_item, (int)app.selGrp));
		Screen(0, 1);
		Screen(0, 64);                                // up, then right to 197
		Assert.Equal(200, app.gousei_kekka_item);
		Screen(gameSystem._KEY_DIR_SELECT);
		Screen(128);                                  // yes
		Screen(gameSystem._KEY_DIR_SELECT);
		Assert.Equal((2, 0, 0, 2000), ((int)app.scr_flg[560 + 200], (int)app.scr_flg[560 + 196], (int)app.scr_flg[560 + 197], Gold()));
	}
}
