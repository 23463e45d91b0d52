/*
 * Runs one view model's commands, navigation, popups and window control through a window handler,
 * and records what happens with an activity registrant. The window handler is cast once to each
 * handler interface; any interface it lacks stays null, and calls through it do nothing. Commands
 * from RegisterCommand share two flags. isExecutingCommand lets one run at a time, and
 * hasNavigated, set once navigation succeeds, refuses every later one. Cancelable processes run on
 * the thread pool, are polled for cancellation, and have their result recorded.
 */
using Selnevel.IJ.Common.Utility;
using Selnevel.IJ.Common.ViewModel.Activity;
using Selnevel.IJ.Common.ViewModel.ViewInterfaces;
using System;
using System.Threading;
using System.Threading.Tasks;
using Properties = Selnevel.IJ.Common.ViewModel.Properties; // インスタンス名が Properties になるので別名を付ける

namespace Selnevel.IJ.Common.ViewModel.Base
{
    public class ViewModelBaseCommand
    {
        /// <summary>
        /// May be null. Every use is null-guarded, so without it commands, states and process
        /// results are simply not recorded.
        /// </summary>
        private readonly IActivityRegistrant activityRegistrant;
        private readonly IRouteNavigator routeNavigator;
        private readonly INavigationHandler navigationHandler;
        private readonly IUIControlHandler uiControlHandler;
        private readonly IUIThreadHandler uiThreadHandler;
        private readonly IPopupHandler popupHandler;

        /// <summary>
        /// Set by the first InitializeActivity call. Later calls therefore neither register the
        /// activity again nor change isEnableExitButton.
        /// </summary>
        private bool isActivate;
        /// <summary>
        /// Decides whether SetExitButtonState enables or disables the exit button. It is also
        /// handed to the popup handler when hiding popups or resetting the processing timer.
        /// </summary>
        private bool isEnableExitButton;
        /// <summary>
        /// Never cleared in this class; once true, CanExecuteCommand refuses every command from
        /// RegisterCommand.
        /// </summary>
        private bool hasNavigated;
        /// <summary>
        /// True from the moment a RegisterCommand command passes its check until its action
        /// finishes on the thread pool.
        /// </summary>
        private bool isExecutingCommand;
        private readonly object syncObject = new object();
        /// <summary>
        /// Serializes starting the processing timer in PrepareForNavigate with the Navigate call in
        /// NavigateCommand.
        /// </summary>
        private readonly object syncObjectForNavigate = new object();

        internal ViewModelBaseCommand(IActivityRegistrant activityRegistrant, IRouteNavigator routeNavigator, object windowHandler)
        {
            this.activityRegistrant = activityRegistrant;
            this.routeNavigator = routeNavigator;
            this.navigationHandler = windowHandler as INavigationHandler;
            this.uiControlHandler = windowHandler as IUIControlHandler;
            this.uiThreadHandler = windowHandler as IUIThreadHandler;
            this.popupHandler = windowHandler as IPopupHandler;
        }

        internal void InitializeActivity(bool isSkipOnBack, bool isEnableExitButton)
        {
            if (isActivate) { return; }
            this.isEnableExitButton = isEnableExitButton;
            this.activityRegistrant?.RegisterViewActivity(isSkipOnBack);
            isActivate = true;
        }

        internal CommandExecutor RegisterCommand(Action action, string commandName, Properties.ViewCommandType commandType)
        {
            // The check and the flag are set together under syncObject, so two commands invoked at
            // once cannot both pass. The command is recorded before its action runs on the thread
            // pool, and Execute returns without waiting for it.
            return new CommandExecutor(() =>
            {
                lock (syncObject)
                {
                    if (!CanExecuteCommand(commandName)) { return; }
                    isExecutingCommand = true;
                }
                this.activityRegistrant?.RegisterCommand(commandName, commandType);
                this.CommandActionAsync(action);
            });
        }
        /// <summary>
        /// 内部的なコマンド（通常のコマンドとの違いは、UI要素の活性/非活性の制御をおこなわないこと）
        /// </summary>
        internal CommandExecutor RegisterInnerCommand(Action action, string commandName, Properties.ViewCommandType commandType)
        {
            // Runs synchronously on the caller's thread and skips the hasNavigated and
            // isExecutingCommand checks, so it still runs while another command is executing or
            // after navigation.
            return new CommandExecutor(() =>
            {
                this.activityRegistrant?.RegisterCommand(commandName, commandType);
                action?.Invoke();
            });
        }

