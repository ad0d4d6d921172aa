/*
 * Expands the attached Expander once, after its nearest parent view has loaded and
 * DelayInMilliseconds has passed. If the view is already loaded when the behavior attaches, the
 * timer starts at once; otherwise the view's first Loaded event starts it. A background-priority
 * timer on the Expander's dispatcher does the expanding.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Microsoft.Xaml.Behaviors;
// No part holds this namespace: using Galmeria.Phoenix.CommonUI.Controls;

namespace Galmeria.Phoenix.CommonUI
{
    public class AutoExpandOnLoadedHostBehavior : Behavior<Expander>
    {
        private PhoenixViewBase viewBase;
        public int DelayInMilliseconds { get; set; }
        private DispatcherTimer dispatcherTimer;

        protected override void OnAttached()
        {
            viewBase = VisualTreeUtilities.FindVisualParent<PhoenixViewBase>(AssociatedObject);
            if (viewBase.IsLoaded)
            {
                DelayExpand();
            }
            else
            {
                viewBase.Loaded += OnViewBaseLoaded;
            }
        }

        private void OnViewBaseLoaded(object sender, RoutedEventArgs e)
        {
            DelayExpand();
            // Detaching after the first Loaded keeps a later reload from starting another timer
            // and expanding again.
            viewBase.Loaded -= OnViewBaseLoaded;
        }

        private void DelayExpand()
        {
                dispatcherTimer = new DispatcherTimer(TimeSpan.FromMilliseconds(DelayInMilliseconds), DispatcherPriority.Background, Expand, AssociatedObject.Dispatcher);
                dispatcherTimer.Start();
        }

        private void Expand(object sender, EventArgs e)
        {
            AssociatedObject.IsExpanded = true;
            // Stopping here makes the expand run only on the first tick; without it the Expander
            // would be forced open again every interval.
            dispatcherTimer.Stop();
        }
    }
}
