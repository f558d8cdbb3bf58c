// Stand-in for the MoPub ad SDK: every ad asked for loads, and a shown ad runs to its end (a
// rewarded video pays its reward, an interstitial is dismissed). As in the SDK, the callbacks come
// later, through MoPubManager's events: on the next frame of the hidden MoPubManager object.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum MoPubAdPosition
{
    TopLeft,
    TopCenter,
    TopRight,
    Centered,
    BottomLeft,
    BottomCenter,
    BottomRight
}

public class MoPubManager : MonoBehaviour
{
    public class AdInfoData
    {
        public string adUnitId;
        public string networkName = "stand-in";
        public Dictionary<string, object> networkData;
        public string errorString;
        public float width = 320f;
        public float height = 50f;
    }

    public class RewardedVideoData
    {
        public string adUnitId;
        public string currencyType;
        public string networkName;
        public Dictionary<string, object> networkData;
        public float amount;

        public RewardedVideoData(string adUnitId, string currencyType, string networkName, Dictionary<string, object> networkData, float amount)
        {
            this.adUnitId = adUnitId;
            this.currencyType = currencyType;
            this.networkName = networkName;
            this.networkData = networkData;
            this.amount = amount;
        }
    }

    public class BannerVisibilityData
    {
        public string adUnitId;
        public bool visibility;
    }

    public static event Action<AdInfoData> onAdLoadedEvent, onAdFailedEvent, onAdCollapsedEvent, onAdClickedEvent, onAdExpandedEvent;
    public static event Action<BannerVisibilityData> onBannerVisibilityChangedEvent;
    public static event Action<AdInfoData> onInterstitialLoadedEvent, onInterstitialDismissedEvent, onInterstitialFailedEvent,
        onInterstitialShownEvent, onInterstitialExpiredEvent, onInterstitialClickedEvent;
    public static event Action<RewardedVideoData> onRewardedVideoFailedToPlayEvent, onRewardedVideoFailedEvent, onRewardedVideoLoadedEvent,
        onRewardedVideoClosedEvent, onRewardedVideoShownEvent, onRewardedVideoReceivedRewardEvent, onRewardedVideoExpiredEvent;

    private static MoPubManager instance;
    private readonly Queue<Action> pending = new Queue<Action>();

    /// <summary>Raises the callback on a later frame.</summary>
    internal static void Later(Action callback)
    {
        if (instance == null)
        {
            var go = new GameObject("MoPubManager");
            DontDestroyOnLoad(go);
            instance = go.AddComponent<MoPubManager>();
        }
        instance.pending.Enqueue(callback);
    }

    private void Update()
    {
        for (int n = pending.Count; n > 0; n--) pending.Dequeue()();
    }

    internal static void Loaded(string adUnitId) { onAdLoadedEvent?.Invoke(new AdInfoData { adUnitId = adUnitId }); }
    internal static void InterstitialLoaded(string adUnitId) { onInterstitialLoadedEvent?.Invoke(new AdInfoData { adUnitId = adUnitId }); }
    internal static void InterstitialShown(string adUnitId) { onInterstitialShownEvent?.Invoke(new AdInfoData { adUnitId = adUnitId }); }
    internal static void InterstitialDismissed(string adUnitId) { onInterstitialDismissedEvent?.Invoke(new AdInfoData { adUnitId = adUnitId }); }
    internal static void Rewarded(Action<RewardedVideoData> e, string adUnitId, float amount) { e?.Invoke(new RewardedVideoData(adUnitId, "reward", "stand-in", null, amount)); }
    internal static void RewardedFailed(string id) { Rewarded(onRewardedVideoFailedEvent, id, 0f); }
    internal static void RewardedLoaded(string id) { Rewarded(onRewardedVideoLoadedEvent, id, 0f); }
    internal static void RewardedShown(string id) { Rewarded(onRewardedVideoShownEvent, id, 0f); }
    internal static void RewardedReward(string id) { Rewarded(onRewardedVideoReceivedRewardEvent, id, 1f); }
    internal static void RewardedClosed(string id) { Rewarded(onRewardedVideoClosedEvent, id, 0f); }
}

public static class MoPub
{
    private static readonly HashSet<string> plugins = new HashSet<string>();
    private static readonly HashSet<string> rewardedLoaded = new HashSet<string>();
    private static readonly HashSet<string> interstitialLoaded = new HashSet<string>();
    private static readonly HashSet<string> banners = new HashSet<string>();
    private static readonly HashSet<string> bannersShown = new HashSet<string>();
    private static bool rewardedInitialized;

    public static void loadBannerPluginsForAdUnits(string[] adUnitIds) { plugins.UnionWith(adUnitIds); }

    public static void loadInterstitialPluginsForAdUnits(string[] adUnitIds) { plugins.UnionWith(adUnitIds); }

    public static void loadRewardedVideoPluginsForAdUnits(string[] adUnitIds) { plugins.UnionWith(adUnitIds); }

    public static void initializeRewardedVideo() { rewardedInitialized = true; }

    public static void requestRewardedVideo(string adUnitId)
    {
        if (!rewardedInitialized || !plugins.Contains(adUnitId))
        {
            MoPubManager.Later(() => MoPubManager.RewardedFailed(adUnitId));
            return;
        }
        MoPubManager.Later(() =>
        {
            rewardedLoaded.Add(adUnitId);
            MoPubManager.RewardedLoaded(adUnitId);
        });
    }

    public static bool hasRewardedVideo(string adUnitId) { return rewardedLoaded.Contains(adUnitId); }

    public static void showRewardedVideo(string adUnitId)
    {
        if (!rewardedLoaded.Remove(adUnitId)) return;
        MoPubManager.Later(() => MoPubManager.RewardedShown(adUnitId));
        MoPubManager.Later(() => MoPubManager.RewardedReward(adUnitId));
        MoPubManager.Later(() => MoPubManager.RewardedClosed(adUnitId));
    }

    /// <summary>
    /// The keywords are ignored in this stub, while the SDK sends them with the ad request for
    /// targeting.
    /// </summary>
    public static void requestInterstitialAd(string adUnitId, string keywords = "")
    {
        MoPubManager.Later(() =>
        {
            interstitialLoaded.Add(adUnitId);
            MoPubManager.InterstitialLoaded(adUnitId);
        });
    }

    public static void showInterstitialAd(string adUnitId)
    {
        if (!interstitialLoaded.Remove(adUnitId)) return;
        MoPubManager.Later(() => MoPubManager.InterstitialShown(adUnitId));
        MoPubManager.Later(() => MoPubManager.InterstitialDismissed(adUnitId));
    }

    /// <summary>
    /// The position is ignored and nothing is drawn here: the banner only counts as created and
    /// shown at once, where the SDK places a banner view at that position on the screen.
    /// </summary>
    public static void createBanner(string adUnitId, MoPubAdPosition position)
    {
        banners.Add(adUnitId);
        bannersShown.Add(adUnitId);
        MoPubManager.Later(() => MoPubManager.Loaded(adUnitId));
    }

    public static void showBanner(string adUnitId, bool shouldShow)
    {
        if (!banners.Contains(adUnitId)) return;
        if (shouldShow) bannersShown.Add(adUnitId);
        else bannersShown.Remove(adUnitId);
    }

    public static bool isBannerShown(string adUnitId) { return bannersShown.Contains(adUnitId); }

    public static void destroyBanner(string adUnitId)
    {
        banners.Remove(adUnitId);
        bannersShown.Remove(adUnitId);
    }
}
