namespace Galmeria.Phoenix.CommonUI
{
    using System;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using Microsoft.Xaml.Behaviors;

    /// <summary>
    /// Provides a behavior that moves the AssociatedObject between two height position on True/False value changed.
    /// </summary>
    public class VerticalAnimator : Behavior<FrameworkElement>
    {
        /// <summary>
        /// Mirrors the last handled Value. It starts false to match Value's default, so a first
        /// change to false does no work.
        /// </summary>
        private bool lastPositionValue;

        /// <summary>
        /// The vertical position on true property.
        /// </summary>
        public static readonly DependencyProperty VerticalPositionOnTrueProperty =
            DependencyProperty.Register(
                "VerticalPositionOnTrue",
                typeof(int),
                typeof(VerticalAnimator),
                new PropertyMetadata(0));

        /// <summary>
        /// The vertical position on false property.
        /// </summary>
        public static readonly DependencyProperty VerticalPositionOnFalseProperty =
            DependencyProperty.Register(
                "VerticalPositionOnFalse",
                typeof(int),
                typeof(VerticalAnimator),
                new PropertyMetadata(0));

        /// <summary>
        /// The duration property.
        /// </summary>
        public static readonly DependencyProperty DurationProperty =
            DependencyProperty.Register("Duration", typeof(double), typeof(VerticalAnimator), new PropertyMetadata(default(double)));

        /// <summary>
        /// The begin time property.
        /// </summary>
        public static readonly DependencyProperty BeginTimeProperty =
            DependencyProperty.Register("BeginTime", typeof(TimeSpan), typeof(VerticalAnimator), new PropertyMetadata(default(TimeSpan)));

        /// <summary>
        /// The value property.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value",
            typeof(bool),
            typeof(VerticalAnimator),
            new PropertyMetadata(false, ValuePropertyChanged));

        /// <summary>
        /// Gets or sets the vertical position on true.
        /// </summary>
        /// <value>
        /// The vertical position on true.
        /// </value>
        public int VerticalPositionOnTrue
        {
            get => (int)this.GetValue(VerticalPositionOnTrueProperty);
            set => this.SetValue(VerticalPositionOnTrueProperty, value);
        }

        /// <summary>
        /// Gets or sets the vertical position on false.
        /// </summary>
        /// <value>
        /// The vertical position on false.
        /// </value>
        public int VerticalPositionOnFalse
        {
            get => (int)this.GetValue(VerticalPositionOnFalseProperty);
            set => this.SetValue(VerticalPositionOnFalseProperty, value);
        }

        /// <summary>
        /// Gets or sets the duration.
        /// </summary>
        /// <value>
        /// The duration.
        /// </value>
        public double Duration
        {
            get => (double)this.GetValue(DurationProperty);
            set => this.SetValue(DurationProperty, value);
        }

        /// <summary>
        /// Gets or sets the begin time.
        /// </summary>
        /// <value>
        /// The begin time.
        /// </value>
        public TimeSpan BeginTime
        {
            get => (TimeSpan)this.GetValue(BeginTimeProperty);
            set => this.SetValue(BeginTimeProperty, value);
        }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>
        /// The value.
        /// </value>
        public bool Value
        {
            get => (bool)this.GetValue(ValueProperty);
            set => this.SetValue(ValueProperty, value);
        }

        /// <summary>
        /// Called when Attached to the AssociatedObject.
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();

            // Positions the element from lastPositionValue without animation. If Value was set to
            // true before attaching, the callback has already stored true here, so the element
            // starts at the true position.
            this.EnsureState(false);
        }

        /// <summary>
        /// Values the property changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        private static void ValuePropertyChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            VerticalAnimator? sliderAnimator = sender as VerticalAnimator;
            bool newValue = (bool)e.NewValue;

            if (sliderAnimator == null)
            {
                return;
            }

            // We dont want to perform work if the value didn't change
            if (sliderAnimator.lastPositionValue == newValue)
            {
                return;
            }

            // The field must be updated before EnsureState, because JustMove and AnimateTransition
            // read this field, not Value.
            sliderAnimator.lastPositionValue = newValue;
            sliderAnimator.EnsureState(true);
        }

        /// <summary>
        /// Moves the associated object to the position for the current value.
        /// </summary>
        /// <param name="animate">if set to <c>true</c> [animate].</param>
        private void EnsureState(bool animate = false)
        {
            // The change callback can run before attach, when there is no associated object. The
            // stored field lets OnAttached place the element later.
            if (this.AssociatedObject == null)
            {
                return;
            }

            // Position without animating
            if (!animate)
            {
                this.JustMove();
                return;
            }

            this.AnimateTransition();
        }

        /// <summary>
        /// Justs the move.
        /// </summary>
        private void JustMove()
        {
            TranslateTransform translateTransform = this.GetTranslateTransform();

            if (this.lastPositionValue)
            {
                // Positions are whole device-independent units, and positive Y moves down. For
                // example, OnTrue 0 and OnFalse 40 shift the element 40 units down while Value is
                // false.
                translateTransform.Y = this.VerticalPositionOnTrue;
            }
            else
            {
                translateTransform.Y = this.VerticalPositionOnFalse;
            }
        }

        /// <summary>
        /// Animates the transition.
        /// </summary>
        private void AnimateTransition()
        {
            TranslateTransform translateTransform = this.GetTranslateTransform();

            DoubleAnimation? animDoubleAnimationVertical = null;
            if (this.lastPositionValue)
            {
                // Only the target value is given, so the animation starts from the current
                // animated Y, and reversing mid-flight continues without a jump. Duration is in
                // seconds: 0.3 gives 300 ms, and the default 0 gives a zero-length animation.
                animDoubleAnimationVertical = new DoubleAnimation(
                    this.VerticalPositionOnTrue,
                    new Duration(TimeSpan.FromSeconds(this.Duration)));
            }
            else
            {
                animDoubleAnimationVertical = new DoubleAnimation(
                    this.VerticalPositionOnFalse,
                    new Duration(TimeSpan.FromSeconds(this.Duration)));
                // BeginTime delays only the move to the false position; the move to the true
                // position starts at once.
                animDoubleAnimationVertical.BeginTime = this.BeginTime;
            }

            // BeginAnimation replaces any running Y animation. With the default HoldEnd fill, the
            // finished animation keeps supplying its end value over the local Y.
            translateTransform.BeginAnimation(TranslateTransform.YProperty, animDoubleAnimationVertical);
        }

        /// <summary>
        /// Gets the translate transform.
        /// </summary>
        /// <returns>The resulting element.</returns>
        private TranslateTransform GetTranslateTransform()
        {
            // A RenderTransform that is not a TranslateTransform, such as a ScaleTransform or
            // TransformGroup, is replaced and lost. An existing TranslateTransform is reused.
            TranslateTransform? translateTransform = this.AssociatedObject.RenderTransform as TranslateTransform;
            if (translateTransform == null)
            {
                translateTransform = new TranslateTransform();
                this.AssociatedObject.RenderTransform = translateTransform;
            }

            return translateTransform;
        }
    }
}
