using System.Globalization;
using System.Xml.Linq;
using DeviceLayer.Engines.Tests;
using Syrora.MpHal.HardwareAbstractionInterfaces.DataTypes;

namespace DeviceLayer.Config.Tests;

/// <summary>
/// A small instrument model for device simulation, made from what the simulation manager and the
/// transformation engines read: the effects interface (effect scopes and states), the factory
/// effect configuration, a production-register map whose tinnitus unit selects the state of the
/// TinnitusShapingLevel effect, and the constants of the platform (ESPlatform.*), the hardware
/// (HWIP.*, ASTHI.*) and the effect states (FDSM.*, stored per state). Test data only: <see cref="Compose"/>
/// writes it into a configuration database (MpConfig) through the device-layer tests' <see cref="ModelFixture"/>,
/// and the device layer reads it through the bridge providers (133).
/// </summary>
internal sealed class SimulationModel
{
    /// <summary>
    /// Starts as an empty root element, so a model not built by Small still hands Describe an
    /// element rather than null.
    /// </summary>
    public XElement EffectsInterface { get; set; } = new("EffectsInterface");
    /// <summary>
    /// ProdRegsMap, ProdRegsTransformations and DefaultProductionEffects stay null unless set, and
    /// Describe passes them to the fixture as they are.
    /// </summary>
    public XElement ProdRegsMap { get; set; }
    public ProdRegsTransformationsPackage ProdRegsTransformations { get; set; }
    public XElement DefaultProductionEffects { get; set; }
    /// <summary>
    /// Names are stored without a prefix; Describe writes each one as "Effects." plus the name.
    /// </summary>
    public string[] SimulationEffects { get; set; } = [];
    /// <summary>
    /// Constants by key ("ESPlatform.x", "HWIP.x"); a constant of a selection (e.g. an effect state) is stored under
    /// "key@Gate.Name.Value" (e.g. "FDSM.x@Effects.CompressionMap.Step1").
    /// </summary>
    public Dictionary<string, object> Constants { get; } = new();
    /// <summary>
    /// The instrument's selection frames (e.g. which hardware variant a front-end response is measured for).
    /// </summary>
    public Dictionary<string, object> SelectionFrames { get; } = new();
    /// <summary>
    /// Copied unchanged to the fixture's Generation by Describe.
    /// </summary>
    public Version Generation { get; set; } = new(3, 0);

    /// <summary>
    /// The HIPC configuration of an instrument of this model (model, platform, release package).
    /// </summary>
    public static Dictionary<string, object> Hipc() => new()
    {
        ["HIPC.InternalInstrumentModel"] = "HIPC.InternalInstrumentModel.Alpha",
        ["HIPC.GenericModel"] = "HIPC.GenericModel.GM7",
        ["HIPC.HardwarePlatform"] = "HIPC.HardwarePlatform.HP1",
        ["ReleasePackageVersion"] = ModelFixture.ReleasePackageVersion,
    };

    /// <summary>
    /// Each name becomes a General-scope effect with one Default state and a Variable selecting
    /// Default in the General.Fixed setup; Small leaves the InputAmp and InputChannel names out of
    /// SimulationEffects.
    /// </summary>
    private static readonly string[] GeneralEffects =
    {
        "PowerLevelVariant", "OutputCorrectionAcousticsAndVent", "OutputCorrectionEarAnatomy",
        "InputAmpGainFrontMic", "InputAmpGainRearMic", "InputChannelHighPassFront", "InputChannelHighPassRear",
        "InputChannelLowPassFront", "InputChannelLowPassRear",
        "MicPathVentGain", "AutoAdaptationMap", "GainControlReferenceTest", "CompressionConcept", "FullOnGainReduction",
        "GainControlFullOn", "MicPathMaxGain", "BeamformerDirectionalityPattern", "AntiFeedbackIgMax", "InputCorrectionMicPath",
        "ExtendedDynamicRangeControl", "InputCorrectionTelecoilShoe", "AuxPathVentGain", "BassBoost", "AuxPathMaxGain",
    };

