/*
 * The logging contract used across the program: six level checks, message methods per severity,
 * sensor methods inherited from ISensorLogging, and scope handling through LoggingScope and
 * disposable handles. Callers can test an Is...Enabled flag before building a costly message, or
 * pass a Func so the implementation decides whether the text is built at all. Caller details come
 * from optional parameters that the compiler fills in, and a few default methods forward explicit
 * caller names to the main overloads.
 */
using System;
using System.Runtime.CompilerServices;

namespace Syrora.MpHal.LoggingInterface
{
    public interface ILogger : ISensorLogging
    {
        bool IsTraceEnabled { get; }

        bool IsDebugEnabled { get; }

        bool IsErrorEnabled { get; }

        bool IsFatalEnabled { get; }

        bool IsInfoEnabled { get; }

        bool IsWarnEnabled { get; }

        /// <summary>
        /// Only the Debug forms capture CallerLineNumber as well as the member name; the compiler
        /// supplies both values when the call leaves them out.
        /// </summary>
        void Debug(string logMessage, [CallerLineNumber]int lineNumber = 0, [CallerMemberName] string caller = "");

        void Debug(Func<string> logMessageFunc, [CallerLineNumber]int lineNumber = 0, [CallerMemberName] string caller = "");

        void Debug(string logMessage, object[] args, [CallerLineNumber]int lineNumber = 0, [CallerMemberName] string caller = "");

        /// <summary>
        /// argsFuncs holds delegates for the format arguments rather than ready values.
        /// </summary>
        void Debug(string logMessage, Func<object>[] argsFuncs, [CallerLineNumber]int lineNumber = 0, [CallerMemberName] string caller = "");

        /// <summary>
        /// Forms that name the caller explicitly (the Windows media pass nameof of the method); no line number.
        /// </summary>
        void Debug(string logMessage, string caller) => Debug(logMessage, 0, caller);

        /// <summary>
        /// Line number 0 marks these calls as carrying no position; there is no explicit-caller
        /// form for the Func&lt;object&gt;[] overload.
        /// </summary>
        void Debug(Func<string> logMessageFunc, string caller) => Debug(logMessageFunc, 0, caller);

        void Debug(string logMessage, object[] args, string caller) => Debug(logMessage, args, 0, caller);

        void Error(string logMessage, [CallerMemberName] string caller = "");

        void Error(string logMessage, object[] args, [CallerMemberName] string caller = "");

        void Error(string logMessage, Exception exception, [CallerMemberName] string caller = "");

        void Fatal(string logMessage, [CallerMemberName] string caller = "");

        void Fatal(string logMessage, object[] args, [CallerMemberName] string caller = "");

        void Fatal(string logMessage, Exception exception, [CallerMemberName] string caller = "");

        void Info(string logMessage, [CallerMemberName] string caller = "");

        void Info(Func<string> logMessageFunc, [CallerMemberName] string caller = "");

        void Info(string logMessage, object[] args, [CallerMemberName] string caller = "");

        void Info(string logMessage, Func<object>[] argsFuncs, [CallerMemberName] string caller = "");

        void Warn(string logMessage, [CallerMemberName] string caller = "");

        void Warn(Func<string> logMessageFunc, [CallerMemberName] string caller = "");

        void Warn(string logMessage, object[] args, [CallerMemberName] string caller = "");

        void Warn(string logMessage, Func<object>[] argsFuncs, [CallerMemberName] string caller = "");

        void Warn(string logMessage, Exception exception, [CallerMemberName] string caller = "");

        LoggingScope GetScope();

        /// <summary>
        /// Returns a disposable handle; what disposing it does is up to the implementation, and
        /// NullLogger hands back the shared NullScope.
        /// </summary>
        IDisposable SetScopedContext(LoggingScope newLoggingScope, bool logMethodStart = false, string description = "");

        IDisposable AddPrefix(string prefix);
    }
}
