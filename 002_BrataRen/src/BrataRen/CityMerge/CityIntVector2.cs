/*
 * Serializable integer pair with value equality on x and y, used for building dimensions and grid
 * positions.
 */
using System;

namespace BrataRen.CityMerge
{
    [Serializable]
    public struct CityIntVector2
    {
        public int x;

        public int y;

        public CityIntVector2(int x, int y)
        {
            this.x = x;
            this.y = y;
        }

        public override bool Equals(object obj)
        {
            // Null and boxed values of any other type compare unequal.
            return obj is CityIntVector2 && this == (CityIntVector2)obj;
        }

        public static bool operator ==(CityIntVector2 a, CityIntVector2 b)
        {
            // Equal only when both coordinates match, e.g. (2,3) == (2,3) but (2,3) != (3,2).
            return a.x == b.x && a.y == b.y;
        }

        public static bool operator !=(CityIntVector2 a, CityIntVector2 b)
        {
            return a.x != b.x || a.y != b.y;
        }

        public override string ToString()
        {
            return string.Format("[CityIntVector2] x {0}, y {1}", x, y);
        }
    }
}
