/*
 * Records sensor values through a logger named "Sensors" and creates performance sensors bound to
 * a logger named "PerformanceSensors", asking an ISensorEnabling source per name whether each kind
 * is active. Both loggers and the enabling source are set in the constructor and only read
 * afterwards. Sensor builds its XML text inside the log formatter, so wrapping and serializing
 * happen only when the logger calls that formatter.
 */
using System;
using System.Xml.Linq;
using Syrora.MpHal.LoggingInterface;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using NullLogger = Microsoft.Extensions.Logging.Abstractions.NullLogger;

namespace Syrora.MpHal.Logging.Sensors
{
  /// <summary>
  /// Sensor logging for the MpHAL.
  /// </summary>
  public class SensorLogging : ISensorLogging
  {
    private const string SensorsLoggerName = "Sensors";
    private const string PerformanceSensorsLoggerName = "PerformanceSensors";
    private readonly ILogger sensorLogger;
    private readonly ILogger performanceSensorLogger;
    private readonly ISensorEnabling sensorEnabling;

    /// <summary>
    /// Construct the <see cref="SensorLogging"/> class.
    /// </summary>
    /// <param name="loggerFactory"><see cref="ILoggerFactory"/> used for generating loggers.</param>
    /// <param name="sensorEnabling">Sensor enable/disable interface.</param>
    public SensorLogging(ILoggerFactory loggerFactory = null, ISensorEnabling sensorEnabling = null)
    {
      // A null enabling source is replaced by SensorEnablingDefault.
      this.sensorEnabling = sensorEnabling ?? new SensorEnablingDefault();

      // Without a factory both loggers become NullLogger.Instance, which discards entries.
      sensorLogger = loggerFactory?.CreateLogger(SensorsLoggerName) ?? NullLogger.Instance;
      performanceSensorLogger = loggerFactory?.CreateLogger(PerformanceSensorsLoggerName) ?? NullLogger.Instance;
    }

    /// <inheritdoc />
    public void Sensor<T>(T item, string sensorName, string description = null, Func<T, XElement> customSerializer = null)
    {
      if (IsSensorEnabled(sensorName))
      {
        // Exceptions from Log, including serializer failures raised while it formats the entry,
        // are discarded here instead of reaching the caller.
        try
        {
          sensorLogger.Log(LogLevel.Debug, 0, item, null, (_, __) =>
          {
            // A custom serializer first turns the item into an XElement, which is then wrapped as
            // Sensor<XElement>.
            if (customSerializer != null)
            {
              Sensor<XElement> serializedItem = new Sensor<XElement>(customSerializer(item), sensorName, description);
              return serializedItem.Serialize();
            }
            else
            {
              Sensor<T> serializedItem = new Sensor<T>(item, sensorName, description);
              return serializedItem.Serialize();
            }
          });
        }
        catch (Exception)
        {
        }
      }
    }

    /// <inheritdoc />
    public bool IsSensorEnabled(string sensorName) => sensorEnabling?.IsEnabled(SensorType.Sensor, sensorName) ?? false;

    /// <inheritdoc />
    public bool IsPerformanceSensorEnabled(string sensorName) => sensorEnabling?.IsEnabled(SensorType.PerformanceSensor, sensorName) ?? false;

    /// <inheritdoc />
    public IPerformanceSensor CreatePerformanceSensor(string sensorName, string description = null)
    {
      if (IsPerformanceSensorEnabled(sensorName))
      {
        return new PerformanceSensor(performanceSensorLogger, sensorName, description);
      }

      // Disabled names get a new NullPerformanceSensor instead of null.
      return new NullPerformanceSensor();
    }
  }
}
