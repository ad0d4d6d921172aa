namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// HelpId provider
    /// </summary>
    public interface IHelpIdProvider
    {
        /// <summary>
        /// String iequal to Help Id
        /// </summary>
        string HelpId { get; }
    }
}
