/*
 * Sends a chosen streaming device to each activated hearing instrument through the legacy
 * remote-control manager. ExecuteAsync passes a lambda to the session state's parallel helper, so
 * every call shares one parameter object. SelectStreamingDeviceAsync picks the handle for the
 * instrument's side and forwards it with the common MAC address and the instrument's port. Unit is
 * returned because nothing is read back.
 */
using System;
using System.Reactive;
using System.Threading;
using System.Threading.Tasks;
using Syrora.MpHal.LegacyRemoteControlManager;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Infrastructure;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Streaming.Devices.Gatt;

public sealed class SelectStreamingDeviceGattCommand : ISelectStreamingDeviceCommand
{
    private readonly ILegacyRemoteControlManager _legacyRemoteControlManager;

    public SelectStreamingDeviceGattCommand(ILegacyRemoteControlManager legacyRemoteControlManager)
    {
        _legacyRemoteControlManager = legacyRemoteControlManager;
    }

    public CommandPriority Priority => CommandPriority.Standard;

    public async Task<Unit> ExecuteAsync(
        ISessionState currentSessionState,
        SelectStreamingDeviceCommandParameter param,
        CancellationToken token)
    {
        await currentSessionState
            .ExecuteParallelOnActivatedAsync(
                (sessionId, hi) => SelectStreamingDeviceAsync(sessionId, hi, param));

        return Unit.Default;
    }
    
    private Task SelectStreamingDeviceAsync(
        string sessionId,
        Hal.Session.Contracts.HearingInstrument.IHearingInstrument hi,
        SelectStreamingDeviceCommandParameter param)
    {
        // Left instruments get LeftHandle and right ones get RightHandle. Any other side value
        // throws ArgumentOutOfRangeException before the manager is called.
        var hiHandle = hi.Side switch
        {
            InternalFramework.Side.Left => param.LeftHandle,
            InternalFramework.Side.Right => param.RightHandle,
            _ => throw new ArgumentOutOfRangeException(nameof(hi), hi.Side, null)
        };

        // The manager's task is returned unawaited, so its completion and any failure reach the
        // caller of the lambda through it.
        return _legacyRemoteControlManager.SelectStreamingDeviceAsync(
            sessionId,
            hi.Port,
            hiHandle,
            param.MacAddress);
    }
}
