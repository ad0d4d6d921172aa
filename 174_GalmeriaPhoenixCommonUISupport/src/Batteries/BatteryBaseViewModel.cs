/*
 * Base view model for battery views. Derived classes receive each BatteryStatusChangedEvent on the
 * main thread through OnBatteryStatusChanged, then use the protected Update helpers to fill one
 * BatterySideData per side. Connection state comes from connectedSidesInfo. Instrument selection
 * comes from the selection snapshot of ActiveFittingSessionId, which is the first active temporary
 * session among FriendlyTemporarySessionOwners. Call order matters: InstrumentConnected,
 * IsBatteryCharging and IsBatteryFullyCharged are read by the text and tooltip helpers, so set
 * them first. Refreshes go through the command with id "RefreshBatteryState", the id
 * BatteryStatusModuleBase registers.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.CommonUI.Support.Batteries
{
    public abstract class BatteryBaseViewModel : PhoenixViewModelBase
    {
        private readonly Lazy<IKnowConnectedSides> connectedSidesInfo;
        private readonly Lazy<IInstrumentSelectionManager> instrumentSelectionManager;
        private readonly Lazy<ITemporarySessionManager> temporarySessionManager;

        /// <summary>
        /// Runs on the main thread for every BatteryStatusChangedEvent between SubscribeToEvents
        /// and UnsubscribeFromEvents; derived classes decide which side data to update from it.
        /// </summary>
        protected abstract void OnBatteryStatusChanged(BatteryStatusChangedEvent e);

        /// <summary>
        /// When true, UpdateBatteryLevelText leaves the description empty while the battery charges
        /// instead of showing a charging text.
        /// </summary>
        protected virtual bool IsBatteryIndicatorView => false;

        /// <summary>
        /// Owners whose sessions count for ActiveFittingSessionId. It starts empty, and
        /// ChangeFittingSessionOwner replaces it with a one-element array.
        /// </summary>
        protected IEnumerable<TemporarySessionOwner> FriendlyTemporarySessionOwners
        {
            get; set;
        } = Array.Empty<TemporarySessionOwner>();

        protected BatteryBaseViewModel(IViewModelSupport viewModelSupport,
                                       Lazy<IKnowConnectedSides> connectedSidesInfo,
                                       Lazy<IInstrumentSelectionManager> instrumentSelectionManager,
                                       Lazy<ITemporarySessionManager> temporarySessionManager) : base(viewModelSupport)
        {
            this.connectedSidesInfo = connectedSidesInfo;
            this.instrumentSelectionManager = instrumentSelectionManager;
            this.temporarySessionManager = temporarySessionManager;
        }

        /// <summary>
        /// Evaluated on every read, so each helper that uses it asks the session manager again and
        /// follows owner changes without caching.
        /// </summary>
        protected override string ActiveFittingSessionId => temporarySessionManager.Value.GetFirstActiveSession(FriendlyTemporarySessionOwners);

        protected override void SubscribeToEvents()
        {
            base.SubscribeToEvents();
            // Base subscriptions are set up first; the battery handler is dispatched on the main
            // thread.
            SubscribeToEvent<BatteryStatusChangedEvent>(OnBatteryStatusChanged, EventThread.MainThread);
        }

        protected override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();
            // Mirrors SubscribeToEvents, removing the same handler that was added there.
            UnsubscribeFromEvent<BatteryStatusChangedEvent>(OnBatteryStatusChanged);
        }

        public void ChangeFittingSessionOwner(TemporarySessionOwner tempSessionOwner)
        {
            // A null owner leaves the current owner list unchanged rather than clearing it.
            if (tempSessionOwner != null)
            {
                FriendlyTemporarySessionOwners = new TemporarySessionOwner[]
                {
                    tempSessionOwner
                };
            }
        }

        protected virtual void UpdateBatteryStatus()
        {
            ICommand command = GetCommand("RefreshBatteryState");

            // If CanExecute is false, for example while the module's previous refresh is still
            // pending, the call does nothing.
            if (command.CanExecute(null))
            {
                command.Execute(null);
            }
        }

        protected void UpdateIsInstrumentConnected(BatterySideData data)
        {
            // Most helpers below read InstrumentConnected, so this should run before them.
            data.InstrumentConnected = connectedSidesInfo.IsConnected(data.Side);
        }

        protected void UpdateIsInstrumentSelected(BatterySideData data)
        {
            InstrumentKey instrumentKey = instrumentSelectionManager.Value.GetInstrumentSelectionSnapshot(ActiveFittingSessionId).Value(data.Side);
            // Selected is true exactly when the snapshot holds an instrument key for data.Side.
            data.InstrumentSelected = (instrumentKey != null);
        }

        protected void UpdateIsRechargeableAndReplaceable(BatterySideData data)
        {
            // Reads the same snapshot as UpdateIsInstrumentSelected and uses the key without a
            // null check, so it expects an instrument to be selected on data.Side.
            InstrumentKey instrumentKey = instrumentSelectionManager.Value.GetInstrumentSelectionSnapshot(ActiveFittingSessionId).Value(data.Side);
            data.IsRechargeable = instrumentKey.IsRechargeable();
            data.HasReplaceableBattery = !instrumentKey.HasFixedBattery();
        }

        protected void UpdateBatteryLevel(BatterySideData data, BatteryStatus batteryStatus)
        {
            if (batteryStatus == null)
            {
                // With no status, the level is 0 and the side is not flagged as too low.
                data.BatteryLevel = 0;
                data.IsBatteryLevelTooLowForFitting = false;
            }
            else
            {
                // A disconnected side shows 0 whatever it reports; for example, Level 60 with
                // InstrumentConnected false gives BatteryLevel 0.
                data.BatteryLevel = data.InstrumentConnected ? batteryStatus.Level : 0;

                // The too-low flag is overwritten only for a connected side with a reported value;
                // otherwise it keeps its earlier value.
                if (data.InstrumentConnected && batteryStatus.IsBatteryLevelTooLowForFitting.HasValue)
                {
                    data.IsBatteryLevelTooLowForFitting = batteryStatus.IsBatteryLevelTooLowForFitting.Value;
                }
            }
        }

        protected void UpdateBatteryIsCharging(BatterySideData data, BatteryStatus batteryStatus)
        {
            if (!EvaluateCondition("IsFittingInTheChargerSupported"))
            {
                data.IsBatteryCharging = null;
            }

            if (batteryStatus == null)
            {
                data.IsBatteryCharging = false;
            }
            else
            {
                // A side that reports charging but is not connected still ends up false.
                data.IsBatteryCharging = (data.InstrumentConnected && batteryStatus.IsCharging);
            }
        }

        protected void UpdateBatteryIsFullyCharged(BatterySideData data, BatteryStatus batteryStatus)
        {
            if (!EvaluateCondition("IsFittingInTheChargerSupported"))
            {
                data.IsBatteryFullyCharged = null;
            }

            if (batteryStatus == null)
            {
                data.IsBatteryFullyCharged = false;
            }
            else
            {
                // Same rule as charging: fully charged counts only on a connected side.
                data.IsBatteryFullyCharged = (data.InstrumentConnected && batteryStatus.IsFullyCharged);
            }
        }

        /// <summary>
        /// Order: level text, level tooltip, then condition tooltip. All three only read data, so
        /// run them after the data helpers.
        /// </summary>
        protected void UpdateBatteryTexts(BatterySideData data)
        {
            UpdateBatteryLevelText(data);
            UpdateBatteryLevelTooltip(data);
            UpdateBatteryConditionTooltip(data);
        }

        protected void UpdateBatteryLevelText(BatterySideData data)
        {
            if (!data.InstrumentConnected)
            {
                data.BatteryLevelDesc = GetLocalizedString("String.Batteries.BatteryLevel.Description.NotConnected");
            }
            else if (data.IsBatteryCharging == true)
            {
                if (IsBatteryIndicatorView)
                {
                    data.BatteryLevelDesc = string.Empty;
                }
                else
                {
                    data.BatteryLevelDesc = GetLocalizedString(data.IsBatteryFullyCharged == true ?
                                                               "String.Batteries.BatteryLevel.Charging.FullyCharged.Description" :
                                                               "String.Batteries.BatteryLevel.Charging.Description");
                }
            }
            else
            {
                // The localized format receives BatteryLevel as its single argument, formatted
                // with the current culture.
                data.BatteryLevelDesc = string.Format(System.Globalization.CultureInfo.CurrentCulture,
                                                      GetLocalizedString("String.Batteries.BatteryLevel.Description.Format(BatteryLevel)"),
                                                      data.BatteryLevel);
            }
        }

        protected void UpdateBatteryLevelTooltip(BatterySideData data)
        {
            if (data.InstrumentConnected)
            {
                // The key depends on IsFittingInTheChargerSupported, the charging flags and the
                // too-low or low flags; whichever key is chosen is formatted with BatteryLevel.
                string batteryLevelToolTipKey = BatteryLevelUiSupport.GetBatteryLevelToolTipKey(data);
                string batteryLevelTooltip = string.Format(System.Globalization.CultureInfo.CurrentCulture, GetLocalizedString(batteryLevelToolTipKey), data.BatteryLevel);
                data.BatteryLevelTooltip = batteryLevelTooltip;
            }
            else
            {
                data.BatteryLevelTooltip = null;
            }
        }

        protected void UpdateBatteryCondition(BatterySideData data, BatteryStatus batteryStatus)
        {
            if (data.InstrumentConnected)
            {
                // A missing status gives lifespan and threshold 0 for a connected side.
                data.BatteryLifespan = batteryStatus?.Lifespan ?? 0;
                data.BatteryLifespanThreshold = batteryStatus?.LifespanThreshold ?? 0;
                data.IsInSimulationMode = false;

                // The replacement suggestion changes only on Fail or Pass; any other condition, or
                // no status, keeps its earlier value.
                if (batteryStatus != null && batteryStatus.Condition == BatteryCondition.Fail)
                {
                    data.IsBatteryReplacementSuggested = true;
                }
                else if (batteryStatus != null && batteryStatus.Condition == BatteryCondition.Pass)
                {
                    data.IsBatteryReplacementSuggested = false;
                }
            }
            else
            {
                // A disconnected side gets fixed lifespan values of 100 and 85 and is marked as
                // simulation mode; IsBatteryReplacementSuggested is left as it was.
                data.IsInSimulationMode = true;
                data.BatteryLifespan = 100;
                data.BatteryLifespanThreshold = 85;
            }
        }

        protected virtual void UpdateBatteryConditionTooltip(BatterySideData data)
        {
            if (data.InstrumentConnected)
            {
                // The format receives lifespan and threshold, in that order.
                data.BatteryConditionTooltip = string.Format(System.Globalization.CultureInfo.CurrentCulture,
                                                             GetLocalizedString("String.Batteries.Lifespan.Condition.Tooltip.Format(Lifespan.Threshold)"),
                                                             data.BatteryLifespan, data.BatteryLifespanThreshold);
            }
            else
            {
                data.BatteryConditionTooltip = null;
            }
        }

    }
}
