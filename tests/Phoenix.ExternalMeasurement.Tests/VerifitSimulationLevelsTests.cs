namespace Phoenix.ExternalMeasurement.Tests;

public partial class ExternalMeasurementTests
{
    /// <summary>
    /// The Verifit measurement step (179) asks the manager for the levels of an automatic simulation: the fitter's soft
    /// level (a preference of 65 dB) and the mandatory average and loud levels, by the level names the measurements are
    /// keyed by (Avg65, not another name of that level).
    /// </summary>
    [Fact]
    public void The_automatic_simulation_offers_the_soft_average_and_loud_levels()
    {
        var (manager, queue, sessions) = Compose(new RecordingEventBroker());
        Assert.True(sessions.TryGetSessionForWrite(SessionId, out var write));
        using (write)
        {
            write.Session.HcpPreferences.RemSoftInputLevel = 65;
            write.Commit();
        }

        Run(queue, () => manager.OpenSession(SessionId));

        var levels = manager.GetSimulationLevels(SessionId, Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit.MeasurementType.Automatic);

        Assert.Equal(["Avg65", "Avg65", "Loud75"], levels.Select(level => level.Key));
    }
}
