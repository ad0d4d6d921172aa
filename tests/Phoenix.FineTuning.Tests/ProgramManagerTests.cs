/*
 * Exercises the program manager that the business-logic composition registers under the key
 * "Implementation". Each test writes a session through ISessionStorage in a committed write
 * transaction, then resolves the manager from the same provider and checks what it reports and
 * stores. The sessions hold only the parts the manager reads, so the active program, the linking
 * flag and the program setups come straight from the stored FittingControlState and
 * InstrumentSelection. A RecordingEventBroker captures the program events the manager raises.
 */
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Microsoft.Extensions.DependencyInjection;

namespace Phoenix.FineTuning.Tests;

public class ProgramManagerTests
{
    [Fact]
    public void TheActiveProgramOfASessionIsReadThroughTheProgramManagerTheCachedLayerWraps()
    {
        var provider = Composition.TransferSettingsBusinessLogic(new RecordingEventBroker(), new Dictionary<(string, string), System.Xml.Linq.XElement>(), null);
        var storage = provider.GetRequiredService<ISessionStorage>();
        // The assertion requires the storage to hand out a write transaction for this new id. The
        // fields are set and committed inside the using block, so the manager reads them
        // afterwards.
        Assert.True(storage.TryGetOrCreateSessionForWrite("fitting-p", out var create));
        using (create)
        {
            create.Session.SessionId = "fitting-p";
            // Only the left side gets an instrument selection, and it holds no program setups of
            // its own.
            create.Session.InstrumentSelection = new Sideable<InstrumentSelectionData> { Left = new InstrumentSelectionData() };
            create.Session.FittingControlState = new FittingControlState { ActiveProgram = ProgramId.P3 };
            create.Commit();
        }

        // The application's cached layer (170) asks the business logic's "Implementation" export.
        var manager = DryIoc.Resolver.Resolve<IProgramManager>((DryIoc.IResolver)provider, "Implementation");

        // ProgramId.P3 in the session comes back as ProgramSlot.P3. A session id the storage never
        // held gives ProgramSlot.None rather than an exception.
        Assert.Equal(ProgramSlot.P3, manager.GetActiveProgram("fitting-p"));
        Assert.Equal(ProgramSlot.None, manager.GetActiveProgram("unknown"));
    }

    [Fact]
    public void ProgramChangesAreStoredInTheSessionAndToldOnlyWhenTheProgramEngineMadeThem()
    {
        // Kept in a variable so the program events the manager raises can be checked at the end.
        var broker = new RecordingEventBroker();
        var provider = Composition.TransferSettingsBusinessLogic(broker, new Dictionary<(string, string), System.Xml.Linq.XElement>(), null);
        var storage = provider.GetRequiredService<ISessionStorage>();
        Assert.True(storage.TryGetOrCreateSessionForWrite("fitting-l", out var create));
        using (create)
        {
            create.Session.SessionId = "fitting-l";
            create.Session.InstrumentSelection = new Sideable<InstrumentSelectionData> { Left = new InstrumentSelectionData() };
            create.Session.FittingControlState = new FittingControlState { ActiveProgram = ProgramId.P1 };
            create.Commit();
        }

        var manager = DryIoc.Resolver.Resolve<IProgramManager>((DryIoc.IResolver)provider, "Implementation");
        // Linking is switched on before the refused program change, so the event list shows which
        // of the two calls raised an event.
        manager.SetProgramLinking("fitting-l", linkPrograms: true);
        // The standard slot is no user program: the engine refuses it as active program.
        manager.SetActiveProgram("fitting-l", ProgramSlot.Standard);

        // Linking is read back both through the manager and from the stored FittingControlState.
        // The active program stays P1, and the broker holds only the linking event, with none for
        // the Standard slot.
        Assert.True(manager.GetProgramLinking("fitting-l"));
        Assert.True(storage.GetSessionForRead("fitting-l").FittingControlState.AreProgramsLinked);
        Assert.Equal(ProgramSlot.P1, manager.GetActiveProgram("fitting-l"));
        Assert.Equal(new[] { "Linking True" }, broker.ProgramEvents);
    }

    [Fact]
    public void DeletingTheActiveSecondOfTwoProgramsLeavesTheFirstProgramActive()
    {
        var provider = Composition.TransferSettingsBusinessLogic(new RecordingEventBroker(), new Dictionary<(string, string), System.Xml.Linq.XElement>(), null);
        var storage = provider.GetRequiredService<ISessionStorage>();
        // Starts from the fitted session of the assistant tests and adds a P2 setup after its
        // first program, then makes P2 active. Deleting P2 therefore removes the active program.
        var fitted = FineTuningAssistantTests.Fitted("fitting-d");
        var programs = fitted.InstrumentSelection.Left.Programs;
        programs.ProgramSetups = programs.ProgramSetups.Append(new ProgramSetup { ProgramId = ProgramId.P2, ProgramTemplate = "PTM.Template.General", RationaleName = "FVM.FittingRationale.NALNL2" }).ToArray();
        fitted.FittingControlState.ActiveProgram = ProgramId.P2;
        Assert.True(storage.TryGetOrCreateSessionForWrite(fitted.SessionId, out var create));
        using (create)
        {
            create.Session.SessionId = fitted.SessionId;
            create.Session.TemporaryData = fitted.TemporaryData;
            create.Session.FittingControlState = fitted.FittingControlState;
            create.Session.InstrumentSelection = fitted.InstrumentSelection;
            create.Session.HISystemConfiguration = fitted.HISystemConfiguration;
            create.Commit();
        }

        var manager = DryIoc.Resolver.Resolve<IProgramManager>((DryIoc.IResolver)provider, "Implementation");

        // Delete reports success, and the manager falls back to P1, the one program left.
        Assert.True(manager.Delete(fitted.SessionId, ProgramSlot.P2));
        Assert.Equal(ProgramSlot.P1, manager.GetActiveProgram(fitted.SessionId));
    }
}
