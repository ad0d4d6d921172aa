/*
 * Closes a Popup when, while it is open, the mouse moves over any button in the hosting window
 * other than the one given by Exclude. OnAttached records the window and subscribes weakly to
 * Opened and Closed. Opened adds a MouseMove handler and Closed removes it, so mouse tracking runs
 * only while the popup is open. Each move hit-tests the window at the cursor and closes the popup
 * when the hit element has a ButtonBase ancestor.
 */
using Microsoft.Xaml.Behaviors;
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Galmeria.Phoenix.CommonUI
{
    public class MouseOverPopupClosingBehavior : Behavior<Popup>
    {
        /// <summary>
        /// A button is ignored when its DataContext is the same object as Exclude's DataContext, so
        /// hovering Exclude, or any button sharing that DataContext, leaves the popup open.
        /// </summary>
        public static readonly DependencyProperty ExcludeProperty = DependencyProperty.Register(nameof(Exclude), typeof(ButtonBase), typeof(MouseOverPopupClosingBehavior), new PropertyMetadata(null));

        public ButtonBase Exclude
        {
            get => (ButtonBase)GetValue(ExcludeProperty);
            set => SetValue(ExcludeProperty, value);
        }

        private Window window;

        protected override void OnAttached()
        {
            base.OnAttached();

            this.window = this.AssociatedObject.FindVisualParent<Window>();

            // Without a window no handlers are added and the behavior stays inactive; OnDetaching
            // checks the same field, so it only removes what was added here.
            if (this.window is not null)
            {
                WeakEventManager<Popup, EventArgs>.AddHandler(this.AssociatedObject, nameof(Popup.Opened), this.OnPopupOpened);
                WeakEventManager<Popup, EventArgs>.AddHandler(this.AssociatedObject, nameof(Popup.Closed), this.OnPopupClosed);
            }
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            if (this.window is not null)
            {
                WeakEventManager<Popup, EventArgs>.RemoveHandler(this.AssociatedObject, nameof(Popup.Opened), this.OnPopupOpened);
                WeakEventManager<Popup, EventArgs>.RemoveHandler(this.AssociatedObject, nameof(Popup.Closed), this.OnPopupClosed);

                this.window = null;
            }
        }

        private void OnPopupOpened(object sender, EventArgs e)
        {
            this.AssociatedObject.MouseMove += this.OnMouseMove;
        }

        private void OnPopupClosed(object sender, EventArgs e)
        {
            this.AssociatedObject.MouseMove -= this.OnMouseMove;
        }

        private void OnMouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            var currentPosition = e.GetPosition(this.window);
            // The window is hit-tested at the cursor's window coordinates, so the result is the
            // window's element under the mouse.
            var ht = VisualTreeHelper.HitTest(this.window, currentPosition);

            if (ht is null || ht.VisualHit is null)
            {
                return;
            }

            if (ht.VisualHit.FindVisualParent<ButtonBase>() is not ButtonBase button)
            {
                return;
            }

            if (this.Exclude is not null && button.DataContext == this.Exclude.DataContext)
            {
                return;
            }

            // The handler is removed before closing. The Closed handler then removes it again,
            // which does no harm because removing a handler that is not attached does nothing.
            this.AssociatedObject.MouseMove -= this.OnMouseMove;
            this.AssociatedObject.IsOpen = false;
        }
    }
}
