/*
 * Base for per-view navigators that choose the next view model from the activity history.
 * Subclasses read the latest commands, processes and states through the static members, which are
 * served by ActivityHistory.
 */
using Selnevel.IJ.Common.ViewModel.Activity;
using System.Collections.Generic;
using System.Linq;

namespace Selnevel.IJ.Common.ViewModel.Base
{
    /// <summary>
    /// ViewModelを遷移に使うので、Baeの実装にする
    /// </summary>
    public abstract class RouteNavigatorBase : IRouteNavigator
    {
        public abstract string GetNextViewModelName();

        protected static IEnumerable<ViewCommand> LastCommandList => ActivityHistory.LastCommandListAsClone;

        protected static IEnumerable<ViewProcess> LastProcessList => ActivityHistory.LastProcessListAsClone;

        protected static IEnumerable<ViewState> LastStateList => ActivityHistory.LastStateListAsClone;

        protected static ViewCommand LastCommand => ActivityHistory.LastCommandAsClone;

        protected static ViewProcess LastProcess => ActivityHistory.LastProcessAsClone;

        protected static ViewState LastState => ActivityHistory.LastStateAsClone;

        /// <summary>
        /// Takes the last activity's IDtoBack and finds the activity with that ID in the full
        /// history. The result is null when the history is empty, when there is no back ID, or when
        /// no activity matches.
        /// </summary>
        public static string GetBackViewModelName()
        {
            var backViewActivityID = ActivityHistory.LastOrDefault()?.IDtoBack;
            if (backViewActivityID == null) { return null; }
            var backViewActivity = ActivityHistory.ListAllAsReadOnly()?.FirstOrDefault(p => p.ID == backViewActivityID);
            return backViewActivity?.ViewModelName;
        }
    }
}
