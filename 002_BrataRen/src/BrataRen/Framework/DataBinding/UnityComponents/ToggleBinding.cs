/*
 * Sets the Toggle's isOn state to match each bound bool value.
 */
using UnityEngine;
using UnityEngine.UI;


namespace BrataRen.Framework.DataBinding.UnityComponents
{

    public class ToggleBinding : ComponentBinding<Toggle,bool>
    {

        override protected void OnValueChanged(bool value)
        {
            component.isOn = value;
        }

    }
}
