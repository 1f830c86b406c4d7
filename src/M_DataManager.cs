/*
 * Holds the player's saved state in one DBUser object, changes it in response to event-manager
 * notifications, and stores it as a binary file under Application.persistentDataPath. Start
 * registers OnEvent for each handled event type and then loads the file. Each event handler writes
 * a single field or collection. Only the save, visit-count and load paths touch the disk. Loading
 * reads through a restricting binder and falls back to a default DBUser when the file is missing
 * or empty. It then saves, so the file exists after the first load.
 */
using NorvelixLibrary;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.SceneManagement;

public class M_DataManager : MonoBehaviour, IEventListener
{
    private static M_DataManager instance;
    /// <summary>
    /// The setter discards assignments, so only Awake ever sets the instance.
    /// </summary>
    public static M_DataManager Instance { get => instance; set { } }

    /// <summary>
    /// Until OnUserLoad replaces this object, ballPosList and ballCollection are null, so handlers
    /// that touch those collections need a load to have run first.
    /// </summary>
    public DBUser dbUser = new DBUser();
    /// <summary>
    /// BinaryFormatter writes this object whole, so every field, including the vector type it
    /// references, has to stay serializable.
    /// </summary>
    [System.Serializable]
    public class DBUser
    {
        public int visitCount;
        public bool isHaveData;
        public bool isBuyNoAds;
        public bool isSeenAds;
        public int titleCount;
        public int nowScore;
        public int nowBallCount;
        public bool isBGMMute;
        public bool isEffectMute;

        public int bestScore;

        [SerializeField]
        public List<CustomVector2> ballPosList;

        public CustomVector2 playerBallPos;
        /// <summary>
        /// Indexed by ball number and sized to SettingVar.ballCount when defaults are built.
        /// </summary>
        public bool[] ballCollection;
    }

