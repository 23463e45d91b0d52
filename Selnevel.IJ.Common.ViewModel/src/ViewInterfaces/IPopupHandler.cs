namespace Selnevel.IJ.Common.ViewModel.ViewInterfaces
{
    /// <summary>
    /// This provides the inerface for Popup
    /// </summary>
    /// <typeparam name="T1">Message type</typeparam>
    /// <typeparam name="T2">Box type</typeparam>
    public interface IPopupHandler<T1,T2>
    {
        /// <summary>
        /// Display message box
        /// </summary>
        /// <param name="messageBoxType">Message Box type</param>
        /// <param name="message">the message to display</param>
        /// <returns>the return type of message box</returns>
        T1 ShowMessageBox(T2 messageBoxType, string message);
    }

    /// <summary>
    /// This provides the inerface for Popup
    /// </summary>
    /// <typeparam name="T3">Popup Dialog</typeparam>
    public interface IPopupHandler<T3>
    {
        /// <summary>
        /// Display popup dialog
        /// </summary>
        /// <param name="popupType">the type of popup dialog</param>
        void ShowPopupDialog(T3 popupType);
    }

    /// <summary>
    /// The bool arguments decide whether the exit button is enabled again once the pop-up is hidden
    /// or the timer is reset.
    /// </summary>
    public interface IPopupHandler
    {
        void HidePopupDialog(bool isEnableExitButton);
        /// <summary>
        /// Starting the timer comes first; ShowProcessingPopupIfNeeded then decides from it whether
        /// to show the processing pop-up.
        /// </summary>
        void StartProcessingViewTimer();
        void ShowProcessingPopupIfNeeded();
        void ResetProcessingViewTimer(bool isEnableExitButton);
    }
}
