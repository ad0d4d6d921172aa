using DryIoc;
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.AutoFit;
using Galmeria.Phoenix.BusinessLogic.EventBroker;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.HardwareAbstraction.RemSystemManager;

namespace Phoenix.ExternalMeasurement.Tests;

/// <summary>
/// The REM targets of an AutoFit session (214's target source) on the fitted session of <see cref="ExternalMeasurementTests"/>,
/// as the program's start composes the AutoFit manager and the response engine (259).
/// </summary>
public class AutoFitTargetTests
{
    private const string SessionId = ExternalMeasurementTests.SessionId;

    private sealed class NoListener : AbstractEventBroker
    {
    }

    /// <summary>
    /// An insertion-gain AutoFit session whose rationale (the instrument's NAL-NL2) the REM system does not supply: the
    /// target source computes the gain target of each level (speech) and of the MPO level (pure tone) itself.
    /// </summary>
    [Fact]
    public void AnInsertionGainSessionComputesTheTargetOfARationaleTheRemSystemDoesNotSupply()
    {
        var container = ExternalMeasurementTests.ComposeContainer(new NoListener());
        // The application's Noah module accessor (no Noah module here; the REM session is not connected to one).
        container.RegisterInstance(NoahRemActivityTests.Recorder<INoahModuleAccessor>.Create().Proxy);
        // The instruments' connect gives the session its temporary data, which the AutoFit session keeps its state in.
        Assert.True(container.Resolve<ISessionStorage>().TryGetSessionForWrite(SessionId, out var write));
        using (write)
        {
            write.Session.TemporaryData = new GenericSystemData();
            write.Commit();
        }

        container.Resolve<IAutoFitManager>().OpenSession(SessionId, RemProcedure.InsertionGain);

        var graph = (AutoFitGraphData)container.Resolve<ISessionStorage>().GetSessionForRead(SessionId).TemporaryData.GetBinauralValue(nameof(AutoFitGraphData));
        Assert.Contains(graph.RemTargets, t => t.Id.Side == StrictSide.Left && t.Id.InputLevelValue == 65 && t.Spectrum.Values.Length > 0);
        Assert.Contains(graph.RemTargets, t => t.Id.Side == StrictSide.Left && t.Id.InputLevelValue == 90 && t.Spectrum.Values.Length > 0);
    }
}
