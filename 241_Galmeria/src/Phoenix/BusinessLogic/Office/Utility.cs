/*
 * Converts objects to and from XML with XmlSerializer. Serialize writes indented XML with no
 * declaration and no namespace attributes. Deserialize returns the default for blank input. Clone
 * combines the two into a copy made by a round trip, so only members XmlSerializer handles
 * survive.
 */
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.Office
{
    public static class Utility
    {
        public static string Serialize<T>(T item)
        {
            var sb = new StringBuilder();

            using (var writer = XmlWriter.Create(sb, new XmlWriterSettings() { OmitXmlDeclaration = true, Indent = true }))
            {
                var emptyNamepsaces = new XmlSerializerNamespaces();
                // Mapping the empty prefix to an empty namespace keeps the serializer from adding
                // xmlns:xsi and xmlns:xsd attributes.
                emptyNamepsaces.Add(string.Empty, string.Empty);
                var xmlSerializer = new XmlSerializer(typeof(T));
                xmlSerializer.Serialize(writer, item, emptyNamepsaces);
            }

            return sb.ToString();
        }

        public static T? Deserialize<T>(string? serializedObject)
        {
            // Null, empty or whitespace-only text yields default(T), e.g. null for reference
            // types, instead of a parse error.
            if (string.IsNullOrWhiteSpace(serializedObject))
            {
                return default(T);
            }

            using var reader = new StringReader(serializedObject);
            var xmlSerializer = new XmlSerializer(typeof(T));
            var deserializedObject = (T)xmlSerializer.Deserialize(reader);

            return deserializedObject;
        }

        public static T? Clone<T>(T obj)
        {
            // A null input is returned as is; anything else is copied through serialization.
            if (obj != null)
            {
                string serializedObject = Serialize(obj);
                return Deserialize<T>(serializedObject);
            }

            return obj;
        }
    }
}
