/*
 * Serves as the abstract base for screen view models. The constructor picks a ViewModelBaseCommand
 * and a use-case list out of objectArgs. It registers the standard next, back, auto-navigate, quit
 * and dialog-button commands through that helper, then initializes activity recording with the
 * skip and exit flags. Navigation commands run an optional pre-process as a cancellable task,
 * block until it finishes, and then navigate. OnNavigatedAsync runs StartupProcess and pads the
 * wait to a configured minimum. Almost every member forwards to ViewModelCommand and does nothing
 * when it is null. A static focus flag and its change event are shared by all view models.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Selnevel.IJ.Common.ViewModel.Activity;
using Selnevel.IJ.Common.ViewModel.Base;
using Selnevel.IJ.Common.ViewModel.Properties;
using Selnevel.IJ.Common.Utility;

namespace Selnevel.IJ.Common.ViewModel.Base
{
    /// <summary>
    ///     Viewモデルのベースとなる抽象クラスです。
    /// </summary>
    public abstract class ViewModelBase : BindablePropertyBase, IViewModelBase, IDisposable
    {
        /// <summary>
        ///     すべての画面部品がフォーカス可能状態＆デフォルトボタンになるかどうかです。
        /// </summary>
        private static bool isEnableFocusAndDefaultInWindowContents = true;

        /// <summary>
        ///     使用するAPPのUseCase群を保持します。
        /// </summary>
        private readonly IEnumerable<object> appUseCaseList;

        /// <summary>
        ///     オブジェクトが既に破棄されているかどうかを取得または設定します。
        /// </summary>
        private bool disposed;

        /// <summary>
        ///     ポップアップ要素（ポップアップ、ローディング）が出てるかどうかを設定します。
        /// </summary>
        private bool isPopupShow;

        /// <summary>
        ///     <see cref="ViewModelBase"/> クラスの静的コンストラクタです。
        /// </summary>
        static ViewModelBase()
        {
            // Attaching an empty handler once means the event always has at least one subscriber.
            IsEnableFocusAndDefaultInWindowContentsChanged += (sender, e) => { };
        }

        /// <summary>
        /// Each token source is paired with one cancellable process: startup, pre-next, pre-back
        /// and pre-auto-navigate. Dispose disposes all four and sets them to null.
        /// </summary>
        protected CancellationTokenSource OnStartupCancelToken { get; set; } = new CancellationTokenSource();

        protected CancellationTokenSource OnPreNextCancelToken { get; set; } = new CancellationTokenSource();

        protected CancellationTokenSource OnPreBackCancelToken { get; set; } = new CancellationTokenSource();

        protected CancellationTokenSource OnPreAutoNavigateCancelToken { get; set; } = new CancellationTokenSource();
        /// <summary>
        /// The event is static and raised with a null sender, so handlers cannot tell which view
        /// model changed the flag.
        /// </summary>
        public static event EventHandler IsEnableFocusAndDefaultInWindowContentsChanged;

        /// <summary>
        /// Static: a change affects every view model. The setter raises the event on every
        /// assignment, even when the value is unchanged.
        /// </summary>
        public static bool IsEnableFocusAndDefaultInWindowContents
        {
            get
            {
                return isEnableFocusAndDefaultInWindowContents;
            }

            set
            {
                isEnableFocusAndDefaultInWindowContents = value;
                OnPropertyChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        ///     <see cref = "ViewModelBase"/> が実装（Implements）するViewから使用する
        ///     コマンド群を保持する<see cref = "ViewModelBaseCommand"/> を取得します。
        /// </summary>
        public ViewModelBaseCommand ViewModelCommand { get; }

        /// <summary>
        ///     ウインドウ表示時に<see cref = "NextButton"/>にフォーカスを当て
        ///     <see cref = "NextButton"/>を押下された時に実行するコマンドです。
        /// </summary>
        public virtual CommandExecutor DefaultNextButtonCommand { get; set; }

        /// <summary>
        ///     ウインドウ表示時に<see cref = "BackButton"/>にフォーカスを当て
        ///     <see cref = "BackButton"/>を押下された時に実行するコマンドです。
        /// </summary>
        public virtual CommandExecutor DefaultBackButtonCommand { get; set; }

        /// <summary>
        /// Runs PreAutoNavigateProcess with its own cancel action and token, then navigates forward
        /// like the Next button.
        /// </summary>
        public virtual CommandExecutor AutoNavigateCommand { get; set; }

        /// <summary>
        /// Navigates forward with no pre-process and no cancellation.
        /// </summary>
        public virtual CommandExecutor InnerGotoNextCommand { get; set; }

        /// <summary>
        ///     ウインドウ表示時に<see cref = "QuitButton"/>にフォーカスを当て、
        ///     <see cref = "QuitButton"/>を押下された時に実行するコマンドです。
        /// </summary>
        public virtual CommandExecutor DefaultQuitButtonCommand { get; }

        /// <summary>
        ///     ポップアップウインドウの<see cref = "PopupViewOkButton"/>を押下された時に
        ///     実行するためのコマンドを保持します。
        /// </summary>
        public virtual CommandExecutor InnerMessageBoxOkCommand { get; set; }

        /// <summary>
        ///     ポップアップウインドウの<see cref = "PopupViewCancelButton"/>を押下された時に
        ///     実行するためのコマンドを保持します。
        /// </summary>
        public virtual CommandExecutor InnerMessageBoxCancelCommand { get; set; }

        /// <summary>
        ///     ポップアップウインドウの<see cref = "PopupViewYesButton"/>を押下された時に
        ///     実行するためのコマンドを保持します。
        /// </summary>
        public virtual CommandExecutor InnerMessageBoxYesCommand { get; set; }

        /// <summary>
        ///     ポップアップウインドウの<see cref = "PopupViewNoButton"/>を押下された時に
        ///     実行するためのコマンドを保持します。
        /// </summary>
        public virtual CommandExecutor InnerMessageBoxNoCommand { get; set; }

        /// <summary>
        ///     UIから呼び出されとき、前処理実行メソッドが空だったとき、
        ///     実行されるメソッドを保持するデリゲートです。
        /// </summary>
        public virtual Func<object> StartupProcess { get; set; }

        /// <summary>
        ///     画面に処理内容が表示され、そして画面をキャンセルした時、
        ///     実行されるメソッドを保持するデリゲートです。
        /// </summary>
        protected virtual Action CancelPreNextProcess { get; set; }

        /// <summary>
        ///     画面に処理内容が表示され、そして画面をキャンセルした時、
        ///     実行されるメソッドを保持するデリゲートです。
        /// </summary>
        protected virtual Action CancelPreBackProcess { get; set; }

        /// <summary>
        ///     初期処理が重い場合のキャンセル処理
        /// </summary>
        protected virtual Action CancelPreAutoNavigateProcess { get; set; }

        /// <summary>
        ///     画面に処理内容が表示され、そして画面をキャンセルした時、
        ///     実行されるメソッドを保持するデリゲートです。
        /// </summary>
        protected virtual Action CancelStartupProcess { get; set; }

        /// <summary>
        ///     UIから次画面or前画面への処理を非同期で実行するメソッドを保持します。
        /// </summary>
        public virtual Func<object> PreNextProcess { get; set; }

        /// <summary>
        ///     UIから前画面への処理を非同期で実行するメソッドを保持します。
        /// </summary>
        public virtual Func<object> PreBackProcess { get; set; }

        /// <summary>
        ///     非同期で実行するメソッドを保持します。
        /// </summary>
        public virtual Func<object> PreAutoNavigateProcess { get; set; }

        /// <summary>
        ///     ポップアップ表示状態を取得または設定します。
        /// </summary>
        public virtual bool IsPopupShow
        {
            get
            {
                return isPopupShow;
            }

            set
            {
                SetProperty(ref isPopupShow, value);
            }
        }

        /// <summary>
        ///     オブジェクトが既に破棄されているかどうかを取得または設定します。
        /// </summary>
        public bool Disposed
        {
            get
            {
                return disposed;
            }

            set
            {
                SetProperty(ref disposed, value);
            }
        }

        /// <summary>
        /// The exit button state is set before startup work begins. Because of
        /// ConfigureAwait(false), the code after the await may resume off the UI thread.
        /// </summary>
        public virtual async Task OnNavigatedAsync()
        {
            ViewModelCommand?.SetExitButtonState();
            await WaitForOnNavigatedAsync(RunStartupProcessAsync()).ConfigureAwait(false);
        }

        /// <summary>
        /// Standard dispose pattern: managed resources are released here, and the finalizer is then
        /// suppressed because nothing is left for it.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Runs only when Dispose was never called. Dispose(false) skips the token sources and
        /// DisposeManagedResources, and calls only DisposeUnmanagedResources.
        /// </summary>
        ~ViewModelBase()
        {
            Dispose(false);
        }

        /// <summary>
        ///     <see ref="ViewModelBase"/> クラスのインスタンスを
        ///     初期化します。
        /// </summary>
        /// <param name="objectArgs">
        ///     初期化のためのオブジェクトの配列です。
        /// </param>
        /// <param name="skipOnBack">
        ///     戻るボタンの押下を模擬してバックする時に、戻るための画面ならtrueを指定してください。
        /// </param>
        protected ViewModelBase(object[] objectArgs, SkipBackState skipOnBack, ExitButtonState exitButtonState)
        {
            // If objectArgs holds no ViewModelBaseCommand, this is null. Every command
            // registration below then returns null, and most members become no-ops.
            ViewModelCommand = ExtractInstance<ViewModelBaseCommand>(objectArgs);
            // Takes the first element assignable to IEnumerable<object>. Through covariance, that
            // includes, for example, a List<string>.
            appUseCaseList = ExtractInstance<IEnumerable<object>>(objectArgs);

            // The lambdas read PreNextProcess and the related properties when the command runs,
            // not now. Derived classes can therefore assign them after this base constructor has
            // finished.
            Action navigateToNextProcess = (() =>
            {
                 GoToNext(PreNextProcess, CancelPreNextProcess, OnPreNextCancelToken);
            });

            Action backToPreProcess = (() =>
            {
                BackToPrevious(PreBackProcess, CancelPreBackProcess, OnPreBackCancelToken);
            });
            Action autoNavigateProcess = (() =>
            {
                GoToNext(PreAutoNavigateProcess, CancelPreAutoNavigateProcess, OnPreAutoNavigateCancelToken);
            });

            Action gotoNext = (() =>
            {
                GoToNext();
            });

            // The three navigation commands differ only in the pre-process, cancel action and
            // token source they hand to GoToNext or BackToPrevious. AutoNavigateCommand carries
            // the Next type, like the Next button.
            DefaultNextButtonCommand = RegisterCommand(navigateToNextProcess, nameof(DefaultNextButtonCommand), ViewCommandType.Next);
            DefaultBackButtonCommand = RegisterCommand(backToPreProcess, nameof(DefaultBackButtonCommand), ViewCommandType.Back);
            AutoNavigateCommand = RegisterCommand(autoNavigateProcess, nameof(AutoNavigateCommand), ViewCommandType.Next);
            InnerGotoNextCommand = RegisterInnerCommand(gotoNext, nameof(InnerGotoNextCommand), ViewCommandType.Next);

            // The quit command's action is empty. Only its name and SetupFailEnd type are handed
            // to ViewModelCommand.
            DefaultQuitButtonCommand = RegisterCommand(() => { }, nameof(DefaultQuitButtonCommand), ViewCommandType.SetupFailEnd);

            // The process passed as a parameter executes each popup (PopupViewModel derivative ViewModel).
            // will run. In order to bind the ok button of a popup with the message dialog, the Command bound to each ok button of the popup
            // must be initialized in common. Please override each popup ViewModel to execute the process passed as a parameter
            // in each popup viewmodel. A blank dialog closing will work.
            InnerMessageBoxOkCommand = RegisterInnerCommand(
                    () =>
                    {
                    },
                    nameof(InnerMessageBoxOkCommand),
                    ViewCommandType.HideDialog);
            InnerMessageBoxCancelCommand = RegisterInnerCommand(
                    () =>
                    {
                    },
                    nameof(InnerMessageBoxCancelCommand),
                    ViewCommandType.HideDialog);
            InnerMessageBoxYesCommand = RegisterInnerCommand(
                    () =>
                    {
                    },
                    nameof(InnerMessageBoxYesCommand),
                    ViewCommandType.HideDialog);
            InnerMessageBoxNoCommand = RegisterInnerCommand(
                    () =>
                    {
                    },
                    nameof(InnerMessageBoxNoCommand),
                    ViewCommandType.HideDialog);
            // Any SkipBackState other than Skip counts as not skipping, and any ExitButtonState
            // other than Enable counts as not exitable. Activity initialization runs after all
            // commands are registered.
            var skip = skipOnBack == SkipBackState.Skip;
            var canExit = exitButtonState == ExitButtonState.Enable;
            ViewModelCommand?.InitializeActivity(skip, canExit);
        }

        /// <summary>
        ///     オブジェクトの破棄を行います。
        /// </summary>
        /// <remarks>
        ///     継承先クラスでリソースを破棄する際は、オーバーライドして破棄を行ってください。
        ///     <see cref="IDisposable"/>を参照してください。
        /// </remarks>
        /// <param name="disposing">
        ///     true to release both managed and unmanaged resources; false to release
        ///     only unmanaged resources.
        /// </param>
        protected virtual void Dispose(bool disposing)
        {
            // The Disposed guard makes repeated calls do nothing, so the token sources are
            // disposed at most once.
            if (!Disposed)
            {
                if (disposing)
                {
                    // Dispose managed resources.
                    OnStartupCancelToken?.Dispose();
                    OnPreNextCancelToken?.Dispose();
                    OnPreBackCancelToken?.Dispose();
                    OnPreAutoNavigateCancelToken?.Dispose();

                    // Nulling the sources means code that reads these properties later gets null
                    // instead of a disposed object.
                    OnStartupCancelToken = null;
                    OnPreNextCancelToken = null;
                    OnPreBackCancelToken = null;
                    OnPreAutoNavigateCancelToken = null;

                    DisposeManagedResources();
                }

                // Dispose unmanaged resources.
                DisposeUnmanagedResources();

                // Set the flag saying this object is disposed.
                Disposed = true;
            }
        }

        /// <summary>
        ///     管理対象となるリソースを開放します。
        /// </summary>
        protected virtual void DisposeManagedResources()
        {
        }

        /// <summary>
        ///     管理対象とならないリソースを開放します。
        /// </summary>
        protected virtual void DisposeUnmanagedResources()
        {
        }

        /// <summary>
        ///     プロパティが変更された時に<see cref="IsEnableFocusAndDefaultInWindowContentsChanged" /> イベントを発生させます。
        /// </summary>
        /// <param name="e">event(CustomEventArgs) arguments</param>
        protected static void OnPropertyChanged(EventArgs e)
        {
            // Raised with a null sender, because this static method has no instance.
            IsEnableFocusAndDefaultInWindowContentsChanged?.Invoke(null, e);
        }

        /// <summary>
        /// This pads the wait to at least WaitTimeForAutoNavigated milliseconds. For example, if
        /// the task took 300 ms and the setting were 1000, it waits 700 ms more without blocking
        /// the calling thread. A null task waits the full time.
        /// </summary>
        protected static async Task WaitForOnNavigatedAsync(Task taskForWait)
        {
            var sw = new Stopwatch();
            sw.Start();
            if (taskForWait != null)
            {
                await taskForWait.ConfigureAwait(false);
            }

            sw.Stop();
            // When the task already took at least the configured time, no delay is added. Inside
            // this branch the difference is always positive, so Task.Delay receives a valid
            // duration.
            if (sw.ElapsedMilliseconds < CommonViewModelSettings.WaitTimeForAutoNavigated)
            {
                await Task.Delay((int)(CommonViewModelSettings.WaitTimeForAutoNavigated - sw.ElapsedMilliseconds)).ConfigureAwait(false);
            }
        }

        /// <summary>
        ///     配列で渡されてきたオブジェクトから、指定された型のインスタンスを
        ///     取得します。
        /// </summary>
        /// <typeparam name="T">
        ///     取得するインスタンスの型を指定します。
        /// </typeparam>
        /// <param name="objectArgs">
        ///     インスタンスを抽出する元となるオブジェクトを保持する配列です。
        /// </param>
        /// <returns>
        ///     正常なインスタンスの場合は、そのインスタンスの参照を返します。
        ///     抽出出来なかったり、nullだった場合はnullを返します。
        /// </returns>
        protected static T ExtractInstance<T>(object[] objectArgs) where T : class
        {
            // Null elements give a null type, for which IsAssignableFrom returns false, so they
            // are skipped. The first match wins, including instances of derived types.
            return objectArgs?.FirstOrDefault(obj => typeof(T).IsAssignableFrom(obj?.GetType())) as T;
        }

        protected T ExtractAppUseCase<T>() where T : class
        {
            // The first use case of type T is passed through LoggerFactory.CreateAutoLogger, and
            // that result is returned. This returns null when the list is null or holds no T.
            if (appUseCaseList?.FirstOrDefault(m => m is T) is T appUseCase)
            {
                return LoggerFactory.CreateAutoLogger<T>(appUseCase);
            }

            return null;
        }

        protected void RunOnUIThread(Action action)
        {
            ViewModelCommand?.RunOnUIThread(action);
        }

        /// <summary>
        /// When either StartupProcess or ViewModelCommand is null, this completes at once, and
        /// OnNavigatedAsync then waits the full minimum time.
        /// </summary>
        protected async Task RunStartupProcessAsync()
        {
            if (StartupProcess != null && ViewModelCommand != null)
            {
                await ViewModelCommand.RunCancelableProcess(StartupProcess, nameof(StartupProcess), CancelStartupProcess, OnStartupCancelToken).ConfigureAwait(false);
            }
        }

        /// <summary>
        ///     指定されたメソッドを<see cref="CommandExecutor"/>に指定し、画面用のコマンドに登録します。
        /// </summary>
        /// <remarks>
        ///     <see cref="CommandExecutor"/>をオーバーライドし、Runメソッドでの処理をカスタマイズすると、
        ///     コマンド登録での挙動をカスタマイズすることができます。
        /// </remarks>
        /// <param name="action">登録するためのメソッドを指定します。</param>
        /// <param name="commandName">コマンド名です。</param>
        /// <param name="commandType">コマンドの種類を指定します。</param>
        /// <returns>実行するためのコマンドです。使わない場合はnullを返します。</returns>
        protected CommandExecutor RegisterCommand(Action action, string commandName, ViewCommandType commandType)
        {
            return ViewModelCommand?.RegisterCommand(action, commandName, commandType);
        }

        protected CommandExecutor RegisterInnerCommand(Action action, string commandName, ViewCommandType commandType)
        {
            return ViewModelCommand?.RegisterInnerCommand(action, commandName, commandType);
        }

        /// <summary>
        /// Without ViewModelCommand, this returns default(T), not initialValue. For example, an int
        /// property with initialValue 5 reads 0.
        /// </summary>
        protected T GetViewStateProperty<T>(
            ref T field,
            T initialValue,
            [CallerMemberName] string propertyName = null)
        {
            if (ViewModelCommand != null)
            {
                return ViewModelCommand.GetViewStateProperty<T>(ref field, initialValue, propertyName);
            }

            return default;
        }

        /// <summary>
        /// Without ViewModelCommand, neither the field nor the bindable property changes. Otherwise
        /// the field first takes the value returned by ViewModelCommand, and SetProperty then
        /// applies the new value.
        /// </summary>
        protected void SetViewStateProperty<T>(
            ref T field,
            T value,
            [CallerMemberName] string propertyName = null)
        {
            if (ViewModelCommand == null) { return; }
            field = ViewModelCommand.SetViewStateProperty(field, value, propertyName);
            SetProperty(ref field, value, propertyName);
        }

        /// <summary>
        ///     指定されたメソッドを実行しつつ画面遷移処理を開始します。
        /// </summary>
        /// <param name="preNextProcess">
        ///     画面遷移前に実行するメソッドを指定します。
        /// </param>
        /// <param name="cancelProcess">
        ///     キャンセルのためのメソッドです。
        /// </param>
        /// <param name="cancelToken">
        ///     キャンセルするための<see cref="CancellationTokenSource"/>オブジェクトです。
        /// </param>
        protected void GoToNext(Func<object> preNextProcess, Action cancelProcess, CancellationTokenSource cancelToken)
        {
            // Both GoToNext overloads end in NavigateCommand with the Next type.
            NavigateCommand(ViewCommandType.Next, preNextProcess, cancelProcess, cancelToken);
        }

        protected void GoToNext()
        {
            // With no pre-process, NavigateCommand skips straight from preparation to navigation.
            GoToNext(null, null, null);
        }

        /// <summary>
        ///     指定されたメソッドを実行しつつ画面戻る処理を開始します。
        /// </summary>
        /// <param name="preBackProcess">
        ///     画面戻る前に実行するメソッドを指定します。
        /// </param>
        /// <param name="cancelProcess">
        ///     キャンセルのためのメソッドです。
        /// </param>
        /// <param name="cancelToken">
        ///     キャンセルするための<see cref="CancellationTokenSource"/>オブジェクトです。
        /// </param>
        protected void BackToPrevious(Func<object> preBackProcess, Action cancelProcess, CancellationTokenSource cancelToken)
        {
            // Both BackToPrevious overloads end in NavigateCommand with the Back type.
            NavigateCommand(ViewCommandType.Back, preBackProcess, cancelProcess, cancelToken);
        }

        protected void BackToPrevious()
        {
            BackToPrevious(null, null, null);
        }

        /// <summary>
        ///     最初の画面へ戻ります。
        /// </summary>
        protected void BackToTop()
        {
            ViewModelCommand?.NavigateToTop();
        }

        protected void HidePopupDialog()
        {
            ViewModelCommand?.HidePopupDialog();
        }

        protected void PrepareForNavigate()
        {
            ViewModelCommand?.PrepareForNavigate();
        }

        protected void StopPreparingNavigate()
        {
            ViewModelCommand?.StopPreparingNavigate();
        }

        protected void EnableExitButton()
        {
            ViewModelCommand?.EnableExitButton();
        }

        protected void DisableExitButton()
        {
            ViewModelCommand?.DisableExitButton();
        }

        protected void HideWindow()
        {
            ViewModelCommand?.HideWindow();
        }

        protected void ShowWindow()
        {
            ViewModelCommand?.ShowWindow();
        }

        protected void CloseWindow()
        {
            ViewModelCommand?.CloseWindow();
        }

        protected void CloseWindowAndReboot()
        {
            ViewModelCommand?.CloseWindowAndReboot();
        }

        protected bool IsStartupCancelledOrDisposed()
        {
            // After Dispose, this passes null, because the startup token source has been cleared.
            return ViewModelBaseCommand.IsTokenCancelledOrDisposed(OnStartupCancelToken);
        }

        /// <summary>
        /// PrepareForNavigate runs first. Wait then blocks the calling thread until the cancellable
        /// pre-process finishes. If that task faults, Wait rethrows as an AggregateException and
        /// the navigation line is not reached. When ViewModelCommand is null, nothing happens.
        /// </summary>
        private void NavigateCommand(ViewCommandType commandType, Func<object> preNavigateProcess, Action cancelProcess, CancellationTokenSource cancelToken)
        {
            PrepareForNavigate();
            if (preNavigateProcess != null)
            {
                ViewModelCommand?.RunCancelableProcess(
                    preNavigateProcess,
                    GetPreNavigateProcessName(preNavigateProcess),
                    cancelProcess,
                    cancelToken).Wait();
            }

            ViewModelCommand?.NavigateCommand(commandType);
        }

        private string GetPreNavigateProcessName(Func<object> preNavigateProcess)
        {
            // Delegate equality compares target and method, so the name comes from whichever
            // property currently holds an equal delegate. For example, the Next button passes
            // PreNextProcess and gets "PreNextProcess". If several properties hold equal
            // delegates, PreBackProcess is checked first, and a delegate matching none of them
            // gets the parameter's name.
            if (preNavigateProcess == PreBackProcess)
            {
                return nameof(PreBackProcess);
            }
            else if (preNavigateProcess == PreNextProcess)
            {
                return nameof(PreNextProcess);
            }
            else if (preNavigateProcess == PreAutoNavigateProcess)
            {
                return nameof(PreAutoNavigateProcess);
            }
            else
            {
                return nameof(preNavigateProcess);
            }
        }
    }

    /// <summary>
    ///     Viewモデルのベースとなる抽象クラスです。
    /// </summary>
    /// <typeparam name="T1">
    ///     メッセージボックスから受け取ることができる結果の型を指定します。
    /// </typeparam>
    /// <typeparam name="T2">
    ///     呼び出せるメッセージボックスのバリエーションを保持するEnumを指定します。
    /// </typeparam>
    /// <typeparam name="T3">
    ///     呼び出せるポップアップウインドウのバリエーションを保持するEnumを指定します。
    /// </typeparam>
    public abstract partial class ViewModelBase<T1, T2, T3> : ViewModelBase
    {
        /// <summary>
        ///     <see crf="ViewModelBase"/> クラスのインスタンスを
        ///     初期化します。
        /// </summary>
        /// <param name="objectArgs">
        ///     初期化のためのオブジェクトの配列です。
        /// </param>
        /// <param name="skipOnBack">
        ///     戻るボタンの押下を模擬してバックする時に、戻るための画面ならtrueを指定してください。
        /// </param>
        protected ViewModelBase(object[] objectArgs, SkipBackState skipOnBack, ExitButtonState exitButtonState)
            : base(objectArgs, skipOnBack, exitButtonState)
        {
        }

        /// <summary>
        ///     指定されたポップアップ表示を行います。
        /// </summary>
        /// <param name="popupType">
        ///     表示するポップアップを指定します。
        /// </param>
        protected virtual void ShowPopupDialog(T3 popupType)
        {
            // Nothing is shown when ViewModelCommand is null.
            ViewModelCommand?.ShowPopupDialog(popupType);
        }

        /// <summary>
        ///     指定されたメッセージボックスを表示します。
        /// </summary>
        /// <param name="messageBoxType">
        ///     表示するポップアップを指定します。
        /// </param>
        /// <returns>
        ///     メッセージボックスからの結果を返します。
        /// </returns>
        protected virtual T1 ShowMessageBox(T2 messageBoxType)
        {
            // Passing a null message leaves the text choice to ViewModelCommand.ShowMessageBox.
            return ShowMessageBox(messageBoxType, null);
        }

        /// <summary>
        ///     指定されたメッセージボックスを、指定されたメッセージで表示します。
        /// </summary>
        /// <param name="messageBoxType">
        ///     表示するポップアップを指定します。
        /// </param>
        /// <param name="message">
        ///     表示するメッセージを指定します。
        /// </param>
        /// <returns>
        ///     メッセージボックスからの結果を返します。
        /// </returns>
        protected virtual T1 ShowMessageBox(T2 messageBoxType, string message)
        {
            if (ViewModelCommand != null)
            {
                return ViewModelCommand.ShowMessageBox<T1, T2>(messageBoxType, message);
            }

            // Without ViewModelCommand, no box is shown and default(T1) is returned.
            return default;
        }
   }
}
