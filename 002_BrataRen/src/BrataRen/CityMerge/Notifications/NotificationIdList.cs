/*
 * Fixed ids for local notifications, declared static readonly rather than const, so callers read
 * the values at run time.
 */
using UnityEngine;

namespace BrataRen.CityMerge.Notifications
{
    public static class NotificationIdList
    {
        public static readonly int Day1Retention = 1;
        public static readonly int Day7Retention = 2;
        public static readonly int LandFull = 3;
        public static readonly int MaxGoldAway = 4;
        public static readonly int DoubleCoinExpired = 5;
        public static readonly int GiftBox = 6;
    }
}
