/*
 * Activates the UTL remote-control service on each hearing instrument of a session and merges the
 * per-side results into a new session state. An instrument that is already activated is only
 * re-checked. One that is not yet activated is activated, checked, and then subscribed to the
 * events of its compatible services. The check compares the instrument's service catalog with the
 * injected known services and deactivates the instrument again when a required service is missing.
 */
using System.Reactive;
using Syrora.MpHal.MfDServiceManager;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;
using Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Activation.Callbacks.Utl;
using Syrora.OneApp.Lib.Hal.Wrapper.Session.Infrastructure.State;
using Syrora.OneApp.Lib.InternalFramework;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Activation.Utl;

internal sealed class ActivateUtlRemoteControlCommand(
    ISessionStateFactory sessionStateFactory,
    IMfDServiceManager mfdServiceManager,
    IMfdEventSource mfdEvents,
    IAppLogger<ActivateUtlRemoteControlCommand> logger,
    ISessionStateTracker sessionStateTracker,
    IEnumerable<UtlService> knownServices)
    : IActivateRemoteControlCommand
{
    public CommandPriority Priority => CommandPriority.High;

    public async Task<ISessionState> ExecuteAsync(ISessionState previousSessionState, Unit parameter,
        CancellationToken token)
    {
        mfdEvents.SubscribeToEvents();

        var statuses = await previousSessionState
            .ExecuteActivateParallelAsync(ActivateAsync);

        // Find returns a default tuple when no result has this side, and a failed activation
        // yields a null status; in both cases the side keeps the status it has in the tracker's
        // current state.
        var leftStatus = statuses.Find(r => r.Item2 == Side.Left).Item1
                         ?? sessionStateTracker.CurrentState.LeftConnectionStatus;

        var rightStatus = statuses.Find(r => r.Item2 == Side.Right).Item1
                          ?? sessionStateTracker.CurrentState.RightConnectionStatus;

        // The new state is derived from the tracker's current state, not from
        // previousSessionState.
        return sessionStateFactory.WithConnectionStatusChange(sessionStateTracker.CurrentState, leftStatus,
            rightStatus);
    }

    /// <summary>
    /// A failure on one instrument is logged and turned into a null status, so the other side's
    /// result still counts.
    /// </summary>
    private async Task<(ConnectionStatus, Side)> ActivateAsync(string sessionId, IHearingInstrument instrument)
    {
        try
        {
            logger.LogOperationStarted();
            var isActivated = mfdServiceManager.IsActivated(sessionId, instrument.Port);

            return isActivated
                ? await HandleActivatedInstrument(sessionId, instrument)
                : await HandleDeactivatedInstrument(sessionId, instrument);
        }
        catch (Exception e)
        {
            logger.LogOperationFailed(e);
            return (null!, instrument.Side);
        }
    }

    /// <summary>
    /// Already activated instruments get no event subscription here; only their status is
    /// recomputed.
    /// </summary>
    private async Task<(ConnectionStatus, Side)> HandleActivatedInstrument(string sessionId,
        IHearingInstrument hi)
    {
        var status = await GetActivationStatus(sessionId, hi.Port);
        return (status, hi.Side);
    }

    private async Task<(ConnectionStatus, Side)> HandleDeactivatedInstrument(string sessionId,
        IHearingInstrument hi)
    {
        await mfdServiceManager.ActivateAsync(sessionId, hi.Port);
        var status = await GetActivationStatus(sessionId, hi.Port);
        // Events are subscribed only when the instrument is compatible; an incompatible one has
        // already been deactivated by GetActivationStatus.
        if (status is ActivatedStatus activatedStatus)
        {
            await SubscribeForEventsAsync(sessionId, hi.Port, activatedStatus.CompatibleServices);
        }

        return (status, hi.Side);
    }

    private async Task<ConnectionStatus> GetActivationStatus(string sessionId, string hiPort)
    {
        var compatibleServices = GetCompatibleServices(sessionId, hiPort);
        // Missing services are the known services, one per name, whose name matches no compatible
        // service. For example, known A (required) and B (optional) with only B compatible gives
        // missing [A] and an IncompatibleStatus.
        var missingServices = knownServices
            .DistinctBy(m => m.Name)
            .ExceptBy(compatibleServices.Select(s => s.Name), s => s.Name)
            .ToList();

        if (missingServices.Exists(s => s.Required))
        {
            await mfdServiceManager.DeactivateAsync(sessionId, hiPort);
            LogActivationResult("Could not Activate hearing aids. Missing required UTL services:", missingServices);
            return new IncompatibleStatus(missingServices.Select(s => s.Name));
        }

        LogActivationResult("Successfully Activated hearing aid.", compatibleServices);
        if (missingServices.Count != 0)
        {
            LogActivationResult("Missing optional services", missingServices);
        }

        return new ActivatedStatus(compatibleServices);
    }

    private IReadOnlyList<UtlService> GetCompatibleServices(string sessionId, string hiPort)
    {
        var hiCatalog = mfdServiceManager.GetServiceCatalog(sessionId, hiPort);

        return hiCatalog.Services
            .Select(GetRelevantService)
            .WithValue()
            .ToList();
    }

    /// <summary>
    /// An exact name-and-version match wins; otherwise the newest known minor of the same major is
    /// taken, or null when none fits.
    /// </summary>
    private UtlService? GetRelevantService(IMfDServiceDeclaration mfdService)
    {
        return FindExactMatch(mfdService)
               ?? FindNewestWithSameMajor(mfdService);
    }

    private UtlService? FindExactMatch(IMfDServiceDeclaration arg)
    {
        return knownServices
            .FirstOrDefault(knownService => knownService.Name.Equals(arg.Name) &&
                                            knownService.Version.Equals(arg.Version));
    }

    private UtlService? FindNewestWithSameMajor(IMfDServiceDeclaration mfdService)
    {
        return knownServices
            .Where(knownService => IsCompatibleWithSameMajor(mfdService, knownService))
            .OrderByDescending(utlService => utlService.Version.Minor)
            .FirstOrDefault();
    }

    /// <summary>
    /// A known version qualifies when it has the same name and major and a minor no higher than the
    /// instrument's. For example, an instrument declaring 2.5 against known 2.3, 2.4, 2.6 and 3.1
    /// leaves 2.3 and 2.4, and FindNewestWithSameMajor picks 2.4.
    /// </summary>
    private static bool IsCompatibleWithSameMajor(IMfDServiceDeclaration hiService,
        UtlService knownService)
    {
        return knownService.Name.Equals(hiService.Name) &&
               knownService.Version.Major.Equals(hiService.Version.Major) &&
               knownService.Version.Minor <= hiService.Version.Minor;
    }

    /// <summary>
    /// A null service list gives an empty event set. The catalog is read again so each event path
    /// can be resolved to its declaration, and all subscriptions are sent as one operation package.
    /// </summary>
    private Task SubscribeForEventsAsync(string sessionId, string port, IEnumerable<UtlService>? compatibleServices)
    {
        var events = compatibleServices?.SelectMany(c => c.Events).ToArray() ?? [];
        var catalog = mfdServiceManager.GetServiceCatalog(sessionId, port);
        var eventDeclarations = events.Select(x => catalog.FindEventWithPath(x)).ToArray();
        var servicePackage = mfdServiceManager
            .CreateServiceOperationPackageBuilder(sessionId, port)
            .AddSubscribeEventOperations(eventDeclarations)
            .Build();

        return mfdServiceManager.ExecuteAsync(sessionId, port, servicePackage);
    }

    /// <summary>
    /// The list logged may hold either compatible or missing services, depending on the caller.
    /// </summary>
    private void LogActivationResult(string activationMessage, IEnumerable<UtlService> compatibleServices)
    {
        logger.Debug("{activationMessage} Compatible services:", activationMessage);
        compatibleServices.ForEach(s =>
            logger.Debug("Compatible service: {Name} version: {Version}", s.Name,
                s.Version));
    }
}
