/*
 * Pairs a product model with a style and compares them by value, so Equals, GetHashCode and the ==
 * and != operators agree on both fields; ToString prints a placeholder for each missing field.
 */
using System.Globalization;

namespace Galmeria.Phoenix.Configuration.LegacyHandling;

public class LegacyInstrument
{
    public string ProductModel;

    public string Style;

    public override string ToString()
    {
        CultureInfo invariantCulture = CultureInfo.InvariantCulture;
        object[] formatArgs = new object[2]
        {
            string.IsNullOrEmpty(ProductModel) ? "ProductModel empty" : ProductModel,
            null
        };
        // Null and empty both print the placeholder, so ProductModel "A" with a null Style gives
        // "A, Style empty".
        formatArgs[1] = string.IsNullOrEmpty(Style) ? "Style empty" : Style;
        return string.Format(invariantCulture, "{0}, {1}", formatArgs);
    }

    public override bool Equals(object obj)
    {
        if (obj == null)
        {
            return false;
        }
        // obj is typed as object, so this compares references and does not call the overloaded
        // operator.
        if (this == obj)
        {
            return true;
        }
        if (obj.GetType() != GetType())
        {
            return false;
        }
        var legacyInstrument = (LegacyInstrument)obj;
        // Ordinal, case-sensitive comparison in which two nulls count as equal.
        if (string.Equals(ProductModel, legacyInstrument.ProductModel))
        {
            return string.Equals(Style, legacyInstrument.Style);
        }
        return false;
    }

    public override int GetHashCode()
    {
        string productModel = ProductModel;
        int productModelHash = ((productModel != null) ? new int?(productModel.GetHashCode()) : null) ?? 0;
        string style = Style;
        // A null field hashes as 0, and the 397 multiplier makes field order matter.
        return productModelHash * 397 ^ (((style != null) ? new int?(style.GetHashCode()) : null) ?? 0);
    }

    public static bool operator ==(LegacyInstrument left, LegacyInstrument right)
    {
        return object.Equals(left, right);
    }

    public static bool operator !=(LegacyInstrument left, LegacyInstrument right)
    {
        return !object.Equals(left, right);
    }
}
