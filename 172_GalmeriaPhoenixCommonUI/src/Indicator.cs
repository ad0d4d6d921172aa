using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// An indicator of a connection, service, pipeline, etc, with more nuance than a simple on/off
    /// </summary>
    /// <remarks>
    /// Like a check-box, this element determines the visual state manager to show
    /// however this doesn't require the visual state to be manually updated
    /// instead an actual state is shown based off of a string you provide, with
    /// <see cref="AutomationPeer"/> helping display the accurate information for
    /// accessibility.
    /// </remarks>
    /// <example>
    /// <code>
    /// &lt;c:Indicator Status="Connected"/&gt;
    /// </code>
    /// Or:
    /// <code>
    /// &lt;c:Indicator Status="{Binding Status}"/&gt;
    /// </code>
    /// </example>
    public class Indicator : Control
    {
        /// <summary>
        /// Gets or Sets the status
        /// </summary>
        public string? Status
        {
            get => (string?)GetValue(StatusProperty);
            set => SetValue(StatusProperty, value);
        }

        /// <summary>
        /// Updates the indicator based on a new value
        /// </summary>
        private static void OnStatusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Update the Visual State Manager
            if (e.NewValue is string state && !string.IsNullOrEmpty(state))
            {
                // A null or empty status leaves the current visual state in place. The result of
                // GoToState is not checked, so a name with no matching state in the template
                // changes nothing.
                VisualStateManager.GoToState((Indicator)d, state, true);
            }
        }

        /// <inheritdoc />
        public override void OnApplyTemplate()
        {
            // Before the template is applied there are no visual states to move to, so the current
            // Status is applied again here without transitions. This also covers the default
            // "Undefined", for which the change callback never runs.
            base.OnApplyTemplate();

            // Apply the style from the current state, if set
            if (!string.IsNullOrEmpty(Status)) VisualStateManager.GoToState(this, Status, false);
        }

        /// <inheritdoc />
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new FrameworkElementAutomationPeer(this);
        }

        /// <summary>
        /// Backing <see cref="DependencyProperty"/> for <see cref="Status" />
        /// </summary>
        public static readonly DependencyProperty StatusProperty =
            DependencyProperty.Register(nameof(Status), typeof(string), typeof(Indicator),
                new FrameworkPropertyMetadata("Undefined", OnStatusChanged));
    }
}
