using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Reactive;
using Syrora.MpHal.MfDServiceManager;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Infrastructure;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Equaliser.Streaming.Utl
{
    /// <summary>
    /// UTL implementation of the Set StreamingBandGains Command for execution with the <see cref="IHiCommandExecutor" />.
    /// Requires the manager of type <see cref="IMfDServiceManager" /> injected.
    /// </summary>
    public sealed class SetStreamingBandGainsUtlCommand : ISetStreamingBandGainsCommand
    {
        private IMfDServiceManager serviceManager;

        /// <summary>
        /// Initializes a new instance of the <see cref="SetStreamingBandGainsUtlCommand" /> class.
        /// </summary>
        /// <param name="serviceManager">the UTL specific service manager</param>
        public SetStreamingBandGainsUtlCommand(
            IMfDServiceManager serviceManager)
        {
            this.serviceManager = serviceManager;
        }

        /// <inheritdoc/>
        public CommandPriority Priority => CommandPriority.Standard;

        /// <inheritdoc/>
        public async Task<Unit> ExecuteAsync(ISessionState? currentSessionState, int[]? parameter, CancellationToken token)
        {
            // Runs once per activated instrument that offers the "equalizer" service, all in
            // parallel, and waits for every one before returning. The same gains array goes to
            // each instrument.
            await currentSessionState.ExecuteParallelOnActivatedUtlAsync("equalizer", (string sessionId, IHearingInstrument hi, UtlService utlService) =>
            {
                /*
                * DispatchData() returns an 'Empty Task' when one Hi does not support streaming
                */
                return DispatchData(sessionId, hi, parameter!, utlService);
            });

            return Unit.Default;
        }

        private Task DispatchData(string sessionId, IHearingInstrument hi, int[] bandGains, UtlService service)
        {
            // Only the version 1.0 equaliser service has the streaming set operation. Any other
            // service version completes at once, so one instrument without it never fails the
            // whole command.
            return service switch
            {
                EqualiserServiceV1V0 utlService => SetStreamingBandGainsAsync(sessionId, hi, bandGains, utlService),
                _ => Task.CompletedTask,
            };
        }

        private Task SetStreamingBandGainsAsync(string sessionId, IHearingInstrument hi, int[] bandGains, EqualiserServiceV1V0 service)
        {
            // The declaration, builder and execute call are all keyed by session and port, so each
            // instrument gets its own package.
            var declaration = serviceManager.GetOperationDeclaration(service.SetStreamingBandGains, sessionId, hi.Port);
            // The gains array is passed as is under the service's Level parameter. No range or
            // length check happens here.
            var parameters = new Dictionary<string, object?> { { service.Level, bandGains } };
            var package = serviceManager.CreateServiceOperationPackageBuilder(sessionId, hi.Port);
            package.AddOperation(declaration, parameters, out _);
            return serviceManager.ExecuteAsync(sessionId, hi.Port, package.Build());
        }
    }
}
