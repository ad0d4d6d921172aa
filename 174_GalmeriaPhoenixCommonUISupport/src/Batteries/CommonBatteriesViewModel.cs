/*
 * Drives a two-sided battery management panel. Each side's BatterySideData in Data is refreshed
 * from IBatteryManager status and the base class's instrument checks when connection, selection,
 * language, battery-status or remote-assistance events arrive. Ticking a side's
 * ChangeBatteryCommand toggle sets that side's BatteryChanged, which enables
 * ActivateNewBatteryCommand and AddBatteriesSerialNumberCommand. Activation confirms the
 * replacement with the battery manager for the ticked sides and clears their batteryResetAvailable
 * flags. Those flags are stored in a preference and set again per side when a replacement-history
 * event arrives for the active fitting session. Subclasses supply logging, help opening and label
 * keys.
 */
namespace Galmeria.Phoenix.CommonUI.Support.Batteries
{
    using System;
    using System.Linq;
    using System.Collections.Generic;
    using Galmeria.Phoenix;
    using Galmeria.Phoenix.Application.RemoteAssistance;
    using Galmeria.Phoenix.Application.RemoteAssistance.StateController;
    using Galmeria.Phoenix.Application.ApplicationCore;
    using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
    using Galmeria.Phoenix.Application.BusinessTierFacade;
    using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
    using Galmeria.Phoenix.CommonUI;
    using Galmeria.Phoenix.CommonUI.Preferences;

    /// <summary>
    /// Base class for the Battery Management Panel
    /// </summary>
    public abstract class CommonBatteriesViewModel : BatteryBaseViewModel
    {
        /// <summary>
        /// Location of the stored per-side Sideable&lt;bool&gt; behind batteryResetAvailable. It is
        /// read once in Initialize and written after every change to those flags.
        /// </summary>
        private readonly PreferencePath batteryResetAvailablePreference = new PreferencePath
        {
            Category = "Batteries",
            Element = "batteryResetAvailable"
        };

        /// <summary>
        /// The services are Lazy, so each one is resolved on first use of Value rather than at
        /// construction.
        /// </summary>
        private readonly Lazy<ISelectionSupport> selectionSupport;
        private readonly Lazy<IBatteryManager> batteryManager;
        private readonly Lazy<IRemoteAssistanceStatus> remoteAssistanceStatus;
        private readonly Lazy<IPreferenceManager> preferenceManager;
        /// <summary>
        /// Per side, true when that side may confirm a new battery, and IsResetStatisticsAvailable
        /// requires it for every ticked side. ExecuteActivateNewBattery sets a confirmed side to
        /// false, and UpdateBatteryResetAvailableSides sets it back to true.
        /// </summary>
        private Sideable<bool> batteryResetAvailable;

        /// <summary>
        /// Runs when a side's change-battery toggle is clicked. It copies the toggle's checked
        /// state into BatteryChanged, then refreshes the two commands whose enabled state depends
        /// on those values.
        /// </summary>
        private void ExecuteChangeBattery(StrictSide side)
        {
            this.Data[side].BatteryChanged = this.Data[side].ChangeBatteryCommand.IsChecked;
            this.ActivateNewBatteryCommand.Refresh();
            AddBatteriesSerialNumberCommand.Refresh();
        }

        /// <summary>
        /// Enabled only when the side is connected, rechargeable and has a replaceable battery, and
        /// remote assistance is off. ChangeBatteryIsAvailable drops the connection and
        /// remote-assistance checks.
        /// </summary>
        private bool CanExecuteChangeBattery(StrictSide side)
        {
            return this.Data[side].InstrumentConnected &&
                   this.Data[side].IsRechargeable &&
                   this.Data[side].HasReplaceableBattery &&
                   this.remoteAssistanceStatus.Value.IsOff;
        }

        private bool ChangeBatteryIsAvailable(StrictSide side)
        {
            return this.Data[side].IsRechargeable &&
                   this.Data[side].HasReplaceableBattery;
        }

