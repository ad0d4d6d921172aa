using System;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.Entertainment;
using Galmeria.Phoenix.CommonUI.Support.Verifit;

namespace Galmeria.Phoenix.GenieViews
{
    /// <summary>
    /// Each waiting screen gets its own instance, so one closed screen's state and subscriptions
    /// never carry over to the next.
    /// </summary>
    [Export(typeof(ShouldCloseVerifitEntertainment), IsSingleton = false)]
    public sealed class ShouldCloseVerifitEntertainment : IShouldClose
    {
        #region [Fields]

        private readonly Lazy<IEventAggregator> eventAggregator;
        private readonly Lazy<IFittingSupport> fittingSupport;
        private readonly IVerifitConfigurationFlow verifitConfigurator;
        private bool shouldClose;
        private bool useWaitIndicator;

        #endregion

        #region [Constructor]

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="verifitConfigurator">the verifit automated configuration</param>
        /// <param name="eventAggregator">The event aggregator</param>
        /// <param name="fittingSupport">The fitting support</param>
        [ImportingConstructor]
        public ShouldCloseVerifitEntertainment(IVerifitConfigurationFlow verifitConfigurator, Lazy<IEventAggregator> eventAggregator, Lazy<IFittingSupport> fittingSupport)
        {
            this.eventAggregator = eventAggregator;
            this.fittingSupport = fittingSupport;

            this.verifitConfigurator = verifitConfigurator;
            // Completion of the configuration flow closes the screen whatever session is current,
            // unlike the aggregator events below, which are filtered by session.
            this.verifitConfigurator.ConfigurationFlowCompleted += this.OnConfigurationFlowCompleted;

            // Subscriptions start in the constructor, so Cleanup must be called to detach them;
            // otherwise the aggregator keeps calling this instance after its screen is gone.
            this.SubscribeToEvent<DeviceConnectedEvent>(this.OnDeviceConnected);
            this.SubscribeToEvent<DeviceConnectionLostEvent>(this.OnDeviceConnectionLost);
            this.SubscribeToEvent<DeviceErrorOccurredEvent>(this.OnDeviceErrorOccurred);
            this.SubscribeToEvent<CommunicationErrorEvent>(this.OnCommunicationError);
            this.SubscribeToEvent<ConnectionStatusChangedEvent>(this.OnConnectionStatusChanged);
            this.SubscribeToEvent<DeviceConfigurationChangedEvent>(this.OnDeviceConfigurationChanged);

            // Starts true without raising UseWaitIndicatorChanged, because nothing can be
            // listening yet.
            this.useWaitIndicator = true;
        }

        #endregion

        #region [IShouldClose Members]

