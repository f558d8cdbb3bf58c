/*
 * Resolves ad placements to network ad unit ids. AdUnitIDStore holds the live list and an optional
 * test list, and ActiveIds picks which one every lookup searches. MoPubAdConfig supplies a default
 * list and test flag as shared mutable statics.
 */
using System.Collections.Generic;

namespace BrataRen.Framework.Services.Advertising
{
    public enum AdType
    {
        BANNER,
        INTERSTITIAL,
        REWARDED_VIDEO
    }

    /// <summary>
    /// A placement (info id, e.g. "BANNER") and the network's ad unit id that serves it.
    /// </summary>
    public class AdUnitInfo
    {
        public string infoId;
        public string adUnitId;
        public AdType adType;

        public AdUnitInfo(string infoId, string adUnitId, AdType adType)
        {
            this.infoId = infoId;
            this.adUnitId = adUnitId;
            this.adType = adType;
        }
    }

    /// <summary>
    /// The game's ad units.
    /// </summary>
    public static class MoPubAdConfig
    {
        /// <summary>
        /// Public and not readonly, so it can be reassigned or edited from anywhere.
        /// </summary>
        public static List<AdUnitInfo> IDs = new List<AdUnitInfo>
        {
            new AdUnitInfo("BANNER", "banner_unit", AdType.BANNER),
            new AdUnitInfo("INTERSTITIAL", "interstitial_unit", AdType.INTERSTITIAL),
            new AdUnitInfo("REWARDED_VID", "rewarded_unit", AdType.REWARDED_VIDEO)
        };

        public static bool TestMode = false;
    }

    /// <summary>
    /// Maps placements to ad units. In test mode with a test list, a placement is served by the
    /// test list's unit of that info id instead (a substitution), or by none.
    /// </summary>
    public class AdUnitIDStore
    {
        private List<AdUnitInfo> ids;
        /// <summary>
        /// Null means there is no test list; then test mode changes nothing.
        /// </summary>
        private List<AdUnitInfo> testModeIds;
        private bool testMode;

        public AdUnitIDStore(List<AdUnitInfo> ids, bool testMode)
        {
            this.ids = ids;
            this.testMode = testMode;
        }

        public bool GetTestMode()
        {
            return testMode;
        }

        public void SetTestMode(bool testMode)
        {
            this.testMode = testMode;
        }

        public void SetCustomTestModeIdList(List<AdUnitInfo> testModeIds)
        {
            this.testModeIds = testModeIds;
        }

        /// <summary>
        /// Clearing the test list makes lookups use ids even while test mode stays on.
        /// </summary>
        public void RestoreTestModeIdList()
        {
            testModeIds = null;
        }

        /// <summary>
        /// Returns an empty array when the active list has no unit of that type.
        /// </summary>
        public string[] GetAllAdUnitIds(AdType adType)
        {
            var result = new List<string>();
            foreach (var info in ActiveIds())
            {
                if (info.adType == adType)
                {
                    result.Add(info.adUnitId);
                }
            }
            return result.ToArray();
        }

        public AdUnitInfo GetAdUnitInfo(string infoId, ref bool substitution)
        {
            // Compares list references, not contents: true only when test mode is on and a test
            // list is set that is not the same object as ids.
            substitution = ActiveIds() != ids;
            foreach (var info in ActiveIds())
            {
                if (info.infoId == infoId)
                {
                    return info;
                }
            }
            // In test mode with a test list there is no fallback to ids. For example, with a test
            // list holding only "BANNER", asking for "INTERSTITIAL" returns null and sets
            // substitution to true.
            return null;
        }

        public AdUnitInfo GetAdUnitInfoByAdUnitId(string adUnitId)
        {
            foreach (var info in ActiveIds())
            {
                if (info.adUnitId == adUnitId)
                {
                    return info;
                }
            }
            return null;
        }

        private List<AdUnitInfo> ActiveIds()
        {
            return testMode && testModeIds != null ? testModeIds : ids;
        }
    }
}
