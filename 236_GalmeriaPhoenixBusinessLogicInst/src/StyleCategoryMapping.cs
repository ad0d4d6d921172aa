/*
 * Holds a serializable pair that maps one style string to its style category string, as data only.
 */
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager
{
    [DataContract]
    public class StyleCategoryMapping
    {
        [DataMember]
        public string Style { get; set; }

        [DataMember]
        public string StyleCategory { get; set; }
    }
}
