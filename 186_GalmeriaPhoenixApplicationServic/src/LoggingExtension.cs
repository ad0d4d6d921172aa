/*
 * Extension methods that always return a usable logger, so callers need no null checks. When the
 * source object, its logger or the factory's result is null, they substitute a new LoggingDummy,
 * which ignores every message. The parameterless Log() reads the settable global StaticLogger and
 * falls back to a dummy in the same way.
 */
using System;

namespace Galmeria.Phoenix.ApplicationService.LoggingService
{
	public static class LoggingExtension
	{
		/// <summary>
		/// The ?. operator lets this run on a null receiver, since extension methods can be called
		/// on null; that case and a null SensorLogging both yield a dummy.
		/// </summary>
		public static ISensorLogging Log(this ISensorLoggingCapable sensorLoggingCapable)
		{
			ISensorLogging logging = sensorLoggingCapable?.SensorLogging;
			if (logging is null)
			{
				logging = CreateDummy<object>();
			}
			return logging;
		}

		/// <summary>
		/// A null factory, or a factory whose CreateLogger&lt;T&gt; returns null, both yield a
		/// dummy typed by T.
		/// </summary>
		public static ILogging CreateLogging<T>(this ILoggerFactory loggerFactory)
		{
			ILogging logging = loggerFactory?.CreateLogger<T>();
			if (logging is null)
			{
				logging = CreateDummy<T>();
			}
			return logging;
		}

		public static ILogging CreateDummy<T>()
		{
			return new LoggingDummy<T>();
		}
		/// <summary>
		/// Global logger read only by the parameterless Log(). While it is null, each call to that
		/// method returns a fresh dummy rather than storing one here.
		/// </summary>
		static public ILogging StaticLogger { get; set; }

		public static ILogging Log(this ILoggable loggable)
		{
			ILogging logging = loggable?.Logging;
			if (logging is null)
			{
				logging = CreateDummy<object>();
			}
			return logging;
		}

		/// <summary>
		/// The logging itself, or a dummy when there is none (an optional logger left unset).
		/// </summary>
		public static ILogging Log(this ILogging logging)
		{
			return logging ?? CreateDummy<object>();
		}

		public static ILogging Log()
		{
			if (StaticLogger is not null)
			{
				return StaticLogger;
			}
			return CreateDummy<object>();
		}

		/// <summary>
		/// A do-nothing ILogging. Every Is*Enabled check and every sensor check returns false, and
		/// every message overload returns without doing anything.
		/// </summary>
		class LoggingDummy<TLog> : ILogging
		{
			public bool IsTraceEnabled
			{
				get
				{
					return false;
				}
			}

			public bool IsDebugEnabled
			{
				get
				{
					return false;
				}
			}

			public bool IsErrorEnabled
			{
				get
				{
					return false;
				}
			}

			public bool IsFatalEnabled
			{
				get
				{
					return false;
				}
			}

			public bool IsInfoEnabled
			{
				get
				{
					return false;
				}
			}

			public bool IsWarnEnabled
			{
				get
				{
					return false;
				}
			}

			public void LogMessage(string loggerName, Level level, string message)
			{
			}

			public void LogMessage(string loggerName, Level level, string format, object[] args)
			{
			}

			public void LogMessage(string loggerName, Level level, string format, Func<object>[] argsFuncs)
			{
			}

			public void LogMessage(string loggerName, Level level, string message, Exception exception)
			{
			}

			public void LogMessage(string loggerName, Level level, Func<string> messageFunc)
			{
			}

			public void Debug(string message)
			{
			}

			public void Debug(Func<string> messageFunc)
			{
			}

			public void Debug(string format, object[] args)
			{
			}

			public void Debug(string format, params Func<object>[] argsFuncs)
			{
			}

			public void Error(string message)
			{
			}

			public void Error(string format, object[] args)
			{
			}

			public void Error(string message, Exception exception)
			{
			}

			public void Fatal(string message)
			{
			}

			public void Fatal(string format, object[] args)
			{
			}

			public void Fatal(string message, Exception exception)
			{
			}

			public void Info(string message)
			{
			}

			public void Info(Func<string> messageFunc)
			{
			}

			public void Info(string format, object[] args)
			{
			}

			public void Info(string format, params Func<object>[] argsFuncs)
			{
			}

			public void Warn(string message)
			{
			}

			public void Warn(Func<string> messageFunc)
			{
			}

			public void Warn(string format, object[] args)
			{
			}

			public void Warn(string format, params Func<object>[] argsFuncs)
			{
			}

			public void Warn(string message, Exception exception)
			{
			}

			public void Sensor<T>(T item, string sensorName, string description = null, Func<T, System.Xml.Linq.XElement> customSerializer = null, string loggerName = null)
			{
			}

			/// <summary>
			/// Returns a real CompositeSensor whose Add discards its items, so callers can still
			/// build composites without testing for null.
			/// </summary>
			public ICompositeSensor CreateCompositeSensor()
			{
				return new CompositeSensor();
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
			/// Only the name is kept and the description is dropped, so SensorName reads back the
			/// name that was passed in.
			/// </summary>
			public IPerformanceSensor CreatePerformanceSensor(string sensorName, string description)
			{
				return new PerformanceSensor(sensorName);
			}

			public void LogPerformanceMessage(string message)
			{
			}


			public void Dispose()
			{
			}

			/// <summary>
			/// Returns itself, so creating loggers from a dummy never leaves the dummy.
			/// </summary>
			public ILogging CreateLogger<T>()
			{
				return this;
			}

			/// <summary>
			/// Hands Microsoft.Extensions.Logging callers the library's no-op NullLogger rather
			/// than null.
			/// </summary>
			public Microsoft.Extensions.Logging.ILogger CreateLogger(string categoryName)
			{
				return Microsoft.Extensions.Logging.Abstractions.NullLogger.Instance;
			}

			public void AddProvider(Microsoft.Extensions.Logging.ILoggerProvider provider)
			{
			}
		}

		/// <summary>
		/// Step, LogMeasuredTime and Dispose do nothing, so wrapping the sensor in a using block
		/// has no side effects.
		/// </summary>
		class PerformanceSensor : IPerformanceSensor
		{
			public PerformanceSensor(String sensorName)
			{
				this.SensorName = sensorName;
			}

			public string SensorName { get; }

			public void Step(String stepDescription = null)
			{
			}

			public void LogMeasuredTime(long elapsedTicks, string stepDescription = null)
			{
			}

			public void Dispose()
			{
			}
		}

		class CompositeSensor : ICompositeSensor
		{
			public void Add<T>(T item, string sensorName, string description = null)
			{
			}
		}
	}
}
