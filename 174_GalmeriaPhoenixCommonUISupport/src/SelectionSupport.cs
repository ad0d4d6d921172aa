/*
 * Holds a cached left/right view of the current fitting session's instrument selection. Event
 * handlers only mark the cache dirty, and the Instruments getter rebuilds it under a lock from the
 * selection manager's snapshot on the next read. Until the user flow is ready, the getter returns
 * a shared empty instance and most event subscriptions are deferred. SelectInstruments blocks view
 * interaction and tags each request with a fresh id, and the selection-changed or selection-failed
 * event carrying that id unblocks it. The class also keeps the instruments' BLE device name in
 * line with the client's first name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.BusinessLogic.Office;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;

using static Galmeria.Phoenix.ApplicationService.LoggingService.LoggingExtension;
using Galmeria.Phoenix.ApplicationService.LoggingService;


namespace Galmeria.Phoenix.CommonUI.Support
{
   [Export(typeof(ISelectionSupport), IsSingleton = true)]
   public sealed class SelectionSupport : ISelectionSupport, ILoggable
   {
      #region Private const and read-only fields

      private const string LoggerName = "Galmeria.Phoenix.CommonUI.Support.SelectionSupport";
      /// <summary>
      /// This is the condition catalog key read by IsSaving. When no condition is registered under
      /// it, IsSaving is false.
      /// </summary>
      internal const string IsSaveInProgressConditionId = "IsSaveInProgress";

      /// <summary>
      /// Instruments returns this before the user flow is ready. This class never assigns its
      /// sides, so callers see no instrument on either side.
      /// </summary>
      private readonly ObservableSideable<InstrumentKey> emptyInstruments = new ObservableSideable<InstrumentKey>();
      private readonly Lazy<IInstrumentSelectionManager> instrumentSelectionManager;
      private readonly Lazy<IInstrumentSelectionSupport> instrumentSelectionSupport;
      private readonly Lazy<IOfficeClientManager> officeClientManager;
      private readonly Lazy<IConnectivityDeviceManager> connectivityDeviceManager;
      private readonly Lazy<IEventAggregator> eventAggregator;
      private readonly Lazy<IConditionCatalog> conditionCatalog;
      private readonly Lazy<IFittingSupport> fittingSupport;
      private readonly Lazy<IPreferenceManager> preferenceManager;
      private readonly Lazy<IViewInteractionController> selectionViewInteractionController;
      private readonly Lazy<IQueryFeatureTogglesConfiguration> queryFeatureTogglesConfiguration;

      private readonly Lazy<ILogging<SelectionSupport>> logging;

      #endregion

      #region Private non-readonly fields

      /// <summary>
      /// Guards creation and rebuilding of the instruments cache, and pairs each new request id
      /// with its selection request.
      /// </summary>
      private readonly object lockObj = new object();

      /// <summary>
      /// Both flags are set by event handlers without the lock and read by the Instruments getter
      /// before it takes the lock, which is why they are volatile.
      /// </summary>
      private volatile bool isFollowUpDirty;
      private volatile bool isInstrumentsCacheDirty;

      /// <summary>
      /// When false, Instruments returns the empty instance. It is set in the constructor if the
      /// application is already running, and otherwise by UserFlowReadyEvent.
      /// </summary>
      private bool userFlowReady;
      private bool isSubscribed;
      /// <summary>
      /// Holds the id of the latest selection request only. A newer request replaces it, so an
      /// older request's completion event no longer unblocks interaction.
      /// </summary>
      private string selectionChangeRequestId;

      #endregion

      #region Public auto properties

      public ILogging Logging
      {
         get { return logging?.Value; }
      }

      /// <summary>
      /// Per-side presence flags, copied from the cache only on the first rebuild after session
      /// data loads or the fitting context changes.
      /// </summary>
      public Sideable<bool> IsFollowUpFitting { get; } = new Sideable<bool>();

      #endregion

      [ImportingConstructor]
      public SelectionSupport(Lazy<IInstrumentSelectionManager> instrumentSelectionManager,
                              Lazy<IInstrumentSelectionSupport> instrumentSelectionSupport,
                              Lazy<IOfficeClientManager> officeClientManager,
                              Lazy<IConnectivityDeviceManager> connectivityDeviceManager,
                              Lazy<IEventAggregator> eventAggregator,
                              Lazy<IConditionCatalog> conditionCatalog,
                              Lazy<IFittingSupport> fittingSupport,
                              Lazy<IApplicationStatusController> applicationStatusController,
                              Lazy<IPreferenceManager> preferenceManager,
                              Lazy<IViewInteractionController> selectionViewInteractionController,
                              Lazy<IQueryFeatureTogglesConfiguration> queryFeatureTogglesConfiguration,
                              [Instance(IsOptional = true)] Lazy<ILogging<SelectionSupport>> logging = null)
      {
         this.logging = logging;
         this.instrumentSelectionManager = instrumentSelectionManager;
         this.instrumentSelectionSupport = instrumentSelectionSupport;
         this.officeClientManager = officeClientManager;
         this.connectivityDeviceManager = connectivityDeviceManager;
         this.eventAggregator = eventAggregator;
         this.conditionCatalog = conditionCatalog;
         this.fittingSupport = fittingSupport;
         this.preferenceManager = preferenceManager;
         this.selectionViewInteractionController = selectionViewInteractionController;
         this.queryFeatureTogglesConfiguration = queryFeatureTogglesConfiguration;

         // This is the only subscription made unconditionally. Every other subscription waits for
         // Subscribe.
         SubscribeToEvent<UserFlowReadyEvent>(OnUserFlowReady);

         isInstrumentsCacheDirty = true;
         instruments = null; // doesnt need a lock as its the same thread

         // If the application is already running, the ready event is not awaited. The cache is
         // marked ready and subscriptions are made at once.
         if (applicationStatusController.Value.IsRunning)
         {
            userFlowReady = true;

            Subscribe();
         }
      }

      #region InterfaceMembers

      /// <summary>
      /// Uses two double-checked steps: first it creates the cache, then it refreshes it if dirty.
      /// The same instance is kept across refreshes and its sides are overwritten in place, so
      /// holders of the returned object see later updates.
      /// </summary>
      public ObservableSideable<InstrumentKey> Instruments
      {
         get
         {
            LogTrace($"get_Instruments() START");

            if (!userFlowReady)
            {
               LogTrace($"get_Instruments() END");
               return emptyInstruments;
            }

            if (instruments == null)
            {
               lock (lockObj)
               {
                  LogTrace($"get_Instruments() LOCK 1 START");
                  if (instruments == null)
                  {
                     instruments = new ObservableSideable<InstrumentKey>();
                     // A freshly created cache has no sides yet, so it is marked dirty to be
                     // filled during this same read.
                     isInstrumentsCacheDirty = true;
                  }

                  LogTrace($"get_Instruments() LOCK 1 END");
               }
            }

            if (isInstrumentsCacheDirty)
            {
               lock (lockObj)
               {
                  LogTrace($"get_Instruments() LOCK 2 START");
                  if (isInstrumentsCacheDirty)
                  {
                     UpdateCachedValues();
                     // Runs after UpdateCachedValues so the follow-up flags reflect the fresh
                     // snapshot rather than the previous one.
                     if (isFollowUpDirty)
                     {
                        IsFollowUpFitting.Left = instruments.HasLeft;
                        IsFollowUpFitting.Right = instruments.HasRight;
                        isFollowUpDirty = false;
                     }

                     // Cleared last, so if UpdateCachedValues throws, the flag stays set and the
                     // next read retries the rebuild.
                     isInstrumentsCacheDirty = false;
                  }

                  LogTrace($"get_Instruments() LOCK 2 END");
               }
            }

            LogTrace($"get_Instruments() END");
            return instruments;
         }
      }

      /// <summary>
      /// A lazy iterator: each enumeration reads Instruments again and may trigger a rebuild. It
      /// yields Left before Right.
      /// </summary>
      public IEnumerable<StrictSide> AvailableSides
      {
         get
         {
            if (HasLeftInstrument)
            {
               yield return StrictSide.Left;
            }

            if (HasRightInstrument)
            {
               yield return StrictSide.Right;
            }
         }
      }

      /// <summary>
      /// A null version gives false. Otherwise it is true if any selected instrument's generation
      /// is at or above the given version, for example "3.1" against 3.0. An unparsable generation
      /// throws ArgumentException.
      /// </summary>
      public bool IsSelectedHiGenerationOrLater(Version compareToVersion)
      {
         if (compareToVersion == null) return false;
         return Instruments.Any(instrument => instrument.GetGeneration() >= compareToVersion);
      }

      /// <summary>
      /// The preferred default family wins. Otherwise the family comes from a fresh snapshot, not
      /// the cache: left first, then right, and null if neither side has one.
      /// </summary>
      public FamilyKey GetSelectedFamily()
      {           
         var defaultFamily = preferenceManager.Value.GetPreference<FamilyKey>(InstrumentSelectionPreferencePaths.DefaultFamilyPath);

         if (defaultFamily != null)
         {
            return defaultFamily;
         }

         var sideable = instrumentSelectionManager.Value.GetInstrumentSelectionSnapshot(fittingSupport.Value.SessionId);
         return sideable?.Left?.Family ?? sideable?.Right?.Family;
      }

      public bool HasLeftInstrument => Instruments.HasLeft;
      public bool HasRightInstrument => Instruments.HasRight;
      public bool HasAnyInstrument => Instruments.HasAny;

      /// <summary>
      /// True only when exactly one side is present. Having both sides or none gives false.
      /// </summary>
      public bool IsMonaural => (Instruments.HasLeft && !Instruments.HasRight) ||
                                (Instruments.HasRight && !Instruments.HasLeft);
      
      public bool IsBinaural => Instruments.HasBoth;

      public bool IsSaving
      {
         get
         {
            // Absence of the condition means not saving. When present, the condition function is
            // invoked with a null argument.
            return conditionCatalog.Value.TryGetCondition(IsSaveInProgressConditionId, out var conditionFunc) &&
                   conditionFunc(null);
         }
      }

      /// <summary>
      /// Checks the instruments of the system to see if a particular <see cref="StrictSide"/> has a valid instrument.
      /// </summary>
      /// <param name="side">The <see cref="StrictSide"/> to check if an instrument exists.</param>
      /// <returns><c>true</c> if an instrument exists on the specified <see cref="StrictSide"/>; otherwise <c>false</c>.</returns>
      public bool HasInstrument(StrictSide side)
      {
         return Instruments[side] != null;
      }
      
      /// <summary>
      /// Only marks the cache dirty, deferring the snapshot read to the next Instruments access.
      /// This keeps repeated calls from event handlers cheap.
      /// </summary>
      public void Refresh()
      {
         LogTrace($"Refresh() START");
         lock (lockObj)
         {
            LogTrace($"Refresh() LOCK START");
            isInstrumentsCacheDirty = true;
            LogTrace($"Refresh() LOCK END");
         }
         LogTrace($"Refresh() END");
      }

      /// <summary>
      /// Interaction is blocked before the request is issued. The cache is not refreshed here; it
      /// changes when the matching SelectionChangedEvent arrives. The lock is held during the
      /// manager call, so cache rebuilds wait until the request is issued.
      /// </summary>
      public void SelectInstruments(string fittingSessionId, Sideable<InstrumentKey> newSelection)
      {
         LogTrace($"SelectInstruments(p1, p2) START");
         lock (lockObj)
         {
            LogTrace($"SelectInstruments(p1, p2) LOCK START");
            LogInstruments("SelectInstruments", newSelection);
            selectionViewInteractionController.Value.BlockInteraction();
            this.selectionChangeRequestId = Guid.NewGuid().ToString();
            instrumentSelectionManager.Value.SelectInstruments(fittingSessionId, newSelection, selectionChangeRequestId);
            LogTrace($"SelectInstruments(p1, p2) LOCK END");
         }
         LogTrace($"SelectInstruments() END");
      }

      /// <summary>
      /// Same as the two-argument overload, with the initial selection passed through to the
      /// manager.
      /// </summary>
      public void SelectInstruments(string fittingSessionId,
                                    Sideable<InstrumentKey> newSelection, 
                                    Sideable<InstrumentKey> initialSelection)
      {
         LogTrace($"SelectInstruments(p1, p2, p3) START");
         lock (lockObj)
         {
            LogTrace($"SelectInstruments(p1, p2, p3) LOCK START");
            LogInstruments("SelectInstruments", newSelection);
            selectionViewInteractionController.Value.BlockInteraction();
            this.selectionChangeRequestId = Guid.NewGuid().ToString();
            instrumentSelectionManager.Value.SelectInstruments(
               fittingSessionId, newSelection, initialSelection, selectionChangeRequestId);
            LogTrace($"SelectInstruments(p1, p2, p3) LOCK END");
         }
         LogTrace($"SelectInstruments(p1, p2, p3) END");
      }

      public void InvalidateSmartSpeakerModuleData(string fittingSessionId, StrictSide side)
      {
         // The cache is only refreshed when the manager reports that it invalidated something.
         if (instrumentSelectionManager.Value.InvalidateSmartSpeakerModuleData(fittingSessionId, side))
         {
            Refresh();
         }
      }

      /// <summary>
      /// Arrays are compared as sets, so order and duplicates are ignored: Styles {A, B, A} equals
      /// {B, A}. Two null filters are equal, and a single null filter is not.
      /// </summary>
      public bool InstrumentFilterEquals(InstrumentFilter first, InstrumentFilter other)
      {
         if (first == null && other == null)
         {
            return true;
         }

         // Exactly one of first and other is null
         if (first == null || other == null)
         {
            return false;
         }

         return ArraysAreEqual(first.FamilyKey, other.FamilyKey) &&
                ArraysAreEqual(first.Styles, other.Styles) &&
                ArraysAreEqual(first.BatterySizes, other.BatterySizes) &&
                ArraysAreEqual(first.FittingLevels, other.FittingLevels) &&
                ArraysAreEqual(first.HardwareCapabilities, other.HardwareCapabilities) &&
                ArraysAreEqual(first.Sides, other.Sides) &&
                first.Version == other.Version;
      }

      /// <summary>
      /// Compares only family and styles, and also sides when includeSide is true. Null handling
      /// matches InstrumentFilterEquals.
      /// </summary>
      public bool InstrumentFilterForStyleEquals(InstrumentFilter first, InstrumentFilter other, bool includeSide)
      {
         if (first == null && other == null)
         {
            return true;
         }

         // Exactly one of first and other is null
         if (first == null || other == null)
         {
            return false;
         }

         return ArraysAreEqual(first.FamilyKey, other.FamilyKey) &&
                ArraysAreEqual(first.Styles, other.Styles) &&
                (!includeSide || ArraysAreEqual(first.Sides, other.Sides));
      }

      /// <summary>
      /// Copies detection data into a new key. The internal-model array is cloned, so the key does
      /// not share it with the detection result. Legacy instruments get generation "0.0", which
      /// sorts below any real generation, so IsGenerationOrLater(1) is false for them.
      /// </summary>
      public InstrumentKey ToInstrumentKey(DetectInformation detectInformation)
      {
         return new InstrumentKey
         {
            Family = new FamilyKey {Name = detectInformation.InstrumentKey.ProductModel()},
            InstrumentId = detectInformation.InstrumentKey,
            SerialNumber = detectInformation.SerialNumber,
            SoftwareRevision = detectInformation.SoftwareRevision,
            FirmwareVersion = detectInformation.FirmwareVersion,
            PrimaryAppVersion = detectInformation.PrimaryAppVersion,
            MaintenanceAppVersion = detectInformation.MaintenanceAppVersion,
            SupportsWirelessUpgrade = detectInformation.SupportsWirelessUpgrade,
            IsInstrumentInFirmwareUpdateProcess = detectInformation.IsInstrumentInFirmwareUpdateProcess,
            BrandedProductModelVersion = detectInformation.BrandedProductModelVersion,
            IsDemoFlexInstrument = detectInformation.IsDemoFlexInstrument,
            DemoFlexPossibleInternalModels = (uint[]) detectInformation.DemoFlexPossibleInternalModels?.Clone(),
            DemoFlexCounter = detectInformation.DemoFlexCounter,
            SmartSpeakerModuleData = detectInformation.SmartSpeakerModuleData,
            InstrumentGeneration =
               detectInformation.IsLegacyInstrument ? "0.0" :
                 detectInformation.InstrumentGeneration,
            BrandedStyleName = detectInformation.BrandedStyleName
         };
      }

      public double GetFittingLevelValue(HipcConfiguration instrument, string fittingLevel = null)
      {
         return instrumentSelectionSupport.Value.GetFittingLevelValue(instrument, fittingLevel);
      }

      public bool HasPowerFittingLevel(HipcConfiguration instrument)
      {
         return instrumentSelectionSupport.Value.HasPowerFittingLevel(instrument);
      }

      public bool HasSuperPowerFittingLevel(HipcConfiguration instrument)
      {
         return instrumentSelectionSupport.Value.HasSuperPowerFittingLevel(instrument);
      }

      #endregion

      #region Private Methods

      /// <summary>
      /// Called only under the lock from the Instruments getter. A null snapshot clears both sides,
      /// and only a non-null snapshot is logged.
      /// </summary>
      private void UpdateCachedValues()
      {
         var newSelection = instrumentSelectionManager.Value.GetInstrumentSelectionSnapshot(fittingSupport.Value.SessionId);
         if (newSelection == null)
         {
            instruments.Left = null;
            instruments.Right = null;
            return;
         }

         instruments.Left = newSelection.Left;
         instruments.Right = newSelection.Right;

         LogInstruments("Updating cached values", newSelection);
      }

      #region Event handlers

      /// <summary>
      /// The two checks are independent. A matching session refreshes the cache, and a matching
      /// request id unblocks interaction even if the event belongs to another session.
      /// </summary>
      private void OnSelectionChanged(SelectionChangedEvent e)
      {
         if (e.FittingSessionId == fittingSupport.Value.SessionId)
         {
            LogInfo("OnSelectionChanged() IsDirty set.");
            Refresh();
         }

         if (e.RequestId == selectionChangeRequestId)
         {
            selectionViewInteractionController.Value.UnblockInteraction();
         }
      }

      /// <summary>
      /// A failure unblocks interaction for the current request only and leaves the cache
      /// untouched.
      /// </summary>
      private void OnSelectionChangeFailed(SelectionChangeFailedEvent e)
      {
         if (e.RequestId == selectionChangeRequestId)
         {
            selectionViewInteractionController.Value.UnblockInteraction();
         }
      }

      private void OnConnectCompleted(ConnectCompletedEvent e)
      {
         if (e.FittingSessionId == fittingSupport.Value.SessionId)
         {
            LogInfo("OnConnectCompleted(). IsDirty set.");
            Refresh();
         }
      }

      /// <summary>
      /// Refresh first, then flag follow-up, so the next Instruments read copies the new sides into
      /// IsFollowUpFitting.
      /// </summary>
      private void OnSessionDataLoaded(SessionDataLoadedEvent e)
      {
         if (e.FittingSessionId == fittingSupport.Value.SessionId)
         {
            Refresh();
            isFollowUpDirty = true;
         }
      }

      /// <summary>
      /// Not filtered by session: any fitting context change refreshes the cache and the follow-up
      /// flags.
      /// </summary>
      private void OnFittingContextChanged(FittingContextChangedEvent a)
      {
         Refresh();
         isFollowUpDirty = true;
      }

      private void OnInstrumentSettingsRequerySuggested(InstrumentSettingsRequerySuggestedEvent obj)
      {
         if (obj.FittingSessionId == fittingSupport.Value.SessionId)
         {
            Refresh();
         }
      }

      private void OnUserFlowStateTransition(UserFlowStateTransitionEvent obj)
      {
         Refresh();
      }

      private void OnOfficeClientChanged(OfficeClientChangedEvent e)
      {
         // Renaming is skipped while a save is in progress, and for client changes that concern
         // another client.
         if (e.ClientId == fittingSupport.Value.ClientId && !IsSaving)
         {
            UpdateBleDeviceName();
         }
      }

      private void OnUserFlowReady(UserFlowReadyEvent e)
      {
         using (this.Log().CreatePerformanceSensor("EventHandler", "UserFlowReadyEvent+SelectionSupport"))
         {
            // A not-ready event makes Instruments return the empty instance again. Subscriptions
            // already made stay in place.
            userFlowReady = e.IsReady;

            // If startup flow doesnt require instruments, analytics would be blocked until instruments were requested, thus we delay the subscription until the UserFlowReadyEvent is raised.
            if (!e.IsReady)
            {
               return;
            }

            Subscribe();
         }
      }

      private void Subscribe()
      {
         // Both the constructor and the ready event can reach this method, so the flag stops
         // handlers from being registered twice. The first three handlers run on the UI thread and
         // the rest on the publishing thread.
         if (!isSubscribed)
         {
            isSubscribed = true;

            eventAggregator.Value.Subscribe<SelectionChangedEvent>(OnSelectionChanged, EventThread.UIThread);
            eventAggregator.Value.Subscribe<SelectionChangeFailedEvent>(OnSelectionChangeFailed, EventThread.UIThread);
            eventAggregator.Value.Subscribe<ConnectCompletedEvent>(OnConnectCompleted, EventThread.UIThread);
            SubscribeToEvent<SessionDataLoadedEvent>(OnSessionDataLoaded);
            SubscribeToEvent<FittingContextChangedEvent>(OnFittingContextChanged);
            SubscribeToEvent<UserFlowStateTransitionEvent>(OnUserFlowStateTransition);
            SubscribeToEvent<OfficeClientChangedEvent>(OnOfficeClientChanged);
            SubscribeToEvent<ApplicationLanguageChangedEvent>(OnLanguageChanged);
            SubscribeToEvent<InstrumentSettingsRequerySuggestedEvent>(OnInstrumentSettingsRequerySuggested);
            SubscribeToEvent<ConnectedSidesChangedEvent>(OnConnectedSidesChanged);
         }
      }

      #region Ble device name helpers

      /// <summary>
      /// Stays false until the first ConnectedSidesChangedEvent, and blocks name updates until
      /// then.
      /// </summary>
      private bool isAnySideConnected;

      private void OnConnectedSidesChanged(ConnectedSidesChangedEvent e)
      {
         isAnySideConnected = e.NewSides.Any();
         UpdateBleDeviceName();
      }

      private void OnLanguageChanged(ApplicationLanguageChangedEvent e)
      {
         UpdateBleDeviceName();
      }

      private void UpdateBleDeviceName()
      {
         // Reads the field, not the property, so it never triggers a cache rebuild. It does
         // nothing before the cache exists, with no instruments, with no connected side, or
         // without a client.
         if (instruments == null || !instruments.HasAny || !isAnySideConnected || fittingSupport.Value.ClientId == default(OfficeClientId))
         {
            return;
         }

         var officeClientSummary = officeClientManager.Value.LoadClientSummary(fittingSupport.Value.ClientId);
         // With the feature toggle enabled, the name is the first name or an empty string, plus a
         // binaural or monaural suffix. It is written every time.
         if (queryFeatureTogglesConfiguration.Value.IsEnabled(FeatureName.SpeakerRollbackToPC73778))
         {
            var officeClientName = officeClientSummary.FirstName ?? string.Empty;
            var nameSuffix = PhoenixStringExtension.GetString(instruments.HasBoth
               ? "String.InstrumentName.GapNameSuffix.Binaural"
               : "String.InstrumentName.GapNameSuffix.Monaural");
            officeClientName = RemoveInvalidXmlChars(officeClientName);

            connectivityDeviceManager.Value.SetBleDeviceName(fittingSupport.Value.SessionId, officeClientName, nameSuffix);
         }
         else
         {
            // With the toggle off, a missing or empty first name falls back to a localized
            // default. No suffix is sent.
            var officeClientName = !string.IsNullOrEmpty(officeClientSummary.FirstName)
                                      ? officeClientSummary.FirstName
                                      : "String.InstrumentName.Mine".GetString();
            officeClientName =
               new string(officeClientName.Where(XmlConvert.IsXmlChar).ToArray());

            var bleDeviceName = connectivityDeviceManager.Value.GetBleDeviceName(fittingSupport.Value.SessionId);
            // The name is written only if a present side's current name differs. For example, if
            // left matches but right is present and differs, it is written. A null current name
            // counts as different.
            if ((instruments.HasLeft && bleDeviceName?.Left != officeClientName) ||
                (instruments.HasRight && bleDeviceName?.Right != officeClientName))
            {
               connectivityDeviceManager.Value.SetBleDeviceName(fittingSupport.Value.SessionId, officeClientName, null);
            }
         }
      }

      /// <summary>
      /// Returns the input unchanged when valid and an empty string for null or empty input.
      /// XmlConvert.VerifyXmlChars throws on the first invalid character, and only then is the
      /// string filtered character by character.
      /// </summary>
      private static string RemoveInvalidXmlChars(string content)
      {
         if (string.IsNullOrEmpty(content))
         {
            return string.Empty;
         }

         try
         {
            XmlConvert.VerifyXmlChars(content);
            return content;
         }
         // If any invalid XML char is present, remove them.
         catch
         {
            return new string(content.Where(XmlConvert.IsXmlChar).ToArray());
         }
      }

      #endregion

      #endregion

      #region Private helpers

      public string SerialNumberForDisplay(string serial)
      {
         // Maps null to an empty string and returns other values unchanged.
         return string.IsNullOrEmpty(serial) ? string.Empty : serial;
      }

      private string GetHiName(InstrumentKey key)
      {
         // Produces a culture-invariant "[family:style:level]" tag for logs, or "NULL" for an
         // absent side. Missing parts render as empty text.
         return key != null ? FormattableString.Invariant($"[{key.Family?.Name}:{key.InstrumentId?.Style()}:{key.InstrumentId?.FittingLevel()}]") : "NULL";
      }

      /// <summary>
      /// Uses set equality with the default comparer, so {1, 1, 2} equals {2, 1}. Two nulls are
      /// equal, and a single null is not.
      /// </summary>
      private bool ArraysAreEqual<T>(T[] first, T[] other)
      {
         if (first == null && other == null)
         {
            return true;
         }

         // Exactly one of first and other is null
         if (first == null || other == null)
         {
            return false;
         }

         var set = new HashSet<T>(first);

         return set.SetEquals(other);
      }

      /// <summary>
      /// Handlers registered here run on the publishing thread. The flags they set are volatile,
      /// and cache rebuilds are locked.
      /// </summary>
      private void SubscribeToEvent<TEventType>(Action<TEventType> action) where TEventType : PhoenixEvent<TEventType>, new()
      {
         eventAggregator.Value.Subscribe(action, EventThread.PublisherThread);
      }

      private void SubscribeToEvent<TEventType, TPayload>(Action<TPayload> action)
         where TEventType : PhoenixEvent<TPayload>, new()
      {
         eventAggregator.Value.Subscribe<TEventType, TPayload>(action, EventThread.PublisherThread);
      }

      private void LogTrace(string message)
      {
         typeof(SelectionSupport).Logger().LogMessage(LoggerName, Level.Trace, message);
      }

      private void LogInfo(string message)
      {
         typeof(SelectionSupport).Logger().LogMessage(LoggerName, Level.Info, message);
      }

      private void LogInstruments(string operationName, Sideable<InstrumentKey> newSelection)
      {
         // Absent sides log as "NULL", so a cleared selection is still recorded.
         string newLeftName = GetHiName(newSelection.Left);
         string newRightName = GetHiName(newSelection.Right);
         LogInfo(FormattableString.Invariant($"{operationName}() Left = {newLeftName}, Right = {newRightName}"));
      }
      #endregion

      #endregion

      /// <summary>
      /// Null until the first Instruments read after the user flow is ready. After that, only its
      /// sides change.
      /// </summary>
      private ObservableSideable<InstrumentKey> instruments;
   }
}
