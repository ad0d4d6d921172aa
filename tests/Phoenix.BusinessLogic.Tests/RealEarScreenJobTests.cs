using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ClientManager;
using Galmeria.Phoenix.BusinessLogic.RealEarEngine;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Microsoft.Extensions.DependencyInjection;

namespace Phoenix.BusinessLogic.Tests;

public class RealEarScreenJobTests
{
    private const string NalNl2 = "FVM.FittingRationale.NALNL2";

    [Fact]
    public void NewClientsReugIsPredictedAndTheScreensMeasuredCurvesAreThePrescriptionsReug()
    {
        using var provider = ClientJobTests.ComposeClientManagement(new ClientJobTests.RecordingEventBroker());
        var storage = provider.GetRequiredService<ISessionStorage>();
        Assert.True(storage.TryGetOrCreateSessionForWrite("session-1", out var transaction));
        using (transaction)
        {
            transaction.Session.ClientData.ClinicalPatient.AgeInMonths = 600;
            transaction.Session.HcpPreferences = new HcpPreferenceData { AdultDefaultRationale = NalNl2 };
            transaction.Commit();
        }

        var manager = provider.GetRequiredService<IClinicalDataManager>();
        var engine = provider.GetRequiredService<IRealEarEngine>();
        var expected = engine.GetPredictedREUG(null, 600, NalNl2, FreeFieldAngle.Zero);
        var predicted = engine.GetREUG(null, storage.GetSessionForRead("session-1").ClientData.ClinicalPatient.RealEarData.Left, 600, NalNl2);
        Assert.Equal(engine.GetREUG(null, new RealEarData { DataOriginREUG = RealEarDataOrigin.Predicted }, 600, NalNl2).Values, predicted.Values);

        var measured = new Spectrum { Frequencies = new double[] { 500, 1000, 2000, 3000, 4000 }, Values = new double[] { 2, 3, 12, 16, 13 } };
        manager.SetClientREUGData("session-1", new Sideable<ClientREUGData>
        {
            Left = new ClientREUGData { Measured = new REUGData { Data = measured }, SelectedDataOrigin = RealEarDataOrigin.Measured,
                MeasurementSetup = REUGMeasurementSetup.RealEar_MicrophonePointedToward0Degrees_BTE },
            Right = new ClientREUGData { Measured = new REUGData { Data = measured }, SelectedDataOrigin = RealEarDataOrigin.Measured,
                MeasurementSetup = REUGMeasurementSetup.RealEar_MicrophonePointedToward45Degrees_BTE },
        });

        var shown = manager.GetClientREUGData("session-1");
        Assert.Equal(RealEarDataOrigin.Measured, shown.Right.SelectedDataOrigin);
        Assert.Equal(expected.Values.Select(v => Math.Round(v, MidpointRounding.AwayFromZero)), shown.Left.Predicted.Data.Values);
        var stored = storage.GetSessionForRead("session-1").ClientData.ClinicalPatient.RealEarData;
        Assert.Equal(measured.Values, engine.GetREUG(null, stored.Left, 600, NalNl2).Values);
        var at45 = engine.GetREUG(null, stored.Right, 600, NalNl2);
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
        Assert.Equal(standard.Values.Select(v => Math.Round(v, 6)), rebased.Values.Select(v => Math.Round(v, 6)));
    }
}
