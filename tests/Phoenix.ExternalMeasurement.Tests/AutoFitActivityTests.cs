using Galmeria.Phoenix.BusinessLogic.AutoFit;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit;
using Galmeria.Phoenix.HardwareAbstraction.RemSystemManager;

namespace Phoenix.ExternalMeasurement.Tests;

/// <summary>
/// The REM activity an AutoFit measurement step (214 PerformMeasurementStep) asks the REM system for: the aided
/// measurement 174's AidedMeasurementCore starts is an automatic aided measurement, whose results 214's REM callback reads.
/// </summary>
public class AutoFitActivityTests
{
    [Fact]
    public void TheAidedMeasurementIsAnAutomaticAidedMeasurementActivity()
    {
        Assert.Equal(RemActivityType.AutoAidedMeasurement, RemProcedure.AutoFit.ConvertToRemActivityType(AutoFitMeasurementType.Aided));
        Assert.Equal(RemActivityType.AutoAidedMeasurement, RemProcedure.AutoFit.ConvertToRemActivityType(AutoFitMeasurementType.RealEar));
    }
}
