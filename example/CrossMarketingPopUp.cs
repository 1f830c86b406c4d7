/*
 * Builds the title scene's cross-marketing popup as a hierarchy CrossMarketing >
 * CrossMarketingManager > AnimationManager and ViewManager. The popup root starts inactive and
 * carries a ScreenCover, and its eight RawImages start as transparent white. Each image gets a
 * fade-in and a fade-out ColorTween, stored at the same index in the show and hide arrays.
 * CrossMarketingManager is added only after every reference it sits beside has been filled.
 */
using Percent;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The cross-marketing popup of the "Title" scene: a parent holding the CrossMarketingManager object,
/// its AnimationManager with fade ColorTweens and its ViewManager with the popup's RawImages.
/// </summary>
public static class CrossMarketingPopUp
{
    public static void Build(params GameObject[] coveredUI)
    {
        GameObject parent = SceneKit.Object("CrossMarketing");
        GameObject managerObject = SceneKit.Object("CrossMarketingManager", parent);
        AnimationManager animation = SceneKit.Object("AnimationManager", managerObject).AddComponent<AnimationManager>();
        ViewManager view = SceneKit.Object("ViewManager", managerObject).AddComponent<ViewManager>();
        // Created inactive (active false). Covering adds a ScreenCover, so once the popup is
        // switched on, Host.Drag finds it and sends no pointer events.
        view.popup = SceneKit.Object("PopUp", view.gameObject, false).Covering();
        view.nonCrossMarketingUI = coveredUI;

        RawImage back = RawImage("PopUpBack", view.popup);
        view.headTitleImage = RawImage("HeadTitle", view.popup);
        view.subTitleImage = RawImage("SubTitle", view.popup);
        view.mainImage = RawImage("MainImage", view.popup);
        view.firstSubImage = RawImage("FirstSubImage", view.popup);
        view.secondSubImage = RawImage("SecondSubImage", view.popup);
        view.thirdSubImage = RawImage("ThirdSubImage", view.popup);
        view.fourthSubImage = RawImage("FourthSubImage", view.popup);

        // Index order ties each image to the same slot in showTweens and hideTweens. The back
        // image appears only here, so the tweens are its only reference.
        RawImage[] images = { back, view.headTitleImage, view.subTitleImage, view.mainImage, view.firstSubImage, view.secondSubImage, view.thirdSubImage, view.fourthSubImage };
        animation.showTweens = new PercentTween[images.Length];
        animation.hideTweens = new PercentTween[images.Length];
        for (int i = 0; i < images.Length; i++)
        {
            // Both tweens sit on the same image GameObject: show goes from alpha 0 to opaque, and
            // hide goes the other way.
            animation.showTweens[i] = Fade(images[i].gameObject, new Color(1, 1, 1, 0), Color.white);
            animation.hideTweens[i] = Fade(images[i].gameObject, Color.white, new Color(1, 1, 1, 0));
        }
        // In Unity, AddComponent on an active object runs Awake at once. Adding this last means
        // the view and animation objects already exist and are filled.
        managerObject.AddComponent<CrossMarketingManager>();
    }

    private static RawImage RawImage(string name, GameObject parent)
    {
        RawImage image = SceneKit.Object(name, parent).AddComponent<RawImage>();
        // Alpha 0 matches the show tween's from colour, so nothing is visible until a fade-in
        // runs.
        image.color = new Color(1, 1, 1, 0);
        return image;
    }

    private static ColorTween Fade(GameObject target, Color from, Color to)
    {
        ColorTween tween = target.AddComponent<ColorTween>();
        tween.fromColor = from;
        tween.toColor = to;
        tween.duration = 0.3f;
        // Linear curve: at half of the 0.3 s duration the alpha is 0.5.
        tween.animCurve = AnimationCurve.Linear(0, 0, 1, 1);
        return tween;
    }
}
