/*
 * Builds small instrument models in a fixture and queries them through the composed services. The
 * tests cover the constants query with and without a selection gate, the conversion of a
 * hearing-device configuration to EPDS keyed by property uid, and the variants left after a
 * variability rule. Each test describes only the documents it needs before composing.
 */
using System.Xml.Linq;
using DeviceLayer.Engines.Tests;
using Microsoft.Extensions.DependencyInjection;
using Syrora.MpConfig;

namespace DeviceLayer.Config.Tests;

/// <summary>
/// Queries of the instrument model (constants, variability and HIPC model services) as the MpConfig composition joins
/// them over a configuration database holding the model.
/// </summary>
public class InstrumentModelQueryTests
{
    /// <summary>
    /// Starts from the simulation model's HIPC properties and appends the given key-value pairs.
    /// </summary>
    private static HearingDeviceConfiguration Instrument(params (string Key, object Value)[] properties) =>
        HearingDeviceConfiguration.Create([.. SimulationModel.Hipc().Select(p => (p.Key, p.Value)), .. properties]);

    /// <summary>
    /// The fixture is described before Compose, so its documents are in place when the services are
    /// built.
    /// </summary>
    private static IServiceProvider Compose(Action<ModelFixture> describe)
    {
        var fixture = new ModelFixture();
        describe(fixture);
        return fixture.Compose();
    }

    [Fact]
    public void Constant_with_an_optional_selection_frame_takes_the_wildcard_value_when_the_frame_is_not_given()
    {
        var model = Compose(fixture =>
        {
            fixture.HardwarePlatformVariations = [];
            // The Gain constant depends on the HWIP.Mode frame, written with a trailing asterisk.
            // The group "*" answers 7 and the group Loud answers 9.
            fixture.ReleaseDocuments["HWIP.HP1"] = new XElement("HWIP", new XElement("Constant", new XAttribute("Id", "Gain"), new XAttribute("Type", "Int"),
                new XElement("ValueGroups", new XAttribute("Dependencies", "HWIP.Mode*"),
                    new XElement("ValueGroup", new XElement("Dependency", "*"), new XElement("Value", "7")),
                    new XElement("ValueGroup", new XElement("Dependency", "Loud"), new XElement("Value", "9")))));
            fixture.ReleaseDocuments["SelectionGateAssignmentView"] = new XElement("SelectionGateAssignmentView");
        });
        var constants = model.GetRequiredService<IQueryConstantsModel>();

        // No gate is given, so the wildcard group's 7 is returned.
        Assert.Equal(7, constants.GetConstant<int>("HWIP.Gain", Instrument()));
        // A gate naming the frame with the value Loud picks the second group.
        Assert.Equal(9, constants.GetConstant<int>("HWIP.Gain", Instrument(), [new SelectionGateString { Name = "HWIP.Mode", Value = "Loud" }]));
    }

    [Fact]
    public void Epds_configuration_keys_the_acoustic_parts_by_their_property_uid()
    {
        // The property HIPC.Earpiece has uid 40 and its Dome value has uid 41, so the EPDS entry
        // is keyed 40 with value 41u.
        var model = Compose(fixture => fixture.ReleaseDocuments["HIPCProperties"] = new XElement("HIPCProperties", new XElement("Properties",
            new XElement("Property", new XAttribute("Id", "HIPC.Earpiece"), new XAttribute("Uid", 40),
                new XElement("Value", new XAttribute("Id", "HIPC.Earpiece.Dome"), new XAttribute("Uid", 41))))));

        var epds = model.GetRequiredService<IQueryHipcModel>().ConvertHearingDeviceConfigurationToEpds(
            Instrument(("HIPC.AudiologicalStyle", "HIPC.AudiologicalStyle.RIC"), ("HIPC.Earpiece", "HIPC.Earpiece.Dome")));

        Assert.Equal(41u, epds.Properties[40]);
    }

    [Fact]
    public void Variability_rule_on_the_absence_of_a_variant_does_not_fire_while_the_variant_is_offered()
    {
        // Speech is among the offered variants, so the rule that adds Quiet when Speech is absent
        // must not fire.
        var model = Compose(fixture => fixture.ReleaseDocuments["FVM"] = new XElement("FVM",
            new XElement("Variation", new XAttribute("Id", "Programs"), new XAttribute("MultiSelection", "true"),
                new XElement("Variants", new XElement("Variant", new XAttribute("Id", "Music")), new XElement("Variant", new XAttribute("Id", "Speech"))),
                new XElement("Rules", new XElement("Rule", new XElement("Dependency", "!FVM.Programs.Speech"), new XElement("Add", "Quiet"))))));

        var variants = model.GetRequiredService<IQueryVariabilityModel>().GetVariants(Instrument(), "FVM.Programs");

        // Variants come back qualified by the variation path, and Quiet is not among them.
        Assert.Equal(new[] { "FVM.Programs.Music", "FVM.Programs.Speech" }, variants);
    }
}
