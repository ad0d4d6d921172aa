/*
 * Applies a volume or mute change to the left and right hearing instruments through device service
 * operations. ExecuteAsync starts one DispatchVolumeChange per side. Each call checks that an
 * instrument is present and activated, then uses the request's VolumeSource to pick the
 * volume_control or tinnitus service and the matching Send method. Each Send method accepts only
 * one concrete service type and passes that service's set-volume and set-mute operation names to
 * RunVolumeOperationAsync. RunVolumeOperationAsync executes each requested part through
 * ExecuteVolumeOperationAsync.
 */
using Syrora.MpHal.MfDServiceManager;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Volume;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;
using Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Infrastructure;
using Syrora.OneApp.Lib.InternalFramework;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Volume.Utl;

using Unit = global::System.Reactive.Unit;

public sealed class SendVolumeUtlCommand :
    ISendVolumeCommand
{
    private readonly IMfDServiceManager _serviceManager;

    public SendVolumeUtlCommand(
        IMfDServiceManager serviceManager)
    {
        _serviceManager = serviceManager;
    }

    public CommandPriority Priority => CommandPriority.Standard;

    /// <summary>
    /// Both side tasks are created before anything is awaited, so the left and right changes run
    /// concurrently, and Task.WhenAll rethrows a failure from either side only after both have
    /// finished.
    /// </summary>
    public async Task<Unit> ExecuteAsync(ISessionState currentSessionState,
        VolumeChangeRequest parameter, CancellationToken token)
    {
        var leftTask = DispatchVolumeChange(parameter.Source,
            currentSessionState,
            Side.Left,
            parameter.Left);

        var rightTask = DispatchVolumeChange(parameter.Source,
            currentSessionState,
            Side.Right,
            parameter.Right);

        await Task.WhenAll(leftTask, rightTask);

        return Unit.Default;
    }

    private Task DispatchVolumeChange(VolumeSource volumeSource,
        ISessionState currentSessionState,
        Side side,
        HiVolumeChangeRequest request)
    {
        var hi = currentSessionState.GetHiBySide(side);

        // A side with no instrument, or whose status is not ActivatedStatus, is skipped with a
        // completed task, so a single-sided setup still completes normally.
        if (hi == null)
        {
            return Task.CompletedTask;
        }

        if (currentSessionState.GetStatusForSide(side) is not ActivatedStatus hiStatus)
        {
            return Task.CompletedTask;
        }

        // Services are looked up by name and either may be null; the switch below checks the
        // relevant one before using it.
        var volumeControlService = hiStatus.GetService("volume_control");

        var tinnitusService = hiStatus.GetService("tinnitus");

        // Streaming and Main both go through volume_control, and Tinnitus goes through tinnitus; a
        // missing service or any other source leaves this side unchanged.
        return volumeSource switch
        {
            VolumeSource.Streaming when volumeControlService != null =>
                SendStreamingVolumeAsync(currentSessionState.SessionId,
                    hi,
                    request,
                    volumeControlService),
            VolumeSource.Main when volumeControlService != null =>
                SendMainVolumeAsync(currentSessionState.SessionId,
                    hi,
                    request,
                    volumeControlService),
            VolumeSource.Tinnitus when tinnitusService != null =>
                SendTinnitusVolumeAsync(currentSessionState.SessionId,
                    hi,
                    request,
                    tinnitusService),
            _ => Task.CompletedTask
        };
    }

    /// <summary>
    /// Volume and mute are independent optional parts of the request, and each is sent as its own
    /// package, volume first, with each awaited before the next. For example, RequestedVolume 7
    /// with RequestedMute null sends only the volume operation, whose input maps the key
    /// service.Value to 7.
    /// </summary>
    private async Task RunVolumeOperationAsync(string sessionId,
        IHearingInstrument hi,
        string volumeOperationName,
        string muteOperationName,
        HiVolumeChangeRequest request,
        VolumeService service)
    {
        Dictionary<string, object>? input = null;
        IMfDOperationDeclaration? operationDeclaration = null;

        if (request.RequestedVolume.HasValue)
        {
            operationDeclaration = _serviceManager.GetOperationDeclaration(volumeOperationName,
                sessionId,
                hi.Port);

            input = new Dictionary<string, object>
            {
                [service.Value] = request.RequestedVolume.Value
            };

            await ExecuteVolumeOperationAsync(sessionId, hi, operationDeclaration, input);
        }

        if (request.RequestedMute.HasValue)
        {
            operationDeclaration = _serviceManager.GetOperationDeclaration(muteOperationName,
                sessionId,
                hi.Port);

            input = new Dictionary<string, object>
            {
                [service.Muted] = request.RequestedMute.Value
            };

            await ExecuteVolumeOperationAsync(sessionId, hi, operationDeclaration, input);
        }
    }

    private Task ExecuteVolumeOperationAsync(string sessionId,
        IHearingInstrument hi,
        IMfDOperationDeclaration? operationDeclaration,
        Dictionary<string, object>? input)
    {
        var executePackage = _serviceManager.CreateServiceOperationPackageBuilder(sessionId,
            hi.Port);

        // The builder is created even when nothing is sent; with a null declaration or null input,
        // no package is built or executed.
        if (operationDeclaration == null || input == null)
        {
            return Task.CompletedTask;
        }

        // The output of set operations is discarded.
        executePackage.AddOperation(operationDeclaration,
            input,
            out _);

        return _serviceManager.ExecuteAsync(sessionId,
            hi.Port,
            executePackage.Build());
    }

    private Task SendMainVolumeAsync(string sessionId,
        IHearingInstrument hi,
        HiVolumeChangeRequest request,
        UtlService service)
    {
        // Only VolumeControlServiceV1V1 is accepted, so any other service type found under
        // volume_control makes this a no-op.
        if (service is not VolumeControlServiceV1V1 volumeService)
        {
            return Task.CompletedTask;
        }

        return RunVolumeOperationAsync(sessionId,
            hi,
            volumeService.SetVolume,
            volumeService.SetMuteState,
            request,
            volumeService);
    }

    private Task SendStreamingVolumeAsync(string sessionId,
        IHearingInstrument hi,
        HiVolumeChangeRequest request,
        UtlService service)
    {
        // Uses the same service type as main volume, but with the streaming set-volume and
        // set-mute operations.
        if (service is not VolumeControlServiceV1V1 volumeService)
        {
            return Task.CompletedTask;
        }

        return RunVolumeOperationAsync(sessionId,
            hi,
            volumeService.SetStreamingVolume,
            volumeService.SetStreamingMuteState,
            request,
            volumeService);
    }

    private Task SendTinnitusVolumeAsync(string sessionId,
        IHearingInstrument hi,
        HiVolumeChangeRequest request,
        UtlService service)
    {
        // The TinnitusServiceV1V1 instance is passed on as the VolumeService whose Value and Muted
        // names key the inputs in RunVolumeOperationAsync.
        if (service is not TinnitusServiceV1V1 tinnitusService)
        {
            return Task.CompletedTask;
        }

        return RunVolumeOperationAsync(sessionId,
            hi,
            tinnitusService.SetVolume,
            tinnitusService.SetMuteState,
            request,
            tinnitusService);
    }
}
