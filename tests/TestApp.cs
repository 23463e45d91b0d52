/*
 * Builds a small wizard on the library for the tests: three pages sharing PageBase, which opens
 * protected view model members, a route that walks a fixed page order, an account app use case
 * chain, and TestWindow, which creates pages through ViewModelFactory and records each window call
 * it receives as a string. Pages reach the window through the handler interfaces it implements;
 * tests read Calls, Current and the Navigated task to see what happened.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Selnevel.IJ.Common.AppModel.Base;
using Selnevel.IJ.Common.AppModel.Factories;
using Selnevel.IJ.Common.Core.ModelBase;
using Selnevel.IJ.Common.ViewModel.Activity;
using Selnevel.IJ.Common.ViewModel.Base;
using Selnevel.IJ.Common.ViewModel.Factories;
using Selnevel.IJ.Common.ViewModel.Properties;
using Selnevel.IJ.Common.ViewModel.ViewInterfaces;

namespace Selnevel.IJ.Common.Tests
{
    // A small wizard app built on the library the way an app is: three pages, one route navigator,
    // an app use case chain and a window handler standing where a WPF window goes.
    public enum MessageBoxKind { Confirm }

    /// <summary>
    /// These enums fill the type arguments of the generic ViewModelBase and of the popup handler
    /// interfaces.
    /// </summary>
    public enum PopupKind { Processing }

    public sealed class ViewModelSettings : ICommonViewModelSettings
    {
        public int WaitTimeForAutoNavigated { get; set; }
        public string ExeLangID { get; set; }
        public string ExeLangCultureID { get; set; }
        public string ExeResidence { get; set; }
    }

    /// <summary>
    /// Republishes protected ViewModelBase members so that tests can call them from outside.
    /// </summary>
    public abstract class PageBase : ViewModelBase<MessageBoxReturnType, MessageBoxKind, PopupKind>
    {
        private string choice;

        protected PageBase(object[] args, SkipBackState skipOnBack, ExitButtonState exitButtonState)
            : base(args, skipOnBack, exitButtonState)
        {
            // Records cancellation in a flag that tests can read back.
            CancelStartupProcess = () => StartupCanceled = true;
        }

        public string Choice
        {
            // Reads "initial" until a value is set.
            get => GetViewStateProperty(ref choice, "initial");
            set => SetViewStateProperty(ref choice, value);
        }

        public bool StartupCanceled { get; private set; }

        public AccountAppUseCase Account => ExtractAppUseCase<AccountAppUseCase>();

        /// <summary>
        /// Cancels the base's startup token from outside the page.
        /// </summary>
        public void CancelStartup() => OnStartupCancelToken.Cancel();

        public void Popup(PopupKind kind) => ShowPopupDialog(kind);

        public MessageBoxReturnType Ask(MessageBoxKind kind) => ShowMessageBox(kind);

        public MessageBoxReturnType Ask(MessageBoxKind kind, string message) => ShowMessageBox(kind, message);

        /// <summary>
        /// Calls each window-facing helper in turn, so TestWindow's Calls shows what each one
        /// forwards to the window.
        /// </summary>
        public void UseWindow()
        {
            HidePopupDialog();
            StopPreparingNavigate();
            HideWindow();
            ShowWindow();
            CloseWindow();
            CloseWindowAndReboot();
            EnableExitButton();
            DisableExitButton();
            RunOnUIThread(() => { });
        }

        public void Top() => BackToTop();

        /// <summary>
        /// Registers the action as a command named AppCommand with the Empty command type.
        /// </summary>
        public CommandExecutor AppCommand(Action action) => RegisterCommand(action, nameof(AppCommand), ViewCommandType.Empty);
    }

    public sealed class FirstPage : PageBase
    {
        public FirstPage(object[] args) : base(args, SkipBackState.NotSkip, ExitButtonState.Enable) { }
    }

    public sealed class SkippedPage : PageBase
    {
        /// <summary>
        /// Skip and a disabled exit button make this the page that differs from the others on Back
        /// and on exit.
        /// </summary>
        public SkippedPage(object[] args) : base(args, SkipBackState.Skip, ExitButtonState.Disable) { }
    }

    public sealed class LastPage : PageBase
    {
        public LastPage(object[] args) : base(args, SkipBackState.NotSkip, ExitButtonState.Enable) { }
    }

    /// <summary>
    /// Listed in the route table but given no row in the use case table.
    /// </summary>
    public sealed class PageWithoutUseCases : PageBase
    {
        public PageWithoutUseCases(object[] args) : base(args, SkipBackState.NotSkip, ExitButtonState.Enable) { }
    }

    /// <summary>
    /// Registered in both tables although it does not derive from ViewModelBase.
    /// </summary>
    public sealed class NotAPage
    {
    }

    public sealed class WizardRoute : RouteNavigatorBase
    {
        private static readonly string[] Order = { nameof(FirstPage), nameof(SkippedPage), nameof(LastPage) };

        public override string GetNextViewModelName()
            => Order[Array.IndexOf(Order, ActivityHistory.LastAsClone.ViewModelName) + 1];
    }

    public sealed class AccountWrapper : DllWrapperBase
    {
        /// <summary>
        /// Kept so that tests can compare it with the factory's argument row { "account.dll", 3 }.
        /// </summary>
        public AccountWrapper(object[] args) => Args = args;

        public object[] Args { get; }

        public int Terminated { get; private set; }

        /// <summary>
        /// Counts calls so that tests can check termination happens once.
        /// </summary>
        public override void Terminate() => Terminated++;
    }

    public sealed class AccountService : ServiceBase
    {
        public AccountService(IEnumerable<object> dllWrapperList) : base(dllWrapperList) { }

        /// <summary>
        /// Single throws unless exactly one AccountWrapper was injected.
        /// </summary>
        public AccountWrapper Wrapper => DllWrapperList.OfType<AccountWrapper>().Single();
    }

    public sealed class AccountUseCase : UseCaseBase
    {
        public AccountUseCase(IEnumerable<object> serviceList) : base(serviceList) { }

        /// <summary>
        /// Null when the factory listed no AccountService, and the cast leaves null unchanged.
        /// </summary>
        public AccountService Service => (AccountService)ExtractService(typeof(AccountService));
    }

    /// <summary>
    /// Has no row in the service table, so building it through the factory fails.
    /// </summary>
    public sealed class UnregisteredUseCase : UseCaseBase
    {
        public UnregisteredUseCase(IEnumerable<object> serviceList) : base(serviceList) { }
    }

    public sealed class AccountAppUseCase : AppUseCaseBase
    {
        public AccountAppUseCase(object useCase) : base(useCase) { }

        public AccountUseCase Inner => (AccountUseCase)UseCase;

        /// <summary>
        /// Reads the first wrapper argument, "account.dll" with the default tables.
        /// </summary>
        public string LibraryPath() => (string)Inner.Service.Wrapper.Args[0];
    }

    public sealed class UnregisteredAppUseCase : AppUseCaseBase
    {
        public UnregisteredAppUseCase(object useCase) : base(useCase) { }
    }

    public sealed class WizardAppUseCaseFactory : AppUseCaseFactory
    {
        /// <summary>
        /// Only the top-level table varies; the service, wrapper and argument tables stay fixed for
        /// every instance.
        /// </summary>
        public WizardAppUseCaseFactory(IReadOnlyDictionary<Type, Type> useCases)
            : base(
                useCases,
                new Dictionary<Type, IEnumerable<Type>> { { typeof(AccountUseCase), new[] { typeof(AccountService) } } },
                new Dictionary<Type, IEnumerable<Type>> { { typeof(AccountService), new[] { typeof(AccountWrapper) } } },
                new Dictionary<Type, IEnumerable<object>> { { typeof(AccountWrapper), new object[] { "account.dll", 3 } } })
        {
        }

        public WizardAppUseCaseFactory()
            : this(new Dictionary<Type, Type> { { typeof(AccountAppUseCase), typeof(AccountUseCase) } })
        {
        }
    }

    public sealed class TestWindow : INavigationHandler, IUIControlHandler, IUIThreadHandler, IPopupHandler,
        IPopupHandler<MessageBoxReturnType, MessageBoxKind>, IPopupHandler<PopupKind>
    {
        private readonly List<string> calls = new List<string>();

        public TestWindow()
        {
            // UseCases is already set here because property initializers run before the
            // constructor body. The tables mix cases: LastPage has a null route and a null use
            // case list, SkippedPage an empty list, and PageWithoutUseCases no row at all.
            Factory = new ViewModelFactory(
                new Dictionary<Type, Type>
                {
                    { typeof(FirstPage), typeof(WizardRoute) },
                    { typeof(SkippedPage), typeof(WizardRoute) },
                    { typeof(LastPage), null },
                    { typeof(PageWithoutUseCases), null },
                    { typeof(NotAPage), null },
                },
                new Dictionary<Type, IEnumerable<Type>>
                {
                    { typeof(FirstPage), new[] { typeof(AccountAppUseCase) } },
                    { typeof(SkippedPage), new Type[0] },
                    { typeof(LastPage), null },
                    { typeof(NotAPage), new Type[0] },
                },
                UseCases);
        }

        public WizardAppUseCaseFactory UseCases { get; } = new WizardAppUseCaseFactory();

        public ViewModelFactory Factory { get; }

        public PageBase Current { get; private set; }

        public Task Navigated { get; private set; }

        public string[] Calls
        {
            // Record takes the same lock, so a snapshot never sees the list mid-update.
            get { lock (calls) { return calls.ToArray(); } }
        }

        /// <summary>Creates the page and starts its navigated work, as MainWindowBase.Navigate does.</summary>
        public void Navigate(string viewModelName)
        {
            if (string.IsNullOrWhiteSpace(viewModelName))
            {
                // Blank and whitespace names are both reported as ArgumentNullException.
                throw new ArgumentNullException(nameof(viewModelName));
            }

            // The cast throws InvalidCastException for a type that is not a PageBase.
            var page = (PageBase)Factory.CreateInstance(viewModelName, this);
            Record("Navigate " + viewModelName);
            // Unlike the app window, this does not wait: the task is kept for tests to await, and
            // Current is set at once.
            Navigated = page.OnNavigatedAsync();
            Current = page;
        }

        public void NavigateToTop() => Record(nameof(NavigateToTop));

        public void DisableAllControls() => Record(nameof(DisableAllControls));

        public void EnableAllControls() => Record(nameof(EnableAllControls));

        public void DisableExitButton() => Record(nameof(DisableExitButton));

        public void EnableExitButton() => Record(nameof(EnableExitButton));

        public void HideWindow() => Record(nameof(HideWindow));

        public void ShowWindow() => Record(nameof(ShowWindow));

        public void CloseWindow() => Record(nameof(CloseWindow));

        public void CloseWindowAndReboot() => Record(nameof(CloseWindowAndReboot));

        /// <summary>
        /// Records the call, then runs the action inline; the generic overload runs inline without
        /// recording.
        /// </summary>
        public void RunOnUIThread(Action action)
        {
            Record(nameof(RunOnUIThread));
            action();
        }

        public T RunOnUIThread<T>(Func<T> func) => func();

        public void HidePopupDialog(bool isEnableExitButton) => Record("HidePopupDialog " + isEnableExitButton);

        public void StartProcessingViewTimer() => Record(nameof(StartProcessingViewTimer));

        public void ShowProcessingPopupIfNeeded() => Record(nameof(ShowProcessingPopupIfNeeded));

        public void ResetProcessingViewTimer(bool isEnableExitButton) => Record("ResetProcessingViewTimer " + isEnableExitButton);

        public MessageBoxReturnType ShowMessageBox(MessageBoxKind messageBoxType, string message)
        {
            // A null message is written as "null", and every message box answers Yes.
            Record($"ShowMessageBox {messageBoxType} {message ?? "null"}");
            return MessageBoxReturnType.Yes;
        }

        public void ShowPopupDialog(PopupKind popupType) => Record("ShowPopupDialog " + popupType);

        private void Record(string call)
        {
            lock (calls) { calls.Add(call); }
        }
    }
}
