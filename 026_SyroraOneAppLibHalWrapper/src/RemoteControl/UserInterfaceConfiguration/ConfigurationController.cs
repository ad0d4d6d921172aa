/*
 * Passes user-interface configuration reads and writes to the command executor. A read failure
 * becomes a default value instead of an exception, and a write becomes a success flag.
 */
using System.Reactive;
using Syrora.OneApp.Lib.Hal.Session.Contracts;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.UserInterfaceConfiguration.Command;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.UserInterfaceConfiguration;

internal sealed class ConfigurationController : IConfigurationController
{
    private readonly IHiCommandExecutor _commandExecutor;

    public ConfigurationController(IHiCommandExecutor commandExecutor)
    {
        _commandExecutor = commandExecutor;
    }

    public async Task<HiData<ConfigurationData>> GetConfiguration()
    {
        var result = await _commandExecutor.ExecuteAsync<IGetConfigurationCommand, Unit, HiData<ConfigurationData>>(
            Unit.Default);

        // On failure, both sides carry default, which is null for ConfigurationData.
        return result.GetResultOrDefault(new HiData<ConfigurationData>(default, default));
    }

    public async Task<bool> SetConfiguration(ConfigurationElement element, HiData<bool?> configuration,
        CancellationToken token)
    {
        // Each side's requested value is paired with the same element, so one command carries the
        // whole write.
        var result = await _commandExecutor.ExecuteAsync<ISetConfigurationCommand, HiData<ConfigurationDataInput>>(
            configuration.Select(isEnabled => new ConfigurationDataInput(element, isEnabled)), token);

        // Any result other than Success, including a partial one, reports false.
        return result.ResultType == ResultType.Success;
    }
}
