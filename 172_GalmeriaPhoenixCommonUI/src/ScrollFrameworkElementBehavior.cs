/*
 * Scrolls a FrameworkElement across a Canvas like a marquee by animating its Canvas.Left or
 * Canvas.Top. A change to any of the five dependency properties, or a size change of the element
 * or the canvas, leads to Scroll. Scroll stops any running storyboard and starts a new one only
 * when the element is larger than the canvas along the chosen axis, or when ForceScroll is set.
 * BeginStoryboard holds the element at 0 for InitialDelay, slides it out of view once, then loops
 * it in from the far edge forever. Duration is the time to travel one canvas length, and both
 * moving phases use that same speed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

using Microsoft.Xaml.Behaviors;

namespace Galmeria.Phoenix.CommonUI
{
    public class ScrollFrameworkElementBehavior : Behavior<Canvas>
    {
        /// <summary>
        /// Canvas.Left and Canvas.Top only position children of a Canvas, so this element is
        /// expected to sit inside the associated Canvas.
        /// </summary>
        public static readonly DependencyProperty ElementProperty = DependencyProperty.Register("Element", typeof(FrameworkElement), typeof(ScrollFrameworkElementBehavior), new PropertyMetadata(null, ScrollingParametersChanged));

        public FrameworkElement Element
        {
            get => (FrameworkElement)GetValue(ElementProperty);
            set => SetValue(ElementProperty, value);
        }

        public static readonly DependencyProperty DirectionProperty = DependencyProperty.Register("Direction", typeof(Direction), typeof(ScrollFrameworkElementBehavior), new PropertyMetadata(Direction.Left, new PropertyChangedCallback(ScrollingParametersChanged)));

        public Direction Direction
        {
            get => (Direction)GetValue(DirectionProperty);
            set => SetValue(DirectionProperty, value);
        }

        /// <summary>
        /// Time for the element to travel one full canvas width or height; the lengths of the first
        /// and looping phases are scaled from it.
        /// </summary>
        public static readonly DependencyProperty DurationProperty = DependencyProperty.Register("Duration", typeof(Duration), typeof(ScrollFrameworkElementBehavior), new PropertyMetadata(new Duration(TimeSpan.Zero), new PropertyChangedCallback(ScrollingParametersChanged)));

        public Duration Duration
        {
            get => (Duration)GetValue(DurationProperty);
            set => SetValue(DurationProperty, value);
        }

        /// <summary>
        /// Time the element rests at position 0 before moving; it also delays the start of both
        /// moving animations.
        /// </summary>
        public static readonly DependencyProperty InitialDelayProperty = DependencyProperty.Register("InitialDelay", typeof(Duration), typeof(ScrollFrameworkElementBehavior), new PropertyMetadata(new Duration(TimeSpan.Zero), new PropertyChangedCallback(ScrollingParametersChanged)));

        public Duration InitialDelay
        {
            get => (Duration)GetValue(InitialDelayProperty);
            set => SetValue(InitialDelayProperty, value);
        }

        /// <summary>
        /// When true, the element scrolls even if it fits inside the canvas; a zero size still
        /// prevents scrolling.
        /// </summary>
        public static readonly DependencyProperty ForceScrollProperty = DependencyProperty.Register("ForceScroll", typeof(bool), typeof(ScrollFrameworkElementBehavior), new PropertyMetadata(new PropertyChangedCallback(ScrollingParametersChanged)));
        public bool ForceScroll
        {
            get => (bool)GetValue(ForceScrollProperty);
            set => SetValue(ForceScrollProperty, value);
        }

        /// <summary>
        /// Holds the running storyboard, so the next Scroll call can stop it before building a new
        /// one.
        /// </summary>
        private Storyboard storyboard;

        DoubleAnimation firstAnimation, secondAnimation;

        /// <summary>
        /// Element must already be set when the behavior attaches, because its SizeChanged event is
        /// subscribed here directly; both handlers restart scrolling on resize.
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();
            Element.SizeChanged += new SizeChangedEventHandler(TextBlockSizeChanged);
            AssociatedObject.SizeChanged += new SizeChangedEventHandler(AssociatedObjectSizeChanged);
        }

        protected override void OnDetaching()
        {
            AssociatedObject.SizeChanged -= new SizeChangedEventHandler(AssociatedObjectSizeChanged);
            Element.SizeChanged -= new SizeChangedEventHandler(TextBlockSizeChanged);
            base.OnDetaching();
        }

        /// <summary>
        /// Every property shares this change callback. Before attaching, or while Element is null,
        /// a change is only stored and is picked up by the next Scroll.
        /// </summary>
        private static void ScrollingParametersChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ScrollFrameworkElementBehavior behavior = (ScrollFrameworkElementBehavior)d;

            if (behavior.Element is not null && behavior.AssociatedObject is not null)
            {
                behavior.Scroll();
            }
        }

        private void TextBlockSizeChanged(object sender, SizeChangedEventArgs e)
        {
            Scroll();
        }

        private void AssociatedObjectSizeChanged(object sender, RoutedEventArgs e)
        {
            Scroll();
        }

        /// <summary>
        /// Stops the old storyboard first, so each call that scrolls starts over from position 0
        /// with a fresh InitialDelay.
        /// </summary>
        private void Scroll()
        {
			bool areScrollingConditionsSatisfied = false;

            if (storyboard is not null)
            {
                storyboard.Stop();
                storyboard = null;
            }

            if (Direction == Direction.Left || Direction == Direction.Right)
            {
                // A zero size means layout has not measured the element or the canvas yet, so the
                // flag stays false. Example: an element 500 wide in a 200 wide canvas scrolls; one
                // 150 wide scrolls only with ForceScroll.
                if (Element.ActualWidth > 0 && AssociatedObject.ActualWidth > 0)
                {
                    areScrollingConditionsSatisfied = ForceScroll || Element.ActualWidth > AssociatedObject.ActualWidth;
                }
			}
			
            if (Direction == Direction.Up || Direction == Direction.Down)
            {
                if (Element.ActualHeight > 0 && AssociatedObject.ActualHeight > 0)
                {
                    areScrollingConditionsSatisfied = ForceScroll || Element.ActualHeight > AssociatedObject.ActualHeight;
                }
            }

            if (areScrollingConditionsSatisfied)
            {
                BeginStoryboard();
            }
        }

        /// <summary>
        /// Builds three children on one storyboard, and all of them animate the element through the
        /// storyboard's target.
        /// </summary>
        private void BeginStoryboard()
        {
            storyboard = new();

            // The children inherit this target and the property path set below, so the animations
            // set neither themselves.
            Storyboard.SetTarget(storyboard, Element);

            double correctionFactor;
            Duration correctedDuration;
            double from1;
            Duration duration2;
            double from2, to2;

            if (Direction == Direction.Left || Direction == Direction.Right)
            {
                Storyboard.SetTargetProperty(storyboard, new PropertyPath("(Canvas.Left)"));
                // The ratio of element length to canvas length scales Duration, which keeps the
                // speed at one canvas length per Duration. Example: element 500, canvas 200 and
                // Duration 4 s give a factor of 2.5 and a correctedDuration of 10 s, which is 50
                // px/s.
                correctionFactor = Element.ActualWidth / AssociatedObject.ActualWidth;
                correctedDuration = GetCorrectedDuration(correctionFactor);

                // Left in the example: the first phase slides from 0 to -500 over 10 s, then the
                // loop runs from 200 to -500 (700 px) over 14 s, again 50 px/s. Right instead
                // moves from 0 to the canvas width over Duration, then loops from -500 to 200.
                if (Direction == Direction.Left)
                {
                    from1 = -Element.ActualWidth;
                    duration2 = correctedDuration;
                    from2 = AssociatedObject.ActualWidth; to2 = -Element.ActualWidth;
                }
                else
                {
                    from1 = AssociatedObject.ActualWidth;
                    duration2 = Duration;
                    from2 = -Element.ActualWidth; to2 = AssociatedObject.ActualWidth;
                }
            }
            else
            {
                Storyboard.SetTargetProperty(storyboard, new PropertyPath("(Canvas.Top)"));
                correctionFactor = Element.ActualHeight / AssociatedObject.ActualHeight;
                correctedDuration = GetCorrectedDuration(correctionFactor);

                if (Direction == Direction.Up)
                {
                    from1 = -Element.ActualHeight;
                    duration2 = correctedDuration;
                    from2 = AssociatedObject.ActualHeight; to2 = -Element.ActualHeight;
                }
                else
                {
                    from1 = AssociatedObject.ActualHeight;
                    duration2 = Duration;
                    from2 = -Element.ActualHeight; to2 = AssociatedObject.ActualHeight;
                }
            }

            // Holds the position at 0 for InitialDelay; the moving animations begin only after it.
            storyboard.Children.Add(new DoubleAnimation() { Duration = InitialDelay, From = 0, To = 0});

            firstAnimation = new()
            {
                Duration = duration2,
                From = 0,
                To = from1,
                BeginTime = InitialDelay.TimeSpan
            };

            storyboard.Children.Add(firstAnimation);
  
            // Starts once the delay and the first phase have ended. It repeats forever from the
            // far edge, covering the canvas length plus the element length in correctedDuration
            // plus Duration.
            secondAnimation = new()
            {
                Duration = correctedDuration.Add(Duration),
                From = from2,
                To = to2,
                BeginTime = InitialDelay.Add(duration2).TimeSpan,
                RepeatBehavior = RepeatBehavior.Forever
            };

            storyboard.Children.Add(secondAnimation);
            storyboard.Begin();
        }

        /// <summary>
        /// Scales Duration by the factor in milliseconds; a factor below 1, which is possible only
        /// with ForceScroll, shortens it.
        /// </summary>
        private Duration GetCorrectedDuration(double correctionFactor)
        {
            return new Duration(TimeSpan.FromMilliseconds(Duration.TimeSpan.TotalMilliseconds * correctionFactor));
        }
    }
}
