namespace Phoenix.Serialize
{
    /// <summary>
    /// How <see cref="Serialization"/> reads and writes: with the XmlSerializer (so XmlElement and
    /// XmlAttribute mappings count) instead of the DataContractSerializer, and indented output.
    /// </summary>
    public class SerializationOptions
    {
        public bool UseXmlSerializer { get; set; }

        public bool Beautify { get; set; }
    }
}
