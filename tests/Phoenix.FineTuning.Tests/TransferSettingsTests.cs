/*
 * Exercises the transfer of settings from a source session to a target session, both through the
 * engine and its transformers and through the manager over stored sessions. Instrument and Fitted
 * build the sessions: the first a bare left instrument with one PowerBass unit, the second one
 * with a client, an audiogram and, given a gain-limit mode, a P1 program whose AntiFeedback unit
 * holds it. Manager tests first write every session through ISessionStorage with a committed write
 * handle, then call the manager by session id. GainProdRegsMap adds a gain unit to the product
 * model so prescription yields the gain map and MPO that Units reads.
 */
using System.Xml.Linq;
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.TransferSettingsEngine;
using Galmeria.Phoenix.BusinessLogic.PrescriptionEngine;
using Syrora.AudiologyService;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.BusinessLogic.TransferSettingsEngine.Interfaces;
using Galmeria.Phoenix.BusinessLogic.TransferSettingsManager;
using Microsoft.Extensions.DependencyInjection;

namespace Phoenix.FineTuning.Tests;

public class TransferSettingsTests
{
    /// <summary>
    /// Only the shared document, registered under the TransferSettingsEngine key, is named to the
    /// engine and the transformer provider.
    /// </summary>
    private static readonly string[] ConfigurationFileNames = { "TransferSettingsEngineConfigurationShared" };

    /// <summary>The documents the transfer settings wizard names.</summary>
    private static readonly string[] WizardConfigurationFileNames = { "TransferSettingsEngineConfigurationGenieShared", "TransferSettingsEngineConfigurationShared" };

    /// <summary>
    /// Left side only. The instrument key comes from Fitted with no gain-limit mode, which builds
    /// just the client and key, so these sessions carry the same instrument as the fitted ones; the
    /// given value becomes BassBoostStrength of the single PowerBass general unit.
    /// </summary>
    private static SessionData Instrument(string powerBass) => new SessionData
    {
        InstrumentSelection = new Sideable<InstrumentSelectionData> { Left = new InstrumentSelectionData
        {
            InstrumentKey = Fitted(null, null).InstrumentSelection.Left.InstrumentKey,
            Programs = new ProgramConfiguration { ProgramSetups = new[] { new ProgramSetup { ProgramId = ProgramId.P1, ProgramTemplate = "PTM.ProgramTemplate.General", RationaleName = "FVM.FittingRationale.VACPlus" } } },
        } },
        HISystemConfiguration = new SystemProdRegs
        {
            BinauralUnits = Array.Empty<ProdRegsUnit>(),
            HIProdRegs = new Sideable<HIProdRegs> { Left = new HIProdRegs
            {
                GeneralUnits = new[] { new ProdRegsUnit { Name = "PowerBass", StringValue = new[] { new StringProdRegs { Name = "BassBoostStrength", Value = powerBass } } } },
                ProgramUnits = new[] { new ProgramProdRegs { ProgramId = ProgramId.P1, ProgramUnits = Array.Empty<ProdRegsUnit>() } },
            } },
        }.GenerateLocators(),
    };

    [Fact]
    public void AConfiguredSettingIsTransferredFromTheSourceInstrumentToTheTarget()
    {
        // Only the shared configuration document and the assistant's constants are supplied; there
        // are no option lists.
        var provider = Composition.TransferSettingsBusinessLogic(new RecordingEventBroker(),
            new Dictionary<(string, string), XElement>() { [("TransferSettingsEngine", "TransferSettingsEngineConfigurationShared")] = ResponseTests.Shipped("TransferSettingsEngine", "TransferSettingsEngineConfigurationShared") },
            null, (FineTuningAssistantTests.Constants(), null, null));
        var engine = provider.GetRequiredService<ITransferSettingsEngine>();
        var transformers = provider.GetRequiredService<ITransformerProvider>();
        var source = Instrument("Medium");
        var target = Instrument("Off");

        // Phone is checked on the listing alone; the transfer below is checked through the
        // PowerBass value.
        Assert.Contains("Phone", engine.GetPossiblyTransferredSettings(source, ConfigurationFileNames).Select(setting => setting.Name));

        // Every implicitly called general-scope transformer is applied to the left side, in the
        // provider's order, writing into the target's objects.
        foreach (var transformer in transformers.GetImplicitlyCalledTransformersByScope(TransformerScope.General, ConfigurationFileNames))
        {
            transformer.Transfer(source, target, StrictSide.Left);
        }

        // GeneralUnits[0] is the only unit, PowerBass, so the target's Off has been replaced by
        // the source's Medium.
        Assert.Equal("Medium", target.HISystemConfiguration.HIProdRegs.Left.GeneralUnits[0].StringValue[0].Value);
    }

