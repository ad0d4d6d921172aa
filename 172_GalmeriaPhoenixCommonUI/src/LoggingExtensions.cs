/*
 * Gives any object access to loggers and performance logging through the service locator, with
 * fallbacks for design mode and for runs without a configured locator. Typed loggers come from
 * ILoggerFactory.CreateLogger<T>. A dummy logger is returned instead in design mode, when no
 * locator provider is set, or when resolution throws. The receiver object is ignored: only the
 * type argument matters. The performance services are kept in static fields once resolved.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.ApplicationService.LoggingService;

namespace Galmeria.Phoenix.CommonUI
{
    public static class LoggingExtensions
    {
        private static IPerformanceAreasLogging areasLogging;

        /// <summary>
        /// Resolved once, on the first PerformanceLogger call. If that resolution throws, Lazy
        /// keeps the exception and throws it again on later accesses.
        /// </summary>
        private static Lazy<IPerformanceEventLogging> performanceEventLogging = new Lazy<IPerformanceEventLogging>(() =>
            ServiceLocator.Current.GetInstance<IPerformanceEventLogging>());

        public static IPerformanceAreasLogging PerformanceAreasLogging
        {
            get
            {
                // Only a successful lookup is cached. Design mode and a failed lookup return null
                // without storing anything, so the next access tries again.
                if (areasLogging == null)
                {
                    if (DesignerPropertiesHelper.IsInDesignMode)
                    {
                        return null;
                    }

                    try
                    {
                        areasLogging = ServiceLocator.Current.GetInstance<IPerformanceAreasLogging>();
                    }
                    catch
                    {
                        return null;
                    }
                }

                return areasLogging;
            }
        }

        public static IPerformanceEventLogging PerformanceLogger(this object o) => 
            performanceEventLogging.Value;

        public static ILogging Logger<T>(this object o) =>
            GetLoggingService<T>();

        public static ILogging Logger<T>(this T o) =>
            GetLoggingService<T>();

        public static ILogging Logger<T>() => GetLoggingService<T>();
        
        public static ILogging Logger(Type type) => CreateLoggingInstance(type);

        private static ILogging CreateLoggingInstance(Type type)
        {
            if (ServiceLocator.IsLocationProviderSet == false)
            {
                return LoggingExtension.CreateDummy<object>();
            }

            var loggerFactory = ServiceLocator.Current.GetInstance<ILoggerFactory>();
            if (loggerFactory == null)
            {
                return LoggingExtension.CreateDummy<object>();
            }

            // Uses reflection on the factory's runtime type to find the single generic method
            // whose name contains CreateLogger, then closes it over the given type. Single throws
            // if there is none or more than one, and unlike GetLoggingService, nothing here
            // catches that.
            return (ILogging)loggerFactory.GetType().GetMethods().Where(m => m.Name.Contains("CreateLogger") && m.ContainsGenericParameters).Single().MakeGenericMethod(type).Invoke(loggerFactory, Array.Empty<object>());
        }

        private static ILogging GetLoggingService<T>()
        {
            if (DesignerPropertiesHelper.IsInDesignMode)
            {
                return LoggingExtension.CreateDummy<T>();
            }

            if (ServiceLocator.IsLocationProviderSet == false)
            {
                return LoggingExtension.CreateDummy<T>();
            }

            try
            {
                return ServiceLocator.Current.GetInstance<ILoggerFactory>().CreateLogger<T>();
            }
            catch
            {
                return LoggingExtension.CreateDummy<T>();
            }
        }
    }
}
