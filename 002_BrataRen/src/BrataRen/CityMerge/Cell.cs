/*
 * Plain record for one board cell: its view, coordinate, world and lock flags.
 */
using UnityEngine;

namespace BrataRen.CityMerge
{
    public class Cell
    {
        public GameObject view;
        public CityIntVector2 coordinate;
        public bool isUnlocked;
        public bool isTempLocked;
        public WorldArea.WorldType type;

    }
}
