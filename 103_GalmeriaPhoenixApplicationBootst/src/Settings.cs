namespace Galmeria.Phoenix.Application.ApplicationCore
{
    using System.Configuration;

    /// <summary>The application's settings read from the program's configuration file.</summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>The PCS update check interval in minutes (the appSettings key of the same name).</summary>
        [ApplicationScopedSetting]
        public string PcsUpdateInterval => (string)this[nameof(PcsUpdateInterval)];
    }
}
