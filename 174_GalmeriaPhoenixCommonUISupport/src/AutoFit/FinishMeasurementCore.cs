/*
 * Runs the finish step of an AutoFit session. OnEnter opens a temporary session and applies the
 * layout built from the user's checkboxes. If a different layout was saved earlier, OnEnter
 * applies that one instead and tells the UI. OnLeave copies the temporary data back unless the
 * step is closing. It then saves a changed layout and clears the cached finish state. While
 * subscribed, a newly connected device with different instruments causes the temporary session to
 * be restarted. OnEnter must come before OnLeave and before any connection event, because both
 * rely on the temporary session and the initial layout.
 */
using System;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.AutoFit;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI.Support.AutoFit
{
    [Export(typeof(FinishMeasurementCore))]
    public class FinishMeasurementCore
    {
        private readonly Lazy<IAutoFitPreferenceManager> preferenceManager;
        private readonly Lazy<IAutoFitManager> autoFitManager;
        private readonly Lazy<ITemporarySessionManager> temporarySessionManager;
        private readonly string sessionId;
        private readonly Lazy<IAutoFitDataManager> autoFitDataManager;
        /// <summary>
        /// Loaded the first time FinishState is read, and cleared by OnLeave so that the next visit
        /// fetches fresh data.
        /// </summary>
        private Sideable<AutoFitFinishState> finishStateCache;
        /// <summary>
        /// Not null only between OnEnter and OnLeave, or after a restart in
        /// OnConnectedSidesChanged.
        /// </summary>
        private TemporarySessionId temporarySessionId;
        /// <summary>
        /// The layout applied in OnEnter. OnLeave compares against it to decide whether to save a
        /// restore layout.
        /// </summary>
        private Sideable<CloseStatus> initialLayout;
        private readonly Lazy<IKnowConnectedSides> connectedSides;
        private readonly Lazy<IConditionCatalog> conditionCatalog;
        private readonly Lazy<IInstrumentSelectionManager> instrumentSelectionManager;
        private readonly Lazy<IEventAggregator> eventAggregator;

        [ImportingConstructor]
        public FinishMeasurementCore(string sessionId, Lazy<IAutoFitManager> autoFitManager, Lazy<IAutoFitDataManager> autoFitDataManager,
                                            Lazy<ITemporarySessionManager> temporarySessionManager, Lazy<IAutoFitPreferenceManager> preferenceManager,
                                    Lazy<IKnowConnectedSides> connectedSides, Lazy<IConditionCatalog> conditionCatalog,
                                    Lazy<IInstrumentSelectionManager> instrumentSelectionManager, Lazy<IEventAggregator> eventAggregator)
        {
            this.sessionId = sessionId;
            this.preferenceManager = preferenceManager;
            this.autoFitManager = autoFitManager;
            this.autoFitDataManager = autoFitDataManager;
            this.temporarySessionManager = temporarySessionManager;
            this.connectedSides = connectedSides;
            this.conditionCatalog = conditionCatalog;
            this.instrumentSelectionManager = instrumentSelectionManager;
            this.eventAggregator = eventAggregator;
        }

        public Sideable<AutoFitFinishState> FinishState => finishStateCache ?? (finishStateCache = autoFitManager.Value.GetFinishState(sessionId));

        /// <summary>
        /// Built for Left and then Right, each side from its own checkbox values and the cached
        /// finish state.
        /// </summary>
        public Sideable<CloseStatus> CurrentCloseInfo(Sideable<bool> applyAutomatic, Sideable<bool> applyManual)
        {
            var result = new Sideable<CloseStatus>();
            foreach (var side in new[] { StrictSide.Left, StrictSide.Right })
            {
                result.Assign(side, CloseInfo(side, applyAutomatic.Value(side), applyManual.Value(side)));
            }
            return result;
        }

        [ImportingFactory]
        public delegate FinishMeasurementCore Factory(string sessionId);

        public void OnEnter(Sideable<bool> applyAutomatic, Sideable<bool> applyManual, Action<Sideable<CloseStatus>> restoreLayoutAction)
        {
            temporarySessionId = temporarySessionManager.Value.StartTemporarySession(TemporarySessionOwner.CommonOwners.AutoFitFinish, false, sessionId);

            // The layout from the checkboxes is applied first so the session reflects it. A saved
            // layout may then replace it.
            initialLayout = CurrentCloseInfo(applyAutomatic, applyManual);
            autoFitManager.Value.ApplyResults(sessionId, initialLayout);

            var layoutToRestore = autoFitDataManager.Value.Data.LayoutToRestore;
            // A stored layout is applied only if it differs on some side. The callback then brings
            // the UI's checkboxes in line with it.
            if (layoutToRestore.ExistAndDiffersFrom(initialLayout))
            {
                autoFitManager.Value.ApplyResults(sessionId, layoutToRestore);
                restoreLayoutAction(layoutToRestore);
            }
          
        }

        public void OnLeave(bool isClosing, Sideable<bool> applyAutomatic, Sideable<bool> applyManual)
        {
            if (temporarySessionId != null)
            {
                // Work in the temporary session is kept only when navigating away. When closing,
                // the temporary session is just discarded.
                if (!isClosing)
                {
                    temporarySessionManager.Value.CopyData(temporarySessionId.SessionId, sessionId);
                }
                temporarySessionManager.Value.CloseTemporarySession(temporarySessionId);
                temporarySessionId = null;
            }
            if (isClosing) { return; }
            var layoutToRestore = CurrentCloseInfo(applyAutomatic, applyManual);
            // The layout is saved only if it differs from what was applied on entry. This needs
            // OnEnter to have set initialLayout; otherwise nothing is saved.
            if (initialLayout.ExistAndDiffersFrom(layoutToRestore))
            {
                autoFitDataManager.Value.SetLayoutToRestore(layoutToRestore);
            }
            finishStateCache = null;
        }

        public void SubscribeToEvents()
        {
            eventAggregator.Value.Subscribe<ConnectedSidesChangedEvent>(OnConnectedSidesChanged,
                EventThread.UIThread);
        }

        public void UnsubscribeFromEvents()
        {
            eventAggregator.Value.Unsubscribe<ConnectedSidesChangedEvent>(OnConnectedSidesChanged);
        }

        /// <summary>
        /// Reads temporarySessionId.SessionId, so this must only fire while a temporary session is
        /// open.
        /// </summary>
        private void OnConnectedSidesChanged(ConnectedSidesChangedEvent e)
        {
            if (e.GainedConnection())
            {
                var ds = instrumentSelectionManager.Value.GetInstrumentSelectionSnapshot(temporarySessionId.SessionId);
                var ss = instrumentSelectionManager.Value.GetInstrumentSelectionSnapshot(sessionId);
                var countChanged = ds.StrictSides().Count() != ss.StrictSides().Count();
                var instrumentsChanged = ds.Left != ss.Left || ds.Right != ss.Right;
                // Two snapshots that differ in the number of sides, or in either side's
                // instrument, cause the temporary session to be replaced. The replacement is
                // started with a null session argument rather than sessionId.
                if (countChanged || instrumentsChanged)
                {
                    temporarySessionManager.Value.CloseTemporarySession(temporarySessionId);
                    temporarySessionId = null;
                    temporarySessionId = temporarySessionManager.Value.StartTemporarySession(TemporarySessionOwner.CommonOwners.AutoFitFinish, false, null);
                }
            }
        }

        /// <summary>
        /// Example: no side connected, automatic done, and the AutoFit simulation condition false
        /// gives true. An empty connection list counts as HIS simulation mode.
        /// </summary>
        public bool CanExecuteApplyDiscard(StrictSide side)
        {
            var isFinished = FinishState.Value(side).IsAutomaticMeasurementDone || FinishState.Value(side).IsManualMeasurementDone;
            var devicePresentOrSimmode = connectedSides.Value.ConnectedSides.Contains(side) || IsInHisSimulationMode();
            return isFinished && devicePresentOrSimmode && !IsInSimulationMode();
        }
        /// <summary>
        /// Unlike apply and discard, this needs both the automatic and the manual measurement to be
        /// done for the side.
        /// </summary>
        public bool CanExecuteApplyManual(StrictSide side)
        {
            var isFinished = FinishState.Value(side).IsAutomaticMeasurementDone && FinishState.Value(side).IsManualMeasurementDone;
            var devicePresentOrSimmode = connectedSides.Value.ConnectedSides.Contains(side) || IsInHisSimulationMode();
            return isFinished && devicePresentOrSimmode && !IsInSimulationMode();
        }

        /// <summary>
        /// The discard preference is stored per side before the results are applied from the
        /// current checkboxes.
        /// </summary>
        public void ApplyUserSelection(Sideable<bool> applyAutomatic, Sideable<bool> applyManual, Sideable<bool> discard)
        {
            foreach (var side in new[] { StrictSide.Right, StrictSide.Left })
            {
                preferenceManager.Value.SetDiscardAutoFitMeasurement(side, discard.Value(side));
            }
            autoFitManager.Value.ApplyResults(sessionId, CurrentCloseInfo(applyAutomatic, applyManual));
        }

        public void FinishAutoFit(Sideable<bool> applyAutomatic, Sideable<bool> applyManual)
        {
            autoFitManager.Value.FinishAutoFit(sessionId, applyAutomatic, applyManual);
        }

        /// <summary>
        /// Example: applyAutomatic true, applyManual true and automatic not done gives
        /// ApplyMeasurement false and ApplyManualMeasurement true. The manual flag depends only on
        /// the two inputs.
        /// </summary>
        private CloseStatus CloseInfo(StrictSide side, bool applyAutomatic, bool applyManual)
        {
            return new CloseStatus
            {
                ApplyMeasurement = applyAutomatic && FinishState.Value(side).IsAutomaticMeasurementDone,
                ApplyManualMeasurement = (applyManual && applyAutomatic),
            };
        }

        private bool IsInSimulationMode()
        {
            return conditionCatalog.Value.IsTrue("AutoFit.IsInSimulationMode", null);
        }

        /// <summary>
        /// True only when no side is connected.
        /// </summary>
        private bool IsInHisSimulationMode()
        {
            return !connectedSides.Value.ConnectedSides.Any();
        }
    }
}
