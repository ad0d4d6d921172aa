namespace Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager
{
    /// <summary>
    /// Outcome of trying to unlock instruments with a code.
    /// </summary>
    public enum ActivateInstrumentsResult
    {
        /// <summary>
        /// The code was not valid.
        /// </summary>
        InvalidCode,
        /// <summary>
        /// The instruments were unlocked for the session and any previously unlocked instruments were locked back.
        /// </summary>
        InstrumentsUnlocked,
        /// <summary>
        /// The instruments are still locked for the session, but unlocking of instruments is still possible.
        /// </summary>
        InstrumentsLocked,
        /// <summary>
        /// The previously unlocked instruments could not be locked back.
        /// </summary>
        RemoveFailed,
        // Names callers use
        Invalid = InvalidCode,
        Activated = InstrumentsUnlocked,
        Deactivated = InstrumentsLocked,
        Error = 10,
        // 174's firmware-upgrade support drops its package cache when the activation changed the instruments (unlocked them,
        // as 174's DemoFlexSupport clears on Activated); NoActivationPossible is a result of its own (174 DemoFlexSupport)
        InstrumentsChanged = InstrumentsUnlocked,
        NoActivationPossible = 11,
        // 179 ActivateInstallationCodePreferencesViewModel publishes no activation event for this result (a silicon firmware update is needed first)
        SiliconFirmwareUpdateRequired = 12,
    }
}
