namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// Lets an item report and change whether it can expand and whether it is expanded.
    /// </summary>
    public interface IExpandable
    {
        /// <summary>
        /// Indicates if the item can be expanded.
        /// </summary>
        bool IsExpandable { get; set; }

        /// <summary>
        /// Indicates that the item is expanded.
        /// </summary>
        bool IsExpanded { get; set; }
    }
}
