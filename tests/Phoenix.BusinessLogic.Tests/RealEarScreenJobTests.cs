/*
 * Exercises the real-ear engine together with the clinical data manager's REUG and RECD screens on
 * session-1 of a composed container. Sessions are seeded through a storage write transaction, and
 * curves are stored with SetClientREUGData. Results are read back both as screen data and by
 * passing the stored RealEarData to GetREUG. Expected values come from the engine's own
 * predictions, so the tests fix how setup, angle and rationale combine rather than any absolute
 * curve.
 */
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ClientManager;
using Galmeria.Phoenix.BusinessLogic.EventBroker;
using Galmeria.Phoenix.BusinessLogic.RealEarEngine;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Microsoft.Extensions.DependencyInjection;

namespace Phoenix.BusinessLogic.Tests;

public class RealEarScreenJobTests
{
    /// <summary>
    /// Rationale identifiers passed to every engine call below. Two of the tests also seed them as
    /// the fitter's adult default.
    /// </summary>
    private const string NalNl2 = "FVM.FittingRationale.NALNL2";
    private const string Dsl = "FVM.FittingRationale.DSL50aAdult";

    [Fact]
    public void NewClientsReugIsPredictedAndTheScreensMeasuredCurvesAreThePrescriptionsReug()
    {
        using var provider = ComposeWithAdultClient(NalNl2);
        var storage = provider.GetRequiredService<ISessionStorage>();
        var manager = provider.GetRequiredService<IClinicalDataManager>();
        var engine = provider.GetRequiredService<IRealEarEngine>();
        var expected = engine.GetPredictedREUG(null, 600, NalNl2, FreeFieldAngle.Zero);
        // A new client's stored left real-ear data must give the same REUG as data whose origin is
        // explicitly Predicted, so the session starts on the prediction.
        var predicted = engine.GetREUG(null, storage.GetSessionForRead("session-1").ClientData.ClinicalPatient.RealEarData.Left, 600, NalNl2);
        Assert.Equal(engine.GetREUG(null, new RealEarData { DataOriginREUG = RealEarDataOrigin.Predicted }, 600, NalNl2).Values, predicted.Values);

        var measured = new Spectrum { Frequencies = new double[] { 500, 1000, 2000, 3000, 4000 }, Values = new double[] { 2, 3, 12, 16, 13 } };
        // Left is measured at 0 degrees and right at 45 degrees, both with the same curve, so the
        // two sides show what the setup angle alone changes.
        StoreMeasuredReug(manager, measured, REUGMeasurementSetup.RealEar_MicrophonePointedToward0Degrees_BTE, REUGMeasurementSetup.RealEar_MicrophonePointedToward45Degrees_BTE);

        var shown = manager.GetClientREUGData("session-1");
        Assert.Equal(RealEarDataOrigin.Measured, shown.Right.SelectedDataOrigin);
        // The screen shows the prediction rounded to whole decibels with halves away from zero, so
        // 2.5 shows as 3 and -2.5 as -3.
        Assert.Equal(expected.Values.Select(v => Math.Round(v, MidpointRounding.AwayFromZero)), shown.Left.Predicted.Data.Values);
        var stored = storage.GetSessionForRead("session-1").ClientData.ClinicalPatient.RealEarData;
        // A 0-degree measurement reaches the prescription unchanged: every stored value equals the
        // entered one.
        Assert.Equal(measured.Values, engine.GetREUG(null, stored.Left, 600, NalNl2).Values);
        var at45 = engine.GetREUG(null, stored.Right, 600, NalNl2);
        // Under NAL-NL2 the 45-degree setup leaves the 2 kHz value equal to the measured 12 dB to
        // six decimal places, unlike the DSL case below.
        Assert.Equal(measured.GetValue(2000), at45.GetValue(2000), 6);
    }

    [Fact]
    public void MeasuredRecdIsRebasedOnTheFoamPlugCoupler()
    {
        using var provider = AudiogramJobTests.ComposeAudiogramProcessing();
        var engine = provider.GetRequiredService<IRealEarEngine>();
        RealEarData Measured(RECDMeasurementSetup setup) => new()
        {
            DataOriginRECD = RealEarDataOrigin.ManualMeasurement, RECDMeasurementSetup = setup,
            MeasuredRECD = new Spectrum { Frequencies = new double[] { 500, 1000, 2000, 4000 }, Values = new double[] { 4, 6, 9, 12 } },
        };

        var rebased = engine.GetRECD(null, Measured(RECDMeasurementSetup.ITEFoamPlug), 600, GenderId.Female, NalNl2);

        var standard = engine.GetRECD(null, Measured(RECDMeasurementSetup.FoamPlugCoupler), 600, GenderId.Female, NalNl2);
        // Rounding to six decimals allows for floating-point error in the rebasing arithmetic
        // while still requiring both setups to yield the same RECD.
        Assert.Equal(standard.Values.Select(v => Math.Round(v, 6)), rebased.Values.Select(v => Math.Round(v, 6)));
    }

