/*
 * Holds the settings and constants the app supplies, behind static properties; readers fall back
 * to "1033" or a one-item RTL list while nothing is assigned.
 */
using System.Collections.Generic;

namespace Selnevel.IJ.Common.View.Properties
{
    public static class CommonViewSettings
    {
        public static ICommonViewSettings Settings { get; set; }

        public static string ExeLangID => Settings?.ExeLangID ?? "1033";
    }

    public static class CommonViewConstants
    {
        public static ICommonViewConstants Constants { get; set; }

        /// <summary>
        /// While Constants is null, each read builds a new list, so anything added to the returned
        /// list is lost.
        /// </summary>
        internal static List<string> RTLLangIDList => Constants?.RTLLangIDList ?? new List<string>() { "1025" };
    }

    public interface ICommonViewConstants
    {
        List<string> RTLLangIDList { get; }
    }

    public interface ICommonViewSettings
    {
        string ExeLangID { get; set; }
    }
}
