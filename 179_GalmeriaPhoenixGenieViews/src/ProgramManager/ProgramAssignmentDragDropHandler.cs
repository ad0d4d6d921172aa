/*
 * Implements drag-and-drop for a grid of program slots. Pressing the left button on an edit target
 * arms a drag, and once the pointer passes the system drag threshold, that element's DataContext
 * is passed to DragDrop.DoDragDrop, which blocks until the drop or cancel. While it runs, the
 * nearest Border ancestor acts as a temporary drag scope: its handlers move a DragAdorner with the
 * pointer and use GridLayout to show an InsertAdorner at the gap where the slot may be moved. The
 * shared isInActiveInsertZone flag makes the swap and copy handlers on edit and add targets stand
 * aside while the pointer is over such a gap. A drop then leads to ProgramSlotData.SwapWith,
 * MoveTo or CopyProgramCommand, with gap positions measured relative to the grid given to
 * SetSlotsGrid.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.GenieCustomControls;

namespace Galmeria.Phoenix.GenieViews.ProgramManager
{
    internal class ProgramAssignmentDragDropHandler
    {
        /// <summary>
        /// Read once from the system; a drag starts only when the pointer moves more than either
        /// distance along its own axis from the press point.
        /// </summary>
        private static double MinimumHorizontalDragDistance { get; } = SystemParameters.MinimumHorizontalDragDistance;
        private static double MinimumVerticalDragDistance { get; } = SystemParameters.MinimumVerticalDragDistance;

        /// <summary>
        /// Holds the window-relative press point until the drag starts, then the point relative to
        /// the drag scope, from which the drag adorner offset is measured.
        /// </summary>
        private Point startingPoint;
        /// <summary>
        /// Set by a press and cleared by a release or by the start of a drag, so one press starts
        /// at most one drag.
        /// </summary>
        private bool startDragging;
        /// <summary>
        /// Written only by DragScopeUpdateMouseCursor and true while the pointer is over a gap the
        /// dragged slot can move to; the edit and add handlers check it to give way to the move.
        /// </summary>
        private bool isInActiveInsertZone;
        private readonly FrameworkElement view;
        /// <summary>
        /// Exists only while DoDragDrop is running for a drag started here.
        /// </summary>
        private DragAdorner dragAdorner;
        /// <summary>
        /// Created on the first valid gap and dropped whenever the pointer leaves a valid gap or
        /// the scope, or a drop ends.
        /// </summary>
        private InsertAdorner insertAdorner;
        private FrameworkElement dragSource;
        private UniformGrid slotsGrid;
        /// <summary>
        /// Cached between calls and discarded together with insertAdorner, so the next use measures
        /// the grid afresh.
        /// </summary>
        private GridLayout gridLayout;

        internal ProgramAssignmentDragDropHandler(FrameworkElement view)
        {
            this.view = view;
        }

        /// <summary>
        /// Gap positions and drop positions are measured relative to this grid.
        /// </summary>
        internal void SetSlotsGrid(UniformGrid grid)
        {
            slotsGrid = grid;
        }

        /// <summary>
        /// Add targets only receive drops; they never start a drag.
        /// </summary>
        internal void SubscribeToAddProgramTarget(FrameworkElement target)
        {
            if (target is not null)
            {
                target.AllowDrop = true;
                target.DragEnter += AddProgramTarget_OnDragEnter;
                target.DragLeave += AddProgramTarget_OnDragLeave;
                target.DragOver += AddProgramTarget_OnDragOver;
                target.Drop += AddProgramTarget_OnDrop;
            }
        }

        /// <summary>
        /// Edit targets both start drags through the preview mouse events and receive drops that
        /// swap two slots.
        /// </summary>
        internal void SubscribeToEditProgramTarget(FrameworkElement target)
        {
            if (target is not null)
            {
                target.AllowDrop = true;
                target.PreviewMouseLeftButtonDown += EditProgramTarget_OnPreviewMouseLeftButtonDown;
                target.PreviewMouseLeftButtonUp += EditProgramTarget_OnPreviewMouseLeftButtonUp;
                target.PreviewMouseMove += EditProgramTarget_OnPreviewMouseMove;
                target.PreviewGiveFeedback += EditProgramTarget_OnPreviewGiveFeedback;
                target.DragEnter += EditProgramTarget_OnDragEnter;
                target.DragLeave += EditProgramTarget_OnDragLeave;
                target.DragOver += EditProgramTarget_OnDragOver;
                target.Drop += EditProgramTarget_OnDrop;
            }
        }

        private void EditProgramTarget_OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Passing null measures against the window, matching the later threshold check in the
            // move handler.
            startingPoint = e.GetPosition(null);
            startDragging = true;
        }

        private void EditProgramTarget_OnPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            startDragging = false;
        }

        private void EditProgramTarget_OnPreviewMouseMove(object sender, MouseEventArgs e)
        {
            var currentPosition = e.GetPosition(null);
            // If both thresholds were 4, a move of (5, 0) from the press starts a drag, while (3,
            // 3) does not.
            if (startDragging && e.LeftButton == MouseButtonState.Pressed &&
                (Math.Abs(currentPosition.X - startingPoint.X) > MinimumHorizontalDragDistance ||
                 Math.Abs(currentPosition.Y - startingPoint.Y) > MinimumVerticalDragDistance))
            {
                // Cleared before the blocking DoDragDrop call, so mouse moves during the drag
                // cannot start a second drag.
                startDragging = false;
                dragSource = sender as FrameworkElement;
                if (dragSource is not null)
                {
                    // Without a Border ancestor the drag is abandoned, and because the flag is
                    // already cleared a fresh press is needed.
                    var dragScope = dragSource.FindVisualParent<Border>();
                    if (dragScope is null)
                    {
                        return;
                    }
                    if (dragScope.Background is null)
                    {
                        // Set the background color of the containing border
                        // -- if it's currently NULL -- to Transparent.  By doing this it allows
                        // the drag-n-drop operation to take place instead of alerting the user
                        // to an unauthorized drop target with a big red X.
                        dragScope.Background = Brushes.Transparent;
                    }
                    // Stored so the Border gets back its own AllowDrop value after the drag.
                    var savedAllowDrop = dragScope.AllowDrop;

                    dragScope.AllowDrop = true;
                    // These handlers live only for this drag and are removed once DoDragDrop
                    // returns.
                    dragScope.PreviewDragOver += DragScope_OnPreviewDragOver;
                    dragScope.DragOver += DragScope_OnDragOver;
                    dragScope.DragEnter += DragScope_OnDragEnter;
                    dragScope.DragLeave += DragScope_OnDragLeave;
                    dragScope.Drop += DragScope_OnDrop;

                    // Mouse position relative to the drag container
                    startingPoint = Mouse.GetPosition(dragScope);

                    // Builds the layout now only if none is cached; later calls reuse it.
                    CreateGridLayoutForDragScope(dragScope);

                    // Prepare for drag
                    dragAdorner = new DragAdorner(dragSource);
                    var layer = AdornerLayer.GetAdornerLayer(dragSource);
                    layer.Add(dragAdorner);
                    // Marks the source element as being dragged until DoDragDrop returns.
                    dragSource.SetValue(DragAndDropExtensions.IsBeingDraggedProperty, true);

                    /*
                     * Source: https://docs.microsoft.com/en-us/dotnet/desktop/wpf/advanced/drag-and-drop-overview?redirectedfrom=MSDN
                     * 
                     * Cursors:
                     * - Cross: DragDropEffects.Copy
                     * - SizeAll: DragDropEffects.Move
                     * - No: Default
                     *
                     * Transparent Adorner: DragDropEffects.Scroll.
                     */
                    DragDrop.DoDragDrop(dragSource, dragSource.DataContext, DragDropEffects.Copy | DragDropEffects.Move | DragDropEffects.All);
                    // DoDragDrop is synchronous, so everything from here runs after the drop or
                    // cancel and undoes the setup in reverse.
                    dragSource.SetValue(DragAndDropExtensions.IsBeingDraggedProperty, false);

                    layer.Remove(dragAdorner);
                    dragAdorner = null;

                    dragScope.AllowDrop = savedAllowDrop;
                    dragScope.PreviewDragOver -= DragScope_OnPreviewDragOver;
                    dragScope.DragOver -= DragScope_OnDragOver;
                    dragScope.DragEnter -= DragScope_OnDragEnter;
                    dragScope.DragLeave -= DragScope_OnDragLeave;
                    dragScope.Drop -= DragScope_OnDrop;
                }
            }
        }

        /// <summary>
        /// Turns the effect set by the drag-over handlers into a cursor; Scroll marks a pending gap
        /// move, and the cursor is hidden so only the insert adorner shows. Marking the event
        /// handled keeps the default cursors from replacing these.
        /// </summary>
        private void EditProgramTarget_OnPreviewGiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
            switch (e.Effects)
            {
                case DragDropEffects.Copy:
                    Mouse.SetCursor(Cursors.Cross);
                    break;
                case DragDropEffects.Move:
                    Mouse.SetCursor(Cursors.SizeAll);
                    break;
                case DragDropEffects.Scroll:
                    Mouse.SetCursor(Cursors.None);
                    break;
                default:
                    Mouse.SetCursor(Cursors.No);
                    break;
            }
            e.Handled = true;
        }

        private void EditProgramTarget_OnDragEnter(object sender, DragEventArgs e)
        {
            EditProgramTargetHandleDrag(sender, e);
        }

        private void EditProgramTarget_OnDragLeave(object sender, DragEventArgs e)
        {
            // HandleDrag can only switch the highlight on, so leaving has to switch it off as
            // well.
            EditProgramTargetHandleDrag(sender, e);
            HighlightDropTarget(sender, false);
        }

        private void EditProgramTarget_OnDragOver(object sender, DragEventArgs e)
        {
            EditProgramTargetHandleDrag(sender, e);
        }

        private void EditProgramTarget_OnDrop(object sender, DragEventArgs e)
        {
            // Over an insert gap the drop belongs to the scope's move, so no swap is made and the
            // event is left unhandled.
            if (isInActiveInsertZone)
            {
                return;
            }

            if (e.Data.GetDataPresent(typeof(ProgramSlotData)))
            {
                var source = (ProgramSlotData)e.Data.GetData(typeof(ProgramSlotData));
                var target = (sender as FrameworkElement)?.DataContext as ProgramSlotData;
                // Dropping a slot onto itself does nothing.
                if (source == target)
                {
                    return;
                }
                // Marking the event handled keeps the drop from bubbling on to the drag scope's
                // drop handler, so a swap never also moves the slot.
                if (target is not null && source is not null && source.CanSwapWith(target))
                {
                    source.SwapWith(target);
                    e.Handled = true;
                    HighlightDropTarget(sender, false);
                }
            }
        }

        private void EditProgramTargetHandleDrag(object sender, DragEventArgs e)
        {
            // Over a gap, the target reports Move but drops its swap highlight, so two actions are
            // never shown at once.
            if (isInActiveInsertZone)
            {
                e.Effects = DragDropEffects.Move;
                HighlightDropTarget(sender, false);
                return;
            }

            if (e.Data.GetDataPresent(typeof(ProgramSlotData)))
            {
                var source = (ProgramSlotData)e.Data.GetData(typeof(ProgramSlotData));
                var target = (sender as FrameworkElement)?.DataContext as ProgramSlotData;
                // Hovering over its own slot reports Move, so the slot's own spot is not shown as
                // a refused drop.
                if (source == target)
                {
                    e.Effects = DragDropEffects.Move;
                    e.Handled = true;
                    return;
                }

                if (target is not null && source?.CanSwapWith(target) == true)
                {
                    e.Effects = DragDropEffects.Move;
                    e.Handled = true;
                    HighlightDropTarget(sender, true);
                }
            }
        }

        /// <summary>
        /// Runs in the tunnelling phase, so the adorner follows the pointer even when a child
        /// handles DragOver. Example: with startingPoint (10, 20) and the pointer now at (60, 45),
        /// the adorner shifts by (50, 25).
        /// </summary>
        private void DragScope_OnPreviewDragOver(object sender, DragEventArgs e)
        {
            DragScopeUpdateMouseCursor(sender, e);
            var relativeTo = sender as IInputElement;
            if (dragAdorner is not null && relativeTo is not null)
            {
                var position = e.GetPosition(relativeTo);
                dragAdorner.LeftOffset = position.X - startingPoint.X;
                dragAdorner.TopOffset = position.Y - startingPoint.Y;
            }
        }

        /// <summary>
        /// Marking these handled keeps the scope's drag events from bubbling further up the tree.
        /// </summary>
        private void DragScope_OnDragOver(object sender, DragEventArgs e)
        {
            DragScopeUpdateMouseCursor(sender, e);
            e.Handled = true;
        }

        private void DragScope_OnDragEnter(object sender, DragEventArgs e)
        {
            DragScopeUpdateMouseCursor(sender, e);
            e.Handled = true;
        }

        /// <summary>
        /// Removes the insert marker when the pointer leaves the scope.
        /// </summary>
        private void DragScope_OnDragLeave(object sender, DragEventArgs e)
        {
            RemoveInsertAdorner(sender as Visual);
            e.Handled = true;
        }

        private void DragScope_OnDrop(object sender, DragEventArgs e)
        {
            // Measured against the slots grid, just like the gap search in
            // DragScopeUpdateMouseCursor.
            var relativeTo = e.GetPosition(slotsGrid);
            CreateGridLayoutForDragScope(sender as UIElement);
            // A negative index means the pointer is at no gap.
            var targetIndex = gridLayout.CalculateTargetGapIndex(relativeTo);
            if (targetIndex >= 0)
            {
                // Relies on the flag left by the last drag-over, which was set only if the slot
                // could move to a gap.
                if (e.Data.GetDataPresent(typeof(ProgramSlotData)) && isInActiveInsertZone)
                {
                    var slotData = (ProgramSlotData)e.Data.GetData(typeof(ProgramSlotData));
                    slotData?.MoveTo(targetIndex);
                }
            }

            // Clears the marker and the cached layout after every drop, whether or not a move
            // happened.
            RemoveInsertAdorner(sender as Visual);
        }

        private void DragScopeUpdateMouseCursor(object sender, DragEventArgs e)
        {
            var dropTarget = sender as UIElement;

            var relativeTo = e.GetPosition(slotsGrid);

            // Check that the mouse position is inside the drop target, and find nearest gap in the grid.
            // Note: the relative X and Y of the mouse can be outside of the drop target bounds if we're autoscrolling.
            // The boundary check must be done in here, in order to determine correct position of the insert marker.
            CreateGridLayoutForDragScope(dropTarget);
            // Gives the nearest gap index, or a negative value when the point is outside the grid.
            var targetIndex = gridLayout.CalculateTargetGapIndex(relativeTo);
            if (targetIndex >= 0 && e.Data.GetDataPresent(typeof(ProgramSlotData)))
            {
                var slotData = (ProgramSlotData)e.Data.GetData(typeof(ProgramSlotData));
                // The insert zone is active only when the dragged slot accepts this index.
                isInActiveInsertZone = slotData?.CanMoveTo(targetIndex) == true;

                if (isInActiveInsertZone)
                {
                    // Scroll is the signal that makes the feedback handler hide the cursor during
                    // a gap move.
                    e.Effects = DragDropEffects.Scroll;

                    if (dropTarget is not null && insertAdorner is null)
                    {
                        // This adorner should be created the first time we drag into a valid drop zone
                        insertAdorner = new InsertAdorner(dropTarget, gridLayout.MarkerSize);
                        var layer = AdornerLayer.GetAdornerLayer(dropTarget);
                        layer.Add(insertAdorner);
                    }
                    // The offsets come from the GridLayout's latest gap search and are copied on
                    // every pass so the marker follows the pointer.
                    insertAdorner.TopOffset = gridLayout.TopOffset;
                    insertAdorner.LeftOffset = gridLayout.LeftOffset;
                    return;
                }
            }

            // Reached for non-slot data, for no gap, or for a gap the slot can't move to: the drop
            // is refused, the marker is removed and the zone is cleared.
            e.Effects = DragDropEffects.None;
            RemoveInsertAdorner(dropTarget);
            isInActiveInsertZone = false;
        }

        /// <summary>
        /// While a layout is cached the argument is ignored, so it keeps the scope it was first
        /// built with.
        /// </summary>
        private void CreateGridLayoutForDragScope(UIElement dragScope)
        {
            if (gridLayout is null)
            {
                gridLayout = new GridLayout(slotsGrid, dragScope);
            }
        }

        /// <summary>
        /// Does nothing when no insert adorner exists, and in that case the cached gridLayout is
        /// kept.
        /// </summary>
        private void RemoveInsertAdorner(Visual dragScope)
        {
            if (dragScope != null && insertAdorner != null)
            {
                var layer = AdornerLayer.GetAdornerLayer(dragScope);
                layer.Remove(insertAdorner);
                insertAdorner = null;
                gridLayout = null;
            }
        }

        /// <summary>
        /// Highlights the target, then reuses the drag-over logic to set the effect.
        /// </summary>
        private void AddProgramTarget_OnDragEnter(object sender, DragEventArgs e)
        {
            if (isInActiveInsertZone)
            {
                return;
            }
            HighlightDropTarget(sender, true);
            AddProgramTarget_OnDragOver(sender, e);
        }

        private void AddProgramTarget_OnDragLeave(object sender, DragEventArgs e)
        {
            HighlightDropTarget(sender, false);
        }

        /// <summary>
        /// Any ProgramSlotData is offered as a copy; whether it is actually copied is decided on
        /// drop by the command.
        /// </summary>
        private void AddProgramTarget_OnDragOver(object sender, DragEventArgs e)
        {
            if (isInActiveInsertZone)
            {
                HighlightDropTarget(sender, false);
                return;
            }
            if (e.Data.GetDataPresent(typeof(ProgramSlotData)))
            {
                e.Effects = DragDropEffects.Copy;
                e.Handled = true;
                HighlightDropTarget(sender, true);
            }
        }

        private void AddProgramTarget_OnDrop(object sender, DragEventArgs e)
        {
            if (isInActiveInsertZone)
            {
                return;
            }

            // The highlight is cleared before the check, so the target is unmarked whether or not
            // the command runs.
            HighlightDropTarget(sender, false);
            if (e.Data.GetDataPresent(typeof(ProgramSlotData)))
            {
                var data = e.Data.GetData(typeof(ProgramSlotData)) as ProgramSlotData;
                // The command runs only when it reports that it can execute.
                if (data is not null && data.CopyProgramCommand.CanExecute(null))
                {
                    data.CopyProgramCommand.Execute(null);
                }
            }
        }

        /// <summary>
        /// Toggles IsReadyToAcceptDrop on the sender's ProgramSlotData; senders with any other
        /// DataContext are ignored.
        /// </summary>
        private static void HighlightDropTarget(object sender, bool active)
        {
            var data = (sender as FrameworkElement)?.DataContext as ProgramSlotData;
            if (data is not null)
            {
                data.IsReadyToAcceptDrop = active;
            }
        }
    }
}
