/*
 * Wrapper whose root list holds the CrateVO entries.
 */
using System.Collections.Generic;

namespace BrataRen.CityMerge
{
    public class CrateData
    {
        public List<CrateVO> root;
    }
}
