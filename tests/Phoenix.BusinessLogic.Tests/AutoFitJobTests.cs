/*
 * Two checks on the AutoFit engine composed over product models with no constants or variants.
 * With no unaided curve stored in the session's temporary data, GetUnaidedCurve returns the
 * client's measured REUG. GetTubeCalibration, reading output and input spectra stored in that
 * temporary data, gives the same result when it is read twice.
 */
using System.Xml.Linq;
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.AutoFitEngine;
using Microsoft.Extensions.DependencyInjection;
using Syrora.MpConfig;

namespace Phoenix.BusinessLogic.Tests;

public class AutoFitJobTests
{
    [Fact]
    public void WithoutAnUnaidedSpeechmappingTheAutoFitShowsTheClientsMeasuredRealEarUnaidedGain()
    {
        using var provider = ExportComposition.Compose(
            services => services.AddProductModels(new Dictionary<string, object>(), new Dictionary<string, string[]>()));
        // Non-integer values, which the test expects to come back unchanged as the curve's gain
        // values.
        var measured = new Spectrum { Frequencies = new double[] { 500, 1000, 2000, 4000 }, Values = new double[] { 1.1, 1.4, 3.9, 4.5 } };
        var session = new SessionData
        {
            SessionId = "session-a",
            TemporaryData = new GenericSystemData(),
            ClientData = new ClientData
            {
                ClinicalPatient = new ClinicalPatient
                {
                    RealEarData = new Sideable<RealEarData> { Left = new RealEarData { DataOriginREUG = RealEarDataOrigin.ManualMeasurement, MeasuredREUG = measured } },
                },
            },
        };

        var unaided = provider.GetRequiredService<IAutoFitEngine>().GetUnaidedCurve(session, StrictSide.Left);

        Assert.Equal(AutoFitAidedCurveType.Unaided, unaided.AidedCurveType);
        // The returned values must equal the measured REUG exactly, element by element.
        Assert.Equal(measured.Values, unaided.RemGain.Values.Values);
    }

    [Fact]
    public void TheTubeCalibrationIsTheSameEachTimeItIsRead()
    {
        using var provider = ExportComposition.Compose(
            services => services.AddProductModels(new Dictionary<string, object>(), new Dictionary<string, string[]>()));
        var frequencies = new double[] { 500, 1000, 2000, 4000 };
        var session = new SessionData { SessionId = "session-a", TemporaryData = new GenericSystemData() };
        // Output and input spectra for the left side are stored binaurally under
        // "AutoFitGraphData" for this session id. The calibration is output minus input: 70−65=5,
        // 72−65=7, 74−65=9, 76−65=11.
        session.TemporaryData.SetBinauralValue(new AutoFitGraphData
        {
            TubeCalibration = new[]
            {
                new AutoFitSpectrum(AutoFitInputLevel.Medium, 0, StrictSide.Left, AutoFitSpectrumType.Output, AutoFitProcedure.InsertionGain,
                    new Spectrum { Frequencies = frequencies, Values = new double[] { 70, 72, 74, 76 } }),
                new AutoFitSpectrum(AutoFitInputLevel.Medium, 0, StrictSide.Left, AutoFitSpectrumType.Input, AutoFitProcedure.InsertionGain,
                    new Spectrum { Frequencies = frequencies, Values = new double[] { 65, 65, 65, 65 } }),
            },
        }, "AutoFitGraphData", session.SessionId);
        var engine = provider.GetRequiredService<IAutoFitEngine>();

        // This first result is discarded. The second read must still give 5, 7, 9, 11, so reading
        // must leave the stored spectra as they were.
        engine.GetTubeCalibration(session, StrictSide.Left);
        var calibration = engine.GetTubeCalibration(session, StrictSide.Left);

        Assert.Equal(new double[] { 5, 7, 9, 11 }, calibration.Values.Values);
    }
}
