using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.PreferenceManager;
using Galmeria.Phoenix.BusinessLogic.SessionManager;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.Composition;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using Galmeria.Phoenix.CommonUI;
using IPreferenceManager = Galmeria.Phoenix.BusinessLogic.PreferenceManager.IPreferenceManager;

namespace Galmeria.Phoenix.CommonUI.Support.Preferences
{
	/// <summary>
	/// Hearing care professional-specific preference storage.
	/// </summary>
	public abstract class HCPPreferenceStorageBase : IPreferenceStorage, IPreferenceFactoryDefaultsProvider
	{
		private readonly Lazy<IFittingSupport> fittingSupport;
		private readonly Lazy<IPreferenceManager> preferenceManager;
		private readonly Lazy<ISessionManager> sessionManager;
		private readonly Lazy<ITemporarySessionManager> temporarySessionManager;

		protected string DefaultsCategoryName;
		protected PreferenceData Cache;
		protected bool IsCacheDirty;
		protected RationaleSet RationaleSet;
		protected SerializableDictionary<string, object> ApplicationPreference;

		protected const string PreferencesErrorString = "Attempt to read unknown preference \"{0}\" from HCP preference storage";

		[ImportingConstructor]
		protected HCPPreferenceStorageBase(
			Lazy<IFittingSupport> fittingSupport, Lazy<IPreferenceManager> preferenceManager,
			Lazy<ISessionManager> sessionManager, Lazy<ITemporarySessionManager> temporarySessionManager)
			: base()
		{
			this.fittingSupport = fittingSupport;
			this.preferenceManager = preferenceManager;
			this.sessionManager = sessionManager;
			this.temporarySessionManager = temporarySessionManager;
		}

		public StorageScope StorageScope { get { return StorageScope.MachineAndUser; } }

		protected bool IsCacheLoaded { get { return Cache != null; } }

		/// <summary>
		/// Returns true if a value exists in storage at the specified location.
		/// Sets the value pointed by <paramref name="value"/> to the value of the specified preference.
		/// Loads the default value if a value is not found.
		/// </summary>
		public bool TryLoadValue<T>(PreferencePath path, out T value)
		{
			// The cache is loaded lazily on first access, so both reads and writes need the
			// business-logic session to be available by then.
			if (!IsCacheLoaded)
			{
				LoadCacheFromBusinessLogic();
			}

			// Pediatric values take precedence over every other lookup, including the defaults
			// category.
			if (TryLoadPediatricValue(path, out value))
			{
				return true;
			}

			// The defaults category is answered only by the derived class, and its result is final
			// even when it returns false.
			if (path.Category == DefaultsCategoryName)
			{
				return TryLoadDefaults(path, out value);
			}

			// Derived-class paths are tried before the shared fixed paths and the application
			// dictionary, so a subclass can override a shared path.
			if (TryLoadUniqueFullPathValues(path, out value))
			{
				return true;
			}

			return TryLoadFullPathValues(path, out value);
		}

		/// <summary>
		/// Saves <paramref name="value"/> to storage at the specified location.
		/// </summary>
		public void SaveValue<T>(PreferencePath path, T value)
		{
			if (!IsCacheLoaded)
			{
				LoadCacheFromBusinessLogic();
			}

			// The save routing mirrors the order used by TryLoadValue; a value that the pediatric
			// handler accepts goes nowhere else.
			if (!TrySavePediatricValue(path, value))
			{
				if (path.Category == DefaultsCategoryName)
				{
					SaveDefaults(path, value);
				}
				else
				{
					SaveFullPathValues(path, value);
				}
			}

			// The cache is marked dirty even for pediatric and defaults saves, so the next Commit
			// always writes back after any save.
			IsCacheDirty = true;
		}

		/// <summary>
		/// Commits any preferences that have been saved to the backing store.
		/// </summary>
		public void Commit()
		{
			// Commit does nothing unless a save happened since the last commit, which avoids
			// needless business-logic writes.
			if (IsCacheDirty)
			{
				SaveCacheToBusinessLogic();
				// The flag is cleared only after a successful write; if SaveCacheToBusinessLogic
				// throws, the cache stays dirty and the next Commit retries.
				IsCacheDirty = false;
			}
		}

		/// <summary>
		/// Registers a type to be able to save an instance of this type 
		/// to this storage using SaveValue. This must be done before saving
		/// by the preference provider that will save the type.
		/// </summary>
		/// <param name="type">Type to register</param>
		public void RegisterType(Type type)
		{
			// Duplicate types are skipped, so several providers can register the same type without
			// harm.
			if (!additionalTypes.Contains(type))
			{
				additionalTypes.Add(type);
			}
		}

