/*
 * Builds the in-game scene in the order camera, table under AllObject, ball creator, balls,
 * particle pool, flag, then the canvas with the touch panel and M_InGameUIManager, filling their
 * public fields directly. Per-ball arrays on the creator and the UI are all sized by BallCount and
 * filled by the same index. Table ball i and collection slot i share the tag "Ball"+i. Table
 * pieces use local positions under AllObject, so its scale resizes the whole table, while UI
 * pieces use absolute positions. Popups, the game control panel and the credit panel carry
 * ScreenCover, so Host.Drag drops touches while any of them is active.
 */
using EZObjectPools;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Scene 2, "InGame": the camera, the table under "AllObject" (walls, the hole, the ball areas, seven
/// balls and the cue ball), the particle pool, the touch panel, the ball creator and the in-game UI
/// with every reference M_InGameUIManager uses. World units; UI positions are screen pixels.
/// </summary>
public static class InGameScene
{
    /// <summary>
    /// Sizes every per-ball array of the creator and the UI, and sets the number of balls, slots
    /// and art names built.
    /// </summary>
    private const int BallCount = 7;

    public static void Build()
    {
        GameObject cameraObject = SceneKit.Object("Main Camera");
        // The MainCamera tag is what Unity's Camera.main looks up.
        cameraObject.tag = "MainCamera";
        cameraObject.transform.position = new Vector3(0, 0, -10);
        // Half-height 8 shows 16 world units vertically, matching the walls' outer edges at y = ±8
        // (7.5 plus half of thickness 1).
        cameraObject.AddComponent<Camera>().orthographicSize = 8;
        cameraObject.AddComponent<O_MainCamera>();

        // Children are placed with localPosition, so this scale reaches them: at scale 0.5 the
        // hole's local (0,6) lands at world (0,3).
        GameObject allObject = SceneKit.Object("AllObject").Scaled(SettingVar.allObjectSize);
        // Each wall is 1 unit thick, centred 4.5 or 7.5 from the middle. The open area inside is x
        // -4..4 and y -7..7, in local units.
        Wall("WallLeft", allObject, -4.5f, 0, 1, 16);
        Wall("WallRight", allObject, 4.5f, 0, 1, 16);
        Wall("WallTop", allObject, 0, 7.5f, 10, 1);
        Wall("WallBottom", allObject, 0, -7.5f, 10, 1);

        GameObject hole = Local(SceneKit.Object("Hole", allObject), 0, 6);
        hole.AddComponent<SpriteRenderer>().sprite = SceneKit.Art("hole");
        CircleCollider2D holeCollider = hole.AddComponent<CircleCollider2D>();
        // A trigger, so balls pass over it and report contact instead of bouncing. Its radius of
        // 0.6 exceeds a ball's 0.5.
        holeCollider.isTrigger = true;
        holeCollider.radius = 0.6f;
        hole.AddComponent<O_Hole>();

        // The creator itself sits outside AllObject and is not scaled. The four markers below are
        // children of AllObject, so their positions scale with the table.
        O_BallCreater creater = SceneKit.Object("O_BallCreater").AddComponent<O_BallCreater>();
        creater.ballMin = Local(SceneKit.Object("BallMin", allObject), -3.4f, -3.5f).transform;
        creater.ballMax = Local(SceneKit.Object("BallMax", allObject), 3.4f, 4.5f).transform;
        creater.playerBallMin = Local(SceneKit.Object("PlayerBallMin", allObject), -3, -6.4f).transform;
        creater.playerBallMax = Local(SceneKit.Object("PlayerBallMax", allObject), 3, -5.8f).transform;
        creater.ballList = new GameObject[BallCount];
        creater.ballColliderList = new CircleCollider2D[BallCount];
        creater.ballRigidibodyList = new Rigidbody2D[BallCount];
        creater.particleMaterial = new Material[BallCount];
        for (int i = 0; i < BallCount; i++)
        {
            GameObject ball = Ball("Ball" + i, allObject);
            ball.tag = "Ball" + i;
            // The guide child sits on layer 9, apart from the player ball's layer 8. Its trigger
            // radius of 0.55 reaches slightly beyond the ball's 0.5 collider.
            GameObject guide = SceneKit.Object("GuideTrigger", ball);
            guide.layer = 9;
            CircleCollider2D guideCollider = guide.AddComponent<CircleCollider2D>();
            guideCollider.isTrigger = true;
            guideCollider.radius = 0.55f;
            guide.AddComponent<LineRenderer>();
            SceneKit.Object("Marker", ball).AddComponent<SpriteRenderer>().sprite = SceneKit.Art("marker");
            creater.ballList[i] = ball;
            // GetComponent on the ball returns its own 0.5 collider, not the GuideTrigger's,
            // because that one lives on a child.
            creater.ballColliderList[i] = ball.GetComponent<CircleCollider2D>();
            creater.ballRigidibodyList[i] = ball.GetComponent<Rigidbody2D>();
            creater.particleMaterial[i] = new Material("particle" + i);
        }
        // The cue ball is built by the same Ball helper but is kept out of the creator's arrays.
        // It is told apart by its tag and by layer 8.
        GameObject player = Ball("O_PlayerBall", allObject);
        player.tag = "PlayerBall";
        player.layer = 8;
        SceneKit.Object("Line", player).AddComponent<LineRenderer>();
        SceneKit.Object("Marker", player).AddComponent<SpriteRenderer>().sprite = SceneKit.Art("marker");

        EZObjectPool pool = SceneKit.Object("O_BallParticleParent").AddComponent<EZObjectPool>();
        // Ten particle objects, created inactive, each with a 0.4 s system and
        // ParticleSystemDisable, filled into the pool's list in order.
        for (int i = 0; i < 10; i++)
        {
            GameObject particle = SceneKit.Object("BallParticle", pool.gameObject, false);
            particle.AddComponent<ParticleSystem>().duration = 0.4f;
            particle.AddComponent<ParticleSystemRenderer>();
            particle.AddComponent<ParticleSystemDisable>();
            pool.ObjectList.Add(particle);
        }

        GameObject flag = SceneKit.Object("Flag");
        flag.AddComponent<SpriteRenderer>().sprite = SceneKit.Art("flag");

        GameObject canvas = SceneKit.Object("InGameCanvas");
        // Neither the touch panel nor the aim image carries ScreenCover, so drags still reach
        // handlers while only they are shown.
        GameObject touchPanel = SceneKit.Image("O_TouchPanel", canvas).gameObject;
        touchPanel.AddComponent<O_TouchPanel>().aimImage = SceneKit.Image("AimImage", touchPanel).gameObject;

        M_InGameUIManager ui = SceneKit.Object("InGameUIManager").AddComponent<M_InGameUIManager>();
        ui.ballCreater = creater;
        ui.flag = flag.AddComponent<Animator>();
        // Score texts are world-space TextMesh objects placed with At, not children of the canvas.
        ui.scoreText = SceneKit.Object("ScoreText").At(0, 2).AddComponent<TextMesh>();
        ui.scoreText.text = "0";
        ui.topScoreText = SceneKit.Object("TopScoreText").At(0, 0).AddComponent<TextMesh>();

        ui.inGamePanel = SceneKit.Object("InGamePanel", canvas);
        ui.stopUnpressSprite = SceneKit.Art("stopUnpressSprite");
        ui.stopPressSprite = SceneKit.Art("stopPressSprite");
        ui.StopButton = SceneKit.Image("StopButton", ui.inGamePanel, "stopUnpressSprite").gameObject;
        ui.ballCollectionPanel = SceneKit.Object("BallCollectionPanel", ui.inGamePanel).At(540, 1750);
        ui.inactiveBallSprite = new Sprite[BallCount];
        ui.activeBallSprite = new Sprite[BallCount];
        for (int i = 0; i < BallCount; i++)
        {
            ui.inactiveBallSprite[i] = SceneKit.Art("inactiveBallSprite" + i);
            ui.activeBallSprite[i] = SceneKit.Art("activeBallSprite" + i);
            Image slot = SceneKit.Image("Slot" + i, ui.ballCollectionPanel, "inactiveBallSprite" + i);
            // Slots sit at x = 180, 300, …, 900, centred on the panel's 540. Each slot takes the
            // tag of the table ball with the same index.
            slot.gameObject.At(180 + i * 120, 1750).tag = "Ball" + i;
        }
        ui.addScoreText = SceneKit.Text("AddScoreText", ui.inGamePanel, "+" + SettingVar.allBallScore);
        ui.ballGainUI = SceneKit.Image("BallGainUI", ui.inGamePanel);
        // Covering and active when built. While it stays active, Host.Drag delivers no pointer
        // events.
        ui.gameControlPanel = SceneKit.Image("GameControlPanel", canvas).gameObject.Covering();

        // Like every PopUp below, this starts inactive with its back panel at scale 0. The back is
        // returned through the out field.
        ui.stopPopUp = SceneKit.PopUp("StopPopUp", canvas, out ui.stopBack);
        ui.BGMMuteSprite = SceneKit.Art("BGMMuteSprite");
        ui.BGMNoMuteSprite = SceneKit.Art("BGMNoMuteSprite");
        ui.effectMuteSprite = SceneKit.Art("effectMuteSprite");
        ui.effectNoMuteSprite = SceneKit.Art("effectNoMuteSprite");
        ui.BGMImage = SceneKit.Image("BGMButton", ui.stopBack, "BGMNoMuteSprite");
        ui.effectImage = SceneKit.Image("EffectButton", ui.stopBack, "effectNoMuteSprite");

        ui.exitPopUp = SceneKit.PopUp("ExitPopUp", canvas, out ui.exitBack);
        SceneKit.Text("ExitText", ui.exitBack, "Quit the game?");
        ui.tutorialPopUp = SceneKit.PopUp("TutorialPopUp", canvas, out ui.tutorialBack);
        SceneKit.Text("TutorialText", ui.tutorialBack, "Drag back and let go to shoot the cue ball into a partner ball");

        ui.gameOverPopUp = SceneKit.PopUp("GameOverPopUp", canvas, out ui.gameOverBack);
        ui.endScoreText = SceneKit.Text("EndScoreText", ui.gameOverBack, "0");
        ui.bestScoreText = SceneKit.Text("BestScoreText", ui.gameOverBack, "0");
        ui.gameOverTitleButton = SceneKit.Image("GameOverTitleButton", ui.gameOverBack).gameObject;
        ui.gameOverVideoButton = SceneKit.Image("GameOverVideoButton", ui.gameOverBack).gameObject;
        ui.gameOverVideoTitleButton = SceneKit.Image("GameOverVideoTitleButton", ui.gameOverBack).gameObject;

        // Also created active and covering.
        ui.CreditPanel = SceneKit.Object("CreditPanel", canvas).Covering();
        SceneKit.Text("CreditText", ui.CreditPanel, "Thanks for playing");
    }

    private static GameObject Local(GameObject go, float x, float y)
    {
        go.transform.localPosition = new Vector3(x, y, 0);
        return go;
    }

    private static void Wall(string name, GameObject parent, float x, float y, float width, float height)
    {
        // The box is centred on the wall object, so width and height span equally on both sides of
        // (x, y).
        Local(SceneKit.Object(name, parent), x, y).AddComponent<BoxCollider2D>().size = new Vector2(width, height);
    }

    private static GameObject Ball(string name, GameObject parent)
    {
        GameObject ball = SceneKit.Object(name, parent);
        ball.AddComponent<SpriteRenderer>().sprite = SceneKit.Art(name);
        // Linear drag of 1.5 slows a rolling ball over time, and Show prints its speed.
        ball.AddComponent<Rigidbody2D>().drag = 1.5f;
        ball.AddComponent<CircleCollider2D>().radius = 0.5f;
        ball.AddComponent<O_Ball>();
        return ball;
    }
}
