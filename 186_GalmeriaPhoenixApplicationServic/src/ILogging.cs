/*
 * Defines a single logger contract that is also a sensor logger and an ILoggerFactory, so any
 * ILogging can create further loggers and must be disposed. Messages go either through LogMessage,
 * with an explicit logger name and Level, or through the per-level shortcuts. Trace has no
 * shortcut and can be reached only through LogMessage.
 */
using System;

namespace Galmeria.Phoenix.ApplicationService.LoggingService
{
	/// <summary>
	/// Interface to wrap logging frameworks, like log4net or Common.Logging.
	/// </summary>
	public interface ILogging : ISensorLogging, ILoggerFactory
	{
		bool IsTraceEnabled { get; }
		bool IsDebugEnabled { get; }
		bool IsErrorEnabled { get; }
		bool IsFatalEnabled { get; }
		bool IsInfoEnabled { get; }
		bool IsWarnEnabled { get; }
		/// <summary>
		/// The overloads differ only in how the text arrives: as plain text, as a format with
		/// arguments, with an exception, or as delegates that yield the message or its arguments
		/// when invoked.
		/// </summary>
		void LogMessage(string loggerName, Level level, string message);
		void LogMessage(string loggerName, Level level, string format, object[] args);
		void LogMessage(string loggerName, Level level, string message, Exception exception);
		void LogMessage(string loggerName, Level level, Func<string> messageFunc);
		void LogMessage(string loggerName, Level level, string format, Func<object>[] argsFuncs);
		void Debug(string message);
		void Debug(Func<string> messageFunc);
		void Debug(string format, params object[] args);
		void Debug(string format, params Func<object>[] argsFuncs);
		void Error(string message);
		void Error(string format, params object[] args);
		void Error(string message, Exception exception);
		void Fatal(string message);
		void Fatal(string format, params object[] args);
		void Fatal(string message, Exception exception);
		void Info(string message);
		void Info(Func<string> messageFunc);
		void Info(string format, params object[] args);
		void Info(string format, params Func<object>[] argsFuncs);
		void Warn(string message);
		void Warn(Func<string> messageFunc);
		void Warn(string format, params object[] args);
		void Warn(string format, params Func<object>[] argsFuncs);
		void Warn(string message, Exception exception);
	}
}
