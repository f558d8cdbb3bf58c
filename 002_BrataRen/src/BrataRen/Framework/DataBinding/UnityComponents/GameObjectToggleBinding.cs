/*
 * Sets sceneObject active to the bound bool, or to its opposite when invert is set.
 */
using BrataRen.Framework.DataBinding.Core;
using UnityEngine;

namespace BrataRen.Framework.DataBinding.UnityComponents
{

	public class GameObjectToggleBinding : ComponentBinding<GameObject, bool>
	{
		public GameObject sceneObject;
		public bool invert;

		protected override void OnValueChanged(bool enable)
		{
			sceneObject.SetActive( invert ? !enable : enable);
		}
	}
}
