using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI.Preferences
{
    /// <summary>
    /// This class loads and saves preferences from and into several storage objects.
    /// </summary>
    [Export(typeof(IPreferencePersister), IsSingleton = true)]
    public class PreferencePersister : IPreferencePersister, ILoggable
    {
        /// <summary>
        /// The preference factory defaults manager object provides default preference values.
        /// </summary>
        private readonly Lazy<IPreferenceFactoryDefaultsManager> preferenceFactoryDefaultsManager;

        /// <summary>
        /// A collection of storage objects, indexed by storage location.
        /// </summary>
        private readonly Lazy<Dictionary<StorageScope, IPreferenceStorage>> storages;

        /// <summary>
        /// Storages are resolved lazily on first use, so importing this persister does not
        /// construct every storage up front.
        /// </summary>
        [ImportingConstructor]
        public PreferencePersister(
            Lazy<IPreferenceStorage>[] lazyPreferenceStorages,
            Lazy<IPreferenceFactoryDefaultsManager> preferenceFactoryDefaultsManager,
            [Instance(IsOptional = true)] Lazy<ILogging<PreferencePersister>> logging = null)
        {
            this.logging = logging;
            // ToDictionary throws if two storages report the same StorageScope, at first access
            // rather than at construction.
            this.storages = new Lazy<Dictionary<StorageScope, IPreferenceStorage>>(() => 
                lazyPreferenceStorages.Select(x => x.Value).ToDictionary(s => s.StorageScope));
            this.preferenceFactoryDefaultsManager = preferenceFactoryDefaultsManager;
        }

        /// <summary>
        /// The logging service object.
        /// </summary>
        private readonly Lazy<ILogging<PreferencePersister>> logging;

        /// <summary>
        /// See ILoggable.
        /// </summary>
        public ILogging Logging
        {
            // Null when no logging import was supplied, since the constructor parameter is
            // optional.
            get { return this.logging?.Value; }
        }
        
        /// <summary>
        /// See IPreferencePersister.
        /// </summary>
        public T LoadValue<T>(PreferencePath path, StorageScope location)
        {
            IPreferenceStorage preferenceStorage;
            if (storages.Value.TryGetValue(location, out preferenceStorage))
            {
                T value;
                // Lookup order is the exact path first, then the same path without Instance, then
                // the factory default. E.g. "A.Standard.B.2" falls back to "A.Standard.B".
                if (preferenceStorage.TryLoadValue<T>(path, out value) ||
                    !string.IsNullOrWhiteSpace(path.Instance) &&
                    preferenceStorage.TryLoadValue<T>(new PreferencePath {Category = path.Category, Context = path.Context, Element = path.Element}, out value))
                {
                    return value;
                }
            }
            
            // Also reached when no storage exists for the scope, so loading never fails for an
            // unknown scope, unlike saving.
            return preferenceFactoryDefaultsManager.Value.GetDefaultValue<T>(path);
        }

        /// <summary>
        /// See IPreferencePersister.
        /// </summary>
        public void SaveValue<T>(PreferencePath path, T value, StorageScope location)
        {
            IPreferenceStorage storage;
            // An unknown scope is logged and then rejected with ArgumentException; nothing is
            // saved.
            if (storages.Value.TryGetValue(location, out storage))
            {
                storage.SaveValue(path, value);
            }
            else
            {
                var message = "No preference storage defined for " + location + " location";
                this.Log().Error(message);
                throw new ArgumentException(message);
            }
        }

        /// <summary>
        /// Registers a type with the preference persister object so that it gets active layout data, i.e. layouts affected by the Preferences/SelfAdjusting setting
        /// </summary>
        /// <param name="type">The type, must implement IActiveLayout</param>
        public void RegisterType(Type type)
        {
            // Every storage and the defaults manager receive the type, so all scopes and the
            // fallback see the same registrations.
            foreach (var storage in this.storages.Value.Values) 
            {
                storage.RegisterType(type);
            }

            this.preferenceFactoryDefaultsManager.Value.RegisterType(type);
        }
        
        /// <summary>
        /// See IPreferencePersister
        /// </summary>
        public void Commit()
        {
            // Commits each storage in turn; an exception from one stops the rest from being
            // committed.
            storages.Value.Values.ForEach(s => s.Commit());
        }
    }
}
