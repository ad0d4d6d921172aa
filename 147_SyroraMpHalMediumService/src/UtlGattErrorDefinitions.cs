using System.Collections.Generic;

namespace Syrora.MpHal.MediumService
{
    /// <summary>
    /// Shared GATT error definitions.
    /// </summary>
    public static class UtlGattErrorDefinitions
    {
        /// <summary>
        /// Text messages for sequencing faults in received data; they are not keyed by an error
        /// code.
        /// </summary>
        public const string NotInSequence = "The received data package is not in sequence from the previous one";
        public const string NoControlByte = "The received data package does not contain the expected control byte";
        
        /// <summary>
        /// Authentication Error
        /// </summary>
        public const byte InsufficientAuthentication = 0x05;
        /// <summary>
        /// Retransmission
        /// </summary>
        public const byte RequestNotSupported = 0x06;
        /// <summary>
        /// Unlikely error
        /// </summary>
        public const byte UnlikelyError = 0x0E; // 14
        /// <summary>
        /// Retransmission
        /// </summary>
        public const byte InsufficientResources = 0x11; // 17
        /// <summary>
        ///    Write has been failed three times. Rejecting application request to transfer data 
        /// </summary>
        public const byte WriteRequestRejected = 0xFC; // 252
        /// <summary>
        ///     Implied due to misordering of indications sent to a client during service discovery
        /// </summary>
        public const byte ClientCharacteristicConfigurationDescriptorImproperlyConfigured = 0xFD; //253
        /// <summary>
        /// Basically, there is a previous write in progress on the GATT client machine.
        /// </summary>
        public const byte ProcedureAlreadyInProgress = 0xFE; // 254

        /// <summary>
        /// Maps GATT status bytes to readable text. A code that is not in this map has no message,
        /// so a lookup must use TryGetValue or ContainsKey. Codes 0xFC to 0xFE sit in the range
        /// that GATT leaves to applications and vendors.
        /// </summary>
        public static readonly Dictionary<byte, string> UtlGattErrorCodeToMessageMap = new()
        {
            {InsufficientAuthentication, "Insufficient Authentication"}, //5
            {RequestNotSupported, "Request Not Supported"}, //6
            {WriteRequestRejected, "Authentication failed"}, // 252
            {InsufficientResources, "Insufficient resources"}, //17
            {ClientCharacteristicConfigurationDescriptorImproperlyConfigured, "Client Characteristic Configuration Descriptor Improperly Configured"}, //253
            {ProcedureAlreadyInProgress, "Procedure Already in Progress"}, //254
            {UnlikelyError, "Unlikely Error"} //14
        };
    }
}
