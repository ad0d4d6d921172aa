/*
 * Central entry point for sensor and performance logging. Sensor serializes an item through the
 * sensor serializer and writes it at Debug level to the "Sensors" logger, but only when the sensor
 * manager enables that name. Any failure is turned into a warning instead of propagating. A live
 * performance sensor is created only when the "PerformanceSensors" logger is Debug-enabled and the
 * performance manager enables the name; otherwise the shared disabled instance is returned. All
 * dependencies are optional.
 */
namespace Galmeria.Phoenix.ApplicationService.LoggingService
{
    using System;
    using System.Globalization;
    using System.Xml.Linq;
    using Galmeria.Phoenix.Composition;
    using Microsoft.Extensions.Logging;
    using Microsoft.Extensions.Logging.Abstractions;

    [Export(typeof(ISensorLogging))]
    public sealed class SensorLogging : ISensorLogging
    {
        readonly Lazy<ISensorSerializer> sensorSerializer;

        readonly Lazy<ISensorManager> sensorManager;

        readonly Lazy<IPerformanceSensorManager> performanceSensorManager;

        readonly ILogger performanceSensorLogger;

        readonly ILogger sensorLogger;

        [ImportingConstructor]
        public SensorLogging([Instance(IsOptional = true)] Lazy<ISensorManager> sensorManager = null, [Instance(IsOptional = true)] Lazy<IPerformanceSensorManager> performanceSensorManager = null, [Instance(IsOptional = true)] Lazy<ILoggerFactory> loggerFactory = null,
            [Instance(IsOptional = true)] Lazy<ISensorSerializer> sensorSerializer = null)
        {
            this.sensorManager = sensorManager;
            this.performanceSensorManager = performanceSensorManager;
            // Without a logger factory both loggers fall back to NullLogger, which reports every
            // level as disabled, so no sensor is ever enabled.
            this.sensorLogger = loggerFactory?.Value?.CreateLogger("Sensors") ?? NullLogger.Instance;
            this.performanceSensorLogger = loggerFactory?.Value?.CreateLogger("PerformanceSensors") ?? NullLogger.Instance;
            // The default serializer is created lazily on first use.
            this.sensorSerializer = sensorSerializer ?? new Lazy<ISensorSerializer>(() => new SensorSerializer());
        }

        void Warn(string message, Exception ex = null)
        {
            this.sensorLogger.Log(LogLevel.Warning, 0, message, ex, (value, exception) => string.Format(CultureInfo.InvariantCulture, "message: {0}; exception: {1}", value, exception));
        }

        void Sensor(string serializedSensor, string loggerName = null)
        {
            // The formatter returns the serialized text unchanged, so no message template
            // processing is applied to it.
            this.sensorLogger.Log(LogLevel.Debug, 0, serializedSensor, null, (value, exception) => serializedSensor);
        }
        /// <summary>
        ///     Serializes and logs the item as a sensor
        /// </summary>
        /// <typeparam name="T">The type of item to serialize</typeparam>
        /// <param name="item">Item to log</param>
        /// <param name="sensorName">The name of the sensor used for categorizing the log</param>
        /// <param name="description">Optional description of the sensor</param>
        /// <param name="customSerializer">When specified the item parameter must be an xml serializeable type which will be given as output of this function.</param>
        public void Sensor<T>(T item, string sensorName, string description, Func<T, XElement> customSerializer, string loggerName = null)
        {
            try
            {
                // Checking enablement first avoids serializing sensors that would be dropped.
                if (!this.IsSensorEnabled(sensorName))
                {
                    return;
                }

                if (customSerializer is not null)
                {
                    // Only the exact type CompositeSensor is rejected here; a derived type passes
                    // this check.
                    if (item.GetType() == typeof(CompositeSensor))
                    {
                        this.Warn("customSerializer cannot be specified when item is a CompositeSensor!");
                        return;
                    }
                }

                var serializedSensor = this.sensorSerializer.Value.SerializeSensor(item, sensorName, description, customSerializer);
                this.Sensor(serializedSensor, loggerName);
            }
            catch (Exception ex)
            {
                // item?.GetType() lets the message be built even for a null item.
                var errorMessage = string.Format(CultureInfo.InvariantCulture, "Error at Sensor serialization: Sensor Type={0}, Sensor Name={1}, " + "Sensor description={2}", item?.GetType(), sensorName, description);
                this.Warn(errorMessage, ex);
            }
        }

        public ICompositeSensor CreateCompositeSensor()
        {
            return new CompositeSensor();
        }

        public bool IsSensorEnabled(string sensorName)
        {
            try
            {
                // A missing sensor manager disables all sensors.
                if (this.sensorManager?.Value is null)
                {
                    return false;
                }

                // Both the Sensors logger's Debug level and the manager's file-based setting must
                // allow the name; any exception from either counts as disabled.
                return this.sensorLogger.IsEnabled(LogLevel.Debug) && this.sensorManager.Value.IsSensorEnabled(sensorName);
            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool IsPerformanceSensorEnabled(string sensorName)
        {
            try
            {
                // All four conditions must hold, and any exception, for instance from resolving
                // the lazy manager, returns false.
                return this.performanceSensorLogger is not null && this.performanceSensorLogger.IsEnabled(LogLevel.Debug) && this.performanceSensorManager?.Value is not null &&
                    this.performanceSensorManager.Value.IsSensorEnabled(sensorName);
            }
            catch (Exception)
            {
                return false;
            }
        }

        public IPerformanceSensor CreatePerformanceSensor(string sensorName, string description = null)
        {
            // Disabled names get the shared no-op sensor, so callers never receive null.
            return this.IsPerformanceSensorEnabled(sensorName) ? new PerformanceSensor(this, sensorName, true, description) : DisabledPerformanceSensor.Instance;
        }

        public void LogPerformanceMessage(string message)
        {
            // Messages go to the "PerformanceSensors" category at Debug level.
            this.performanceSensorLogger.LogDebug(message);
        }

        public void Dispose()
        {
        }
    }
}
