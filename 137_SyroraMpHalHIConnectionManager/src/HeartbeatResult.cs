/*
 * Serializable heartbeat reply: an instrument-present flag and a name-to-int parameter map, which
 * is null unless set.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Syrora.MpHal.HIConnectionManager
{
    [DataContract]
    public class HeartbeatResult
    {
        [DataMember]
        public bool InstrumentPresent { get; set; }
        [DataMember]
        public Dictionary<string, int> Parameters { get; set; }
    }
}
