/*
 * Turns volume persistence on or off on each activated hearing instrument that exposes a
 * volume_control UTL service. The session state runs a callback for each instrument in parallel,
 * and DispatchData matches on the service type; only VolumeControlServiceV1V2 leads to a call. For
 * that service, an operation package is built through the MfDServiceManager holding one
 * set-persisted operation keyed by the service's persisted-flag key. The package is then executed
 * on the instrument's port.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Syrora.MpHal.MfDServiceManager;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Infrastructure;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Volume;
using System.Reactive;
using System.Reactive.Linq;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Volume.Utl
{
    public sealed class SetVolumePersistencyUtlCommand : ISetVolumePersistencyCommand
    {
        private IMfDServiceManager mfDServiceManager;
        public SetVolumePersistencyUtlCommand(IMfDServiceManager serviceManager)
        {
            mfDServiceManager = serviceManager;
        }
        public CommandPriority Priority => CommandPriority.Standard;
        public async Task<Unit> ExecuteAsync(ISessionState currentSessionState, bool parameter, CancellationToken token)
        {
            await currentSessionState.ExecuteParallelOnActivatedUtlAsync("volume_control", (session, hi, utlService) =>
            {
                return DispatchData(session, hi, parameter, utlService);
            });
            return Unit.Default;
        }
        /// <summary>
        /// Any service type other than VolumeControlServiceV1V2 falls through the switch, so
        /// toReturn stays null and a completed task is returned, leaving that instrument unchanged.
        /// </summary>
        private Task DispatchData(string sessionId, IHearingInstrument hi, bool parameter, UtlService service)
        {
            Task? toReturn = null;
            switch (service)
            {
                case VolumeControlServiceV1V2 castedService:
                    toReturn = SetPersistenceDataAsync(sessionId, hi, parameter, castedService);
                    break;
            }
            return toReturn ?? Task.CompletedTask;
        }
        /// <summary>
        /// The builder, the operation declaration and the execution all use the same session and
        /// port, so the package targets this one instrument.
        /// </summary>
        private Task SetPersistenceDataAsync(string sessionId, IHearingInstrument hi, bool parameter, VolumeControlServiceV1V2 service)
        {
            var serviceOperationBuilder = mfDServiceManager.CreateServiceOperationPackageBuilder(sessionId, hi.Port);

            var setVolumeSetPersistedDeclaration = mfDServiceManager.GetOperationDeclaration(service.SetVolumePersisted, sessionId, hi.Port);

            // The flag is sent as an integer under the key the service declares: true becomes 1
            // and false becomes 0.
            Dictionary<string, object> setVolumePersistedParameter = new Dictionary<string, object>()
            {
                {service.IsVolumePersistedKey, parameter?1:0 }
            };

            serviceOperationBuilder.AddOperation(setVolumeSetPersistedDeclaration, setVolumePersistedParameter, out var setVolumePersistedOperation);
            return mfDServiceManager.ExecuteAsync(sessionId, hi.Port, serviceOperationBuilder.Build());
        }
    }
}
