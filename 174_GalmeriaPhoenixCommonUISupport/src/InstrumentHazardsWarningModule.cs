/*
 * Decides when to request the high-power, child-safety and earmould hazard notifications for the
 * instruments selected in the current fitting session. It keeps a per-side copy of the last
 * instruments it checked, plus the client age and CROS state, and on each check compares them with
 * a fresh selection snapshot. The sides that differ are the ones passed to the validator, which
 * decides each warning before the notification provider is asked to show it. Session-loaded,
 * session-closed, child-safety and warnings-checked events replace or clear that cached state, and
 * two commands let another component hold back child-safety rechecks and release them later.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.CommonUI.Support.Selection.Notifications;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.ClientManager;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.BusinessLogic.SessionManager;
using Galmeria.Phoenix.Composition;
using System.Linq;
using System;

namespace Galmeria.Phoenix.CommonUI.Support
{
    /// <summary>
    /// Exported as a singleton, so every importer shares one instance and one copy of the cached
    /// instruments, age and flags.
    /// </summary>
    [Export(typeof(IInstrumentHazardsWarningProcessor), typeof(IPhoenixModule), IsSingleton = true)]
    public class InstrumentHazardsWarningModule : global::Galmeria.Phoenix.CommonUI.Module, IInstrumentHazardsWarningProcessor, ILoggable
    {
        private readonly Lazy<IInstrumentSelectionSupport> instrumentSelectionSupport;
        private readonly Lazy<IInstrumentSelectionManager> instrumentSelectionManager;
        private readonly Lazy<IFittingSupport> fittingSupport;
        private readonly Lazy<IClinicalDataManager> clinicalDataManager;
        private readonly Lazy<IInstrumentHazardsWarningNotificationProvider> instrumentHazardsWarningNotificationProvider;
        private readonly Lazy<IInstrumentHazardsWarningValidator> instrumentHazardsWarningValidator;
        private readonly Lazy<ICROSSupport> crosSupport;
        private readonly Lazy<ILogging<InstrumentHazardsWarningModule>> logging;
        
        /// <summary>
        /// Per-side copy of the instruments last checked; comparing a new snapshot against it
        /// decides which sides count as updated.
        /// </summary>
        private Sideable<InstrumentKey> cachedInstruments;
        /// <summary>
        /// Set once the CROS combination has been validated for the cached selection, so the CROS
        /// check is requested only once until the selection, session or cache changes.
        /// </summary>
        private bool crosValidatedForCachedInstruments;
        private bool switchedToHybridSession;
        /// <summary>
        /// Age in months seen at the last check; a difference from the current age makes the next
        /// check reset the cache.
        /// </summary>
        private int? cachedAgeInMonths;
        /// <summary>
        /// While true, child-safety events are only recorded in isChildSafetyEventPending instead
        /// of triggering a check.
        /// </summary>
        private bool isControlledExternally;
        private bool isChildSafetyEventPending;

        public ILogging Logging
        {
            // Null when the optional logger was not supplied.
            get { return logging?.Value; }
        }

        [ImportingConstructor]
        public InstrumentHazardsWarningModule(
            Lazy<IInstrumentSelectionSupport> instrumentSelectionSupport,
            Lazy<IInstrumentSelectionManager> instrumentSelectionManager,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<IClinicalDataManager> clinicalDataManager,
            Lazy<IInstrumentHazardsWarningNotificationProvider> instrumentHazardsWarningNotificationProvider,
            Lazy<IInstrumentHazardsWarningValidator> instrumentHazardsWarningValidator,
            Lazy<ICROSSupport> crosSupport,
            IModuleSupport moduleSupport,
            [Instance(IsOptional = true)] Lazy<ILogging<InstrumentHazardsWarningModule>> logging = null) : base(moduleSupport)
        {
            this.logging = logging;
            this.fittingSupport = fittingSupport;
            this.instrumentSelectionSupport = instrumentSelectionSupport;
            this.instrumentSelectionManager = instrumentSelectionManager;
            this.clinicalDataManager = clinicalDataManager;
            this.instrumentHazardsWarningNotificationProvider = instrumentHazardsWarningNotificationProvider;
            this.instrumentHazardsWarningValidator = instrumentHazardsWarningValidator;
            this.logging = logging;
            this.crosSupport = crosSupport;
        }
        
        public override void Initialize()
        {
            cachedInstruments = new Sideable<InstrumentKey>();
            crosValidatedForCachedInstruments = false;
            // -1 differs from any age a check reads, including null, so the first check resets the
            // cache unless a session-load or warnings-checked event has already stored an age.
            cachedAgeInMonths = -1;
            // Handlers run on the publishing thread, and the cached fields are read and written
            // without locking.
            SubscribeToEvent<SessionDataLoadedEvent>(OnSessionDataLoaded, EventThread.PublisherThread);
            SubscribeToEvent<SessionClosedEvent>(OnSessionClosed, EventThread.PublisherThread);
            SubscribeToEvent<ChildSafetyApplicableEvent>(OnChildSafetyApplicableEvent, EventThread.PublisherThread);
            SubscribeToEvent<NotifyWarningsHaveBeenCheckedEvent>(OnWarningsHaveBeenShown, EventThread.PublisherThread);
            
            // Registered under an Id so other code can start a check by command; canExecute always
            // allows it.
            PhoenixCommand command = new PhoenixCommand(
                action: _ => ShowInstrumentHazardsWarningsIfNeeded(),
                canExecute: _ => true) { Id = "ShowInstrumentHazardsWarningsIfNeeded" };
            RegisterCommand(command);
            
            ConfigureExternalControl();
        }

        public void ShowInstrumentHazardsWarningsIfNeeded()
        {
            PublishEvent(new InstrumentHazardWarningsValidityCheckRequestedEvent());
            bool isChildSafetyApplicable = clinicalDataManager.Value.IsChildSafetyApplicable(fittingSupport.Value.SessionId);
            Sideable<InstrumentKey> currentInstrumentKeys = instrumentSelectionManager.Value.GetInstrumentSelectionSnapshot(fittingSupport.Value.SessionId);

            // if age has changed, refresh cached instruments and revalidate force showing the warnings
            int? age = clinicalDataManager.Value.GetClientAgeInMonths(fittingSupport.Value.SessionId);
            // True when the current age equals the cached age; when they differ, the cache is
            // reset before the comparison below.
            bool isAgeChanged = (cachedAgeInMonths == age);
            cachedAgeInMonths = age;
            if (!isAgeChanged)
            {
                ResetCache(fittingSupport.Value.SessionId);
            }

            // Always run, even right after a reset, so the cache holds the current snapshot; with
            // an emptied cache each side is compared against a null entry.
            StrictSide[] instrumentUpdatedSides = UpdateInstrumentCache(currentInstrumentKeys);

            // Quiet path: same age and no side updated, or a pending hybrid-session switch. Only
            // the single-instrument CROS case can still raise a warning here, and the switch flag
            // is consumed once.
            if (isAgeChanged && (instrumentUpdatedSides.Length == 0 || switchedToHybridSession))
            {
                if (switchedToHybridSession)
                {
                    switchedToHybridSession = false;
                }

                // With exactly one entry and CROS reception on, a child-safety check runs once per
                // cached selection; with CROS off, the flag is cleared so a later CROS selection
                // is validated again.
                if (currentInstrumentKeys.AsEnumerable().Count() == 1)
                {
                    if (crosSupport.Value.GetCROSReception(fittingSupport.Value.SessionId))
                    {
                        if (!crosValidatedForCachedInstruments)
                        {
                            this.Log().Info("InstrumentHazardsWarningModule: Some warnings are supposed to be shown");
                            ShowChildSafetyWarningIfNeeded(currentInstrumentKeys.AsEnumerable().ToArray(), isChildSafetyApplicable, true);
                        }
                    }
                    else
                    {
                        crosValidatedForCachedInstruments = false;
                    }
                }
                this.Log().Info("InstrumentHazardsWarningModule: No warnings needed");
                return;
            }
            
            this.Log().Info("InstrumentHazardsWarningModule: Some warnings are supposed to be shown");
                
            // Only updated sides are validated. For example, if only the left serial number
            // changed, just the left key is passed; after an age change with no side updated, the
            // array is empty.
            InstrumentKey[] updatedInstruments = instrumentUpdatedSides.Select(s => currentInstrumentKeys.Value(s)).ToArray();

            ShowHighPowerWarningIfNeeded(updatedInstruments, isChildSafetyApplicable);
            ShowChildSafetyWarningIfNeeded(updatedInstruments, isChildSafetyApplicable);
            ShowEarmouldWarningIfNeeded(updatedInstruments, isChildSafetyApplicable);
        }

        private void ShowHighPowerWarningIfNeeded(InstrumentKey[] sides, bool childSafetyApplicable)
        {
            HighPowerHazardWarning highPowerHazardWarning =
                instrumentHazardsWarningValidator.Value.HighPowerHazardWarning(sides, childSafetyApplicable);

            if (highPowerHazardWarning != HighPowerHazardWarning.None)
            {
                this.Log().Info($"{nameof(InstrumentHazardsWarningModule)}: HighPower instruments detected - Notification requested. Warning type {highPowerHazardWarning}");
                // Only the Age0Bilateral result asks the provider for the bilateral variant; any
                // other non-None result passes false.
                bool age0BilateralFitting = highPowerHazardWarning == HighPowerHazardWarning.Age0Bilateral;
                instrumentHazardsWarningNotificationProvider.Value.RequestHighPowerNotification(age0BilateralFitting);
            }
        }

        private void ShowChildSafetyWarningIfNeeded(InstrumentKey[] sides, bool childSafetyApplicable, bool? crosReception = null)
        {
            // A caller-supplied crosReception skips a second query; validation is required only if
            // CROS reception is on and has not yet been validated for the cached instruments.
            bool isCrosValidationRequired = (crosReception ?? crosSupport.Value.GetCROSReception(fittingSupport.Value.SessionId)) && !crosValidatedForCachedInstruments;
            if (isCrosValidationRequired)
            {
                // Set before the validator call, so a later check does not request CROS validation
                // again until an update, load or reset clears it.
                crosValidatedForCachedInstruments = true;
                this.Log().Info($"{nameof(InstrumentHazardsWarningModule)}: new CROS selection has been detected.");
            }

            if (instrumentHazardsWarningValidator.Value.IsChildSafetyHazard(sides, childSafetyApplicable, isCrosValidationRequired))
            {
                this.Log().Info($"{nameof(InstrumentHazardsWarningModule)}: ChildSafety instruments detected - Notification requested.");
                instrumentHazardsWarningNotificationProvider.Value.RequestChildSafetyNotification();
            }
        }

        private void ShowEarmouldWarningIfNeeded(InstrumentKey[] sides, bool childSafetyApplicable)
        {
            if (instrumentHazardsWarningValidator.Value.IsEarmouldHazard(sides, childSafetyApplicable))
            {
                this.Log().Info($"{nameof(InstrumentHazardsWarningModule)}: Earmould instruments detected - Notification requested.");
                instrumentHazardsWarningNotificationProvider.Value.RequestEarmouldNotification();
            }
        }

        private void OnSessionDataLoaded(SessionDataLoadedEvent obj)
        {
            using (this.Log().CreatePerformanceSensor("EventHandler", $"{nameof(SessionDataLoadedEvent)}+{nameof(InstrumentHazardsWarningModule)}"))
            {
                // Ignores failed loads and loads for other sessions, leaving the cache as it was.
                if (obj.LoadResult == ValidationResult.Success && obj.FittingSessionId == fittingSupport.Value.SessionId)
                {
                    Sideable<InstrumentKey> currentInstruments = instrumentSelectionManager.Value.GetInstrumentSelectionSnapshot(fittingSupport.Value.SessionId);
                    foreach (StrictSide side in Enums.Space<StrictSide>())
                    {
                        // Clones are stored so later changes to the snapshot objects cannot alter
                        // the cached comparison base.
                        cachedInstruments.Assign(side, currentInstruments.Value(side)?.Clone());
                    }

                    crosValidatedForCachedInstruments = false;

                    StrictSide[] sides = cachedInstruments.StrictSides().ToArray();
                    // A session loaded with a single CROS side counts as already validated, so no
                    // CROS warning is raised just for opening it.
                    if (sides.Count() == 1 && crosSupport.Value.GetCROSReception(fittingSupport.Value.SessionId, sides.First()))
                    {
                        crosValidatedForCachedInstruments = true;
                    }

                    // Storing the loaded age means the first check after loading takes the
                    // same-age path and only warns for real changes.
                    cachedAgeInMonths = clinicalDataManager.Value.GetClientAgeInMonths(fittingSupport.Value.SessionId);
                }
            }
        }

        private void OnSessionClosed(SessionClosedEvent e)
        {
            ResetCache(e.FittingSessionId);
        }

        private void OnChildSafetyApplicableEvent(ChildSafetyApplicableEvent e)
        {
            this.Log().Info($"{nameof(InstrumentHazardsWarningModule)}: {nameof(ChildSafetyApplicableEvent)} caught, showing warnings if needed");
            
            if (isControlledExternally)
            {
                isChildSafetyEventPending = true;
                return;
            }
            
            ResetCache(e.FittingSessionId);
            ShowInstrumentHazardsWarningsIfNeeded();
        }

        private void ResetCache(string sessionId)
        {
            // Requests for any session other than the current one leave the cache untouched.
            if (sessionId != fittingSupport.Value.SessionId)
            {
                return;
            }
            
            cachedInstruments = new Sideable<InstrumentKey>();
            crosValidatedForCachedInstruments = false;
            int? age = clinicalDataManager.Value.GetClientAgeInMonths(fittingSupport.Value.SessionId);
            cachedAgeInMonths = age;
            switchedToHybridSession = false;
        }
        
        private void OnWarningsHaveBeenShown(NotifyWarningsHaveBeenCheckedEvent e)
        {
            // Adopts the instruments, hybrid-switch flag and age reported by the event as the new
            // comparison base; the instruments are not cloned here.
            cachedInstruments = e.CurrentInstruments;
            crosValidatedForCachedInstruments = false;
            switchedToHybridSession = e.SwitchedToHybridSession;
            cachedAgeInMonths = e.AgeInMonths;
        }

        private bool IsInstrumentUpdated(InstrumentKey newInstrumentKey, InstrumentKey oldInstrumentKey)
        {
            // Any of three differences marks a side updated: the selection cannot be kept, the
            // fitting level differs, or the serial number differs. The null-conditionals let
            // either key be null.
            if (!InstrumentKeyComparator.CanKeepCurrentSelection(newInstrumentKey, oldInstrumentKey, instrumentSelectionSupport.Value))
            {
                return true;
            }
            if (newInstrumentKey?.InstrumentId.FittingLevel() != oldInstrumentKey?.InstrumentId.FittingLevel())
            {
                return true;
            }
            if (newInstrumentKey?.SerialNumber != oldInstrumentKey?.SerialNumber)
            {
                return true;
            }
            return false;
        }
        
        private StrictSide[] UpdateInstrumentCache(Sideable<InstrumentKey> newInstrumentKey)
        {
            var instrumentUpdatedSides = new System.Collections.Generic.List<StrictSide>();

            // Each side is compared before its cache entry is overwritten; the sides follow
            // Enum.GetValues order.
            foreach (StrictSide side in Enums.Space<StrictSide>())
            {
                if (IsInstrumentUpdated(newInstrumentKey.Value(side), cachedInstruments.Value(side)))
                {
                    instrumentUpdatedSides.Add(side);
                }
                cachedInstruments.Assign(side, newInstrumentKey.Value(side)?.Clone());
            }
            
            // For example, if both sides changed the log reads "Left and Right got updated." (the
            // names come from the StrictSide values); with none, the list part is empty.
            this.Log().Info($"{nameof(InstrumentHazardsWarningModule)}: {string.Join(" and ", instrumentUpdatedSides)} got updated.");
            if (instrumentUpdatedSides.Any())
            {
                crosValidatedForCachedInstruments = false; // if either side got updated, the CROS combination warning should be shown again
            }
            
            return instrumentUpdatedSides.ToArray();
        }

        private void ConfigureExternalControl()
        {
            // While control is taken, child-safety events are deferred rather than dropped.
            RegisterCommand(new PhoenixCommand(
                action: _ => isControlledExternally = true,
                canExecute: _ => true) { Id = "InstrumentHazardsWarnings.TakeControl" });

            RegisterCommand(new PhoenixCommand(
                action: _ =>
                {
                    // A deferred child-safety event is replayed as a cache reset for the current
                    // session followed by a full check; otherwise handing back control triggers
                    // nothing.
                    if (isChildSafetyEventPending)
                    {
                        ResetCache(fittingSupport.Value.SessionId);
                        ShowInstrumentHazardsWarningsIfNeeded();
                    }

                    // Both flags are cleared after the replayed check, so events arriving during
                    // it are still deferred.
                    isChildSafetyEventPending = false;
                    isControlledExternally = false;
                },
                canExecute: _ => true) { Id = "InstrumentHazardsWarnings.ShowIfNeededAndGiveBackControl" });
        }
    }
}
