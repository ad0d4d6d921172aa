/*
 * Tracks whether a REM measurement is running for the current fitting session and raises
 * RunningStateChanged when that flag flips. SubscribeToEvents must be called before any state is
 * tracked. It registers a handler on the event aggregator that maps each
 * MeasurementStateChangedEvent for this session onto IsRunning, and UnsubscribeFromEvents removes
 * that handler. Both dependencies are Lazy, so neither is resolved until events are subscribed or
 * handled.
 */
using System;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.CommonUI.Support.AutoFit;

namespace Galmeria.Phoenix.CommonUI.Support.AutoFit
{
    [Export(typeof(IIsMeasurementRunningSupport), IsSingleton = true)]
    public class IsMeasurementRunningSupport : IIsMeasurementRunningSupport
    {
        private readonly Lazy<IFittingSupport> fittingSupport;
        private readonly Lazy<IEventAggregator> eventAggregator;
        private bool isRunning;

        [ImportingConstructor]
        public IsMeasurementRunningSupport(Lazy<IEventAggregator> eventAggregator, Lazy<IFittingSupport> fittingSupport)
        {
            this.eventAggregator = eventAggregator;
            this.fittingSupport = fittingSupport;
        }

        #region IIsMeasurementRunningSupport

        public bool IsRunning
        {
            get => isRunning;
            // Raises RunningStateChanged only on a real change, so a Measuring event followed by a
            // Processing event notifies listeners once.
            private set
            {
                if (isRunning != value)
                {
                    isRunning = value;
                    RunningStateChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public event EventHandler RunningStateChanged;

        public void SubscribeToEvents()
        {
            SubscribeToEvent<MeasurementStateChangedEvent>(OnMeasurementStateChanged);
        }

        public void UnsubscribeFromEvents()
        {
            UnsubscribeFromEvent<MeasurementStateChangedEvent>(OnMeasurementStateChanged);
        }

        #endregion

        #region Event Handling

        private void OnMeasurementStateChanged(MeasurementStateChangedEvent e)
        {
            // Events from other fitting sessions are dropped. The session id is read at handling
            // time, so a session switch takes effect immediately.
            if (e.FittingSessionId != fittingSupport.Value.SessionId)
            {
                return;
            }
            
            // Any state not matched below leaves IsRunning as it was.
            switch (e.MeasurementState)
            {
                case RemMeasurementState.Measuring:
                case RemMeasurementState.Processing:
                    IsRunning = true;
                    break;
                case RemMeasurementState.Idle:
                case RemMeasurementState.Initialising:
                    IsRunning = false;
                    break;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Defaults to the UserInterface thread, so OnMeasurementStateChanged, and any
        /// RunningStateChanged listeners it triggers, are dispatched with that option.
        /// </summary>
        private void SubscribeToEvent<TEventType>(Action<TEventType> action, EventThread threadOption = EventThread.UserInterface) where TEventType : PhoenixEvent<TEventType>, new()
        {
            eventAggregator.Value.Subscribe(action, threadOption);
        }

        private void UnsubscribeFromEvent<TEventType>(Action<TEventType> action) where TEventType : PhoenixEvent<TEventType>, new()
        {
            eventAggregator.Value.Unsubscribe(action);
        }

        #endregion
    }
}
