// Stand-in for the ad plug-ins: Google Mobile Ads (GoogleMobileAd, GoogleMobileAdBanner, GADBannerSize)
// and Supersonic rewarded video (Supersonic.Agent, SupersonicEvents, SupersonicError,
// SupersonicPlacement). No ad is fetched: a banner shows and hides, a loaded interstitial shows and
// closes on the next frame, and a rewarded video plays for a second of real time and fires its events
// in order. Handlers and state live on kept singleton objects, so a new world starts clean.
using System;
using System.Collections;
using SA.Common.Pattern;
using UnityEngine;

public enum GADBannerSize { SMART_BANNER }

public class GoogleMobileAdBanner
{
    private readonly TextAnchor anchor;
    private readonly GADBannerSize size;

    internal GoogleMobileAdBanner(TextAnchor anchor, GADBannerSize size)
    {
        this.anchor = anchor;
        this.size = size;
    }

    internal bool IsVisible { get; private set; }

    public void Show()
    {
        IsVisible = true;
        Debug.Log("GoogleMobileAd: " + size + " banner shown at " + anchor);
    }

    public void Hide()
    {
        IsVisible = false;
        Debug.Log("GoogleMobileAd: banner hidden");
    }
}

/// <summary>The Google Mobile Ads state of the current world.</summary>
internal sealed class GoogleMobileAdState : Singleton<GoogleMobileAdState>
{
    internal bool IsInitialized;
    internal bool IsInterstitialLoaded;
    internal Action InterstitialClosed;

    internal IEnumerator CloseInterstitial()
    {
        yield return null;
        Debug.Log("GoogleMobileAd: interstitial closed");
        Action handler = InterstitialClosed;
        if (handler != null) handler();
    }
}

public static class GoogleMobileAd
{
    public static event Action OnInterstitialClosed
    {
        add { GoogleMobileAdState.Instance.InterstitialClosed += value; }
        remove { GoogleMobileAdState.Instance.InterstitialClosed -= value; }
    }

    public static void Init()
    {
        GoogleMobileAdState.Instance.IsInitialized = true;
        Debug.Log("GoogleMobileAd: initialised");
    }

    public static void LoadInterstitialAd()
    {
        GoogleMobileAdState.Instance.IsInterstitialLoaded = true;
        Debug.Log("GoogleMobileAd: interstitial loaded");
    }

    /// <summary>Shows the loaded interstitial, which closes on the next frame.</summary>
    public static void ShowInterstitialAd()
    {
        GoogleMobileAdState state = GoogleMobileAdState.Instance;
        if (!state.IsInterstitialLoaded)
        {
            Debug.Log("GoogleMobileAd: no interstitial is loaded");
            return;
        }
        state.IsInterstitialLoaded = false;
        Debug.Log("GoogleMobileAd: showing interstitial");
        state.StartCoroutine(state.CloseInterstitial());
    }

    public static GoogleMobileAdBanner CreateAdBanner(TextAnchor anchor, GADBannerSize size)
    {
        Debug.Log("GoogleMobileAd: " + size + " banner created");
        return new GoogleMobileAdBanner(anchor, size);
    }
}

public class SupersonicError
{
    private readonly int code;
    private readonly string description;

    public SupersonicError(int code, string description)
    {
        this.code = code;
        this.description = description;
    }

    public int getCode() { return code; }

    public string getDescription() { return description; }
}

public class SupersonicPlacement
{
    internal readonly string PlacementName;
    internal readonly string RewardName;
    internal readonly int RewardAmount;

    internal SupersonicPlacement(string placementName, string rewardName, int rewardAmount)
    {
        PlacementName = placementName;
        RewardName = rewardName;
        RewardAmount = rewardAmount;
    }
}

/// <summary>The rewarded-video agent of the current world; it also holds the SupersonicEvents handlers.</summary>
public sealed class Supersonic : Singleton<Supersonic>
{
    internal const float VideoLength = 1f;

    internal Action RewardedVideoInitSuccess;
    internal Action<SupersonicError> RewardedVideoInitFail;
    internal Action RewardedVideoAdOpened;
    internal Action RewardedVideoAdClosed;
    internal Action<SupersonicPlacement> RewardedVideoAdRewarded;
    internal Action<bool> VideoAvailabilityChanged;
    internal Action VideoStart;
    internal Action VideoEnd;

