using System.Xml.Linq;
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Microsoft.Extensions.DependencyInjection;

namespace Phoenix.FineTuning.Tests;

/// <summary>
/// An instrument with a fourth user program beside the first (the fitted session with program 4 set up like program 1):
/// the program slots the callers name P1..P4 reach programs one to four.
/// </summary>
public class ProgramFourTests
{
    /// <summary>Adds program 4 (or the given program: its own gain map) to the fitted session's instrument and settings.</summary>
    private static SessionData WithProgramFour(SessionData session, double gain, ProgramId program = ProgramId.P4)
    {
        var left = session.InstrumentSelection.Left;
        left.Programs.ProgramSetups = [left.Programs.ProgramSetups[0], new ProgramSetup { ProgramId = program, ProgramTemplate = "PTM.Template.General", RationaleName = "FVM.FittingRationale.NALNL2" }];
        var programOne = session.HISystemConfiguration.HIProdRegs.Left.ProgramUnits[0];
        var map = Enumerable.Range(0, 4).Select(_ => Enumerable.Repeat(gain, FineTuningAssistantTests.Bands.Length).ToArray()).ToArray();
        var programFour = new ProgramProdRegs
        {
            ProgramId = program,
            ProgramUnits = [new ProdRegsUnit { Name = "Gain", MatrixDouble = [new MatrixDoubleProdRegs { Name = "Map", Value = map }] }],
        };
        session.HISystemConfiguration.HIProdRegs.Left.ProgramUnits = [programOne, programFour];
        session.HISystemConfiguration = session.HISystemConfiguration.GenerateLocators();
        return session;
    }

    private static double[][] GainOriginal(ISessionStorage storage, string id, ProgramId program) =>
        ((FeedbackLimitProgramData)storage.GetSessionForRead(id).TemporaryData.HiData.Left.ProgramData
            .Single(data => data.ProgramId == program).ProgramValues.Single(value => value.Name == "FeedbackLimitProgramData").Data).GainOriginal?.Value;

    /// <summary>
    /// The represcription after an experience change (203 ClientUpdateReprescribeHelper's user programs, P1..P4) or a
    /// rationale change (203's standard programs of the instrument: here program 1 and the TV program) keeps and then drops
    /// the feedback limit's restore point of each program (218 SetRestorePoint / RemoveRestorePoint): program 4's (the TV
    /// program's) own gain is kept for that program, program 1's for program 1.
    /// </summary>
    [Theory]
    [InlineData(ProgramId.P4, new[] { ProgramSlot.P1, ProgramSlot.P2, ProgramSlot.P3, ProgramSlot.P4 })]
    [InlineData(ProgramId.TV, new[] { ProgramSlot.P1, ProgramSlot.TV })]
    public void TheFeedbackRestorePointOfTheReprescribedProgramsCoversTheirOwnGain(ProgramId program, ProgramSlot[] slots)
    {
        var provider = Composition.TransferSettingsBusinessLogic(new RecordingEventBroker(), new Dictionary<(string, string), XElement>(),
            FineTuningAssistantTests.Variants(), (FineTuningAssistantTests.Constants(), null, FineTuningAssistantTests.HipcProperties()));
        var storage = provider.GetRequiredService<ISessionStorage>();
        var session = WithProgramFour(FineTuningAssistantTests.Fitted("program-four"), 30, program);
        session.TemporaryData.HiData = new Sideable<GenericHiData> { Left = new GenericHiData() };
        Assert.True(storage.TryGetOrCreateSessionForWrite(session.SessionId, out var create));
        using (create)
        {
            create.Session.SessionId = session.SessionId;
            create.Session.TemporaryData = session.TemporaryData;
            create.Session.FittingControlState = session.FittingControlState;
            create.Session.InstrumentSelection = session.InstrumentSelection;
            create.Session.HISystemConfiguration = session.HISystemConfiguration;
            create.Commit();
        }

        var manager = DryIoc.Resolver.Resolve<Galmeria.Phoenix.BusinessLogic.FeedbackLimitManager.IFeedbackLimitManager>((DryIoc.IResolver)provider, "Implementation");
        var programs = new Sideable<ProgramSlot[]> { Left = slots };
        manager.SetRestorePoint(session.SessionId, programs);

        Assert.Equal(30, GainOriginal(storage, session.SessionId, program)[0][0]);
        Assert.Equal(20, GainOriginal(storage, session.SessionId, ProgramId.P1)[0][0]);
        manager.RemoveRestorePoint(session.SessionId, programs);
        Assert.Null(GainOriginal(storage, session.SessionId, program));
    }

    /// <summary>
    /// The fitting graph's curves with program 4 active (170 ResponseManagerCached puts the active slot, P4, into the
    /// request): the response manager (261) reaches program 4's setup and the client's audiogram comes back.
    /// </summary>
    [Fact]
    public void TheFittingGraphsCurvesComeBackWithProgramFourActive()
    {
        var (storage, manager) = ResponseTests.Compose();
        ResponseTests.Store(storage, "four", [20, 25, 35, 50, 65, 70]);
        Assert.True(storage.TryGetSessionForWrite("four", out var write));
        using (write)
        {
            write.Session.InstrumentSelection.Left.Programs = WithProgramFour(FineTuningAssistantTests.Fitted("four"), 30).InstrumentSelection.Left.Programs;
            write.Session.FittingControlState = new FittingControlState { ActiveProgram = ProgramId.P4 };
            write.Commit();
        }

        var audiogram = ResponseTests.Definition(ResponseType.Audiogram, CurveType.AcAudiogram, StimuliType.Audiometry);
        audiogram.Program = ProgramSlot.P4;

        Assert.Equal(new double[] { 20, 25, 35, 50, 65, 70 }, ResponseTests.Values(Assert.Single(manager.GetResponse("four", [audiogram]))));
    }
}
