#region

using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Core;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.Tinnitus;
using Galmeria.Phoenix.Composition;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

#endregion

namespace Galmeria.Phoenix.GenieViews.BasicFitting
{
    /// <summary>
    /// Defines the <see cref="BasicFittingViewModel" />.
    /// </summary>
    [Export(typeof(BasicFittingViewModel), IsSingleton = false)]
    public class BasicFittingViewModel : ViewCollectionViewModelBase
    {
        /// <summary>
        /// Defines the connectSidesInfo.
        /// </summary>
        private readonly Lazy<IKnowConnectedSides> connectSidesInfo;

        /// <summary>
        /// Defines the batteryManager <see cref="Lazy{IBatteryManager}" />.
        /// </summary>
        private readonly Lazy<IBatteryManager> batteryManager;

        /// <summary>
        /// Defines the programManager  <see cref="Lazy{IProgramManager}" />.
        /// </summary>
        private readonly Lazy<IProgramManager> programManager;

        /// <summary>
        /// Defines the tinnitusSupport <see cref="Lazy{ITinnitusSupport}" />.
        /// </summary>
        private readonly Lazy<ITinnitusSupport> tinnitusSupport;

        /// <summary>
        /// Defines the crosSupport <see cref="Lazy{ICROSSupport}" />.
        /// </summary>
        private readonly Lazy<ICROSSupport> crosSupport;

        /// <summary>
        /// Defines the programInfoProvider.
        /// </summary>
        private readonly Lazy<IProgramInfoProvider> programInfoProvider;

        /// <summary>
        /// Defines the panels.
        /// </summary>
        private string[] panels;

        /// <summary>
        /// Defines the helpId.
        /// </summary>
        private string helpId;

        private bool enableOnlyWhenHasConnectedInstruments;

        private bool availableWithMicrophoneMuted;

        /// <summary>
        /// Tells if mic is currently muted.
        /// </summary>
        private bool isMicrophoneMuted;

        /// <summary>
        /// Tells if charger is connected to the instruments.
        /// </summary>	
        private bool? isBatteryCharging;

        /// <summary>
        /// Tells if BasicFitting view is in REM context, or Controls context instead. 
        /// </summary>
        private bool isViewModelInRemContext;

        /// <summary>
        /// Gets the PlaceableContentCollection.
        /// </summary>
        public PlaceableContentCollection PlaceableContentCollection { get; } = new PlaceableContentCollection();

        /// <summary>
        /// Initializes a new instance of the <see cref="BasicFittingViewModel"/> class.
        /// </summary>
        /// <param name="viewFactoryCatalog">The viewFactoryCatalog<see cref="Lazy{IViewFactoryCatalog}"/>.</param>
        /// <param name="connectSidesInfo">The connectSidesInfo<see cref="Lazy{IKnowConnectedSides}"/>.</param>
        /// <param name="batteryManager">The batteryManager<see cref="Lazy{IBatteryManager}"/>.</param>
        /// <param name="programManager">The programManager<see cref="Lazy{IProgramManager}"/>.</param>
        /// <param name="tinnitusSupport">The tinnitusSupport<see cref="Lazy{ITinnitusSupport}"/>.</param>
        /// <param name="crosSupport">The crosSupport<see cref="Lazy{ICROSSupport}"/>.</param>
        /// <param name="viewModelSupport">The viewModelSupport<see cref="IViewModelSupport"/>.</param>
        /// <param name="programInfoProvider">The programInfoProvider<see cref="Lazy{IProgramInfoProvider}"/>.</param>
        [ImportingConstructor]
        public BasicFittingViewModel(Lazy<IViewFactoryCatalog> viewFactoryCatalog, Lazy<IKnowConnectedSides> connectSidesInfo,
            Lazy<IBatteryManager> batteryManager, Lazy<IProgramManager> programManager, Lazy<ITinnitusSupport> tinnitusSupport,
            Lazy<ICROSSupport> crosSupport, IViewModelSupport viewModelSupport, Lazy<IProgramInfoProvider> programInfoProvider)
          : base(viewFactoryCatalog, viewModelSupport)
        {
            this.connectSidesInfo = connectSidesInfo;
            this.batteryManager = batteryManager;
            this.programManager = programManager;
            this.tinnitusSupport = tinnitusSupport;
            this.crosSupport = crosSupport;
            this.programInfoProvider = programInfoProvider;

            // Stays false until Configure sets it, so anything relying on REM context must run
            // after Configure.
            isViewModelInRemContext = false;
        }

