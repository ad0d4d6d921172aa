namespace Galmeria.Phoenix.Application.ApplicationCore
{
    /// <summary>
    /// Blocks or unblocks user interaction with a named view.
    /// </summary>
    public interface IUserInteractionController
    {
        /// <summary>
        /// Blocks the view.
        /// </summary>
        /// <param name="viewName">Name of the view.</param>
        /// <param name="statesToEnter">The states to enter.</param>
        void BlockView(string viewName, string[] statesToEnter);

        /// <summary>
        /// Unblocks the view.
        /// </summary>
        /// <param name="viewName">Name of the view.</param>
        /// <param name="statesToEnter">The states to enter.</param>
        void UnblockView(string viewName, string[] statesToEnter);
    }
}
