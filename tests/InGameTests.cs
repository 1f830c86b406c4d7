/*
 * Drives the InGame scene through the Game harness, one fresh launch per test. Start and Play
 * bring a game to a laid table, optionally editing the loaded save first. Place then moves the
 * balls, drag commands or Hold shoot, and RunUntil steps frames until a condition holds. After
 * that the tests check the UI, physics, camera, sound, log and the save file read back by Saved.
 * Laid, the control panel being off, is the shared sign that a shot or restart has finished and
 * the next touch will be taken. The helpers keep no state of their own and find everything again
 * through Game.Find and Game.Object on each call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using EZObjectPools;
using SA.Common.Pattern;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The "InGame" scene as the example builds it (table, aim, shot, pocketing, game over, continue and
/// pause). The table is laid by the game; where a shot must go somewhere, the test moves the cue ball
/// and one partner onto the laid table (the other partners off it) and shoots with the example's drag
/// (Hold sends the same touch events without the lift, to look at the aim mid-drag). The screen is
/// 1080 x 1920 and the camera shows 16 world units high, so world (x, y) is pixel (540 + 120x, 960 + 120y).
/// </summary>
public class InGameTests
{
    /// <summary>
    /// The drag runs from world (0, -3) down to (0, about -7.17), so the shot goes up; ShootRight
    /// ends at (about -4.17, -3), so it goes right. Both drags are 500 pixels, long enough to
    /// shoot.
    /// </summary>
    private const string ShootUp = "drag 540 600 540 100";
    private const string ShootRight = "drag 540 600 40 600";

    [Fact]
    public void TableLaysSevenSpacedBallsOneByOneSavesThemAndShowsTheTutorial()
    {
        using (Game game = new Game())
        {
            game.Wait(6);
            game.Do("click M_TitleUIManager.ClickStartGame");
            // All eight balls start at scale 0 before any appears; up to three seconds are allowed
            // for the creator and that state.
            Assert.True(RunUntil(() => Game.Find<O_BallCreater>() != null && Balls().All(b => b.transform.localScale.x == 0), 3));
            // shownAt[i] holds the frame on which ball i first had a positive scale, 0 meaning not
            // yet; stepping stops when all are seen or after 299 frames.
            int[] shownAt = new int[8];
            for (int frame = 1; frame < 300 && shownAt.Contains(0); frame++)
            {
                EngineHost.Frame();
                GameObject[] balls = Balls();
                for (int i = 0; i < 8; i++)
                {
                    if (shownAt[i] == 0 && balls[i].transform.localScale.x > 0) shownAt[i] = frame;
                }
            }
            // Strictly later frames mean the balls, cue last, appear one by one in list order and
            // never two on the same frame.
            for (int i = 1; i < 8; i++)
            {
                Assert.True(shownAt[i] > shownAt[i - 1], "ball " + i + " appeared with or before the one before it");
            }
            Ui(game);

            O_BallCreater creater = Game.Find<O_BallCreater>();
            M_DataManager.DBUser user = M_DataManager.Instance.dbUser;
            Vector2 cue = creater.playerBall.transform.position;
            Assert.True(Inside(cue, creater.playerBallMin, creater.playerBallMax));
            for (int i = 0; i < 7; i++)
            {
                Vector2 ball = creater.ballList[i].transform.position;
                Assert.True(Inside(ball, creater.ballMin, creater.ballMax));
                // Every partner is more than two ballDistance from the cue and from each earlier
                // partner, which covers each pair once.
                Assert.True((ball - cue).magnitude > 2 * SettingVar.ballDistance);
                for (int j = 0; j < i; j++)
                {
                    Assert.True((ball - (Vector2)creater.ballList[j].transform.position).magnitude > 2 * SettingVar.ballDistance);
                }
                // The positions saved in dbUser match the laid ones to three decimal places.
                Assert.Equal(ball.x, user.ballPosList[i].x, 3);
                Assert.Equal(ball.y, user.ballPosList[i].y, 3);
            }
            Assert.Equal(cue.x, user.playerBallPos.x, 3);
            Assert.Equal(cue.y, user.playerBallPos.y, 3);
            Assert.True(Game.Find<M_InGameUIManager>().tutorialPopUp.activeSelf);
        }
    }

    [Theory]
    [InlineData(10, true)]
    [InlineData(11, false)]
    public void TutorialShowsOnlyWhileTheBestIsAtMostTen(int best, bool shown)
    {
        // The preset edits the save loaded at the title, so the start reads this best score: 10
        // keeps the tutorial and 11 does not.
        using (Game game = Start(user => user.bestScore = best))
        {
            Assert.Equal(shown, Game.Find<M_InGameUIManager>().tutorialPopUp.activeSelf);
        }
    }

    [Fact]
    public void DragDrawsTheAimAndTheGuideButAShortDragDrawsNothingAndDoesNotShoot()
    {
        using (Game game = Play())
        {
            // Cue ball at world (0, -5), pixel (540, 360), with partner 0 straight above it at (0,
            // -2).
            Place(new Vector2(0, -5), new Vector2(0, -2), 0);
            LineRenderer aim = Cue().transform.GetChild(0).GetComponent<LineRenderer>();
            LineRenderer guide = Balls()[0].transform.GetChild(0).GetComponent<LineRenderer>();

            // An 80-pixel drag, two thirds of a world unit, is too short: the aim stays off with
            // both points on the cue ball, and the ball does not move.
            game.Do("drag 540 600 540 680");
            Assert.False(aim.enabled);
            Assert.Equal(new Vector3(0, -5, 0), aim.GetPosition(0));
            Assert.Equal(new Vector3(0, -5, 0), aim.GetPosition(1));
            Assert.Equal(Vector2.zero, Cue().GetComponent<Rigidbody2D>().velocity);

            // Held mid-drag, the aim runs from the cue ball up to about y -2.5, against the
            // downward drag. Partner 0, in that line, shows a guide of firstGuideLine plus 0.7,
            // while partner 1, placed off the table, shows none.
            Hold(new Vector2(540, 600), new Vector2(540, 100));
            Assert.True(aim.enabled);
            Assert.Equal(new Vector3(0, -5, 0), aim.GetPosition(0));
            Assert.Equal(-2.5f, aim.GetPosition(1).y, 1);
            Assert.True(guide.enabled);
            Assert.Equal(SettingVar.firstGuideLine + 0.7f, Length(guide), 2);
            Assert.False(Balls()[1].transform.GetChild(0).GetComponent<LineRenderer>().enabled);
        }
    }

    [Theory]
    [InlineData(4f, true)]
    [InlineData(5f, false)]
    public void ShotFiresAwayFromTheDragAndOnlyAHitOverTwentyShakesTheCameraAndTakesAParticle(float gap, bool hard)
    {
        using (Game game = Play())
        {
            // Partner 0 sits gap units right of the cue ball on the same row; by the test data a
            // 4-unit gap makes a hard hit and a 5-unit gap does not.
            Place(new Vector2(-3, -3), new Vector2(-3 + gap, -3), 0);
            AudioSource block = M_SoundManager.Instance.block;
            Transform camera = Camera.main.transform;
            List<GameObject> particles = Game.Find<EZObjectPool>().ObjectList;
            Assert.False(block.isPlaying);

            game.Do(ShootRight);
            Vector2 velocity = Cue().GetComponent<Rigidbody2D>().velocity;
            // The shot goes right, away from the leftward drag, faster than 20 and level.
            Assert.True(velocity.x > 20 && Math.Abs(velocity.y) < 0.01f);
            bool shaken = false, particle = false;
            // The condition never ends the wait, so all 0.3 s (18 frames) run while noting whether
            // the camera left its rest at (0, 0, -10) or any pooled particle was active.
            RunUntil(() =>
            {
                shaken |= !camera.position.Equals(new Vector3(0, 0, -10));
                particle |= particles.Any(p => p.activeSelf);
                return false;
            }, 0.3f);
            // The hit sound plays either way; only the hard hit shakes the camera and takes a
            // particle.
            Assert.True(block.isPlaying);
            Assert.Equal(hard, shaken);
            Assert.Equal(hard, particle);
            // Half a second later the camera is back at rest and every pooled particle is inactive
            // again.
            game.Wait(0.5f);
            Assert.Equal(new Vector3(0, 0, -10), camera.position);
            Assert.DoesNotContain(particles, p => p.activeSelf);
        }
    }

    [Fact]
    public void PocketingAPartnerScoresLightsItsSlotMovesTheCameraAndLaysTheTableWithAnAdEveryFifthGain()
    {
        using (Game game = Play())
        {
            M_InGameUIManager ui = Game.Find<M_InGameUIManager>();
            // Partner 3 lies straight above the cue ball, so ShootUp drives it up into the hole.
            Place(new Vector2(0, -5), new Vector2(0, -2), 3);
            game.Do(ShootUp);
            float cameraTop = 0;
            // The highest camera y is recorded on every frame until the table is laid again,
            // within ten seconds.
            Assert.True(RunUntil(() =>
            {
                cameraTop = Math.Max(cameraTop, Camera.main.transform.position.y);
                return Laid(ui);
            }, 10));

            Assert.Equal("1", ui.scoreText.text);
            Assert.Equal(1, M_DataManager.Instance.dbUser.nowScore);
            Assert.True(M_DataManager.Instance.dbUser.ballCollection[3]);
            Assert.Equal("activeBallSprite3", ui.ballCollectionPanel.transform.GetChild(3).GetComponent<Image>().sprite.name);
            Assert.Equal(3, ui.flag.GetInteger("BallIndex"));
            // The camera rose above 4 while following the pocketing and came back to rest at size
            // 8.
            Assert.True(cameraTop > 4);
            Assert.Equal(new Vector3(0, 0, -10), Camera.main.transform.position);
            Assert.Equal(8, Camera.main.orthographicSize);
            Vector2 laid = Balls()[3].transform.position;
            // Ball 3 is laid again somewhere new, fully visible and full size, and its new x is
            // saved.
            Assert.NotEqual(new Vector2(0, -2), laid);
            Assert.Equal(1, Balls()[3].GetComponent<SpriteRenderer>().color.a);
            Assert.Equal(1, Balls()[3].transform.localScale.x);
            Assert.Equal(laid.x, M_DataManager.Instance.dbUser.ballPosList[3].x, 3);

            // Second gain: aimed at the same ball again, its guide is one step shorter.
            Place(new Vector2(0, -5), new Vector2(0, -2), 3);
            Hold(new Vector2(540, 600), new Vector2(540, 100));
            LineRenderer guide = Balls()[3].transform.GetChild(0).GetComponent<LineRenderer>();
            // The second aim at ball 3 makes its guide reduceGuideLine shorter than the first one.
            Assert.Equal(SettingVar.firstGuideLine - SettingVar.reduceGuideLine + 0.7f, Length(guide), 2);
            // Lifting at the held point fires the shot that the held drag aimed.
            Game.Find<O_TouchPanel>().OnPointerUp(new PointerEventData { position = new Vector2(540, 100) });
            Assert.True(RunUntil(() => Laid(ui), 10));

            // Third and fourth gains bring no ad; the fifth stops the music for the interstitial.
            Pocket(game, 3);
            Pocket(game, 3);
            Assert.Equal("4", ui.scoreText.text);
            // After four gains no interstitial has been asked for and the music still plays.
            Assert.DoesNotContain("showing interstitial", game.Log);
            Assert.True(M_SoundManager.Instance.BGM.isPlaying);
            Place(new Vector2(0, -5), new Vector2(0, -2), 3);
            game.Do(ShootUp);
            // The fifth gain asks for the interstitial, and the music stops while it shows.
            Assert.True(RunUntil(() => game.Log.Contains("showing interstitial"), 5));
            Assert.False(M_SoundManager.Instance.BGM.isPlaying);
            // The close comes within 0.1 s and the music plays again.
            Assert.True(RunUntil(() => game.Log.Contains("interstitial closed"), 0.1f));
            Assert.True(M_SoundManager.Instance.BGM.isPlaying);
        }
    }

    [Theory]
    [InlineData(6, "21")]
    [InlineData(5, "1")]
    public void CollectingTheSeventhBallCountsUpTwentyAndResetsTheSlots(int collected, string score)
    {
        using (Game game = Play(user =>
        {
            // Marks the first collected slots as gained before the start, so pocketing ball 6
            // makes seven held with 6 and six held with 5.
            for (int i = 0; i < collected; i++) user.ballCollection[i] = true;
        }))
        {
            M_InGameUIManager ui = Game.Find<M_InGameUIManager>();
            Place(new Vector2(0, -5), new Vector2(0, -2), 6);
            game.Do(ShootUp);
            HashSet<string> shown = new HashSet<string>();
            // Every score text shown on each frame is kept, to see whether the score counted up
            // through the middle.
            Assert.True(RunUntil(() =>
            {
                shown.Add(ui.scoreText.text);
                return Laid(ui);
            }, 15));

            // With six already held, 1 for the pocketing plus 20 gives 21, passing 11 on the way,
            // and all slots reset; with five the score is just 1 and ball 6's slot lights.
            Assert.Equal(score, ui.scoreText.text);
            Assert.Equal(int.Parse(score), M_DataManager.Instance.dbUser.nowScore);
            Assert.Equal(collected == 6, shown.Contains("11"));
            Image slot = ui.ballCollectionPanel.transform.GetChild(6).GetComponent<Image>();
            Assert.Equal(collected == 6 ? "inactiveBallSprite6" : "activeBallSprite6", slot.sprite.name);
            // The held count is zero after a reset, otherwise the preset count plus the new ball.
            Assert.Equal(collected == 6 ? 0 : collected + 1, M_DataManager.Instance.dbUser.ballCollection.Count(c => c));
        }
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void GameEndsWhenTheCueBallDropsOrAllStopShrinkingTheTableAndSavingANewBest(bool drop)
    {
        // The drop case starts from best 0, pockets ball 0 for a score of 1 and drops the cue
        // ball. The other starts from best 5 and shoots with the only partner off the table, so
        // the game ends once everything stops, at score 0.
        using (Game game = Play(user => user.bestScore = drop ? 0 : 5))
        {
            M_InGameUIManager ui = Game.Find<M_InGameUIManager>();
            if (drop)
            {
                Pocket(game, 0);
                DropCue(game);
            }
            else
            {
                Place(new Vector2(0, -5), new Vector2(30, 30), 0);
                game.Do(ShootRight);
            }
            Assert.True(RunUntil(() => ui.gameOverPopUp.activeSelf, 10));

            Assert.Equal(GameState.OVER, M_GameManager.Instance.gameState);
            // The whole table is scaled down to zero at game over.
            Assert.Equal(Vector3.zero, Game.Object("AllObject").transform.localScale);
            Assert.Equal(drop ? "1" : "0", ui.endScoreText.text);
            // Only a higher score becomes best: 1 replaces 0, while 0 leaves 5 standing, and only
            // a new best reaches the leaderboard.
            Assert.Equal(drop ? "1" : "5", ui.bestScoreText.text);
            Assert.Equal(drop ? 1 : 5, Saved(game).bestScore);
            Assert.Equal(drop, Singleton<UM_GameServiceManager>.Instance.BestScores.ContainsKey("leaderboard_score"));
            // Progress is cleared in the save file either way.
            Assert.False(Saved(game).isHaveData);
        }
    }

    [Fact]
    public void RewardVideoContinuesWithTheScoreAndTheNextGameOverOffersOnlyTheTitle()
    {
        using (Game game = Play())
        {
            M_InGameUIManager ui = Game.Find<M_InGameUIManager>();
            Pocket(game, 0);
            DropCue(game);
            Assert.True(RunUntil(() => ui.gameOverPopUp.activeSelf, 5));
            // The first game over offers the video and title buttons, not the combined one.
            Assert.True(ui.gameOverVideoButton.activeSelf && ui.gameOverTitleButton.activeSelf);
            Assert.False(ui.gameOverVideoTitleButton.activeSelf);

            game.Do("click M_InGameUIManager.ClickShowVideo");
            // Right after the video click, the save file keeps the progress (ball 0 and score 1)
            // and marks the ad as seen.
            M_DataManager.DBUser saved = Saved(game);
            Assert.True(saved.isHaveData && saved.isSeenAds && saved.ballCollection[0]);
            Assert.Equal(1, saved.nowScore);
            Assert.Contains("Supersonic: showing a rewarded video", game.Log);
            Assert.False(M_SoundManager.Instance.BGM.isPlaying);
            // The popup stays up for 0.9 s; then the table is laid again at full size, with the
            // score kept and the music back.
            game.Wait(0.9f);
            Assert.True(ui.gameOverPopUp.activeSelf);
            Assert.True(RunUntil(() => Laid(ui), 5));
            Assert.False(ui.gameOverPopUp.activeSelf);
            Assert.Equal(SettingVar.allObjectSize, Game.Object("AllObject").transform.localScale.x, 3);
            Assert.Equal("1", ui.scoreText.text);
            Assert.True(M_SoundManager.Instance.BGM.isPlaying);

            DropCue(game);
            Assert.True(RunUntil(() => ui.gameOverPopUp.activeSelf, 5));
            // After a continue, the second game over offers only the button that also goes to the
            // title.
            Assert.False(ui.gameOverVideoButton.activeSelf || ui.gameOverTitleButton.activeSelf);
            Assert.True(ui.gameOverVideoTitleButton.activeSelf);
            game.Do("click M_InGameUIManager.ClickTitleSeenVideo");
            game.Wait(0.1f);
            Assert.Equal("Title", EngineHost.SceneName);
            // Going to the title clears the ad flag in the save file.
            Assert.False(Saved(game).isSeenAds);
        }
    }

    [Fact]
    public void RetryStartsANewGameFromZeroAndTitleGoesBack()
    {
        using (Game game = Play())
        {
            M_InGameUIManager ui = Game.Find<M_InGameUIManager>();
            Pocket(game, 0);
            DropCue(game);
            Assert.True(RunUntil(() => ui.gameOverPopUp.activeSelf, 5));
            // Retry stays in InGame with a fresh table, score 0 and ball 0's slot dark again.
            game.Do("click M_InGameUIManager.ClickStartGameInOver");
            Assert.True(RunUntil(() => Laid(ui), 5));
            Assert.False(ui.gameOverPopUp.activeSelf);
            Assert.Equal(SettingVar.allObjectSize, Game.Object("AllObject").transform.localScale.x, 3);
            Assert.Equal("InGame", EngineHost.SceneName);
            Assert.Equal("0", ui.scoreText.text);
            Assert.Equal("inactiveBallSprite0", ui.ballCollectionPanel.transform.GetChild(0).GetComponent<Image>().sprite.name);

            // The first gain of the new game: a full guide before it, a count and score of one after.
            Place(new Vector2(0, -5), new Vector2(0, -2), 1);
            Hold(new Vector2(540, 600), new Vector2(540, 100));
            Assert.Equal(SettingVar.firstGuideLine + 0.7f, Length(Balls()[1].transform.GetChild(0).GetComponent<LineRenderer>()), 2);
            Game.Find<O_TouchPanel>().OnPointerUp(new PointerEventData { position = new Vector2(540, 100) });
            Assert.True(RunUntil(() => Laid(ui), 10));
            Assert.Equal("1", ui.scoreText.text);
            Assert.Equal(1, M_DataManager.Instance.dbUser.nowScore);
            // One pocketed ball gives score 1 and a ball count of 1.
            Assert.Equal(1, M_DataManager.Instance.dbUser.nowBallCount);

            DropCue(game);
            Assert.True(RunUntil(() => ui.gameOverPopUp.activeSelf, 5));
            game.Do("click M_InGameUIManager.ClickTitle");
            game.Wait(0.1f);
            Assert.Equal("Title", EngineHost.SceneName);
        }
    }

    [Fact]
    public void HomeSavesTheBestClearsProgressAndGoesToTheTitle()
    {
        using (Game game = Play())
        {
            // Pocketing ball 2 gives score 1 and marks the save as holding progress.
            Pocket(game, 2);
            Assert.True(M_DataManager.Instance.dbUser.isHaveData);
            game.Do("click M_InGameUIManager.ClickHome");
            game.Wait(0.1f);

            Assert.Equal("Title", EngineHost.SceneName);
            M_DataManager.DBUser saved = Saved(game);
            // Home saves 1 as best, reports it, and clears the score, the count and every slot.
            Assert.Equal(1, saved.bestScore);
            Assert.Equal(1, Singleton<UM_GameServiceManager>.Instance.BestScores["leaderboard_score"]);
            Assert.False(saved.isHaveData);
            Assert.Equal(0, saved.nowScore);
            Assert.Equal(0, saved.nowBallCount);
            Assert.DoesNotContain(true, saved.ballCollection);
        }
    }

    [Fact]
    public void PauseStopsTimeAndResumesWithExitPopUpCreditsAndMuteToggles()
    {
        using (Game game = Play())
        {
            M_InGameUIManager ui = Game.Find<M_InGameUIManager>();
            game.Do("click M_InGameUIManager.ActiveControlStopPopUp true");
            // Time.time is taken while paused; with timeScale 0 it must not advance over half a
            // second of frames.
            float time = Time.time;
            game.Wait(0.5f);
            Assert.Equal(0, Time.timeScale);
            Assert.Equal(time, Time.time);
            Assert.True(ui.stopPopUp.activeSelf);
            Assert.Equal(1, ui.stopBack.transform.localScale.x);
            Assert.Equal("stopPressSprite", ui.StopButton.GetComponent<Image>().sprite.name);
            // Escape while paused closes the pause and lets time run again.
            game.Do("key Escape");
            game.Wait(0.1f);
            Assert.Equal(1, Time.timeScale);
            Assert.False(ui.stopPopUp.activeSelf);
            Assert.Equal("stopUnpressSprite", ui.StopButton.GetComponent<Image>().sprite.name);
            // Two pause clicks in a row leave time running.
            game.Do("click M_InGameUIManager.ActiveControlStopPopUp true");
            game.Do("click M_InGameUIManager.ActiveControlStopPopUp true");
            Assert.Equal(1, Time.timeScale);

            // Escape when not paused opens the exit popup, and a second Escape closes it.
            game.Do("key Escape");
            Assert.True(ui.exitPopUp.activeSelf);
            game.Do("key Escape");
            game.Wait(0.1f);
            Assert.False(ui.exitPopUp.activeSelf);

            game.Do("click M_InGameUIManager.CreditControl true");
            Assert.True(ui.CreditPanel.activeSelf);
            game.Do("click M_InGameUIManager.CreditControl false");
            Assert.False(ui.CreditPanel.activeSelf);

            // Both mutes set the sound, the button sprites and the save; unmuting the music plays
            // it again.
            game.Do("click M_InGameUIManager.ClickBGMMute");
            game.Do("click M_InGameUIManager.ClickEffectMute");
            Assert.True(M_SoundManager.Instance.BGM.mute && M_SoundManager.Instance.block.mute);
            Assert.Equal("BGMMuteSprite", ui.BGMImage.sprite.name);
            Assert.Equal("effectMuteSprite", ui.effectImage.sprite.name);
            Assert.True(Saved(game).isBGMMute && Saved(game).isEffectMute);
            game.Do("click M_InGameUIManager.ClickBGMMute");
            Assert.False(M_SoundManager.Instance.BGM.mute);
            Assert.True(M_SoundManager.Instance.BGM.isPlaying);
            Assert.Equal("BGMNoMuteSprite", ui.BGMImage.sprite.name);
            Assert.False(Saved(game).isBGMMute);
        }
    }

    [Fact]
    public void PanelsOverTheTableTakeTheTouchUntilTheTableIsReadyAgain()
    {
        using (Game game = Play())
        {
            M_InGameUIManager ui = Game.Find<M_InGameUIManager>();
            Rigidbody2D cue = Cue().GetComponent<Rigidbody2D>();
            // Only the cue ball is on the table, so the first shot touches nothing; the second
            // drag, sent right after, must not push it sideways.
            Place(new Vector2(0, -5), new Vector2(30, 30), 0);
            game.Do(ShootUp);
            game.Do(ShootRight);
            Assert.Equal(0, cue.velocity.x, 3);

            // At game over the popup takes the touch, and the cue ball stays where it is.
            Assert.True(RunUntil(() => ui.gameOverPopUp.activeSelf, 5));
            Vector3 at = Cue().transform.position;
            game.Do(ShootRight);
            Assert.Equal(at, Cue().transform.position);
            game.Wait(5);
            game.Do("click M_InGameUIManager.ClickStartGameInOver");
            Assert.True(RunUntil(() => Laid(ui), 5));
            // Once retry has laid the table, it takes the touch again and the same drag shoots
            // right.
            game.Do(ShootRight);
            Assert.True(cue.velocity.x > 20);
        }
    }

    /// <summary>Starts a game, as Start does, and closes the tutorial, as a player does before a shot.</summary>
    private static Game Play(Action<M_DataManager.DBUser> preset = null)
    {
        Game game = Start(preset);
        game.Do("click M_InGameUIManager.ActiveControlTutorialPopUp false");
        game.Wait(0.1f);
        return game;
    }

    /// <summary>Launches, optionally changes the loaded save at the title, starts and waits for the table.</summary>
    private static Game Start(Action<M_DataManager.DBUser> preset = null)
    {
        Game game = new Game();
        // Six seconds of frames reach the title before the edit and the start click.
        game.Wait(6);
        if (preset != null)
        {
            preset(M_DataManager.Instance.dbUser);
        }
        game.Do("click M_TitleUIManager.ClickStartGame");
        Ui(game);
        return game;
    }

    private static M_InGameUIManager Ui(Game game)
    {
        M_InGameUIManager ui = null;
        // ui is set inside the condition so the manager found on the passing frame is returned.
        Assert.True(RunUntil(() => (ui = Game.Find<M_InGameUIManager>()) != null && Laid(ui), 10), "the table was not laid");
        return ui;
    }

    /// <summary>The table is laid when the balls are out and the control panel is off again.</summary>
    private static bool Laid(M_InGameUIManager ui)
    {
        return !ui.gameControlPanel.activeSelf;
    }

    private static bool RunUntil(Func<bool> done, float seconds)
    {
        // Allows seconds times 60 frames, testing the condition before each one and once more
        // after the last: ten seconds give 600 frames and 601 tests.
        for (int frame = 0; frame < seconds * 60; frame++)
        {
            if (done()) return true;
            EngineHost.Frame();
        }
        return done();
    }

    /// <summary>Ball0 to Ball6, then the cue ball.</summary>
    private static GameObject[] Balls()
    {
        O_BallCreater creater = Game.Find<O_BallCreater>();
        // Index 7 is the cue ball, which Place relies on.
        return creater.ballList.Concat(new[] { Cue() }).ToArray();
    }

    private static GameObject Cue()
    {
        return Game.Object("O_PlayerBall");
    }

    /// <summary>Puts the cue ball and one partner where given and the other partners off the table.</summary>
    private static void Place(Vector2 cue, Vector2 partner, int index)
    {
        GameObject[] balls = Balls();
        for (int i = 0; i < 7; i++)
        {
            // Partners not in use go to (20 + 2i, 20), off the table and two units apart; ball 1,
            // for example, goes to (22, 20).
            balls[i].transform.position = i == index ? (Vector3)partner : new Vector3(20 + 2 * i, 20, 0);
        }
        balls[7].transform.position = cue;
    }

    /// <summary>Shoots partner index straight up into the hole and waits for the next table.</summary>
    private static void Pocket(Game game, int index)
    {
        Place(new Vector2(0, -5), new Vector2(0, -2), index);
        game.Do(ShootUp);
        Assert.True(RunUntil(() => Laid(Game.Find<M_InGameUIManager>()), 10), "the table was not laid again");
    }

    private static void DropCue(Game game)
    {
        // Cue ball at (0, 3), shot up with the only partner off the table; callers wait for the
        // game over themselves.
        Place(new Vector2(0, 3), new Vector2(30, 30), 0);
        game.Do(ShootUp);
    }

    /// <summary>Touches down and drags to a point without lifting, as the touch panel receives it.</summary>
    private static void Hold(Vector2 from, Vector2 to)
    {
        O_TouchPanel panel = Game.Find<O_TouchPanel>();
        // Down at from, then a move through the midpoint and one to the end, with a frame after
        // each; without OnPointerUp the aim stays drawn until the caller lifts.
        panel.OnPointerDown(new PointerEventData { position = from });
        EngineHost.Frame();
        panel.OnDrag(new PointerEventData { position = (from + to) / 2 });
        EngineHost.Frame();
        panel.OnDrag(new PointerEventData { position = to });
        EngineHost.Frame();
    }

    private static float Length(LineRenderer line)
    {
        // Distance between the line's first two points.
        return (line.GetPosition(1) - line.GetPosition(0)).magnitude;
    }

    private static bool Inside(Vector2 point, Transform min, Transform max)
    {
        // Inclusive box between the min and max markers.
        return point.x >= min.position.x && point.x <= max.position.x && point.y >= min.position.y && point.y <= max.position.y;
    }

    private static M_DataManager.DBUser Saved(Game game)
    {
        // Reads the save file the game wrote to disk, not the dbUser in memory, so the checks see
        // what was actually saved.
        using (FileStream file = File.OpenRead(Path.Combine(game.DataPath, "playerUser.dat")))
        {
            return (M_DataManager.DBUser)new BinaryFormatter().Deserialize(file);
        }
    }
}
