/*
 * Checks that the production-registers engine turns the register values of each program into
 * effect selections keyed by scope record. CreateEngine starts from the shared model fixture and
 * drops its HIID-driven part. It then installs a ProdRegs map, a slot-to-record table and one Led
 * transformation part, and resolves the engine from the composed container. Device and Program
 * build the input that the engine reads. Each test builds its own engine, so the tests share no
 * state.
 */
using System.Xml.Linq;
using Microsoft.Extensions.DependencyInjection;
using Syrora.MpHal.EffectsTransformationEngine;
using Syrora.MpHal.HardwareAbstractionInterfaces.DataTypes;
using Syrora.MpHal.HearingInstrumentContracts;
using Syrora.MpHal.ProdRegsTransformationEngine;

namespace DeviceLayer.Engines.Tests;

public class ProdRegsTransformationTests
{
    /// <summary>
    /// Each call builds a new fixture and container, so the changes made here do not reach the
    /// other test classes that call CreateModel.
    /// </summary>
    private static IProdRegsTransformationEngine CreateEngine()
    {
        var model = TransformationEngineTests.CreateModel();
        // Emptying the HIID parts leaves the Led part below as the only source of selections, so
        // the tests can compare the whole set of records.
        model.HwTransformationParts = [];
        // The map declares one Program-scope unit, Led, with an Int property Mode ranging from 0
        // to 3. It has two template groups: Standard (template Universal) links the Led unit, and
        // Relief (template Tinnitus) links none. The slot and template properties accept only the
        // listed values. The xmlns="" attributes take the children out of the root's namespace.
        model.ProdRegsMap = XElement.Parse("""
            <ProdRegsMap xmlns="http://www.hearing-vendor.example/Impact" Version="1.0" SchemaVersion="1.0">
              <RestrictedVariableTypes xmlns=""><VariableType Type="Int" /><VariableType Type="String" /></RestrictedVariableTypes>
              <ProdRegsScopes xmlns=""><ProdRegsScope Name="General" /><ProdRegsScope Name="Program" /></ProdRegsScopes>
              <Units xmlns="">
                <Unit Name="Led" ProdRegsScope="Program">
                  <Properties><Property Name="Mode" Type="Int" MinValue="0" MaxValue="3" /></Properties>
                </Unit>
              </Units>
              <ProdRegsProgramSlots xmlns=""><ProdRegsProgramSlot Name="P1" /><ProdRegsProgramSlot Name="P2" /></ProdRegsProgramSlots>
              <ProgramTemplateGroups xmlns="">
                <ProgramTemplateGroup Name="Standard">
                  <ProgramTemplates><ProgramTemplate Name="Universal" /></ProgramTemplates>
                  <Units><Unit Link="Led" /></Units>
                </ProgramTemplateGroup>
                <ProgramTemplateGroup Name="Relief">
                  <ProgramTemplates><ProgramTemplate Name="Tinnitus" /></ProgramTemplates>
                  <Units />
                </ProgramTemplateGroup>
              </ProgramTemplateGroups>
              <ProdRegsProgramProperties xmlns="">
                <ProdRegsProgramProperty Name="ProgramSlot" Type="String">
                  <Restrictions><Restriction Value="P1" /><Restriction Value="P2" /></Restrictions>
                </ProdRegsProgramProperty>
                <ProdRegsProgramProperty Name="ProgramTemplate" Type="String">
                  <Restrictions><Restriction Value="Universal" /><Restriction Value="Tinnitus" /></Restrictions>
                </ProdRegsProgramProperty>
              </ProdRegsProgramProperties>
            </ProdRegsMap>
            """);
        // The slot table sends slot P1 to Program record Standard1 and P2 to Standard2, and P2
        // inherits from P1. The single part reads Led.Mode and yields HousingLed On when Mode is
        // 2; otherwise the unconditioned second transformation yields Off.
        model.ProdRegsTransformations = new ProdRegsTransformationsPackage
        {
            PackageVersion = new Version(4, 0),
            ScopeTranslation = XElement.Parse("""
                <ProdRegsProgramSlot2RecordTable>
                  <ProgramSlot Name="P1"><Record Scope="Program" Name="Standard1" /></ProgramSlot>
                  <ProgramSlot Name="P2" InheritSlot="P1"><Record Scope="Program" Name="Standard2" /></ProgramSlot>
                </ProdRegsProgramSlot2RecordTable>
                """),
            TransformationParts =
            [
                XElement.Parse("""
                    <TransformationPart Name="Led">
                      <SelectionTransformers>
                        <SelectionTransformer Scope="Program">
                          <Parameters><Parameter Name="Mode" Link="ProdRegs.Program.Led.Mode" /></Parameters>
                          <Transformations>
                            <Transformation>
                              <Conditions><Condition Parameter="Mode"><Include Value="2" /></Condition></Conditions>
                              <Results><Result Name="HousingLed" Value="On" /></Results>
                            </Transformation>
                            <Transformation>
                              <Results><Result Name="HousingLed" Value="Off" /></Results>
                            </Transformation>
                          </Transformations>
                        </SelectionTransformer>
                      </SelectionTransformers>
                    </TransformationPart>
                    """),
            ],
        };
        // GetRequiredService throws if the container has no engine registered, so a composition
        // problem fails the test at once.
        return model.Compose().GetRequiredService<IProdRegsTransformationEngine>();
    }