        /// <summary>
        /// Confirms new batteries for ticked sides. A side counts only if BatteryChanged is set and
        /// the manager returns a non-null status for it, and any other ticked side keeps its tick
        /// and flag. Example: both sides are ticked but the Right status is null, so activeSides is
        /// [Left]; only Left is confirmed, gets its reset flag set to false and has its tick
        /// cleared.
        /// </summary>
        private void ExecuteActivateNewBattery()
        {
            if (this.Data.Left.BatteryChanged || this.Data.Right.BatteryChanged)
            {
                List<StrictSide> activeSides = new List<StrictSide>();
                
                Sideable<BatteryStatus> batteryHealth = batteryManager.Value.GetBatteryStatus(this.ActiveFittingSessionId);
                
                if (Data.Left.BatteryChanged && batteryHealth.Left != null)
                {
                    activeSides.Add(StrictSide.Left);
                    this.batteryResetAvailable.Assign(StrictSide.Left, false);
                }

                if (this.Data.Right.BatteryChanged && batteryHealth.Right != null)
                {
                    activeSides.Add(StrictSide.Right);
                    this.batteryResetAvailable.Assign(StrictSide.Right, false);
                }

                if (activeSides.Count > 0)
                {
                    // Select is deferred, so lifespans are read from batteryHealth only when
                    // LogBatteryReset enumerates them, Left before Right as added above.
                    LogBatteryReset(activeSides.Select(s => batteryHealth.Value(s).Lifespan));
                    batteryManager.Value.ConfirmBatteryReplacement(this.ActiveFittingSessionId, activeSides.ToArray());

                    // Persists the false flags just assigned, so a reopened panel keeps the
                    // confirmed sides blocked until OnBatteryReplacementHistoryChanged sets them
                    // back.
                    this.preferenceManager.Value.SetPreference(this.batteryResetAvailablePreference, this.batteryResetAvailable);

                    // Clears both the data flag and the toggle, so a further activation needs a
                    // fresh tick.
                    foreach (var side in activeSides)
                    {
                        this.Data[side].BatteryChanged = false;
                        this.Data[side].ChangeBatteryCommand.IsChecked = false;
                    }
                }
            }
        }

        private bool CanExecuteActivateNewBattery()
        {
            return this.IsResetStatisticsAvailable();
        }

        private bool CanExecuteAddBatteriesSerialNumber()
        {
            return IsAddSerialNumberAvailable;
        }

        /// <summary>
        /// Opens the serial-number view through the command found under
        /// OpenBatteriesSerialNumberView. It passes a Sideable&lt;bool&gt; of the sides that are
        /// both ticked and connected. If no such command is found, the null-conditional call does
        /// nothing.
        /// </summary>
        private void ExecuteAddBatteriesSerialNumber()
        {
            var sides = new Sideable<bool>
            {
                Right = this.Data.Right.BatteryChanged && this.Data.Right.InstrumentConnected,
                Left = this.Data.Left.BatteryChanged && this.Data.Left.InstrumentConnected
            };

            this.GetCommand("OpenBatteriesSerialNumberView")?.Execute(sides);
        }

        /// <summary>
        /// Gets the Data
        /// </summary>
        public ObservableSideable<BatterySideData> Data { get; }

        /// <summary>
        /// Gets or sets the AddBatteriesSerialNumberCommand
        /// </summary>
        public UICommand AddBatteriesSerialNumberCommand { get; set; }

        /// <summary>
        /// Gets or sets the ActivateNewBatteryCommand
        /// </summary>
        public UICommand ActivateNewBatteryCommand { get; set; }

        /// <summary>
        /// Gets a value indicating whether add serial number is available
        /// </summary>
        public bool IsAddSerialNumberAvailable
        {
            get
            {
                // && binds tighter than ||, so this reads (Left ticked and connected, or Right
                // ticked and connected) and remote assistance off. Example: Left ticked but
                // disconnected, Right ticked and connected, remote assistance off gives true.
                return (this.Data.Left.BatteryChanged && this.Data.Left.InstrumentConnected ||
                        this.Data.Right.BatteryChanged && this.Data.Right.InstrumentConnected) &&
                       this.remoteAssistanceStatus.Value.IsOff;
            }
        }

        /// <summary>
        /// Gets a value indicating whether any side has a replaceable battery
        /// </summary>
        public bool AnySideHasReplaceableBattery => Data.AsEnumerable().Any(s => s.HasReplaceableBattery && s.IsRechargeable);

