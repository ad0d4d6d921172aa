using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Syrora.MpHal.HearingInstrumentContracts
{
    /// <summary>
    /// Model of Unit.
    /// </summary>
    [DataContract]
    [KnownType(typeof(bool))]
    [KnownType(typeof(System.DateTime))]
    [KnownType(typeof(double))]
    [KnownType(typeof(int))]
    [KnownType(typeof(double[][]))]
    [KnownType(typeof(int[][]))]
    [KnownType(typeof(string))]
    [KnownType(typeof(uint))]
    [KnownType(typeof(double[]))]
    [KnownType(typeof(int[]))]
    [KnownType(typeof(string[]))]
    [KnownType(typeof(System.Version))]
    [KnownType(typeof(System.Collections.Generic.Dictionary<string, object>))]
    [KnownType(typeof(System.Collections.ObjectModel.ReadOnlyDictionary<string, object>))]
    public class Unit
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Unit"/> class.
        /// </summary>
        /// <param name="name">Name of the unit.</param>
        public Unit(string name)
        {
            // Name has only a private setter, so this constructor is the one place code can set
            // it; the data contract serializer can still fill it when reading.
            this.Name = name;
        }

        /// <summary>
        /// Gets the Key of unit.
        /// </summary>
        [DataMember]
        public string Name { get; private set; }

        /// <summary>
        /// Gets and sets the list of parameters.
        /// </summary>
        [DataMember]
        public IReadOnlyDictionary<string, object> Properties { get; set; }
    }
}
