/*
 * Data holder listing grid positions used for tutorial crates.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BrataRen.CityMerge
{
public class TutorialCrates {
	public List<CityIntVector2> positions;

}
}
