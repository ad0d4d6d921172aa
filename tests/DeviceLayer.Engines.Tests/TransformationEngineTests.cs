/*
 * Tests the two transformation engines end to end on one model: HIID properties become an effect
 * selection, and that selection becomes a chip register value. CreateModel is internal so that the
 * other test classes can start from the same effect, register frame and HIID part and then change
 * or extend them.
 */
using System.Xml.Linq;
using Microsoft.Extensions.DependencyInjection;
using Syrora.MpHal.EffectsTransformationEngine;
using Syrora.MpHal.HearingInstrumentContracts;
using Syrora.MpHal.ProdRegsTransformationEngine;

namespace DeviceLayer.Engines.Tests;

public class TransformationEngineTests
{
    /// <summary>
    /// The fixture identity plus a beige housing colour, which the Housing part below reads through
    /// its Color parameter.
    /// </summary>
    private static readonly Dictionary<string, object> Properties = new(ModelFixture.Identity())
    {
        ["HIID.Housing.Color"] = "Beige",
    };

    /// <summary>
    /// HousingLed has the states On and Off, and its frame maps On to Led.mode 1 and Off to
    /// Led.mode 0 on the Led region instance. The Housing part selects Off when Color includes
    /// "beige" and On otherwise. The first test feeds "Beige" and expects Off, so the match it
    /// relies on ignores case.
    /// </summary>
    internal static ModelFixture CreateModel() => new()
    {
        EffectsInterface = XElement.Parse("""
            <EffectsInterface>
              <Effect Name="HousingLed" Scope="General">
                <State Name="On" Content="" Selection="Standard" />
                <State Name="Off" Content="" Selection="Standard" />
              </Effect>
            </EffectsInterface>
            """),
        EffectsTransformations = XElement.Parse("""
            <EffectsTransformations>
              <SelectionTransformationFrame Link="HousingLed">
                <Decision TextValue="On"><Variable RegionInstance="Led" Register="Led.mode" PrimValue="1" /></Decision>
                <Decision TextValue="Off"><Variable RegionInstance="Led" Register="Led.mode" PrimValue="0" /></Decision>
              </SelectionTransformationFrame>
            </EffectsTransformations>
            """),
        HwTransformationParts =
        [
            XElement.Parse("""
                <TransformationPart Name="Housing">
                  <SelectionTransformers>
                    <SelectionTransformer Scope="General">
                      <Parameters><Parameter Name="Color" Link="HIID.Housing.Color" /></Parameters>
                      <Transformations>
                        <Transformation>
                          <Conditions><Condition Parameter="Color"><Include Value="beige" /></Condition></Conditions>
                          <Results><Result Name="HousingLed" Value="Off" /></Results>
                        </Transformation>
                        <Transformation>
                          <Results><Result Name="HousingLed" Value="On" /></Results>
                        </Transformation>
                      </Transformations>
                    </SelectionTransformer>
                  </SelectionTransformers>
                </TransformationPart>
                """),
        ],
    };

    [Fact]
    public void Device_data_becomes_effect_selections_and_then_register_values()
    {
        var services = CreateModel().Compose();
        var prodRegs = services.GetRequiredService<IProdRegsTransformationEngine>();
        var effects = services.GetRequiredService<IEffectsTransformationEngine>();

        // Only HIID data is given, so the Housing part alone decides the selection.
        var selections = prodRegs.TransformToEffects(new HiidData { Version = new Version(1, 0), Properties = Properties });
        // ToList runs the transformation here, before the assertions, and makes the registers
        // countable.
        var registers = effects.TransformToChip(selections).ToList();

        // "Beige" matches the first transformation, so exactly one selection is expected:
        // HousingLed Off.
        var state = Assert.IsType<EffectSelectionState>(Assert.Single(selections.EffectSelections));
        Assert.Equal(("HousingLed", "Off"), (state.EffectName, state.State));
        var register = Assert.Single(registers);
        // Off maps through the frame to PrimValue 0 on a General-scope control register.
        // Convert.ToInt32 lets the comparison hold whatever numeric type the value is stored as.
        Assert.Equal(("Led.mode", "Control", "General", 0), (register.Name, register.ParameterType, register.Scope, Convert.ToInt32(register.Value)));
    }

    [Fact]
    public void Device_data_naming_another_generic_model_than_the_instrument_model_belongs_to_is_refused()
    {
        var prodRegs = CreateModel().Compose().GetRequiredService<IProdRegsTransformationEngine>();
        // Sets the generic model key in a copy, so the shared Properties dictionary stays
        // unchanged for the other test.
        var properties = new Dictionary<string, object>(Properties) { ["HIID.EIMGenericModelKey.GenericModel"] = 8u };

        var error = Assert.Throws<ProdRegsTransformationException>(() => prodRegs.TransformToEffects(new HiidData { Version = new Version(1, 0), Properties = properties }));

        // Exception.ToString includes inner exceptions, so the expected text may come from any
        // exception in the chain.
        Assert.Contains("does not match generic model", error.ToString());
    }
}
