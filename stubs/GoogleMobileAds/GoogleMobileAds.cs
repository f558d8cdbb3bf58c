// Stand-in for the Google Mobile Ads (AdMob) SDK: once the SDK is initialized, every ad asked for
// loads, and a shown ad runs to its end (it opens, a rewarded video pays its reward, then it
// closes); before that a load fails. Only a test's own call may leave the next rewarded video
// load unanswered. As in the SDK, the callbacks come later, on the frame loop:
// one step a frame, from a hidden object's Update. What the screen shows is kept in MobileAds: the
// interstitials shown so far and whether a banner is on screen.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        internal static string AppId;
        public static int InterstitialsShown;
        public static bool BannerShown;

        public static void Initialize(string appId) { AppId = appId; }
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() { return new AdRequest(); }
        }
    }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize();
    }

    public enum AdPosition
    {
        Top
    }

    public class Reward : EventArgs
    {
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
    }

    /// <summary>The hidden object whose Update raises the SDK's callbacks, one queued step a frame.</summary>
    internal class AdCallbacks : MonoBehaviour
    {
        private static AdCallbacks instance;
        private readonly Queue<Action> pending = new Queue<Action>();

        internal static void Later(Action callback)
        {
            if (instance == null)
            {
                var go = new GameObject("GoogleMobileAdsCallbacks");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<AdCallbacks>();
            }
            instance.pending.Enqueue(callback);
        }

        private void Update()
        {
            if (pending.Count > 0) pending.Dequeue()();
        }

        /// <summary>A load: it fails while the SDK is not initialized, else the ad is loaded.</summary>
        internal static void Load(object sender, Action<bool> setLoaded, Func<EventHandler<EventArgs>> loaded, Func<EventHandler<AdFailedToLoadEventArgs>> failed)
        {
            Later(() =>
            {
                bool ok = MobileAds.AppId != null;
                setLoaded(ok);
                if (ok) loaded()?.Invoke(sender, EventArgs.Empty);
                else failed?.Invoke()?.Invoke(sender, new AdFailedToLoadEventArgs());
            });
        }
    }

    public class InterstitialAd
    {
        private bool loaded;

        public event EventHandler<EventArgs> OnAdLoaded, OnAdOpening, OnAdClosed;

        public InterstitialAd(string adUnitId) { }

        public void LoadAd(AdRequest request) { AdCallbacks.Load(this, ok => loaded = ok, () => OnAdLoaded, null); }

        public bool IsLoaded() { return loaded; }

        public void Show()
        {
            if (!loaded) return;
            loaded = false;
            MobileAds.InterstitialsShown++;
            AdCallbacks.Later(() => OnAdOpening?.Invoke(this, EventArgs.Empty));
            AdCallbacks.Later(() => OnAdClosed?.Invoke(this, EventArgs.Empty));
        }
    }

    public class BannerView
    {
        public event EventHandler<EventArgs> OnAdLoaded;

        public BannerView(string adUnitId, AdSize adSize, AdPosition position) { }

        /// <summary>A loaded banner is on screen until hidden.</summary>
        public void LoadAd(AdRequest request) { AdCallbacks.Load(this, ok => MobileAds.BannerShown = ok, () => OnAdLoaded, null); }

        public void Show() { MobileAds.BannerShown = true; }

        public void Hide() { MobileAds.BannerShown = false; }
    }

    public class RewardBasedVideoAd
    {
        public static readonly RewardBasedVideoAd Instance = new RewardBasedVideoAd();
        private bool loaded, leaveNextLoadUnanswered;

        public event EventHandler<EventArgs> OnAdLoaded, OnAdClosed;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<Reward> OnAdRewarded;

        private RewardBasedVideoAd() { }

        /// <summary>Only for a test's own call (the game and the host never call it): the next load gets no answer.</summary>
        public void TestLeaveNextLoadUnanswered() { leaveNextLoadUnanswered = true; }

        public void LoadAd(AdRequest request, string adUnitId)
        {
            if (leaveNextLoadUnanswered) leaveNextLoadUnanswered = false;
            else AdCallbacks.Load(this, ok => loaded = ok, () => OnAdLoaded, () => OnAdFailedToLoad);
        }

        public bool IsLoaded() { return loaded; }

        public void Show()
        {
            if (!loaded) return;
            loaded = false;
            AdCallbacks.Later(() => OnAdRewarded?.Invoke(this, new Reward()));
            AdCallbacks.Later(() => OnAdClosed?.Invoke(this, EventArgs.Empty));
        }
    }
}
