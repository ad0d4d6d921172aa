/*
 * Maps this library's Level values to the Microsoft.Extensions.Logging and mobile level enums,
 * reads which levels and performance sensors are switched on from XML resources embedded in this
 * assembly, and supplies an abstract logger base that filters every call through that
 * configuration. LogLevelConfiguration parses each resource once, on the first read of LogLevels
 * or PerformanceSensors. A missing or unparsable resource yields an empty dictionary, so every
 * level and sensor then counts as disabled. MobileLogging's level methods check the configuration,
 * format the text only when enabled, and pass it to the abstract Log(MobileLogLevel, ...) that a
 * subclass implements.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml;
using System.Collections.Concurrent;
using System.Xml.Linq;
using Microsoft.Extensions.Logging;
// using Galmeria.Phoenix.ApplicationService.LoggingServiceContracts;

namespace Galmeria.Phoenix.ApplicationService.LoggingService.Common
{
    /// <summary>
    /// Converts Level into the two other level enums used by the logging back ends.
    /// </summary>
    internal static class LoggingUtilities
    {
        /// <summary>
        /// Holds one entry for each of the six levels; GetLogLevelFromLevel indexes it directly, so
        /// a Level value that is not a key here throws KeyNotFoundException.
        /// </summary>
        private static readonly Dictionary<Level, LogLevel> LevelToLogLevel
            = new Dictionary<Level, LogLevel>
            {
                { Level.Trace, LogLevel.Trace },
                { Level.Info, LogLevel.Information },
                { Level.Debug, LogLevel.Debug },
                { Level.Warn, LogLevel.Warning },
                { Level.Error, LogLevel.Error },
                { Level.Fatal, LogLevel.Critical }
            };

        /// <summary>
        /// Converts a log level to the platform abstracted LogLevel
        /// </summary>
        /// <param name="level"></param>
        /// <returns></returns>
        internal static LogLevel GetLogLevelFromLevel(Level level)
        {
            return LevelToLogLevel[level];
        }

        /// <summary>
        /// Maps Level to MobileLogLevel for the sinks; Trace has no case of its own.
        /// </summary>
        internal static MobileLogLevel ToMobileLevel(this Level level)
        {
            switch (level)
            {
                case Level.Debug:
                    return MobileLogLevel.Debug;
                case Level.Info:
                    return MobileLogLevel.Info;
                case Level.Warn:
                    return MobileLogLevel.Warn;
                case Level.Error:
                    return MobileLogLevel.Error;
                case Level.Fatal:
                    return MobileLogLevel.Fatal;
                // Trace and any value outside the five cases above become Unknown, so Trace
                // messages reach a sink as Unknown.
                default:
                    return MobileLogLevel.Unknown;
            }
        }
    }

    public static class LogLevelConfiguration
    {
        /// <summary>
        /// Lazy defers reading the XML until the first level check; if the factory throws, Lazy
        /// rethrows that same exception on each later access.
        /// </summary>
        public static readonly Lazy<IReadOnlyDictionary<Level, bool>> LogLevels = new Lazy<IReadOnlyDictionary<Level, bool>>(() =>
            ConfigureLogLevels()
        );

        public static readonly Lazy<IReadOnlyDictionary<string, bool>> PerformanceSensors = new Lazy<IReadOnlyDictionary<string, bool>>(() =>
            ConfigurePerformanceSensors()
        );

        /// <summary>
        /// Builds the level switch table from the LogLevel child elements of the resource's root
        /// element, using their Name and Enable attributes; a level with no element stays absent
        /// and IsLevelEnabled treats it as off.
        /// </summary>
        private static IReadOnlyDictionary<Level, bool> ConfigureLogLevels()
        {
            var document = GetDocument("LoggingConfiguration.xml");
            var logLevelsRes = new Dictionary<Level, bool>();

            // A null document (resource missing or unreadable) becomes an empty sequence, giving
            // an empty table rather than an exception.
            foreach (var logLevel in document?.Elements("LogLevel") ?? Array.Empty<XElement>())
            {
                var name = logLevel.Attribute("Name")?.Value;
                var enabled = logLevel.Attribute("Enable")?.Value;

                // Elements missing either attribute are skipped silently instead of failing the
                // whole load.
                if (name is null || enabled is null)
                {
                    continue;
                }

                // Lowercasing lets "True" or "TRUE" pass XmlConvert.ToBoolean, which accepts only
                // "true", "false", "1" and "0"; any other text throws FormatException.
                var isEnabled = XmlConvert.ToBoolean(enabled.ToLower()); ;

                // Name matching is case-sensitive, so "debug" falls to the default branch and
                // throws; a repeated name makes Dictionary.Add throw ArgumentException.
                switch (name)
                {
                    case "Trace":
                        logLevelsRes.Add(Level.Trace, isEnabled);
                        break;
                    case "Debug":
                        logLevelsRes.Add(Level.Debug, isEnabled);
                        break;
                    case "Info":
                        logLevelsRes.Add(Level.Info, isEnabled);
                        break;
                    case "Warn":
                        logLevelsRes.Add(Level.Warn, isEnabled);
                        break;
                    case "Error":
                        logLevelsRes.Add(Level.Error, isEnabled);
                        break;
                    case "Fatal":
                        logLevelsRes.Add(Level.Fatal, isEnabled);
                        break;
                    default:
                        throw new InvalidDataException($"Log level '{name}' is not valid.");
                }
            }

            return logLevelsRes;
        }

        /// <summary>
        /// Builds the sensor switch table from PerformanceSensor elements. Elements with a missing
        /// or empty Name are dropped, a missing Enable means false, and two elements with the same
        /// Name make ToDictionary throw ArgumentException.
        /// </summary>
        private static Dictionary<string, bool> ConfigurePerformanceSensors()
        {
            var document = GetDocument("PerformanceSensors.xml");
            return (
                from s in document?.Elements("PerformanceSensor") ?? Array.Empty<XElement>()
                let item = new
                {
                    Name = s.Attribute("Name")?.Value,
                    Enable = s.Attribute("Enable")?.Value
                }
                where !string.IsNullOrEmpty(item.Name)
                select item)

                .ToDictionary(item => item.Name, item => item.Enable is not null && XmlConvert.ToBoolean(item.Enable.ToLower()));
        }

        /// <summary>
        /// Loads an embedded XML resource and returns its root element, or null on any failure: no
        /// matching resource name, more than one match, or malformed XML.
        /// </summary>
        private static XElement GetDocument(string document)
        {
            try
            {
                // Uses the assembly that defines MobileLogging as the resource source, so the XML
                // files must be embedded in that assembly.
                var currentAssemblyTypeInfo = typeof(MobileLogging).GetTypeInfo();
                var currentAssembly = currentAssemblyTypeInfo.Assembly;

                var resName = GetResourceName(document, currentAssembly);

                // Get the document from the Executing Assembly as an xml
                using (var reader = new StreamReader(currentAssembly.GetManifestResourceStream(resName)!))
                {
                    // XElement.Parse returns the root element, so the callers' Elements calls
                    // search only its direct children.
                    return XElement.Parse(reader.ReadToEnd());
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Finds the manifest resource whose name matches the config prefix plus the file name.
        /// Dots are escaped and each underscore becomes the pattern "[_]{1}", which matches one
        /// literal underscore. For "LoggingConfiguration.xml" the pattern is the prefix with
        /// escaped dots followed by "LoggingConfiguration\.xml".
        /// </summary>
        private static string? GetResourceName(string document, Assembly assembly)
        {
            var resName = "Galmeria.Phoenix.ApplicationService.LoggingService.Config." + document;
            resName = resName.Replace(".", "\\.");
            resName = resName.Replace("_", "[_]{1}");

            // The pattern is not anchored, so a resource name with the pattern anywhere inside it
            // also matches.
            var regex = new Regex(resName);

            // SingleOrDefault returns null when nothing matches and throws
            // InvalidOperationException on several matches; GetDocument catches both outcomes.
            return assembly.GetManifestResourceNames()
                .SingleOrDefault(rn => regex.Match(rn).Success);
        }
    }

    /// <summary>
    /// A logging factory used to create <see cref="MobileLogging"/> instances
    /// </summary>
    public abstract class MobileLoggerFactory : ILoggerFactory
    {
        /// <summary>
        /// Factory method that creates an instance of <see cref="ILogging"/>
        /// </summary>
        /// <typeparam name="T">The type of class to send the log to</typeparam>
        /// <returns>An instance of <see cref="ILogging"/></returns>
        public abstract ILogging CreateLogger<T>();

        /// <summary>
        /// Creates an instance of <see cref="Microsoft.Extensions.Logging.ILogger"/>
        /// </summary>
        /// <param name="categoryName">The name of this logger</param>
        /// <returns>An instance of <see cref="Microsoft.Extensions.Logging.ILogger"/></returns>
        public abstract Microsoft.Extensions.Logging.ILogger CreateLogger(string categoryName);

        /// <summary>
        /// No op sanity measure, needed to compile with ILoggingFactory
        /// </summary>
        /// <param name="provider"></param>
        public virtual void AddProvider(ILoggerProvider provider)
        {
        }

        /// <summary>
        /// No op sanity measure, needed to compile with ILoggingFactory
        /// </summary>
        public void Dispose()
        {
        }
    }

    /// <summary>
    /// Abstract logger base. Every public method checks the lazily loaded level table and then
    /// calls one of two Log sinks; a subclass must implement the abstract one and may override the
    /// other.
    /// </summary>
    public abstract class MobileLogging : ILogging, ISensorLogging
    {
        /// <summary>
        /// Static, so a "true" or "false" toggle made through any instance affects performance
        /// sensor lookups on all instances.
        /// </summary>
        private static bool performanceSensorsToggled = false;
        public bool IsTraceEnabled => IsLevelEnabled(Level.Trace);
        public virtual bool IsDebugEnabled => IsLevelEnabled(Level.Debug);
        public virtual bool IsErrorEnabled => IsLevelEnabled(Level.Error);
        public virtual bool IsFatalEnabled => IsLevelEnabled(Level.Fatal);
        public virtual bool IsInfoEnabled => IsLevelEnabled(Level.Info);
        public virtual bool IsWarnEnabled => IsLevelEnabled(Level.Warn);

        /// <summary>
        /// Sink for the Debug, Info, Warn, Error and Fatal overloads and for LogPerformanceMessage.
        /// </summary>
        protected abstract void Log(MobileLogLevel level, string message, Exception ex = null);

        /// <summary>
        /// The LogMessage overloads check the requested level, convert it with ToMobileLevel, and
        /// route to the logger-name overload of Log rather than the abstract one.
        /// </summary>
        public virtual void LogMessage(string loggerName, Level level, string message)
        {
            if (IsLevelEnabled(level))
            {
                Log(
                    loggerName,
                    LoggingUtilities.ToMobileLevel(level),
                    message);
            }
        }

        /// <summary>
        /// Formatting uses the invariant culture and runs only after the level check, so a disabled
        /// level costs no formatting.
        /// </summary>
        public virtual void LogMessage(string loggerName, Level level, string format, object[] args)
        {
            if (IsLevelEnabled(level))
            {
                Log(loggerName,
                        LoggingUtilities.ToMobileLevel(level),
                        string.Format(CultureInfo.InvariantCulture, format, args));
            }
        }

        /// <summary>
        /// Argument delegates run only when the level is enabled. A null delegate gives a null
        /// argument; a null array becomes one null argument, so "{0}" then formats as an empty
        /// string.
        /// </summary>
        public virtual void LogMessage(string loggerName, Level level, string format, Func<object>[] argsFuncs)
        {
            if (IsLevelEnabled(level))
            {
                Log(loggerName,
                        LoggingUtilities.ToMobileLevel(level),
                        string.Format(CultureInfo.InvariantCulture, format,
                            argsFuncs?
                            .Select(argFunc => argFunc?.Invoke()!)
                            .ToArray() ?? new object[] { null }
                        )
                   );
            }
        }

        public virtual void LogMessage(string loggerName, Level level, string message, Exception exception)
        {
            if (IsLevelEnabled(level))
            {
                Log(loggerName,
                        LoggingUtilities.ToMobileLevel(level),
                        message, exception);
            }
        }

        /// <summary>
        /// messageFunc is invoked only when the level is enabled.
        /// </summary>
        public virtual void LogMessage(string loggerName, Level level, Func<string> messageFunc)
        {
            if (IsLevelEnabled(level))
            {
                Log(loggerName,
                        LoggingUtilities.ToMobileLevel(level),
                        messageFunc());
            }
        }

        /// <summary>
        /// The default body does nothing, so the LogMessage overloads produce output only in a
        /// subclass that overrides this.
        /// </summary>
        protected virtual void Log(string loggerName, MobileLogLevel level, string message, Exception ex = null)
        {
        }

        /// <summary>
        /// Returns an array of Physical file paths that contain log files.
        /// </summary>
        /// <returns>An array of file paths</returns>
        public string[] GetLogFilesPaths()
        {
            return Array.Empty<string>();
        }

        public virtual void Debug(string message)
        {
            if (IsDebugEnabled)
            {
                Log(MobileLogLevel.Debug, message);
            }
        }

        public virtual void Debug(Func<string> messageFunc)
        {
            if (IsDebugEnabled)
            {
                // A null messageFunc passes a null message to the sink instead of throwing.
                Log(MobileLogLevel.Debug, messageFunc?.Invoke());
            }
        }

        public virtual void Debug(string format, object[] args)
        {
            if (IsDebugEnabled)
            {
                Log(MobileLogLevel.Debug, string.Format(CultureInfo.InvariantCulture, format, args));
            }
        }

        public virtual void Debug(string format, params Func<object>[] argsFuncs)
        {
            if (IsDebugEnabled)
            {
                // Example: Debug("{0}-{1}", () => 1, () => "a") yields "1-a" when Debug is
                // enabled; when it is disabled, neither delegate runs.
                Log(MobileLogLevel.Debug, string.Format(CultureInfo.InvariantCulture, format, argsFuncs
                    ?.Select(argFunc => argFunc?.Invoke()!).ToArray() ?? new object[] { null }));
            }
        }

        public virtual void Info(string message)
        {
            if (IsInfoEnabled)
            {
                Log(MobileLogLevel.Info, message);
            }
        }

        public virtual void Info(Func<string> messageFunc)
        {
            if (IsInfoEnabled)
            {
                Log(MobileLogLevel.Info, messageFunc?.Invoke());
            }
        }

        public virtual void Info(string format, object[] args)
        {
            if (IsInfoEnabled)
            {
                Log(MobileLogLevel.Info, string.Format(CultureInfo.InvariantCulture, format, args));
            }
        }

        public virtual void Info(string format, params Func<object>[] argsFuncs)
        {
            if (IsInfoEnabled)
            {
                Log(MobileLogLevel.Info, string.Format(CultureInfo.InvariantCulture, format, argsFuncs
                    ?.Select(argFunc => argFunc?.Invoke()!).ToArray() ?? new object[] { null }));
            }
        }

        /// <summary>
        /// Skips the level check and always writes at Debug, whatever the configuration says.
        /// </summary>
        public void LogPerformanceMessage(string message)
        {
            Log(MobileLogLevel.Debug, message);
        }

        public virtual void Warn(string message)
        {
            if (IsWarnEnabled)
            {
                // Routes through the two-argument overload, so a subclass that overrides
                // Warn(string, Exception) also receives single-argument calls; the level check
                // then runs again.
                Warn(message, (Exception)null);
            }
        }

        public virtual void Warn(Func<string> messageFunc)
        {
            if (IsWarnEnabled)
            {
                Log(MobileLogLevel.Warn, messageFunc?.Invoke());
            }
        }

        public virtual void Warn(string format, object[] args)
        {
            if (IsWarnEnabled)
            {
                Log(MobileLogLevel.Warn, string.Format(CultureInfo.InvariantCulture, format, args));
            }
        }

        public virtual void Warn(string format, params Func<object>[] argsFuncs)
        {
            if (IsWarnEnabled)
            {
                Log(MobileLogLevel.Warn, string.Format(CultureInfo.InvariantCulture, format, argsFuncs
                    ?.Select(argFunc => argFunc?.Invoke()!).ToArray() ?? new object[] { null }));
            }
        }

        public virtual void Warn(string message, Exception exception)
        {
            if (IsWarnEnabled)
            {
                Log(MobileLogLevel.Warn, message, exception);
            }
        }

        public virtual void Error(string message)
        {
            if (IsErrorEnabled)
            {
                // Same routing as Warn: the call goes through Error(string, Exception) and its
                // level check.
                Error(message, (Exception)null);
            }
        }

        public virtual void Error(string format, object[] args)
        {
            if (IsErrorEnabled)
            {
                Log(MobileLogLevel.Error, string.Format(CultureInfo.InvariantCulture, format, args));
            }
        }

        public virtual void Error(string message, Exception exception)
        {
            if (IsErrorEnabled)
            {
                Log(MobileLogLevel.Error, message, exception);
            }
        }

        public virtual void Fatal(string message)
        {
            if (IsFatalEnabled)
            {
                // Same routing as Warn: the call goes through Fatal(string, Exception) and its
                // level check.
                Fatal(message, (Exception)null);
            }
        }

        public virtual void Fatal(string format, object[] args)
        {
            if (IsFatalEnabled)
            {
                Log(MobileLogLevel.Fatal, string.Format(CultureInfo.InvariantCulture, format, args));
            }
        }

        public virtual void Fatal(string message, Exception exception)
        {
            if (IsFatalEnabled)
            {
                Log(MobileLogLevel.Fatal, message, exception);
            }
        }

        /// <summary>
        /// Logs an item
        /// </summary>
        /// <typeparam name="T">Type of object to log</typeparam>
        /// <param name="item">Item to log</param>
        /// <param name="sensorName">Name of sensor to use in log</param>
        /// <param name="description">Description of sensor</param>
        /// <param name="customSerializer">The delegate used to serialize the object for logging.
        ///  If this parameter is present the Sensor will be stored as an XElement not as a Sensor&lt;T&gt; </param>
        /// <param name="loggerName">The path of the logger</param>
        public void Sensor<T>(T item, string sensorName, string description, Func<T, XElement> customSerializer, string? loggerName = null)
        {
        }

        /// <summary>
        /// Returns null, since default of an interface type is null.
        /// </summary>
        public ICompositeSensor CreateCompositeSensor()
        {
            return default;
        }

        public bool IsSensorEnabled(string sensorName)
        {
            // Returns false for every sensor name.
            return default;
        }

        /// <summary>
        /// The "true"/"false" toggle logic is checked first. If it does not return true, the name
        /// is looked up in PerformanceSensors.xml, and a name absent from it is disabled.
        /// </summary>
        public bool IsPerformanceSensorEnabled(string sensorName)
        {
            if (IsTrueFalseSensorName(sensorName))
            {
                return true;
            }

            if (!LogLevelConfiguration.PerformanceSensors.Value.TryGetValue(sensorName, out var value))
            {
                return false;
            }
            else
            {
                return value;
            }
        }

        private bool ConvertSensorNameToBoolean(string sensorName)
        {
            // Convert.ToBoolean accepts "true" or "false" in any letter case, returns false for
            // null, and throws FormatException for any other text.
            return Convert.ToBoolean(sensorName);
        }

        /// <summary>
        /// Toggles PerformanceSensors to true or false by changing sensorName
        /// </summary>
        /// <param name="sensorName">sensorName as string</param>
        /// <returns>boolean indicating toggle designation</returns>
        private static bool IsTrueFalseSensorName(string sensorName)
        {
            // Once toggled on, "HalPerformance.Detection" and any name containing
            // "HalPerformance.Connection" are reported enabled.
            if (performanceSensorsToggled)
            {
                if (sensorName.Equals("HalPerformance.Detection") || sensorName.Contains("HalPerformance.Connection"))
                {
                    // sensorName is currently true, so the output should not toggle it to false
                    return true;
                }
            }
            // The && binds first, so this reads (not toggled and name is exactly Detection) or
            // name is exactly "HalPerformance.Connection". Exact Connection is only reached
            // untoggled, because the toggled case already returned true.
            if (!performanceSensorsToggled && sensorName.Equals("HalPerformance.Detection") || sensorName.Equals("HalPerformance.Connection"))
            {
                // sensorName is currently false, so the output should not toggle it to true
                return false;
            }
            // The literal names "true" and "false" set or clear the shared flag and return its new
            // value. Example: "true" returns true; afterwards "HalPerformance.Connection.Open"
            // also returns true, until "false" clears the flag.
            if (sensorName.Equals("true"))
            {
                performanceSensorsToggled = true;
            }
            else if (sensorName.Equals("false"))
            {
                performanceSensorsToggled = false;
            }
            else
            {
                //sensorname is not "true" or "false"
                return false;
            }

            return performanceSensorsToggled;                                
        }

        public IPerformanceSensor CreatePerformanceSensor(string sensorName, string description = null)
        {
            // Enablement is computed once, when the sensor is created. Passing "true" or "false"
            // as the name also changes the shared toggle as a side effect.
            return new PerformanceSensor(this, sensorName, IsPerformanceSensorEnabled(sensorName), description);
        }

        private bool IsLevelEnabled(Level logLevel)
        {
            // A level with no entry in LoggingConfiguration.xml, including every level when the
            // file is missing, counts as disabled.
            if (!LogLevelConfiguration.LogLevels.Value.TryGetValue(logLevel, out var value))
            {
                return false;
            }
            else
            {
                return value;
            }
        }

        #region ILogger Implementation

        public virtual ILogging CreateLogger<TValue>()
        {
            // Returns this same instance whatever TValue is, so every "created" logger shares the
            // same sinks.
            return this;
        }

        public virtual Microsoft.Extensions.Logging.ILogger CreateLogger(string categoryName)
        {
            // Creating a Microsoft.Extensions.Logging logger by category always throws here.
            throw new NotSupportedException($"{nameof(CreateLogger)} is not supported for {nameof(MobileLogging)}.");
        }

        /// <summary>
        /// Adding providers always throws here.
        /// </summary>
        public virtual void AddProvider(Microsoft.Extensions.Logging.ILoggerProvider provider)
        {
            throw new NotSupportedException($"{nameof(AddProvider)} is not supported for {nameof(MobileLogging)}.");
        }

        /// <summary>
        /// ILogger entry point that discards everything, consistent with IsEnabled below always
        /// returning false.
        /// </summary>
        public virtual void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
        {
        }

        public virtual bool IsEnabled(LogLevel logLevel)
        {
            return false;
        }

        public virtual IDisposable BeginScope<TState>(TState state)
        {
            // Scopes always throw here.
            throw new NotSupportedException($"{nameof(BeginScope)} is not supported for {nameof(MobileLogging)}.");
        }

        #endregion ILogger Implementation

        #region IDisposable pattern

        /// <summary>
        /// Holds no resources, so disposing does nothing and can be repeated.
        /// </summary>
        public void Dispose()
        {
            // No op
        }
        #endregion IDisposable pattern
    }
}
