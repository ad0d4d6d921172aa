using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// Dictionary that reads and writes itself as XML: a root element holding one
    /// <c>item</c> element per entry, each with a <c>key</c> and a <c>value</c> element that hold
    /// the key and value as the <see cref="XmlSerializer"/> writes them. Values of types other than
    /// the declared value type need their types among the extra types.
    /// </summary>
    [XmlRoot("dictionary")]
    public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, IXmlSerializable
    {
        private const string ItemElement = "item";
        private const string KeyElement = "key";
        private const string ValueElement = "value";

        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            ReadXml(reader, Type.EmptyTypes);
        }

        public void WriteXml(XmlWriter writer)
        {
            WriteXml(writer, Type.EmptyTypes);
        }

        /// <summary>
        /// Adds the entries read from the reader's current element (or its document element).
        /// </summary>
        public void ReadXml(XmlReader reader, Type[] extraTypes)
        {
            var keySerializer = new XmlSerializer(typeof(TKey), extraTypes);
            var valueSerializer = new XmlSerializer(typeof(TValue), extraTypes);

            if (reader.MoveToContent() != XmlNodeType.Element)
            {
                return;
            }

            bool isEmpty = reader.IsEmptyElement;
            reader.ReadStartElement();
            if (isEmpty)
            {
                return;
            }

            while (reader.MoveToContent() == XmlNodeType.Element)
            {
                if (reader.LocalName != ItemElement)
                {
                    reader.Skip();
                    continue;
                }

                reader.ReadStartElement(ItemElement);

                reader.ReadStartElement(KeyElement);
                var key = (TKey)keySerializer.Deserialize(reader);
                reader.ReadEndElement();

                reader.ReadStartElement(ValueElement);
                var value = (TValue)valueSerializer.Deserialize(reader);
                reader.ReadEndElement();

                this[key] = value;

                reader.ReadEndElement();
            }

            reader.ReadEndElement();
        }

        /// <summary>
        /// Writes the entries inside a root element.
        /// </summary>
        public void WriteXml(XmlWriter writer, Type[] extraTypes)
        {
            var keySerializer = new XmlSerializer(typeof(TKey), extraTypes);
            var valueSerializer = new XmlSerializer(typeof(TValue), extraTypes);
            var namespaces = new XmlSerializerNamespaces();
            namespaces.Add(string.Empty, string.Empty);

            bool writeRoot = writer.WriteState == WriteState.Start;
            if (writeRoot)
            {
                writer.WriteStartElement("dictionary");
            }

            foreach (var entry in this)
            {
                writer.WriteStartElement(ItemElement);

                writer.WriteStartElement(KeyElement);
                keySerializer.Serialize(writer, entry.Key, namespaces);
                writer.WriteEndElement();

                writer.WriteStartElement(ValueElement);
                valueSerializer.Serialize(writer, entry.Value, namespaces);
                writer.WriteEndElement();

                writer.WriteEndElement();
            }

            if (writeRoot)
            {
                writer.WriteEndElement();
            }
        }
    }
}
