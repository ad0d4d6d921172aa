/*
 * Declares the logging contract: four families of calls for debug messages, exceptions,
 * performance timings and user actions. Each family takes either a ready-built entry object or
 * loose arguments of growing length. The loose forms match the constructors of the matching entry
 * class one to one, so an implementation can build the entry and forward it to the entry overload.
 */
namespace Syrora.SoundStudio.Logging
{
    using System;
    using System.Collections.Generic;

    using Syrora.SoundStudio.Logging.LogEntries;

    public interface ILogger
    {
        void Debug(DebugEntry debugEntry);

        void Debug(string action);

        void Debug(string action, string message);

        void Debug(string action, string message, string category);

        void Debug(string action, string message, string category, params KeyValuePair<string, object>[] customProperties);

        void LogException(ExceptionEntry entry);

        void LogException(Exception exception);

        void LogException(Exception exception, string message);

        void LogException(Exception exception, string message, string category);

        void LogException(Exception exception, string message, string category, params KeyValuePair<string, object>[] customProperties);

        /// <summary>
        /// Performance entries carry no message, so this family has no message argument.
        /// </summary>
        void TracePerformance(PerformanceTraceEntry entry);

        void TracePerformance(string action, TimeSpan duration);

        void TracePerformance(string action, TimeSpan duration, string category);

        void TracePerformance(string action, TimeSpan duration, string category, params KeyValuePair<string, object>[] customProperties);

        void TraceUser(UserTraceEntry entry);

        void TraceUser(string user, string action);

        void TraceUser(string user, string action, string message);

        void TraceUser(string user, string action, string message, string category);

        void TraceUser(string user, string action, string message, string category, params KeyValuePair<string, object>[] customProperties);
    }
}
