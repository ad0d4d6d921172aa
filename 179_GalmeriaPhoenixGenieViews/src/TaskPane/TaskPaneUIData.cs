namespace Galmeria.Phoenix.GenieViews.TaskPane
{
    using System.Diagnostics.CodeAnalysis;
    using Galmeria.Phoenix.CommonUI;

    /// <summary>
    /// Presents one item inside a menu.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:File may only contain a single type", Justification = "Reviewed.")]
    [SuppressMessage("Sonar", "S4035:Classes implementing \"IEquatable<T>\" should be sealed", Justification = "Reviewed")]
    public class TaskPaneUIData : HierarchicalUIData, IAutoExpandable
    {
        /// <summary>
        /// Gets a value indicating whether this is initially expanded.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this is initially expanded; otherwise, <c>false</c>.
        /// </value>
        public bool IsInitiallyExpanded
        {
            // Raises change notification through the backing store, so bindings update when the
            // value changes.
            get => GetBackingValue<bool>();
            set => SetBackingValue(value);
        }
    }
}
