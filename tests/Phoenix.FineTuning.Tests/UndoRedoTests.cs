/*
 * Checks IUndoRedoManager working over session storage. Each test commits a session whose settings
 * hold a single general Gain/Overall string, then pairs CreateUndoAction with a committed write
 * through FineTune, so each named action describes the change made right after it. Undo and Redo
 * take a step count, action lists come back newest first, and a per-session capacity limits how
 * many undo actions are kept. Gain reads the stored value back so each step can be checked.
 */
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.EventBroker;
using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.BusinessLogic.SpokenNotificationEngine;
using Galmeria.Phoenix.BusinessLogic.UndoRedoManager;
using Microsoft.Extensions.DependencyInjection;

namespace Phoenix.FineTuning.Tests;

public class UndoRedoTests
{
    private const string SessionId = "fitting-1";

    /// <summary>
    /// Left-only settings with exactly one general unit holding one string and no program units.
    /// Gain depends on this shape when it indexes [0] twice.
    /// </summary>
    private static SystemProdRegs Settings(string gain) => new SystemProdRegs
    {
        BinauralUnits = Array.Empty<ProdRegsUnit>(),
        HIProdRegs = new Sideable<HIProdRegs>
        {
            Left = new HIProdRegs
            {
                GeneralUnits = new[] { new ProdRegsUnit { Name = "Gain", StringValue = new[] { new StringProdRegs { Name = "Overall", Value = gain } } } },
                ProgramUnits = Array.Empty<ProgramProdRegs>(),
            },
        },
    };

    private static string Gain(ISessionStorage storage) =>
        storage.GetSessionForRead(SessionId).HISystemConfiguration.HIProdRegs.Left.GeneralUnits[0].StringValue[0].Value;

    private static void FineTune(ISessionStorage storage, string gain)
    {
        // The using declaration disposes the transaction when the method returns, which is after
        // Commit.
        using var tx = storage.GetSessionForWrite(SessionId);
        tx.Session.HISystemConfiguration = Settings(gain);
        tx.Commit();
    }

    [Fact]
    public void AFineTuningChangeIsUndoneAndRedoneThroughTheSessionStorage()
    {
        var broker = new RecordingEventBroker();
        var provider = Composition.FittingBusinessLogic(broker);
        var storage = provider.GetRequiredService<ISessionStorage>();
        var undoRedo = provider.GetRequiredService<IUndoRedoManager>();

        Assert.True(storage.TryGetOrCreateSessionForWrite(SessionId, out var create));
        using (create)
        {
            create.Session.SessionId = SessionId;
            create.Session.HISystemConfiguration = Settings("0");
            // The session starts as saved, so the check after the undo shows that undoing marks it
            // unsaved.
            create.Session.IsSaved = true;
            create.Commit();
        }

        undoRedo.CreateUndoAction(SessionId, "Gain +3");
        FineTune(storage, "3");

        undoRedo.Undo(SessionId, 1);
        Assert.Equal("0", Gain(storage));
        Assert.False(storage.GetSessionForRead(SessionId).IsSaved);
        // The undone action's name moves to the redo list.
        Assert.Equal(new[] { "Gain +3" }, undoRedo.GetRedoActions(SessionId));

        undoRedo.Redo(SessionId, 1);
        Assert.Equal("3", Gain(storage));
        // The last undo/redo change the broker recorded, after the redo, lists "Gain +3" back on
        // the undo side.
        Assert.Equal(new[] { "Gain +3" }, broker.UndoRedoChanges.Last().Undo);
        // Across these steps the broker recorded a requery of this session twice.
        Assert.Equal(new[] { SessionId, SessionId }, broker.RequeriedSessions);
    }

