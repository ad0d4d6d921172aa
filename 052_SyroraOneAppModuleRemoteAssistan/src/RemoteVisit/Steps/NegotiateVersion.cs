/*
 * Turns the cloud state tracker's negotiation events into remote-visit step results. A version
 * mismatch or a negotiation failure becomes an error result. A successful negotiation becomes a
 * success result after its HAL version is stored in the negotiated-version setter. The three
 * filtered streams are merged, so each matching tracker event produces one result and events of
 * other types are ignored.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Contracts.ConnectionEvents;
using Syrora.OneApp.Lib.Hal.RemoteAssistance.Contracts.RemoteVisit;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.RemoteVisit.Steps;

internal class NegotiateVersion : INegotiateVersion
{
    private readonly IRemoteAssistanceCloudStateTracker _tracker;
    private readonly IRemoteNegotiatedVersionProviderSetter _negotiatedVersionSetter;

    public NegotiateVersion(IRemoteAssistanceCloudStateTracker tracker, IRemoteNegotiatedVersionProviderSetter negotiatedVersionSetter)
    {
        _tracker = tracker;
        _negotiatedVersionSetter = negotiatedVersionSetter;
    }

    public IObservable<OperationResult<SessionError, VersionNegotiated>> CreateObservable(IObservable<Unit> disposeStream)
    {
        // The mismatch flag picks the error code: true maps to MismatchHcpHasGreaterVersion, false
        // to MismatchEuHasGreaterVersion.
        var versionMismatchAsError = _tracker
            .OfType<VersionMismatch>()
            .Select(mismatch => OperationResult<SessionError, VersionNegotiated>.Error(mismatch.HcpHasGreaterVersion
                ? SessionError.MismatchHcpHasGreaterVersion
                : SessionError.MismatchEuHasGreaterVersion));

        var negotiationFailedAsError = _tracker
            .OfType<NegotiationFailed>()
            .Select(_ => OperationResult<SessionError, VersionNegotiated>.Error(SessionError.NegotiationFailed));

        var negotiationSucceeded = _tracker
            .OfType<VersionNegotiated>()
            .Do(negotiated => _negotiatedVersionSetter.NegotiatedVersion = negotiated.HalVersion)
            .Select(OperationResult<SessionError, VersionNegotiated>.Success);

        return Observable.Merge(negotiationSucceeded, negotiationFailedAsError, versionMismatchAsError);
    }
}
