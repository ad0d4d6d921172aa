/*
 * A named int value in the PropertyBase family, serialised as data contract member 10. It can be
 * copied into an independent instance and printed as Name=Value text.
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
    public class IntProperty : PropertyBase
    {
        /// <summary>
        /// Value keeps the int default of 0 until it is set or deserialised.
        /// </summary>
        public IntProperty()
        {
        }

        public IntProperty(string name, int value)
            : base(name)
        {
            // The value is stored as given, and no range or sign check is made.
            this.Value = value;
        }

        /// <summary>
        /// Gets or sets <see cref="Value"/>.
        /// </summary>
        [DataMember(Order = 10)]
        [DataDictionary(ValidFrom = "22.1", Comment = "Issues were raised regarding this, to determine exact type of content and sensitivities. Investigation was carried out and none of it is sent with elements that make it personal data")]
        public int Value { get; set; }

        /// <inheritdoc />
        public override PropertyBase Copy()
        {
            // int is a value type, so the copy shares nothing mutable with the original.
            return new IntProperty(this.Name, this.Value);
        }

        /// <inheritdoc />
        public override string ToString()
        {
            // Formatting is invariant, so a property named Gain holding -5 always prints Gain=-5,
            // whatever the current culture is.
            return FormattableString.Invariant($"{this.Name}={this.Value}");
        }
    }
}
