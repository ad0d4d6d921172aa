using System.Xml;

namespace Galmeria.Office.NhaFileCommon
{
    /// <summary>
    /// Interface for Xml serialization.
    /// </summary>
    public interface INoahFileXmlSerialization
    {
        /// <summary>
        /// Serializes this object into the <see cref="node" />.
        /// </summary>
        /// <param name="xmlDoc">root xml document</param>
        /// <param name="node">Parent node to serialize this object into</param>
        void SerializeInto(XmlDocument xmlDoc, XmlElement node);

        /// <summary>
        /// Deserializes the Xml file.
        /// </summary>
        /// <param name="xmlElement">Xml element which contains serialized sessions</param>
        void Deserialize(XmlElement xmlElement);
    }
}
