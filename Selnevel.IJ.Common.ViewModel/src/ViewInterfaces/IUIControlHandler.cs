/*
 * Window operations a view layer supplies: enabling or disabling controls and the exit button,
 * showing, hiding, closing, or closing and rebooting.
 */
namespace Selnevel.IJ.Common.ViewModel.ViewInterfaces
{
    public interface IUIControlHandler
    {
        void DisableAllControls();
        void DisableExitButton();
        void EnableAllControls();
        void EnableExitButton();
        void HideWindow();
        void ShowWindow();

        void CloseWindow();
        void CloseWindowAndReboot();
    }
}
