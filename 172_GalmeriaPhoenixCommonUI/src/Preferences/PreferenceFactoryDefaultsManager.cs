/*
 * Gives factory default values for preference paths. On first use it asks each default provider to
 * fill one shared dictionary. The providers run in the order given by the sorting service under
 * the key "PreferenceProviders", sorted by the provider's type name. Lookups then read that
 * dictionary, and a type is returned when no entry exists.
 */
using System;
using System.Collections.Generic;

using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI.Preferences

{
	[Export(typeof(IPreferenceFactoryDefaultsManager), IsSingleton = true)]
	public class PreferenceFactoryDefaultsManager : IPreferenceFactoryDefaultsManager
	{
		private readonly Lazy<IPreferenceFactoryDefaultsProvider>[] providers;
		private readonly Lazy<ISortingService> sortingService;
		private readonly IDictionary<string, object> factoryDefaultsCache = new SerializableDictionary<string, object>();
		private readonly List<Type> extraTypes = new List<Type>();

		[ImportingConstructor]
		public PreferenceFactoryDefaultsManager(Lazy<IPreferenceFactoryDefaultsProvider>[] providers, Lazy<ISortingService> sortingService)
		{
			this.providers = providers;
			this.sortingService = sortingService;
		} 

		public T GetDefaultValue<T>(PreferencePath path)
		{
			// An empty cache means not loaded. If the providers add nothing, loading runs again on
			// every call.
			if (this.factoryDefaultsCache.Count == 0)
			{
				this.LoadDefaultPreferences();
			}

			object value;
			// When the exact path is missing and Instance is set, it retries the same path without
			// Instance. For example, a default stored for a category, context and element serves
			// every instance of it.
			if (this.factoryDefaultsCache.TryGetValue(path.FullPath, out value) ||
			    !string.IsNullOrWhiteSpace(path.Instance) && this.factoryDefaultsCache.TryGetValue(
				    new PreferencePath
				    {
					    Category = path.Category,
					    Context = path.Context,
					    Element = path.Element
				    }.FullPath, out value))
			{
				return (T)value;
			}

			// A missing default is null for reference types and a new default instance for value
			// types.
			return !typeof(T).IsValueType ? default(T) : Activator.CreateInstance<T>();
		}

		/// <summary>
		/// Unlike the generic overload, this one has no fallback without Instance. It turns stored
		/// ints into the enum value and converts other values with the invariant culture.
		/// </summary>
		public object GetDefaultValue(PreferencePath path, Type type)
		{
			if (this.factoryDefaultsCache.Count == 0)
			{
				this.LoadDefaultPreferences();
			}
			object value;
			if (this.factoryDefaultsCache.TryGetValue(path.FullPath, out value))
			{
				if (type.IsEnum && value is int)
				{
					return Enum.ToObject(type, value);
				}
				return Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
			}

			if (!type.IsValueType)
			{
				return Convert.ChangeType(null, type, System.Globalization.CultureInfo.InvariantCulture);
			}
			return Activator.CreateInstance(type);
		}

		/// <summary>
		/// Registered types reach the providers only when loading, so they must be registered
		/// before the first lookup.
		/// </summary>
		public void RegisterType(Type type)
		{
			if (!this.extraTypes.Contains(type))
			{
				this.extraTypes.Add(type);
			}
		}

		private void LoadDefaultPreferences()
		{
			this.factoryDefaultsCache.Clear();

			var factoryDefaultsProviders = this.providers;

			var sortedProviders =
				this.sortingService.Value.Sort(
					"PreferenceProviders",
					factoryDefaultsProviders,
					p => p.Value.GetType().Name);

			foreach (var provider in sortedProviders)
			{
				provider.Value.LoadDefaultPreferences(this.factoryDefaultsCache, this.extraTypes);
			}
		}
	}
}
