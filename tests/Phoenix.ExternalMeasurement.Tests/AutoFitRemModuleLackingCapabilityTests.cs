using DryIoc;
using Galmeria.Phoenix.BusinessLogic.AutoFit;
using Galmeria.Phoenix.BusinessLogic.EventBroker;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit;

namespace Phoenix.ExternalMeasurement.Tests;

public class AutoFitRemModuleLackingCapabilityTests
{
    private sealed class NoListener : AbstractEventBroker
    {
    }

    /// <summary>
    /// Connected to the Noah REM module (<see cref="AutoFitRemModuleTests"/>), the AutoFit screens ask capabilities the module
    /// has no counterpart for (174's max SPL instruction, the manual aided step's input levels): they are not supported, as
    /// without a REM session.
    /// </summary>
    [Fact]
    public void CapabilitiesTheRemModuleLacksAreNotSupported()
    {
        var (container, _, _) = AutoFitRemModuleTests.Connect(new NoListener());
        var manager = container.Resolve<IAutoFitManager>();

        Assert.Equal(AutoFitCapabilityValue.NotSupported, manager.GetAutoFitCapabilityValue(ExternalMeasurementTests.SessionId, AutoFitCapability.IceAutomat));
        Assert.Equal(AutoFitCapabilityValue.NotSupported, manager.GetAutoFitCapabilityValue(ExternalMeasurementTests.SessionId, AutoFitCapability.AudiometricSignalGenerator));
    }
}
