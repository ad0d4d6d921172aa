using System.ComponentModel;
using System.Windows;

namespace Galmeria.Phoenix.CommonUI;

/// <summary>
/// Point or size that counts as empty while either coordinate is NaN.
/// </summary>
[TypeConverter(typeof(HotspotTypeConverter))]
public class Hotspot
{
    public double X { get; set; } = double.NaN;

    public double Y { get; set; } = double.NaN;

    /// <summary>
    /// Is Empty?
    /// </summary>
    public bool IsEmpty => double.IsNaN(X) || double.IsNaN(Y);

    /// <summary>Initializes a new, empty instance of the <see cref="Hotspot"/> class </summary>
    public Hotspot()
    {
    }

    /// <summary>Initializes a new instance of the <see cref="Hotspot"/> class </summary>
    /// <param name="x">x</param>
    /// <param name="y">y</param>
    public Hotspot(double x, double y)
    {
        X = x;
        Y = y;
    }

    /// <summary> Returns empty Hotspot </summary>
    public static Hotspot Empty => new();

    /// <summary>
    /// Perform an implicit conversion from <see cref="Hotspot"/> to <see cref="Point"/>.
    /// </summary>
    public static implicit operator Point(Hotspot hotspot)
    {
        // An empty hotspot becomes the point (0,0), which is indistinguishable from a real origin.
        if (hotspot.IsEmpty)
        {
            return default;
        }

        return new Point(hotspot.X, hotspot.Y);
    }

    /// <summary>Converts this hotspot to a <see cref="System.Windows.Point"/> </summary>
    /// <returns>.NET point</returns>
    public Point ToPoint()
    {
        return this;
    }

    /// <summary>
    /// Perform an implicit conversion from <see cref="Hotspot"/> to <see cref="Size"/>.
    /// </summary>
    public static implicit operator Size(Hotspot hotspot)
    {
        if (hotspot.IsEmpty)
        {
            // Unlike the Point conversion, empty maps to Size.Empty. A negative coordinate makes
            // the Size constructor throw.
            return Size.Empty;
        }

        return new Size(hotspot.X, hotspot.Y);
    }

    /// <summary>Converts this hotspot to a <see cref="System.Windows.Size"/> </summary>
    /// <returns>.NET size</returns>
    public Size ToSize()
    {
        return this;
    }
}
