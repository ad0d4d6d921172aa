using System;
using System.IO;
using System.Xml;
using System.Runtime.Serialization;

namespace Syrora.MpHal.FittingManager
{
    /// <summary>
    /// Serializes model files to indented XML.
    /// </summary>
    internal static class ModelFileLoader
    {
        /// <summary>
        /// Uses DataContractSerializer, so T must be serializable by data contract rules.
        /// </summary>
        internal static void SerializeObject<T>(T modelFile, Stream stream)
            where T : class
        {
            XmlWriterSettings settings = new ()
            {
                Indent = true,
            };

            using (XmlWriter xmlWriterScheme = XmlWriter.Create(
                stream,
                settings))
            {
                DataContractSerializer serializer = new DataContractSerializer(typeof(T));
                serializer.WriteObject(xmlWriterScheme, modelFile);
                xmlWriterScheme.Flush();
                // Close is redundant with the using block but harmless; the stream itself stays
                // open for the caller.
                xmlWriterScheme.Close();
            }
        }

        /// <summary>
        /// Writes the given object instance to a string.
        /// </summary>
        /// <param name="obj">Object to be serialized.</param>
        /// <returns>The serialized string representation of the object or null.</returns>
        public static string Serialize<T>(T obj)
            where T : class
        {
            using (var stream = new MemoryStream())
            {
                SerializeObject(obj, stream);

                // The reader owns and disposes the stream; the position is reset because writing
                // left it at the end.
                using (var reader = new StreamReader(stream))
                {
                    stream.Position = 0;
                    return reader.ReadToEnd();
                }
            }
        }
    }
}
