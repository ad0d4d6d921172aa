/*
 * Builds a toggle for the tonal or spoken notification indicator on one side, driven by a trimmer
 * through TrimmerBasedToggleCommand and paired with an IDemoCommand that plays a demo. The on and
 * off values are strings such as "enable_spoken" or "disable_tonal", chosen from the notification
 * type and the current selection. They are recomputed at construction, on Initialize, on trimmer
 * changes and on every RefreshIsChecked. Demo start and completion events for this fitting
 * session, excluding visual demos, drive IsIndicatorPlaying, which blocks execution while a demo
 * plays. Ids, paths, undo/redo keys and label keys are built from the trimmer, unit and group
 * names passed to Factory.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.IndicatorDemonstrationManager;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.BusinessLogic.UndoRedoManager;
using Galmeria.Phoenix.Composition;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Galmeria.Phoenix.CommonUI.Support.Indicators
{
    [Export(typeof(TrimmerBasedNotificationCommandWithDemo), IsSingleton = false)]
    public class TrimmerBasedNotificationCommandWithDemo : TrimmerBasedToggleCommand, IIndicatorDataItem
    {
        private readonly Lazy<IDemoCommand> demoCommand;
        private string onValue;
        private string offValue;
        private readonly string trimmerName;
        private readonly string unitName;
        private readonly string groupName;
        private bool shouldUseSimpleUndoRedo;
        private bool areSidesAlwaysCoupled;
        private readonly KeyValuePair<NotificationType, string> demoIdByType;
        /// <summary>
        /// Passed on to the demo command when Initialize runs.
        /// </summary>
        private readonly CancellationToken cancellationToken;


        [ImportingConstructor]
        public TrimmerBasedNotificationCommandWithDemo(StrictSide side, KeyValuePair<NotificationType, string> demoIdByType, string trimmerName, string unitName, string groupName, CancellationToken cancellationToken,
            bool shouldUseSimpleUndoRedo, bool areSidesAlwaysCoupled, Lazy<ITrimmerManager> trimmerManager, Lazy<IUndoRedoManager> undoRedoManager,
            Lazy<IProgramManager> programManager, Lazy<ISideCouplingManager> sideCouplingManager, Lazy<IEventAggregator> eventAggregator, Lazy<IFittingSupport> fittingSupport,
            Lazy<ISelectionSupport> selectionSupport, Lazy<ISortingService> sortingService, Lazy<IDemoCommand> demoCommand)
            : base(trimmerManager, undoRedoManager, programManager, sideCouplingManager, eventAggregator, fittingSupport, selectionSupport, sortingService, side)
        {
            this.demoCommand = demoCommand;
            this.trimmerName = trimmerName;
            this.unitName = unitName;
            this.groupName = groupName;
            this.cancellationToken = cancellationToken;
            this.areSidesAlwaysCoupled = areSidesAlwaysCoupled;
            this.shouldUseSimpleUndoRedo = shouldUseSimpleUndoRedo;
            this.demoIdByType = demoIdByType;

            // Computed here so that OnValue and OffValue are not null before the first Initialize.
            SetupOnOffValues(demoIdByType);

            // Example: key SpokenNotification gives Id
            // "SpokenNotification.Type.SpokenNotification" and label key
            // "String.Indicators.SpokenNotification.Type.SpokenNotification".
            this.Id = $@"SpokenNotification.Type.{demoIdByType.Key}";

            ((UIDataItem)this.ToggleCommand).LabelKey = "String.Indicators." + this.Id;
            this.CanChangeSelection = true;
        }

        public UICommand DemoCommand
        {
            get { return this.demoCommand.Value.Command; }
        }

        public string DemoType
        {
            get { return this.demoCommand.Value.DemoType; }
        }

        public bool IsIndicatorPlaying
        {
            get { return this.GetBackingValue<bool>(); }
            set { this.SetBackingValue(value); }
        }

        /// <summary>
        /// The demo command receives IsAvailable as it stands after the base Initialize call. The
        /// on and off values are then recomputed against the current selection.
        /// </summary>
        public void Initialize(SideCouplingData sideCouplingData)
        {
            this.Initialize();
            this.demoCommand.Value.Initialize(this.demoIdByType, this.Side.Value, this.cancellationToken, this.IsAvailable);
            this.SetupOnOffValues(this.demoIdByType);
        }

        protected override bool IsTrimmerAvailable(Trimmer trimmer)
        {
            var trimmerType = this.demoIdByType.Key.ToString();

            // Maps the type to a substring that some possible value must contain; for example,
            // tonal needs a value such as "enable_tonal". Visual and all other types map to an
            // empty string, which every string contains, so for them any non-empty PossibleValues
            // together with base availability is enough.
            switch (this.demoIdByType.Key)
            {
                case NotificationType.TonalNotification:
                    trimmerType = "tonal";
                    break;
                case NotificationType.SpokenNotification:
                    trimmerType = "spoken";
                    break;
                case NotificationType.VisualNotification:
                default:
                    trimmerType = string.Empty;
                    break;
            }

            return base.IsTrimmerAvailable(trimmer) && this.PossibleValues.Any(possibleValue => possibleValue.Contains(trimmerType));
        }

        public override string Path
        {
            get { return TrimmerPath.Create(Phoenix.BusinessLogic.SystemPart.Instruments, this.Side, this.UnitName, this.TrimmerName); }
        }

        protected override string OtherSidePath
        {
            get { return TrimmerPath.Create(Phoenix.BusinessLogic.SystemPart.Instruments, this.Side.Value.Flip(), this.UnitName, this.TrimmerName); }
        }

        /// <summary>
        /// Example: trimmer "X" with value "enable_spoken" gives "X.enable_spoken". CanExecute,
        /// Execute and RefreshIsChecked match these ids against the commands in Items.
        /// </summary>
        protected override string GetId(string value)
        {
            return this.TrimmerName + "." + value;
        }

        protected override string UnitName
        {
            get { return this.unitName; }
        }

        protected override string TrimmerName
        {
            get { return this.trimmerName; }
        }

        protected override string UndoRedoFormatKey
        {
            get
            {
                // With simple undo/redo off, a generic format key is used. With it on, the key
                // names the group and trimmer, and UndoRedoLabelKey then returns null.
                if (!shouldUseSimpleUndoRedo)
                {
                    return $"String.UndoRedo.Format(Value)";
                }

                return $"String.UndoRedo.{this.groupName}.{this.TrimmerName}.Format(Value)";
            }
        }
        protected override string UndoRedoLabelKey
        {
            get
            {
                var suffix = string.Empty;
                // Example: group "G" with trimmer "FlightModeX", on a selection of generation 7.0
                // or later and with simple undo/redo off, gives
                // "String.UndoRedo.G.FlightModeX.FromGen7".
                if (this.TrimmerName.Contains("FlightMode") && this.SelectionSupport.Value.IsSelectedHiGenerationOrLater(new Version(7, 0)))
                {
                    suffix = ".FromGen7";
                }

                if (!shouldUseSimpleUndoRedo)
                {
                    return $"String.UndoRedo.{this.groupName}.{this.TrimmerName}{suffix}";
                }
                return null;
            }
        }
        protected override string GetValueLabelKey(string value)
        {
            // Example: label key "String.Indicators.SpokenNotification.Type.SpokenNotification"
            // with value "enable_spoken" gives that key followed by ".enable_spoken".
            return FormattableString.Invariant($"{((UIDataItem) this.ToggleCommand).LabelKey}.{value}");
        }

        protected override bool AreSidesAlwaysCoupled
        {
            get { return areSidesAlwaysCoupled; }
        }

        protected override void OnTrimmerChanged(TrimmerChangedEvent eventData)
        {
            base.OnTrimmerChanged(eventData);

            // Recomputed after the base handling, because the change may have altered the selected
            // item.
            this.SetupOnOffValues(this.demoIdByType);
        }

        protected override string OnValue
        {
            get { return onValue; }
        }

        protected override string OffValue
        {
            get { return offValue; }
        }

        protected override bool CanExecute()
        {
            // Requires a UICommand in Items whose id matches the on value and no demo in progress.
            // SingleOrDefault throws if two commands share that id.
            return this.Items.OfType<UICommand>().SingleOrDefault(command => command.Id == this.GetId(this.onValue)) != null && !this.IsIndicatorPlaying;
        }

        protected override void Execute()
        {
            // Running again while the on command is already selected does nothing, so this never
            // toggles back to the off value.
            if (this.SelectedItem?.Id == this.GetId(this.onValue))
            {
                return;
            }

            var selectedCommand = this.Items.OfType<UICommand>().SingleOrDefault(command => command.Id == this.GetId(this.onValue));
            this.SelectedItem = selectedCommand;
            selectedCommand?.Execute(null);
        }

        protected override void RefreshIsChecked()
        {
            SetupOnOffValues(this.demoIdByType);
            // Checked when the selection matches either the on or the off id. Example: on a spoken
            // item, a selected "X.disable_spoken" counts as checked.
            this.ToggleCommand.IsChecked = this.SelectedItem?.Id == this.GetId(this.OnValue) || this.SelectedItem?.Id == this.GetId(this.OffValue);
            this.ToggleCommand.Refresh();
        }

        public override void SubscribeToEvents()
        {
            base.SubscribeToEvents();
            this.demoCommand.Value.SubscribeToEvents();
            SubscribeToEvent<IndicatorDemoCompletedEvent>(OnIndicatorDemoCompleted);
            SubscribeToEvent<IndicatorDemoStartedEvent>(OnIndicatorDemoStarted);
        }

        public override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();
            this.demoCommand.Value.UnsubscribeFromEvents();
            UnsubscribeFromEvent<IndicatorDemoCompletedEvent>(OnIndicatorDemoCompleted);
            UnsubscribeFromEvent<IndicatorDemoStartedEvent>(OnIndicatorDemoStarted);
        }

        public string IndicatorLabel()
        {
            return ToggleCommand.Label;
        }

        private void OnIndicatorDemoCompleted(IndicatorDemoCompletedEvent indicatorDemoCompletedEvent)
        {
            // Events from other fitting sessions and visual demos are ignored. Completion clears
            // the playing flag and refreshes the toggle.
            if (this.FittingSupport.Value.SessionId != indicatorDemoCompletedEvent.FittingSessionId ||
                indicatorDemoCompletedEvent.IsVisual)
            {
                return;
            }

            this.IsIndicatorPlaying = false;
            this.RefreshIsChecked();
        }

        private void OnIndicatorDemoStarted(IndicatorDemoStartedEvent indicatorDemoCompletedEvent)
        {
            if (indicatorDemoCompletedEvent.FittingSessionId != this.FittingSupport.Value.SessionId ||
                indicatorDemoCompletedEvent.IsVisual)
            {
                return;
            }

            this.IsIndicatorPlaying = true;
            RefreshIsChecked();
        }

        private void SetupOnOffValues(KeyValuePair<NotificationType, string> demoIdByType)
        {
            // With a selection, the on value follows whether the selected id contains "enable".
            // Example: a selected "X.disable_tonal" on a tonal item makes both on and off
            // "disable_tonal". Any type other than spoken uses the tonal strings.
            if (this.SelectedItem != null)
            {
                var value = this.SelectedItem.Id.Contains("enable");
                onValue = demoIdByType.Key == NotificationType.SpokenNotification
                    ? value ? "enable_spoken" : "disable_spoken"
                    : value ? "enable_tonal" : "disable_tonal";

                offValue = demoIdByType.Key == NotificationType.SpokenNotification ? "disable_spoken" : "disable_tonal";
            }
            else
            {
                onValue = demoIdByType.Key == NotificationType.SpokenNotification ? "enable_spoken" : "enable_tonal";
                offValue = demoIdByType.Key == NotificationType.SpokenNotification ? "disable_spoken" : "disable_tonal";

            }


        }

        /// <summary>
        /// The caller supplies the per-item arguments and the container supplies the services.
        /// areSidesAlwaysCoupled defaults to false.
        /// </summary>
        [ImportingFactory]
        public delegate TrimmerBasedNotificationCommandWithDemo Factory(StrictSide side,
            KeyValuePair<NotificationType, string> demoIdByType, string trimmerName, string unitName,
            string groupName, CancellationToken cancellationToken, bool shouldUseSimpleUndoRedo, bool areSidesAlwaysCoupled = false);
    }
}
