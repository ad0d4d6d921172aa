using System;
using System.Collections.Generic;
using System.Linq;

namespace Syrora.MpConfig.Core;

public class DoubleComparer : IEqualityComparer<double>, IComparer<double>
{
    // Declaring these as constants allows for constant folding
    private const int DefaultFractionalDigits = 3;
    private readonly int fractionalDigits;
    /// <summary>
    /// The constructor always overwrites this value.
    /// </summary>
    private readonly double tolerance = 0.001d;

    /// <summary>
    /// Create a comparer that can compare doubles or integers, could be extended to support other types.
    /// Optional: specify how many digits to compare (default 3 corresponding to a millimeter accuracy)
    /// </summary>
    /// <param name="fractionalDigits"></param>
    public DoubleComparer(int fractionalDigits = DefaultFractionalDigits)
    {
        this.fractionalDigits = fractionalDigits;
        // Tolerance is 10^-digits: 3 gives 0.001, so 1.0004 equals 1.0 but 1.002 does not.
        // Negative digits widen it, e.g. -1 gives 10.
        this.tolerance = 1 / Math.Pow(10, this.fractionalDigits);
    }

    public bool Equals(double x, double y)
    {
        // as default, assume "as is" comparison to make as large as doable
        return Math.Abs(x - y) < this.tolerance;
    }

    /// <summary>
    /// Arrays of different lengths are never equal; otherwise y is indexed by x's positions.
    /// </summary>
    public bool Equals(double[] x, double[] y)
    {
        // as default, assume "as is" comparison to make as large as doable
        return x.Length == y.Length && !(x.Where((t, i) => !this.Equals(t, y[i])).Any());
    }

    public bool Equals(double[][] x, double[][] y)
    {
        // as default, assume "as is" comparison to make as large as doable
        return x.Length == y.Length && !(x.Where((t, i) => !this.Equals(t, y[i])).Any());
    }

    public int GetHashCode(double obj)
    {
        return obj.GetHashCode();
    }

    public int Compare(double x, double y)
    {
        if (this.Equals(x, y))
        {
            return 0;
        }

        if (x < y)
        {
            return -1;
        }

        if (x > y)
        {
            return 1;
        }

        // NaN fails every test above, so it lands here: NaN sorts before any number, and two NaNs
        // compare as 0.
        return double.IsNaN(x) ? !double.IsNaN(y) ? -1 : 0 : 1;
    }
}
