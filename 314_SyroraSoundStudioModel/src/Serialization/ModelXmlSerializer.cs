namespace Syrora.SoundStudio.Model.Serialization
{
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using System.Text;
    using System.Xml;
    using System.Xml.Serialization;

    /// <summary>
    /// Serializers for SoundStudio model types.
    /// </summary>
    public static class ModelXmlSerializer
    {
        /// <summary>
        /// Clones the specified content package.
        /// </summary>
        /// <typeparam name="T">The content package type.</typeparam>
        /// <param name="model">The content package to clone.</param>
        /// <returns>The cloned content package.</returns>
        public static T Clone<T>(T model)
        {
            // Cloning is a full XML round trip, so any member that is not serialized is lost in
            // the copy.
            using (var stream = new MemoryStream())
            {
                // Serialize disposes only its XmlWriter, so the stream stays open and can be read
                // again.
                Serialize(model, stream);
                // Rewinds to the start; without this the reader would find no data after the
                // write.
                stream.Position = 0;
                return Deserialize<T>(stream);
            }
        }

        /// <summary>
        /// Deserializes the specified serialized content package.
        /// </summary>
        /// <typeparam name="T">The type to deserialize.</typeparam>
        /// <param name="stream">The stream to read.</param>
        /// <returns>The deserialized model.</returns>
        public static T Deserialize<T>(Stream stream)
        {
            // Disposing the reader here leaves the caller's stream open, since XmlReader does not
            // close a stream it was given.
            using (var xr = XmlReader.Create(stream))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(xr);
            }
        }

        /// <summary>
        /// Deserializes the content package from the specified serialized content package.
        /// </summary>
        /// <typeparam name="T">The type to deserialize.</typeparam>
        /// <param name="reader">The <see cref="XmlReader"/> to read.</param>
        public static T Deserialize<T>(XmlReader reader)
        {
            // The reader belongs to the caller and is not disposed here.
            return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
        }

        /// <summary>
        /// Deserializes the specified serialized content package.
        /// </summary>
        /// <typeparam name="T">The type to deserialize.</typeparam>
        /// <param name="data">The string to read.</param>
        /// <returns>The deserialized model.</returns>
        [SuppressMessage("Microsoft.Usage", "CA2202:Do not dispose objects multiple times", Justification = "This is a false positive - XmlReader does not own the StringReader in this case.")]
        public static T DeserializeFromString<T>(string data)
        {
            // Both readers are disposed when the call returns; malformed XML throws
            // InvalidOperationException from XmlSerializer.
            using (var stringReader = new StringReader(data))
            {
                using (var xt = XmlReader.Create(stringReader))
                {
                    return (T)new XmlSerializer(typeof(T)).Deserialize(xt);
                }
            }
        }

        /// <summary>
        /// Serializes the specified content package.
        /// </summary>
        /// <typeparam name="T">The content package type.</typeparam>
        /// <param name="model">The model to serialize.</param>
        /// <param name="stream">The stream.</param>
        public static void Serialize<T>(T model, Stream stream)
        {
            // Disposing the writer flushes the buffered XML into the stream, so the data is
            // complete only once this block ends.
            using (var xw = XmlWriter.Create(stream, new XmlWriterSettings { Indent = true, IndentChars = "  ", Encoding = Encoding.UTF8 }))
            {
                // The shared overload adds the namespace prefixes, so stream and string output
                // look the same.
                Serialize(model, xw);
            }
        }

        /// <summary>
        /// Serializes the specified content package.
        /// </summary>
        /// <typeparam name="T">The model type.</typeparam>
        /// <param name="model">The model to serialize.</param>
        /// <param name="writer">The <see cref="XmlWriter"/> to use.</param>
        public static void Serialize<T>(T model, XmlWriter writer)
        {
            // Core types are mapped to the default namespace and resources to the "res" prefix;
            // without this the serializer adds its default xsi and xsd declarations.
            var ns = new XmlSerializerNamespaces();
            ns.Add(string.Empty, Models.Ns);
            ns.Add("res", Models.ResourcesNs);

            // A new XmlSerializer is built on every call; for a single type argument the framework
            // caches the generated assembly.
            new XmlSerializer(typeof(T)).Serialize(writer, model, ns);
        }

        /// <summary>
        /// Serializes the specified content package to a string.
        /// </summary>
        /// <typeparam name="T">The type of the content package.</typeparam>
        /// <param name="model">The content package to serialize.</param>
        /// <returns>The serialized content package.</returns>
        public static string SerializeToString<T>(T model)
        {
            // With a StringBuilder target the declaration states UTF-16, whatever Encoding is set
            // to.
            var builder = new StringBuilder();

            // The writer must be disposed before reading the builder, or buffered output would be
            // missing.
            using (var xw = XmlWriter.Create(builder, new XmlWriterSettings { Indent = true, IndentChars = "  ", Encoding = Encoding.UTF8 }))
            {
                Serialize(model, xw);
            }

            return builder.ToString();
        }
    }
}
