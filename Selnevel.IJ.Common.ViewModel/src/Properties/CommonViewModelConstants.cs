namespace Selnevel.IJ.Common.ViewModel.Properties
{
    /// <summary>
    /// Language IDs are kept as strings, in the same form as CommonViewModelSettings.ExeLangID.
    /// </summary>
    internal static class CommonViewModelConstants
    {
        /// <summary>
        /// Arabic language ID
        /// </summary>
        internal static string ArabicLangID { get; } = "1025";
    }
}
