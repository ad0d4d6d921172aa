using System.Windows;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// Attached properties that register a view's coachmarks with the <see cref="ICoachmarkRegistry"/>:
    /// <see cref="CoachmarkIdProperty"/> on a coachmark control (made an <see cref="ICoachmarkControl"/> by the
    /// <see cref="ICoachmarkControlFactory"/>), <see cref="CoachmarkTargetIdProperty"/> on the element a coachmark
    /// points at (a <see cref="UIElementCoachmarkTarget"/>). <see cref="CoachmarkCenter"/> finds them by these ids.
    /// </summary>
    public static class CoachmarkExtensions
    {
        public static readonly DependencyProperty CoachmarkIdProperty =
            DependencyProperty.RegisterAttached("CoachmarkId", typeof(string), typeof(CoachmarkExtensions),
                new PropertyMetadata(null, OnCoachmarkIdChanged));

        public static readonly DependencyProperty CoachmarkTargetIdProperty =
            DependencyProperty.RegisterAttached("CoachmarkTargetId", typeof(string), typeof(CoachmarkExtensions),
                new PropertyMetadata(null, OnCoachmarkTargetIdChanged));

        // The control/target registered for the element, so a changed id replaces it.
        private static readonly DependencyProperty RegisteredCoachmarkProperty =
            DependencyProperty.RegisterAttached("RegisteredCoachmark", typeof(ICoachmarkControl), typeof(CoachmarkExtensions));

        private static readonly DependencyProperty RegisteredCoachmarkTargetProperty =
            DependencyProperty.RegisterAttached("RegisteredCoachmarkTarget", typeof(ICoachmarkTargetControl), typeof(CoachmarkExtensions));

        public static string GetCoachmarkId(DependencyObject element) => (string)element.GetValue(CoachmarkIdProperty);

        public static void SetCoachmarkId(DependencyObject element, string value) => element.SetValue(CoachmarkIdProperty, value);

        public static string GetCoachmarkTargetId(DependencyObject element) => (string)element.GetValue(CoachmarkTargetIdProperty);

        public static void SetCoachmarkTargetId(DependencyObject element, string value) => element.SetValue(CoachmarkTargetIdProperty, value);

        private static void OnCoachmarkIdChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var registry = LazyServiceLocator.GetInstance<ICoachmarkRegistry>().Value;
            if (registry == null)
            {
                // No composition (the designer): nothing to register with.
                return;
            }

            if (d.GetValue(RegisteredCoachmarkProperty) is ICoachmarkControl registered)
            {
                registry.RemoveCoachmark(registered);
                d.ClearValue(RegisteredCoachmarkProperty);
            }

            if (e.NewValue is string id)
            {
                var coachmark = LazyServiceLocator.GetInstance<ICoachmarkControlFactory>().Value.CreateCoachmarkControl(d);
                registry.AddCoachmark(id, coachmark);
                d.SetValue(RegisteredCoachmarkProperty, coachmark);
            }
        }

        private static void OnCoachmarkTargetIdChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var registry = LazyServiceLocator.GetInstance<ICoachmarkRegistry>().Value;
            if (registry == null)
            {
                // No composition (the designer): nothing to register with.
                return;
            }

            if (d.GetValue(RegisteredCoachmarkTargetProperty) is ICoachmarkTargetControl registered)
            {
                registry.RemoveCoachmarkTarget(registered);
                d.ClearValue(RegisteredCoachmarkTargetProperty);
            }

            if (e.NewValue is string id && d is UIElement element)
            {
                var target = new UIElementCoachmarkTarget(element);
                registry.AddCoachmarkTarget(id, target);
                d.SetValue(RegisteredCoachmarkTargetProperty, target);
            }
        }
    }
}
