/*
 * Estimates frames per second from an exponentially smoothed frame time, shared through a static
 * property.
 */
using UnityEngine;

namespace BrataRen.CityMerge.FPS
{
    public class FramePerSecond
    {
        public static float fps { get; private set; }
        private float deltaTime = 0.0f;

        public void Update()
        {
            deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
            fps = 1.0f / deltaTime;
        }
    }
}
