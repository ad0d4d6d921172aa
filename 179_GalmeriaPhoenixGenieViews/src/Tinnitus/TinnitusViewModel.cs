/*
 * View model for a tinnitus tool screen that shows tabbed sound panels and holds on/off,
 * mute-microphone, level-steering and per-side max-wearing-time controls. The SetMaxWearingTime
 * feature toggle decides three things: which pair of panel names is loaded, whether the per-side
 * wearing-time controls live here or their events go to a separate support object, and whether
 * trimmer-change notifications are requested. Initialize sets up the controls, reads availability
 * for the active program, queues a notification request on the dispatcher and computes ToolEnabled
 * from the battery charging state. Program-manager, trimmer, client-age, battery and
 * settings-requery events for other fitting sessions are ignored; for the active session they
 * repeat parts of that work.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Windows.Threading;

using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Core;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.Tinnitus;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.Tinnitus
{
    [Export(typeof(TinnitusViewModel), IsSingleton = false)]
    public class TinnitusViewModel : ViewCollectionViewModelBase
    {
        /// <summary>
        /// Panel view names used by LoadPanelsByName and SelectPanelByName; the "Old" pair is used
        /// while SetMaxWearingTime is off, and each pair is registered by its own module.
        /// </summary>
        private const string BroadbandSoundsPanelName = "TinnitusBroadbandSoundsView";
        private const string NatureSoundsPanelName = "TinnitusNatureSoundsView";
        private const string OldBroadbandSoundsPanelName = "TinnitusBroadbandSoundsOldView";
        private const string OldNatureSoundsPanelName = "TinnitusNatureSoundsOldView";

        private readonly Lazy<IBatteryManager> batteryManager;
        private readonly Lazy<ITinnitusNotificationsService> tinnitusNotificationsService;
        private readonly Lazy<ITinnitusSupport> tinnitusSupport;
        private readonly Lazy<ITinnitusMaxWearingTimeSupport> maxWearingTimeSupport;

        /// <summary>
        /// Read again on each access, so the panel set follows the toggle value at the moment
        /// LoadPanels runs.
        /// </summary>
        private IEnumerable<string> TinnitusTabPanels =>
            IsFeatureEnabled(Configuration.FeatureToggles.FeatureName.SetMaxWearingTime) ?
                new[] { BroadbandSoundsPanelName, NatureSoundsPanelName } :
                new[] { OldBroadbandSoundsPanelName, OldNatureSoundsPanelName };

        /// <summary>
        /// Left and Right are filled only when SetMaxWearingTime is off; otherwise both stay unset,
        /// which is why later loops over this pair use a null-conditional call.
        /// </summary>
        public ObservableSideable<ITinnitusControl> MaxWearingTime { get; } = new ObservableSideable<ITinnitusControl>();

        [ImportingConstructor]
        public TinnitusViewModel(
            Lazy<IBatteryManager> batteryManager,
            Lazy<ITinnitusNotificationsService> tinnitusNotificationsService,
            Lazy<ITinnitusSupport> tinnitusSupport,
            Lazy<ITinnitusControlFactory> tinnitusControlFactory,
            Lazy<IViewFactoryCatalog> viewFactoryCatalog,
            Lazy<ITinnitusMaxWearingTimeSupport> maxWearingTimeSupport,
            IViewModelSupport viewModelSupport)
            : base(viewFactoryCatalog, viewModelSupport)
        {
            this.batteryManager = batteryManager;
            this.tinnitusNotificationsService = tinnitusNotificationsService;
            this.tinnitusSupport = tinnitusSupport;
            this.maxWearingTimeSupport = maxWearingTimeSupport;

            // The factory creates these controls once per view model; they are initialized in
            // TinnitusControlInitialize and subscribed in SubscribeToEvents, not here.
            TinnitusOnOff = tinnitusControlFactory.Value.GetTinnitusOnOffControl();
            MuteMicrophone = tinnitusControlFactory.Value.GetMuteMicrophoneControl();
            TinnitusLevelSteering = tinnitusControlFactory.Value.GetTinnitusLevelSteeringControl();

            // With the toggle on, wearing time is handled through maxWearingTimeSupport instead,
            // so no per-side controls are created.
            if (!IsFeatureEnabled(Configuration.FeatureToggles.FeatureName.SetMaxWearingTime))
            {
                MaxWearingTime.Left = tinnitusControlFactory.Value.GetTinnitusMaxWearingTimeControl(StrictSide.Left);
                MaxWearingTime.Right = tinnitusControlFactory.Value.GetTinnitusMaxWearingTimeControl(StrictSide.Right);
            }
        }

        /// <summary>
        /// Assigned in AddCommands, so it stays null until that override has run.
        /// </summary>
        public ICommand MouseWheelCommand { get; private set; }

        public ITinnitusControl TinnitusOnOff { get; }

        public ITinnitusControl MuteMicrophone { get; }

        public ITinnitusControl TinnitusLevelSteering { get; }

        /// <summary>
        /// False only when fitting in the charger is supported and at least one side reports
        /// charging; see UpdateToolEnabledBasedOnBatteryChargingState.
        /// </summary>
        public bool ToolEnabled
        {
            get => GetBackingValue<bool>();
            private set => SetBackingValue(value);
        }

        /// <summary>
        /// Recomputed on Initialize, on program-manager state changes and on settings requery; it
        /// also gates mouse-wheel forwarding and default panel selection after a program change.
        /// </summary>
        public bool IsAvailable
        {
            get => GetBackingValue<bool>();
            set => SetBackingValue(value);
        }

        public override void Initialize()
        {
            base.Initialize();
            TinnitusControlInitialize();

            IsAvailable = tinnitusSupport.Value.IsTinnitusSupportedOnActiveProgram(ActiveFittingSessionId);

            // Queued on the dispatcher at Normal priority rather than called directly, so the
            // request runs after the current dispatcher work, including the rest of Initialize,
            // has finished.
            BeginInvoke(
                (Action)(() => tinnitusNotificationsService.Value.RequestNotifications(
                                ActiveFittingSessionId,
                                nameof(TinnitusViewModel),
                                GetNotificationKinds())),
                DispatcherPriority.Normal);

            UpdateToolEnabledBasedOnBatteryChargingState();
        }

        protected override IList<PhoenixViewBase> LoadPanels() => LoadPanelsByName(TinnitusTabPanels);

        /// <summary>
        /// Every handler is marshalled to the main thread. The toggle branch below mirrors the one
        /// in UnsubscribeFromEvents, so the toggle must give the same answer at both times for
        /// subscriptions to pair up.
        /// </summary>
        protected override void SubscribeToEvents()
        {
            base.SubscribeToEvents();
            SubscribeToEvent<ProgramManagerStateChangedEvent>(OnProgramManagerStateChanged, EventThread.MainThread);
            SubscribeToEvent<TrimmerChangedEvent>(OnTrimmerChanged, EventThread.MainThread);
            SubscribeToEvent<ClientAgeChangedEvent>(OnClientAgeChanged, EventThread.MainThread);
            SubscribeToEvent<BatteryChargingStateChangedEvent>(OnBatteryChargingStateChanged, EventThread.MainThread);
            TinnitusOnOff.SubscribeToEvents();
            TinnitusLevelSteering.SubscribeToEvents();
            MuteMicrophone.SubscribeToEvents();

            if (IsFeatureEnabled(Configuration.FeatureToggles.FeatureName.SetMaxWearingTime))
            {
                maxWearingTimeSupport.Value.SubscribeToEvents();
            }
            else
            {
                // No null check is needed here, because this branch runs only while the toggle is
                // off, when the constructor has set both sides.
                MaxWearingTime.ForEach(c => c.SubscribeToEvents());
            }
        }

        protected override void AddCommands()
        {
            base.AddCommands();
            MouseWheelCommand = new RelayCommand<MouseWheelEventArgs>(OnMouseWheel);
        }

        protected override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();
            UnsubscribeFromEvent<ProgramManagerStateChangedEvent>(OnProgramManagerStateChanged);
            UnsubscribeFromEvent<TrimmerChangedEvent>(OnTrimmerChanged);
            UnsubscribeFromEvent<ClientAgeChangedEvent>(OnClientAgeChanged);
            UnsubscribeFromEvent<BatteryChargingStateChangedEvent>(OnBatteryChargingStateChanged);
            TinnitusOnOff.UnsubscribeFromEvents();
            TinnitusLevelSteering.UnsubscribeFromEvents();
            MuteMicrophone.UnsubscribeFromEvents();

            if (IsFeatureEnabled(Configuration.FeatureToggles.FeatureName.SetMaxWearingTime))
            {
                maxWearingTimeSupport.Value.UnsubscribeFromEvents();
            }
            else
            {
                MaxWearingTime.ForEach(c => c?.UnsubscribeFromEvents());
            }
        }

        /// <summary>
        /// Two independent checks, and both can fire for one event. A tinnitus volume change on the
        /// active program requests a TrimmerChange notification only in the old, toggle-off mode.
        /// Any changed trimmer path with subevaluation kind "Tinnitus" and name "TinnitusOnOff"
        /// re-requests the full set of notification kinds.
        /// </summary>
        private void OnTrimmerChanged(TrimmerChangedEvent e)
        {
            if (e.FittingSessionId != ActiveFittingSessionId)
            {
                return;
            }

            if (!IsFeatureEnabled(Configuration.FeatureToggles.FeatureName.SetMaxWearingTime) &&
                tinnitusSupport.Value.IsTinnitusVolumeChangedForActiveProgram(e))
            {
                tinnitusNotificationsService.Value.RequestNotification(
                    ActiveFittingSessionId,
                    nameof(TinnitusViewModel),
                    TinnitusNotificationKind.TrimmerChange);
            }

            if (e.TrimmerPath.Any(
                p => TrimmerPath.GetPart(p, TrimmerPathKey.SubevaluationKind) == "Tinnitus" &&
                     TrimmerPath.GetPart(p, TrimmerPathKey.SubevaluationName) == "TinnitusOnOff"))
            {
                tinnitusNotificationsService.Value.RequestNotifications(
                    ActiveFittingSessionId,
                    nameof(TinnitusViewModel),
                    GetNotificationKinds());
            }
        }

        /// <summary>
        /// Requested whatever the toggle value, matching GetNotificationKinds, which always
        /// includes ClientAgeChange.
        /// </summary>
        private void OnClientAgeChanged(ClientAgeChangedEvent e)
        {
            if (e.FittingSessionId != ActiveFittingSessionId)
            {
                return;
            }

            tinnitusNotificationsService.Value.RequestNotification(
                ActiveFittingSessionId,
                nameof(TinnitusViewModel),
                TinnitusNotificationKind.ClientAgeChange);
        }

        /// <summary>
        /// The session check comes before the base call, so the base handler is also skipped for
        /// other sessions. The active session is refreshed in this order: tool enabled state,
        /// controls, availability, then an immediate rather than queued notification request.
        /// </summary>
        protected override void OnInstrumentSettingsRequerySuggested(InstrumentSettingsRequerySuggestedEvent eventData)
        {
            if (eventData.FittingSessionId != ActiveFittingSessionId)
            {
                return;
            }

            base.OnInstrumentSettingsRequerySuggested(eventData);
            UpdateToolEnabledBasedOnBatteryChargingState();
            TinnitusControlInitialize();

            IsAvailable = tinnitusSupport.Value.IsTinnitusSupportedOnActiveProgram(eventData.FittingSessionId);

            tinnitusNotificationsService.Value.RequestNotifications(
                ActiveFittingSessionId,
                nameof(TinnitusViewModel),
                GetNotificationKinds());
        }

        /// <summary>
        /// The Exiting notification is sent only when the base allows closing; a refused close
        /// sends nothing.
        /// </summary>
        public override bool ConfirmClosing()
        {
            var canClose = base.ConfirmClosing();

            if (canClose)
            {
                tinnitusNotificationsService.Value.RequestNotification(
                    ActiveFittingSessionId,
                    nameof(TinnitusViewModel),
                    TinnitusNotificationKind.Exiting);
            }

            return canClose;
        }

        /// <summary>
        /// When a nature sound is selected for the session, the nature panel matching the toggle is
        /// chosen and the base default selection is skipped.
        /// </summary>
        protected override void SelectDefaultPanel()
        {
            if (tinnitusSupport.Value.IsNatureSoundSelected(ActiveFittingSessionId))
            {
                SelectPanelByName(IsFeatureEnabled(Configuration.FeatureToggles.FeatureName.SetMaxWearingTime) ?
                            NatureSoundsPanelName :
                            OldNatureSoundsPanelName);
                
                return;
            }

            base.SelectDefaultPanel();
        }

        public override string HelpId => "Help.49_Fitting_Tinnitus";

        /// <summary>
        /// Only the wheel delta is forwarded, and only while tinnitus is available and a broadband
        /// panel is selected; both panel names are checked so this works whatever the toggle value.
        /// </summary>
        private void OnMouseWheel(MouseWheelEventArgs eventArgs)
        {
            if (IsAvailable &&
                (SelectedPanel.Name == BroadbandSoundsPanelName ||
                 SelectedPanel.Name == OldBroadbandSoundsPanelName))
            {
                PublishEvent(new MouseWheelEvent { Delta = eventArgs.Delta });
            }
        }

        /// <summary>
        /// Controls are re-initialized before availability is read. The default panel is
        /// re-selected only when the new program supports tinnitus, so an unavailable program keeps
        /// the current panel.
        /// </summary>
        private void OnProgramManagerStateChanged(ProgramManagerStateChangedEvent e)
        {
            if (e.FittingSessionId != ActiveFittingSessionId)
            {
                return;
            }

            TinnitusControlInitialize();

            IsAvailable = tinnitusSupport.Value.IsTinnitusSupportedOnActiveProgram(e.FittingSessionId);

            if (IsAvailable)
            {
                SelectDefaultPanel();
            }
        }

        private void OnBatteryChargingStateChanged(BatteryChargingStateChangedEvent e)
        {
            if (ActiveFittingSessionId.Equals(e.FittingSessionId))
            {
                UpdateToolEnabledBasedOnBatteryChargingState();
            }
        }

        /// <summary>
        /// Outside the "IsFittingInTheChargerSupported" condition the tool is always enabled.
        /// Otherwise a single charging side disables it: if IsBatteryCharging yields {false, true},
        /// Any returns true and ToolEnabled becomes false. An empty result leaves it enabled.
        /// </summary>
        private void UpdateToolEnabledBasedOnBatteryChargingState()
        {
            if (!EvaluateCondition("IsFittingInTheChargerSupported"))
            {
                ToolEnabled = true;
            }
            else
            {
                ToolEnabled = !batteryManager.Value
                    .IsBatteryCharging(ActiveFittingSessionId)
                    .Any(charging => charging);
            }
        }

        private void TinnitusControlInitialize()
        {
            TinnitusOnOff.Initialize();
            TinnitusLevelSteering.Initialize();
            MuteMicrophone.Initialize();
            // Null-conditional because both sides are unset while SetMaxWearingTime is on.
            MaxWearingTime.ForEach(c => c?.Initialize());
        }

        /// <summary>
        /// With the toggle on only ClientAgeChange is requested; with it off TrimmerChange is
        /// added, matching the trimmer-change request in OnTrimmerChanged.
        /// </summary>
        private TinnitusNotificationKind[] GetNotificationKinds() =>
            IsFeatureEnabled(Configuration.FeatureToggles.FeatureName.SetMaxWearingTime) ?
                new[] { TinnitusNotificationKind.ClientAgeChange } :
                new[] { TinnitusNotificationKind.ClientAgeChange, TinnitusNotificationKind.TrimmerChange };
    }
}
