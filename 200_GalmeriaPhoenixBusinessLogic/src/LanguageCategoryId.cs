using System;
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic;

/// <summary>
/// The language category of the client, which the prescription depends on. One shared instance stands for each value, compared by name.
/// </summary>
[DataContract]
public sealed class LanguageCategoryId : IEquatable<LanguageCategoryId>
{
    public static readonly LanguageCategoryId NotDefined = new(nameof(NotDefined));
    public static readonly LanguageCategoryId Tonal = new(nameof(Tonal));
    public static readonly LanguageCategoryId NonTonal = new(nameof(NonTonal));

    private LanguageCategoryId(string name)
    {
        Name = name;
    }

    // The XML serializer (the session's saved client profile) builds an empty instance and sets its name.
    private LanguageCategoryId()
    {
    }

    [DataMember]
    public string Name { get; set; }

    public bool Equals(LanguageCategoryId other) => other is not null && string.Equals(Name, other.Name, StringComparison.Ordinal);

    public override bool Equals(object obj) => Equals(obj as LanguageCategoryId);

    public override int GetHashCode() => Name?.GetHashCode() ?? 0;

    public override string ToString() => Name;

    public static bool operator ==(LanguageCategoryId left, LanguageCategoryId right) => left is null ? right is null : left.Equals(right);

    public static bool operator !=(LanguageCategoryId left, LanguageCategoryId right) => !(left == right);
}
