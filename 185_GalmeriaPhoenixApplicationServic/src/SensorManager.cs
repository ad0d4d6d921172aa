/*
 * Decides whether a sensor name is enabled by consulting an enabling configuration that is
 * reloaded lazily. A file watcher marks the configuration dirty whenever the enabling file is
 * created, changed or deleted. The next IsSensorEnabled call then reloads it through the factory,
 * which by default loads the XML file beside this assembly. Load failures and validation problems
 * are logged as warnings, and the query returns false rather than throwing.
 */
namespace Galmeria.Phoenix.ApplicationService.LoggingService
{
    using System;
    using System.IO;
    using System.Reflection;
    using Microsoft.Extensions.Logging;
    using Microsoft.Extensions.Logging.Abstractions;

    public sealed class SensorManager : ISensorManager
    {
        readonly ILogger logger;
        readonly ISensorFileWatcher sensorFileWatcher;
        readonly string sensorFileName;
        readonly Func<ISensorEnabling> enablingSensorFactory;

        public ISensorEnabling SensorEnabling { get; private set; }

        ILogger Logger => this.logger ?? NullLogger<SensorManager>.Instance;

        /// <summary>
        /// Starts true so the first query loads the configuration.
        /// </summary>
        bool isSensorEnablingDirty = true;

        string directory;
        public SensorManager(ILogger logger, string enablingFilePath, ISensorFileWatcher sensorFileWatcher = null, Func<ISensorEnabling> enablingSensorFactory = null)
        {
            this.logger = logger;
            this.sensorFileName = enablingFilePath;

            //init
            this.sensorFileWatcher = sensorFileWatcher ?? new SensorFileWatcher(Directory, this.sensorFileName);
            // The default watcher looks in the assembly directory, the same place the default
            // factory reads the file from.
            this.sensorFileWatcher.OnChange += this.OnSensorChanged;

            this.enablingSensorFactory = enablingSensorFactory ?? (() => Galmeria.Phoenix.ApplicationService.LoggingService.SensorEnabling.Load(Path.Combine(Directory, this.sensorFileName), this.logger));
        }

        /// <summary>
        /// Returns true if the sensorname is enabled
        /// </summary>
        /// <param name="sensorName">The name of the sensor to check. Is a combination of [assemblyname].[namespace] e.g. Galmeria.Phoenix.Infrastructure-Logging</param>
        /// <returns>True if the sensorname is enabled</returns>
        public bool IsSensorEnabled(string sensorName)
        {
            // reload the sensorEnabling when the file has changed since last call
            try
            {
                if (this.isSensorEnablingDirty)
                {
                    // The flag is cleared before loading, so a failed load is not retried until
                    // the file changes again, and a change during the load marks it dirty again.
                    this.isSensorEnablingDirty = false;
                    this.InitializeAndValidateSensorEnabling();
                }
            }
            catch (Exception ex)
            {
                // Any load failure disables all sensors for this call; the formatter puts the full
                // exception text into the message.
                this.Logger.Log(LogLevel.Warning, 0, "Error while loading sensor enable file.", ex, (message, exception) => $"{message}:{ex}");
                return false;
            }

            try
            {
                // A null configuration, as after a missing file, disables every sensor.
                return this.SensorEnabling is not null && this.SensorEnabling.IsSensorEnabled(sensorName);
            }
            catch (InvalidDataException exception)
            {
                this.Logger.Log(LogLevel.Warning, 0, exception.ToString(), exception, (message, exception) => message);
            }

            return false;
        }

        void InitializeAndValidateSensorEnabling()
        {
            // The previous configuration is replaced even when the new one is null or invalid.
            this.SensorEnabling = this.enablingSensorFactory.Invoke();

            if (this.SensorEnabling is not null)
            {
                this.Logger.LogDebug("Load sensor enabling file : {0}", this.sensorFileName);

                // Validation errors are only logged; the deserialized configuration stays in use.
                if (this.SensorEnabling.ValidationErrorList is not null && this.SensorEnabling.ValidationErrorList.Count > 0)
                {
                    this.Logger.Log(LogLevel.Warning, 0, "Validation error in file " + this.sensorFileName + ": " + string.Join(";", this.SensorEnabling.ValidationErrorList), exception: null, formatter: (message, exception) => message);
                    return;
                }
            }
            else
            {
                this.Logger.Log(LogLevel.Warning, 0, "Sensor enabling file : " + this.sensorFileName + " is missing.", exception: null, formatter: (message, exception) => message);
            }
        }

        void OnSensorChanged(object source, FileSystemEventArgs e)
        {
            // Runs on the watcher's thread and only sets the flag, leaving the reload to the next
            // query.
            this.isSensorEnablingDirty = true;
        }

        string Directory
        {
            get
            {
                // The assembly's directory is computed once and cached in the field.
                if (!string.IsNullOrEmpty(this.directory))
                {
                    return this.directory;
                }

                this.directory = Path.GetDirectoryName(typeof(SensorManager).Assembly.Location);
                return this.directory;
            }
        }

        public void Dispose()
        {
            this.sensorFileWatcher?.Dispose();
        }
    }
}
