/*
 * Serializable holder, not a chip command, that pairs detect input values with their HiidData.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Syrora.MpHal.HearingInstrumentContracts;

namespace Syrora.MpHal.ChipService.ChipCommands
{
    /// <summary>
    /// Known types allow int, int array, string and bool values in Input.
    /// </summary>
    [DataContract]
    [KnownType(typeof(int))]
    [KnownType(typeof(int[]))]
    [KnownType(typeof(int[][]))]
    [KnownType(typeof(string))]
    [KnownType(typeof(bool))]
    public class WriteDetectInfo 
    {
        [DataMember]
        public IDictionary<string, object> Input { get; set; }

        [DataMember]
        public HiidData HiidData { get; set; }
    }
}
#pragma warning restore 1591
