namespace Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Possible states in HearingInstrument programming flow.
    /// </summary>
    [DataContract(Namespace = "")]
    public enum HearingInstrumentProgrammingState
    {
        /// <summary>
        /// Not specified.
        /// </summary>
        [EnumMember]
        NotDetected,

        /// <summary>
        /// Represents the state of waiting for server connection being established.
        /// </summary>
        [EnumMember]
        Disconnected,

        /// <summary>
        /// Represents the state of waiting for HI being connected to Fitter.
        /// </summary>
        [EnumMember]
        Connecting,

        /// <summary>
        /// Represents the idle state.
        /// </summary>
        [EnumMember]
        Connected,

        /// <summary>
        /// Represents the state of syncing HI session.
        /// </summary>
        [EnumMember]
        Syncing,

        /// <summary>
        /// Represents the state of any programming HI error.
        /// </summary>
        [EnumMember]
        Error,

        /// <summary>
        /// Represents the state of uploading local session data to the server.
        /// </summary>
        [EnumMember]
        Uploading,

        /// <summary>
        /// Represents the state of disconnect form the server with user initiative.
        /// </summary>
        [EnumMember]
        Disconnecting,

        /// <summary>
        /// Represents the state of unexpected disconnect from the fitting server.
        /// </summary>
        [EnumMember]
        ConnectionLost,
        HiConnecting = Connecting,
        NotConnected = Disconnected,
        NotPresent = NotDetected,
        ErrorConnect = Error,
        FittingSystemUpload = Uploading,
        Synced = 9,
        NoChange = 10
    }
}
