/*
 * Keeps one game-wide controller alive across scenes. It sets frame rate, time scale and screen
 * sleep, starts the user-data load by notification, and handles scene changes. A scene change
 * loads the new scene and clears event registrations except INIT_EVENT_LISTENER_IN_MANAGER. It
 * then posts that event so each manager adds its handlers again. InitState builds a StateManager
 * with title, stage and store states, whose Enter methods each load a scene.
 */
using NorvelixLibrary;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class M_GameManager : MonoBehaviour, IEventListener, IStateObject
{
    private static M_GameManager instance;
    public static M_GameManager Instance { get => instance; set { } }

    private StateManager M_gameManager;
    private State S_gameManager_Stage;
    private State S_gameManager_Title;
    private State S_gameManager_Store;

    public GameState gameState;

    public bool isFirst = true;

    /// <summary>
    /// Only the first instance survives scene loads; a duplicate destroys its GameObject and its
    /// component.
    /// </summary>
    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(this.gameObject);
            AfterAwake();
        }
        else
        {
            DestroyImmediate(this.gameObject);
            DestroyImmediate(this);
        }
    }

    private void AfterAwake()
    {
        // Keeps the display from dimming while the game runs.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }


    private void InitEventListener()
    {
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.INIT_GAME, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.CHANGE_SCENE, OnEvent);
    }

    private void Start()
    {
        Application.targetFrameRate = 60;
        // SettingVar.timeScale is 1.0 by default.
        Time.timeScale = SettingVar.timeScale;

        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.INIT_EVENT_LISTENER_IN_MANAGER, OnEvent);
        InitEventListener();

        // M_DataManager also loads from its own Start, so the load does not depend on this
        // notification reaching it.
        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.USER_LOAD, this);
    }

    /// <summary>
    /// Adds the state components to this GameObject and registers them with Title first;
    /// OnChangeState uses the StateManager created here, so InitState must run before it.
    /// </summary>
    public void InitState()
    {
        M_gameManager = gameObject.AddComponent<StateManager>();
        S_gameManager_Stage = gameObject.AddComponent<S.GameManager.S_GameManager_Stage>();
        S_gameManager_Title = gameObject.AddComponent<S.GameManager.S_GameManager_Title>();
        S_gameManager_Store = gameObject.AddComponent<S.GameManager.S_GameManager_Store>();

        M_gameManager.AddState(S_gameManager_Title);
        M_gameManager.AddState(S_gameManager_Stage);
        M_gameManager.AddState(S_gameManager_Store);
    }

    public void OnEvent(EnumList.EVENT_TYPE eventType, Component sender, object param = null)
    {
        switch (eventType)
        {
            case EnumList.EVENT_TYPE.INIT_EVENT_LISTENER_IN_MANAGER:
                OnInitEventListenerInManager();
                break;
            case EnumList.EVENT_TYPE.CHANGE_SCENE:
                OnChangeScene((int)param);
                break;
            case EnumList.EVENT_TYPE.INIT_GAME:
                OnInitGame();
                break;
        }
    }

    private void OnInitEventListenerInManager()
    {
        InitEventListener();
    }

    public void OnInitGame()
    {
    }

    /// <summary>
    /// LoadScene finishes in the next frame, so the listener reset below runs before the new
    /// scene's objects exist; their own Start methods register afterwards.
    /// </summary>
    public void OnChangeScene(int sceneNum)
    {
        SceneManager.LoadScene(sceneNum);
        M_EventManager.Instance.RemoveAllExceptEvent(EnumList.EVENT_TYPE.INIT_EVENT_LISTENER_IN_MANAGER);
        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.INIT_EVENT_LISTENER_IN_MANAGER, this);
    }

    public void OnChangeState(State state)
    {
        M_gameManager.ChangeState(state);
    }

    /// <summary>
    /// A coroutine that yields one frame at a time until the asynchronous load reports done; it has
    /// to be started with StartCoroutine.
    /// </summary>
    public IEnumerator SceneLoading(int sceneNum)
    {
        AsyncOperation async = SceneManager.LoadSceneAsync(sceneNum);
        while (!async.isDone)
        {
            yield return null;
        }
    }
}
