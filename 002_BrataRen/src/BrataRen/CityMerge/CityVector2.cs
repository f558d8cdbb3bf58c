/*
 * Serializable float pair with a readable ToString. Unlike CityIntVector2, it defines no custom
 * equality.
 */
using System;
using UnityEngine;

namespace BrataRen.CityMerge
{
    [Serializable]
    public struct CityVector2
    {
        public float x;

        public float y;

        public CityVector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public override string ToString()
        {
            return string.Format("[CityVector2] x {0}, y {1}", x, y);
        }
    }
}
