namespace Galmeria.Phoenix.GenieViews.FittingRangesGraph;

using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Galmeria.Phoenix.BusinessLogic;

/// <summary>
/// Defines a compensation limit type range data.
/// </summary>
public class FittingRange
{
    /// <summary>
    /// Initializes a new instance of the <see cref="FittingRange"/> class.
    /// </summary>
    /// <param name="rangeType">The type of compensation limits.</param>
    /// <param name="lowerLimit">The lower limit points.</param>
    /// <param name="upperLimit">The upper limit points.</param>
    /// <param name="fittingLevel">The fitting level for the range.</param>
    public FittingRange(string rangeType, IEnumerable<Point> lowerLimit, IEnumerable<Point> upperLimit, string fittingLevel)
    {
        this.RangeType = rangeType;
        this.Lower = lowerLimit;
        this.Upper = upperLimit;
        this.FittingLevel = fittingLevel;
    }

    /// <summary>
    /// Gets the type of the compensation limit range.
    /// </summary>
    /// <value>The type of the range.</value>
    public string RangeType { get; private set; }

    /// <summary>
    /// Gets the lower limit.
    /// </summary>
    /// <value>The lower limit.</value>
    public IEnumerable<Point> Lower { get; private set; }

    /// <summary>
    /// Gets the upper limit.
    /// </summary>
    /// <value>The upper limit.</value>
    public IEnumerable<Point> Upper { get; private set; }

    /// <summary>
    /// Gets the fitting level.
    /// </summary>
    /// <value>The fitting level.</value>
    public string FittingLevel { get; private set; }

    /// <inheritdoc />
    public override string ToString()
    {
        var builder = new StringBuilder();
        // Example: type "A" with lower point (250,10) and upper point (250,40) gives "A - Lower
        // limit: (250,10) Upper limit: (250,40)".
        builder.Append($"{this.RangeType} - ");
        builder.Append("Lower limit:");
        // Invariant culture keeps a point as decimal point and comma separator, e.g. (1.5,20),
        // whatever the UI locale is.
        this.Lower.ForEach(point => builder.Append(string.Format(CultureInfo.InvariantCulture, " ({0},{1})", point.X, point.Y)));
        builder.Append(" Upper limit:");
        // The sequences are enumerated on each call, so a lazy source given to the constructor is
        // evaluated again every time.
        this.Upper.ForEach(point => builder.Append(string.Format(CultureInfo.InvariantCulture, " ({0},{1})", point.X, point.Y)));

        return builder.ToString();
    }
}
