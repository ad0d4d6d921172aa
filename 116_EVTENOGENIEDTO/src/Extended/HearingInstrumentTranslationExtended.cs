/*
 * Adds nothing to the extended base and is serialized as its own distinct type.
 */
using System.Runtime.Serialization;

namespace EVTENO.GENIE.DTO.Extended
{
    [DataContract]
    public class HearingInstrumentTranslationExtended : HearingInstrumentBaseExtended
    { }
}
