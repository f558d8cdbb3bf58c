/*
 * Assigns bound sprites to a SpriteRenderer; the LoadResource override loads a Sprite from
 * Resources by path.
 */
using UnityEngine;
namespace BrataRen.Framework.DataBinding.UnityComponents
{
    public class SpriteBinding : ComponentBinding<SpriteRenderer, Sprite>
    {

        override protected Sprite LoadResource(string path)
        {
            return Resources.Load<Sprite>(path);
        }


        override protected void OnValueChanged(Sprite value)
        {
            component.sprite = value;
            Debug.Log("888888");
        }

    }


}
