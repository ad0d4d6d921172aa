/*
 * Declares an asynchronous source for the configuration object that the analytics library is set
 * up with.
 */
using System.Threading.Tasks;
using Galmeria.DataDriven.Analytics.Config;

namespace Syrora.OneApp.Lib.LogPoints.Configuration;

internal interface IAnalyticsConfigurationProvider
{
    Task<AnalyticsConfiguration> CreateConfiguration();
}
