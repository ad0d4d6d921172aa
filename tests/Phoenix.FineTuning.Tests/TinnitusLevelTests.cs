using System.Xml.Linq;
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.AcousticalTransformation;
using Microsoft.Extensions.DependencyInjection;
using Syrora.AudiologyService;

namespace Phoenix.FineTuning.Tests;

/// <summary>
/// The levels the tinnitus regulatory limit and maximum wearing time are computed from (273 TinnitusShapingLevelLegalizer):
/// the instrument's 711 output of the tinnitus noise converted into the ear mold (the ear output) and into the 2cc coupler,
/// through the business logic's acoustical transformation and the shipped acoustical model.
/// </summary>
public class TinnitusLevelTests
{
    [Fact]
    public void TheTinnitusNoisesOutputConvertsIntoTheEarMoldAndThe2ccCoupler()
    {
        var provider = Composition.DeviceBusinessLogic(new RecordingEventBroker(), new Dictionary<(string, string), XElement>
        {
            [("AcousticalTransformation", "AcousticalModel")] = XElement.Load(Path.Combine(AppContext.BaseDirectory, "ConfigurationData",
                "PlatformConfiguration.ComponentConfiguration.AcousticalTransformation.AcousticalModel.xml")),
        }).Services;
        var transformation = provider.GetRequiredService<IAcousticalTransformation>();
        var instrument = FineTuningAssistantTests.Fitted("tinnitus").InstrumentSelection.Left.InstrumentKey;
        var patient = new ClinicalPatientData { AgeInMonths = 600 };
        var frequencies = Galmeria.Phoenix.AudiologicalConstants.StandardSpecificationFrequencies;
        double[] Level(SimulationEnvironmentType environment, AcousticalSignalName output) => transformation.ConvertOutput(
            new SimulationEnvironment { EnvironmentType = environment, InstrumentKey = instrument, Side = StrictSide.Left },
            patient, [null],
            [new AcousticalSignal { EnvironmentType = environment, Name = AcousticalSignalName.Output711, Unit = AcousticalUnit.DBSPL,
                Values = new PhaseSpectrum { Frequencies = frequencies, Values = frequencies.Select(_ => 70.0).ToArray() } }],
            output).Single().Values.Values;

        Assert.All(Level(SimulationEnvironmentType.EarMold, AcousticalSignalName.HiEarOutput), level => Assert.Equal(70, level, 3));
        Assert.All(Level(SimulationEnvironmentType.Coupler2cc, AcousticalSignalName.EarOutput2cc), level => Assert.Equal(70, level, 3));
    }
}
