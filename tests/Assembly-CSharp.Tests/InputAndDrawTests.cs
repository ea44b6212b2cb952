// Input, drawing, images, sound and the web page, driven through the game's own per-frame code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Globals;
using Slb;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test builds its own gameSystem through Game and drives it by reflection, since most of the
/// per-frame steps are non-public. The class records every GameObject it creates. In Dispose it
/// destroys them and resets the static input, sound and network switches, so one test's state does
/// not carry into the next.
/// </summary>
public class InputAndDrawTests : IDisposable
{
    /// <summary>
    /// GameObjects a test creates, destroyed together in Dispose.
    /// </summary>
    private readonly List<GameObject> made = new List<GameObject>();
    /// <summary>
    /// An empty key set, used both to release every key and as the no-keys argument to Frame.
    /// </summary>
    private static readonly KeyCode[] None = new KeyCode[0];

    public void Dispose()
    {
        // Destroys each recorded GameObject, including the camera that GlobalState still points
        // at.
        made.ForEach(UnityEngine.Object.Destroy);
        Input.SetHeldKeys(None);
        Input.SetHeldKeys(None);
        // SoundDriver keeps these flags in static fields that outlive the test object, so they are
        // put back here; SoundStart also clears init_flg before calling snd_init.
        SoundDriver.init_flg = 0;
        SoundDriver.pause_flg = 0;
        SoundDriver.resume_no = -1;
        // Puts the web page back on normal network use after the no-network test.
        Binding.noNetworkForTests = false;
    }

    /// <summary>
    /// Finds the first instance method, public or not, with this name and argument count, so
    /// overloads are told apart only by count. A name with no match throws from First.
    /// </summary>
    private static object Call(object o, string name, params object[] a)
    {
        MethodInfo m = o.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            .First(x => x.Name == name && x.GetParameters().Length == a.Length);
        return m.Invoke(o, a);
    }

