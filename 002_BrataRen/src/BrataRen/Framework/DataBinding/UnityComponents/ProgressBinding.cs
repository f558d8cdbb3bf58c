/*
 * Writes the bound float directly to the Image fill amount, with no clamping or animation.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BrataRen.Framework.DataBinding.UnityComponents
{
    public class ProgressBinding : ComponentBinding<Image, float>
    {

        override protected void OnValueChanged(float value)
        {
            component.fillAmount = value;
        }

    }
}
