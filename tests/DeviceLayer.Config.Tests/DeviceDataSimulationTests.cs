using System.Xml.Linq;
using Microsoft.Extensions.DependencyInjection;
using Syrora.MpHal.DeviceSimulationManager;
using Syrora.MpHal.HardwareAbstractionInterfaces;
using Syrora.MpHal.HardwareAbstractionInterfaces.DataTypes;
using Syrora.MpHal.HearingInstrumentContracts;

namespace DeviceLayer.Config.Tests;

/// <summary>
/// Device simulation from device data through the simulation manager as the device-layer composition
/// (MpConfig composition, 120 common + 087 extensions) joins it over a configuration database holding the
/// instrument model: the production registers of the instrument select effect states, the manager reads the
/// platform, hardware and effect-state constants of the instrument model through the bridge providers (133)
/// and the engine computes the curve.
/// </summary>
public class DeviceDataSimulationTests
{
    private static readonly double[] Frequencies = { 500, 1000, 2000, 4000 };

    private static double[] Zeros => Filled(0);

    private static double[] Filled(double value) => Enumerable.Repeat(value, 4).ToArray();

    private static SimulationModel Model() => SimulationModel.Small();

    private static IDeviceSimulationManager Manager(SimulationModel model) => model.Compose().GetRequiredService<IDeviceSimulationManager>();

    private static DeviceData Device(int tinnitusShapingLevel, int compressionStep = 1) => new()
    {
        HipcConfiguration = SimulationModel.Hipc(),
        HiidSelection = new HiidData { Version = new Version(1, 0), Properties = new Dictionary<string, object> { ["HIID.EIMGenericModelKey.GenericModel"] = 7u } },
        ProdRegs = new ProdRegs
        {
            Version = "1.0",
            Units = [new Unit("AdaptationManagerGlobal") { Properties = new Dictionary<string, object> { ["Mode"] = "Manual" } }],
            Programs =
            [
                new Syrora.MpHal.HearingInstrumentContracts.Program
                {
                    ProgramSlot = "P1",
                    ProgramTemplate = "Tinnitus",
                    Units =
                    [
                        new Unit("Tinnitus") { Properties = new Dictionary<string, object> { ["ShapingLevel"] = tinnitusShapingLevel } },
                        new Unit("Compression") { Properties = new Dictionary<string, object> { ["GainStep"] = compressionStep } },
                    ],
                },
            ],
        },
    };

    [Fact]
    public void Tinnitus_curve_follows_the_shaping_level_the_production_registers_select()
    {
        var model = Model();
        var manager = Manager(model);

        var level1 = manager.SimulateTinnitus(Frequencies, "P1", Device(1));
        var level2 = manager.SimulateTinnitus(Frequencies, "P1", Device(2));

        Assert.Equal(Frequencies, level1.Frequencies);
        Assert.All(level1.Values, v => Assert.True(double.IsFinite(v)));
        // Level 2's shaping gain is 6 dB above level 1's in every band; nothing limits, so the curve moves by 6 dB.
        Assert.Equal(Enumerable.Repeat(6.0, Frequencies.Length), level2.Values.Zip(level1.Values, (b, a) => Math.Round(b - a, 6)));
    }

    [Fact]
    public void The_client_MPO_caps_the_curve_whatever_the_shaping_gain()
    {
        var model = Model();
        var unlimited = Manager(model).SimulateTinnitus(Frequencies, "P1", Device(2));
        model.Constants["FDSM.mpoValue@Effects.MPOClient.Default"] = Filled(0);
        var manager = Manager(model);

        var level1 = manager.SimulateTinnitus(Frequencies, "P1", Device(1));
        var level2 = manager.SimulateTinnitus(Frequencies, "P1", Device(2));

        Assert.All(level2.Values.Zip(unlimited.Values), pair => Assert.True(pair.First < pair.Second - 6));
        Assert.Equal(level1.Values.Select(v => Math.Round(v, 6)), level2.Values.Select(v => Math.Round(v, 6)));
    }

    [Fact]
    public void Gain_curve_follows_the_compression_step_the_production_registers_select()
    {
        var manager = Manager(Model());
        var tone = new Inlets { Front = new PolarSpectrum { Frequencies = Frequencies, Magnitude = Enumerable.Repeat(60.0, Frequencies.Length).ToArray() } };

        var step1 = Assert.Single(manager.SimulateAcousticInputs(new[] { tone }, SpectrumSignalType.Level, "P1", Device(1, 1)));
        var step2 = Assert.Single(manager.SimulateAcousticInputs(new[] { tone }, SpectrumSignalType.Level, "P1", Device(1, 2)));

        Assert.All(step1.Values, v => Assert.True(double.IsFinite(v)));
        // Step 2's compressor gain is 6 dB above step 1's in every band; nothing limits, so the curve moves by 6 dB.
        Assert.Equal(Enumerable.Repeat(6.0, Frequencies.Length), step2.Values.Zip(step1.Values, (b, a) => Math.Round(b - a, 6)));
    }

