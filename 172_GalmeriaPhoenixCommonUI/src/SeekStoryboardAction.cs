/*
 * Seeks a storyboard to the moment its eased progress reaches SeekValue, a fraction from 0 to 1.
 * Whenever Storyboard or StoryboardDuration changes, UpdateStoryboardSetup models the first child
 * timeline's AccelerationRatio and DecelerationRatio as three phases: constant acceleration,
 * constant speed and constant deceleration, with total progress 1. Invoke inverts that model to
 * turn the current SeekValue into a time. SeekValue can therefore change between invocations
 * without any recomputation.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;

using Microsoft.Xaml.Behaviors;

namespace Galmeria.Phoenix.CommonUI
{
    public class SeekStoryboardAction : TriggerAction<DependencyObject>
    {
        public static readonly DependencyProperty StoryboardProperty = DependencyProperty.Register(nameof(Storyboard), typeof(Storyboard), typeof(SeekStoryboardAction), new PropertyMetadata(null, OnStoryboardSetupChanged));
        public Storyboard Storyboard
        {
            get => (Storyboard)GetValue(StoryboardProperty);
            set => SetValue(StoryboardProperty, value);
        }

        public static readonly DependencyProperty StoryboardDurationProperty = DependencyProperty.Register(nameof(StoryboardDuration), typeof(TimeSpan), typeof(SeekStoryboardAction), new PropertyMetadata(default(TimeSpan), OnStoryboardSetupChanged));
        public TimeSpan StoryboardDuration
        {
            get => (TimeSpan)GetValue(StoryboardDurationProperty);
            set => SetValue(StoryboardDurationProperty, value);
        }

        public static readonly DependencyProperty SeekValueProperty = DependencyProperty.Register(nameof(SeekValue), typeof(double), typeof(SeekStoryboardAction), new PropertyMetadata(0d));
        public double SeekValue
        {
            get => (double)GetValue(SeekValueProperty);
            set => SetValue(SeekValueProperty, value);
        }

        private static void OnStoryboardSetupChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) => ((SeekStoryboardAction)d).UpdateStoryboardSetup();

        /// <summary>
        /// The phase model in seconds and progress units: the two rates, the peak speed, the phase
        /// lengths, and the progress at the start and end of the constant-speed phase.
        /// </summary>
        private double constantSpeed,
            constantSpeedTime, constantSpeedFromValue, constantSpeedToValue,
            acceleration, accelerationTime,
            deceleration;
        private bool hasAcceleration, hasDeceleration;
        private void UpdateStoryboardSetup()
        {
            // A null or childless storyboard leaves the previous model in place.
            if (Storyboard is not { Children: { Count: > 0 } } storyboard)
            {
                return;
            }

            double duration = StoryboardDuration.TotalSeconds;
            // Only the first child's ratios are used.
            var animationTiming = storyboard.Children[0] as Timeline;

            accelerationTime = duration * animationTiming.AccelerationRatio;
            double decelerationTime = duration * animationTiming.DecelerationRatio;
            constantSpeedTime = duration - (accelerationTime + decelerationTime);

            hasAcceleration = accelerationTime > 0;
            if (hasAcceleration)
            {
                // The peak speed v satisfies v × (ta/2 + tc + td/2) = 1, so the area under speed
                // over time is 1; the acceleration is v / ta. Example: 4 s with both ratios at
                // 0.25 gives ta = td = 1, tc = 2, v = 1/3, and acceleration = deceleration = 1/3.
                acceleration = 1 / (accelerationTime * (accelerationTime / 2 + constantSpeedTime + decelerationTime / 2));
            }

            hasDeceleration = decelerationTime > 0;
            if (hasDeceleration)
            {
                deceleration = 1 / (decelerationTime * (accelerationTime / 2 + constantSpeedTime + decelerationTime / 2));
            }

            // Progress reached at the end of the ramp up and at the start of the ramp down: 1/6
            // and 5/6 in the example.
            constantSpeedFromValue = hasAcceleration ? acceleration * accelerationTime * accelerationTime / 2 : 0;
            constantSpeedToValue = hasDeceleration ? 1 - deceleration * decelerationTime * decelerationTime / 2 : 1;

            if (hasAcceleration)
            {
                constantSpeed = acceleration * accelerationTime;
            }
            else if (hasDeceleration)
            {
                constantSpeed = deceleration * decelerationTime;
            }
            else
            {
                // With no ramps, the speed is uniform at 1 / tc.
                constantSpeed = (constantSpeedToValue - constantSpeedFromValue) / constantSpeedTime;
            }
        }

        protected override void Invoke(object parameter)
        {
            if (Storyboard is not { } storyboard)
            {
                return;
            }

            var seekTime = TimeSpan.Zero;
            double value = SeekValue;
            // Zero or negative values seek to the start.
            if (value > 0)
            {
                if (value < constantSpeedFromValue)
                {
                    // Inverts p = a t²/2; in the example, 0.1 gives sqrt(0.6), about 0.77 s.
                    seekTime = TimeSpan.FromSeconds(Math.Sqrt(2 * value / acceleration));
                }
                else if (value < constantSpeedToValue)
                {
                    double constantSpeedValue = value - constantSpeedFromValue;
                    // Example: 0.5 gives 1 + (0.5 − 1/6) / (1/3) = 2 s, the midpoint.
                    seekTime = TimeSpan.FromSeconds(accelerationTime + constantSpeedValue / constantSpeed);
                }
                else if (value < 1)
                {
                    double decelerationValue = value - constantSpeedToValue;
                    // Solves Δp = v t − d t²/2 for the earlier root t; Math.Max keeps the square
                    // root's argument from going negative.
                    double timeAfterConstantSpeedMillis = Math.Sqrt(Math.Max(0, constantSpeed * constantSpeed - 2 * deceleration * decelerationValue));
                    double decelerationTimeMillis = (constantSpeed - timeAfterConstantSpeedMillis) / deceleration;
                    seekTime = TimeSpan.FromSeconds(accelerationTime + constantSpeedTime + decelerationTimeMillis);
                }
                else
                {
                    // A value of 1 or more seeks to the full StoryboardDuration.
                    seekTime = StoryboardDuration;
                }
            }

            storyboard.Seek(seekTime);
        }
    }
}
