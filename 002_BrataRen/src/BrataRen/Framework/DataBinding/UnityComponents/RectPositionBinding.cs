/*
 * Moves the RectTransform's local position to (-25, -20, 0) when the bound bool is true and to (0,
 * -20, 0) when false.
 */
using UnityEngine;

namespace BrataRen.Framework.DataBinding.UnityComponents
{
    public class RectPositionBinding : ComponentBinding<RectTransform, bool>
    {

        override protected void OnValueChanged(bool value)
        {
            float x = value ? -25 : 0;
            component.gameObject.GetComponent<RectTransform>().localPosition = new Vector3(x, -20, 0);
        }

    }
}
