/*
 * Shared base for settings-selection handlers that run after an instrument connects.
 * UpdateSelection takes a snapshot of the session. When a release package version mismatch is
 * reported or fitting-level misalignment data is given, it also rebuilds the session's instrument
 * selection from the detected instruments and turns the resulting session changes into deferred UI
 * events. Derived handlers use the snapshot stored in the result to copy configuration back, and
 * use IsConnectAfterUpgradeScenario to learn whether the connect follows an upgrade.
 */
using System;
using System.Linq;
using Syrora.MpConfig;
using Galmeria.Phoenix.BusinessLogic.DetectedInstruments;
using Galmeria.Phoenix.BusinessLogic.SelectionEngine;
using Galmeria.Phoenix.BusinessLogic.UndoRedoStorage;

namespace Galmeria.Phoenix.BusinessLogic.DetectConnectManager.SettingSelectionHandlers
{
    internal abstract class SelectSessionSettingsBase : ConflictUndoRedoActionsBase, ISettingsSelectionHandler
    {
        private readonly IQueryHipcModel hipcModel;
        private readonly IConnectSessionSupport connectSessionSupport;

        public abstract bool CanHandle(SettingSelection settingsSource);

        public abstract ConflictExecutionResult Execute(SessionData session, MediumConnectionSession mediumConnectionSession, ConflictDecision conflictDecisions, StrictSide[] sides);
        protected IInstrumentSelectionEngine InstrumentSelectionEngine { get; }
        protected ISelectionEngine SelectionEngine { get; }
        protected IUICallbacks UiCallbacks { get; }

        protected SelectSessionSettingsBase(
            IInstrumentSelectionEngine instrumentSelectionEngine,
            ISelectionEngine selectionEngine,
            IUICallbacks uiCallbacks,
            IUndoRedoStorage undoRedoStorage,
            IQueryHipcModel hipcModel,
            IConnectSessionSupport connectSessionSupport)
            : base(undoRedoStorage, uiCallbacks)
        {
            this.InstrumentSelectionEngine = instrumentSelectionEngine;
            this.SelectionEngine = selectionEngine;
            this.UiCallbacks = uiCallbacks;
            this.hipcModel = hipcModel;
            this.connectSessionSupport = connectSessionSupport;
        }

        /// <summary>
        /// Returns a result whose SessionDataBeforeUpdatingSelection always holds a copy of the
        /// session taken before any change; the UI events are filled only when the selection is
        /// rebuilt.
        /// </summary>
        protected ConflictExecutionResultWithSessionData UpdateSelection(SessionData session, MediumConnectionSession mediumConnectionSession, Sideable<bool> hasSmartSpeakerFittingLevelMisalignment = null)
        {
            var updateResult = new ConflictExecutionResultWithSessionData();
            SessionData sessionSettingsBeforeUpdate;

            // A non-null misalignment map takes this branch even when every side is false; the
            // fitting level then falls through to the removable-speaker rule.
            if (HasReleasePackageVersionMismatch(mediumConnectionSession) || hasSmartSpeakerFittingLevelMisalignment != null)
            {
                var detectedInstruments = Utils.GetDetectedInstruments(mediumConnectionSession);

                var detectedInstrumentSelection = new Sideable<SelectedInstrument>();
                // Only sides that are both detected and already selected in the session are
                // rebuilt; e.g. with left and right detected but only a left instrument selected,
                // only the left side is rebuilt.
                foreach (var side in detectedInstruments
                                     .StrictSides()
                                     .Intersect(session.InstrumentSelection.StrictSides()))
                {
                    var detectedInstrument = detectedInstruments.Value(side);
                    var instrumentHipcConfig = session.InstrumentSelection.Value(side).InstrumentKey;

                    // The preferred fitting level is the detected smart speaker module's level
                    // when that side is misaligned, otherwise the session's own level for a
                    // removable-speaker instrument, otherwise empty.
                    var preferredFittingLevel = string.Empty;
                    if (hasSmartSpeakerFittingLevelMisalignment != null && hasSmartSpeakerFittingLevelMisalignment.Value(side))
                    {
                        preferredFittingLevel = "HIPC.FittingLevel." + detectedInstruments.Value(side).SmartSpeakerModuleData.FittingLevel;
                    }
                    else if (instrumentHipcConfig.RemovableSpeaker() == "HIPC.RemovableSpeaker.Yes")
                    {
                        preferredFittingLevel = instrumentHipcConfig.FittingLevel();
                    }

                    var configuration = detectedInstrument.HipcConfiguration.ToHearingDeviceConfiguration();
                    // The available fitting levels for the detected hardware are passed along with
                    // the preference to evaluate the instrument id.
                    var fittingLevelValues = hipcModel.GetAvailableFittingLevels(configuration);
                    // InstrumentGeneration falls back to version 1.0 when the model reports no
                    // generation and is formatted with two components, e.g. "1.0".
                    var selectedInstrument = new SelectedInstrument
                                             {
                                                 InstrumentId = Utils.ToHipcConfigurationWithEvaluatedFittingLevel(detectedInstrument, fittingLevelValues, preferredFittingLevel, true),
                                                 SerialNumber = detectedInstrument.Serial,
                                                 FirmwareVersion = detectedInstrument.FinalImageVersion,
                                                 PrimaryAppVersion = detectedInstrument.PrimaryAppFirmwareVersion,
                                                 MaintenanceAppVersion = detectedInstrument.MaintenanceAppFirmwareVersion,
                                                 SoftwareRevision = detectedInstrument.SoftwareRevisionString,
                                                 BrandedProductModelVersion = detectedInstrument.BrandedProductModelVersion,
                                                 IsDemoFlexInstrument = detectedInstrument.IsDemoFlexInstrument,
                                                 DemoFlexPossibleInternalModels = detectedInstrument.DemoFlexPossibleInternalModels,
                                                 DemoFlexCounter = detectedInstrument.DemoFlexCounter,
                                                 InstrumentGeneration = (hipcModel.GetVersionInformation(configuration).Generation ?? new Version(1, 0)).ToString(2)
                                             };

                    detectedInstrumentSelection.Assign(side, selectedInstrument);
                }

                // The copy is taken before SelectInstruments changes the session, so derived
                // handlers can restore configuration from the earlier state.
                sessionSettingsBeforeUpdate = session.Copy();
                InstrumentSelectionEngine.SelectInstruments(session, detectedInstrumentSelection, out SessionChanges selectionChanges);
                // Replaces the empty result with one carrying the UI events for the reported
                // changes.
                updateResult = this.ProcessSessionChanges(selectionChanges, session);
            }
            else
            {
                // Without a rebuild the result stays empty apart from this snapshot.
                sessionSettingsBeforeUpdate = session.Copy();
            }       

            updateResult.SessionDataBeforeUpdatingSelection = sessionSettingsBeforeUpdate;
            return updateResult;
        }

