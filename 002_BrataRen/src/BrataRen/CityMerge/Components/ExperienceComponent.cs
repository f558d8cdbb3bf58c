/*
 * Entitas game component carrying an integer experience gain for an entity.
 */
using Entitas;

namespace BrataRen.CityMerge.Components
{
	[Game]
	public class ExperienceComponent : IComponent
    {
        public int expGain;
    }
}
