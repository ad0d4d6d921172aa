using System;
using System.Threading;
using System.Threading.Tasks;
using System.Reactive;
using Syrora.MpHal.LegacyRemoteControlManager;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Infrastructure;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Equaliser;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Equaliser.Streaming.Gatt
{
    /// <summary>
    /// GATT PROTOCOL implementation of the Set StreamingBandGains Command for execution with the <see cref="IHiCommandExecutor" />.
    /// Requires the manager of type <see cref="ILegacyRemoteControlManager" /> injected.
    /// </summary>
    public sealed class SetStreamingBandGainsGattCommand : ISetStreamingBandGainsCommand
    {
        private ILegacyRemoteControlManager legacyRemoteControlManager;

        /// <summary>
        /// Initializes a new instance of the <see cref="SetStreamingBandGainsGattCommand" /> class.
        /// </summary>
        /// <param name="legacyRemoteControlManager">the manager implementing access to legacy remote control.</param>
        public SetStreamingBandGainsGattCommand(
            ILegacyRemoteControlManager legacyRemoteControlManager)
        {
            this.legacyRemoteControlManager = legacyRemoteControlManager;
        }

        /// <inheritdoc/>
        public CommandPriority Priority => CommandPriority.Standard;

        /// <inheritdoc/>
        public async Task<Unit> ExecuteAsync(ISessionState? currentSessionState, int[]? parameter, CancellationToken token)
        {
            // Every activated instrument is written in parallel, with no check for protocol
            // support, unlike the UTL command.
            await currentSessionState.ExecuteParallelOnActivatedAsync((string sessionId, IHearingInstrument hi) =>
            {
                // The parameter is assumed non-null here. A null array is passed straight to the
                // legacy manager.
                return SetStreamingBandGainsAsync(sessionId, hi, parameter!);
            });

            return Unit.Default;
        }

        private Task SetStreamingBandGainsAsync(string sessionId, IHearingInstrument hi, int[] bandGains)
        {
            // The same array goes to each instrument, and any fault from the manager flows up
            // through the parallel call.
            return this.legacyRemoteControlManager.SetStreamingBandGainsAsync(sessionId, hi.Port, bandGains);
        }
    }
}
