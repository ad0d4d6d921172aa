/*
 * Writes and reads one RegisterRequest per file as UTF-8 XML, using a single
 * DataContractSerializer built for that type. Serialize and Deserialize each open and close their
 * own file stream.
 */
using System.IO;
using Galmeria.Phoenix.Composition;
using System.Runtime.Serialization;
using System.Xml;
using System.Text;

namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.HIUpgrade.RegisterRequestRetry
{
    [Export(typeof (IRequestSerializer), IsSingleton = true)]
    internal class RequestSerializer : IRequestSerializer
    {
        private DataContractSerializer Serializer { get; }

        public RequestSerializer()
        {
            this.Serializer = new DataContractSerializer(typeof (RegisterRequest));
        }


        public void Serialize(RegisterRequest request, string filePath)
        {
            // FileMode.Create replaces any file already at the path.
            using (Stream stream = new FileStream(filePath, FileMode.Create, FileAccess.Write))
            using (XmlDictionaryWriter xmlWriter = XmlDictionaryWriter.CreateTextWriter(stream, System.Text.Encoding.UTF8))
            {
                // Writes the XML declaration before the serialized object.
                xmlWriter.WriteStartDocument();
                  
                this.Serializer.WriteObject(xmlWriter, request);
            }
        }

        public RegisterRequest Deserialize(string filePath)
        {
            // FileMode.Open throws if the file does not exist. The reader quotas are set to their
            // maximum, which removes the reader's size limits.
            using (Stream stream = new FileStream(filePath, FileMode.Open, FileAccess.ReadWrite))
            using (XmlReader xmlReader = XmlDictionaryReader.CreateTextReader(stream, XmlDictionaryReaderQuotas.Max))
            {
                var deserializeObject = (RegisterRequest)this.Serializer.ReadObject(xmlReader);

                return deserializeObject;
            }
        }
    }
}
