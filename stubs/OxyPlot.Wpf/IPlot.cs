// Stand-in for OxyPlot.Wpf (not served here): the plot control the axis/series/annotation elements report changes to.
namespace OxyPlot.Wpf
{

    /// <summary>
    /// A plot control holding axis, series and annotation elements.
    /// </summary>
    public interface IPlot
    {
        /// <summary>An element's look changed: redraw.</summary>
        void ElementAppearanceChanged(object element);

        /// <summary>An element's data changed: update the data and redraw.</summary>
        void ElementDataChanged(object element);
    }
}
