// Stand-in for the ironSource ad SDK: a service that is not rebuilt. It prints each request and
// raises the SDK's events as they come when an ad is there. It uses the game's own
// src/IronSourceBannerPosition.cs, so it compiles into the same assembly as src/.
using System;
using UnityEngine;

public class IronSourceConfig
{
    public static IronSourceConfig Instance { get; } = new IronSourceConfig();

    public void setClientSideCallbacks(bool status) => Debug.Log("[IronSource] client side callbacks " + status);
}

public class IronSourceBannerSize
{
    public static readonly IronSourceBannerSize BANNER = new IronSourceBannerSize("BANNER");
    public static readonly IronSourceBannerSize RECTANGLE = new IronSourceBannerSize("RECTANGLE");

    readonly string description;

    IronSourceBannerSize(string description) => this.description = description;

    public override string ToString() => description;
}

public class IronSourceError
{
    readonly string description;

    public IronSourceError(string description) => this.description = description;

    public string getDescription() => description;
}

public class IronSourcePlacement
{
}

public static class IronSourceEvents
{
    public static event Action onBannerAdLoadedEvent, onBannerAdClickedEvent, onBannerAdScreenPresentedEvent, onBannerAdScreenDismissedEvent, onBannerAdLeftApplicationEvent;
    public static event Action<IronSourceError> onBannerAdLoadFailedEvent;
    public static event Action onInterstitialAdReadyEvent, onInterstitialAdShowSucceededEvent, onInterstitialAdClickedEvent, onInterstitialAdOpenedEvent, onInterstitialAdClosedEvent;
    public static event Action<IronSourceError> onInterstitialAdLoadFailedEvent, onInterstitialAdShowFailedEvent;
    public static event Action onRewardedVideoAdOpenedEvent, onRewardedVideoAdClosedEvent, onRewardedVideoAdStartedEvent, onRewardedVideoAdEndedEvent;
    public static event Action<bool> onRewardedVideoAvailabilityChangedEvent;
    public static event Action<IronSourcePlacement> onRewardedVideoAdRewardedEvent;
    public static event Action<IronSourceError> onRewardedVideoAdShowFailedEvent;

    internal static void BannerLoaded() => onBannerAdLoadedEvent?.Invoke();

    internal static void InterstitialReady() => onInterstitialAdReadyEvent?.Invoke();

    internal static void InterstitialShown()
    {
        onInterstitialAdOpenedEvent?.Invoke();
        onInterstitialAdShowSucceededEvent?.Invoke();
        onInterstitialAdClosedEvent?.Invoke();
    }

    internal static void InterstitialShowFailed(IronSourceError error) => onInterstitialAdShowFailedEvent?.Invoke(error);

    internal static void RewardedVideoAvailable(bool available) => onRewardedVideoAvailabilityChangedEvent?.Invoke(available);

    internal static void RewardedVideoWatched()
    {
        onRewardedVideoAdOpenedEvent?.Invoke();
        onRewardedVideoAdStartedEvent?.Invoke();
        onRewardedVideoAdEndedEvent?.Invoke();
        onRewardedVideoAdRewardedEvent?.Invoke(new IronSourcePlacement());
        onRewardedVideoAdClosedEvent?.Invoke();
    }
}

public class IronSource
{
    public static IronSource Agent { get; } = new IronSource();

    bool interstitialReady;

    static void Print(string request) => Debug.Log("[IronSource] " + request);

    public void init(string appKey)
    {
        Print("init " + appKey);
        // This stub reports a rewarded video as available right inside init, unlike the real SDK,
        // which raises the availability event later, once an ad has loaded.
        IronSourceEvents.RewardedVideoAvailable(true);
    }

    public void loadBanner(IronSourceBannerSize size, IronSourceBannerPosition position)
    {
        Print("loadBanner " + size + " " + position);
        // Here a banner loads at once with no network, so onBannerAdLoadedEvent fires before
        // loadBanner returns. The real SDK raises it asynchronously and can fail the load.
        IronSourceEvents.BannerLoaded();
    }

    public void destroyBanner() => Print("destroyBanner");

    public void loadInterstitial()
    {
        Print("loadInterstitial");
        interstitialReady = true;
        IronSourceEvents.InterstitialReady();
    }

    /// <summary>Shows the one ready interstitial; none is ready again until the next load.</summary>
    public void showInterstitial()
    {
        Print("showInterstitial");
        if (!interstitialReady)
        {
            IronSourceEvents.InterstitialShowFailed(new IronSourceError("No ads to show"));
            return;
        }
        interstitialReady = false;
        IronSourceEvents.InterstitialShown();
    }

    public void showRewardedVideo()
    {
        Print("showRewardedVideo");
        IronSourceEvents.RewardedVideoWatched();
    }

    public void onApplicationPause(bool isPaused) => Print("onApplicationPause " + isPaused);
}
