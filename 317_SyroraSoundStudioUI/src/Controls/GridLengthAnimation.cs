/*
 * Animates a GridLength from From to To by linear interpolation on the clock's progress, keeping
 * the unit type of From. When From and To use different unit types, no interpolation happens and
 * To is returned for the whole animation.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Media.Animation;

namespace Syrora.SoundStudio.UI.Controls
{
    /// <summary>
    /// A <see cref="GridLength"/> animation timeline. 
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class GridLengthAnimation : AnimationTimeline
    {
        public static readonly DependencyProperty FromProperty = DependencyProperty.Register(
            "From",
            typeof (GridLength),
            typeof (GridLengthAnimation));

        public static readonly DependencyProperty ToProperty = DependencyProperty.Register(
            "To",
            typeof (GridLength),
            typeof (GridLengthAnimation));

        /// <summary>
        /// The default origin and destination values are ignored. Both branches give the same
        /// straight line from From to To. For example, From 100 and To 200 at progress 0.25 gives
        /// 125, and From 200 and To 100 at progress 0.25 gives 0.75 × 100 + 100 = 175.
        /// </summary>
        public override object GetCurrentValue(object defaultOriginValue, object defaultDestinationValue, AnimationClock animationClock)
        {
            var fromValue = (GridLength) GetValue(FromProperty);
            var toValue = (GridLength) GetValue(ToProperty);
            GridUnitType type = fromValue.GridUnitType;
            if(fromValue.GridUnitType != toValue.GridUnitType)
                return toValue;
            double from = fromValue.Value;
            double to = toValue.Value;
            if(from > to)
            {
                return new GridLength((1.0 - animationClock.CurrentProgress.Value)*(from - to) + to, type);
            }
            return new GridLength(animationClock.CurrentProgress.Value*(to - from) + from, type);
        }

        /// <summary>
        /// This restricts the timeline to GridLength properties, such as column widths and row
        /// heights.
        /// </summary>
        public override Type TargetPropertyType
        {
            get
            {
                return typeof (GridLength);
            }
        }

        /// <summary>
        /// Freezable calls this to make new instances when the animation is cloned.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new GridLengthAnimation();
        }

        public GridLength From
        {
            get { return (GridLength) GetValue(FromProperty); }
            set { SetValue(FromProperty, value); }
        }

        public GridLength To
        {
            get { return (GridLength) GetValue(ToProperty); }
            set { SetValue(ToProperty, value); }
        }
    }
}
