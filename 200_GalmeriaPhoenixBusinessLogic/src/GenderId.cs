using System;
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic;

/// <summary>
/// The client's gender as the office data give it. One shared instance stands for each value, compared by name.
/// </summary>
[DataContract]
public sealed class GenderId : IEquatable<GenderId>
{
    public static readonly GenderId None = new(nameof(None));
    public static readonly GenderId Undefined = new(nameof(Undefined));
    public static readonly GenderId Unspecified = new(nameof(Unspecified));
    public static readonly GenderId Male = new(nameof(Male));
    public static readonly GenderId Female = new(nameof(Female));

    private GenderId(string name)
    {
        Name = name;
    }

    // The XML serializer (the session's saved client profile) builds an empty instance and sets its name.
    private GenderId()
    {
    }

    [DataMember]
    public string Name { get; set; }

    public bool Equals(GenderId other) => other is not null && string.Equals(Name, other.Name, StringComparison.Ordinal);

    public override bool Equals(object obj) => Equals(obj as GenderId);

    public override int GetHashCode() => Name?.GetHashCode() ?? 0;

    public override string ToString() => Name;

    public static bool operator ==(GenderId left, GenderId right) => left is null ? right is null : left.Equals(right);

    public static bool operator !=(GenderId left, GenderId right) => !(left == right);

    // The office and Noah keep the gender as a number: 0 none given, 1 male, 2 female.
    private static readonly GenderId[] ByNumber = { None, Male, Female };

    public static bool IsDefined(int value) => value >= 0 && value < ByNumber.Length;

    public static explicit operator GenderId(int value) => IsDefined(value) ? ByNumber[value] : throw new InvalidCastException($"No gender has the number {value}");
}
