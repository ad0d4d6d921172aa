/*
 * Module that drives battery refreshes and battery notifications for the current fitting session.
 * It registers the "RefreshBatteryState" command, and refreshes on navigation, on a gained
 * connection and on a charging-refresh suggestion. Events from other sessions are ignored.
 * refreshingBatteryState blocks a new refresh until a status or connect-detect event arrives.
 * previousBatteryStatus keeps the last handled snapshot, so notifications can react to Fail→Pass
 * and not-charging→charging transitions. Derived classes supply the show and close methods and
 * call the Handle methods when status arrives.
 */
using System;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.CommonUI.Support.Batteries
{
    public abstract class BatteryStatusModuleBase : Module
    {
        private readonly Lazy<IProvideFittingSession> provideFittingSession;
        private readonly Lazy<IBatteryManager> batteryManager;

        /// <summary>
        /// Set by RefreshBatteryState and cleared by a status or connect-detect event for the
        /// current session; while set, CanRefreshBatteryState is false.
        /// </summary>
        private bool refreshingBatteryState;
        /// <summary>
        /// Last status passed to a Handle method; it is null until the first one. BecameGood and
        /// ShouldShowToolsDisabledNotification compare against it.
        /// </summary>
        private Sideable<BatteryStatus> previousBatteryStatus;

        #region Abstracts

        #region Properties

        /// <summary>
        /// Virtual, so overrides can add conditions, but they bypass the pending-refresh check
        /// unless they include it.
        /// </summary>
        protected virtual bool CanRefreshBatteryState => !refreshingBatteryState;

        #endregion

        #region Methods

        protected abstract void ShowBadConditionNotification(Sideable<bool> affectedSides);
        protected abstract void ShowLevelTooLowForFittingNotification();
        protected abstract void ShowToolsDisabledWhileBatteryIsCharging();
        protected abstract void CloseBadConditionNotification();
        protected abstract void CloseToolsDisabledWhileBatteryIsCharging();
        protected abstract void CloseLevelTooLowForFittingNotification();
        protected abstract void CloseNotifications();

        #endregion
        #endregion

        #region Constructor

        protected BatteryStatusModuleBase(IModuleSupport moduleSupport, Lazy<IProvideFittingSession> provideFittingSession, Lazy<IBatteryManager> batteryManager)
            : base(moduleSupport)
        {
            this.provideFittingSession = provideFittingSession;
            this.batteryManager = batteryManager;
            this.previousBatteryStatus = null;
        }

        #endregion

        #region Public Methods

        /// <inheritdoc />
        public override void Initialize()
        {
            // The command's CanExecute follows CanRefreshBatteryState, so UpdateBatteryStatus in
            // view models does nothing while a refresh is pending.
            RegisterCommand(new PhoenixCommand(_ => RefreshBatteryState(),
                                               _ => CanRefreshBatteryState)
            {
                Id = "RefreshBatteryState"
            });

            // All handlers run on the main thread, so the Handle methods and the flag are only
            // touched there.
            SubscribeToEvent<NavigationChangedEvent>(OnNavigationChanged, EventThread.MainThread);
            SubscribeToEvent<Application.BusinessTierFacade.BatteryStatusChangedEvent>(OnBatteryStatusChanged, EventThread.MainThread);
            SubscribeToEvent<ConnectDetectStateChangedEvent>(OnConnectDetectStateChanged, EventThread.MainThread);
            SubscribeToEvent<ConnectedSidesChangedEvent>(OnConnectedSidesChanged, EventThread.MainThread);
            SubscribeToEvent<BusinessLogic.DetectConnectManager.BatteryChargingStateRefreshSuggestedEvent>(OnBatteryChargingStateRefreshSuggestedEvent, EventThread.MainThread);
        }

        /// <summary>
        /// Called by derived classes with the new status. Unlike the connect-detect path, it reacts
        /// to transitions against previousBatteryStatus.
        /// </summary>
        protected void HandleNotificationsOnBatteryStatusChanged(Sideable<BatteryStatus> batteryStatus)
        {
            using (this.Logger().CreatePerformanceSensor("EventHandler", $"{nameof(Application.BusinessTierFacade.BatteryStatusChangedEvent)}{nameof(BatteryStatusModuleBase)}"))
            {
                // Only a Fail→Pass change on a side re-evaluates the bad-condition notice.
                // Example: previously Left Fail and Right Fail, now Left Pass and Right Fail: the
                // notice closes and reopens for Right only.
                if (BecameGood(batteryStatus))
                {
                    CloseBadConditionNotification();
                    Sideable<bool> affectedSides;
                    if (IsBatteryConditionBad(batteryStatus, out affectedSides))
                    {
                        ShowBadConditionNotification(affectedSides);
                    }
                }

                if (EvaluateCondition("IsFittingInTheChargerSupported"))
                {
                    if (!IsBatteryRechargeabilitySupported())
                    {
                        // Returning here skips the assignment below, so previousBatteryStatus
                        // keeps the older snapshot for the next comparison.
                        CloseNotifications();
                        return;
                    }
                    else if (IsBatteryCharging(batteryStatus))
                    {
                        if (ShouldShowToolsDisabledNotification(batteryStatus))
                        {
                            ShowToolsDisabledWhileBatteryIsCharging();
                        }
                    }
                    else
                    {
                        CloseToolsDisabledWhileBatteryIsCharging();
                    }
                }

                // Stored after all checks so they compare against the status from the previous
                // call.
                previousBatteryStatus = batteryStatus;
            }
        }

        #endregion
        
        /// <param name="batteryStatus">Current Battery Status</param>
        protected void HandleNotificationsOnConnectDetectStateChange(Sideable<BatteryStatus> batteryStatus)
        {
            using (this.Logger().CreatePerformanceSensor("EventHandler", $"{nameof(ConnectDetectStateChangedEvent)}{nameof(BatteryStatusModuleBase)}"))
            {
                // Unlike the status path, rechargeability is checked here whatever the
                // fitting-in-the-charger condition is.
                if (!IsBatteryRechargeabilitySupported())
                {
                    CloseNotifications();
                    return;
                }
                else
                {
                    Sideable<bool> affectedSides;
                    // The full current state is applied: the bad-condition notice is shown or
                    // closed according to the current status, not to a transition.
                    if (IsBatteryConditionBad(batteryStatus, out affectedSides))
                    {
                        ShowBadConditionNotification(affectedSides);
                    }
                    else
                    {
                        CloseBadConditionNotification();
                    }

                    // The too-low notice stays closed while any side is charging.
                    if (IsBatteryLevelTooLowForFitting(batteryStatus) && !IsBatteryCharging(batteryStatus))
                    {
                        ShowLevelTooLowForFittingNotification();
                    }
                    else
                    {
                        CloseLevelTooLowForFittingNotification();
                    }

                    if (IsBatteryCharging(batteryStatus))
                    {
                        if (ShouldShowToolsDisabledNotification(batteryStatus))
                        {
                            ShowToolsDisabledWhileBatteryIsCharging();
                        }
                    }
                    else
                    {
                        CloseToolsDisabledWhileBatteryIsCharging();
                    }
                }

                previousBatteryStatus = batteryStatus;
            }
        }

        #region EventHandlers

        private void OnNavigationChanged(NavigationChangedEvent e)
        {
            // Navigation does not start a second refresh while one is pending.
            if (!CanRefreshBatteryState)
                return;

            RefreshBatteryState();
        }

        protected virtual void OnBatteryStatusChanged(Application.BusinessTierFacade.BatteryStatusChangedEvent e)
        {
            // Any status for the current session ends the pending refresh. An override that skips
            // base leaves the flag set and blocks later refreshes.
            if (IsSessionValid(e.FittingSessionId))
            {
                refreshingBatteryState = false;
            }
        }

        private void OnConnectDetectStateChanged(ConnectDetectStateChangedEvent e)
        {
            if (IsSessionValid(e.FittingSessionId))
            {
                refreshingBatteryState = false;

                if (e.NewState == ConnectDetectState.Connected)
                {
                    // The snapshot is reset before the status is read, so the charging check
                    // compares against a fresh Sideable instead of the last stored snapshot.
                    ResetPreviousBatteryStatus();

                    Sideable<BatteryStatus> batteryStatus = batteryManager.Value.GetBatteryStatus(provideFittingSession.Value.SessionId);
                    HandleNotificationsOnConnectDetectStateChange(batteryStatus);
                }
                else
                {
                    // Any state other than Connected closes all notifications.
                    CloseNotifications();
                }
            }
        }

        private void OnConnectedSidesChanged(ConnectedSidesChangedEvent e)
        {
            if (!CanRefreshBatteryState)
                return;

            // Only gaining a connection on the current session triggers a refresh.
            if (IsSessionValid(e.FittingSessionId) && e.GainedConnection())
            {
                RefreshBatteryState();
            }
        }

        protected virtual void OnBatteryChargingStateRefreshSuggestedEvent(BusinessLogic.DetectConnectManager.BatteryChargingStateRefreshSuggestedEvent e)
        {
            // Unlike navigation and connected-side changes, this refresh does not check
            // CanRefreshBatteryState.
            if (IsSessionValid(e.FittingSessionId))
            {
                RefreshBatteryState();
            }
        }

        #endregion

        #region Private Methods

        private void ResetPreviousBatteryStatus()
        {
            previousBatteryStatus = new Sideable<BatteryStatus>();
        }

        private void RefreshBatteryState()
        {
            // The flag is set before the request, so events raised during the request already see
            // it.
            refreshingBatteryState = true;
            batteryManager.Value.RefreshBatteryState(provideFittingSession.Value.SessionId);
        }

        private bool IsSessionValid(string sessionId)
        {
            // Plain string equality with the provided session id.
            return sessionId == provideFittingSession.Value.SessionId;
        }

        private bool IsBatteryRechargeabilitySupported()
        {
            return EvaluateCondition("IsRechargeabilitySupported");
        }

        private bool IsBatteryConditionBad(Sideable<BatteryStatus> batteryStatus, out Sideable<bool> affectedSides)
        {
            // Null-conditional access: a missing status or side counts as not Fail.
            bool leftBad = batteryStatus?.Left?.Condition == BatteryCondition.Fail;
            bool rightBad = batteryStatus?.Right?.Condition == BatteryCondition.Fail;
            affectedSides = new Sideable<bool>
            {
                Left = leftBad,
                Right = rightBad
            };

            return leftBad || rightBad;
        }

        private bool ShouldShowToolsDisabledNotification(Sideable<BatteryStatus> batteryStatus)
        {
            Sideable<bool> isCharging = new Sideable<bool>();
            // With no previous status, every side counts as previously not charging, so any side
            // that is charging now triggers the notice.
            Sideable<bool> previousSideIsCharging = previousBatteryStatus?.Select(status => status.IsCharging);
            Sideable<bool> currentSideIsCharging = batteryStatus?.Select(status => status.IsCharging);
            
            foreach (StrictSide side in new[] { StrictSide.Left, StrictSide.Right })
            {
                // Example: previously Left false and Right true, now both true: Left changed to
                // true, so the method returns true; if nothing changed, it returns false.
                bool sideChangedToTrue = !(previousSideIsCharging?.Value(side) ?? false) && (currentSideIsCharging?.Value(side) ?? false);
                isCharging.Assign(side, sideChangedToTrue);
            }

            return isCharging.Any(changedToTrue => changedToTrue == true);
        }

        private static bool IsBatteryLevelTooLowForFitting(Sideable<BatteryStatus> batteryStatus)
        {
            // True if either side reports the flag as true; null values count as false.
            return batteryStatus?.Left?.IsBatteryLevelTooLowForFitting == true ||
                   batteryStatus?.Right?.IsBatteryLevelTooLowForFitting == true;
        }

        private static bool IsBatteryCharging(Sideable<BatteryStatus> batteryStatus)
        {
            return batteryStatus.Any(status => status.IsCharging);
        }

        private bool BecameGood(Sideable<BatteryStatus> batteryStatus)
        {
            // Per side: the previous status is Fail and the current one is Pass. Example: Left
            // Fail→Pass gives true; Left Pass→Pass and Right Fail→Fail give false.
            return previousBatteryStatus?.Left?.Condition == BatteryCondition.Fail
                && batteryStatus?.Left?.Condition == BatteryCondition.Pass
                || previousBatteryStatus?.Right?.Condition == BatteryCondition.Fail
                && batteryStatus?.Right?.Condition == BatteryCondition.Pass;
        }

        #endregion
    }
}
