/*
 * Drives the prescription engine, composed over product-model tables, through first fits of the
 * tests' instrument. FirstFit prescribes the programs for a single left instrument and puts them
 * on that instrument's selection. It then prescribes the production registers and returns program
 * 1's units. FirstFitNoiseSuppression builds on FirstFit: it adds a NoiseSuppression unit of
 * string registers and the variants each register is prescribed from. The binaural tests compose
 * their own register map with a BinauralCoordination unit and prescribe for a left and right pair.
 * Each of these tests checks register values against the values they are expected to take.
 */
using System.Xml.Linq;
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.PrescriptionEngine;
using Microsoft.Extensions.DependencyInjection;
using Syrora.AudiologyService;

namespace Phoenix.BusinessLogic.Tests;

public class PrescriptionJobTests
{
    /// <summary>
    /// The first fit of the tests' instrument for the client: program 1's prescribed units (with the model's units and its
    /// program template's variants that a test adds, and the instrument's generation as its selection holds it).
    /// </summary>
    internal static ProdRegsUnit[] FirstFit(ClinicalPatientData client, XElement prodRegsMap = null, Dictionary<string, string[]> variants = null, string generation = null)
    {
        // Copies the caller's variants, so their dictionary stays unchanged. The initializer then
        // sets three keys, which replace any values the caller gave for them: the general
        // template, slot 1, and mic path input gain on.
        var allVariants = new Dictionary<string, string[]>(variants ?? new())
        {
            ["FVM.UserProgramTemplates"] = new[] { "PTM.Template.General" },
            ["PTM.ProgramSlot"] = new[] { "PTM.ProgramSlot.Slot1" },
            ["PTM.MicPathInputGain"] = new[] { "PTM.MicPathInputGain.On" },
        };
        // Without a map, the shared one prescribes FeedbackLimit and AntiFeedback in
        // PTM.Template.General.
        using var provider = PrescriptionComposition.Compose(prodRegsMap ?? ProductModels.ProdRegsMap, allVariants);
        var engine = provider.GetRequiredService<IPrescriptionEngine>();
        // Only the adult default rationale is given. The assertion below checks that program 1 is
        // set up with it.
        var preferences = new PreferenceData { AdultDefaultRationale = "FVM.FittingRationale.NALNL2" };
        var instruments = FirstFitJobTests.LeftInstrument();
        // Null unless a caller passes one; FirstFitNoiseSuppression passes "1.0".
        instruments.Left.InstrumentGeneration = generation;

        // Programs are prescribed for the left side only. Their result is stored on the instrument
        // before PrescribeProdRegs reads the selection.
        var programs = engine.PrescribePrograms(client, preferences, new Sideable<HipcConfiguration> { Left = instruments.Left.InstrumentKey });
        instruments.Left.Programs = programs.Left;
        var prodRegs = engine.PrescribeProdRegs(client, instruments, preferences);

        Assert.Equal("FVM.FittingRationale.NALNL2", programs.Left.ProgramSetups.Single(p => p.ProgramId == ProgramId.P1).RationaleName);
        // Single throws unless exactly one program 1 is prescribed.
        return prodRegs.HIProdRegs.Left.ProgramUnits.Single(p => p.ProgramId == ProgramId.P1).ProgramUnits;
    }

    [Fact]
    public void FirstFitPrescribesProgramsAndFeedbackLimitsThroughThePrescriptionEngine()
    {
        var units = FirstFit(FirstFitJobTests.Client());
        // The predicted limit vector, one value per band.
        var predicted = units.Single(u => u.Name == "FeedbackLimit").VectorDouble.Single(v => v.Name == "GainLimitFor0dBLoopgain").Value;
        var antiFeedback = units.Single(u => u.Name == "AntiFeedback");
        // The first fit leaves anti-feedback off, yet still writes its feedback limit.
        Assert.Equal("false", antiFeedback.StringValue.Single(v => v.Name == "On").Value);
        // The legalizer's feedback limit: the predicted limit, never above the full-on insertion gain.
        var limit = antiFeedback.VectorDouble.Single(v => v.Name == "FeedbackLimit").Value;
        // Bands is also the instrument's gain/MPO and IG max center frequencies in
        // PrescriptionComposition.Constants, so the limit has one value per center frequency.
        Assert.Equal(PrescriptionComposition.Bands.Length, limit.Length);
        // Zip pairs the vectors band by band. Every band's limit must be at most the predicted
        // limit of the same band.
        Assert.All(limit.Zip(predicted), pair => Assert.True(pair.First <= pair.Second));
    }

