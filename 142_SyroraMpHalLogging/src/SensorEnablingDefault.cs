/*
 * Decides whether a named sensor or performance sensor is enabled by looking the name up in one of
 * two name-to-flag tables read from XML. Each table is built once, on its first query, from a file
 * of that name in the current directory or, failing that, from a resource embedded in the
 * assembly. Names absent from a table count as disabled.
 */
using System;
using System.IO;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using System.Reflection;
using Syrora.MpHal.LoggingInterface;
using System.Collections.Generic;

namespace Syrora.MpHal.Logging;

internal class SensorEnablingDefault : ISensorEnabling
{
    private const string PerformanceSensorsFileName = "HalPerformanceSensorEnabling.xml";

    private const string SensorsFileName = "HalSensorEnabling.xml";

    /// <summary>
    /// Loaded at most once across threads; later queries reuse the same dictionary.
    /// </summary>
    private readonly Lazy<Dictionary<string, bool>?> sensorEnabling = new(() => LoadSensorEnablingData(SensorsFileName),
        LazyThreadSafetyMode.ExecutionAndPublication);

    private readonly Lazy<Dictionary<string, bool>?> performanceSensorEnabling = new(() => LoadSensorEnablingData(PerformanceSensorsFileName),
        LazyThreadSafetyMode.ExecutionAndPublication);

    /// <summary>
    /// Check if the specified sensor is enabled for logging
    /// </summary>
    /// <param name="sensorType"><c>PERFORMANCE</c> or normal SENSOR logging type</param>
    /// <param name="sensorName">optional sensor name or group</param>
    /// <returns><c>true</c> if the sensor is configured as enabled; otherwise <c>false</c></returns>
    public bool IsEnabled(SensorType sensorType, string sensorName)
    {
        var result = false;
        switch (sensorType)
        {
            case SensorType.Sensor:
                // TryGetValue leaves result false when the name is missing, and the lookup is
                // case-sensitive.
                sensorEnabling.Value?.TryGetValue(sensorName, out result);
                break;
            case SensorType.PerformanceSensor:
                performanceSensorEnabling.Value?.TryGetValue(sensorName, out result);
                break;
            default: throw new ArgumentOutOfRangeException(nameof(sensorType), sensorType, "unexpected enum value");
        }

        return result;
    }

    /// <summary>
    /// Any failure while reading or parsing is swallowed and the entries added before it are
    /// returned, so a duplicate name or a bad Enable value cuts the table short at that element.
    /// </summary>
    private static Dictionary<string, bool>? LoadSensorEnablingData(string resourceName)
    {
        var sensorEnableDictionary = new Dictionary<string, bool>();
        try
        {
            XElement? element = null;
            // A file found through the working directory takes precedence over the embedded copy.
            if (File.Exists(resourceName))
            {
                using (XmlReader? reader = XmlReader.Create(resourceName))
                {
                    element = XElement.Load(reader);
                }
            }
            else
            {
                var currentAssembly = Assembly.GetExecutingAssembly();
                string currentNamespace = typeof(SensorEnablingDefault).Namespace!;
                // The resource name is the namespace plus the file name, for example
                // "Syrora.MpHal.Logging.HalSensorEnabling.xml".
                var sensorXmlStream = currentAssembly.GetManifestResourceStream(currentNamespace + "." + resourceName);
                if (sensorXmlStream != null)
                {
                    using (var sr = new StreamReader(sensorXmlStream))
                    {
                        string xmlDefinition = sr.ReadToEnd();
                        element = XElement.Parse(xmlDefinition);
                    }
                }
            }

            var sensorElements = element?.Elements("SensorEnable");
            // With neither source present, the catch below yields an empty table, so all sensors
            // read as disabled.
            foreach (var sensorElement in sensorElements!)
            {
                string? sensorName = sensorElement.Attribute("SensorName")?.Value;
                string? sensorOn = sensorElement.Attribute("Enable")?.Value;
                // Elements missing either attribute are skipped.
                if (sensorName != null && sensorOn != null)
                {
                    // Lower-casing lets "True" or "TRUE" parse as true, since XmlConvert accepts
                    // only true, false, 1 and 0.
                    var enableFlag = XmlConvert.ToBoolean(sensorOn.ToLower(System.Globalization.CultureInfo.InvariantCulture));
                    sensorEnableDictionary.Add(sensorName, enableFlag);
                }
            }
        }
        catch (Exception)
        {
        }

        return sensorEnableDictionary;
    }
}
