/*
 * Declares an asynchronous fetch of credentials for a remote audio-video session.
 */
using System.Threading.Tasks;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.RemoteVisit.Vonage;

public interface IRemoteServiceAudioVideoClient
{
    Task<VonageCredentials> GetRemoteSessionCredentials();
}
