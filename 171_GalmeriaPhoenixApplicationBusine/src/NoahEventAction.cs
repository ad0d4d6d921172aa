namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    /// <summary>
    /// This is just to prevent Noah safety messages popups. 
    /// </summary>
    public enum NoahEventAction
    {
        /// <summary>
        /// Locks events from showing updates to Noah via WDHIPC
        /// </summary>
        Lock,

        /// <summary>
        /// Unlocks events from showing updates to Noah via WDHIPC
        /// </summary>
        Unlock,
    
        /// <summary>
        /// Clears send cache after refreshing feature availability
        /// </summary>
        ClearCache,

        /// <summary>
        /// Process last exising cached event
        /// </summary>
        ProcessCachedEvent,

        /// <summary>
        /// h11l: the office module's name for Lock (office events disabled while instruments are connected or detected)
        /// </summary>
        Disable = Lock,

        /// <summary>
        /// h11l: the office module's name for Unlock
        /// </summary>
        Enable = Unlock,

        /// <summary>
        /// h12u: 179's ConnectionModule's names: Lock when the connection flow starts, Unlock when it ends
        /// </summary>
        Connect = Lock,
        Release = Unlock
    }
}
