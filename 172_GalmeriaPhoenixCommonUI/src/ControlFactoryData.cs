namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// Represents a model for a dynamically created control
    /// </summary>
    public class ControlFactoryData : UIDataItem
    {
        /// <summary>
        /// Gets or sets the view name
        /// </summary>
        public string ViewName
        {
            // Name of the view to build for this item.
            get => GetBackingValue<string>();
            set => SetBackingValue(value);
        }
    }
}