        /// <summary>
        /// Gets a value indicating whether this instance should close.
        /// </summary>
        /// <value><c>true</c> if the current presentation should close; otherwise, <c>false</c>.</value>
        public bool ShouldClose
        {
            get { return this.shouldClose; }
            internal set
            {
                // Raising only on a real change means repeated close triggers (for example an
                // error followed by a lost connection) notify listeners once.
                if (value != this.shouldClose)
                {
                    this.shouldClose = value;
                    this.ShouldCloseChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the wait indicator is needed.
        /// </summary>
        public bool UseWaitIndicator
        {
            get { return this.useWaitIndicator; }
            set
            {
                if (value != this.useWaitIndicator)
                {
                    this.useWaitIndicator = value;
                    this.UseWaitIndicatorChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Occurs when [should closed changed].
        /// </summary>
        public event EventHandler ShouldCloseChanged;

        /// <summary>
        /// Occurs when [use wait indicator state changed]
        /// </summary>
        public event EventHandler UseWaitIndicatorChanged;

        /// <summary>
        /// Evaluates the event.
        /// </summary>
        public void Evaluate()
        {
        }

        /// <summary>
        /// Cleanup for this instance.
        /// </summary>
        public void Cleanup()
        {
            this.UnsubscribeFromEvent<DeviceConnectedEvent>(this.OnDeviceConnected);
            this.UnsubscribeFromEvent<DeviceConnectionLostEvent>(this.OnDeviceConnectionLost);
            this.UnsubscribeFromEvent<DeviceErrorOccurredEvent>(this.OnDeviceErrorOccurred);
            this.UnsubscribeFromEvent<CommunicationErrorEvent>(this.OnCommunicationError);
            this.UnsubscribeFromEvent<ConnectionStatusChangedEvent>(this.OnConnectionStatusChanged);
            this.UnsubscribeFromEvent<DeviceConfigurationChangedEvent>(this.OnDeviceConfigurationChanged);


            // The aggregator handlers are removed first and unconditionally; the flow handler is
            // detached only when a configurator was supplied.
            if (this.verifitConfigurator != null)
            {
                this.verifitConfigurator.ConfigurationFlowCompleted -= this.OnConfigurationFlowCompleted;
            }
        }

        #endregion

        #region [Handler events]

        /// <summary>
        /// Update event when Verifit device is connected
        /// </summary>
        /// <param name="e"></param>
        private void OnDeviceConnected(DeviceConnectedEvent e)
        {
            // Events carry a session id so that analyzer activity belonging to another fitting
            // session does not close this session's screen.
            if (e.FittingSessionId == this.fittingSupport.Value.SessionId)
            {
                this.ShouldClose = true;
            }
        }

        /// <summary>
        /// Update event when Verifit device connection is lost
        /// </summary>
        /// <param name="e"></param>
        private void OnDeviceConnectionLost(DeviceConnectionLostEvent e)
        {
            if (e.FittingSessionId == this.fittingSupport.Value.SessionId)
            {
                this.ShouldClose = true;
            }
        }

        /// <summary>
        /// Update event when a Verifit device error occurs
        /// </summary>
        /// <param name="e"></param>
        private void OnDeviceErrorOccurred(DeviceErrorOccurredEvent e)
        {
            if (e.FittingSessionId == this.fittingSupport.Value.SessionId)
            {
                this.ShouldClose = true;
            }
        }

        /// <summary>
        /// Update event when a Verifit communication error occurs
        /// </summary>
        /// <param name="e"></param>
        private void OnCommunicationError(CommunicationErrorEvent e)
        {
            if (e.FittingSessionId == this.fittingSupport.Value.SessionId)
            {
                this.ShouldClose = true;
            }
        }

        /// <summary>
        /// Update event when Verifit connection status changes
        /// </summary>
        /// <param name="e"></param>
        private void OnConnectionStatusChanged(ConnectionStatusChangedEvent e)
        {
            if (e.FittingSessionId == this.fittingSupport.Value.SessionId)
            {
                // Other status changes, such as moving between online states without an error,
                // leave the screen open.
                if (e.ConnectionInfo.IsInStatus(InstrumentConnectionStatus.Offline) || e.ConnectionInfo.HasError())
                {
                    this.ShouldClose = true;
                }
            }
        }

        /// <summary>
        /// Update event when device configuration changes
        /// </summary>
        /// <param name="e"></param>
        private void OnDeviceConfigurationChanged(DeviceConfigurationChangedEvent e)
        {
            if (e.FittingSessionId == this.fittingSupport.Value.SessionId)
            {
                this.ShouldClose = true;
            }
        }

        /// <summary>
        /// Update event when the configuration flow gets completed
        /// </summary>
        /// <param name="e"></param>
        private void OnConfigurationFlowCompleted(object sender, EventArgs e)
        {
            // No session check here: the flow instance injected into this object is the only
            // source.
            this.ShouldClose = true;
        }

        /// <summary>
        /// Subscribes to event.
        /// </summary>
        /// <typeparam name="TEventType">Type of the event type.</typeparam>
        /// <param name="action">The action.</param>
        private void SubscribeToEvent<TEventType>(Action<TEventType> action)
            where TEventType : PhoenixEvent<TEventType>, new()
        {
            // Handlers run on the UI thread, so the ShouldClose change and its event reach
            // listeners on that thread.
            this.eventAggregator.Value.Subscribe(action, EventThread.UserInterfaceThread);
        }

        /// <summary>
        /// Unsubscribe for event.
        /// </summary>
        /// <typeparam name="TEventType">Type of the event type.</typeparam>
        /// <param name="action">The action.</param>
        private void UnsubscribeFromEvent<TEventType>(Action<TEventType> action)
            where TEventType : PhoenixEvent<TEventType>, new()
        {
            this.eventAggregator.Value.Unsubscribe(action);
        }

        #endregion

        #region Factory


        /// <summary>
        /// Factory interface for creating an instance of the entertainment using Managed Extensibility Framework
        /// </summary>
        [ImportingFactory]
        public delegate ShouldCloseVerifitEntertainment Factory();

        #endregion
    }
}
