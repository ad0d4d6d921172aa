namespace Galmeria.Phoenix.ApplicationService.LoggingService
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Runtime.Serialization;
    using System.Xml;
    using System.Xml.Linq;
    using System.Xml.Serialization;

    /// <summary>
    ///     Class which contains multiple sensors and serializes them all combined as a xml string.
    /// </summary>
    /// <remarks>
    ///     This class is EXPERIMENTAL for now and should only be used to have several log entries together. e.g. a snapshot of State.
    /// </remarks>
    [XmlRoot("Sensor")]
    [DataContract(Namespace = "")]
    public class CompositeSensor : Sensor, ICompositeSensor
    {
        /// <summary>
        /// The first item added sets the serializer type; a later item with a different type is
        /// recorded as an error that Serialize raises.
        /// </summary>
        List<Sensor> sensors;

        string errorMessage;

        [XmlArray]
        [DataMember]
        public List<Sensor> Sensors => this.sensors;

        /// <summary>
        ///     Initializes a new instance of type CompositeSensor
        /// </summary>
        public CompositeSensor()
        {
            this.SensorType = this.GetType().Name;
            this.sensors = new List<Sensor>();
        }

        /// <summary>
        ///     Wrapper for accessing Sensors by index
        /// </summary>
        /// <param name="index">the index to access</param>
        /// <returns>a Sensor</returns>
        public new Sensor this[int index] => this.Sensors[index];


        /// <summary>
        ///     Serializes the supplied parameters to a Sensor object and adds it to the Sensors list.
        /// </summary>
        /// <typeparam name="T">The type of item that will be serialized</typeparam>
        /// <param name="item">The item that will be serialized</param>
        /// <param name="sensorName">The name of the resulting sensor</param>
        /// <param name="description">The description of the resulting sensor</param>
        public void Add<T>(T item, string sensorName, string description = null)
        {
            // A nested composite is stored as a Sensor of CompositeSensor that inherits this
            // composite's serializer type. It does not take part in the mixed-serializer check.
            if (item is CompositeSensor compositeSensor)
            {
                compositeSensor.SensorName = sensorName;
                compositeSensor.Description = description;
                var compositeAsItemSensor = new Sensor<CompositeSensor>(compositeSensor, sensorName, description);
                compositeAsItemSensor.SerializerType = this.SerializerType;
                this.sensors.Add(compositeAsItemSensor);
                return;
            }
            var sensor = new Sensor<T>(item, sensorName, description);
            this.sensors.Add(sensor);

            // While the list holds a single item and no type is set, that item's serializer type
            // is adopted.
            if (this.Sensors.Count < 2 && this.SerializerType == null)
            {
                this.SerializerType = sensor.SerializerType;
            }
            else if (this.SerializerType != sensor.SerializerType)
            {
                this.errorMessage = string.Format(CultureInfo.InvariantCulture, "CompositeSensor can not mix XML and DataContract serialization, {0} is {1} but should be {2}", sensorName, sensor.SerializerType, this.SerializerType);
            }
        }


        /// <summary>
        ///     Serializes the object with the Sensors attribute as xml string
        /// </summary>
        /// <returns>the serialized xml string</returns>
        public new string Serialize()
        {

            // A serializer mismatch recorded by Add surfaces here as an InvalidDataException.
            if (!string.IsNullOrEmpty(this.errorMessage))
            {
                throw new InvalidDataException(this.errorMessage);
            }

            string ret = null;
            if (this.SerializerType == DataContractSerializer)
            {
                ret = this.SerializeDataContract();
            }
            else
            {
                ret = this.SerializeXml();
            }

            return ret;
        }

        string SerializeXml()
        {
            // Any type other than the data contract one is serialized as XML and the type is set
            // to match.
            this.SerializerType = XmlSerializer;
            var extraTypes = new List<Type>();
            // Every concrete sensor type, including those inside nested composites, must be passed
            // to XmlSerializer as an extra type, or serialization fails.
            GetTypes(this.Sensors, extraTypes);

            var array = extraTypes.ToArray();
            var ns = new XmlSerializerNamespaces();
            ns.Add(string.Empty, string.Empty);

            var xmlSerializer = new XmlSerializer(this.GetType(), array);
            string serializedSensor;
            using (var writer = new StringWriter(CultureInfo.InvariantCulture))
            {
                xmlSerializer.Serialize(writer, this, ns);
                serializedSensor = writer.ToString();
            }
            return serializedSensor;
        }
        string SerializeDataContract()
        {
            var ns = new XmlSerializerNamespaces();
            ns.Add(string.Empty, string.Empty);

            var dcs = new DataContractSerializer(this.GetType(), "Sensor", "");
            string serializedSensor = null;

            using (var writer = new StringWriter(CultureInfo.InvariantCulture))
            {
                using (var xmlWriter = new XmlTextWriter(writer) { Formatting = Formatting.Indented })
                {
                    dcs.WriteObject(xmlWriter, this);
                    // The string is read while the XML writer is still open, so content it has not
                    // flushed yet may be missing.
                    serializedSensor = writer.ToString();
                }
            }

            return serializedSensor;
        }


        /// <summary>
        ///     returns a collection of used sensor types in the sensors collection
        /// </summary>
        /// <returns>a collection of used sensor types</returns>
        public ICollection<string> GetXmlSensorTypes()
        {
            var list = new List<string>();
            var xDoc = XDocument.Parse(this.SensorAsXml());

            foreach (var sensorType in xDoc.Descendants("SensorType"))
            {
                if (!list.Contains(sensorType.Value) && sensorType.Value != typeof(CompositeSensor).Name)
                {
                    list.Add(sensorType.Value);
                }
            }

            return list;
        }

        /// <summary>
        ///     Takes in a string as xml and converts it into a Sensor object
        /// </summary>
        /// <param name="xmlSensor">The serialized input string</param>
        /// <param name="extraTypes">additional xml types that can exists in the data</param>
        /// <returns>a Sensor object of the xml input string</returns>
        public static CompositeSensor Deserialize(string xmlSensor, ICollection<Type> extraTypes = null)
        {
            var ns = new XmlSerializerNamespaces();
            ns.Add(string.Empty, string.Empty);

            var xDoc = XDocument.Parse(xmlSensor);
            var compositeSensor = new CompositeSensor();

            Sensor sensor = null;
            // Throws when the document has no serializer type element.
            if (xDoc.Descendants(SerializerTypeProperty).FirstOrDefault().Value == DataContractSerializer)
            {
                sensor = Sensor.DeserializeDataContract(xmlSensor);
            }
            else
            {
                sensor = DeserializeXml(xmlSensor, extraTypes);
            }

            if (sensor.SensorType == typeof(CompositeSensor).Name)
            {
                compositeSensor.SensorName = sensor.SensorName;
                compositeSensor.SensorType = sensor.SensorType;
                compositeSensor.Description = sensor.Description;
                compositeSensor.SerializerType = sensor.SerializerType;
                DeserializeList(ref compositeSensor, xDoc);
            }


            compositeSensor.XmlSensor = xmlSensor;
            return compositeSensor;
        }

        static Sensor DeserializeXml(string xmlSensor, ICollection<Type> extraTypes)
        {
            var types = new List<Type>
            {
                typeof(Sensor),
                typeof(List<Sensor>),
                typeof(CompositeSensor),
                typeof(Sensor<CompositeSensor>)
            };
            if (extraTypes is not null)
            {
                types.AddRange(extraTypes);
            }
            var xmlSerializer = new XmlSerializer(typeof(Sensor), types.ToArray());
            Sensor sensor = null;
            using (var reader = new StringReader(xmlSensor))
            {
                sensor = (Sensor)xmlSerializer.Deserialize(reader);
            }

            return sensor;
        }

        static void DeserializeList(ref CompositeSensor compositeSensor, XDocument xDoc)
        {
            // Relies on the first reflected property of CompositeSensor being the sensors list;
            // reflection order is not guaranteed.
            var name = typeof(CompositeSensor).GetProperties().First().Name;
            //<set val="Get the nodes of the deserialized object that are Sensors" />
            foreach (var node in xDoc.Descendants(name).FirstOrDefault().Elements(typeof(Sensor).Name))
            {
                // Each child sensor keeps its raw XML, and its properties are then filled from
                // matching child elements.
                var sensor = new Sensor(node.ToString());

                //<set val="Look at all the fields in the class Sensor" />
                foreach (var property in typeof(Sensor).GetProperties())
                {
                    try
                    {
                        //<set val="Get the node from the Xdoc that corresponds to the current field name" />
                        //<set val="Add the elements of the node to the current field" />

                        var propvalue = node.Descendants().FirstOrDefault(e => e.Name == property.Name).Value;
                        property.SetValue(sensor, propvalue, null);
                    }
                    catch (Exception)
                    {
                        // A missing Description is tolerated; any other missing or unassignable
                        // property aborts deserialization.
                        if (property.Name != "Description")
                        {
                            throw;
                        }
                    }
                }
                //<set val="Add current field to the list" />
                compositeSensor.Sensors.Add(sensor);
            }
        }

        static void GetTypes(List<Sensor> sensorList, List<Type> types)
        {
            foreach (var sensor in sensorList)
            {
                // Recurses into nested composites before adding the wrapper's own type; each type
                // is added once.
                if (sensor is Sensor<CompositeSensor> compositeSensor)
                {
                    GetTypes(compositeSensor.Item.Sensors, types);
                }
                if (!types.Contains(sensor.GetType()))
                {
                    types.Add(sensor.GetType());
                }
            }
        }
    }
}
