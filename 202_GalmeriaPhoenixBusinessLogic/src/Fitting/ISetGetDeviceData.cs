using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.Fitting
{
    /// <summary>
    /// Represents options for audible change handling.
    /// </summary>
    [DataContract]
    public enum SetDeviceDataPersistanceOption
    {
        /// <summary>
        /// Audible change and background persist - the instrument audible change is applied immediately,
        /// while the permanent back ground instrument data update is asynchronousely planned for later.
        /// </summary>
        [EnumMember]
        AudibleAndBackgroundPersist,

        /// <summary>
        /// Audible change and instant persist - the instrument setting is applied and the change is instantly persisted.
        /// Scenarios: Remote control.
        /// </summary>
        [EnumMember]
        AudibleAndInstantlyPersist,

        /// <summary>
        /// Audible change only (persist later) - Fasttrack scenario: trying different controls, finally store the instrument
        /// setting. When should the data be actually persisted? A possible case would be that the session is finished, while
        /// there is still pending data. Assumption: this setting is to be restored when session is restored... Is this session specific setting?
        /// </summary>
        [EnumMember]
        AudibleOnly,

        /// <summary>
        /// Persist only (non audible change) - Your Hear assistant scenario: write the available aggregated parameters to the instrument non-audibly.
        /// </summary>
        [EnumMember]
        PersistOnly,
        None,
        // Options the hardware-abstraction facade maps to and from the HAL.
        ToCachedAndQuickSyncImage = 5, ToCachedImage = 6, ToHi = 7, ToQuickSyncImage = 8,
        WithDeviceDataCacheSave = 9
    }

    /// <summary>
    /// Represents options for audible change protocol execution.
    /// </summary>
    [DataContract]
    public enum FlushDeviceDataPersistanceOption
    {
        /// <summary>
        /// Audible change - the instrument audible change is applied immediately
        /// </summary>
        [EnumMember]
        Audible,

        /// <summary>
        /// Audible change and instant persistance - the instrument setting is applied and the change is instantly persisted.
        /// Scenariors: FireFly scenario: trying different controls, finally store the instrument setting using the 'Keep changes' button.
        /// </summary>
        [EnumMember]
        AudibleAndPersisted,
        // Options the hardware-abstraction facade maps to the HAL.
        FromCachedImage = 2, FromQuickSyncImage = 3, Immediately = 4, WaitForDataProcessing = 5
    }
}
