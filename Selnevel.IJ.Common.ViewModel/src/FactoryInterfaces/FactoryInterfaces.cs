using System;
using System.Collections.Generic;
using Selnevel.IJ.Common.ViewModel.Base;

namespace Selnevel.IJ.Common.ViewModel.FactoryInterfaces
{
    /// <summary>
    /// This provides ViewModel factory interface for ViewModel initialization
    /// </summary>
    public interface IViewModelFactory
    {
        /// <summary>
        /// Get all the support ViewModel types
        /// </summary>
        IEnumerable<Type> ViewModelTypes { get; }
        
        /// <summary>
        /// Create ViewModel instance
        /// </summary>
        /// <param name="viewModelName">the name of ViewModel</param>
        /// <param name="windowHandler">the hanlder of window</param>
        /// <returns>returns the specific instance of IViewModelBase</returns>
        IViewModelBase CreateInstance(string viewModelName, object windowHandler);

        /// <summary>
        /// Clean ViewModel instance
        /// </summary>
        void Cleanup();
    }

    /// <summary>
    /// This provides AppUseCase factory interface for AppUseCase initialization
    /// </summary>
    public interface IAppUseCaseFactory
    {
        /// <summary>
        /// Create AppUseCase instance
        /// </summary>
        /// <param name="appUseCaseTypeList">the types of AppUseCase</param>
        /// <returns>returns the instances of AppUseCase</returns>
        IEnumerable<object> CreateAppUseCaseList(IEnumerable<Type> appUseCaseTypeList);

        /// <summary>
        /// Clean AppUseCase instance
        /// </summary>
        void Cleanup();
    }
}
