/*
 * Builds a route navigator from its type. A null type gives null, and a type not derived from
 * RouteNavigatorBase throws ArgumentOutOfRangeException. Otherwise Activator calls the type's
 * parameterless constructor.
 */
using Selnevel.IJ.Common.ViewModel.Base;
using System;

namespace Selnevel.IJ.Common.ViewModel.Factories
{
    public static class RouteNavigatorFactory
    {
        public static RouteNavigatorBase CreateInstance(Type routeNavigatorType)
        {
            if (routeNavigatorType == null) { return null; }
            if (!typeof(RouteNavigatorBase).IsAssignableFrom(routeNavigatorType)) { throw new ArgumentOutOfRangeException(nameof(routeNavigatorType)); }
            return Activator.CreateInstance(routeNavigatorType) as RouteNavigatorBase;
        }
    }
}
