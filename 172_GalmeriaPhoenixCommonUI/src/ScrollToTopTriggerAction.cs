/*
 * Scrolls a bound ScrollViewer to its top whenever the trigger fires.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using Microsoft.Xaml.Behaviors;

namespace Galmeria.Phoenix.CommonUI
{
    public class ScrollToTopTriggerAction : TriggerAction<DependencyObject>
    {
        public static readonly DependencyProperty ScrollViewerProperty = DependencyProperty.Register(nameof(ScrollViewer), typeof(ScrollViewer), typeof(ScrollToTopTriggerAction));
        public ScrollViewer ScrollViewer
        {
            get => (ScrollViewer)GetValue(ScrollViewerProperty);
            set => SetValue(ScrollViewerProperty, value);
        }

        protected override void Invoke(object parameter)
        {
            // The local copy means the queued lambda uses the viewer read at trigger time, even if
            // the property changes before it runs.
            ScrollViewer element = ScrollViewer;

            // The scroll is queued on the viewer's dispatcher and runs after the trigger handler
            // returns; when no ScrollViewer is set, nothing happens.
            element?.Dispatcher.BeginInvoke(new Action(() => { element.ScrollToTop(); }));
        }
    }
}
