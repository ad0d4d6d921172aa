/*
 * Writes a selected streaming device's MAC address to each activated hearing instrument over its
 * "hi_state" UTL service. ExecuteAsync passes a lambda that captures the command parameter to the
 * session state's UTL parallel helper. DispatchData picks the set-operation key and the input key
 * for the service version. SelectStreamingDeviceAsync then builds and runs a one-operation package
 * for each instrument. Only the MAC address is sent; the parameter's side handles are not read on
 * this path.
 */
using Syrora.MpHal.MfDServiceManager;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Infrastructure;
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Threading;
using System.Threading.Tasks;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Streaming.Devices.Utl
{
    public sealed class SelectStreamingDeviceUtlCommand : ISelectStreamingDeviceCommand
    {
        private readonly IMfDServiceManager _serviceManager;

        public SelectStreamingDeviceUtlCommand(IMfDServiceManager serviceManager)
        {
            _serviceManager = serviceManager;
        }

        public CommandPriority Priority => CommandPriority.Standard;

        public async Task<Unit> ExecuteAsync(
            ISessionState currentSessionState,
            SelectStreamingDeviceCommandParameter param,
            CancellationToken token)
        {
            await currentSessionState.ExecuteParallelOnActivatedUtlAsync(
                "hi_state",
                (sessionId, hi, utlService) => DispatchData(sessionId, hi, param, utlService));

            return Unit.Default;
        }

        private Task DispatchData(
            string sessionId,
            IHearingInstrument hi,
            SelectStreamingDeviceCommandParameter parameter,
            UtlService service)
        {
            switch (service)
            {
                case HiStateServiceV1V0 hiStateServiceV1:
                    // Both versions share SelectStreamingDeviceAsync; only the operation name and
                    // the input key come from the service object.
                    return SelectStreamingDeviceAsync(
                        sessionId,
                        hi,
                        parameter,
                        hiStateServiceV1.SetPreferredTva,
                        hiStateServiceV1.BleAddress);

                case HiStateServiceV2V0 hiStateServiceV2:
                    return SelectStreamingDeviceAsync(
                        sessionId,
                        hi,
                        parameter,
                        hiStateServiceV2.SetPreferredTva,
                        hiStateServiceV2.BleAddress);

                // Unrecognised service versions get an already completed task, so the instrument
                // is skipped without an error.
                default:
                    return Task.CompletedTask;
            }
        }

        private Task SelectStreamingDeviceAsync(
            string sessionId,
            IHearingInstrument hi,
            SelectStreamingDeviceCommandParameter parameter,
            string operationKey,
            string parameterKey)
        {
            IMfDOperationDeclaration declaration =
                _serviceManager.GetOperationDeclaration(operationKey, sessionId, hi.Port);

            // The address is sent under the version's BleAddress key, which is the same key the
            // matching get command reads its output from.
            var input = new Dictionary<string, object>
            {
                { parameterKey, parameter.MacAddress }
            };

            IMfDServiceOperationPackageBuilder builder =
                _serviceManager.CreateServiceOperationPackageBuilder(sessionId, hi.Port);

            builder.AddOperation(
                declaration,
                input,
                out IMfDServiceOperation operation);

            // The execute task is returned unawaited, so its completion and any failure reach the
            // parallel helper through it. Nothing is read back from the operation.
            return _serviceManager.ExecuteAsync(sessionId, hi.Port, builder.Build());
        }
    }
}