    /// <summary>
    /// The registers of a NoiseSuppression unit and the program's variant each is prescribed from (a legacy variant, a
    /// prescription variant, whether the program has a variant, the beamformer pattern with the adaptation range's High).
    /// </summary>
    private static Dictionary<string, (string Variation, string Variant, string Value)> NoiseSuppressionRegisters() => new()
    {
        ["TransientNoiseReductionControl"] = ("PTM.TransientNoiseReduction", "Medium", "OnMedium"),
        ["SilencerControl"] = ("PTM.NoiseReductionMicSilencerAttenuation", "Insitu", "Insitu"),
        ["WindNoiseReductionControl"] = ("PTM.WindNoiseAttenuationPrescription", "Medium", "On"),
        ["NoiseReductionControl"] = ("PTM.NoiseReduction", "On", "On"),
        ["BeamFormerPattern"] = ("PTM.BeamformerDirectionalityPatternPrescription", "AdaptiveCardioidPinnaInSitu", "AdaptiveDir"),
        ["BeamFormerAndNoiseReductionTransition"] = ("PTM.BeamformerAndNoiseReductionTransitionPrescription", "AlwaysMaxHelp", "MostHelp"),
        ["NoiseReductionAttenuationInSimple"] = ("PTM.NoiseReductionAttenuationInSimplePrescription", "Off", "Low"),
        ["NoiseReductionAttenuationInComplex"] = ("PTM.NoiseReductionAttenuationInComplexPrescription", "Off", "VeryLow"),
    };

    /// <summary>
    /// The first fit of an instrument whose model has a NoiseSuppression unit with the registers, its program having the
    /// registers' variants (and the variants given): the unit's register values.
    /// </summary>
    private static Dictionary<string, string> FirstFitNoiseSuppression(ClinicalPatientData client, Dictionary<string, (string Variation, string Variant, string Value)> registers, Dictionary<string, string[]> more = null)
    {
        // The XElement copy constructor makes a deep copy, so the additions below leave the static
        // ProductModels.ProdRegsMap that the other tests share unchanged.
        var prodRegsMap = new XElement(ProductModels.ProdRegsMap);
        // One String property per register name, scoped to the program, so that FirstFit finds the
        // unit among program 1's units.
        prodRegsMap.Element("Units").Add(new XElement("Unit", new XAttribute("Name", "NoiseSuppression"), new XAttribute("ProdRegsScope", "Program"),
            new XElement("Properties", registers.Keys.Select(name => new XElement("Property", new XAttribute("Name", name), new XAttribute("Type", "String"))))));
        // Links the unit into the map's only template group; Single throws if the map has more
        // than one.
        prodRegsMap.Descendants("ProgramTemplateGroup").Single().Element("Units").Add(new XElement("Unit", new XAttribute("Link", "NoiseSuppression")));
        // Each register's variation gets a single variant built from the table. For example,
        // TransientNoiseReductionControl gives "PTM.TransientNoiseReduction" →
        // "PTM.TransientNoiseReduction.Medium". ToDictionary throws if two registers share a
        // variation.
        var variants = registers.Values.ToDictionary(r => r.Variation, r => new[] { $"{r.Variation}.{r.Variant}" });
        // Replaces the single variant with both On and Off. The Variation writer then marks the
        // variation multi-selection, and the expected NoiseReductionControl value is still "On".
        variants["PTM.NoiseReduction"] = new[] { "PTM.NoiseReduction.On", "PTM.NoiseReduction.Off" };
        // The adaptation range offers Medium and High, which the beamformer pattern register is
        // prescribed with.
        variants["PTM.BeamformerDirLimitAdaptationRange"] = new[] { "PTM.BeamformerDirLimitAdaptationRange.Medium", "PTM.BeamformerDirLimitAdaptationRange.High" };
        // Applied last, so a test's variants replace those set above for the same variation.
        foreach (var variation in more ?? new())
        {
            variants[variation.Key] = variation.Value;
        }

        // Passes generation "1.0" and takes the one NoiseSuppression unit of program 1.
        var noiseSuppression = FirstFit(client, prodRegsMap, variants, "1.0").Single(u => u.Name == "NoiseSuppression");
        // Register name to value. A duplicated register name would make ToDictionary throw.
        return noiseSuppression.StringValue.ToDictionary(v => v.Name, v => v.Value);
    }

