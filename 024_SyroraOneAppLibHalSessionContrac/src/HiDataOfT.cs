namespace Syrora.OneApp.Lib.Hal.Session.Contracts;

/// <summary>
/// A value for each hearing instrument of a pair: left and right.
/// </summary>
/// <typeparam name="T">The type of the value.</typeparam>
public record HiData<T>(T Left, T Right);
