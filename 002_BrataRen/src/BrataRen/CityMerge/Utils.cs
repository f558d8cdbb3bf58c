using System;
using UnityEngine.EventSystems;

namespace BrataRen.CityMerge
{
    public static class Utils
    {
        private static readonly string[] Suffixes = { "", "K", "M", "B", "T", "Q" };

        /// <summary>
        /// Scales value down by thousands into formattedValue and returns the suffix that goes
        /// with it: 1500000 gives 1.5 and "M".
        /// </summary>
        public static string GetFormattedValue(double value, ref double formattedValue)
        {
            int suffix = 0;
            formattedValue = value;
            while (Math.Abs(formattedValue) >= 1000d && suffix < Suffixes.Length - 1)
            {
                formattedValue /= 1000d;
                suffix++;
            }
            return Suffixes[suffix];
        }

        /// <summary>
        /// The value with its suffix, rounded to the given significant digits: 12345 with 3 digits
        /// gives "12.3K".
        /// </summary>
        public static string FormatSigDigits(double value, int digits)
        {
            double scaled = value;
            string suffix = GetFormattedValue(value, ref scaled);
            int integerDigits = Math.Abs(scaled) < 1d ? 1 : (int) Math.Floor(Math.Log10(Math.Abs(scaled))) + 1;
            return Math.Round(scaled, Math.Max(0, digits - integerDigits)) + suffix;
        }

        /// <summary>
        /// True while the pointer is over a UI object of the event system.
        /// </summary>
        public static bool IsUIObject(EventSystem current)
        {
            return current != null && current.IsPointerOverGameObject();
        }
    }
}
