/*
 * Exercises the title scene: first launch, settings and exit pop-ups, the visit-based rate pop-up,
 * starting play, the no-ads purchase and restore, leaderboards, achievements, sharing, resuming a
 * saved game and reading save files. Most tests wait 6 s for loading to finish, then drive buttons
 * through game.Do and check UI, sound, M_DataManager's dbUser and game.Log. game.Launch starts the
 * game again over the same data path, so flags and visit counts saved by one run are read by the
 * next. WriteSave places any serialized object graph where the game reads playerUser.dat.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using NorvelixLibrary;
using SA.Common.Pattern;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TitleTests
{
    /// <summary>
    /// Creates the data folder first because File.Create does not create missing folders, then
    /// serializes root whatever its type, so tests can write real DBUser saves as well as foreign
    /// graphs.
    /// </summary>
    private static void WriteSave(Game game, object root)
    {
        Directory.CreateDirectory(game.DataPath);
        using (FileStream file = File.Create(Path.Combine(game.DataPath, "playerUser.dat")))
        {
            new BinaryFormatter().Serialize(file, root);
        }
    }

    /// <summary>
    /// Reads dbUser on every access, so after game.Launch it reflects the newly loaded data rather
    /// than a held reference.
    /// </summary>
    private static M_DataManager.DBUser Db { get { return M_DataManager.Instance.dbUser; } }

    [Fact]
    public void LaunchCreatesTheSaveCountsTheVisitAndShowsTheTitleAfterLoading()
    {
        using (Game game = new Game())
        {
            game.Wait(6);

            // The first launch must create the save file and count exactly one visit.
            Assert.True(File.Exists(Path.Combine(game.DataPath, "playerUser.dat")));
            Assert.Equal(1, M_DataManager.Instance.dbUser.visitCount);
            Assert.Equal("111%", Game.Find<M_TitleUIManager>().loadingText.GetComponent<Text>().text);
            Assert.True(Game.Find<M_TitleUIManager>().titlePanel.activeInHierarchy);
            Assert.Equal("0", Game.Object("TopScoreText").GetComponent<Text>().text);
            Assert.True(M_SoundManager.Instance.BGM.isPlaying);
        }
    }

    [Fact]
    public void SettingsOpenByButtonCloseByEscapeAndMuteTogglesAreSavedAndRestored()
    {
        using (Game game = new Game())
        {
            game.Wait(6);
            M_TitleUIManager ui = Game.Find<M_TitleUIManager>();
            game.Do("click M_TitleUIManager.ActiveControlPopUp true");
            game.Wait(0.1f);
            Assert.True(ui.settingPopUp.activeSelf);
            Assert.Equal("settingPressSprite", ui.SettingButton.GetComponent<Image>().sprite.name);

            // Muting BGM both mutes and stops it, and effect mute reaches the click sound.
            game.Do("click M_TitleUIManager.ClickBGMMute");
            game.Do("click M_TitleUIManager.ClickEffectMute");
            Assert.Equal("BGMMuteSprite", ui.BGMImage.sprite.name);
            Assert.Equal("effectMuteSprite", ui.effectImage.sprite.name);
            Assert.True(M_SoundManager.Instance.BGM.mute);
            Assert.False(M_SoundManager.Instance.BGM.isPlaying);
            Assert.True(M_SoundManager.Instance.click.mute);

            // Escape with settings open closes them without opening the exit pop-up and reverts
            // the setting button sprite.
            game.Do("key Escape");
            game.Wait(0.1f);
            Assert.False(ui.settingPopUp.activeSelf);
            Assert.False(ui.exitPopUp.activeSelf);
            Assert.Equal("settingUnpressSprite", ui.SettingButton.GetComponent<Image>().sprite.name);

            // After a relaunch the saved mute flags are restored to sprites and sources, including
            // the loading sound.
            game.Launch();
            game.Wait(6);
            ui = Game.Find<M_TitleUIManager>();
            Assert.True(Db.isBGMMute && Db.isEffectMute);
            Assert.Equal("BGMMuteSprite", ui.BGMImage.sprite.name);
            Assert.Equal("effectMuteSprite", ui.effectImage.sprite.name);
            Assert.True(M_SoundManager.Instance.BGM.mute);
            Assert.False(M_SoundManager.Instance.BGM.isPlaying);
            Assert.True(M_SoundManager.Instance.loading.mute);

            // Unmuting starts the BGM playing again, not just unmutes it.
            game.Do("click M_TitleUIManager.ClickBGMMute");
            Assert.False(M_SoundManager.Instance.BGM.mute);
            Assert.True(M_SoundManager.Instance.BGM.isPlaying);
            Assert.Equal("BGMNoMuteSprite", ui.BGMImage.sprite.name);
        }
    }

    [Fact]
    public void EscapeOpensAndClosesTheExitPopUpAndExitQuits()
    {
        using (Game game = new Game())
        {
            game.Wait(6);
            M_TitleUIManager ui = Game.Find<M_TitleUIManager>();
            game.Do("key Escape");
            game.Wait(0.1f);
            Assert.True(ui.exitPopUp.activeSelf);
            // After 0.1 s the exit background has scaled fully to 1.
            Assert.Equal(1, ui.exitBack.transform.localScale.x);

            game.Do("key Escape");
            game.Wait(0.1f);
            Assert.False(ui.exitPopUp.activeSelf);

            // A further Escape does not quit; only ClickExit sets QuitRequested.
            game.Do("key Escape");
            Assert.False(EngineHost.QuitRequested);
            game.Do("click M_TitleUIManager.ClickExit");
            Assert.True(EngineHost.QuitRequested);
        }
    }

    [Fact]
    public void RatePopUpOpensOnlyOnTheFifthVisitAndRateAndFacebookOpenTheirUrls()
    {
        using (Game game = new Game())
        {
            // Launches with visit counts 1 to 4 show no rate pop-up; the fifth shows it and the
            // sixth does not, so it depends on the count being exactly 5. Only 0.1 s is waited, so
            // the pop-up is checked during loading.
            for (int visit = 1; visit < 5; visit++)
            {
                game.Wait(0.1f);
                Assert.False(Game.Find<M_TitleUIManager>().ratePopUp.activeSelf);
                game.Launch();
            }
            game.Wait(0.1f);
            M_TitleUIManager ui = Game.Find<M_TitleUIManager>();
            Assert.Equal(5, Db.visitCount);
            Assert.True(ui.ratePopUp.activeSelf);

            // Both buttons are expected to log an OpenURL line with their address.
            game.Do("click M_TitleUIManager.ClickRate");
            game.Do("click M_TitleUIManager.ClickFacebook");
            Assert.Contains("OpenURL: market://details?id=com.example.onecue", game.Log);
            Assert.Contains("OpenURL: https://www.studio.example/", game.Log);
            game.Do("click M_TitleUIManager.ActiveControlRatePopUp false");
            game.Wait(0.1f);
            Assert.False(ui.ratePopUp.activeSelf);

            game.Launch();
            game.Wait(0.1f);
            Assert.False(Game.Find<M_TitleUIManager>().ratePopUp.activeSelf);
        }
    }

    [Fact]
    public void StartShowsTheBannerShrinksTheTitleAndLoadsInGame()
    {
        using (Game game = new Game())
        {
            game.Wait(6);
            M_TitleUIManager ui = Game.Find<M_TitleUIManager>();
            game.Do("click M_TitleUIManager.ClickStartGame");
            // After 0.1 s the banner is shown, title and no-ads button are scaled to 0, the start
            // text is mid-scale and the scene is still Title; InGame follows by 0.4 s.
            game.Wait(0.1f);

            Assert.True(M_ThirdPartyManager.Instance.banner.IsVisible);
            Assert.Equal(0, ui.titleText.transform.localScale.x);
            Assert.Equal(0, ui.noAdsButton.transform.localScale.x);
            Assert.True(ui.startText.transform.localScale.x > 0 && ui.startText.transform.localScale.x < 1);
            Assert.Equal("Title", EngineHost.SceneName);

            game.Wait(0.3f);
            Assert.Equal("InGame", EngineHost.SceneName);
        }
    }

    [Fact]
    public void NoAdsPurchaseIsAnsweredUnpaidAndGrantsNothing()
    {
        using (Game game = new Game())
        {
            game.Wait(6);
            M_TitleUIManager ui = Game.Find<M_TitleUIManager>();
            // Called directly; the loading panel opens at once, the purchase fails within 1.1 s,
            // the panel closes and nothing is granted.
            ui.ClickBuyNoAds();
            Assert.True(ui.buyLoadingPanel.activeSelf);
            game.Wait(1.1f);

            Assert.Contains("purchase of no_ads failed", game.Log);
            Assert.False(ui.buyLoadingPanel.activeSelf);
            Assert.False(Db.isBuyNoAds);
            Assert.True(ui.noAdsButton.activeSelf);
        }
    }

    [Fact]
    public void LoadingPanelClosesItselfAfterTenSecondsWithoutAnAnswer()
    {
        using (Game game = new Game())
        {
            game.Wait(6);
            M_TitleUIManager ui = Game.Find<M_TitleUIManager>();
            ui.buyLoadingPanel.SetActive(true);
            // RemoveLoadingPanel closes the panel after 10 s, checked on either side at 9.9 s and
            // 10.1 s.
            ui.StartCoroutine(ui.RemoveLoadingPanel());

            game.Wait(9.9f);
            Assert.True(ui.buyLoadingPanel.activeSelf);
            game.Wait(0.2f);
            Assert.False(ui.buyLoadingPanel.activeSelf);
        }
    }

    [Fact]
    public void RestoreChangesNothingUntilNoAdsIsOwnedThenHidesBannerAndButton()
    {
        using (Game game = new Game())
        {
            game.Wait(6);
            M_TitleUIManager ui = Game.Find<M_TitleUIManager>();
            // BannerInit makes the banner visible first so restore has something to hide.
            game.Do("click M_ThirdPartyManager.BannerInit");
            ui.buyLoadingPanel.SetActive(true);
            // Restore with nothing owned still closes the loading panel but keeps the banner, flag
            // and button.
            game.Do("click M_TitleUIManager.ClickRestore");
            Assert.False(ui.buyLoadingPanel.activeSelf);
            Assert.True(M_ThirdPartyManager.Instance.banner.IsVisible);
            Assert.False(Db.isBuyNoAds);
            Assert.True(ui.noAdsButton.activeSelf);

            // Once no_ads is marked owned, restore hides the banner and button and sets
            // isBuyNoAds.
            UM_InAppPurchaseManager.Client.MarkPurchased("no_ads");
            game.Do("click M_TitleUIManager.ClickRestore");
            Assert.False(M_ThirdPartyManager.Instance.banner.IsVisible);
            Assert.True(Db.isBuyNoAds);
            Assert.False(ui.noAdsButton.activeSelf);
        }
    }

    [Fact]
    public void LeaderBoardShowsBestSubmittedScoresAndAchievementsAndShareWork()
    {
        using (Game game = new Game())
        {
            game.Wait(6);
            // Submits 12 then 5; the kept best stays 12 and one leaderboard is listed.
            M_ThirdPartyManager.Instance.UpdateLeaderBoard("leaderboard_score", 12);
            M_ThirdPartyManager.Instance.UpdateLeaderBoard("leaderboard_score", 5);
            game.Do("click M_TitleUIManager.ClickLeaderBoard");
            Assert.Equal(12, Singleton<UM_GameServiceManager>.Instance.BestScores["leaderboard_score"]);
            Assert.Contains("leaderboards (1)", game.Log);
            Assert.Contains("  leaderboard_score: 12", game.Log);

            game.Do("click M_ThirdPartyManager.UpdateAchievement first_pocket");
            game.Do("click M_ThirdPartyManager.ShowAchievement");
            // Exactly one achievement id is unlocked, and Share raises UniShare.ShareCount once.
            Assert.Equal(new[] { "first_pocket" }, Singleton<UM_GameServiceManager>.Instance.UnlockedAchievements);
            Assert.Contains("achievements (1)", game.Log);

            game.Do("click M_ThirdPartyManager.Share");
            Assert.Equal(1, Game.Find<UniShare>().ShareCount);
        }
    }

    [Fact]
    public void SavedGameInProgressGoesFromLoadingStraightToInGameWithTableScoreAndCollection()
    {
        // The save is written before game.Launch so the first load reads it.
        using (Game game = new Game(false))
        {
            M_DataManager.DBUser saved = new M_DataManager.DBUser();
            saved.visitCount = 3;
            saved.bestScore = 20;
            saved.isHaveData = true;
            saved.nowScore = 13;
            saved.nowBallCount = 2;
            saved.ballCollection = new[] { true, false, true, false, false, false, false };
            saved.ballPosList = new List<CustomVector2>();
            for (int i = 0; i < 7; i++)
            {
                // x runs from -2.5 in 0.8 steps to 2.3 and y alternates 1 and 3, so every ball has
                // a distinct position to check.
                saved.ballPosList.Add(new CustomVector2(-2.5f + i * 0.8f, i % 2 == 0 ? 1 : 3));
            }
            saved.playerBallPos = new CustomVector2(0.5f, -5);
            WriteSave(game, saved);

            game.Launch();
            // With isHaveData set, loading goes straight to InGame instead of the title panel.
            game.Wait(6);
            Assert.Equal("InGame", EngineHost.SceneName);
            game.Wait(3);

            // Three seconds later the score, slot sprites (true gives the active sprite, false the
            // inactive one) and every position match the save to three decimals.
            Assert.Equal("13", Game.Object("ScoreText").GetComponent<TextMesh>().text);
            Assert.Equal("activeBallSprite0", Game.Object("Slot0").GetComponent<Image>().sprite.name);
            Assert.Equal("inactiveBallSprite1", Game.Object("Slot1").GetComponent<Image>().sprite.name);
            Assert.Equal("activeBallSprite2", Game.Object("Slot2").GetComponent<Image>().sprite.name);
            for (int i = 0; i < 7; i++)
            {
                Vector3 at = Game.Object("Ball" + i).transform.position;
                Assert.Equal(saved.ballPosList[i].x, at.x, 3);
                Assert.Equal(saved.ballPosList[i].y, at.y, 3);
            }
            Assert.Equal(0.5f, Game.Object("O_PlayerBall").transform.position.x, 3);
            Assert.Equal(-5, Game.Object("O_PlayerBall").transform.position.y, 3);
        }
    }

    /// <summary>
    /// Rows marked true hold types the save binder refuses; rows marked false pass the binder but
    /// are not a DBUser, so reading fails with a cast error instead.
    /// </summary>
    public static IEnumerable<object[]> SaveRoots()
    {
        yield return new object[] { new Hashtable(), true };
        yield return new object[] { new List<Vector2> { Vector2.zero }, true };
        yield return new object[] { new[] { new Dictionary<string, int>() }, true };
        yield return new object[] { new List<CustomVector2> { new CustomVector2(1, 2) }, false };
        yield return new object[] { new[] { new List<int> { 1 } }, false };
    }

    [Theory]
    [MemberData(nameof(SaveRoots))]
    public void SaveBinderAdmitsOnlyTheGamesTypesAndTheTitleGoesOnAfterARefusal(object root, bool refused)
    {
        using (Game game = new Game(false))
        {
            WriteSave(game, root);
            game.Launch();
            game.Wait(6);

            string log = game.Log;
            // Each row produces exactly one of the two errors, no IOException, and the game falls
            // back to defaults: one visit and the title panel shown.
            Assert.Equal(refused, log.Contains("ERROR: System.Runtime.Serialization.SerializationException: Unexpected type in user data"));
            Assert.Equal(!refused, log.Contains("ERROR: System.InvalidCastException"));
            Assert.DoesNotContain("IOException", log);
            Assert.Equal(1, Db.visitCount);
            Assert.True(Game.Find<M_TitleUIManager>().titlePanel.activeInHierarchy);
        }
    }

    [Fact]
    public void EmptySaveFileGivesTheDefaults()
    {
        using (Game game = new Game(false))
        {
            Directory.CreateDirectory(game.DataPath);
            // A zero-byte save yields defaults, seven false collection flags and no positions, and
            // the file is rewritten with data.
            File.WriteAllBytes(Path.Combine(game.DataPath, "playerUser.dat"), new byte[0]);
            game.Launch();
            game.Wait(6);

            Assert.Equal(1, Db.visitCount);
            Assert.Equal(new bool[7], Db.ballCollection);
            Assert.Empty(Db.ballPosList);
            Assert.True(new FileInfo(Path.Combine(game.DataPath, "playerUser.dat")).Length > 0);
        }
    }

    [Fact]
    public void RemoveAllExceptEventKeepsOnlyThatEventsListenersUntilManagersRegisterAgain()
    {
        using (Game game = new Game())
        {
            game.Wait(6);
            M_EventManager hub = M_EventManager.Instance;
            // Keeping only the re-register event's listeners leaves UPDATE_VISIT_COUNT unheard, so
            // the count stays 1 until the managers register again and it rises to 2.
            hub.RemoveAllExceptEvent(EnumList.EVENT_TYPE.INIT_EVENT_LISTENER_IN_MANAGER);
            hub.PostNotification(EnumList.EVENT_TYPE.UPDATE_VISIT_COUNT, null);
            Assert.Equal(1, Db.visitCount);

            hub.PostNotification(EnumList.EVENT_TYPE.INIT_EVENT_LISTENER_IN_MANAGER, null);
            hub.PostNotification(EnumList.EVENT_TYPE.UPDATE_VISIT_COUNT, null);
            Assert.Equal(2, Db.visitCount);
        }
    }

    [Fact]
    public void ListenersRunInTheOrderAddedAndADestroyedListenerIsDroppedNotCalled()
    {
        using (Game game = new Game())
        {
            game.Wait(6);
            M_EventManager hub = M_EventManager.Instance;
            List<string> calls = new List<string>();
            // Listeners run in add order, and one added during a post is not called in that same
            // post.
            hub.AddListener(EnumList.EVENT_TYPE.INIT_GAME, (t, s, p) =>
            {
                calls.Add("first");
                hub.AddListener(EnumList.EVENT_TYPE.INIT_GAME, (t2, s2, p2) => calls.Add("added during the post"));
            });
            hub.AddListener(EnumList.EVENT_TYPE.INIT_GAME, (t, s, p) => calls.Add("second"));
            hub.AddListener(EnumList.EVENT_TYPE.INIT_GAME, (t, s, p) => calls.Add("third"));
            hub.PostNotification(EnumList.EVENT_TYPE.INIT_GAME, null);
            Assert.Equal(new[] { "first", "second", "third" }, calls);

            M_TitleUIManager ui = Game.Find<M_TitleUIManager>();
            // Posting after the title UI object is destroyed leaves the button active, so the
            // destroyed listener is not called.
            Object.DestroyImmediate(ui.gameObject);
            hub.PostNotification(EnumList.EVENT_TYPE.NO_ADS_BUTTON_INACTIVE, null);
            Assert.True(Game.Object("NoAdsButton").activeSelf);
        }
    }
}
