/*
 * Checks the cross-marketing popup end to end. A test that needs data starts a local
 * CrossMarketingServer first, because its address has to go to the Game constructor, which
 * launches the game against it. Tests then run frames, keeping them to the clock wherever the game
 * must hear back from the server. They read the popup's views, tweens, PlayerPrefs, the captured
 * log and the clicks the server records. The server and any temporary data folder live in instance
 * fields, and Dispose stops and deletes them after each test.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text.RegularExpressions;
using CrossMarketing;
using Percent;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CrossMarketingTests : IDisposable
{
    /// <summary>
    /// Set by StartServer and read by the click test through its recorded Clicks; Dispose stops it,
    /// so a server never outlives its test.
    /// </summary>
    private CrossMarketingServer server;
    /// <summary>
    /// Only the missing-image case fills this folder; Dispose deletes it with everything in it.
    /// </summary>
    private string dataDirectory;

    /// <summary>Starts the server stand-in on a free local port and answers its address.</summary>
    private string StartServer(string data = null)
    {
        // Binding port 0 lets the system pick a free loopback port; the listener is stopped at
        // once so the server can take that port.
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        string prefix = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
        probe.Stop();
        server = new CrossMarketingServer(data);
        server.Start(prefix);
        return prefix;
    }

    public void Dispose()
    {
        if (server != null) server.Stop();
        if (dataDirectory != null) Directory.Delete(dataDirectory, true);
    }

    /// <summary>Runs frames one by one (kept to the clock unless told otherwise) until the condition holds (at most 600 frames).</summary>
    private static void WaitUntil(Game game, Func<bool> condition, bool clocked = true)
    {
        // The finally puts frames back off the clock even when the condition throws, so later Wait
        // calls in the test do not wait in real time.
        EngineHost.RealTime = clocked;
        try
        {
            // At 1/60 s a frame, 600 frames cap the wait at ten seconds of game time; the
            // condition is tested before every frame.
            for (int i = 0; i < 600 && !condition(); i++) game.Wait(1f / 60);
        }
        finally
        {
            EngineHost.RealTime = false;
        }
        // Tested once more after the loop, so running out of frames fails the test instead of
        // returning quietly.
        Assert.True(condition());
    }

    private static float[] Alphas(PercentTween[] tweens)
    {
        // Each tween's own RawImage alpha, in the order of the array.
        return tweens.Select(t => t.GetComponent<RawImage>().color.a).ToArray();
    }

    /// <summary>Relaunches on the same save folder and runs frames until the popup shows: with the
    /// clock until the textures arrive, then without it until the title's loading calls show.</summary>
    private static void RelaunchUntilShown(Game game, int frameRate = 0)
    {
        game.Launch();
        game.Wait(0.1f);
        // Zero leaves targetFrameRate untouched; a positive rate is set only after the relaunch's
        // first frames have run.
        if (frameRate > 0) Application.targetFrameRate = frameRate;
        WaitUntil(game, () => Game.Find<TextureLoader>().headTitleTexture != null);
        WaitUntil(game, () => Game.Find<ViewManager>().popup.activeSelf, false);
    }

    [Fact]
    public void FirstLaunchOnlyCountsDownAndTheSecondShowsTheServersEntriesFadingInOverTheTitle()
    {
        using (Game game = new Game(true, StartServer()))
        {
            // The first launch leaves ShowAfterRetension at 1 and keeps the popup hidden even
            // after the textures are in; only the relaunch below shows it, leaving the value at 0.
            Assert.Equal(1, PlayerPrefs.GetInt("ShowAfterRetension"));
            // Six seconds take the launch to the title panel checked below.
            game.Wait(6);
            WaitUntil(game, () => Game.Find<TextureLoader>().headTitleTexture != null);
            game.Wait(0.5f);
            Assert.False(Game.Find<ViewManager>().popup.activeSelf);
            Assert.True(Game.Find<M_TitleUIManager>().titlePanel.activeInHierarchy);

            RelaunchUntilShown(game);
            Assert.Equal(0, PlayerPrefs.GetInt("ShowAfterRetension"));
            ViewManager view = Game.Find<ViewManager>();
            PercentTween[] fades = Game.Find<AnimationManager>().showTweens;
            // Right when the popup turns on, every show fade is still at alpha 0 and the title
            // panel is already off.
            Assert.All(Alphas(fades), a => Assert.Equal(0f, a));
            Assert.False(Game.Find<M_TitleUIManager>().titlePanel.activeInHierarchy);

            MarketData[] entries = Game.Find<MarketingDataLoader>().marketingDatas;
            // Five entries arrive from the server's data in this order; the first fills the main
            // image and the next four the sub images, each at its own size.
            Assert.Equal(new[] { 80111780, 80111781, 80111782, 80111783, 80111784 }, entries.Select(e => e.gameId));
            Assert.All(entries, e => Assert.Equal("https://store.example/apps/" + e.gameId, e.storeUrl));
            RawImage[] images = { view.headTitleImage, view.subTitleImage, view.mainImage, view.firstSubImage, view.secondSubImage, view.thirdSubImage, view.fourthSubImage };
            Assert.Equal(new[] { "head_title.png 600x120", "sub_title.png 600x60", "game_80111780_image.png 640x320", "game_80111781_icon.png 128x128", "game_80111782_icon.png 128x128", "game_80111783_icon.png 128x128", "game_80111784_icon.png 128x128" },
                images.Select(i => i.texture.name + " " + i.texture.width + "x" + i.texture.height));

            // At 0.15 s the fades are about halfway (alpha 0.3 to 0.7), and by 0.45 s they have
            // all reached exactly 1.
            game.Wait(0.15f);
            Assert.All(Alphas(fades), a => Assert.InRange(a, 0.3f, 0.7f));
            game.Wait(0.3f);
            Assert.All(Alphas(fades), a => Assert.Equal(1f, a));
        }
    }

    [Theory]
    [InlineData("closed port", "[Percent] request error")]
    [InlineData("success false", "[Percent] marketing data request result is FAIL")]
    [InlineData("missing image", "[Percent] texture request error: ")]
    public void FailedLoadRemovesTheModuleAfterTwoSecondsAndTheTitleGoesOn(string failure, string error)
    {
        // Nothing is expected to listen on loopback port 9, so the closed-port case fails at the
        // request itself.
        string host = "http://127.0.0.1:9";
        if (failure == "success false")
        {
            // The query the game appends lands in x, so the request lacks os.
            host = StartServer() + "get_marketing_data?x=";
        }
        if (failure == "missing image")
        {
            // A private copy of the bundled images and data, with one icon name changed to a file
            // that is not copied, makes that texture request fail while the rest succeed.
            dataDirectory = Path.Combine(Path.GetTempPath(), "game-cm-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(dataDirectory, "images"));
            foreach (string file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "images")))
                File.Copy(file, Path.Combine(dataDirectory, "images", Path.GetFileName(file)));
            string data = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "marketing_data.json"));
            File.WriteAllText(Path.Combine(dataDirectory, "marketing_data.json"), data.Replace("game_80111784_icon.png", "missing.png"));
            host = StartServer(dataDirectory);
        }
        using (Game game = new Game(true, host))
        {
            // Each failure has to log its own error before the module schedules its removal.
            WaitUntil(game, () => game.Log.Contains(error));
            Assert.Contains("Auto destory module", game.Log);
            // The module object is still there 1.9 s after the error and gone by 2.1 s.
            game.Wait(1.9f);
            Assert.NotNull(Game.Object("CrossMarketing"));
            game.Wait(0.2f);
            Assert.Null(Game.Object("CrossMarketing"));
            // Six more seconds let the title come up without the module, and no exception may have
            // reached the log.
            game.Wait(6);
            Assert.True(Game.Find<M_TitleUIManager>().titlePanel.activeInHierarchy);
            Assert.DoesNotContain("Exception", game.Log);
        }
    }

    [Fact]
    public void ItemClicksOpenTheStoreAndReportAndCloseFadesOutRestoresTheTitleAndRemovesThePopup()
    {
        using (Game game = new Game(true, StartServer()))
        {
            RelaunchUntilShown(game);
            // Half a second lets the show fade finish before the clicks.
            game.Wait(0.5f);
            game.Do("click CrossMarketingManager.onMainImageClick");
            game.Do("click CrossMarketingManager.onFourthSubImageClick");
            Assert.Contains("OpenURL: https://store.example/apps/80111780", game.Log);
            Assert.Contains("OpenURL: https://store.example/apps/80111784", game.Log);
            // Click reports reach the server over the network, so this waits on the clock; they
            // are sorted below because they may arrive in either order.
            WaitUntil(game, () => server.Clicks.Count == 2);
            // Each report carries the platform, this game's id, the player's region and the
            // clicked game's id.
            string from = "os=android id=80111779 country=" + PreciseLocale.GetRegion() + " to_id=";
            Assert.Equal(new[] { from + "80111780", from + "80111784" }, server.Clicks.Select(c => c.ToString()).OrderBy(c => c));

            game.Do("click CrossMarketingManager.hideAndDestroy");
            PercentTween[] fades = Game.Find<AnimationManager>().hideTweens;
            // Just after the close click the hide fades are under way but not done, while the
            // title panel is already back.
            Assert.All(Alphas(fades), a => Assert.InRange(a, 0.5f, 0.99f));
            Assert.True(Game.Find<M_TitleUIManager>().titlePanel.activeInHierarchy);
            game.Wait(0.5f);
            Assert.All(Alphas(fades), a => Assert.Equal(0f, a));
            // 0.5 s plus 1.4 s puts this check 1.9 s after the click, with the module still
            // present; at 2.1 s it is gone, the same two-second removal as on failure.
            game.Wait(1.4f);
            Assert.NotNull(Game.Object("CrossMarketing"));
            game.Wait(0.2f);
            Assert.Null(Game.Object("CrossMarketing"));
        }
    }

    [Fact]
    public void BelowFiftyFpsTheShowAndHideFadesJumpToTheirLastFrame()
    {
        using (Game game = new Game(true, StartServer()))
        {
            // At 30 frames per second the show fades are already at full alpha the moment the
            // popup is on, unlike the 0 seen at the normal rate.
            RelaunchUntilShown(game, 30);
            AnimationManager animation = Game.Find<AnimationManager>();
            Assert.All(Alphas(animation.showTweens), a => Assert.Equal(1f, a));
            Assert.Equal(30, Application.targetFrameRate);

            game.Do("click CrossMarketingManager.hideAndDestroy");
            // Likewise the hide fades reach 0 within the click itself.
            Assert.All(Alphas(animation.hideTweens), a => Assert.Equal(0f, a));
        }
    }

    [Fact]
    public void TestCallerShowsThePopupOnceWhileItHasNotShown()
    {
        using (Game game = new Game(true, StartServer()))
        {
            game.Launch();
            // didShowed is static, so it outlives each Game; it is cleared by reflection so this
            // launch counts as not yet shown.
            typeof(CrossMarketingManager).GetField("didShowed", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
            // Entering the stage state has to load DemoScene, and the popup then shows there.
            game.Do("click M_GameManager.InitState");
            game.Do("click M_GameManager.OnChangeState S_GameManager_Stage");
            Assert.Equal("DemoScene", EngineHost.SceneName);
            WaitUntil(game, () => Game.Find<ViewManager>().popup.activeSelf);
            Assert.True(CrossMarketingManager.DidShowed);

            // A second TestCaller made after the popup has shown must not show it again: the show
            // message appears once in the whole log.
            new GameObject("SecondCaller").AddComponent<TestCaller>();
            game.Wait(0.1f);
            Assert.Single(Regex.Matches(game.Log, "cross marketing popup is shown"));
        }
    }
}
