using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Extensions.Logging;
using static System.FormattableString;
using Debug = System.Diagnostics.Debug;
using System.Reflection;
using System.Xml.Linq;

namespace Syrora.MpConfig.Core;

/// <summary>
/// The logger and the enabling map are static. They are built on the first call and shared by every
/// later call.
/// </summary>
public static class PerformanceLogging
{
    private static Dictionary<string, bool> performanceSensorEnabling;
    private static ILogger performanceSensor;

    /// <summary>
    /// Creates a class that is resposible for logging the time of certain operations.
    /// </summary>
    /// <param name="factory">The factory that will create the logger</param>
    /// <param name="sensorName">The name of the sensor</param>
    /// <param name="description">An optional description</param>
    /// <returns>A sensor that will create logentries when the sensor starts and when it ends.</returns>
    public static PerformanceSensor CreatePerformanceSensor(this ILoggerFactory factory,
        string sensorName, string description)
    {
        if (performanceSensor is null)
        {
            // Only the first factory passed in creates the logger. Later factories are ignored.
            performanceSensor = factory.CreateLogger("PerformanceSensors");
        }
        if (performanceSensorEnabling is null)
        {
            var codePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            var normalPath = Path.Combine(codePath, "MpConfigPerformanceSensorEnabling.xml");
            if (System.IO.File.Exists(normalPath))
            {
                // ToDictionary throws on a duplicate SensorName. bool.Parse throws unless Enable
                // is "true" or "false".
                performanceSensorEnabling = XElement.Load(normalPath).Elements("SensorEnable").ToDictionary(
                    x => x.Attribute("SensorName").Value,
                    z => bool.Parse(z.Attribute("Enable").Value));
            }
            else
            {
                performanceSensorEnabling = new();
            }

            // Entries from the second file are added to the first file's map. A name present in
            // both files throws on Add.
            var phoenixPath = Path.Combine(codePath, "PhoenixConfigPerformanceSensorEnabling.xml");
            if (System.IO.File.Exists(phoenixPath))
            {
                foreach (var e in XElement.Load(phoenixPath).Elements("SensorEnable"))
                {
                    performanceSensorEnabling.Add(e.Attribute("SensorName").Value,
                        bool.Parse(e.Attribute("Enable").Value));
                }
            }
        }

        return new PerformanceSensor(performanceSensor, performanceSensorEnabling, sensorName, description);
    }
}
