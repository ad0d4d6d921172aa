// Stand-in for CommunityToolkit.Maui (not served): the touch behaviour (press and release of the attached view).
using Microsoft.Maui.Controls;
using CommunityToolkit.Maui.Core;

namespace CommunityToolkit.Maui.Core
{
    public enum TouchInteractionStatus
    {
        Started,
        Completed
    }

    public sealed class TouchInteractionStatusChangedEventArgs : EventArgs
    {
        public TouchInteractionStatusChangedEventArgs(TouchInteractionStatus touchInteractionStatus) =>
            TouchInteractionStatus = touchInteractionStatus;

        public TouchInteractionStatus TouchInteractionStatus { get; }
    }
}

namespace CommunityToolkit.Maui.Behaviors
{
    /// <summary>Reports when the attached view is pressed (Started) and released (Completed) while enabled.</summary>
    public class TouchBehavior : Behavior<VisualElement>
    {
        public static readonly BindableProperty IsEnabledProperty =
            BindableProperty.Create(nameof(IsEnabled), typeof(bool), typeof(TouchBehavior), true);

        private readonly PointerGestureRecognizer _pointer = new();
        private TouchInteractionStatus _status = TouchInteractionStatus.Completed;

        public TouchBehavior()
        {
            _pointer.PointerPressed += (_, _) => SetStatus(TouchInteractionStatus.Started);
            _pointer.PointerReleased += (_, _) => SetStatus(TouchInteractionStatus.Completed);
            _pointer.PointerExited += (_, _) => SetStatus(TouchInteractionStatus.Completed);
        }

        public event EventHandler<TouchInteractionStatusChangedEventArgs>? InteractionStatusChanged;

        public bool IsEnabled
        {
            get => (bool)GetValue(IsEnabledProperty);
            set => SetValue(IsEnabledProperty, value);
        }

        protected override void OnAttachedTo(VisualElement bindable)
        {
            base.OnAttachedTo(bindable);
            if (bindable is View view)
                view.GestureRecognizers.Add(_pointer);
        }

        protected override void OnDetachingFrom(VisualElement bindable)
        {
            if (bindable is View view)
                view.GestureRecognizers.Remove(_pointer);
            base.OnDetachingFrom(bindable);
        }

        private void SetStatus(TouchInteractionStatus status)
        {
            if (!IsEnabled || status == _status)
                return;
            _status = status;
            InteractionStatusChanged?.Invoke(this, new TouchInteractionStatusChangedEventArgs(status));
        }
    }
}
