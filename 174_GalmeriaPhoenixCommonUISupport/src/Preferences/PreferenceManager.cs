using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.Composition;
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.CommonUI.Support.Preferences
{
	/// <summary>
	/// Default implementation of IPreferenceManager
	/// </summary>
	[Export(typeof(IPreferenceManager), IsSingleton = true)]
	public class PreferenceManager : IPreferenceManager, ILoggable
	{
		private readonly Lazy<IPreferencePersister> preferencePersister;
		private readonly IEnumerable<Lazy<IPreferenceProvider>> providers;
		private readonly Lazy<IPreferenceFactoryDefaultsManager> preferenceFactoryDefaultsManager;
		private readonly Lazy<IConfigurationManagerSupport> configurationManagerSupport;
		private readonly Lazy<IEventAggregator> eventAggregator;

		#region Logging
		/// <summary>
		/// Logging is optional, so this property returns null when no logger was injected.
		/// </summary>
		public ILogging Logging { get { return logging?.Value; } }

		private readonly Lazy<ILogging<PreferenceManager>> logging;
		#endregion


		[ImportingConstructor]
		public PreferenceManager(
			Lazy<IPreferencePersister> preferencePersister,
			IEnumerable<Lazy<IPreferenceProvider>> providers,
			Lazy<IPreferenceFactoryDefaultsManager> preferenceFactoryDefaultsManager,
			Lazy<IConfigurationManagerSupport> configurationManagerSupport,
			Lazy<IEventAggregator> eventAggregator,
			[Instance(IsOptional = true)]
			Lazy<ILogging<PreferenceManager>> logging = null)
		{
			this.logging = logging;
			this.preferencePersister = preferencePersister;
			this.providers = providers;
			this.preferenceFactoryDefaultsManager = preferenceFactoryDefaultsManager;
			this.configurationManagerSupport = configurationManagerSupport;
			this.eventAggregator = eventAggregator;
		}

		/// <summary>
		/// Populates the dictionary of preferences providers by category name (lazy-loaded).
		/// </summary>
		private void Initialize()
		{
			// When two providers share a category, the one enumerated later replaces the earlier
			// one.
			this.preferenceProviders = new Dictionary<string, IPreferenceProvider>();
			foreach (var providerRef in providers)
			{
				this.preferenceProviders[providerRef.Value.Category] = providerRef.Value;
			}
		}

		IDictionary<string, IPreferenceProvider> preferenceProviders;
		/// <summary>
		/// Lookup of preference providers by category name (lazy-loaded self-initializing).
		/// </summary>
		private IDictionary<string, IPreferenceProvider> PreferenceProviders
		{
			get
			{
				// The provider map is built on first use, so every provider's Value is created
				// only when a preference is first read or written. Nothing here locks this step.
				if (null == this.preferenceProviders)
				{
					this.Initialize();
				}
				return this.preferenceProviders;
			}
		}

		/// <summary>
		/// Gets the specified preference from application manager.
		/// </summary>
		/// <typeparam name="T">The type of the preference.</typeparam>
		/// <param name="path">The path of the preference to be retrieved.</param>
		public T GetPreference<T>(PreferencePath path)
		{
			// The dynamic cast allows conversions that a plain unbox would reject, such as a boxed
			// int read as long. It still throws when no conversion exists, and a null result
			// throws for non-nullable value types.
			return (T)(dynamic)GetPreference(path, typeof(T));
		}

		/// <summary>
		/// Gets the specified prefrence from application manager.
		/// </summary>
		/// <param name="path">The path of the preference to be retrieved.</param>
		/// <param name="type">The Type of the preference to be retrieved.</param>
		public object GetPreference(PreferencePath path, Type type)
		{
			IPreferenceProvider provider;
			if (PreferenceProviders.TryGetValue(path.Category, out provider))
			{
				return provider.GetPreference(path, type);
			}
			else
			{
				// An unknown category is logged and does not throw. Callers receive default(T),
				// which cannot be told apart from a stored default.
				this.Log().Error("Unable to find a preference provider that can get the requested preference {0}.", path.FullPath);

				// Return default() so no exception will be thrown
				return type.IsValueType ? Activator.CreateInstance(type) : null;
			}
		}

		/// <summary>
		/// Sets the given preference to application manager.
		/// </summary>
		/// <typeparam name="T">The type of the preference.</typeparam>
		/// <param name="path">The path of the preference to set.</param>
		/// <param name="value">The value to set to the specified preference.</param>
		/// <param name="transactionToken">If not null, indicates that the caller wants to commit the set of preferences
		/// being changed at a later time, and wants to begin a transaction for it. The caller will have to use the same
		/// token on all preferences that will be changed in the transaction. Currently, committing the preferences in a
		/// transaction is optional, but at some later point in time it will be made mandatory.</param>
		public void SetPreference<T>(PreferencePath path, T value, object transactionToken = null)
		{
			IPreferenceProvider provider;
			if (PreferenceProviders.TryGetValue(path.Category, out provider))
			{
				provider.SetPreference(path, value);
				// Without a token, every set commits at once; with one, persistence waits until
				// the transaction is disposed or some other commit happens.
				if (transactionToken == null)
				{
					preferencePersister.Value.Commit();
				}

				// The event is published after the commit, and it is published even when the
				// commit is deferred.
				eventAggregator.Value.Publish(new PreferenceChangedEvent { Path = path });
			}
			else
			{
				// For an unknown category no event is raised and nothing is stored.
				this.Log().Error("Unable to find a preference provider that can set the requested preference {0}.", path.FullPath);
			}
		}

		/// <summary>
		/// Gets the specified preference's default factory value provided by <see cref="IPreferenceFactoryDefaultsManager"/>.
		/// </summary>
		/// <typeparam name="T">The type of the preference.</typeparam>
		/// <param name="path">The path of the preference to get the default value.</param>
		public T GetPreferenceDefault<T>(PreferencePath path)
		{
			return this.preferenceFactoryDefaultsManager.Value.GetDefaultValue<T>(path);
		}

		/// <summary>
		/// Gets the specified preference's default factory value provided by <see cref="IPreferenceFactoryDefaultsManager"/>.
		/// </summary>
		/// <param name="path">The path of the preference to get the default value.</param>
		/// <param name="type">The type of the preference's value.</param>
		public object GetPreferenceDefault(PreferencePath path, Type type)
		{
			return this.preferenceFactoryDefaultsManager.Value.GetDefaultValue(path, type);
		}

		/// <summary>
		/// Loads the configuration of specified prefernce group.
		/// </summary>
		/// <param name="preferenceGroup">Name of the prefernce group.</param>
		public PreferenceLayout LoadConfiguration(string preferenceGroup)
		{
			// For example, the group "Audiogram" loads the document "Preferences.Audiogram" from
			// the CommonUI component.
			return this.configurationManagerSupport.Value.LoadConfigurationDocument<PreferenceLayout>(
				"Preferences." + preferenceGroup, "CommonUI");
		}

		/// <summary>
		/// A helper class that will inform the preference manager when it is time to
		/// commit and end a transaction.
		/// </summary>
		private class PreferenceTransaction : IDisposable
		{
			private readonly PreferenceManager preferenceManager;

			public PreferenceTransaction(PreferenceManager preferenceManager)
			{
				this.preferenceManager = preferenceManager;
			}

			public void Dispose()
			{
				// Disposing commits every pending change in the persister, including changes made
				// outside this transaction. Each Dispose commits again.
				this.preferenceManager.preferencePersister.Value.Commit();
			}
		}

		/// <summary>
		/// Returns an <see cref="IDisposable"/> that allows to start a transaction. When the returned objects is
		/// disposed,the transaction will be terminated. During the transaction, actual persistence of the preference
		/// will be delayed until once the transaction is terminated.
		/// </summary>
		/// <returns>The token to pass to SetPreference(), to indicate when the transaction should completed.</returns>
		public IDisposable TransactionScope()
		{
			// Transactions do not nest or track anything; each scope only commits when it ends.
			return new PreferenceTransaction(this);
		}
	}
}
