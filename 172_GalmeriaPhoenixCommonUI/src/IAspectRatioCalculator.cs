using System.Windows;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// Defines the contract for calculating aspect ratio values.
    /// </summary>
    public interface IAspectRatioCalculator
    {
        /// <summary>
        /// Name of the aspect ratio standard this calculator applies.
        /// </summary>
        string AspectRatioStandard { get; }

        /// <summary>
        /// Calculates the padding thickness for preserving aspect ratio.
        /// </summary>
        /// <param name="finalSize">The available size.</param>
        /// <returns>The padding thickness to maintain the aspect ratio.</returns>
        Thickness CalculatePadding(AspectRatioDecorator decorator, Size finalSize);

        /// <summary>
        /// Returns the size the graph should take inside the decorator for the given final size,
        /// alongside the padding from the method above.
        /// </summary>
        Size CalculateDesiredGraphSize(AspectRatioDecorator decorator, Size finalSize);
    }
}
