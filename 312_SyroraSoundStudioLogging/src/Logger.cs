/*
 * Abstract base that ties an ILogger to a type argument, so a dependency container can hand each
 * consumer a logger bound to its own class. It adds only ForType and redeclares every interface
 * member as abstract. A concrete subclass, such as the NLog one, must therefore implement all
 * nineteen overloads.
 */
namespace Syrora.SoundStudio.Logging
{
    using System;
    using System.Collections.Generic;

    using Syrora.SoundStudio.Logging.LogEntries;

    public abstract class Logger<T> : ILogger
    {
        /// <summary>
        /// Fixed to typeof(T), so a Logger&lt;string&gt; reports typeof(string).
        /// </summary>
        public Type ForType { get; } = typeof(T);

        public abstract void Debug(DebugEntry debugEntry);

        public abstract void Debug(string action);

        public abstract void Debug(string action, string message);

        public abstract void Debug(string action, string message, string category);

        /// <summary>
        /// Because of params, callers may pass the custom properties as a comma-separated list of
        /// pairs, as an array, or not at all.
        /// </summary>
        public abstract void Debug(string action, string message, string category, params KeyValuePair<string, object>[] customProperties);

        public abstract void LogException(ExceptionEntry entry);

        public abstract void LogException(Exception exception);

        public abstract void LogException(Exception exception, string message);

        public abstract void LogException(Exception exception, string message, string category);

        public abstract void LogException(Exception exception, string message, string category, params KeyValuePair<string, object>[] customProperties);

        public abstract void TracePerformance(PerformanceTraceEntry entry);

        public abstract void TracePerformance(string action, TimeSpan duration);

        public abstract void TracePerformance(string action, TimeSpan duration, string category);

        public abstract void TracePerformance(string action, TimeSpan duration, string category, params KeyValuePair<string, object>[] customProperties);

        public abstract void TraceUser(UserTraceEntry entry);

        public abstract void TraceUser(string user, string action);

        public abstract void TraceUser(string user, string action, string message);

        public abstract void TraceUser(string user, string action, string message, string category);

        public abstract void TraceUser(string user, string action, string message, string category, params KeyValuePair<string, object>[] customProperties);
    }
}
