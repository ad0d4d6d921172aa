using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace Syrora.MpHal.Logging.Sensors;

/// <summary>
/// Logging of Sensors, which are logging gereric information.
/// The sensor xml is stored in a logging container too. This sensor class can be overwritten
/// by HAL proxy classes for application specical sensor structures.
/// To be able to deserialize the send sensor XML to the HAL proxy sensor class,
/// sensors on the host site shall always be pushed using the HAL library 'SENSORS' function.
/// The generic sensor, which is serialized using an XmlSerializer has no dependency to
/// to sending team, so this stuff can be used on both target and host site sensor processing code.
/// 
///  BELOW, AN EXAMPLE OF SENSOR PROXY CLASS (NOT TO BE UNDER HAL STORE)
/// 
///  [DataContract(Name = "RunTimeDataSensor")]
///  public class RunTimeDataSensor : Sensor
///  {
///      [DataMember(Name = "RuntimeMs")]
///      public int RuntimeMs { get; set; }
/// 
///      public static RunTimeDataSensor Deserialize(string xmlSensor)
///      {
///          RunTimeDataSensor sensor = null;
/// 
///          XDocument doc = XDocument.Parse(xmlSensor);
///          var sensorTypeName = doc.Descendants("SensorType").FirstOrDefault()?.Value;
///          if (sensorTypeName == typeof(RunTimeDataSensor).ToString())
///          {
///              sensor = (RunTimeDataSensor)DeserializeDataContract(xmlSensor);
///              sensor.XmlSensor = xmlSensor;
///          }
///      
///              return sensor;
///      }
///  }
/// 
/// </summary>
/// <seealso cref="ISensor" />
[DataContract(Namespace = "", Name = "Sensor")]
public class Sensor : ISensor
{
    /// <summary>
    /// available sensor serializes
    /// </summary>
    protected const string XmlSerializer = "XML";
    /// <summary>
    /// Marks XML written by DataContractSerializer. Deserialize treats any other value, or a
    /// missing one, as XmlSerializer output.
    /// </summary>
    protected const string DataContractSerializer = "DC";

    /// <summary>
    /// The element name read by Deserialize to choose the serializer. It must match the DataMember
    /// name of SerializerType.
    /// </summary>
    private const string SerializerTypeProperty = "SerializerType";

    /// <summary>
    /// Gets or sets the type of the sensor.
    /// </summary>
    /// <value>
    /// The type of the sensor.
    /// </value>
    [DataMember(Name = "SensorType")]
    public string? SensorType { get; set; }

    /// <summary>
    /// Gets or sets the name of the sensor.
    /// </summary>
    /// <value>
    /// The name of the sensor.
    /// </value>
    [DataMember(Name = "SensorName")]
    public string? SensorName { get; set; }

    /// <summary>
    /// Gets or sets the type of the serializer.
    /// </summary>
    /// <value>
    /// The type of the serializer.
    /// </value>
    [DataMember(Name = "SerializerType")]
    public string? SerializerType { get; set; }

    /// <summary>
    /// Gets or sets the description.
    /// </summary>
    /// <value>
    /// The description.
    /// </value>
    [DataMember(Name = "Description")]
    public string? Description { get; set; }

    /// <summary>
    /// Gets or sets the XML sensor.
    /// </summary>
    /// <value>
    /// The XML sensor.
    /// </value>
    protected string? XmlSensor { get; set; }

