using System;
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.Office
{
    /// <summary>
    /// The identifiers the office services pass around: an opaque text value, compared by value;
    /// Parse and ToString go between an id and its text.
    /// </summary>
    [DataContract]
    public abstract class OfficeIdBase<TId> : IEquatable<TId>
        where TId : OfficeIdBase<TId>, new()
    {
        [DataMember]
        public string Value { get; set; }

        public static TId Parse(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                throw new ArgumentException("An office id needs a value.", nameof(value));
            }

            return new TId { Value = value };
        }

        public bool Equals(TId other) => other is not null && string.Equals(Value, other.Value, StringComparison.Ordinal);

        public override bool Equals(object obj) => Equals(obj as TId);

        public override int GetHashCode() => Value?.GetHashCode() ?? 0;

        public override string ToString() => Value;
    }

    [DataContract]
    public sealed class OfficeClientId : OfficeIdBase<OfficeClientId>
    {
    }

    [DataContract]
    public sealed class OfficeConnectionKey : OfficeIdBase<OfficeConnectionKey>
    {
    }

    [DataContract]
    public sealed class OfficeSessionId : OfficeIdBase<OfficeSessionId>
    {
    }

    [DataContract]
    public sealed class OfficeUserId : OfficeIdBase<OfficeUserId>
    {
    }

    [DataContract]
    public sealed class OfficeMigratorId : OfficeIdBase<OfficeMigratorId>
    {
    }
}
