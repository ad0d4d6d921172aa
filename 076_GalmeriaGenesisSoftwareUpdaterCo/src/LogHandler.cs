using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;

#pragma warning disable 1591

namespace Galmeria.Genesis.SoftwareUpdater.Common
{
	/// <summary>
	/// Singleton implementation for handling logging
	/// </summary> 
	public class LogHandler : ILogHandler
	{
		/// <summary>
		/// Only two files are used; writing alternates between them once one grows beyond
		/// maxLength.
		/// </summary>
		private static readonly List<string> logFileNames = new List<string> { "log1.txt", "log2.txt" };
		private const string seperator = "----------------------------------------------------------------------";
		/// <summary>
		/// 1 MiB per log file.
		/// </summary>
		private const long maxLength = 1048576;
		private string fullLogFileName1;
		private string fullLogFileName2;
		private bool useFirstLogFile = true;
		/// <summary>
		/// Built on first use of the type, which reads Config and may create the log folder.
		/// </summary>
		private static readonly LogHandler instance = new LogHandler();
		public static LogHandler Instance { get { return instance; } }

		/// <summary>
		/// Prevents a default instance of the LogHandler class from being created.
		/// </summary> 
		private LogHandler() 
		{
			InitializeLogger(Config.ApplicationUpdaterFolder);
		}

		/// <summary>
		/// Initialize the logger.
		/// </summary>
		/// <param name="newPath">The new path.</param>
		public void InitializeLogger(string newPath)
		{
			fullLogFileName1 = Path.Combine(newPath, logFileNames[0]);
			fullLogFileName2 = Path.Combine(newPath, logFileNames[1]);
			FileInfo fi1 = new FileInfo(fullLogFileName1);
			FileInfo fi2 = new FileInfo(fullLogFileName2);
			// Prefers log1 unless it is full, then log2 unless it is full too.
			if (!fi1.Exists)
			{
				useFirstLogFile = true;
			}
			else if (fi1.Length < maxLength)
			{
				useFirstLogFile = true;
			}
			else
			{
				if (!fi2.Exists)
				{
					useFirstLogFile = false;
				}
				else if (fi2.Length < maxLength)
				{
					useFirstLogFile = false;
				}
				else  // both have reached maxLength
				{
					// When both are full the older one is emptied and reused; ties select log2.
					useFirstLogFile = fi1.LastWriteTime < fi2.LastWriteTime; // true if log1 is older, so write to it.
					// FullPath depends on the choice just made, so this line must follow it.
					File.WriteAllText(FullPath, "");
				}
			}

			// Every (re)initialisation writes a start banner with the invariant timestamp.
			WriteLineToLog(string.Format(CultureInfo.CurrentCulture, "{1}Logging started {0}{1}{2}{1}", DateTime.Now.ToString(CultureInfo.InvariantCulture), Environment.NewLine, seperator));
		}
		private string FullPath => this.useFirstLogFile ? this.fullLogFileName1 : this.fullLogFileName2;
        /// <summary>
        /// Writes the message and exception to the log.
        /// </summary>
        /// <param name="level">The log level.</param>
        /// <param name="message">The message.</param>
        /// <param name="exception">The exception.</param> 
        public void AddError(LogLevel level, string message, Exception exception)
        {
            Add(level, message, exception);
        }

        /// <summary>
        /// Writes the message to the log.
        /// </summary>
        /// <param name="level">The log level.</param>
        /// <param name="message">The message.</param>
        public void AddError(LogLevel level, string message)
        {
            Add(level, message, null);
        }

        /// <summary>
        /// Writes information to the log
        /// </summary>
        /// <param name="message">The message to write.</param>
        public void AddInformation(string message)
        {
            Add(LogLevel.Level3Information, message, null);
        }

        /// <summary>
        /// Writes the desired information to the log file.
        /// </summary>
        /// <param name="level">The log level.</param>
        /// <param name="message">The message.</param>
        /// <param name="exception">The exception.</param>
        private void Add(LogLevel level, string message, Exception exception)
		{
			StringBuilder builder = new StringBuilder();
			builder.AppendLine(string.Format(CultureInfo.CurrentCulture, "\nTimeStamp: \t{0}", DateTime.Now.ToString(CultureInfo.InvariantCulture)));
			// Drops the first six characters of the enum name, so every LogLevel name must start
			// with a six-character prefix such as "Level3".
			builder.AppendLine(string.Format(CultureInfo.CurrentCulture, "Level:     \t{0}", level.ToString().Substring(6)));
			builder.AppendLine(string.Format(CultureInfo.CurrentCulture, "Message:   \t{0}", message));
			if (exception != null)
			{
				builder.AppendLine(string.Format(CultureInfo.CurrentCulture, "Exception: \t{0}", exception.ToString()));
				if (exception.InnerException != null)
				{
					builder.AppendLine(string.Format(CultureInfo.CurrentCulture, "Inner exc: \t{0}", exception.InnerException.ToString()));
				}
			}
            builder.AppendLine(seperator);
			WriteLineToLog(builder.ToString());
		}

		/// <summary>
		/// Writes the information to the log.
		/// </summary> 
		/// <param name="line">The line.</param>
		private void WriteLineToLog(string line)
		{
			// The size check happens before writing, so a file can exceed maxLength by one entry
			// before switching.
			bool overWrite = false;
			FileInfo fi = new FileInfo(FullPath);
			if (fi.Exists)
			{
				if (fi.Length > maxLength)
				{
					// Switching replaces the other file's contents instead of appending to it.
					useFirstLogFile = !useFirstLogFile;
					overWrite = true;
				}
			}
			else
			{
				string dir = Path.GetDirectoryName(FullPath);
				if (!Directory.Exists(dir))
				{
					// Only the first write to a missing file creates the folder.
					Directory.CreateDirectory(dir);
				}
			}
			try
			{
				if (overWrite)
				{
					File.WriteAllText(FullPath, line);
				}
				else
				{
					File.AppendAllText(FullPath, line);
				}
			}
			catch (IOException ex)
			{
				// Log failures are only traced, so the caller never sees them; other exception
				// types still propagate.
				Debug.WriteLine("LogHandler encountered an " + ex.GetType().Name + ": " + ex.Message);
			}
		}
	}

}
