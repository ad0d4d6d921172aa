using System.Threading.Tasks;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    /// <summary>
    /// Session-level fitting operations built over per-side connections. Several operations come in
    /// a synchronous and an asynchronous form with the same intent; the async forms take an
    /// explicit medium connection and side list. keepFittingId and keepSameFittingId decide whether
    /// the fitting id stored on the device is kept. The Read methods report failure through their
    /// bool result rather than throwing, so callers must check it.
    /// DeviceDataEqualWithoutFittingIdAndVolatileEndUserSettings compares two DeviceData values
    /// while ignoring the fitting id and volatile end user settings, so a change to those alone
    /// still compares equal. ActivateTechnicalMode and DeactivateTechnicalMode return a bool that
    /// the caller must check.
    /// </summary>
    public interface IFittingManagerFacade
    {
        /// <summary>
        /// Sets device data to device memory session.
        /// </summary>
        void SetDeviceData(SessionData sessionData, bool keepFittingId = false);

        /// <summary>
        /// Sets device data to device memory session.
        /// </summary>
        void SetDeviceData(SessionData sessionData, StrictSide[] sides, bool keepFittingId = false);

        /// <summary>
        /// Sets device data to device memory session.
        /// </summary>
        Task SetDeviceDataAsync(SessionData sessionData, MediumConnectionSession mediumConnectionSession, StrictSide[] sides, bool keepSameFittingId = false);

        /// <summary>
        /// Read device data from memory session for the data specified
        /// </summary>
        /// <returns>Success</returns>
        Task<bool> ReadMemorySessionDataAsync(SessionData sessionData, MediumConnectionSession mediumConnectionSession, StrictSide[] sides);

        /// <summary>
        /// Read Data Logging Counters and IntegrityCheckCounter from device
        /// </summary>
        /// <returns>Success</returns>
        Task<bool> ReadDataLoggingCountersAsync(SessionData sessionData, MediumConnectionSession mediumConnectionSession, StrictSide[] sides);

        /// <summary>
        /// Reads Adaptation Manager Progress from device
        /// </summary>
        Task ReadAdaptationManagerProgressAsync(SessionData sessionData, MediumConnectionSession mediumConnectionSession, StrictSide[] sides);

        /// <summary>
        /// Writes HiidData to device
        /// </summary>
        Task RestoreDeviceDataBackup(SessionData sessionData, MediumConnectionSession mediumConnectionSession);

        /// <summary>
        /// Commits memory session data to non volatail memory
        /// </summary>
        void FlushDeviceData(SessionData sessionData, MediumConnectionSession mediumConnectionSession, bool requiresSynchronization);

        /// <summary>
        /// Commits memory session data to non volatail memory
        /// </summary>
        Task FlushDeviceDataAsync(SessionData session, MediumConnectionSession mediumConnectionSession,StrictSide[] connectedSides, bool requiresSynchronization);

        /// <summary>
        /// Restore device data from upload snapshot if such exists
        /// </summary>
        void RestoreRemoteAssistanceUploadSnapshot(string sessionId);

        /// <summary>
        /// Check wether DeviceData Hiid or Parameter Data equals, but ignores FittingID and VolatileEndUserSettingData
        /// </summary>
        bool DeviceDataEqualWithoutFittingIdAndVolatileEndUserSettings(HalDataTypes.DeviceData x, HalDataTypes.DeviceData y);

        /// <summary>
        /// Activates a technical mode on the specified side
        /// </summary>
        bool ActivateTechnicalMode(SessionData sessionData, StrictSide side, TechnicalMode technicalMode);

        /// <summary>
        /// Deactivates the technical mode on the specified side
        /// </summary>
        bool DeactivateTechnicalMode(SessionData sessionData, StrictSide side);

        /// <summary>
        /// Activates a program slot for sides in a session
        /// </summary>
        void ActivateProgramSlot(SessionData sessionData, ProgramSlot slotId);

        /// <summary>
        /// Activates a program slot for sides in a session
        /// </summary>
        Task ActivateProgramSlotAsync(SessionData sessionData, ProgramSlot slotId);

        /// <summary>
        /// Clears end user settings
        /// </summary>
        Task ClearEndUserSettingsOnDisconnect(SessionData sessionData);

        /// <summary>
        /// Clears end user settings
        /// </summary>
        Task ClearAllEndUserSettings(SessionData sessionData, StrictSide[] sides);

    }
}
