/*
 * Abstract base for behaviors on a FrameworkElement that takes care of the event wiring for the
 * derived class. It subscribes weakly to the element's Loaded, Unloaded and SizeChanged events and
 * directly to the Container's SizeChanged once Container is set. It also exposes the container,
 * header, expandable data, StaysExpanded and Priority as dependency properties. In design mode no
 * events are wired.
 */
using System.Windows;
using Microsoft.Xaml.Behaviors;

namespace Galmeria.Phoenix.CommonUI;

public abstract class ExpandCollapseOnResizeBehaviorBase : Behavior<FrameworkElement>
{
    protected ExpandCollapseOnResizeBehaviorBase()
    {
    }

    /// <summary>
    /// Every change of this value runs OnContainerChanged, which subscribes to the new container
    /// and tries to register the section.
    /// </summary>
    protected static readonly DependencyProperty ContainerProperty =
        DependencyProperty.Register(nameof(Container), typeof(FrameworkElement), typeof(ExpandCollapseOnResizeBehaviorBase),
            new PropertyMetadata(null, OnContainerChanged));

    public static readonly DependencyProperty HeaderProperty =
        DependencyProperty.Register(nameof(Header), typeof(FrameworkElement), typeof(ExpandCollapseOnResizeBehaviorBase),
            new PropertyMetadata(null));

    public static readonly DependencyProperty ExpandableDataProperty =
        DependencyProperty.Register(nameof(ExpandableData), typeof(IExpandable),
            typeof(ExpandCollapseOnResizeBehaviorBase), new PropertyMetadata(null));

    public static readonly DependencyProperty StaysExpandedProperty =
        DependencyProperty.Register("StaysExpanded", typeof(bool), typeof(ExpandCollapseOnResizeBehaviorBase),
            new PropertyMetadata(false));

    public static readonly DependencyProperty PriorityProperty =
        DependencyProperty.Register("Priority", typeof(int), typeof(ExpandCollapseOnResizeBehaviorBase),
            new PropertyMetadata(0));

    protected abstract void SetupExpandableObject();
    protected abstract void OnContainerSizeChanged(object sender, SizeChangedEventArgs eventArgs);
    protected abstract void OnLoaded(object sender, RoutedEventArgs eventArgs);
    protected abstract void OnSizeChanged(object sender, SizeChangedEventArgs e);
    
    public FrameworkElement Container
    {
        get => (FrameworkElement)GetValue(ContainerProperty);
        set => SetValue(ContainerProperty, value);
    }

    private static void OnContainerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        ((ExpandCollapseOnResizeBehaviorBase)d).AddContainerWithExpandables();
    }

    private void AddContainerWithExpandables()
    {
        // Skipped in the designer and when the container is cleared to null.
        if (DesignerPropertiesHelper.IsInDesignMode || Container == null) { return; }

        // The handler is only detached in OnUnloaded, and only from the Container set at that
        // moment.
        Container.SizeChanged += OnContainerSizeChanged;

        // May do nothing if the container is not loaded yet; the derived OnLoaded calls it again.
        SetupExpandableObject();
    }

    public FrameworkElement Header
    {
        get => (FrameworkElement)GetValue(HeaderProperty);
        set => SetValue(HeaderProperty, value);
    }

    public IExpandable ExpandableData
    {
        get => (IExpandable)GetValue(ExpandableDataProperty);
        set => SetValue(ExpandableDataProperty, value);
    }

    public bool StaysExpanded
    {
        get => (bool)GetValue(StaysExpandedProperty);
        set => SetValue(StaysExpandedProperty, value);
    }

    public int Priority
    {
        get => (int)GetValue(PriorityProperty);
        set => SetValue(PriorityProperty, value);
    }

    /// <summary>
    /// Handlers go through WeakEventManager so the element's events do not hold the behavior
    /// strongly.
    /// </summary>
    protected override void OnAttached()
    {
        base.OnAttached();
        if (DesignerPropertiesHelper.IsInDesignMode){ return;}

        WeakEventManager<FrameworkElement, RoutedEventArgs>.AddHandler(AssociatedObject, nameof(FrameworkElement.Loaded),
            OnLoaded);

        WeakEventManager<FrameworkElement, RoutedEventArgs>.AddHandler(AssociatedObject, nameof(FrameworkElement.Unloaded),
            OnUnloaded);
        
        WeakEventManager<FrameworkElement, SizeChangedEventArgs>.AddHandler(AssociatedObject,
            nameof(FrameworkElement.SizeChanged), OnSizeChanged);
    }
    
    /// <summary>
    /// Derived OnUnloaded calls this before it removes its entry from the shared list.
    /// </summary>
    protected virtual void OnUnloaded(object sender, RoutedEventArgs eventArgs)
    {
        if (Container != null)
        {
            Container.SizeChanged -= OnContainerSizeChanged;
        }
    }
}
