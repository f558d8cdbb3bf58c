/*
 * Steps of the event reward tracking, where Claim is the only one.
 */
namespace BrataRen.CityMerge.Trackers
{
    public enum EventRewardStepType
    {
        Claim
    }
}
