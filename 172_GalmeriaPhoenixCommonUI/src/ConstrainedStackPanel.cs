/*
 * Shrinks a stack's children along the stacking direction when their total length exceeds the
 * available space. Each measure pass resets every child and measures it unconstrained. It then
 * repeatedly cuts the longest shrinkable children toward the next longest length, never below
 * their minimum. The result is written to each child's Width or Height, and the stack is
 * remeasured until it fits or nothing can shrink.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Galmeria.Phoenix.CommonUI
{
    public class ConstrainedStackPanel : StackPanel
    {
        /// <summary>
        /// Default false; true keeps a child at its natural length by leaving it out of the shrink
        /// list.
        /// </summary>
        public static readonly DependencyProperty ShouldNotBeMinimizedProperty =
            DependencyProperty.RegisterAttached("ShouldNotBeMinimized", typeof(bool), typeof(ConstrainedStackPanel), new PropertyMetadata(false));

        public static bool GetShouldNotBeMinimized(DependencyObject obj)
        {
            return (bool)obj.GetValue(ShouldNotBeMinimizedProperty);
        }

        public static void SetShouldNotBeMinimized(DependencyObject obj, bool value)
        {
            obj.SetValue(ShouldNotBeMinimizedProperty, value);
        }

        protected override Size MeasureOverride(Size constraint)
        {
            if (Children.Count == 0)
            {
                return base.MeasureOverride(constraint);
            }

            return ConstraintContent(constraint);
        }

        private Size ConstraintContent(Size constraint)
        {
            Action<FrameworkElement, double> setConstraint;
            Func<FrameworkElement, double> getDesiredLength;
            Func<Size, double> getLength;
            Func<FrameworkElement, double> getMinLength;

            // The delegates choose Width or Height members so one algorithm serves both
            // orientations; desired length subtracts the margin because DesiredSize includes it
            // and Width/Height do not.
            if (Orientation == Orientation.Horizontal)
            {
                setConstraint = (item, x) => item.Width = x;
                getDesiredLength = item => item.DesiredSize.Width - (item.Margin.Left + item.Margin.Right);
                getLength = item => item.Width;
                getMinLength = item => item.MinWidth;
            }
            else
            {
                setConstraint = (item, x) => item.Height = x;
                getDesiredLength = item => item.DesiredSize.Height - (item.Margin.Top + item.Margin.Bottom);
                getLength = item => item.Height;
                getMinLength = item => item.MinHeight;
            }

            return ConstraintContentInternal(constraint, setConstraint, getDesiredLength, getLength, getMinLength);
        }

        private Size ConstraintContentInternal(Size stackPanelConstraint, Action<FrameworkElement, double> setConstraint, Func<FrameworkElement, double> getDesiredLength, Func<Size, double> getLength, Func<FrameworkElement, double> getMinLength)
        {
            foreach (FrameworkElement item in Children)
            {
                // NaN clears the length a previous pass wrote, so each measure starts from natural
                // sizes; every child must be a FrameworkElement or this cast throws.
                setConstraint(item, double.NaN);
                item.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            }

            // The query is deferred, so each use re-evaluates it against current desired sizes; a
            // child whose desired length has reached its minimum then drops out.
            var measureList = Children
                .OfType<FrameworkElement>()
                .Where(x => !GetShouldNotBeMinimized(x))
                .Where(x => getDesiredLength(x) != getMinLength(x))
                .OrderByDescending(x => getDesiredLength(x));

            //measure the content with the current constraint. This will return the content desired size.
            var contentDesiredSize = base.MeasureOverride(stackPanelConstraint);
            //if the content desired size is greater than StackPanel size and we have something to minimize.
            //we gradually minimize items.
            while (getLength(contentDesiredSize) > getLength(stackPanelConstraint) && measureList.Any())
            {
                // Example: candidates of 120, 120 and 80 with zero margins in a 250 stack that
                // measures 320. The second longest is 80, the potential offset 40, the excess 70
                // and the minimization 40. Each 120 item is cut by 40 / 2 + 1 = 21, so both become
                // 99 before remeasuring.
                var longestItemLength = getDesiredLength(measureList.First());
                var secondLongestItem = measureList.FirstOrDefault(x => getDesiredLength(x) < longestItemLength);
                // If all candidates share one length, the second length is 0, so they may be cut
                // by the whole excess.
                var secondLongestItemLength = secondLongestItem != null ? getDesiredLength(secondLongestItem) : 0;
                //amount of minimization necessary to bring down longest item width to match second longest one.
                var potentialItemMinimizationOffset = longestItemLength - secondLongestItemLength;
                //Total excess width that must be removed to bring content to StackPanel size.
                var totalContentMinimizationOffset = getLength(contentDesiredSize) - getLength(stackPanelConstraint);
                //final minimization amount.
                var minimization = Math.Min(potentialItemMinimizationOffset, totalContentMinimizationOffset);

                var longestItems = measureList.Where(x => getDesiredLength(x) == longestItemLength);
                //Divide the total minimization amongst longest items in measure list.
                var amountPerItem = minimization / longestItems.Count() + 1;

                foreach (var item in longestItems)
                {
                    var newItemLength = getDesiredLength(item) - amountPerItem;
                    setConstraint(item, Math.Max(getMinLength(item), newItemLength));
                }

                //Remeasure the content.
                contentDesiredSize = base.MeasureOverride(stackPanelConstraint);
            }

            // This can still exceed the constraint when the remaining children are protected or
            // already at their minimum.
            return contentDesiredSize;
        }
    }
}
