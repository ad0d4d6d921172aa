/*
 * A connection event reporting a version mismatch for a session, with a flag telling whether the
 * Hcp side has the greater version.
 */
namespace Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Contracts.ConnectionEvents;

using Syrora.OneApp.Lib.Hal.RemoteAssistance.Contracts.RemoteVisit;

public sealed class VersionMismatch : CloudConnectionEventData, IEquatable<CloudConnectionEventData>
{
    public bool HcpHasGreaterVersion { get; }
    public VersionMismatch(RemoteSessionId remoteSessionId, bool hcpHasGreaterVersion) : base(remoteSessionId)
    {
        HcpHasGreaterVersion = hcpHasGreaterVersion;
    }
    public bool Equals(CloudConnectionEventData? other)
    {
        // Two instances are equal only when the session ids are the same object, not merely equal
        // values, and the flags match; a null argument fails the type test and returns false.
        return other is VersionMismatch eventData &&
               ReferenceEquals(eventData.RemoteSessionId, RemoteSessionId) &&
               eventData.HcpHasGreaterVersion == HcpHasGreaterVersion;
    }
}
