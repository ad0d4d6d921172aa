using System;
using System.ComponentModel;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using System.Linq;
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.ApplicationService.LoggingService
{
    /// <summary>
    /// Sensor class
    /// </summary>
    [DataContract(Namespace = "")]
    public class Sensor : ISensor
    {
        /// <summary>
        /// The XmlSerializer constant
        /// </summary>
        protected const string XmlSerializer = "XML";

        /// <summary>
        /// The DataContract constant
        /// </summary>
        protected const string DataContractSerializer = "DC";

        /// <summary>
        /// The SerializerType property
        /// </summary>
        protected const string SerializerTypeProperty = "SerializerType";

        /// <summary>
        /// Gets or sets the Type of the Sensor.
        /// </summary>
        /// <value>
        /// The type of the sensor.
        /// </value>
        [DataMember]
        public string SensorType { get; set; }

        /// <summary>
        /// Gets or sets the Name of the sensor.
        /// </summary>
        /// <value>
        /// The name of the sensor.
        /// </value>
        [DataMember]
        public string SensorName { get; set; }

        /// <summary>
        /// Gets or sets the Type of the Serializer.
        /// </summary>
        /// <value>
        /// The type of the Serializer.
        /// </value>
        [DataMember]
        public string SerializerType { get; set; }

        /// <summary>
        /// Gets or sets the Description of the sensor Item.
        /// </summary>
        /// <value>
        /// The Description of the sensor Item.
        /// </value>
        [DataMember]
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the Xml sensor.
        /// </summary>
        /// <value>
        /// The Xml sensor.
        /// </value>
        protected string XmlSensor { get; set; }


        /// <summary>
        /// Initializes a new instance of the <see cref="Sensor" /> class.
        /// </summary>
        /// <param name="sensorType">Type of the sensor.</param>
        /// <param name="sensorName">Name of the sensor.</param>
        /// <param name="description">Description of sensor item</param>
        public Sensor(string sensorType, string sensorName, string description = null)
        {
            // Only this constructor sets SerializerType; instances built by the other two
            // constructors leave it null, which Sensor<T>.Serialize treats the same as "XML".
            SensorType = sensorType;
            SensorName = sensorName;
            SerializerType = XmlSerializer;
            Description = description;
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="Sensor" /> class.
        /// </summary>
        public Sensor() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="Sensor" /> class.
        /// </summary>
        /// <param name="xmlSensor">The Xml sensor.</param>
        public Sensor(string xmlSensor)
        {
            // Only the raw text is kept here; no property is parsed, so SensorType, SensorName and
            // SerializerType stay null until Deserialize is used.
            XmlSensor = xmlSensor;
        }

        /// <summary>
        /// Deserializes the specified Xml sensor.
        /// </summary>
        /// <param name="xmlSensor">The Xml sensor.</param>
        /// <returns>the deserialized xml sensor</returns>
        public static Sensor Deserialize(String xmlSensor)
        {
            Sensor sensor = null;
            // Picks the serializer by the first SerializerType element found anywhere in the
            // document, not only under the root. A missing element or any value other than "DC"
            // falls through to XmlSerializer. Malformed XML throws here before either path runs.
            bool isDataContractSerializerType = XDocument.Parse(xmlSensor).Descendants(SerializerTypeProperty).FirstOrDefault()?.Value == DataContractSerializer;

            if (isDataContractSerializerType)
            {
                sensor = Sensor.DeserializeDataContract(xmlSensor);
            }
            else
            {
                sensor = Sensor.DeserializeXml(xmlSensor);
            }

            // The original text is kept so Sensor<T>.Deserialize can re-read it later as the typed
            // generic form; both generic paths read SensorAsXml, not the properties.
            if (sensor != null)
            {
                sensor.XmlSensor = xmlSensor;
            }

            return sensor;
        }

        /// <summary>
        /// Deserializes the specified XML sensor.
        /// </summary>
        /// <param name="xmlSensor">The Xml sensor.</param>
        /// <returns>the deserialized xml sensor</returns>
        private static Sensor DeserializeXml(String xmlSensor)
        {
            XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
            ns.Add(string.Empty, string.Empty);

            // XmlSerializer expects the root element named for the Sensor type; the generic class
            // uses XmlRoot("Sensor") so its output parses here as the base type.
            XmlSerializer serializer = new XmlSerializer(typeof(Sensor));

            Sensor sensor = null;
            using (StringReader sr = new StringReader(xmlSensor))
            {
                sensor = serializer.Deserialize(sr) as Sensor;
            }
            return sensor;
        }

        /// <summary>
        /// Deserializes the specified Xml sensor.
        /// </summary>
        /// <param name="xmlSensor">The Xml sensor.</param>
        /// <returns>the deserialized xml sensor</returns>
        protected static Sensor DeserializeDataContract(String xmlSensor)
        {
            XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
            ns.Add(string.Empty, string.Empty);
            // No root name or namespace is passed, so this relies on the DataContract(Namespace =
            // "") and the default root name "Sensor" matching what Sensor<T> writes.
            var serializer = new DataContractSerializer(typeof(Sensor));

            Sensor sensor = null;
            using (var sr = new StringReader(xmlSensor))
            using (var reader = XmlReader.Create(sr))
            {
                // The "as" cast gives null rather than throwing when the root deserializes to
                // another type; Deserialize then skips storing the text.
                sensor = serializer.ReadObject(reader) as Sensor;
            }

            return sensor;
        }

        /// <summary>
        /// Returns the Sensor object as an unparsed Xml string 
        /// </summary>
        /// <returns>the XmlSensor string</returns>
        public string SensorAsXml()
        {
            // Returns null unless the instance came from Deserialize or the xmlSensor constructor.
            return this.XmlSensor;
        }

    }
}
