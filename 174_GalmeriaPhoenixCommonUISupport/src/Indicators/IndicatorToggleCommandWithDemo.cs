/*
 * Drives a two-state toggle bound to one trimmer, identified by unit, group, section and trimmer
 * name, and also owns a list of per-notification-type child commands and a demo command. The
 * constructor derives the Id and label key, creates a hidden info icon and builds the children.
 * When the unit is "EndUserSettings" it builds trimmer-based children, and for the battery
 * pre-warning beep trimmer it builds UTL-based ones. Initialize(SideCouplingData) stores the
 * coupling data and then runs base initialization, on/off value detection, the flight mode label
 * adjustment, child initialization and demo setup, in that order. For the end-user-settings unit,
 * CanExecute and Execute act on the item for the opposite value instead of using the base
 * behaviour.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.IndicatorDemonstrationManager;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.BusinessLogic.UndoRedoManager;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI.Support.Indicators
{
    [Export(IsSingleton = false)]
    public class IndicatorToggleCommandWithDemo : TrimmerBasedToggleCommand, IIndicatorDataItem
    {
        private readonly string trimmerName;
        private readonly string unitName;
        private readonly string groupName;
        private readonly string sectionName;
        private readonly bool areSidesAlwaysCoupled;
        private readonly bool shouldUseSimpleUndoRedo;

        /// <summary>
        /// Filled once in the constructor with at most one child per entry of demoIdByType. Later
        /// lifecycle calls only iterate over it.
        /// </summary>
        public ObservableCollection<IIndicatorDataItem> NotificationCommands { get; } = [];

        private readonly string descriptionKey;
        /// <summary>
        /// Set only by Initialize(SideCouplingData). The parameterless Initialize passes whatever
        /// is stored here to the children, which is null if the overload was never called.
        /// </summary>
        private SideCouplingData sideCouplingData;
        private readonly Dictionary<NotificationType, string> demoIdByType;
        private readonly Lazy<IDemoCommand> demoCommand;
        private readonly UtlBasedNotificationCommandWithDemo.Factory utlBasedNotificationCommandWithDemoFactory;
        private readonly TrimmerBasedNotificationCommandWithDemo.Factory trimmerBasedNotificationCommandWithDemoFactory;
        private readonly CancellationToken cancellationToken;
        /// <summary>
        /// Default pair. For end-user-settings units, SetupOnOffValue may replace it with the
        /// spoken or tonal pair, and OnValue and OffValue return whatever is stored.
        /// </summary>
        private string onValue = "Enable";
        private string offValue = "Disable";

        [ImportingConstructor]
        public IndicatorToggleCommandWithDemo(StrictSide side, Dictionary<NotificationType, string> demoIdByType, string trimmerName, string unitName, string groupName,
            string sectionName, CancellationToken cancellationToken, string descriptionKey, bool areSidesAlwaysCoupled, bool shouldUseSimpleUndoRedo,
            Lazy<ITrimmerManager> trimmerManager, Lazy<IUndoRedoManager> undoRedoManager, Lazy<IProgramManager> programManager,
            Lazy<ISideCouplingManager> sideCouplingManager, Lazy<IEventAggregator> eventAggregator, Lazy<IFittingSupport> fittingSupport,
            Lazy<ISelectionSupport> selectionSupport, Lazy<ISortingService> sortingService, Lazy<IDemoCommand> demoCommand,
            UtlBasedNotificationCommandWithDemo.Factory utlBasedNotificationCommandWithDemoFactory,
            TrimmerBasedNotificationCommandWithDemo.Factory trimmerBasedNotificationCommandWithDemoFactory) :
            base(trimmerManager, undoRedoManager, programManager, sideCouplingManager, eventAggregator, fittingSupport, selectionSupport, sortingService, side)
        {
            this.demoIdByType = demoIdByType;
            this.trimmerName = trimmerName;
            this.unitName = unitName;
            this.groupName = groupName;
            this.sectionName = sectionName;
            this.cancellationToken = cancellationToken;
            this.areSidesAlwaysCoupled = areSidesAlwaysCoupled;
            this.shouldUseSimpleUndoRedo = shouldUseSimpleUndoRedo;
            this.demoCommand = demoCommand;
            this.utlBasedNotificationCommandWithDemoFactory = utlBasedNotificationCommandWithDemoFactory;
            this.trimmerBasedNotificationCommandWithDemoFactory = trimmerBasedNotificationCommandWithDemoFactory;
            this.descriptionKey = descriptionKey;
            // TrimmerName reads the field assigned just above, so it is already set. For example,
            // section "Beeps" and trimmer "X" give "Beeps.X".
            Id = this.sectionName + "." + TrimmerName;
            DescriptionKey = this.descriptionKey;
            // For example, group "Indicators", section "Beeps" and trimmer "X" give
            // "String.Indicators.Beeps.X". InitializeFlightModeLabel may later append ".FromGen7",
            // and GetValueLabelKey builds value labels from this key.
            ToggleCommand.LabelKey = $"String.{this.groupName}.{this.sectionName}.{TrimmerName}";
            CanChangeSelection = true;
            IsOppositeSideAvailable = false;
            // The icon starts hidden and disabled. UseInfoIcon is what reveals it.
            CreateInfoIcon();
            CreateNotificationCommands();
        }

        /// <summary>
        /// Gates the children: InitializeNotificationCommands marks every child unavailable when
        /// this is false.
        /// </summary>
        public bool IsSpokenNotificationSupported => SelectionSupport.Value.IsSelectedHiGenerationOrLater(new Version(6, 0));

        public bool IsOppositeSideAvailable
        {
            get => GetBackingValue<bool>("IsOppositeSideAvailable");
            set => SetBackingValue(value, "IsOppositeSideAvailable");
        }

        /// <summary>
        /// CanCoupleOtherSide returns the negation of this flag.
        /// </summary>
        public bool ForceDisableSideCoupling { get; set; }

        public void Initialize(SideCouplingData sideCouplingData)
        {
            // Must be stored before Initialize runs, because InitializeNotificationCommands hands
            // this field to every child.
            this.sideCouplingData = sideCouplingData;
            Initialize();
        }

        public override void Initialize()
        {
            base.Initialize();

            // Demo setup runs last because it counts available children, and
            // InitializeNotificationCommands may have just marked them all unavailable.
            SetupOnOffValue();
            InitializeFlightModeLabel();
            InitializeNotificationCommands();
            InitializeDemoCommand();
        }

        public override void SubscribeToEvents()
        {
            base.SubscribeToEvents();
            demoCommand.Value.SubscribeToEvents();
            foreach (IIndicatorDataItem notificationCommand in NotificationCommands)
            {
                notificationCommand.SubscribeToEvents();
            }
        }

        public override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();
            demoCommand.Value.UnsubscribeFromEvents();
            foreach (IIndicatorDataItem notificationCommand in NotificationCommands)
            {
                notificationCommand.UnsubscribeFromEvents();
            }
        }

        public string IndicatorLabel()
        {
            return ToggleCommand.Label;
        }

        protected override void OnTrimmerChanged(TrimmerChangedEvent e)
        {
            // Events from other fitting sessions are ignored. For the current session, the on/off
            // pair is re-derived after the base handler processes the new value.
            if (e.FittingSessionId != FittingSupport.Value.SessionId)
            {
                return;
            }

            base.OnTrimmerChanged(e);
            SetupOnOffValue();
        }

        protected override string TrimmerName => trimmerName;

        /// <summary>
        /// Example: with simple undo/redo, group "G", a trimmer containing "FlightMode" and
        /// generation 7.0 or later selected, the result is
        /// "String.UndoRedo.G.FlightMode.FromGen7.Format(Value)". Without simple undo/redo, it is
        /// the shared generic format key.
        /// </summary>
        protected override string UndoRedoFormatKey
        {
            get
            {
                var addText = string.Empty;

                // Workaround setting flightmode begins with 'On' not 'On.FromGen7'
                if (TrimmerName.Contains("FlightMode") && SelectionSupport.Value.IsSelectedHiGenerationOrLater(new Version(7, 0)))
                {
                    addText = ".FromGen7";
                }

                return shouldUseSimpleUndoRedo
                    ? $"String.UndoRedo.{groupName}.{TrimmerName}{addText}.Format(Value)"
                    : "String.UndoRedo.Format(Value)";
            }
        }

        /// <summary>
        /// The counterpart of UndoRedoFormatKey. It returns null in simple mode, where the format
        /// key already carries the trimmer-specific text. Otherwise it returns the trimmer-specific
        /// key with the same ".FromGen7" rule.
        /// </summary>
        protected override string UndoRedoLabelKey
        {
            get
            {
                var addText = string.Empty;

                // Workaround setting flightmode begins with 'On' not 'On.FromGen7'
                if (TrimmerName.Contains("FlightMode") && SelectionSupport.Value.IsSelectedHiGenerationOrLater(new Version(7, 0)))
                {
                    addText = ".FromGen7";
                }

                return shouldUseSimpleUndoRedo
                    ? null : $"String.UndoRedo.{groupName}.{TrimmerName}{addText}";
            }
        }

        protected override string UnitName => unitName;
        /// <summary>
        /// Appends the raw value to the current label key. Because the label key may carry
        /// ".FromGen7", value labels follow the same suffix.
        /// </summary>
        protected override string GetValueLabelKey(string value) => FormattableString.Invariant($"{ToggleCommand.LabelKey}.{value}");

        protected override string[] GetUndoRedoParameterKeys(TrimmerBasedHierarchicalUIData.ChangeData data) =>
            new[] { $"String.UndoRedo.{groupName}.{TrimmerName}.{data.NewValue}" };

        public override string Path => TrimmerPath.Create(SystemPart.Ft, Side, UnitName, TrimmerName);
        /// <summary>
        /// The cast and the null-forgiving operator assume Side holds a value; the opposite side
        /// comes from Flip.
        /// </summary>
        protected override string OtherSidePath => TrimmerPath.Create(SystemPart.Ft, ((StrictSide?)Side)!.Value.Flip(), UnitName, TrimmerName);

        /// <summary>
        /// For example, trimmer "X" and value "enable_spoken" give "X.enable_spoken". CanExecute
        /// and Execute rely on this to find the target item among Items.
        /// </summary>
        protected override string GetId(string value)
        {
            return TrimmerName + "." + value;
        }

        protected override bool AreSidesAlwaysCoupled => areSidesAlwaysCoupled;

        protected override bool CanCoupleOtherSide => !ForceDisableSideCoupling;

        protected override string OnValue => onValue;

        protected override string OffValue => offValue;

        protected override bool CanExecute()
        {
            // for non Audible
            if (!IsAudibleEndUserControl())
            {
                return base.CanExecute();
            }

            // Targets OffValue only when CurrentValue equals OnValue. Any other current value,
            // including null, targets OnValue. SingleOrDefault throws if two items share the same
            // Id.
            string valueToFind = CurrentValue == OnValue ? OffValue : OnValue;
            var setCommand = Items.OfType<UICommand>()
                .SingleOrDefault(command => command.Id == GetId(valueToFind));

            return setCommand != null && setCommand.CanExecute();
        }

        protected override void Execute()
        {
            // for non Audible
            if (!IsAudibleEndUserControl())
            {
                base.Execute();
                return;
            }

            string valueToFind = CurrentValue == OnValue ? OffValue : OnValue;
            var setCommand = Items.OfType<UICommand>()
                .SingleOrDefault(command => command.Id == GetId(valueToFind));

            // The selection is updated even when no matching item exists, in which case it becomes
            // null and nothing executes.
            SelectedItem = setCommand;

            setCommand?.Execute();
        }

        protected override bool IsTrimmerEnabled(Trimmer trimmer)
        {
            if (!base.IsTrimmerEnabled(trimmer))
            {
                return false;
            }

            // The trimmer counts as enabled only if some non-disabled possible value contains
            // "DISABLE", case-insensitively. For example, "disable_tonal" or "Disable" qualify,
            // while a set holding only "On" and "Off" does not.
            var valuesOnToggleCommand = trimmer.PossibleValues.Except(trimmer.DisabledValues);

            return valuesOnToggleCommand.Any(v => v.ToUpperInvariant().Contains("DISABLE"));
        }

        private void CreateNotificationCommands()
        {
            // Runs from the constructor, before any Initialize. An entry gets no child when the
            // unit is not end-user settings and the trimmer is not the battery pre-warning beep.
            foreach (KeyValuePair<NotificationType, string> demoId in demoIdByType)
            {
                IIndicatorDataItem indicatorCheckboxCommand = null;

                if (IsAudibleEndUserControl())
                {
                    indicatorCheckboxCommand =
                        trimmerBasedNotificationCommandWithDemoFactory.Invoke(Side!.Value, demoId, trimmerName, unitName, groupName, cancellationToken, shouldUseSimpleUndoRedo, areSidesAlwaysCoupled);
                }
                else if (TrimmerName == "BatteryPreWarningBeepOnOff")
                {
                    indicatorCheckboxCommand = utlBasedNotificationCommandWithDemoFactory.Invoke(Side!.Value, demoId, cancellationToken);
                }

                if (indicatorCheckboxCommand != null )
                {
                    NotificationCommands.Add(indicatorCheckboxCommand);
                }
            }

        }
        private void InitializeNotificationCommands()
        {
            foreach (IIndicatorDataItem x in NotificationCommands)
            {
                x.Initialize(sideCouplingData);
            }
            // Runs after each child's Initialize, so it overrides whatever availability the
            // children set for themselves.
            if (!IsSpokenNotificationSupported)
            {
                NotificationCommands.ForEach(x => x.IsAvailable = false);
            }
        }
        public UICommand DemoCommand => demoCommand.Value.Command;

        public string DemoType => demoCommand.Value.DemoType;

        private void InitializeDemoCommand()
        {
            // Picks the first entry whose type is not Sound. The demo is skipped when the picked
            // key is Undefined.
            var demoNotification = demoIdByType.FirstOrDefault(x => x.Key != NotificationType.Sound);
            if (demoNotification.Key == NotificationType.Undefined)
            {
                return;
            }

            demoCommand.Value.Initialize(demoNotification, Side!.Value, cancellationToken,
                !IsAudibleEndUserControl() && NotificationCommands.Count(cmd => cmd.IsAvailable) == 0);

            DemoCommand?.Refresh();
        }

        public HierarchicalUIData InfoIcon { get; set; }

        private void CreateInfoIcon()
        {
            InfoIcon = new HierarchicalUIData
            {
                Id = TrimmerName + ".InfoIcon",
                IsAvailable = false,
                IsEnabled = false
            };
        }
        /// <summary>
        /// Moves the description from the toggle itself to the info icon and makes the icon visible
        /// and enabled.
        /// </summary>
        public void UseInfoIcon()
        {
            InfoIcon.IsAvailable = true;
            InfoIcon.IsEnabled = true;
            InfoIcon.DescriptionKey = descriptionKey;
            DescriptionKey = null;
        }

        private bool IsAudibleEndUserControl()
        {
            return unitName == "EndUserSettings";
        }

        private void SetupOnOffValue()
        {
            // Acts only for end-user-settings units with a non-empty value. The substring checks
            // mean "disable_spoken" selects the spoken pair as well. If neither pair matches, the
            // previous pair is kept. RefreshIsChecked is then called after OnValue may have
            // changed.
            if (!string.IsNullOrEmpty(CurrentValue) && IsAudibleEndUserControl())
            {
                if (CurrentValue.Contains("enable_spoken") || CurrentValue.Contains("disable_spoken"))
                {
                    onValue = "enable_spoken";
                    offValue = "disable_spoken";
                }
                else if (CurrentValue.Contains("enable_tonal") || CurrentValue.Contains("disable_tonal"))
                {
                    onValue = "enable_tonal";
                    offValue = "disable_tonal";
                }

                RefreshIsChecked();
            }
        }

        private void InitializeFlightModeLabel()
        {
            // Runs on every Initialize, so the suffix follows the currently selected generation.
            // Generation 7.0 or later adds ".FromGen7" if missing, earlier generations strip it,
            // and labels without "FlightMode" are left alone.
            var labelKey = ToggleCommand.LabelKey;

            if (labelKey.Contains("FlightMode"))
            {
                var containSevenPlus = labelKey.Contains(".FromGen7");

                if (SelectionSupport.Value.IsSelectedHiGenerationOrLater(new Version(7, 0)))
                {
                    if (!containSevenPlus)
                    {
                        labelKey += ".FromGen7";
                    }
                }
                else if (containSevenPlus)
                {
                    labelKey = labelKey.Replace(".FromGen7", "");
                }

                ToggleCommand.LabelKey = labelKey;
            }
        }

        [ImportingFactory]
        public delegate IndicatorToggleCommandWithDemo Factory(StrictSide side, Dictionary<NotificationType, string> demoIdByType, string trimmerName, string unitName, string groupName, string sectionName, CancellationToken cancellationToken, string descriptionKey = null, bool areSidesAlwaysCoupled = false, bool shouldUseSimpleUndoRedo = false);
    }
}