    /// <summary>
    /// Initializes a new instance of the <see cref="Sensor" /> class.
    /// </summary>
    /// <param name="sensorType">Type of the sensor.</param>
    /// <param name="sensorName">Name of the sensor.</param>
    /// <param name="description">The description.</param>
    public Sensor(string sensorType, string sensorName, string? description = null)
    {
        SensorType = sensorType;
        SensorName = sensorName;
        // Sensors built in code are always marked for XmlSerializer.
        SerializerType = XmlSerializer;
        Description = description;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="Sensor"/> class.
    /// </summary>
    public Sensor()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="Sensor" /> class.
    /// </summary>
    /// <param name="xmlSensor">The XML sensor string.</param>
    public Sensor(string? xmlSensor)
    {
        // Only keeps the raw XML; no field is parsed from it.
        XmlSensor = xmlSensor;
    }

    /// <summary>
    /// Deserializes the data.
    /// Can be used by host to convert logging string to a Sensor instance.
    /// Child class HAL sensor classes should implement a static 'Deserialize' function
    /// to enable there 'generic sensor' type evaluation preceding there deserialize function.
    /// <para> This way HAL proxy classes can decide which HAL sensor instance to deserialize.</para>
    /// </summary>
    /// <param name="xmlSensor">The XML sensor string.</param>
    /// <returns>the deserialized sensor</returns>
    public static Sensor Deserialize(string xmlSensor)
    {
        Sensor? sensor = null;

        // Throws XmlException for malformed input. There is no handling here, so the exception
        // reaches the caller.
        XDocument doc = XDocument.Parse(xmlSensor);
        // The first SerializerType element at any depth decides the serializer, even one nested in
        // the payload.
        var sensorTypeName = doc.Descendants(SerializerTypeProperty).FirstOrDefault()?.Value;

        if (sensorTypeName == DataContractSerializer)
        {
            sensor = DeserializeDataContract(xmlSensor);
        }
        else
        {
            sensor = DeserializeXml(xmlSensor);
        }

        if (sensor != null)
        {
            // The raw input is kept so SensorAsXml can return it unchanged.
            sensor.XmlSensor = xmlSensor;
        }

        return sensor!;
    }

    /// <summary>
    /// Deserializes using the normal XmlSerializer what is known today
    /// </summary>
    /// <param name="xmlSensor">xml string containing sensor information and the serialized structure</param>
    /// <returns>
    /// initialized sensor instance
    /// </returns>
    [SuppressMessage("Major Code Smell", "S5350:Minimize XML Signature element Reference Transform", Justification = "Code has been updated to prevent the security risk.")]
    private static Sensor? DeserializeXml(string xmlSensor)
    {
        XmlSerializerNamespaces nameSpace = new XmlSerializerNamespaces();
        nameSpace.Add(string.Empty, string.Empty);
        XmlSerializer serializer = new XmlSerializer(typeof(Sensor));

        Sensor? sensor = null;
        // A null resolver stops the reader from loading external entities or DTDs named in the
        // input.
        XmlReaderSettings? settings = new() { XmlResolver = null };
        using (XmlReader reader = XmlReader.Create(new StringReader(xmlSensor), settings))
        {
            // XmlSerializer needs a root element matching the Sensor type, or it throws
            // InvalidOperationException.
            sensor = (Sensor?)serializer.Deserialize(reader);
        }

        return sensor;
    }

    /// <summary>
    /// Deserializes using the newer sensor specific serializer ussing DataContractSerializer.
    /// This serialization is mostly used in newer trace systems which requires sensor logging.
    /// </summary>
    /// <param name="xmlSensor">xml string containing sensor information and the serialized structure</param>
    /// <returns>
    /// initialized sensor instance
    /// </returns>
    protected static Sensor DeserializeDataContract(string xmlSensor)
    {
        XmlSerializerNamespaces nameSpace = new XmlSerializerNamespaces();
        nameSpace.Add(string.Empty, string.Empty);
        DataContractSerializer serializer = new DataContractSerializer(typeof(Sensor));

        Sensor? sensor = null;
        using (StringReader stringReader = new StringReader(xmlSensor))
        {
            // The same reader settings as DeserializeXml, so neither path resolves external
            // references.
            var settings = new XmlReaderSettings() { XmlResolver = null };
            using (XmlReader reader = XmlReader.Create(stringReader, settings))
            {
                // The data contract has an empty namespace and the name "Sensor", so the root
                // element must be <Sensor> with no namespace.
                sensor = (Sensor?)serializer.ReadObject(reader);
            }
        }

        return sensor!;
    }

    /// <summary>
    /// Returns the original sensor XML string - only relevant for host cases.
    /// </summary>
    /// <returns>Sensor XML string</returns>
    public string? SensorAsXml()
    {
        return XmlSensor;
    }
}
