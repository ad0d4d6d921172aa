using System;
using Galmeria.Phoenix.ApplicationService.LoggingService;

namespace Galmeria.Phoenix.CommonUI.Preferences
{
    /// <summary>
    /// Core preference provider class.
    /// </summary>
    /// <remarks>
    /// Derived implementations of <see cref="IPreferenceProvider"/> will be able
    /// to use this base class to do preference loading/saving.
    /// </remarks>
    public class PreferenceProviderBase: IPreferenceProvider
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PreferenceProviderBase"/> class.
        /// </summary>
        /// <param name="preferencePersister">The preference persister.</param>
        public PreferenceProviderBase(Lazy<IPreferencePersister > preferencePersister)
        {
            this.preferencePersister = preferencePersister;
        }

        /// <summary>
        /// The preference persister
        /// </summary>
        private readonly Lazy<IPreferencePersister> preferencePersister;

        #region IPreferenceProvider Members

        public string Category { get; protected set; }

        /// <summary>
        /// Get a preference value according to the given preference key
        /// </summary>
        /// <param name="path">The preference path.</param>
        /// <param name="type">The type.</param>
        /// <returns>
        /// The preference value for the given key.
        /// </returns>
        public virtual object GetPreference(PreferencePath path, Type type)
        {
            // Placeholders {1} and {2} are element and instance, while {0} is the category,
            // matching the argument order.
            this.Logger<PreferenceProviderBase>().Warn("Attempted to get the unknown preference '{1}' (instance '{2}') in the {0}.", path.Category, path.Element, path.Instance);
            return (type.IsValueType) ? Activator.CreateInstance(type) : null;
        }

        /// <summary>
        /// Set a preference value for the given preference key
        /// </summary>
        /// <param name="path">The preference path.</param>
        /// <param name="value">The value.</param>
        public virtual void SetPreference<T>(PreferencePath path, T value)
        {
            this.Logger<PreferenceProviderBase>().Warn("Attempted to set the unknown preference '{1}' (instance '{2}') in the {0}. The value is {3}.", path.Category, path.Element, path.Instance, value?.ToString());
        }

        #endregion

        /// <summary>
        /// Resolving the lazy persister on first access defers its construction until a derived
        /// provider actually loads or saves.
        /// </summary>
        protected IPreferencePersister PreferencePersister { get { return this.preferencePersister.Value; } }
    }
}
