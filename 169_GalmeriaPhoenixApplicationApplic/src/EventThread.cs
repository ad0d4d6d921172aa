namespace Galmeria.Phoenix.Application.ApplicationCore
{
    /// <summary>
    /// Specifies the available subscription strategies, based on the thread on which events are published and receive the subscription.
    /// </summary>
    public enum EventThread
    {
        /// <summary>
        /// The subscription should receive events on the UI thread
        /// </summary>
        UI,
        /// <summary>
        /// The subscription should receive events on the publisher thread
        /// </summary>
        Publisher,
        /// <summary>
        /// The subscription should receive events on an exclusive background thread
        /// </summary>
        Background,
    }
}
