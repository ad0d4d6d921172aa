/*
 * Switches the noise-suppression boost on or off on each activated instrument that exposes the
 * "mcesystemcontrol" UTL service, running the instruments in parallel. For a
 * SoundBoosterServiceV1V1 instrument, turning off sends one reset operation. Turning on first
 * reads the maximum of noise reduction, directionality and target loss in one package, then writes
 * each maximum back through the matching set operation in a second package. Having all three at
 * their maximum is exactly what the get command reports as enabled. Instruments with other service
 * versions are left untouched.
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

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.SoundBooster.Utl;

public sealed class SetNoiseSuppressionBoostUtlCommand
    : ISetNoiseSuppressionBoostCommand
{
    private IMfDServiceManager _ServiceManager;

    public SetNoiseSuppressionBoostUtlCommand(
        IMfDServiceManager serviceManager)
    {
        _ServiceManager = serviceManager;
    }

    public CommandPriority Priority => CommandPriority.Standard;

    public async Task<Unit> ExecuteAsync(
        ISessionState currentSessionState,
        bool parameter,
        CancellationToken token)
    {
        // The lambda captures the requested state, since the per-instrument callback only receives
        // the session, the instrument and the service.
        await currentSessionState.ExecuteParallelOnActivatedUtlAsync("mcesystemcontrol", (string session, IHearingInstrument hi, UtlService utlService) => DispatchData(session, hi, parameter, utlService));

        return Unit.Default;
    }

    private Task DispatchData(
        string sessionId,
        IHearingInstrument hi,
        bool parameter,
        UtlService service)
    {
        // Other service versions complete at once without sending anything.
        return service switch
        {
            SoundBoosterServiceV1V1 soundBoosterService => SendOperationsData(
                sessionId,
                hi,
                parameter,
                soundBoosterService),
            _ => Task.CompletedTask
        };
    }

    private Task SendOperationsData(
        string sessionId,
        IHearingInstrument instrument,
        bool parameter,
        SoundBoosterServiceV1V1 service)
    {
        return parameter switch
        {
            false => DisableBooster(sessionId, instrument, service),
            _ => EnableBoosterAsync(sessionId, instrument, service),
        };
    }

    private Task DisableBooster(
        string sessionId,
        IHearingInstrument hearingInstrument,
        SoundBoosterServiceV1V1 service)
    {
        // Reset takes no value; its null entry makes SetNewValues send it with empty parameters.
        Dictionary<string, object?> reset = new ()
        {
            { service.Reset, null },
        };

        return SetNewValues(
            sessionId,
            hearingInstrument,
            reset,
            service);
    }

    private async Task EnableBoosterAsync(
        string sessionId,
        IHearingInstrument hearingInstrument,
        SoundBoosterServiceV1V1 service)
    {

        // Enabling costs two round trips, because the maxima must be read before they can be
        // written.
        Dictionary<string, int> funcsMax = await GetMaxValuesAsync(
            sessionId,
            hearingInstrument,
            service);

        // Keys are the get operation names, so this relies on each read operation's Name matching
        // the name it was declared with; a mismatch makes the indexer throw KeyNotFoundException.
        Dictionary<string, object?> data = new ()
        {
            { service.SetNoiseReduction, funcsMax[service.GetNoiseReduction] },
            { service.SetDirectionality, funcsMax[service.GetDirectionality] },
            { service.SetTargetLoss, funcsMax[service.GetTargetLoss] },
        };

        await SetNewValues(
            sessionId,
            hearingInstrument,
            data,
            service);
    }

    private async Task<Dictionary<string, int>> GetMaxValuesAsync(
        string sessionId,
        IHearingInstrument hearingInstrument,
        SoundBoosterServiceV1V1 service)
    {
        Dictionary<string, int> result = new ();
        IMfDServiceOperationPackageBuilder operationPackageBuilder = _ServiceManager
            .CreateServiceOperationPackageBuilder(
                sessionId,
                hearingInstrument.Port);
        List<IMfDServiceOperation> serviceOperations = new ();

        // The order differs from the get command, which does no harm because results are keyed by
        // operation name.
        foreach (var operationName in new []
                 {
                     service.GetDirectionality,
                     service.GetNoiseReduction,
                     service.GetTargetLoss,
                 })
        {
            operationPackageBuilder.AddOperation(
                _ServiceManager.GetOperationDeclaration(
                    operationName,
                    sessionId,
                    hearingInstrument.Port),
                new Dictionary<string, object>(),
                out var operation);

            serviceOperations.Add(operation);
        }

        await _ServiceManager.ExecuteAsync(
            sessionId,
            hearingInstrument.Port,
            operationPackageBuilder.Build());

        foreach (var operation in serviceOperations)
        {
            // Only Max is read. A missing or non-integer Max, or a repeated operation name in Add,
            // aborts the enable with an exception before anything is written.
            if (operation.Output.TryGetValue(
                    service.Max,
                    out object? max) &&
                int.TryParse(max.ToString(), out int maxInt))
            {
                result.Add(operation.Name, maxInt);
            }
            else
            {
                throw new InvalidOperationException($"Invalid data structure in {operation.Name} output");
            }
        }

        return result;
    }

    private Task SetNewValues(
        string sessionId,
        IHearingInstrument instrument,
        Dictionary<string, object?> operationsData,
        SoundBoosterServiceV1V1 service)
    {
        IMfDServiceOperationPackageBuilder operationPackageBuilder = _ServiceManager
            .CreateServiceOperationPackageBuilder(
                sessionId,
                instrument.Port);

        foreach ((string operationName, object? operationValue) in operationsData)
        {
            Dictionary<string, object?> dataForOperation = new ();

            var operationDeclaration = _ServiceManager.GetOperationDeclaration(
                operationName,
                sessionId,
                instrument.Port);

            // A null value leaves the parameters empty, which is how the reset entry is sent;
            // otherwise the value goes under the service's Value key.
            if (operationValue != null)
            {
                dataForOperation.Add(service.Value, operationValue);
            }

            operationPackageBuilder.AddOperation(
                operationDeclaration,
                dataForOperation,
                out IMfDServiceOperation _);
        }

        // All operations for the instrument go out in one package, and the task is returned
        // unawaited, so failures surface to whoever awaits it.
        return _ServiceManager.ExecuteAsync(
            sessionId,
            instrument.Port,
            operationPackageBuilder.Build());
    }
}
