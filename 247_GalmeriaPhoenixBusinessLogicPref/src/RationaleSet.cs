/*
 * Carries the rationale names offered for adults, adults with SPUP and children, plus one default
 * rationale name for each of those three groups.
 */
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.PreferenceManager
{
    [DataContract]
    public class RationaleSet
    {
        [DataMember]
        public string[] AdultAvailableRationales { get; set; }
        [DataMember]
        public string[] AdultSPUPAvailableRationales { get; set; }
        [DataMember]
        public string[] ChildAvailableRationales { get; set; }
        [DataMember]
        public string AdultDefaultRationale { get; set; }
        [DataMember]
        public string AdultDefaultSPUPRationale { get; set; }
        [DataMember]
        public string ChildDefaultRationale { get; set; }
    }
}
