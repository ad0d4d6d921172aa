using DryIoc;
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Microsoft.Extensions.DependencyInjection;
using Syrora.MpConfig;

namespace Phoenix.FineTuning.Tests;

public class AutoPhoneTests
{
    private static ProdRegsUnit Unit(string name, params (string Name, string Value)[] values) =>
        new ProdRegsUnit { Name = name, StringValue = values.Select(v => new StringProdRegs { Name = v.Name, Value = v.Value }).ToArray() };

    /// <summary>
    /// The fitting business logic with the trimmer engine's configuration that holds the auto-phone trimmers (chosen by name,
    /// as the engine's factory takes it) and a session whose program 1 is the telecoil phone program, the pickup off and the
    /// phone slot prescribed to the Autophone program.
    /// </summary>
    private static (ISessionStorage Storage, ITrimmerManager Trimmers) Compose(string sessionId)
    {
        var provider = Composition.FittingBusinessLogic(new RecordingEventBroker());
        ((IContainer)provider).RegisterInstance("AutoPhoneTrimmerConfig.xml", serviceKey: "ConfigurationName");
        var storage = provider.GetRequiredService<ISessionStorage>();
        Assert.True(storage.TryGetOrCreateSessionForWrite(sessionId, out var create));
        using (create)
        {
            create.Session.SessionId = sessionId;
            create.Session.InstrumentSelection = new Sideable<InstrumentSelectionData> { Left = new InstrumentSelectionData
            {
                Programs = new ProgramConfiguration { ProgramSetups = [new ProgramSetup { ProgramId = ProgramId.P1, ProgramTemplate = "PTM.Template.PhoneCoil", RationaleName = "FVM.FittingRationale.VACPlus" }] },
            } };
            create.Session.HISystemConfiguration = new SystemProdRegs
            {
                BinauralUnits = [],
                HIProdRegs = new Sideable<HIProdRegs> { Left = new HIProdRegs
                {
                    GeneralUnits = [Unit("AuxDetection", ("GmrDetection", "Disable"), ("MicrophoneInput", "Default"), ("AuxiliaryInput", "Off")),
                        Unit("ProgramSlotAssignment", ("AutophoneSlot1", "Autophone"))],
                    ProgramUnits = [new ProgramProdRegs { ProgramId = ProgramId.P1, ProgramUnits = [] }],
                } },
            }.GenerateLocators();
            create.Commit();
        }

        return (storage, provider.GetRequiredService<ITrimmerManager>());
    }

    /// <summary>
    /// Switching the phone pickup to the telecoil (the auto-phone trimmer, whose validation assigns the phone program):
    /// program 1 is the telecoil phone program, so the instrument's AutophoneSlot1 register is written "P1".
    /// </summary>
    [Fact]
    public void TheTelecoilPickupAssignsTheTelecoilPhoneProgramByItsName()
    {
        var (storage, trimmers) = Compose("autophone");

        trimmers.ModifyTrimmer("autophone", [new Trimmer { Path = @"SystemPart=HearingInstrument\Side=Left\Unit=AuxDetection\Name=AutoPhoneProgram", Value = "T" }]);

        var slots = storage.GetSessionForRead("autophone").HISystemConfiguration.HIProdRegs.Left.GeneralUnits.Single(u => u.Name == "ProgramSlotAssignment");
        Assert.Equal("P1", slots.StringValue.Single(r => r.Name == "AutophoneSlot1").Value);
    }

    /// <summary>
    /// The phone program assignment the accessories screen shows: the prescribed Autophone slot, offered beside the phone
    /// program P1.
    /// </summary>
    [Fact]
    public void ThePhoneProgramAssignmentShowsThePrescribedAutophoneSlotBesideThePhoneProgram()
    {
        var (_, trimmers) = Compose("assignment");

        var assignment = Assert.Single(trimmers.GetTrimmers("assignment", [@"SystemPart=HearingInstrument\Side=Left\Unit=AuxDetection\Name=AssignAutoPhoneProgram"]));

        Assert.Equal("Autophone", assignment.Value);
        Assert.Equal(["P1", "Autophone"], assignment.PossibleValues);
    }
}