    [Fact]
    public void TheUndoHistoryKeepsTheNewestStepsAndANewChangeDropsTheRedoHistory()
    {
        var broker = new RecordingEventBroker();
        var provider = Composition.FittingBusinessLogic(broker);
        var storage = provider.GetRequiredService<ISessionStorage>();
        var undoRedo = provider.GetRequiredService<IUndoRedoManager>();
        Assert.True(storage.TryGetOrCreateSessionForWrite(SessionId, out var create));
        using (create)
        {
            create.Session.SessionId = SessionId;
            create.Session.HISystemConfiguration = Settings("0");
            create.Commit();
        }

        undoRedo.SetUndoActionsCapacity(SessionId, 2);
        // The later call with -1 leaves the capacity at 2, as the assert below shows, so a
        // negative value does not replace it.
        undoRedo.SetUndoActionsCapacity(SessionId, -1);
        foreach (var gain in new[] { "1", "2", "3" })
        {
            undoRedo.CreateUndoAction(SessionId, "Gain " + gain);
            FineTune(storage, gain);
        }

        Assert.Equal(2, undoRedo.GetUndoActionsCapacity(SessionId));
        // Three actions with room for two: "Gain 1" has been dropped, and the rest are listed
        // newest first.
        Assert.Equal(new[] { "Gain 3", "Gain 2" }, undoRedo.GetUndoActions(SessionId));

        // Two steps undo "Gain 3" and "Gain 2", which leaves the value written under "Gain 1".
        undoRedo.Undo(SessionId, 2);
        Assert.Equal("1", Gain(storage));
        Assert.Equal(2, undoRedo.GetRedoActions(SessionId).Length);

        // Recording a new action after undoing empties the redo list.
        undoRedo.CreateUndoAction(SessionId, "Gain 5");
        Assert.Empty(undoRedo.GetRedoActions(SessionId));
        // An unknown session yields an empty list rather than an exception.
        Assert.Empty(undoRedo.GetUndoActions("unknown session"));
    }

    [Fact]
    public void ShrinkingTheUndoHistoryKeepsTheNewestSteps()
    {
        var provider = Composition.FittingBusinessLogic(new RecordingEventBroker());
        var storage = provider.GetRequiredService<ISessionStorage>();
        var undoRedo = provider.GetRequiredService<IUndoRedoManager>();
        Assert.True(storage.TryGetOrCreateSessionForWrite(SessionId, out var create));
        using (create)
        {
            create.Session.SessionId = SessionId;
            create.Session.HISystemConfiguration = Settings("0");
            create.Commit();
        }

        foreach (var gain in new[] { "1", "2", "3" })
        {
            undoRedo.CreateUndoAction(SessionId, "Gain " + gain);
            FineTune(storage, gain);
        }

        // Lowering the capacity after three actions keeps the two newest and drops "Gain 1".
        undoRedo.SetUndoActionsCapacity(SessionId, 2);
        Assert.Equal(new[] { "Gain 3", "Gain 2" }, undoRedo.GetUndoActions(SessionId));

        undoRedo.Undo(SessionId, 1);
        // One undo reverts only "Gain 3", so the value is the one written under "Gain 2".
        Assert.Equal("2", Gain(storage));
    }

    [Fact]
    public void AnUndoToAStepTakenBeforeTheTemporaryDataExistedKeepsTheSpokenNotificationPackages()
    {
        var provider = Composition.FittingBusinessLogic(new RecordingEventBroker());
        var storage = provider.GetRequiredService<ISessionStorage>();
        var undoRedo = provider.GetRequiredService<IUndoRedoManager>();
        Assert.True(storage.TryGetOrCreateSessionForWrite(SessionId, out var create));
        using (create)
        {
            create.Session.SessionId = SessionId;
            create.Session.HISystemConfiguration = Settings("0");
            create.Commit();
        }

        undoRedo.CreateUndoAction(SessionId, "Gain +3");
        using (var tx = storage.GetSessionForWrite(SessionId))
        {
            tx.Session.HISystemConfiguration = Settings("3");
            // TemporaryData is created only in the change that follows the undo action, so the
            // step being undone to had none.
            tx.Session.TemporaryData = new GenericSystemData();
            tx.Session.TemporaryData.SetBinauralValue(new SpokenNotificationPackages(), "SpokenNotificationPackages");
            tx.Commit();
        }

        undoRedo.Undo(SessionId, 1);
        Assert.Equal("0", Gain(storage));
        // The undo restores the gain, but the spoken notification packages added later are still
        // in TemporaryData.
        Assert.IsType<SpokenNotificationPackages>(storage.GetSessionForRead(SessionId).TemporaryData.GetBinauralValue("SpokenNotificationPackages"));
    }
}
