namespace Galmeria.Cosmos
{
    /// <summary>
    /// Codes of the NEWT board firmware the Saga tests check against.
    /// </summary>
    internal static class NEWT
    {
        /// <summary>
        /// Status byte of a native command; 1 means it was carried out.
        /// </summary>
        internal enum ExitStatus : byte
        {
            FAIL = 0,
            OK = 1,
        }

        /// <summary>
        /// Who drives an LED output: the firmware, or the host through the analog output value.
        /// </summary>
        internal enum eLedConfig : byte
        {
            Automatic = 0,
            Override = 1,
        }
    }
}
