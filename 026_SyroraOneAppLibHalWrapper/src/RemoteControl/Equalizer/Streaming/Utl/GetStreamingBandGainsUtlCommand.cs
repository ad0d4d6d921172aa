/*
 * Reads streaming band gains over the UTL "equalizer" service from each activated instrument in
 * parallel and returns one array. Each instrument is handled by a service-operation package:
 * declare the get operation, build, execute, then read the output keyed by the service's Level.
 * Instruments whose service is not EqualiserServiceV1V0 contribute null data. Left and right
 * results are then reduced to one array, preferring non-zero gains.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Threading;
using System.Threading.Tasks;
using Syrora.MpHal.MfDServiceManager;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Infrastructure;
using Syrora.OneApp.Lib.InternalFramework;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Equalizer.Streaming.Utl;

public sealed class GetStreamingBandGainsUtlCommand : IGetStreamingBandGainsCommand
{
    private readonly IMfDServiceManager serviceManager;

    public GetStreamingBandGainsUtlCommand(IMfDServiceManager serviceManager)
    {
        this.serviceManager = serviceManager;
    }

    public CommandPriority Priority => CommandPriority.Standard;
    public bool CanBeBundled                => true;

    /// <summary>
    /// At most one result per side is expected, since SingleOrDefault throws on duplicates. A
    /// missing side yields the default tuple, whose data is null.
    /// </summary>
    public async Task<int[]> ExecuteAsync(ISessionState currentSessionState, Unit parameter, CancellationToken token)
    {
        var result = await currentSessionState.ExecuteParallelOnActivatedUtlAsync("equalizer", DispatchData);

        var leftData = result.SingleOrDefault(tuple => tuple.side == Side.Left).data;
        var rightData = result.SingleOrDefault(tuple => tuple.side == Side.Right).data;

        return GetNonDefaultBands(leftData, rightData);
    }

    /// <summary>
    /// Tags each result with its side so the caller can tell left from right. An unsupported
    /// service version gives null data instead of failing.
    /// </summary>
    private async Task<(Side side, int[]? data)> DispatchData(string sessionId, IHearingInstrument hi, UtlService service)
    {
        if (service is EqualiserServiceV1V0 equaliserService)
        {
            return await GetInstrumentData(sessionId, hi, equaliserService);
        }

        return (side: hi.Side, null);
    }

    private async Task<(Side side, int[] bandGains)> GetInstrumentData(string sessionId, IHearingInstrument hi, EqualiserServiceV1V0 service)
    {
        var operationDeclaration = serviceManager.GetOperationDeclaration(service.GetStreamingBandGains, sessionId, hi.Port);
        var builder = serviceManager.CreateServiceOperationPackageBuilder(sessionId, hi.Port);

        // The operation takes no inputs, so an empty parameter map is passed; the out value
        // exposes the output once the package has run.
        builder.AddOperation(operationDeclaration, new Dictionary<string, object>(), out var outputInfoOperation);

        var package = builder.Build();

        await serviceManager.ExecuteAsync(sessionId, hi.Port, package);

        // Falls back to eight zero gains when the Level key is missing or its value is not a uint
        // array.
        var bandGains = outputInfoOperation.Output.FirstOrDefault(d => d.Key == service.Level).Value as uint[] ?? new uint[8];

        // The result always has eight entries; a shorter device array leaves the trailing gains at
        // 0.
        var intBandGains = new int[8];
        for (var i = 0; i < bandGains.Length; i++)
        {
            // Each unsigned value is narrowed to sbyte to recover its signed meaning, so 254
            // becomes -2, and the result then passes through ToByte.
            intBandGains[i] = ((sbyte)bandGains[i]).ToByte();
        }

        return (hi.Side, intBandGains);
    }

    /// <summary>
    /// For example, left all zeros and right [3,0,…] give right. When both are all zeros, left is
    /// returned, and when both are null the result is an empty array.
    /// </summary>
    private int[] GetNonDefaultBands(int[]? left, int[]? right)
    {
        // Try to prioritise any possible non-default gains
        if (left is not null && AnyBandsNonDefault(left))
            return left;
        if (right is not null && AnyBandsNonDefault(right))
            return right;

        // Otherwise prioritise left
        if (left is not null) return left;
        if (right is not null) return right;

        return [];
    }

    private bool AnyBandsNonDefault(int[] arr)
    {
        return arr.Any(x => x != 0);
    }
}
