namespace Selnevel.IJ.Common.ViewModel.Properties
{
    /// <summary>
    /// This provides view process results
    /// </summary>
    public enum ViewProcessResult
    {
        /// <summary>
        /// Empty is the default value, meaning no result has been recorded yet.
        /// </summary>
        Empty,
        Success,
        Failed,
        Canceled
    }

    /// <summary>
    /// Empty is the default value for an unset command; the three End values close the wizard in
    /// different ways.
    /// </summary>
    public enum ViewCommandType
    {
        Empty,
        Back,
        Next,
        BackToTop,
        ShowDialog,
        HideDialog,
        OpenWeb,
        SetupSuccessEnd,
        SetupFailEnd,
        RebootEnd,
        OpenWebAndSetupFailEnd,
        Other
    }

    /// <summary>
    /// Skip back result of ViewModel
    /// </summary>
    public enum SkipBackState
    {
        NotSkip,
        Skip
    }

    /// <summary>
    /// This provides navigation state for ViewModels
    /// </summary>
    public enum NavigateState
    {
        /// <summary>
        /// Empty is the default before any Back or Next has happened.
        /// </summary>
        Empty,
        OnBack,
        OnNext
    }

    /// <summary>
    /// This provides message box return types
    /// </summary>
    public enum MessageBoxReturnType
    {
        /// <summary>
        /// None is the default, returned when no button choice was made.
        /// </summary>
        None,
        Cancel,
        No,
        Ok,
        Yes,
    }

    public interface ICommonViewModelSettings
    {
        /// <summary>
        /// The unit of this wait is not fixed by the interface.
        /// </summary>
        int WaitTimeForAutoNavigated { get; set; }
        string ExeLangID { get; set;  }
        string ExeLangCultureID { get; set; }
        string ExeResidence { get; set; }
    }
}