        /// <summary>
        /// Gets a value indicating whether replacement step information should be displayed
        /// </summary>
        public bool ShowReplacementSteps
        {
            // Stored through the base class's backing-value helpers and set in Initialize from
            // AnySideHasReplaceableBattery.
            get => GetBackingValue<bool>();
            set => SetBackingValue(value);
        }

        /// <summary>
        /// These return null here. Subclasses override them to supply the help id and the label
        /// keys that GetBatteryTypeLabelKey returns.
        /// </summary>
        public virtual string RechargeableBatteriesHelpId => null;
        public virtual string FixedBatteryLabelKey => null;
        public virtual string ReplaceableBatteryLabelKey => null;

        protected CommonBatteriesViewModel(IViewModelSupport viewModelSupport, 
                                           Lazy<ISelectionSupport> selectionSupport, 
                                           Lazy<IBatteryManager> batteryManager, 
                                           Lazy<IKnowConnectedSides> connectedSidesInfo,
                                           Lazy<IInstrumentSelectionManager> instrumentSelectionManager,
                                           Lazy<IRemoteAssistanceStatus> remoteAssistanceStatus,
                                           Lazy<IPreferenceManager> preferenceManager, 
                                           Lazy<ITemporarySessionManager> temporarySessionManager) 
            : base(viewModelSupport, connectedSidesInfo, instrumentSelectionManager, temporarySessionManager)
        {
            this.selectionSupport = selectionSupport;
            this.batteryManager = batteryManager;
            this.remoteAssistanceStatus = remoteAssistanceStatus;
            this.preferenceManager = preferenceManager;

            // Both sides are created up front with Side set, so Data[side], Data.Left and
            // Data.Right are non-null for every later handler.
            Data = new ObservableSideable<BatterySideData>(viewModelSupport.EventAggregator)
            {
                Left = new BatterySideData { Side = StrictSide.Left },
                Right = new BatterySideData { Side = StrictSide.Right }
            };
        }
        
        /// <inheritdoc />
        public override void Initialize()
        {
            // Order matters. Instrument and battery-type data is set before status is applied, and
            // UpdateChangeableInfo dereferences each side's ChangeBatteryCommand, so AddCommands
            // must already have created the commands. The reset flags are loaded from the
            // preference only afterwards.
            base.Initialize();

            UpdateInstrumentAndBatteryData();

            var batteryStatus = batteryManager.Value.GetBatteryStatus(this.ActiveFittingSessionId);
            // Only sides reported by selectionSupport get their BatteryChanged cleared and status
            // applied; any other side keeps what UpdateInstrumentAndBatteryData set.
            foreach (var side in this.selectionSupport.Value.AvailableSides)
            {
                this.Data[side].BatteryChanged = false;
                this.UpdateChangeableInfo(side, batteryStatus.Value(side));
            }
            this.batteryResetAvailable = this.preferenceManager.Value.GetPreference<Sideable<bool>>(this.batteryResetAvailablePreference);

            ShowReplacementSteps = AnySideHasReplaceableBattery;
        }

        /// <inheritdoc />
        protected override void SubscribeToEvents()
        {
            base.SubscribeToEvents();

            this.SubscribeToEvent<ConnectedSidesChangedEvent>(this.OnConnectedSidesChanged);
            this.SubscribeToEvent<ConnectDetectStateChangedEvent>(this.OnConnectDetectStateChanged);

            this.SubscribeToEvent<RemoteAssistanceOnOffChangedEvent>(this.OnRemoteAssistanceOnOffChanged);
            this.SubscribeToEvent<BatteryReplacementHistoryChangedEvent>(this.OnBatteryReplacementHistoryChanged);
            this.SubscribeToEvent<BatteryReplacedEvent>(this.OnBatteryReplaced);
            this.SubscribeToEvent<SelectionChangedEvent>(this.OnSelectionChanged);
        }

        /// <inheritdoc />
        protected override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();

            this.UnsubscribeFromEvent<ConnectedSidesChangedEvent>(this.OnConnectedSidesChanged);
            this.UnsubscribeFromEvent<ConnectDetectStateChangedEvent>(this.OnConnectDetectStateChanged);

