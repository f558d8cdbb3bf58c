using System;
using BrataRen.Framework.Logger;

namespace BrataRen.CityMerge.Logging
{
    public class DebugLogging
    {
        /// <summary>
        /// There are no arguments to format, so the text is written as it is, braces included.
        /// </summary>
        public static void DebugFormat(string log)
        {
            GGLogger.GetLogWriter("Global").Debug(log);
        }
    }
}
