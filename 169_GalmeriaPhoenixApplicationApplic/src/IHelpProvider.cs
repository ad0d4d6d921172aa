namespace Galmeria.Phoenix.Application.ApplicationCore
{
    /// <summary>
    /// A view or view model that names the help topic shown for it.
    /// </summary>
    public interface IHelpProvider
    {
        /// <summary>
        /// Id of the help topic; null when there is none.
        /// </summary>
        string HelpId { get; }
    }
}
