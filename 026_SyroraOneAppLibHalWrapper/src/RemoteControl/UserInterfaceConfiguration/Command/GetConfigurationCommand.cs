/*
 * Reads the user-interface configuration of a session's hearing instruments and returns it per
 * side. ExecuteAsync hands DispatchData to the session state for the activated
 * "user_interface_configuration" service. For each instrument whose service is a
 * UserInterfaceConfigurationService, GetData sends a get-configuration and a get-info operation
 * together in one package. GetSupportedConfiguration then merges both outputs into the current
 * action for each case and the actions each case supports. Unknown case keys are dropped, unknown
 * action strings become Undefined, and a side that yields nothing comes back as null.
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
using Syrora.OneApp.Lib.InternalFramework;


namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.UserInterfaceConfiguration.Command;

public sealed class GetConfigurationCommand(IMfDServiceManager serviceManager, IAppLogger<GetConfigurationCommand> appLogger)
    : IGetConfigurationCommand
{
    private IMfDServiceManager serviceManager = serviceManager;
    private IAppLogger<GetConfigurationCommand> appLogger = appLogger;

    public CommandPriority Priority => CommandPriority.Standard;

    public async Task<HiData<ConfigurationData>> ExecuteAsync(ISessionState currentSessionState, Unit parameter,
        CancellationToken token)
    {
        // DispatchData produces one (side, data) tuple per instrument, so the list is split by
        // Side afterwards.
        var result = await currentSessionState.ExecuteParallelOnActivatedUtlAsync("user_interface_configuration", DispatchData);

        // Each side takes the first tuple whose Side matches, and its ConfigurationData may be
        // null.
        var configurationForLeft = result.Find(r => r.side == Side.Left).ConfigurationData;
        var configurationForRight = result.Find(r => r.side == Side.Right).ConfigurationData;

        return new HiData<ConfigurationData>(configurationForLeft, configurationForRight);
    }

    /// <summary>
    /// A service of any other type still yields a tuple, with null data, so that side ends up empty
    /// instead of the call failing.
    /// </summary>
    private async Task<(Side side, ConfigurationData? ConfigurationData)> DispatchData( string sessionId, IHearingInstrument hi, UtlService service)
    {
        if (service is UserInterfaceConfigurationService userInterfaceService)
        {
            var configData = await GetData(sessionId, hi, userInterfaceService);
            return (hi.Side, configData);
        }
        return (hi.Side, null);
    }

    private async Task<ConfigurationData?> GetData(string sessionId, IHearingInstrument hi, UserInterfaceConfigurationService service)
    {
        appLogger.LogOperationStarted($"Started reading data for {hi.Side} HI");

        // Both declarations and the package builder use the same session and port, so the two
        // reads go to the device in a single ExecuteAsync call.
        var getConfigurationOperationDeclaration = serviceManager.GetOperationDeclaration(service.GetConfiguration, sessionId, hi.Port);
        var getInfoOperationDeclaration = serviceManager.GetOperationDeclaration(service.GetInfo, sessionId, hi.Port);
        var operationPackageBuilder = serviceManager.CreateServiceOperationPackageBuilder(sessionId, hi.Port);

        // The empty dictionaries mean neither operation is given input parameters. The out values
        // receive each operation's Output, which is read only after ExecuteAsync below has run.
        operationPackageBuilder.AddOperation(getConfigurationOperationDeclaration, new Dictionary<string, object>(),out var outputGetConfigurationOperation);
        operationPackageBuilder.AddOperation(getInfoOperationDeclaration, new Dictionary<string, object>(),out var outputGetInfoOperation);
        await serviceManager.ExecuteAsync(sessionId, hi.Port, operationPackageBuilder.Build());

        var configurationData = await GetSupportedConfiguration(hi.Side, outputGetConfigurationOperation.Output, outputGetInfoOperation.Output);
        return configurationData;
    }

    /// <summary>
    /// Runs synchronously and returns completed tasks. The info output acts as a gate: if it is
    /// null or empty, the result is null and no failure is logged.
    /// </summary>
    private Task<ConfigurationData?> GetSupportedConfiguration(Side side, IDictionary<string, object?> outputGetConfiguration, IDictionary<string, object?> outputGetInfoOperation)
    {
        Dictionary<string, string[]>? supportedConfigValues = null;
        if (!outputGetInfoOperation.IsNullOrEmpty())
        {
            appLogger.LogOperationEnded($"Reading supported configuration data for {side} HI succeeded");

            if (outputGetInfoOperation["info"] is IDictionary<string, object?> infoData)
            {
                // Each info entry is cast to an object array and only its string elements are
                // kept. For example, ["volume_up", 3] becomes ["volume_up"].
                supportedConfigValues = infoData.ToDictionary(x => x.Key, x => ((object[])x.Value!).OfType<string>().ToArray());
            }
        }
        else
        {
            return Task.FromResult<ConfigurationData?>(null);
        }

        // The config_data entry must itself be a dictionary. Otherwise control falls through to
        // the failure log below.
        if (outputGetConfiguration.TryGetValue("config_data", out var rawOutputData))
        {
            if (rawOutputData is IDictionary<string, object?> rawData)
            {
                appLogger.LogOperationEnded($"Reading configuration data for {side} HI succeeded");
                var mappedRawData = MapRawData(rawData);
                // This may be null when the info held no recognised cases. The lookup below uses
                // ?. so that every item then gets null supported values.
                var mappedConfigValues = MapRawConfigValues(supportedConfigValues);
                if (!mappedRawData.IsNullOrEmpty())
                {
                    // The current value of each recognised case is paired with its supported
                    // actions. For example, {"tap_call_control": {"value": "accept_call"}} with
                    // info {"tap_call_control": ["accept_call", "none"]} gives TapCallControl →
                    // (AcceptCall, [AcceptCall, None]). A case missing from the info gets null.
                    var configurationData = mappedRawData.ToDictionary(pair => pair.Key, pair =>
                    {
                        UserInterfaceConfigurationEnums.UserInterfaceAction[]? configValues = null;
                        mappedConfigValues?.TryGetValue(pair.Key, out configValues);
                        return new ConfigurationItemValue(pair.Value, configValues);
                    });
                    return Task.FromResult<ConfigurationData?>(new ConfigurationData(configurationData));
                }
            }
        }

        // Reached when config_data is missing or not a dictionary, or when MapRawData found no
        // recognised case.
        appLogger.LogOperationFailed($"Reading configuration data for {side} HI failed");
        return Task.FromResult<ConfigurationData?>(null);
    }

    /// <summary>
    /// Converts the raw config_data entries into a case-to-action map. It returns null instead of
    /// an empty map, so the caller's IsNullOrEmpty check treats both the same.
    /// </summary>
    private Dictionary<UserInterfaceConfigurationEnums.UserInterfaceCase, UserInterfaceConfigurationEnums.UserInterfaceAction>? MapRawData(
        IDictionary<string, object?> rawData)
    {
        var mappedRawData = new Dictionary<UserInterfaceConfigurationEnums.UserInterfaceCase, UserInterfaceConfigurationEnums.UserInterfaceAction>();
        foreach (var (key, value) in rawData)
        {
            // Only entries whose value is a concrete Dictionary<string, object?> are used. Other
            // value shapes are silently skipped.
            if (value is Dictionary<string, object?> subDict)
            {
                var valueStr = subDict["value"] as string;
                if (valueStr != null)
                {
                    // Keys that ToUserInterfaceCase does not know are dropped. Unknown action
                    // strings are kept as Undefined.
                    var userInterfaceCase = ToUserInterfaceCase(key);
                    if (userInterfaceCase != null)
                    {
                        mappedRawData[userInterfaceCase.Value] = ToUserInterfaceAction(valueStr);
                    }
                }
            }
        }

        if (mappedRawData.IsNullOrEmpty())
        {
            appLogger.Debug("Error reading configuration values.");
            return null;
        }
        return mappedRawData;
    }

    /// <summary>
    /// Converts the supported-values table from the info output in the same way as MapRawData.
    /// Unknown case keys are dropped, and each action string is mapped one by one, so unknown ones
    /// stay in the array as Undefined.
    /// </summary>
    private Dictionary<UserInterfaceConfigurationEnums.UserInterfaceCase, UserInterfaceConfigurationEnums.UserInterfaceAction[]>? MapRawConfigValues(
        IDictionary<string, string[]>? rawData)
    {
        if(rawData.IsNullOrEmpty())
            return null;

        var mappedRawData = new Dictionary<UserInterfaceConfigurationEnums.UserInterfaceCase, UserInterfaceConfigurationEnums.UserInterfaceAction[]>();
        foreach (var (key, values) in rawData)
        {
            var userInterfaceCase = ToUserInterfaceCase(key);
            if (userInterfaceCase != null)
            {
                mappedRawData[userInterfaceCase.Value] = values
                    .Select(ToUserInterfaceAction)
                    .ToArray();
            }
        }

        if (mappedRawData.IsNullOrEmpty())
        {
            appLogger.Debug("Error reading configuration values.");
            return null;
        }
        return mappedRawData;
    }

    /// <summary>
    /// String matching here is exact and case-sensitive, so "Mute" maps to Undefined while "mute"
    /// maps to Mute.
    /// </summary>
    private static UserInterfaceConfigurationEnums.UserInterfaceAction ToUserInterfaceAction(string action)
    {
        return action switch
        {
            "accept_call" => UserInterfaceConfigurationEnums.UserInterfaceAction.AcceptCall,
            "end_call" => UserInterfaceConfigurationEnums.UserInterfaceAction.EndCall,
            "reject_call" => UserInterfaceConfigurationEnums.UserInterfaceAction.RejectCall,
            "none" => UserInterfaceConfigurationEnums.UserInterfaceAction.None,
            "enable" => UserInterfaceConfigurationEnums.UserInterfaceAction.Enable,
            "disable" => UserInterfaceConfigurationEnums.UserInterfaceAction.Disable,
            "terminate_auracast" => UserInterfaceConfigurationEnums.UserInterfaceAction.TerminateAuracast,
            "volume_up" => UserInterfaceConfigurationEnums.UserInterfaceAction.VolumeUp,
            "volume_down" => UserInterfaceConfigurationEnums.UserInterfaceAction.VolumeDown,
            "program_up" => UserInterfaceConfigurationEnums.UserInterfaceAction.ProgramUp,
            "program_down" => UserInterfaceConfigurationEnums.UserInterfaceAction.ProgramDown,
            "mute" => UserInterfaceConfigurationEnums.UserInterfaceAction.Mute,
            "shutdown" => UserInterfaceConfigurationEnums.UserInterfaceAction.Shutdown,
            "flight_mode" => UserInterfaceConfigurationEnums.UserInterfaceAction.FlightMode,
            "standard" => UserInterfaceConfigurationEnums.UserInterfaceAction.Standard,
            "turnaround" => UserInterfaceConfigurationEnums.UserInterfaceAction.Turnaround,
            _ => UserInterfaceConfigurationEnums.UserInterfaceAction.Undefined
        };
    }

    /// <summary>
    /// Returns null for any key not listed, which both mapping methods use as the signal to skip
    /// that entry.
    /// </summary>
    private static UserInterfaceConfigurationEnums.UserInterfaceCase? ToUserInterfaceCase(string action)
    {
        return action switch
        {
            "tap_call_control" => UserInterfaceConfigurationEnums.UserInterfaceCase.TapCallControl,
            "double_tap_LCUC2" => UserInterfaceConfigurationEnums.UserInterfaceCase.DoubleTapLcuc2,
            "double_tap_LCUC3" => UserInterfaceConfigurationEnums.UserInterfaceCase.DoubleTapLcuc3,
            "double_tap_LCUC1" => UserInterfaceConfigurationEnums.UserInterfaceCase.DoubleTapLcuc1,
            "double_tap_LCUC4" => UserInterfaceConfigurationEnums.UserInterfaceCase.DoubleTapLcuc4,
            "double_tap_LCUC5" => UserInterfaceConfigurationEnums.UserInterfaceCase.DoubleTapLcuc5,
            "double_tap_LCUC6" => UserInterfaceConfigurationEnums.UserInterfaceCase.DoubleTapLcuc6,
            "tsg_vc_config" => UserInterfaceConfigurationEnums.UserInterfaceCase.TsgVcConfig,
            _ => null
        };
    }
}
