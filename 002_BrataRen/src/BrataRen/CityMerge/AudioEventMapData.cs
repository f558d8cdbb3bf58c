/*
 * Wrapper holding the list of AudioEvent id-and-filename pairs.
 */
using System.Collections.Generic;

namespace BrataRen.CityMerge
{
    public class AudioEventMapData
    {
        public List<AudioEvent> audioEvents;
    }
}
