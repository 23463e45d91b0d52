/*
 * Base window that swaps page and popup view models into two ContentControls supplied by the
 * derived class. It also acts as the navigation, UI-control, UI-thread and popup handler given to
 * each view model it creates. Show records the first view model name, and OnSourceInitialized
 * navigates to it once the native handle exists. A stopwatch and two flags drive a delayed
 * processing popup: StartProcessingViewTimer starts timing, ShowProcessingPopupIfNeeded waits past
 * NotifyStartTime, and ResetProcessingViewTimer keeps the popup up for NotifyEndMinTime before
 * hiding it. UI work is marshalled through RunOnUIThread, and WindowStyler edits native window
 * style, system menu and close keys.
 */
using Selnevel.IJ.Common.View.Properties;
using Selnevel.IJ.Common.View.Views;
using Selnevel.IJ.Common.ViewModel.Base;
using Selnevel.IJ.Common.ViewModel.FactoryInterfaces;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Selnevel.IJ.Common.View.Windows
{
    /// <summary>ViewModel, Viewの定義など、Window内のDataContextを扱う基底クラスのインスタンスを定義するクラスです。</summary>
    public abstract class MainWindowBase : Window, ViewModel.ViewInterfaces.INavigationHandler,
                                            ViewModel.ViewInterfaces.IUIControlHandler,
                                            ViewModel.ViewInterfaces.IUIThreadHandler,
                                            ViewModel.ViewInterfaces.IPopupHandler
    {
        #region Private Fields

        /// <summary>ViewModelの生成を行うインスタンスを定義します。</summary>
        private readonly IViewModelFactory viewModelFactory;

        /// <summary>画面遷移中のフラグを保持します。</summary>
        private bool isPreparingForNavigate;

        /// <summary>処理中ポップアップ表示中のフラグを保持します。</summary>
        private bool isShowProcessingPopup;

        /// <summary>アプリケーションからウィンドウが閉じられる場合のフラグを保持します。</summary>
        private bool isCloseByApp;

        /// <summary>画面遷移時間計測用</summary>
        private readonly Stopwatch processingViewTimer = new();

        #endregion

        #region Public ReadOnly Properties

        /// <summary>表示される画面をDataTemplateに定義する場所を取得します。</summary>
        public abstract ContentControl PageContentBase { get; set; }

        /// <summary>
        /// 表示されるポップアップダイアログをDataTemplateに定義する場所を取得します。
        /// </summary>
        public abstract ContentControl PopupContentBase { get; set; }

        #endregion

        #region Protected ReadOnly Properties

        /// <summary>フォーカスガードコントロールを取得します。</summary>
        protected abstract Grid FocusGuardBase { get; set; }

        /// <summary>処理中ポップアップダイアログを画面に表示するまでにかかる時間を取得します。</summary>
        protected abstract int NotifyStartTime { get; set; }

        /// <summary>
        /// 処理中ポップアップダイアログを表示される最低時間を取得します。
        /// </summary>
        protected abstract int NotifyEndMinTime { get; set; }

        #endregion

        /// <summary>
        /// 新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="viewModelFactory">ViewModelの生成を行うインスタンスを指定します。</param>
        public MainWindowBase(IViewModelFactory viewModelFactory)
        {
            // A null factory fails here instead of on the first navigation.
            this.viewModelFactory = viewModelFactory ?? throw new ArgumentNullException(nameof(viewModelFactory));

            // 数字の置換を行わないよう、CurrentCultureの設定を上書きする
            CultureInfo.CurrentCulture = new CultureInfo(CultureInfo.CurrentCulture.Name) { NumberFormat = { DigitSubstitution = DigitShapes.None } };

            // 右から左に読む言語として定義されている場合は、ウインドウの左右のレイアウトを入れ替える
            if (CommonViewConstants.RTLLangIDList?.Contains(CommonViewSettings.ExeLangID) ?? false)
            {
                // Set on the window, so children inherit the mirrored layout unless they override
                // it; a null language list keeps left-to-right. The culture set above is a copy of
                // the current one that differs only in DigitSubstitution, and it applies to the
                // thread running the constructor.
                FlowDirection = FlowDirection.RightToLeft;
            }
        }

        #region Public Properties

        /// <summary>ウィンドウの初回作成時に指定された ViewModel名 を取得します。</summary>
        public string VmNameOnCreateWindow { get; protected set; }

        /// <summary>当Windowをクローズ時に再起動させる場合を取得します。</summary>
        public static bool IsNeedReboot { get; private set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// 指定したViewに画面遷移を行います。
        /// </summary>
        /// <param name="nextViewModelName">画面遷移するViewModel名を指定します。</param>
        public virtual void Navigate(string nextViewModelName)
        {
            // Whitespace names are also rejected with ArgumentNullException, before anything is
            // torn down.
            if (string.IsNullOrWhiteSpace(nextViewModelName))
            {
                throw new ArgumentNullException(nameof(nextViewModelName));
            }

            // The new view model is created before the old page is removed, so a factory failure
            // leaves the current page in place; this window is passed in as its handler.
            var nextViewModel = viewModelFactory.CreateInstance(nextViewModelName, this);

            // タイマを停止・リセット
            ResetProcessingViewTimer(false);

            // The timer reset above may sleep until the processing popup has been visible for
            // NotifyEndMinTime and then hides it; any other popup is disposed here so the new page
            // starts without one.
            DisposeAndDeletePopup();

            // The page being left is disposed before Content is nulled.
            RunOnUIThread(() =>
                          {
                              (PageContentBase.Content as IViewModelBase)?.Dispose();
                              PageContentBase.Content = null;
                          });

            // Viewに遷移先のViewModelを設定。(NavigateToView)
            RunOnUIThread(() =>
                          {
                              // The ContentControl's templates for the view model's type produce
                              // the page's view.
                              PageContentBase.Content = nextViewModel;
                          });

            // Runs on the calling thread after the page is in place; nothing is awaited here.
            nextViewModel.OnNavigatedAsync();
        }

        /// <summary>一番上の画面に遷移させます。</summary>
        public void NavigateToTop()
        {
            // The factory is cleaned up first, and the first ViewModelTypes entry is taken as the
            // top page; an empty list gives a null name, which makes Navigate throw.
            viewModelFactory.Cleanup();
            var viewName = viewModelFactory.ViewModelTypes.FirstOrDefault()?.Name;
            Navigate(viewName);
        }

        /// <summary>この画面の全てのコントロールを操作不可とします。</summary>
        public void DisableAllControls()
        {
            RunOnUIThread(() =>
                          {
                              // This static flag is shared by every window and is cleared even
                              // while a popup is open; only the guard depends on the popup check.
                              ViewModelBase.IsEnableFocusAndDefaultInWindowContents = false;

                              // ContentControlが見つからない(ポップアップが表示されていない)場合、すべてのコントロールを操作不可とする
                              if (PopupContentBase.Content == null)
                              {
                                  // Unlike a null background, a Transparent brush makes the guard
                                  // grid hit-testable, so it receives mouse input; clearing it
                                  // back to null removes that.
                                  FocusGuardBase.Background = new SolidColorBrush(Colors.Transparent);
                              }
                          });
        }

        /// <summary>ウインドウの終了操作を不可にします。</summary>
        public void DisableExitButton()
        {
            RunOnUIThread(() => WindowStyler.DisableExitOperation(this));
        }

        /// <summary>この画面の全てのコントロールを操作可能とします。</summary>
        public void EnableAllControls()
        {
            RunOnUIThread(() =>
                          {
                              // ContentControlが見つからない(ポップアップが表示されていない)場合、すべてのコントロールを操作可能とする
                              if (PopupContentBase.Content == null)
                              {
                                  // Nothing is re-enabled while a popup is showing. Closing the
                                  // popup clears the guard background, but the focus flag stays
                                  // false until this runs again with no popup.
                                  ViewModelBase.IsEnableFocusAndDefaultInWindowContents = true;
                                  FocusGuardBase.Background = null;
                              }
                          });
        }

        /// <summary>ウインドウの終了操作を可能にします。</summary>
        public void EnableExitButton()
        {
            RunOnUIThread(() => WindowStyler.EnableExitOperation(this));
        }

        /// <summary>現在表示しているポップアップを非表示にします。</summary>
        public void HidePopupDialog(bool isEnableExitButton)
        {
            if (isEnableExitButton)
            {
                EnableExitButton();
            }

            // The popup is removed before the page's IsPopupShow is cleared.
            DisposeAndDeletePopup();
            RunOnUIThread(() =>
                          {
                              if (PageContentBase.Content is IViewModelBase viewModel)
                              {
                                  // Only page content that is an IViewModelBase is updated.
                                  viewModel.IsPopupShow = false;
                              }
                          });
        }

        /// <summary>処理中ポップアップダイアログ表示までに、処理を待つためのタイマを開始します。</summary>
        public void StartProcessingViewTimer()
        {
            // 画面遷移フラグが立っていた場合
            if (isPreparingForNavigate)
            {
                // タイマを再稼働せずに関数を抜ける（先に指定された待機時間分の処理が終わっていないとUI処理されないため）
                return;
            }

            // Start does not zero the stopwatch, so elapsed time counts from the first start since
            // the last Reset.
            processingViewTimer.Start();

            isPreparingForNavigate = true;
        }

        /// <summary>指定した時間を待機した後に、処理中ポップアップダイアログを表示します。</summary>
        public void ShowProcessingPopupIfNeeded()
        {
            // Polls every 10 ms and blocks the caller until another thread clears the flag through
            // ResetProcessingViewTimer or elapsed time passes NotifyStartTime. With
            // NotifyStartTime 500 the popup appears after about 500 ms unless reset sooner.
            // Without a prior Start the flag is false and this returns at once.
            while (isPreparingForNavigate)
            {
                if (processingViewTimer.ElapsedMilliseconds > NotifyStartTime)
                {
                    // Set before showing so that ResetProcessingViewTimer will wait out the
                    // minimum time and hide this popup.
                    isShowProcessingPopup = true;
                    // Only one popup content exists, so any other popup is removed first.
                    DisposeAndDeletePopup();
                    ShowProcessingPopupDialog();
                    break;
                }

                Thread.Sleep(10);
            }
        }

        /// <summary>処理中ポップアップダイアログ表示を停止するためのタイマをリセットします。</summary>
        public void ResetProcessingViewTimer(bool isEnableExitButton)
        {
            // 画面遷移フラグを落とす
            isPreparingForNavigate = false;

            // ポップアップ表示がある場合は
            if (isShowProcessingPopup)
            {
                // Time is measured from the timer start, not from when the popup appeared. With
                // NotifyEndMinTime 1500 and 1200 ms elapsed, the caller sleeps 300 ms; at 1600 ms
                // it does not sleep.
                var processingPopupDialogNeedTime = NotifyEndMinTime - (int)processingViewTimer.ElapsedMilliseconds;

                // ポップアップダイアログが表示されるまでに指定された時間を経過していない場合は、ポップアップダイアログが表示され続けるよう待つ
                if (processingPopupDialogNeedTime > 0)
                {
                    // The sleep blocks whichever thread called this, including a call made from
                    // Navigate.
                    Thread.Sleep(processingPopupDialogNeedTime);
                }

                // Hiding clears the popup and the page's IsPopupShow; the exit button is
                // re-enabled only when requested.
                HidePopupDialog(isEnableExitButton);
                isShowProcessingPopup = false;
            }

            // Reset stops and zeroes the stopwatch whether or not a popup was shown.
            processingViewTimer.Reset();
        }

        /// <summary>UIスレッド上でActionを実行します。</summary>
        public void RunOnUIThread(Action action)
        {
            try
            {
                // Invoke is synchronous, so a worker thread waits for the action; other exceptions
                // thrown by the action reach the caller.
                Dispatcher.Invoke(action);
            }
            catch (TaskCanceledException)
            {
                // Unit Test 実行時に発生する為回避
            }
        }

        /// <summary>UIスレッド上でFuncを実行し、戻り値を設定します。</summary>
        /// <typeparam name="T">戻り値の型</typeparam>
        public T RunOnUIThread<T>(Func<T> func)
        {
            try
            {
                return Dispatcher.Invoke(func);
            }
            catch (TaskCanceledException)
            {
                // A cancelled invoke yields default(T), such as null or 0.
                return default;
            }
        }

        /// <summary>ウィンドウを表示します。</summary>
        public MainWindowBase Show(string vmName)
        {
            if (string.IsNullOrWhiteSpace(vmName))
            {
                throw new ArgumentException($"'{nameof(vmName)}' を null または空白にすることはできません。", nameof(vmName));
            }

            // Stored before base.Show, because the first show raises OnSourceInitialized, which
            // navigates to this name.
            VmNameOnCreateWindow = vmName;
            base.Show();
            return this;
        }

        /// <summary>ウィンドウを表示し、トップ画面のViewを表示します。</summary>
        public MainWindowBase ShowTopView()
        {
            // A missing factory or empty type list gives a null name, so Show throws
            // ArgumentException.
            return Show(viewModelFactory?.ViewModelTypes?.FirstOrDefault()?.Name);
        }

        /// <summary>ウィンドウを隠します。</summary>
        public void HideWindow()
        {
            RunOnUIThread(() =>
                          {
                              // Removed from the taskbar before hiding; ShowWindow reverses both
                              // steps.
                              ShowInTaskbar = false;
                              Hide();
                          });
        }

        /// <summary>ウィンドウを表示します。</summary>
        public void ShowWindow()
        {
            RunOnUIThread(() =>
                          {
                              // Source initialization happens only once per window, so showing
                              // again here does not navigate.
                              base.Show();
                              ShowInTaskbar = true;
                          });
        }

        /// <summary>ウィンドウをクローズします。</summary>
        public void CloseWindow()
        {
            // Set before closing so that ExecuteExitCommand skips the quit command for
            // app-initiated closes; it is never cleared.
            isCloseByApp = true;
            RunOnUIThread(Close);
        }

        /// <summary>ウィンドウをクローズし、再起動させます。</summary>
        public void CloseWindowAndReboot()
        {
            // Static, so the reboot request can be read from MainWindowBase after this window is
            // gone.
            IsNeedReboot = true;
            CloseWindow();
        }

        /// <summary>Exitコマンドを実行します。</summary>
        public void ExecuteExitCommand()
        {
            // Only closes not started through CloseWindow run the current page's
            // DefaultQuitButtonCommand; with no IViewModelBase page nothing happens.
            if (!isCloseByApp)
            {
                if (PageContentBase?.Content is not IViewModelBase viewModel)
                {
                    return;
                }

                viewModel?.DefaultQuitButtonCommand.Execute();
            }
        }

        #endregion

        #region Protected Methods

        /// <summary>Windowのソース初期化後の処理を行います。</summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            // The style is applied once the native handle exists, which WindowStyler needs, and
            // before the first page is shown.
            SetWindowStyle();

            // A window shown without Show(string) arrives here with a null name, and Navigate
            // throws.
            Navigate(VmNameOnCreateWindow);
        }

        /// <summary>
        /// Called from ShowProcessingPopupIfNeeded after the previous popup is removed, on
        /// whichever thread called that method.
        /// </summary>
        protected abstract void ShowProcessingPopupDialog();

        /// <summary>
        /// Called once from OnSourceInitialized, before the first navigation.
        /// </summary>
        protected abstract void SetWindowStyle();

        protected void DisposeAndDeletePopup()
        {
            // An IDisposable popup is disposed and a UserControl's DataContext is detached before
            // Content is cleared. The guard background is reset to null, so the guard stops taking
            // input.
            RunOnUIThread(() =>
                          {
                              (PopupContentBase?.Content as IDisposable)?.Dispose();
                              if (PopupContentBase?.Content is UserControl userControl)
                              {
                                  userControl.DataContext = null;
                              }

                              PopupContentBase.Content = null;
                              FocusGuardBase.Background = null;
                          });
        }

        #endregion
    }

    /// <summary>Windowのスタイル変更を行うクラスです。</summary>
    public static class WindowStyler
    {
        #region "Size"

        /// <summary>最大化ボタンのスタイル値を取得します。</summary>
        private static int MaximizableWindowStyle { get; } = 0x00010000;

        /// <summary>最小化ボタンのスタイル値を取得します。</summary>
        private static int MinimizableWindowStyle { get; } = 0x00020000;

        /// <summary>ウインドウの拡大操作のスタイル値を取得します。</summary>
        private static int ScalableWindowStyle { get; } = 0x00040000;

        #endregion

        #region "Exit等Window操作系"

        /// <summary> ウィンドウのスタイル値を取得します。</summary>
        private static int WindowStyle { get; } = -16;

        /// <summary>ウインドウの終了を有効にする値を取得します。</summary>
        private static uint ExitOperation { get; } = 0xF060;

        /// <summary>システムメニューのキー値を取得します。</summary>
        private static uint SystemKey { get; } = 0x0104;

        /// <summary>F4キーの値を取得します。</summary>
        private static uint F4Key { get; } = 0x73;

        /// <summary>システムメニューのコマンドを指定します。</summary>
        private static uint SystemCommand { get; } = 0x112;

        /// <summary>メニュー項目の有効状態を指定します。</summary>
        private static uint StatusToEnable { get; } = 0x0000;

        /// <summary>メニュー項目の無効状態を指定します。</summary>
        private static uint StatusToDisable { get; } = 0x0001;

        #endregion

        #region Other

        /// <summary>論理ディスプレイポイント数を取得します。</summary>
        private static int LogPixelsX { get; } = 0x0058;

        #endregion

        /// <summary>Window内の最大化ボタンを使用不可にします。</summary>
        /// <param name="window">スタイルを変更をしたいWindowのインスタンスを指定します。</param>
        public static void DisableScaling(Window window)
        {
            // Clears only the ScalableWindowStyle bit from the window's style; all other bits are
            // kept.
            var value = ScalableWindowStyle;
            DisableSelectedWindowStyle(in window, in value);
        }

        /// <summary>WindowのCaption部分の最大化ボタン・最小化ボタンを非表示にします。</summary>
        /// <param name="window">スタイルを変更をしたいWindowのインスタンスを指定します。</param>
        public static void HideCaptionButton(Window window)
        {
            // 最大化させない、最小化させないWindowにするために、最大化ボタン、最小化ボタンを非表示にする
            var value = MaximizableWindowStyle + MinimizableWindowStyle;
            // The two flags are separate bits, so adding them equals OR: 0x10000 + 0x20000 =
            // 0x30000, and both are cleared together.
            DisableSelectedWindowStyle(in window, in value);
        }

        /// <summary>閉じるボタンを有効にします。</summary>
        /// <param name="window">ウインドウのインスタンスを指定します。</param>
        public static void EnableExitOperation(Window window)
        {
            var isToEnable = true;
            ChangeStatusOfExitOperation(in window, in isToEnable);
        }

        /// <summary>閉じるボタンを無効にします。</summary>
        /// <param name="window">ウインドウのインスタンスを指定します。</param>
        public static void DisableExitOperation(Window window)
        {
            const bool isToEnable = false;

            ChangeStatusOfExitOperation(in window, isToEnable);
        }

        /// <summary>UIThreadのWindowHandleを取得します</summary>
        /// <returns>ウインドウのハンドル</returns>
        public static IntPtr GetWindowHandle(Window window)
        {
            if (window == null)
            {
                throw new ArgumentNullException(nameof(window));
            }

            // Before the window has a native handle, this is IntPtr.Zero.
            return new System.Windows.Interop.WindowInteropHelper(window).Handle;
        }

        /// <summary>KeyWindowのWindowDPIを取得します</summary>
        public static string GetWindowDPI(Window window)
        {
            if (window == null)
            {
                throw new ArgumentNullException(nameof(window));
            }

            var windowHwnd = new System.Windows.Interop.WindowInteropHelper(window).Handle;
            // The device context and the Graphics object are released after the read.
            var graphics = System.Drawing.Graphics.FromHwnd(windowHwnd);
            var hdc = graphics.GetHdc();

            // Reads the LogPixelsX capability of the window's device context, which is returned as
            // an invariant string such as "96".
            var dpi = NativeMethods.GetDeviceCaps(hdc, LogPixelsX);
            graphics.ReleaseHdc(hdc);
            graphics.Dispose();

            return dpi.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>指定したウインドウがあるスクリーンのサイズを取得する</summary>
        /// <param name="window">ウインドウのインスタンスを指定します。</param>
        /// <returns>本体操作画面のサイズ文字列</returns>
        public static string GetScreenSize(Window window)
        {
            if (window == null)
            {
                throw new ArgumentNullException(nameof(window));
            }

            // Picks the screen holding the largest part of the window's rectangle, with position
            // and size truncated to int; the result looks like "1920x1080".
            var screen = System.Windows.Forms.Screen.FromRectangle(new System.Drawing.Rectangle((int)window.Left, (int)window.Top, (int)window.Width, (int)window.Height));

            return $"{screen.Bounds.Width}x{screen.Bounds.Height}";
        }

        /// <summary>OSの環境に応じたWindowLongPtrの値を取得します。</summary>
        /// <param name="hWnd">ウインドウのハンドルを指定します。</param>
        /// <param name="nIndex">取得する情報のオフセットを整数で指定します。</param>
        private static IntPtr GetWindowLongPtr(in IntPtr hWnd, in int nIndex)
        {
            if (Environment.Is64BitProcess)
            {
                return NativeMethods.GetWindowLongPtr64(hWnd, nIndex);
            }
            // A 32-bit process uses the 32-bit entry point and widens its int result.
            return new IntPtr(NativeMethods.GetWindowLongPtr32(hWnd, nIndex));
        }

        /// <summary>OSの環境に応じたSetWindowLongPtrの値を設定します。</summary>
        /// <param name="hWnd">ウインドウのハンドルを指定します。</param>
        /// <param name="nIndex">設定する情報のオフセットを整数で指定します。</param>
        /// <param name="dwNewLong">設定する新しい値を指定します。</param>
        private static IntPtr SetWindowLongPtr(in IntPtr hWnd, in int nIndex, in IntPtr dwNewLong)
        {
            if (Environment.Is64BitProcess)
            {
                return NativeMethods.SetWindowLongPtr64(hWnd, nIndex, dwNewLong);
            }
            return new IntPtr(NativeMethods.SetWindowLongPtr32(hWnd, nIndex, (int)dwNewLong));
        }

        /// <summary>指定したスタイルを無効化します。</summary>
        /// <param name="window">Windowのインスタンスを指定します。</param>
        /// <param name="value">無効化したいプロパティ値を指定します。</param>
        private static void DisableSelectedWindowStyle(in Window window, in int value)
        {
            var handle = new System.Windows.Interop.WindowInteropHelper(window).Handle;
            var windowStyle = WindowStyle;

            // Read-modify-write: the current style is read, the given bits are cleared with AND
            // NOT, and the result is written back.
            var style = GetWindowLongPtr(in handle, in windowStyle);

            if (Environment.Is64BitProcess)
            {
                style = new IntPtr(style.ToInt64() & ~value);
            }
            else
            {
                style = new IntPtr(style.ToInt32() & ~value);
            }
            _ = SetWindowLongPtr(in handle, in windowStyle, in style);
        }

        /// <summary>Windowの終了操作の利用有無を切り替えます。</summary>
        /// <param name="window">Windowのインスタンスを指定します。</param>
        /// <param name="isToEnable">閉じる操作を有効にする場合は true、無効にする場合は false を指定します。</param>
        private static void ChangeStatusOfExitOperation(in Window window, in bool isToEnable)
        {
            if (window == null)
            {
                throw new ArgumentNullException(nameof(window));
            }

            // 現在の有効無効フラグに変化がない場合は何もしない
            if (isCurrentExitEnable == isToEnable)
            {
                // The last requested state is one static nullable shared by all windows. It starts
                // null, so the first call always applies, and a request matching the last one made
                // on any window is skipped.
                return;
            }

            var handle = new System.Windows.Interop.WindowInteropHelper(window).Handle;

            // ウインドウのシステムメニューのハンドルを取得する
            var menuHandle = NativeMethods.GetSystemMenu(handle, false);

            // Enabling restores the system menu's close item and removes the hook that drops close
            // messages; disabling greys the item and adds the hook.
            if (isToEnable)
            {
                // 終了操作を有効にする
                NativeMethods.EnableMenuItem(menuHandle, ExitOperation, StatusToEnable);

                // 有効にした場合はメッセージを破棄しない（解除後）
                System.Windows.Interop.HwndSource.FromHwnd(handle).RemoveHook(DisableKeyInputEvent);
            }
            else
            {
                // 終了操作を無効にする
                NativeMethods.EnableMenuItem(menuHandle, ExitOperation, StatusToDisable);

                // 無効にした場合はメッセージを破棄する（設定前）
                System.Windows.Interop.HwndSource.FromHwnd(handle).AddHook(DisableKeyInputEvent);
            }

            // Recorded only after both the menu and the hook have been updated.
            isCurrentExitEnable = isToEnable;
        }

        /// <summary>Windowを制御できるメッセージを無効化します。</summary>
        /// <param name="hwnd">割り込むウインドウのハンドルを指定します。</param>
        /// <param name="msg">ウインドウに送信するメッセージを指定します。</param>
        /// <param name="wParam">メッセージの付加情報を指定します。</param>
        /// <param name="lParam">32ビット GUI シェルで使用する２つ目の付加情報を指定します。</param>
        /// <param name="handled">イベントに対する制御フラグを指定します。</param>
        /// <returns>処理結果を返却します。</returns>
        private static IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // Marks SystemKey with F4Key, and SystemCommand with ExitOperation, as handled so WPF
            // does not process them further; all other messages pass through unchanged. The
            // comparison is the same on both bitnesses, differing only in how wParam is read.
            if (Environment.Is64BitProcess)
            {
                if ((msg == SystemKey && wParam.ToInt64() == F4Key) || (msg == SystemCommand && wParam.ToInt64() == ExitOperation))
                {
                    handled = true;
                }
            }
            else
            {
                if ((msg == SystemKey && wParam.ToInt32() == F4Key) || (msg == SystemCommand && wParam.ToInt32() == ExitOperation))
                {
                    handled = true;
                }
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Kept in one static field so the same delegate instance is passed to AddHook and
        /// RemoveHook.
        /// </summary>
        private static readonly System.Windows.Interop.HwndSourceHook DisableKeyInputEvent = new(WndProc);
        /// <summary>
        /// Null until the first exit-state change, which guarantees that change is applied.
        /// </summary>
        private static bool? isCurrentExitEnable;
    }
}
