namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// This class represents a collection of <see cref="UIDataItem"/> with support for <see cref="IsHighlighted" />.
    /// </summary>
    public class ExtendedHierarchicalUIData : HierarchicalUIData
    {
        /// <summary>
        /// The alternative sub items.
        /// </summary>
        private readonly UICollection<UIDataItem> alternativeSubItems = new UICollection<UIDataItem>();

        /// <summary>
        /// Initializes a new instance of the <see cref="ExtendedHierarchicalUIData"/> class.
        /// </summary>
        public ExtendedHierarchicalUIData()
        {
        }

        /// <summary>
        /// Gets the alternative sub items.
        /// </summary>
        public UICollection<UIDataItem> AlternativeItems
        {
            get
            {
                // The same instance is always returned, so bindings observe its changes and not a
                // new list.
                return this.alternativeSubItems;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the item collection action should be highlighted or not.
        /// </summary>
        public bool IsHighlighted
        {
            // Highlighting is meant for the collection's action in the UI.
            get => GetBackingValue<bool>();
            set => SetBackingValue(value);
        }
    }
}
