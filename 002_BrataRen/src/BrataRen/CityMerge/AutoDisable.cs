/*
 * Counts time from the moment the object is enabled, and once lifeTime seconds have passed it
 * either destroys the GameObject or deactivates it, depending on destroy. OnEnable resets the
 * counter, so a reactivated object gets its full lifetime again. The ignoreTimeScale flag makes
 * the count use unscaled time, e.g. during a pause with timeScale 0.
 */
using UnityEngine;

namespace BrataRen.CityMerge
{
    public class AutoDisable : MonoBehaviour
    {
        public float lifeTime;

        public bool ignoreTimeScale;

        public bool destroy;

        private WaitForSeconds delayDisable;

        private WaitForSecondsRealtime delayDisableRealtime;

        float timeCounter;

        void Awake()
        {
            delayDisable = new WaitForSeconds(lifeTime);
            delayDisableRealtime = new WaitForSecondsRealtime(lifeTime);
        }

        void OnEnable()
        {
            timeCounter = 0;
        }

        void Update()
        {
            if(timeCounter < lifeTime) {
                timeCounter += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
            } else {
                if(destroy) {
                    Destroy(gameObject);
                } else  {
                    gameObject.SetActive(false);
                }
            }
        }
    }
}
