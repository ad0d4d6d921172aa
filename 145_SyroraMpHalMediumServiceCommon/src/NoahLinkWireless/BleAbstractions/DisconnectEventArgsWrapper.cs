namespace Syrora.MpHal.MediumService.Common.NoahLinkWireless.BleAbstractions
{
    /// <summary>
    /// Wraps BGLib.ExtendedDisconnectedEventArgs
    /// </summary>
    public class DisconnectEventArgsWrapper
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DisconnectEventArgsWrapper"/> class.
        /// </summary>
        public DisconnectEventArgsWrapper(byte reason, string reasonText)
        {
            // Keeps the disconnect reason code along with its text, so callers need not depend on
            // the underlying library's event type.
            Reason = reason;
            ReasonText = reasonText;
        }

        public byte Reason { get; internal set; }

        public string ReasonText { get; internal set; }
    }
}
