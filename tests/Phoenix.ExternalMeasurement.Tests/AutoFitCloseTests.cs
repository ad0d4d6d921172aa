using DryIoc;
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.EventBroker;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using AutoFitPrintData = Galmeria.Phoenix.BusinessLogic.AutoFitPrintData;

namespace Phoenix.ExternalMeasurement.Tests;

/// <summary>
/// Closing an insertion-gain AutoFit (the AutoFit manager, 214, connected to the recorded Noah REM module as in
/// <see cref="AutoFitRemModuleTests"/>) with its automatic results saved.
/// </summary>
public class AutoFitCloseTests
{
    private const string SessionId = ExternalMeasurementTests.SessionId;

    private sealed class NoListener : AbstractEventBroker
    {
    }

    /// <summary>
    /// The automatic aided measurement is done on the left (its instrument and print-data snapshots taken); the close
    /// saving the automatic results stores the insertion-gain and in-situ targets the response engine (259) computes in
    /// the client's AutoFit print data.
    /// </summary>
    [Fact]
    public void SavingTheAutomaticResultsStoresTheInsertionGainTargetsForPrint()
    {
        var (container, _, _) = AutoFitRemModuleTests.Connect(new NoListener());
        var storage = container.Resolve<ISessionStorage>();
        Assert.True(storage.TryGetSessionForWrite(SessionId, out var write));
        using (write)
        {
            // What the REM system's report of the automatic flow's last measurement leaves.
            var state = (AutoFitManagerState)write.Session.TemporaryData.GetBinauralValue(nameof(AutoFitManagerState));
            state.IsAidedMeasurementDone.Left = true;
            state.HIConfigurationSnapshots[SnapshotType.AfterAutomaticMeasurement] = state.HIConfigurationSnapshots[SnapshotType.AutoFitInit];
            state.AutoFitPrintDataSnapshot.Left = new AutoFitPrintData();
            write.Commit();
        }

        container.Resolve<IAutoFitManager>().ApplyResults(SessionId, new Sideable<CloseStatus> { Left = new CloseStatus { ApplyMeasurement = true } });

        var print = storage.GetSessionForRead(SessionId).ClientData.ClinicalPatient.AutoFitPrintData.Left;
        Assert.NotEmpty(print.REAGTarget.Values);
        Assert.NotEmpty(print.REAGTargetResponse.Values);
    }
}
