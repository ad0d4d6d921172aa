/*
 * Wraps a value of type T with a sensor name and description, turns it into XML text, and reads
 * such text back into a Sensor<T>. SerializerType picks the format: the DataContractSerializer
 * value selects DataContractSerializer, and any other value, including null, selects
 * XmlSerializer. Serialize writes the chosen value back onto SerializerType before producing text,
 * and Deserialize applies the same rule to the sensor it is given, so reading expects the same T
 * and format that were used for writing.
 */
using System;
using System.Globalization;
using System.IO;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Serialization;

namespace Syrora.MpHal.Logging.Sensors
{
  /// <summary>
  /// Represents a sensor
  /// </summary>
  [Serializable]
  [XmlRoot("Sensor")]
  [XmlInclude(typeof(Sensor))]
  [DataContract(Namespace = "", Name = "SensorT")]
  public class Sensor<T> : Sensor
  {
    [DataMember(Name = "Item")]
    public T Item { get; set; }

    /// <summary>
    /// XmlSerializer needs this public parameterless constructor to create instances when reading.
    /// </summary>
    public Sensor()
    {
    }

    /// <summary>
    /// The base type name is T's full name, e.g. Sensor&lt;int&gt;(5, "Temp") passes
    /// "System.Int32".
    /// </summary>
    public Sensor(T item, string sensorName, string description = null)
      : base(typeof(T).FullName, sensorName, description)
    {
      Item = item;
    }

    public string Serialize()
    {
      string result;

      if (SerializerType == DataContractSerializer)
      {
        SerializerType = DataContractSerializer;
        result = SerializeDataContract();
      }
      else
      {
        SerializerType = XmlSerializer;
        result = SerializeXml();
      }

      return result;
    }

    private string SerializeDataContract()
    {
      XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
      ns.Add(string.Empty, string.Empty);

      // GetType() serializes the runtime type under a root named "Sensor" with an empty namespace,
      // which DeserializeDataContract must mirror to read it back.
      DataContractSerializer serializer = new DataContractSerializer(GetType(), "Sensor", @"");

      string xml = null;
      using (StringWriter textWriter = new StringWriter(CultureInfo.InvariantCulture))
      {
        using (XmlTextWriter xmlWriter = new XmlTextWriter(textWriter))
        {
          xmlWriter.Formatting = Formatting.Indented;

          serializer.WriteObject(xmlWriter, this);

          xml = textWriter.ToString();
        }
      }

      return xml;
    }

    private string SerializeXml()
    {
      XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
      // Mapping the empty prefix to the empty namespace keeps XmlSerializer from adding the xsi
      // and xsd declarations to the root element.
      ns.Add(string.Empty, string.Empty);

      XmlSerializer serializer = new XmlSerializer(GetType());

      string xml = null;
      using (StringWriter textWriter = new StringWriter(CultureInfo.InvariantCulture))
      {
        serializer.Serialize(textWriter, this, ns);
        xml = textWriter.ToString();
      }

      return xml;
    }

    public static Sensor<T> Deserialize(Sensor sensor)
    {
      Sensor<T> result = null;
      if (sensor.SerializerType == DataContractSerializer)
      {
        result = DeserializeDataContract(sensor);
      }
      else
      {
        result = DeserializeXml(sensor);
      }

      return result;
    }

    public static Sensor<T> DeserializeXml(Sensor sensor)
    {
      XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
      ns.Add(string.Empty, string.Empty);

      // Text written for another T does not map onto Sensor<T>, so callers must pick the same T
      // that was used when serializing.
      XmlSerializer serializer = new XmlSerializer(typeof(Sensor<T>));

      Sensor<T> descentItem = null;
      using (StringReader textReader = new StringReader(sensor.SensorAsXml()))
      {
        using (XmlReader xmlReader = XmlReader.Create(textReader))
        {
          descentItem = (Sensor<T>)serializer.Deserialize(xmlReader);
        }
      }

      return descentItem;
    }

    public static Sensor<T> DeserializeDataContract(Sensor sensor)
    {
      XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
      ns.Add(string.Empty, string.Empty);

      DataContractSerializer serializer = new DataContractSerializer(typeof(Sensor<T>), "Sensor", @"");

      Sensor<T> descentItem;
      using (StringReader textReader = new StringReader(sensor.SensorAsXml()))
      {
        using (XmlReader xmlReader = XmlReader.Create(textReader))
        {
          descentItem = (Sensor<T>)serializer.ReadObject(xmlReader);
        }
      }

      return descentItem;
    }
  }
}
