using System.Xml.Linq;
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.PrescriptionEngine;
using Microsoft.Extensions.DependencyInjection;
using Syrora.AudiologyService;

namespace Phoenix.BusinessLogic.Tests;

public class GainJobTests
{
    internal static readonly XElement ProdRegsMap = XElement.Parse(
        "<ProdRegs><Units>" +
        "<Unit Name='FeedbackLimit' ProdRegsScope='Program'><Properties><Property Name='GainLimitFor0dBLoopgain' Type='VectorDouble'/>" +
        "<Property Name='LimitHasBeenMeasured' Type='Boolean'/></Properties></Unit>" +
        "<Unit Name='AntiFeedback' ProdRegsScope='Program'><Properties><Property Name='On' Type='String'/><Property Name='Mode' Type='String'/>" +
        "<Property Name='FeedbackLimit' Type='VectorDouble'/></Properties></Unit>" +
        "<Unit Name='Gain' ProdRegsScope='Program'><Properties><Property Name='KP' Type='VectorDouble'/><Property Name='KpMedium' Type='VectorDouble'/>" +
        "<Property Name='KpLoud' Type='VectorDouble'/><Property Name='KpVeryLoud' Type='VectorDouble'/><Property Name='Map' Type='MatrixDouble'/>" +
        "<Property Name='PrescribedSoftGain' Type='VectorDouble'/><Property Name='Mpo' Type='VectorDouble'/></Properties></Unit>" +
        "</Units><ProgramTemplateGroups><ProgramTemplateGroup><ProgramTemplate Name='PTM.Template.General'/><Units><Unit Link='FeedbackLimit'/><Unit Link='AntiFeedback'/><Unit Link='Gain'/></Units>" +
        "</ProgramTemplateGroup></ProgramTemplateGroups></ProdRegs>");

    /// <summary>
    /// The first fit's Gain unit (kneepoints, legalized gain map, MPO) for a bone-anchored instrument, whose vent compensation
    /// is none, in a program without microphone input.
    /// </summary>
    [Fact]
    public void FirstFitPrescribesTheGainUnitOfABoneAnchoredInstrument()
    {
        using var provider = Compose(Constants(), ProdRegsMap);
        var units = FirstFitOfABoneAnchoredInstrument(provider, FirstFitJobTests.Client(), new PreferenceData { AdultDefaultRationale = "FVM.FittingRationale.NALNL2" });

        var gain = units.Single(u => u.Name == "Gain");
        var map = gain.MatrixDouble.Single(m => m.Name == "Map").Value;
        Assert.Equal(4, map.Length);
        // More loss at 4 kHz than at 250 Hz: more soft gain there.
        Assert.True(map[0][12] > map[0][0]);
        Assert.Equal(PrescriptionComposition.Bands.Length, gain.VectorDouble.Single(v => v.Name == "Mpo").Value.Length);
    }

    /// <summary>
    /// The first fit's Gain unit of a client whose audiogram was measured with the audiogram screen's headphones: with
    /// NAL-NL2 the thresholds take no transducer correction, as an audiogram without its audiometry (the headphones by default).
    /// </summary>
    [Fact]
    public void FirstFitFromAHeadphoneAudiogramPrescribesTheGainUnit()
    {
        using var provider = Compose(Constants(), ProdRegsMap);
        var preferences = new PreferenceData { AdultDefaultRationale = "FVM.FittingRationale.NALNL2" };
        var client = FirstFitJobTests.Client();
        client.Audiometry = new Audiometry { AudiometryMethod = AudiometryMethod.Manual, AudiometryTransducer = AudiometryTransducer.Headphones, AudiometryUnit = AudiometryUnit.dBHL };

        double[][] Map(ClinicalPatientData patient) =>
            FirstFitOfABoneAnchoredInstrument(provider, patient, preferences).Single(u => u.Name == "Gain").MatrixDouble.Single(m => m.Name == "Map").Value;
        Assert.Equal(Map(FirstFitJobTests.Client()), Map(client));
    }

    /// <summary>
    /// The first fit of a microphone program on an open dome writes its gains: the interference minimizer closed the bands up
    /// to the open dome's close frequency (850 Hz) to the minimum insertion gain (0 dB) at every level.
    /// </summary>
    [Fact]
    public void FirstFitOfAMicrophoneProgramOnAnOpenDomeClosesTheLowFrequencyBands()
    {
        using var provider = Compose(Constants(), ProdRegsMap, "PTM.MicPathInputGain.On");
        var units = FirstFitOfABoneAnchoredInstrument(provider, FirstFitJobTests.Client(), new PreferenceData { AdultDefaultRationale = "FVM.FittingRationale.NALNL2" }, "HIPC.Earpiece.OpenDome");

        var map = units.Single(u => u.Name == "Gain").MatrixDouble.Single(m => m.Name == "Map").Value;
        Assert.All(map, level => Assert.Equal(new double[6], level.Take(6)));
        Assert.All(map, level => Assert.True(level[6] > 0));
    }

