/*
 * Holds which sensors and sensor groups are switched on, as read from an XML file. Load reads the
 * file and validates it against an embedded XSD to collect error messages. It then deserializes
 * the file with XmlSerializer regardless of those errors and attaches the logger and the error
 * list. IsSensorEnabled answers per name from the loaded lists and warns once per unknown name.
 */
namespace Galmeria.Phoenix.ApplicationService.LoggingService;

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Xml.Serialization;
using Microsoft.Extensions.Logging;

[Serializable]
public class SensorEnabling : ISensorEnabling
{
    /// <summary>
    /// Records names already reported as unknown so each is warned about only once; only the keys
    /// matter.
    /// </summary>
    [NonSerialized]
    readonly ConcurrentDictionary<string, byte> reportedMissingSensors = new();

    public SensorEnabling()
    {
        this.SerializableSensorGroups = new List<SensorGroup>();
        this.SerializableEnableList = new List<SensorEnable>();
        this.ValidationErrorList = new List<string>();
    }


    [XmlIgnore]
    public IEnumerable<SensorGroup> SensorGroups => this.SerializableSensorGroups;

    [XmlIgnore]
    public IEnumerable<SensorEnable> SensorEnableList => this.SerializableEnableList;

    [XmlIgnore]
    public List<string> ValidationErrorList { get; set; }

    [XmlIgnore]
    ILogger Logger { get; set; }

    public bool IsSensorEnabled(string sensorName)
    {
        // SingleOrDefault throws InvalidOperationException if two entries share the same name.
        var sensorEnable = this.SensorEnableList.SingleOrDefault(s => s.SensorName == sensorName);
        if (sensorEnable is not null)
        {
            // A sensor is on by its own flag or by any enabled group named in its Groups; e.g.
            // Enable false with an enabled group in Groups yields true.
            return sensorEnable.Enable || this.SensorGroups.Any(sg => sg.Enable && sensorEnable.Groups.Contains(sg.GroupName));
        }

        // TryAdd succeeds only the first time a name is seen, even across threads.
        if (this.reportedMissingSensors.TryAdd(sensorName, 0))
        {
            this.Logger?.Log(LogLevel.Warning, 0, sensorName, exception: null, (state, exception) => "Unknown sensor name " + state);
        }

        return false;
    }
    [XmlArray("SensorGroups")]
    public List<SensorGroup> SerializableSensorGroups { get; set; }

    [XmlArray("SensorEnableList")]
    public List<SensorEnable> SerializableEnableList { get; set; }

    /// <summary>
    ///     converts an xml string to a sensor enabling
    /// </summary>
    /// <param name="xmlString">the xml string to convert to a sensor enabling</param>
    /// <returns>a sensor enabling</returns>
    static SensorEnabling Deserialize(string xmlString)
    {
        SensorEnabling sensorEnabling;

        var xmlSerializer = new XmlSerializer(typeof(SensorEnabling));

        using (var reader = new StringReader(xmlString))
        {
            sensorEnabling = (SensorEnabling)xmlSerializer.Deserialize(reader);
        }

        return sensorEnabling;
    }

    static List<string> Validate(string xmlString)
    {
        var errorList = new List<string>();

        const string noNameSpaceXsdFile = "";

        // The XSD text comes from the first embedded resource whose name contains schemaFileName.
        var xsdResourceName = typeof(SensorEnabling).Assembly.GetManifestResourceNames().FirstOrDefault(s => s.Contains(schemaFileName));

        string xsd;
        using (var stream = typeof(SensorEnabling).Assembly.GetManifestResourceStream(xsdResourceName))
        using (var reader = new StreamReader(stream))
        {
            xsd = reader.ReadToEnd();
        }

        var xDoc = XDocument.Parse(xmlString);
        var schemaSet = new XmlSchemaSet();

        using (var sReader = new StringReader(xsd))
        {
            schemaSet.Add(noNameSpaceXsdFile, XmlReader.Create(sReader));
        }

        // Each validation message is collected rather than thrown, so an invalid file still
        // produces a list.
        xDoc.Validate(schemaSet, (o, e) => errorList.Add(e.Message));

        return errorList;
    }

    /// <summary>
    ///     Reads the sensor enabling from file on the disk, validates and deserializes.
    /// </summary>
    public static SensorEnabling Load(string filePath, ILogger logger)
    {
        SensorEnabling sensorEnabling = null;

        // A missing file yields null, which SensorManager reports as a missing file.
        if (File.Exists(filePath))
        {

            string rawFile;
            var streamReader = new StreamReader(filePath);
            using (streamReader)
            {
                rawFile = streamReader.ReadToEnd();
            }

            // Validation errors do not stop deserialization; they are stored on the result for the
            // caller to report.
            var errors = Validate(rawFile);
            sensorEnabling = Deserialize(rawFile);
            sensorEnabling.Logger = logger;
            sensorEnabling.ValidationErrorList = errors;
        }

        return sensorEnabling;
    }

    internal static string schemaFileName = "SensorEnabling-schema.xsd";
}