        internal T GetViewStateProperty<T>(ref T field, T initialValue, string propertyName)
        {
            // The value held by the registrant replaces the field, so the field mirrors the
            // recorded state; without a registrant it is the initial value.
            field = this.activityRegistrant == null ? initialValue : (T)this.activityRegistrant.GetOrInitializeState(propertyName, initialValue);
            return field;
        }

        /// <summary>
        /// Only records value with the registrant. The field passed in is returned as it came and
        /// is not assigned here.
        /// </summary>
        internal T SetViewStateProperty<T>(T field, T value, string propertyName)
        {
            this.activityRegistrant?.RegisterState(propertyName, value);
            return field;
        }

        internal void NavigateCommand(Properties.ViewCommandType commandType)
        {
            // Next asks the route navigator for the target and Back looks it up in the activity
            // history; any other type keeps the empty name. Without a route navigator, Next yields
            // null.
            var navigateToViewModelName = string.Empty;
            if (commandType == Properties.ViewCommandType.Next)
            {
                navigateToViewModelName = routeNavigator?.GetNextViewModelName();
            }
            else if (commandType == Properties.ViewCommandType.Back)
            {
                navigateToViewModelName = RouteNavigatorBase.GetBackViewModelName();
            }
            // An ArgumentNullException from Navigate is logged and hasNavigated stays false, so
            // commands remain allowed. Other exceptions propagate and also leave hasNavigated
            // false.
            try
            {
                lock (syncObjectForNavigate)
                {
                    navigationHandler?.Navigate(navigateToViewModelName);
                }
            }
            catch (ArgumentNullException ex)
            {
                CrossModelHandler.TraceLog(ex.StackTrace);
                return;
            }
            hasNavigated = true;
        }

        internal void NavigateToTop()
        {
            // Starts the processing timer and popup check before handing control to the handler.
            PrepareForNavigate();
            navigationHandler?.NavigateToTop();
        }

        internal void SetExitButtonState()
        {
            if (isEnableExitButton)
            {
                uiControlHandler?.EnableExitButton();
            }
            else
            {
                uiControlHandler?.DisableExitButton();
            }
        }

        /// <summary>
        /// 処理中ポップアップの表示
        /// </summary>
        internal void ShowPopupDialog<T>(T popupType)
        {
            (this.popupHandler as IPopupHandler<T>)?.ShowPopupDialog(popupType);
        }

        /// <summary>
        /// 処理中ポップアップの非表示
        /// </summary>
        internal void HidePopupDialog()
        {
            popupHandler?.HidePopupDialog(this.isEnableExitButton);
        }

        internal T1 ShowMessageBox<T1, T2>(T2 messageBoxType, string message)
        {
            // If the popup handler does not implement IPopupHandler<T1, T2>, this returns
            // default(T1), for example false for bool or null for a reference type.
            if (this.popupHandler is IPopupHandler<T1, T2> controller)
            {
                return controller.ShowMessageBox(messageBoxType, message);
            }
            return default(T1);
        }

        internal void PrepareForNavigate()
        {
            lock (syncObjectForNavigate)
            {
                popupHandler?.StartProcessingViewTimer();
                // The timer starts inside the lock, but the queued popup check runs later on a
                // pool thread, outside the lock.
                Task.Run(() =>
                {
                    this.popupHandler?.ShowProcessingPopupIfNeeded();
                });
            }
        }

        internal void StopPreparingNavigate()
        {
            // Resets the timer started by PrepareForNavigate and passes along the exit-button
            // flag.
            popupHandler?.ResetProcessingViewTimer(isEnableExitButton);
        }

        /// <summary>
        /// Exitボタン活性
        /// </summary>
        internal void EnableExitButton()
        {
            uiControlHandler?.EnableExitButton();
        }

        /// <summary>
        /// Exitボタン非活性
        /// </summary>
        internal void DisableExitButton()
        {
            uiControlHandler?.DisableExitButton();
        }

        internal void HideWindow()
        {
            uiControlHandler?.HideWindow();
        }

        internal void ShowWindow()
        {
            uiControlHandler?.ShowWindow();
        }

        internal void CloseWindow()
        {
            uiControlHandler?.CloseWindow();
        }

