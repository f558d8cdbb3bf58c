using UnityEngine;

// Client component
namespace BrataRen.Framework.DataBinding.UnityComponents
{
    /// <summary>
    /// A binding that takes a float from context, limits it to a min/max and scales the game object in the X direction
    /// </summary>
    public class ScaleProgressBinding : ComponentBinding<Transform, float>
    {
        public Vector2 minMaxValues;

        override protected void OnValueChanged(float value)
        {
            // minMaxValues.x is the minimum and y the maximum; e.g. (0, 1) turns 1.4 into 1.
            value = Mathf.Clamp(value, minMaxValues.x, minMaxValues.y);
            // Only the X scale changes; Y and Z are kept.
            component.localScale = new Vector3(value, component.localScale.y, component.localScale.z);
        }
    }

}
