/*
 * Wraps the IronSource ad SDK in a singleton that survives scene loads. Init starts the SDK and
 * preloads an interstitial, while Start and OnEnable attach handlers to the SDK's banner,
 * rewarded-video and interstitial events. Callers ask for ads through the public Show methods, and
 * the SDK answers later through those handlers, most of which only log. Either outcome of a banner
 * load re-enables ResultManager.CanNextButtonTouch, and a granted rewarded video restores BGM
 * volume and shows a hint. Interstitials play only after three saved level keys are each at least
 * 1, and closing one triggers a reload.
 */
using UnityEngine;
using UniRx;

public class AdManager : SingletonMonoBehaviour<AdManager>
{
    public void Init()
    {
    	// When using IronSource it is mandatory to notify the SDK with the onPause/onResume methods.
    	// Due to android implementation it is mandatory to enable callback invocations from client side.
        IronSourceConfig.Instance.setClientSideCallbacks(true);
        // Starts the SDK with the app key; this must come before any load or show call in this
        // class.
        IronSource.Agent.init("YOUR_IRONSOURCE_APP_KEY");
        // Preloads the first interstitial for ShowInterstitial; after that,
        // InterstitialAdClosedEvent requests each new one.
        IronSource.Agent.loadInterstitial();
    }

    void Awake()
    {
        // Keeps the object across scene loads, so the event subscriptions and the pause forwarding
        // stay active.
        DontDestroyOnLoad(gameObject);
    }

    void Start()
    {
        IronSourceEvents.onBannerAdLoadedEvent += BannerAdLoadedEvent;
        IronSourceEvents.onBannerAdLoadFailedEvent += BannerAdLoadFailedEvent;
        IronSourceEvents.onBannerAdClickedEvent += BannerAdClickedEvent;
        IronSourceEvents.onBannerAdScreenPresentedEvent += BannerAdScreenPresentedEvent;
        IronSourceEvents.onBannerAdScreenDismissedEvent += BannerAdScreenDismissedEvent;
        IronSourceEvents.onBannerAdLeftApplicationEvent += BannerAdLeftApplicationEvent;

        IronSourceEvents.onRewardedVideoAdOpenedEvent += RewardedVideoAdOpenedEvent;
        IronSourceEvents.onRewardedVideoAdClosedEvent += RewardedVideoAdClosedEvent;
        IronSourceEvents.onRewardedVideoAvailabilityChangedEvent += RewardedVideoAvailabilityChangedEvent;
        IronSourceEvents.onRewardedVideoAdStartedEvent += RewardedVideoAdStartedEvent;
        IronSourceEvents.onRewardedVideoAdEndedEvent += RewardedVideoAdEndedEvent;
        IronSourceEvents.onRewardedVideoAdRewardedEvent += RewardedVideoAdRewardedEvent;
        IronSourceEvents.onRewardedVideoAdShowFailedEvent += RewardedVideoAdShowFailedEvent;
    }

    public void Show50Banner() {
        // Banners go at the top on iPhone builds and at the bottom on every other platform.
        IronSourceBannerPosition pos = Application.platform == RuntimePlatform.IPhonePlayer ? IronSourceBannerPosition.TOP : IronSourceBannerPosition.BOTTOM;
        // Removes any current banner, then waits one frame (UniRx TimerFrame) before loading the
        // replacement, so the destroy and the new load run on different frames.
        IronSource.Agent.destroyBanner();
        Observable.TimerFrame(1).Subscribe(_ => {
            IronSource.Agent.loadBanner(IronSourceBannerSize.BANNER, pos);
        });
    }

    public void ShowRectangle() {
        // Uses the same destroy-then-wait-a-frame order as Show50Banner, but with the larger
        // rectangle size, always at the bottom.
        IronSource.Agent.destroyBanner();
        Observable.TimerFrame(1).Subscribe(_ => {
            IronSource.Agent.loadBanner(IronSourceBannerSize.RECTANGLE, IronSourceBannerPosition.BOTTOM);
        });
    }

    public void ShowInterstitial() {
        // If IsInterstitial returns false the request is silently dropped. Nothing here checks
        // whether an ad has finished loading.
        if (IsInterstitial()) {
            IronSource.Agent.showInterstitial();
        }
    }

    public void ShowRewardedVideo() {
        // Shows without an availability check; if nothing can play, the SDK reports it through
        // RewardedVideoAdShowFailedEvent.
        IronSource.Agent.showRewardedVideo();
    }

