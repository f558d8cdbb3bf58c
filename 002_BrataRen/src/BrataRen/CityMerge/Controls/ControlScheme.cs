/*
 * Declares an empty class with no state and one parameterless constructor.
 */
using UnityEngine;

namespace BrataRen.CityMerge.Controls
{
	class ControlScheme
	{
		public ControlScheme()
		{
		}
	}
}
