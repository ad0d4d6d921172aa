using System;
using Galmeria.Phoenix.BusinessLogic.Office;

namespace Galmeria.Phoenix.BusinessLogic.SessionManager;

internal static class OfficeDataExtensions
{
    /// <summary>
    /// True when the audiogram holds no value.
    /// </summary>
    public static bool IsEmpty(this OfficeAudiogram audiogram) => audiogram.Values == null || audiogram.Values.Length == 0;

    /// <summary>
    /// The value itself; a null value is a fault of the office data and throws.
    /// </summary>
    public static T ExpectedNotNull<T>(this T value) where T : class
        => value ?? throw new InvalidOperationException($"Expected a {typeof(T).Name}, the office gave none.");
}
