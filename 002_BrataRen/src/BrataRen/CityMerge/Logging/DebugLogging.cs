using System;
using BrataRen.Framework.Logger;

namespace BrataRen.CityMerge.Logging
{
    public class DebugLogging
    {
        /// <summary>
        /// Formats with no arguments, so braces in the log text can make string.Format throw.
        /// </summary>
        public static void DebugFormat(string log)
        {
            GGLogger.GetLogWriter("Global").Debug(string.Format(log, Array.Empty<object>()));
        }
    }
}
