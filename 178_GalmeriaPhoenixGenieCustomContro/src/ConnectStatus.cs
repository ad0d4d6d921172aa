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
        // The statuses 179's connect-status indicators (ConnectStatusIndicator(Old)ViewModel, StatusIndicatorWithInstrumentInfoViewModel)
        // and their mapping ConnectInfoExtensions.ConnectInfoToConnectStatus use. Same meaning as a value above: an instrument search
        // (Searching opens the indicator's initial flow, as detection), no instrument found/detected, the connected side fitted in this
        // session (ConnectInfoToConnectStatus: connected and in sync; StatusIndicatorWithInstrumentInfo counts Connected as connected).
        Searching = Detecting,
        NotFound = NoInstrument,
        NotDetected = NoInstrument,
        FittingOnline = Connected,
        // states of their own
        NoSession = 12,
        FitError = 13,
        FitIDMismatch = 14,
        OtherOnline = 15,
        FitFromBatch = 16,
        SimulationConnected = 17,
        OnlineAfterFitWithIssues = 18,
        InUse = 19,
        Disconnected = 20,
        Incompatible = 21,
        AtACoupler = 22,
        UnWornInstrument = 23,
        BatteryLow = 24,
        // StatusIndicatorWithInstrumentInfo: "an error ... still counts as connected": the connected side with a fitting error
        Error = FitError,
    }
}
