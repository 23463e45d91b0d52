/*
 * Drives the view-model layer through a test window: the factory that builds pages by name, and
 * command execution with its guard against overlapping or stale commands. It also covers the route
 * taken by next and back, activity history records, startup processes, and calls passed on to the
 * window. The helpers navigate or run a command and then wait on the window's Navigated handle, so
 * each assertion sees a finished navigation. The constructor shortens the auto-navigation wait to
 * 20 ms, and each test gets a fresh window because xUnit builds a new instance per test.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Selnevel.IJ.Common.Utility;
using Selnevel.IJ.Common.ViewModel.Activity;
using Selnevel.IJ.Common.ViewModel.Base;
using Selnevel.IJ.Common.ViewModel.Properties;
using Xunit;

namespace Selnevel.IJ.Common.Tests
{
    public class ViewModelTests
    {
        private readonly RecordingLogger logger = new RecordingLogger();
        private readonly TestWindow window = new TestWindow();

        public ViewModelTests()
        {
            CommonViewModelSettings.Settings = new ViewModelSettings { WaitTimeForAutoNavigated = 20 };
            LoggerFactory.Initialize(logger, null);
        }

        private PageBase NavigateTo(string name)
        {
            window.Navigate(name);
            // Waiting here keeps tests from reading Current before the page's navigation has
            // completed.
            window.Navigated.Wait();
            return window.Current;
        }

        private PageBase Run(Func<PageBase, CommandExecutor> command)
        {
            var page = window.Current;
            command(page).Execute();
            // Polls until the page changes, then waits on Navigated so the new page has finished
            // arriving.
            Assert.True(Wait.Until(() => window.Current != page));
            window.Navigated.Wait();
            return window.Current;
        }

        [Fact]
        public void FactoryCreatesTheNamedViewModelWithItsCommandsAndUseCases()
        {
            var page = (PageBase)window.Factory.CreateInstance(nameof(FirstPage), window);

            Assert.NotNull(page.ViewModelCommand);
            Assert.NotNull(page.DefaultNextButtonCommand);
            // FirstPage's account reports account.dll, while SkippedPage is created without one.
            Assert.Equal("account.dll", page.Account.LibraryPath());
            Assert.Null(((PageBase)window.Factory.CreateInstance(nameof(SkippedPage), window)).Account);
            // The list includes NotAPage and PageWithoutUseCases, which CreateInstance refuses, so
            // a listed type is not always creatable.
            Assert.Equal(new[] { typeof(FirstPage), typeof(SkippedPage), typeof(LastPage), typeof(PageWithoutUseCases), typeof(NotAPage) },
                window.Factory.ViewModelTypes);

            window.Factory.Cleanup();
            // Cleanup terminates the account's wrapper exactly once.
            Assert.Equal(1, page.Account.Inner.Service.Wrapper.Terminated);
        }

        [Fact]
        public void FactoryRefusesBlankUnknownAndIncompleteNames()
        {
            Assert.Throws<ArgumentException>(() => window.Factory.CreateInstance(" ", window));
            Assert.Throws<ArgumentException>(() => window.Factory.CreateInstance("MissingPage", window));
            Assert.Throws<ArgumentException>(() => window.Factory.CreateInstance(nameof(NotAPage), window));
            Assert.Throws<ArgumentException>(() => window.Factory.CreateInstance(nameof(PageWithoutUseCases), window));
        }

        [Fact]
        public void NextFollowsTheRouteAndBackSkipsAndRestoresTheViewState()
        {
            var first = NavigateTo(nameof(FirstPage));
            first.Choice = "chosen";
            first.PreNextProcess = () => ViewProcessResult.Success;

            Assert.IsType<SkippedPage>(Run(p => p.DefaultNextButtonCommand));
            // The history is reversed and the newest entry skipped, giving the entry of the page
            // left, here FirstPage, with the command and process result it ran.
            var firstActivity = ActivityHistory.ListAllAsReadOnly().Reverse().Skip(1).First();
            Assert.Equal(nameof(FirstPage), firstActivity.ViewModelName);
            Assert.Equal(new[] { "DefaultNextButtonCommand,Next" }, firstActivity.ExecutedCommandList.Select(c => $"{c.CommandName},{c.CommandType}"));
            Assert.Equal(new[] { "PreNextProcess,Success" }, firstActivity.ExecutedProcessList.Select(p => p.ToString()));

            Assert.IsType<LastPage>(Run(p => p.InnerGotoNextCommand));
            // Back from LastPage lands on FirstPage, passing over SkippedPage, and restores the
            // Choice set before leaving.
            var back = Run(p => p.DefaultBackButtonCommand);

            Assert.IsType<FirstPage>(back);
            Assert.Equal("chosen", back.Choice);
            Assert.Equal(NavigateState.OnBack, ActivityHistory.LastAsClone.NavigateState);
            // A fresh navigation, not a back, builds the page with its initial Choice.
            Assert.Equal("initial", NavigateTo(nameof(FirstPage)).Choice);
        }

        [Fact]
        public void ACommandIsIgnoredWhileAnotherRunsAndAfterNavigation()
        {
            var first = NavigateTo(nameof(FirstPage));
            var gate = new ManualResetEventSlim();
            // The gate holds the next command inside its process so that another command can be
            // tried while it runs.
            first.PreNextProcess = () => { gate.Wait(); return "done"; };

            first.DefaultNextButtonCommand.Execute();
            Assert.True(Wait.Until(() => window.Calls.Contains(nameof(TestWindow.DisableAllControls))));
            // Ignored while the next command still runs, and logged as ignored.
            first.DefaultBackButtonCommand.Execute();
            gate.Set();
            Assert.True(Wait.Until(() => window.Current is SkippedPage));
            // Both run on the page already left, so they are ignored, and only one navigation to
            // SkippedPage is recorded.
            first.DefaultNextButtonCommand.Execute();
            first.AutoNavigateCommand.Execute();

            Assert.Single(window.Calls, c => c == "Navigate SkippedPage");
            Assert.Contains("Ignore DefaultBackButtonCommand (Excuting Command)", logger.Messages);
            Assert.Contains("Ignore AutoNavigateCommand (Already Excuted NavigateCommand)", logger.Messages);
        }

        [Fact]
        public void ACommandThatThrowsStillReleasesTheGuard()
        {
            var first = NavigateTo(nameof(FirstPage));
            first.AppCommand(() => throw new InvalidOperationException()).Execute();

            // Retrying inside the poll allows for the guard being released a little after the
            // throw.
            Assert.True(Wait.Until(() =>
            {
                first.DefaultNextButtonCommand.Execute();
                return window.Current is SkippedPage;
            }));
        }

        [Fact]
        public void AutoNavigateRecordsItsProcessAndBackToTopReachesTheWindow()
        {
            var first = NavigateTo(nameof(FirstPage));
            first.PreAutoNavigateProcess = () => 7;

            var next = Run(p => p.AutoNavigateCommand);
            Assert.IsType<SkippedPage>(next);
            // The second-newest entry again: the auto-navigate process and its value 7 are
            // recorded on the page left.
            Assert.Equal("PreAutoNavigateProcess,7", ActivityHistory.ListAllAsReadOnly().Reverse().Skip(1).First().ExecutedProcessList.Single().ToString());

            next.Top();
            Assert.Contains(nameof(TestWindow.NavigateToTop), window.Calls);
        }

        [Fact]
        public async Task StartupProcessResultsAreRecordedAsValueCanceledOrFailed()
        {
            var page = (PageBase)window.Factory.CreateInstance(nameof(SkippedPage), window);
            page.StartupProcess = () => "started";
            await page.OnNavigatedAsync();
            // The startup result is recorded as the single process of the newest history entry.
            Assert.Equal("StartupProcess,started", ActivityHistory.LastAsClone.ExecutedProcessList.Single().ToString());

            page = (PageBase)window.Factory.CreateInstance(nameof(SkippedPage), window);
            var gate = new ManualResetEventSlim();
            page.StartupProcess = () => { gate.Wait(); return "late"; };
            var navigated = page.OnNavigatedAsync();
            // Cancelling while the process is blocked ends the navigation with a Canceled result,
            // and the gate is released afterwards only to let the blocked function return.
            page.CancelStartup();
            await navigated;
            gate.Set();
            Assert.True(page.StartupCanceled);
            Assert.Equal(ViewProcessResult.Canceled, ActivityHistory.LastAsClone.ExecutedProcessList.Single().ProcessResult);

            page = (PageBase)window.Factory.CreateInstance(nameof(SkippedPage), window);
            // A throwing startup is recorded as Failed rather than escaping the await.
            page.StartupProcess = () => throw new InvalidOperationException();
            await page.OnNavigatedAsync();
            Assert.Equal(ViewProcessResult.Failed, ActivityHistory.LastAsClone.ExecutedProcessList.Single().ProcessResult);
        }

        [Fact]
        public void OnNavigatedLastsAtLeastTheWaitTimeAndSetsTheExitButton()
        {
            CommonViewModelSettings.Settings = new ViewModelSettings { WaitTimeForAutoNavigated = 300 };
            var watch = Stopwatch.StartNew();
            NavigateTo(nameof(SkippedPage));
            // With a 300 ms wait, navigating to SkippedPage must take at least that long, and 10
            // ms of slack covers timer granularity.
            Assert.True(watch.ElapsedMilliseconds >= 290, watch.ElapsedMilliseconds.ToString());
            NavigateTo(nameof(FirstPage));

            // Across both navigations the exit button is disabled once and then enabled once, in
            // that order.
            Assert.Equal(
                new[] { nameof(TestWindow.DisableExitButton), nameof(TestWindow.EnableExitButton) },
                window.Calls.Where(c => c.EndsWith("ExitButton")));
        }

        [Fact]
        public void WindowCallsReachTheWindowHandler()
        {
            var page = NavigateTo(nameof(FirstPage));

            page.Popup(PopupKind.Processing);
            Assert.Equal(MessageBoxReturnType.Yes, page.Ask(MessageBoxKind.Confirm));
            Assert.Equal(MessageBoxReturnType.Yes, page.Ask(MessageBoxKind.Confirm, "sure?"));
            page.UseWindow();

            // The first two recorded calls come before these page calls and are skipped. A null
            // message is recorded as null, and both Ask calls are expected to return Yes.
            Assert.Equal(
                new[]
                {
                    "ShowPopupDialog Processing", "ShowMessageBox Confirm null", "ShowMessageBox Confirm sure?",
                    "HidePopupDialog True", "ResetProcessingViewTimer True", "HideWindow", "ShowWindow", "CloseWindow",
                    "CloseWindowAndReboot", "EnableExitButton", "DisableExitButton", "RunOnUIThread",
                },
                window.Calls.Skip(2));
        }

        [Fact]
        public void SettingTheFocusFlagRaisesItsStaticEvent()
        {
            var raised = 0;
            EventHandler handler = (sender, e) => raised++;
            // Both assignments raise the static event, and the handler is removed before asserting
            // so it does not stay on the static event for other tests.
            ViewModelBase.IsEnableFocusAndDefaultInWindowContentsChanged += handler;
            ViewModelBase.IsEnableFocusAndDefaultInWindowContents = false;
            ViewModelBase.IsEnableFocusAndDefaultInWindowContents = true;
            ViewModelBase.IsEnableFocusAndDefaultInWindowContentsChanged -= handler;

            Assert.Equal(2, raised);
        }
    }
}
