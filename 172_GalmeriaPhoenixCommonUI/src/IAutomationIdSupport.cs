namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// Automation IDs provider
    /// </summary>
    public interface IAutomationIdSupport
    {
        /// <summary>
        /// String iequal to Automation Id (applied to controls that are related to the attribute container)
        /// </summary>
        string AutomationId { get; }
    }
}
