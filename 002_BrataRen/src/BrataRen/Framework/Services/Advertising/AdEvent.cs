/*
 * Names the ad callbacks a listener can subscribe to and the payloads that come with them.
 * AdEventData carries the unit and network that every event has, and each subclass adds one
 * event's extra values, such as an error text, a banner size, a reward or a visibility flag.
 */
using System.Collections.Generic;

namespace BrataRen.Framework.Services.Advertising
{
    /// <summary>
    /// Grouped by prefix: seven rewarded-video events, six interstitial and five banner.
    /// </summary>
    public enum AdEvent
    {
        REWARDED_LOADED,
        REWARDED_FAILED,
        REWARDED_FAILED_TO_PLAY,
        REWARDED_REWARD_RECEIVED,
        REWARDED_DISMISSED,
        REWARDED_SHOWN,
        REWARDED_EXPIRED,
        INTERSTITIAL_LOADED,
        INTERSTITIAL_FAILED,
        INTERSTITIAL_SHOWN,
        INTERSTITIAL_DISMISSED,
        INTERSTITIAL_EXPIRED,
        INTERSTITIAL_CLICKED,
        BANNER_SHOWN,
        BANNER_FAILED,
        BANNER_DISMISSED,
        BANNER_CLICKED,
        BANNER_VISIBILITY_CHANGED
    }

    /// <summary>
    /// What an ad event is about: the ad unit and the network that served it.
    /// </summary>
    public class AdEventData
    {
        public AdUnitInfo adUnitInfo;
        public string networkName;
        /// <summary>
        /// Stored by reference as passed; the class neither reads nor checks it.
        /// </summary>
        public Dictionary<string, object> networkData;

        public AdEventData(AdUnitInfo adUnitInfo, string networkName, Dictionary<string, object> networkData)
        {
            this.adUnitInfo = adUnitInfo;
            this.networkName = networkName;
            this.networkData = networkData;
        }
    }

    public class AdErrorEventData : AdEventData
    {
        /// <summary>
        /// The error message as a plain string; no code or type comes with it.
        /// </summary>
        public string error;

        public AdErrorEventData(AdUnitInfo adUnitInfo, string networkName, Dictionary<string, object> networkData, string error)
            : base(adUnitInfo, networkName, networkData)
        {
            this.error = error;
        }
    }

    public class AdBannerShownEventData : AdEventData
    {
        /// <summary>
        /// The shown banner's size, as floats.
        /// </summary>
        public float width;
        public float height;

        public AdBannerShownEventData(AdUnitInfo adUnitInfo, string networkName, Dictionary<string, object> networkData, float width, float height)
            : base(adUnitInfo, networkName, networkData)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class RewardReceivedEventData : AdEventData
    {
        /// <summary>
        /// The reward given by the network: a currency name and an amount as a float.
        /// </summary>
        public string currencyType;
        public float amount;

        public RewardReceivedEventData(AdUnitInfo adUnitInfo, string networkName, Dictionary<string, object> networkData, string currencyType, float amount)
            : base(adUnitInfo, networkName, networkData)
        {
            this.currencyType = currencyType;
            this.amount = amount;
        }
    }

    public class AdEventVisibilityData : AdEventData
    {
        public bool visibility;

        /// <summary>
        /// Unlike the sibling constructors, the extra value comes second, before the network name,
        /// not last.
        /// </summary>
        public AdEventVisibilityData(AdUnitInfo adUnitInfo, bool visibility, string networkName, Dictionary<string, object> networkData)
            : base(adUnitInfo, networkName, networkData)
        {
            this.visibility = visibility;
        }
    }
}
