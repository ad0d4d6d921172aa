/*
 * A WPF control for one item docked on the left or right of a split inside a parent
 * SideGroupPanel. Its three commands move that split. Moving left takes the first right-docked
 * item in the panel's ItemsSource, docks it left and passes an increment of SplitIndex to the
 * panel's Animate. Moving right does the reverse with the last left-docked item and a decrement.
 * Minimum and Maximum on the panel bound SplitIndex in both directions.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieCustomControls
{
    public class SideGroupItem : Control
    {
        public static readonly DependencyProperty ItemDockProperty =
            DependencyProperty.Register(
                "ItemDock",
                typeof(SideGroup),
                typeof(SideGroupItem),
                new FrameworkPropertyMetadata(default(SideGroup))
            );

        public static readonly DependencyProperty ContentProperty = DependencyProperty.Register(
            "Content",
            typeof(UIDataItem),
            typeof(SideGroupItem)
        );

        public static readonly DependencyProperty MoveCommandProperty = DependencyProperty.Register(
            "MoveCommand",
            typeof(IUICommand),
            typeof(SideGroupItem)
        );

        public static readonly DependencyProperty MoveLeftCommandProperty = DependencyProperty.Register(
            "MoveLeftCommand",
            typeof(IUICommand),
            typeof(SideGroupItem)
        );

        public static readonly DependencyProperty MoveRightCommandProperty = DependencyProperty.Register(
            "MoveRightCommand",
            typeof(IUICommand),
            typeof(SideGroupItem)
        );

        /// <summary>
        /// Set within the assembly. The move methods do nothing while it is null, but CanMoveLeft
        /// and CanMoveRight read it directly, so it must be assigned before those are queried.
        /// </summary>
        public SideGroupPanel ParentPanel { get; internal set; }

        public SideGroupItem()
        {
            // Toggles the item's side. A left-docked item runs MoveRight, and any other runs
            // MoveLeft. Its can-execute always returns true, so only the bound checks inside the
            // move methods stop a move past Minimum or Maximum.
            MoveCommand = new UICommand(
                () =>
                {
                    if (ItemDock == SideGroup.Left)
                        MoveRight();
                    else
                        MoveLeft();
                },
                () => true
            );

            MoveLeftCommand = new UICommand(MoveLeft, CanMoveLeft);

            MoveRightCommand = new UICommand(MoveRight, CanMoveRight);
        }

        public SideGroup ItemDock
        {
            get { return (SideGroup)GetValue(ItemDockProperty); }
            set { SetValue(ItemDockProperty, value); }
        }

        public UIDataItem Content
        {
            get { return (UIDataItem)GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }

        public IUICommand MoveCommand
        {
            get { return (IUICommand)GetValue(MoveCommandProperty); }
            set { SetValue(MoveCommandProperty, value); }
        }

        public IUICommand MoveLeftCommand
        {
            get { return (IUICommand)GetValue(MoveLeftCommandProperty); }
            set { SetValue(MoveLeftCommandProperty, value); }
        }

        public IUICommand MoveRightCommand
        {
            get { return (IUICommand)GetValue(MoveRightCommandProperty); }
            set { SetValue(MoveRightCommandProperty, value); }
        }

        /// <summary>
        /// Calls Refresh on all three commands. Each command must already be non-null.
        /// </summary>
        public void RefreshCommands()
        {
            MoveCommand.Refresh();
            MoveLeftCommand.Refresh();
            MoveRightCommand.Refresh();
        }

        private void MoveLeft()
        {
            // If ParentPanel is null, the null-conditional chain skips FirstOrDefault too, so
            // rightItem is null and nothing moves.
            var rightItem = ParentPanel?.ItemsSource
                .FirstOrDefault(item => item.ItemDock == SideGroup.Right);

            if (rightItem != null && ParentPanel.SplitIndex < ParentPanel.Maximum)
            {
                // The item is re-docked here, and the SplitIndex increment is handed to Animate as
                // a callback. With SplitIndex 3 and Maximum 5, the guard passes and the callback
                // raises it to 4.
                rightItem.ItemDock = SideGroup.Left;
                ParentPanel?.Animate(rightItem, () => ParentPanel.SplitIndex++);
            }
        }

        private void MoveRight()
        {
            // Mirrors MoveLeft. It takes the last left-docked item and lowers SplitIndex, bounded
            // by Minimum.
            var leftItem = ParentPanel
                ?.ItemsSource
                .LastOrDefault(item => item.ItemDock == SideGroup.Left);

            if (leftItem != null && ParentPanel.SplitIndex > ParentPanel.Minimum)
            {
                leftItem.ItemDock = SideGroup.Right;
                ParentPanel?.Animate(leftItem, () => ParentPanel.SplitIndex--);
            }
        }

        private bool CanMoveLeft()
        {
            // Uses the same bound as MoveLeft's guard, so the command's enabled state agrees with
            // whether MoveLeft would act.
            return ParentPanel.SplitIndex < ParentPanel.Maximum;
        }

        private bool CanMoveRight()
        {
            return ParentPanel.SplitIndex > ParentPanel.Minimum;
        }
    }
}