    /// <summary>The first fit writes the values the shipped mappings give the program's variants.</summary>
    [Fact]
    public void FirstFitWritesTheNoiseSuppressionRegistersThatTheProgramsVariantsMapTo()
    {
        var registers = NoiseSuppressionRegisters();
        // The expected dictionary takes each register's Value, for example
        // "TransientNoiseReductionControl" → "OnMedium". Assert.Equal compares the two
        // dictionaries' entries.
        Assert.Equal(registers.ToDictionary(r => r.Key, r => r.Value.Value), FirstFitNoiseSuppression(FirstFitJobTests.Client(), registers));
    }

    /// <summary>
    /// A program with the older low-level attenuation variants and no attenuation prescription follows the client's help
    /// rule: the help rule's value, or the nearest one the program offers below it, in the shipped order.
    /// </summary>
    [Fact]
    public void FirstFitOfAProgramWithoutAnAttenuationPrescriptionFollowsTheHelpRule()
    {
        var registers = NoiseSuppressionRegisters();
        // NoiseReductionAttenuationInSimple is now prescribed from the older low-level limit
        // variation instead of the attenuation prescription. Its expected value becomes "Medium".
        registers["NoiseReductionAttenuationInSimple"] = ("PTM.NoiseReductionAttenuationLimitLowLevel", "Low", "Medium");
        var client = FirstFitJobTests.Client();
        // The client's only personalization rule is a help rule set to VeryHigh.
        client.PersonalizationRules = new PersonalizationRule[] { new HelpRule { Value = new HelpRuleState { State = HelpRuleState.PossibleStates.VeryHigh } } };

        // The program offers both Low and Medium for the low-level limit. This replaces the single
        // "Low" variant that the table row alone would give.
        var values = FirstFitNoiseSuppression(client, registers, new() { ["PTM.NoiseReductionAttenuationLimitLowLevel"] = new[] { "PTM.NoiseReductionAttenuationLimitLowLevel.Low", "PTM.NoiseReductionAttenuationLimitLowLevel.Medium" } });

        // Every other register keeps the value from the base table. Only InSimple follows the help
        // rule.
        Assert.Equal(registers.ToDictionary(r => r.Key, r => r.Value.Value), values);
    }

    /// <summary>
    /// Binaural coordination of a pair: master control goes with the instruments' wireless capability, off for a pair without
    /// it ("HIPC.WirelessRF.No").
    /// </summary>
    [Fact]
    public void BinauralMasterControlIsPrescribedOnlyForAWirelessPair()
    {
        // Builds the property names BinauralMasterControl, BinauralVolumeControl,
        // BinauralProgramSelection, BinauralFlightModeControl and BinauralMuteControl. The map has
        // no program template groups, so only the general unit is prescribed.
        var prodRegsMap = XElement.Parse(
            "<ProdRegs><Units><Unit Name='BinauralCoordination' ProdRegsScope='General'><Properties>" +
            string.Concat(new[] { "Master", "Volume", "Program", "FlightMode", "Mute" }.Select(name => $"<Property Name='Binaural{name}{(name == "Program" ? "Selection" : "Control")}' Type='String'/>")) +
            "</Properties></Unit></Units><ProgramTemplateGroups/></ProdRegs>");
        // No mic path input gain variant is given here, unlike in FirstFit.
        using var provider = PrescriptionComposition.Compose(prodRegsMap, new Dictionary<string, string[]>
        {
            ["FVM.UserProgramTemplates"] = new[] { "PTM.Template.General" },
            ["PTM.ProgramSlot"] = new[] { "PTM.ProgramSlot.Slot1" },
        });
        var engine = provider.GetRequiredService<IPrescriptionEngine>();
        var client = FirstFitJobTests.Client();
        // The right ear gets the left audiogram, so both sides of the pair have a measured
        // audiogram.
        client.MeasuredAudiograms.Right = client.MeasuredAudiograms.Left;
        var preferences = new PreferenceData { AdultDefaultRationale = "FVM.FittingRationale.NALNL2" };

        // Two cases: a pair without wireless is expected to get "Disable", and a wireless pair
        // "Enable".
        foreach (var (wirelessRF, expected) in new[] { ("HIPC.WirelessRF.No", "Disable"), ("HIPC.WirelessRF.Yes", "Enable") })
        {
            // Each call builds a new instrument and appends three properties to its key: the
            // case's wireless value, no push button and no control wheel.
            InstrumentSelectionData Instrument()
            {
                var instrument = FirstFitJobTests.LeftInstrument().Left;
                instrument.InstrumentKey.Properties = instrument.InstrumentKey.Properties.Concat(new PropertyBase[]
                {
                    new StringProperty { Name = "HIPC.WirelessRF", Value = wirelessRF },
                    new StringProperty { Name = "HIPC.PushButton", Value = "HIPC.PushButton.None" },
                    new StringProperty { Name = "HIPC.ControlWheel", Value = "HIPC.ControlWheel.None" },
                }).ToArray();
                return instrument;
            }

            // Both sides of the pair carry the same properties.
            var instruments = new Sideable<InstrumentSelectionData> { Left = Instrument(), Right = Instrument() };
            var prodRegs = engine.PrescribeProdRegs(client, instruments, preferences);

            // Only the left side's general units are checked.
            var coordination = prodRegs.HIProdRegs.Left.GeneralUnits.Single(u => u.Name == "BinauralCoordination").StringValue;
            Assert.Equal(expected, coordination.Single(v => v.Name == "BinauralMasterControl").Value);
        }
    }

