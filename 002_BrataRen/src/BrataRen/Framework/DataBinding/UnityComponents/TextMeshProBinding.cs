using TMPro;
using UnityEngine;

namespace BrataRen.Framework.DataBinding.UnityComponents
{


    /// <summary>
    /// Text binding with a format string; a formatted value starting with '@' is looked up as a
    /// context path.
    /// </summary>
    public class TextMeshProBinding : ComponentBinding<TextMeshProUGUI, string>
    {
        public Transform container;
        public string formatString = "{0}";

        override protected string LoadResource(string path)
        {
            return context.GetValue<string>(path);
        }


        override protected void OnValueChanged(string value)
        {
            //Enable or Disable the component depending on null text
            if (string.IsNullOrEmpty(value))
            {
                // Only editor debug runs show a placeholder; elsewhere the text component is
                // disabled.
                if(Application.isEditor && Debug.isDebugBuild) // If it's debug in editor tell me
                    component.text = "[NULL]";
                else // On device diable the text
                    component.enabled = false;
            }
            else
            {
                component.enabled = true;

                // A formatString without {0} still works but ignores the value.
                var input = string.Format(formatString, value);

                // The format is applied first, so the '@' may come from formatString rather than
                // the value.
                if (input[0] == '@') // Starts with '@' = it's a path to resolve
                {
                    string resource = LoadResource(input.Substring(1));

                    // With no container, an empty lookup is written as the text. A container hidden
                    // for an empty lookup shows again with the next text.
                    if (string.IsNullOrEmpty(resource) && container != null)
                    {
                        container.gameObject.SetActive(false);
                    }
                    else
                    {
                        if (container != null) container.gameObject.SetActive(true);
                        component.text = resource;                        
                    }
                }
                else
                {
                    if (formatString == "1")
                        component.text = value;
                    else
                        component.text = string.Format(formatString, value);
                }
            }
        }
    }
}
