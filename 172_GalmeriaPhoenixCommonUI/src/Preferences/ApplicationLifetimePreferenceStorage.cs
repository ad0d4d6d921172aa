/*
 * Holds preferences in a dictionary in memory keyed by the path's FullPath, so values last only as
 * long as this instance. Commit and RegisterType do nothing because nothing is serialized.
 */
namespace Galmeria.Phoenix.CommonUI.Preferences
{
	using System;
	using System.Collections.Generic;
	using Galmeria.Phoenix.Composition;

	[Export(typeof(IPreferenceStorage), IsSingleton = true)]
	public class ApplicationLifetimePreferenceStorage : IPreferenceStorage
	{
		public StorageScope StorageScope
		{
			get { return StorageScope.ApplicationLifetime; }
		}

		public bool TryLoadValue<T>(PreferencePath path, out T value)
		{
			object objectValue;
			if (storage.TryGetValue(path.FullPath, out objectValue))
			{
				// The direct cast throws if the stored value is not a T, and it gives no enum
				// conversion.
				value = (T)objectValue;
				return true;
			}

			value = default(T);
			return false;
		}

		public void SaveValue<T>(PreferencePath path, T value)
		{
			storage[path.FullPath] = value;
		}
		
		public void Commit()
		{
			// Nothing to commit.
		}

		public void RegisterType(Type type)
		{
			// No need for type serialization.
		}

		private readonly Dictionary<string, object> storage = new Dictionary<string, object>();
	}
}