    /// <summary>
    /// Limits which types BinaryFormatter may create while reading the save file; OnUserLoad
    /// attaches it, and a binder only affects reading, so OnUserSave does without one.
    /// </summary>
    private sealed class UserDataBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            // Type.GetType returns null for a name it cannot resolve, which falls through to the
            // exception, as does any resolved type that IsAllowed rejects.
            Type type = Type.GetType(typeName + ", " + assemblyName);
            if (type != null && IsAllowed(type))
            {
                return type;
            }
            throw new SerializationException("Unexpected type in user data: " + typeName);
        }

        /// <summary>
        /// Allows primitives and strings, arrays and List&lt;T&gt; whose element type is itself
        /// allowed, and any type from the assembly that defines DBUser; for example bool[] passes
        /// through its element bool, while a List of a non-primitive type from another assembly
        /// fails.
        /// </summary>
        private static bool IsAllowed(Type type)
        {
            if (type.IsArray)
            {
                return IsAllowed(type.GetElementType());
            }
            if (type.IsPrimitive || type == typeof(string))
            {
                return true;
            }
            // List<T> comes from the core library, so without this branch the assembly check below
            // would reject the ballPosList field.
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return IsAllowed(type.GetGenericArguments()[0]);
            }
            return type.Assembly == typeof(DBUser).Assembly;
        }
    }

    /// <summary>
    /// A second M_DataManager removes only its own component and leaves its GameObject in place.
    /// </summary>
    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
            AfterAwake();
        }
        else
        {
            DestroyImmediate(this);
        }
    }

    private void AfterAwake()
    {
    }

    /// <summary>
    /// INIT_EVENT_LISTENER_IN_MANAGER is registered here, outside InitEventListener, because
    /// M_GameManager's scene change removes every other registration and then posts that event to
    /// have them added again.
    /// </summary>
    private void Start()
    {
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.INIT_EVENT_LISTENER_IN_MANAGER, OnEvent);
        InitEventListener();

        // Loads directly instead of waiting for the USER_LOAD notification that M_GameManager
        // posts from its own Start.
        OnUserLoad();
    }

    /// <summary>
    /// Runs at start and again on each INIT_EVENT_LISTENER_IN_MANAGER notification; it has to list
    /// every event type OnEvent handles except that one.
    /// </summary>
    private void InitEventListener()
    {
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.UPDATE_HAVE_DATA, OnEvent);

        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.UPDATE_IS_BGM_MUTE, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.UPDATE_IS_EFFECT_MUTE, OnEvent);

        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.UPDATE_BEST_SCORE, OnEvent);

        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.USER_LOAD, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.USER_SAVE, OnEvent);

        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.UPDATE_SEEN_ADS, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.BUY_NO_ADS, OnEvent);

        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.UPDATE_TITLE_COUNT, OnEvent);

        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.UPDATE_BALL_POS_LIST, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.UPDATE_PLAYER_BALL_POS, OnEvent);

        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.UPDATE_NOW_BALL_COUNT, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.UPDATE_NOW_SCORE, OnEvent);

        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.UPDATE_BALL_COLLOECTION, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.INIT_BALL_COLLECTION, OnEvent);

        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.SAVE_DATA, OnEvent);

        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.UPDATE_VISIT_COUNT, OnEvent);
    }

    /// <summary>
    /// Dispatches by event type and unboxes param to the type each handler expects; a mismatched
    /// param, or a null one for the bool, int or Vector2 cases, throws at the cast. Unlisted event
    /// types are ignored.
    /// </summary>
    public void OnEvent(EnumList.EVENT_TYPE eventType, Component sender, object param = null)
    {
        switch (eventType)
        {
            case EnumList.EVENT_TYPE.UPDATE_HAVE_DATA:
                OnUpdateHaveData((bool)param);
                break;
            case EnumList.EVENT_TYPE.INIT_EVENT_LISTENER_IN_MANAGER:
                OnInitEventListenerInManager();
                break;
            case EnumList.EVENT_TYPE.UPDATE_IS_BGM_MUTE:
                OnUpdateIsBGMMute((bool)param);
                break;
            case EnumList.EVENT_TYPE.UPDATE_IS_EFFECT_MUTE:
                OnUpdateIsEffectMute((bool)param);
                break;
            case EnumList.EVENT_TYPE.USER_SAVE:
                OnUserSave();
                break;
            case EnumList.EVENT_TYPE.USER_LOAD:
                OnUserLoad();
                break;
            case EnumList.EVENT_TYPE.UPDATE_TITLE_COUNT:
                OnUpdateTitleCount((int)param);
                break;
            case EnumList.EVENT_TYPE.UPDATE_SEEN_ADS:
                OnUpdateSeenAds((bool)param);
                break;
            case EnumList.EVENT_TYPE.BUY_NO_ADS:
                OnBuyNoAds((bool)param);
                break;
            case EnumList.EVENT_TYPE.UPDATE_BEST_SCORE:
                OnUpdateBestScore((int)param);
                break;
            case EnumList.EVENT_TYPE.UPDATE_BALL_POS_LIST:
                OnUpdateBallPosList((List<Vector2>)param);
                break;
            case EnumList.EVENT_TYPE.UPDATE_PLAYER_BALL_POS:
                OnUpdatePlayerBallPos((Vector2)param);
                break;
            case EnumList.EVENT_TYPE.UPDATE_NOW_BALL_COUNT:
                OnUpdateNowBallCount((int)param);
                break;
            case EnumList.EVENT_TYPE.UPDATE_NOW_SCORE:
                OnUpdateNowScore((int)param);
                break;
            case EnumList.EVENT_TYPE.INIT_BALL_COLLECTION:
                OnInitBallCollection();
                break;
            case EnumList.EVENT_TYPE.UPDATE_BALL_COLLOECTION:
                OnUpdateBallCollection((int)param);
                break;
            case EnumList.EVENT_TYPE.UPDATE_VISIT_COUNT:
                OnUpdateVisitCount();
                break;
            case EnumList.EVENT_TYPE.SAVE_DATA:
                OnSaveData();
                break;
        }
    }

    private void OnSaveData()
    {
        OnUserSave();
    }

    private void OnInitEventListenerInManager()
    {
        InitEventListener();
    }

    /// <summary>
    /// Saves at once, unlike the other setters, which change memory only until a save event
    /// arrives.
    /// </summary>
    private void OnUpdateVisitCount()
    {
        dbUser.visitCount += 1;
        OnUserSave();
    }

    /// <summary>
    /// Updates the audio first, then the stored flag; the flag reaches disk only on the next save.
    /// </summary>
    private void OnUpdateIsBGMMute(bool isMute)
    {
        M_SoundManager.Instance.MuteControl(true, isMute);
        dbUser.isBGMMute = isMute;
    }

    private void OnUpdateIsEffectMute(bool isMute)
    {
        M_SoundManager.Instance.MuteControl(false, isMute);

        dbUser.isEffectMute = isMute;
    }

    private void OnUpdateNowBallCount(int param)
    {
        dbUser.nowBallCount = param;
    }

    /// <summary>
    /// Rebuilds the list with exactly SettingVar.ballCount entries taken from the start of param,
    /// so param must hold at least that many; with the default of 7, a 5-entry list throws at i = 5
    /// after the list has already been cleared.
    /// </summary>
    private void OnUpdateBallPosList(List<Vector2> param)
    {
        dbUser.ballPosList.Clear();

        for (int i = 0; i < SettingVar.ballCount; i++)
        {
            dbUser.ballPosList.Add(new CustomVector2(param[i].x, param[i].y));
        }
    }

    private void OnUpdateNowScore(int param)
    {
        dbUser.nowScore = param;
    }

    /// <summary>
    /// param is a ball index and must lie within 0 to ballCollection.Length - 1, which is 0 to 6
    /// with the default count of 7.
    /// </summary>
    private void OnUpdateBallCollection(int param)
    {
        dbUser.ballCollection[param] = true;
    }

    /// <summary>
    /// Clears in place, keeping the existing array and its length.
    /// </summary>
    private void OnInitBallCollection()
    {
        for (int i = 0; i < dbUser.ballCollection.Length; i++)
        {
            dbUser.ballCollection[i] = false;
        }
    }

    private void OnUpdatePlayerBallPos(Vector2 param)
    {
        dbUser.playerBallPos = new CustomVector2(param.x, param.y);
    }

    private void OnUpdateHaveData(bool param)
    {
        dbUser.isHaveData = param;
    }

    private void OnUpdateBestScore(int param)
    {
        dbUser.bestScore = param;
    }

    private void OnUpdateSeenAds(bool param)
    {
        dbUser.isSeenAds = param;
    }

    private void OnBuyNoAds(bool param)
    {
        dbUser.isBuyNoAds = param;
    }

    private void OnUpdateTitleCount(int param)
    {
        dbUser.titleCount = param;
    }

    /// <summary>
    /// Overwrites the whole file on every call, because File.Create truncates an existing file; the
    /// finally block closes the stream even when serialization throws.
    /// </summary>
    private void OnUserSave()
    {
        BinaryFormatter bf = new BinaryFormatter();
        FileStream file = File.Create(Application.persistentDataPath + "/playerUser.dat");

        try
        {
            bf.Serialize(file, dbUser);
        }
        finally
        {
            file.Close();
        }
    }

    /// <summary>
    /// A non-empty file is read into dbUser. An empty or missing file yields a default record with
    /// an empty position list and SettingVar.ballCount uncollected balls. In both cases the result
    /// is saved straight back at the end.
    /// </summary>
    private void OnUserLoad()
    {
        BinaryFormatter bf = new BinaryFormatter();
        bf.Binder = new UserDataBinder();
        if (File.Exists(Application.persistentDataPath + "/playerUser.dat"))
        {
            FileStream file = File.Open(Application.persistentDataPath + "/playerUser.dat", FileMode.Open);
            if (file != null && file.Length > 0)
            {
                // A save in another format, or one naming a type the binder rejects, throws here;
                // the file is closed first, so later saves can replace it.
                DBUser data;
                try
                {
                    data = (DBUser)bf.Deserialize(file);
                }
                finally
                {
                    file.Close();
                }
                // Assigned only after a successful read, so a throwing Deserialize leaves the
                // previous dbUser in place and skips the save at the end.
                dbUser = data;
            }
            else
            {
                // For an empty file, builds the same defaults as the missing-file branch below.
                dbUser = new DBUser();
                dbUser.visitCount = 0;
                dbUser.isBuyNoAds = false;
                dbUser.isBGMMute = false;
                dbUser.isEffectMute = false;
                dbUser.isSeenAds = false;
                dbUser.titleCount = 0;
                dbUser.bestScore = 0;
                dbUser.nowScore = 0;
                dbUser.nowBallCount = 0;
                dbUser.isHaveData = false;
                dbUser.ballPosList = new List<CustomVector2>();
                dbUser.playerBallPos = new CustomVector2(0, 0);
                // The array length follows the current SettingVar.ballCount.
                dbUser.ballCollection = new bool[SettingVar.ballCount];
                for (int i = 0; i < SettingVar.ballCount; i++)
                {
                    dbUser.ballCollection[i] = false;
                }
            }
            file.Close();
        }
        else
        {
            dbUser = new DBUser();
            dbUser.visitCount = 0;
            dbUser.isBuyNoAds = false;
            dbUser.isBGMMute = false;
            dbUser.isEffectMute = false;
            dbUser.isSeenAds = false;
            dbUser.titleCount = 0;
            dbUser.bestScore = 0;
            dbUser.nowScore = 0;
            dbUser.nowBallCount = 0;
            dbUser.isHaveData = false;
            dbUser.ballPosList = new List<CustomVector2>();
            dbUser.playerBallPos = new CustomVector2(0, 0);
            dbUser.ballCollection = new bool[SettingVar.ballCount];
            for (int i = 0; i < SettingVar.ballCount; i++)
            {
                dbUser.ballCollection[i] = false;
            }
        }

        // Saving here also replaces an empty file with the defaults just built.
        OnUserSave();
    }
}