        /// <summary>
        /// Gets the value of the command executed when the mouse wheel element is ticked.
        /// </summary>
        public ICommand MouseWheelCommand { get; private set; }

        /// <summary>
        /// Gets or sets the EnablePanels.
        /// </summary>
        public bool EnablePanels
        {
            get { return GetBackingValue<bool>(); }
            set { SetBackingValue(value); }
        }

        /// <summary>
        /// Gets or sets the IsAvailable.
        /// </summary>
        public bool IsAvailable
        {
            get { return GetBackingValue<bool>(); }
            set { SetBackingValue(value); }
        }

        /// <summary>
        /// Gets the GraphSelectorViewName.
        /// </summary>
        public string GraphSelectorViewName { get; private set; }

        /// <summary>
        /// Gets the GraphViewNames.
        /// </summary>
        public Sideable<string> GraphViewNames { get; private set; }

        /// <summary>
        /// Gets or sets the IsCrosEnabled for each side.
        /// </summary>
        public ObservableSideable<bool> IsCrosEnabled
        {
            get { return GetBackingValue<ObservableSideable<bool>>(); }
            set { SetBackingValue(value); }
        }

        /// <summary>
        /// Gets the IsTinnitusButtonAvailable.
        /// </summary>
        public bool IsTinnitusButtonAvailable { get; private set; }

        #region EventHandling

        /// <summary>
        /// The SubscribeToEvents.
        /// </summary>
        protected override void SubscribeToEvents()
        {
            base.SubscribeToEvents();

            SubscribeToEvent<ConnectedSidesChangedEvent>(OnConnectedSidesChanged);
            SubscribeToEvent<ProgramManagerStateChangedEvent>(OnProgramManagerStateChanged);
            SubscribeToEvent<CrosReceptionChangedEvent>(OnCrosReceptionChangedEvent);

            // Charging events are handled only in REM context, because only the REM screen
            // disables its panels while charging.
            if (isViewModelInRemContext)
            {
                SubscribeToEvent<BatteryChargingStateChangedEvent>(OnBatteryChargingStateChanged);
            }
        }

        /// <summary>
        /// The UnsubscribeFromEvents.
        /// </summary>
        protected override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();

            UnsubscribeFromEvent<ConnectedSidesChangedEvent>(OnConnectedSidesChanged);
            UnsubscribeFromEvent<ProgramManagerStateChangedEvent>(OnProgramManagerStateChanged);
            UnsubscribeFromEvent<CrosReceptionChangedEvent>(OnCrosReceptionChangedEvent);

            if (isViewModelInRemContext)
            {
                UnsubscribeFromEvent<BatteryChargingStateChangedEvent>(OnBatteryChargingStateChanged);
            }
        }
        #endregion

        /// <summary>
        /// The Initialize.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            // Charging state is read here only for REM; outside REM it stays null, which
            // UpdateEnablePanels treats as not charging.
            if (isViewModelInRemContext)
            {
                UpdateIsBatteryCharging();
            }

