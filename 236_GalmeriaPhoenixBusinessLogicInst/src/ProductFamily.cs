/*
 * Holds a serializable product family record: a name, a group string and the family keys of its
 * subfamilies, with no behaviour.
 */
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager
{
    [DataContract]
    public class ProductFamily
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public FamilyKey[] SubFamilies { get; set; }

        [DataMember]
        public string Group { get; set; }
    }
}
