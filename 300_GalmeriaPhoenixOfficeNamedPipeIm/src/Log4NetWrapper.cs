/*
 * Adapts a log4net logger to the Microsoft.Extensions.Logging ILogger interface. The constructor
 * loads a log4net XML configuration file, rewrites relative appender file paths so they resolve
 * under the plugin's root folder, and applies the /configuration/log4net element. IsEnabled and
 * Log map the five named Microsoft levels onto the matching log4net levels. Log swallows every
 * exception, so a failing formatter or appender never reaches the caller.
 */
using System;
using System.IO;
using System.Xml;

namespace Galmeria.Phoenix.Office.NamedPipeImcProxy
{
    public class Log4NetWrapper : Microsoft.Extensions.Logging.ILogger
    {

        readonly log4net.ILog logger;

        public Log4NetWrapper(string pathToConfiguration)
        {
            logger = log4net.LogManager.GetLogger(typeof(Log4NetWrapper));

            var rewrittenConfigurationFile = RewritePathsRelativeToPhoenixComposition(pathToConfiguration);
            // The rewritten in-memory document is applied instead of the file on disk, so the
            // adjusted appender paths take effect.
            var configuration = rewrittenConfigurationFile.SelectSingleNode("/configuration/log4net") as XmlElement;
            log4net.Config.XmlConfigurator.Configure(configuration);
        }


        private static XmlDocument RewritePathsRelativeToPhoenixComposition(string pathToConfiguration)
        {
            var config = new XmlDocument();
            config.Load(pathToConfiguration);

            var fileForwarders = config.SelectNodes("/configuration/log4net/appender/file");
            foreach (XmlNode fileForwarder in fileForwarders)
            {
                // Only file elements whose sole attribute is value are rewritten; one that also
                // carries, say, a type attribute keeps its path as written.
                if (fileForwarder.Attributes.Count == 1 && fileForwarder.Attributes["value"] != null)
                {
                    var appenderFile = fileForwarder.Attributes["value"];

                    // Paths are resolved from the assembly's folder rather than the process
                    // working directory.
                    var currentProgram = Path.GetDirectoryName(typeof(Log4NetWrapper).Assembly.Location);
                    // The case-sensitive suffix check moves up one level when the assembly sits in
                    // a folder ending in Proxy, e.g. C:\Plugin\NamedPipeImcProxy becomes
                    // C:\Plugin, so value logs\proxy.log becomes C:\Plugin\logs\proxy.log.
                    var rootOfOfficePluginCode = currentProgram.EndsWith("Proxy") ? Directory.GetParent(currentProgram).FullName : currentProgram;
                    // Path.Combine returns the second part unchanged when it is already rooted, so
                    // absolute paths pass through.
                    appenderFile.Value = Path.Combine(rootOfOfficePluginCode, appenderFile.Value);
                }
            }

            return config;
        }


        /// <summary>
        /// Scopes are not tracked; callers get null rather than a disposable.
        /// </summary>
        public IDisposable BeginScope<TState>(TState state) { return null; }

        public bool IsEnabled(Microsoft.Extensions.Logging.LogLevel logLevel)
        {
            switch (logLevel)
            {
                case Microsoft.Extensions.Logging.LogLevel.Information:
                    return logger.IsInfoEnabled;
                case Microsoft.Extensions.Logging.LogLevel.Debug:
                    return logger.IsDebugEnabled;
                case Microsoft.Extensions.Logging.LogLevel.Error:
                    return logger.IsErrorEnabled;
                case Microsoft.Extensions.Logging.LogLevel.Warning:
                    return logger.IsWarnEnabled;
                case Microsoft.Extensions.Logging.LogLevel.Critical:
                    return logger.IsFatalEnabled;
                default:
                    // Levels other than these five report disabled here, yet Log still writes them
                    // as debug.
                    return false;
            }
        }

        public void Log<TState>(Microsoft.Extensions.Logging.LogLevel logLevel, Microsoft.Extensions.Logging.EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
        {
            // The formatter runs inside the try, so exceptions from building the message are
            // swallowed along with those from log4net.
            try
            {
                switch (logLevel)
                {
                    case Microsoft.Extensions.Logging.LogLevel.Information:
                        // The exception goes both to the formatter and separately to log4net,
                        // which can render it beside the message.
                        logger.Info(formatter(state, exception), exception);
                        break;
                    case Microsoft.Extensions.Logging.LogLevel.Debug:
                        logger.Debug(formatter(state, exception), exception);
                        break;
                    case Microsoft.Extensions.Logging.LogLevel.Error:
                        logger.Error(formatter(state, exception), exception);
                        break;
                    case Microsoft.Extensions.Logging.LogLevel.Warning:
                        logger.Warn(formatter(state, exception), exception);
                        break;
                    case Microsoft.Extensions.Logging.LogLevel.Critical:
                        logger.Fatal(formatter(state, exception), exception);
                        break;
                    default:
                        logger.Debug(formatter(state, exception), exception);
                        break;
                }
            }
            catch
            {
            }

        }
    }
}
