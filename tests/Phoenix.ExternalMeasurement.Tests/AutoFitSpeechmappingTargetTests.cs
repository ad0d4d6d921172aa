using DryIoc;
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.AutoFit;
using Galmeria.Phoenix.BusinessLogic.EventBroker;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;

namespace Phoenix.ExternalMeasurement.Tests;

/// <summary>
/// Opening a speech-mapping AutoFit (the AutoFit manager, 214, connected to the recorded Noah REM module as in
/// <see cref="AutoFitRemModuleTests"/>).
/// </summary>
public class AutoFitSpeechmappingTargetTests
{
    private const string SessionId = ExternalMeasurementTests.SessionId;

    private sealed class NoListener : AbstractEventBroker
    {
    }

    /// <summary>
    /// The target source computes the output target of each level in the real-ear aided environment.
    /// </summary>
    [Fact]
    public void OpeningASpeechmappingSessionGivesItsTargets()
    {
        var (container, _, _) = AutoFitRemModuleTests.Connect(new NoListener(), RemProcedure.Speechmapping);

        var graph = (AutoFitGraphData)container.Resolve<ISessionStorage>().GetSessionForRead(SessionId).TemporaryData.GetBinauralValue(nameof(AutoFitGraphData));
        Assert.Contains(graph.RemTargets, t => t.Id.Side == StrictSide.Left && t.Id.Procedure == AutoFitProcedure.Speechmapping && t.Spectrum.Values.Length > 0);
    }
}
