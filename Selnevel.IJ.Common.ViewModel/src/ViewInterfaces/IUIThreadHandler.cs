using System;

namespace Selnevel.IJ.Common.ViewModel.ViewInterfaces
{
    /// <summary>
    /// This provides the interface to process UI action on UIThead
    /// </summary>
    public interface IUIThreadHandler
    {
        /// <summary>
        /// Run on UI thread
        /// </summary>
        /// <param name="action">the action to run</param>
        void RunOnUIThread(Action action);

        /// <summary>
        /// Run on UI Thread
        /// </summary>
        /// <typeparam name="T">the return type</typeparam>
        /// <param name="func">the func method</param>
        /// <returns>the return of func</returns>
        T RunOnUIThread<T>(Func<T> func);
    }
}
