// Example: a console program wired to the library the way a wizard app is. ConsoleWindow stands
// where the app's WPF window, derived from MainWindowBase, goes: WPF runs only on Windows.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Selnevel.IJ.Common.AppModel.Base;
using Selnevel.IJ.Common.AppModel.Factories;
using Selnevel.IJ.Common.Core.ModelBase;
using Selnevel.IJ.Common.Logger;
using Selnevel.IJ.Common.Utility;
using Selnevel.IJ.Common.ViewModel.Activity;
using Selnevel.IJ.Common.ViewModel.Base;
using Selnevel.IJ.Common.ViewModel.Factories;
using Selnevel.IJ.Common.ViewModel.FactoryInterfaces;
using Selnevel.IJ.Common.ViewModel.Properties;
using Selnevel.IJ.Common.ViewModel.ViewInterfaces;

namespace Selnevel.IJ.Common.Example
{
    /// <summary>
    /// Main sets only WaitTimeForAutoNavigated, so the three string settings stay null.
    /// </summary>
    public sealed class ExampleSettings : ICommonViewModelSettings
    {
        public int WaitTimeForAutoNavigated { get; set; }
        public string ExeLangID { get; set; }
        public string ExeLangCultureID { get; set; }
        public string ExeResidence { get; set; }
    }

    // The model chain: app use case -> use case -> service -> DLL wrapper.
    public sealed class GreetingWrapper : DllWrapperBase
    {
        private readonly string greeting;

        /// <summary>
        /// args is the wrapper's row in the factory's last table, { "Hello" }, so Greet("world")
        /// returns "Hello, world!".
        /// </summary>
        public GreetingWrapper(object[] args) => greeting = (string)args[0];

        public string Greet(string name) => $"{greeting}, {name}!";

        /// <summary>
        /// Runs when the service's base Terminate reaches this wrapper, so teardown order shows in
        /// the output.
        /// </summary>
        public override void Terminate() => Console.WriteLine("GreetingWrapper terminated");
    }

    public sealed class GreetingService : ServiceBase
    {
        public GreetingService(IEnumerable<object> dllWrapperList) : base(dllWrapperList) { }

        /// <summary>
        /// Uses the first GreetingWrapper among the injected objects; First throws if the table
        /// listed none.
        /// </summary>
        public string Greet(string name) => DllWrapperList.OfType<GreetingWrapper>().First().Greet(name);

        public override void Terminate()
        {
            Console.WriteLine("GreetingService terminating");
            // base.Terminate passes termination on to the wrappers; without it GreetingWrapper
            // would never print.
            base.Terminate();
        }
    }

    public sealed class GreetingUseCase : UseCaseBase
    {
        public GreetingUseCase(IEnumerable<object> serviceList) : base(serviceList) { }

        /// <summary>
        /// ExtractService returns null when no listed service matches, which would surface here as
        /// a NullReferenceException.
        /// </summary>
        public string Greet(string name) => ((GreetingService)ExtractService(typeof(GreetingService))).Greet(name);
    }

    public sealed class GreetingAppUseCase : AppUseCaseBase
    {
        public GreetingAppUseCase(object useCase) : base(useCase) { }

        /// <summary>
        /// UseCase is the object the factory built from the first table, where GreetingAppUseCase
        /// maps to GreetingUseCase.
        /// </summary>
        public string Greet(string name) => ((GreetingUseCase)UseCase).Greet(name);
    }

    public sealed class ExampleAppUseCaseFactory : AppUseCaseFactory
    {
        /// <summary>
        /// The four tables link the chain level by level: app use case to use case, use case to
        /// services, service to wrappers, and wrapper to its constructor arguments. A type missing
        /// at any level makes creation throw ArgumentOutOfRangeException, as the app model tests
        /// show.
        /// </summary>
        public ExampleAppUseCaseFactory()
            : base(
                new Dictionary<Type, Type> { { typeof(GreetingAppUseCase), typeof(GreetingUseCase) } },
                new Dictionary<Type, IEnumerable<Type>> { { typeof(GreetingUseCase), new[] { typeof(GreetingService) } } },
                new Dictionary<Type, IEnumerable<Type>> { { typeof(GreetingService), new[] { typeof(GreetingWrapper) } } },
                new Dictionary<Type, IEnumerable<object>> { { typeof(GreetingWrapper), new object[] { "Hello" } } })
        {
        }
    }

    // The two screens and the route between them.
    public sealed class NameViewModel : ViewModelBase
    {
        private string name;

        /// <summary>
        /// NotSkip keeps this page on the Back path, which is how Main's Back press returns here.
        /// </summary>
        public NameViewModel(object[] args) : base(args, SkipBackState.NotSkip, ExitButtonState.Enable)
        {
            // Greets through the app use case as part of the Next step and returns Success so
            // navigation goes on to the route's next page.
            PreNextProcess = () =>
            {
                Console.WriteLine(ExtractAppUseCase<GreetingAppUseCase>().Greet(Name));
                return ViewProcessResult.Success;
            };
        }

        public string Name
        {
            // Reads "nobody" until a value is set; the stored view state is what Main prints as
            // the restored Name after coming back.
            get => GetViewStateProperty(ref name, "nobody");
            set => SetViewStateProperty(ref name, value);
        }
    }

    public sealed class DoneViewModel : ViewModelBase
    {
        /// <summary>
        /// ExitButtonState.Disable is why the window prints that the exit button is disabled on
        /// reaching this page.
        /// </summary>
        public DoneViewModel(object[] args) : base(args, SkipBackState.NotSkip, ExitButtonState.Disable) { }
    }