    /// <summary>
    /// An expression-bodied property, so every read allocates a new array and no two constants
    /// share one instance; the four values, one per filterbank channel, fill the map constants.
    /// </summary>
    private static double[] Bands => new[] { 0.0, 1, 2, 3 };

    /// <summary>
    /// A new four-element array of zeros on every read, for the same reason as Bands.
    /// </summary>
    private static double[] Zeros => Filled(0);

    /// <summary>
    /// Always four entries, matching filterbankNumchan = 4 and the four Bands; for example,
    /// Filled(100) gives [100, 100, 100, 100].
    /// </summary>
    private static double[] Filled(double value) => Enumerable.Repeat(value, 4).ToArray();

    /// <summary>
    /// A small model of a 4-channel platform whose program P1 holds a tinnitus unit (its shaping level selects the state of
    /// TinnitusShapingLevel) and a compression unit (its gain step selects the CompressionMap state: 20 or 26 dB of linear gain).
    /// </summary>
    public static SimulationModel Small()
    {
        // SimulationEffects lists the three program effects plus the 24 GeneralEffects minus the 2
        // starting "InputAmp" and the 4 starting "InputChannel", which gives 21 names. The default
        // production setup selects Level1, Default and Step1 for Program.Standard1, the record
        // that ScopeTranslation assigns to slot P1. In each transformation part, the
        // transformation conditioned on the value 2 comes before an unconditioned one giving
        // Level1 or Step1. With MinValue 1 and MaxValue 2 in the map, these two entries cover
        // every allowed ShapingLevel and GainStep.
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
        // Counts such as FFT size and channel number are written as doubles, so Type reports them
        // as "Double" rather than "Int". The prototype is 0.25·(1 − cos(2πn/8)) for n = 0..7; for
        // example, n = 2 gives 0.25 and n = 4 gives 0.5, and the eight taps sum to 2. The same
        // array instance is stored for both analysis and synthesis.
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
        // A 4×4 identity matrix, since row == col gives 1.0 and all other entries are 0.0; Value
        // writes it with Rows 4 and Cols 4.
        es["compressorWsMapmtx"] = Enumerable.Range(0, 4).Select(row => Enumerable.Range(0, 4).Select(col => row == col ? 1.0 : 0.0).ToArray()).ToArray();
        es["compressorMap"] = Bands;
        // Each entry becomes a key "ESPlatform.<name>", which Describe collects into the document
        // with Id ESPlatformConstants.ES1.
        foreach (var (name, value) in es)
        {
            model.Constants["ESPlatform." + name] = value;
        }

        // Hardware: flat D/A converter; receiver 10 Pa/V up to its measured 100 V (where it saturates).
        model.Constants["ASTHI.StandardSpecificationFrequencies"] = new[] { 250.0, 500, 1000, 2000, 4000, 8000 };
        // The six entries of each hardware response line up with the six standard specification
        // frequencies above.
        model.Constants["HWIP.OutputChannelInterpolationFilterResponse"] = Enumerable.Repeat(1.0, 6).ToArray();
        model.Constants["HWIP.OutputChannelDigitalDCCutResponse"] = Enumerable.Repeat(1.0, 6).ToArray();
        model.Constants["HWIP.DigitalToAnalogConverterSensitivity"] = Enumerable.Repeat(1.0, 6).ToArray();
        model.Constants["ASTHI.RecSensInputLevels"] = new[] { 100.0 };
        // One row per receiver input level: one level (100) gives one six-value row, written as a
        // MatrixDouble with Rows 1 and Cols 6.
        model.Constants["HWIP.RecSens"] = new[] { Enumerable.Repeat(1000.0, 6).ToArray() };

        // Front end: flat microphones (1 V/Pa), A/D converter and input filters; the input AGC far above the test levels.
        model.Constants["HWIP.MicrophoneSensitivityFront"] = Enumerable.Repeat(1.0, 6).ToArray();
        model.Constants["HWIP.MicrophoneSensitivityRear"] = Enumerable.Repeat(1.0, 6).ToArray();
        // The normalizations are scalars, so they are written with Type "Double", unlike the
        // per-frequency vectors around them.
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
        // Two rows, one for each of the two kneepoints; for example, Table(20) gives
        // [[20,20,20,20],[20,20,20,20]].
        double[][] Table(double value) => new[] { Filled(value), Filled(value) };
        // Both steps use the same parameter names under the gates Effects.CompressionMap.Step1 and
        // .Step2, so Describe merges each parameter into one constant with two value groups.
        foreach (var (step, gain) in new[] { ("Step1", 20.0), ("Step2", 26.0) })
        {
            // The kneepoints at 0 and 120 paired with Table(gain) give the same gain at both ends,
            // for example 20 dB at both 0 and 120 for Step1.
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
        // A string value, so Type gives "String" and Value writes the text as it is.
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
        // Level1 and Level2 share one parameter name, so Describe emits one tinnitusShapingGain
        // constant with two value groups: 0 in every band for Level1 and 6 for Level2.
        State("tinnitusShapingGain", "TinnitusShapingLevel", "Level1", Zeros);
        State("tinnitusShapingGain", "TinnitusShapingLevel", "Level2", Filled(6));
        State("mpoValue", "MPOClient", "Default", Filled(200));
        State("mpoTechValue", "PowerLevelVariant", "Default", Filled(200));
        State("calibOutputCorrectionReceiverSpeaker", "PowerLevelVariant", "Default", Zeros);
        State("calibOutputCorrectionAcousticsAndVent", "OutputCorrectionAcousticsAndVent", "Default", Zeros);
        State("calibOutputCorrectionEarAnatomy", "OutputCorrectionEarAnatomy", "Default", Zeros);
        return model;
    }

    /// <summary>
    /// Writes the model into a new configuration database and composes the device layer over it.
    /// </summary>
    public IServiceProvider Compose()
    {
        // Each call builds a new fixture, so repeated calls do not share documents.
        var fixture = new ModelFixture();
        // Has to run before fixture.Compose, because Describe is what fills the fixture's
        // documents.
        Describe(fixture);
        return fixture.Compose();
    }

    /// <summary>
    /// Writes the model into the documents of the given fixture; constants of a document the fixture already holds are
    /// added to it.
    /// </summary>
    public void Describe(ModelFixture fixture)
    {
        // Each of these assignments replaces whatever the fixture held before, unlike the
        // constants documents, which are merged.
        fixture.EffectsInterface = EffectsInterface;
        fixture.ProdRegsMap = ProdRegsMap;
        fixture.ProdRegsTransformations = ProdRegsTransformations;
        fixture.DefaultProductionEffects = DefaultProductionEffects;
        fixture.Generation = Generation;
        // The platform has no variations: every instrument of the model is on it.
        fixture.HardwarePlatformVariations = [];
        // Set through the indexer, so an existing SimulationEffects document is replaced; for
        // example, "CompressionMap" is written as Id "Effects.CompressionMap".
        fixture.ReleaseDocuments["SimulationEffects"] = new XElement("SimulationEffects", SimulationEffects.Select(e => new XElement("Effect", new XAttribute("Id", "Effects." + e))));
        foreach (var group in Constants.GroupBy(c => c.Key.Split('.')[0]))
        {
            // The inner grouping on the text before '@' gathers all states of one parameter, and
            // the Substring removes "Group." from the front. For example, the two
            // compressorGainValues keys become Id "compressorGainValues" with two entries.
            var document = new XElement(group.Key, group.GroupBy(c => c.Key.Split('@')[0]).Select(constant => Constant(constant.Key.Substring(group.Key.Length + 1), constant.ToArray())));
            // Selection frames are written only into the HWIP document, so they appear only when
            // the model has at least one HWIP constant.
            if (group.Key == "HWIP")
            {
                document.Add(new XElement("SelectionFrames", SelectionFrames.Select(frame => new XElement("SelectionFrame", new XAttribute("Id", frame.Key),
                    new XElement("ValueGroups", new XElement("ValueGroup", new XElement("Value", frame.Value)))))));
            }
            // ASTHI per model, ESPlatform per ES platform target (ES1), the others per hardware platform (HP1).
            var id = group.Key switch { "ASTHI" => "ASTHI", "ESPlatform" => "ESPlatformConstants.ES1", _ => group.Key + ".HP1" };
            // When the fixture already has a document with this Id, its existing children stay and
            // the new Constant and SelectionFrames elements are appended after them.
            if (fixture.ReleaseDocuments.TryGetValue(id, out var held))
            {
                held.Add(document.Elements());
            }
            else
            {
                // Otherwise the new document is stored under the Id, with its root named after the
                // group.
                fixture.ReleaseDocuments[id] = document;
            }
        }
        // Replaces any existing view; there is one gate per frame key, and its input source is the
        // text before the key's first dot. It is written as an empty root when there are no
        // frames.
        fixture.ReleaseDocuments["SelectionGateAssignmentView"] = new XElement("SelectionGateAssignmentView",
            SelectionFrames.Keys.Select(frame => new XElement("SelectionGate", new XAttribute("Link", frame), new XAttribute("AssignedInInputSource", frame.Split('.')[0]))));
    }

    /// <summary>
    /// A constant of a constants document: one value group, or one per value of the selection gate it depends on.
    /// </summary>
    private static XElement Constant(string id, KeyValuePair<string, object>[] values)
    {
        // Only the first entry's key is read for the gate; for example,
        // "Effects.CompressionMap.Step1" has the gate name "Effects.CompressionMap". Every entry
        // of a constant is therefore expected to share one gate name and one value type.
        var gate = values[0].Key.Contains('@') ? values[0].Key.Split('@')[1] : null;
        var gateName = gate?.Substring(0, gate.LastIndexOf('.'));
        var type = Type(values[0].Value);
        // LINQ to XML skips null content, so a constant without a gate gets neither a Dependencies
        // attribute nor Dependency elements. Otherwise each ValueGroup's Dependency is the last
        // segment of its own key, such as "Step2".
        return new XElement("Constant", new XAttribute("Id", id), new XAttribute("Type", type),
            new XElement("ValueGroups", gateName == null ? null : new XAttribute("Dependencies", gateName),
                values.Select(v => new XElement("ValueGroup",
                    gateName == null ? null : new XElement("Dependency", v.Key.Split('@')[1].Split('.').Last()),
                    Value(v.Value)))));
    }

    /// <summary>
    /// double[][] is matched before double[], and every other type throws with its type name; an
    /// int[] value, for example, is not accepted.
    /// </summary>
    private static string Type(object value) => value switch
    {
        double[][] => "MatrixDouble",
        double[] => "VectorDouble",
        double => "Double",
        int => "Int",
        string => "String",
        _ => throw new NotSupportedException(value.GetType().Name),
    };

    /// <summary>A value; a matrix is written column by column (its Cols vectors of Rows values each).</summary>
    private static XElement Value(object value) => value switch
    {
        double[][] matrix => new XElement("Value", new XAttribute("Rows", matrix.Length), new XAttribute("Cols", matrix[0].Length),
            "[" + string.Join(",", Enumerable.Range(0, matrix[0].Length).Select(column => Vector(matrix.Select(row => row[column])))) + "]"),
        double[] vector => new XElement("Value", new XAttribute("Cols", vector.Length), Vector(vector)),
        double number => new XElement("Value", number.ToString("R", CultureInfo.InvariantCulture)),
        int number => new XElement("Value", number.ToString(CultureInfo.InvariantCulture)),
        _ => new XElement("Value", value),
    };

    /// <summary>
    /// Uses round-trip format and the invariant culture, so 0.5 becomes "0.5" and 100 becomes
    /// "100", separated by commas without spaces. Value's matrix case uses it once per column:
    /// kneepoints [[0,0,0,0],[120,120,120,120]] become Rows 2, Cols 4,
    /// "[[0,120],[0,120],[0,120],[0,120]]".
    /// </summary>
    private static string Vector(IEnumerable<double> values) => "[" + string.Join(",", values.Select(v => v.ToString("R", CultureInfo.InvariantCulture))) + "]";
}
