using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// A slider that tells whether its thumb is being dragged (<see cref="IsDragging"/>), so owners can hold back
    /// work until the user lets go.
    /// </summary>
    public class PhoenixSlider : Slider
    {
        private static readonly DependencyPropertyKey IsDraggingPropertyKey =
            DependencyProperty.RegisterReadOnly(nameof(IsDragging), typeof(bool), typeof(PhoenixSlider), new PropertyMetadata(false));

        public static readonly DependencyProperty IsDraggingProperty = IsDraggingPropertyKey.DependencyProperty;

        /// <summary>
        /// Runs before the slider's own handling when the thumb is let go (subclasses check the new value there).
        /// </summary>
        protected DragCompletedEventHandler dragCompletedHandler;

        public bool IsDragging
        {
            get => (bool)GetValue(IsDraggingProperty);
            private set => SetValue(IsDraggingPropertyKey, value);
        }

        protected override void OnThumbDragStarted(DragStartedEventArgs e)
        {
            base.OnThumbDragStarted(e);
            IsDragging = true;
        }

        protected override void OnThumbDragCompleted(DragCompletedEventArgs e)
        {
            dragCompletedHandler?.Invoke(this, e);
            base.OnThumbDragCompleted(e);
            IsDragging = false;
        }
    }
}
