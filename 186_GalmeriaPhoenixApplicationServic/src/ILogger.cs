/*
 * Extends the standard logger with a check per level and message methods per level; each level has
 * plain and format-with-arguments overloads, some add exception or delegate overloads, and
 * LogMessage takes the logger name and level as arguments.
 */
using System;

namespace Galmeria.Phoenix.ApplicationService
{
	/// <summary>
	/// The application logging members on top of the standard logger, as the logger adapter offers them.
	/// </summary>
	public interface ILogger : Microsoft.Extensions.Logging.ILogger
	{
		/// <summary>
		/// There is one check per level, with no separate check for Fatal.
		/// </summary>
		bool IsDebugEnabled();
		bool IsInformationEnabled();
		bool IsWarningEnabled();
		bool IsErrorEnabled();
		bool IsCriticalEnabled();
		void LogMessage(string loggerName, LoggingService.Level level, string message);
		void LogMessage(string loggerName, LoggingService.Level level, string format, object[] args);
		void LogMessage(string loggerName, LoggingService.Level level, string message, Exception exception);
		void LogMessage(string loggerName, LoggingService.Level level, Func<string> messageFunc);
		void LogMessage(string loggerName, LoggingService.Level level, string format, Func<object>[] argsFuncs);
		void Debug(string message);
		void Debug(Func<string> messageFunc);
		void Debug(string format, object[] args);
		/// <summary>
		/// Only the Func&lt;object&gt; overloads are params, so Debug("{0}", () =&gt; x) compiles,
		/// while plain values need an explicit array, as in Debug("{0}", new object[] { x }).
		/// </summary>
		void Debug(string format, params Func<object>[] argsFuncs);
		void Error(string message);
		void Error(string format, object[] args);
		void Error(string message, Exception exception);
		void Fatal(string message);
		void Fatal(string format, object[] args);
		void Fatal(string message, Exception exception);
		void Info(string message);
		void Info(Func<string> messageFunc);
		void Info(string format, object[] args);
		void Info(string format, params Func<object>[] argsFuncs);
		void Warn(string message);
		void Warn(Func<string> messageFunc);
		void Warn(string format, object[] args);
		void Warn(string format, params Func<object>[] argsFuncs);
		void Warn(string message, Exception exception);
	}
}
