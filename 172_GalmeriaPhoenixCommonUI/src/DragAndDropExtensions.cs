using System.Windows;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// Marks the element that is being dragged (attached IsBeingDragged), set on the drag source for the length of a
    /// drag, so its style can show it (179's ProgramAssignmentDragDropHandler sets it around DoDragDrop).
    /// </summary>
    public static class DragAndDropExtensions
    {
        public static readonly DependencyProperty IsBeingDraggedProperty =
            DependencyProperty.RegisterAttached("IsBeingDragged", typeof(bool), typeof(DragAndDropExtensions),
                new PropertyMetadata(false));

        public static bool GetIsBeingDragged(DependencyObject element)
        {
            return (bool)element.GetValue(IsBeingDraggedProperty);
        }

        public static void SetIsBeingDragged(DependencyObject element, bool value)
        {
            element.SetValue(IsBeingDraggedProperty, value);
        }
    }
}
