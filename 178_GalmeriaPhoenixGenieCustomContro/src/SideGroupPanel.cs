/*
 * Lays out a row of items in two groups on either side of a central gap, with two navigation
 * elements, and slides a single item across using a storyboard. Items whose index is below
 * SplitIndex are docked left and the rest right. ArrangeOverride centers the left group in the
 * left half, building it right to left, and centers the right group in the right half. It records
 * each x position with Canvas.SetLeft so the destination helpers can read it back later. Animate
 * builds one storyboard from those recorded positions and sets IsAnimating so arrange passes skip
 * layout. On completion it runs the caller's action, fades in navigation elements whose commands
 * can execute, and re-enables hit testing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Galmeria.Phoenix.CommonUI;
using Point = System.Windows.Point;

namespace Galmeria.Phoenix.GenieCustomControls
{
    public class SideGroupPanel : Panel
    {
        public SideGroupPanel()
        {
        }

        /// <summary>
        /// Duration in milliseconds of every slide animation built by Animate; the default 2000
        /// makes each translation take two seconds.
        /// </summary>
        public int AnimationDuration { get; set; } = 2000;

        /// <summary>
        /// Fade-out length in milliseconds for the navigation element that Animate hides while an
        /// item slides.
        /// </summary>
        private const int OpacityHideDuration = 50;

        /// <summary>
        /// Fade-in length in milliseconds used by AddAnimationToShowElement after an arrange pass
        /// or a finished slide.
        /// </summary>
        private const int OpacityShowDuration = 100;

        /// <summary>
        /// True from Animate's Begin until its Completed handler runs; while true, ArrangeOverride
        /// leaves every child where it is, so layout passes don't override the running
        /// translations.
        /// </summary>
        private bool IsAnimating { get; set; }

        /// <summary>
        /// Width between the two halves; with the default 200 and a panel 1000 wide, each half is
        /// (1000 - 200) / 2 = 400 wide.
        /// </summary>
        public static readonly DependencyProperty CenterGapProperty =
            DependencyProperty.Register("CenterGap", typeof(double), typeof(SideGroupPanel),
                new PropertyMetadata(200.0));

        public double CenterGap
        {
            get => (double)this.GetValue(CenterGapProperty);
            set => this.SetValue(CenterGapProperty, value);
        }

        /// <summary>
        /// Setting a new collection replaces every child of the panel, as ItemsSourceChanged shows.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(UICollection<SideGroupItem>),
                typeof(SideGroupPanel),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsParentArrange,
                    ItemsSourceChanged));

        public UICollection<SideGroupItem> ItemsSource
        {
            get => (UICollection<SideGroupItem>)this.GetValue(ItemsSourceProperty);
            set => this.SetValue(ItemsSourceProperty, value);
        }

        public static readonly DependencyProperty ItemStyleProperty =
            DependencyProperty.Register("ItemStyle", typeof(Style), typeof(SideGroupPanel),
                new PropertyMetadata(ItemStyleChanged));

        public Style ItemStyle
        {
            get => (Style)this.GetValue(ItemStyleProperty);
            set => this.SetValue(ItemStyleProperty, value);
        }

        /// <summary>
        /// Number of leading items docked left; the default -1 is ignored by SplitIndexChanged, so
        /// docks only change then when ItemsSource is set.
        /// </summary>
        public static readonly DependencyProperty SplitIndexProperty =
            DependencyProperty.Register("SplitIndex", typeof(int), typeof(SideGroupPanel),
                new PropertyMetadata(-1, SplitIndexChanged));

        public int SplitIndex
        {
            get => (int)this.GetValue(SplitIndexProperty);
            set => this.SetValue(SplitIndexProperty, value);
        }

        public static readonly DependencyProperty MinimumProperty =
            DependencyProperty.Register("Minimum", typeof(int), typeof(SideGroupPanel), new PropertyMetadata());

        public int Minimum
        {
            get => (int)this.GetValue(MinimumProperty);
            set => this.SetValue(MinimumProperty, value);
        }

        public static readonly DependencyProperty MaximumProperty =
            DependencyProperty.Register("Maximum", typeof(int), typeof(SideGroupPanel), new PropertyMetadata());

        public int Maximum
        {
            get => (int)this.GetValue(MaximumProperty);
            set => this.SetValue(MaximumProperty, value);
        }

        public static readonly DependencyProperty NavigationLeftProperty =
            DependencyProperty.Register("NavigationLeft", typeof(SideGroupItem), typeof(SideGroupPanel),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsParentArrange,
                    NavigationLeftChanged));

        public SideGroupItem NavigationLeft
        {
            get => (SideGroupItem)this.GetValue(NavigationLeftProperty);
            set => this.SetValue(NavigationLeftProperty, value);
        }

        public static readonly DependencyProperty NavigationRightProperty =
            DependencyProperty.Register("NavigationRight", typeof(SideGroupItem), typeof(SideGroupPanel),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsParentArrange,
                    NavigationRightChanged));

        public SideGroupItem NavigationRight
        {
            get => (SideGroupItem)this.GetValue(NavigationRightProperty);
            set => this.SetValue(NavigationRightProperty, value);
        }

        public static readonly DependencyProperty NavigationLeftStyleProperty =
            DependencyProperty.Register("NavigationLeftStyle", typeof(Style), typeof(SideGroupPanel),
                new PropertyMetadata(NavigationLeftStyleChanged));

        public Style NavigationLeftStyle
        {
            get => (Style)this.GetValue(NavigationLeftStyleProperty);
            set => this.SetValue(NavigationLeftStyleProperty, value);
        }

        public static readonly DependencyProperty NavigationRightStyleProperty =
            DependencyProperty.Register("NavigationRightStyle", typeof(Style), typeof(SideGroupPanel),
                new PropertyMetadata(NavigationRightStyleChanged));

        public Style NavigationRightStyle
        {
            get => (Style)this.GetValue(NavigationRightStyleProperty);
            set => this.SetValue(NavigationRightStyleProperty, value);
        }

        /// <summary>
        /// Reassigns docks and lays out again at once by calling ArrangeOverride with the current
        /// render size, rather than waiting for a layout pass. A value of -1 returns early and
        /// leaves the previous docks in place.
        /// </summary>
        private static void SplitIndexChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var dockPanel = (SideGroupPanel)sender;
            var newValue = (int)e.NewValue;

            if (newValue == -1)
            {
                return;
            }

            UpdateItemsDock(dockPanel.ItemsSource, newValue);
            dockPanel.ArrangeOverride(dockPanel.RenderSize);
        }

        /// <summary>
        /// Swaps the right navigation element: the old one leaves Children, and a non-null new one
        /// receives the current NavigationRightStyle and is added to Children once.
        /// </summary>
        private static void NavigationRightChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var dockPanel = (SideGroupPanel)sender;
            var newValue = (SideGroupItem)e.NewValue;
            var oldValue = (SideGroupItem)e.OldValue;

            if (oldValue != null)
            {
                dockPanel.Children.Remove(oldValue);
            }

            if (newValue == null)
            {
                return;
            }

            // The button's ParentPanel is set so Animate can toggle hit testing on it. A null new
            // value only removes the previous button.
            newValue.ParentPanel = dockPanel;
            dockPanel.NavigationRight = newValue;
            dockPanel.NavigationRight.Style = dockPanel.NavigationRightStyle;

            if (dockPanel.Children.Contains(newValue) == false)
            {
                dockPanel.Children.Add(newValue);
            }
        }

        /// <summary>
        /// Mirror of NavigationRightChanged for the left navigation element, using
        /// NavigationLeftStyle instead.
        /// </summary>
        private static void NavigationLeftChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var dockPanel = (SideGroupPanel)sender;
            var newValue = (SideGroupItem)e.NewValue;
            var oldValue = (SideGroupItem)e.OldValue;

            if (oldValue != null)
            {
                dockPanel.Children.Remove(oldValue);
            }

            if (newValue == null)
            {
                return;
            }

            newValue.ParentPanel = dockPanel;
            dockPanel.NavigationLeft = newValue;
            dockPanel.NavigationLeft.Style = dockPanel.NavigationLeftStyle;

            if (dockPanel.Children.Contains(newValue) == false)
            {
                dockPanel.Children.Add(newValue);
            }
        }

        /// <summary>
        /// A null collection returns early without clearing Children, so the previous items stay
        /// shown. Otherwise every item gets ItemStyle and this panel as ParentPanel. The navigation
        /// elements are added back because Clear removed them, and docks are recomputed from
        /// SplitIndex, which at -1 docks every item right.
        /// </summary>
        private static void ItemsSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var dockPanel = (SideGroupPanel)sender;
            var newValue = (UICollection<SideGroupItem>)e.NewValue;

            if (newValue == null)
            {
                return;
            }

            dockPanel.Children.Clear();
            foreach (var item in newValue)
            {
                item.Style = dockPanel.ItemStyle;
                item.ParentPanel = dockPanel;
                dockPanel.Children.Add(item);
            }

            void AddNavigationElement(SideGroupItem navigationItem)
            {
                if (navigationItem != null)
                {
                    dockPanel.Children.Add(navigationItem);
                }
            }

            AddNavigationElement(dockPanel.NavigationLeft);
            AddNavigationElement(dockPanel.NavigationRight);

            UpdateItemsDock(dockPanel.ItemsSource, dockPanel.SplitIndex);
        }

        /// <summary>
        /// Restyles the left navigation element if one is set; otherwise the style is applied
        /// later, when NavigationLeft is assigned.
        /// </summary>
        private static void NavigationLeftStyleChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var panel = (SideGroupPanel)sender;

            if (panel?.NavigationLeft != null)
            {
                var newValue = (Style)e.NewValue;
                panel.NavigationLeft.Style = newValue;
            }
        }

        /// <summary>
        /// Restyles the right navigation element if one is set; otherwise NavigationRightChanged
        /// applies the style on assignment.
        /// </summary>
        private static void NavigationRightStyleChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var panel = (SideGroupPanel)sender;

            if (panel?.NavigationRight != null)
            {
                var newValue = (Style)e.NewValue;
                panel.NavigationRight.Style = newValue;
            }
        }

        /// <summary>
        /// Pushes the new style onto every current item; items from a later ItemsSource get
        /// ItemStyle in ItemsSourceChanged.
        /// </summary>
        private static void ItemStyleChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var panel = (SideGroupPanel)sender;

            if (panel?.ItemsSource != null)
            {
                var value = (Style)e.NewValue;
                foreach (var item in panel.ItemsSource)
                {
                    item.Style = value;
                }
            }
        }

        /// <summary>
        /// Returns the X translation for NavigationRight's slide. With left items, it is the first
        /// left item's recorded left minus the mover's, plus half the first item's width: first at
        /// 100, mover at 200, width 100 gives -50. With no left items it is minus half the width of
        /// the first right item. A non-zero result makes Animate fade out NavigationLeft.
        /// </summary>
        private double GetEndPositionNavigationRight(SideGroupItem sideGroupItemToAnimate,
            List<SideGroupItem> leftItems, List<SideGroupItem> rightItems)
        {
            var existLeftItems = leftItems.Any();
            var upElement = existLeftItems ? leftItems[0] : rightItems[0];
            var upElementPosition = existLeftItems ? Canvas.GetLeft(upElement) : 0;
            var animatedItemPosition = existLeftItems ? Canvas.GetLeft(sideGroupItemToAnimate) : 0;

            var upElementWidth = upElement.ActualWidth / 2;

            var nextElmtPosition = upElementPosition - animatedItemPosition + upElementWidth;

            if (!existLeftItems)
            {
                nextElmtPosition = upElementWidth * -1;
            }

            return nextElmtPosition;
        }

        /// <summary>
        /// Counterpart for NavigationLeft: with right items, it is the last right item's recorded
        /// left minus the mover's, minus half that item's width, so last at 700, mover at 600 and
        /// width 100 give 50. With no right items it is plus half the width of the first left item.
        /// A non-zero result makes Animate fade out NavigationRight.
        /// </summary>
        private double GetEndPositionNavigationLeft(SideGroupItem sideGroupItemToAnimate,
            List<SideGroupItem> leftItems, List<SideGroupItem> rightItems)
        {
            var existRightItems = rightItems.Any();
            var downElement = existRightItems ? rightItems.Last() : leftItems[0];
            var downElementPosition = existRightItems ? Canvas.GetLeft(downElement) : 0;
            var animatedItemPosition = existRightItems ? Canvas.GetLeft(sideGroupItemToAnimate) : 0;

            var downElementWidth = downElement.ActualWidth / 2;

            var nextElmtPosition = downElementPosition - animatedItemPosition - downElementWidth;

            if (!existRightItems)
            {
                nextElmtPosition = downElementWidth;
            }

            return nextElmtPosition;
        }

        /// <summary>
        /// Gives the X translation that moves a right-docked item. If it is the only right item, it
        /// is centered in the right half: width 1000 and gap 200 give a half starting at 600 and
        /// 400 wide, so an item 100 wide at 750 gets 800 - 50 - 750 = 0. Otherwise it lands half
        /// its desired width left of the leftmost other right item: others at 600 and the mover at
        /// 700 with width 100 give -150.
        /// </summary>
        private double GetRightControlDestinationPosition(SideGroupItem sideGroupItemToAnimate,
            IList<SideGroupItem> rightItems)
        {
            var otherRightItems = rightItems.Except(new[] { sideGroupItemToAnimate });

            if (!otherRightItems.Any())
            {
                var rightRect = new Rect(0, 0, Math.Max((ActualWidth - CenterGap) / 2, 0), ActualHeight);
                var realCenterRect = new Rect(rightRect.Width + CenterGap, 0, rightRect.Width, ActualHeight);
                return realCenterRect.Left + realCenterRect.Width / 2 - sideGroupItemToAnimate.ActualWidth / 2 -
                       Canvas.GetLeft(sideGroupItemToAnimate);
            }

            return otherRightItems.Min(Canvas.GetLeft) - sideGroupItemToAnimate.DesiredSize.Width / 2 -
                   Canvas.GetLeft(sideGroupItemToAnimate);
        }

        /// <summary>
        /// Gives the X translation for a left-docked item. If it is alone, it is centered in the
        /// left half: a half 400 wide and an item 100 wide at 150 give 0. Otherwise it moves to
        /// half the width past the other left item with the greatest recorded left: mover at 100
        /// and that item at 200, 100 wide, give 200 + 50 - 100 = 150. Single expects exactly one
        /// item within 0.01 of that maximum.
        /// </summary>
        private double GetLeftControlDestinationPosition(SideGroupItem sideGroupItemToAnimate,
            IList<SideGroupItem> leftItems)
        {
            var otherLeftItems = leftItems.Except(new[] { sideGroupItemToAnimate });

            if (!otherLeftItems.Any())
            {
                var rightRect = new Rect(0, 0, Math.Max((ActualWidth - CenterGap) / 2, 0), ActualHeight);
                return (Canvas.GetLeft(sideGroupItemToAnimate) - rightRect.Width / 2 +
                        sideGroupItemToAnimate.ActualWidth / 2) * -1;
            }

            var leftItemsList = otherLeftItems.ToList();
            SideGroupItem lastLeftItem = leftItemsList.Single(i =>
                Math.Abs(Canvas.GetLeft(i) - leftItemsList.Max(Canvas.GetLeft)) < 0.01);
            var actualPosition = Canvas.GetLeft(sideGroupItemToAnimate);
            var lastLeftItemPosition = Canvas.GetLeft(lastLeftItem);
            return (actualPosition - lastLeftItemPosition - lastLeftItem.ActualWidth / 2) * -1;
        }

        /// <summary>
        /// Gives the element a fresh TranslateTransform, so each slide starts from offset 0, and
        /// returns an ease-in-out animation of its X. FillBehavior.Stop drops the offset when the
        /// storyboard ends, so the element is shown at its arranged position again.
        /// </summary>
        private static DoubleAnimation CreateSlideAnimation(UIElement ctrl, double to, int durationMlSc)
        {
            ctrl.RenderTransform = new TranslateTransform();
            var xAnimation = new DoubleAnimation
            {
                Duration = new Duration(new TimeSpan(0, 0, 0, 0, durationMlSc)),
                To = to,
                EasingFunction = new PowerEase { EasingMode = EasingMode.EaseInOut, Power = 2 },
                FillBehavior = FillBehavior.Stop
            };

            Storyboard.SetTarget(xAnimation, ctrl);
            Storyboard.SetTargetProperty(xAnimation,
                new PropertyPath("(UIElement.RenderTransform).(TranslateTransform.X)"));

            return xAnimation;
        }

        /// <summary>
        /// Commands are refreshed first, so the CanExecute checks in AddAnimationToShowElement see
        /// current state; the returned storyboard fades in only the navigation elements whose
        /// command can execute.
        /// </summary>
        private Storyboard CreateShowCommandsAnimation()
        {
            NavigationLeft?.MoveLeftCommand?.Refresh();
            NavigationRight?.MoveRightCommand?.Refresh();

            var storyboard = new Storyboard();

            AddAnimationToShowElement(storyboard, NavigationLeft, NavigationLeft?.MoveLeftCommand);
            AddAnimationToShowElement(storyboard, NavigationRight, NavigationRight?.MoveRightCommand);

            return storyboard;
        }

        /// <summary>
        /// Adds nothing when the command is null or cannot execute, so an element faded out by
        /// Animate stays transparent.
        /// </summary>
        private void AddAnimationToShowElement(Storyboard storyboard, SideGroupItem item, IUICommand command)
        {
            if (command == null || command.CanExecute(null) == false)
            {
                return;
            }

            var opacityAnimation = this.GetOpacityAnimation(OpacityShowDuration, false);
            Storyboard.SetTarget(opacityAnimation, item);
            storyboard.Children.Add(opacityAnimation);
        }

        /// <summary>
        /// Builds an opacity animation to 0 or 1 with ease-out, and the caller sets the target. No
        /// FillBehavior is set, so WPF's default HoldEnd keeps the final opacity after the
        /// storyboard ends.
        /// </summary>
        private DoubleAnimation GetOpacityAnimation(int animationDuration, bool shouldHide)
        {
            var opacityAnimation = new DoubleAnimation
            {
                To = shouldHide ? 0 : 1,
                Duration = new TimeSpan(0, 0, 0, 0, animationDuration),
                EasingFunction = new PowerEase { EasingMode = EasingMode.EaseOut, Power = 2 }
            };
            Storyboard.SetTargetProperty(opacityAnimation, new PropertyPath(nameof(Opacity)));
            return opacityAnimation;
        }

        /// <summary>
        /// Docks items by position. With 5 items and a split of 2, items 0 and 1 go left and items
        /// 2 to 4 go right. A split of -1 or 0 docks all items right, and a split at or above the
        /// count docks all of them left. Right items come from Except, which drops any item already
        /// in the left list.
        /// </summary>
        private static void UpdateItemsDock(UICollection<SideGroupItem> items, int splitIndex)
        {
            if (items == null)
            {
                return;
            }

            var leftItems = items.Where((x, i) => i < splitIndex).ToList();
            var rightItems = items.Except(leftItems);

            foreach (var item in leftItems)
            {
                item.ItemDock = SideGroup.Left;
            }

            foreach (var item in rightItems)
            {
                item.ItemDock = SideGroup.Right;
            }
        }

        /// <summary>
        /// Slides one item across over AnimationDuration milliseconds. It relies on ItemsSource
        /// being set and on the item having a ParentPanel, which ItemsSourceChanged assigns.
        /// </summary>
        internal void Animate(SideGroupItem sideGroupItemToAnimate, Action incrementAction)
        {
            var durationMlSc = this.AnimationDuration;
            var leftItems = ItemsSource.Where(i => i.ItemDock == SideGroup.Left).ToList();
            var rightItems = ItemsSource.Where(i => i.ItemDock == SideGroup.Right).ToList();
            var storyboard = new Storyboard();

            if (sideGroupItemToAnimate.ItemDock == SideGroup.Left)
            {
                var to = GetLeftControlDestinationPosition(sideGroupItemToAnimate, leftItems);
                storyboard.Children.Add(CreateSlideAnimation(sideGroupItemToAnimate, to, durationMlSc));
            }
            else
            {
                var to = GetRightControlDestinationPosition(sideGroupItemToAnimate, rightItems);
                storyboard.Children.Insert(0, CreateSlideAnimation(sideGroupItemToAnimate, to, durationMlSc));
            }

            // Every other item shifts by half its own width: left when the mover is left-docked,
            // right otherwise. An item 100 wide moves 50.
            var otherItems = this.ItemsSource.Except(new[] { sideGroupItemToAnimate });
            foreach (var ntem in otherItems)
            {
                storyboard.Children.Add(CreateSlideAnimation(ntem,
                    ntem.ActualWidth / 2 * (sideGroupItemToAnimate.ItemDock == SideGroup.Left ? -1 : 1), durationMlSc));
            }

            // Both navigation elements slide, and whenever one gets a non-zero end position the
            // other fades out over OpacityHideDuration.
            if (this.NavigationRight != null)
            {
                var next = GetEndPositionNavigationRight(sideGroupItemToAnimate, leftItems, rightItems);
                storyboard.Children.Add(CreateSlideAnimation(this.NavigationRight, next, durationMlSc));
                if (next != 0 && this.NavigationLeft != null)
                {
                    var hideOpacityAnimation = this.GetOpacityAnimation(OpacityHideDuration, true);
                    Storyboard.SetTarget(hideOpacityAnimation, this.NavigationLeft);
                    storyboard.Children.Add(hideOpacityAnimation);
                }
            }

            if (this.NavigationLeft != null)
            {
                var next = GetEndPositionNavigationLeft(sideGroupItemToAnimate, leftItems, rightItems);
                storyboard.Children.Add(CreateSlideAnimation(this.NavigationLeft, next, durationMlSc));
                if (next != 0 && this.NavigationRight != null)
                {
                    var hideOpacityAnimation = this.GetOpacityAnimation(OpacityHideDuration, true);
                    Storyboard.SetTarget(hideOpacityAnimation, this.NavigationRight);
                    storyboard.Children.Add(hideOpacityAnimation);
                }
            }

            // incrementAction runs before the show animation, so the command refresh inside
            // CreateShowCommandsAnimation reflects the state it changed. Clearing IsAnimating lets
            // later arrange passes place children again.
            storyboard.Completed += (_, __) =>
            {
                incrementAction?.Invoke();
                CreateShowCommandsAnimation().Begin(this);
                sideGroupItemToAnimate.ParentPanel.IsHitTestVisible = true;
                InvalidateVisual();
                this.IsAnimating = false;
            };
            // Hit testing is off on the item's ParentPanel until Completed, so clicks don't reach
            // it during the slide.
            sideGroupItemToAnimate.ParentPanel.IsHitTestVisible = false;
            this.IsAnimating = true;
            storyboard.Begin(this);
        }

        /// <summary>
        /// Lays out directly on every size change, because positions are computed from ActualWidth.
        /// </summary>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);

            ArrangeOverride(sizeInfo.NewSize);
        }


        /// <summary>
        /// Positions come from ActualWidth, ActualHeight and CenterGap rather than finalSize. With
        /// width 1000 and gap 200 the left half is 400 wide. Two left items 100 wide occupy 200, so
        /// leftCenter is 100, and the reversed list places the last left item at 200 and the next
        /// at 100, centering the group within 0 to 400.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            if (this.ItemsSource != null && this.IsAnimating == false)
            {
                var leftRect = new Rect(0, 0, Math.Max((ActualWidth - CenterGap) / 2, 0), ActualHeight);

                // Reversed so that the item nearest the gap, the left item with the highest index,
                // is placed first and the rest step leftwards.
                var leftItems = this.ItemsSource.Where(i => i.ItemDock == SideGroup.Left).Reverse().ToList();

                var existItems = leftItems.Any();
                var leftRectOccuped = existItems ? leftItems.Sum(i => i.DesiredSize.Width) : 0;

                var leftCenter = (leftRect.Width - leftRectOccuped) / 2;

                var first = leftRect.Width - leftCenter -
                            (leftItems.FirstOrDefault()?.DesiredSize.Width ?? 0);

                if (existItems)
                {
                    foreach (var item in leftItems)
                    {
                        // Clearing RenderTransform removes any translation left over from a slide;
                        // Canvas.SetLeft records x for the destination helpers used by Animate.
                        item.RenderTransform = null;
                        item.Arrange(new Rect(first, 0, item.DesiredSize.Width, item.DesiredSize.Height));
                        Canvas.SetLeft(item, first);

                        first -= item.DesiredSize.Width;
                    }
                }

                if (this.NavigationRight != null)
                {
                    this.NavigationRight.RenderTransform = null;
                    // NavigationRight is arranged at the right edge of the left group, 300 in the
                    // example above, while its recorded left is the x reached after the loop.
                    this.NavigationRight.Arrange(new Rect(leftRect.Width - leftCenter, 0,
                        this.NavigationRight.DesiredSize.Width, this.NavigationRight.DesiredSize.Height));
                    Canvas.SetLeft(this.NavigationRight, first);

                    this.NavigationRight.RefreshCommands();
                }

                // The right half starts after the gap at 400 + 200 = 600; one right item 100 wide
                // gives rightCenter 150 and x 750.
                var rightRect = new Rect(leftRect.Width + CenterGap, 0, leftRect.Width, ActualHeight);

                var rightItems = this.ItemsSource.Where(i => i.ItemDock == SideGroup.Right).ToList();

                var rightItemsWidth = rightItems.Sum(i => i.DesiredSize.Width);
                var rightCenter = (rightRect.Width - rightItemsWidth) / 2;
                var last = rightRect.Left + rightCenter;

                var existRightItems = rightItems.Any();
                if (existRightItems)
                {
                    foreach (var item in rightItems)
                    {
                        item.RenderTransform = null;
                        item.Arrange(new Rect(last, 0, item.DesiredSize.Width, item.DesiredSize.Height));
                        Canvas.SetLeft(item, last);

                        last += item.DesiredSize.Width;
                    }
                }

                if (this.NavigationLeft != null)
                {
                    this.NavigationLeft.RenderTransform = null;
                    var width = this.NavigationLeft.DesiredSize.Width;
                    var height = this.NavigationLeft.DesiredSize.Height;
                    // NavigationLeft sits just left of the right group and ends where the first
                    // right item starts.
                    var rightControlPosition = rightRect.Left + rightCenter - width;
                    this.NavigationLeft.Arrange(new Rect(rightControlPosition, 0, width, height));
                    Canvas.SetLeft(this.NavigationLeft, last);

                    this.NavigationLeft.RefreshCommands();
                }

                // Fades in the navigation elements whose commands can execute after each completed
                // layout.
                CreateShowCommandsAnimation().Begin(this);
            }

            // Runs on every pass, including passes whose layout was skipped while animating.
            this.IsHitTestVisible = true;
            return base.ArrangeOverride(finalSize);
        }

        /// <summary>
        /// Each child is measured with an equal share of the available width, and the result sums
        /// the desired widths and keeps the tallest height, clamped to the available size.
        /// Navigation elements are children too and are measured again with the full available
        /// size, which sets the DesiredSize that ArrangeOverride uses.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            var size = new Size();
            var childAvailableSize = new Size(availableSize.Width / this.InternalChildren.Count, availableSize.Height);

            foreach (UIElement child in this.InternalChildren)
            {
                child.Measure(childAvailableSize);
                size.Width += child.DesiredSize.Width;
                size.Height = Math.Max(size.Height, child.DesiredSize.Height);
            }

            if (this.NavigationRight != null)
            {
                this.NavigationRight.Measure(availableSize);
            }

            if (this.NavigationLeft != null)
            {
                this.NavigationLeft.Measure(availableSize);
            }

            return new Size(Math.Min(availableSize.Width, size.Width), Math.Min(availableSize.Height, size.Height));
        }
    }
}
