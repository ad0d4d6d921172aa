using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic
{
    /// <summary>
    /// Unknown is 0, the default for an unset status.
    /// </summary>
    [DataContract]
    public enum CoreDumpStatus
    {
        [EnumMember]
        Unknown = 0,

        /// <summary>
        /// It is still required that metadata is updated, unless
        /// the Chip is reset, in that case a reset will follow.
        /// </summary>
        [EnumMember]
        Abandoned = 1,

        /// <summary>
        /// Requires a reboot.
        /// </summary>
        [EnumMember]
        ErrorWhenReadingOutCoreDumpsDuringUpdate = 2,

        /// <summary>
        /// This could potentially also date when the WebService was
        /// stopped after an incomplete read had occured.
        /// Plausibility checks remain in the WS. 
        /// </summary>
        [EnumMember]
        ReadyToStartReadingCoreDumps = 3,

        /// <summary>
        /// First gettable status.
        /// </summary>
        [EnumMember]
        CoreDumpsReadyForUploadToCloud = 4,

        // Other names the callers use for the same values.
        Disabled = Abandoned,
        NotReadingCores = ReadyToStartReadingCoreDumps,
        CoreDumpsAreReady = CoreDumpsReadyForUploadToCloud,
        ReadyToBeUploaded = CoreDumpsReadyForUploadToCloud,
        FailedReadingCoreDump = ErrorWhenReadingOutCoreDumpsDuringUpdate,
        Inconclusive = 6,
        InvalidCoreDump = 7,
        ReadCoreDump = ReadyToStartReadingCoreDumps,
        ReadingCoreDumpsSucceeded = CoreDumpsReadyForUploadToCloud,
        UpdateCoreDumpOrLogStatusFailed = ErrorWhenReadingOutCoreDumpsDuringUpdate
    }
}
