namespace Syrora.MpHal.ProdRegsTransformationEngine.ProductRegistry.ValueContainer;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

/// <summary>
/// Provide methods for commonly used messages across different property managers.
/// </summary>
internal class PropertyManagerMessages
{
    /// <summary>
    /// Create an error message stating that value is above max setting.
    /// </summary>
    /// <param name="maxValue">The max value that the value is above.</param>
    /// <returns>File local error message.</returns>
    internal static string GetAboveMaxValueMessage(double maxValue)
    {
        // Invariant culture keeps the decimal separator as a point whatever the host locale is.
        return string.Format(CultureInfo.InvariantCulture, "The value is above the max value: {0}", maxValue);
    }

    /// <summary>
    /// Create an error message stating that value is below min setting.
    /// </summary>
    /// <param name="minValue">The min value that the value is below.</param>
    /// <returns>File local error message.</returns>
    internal static string GetBelowMinValueMessage(double minValue)
    {
        return string.Format(CultureInfo.InvariantCulture, "The value is below the min value: {0}", minValue);
    }

    /// <summary>
    /// Create an error message stating that value does not match definition.
    /// </summary>
    /// <param name="dimensions">Dimensions of the property.</param>
    /// <returns>File local error message.</returns>
    internal static string GetDimensionsOutOfRange(IEnumerable<int> dimensions)
    {
        // The dimensions are joined with ", ", so a definition of [4] prints as "4".
        return string.Format(CultureInfo.InvariantCulture, "The dimensions of the value does not match the dimensions of the definition: {0}", string.Join(", ", dimensions));
    }

    /// <summary>
    /// Create an error message stating that the UTF-8 value has to many bytes.
    /// </summary>
    /// <param name="value">String value that has to many bytes.</param>
    /// <param name="maxBytes">Max bytes that the value was restricted to.</param>
    /// <returns>File local error message.</returns>
    internal static string GetUtf8StringOutOfRange(string value, int maxBytes)
    {
        // The byte count is recomputed from the value, so the message reports the UTF-8 length and
        // not the character count.
        return string.Format(CultureInfo.InvariantCulture, "The number of bytes {0} in UTF8 string {1} exceeds max bytes {2}", Encoding.UTF8.GetByteCount(value), value, maxBytes);
    }

    /// <summary>
    /// Create an error message stating that the UTF-8 value is null.
    /// </summary>
    /// <returns>File local error message.</returns>
    internal static string GetUtf8StringIsNull()
    {
        // This text does not name the property. The ValidationError carries the unit and property
        // names.
        return "The value of a property is null, which is not valid";
    }

    /// <summary>
    /// Create an error message stating that the enum value is not in valid range.
    /// </summary>
    /// <param name="value">The faulty string value.</param>
    /// <param name="restrictions">A list of valid string values.</param>
    /// <returns>File local error message.</returns>
    internal static string GetEnumValueOutOfRangeMessage(string value, IEnumerable<string> restrictions)
    {
        // Every allowed value is listed in definition order, so a long restriction list gives a
        // long message.
        return string.Format(CultureInfo.InvariantCulture, "The value [{0}] is not in range of valid values: {1}", value, string.Join(", ", restrictions));
    }

    /// <summary>
    /// Create an error message stating that the requested property is missing.
    /// </summary>
    /// <returns>File local error message.</returns>
    public static string GetMissingPropertyMessage()
    {
        return "The defined Property or Unit is missing from this instance of ProdRegs.";
    }

    /// <summary>
    /// Create an error message stating that the frequencies does not match the definition.
    /// </summary>
    /// <param name="frequencies">The faulty list of frequencies.</param>
    /// <returns>File local error message.</returns>
    public static string GetFrequenciesDoesNotMatch(IEnumerable<double> frequencies)
    {
        // The message lists the frequencies from the definition, not the ones the value held.
        return string.Format(CultureInfo.InvariantCulture, "The frequencies of the value does not match the frequencies of the definition: {0}", string.Join(", ", frequencies));
    }

    /// <summary>
    /// Create an error message stating that the values does not match the defined amount of frequencies.
    /// </summary>
    /// <param name="frequencies">The list of defined frequencies.</param>
    /// <returns>File local error message.</returns>
    public static string GetValuesDoesNotMatchFrequencies(IEnumerable<double> frequencies)
    {
        // The lengths are not printed. The message lists the defined frequencies so the expected
        // count can be read from them.
        return string.Format(CultureInfo.InvariantCulture, "The number of values does not match the number of frequencies in the definition: {0}", string.Join(", ", frequencies));
    }
}