    /// <summary>
    /// Builds device data with an empty HIPC configuration, the fixture identity as HIID and no
    /// general units, so only the given programs carry production registers.
    /// </summary>
    private static DeviceData Device(params Syrora.MpHal.HearingInstrumentContracts.Program[] programs) => new()
    {
        HipcConfiguration = new Dictionary<string, object>(),
        HiidSelection = new HiidData { Version = new Version(1, 0), Properties = ModelFixture.Identity() },
        ProdRegs = new ProdRegs { Version = "1.0", Units = [], Programs = programs },
    };

    /// <summary>
    /// A null mode gives a Tinnitus program with no units, which the Relief group allows. Any other
    /// mode gives a Universal program whose Led unit holds that Mode.
    /// </summary>
    private static Syrora.MpHal.HearingInstrumentContracts.Program Program(string slot, int? mode) => new()
    {
        ProgramSlot = slot,
        ProgramTemplate = mode is null ? "Tinnitus" : "Universal",
        Units = mode is null ? [] : [new Unit("Led") { Properties = new Dictionary<string, object> { ["Mode"] = mode.Value } }],
    };

    [Fact]
    public void Production_registers_of_each_program_become_effect_selections_of_its_record()
    {
        // Trace: P1 has Mode 2, so record Standard1 gets On. P2 has Mode 1, which the condition
        // does not include, so Standard2 gets Off.
        var selections = CreateEngine().TransformToEffects(Device(Program("P1", 2), Program("P2", 1)));

        // ToDictionary throws on a repeated record, so this also checks that each record got
        // exactly one selection.
        var states = selections.EffectSelections.Cast<EffectSelectionState>().ToDictionary(s => s.ScopeRecord, s => s.State);
        Assert.Equal(new Dictionary<string, string> { ["Standard1"] = "On", ["Standard2"] = "Off" }, states);
    }

    [Fact]
    public void Program_whose_template_lacks_the_unit_takes_the_value_from_the_slot_it_inherits_from()
    {
        // P2 is a Tinnitus program without the Led unit. Through InheritSlot it takes P1's Mode 2,
        // so Standard2 becomes On instead of Off.
        var selections = CreateEngine().TransformToEffects(Device(Program("P1", 2), Program("P2", null)));

        var states = selections.EffectSelections.Cast<EffectSelectionState>().ToDictionary(s => s.ScopeRecord, s => s.State);
        Assert.Equal("On", states["Standard2"]);
    }
}
