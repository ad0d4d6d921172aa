using System.Xml.Linq;
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.TinnitusEngine;
using Microsoft.Extensions.DependencyInjection;

namespace Phoenix.FineTuning.Tests;

/// <summary>
/// The tinnitus noise's regulatory limit and maximum wearing time (273's engine and its shaping-level legalizer) of a fitted
/// session: the instrument's simulation of the noise (125) converted into the ear mold and the 2cc coupler by the shipped
/// acoustical model, less the client's measured unaided ear gain (REUG) for the level in the free field.
/// </summary>
public class TinnitusLimitTests
{
    /// <summary>
    /// The business logic over the shipped acoustical model and the instrument's simulation, its tinnitus noise 30 dB below
    /// full scale; the given action adds to the instrument model.
    /// </summary>
    internal static IServiceProvider Composed(Action<DeviceLayer.Engines.Tests.ModelFixture> instrument = null)
    {
        var frequencies = AudiologicalConstants.StandardSpecificationFrequencies;
        var constants = new Dictionary<string, object>
        {
            ["ASTHI.GainMPOInterfaceCenterFrequencies"] = FineTuningAssistantTests.Bands,
            ["ASTHI.FrequencyWeightingA"] = frequencies.Select(_ => 0.0).ToArray(),
            ["ASTHI.K_Speech_High"] = new[] { frequencies, frequencies.Select(_ => 60.0).ToArray() },
        };
        return Composition.DeviceBusinessLogic(new RecordingEventBroker(), new Dictionary<(string, string), XElement>
        {
            [("AcousticalTransformation", "AcousticalModel")] = XElement.Load(Path.Combine(AppContext.BaseDirectory, "ConfigurationData",
                "PlatformConfiguration.ComponentConfiguration.AcousticalTransformation.AcousticalModel.xml")),
        }, new Dictionary<string, string[]> { ["FVM.UserProgramTemplates"] = ["PTM.Template.General"], ["FVM.TinnitusModulationLevel"] = ["FVM.TinnitusModulationLevel.RMSNormalized"] },
            (constants, null, null), model =>
            {
                InstrumentSimulationModel.Describe(model);
                // The noise 30 dB below full scale; the model's four channels each calibrate their broadband MPO level.
                model.ReleaseDocuments["ESPlatformConstants.ES1"].Elements("Constant").Single(c => (string)c.Attribute("Id") == "tinnitusVolumeBias").Descendants("Value").Single().Value = "-30";
                instrument?.Invoke(model);
            }).Services;
    }

    /// <summary>The client, with a measured unaided ear gain (REUG) of 10 dB on the left.</summary>
    internal static ClientData Client()
    {
        var frequencies = AudiologicalConstants.StandardSpecificationFrequencies;
        return new ClientData { ClinicalPatient = new ClinicalPatient { AgeInMonths = 600, RealEarData = new Sideable<RealEarData> { Left = new RealEarData
        {
            DataOriginREUG = RealEarDataOrigin.ManualMeasurement, FreeFieldAngle = FreeFieldAngle.Zero,
            MeasuredREUG = new Spectrum { Frequencies = frequencies, Values = frequencies.Select(_ => 10.0).ToArray() },
        } } } };
    }

    [Fact]
    public void TheTinnitusNoisesRegulatoryLimitAndMaximumWearingTimeCompute()
    {
        var engine = Composed().GetRequiredService<ITinnitusEngine>();
        var session = ResponseTests.Simulated("tinnitus");
        session.ClientData = Client();

        // The noise is 93.7 dB in the ear mold and the 2cc coupler, 83.7 dB in the free field (10 dB of unaided ear gain):
        // 8 * 10^(1.3 / 10) = 10.8 hours a day; the volume control may rise min(103 - 93.7, 90 - 83.7) / 1.5 = 4 steps.
        Assert.Equal(10, engine.GetMaxWearingTime(session, StrictSide.Left, ProgramSlot.P1, false));
        Assert.Equal(4, engine.GetValidatedUpperVCLimit(session, StrictSide.Left, ProgramSlot.P1));
    }
}
