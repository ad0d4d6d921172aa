/*
 * Reads the active Auracast source from each activated hearing instrument and returns both sides'
 * results decoded. ExecuteAsync hands DispatchData to the session's parallel helper for the
 * "Auracast" service, and each call yields a side paired with the raw bytes. DispatchData sends a
 * request only for an AuracastServiceV1V0. GetActiveAuracast sends one GetActiveSource operation
 * to the instrument's port and reads the RequestedSource output. The right and left byte arrays
 * are then decoded through the LTV encoding.
 */
using System.Reactive;
using Syrora.MpHal.MfDServiceManager;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Auracast;
using Syrora.OneApp.Lib.Hal.Session.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Auracast.Ltv;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Infrastructure;
using Syrora.OneApp.Lib.InternalFramework;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Auracast.Infrastructure.Commands;

public sealed class GetActiveAuracastSourceCommand(IMfDServiceManager serviceManager,
    ILtvEncoding ltvEncoding,
    IAppLogger<IGetActiveAuracastSourceCommand> logger) : IGetActiveAuracastSourceCommand
{
    private readonly IMfDServiceManager _mfdServiceManager = serviceManager;
    private readonly ILtvEncoding _ltvEncoding = ltvEncoding;
    private readonly IAppLogger<IGetActiveAuracastSourceCommand> _logger = logger;

    public CommandPriority Priority => CommandPriority.Standard;

    public async Task<HiData<AuracastSource>> ExecuteAsync(ISessionState currentSessionState, Unit unit, CancellationToken token)
    {
        // Each callback result is a (Side, bytes) tuple, and the two sides are picked out of this
        // collection by their side value.
        var activeSourcesEnumerable = await currentSessionState.ExecuteParallelOnActivatedUtlAsync("Auracast", DispatchData);
        byte[] activeSource = activeSourcesEnumerable.FirstOrDefault(x => x.Item1 == Side.Right).Item2;
        byte[] activeSourceSecondary = activeSourcesEnumerable.FirstOrDefault(x => x.Item1 == Side.Left).Item2;

        // Both sides are decoded separately so that each side keeps its own source.
        var data = _ltvEncoding.Decode(activeSource);
        var dataSecondary = _ltvEncoding.Decode(activeSourceSecondary);

        // The left side's result is passed first and the right side's result second.
        return new HiData<AuracastSource>(dataSecondary, data);
    }

    /// <summary>
    /// An instrument whose Auracast service is not version V1V0 is not contacted and reports an
    /// empty array for its side.
    /// </summary>
    private async Task<(Side, byte[])> DispatchData(string sessionId, IHearingInstrument hi, UtlService service) =>
        service is not AuracastServiceV1V0 auracastServiceV1V0 ? (hi.Side, []) :
        await GetActiveAuracast(sessionId, hi, auracastServiceV1V0);

    private async Task<(Side, byte[])> GetActiveAuracast(string sessionId, IHearingInstrument hi,
        AuracastServiceV1V0 service)
    {
        try
        {
            // The operation takes no input parameters, so it is added with an empty dictionary.
            var operationDeclaration = _mfdServiceManager.GetOperationDeclaration(service.GetActiveSource, sessionId, hi.Port);

            var packageBuilder = _mfdServiceManager.CreateServiceOperationPackageBuilder(sessionId, hi.Port)
                .AddOperation(operationDeclaration, new Dictionary<string, object>(), out var requestedSourceOperation);

            await _mfdServiceManager.ExecuteAsync(sessionId, hi.Port, packageBuilder.Build());

            // If the output value is null or is not a byte array, an empty array is returned for
            // this side.
            byte[] activeSource = requestedSourceOperation.Output[service.RequestedSource] as byte[] ?? [];

            return (hi.Side, activeSource);
        }
        catch (Exception ex)
        {
            _logger.Error(ex, "Error occured while trying to get active auracast.");
            // The exception is logged and then rethrown, so the parallel call and ExecuteAsync
            // still fail.
            throw;
        }
    }
}
