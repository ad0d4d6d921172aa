using DryIoc;
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.EventBroker;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.BusinessLogic.AutoFit;
using AutoFitPrintData = Galmeria.Phoenix.BusinessLogic.AutoFitPrintData;

namespace Phoenix.ExternalMeasurement.Tests;

/// <summary>
/// The input levels the AutoFit REM graph's print (179) asks the AutoFit manager (214) for, on the fitted session of
/// <see cref="ExternalMeasurementTests"/>.
/// </summary>
public class AutoFitMeasuredLevelsTests
{
    private sealed class NoListener : AbstractEventBroker
    {
    }

    /// <summary>
    /// The right ear's saved automatic and manual measurements at 65 dB give that level once each.
    /// </summary>
    [Fact]
    public void TheRightEarsMeasuredLevelsAreListedOnce()
    {
        var container = ExternalMeasurementTests.ComposeContainer(new NoListener());
        var storage = container.Resolve<ISessionStorage>();
        Assert.True(storage.TryGetSessionForWrite(ExternalMeasurementTests.SessionId, out var write));
        using (write)
        {
            write.Session.ClientData.ClinicalPatient.AutoFitPrintData = new Sideable<AutoFitPrintData>
            {
                Right = new AutoFitPrintData { REAGInputLevel = 65, REAGMeasuredOutput = new Spectrum(), REAGManualInputLevel = 65, REAGManualMeasuredOutput = new Spectrum() },
            };
            write.Commit();
        }

        var manager = container.Resolve<IAutoFitManager>();

        Assert.Equal(new[] { 65 }, manager.GetAutomaticMeasuredInputLevels(ExternalMeasurementTests.SessionId, RemProcedure.AutoFit).Right);
        Assert.Equal(new[] { 65 }, manager.GetManualMeasuredInputLevels(ExternalMeasurementTests.SessionId, RemProcedure.AutoFit).Right);
    }
}
