/*
 * Holds a shake interval, one second by default, and next shake time.
 */
using Entitas;

namespace BrataRen.CityMerge.Components
{
    [Game]
    public class ShakeComponent : IComponent
    {
        public float shakeWaitTime = 1.0f;
        public float nextShakeTime;
    }
}
