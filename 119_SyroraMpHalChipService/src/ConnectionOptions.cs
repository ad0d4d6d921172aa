using Syrora.MpHal.HearingInstrumentContracts;
using System;

namespace Syrora.MpHal.ChipService
{
    /// <summary>
    /// Class containing advanced connection options.
    /// </summary>
    public class ConnectionOptions
    {
        /// <summary>
        /// Gets or sets whether to enter locked programming mode for an instrument being connected.
        /// </summary>
        public bool EnterLocked { get; set; }

        /// <summary>
        /// Gets or sets whether the High speed programming mode will be enetered when connecting.
        /// </summary>
        public bool EnterHighSpeedProgrammingMode { get; set; }

        /// <summary>
        /// Gets or sets the logging token to use for the connection.
        /// </summary>
        public Guid UpdateToken { get; set; }

        /// <summary>
        /// Gets or sets the target HIID data.
        /// </summary>
        public HiidData TargetHiid { get; set; }

        /// <summary>
        /// Gets or sets whether to keep the SOPI session during a DFU and stay in the Application mode. Instrument will soft reset, channels not closed.
        /// </summary>
        public bool KeepSopiSession { get; set; }

        /// <summary>
        /// Gets or sets the reconnect type that should be used when detecting an instrument
        /// </summary>
        public ReconnectType ReconnectType { get; set; }

        /// <summary>
        /// Builds a string consisting of property name and velue
        /// </summary>
        /// <returns>A string consisting of property name and velue</returns>
        public override string ToString()
        {
            // Only the two mode flags, the token and KeepSopiSession are written; TargetHiid and
            // ReconnectType do not appear in the text.
            return $"EnterLocked: {EnterLocked}, EnterHighSpeedProgrammingMode: {EnterHighSpeedProgrammingMode}, " +
                $"UpdateToken: {UpdateToken}, KeepSopiSession: {KeepSopiSession}";
        }
    }
}
