using System.Configuration;

namespace Galmeria.Phoenix
{
    /// <summary>
    /// The settings from the application's configuration file (appSettings).
    /// </summary>
    public sealed class PhoenixApplicationSettings : IPhoenixApplicationSettings
    {
        public string LookupValue(string key)
        {
            return ConfigurationManager.AppSettings[key];
        }
    }
}
