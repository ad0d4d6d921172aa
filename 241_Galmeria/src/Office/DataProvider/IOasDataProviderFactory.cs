/*
 * Factory for the provider's concrete objects: office system, data items, users, audiograms,
 * instrument and device summaries and FastView data, plus string conversion of client, user,
 * session, data item and audiogram ids. Initialize takes the application's major and minor
 * version.
 */
namespace Galmeria.Office.DataProvider
{
    public interface IOasDataProviderFactory
    {
        IOfficeSystem CreateOfficeSystem();

        IDataProviderItem CreateDataItem(DataItemId dataItemId, string data, int dataFormatVersion, string description);
        IUser CreateUser(string name, string data, int moduleId);

        void Initialize(int majorAppVersion, int minorAppVersion);

        IAudiogramData CreateAudiogramData();
        ConnectionKey CreateConnectionKey(string connectionKey);
        IInstrumentSummary CreateInstrumentSummary();
        IInstrumentSummary CreateInstrumentSummary(string name, string serialNumber);
        IExternalDeviceSummary CreateExternalDeviceSummary();
        IExternalDeviceSummary CreateExternalDeviceSummary(string name, string serialNumber);
        /// <summary>
        /// Takes an existing item plus new data and description instead of every field.
        /// </summary>
        IDataProviderItem CreateDataItemWithNewData(IDataProviderItem dataItem, string data, string description);
        string SerializeClientId(IClientId clientId);
        IUserId DeserializeUserId(string userId);
        string SerializeUserId(IUserId userId);
        IClientId DeserializeClientId(string clientId);
        string SerializeSessionId(ISessionId sessionId);
        ISessionId DeserializeSessionId(string xmlSessionId);
        /// <summary>
        /// Data item and audiogram ids deserialize to a plain int, while their Serialize methods
        /// take the whole object rather than an id.
        /// </summary>
        int DeserializeDataItemId(string dataItemId);
        string SerializeDataItemId(IDataProviderItem dataItem);
        int DeserializeAudiogramDataId(string audiogramDataId);
        string SerializeAudiogramDataId(IAudiogramData audiogramData);
        IAudiogram CreateAudiogram();
        IAudiograms CreateAudiograms();

        IOasFastViewData CreateFastViewData(byte[] data, OasFastViewFormat format);
    }
}
