using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.Composition;
using System.Collections.Generic;
using System;
using Galmeria.Phoenix.CommonUI.Support.Preferences.FactoryDefaults;

namespace Galmeria.Phoenix.CommonUI.Support.Preferences
{
	/// <summary>
	/// Provides the common preference factoory defaults from the <c>FactoryDefauktPreferences</c> configuration file.
	/// </summary>
	[Export(typeof(IPreferenceFactoryDefaultsProvider), IsSingleton = true)]
	public class PreferenceFactoryDefaultsProvider : IPreferenceFactoryDefaultsProvider
	{
		/// <summary>
		/// This name must match the configuration document under the CommonUI component.
		/// </summary>
		private const string FactoryDefaultConfigurationName = "FactoryDefaultPreferences";

		private readonly Lazy<IFactoryDefaultsConfigurationReader> factoryDefaultsConfigurationReader;

		/// <summary>
		/// Creates an instance of this class.
		/// </summary>
		/// <param name="factoryDefaultsConfigurationReader">
		/// An object that can read factory settings from the configuration management system.
		/// </param>
		[ImportingConstructor]
		public PreferenceFactoryDefaultsProvider(
			Lazy<IFactoryDefaultsConfigurationReader> factoryDefaultsConfigurationReader)
		{
			this.factoryDefaultsConfigurationReader = factoryDefaultsConfigurationReader;
		}

		/// <summary>
		/// Loads the factory default preferences from the common factory settings file.
		/// </summary>
		/// <param name="factoryDefaults">
		/// The dictionary that will receive the factory defaults as key and value pairs. <c>key</c> is the full path of the
		/// preference, while <c>value</c> is the preference value.
		/// </param>
		/// <param name="extraTypes">
		/// The list of types that support deserialization from XML to those types. New supported types will be appended.
		/// </param>
		public void LoadDefaultPreferences(IDictionary<string, object> factoryDefaults, IList<Type> extraTypes)
		{
			// The reader overwrites existing keys in factoryDefaults and may append types to
			// extraTypes.
			factoryDefaultsConfigurationReader.Value.LoadFactoryDefaults(
				FactoryDefaultConfigurationName, factoryDefaults, extraTypes);
		}
	}
}
