using DryIoc;
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.AutoFit;
using Galmeria.Phoenix.BusinessLogic.EventBroker;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;

namespace Phoenix.ExternalMeasurement.Tests;

/// <summary>
/// Finishing a speech-mapping AutoFit (the AutoFit manager, 214, connected to the recorded Noah REM module as in
/// <see cref="AutoFitRemModuleTests"/>).
/// </summary>
public class AutoFitSpeechmappingUsageTests
{
    private const string SessionId = ExternalMeasurementTests.SessionId;

    private sealed class NoListener : AbstractEventBroker
    {
    }

    /// <summary>
    /// The data-collected usage event of a speech-mapping AutoFit applied on the left carries the gain correction the
    /// speech-mapping adjustment made (the client's real-ear data holds no insertion-gain correction).
    /// </summary>
    [Fact]
    public void FinishingASpeechmappingAutoFitRecordsItsCorrection()
    {
        var (container, _, _) = AutoFitRemModuleTests.Connect(new NoListener(), RemProcedure.Speechmapping);
        var directory = AutoFitRemModuleTests.StartUsageLogging(container);
        Assert.True(container.Resolve<ISessionStorage>().TryGetSessionForWrite(SessionId, out var write));
        using (write)
        {
            // What a speech-mapping session's adjustment step and close leave.
            var state = (AutoFitManagerState)write.Session.TemporaryData.GetBinauralValue(nameof(AutoFitManagerState));
            state.Correction.Left = new Spectrum { Frequencies = [500, 1000], Values = [3.25, 4.75] };
            write.Session.ClientData.ClinicalPatient.SpeechmappingPrintData = new Sideable<SpeechmappingPrintData> { Left = new SpeechmappingPrintData { AidedMeasurements = [] } };
            write.Commit();
        }

        container.Resolve<IAutoFitManager>().FinishAutoFit(SessionId, new Sideable<bool> { Left = true }, new Sideable<bool> { Left = false });

        var collected = Assert.Single(AutoFitRemModuleTests.SavedUsageEvents(directory), text => text.Contains("AutoFitDataCollectedEvent"));
        Assert.Contains("4.75", collected);
    }
}
