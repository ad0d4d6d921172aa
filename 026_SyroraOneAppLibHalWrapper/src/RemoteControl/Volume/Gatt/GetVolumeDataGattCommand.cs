/*
 * Reads main and tinnitus volume for every activated hearing instrument through the legacy remote
 * control manager and returns them as a left/right pair of CombinedVolumeData. Instruments are
 * queried in parallel. For each one, three awaited calls run in sequence: main volume, then
 * tinnitus volume, then the volume ranges. The results are combined so each VolumeData carries the
 * range that matches its source.
 */
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Volume;
using Syrora.OneApp.Lib.Hal.Session.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Infrastructure;
using Syrora.OneApp.Lib.InternalFramework;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Syrora.MpHal.LegacyRemoteControlManager;
using System.Reactive;
using System.Reactive.Linq;
using VolumeSource = Syrora.MpHal.LegacyRemoteControlManager.VolumeSource;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Volume.Gatt
{
    public sealed class GetVolumeDataGattCommand : IGetVolumeDataCommand
    {
        private ILegacyRemoteControlManager legacyRemoteControlManager;

        public GetVolumeDataGattCommand(ILegacyRemoteControlManager legacyRemoteControlManager)
        {
            this.legacyRemoteControlManager = legacyRemoteControlManager;
        }

        public CommandPriority Priority => CommandPriority.Standard;

        public async Task<HiData<CombinedVolumeData>> ExecuteAsync(ISessionState currentSessionState, Unit parameter, CancellationToken token)
        {
            // The Unit parameter carries nothing and is not passed on; only activated instruments
            // are queried.
            var result = await currentSessionState.ExecuteParallelOnActivatedAsync(GetInstrumentData);

            // A missing side becomes CombinedVolumeData(null, null) rather than null, so callers
            // always receive an object for both sides even when only one instrument is activated.
            // SingleOrDefault still throws if two results report the same side.
            var leftData = result.SingleOrDefault(tuple => tuple.Item1 == Side.Left).Item2
                ?? new CombinedVolumeData(null, null);
            var rightData = result.SingleOrDefault(tuple => tuple.Item1 == Side.Right).Item2
                ?? new CombinedVolumeData(null, null);

            return new HiData<CombinedVolumeData>(leftData, rightData);
        }

        private async Task<(Side, CombinedVolumeData)> GetInstrumentData(string sessionId, IHearingInstrument hi)
        {
            var mainVolumeData = await legacyRemoteControlManager.GetVolumeAsync(sessionId, hi.Port, VolumeSource.Main);

            var tinnitusVolumeData = await legacyRemoteControlManager.GetVolumeAsync(sessionId, hi.Port, VolumeSource.Tinnitus);

            var volumeRanges = await legacyRemoteControlManager.GetVolumeRangesAsync(sessionId, hi.Port);

            // Main volume is paired with MinVolume/MaxVolume, and tinnitus volume with
            // TinnitusMinVolume/TinnitusMaxVolume. For example, a main reading of 8 with a range
            // of 0 to 16 becomes VolumeData(0, 16, 8, muted).
            var combinedData = new CombinedVolumeData(new VolumeData(volumeRanges.MinVolume, volumeRanges.MaxVolume, mainVolumeData.Volume, mainVolumeData.Muted), new VolumeData(volumeRanges.TinnitusMinVolume, volumeRanges.TinnitusMaxVolume, tinnitusVolumeData.Volume, tinnitusVolumeData.Muted));
            return (hi.Side, combinedData);
        }
    }
}
