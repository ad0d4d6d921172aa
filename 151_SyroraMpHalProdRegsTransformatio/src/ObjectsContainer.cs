using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Syrora.MpHal.ProdRegsTransformationEngine;

/// <summary>
/// A wrapper for any collection to serialize the objects as contracts for logging.
/// </summary>
[DataContract]
public class ObjectsContainer
{
    /// <summary>
    /// Wraps a plain sequence so the logging sensor can serialize it as a data contract.
    /// </summary>
    [DataMember]
    public IEnumerable<object> Objects { get; set; }
}
