using System.Windows;
using System.Windows.Input;
using Syrora.SoundStudio.UI.Controls;
using Syrora.SoundStudio.UI.Helpers;

namespace Syrora.SoundStudio.UI.Behaviors
{
    /// <summary>
    /// Behavior that allows dragging the element into external applications.
    /// </summary>
    public static class DragElementBehavior
    {
        /// <summary>
        /// Data parameter for drag & drop.
        /// </summary>
        public static readonly DependencyProperty DataProperty =
            DependencyProperty.RegisterAttached("Data", typeof (object), typeof (DragElementBehavior),
                                                new PropertyMetadata(null, OnDataChanged));

        public static object GetData(UIElement obj)
        {
            return obj.GetValue(DataProperty);
        }

        public static void SetData(UIElement obj, object value)
        {
            obj.SetValue(DataProperty, value);
        }


        public static readonly DependencyProperty DragTemplateProperty =
            DependencyProperty.RegisterAttached("DragTemplate", typeof (DataTemplate), typeof (DragElementBehavior));

        public static DataTemplate GetDragTemplate(UIElement obj)
        {
            return obj.GetValue(DragTemplateProperty) as DataTemplate;
        }

        public static void SetDragTemplate(UIElement obj, DataTemplate value)
        {
            obj.SetValue(DragTemplateProperty, value);
        }


        public static readonly DependencyProperty DragDropEffectsProperty =
            DependencyProperty.RegisterAttached("DragDropEffects", typeof (DragDropEffects), typeof (DragElementBehavior),
                                                new PropertyMetadata(DragDropEffects.All));

        public static DragDropEffects GetDragDropEffects(UIElement obj)
        {
            return (DragDropEffects) obj.GetValue(DragDropEffectsProperty);
        }

        public static void SetDragDropEffects(UIElement obj, DragDropEffects value)
        {
            obj.SetValue(DragDropEffectsProperty, value);
        }


        /// <summary>
        /// Format parameter for drag & drop.
        /// If left empty then the type name of the Data object will be used instead
        /// </summary>
        public static readonly DependencyProperty FormatProperty =
            DependencyProperty.RegisterAttached("Format", typeof (string), typeof (DragElementBehavior),
                                                new PropertyMetadata(null));

        public static string GetFormat(UIElement obj)
        {
            return (string) obj.GetValue(FormatProperty);
        }

        public static void SetFormat(UIElement obj, string value)
        {
            obj.SetValue(FormatProperty, value);
        }


        /// <summary>
        /// Specifies the distance that the mouse needs to move before dragging starts.
        /// If not specified, a distance of 2 will be used.
        /// </summary>
        public static readonly DependencyProperty MinDragOffsetProperty =
            DependencyProperty.RegisterAttached("MinDragOffset", typeof(double), typeof(DragElementBehavior),
                                                new PropertyMetadata(2d));

        public static double GetMinDragOffset(UIElement obj)
        {
            return (double)obj.GetValue(MinDragOffsetProperty);
        }
        public static void SetMinDragOffset(UIElement obj, double value)
        {
            obj.SetValue(MinDragOffsetProperty, value);
        }

        private static readonly DependencyProperty DragStartPositionProperty =
            DependencyProperty.RegisterAttached("DragStartPosition", typeof(Point?), typeof(DragElementBehavior),
                                                new PropertyMetadata(null));

        private static readonly DependencyProperty DragStartElementProperty =
            DependencyProperty.RegisterAttached("DragStartElement", typeof(UIElement), typeof(DragElementBehavior),
                                                new PropertyMetadata(null));

        /// <summary>
        /// This method handles property changes of the Data property of all elements (sets or clears the Drag-Drop behavior)
        /// </summary>
        /// <param name="d">The UI element that owns the property</param>
        /// <param name="e">Parameters of the change Event arguments</param>
        private static void OnDataChanged(object d, DependencyPropertyChangedEventArgs e)
        {
            UIElement element = (UIElement)d;
            // Handlers are unhooked on the old value and hooked on the new one. Changing Data from
            // one non-null value to another therefore leaves exactly one set of handlers, and
            // setting it to null removes the behavior.
            if (e.OldValue != null)
            {
                element.MouseLeftButtonDown -= OnMouseLeftButtonDown;
                element.MouseMove           -= OnMouseMove;
                element.MouseLeftButtonUp   -= OnMouseLeftButtonUp;
                element.MouseLeave          -= OnMouseLeave;
            }
            if (e.NewValue != null)
            {
                element.MouseLeftButtonDown += OnMouseLeftButtonDown;
                element.MouseMove           += OnMouseMove;
                element.MouseLeftButtonUp   += OnMouseLeftButtonUp;
                element.MouseLeave          += OnMouseLeave;
            }
        }

        /// <summary>
        /// Handles the MouseLeftButtonDown event for any element that has a 'Data' Drag-Drop behavior defined.
        /// It stores the position of the click in an attached property of the element, that can be used during the MouseMove event.
        /// </summary>
        /// <param name="sender">The element that is the source of the event</param>
        /// <param name="e">Mouse button event arguments</param>
        private static void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            UIElement element = (UIElement)sender;
            // The press point is stored relative to the element. OnMouseMove compares against it
            // in the same coordinates.
            element.SetValue(DragStartPositionProperty, e.GetPosition(element));
        }

