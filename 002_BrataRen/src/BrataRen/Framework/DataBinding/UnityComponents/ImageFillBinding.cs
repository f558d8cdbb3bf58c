/*
 * Animates an Image's fill amount toward each bound value. OnValueChanged clamps the value to 0–1
 * and restarts the interpolation from the previous target, and Update lerps over
 * fillAnimationLength seconds.
 */
using UnityEngine;
using UnityEngine.UI;


namespace BrataRen.Framework.DataBinding.UnityComponents
{

    public class ImageFillBinding : ComponentBinding<Image, float>
    {
        private float targetValue = 0;
        private float fromValue = 0;

        private float timeCount = 0;
        [SerializeField]
        private float fillAnimationLength;



        void Update()
        {
            if (timeCount < 1)
            {
                component.fillAmount = Mathf.Lerp(fromValue, targetValue, timeCount);
                // timeCount runs from 0 to 1, so with a length of 0.5 s it advances by twice the
                // frame time.
                timeCount += Time.deltaTime / fillAnimationLength;
            }
            else
                component.fillAmount = targetValue;
        }


        override protected void OnValueChanged(float value)
        {
            value = Mathf.Clamp01(value);
            fromValue = targetValue;
            targetValue = value;
            timeCount = 0;
        }
    }
}
