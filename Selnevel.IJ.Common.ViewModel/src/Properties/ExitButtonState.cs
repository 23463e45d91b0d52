/*
 * Two-valued flag for whether the exit button is disabled or enabled.
 */
namespace Selnevel.IJ.Common.ViewModel.Properties
{
    public enum ExitButtonState

    {
        Disable, Enable
    }
}
