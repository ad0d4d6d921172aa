using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;
using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade.Comparison;
using Galmeria.Phoenix.HalDataTypes;

namespace Phoenix.Managers.Tests;

/// <summary>
/// Device data and data-logging counters as the hardware facade (227) compares and extracts them.
/// </summary>
public class FacadeDataTests
{
    /// <summary>
    /// A device whose end-user settings lack the global scope fails the comparison; both devices keep their fitting ids.
    /// </summary>
    [Fact]
    public void AFailedComparisonLeavesBothFittingIds()
    {
        DeviceData Device(params EusEntry[] scopes) => new() { FittingId = Guid.NewGuid(), EndUserSettings = new DictionaryProperty("eus", scopes.ToList()) };
        var x = Device(new EusEntry("global", new DictionaryProperty("global", new List<EusEntry>())));
        var y = Device();
        var (xId, yId) = (x.FittingId, y.FittingId);

        Assert.ThrowsAny<InvalidOperationException>(() => DeviceDataComparison.AreDeviceDataEqualWithoutFittingIdAndVolatileEndUserSettings(x, y, []));

        Assert.Equal((xId, yId), (x.FittingId, y.FittingId));
    }

    /// <summary>
    /// A comparison on one shared setting leaves the settings object a device held, which others may hold too, with all its
    /// settings.
    /// </summary>
    [Fact]
    public void AComparisonLeavesTheEndUserSettingsWhole()
    {
        DeviceData Device() => new() { EndUserSettings = new DictionaryProperty("eus", [new EusEntry("global", new DictionaryProperty("global",
            [new EusEntry("a", new DictionaryProperty("a", [new EusEntry("value", new IntProperty("value", 1))])), new EusEntry("b", new IntProperty("b", 2))]))]) };
        var (x, y) = (Device(), Device());
        var settings = x.EndUserSettings;

        Assert.True(DeviceDataComparison.AreDeviceDataEqualWithoutFittingIdAndVolatileEndUserSettings(x, y, ["a"]));

        Assert.Equal(["a", "b"], ((DictionaryProperty)settings["global"]).Value.Select(entry => entry.Key));
    }

    /// <summary>
    /// Counters without usage durations are patched from the on-time: 10000 s since the last session is 2 to 4 hours.
    /// </summary>
    [Fact]
    public void UsageDurationsMissingFromTheCountersArePatchedFromTheOnTime()
    {
        Dictionary<string, object> OnTime(uint seconds) => new() { ["on-time"] = new Dictionary<string, object> { ["value"] = seconds } };

        var durations = new ExtractDataLoggingCounters().GetUsageDurationCounters(OnTime(1000), OnTime(11000));

        Assert.Equal(new ulong[] { 0, 0, 1, 0, 0, 0, 0 }, durations.Duration);
    }
}
