/*
 * Abstract base with the identity, acoustic and fitting-level strings and the program setups
 * common to HearingInstrumentConfiguration and HearingInstrumentTranslation, which both derive
 * from it.
 */
using System.Runtime.Serialization;

namespace EVTENO.GENIE.DTO
{
    [DataContract]
    public abstract class HearingInstrumentBase
    {
        [DataMember]
        public string InternalInstrumentBrand { get; set; }

        [DataMember]
        public string InternalInstrumentModel { get; set; }

        [DataMember]
        public string Style { get; set; }

        [DataMember]
        public string GenericModel { get; set; }

        [DataMember]
        public string GenericModelVersion { get; set; }

        [DataMember]
        public string Earpiece { get; set; }

        [DataMember]
        public string Vent { get; set; }

        [DataMember]
        public string Hook { get; set; }

        [DataMember]
        public string FittingLevelAcoustics { get; set; }

        [DataMember]
        public string FittingLevel { get; set; }

        /// <summary>
        /// Not required, and the serializer runs no constructor, so this stays null when the
        /// element is absent.
        /// </summary>
        [DataMember]
        public ProgramSetup[] ProgramSetups { get; set; }
    }
}
