/*
 * Keeps undo and redo history for each fitting session. Creating an undo action takes a snapshot
 * of the session's fitting control state, program configuration, system configuration and
 * temporary data. Undo or redo hands a snapshot of the current state to the injected storage, then
 * copies the session data it returns back into the live session inside a write transaction.
 * Capture and restore both go through one multicast copy delegate, so they cover the same four
 * parts. The class checks the session, builds snapshots, marks the session unsaved and reports
 * every stack change through the event broker.
 */
using System;
using System.Runtime.CompilerServices;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.EventBroker;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.BusinessLogic.UndoRedoStorage;
using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.UndoRedoManager
{
    /// <summary>
    /// Registered as a singleton implementation of IUndoRedoManager, so one instance serves every
    /// session; it holds no per-session fields and keys all history by session id in the storage
    /// service.
    /// </summary>
    [Export("Implementation", new[] { typeof(IUndoRedoManager) }, IsSingleton = true)]
    internal class UndoRedoManager : IUndoRedoManager, ILoggable
    {
        private readonly ISessionStorage sessionStorage;
        private readonly IUndoRedoStorage undoRedoStorage;
        private readonly IFittingManagerFacade halFittingManagerFacade;
        // May be null; both notification helpers check it before raising events.
        private readonly IFittingEngineEventBroker callback;
        public ILogging Logging { get; private set; }

        [ImportingConstructor]
        public UndoRedoManager(ISessionStorage sessionStorage, IUndoRedoStorage undoRedoStorage, IFittingManagerFacade halFittingManagerFacade, IFittingEngineEventBroker callback, [Instance(IsOptional = true)] ILogging<UndoRedoManager> logging = null)
        {
            this.sessionStorage = sessionStorage;
            this.undoRedoStorage = undoRedoStorage;
            this.halFittingManagerFacade = halFittingManagerFacade;
            this.callback = callback;
            Logging = logging;
        }

        public void Clear(string fittingSessionId)
        {
            if (!SessionExists(fittingSessionId))
            {
                return;
            }

            // Both stacks are counted so that clearing an already empty history sends no change
            // notification.
            var count = undoRedoStorage.GetUndoActionsCount(fittingSessionId) + undoRedoStorage.GetRedoActionsCount(fittingSessionId);
            if (count > 0)
            {
                undoRedoStorage.ClearActions(fittingSessionId);
                OnUndoRedoActionsChanged(fittingSessionId);
            }
        }

        public void CreateUndoAction(string fittingSessionId, string actionName)
        {
            // Throws ArgumentException when no session data exists. The snapshot is built into a
            // fresh SessionData, so it keeps the source's own active program rather than a
            // preserved destination value.
            var session = GetUndoRedoSessionData(GetSessionForRead(fittingSessionId));
            // A new action starts a new branch of history, so pending redo actions are discarded
            // before the snapshot is pushed.
            if (undoRedoStorage.GetRedoActionsCount(fittingSessionId) > 0)
            {
                undoRedoStorage.ClearRedoActions(fittingSessionId);
            }
            
            undoRedoStorage.AddUndoAction(fittingSessionId, session, actionName);
            OnUndoRedoActionsChanged(fittingSessionId);
        }

        public void RemoveUndoActions(string fittingSessionId, int numberOfActions)
        {
            // Zero or negative counts do nothing and send no notification; otherwise a single
            // notification follows all the removals.
            if (numberOfActions > 0)
            {
                for (int index = 0; index < numberOfActions; index++)
                {
                    undoRedoStorage.RemoveTopUndoAction(fittingSessionId);
                }

                OnUndoRedoActionsChanged(fittingSessionId);
            }
        }

        public void RemoveRedoActions(string fittingSessionId, int numberOfActions)
        {
            if (numberOfActions > 0)
            {
                for (int index = 0; index < numberOfActions; index++)
                {
                    undoRedoStorage.RemoveTopRedoAction(fittingSessionId);
                }

                OnUndoRedoActionsChanged(fittingSessionId);
            }
        }

        public void Undo(string fittingSessionId, int numberOfActions)
        {
            // The transaction is disposed when the block ends, and UndoRedo commits only after the
            // restored data is copied in, so an exception before that point leaves Commit
            // uncalled.
            using (var tx = sessionStorage.GetSessionForWrite(fittingSessionId))
            {
                UndoRedo(tx, numberOfActions, undoRedoStorage.UndoActions);
            }
        }

        public void Redo(string fittingSessionId, int numberOfActions)
        {
            using (var tx = sessionStorage.GetSessionForWrite(fittingSessionId))
            {
                UndoRedo(tx, numberOfActions, undoRedoStorage.RedoActions);
            }
        }

        public string[] GetUndoActions(string fittingSessionId) => GetUndoRedoActions(fittingSessionId, undoRedoStorage.GetUndoActionNames);

        public string[] GetRedoActions(string fittingSessionId) => GetUndoRedoActions(fittingSessionId, undoRedoStorage.GetRedoActionNames);

        public int GetUndoActionsCapacity(string fittingSessionId) => GetUndoRedoActionsCapacity(fittingSessionId, undoRedoStorage.GetUndoActionsCapacity);

        public void SetUndoActionsCapacity(string fittingSessionId, int capacity) => SetUndoRedoActionsCapacity(fittingSessionId, capacity, undoRedoStorage.SetUndoActionsCapacity);

        public int GetRedoActionsCapacity(string fittingSessionId) => GetUndoRedoActionsCapacity(fittingSessionId, undoRedoStorage.GetRedoActionsCapacity);

        public void SetRedoActionsCapacity(string fittingSessionId, int capacity) => SetUndoRedoActionsCapacity(fittingSessionId, capacity, undoRedoStorage.SetRedoActionsCapacity);

        private SessionData GetSessionForRead(string fittingSessionId, [CallerMemberName] string callerMemberName = null)
        {
            var session = sessionStorage.GetSessionForRead(fittingSessionId);

            if (session == null)
            {
                // The message carries the public method's name, filled in by CallerMemberName.
                throw new ArgumentException($"({callerMemberName}) No valid session data for the given {nameof(fittingSessionId)}.");
            }

            return session;
        }

        private bool SessionExists(string fittingSessionId, [CallerMemberName] string callerMemberName = null)
        {
            var result = sessionStorage.DoesSessionExist(fittingSessionId);
            if (!result)
            {
                // The log entry names the calling member through CallerMemberName, so it shows
                // which public call was ignored.
                this.Log().Error("Clear: Invalid session{0}: {1} call ignored", fittingSessionId, callerMemberName);
            }

            return result;
        }

        // Invoked in the order combined: fitting control state, program configuration, system
        // configuration, temporary data. The same delegate both takes and restores snapshots, so
        // any part added here is saved and restored alike.
        private readonly static UndoRedoSessionDataCopyDelegate CopyUndoRedoSessionData = (UndoRedoSessionDataCopyDelegate)CopyFittingControlState
                                        + CopyProgramConfiguration
                                        + CopySystemConfiguration
                                        + CopyTemporarySession;

        private delegate void UndoRedoSessionDataCopyDelegate(SessionData source, SessionData destination);

        private static SessionData GetUndoRedoSessionData(SessionData source)
        {
            var destination = new SessionData();

            CopyUndoRedoSessionData(source, destination);

            return destination;
        }

        private void UndoRedo(ISessionDataTransaction tx, int numberOfActions, Func<string, int, SessionData, SessionData> operation)
        {
            var fittingSessionId = tx.Session.SessionId;
            // The current state is captured before the operation runs and passed to the storage,
            // which returns the session data to restore.
            var undoRedoSessionState = GetUndoRedoSessionData(tx.Session);

            var modifiedSession = operation(fittingSessionId, numberOfActions, undoRedoSessionState);
            // Must run before the copy: it may reset the live active program to A, and
            // CopyFittingControlState then keeps that live value rather than the restored one.
            EnsureValidProgramIsActive(modifiedSession, tx.Session);
            CopyUndoRedoSessionData(modifiedSession, tx.Session);

            // Restoring history counts as an unsaved change to the session.
            tx.Session.IsSaved = false;

            tx.Commit();

            // Both notifications are sent only after the commit.
            OnUndoRedoActionsChanged(fittingSessionId);
            OnInstrumentSettingsRequerySuggested(fittingSessionId);
        }

        // Example: program C is live and the restored state names B as active. If either side of
        // the restored instrument selection has no C program, the live active program becomes A
        // and the hardware facade activates slot A. The loop stops at the first side lacking the
        // program. Nothing is checked when both states name the same program.
        private void EnsureValidProgramIsActive(SessionData modifiedSession, SessionData originalSession)
        {
            // Without a live fitting state, a restored fitting state or a restored instrument
            // selection there is no program to check.
            if (originalSession.FittingControlState is null ||
                modifiedSession.FittingControlState is null ||
                modifiedSession.InstrumentSelection is null)
            {
                return;
            }

            if (modifiedSession.FittingControlState.ActiveProgram == originalSession.FittingControlState.ActiveProgram)
            {
                return;
            }

            var activeProgram = originalSession.FittingControlState.ActiveProgram;
            foreach (var strictSide in modifiedSession.InstrumentSelection.StrictSides())
            {
                var program = modifiedSession.InstrumentSelection.Value(strictSide).Programs[activeProgram];
                if (program is null)
                {
                    // This writes to the live session, which is also the copy destination, so A is
                    // what survives the later copy.
                    originalSession.FittingControlState.ActiveProgram = ProgramId.A;
                    halFittingManagerFacade.ActivateProgramSlot(originalSession, ProgramSlot.SlotA);
                    break;
                }
            }
        }

        private string[] GetUndoRedoActions(string fittingSessionId, Func<string, string[]> operation)
        {
            if (!SessionExists(fittingSessionId))
            {
                // A missing session yields a logged error and an empty array, not an exception.
                return Array.Empty<string>();
            }

            return operation(fittingSessionId);
        }

        private int GetUndoRedoActionsCapacity(string fittingSessionId, Func<string, int> operation)
        {
            if (!SessionExists(fittingSessionId))
            {
                // A missing session reports a capacity of 0.
                return 0;
            }

            return operation(fittingSessionId);
        }

        private void SetUndoRedoActionsCapacity(string fittingSessionId, int capacity, Action<string, int> operation)
        {
            // Negative values are rejected with only a warning, before the session check; zero is
            // passed through to the storage.
            if (capacity < 0)
            {
                this.Log().Warn("New capacity out of range");
                return;
            }

            if (!SessionExists(fittingSessionId))
            {
                return;
            }

            operation(fittingSessionId, capacity);
        }

        private static void CopyFittingControlState(SessionData source, SessionData destination)
        {
            // Without a fitting id in the source, the destination's fitting control state is left
            // unchanged.
            if (source?.FittingControlState?.FittingId == null)
            {
                return;
            }

            // The destination's active program survives the copy. Only when the destination has no
            // fitting control state, as with a fresh snapshot, does the source's value come
            // through.
            var destinationActiveProgram = destination.FittingControlState?.ActiveProgram;
            destination.FittingControlState = source.FittingControlState?.Copy();

            if (destinationActiveProgram.HasValue)
            {
                destination.FittingControlState.ActiveProgram = destinationActiveProgram.Value;
            }
        }

        private static void CopyProgramConfiguration(SessionData source, SessionData destination)
        {
            var programs = new Sideable<ProgramConfiguration>
            {
                Left = source?.InstrumentSelection?.Left?.Programs?.Copy(),
                Right = source?.InstrumentSelection?.Right?.Programs?.Copy()
            };

            // If neither side has programs, the destination's instrument selection is left alone;
            // a side missing in the source likewise keeps the destination's programs for that
            // side.
            if (programs.Left == null && programs.Right == null)
            {
                return;
            }

            // Missing containers are created so that only each side's Programs is replaced; other
            // InstrumentSelectionData on the destination stays.
            destination.InstrumentSelection ??= new Sideable<InstrumentSelectionData>();

            if (programs.Left != null)
            {
                destination.InstrumentSelection.Left ??= new InstrumentSelectionData();
                destination.InstrumentSelection.Left.Programs = programs.Left.Copy();
            }

            if (programs.Right != null)
            {
                destination.InstrumentSelection.Right ??= new InstrumentSelectionData();
                destination.InstrumentSelection.Right.Programs = programs.Right.Copy();
            }
        }

        private static void CopySystemConfiguration(SessionData source, SessionData destination)
        {
            // Unlike the other parts, this is overwritten without a check, so a null source
            // configuration clears the destination's.
            destination.HISystemConfiguration = source?.HISystemConfiguration?.Copy();
        }

        private static void CopyTemporarySession(SessionData source, SessionData destination)
        {
            // The per-side spoken notification settings and the binaural notification packages are
            // read from the destination before its temporary data is replaced, then written back,
            // so they survive the copy. A new GenericSystemData is created only when there is such
            // a value to restore.
            var notificationSettings = new Sideable<SpokenNotificationSettingsData>();
            foreach (var stride in StrictSides.Both)
            {
                notificationSettings.Assign(stride, destination.TemporaryData?.GetGeneralValue(stride, "SpokenNotificationSettingsTemporaryDataKey") as SpokenNotificationSettingsData);
            }

            var spokenNotificationPackages = destination.TemporaryData?.GetBinauralValue("SpokenNotificationPackages");

            destination.TemporaryData = source?.TemporaryData?.Copy();

            foreach (var stride in StrictSides.Both)
            {
                var settings = notificationSettings.Value(stride);
                if (settings != null)
                {
                    (destination.TemporaryData ??= new GenericSystemData()).SetGeneralValue(settings, stride, "SpokenNotificationSettingsTemporaryDataKey");
                }
            }

            if (spokenNotificationPackages != null)
            {
                (destination.TemporaryData ??= new GenericSystemData()).SetBinauralValue(spokenNotificationPackages, "SpokenNotificationPackages");
            }
        }

        private void OnUndoRedoActionsChanged(string fittingSessionId)
        {
            if (callback != null)
            {
                // Listeners receive the full current name lists of both stacks, not only what
                // changed.
                var undoActions = undoRedoStorage.GetUndoActionNames(fittingSessionId);
                var redoActions = undoRedoStorage.GetRedoActionNames(fittingSessionId);

                callback.UndoRedoActionsChanged(fittingSessionId, undoActions, redoActions);
            }
        }

        private void OnInstrumentSettingsRequerySuggested(string fittingSessionId)
        {
            callback?.InstrumentSettingsRequerySuggested(fittingSessionId);
        }
    }
}
