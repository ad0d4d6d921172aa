using System.Xml.Linq;
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.FeedbackMeasurementManager;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Microsoft.Extensions.DependencyInjection;

namespace Phoenix.FineTuning.Tests;

public class FeedbackTests
{
    private const string SessionId = "fitting-feedback";

    private static readonly XElement MeasurementConfiguration = XElement.Parse(
        "<FeedbackMeasurementManager><Configuration><CanNeverAbort value=\"false\" />" +
        "<NoiseRatingConfiguration><NoiseRating value=\"Low\" min=\"0\" max=\"90\" /></NoiseRatingConfiguration>" +
        "<TrimmerLocators /></Configuration></FeedbackMeasurementManager>");

    [Fact]
    public async Task TheBackgroundNoiseIsMeasuredOnTheInstrumentBeforeAFeedbackMeasurement()
    {
        var host = await Composition.ConnectedFittingSessionAsync(SessionId, new Dictionary<(string, string), XElement>() { [("FeedbackMeasurementManager", "FeedbackMeasurementManager")] = MeasurementConfiguration }, typeof(DateTimeProvider).Assembly);
        var manager = host.Get<IFeedbackMeasurementManager>();
        // The compressor's input level per band, as the instrument measures it.
        host.Device.WriteRam([1, 2], 48, [30, 42, 36, 28]);

        // The noise meter polls: a call starts a measurement on the instrument and reports the latest reading.
        var first = manager.GetNoiseLevel(SessionId);
        await DeviceLayer.Managers.Tests.Host.WaitUntilAsync(() => manager.GetNoiseLevel(SessionId).Value > 0);

        // The loudest band.
        Assert.True(first.IsSuccess);
        Assert.Equal(42.0, manager.GetNoiseLevel(SessionId).Value);
    }
}
