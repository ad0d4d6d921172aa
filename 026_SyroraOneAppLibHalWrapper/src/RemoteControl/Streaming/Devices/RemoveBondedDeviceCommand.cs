/*
 * Removes one bonded streaming device from the hearing instrument on a chosen side. The command
 * hands a per-instrument delegate to the session state, which passes in each session id and
 * instrument; the delegate filters by side and forwards the handle to the connection manager.
 */
using System;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Streaming.Devices;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Infrastructure;
using Syrora.OneApp.Lib.InternalFramework;
using Syrora.MpHal.HIConnectionManager;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using System.Reactive;
using System.Threading;
using System.Threading.Tasks;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Streaming.Devices;

/// <summary>
/// DeviceHandle is forwarded unchanged to the instrument on Side.
/// </summary>
public sealed record RemoveBondedDeviceCommandParameter(Side Side, int DeviceHandle);

public sealed class RemoveBondedDeviceCommonCommand(IHIConnectionManager hiConnectionManager) : IRemoveBondedDeviceCommand
{
    public CommandPriority Priority => CommandPriority.Standard;

    public async Task<Unit> ExecuteAsync(ISessionState currentSessionState, RemoveBondedDeviceCommandParameter parameter, CancellationToken token)
    {
        await currentSessionState.ExecuteParallelOnActivatedAsync((sessionId, hi) => RemoveBondedDevice(sessionId, hi, parameter));
        // The removal returns no data, so Unit.Default is the result.
        return Unit.Default;
    }

    private Task RemoveBondedDevice(string sessionId, IHearingInstrument hi, RemoveBondedDeviceCommandParameter parameter)
    {
        // Instruments on the other side get a completed task; if none matches, nothing is removed
        // and the command still succeeds.
        if (hi.Side != parameter.Side) return Task.CompletedTask;
        return hiConnectionManager.RemoveBondedStreamingDeviceAsync(sessionId, hi.Port, parameter.DeviceHandle);
    }
}
