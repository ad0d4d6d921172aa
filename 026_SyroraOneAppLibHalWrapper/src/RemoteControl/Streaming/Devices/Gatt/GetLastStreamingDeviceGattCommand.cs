/*
 * Reads the last-used TVA Bluetooth address from each activated hearing instrument and returns the
 * results as a left/right pair. It gets these from the legacy remote-control manager's streaming
 * state. ExecuteAsync hands GetInstrumentData to the session state's parallel helper, which
 * supplies a session id and an instrument. Each call queries the manager by the instrument's port
 * and tags the address with the instrument's side.
 */
using Syrora.MpHal.LegacyRemoteControlManager;
using Syrora.OneApp.Lib.Hal.Session.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Infrastructure;
using System.Linq;
using System.Reactive;
using System.Threading;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.InternalFramework;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Streaming.Devices.Gatt
{
    public sealed class GetLastStreamingDeviceGattCommand : IGetLastStreamingDeviceCommand
    {
        private readonly ILegacyRemoteControlManager _legacyRemoteControlManager;

        public GetLastStreamingDeviceGattCommand(ILegacyRemoteControlManager legacyRemoteControlManager)
        {
            _legacyRemoteControlManager = legacyRemoteControlManager;
        }

        public CommandPriority Priority => CommandPriority.Standard;

        public async Task<HiData<byte[]>> ExecuteAsync(
            ISessionState currentSessionState,
            Unit parameter,
            CancellationToken token)
        {
            var tuples = await currentSessionState.ExecuteParallelOnActivatedAsync(
                GetInstrumentData);

            // SingleOrDefault leaves a side's data null when no tuple has that side, for example
            // when only the left instrument is activated. It throws if two tuples share a side.
            return new HiData<byte[]>(
                tuples.SingleOrDefault(tuple => tuple.side == Side.Left).data,
                tuples.SingleOrDefault(tuple => tuple.side == Side.Right).data);
        }

        private async Task<(Side side, byte[] data)> GetInstrumentData(
            string sessionId,
            IHearingInstrument hi)
        {
            StreamingStateInfo streamingStateInfo = await _legacyRemoteControlManager.GetStreamingStateAsync(
                sessionId,
                hi.Port);

            return (hi.Side, streamingStateInfo.LastUsedTvaBluetoothAddress);
        }
    }
}
