/*
 * Turns the instrument selection stored in a session into caller-facing instrument keys and
 * applies new selections back to the session. SelectInstruments runs the fixed sequence: fill in
 * missing generation data, map keys to the engine's SelectedInstrument form, let the selection
 * engine change the session, disconnect the sides it names, then raise events through the event
 * broker. The compatibility and release-package checks map both inputs to a reduced
 * SelectedInstrument and hand them to the selection engine. The methods take SessionData from a
 * caller that has already resolved the session, and they never open or commit the session
 * themselves.
 */
using Syrora.MpConfig;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
// using Syrora.AudiologyService.Contracts;
using System.Diagnostics.CodeAnalysis;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.DetectConnectEngine;
using Galmeria.Phoenix.BusinessLogic.EventBroker;
// using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManagerInterface;
using Galmeria.Phoenix.BusinessLogic.SelectionEngine;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Level = Galmeria.Phoenix.ApplicationService.LoggingService.Level;
using ClinicalPatient = Galmeria.Phoenix.BusinessLogic.ClinicalPatient;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager
{
    /// <summary>
    /// Exported as a singleton under its concrete type, so every consumer of the composition
    /// container shares one instance and the injected dependencies below.
    /// </summary>
    [Galmeria.Phoenix.Composition.Export(new Type[] { typeof(InstrumentSelectionManager) }, IsSingleton = true)]
    public class InstrumentSelectionManager : ILoggable
    {
        private const string LoggerName = "Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager.InstrumentSelectionManager";

        // Used only in SelectInstruments, to open a write transaction on the session's connection
        // so sides can be disconnected.
        private readonly IMediumConnectionStorage mediumConnectionStorage;
        private readonly IQueryConstantsModel constantsModel;
        private readonly IInstrumentSelectionEngine instrumentSelectionEngine;
        private readonly IConnectEngineWrapper connectionEngine;
        // Event broker that receives every notification this class raises, each keyed by the
        // session id.
        private readonly IFittingEngineEventBroker callback;
        private readonly IQueryHipcModel queryHipcModel;
        // Separate from instrumentSelectionEngine above; it is used only for copying an instrument
        // configuration between sessions.
        private readonly ISelectionEngine selectionEngine;

        /// <summary>
        /// This property is used by the Composition Framework to inject the Logger
        /// </summary>
        public ILogging Logging { get; private set; }

        // The logger is optional and stays null when the container has none to inject.
        [Galmeria.Phoenix.Composition.ImportingConstructor]
        public InstrumentSelectionManager(IMediumConnectionStorage mediumConnectionStorage, IQueryConstantsModel constantsModel, IInstrumentSelectionEngine instrumentSelectionEngine, IConnectEngineWrapper connectionEngine, IFittingEngineEventBroker callback, IQueryHipcModel queryHipcModel, ISelectionEngine selectionEngine, [Galmeria.Phoenix.Composition.Instance(IsOptional = true)]ILogging<InstrumentSelectionManager> logging = null)
        {
            this.mediumConnectionStorage = mediumConnectionStorage;
            this.constantsModel = constantsModel;
            this.instrumentSelectionEngine = instrumentSelectionEngine;
            this.connectionEngine = connectionEngine;
            this.callback = callback;
            this.queryHipcModel = queryHipcModel;
            this.selectionEngine = selectionEngine;
            Logging = logging;
        }

        // Builds a fresh InstrumentKey per side from the stored selection data, so the session's
        // own selection objects are not handed to the caller.
        public Sideable<InstrumentKey> GetInstrumentSelection(SessionData sessionData)
        {
            Sideable<InstrumentKey> result = new Sideable<InstrumentKey>();

            

            // A session with no selection object at all is logged as an error, but the caller
            // still gets an empty result instead of an exception.
            if (sessionData.InstrumentSelection == null)
            {
                Log(Level.Error, "SessionDate state in invalid for session '" + sessionData.SessionId + "'. 'sessionData.InstrumentSelection == null'");
                return result;
            }
            if (sessionData.InstrumentSelection.Left == null && sessionData.InstrumentSelection.Right == null)
            {
                // Empty selection, return empty sideable
                return result;
            }
            // A side whose selection or InstrumentKey is null is left unassigned, so a left-only
            // fitting yields a result with only Left set.
            foreach (StrictSide side in StrictSides.Both)
            {
                InstrumentSelectionData selectionForSide = sessionData.InstrumentSelection.Value(side);

                if (selectionForSide?.InstrumentKey != null)
                {
                    // Getting serialNumber and RFID and Model from the helper - no calls to Measurement Sequences
                    var productModel = selectionForSide.InstrumentKey.ProductModel();

                    // The family name comes from the stored key's product model, and the battery
                    // life is read from the constants model rather than from the stored data.
                    InstrumentKey instrumentKeyFilledOut = new InstrumentKey
                    {
                        Family = new FamilyKey { Name = productModel },
                        SerialNumber = selectionForSide.SerialNumber,
                        BatteryLifeTime = GetBatteryLifeTime(selectionForSide),
                        FirmwareVersion = selectionForSide.FirmwareVersion,
                        PrimaryAppVersion = selectionForSide.PrimaryAppVersion,
                        MaintenanceAppVersion = selectionForSide.MaintenanceAppVersion,
                        SoftwareRevision = selectionForSide.SoftwareRevision,
                        SupportsWirelessUpgrade = selectionForSide.SupportsWirelessUpgrade,
                        BrandedProductModelVersion = selectionForSide.BrandedProductModelVersion,
                        InstrumentId = selectionForSide.InstrumentKey.Copy(),
                        IsDemoFlexInstrument = selectionForSide.IsDemoFlexInstrument,
                        DemoFlexPossibleInternalModels = (uint[])selectionForSide.DemoFlexPossibleInternalModels?.Clone(),
                        DemoFlexCounter = selectionForSide.DemoFlexCounter,
                        SmartSpeakerModuleData = selectionForSide.SmartSpeakerModuleData,
                        InstrumentGeneration = selectionForSide.InstrumentGeneration,
                        BrandedStyleName = selectionForSide.BrandedInstrumentStyleName,

                    };

                    result.Assign(side, instrumentKeyFilledOut);
                }
            }
            return result;
        }

        // initialSelection may be null; it is then passed on to the engine as null.
        public void SelectInstruments(SessionData sessionData, Sideable<InstrumentKey> newSelection, Sideable<InstrumentKey> initialSelection, string requestId = null)
        {
            string sessionId = sessionData.SessionId;

            // Runs before the mapping below because it writes InstrumentGeneration onto the
            // caller's InstrumentKey objects, which the mapping then copies.
            UpdateWithGenerationInformation(newSelection);

            var internalNewSelection = newSelection.Select(key =>
                new SelectedInstrument
                {
                    InstrumentId = key.InstrumentId,
                    SerialNumber = key.SerialNumber,
                    FirmwareVersion = key.FirmwareVersion,
                    PrimaryAppVersion = key.PrimaryAppVersion,
                    MaintenanceAppVersion = key.MaintenanceAppVersion,
                    SoftwareRevision = key.SoftwareRevision,
                    SupportsWirelessUpgrade = key.SupportsWirelessUpgrade,
                    IsInstrumentInFirmwareUpdateProcess = key.IsInstrumentInFirmwareUpdateProcess,
                    BrandedProductModelVersion = key.BrandedProductModelVersion,
                    IsDemoFlexInstrument = key.IsDemoFlexInstrument,
                    DemoFlexPossibleInternalModels = key.DemoFlexPossibleInternalModels,
                    SmartSpeakerModuleData = key.SmartSpeakerModuleData,
                    InstrumentGeneration = key.InstrumentGeneration,
                    BrandedStyleName= key.BrandedStyleName
                }
                );

            var internalInitialSelection = initialSelection?.Select(key =>
                new SelectedInstrument
                {
                    InstrumentId = key.InstrumentId,
                    SerialNumber = key.SerialNumber,
                    FirmwareVersion = key.FirmwareVersion,
                    PrimaryAppVersion = key.PrimaryAppVersion,
                    MaintenanceAppVersion = key.MaintenanceAppVersion,
                    SoftwareRevision = key.SoftwareRevision,
                    SupportsWirelessUpgrade = key.SupportsWirelessUpgrade,
                    IsInstrumentInFirmwareUpdateProcess = key.IsInstrumentInFirmwareUpdateProcess,
                    BrandedProductModelVersion = key.BrandedProductModelVersion,
                    IsDemoFlexInstrument = key.IsDemoFlexInstrument,
                    DemoFlexPossibleInternalModels = key.DemoFlexPossibleInternalModels,
                    SmartSpeakerModuleData = key.SmartSpeakerModuleData,
                    InstrumentGeneration = key.InstrumentGeneration,
                    BrandedStyleName = key.BrandedStyleName
                }
                );

            // The engine changes sessionData in place and reports what changed through
            // sessionChanges, which drives the disconnect and every event below.
            instrumentSelectionEngine.SelectInstruments(sessionData, internalNewSelection, internalInitialSelection, out var sessionChanges);

            // When no writable connection is found for the session, no disconnect happens and the
            // method goes straight on to the saved flag and events.
            if (mediumConnectionStorage.TryFindMediumConnectionForWrite(sessionId, out var transaction))
            {
                using (transaction)
                {
                    // A null SidesToDisconnect becomes an empty array, so the disconnect call
                    // always gets a valid argument.
                    var connectionEngineTask = connectionEngine.DisconnectInstruments(transaction.Session, sessionChanges.SidesToDisconnect?.ToArray() ?? Array.Empty<StrictSide>(), false);
                    // Blocks until the disconnect finishes so Commit only runs after it; an
                    // exception from the task surfaces here and Commit is skipped.
                    connectionEngineTask.Wait();
                    transaction.Commit();
                }
            }

            // This can only clear IsSaved, never set it: a saved session stays saved only when the
            // engine reports no modification.
            sessionData.IsSaved = sessionData.IsSaved && !sessionChanges.SessionModified;

            if (sessionChanges.AutoFitDataRemoved)
            {
                callback.AutoFitResultsRemoved(sessionId);
            }

            // One InSituAudiogramRemoved event is raised for each side listed, for example two
            // events when both sides lost their audiogram.
            if (sessionChanges.InSituAudiogramRemoved?.Any() == true)
            {
                foreach (StrictSide side in sessionChanges.InSituAudiogramRemoved)
                {
                    callback.InSituAudiogramRemoved(sessionId, side);
                }
            }
            if (sessionChanges.ProgramChanged)
            {
                callback.ProgramManagerStateChanged(sessionId, null);
            }
            if (sessionChanges.SingleSidedDeafnessChanged)
            {
                // Reports the patient's current HasSSD value, which is read after the engine has
                // updated the session.
                callback.SSDChanged(sessionId, sessionData.ClientData.ClinicalPatient.HasSSD);
            }
            // Listeners receive only the sides whose changed flag is true; otherwise the request
            // is reported as failed, with the same requestId in both cases.
            if (sessionChanges.SelectionChanged.Any())
            {
                callback.SelectionChanged(sessionId, sessionChanges.SelectionChanged.SidesWhere(selectionChanged => selectionChanged).ToArray(), requestId);
            }
            else
            {
                callback.SelectionChangeFailed(sessionId, requestId);
            }
        }

        // Fills in InstrumentGeneration only where it is empty, leaving keys without an
        // InstrumentId untouched.
        private void UpdateWithGenerationInformation(Sideable<InstrumentKey> newSelection)
        {
            foreach (var instrumentKey in newSelection.AsEnumerable().Where(x => x.InstrumentId != null))
            {
                try
                {
                    // HACK No idea why the models generation information is not correct in the InstrumentId. 
                    // When upgrading we did not have the generation information. This is a temp hack based on serial number. 
                    // Real fix => Do not upgrade an undefined instrument, where we did not use the correct generation information - EAR-3671
                    // Maybe there are other places where we should update with generation information - just adding one place for now
                    if (string.IsNullOrEmpty(instrumentKey.InstrumentGeneration))
                    {
                        // The generation is looked up from the hearing device configuration
                        // derived from the key's InstrumentId.
                        var hipcModelInformation = queryHipcModel.GetVersionInformation(instrumentKey.InstrumentId.ToHearingDeviceConfiguration());
                        // Falls back to version 1.0 when the model gives no information or no
                        // generation; ToString(2) keeps major and minor only, so 3.2.1 becomes
                        // "3.2" and the fallback becomes "1.0".
                        instrumentKey.InstrumentGeneration = (hipcModelInformation?.Generation ?? new Version(1, 0)).ToString(2);
                    }
                }
                catch (Exception e)
                {
                    // Any failure in the lookup is logged and the key gets the same "1.0" default,
                    // so a selection never continues with an empty generation.
                    this.Log().Error($"Could not retrieve the Generation from the Hipc-model {e}");
                    // we have to create a sensible default
                    instrumentKey.InstrumentGeneration = new Version(1, 0).ToString(2);
                }
            }
        }

        /// <summary>
        /// This method should only be used when it is necessary to remove the smart speaker module data during installation/upgrade of a module. 
        /// Eg.: When the module is removed/replaced
        /// </summary>
        public bool InvalidateSmartSpeakerModuleData(SessionData sessionData, StrictSide side)
        {
            // Returns true only when module data was present and replaced; the wrapper commits the
            // session only in that case.
            var selection = sessionData.InstrumentSelection.Value(side);

            if (selection?.SmartSpeakerModuleData == null)
            {
                // Nothing to do
                return false;
            }

            // Setting it to null would mean there is no smart speaker module info. When in reality it just has to be revalidated/fetched again.
            // Therefore some data needs to be preserved and hence we create another instance of the object, only with the needed preserved information.
            selection.SmartSpeakerModuleData = new SmartSpeakerModuleData
            {
                PhysicalSide = side
            };

            return true;
        }

        // Updates a side only when that side has a selection, the new value is non-null and it
        // differs from the stored name, so null entries cannot clear a name.
        public bool UpdateBrandedStyleName(SessionData sessionData,Sideable<string?> brandedStyleName)
        {
            var isModified = false;
            // Walks the sides the stored selection reports, so input for a side with no stored
            // selection is ignored.
            foreach (StrictSide side in sessionData.InstrumentSelection.StrictSides())
            {
                var selectionForSide = sessionData.InstrumentSelection.Value(side);
                var brandedStyleSide = brandedStyleName.Value(side);
                // Example: stored Left "A", Right "C" with input Left "A", Right "B" leaves Left
                // alone, sets Right to "B" and returns true.
                if (selectionForSide is { } && brandedStyleSide != null && selectionForSide.BrandedInstrumentStyleName != brandedStyleSide)
                {
                    selectionForSide.BrandedInstrumentStyleName = brandedStyleSide;
                    isModified = true;
                }
            }

            // The wrapper uses this flag to decide whether to commit the session.
            return isModified;
        }

        // Both inputs are reduced by AssignSelectedInstrument, so the engine compares only id,
        // serial number and the version fields.
        public Sideable<bool> AreSelectionsCompatible(Sideable<InstrumentKey> firstSelection, Sideable<InstrumentKey> secondSelection, bool allowDifferentRemovableSpeaker)
        {
            var internalFirstSelection = new Sideable<SelectedInstrument>();
            var internalSecondSelection = new Sideable<SelectedInstrument>();

            foreach(StrictSide side in new StrictSide[] {StrictSide.Left, StrictSide.Right})
            {
                AssignSelectedInstrument(internalFirstSelection, firstSelection, side);
                AssignSelectedInstrument(internalSecondSelection, secondSelection, side);
            }
            return instrumentSelectionEngine.AreSelectionsCompatible(internalFirstSelection, internalSecondSelection, allowDifferentRemovableSpeaker);
        }

        // Builds the same reduced per-side form as AreSelectionsCompatible and leaves the version
        // comparison to the selection engine.
        public Sideable<bool> HasHigherOrEqualReleasePackageVersion(Sideable<InstrumentKey> thisSelection, Sideable<InstrumentKey> thanSelection)
        {
            var internalThisSelection = new Sideable<SelectedInstrument>();
            var internalThanSelection = new Sideable<SelectedInstrument>();

            foreach (StrictSide side in StrictSides.Both)
            {
                AssignSelectedInstrument(internalThisSelection, thisSelection, side);
                AssignSelectedInstrument(internalThanSelection, thanSelection, side);
            }

            return instrumentSelectionEngine.HasHigherOrEqualReleasePackageVersion(internalThisSelection, internalThanSelection);
        }

        public bool HasDifferentReleasePackageVersion(Sideable<InstrumentKey> currentSelection, Sideable<InstrumentKey> newSelection)
        {
            var internalThisSelection = new Sideable<SelectedInstrument>();
            var internalThanSelection = new Sideable<SelectedInstrument>();

            foreach (StrictSide side in StrictSides.Both)
            {
                AssignSelectedInstrument(internalThisSelection, currentSelection, side);
                AssignSelectedInstrument(internalThanSelection, newSelection, side);
            }

            return instrumentSelectionEngine.HasDifferentReleasePackageVersion(internalThisSelection, internalThanSelection);
        }

        public bool UpdatedSideHasLatestReleasePackageVersion(Sideable<InstrumentKey> currentSelection, Sideable<InstrumentKey> newSelection)
        {
            var internalThisSelection = new Sideable<SelectedInstrument>();
            var internalThanSelection = new Sideable<SelectedInstrument>();

            foreach (StrictSide side in StrictSides.Both)
            {
                AssignSelectedInstrument(internalThisSelection, currentSelection, side);
                AssignSelectedInstrument(internalThanSelection, newSelection, side);
            }

            return instrumentSelectionEngine.UpdatedSideHasLatestReleasePackageVersion(internalThisSelection, internalThanSelection);
        }

        // Null sessions are logged as warnings and give false, which makes the wrapper skip both
        // the commit and the callback.
        internal bool CopyInstrumentConfiguration(SessionData sourceSession, SessionData destinationSession, StrictSide side)
        {
            if (sourceSession == null)
            {
                this.Log().Warn("Empty sourceSession, Call ignored");
                return false;
            }
            if (destinationSession == null) 
            {
                this.Log().Warn("Empty destinationSession, Call ignored");
                return false;
            }    
            // When the engine reports failure the destination's saved flag is left as it was.
            if (!this.selectionEngine.CopyInstrumentConfiguration(sourceSession, destinationSession, side, true))
            {
                return false;
            }
            // Only a successful copy marks the destination session as unsaved.
            destinationSession.IsSaved = false;
            return true;
        }

        // Kept apart from CopyInstrumentConfiguration so the wrapper can raise these events after
        // it has committed the destination session.
        internal void CopyInstrumentConfigurationCallback(string sessionId)
        {
            callback?.ProgramManagerStateChanged(sessionId, null);
            callback?.InstrumentSettingsRequerySuggested(sessionId);
        }

        // Always assigns the side in the container, using null when the input or that side is
        // missing, so both containers end up with an entry for every side the callers loop over.
        private void AssignSelectedInstrument(
            Sideable<SelectedInstrument> container,
            Sideable<InstrumentKey> selection,
            StrictSide side)
        {
            if (selection == null || selection.Value(side) == null)
            {
                container.Assign(side, null);
                return;
            }
            // Copies only the identity and version fields; flags such as demo or smart speaker
            // data are not carried into the comparison.
            container.Assign(
                side,
                new SelectedInstrument
                {
                    InstrumentId = selection.Value(side).InstrumentId,
                    SerialNumber = selection.Value(side).SerialNumber,
                    FirmwareVersion = selection.Value(side).FirmwareVersion,
                    PrimaryAppVersion = selection.Value(side).PrimaryAppVersion,
                    MaintenanceAppVersion = selection.Value(side).MaintenanceAppVersion,
                    SoftwareRevision = selection.Value(side).SoftwareRevision
                });
        }

        // Returns 0 when the fitting level is null or empty, which includes a null selectionSide
        // because the ?. chain then yields null.
        private int GetBatteryLifeTime(InstrumentSelectionData selectionSide)
        {
            var fittingLevel = selectionSide?.InstrumentKey.FittingLevel();

            // Safe guard because it may not be set in all the tests - should not happen in reality

            if (string.IsNullOrEmpty(fittingLevel))
            {
                Log(Level.Warn, $"GetBatteryLifeTime: undefined fitting level. return 0");
                return 0;
            }

            // Looks up the battery life constant for this instrument's hearing device
            // configuration from the constants model.
            return constantsModel.GetConstant<int>("CACP.BatteryLifeTime", selectionSide.InstrumentKey.ToHearingDeviceConfiguration());
        }
        // Writes through the fixed LoggerName so these entries appear under the full class name.
        private void Log(Level level, string message)
        {
            this.Log().LogMessage(LoggerName, level, message);
        }
    }
}
