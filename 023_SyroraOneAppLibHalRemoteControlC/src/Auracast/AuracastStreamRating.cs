/*
 * Wraps a raw parental rating value and classifies it at construction.
 */
namespace Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Auracast;

public sealed record AuracastStreamRating(int? Value)
{
    public int? Value { get; } = Value;

    /// <summary>
    /// Null or 0 give NoRating, 1 gives AnyAge, and any other value, even negative, gives FromAge.
    /// </summary>
    public AuracastRating AuracastRating { get; } = Value switch
    {
        null => AuracastRating.NoRating,
        0 => AuracastRating.NoRating,
        1 => AuracastRating.AnyAge,
        _ => AuracastRating.FromAge
    };
}
