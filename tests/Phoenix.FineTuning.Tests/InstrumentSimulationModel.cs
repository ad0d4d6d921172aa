using System.Xml.Linq;
using DeviceLayer.Config.Tests;
using DeviceLayer.Engines.Tests;
using Syrora.MpHal.HardwareAbstractionInterfaces.DataTypes;

namespace Phoenix.FineTuning.Tests;

/// <summary>
/// What the device simulation (125) reads of the tests' instrument model, for the fitted session of
/// <see cref="FineTuningAssistantTests.Fitted"/>: the small simulation model of the device-layer tests (effects, platform,
/// hardware and effect-state constants) with the production-register map of the session's units, its program P1
/// (template PTM.Template.General) on the effect record Standard1, and the adaptation manager's current step selecting
/// the compression map (step 0: 20 dB of linear gain, step 1: 26 dB).
/// </summary>
internal static class InstrumentSimulationModel
{
    /// <summary>Writes the simulation model into the instrument model's documents (a ProductModels.Describe instrument model).</summary>
    internal static void Describe(ModelFixture model)
    {
        var simulation = SimulationModel.Small();
        simulation.ProdRegsMap = ProdRegsMap;
        simulation.ProdRegsTransformations = new ProdRegsTransformationsPackage
        {
            PackageVersion = new Version(4, 0),
            ScopeTranslation = XElement.Parse("""<ProdRegsProgramSlot2RecordTable><ProgramSlot Name="P1"><Record Scope="Program" Name="Standard1" /></ProgramSlot></ProdRegsProgramSlot2RecordTable>"""),
            TransformationParts =
            [
                XElement.Parse("""
                    <TransformationPart Name="Compression">
                      <SelectionTransformers>
                        <SelectionTransformer Scope="Program">
                          <Parameters><Parameter Name="Step" Link="ProdRegs.General.AdaptationManagerGlobal.CurrentStep" /></Parameters>
                          <Transformations>
                            <Transformation>
                              <Conditions><Condition Parameter="Step"><Include Value="1" /></Condition></Conditions>
                              <Results><Result Name="CompressionMap" Value="Step2" /></Results>
                            </Transformation>
                            <Transformation><Results><Result Name="CompressionMap" Value="Step1" /></Results></Transformation>
                          </Transformations>
                        </SelectionTransformer>
                      </SelectionTransformers>
                    </TransformationPart>
                    """),
            ],
        };
        // Telecoil front end as the device-layer tests' telecoil case has it: flat telecoil and amplifier, input filters
        // measured for the telecoil state, no shoe correction; the auxiliary gain path without corrections.
        double[] Flat(int length, double value) => Enumerable.Repeat(value, length).ToArray();
        simulation.Constants["HWIP.TelecoilAndAmplifierResponse"] = Flat(6, 1);
        simulation.SelectionFrames["HWIP.InputChannelLowpassFrontMicrophoneState"] = "Telecoil";
        simulation.SelectionFrames["HWIP.InputChannelDigitalDCCutTelecoilState"] = "Telecoil";
        simulation.Constants["HWIP.InputChannelLowpassResponse2@HWIP.InputChannelLowpassState.Telecoil"] = Flat(6, 1);
        simulation.Constants["HWIP.InputChannelDigitalDCCutResponse2@HWIP.InputChannelDigitalDCCutState.Telecoil"] = Flat(6, 1);
        simulation.Constants["FDSM.auxIir1Enable@Effects.InputCorrectionTelecoilShoe.Default"] = 0.0;
        simulation.Constants["FDSM.auxIir1BiquadCoeffs1@Effects.InputCorrectionTelecoilShoe.Default"] = new[] { 1.0, 0, 0, 0, 0 };
        simulation.Constants["FDSM.auxIir1BiquadCoeffs2@Effects.InputCorrectionTelecoilShoe.Default"] = new[] { 1.0, 0, 0, 0, 0 };
        simulation.Constants["FDSM.auxOutputCorrection@Effects.AuxPathVentGain.Default"] = Flat(4, 0);
        simulation.Constants["FDSM.auxBassBoost@Effects.BassBoost.Default"] = Flat(4, 0);
        simulation.Constants["FDSM.auxPathMaxGain@Effects.AuxPathMaxGain.Default"] = Flat(4, 100);
        simulation.Describe(model);
        // The platform the instrument key names carries a removable speaker and the fitting level.
        model.HardwarePlatformVariations = ModelFixture.RemovableSpeakerVariations();
    }

    /// <summary>
    /// The session's general units with their properties' types and ranges; the program template holds none of its
    /// program units.
    /// </summary>
    private static readonly XElement ProdRegsMap = XElement.Parse("""
        <ProdRegsMap xmlns="http://www.hearing-vendor.example/Impact" Version="1.0" SchemaVersion="1.0">
          <ConfigurationMetadata xmlns="" Version="1.0" />
          <RestrictedVariableTypes xmlns=""><VariableType Type="Int" /><VariableType Type="String" /><VariableType Type="Boolean" /><VariableType Type="VectorDouble" /></RestrictedVariableTypes>
          <ProdRegsScopes xmlns=""><ProdRegsScope Name="General" /><ProdRegsScope Name="Program" /></ProdRegsScopes>
          <Units xmlns="">
            <Unit Name="FeedbackLimit" ProdRegsScope="General"><Properties>
              <Property Name="GainLimitFor0dBLoopgain" Type="VectorDouble" Dimensions="[16]" MinValue="0" MaxValue="120" /><Property Name="LimitHasBeenMeasured" Type="Boolean" />
            </Properties></Unit>
            <Unit Name="RealEarCompensation" ProdRegsScope="General"><Properties><Property Name="RECDD" Type="VectorDouble" Dimensions="[16]" MinValue="-50" MaxValue="50" /></Properties></Unit>
            <Unit Name="AdaptationManagerGlobal" ProdRegsScope="General"><Properties>
              <Property Name="Mode" Type="String"><Restrictions><Restriction Value="Manual" /><Restriction Value="Automatic" /></Restrictions></Property>
              <Property Name="CurrentStep" Type="Int" MinValue="0" MaxValue="1" /><Property Name="EndStep" Type="Int" MinValue="0" MaxValue="1" />
            </Properties></Unit>
            <Unit Name="VolumeControlGlobal" ProdRegsScope="General"><Properties><Property Name="ReserveGain" Type="String"><Restrictions><Restriction Value="5dB" /></Restrictions></Property>
              <Property Name="Type" Type="String"><Restrictions><Restriction Value="SmallLinear" /></Restrictions></Property></Properties></Unit>
          </Units>
          <ProdRegsProgramSlots xmlns=""><ProdRegsProgramSlot Name="P1" /></ProdRegsProgramSlots>
          <ProgramTemplateGroups xmlns="">
            <ProgramTemplateGroup Name="General"><ProgramTemplates><ProgramTemplate Name="PTM.Template.General" /></ProgramTemplates><Units /></ProgramTemplateGroup>
          </ProgramTemplateGroups>
          <ProdRegsProgramProperties xmlns="">
            <ProdRegsProgramProperty Name="ProgramSlot" Type="String"><Restrictions><Restriction Value="P1" /></Restrictions></ProdRegsProgramProperty>
            <ProdRegsProgramProperty Name="ProgramTemplate" Type="String"><Restrictions><Restriction Value="PTM.Template.General" /></Restrictions></ProdRegsProgramProperty>
          </ProdRegsProgramProperties>
        </ProdRegsMap>
        """);
}
