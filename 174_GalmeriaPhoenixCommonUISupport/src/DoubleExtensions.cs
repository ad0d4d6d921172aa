namespace Galmeria.Phoenix.CommonUI.Support;

/// <summary>
/// -0 turned into 0 (the callers keep a parsed or rounded "-0" from showing, e.g. in the worksheet report).
/// </summary>
public static class DoubleExtensions
{
    public static double EnsureNonNegativeZero(this double value) => value == 0 ? 0 : value;

    public static double? EnsureNonNegativeZero(this double? value) => value?.EnsureNonNegativeZero();
}
