/*
 * Thin wrapper over log4net's LogManager that hands out named loggers, shuts log4net down and
 * lists the files written by its rolling file appenders.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using log4net;
using log4net.Appender;
using log4net.Core;
using log4net.Repository.Hierarchy;

namespace Galmeria.Phoenix.ApplicationService.LoggingService
{
    public sealed class LoggerEngine : ILoggerEngine, IDisposable
    {
        public ILog GetLogger(string name)
        {
            return LogManager.GetLogger(name);
        }

        public ILog GetLogger(Type type)
        {
            return LogManager.GetLogger(type);
        }

        /// <summary>
        /// The offset counts frames from this method: frame 0 is GetLogger itself, so the default 2
        /// names the logger after the type whose method called this overload's caller.
        /// </summary>
        public ILog GetLogger(ushort stackTraceOffset = 2)
        {
            // Get stacktrace
            var frame = new StackFrame(stackTraceOffset);
            var method = frame.GetMethod();
            var type = method.DeclaringType.FullName;

            // Get Logger of specific type
            return this.GetLogger(type);
        }

        public void Dispose()
        {
            // Shuts down every log4net repository and closes their appenders; loggers obtained
            // earlier stop writing.
            LoggerManager.Shutdown();
        }

        /// <summary>
        /// Lists only files that exist: for each rolling appender in the default repository, its
        /// current file then numbered backups, e.g. MaxSizeRollBackups 3 checks app.log, app.log.1,
        /// app.log.2 and app.log.3.
        /// </summary>
        public string[] GetLogFilesPaths()
        {
            var fileList = new List<string>();
            var rollingFileAppenders = LogManager.GetRepository().GetAppenders().OfType<RollingFileAppender>().ToArray();
            foreach (var rollingFileAppender in rollingFileAppenders)
            {
                var filePath = rollingFileAppender?.File ?? string.Empty;
                var maxSizeRollBackups = rollingFileAppender?.MaxSizeRollBackups ?? 0;

                if (File.Exists(filePath))
                {
                    fileList.Add(filePath);
                }

                for (var i = 1; i <= maxSizeRollBackups; i++)
                {
                    var nextFile = $"{filePath}.{i}";
                    if (File.Exists(nextFile))
                    {
                        fileList.Add(nextFile);
                    }
                }
            }

            return fileList.ToArray();
        }
    }
}
