using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.Composition;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace Galmeria.Phoenix.CommonUI.Support.Preferences.FactoryDefaults
{
	/// <summary>
	/// Reads factory defaults from a configuration file.
	/// </summary>
	[Export(typeof(IFactoryDefaultsConfigurationReader), IsSingleton = true)]
	public class FactoryDefaultsConfigurationReader : IFactoryDefaultsConfigurationReader, ILoggable
	{
		private readonly Lazy<Configuration.ComponentConfiguration.IQueryComponentConfiguration> componentConfiguration;

		#region Logging
		public ILogging Logging { get { return logging?.Value; } }

		private readonly Lazy<ILogging<FactoryDefaultsConfigurationReader>> logging;
		#endregion

		/// <summary>
		/// Creates an instance of this class.
		/// </summary>
		/// <param name="componentConfiguration">Component to read configuration.</param>
		[ImportingConstructor]
		public FactoryDefaultsConfigurationReader(
			Lazy<Configuration.ComponentConfiguration.IQueryComponentConfiguration> componentConfiguration,
			[Instance(IsOptional = true)]
			Lazy<ILogging<FactoryDefaultsConfigurationReader>> logging = null)
		{
			this.logging = logging;
			this.componentConfiguration = componentConfiguration;
		}

		/// <summary>
		/// Loads the factory defaults from the given configuration file to the given dictionary.
		/// </summary>
		/// <param name="configurationFileName">The name of the configuration file.</param>
		/// <param name="factoryDefaults">The dictionary to receive factory defaults.</param>
		/// <param name="extraTypes">The list of types that support deserialization from XML to those types. New supported types will be appended.</param>
		public void LoadFactoryDefaults(string configurationFileName, IDictionary<string, object> factoryDefaults, IList<Type> extraTypes)
		{
			// A missing name or a null target dictionary is a silent no-op.
			if (string.IsNullOrEmpty(configurationFileName) || factoryDefaults == null)
			{
				return;
			}

			try
			{
				// The whole read is wrapped in the outer catch, so a missing document or a read
				// failure only logs a warning and never throws to the caller.
				var preferenceLayout = this.componentConfiguration.Value.GetConfigurationDocument("CommonUI", configurationFileName);

				if (preferenceLayout == null)
				{
					return;
				}

				var dictionary = new SerializableDictionary<string, object>();
				using (var reader = preferenceLayout.CreateReader())
				{
					try
					{
						// A parse error is logged but does not abort. Entries read before the
						// error are still copied below.
						dictionary.ReadXml(reader, extraTypes.ToArray());
					}
					catch (XmlException exc)
					{
						this.Log().Error("Parsing of " + configurationFileName + " failed.", exc);
					}
				}

				foreach (var item in dictionary)
				{
					// Configuration values overwrite any keys that were already in the dictionary.
					factoryDefaults[item.Key] = item.Value;
				}
			}
			catch (Exception exc)
			{
				this.Log().Warn($"Failed to read {configurationFileName}. The configuration file {configurationFileName} probably does not exist.", exc);
			}
		}
	}
}
