using System;

namespace Galmeria.Phoenix.CommonUI.Support.AutoFit
{
    /// <summary>
    /// This interface is intended to be used by view model classes that want to keep in sync with measurement runs.<br/>
    /// Since <see cref="AutoFit"/> is a singleton, the view model must not keep direct references and must take care of removing subscriptions.
    /// </summary>
    public interface IIsMeasurementRunningSupport
    {
        /// <summary>
        /// Gets a value indicating whether a measurement is currently running or not.<br/>
        /// <value>Returns whether the measurement is currently running or not.</value>
        /// </summary>
        bool IsRunning { get; }

        /// <summary>
        /// Occurs when the IsRunning flag changes. The event can be used to track the state change.
        /// </summary>
        event EventHandler RunningStateChanged;

        /// <summary>
        /// Subscribes to the measurement running state change event.
        /// </summary>
        void SubscribeToEvents();

        /// <summary>
        /// Unsubscribes from the measurement running state change event.
        /// </summary>
        void UnsubscribeFromEvents();
    }
}
