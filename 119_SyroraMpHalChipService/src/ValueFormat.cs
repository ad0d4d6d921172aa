using System.Runtime.Serialization;

namespace Syrora.MpHal.ChipService
{
    /// <summary>
    /// This tells how the data should be handled - maybe this should be a part of the metadata?
    /// Primitive means that the data as sent to the chip is the raw data - Primitives.
    /// Converted means that the un/marshaler has converted it from primitives to something else (null, string, ushort (from int)) to fit the final target (res of getting).
    /// Enumeration means that the value has a string representation for some known text (only in getting, where primitives tells which representation to use)
    /// </summary>
    [DataContract]
    public enum ValueFormat
    {
        /// <summary>
        /// Primitive (0) is the default, meaning raw chip values.
        /// </summary>
        [EnumMember]
        Primitive = 0,
        [EnumMember]
        Converted,
        [EnumMember]
        Enumeration,
        /// <summary>
        /// No format asked for: the default, raw chip values.
        /// </summary>
        Undefined = Primitive,
        /// <summary>
        /// The value converted to its decimal (physical) form.
        /// </summary>
        Decimal = Converted,
        Enum = Enumeration,
        /// <summary>
        /// A value in the chip's own (raw) form, as the effects engine hands it over.
        /// </summary>
        Native = Primitive,
        /// <summary>
        /// A value given by its text (enumeration) name.
        /// </summary>
        Literal = Enumeration,
        ASCII = 3,
        Default = Primitive,
    }
}
