/*
 * Fetches one Auracast source by index from the hearing instrument on a single side and decodes
 * it. ExecuteAsync looks up the side's Auracast service and port. It then calls DispatchData, and
 * GetSourceByIndex sends a GetSource operation with the index under the SourceIdx key. The byte
 * array under RequestedSource is decoded with the LTV encoding.
 */
using Syrora.MpHal.MfDServiceManager;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Auracast;
using Syrora.OneApp.Lib.Hal.Session.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;
using Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Auracast.Ltv;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Infrastructure;
using Syrora.OneApp.Lib.InternalFramework;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Auracast.Infrastructure.Commands;

/// <summary>
/// Selects the side whose instrument is asked and the source index to send under the service's
/// SourceIdx key.
/// </summary>
public sealed record AuracastSourceByIndexCommandParameter(Side Side, int Index);

public sealed class GetAuracastSourceByIndexCommand(IMfDServiceManager serviceManager,
    ILtvEncoding ltvEncoding,
    IAppLogger<GetAuracastSourceByIndexCommand> logger)
    : IGetAuracastSourceByIndexCommand
{
    private readonly IMfDServiceManager _mfdServiceManager = serviceManager;
    private readonly ILtvEncoding _ltvEncoding = ltvEncoding;
    private readonly IAppLogger<GetAuracastSourceByIndexCommand> _logger = logger;

    public CommandPriority Priority => CommandPriority.Standard;

    public async Task<AuracastSource?> ExecuteAsync(ISessionState currentSessionState,
        AuracastSourceByIndexCommandParameter param, CancellationToken token)
    {
        // The service is null when the side's status is not ActivatedStatus, because of the as
        // cast and the null-conditional call.
        var service = (currentSessionState.GetStatusForSide(param.Side) as ActivatedStatus)?.GetService("Auracast");

        // If there is no instrument for the side, or it has no port, the method returns null and
        // sends nothing.
        if (currentSessionState.GetHiBySide(param.Side)?.Port is not { } port)
        {
            return null;
        }

        // A null service, or one that is not an AuracastServiceV1V0, reaches DispatchData and
        // gives an empty array without contacting the device, and that array is still decoded.
        var data = await DispatchData(currentSessionState.SessionId, port, param.Index, service);
        return _ltvEncoding.Decode(data);
    }

    /// <summary>
    /// Only AuracastServiceV1V0 is handled, and any other service, including null, yields an empty
    /// array.
    /// </summary>
    private async Task<byte[]> DispatchData(string sessionId, string port, int index, UtlService service) =>
        service is not AuracastServiceV1V0 auracastServiceV1V0 ? Array.Empty<byte>() :
        await GetSourceByIndex(sessionId, port, index, auracastServiceV1V0);

    private async Task<byte[]> GetSourceByIndex(string sessionId, string port, int index, AuracastServiceV1V0 service)
    {
        try
        {
            // The index is the only operation input, keyed by the service's SourceIdx name.
            var parameters = new Dictionary<string, object>()
            {
                { service.SourceIdx, index }
            };
            var operationDeclaration = _mfdServiceManager.GetOperationDeclaration(service.GetSource, sessionId, port);

            var packageBuilder = _mfdServiceManager.CreateServiceOperationPackageBuilder(sessionId, port);
            packageBuilder.AddOperation(operationDeclaration, parameters, out var requestedSourceOperation);

            await _mfdServiceManager.ExecuteAsync(sessionId, port, packageBuilder.Build());

            // A null or non-byte-array output value becomes an empty array.
            byte[] auracastSource = requestedSourceOperation.Output[service.RequestedSource] as byte[] ?? Array.Empty<byte>();

            return auracastSource;
        }
        catch (Exception ex)
        {
            _logger.Error(ex, "Error occured while trying to get auracast.");
            // The error is logged and then rethrown, so the caller of ExecuteAsync sees the
            // failure.
            throw;
        }
    }
}
