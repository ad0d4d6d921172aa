/*
 * A connection event recording the business-logic and HAL versions agreed for a session; both are
 * stored as passed and compared in Equals.
 */
namespace Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Contracts.ConnectionEvents;

using Syrora.OneApp.Lib.Hal.RemoteAssistance.Contracts.RemoteVisit;

public sealed class VersionNegotiated : CloudConnectionEventData, IEquatable<CloudConnectionEventData>
{
    public VersionNegotiated(RemoteSessionId remoteSessionId, Version negotiatedVersionBlVersion, Version negotiatedVersionHalVersion) : base(remoteSessionId)
    {
        BusinessLogicVersion = negotiatedVersionBlVersion;
        HalVersion = negotiatedVersionHalVersion;
    }

    public Version BusinessLogicVersion { get; }
    public Version HalVersion { get; }

    public bool Equals(CloudConnectionEventData? other) 
        => other is VersionNegotiated versionNegotiated
           && versionNegotiated.HalVersion == HalVersion
           && versionNegotiated.BusinessLogicVersion == BusinessLogicVersion
           && ReferenceEquals(versionNegotiated.RemoteSessionId, RemoteSessionId);
}
