using Syrora.MpHal.FeedbackPathAnalyzerManager;
using Syrora.MpHal.HIConnectionManager;

namespace DeviceLayer.Managers.Tests;

public class FeedbackPathTests
{
    [Fact]
    public async Task Background_noise_and_feedback_risk_are_measured_on_the_instrument()
    {
        var host = new Host();
        var port = await host.ConnectAsync(ConnectionOption.Exclusive);
        var analyzer = host.Get<IFeedbackPathAnalyzerManager>();
        // The compressor's input levels per band and the anti-feedback risk indication (High) the instrument measures.
        host.Device.WriteRam([1, 2], 48, [30, 42, 36, 28, 2]);

        var noise = await analyzer.GetBackgroundNoiseLevelAsync("session", port);
        var risk = await analyzer.GetFeedbackRiskIndicationAsync("session", port);

        // The analyzer takes the loudest band.
        Assert.Equal((42.0, "High"), (noise, risk[port]));
    }
}
