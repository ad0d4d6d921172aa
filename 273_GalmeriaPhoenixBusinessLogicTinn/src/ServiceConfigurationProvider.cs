using System.Configuration;

using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.TinnitusEngine
{
    /// <summary>
    /// Service configuration provider.
    /// </summary>
    [Export(typeof(IServiceConfigurationProvider), IsSingleton = true)]
    public class ServiceConfigurationProvider : IServiceConfigurationProvider
    {
        /// <summary>
        /// Looks up the value for the specified key and returns it.
        /// </summary>
        /// <param name="key">Key to lookup.</param>
        /// <returns></returns>
        public string LookupValue(string key)
        {
            // Returns null when the key is missing from appSettings.
            return ConfigurationManager.AppSettings[key];
        }
    }

}