    [Fact]
    public void ATransferIsRefusedWhenTheTargetInstrumentsLackASideOrTheSourceRationale()
    {
        // No documents are supplied, and the only fitting rationale offered is NAL-NL2, which the
        // sessions' VACPlus program rationale is not.
        var provider = Composition.TransferSettingsBusinessLogic(new RecordingEventBroker(), new Dictionary<(string, string), XElement>(),
            new Dictionary<string, string[]> { ["FSVM.FittingRationale"] = new[] { "FVM.FittingRationale.NAL-NL2" } });
        var storage = provider.GetRequiredService<ISessionStorage>();
        var manager = provider.GetRequiredService<ITransferSettingsManager>();
        // Only instrument selection and system configuration are copied into the stored sessions,
        // under their ids.
        foreach (var (id, session) in new[] { ("source", Instrument("Medium")), ("target", Instrument("Off")) })
        {
            Assert.True(storage.TryGetOrCreateSessionForWrite(id, out var create));
            using (create)
            {
                create.Session.SessionId = id;
                create.Session.InstrumentSelection = session.InstrumentSelection;
                create.Session.HISystemConfiguration = session.HISystemConfiguration;
                create.Commit();
            }
        }

        // A source id with no stored session gives NoSourceSession.
        Assert.Equal(TransferSettingsValidationStatus.NoSourceSession, manager.IsTransferSettingsValid("unknown", "target"));
        // Both sessions are left-only, so the sides match and the source's VACPlus rationale,
        // absent from the offered list, decides the status.
        Assert.Equal(TransferSettingsValidationStatus.RationaleNotAvailable, manager.IsTransferSettingsValid("source", "target"));

        using (var write = storage.GetSessionForWrite("target"))
        {
            // The target's right side becomes the same object as its left, so the target now has
            // two sides and the source one.
            write.Session.InstrumentSelection.Right = write.Session.InstrumentSelection.Left;
            write.Commit();
        }

        // The rationale is still unavailable, yet the side mismatch is what comes back, so the
        // side check is decided before the rationale check.
        Assert.Equal(TransferSettingsValidationStatus.TransferSidesIncompatibility, manager.IsTransferSettingsValid("source", "target"));
    }

    /// <summary>
    /// Sixteen frequencies from 250 to 8000; the target's FeedbackLimit is expected to hold one
    /// value for each.
    /// </summary>
    private static readonly double[] Bands = { 250, 315, 400, 500, 630, 800, 1000, 1250, 1600, 2000, 2500, 3150, 4000, 5000, 6300, 8000 };

