/*
 * Sends a volume change to the left and right hearing instruments over the legacy remote control
 * manager. Both sides are started before either is awaited, so the two writes run concurrently and
 * the command completes once both have finished. A side is written only if an activated instrument
 * sits on that side and its request holds both a volume and a mute value.
 */
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Volume;
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument.HiGroup;
using Syrora.OneApp.Lib.InternalFramework;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.MpHal.LegacyRemoteControlManager;
using VolumeSource = Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Volume.VolumeSource;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Volume.Gatt
{
    public sealed class SendVolumeGattCommand : ISendVolumeCommand
    {
        private ILegacyRemoteControlManager legacyRemoteControlManager;

        public SendVolumeGattCommand(ILegacyRemoteControlManager legacyRemoteControlManager)
        {
            this.legacyRemoteControlManager = legacyRemoteControlManager;
        }

        public CommandPriority Priority => CommandPriority.Standard;

        public async Task<Unit> ExecuteAsync(ISessionState currentSessionState, VolumeChangeRequest parameter, CancellationToken token)
        {
            // Both tasks are created before awaiting, so the right side does not wait for the
            // left, and a fault in either surfaces through Task.WhenAll.
            var _ = SendVolumeAsync(currentSessionState, Side.Left, parameter.Left, parameter.Source);
            var __ = SendVolumeAsync(currentSessionState, Side.Right, parameter.Right, parameter.Source);

            await Task.WhenAll(_, __);
            return Unit.Default;
        }

        private Task SendVolumeAsync(ISessionState state, Side side, HiVolumeChangeRequest request, VolumeSource volumeSource)
        {
            var instrument = state.GetActivatedInstruments().FirstOrDefault(hi => hi.Side == side);
            // Volume and mute are required together. A request with volume 5 but no mute value
            // sends nothing for that side and returns an already completed task.
            if (instrument is not null &&
                request.RequestedVolume is not null &&
                request.RequestedMute is not null)
            {
                // The contract-level volume source is converted to the HAL enum with ToHalModel
                // before sending.
                return legacyRemoteControlManager.SetVolumeAsync(state.SessionId, instrument.Port, request.RequestedVolume.Value, request.RequestedMute.Value, volumeSource.ToHalModel());
            }
            return Task.CompletedTask;
        }
    }
}
