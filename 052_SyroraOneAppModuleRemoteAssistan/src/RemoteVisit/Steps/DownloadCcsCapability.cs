/*
 * Fetches the remote assistance capability once and turns its outcome into an OperationResult
 * stream. Three filters share the one client call, each mapping a single result kind to an error
 * or a success, and their outputs are merged. A retrieved capability first has its cloud URL and
 * geodistribution URI stored in the injected setters. Other result kinds emit nothing, and the
 * stream stops when disposeStream fires.
 */
using System.Reactive;
using System.Reactive.Linq;
using CCSResult = Syrora.OneApp.Lib.Networking.Contracts.CCS.Result;
using Syrora.OneApp.Lib.Networking.Contracts.CCS;
using Syrora.OneApp.Lib.Networking.Contracts.CCS.Model;
using Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using static Syrora.OneApp.Lib.Diagnostics.Contracts.AppLoggerExtensions;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.RemoteVisit.Steps;

internal class DownloadCcsCapability(ICapabilityClient<RemoteAssistanceCapabilityDto> ccsClient,
    IRemoteAssistanceCloudUrlSetter  remoteAssistanceCloudUrlSetter,
    IRemoteAssistanceGeodistributionServiceUriSetter remoteAssistanceGeodistributionServiceUriSetter,
    IAppLogger<DownloadCcsCapability> logger)
    : IDownloadCcsCapability
{
    public IObservable<OperationResult<SessionError, CCSResult.CapabilityRetrieved<RemoteAssistanceCapabilityDto>>>
        CreateObservable(
            IObservable<Unit> disposeStream)
    {
        // Each entry subscribes to the shared stream and keeps only one result type, so a given
        // result produces output from the matching entry alone.
        Func<IObservable<CCSResult.CapabilityResult>,
            IObservable<OperationResult<SessionError, CCSResult.CapabilityRetrieved<RemoteAssistanceCapabilityDto>>>>[]
            switchFunc
                =
            [
                ccs =>
                    ccs.OfType<CCSResult.InternetNotAvailable>().Select(_ => OperationResult<SessionError, CCSResult.CapabilityRetrieved<RemoteAssistanceCapabilityDto>>.Error(
                        SessionError
                            .InternetUnavailable)),
                ccs =>
                    ccs.OfType<CCSResult.ServiceNotAvailable>().Select(_ => OperationResult<SessionError, CCSResult.CapabilityRetrieved<RemoteAssistanceCapabilityDto>>.Error(SessionError.CcsUnavailable)),
                ccs =>
                    ccs.OfType<CCSResult.CapabilityRetrieved<RemoteAssistanceCapabilityDto>>()
                        .Do(cap => { remoteAssistanceCloudUrlSetter.RaCloudUrl = cap.CapabilityDto.CloudUrl; })
                        .Do(cap => {
                            // Both setters are written before Success is emitted, so subscribers
                            // find the URLs already in place; a string the Uri constructor rejects
                            // ends the stream with an error instead.
                            remoteAssistanceGeodistributionServiceUriSetter
                                .GeodistributionServiceUri = new Uri(cap.CapabilityDto.GeodistributionServiceUri); })
                            .Select(OperationResult<SessionError, CCSResult.CapabilityRetrieved<RemoteAssistanceCapabilityDto>>.Success)
            ];

        // AutoConnect waits for one subscriber per entry of switchFunc, so the client is called
        // once and every filter sees the same result; a count that differs from the array size
        // would connect too early or never.
        var ccsStream = Observable.FromAsync(async () =>
            {
                logger.LogOperationStarted();
                var result = await ccsClient.GetCapabilityData();
                logger.LogOperationEnded();
                return result;
            })
            .Publish()
            .AutoConnect(switchFunc.Length)
            .TakeUntil(disposeStream);

        return switchFunc.Select(filter => filter(ccsStream))
            .Merge();
    }
}
