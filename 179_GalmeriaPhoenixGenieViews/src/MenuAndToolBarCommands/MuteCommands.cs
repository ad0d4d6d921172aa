/*
 * Provides the left and right mute toolbar commands for the current fitting session, and keeps
 * their checked state and enablement in line with connection, battery-charging, mute and remote
 * assistance events. Initialize builds one command per side and then loads the charging state.
 * Each event handler refreshes the shared per-side isBatteryCharging value and the commands'
 * IsChecked flags. ExecuteMute never sets IsChecked itself: it changes only in OnMuteStateChanged
 * and UpdateState. Labels and tooltips are supplied as delegates, so the tooltip is chosen from
 * whatever checked state the command has when it is read.
 */
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.BusinessLogic.IndicatorDemonstrationManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;
using System;

namespace Galmeria.Phoenix.GenieViews.MenuAndToolBarCommands
{
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class MuteCommands : MenuAndToolBarCommandModule
    {
        private readonly Lazy<IKnowConnectedSides> connectedSidesInfo;
        private readonly Lazy<IBatteryManager> batteryManager;
        private readonly Lazy<IIndicatorDemonstrationManager> demoManager;
        private readonly Lazy<IRemoteAssistanceStatus> remoteAssistanceStatus;
        private readonly IPhoenixStringResolver phoenixStringResolver;

        /// <summary>
        /// Replaced as a whole rather than changed in place. It becomes a new empty Sideable when
        /// charger fittings are unsupported, and otherwise takes the battery manager's per-side
        /// result.
        /// </summary>
        private Sideable<bool> isBatteryCharging;
        /// <summary>
        /// Per-side command ids; the same strings also feed the base CanExecute check and the label
        /// key lookup.
        /// </summary>
        private readonly Sideable<string> muteCommandNames =
            new Sideable<string>
            {
                Left = "MenuAndToolBar.MuteLeft",
                Right = "MenuAndToolBar.MuteRight"
            };
        /// <summary>
        /// Filled only by InitializeCommands, so every handler that indexes it depends on
        /// Initialize having run first.
        /// </summary>
        private readonly Sideable<UICommand> muteCommands = new Sideable<UICommand>();

        [ImportingConstructor]
        public MuteCommands(Lazy<IViewController> viewController,
            Lazy<IMenuAndToolBarCommandManager> commandManager,
            Lazy<IKnowConnectedSides> connectedSidesInfo,
            Lazy<IBatteryManager> batteryManager,
            Lazy<IIndicatorDemonstrationManager> demoManager,
            Lazy<IRemoteAssistanceStatus> remoteAssistanceStatus,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<ISelectionSupport> selectionSupport,
            IModuleSupport moduleSupport,
            IPhoenixStringResolver phoenixStringResolver,
            [Instance(IsOptional = true)] Lazy<ILogging<MuteCommands>> logging = null)
            : base(viewController, commandManager, fittingSupport, selectionSupport, moduleSupport, logging?.Value)
        {
            this.connectedSidesInfo = connectedSidesInfo;
            this.batteryManager = batteryManager;
            this.demoManager = demoManager;
            this.remoteAssistanceStatus = remoteAssistanceStatus;
            this.phoenixStringResolver = phoenixStringResolver;
            isBatteryCharging = new Sideable<bool>();
        }

        public override void Initialize()
        {
            // Commands must exist before UpdateIsBatteryCharging runs, because that call may reach
            // UpdateState, which writes IsChecked on both commands.
            InitializeCommands();
            UpdateIsBatteryCharging();
            SubscribeToEvent<ConnectedSidesChangedEvent>(OnConnectedSidesChanged, EventThread.UIThread);
            SubscribeToEvent<MuteStatusChangedEvent>(OnMuteStateChanged, EventThread.UIThread);
            // No thread is given here, unlike the handlers that write IsChecked; this handler only
            // refreshes the two commands so CanExecuteMute re-reads IsBlockingExecution.
            SubscribeToEvent<RemoteAssistanceBlockingExecutionChangedEvent>(OnRemoteAssistanceBlockingExecutionChanged);
            SubscribeToEvent<ToolBarCommandsRequerySuggestedEvent>(OnToolBarCommandsRequerySuggestedEvent);
            SubscribeToEvent<BatteryChargingStateChangedEvent>(OnBatteryChargingStateChanged, EventThread.UIThread);
        }
        private void InitializeCommands()
        {
            foreach (StrictSide side in muteCommandNames.StrictSides())
            {
                // The lambdas capture the foreach variable, which C# scopes per iteration, so the
                // left command always mutes Left and the right command always mutes Right.
                muteCommands.Assign(side, CreateCommand(muteCommandNames.Value(side),
                    () => ExecuteMute(side),
                    () => CanExecuteMute(side)));
                RegisterCommand(muteCommands.Value(side));
                // The delegates are evaluated when a label or tooltip is requested, not once here.
                muteCommands.Value(side).SetResourceDelegates(UpdateLabel(side), UpdateTooltip(side));
            }
        }

        private void OnConnectedSidesChanged(ConnectedSidesChangedEvent e)
        {
            // Charging state is reloaded before UpdateState so the recomputed checked flags use
            // the new per-side values.
            UpdateIsBatteryCharging();
            UpdateState();
        }

        private void OnMuteStateChanged(MuteStatusChangedEvent e)
        {
            // Mute events for any other fitting session are ignored.
            if (e.FittingSessionId != FittingSupport.Value.SessionId)
            {
                return;
            }
            // The event's side indexes the command directly; only that side's checked state
            // changes.
            muteCommands.Value(e.Side).IsChecked = e.Muted;
            RefreshCommands();
        }

        private void OnRemoteAssistanceBlockingExecutionChanged(RemoteAssistanceBlockingExecutionChangedEvent obj)
        {
            muteCommands.Left.Refresh();
            muteCommands.Right.Refresh();
        }

        private void OnToolBarCommandsRequerySuggestedEvent(ToolBarCommandsRequerySuggestedEvent e)
        {
            UpdateIsBatteryCharging();
            RefreshCommands();
        }

        private void ExecuteMute(StrictSide side)
        {
            // Requests the opposite of the displayed state; for example, a checked (muted) left
            // command sends SetMuted(session, Left, false).
            demoManager.Value.SetMuted(FittingSupport.Value.SessionId, side, !muteCommands.Value(side).IsChecked);
        }

        private bool CanExecuteMute(StrictSide side)
        {
            // All five conditions must hold: the side is connected, it is not charging, the base
            // check passes for its command id, remote assistance is not blocking, and the view is
            // not busy. A charging side is therefore disabled even though UpdateState shows it as
            // checked.
            return connectedSidesInfo.IsConnected(side) && !isBatteryCharging.Value(side) && CanExecute(muteCommandNames.Value(side)) && CanExecuteDetectConnectIfRemoteAssistanceVisitStarted() && !IsCurrentViewBusy;
        }

        private bool CanExecuteDetectConnectIfRemoteAssistanceVisitStarted()
        {
            return !remoteAssistanceStatus.Value.IsBlockingExecution;
        }

        private void OnBatteryChargingStateChanged(BatteryChargingStateChangedEvent e)
        {
            if (e.FittingSessionId.Equals(FittingSupport.Value.SessionId))
            {
                UpdateIsBatteryCharging();
                RefreshCommands();
            }
        }

        private Func<string> UpdateLabel(StrictSide side)
        {
            // The resource key is derived from the side's command id through GetLabelKey, so the
            // label does not depend on the mute state.
            return () => phoenixStringResolver.GetString(GetLabelKey(muteCommandNames.Value(side)));
        }

        private Func<object> UpdateTooltip(StrictSide side)
        {
            return () =>
            {
                // Picks the Unmute or Mute description key from the current checked state, with
                // side's string form inserted; for example, a checked side that formats as Left
                // gives String.Command.MenuAndToolBar.UnmuteLeft.Description.
                if (muteCommands.Value(side).IsChecked)
                {
                    return phoenixStringResolver.GetString($"String.Command.MenuAndToolBar.Unmute{side}.Description");
                }
                else
                {
                    return phoenixStringResolver.GetString($"String.Command.MenuAndToolBar.Mute{side}.Description");
                }
            };
        }

        private void UpdateState()
        {
            // Both sides are cleared first, so a side that is no longer connected ends up
            // unchecked.
            foreach (StrictSide side in muteCommands.StrictSides())
            {
                muteCommands.Value(side).IsChecked = false;
            }
            foreach (StrictSide side in connectedSidesInfo.Value.ConnectedSides)
            {
                // A connected side shows as checked when it is charging or when the demonstration
                // manager reports it muted.
                muteCommands.Value(side).IsChecked = isBatteryCharging.Value(side) || demoManager.Value.IsMuted(FittingSupport.Value.SessionId, side);
            }
            RefreshCommands();
        }

        private void UpdateIsBatteryCharging()
        {
            // When the charger condition is false, the charging state is reset to a fresh
            // Sideable, and UpdateState is not run from here.
            if (!EvaluateCondition("IsFittingInTheChargerSupported"))
            {
                isBatteryCharging = new Sideable<bool>();
            }
            else
            {
                isBatteryCharging = batteryManager.Value.IsBatteryCharging(FittingSupport.Value.SessionId);
                UpdateState();
            }
        }
    }
}
