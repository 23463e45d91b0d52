using Selnevel.IJ.Common.ViewModel.Properties;
using Selnevel.IJ.Common.Utility;

namespace Selnevel.IJ.Common.ViewModel.ViewInterfaces
{
    /// <summary>
    /// This provides the interface for view windows to do navigation
    /// </summary>
    public interface INavigationHandler
    {
        /// <summary>
        /// Do navigate
        /// </summary>
        /// <param name="viewModelName">the name of ViewModel to navigate to</param>
        void Navigate(string viewModelName);

        /// <summary>
        /// Navigate to the top ViewModel
        /// </summary>
        void NavigateToTop();

    }
}
