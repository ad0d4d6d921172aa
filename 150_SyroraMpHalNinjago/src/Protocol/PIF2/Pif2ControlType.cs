namespace Syrora.MpHal.Ninjago.Protocol.PIF2
{
    /// <summary>
    /// Control Types are indicated in control message response. Control message
    /// instructs the instrument MCU ISP to perform some action
    /// </summary>
    public enum Pif2ControlType
    {
        /// <summary>
        /// Backdoor and ResetBootFromRam both boot from RAM. ClearCause resets the cause instead of
        /// booting.
        /// </summary>
        Backdoor = 0x00,            // Similar to BootFromRam
        ResetBootFromRam = 0x01,    // Similar to BootFromRam
        ResetBootFromNvram = 0x02,  // Similar to BootFromNvram
        ResetBootProgrammingMode = 0x03,
        ClearCause = 0x04
    }
}