    internal bool IsStarted { get; private set; }
    internal bool IsRewardedVideoInitialized { get; private set; }
    internal bool IsPlaying { get; private set; }

    public static Supersonic Agent { get { return Instance; } }

    public void start()
    {
        IsStarted = true;
        Debug.Log("Supersonic: agent started");
    }

    /// <summary>Initialises rewarded video; it fails when the agent has not been started.</summary>
    public void initRewardedVideo(string appKey, string userId)
    {
        if (!IsStarted)
        {
            Raise(RewardedVideoInitFail, new SupersonicError(508, "the agent has not been started"));
            return;
        }
        IsRewardedVideoInitialized = true;
        Debug.Log("Supersonic: rewarded video initialised for " + userId);
        Raise(RewardedVideoInitSuccess);
        Raise(VideoAvailabilityChanged, true);
    }

    public bool isRewardedVideoAvailable()
    {
        return IsRewardedVideoInitialized && !IsPlaying;
    }

    /// <summary>Opens and starts the video at once; about a second of real time later it ends, rewards and closes.</summary>
    public void showRewardedVideo()
    {
        if (!IsRewardedVideoInitialized)
        {
            Debug.Log("Supersonic: can't show a rewarded video: it has not been initialised");
            return;
        }
        if (IsPlaying)
        {
            Debug.Log("Supersonic: a rewarded video is already playing");
            return;
        }
        IsPlaying = true;
        Debug.Log("Supersonic: showing a rewarded video");
        Raise(RewardedVideoAdOpened);
        Raise(VideoStart);
        StartCoroutine(PlayVideo());
    }

    private IEnumerator PlayVideo()
    {
        float end = Time.unscaledTime + VideoLength;
        while (Time.unscaledTime < end - 1e-4f) yield return null;
        IsPlaying = false;
        Raise(VideoEnd);
        Raise(RewardedVideoAdRewarded, new SupersonicPlacement("DefaultRewardedVideo", "Virtual Item", 1));
        Raise(RewardedVideoAdClosed);
    }

    private static void Raise(Action handler)
    {
        if (handler != null) handler();
    }

    private static void Raise<TArg>(Action<TArg> handler, TArg arg)
    {
        if (handler != null) handler(arg);
    }
}

public static class SupersonicEvents
{
    public static event Action onRewardedVideoInitSuccessEvent
    {
        add { Supersonic.Agent.RewardedVideoInitSuccess += value; }
        remove { Supersonic.Agent.RewardedVideoInitSuccess -= value; }
    }

    public static event Action<SupersonicError> onRewardedVideoInitFailEvent
    {
        add { Supersonic.Agent.RewardedVideoInitFail += value; }
        remove { Supersonic.Agent.RewardedVideoInitFail -= value; }
    }

    public static event Action onRewardedVideoAdOpenedEvent
    {
        add { Supersonic.Agent.RewardedVideoAdOpened += value; }
        remove { Supersonic.Agent.RewardedVideoAdOpened -= value; }
    }

    public static event Action onRewardedVideoAdClosedEvent
    {
        add { Supersonic.Agent.RewardedVideoAdClosed += value; }
        remove { Supersonic.Agent.RewardedVideoAdClosed -= value; }
    }

    public static event Action<SupersonicPlacement> onRewardedVideoAdRewardedEvent
    {
        add { Supersonic.Agent.RewardedVideoAdRewarded += value; }
        remove { Supersonic.Agent.RewardedVideoAdRewarded -= value; }
    }

    public static event Action<bool> onVideoAvailabilityChangedEvent
    {
        add { Supersonic.Agent.VideoAvailabilityChanged += value; }
        remove { Supersonic.Agent.VideoAvailabilityChanged -= value; }
    }

    public static event Action onVideoStartEvent
    {
        add { Supersonic.Agent.VideoStart += value; }
        remove { Supersonic.Agent.VideoStart -= value; }
    }

    public static event Action onVideoEndEvent
    {
        add { Supersonic.Agent.VideoEnd += value; }
        remove { Supersonic.Agent.VideoEnd -= value; }
    }
}
