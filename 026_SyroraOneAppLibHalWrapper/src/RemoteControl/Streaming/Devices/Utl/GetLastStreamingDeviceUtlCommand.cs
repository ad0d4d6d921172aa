/*
 * Reads the preferred TVA address from each activated hearing instrument over its "hi_state" UTL
 * service and returns the results as a left/right pair. ExecuteAsync passes DispatchData to the
 * session state's UTL parallel helper, which supplies the session id, the instrument and the
 * service object. DispatchData picks the operation key and the output key according to the
 * service's version type. GetInstrumentData then builds a one-operation package, runs it and reads
 * the address from the operation's output.
 */
using Syrora.MpHal.MfDServiceManager;
using Syrora.OneApp.Lib.Hal.Session.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Infrastructure;
using Syrora.OneApp.Lib.InternalFramework;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Threading;
using System.Threading.Tasks;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Streaming.Devices.Utl
{
    public sealed class GetLastStreamingDeviceUtlCommand : IGetLastStreamingDeviceCommand
    {
        private readonly IMfDServiceManager _serviceManager;

        public GetLastStreamingDeviceUtlCommand(IMfDServiceManager serviceManager)
        {
            _serviceManager = serviceManager;
        }

        public CommandPriority Priority => CommandPriority.Standard;

        public bool CanBeBundled => true;

        public async Task<HiData<byte[]>> ExecuteAsync(
            ISessionState currentSessionState,
            Unit parameter,
            CancellationToken token)
        {
            var tuples = await currentSessionState.ExecuteParallelOnActivatedUtlAsync(
                "hi_state",
                DispatchData);

            // A side with no tuple yields null, while an instrument whose service type is not
            // recognised yields an empty array, so these two cases give different values.
            return new HiData<byte[]>(
                tuples.SingleOrDefault(tuple => tuple.side == Side.Left).data,
                tuples.SingleOrDefault(tuple => tuple.side == Side.Right).data);
        }

        private async Task<(Side side, byte[] data)> DispatchData(
            string sessionId,
            IHearingInstrument hi,
            UtlService service)
        {
            switch (service)
            {
                case HiStateServiceV1V0 hiStateServiceV1:
                    return await GetInstrumentData(
                        sessionId,
                        hi,
                        hiStateServiceV1.GetPreferredTva,
                        hiStateServiceV1.BleAddress);

                case HiStateServiceV2V0 hiStateServiceV2:
                    return await GetInstrumentData(
                        sessionId,
                        hi,
                        hiStateServiceV2.GetPreferredTva,
                        hiStateServiceV2.BleAddress);

                // Service versions other than V1V0 and V2V0 are not queried; the instrument still
                // reports its side, with an empty address.
                default:
                    return (hi.Side, Array.Empty<byte>());
            }
        }

        private async Task<(Side side, byte[] data)> GetInstrumentData(
            string sessionId,
            IHearingInstrument hi,
            string operationKey,
            string parameterKey)
        {
            IMfDOperationDeclaration getPreferredTvaOperationDeclaration = _serviceManager.GetOperationDeclaration(
                operationKey,
                sessionId,
                hi.Port);

            IMfDServiceOperationPackageBuilder builder =
                _serviceManager.CreateServiceOperationPackageBuilder(sessionId, hi.Port);

            // The read takes no inputs, so an empty dictionary is passed. The out operation is the
            // handle whose output later holds the result.
            builder.AddOperation(
                getPreferredTvaOperationDeclaration,
                new Dictionary<string, object>(),
                out IMfDServiceOperation getPreferredTvaOperation);

            await _serviceManager.ExecuteAsync(sessionId, hi.Port, builder.Build());

            // Output is read only after the package has been executed. The cast gives null for a
            // null value and throws InvalidCastException for any value that is not a byte array.
            var preferredTva = (byte[])getPreferredTvaOperation.Output[parameterKey];

            return (hi.Side, preferredTva);
        }
    }
}
