/*
 * Wires the configuration manager and AppConfiguration into a DryIoc container so that the three
 * configuration interfaces share one AppConfiguration instance.
 */
using Syrora.OneApp.Lib.Configuration.Contracts;
using Syrora.OneApp.Lib.Configuration.Contracts.Configuration;
using DryIoc;
using Mobile.BuildTools.Configuration;

namespace Syrora.OneApp.Lib.Configuration
{
	/// <summary>
	///     Registers components from Syrora.OneApp.Lib.Configuration
	/// </summary>
	public static class ConfigurationComposition
	{
		/// <summary>
		///     Registers components from Syrora.OneApp.Lib.Configuration
		/// </summary>
		/// <param name="registrator">IoC container</param>
		public static void Configure(IRegistrator registrator)
		{
			// Reads the static ConfigurationManager.Current when resolved, so it has to be set
			// before AppConfiguration is first resolved.
			registrator.Register<IConfigurationManager>(
				Made.Of<IConfigurationManager>(() => ConfigurationManager.Current));
			// The singleton reuse means the installation IDs' Lazy values are computed once per
			// container.
			registrator.Register<Configuration.AppConfiguration>(Reuse.Singleton);
			// RegisterMapping reuses the AppConfiguration registration above, so all three
			// interfaces resolve to the same singleton.
			registrator.RegisterMapping<IAppConfiguration, Configuration.AppConfiguration>();
			registrator.RegisterMapping<ILocalFeatureToggles, Configuration.AppConfiguration>();
			registrator.RegisterMapping<IAnalyticsConfiguration, Configuration.AppConfiguration>();
		}
	}
}
