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
        /// The office module's name for Lock (office events disabled while instruments are connected or detected)
        /// </summary>
        Disable = Lock,

        /// <summary>
        /// The office module's name for Unlock
        /// </summary>
        Enable = Unlock,

        /// <summary>
        /// 179's ConnectionModule's names: Lock when the connection flow starts, Unlock when it ends
        /// </summary>
        Connect = Lock,
        Release = Unlock,
        // 174 HiFirmwareUpgradeViewModelBase publishes Added "to lock office"; 179 FirmwareUpgradeHostViewModel publishes Remove when it
        // opens and undoes it with Add when it closes
        Added = Lock,
        Remove = Lock,
        Add = Unlock,
        // 179 HiFirmwareUpgradeViewModel unlocks the office when it does not connect after the upgrade
        CreateUnlock = Unlock,
        // 179's AutoFitViewModel locks the office for the AutoFit run and unlocks it on close; RemSettingsViewModelOld the same for REM
        NoahOfficeLock = Lock,
        NoahOfficeUnlock = Unlock,
        SetLocked = Lock,
        SetUnlocked = Unlock,
        // 179's InstrumentSelectionViewModel locks the office while instruments are selected and unlocks it after
        Locked = Lock,
        UnLocked = Unlock,
        // 174's AcousticsViewModel locks the observers for the whole apply "so that intermediate session states are not propagated"
        LockObservers = Lock,
        UnlockObservers = Unlock,
        // 179's Verifit view model locks the office when it opens (Stop) and unlocks it when it closes (Start); the feedback manager
        // locks it for a measurement and unlocks it on idle, abort or finish; the demo flex wizard locks it when fitting starts
        Stop = Lock,
        Start = Unlock,
        LockFromView = Lock,
        UnlockFromView = Unlock,
        StartFitting = Lock,
        // 179's SaveSettingsViewModel blocks the office's Quit/Open/Create events (its EventFilter) until saved and unblocks them
        // on a failed disconnect: the locker's Lock/Unlock with a filter
        Block = Lock,
        Unblock = Unlock
    }
}
