/*
 * Wraps the MoPub Unity plugin behind the framework's advertising interface and handles banners,
 * interstitials and rewarded videos. Callers name ads by info ids, which an AdUnitIDStore resolves
 * to plugin ad unit ids. Public methods request and show ads, and MoPubManager's static events
 * come back into private handlers. Those handlers update per-info-id loaded and loading
 * dictionaries, pass impressions and clicks to an AdUtility for analytics, and fan out to
 * registered listeners through FireListeners. Banner commands run through a queue that pauses from
 * banner creation until the plugin reports a load or a failure. Awake must run before Start and
 * before any other call, because it builds the queue, the state dictionaries and the listener
 * tables.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BrataRen.Framework.Services;
using BrataRen.Framework.Logger;
using BrataRen.Framework.SceneAttach;
using BrataRen.Framework.Services.Analytics;

namespace BrataRen.Framework.Services.Advertising
{
    public class MoPubAdapter : IAdvertising, IProvider, IHasOPDependency<IAnalytics>
    {
        /// <summary>
        /// Gets its analytics providers and extra parameters through the Analytics region methods.
        /// The event handlers use it to track impressions, clicks, expiries and failures to play.
        /// </summary>
        private AdUtility _adUtility = new AdUtility();
        /// <summary>
        /// Built in the constructor. It is the single source for ad unit lookups in both
        /// directions, and it also holds the test mode state that TestMode reads and writes.
        /// </summary>
        private AdUnitIDStore _adUnitIdStore;


        //useful vars
        private bool _adsEnabled = true;
        /// <summary>
        /// The banner visibility that was last requested. ShowMoPubBanner sets it and
        /// HideMoPubBanner clears it. BannerReady reads it to hide again a banner that finished
        /// loading after a hide was requested.
        /// </summary>
        private bool _bannerVisible = false;
        /// <summary>
        /// These four dictionaries are keyed by the resolved unitInfo.infoId, not by the id a
        /// caller passed. Every reader treats a missing key as false. They are created in Awake, so
        /// any call before Awake throws a NullReferenceException.
        /// </summary>
        private Dictionary<string, bool> _interstitialLoaded;
        private Dictionary<string, bool> _rewardedVideoLoaded;
        private Dictionary<string, bool> _interstitialLoading;
        private Dictionary<string, bool> _rewardedVideoLoading;
        /// <summary>
        /// Blocks a second createBanner call while a banner exists. Only DestroyMoPubBanner clears
        /// it.
        /// </summary>
        private bool _bannerExists = false;
        /// <summary>
        /// CreateMoPubBanner sets this right after it asks the plugin for a banner. While it is
        /// true, DequeueBannerOperation runs nothing. BannerReady or BannerFailed clears it and
        /// resumes the queue.
        /// </summary>
        private bool _bannerLock = false;
        /// <summary>
        /// Holds pending banner steps in order, so that show and hide requests made while a banner
        /// is still loading run only after the load result arrives.
        /// </summary>
        private Queue<Action> _bannerCommandQueue;
        /// <summary>
        /// Read only when a banner is created. A SetBannerPosition call after creation takes effect
        /// only once the banner is destroyed and created again.
        /// </summary>
        private MoPubAdPosition bannerPosition = MoPubAdPosition.TopCenter;

        private MoPubManager manager;

        /// <summary>
        /// Info ids that Start prepares. The field stays null when the constructor received null,
        /// and Start checks for that.
        /// </summary>
        private string[] _interstitialsToPreload;
        /// <summary>
        /// Set when ShowInterstitial actually shows an ad and cleared in InterstitialDismissed. The
        /// HideBannerWhenInterstitialShown setter reads it to hide the banner during an
        /// interstitial that is already on screen.
        /// </summary>
        private bool _isInterstitialShown = false;

        /// <summary>
        /// Read only by Start, to decide whether to initialize rewarded videos and preload them.
        /// </summary>
        private bool _rewardedVideosEnabled;
        private string[] _rewardedVideosToPreload;
        private bool _hideBannerWhenInterstitialShown = false;
        /// <summary>
        /// Marks a banner that was hidden because an interstitial is showing. InterstitialDismissed
        /// uses it to show the banner again. Any HideMoPubBanner run clears it, which cancels the
        /// pending restore.
        /// </summary>
        private bool _bannerHiddenForInterstitial = false;

        /// <summary>
        /// These reload flags are shared by every info id, so the latest Show call decides whether
        /// the next dismissal triggers a reload.
        /// </summary>
        private bool _loadRewardedVideoOnDismissed = false;
        private bool _loadInterstitialOnDismissed = false;

        /// <summary>
        /// Persistent listeners per event. ResetListeners creates an entry for every AdEvent value,
        /// so indexing by any event never misses.
        /// </summary>
        private Dictionary<AdEvent, List<Action<AdEvent, AdEventData>>> _listeners;
        /// <summary>
        /// Single-fire listeners per event. FireListeners dequeues each one before calling it, so
        /// it runs at most once.
        /// </summary>
        private Dictionary<AdEvent, Queue<Action<AdEvent, AdEventData>>> _oneTimeListeners;

        private LogWriter _logWriter = GGLogger.GetLogWriter("BrataRen.MoPub.Adapter");


        #region Public Accessors

        /// <summary>
        ///  Creates the adapter with the given ad units.
        /// </summary>
        /// <param name="adUnitIds">The registered ad units.</param>
        /// <param name="defaultBannerInfoId">The info id of the banner used by default.</param>
        /// <param name="usingRewardedVideo">Whether rewarded videos are enabled on start.</param>
        public MoPubAdapter(List<AdUnitInfo> adUnitIds, string defaultBannerInfoId, bool usingRewardedVideo,
            string[] interstitialsToPreload = null, string[] rewardedVideosToPreload = null, bool testMode = false,
            List<AdUnitInfo> customTestIdList = null, bool hideBannerWhenInterstitialShown = false)
        {
            // The store is built first, because TestMode and the custom test id list below both
            // delegate to it.
            this._adUnitIdStore = new AdUnitIDStore(adUnitIds, testMode);
            // The banner type every banner operation resolves. Callers can change it later through
            // the property.
            this.ActiveBannerType = defaultBannerInfoId;

            // Passing a null array leaves the field null, and Start then skips preloading that ad
            // type.
            if (interstitialsToPreload != null)
            {
                this._interstitialsToPreload = interstitialsToPreload;
            }

            if (rewardedVideosToPreload != null)
            {
                this._rewardedVideosToPreload = rewardedVideosToPreload;
            }

            this._rewardedVideosEnabled = usingRewardedVideo;

            // A custom test id list is applied only when testMode is true. One passed with
            // testMode false is ignored.
            if (customTestIdList != null && testMode)
            {
                this._adUnitIdStore.SetCustomTestModeIdList(customTestIdList);
            }

            // This goes through the property setter, but _isInterstitialShown is still false here,
            // so it only stores the value.
            this.HideBannerWhenInterstitialShown = hideBannerWhenInterstitialShown;
        }

        /// <summary>
        /// Only EnableRewardedVideo sets this, and nothing shown here resets it to false. Rewarded
        /// operations check it before calling the plugin.
        /// </summary>
        public bool RewardedVideosInitialized { get; private set; }
        /// <summary>
        /// The info id of the banner to use. Changing it while a banner exists makes later show,
        /// hide and destroy steps target the new unit's ad unit id.
        /// </summary>
        public string ActiveBannerType { get; set; }

        public bool HideBannerWhenInterstitialShown
        {
            get
            {
                return this._hideBannerWhenInterstitialShown;
            }
            set
            {
                this._hideBannerWhenInterstitialShown = value;
                // Turning the option on while an interstitial is showing hides the banner at once,
                // without checking whether a banner is shown. The flag is set after HideBanner,
                // because the HideMoPubBanner step that HideBanner runs clears it.
                if (value && this._isInterstitialShown)
                {
                    this.HideBanner();
                    this._bannerHiddenForInterstitial = true;
                }
            }
        }

        /// <summary>
        /// Gates ShowBanner, CanShowInterstitial and ShowInterstitial. It does not affect rewarded
        /// videos, hiding or destroying banners, or loading.
        /// </summary>
        public bool AdsEnabled
        {
            get
            {
                return this._adsEnabled;
            }
            set
            {
                this._adsEnabled = value;
            }
        }

        /// <summary>
        /// Test mode lives in the ad unit store, which chooses the ids for lookups.
        /// </summary>
        public bool TestMode
        {
            get
            {
                return this._adUnitIdStore.GetTestMode();
            }

            set
            {
                this._adUnitIdStore.SetTestMode(value);
            }
        }


        #endregion


        #region Life Cycle

        /// <summary>
        /// Creates the command queue and state dictionaries, subscribes to the plugin's static
        /// events, and builds the listener tables. Every other method depends on these, so Awake
        /// must come first.
        /// </summary>
        public void Awake()
        {
            _bannerCommandQueue = new Queue<Action>();
            _interstitialLoaded = new Dictionary<string, bool>();
            _rewardedVideoLoaded = new Dictionary<string, bool>();
            _interstitialLoading = new Dictionary<string, bool>();
            _rewardedVideoLoading = new Dictionary<string, bool>();
            SubscribeToMoPubListeners();
            ResetListeners();
            _logWriter.Debug("MoPub Adapter awake!");
        }

        /// <summary>
        /// Plugins are loaded before any request so the plugin knows the ad units. Interstitials
        /// are preloaded unconditionally. Rewarded videos are initialized before they are prepared,
        /// because PrepareRewardedVideo reports a failure when initialization has not happened yet.
        /// </summary>
        public void Start()
        {
            LoadMoPubPlugins();

            if (_interstitialsToPreload != null)
            {
                foreach (string infoId in _interstitialsToPreload)
                {
                    PrepareInterstitial(infoId);
                }
            }

            if (_rewardedVideosEnabled)
            {
                EnableRewardedVideo();
                if (_rewardedVideosToPreload != null)
                {
                    foreach (string infoId in _rewardedVideosToPreload)
                    {
                        PrepareRewardedVideo(infoId);
                    }
                }
            }

            _logWriter.Debug("MoPub Adapter initialized!");
        }

        /// <summary>
        /// Forwards to the store. Later lookups resolve against the new list while test mode is on.
        /// </summary>
        public void SetCustomTestModeIdList(List<AdUnitInfo> testModeIdList)
        {
            this._adUnitIdStore.SetCustomTestModeIdList(testModeIdList);
        }

        /// <summary>
        /// Forwards to the store, which switches test mode lookups back from a custom list.
        /// </summary>
        public void RestoreTestModeIdList()
        {
            this._adUnitIdStore.RestoreTestModeIdList();
        }

        /// <summary>
        /// Removes exactly the handlers that SubscribeToMoPubListeners added. BannerClicked is
        /// removed twice because it was added for both the clicked and the expanded event. The
        /// queue, dictionaries and listeners are left as they are.
        /// </summary>
        public void Destroy()
        {
            //Unsubscribe from banner events
            MoPubManager.onAdLoadedEvent -= BannerReady;
            MoPubManager.onAdFailedEvent -= BannerFailed;
            MoPubManager.onAdCollapsedEvent -= BannerCollapsed;
            MoPubManager.onAdClickedEvent -= BannerClicked;
            MoPubManager.onAdExpandedEvent -= BannerClicked;
            MoPubManager.onBannerVisibilityChangedEvent -= BannerVisibilityChanged;

            // Unsubscribe from interstitial events
            MoPubManager.onInterstitialLoadedEvent -= InterstitialReady;
            MoPubManager.onInterstitialDismissedEvent -= InterstitialDismissed;
            MoPubManager.onInterstitialFailedEvent -= InterstitialFailed;
            MoPubManager.onInterstitialShownEvent -= InterstitialShown;
            MoPubManager.onInterstitialExpiredEvent -= InterstitialExpired;
            MoPubManager.onInterstitialClickedEvent -= InterstitialClicked;

            // Unsubscribe from rewarded video events
            MoPubManager.onRewardedVideoFailedToPlayEvent -= OnRewardedVideoFailedToPlay;
            MoPubManager.onRewardedVideoFailedEvent -= OnRewardedVideoFailed;
            MoPubManager.onRewardedVideoLoadedEvent -= OnRewardedVideoReady;
            MoPubManager.onRewardedVideoClosedEvent -= OnRewardedVideoClosed;
            MoPubManager.onRewardedVideoShownEvent -= OnRewardedVideoShown;
            MoPubManager.onRewardedVideoReceivedRewardEvent -= OnRewardedVideoReceivedReward;
            MoPubManager.onRewardedVideoExpiredEvent -= OnRewardedExpired;
        }

        #endregion


        /// <summary>
        /// The events are static, so each extra subscription without a matching Destroy adds a
        /// second copy of every handler, and each event is then handled twice. Expanded banners go
        /// to BannerClicked, so they are tracked as clicks.
        /// </summary>
        private void SubscribeToMoPubListeners()
        {
            //Subscribe to banner events
            MoPubManager.onAdLoadedEvent += BannerReady;
            MoPubManager.onAdFailedEvent += BannerFailed;
            MoPubManager.onAdCollapsedEvent += BannerCollapsed;
            MoPubManager.onAdClickedEvent += BannerClicked;
            MoPubManager.onAdExpandedEvent += BannerClicked;
            MoPubManager.onBannerVisibilityChangedEvent += BannerVisibilityChanged;

            // Subscribe to interstitial events
            MoPubManager.onInterstitialLoadedEvent += InterstitialReady;
            MoPubManager.onInterstitialDismissedEvent += InterstitialDismissed;
            MoPubManager.onInterstitialFailedEvent += InterstitialFailed;
            MoPubManager.onInterstitialShownEvent += InterstitialShown;
            MoPubManager.onInterstitialExpiredEvent += InterstitialExpired;
            MoPubManager.onInterstitialClickedEvent += InterstitialClicked;

            // Subscribe to rewarded video events
            MoPubManager.onRewardedVideoFailedToPlayEvent += OnRewardedVideoFailedToPlay;
            MoPubManager.onRewardedVideoFailedEvent += OnRewardedVideoFailed;
            MoPubManager.onRewardedVideoLoadedEvent += OnRewardedVideoReady;
            MoPubManager.onRewardedVideoClosedEvent += OnRewardedVideoClosed;
            MoPubManager.onRewardedVideoShownEvent += OnRewardedVideoShown;
            MoPubManager.onRewardedVideoReceivedRewardEvent += OnRewardedVideoReceivedReward;
            MoPubManager.onRewardedVideoExpiredEvent += OnRewardedExpired;
        }

        /// <summary>
        /// Each ad type's plugins load only when the store has at least one ad unit id of that
        /// type. For example, with two banner ids and no rewarded ids, the banner plugins load with
        /// two ids and the rewarded step is skipped.
        /// </summary>
        private void LoadMoPubPlugins()
        {
            string[] bannerAdUnits = _adUnitIdStore.GetAllAdUnitIds(AdType.BANNER);
            if (bannerAdUnits.Length > 0)
            {
                MoPub.loadBannerPluginsForAdUnits(bannerAdUnits);
                _logWriter.Debug("Loading Banner Plugins with " + bannerAdUnits.Length + " ad unit id.");
            }

            string[] interstitialAdUnits = _adUnitIdStore.GetAllAdUnitIds(AdType.INTERSTITIAL);
            if (interstitialAdUnits.Length > 0)
            {
                MoPub.loadInterstitialPluginsForAdUnits(interstitialAdUnits);
                _logWriter.Debug("Loading Interstitial Plugins with " + interstitialAdUnits.Length + " ad unit id.");
            }

            string[] rewardedVideoAdUnits = _adUnitIdStore.GetAllAdUnitIds(AdType.REWARDED_VIDEO);
            if (rewardedVideoAdUnits.Length > 0)
            {
                MoPub.loadRewardedVideoPluginsForAdUnits(rewardedVideoAdUnits);
                _logWriter.Debug("Loading Rewarded Video Plugins with " + rewardedVideoAdUnits.Length + " ad unit id.");
            }

            _logWriter.Debug("MoPub Plugins loaded.");
        }

        /// <summary>
        /// Resolves an info id through the store. A warning is logged only when the result is null
        /// and the store did not set the substitution flag. Callers treat null as "ignore this
        /// request".
        /// </summary>
        private AdUnitInfo GetAdUnitInfo(string infoId)
        {
            bool substitution = false;
            AdUnitInfo unitInfo = _adUnitIdStore.GetAdUnitInfo(infoId, ref substitution);
            if (unitInfo == null && !substitution)
            {
                _logWriter.Warning("This Info Id (" + infoId + ") is not registered to AdUnitIDStore. Please check your code!");
            }
            return unitInfo;
        }

        /// <summary>
        /// Returns the infoId stored on the resolved unit, which may differ from the argument. This
        /// keeps lookups on the same key that the event handlers write. An unknown id comes back
        /// unchanged, matches no key, and reads as false.
        /// </summary>
        private string GetAbsoluteInfoId(string infoId)
        {
            AdUnitInfo unitInfo = GetAdUnitInfo(infoId);
            if (unitInfo == null)
            {
                return infoId;
            }
            return unitInfo.infoId;
        }

        /// <summary>
        /// Enables rewarded video.
        /// </summary>
        public void EnableRewardedVideo()
        {
            if (!this.RewardedVideosInitialized)
            {
                _logWriter.Debug("Rewarded videos enabled!");
                MoPub.initializeRewardedVideo();
                this.RewardedVideosInitialized = true;
            }
            else
            {
                _logWriter.Debug("Rewarded videos already enabled!");
            }
        }

        /// <summary>
        /// Prepares rewarded video for the given ad unit.
        /// </summary>
        /// <param name="infoId"></param>
        public void PrepareRewardedVideo(string infoId)
        {
            // An unregistered id falls through silently, apart from the lookup warning.
            AdUnitInfo unitInfo = GetAdUnitInfo(infoId);

            if (unitInfo != null)
            {
                infoId = unitInfo.infoId;
                if (!this.RewardedVideosInitialized)
                {
                    _logWriter.Warning(
                        "Can't perform rewarded operations when rewarded videos aren't initialized!"
                    );
                    // This builds a failure through OnRewardedVideoFailed, so listeners receive
                    // REWARDED_FAILED exactly as they would for a plugin failure, and both flags
                    // for the unit are cleared.
                    OnRewardedVideoFailed(new MoPubManager.RewardedVideoData(unitInfo.adUnitId, string.Empty, null, null, 0));
                    return;
                }

                // The loading flag removes duplicate requests. A second Prepare while one is in
                // flight only logs. The ready, failed and failed-to-play handlers reset the flag
                // to false.
                if (!this._rewardedVideoLoading.ContainsKey(infoId))
                {
                    this._rewardedVideoLoading[infoId] = false;
                }

                if (!this._rewardedVideoLoading[infoId])
                {
                    _logWriter.Debug("Preparing rewarded video: '" + infoId + "'!");
                    MoPub.requestRewardedVideo(unitInfo.adUnitId);
                    this._rewardedVideoLoading[infoId] = true;
                }
                else
                {
                    _logWriter.Debug("Already loading rewarded video for ad unit: " + infoId + "! Skipping prepare request...");
                }
            }
        }

        /// <summary>
        /// Checks to see if we can show a rewarded video.
        /// </summary>
        /// <param name="infoId">Info id.</param>
        public bool CanShowRewardedVideo(string infoId)
        {
            AdUnitInfo unitInfo = GetAdUnitInfo(infoId);
            return this.RewardedVideosInitialized && unitInfo != null && MoPub.hasRewardedVideo(unitInfo.adUnitId);
        }

        /// <summary>
        /// Shows rewarded video.
        /// </summary>
        /// <param name="infoId">Ad id.</param>
        public void ShowRewardedVideo(string infoId, bool reloadAfterDismiss = false)
        {
            AdUnitInfo unitInfo = GetAdUnitInfo(infoId);
            if (unitInfo == null)
            {
                return;
            }
            infoId = unitInfo.infoId;
            
            if (!this.RewardedVideosInitialized)
            {
                _logWriter.Warning(
                    "Can't perform rewarded operations when rewarded videos aren't initialized!"
                );
                OnRewardedVideoFailed(new MoPubManager.RewardedVideoData(unitInfo.adUnitId, string.Empty, null, null, 0));
                return;
            }

            if (this._rewardedVideoLoaded.ContainsKey(infoId) && this._rewardedVideoLoaded[infoId])
            {
                _logWriter.Debug("Showing rewarded video: '" + infoId + "'!");
                MoPub.showRewardedVideo(unitInfo.adUnitId);
                // Stored in the shared flag that OnRewardedVideoClosed reads. A later Show call
                // for any unit overwrites it.
                this._loadRewardedVideoOnDismissed = reloadAfterDismiss;
            }
            else
            {
                if (this._rewardedVideoLoaded.ContainsKey(infoId) && this._rewardedVideoLoaded[infoId])
                {
                    return;
                }
                _logWriter.Warning("[MoPubAdapter] Can't show rewarded of type " + infoId +
                    " as it hasn't been loaded yet, retrying the load..."
                );
                PrepareRewardedVideo(infoId);
            }
        }

        /// <summary>
        /// Returns the state of loading a rewarded video at the given info id.
        /// </summary>
        /// <returns><c>true</c>, if rewarded video is loaded with the given info, <c>false</c> otherwise.</returns>
        /// <param name="infoId">Info identifier.</param>
        public bool IsRewardedVideoLoaded(string infoId)
        {
            // Looks up the key the handlers use, so registered and resolved ids give the same
            // answer.
            infoId = GetAbsoluteInfoId(infoId);
            return _rewardedVideoLoaded.ContainsKey(infoId) && _rewardedVideoLoaded[infoId];
        }

        /// <summary>
        /// True between a request in PrepareRewardedVideo and the ready, failed or failed-to-play
        /// event for that unit.
        /// </summary>
        public bool IsRewardedVideoLoading(string infoId)
        {
            infoId = GetAbsoluteInfoId(infoId);
            return _rewardedVideoLoading.ContainsKey(infoId) && _rewardedVideoLoading[infoId];
        }

        /// <summary>
        /// Called when Rewarded video is ready to be displayed.
        /// </summary>
        /// <param name="data">Ad data.</param>
        private void OnRewardedVideoReady(MoPubManager.RewardedVideoData data)
        {
            AdUnitInfo unitInfo = _adUnitIdStore.GetAdUnitInfoByAdUnitId(data.adUnitId);
            _logWriter.Debug("Rewarded video for unit id: '" + unitInfo.infoId + "' loaded and ready!");
            this._rewardedVideoLoaded[unitInfo.infoId] = true;
            this._rewardedVideoLoading[unitInfo.infoId] = false;
            FireListeners(AdEvent.REWARDED_LOADED,
                new AdEventData(unitInfo, data.networkName, data.networkData)
            );
        }

        /// <summary>
        /// Called when the rewarded video fails to play.
        /// </summary>
        /// <param name="data">Ad data.</param>
        private void OnRewardedVideoFailedToPlay(MoPubManager.RewardedVideoData data)
        {
            AdUnitInfo unitInfo = _adUnitIdStore.GetAdUnitInfoByAdUnitId(data.adUnitId);
            _adUtility.TrackAdEvent("failedToPlay", unitInfo.infoId, data.networkName, data.networkData);
            _logWriter.Warning("Rewarded video for unit id: '" + unitInfo.infoId + "' failed to play!");
            this._rewardedVideoLoaded[unitInfo.infoId] = false;
            this._rewardedVideoLoading[unitInfo.infoId] = false;

            FireListeners(AdEvent.REWARDED_FAILED_TO_PLAY,
                new AdEventData(unitInfo, data.networkName, data.networkData)
            );
        }

        /// <summary>
        /// Called when the rewarded video unable to appear/load.
        /// </summary>
        /// <param name="data">Ad data.</param>
        private void OnRewardedVideoFailed(MoPubManager.RewardedVideoData data)
        {
            AdUnitInfo unitInfo = _adUnitIdStore.GetAdUnitInfoByAdUnitId(data.adUnitId);
            _logWriter.Debug("Rewarded video for unit id: '" + unitInfo.infoId + "' failed!");
            this._rewardedVideoLoaded[unitInfo.infoId] = false;
            this._rewardedVideoLoading[unitInfo.infoId] = false;

            FireListeners(AdEvent.REWARDED_FAILED,
                new AdEventData(unitInfo, data.networkName, data.networkData)
            );
        }

        /// <summary>
        /// Called when a given rewarded video returns a reward on completion.
        /// </summary>
        /// <param name="data">Ad data.</param>
        private void OnRewardedVideoReceivedReward(MoPubManager.RewardedVideoData data)
        {
            AdUnitInfo unitInfo = _adUnitIdStore.GetAdUnitInfoByAdUnitId(data.adUnitId);
            _logWriter.Debug("Rewarded video for unit id: '" + unitInfo.infoId + "' returned a reward!");
            FireListeners(AdEvent.REWARDED_REWARD_RECEIVED,
                new RewardReceivedEventData(unitInfo, data.networkName, data.networkData,
                data.currencyType, data.amount)
            );
        }

        /// <summary>
        /// Called when the given rewarded video instance is closed.
        /// </summary>
        /// <param name="data">Ad data.</param>
        private void OnRewardedVideoClosed(MoPubManager.RewardedVideoData data)
        {
            AdUnitInfo unitInfo = _adUnitIdStore.GetAdUnitInfoByAdUnitId(data.adUnitId);
            _logWriter.Debug("Rewarded video for unit id: '" + unitInfo.infoId + "' closed!");
            this._rewardedVideoLoaded[unitInfo.infoId] = false;
            FireListeners(AdEvent.REWARDED_DISMISSED,
                new AdEventData(unitInfo, data.networkName, data.networkData)
            );

            if (_loadRewardedVideoOnDismissed)
            {
                SceneAttachment.AttachCoroutine(DelayedCall(1, () => {
                    PrepareRewardedVideo(unitInfo.infoId);
                    _loadRewardedVideoOnDismissed = false;
                }));
            }
        }
        /// <summary>
        /// Waits the given number of seconds with WaitForSeconds, which uses scaled time, and then
        /// runs the action. With Time.timeScale at 0 the action does not run until time moves
        /// again.
        /// </summary>
        private IEnumerator DelayedCall(float time, Action executeAction)
        {
            yield return new WaitForSeconds(time);
            executeAction();
        }

        /// <summary>
        /// Called if the given rewarded video was shown to the user.
        /// </summary>
        /// <param name="data">Ad data.</param>
        private void OnRewardedVideoShown(MoPubManager.RewardedVideoData data)
        {
            // Logs the plugin ad unit id rather than the info id, and tracks an impression under
            // the info id.
            AdUnitInfo unitInfo = _adUnitIdStore.GetAdUnitInfoByAdUnitId(data.adUnitId);
            _logWriter.Debug("Rewarded video shown for unit id: '" + unitInfo.adUnitId + "'");
            _adUtility.TrackAdEvent("impression", unitInfo.infoId, data.networkName, data.networkData);
            FireListeners(AdEvent.REWARDED_SHOWN,
                new AdEventData(unitInfo, data.networkName, data.networkData)
            );
        }

        /// <summary>
        /// Clears the loaded flag and requests a new video at once, without delay. Listeners
        /// receive an error event with a null error string.
        /// </summary>
        private void OnRewardedExpired(MoPubManager.RewardedVideoData data)
        {
            AdUnitInfo unitInfo = _adUnitIdStore.GetAdUnitInfoByAdUnitId(data.adUnitId);
            _adUtility.TrackAdEvent("expire", unitInfo.infoId, data.networkName, data.networkData);
            _logWriter.Debug("Rewarded of type: " + unitInfo.infoId + " expired!");
            this._rewardedVideoLoaded[unitInfo.infoId] = false;
            PrepareRewardedVideo(unitInfo.infoId);

            FireListeners(AdEvent.REWARDED_EXPIRED,
                new AdErrorEventData(unitInfo, data.networkName, data.networkData, null)
            );
        }

        #region Banners

        /// <summary>
        /// Shows a banner ad.
        /// </summary>
        public void ShowBanner()
        {
            // Queues a create and then a show. When the create asks the plugin for a banner it
            // takes the lock, so the show waits for BannerReady or BannerFailed. When a banner
            // already exists, the create only logs, and the show runs immediately.
            if (_adsEnabled)
            {
                _bannerCommandQueue.Enqueue(CreateMoPubBanner);
                _bannerCommandQueue.Enqueue(ShowMoPubBanner);
                DequeueBannerOperation();
            }
        }

        /// <summary>
        /// Hides the banner ad.
        /// </summary>
        public void HideBanner()
        {
            // Not gated by AdsEnabled, so a banner can always be hidden. If a create is still
            // waiting for its load result, the hide waits behind it.
            _bannerCommandQueue.Enqueue(HideMoPubBanner);
            DequeueBannerOperation();
        }

        /// <summary>
        /// Destroys the banner.
        /// </summary>
        public void DestroyBanner()
        {
            // Hides before destroying. Both steps wait behind a pending creation.
            _bannerCommandQueue.Enqueue(HideMoPubBanner);
            _bannerCommandQueue.Enqueue(DestroyMoPubBanner);
            DequeueBannerOperation();
        }

        /// <summary>
        /// Used to determine whether the banner is currently shown.
        /// </summary>
        /// <returns><c>true</c>, if banner was shownd, <c>false</c> otherwise.</returns>
        public bool IsBannerShown()
        {
            // Asks the plugin about the active banner type. An unregistered type returns false.
            AdUnitInfo unitInfo = GetAdUnitInfo(this.ActiveBannerType);
            if (unitInfo == null)
            {
                return false;
            }
            return MoPub.isBannerShown(unitInfo.adUnitId);
        }

        /// <summary>
        /// Sets the position of the banner.
        /// </summary>
        /// <param name="bannerPosition">Banner position.</param>
        public void SetBannerPosition(BannerPosition bannerPosition)
        {
            // Maps the framework's positions one to one onto the plugin's positions. Any unmatched
            // value becomes TopLeft, not TopCenter, which is the field's initial value.
            switch (bannerPosition)
            {
                case BannerPosition.TopLeft:
                    {
                        this.bannerPosition = MoPubAdPosition.TopLeft;
                        break;
                    }
                case BannerPosition.TopCenter:
                    {
                        this.bannerPosition = MoPubAdPosition.TopCenter;
                        break;
                    }
                case BannerPosition.TopRight:
                    {
                        this.bannerPosition = MoPubAdPosition.TopRight;
                        break;
                    }
                case BannerPosition.Centered:
                    {
                        this.bannerPosition = MoPubAdPosition.Centered;
                        break;
                    }
                case BannerPosition.BottomLeft:
                    {
                        this.bannerPosition = MoPubAdPosition.BottomLeft;
                        break;
                    }
                case BannerPosition.BottomCenter:
                    {
                        this.bannerPosition = MoPubAdPosition.BottomCenter;
                        break;
                    }
                case BannerPosition.BottomRight:
                    {
                        this.bannerPosition = MoPubAdPosition.BottomRight;
                        break;
                    }
                default:
                    {
                        this.bannerPosition = MoPubAdPosition.TopLeft;
                        break;
                    }
            }
        }

        /// <summary>
        /// Runs queued steps one at a time, recursing after each, until the queue is empty or a
        /// step sets the lock. For example, with no banner yet, the queue [Create, Show] runs
        /// Create, which locks. Show stays queued until BannerReady clears the lock and calls this
        /// method again.
        /// </summary>
        private void DequeueBannerOperation()
        {
            if (_bannerCommandQueue != null && _bannerCommandQueue.Count > 0 && !_bannerLock)
            {
                Action action = _bannerCommandQueue.Dequeue();
                action();
                DequeueBannerOperation();
            }
        }

        /// <summary>
        /// A null ActiveBannerType logs and returns without locking, so a following show step runs
        /// at once. An unregistered type does nothing at all.
        /// </summary>
        private void CreateMoPubBanner()
        {
            if (this.ActiveBannerType == null)
            {
                _logWriter.Critical("Trying to display a banner without setting the banner type! Please set MoPubAdapter.ActiveBannerType to the banner unit ID you wish to use!");
                return;
            }
            AdUnitInfo unitInfo = GetAdUnitInfo(this.ActiveBannerType);
            if (unitInfo != null)
            {
                if (!_bannerExists)
                {
                    MoPub.createBanner(unitInfo.adUnitId, this.bannerPosition);
                    _bannerExists = true;
                    _bannerLock = true;
                }
                else
                {
                    _logWriter.Warning("Trying to create a banner when one already exists! Ignoring request...");
                }
            }
        }

        /// <summary>
        /// Clearing _bannerExists lets the next create step build a new banner. The lock is left
        /// untouched.
        /// </summary>
        private void DestroyMoPubBanner()
        {
            AdUnitInfo unitInfo = GetAdUnitInfo(this.ActiveBannerType);
            if (unitInfo != null)
            {
                MoPub.destroyBanner(unitInfo.adUnitId);
                _bannerExists = false;
            }
        }

        private void ShowMoPubBanner()
        {
            AdUnitInfo unitInfo = GetAdUnitInfo(this.ActiveBannerType);
            if (unitInfo != null)
            {
                // The requested visibility is recorded before the plugin call, so BannerReady sees
                // it even if the banner is still loading.
                _bannerVisible = true;
                MoPub.showBanner(unitInfo.adUnitId, true);
            }
        }

        private void HideMoPubBanner()
        {
            AdUnitInfo unitInfo = GetAdUnitInfo(this.ActiveBannerType);
            if (unitInfo != null)
            {
                // Besides hiding, this cancels any pending restore after an interstitial, because
                // it clears _bannerHiddenForInterstitial.
                _bannerVisible = false;
                MoPub.showBanner(unitInfo.adUnitId, false);
                _bannerHiddenForInterstitial = false;
            }
        }

        /// <summary>
        /// Called when the banner is ready to be displayed.
        /// </summary>
        /// <param name="data">Ad data.</param>
        private void BannerReady(MoPubManager.AdInfoData data)
        {
            AdUnitInfo unitInfo = _adUnitIdStore.GetAdUnitInfoByAdUnitId(data.adUnitId);

            AdBannerShownEventData eventData = new AdBannerShownEventData(unitInfo,
                data.networkName, data.networkData, data.width, data.height);
            FireListeners(AdEvent.BANNER_SHOWN, eventData);
            this._bannerLock = false;
            this.DequeueBannerOperation();
			
            if(!_bannerVisible){
				_logWriter.Warning("Banner tried to be loaded. Banner wanted to be remain hidden by the developer. So gonna hide again.");
				HideBanner();
			} else {
				_adUtility.TrackAdEvent("impression", unitInfo.infoId, data.networkName, data.networkData);
			}
        }

        /// <summary>
        /// Called when the banner fails to load.
        /// </summary>
        /// <param name="data">Ad data.</param>
        private void BannerFailed(MoPubManager.AdInfoData data)
        {
            _logWriter.Warning("Banner failed to load!");
            AdUnitInfo unitInfo = _adUnitIdStore.GetAdUnitInfoByAdUnitId(data.adUnitId);

            AdErrorEventData eventData = new AdErrorEventData(unitInfo, data.networkName,
                data.networkData, data.errorString);
            FireListeners(AdEvent.BANNER_FAILED, eventData);
            this._bannerLock = false;
            this.DequeueBannerOperation();
        }

        /// <summary>
        /// Called when the banner is closed by the user.
        /// </summary>
        /// <param name="data">Ad data.</param>
        private void BannerCollapsed(MoPubManager.AdInfoData data)
        {
            AdUnitInfo unitInfo = _adUnitIdStore.GetAdUnitInfoByAdUnitId(data.adUnitId);
            FireListeners(AdEvent.BANNER_DISMISSED,
                new AdEventData(unitInfo, data.networkName, data.networkData)
            );
        }

        /// <summary>
        /// Called when a banner is clicked on.
        /// </summary>
        /// <param name="data">Ad data.</param>
        private void BannerClicked(MoPubManager.AdInfoData data)
        {
            AdUnitInfo unitInfo = _adUnitIdStore.GetAdUnitInfoByAdUnitId(data.adUnitId);
            _adUtility.TrackAdEvent("click", unitInfo.infoId, data.networkName, data.networkData);
            _logWriter.Debug("Banner clicked for unit id: '" + unitInfo.infoId + "' with network name: " + data.networkName);

            FireListeners(AdEvent.BANNER_CLICKED,
                new AdEventData(unitInfo, data.networkName, data.networkData)
            );
        }

        private void BannerVisibilityChanged(MoPubManager.BannerVisibilityData data)
        {
            // The visibility event carries no network data, so the event data gets nulls for both
            // network fields.
            AdUnitInfo unitInfo = _adUnitIdStore.GetAdUnitInfoByAdUnitId(data.adUnitId);
            _logWriter.Debug("Banner visibility changed for unit id: '" + unitInfo.infoId + "' with visibility: " + data.visibility);
            FireListeners(AdEvent.BANNER_VISIBILITY_CHANGED,
                new AdEventVisibilityData(unitInfo, data.visibility,null,null)
            );
        }
        #endregion

        #region Interstitials

        /// <summary>
        /// Returns the state of loading an interstitial with the given info id.
        /// </summary>
        /// <returns><c>true</c>, if interstitial is loaded for the given info Id, <c>false</c> otherwise.</returns>
        /// <param name="infoId">Info id.</param>
        public bool CanShowInterstitial(string infoId)
        {
            // Requires ads to be enabled and the resolved unit to be marked as loaded. Unknown ids
            // read as false.
            infoId = GetAbsoluteInfoId(infoId);
            return _adsEnabled && _interstitialLoaded.ContainsKey(infoId) && _interstitialLoaded[infoId];
        }

        /// <summary>
        /// Shows the interstitial with the given info id if it is ready.
        /// </summary>
        /// <param name="infoId">Info Id.</param>
        public void ShowInterstitial(string infoId, bool reloadAfterDismiss = false)
        {
            // An unregistered id returns quietly after the lookup warning.
            AdUnitInfo unitInfo = GetAdUnitInfo(infoId);
            if (unitInfo == null)
            {
                return;
            }
            infoId = unitInfo.infoId;

            if (_adsEnabled && _interstitialLoaded.ContainsKey(infoId) && _interstitialLoaded[infoId])
            {
                _logWriter.Debug("Showing interstital of type: " + infoId);
                this._isInterstitialShown = true;
                // The banner is hidden only when the option is on and the plugin reports it shown.
                // The flag is set after HideBanner, because the HideMoPubBanner step that
                // HideBanner runs clears it.
                if (this._hideBannerWhenInterstitialShown && this.IsBannerShown())
                {
                    this.HideBanner();
                    this._bannerHiddenForInterstitial = true;
                }
                MoPub.showInterstitialAd(unitInfo.adUnitId);
                // Stored in the shared flag that InterstitialDismissed and ResetInterstitial read.
                _loadInterstitialOnDismissed = reloadAfterDismiss;
            }
            else
            {
                // When ads are disabled or nothing is loaded, this branch asks for a load. The
                // request is skipped if one is already in flight.
                if (_interstitialLoaded.ContainsKey(infoId) && _interstitialLoaded[infoId])
                {
                    return;
                }
                _logWriter.Warning("Can't show interstitial of type " + infoId +
                    " as it hasn't been loaded yet, retrying the load..."
                );
                PrepareInterstitial(infoId);
            }
        }

        /// <summary>
        /// Prepares the interstitial for the given info id.
        /// </summary>
        /// <param name="infoId">Info id.</param>
        public void PrepareInterstitial(string infoId)
        {
            // No initialization step is needed, unlike rewarded videos. The loading flag removes
            // duplicate requests until the ready or failed event for the unit arrives. The request
            // is sent with an empty keyword string.
            AdUnitInfo unitInfo = GetAdUnitInfo(infoId);
            if (unitInfo != null)
            {
                infoId = unitInfo.infoId;
                if (!_interstitialLoading.ContainsKey(infoId))
                {
                    _interstitialLoading[infoId] = false;
                }

                if (!_interstitialLoading[infoId])
                {
                    _logWriter.Debug("Loading interstitial: " + infoId);
                    MoPub.requestInterstitialAd(unitInfo.adUnitId, string.Empty);
                    _interstitialLoading[infoId] = true;
                }
                else
                {
                    _logWriter.Debug("Already loading interstitial for type: " + infoId + ", skipping prepare request...");
                }
            }
        }

        /// <summary>
        /// Resets the dictionary status to false, useful if ads
        /// are enabled/disabled.
        /// </summary>
        public void ResetInterstitial(string infoId)
        {
            // Acts only when no load is in flight for the unit. It clears the loaded mark, and
            // when the shared reload flag is set, it requests a new interstitial and clears the
            // flag.
            AdUnitInfo unitInfo = GetAdUnitInfo(infoId);
            if (unitInfo != null)
            {
                infoId = unitInfo.infoId;
                if (!_interstitialLoading.ContainsKey(infoId) || !_interstitialLoading[infoId])
                {
                    _interstitialLoaded[infoId] = false;
                    if (_loadInterstitialOnDismissed)
                    {
                        PrepareInterstitial(unitInfo.infoId);
                        _loadInterstitialOnDismissed = false;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the state of loading the interstitial at the given info id.
        /// </summary>
        /// <returns><c>true</c>, if interstitial is loaded with the given info id, <c>false</c> otherwise.</returns>
        /// <param name="infoId">Info id.</param>
        public bool IsInterstitialLoaded(string infoId)
        {
            // Reads the loaded mark under the resolved key, without the AdsEnabled check that
            // CanShowInterstitial adds.
            infoId = GetAbsoluteInfoId(infoId);
            return _interstitialLoaded.ContainsKey(infoId) && _interstitialLoaded[infoId];
        }

        /// <summary>
        /// Returns the a boolean indicating whether 
		/// a given interstial is currently loading.
        /// </summary>
        /// <returns><c>true</c>, if interstitial is currently loading at the given info id, <c>false</c> otherwise.</returns>
        /// <param name="infoId">Info id.</param>
        public bool IsInterstitialLoading(string infoId)
        {
            // True between a request in PrepareInterstitial and the ready or failed event for that
            // unit. Expiry does not clear it.
            infoId = GetAbsoluteInfoId(infoId);
            return _interstitialLoading.ContainsKey(infoId) && _interstitialLoading[infoId];
        }

        /// <summary>
        /// Called when the interstitial fails to load.
        /// </summary>
        /// <param name="data">Ad data.</param>
        private void InterstitialFailed(MoPubManager.AdInfoData data)
        {
            // Clears both flags so the next Prepare sends a new request. No retry happens here.
            AdUnitInfo unitInfo = _adUnitIdStore.GetAdUnitInfoByAdUnitId(data.adUnitId);
            _logWriter.Warning("Failed to load interstitial of type: " + unitInfo.infoId + " error: " + data.errorString);

            this._interstitialLoaded[unitInfo.infoId] = false;
            this._interstitialLoading[unitInfo.infoId] = false;

            AdErrorEventData eventData = new AdErrorEventData(unitInfo,
                data.networkName, data.networkData, data.errorString);
            FireListeners(AdEvent.INTERSTITIAL_FAILED, eventData);
        }

        /// <summary>
        /// Called when the interstitial is displayed to the user.
        /// </summary>
        /// <param name="data">Ad data.</param>
        private void InterstitialShown(MoPubManager.AdInfoData data)
        {
            // Tracks the impression only. The loaded mark is cleared later, when the interstitial
            // is dismissed.
            AdUnitInfo unitInfo = _adUnitIdStore.GetAdUnitInfoByAdUnitId(data.adUnitId);
            _adUtility.TrackAdEvent("impression", unitInfo.infoId, data.networkName, data.networkData);

            FireListeners(AdEvent.INTERSTITIAL_SHOWN,
                new AdEventData(unitInfo, data.networkName, data.networkData)
            );
        }

        private void InterstitialExpired(MoPubManager.AdInfoData data)
        {
            // Clears the loaded mark and requests a new ad at once. PrepareInterstitial skips the
            // request if the loading flag is still set.
            AdUnitInfo unitInfo = _adUnitIdStore.GetAdUnitInfoByAdUnitId(data.adUnitId);

            _logWriter.Warning("Interstitial of type: " + unitInfo.infoId + " expired!");
            this._interstitialLoaded[unitInfo.infoId] = false;
            PrepareInterstitial(unitInfo.infoId);

            FireListeners(AdEvent.INTERSTITIAL_EXPIRED,
                new AdErrorEventData(unitInfo, data.networkName, data.networkData, data.errorString)
            );
        }

        /// <summary>
        /// Called when the interstitial is closed.
        /// </summary>
        /// <param name="data">Ad data.</param>
        private void InterstitialDismissed(MoPubManager.AdInfoData data)
        {
            // Marks the interstitial as closed. A banner hidden for it is shown again after one
            // second through ShowBanner, which still checks AdsEnabled and uses the queue.
            this._isInterstitialShown = false;
            if (this._bannerHiddenForInterstitial)
            {
                this._bannerHiddenForInterstitial = false;
                SceneAttachment.AttachCoroutine(DelayedCall(1, () => {
                    ShowBanner();
                }));
            }

            AdUnitInfo unitInfo = _adUnitIdStore.GetAdUnitInfoByAdUnitId(data.adUnitId);

            _logWriter.Debug("Interstitial of type " + unitInfo.infoId + " dismissed!");
            // The interstitial is used up once shown. A reload happens immediately when the shared
            // flag is set, with no one-second delay as rewarded videos have.
            this._interstitialLoaded[unitInfo.infoId] = false;

            if (_loadInterstitialOnDismissed)
            {
                PrepareInterstitial(unitInfo.infoId);
                _loadInterstitialOnDismissed = false;
            }

            FireListeners(AdEvent.INTERSTITIAL_DISMISSED,
                new AdEventData(unitInfo, data.networkName, data.networkData)
            );
        }

        /// <summary>
        /// Called when the interstitial is ready to be displayed.
        /// </summary>
        /// <param name="data">Ad data.</param>
        private void InterstitialReady(MoPubManager.AdInfoData data)
        {
            // Updates the state before firing, so an INTERSTITIAL_LOADED listener can call
            // ShowInterstitial straight away.
            AdUnitInfo unitInfo = _adUnitIdStore.GetAdUnitInfoByAdUnitId(data.adUnitId);

            _logWriter.Debug("Interstitial of type '" + unitInfo.infoId + "' loaded and ready!");
            this._interstitialLoaded[unitInfo.infoId] = true;
            this._interstitialLoading[unitInfo.infoId] = false;

            FireListeners(AdEvent.INTERSTITIAL_LOADED,
                new AdEventData(unitInfo, data.networkName, data.networkData)
            );
        }

        /// <summary>
        /// Called when the interstitial is clicked.
        /// </summary>
        /// <param name="data">Ad data.</param>
        private void InterstitialClicked(MoPubManager.AdInfoData data)
        {
            // Tracks the click and forwards it to listeners. No state changes here.
            AdUnitInfo unitInfo = _adUnitIdStore.GetAdUnitInfoByAdUnitId(data.adUnitId);
            _adUtility.TrackAdEvent("click", unitInfo.infoId, data.networkName, data.networkData);
            _logWriter.Debug("Interstitial of type " + unitInfo.infoId + " clicked!");

            FireListeners(AdEvent.INTERSTITIAL_CLICKED,
                new AdEventData(unitInfo, data.networkName, data.networkData)
            );
        }

        #endregion

        /// <summary>
        /// Resets the listeners.
        /// </summary>
        public void ResetListeners()
        {
            // Replaces both tables, which drops every registered listener. Each AdEvent value gets
            // an empty entry, so later indexing never misses a key.
            _listeners = new Dictionary<AdEvent, List<Action<AdEvent, AdEventData>>>();
            _oneTimeListeners = new Dictionary<AdEvent, Queue<Action<AdEvent, AdEventData>>>();

            foreach (AdEvent adEventType in Enum.GetValues(typeof(AdEvent)))
            {
                _listeners[adEventType] = new List<Action<AdEvent, AdEventData>>();
                _oneTimeListeners[adEventType] = new Queue<Action<AdEvent, AdEventData>>();
            }
        }

        /// <summary>
        /// Adds a listener for the given event.
        /// </summary>
        /// <param name="eventType">Ad event type.</param>
        /// <param name="callBack">Call back.</param>
        public void AddListener(AdEvent eventType, Action<AdEvent, AdEventData> callBack, bool singleFire = false)
        {
            // Duplicate registrations of an equal delegate are ignored within each table. The same
            // callback can still be in both the persistent list and the single-fire queue.
            if (!singleFire)
            {
                if (!_listeners[eventType].Contains(callBack))
                {
                    _listeners[eventType].Add(callBack);
                }
            }
            else if (!_oneTimeListeners[eventType].Contains(callBack))
            {
                _oneTimeListeners[eventType].Enqueue(callBack);
            }
        }

        /// <summary>
        /// Removes a given listener for the given event.
        /// </summary>
        /// <param name="eventType">Ad event type.</param>
        /// <param name="callBack">Call back.</param>
        public void RemoveListener(AdEvent eventType, Action<AdEvent, AdEventData> callBack)
        {
            // Affects only persistent listeners. Single-fire listeners stay queued until their
            // event fires or ResetListeners runs.
            if (_listeners[eventType].Contains(callBack))
            {
                _listeners[eventType].Remove(callBack);
            }
        }

        /// <summary>
        /// Calls all of the listeners for a given event.
        /// </summary>
        /// <param name="eventType">Ad event type.</param>
        /// <param name="eventData">Ad event data.</param>
        private void FireListeners(AdEvent eventType, AdEventData eventData)
        {
            // Single-fire listeners are dequeued and called before the persistent ones. Listeners
            // must not add or remove persistent listeners for the same event while being called,
            // because the foreach over the List then throws an InvalidOperationException.
            _logWriter.Debug("Firing " + eventType + " event!");

            // Remove and call one times
            while (_oneTimeListeners[eventType].Count > 0)
            {
                Action<AdEvent, AdEventData> callBack = _oneTimeListeners[eventType].Dequeue();
                callBack(eventType, eventData);
            }

            foreach (Action<AdEvent, AdEventData> callBack in _listeners[eventType])
            {
                callBack(eventType, eventData);
            }
        }


        #region Analytics

        /// <summary>
        /// Implements the analytics dependency by passing the provider to AdUtility, which the
        /// handlers use for tracking.
        /// </summary>
        public void RegisterProvider(IAnalytics provider)
        {
            this._adUtility.RegisterProvider(provider);
        }

        /// <summary>
        /// Passed on to AdUtility, which uses these extra parameters when it tracks ad events.
        /// </summary>
        public void SetExtraAnalyticParameters(Dictionary<string, string> parameters)
        {
            this._adUtility.SetExtraAnalyticParameters(parameters);
        }

        #endregion

    }
}
