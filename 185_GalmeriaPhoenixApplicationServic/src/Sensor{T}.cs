using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.ApplicationService.LoggingService
{
    /// <summary>
    /// A generic serializable class that gets leveraged in the mobile API for IIS 
    /// components to serialize their objects
    /// </summary>
    /// <typeparam name="T">The Item type of Generic sensor</typeparam>
    [Serializable]
    [XmlInclude(typeof(Sensor))]
    [XmlRoot("Sensor")]
    [DataContract(Namespace = "", Name="Sensor")]
    public class Sensor<T> : Sensor
    {
        /// <summary>
        /// Gets or sets the Item of the sensor.
        /// </summary>
        /// <value>
        /// The item of the sensor.
        /// </value>
        [DataMember]
        public T Item { get; set; }
        
        /// <summary>
        /// A public parameterless constructor is required by XmlSerializer; it leaves
        /// SerializerType null.
        /// </summary>
        public Sensor() : base() { }

        /// <summary>
        /// Wraps the item; a type marked as a data contract is written with the DataContract
        /// serializer, any other type with the XmlSerializer.
        /// </summary>
        public Sensor(T item, string sensorName, string description = null)
            : base(typeof(T).Name, sensorName, description)
        {
            Item = item;
            SerializerType = Attribute.IsDefined(typeof(T), typeof(DataContractAttribute)) ? DataContractSerializer : XmlSerializer;
        }
        /// <summary>
        /// Serializes this instance.
        /// </summary>
        /// <returns>a string containing this classes serialized Item as an Xml object</returns>
        public string Serialize()
        {
            string serialized;

            // Only an exact "DC" takes the DataContract path; null, "XML" or any other value is
            // normalised to "XML" before writing, so the written SerializerType always names the
            // serializer that produced it and Sensor.Deserialize can route it back.
            if (this.SerializerType == DataContractSerializer)
            {
                // Set the SerializerType to DataContractSerializer
                this.SerializerType = DataContractSerializer;
                serialized = this.SerializeDataContract();
            }
            else
            {
                // Set the SerializerType to XmlSerializer
                this.SerializerType = XmlSerializer;
                serialized = this.SerializeXml();
            }

            return serialized;
        }

        /// <summary>
        /// Serializes a Data Contract instance.
        /// </summary>
        /// <returns>
        /// a string containing this classes serialized Item as a Xml object
        /// </returns>
        private string SerializeDataContract()
        {
            XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
            ns.Add(string.Empty, string.Empty);

            // Root name "Sensor" with an empty namespace is forced so the output matches the base
            // Sensor contract (Namespace = "") and Sensor.Deserialize can read it regardless of T.
            DataContractSerializer serializer = new DataContractSerializer(this.GetType(), "Sensor", string.Empty);

            string serializedSensorRes = null;
            using (StringWriter sw = new StringWriter(CultureInfo.InvariantCulture))
            using (XmlTextWriter xw = new XmlTextWriter(sw))
            {
                xw.Formatting = Formatting.Indented;

                serializer.WriteObject(xw, this);

                // Read from the StringWriter inside the using block; XmlTextWriter writes straight
                // through, so the text is complete after WriteObject returns.
                serializedSensorRes = sw.ToString();
            }

            return serializedSensorRes;
        }

        /// <summary>
        /// Serializes this instance.
        /// </summary>
        /// <returns>a string containing this classes serialized Item as a Xml object</returns>
        private string SerializeXml()
        {
            XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
            ns.Add(string.Empty, string.Empty);

            XmlSerializer serializer = new XmlSerializer(this.GetType());

            string serializedSensorRes;
            using (StringWriter sw = new StringWriter(CultureInfo.InvariantCulture))
            {
                // The empty-prefix namespace set suppresses the xsi/xsd declarations on the root.
                serializer.Serialize(sw, this, ns);
                serializedSensorRes = sw.ToString();
            }

            return serializedSensorRes;
        }

        /// <summary>
        /// Deserializes the specified sensor.
        /// </summary>
        /// <param name="sensor">The sensor.</param>
        /// <returns>a sensor with a value of a deserialized serializableObject</returns>
        public static Sensor<T> Deserialize(Sensor sensor)
        {
            // Routing uses the SerializerType property, which is filled only when the sensor came
            // from Sensor.Deserialize; a sensor without stored XML makes both paths fail on a null
            // reader.
            if (sensor.SerializerType == Sensor.DataContractSerializer)
            {
                return Sensor<T>.DeserializeDataContract(sensor);
            }

            return Sensor<T>.DeserializeXml(sensor);
        }

        /// <summary>
        /// Deserializes the specified sensor.
        /// </summary>
        /// <param name="sensor">The sensor.</param>
        /// <returns>a sensor with a value of a deserialized serializableObject</returns>
        public static Sensor<T> DeserializeXml(Sensor sensor)
        {
            XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
            ns.Add(string.Empty, string.Empty);

            List<Type> extraTypes = new List<Type>();
            // Sensor<CompositeSensor> is registered as a known type so a composite sensor nested
            // in the XML can be deserialized alongside T.
            extraTypes.Add(typeof(Sensor<CompositeSensor>));
            XmlSerializer serializer = new XmlSerializer(typeof(Sensor<T>), extraTypes.ToArray());

            Sensor<T> serializableSensor = null;
            using (StringReader sr = new StringReader(sensor.SensorAsXml()))
            {
                serializableSensor = serializer.Deserialize(sr) as Sensor<T>;
            }
            return serializableSensor;
        }

        /// <summary>
        /// Deserializes the specified sensor.
        /// </summary>
        /// <param name="sensor">The sensor.</param>
        /// <returns>a sensor with a value of a deserialized serializableObject</returns>
        public static Sensor<T> DeserializeDataContract(Sensor sensor)
        {
            XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
            ns.Add(string.Empty, string.Empty);

            // Must use the same root name and namespace as SerializeDataContract, or ReadObject
            // rejects the root element.
            var serializer = new DataContractSerializer(typeof(Sensor<T>), "Sensor", string.Empty);

            Sensor<T> serializableSensor;
            using (var sr = new StringReader(sensor.SensorAsXml()))
            using (var reader = XmlReader.Create(sr))
            {
                serializableSensor = serializer.ReadObject(reader) as Sensor<T>;
            }

            return serializableSensor;
        }
    }
}