        /// <summary>
        /// True when any side's connect conflicts include ReleasePackageVersionMismatch; sides with
        /// a null conflict list are skipped.
        /// </summary>
        private bool HasReleasePackageVersionMismatch(MediumConnectionSession mediumConnectionSession)
        {
            return mediumConnectionSession.ConnectionState
                .AsEnumerable()
                .Where(instrumentConnectionStatePerSide => instrumentConnectionStatePerSide.ConnectConflicts != null)
                .SelectMany(instrumentConnectionStatePerSide => instrumentConnectionStatePerSide.ConnectConflicts)
                .ToArray()
                .Any(conflict => conflict == ConnectConflictType.ReleasePackageVersionMismatch);
        }

        private ConflictExecutionResultWithSessionData ProcessSessionChanges(SessionChanges sessionChanges, SessionData session)
        {
            var uiEvents = new ConflictExecutionResultWithSessionData();
            this.ProcessSessionChanges(sessionChanges, session, uiEvents);

            return uiEvents;
        }

        /// <summary>
        /// Appends post events rather than raising them now; each lambda reads session fields such
        /// as SessionId and HasSSD only when the event is finally run.
        /// </summary>
        protected void ProcessSessionChanges(SessionChanges sessionChanges, SessionData session, ConflictExecutionResultWithSessionData uiEvents)
        {
            if (sessionChanges.AutoFitDataRemoved)
            {
                uiEvents.AddPostEvent(() => this.UiCallbacks.RaiseAutoFitDataRemoved(session.SessionId));
            }

            if (sessionChanges.InSituAudiogramRemoved?.Any() == true)
            {
                // One event is added per side whose in-situ audiogram was removed; each lambda
                // captures its own loop side.
                foreach (var side in sessionChanges.InSituAudiogramRemoved)
                {
                    uiEvents.AddPostEvent(() => this.UiCallbacks.RaiseInSituAudiogramRemoved(session.SessionId, side));
                }
            }

            if (sessionChanges.ProgramChanged)
            {
                uiEvents.AddPostEvent(() => this.UiCallbacks.RaiseProgramManagerStateChanged(session.SessionId));
            }

            if (sessionChanges.SingleSidedDeafnessChanged)
            {
                uiEvents.AddPostEvent(() => this.UiCallbacks.RaiseSSDChanged(session.SessionId, session.ClientData.ClinicalPatient.HasSSD));
            }

            // The event lists only the sides whose flag is true; e.g. left changed and right
            // unchanged passes just the left side.
            if (sessionChanges.SelectionChanged.Any(x => x))
            {
                uiEvents.AddPostEvent(() => this.UiCallbacks.RaiseSelectionChanged(session.SessionId, sessionChanges.SelectionChanged.SidesWhere(changed => changed).ToArray()));
            }
        }

        /// <summary>
        /// Throws InvalidOperationException when no connect session exists for the session id, so
        /// one must be registered first; returns true only for the Upgrade scenario.
        /// </summary>
        protected bool IsConnectAfterUpgradeScenario(SessionData session)
        {
            ConnectSession connectSession;
            if (!this.connectSessionSupport.TryGetConnectSession(session.SessionId, out connectSession))
            {
                throw new InvalidOperationException("ConnectSession not found. ConnectSession is mandatory in order to handle copying session setting properly depending on context from which the handler has been invoked (typical select settings or seamless reconnection after a successful update)");
            }

            return connectSession.ConnectScenario == ConnectScenario.Upgrade;
        }
    }
}