            this.UnsubscribeFromEvent<RemoteAssistanceOnOffChangedEvent>(this.OnRemoteAssistanceOnOffChanged);
            this.UnsubscribeFromEvent<BatteryReplacementHistoryChangedEvent>(this.OnBatteryReplacementHistoryChanged);
            this.UnsubscribeFromEvent<BatteryReplacedEvent>(this.OnBatteryReplaced);
            this.UnsubscribeFromEvent<SelectionChangedEvent>(this.OnSelectionChanged);
        }
        
        /// <summary>
        /// Recomputes the localized condition and battery texts for the available sides, using a
        /// fresh status from the manager.
        /// </summary>
        protected override void OnLanguageChanged()
        {
            var batteryStatus = batteryManager.Value.GetBatteryStatus(base.ActiveFittingSessionId);
            foreach (var side in this.selectionSupport.Value.AvailableSides)
            {
                this.UpdateChangeableInfo(side, batteryStatus.Value(side));
            }
        }
        
        protected override void AddCommands()
        {
            base.AddCommands();

            // Its can-execute delegate wraps IsResetStatisticsAvailable, which UpdateCommands,
            // ExecuteChangeBattery and the event handlers re-evaluate through Refresh.
            this.ActivateNewBatteryCommand = new UICommand(() => this.ExecuteActivateNewBattery(), () => this.CanExecuteActivateNewBattery())
            {
                Id = "ActivateNewBatteryCommand",
                LabelKey = "String.Batteries.ActivateNewBattery.Label",
                IsPreferred = true
            };

            var leftSide = Data.Left;
            // Each side's toggle gets a third delegate, ChangeBatteryIsAvailable, which depends
            // only on the battery type.
            leftSide.ChangeBatteryCommand = new UICommand(() => this.ExecuteChangeBattery(StrictSide.Left), 
                                                          () => this.CanExecuteChangeBattery(StrictSide.Left),
                                                          () => this.ChangeBatteryIsAvailable(StrictSide.Left))
            {
                Id = "ChangeBatteryLeftCommand",
                LabelKey = "String.Batteries.BatteryChanged.Left.Label"
            };

            var rightSide = Data.Right;
            rightSide.ChangeBatteryCommand = new UICommand(() => this.ExecuteChangeBattery(StrictSide.Right),
                                                           () => this.CanExecuteChangeBattery(StrictSide.Right), 
                                                           () => this.ChangeBatteryIsAvailable(StrictSide.Right))
            {
                Id = "ChangeBatteryRightCommand",
                LabelKey = "String.Batteries.BatteryChanged.Right.Label"
            };

            this.AddBatteriesSerialNumberCommand =
                new UICommand(() => this.ExecuteAddBatteriesSerialNumber(), () => this.CanExecuteAddBatteriesSerialNumber())
                {
                    LabelKey = "String.Batteries.AddBatteriesSerialNumber.Label"
                };
        }

        /// <summary>
        /// Ignores status for other fitting sessions and applies the status carried in the event
        /// instead of querying the manager.
        /// </summary>
        protected override void OnBatteryStatusChanged(BatteryStatusChangedEvent e)
        {
            if (e.FittingSessionId != this.ActiveFittingSessionId) return;

            foreach (var side in this.selectionSupport.Value.AvailableSides)
            {
                this.UpdateChangeableInfo(side, e.Status.Value(side));
            }
        }

        private void OnConnectedSidesChanged(ConnectedSidesChangedEvent e)
        {
            var batteryStatus = this.batteryManager.Value.GetBatteryStatus(this.ActiveFittingSessionId);

            // Both sides are walked, not only the available ones.
            foreach (var side in new[] { StrictSide.Left, StrictSide.Right })
            {
                // InstrumentConnected still holds the old state here. A side that was connected
                // but is missing from NewSides loses its tick before UpdateIsInstrumentConnected
                // overwrites the flag; moving that update first would skip the clearing.
                if (this.Data[side].InstrumentConnected && !e.NewSides.Contains(side))
                {
                    this.Data[side].BatteryChanged = false;
                    this.Data[side].ChangeBatteryCommand.IsChecked = false;
                }

                this.UpdateIsInstrumentConnected(this.Data[side]);
                this.UpdateChangeableInfo(side, batteryStatus.Value(side));
            }
        }

