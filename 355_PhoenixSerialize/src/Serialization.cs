using System;
using System.IO;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace Phoenix.Serialize
{
    /// <summary>
    /// Reads and writes objects as XML, by default with the DataContractSerializer.
    /// </summary>
    public static class Serialization
    {
        public static T FromXml<T>(this XmlReader reader, SerializationOptions options = null)
        {
            if (options?.UseXmlSerializer == true)
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
            }

            return (T)new DataContractSerializer(typeof(T)).ReadObject(reader);
        }

        public static T FromXml<T>(this Stream stream, SerializationOptions options = null)
        {
            using var reader = XmlReader.Create(stream);
            return FromXml<T>(reader, options);
        }

        /// <summary>
        /// An empty or null text gives the default of <typeparamref name="T"/>.
        /// </summary>
        public static T FromXmlString<T>(this string xml, SerializationOptions options = null)
        {
            if (string.IsNullOrEmpty(xml))
            {
                return default;
            }

            using var reader = XmlReader.Create(new StringReader(xml));
            return FromXml<T>(reader, options);
        }

        public static string ToXmlString<T>(this T value, SerializationOptions options = null)
        {
            var builder = new StringBuilder();
            var settings = new XmlWriterSettings { Indent = options?.Beautify == true, OmitXmlDeclaration = true };
            using (var writer = XmlWriter.Create(builder, settings))
            {
                if (options?.UseXmlSerializer == true)
                {
                    new XmlSerializer(typeof(T)).Serialize(writer, value);
                }
                else
                {
                    new DataContractSerializer(typeof(T)).WriteObject(writer, value);
                }
            }

            return builder.ToString();
        }

        /// <summary>
        /// A deep copy through XML; null where the value cannot be written or read back (179's instrument selection copies
        /// its filter this way and keeps its last result on null).
        /// </summary>
        public static T CloneUsingSerialization<T>(T value, SerializationOptions options = null)
            where T : class
        {
            try
            {
                return FromXmlString<T>(ToXmlString(value, options), options);
            }
            catch (Exception e) when (e is SerializationException || e is InvalidOperationException || e is XmlException)
            {
                return null;
            }
        }
    }
}
