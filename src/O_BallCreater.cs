/*
 * Places the target balls and the player ball on the table, animates them in and out of view, and
 * detects when a shot has come to rest. Start wires OnEvent to the event manager and collects
 * scene objects, then each round runs OnInitGame, which grows AllObject and lets AppearBall move
 * every ball to its chosen position in turn before enabling colliders. A true HIT_BALL_TURN starts
 * HitBallTurn, which waits until every ball has slowed down, clears the round's state through
 * events and posts GAME_OVER; OnGameOver then shrinks AllObject and asks for the game-over UI.
 * Positions are drawn at random with a minimum spacing, except on the first placement when saved
 * data exists.
 */
using NorvelixLibrary;
using DG.Tweening;
using EZObjectPools;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class O_BallCreater : MonoBehaviour 
{
    /// <summary>
    /// Pool of hit particles found by name in Start; particles taken from it are deactivated by
    /// BallParticle after half a second so they can be reused.
    /// </summary>
    EZObjectPool ballParticleParent;

    /// <summary>
    /// ballList, ballColliderList and ballRigidibodyList are read by the same index, so each must
    /// hold at least SettingVar.ballCount entries in matching order.
    /// </summary>
    [SerializeField]
    public GameObject[] ballList;
    public Material[] particleMaterial;
    public GameObject playerBall;

    [SerializeField]
    GameObject allObject;
    public CircleCollider2D[] ballColliderList;
    public Rigidbody2D[] ballRigidibodyList;
    GameObject[] guideTrigger;
    public Rigidbody2D playerBallRigidibody;
    Vector3[] holePosList;
    Vector2 playerBallPos;
    /// <summary>
    /// Holds the running HitBallTurn so that a false HIT_BALL_TURN can stop that same coroutine.
    /// </summary>
    Coroutine hitTurnCor;

    public Transform ballMin;
    public Transform ballMax;
    public Transform playerBallMin;
    public Transform playerBallMax;

    float screenWidth;
    float screenHeight;

    M_DataManager dataManager;
    /// <summary>
    /// Read once in Start; InitPlayerBallPos clears it after loading the saved positions, so saved
    /// data is used only for the first placement and later rounds are random.
    /// </summary>
    bool isHaveData;

    /// <summary>
    /// Ball positions for the current round; AppearBall reads entry i for ballList[i].
    /// </summary>
    List<Vector2> ballPosList = new List<Vector2>();

    #region EVENT_LISTENER
    /// <summary>
    /// The param cast must match the event: bool for the collider, turn and guide events,
    /// GameObject for both particle events; any other type throws InvalidCastException.
    /// </summary>
    public void OnEvent(EnumList.EVENT_TYPE eventType, Component sender, object param = null)
    {
        switch (eventType)
        {
            case EnumList.EVENT_TYPE.INIT_GAME_IN_GAME_SCENE:
                OnInitGame();
                break;
            case EnumList.EVENT_TYPE.BALL_COLLIDER_CONTROL:
                OnBallColliderControl((bool)param);
                break;
            case EnumList.EVENT_TYPE.HIT_BALL_TURN:
                OnHitBallTurn((bool)param);
                break;
            case EnumList.EVENT_TYPE.GAME_OVER:
                OnGameOver();
                break;
            case EnumList.EVENT_TYPE.BALL_PARTICLE:
                OnBallParticle((GameObject)param);
                break;
            case EnumList.EVENT_TYPE.GUIDE_TRIGGER_CONTROL:
                OnGuideControl((bool)param);
                break;
            case EnumList.EVENT_TYPE.INIT_BALLS_POS:
                OnInitBallsPos();
                break;
            case EnumList.EVENT_TYPE.BALL_PARTICLE_UI:
                OnBallParticleUI((GameObject)param);
                break;
            default:
                break;
        }
    }

    void InitEventListener()
    {
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.INIT_GAME_IN_GAME_SCENE, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.BALL_COLLIDER_CONTROL, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.HIT_BALL_TURN, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.GAME_OVER, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.BALL_PARTICLE, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.GUIDE_TRIGGER_CONTROL, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.INIT_BALLS_POS, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.BALL_PARTICLE_UI, OnEvent);
    }

    //가이드 설정 (파티클 먼저 나오고 가이드라인 보이지 않도록수정)
    void OnGuideControl(bool param)
    {
        // Guide objects are the first child of each ball, collected in Start.
        for (int i = 0; i < SettingVar.ballCount; i++)
        {
            guideTrigger[i].SetActive(param);
        }
    }

    /// <summary>
    /// The sender is a UI element, so its screen position is converted to world space before the
    /// particle is placed there.
    /// </summary>
    void OnBallParticleUI(GameObject param)
    {
        GameObject particle;
        ballParticleParent.TryGetNextObject(Camera.main.ScreenToWorldPoint(param.transform.position), Quaternion.identity, out particle);

        // A tag "BallN" selects particleMaterial[N]; any other tag leaves the pooled particle with
        // whatever material it already had.
        switch (param.tag)
        {
            case "Ball0":
                particle.GetComponent<ParticleSystemRenderer>().material = particleMaterial[0];
                break;
            case "Ball1":
                particle.GetComponent<ParticleSystemRenderer>().material = particleMaterial[1];
                break;
            case "Ball2":
                particle.GetComponent<ParticleSystemRenderer>().material = particleMaterial[2];
                break;
            case "Ball3":
                particle.GetComponent<ParticleSystemRenderer>().material = particleMaterial[3];
                break;
            case "Ball4":
                particle.GetComponent<ParticleSystemRenderer>().material = particleMaterial[4];
                break;
            case "Ball5":
                particle.GetComponent<ParticleSystemRenderer>().material = particleMaterial[5];
                break;
            case "Ball6":
                particle.GetComponent<ParticleSystemRenderer>().material = particleMaterial[6];
                break;
            default:
                break;
        }

        StartCoroutine(BallParticle(particle));
    }

    //공하고 구멍 충돌했을때 파티클 생성
    void OnBallParticle(GameObject param)
    {
        // Same as OnBallParticleUI except that the ball's world position is used directly.
        GameObject particle;
        ballParticleParent.TryGetNextObject(param.transform.position, Quaternion.identity, out particle);

        switch (param.tag)
        {
            case "Ball0":
                particle.GetComponent<ParticleSystemRenderer>().material = particleMaterial[0];
                break;
            case "Ball1":
                particle.GetComponent<ParticleSystemRenderer>().material = particleMaterial[1];
                break;
            case "Ball2":
                particle.GetComponent<ParticleSystemRenderer>().material = particleMaterial[2];
                break;
            case "Ball3":
                particle.GetComponent<ParticleSystemRenderer>().material = particleMaterial[3];
                break;
            case "Ball4":
                particle.GetComponent<ParticleSystemRenderer>().material = particleMaterial[4];
                break;
            case "Ball5":
                particle.GetComponent<ParticleSystemRenderer>().material = particleMaterial[5];
                break;
            case "Ball6":
                particle.GetComponent<ParticleSystemRenderer>().material = particleMaterial[6];
                break;
            default:
                break;
        }

        StartCoroutine(BallParticle(particle));
    }

    /// <summary>
    /// Deactivating the particle after 0.5 s hands it back to the pool for the next hit.
    /// </summary>
    public IEnumerator BallParticle(GameObject param)
    {
        yield return new WaitForSeconds(0.5f);

        param.SetActive(false);
    }

    //게임이 끝나면 할떄 공정리하고 UI띄워줌
    void OnGameOver()
    { 
        // The UI event waits for the 0.2 s shrink to finish, so the game-over screen appears only
        // after the table has vanished.
        allObject.transform.DOScale(0f, 0.2f).OnComplete(() =>
        {
            M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.GAME_OVER_UI, this, null);
        });
    }

    //공 위치 초기화
    void OnInitBallsPos()
    {
        InitBallPos();
        InitPlayerBallPos();
    }

    void OnBallColliderControl(bool isActive)
    {
        ColliderActiveControl(isActive);
    }

    #endregion

    #region GameOverControl
    //공 정지시 게임 초기화
    void OnHitBallTurn(bool param)
    {
        // Each true param starts a new watcher.
        if (param)
        {
            hitTurnCor = StartCoroutine(HitBallTurn());
        }
        else
        {
            StopCoroutine(hitTurnCor);
        }
    }

    public IEnumerator HitBallTurn()
    {
        bool isTurnFinish = true;

        // The one-second wait gives a shot time to set the balls moving; checking at once could
        // find every velocity still near zero and end the turn immediately.
        yield return new WaitForSeconds(1f);

        while (true)
        {
            isTurnFinish = true;

            // A ball counts as stopped below a speed of 0.3; for example, a target ball at 0.5
            // keeps the loop running for another frame while one at 0.2 does not.
            if (playerBallRigidibody.velocity.magnitude > 0.3f)
            {
                isTurnFinish = false;
            }

            for (int i = 0; i < SettingVar.ballCount; i++)
            {
                if (ballRigidibodyList[i].velocity.magnitude > 0.3f)
                {
                    isTurnFinish = false;
                }
            }

            if (isTurnFinish)
            {
                break;
            }

            yield return null;
        }

        // Once every ball is below 0.3, the saved state is cleared, new positions are requested
        // through INIT_BALLS_POS, and GAME_OVER is posted before the state becomes OVER.
        ColliderActiveControl(false);
        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.UPDATE_HAVE_DATA, this, false);
        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.UPDATE_NOW_BALL_COUNT, this, 0);
        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.UPDATE_NOW_SCORE, this, 0);
        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.INIT_BALL_COLLECTION, this, null);
        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.UPDATE_SEEN_ADS, this, false);
        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.INIT_BALLS_POS, this, false);
        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.GAME_OVER, this, false);
        M_GameManager.Instance.gameState = GameState.OVER;
    }
    #endregion

    #region InitGameControl
    //이볓트에서 게임 초기화하라고하면 실행
    public void OnInitGame()
    {
        M_GameManager.Instance.gameState = GameState.READY;
        InitBallSize();

        // Killing tweens on AllObject without completing them stops a shrink still running from
        // OnGameOver, so its callback does not post GAME_OVER_UI into the new round.
        DOTween.Kill(allObject.transform, false);
        allObject.transform.localScale = Vector3.zero;
        allObject.transform.DOScale(SettingVar.allObjectSize, 0.2f).OnComplete(()=> {
            StartCoroutine(AppearBall());
        });
    }

    //게임 초기화시 전부 안보이게함
    private void InitBallSize()
    {
        // Zero-duration tweens reset each sprite and its second child to full opacity and shrink
        // the ball to zero scale, so nothing shows until AppearBall grows it again.
        for (int i = 0; i < SettingVar.ballCount; i++)
        {
            ballList[i].transform.position = Vector3.zero;
            ballList[i].GetComponent<SpriteRenderer>().DOFade(1, 0);
            ballList[i].transform.GetChild(1).GetComponent<SpriteRenderer>().DOFade(1, 0);
            ballList[i].transform.DOScale(0, 0);
            ballRigidibodyList[i].velocity = Vector2.zero;
        }

        playerBallRigidibody.velocity = Vector2.zero;
        playerBall.GetComponent<SpriteRenderer>().DOFade(1, 0);
        playerBall.transform.GetChild(1).GetComponent<SpriteRenderer>().DOFade(1, 0);
        playerBall.transform.DOScale(0, 0);
    }

    //게임 초기화 이후 다시 보이게함
    public IEnumerator AppearBall()
    {
        // The player ball stays hidden for one frame while the target balls appear first.
        playerBall.transform.DOScale(0, 0);
        yield return null;

        // Balls appear one by one, 0.2 s apart; with a ballCount of 5 this step takes about 1 s.
        for (int i = 0; i < SettingVar.ballCount; i++)
        {
            ballList[i].transform.position = ballPosList[i];
            ballList[i].transform.DOScale(SettingVar.ballObjectSize, 0.2f);
            yield return new WaitForSeconds(0.2f);
        }

        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.CAMERA_SHAKE_PLAYER_BALL, this, playerBall.transform.position);

        // The player ball is placed and shown 0.4 s after the last target ball, and only then are
        // the colliders and guides switched on and the hole colliders enabled.
        yield return new WaitForSeconds(0.4f);
        playerBall.transform.position = playerBallPos;
        playerBall.transform.DOScale(SettingVar.ballObjectSize, 0.2f);
        ColliderActiveControl(true);
        OnGuideControl(true);

        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.GAME_CONTROL_PANEL_CONTROL, this, false);
        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.HOLE_COLLIDER_CONTROL, this, true);
    }

    void Start ()
    {
        InitEventListener();
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.INIT_EVENT_LISTENER_IN_MANAGER, OnEvent);

        for (int i = 0; i < SettingVar.ballCount; i++)
        {
            ballPosList.Add(new Vector2(0, 0));
        }

        //조이패드 ON OFF용
        guideTrigger = new GameObject[SettingVar.ballCount];

        // Colliders stay off until AppearBall, so balls at the origin during setup do not collide
        // with each other.
        for (int i = 0; i < SettingVar.ballCount; i++)
        {
            ballColliderList[i].enabled = false;
            guideTrigger[i] = ballList[i].transform.GetChild(0).gameObject;
        }

        // These objects are looked up by exact scene name; renaming them in the scene breaks
        // Start.
        ballParticleParent = GameObject.Find("O_BallParticleParent").GetComponent<EZObjectPool>();

        allObject = GameObject.Find("AllObject");
        playerBall = GameObject.Find("O_PlayerBall");

        ColliderActiveControl(false);
        playerBallRigidibody = playerBall.GetComponent<Rigidbody2D>();

        screenWidth = Screen.width;
        screenHeight = Screen.height;

        dataManager = M_DataManager.Instance;
        isHaveData = dataManager.dbUser.isHaveData;

        InitBallSize();
        InitBallPos();
        InitPlayerBallPos();
    }

    /// <summary>
    /// Only the target ball colliders are switched here; the player ball's collider is left as it
    /// is.
    /// </summary>
    void ColliderActiveControl(bool isActive)
    {
        for (int i = 0; i < SettingVar.ballCount; i++)
        {
            ballColliderList[i].enabled = isActive;
        }
    }

    void InitBallPos()
    {
        // A new list replaces the old one, so a list already passed with UPDATE_BALL_POS_LIST is
        // not altered by later rounds.
        ballPosList.Clear();
        ballPosList = new List<Vector2>();

        if (!isHaveData)
        {
            // The loop has no attempt limit, so the area between ballMin and ballMax must hold
            // ballCount points more than twice ballDistance apart.
            while (ballPosList.Count < SettingVar.ballCount)
            {
                Vector2 candidate = DecideBallPos(false);

                if (ballPosList.Count == 0)
                {
                    ballPosList.Add(candidate);
                }
                else
                {
                    bool isTooClose = false;

                    foreach (Vector2 item in ballPosList)
                    {
                        float distance = (item - candidate).magnitude;

                        // Spacing is measured between centres: with a ballDistance of 0.5, a
                        // candidate exactly 1.0 from an accepted ball is rejected and one at about
                        // 1.13 is kept.
                        if (distance <= SettingVar.ballDistance*2)
                        {
                            isTooClose = true;
                            break;
                        }
                    }

                    if (!isTooClose)
                    {
                        ballPosList.Add(candidate);
                    }
                }
            }

            // Only freshly generated positions are posted; positions loaded from saved data are
            // not sent back out.
            M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.UPDATE_BALL_POS_LIST, this, ballPosList);
        }
        else
        {
            // Saved data must hold at least ballCount positions.
            for (int i = 0; i < SettingVar.ballCount; i++)
            {
                ballPosList.Add(new Vector2(dataManager.dbUser.ballPosList[i].x, dataManager.dbUser.ballPosList[i].y));
            }
        }
    }

    void InitPlayerBallPos()
    {
        bool isCheck = true;

        if (!isHaveData)
        {
            // The player ball is checked against every target ball with the same spacing rule, so
            // it must be called after InitBallPos has filled ballPosList.
            while (true)
            {
                isCheck = true;
                Vector2 candidate = DecideBallPos(true);

                foreach (Vector2 item in ballPosList)
                {
                    float distance = (item - candidate).magnitude;
                    if (distance <= SettingVar.ballDistance*2)
                    {
                        isCheck = false;
                        break;
                    }
                }

                if (isCheck)
                {
                    playerBallPos = candidate;
                    break;
                }
            }

            M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.UPDATE_PLAYER_BALL_POS, this, playerBallPos);
        }
        else
        {
            playerBallPos = new Vector2(dataManager.dbUser.playerBallPos.x, dataManager.dbUser.playerBallPos.y);
            // Clearing the flag here, after both loaders have used it, makes every later round
            // random.
            isHaveData = false;
        }
    }

    /// <summary>
    /// Bounds come from the world positions of the min and max marker transforms, so moving those
    /// markers in the scene changes where balls can appear.
    /// </summary>
    Vector2 DecideBallPos(bool isPlayerBall)
    {
        if (isPlayerBall)
        {
            return new Vector2(Random.Range(playerBallMin.position.x, playerBallMax.position.x),
                    Random.Range(playerBallMin.position.y, playerBallMax.position.y));
        }

        return new Vector2(Random.Range(ballMin.position.x, ballMax.position.x),
                Random.Range(ballMin.position.y, ballMax.position.y));
    }
    #endregion
}
