using DryIoc;
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.EventBroker;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.RealEarMeasurement;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;

namespace Phoenix.ExternalMeasurement.Tests;

/// <summary>
/// REM mode through the real-ear measurement manager (214) as the program's start composes it, on the fitted session of
/// <see cref="ExternalMeasurementTests"/>.
/// </summary>
public class RemModeTests
{
    private const string SessionId = ExternalMeasurementTests.SessionId;

    private sealed class NoListener : AbstractEventBroker
    {
    }

    /// <summary>
    /// The REM settings screen opens REM mode with the speech-in-quiet preset, which keeps the REM trimmers' values from
    /// before to restore; its close deactivates REM mode, which restores them.
    /// </summary>
    [Fact]
    public void TheRemSettingsScreenActivatesAndDeactivatesRemMode()
    {
        var container = ExternalMeasurementTests.ComposeContainer(new NoListener());
        var rem = container.Resolve<IRealEarMeasurementManager>();
        object Snapshot() => container.Resolve<ISessionStorage>().GetSessionForRead(SessionId).TemporaryData?.GetBinauralValue(nameof(RealEarMeasurementBinauralData));

        rem.Activate(SessionId, ProgramSlot.Program1, RealEarMeasurementDefaultSetting.SpeechInQuiet);
        Assert.NotNull(Snapshot());
        rem.Deactivate(SessionId);
        Assert.Null(Snapshot());
    }
}
