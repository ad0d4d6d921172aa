/*
 * A named DateTime value in the PropertyBase family, serialised as data contract member 10. It can
 * be copied into an independent instance and printed with the round-trip "O" format, so the text
 * keeps full precision and the Kind.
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
    [DataDictionary(Type = "Data", DataSensitivity = Sensitivity.NonPersonalData, Service = "Godzilla")]
    public class DateTimeProperty : PropertyBase
    {
        public DateTimeProperty()
        {
        }

        /// <summary>
        /// The name is handed to the base class, and the value is stored as given, including its
        /// Kind.
        /// </summary>
        public DateTimeProperty(string name, DateTime value)
            : base(name)
        {
            this.Value = value;
        }

        /// <summary>
        /// Gets or sets <see cref="Value"/>.
        /// </summary>
        [DataMember(Order = 10)]
        [DataDictionary(ValidFrom = "20.2", Comment = "Issues were raised regarding this, to determine exact type of content and sensitivities. Investigation was carried out and none of it is sent with elements that make it personal data")]
        public DateTime Value { get; set; }

        /// <inheritdoc />
        public override PropertyBase Copy()
        {
            // DateTime is a struct, so the copy keeps the same ticks and Kind and shares no
            // mutable state.
            return new DateTimeProperty(this.Name, this.Value);
        }

        /// <inheritdoc />
        public override string ToString()
        {
            // "O" gives yyyy-MM-ddTHH:mm:ss.fffffff, followed by Z for Utc, an offset for Local,
            // or nothing for Unspecified. The value is wrapped in single quotes, unlike the other
            // scalar properties.
            return FormattableString.Invariant($"{this.Name}='{this.Value.ToString("O")}'");
        }
    }
}
