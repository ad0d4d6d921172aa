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

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Equaliser.Microphone.Utl
{
    /// <summary>
    /// UTL implementation of the Set MicrophoneBandGains Command for execution with the <see cref="IHiCommandExecutor" />.
    /// Requires the manager of type <see cref="IMfDServiceManager" /> injected.
    /// </summary>
    public sealed class SetMicrophoneBandGainsUtlCommand : ISetMicrophoneBandGainsCommand
    {
        private IMfDServiceManager serviceManager;

        /// <summary>
        /// Initializes a new instance of the <see cref="SetMicrophoneBandGainsUtlCommand" /> class.
        /// </summary>
        /// <param name="serviceManager">the UTL specific service manager</param>
        public SetMicrophoneBandGainsUtlCommand(
            IMfDServiceManager serviceManager)
        {
            this.serviceManager = serviceManager;
        }

        /// <inheritdoc/>
        public CommandPriority Priority => CommandPriority.Standard;

        /// <inheritdoc/>
        public async Task<Unit> ExecuteAsync(ISessionState? currentSessionState, int[]? parameter, CancellationToken token)
        {
            // The same gains are sent to every activated instrument with the "equalizer" service,
            // in parallel.
            await currentSessionState.ExecuteParallelOnActivatedUtlAsync("equalizer", (string sessionId, IHearingInstrument hi, UtlService utlService) =>
            {
                /*
                * DispatchData() returns an 'Empty Task' when one Hi does not support microphone band gains
                */
                return DispatchData(sessionId, hi, parameter!, utlService);
            });

            return Unit.Default;
        }

        private Task DispatchData(string sessionId, IHearingInstrument hi, int[] bandGains, UtlService service)
        {
            // Only the version 1.1 equaliser service has SetMicrophoneBandGains. Other versions
            // finish at once and do not fail the command.
            return service switch
            {
                EqualiserServiceV1V1 utlService => SetMicrophoneBandGainsAsync(sessionId, hi, bandGains, utlService),
                _ => Task.CompletedTask,
            };
        }

        private Task SetMicrophoneBandGainsAsync(string sessionId, IHearingInstrument hi, int[] bandGains, EqualiserServiceV1V1 service)
        {
            var declaration = serviceManager.GetOperationDeclaration(service.SetMicrophoneBandGains, sessionId, hi.Port);
            // The int array is sent unchanged under the Level parameter. The get path, in
            // contrast, converts the values it reads back.
            var parameters = new Dictionary<string, object?> { { service.Level, bandGains } };
            var package = serviceManager.CreateServiceOperationPackageBuilder(sessionId, hi.Port);
            package.AddOperation(declaration, parameters, out _);
            // The task completes when this instrument's package has run, and the parallel caller
            // awaits all of them.
            return serviceManager.ExecuteAsync(sessionId, hi.Port, package.Build());
        }
    }
}
