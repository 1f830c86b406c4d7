/*
 * Drives the game through scene changes and checks which scene is loaded at each moment, using a
 * Game host created per test and disposed by its using block. Tests call manager methods by name
 * through game.Do, let time pass with game.Wait and read EngineHost.SceneName. RecordingState logs
 * state callbacks into a list shared between instances, and Await notes the scene once a wrapped
 * coroutine has finished. Later tests check the order of state callbacks and that demo pool
 * objects return to their pool.
 */
using System.Collections;
using System.Collections.Generic;
using EZObjectPools;
using NorvelixLibrary;
using UnityEngine;
using Xunit;

public class SceneTests
{
    /// <summary>
    /// Appends "&lt;object name&gt; enter/execute/exit" to Calls, so Calls must be assigned before
    /// the first callback or Add throws on null; sharing one list between instances shows the order
    /// across states.
    /// </summary>
    private sealed class RecordingState : State
    {
        public List<string> Calls;

        public override void Enter() { Calls.Add(name + " enter"); }

        public override void Execute() { Calls.Add(name + " execute"); }

        public override void Exit() { Calls.Add(name + " exit"); }
    }

    /// <summary>
    /// Runs routine as a nested coroutine and appends the scene name only after it completes, so
    /// the list stays empty while loading and holds one entry once loading has ended.
    /// </summary>
    private static IEnumerator Await(IEnumerator routine, List<string> scenesAtEnd)
    {
        yield return M_GameManager.Instance.StartCoroutine(routine);
        scenesAtEnd.Add(EngineHost.SceneName);
    }

    [Fact]
    public void GameManagerStatesAndRestartLoadTheirScenesAndTheDemoGoesBackToTheTitle()
    {
        using (Game game = new Game())
        {
            // One second lets the title scene start before anything is clicked.
            game.Wait(1);
            game.Do("click M_GameManager.InitState");
            game.Do("click M_GameManager.OnChangeState S_GameManager_Stage");
            Assert.Equal("DemoScene", EngineHost.SceneName);
            // The demo scene is expected to have returned to Title within 5.2 s of entering it.
            game.Wait(5.2f);
            Assert.Equal("Title", EngineHost.SceneName);

            game.Do("click M_GameManager.OnChangeState S_GameManager_Store");
            Assert.Equal("InGame", EngineHost.SceneName);
            game.Do("click M_GameManager.OnChangeState S_GameManager_Title");
            Assert.Equal("Title", EngineHost.SceneName);
            game.Do("click M_GameManager.OnChangeState S_GameManager_Store");
            // Restart from the store state lands on Title, not InGame.
            game.Do("click M_UIManager.ClickRestart");
            Assert.Equal("Title", EngineHost.SceneName);
        }
    }

    [Fact]
    public void SceneLoadingLoadsAsynchronouslyAndEndsOnceTheSceneIsLoaded()
    {
        using (Game game = new Game())
        {
            game.Wait(1);
            List<string> scenesAtEnd = new List<string>();
            // Right after starting SceneLoading(2) the scene is still Title, so the load is not
            // synchronous; one 60 Hz frame later it is InGame, and by 0.1 s the wrapper has
            // recorded InGame exactly once.
            M_GameManager.Instance.StartCoroutine(Await(M_GameManager.Instance.SceneLoading(2), scenesAtEnd));
            Assert.Equal("Title", EngineHost.SceneName);
            game.Wait(1f / 60);
            Assert.Equal("InGame", EngineHost.SceneName);
            game.Wait(0.1f);
            Assert.Equal(new[] { "InGame" }, scenesAtEnd);
        }
    }

    [Theory]
    [InlineData(false, 0f)]
    [InlineData(true, 0f)]
    [InlineData(true, 2f)]
    public void GoToLoadsItsSceneAtOnceOrAfterItsHold(bool isAsync, float loadSec)
    {
        using (Game game = new Game())
        {
            game.Wait(1);
            GoTo goTo = new GameObject("GoTo").AddComponent<GoTo>();
            goTo.targetScene = "DemoScene";
            goTo.isAsync = isAsync;
            goTo.loadSec = loadSec;
            // Stops 0.05 s short of the hold and expects Title, then waits past it, or one frame
            // when there is no hold; with loadSec 2 this checks Title at 1.95 s and DemoScene at
            // 2.05 s.
            game.Wait(loadSec - 0.05f);
            Assert.Equal("Title", EngineHost.SceneName);
            game.Wait(loadSec > 0 ? 0.1f : 1f / 60);
            Assert.Equal("DemoScene", EngineHost.SceneName);
        }
    }

    [Fact]
    public void GoToDemeSceneLoadsTheDemoSceneAtItsStart()
    {
        using (Game game = new Game())
        {
            game.Wait(1);
            // Adding the component is enough, but the scene changes on the next frame, not during
            // AddComponent.
            new GameObject("GoToDemeScene").AddComponent<GoToDemeScene>();
            Assert.Equal("Title", EngineHost.SceneName);
            game.Wait(1f / 60);
            Assert.Equal("DemoScene", EngineHost.SceneName);
        }
    }

    [Fact]
    public void ChangeStateExitsTheCurrentStateBeforeEnteringTheNewOneWhichThenRunsEachFrame()
    {
        using (Game game = new Game())
        {
            List<string> calls = new List<string>();
            StateManager states = new GameObject("States").AddComponent<StateManager>();
            RecordingState first = new GameObject("First").AddComponent<RecordingState>();
            RecordingState second = new GameObject("Second").AddComponent<RecordingState>();
            first.Calls = second.Calls = calls;
            // One frame lets the new components initialise before any state change.
            game.Wait(1f / 60);
            states.ChangeState(first);
            states.ChangeState(second);
            game.Wait(1f / 60);
            // First never executes because it is replaced before a frame passes; its exit comes
            // before Second's enter, and Second executes once in the following frame.
            Assert.Equal(new[] { "First enter", "First exit", "Second enter", "Second execute" }, calls);
        }
    }

    [Fact]
    public void DemoPoolObjectsGoBackUnderThePoolAfterTheirTimeOrParticlesAndOneWithoutParticlesLogsItsError()
    {
        using (Game game = new Game())
        {
            game.Wait(1);
            game.Do("click M_GameManager.InitState");
            game.Do("click M_GameManager.OnChangeState S_GameManager_Stage");
            EZObjectPool pool = Game.Find<EZObjectPool>();
            List<GameObject> pooled = pool.ObjectList;
            // At 0.9 s all three pooled objects are active and unparented; the first returns under
            // the pool by 1.1 s and the next two follow at one-second steps.
            game.Wait(0.9f);
            Assert.All(pooled, o => Assert.True(o.activeSelf && o.transform.parent == null));
            game.Wait(0.2f);
            Assert.False(pooled[0].activeSelf);
            Assert.True(pooled[0].transform.parent == pool.transform);
            Assert.True(pooled[1].activeSelf);
            game.Wait(1);
            Assert.False(pooled[1].activeSelf);
            Assert.True(pooled[1].transform.parent == pool.transform);
            Assert.True(pooled[2].activeSelf);
            game.Wait(1);
            Assert.False(pooled[2].activeSelf);
            Assert.True(pooled[2].transform.parent == pool.transform);

            // A component on an object with no particle system logs an error that names the
            // object.
            new GameObject("NoParticles").AddComponent<ParticleSystemDisable>();
            Assert.Contains("ERROR: ParticleSystemDisable NoParticles could not find any particle systems!", game.Log);
        }
    }
}
