/*
 * Maps a remote session identifier to a configuration string for that session.
 */
namespace Syrora.OneApp.Lib.Hal.RemoteAssistance.Contracts.RemoteVisit;

public interface IRemoteHalSessionConfiguration
{
    string RemoteSessionConfiguration(RemoteSessionId remoteSessionId);
}
