using System.Xml.Linq;
using Microsoft.Extensions.DependencyInjection;
using Syrora.MpHal.EffectsTransformationEngine;
using Syrora.MpHal.HearingInstrumentContracts;
using Syrora.MpHal.ProdRegsTransformationEngine;

namespace DeviceLayer.Engines.Tests;

public class TransformationEngineTests
{
    private static readonly Dictionary<string, object> Properties = new()
    {
        ["HIID.EIMGenericModelKey.GenericModel"] = 7u,
        ["HIID.Housing.Color"] = "Beige",
    };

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
                <Decision TextValue="On"><Variable RegionInstance="Led" Register="LedControl" PrimValue="1" /></Decision>
                <Decision TextValue="Off"><Variable RegionInstance="Led" Register="LedControl" PrimValue="0" /></Decision>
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

        var selections = prodRegs.TransformToEffects(new HiidData { Version = new Version(1, 0), Properties = Properties });
        var registers = effects.TransformToChip(selections).ToList();

        var state = Assert.IsType<EffectSelectionState>(Assert.Single(selections.EffectSelections));
        Assert.Equal(("HousingLed", "Off"), (state.EffectName, state.State));
        var register = Assert.Single(registers);
        Assert.Equal(("LedControl", "Control", "General", 0), (register.Name, register.ParameterType, register.Scope, Convert.ToInt32(register.Value)));
    }
}
