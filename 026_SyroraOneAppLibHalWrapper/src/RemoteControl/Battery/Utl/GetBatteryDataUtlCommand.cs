/*
 * Reads battery data from the hearing instruments over their "battery" service and returns it as
 * left and right raw data. ExecuteAsync passes DispatchData to the session state's
 * ExecuteParallelOnActivatedUtlAsync, which gives back a collection of per-instrument results. For
 * each instrument, DispatchData picks a reader by service version, GetInstrumentData builds and
 * runs a one-operation package for the service's GetInfoFast call, and the reader maps the
 * operation output into a BatteryData record. A failure there is logged and becomes null, so that
 * side ends up empty.
 */
using Syrora.MpHal.MfDServiceManager;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Battery;
using Syrora.OneApp.Lib.Hal.Session.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Infrastructure;
using Syrora.OneApp.Lib.InternalFramework;
using System.Reactive;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Battery.Utl;

public sealed class GetBatteryDataUtlCommand(IMfDServiceManager mfdServiceManager, IAppLogger<GetBatteryDataUtlCommand> logger)
    : IGetBatteryDataCommand
{
    private readonly IMfDServiceManager _mfdServiceManager = mfdServiceManager;
    private readonly IAppLogger<GetBatteryDataUtlCommand> _logger = logger;
    public CommandPriority Priority => CommandPriority.Standard;
    public bool CanBeBundled => true;

    public async Task<HiData<BatteryRawData>> ExecuteAsync(
        ISessionState currentSessionState,
        Unit parameter,
        CancellationToken token)
    {
        var tuples = await currentSessionState.ExecuteParallelOnActivatedUtlAsync(
            "battery",
            DispatchData);

        // The null-conditional check skips null results, and a side with no matching result stays
        // null; SingleOrDefault throws if two results report the same side.
        var left = tuples.SingleOrDefault(tuple => tuple?.Side == Side.Left)?.Project();
        var right = tuples.SingleOrDefault(tuple => tuple?.Side == Side.Right)?.Project();

        return new(left, right);
    }

    private sealed record BatteryData(Side Side, int? Level, int? RemainingCharge, int? CurrentDraw, bool? BatteryLow, bool? IsDischarging, bool? ChargingDone)
    {
        /// <summary>
        /// A missing level becomes 0. The fifth argument is IsDischarging negated, so false gives
        /// true and null stays null.
        /// </summary>
        public BatteryRawData Project() => new(Level.GetValueOrDefault(), RemainingCharge, CurrentDraw, BatteryLow, !IsDischarging, ChargingDone);
    };

    /// <summary>
    /// Unrecognised service types return null instead of throwing, and ExecuteAsync drops that null
    /// in its side lookup.
    /// </summary>
    private async Task<BatteryData?> DispatchData(string sessionId, IHearingInstrument hi, UtlService service) =>
        service switch
        {
            BatteryServiceV2V0 serviceV2V0 => await GetInstrumentData(sessionId, hi, serviceV2V0, ReadOutputV2V0),
            BatteryServiceV1V0 serviceV1V0 => await GetInstrumentData(sessionId, hi, serviceV1V0, ReadOutputV1V0),
            _ => null
        };

    private async Task<BatteryData?> GetInstrumentData(
        string sessionId,
        IHearingInstrument hi,
        BatteryService service,
        Func<BatteryService, IHearingInstrument, IMfDServiceOperation, BatteryData?> outputReader)
    {
        try
        {
            var operationDeclaration = _mfdServiceManager.GetOperationDeclaration(service.GetInfoFast, sessionId, hi.Port);
            var operationPackageBuilder = _mfdServiceManager.CreateServiceOperationPackageBuilder(sessionId, hi.Port);

            // The empty argument list calls GetInfoFast with no inputs; the out operation is the
            // handle the reader inspects once the package has been executed below.
            operationPackageBuilder.AddOperation(operationDeclaration, [], out var infoServiceOperation);

            var batteryOperationPackage = operationPackageBuilder.Build();

            await _mfdServiceManager.ExecuteAsync(sessionId, hi.Port, batteryOperationPackage);

            return outputReader(service, hi, infoServiceOperation);
        }
        catch (Exception ex)
        {
            // The exception becomes a null result for this instrument only, and ExecuteAsync then
            // leaves that side empty.
            _logger.Error(ex, "Error occured while trying to read battery data.");

            return null;
        }
    }

    /// <summary>
    /// Version 1.0 output has no charging-done key, so that field is null; a value of a different
    /// type also becomes null through the as casts.
    /// </summary>
    private static BatteryData? ReadOutputV1V0(BatteryService serviceV1V0, IHearingInstrument hi, IMfDServiceOperation infoServiceOperation) =>
        new(
            hi.Side,
            infoServiceOperation.Output[serviceV1V0.LevelKey] as int?,
            infoServiceOperation.Output[serviceV1V0.RemainingCharge] as int?,
            infoServiceOperation.Output[serviceV1V0.FastAvgCurrentDraw] as int?,
            infoServiceOperation.Output[serviceV1V0.BatteryLow] as bool?,
            infoServiceOperation.Output[serviceV1V0.IsDischarging] as bool?,
            null);

    private static BatteryData? ReadOutputV2V0(BatteryService service, IHearingInstrument hi, IMfDServiceOperation infoServiceOperation)
    {
        // DispatchData pairs this reader only with BatteryServiceV2V0 instances, so the cast
        // matches; the V2 type supplies the ChargingDone key.
        var serviceV2 = (BatteryServiceV2V0)service;

        return new(
            hi.Side,
            infoServiceOperation.Output[serviceV2.LevelKey] as int?,
            infoServiceOperation.Output[serviceV2.RemainingCharge] as int?,
            infoServiceOperation.Output[serviceV2.FastAvgCurrentDraw] as int?,
            infoServiceOperation.Output[serviceV2.BatteryLow] as bool?,
            infoServiceOperation.Output[serviceV2.IsDischarging] as bool?,
            infoServiceOperation.Output[serviceV2.ChargingDone] as bool?);
    }
}
