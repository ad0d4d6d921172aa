using System.Collections;
using System.ComponentModel;
using System.Linq;
using System.Windows;
// No part holds this namespace: using Galmeria.Phoenix.CommonUI.Controls.CustomFrame;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// A view which contains a tool (possibly startup) which should be handled differently upon 
    /// selection to control size.
    /// </summary>
    public class PhoenixTool : PhoenixViewBase
    {
        /// <summary>
        /// Identifies the <see cref="TopContent"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty TopContentProperty =
            DependencyProperty.Register(
                nameof(TopContent),
                typeof(object),
                typeof(PhoenixTool),
                new FrameworkPropertyMetadata(
                    null,
                    OnTopContentChanged));
        /// <summary>
        /// Identifies the <see cref="TopContentTemplate"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty TopContentTemplateProperty = DependencyProperty.Register(
            nameof(TopContentTemplate),
            typeof(DataTemplate),
            typeof(PhoenixTool));
        /// <summary>
        /// Identifies the <see cref="IsAvailable"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsAvailableProperty = DependencyProperty.Register(
                nameof(IsAvailable),
                typeof(bool),
                typeof(PhoenixTool),
                new PropertyMetadata(true));
        /// <summary>
        /// Identifies the <see cref="BottomContentHeight"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty BottomContentHeightProperty = DependencyProperty.Register(
            nameof(BottomContentHeight),
            typeof(double),
            typeof(PhoenixTool),
            new PropertyMetadata(0.0));
        /// <summary>
        /// Identifies the <see cref="TopContentMinHeight"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty TopContentMinHeightProperty = DependencyProperty.Register(
            nameof(TopContentMinHeight),
            typeof(double),
            typeof(PhoenixTool),
            new PropertyMetadata(0.0));
        /// <summary>
        /// Identifies the <see cref="ConstrainHeightToFit"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ConstrainHeightToFitProperty = DependencyProperty.Register(
            nameof(ConstrainHeightToFit),
            typeof(bool),
            typeof(PhoenixTool),
            new PropertyMetadata(false));
        /// <summary>
        /// Identifies the <see cref="TopBottomSpacing"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty TopBottomSpacingProperty = DependencyProperty.Register(
            nameof(TopBottomSpacing),
            typeof(GridLength),
            typeof(PhoenixTool),
            new PropertyMetadata(new GridLength(0.0)));
        /// <summary>
        /// Gets or sets the <see cref="TopContent"/>.
        /// </summary>
        [Bindable(true)]
        public object TopContent
        {
            get { return GetValue(TopContentProperty); }
            set { SetValue(TopContentProperty, value); }
        }
        /// <summary>
        /// The static callback forwards to the virtual instance method so subclasses can override
        /// the change handling. The cast holds because the property is registered only on
        /// PhoenixTool.
        /// </summary>
        private static void OnTopContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((PhoenixTool)d).OnTopContentChanged(e.OldValue, e.NewValue);
        }
        /// <summary>
        /// Called when the value of the <see cref="TopContent"/> property changes.
        /// </summary>
        /// <param name="oldTopContent">The value of the <see cref="TopContent"/> property before the change.</param>
        /// <param name="newTopContent">The value of the <see cref="TopContent"/> property after the change.</param>
        protected virtual void OnTopContentChanged(object oldTopContent, object newTopContent)
        {
            // Detach the old top content before attaching the new one, so that it leaves this
            // tool's logical tree and stops inheriting its resources and DataContext. WPF ignores
            // a null child here, so the first assignment and clearing the property both work.
            RemoveLogicalChild(oldTopContent);
            // Attaching the new top content makes it a logical child, so it inherits resources and
            // DataContext from this tool. This matches the enumeration in LogicalChildren.
            AddLogicalChild(newTopContent);
        }
        /// <summary>
        /// Gets or sets the <see cref="TopContentTemplate"/>.
        /// </summary>
        [Bindable(true)]
        public DataTemplate TopContentTemplate
        {
            get { return (DataTemplate)GetValue(TopContentTemplateProperty); }
            set { SetValue(TopContentTemplateProperty, value); }
        }
        /// <summary>
        /// Gets or sets whether or not the tool is available. Typically used by file opened tools
        /// after a fail-to-open event.
        /// </summary>
        [Bindable(true)]
        public bool IsAvailable
        {
            get { return (bool)GetValue(IsAvailableProperty); }
            set { SetValue(IsAvailableProperty, value); }
        }
        /// <summary>
        /// Gets or sets the state which defines the height of an active edit area.
        /// </summary>
        public double BottomContentHeight
        {
            get { return (double)GetValue(BottomContentHeightProperty); }
            set { SetValue(BottomContentHeightProperty, value); }
        }

        /// <summary>
        ///   Gets or sets the height of the portion of the view containing workflow steps.
        /// </summary>
        public double TopContentMinHeight
        {
            get { return (double)GetValue(TopContentMinHeightProperty); }
            set { SetValue(TopContentMinHeightProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether or not the top content should be preferred in constraining size. 
        /// Typically used for the Startup dialog.
        /// </summary>
        public bool ConstrainHeightToFit
        {
            get { return (bool)GetValue(ConstrainHeightToFitProperty); }
            set { SetValue(ConstrainHeightToFitProperty, value); }
        }
        /// <summary>
        /// Gets or sets the spacing between the top and bottom content.
        /// </summary>
        public GridLength TopBottomSpacing
        {
            get { return (GridLength)GetValue(TopBottomSpacingProperty); }
            set { SetValue(TopBottomSpacingProperty, value); }
        }
        /// <summary>
        /// Gets or sets whether this Tool is the one on which the user is actively focused. When
        /// tool sensor logging is enabled, the activation of this view is logged after the base
        /// value has been updated.
        /// </summary>
        public override bool IsActive
        {
            get
            {
                return base.IsActive;
            }

            set
            {
                // Should we log the sensor activation for this view?
                if (LoggingExtensions.PerformanceAreasLogging?.IsChangingToolSensorEnabled() != true)
                {
                    // Without tool sensor logging, the setter only passes the value through to the
                    // base.
                    base.IsActive = value;
                    return;
                }

                // Capture the old state before assigning. The transition check below can only
                // compare before and after if it is read first.
                bool wasActive = base.IsActive;

                // Now update base IsActive (which will trigger appropriate callbacks)
                base.IsActive = value;

                // Has the view just become active?
                if (!wasActive && IsActive)
                {
                    // Only a false-to-true transition is logged. Setting true again while already
                    // active does not log. Neither does a change the base setter declines, because
                    // IsActive is re-read after the assignment.
                    LoggingExtensions.PerformanceAreasLogging?.OnToolActivated();
                }
            }
        }

        /// <summary>
        /// Gets the <see cref="LogicalChildren"/>.
        /// </summary>
        protected override IEnumerator LogicalChildren
        {
            get
            {
                // Should we return no logical children?
                if (LogicalChildrenHidden)
                {
                    // When logical children are hidden, an empty enumerator is returned even if
                    // TopContent or Content is set.
                    return Enumerable.Empty<object>().GetEnumerator();
                }

                if (TopContent == null)
                {
                    // With no top content there is nothing extra to report, so the base
                    // enumeration is used unchanged.
                    return base.LogicalChildren;
                }

                // Top content always comes first, then Content. Content is left out when it is
                // null so the enumerator never yields a null child.
                return (Content != null ? new[] { TopContent, Content } : new[] { TopContent }).GetEnumerator();
            }
        }
    }
}
