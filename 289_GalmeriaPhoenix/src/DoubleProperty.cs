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
    [DataDictionary(Type = "Data", DataSensitivity = Sensitivity.NonPersonalData, Service = "Godzilla")]
    public class DoubleProperty : PropertyBase
    {
        public DoubleProperty()
        {
        }

        public DoubleProperty(string name, double value)
            : base(name)
        {
            this.Value = value;
        }

        /// <summary>
        /// Gets or sets <see cref="Value"/>.
        /// </summary>
        [DataMember(Order = 10)]
        [DataDictionary(ValidFrom = "20.2", Comment = "Issues were raised regarding this, to determine exact type of content and sensitivities. Investigation was carried out and none of it is sent with elements that make it personal data")]
        public double Value { get; set; }

        /// <inheritdoc />
        public override PropertyBase Copy()
        {
            // ReSharper disable once ArrangeObjectCreationWhenTypeEvident - explicit to make sure that object is copied type and not something cast formilar to the type.
            return new DoubleProperty(this.Name, this.Value);
        }

        /// <inheritdoc />
        public override string ToString()
        {
            // "R" keeps enough digits for the double to round-trip exactly, and the invariant
            // culture keeps '.' as the decimal separator.
            return FormattableString.Invariant($"{this.Name}={this.Value:R}");
        }
    }
}