    /// <summary>
    /// The client is 600 months old with a six-point air-conduction audiogram on the left. A null
    /// limitGainMode leaves Programs and HISystemConfiguration null so a test can prescribe them;
    /// any other value builds one P1 program with the NALNL2 rationale and an AntiFeedback unit
    /// that is off and holds that mode.
    /// </summary>
    private static SessionData Fitted(string id, string limitGainMode, string vent = "HIPC.Vent.Vent1Point8mm") => new SessionData
    {
        SessionId = id,
        ClientData = new ClientData { ClinicalPatient = new ClinicalPatient
        {
            AgeInMonths = 600,
            Gender = GenderId.Female,
            FittingRationaleId = "FVM.FittingRationale.NALNL2",
            MeasuredAudiograms = new Sideable<AudiogramSet> { Left = new AudiogramSet
            {
                ACAudiogram = new Audiogram { Frequencies = new double[] { 250, 500, 1000, 2000, 4000, 8000 }, Values = new double[] { 20, 25, 35, 50, 65, 70 } },
            } },
        } },
        HcpPreferences = new HcpPreferenceData { AdultDefaultRationale = "FVM.FittingRationale.NALNL2" },
        InstrumentSelection = new Sideable<InstrumentSelectionData> { Left = new InstrumentSelectionData
        {
            InstrumentGeneration = "5.0",
            InstrumentKey = new HipcConfiguration { Properties = new PropertyBase[]
            {
                new StringProperty { Name = "HIPC.FittingLevel", Value = "HIPC.FittingLevel.Level85" },
                new StringProperty { Name = "HIPC.HearingDeviceType", Value = "HIPC.HearingDeviceType.HI" },
                new StringProperty { Name = "HIPC.Earpiece", Value = "HIPC.Earpiece.Mould" },
                new StringProperty { Name = "HIPC.Vent", Value = vent },
                new StringProperty { Name = "HIPC.InternalInstrumentModel", Value = global::Phoenix.BusinessLogic.Tests.ProductModels.InternalInstrumentModel },
                new VersionProperty { Name = "ReleasePackageVersion", Value = global::Phoenix.BusinessLogic.Tests.ProductModels.ReleasePackageVersion },
            } },
            Programs = limitGainMode == null ? null : new ProgramConfiguration { ProgramSetups = new[] { new ProgramSetup { ProgramId = ProgramId.P1, ProgramTemplate = "PTM.Template.General", RationaleName = "FVM.FittingRationale.NALNL2" } } },
        } },
        HISystemConfiguration = limitGainMode == null ? null : new SystemProdRegs
        {
            BinauralUnits = Array.Empty<ProdRegsUnit>(),
            HIProdRegs = new Sideable<HIProdRegs> { Left = new HIProdRegs
            {
                GeneralUnits = Array.Empty<ProdRegsUnit>(),
                ProgramUnits = new[] { new ProgramProdRegs
                {
                    ProgramId = ProgramId.P1,
                    ProgramUnits = new[] { new ProdRegsUnit { Name = "AntiFeedback", StringValue = new[] { new StringProdRegs { Name = "On", Value = "false" }, new StringProdRegs { Name = "Mode", Value = limitGainMode } } } },
                } },
            } },
        }.GenerateLocators(),
    };

    /// <summary>The tests' instrument model, its programs also holding the gain unit (kneepoints, gain map, MPO).</summary>
    private static XElement GainProdRegsMap()
    {
        // The XElement copy constructor makes a deep copy, so the shared ProdRegsMap is not
        // changed by the additions below.
        var map = new XElement(global::Phoenix.BusinessLogic.Tests.ProductModels.ProdRegsMap);
        // A program-scoped unit declaring the kneepoint vectors, the gain map matrix, the
        // prescribed soft gain and the MPO vector.
        map.Element("Units").Add(XElement.Parse("<Unit Name='Gain' ProdRegsScope='Program'><Properties><Property Name='KP' Type='VectorDouble'/>" +
            "<Property Name='KpMedium' Type='VectorDouble'/><Property Name='KpLoud' Type='VectorDouble'/><Property Name='KpVeryLoud' Type='VectorDouble'/>" +
            "<Property Name='Map' Type='MatrixDouble'/><Property Name='PrescribedSoftGain' Type='VectorDouble'/><Property Name='Mpo' Type='VectorDouble'/></Properties></Unit>"));
        // Single requires the model to have exactly one program template group; the Link points at
        // the Gain unit added above.
        map.Descendants("ProgramTemplateGroup").Single().Element("Units").Add(new XElement("Unit", new XAttribute("Link", "Gain")));
        return map;
    }