    public sealed class ExampleRoute : RouteNavigatorBase
    {
        /// <summary>
        /// Only NameViewModel is given this route in Main, and DoneViewModel maps to null, so the
        /// wizard has exactly one forward step.
        /// </summary>
        public override string GetNextViewModelName() => nameof(DoneViewModel);
    }

    // Stands where the app's WPF window, derived from MainWindowBase, goes.
    public sealed class ConsoleWindow : INavigationHandler, IUIControlHandler, IUIThreadHandler, IPopupHandler
    {
        private readonly IViewModelFactory factory;

        public ConsoleWindow(IViewModelFactory factory) => this.factory = factory;

        public IViewModelBase Page { get; private set; }

        public void Navigate(string viewModelName)
        {
            Console.WriteLine($"[window] navigate to {viewModelName}");
            // The factory receives this window as the handler the new view model calls back into.
            var next = factory.CreateInstance(viewModelName, this);
            // Blocks until the page's navigated work ends, so the old page is disposed only once
            // the new one is ready.
            next.OnNavigatedAsync().Wait();
            Page?.Dispose();
            // Page is swapped last because RunAndWait polls it; assigning it earlier would end the
            // wait before the new page had finished loading.
            Page = next;
        }

        public void NavigateToTop()
        {
            // Cleanup runs before the top page is built; the top page is whichever type
            // ViewModelTypes lists first.
            factory.Cleanup();
            Navigate(factory.ViewModelTypes.First().Name);
        }

        public void DisableAllControls() { }

        public void EnableAllControls() { }

        public void DisableExitButton() => Console.WriteLine("[window] exit button disabled");

        public void EnableExitButton() => Console.WriteLine("[window] exit button enabled");

        public void HideWindow() => Console.WriteLine("[window] hidden");

        public void ShowWindow() => Console.WriteLine("[window] shown");

        public void CloseWindow() => Console.WriteLine("[window] closed");

        public void CloseWindowAndReboot() => Console.WriteLine("[window] closed for a reboot");

        /// <summary>
        /// The console has no UI thread, so both overloads run the work inline on the caller's
        /// thread.
        /// </summary>
        public void RunOnUIThread(Action action) => action();

        public T RunOnUIThread<T>(Func<T> func) => func();

        /// <summary>
        /// The popup and processing-timer members do nothing because a console has no dialogs to
        /// show.
        /// </summary>
        public void HidePopupDialog(bool isEnableExitButton) { }

        public void StartProcessingViewTimer() { }

        public void ShowProcessingPopupIfNeeded() { }

        public void ResetProcessingViewTimer(bool isEnableExitButton) { }
    }

    public static class Program
    {
        public static void Main()
        {
            CommonViewModelSettings.Settings = new ExampleSettings { WaitTimeForAutoNavigated = 100 };
            var logPath = Path.Combine(Path.GetTempPath(), "selnevel-example.log");
            // LogHandler writes only to a file that exists, and without one the lines go to the
            // console alone, as the logger tests show; writing empty text also drops earlier runs.
            File.WriteAllText(logPath, string.Empty);
            // The null second argument means no AutoLogProxyFactory, so no method calls are
            // auto-logged.
            LoggerFactory.Initialize(new LogHandler(logPath), null);

            // Tables: each view model's route navigator (null for none), each view model's app use
            // case types, then the factory that builds those use cases.
            var factory = new ViewModelFactory(
                new Dictionary<Type, Type> { { typeof(NameViewModel), typeof(ExampleRoute) }, { typeof(DoneViewModel), null } },
                new Dictionary<Type, IEnumerable<Type>>
                {
                    { typeof(NameViewModel), new[] { typeof(GreetingAppUseCase) } },
                    { typeof(DoneViewModel), new Type[0] },
                },
                new ExampleAppUseCaseFactory());
            var window = new ConsoleWindow(factory);

            // Creates NameViewModel along with its GreetingAppUseCase chain.
            window.Navigate(nameof(NameViewModel));
            ((NameViewModel)window.Page).Name = "world";
            // Next runs PreNextProcess, which prints "Hello, world!", then the route sends the
            // window to DoneViewModel.
            RunAndWait(window, ((ViewModelBase)window.Page).DefaultNextButtonCommand);
            // Back returns to NameViewModel, and its Name comes back as "world" rather than
            // "nobody".
            RunAndWait(window, ((ViewModelBase)window.Page).DefaultBackButtonCommand);
            Console.WriteLine($"restored Name: {((NameViewModel)window.Page).Name}");

            foreach (var activity in ActivityHistory.ListAllAsReadOnly())
            {
                Console.WriteLine($"history: {activity}");
            }

            // Terminates the use case chains, which prints the service and wrapper messages,
            // before the log is read.
            factory.Cleanup();
            // The log is read as Shift_JIS because LogHandler writes in that encoding, per the
            // logger tests.
            foreach (var line in File.ReadAllLines(logPath, Encoding.GetEncoding("Shift_JIS")))
            {
                Console.WriteLine($"log: {line}");
            }
        }

        /// <summary>Runs a screen's command and waits for the window to show the next screen.</summary>
        private static void RunAndWait(ConsoleWindow window, CommandExecutor command)
        {
            var page = window.Page;
            command.Execute();
            // A reference check: the loop ends once Navigate assigns a different page, and it
            // keeps polling for as long as the command does not navigate.
            while (window.Page == page)
            {
                Thread.Sleep(10);
            }
        }
    }
}
