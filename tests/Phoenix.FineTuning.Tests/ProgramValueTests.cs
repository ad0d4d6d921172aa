/*
 * Checks values the business logic writes into a session's instrument settings and program state.
 * One test changes a gain trimmer through the trimmer manager after seeding the left side's
 * blocked-gain data. The other programs a connected session whose active program the instrument
 * does not hold. Store is also used by the remote-assistance tests to put a fitted session into
 * storage with one change applied before it is committed.
 */
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Microsoft.Extensions.DependencyInjection;

namespace Phoenix.FineTuning.Tests;

public class ProgramValueTests
{
    /// <summary>
    /// Copies the session id, temporary data, fitting control state, instrument selection and
    /// system configuration into a new write transaction. Other members, such as ClientData, are
    /// stored only if change sets them. change runs after the copy, so it can override any copied
    /// field, and before Commit, so its edits are stored too.
    /// </summary>
    internal static void Store(ISessionStorage storage, SessionData session, Action<SessionData> change)
    {
        Assert.True(storage.TryGetOrCreateSessionForWrite(session.SessionId, out var create));
        using (create)
        {
            create.Session.SessionId = session.SessionId;
            create.Session.TemporaryData = session.TemporaryData;
            create.Session.FittingControlState = session.FittingControlState;
            create.Session.InstrumentSelection = session.InstrumentSelection;
            create.Session.HISystemConfiguration = session.HISystemConfiguration;
            change(create.Session);
            create.Commit();
        }
    }

    [Fact]
    public void AGainChangeAfterABimodalActionFindsTheBlockedGainsOfProgram1Once()
    {
        var provider = Composition.TransferSettingsBusinessLogic(new RecordingEventBroker(), new Dictionary<(string, string), System.Xml.Linq.XElement>(),
            FineTuningAssistantTests.Variants(), (FineTuningAssistantTests.Constants(), null, FineTuningAssistantTests.HipcProperties()));
        var storage = provider.GetRequiredService<ISessionStorage>();
        var trimmers = provider.GetRequiredService<ITrimmerManager>();
        // The blocked gains a bimodal action starts the side with (281's TrimmerManager: one entry per program).
        Store(storage, FineTuningAssistantTests.Fitted("fitting-bimodal"), session => session.GainsBlockedData = new Sideable<GainsBlockedData> { Left = new GainsBlockedData() });

        // The locator of the left instrument's trimmer GainSTIG in the program-1 Gain unit, turned
        // into the path string the trimmer manager takes. Assert.Single then requires exactly one
        // trimmer behind that path.
        string path = new Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Left, ProgramSlot.P1, "Gain", "GainSTIG").ToString();
        var gain = Assert.Single(trimmers.GetMatrixTrimmers("fitting-bimodal", new[] { path }));
        // Moves one step down on the 1 kHz column only. GridSelection has one row per row of the
        // trimmer's value, and each row flags every grid frequency, true only at 1000; for
        // example, frequencies 500, 1000, 2000 give false, true, false.
        trimmers.ModifyMatrixTrimmer("fitting-bimodal", new[] { new MatrixTrimmerDelta
        {
            Path = gain.Path, Grid = gain.Grid, StepNumber = -1,
            GridSelection = gain.Value.Select(_ => gain.Grid.Frequencies.Select(frequency => frequency == 1000).ToArray()).ToArray(),
        } });

        var session = storage.GetSessionForRead("fitting-bimodal");
        // Reads the stored Map matrix of the P1 Gain unit. Its first row, at the index of 1000 in
        // the test bands, must be below 20 after the change.
        var map = session.HISystemConfiguration.HIProdRegs.Left.ProgramUnits.Single(p => p.ProgramId == ProgramId.P1)
            .ProgramUnits.Single(u => u.Name == "Gain").MatrixDouble.Single(m => m.Name == "Map").Value;
        Assert.True(map[0][Array.IndexOf(FineTuningAssistantTests.Bands, 1000)] < 20);
        // The blocked-gain lookups of the gain transformations find program 1 once.
        Assert.Single(session.GainsBlockedData.Left.ProgramGainsBlocked, entry => entry.Program == ProgramSlot.P1);
    }

    [Fact]
    public async Task ProgrammingASessionWithoutAValidActiveProgramLeavesTheFirstProgramActive()
    {
        var fitted = FineTuningAssistantTests.Fitted("fitting-program");
        var host = await Composition.ConnectedFittingSessionAsync(fitted.SessionId, new Dictionary<(string, string), System.Xml.Linq.XElement>(),
            FineTuningAssistantTests.Variants(), new RecordingEventBroker(), session =>
            {
                session.InstrumentSelection = fitted.InstrumentSelection;
                session.HISystemConfiguration = fitted.HISystemConfiguration;
                // A program the instrument does not hold.
                session.FittingControlState = new FittingControlState { ActiveProgram = ProgramId.TV };
            });
        var storage = host.Get<ISessionStorage>();

        using (var transaction = storage.GetSessionForWrite(fitted.SessionId))
        {
            // SetDeviceData works on the transaction's session and keeps the fitting id.
            // Committing afterwards stores what it changed, and the manager then reports P1
            // instead of TV.
            host.Get<IFittingManagerFacade>().SetDeviceData(transaction.Session, keepFittingId: true);
            transaction.Commit();
        }

        var manager = DryIoc.Resolver.Resolve<IProgramManager>((DryIoc.IResolver)host.Services, "Implementation");
        Assert.Equal(ProgramSlot.P1, manager.GetActiveProgram(fitted.SessionId));
    }
}
