/*
 * Global view model settings. Assign Settings once; each value falls back to a fixed default while
 * Settings is null or yields null.
 */
namespace Selnevel.IJ.Common.ViewModel.Properties
{
    public static class CommonViewModelSettings
    {
        public static ICommonViewModelSettings Settings { get; set; }
        public static int WaitTimeForAutoNavigated => Settings?.WaitTimeForAutoNavigated ?? 1500;

        public static string ExeLangID => Settings?.ExeLangID ?? "1033";

        public static string ExeLangCultureID => Settings?.ExeLangCultureID ?? "en-US";

        public static string ExeResidence => Settings?.ExeResidence ?? "america";
    }
}
