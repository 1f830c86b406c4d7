/*
 * Builds the title scene: a Managers object holding the shared manager components and their audio
 * children, a third-party manager, the cross-marketing popup and the title UI. M_TitleUIManager's
 * public fields are filled directly with panels, buttons, sprites and popups. Every popup except
 * the rate popup starts inactive with its back at scale 0. The rate popup, being active and
 * covering, blocks Host.Drag while open.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Scene 0, "Title": the kept managers, the third-party manager, the cross-marketing popup and the
/// title UI with every reference M_TitleUIManager uses.
/// </summary>
public static class TitleScene
{
    public static void Build()
    {
        GameObject managers = SceneKit.Object("Managers");
        // Added in this order on one GameObject. In Unity, a component's Awake runs as it is
        // added, so it sees only the components added before it.
        managers.AddComponent<M_EventManager>();
        managers.AddComponent<M_DataManager>();
        managers.AddComponent<M_GameManager>();
        M_SoundManager sound = managers.AddComponent<M_SoundManager>();
        sound.block = SceneKit.Audio("block", managers);
        sound.click = SceneKit.Audio("click", managers);
        sound.gameOver = SceneKit.Audio("gameOver", managers);
        sound.into = SceneKit.Audio("into", managers);
        sound.gain = SceneKit.Audio("gain", managers);
        sound.flag = SceneKit.Audio("flag", managers);
        sound.bomb = SceneKit.Audio("bomb", managers);
        sound.score = SceneKit.Audio("score", managers);
        sound.loading = SceneKit.Audio("loading", managers);
        // BGM is the only looping source. Every other effect plays once per start.
        sound.BGM = SceneKit.Audio("BGM", managers, true);
        managers.AddComponent<M_UIManager>();

        GameObject thirdParty = SceneKit.Object("ThirdPartyManager");
        thirdParty.AddComponent<M_ThirdPartyManager>();
        thirdParty.AddComponent<UniShare>();

        GameObject canvas = SceneKit.Object("TitleCanvas");
        // The title canvas is passed as the UI the cross-marketing popup covers, and the popup is
        // built before the title UI fills that canvas.
        CrossMarketingPopUp.Build(canvas);
        M_TitleUIManager ui = SceneKit.Object("TitleUIManager").AddComponent<M_TitleUIManager>();

        ui.titlePanel = SceneKit.Object("TitlePanel", canvas);
        ui.titleText = SceneKit.Text("TitleText", ui.titlePanel, "TITLE").gameObject;
        ui.startText = SceneKit.Text("StartText", ui.titlePanel, "START").gameObject;
        ui.facebookButton = SceneKit.Image("FacebookButton", ui.titlePanel).gameObject;
        ui.leaderBoardButton = SceneKit.Image("LeaderBoardButton", ui.titlePanel).gameObject;
        ui.rateButton = SceneKit.Image("RateButton", ui.titlePanel).gameObject;
        ui.noAdsButton = SceneKit.Image("NoAdsButton", ui.titlePanel).gameObject;
        ui.topScore = SceneKit.Text("TopScore", ui.titlePanel, "BEST");
        ui.topScoreText = SceneKit.Text("TopScoreText", ui.titlePanel, "0");

        ui.settingUnpressSprite = SceneKit.Art("settingUnpressSprite");
        ui.settingPressSprite = SceneKit.Art("settingPressSprite");
        ui.SettingButton = SceneKit.Image("SettingButton", canvas, "settingUnpressSprite").gameObject;

        ui.settingPopUp = SceneKit.PopUp("SettingPopUp", canvas, out ui.settingBack);
        ui.BGMMuteSprite = SceneKit.Art("BGMMuteSprite");
        ui.BGMNoMuteSprite = SceneKit.Art("BGMNoMuteSprite");
        ui.effectMuteSprite = SceneKit.Art("effectMuteSprite");
        ui.effectNoMuteSprite = SceneKit.Art("effectNoMuteSprite");
        ui.BGMImage = SceneKit.Image("BGMButton", ui.settingBack, "BGMNoMuteSprite");
        ui.effectImage = SceneKit.Image("EffectButton", ui.settingBack, "effectNoMuteSprite");
        // Kept in no field, so only its name in the hierarchy reaches it.
        SceneKit.Image("RestoreButton", ui.settingBack);

        ui.exitPopUp = SceneKit.PopUp("ExitPopUp", canvas, out ui.exitBack);
        SceneKit.Text("ExitText", ui.exitBack, "Quit the game?");

        ui.loadingPopUp = SceneKit.PopUp("LoadingPopUp", canvas, out ui.loadingBack);
        Image bar = SceneKit.Image("LoadingBar", ui.loadingBack);
        // Starting at 0 means Show prints " fill 0.00" until the bar is advanced.
        bar.fillAmount = 0;
        ui.loadingBar = bar.gameObject;
        ui.loadingText = SceneKit.Text("LoadingText", ui.loadingBack, "0%").gameObject;

        // The only popup created active. Its back is still at scale 0, yet its ScreenCover blocks
        // drags from the moment the scene loads.
        ui.ratePopUp = SceneKit.PopUp("RatePopUp", canvas, out ui.rateBack, true);
        SceneKit.Text("RateText", ui.rateBack, "Enjoying the game? Rate it!");

        // A plain image without ScreenCover, so it does not block drags.
        ui.buyLoadingPanel = SceneKit.Image("BuyLoadingPanel", canvas).gameObject;
    }
}
