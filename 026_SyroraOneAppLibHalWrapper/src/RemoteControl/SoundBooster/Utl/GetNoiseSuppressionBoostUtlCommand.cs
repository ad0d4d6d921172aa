/*
 * Reads whether the noise-suppression boost is fully on for each activated instrument that exposes
 * the "mcesystemcontrol" UTL service, querying the instruments in parallel. An instrument with a
 * SoundBoosterServiceV1V1 gets one package of three reads, and its side counts as enabled only
 * when all three functions sit at their maximum. Other service versions report null for their
 * side. The per-side results are then gathered into a left/right pair.
 */
using System.Reactive;
using System.Threading.Tasks;
using Syrora.MpHal.MfDServiceManager;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.SoundBooster;
using Syrora.OneApp.Lib.Hal.Session.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Infrastructure;
using Syrora.OneApp.Lib.InternalFramework;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.SoundBooster.Utl;

public sealed class GetNoiseSuppressionBoostUtlCommand : IGetNoiseSuppressionBoostCommand
{
    private IMfDServiceManager _ServiceManager;

    public GetNoiseSuppressionBoostUtlCommand(
        IMfDServiceManager serviceManager)
    {
        _ServiceManager = serviceManager;
    }

    public CommandPriority Priority => CommandPriority.Standard;

    public bool CanBeBundled => true;

    // Boosters for each side should be fetched individually e.g.
    // due to instruments might supporting different settings.
    public async Task<HiData<bool?>> ExecuteAsync(
        ISessionState currentSessionState,
        Unit parameter,
        CancellationToken token)
    {
        (Side, bool?)[] instrumentIsEnabledValue = await currentSessionState
            .ExecuteParallelOnActivatedUtlAsync(
                "mcesystemcontrol",
                DispatchData);

        // A side with no entry gets the default tuple, whose flag is null; SingleOrDefault throws
        // if a side appears twice.
        return new HiData<bool?>(
            instrumentIsEnabledValue
                .SingleOrDefault(tuple => tuple.Item1 == Side.Left).Item2,
            instrumentIsEnabledValue
                .SingleOrDefault(tuple => tuple.Item1 == Side.Right).Item2);
    }

    private async Task<(Side, bool?)> DispatchData(
        string sessionId,
        IHearingInstrument hi,
        UtlService service)
    {
        // Only this service version is understood; any other yields an unknown (null) state for
        // the instrument's side.
        return service switch
        {
            SoundBoosterServiceV1V1 soundBoosterService =>
                await GetInstrumentData(sessionId, hi, soundBoosterService),
            _ => new ValueTuple<Side, bool?>(hi.Side, null)
        };
    }

    private async Task<(Side, bool)> GetInstrumentData(
        string sessionId,
        IHearingInstrument hi,
        SoundBoosterServiceV1V1 service)
    {
        Dictionary<string, bool> states = new ();
        List<IMfDServiceOperation> operations = new ();

        IMfDServiceOperationPackageBuilder operationPackageBuilder = _ServiceManager
            .CreateServiceOperationPackageBuilder(
                sessionId,
                hi.Port);

        // All three reads go into one package, so they are sent to the instrument together.
        foreach (var operationName in new[]
                 {
                     service.GetNoiseReduction,
                     service.GetDirectionality,
                     service.GetTargetLoss,
                 })
        {
            operationPackageBuilder.AddOperation(
                _ServiceManager.GetOperationDeclaration(
                    operationName,
                    sessionId,
                    hi.Port),
                new Dictionary<string, object>(),
                out var operation);

            operations.Add(operation);
        }

        await _ServiceManager.ExecuteAsync(
            sessionId,
            hi.Port,
            operationPackageBuilder.Build());

        foreach (var operation in operations)
        {
            // Each output must carry integer Value and Max fields under a non-empty operation name
            // not seen before; otherwise the whole read fails with InvalidOperationException.
            if (!string.IsNullOrEmpty(operation.Name) &&
                !states.ContainsKey(operation.Name) &&
                operation.Output.TryGetValue(service.Value, out object? valueStr) &&
                int.TryParse(valueStr.ToString(), out int value) &&
                operation.Output.TryGetValue(service.Max, out object? maxStr) &&
                int.TryParse(maxStr.ToString(), out int max))
            {
                // A function counts as boosted when it sits at its maximum: Value 5 with Max 5
                // gives true, and Value 3 with Max 5 gives false.
                states.Add(operation.Name, value == max);
            }
            else
            {
                throw new InvalidOperationException($"Invalid data structure in {operation.Name} output");
            }
        }

        // All three must be at maximum, so results of (true, true, false) yield false for this
        // side.
        return (hi.Side, states.All(x => x.Value));
    }
}
