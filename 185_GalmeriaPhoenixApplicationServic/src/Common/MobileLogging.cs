/*
 * Base logger that gates each call on a per-level on/off table and hands the resulting text to
 * overloads a subclass supplies. The level-named methods check the virtual Is…Enabled properties
 * and call the abstract two-argument Log. The LogMessage overloads check the table directly and
 * call the named Log, whose base body is empty. Formatted variants use the invariant culture, and
 * Func arguments are evaluated only after the level check passes. Performance-sensor switches
 * combine a static toggle, set by the names "true" and "false", with a second configuration table.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Extensions.Logging;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.ApplicationService.LoggingService.Common;
// using Galmeria.Phoenix.ApplicationService.LoggingServiceInterface;

namespace Galmeria.Phoenix.ApplicationService.LoggingService.Common
{
    /// <inheritdoc />
    public abstract class MobileLogging<T> : ILogging<T>
    {
        /// <summary>
        /// Each property reads the LogLevelConfiguration table through IsLevelEnabled. All but
        /// IsTraceEnabled are virtual, so a subclass can change the gate used by the level-named
        /// methods, but the LogMessage overloads bypass these properties.
        /// </summary>
        public bool IsTraceEnabled => IsLevelEnabled(Level.Trace);
        public virtual bool IsDebugEnabled => IsLevelEnabled(Level.Debug);
        public virtual bool IsErrorEnabled => IsLevelEnabled(Level.Error);
        public virtual bool IsFatalEnabled => IsLevelEnabled(Level.Fatal);
        public virtual bool IsInfoEnabled => IsLevelEnabled(Level.Info);
        public virtual bool IsWarnEnabled => IsLevelEnabled(Level.Warn);

        /// <summary>
        /// Static in a generic class, so it is shared by every instance with the same T rather than
        /// held per logger.
        /// </summary>
        private static bool performanceSensorsToggled;

        protected MobileLogging() {}
        #region Abstract Methods
        /// <summary>
        /// Sink for all Debug, Info, Warn, Error and Fatal paths and for LogPerformanceMessage; the
        /// exception is null unless one is passed.
        /// </summary>
        protected abstract void Log(MobileLogLevel level, string message, Exception ex = null);
        #endregion

        #region Must Override Methods
        /// <summary>
        /// Sink for the LogMessage overloads; the base body discards everything, so those overloads
        /// produce output only when a subclass overrides this.
        /// </summary>
        protected virtual void Log(string loggerName,
                                   MobileLogLevel level,
                                   string message,
                                   Exception ex = null)
        { }
        #endregion

        #region ILogging implementations
        /// <inheritdoc />
        public virtual void LogMessage(string loggerName, Level level, string message)
        {
            if (IsLevelEnabled(level))
            {
                Log(loggerName, level.ToMobileLevel(), message);
            }
        }

        /// <inheritdoc />
        public virtual void LogMessage(string loggerName, Level level, string format, object[] args)
        {
            if (IsLevelEnabled(level))
            {
                // The invariant culture keeps numbers culture-neutral, e.g. 1.5 renders as "1.5"
                // and not "1,5"; string.Format throws if format or args is null.
                Log(loggerName, level.ToMobileLevel(), string.Format(CultureInfo.InvariantCulture, format, args));
            }
        }
        /// <inheritdoc />
        public virtual void LogMessage(string loggerName, Level level, string format, Func<object>[] argsFuncs)
        {
            if (IsLevelEnabled(level))
            {
                // Each Func runs only here, after the level check, so costly arguments are never
                // built for a disabled level. A null Func gives a null argument, which renders
                // empty, and a null array becomes {null}, e.g. "id={0}" with {() => 7} gives
                // "id=7" and with a null array gives "id=".
                Log(loggerName, level.ToMobileLevel(), string.Format(CultureInfo.InvariantCulture, format, argsFuncs?.Select(argFunc =>
                {
                    if (null == argFunc)
                        return null;
                    return argFunc();
                }).ToArray() ?? new object[] { null }));
            }
        }

        /// <inheritdoc />
        public virtual void LogMessage(string loggerName, Level level, string message, Exception exception)
        {
            if (IsLevelEnabled(level))
            {
                Log(loggerName, level.ToMobileLevel(), message, exception);
            }
        }

        public virtual void LogMessage(string loggerName, Level level, Func<string> messageFunc)
        {
            if (IsLevelEnabled(level))
            {
                // Unlike Debug(Func<string>), messageFunc has no null check here, so a null
                // delegate throws NullReferenceException when the level is enabled.
                Log(loggerName, level.ToMobileLevel(), messageFunc());
            }
        }

        /// <inheritdoc />
        public virtual void Debug(string message)
        {
            if (IsDebugEnabled)
            {
                Log(MobileLogLevel.Debug, message);
            }
        }

        /// <inheritdoc />
        public virtual void Debug(Func<string> messageFunc)
        {
            if (IsDebugEnabled)
            {
                // ?.Invoke lets a null delegate through as a null message instead of throwing.
                Log(MobileLogLevel.Debug, messageFunc?.Invoke());
            }
        }

        /// <inheritdoc />
        public virtual void Debug(string format, object[] args)
        {
            if (IsDebugEnabled)
            {
                Log(MobileLogLevel.Debug, string.Format(CultureInfo.InvariantCulture, format, args));
            }
        }
        /// <inheritdoc />
        public virtual void Debug(string format, params Func<object>[] argsFuncs)
        {
            if (IsDebugEnabled)
            {
                // Same deferred evaluation as the Func LogMessage overload, gated on
                // IsDebugEnabled; the Info and Warn variants below behave the same way.
                Log(MobileLogLevel.Debug, string.Format(CultureInfo.InvariantCulture, format, argsFuncs?.Select(argFunc =>
                {
                    if (null == argFunc)
                        return null;
                    return argFunc();
                }).ToArray() ?? new object[] { null }));
            }
        }

        /// <inheritdoc />
        public virtual void Info(string message)
        {
            if (IsInfoEnabled)
            {
                Log(MobileLogLevel.Info, message);
            }
        }

        /// <inheritdoc />
        public virtual void Info(Func<string> messageFunc)
        {
            if (IsInfoEnabled)
            {
                Log(MobileLogLevel.Info, messageFunc?.Invoke());
            }
        }

        /// <inheritdoc />
        public virtual void Info(string format, object[] args)
        {
            if (IsInfoEnabled)
            {
                Log(MobileLogLevel.Info, string.Format(CultureInfo.InvariantCulture, format, args));
            }
        }
        /// <inheritdoc />
        public virtual void Info(string format, params Func<object>[] argsFuncs)
        {
            if (IsInfoEnabled)
            {
                Log(MobileLogLevel.Info, string.Format(CultureInfo.InvariantCulture, format, argsFuncs?.Select(argFunc =>
                {
                    if (null == argFunc)
                        return null;
                    return argFunc();
                }).ToArray() ?? new object[] { null }));
            }
        }

        /// <inheritdoc />
        public virtual void Warn(string message)
        {
            if (IsWarnEnabled)
            {
                // The cast selects the Warn(string, Exception) overload, since a bare null would
                // not resolve to a single overload; that overload repeats the enabled check.
                Warn(message, (Exception)null);
            }
        }

        /// <inheritdoc />
        public virtual void Warn(Func<string> messageFunc)
        {
            if (IsWarnEnabled)
            {
                Log(MobileLogLevel.Warn, messageFunc?.Invoke());
            }
        }

        /// <inheritdoc />
        public virtual void Warn(string format, object[] args)
        {
            if (IsWarnEnabled)
            {
                Log(MobileLogLevel.Warn, string.Format(CultureInfo.InvariantCulture, format, args));
            }
        }
        /// <inheritdoc />
        public virtual void Warn(string format, params Func<object>[] argsFuncs)
        {
            if (IsWarnEnabled)
            {
                Log(MobileLogLevel.Warn, string.Format(CultureInfo.InvariantCulture, format, argsFuncs?.Select(argFunc =>
                {
                    if (null == argFunc)
                        return null;
                    return argFunc();
                }).ToArray() ?? new object[] { null }));
            }
        }

        /// <inheritdoc />
        public virtual void Warn(string message, Exception exception)
        {
            if (IsWarnEnabled)
            {
                Log(MobileLogLevel.Warn, message, exception);
            }
        }

        /// <inheritdoc />
        public virtual void Error(string message)
        {
            if (IsErrorEnabled)
            {
                // As in Warn(string), the cast routes to the exception overload, which checks
                // again and logs with no exception.
                Error(message, (Exception)null);
            }
        }

        /// <inheritdoc />
        public virtual void Error(string format, object[] args)
        {
            if (IsErrorEnabled)
            {
                Log(MobileLogLevel.Error, string.Format(CultureInfo.InvariantCulture, format, args));
            }
        }

        /// <inheritdoc />
        public virtual void Error(string message, Exception exception)
        {
            if (IsErrorEnabled)
            {
                Log(MobileLogLevel.Error, message, exception);
            }
        }
        /// <inheritdoc />
        public virtual void Fatal(string message)
        {
            if (IsFatalEnabled)
            {
                Fatal(message, (Exception)null);
            }
        }

        /// <inheritdoc />
        public virtual void Fatal(string format, object[] args)
        {
            if (IsFatalEnabled)
            {
                Log(MobileLogLevel.Fatal, string.Format(CultureInfo.InvariantCulture, format, args));
            }
        }

        /// <inheritdoc />
        public virtual void Fatal(string message, Exception exception)
        {
            if (IsFatalEnabled)
            {
                Log(MobileLogLevel.Fatal, message, exception);
            }
        }

        #endregion

        #region IPerformanceLogging implementation

        /// <inheritdoc />
        public void LogPerformanceMessage(string message)
        {
            // Logged at Debug without consulting IsDebugEnabled, so performance messages reach the
            // sink even when Debug is off in the level table.
            Log(MobileLogLevel.Debug, message);
        }
        #endregion

        #region IMicrosoftILoggerFactory Members

        /// <inheritdoc />
        public abstract Microsoft.Extensions.Logging.ILogger CreateLogger(string categoryName);

        /// <inheritdoc />
        public abstract void AddProvider(Microsoft.Extensions.Logging.ILoggerProvider provider);
        #endregion

        #region ISensorLogger Members
        /// <inheritdoc />
        public void Sensor<TSensor>(TSensor item, string sensorName, string description, Func<TSensor, XElement> customSerializer, string loggerName = null)
        {
        }
        /// <inheritdoc />
        public ICompositeSensor CreateCompositeSensor()
        {
            // Returns null rather than a composite sensor; Sensor above records nothing, and
            // IsSensorEnabled below reports false for every name.
            return null;
        }

        /// <inheritdoc />
        public bool IsSensorEnabled(string sensorName)
        {
            return false;
        }
        #endregion

        #region IPerformanceSensorLogger implementation

        /// <inheritdoc />
        public bool IsPerformanceSensorEnabled(string sensorName)
        {
            // The toggle check runs first and can force true; only when it returns false is the
            // name looked up in PerformanceSensors, where a missing name means disabled. E.g.
            // after a call with "true", "HalPerformance.Detection" is enabled regardless of the
            // table.
            if (IsTrueFalseSensorName(sensorName)) return true;

            if (!LogLevelConfiguration.PerformanceSensors.Value.TryGetValue(sensorName, out var sensorEnabled))
                return false;

            return sensorEnabled;
        }

        bool ConvertSensorNameToBoolean(string sensorName)
        {
            return Convert.ToBoolean(sensorName);
        }

        /// <summary>
        /// Name tests are exact and case-sensitive. When toggled, "HalPerformance.Detection" or any
        /// name containing "HalPerformance.Connection" gives true; when not toggled, those two
        /// exact names give false. "true" sets the toggle and returns true, and "false" clears it
        /// and returns false. Any other name returns false and leaves the toggle unchanged. A null
        /// name throws NullReferenceException.
        /// </summary>
        private static bool IsTrueFalseSensorName(string sensorName)
        {
            if(performanceSensorsToggled)
            {
                if (sensorName.Equals("HalPerformance.Detection") || sensorName.Contains("HalPerformance.Connection"))
                    return true;
            }

            if (!performanceSensorsToggled && sensorName.Equals("HalPerformance.Detection") || sensorName.Equals("HalPerformance.Connection"))
                return false;

            if (sensorName.Equals("true"))
                performanceSensorsToggled = true;
            else if (sensorName.Equals("false"))
                performanceSensorsToggled = false;
            else return false;

            return performanceSensorsToggled;
        }

        /// <inheritdoc />
        public IPerformanceSensor CreatePerformanceSensor(string sensorName, string description = null)
        {
            // The enabled state is evaluated once here and fixed for the sensor's lifetime; this
            // logger is passed as the sensor's ISensorLogging.
            return new PerformanceSensor(this, sensorName, IsPerformanceSensorEnabled(sensorName), description);
        }
        #endregion

        #region IDiagnosticsLogger Members
        /// <inheritdoc />
        public string[] GetLogFilesPaths()
        {
            // Returns an empty array, never null.
            return Array.Empty<string>();
        }
        #endregion

        /// <inheritdoc />
        public virtual ILogging CreateLogger<TValue>()
        {
            // Returns the same instance for every TValue.
            return this;
        }

        public virtual bool IsEnabled(Microsoft.Extensions.Logging.LogLevel logLevel)
        {
            // In the base class, every Microsoft.Extensions.Logging level reports disabled,
            // independent of the LogLevelConfiguration table.
            return false;
        }
        /// <inheritdoc/>
        public void Dispose()
        {
            // NOP
        }


        /// <inheritdoc />
        public abstract IDisposable BeginScope<TState>(TState state);


        private bool IsLevelEnabled(Level logLevel)
        {
            // A level absent from LogLevelConfiguration.LogLevels counts as disabled; otherwise
            // the stored flag decides.
            if (!LogLevelConfiguration.LogLevels.Value.TryGetValue(logLevel, out var levelEnabled))
                return false;

            return levelEnabled;
        }

        public abstract void Log<TState>(Microsoft.Extensions.Logging.LogLevel logLevel,
                                         Microsoft.Extensions.Logging.EventId eventId,
                                         TState state,
                                         Exception exception,
                                         Func<TState, Exception, string> formatter);
    }
}
