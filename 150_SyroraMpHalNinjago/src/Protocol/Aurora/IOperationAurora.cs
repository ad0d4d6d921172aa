using System;

namespace Syrora.MpHal.Ninjago.Protocol.Aurora
{
    /// <summary>
    /// Extends IOperation with Aurora specific properties. Common for all Aurora Operations like,
    /// ReadRam, WriteRam and ReadNvram.
    /// </summary>
    public interface IOperationAurora: IPayloadOperation, IOperation
    {
        /// <summary>
        /// This will be the byte code identifying the operation on the instrument. Common for 
        /// all Aurora Operations that have an equivalent on the instrument side.
        /// </summary>
        byte OperationCode { get; }

        /// <summary>
        /// Each fully implemented operation must perform a check of the received operation status.  
        /// The status byte can be one container single or concatenated status field. This function checks 
        /// the validity of the received combined and separated status.
        /// A Combined status example: OperationStatusOk in first byte, a second of status can be of type OperationStatusWriteProtectedFile.
        /// A Separated status example: where the first byte dictates the status for whole message for the entire message payload.
        /// </summary>
        /// <param name="statusCode">specifies which operation status to check</param>
        /// <returns>true if the status code for the operation was as expected for this check</returns>
        ExecutionResult CheckOperationStatus(byte statusCode);

        /// <summary>
        /// Certain operations are allowed to be concatenated, such as read and read-and-check-crc.
        /// Crc operations are considered not concatenatble by default to ensure every crc operation 
        /// is performed independetly unless a specialized implimentation overrides this if it's certain
        /// that a single verification conveys and guarantees validity of multiple operations.
        /// </summary>
        /// <returns>true if the operation is concatenatable</returns>
        bool IsConcatenable();

        /// <summary>
        /// Gets the maximum number of concatenations allowed for read and read-and-check-crc operations. For all other operations the value is 1.
        /// </summary>
        int MaxConcatenations { get; }

        /// <summary>
        /// Some operations generate a status byte for whole request package rather than a status per operation. 
        /// An example of such an operation is crc check operations.
        /// Noramlly individual status will be considered and validated.
        /// Please refer to interdismodelPerformerElement documentation for a list of combined status field operations.
        /// </summary>
        /// <returns>True if the status is combined for all operations in a request. </returns>
        bool CombinedStatus { get; }

        /// <summary>
        /// Gets whether the operation can be combined with other operations.
        /// </summary>
        bool Combinable { get; }


        /// <summary>
        /// Check sum operation that should be performed after executing this operation
        /// </summary>
        ICheckOperationAurora CheckOperation {get;set; }

        /// <summary>
        /// Gets the service id for the operation or -1 if it is not requesting a service.
        /// </summary>
        int ServiceId { get; }

        /// <summary>
        /// Decode byte array response and extract information to the operation
        /// </summary>
        /// <param name="response">response</param>
        void Decode(Byte[] response);
    }
}
