/*
 * Keeps a group of expandable sections inside one shared container within the container's height.
 * Each section's behavior registers itself in a list kept per container and sorted by vertical
 * position. A fit pass expands sections from the top while they fit and collapses the rest. When
 * the container shrinks, a section expands, or a section's element grows, expanded sections are
 * collapsed from the bottom up until the total fits. All behaviors with the same Container read
 * and change that one list, and each registration or removal is followed by a new fit pass.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;

namespace Galmeria.Phoenix.CommonUI;

public class ExpandCollapseOnResizeBehavior : ExpandCollapseOnResizeBehaviorBase
{
    /// <summary>
    /// Keyed by the container so its list lives only as long as the container, and the table itself
    /// does not keep the container alive.
    /// </summary>
    private static readonly ConditionalWeakTable<FrameworkElement, List<ExpandableObject>> ExpandableObjects = new();

    private class ExpandableObject
    {
        public ExpandableObject(ExpandCollapseOnResizeBehavior behavior)
        {
            Behavior = behavior;
        }

        public ExpandCollapseOnResizeBehavior Behavior { get; }

        /// <summary>
        /// The associated element's current ActualHeight, whatever its expanded state; 0 when the
        /// behavior or element is null.
        /// </summary>
        public double ExpandedHeight => Behavior?.AssociatedObject?.ActualHeight ?? 0;

        /// <summary>
        /// Header's ActualHeight, or 0 when no Header is set; this is the height counted for a
        /// collapsed section.
        /// </summary>
        public double CollapsedHeight => Behavior?.Header?.ActualHeight ?? 0;
    }

    protected override void OnLoaded(object sender, RoutedEventArgs eventArgs)
    {
        // Without a container there is no shared list to join.
        if (Container == null)
            return;

        SetupExpandableObject();
    }

    protected override void OnUnloaded(object sender, RoutedEventArgs eventArgs)
    {
        if (Container == null)
            return;

        base.OnUnloaded(sender, eventArgs);

        // Creates an empty list if nothing was ever registered for this container.
        var expandableObjects = ExpandableObjects.GetOrCreateValue(Container);
        // SingleOrDefault yields null if this behavior was never registered, for example when the
        // container had not loaded in time, and throws if it was registered twice.
        var ownExpandableObject = expandableObjects.SingleOrDefault(item => Equals(item.Behavior));
        // List.Remove with a null item returns false and leaves the list unchanged.
        expandableObjects.Remove(ownExpandableObject);

        if (ownExpandableObject?.Behavior.ExpandableData is INotifyPropertyChanged expandableData)
        {
            expandableData.PropertyChanged -= OnExpandableDataPropertyChanged;
        }

        // Re-fits the remaining sections so they can use the space this one freed.
        EnsureAllItemsFit(expandableObjects);
    }

    protected override void SetupExpandableObject()
    {
        var expandableObjects = ExpandableObjects.GetOrCreateValue(Container);

        // Registration waits until the container is loaded, and OnLoaded calls this again later.
        // The Any check prevents a second entry when both a container change and Loaded reach this
        // method.
        if (Container.IsLoaded && !expandableObjects.Any(item => Equals(item.Behavior)))
        {
            if (ExpandableData is INotifyPropertyChanged expandableData)
            {
                expandableData.PropertyChanged += OnExpandableDataPropertyChanged;
            }

            expandableObjects.Add(new ExpandableObject(this));

            // order items by y position
            expandableObjects.Sort((first, second) => first.Behavior.AssociatedObject.TranslatePoint(new Point(), Container).Y.CompareTo(second.Behavior.AssociatedObject.TranslatePoint(new Point(), Container).Y));

            // The list is now sorted top to bottom, which the fit pass (top first) and
            // GetPrioritizedCollapsibleObjects (bottom first) rely on.
            EnsureAllItemsFit(expandableObjects);
        }
    }

    // collapses all items automatically if you expand other items
    private void OnExpandableDataPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // Only changes to IsExpanded can alter the space a section takes.
        if (e.PropertyName == nameof(IExpandable.IsExpanded))
        {
            // ReSharper disable once AccessToModifiedClosure
            if (sender is IExpandable expandableObject)
            {
                if (expandableObject.IsExpanded)
                {
                    var expandedContainerHeight = Container.ActualHeight;

                    // Excludes the section that just expanded, so it keeps its state and only the
                    // others make room.
                    CollapseObjectsIfNeeded(expandedContainerHeight, o =>
                        o.Behavior.ExpandableData != expandableObject);
                }
            }
        }
    }

    // collapses or expands items to ensure all visible items are fitting
    private void EnsureAllItemsFit(IEnumerable<ExpandableObject> objects)
    {
        // Starts from every expandable section at header height and every other section at
        // ActualHeight. Example: container 500, fixed sections totalling 200, A (header 20, full
        // 200), B (header 20, full 150). The sum is 240. A gives 240+180=420<500, so A expands. B
        // gives 420+130=550, so B collapses.
        double containerHeight = Container.ActualHeight;

        // get current height of items
        double currentHeightsSum = objects
            .Sum(item =>
            {
                return item.Behavior.ExpandableData != null && item.Behavior.ExpandableData.IsExpandable
                    ? item.CollapsedHeight
                    : item.ExpandedHeight;
            });

        // After the first section that does not fit, all later ones are collapsed even if smaller,
        // so sections higher up always get space first.
        bool collapseOtherItems = true;

        var collapsableObjects = objects.Where(item => item.Behavior.ExpandableData != null && item.Behavior.ExpandableData.IsExpandable);

        // use initially expanded objects if there any
        if (collapsableObjects.Any(x => x.Behavior.ExpandableData is IAutoExpandable))
        {
            // If any data is IAutoExpandable, only sections marked IsInitiallyExpanded take part,
            // and all others keep their current state.
            collapsableObjects = collapsableObjects
                .Where(x => (x.Behavior.ExpandableData as IAutoExpandable)?.IsInitiallyExpanded == true);
        }

        // expand items starting from top if there is place
        foreach (var item in collapsableObjects)
        {
            // check ob auf diese expandable noch reichen w√ºrde
            if (collapseOtherItems && currentHeightsSum + item.ExpandedHeight - item.CollapsedHeight < containerHeight)
            {
                item.Behavior.ExpandableData.IsExpanded = true;
                currentHeightsSum += item.ExpandedHeight - item.CollapsedHeight;
            }
            else
            {
                item.Behavior.ExpandableData.IsExpanded = false;
                collapseOtherItems = false;
            }
        }
    }

    // run if the container is resized
    protected override void OnContainerSizeChanged(object sender, SizeChangedEventArgs eventArgs)
    {
        // Only shrinking collapses sections; growth does not re-expand them.
        if (eventArgs.NewSize.Height < eventArgs.PreviousSize.Height)
        {
            CollapseObjectsIfNeeded(eventArgs.NewSize.Height);
        }
    }

    private void CollapseObjectsIfNeeded(double containerHeight, Func<ExpandableObject, bool> filter = null)
    {
        var expandableObjects = ExpandableObjects.GetOrCreateValue(Container);

        // Sums heights for the current state. The loop below recomputes the sum after each
        // collapse, because a collapsed section counts at header height at once.
        var expandableHeight = GetCurrentHeightsSum(expandableObjects);

        // if container is too small, then collapse if we can
        if (containerHeight < expandableHeight)
        {
            var collapsableObjects = filter == null ? expandableObjects : expandableObjects.Where(filter);

            // Sections with StaysExpanded, and those rejected by the filter, are never collapsed
            // here.
            var collapsedObjects = GetPrioritizedCollapsibleObjects(collapsableObjects
                .Where(x => !x.Behavior.StaysExpanded));

            foreach (var item in collapsedObjects)
            {
                if (GetCurrentHeightsSum(expandableObjects) > containerHeight)
                {
                    item.Behavior.ExpandableData.IsExpanded = false;
                }
                else
                    break;
            }
        }
    }

    /// <summary>
    /// A section counts at header height only if it is expandable and collapsed; every other
    /// section counts at its element's ActualHeight.
    /// </summary>
    private static double GetCurrentHeightsSum(IEnumerable<ExpandableObject> objects)
    {
        return objects
            .Sum(item =>
            {
                return item.Behavior.ExpandableData is
                {
                    IsExpandable: true, IsExpanded: false
                }
                    ? item.CollapsedHeight
                    : item.ExpandedHeight;
            });
    }

    /// <summary>
    /// Keeps only expandable, expanded sections and returns them in reverse input order. Each index
    /// is the section's position in the top-to-bottom list, so sorting by descending index puts the
    /// lowest section first.
    /// </summary>
    private static List<ExpandableObject> GetPrioritizedCollapsibleObjects(IEnumerable<ExpandableObject> objects)
    {
        var list = new List<ExpandableObject>(objects.Where(o => o.Behavior.ExpandableData is { IsExpandable: true, IsExpanded: true }));

        var objectToIndex = list.Select((o, i) => new
        {
            o, i
        }).ToDictionary(x => x.o, x => x.i);

        int IndexOf(ExpandableObject o)
        {
            return objectToIndex[o];
        }

        // sort by order, bottom items first
        list.Sort((o1, o2) =>
            {
                return IndexOf(o2).CompareTo(IndexOf(o1));
            }
        );

        return list;
    }

    /// <summary>
    /// Reacts when this section's own element grows while it is expanded, collapsing other sections
    /// if the container no longer fits them.
    /// </summary>
    protected override void OnSizeChanged(object sender, SizeChangedEventArgs e)
    {
        if (Container != null)
        {
            if (AssociatedObject.IsLoaded)
            {
                if (e.NewSize.Height > e.PreviousSize.Height)
                {
                    // self is expanded
                    var expandableObjects = ExpandableObjects.GetOrCreateValue(Container);
                    // Null when this behavior is not registered, for example because its container
                    // was not loaded in time.
                    var expandedObject = expandableObjects.FirstOrDefault(c => c.Behavior == this)?.Behavior.ExpandableData;
                    if (expandedObject != null && expandedObject.IsExpanded)
                    {
                        CollapseObjectsIfNeeded(Container.ActualHeight,
                            o => o.Behavior.ExpandableData != expandedObject);
                    }
                }
            }
        }
    }
}
