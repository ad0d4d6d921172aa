/*
 * Exposes only the installed market, as a read-only string.
 */
namespace Syrora.MpConfig.Core
{
    public interface IPortfolioConfigurationServiceProvider
    {
        string InstalledMarket { get; }
    }
}
