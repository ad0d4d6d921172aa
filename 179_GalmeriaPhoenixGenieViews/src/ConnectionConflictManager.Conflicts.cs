using System.Linq;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.CommonUI.Support;

namespace Galmeria.Phoenix.GenieViews
{
    /// <summary>
    /// The other half of the conflict manager, which no part held, written from the calls of the first half
    /// (ConnectionConflictManager.cs): the conflicts of the ordered list are taken one at a time; each resolver marks its
    /// conflict solved and calls <see cref="ProcessConflicts"/> again; with none left the resolution is reported.
    /// </summary>
    public partial class ConnectionConflictManager
    {
        /// <inheritdoc />
        public void ResolveDifferentSettingsConflict(Sideable<SettingSelection> actions, object transferSettingsDecisionResult = null)
        {
            // The settings chosen for the sides (the select-settings step's answer, or a handler's) settle the conflict in work.
            UpdateSelectedSettings(actions);
            this.transferSettingsDecisionResult = transferSettingsDecisionResult;

            if (TryGetNextConflict(out var conflict))
            {
                MarkConflictSolved(conflict);
            }

            ProcessConflicts();
        }

        /// <summary>
        /// An instrument side cannot be used when it is mounted on the wrong side and cannot be swapped.
        /// </summary>
        private static bool HasUnresolvableConflicts(ConnectInfo connectInfo, DetectInformation detectInfo)
        {
            return HasUnresolvableWrongSideConflict(connectInfo, detectInfo);
        }

        private void ProcessConflicts()
        {
            if (!TryGetNextConflict(out var conflict))
            {
                NotifyConflictsResolved();
                return;
            }

            // A registered handler (chain of responsibility) takes the conflict first and answers through this resolver.
            if (connectionConflictHandlersManager.Value.TryHandleConflict(conflict))
            {
                return;
            }

            switch (conflict)
            {
                case ConnectConflictType.DifferentAcousticsModel:
                    ResolveDifferentAcousticsConflict();
                    break;
                case ConnectConflictType.InTechnicalState:
                    ResolveInTechnicalStateConflict();
                    break;
                case ConnectConflictType.OldSettingsVersion:
                    ResolveOutdatedSettingsVersionConflict();
                    break;
                case ConnectConflictType.HiInstrumentWithFactory:
                    HandleFactorySettingsOrIncompleteInstrument();
                    break;
                case ConnectConflictType.HiInstrumentWithDifferentPreviousSelection:
                case ConnectConflictType.HiInstrumentWithDifferentAudioGram:
                case ConnectConflictType.Hi3InstrumentWithNonClinicalPreviousSelection:
                    ResolveDifferentSettingsConflict();
                    break;
                default:
                    // The other conflicts of the list are shown in the selected-instruments conflict window (the list's note:
                    // the window's checkbox decides whether they are shown again).
                    TryResolveOneWindowConflicts(conflict);
                    break;
            }
        }

        private void MarkConflictSolved(params ConnectConflictType[] conflicts)
        {
            foreach (var conflict in conflicts)
            {
                conflictsToResolve.Remove(conflict);
            }
        }

        private void UseSessionSettings(SettingSelection selection)
        {
            var selectionToExecute = new Sideable<SettingSelection>();
            foreach (var side in ConnectionInfo.StrictSides())
            {
                selectionToExecute.Assign(side, selection);
            }

            ResolveDifferentSettingsConflict(selectionToExecute, null);
        }
    }
}
