/*
 * Checks that restoring settings copies a fitter-measured feedback limit from one fitted
 * instrument to another. A small ProdRegs map is composed into a service provider. Fitting
 * prescribes two left-only fittings from the same engine that differ only in colour. The test
 * lowers the old fitting's gain-limit vector, runs the restore service from old to new, and
 * expects true and an identical vector on the new fitting.
 */
using System.Xml.Linq;
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.PrescriptionEngine;
using Microsoft.Extensions.DependencyInjection;
using Syrora.AudiologyService;
using Syrora.AudiologyService.RestoreSettingsService;

namespace Phoenix.BusinessLogic.Tests;

/// <summary>
/// The restore-settings job (restore settings to a new instrument, 008-010), run here because it needs the prescription
/// engine composed with the installed product models, which this project's composition provides.
/// </summary>
public class RestoreSettingsJobTests
{
    /// <summary>
    /// The test reads the FeedbackLimit unit and its GainLimitFor0dBLoopgain vector under
    /// ProgramUnits[0], so those names must match this map. The template group links the unit to
    /// PTM.Template.General, which is the only user program template given to Compose.
    /// </summary>
    private static readonly XElement ProdRegsMap = XElement.Parse(
        "<ProdRegs><Units>" +
        "<Unit Name='FeedbackLimit' ProdRegsScope='Program'><Properties><Property Name='GainLimitFor0dBLoopgain' Type='VectorDouble'/>" +
        "<Property Name='LimitHasBeenMeasured' Type='Boolean'/></Properties></Unit>" +
        "</Units><ProgramTemplateGroups><ProgramTemplateGroup><ProgramTemplate Name='PTM.Template.General'/><Units><Unit Link='FeedbackLimit'/></Units>" +
        "</ProgramTemplateGroup></ProgramTemplateGroups></ProdRegs>");

    /// <summary>
    /// Builds a left-only fitting with generation 7.0, MiniRITE style and the given colour, and
    /// prescribes it with the NAL-NL2 adult default. Each call prescribes afresh, so two calls
    /// yield separate configurations.
    /// </summary>
    private static CopyInstrumentConfigurationData Fitting(IPrescriptionEngine engine, string color)
    {
        var instruments = FirstFitJobTests.LeftInstrument();
        instruments.Left.InstrumentGeneration = "7.0";
        var key = instruments.Left.InstrumentKey;
        // Append builds a new sequence, so ToArray must be assigned back. The key is the one held
        // by instruments.Left, so the instrument sees the added style and colour.
        key.Properties = key.Properties.Append(new StringProperty { Name = "HIPC.Style", Value = "HIPC.Style.MiniRITE" })
            .Append(new StringProperty { Name = "HIPC.Color", Value = color }).ToArray();
        var client = FirstFitJobTests.Client();
        var preferences = new PreferenceData { AdultDefaultRationale = "FVM.FittingRationale.NALNL2" };
        return new CopyInstrumentConfigurationData
        {
            InstrumentSelection = instruments,
            ClinicalPatient = client,
            PreferenceData = preferences,
            HISystemConfiguration = engine.PrescribeProdRegs(client, instruments, preferences),
            FittingControlState = new FittingControlState(),
        };
    }

    [Fact]
    public void SettingsOfTheOldInstrumentAreRestoredToTheNewOne()
    {
        using var provider = PrescriptionComposition.Compose(ProdRegsMap, new Dictionary<string, string[]>
            {
                ["FVM.UserProgramTemplates"] = new[] { "PTM.Template.General" },
            },
            _ => { });
        var engine = provider.GetRequiredService<IPrescriptionEngine>();
        // The new instrument: the same model and release package as the old one (the product models hold one), another colour.
        var oldInstrument = Fitting(engine, "HIPC.Color.Beige");
        var newInstrument = Fitting(engine, "HIPC.Color.Black");
        // If both fittings shared one configuration, the final equality would pass without
        // anything being copied.
        Assert.NotSame(oldInstrument.HISystemConfiguration, newInstrument.HISystemConfiguration);
        // The HCP's measured feedback limit of the old instrument.
        var measured = oldInstrument.HISystemConfiguration.HIProdRegs.Left.ProgramUnits[0].ProgramUnits.Single(u => u.Name == "FeedbackLimit")
            .VectorDouble.Single(v => v.Name == "GainLimitFor0dBLoopgain");
        // Each element drops by 7, so a limit of 20 becomes 13. The new instrument must end up
        // holding these shifted values.
        measured.Value = measured.Value.Select(value => value - 7).ToArray();

        // Left only, because Fitting fills only the left side.
        var restored = provider.GetRequiredService<IRestoreSettingsService>().CopyInstrumentConfiguration(oldInstrument, newInstrument, StrictSide.Left);

        Assert.True(restored);
        var limit = newInstrument.HISystemConfiguration.HIProdRegs.Left.ProgramUnits[0].ProgramUnits.Single(u => u.Name == "FeedbackLimit")
            .VectorDouble.Single(v => v.Name == "GainLimitFor0dBLoopgain").Value;
        Assert.Equal(measured.Value, limit);
    }
}
