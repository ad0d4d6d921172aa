namespace Syrora.MpConfig
{
    /// <summary>
    /// Provides options for configuring the IQueryMaturityToggles implementation
    /// </summary>
    public interface IMaturityTogglesConfigurationProvider
    {
        /// <summary>
        /// When false, maturity toggle queries are disabled.
        /// </summary>
        bool MaturityTogglesEnabled { get; }
    }
}
