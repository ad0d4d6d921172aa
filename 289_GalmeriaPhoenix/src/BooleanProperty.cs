/*
 * A named boolean value in the PropertyBase family, serialised as a data contract with Value as
 * member 10. It can be copied into an independent instance and printed as Name=Value text.
 */
namespace Galmeria.Phoenix
{
    using System;
    using System.Runtime.Serialization;
    using Galmeria.Phoenix.DataDictionary;

   /// <summary>
    /// Contains property objects.
    /// </summary>
    [DataContract]
    [SessionDataContract]
    [DataDictionary(Type = "Data", Service = "Godzilla", DataSensitivity = Sensitivity.NonPersonalData)]
    public class BooleanProperty : PropertyBase
    {
        /// <summary>
        /// Value keeps the bool default of false until it is set or filled in by deserialisation.
        /// </summary>
        public BooleanProperty()
        {
        }

        public BooleanProperty(string name, bool value)
            : base(name)
        {
            this.Value = value;
        }

        /// <summary>
        /// Gets or sets <see cref="Value"/>.
        /// </summary>
        [DataMember(Order = 10)]
        [DataDictionary(ValidFrom = "20.2", Comment = "Issues were raised regarding this, to determine exact type of content and sensitivities. Investigation was carried out and none of it is sent with elements that make it personal data")]
        public bool Value { get; set; }

        /// <inheritdoc />
        public override PropertyBase Copy()
        {
            // Value is a value type, so the new instance shares no state with this one apart from
            // the Name string reference.
            return new BooleanProperty(this.Name, this.Value);
        }

        /// <inheritdoc />
        public override string ToString()
        {
            // Invariant formatting of a bool gives "True" or "False", so a property named Mute
            // holding true prints Mute=True.
            return FormattableString.Invariant($"{this.Name}={this.Value}");
        }
    }
}
