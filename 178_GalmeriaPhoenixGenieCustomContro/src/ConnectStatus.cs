namespace Galmeria.Phoenix.GenieCustomControls
{
    /// <summary>
    /// This enumerator defines the connection status of hardware device (Fitting instance)
    /// </summary>
    public enum ConnectStatus
    {
        /// <summary>
        /// Undefined
        /// </summary>
        Undefined = 0,
        /// <summary>
        /// Client is not connected
        /// </summary>
        NotConnected = 1,
        /// <summary>
        /// Client is connecting to device
        /// </summary>
        Connecting = 2,
        /// <summary>
        /// Client is connected to device
        /// </summary>
        Connected = 3,
        /// <summary>
        /// Client is connected to device and parameters are changed
        /// </summary>
        ConnectedDirty = 4,
        /// <summary>
        /// Client is connected and communicating with device
        /// </summary>
        Communicating = 5,
        /// <summary>
        /// Client is connected and communicating with device. Parameter change is handled
        /// </summary>
        CommunicatingDirty = 6,
        /// <summary>
        /// No instrument detected (Supported devices not found from the physical connection point)
        /// </summary>
        NoInstrument = 7,
        /// <summary>
        /// Starting to disconnect
        /// </summary>
        DisconnectingStarted = 8,
        /// <summary>
        /// Connection lost
        /// </summary>
        ConnectionLost = 9,
        /// <summary>
        /// Instruments are being detected.
        /// </summary>
        Detecting = 10,
        /// <summary>
        /// Settings are saved in the instrument's memory.
        /// </summary>
        SettingsSaved = 11,
    }
}
