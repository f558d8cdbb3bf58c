/*
 * Puts sprites on a UI Image. A string starting with '@' names a Resources path, and the Sprite
 * loaded from the rest of the string is stored in the context at internalPath. Sprites passed to
 * OnValueChanged are assigned to the Image, and setNativeSize also resizes the Image to fit the
 * sprite.
 */
using BrataRen.CityMerge.WorldArea;
using UnityEngine;
using UnityEngine.UI;


namespace BrataRen.Framework.DataBinding.UnityComponents
{

    public class ImageBinding : ComponentBinding<Image, Sprite>
    {

        public bool setNativeSize;        

        override protected Sprite LoadResource(string path)
        {
            return Resources.Load<Sprite>(path);
        }

        override protected void OnValueChanged(Sprite value)
        {
            component.sprite = value;
            if (setNativeSize)
            {
                component.SetNativeSize();
            }
        }

        override protected bool ProcessValueString(string newValue)
        {
            if( string.IsNullOrEmpty(newValue))
                return false;
            if (newValue[0] == '@') // Starts with '@' = it's a sprite resource to load
            {
                // For "@icons/star", Substring(1) gives "icons/star"; a load that finds nothing
                // still stores its null result and returns true.
                var resource = LoadResource(newValue.Substring(1));
                context.SetValue(internalPath, resource, WorldType.First);
                Utils.DBLogger.LogFormat("Processing resource link string: {0} in Context", newValue);
                return true;
            }
            return false;
        }

        override protected bool ProcessValueSprite(Sprite newValue)
        {
            return false;
        }

    }

}
