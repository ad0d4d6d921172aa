using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Galmeria.Phoenix;

namespace Galmeria.Phoenix.HalDataTypes {
    [DataContract]
    public class Unit
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Unit"/> class.
        /// </summary>
        public Unit(string name)
        {
            this.Name = name;
        }

        [DataMember]
        public string Name { get; private set; }

        [DataMember]
        public IEnumerable<PropertyBase> Properties { get; set; }

        public Unit Copy()
        {
            // The property copies are made once, so the copy's Properties keeps the same objects.
            // Null Properties stay null.
            return new Unit(this.Name) { Properties = this.Properties?.Select(x => x.Copy()).ToList() };
        }
    }
}
