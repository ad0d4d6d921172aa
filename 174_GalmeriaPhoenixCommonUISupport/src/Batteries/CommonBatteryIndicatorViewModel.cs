/*
 * Keeps one BatterySideData up to date for a compact battery indicator. On a battery status event
 * for the active fitting session, a language change or an instrument selection change, it
 * reapplies battery status to Data. The status is read from IBatteryManager when the event does
 * not carry it. Data.Side selects which entry of each per-side status is applied.
 */
namespace Galmeria.Phoenix.CommonUI.Support.Batteries
{
    using System;
    using Galmeria.Phoenix;
    using Galmeria.Phoenix.ApplicationService.LoggingService;
    using Galmeria.Phoenix.Application.ApplicationCore;
    using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
    using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
    using Galmeria.Phoenix.Application.BusinessTierFacade;
    using Galmeria.Phoenix.CommonUI;

    /// <summary>
    /// Base class for the Top bar battery indicator module
    /// </summary>
    public abstract class CommonBatteryIndicatorViewModel : BatteryBaseViewModel
    {
        private readonly Lazy<IBatteryManager> batteryManager;
        
        /// <summary>
        /// A single side record. Its Side chooses which value of each Sideable status the updates
        /// read.
        /// </summary>
        public BatterySideData Data { get; } = new BatterySideData();

        protected CommonBatteryIndicatorViewModel(IViewModelSupport viewModelSupport, 
                                                  Lazy<IBatteryManager> batteryManager, 
                                                  Lazy<IKnowConnectedSides> connectedSidesInfo,
                                                  Lazy<IInstrumentSelectionManager> instrumentSelectionManager,
                                                  Lazy<ITemporarySessionManager> temporarySessionManager)
            : base(viewModelSupport, connectedSidesInfo, instrumentSelectionManager, temporarySessionManager)
        {
            this.batteryManager = batteryManager;
        }

        protected override void SubscribeToEvents()
        {
            base.SubscribeToEvents();

            this.SubscribeToEvent<SelectionChangedEvent>(this.OnInstrumentSelectionChanged);
        }
        
        protected override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();

            this.UnsubscribeFromEvent<SelectionChangedEvent>(this.OnInstrumentSelectionChanged);
        }
        
        protected override void OnBatteryStatusChanged(BatteryStatusChangedEvent e)
        {
            if (e.FittingSessionId != this.ActiveFittingSessionId) return;

            // Uses the status carried in the event; events for other fitting sessions are ignored.
            this.UpdateBatteryData(this.Data, e.Status.Value(this.Data.Side));
        }

        protected override void OnLanguageChanged()
        {
            this.UpdateBatteryData(this.Data);  
        }
        
        /// <summary>
        /// Fetches the current status for data.Side from the manager and hands it to the overload
        /// below. That overload opens its own performance sensor, so the two sensors nest.
        /// </summary>
        protected void UpdateBatteryData(BatterySideData data)
        {
            using (LoggingExtensions.Logger<CommonBatteryIndicatorViewModel>().CreatePerformanceSensor("BatteryDataUpdate"))
            {
                var booleanSideable = this.batteryManager.Value.GetBatteryStatus(this.ActiveFittingSessionId);

                this.UpdateBatteryData(data, booleanSideable.Value(data.Side));
            }
        }

        /// <summary>
        /// The rechargeable and replaceable flags are refreshed before level, charging and
        /// full-charge state. The level text and tooltip are built last from the updated data. The
        /// method is virtual so subclasses can extend the update.
        /// </summary>
        protected virtual void UpdateBatteryData(BatterySideData data, BatteryStatus batteryStatus)
        {
            using (LoggingExtensions.Logger<CommonBatteryIndicatorViewModel>().CreatePerformanceSensor("BatteryDataUpdate"))
            {
                data.IsFittingInTheChargerSupported = this.EvaluateCondition("IsFittingInTheChargerSupported");
                this.UpdateIsRechargeableAndReplaceable(data);

                this.UpdateBatteryLevel(data, batteryStatus);
                this.UpdateBatteryIsCharging(data, batteryStatus);
                this.UpdateBatteryIsFullyCharged(data, batteryStatus);

                this.UpdateBatteryLevelText(data);
                this.UpdateBatteryLevelTooltip(data);
            }
        }
        
        protected virtual void OnInstrumentSelectionChanged(SelectionChangedEvent e)
        {
            this.UpdateBatteryData(Data);
        }
        /// <summary>
        /// Connection handling is left to subclasses; the only subscription this class adds is for
        /// selection changes.
        /// </summary>
        protected abstract void OnConnectionStatusChanged<T>(PhoenixEvent<T> e);
    }
}
