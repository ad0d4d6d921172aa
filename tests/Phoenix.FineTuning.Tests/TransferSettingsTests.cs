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

    private static readonly XElement Configuration = XElement.Parse(
        "<TransferSettingsConfiguration>" +
        "<TrimmerAction Name=\"PowerBass\"><CoveredTrimmers><Trimmer Path=\"SystemPart=HearingInstrument\\Side=*\\ProgramSlot={0}\\Unit=PowerBass\\Name=PowerBass\" /></CoveredTrimmers><Implicit Type=\"Direct\" Scope=\"Program\" /></TrimmerAction>" +
        "<TrimmerAction Name=\"Gain\"><Explicit Type=\"Explicit\" Scope=\"Program\" /></TrimmerAction>" +
        "</TransferSettingsConfiguration>");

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
                GeneralUnits = Array.Empty<ProdRegsUnit>(),
                ProgramUnits = new[] { new ProgramProdRegs
                {
                    ProgramId = ProgramId.P1,
                    ProgramUnits = new[] { new ProdRegsUnit { Name = "PowerBass", StringValue = new[] { new StringProdRegs { Name = "PowerBass", Value = powerBass } } } },
                } },
            } },
        }.GenerateLocators(),
    };

    [Fact]
    public void AConfiguredSettingIsTransferredFromTheSourceInstrumentsProgramToTheTargets()
    {
        using var provider = Composition.TransferSettingsBusinessLogic(new RecordingEventBroker(),
            new Dictionary<(string, string), XElement>() { [("TransferSettingsEngine", "TransferSettingsEngineConfigurationShared")] = Configuration });
        var engine = provider.GetRequiredService<ITransferSettingsEngine>();
        var transformers = provider.GetRequiredService<ITransformerProvider>();
        var source = Instrument("On");
        var target = Instrument("Off");

        Assert.Equal(new[] { "PowerBass", "Gain" }, engine.GetPossiblyTransferredSettings(source, ConfigurationFileNames).Select(setting => setting.Name));

        foreach (var transformer in transformers.GetImplicitlyCalledTransformersByScope(TransformerScope.Program, ConfigurationFileNames))
        {
            transformer.Transfer(source, target, StrictSide.Left, new ProgramTransferInfo(ProgramId.P1, ProgramId.P1));
        }

        Assert.Equal("On", target.HISystemConfiguration.HIProdRegs.Left.ProgramUnits[0].ProgramUnits[0].StringValue[0].Value);
    }

    [Fact]
    public void ATransferIsRefusedWhenTheTargetInstrumentsLackASideOrTheSourceRationale()
    {
        using var provider = Composition.TransferSettingsBusinessLogic(new RecordingEventBroker(), new Dictionary<(string, string), XElement>(),
            new Dictionary<string, string[]> { ["FSVM.FittingRationale"] = new[] { "FVM.FittingRationale.NAL-NL2" } });
        var storage = provider.GetRequiredService<ISessionStorage>();
        var manager = provider.GetRequiredService<ITransferSettingsManager>();
        foreach (var (id, session) in new[] { ("source", Instrument("On")), ("target", Instrument("Off")) })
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
}
