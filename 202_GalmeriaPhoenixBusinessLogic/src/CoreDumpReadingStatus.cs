using System;
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic
{
    /// <summary>
    /// Enables different parts of a connect flow to act on different outcomes of a core dump reading operation.
    /// </summary>
    [DataContract]
    [SessionDataContract]
    public class CoreDumpReadingStatus : IGenericDataObject
    {
        /// <summary>
        /// Key used to hold this status in temporary data during the core dump connect flow.
        /// </summary>
        public const string TemporaryDataKeyCoreDumpFlowConnectInfo = "CoreDumpReadingStatusTemporaryKey";


        /// <summary>
        /// Used for deserialization. Private since it does not set the mandatory fields.
        /// </summary>
        private CoreDumpReadingStatus()
        { 
        }

        /// <summary>
        /// Contructs an instance in the failed case (<see cref="CoreDumpStatus.Abandoned"/>/<see cref="CoreDumpStatus.ErrorWhenReadingOutCoreDumpsDuringUpdate"/>)
        /// </summary>
        /// <param name="coreDumpStatus">Subset of <see cref="CoreDumpStatus"/> that are valid to put into this constructor. Since the reasons for failure is different for the cases.</param>
        /// <param name="statusMessage">Optional message to be logged and displayed to the fitter upon failure.</param>
        public CoreDumpReadingStatus(CoreDumpStatus coreDumpStatus, string statusMessage)
        {
            // The message is assigned before the status is validated, but an invalid status still
            // throws, so no instance escapes.
            this.StatusMessage = statusMessage;

            // Method will not be able to check this since enum cannot be set to use flags
            bool isFailedStatus = (coreDumpStatus == CoreDumpStatus.Abandoned || coreDumpStatus == CoreDumpStatus.ErrorWhenReadingOutCoreDumpsDuringUpdate);

            // Only Abandoned and ErrorWhenReadingOutCoreDumpsDuringUpdate are accepted here; any
            // success status must use the other public constructor.
            if (!isFailedStatus)
            {
                throw new ArgumentException($"illegal status used", nameof(coreDumpStatus));
            }

            this.Status = coreDumpStatus;
        }

        /// <summary>
        /// Constructs an instance in the successfull cases (<see cref="CoreDumpStatus.ReadyToStartReadingCoreDumps"/>/<see cref="CoreDumpStatus.CoreDumpsReadyForUploadToCloud"/>)
        /// </summary>
        /// <param name="coreDumpStatus">Subset of <see cref="CoreDumpStatus"/> that are valid to put into this constructor. Since the reasons for success is different for the cases.</param>
        /// <param name="coreDumpInstrumentInfo">Either a null object or a fully constructed <see cref="CoreDumpInstrumentInfo"/></param>
        public CoreDumpReadingStatus(CoreDumpStatus coreDumpStatus, CoreDumpInstrumentInfo coreDumpInstrumentInfo)
        {
            this.CoreDumpInstrumentInfo = coreDumpInstrumentInfo;
            // Method will not be able to check this since enum cannot be set to use flags
            bool isSuccessStatus = (coreDumpStatus == CoreDumpStatus.ReadyToStartReadingCoreDumps || coreDumpStatus == CoreDumpStatus.CoreDumpsReadyForUploadToCloud);
            
            // Only ReadyToStartReadingCoreDumps and CoreDumpsReadyForUploadToCloud are accepted;
            // the instrument info may still be null.
            if (!isSuccessStatus)
            {
                throw new ArgumentException($"illegal status used", nameof(coreDumpStatus));
            }

            this.Status = coreDumpStatus;
        }

        /// <summary>
        /// <see cref="CoreDumpStatus"/> example: <see cref="CoreDumpStatus.Abandoned"/>
        /// </summary>
        [DataMember(IsRequired = true, Order = 10)]
        public CoreDumpStatus Status { get; set; }

        /// <summary>
        /// Optional value to describe what happened in a failed case. Must always contain a value
        /// in the failed case (<see cref="CoreDumpStatus.Abandoned"/>/<see cref="CoreDumpStatus.ErrorWhenReadingOutCoreDumpsDuringUpdate"/>).
        /// </summary>
        [DataMember(IsRequired = false, Order = 20)]
        public string StatusMessage { get; set; }

        /// <summary>
        /// Optional. Set to non-null in successful case (<see cref="CoreDumpStatus.ReadyToStartReadingCoreDumps"/>/<see cref="CoreDumpStatus.CoreDumpsReadyForUploadToCloud"/>)
        /// </summary>
        [DataMember(IsRequired = false, Order = 30)]
        public CoreDumpInstrumentInfo CoreDumpInstrumentInfo { get; set; }

        public IGenericDataObject Copy()
        {
            // Copy uses the private constructor so both the message and the instrument info are
            // kept whatever the status is; the public constructors would each drop one of them.
            return new CoreDumpReadingStatus(Status, StatusMessage, (CoreDumpInstrumentInfo)CoreDumpInstrumentInfo?.Copy());
        }

        /// <summary>
        /// Used by copy function. Private to avoid having the others use it since it takes narrower type for <see cref="CoreDumpInstrumentInfo"/>.
        /// </summary>
        /// <param name="status"></param>
        /// <param name="statusMessage"></param>
        /// <param name="coreDumpInstrumentInfo"></param>
        private CoreDumpReadingStatus(CoreDumpStatus status, string statusMessage, CoreDumpInstrumentInfo coreDumpInstrumentInfo)
        {
            // No status validation here: the copy reproduces whatever combination the source held,
            // including one restored by deserialization.
            this.Status = status;
            this.StatusMessage = statusMessage;
            this.CoreDumpInstrumentInfo = coreDumpInstrumentInfo;
        }
    }
}
