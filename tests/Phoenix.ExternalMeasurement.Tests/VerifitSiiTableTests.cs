namespace Phoenix.ExternalMeasurement.Tests;

public partial class ExternalMeasurementTests
{
    /// <summary>
    /// The SII table of the Verifit screen (179 SiiTableViewModel asks the manager for it) lists each side at the fitter's
    /// soft level (55 dB) and at the average and loud levels the Verifit measurements use (65 and 75 dB).
    /// </summary>
    [Fact]
    public void The_sii_table_lists_the_soft_average_and_loud_levels()
    {
        var (manager, queue, _) = Compose(new RecordingEventBroker());
        Run(queue, () => manager.OpenSession(SessionId));

        var table = manager.GetSiiMeasurements(SessionId);

        Assert.Equal([55, 65, 75, 55, 65, 75], table.Select(row => row.LevelValue));
        Assert.Equal(["Soft55", "Avg65", "Loud75"], table.Where(row => row.Side == Galmeria.Phoenix.StrictSide.Left).Select(row => row.Level));
    }
}
