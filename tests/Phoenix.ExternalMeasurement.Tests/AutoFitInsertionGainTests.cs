using DryIoc;
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.AutoFit;
using Galmeria.Phoenix.BusinessLogic.EventBroker;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;

namespace Phoenix.ExternalMeasurement.Tests;

/// <summary>
/// The AutoFit insertion-gain procedure (the procedure 174's REM start screen chooses) through the AutoFit manager (214) as
/// the program's start composes it, on the fitted session of <see cref="ExternalMeasurementTests"/>.
/// </summary>
public class AutoFitInsertionGainTests
{
    private const string SessionId = ExternalMeasurementTests.SessionId;

    private sealed class NoListener : AbstractEventBroker
    {
    }

    /// <summary>
    /// The client's AutoFit print data holds an aided insertion-gain measurement: the report asks for the AutoFit
    /// (insertion-gain) results, as the PDF report's task generator does, and shows them.
    /// </summary>
    [Fact]
    public void TheReportShowsTheAidedInsertionGainResults()
    {
        var container = ExternalMeasurementTests.ComposeContainer(new NoListener());
        Assert.True(container.Resolve<ISessionStorage>().TryGetSessionForWrite(SessionId, out var write));
        using (write)
        {
            write.Session.ClientData.ClinicalPatient.AutoFitPrintData = new Sideable<AutoFitPrintData> { Left = new AutoFitPrintData
            {
                REAGMeasuredInput = new Spectrum { Frequencies = [500, 1000], Values = [60, 62] },
            } };
            write.Commit();
        }

        Assert.True(container.Resolve<IAutoFitManager>().HasAutoFitPrintReportResults(SessionId, RemProcedure.AutofitGoal));
    }
}
