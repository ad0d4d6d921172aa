using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Reactive;
using Syrora.MpHal.LegacyRemoteControlManager;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Infrastructure;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Equaliser.Streaming.Gatt
{
    /// <summary>
    /// GATT PROTOCOL implementation of the Get StreamingBandGains Command for execution with the <see cref="IHiCommandExecutor" />.
    /// Requires the manager of type <see cref="ILegacyRemoteControlManager" /> injected.
    /// </summary>
    public sealed class GetStreamingBandGainsGattCommand : IGetStreamingBandGainsCommand
    {
        private ILegacyRemoteControlManager legacyRemoteControlManager;

        /// <summary>
        /// Initializes a new instance of the <see cref="GetStreamingBandGainsGattCommand" /> class.
        /// </summary>
        /// <param name="legacyRemoteControlManager">the manager implementing access to legacy remote control.</param>
        public GetStreamingBandGainsGattCommand(ILegacyRemoteControlManager legacyRemoteControlManager)
        {
            this.legacyRemoteControlManager = legacyRemoteControlManager;
        }

        /// <inheritdoc/>
        public CommandPriority Priority => CommandPriority.Standard;

        /// <inheritdoc/>
        public async Task<int[]> ExecuteAsync(ISessionState? currentSessionState, Unit parameter, CancellationToken token)
        {
            // Each activated instrument returns its own gain array. They are read in parallel and
            // collected before one of them is chosen.
            var hiData = await currentSessionState.ExecuteParallelOnActivatedAsync(GetInstrumentData);

            // We prefer the competent to negative result, i.e. geting in-use > no-use
            var useData = hiData.FirstOrDefault(x => x.Any(element => element != 0 ));
            // As a fallback, an all-zero array counts only if it has more than one element. An
            // empty or single-zero reply is treated as no data.
            useData ??= hiData.FirstOrDefault(x => x.All(element => element == 0 ) && x.Length > 1);

            // An empty array means no instrument gave a usable answer.
            return useData ?? Array.Empty<int>();
        }

        private async Task<int[]> GetInstrumentData(string sessionId, IHearingInstrument hi)
        {
            var bandGain = await this.legacyRemoteControlManager.GetStreamingBandGainsAsync(sessionId, hi.Port);
            return bandGain;
        }
    }
}
