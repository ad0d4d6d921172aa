using System.Runtime.Serialization;

namespace Syrora.MpHal.MediumService
{
    /// <summary>
    ///     Medium detect status
    /// </summary>
    [DataContract]
    public enum MediumDetectStatus
    {
        /// <summary>
        /// Started comes first. Each run should then end with exactly one of Aborted or Completed.
        /// </summary>
        [EnumMember] Started,

        [EnumMember] Aborted,

        [EnumMember] Completed,

        // The Windows medium detection's names for Aborted and Completed.
        Cancelled = 200,
        Finished = Completed
    }
}
