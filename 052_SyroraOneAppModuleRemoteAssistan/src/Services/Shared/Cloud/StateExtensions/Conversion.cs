/*
 * Turns the cloud library's connect results, status updates, version negotiation results and send
 * errors into CloudConnectionEventData events. Each event gets a new RemoteSessionId built from
 * the given session string. HubConnectionManager.Connect uses the connect-result overload. The
 * methods keep no state and only construct new objects.
 */
using Syrora.OneApp.Lib.Hal.RemoteAssistance.Contracts.RemoteVisit;
using Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Contracts.ConnectionEvents;
using JetBrains.Annotations;
using Galmeria.RemoteAssistance.CloudSessionInterface;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.StateExtensions;

public static class Conversion
{
    [Pure]
    public static CloudConnectionEventData ToModel(this RemoteAssistanceConnectInfo connectInfo, string sessionId)
    {
        // Any error other than None wins, so a result with an error and no additional data becomes
        // a ConnectionError with an empty detail.
        if (connectInfo.Error != RemoteAssistanceConnectError.None)
        {
            return new ConnectionError(new RemoteSessionId(sessionId), connectInfo.Error, connectInfo.AdditionalDataError);
        }

        return new ConnectionSuccessful(new RemoteSessionId(sessionId));
    }

    [Pure]
    public static CloudConnectionEventData ToModel(this RemoteAssistanceConnectionInfo connectionInfo, string sessionId) =>
        new ConnectionChanged(new RemoteSessionId(sessionId), connectionInfo.Status);

    /// <summary>
    /// Property patterns need a non-null object, so a null negotiatedVersion skips the first three
    /// arms and falls to the discard arm, which produces NegotiationFailed.
    /// </summary>
    [Pure]
    public static CloudConnectionEventData ToModel(this RemoteAssistanceNegotiatedVersion negotiatedVersion, string sessionId)
    {
        // The VersionMismatch action produces a VersionMismatch event; the NegotiationFailed action
        // and any unlisted action produce NegotiationFailed. A null SupportedVersions counts as
        // the HCP not having greater versions.
        return negotiatedVersion switch
        {
            { Action: VersionNegotiationAction.NegotiationSuccessful } =>
                new VersionNegotiated(new RemoteSessionId(sessionId), negotiatedVersion.BLVersion, negotiatedVersion.HALVersion),
            { Action: VersionNegotiationAction.VersionMismatch } =>
                new VersionMismatch(new RemoteSessionId(sessionId), negotiatedVersion.SupportedVersions?.HcpHasGreaterVersions == true),
            { Action : VersionNegotiationAction.NegotiationFailed } =>
                new NegotiationFailed(new RemoteSessionId(sessionId)),
            _ =>
                new NegotiationFailed(new RemoteSessionId(sessionId))
        };
    }

    /// <summary>
    /// Wraps whatever error value it receives, without checking it.
    /// </summary>
    [Pure]
    public static CloudConnectionEventData ToModel(this SendMessageResponseErrorType errorType, string sessionId)
        => new MessageDeliveryFailed(new RemoteSessionId(sessionId), errorType);
}