    /// <summary>
    /// A wireless pair whose instruments have a control wheel with stop points and no push button: their local volume
    /// control is on, so binaural volume control is prescribed off.
    /// </summary>
    [Fact]
    public void BinauralVolumeControlIsOffForAWirelessPairWithStopPointWheelsOnly()
    {
        // Besides four binaural properties, this map has a LocalControl unit. Its
        // LocalVolumeControlEnable register shows whether the wheel's local volume control is
        // prescribed on.
        var prodRegsMap = XElement.Parse(
            "<ProdRegs><Units><Unit Name='BinauralCoordination' ProdRegsScope='General'><Properties>" +
            string.Concat(new[] { "MasterControl", "VolumeControl", "ProgramSelection", "MuteControl" }.Select(name => $"<Property Name='Binaural{name}' Type='String'/>")) +
            "</Properties></Unit><Unit Name='LocalControl' ProdRegsScope='General'><Properties><Property Name='LocalVolumeControlEnable' Type='String'/></Properties></Unit></Units><ProgramTemplateGroups/></ProdRegs>");
        using var provider = PrescriptionComposition.Compose(prodRegsMap, new Dictionary<string, string[]>
        {
            ["FVM.UserProgramTemplates"] = new[] { "PTM.Template.General" },
            ["PTM.ProgramSlot"] = new[] { "PTM.ProgramSlot.Slot1" },
        });
        var client = FirstFitJobTests.Client();
        client.MeasuredAudiograms.Right = client.MeasuredAudiograms.Left;
        // A wireless instrument with no push button and a digital control wheel with stop points;
        // one is built for each side.
        InstrumentSelectionData Instrument()
        {
            var instrument = FirstFitJobTests.LeftInstrument().Left;
            instrument.InstrumentKey.Properties = instrument.InstrumentKey.Properties.Concat(new PropertyBase[]
            {
                new StringProperty { Name = "HIPC.WirelessRF", Value = "HIPC.WirelessRF.Yes" },
                new StringProperty { Name = "HIPC.PushButton", Value = "HIPC.PushButton.None" },
                new StringProperty { Name = "HIPC.ControlWheel", Value = "HIPC.ControlWheel.DigitalWithStopPoints" },
            }).ToArray();
            return instrument;
        }

        // Prescribes registers directly for the pair, without prescribing programs first.
        var prodRegs = provider.GetRequiredService<IPrescriptionEngine>().PrescribeProdRegs(client,
            new Sideable<InstrumentSelectionData> { Left = Instrument(), Right = Instrument() }, new PreferenceData { AdultDefaultRationale = "FVM.FittingRationale.NALNL2" });

        // On each side, local volume control must be "Enable" and binaural volume control
        // "Disable". Both are compared as one tuple.
        Assert.All(prodRegs.HIProdRegs.AsEnumerable(), side => Assert.Equal(("Enable", "Disable"),
            (side.GeneralUnits.Single(u => u.Name == "LocalControl").StringValue.Single(v => v.Name == "LocalVolumeControlEnable").Value,
             side.GeneralUnits.Single(u => u.Name == "BinauralCoordination").StringValue.Single(v => v.Name == "BinauralVolumeControl").Value)));
    }
}
