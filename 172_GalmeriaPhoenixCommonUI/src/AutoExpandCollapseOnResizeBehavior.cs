using Microsoft.Xaml.Behaviors;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// Keeps the expandable items that share one container in one list, sorted top to bottom, and
    /// opens or closes them so their summed heights stay below the container's height.
    /// </summary>
    public class AutoExpandCollapseOnResizeBehavior : ExpandCollapseOnResizeBehaviorBase
    {
        // A ConditionalWeakTable can be considered as a hack to add additional fields / properties to types
        // you don't own or cannot add fields to (hence the dependency property). In this case it's used to
        // keep states about our container.
        private static readonly ConditionalWeakTable<FrameworkElement, List<AutoExpandableObject>> ExpandableObjects = new ConditionalWeakTable<FrameworkElement, List<AutoExpandableObject>>();


        protected override void OnLoaded(object sender, RoutedEventArgs eventArgs)
        {
            if (Container == null)
            {
                return;
            }
            SetupExpandableObject();
        }

        protected override void OnUnloaded(object sender, RoutedEventArgs eventArgs)
        {
            if (Container == null)
            {
                return;
            }

            base.OnUnloaded(sender, eventArgs);

            // GetOrCreateValue hands back a new empty list when this container has no entry yet,
            // so the removal and the fit pass below then have nothing to act on.
            List<AutoExpandableObject> expandableObjects = ExpandableObjects.GetOrCreateValue(this.Container);

            AutoExpandableObject myself = expandableObjects.FirstOrDefault(item => this.Equals(item.Behavior));
            if (myself != null)
            {
                expandableObjects.Remove(myself);
                if (myself.Behavior.ExpandableData is INotifyPropertyChanged notifyObject)
                {
                    notifyObject.PropertyChanged -= OnExpandableDataPropertyChanged;
                }
            }

            EnsureAllItemsFit(expandableObjects);
        }

        protected override void SetupExpandableObject()
        {
            List<AutoExpandableObject> expandableObjects =
                     AutoExpandCollapseOnResizeBehavior.ExpandableObjects.GetOrCreateValue(this.Container);

            // Only registers once the container is loaded, because the top-to-bottom sort needs
            // TranslatePoint positions, and the Any check keeps a repeated Loaded from adding this
            // behavior twice.
            bool IsNew = Container.IsLoaded && !expandableObjects.Any(item => this.Equals(item.Behavior));
            // Is this a new object?
            if (IsNew)
            {
                if (this.ExpandableData is INotifyPropertyChanged notifyExpandableObject)
                {
                    notifyExpandableObject.PropertyChanged += OnExpandableDataPropertyChanged;
                }

                expandableObjects.Add(new AutoExpandableObject(this));

                // Sort the list so the things at the top are processed first.
                expandableObjects.Sort((first, second) =>
                {
                    // Order is by Y offset inside the container, so items stacked higher come
                    // first when space is handed out.
                    double firstY = first.Behavior.AssociatedObject.TranslatePoint(new Point(), Container).Y;
                    double secondY = second.Behavior.AssociatedObject.TranslatePoint(new Point(), Container).Y;

                    return firstY.CompareTo(secondY);
                });

                EnsureAllItemsFit(expandableObjects);
            }
        }

        private void OnExpandableDataPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IAutoExpandable.IsInitiallyExpanded))
            {
                if (sender is IAutoExpandable autoExpandable)
                {
                    // Raising IsInitiallyExpanded opens the item; it does nothing to already
                    // expanded items and never closes one.
                    if (autoExpandable.IsInitiallyExpanded && !autoExpandable.IsExpanded)
                    {
                        autoExpandable.IsExpanded = true;
                    }
                }
            }


            if (e.PropertyName == nameof(IExpandable.IsExpanded))
            {
                if (sender is IExpandable expandableObject)
                {
                    if (expandableObject.IsExpanded)
                    {
                        // The item that just opened is left out, so making room only closes the
                        // others.
                        Func<AutoExpandableObject, bool> filter = o => o.Behavior.ExpandableData != expandableObject;
                        CollapseObjectsIfNeeded(Container.ActualHeight, filter);
                    }
                }
            }
        }

        private void EnsureAllItemsFit(List<AutoExpandableObject> objects)
        {
            double containerHeight = Container.ActualHeight;

            // Get the initial sum, assuming all expandable objects are collapsed.
            double sum = objects.Sum(item => item.Behavior.ExpandableData != null && item.Behavior.ExpandableData.IsExpandable
                    ? item.CollapsedHeight
                    : item.ExpandedHeight
                    );

            // This flag is used to make sure only one object is expanded. If we expand an object it will not collapse
            // any other nodes. However if there are still nodes that are expanded but don't fit into the container we
            // need to collapse objects and further border nodes not expanded.
            bool expandNextObject = true;
            foreach (AutoExpandableObject item in objects.Where(item => item.Behavior.ExpandableData != null && item.Behavior.ExpandableData.IsExpandable))
            {
                // && binds tighter than ||, so an item flagged IsInitiallyExpanded always opens,
                // even once the room is used up or an earlier item was closed. Example: container
                // 300, sum 200, item 150 open or 50 closed, gives 300, which is not below 300, so
                // it stays closed.
                if (expandNextObject && (sum + item.ExpandedHeight - item.CollapsedHeight) < containerHeight || item.Behavior.ExpandableData is IAutoExpandable expand && expand.IsInitiallyExpanded)
                {
                    item.Behavior.ExpandableData.IsExpanded = true;
                    sum += item.ExpandedHeight - item.CollapsedHeight;
                }
                else
                {
                    item.Behavior.ExpandableData.IsExpanded = false;
                    // After the first item that does not fit, later items only open through the
                    // IsInitiallyExpanded branch, so a small lower item cannot jump ahead of a
                    // larger one above it.
                    expandNextObject = false;
                }
            }
        }

        protected override void OnContainerSizeChanged(object sender, SizeChangedEventArgs eventArgs)
        {
            if (eventArgs.NewSize.Height < eventArgs.PreviousSize.Height)
            {
                // We can only decrease the layout.
                CollapseObjectsIfNeeded(eventArgs.NewSize.Height);
            }
            else if (eventArgs.NewSize.Height > eventArgs.PreviousSize.Height)
            {
                // "Your only way left is expanding the layout."
                ExpandObjectsIfNeeded(eventArgs.NewSize.Height);
            }
        }

        private void CollapseObjectsIfNeeded(double containerHeight, Func<AutoExpandableObject, bool> filter = null)
        {
            // Get our expandable objects
            List<AutoExpandableObject> expandableObjects = ExpandableObjects.GetOrCreateValue(this.Container);

            // Evaluate all the 'expandable objects'
            double currentHeights = GetCurrentHeightsSum(expandableObjects);
            if (containerHeight < currentHeights)
            {
                IEnumerable<AutoExpandableObject> objects = filter == null ? expandableObjects : expandableObjects.Where(filter);

                // Note: Collapse sub-nodes first!
                List<AutoExpandableObject> sortedObjects = GetPrioritizedObjects(objects);
                // Priority order is reversed so the lowest priority items, and the lowest in the
                // stack among equal ones, close first.
                sortedObjects.Reverse();

                foreach (AutoExpandableObject autoExpandableData in sortedObjects)
                {
                    // The total is taken again on each pass because every close changes it, and
                    // the loop stops as soon as the items fit.
                    if (GetCurrentHeightsSum(expandableObjects) > containerHeight)
                    {
                        autoExpandableData.Behavior.ExpandableData.IsExpanded = false;
                    }
                    else
                    {
                        // We can stop
                        break;
                    }
                }
            }
        }

        private void ExpandObjectsIfNeeded(double containerHeight)
        {
            // Get our expandable objects
            List<AutoExpandableObject> expandableObjects = ExpandableObjects.GetOrCreateValue(this.Container);

            // Filter out the already expanded objects.
            foreach(AutoExpandableObject autoExpandableData in GetPrioritizedObjects(expandableObjects.Where(o => !o.Behavior.ExpandableData.IsExpanded)))
            {
                // In order to expand an object we need the sum of the others and the expanded height of this object.
                double summarizedOthers = GetCurrentHeightsSum(expandableObjects) + (autoExpandableData.ExpandedHeight - autoExpandableData.CollapsedHeight);

                if (summarizedOthers < containerHeight)
                {
                    autoExpandableData.Behavior.ExpandableData.IsExpanded = true;
                }
                else
                {
                    // We can stop
                    break;
                }
            }
        }

        private static double GetCurrentHeightsSum(IEnumerable<AutoExpandableObject> objects)
        {
            return objects.Sum(item => item.Behavior.ExpandableData != null && !item.Behavior.ExpandableData.IsExpanded
                                           ? item.CollapsedHeight
                                           : item.ExpandedHeight);
        }

        private class AutoExpandableObject
        {
            /// <summary>
            /// Kept as the largest height seen, because ActualHeight falls once the item collapses
            /// and the full height would otherwise be lost.
            /// </summary>
            private double expandedHeight;
            private readonly double marginHeight;

            // We assume an expect minimal height for an object of 30 (the nav button has a height of 50, so we expect
            // the one between 30 and 60). Since some nodes might be vanished (like context action filter buttons)
            // we cannot decide by the height, if an object is an expecting one or not.
            private const int ExpectedMinimalHeightForObject = 30;

            public AutoExpandableObject(AutoExpandCollapseOnResizeBehavior behavior)
            {
                this.Behavior = behavior;

                this.expandedHeight = this.CalculateHeight();

                this.marginHeight = Behavior?.AssociatedObject?.Margin.Top + Behavior?.AssociatedObject?.Margin.Bottom ?? 0.0;
            }

            private double CalculateHeight()
            {
                return Behavior?.AssociatedObject?.ActualHeight ?? 0.0;
            }

            public double ExpandedHeight
            {
                get
                {
                    expandedHeight = Math.Max(expandedHeight, CalculateHeight());
                    // Both heights include the margin and are never below 30, so empty or hidden
                    // items still take up space in the sums.
                    return Math.Max(expandedHeight + marginHeight, ExpectedMinimalHeightForObject);
                }
            }

            private double GetCollapsedHeight()
            {
                // Note: It is assumed, that the content of the header is the same size as the content, so to determine
                //       the size of the content when the node is expanded we are using the height of the header.
                //
                // Therefore: We always need to measure the header and use this size instead of the size of the content.
                double collapsedHeight = (Behavior?.Header?.ActualHeight + marginHeight) ?? 0.0;
                return collapsedHeight;
            }


            /// <summary>
            /// An item that cannot expand counts at its full height whatever its state, so changing
            /// it never changes a sum.
            /// </summary>
            public double CollapsedHeight => Behavior?.ExpandableData?.IsExpandable != true ? ExpandedHeight : Math.Max(GetCollapsedHeight(), ExpectedMinimalHeightForObject);

            public AutoExpandCollapseOnResizeBehavior Behavior { get; }
        }

        private static List<AutoExpandableObject> GetPrioritizedObjects(IEnumerable<AutoExpandableObject> objects)
        {
            List<AutoExpandableObject> result = objects.ToList();

            // Sorting the object isn't a good approach since we mess up the original order. Assign the particular priority to the
            // objects since the sorting will preserve the order for the elements with the same priority.
            foreach (AutoExpandableObject item in result)
            {
                if (item.Behavior != null)
                {
                    // Priority is set again on every call, so it reflects the current IsExpandable
                    // values; items that cannot expand get the highest value and come first.
                    item.Behavior.Priority = 0;
                    // ReSharper disable once RedundantCheckBeforeAssignment
                    if (item.Behavior.ExpandableData != null && !item.Behavior.ExpandableData.IsExpandable)
                    {
                        item.Behavior.Priority = int.MaxValue;
                    }
                }
            }

            // The below lines are ways to get the indexed map for an array.
            Dictionary<AutoExpandableObject, int> objectToIndex = result.Select((o, i) => (o, i))
                                                                        .ToDictionary(x => x.o, x => x.i);
            // The index is taken before sorting, so for equal priority the order of the input list
            // is kept; List.Sort alone gives no such promise.
            Func<AutoExpandableObject, int> indexOf = o => objectToIndex[o];

            // Sort the objects by the priority if it's different (otherwise the sorting will mess up order of the elements for the same priority)
            result.Sort((o1, o2) =>
            {
                int p1 = o1.Behavior.Priority;
                int p2 = o2.Behavior.Priority;

                if (p1 != p2)
                {
                    // Descending by priority. Values are only 0 or int.MaxValue, so this
                    // subtraction cannot overflow.
                    return p2 - p1;
                }

                return indexOf(o1).CompareTo(indexOf(o2));
            });

            return result;
        }

        protected override void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (this.Container != null && AssociatedObject.IsLoaded)
            {
                if (e.NewSize.Height < e.PreviousSize.Height)
                {
                    // We can only decrease the layout.
                    List<AutoExpandableObject> expandableObjects = ExpandableObjects.GetOrCreateValue(this.Container);

                    IExpandable expandableData = expandableObjects.FirstOrDefault(c => c.Behavior == this)?.Behavior.ExpandableData;
                    // When this item gets smaller while open, other items are closed if the
                    // container is still too full, but this item is never closed.
                    if (expandableData != null && expandableData.IsExpanded)
                    {
                        Func<AutoExpandableObject, bool> filter = o => o.Behavior.ExpandableData != expandableData;
                        CollapseObjectsIfNeeded(Container.ActualHeight, filter);
                    }
                }
            }
        }
    }
}
