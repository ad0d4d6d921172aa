using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;

namespace Phoenix.BusinessLogic.Tests;

/// <summary>
/// The prescription's legalizer limits read the client's RECD (254 GetRECD) by the origin the session holds: a client
/// profile without real-ear data loads with the manufacturer's default values (243), a new session starts not measured
/// (267), and fresh real-ear data hold the enum's default (214 AudiometricDataContext); all are prescribed with the
/// predicted RECD, as a client without real-ear data is. A RECD the office's real-ear
/// measurement entered (243: Manual) is prescribed as the measured one.
/// </summary>
public class RealEarOriginPrescriptionTests
{
    private static double[] FeedbackLimit(RealEarDataOrigin? origin, Spectrum? measured = null)
    {
        var client = FirstFitJobTests.Client();
        client.RealEarData = origin == null ? null : new Sideable<RealEarData> { Left = new RealEarData { DataOriginRECD = origin.Value, DataOriginREUG = origin.Value, MeasuredRECD = measured, RECDMeasurementSetup = RECDMeasurementSetup.ITEFoamPlug } };
        return PrescriptionJobTests.FirstFit(client).Single(u => u.Name == "AntiFeedback").VectorDouble.Single(v => v.Name == "FeedbackLimit").Value;
    }

    [Theory]
    [InlineData(RealEarDataOrigin.ManufacturerDefaultValuesRecd)]
    [InlineData(RealEarDataOrigin.NotMeasured)]
    [InlineData(default(RealEarDataOrigin))]
    public void AClientWithoutAMeasuredRecdIsPrescribedWithThePredictedRecd(RealEarDataOrigin origin)
    {
        Assert.Equal(FeedbackLimit(null), FeedbackLimit(origin));
    }

    [Fact]
    public void ARecdEnteredInTheOfficeIsPrescribedAsTheMeasuredOne()
    {
        var measured = new Spectrum { Frequencies = new double[] { 250, 500, 1000, 2000, 4000 }, Values = new double[] { 5, 8, 10, 14, 18 } };
        Assert.Equal(FeedbackLimit(RealEarDataOrigin.ManualMeasurement, measured), FeedbackLimit(RealEarDataOrigin.Manual, measured));
    }
}