    /************* Interstitial AdInfo *************/
    void OnEnable() {
        IronSourceEvents.onInterstitialAdReadyEvent += InterstitialAdReadyEvent;
        IronSourceEvents.onInterstitialAdLoadFailedEvent += InterstitialAdLoadFailedEvent;
        IronSourceEvents.onInterstitialAdShowSucceededEvent += InterstitialAdShowSucceededEvent;
        IronSourceEvents.onInterstitialAdShowFailedEvent += InterstitialAdShowFailedEvent;
        IronSourceEvents.onInterstitialAdClickedEvent += InterstitialAdClickedEvent;
        IronSourceEvents.onInterstitialAdOpenedEvent += InterstitialAdOpenedEvent;
        IronSourceEvents.onInterstitialAdClosedEvent += InterstitialAdClosedEvent;
    }
    void OnApplicationPause(bool isPaused) {
        // Forwards pause and resume to the SDK, as the comment in Init says it requires.
        IronSource.Agent.onApplicationPause(isPaused);
    }

    //Banner Events
    void BannerAdLoadedEvent() {
        print("BannerAdLoadedEvent");
        // Both the loaded and the failed handler set this flag, so the next button unlocks whether
        // or not a banner appears.
        ResultManager.CanNextButtonTouch.Value = true;
    }
    void BannerAdLoadFailedEvent(IronSourceError error) {
        print("BannerAdLoadFailedEvent " + error.getDescription());
        ResultManager.CanNextButtonTouch.Value = true;
    }
    void BannerAdClickedEvent() {
        print("BannerAdClickedEvent");
    }
    void BannerAdScreenPresentedEvent() {
        print("BannerAdScreenPresentedEvent");
    }
    void BannerAdScreenDismissedEvent() {
        print("BannerAdScreenDismissedEvent");
    }
    void BannerAdLeftApplicationEvent() {
        
    }

    //Interstitial Events
    void InterstitialAdLoadFailedEvent(IronSourceError error) {
        print("InterstitialAdLoadFailedEvent " + error.getDescription());
    }
    void InterstitialAdShowSucceededEvent() {
        print("InterstitialAdShowSucceededEvent");
    }
    void InterstitialAdShowFailedEvent(IronSourceError error) {
        print("InterstitialAdShowFailedEvent " + error.getDescription());
    }
    void InterstitialAdClickedEvent() {
        print("InterstitialAdClickedEvent");
    }
    void InterstitialAdClosedEvent() {
        print("InterstitialAdClosedEvent");
        //自分でロードしなおす
        IronSource.Agent.loadInterstitial();
    }
    void InterstitialAdReadyEvent() {
        print("InterstitialAdReadyEvent");
    }
    void InterstitialAdOpenedEvent() {
        print("InterstitialAdOpenedEvent");
    }

    // RVALL EVENTS
    void RewardedVideoAdOpenedEvent() {
        print("RewardedVideoAdOpenedEvent");
    }
    void RewardedVideoAdClosedEvent() {
        print("RewardedVideoAdClosedEvent");
    }
    void RewardedVideoAvailabilityChangedEvent(bool available) {
        print("RewardedVideoAvailabilityChangedEvent " + available);
    }
    void RewardedVideoAdStartedEvent() {
        print("RewardedVideoAdStartedEvent");
    }
    void RewardedVideoAdEndedEvent() {
        print("RewardedVideoAdEndedEvent");
    }
    void RewardedVideoAdRewardedEvent(IronSourcePlacement placement) {
        print("RewardedVideoAdRewardedEvent");
        // Only this handler grants the hint and restores BGM volume to 0.8. The opened, closed and
        // show-failed handlers only log, so they change neither the volume nor
        // IsShowMovieAdDialog.
        SoundManager.Instance.volume.bgm = 0.8f;
        GameManager.Instance.ShowHint();
        GameManager.Instance.IsShowMovieAdDialog = false;
    }
    void RewardedVideoAdShowFailedEvent(IronSourceError error) {
        print("RewardedVideoAdShowFailedEvent " + error.getDescription());
    }

    bool IsInterstitial() {
        // True only when all three keys are at least 1. A missing key reads as 0, so values of 1,
        // 1 and 0 return false and block the interstitial.
        return 
            PlayerPrefs.GetInt("LEVEL_1_1_KEY", 0) >= 1 &&
            PlayerPrefs.GetInt("LEVEL_1_2_KEY", 0) >= 1 &&
            PlayerPrefs.GetInt("LEVEL_1_3_KEY", 0) >= 1;
    }
}
