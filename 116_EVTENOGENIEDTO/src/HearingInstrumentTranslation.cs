/*
 * Adds nothing to HearingInstrumentBase and is serialized as its own type.
 */
using System.Runtime.Serialization;

namespace EVTENO.GENIE.DTO
{
    [DataContract]
    public class HearingInstrumentTranslation : HearingInstrumentBase
    { }
}
