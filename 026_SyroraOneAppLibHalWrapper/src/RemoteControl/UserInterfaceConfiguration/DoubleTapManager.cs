/*
 * Exposes the double-tap call-control setting per side by reading and writing the DoubleTap
 * configuration element. Support depends on the "user_interface_configuration" service.
 */
using Syrora.OneApp.Lib.Hal.Session.Contracts;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.UserInterfaceConfiguration;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Infrastructure;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.UserInterfaceConfiguration;

internal sealed class DoubleTapManager : IDoubleTapManager
{
    private readonly IConfigurationController _configurationController;
    private readonly IUtlSupportController _utlSupportController;

    public DoubleTapManager(IConfigurationController configurationController, IUtlSupportController utlSupportController)
    {
        _configurationController = configurationController;
        _utlSupportController = utlSupportController;
    }

    public async Task<HiData<bool?>> GetState()
    {
        var configuration = await _configurationController.GetConfiguration();

        // A side whose configuration is null reports null, the same as a side whose value is
        // unset.
        return new HiData<bool?>(configuration.Left?.TapCallControl, configuration.Right?.TapCallControl);
    }

    public Task<bool> SetState(HiData<bool?> value, CancellationToken token)
    {
        // The values are passed through unchanged, including any null sides, with DoubleTap as the
        // element.
        return _configurationController.SetConfiguration(ConfigurationElement.DoubleTap, value, token);
    }

    public bool IsSupported()
    {
        // Passes version 1.0 along with the service name when checking support.
        return _utlSupportController.ServiceSupported("user_interface_configuration", new Version(1, 0));
    }
}
