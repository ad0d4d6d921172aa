/*
 * Placement settings for an axis title drawn with OxyPlot: which side of the labels it sits on,
 * its angle, its position, offset and alignment on both axes, and a size correction hook.
 */
using OxyPlot;

namespace Galmeria.Phoenix.CommonUI
{
    public interface IAxisTitleConfigurable
    {
        TitleToLabelsPlacement TitleToLabelsPlacement { get; set; }

        double TitleAngle { get; set; }

        double TitleHorizontalPosition { get; set; }

        double TitleVerticalPosition { get; set; }

        double TitleHorizontalOffset { get; set; }

        double TitleVerticalOffset { get; set; }

        HorizontalAlignment TitleHorizontalAlignment { get; set; }

        VerticalAlignment TitleVerticalAlignment { get; set; }

        /// <summary>
        /// Takes the render context and a measured size, and returns an adjusted OxySize.
        /// </summary>
        OxySize CorrectSize(IRenderContext renderContext, OxySize size);
    }
}