        private void OnConnectDetectStateChanged(ConnectDetectStateChangedEvent e)
        {
            var batteryStatus = this.batteryManager.Value.GetBatteryStatus(this.ActiveFittingSessionId);

            foreach (var side in new[] { StrictSide.Left, StrictSide.Right })
            {
                // As in OnConnectedSidesChanged, the old connection flag is tested before it is
                // refreshed, so any state other than Connected clears the tick on sides that were
                // connected.
                if (this.Data[side].InstrumentConnected && e.NewState != ConnectDetectState.Connected)
                {
                    this.Data[side].BatteryChanged = false;
                    this.Data[side].ChangeBatteryCommand.IsChecked = false;
                }

                this.UpdateIsRechargeableAndReplaceable(this.Data[side]);
                this.UpdateIsInstrumentSelected(this.Data[side]);
                this.UpdateIsInstrumentConnected(this.Data[side]);
                this.UpdateChangeableInfo(side, batteryStatus.Value(side));
            }
        }

        /// <summary>
        /// Re-enables activation for the sides reported in e.Sides, persists the flags and
        /// refreshes the command so it can become enabled.
        /// </summary>
        private void OnBatteryReplacementHistoryChanged(BatteryReplacementHistoryChangedEvent e)
        {
            if (e.FittingSessionId != this.ActiveFittingSessionId) return;
            
            this.UpdateBatteryResetAvailableSides(e.Sides);
 
            this.preferenceManager.Value.SetPreference(this.batteryResetAvailablePreference, this.batteryResetAvailable);

            this.ActivateNewBatteryCommand.Refresh();
        }

        /// <summary>
        /// Re-evaluates the activate command and both change commands, whose can-execute checks
        /// read remoteAssistanceStatus.IsOff.
        /// </summary>
        private void OnRemoteAssistanceOnOffChanged(RemoteAssistanceOnOffChangedEvent e)
        {
            this.ActivateNewBatteryCommand.Refresh();
            this.Data.Left.ChangeBatteryCommand.Refresh();
            this.Data.Right.ChangeBatteryCommand.Refresh();
        }

        private void OnBatteryReplaced(BatteryReplacedEvent e)
        {
            if (e.FittingSessionId != this.ActiveFittingSessionId) return;

            // Only asks the manager to reload battery state for the active session; no panel data
            // is changed here.
            this.batteryManager.Value.RefreshBatteryState(ActiveFittingSessionId);
        }

        private void OnSelectionChanged(SelectionChangedEvent @event)
        {
            this.UpdateInstrumentAndBatteryData();
        }

        private void UpdateInstrumentAndBatteryData()
        {
            // CreateBatteryTypeData picks its label from the rechargeable and replaceable flags
            // set just before it, so it must stay last.
            foreach (var side in Data.Sides)
            {
                UpdateIsInstrumentConnected(Data[side]);
                UpdateIsInstrumentSelected(Data[side]);
                UpdateIsRechargeableAndReplaceable(Data[side]);
                CreateBatteryTypeData(side);
            }
        }

        /// <summary>
        /// Refreshes everything on one side that can change with battery status or language. It
        /// then re-evaluates that side's toggle and the activate command, so their enabled state
        /// follows the new data.
        /// </summary>
        private void UpdateChangeableInfo(StrictSide side, BatteryStatus batteryStatus)
        {
            this.Data[side].IsFittingInTheChargerSupported = this.EvaluateCondition("IsFittingInTheChargerSupported");
            this.UpdateBatteryLevel(this.Data[side], batteryStatus);
            this.UpdateBatteryConditionResourceKeys(this.Data[side], batteryStatus);
            this.UpdateBatteryIsCharging(this.Data[side], batteryStatus);
            this.UpdateBatteryIsFullyCharged(this.Data[side], batteryStatus);
            this.UpdateBatteryTexts(this.Data[side]);
            this.UpdateCommands(side);
        }

