namespace Galmeria.RemoteAssistance.CloudSessionInterface
{
    using System.Threading.Tasks;

    /// <summary>Who joins a remote-assistance session: the fitter's side (HCP) or the hearing-aid user's app (HAL).</summary>
    public enum Participant
    {
        HCP,
        HAL
    }

    /// <summary>
    /// The connection of one participant to a remote-assistance session in the cloud: connect
    /// (with the versions and channels this side supports) and disconnect; the outcome of
    /// connecting, later connection changes and the negotiated versions arrive through the
    /// callbacks.
    /// </summary>
    public interface IRemoteAssistanceCloudSession
    {
        Task<RemoteAssistanceConnectInfo> ConnectAsync(string remoteAssistanceId, Participant participant, IRemoteAssistanceCloudSessionCallbacks callbacks, SupportedVersionsAndChannels supportedVersionsAndChannels, string installationId, string userName = null, string userPassword = null);

        Task DisconnectAsync(string remoteAssistanceId);
    }

    public interface IRemoteAssistanceCloudSessionCallbacks
    {
        void ConnectCompleted(string remoteAssistanceId, RemoteAssistanceConnectInfo connectCompleteInfo);

        void ConnectionStateChanged(string remoteAssistanceId, RemoteAssistanceConnectionInfo connectionState);

        void NegotiatedVersionChanged(string remoteAssistanceId, RemoteAssistanceNegotiatedVersion negotiatedVersion);

        void MessageSendRespondedWithError(string remoteAssistanceId, SendMessageResponseErrorType errorType);
    }

    /// <summary>Session data the cloud hands out per session, such as the video call's credentials.</summary>
    public interface IRemoteAssistanceCloudConfiguration
    {
        Task<VideoCallData> GetVideoCallDataAsync(string remoteAssistanceId);
    }

    public class VideoCallData
    {
        public string SessionId { get; set; }

        public string ApiKey { get; set; }

        public string ConnectionToken { get; set; }
    }
}
