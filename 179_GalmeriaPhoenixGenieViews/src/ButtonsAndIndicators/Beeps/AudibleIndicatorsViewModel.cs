/*
 * Drives the beeps (audible indicator) page: for each connected side it builds a beep-signal
 * trimmer section, plus one shared AudibleIndicatorSettings object for spoken-notification
 * options, and exposes two "toggle all" commands that switch every tonal/spoken-capable indicator
 * together. Initialize first decides unit names and the flight-mode description, then creates
 * BeepsSignal and the settings object before calling base.Initialize, and only afterwards fills
 * them in. SubscribeToEvents and UnsubscribeFromEvents dereference BeepsSignal and
 * AudibleIndicatorSettings, so those must exist first. Most event handlers ignore events from
 * other fitting sessions and respond by re-initializing the settings and refreshing the toggle-all
 * buttons. A change in connected sides tears everything down and runs Initialize again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.IndicatorDemonstrationManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.Indicators;
using Galmeria.Phoenix.CommonUI.Support.Tinnitus;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration;

namespace Galmeria.Phoenix.GenieViews.ButtonsAndIndicators.Beeps
{
    /// <summary>
    /// IsSingleton = false gives each import its own view model instance rather than a shared one.
    /// </summary>
    [Export(typeof(AudibleIndicatorsViewModel), IsSingleton = false)]
    public class AudibleIndicatorsViewModel : IndicatorsViewModelBase
    {
        /// <summary>
        /// The three injected services are resolved on first access to Value, not at construction.
        /// </summary>
        private readonly Lazy<ISpokenNotificationDduPackageManager> spokenNotificationDduPackageManager;
        private readonly Lazy<ITinnitusSupport> tinnitusSupport;
        private readonly AudibleIndicatorSettings.Factory audibleIndicatorSettingsFactory;

        /// <summary>
        /// Holds one beep-signal section per side, indexed by side. CreateBeepSignal fills it, and
        /// InitializeBeepSignal sets each section's availability.
        /// </summary>
        public ObservableSideable<HierarchicalUIData> BeepsSignal { get; } = new ObservableSideable<HierarchicalUIData>();

        [ImportingConstructor]
        public AudibleIndicatorsViewModel(
            Lazy<ITinnitusSupport> tinnitusSupport,
            IViewModelSupport viewModelSupport,
            Lazy<ISelectionSupport> selectionSupport,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<ISpokenNotificationManager> spokenNotificationManager,
            Lazy<ISpokenNotificationDduPackageManager> spokenNotificationDduPackageManager,
            SideCouplingData.Factory sideCouplingDataFactory,
            IndicatorToggleCommandWithDemo.Factory indicatorToggleCommandWithDemoFactory,
            IndicatorOptionCommand.Factory indicatorOptionCommandFactory,
            AudibleIndicatorSettings.Factory audibleIndicatorSettingsFactory
        ) : base(
            viewModelSupport,
            selectionSupport,
            fittingSupport,
            spokenNotificationManager,
            sideCouplingDataFactory,
            indicatorToggleCommandWithDemoFactory,
            indicatorOptionCommandFactory
        ) {
            this.spokenNotificationDduPackageManager = spokenNotificationDduPackageManager;
            this.tinnitusSupport = tinnitusSupport;
            this.audibleIndicatorSettingsFactory = audibleIndicatorSettingsFactory;
        }

        public AudibleIndicatorSettings AudibleIndicatorSettings
        {
            get => GetBackingValue<AudibleIndicatorSettings>();
            set => SetBackingValue(value);
        }

        public ToggleToTonalOrSpokenNotificationCommand ToggleAllTonalCommand
        {
            get => GetBackingValue<ToggleToTonalOrSpokenNotificationCommand>();
            set => SetBackingValue(value);
        }

        public ToggleToTonalOrSpokenNotificationCommand ToggleAllSpokenCommand
        {
            get => GetBackingValue<ToggleToTonalOrSpokenNotificationCommand>();
            set => SetBackingValue(value);
        }

        public IUICommand SyncSpoNoLanguageCommand
        {
            get => GetBackingValue<IUICommand>();
            set => SetBackingValue(value);
        }

        /// <summary>
        /// Set true when a demo for the active session starts and false when it completes. Both
        /// toggle-all commands refuse to execute while it is true, and IsBusy reports it.
        /// </summary>
        public bool IsIndicatorPlaying
        {
            get => GetBackingValue<bool>();
            set => SetBackingValue(value);
        }

        /// <summary>
        /// Yields the six indicator sections whose UnitName UpdateTrimmersUnitName rewrites. The
        /// beep-signal section is not in this list and is updated separately.
        /// </summary>
        protected override IEnumerable<IndicatorSection> TrimmerConstants
        {
            get
            {
                yield return AudibleIndicatorConstants.GeneralIndicatorsSection.Value;
                yield return AudibleIndicatorConstants.BatteryLifeSection.Value;
                yield return AudibleIndicatorConstants.VolumeControlSection.Value;
                yield return AudibleIndicatorConstants.AudioClipSection.Value;
                yield return AudibleIndicatorConstants.TinnitusVolumeControlSection.Value;
                yield return AudibleIndicatorConstants.CallControlSection.Value;
            }
        }

        /// <summary>
        /// Exact section ids that InitializeExpandedSections opens by default. Every other section
        /// starts collapsed.
        /// </summary>
        private const string ExpandBeepsBatteryLife = "Beeps.BatteryLife";
        private const string ExpandBeepsGeneral = "Beeps.General";

        public override void Initialize()
        {
            // The Seus check runs once, before any section is created, so unit names are chosen
            // before CreateSection reads the shared constants.
            var anyInstrumentHasSeus = AnyInstrumentHasSeus();
            UpdateTrimmersUnitName(anyInstrumentHasSeus);
            UpdateFlightModeDescription();

            CreateBeepSignal();
            CreateAudibleIndicatorSettings();

            // Runs after BeepsSignal and AudibleIndicatorSettings exist, because the subscription
            // code dereferences both of them.
            base.Initialize();

            // These steps run after base.Initialize because they read Indicators[side] and the
            // BeepsSignal items, which must already be populated.
            InitializeBeepSignal();
            InitializeAudibleIndicatorSettings();
            InitializeTinnitusVolumeControl();
            InitializeCallControl();
            InitializeExpandedSections();
            InitializeGroupDescriptions();
            InitializeSimpleSpokenNotificationData();
        }

        protected override void AddCommands()
        {
            base.AddCommands();

            CreateToggleAllCommands();
            CreateSyncSpoNoLanguageCommand();

            // Must follow CreateToggleAllCommands, since Refresh is called on both command
            // instances it just assigned.
            RefreshToggleAllButtons();
        }

        protected override void SubscribeToEvents()
        {
            base.SubscribeToEvents();

            SubscribeToEvent<TrimmerChangedEvent>(OnTrimmerChanged);
            SubscribeToEvent<SpokenNotificationDataUpdatedEvent>(OnSpokenNotificationDataUpdated);
            SubscribeToEvent<SpokenNotificationOperationFailedEvent>(OnSpokenNotificationOperationFailed);
            SubscribeToEvent<SpokenNotificationUpdateEvent>(OnSpokenNotificationUpdate);
            SubscribeToEvent<ViewCollectionItemSelectionChangedEvent>(OnViewCollectionItemSelectionChanged);
            SubscribeToEvent<ViewDeactivatedEvent>(OnViewDeactivated);
            SubscribeToEvent<SpokenNotificationLanguageReadEvent>(OnSpokenNotificationLanguageRead);
            SubscribeToEvent<ConnectedSidesChangedEvent>(OnConnectedSidesChanged);
            SubscribeToEvent<IndicatorDemoCompletedEvent>(OnIndicatorDemoCompleted);
            SubscribeToEvent<IndicatorDemoStartedEvent>(OnIndicatorDemoStarted);

            AudibleIndicatorSettings.SubscribeToEvents();

            // Hooks trimmer events on every beep-signal item of each side, so BeepsSignal[side]
            // must already hold a section for every entry in Sides.
            Sides.ForEach(side => SubscribeToTrimmerEvents(BeepsSignal[side].Items));
        }

        protected override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();

            UnsubscribeFromEvent<TrimmerChangedEvent>(OnTrimmerChanged);
            UnsubscribeFromEvent<SpokenNotificationDataUpdatedEvent>(OnSpokenNotificationDataUpdated);
            UnsubscribeFromEvent<SpokenNotificationOperationFailedEvent>(OnSpokenNotificationOperationFailed);
            UnsubscribeFromEvent<SpokenNotificationUpdateEvent>(OnSpokenNotificationUpdate);
            UnsubscribeFromEvent<ViewCollectionItemSelectionChangedEvent>(OnViewCollectionItemSelectionChanged);
            UnsubscribeFromEvent<ViewDeactivatedEvent>(OnViewDeactivated);
            UnsubscribeFromEvent<SpokenNotificationLanguageReadEvent>(OnSpokenNotificationLanguageRead);
            UnsubscribeFromEvent<ConnectedSidesChangedEvent>(OnConnectedSidesChanged);

            AudibleIndicatorSettings.UnsubscribeFromEvents();

            UnsubscribeFromEvent<IndicatorDemoCompletedEvent>(OnIndicatorDemoCompleted);
            UnsubscribeFromEvent<IndicatorDemoStartedEvent>(OnIndicatorDemoStarted);

            Sides.ForEach(side => UnsubscribeFromTrimmerEvents(BeepsSignal[side].Items));
        }

        public override string HelpId => "Help.27_EndFitting_ButtonsIndicators_Beeps";

        public override bool IsBusy() => IsIndicatorPlaying;

        private void OnIndicatorDemoStarted(IndicatorDemoStartedEvent e)
        {
            // Events from other fitting sessions are ignored. The same guard appears in most
            // handlers below.
            if (e.FittingSessionId != ActiveFittingSessionId)
            {
                return;
            }

            IsIndicatorPlaying = true;
        }

        private void OnIndicatorDemoCompleted(IndicatorDemoCompletedEvent e)
        {
            if (e.FittingSessionId != ActiveFittingSessionId)
            {
                return;
            }

            IsIndicatorPlaying = false;

            // The toggle-all commands' can-execute depends on IsIndicatorPlaying, so they are
            // refreshed once playback ends.
            RefreshToggleAllButtons();
        }

        /// <summary>
        /// When instrument settings are re-queried for the active session, this reloads the
        /// beep-signal availability and the spoken-notification settings, then updates the
        /// toggle-all buttons to match.
        /// </summary>
        protected override void OnInstrumentSettingsRequerySuggested(InstrumentSettingsRequerySuggestedEvent evt)
        {
            if (evt.FittingSessionId != ActiveFittingSessionId)
            {
                return;
            }

            base.OnInstrumentSettingsRequerySuggested(evt);
            InitializeBeepSignal();

            AudibleIndicatorSettings.Initialize(SideCoupling);

            RefreshToggleAllButtons();
        }

        private void OnTrimmerChanged(TrimmerChangedEvent e)
        {
            if (e.FittingSessionId != ActiveFittingSessionId)
            {
                return;
            }

            // Conflict evaluation runs only while the spoken-notification condition holds. The
            // buttons are refreshed either way.
            if (EvaluateCondition("IsSpokenNotificationEnabled"))
            {
                spokenNotificationDduPackageManager.Value.EvaluateSpokenNotificationConflicts(ActiveFittingSessionId);
            }

            RefreshToggleAllButtons();
        }

        private void OnViewDeactivated(ViewDeactivatedEvent e)
        {
            // Once the upload dialog closes, the settings are reloaded so they reflect what the
            // upload changed.
            if (e.ViewName == "UploadSpokenNotificationDialog")
            {
                InitializeAudibleIndicatorSettings();
            }
        }

        private void OnSpokenNotificationUpdate(SpokenNotificationUpdateEvent spokenNotificationUpdateEvent)
        {
            // Only the terminal statuses "Success" and "Failed" trigger work, and this handler
            // does not compare fitting session ids. It clears conflict messages for every side,
            // re-reads the package information, and then reloads the settings.
            if (spokenNotificationUpdateEvent.Status == "Success" || spokenNotificationUpdateEvent.Status == "Failed")
            {
                foreach (var side in Sides)
                {
                    spokenNotificationDduPackageManager.Value.ClearConflictSpoNoNotificationCenterMessages(
                        ActiveFittingSessionId,
                        side
                    );
                }

                spokenNotificationDduPackageManager.Value.ReadSpokenNotificationPackageInformation(ActiveFittingSessionId);
                InitializeAudibleIndicatorSettings();
            }
        }

        private void OnSpokenNotificationDataUpdated(SpokenNotificationDataUpdatedEvent e)
        {
            if (ActiveFittingSessionId == e.FittingSessionId)
            {
                InitializeAudibleIndicatorSettings();
            }
        }

        private void OnSpokenNotificationOperationFailed(SpokenNotificationOperationFailedEvent e)
        {
            if (ActiveFittingSessionId == e.FittingSessionId)
            {
                InitializeAudibleIndicatorSettings();
            }
        }

        private void OnViewCollectionItemSelectionChanged(ViewCollectionItemSelectionChangedEvent e)
        {
            // Either the current or the old audible-indicators tool name re-enables the
            // call-control trimmers.
            if ((e.ToolName == "AudibleIndicatorsView") || (e.ToolName == "OldAudibleIndicatorsView"))
            {
                InitializeCallControl();
            }
        }

        private void OnSpokenNotificationLanguageRead(SpokenNotificationLanguageReadEvent e)
        {
            if (e.FittingSessionId == ActiveFittingSessionId)
            {
                InitializeAudibleIndicatorSettings();
            }
        }

        private void OnConnectedSidesChanged(ConnectedSidesChangedEvent obj)
        {
            if (obj.FittingSessionId == ActiveFittingSessionId)
            {
                // We need to re-create trimmer collections, commands, etc.
                // since the number of sides can change.
                Reinitialize();
            }
        }

        private void UpdateFlightModeDescription()
        {
            // Single throws if the general section has no FlightModeBeepAvailable trimmer or has
            // more than one. The description key is set only for a selected generation of 7.0 or
            // later and is cleared to null otherwise. This mutates the shared constant section, so
            // the change also shows up for later views that read it.
            AudibleIndicatorConstants.GeneralIndicatorsSection.Value.Items.Single(
                indicator => indicator.TrimmerName == "FlightModeBeepAvailable"
            ).DescriptionKey = SelectionSupport.Value.IsSelectedHiGenerationOrLater(new Version(7, 0))
                ? "String.Indicators.SpokenNotification.FlightModeBeepAvailable.InfoIcon.Description"
                : null;
        }

        private void CreateBeepSignal()
        {
            // Each side gets its own section built from the same constant template, cast to
            // HierarchicalUIData so its Items and IsAvailable can be used later.
            Sides.ForEach(side => BeepsSignal[side] = (HierarchicalUIData)CreateSection(AudibleIndicatorConstants.BeepSignalIndicatorsSection.Value, side));
        }

        private void CreateAudibleIndicatorSettings()
        {
            AudibleIndicatorSettings = audibleIndicatorSettingsFactory(Sides);
        }

        private void CreateSyncSpoNoLanguageCommand()
        {
            // Reacts only to a one-for-one swap, with exactly one item added and one removed. An
            // initial fill or a clear of the selection is ignored. If the added item is not a
            // UIDataItem, languageId becomes null.
            SyncSpoNoLanguageCommand = new UICommand<System.Windows.Controls.SelectionChangedEventArgs>(
                args =>
                {
                    if ((args.AddedItems.Count != 1) || (args.RemovedItems.Count != 1))
                    {
                        return;
                    }

                    var addedLanguageOption = args.AddedItems[0] as UIDataItem;
                    var languageId = addedLanguageOption?.Id;

                    EnsureSpokenNotificationLanguageSynchronized(languageId);
                },
                _ => true
            );
        }

        private void CreateToggleAllCommands()
        {
            // Gathers, across all sides, the toggle commands inside grouped sections that offer
            // both a tonal option and a spoken option (ids ending in "tonal" and "spoken").
            // ToArray fixes this set, and both toggle-all commands share the same array.
            var toggledCommands = Enumerable.SelectMany(
                Sides, side => Enumerable.SelectMany(
                    Enumerable.OfType<GroupedHierarchicalUIData>(Indicators[side].Items), section => Enumerable.Where(
                        Enumerable.OfType<IndicatorToggleCommandWithDemo>(section.Items), hierarchicalUiData => hierarchicalUiData.Items.Any(item => item.Id.EndsWith("tonal")) && hierarchicalUiData.Items.Any(item => item.Id.EndsWith("spoken"))
                    )
                )
            ).ToArray();

            // When it runs, the completion callback checks this button and unchecks the spoken
            // one, so at most one of the pair shows as checked. Execution is blocked while a demo
            // plays or while either toggle-all command is still toggling.
            ToggleAllTonalCommand = new ToggleToTonalOrSpokenNotificationCommand(
                SideCoupling,
                toggledCommands,
                NotificationType.Tonal,
                () =>
                {
                    ToggleAllSpokenCommand.IsChecked = false;
                    ToggleAllTonalCommand.IsChecked = true;
                },
                RefreshToggleAllButtons,
                () => !IsIndicatorPlaying && !IsToggleAllCommandsRunning(),
                AnyInstrumentHasSeus
            );

            // This mirrors the tonal command: it checks itself, unchecks the tonal button, and
            // shares the same gating and refresh callbacks.
            ToggleAllSpokenCommand = new ToggleToTonalOrSpokenNotificationCommand(
                SideCoupling,
                toggledCommands,
                NotificationType.Spoken,
                () =>
                {
                    ToggleAllTonalCommand.IsChecked = false;
                    ToggleAllSpokenCommand.IsChecked = true;
                },
                RefreshToggleAllButtons,
                () => !IsIndicatorPlaying && !IsToggleAllCommandsRunning(),
                AnyInstrumentHasSeus
            );
        }

        private void InitializeBeepSignal()
        {
            Sides.ForEach(
                side =>
                {
                    // IsAvailable takes the result of InitializeIndicators for that side's items,
                    // and the trimmer subscription is then attached again for those same items.
                    BeepsSignal[side].IsAvailable = InitializeIndicators(BeepsSignal[side].Items);
                    SubscribeToTrimmerEvents(BeepsSignal[side].Items);
                }
            );
        }

        protected void InitializeSimpleSpokenNotificationData()
        {
            // This asks the spoken-notification manager to set up data for each side of the active
            // session.
            Sides.ForEach(side => SpokenNotificationManager.Value.SetupSpokenNotificationsData(ActiveFittingSessionId, side));
        }

        private void InitializeAudibleIndicatorSettings()
        {
            AudibleIndicatorSettings.Initialize(SideCoupling);
        }

        private void InitializeTinnitusVolumeControl()
        {
            // Tinnitus state is read once for the session and applied to every side. Trimmers in
            // the tinnitus volume-control section can change selection only when tinnitus is on.
            var isTinnitusOn = tinnitusSupport.Value.IsTinnitusOn(FittingSupport.Value.SessionId);
            foreach (var side in Sides)
            {
                foreach (var beepChildren in Enumerable.OfType<HierarchicalUIData>(Indicators[side].Items))
                {
                    if (beepChildren.Id.Contains("TinnitusVolumeControl"))
                    {
                        foreach (var indicator in Enumerable.OfType<TrimmerBasedHierarchicalUIData>(beepChildren.Items))
                        {
                            indicator.CanChangeSelection = isTinnitusOn;
                        }
                        // Only the first section per side whose id contains
                        // "TinnitusVolumeControl" is processed.
                        break;
                    }
                }
            }
        }

        private void InitializeExpandedSections()
        {
            foreach (var side in Sides)
            {
                foreach (var sectionUIData in Enumerable.OfType<HierarchicalUIData>(Indicators[side].Items))
                {
                    // Uses an exact id match, unlike the Contains checks elsewhere. Every section
                    // becomes expandable, but only General and BatteryLife start expanded.
                    sectionUIData.IsExpanded = sectionUIData.Id.Equals(ExpandBeepsGeneral) || sectionUIData.Id.Equals(ExpandBeepsBatteryLife);
                    sectionUIData.IsExpandable = true;
                }
            }
        }

        [LanguageChangeAware]
        private void InitializeGroupDescriptions()
        {
            foreach (var side in Sides)
            {
                foreach (var sectionUIData in Enumerable.OfType<GroupedHierarchicalUIData>(Indicators[side].Items))
                {
                    // The description joins the labels of available items only. For example,
                    // available items labelled "A" and "B" give "A, B", and a section with nothing
                    // available gets an empty description.
                    var items = Enumerable.Select(
                        Enumerable.Where(
                            Enumerable.OfType<IIndicatorDataItem>(sectionUIData.Items),
                            indicatorDataItem => indicatorDataItem.IsAvailable
                        ),
                        indicatorDataItem => indicatorDataItem.IndicatorLabel()
                    ).ToArray();

                    sectionUIData.Description = string.Join(", ", items);
                }
            }
        }

        private void InitializeCallControl()
        {
            foreach (var side in Sides)
            {
                foreach (var beepChildren in Indicators[side].Items.OfType<HierarchicalUIData>())
                {
                    // Every trimmer in the first section per side whose id contains
                    // "CallControlOnOff" is force-enabled, with no condition checked.
                    if (beepChildren.Id.Contains("CallControlOnOff"))
                    {
                        foreach (var indicator in beepChildren.Items.OfType<TrimmerBasedHierarchicalUIData>())
                        {
                            indicator.IsEnabled = true;
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Returns true for any side when the selection is not monaural. When it is monaural, it
        /// returns true only if the side appears in AvailableSides.
        /// </summary>
        protected bool IsAnySideAvailable(StrictSide side)
        {
            return !SelectionSupport.Value.IsMonaural || SelectionSupport.Value.AvailableSides.Any(strictSide => strictSide == side);
        }

        internal void EnsureSpokenNotificationLanguageSynchronized(string languageId)
        {
            // Picks only selections that are available, enabled, and not already on languageId.
            // Selections that are already in sync are left untouched.
            var unsynchronizedLanguageSelections = Enumerable.Where(
                AudibleIndicatorSettings.LanguageSelection.AsEnumerable(),
                selection => selection.IsAvailable && selection.IsEnabled && selection.SelectedItem?.Id != languageId
            );
            foreach (var selection in unsynchronizedLanguageSelections)
            {
                // SingleOrDefault throws if two items share the id. If no item has the id, that
                // selection keeps its current language.
                var itemToSelect = selection.Items.SingleOrDefault(item => item.Id == languageId);
                if (itemToSelect != null)
                {
                    selection.SelectedItem = itemToSelect;
                }
            }
        }

        private void RefreshToggleAllButtons()
        {
            ToggleAllTonalCommand.Refresh();
            ToggleAllSpokenCommand.Refresh();
        }

        /// <summary>
        /// Subscriptions, commands and conditions are removed before Initialize rebuilds the
        /// per-side sections and commands for the new set of sides.
        /// </summary>
        private void Reinitialize()
        {
            UnsubscribeFromEvents();
            CleanupCommands();
            UnregisterAllCommands();
            UnregisterAllConditions();
            Initialize();
        }

        /// <summary>
        /// Both conditions are required: the Seus feature toggle must be on, and at least one
        /// instrument must be generation 7.2 or later. With the toggle off, it returns false
        /// without checking any instruments.
        /// </summary>
        private bool AnyInstrumentHasSeus()
        {
            var isSeusFeatureOn = IsFeatureEnabled(FeatureToggles.FeatureName.Seus);
            if (isSeusFeatureOn)
            {
                return SelectionSupport.Value.Instruments.Any(key => key.IsGenerationOrLater(7, 2));
            }

            return false;
        }

        private void UpdateTrimmersUnitName(bool anyInstrumentHasSeus)
        {
            foreach (var section in TrimmerConstants)
            {
                // Sections use "EndUserSettings" when any instrument has Seus and
                // "IndicatorGeneral" otherwise. The beep-signal section below gets the same value.
                section.UnitName = anyInstrumentHasSeus ? "EndUserSettings" : "IndicatorGeneral";
            }
            AudibleIndicatorConstants.BeepSignalIndicatorsSection.Value.UnitName = anyInstrumentHasSeus ? "EndUserSettings" : "IndicatorGeneral";
        }

        /// <summary>
        /// True while either toggle-all command is mid-toggle. This blocks both commands from
        /// starting another run at the same time.
        /// </summary>
        private bool IsToggleAllCommandsRunning() => ToggleAllSpokenCommand.IsTogglingActive || ToggleAllTonalCommand.IsTogglingActive;
    }
}
