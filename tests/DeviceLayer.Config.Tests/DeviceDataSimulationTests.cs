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

    private static readonly string[] GeneralEffects =
    {
        "PowerLevelVariant", "OutputCorrectionAcousticsAndVent", "OutputCorrectionEarAnatomy",
        "InputAmpGainFrontMic", "InputAmpGainRearMic", "InputChannelHighPassFront", "InputChannelHighPassRear",
        "InputChannelLowPassFront", "InputChannelLowPassRear",
        "MicPathVentGain", "AutoAdaptationMap", "GainControlReferenceTest", "CompressionConcept", "FullOnGainReduction",
        "GainControlFullOn", "MicPathMaxGain", "BeamformerDirectionalityPattern", "AntiFeedbackIgMax", "InputCorrectionMicPath",
        "ExtendedDynamicRangeControl", "InputCorrectionTelecoilShoe", "AuxPathVentGain", "BassBoost", "AuxPathMaxGain",
    };

    private static double[] Bands => new[] { 0.0, 1, 2, 3 };

    private static double[] Zeros => Filled(0);

    private static double[] Filled(double value) => Enumerable.Repeat(value, 4).ToArray();

    private static SimulationModel Model()
    {
        var model = new SimulationModel
        {
            SimulationEffects = new[] { "TinnitusShapingLevel", "CompressionMap", "MPOClient" }.Concat(GeneralEffects.Where(name => !name.StartsWith("InputAmp", StringComparison.Ordinal) && !name.StartsWith("InputChannel", StringComparison.Ordinal))).ToArray(),
            EffectsInterface = new XElement("EffectsInterface",
                new XElement("Effect", new XAttribute("Name", "TinnitusShapingLevel"), new XAttribute("Scope", "Program"),
                    new XElement("State", new XAttribute("Name", "Level1"), new XAttribute("Content", ""), new XAttribute("Selection", "Standard")),
                    new XElement("State", new XAttribute("Name", "Level2"), new XAttribute("Content", ""), new XAttribute("Selection", "Standard"))),
                new XElement("Effect", new XAttribute("Name", "CompressionMap"), new XAttribute("Scope", "Program"),
                    new XElement("State", new XAttribute("Name", "Step1"), new XAttribute("Content", ""), new XAttribute("Selection", "Standard")),
                    new XElement("State", new XAttribute("Name", "Step2"), new XAttribute("Content", ""), new XAttribute("Selection", "Standard"))),
                new XElement("Effect", new XAttribute("Name", "MPOClient"), new XAttribute("Scope", "Program"),
                    new XElement("State", new XAttribute("Name", "Default"), new XAttribute("Content", ""), new XAttribute("Selection", "Standard"))),
                GeneralEffects.Select(name => new XElement("Effect", new XAttribute("Name", name), new XAttribute("Scope", "General"),
                    new XElement("State", new XAttribute("Name", "Default"), new XAttribute("Content", ""), new XAttribute("Selection", "Standard"))))),
            DefaultProductionEffects = new XElement("DefaultProductionEffects",
                new XElement("SelectionSetup", new XAttribute("Link", "Program.Standard1"),
                    new XElement("Variable", new XAttribute("Link", "TinnitusShapingLevel"), new XAttribute("TextValue", "Level1")),
                    new XElement("Variable", new XAttribute("Link", "MPOClient"), new XAttribute("TextValue", "Default")),
                    new XElement("Variable", new XAttribute("Link", "CompressionMap"), new XAttribute("TextValue", "Step1"))),
                new XElement("SelectionSetup", new XAttribute("Link", "General.Fixed"),
                    GeneralEffects.Select(name => new XElement("Variable", new XAttribute("Link", name), new XAttribute("TextValue", "Default"))))),
            ProdRegsMap = XElement.Parse("""
                <ProdRegsMap xmlns="http://www.hearing-vendor.example/Impact" Version="1.0" SchemaVersion="1.0">
                  <RestrictedVariableTypes xmlns=""><VariableType Type="Int" /><VariableType Type="String" /></RestrictedVariableTypes>
                  <ProdRegsScopes xmlns=""><ProdRegsScope Name="General" /><ProdRegsScope Name="Program" /></ProdRegsScopes>
                  <Units xmlns="">
                    <Unit Name="Tinnitus" ProdRegsScope="Program">
                      <Properties><Property Name="ShapingLevel" Type="Int" MinValue="1" MaxValue="2" /></Properties>
                    </Unit>
                    <Unit Name="AdaptationManagerGlobal" ProdRegsScope="General">
                      <Properties><Property Name="Mode" Type="String"><Restrictions><Restriction Value="Manual" /><Restriction Value="Automatic" /></Restrictions></Property></Properties>
                    </Unit>
                    <Unit Name="Compression" ProdRegsScope="Program">
                      <Properties><Property Name="GainStep" Type="Int" MinValue="1" MaxValue="2" /></Properties>
                    </Unit>
                  </Units>
                  <ProdRegsProgramSlots xmlns=""><ProdRegsProgramSlot Name="P1" /></ProdRegsProgramSlots>
                  <ProgramTemplateGroups xmlns="">
                    <ProgramTemplateGroup Name="Relief">
                      <ProgramTemplates><ProgramTemplate Name="Tinnitus" /></ProgramTemplates>
                      <Units><Unit Link="Tinnitus" /><Unit Link="Compression" /></Units>
                    </ProgramTemplateGroup>
                  </ProgramTemplateGroups>
                  <ProdRegsProgramProperties xmlns="">
                    <ProdRegsProgramProperty Name="ProgramSlot" Type="String"><Restrictions><Restriction Value="P1" /></Restrictions></ProdRegsProgramProperty>
                    <ProdRegsProgramProperty Name="ProgramTemplate" Type="String"><Restrictions><Restriction Value="Tinnitus" /></Restrictions></ProdRegsProgramProperty>
                  </ProdRegsProgramProperties>
                </ProdRegsMap>
                """),
            ProdRegsTransformations = new ProdRegsTransformationsPackage
            {
                PackageVersion = new Version(4, 0),
                ScopeTranslation = XElement.Parse("""
                    <ProdRegsProgramSlot2RecordTable>
                      <ProgramSlot Name="P1"><Record Scope="Program" Name="Standard1" /></ProgramSlot>
                    </ProdRegsProgramSlot2RecordTable>
                    """),
                TransformationParts =
                [
                    XElement.Parse("""
                        <TransformationPart Name="Tinnitus">
                          <SelectionTransformers>
                            <SelectionTransformer Scope="Program">
                              <Parameters><Parameter Name="Level" Link="ProdRegs.Program.Tinnitus.ShapingLevel" /></Parameters>
                              <Transformations>
                                <Transformation>
                                  <Conditions><Condition Parameter="Level"><Include Value="2" /></Condition></Conditions>
                                  <Results><Result Name="TinnitusShapingLevel" Value="Level2" /></Results>
                                </Transformation>
                                <Transformation>
                                  <Results><Result Name="TinnitusShapingLevel" Value="Level1" /></Results>
                                </Transformation>
                              </Transformations>
                            </SelectionTransformer>
                          </SelectionTransformers>
                        </TransformationPart>
                        """),
                    XElement.Parse("""
                        <TransformationPart Name="Compression">
                          <SelectionTransformers>
                            <SelectionTransformer Scope="Program">
                              <Parameters><Parameter Name="Step" Link="ProdRegs.Program.Compression.GainStep" /></Parameters>
                              <Transformations>
                                <Transformation>
                                  <Conditions><Condition Parameter="Step"><Include Value="2" /></Condition></Conditions>
                                  <Results><Result Name="CompressionMap" Value="Step2" /></Results>
                                </Transformation>
                                <Transformation>
                                  <Results><Result Name="CompressionMap" Value="Step1" /></Results>
                                </Transformation>
                              </Transformations>
                            </SelectionTransformer>
                          </SelectionTransformers>
                        </TransformationPart>
                        """),
                ],
            },
        };

        // Platform: 16 kHz, a 4-channel filterbank (FFT size 8) with a Hann prototype filter; one control and MPO band per channel.
        var prototype = Enumerable.Range(0, 8).Select(n => 0.25 * (1 - Math.Cos(2 * Math.PI * n / 8))).ToArray();
        var es = new Dictionary<string, object>
        {
            ["samplingFrequency"] = 16000.0, ["tinnitusVolumeBias"] = 0.0,
            ["filterbankFftsize"] = 8.0, ["filterbankNumchan"] = 4.0, ["filterbankDownsampling"] = 1.0,
            ["filterbankPrototypefilterAnalysis"] = prototype, ["filterbankDelayAnalysis"] = 0.0,
            ["filterbankPrototypefilterSynthesis"] = prototype, ["filterbankDelaySynthesis"] = 0.0, ["ddcMultiplier"] = 1.0,
            ["ctrlpathMap"] = Bands, ["gainpathMap"] = Bands, ["gainpathAlpha"] = Zeros,
            ["mpoMap"] = Bands, ["mpoBsMap"] = Bands, ["mpoOsStartIdx"] = Bands, ["mpoOsStopIdx"] = Bands,
            ["mpoLeAtkCoef"] = Filled(0.5), ["mpoLeRelCoef"] = Filled(0.5), ["mpoOgleRelMinval"] = Zeros,
            ["mpoOgleCalibValue"] = Filled(100), ["sndEnhaBandwidthReduction"] = Zeros,
            ["safetyMpoLeAtkCoef"] = 0.5, ["safetyMpoLeRelCoef"] = 0.5, ["safetyMpoCalibValue"] = 100.0,
            ["safetyMpoUserValueOffset"] = 0.0, ["safetyMpoNonuserValueOffset"] = 0.0,
        };
        es["fogMinCorrection"] = 0.0;
        es["compressorWsMapmtx"] = Enumerable.Range(0, 4).Select(row => Enumerable.Range(0, 4).Select(col => row == col ? 1.0 : 0.0).ToArray()).ToArray();
        es["compressorMap"] = Bands;
        foreach (var (name, value) in es)
        {
            model.Constants["ESPlatform." + name] = value;
        }

        // Hardware: flat D/A converter; receiver 10 Pa/V up to its measured 100 V (where it saturates).
        model.Constants["ASTHI.StandardSpecificationFrequencies"] = new[] { 250.0, 500, 1000, 2000, 4000, 8000 };
        model.Constants["HWIP.OutputChannelInterpolationFilterResponse"] = Enumerable.Repeat(1.0, 6).ToArray();
        model.Constants["HWIP.OutputChannelDigitalDCCutResponse"] = Enumerable.Repeat(1.0, 6).ToArray();
        model.Constants["HWIP.DigitalToAnalogConverterSensitivity"] = Enumerable.Repeat(1.0, 6).ToArray();
        model.Constants["ASTHI.RecSensInputLevels"] = new[] { 100.0 };
        model.Constants["HWIP.RecSens"] = new[] { Enumerable.Repeat(1000.0, 6).ToArray() };

        // Front end: flat microphones (1 V/Pa), A/D converter and input filters; the input AGC far above the test levels.
        model.Constants["HWIP.MicrophoneSensitivityFront"] = Enumerable.Repeat(1.0, 6).ToArray();
        model.Constants["HWIP.MicrophoneSensitivityRear"] = Enumerable.Repeat(1.0, 6).ToArray();
        model.Constants["HWIP.MicrophoneNormalizationFront"] = 1.0;
        model.Constants["HWIP.MicrophoneNormalizationRear"] = 1.0;
        model.Constants["HWIP.InputAGCAttackLevel"] = 200.0;
        model.Constants["HWIP.AnalogToDigitalConverterSensitivity"] = Enumerable.Repeat(1.0, 6).ToArray();
        model.Constants["HWIP.ProgrammableGainAmplifierResponse"] = Enumerable.Repeat(1.0, 6).ToArray();
        model.Constants["HWIP.InputChannelLowpassResponse"] = Enumerable.Repeat(1.0, 6).ToArray();
        model.Constants["HWIP.InputChannelDigitalDCCutResponse"] = Enumerable.Repeat(1.0, 6).ToArray();

        // Gain path: a linear compressor (the same gain at both kneepoints) of 20 dB (step 1) or 26 dB (step 2);
        // no adaptation, reference-test, full-on or feedback limit in the way.
        void Constant(string parameter, string effect, object value) => model.Constants[$"FDSM.{parameter}@Effects.{effect}.Default"] = value;
        double[][] Table(double value) => new[] { Filled(value), Filled(value) };
        foreach (var (step, gain) in new[] { ("Step1", 20.0), ("Step2", 26.0) })
        {
            model.Constants[$"FDSM.compressorGainKneepoints@Effects.CompressionMap.{step}"] = new[] { Filled(0), Filled(120) };
            model.Constants[$"FDSM.compressorGainValues@Effects.CompressionMap.{step}"] = Table(gain);
            model.Constants[$"FDSM.compressorGainMinval@Effects.CompressionMap.{step}"] = Filled(-100);
            model.Constants[$"FDSM.compressorGainMaxval@Effects.CompressionMap.{step}"] = Filled(100);
        }
        Constant("compressorAamGainKneepoints", "AutoAdaptationMap", new[] { Filled(0), Filled(120) });
        Constant("compressorAamGainValues", "AutoAdaptationMap", Table(0));
        Constant("compressorAamGainMinval", "AutoAdaptationMap", Filled(-100));
        Constant("compressorAamGainMaxval", "AutoAdaptationMap", Filled(100));
        Constant("internalMicOutputCorrection", "MicPathVentGain", Zeros);
        Constant("fogReferenceTestGain", "GainControlReferenceTest", 0.0);
        Constant("compressorAbssqr", "CompressionConcept", "off");
        Constant("compressorOgleAtkMinval", "CompressionConcept", Zeros);
        Constant("compressorOgleRelMinval", "CompressionConcept", Zeros);
        Constant("compressorAudiologicalCalib", "CompressionConcept", Zeros);
        Constant("compressorOgleCalibValue", "CompressionConcept", Filled(100));
        Constant("compressorLeAtkCoef", "CompressionConcept", Filled(0.5));
        Constant("compressorLeRelCoef", "CompressionConcept", Filled(0.5));
        Constant("hybridCalibration", "CompressionConcept", Filled(100));
        Constant("fogBuildToHearingLossGain", "FullOnGainReduction", 0.0);
        Constant("fogFullOnGain", "GainControlFullOn", Zeros);
        Constant("fogMicPathMaxGain", "MicPathMaxGain", Filled(100));
        Constant("fogCorrectionEnable", "BeamformerDirectionalityPattern", 0.0);
        Constant("igmax", "AntiFeedbackIgMax", Filled(100));
        Constant("calibInputCorrectionFront", "InputCorrectionMicPath", Filled(1));
        Constant("calibInputCorrectionRear", "InputCorrectionMicPath", Filled(1));
        Constant("SlowIagcEnable", "ExtendedDynamicRangeControl", 0.0);
        Constant("SlowGainLimit", "ExtendedDynamicRangeControl", 0.0);

        // Effect states: tinnitus shaping per level; MPO and output corrections far from limiting.
        void State(string parameter, string effect, string state, double[] value) => model.Constants[$"FDSM.{parameter}@Effects.{effect}.{state}"] = value;
        State("tinnitusShapingGain", "TinnitusShapingLevel", "Level1", Zeros);
        State("tinnitusShapingGain", "TinnitusShapingLevel", "Level2", Filled(6));
        State("mpoValue", "MPOClient", "Default", Filled(200));
        State("mpoTechValue", "PowerLevelVariant", "Default", Filled(200));
        State("calibOutputCorrectionReceiverSpeaker", "PowerLevelVariant", "Default", Zeros);
        State("calibOutputCorrectionAcousticsAndVent", "OutputCorrectionAcousticsAndVent", "Default", Zeros);
        State("calibOutputCorrectionEarAnatomy", "OutputCorrectionEarAnatomy", "Default", Zeros);
        return model;
    }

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
