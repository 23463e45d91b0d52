/*
 * Records one view model's screen visit into the shared ActivityHistory and then keeps its states,
 * process results and commands up to date. RegisterViewActivity must be called once, before
 * anything else. It creates the ViewActivity, links it back to an earlier entry through IDtoBack
 * and forward from the previous last entry through IDtoNext, and appends it. The other Register
 * methods and GetOrInitializeState write only while that entry is still the last in the history.
 * If it is not, VerifyRegistration fails, the writes do nothing, and GetOrInitializeState hands
 * back the initial value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Selnevel.IJ.Common.ViewModel.Properties;
using Selnevel.IJ.Common.Utility;

namespace Selnevel.IJ.Common.ViewModel.Activity
{
    internal class ActivityRegistrant : ContextBoundObject, IActivityRegistrant
    {
        private readonly string viewModelName;
        private ViewActivity currentViewActivity;

        public ActivityRegistrant(string viewModelName)
        {
            this.viewModelName = viewModelName;
        }

        public void RegisterViewActivity(bool isSkipOnBack)
        {
            if (currentViewActivity != null)
            {
                CrossModelHandler.TraceLog($"{viewModelName} is already registered");
                throw new InvalidOperationException();
            }

            // The newest entry is the screen being left. Navigated stamps its display time before
            // the new entry is added.
            var previousActivity = ActivityHistory.ListAllAsReadOnly().LastOrDefault();
            previousActivity?.Navigated();
            // If that screen's last recorded command was Back, this screen is the target of a back
            // navigation rather than a forward one.
            if (previousActivity?.ExecutedCommandList?.LastOrDefault()?.CommandType == ViewCommandType.Back)
            {
                // The new entry inherits the back target's own IDtoBack so the chain keeps
                // working. For example, after A→B→C, a Back from C finds C.IDtoBack = B's ID, and
                // the new entry gets B.IDtoBack = A's ID.
                var backActivity = ActivityHistory.ListAllAsReadOnly().FirstOrDefault(p => p.ID == previousActivity.IDtoBack);
                var iDtoBack = backActivity?.IDtoBack;
                // This branch is also taken when no entry matches IDtoBack. In that case the new
                // entry's ViewStateList is null, so later state calls store nothing and
                // GetOrInitializeState returns its initial value.
                if (backActivity?.ViewStateList == null)
                {
                    currentViewActivity = new ViewActivity(viewModelName, isSkipOnBack, NavigateState.OnBack, null, iDtoBack);
                }
                else
                {
                    // The list and its ViewState objects are copied, so assigning StateValue on
                    // this screen leaves the older entry as it was.
                    var sourceViewStateList = backActivity.ViewStateList.Select(v => new ViewState(v.StateName, v.StateValue)).ToList();
                    currentViewActivity = new ViewActivity(viewModelName, isSkipOnBack, NavigateState.OnBack, sourceViewStateList, iDtoBack);
                }
            }
            else
            {
                // Going forward, entries flagged IsSkipOnBack are passed over by following their
                // IDtoBack. For example, after A→B(skip), a new C gets IDtoBack = A's ID. The loop
                // stops at the first unflagged entry or when the chain runs out, which leaves
                // null.
                while (previousActivity != null && previousActivity.IsSkipOnBack)
                {
                    previousActivity = ActivityHistory.ListAllAsReadOnly().FirstOrDefault(p => p.ID == previousActivity?.IDtoBack);
                }

                var iDtoBack = previousActivity?.ID;
                currentViewActivity = new ViewActivity(viewModelName, isSkipOnBack, NavigateState.OnNext, iDtoBack);
            }

            // The last entry is read again because previousActivity may have moved back along the
            // chain. The entry that is actually newest is the one whose IDtoNext points at the new
            // one.
            previousActivity = ActivityHistory.LastOrDefault();
            if (previousActivity != null)
            {
                previousActivity.IDtoNext = currentViewActivity.ID;
            }

            // Adding only after linking means the history never holds an entry whose predecessor
            // lacks IDtoNext.
            ActivityHistory.Add(currentViewActivity);
            CrossModelHandler.TraceLog($"Register : {currentViewActivity}");
        }

        /// <summary>
        /// The first state with this name is returned. If none exists, initialValue is stored and
        /// returned, so a screen reached by Back gets the copied earlier value instead of
        /// initialValue.
        /// </summary>
        public object GetOrInitializeState(string propertyName, object initialValue)
        {
            if (!VerifyRegistration())
            {
                return initialValue;
            }

            var viewStateList = currentViewActivity?.ViewStateList;
            var viewState = viewStateList?.Find(p => p.StateName == propertyName);
            if (viewState == null)
            {
                viewStateList?.Add(new ViewState(propertyName, initialValue));
                return initialValue;
            }

            return viewState.StateValue;
        }

        /// <summary>
        /// Upsert by process name: a repeated name overwrites the earlier result instead of adding
        /// a second entry.
        /// </summary>
        public void RegisterProcessResult(string processName, object processResult)
        {
            if (!VerifyRegistration())
            {
                return;
            }

            var executedProcessList = currentViewActivity?.ExecutedProcessList;
            var viewProcess = executedProcessList?.Find(p => p.ProcessName == processName);
            if (viewProcess == null)
            {
                executedProcessList?.Add(new ViewProcess(processName, processResult));
            }
            else
            {
                viewProcess.ProcessResult = processResult;
            }
        }

        public void RegisterState(string propertyName, object value)
        {
            if (!VerifyRegistration())
            {
                return;
            }

            var viewStateList = currentViewActivity?.ViewStateList;
            var viewState = viewStateList?.Find(p => p.StateName == propertyName);
            if (viewState == null)
            {
                viewStateList?.Add(new ViewState(propertyName, value));
            }
            else
            {
                viewState.StateValue = value;
            }
        }

        /// <summary>
        /// Commands are always appended, so repeated executions of the same command each leave
        /// their own entry.
        /// </summary>
        public void RegisterCommand(string commandName, ViewCommandType commandType)
        {
            if (!VerifyRegistration())
            {
                return;
            }

            var viewCommandList = currentViewActivity?.ExecutedCommandList;
            viewCommandList?.Add(new ViewCommand(commandName, commandType));
        }

        /// <summary>
        /// Returns true only when this registrant's entry exists and is the newest in the history.
        /// Each failing check logs and throws InvalidOperationException, which the catch turns into
        /// false.
        /// </summary>
        private bool VerifyRegistration()
        {
            try
            {
                if (currentViewActivity == null)
                {
                    CrossModelHandler.TraceLog($"currentViewActivity is null : {viewModelName}");
                    throw new InvalidOperationException();
                }

                if (ActivityHistory.LastOrDefault() == null)
                {
                    CrossModelHandler.TraceLog($"ActivityHistory.LastOrDefault() is null {viewModelName}");
                    throw new InvalidOperationException();
                }

                var lastActivity = ActivityHistory.ListAllAsReadOnly().LastOrDefault();
                if (lastActivity == null || lastActivity.ID != currentViewActivity.ID)
                {
                    // The log tells apart an entry never added from one that a later screen has
                    // superseded.
                    if (ActivityHistory.ListAllAsReadOnly().FirstOrDefault(va => va.ID == currentViewActivity.ID) == null)
                    {
                        CrossModelHandler.TraceLog($"Not Registered {currentViewActivity.ID}");
                    }
                    else
                    {
                        CrossModelHandler.TraceLog($"LastActivity ID is not {currentViewActivity.ID}");
                    }

                    throw new InvalidOperationException();
                }
            }
            catch (InvalidOperationException)
            {
                return false;
            }

            return true;
        }
    }
}
