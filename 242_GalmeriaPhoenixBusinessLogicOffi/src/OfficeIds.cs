using System;
using System.Runtime.Serialization;
using Phoenix.Serialize;

namespace Galmeria.Phoenix.BusinessLogic.Office
{
    /// <summary>
    /// An office id: its serialized form (<see cref="ToString"/>) is its XML, which <see cref="Parse"/> reads back.
    /// Two ids are equal when their serialized forms are.
    /// </summary>
    [DataContract]
    public abstract class OfficeIdBase<TId> : IEquatable<TId>
        where TId : OfficeIdBase<TId>, new()
    {
        public static TId Parse(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                throw new ArgumentException("An office id needs a value.", nameof(value));
            }

            return value.FromXmlString<TId>();
        }

        public bool Equals(TId other) => other is not null && string.Equals(ToString(), other.ToString(), StringComparison.Ordinal);

        public override bool Equals(object obj) => Equals(obj as TId);

        public override int GetHashCode() => ToString().GetHashCode();

        public override string ToString() => ((TId)this).ToXmlString();
    }

    /// <summary>
    /// The key of an office connection: the connection's data, its module and its status.
    /// </summary>
    [DataContract]
    public sealed class OfficeConnectionKey : OfficeIdBase<OfficeConnectionKey>, IEquatable<OfficeConnectionKey>
    {
        // A connection is the same connection whatever its status: the office registers its key before it connects and
        // sets the status the connect gives.
        public new bool Equals(OfficeConnectionKey other) => other is not null && ConnectionData == other.ConnectionData && ModuleId == other.ModuleId;

        public override bool Equals(object obj) => Equals(obj as OfficeConnectionKey);

        public override int GetHashCode() => HashCode.Combine(ConnectionData, ModuleId);

        [DataMember]
        public string ConnectionData { get; set; }

        [DataMember]
        public int ModuleId { get; set; }

        [DataMember]
        public OfficeConnectionStatus ConnectionStatus { get; set; }
    }

    [DataContract]
    public sealed class OfficeClientId : OfficeIdBase<OfficeClientId>
    {
        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public OfficeConnectionKey ConnectionKey { get; set; }
    }

    [DataContract]
    public sealed class OfficeSessionId : OfficeIdBase<OfficeSessionId>
    {
        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public OfficeClientId ClientId { get; set; }
    }

    [DataContract]
    public sealed class OfficeUserId : OfficeIdBase<OfficeUserId>
    {
        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public OfficeConnectionKey ConnectionKey { get; set; }
    }

    [DataContract]
    public sealed class OfficeMigratorId : OfficeIdBase<OfficeMigratorId>
    {
        [DataMember]
        public OfficeConnectionKey Source { get; set; }

        [DataMember]
        public OfficeConnectionKey Destination { get; set; }

        [DataMember]
        public string MigratorGuid { get; set; }
    }
}
