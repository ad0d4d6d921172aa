/*
 * Implements the logger over NLog, and also over Application Insights for exceptions, timings and
 * user actions. Every convenience overload builds the matching entry and forwards it to the entry
 * overload. That overload creates a LogEventInfo named after T's full type name, fills its
 * Properties through the entry's CopyPropertiesToDictionary and logs it. The telemetry call runs
 * only once TelemetryLogging has been initialised, because its client stays null until then. Debug
 * entries never reach telemetry.
 */
namespace Syrora.SoundStudio.Logging
{
    using System.Linq;

    using Syrora.SoundStudio.Logging.LogEntries;

    using NLog;

    using BaseLogEntry = Syrora.SoundStudio.Logging.LogEntries.BaseLogEntry;

    public sealed class NLogLogger<T> : Logger<T>
    {
        private const string PerformanceDefaultMessage = "Performance Trace";

        /// <summary>
        /// Named after T's full name, so NLog rules can route or filter output per consuming class.
        /// </summary>
        private readonly NLog.ILogger nlogLogger;

        public NLogLogger()
        {
            this.nlogLogger = LogManager.GetLogger(typeof(T).FullName);
        }

        public override void Debug(DebugEntry debugEntry)
        {
            // Debug entries are written at NLog's Trace level, with the entry message as the event
            // text; that message may be null.
            var loggingEvent = new LogEventInfo(LogLevel.Trace, typeof(T).FullName, debugEntry.Message);
            debugEntry.CopyPropertiesToDictionary(loggingEvent.Properties);

            this.nlogLogger.Log(loggingEvent);
        }

        public override void Debug(string action)
        {
            var entry = new DebugEntry(action);
            this.Debug(entry);
        }

        public override void Debug(string action, string message)
        {
            var entry = new DebugEntry(action, message);
            this.Debug(entry);
        }

        public override void Debug(string action, string message, string category)
        {
            var entry = new DebugEntry(action, message, category);
            this.Debug(entry);
        }

        public override void Debug(string action, string message, string category, params System.Collections.Generic.KeyValuePair<string, object>[] customProperties)
        {
            var entry = new DebugEntry(action, message, category, customProperties);
            this.Debug(entry);
        }

        public override void LogException(ExceptionEntry entry)
        {
            // Logged at Error level with the exception attached as the event's Exception, so
            // layouts that render exceptions include it.
            var logEvent = new LogEventInfo(LogLevel.Error, typeof(T).FullName, entry.Message)
            {
                Exception = entry.Exception
            };
            
            entry.CopyPropertiesToDictionary(logEvent.Properties);

            this.nlogLogger.Log(logEvent);

            // Runs after the NLog write. The entry's custom properties, message and category are
            // sent as string properties.
            TelemetryLogging.Client?.TrackException(entry.Exception, this.ToTelemetryProperties(entry));
        }

        public override void LogException(System.Exception exception)
        {
            var entry = new ExceptionEntry(exception);
            this.LogException(entry);
        }

        public override void LogException(System.Exception exception, string message)
        {
            var entry = new ExceptionEntry(exception, message);
            this.LogException(entry);
        }

        public override void LogException(System.Exception exception, string message, string category)
        {
            var entry = new ExceptionEntry(exception, message, category);
            this.LogException(entry);
        }

        public override void LogException(System.Exception exception, string message, string category, params System.Collections.Generic.KeyValuePair<string, object>[] customProperties)
        {
            var entry = new ExceptionEntry(exception, message, category, customProperties);
            this.LogException(entry);
        }

        public override void TracePerformance(PerformanceTraceEntry entry)
        {
            // Performance entries have no message, so a fixed text is used. The action and
            // duration appear only among the event properties.
            var loggingEvent = new LogEventInfo(LogLevel.Trace, typeof(T).FullName, PerformanceDefaultMessage);
            entry.CopyPropertiesToDictionary(loggingEvent.Properties);

            this.nlogLogger.Log(loggingEvent);
            
            // The action names the metric and the value is in milliseconds, so a duration of 1.25
            // seconds is sent as 1250.
            TelemetryLogging.Client?.TrackMetric(entry.Action, entry.Duration.TotalMilliseconds, this.ToTelemetryProperties(entry));
        }

        public override void TracePerformance(string action, System.TimeSpan duration)
        {
            // Unlike the other short overloads, this one uses T's simple name as the category
            // instead of leaving UNSPECIFIED, so NLogLogger<System.String> gives String.
            var category = typeof(T).Name;

            var entry = new PerformanceTraceEntry(action, duration, category);
            this.TracePerformance(entry);
        }

        public override void TracePerformance(string action, System.TimeSpan duration, string category)
        {
            var entry = new PerformanceTraceEntry(action, duration, category);
            this.TracePerformance(entry);
        }

        public override void TracePerformance(string action, System.TimeSpan duration, string category, params System.Collections.Generic.KeyValuePair<string, object>[] customProperties)
        {
            var entry = new PerformanceTraceEntry(action, duration, category, customProperties);
            this.TracePerformance(entry);
        }

        public override void TraceUser(UserTraceEntry entry)
        {
            var loggingEvent = new LogEventInfo(LogLevel.Trace, typeof(T).FullName, entry.Message);
            entry.CopyPropertiesToDictionary(loggingEvent.Properties);

            this.nlogLogger.Log(loggingEvent);
            
            // User actions go to telemetry as custom events named by the action.
            TelemetryLogging.Client?.TrackEvent(entry.Action, this.ToTelemetryProperties(entry));
        }

        public override void TraceUser(string user, string action)
        {
            var entry = new UserTraceEntry(user, action);
            this.TraceUser(entry);
        }

        public override void TraceUser(string user, string action, string message)
        {
            var entry = new UserTraceEntry(user, action, message);
            this.TraceUser(entry);
        }

        public override void TraceUser(string user, string action, string message, string category)
        {
            var entry = new UserTraceEntry(user, action, message, category);
            this.TraceUser(entry);
        }

        public override void TraceUser(string user, string action, string message, string category, params System.Collections.Generic.KeyValuePair<string, object>[] customProperties)
        {
            var entry = new UserTraceEntry(user, action, message, category, customProperties);
            this.TraceUser(entry);
        }
        
        /// <summary>
        /// Used for performance entries, which have no message. Custom values become strings
        /// through ToString, null values stay null, and Category is added last. A custom property
        /// already named Category makes Add throw ArgumentException, and this happens after the
        /// NLog write.
        /// </summary>
        private System.Collections.Generic.IDictionary<string, string> ToTelemetryProperties(BaseLogEntry entry)
        {
            var properties = entry.CustomProperties.ToDictionary(k => k.Key, k => k.Value?.ToString());
            properties.Add("Category", entry.Category);

            return properties;
        }

        /// <summary>
        /// Chosen at compile time for exception and user entries, because it takes the more
        /// specific type. It also adds Message, so a custom key named Message or Category makes Add
        /// throw.
        /// </summary>
        private System.Collections.Generic.IDictionary<string, string> ToTelemetryProperties(BaseLogEntryWithMessage entry)
        {
            var properties = entry.CustomProperties.ToDictionary(k => k.Key, k => k.Value?.ToString());
             
            properties.Add("Message", entry.Message);
            properties.Add("Category", entry.Category);

            return properties;
        }
    }
}