        /// <summary>
        /// Three outcomes: a side that is not connected gets the NotConnected text, and a connected
        /// side with replacement suggested gets the Bad text, or its FixedBattery variant when the
        /// battery is not replaceable. Any other connected side gets Good. The suggestion flag is
        /// read after UpdateBatteryCondition has run.
        /// </summary>
        private void UpdateBatteryConditionResourceKeys(BatterySideData data, BatteryStatus status)
        {
            UpdateBatteryCondition(data, status);

            if (data.InstrumentConnected)
            {
                if (data.IsBatteryReplacementSuggested)
                {
                    data.BatteryConditionDesc = data.HasReplaceableBattery
                                                    ? this.GetLocalizedString("String.Batteries.Lifespan.Condition.Bad")
                                                    : this.GetLocalizedString(
                                                        "String.Batteries.Lifespan.Condition.Bad.FixedBattery");
                }
                else
                {
                    data.BatteryConditionDesc = this.GetLocalizedString("String.Batteries.Lifespan.Condition.Good");
                }
            }
            else
            {
                data.BatteryConditionDesc = this.GetLocalizedString("String.Batteries.BatteryLevel.Description.NotConnected");
            }
        }

        private void UpdateCommands(StrictSide side)
        {
            Data[side].ChangeBatteryCommand.Refresh();
            ActivateNewBatteryCommand.Refresh();
        }

        /// <summary>
        /// True only when Data has a side, at least one toggle is checked, every checked side is
        /// connected with its reset flag set, and remote assistance is off. Example: Left is
        /// checked, connected, flag true; Right is checked, connected, flag false. The loop ANDs in
        /// false for Right, so the result is false.
        /// </summary>
        private bool IsResetStatisticsAvailable()
        {
            var data = this.Data.ToSideable;
            var checkedBatteryChangedSides = data.SidesWhere(d => d.ChangeBatteryCommand.IsChecked);

            var anyChecked = this.Data.HasAny && checkedBatteryChangedSides.Any();

            foreach (var side in checkedBatteryChangedSides)
            {
                anyChecked &= data.Value(side).InstrumentConnected && this.batteryResetAvailable.Value(side);
            }
            
            return anyChecked && this.remoteAssistanceStatus.Value.IsOff;
        }

        /// <summary>
        /// Only turns flags on; a false in replacedBatterySides leaves that side's flag as it was.
        /// </summary>
        private void UpdateBatteryResetAvailableSides(Sideable<bool> replacedBatterySides)
        {
            if (replacedBatterySides.Left)
            {
                this.batteryResetAvailable.Left = true;
            }
            if (replacedBatterySides.Right)
            {
                this.batteryResetAvailable.Right = true;
            }
        }

        private void CreateBatteryTypeData(StrictSide side)
        {
            // Id joins the prefix with the side's enum name, giving for example
            // BatteryTypeDataLeft.
            Data[side].BatteryTypeData = new UIDataItem
            {
                Id = "BatteryTypeData" + side,
                LabelKey = GetBatteryTypeLabelKey(side),
                DescriptionKey = "String.Batteries.BatteryType.Fixed.Description"
            };
        }

        /// <summary>
        /// Returns FixedBatteryLabelKey for a rechargeable side without a replaceable battery and
        /// ReplaceableBatteryLabelKey for a rechargeable replaceable one. It returns null for a
        /// non-rechargeable or missing side.
        /// </summary>
        private string GetBatteryTypeLabelKey(StrictSide side)
        {
            var data = Data[side];
            if (data != null && data.IsRechargeable)
            {
                if (!data.HasReplaceableBattery)
                {
                    return FixedBatteryLabelKey;
                }
                return ReplaceableBatteryLabelKey;
            }

            return null;
        }

        /// <summary>
        /// Passes RechargeableBatteriesHelpId, which is null unless a subclass overrides it, to the
        /// subclass's OpenHelpFile.
        /// </summary>
        private void ExecuteOpenBatteryHelp()
        {
            OpenHelpFile(RechargeableBatteriesHelpId);
        }

        /// <summary>
        /// Receives the lifespans of the confirmed sides, Left before Right, for logging.
        /// </summary>
        protected abstract void LogBatteryReset(IEnumerable<Int32> lifespans);
        protected abstract void OpenHelpFile(String helpId);
    }
}
