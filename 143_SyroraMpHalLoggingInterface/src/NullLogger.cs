/*
 * A do-nothing ILogger for code that needs a logger but should produce no output: every level and
 * sensor check reports false, every message method discards its input, and the sensor and scope
 * methods return inert objects. SetScopedContext and AddPrefix hand back the single shared
 * NullScope, while each CreatePerformanceSensor and GetScope call builds a new object.
 */
using System;
using System.Xml.Linq;

namespace Syrora.MpHal.LoggingInterface
{
    public class NullLogger : ILogger
    {
        public void Sensor<T>(T item, string sensorName, string description = null, Func<T, XElement> customSerializer = null)
        {
            // do nothing
        }

        public bool IsSensorEnabled(string sensorName)
        {
            return false;
        }

        public bool IsPerformanceSensorEnabled(string sensorName)
        {
            return false;
        }

        /// <summary>
        /// Returns a fresh NullPerformanceSensor on every call.
        /// </summary>
        public IPerformanceSensor CreatePerformanceSensor(string sensorName, string description = null)
        {
            return new NullPerformanceSensor();
        }

        public bool IsTraceEnabled => false;

        public bool IsDebugEnabled => false;

        public bool IsErrorEnabled => false;

        public bool IsFatalEnabled => false;

        public bool IsInfoEnabled => false;

        public bool IsWarnEnabled => false;

        /// <summary>
        /// These parameters carry no caller attributes: calls through a NullLogger-typed reference
        /// pass the defaults 0 and "", while calls through ILogger get compiler-filled values from
        /// the interface declaration. The explicit-caller Debug forms are reachable only through
        /// ILogger.
        /// </summary>
        public void Debug(string logMessage, int lineNumber = 0, string caller = "")
        {
            // do nothing
        }

        public void Debug(Func<string> logMessageFunc, int lineNumber = 0, string caller = "")
        {
            // do nothing
        }

        public void Debug(string logMessage, object[] args, int lineNumber = 0, string caller = "")
        {
            // do nothing
        }

        public void Debug(string logMessage, Func<object>[] argsFuncs, int lineNumber = 0, string caller = "")
        {
            // do nothing
        }

        public void Error(string logMessage, string caller = "")
        {
            // do nothing
        }

        public void Error(string logMessage, object[] args, string caller = "")
        {
            // do nothing
        }

        public void Error(string logMessage, Exception exception, string caller = "")
        {
            // do nothing
        }

        public void Fatal(string logMessage, string caller = "")
        {
            // do nothing
        }

        public void Fatal(string logMessage, object[] args, string caller = "")
        {
            // do nothing
        }

        public void Fatal(string logMessage, Exception exception, string caller = "")
        {
            // do nothing
        }

        public void Info(string logMessage, string caller = "")
        {
            // do nothing
        }

        public void Info(Func<string> logMessageFunc, string caller = "")
        {
            // do nothing
        }

        public void Info(string logMessage, object[] args, string caller = "")
        {
            // do nothing
        }

        public void Info(string logMessage, Func<object>[] argsFuncs, string caller = "")
        {
            // do nothing
        }

        public void Warn(string logMessage, string caller = "")
        {
            // do nothing
        }

        public void Warn(Func<string> logMessageFunc, string caller = "")
        {
            // do nothing
        }

        public void Warn(string logMessage, object[] args, string caller = "")
        {
            // do nothing
        }

        public void Warn(string logMessage, Func<object>[] argsFuncs, string caller = "")
        {
            // do nothing
        }

        public void Warn(string logMessage, Exception exception, string caller = "")
        {
            // do nothing
        }

        /// <summary>
        /// Uses the remote-trace constructor with id 0, which still advances the shared TraceId
        /// counter, so two calls return scopes that compare unequal; ToString gives "[TraceId=n,
        /// Trigger=] " because the empty port is skipped.
        /// </summary>
        public LoggingScope GetScope()
        {
            return new LoggingScope(0, "", "");
        }

        /// <summary>
        /// Ignores the scope and both flags; disposing the shared NullScope has no effect.
        /// </summary>
        public IDisposable SetScopedContext(LoggingScope newLoggingScope, bool logMethodStart = false, string description = "")
        {
            return NullScope.Instance;
        }

        public IDisposable AddPrefix(string prefix)
        {
            return NullScope.Instance;
        }
    }
}