		/// <summary>
		/// Load a dictionary of default storage values.
		/// Overrides any existing keys/values in the collection <paramref name="factoryDefaults"/>
		/// </summary>
		/// <param name="factoryDefaults">Dictionary to put the factory defaults into - this can be the MB2Defaults connfig file or source code defaults to preserve old values</param>
		/// <param name="extraTypes">List of all types to support for serialization of string values into more complex classes or structs</param>
		public void LoadDefaultPreferences(IDictionary<string, object> factoryDefaults, IList<Type> extraTypes)
		{
			var sessionId = fittingSupport.Value.SessionId;
			// Factory defaults are read from the current fitting session, so a session must exist
			// before defaults are loaded.
			var blFactoryDefaults = preferenceManager.Value.GetFactorySettingsFittingDefaultPreferences(sessionId);

			if (blFactoryDefaults == null)
			{
				throw new InvalidOperationException("The Business Logic's Preference Manager returned a null factory default preferences.");
			}

			// These assignments overwrite any keys already in the dictionary, for example values
			// from the configuration file, so business logic wins for these paths.
			factoryDefaults["Password.Standard.Password"] = blFactoryDefaults.CurrentPassword;
			factoryDefaults["Password.Standard.ProtectionStatus"] = blFactoryDefaults.DefaultPasswordDuration;
			factoryDefaults["Tinnitus.Standard.DefaultSound"] = blFactoryDefaults.DefaultTinnitusNoiseType;

			// An empty or missing transducer name falls back to Tdh39; a non-empty name that is
			// not an AudiometryTransducer member makes Enum.Parse throw.
			if (string.IsNullOrEmpty(blFactoryDefaults.AudiometryTransducer))
			{
				factoryDefaults["Audiogram.Standard.AudiometryTransducer"] = AudiometryTransducer.Tdh39;
			}
			else
			{
				factoryDefaults["Audiogram.Standard.AudiometryTransducer"]
					= Enum.Parse(typeof(AudiometryTransducer), blFactoryDefaults.AudiometryTransducer);
			}

			factoryDefaults["Audiogram.Standard.ABRCorrections"] = blFactoryDefaults.ABRCorrections;

			// The derived class runs last, so it can override any of the shared keys set above.
			LoadUniqueDefaultPreferences(factoryDefaults, extraTypes, blFactoryDefaults);
		}

		/// <summary>
		/// Load a dictionary of default storage values that is unique for the derived classes
		/// </summary>
		/// <param name="factoryDefaults">Dictionary to put the factory defaults into - this can be the MB2Defaults connfig file or source code defaults to preserve old values</param>
		/// <param name="extraTypes">List of all types to support for serialization of string values into more complex classes or structs</param>
		protected abstract void LoadUniqueDefaultPreferences(IDictionary<string, object> factoryDefaults, IList<Type> extraTypes, PreferenceData blFactoryDefaults);

		protected abstract bool TryLoadPediatricValue<T>(PreferencePath path, out T value);

		protected abstract bool TryLoadDefaults<T>(PreferencePath path, out T value);

		protected abstract bool TryLoadUniqueFullPathValues<T>(PreferencePath path, out T value);

		protected abstract bool TrySavePediatricValue<T>(PreferencePath path, T value);

		protected abstract void SaveDefaults<T>(PreferencePath path, T value);

		protected abstract bool TrySaveUniqueFullPathValues<T>(PreferencePath path, T value);

		/// <summary>
		/// Both XML reading and XML writing use these types, so a type must be registered before
		/// the first load or commit that involves it.
		/// </summary>
		private readonly List<Type> additionalTypes = new List<Type>();

		private SerializableDictionary<string, object> DeserializeApplicationPreferences(string input)
		{
			var deserializedApplicationPreference = new SerializableDictionary<string, object>();

			// Blank or whitespace-only XML yields an empty dictionary rather than a parse error.
			if (string.IsNullOrWhiteSpace(input))
			{
				return deserializedApplicationPreference;
			}

			// SerializableDictionary does not use Dispose on its XmlReader parameter, so we need to
			// keep track of whether the reader has ownership of the reader.
			StringReader stringReader = null;
			try
			{
				stringReader = new StringReader(input);

				using (var xmlReader = XmlReader.Create(stringReader))
				{
					// The reference is cleared right after XmlReader.Create succeeds. If Create
					// throws, the finally block still disposes the StringReader.
					stringReader = null;  // XmlReader now has ownership of the StringReader.
					deserializedApplicationPreference.ReadXml(xmlReader, additionalTypes.ToArray());
				}
			}
			finally
			{
				stringReader?.Dispose();
			}

			return deserializedApplicationPreference;
		}

