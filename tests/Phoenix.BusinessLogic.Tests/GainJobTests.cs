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
        var gain = FirstFitGainUnit("PTM.MicPathInputGain.Off", "HIPC.Earpiece.Mould");

        var map = gain.MatrixDouble.Single(m => m.Name == "Map").Value;
        Assert.Equal(4, map.Length);
        // More loss at 4 kHz than at 250 Hz: more soft gain there.
        Assert.True(map[0][12] > map[0][0]);
        Assert.Equal(PrescriptionComposition.Bands.Length, gain.VectorDouble.Single(v => v.Name == "Mpo").Value.Length);
    }

    /// <summary>
    /// The first fit of a microphone program on an open dome writes its gains: the interference minimizer closed the bands up
    /// to the open dome's close frequency (850 Hz) to the minimum insertion gain (0 dB) at every level.
    /// </summary>
    [Fact]
    public void FirstFitOfAMicrophoneProgramOnAnOpenDomeClosesTheLowFrequencyBands()
    {
        var map = FirstFitGainUnit("PTM.MicPathInputGain.On", "HIPC.Earpiece.OpenDome").MatrixDouble.Single(m => m.Name == "Map").Value;

        Assert.All(map, level => Assert.Equal(new double[6], level.Take(6)));
        Assert.All(map, level => Assert.True(level[6] > 0));
    }

    private static ProdRegsUnit FirstFitGainUnit(string micPathInputGain, string earpiece)
    {
        var constants = PrescriptionComposition.Constants();
        // The bone-conduction thresholds above which anti-feedback is switched on.
        constants["CCP.AudiogramThresholdAFB"] = new[] { new double[] { 250, 500, 1000, 2000, 4000, 8000 }, new double[] { 40, 40, 40, 40, 40, 40 } };
        using var provider = PrescriptionComposition.Compose(constants, ProdRegsMap, new Dictionary<string, string[]>
        {
            ["FVM.UserProgramTemplates"] = new[] { "PTM.Template.General" },
            ["PTM.ProgramSlot"] = new[] { "PTM.ProgramSlot.Slot1" },
            ["PTM.MicPathInputGain"] = new[] { micPathInputGain },
        }, null, null, _ => { });
        var engine = provider.GetRequiredService<IPrescriptionEngine>();
        var client = FirstFitJobTests.Client();
        var preferences = new PreferenceData { AdultDefaultRationale = "FVM.FittingRationale.NALNL2" };
        var instruments = FirstFitJobTests.LeftInstrument();
        var key = instruments.Left.InstrumentKey;
        key.Properties = key.Properties.Select(p => p.Name switch
        {
            "HIPC.HearingDeviceType" => new StringProperty { Name = p.Name, Value = "HIPC.HearingDeviceType.BAHS" },
            "HIPC.Earpiece" => new StringProperty { Name = p.Name, Value = earpiece },
            _ => p,
        }).ToArray();

        var programs = engine.PrescribePrograms(client, preferences, new Sideable<HipcConfiguration> { Left = key });
        instruments.Left.Programs = programs.Left;
        var prodRegs = engine.PrescribeProdRegs(client, instruments, preferences);

        return prodRegs.HIProdRegs.Left.ProgramUnits.Single(p => p.ProgramId == ProgramId.P1).ProgramUnits.Single(u => u.Name == "Gain");
    }
}
