namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// Interface to define view model being a tab panel view model.
    /// </summary>
    public interface ITabPanel
    {
        /// <summary>
        /// Gets the recommended tab label.
        /// </summary>
        string TabLabel { get; }
    }
}
