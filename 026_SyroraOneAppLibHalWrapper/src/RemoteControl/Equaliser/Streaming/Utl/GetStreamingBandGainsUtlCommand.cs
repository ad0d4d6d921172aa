/*
 * Reads the streaming band gains from each activated instrument that offers the "equalizer"
 * service, then reduces the per-side results to one array. Each instrument is queried in parallel.
 * Its raw values are truncated to their low byte and stored as 0–255, and the left side is
 * preferred unless it is all zeros and the right side has non-zero data.
 */
using System.Reactive;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices;
using Syrora.MpHal.MfDServiceManager;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Equaliser;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Infrastructure;
using Syrora.OneApp.Lib.InternalFramework;


namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Equaliser.Streaming.Utl;

public sealed class GetStreamingBandGainsUtlCommand : IGetStreamingBandGainsCommand
{
    private readonly IMfDServiceManager _serviceManager;

    public GetStreamingBandGainsUtlCommand(IMfDServiceManager serviceManager)
    {
        _serviceManager = serviceManager;
    }

    public CommandPriority Priority => CommandPriority.Standard;

    public bool CanBeBundled => true;

    public async Task<int[]> ExecuteAsync(ISessionState currentSessionState, Unit parameter, CancellationToken token)
    {
        var result = await currentSessionState.ExecuteParallelOnActivatedUtlAsync("equalizer", DispatchData);

        // A side with no result gives a default tuple, whose array is null. Two results for the
        // same side would make SingleOrDefault throw.
        var left = result.SingleOrDefault(tuple => tuple.Item1 == Side.Left).Item2;
        var right = result.SingleOrDefault(tuple => tuple.Item1 == Side.Right).Item2;

        var bands = GetNonDefaultBands(left, right);
        
        return bands;
    }

    private async Task<(Side, int[])> DispatchData(string? sessionId, IHearingInstrument hi, UtlService service)
    {
        // Only version 1.0 of the equaliser service is read. Any other service version yields a
        // null array for that side.
        return service switch
        {
            EqualiserServiceV1V0 equaliserService => await GetInstrumentData(sessionId!, hi, equaliserService),
            _ => (hi.Side, null)
        };
    }

    private async Task<(Side, int[]?)> GetInstrumentData(
        string sessionId,
        IHearingInstrument hi,
        EqualiserServiceV1V0 service)
    {
        // Builds a package with the single get operation for this session and port, runs it, and
        // then reads the output captured through outputInfoOperation.
        var operationDeclaration = _serviceManager.GetOperationDeclaration(service.GetStreamingBandGains, sessionId, hi.Port);
        var operationPackageBuilder = _serviceManager.CreateServiceOperationPackageBuilder(sessionId, hi.Port);
        operationPackageBuilder.AddOperation(operationDeclaration, new Dictionary<string, object>(), out var outputInfoOperation);
        var operationPackage = operationPackageBuilder.Build();
        await _serviceManager.ExecuteAsync(sessionId, hi.Port, operationPackage);

        var output = outputInfoOperation.Output;
        // If the level entry is missing or is not a uint array, eight zero gains are used instead.
        var streamingBandGainsBytes = output
            .FirstOrDefault(d => d.Key == service.Level).Value as uint[] ?? new uint[8];

        var streamingBandGains = new int[8];
        for (var i = 0; i < streamingBandGainsBytes.Length; i++)
        {
            // Keeps the low byte of each value as 0–255, for example 0x1FE becomes sbyte -2, which
            // becomes 254.
            streamingBandGains[i] = ((sbyte)streamingBandGainsBytes[i]).ToByte();
        }

        return (hi.Side, streamingBandGains);
    }

    private int[] GetNonDefaultBands(int[]? left, int[]? right)
    {
        // Order of preference: left if any band is non-zero; left if right is missing; right if
        // any band is non-zero; left (all zeros); right if left is missing; otherwise empty. For
        // example, left [0,0,…] and right [0,3,…] give right.
        return (left, right) switch
        {
            ({ } leftBands, _) when AnyBandsNonDefault(leftBands) => leftBands,
            ({ } leftBands, null) => leftBands,
            ({ } leftBands, var rightBands) when AnyBandsNonDefault(rightBands) => rightBands,
            ({ } leftBands, not null) => leftBands,
            (null, { } rightBands) => rightBands,
            (null, null) => []
        };
    }
    
    /// <summary>
    /// Zero is the default gain value, so a side whose bands are all zero counts as carrying no
    /// data.
    /// </summary>
    private bool AnyBandsNonDefault(int[] arr)
    {
        return arr.Any(x => x != 0);
    }
}
