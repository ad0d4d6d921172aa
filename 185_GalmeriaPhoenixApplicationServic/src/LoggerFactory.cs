/*
 * Singleton factory, exported under both the application's and Microsoft's ILoggerFactory
 * contracts, that hands out log4net-backed loggers. CreateLogger caches one InnerLogger per
 * calling assembly and category, all sharing the optional trace provider and level cache, while
 * the generic overload builds a fresh Logging<T> on every call. Providers added from outside are
 * ignored, and disposal empties the cache.
 */
using System;
using System.Collections.Concurrent;
using System.Reflection;
using log4net;
using Microsoft.Extensions.Logging;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.ApplicationService.LoggingService
{
    [Export(typeof(ILoggerFactory), IsSingleton = true)]
    [Export(typeof(Microsoft.Extensions.Logging.ILoggerFactory), IsSingleton = true)]
    public sealed class LoggerFactory : ILoggerFactory, Microsoft.Extensions.Logging.ILoggerFactory, IDisposable
    {
        private readonly Lazy<ILogLevelCache> logLevelCache;
        private readonly Lazy<ISensorLogging> sensorLogging;
        private readonly Lazy<ITraceProvider> traceProvider;
        private readonly Lazy<ISensorManager> sensorManager;
        private readonly Lazy<IPerformanceSensorManager> performanceSensorManager;
        /// <summary>
        /// The key includes the calling assembly, so one category requested from two assemblies
        /// yields two InnerLogger instances.
        /// </summary>
        private readonly ConcurrentDictionary<LoggerKey, Microsoft.Extensions.Logging.ILogger> loggerCache = new ConcurrentDictionary<LoggerKey, Microsoft.Extensions.Logging.ILogger>();

        [ImportingConstructor]
        public LoggerFactory(
            [Instance(IsOptional = true)] Lazy<ILogLevelCache> logLevelCache = null,
            [Instance(IsOptional = true)] Lazy<ISensorLogging> sensorLogging = null,
            [Instance(IsOptional = true)] Lazy<ITraceProvider> traceProvider = null,
            [Instance(IsOptional = true)] Lazy<ISensorManager> sensorManager = null,
            [Instance(IsOptional = true)] Lazy<IPerformanceSensorManager> performanceSensorManager = null)
        {
            this.logLevelCache = logLevelCache;
            this.sensorLogging = sensorLogging;
            this.traceProvider = traceProvider;
            this.sensorManager = sensorManager;
            this.performanceSensorManager = performanceSensorManager;
        }

        public Microsoft.Extensions.Logging.ILogger CreateLogger(string categoryName)
        {
            // GetCallingAssembly reports the assembly whose code called this method; under a race
            // GetOrAdd may run the factory twice, but only one logger is stored and returned to
            // both callers.
            return this.loggerCache.GetOrAdd(new LoggerKey(Assembly.GetCallingAssembly(), categoryName),
                loggerKey =>
                    new InnerLogger(LogManager.GetLogger(loggerKey.CategoryName), this.traceProvider, this.logLevelCache));
        }

        public ILogging CreateLogger<T>()
        {
            // Not cached: each call creates a new instance.
            return new Logging<T>(this.sensorLogging, this.traceProvider, this.sensorManager, this.performanceSensorManager, this);
        }

        public void AddProvider(Microsoft.Extensions.Logging.ILoggerProvider provider)
        {
            // Only one provider
        }

        public void Dispose()
        {
            this.loggerCache.Clear();
        }

        /// <summary>
        /// Value key over assembly and category; categories compare ordinally and case-sensitively.
        /// </summary>
        private class LoggerKey : IEquatable<LoggerKey>
        {
            public Assembly Assembly { get; }
            public string CategoryName { get; }

            public LoggerKey(Assembly assembly, string categoryName)
            {
                Assembly = assembly;
                CategoryName = categoryName;
            }

            public override int GetHashCode()
            {
                return (Assembly.GetHashCode() * 397) ^ CategoryName.GetHashCode();
            }

            public bool Equals(LoggerKey other)
            {
                return Equals(this, other);
            }

            public override bool Equals(object other)
            {
                return Equals(this, other as LoggerKey);
            }

            private static bool Equals(LoggerKey x, LoggerKey y)
            {
                if (x == null) return y == null;
                if (y == null) return false;
                // Requires an exact type match, so a derived key never equals a base one.
                if (x.GetType() != y.GetType()) return false;
                return x.Assembly.Equals(y.Assembly) && string.Equals(x.CategoryName, y.CategoryName);
            }
        }
    }
}
