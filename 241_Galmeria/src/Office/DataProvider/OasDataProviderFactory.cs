/*
 * The single exported factory through which the business logic gets office systems and office data
 * objects. Each office system receives the full set of imported data accessor factories and picks
 * one of them when it connects. Office ids are turned into text and back. Client, user and session
 * ids become XML written by DataContractSerializer without an XML declaration. Data item and
 * audiogram data ids become invariant-culture integers.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.Serialization;
using System.Xml;
using Galmeria.Office.Standalone;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Office.DataProvider
{
    /// <summary>
    /// Creates the office systems (over the exported data accessor factories) and the office data objects, and turns
    /// office ids into the text the business logic keeps and back.
    /// </summary>
    [Export(typeof(IOasDataProviderFactory), IsSingleton = true)]
    internal sealed class OasDataProviderFactory : IOasDataProviderFactory
    {
        private readonly IEnumerable<IDataAccessorFactory> dataAccessorFactories;

        [ImportingConstructor]
        public OasDataProviderFactory(IEnumerable<IDataAccessorFactory> dataAccessorFactories)
        {
            this.dataAccessorFactories = dataAccessorFactories;
        }

        /// <summary>
        /// Each call returns a new, unconnected office system. Office systems share only the
        /// factory list.
        /// </summary>
        public IOfficeSystem CreateOfficeSystem() => new OfficeSystem(dataAccessorFactories);

        public void Initialize(int majorAppVersion, int minorAppVersion) => ApplicationVersion.Initialize(majorAppVersion, minorAppVersion);

        public IDataProviderItem CreateDataItem(DataItemId dataItemId, string data, int dataFormatVersion, string description)
        {
            return new DataProviderItem { DataId = dataItemId, Data = data, DataFormatVersion = dataFormatVersion, Description = description };
        }

        public IDataProviderItem CreateDataItemWithNewData(IDataProviderItem dataItem, string data, string description)
        {
            // Keeps the id and data format version of the given item and replaces only its data
            // and description.
            return CreateDataItem(dataItem.DataId, data, dataItem.DataFormatVersion, description);
        }

        public IUser CreateUser(string name, string data, int moduleId) => new User(null, name, data, moduleId);

        public IAudiogramData CreateAudiogramData() => new AudiogramData();

        public IAudiogram CreateAudiogram() => new Audiogram();

        public IAudiograms CreateAudiograms() => new Audiograms();

        /// <summary>
        /// Connection keys use the business logic's own deserializer, not the private Deserialize
        /// below.
        /// </summary>
        public ConnectionKey CreateConnectionKey(string connectionKey) => Galmeria.Phoenix.BusinessLogic.Office.Utility.Deserialize<ConnectionKey>(connectionKey);

        public IInstrumentSummary CreateInstrumentSummary() => new InstrumentSummary();

        public IInstrumentSummary CreateInstrumentSummary(string name, string serialNumber) => new InstrumentSummary { Name = name, SerialNumber = serialNumber };

        public IExternalDeviceSummary CreateExternalDeviceSummary() => new ExternalDeviceSummary();

        public IExternalDeviceSummary CreateExternalDeviceSummary(string name, string serialNumber) => new ExternalDeviceSummary { Name = name, SerialNumber = serialNumber };

        public IOasFastViewData CreateFastViewData(byte[] data, OasFastViewFormat format) => new OasFastViewData(data, format);

        /// <summary>
        /// The cast throws InvalidCastException when the id is not this assembly's ClientId.
        /// Serializing user and session ids behaves the same way.
        /// </summary>
        public string SerializeClientId(IClientId clientId) => Serialize((ClientId)clientId);

        public IClientId DeserializeClientId(string clientId) => Deserialize<ClientId>(clientId);

        public string SerializeUserId(IUserId userId) => Serialize((UserId)userId);

        public IUserId DeserializeUserId(string userId) => Deserialize<UserId>(userId);

        public string SerializeSessionId(ISessionId sessionId) => Serialize((SessionId)sessionId);

        public ISessionId DeserializeSessionId(string xmlSessionId) => Deserialize<SessionId>(xmlSessionId);

        public string SerializeDataItemId(IDataProviderItem dataItem) => dataItem.Id.ToString(CultureInfo.InvariantCulture);

        /// <summary>
        /// int.Parse throws on null or non-numeric text. This differs from
        /// DeserializeAudiogramDataId, which maps null to -1.
        /// </summary>
        public int DeserializeDataItemId(string dataItemId) => int.Parse(dataItemId, CultureInfo.InvariantCulture);

        public string SerializeAudiogramDataId(IAudiogramData audiogramData) => audiogramData.Id.ToString(CultureInfo.InvariantCulture);

        /// <summary>
        /// Null gives -1 and "42" gives 42. Any other text that is not an integer throws from
        /// int.Parse.
        /// </summary>
        public int DeserializeAudiogramDataId(string audiogramDataId) => audiogramDataId == null ? -1 : int.Parse(audiogramDataId, CultureInfo.InvariantCulture);

        private static string Serialize<T>(T item)
        {
            using (var writer = new StringWriter(CultureInfo.InvariantCulture))
            {
                // OmitXmlDeclaration leaves only the serialized element in the stored text, with
                // no XML declaration in front of it.
                using (var xmlWriter = XmlWriter.Create(writer, new XmlWriterSettings { OmitXmlDeclaration = true }))
                {
                    new DataContractSerializer(typeof(T)).WriteObject(xmlWriter, item);
                }

                // Disposing the XmlWriter at the end of the inner block flushes its output into
                // the StringWriter. That is why the text is read only after that block.
                return writer.ToString();
            }
        }

        private static T Deserialize<T>(string text)
        {
            // Null, empty or whitespace text yields default(T), which is null for a reference
            // type. A missing stored id therefore comes back as no id instead of throwing.
            if (string.IsNullOrWhiteSpace(text))
            {
                return default(T);
            }

            using (var reader = XmlReader.Create(new StringReader(text)))
            {
                // ReadObject throws on text that is not a matching data contract element, and
                // nothing here catches it.
                return (T)new DataContractSerializer(typeof(T)).ReadObject(reader);
            }
        }
    }
}
