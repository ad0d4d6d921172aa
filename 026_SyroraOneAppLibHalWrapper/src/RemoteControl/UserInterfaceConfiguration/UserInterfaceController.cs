/*
 * Reads and writes the hearing instruments' user interface configuration by handing get and set
 * commands to the command executor. If the selected instruments in the current session use the
 * MfDServiceManager protocol, neither call reaches the executor. The session state tracker is read
 * on every call, so the protocol check reflects the selection at that moment.
 */
using Syrora.MpHal.LegacyRemoteControlManager;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Tinnitus;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.UserInterfaceConfiguration;
using Syrora.OneApp.Lib.Hal.Session.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument.HiGroup;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.UserInterfaceConfiguration.Command;
using System;
using System.Reactive;
using System.Threading;
using System.Threading.Tasks;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.UserInterfaceConfiguration
{
    internal sealed class UserInterfaceController : IUserInterfaceController
    {
        private readonly IHiCommandExecutor _commandExecutor;
        private readonly ISessionStateTracker _sessionStateTracker;
        public UserInterfaceController(
            IHiCommandExecutor commandExecutor,
            ISessionStateTracker sessionStateTracker)
        {
            _commandExecutor = commandExecutor;
            _sessionStateTracker = sessionStateTracker;
        }

        public async Task<HiData<ConfigurationData?>> GetConfiguration()
        {
            // With MfDServiceManager selected, an empty pair with no data for either side is
            // returned and the command is never run.
            if (_sessionStateTracker.CurrentState.SelectedHearingInstruments.GetHearingAidProtocol() == HearingAidProtocol.MfDServiceManager)
            {
                return new(null, null);
            }

            var result = await _commandExecutor.ExecuteAsync<IGetConfigurationCommand, Unit, HiData<ConfigurationData>>(Unit.Default);

            // A result that carries no value falls back to the same empty pair, so callers get
            // null data for both sides instead of an error.
            return result.GetResultOrDefault(new(null, null));
        }

        public async Task<bool> SetConfiguration(HiData<ConfigurationData> updatedState, CancellationToken token = default)
        {
            if (_sessionStateTracker.CurrentState.SelectedHearingInstruments.GetHearingAidProtocol() == HearingAidProtocol.MfDServiceManager)
            {
                return false;
            }

            var result = await _commandExecutor.ExecuteAsync<ISetConfigurationCommand, HiData<ConfigurationData>, Unit>(updatedState, token);

            // Only ResultType.Success counts as applied. Any other result type gives false, as the
            // protocol short-circuit above does.
            return result.ResultType == ResultType.Success;
        }
    }
}
