namespace Syrora.MpHal.MediumService.Common
{
    /// <summary>
    /// ConnectionStateOnPortChangedEventArgs is passed as argument when the IMediumController.ConnectionStateOnPortChanged is raised.
    /// </summary>
    /// <seealso cref="System.EventArgs" />
    public class ConnectionStateOnPortChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ConnectionStateOnPortChangedEventArgs"/> class.
        /// </summary>
        /// <param name="port">The port number, which connection state has changed.</param>
        /// <param name="connectionState">The new connection state of the port.</param>
        public ConnectionStateOnPortChangedEventArgs(string port, ConnectionState connectionState)
        {
            Port = port;
            ConnectionState = connectionState;
        }

        /// <summary>
        /// Gets the port with state changed
        /// </summary>
        public string Port { get; }

        /// <summary>
        /// Gets the connection state of the port.
        /// </summary>
        public ConnectionState ConnectionState { get; }
    }
}
