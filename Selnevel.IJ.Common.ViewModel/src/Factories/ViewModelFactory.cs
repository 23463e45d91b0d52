/*
 * Creates view models by name from two dictionaries keyed by view model type: one gives the route
 * navigator type, the other the app use case types. CreateInstance finds the type and builds its
 * route navigator. It then builds a ViewModelBaseCommand whose activity registrant for that name
 * is wrapped by the auto logger, and gets the use case list from the use case factory. Both are
 * passed to the view model's constructor. Cleanup hands over to the use case factory.
 */
using Selnevel.IJ.Common.Utility;
using Selnevel.IJ.Common.ViewModel.Activity;
using Selnevel.IJ.Common.ViewModel.Base;
using Selnevel.IJ.Common.ViewModel.FactoryInterfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Selnevel.IJ.Common.ViewModel.Factories
{
    public sealed class ViewModelFactory : IViewModelFactory
    {
        private readonly IReadOnlyDictionary<Type, Type> vmRouteTypeDictionary;
        private readonly IReadOnlyDictionary<Type, IEnumerable<Type>> vmAppUseCaseTypeDictionary;
        private readonly IAppUseCaseFactory appUseCaseFactory;

        /// <param name="viewModelRouteNavigatorTypeDictionary">ViewModelの型に対応する ViewModelRouteNavigator の辞書</param>
        /// <param name="viewModelAppUseCaseTypeDictionary">ViewModelの型に対応する AppUseCases の辞書</param>
        public ViewModelFactory(IReadOnlyDictionary<Type, Type> viewModelRouteNavigatorTypeDictionary,
            IReadOnlyDictionary<Type, IEnumerable<Type>> viewModelAppUseCaseTypeDictionary,
            IAppUseCaseFactory appUseCaseFactory)
        {
            this.vmRouteTypeDictionary = viewModelRouteNavigatorTypeDictionary ?? throw new ArgumentNullException(nameof(viewModelRouteNavigatorTypeDictionary));
            this.vmAppUseCaseTypeDictionary = viewModelAppUseCaseTypeDictionary ?? throw new ArgumentNullException(nameof(viewModelAppUseCaseTypeDictionary));
            this.appUseCaseFactory = appUseCaseFactory ?? throw new ArgumentNullException(nameof(appUseCaseFactory));
        }

        /// <summary>
        /// Lists every type registered for routing, including any that are missing from the use
        /// case dictionary, which CreateInstance rejects.
        /// </summary>
        public IEnumerable<Type> ViewModelTypes => vmRouteTypeDictionary?.Keys;

        public IViewModelBase CreateInstance(string viewModelName, object windowHandler)
        {
            if (string.IsNullOrWhiteSpace(viewModelName)) { throw new ArgumentException($"'{nameof(viewModelName)}' を null または空白にすることはできません。", nameof(viewModelName)); }
            // Matches on the simple type Name, not the namespace-qualified name. If two keys share
            // a Name, the first one enumerated wins.
            Type viewModelType = vmRouteTypeDictionary?.FirstOrDefault(pair => pair.Key.Name == viewModelName).Key;
            if (viewModelType == null) { throw new ArgumentException($"'{viewModelName}' は ViewModelRouteTypeDictionary に登録されてません ", nameof(viewModelName)); }
            if (!typeof(IViewModelBase).IsAssignableFrom(viewModelType)) { throw new ArgumentException($"'{viewModelType.Name}' は ViewModelBase を実装しません ", nameof(viewModelName)); }

            if (!vmRouteTypeDictionary.TryGetValue(viewModelType, out Type routeType)) { throw new ArgumentException($"'{viewModelName}' は ViewModelRouteTypeDictionary に登録されてません ", nameof(viewModelName)); }
            if (!vmAppUseCaseTypeDictionary.TryGetValue(viewModelType, out IEnumerable<Type> appUseCaseTypes)) { throw new ArgumentException($"'{viewModelName}' は ViewModelAppUseCaseTypeDictionary に登録されてません ", nameof(viewModelName)); }

            // A null route type here gives a null navigator, and a Next command then navigates
            // with a null name.
            var viewModelRouteNavigator = RouteNavigatorFactory.CreateInstance(routeType);
            var viewModelBaseCommand = new ViewModelBaseCommand(
                LoggerFactory.CreateAutoLogger(new ActivityRegistrant(viewModelName)),
                viewModelRouteNavigator, windowHandler);

            var appUseCaseList = appUseCaseFactory.CreateAppUseCaseList(appUseCaseTypes);

            // Both objects go into one object[], which Activator passes as the single constructor
            // argument. The view model type therefore needs a public constructor taking an object
            // array.
            object[] viewModelArgs = { viewModelBaseCommand, appUseCaseList };
            return Activator.CreateInstance(viewModelType, new object[] { viewModelArgs }) as IViewModelBase;
        }

        public void Cleanup()
        {
            this.appUseCaseFactory.Cleanup();
        }
    }
}
