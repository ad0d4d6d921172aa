namespace Syrora.MpHal.Ninjago
{
    /// <summary>
    /// Legacy error codes an instrument can answer a command with.
    /// </summary>
    public enum LegacyErrorId
    {
        None = 0,

        /// <summary>
        /// The encrypted link fell out of step; the update session has to be opened again.
        /// </summary>
        EncryptionDesynced,
    }
}
