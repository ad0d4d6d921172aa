/*
 * Detected-instrument record holding a port plus an update identifier, serialized as a data
 * contract.
 */
using System;
using System.Runtime.Serialization;
using System.Diagnostics.CodeAnalysis;

namespace Galmeria.Phoenix.HalDataTypes
{
    [DataContract]
    public class DetectedPartialInstrument : DetectedInstrumentBase
    {
        [DataMember]
        public Guid UpdateId { get; set; }
    }
}
