/*
 * Drives the visual indicators page from four static sections: state, volume control, warning and
 * other. Each section lists blinking-indicator trimmers together with their demonstration ids for
 * the base view model to use. The static constructor builds the sections once and all instances
 * share them. Because of that, Initialize's change to the flight mode item also affects other
 * instances. IsEnabled is only meaningful after Initialize, which sets it from an availability
 * condition and raises IsEnabledChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Galmeria.Phoenix.BusinessLogic.IndicatorDemonstrationManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.Indicators;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.ButtonsAndIndicators.VisualIndicators
{
    [Export(typeof(VisualIndicatorsViewModel), IsSingleton = false)]
    public class VisualIndicatorsViewModel : IndicatorsViewModelBase, IContentAware
    {
        #region Fields

        private bool isEnabled;

        /// <summary>
        /// Shared by all instances and assigned only in the static constructor.
        /// </summary>
        private static readonly IndicatorSection StateIndicatorsSection;
        private static readonly IndicatorSection VolumeControlIndicatorsSection;
        private static readonly IndicatorSection WarningIndicatorsSection;
        private static readonly IndicatorSection OtherIndicatorsSection;

        #endregion Fields

        #region Constructors

        static VisualIndicatorsViewModel()
        {
            // The continuous blinking item is the only item in any section with no demonstration
            // id. This section also passes null as its fourth argument, where the other sections
            // pass a blinking description key.
            var stateSection = new IndicatorSection(
                    "VisualIndicators",
                    "IndicatorVisual",
                    "State",
                    null)
                .AddItem(new IndicatorId { TrimmerName = "ContinuousBlinkingOnOff" });

            StateIndicatorsSection = stateSection
                .AddItem(new IndicatorId { TrimmerName = "ProgramBlinkingOnOff", DemoIdByType = { { NotificationType.IndicatorDemonstration, "ProgramBlinking" } } })
                .AddItem(new IndicatorId { TrimmerName = "MuteBlinkingOnOff", DemoIdByType = { { NotificationType.IndicatorDemonstration, "MuteBlinking" } } })
                .AddItem(new IndicatorId { TrimmerName = "FlightModeBlinkingOnOff", DemoIdByType = { { NotificationType.IndicatorDemonstration, "FlightModeBlinking" } } });

            VolumeControlIndicatorsSection = new IndicatorSection(
                    "VisualIndicators",
                    "IndicatorVisual",
                    "VolumeControl",
                    "String.VisualIndicators.State.Blinking.OneCycle")
                .AddItem(new IndicatorId { TrimmerName = "PreferredVolumeControlBlinkingOnOff", DemoIdByType = { { NotificationType.IndicatorDemonstration, "PreferredVolumeControlBlinking" } } })
                .AddItem(new IndicatorId { TrimmerName = "VolumeControlLimitBlinkingOnOff", DemoIdByType = { { NotificationType.IndicatorDemonstration, "VolumeControlLimitBlinking" } } })
                .AddItem(new IndicatorId { TrimmerName = "VolumeControlStepBlinkingOnOff", DemoIdByType = { { NotificationType.IndicatorDemonstration, "VolumeControlStepBlinking" } } });

            var warningSection = new IndicatorSection("VisualIndicators", "IndicatorVisual", "Warning", "String.VisualIndicators.State.Blinking.Repeated")
                                 .AddItem(new IndicatorId { TrimmerName = "BatteryPreWarningBlinkingOnOff", DemoIdByType = { { NotificationType.IndicatorDemonstration, "BatteryPreWarningBlinking" } } })
                                 .AddItem(new IndicatorId { TrimmerName = "ErrorModeBlinkingOnOff", DemoIdByType = { { NotificationType.IndicatorDemonstration, "ErrorModeBlinking" } } });

            WarningIndicatorsSection = warningSection;

            var otherSection = new IndicatorSection("VisualIndicators", "IndicatorVisual", "Other", "String.VisualIndicators.State.Blinking.OneCycle")
                               .AddItem(new IndicatorId { TrimmerName = "StartupBlinkingOnOff", DemoIdByType = { { NotificationType.IndicatorDemonstration, "StartupBlinking" } } })
                               .AddItem(new IndicatorId { TrimmerName = "ShutdownBlinkingOnOff", DemoIdByType = { { NotificationType.IndicatorDemonstration, "ShutdownBlinking" } } });
            
            OtherIndicatorsSection = otherSection;
        }

        [ImportingConstructor]
        public VisualIndicatorsViewModel(IViewModelSupport viewModelSupport, Lazy<ISelectionSupport> selectionSupport, Lazy<IFittingSupport> fittingSupport, Lazy<ISpokenNotificationManager> spokenNotificationManager, SideCouplingData.Factory sideCouplingDataFactory, IndicatorToggleCommandWithDemo.Factory indicatorToggleCommandWithDemoFactory, IndicatorOptionCommand.Factory indicatorOptionCommandFactory)
            : base(viewModelSupport, selectionSupport, fittingSupport, spokenNotificationManager, sideCouplingDataFactory, indicatorToggleCommandWithDemoFactory, indicatorOptionCommandFactory)
        {
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Yields the sections in a fixed order: state, volume control, warning, other. Each
        /// enumeration returns the same static instances.
        /// </summary>
        protected override IEnumerable<IndicatorSection> TrimmerConstants
        {
            get
            {
                yield return StateIndicatorsSection;
                yield return VolumeControlIndicatorsSection;
                yield return WarningIndicatorsSection;
                yield return OtherIndicatorsSection;
            }
        }

        public override void Initialize()
        {
            // SingleOrDefault throws if more than one item has this trimmer name. The static setup
            // adds this name only once.
            var flightModeBlinkingOnOff = StateIndicatorsSection.Items.SingleOrDefault(x => x.TrimmerName == "FlightModeBlinkingOnOff");
            if (flightModeBlinkingOnOff != null)
            {
                // Reset first so that a key set by an earlier Initialize, on any instance since
                // the item is shared, does not persist when the selected instrument is older than
                // generation 7.0.
                flightModeBlinkingOnOff.DescriptionKey = null;

                if (SelectionSupport.Value.IsSelectedHiGenerationOrLater(new Version(7, 0)))
                {
                    flightModeBlinkingOnOff.DescriptionKey = "String.VisualIndicators.State.FlightModeBlinkingOnOff.InfoIcon.Description";
                }
            }

            // The description key is settled before base.Initialize, so the base initialization
            // sees the final value.
            base.Initialize();

            // Copies the availability condition at this moment only. If the condition changes
            // later, IsEnabled does not follow until Initialize runs again.
            this.IsEnabled = this.HasContentToShow;
        }

        public override string HelpId => "Help.61_EndFitting_ButtonsIndicators_VisualIndicators";

        public bool HasContentToShow
        {
            // Evaluates the named condition again on every read.
            get { return this.EvaluateCondition("IsVisualIndicatorsAvailable"); }
        }

        public bool IsEnabled
        {
            get { return this.isEnabled; }
            // There is no equality check, so every assignment notifies subscribers, including one
            // that repeats the current value.
            set
            {
                this.isEnabled = value;

                this.IsEnabledChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        #endregion Properties

        #region Events

        public event EventHandler IsEnabledChanged;

        #endregion Events
    }
}