        /// <summary>
        /// Handles the MouseMove event for any element that has a 'Data' Drag-Drop behavior defined.
        /// The dragging is initialized base on the Mouse Position at the click and the current mouse position.
        /// </summary>
        /// <param name="sender">The element that is the source of the event</param>
        /// <param name="e">Mouse event arguments</param>
        private static void OnMouseMove(object sender, MouseEventArgs e)
        {
            UIElement element = (UIElement)sender;
            Point? dragStartPosition = (Point?)element.GetValue(DragStartPositionProperty);
            if (dragStartPosition.HasValue && e.LeftButton == MouseButtonState.Pressed)
            {
                //Determine the Drag distance
                Vector diff = e.GetPosition(element) - dragStartPosition.Value;
                // Movement shorter than MinDragOffset (default 2) does not start a drag. For
                // example, a press at (10,10) and a move to (11,11) gives a length of about 1.41,
                // so no drag starts.
                if (diff.Length < GetMinDragOffset(element)) return;

                //Initialize the drag & drop operation
                StartDragging(element);
            }
        }
        private static void OnMouseLeave(object sender, MouseEventArgs e)
        {
            UIElement element = (UIElement)sender;
            // Leaving the element with the button still down starts the drag at once, even if the
            // offset was never reached. This keeps a fast move from dropping the pending drag.
            if (((Point?)element.GetValue(DragStartPositionProperty)).HasValue && e.LeftButton == MouseButtonState.Pressed)
            {
                //Initialize the drag & drop operation
                StartDragging(element);
            }
        }
        /// <summary>
        /// Handles the MouseLeftButtonUp event for any element that has a 'Data' Drag-Drop behavior defined.
        /// It clears the click position in an attached property of the element, that can be used during the MouseMove event.
        /// </summary>
        /// <param name="sender">The element that is the source of the event</param>
        /// <param name="e">Mouse button event arguments</param>
        private static void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            UIElement element = (UIElement)sender;
            // Releasing the button ends a pending drag. A later move with the button up cannot
            // start one.
            element.SetValue(DragStartPositionProperty, null);
        }

        /// <summary>
        /// This method does the actual Drag&amp;Drop operation.
        /// </summary>
        /// <param name="element">The element where the Drag&amp;Drop behavior should be implemented</param>
        private static void StartDragging(UIElement element)
        {
            // Converts the press position to screen coordinates before the start position is
            // cleared below. The cursor is put back there so the drag begins where the button went
            // down, not where the threshold was crossed.
            var position = element.PointToScreen((Point)element.GetValue(DragStartPositionProperty));
            var formsPosition = new System.Drawing.Point((int)position.X, (int) position.Y);

            // Cleared before the blocking DoDragDrop, so moves or leaves that arrive during or
            // after the drag cannot start a second, nested drag.
            element.SetValue(DragStartPositionProperty, null);

            object data = GetData(element);
            string dataFormat = GetFormat(element);
            //No format given, use name of Data class instead
            dataFormat = string.IsNullOrEmpty(dataFormat) ? data.GetType().Name : dataFormat;
            DragDropEffects dragDropEffects = GetDragDropEffects(element);

            var mainWindowFrameworkElement = Application.Current.MainWindow.Content as FrameworkElement;
            DragAdorner dragAdorner = new DragAdorner(mainWindowFrameworkElement, GetDragTemplate(element), data, dragDropEffects);

            // The main window content is made a drop target only for this drag, so its DragOver
            // events can move the preview. Its own setting is put back afterwards.
            var backupAllowDrop = mainWindowFrameworkElement.AllowDrop;
            bool operationFinished = true;
            try
            {
                dragAdorner.Show();
                
                mainWindowFrameworkElement.AllowDrop = true;
                mainWindowFrameworkElement.DragOver += dragAdorner.UpdateDragPosition;

                mainWindowFrameworkElement.GiveFeedback += MainWindowOnGiveFeedback;
                System.Windows.Forms.Cursor.Position = formsPosition;

                // DoDragDrop blocks until the drop completes or is cancelled. A result of None
                // means nothing accepted the drop, and the operation counts as finished for the
                // adorner.
                operationFinished = (System.Windows.DragDrop.DoDragDrop(element, new DataObject(dataFormat, data), dragDropEffects) == DragDropEffects.None);
                
                var draggedSound = data as DraggedSoundAdapter;
                if (draggedSound != null)
                {
                    // Notify the dragged sound itself of the drop event.
                    operationFinished = operationFinished || draggedSound.DragResult == DragResult.None;
                    // The sound adapter has the last word on whether the operation finished. If
                    // the drop result or its own DragResult is None, it is told the drop finished.
                    operationFinished = draggedSound.NotifyOnDrop(operationFinished);
                }
                else
                {
                    operationFinished = true;
                }
            }
            finally
            {
                // This runs in finally, so the preview is hidden and the window's drop settings
                // are restored even if DoDragDrop or the sound callback throws.
                dragAdorner.Hide(operationFinished);

                mainWindowFrameworkElement.GiveFeedback -= MainWindowOnGiveFeedback;
                mainWindowFrameworkElement.DragOver -= dragAdorner.UpdateDragPosition;
                mainWindowFrameworkElement.AllowDrop = backupAllowDrop;
            }
        }

        private static void MainWindowOnGiveFeedback(object sender, GiveFeedbackEventArgs giveFeedbackEventArgs)
        {
            // Custom cursors are used because the floating preview shows the feedback. Marking the
            // event handled keeps other handlers from resetting the cursor.
            giveFeedbackEventArgs.UseDefaultCursors = false;
            giveFeedbackEventArgs.Handled = true;

        }
    }
}
