/*
 * Session details carried with the payload: server, user, language, last action time and whether a
 * business settings XML exists. Every member is IsRequired, so a missing element fails
 * deserialization.
 */
using System;
using System.Runtime.Serialization;

namespace EVTENO.GENIE.DTO
{
    [DataContract]
    public class NoahInformation
    {
        [DataMember(IsRequired = true)]
        public string ServerName { get; set; }

        [DataMember(IsRequired = true)]
        public bool IsExistBusinessSystemSettingsXml { get; set; }

        [DataMember(IsRequired = true)]
        public string UserName { get; set; }

        [DataMember(IsRequired = true)]
        public DateTime LastActionDate { get; set; }

        [DataMember(IsRequired = true)]
        public string Language { get; set; }
    }
}