    /// <summary>
    /// Reads an instance field by name, public or not; the cast throws if the field holds another
    /// type.
    /// </summary>
    private static T Get<T>(object o, string name) =>
        (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(o);

    // The scene the start builds: the main camera with a sound source and the effects child.
    private gameSystem Game()
    {
        // GlobalState is pointed at this camera before game_sys_init, and the sound tests later
        // read main_camear.audio from it.
        GameObject main = new GameObject("TestCamera");
        made.Add(main);
        Camera cam = main.AddComponent<Camera>();
        main.AddComponent<AudioSource>();
        // The effects child gets its own AudioSource, separate from the music source on the
        // camera.
        GameObject se = new GameObject("SEObject");
        se.AddComponent<AudioSource>();
        se.transform.parent = main.transform;
        GlobalState.base_camera = main;
        GlobalState.main_camear = cam;
        gameSystem gs = new gameSystem { camera = cam };
        gs.screen_size_set();
        gs.game_sys_init();
        gs.font_render_flg = 0;   // the font is shared by every game made here: ask for glyphs as a first start does
        gs.gameLibWork.sys_save[gameSystem.KEY_DIR_16] = 0;   // tap effects off: no particle scene
        Call(gs, "icade_joy_data_work_set");                 // as the title does
        // req_init and g2d_req_init start an empty draw queue at the current layer's zoom, the
        // same pair Frame runs, so req_cnt counts only what the test itself queues.
        gs.req_init();
        gs.g2d_req_init(gs.layer_zoom[gs.cam_layer]);
        return gs;
    }

    // The input half of game_exec, then the key repeat that paint runs.
    private static void Frame(gameSystem gs, KeyCode[] keys, params Touch[] touches)
    {
        // Held keys and touches are set first, so every step after this reads the same frame of
        // input.
        Input.SetHeldKeys(keys, touches);
        // The draw queue is cleared at the start of each frame, so items queued by an earlier
        // frame are not counted.
        gs.req_init();
        gs.g2d_req_init(gs.layer_zoom[gs.cam_layer]);
        // Touch events, system touch handling, both key sources and then key_proc's repeat run in
        // this order; afterwards joy, joyTrg and joyCnt in gameLibWork hold this frame's result.
        gs.onTouchEvent();
        Call(gs, "sys_touch_ctrl");
        Call(gs, "key_ctrl");
        Call(gs, "icade_key_ctrl");
        Call(gs, "key_proc", gs.gameLibWork);
    }

    /// <summary>
    /// Keys only, with no fingers down.
    /// </summary>
    private static void Frame(gameSystem gs, params KeyCode[] keys) => Frame(gs, keys, new Touch[0]);

    // A finger at game point (x, y): the 960x640 screen shows the 720x480 game at 4/3, y up.
    private static Touch Finger(TouchPhase phase, int x, int y) =>
        new Touch { fingerId = 0, phase = phase, position = new Vector2(x * 4 / 3f, 640 - y * 4 / 3f) };

    [Theory]
    [InlineData(KeyCode.UpArrow, 1L)]
    [InlineData(KeyCode.RightArrow, 64L)]
    [InlineData(KeyCode.DownArrow, 8L)]
    [InlineData(KeyCode.LeftArrow, 128L)]
    [InlineData(KeyCode.JoystickButton0, gameSystem._KEY_DIR_SELECT)]
    public void HeldKeyGivesTheFlagTheMenusRead(KeyCode key, long flag)
    {
        gameSystem gs = Game();
        gameSystem.GameLib f = gs.gameLibWork;
        // An idle frame first, so the wake-up press below starts from nothing held.
        Frame(gs);
        Frame(gs, KeyCode.UpArrow);   // the first pad input only wakes the pad
        Frame(gs);
        Frame(gs, key);
        // On the first frame a key is held, its flag shows in both the trigger and the repeat
        // count.
        Assert.Equal(flag, f.joyTrg);
        Assert.Equal(flag, f.joyCnt);
        Frame(gs, key);
        // On the second held frame the flag is only in joy; trigger and repeat count are clear.
        Assert.Equal(flag, f.joy);
        Assert.Equal(0L, f.joyTrg);
        Assert.Equal(0L, f.joyCnt);
        Frame(gs, key);
        Frame(gs, key);
        Frame(gs, key);
        // On the fifth frame in a row with the key held, joyCnt carries the flag again.
        Assert.Equal(flag, f.joyCnt);   // held long enough: repeats
        Frame(gs);
        // Releasing the key clears joy on the very next frame.
        Assert.Equal(0L, f.joy);
    }

    [Theory]
    [InlineData("戻る", gameSystem._KEY_DIR_SOFT1, 0)]
    [InlineData("", 0L, 1)]
    public void BackKeyPressesTheBackLabelOrAsksToQuit(string label, long trg, int endFlg)
    {
        gameSystem gs = Game();
        gameSystem.GameLib f = gs.gameLibWork;
        // Soft label 0 is set before any frame runs. With a label, Escape gives the SOFT1 trigger
        // and game_end_flg stays 0. With the empty string there is no trigger and game_end_flg
        // becomes 1.
        Call(gs, "_setSoftLabel", f, 0, label);
        Frame(gs);
        Frame(gs, KeyCode.Escape);
        Assert.Equal(trg, f.joyTrg);
        Assert.Equal(endFlg, (int)f.game_end_flg);
    }

    [Fact]
    public void TapOnADialogButtonGivesItsKey()
    {
        gameSystem gs = Game();
        gameSystem.GameLib f = gs.gameLibWork;
        Frame(gs);
        // The right-hand button spans x 354..558 and y 300..352, so the tap at (400, 320) falls
        // inside it.
        Call(gs, "yes_no_window", f, 100, 300, 0, 0);   // buttons at x 100 and 354, 204 x 52
        Frame(gs, None, Finger(TouchPhase.Began, 400, 320));
        // get_sc_key_idx maps the trigger back to a button index; 1 is the right-hand button.
        Assert.Equal(1, Call(gs, "get_sc_key_idx", f.joyTrg));
        // A stationary finger acts like a held key: the flag stays in joy and the trigger is gone.
        Frame(gs, None, Finger(TouchPhase.Stationary, 400, 320));
        Assert.Equal(gameSystem.sc_key_tbl[1], f.joy);
        Assert.Equal(0L, f.joyTrg);
        Frame(gs, None, Finger(TouchPhase.Ended, 400, 320));
        // After the finger is lifted and one frame passes with no touch, joy is clear.
        Frame(gs);
        Assert.Equal(0L, f.joy);
    }

    [Fact]
    public void TapInAListPicksTheRowAndAFlickScrolls()
    {
        gameSystem gs = Game();
        int dx, dy, row;
        // The enemy guide list: rows 276 x 67, 72 apart, from y 54.
        gs.drag_area_set(0, 354, 4, 276, 388, gs.key_area_tbl3, 0, gameSystem.KEY_DIR_ANA_ALL);
        // Each of six idle frames reports 0 from drag_ctrl: nothing touched.
        for (int i = 0; i < 6; i++)
        {
            Frame(gs);
            Assert.Equal(0, gs.drag_ctrl(0, out dx, out dy, out row, true));
        }
        // The tap at y 201 is 147 below the first row's top at 54. 147 / 72 gives row 2, with 3
        // points to spare inside the 67-high row.
        Frame(gs, None, Finger(TouchPhase.Began, 400, 54 + 144 + 3));
        gs.drag_ctrl(0, out dx, out dy, out row, true);
        Frame(gs, None, Finger(TouchPhase.Ended, 400, 54 + 144 + 3));
        // A press and release without movement returns 6, with the row in the out value.
        Assert.Equal(6, gs.drag_ctrl(0, out dx, out dy, out row, true));
        Assert.Equal(2, row);

        // A drag from y 100 to 130 returns 1 while moving, with the change (0, 30) in game points.
        // A release after moving returns 5.
        Frame(gs, None, Finger(TouchPhase.Began, 400, 100));
        gs.drag_ctrl(0, out dx, out dy, out row, true);
        Frame(gs, None, Finger(TouchPhase.Moved, 400, 130));
        Assert.Equal(1, gs.drag_ctrl(0, out dx, out dy, out row, true));
        Assert.Equal((0, 30), (dx, dy));
        Frame(gs, None, Finger(TouchPhase.Ended, 400, 130));
        Assert.Equal(5, gs.drag_ctrl(0, out dx, out dy, out row, true));
    }

    [Fact]
    public void ImageSlotLoadsItsPatternsAndIsFreed()
    {
        gameSystem gs = Game();
        gameSystem.GameLib f = gs.gameLibWork;
        int slot = gameSystem.KEY_DIR_5;
        // Each cut is four shorts, with u first and width and height last, as LoadSystemPatterns
        // also lays them out.
        short[] rct = { 4, 8, 16, 24, 20, 8, 16, 24, -1 };   // two cuts and the closing entry
        // The cuts go in at pattern index 359. So all_idx[359..360] name the slot and all_ptn from
        // 359 * 4 holds the eight shorts. get_image_size reports 64 for 0 and 32 for 1, and 64
        // matches the texture width checked in the tint test.
        Call(gs, "image_ptn_set_name", f, "mon0", slot, rct, 359, 0, 128);
        Assert.Equal(slot, gs.all_img[slot]);
        Assert.Equal(1, f.img_type_tbl[slot]);
        Assert.Equal((64, 32), ((int)Call(gs, "get_image_size", f, slot, 0), (int)Call(gs, "get_image_size", f, slot, 1)));
        Assert.Equal(new short[] { (short)slot, (short)slot }, f.all_idx.Skip(359).Take(2));
        Assert.Equal(rct.Take(8), f.all_ptn.Skip(359 * 4).Take(8));

        // Freeing the slot sets its entry to -1, its type to 0 and its texture to null; its size
        // then reads 0.
        Call(gs, "image_delete", f, slot);
        Assert.Equal(-1, gs.all_img[slot]);
        Assert.Equal(0, f.img_type_tbl[slot]);
        Assert.Null(gameSystem.TextureTable[slot]);
        Assert.Equal(0, (int)Call(gs, "get_image_size", f, slot, 0));
    }

    [Fact]
    public void TintedImageKeepsAValidPalette()
    {
        gameSystem gs = Game();
        gameSystem.GameLib f = gs.gameLibWork;
        Call(gs, "image_ptn_setRGB", f, "mon0", 0, gameSystem.KEY_DIR_5, null, 359, -1, 160, 0, 0);
        // The tinted image stays as a PNG in sysFile.buff. After the 8-byte signature and the
        // 25-byte IHDR chunk, the PLTE chunk starts at 33. Its type sits at 37, its two RGB
        // entries at 41..46 and its CRC at 47..50.
        byte[] png = sysFile.buff;
        Assert.Equal(new byte[] { 160, 0, 0, 255, 0, 0 }, png.Skip(41).Take(6));   // grey 128 and white, tinted red
        // This is the standard CRC-32: reflected polynomial 0xEDB88320, with all-ones start and
        // final inversion. It runs over the chunk type and data, the ten bytes a PNG reader
        // checks. The stored value is big-endian.
        uint crc = 0xFFFFFFFF;
        foreach (byte b in png.Skip(37).Take(10))
        {
            crc ^= b;
            for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
        }
        Assert.Equal(~crc, (uint)(png[47] << 24 | png[48] << 16 | png[49] << 8 | png[50]));
        // The texture keeps the 64-pixel width after tinting.
        Assert.Equal(64, gameSystem.TextureTable[gs.all_img[gameSystem.KEY_DIR_5]].width);
    }

    // Patterns 0..15 of slot 6 (the system image), each 12 x 16 at u = 16 * p.
    private static void LoadSystemPatterns(gameSystem gs)
    {
        short[] tbl = new short[16 * 4 + 1];
        for (int p = 0; p < 16; p++)
        {
            // Pattern p starts at u = 16 * p, so Queued recovers p as u times texture width over
            // 16.
            tbl[p * 4] = (short)(p * 16);
            tbl[p * 4 + 2] = 12;
            tbl[p * 4 + 3] = 16;
        }
        // Slot 6 takes the sixteen patterns from index 0. Slot 7 loads the same file with no
        // pattern table.
        Call(gs, "image_ptn_set_name", gs.gameLibWork, "set", 6, tbl, 0, 0, 128);
        Call(gs, "image_ptn_set_name", gs.gameLibWork, "set", 7, null, -1, 1, 128);
        // Whatever loading queued is cleared, so the draw tests start from req_cnt 0.
        gs.req_init();
    }

    // Each queued sprite as (pattern, x, width): the pattern from its left texture coordinate.
    private static (int, int, int)[] Queued(gameSystem gs) =>
        Enumerable.Range(0, gs.req_cnt).Select(i => (
            (int)Math.Round(gameSystem.req_uv[i][0].x * gameSystem.TextureTable[gameSystem.req_tno[i]].width / 16),
            (int)gameSystem.req_vert[i][0].x,
            (int)Math.Round(gameSystem.req_vert[i][1].x - gameSystem.req_vert[i][0].x))).ToArray();

    [Fact]
    public void PatternIsQueuedWhereAskedMirroredAndClipped()
    {
        gameSystem gs = Game();
        gameSystem.GameLib f = gs.gameLibWork;
        LoadSystemPatterns(gs);
        Call(gs, "draw_ptn", f, 3, 100, 50);
        Assert.Equal(new[] { (3, 100, 12) }, Queued(gs));
        // Vertex 2 lies at y 50 + 16 = 66, one pattern height from the given y.
        Assert.Equal(66f, gameSystem.req_vert[0][2].y);

        // trans_mode 4 mirrors the draw; it goes back to 0 so later draws are not mirrored.
        f.trans_mode = 4;
        Call(gs, "draw_ptn_sub", f, 3, 100, 50, 100, 100, 0);
        f.trans_mode = 0;
        Assert.Equal(gameSystem.req_uv[0][0], gameSystem.req_uv[1][1]);   // left and right swapped

        // The clip runs 0..106 across, so pattern 3 drawn from x 100 keeps 6 of its 12 points.
        // Afterwards clip_w is back to the full game_disp_width.
        Call(gs, "draw_ptn_clip", f, 3, 100, 50, 0, 0, 106, 480);
        Assert.Equal((3, 100, 6), Queued(gs)[2]);
        Assert.Equal(gameSystem.game_disp_width, gs.clip_w);

        // Once slot 6 is freed, draw_ptn queues nothing and the count stays 3.
        Call(gs, "image_delete", f, 6);
        Call(gs, "draw_ptn", f, 3, 100, 50);
        Assert.Equal(3, gs.req_cnt);
    }

    [Fact]
    public void RectangleIsQueuedAsFourLinesAtTheScreenOffset()
    {
        gameSystem gs = Game();
        gs.draw_pos_bai_flg = 1;
        gs.sys_2d_ofs_x = 5;
        gs.sys_2d_ofs_y = 7;
        // drawRect is picked by its four float parameters, because Call would choose by count
        // alone.
        gs.GetType().GetMethod("drawRect", BindingFlags.Instance | BindingFlags.NonPublic, new[] { typeof(float), typeof(float), typeof(float), typeof(float) })
            .Invoke(gs, new object[] { 10f, 20f, 30f, 40f });
        Assert.Equal(4, gs.req_cnt);
        // With draw_pos_bai_flg 1, x 10 becomes 10 * 2 + 5 = 25 and y 20 becomes 20 * 2 + 7 = 47.
        Assert.Equal(new Vector3(25f, 47f, 0f), gameSystem.req_vert[0][0]);   // doubled, then offset
    }

    [Fact]
    public void DialogDrawsItsTextOnTheFrameItIsGiven()
    {
        gameSystem gs = Game();
        // dialog queues its text as glyph requests in font_str_req_dict on this same frame; joined
        // together, their strings hold the message.
        Call(gs, "dialog", gs.gameLibWork, "使用できません!");
        var glyphs = Get<IDictionary>(gs, "font_str_req_dict").Values.Cast<object>();
        Assert.Contains("使用できません!", string.Concat(glyphs.Select(g => Get<string>(g, "str"))));
    }

    [Theory]
    [InlineData(305, 4, new[] { 10, 100, 5, 130, 0, 120, 3, 110 })]
    [InlineData(-7, 4, new[] { 7, 110, 11, 100 })]
    [InlineData(12345, 2, new[] { 10, 100, 9, 120, 9, 110 })]
    public void SignedNumberShowsItsSignThenItsDigits(int num, int keta, int[] patternAndX)
    {
        gameSystem gs = Game();
        LoadSystemPatterns(gs);
        // The sign pattern sits at x: 10 for 305 and 12345, 11 for -7. Digits follow 10 apart from
        // x + 10, with no leading zeros. A number wider than keta shows all 9s, so 12345 in two
        // places draws 99.
        Call(gs, "kigou_num_draw", gs.gameLibWork, num, 100, 50, keta, 0);
        Assert.Equal(patternAndX, Queued(gs).SelectMany(q => new[] { q.Item1, q.Item2 }));
    }

    [Fact]
    public void NumberAsTextEndsWhereDigitsEnd()
    {
        gameSystem gs = Game();
        // The glyph strings join to 007, so 7 is zero-padded to three places.
        Call(gs, "draw_kazu_str", gs.gameLibWork, 7, 3, 400, 365);
        var glyphs = Get<IDictionary>(gs, "font_str_req_dict").Values.Cast<object>().ToList();
        Assert.Equal("007", string.Concat(glyphs.Select(g => Get<string>(g, "str"))));
        Assert.Equal(410f, Get<float>(glyphs.Last(), "Right"));
    }

    private static void SoundStart()
    {
        // init_flg is cleared before snd_init, and the sample table is set and transferred before
        // any request is made.
        SoundDriver.init_flg = 0;
        SoundDriver.snd_init();
        SoundDriver.snd_table_set(GTbl.sample_table, 0, 0, 0);
        SoundDriver.snd_table_trans();
    }

    [Fact]
    public void MusicStartsAfterTheWaitAndPlaysAtTheSetVolume()
    {
        gameSystem gs = Game();
        gameSystem.GameLib f = gs.gameLibWork;
        AudioSource music = GlobalState.main_camear.audio;
        SoundStart();
        // With the volume option applied, music and effects play at 0.4.
        Call(gs, "snd_vol_chg", f);   // the option's 40
        // bgm_req only records the track; the clip appears only after snd_drv_ctrl has run, five
        // times here.
        Call(gs, "bgm_req", f, 2);
        Assert.Null(music.clip);
        for (int i = 0; i < 5; i++) SoundDriver.snd_drv_ctrl();
        Assert.Equal("kre_02", music.clip.name);
        Assert.True(music.isPlaying && music.loop);
        Assert.Equal(0.4f, music.volume);

        // Effect 9 plays as a one-shot on audio_se.
        Call(gs, "snd_req_sub", f, 9, 1);
        Assert.Equal("kre_09", SoundDriver.audio_se.lastOneShot.name);
        Assert.Equal(0.4f, SoundDriver.audio_se.volume);

        // Stopping channel 0 stops the music and clears its clip.
        Call(gs, "snd_stop", f, 0);
        Assert.False(music.isPlaying);
        Assert.Null(music.clip);

        f.sys_save[1] = 0;   // volume off: nothing plays, the track is still noted
        Call(gs, "bgm_req", f, 4);
        Assert.Null(music.clip);
        Assert.Equal(4, f.bgm_no);
    }

    [Fact]
    public void PausedSoundIsDroppedAndTheMusicComesBack()
    {
        gameSystem gs = Game();
        AudioSource music = GlobalState.main_camear.audio;
        SoundStart();
        for (int i = 0; i < 5; i++) SoundDriver.snd_drv_ctrl();
        SoundDriver.bgm_req(3);
        // What OnApplicationPause does on pause and on resume.
        SoundDriver.snd_drv_pause(1);
        // back keeps the track to resume, which the test expects to be 3.
        int back = SoundDriver.old_bgm_no;
        SoundDriver.snd_table_release();
        SoundDriver.se_stop(-1);
        // While paused with the tables released, both music and effect requests are dropped.
        SoundDriver.bgm_req(5);
        SoundDriver.se_req(9, 1);
        Assert.False(music.isPlaying);
        Assert.Null(SoundDriver.audio_se.lastOneShot);
        SoundDriver.snd_table_trans();
        SoundDriver.snd_drv_pause(0);
        // snd_resume with 15: the music is still silent after 14 snd_drv_ctrl ticks and plays
        // kre_03 after the 15th.
        SoundDriver.snd_resume(back, 15);
        for (int i = 0; i < 14; i++) SoundDriver.snd_drv_ctrl();
        Assert.False(music.isPlaying);
        SoundDriver.snd_drv_ctrl();
        Assert.Equal("kre_03", music.clip.name);
        Assert.True(music.isPlaying);
    }

    [Fact]
    public void WebPageWithoutNetworkShowsTheNoticeAndClosesOnTheSoftKey()
    {
        gameSystem gs = Game();
        gameSystem.GameLib f = gs.gameLibWork;
        Binding.noNetworkForTests = true;
        // At 4/3 the margins are 40 → 53 and 30 → 40. On the right, 960 - (40 + 400) * 4/3 = 373.
        // At the bottom, 640 - (30 + 300) * 4/3 = 200.
        Call(gs, "web_view_req", "http://page.example/", 40, 30, 400, 300);
        // Game area to screen pixels at 4/3: right and bottom margins from the far edges.
        Assert.Equal((53, 40, 373, 200), (gs.web_view_ml, gs.web_view_mt, gs.web_view_mr, gs.web_view_md));
        // With noNetworkForTests set, web_view_ctrl returns 0 and moves to phase 3, the notice.
        Assert.Equal(0, Call(gs, "web_view_ctrl", f));
        Assert.Equal(3, gs.web_view_ctrl_pha);
        gs.req_init();
        Call(gs, "web_view_ctrl_draw", f);
        Assert.True(gs.req_cnt > 2);   // frame, page and notice
        f.joyTrg = gameSystem._KEY_DIR_SOFT1;
        // The SOFT1 trigger closes the notice: the call returns 1 and the phase goes back to 0.
        Assert.Equal(1, Call(gs, "web_view_ctrl", f));
        Assert.Equal(0, gs.web_view_ctrl_pha);
    }

    [Fact]
    public void WebViewOpensWithItsMarginsMovesPagesAndHides()
    {
        GameObject host = new GameObject("TestWeb");
        made.Add(host);
        GSYS sys = host.AddComponent<GSYS>();
        GSYS.webViewReq("http://page.example/", 53, 40, 373, 200);
        Assert.Null(host.GetComponent<WebViewObject>());   // applied on the next frame
        Call(sys, "webViewCtrl");
        WebViewObject view = host.GetComponent<WebViewObject>();
        Assert.Equal("http://page.example/", view.url);
        Assert.Equal(new[] { 53, 40, 373, 200 }, view.margins);
        Assert.True(view.visible && view.scrollable);
        // Each static request is carried out by the next webViewCtrl call, called here as a frame
        // would; page down moves the view from page 0 to page 1.
        GSYS.webViewPageDown();
        Call(sys, "webViewCtrl");
        Assert.Equal(1, view.page);
        // Exit hides the view and removes its component.
        GSYS.webViewExit();
        Call(sys, "webViewCtrl");
        Assert.False(view.visible);
        Assert.Null(host.GetComponent<WebViewObject>());   // gone, so the next page does not add a second one
    }

    [Fact]
    public void PadCursorRightOfTheLastOfTenButtonsInARowWrapsToTheFirst()
    {
        gameSystem gs = Game();
        // One row of ten buttons, where check_key_dim_tbl[x][0] holds button x.
        gs.check_key_dim_y = 1;
        for (int x = 0; x < 10; x++)
        {
            gs.check_key_dim_tbl[x][0] = x;
        }
        gs.check_dim_key_csr_x = 9;
        // Moving right from button 9, the last in the row, the cursor wraps to button 0.
        Call(gs, "dim_key_csr_move", 1, 0);
        Assert.Equal(0, gs.check_dim_key_csr_x);
    }
}
