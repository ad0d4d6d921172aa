/*
 * Extends the audible indicators view model with per-side CROS indicator groups, a CROS beep
 * signal section and a settings toggle command. Initialize runs the base setup and then
 * InitializeCROS, which builds fresh CROS item arrays for every side and wraps them in
 * CrosSettings and CrosBeepsSignal. UpdateCROS then decides which side shows them. UpdateCROS runs
 * again on each instrument settings requery and each connected sides change, so availability
 * follows monaural CROS reception on the first available side. When sides change, newly
 * disconnected sides also lose their language selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.IndicatorDemonstrationManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.Indicators;
using Galmeria.Phoenix.CommonUI.Support.Tinnitus;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.ButtonsAndIndicators.Beeps
{
    [Export(typeof(BeepsGenieViewModel), IsSingleton = false)]
    public class BeepsGenieViewModel : AudibleIndicatorsViewModel
    {
        /// <summary>
        /// Held lazily and read only inside UpdateCROS to ask whether the fitted side has CROS
        /// reception.
        /// </summary>
        private readonly Lazy<ICROSSupport> crosSupport;
        private readonly string beepSignalGroup = "BeepSignal";
        private readonly string volumeControlGroup = "VolumeControl";
        private readonly string batteryLowGroup = "BatteryLow";
        private readonly string otherGroup = "Other";
        /// <summary>
        /// Group header key pattern; for example, "VolumeControl" gives
        /// "String.Beeps.VolumeControl.Header", and CROS groups append ".Cros".
        /// </summary>
        private readonly string groupHeaderFormat = "String.Beeps.{0}.Header";
        /// <summary>
        /// Item label key pattern taking group and item; for example, ("BeepSignal",
        /// "IndicatorLevel") gives "String.Beeps.BeepSignal.IndicatorLevel".
        /// </summary>
        private readonly string itemLabelFormat = "String.Beeps.{0}.{1}";
        /// <summary>
        /// Per-side arrays of the CROS indicator groups; the same objects are placed into
        /// CrosSettings, so toggling their IsAvailable changes what CrosSettings shows.
        /// </summary>
        private readonly Sideable<HierarchicalUIData[]> crosIndicators = new Sideable<HierarchicalUIData[]>();
        /// <summary>
        /// Per-side arrays of the CROS frequency and level selectors that back CrosBeepsSignal.
        /// </summary>
        private readonly Sideable<HierarchicalUIData[]> crosIndicatorsBeepSignal = new Sideable<HierarchicalUIData[]>();

        public ObservableSideable<HierarchicalUIData> CrosBeepsSignal { get; } =
            new ObservableSideable<HierarchicalUIData>();
        public ObservableSideable<HierarchicalUIData> CrosSettings { get; } =
            new ObservableSideable<HierarchicalUIData>();
        /// <summary>
        /// True only on the side opposite a monaural fitted side that reports CROS reception; false
        /// on both sides otherwise.
        /// </summary>
        public ObservableSideable<bool> HasCros { get; } =
            new ObservableSideable<bool>();

        [ImportingConstructor]
        public BeepsGenieViewModel(Lazy<ITinnitusSupport> tinnitusSupport,
                                   IViewModelSupport viewModelSupport,
                                   Lazy<ISelectionSupport> selectionSupport,
                                   Lazy<IFittingSupport> fittingSupport,
                                   SideCouplingData.Factory sideCouplingDataFactory,
                                   Lazy<ICROSSupport> crosSupport,
                                   Lazy<ISpokenNotificationManager> spokenNotificationManager,
                                   Lazy<ISpokenNotificationDduPackageManager> spokenNotificationDduPackageManager,
                                   IndicatorToggleCommandWithDemo.Factory indicatorToggleCommandFactory,
                                   IndicatorOptionCommand.Factory indicatorOptionCommandFactory,
                                   AudibleIndicatorSettings.Factory audibleIndicatorSettingsFactory)
            : base(tinnitusSupport,
                   viewModelSupport,
                   selectionSupport,
                   fittingSupport,
                   spokenNotificationManager,
                   spokenNotificationDduPackageManager,
                   sideCouplingDataFactory,
                   indicatorToggleCommandFactory,
                   indicatorOptionCommandFactory,
                   audibleIndicatorSettingsFactory)
        {
            this.crosSupport = crosSupport;
        }

        /// <summary>
        /// Stored through the base backing-value mechanism so that assigning it in AddCommands goes
        /// through SetBackingValue.
        /// </summary>
        public IUICommand AudibleSettingsToggleCommand
        {
            get { return GetBackingValue<IUICommand>(nameof(AudibleSettingsToggleCommand)); }
            private set { SetBackingValue(value, nameof(AudibleSettingsToggleCommand)); }
        }
        public override void Initialize()
        {
            // Base setup runs first; InitializeCROS then fills the CROS collections that
            // UpdateCROS reads by side.
            base.Initialize();
            InitializeCROS();
        }

        protected override void SubscribeToEvents()
        {
            base.SubscribeToEvents();

            // Connected side changes re-evaluate CROS availability and clear language selections
            // of disconnected sides.
            SubscribeToEvent<ConnectedSidesChangedEvent>(OnConnectedSidesChanged);
        }

        protected override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();

            UnsubscribeFromEvent<ConnectedSidesChangedEvent>(OnConnectedSidesChanged);
        }

        protected override void OnInstrumentSettingsRequerySuggested(InstrumentSettingsRequerySuggestedEvent e)
        {
            base.OnInstrumentSettingsRequerySuggested(e);

            // Re-evaluates CROS availability after each requery, since CROS reception belongs to
            // the instrument settings.
            UpdateCROS();
        }

        protected override void AddCommands()
        {
            base.AddCommands();

            CreateAudibleSettingsCommand();
        }

        private void OnConnectedSidesChanged(ConnectedSidesChangedEvent e)
        {
            // Spoken notification data is rebuilt and CROS re-evaluated before disconnected sides
            // are handled.
            InitializeSimpleSpokenNotificationData();
            UpdateCROS();

            var disconnectedSides = e.NewlyDisconnectedSides();
            // A null result means there is nothing to clear, so the method stops after the
            // refresh.
            if (disconnectedSides == null) { return; }

            disconnectedSides.ForEach(side =>
            {
                // Sides absent from LanguageSelection are skipped, because indexing them is not
                // part of its shown use.
                if (!AudibleIndicatorSettings.LanguageSelection.Sides.Contains(side)) { return; }
                // A disconnected side can no longer take a language choice, so the selector is
                // disabled and its selection cleared.
                AudibleIndicatorSettings.LanguageSelection[side].IsEnabled = false;
                AudibleIndicatorSettings.LanguageSelection[side].SelectedItem = null;
            });
        }

        private void CreateAudibleSettingsCommand()
        {
            // Execute does nothing and CanExecute is always true; the command carries only an Id,
            // label key and graphic key for the view.
            AudibleSettingsToggleCommand = new UICommand(() => { }, () => true)
            {
                Id = "AudibleIndicatorSettingsId",
                LabelKey = "String.Beeps.AudibleSettings.Header",
                GraphicKey = "GraphSettings"
            };
        }

        private void InitializeCROS()
        {
            // Each side gets its own newly created items, so the availability set for one side
            // never touches the other side's objects.
            foreach (var side in Sides)
            {
                crosIndicators.Assign(side, CreateCrosIndicatorsSide());

                CrosSettings[side] = new HierarchicalUIData();
                CrosSettings[side].Items.AddRange(crosIndicators.Value(side));

                crosIndicatorsBeepSignal.Assign(side, CreateCrosBeepSignalSide());
                // Unlike CrosSettings, the beep signal container is a GroupedHierarchicalUIData.
                CrosBeepsSignal[side] = new GroupedHierarchicalUIData();
                CrosBeepsSignal[side].Items.AddRange(crosIndicatorsBeepSignal.Value(side));
            }

            // Applies the initial availability once both sides' collections exist.
            UpdateCROS();
        }

        /// <summary>
        /// Relies on InitializeCROS having filled crosIndicators, CrosSettings and CrosBeepsSignal
        /// for both the chosen side and its flip.
        /// </summary>
        private void UpdateCROS()
        {
            // Uses the first available side, or the enum default when none is available.
            var side = SelectionSupport.Value.AvailableSides.FirstOrDefault();
            // CROS counts only when the fitting is monaural and the session reports CROS reception
            // on that side. For example, monaural Left with reception gives HasCros Left false and
            // Right true.
            var crosOnSide = SelectionSupport.Value.IsMonaural && crosSupport.Value.GetCROSReception(((IProvideFittingSession)FittingSupport.Value).SessionId, side);

            if (crosOnSide)
            {
                HasCros[side] = false;
                HasCros[side.Flip()] = true;
            }
            else
            {
                HasCros[StrictSide.Left] = false;
                HasCros[StrictSide.Right] = false;
            }

            // The fitted side never shows CROS items; all of its CROS entries are marked
            // unavailable.
            foreach (var item in crosIndicators.Value(side))
            {
                item.IsAvailable = false;
            }

            CrosSettings[side].IsAvailable = false;
            CrosBeepsSignal[side].IsAvailable = false;

            // The opposite side shows the CROS items only when crosOnSide is true; in the Left
            // example, the Right groups become available.
            foreach (var item in crosIndicators.Value(side.Flip()))
            {
                item.IsAvailable = crosOnSide;
            }

            CrosSettings[side.Flip()].IsAvailable = crosOnSide;
            CrosBeepsSignal[side.Flip()].IsAvailable = crosOnSide;

            // The opposite side's regular beep signal is hidden while CROS is active, and
            // otherwise follows IsAnySideAvailable for that side.
            BeepsSignal[side.Flip()].IsAvailable = !crosOnSide && IsAnySideAvailable(side.Flip());
        }

        /// <summary>
        /// Builds two single-option selectors, each with its only option already selected:
        /// frequency "High" and level "Normal".
        /// </summary>
        private HierarchicalUIData[] CreateCrosBeepSignalSide()
        {
            var beepSignalCrosFrequency = new UICommand
            {
                Id = "High",
                LabelKey = string.Format(itemLabelFormat, beepSignalGroup, "IndicatorFrequency.High")
            };
            // The frequency label key resolves to "String.Beeps.BeepSignal.IndicatorFrequency".
            var beepSignalCros = new HierarchicalUIData
            {
                Id = "IndicatorFrequency.Cros",
                LabelKey = string.Format(itemLabelFormat, beepSignalGroup, "IndicatorFrequency"),
                SelectedItem = beepSignalCrosFrequency,
                IsEnabled = true
            };
            beepSignalCros.Items.Add(beepSignalCrosFrequency);

            // The Id is "Normal" while its label uses the "IndicatorLevel.Medium" key.
            var beepSignalCrosLevelItem = new UICommand
            {
                Id = "Normal",
                LabelKey = string.Format(itemLabelFormat, beepSignalGroup, "IndicatorLevel.Medium")
            };
            var beepSignalCrosLevel = new HierarchicalUIData
            {
                Id = "IndicatorLevel.Cros",
                LabelKey = string.Format(itemLabelFormat, beepSignalGroup, "IndicatorLevel"),
                SelectedItem = beepSignalCrosLevelItem,
                IsEnabled = true
            };
            beepSignalCrosLevel.Items.Add(beepSignalCrosLevelItem);
            return new[] { beepSignalCros, beepSignalCrosLevel };

        }
        /// <summary>
        /// Builds three CROS groups in fixed order: volume control with three items, battery low
        /// with two and other with one. The groups are returned as the base array type.
        /// </summary>
        private HierarchicalUIData[] CreateCrosIndicatorsSide()
        {
            var list = new List<GroupedHierarchicalUIData>();

            var volumeControlCros = new GroupedHierarchicalUIData
            {
                Id = volumeControlGroup,
                LabelKey = string.Format(groupHeaderFormat, volumeControlGroup) + ".Cros"
            };

            var volumeControl = new UIDataItem
            {
                LabelKey = string.Format(itemLabelFormat, volumeControlGroup, "PreferredVolumeControlOnOff.Cros"),
                Id = "PreferredVolumeControlOnOff.Cros"
            };
            volumeControlCros.Items.Add(volumeControl);

            var volumeControlLimit = new UIDataItem
            {
                LabelKey = string.Format(itemLabelFormat, volumeControlGroup, "VolumeControlLimitOnOff.Cros"),
                Id = "VolumeControlLimitOnOff.Cros"
            };
            volumeControlCros.Items.Add(volumeControlLimit);

            var volumeControlClick = new UIDataItem
            {
                LabelKey = string.Format(itemLabelFormat, volumeControlGroup, "VolumeControlClickOnOff.Cros"),
                Id = "VolumeControlClickOnOff.Cros"
            };
            volumeControlCros.Items.Add(volumeControlClick);
            list.Add(volumeControlCros);

            var batterylowCros = new GroupedHierarchicalUIData
            {
                Id = batteryLowGroup,
                LabelKey = string.Format(groupHeaderFormat, batteryLowGroup) + ".Cros"
            };

            var batteryPreWarning = new UIDataItem
            {
                LabelKey = string.Format(itemLabelFormat, batteryLowGroup, "BatteryPreWarningBeepOnOff.Cros"),
                Id = "BatteryPreWarningBeepOnOff.Cros"
            };
            batterylowCros.Items.Add(batteryPreWarning);

            var batteryFinalWarning = new UIDataItem
            {
                LabelKey = string.Format(itemLabelFormat, batteryLowGroup, "BatteryFinalWarningBeepOnOff.Cros"),
                Id = "BatteryFinalWarningBeepOnOff.Cros"
            };
            batterylowCros.Items.Add(batteryFinalWarning);
            list.Add(batterylowCros);

            var otherCros = new GroupedHierarchicalUIData
            {
                Id = otherGroup,
                LabelKey = string.Format(groupHeaderFormat, otherGroup) + ".Cros"
            };

            var errorModeBeep = new UIDataItem
            {
                LabelKey = string.Format(itemLabelFormat, otherGroup, "ErrorModeBeepAvailable.Cros"),
                Id = "ErrorModeBeepAvailable.Cros"
            };
            otherCros.Items.Add(errorModeBeep);
            list.Add(otherCros);

            return list.ToArray();
        }
    }
}
