/*
 * Lists the measurement states as a data contract enum. Because every member carries EnumMember,
 * the serializer writes and reads them by name, and a name it does not know fails to deserialize.
 * Look-alike names such as Complete and Completed, or Initialising and Initializing, are separate
 * values.
 */
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic
{
    /// <summary>
    /// States of a real-ear measurement, sent from the measurement manager to the application as XML.
    /// </summary>
    [DataContract]
    public enum RemMeasurementState
    {
        /// <summary>
        /// No member has an explicit number, so Aborted is 0 and is what
        /// default(RemMeasurementState) gives. Inserting a member shifts the numbers of all those
        /// after it.
        /// </summary>
        [EnumMember] Aborted,
        [EnumMember] Calibrating,
        [EnumMember] Complete,
        [EnumMember] Completed,
        [EnumMember] CompletelyFinished,
        [EnumMember] Creating,
        [EnumMember] EqualizationFinished,
        [EnumMember] EqualizationStarted,
        [EnumMember] Equalizing,
        [EnumMember] EqualizingCompleted,
        [EnumMember] Failed,
        [EnumMember] Finished,
        [EnumMember] HiMuteStarted,
        [EnumMember] Idle,
        [EnumMember] Initialising,
        [EnumMember] Initializing,
        [EnumMember] Initiated,
        [EnumMember] MeasurementCompleted,
        [EnumMember] MeasurementInProgress,
        [EnumMember] MeasurementStarted,
        [EnumMember] MeasurementStarting,
        [EnumMember] MeasurementStopped,
        [EnumMember] MeasurementSuccessful,
        [EnumMember] MeasurementTubePinch,
        [EnumMember] Measuring,
        [EnumMember] MeasuringStopped,
        [EnumMember] OutputReady,
        [EnumMember] Processing,
        [EnumMember] RemSystemBusy,
        [EnumMember] RemSystemReady,
        [EnumMember] Reopened,
        [EnumMember] Restart,
        [EnumMember] Started,
        [EnumMember] Stopped,
    }
}