    [Fact]
    public void Gain_curve_of_a_compression_step_with_a_single_kneepoint_takes_that_kneepoints_gain()
    {
        var model = Model();
        // Step 1 gives its 20 dB as one kneepoint with one row of gains.
        model.Constants["FDSM.compressorGainKneepoints@Effects.CompressionMap.Step1"] = new[] { Zeros };
        model.Constants["FDSM.compressorGainValues@Effects.CompressionMap.Step1"] = new[] { Filled(20) };
        var manager = Manager(model);
        var tone = new Inlets { Front = new PolarSpectrum { Frequencies = Frequencies, Magnitude = Enumerable.Repeat(60.0, Frequencies.Length).ToArray() } };

        var step1 = Assert.Single(manager.SimulateAcousticInputs(new[] { tone }, SpectrumSignalType.Level, "P1", Device(1, 1)));
        var step2 = Assert.Single(manager.SimulateAcousticInputs(new[] { tone }, SpectrumSignalType.Level, "P1", Device(1, 2)));

        Assert.Equal(Enumerable.Repeat(6.0, Frequencies.Length), step2.Values.Zip(step1.Values, (b, a) => Math.Round(b - a, 6)));
    }

    [Fact]
    public void MPO_curve_holds_the_output_of_loud_tones_at_the_client_MPO()
    {
        var model = Model();
        Inlets Tone(double level) => new() { Front = new PolarSpectrum { Frequencies = Frequencies, Magnitude = Enumerable.Repeat(level, Frequencies.Length).ToArray() } };
        var unlimited = Assert.Single(Manager(model).SimulateAcousticInputs(new[] { Tone(100) }, SpectrumSignalType.Level, "P1", Device(1)));
        model.Constants["FDSM.mpoValue@Effects.MPOClient.Default"] = Filled(0);
        var manager = Manager(model);

        var at80 = Assert.Single(manager.SimulateAcousticInputs(new[] { Tone(80) }, SpectrumSignalType.Level, "P1", Device(1)));
        var at100 = Assert.Single(manager.SimulateAcousticInputs(new[] { Tone(100) }, SpectrumSignalType.Level, "P1", Device(1)));

        Assert.All(at100.Values.Zip(unlimited.Values), pair => Assert.True(pair.First < pair.Second - 20));
        Assert.Equal(at80.Values.Select(v => Math.Round(v, 6)), at100.Values.Select(v => Math.Round(v, 6)));
    }

    [Fact]
    public void Telecoil_curve_follows_the_compression_step_the_production_registers_select()
    {
        var model = Model();
        // Telecoil front end: flat telecoil and amplifier, input filters measured for the telecoil state; no shoe correction.
        model.Constants["HWIP.TelecoilAndAmplifierResponse"] = Enumerable.Repeat(1.0, 6).ToArray();
        model.SelectionFrames["HWIP.InputChannelLowpassFrontMicrophoneState"] = "Telecoil";
        model.SelectionFrames["HWIP.InputChannelDigitalDCCutTelecoilState"] = "Telecoil";
        model.Constants["HWIP.InputChannelLowpassResponse2@HWIP.InputChannelLowpassState.Telecoil"] = Enumerable.Repeat(1.0, 6).ToArray();
        model.Constants["HWIP.InputChannelDigitalDCCutResponse2@HWIP.InputChannelDigitalDCCutState.Telecoil"] = Enumerable.Repeat(1.0, 6).ToArray();
        model.Constants["FDSM.auxIir1Enable@Effects.InputCorrectionTelecoilShoe.Default"] = 0.0;
        model.Constants["FDSM.auxIir1BiquadCoeffs1@Effects.InputCorrectionTelecoilShoe.Default"] = new[] { 1.0, 0, 0, 0, 0 };
        model.Constants["FDSM.auxIir1BiquadCoeffs2@Effects.InputCorrectionTelecoilShoe.Default"] = new[] { 1.0, 0, 0, 0, 0 };
        // Auxiliary gain path: no output correction or bass boost, its maximum gain far above the test gains.
        model.Constants["FDSM.auxOutputCorrection@Effects.AuxPathVentGain.Default"] = Zeros;
        model.Constants["FDSM.auxBassBoost@Effects.BassBoost.Default"] = Zeros;
        model.Constants["FDSM.auxPathMaxGain@Effects.AuxPathMaxGain.Default"] = Filled(100);
        var manager = Manager(model);
        double[][][] tone = [[Frequencies, Enumerable.Repeat(60.0, Frequencies.Length).ToArray()]];

        var step1 = Assert.Single(manager.SimulateTelecoil(tone, SpectrumSignalType.Level, "P1", Device(1, 1)));
        var step2 = Assert.Single(manager.SimulateTelecoil(tone, SpectrumSignalType.Level, "P1", Device(1, 2)));

        Assert.All(step1.Values, v => Assert.True(double.IsFinite(v)));
        // The telecoil path shares the compressor: step 2's gain is 6 dB above step 1's, so the curve moves by 6 dB.
        Assert.Equal(Enumerable.Repeat(6.0, Frequencies.Length), step2.Values.Zip(step1.Values, (b, a) => Math.Round(b - a, 6)));
    }
}
