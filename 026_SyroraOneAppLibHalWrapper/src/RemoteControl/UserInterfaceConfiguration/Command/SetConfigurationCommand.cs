/*
 * Sends user interface configuration items to each hearing instrument through its
 * user_interface_configuration service. ExecuteAsync passes each instrument and service chosen by
 * the session state to DispatchData, together with that instrument's side of the data.
 * DispatchData checks the service type and the data, converts the items into a string-keyed
 * operation input, adds one SetConfiguration operation to a package and executes it. The AsString
 * overloads supply the wire names for use cases and actions.
 */
using System.Reactive;
using Syrora.MpHal.MfDServiceManager;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.UserInterfaceConfiguration;
using Syrora.OneApp.Lib.Hal.Session.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Infrastructure;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.UserInterfaceConfiguration.Command;

public sealed class SetConfigurationCommand : ISetConfigurationCommand
{
    private readonly IMfDServiceManager _serviceManager;
    private readonly IAppLogger<SetConfigurationCommand> _appLogger;

    public SetConfigurationCommand(IMfDServiceManager serviceManager, IAppLogger<SetConfigurationCommand> appLogger)
    {
        _serviceManager = serviceManager;
        _appLogger = appLogger;
    }

    public CommandPriority Priority => CommandPriority.Standard;

    public async Task<Unit> ExecuteAsync(ISessionState currentSessionState, HiData<ConfigurationData> hiData, CancellationToken token)
    {
        // Cancellation is checked only once, before dispatch; the token is not passed to the
        // per-instrument work.
        token.ThrowIfCancellationRequested();

        // The lambda looks up the data for the instrument's own side, so left and right can
        // receive different configurations; a side with no data is skipped inside DispatchData.
        await currentSessionState.ExecuteParallelOnActivatedUtlAsync(
            "user_interface_configuration",
            (sessionId, hi, service) => DispatchData(sessionId, hi, hiData.GetDataForSide(hi.Side), service));

        return Unit.Default;
    }

    private Task DispatchData(string sessionId, IHearingInstrument hi, ConfigurationData? configurationData, UtlService service)
    {
        // Each skip path returns a completed task rather than throwing; a service of another type
        // is logged by name and ignored.
        if (service is not UserInterfaceConfigurationService configurationService)
        {
            _appLogger.Debug("Service {Service} is not a UserInterfaceConfigurationService", new object[] { service.Name });
            return Task.CompletedTask;
        }

        // Covers both a missing entry for this side and data without items.
        if (configurationData?.ConfigurationItems is null)
        {
            _appLogger.Debug("No configuration data found for {Side} HI", new object[] { hi.Side });
            return Task.CompletedTask;
        }

        var declaration = _serviceManager.GetOperationDeclaration(
            configurationService.SetConfiguration, sessionId, hi.Port);

        var packageBuilder = _serviceManager.CreateServiceOperationPackageBuilder(sessionId, hi.Port);
        var operationInput = ToOperationInput(configurationData.ConfigurationItems);
        // ToDictionary never yields null here, so this check fires when the side's item dictionary
        // is empty.
        if (operationInput.IsNullOrEmpty())
        {
            _appLogger.Debug("No operation input data for {Side} HI", new object[] { hi.Side });
            return Task.CompletedTask;
        }

        // The whole mapping goes under the single config_data argument of the SetConfiguration
        // operation.
        var operationDictionary = new Dictionary<string, object>()
        {
            { "config_data", operationInput }
        };

        packageBuilder.AddOperation(declaration, operationDictionary, out _);
        // Logs one entry per use case after the operation is queued; the logged value is the
        // one-entry value dictionary built by ToOperationInput.
        foreach (var (uc, configuration) in operationInput)
        {
            _appLogger.Debug("Setting configuration {configuration} for use case {useCase} for {side} HI",
                new object[] { configuration as IDictionary<string, object>, uc, hi.Side });
        }

        // The package holds exactly one operation and is sent to this instrument's port within the
        // same session.
        return _serviceManager.ExecuteAsync(sessionId, hi.Port, packageBuilder.Build());
    }

