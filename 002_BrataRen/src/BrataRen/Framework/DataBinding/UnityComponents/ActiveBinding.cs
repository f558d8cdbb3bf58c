/*
 * Shows or hides the first child of this RectTransform from a bound bool; the object needs at
 * least one child.
 */
using BrataRen.Framework.DataBinding.Core;
using UnityEngine;
using UnityEngine.UI;

namespace BrataRen.Framework.DataBinding.UnityComponents
{
    public class ActiveBinding : ComponentBinding<RectTransform, bool>
    {
        protected override void OnValueChanged(bool value)
        {
            component.GetChild(0).gameObject.SetActive(value);
        }
    }
}
