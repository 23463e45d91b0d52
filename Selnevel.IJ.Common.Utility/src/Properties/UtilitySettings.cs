/*
 * Static holders for injected language settings and constants, each with a fallback when nothing
 * was injected: ExeLangID defaults to "1033", and the right-to-left list to one entry, "1025".
 */
using System.Collections.Generic;

namespace Selnevel.IJ.Common.Utility.Properties
{
    public static class UtilitySettings
    {
        public static IUtilitySettings Settings { get; set; }

        public static string ExeLangID => Settings?.ExeLangID ?? "1033";
    }

    public static class UtilityConstants
    {
        public static IUtilityConstants Constants { get; set; }

        /// <summary>
        /// The fallback list is built anew on each read.
        /// </summary>
        internal static List<string> RTLLangIDList => Constants?.RTLLangIDList ?? new List<string>() { "1025" };

        internal static string LeftToRightMark { get; } = "\u200E";
    }

    public interface IUtilityConstants
    {
        List<string> RTLLangIDList { get; }
    }

    public interface IUtilitySettings
    {
        string ExeLangID { get; set; }
    }
}
