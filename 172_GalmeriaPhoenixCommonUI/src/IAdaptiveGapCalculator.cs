using System.Collections.Generic;
using System.Windows.Controls;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// Defines the contract for calculating adaptive layout gaps between (multiple) UI elements.
    /// </summary>
    internal interface IAdaptiveGapCalculator
    {
        /// <summary>
        /// Calculates the total desired gap size for the given UI elements, based on
        /// the available size and layout orientation.
        /// </summary>
        /// <param name="elements">The UI elements to evaluate.</param>
        /// <param name="availableSize">The available space along the layout axis.</param>
        /// <param name="orientation">The layout orientation.</param>
        /// <returns>The total desired gap size.</returns>
        double GetTotalDesiredGapSize(
            IReadOnlyList<IUIElement> elements,
            double availableSize,
            Orientation orientation);

        /// <summary>
        /// Calculates the final gap values for each adjacent pair of UI elements.
        /// </summary>
        /// <param name="elements">The UI elements to evaluate.</param>
        /// <param name="availableSize">The available space along the layout axis.</param>
        /// <param name="orientation">The layout orientation.</param>
        /// <returns>An array of final gap values.</returns>
        double[] GetFinalGaps(IReadOnlyList<IUIElement> elements, double availableSize, Orientation orientation);
    }
}
