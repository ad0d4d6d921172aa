/*
 * Runs a dialog that puts each available side's instrument into a technical measurement mode,
 * persists (programs) a chosen mode, or resets it. It tries not to end cleanly while any side
 * still holds a mode other than Off. Initialize builds one TechnicalMeasurementsSide per side,
 * fills it with setting commands from the technical settings manager, and locks through an event
 * that CleanupAfterClosing later unlocks. Program and Reset start asynchronous writes that set a
 * per-side busy flag, and the write completion or failure events clear it. Every command is
 * disabled while either side is busy. Close decides DialogResult from the current and desired
 * persisted modes, and a requested close waits until the last pending write event arrives.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;
using static Galmeria.Phoenix.BusinessLogic.TechnicalModeExtensions;

namespace Galmeria.Phoenix.GenieViews.TechnicalMeasurements
{
    [Export(new[] {typeof (TechnicalMeasurementsViewModel)}, IsSingleton = false)]
    public class TechnicalMeasurementsViewModel : PhoenixViewModelBase
    {
        private readonly Lazy<IInstrumentSelectionManager> instrumentSelectionManager;
        private readonly Lazy<IKnowConnectedSides> connectedSidesInfo;
        private readonly Lazy<IBatteryManager> batteryManager;
        private readonly Lazy<ITechnicalSettingsManager> technicalSettingsManager;
        private readonly Lazy<IConfirmationService> confirmationService;
        private readonly Lazy<IFittingSupport> fittingSupport;
        private readonly Lazy<ISelectionSupport> selectionSupport;
        private readonly IViewModelSupport viewModelSupport;
        // Per-side connection flag. It gates Program and Reset, and it gates the IsPreferred
        // marker on setting commands.
        private readonly ObservableSideable<bool> isConnected;
        // Mode last read back as persisted for each side. It changes only in
        // UpdateCurrentSettings, and only when the manager returns a value.
        private readonly ObservableSideable<BusinessLogic.TechnicalMode> currentPersistedSettings;
        // Mode the dialog has asked to be persisted. Close treats a side as technical if either
        // this or the current persisted mode is not Off.
        private readonly ObservableSideable<BusinessLogic.TechnicalMode> desiredPersistedSettings;
        // True from the moment Program or Reset starts a write on a side until that side's
        // completion or failure event arrives.
        private readonly Sideable<bool> isBusyWithWrite = new Sideable<bool>();
        // Set once by ExecuteClose, so that write events leaving no side busy go on to call Close.
        private bool closeRequested;
        protected readonly Lazy<IPhoenixStringResolver> StringResolver;

        public ObservableSideable<TechnicalMeasurementsSide> Sides { get; } = new ObservableSideable<TechnicalMeasurementsSide>();

        public UICommand CloseCommand
        {
            get { return GetBackingValue<UICommand>(); }
            set { SetBackingValue(value); }
        }

        public UICommand LaunchProductInformationCommand
        {
            get { return GetBackingValue<UICommand>(); }
            set { SetBackingValue(value); }
        }

        // Chooses how Close reports leftover technical modes: a published
        // TechnicalSettingsLeftInHIEvent or a confirmation warning.
        public bool UseNotificationBanners { get; set; }

        [ImportingConstructor]
        public TechnicalMeasurementsViewModel(Lazy<IInstrumentSelectionManager> instrumentSelectionManager, Lazy<IKnowConnectedSides> connectedSidesInfo, Lazy<IBatteryManager> batteryManager, Lazy<ITechnicalSettingsManager> technicalSettingsManager, Lazy<IConfirmationService> confirmationService, Lazy<IFittingSupport> fittingSupport, Lazy<ISelectionSupport> selectionSupport, Lazy<IPhoenixStringResolver> phoenixStringResolver, IViewModelSupport viewModelSupport)
            : base(viewModelSupport)
        {
            this.instrumentSelectionManager = instrumentSelectionManager;
            this.connectedSidesInfo = connectedSidesInfo;
            this.batteryManager = batteryManager;
            this.technicalSettingsManager = technicalSettingsManager;
            this.confirmationService = confirmationService;
            this.fittingSupport = fittingSupport;
            this.selectionSupport = selectionSupport;
            StringResolver = phoenixStringResolver;
            this.viewModelSupport = viewModelSupport;
            isConnected = new ObservableSideable<bool>();
            // The user (no technical) mode is TechnicalMode.Off, the mode 272 initializes, resets and deactivates to (User -> Off)
            // Both sides start out assumed to be in User mode, the state that lets Close finish
            // with DialogResult true.
            currentPersistedSettings = new ObservableSideable<BusinessLogic.TechnicalMode> {Left = BusinessLogic.TechnicalMode.Off, Right = BusinessLogic.TechnicalMode.Off};
            desiredPersistedSettings = new ObservableSideable<BusinessLogic.TechnicalMode> {Left = BusinessLogic.TechnicalMode.Off, Right = BusinessLogic.TechnicalMode.Off};
        }

        // Per side, the order matters: the connection flag is set first, because
        // InitializeSettings reads it when marking the preferred command.
        public override void Initialize()
        {
            base.Initialize();

            var instruments = instrumentSelectionManager.Value.GetInstrumentSelectionSnapshot(fittingSupport.Value.SessionId);
            selectionSupport.Value.AvailableSides.ForEach(side =>
                                                             {
                                                                 // Passes no refresh flag here, so only the flag is
                                                                 // recorded and no reset is triggered at start-up.
                                                                 UpdateConnectedState(side, connectedSidesInfo.Value.ConnectedSides);
                                                                 Sides[side] = GetTechnicalMeasurementsSide(instruments.Value(side));
                                                                 InitializeSettings(side);
                                                                 InitializeCommands(side);
                                                             });

            // Paired with the Unlock published in CleanupAfterClosing.
            PublishEvent(new NoahOfficeLockableEvent {NoahEventAction = NoahEventAction.Lock});
        }

        protected override void AddCommands()
        {
            base.AddCommands();

            Commands.Add(new UICommand(GetCommand("OpenHelp")) { Id = "Help", LabelKey = "String.Common.Command.Help.Label" });

            LaunchProductInformationCommand = new UICommand(GetCommand("Launch_ProductInformation")) { Id = "Link", Alignment = ButtonAlignment.Right, LabelKey = "String.Shell.TaskPane.Group.ZENTATRA.ResourceCenter.Label" };
            Commands.Add(LaunchProductInformationCommand);

            // CanExecuteClose keeps Close disabled while any write is pending.
            CloseCommand = new UICommand(ExecuteClose, CanExecuteClose) { Id = "Close", LabelKey = "String.TechnicalMeasurements.Command.Close.Label" };
            Commands.Add(CloseCommand);
        }

        protected override void SubscribeToEvents()
        {
            base.SubscribeToEvents();

            SubscribeToEvent<ConnectedSidesChangedEvent>(OnConnectedSidesChanged);
            SubscribeToEvent<TechnicalMeasurementWriteCompletedEvent>(OnTechnicalMeasurementWriteCompleted);
            SubscribeToEvent<TechnicalMeasurementWriteFailureEvent>(OnTechnicalMeasurementWriteFailure);
            SubscribeToEvent<TechnicalSettingChangedEvent>(OnSettingsChanged);
            SubscribeToEvent<ConnectDetectStateChangedEvent>(OnConnectDetectStateChanged);
            SubscribeToEvent<BatteryChargingStateChangedEvent>(OnBatteryChargingStateChanged);
        }

        // Mirrors SubscribeToEvents handler for handler, so no handler stays attached after
        // closing.
        protected override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();

            UnsubscribeFromEvent<ConnectedSidesChangedEvent>(OnConnectedSidesChanged);
            UnsubscribeFromEvent<TechnicalMeasurementWriteCompletedEvent>(OnTechnicalMeasurementWriteCompleted);
            UnsubscribeFromEvent<TechnicalMeasurementWriteFailureEvent>(OnTechnicalMeasurementWriteFailure);
            UnsubscribeFromEvent<TechnicalSettingChangedEvent>(OnSettingsChanged);
            UnsubscribeFromEvent<ConnectDetectStateChangedEvent>(OnConnectDetectStateChanged);
            UnsubscribeFromEvent<BatteryChargingStateChangedEvent>(OnBatteryChargingStateChanged);
        }

        public override void CleanupAfterClosing()
        {
            base.CleanupAfterClosing();
            // Undoes the per-side Initialize calls made in InitializeSettings for this session.
            technicalSettingsManager.Value.Uninitialize(fittingSupport.Value.SessionId);
            PublishEvent(new NoahOfficeLockableEvent {NoahEventAction = NoahEventAction.Unlock});
        }

        public override string HelpId => "Help.31_MenuTools_TechnicalMeasurements";

        // Virtual so a derived view model can supply another side type.
        protected virtual TechnicalMeasurementsSide GetTechnicalMeasurementsSide(InstrumentKey instrument)
        {
            return new TechnicalMeasurementsSide(instrument, StringResolver, viewModelSupport);
        }

        private void InitializeSettings(StrictSide side)
        {
            Sides[side].UpdateInstrumentName();

            technicalSettingsManager.Value.Initialize(fittingSupport.Value.SessionId, side);

            // Select is deferred, so the commands are created when AddRange enumerates them. Each
            // command captures its side and mode, and builds its label key from the mode name: a
            // mode named X gets "String.TechnicalMeasurements.TechnicalMode.X.Label".
            var settings = technicalSettingsManager.Value.GetAvailableSettings(fittingSupport.Value.SessionId, side).Select(setting =>
            {
                var id = setting.ToModeName();
                return new UICommand(() => ExecuteApplySettings(side, setting), CanExecuteApplySettings)
                    {
                        Id = id, LabelKey = string.Format(CultureInfo.InvariantCulture, "String.TechnicalMeasurements.TechnicalMode.{0}.Label", id), GraphicKey = "TechnicalMeasurements.CurrentSetting"
                    };
            });

            Sides[side].Settings.AddRange(settings);

            // Must run after AddRange, because UpdateCurrentSettings returns at once when a side
            // has no setting commands.
            UpdateCurrentSettings(side);
        }

        private void OnSettingsChanged(TechnicalSettingChangedEvent e)
        {
            if (IsActiveFittingSessionId(e.FittingSessionId))
            {
                UpdateCurrentSettings(e.Side);
            }
        }

        // If the battery manager reports charging on any side, the dialog goes through the normal
        // close path, resets included.
        private void OnBatteryChargingStateChanged(BatteryChargingStateChangedEvent e)
        {
            if (IsActiveFittingSessionId(e.FittingSessionId))
            {
                var chargingState = batteryManager.Value.IsBatteryCharging(ActiveFittingSessionId);
                if (chargingState.Any(charging => charging))
                {
                    ExecuteClose();
                }
            }
        }

        // Syncs one side's view with the manager in three steps: select the current mode's
        // command, record the persisted mode and mark its command, and fall back to the Off
        // command when the manager knows neither.
        private void UpdateCurrentSettings(StrictSide side)
        {
            if (Sides[side].Settings.Count == 0) return;

            var currentSetting = technicalSettingsManager.Value.GetSetting(fittingSupport.Value.SessionId, side);
            if (currentSetting != null)
            {
                // Relies on the available settings including the current mode, since the command
                // is matched by mode name.
                var settingCommand = Sides[side].Settings.First(command => command.Id == currentSetting.Value.ToModeName());
                if (Sides[side].SelectedSetting != settingCommand)
                {
                    Sides[side].SelectedSetting = settingCommand;
                }
            }

            var persistedSetting = technicalSettingsManager.Value.GetPersistedSetting(fittingSupport.Value.SessionId, side);
            if (persistedSetting != null)
            {
                currentPersistedSettings[side] = persistedSetting.Value;
                // At most the command whose id matches the persisted mode is marked, and only
                // while the side is connected, so a disconnect clears every marker.
                Sides[side].Settings.ForEach(command => command.IsPreferred = isConnected[side] && command.Id == currentPersistedSettings[side].ToModeName());
            }

            if (currentSetting == null && persistedSetting == null)
            {
                // (Re)set User as current selection if no external changes exist.
                Sides[side].SelectedSetting = Sides[side].Settings.Single(command => command.Id == BusinessLogic.TechnicalMode.Off.ToModeName());
            }
        }

        private void InitializeCommands(StrictSide side)
        {
            // Ids are suffixed with the side, so the left side gets "ProgramSettingLeft" and
            // "ResetSettingsLeft".
            Sides[side].ProgramSettingCommand = new UICommand(() => ExecuteProgramSetting(side), () => CanExecuteProgramSetting(side))
                {
                    Id = "ProgramSetting" + side, LabelKey = "String.TechnicalMeasurements.Command.ProgramSetting.Label"
                };
            Sides[side].ResetSettingsCommand = new UICommand(() => ExecuteResetSettings(side), () => CanExecuteResetSettings(side))
                {
                    Id = "ResetSettings" + side, LabelKey = "String.TechnicalMeasurements.Command.ResetSettings.Label"
                };
        }

        // A write on one side disables the commands on both sides.
        private bool IsAnySideBusyWithWrite => isBusyWithWrite.Left || isBusyWithWrite.Right;

        private bool CanExecuteClose()
        {
            return !IsAnySideBusyWithWrite;
        }

        // Resets every connected side whose persisted mode is not Off, and defers Close to the
        // write events. For example, with Left connected and persisted in a technical mode and
        // Right persisted as Off, only Left is reset, and Close runs when Left's completion or
        // failure event arrives.
        private void ExecuteClose()
        {
            closeRequested = true;

            var resetInitiated = false;

            selectionSupport.Value.AvailableSides.ForEach(side =>
                {
                    if (isConnected[side] && currentPersistedSettings[side] != BusinessLogic.TechnicalMode.Off)
                    {
                        resetInitiated = true;
                        ExecuteResetSettings(side);
                    }
                });

            // With nothing to reset there will be no write event, so Close is called directly.
            if (!resetInitiated)
            {
                Close();
            }
        }

        private bool CanExecuteApplySettings()
        {
            return !IsAnySideBusyWithWrite;
        }

        // Only switches the active mode. Persisting it is done separately through
        // ExecuteProgramSetting.
        private void ExecuteApplySettings(StrictSide side, BusinessLogic.TechnicalMode setting)
        {
            technicalSettingsManager.Value.SetSetting(fittingSupport.Value.SessionId, side, setting);
        }

        // Programming is allowed only when a mode is selected and it differs from the persisted one.
        private bool CanExecuteProgramSetting(StrictSide side)
        {
            // The side must also be connected and no write may be pending.
            return isConnected[side] && !IsAnySideBusyWithWrite && Sides[side].SelectedSetting != null && (Sides[side].SelectedSetting.Id != currentPersistedSettings[side].ToModeName());
        }

        private void ExecuteProgramSetting(StrictSide side)
        {
            isBusyWithWrite.Assign(side, true);
            // Relies on the command id being a name that Enum.Parse accepts for TechnicalMode,
            // since Parse throws for an unknown name.
            var setting = (BusinessLogic.TechnicalMode) Enum.Parse(typeof (BusinessLogic.TechnicalMode), Sides[side].SelectedSetting.Id);

            // Recorded before the write starts, so Close counts this mode even if the write never
            // completes.
            desiredPersistedSettings[side] = setting;

            // The busy flag set above is cleared only by the completion or failure event for this
            // side.
            technicalSettingsManager.Value.PersistSetting(fittingSupport.Value.SessionId, side, setting);
        }

        private bool CanExecuteResetSettings(StrictSide side)
        {
            // Offered only when the persisted mode is not already Off.
            return isConnected[side] && !IsAnySideBusyWithWrite && currentPersistedSettings[side] != BusinessLogic.TechnicalMode.Off;
        }

        private void ExecuteResetSettings(StrictSide side)
        {
            isBusyWithWrite.Assign(side, true);

            technicalSettingsManager.Value.Reset(fittingSupport.Value.SessionId, side);
        }

        // Records whether the side appears in the given connected sides. With refreshSettings, a
        // change in either direction re-reads the settings and aligns the desired mode with the
        // current persisted one. A side that newly connects is also reset first. An unchanged
        // connection state does nothing more.
        private void UpdateConnectedState(StrictSide side, IEnumerable<StrictSide> newSides, bool refreshSettings = false)
        {
            var previous = isConnected[side];
            isConnected[side] = newSides.Contains(side);

            if (refreshSettings)
            {
                if (!previous && isConnected[side])
                {
                    ExecuteResetSettings(side);
                    UpdateCurrentSettings(side);

                    desiredPersistedSettings[side] = currentPersistedSettings[side];
                }
                else if (previous && !isConnected[side])
                {
                    UpdateCurrentSettings(side);
                    desiredPersistedSettings[side] = currentPersistedSettings[side];
                }
            }
        }

        private void OnConnectedSidesChanged(ConnectedSidesChangedEvent e)
        {
            // Unlike the other handlers, this one has no session id check.
            selectionSupport.Value.AvailableSides.ForEach(side => UpdateConnectedState(side, e.NewSides, true));

            RefreshCommandsState();
        }

        private void OnConnectDetectStateChanged(ConnectDetectStateChangedEvent e)
        {
            if (IsActiveFittingSessionId(e.FittingSessionId))
            {
                // Only this detection state triggers the reset. Both sides are checked, and a side
                // already in the middle of a write is skipped.
                if (e.NewState == ConnectDetectState.DetectedWithCybersecurityValidated)
                {
                    var connectedSides = connectedSidesInfo.Value.ConnectedSides;
                    foreach (var side in new[] {StrictSide.Left, StrictSide.Right})
                    {
                        isConnected[side] = connectedSides.Contains(side);
                        if (isConnected[side] && !isBusyWithWrite.Value(side))
                        {
                            ExecuteResetSettings(side);
                            UpdateCurrentSettings(side);

                            desiredPersistedSettings[side] = currentPersistedSettings[side];
                        }
                    }

                    RefreshCommandsState();

                    // Same charging check as in OnBatteryChargingStateChanged, run after the
                    // resets have started.
                    var chargingState = batteryManager.Value.IsBatteryCharging(ActiveFittingSessionId);
                    if (chargingState.Any(charging => charging))
                    {
                        ExecuteClose();
                    }
                }
            }
        }

        private void OnTechnicalMeasurementWriteCompleted(TechnicalMeasurementWriteCompletedEvent e)
        {
            if (IsActiveFittingSessionId(e.FittingSessionId))
            {
                isBusyWithWrite.Assign(e.Side, false);

                // Takes the mode reported by the write as the desired one, so a completed reset
                // leaves this side's desired mode at whatever the event reports.
                desiredPersistedSettings[e.Side] = e.Setting;
                UpdateCurrentSettings(e.Side);
                RefreshCommandsState();

                // Finishes a close that ExecuteClose deferred, once no side is still writing.
                if (closeRequested && !IsAnySideBusyWithWrite)
                {
                    Close();
                }
            }
        }

        private void OnTechnicalMeasurementWriteFailure(TechnicalMeasurementWriteFailureEvent e)
        {
            if (IsActiveFittingSessionId(e.FittingSessionId))
            {
                // desiredPersistedSettings is not touched, so a failed program of a technical mode
                // still counts as technical in Close.
                isBusyWithWrite.Assign(e.Side, false);

                UpdateCurrentSettings(e.Side);
                RefreshCommandsState();

                if (closeRequested && !IsAnySideBusyWithWrite)
                {
                    Close();
                }
            }
        }

        // Re-evaluates the enabled state of every side command and dialog command after busy or
        // connection state changes.
        private void RefreshCommandsState()
        {
            selectionSupport.Value.AvailableSides.ForEach(side =>
                {
                    Sides[side].Settings.ForEach(setting => setting.Refresh());
                    Sides[side].ProgramSettingCommand.Refresh();
                    Sides[side].ResetSettingsCommand.Refresh();
                });

            Commands.ForEach(command => command.Refresh());
        }

        // Computes per side whether a technical mode remains. For example, Left current Off but
        // desired technical, and Right both Off, gives Left true and Right false. That leads to
        // Side.Left being reported and DialogResult false. Both false gives DialogResult true.
        private void Close()
        {
            var hasTechnicalSettingsLeftInHi = new ObservableSideable<bool>
                                                   {
                                                       Left = (currentPersistedSettings.Left != BusinessLogic.TechnicalMode.Off) || (desiredPersistedSettings.Left != BusinessLogic.TechnicalMode.Off),
                                                       Right = (currentPersistedSettings.Right != BusinessLogic.TechnicalMode.Off) || (desiredPersistedSettings.Right != BusinessLogic.TechnicalMode.Off)
                                                   };

            if (hasTechnicalSettingsLeftInHi.AsEnumerable().Any(hasTechnicalOnSide => hasTechnicalOnSide))
            {
                if (UseNotificationBanners)
                {
                    Side changeSidesMask;
                    if (hasTechnicalSettingsLeftInHi.Left && hasTechnicalSettingsLeftInHi.Right)
                        changeSidesMask = Side.Both;
                    else
                        changeSidesMask = hasTechnicalSettingsLeftInHi[StrictSide.Left] ? Side.Left : Side.Right;

                    PublishEvent(new TechnicalSettingsLeftInHIEvent { FittingSessionId = fittingSupport.Value.SessionId, Side = changeSidesMask });
                }
                else
                {
                    ShowWarning(hasTechnicalSettingsLeftInHi);
                }

                DialogResult = false;
            }
            else
            {
                DialogResult = true;
            }
        }

        private void ShowWarning(ObservableSideable<bool> hasTechnicalSettings)
        {
            string title, message;
            // With both sides technical, the both-sides keys are used. Otherwise the message key
            // names the first technical side, for example
            // "String.TechnicalMeasurements.PostConfirmation.Right.Message".
            if (hasTechnicalSettings.AsEnumerable().All(hasTechnicalOnSide => hasTechnicalOnSide))
            {
                title = "String.TechnicalMeasurements.PostConfirmation.BothSides.Header";
                message = "String.TechnicalMeasurements.PostConfirmation.Both.Message";
            }
            else
            {
                title = "String.TechnicalMeasurements.PostConfirmation.OneSide.Header";
                message = string.Format("String.TechnicalMeasurements.PostConfirmation.{0}.Message", hasTechnicalSettings.Sides.First(side => hasTechnicalSettings[side]));
            }

            // Offers a single Ok choice that does nothing beyond dismissing the confirmation.
            confirmationService.Value.RequestConfirmation(new Dictionary<string, Action>
                {
                    {"Ok", () => {}}
                }, title, message, Severity.Sticky, true, true);
        }

        // Plain string equality against the active fitting session id.
        private bool IsActiveFittingSessionId(string sessionId)
        {
            return (sessionId == ActiveFittingSessionId);
        }
    }
}
