/*
 * Puts a bound Sprite on this object's Image. The assignment is skipped when the same sprite is
 * already shown, and the image is resized to the sprite when setNativeSize is set.
 */
namespace BrataRen.Framework.DataBinding.UnityComponents
{
    using Core;
    using UnityEngine;
    using UnityEngine.UI;

    public class BuildingImageBinding : ComponentBinding<Image, Sprite>
    {
        public bool setNativeSize;

        /// <summary>
        /// Sprites need no loading, so the bound sprite itself is returned.
        /// </summary>
        protected override Sprite LoadResource(Sprite sprite)
        {
            Debug.Log("bbbb "+sprite.name);
            return sprite;
        }

        protected override void OnValueChanged(Sprite value)
        {
            if (value == component.sprite) return;
            component.sprite = value;
            
            // A null value clears the image, and has no name to log.
            Debug.Log("aaaaaa "+(value != null ? value.name : null));
            
            if (setNativeSize)
            {
                component.SetNativeSize();
            }
        }
    }
}
