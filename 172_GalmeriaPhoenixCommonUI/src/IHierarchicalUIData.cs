namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// UI data item that holds child items and tracks the selected one.
    /// </summary>
    public interface IHierarchicalUIData : IUIDataItem
    {
        /// <summary>
        /// Child items.
        /// </summary>
        UICollection<UIDataItem> Items { get; }
        /// <summary>
        /// Currently selected child.
        /// </summary>
        UIDataItem SelectedItem { get; set; }

        /// <summary>
        /// Indicates that the control should bring selected item into view
        /// </summary>
        bool BringIntoView { get; set; }

        /// <summary>
        /// Flag that forces disabling Enabled state of UI Control with UI Data as binding source
        /// This is to avoid redundant event firing
        /// </summary>
        bool IsEnabled { get; set; }

        /// <summary>
        /// Flag that forces disabling Visibility of UI Control with UI Data as binding source
        /// This is to avoid redundant event firing
        /// </summary>
        bool IsAvailable { get; set; }
    }
}
