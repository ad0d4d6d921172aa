namespace Galmeria.Phoenix.CommonUI;

/// <summary>
/// Fixed sentinel dates; compare with these values instead of building new ones.
/// </summary>
public static class DateConstants
{
    /// <summary>
    /// Special date used for "unspecified date" (for example in training mode).
    /// </summary>
    public static readonly DateTime Unspecified = new DateTime(1899, 12, 30);

    /// <summary>
    /// The maximum date which can be set for the expiration date.
    /// </summary>
    public static readonly DateTime MaxExpirationDate = new DateTime(2079, 6, 6, 23, 59, 0);
}
