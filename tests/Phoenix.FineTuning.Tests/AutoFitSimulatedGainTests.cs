using System.Xml.Linq;
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.AcousticalTransformation;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit;
using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;
using Syrora.AudiologyService;
using Microsoft.Extensions.DependencyInjection;

namespace Phoenix.FineTuning.Tests;

/// <summary>
/// AutoFit's simulated insertion gain (214's calculator, which its insertion-gain adjustment and gain logging ask) of a
/// fitted session: the speech stimulus at 65 dB taken to the instrument's inlets in the coupler by the shipped acoustical
/// model, simulated by the device simulation (125) in the AutoFit program (P1), less the coupler's unaided gain.
/// </summary>
public class AutoFitSimulatedGainTests
{
    private static IServiceProvider Compose()
    {
        var frequencies = AudiologicalConstants.StandardSpecificationFrequencies;
        var constants = new Dictionary<string, object>
        {
            ["ASTHI.GainMPOInterfaceCenterFrequencies"] = FineTuningAssistantTests.Bands,
            ["ASTHI.ISTS"] = new[] { frequencies, frequencies.Select(_ => 50.0).ToArray() },
        };
        return Composition.DeviceBusinessLogic(new RecordingEventBroker(), new Dictionary<(string, string), XElement>
        {
            [("AcousticalTransformation", "AcousticalModel")] = XElement.Load(Path.Combine(AppContext.BaseDirectory, "ConfigurationData",
                "PlatformConfiguration.ComponentConfiguration.AcousticalTransformation.AcousticalModel.xml")),
        }, new Dictionary<string, string[]> { ["FVM.UserProgramTemplates"] = ["PTM.Template.General"] },
            (constants, null, null), InstrumentSimulationModel.Describe).Services;
    }

    [Fact]
    public void TheSimulatedInsertionGainFollowsTheInstrumentsSettings()
    {
        var calculator = Compose().GetRequiredService<IAutoFitCalculator>();
        var session = ResponseTests.Simulated("autofit");
        session.ClientData = new ClientData { ClinicalPatient = new ClinicalPatient { AgeInMonths = 600 } };

        var first = calculator.CalculateSimulatedGain(session, StrictSide.Left, 65);
        session.HISystemConfiguration.HIProdRegs.Left.GeneralUnits.Single(unit => unit.Name == "AdaptationManagerGlobal")
            .DoubleValue.Single(value => value.Name == "CurrentStep").Value = 1;
        var adapted = calculator.CalculateSimulatedGain(session, StrictSide.Left, 65);

        // The adaptation step selects 6 dB more gain over the instrument's band (up to 8 kHz).
        var band = first.Frequencies.TakeWhile(frequency => frequency <= 8000).Count();
        Assert.Equal(20, band);
        Assert.All(adapted.Values.Zip(first.Values).Take(band), pair => Assert.Equal(6, pair.First - pair.Second, 3));
    }

    /// <summary>
    /// A bone-anchored instrument's output as AutoFit's calculator simulates it: a 65 dB tone taken to the instrument's
    /// inlets in the coupler by the acoustical model, simulated by the device simulation (125, which gives a
    /// bone-anchored instrument's output as a force level), in the unit the acoustical model reads.
    /// </summary>
    [Fact]
    public void ABoneAnchoredInstrumentsSimulatedOutputIsAForceLevel()
    {
        var services = Compose();
        var session = ResponseTests.Simulated("bahs");
        session.ClientData = new ClientData { ClinicalPatient = new ClinicalPatient { AgeInMonths = 600 } };
        var key = session.InstrumentSelection.Left.InstrumentKey;
        key.Properties = key.Properties.Select(p => p.Name == "HIPC.HearingDeviceType" ? new StringProperty(p.Name, "HIPC.HearingDeviceType.BAHS") : p).ToArray();
        var frequencies = AudiologicalConstants.StandardSpecificationFrequencies;
        var tone = new InputSignal
        {
            MainSource = InputSource.Acoustic, OriginMainSignalDefinition = new SignalDefinition { StimuliType = StimuliType.Tone, Stimulus = 65 },
            MainSignal = new AcousticalSignal { EnvironmentType = SimulationEnvironmentType.Coupler, Name = AcousticalSignalName.Input, Unit = AcousticalUnit.DBSPL,
                Values = new PhaseSpectrum(new Spectrum { Frequencies = frequencies, Values = frequencies.Select(_ => 65.0).ToArray() }) },
        };
        var environment = new SimulationEnvironment { EnvironmentType = SimulationEnvironmentType.Coupler, InstrumentKey = key, Side = StrictSide.Left };
        var inlets = services.GetRequiredService<IAcousticalTransformation>()
            .CalculateHIInputSignal(environment, session.ClientData.ClinicalPatient.ToClinicalPatientData(), [tone], AcousticalSignalName.HearingInstrumentInput);

        var output = Assert.Single(services.GetRequiredService<IDeviceSimulationManagerFacade>().Simulate(session, inlets, StrictSide.Left, ProgramSlot.HiRes));

        Assert.Equal(AcousticalUnit.DBuN, output.Unit);
        Assert.Equal(frequencies.Length, output.Values.Values.Length);
    }
}
