namespace Galmeria.Phoenix.BusinessLogic.DetectConnectEngine
{
    partial class DifferentSerialNumberConflict
    {
        /// <summary>
        /// True when the detected instrument carries the serial number the session holds for the
        /// side; a session without a serial number or no detected instrument counts as the same.
        /// </summary>
        private bool HasSameSerialNumber()
        {
            var sessionSerialNumber = this.sessionData?.InstrumentSelection?.Value(this.side)?.SerialNumber;
            if (this.phoenixInstrument == null || string.IsNullOrEmpty(sessionSerialNumber))
            {
                return true;
            }

            return string.Equals(sessionSerialNumber, this.phoenixInstrument.Serial, System.StringComparison.Ordinal);
        }
    }
}