            // UpdateIsAvailable must run before UpdateEnablePanels, because it refreshes
            // isMicrophoneMuted, which UpdateEnablePanels reads.
            UpdateIsAvailable();
            UpdateEnablePanels();
            UpdateCrosState();
        }

        /// <summary>
        /// The AddCommands.
        /// </summary>
        protected override void AddCommands()
        {
            base.AddCommands();

            MouseWheelCommand = new RelayCommand<MouseWheelEventArgs>(eventArgs =>
            {
                // Wheel input is forwarded only when panels are enabled and the controls panel is
                // the one selected.
                if (EnablePanels && SelectedPanel.Name == StaticResourceNames.BasicFittingControlsViewName)
                {
                    PublishEvent<MouseWheelEvent>(new MouseWheelEvent
                    {
                        Delta = eventArgs.Delta
                    });
                }
            });
        }

        /// <summary>
        /// The LoadPanels.
        /// </summary>
        /// <returns>The <see cref="IList{PhoenixViewBase}"/>.</returns>
        protected override IList<PhoenixViewBase> LoadPanels()
        {
            return LoadPanelsByName(panels);
        }

        /// <summary>
        /// Gets the HelpId.
        /// </summary>
        public override string HelpId => helpId ?? base.HelpId ?? "Help.16_Fitting_Controls";

        /// <summary>
        /// Called when [connected sides changed].
        /// </summary>
        private void OnConnectedSidesChanged(ConnectedSidesChangedEvent e)
        {
            UpdateEnablePanels();
            UpdateCrosState();
        }

        /// <summary>
        /// Called when ProgramManager changed state.
        /// </summary>
        private void OnProgramManagerStateChanged(ProgramManagerStateChangedEvent e)
        {
            if (e.FittingSessionId == ActiveFittingSessionId)
            {
                // Order matters for the same reason as in Initialize: the mute flag is refreshed
                // before panel enablement reads it.
                UpdateIsAvailable();
                UpdateEnablePanels();
            }
        }

        /// <summary>
        /// The OnInstrumentSettingsRequerySuggested.
        /// </summary>
        /// <param name="eventData">The eventData<see cref="InstrumentSettingsRequerySuggestedEvent"/>.</param>
        protected override void OnInstrumentSettingsRequerySuggested(InstrumentSettingsRequerySuggestedEvent eventData)
        {
            if (eventData.FittingSessionId == ActiveFittingSessionId)
            {
                base.OnInstrumentSettingsRequerySuggested(eventData);

                // Unlike Initialize, this refreshes charging state in every context; outside REM
                // the value is not used by UpdateEnablePanels.
                UpdateIsBatteryCharging();

                UpdateIsAvailable();
                UpdateEnablePanels();
                UpdateCrosState();
            }
        }

        private void OnCrosReceptionChangedEvent(CrosReceptionChangedEvent e)
        {
            if (e.FittingSessionId == ActiveFittingSessionId)
            {
                UpdateCrosState();
            }
        }

        private void OnBatteryChargingStateChanged(BatteryChargingStateChangedEvent e)
        {
            // Guards against a delivery that arrives when REM context has not been configured.
            if (!isViewModelInRemContext)
            {
                return;
            }

            if (ActiveFittingSessionId.Equals(e.FittingSessionId))
            {
                UpdateIsBatteryCharging();
                UpdateEnablePanels();
            }
        }
        private void UpdateIsBatteryCharging()
        {
            // Without support for fitting in the charger, charging is forced to false, so it never
            // disables panels.
            if (!EvaluateCondition("IsFittingInTheChargerSupported"))
            {
                isBatteryCharging = false;
                return;
            }

            // True if any side reports charging; one charging instrument is enough.
            isBatteryCharging = batteryManager.Value.IsBatteryCharging(ActiveFittingSessionId)
              .Any(charging => charging);
        }

        /// <summary>
        /// Configures the view model.
        /// </summary>
        /// <param name="desiredPanels">Desired Panels.</param>
        /// <param name="helpIdentifier">Help identifier.</param>
        /// <param name="enableOnlyWhenHasInstruments">If true, panels are only enabled when instruments are connected</param>
        /// <param name="availableWithMicMuted">If true, the view is available while the microphone is muted.</param>
        /// <param name="tinnitusButtonAvailable">If true, the tinnitus button is available.</param>
        /// <param name="isRemView">If true, the view is used in REM context.</param>
        /// <param name="placeableParts">placeable parts</param>
        public void Configure(string[] desiredPanels, string helpIdentifier, bool enableOnlyWhenHasInstruments,
           bool availableWithMicMuted, bool tinnitusButtonAvailable, bool isRemView, string graphSelectorViewName,
          Sideable<string> graphViewNames, params string[] placeableParts)
        {
            panels = desiredPanels;
            enableOnlyWhenHasConnectedInstruments = enableOnlyWhenHasInstruments;
            availableWithMicrophoneMuted = availableWithMicMuted;
            IsTinnitusButtonAvailable = tinnitusButtonAvailable;

            // A null or empty parts array adds nothing. Parts are appended, so calling Configure
            // again adds duplicates.
            if (placeableParts?.Length > 0)
            {
                var placeableViewsNameToPlaceableContentConverter = new PlaceableViewsNameToPlaceableContentConverter
                {
                    ContentHostStylePrefix = "Style.ContentControl.Host.",
                    PlacePrefix = "Place.PlaceableContent."
                };

                var convertedPlaceablePartsCollection = placeableViewsNameToPlaceableContentConverter.Convert(placeableParts,
                    typeof(PlaceableContentCollection), null, System.Globalization.CultureInfo.CurrentCulture) as PlaceableContentCollection;

                PlaceableContentCollection.AddRange(convertedPlaceablePartsCollection);
            }

            helpId = helpIdentifier;
            // Must be set before SubscribeToEvents and Initialize, since both branch on it.
            isViewModelInRemContext = isRemView;
            GraphSelectorViewName = graphSelectorViewName;
            GraphViewNames = graphViewNames;
        }
        /// <summary>
        /// Update whether the command button panels are enabled or not.
        /// </summary>
        private void UpdateEnablePanels()
        {
            // Priority order: charging in REM disables panels, then a muted microphone, then the
            // connected-instrument rule.
            if (isViewModelInRemContext && isBatteryCharging.GetValueOrDefault())
            {
                EnablePanels = false;
                return;
            }

            if (isMicrophoneMuted)
            {
                EnablePanels = false;
                return;
            }

            if (enableOnlyWhenHasConnectedInstruments)
            {
                // For REM this means at least one side must be connected; with no sides connected,
                // the panels are disabled.
                EnablePanels = connectSidesInfo.IsAnySideConnected();
            }
            else
            { // E.g. the Menu View is always enabled.
                EnablePanels = true;
            }
        }

        private void UpdateIsAvailable()
        {
            // Side effect: this updates the cached mute flag that UpdateEnablePanels depends on.
            isMicrophoneMuted = tinnitusSupport.Value.IsMicrophoneMuted(ActiveFittingSessionId);
            bool isCoilProgram =
                programInfoProvider.Value.IsCoilOnlyProgram(
                    ProgramManagerHelper.GetActiveProgramTemplate(programManager.Value, ActiveFittingSessionId));

            // If the view is configured as available with the microphone muted, it is always
            // available, even in a coil-only program; otherwise it needs an unmuted microphone and
            // a program that is not coil-only.
            IsAvailable = availableWithMicrophoneMuted || (!isMicrophoneMuted && !isCoilProgram);
        }

        private void UpdateCrosState()
        {

            // A new instance is assigned on every update, so the property setter sees a change
            // each time the state is read.
            IsCrosEnabled = new ObservableSideable<bool>
            {
                Left = crosSupport.Value.GetCROSReception(ActiveFittingSessionId, StrictSide.Left),
                Right = crosSupport.Value.GetCROSReception(ActiveFittingSessionId, StrictSide.Right)
            };
        }
    }
}
