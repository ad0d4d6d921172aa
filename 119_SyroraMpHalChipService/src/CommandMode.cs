namespace Syrora.MpHal.ChipService
{
    /// <summary>
    /// The command mode of the chip to interact with the chip in current session.
    /// </summary>
    public enum CommandMode
    {
        /// <summary>
        /// No commands are sent to the device in this mode. Accessors can be used, but values are not send the device. Initial mode when application is opened.TCE 111 717 298
        /// </summary>
        Control = 0,
        /// <summary>
        /// The device will not enter special states when HI commands are sent. System 6500 will not enter ADR states.TCE 111 717 298
        /// </summary>
        Interactive = 1,
        /// <summary>
        /// The device will enter special states when HI commands are sent. System 6500 will enter ADR operation state.TCE 111 717 298
        /// </summary>
        Operation = 2,
        /// <summary>
        /// Mode is set by service while running background command. In this mode, no other HI commands can be sent, GetHIID is allowed to give correct information about system 6500.TCE 111 717 298
        /// </summary>
        BackgroundOperation = 3,
        NoTransport = 4,
        Background = 5,
        BackgroundPersist = 6,
        BackgroundEnqueueIfBusy = 7,
        ParallelCancelableDependingOnError = 8,
    }
}
