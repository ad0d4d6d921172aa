/*
 * Checks the HIID transformation engine over a minimal model: one Housing entry with an unsigned
 * Serial and an enumerated Color, mapped onto Nvm.Serial and Nvm.Color. CreateEngine writes that
 * interface and mapping into a fresh configuration database through ModelFixture and resolves the
 * engine from the composed container. One test converts properties to registers and back, and the
 * other shows an unmapped enumeration name is rejected.
 */
using System.Xml.Linq;
using Microsoft.Extensions.DependencyInjection;
using Syrora.MpHal.HardwareAbstractionInterfaces.DataTypes;
using Syrora.MpHal.HearingInstrumentContracts;
using Syrora.MpHal.HiidTransformationEngine;

namespace DeviceLayer.Engines.Tests;

public class HiidTransformationTests
{
    /// <summary>
    /// One version serves the interface, the input data and the reverse transform; the mappings
    /// document carries the same 2.1.
    /// </summary>
    private static readonly Version HiidVersion = new(2, 1);

    private static IHiidTransformationEngine CreateEngine() => new ModelFixture
    {
        HiidInterface = new HiidInterfaceInfo
        {
            Version = HiidVersion,
            Document = XElement.Parse("""
                <HIIDInterface>
                  <DIETEntry Name="Housing" Key="K1" Fixed="true" Resident="false" />
                  <HIIDEntry Name="Housing" Group="Looks">
                    <Property Name="Serial" Type="UInt" KeyRef="K1" />
                    <Property Name="Color" Type="String" KeyRef="K1" />
                  </HIIDEntry>
                </HIIDInterface>
                """),
        },
        HiidMappings = XElement.Parse("""
            <HIIDMappings Version="2.1">
              <ContentMappingFrame>
                <Variables>
                  <Variable Register="Nvm.Serial" LinkValue="Serial" />
                  <Variable Register="Nvm.Color" LinkValue="Color">
                    <Enumerations>
                      <Enumeration ID="Beige" Value="3" />
                      <Enumeration ID="Black" Value="5" />
                    </Enumerations>
                  </Variable>
                </Variables>
              </ContentMappingFrame>
            </HIIDMappings>
            """),
    }.Compose().GetRequiredService<IHiidTransformationEngine>();

    [Fact]
    public void Hiid_properties_become_registers_and_back()
    {
        var engine = CreateEngine();
        // Property keys join HIID, the entry name and the property name with dots.
        var hiid = new HiidData
        {
            Version = HiidVersion,
            Properties = new Dictionary<string, object> { ["HIID.Housing.Serial"] = 4711u, ["HIID.Housing.Color"] = "Black" },
        };

        var registers = engine.TransformToChip(hiid, 0).ToDictionary(p => p.Name, p => p.Value);
        var back = engine.TransformToHiidData(HiidVersion, registers, 0);

        Assert.Equal(4711u, registers["Nvm.Serial"]);
        // The name Black is replaced by its enumeration value 5, while Serial passes through
        // unchanged.
        Assert.Equal(5, registers["Nvm.Color"]);
        // Sorting by key makes the comparison independent of dictionary enumeration order.
        Assert.Equal(hiid.Properties.OrderBy(p => p.Key), back.Properties.OrderBy(p => p.Key));
    }

    [Fact]
    public void Unknown_enumeration_names_the_property()
    {
        var engine = CreateEngine();
        var hiid = new HiidData
        {
            Version = HiidVersion,
            Properties = new Dictionary<string, object> { ["HIID.Housing.Color"] = "Pink" },
        };

        // ToList forces the whole result, so the error is raised inside the lambda even if the
        // transform yields lazily; Pink is not among Color's enumerations.
        var error = Assert.Throws<KeyNotFoundException>(() => engine.TransformToChip(hiid, 0).ToList());
        Assert.Contains("Color", error.Message);
    }
}