    /// <summary>
    /// The RECD screen opens on a new session with an instrument: no setup chosen yet, the prediction shown is the RECD
    /// predicted for the default setup (ITE foam plug) with the instrument's rationale.
    /// </summary>
    [Fact]
    public void TheRecdScreenOfANewSessionWithAnInstrumentShowsTheDefaultSetupsPrediction()
    {
        using var provider = PrescriptionComposition.Compose(GainJobTests.ProdRegsMap, new Dictionary<string, string[]>(),
            services => services.AddSingleton<IFittingEngineEventBroker>(new ClientJobTests.RecordingEventBroker()));
        var instruments = FirstFitJobTests.LeftInstrument();
        Assert.True(provider.GetRequiredService<ISessionStorage>().TryGetOrCreateSessionForWrite("session-1", out var transaction));
        using (transaction)
        {
            // Only age and instrument are set, with no gender, which is why the expected
            // prediction below passes the default gender.
            transaction.Session.ClientData.ClinicalPatient.AgeInMonths = 600;
            transaction.Session.InstrumentSelection = instruments;
            transaction.Commit();
        }

        var shown = provider.GetRequiredService<IClinicalDataManager>().GetClientRECDData("session-1");

        // The expectation uses the left instrument's key, the ITE foam plug setup and a null last
        // argument, and must match the screen's prediction without rounding.
        var expected = provider.GetRequiredService<IRealEarEngine>().GetPredictedRECD(instruments.Left.InstrumentKey, 600, default, NalNl2, RECDMeasurementSetup.ITEFoamPlug, null);
        Assert.Equal(expected.Values, shown.Left.Predicted.Data.Values);
    }

    /// <summary>
    /// A DSL client's REUG: predicted for a new client, and a measurement made at 45 or 90 degrees brought to 0 degrees by the
    /// rationale's predicted REUGs at those angles (the native DSL API's angle codes).
    /// </summary>
    [Fact]
    public void ADslClientsReugIsPredictedAndAMeasurementAt45Or90DegreesIsBroughtTo0Degrees()
    {
        using var provider = ComposeWithAdultClient(Dsl);
        var storage = provider.GetRequiredService<ISessionStorage>();
        var engine = provider.GetRequiredService<IRealEarEngine>();
        var at0 = engine.GetPredictedREUG(null, 600, Dsl, FreeFieldAngle.Zero);
        Assert.Equal(at0.GetValue(2000), engine.GetREUG(null, storage.GetSessionForRead("session-1").ClientData.ClinicalPatient.RealEarData.Left, 600, Dsl).GetValue(2000), 6);

        var measured = new Spectrum { Frequencies = new double[] { 500, 1000, 2000, 3000, 4000 }, Values = new double[] { 2, 3, 12, 16, 13 } };
        var manager = provider.GetRequiredService<IClinicalDataManager>();
        // Here left is measured at 45 degrees with a BTE and right at 90 degrees with a 12 mm
        // insert, so both corrected angles are checked.
        StoreMeasuredReug(manager, measured, REUGMeasurementSetup.RealEar_MicrophonePointedToward45Degrees_BTE, REUGMeasurementSetup.RealEar_MicrophonePointedToward90Degrees_Insert_12_mm);

        var shown = manager.GetClientREUGData("session-1");
        var stored = storage.GetSessionForRead("session-1").ClientData.ClinicalPatient.RealEarData;
        foreach (var (side, angle) in new[] { (StrictSide.Left, FreeFieldAngle.Forty5), (StrictSide.Right, FreeFieldAngle.Ninety) })
        {
            var atAngle = engine.GetPredictedREUG(null, 600, Dsl, angle);
            // Guards that the angle prediction differs from the 0-degree one at 2 kHz; otherwise
            // the correction check below would pass even with no correction applied.
            Assert.NotEqual(at0.GetValue(2000), atAngle.GetValue(2000));
            Assert.Equal(atAngle.Values.Select(v => Math.Round(v, MidpointRounding.AwayFromZero)), shown.Value(side).Predicted.Data.Values);
            // The stored REUG is the measurement shifted by the 0-degree prediction minus the
            // angle prediction. With the measured 12 dB at 2 kHz and a 0-degree prediction 3 dB
            // above the angle's, the result is 15 dB.
            Assert.Equal(measured.GetValue(2000) + at0.GetValue(2000) - atAngle.GetValue(2000), engine.GetREUG(null, stored.Value(side), 600, Dsl).GetValue(2000), 6);
        }
    }

    /// <summary>The client management with a 50-year-old client in session-1 whose fitter's adult rationale is given.</summary>
    private static DryIoc.IContainer ComposeWithAdultClient(string rationale)
    {
        // The caller owns the returned container and disposes it with using.
        var provider = ClientJobTests.ComposeClientManagement(new ClientJobTests.RecordingEventBroker());
        Assert.True(provider.GetRequiredService<ISessionStorage>().TryGetOrCreateSessionForWrite("session-1", out var transaction));
        using (transaction)
        {
            transaction.Session.ClientData.ClinicalPatient.AgeInMonths = 600;
            transaction.Session.HcpPreferences = new HcpPreferenceData { AdultDefaultRationale = rationale };
            transaction.Commit();
        }

        return provider;
    }

    /// <summary>The REUG screen stores one measured curve on both sides, each in its own measurement setup.</summary>
    private static void StoreMeasuredReug(IClinicalDataManager manager, Spectrum measured, REUGMeasurementSetup left, REUGMeasurementSetup right)
    {
        ClientREUGData Measured(REUGMeasurementSetup setup) =>
            new() { Measured = new REUGData { Data = measured }, SelectedDataOrigin = RealEarDataOrigin.Measured, MeasurementSetup = setup };
        // Both sides share one Spectrum instance and differ only in measurement setup, with
        // Measured selected as the origin on each.
        manager.SetClientREUGData("session-1", new Sideable<ClientREUGData> { Left = Measured(left), Right = Measured(right) });
    }
}
