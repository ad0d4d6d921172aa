namespace Galmeria.RemoteAssistance.CloudSessionInterface
{
    /// <summary>
    /// Told when a sign-in finishes, changes the signed-in user or fails.
    /// </summary>
    public interface IRemoteAssistanceCloudSessionLogOnCallbacks
    {
        void LogOnCompleted(RemoteAssistanceConnectInfo connectInfo);
    }
}
