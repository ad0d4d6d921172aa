using System;
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic;

/// <summary>
/// How experienced the client is with hearing instruments. One shared instance stands for each value, compared by name.
/// </summary>
[DataContract]
public sealed class ClientExperience : IEquatable<ClientExperience>
{
    public static readonly ClientExperience None = new(nameof(None));
    public static readonly ClientExperience New = new(nameof(New));
    public static readonly ClientExperience Experienced = new(nameof(Experienced));
    public static readonly ClientExperience Hearingaidexperienced = new(nameof(Hearingaidexperienced));
    public static readonly ClientExperience Firsthearinginstrument = new(nameof(Firsthearinginstrument));

    private ClientExperience(string name)
    {
        Name = name;
    }

    // The XML serializer (the session's saved client profile) builds an empty instance and sets its name.
    private ClientExperience()
    {
    }

    [DataMember]
    public string Name { get; set; }

    public bool Equals(ClientExperience other) => other is not null && string.Equals(Name, other.Name, StringComparison.Ordinal);

    public override bool Equals(object obj) => Equals(obj as ClientExperience);

    public override int GetHashCode() => Name?.GetHashCode() ?? 0;

    public override string ToString() => Name;

    public static bool operator ==(ClientExperience left, ClientExperience right) => left is null ? right is null : left.Equals(right);

    public static bool operator !=(ClientExperience left, ClientExperience right) => !(left == right);
}
