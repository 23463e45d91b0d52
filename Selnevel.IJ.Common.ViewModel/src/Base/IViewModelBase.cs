using System;
using System.Threading.Tasks;
using Selnevel.IJ.Common.ViewModel.Properties;

namespace Selnevel.IJ.Common.ViewModel.Base
{
    /// <summary>
    /// This provides the interface for all ViewModels
    /// </summary>
    public interface IViewModelBase : IDisposable
    {
        /// <summary>
        /// Settable through the interface so the view side can report whether a pop-up is open.
        /// </summary>
        bool IsPopupShow { get; set; }
        
        /// <summary>
        /// This is the common procedure for any View navigated
        /// </summary>
        Task OnNavigatedAsync();

        /// <summary>
        /// Get-only here; each view model supplies its own executor for the quit button.
        /// </summary>
        CommandExecutor DefaultQuitButtonCommand { get;}
    }
}