    [Fact]
    public void ATransferBetweenTwoFittedInstrumentsPrescribesTheTargetAndCarriesTheGainMapTheMpoAndTheGainLimit()
    {
        var broker = new RecordingEventBroker();
        // Both wizard documents are registered under TransferSettingsEngine. The two constant sets
        // are merged with ToDictionary, which throws if they share a key. The property tables give
        // each vent an EquivalentDiameter, the fitting level a Level and the earpiece a Type.
        var provider = Composition.TransferSettingsBusinessLogic(broker,
            WizardConfigurationFileNames.ToDictionary(document => ("TransferSettingsEngine", document), document => ResponseTests.Shipped("TransferSettingsEngine", document)),
            new Dictionary<string, string[]>
            {
                ["FVM.UserProgramTemplates"] = new[] { "PTM.Template.General" },
                ["PTM.ProgramSlot"] = new[] { "PTM.ProgramSlot.Slot1" },
                ["PTM.MicPathInputGain"] = new[] { "PTM.MicPathInputGain.On" },
                ["FSVM.FittingRationale"] = new[] { "FVM.FittingRationale.NALNL2" },
                ["FSVM.FittingRationaleAssignment"] = new[] { "FSVM.FittingRationaleAssignment.RationalePerHI" },
                ["FVM.BandWidth"] = new[] { "FVM.BandWidth.BandWidth8kHz" },
                ["FVM.NoiseSuppressionControl"] = new[] { "FVM.NoiseSuppressionControl.Advanced" },
            },
            (FineTuningAssistantTests.Constants().Concat(TrimmerTests.AcousticsConstants()).ToDictionary(c => c.Key, c => c.Value), GainProdRegsMap(), new Dictionary<string, Dictionary<string, string>>
            {
                ["HIPC.Vent.Vent1Point8mm"] = new() { ["EquivalentDiameter"] = "1.8" },
                ["HIPC.Vent.1mm"] = new() { ["EquivalentDiameter"] = "1" },
                ["HIPC.FittingLevel.Level85"] = new() { ["Level"] = "85" },
                ["HIPC.Earpiece.Mould"] = new() { ["Type"] = "Mould" },
            }));
        var storage = provider.GetRequiredService<ISessionStorage>();
        var prescription = provider.GetRequiredService<IPrescriptionEngine>();
        // Both instruments were fitted; on the source the gain was then turned down, the MPO too, and the gain limit off.
        // The new instruments have a smaller vent.
        foreach (var session in new[] { Fitted("source", null), Fitted("target", null, "HIPC.Vent.1mm") })
        {
            // Fitted is called with no gain-limit mode, so programs and system configuration are
            // prescribed here: first the left programs with NALNL2, then the product registers at
            // the Prescribe step from those programs.
            var patient = session.ClientData.ClinicalPatient.ToClinicalPatientData();
            session.InstrumentSelection.Left.Programs = prescription.PrescribePrograms(patient, session.HcpPreferences,
                new Sideable<HipcConfiguration> { Left = session.InstrumentSelection.Left.InstrumentKey }, "FVM.FittingRationale.NALNL2").Left;
            session.HISystemConfiguration = prescription.PrescribeProdRegs(patient, session.InstrumentSelection, session.HcpPreferences, AdaptationStep.Prescribe);
            if (session.SessionId == "source")
            {
                // Every gain map entry drops by 4 and every MPO value by 3, and the mode becomes
                // GainLimitOff, so the equality asserted at the end needs the transfer to have
                // copied these source values.
                var gain = Units(session).Single(u => u.Name == "Gain");
                gain.MatrixDouble.Single(m => m.Name == "Map").Value = gain.MatrixDouble.Single(m => m.Name == "Map").Value.Select(row => row.Select(v => v - 4).ToArray()).ToArray();
                gain.VectorDouble.Single(v => v.Name == "Mpo").Value = gain.VectorDouble.Single(v => v.Name == "Mpo").Value.Select(v => v - 3).ToArray();
                Units(session).Single(u => u.Name == "AntiFeedback").StringValue.Single(v => v.Name == "Mode").Value = "GainLimitOff";
            }

            // Unlike the other tests, client data and HCP preferences are stored as well.
            Assert.True(storage.TryGetOrCreateSessionForWrite(session.SessionId, out var create));
            using (create)
            {
                create.Session.SessionId = session.SessionId;
                create.Session.ClientData = session.ClientData;
                create.Session.HcpPreferences = session.HcpPreferences;
                create.Session.InstrumentSelection = session.InstrumentSelection;
                create.Session.HISystemConfiguration = session.HISystemConfiguration;
                create.Commit();
            }
        }

        // Works on the stored sessions by id; the results are read back from storage afterwards.
        provider.GetRequiredService<ITransferSettingsManager>().TransferSettings("source", "target", null, WizardConfigurationFileNames);

        var source = storage.GetSessionForRead("source");
        var target = storage.GetSessionForRead("target");
        // The target's programs were prescribed with the source's master-program rationale, its system prescribed (the
        // feedback limit), and the source's gain map, MPO and gain limit carried over.
        Assert.Equal("FVM.FittingRationale.NALNL2", target.InstrumentSelection.Left.Programs.ProgramSetups.Single(p => p.ProgramId == ProgramId.P1).RationaleName);
        var units = Units(target);
        // The feedback limit must have one value per frequency in Bands.
        Assert.Equal(Bands.Length, units.Single(u => u.Name == "AntiFeedback").VectorDouble.Single(v => v.Name == "FeedbackLimit").Value.Length);
        // Only the source was set to GainLimitOff, so the target's mode must have come from it.
        Assert.Equal("GainLimitOff", units.Single(u => u.Name == "AntiFeedback").StringValue.Single(v => v.Name == "Mode").Value);
        // The jagged gain maps are compared row by row.
        Assert.Equal(Units(source).Single(u => u.Name == "Gain").MatrixDouble.Single(m => m.Name == "Map").Value, units.Single(u => u.Name == "Gain").MatrixDouble.Single(m => m.Name == "Map").Value);
        Assert.Equal(Units(source).Single(u => u.Name == "Gain").VectorDouble.Single(v => v.Name == "Mpo").Value, units.Single(u => u.Name == "Gain").VectorDouble.Single(v => v.Name == "Mpo").Value);
    }