    /// <summary>
    /// The first fit's gain with DSL, the rationale of a child by default and one an adult's HCP may choose, calculated by the
    /// native rationale library.
    /// </summary>
    [Fact]
    public void FirstFitOfAChildAndOfAnAdultWithADslRationalePrescribesTheGain()
    {
        using var provider = Compose(Constants(), ProdRegsMap);
        var preferences = new PreferenceData { AdultDefaultRationale = "FVM.FittingRationale.DSL50aAdult", ChildDefaultRationale = "FVM.FittingRationale.DSL50aPaed" };

        foreach (var (ageInMonths, rationale) in new[] { (60, "FVM.FittingRationale.DSL50aPaed"), (600, "FVM.FittingRationale.DSL50aAdult") })
        {
            var client = FirstFitJobTests.Client();
            client.AgeInMonths = ageInMonths;
            var units = FirstFitOfABoneAnchoredInstrument(provider, client, preferences);

            var map = units.Single(u => u.Name == "Gain").MatrixDouble.Single(m => m.Name == "Map").Value;
            // More loss at 4 kHz than at 250 Hz: more soft gain there; loud speech gets less gain than soft speech.
            Assert.True(map[0][12] > map[0][0], rationale);
            Assert.True(map[3][12] < map[0][12], rationale);
        }
    }

    /// <summary>
    /// A gain unit without KpMedium, KpLoud and KpVeryLoud: the kneepoint rows after KP are the KneePointLevels constant's,
    /// as the soft gain trimmer's slope between the soft and moderate kneepoints shows.
    /// </summary>
    [Fact]
    public void KneepointsAUnitDoesNotHoldAreTheKneepointLevelsConstants()
    {
        var bands = PrescriptionComposition.Bands.Length;
        var constants = Constants();
        constants["FSPlatform.PR_KPLevels"] = new[] { 40.0, 55, 70, 85 }.Select(level => Enumerable.Repeat(level, bands).ToArray()).ToArray();
        var prodRegsMap = new XElement(ProdRegsMap);
        prodRegsMap.Descendants("Property").Where(property => ((string)property.Attribute("Name")).StartsWith("Kp", StringComparison.Ordinal)).Remove();
        prodRegsMap.Element("Units").Add(XElement.Parse("<Unit Name='SoftGainTrimmer' ProdRegsScope='Program'><Properties><Property Name='Rule' Type='String'/>" +
            "<Property Name='SlopeBetweenKneepoints' Type='VectorDouble'/></Properties></Unit>"));
        prodRegsMap.Descendants("ProgramTemplateGroup").Single().Element("Units").Add(new XElement("Unit", new XAttribute("Link", "SoftGainTrimmer")));
        using var provider = Compose(constants, prodRegsMap);

        var units = FirstFitOfABoneAnchoredInstrument(provider, FirstFitJobTests.Client(), new PreferenceData { AdultDefaultRationale = "FVM.FittingRationale.NALNL2" });

        var map = units.Single(u => u.Name == "Gain").MatrixDouble.Single(m => m.Name == "Map").Value;
        var kp = units.Single(u => u.Name == "Gain").VectorDouble.Single(v => v.Name == "KP").Value;
        var slope = units.Single(u => u.Name == "SoftGainTrimmer").VectorDouble.Single(v => v.Name == "SlopeBetweenKneepoints").Value;
        Assert.All(Enumerable.Range(0, bands), band => Assert.Equal((map[1][band] - map[0][band]) / (55 - kp[band]), slope[band], 9));
    }

    /// <summary>The tests' constants with the bone-conduction thresholds above which anti-feedback is switched on.</summary>
    private static Dictionary<string, object> Constants()
    {
        var constants = PrescriptionComposition.Constants();
        constants["CCP.AudiogramThresholdAFB"] = new[] { new double[] { 250, 500, 1000, 2000, 4000, 8000 }, new double[] { 40, 40, 40, 40, 40, 40 } };
        return constants;
    }

    private static DryIoc.IContainer Compose(Dictionary<string, object> constants, XElement prodRegsMap, string micPathInputGain = "PTM.MicPathInputGain.Off") =>
        PrescriptionComposition.Compose(constants, prodRegsMap, new Dictionary<string, string[]>
        {
            ["FVM.UserProgramTemplates"] = new[] { "PTM.Template.General" },
            ["PTM.ProgramSlot"] = new[] { "PTM.ProgramSlot.Slot1" },
            ["PTM.MicPathInputGain"] = new[] { micPathInputGain },
        }, null, null, _ => { });

    /// <summary>The first fit's programs and prodregs of the tests' instrument, bone-anchored (with the given earpiece): the units of its program 1.</summary>
    private static ProdRegsUnit[] FirstFitOfABoneAnchoredInstrument(DryIoc.IContainer provider, ClinicalPatientData client, PreferenceData preferences, string earpiece = null)
    {
        var engine = provider.GetRequiredService<IPrescriptionEngine>();
        var instruments = FirstFitJobTests.LeftInstrument();
        var key = instruments.Left.InstrumentKey;
        key.Properties = key.Properties.Select(p => p.Name switch
        {
            "HIPC.HearingDeviceType" => new StringProperty { Name = p.Name, Value = "HIPC.HearingDeviceType.BAHS" },
            "HIPC.Earpiece" when earpiece != null => new StringProperty { Name = p.Name, Value = earpiece },
            _ => p,
        }).ToArray();
        instruments.Left.Programs = engine.PrescribePrograms(client, preferences, new Sideable<HipcConfiguration> { Left = key }).Left;
        return engine.PrescribeProdRegs(client, instruments, preferences).HIProdRegs.Left.ProgramUnits.Single(p => p.ProgramId == ProgramId.P1).ProgramUnits;
    }
}
