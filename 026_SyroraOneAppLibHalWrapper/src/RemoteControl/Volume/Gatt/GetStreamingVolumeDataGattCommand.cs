/*
 * Reads the streaming volume of the selected or activated hearing instruments over the legacy
 * remote control manager and returns it as a left/right pair. The session state queries the
 * instruments in parallel. For each instrument, the current streaming volume and mute flag are
 * fetched first and the volume ranges second. The two are merged into one VolumeData tagged with
 * the instrument's side.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Syrora.MpHal.LegacyRemoteControlManager;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Volume;
using Syrora.OneApp.Lib.Hal.Session.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.OneApp.Lib.InternalFramework;
using VolumeSource = Syrora.MpHal.LegacyRemoteControlManager.VolumeSource;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Volume.Gatt
{
    public sealed class GetStreamingVolumeDataGattCommand : IGetStreamingVolumeDataCommand
    {
        private ILegacyRemoteControlManager legacyRemoteControlManager;

        public GetStreamingVolumeDataGattCommand(ILegacyRemoteControlManager legacyRemoteControlManager)
        {
            this.legacyRemoteControlManager = legacyRemoteControlManager;
        }

        public CommandPriority Priority => CommandPriority.Standard;

        public async Task<HiData<VolumeData>> ExecuteAsync(ISessionState currentSessionState, HiData<bool> parameter, CancellationToken token)
        {
            var result = await currentSessionState.ExecuteParallelOnSelectedOrUnknownActivatedAsync(GetInstrumentData, parameter);

            // SingleOrDefault throws if two results report the same side. When no result has this
            // side, the side gets the default value of the tuple's second item.
            var leftData = result.SingleOrDefault(tuple => tuple.Item1 == Side.Left).Item2;
            var rightData = result.SingleOrDefault(tuple => tuple.Item1 == Side.Right).Item2;

            return new HiData<VolumeData>(leftData, rightData);
        }

        private async Task<(Side, VolumeData)> GetInstrumentData(string sessionId, IHearingInstrument hi)
        {
            var streamingVolumeData = await legacyRemoteControlManager.GetVolumeAsync(sessionId, hi.Port, VolumeSource.Streaming);

            var volumeRanges = await legacyRemoteControlManager.GetVolumeRangesAsync(sessionId, hi.Port);

            // Only the streaming min and max are taken from the range set here; the main and
            // tinnitus ranges are ignored.
            var vd = new VolumeData(volumeRanges.StreamingMinVolume, volumeRanges.StreamingMaxVolume, streamingVolumeData.Volume, streamingVolumeData.Muted);

            return (hi.Side, vd);
        }

    }
}