    /// <summary>
    /// Left side, program P1; Single throws if the session has no P1 or several.
    /// </summary>
    private static ProdRegsUnit[] Units(SessionData session) => session.HISystemConfiguration.HIProdRegs.Left.ProgramUnits.Single(p => p.ProgramId == ProgramId.P1).ProgramUnits;

    [Fact]
    public void TheNoiseSuppressionCaseOfTheTransferIsTheClassOfBothInstrumentsVariants()
    {
        // The instrument model's template and constants the trimmer engine reads for every trimmer the transfer lists.
        var provider = Composition.TransferSettingsBusinessLogic(new RecordingEventBroker(),
            new[] { ("Common", "NoiseSuppressionClassificationData"), ("TransferSettingsEngine", WizardConfigurationFileNames[0]), ("TransferSettingsEngine", WizardConfigurationFileNames[1]) }
                .ToDictionary(document => document, document => ResponseTests.Shipped(document.Item1, document.Item2)),
            new Dictionary<string, string[]>
            {
                ["FVM.NoiseSuppressionControl"] = new[] { "FVM.NoiseSuppressionControl.Advanced" },
                ["FSVM.FittingRationale"] = new[] { "FVM.FittingRationale.NALNL2" },
                // The template of the sessions' program.
                ["FVM.UserProgramTemplates"] = new[] { "PTM.Template.General" },
            }, (FineTuningAssistantTests.Constants(), null, null));
        var storage = provider.GetRequiredService<ISessionStorage>();
        // The advanced control of a generation 5 and of a generation 7 instrument: the variants of more sound intelligence.
        foreach (var (id, generation) in new[] { ("source", "5.0"), ("target", "7.0") })
        {
            // A non-null mode gives each session a P1 program and a system configuration without
            // prescribing.
            var session = Fitted(id, "GainLimitOff");
            // The source stays at generation 5.0 and the target becomes 7.0.
            session.InstrumentSelection.Left.InstrumentGeneration = generation;
            Assert.True(storage.TryGetOrCreateSessionForWrite(id, out var create));
            using (create)
            {
                create.Session.SessionId = id;
                create.Session.InstrumentSelection = session.InstrumentSelection;
                create.Session.HISystemConfiguration = session.HISystemConfiguration;
                create.Commit();
            }
        }

        var manager = provider.GetRequiredService<ITransferSettingsManager>();
        // Both instruments have the Advanced noise-suppression control, and across generations 5.0
        // and 7.0 the pair is classed as MoreSoundIntelligence.
        Assert.Equal(NoiseSuppressionVariantClassification.MoreSoundIntelligence, manager.GetNoiseSuppressionCase("source", "target"));
        // The wizard's documents: an action for each setting its summary names that a transformer or trimmer carries.
        var result = manager.GetTransferSettingsResult("source", "target", WizardConfigurationFileNames);
        // Dotted names are dropped, leaving the top-level settings of both lists. Order uses the
        // current culture's string comparison: TVAdapter follows TransientNoiseReductionBinaural,
        // which an ordinal sort would reverse.
        Assert.Equal(new[] { "AudioClip", "Automatics_and_FeedbackManager", "Beeps", "BiModalFitting", "Buttons", "CROS", "FrequencyLoweringProgram", "Gain", "MPO",
                "NoiseSuppressionGenie", "Phone", "SoftSound", "TinnitusGeneral", "TinnitusShapingLevel", "TransientNoiseReductionBinaural", "TVAdapter", "VolumeControlButtons" },
            result.TransferredFeatures.Concat(result.NotTransferredFeatures).Select(feature => feature.Setting.Name).Where(name => !name.Contains('.')).Order());
    }
}