        internal void CloseWindowAndReboot()
        {
            uiControlHandler?.CloseWindowAndReboot();
        }

        internal void RunOnUIThread(Action action)
        {
            uiThreadHandler?.RunOnUIThread(action);
        }

        /// <summary>
        /// キャンセル可能な処理。
        /// </summary>
        /// <param name="processName">ViewProcessResult の処理名</param>
        /// <param name="process">実行する処理</param>
        /// <param name="cancelToken">キャンセルトークン</param>
        internal async Task RunCancelableProcess(Func<object> process, string processName, Action cancelProcess, CancellationTokenSource cancelToken)
        {
            // ConfigureAwait(false) lets the registration continue on a pool thread instead of the
            // caller's context. The recorded result is either the process's own return value or
            // Canceled or Failed from RunCancelableTask.
            var result = await RunCancelableTask(process, cancelProcess, cancelToken).ConfigureAwait(false);
            this.activityRegistrant?.RegisterProcessResult(processName, result);
        }

        internal static bool IsTokenCancelledOrDisposed(CancellationTokenSource cancelToken)
        {
            // A missing token counts as cancelled, so RunCancelableTask cancels on its first poll
            // if the process is still running.
            if (cancelToken == null) { return true; }
            try
            {
                // Reading Token throws ObjectDisposedException once the source has been disposed.
                var token = cancelToken.Token;
                return token.IsCancellationRequested;
            }
            catch (ObjectDisposedException)
            {
                // キャンセル中に、ページを離れると Dispose されることがある。
                return true;
            }
        }

        private Task CommandActionAsync(Action action)
        {
            return Task.Run(() =>
            {
                uiControlHandler?.DisableAllControls();
                try
                {
                    action?.Invoke();
                }
                finally
                {
                    // Also when the action throws. Cleared without syncObject; CanExecuteCommand
                    // relies on this to see the flag drop while it holds that lock.
                    uiControlHandler?.EnableAllControls();
                    isExecutingCommand = false;
                }
            });
        }

        private static Task<object> RunCancelableTask(Func<object> process, Action cancelProcess, CancellationTokenSource cancelToken)
        {
            return Task.Run<object>(() =>
            {
                // The process runs on its own task while this one polls it every 10 ms. On
                // cancellation, cancelProcess is invoked and Canceled is returned at once without
                // waiting, so the process task may keep running. For example, a process that takes
                // 35 ms is polled about four times.
                var t = Task.Run(process);
                while (!t.IsCompleted)
                {
                    if (IsTokenCancelledOrDisposed(cancelToken))
                    {
                        cancelProcess?.Invoke();
                        return Properties.ViewProcessResult.Canceled;
                    }
                    Thread.Sleep(10);
                }

                // A completed process passes its result through. A faulted one gives Failed, and a
                // cancelled task reaches the default branch and also gives Failed.
                switch (t.Status)
                {
                    case TaskStatus.RanToCompletion:
                        return t.Result;
                    case TaskStatus.Faulted:
                        CrossModelHandler.TraceLog("t.Status is Faulted");
                        return Properties.ViewProcessResult.Failed;
                    default:
                        CrossModelHandler.TraceLog("t.Status is Execption");
                        return Properties.ViewProcessResult.Failed;
                }
            });
        }

        /// <summary>
        /// 実際にコマンドを実行できるかチェックし、実行できない場合は引数付きの Log を出力する。
        /// </summary>
        private bool CanExecuteCommand(string commandName)
        {
            // Called with syncObject held, from RegisterCommand. After navigation every command is
            // refused.
            if (hasNavigated) { CrossModelHandler.TraceLog($"Ignore {commandName} (Already Excuted NavigateCommand)"); return false; }
            if (isExecutingCommand)
            {
                // AutoNavigateCommand is not dropped while another command runs. It retries every
                // 10 ms until isExecutingCommand clears, still holding syncObject, so no other
                // command can start in the meantime. All other commands are logged and ignored.
                if (nameof(ViewModelBase.AutoNavigateCommand) == commandName)
                {
                    Thread.Sleep(10);
                    return CanExecuteCommand(commandName);
                }
                else
                {
                    CrossModelHandler.TraceLog($"Ignore {commandName} (Excuting Command)"); return false;
                }
            }
            return true;
        }
    }
}
