/*
 * Supplies service configuration values by looking up each key in the application's appSettings,
 * exported to the configuration library as one shared instance.
 */
namespace Galmeria.Phoenix.Configuration.Composition;

using System.Configuration;
using Syrora.MpConfig.Composition;
using Syrora.MpConfig.Core;

[Export(typeof(IServiceConfigurationProvider), IsSingleton = true)]
public class AppConfigProvider : IServiceConfigurationProvider
{
    public string? LookupValue(string key) => ConfigurationManager.AppSettings[key];
}
