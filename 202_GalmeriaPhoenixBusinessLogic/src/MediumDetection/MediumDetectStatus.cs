using System.Runtime.Serialization;


namespace Galmeria.Phoenix.BusinessLogic.MediumDetection
{
    /// <summary>
    /// Enumeration of the status events indicating the beginning and completion of the 
    /// detection of compatible medium devices.
    /// </summary>
    [DataContract]
    public enum MediumDetectStatus
    {
        /// <summary>
        /// Event fired at beginning of mediumdetect process, before enumeration is started.
        /// </summary>
        [EnumMember]
        Started,

        /// <summary>
        /// Event fired when the medium detect is completed successfully.
        /// </summary>
        [EnumMember]
        Completed,
        MediumInStandby = 2,
        SearchingForMedium = 3,
        Finished = Completed,
        InProgress = Started,
        NoConnection = 4
    }
}
