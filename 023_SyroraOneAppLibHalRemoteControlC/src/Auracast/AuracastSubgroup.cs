/*
 * One stream within a broadcast source, with its language, rating and assisted listening flag.
 */
namespace Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Auracast;

public sealed record AuracastSubgroup(string Name, int? Index, string? Language, AuracastStreamRating? ParentalRating, bool? AssistedListening);
