/*
 * Configures log4net from the XML file named by the configuration provider and keeps it reloading
 * on edits. A separate FileSystemWatcher on the same file re-raises each last-write notification
 * as ConfigurationChanged for listeners; disposing stops these notifications.
 */
using System;
using System.IO;
using log4net.Config;
using log4net.Util;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.ApplicationService.LoggingService
{
    [Export(typeof(ILoggingConfiguration), IsSingleton = true)]
    public sealed class LoggingConfiguration : ILoggingConfiguration, IDisposable
    {
        private readonly FileSystemWatcher fileSystemWatcher;

        [ImportingConstructor]
        public LoggingConfiguration(ILoggingConfigurationProvider loggingConfigurationProvider)
        {
            var loggingConfigurationPath = loggingConfigurationProvider.Log4NetConfigurationPath;

            // Fails fast on a null, empty or whitespace path, before anything is configured.
            if (string.IsNullOrWhiteSpace(loggingConfigurationPath))
            {
                throw new ArgumentException(
                    "Log4Net was not properly configured or '.Log4Net' configuration specified in loggingConfigurationProvider.Log4NetConfigurationPath not found",
                    nameof(loggingConfigurationProvider));
            }

            var loggingConfigurationFile = new FileInfo(loggingConfigurationPath);
            XmlConfigurator.ConfigureAndWatch(loggingConfigurationFile);
            // Watches only this file name in its directory; one save can raise Changed more than
            // once.
            this.fileSystemWatcher = new FileSystemWatcher(loggingConfigurationFile.Directory.FullName, loggingConfigurationFile.Name);
            this.fileSystemWatcher.NotifyFilter = NotifyFilters.LastWrite;
            this.fileSystemWatcher.Changed += (sender, args) => this.ConfigurationChanged?.Invoke(sender, args);
            this.fileSystemWatcher.EnableRaisingEvents = true;
            // Makes log4net render null values as empty text.
            SystemInfo.NullText = string.Empty;
        }

        public event EventHandler ConfigurationChanged;

        public void Dispose()
        {
            this.fileSystemWatcher.Dispose();
        }
    }
}
