using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Microsoft.Extensions.DependencyInjection;
using Syrora.MpConfig;
using static Phoenix.FineTuning.Tests.FeatureTrimmerTests;

namespace Phoenix.FineTuning.Tests;

public class AutoPhoneTests
{
    /// <summary>
    /// The fitting business logic with the shipped trimmer configuration and a session as the prescription writes it: an
    /// instrument with a magnet detector and a telecoil whose program 1 is the microphone-and-telecoil phone program, beside
    /// the auto-phone program; the magnet detection off, the inputs per program and the phone slot on the Autophone program.
    /// </summary>
    private static (ISessionStorage Storage, ITrimmerManager Trimmers) Compose(string sessionId)
    {
        var provider = Composition.FittingBusinessLogic(new RecordingEventBroker());
        var storage = provider.GetRequiredService<ISessionStorage>();
        Assert.True(storage.TryGetOrCreateSessionForWrite(sessionId, out var create));
        using (create)
        {
            create.Session.SessionId = sessionId;
            create.Session.InstrumentSelection = new Sideable<InstrumentSelectionData> { Left = new InstrumentSelectionData
            {
                InstrumentKey = new HipcConfiguration { Properties = [new StringProperty("HIPC.MagnetDetector", "HIPC.MagnetDetector.Yes"), new StringProperty("HIPC.Telecoil", "HIPC.Telecoil.Yes"),
                    new StringProperty("HIPC.InternalInstrumentModel", global::Phoenix.BusinessLogic.Tests.ProductModels.InternalInstrumentModel),
                    new VersionProperty { Name = "ReleasePackageVersion", Value = global::Phoenix.BusinessLogic.Tests.ProductModels.ReleasePackageVersion }] },
                Programs = new ProgramConfiguration { ProgramSetups =
                [
                    new ProgramSetup { ProgramId = ProgramId.P1, ProgramTemplate = "PTM.Template.PhoneMicCoil", RationaleName = "FVM.FittingRationale.VACPlus" },
                    new ProgramSetup { ProgramId = ProgramId.Autophone, ProgramTemplate = "PTM.Template.AutoPhone", RationaleName = "FVM.FittingRationale.VACPlus" },
                ] },
            } };
            create.Session.HISystemConfiguration = new SystemProdRegs
            {
                BinauralUnits = [],
                HIProdRegs = new Sideable<HIProdRegs> { Left = new HIProdRegs
                {
                    GeneralUnits = [Unit("AuxDetection", ("GmrDetection", "Disable")),
                        Unit("ProgramSlotAssignment", ("UserSlot1", "P1"), ("AutophoneSlot1", "Autophone"), ("AutophoneShadowSlot1", "AutophoneShadow"))],
                    ProgramUnits = [new ProgramProdRegs { ProgramId = ProgramId.P1, ProgramUnits = [InputSource(auxiliary: "Default")] },
                        new ProgramProdRegs { ProgramId = ProgramId.Autophone, ProgramUnits = [InputSource()] }],
                } },
            }.GenerateLocators();
            create.Commit();
        }

        return (storage, provider.GetRequiredService<ITrimmerManager>());
    }

    /// <summary>
    /// The phone pickup switched to microphone and telecoil (the auto-phone trimmer, whose validation assigns the phone
    /// program): the magnet detection is enabled, the auto-phone program takes the telecoil with the microphone 6 dB down,
    /// and program 1, the microphone-and-telecoil phone program, is written to the instrument's AutophoneSlot1 register.
    /// </summary>
    [Fact]
    public void TheMicrophoneAndTelecoilPickupSetsTheAutoPhoneInputsAndAssignsThePhoneProgram()
    {
        var (storage, trimmers) = Compose("autophone");
        const string path = @"SystemPart=HearingInstrument\Side=Left\Unit=AuxDetection\Name=AutoPhoneProgram";

        var pickup = Assert.Single(trimmers.GetTrimmers("autophone", [path]));
        Assert.Equal("Off", pickup.Value);
        Assert.Equal(["Off", "M", "T", "MT"], pickup.PossibleValues);

        trimmers.ModifyTrimmer("autophone", [new Trimmer { Path = path, Value = "MT" }]);

        var instrument = storage.GetSessionForRead("autophone").HISystemConfiguration.HIProdRegs.Left;
        string General(string unit, string name) => instrument.GeneralUnits.Single(u => u.Name == unit).StringValue.Single(r => r.Name == name).Value;
        string Input(ProgramId program, string name) => instrument.ProgramUnits.Single(p => p.ProgramId == program).ProgramUnits.Single().StringValue.Single(r => r.Name == name).Value;
        Assert.Equal("Enable", General("AuxDetection", "GmrDetection"));
        Assert.Equal(("Minus6dB", "Default"), (Input(ProgramId.Autophone, "MicrophoneInput"), Input(ProgramId.Autophone, "AuxiliaryInput")));
        Assert.Equal("Default", Input(ProgramId.P1, "MicrophoneInput"));
        Assert.Equal("P1", General("ProgramSlotAssignment", "AutophoneSlot1"));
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
