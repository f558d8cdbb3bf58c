/*
 * Copies each bound Color32 value straight onto the color of the Image component.
 */
using UnityEngine;
using UnityEngine.UI;


namespace BrataRen.Framework.DataBinding.UnityComponents
{

    public class ImageColorBinding : ComponentBinding<Image, Color32>
    {

        override protected void OnValueChanged(Color32 newValue)
        {
            component.color = newValue;
        }

    }

}
