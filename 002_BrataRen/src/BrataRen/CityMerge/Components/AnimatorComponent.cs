/*
 * Entitas game-context component giving an entity a Unity Animator reference.
 */
using Entitas;
using UnityEngine;

namespace BrataRen.CityMerge.Components
{
	[Game]
	public class AnimatorComponent : IComponent
    {
        public Animator animator;
    }
}
