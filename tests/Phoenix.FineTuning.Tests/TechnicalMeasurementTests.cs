using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.BusinessLogic.TechnicalMeasurementManager;
using Microsoft.Extensions.DependencyInjection;

namespace Phoenix.FineTuning.Tests;

public class TechnicalMeasurementTests
{
    private const string SessionId = "fitting-2";

    [Fact]
    public void EnteringTechnicalMeasurementModeStartsTheSideInOffOnItsMediumConnection()
    {
        var broker = new RecordingEventBroker();
        using var provider = Composition.FittingBusinessLogic(broker);
        var mediumStorage = provider.GetRequiredService<IMediumConnectionStorage>();
        var manager = provider.GetRequiredService<ITechnicalMeasurementManager>();
        Assert.True(mediumStorage.TryGetOrCreateMediumConnectionForWrite("medium-2", out var create));
        using (create)
        {
            create.Session.MediumConnectionId = "medium-2";
            create.Session.FittingSessionId = SessionId;
            create.Commit();
        }

        manager.Initialize(SessionId, StrictSide.Right);

        Assert.Equal(TechnicalMode.Off, manager.GetCurrentSetting(SessionId, StrictSide.Right));
        Assert.Equal(TechnicalMode.Off, mediumStorage.FindMediumConnectionForRead(SessionId).CurrentTechnicalMode.Right);
        Assert.Equal(new[] { (StrictSide.Right, TechnicalMode.Off) }, broker.TechnicalModesInitialized);
        Assert.Equal(Enum.GetValues<TechnicalMode>(), manager.GetAvailableSettings(SessionId, StrictSide.Right));
    }
}
