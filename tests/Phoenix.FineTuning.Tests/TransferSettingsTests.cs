using System.Xml.Linq;
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.TransferSettingsEngine;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.BusinessLogic.TransferSettingsEngine.Interfaces;
using Galmeria.Phoenix.BusinessLogic.TransferSettingsManager;
using Microsoft.Extensions.DependencyInjection;

namespace Phoenix.FineTuning.Tests;

public class TransferSettingsTests
{
    private static readonly string[] ConfigurationFileNames = { "TransferSettingsEngineConfigurationShared" };

    /// <summary>The documents the transfer settings wizard names.</summary>
    private static readonly string[] WizardConfigurationFileNames = { "TransferSettingsEngineConfigurationGenieShared", "TransferSettingsEngineConfigurationShared" };

    private static SessionData Instrument(string powerBass) => new SessionData
    {
        InstrumentSelection = new Sideable<InstrumentSelectionData> { Left = new InstrumentSelectionData
        {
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
        var provider = Composition.TransferSettingsBusinessLogic(new RecordingEventBroker(),
            new Dictionary<(string, string), XElement>() { [("TransferSettingsEngine", "TransferSettingsEngineConfigurationShared")] = ResponseTests.Shipped("TransferSettingsEngine", "TransferSettingsEngineConfigurationShared") });
        var engine = provider.GetRequiredService<ITransferSettingsEngine>();
        var transformers = provider.GetRequiredService<ITransformerProvider>();
        var source = Instrument("Medium");
        var target = Instrument("Off");

        Assert.Equal(new[] { "PowerBass" }, engine.GetPossiblyTransferredSettings(source, ConfigurationFileNames).Select(setting => setting.Name));

        foreach (var transformer in transformers.GetImplicitlyCalledTransformersByScope(TransformerScope.General, ConfigurationFileNames))
        {
            transformer.Transfer(source, target, StrictSide.Left);
        }

        Assert.Equal("Medium", target.HISystemConfiguration.HIProdRegs.Left.GeneralUnits[0].StringValue[0].Value);
    }

    [Fact]
    public void ATransferIsRefusedWhenTheTargetInstrumentsLackASideOrTheSourceRationale()
    {
        var provider = Composition.TransferSettingsBusinessLogic(new RecordingEventBroker(), new Dictionary<(string, string), XElement>(),
            new Dictionary<string, string[]> { ["FSVM.FittingRationale"] = new[] { "FVM.FittingRationale.NAL-NL2" } });
        var storage = provider.GetRequiredService<ISessionStorage>();
        var manager = provider.GetRequiredService<ITransferSettingsManager>();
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

        Assert.Equal(TransferSettingsValidationStatus.NoSourceSession, manager.IsTransferSettingsValid("unknown", "target"));
        Assert.Equal(TransferSettingsValidationStatus.RationaleNotAvailable, manager.IsTransferSettingsValid("source", "target"));

        using (var write = storage.GetSessionForWrite("target"))
        {
            write.Session.InstrumentSelection.Right = write.Session.InstrumentSelection.Left;
            write.Commit();
        }

        Assert.Equal(TransferSettingsValidationStatus.TransferSidesIncompatibility, manager.IsTransferSettingsValid("source", "target"));
    }

    private static readonly double[] Bands = { 250, 315, 400, 500, 630, 800, 1000, 1250, 1600, 2000, 2500, 3150, 4000, 5000, 6300, 8000 };

    private static SessionData Fitted(string id, string limitGainMode) => new SessionData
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
            InstrumentKey = new HipcConfiguration { Properties = new PropertyBase[]
            {
                new StringProperty { Name = "HIPC.FittingLevel", Value = "HIPC.FittingLevel.Level85" },
                new StringProperty { Name = "HIPC.HearingDeviceType", Value = "HIPC.HearingDeviceType.HI" },
                new StringProperty { Name = "HIPC.Earpiece", Value = "HIPC.Earpiece.Mould" },
                new StringProperty { Name = "HIPC.Vent", Value = "HIPC.Vent.Vent1Point8mm" },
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

    [Fact]
    public void SettingsAreTransferredToNewInstrumentsWhoseProgramsAndSystemArePrescribedFirst()
    {
        var broker = new RecordingEventBroker();
        var provider = Composition.TransferSettingsBusinessLogic(broker,
            new Dictionary<(string, string), XElement>() { [("TransferSettingsEngine", "TransferSettingsEngineConfigurationShared")] = ResponseTests.Shipped("TransferSettingsEngine", "TransferSettingsEngineConfigurationShared") },
            new Dictionary<string, string[]>
            {
                ["FVM.UserProgramTemplates"] = new[] { "PTM.Template.General" },
                ["PTM.ProgramSlot"] = new[] { "PTM.ProgramSlot.Slot1" },
                ["PTM.MicPathInputGain"] = new[] { "PTM.MicPathInputGain.On" },
                ["FSVM.FittingRationale"] = new[] { "FVM.FittingRationale.NALNL2" },
                ["FSVM.FittingRationaleAssignment"] = new[] { "FSVM.FittingRationaleAssignment.RationalePerHI" },
            },
            (new Dictionary<string, object>
            {
                ["ASTHI.GainMPOInterfaceCenterFrequencies"] = Bands,
                ["ASTHI.IGMaxInterfaceCenterFrequencies"] = Bands,
                ["CACP.PredictedFeedbackLimit2"] = Enumerable.Repeat(45.0, Bands.Length).ToArray(),
                ["FSPlatform.MinStIGSoft"] = 0.0,
                ["FSPlatform.LFDelta"] = 0.0,
            }, global::Phoenix.BusinessLogic.Tests.ProductModels.ProdRegsMap, new Dictionary<string, Dictionary<string, string>>
            {
                ["HIPC.Vent.Vent1Point8mm"] = new() { ["EquivalentDiameter"] = "1.8" },
                ["HIPC.FittingLevel.Level85"] = new() { ["Level"] = "85" },
                ["HIPC.Earpiece.Mould"] = new() { ["Type"] = "Mould" },
            }));
        var storage = provider.GetRequiredService<ISessionStorage>();
        // The source instruments were fitted with the gain limit off; the new ones are not fitted yet.
        foreach (var session in new[] { Fitted("source", "GainLimitOff"), Fitted("target", null) })
        {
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

        provider.GetRequiredService<ITransferSettingsManager>().TransferSettings("source", "target", null, ConfigurationFileNames);

        var target = storage.GetSessionForRead("target");
        // The target's programs were prescribed with the source's master-program rationale, its system prescribed (the
        // feedback limit), and the source's setting carried over.
        Assert.Equal("FVM.FittingRationale.NALNL2", target.InstrumentSelection.Left.Programs.ProgramSetups.Single(p => p.ProgramId == ProgramId.P1).RationaleName);
        var units = target.HISystemConfiguration.HIProdRegs.Left.ProgramUnits.Single(p => p.ProgramId == ProgramId.P1).ProgramUnits;
        Assert.Equal(Bands.Length, units.Single(u => u.Name == "AntiFeedback").VectorDouble.Single(v => v.Name == "FeedbackLimit").Value.Length);
        Assert.Equal("GainLimitOff", units.Single(u => u.Name == "AntiFeedback").StringValue.Single(v => v.Name == "Mode").Value);
    }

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
            var session = Fitted(id, "GainLimitOff");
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
        Assert.Equal(NoiseSuppressionVariantClassification.MoreSoundIntelligence, manager.GetNoiseSuppressionCase("source", "target"));
        // The wizard's documents: the shared settings and the noise suppression.
        var result = manager.GetTransferSettingsResult("source", "target", WizardConfigurationFileNames);
        Assert.Equal(new[] { "AntiFeedbackLimitGainMode", "NoiseSuppressionGenie", "PowerBass" },
            result.TransferredFeatures.Concat(result.NotTransferredFeatures).Select(feature => feature.Setting.Name).Where(name => !name.Contains('.')).Order());
    }
}
