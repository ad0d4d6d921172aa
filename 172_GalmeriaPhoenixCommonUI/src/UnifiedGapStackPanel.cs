/*
 * Lays out its children through a gap-stack calculator built fresh for each measure and arrange
 * pass from the current children. The calculator always gets the same fixed arguments, including
 * horizontal orientation, so children added or removed between passes are picked up.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Galmeria.Phoenix.CommonUI
{
    public class UnifiedGapStackPanel : Panel
    {
        /// <summary>
        /// One factory is kept per panel and reused for every pass.
        /// </summary>
        private readonly AdaptiveGapStackPanelCalculatorFactory calculatorFactory = new AdaptiveGapStackPanelCalculatorFactory(new GapSupportWrapper());

        protected override Size MeasureOverride(Size availableSize)
        {
            return this.CreateCalculator().MeasureOverride(availableSize);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            return this.CreateCalculator().ArrangeOverride(finalSize);
        }

        private AdaptiveGapStackPanelCalculator CreateCalculator()
        {
            var children = this.InternalChildren.Cast<UIElement>();
            return this.calculatorFactory
                .Create(children, 0, double.PositiveInfinity, Orientation.Horizontal, false);
        }
    }
}
