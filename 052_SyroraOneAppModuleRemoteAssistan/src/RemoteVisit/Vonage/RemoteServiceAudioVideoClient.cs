/*
 * Fetches video call credentials for the logged-in user from the remote assistance cloud
 * configuration. The user's email is passed along, or null when no user is logged in, and the
 * returned session id, API key and connection token are packed into VonageCredentials, with the
 * connection token stored as UserToken. Exceptions from either call propagate to the caller.
 */
using System.Threading.Tasks;
using Syrora.OneApp.Lib.User.Contracts.Authentication.Token;
using Galmeria.RemoteAssistance.CloudSessionInterface;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.RemoteVisit.Vonage;

public class RemoteServiceAudioVideoClient : IRemoteServiceAudioVideoClient
{
    private readonly IRemoteAssistanceCloudConfiguration _remoteAssistanceCloudConfiguration;
    private readonly ITokenProvider _tokenProvider;

    public RemoteServiceAudioVideoClient(IRemoteAssistanceCloudConfiguration remoteAssistanceCloudConfiguration,
        ITokenProvider tokenProvider)
    {
        _remoteAssistanceCloudConfiguration = remoteAssistanceCloudConfiguration;
        _tokenProvider = tokenProvider;
    }

    public async Task<VonageCredentials> GetRemoteSessionCredentials()
    {
        var loggedUser = await _tokenProvider.GetLoggedUserAsync();
        var videoCallData = await _remoteAssistanceCloudConfiguration.GetVideoCallDataAsync(loggedUser?.Email);

        return new VonageCredentials(videoCallData.SessionId, videoCallData.ApiKey, videoCallData.ConnectionToken);
    }
}