    /// <summary>
    /// Example: {TapCallControl: AcceptCall, DoubleTapLcuc2: Mute} becomes {tap_call_control:
    /// {value: accept_call}, double_tap_LCUC2: {value: mute}}. An unlisted use case also maps to
    /// double_tap_LCUC1, so input holding both it and DoubleTapLcuc1 makes ToDictionary throw on
    /// the duplicate key.
    /// </summary>
    private static Dictionary<string, object> ToOperationInput(IDictionary<UserInterfaceConfigurationEnums.UserInterfaceCase, ConfigurationItemValue> configurationItems) =>
        configurationItems.ToDictionary(configItem => AsString(configItem.Key),
            configItem => (object)new Dictionary<string, object>()
            {
                { "value", AsString(configItem.Value.Value) }
            });

    /// <summary>
    /// Use-case names mix lower case with upper-case LCUC suffixes, and any value not listed is
    /// sent as double_tap_LCUC1.
    /// </summary>
    private static string AsString(UserInterfaceConfigurationEnums.UserInterfaceCase key) => key switch
    {
        UserInterfaceConfigurationEnums.UserInterfaceCase.TapCallControl => "tap_call_control",
        UserInterfaceConfigurationEnums.UserInterfaceCase.DoubleTapLcuc2 => "double_tap_LCUC2",
        UserInterfaceConfigurationEnums.UserInterfaceCase.DoubleTapLcuc3 => "double_tap_LCUC3",
        UserInterfaceConfigurationEnums.UserInterfaceCase.DoubleTapLcuc1 => "double_tap_LCUC1",
        UserInterfaceConfigurationEnums.UserInterfaceCase.DoubleTapLcuc4 => "double_tap_LCUC4",
        UserInterfaceConfigurationEnums.UserInterfaceCase.DoubleTapLcuc5 => "double_tap_LCUC5",
        UserInterfaceConfigurationEnums.UserInterfaceCase.DoubleTapLcuc6 => "double_tap_LCUC6",
        UserInterfaceConfigurationEnums.UserInterfaceCase.TsgVcConfig => "tsg_vc_config",
        _ => "double_tap_LCUC1"
    };

    /// <summary>
    /// Any action not listed is sent as none.
    /// </summary>
    private static string AsString(UserInterfaceConfigurationEnums.UserInterfaceAction key) => key switch
    {
        UserInterfaceConfigurationEnums.UserInterfaceAction.AcceptCall => "accept_call",
        UserInterfaceConfigurationEnums.UserInterfaceAction.EndCall => "end_call",
        UserInterfaceConfigurationEnums.UserInterfaceAction.RejectCall => "reject_call",
        UserInterfaceConfigurationEnums.UserInterfaceAction.Enable => "enable",
        UserInterfaceConfigurationEnums.UserInterfaceAction.Disable => "disable",
        UserInterfaceConfigurationEnums.UserInterfaceAction.TerminateAuracast => "terminate_auracast",
        UserInterfaceConfigurationEnums.UserInterfaceAction.VolumeUp => "volume_up",
        UserInterfaceConfigurationEnums.UserInterfaceAction.VolumeDown => "volume_down",
        UserInterfaceConfigurationEnums.UserInterfaceAction.ProgramUp => "program_up",
        UserInterfaceConfigurationEnums.UserInterfaceAction.ProgramDown => "program_down",
        UserInterfaceConfigurationEnums.UserInterfaceAction.Mute => "mute",
        UserInterfaceConfigurationEnums.UserInterfaceAction.Shutdown => "shutdown",
        UserInterfaceConfigurationEnums.UserInterfaceAction.FlightMode => "flight_mode",
        UserInterfaceConfigurationEnums.UserInterfaceAction.Standard => "standard",
        UserInterfaceConfigurationEnums.UserInterfaceAction.Turnaround => "turnaround",
        _ => "none"
    };
}
