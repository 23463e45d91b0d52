using Selnevel.IJ.Common.ViewModel.Properties;

namespace Selnevel.IJ.Common.ViewModel.Base
{
    /// <summary>
    /// This provides the route info for ViewModels to do route navigating.
    /// </summary>
    public interface IRouteNavigator
    {
        /// <summary>
        /// Get the ViewModel name for the next route navigating
        /// </summary>
        /// <returns>Returns ViewModel name for the next route navigating</returns>
        string GetNextViewModelName();
    }
}
