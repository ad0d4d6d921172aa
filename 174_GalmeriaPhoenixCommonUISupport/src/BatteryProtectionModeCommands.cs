/*
 * Adds a menu and toolbar command that runs one of two catalog commands, chosen by whether the
 * fitting session is standalone. Whether the command can run combines a live connected-sides check
 * and the view's busy state with three cached flags: remote assistance off, battery charging, and
 * a condition evaluated once in Initialize. Event handlers on the main thread update those flags
 * and then call command.Refresh so the enabled state is recomputed. Initialize must run before any
 * handler fires, because command stays null until it is created there.
 */
using System;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI.Support
{
    [Export(new[] { typeof(IPhoenixModule) }, IsSingleton = true)]
    public class BatteryProtectionModeCommands : MenuAndToolBarCommandModule
    {
        // Resolved on first use, so the battery manager is not created until the charging flag is
        // first updated.
        private readonly Lazy<IBatteryManager> batteryManager;
        private readonly Lazy<IKnowConnectedSides> connectedSidesInfo;
        private readonly IModuleSupport moduleSupport;
        private UICommand command;
        private bool isTelririaProgrammerInRemote;
        // Starts false and changes only on a connected-sides change or a charging-state event, so
        // charging before either event does not disable the command.
        private bool isBatteryCharging;
        // Starts true so the command can be enabled before any remote assistance event has
        // arrived.
        private bool isRemoteAssistanceOff = true;

        [ImportingConstructor]
        public BatteryProtectionModeCommands(
            Lazy<IViewController> viewController,
            Lazy<IBatteryManager> batteryManager,
            Lazy<IMenuAndToolBarCommandManager> commandManager,
            Lazy<IKnowConnectedSides> connectedSidesInfo,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<ISelectionSupport> selectionSupport,
            IModuleSupport moduleSupport,
            [Instance(IsOptional = true)] Lazy<ILogging<BatteryProtectionModeCommands>> logging = null)
            : base(viewController, commandManager, fittingSupport, selectionSupport, moduleSupport, logging?.Value)
        {
            this.batteryManager = batteryManager;
            this.connectedSidesInfo = connectedSidesInfo;
            this.moduleSupport = moduleSupport;
        }

        public override void Initialize()
        {
            // Read only here; a change to this condition after Initialize is not reflected in
            // CanExecuteBatteryProtectionMode.
            isTelririaProgrammerInRemote = EvaluateCondition("IsTelririaProgrammerInOffsiteSession");
            command = CreateCommand("MenuAndToolBar.BatteryProtectionMode", ExecuteBatteryProtectionModeCommand, CanExecuteBatteryProtectionMode, IsBatteryProtectionModeAvailable);
            RegisterCommand(command);
            // Subscriptions come after the command is created and registered, so every handler's
            // Refresh call finds a non-null command.
            SubscribeToEvent<ConnectedSidesChangedEvent>(OnConnectedSidesChanged, EventThread.MainThread);
            SubscribeToEvent<InstrumentSettingsRequerySuggestedEvent>(OnInstrumentSettingsRequerySuggested, EventThread.MainThread);
            SubscribeToEvent<RemoteAssistanceOnOffChangedEvent>(OnRemoteAssistanceOnOffChanged, EventThread.MainThread);
            SubscribeToEvent<BatteryChargingStateChangedEvent>(OnBatteryChargingStateChangedEvent, EventThread.MainThread);
        }

        private bool IsBatteryProtectionModeAvailable()
        {
            // && binds tighter than ||, so this is true when either catalog command exists and can
            // execute; a command missing from the catalog counts as unavailable.
            return moduleSupport.CommandCatalog.Value.TryGetCommand("To_PromptToSaveBatteryProtectionModeBeforeClientStep", out var clientStepCommand) && clientStepCommand.CanExecute(null)
                || moduleSupport.CommandCatalog.Value.TryGetCommand("To_PromptToSaveBatteryProtectionModeBeforeQuit", out var quitCommand) && quitCommand.CanExecute(null);
        }

        private void OnInstrumentSettingsRequerySuggested(InstrumentSettingsRequerySuggestedEvent eventData)
        {
            // Only re-queries the command; no cached flag changes here.
            RefreshBatteryProtectionModeCondition();
        }

        private void OnConnectedSidesChanged(ConnectedSidesChangedEvent obj)
        {
            // The charging flag is updated before the refresh so the recomputed enabled state sees
            // the new value.
            UpdateIsBatteryCharging();
            RefreshBatteryProtectionModeCondition();
        }

        private bool CanExecuteBatteryProtectionMode()
        {
            // All five must hold; for example, a connected instrument with one side charging gives
            // false.
            return IsInstrumentConnected() && !IsCurrentViewBusy && isRemoteAssistanceOff && !isBatteryCharging && !isTelririaProgrammerInRemote;
        }

        private bool IsInstrumentConnected()
        {
            return connectedSidesInfo.Value.ConnectedSides.Any();
        }

        private void RefreshBatteryProtectionModeCondition()
        {
            command.Refresh();
        }

        private void ExecuteBatteryProtectionModeCommand()
        {
            // Standalone sessions prompt to save before the client step; any other session prompts
            // to save before quitting.
            if (EvaluateCondition("IsStandalone", FittingSupport.Value.SessionId))
            {
                GetCommand("To_PromptToSaveBatteryProtectionModeBeforeClientStep").Execute(null);
            }
            else
            {
                GetCommand("To_PromptToSaveBatteryProtectionModeBeforeQuit").Execute(null);
            }
        }

        private void OnRemoteAssistanceOnOffChanged(RemoteAssistanceOnOffChangedEvent e)
        {
            isRemoteAssistanceOff = e.IsRemoteAssistanceOff;
            command.Refresh();
        }

        private void OnBatteryChargingStateChangedEvent(BatteryChargingStateChangedEvent e)
        {
            UpdateIsBatteryCharging();
            command.Refresh();
        }

        private void UpdateIsBatteryCharging()
        {
            // True if any entry reports charging: [false, true] gives true, and an empty result
            // gives false.
            isBatteryCharging = batteryManager.Value.IsBatteryCharging(FittingSupport.Value.SessionId).Any(charging => charging);
        }
    }
}
