using DryIoc;
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.AutoFit;
using Galmeria.Phoenix.BusinessLogic.EventBroker;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;

namespace Phoenix.ExternalMeasurement.Tests;

/// <summary>
/// Starting a speech-mapping AutoFit's aided measurement (the AutoFit manager, 214, connected to the recorded Noah REM
/// module as in <see cref="AutoFitRemModuleTests"/>).
/// </summary>
public class AutoFitSpeechmappingPrintTests
{
    private const string SessionId = ExternalMeasurementTests.SessionId;

    private sealed class NoListener : AbstractEventBroker
    {
    }

    /// <summary>
    /// An automatic aided measurement of the left side keeps the client's initial REUG for the printed REUG graph.
    /// </summary>
    [Fact]
    public void AnAutomaticSpeechmappingStartKeepsTheReugForPrint()
    {
        var (container, _, _) = AutoFitRemModuleTests.Connect(new NoListener(), RemProcedure.Speechmapping);
        var reug = new Spectrum { Frequencies = [500, 1000], Values = [3, 5] };
        Assert.True(container.Resolve<ISessionStorage>().TryGetSessionForWrite(SessionId, out var write));
        using (write)
        {
            // What the session's open takes from the client's measured REUG.
            ((AutoFitGraphData)write.Session.TemporaryData.GetBinauralValue(nameof(AutoFitGraphData))).ReugInitial.Left = reug;
            write.Commit();
        }

        var manager = container.Resolve<IAutoFitManager>();
        manager.StartAidedMeasurement(SessionId, new RemMeasurementConfiguration
        {
            Side = [StrictSide.Left], MeasurementType = AutoFitMeasurementType.RealEar, GainAdjustmentMode = GainAdjustmentMode.AutomaticAdjustment, InputLevels = [65],
        });

        Assert.Equal(reug.Values, manager.GetPrintReug(SessionId).Left.Values);
    }
}
