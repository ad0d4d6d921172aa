/*
 * Reads the current streaming quality from each activated hearing instrument over the hi_state
 * service and returns it as a left/right pair. ExecuteAsync asks the session state to run
 * DispatchData for every activated instrument in parallel. DispatchData picks the operation and
 * parameter keys for the service version, and GetInstrumentData sends a one-operation package
 * through the service manager and parses its output. Sides that cannot be read come back as null
 * rather than None.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Syrora.MpHal.MfDServiceManager;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Streaming.Quality;
using Syrora.OneApp.Lib.Hal.Session.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Infrastructure;
using Syrora.OneApp.Lib.InternalFramework;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Streaming.Quality;

public sealed class GetStreamingQualityUtlCommand : IGetStreamingQualityCommand
{
    private readonly IMfDServiceManager _serviceManager;

    private readonly IAppLogger<GetStreamingQualityUtlCommand> _logger;

    public GetStreamingQualityUtlCommand(IMfDServiceManager serviceManager,
        IAppLogger<GetStreamingQualityUtlCommand> logger)
    {
        _serviceManager = serviceManager;
        _logger = logger;
    }

    public CommandPriority Priority => CommandPriority.Standard;

    public bool CanBeBundled => true;

    public async Task<HiData<StreamingQuality?>> ExecuteAsync(ISessionState currentSessionState,
        System.Reactive.Unit parameter,
        CancellationToken token)
    {
        (Side Side, StreamingQuality? Value)[] result = await currentSessionState.ExecuteParallelOnActivatedUtlAsync(
            "hi_state",
            DispatchData);

        // A side missing from the results yields the default tuple, so its value is null;
        // SingleOrDefault throws if the same side appears twice.
        StreamingQuality? left = result.SingleOrDefault(tuple => tuple.Side == Side.Left).Value;
        StreamingQuality? right = result.SingleOrDefault(tuple => tuple.Side == Side.Right).Value;

        return new HiData<StreamingQuality?>(left, right);
    }

    private Task<(Side Side, StreamingQuality? Value)> DispatchData(string sessionId, IHearingInstrument hi,
        UtlService service)
    {
        // Only the two listed hi_state service types are queried; any other service returns null
        // for that side without contacting the instrument.
        switch (service)
        {
            case HiStateServiceV1V1 hiState:
                return GetInstrumentData(sessionId, hi, hiState.GetStreamingQuality, hiState.StreamingQuality);
            case HiStateServiceV2V0 hiState:
                return GetInstrumentData(sessionId, hi, hiState.GetStreamingQuality, hiState.StreamingQuality);
            default:
                return Task.FromResult<(Side Side, StreamingQuality? Value)>((hi.Side, null));
        }
    }

    private async Task<(Side Side, StreamingQuality? Value)> GetInstrumentData(string sessionId, IHearingInstrument hi,
        string operationKey, string parameterKey)
    {
        _logger.LogOperationStarted("Get streaming quality from his");

        IMfDOperationDeclaration operationDeclaration =
            _serviceManager.GetOperationDeclaration(operationKey, sessionId, hi.Port);

        IMfDServiceOperationPackageBuilder builder = _serviceManager.CreateServiceOperationPackageBuilder(sessionId, hi.Port);

        // The operation takes no inputs, so an empty dictionary is passed; the out parameter keeps
        // a handle whose Output is read after execution.
        builder.AddOperation(operationDeclaration, new System.Collections.Generic.Dictionary<string, object>(),
            out IMfDServiceOperation streamingQualityOperation);

        await _serviceManager.ExecuteAsync(sessionId, hi.Port, builder.Build());

        // An output value that is not a string becomes null, which Enum.TryParse rejects, so the
        // read ends in the failure branch.
        string? result = streamingQualityOperation.Output[parameterKey] as string;

        // Parsing is by member name and is case-sensitive; a numeric string such as "7" also
        // parses even if it matches no member, and MapToStreamingQuality then turns it into None.
        if (Enum.TryParse(result, out UtlStreamingQuality quality))
        {
            _logger.LogOperationSucceeded($"Streaming quality read from {hi.Side} with result {quality}");
            return (hi.Side, quality.MapToStreamingQuality());
        }

        _logger.LogOperationFailed($"Streaming quality read failed for {hi.Side}");
        return (hi.Side, null);
    }
}
