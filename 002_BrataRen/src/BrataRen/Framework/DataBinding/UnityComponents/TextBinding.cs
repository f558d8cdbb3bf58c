/*
 * Writes each bound string unchanged into the UI Text component's text.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BrataRen.Framework.DataBinding.UnityComponents
{

    public class TextBinding : ComponentBinding<Text, string>
    {

        override protected void OnValueChanged(string value)
        {
            component.text = value;
        }

    }
}