		private bool TryLoadFullPathValues<T>(PreferencePath path, out T value)
		{
			switch (path.FullPath)
			{
				case "Audiogram.Standard.AudiometryTransducer":
					AudiometryTransducer transducer;
					// A transducer string that does not parse as the enum is reported as not found
					// instead of throwing.
					if (Enum.TryParse(Cache.AudiometryTransducer, out transducer))
					{
						value = (T)(object)transducer;
						return true;
					}
					break;
				case "Audiogram.Standard.ABRCorrections":
					value = (T)(object)Cache.ABRCorrections;
					return true;
				case "Password.Standard.Password":
					value = (T)(object)Cache.CurrentPassword;
					return true;
				case "Password.Standard.ProtectionStatus":
					value = (T)(object)Cache.DefaultPasswordDuration;
					return true;
				case "Tinnitus.Standard.DefaultSound":
					value = (T)(object)Cache.DefaultTinnitusNoiseType;
					return true;
				default:
					object boxedValue;
					if (ApplicationPreference.TryGetValue(path.FullPath, out boxedValue))
					{
						// The cast throws InvalidCastException when the stored object is not a T.
						value = (T)boxedValue;
						return true;
					}
					break;
			}
			value = default(T);
			return false;
		}

		private void SaveFullPathValues<T>(PreferencePath path, T value)
		{
			if (!TrySaveUniqueFullPathValues(path, value))
			{
				switch (path.FullPath)
				{
					case "Audiogram.Standard.ABRCorrections":
						Cache.ABRCorrections = value as Spectrum;
						break;
					case "Audiogram.Standard.AudiometryTransducer":
						// The enum is stored by name, which matches the Enum.TryParse that reads
						// it back.
						Cache.AudiometryTransducer = value == null ? null : value.ToString();
						break;
					case "Password.Standard.Password":
						Cache.CurrentPassword = (string)(object)value;
						break;
					case "Password.Standard.ProtectionStatus":
						// This unboxing throws when the value is null or is not exactly an int.
						Cache.DefaultPasswordDuration = (int)(object)value;
						break;
					case "Tinnitus.Standard.DefaultSound":
						Cache.DefaultTinnitusNoiseType = (string)(object)value;
						break;
					default:
						// Store all other preference values.
						ApplicationPreference[path.FullPath] = value;
						break;
				}
			}
		}

		private void LoadCacheFromBusinessLogic()
		{
			var sessionId = fittingSupport.Value.SessionId;
			Cache = preferenceManager.Value.GetFittingDefaultPreferences(sessionId);

			// ApplicationPreference comes from the XML string held in the cache, so saves to the
			// dictionary reach business logic only after it is serialized again on commit.
			ApplicationPreference = DeserializeApplicationPreferences(Cache.ApplicationPreference);

			RationaleSet = Cache.DefaultRationaleSet;
		}

		private void SaveCacheToBusinessLogic()
		{
			if (!IsCacheLoaded)
			{
				LoadCacheFromBusinessLogic();
			}

			// The dictionary is serialized back into the cache before the cache is sent anywhere.
			Cache.ApplicationPreference = ApplicationPreferencesToXmlString();

			// Save the settings to the active speechmapping temporary sessions,
			// otherwise the user will observe a change in their settings until they exit
			// and re-enter speechmapping.
			var sessionIds = temporarySessionManager.Value.ActiveTemporarySessions.Select(temporarySession => temporarySession.SessionId).ToList();
			
			// Save preferences to real session
			sessionIds.Add(fittingSupport.Value.SessionId);

			// Save to all sessions
			foreach (var sessionId in sessionIds)
			{
				// The same cache object goes to every session, and each session then persists its
				// preference data using the current connection string.
				preferenceManager.Value.SetFittingDefaultPreferences(sessionId, Cache);
				sessionManager.Value.SavePreferenceData(sessionId, fittingSupport.Value.Connection.ToString());
			}
		}

		private string ApplicationPreferencesToXmlString()
		{
			var builder = new StringBuilder();
			using (var writer = XmlWriter.Create(builder))
			{
				ApplicationPreference.WriteXml(writer, additionalTypes.ToArray());
			}

			return builder.ToString();
		}
	}
}
