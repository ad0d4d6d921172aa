using System;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI.Preferences
{
    /// <summary>
    /// This interface defines objects that can load and save preferences to storage objects.
    /// </summary>
    [ExportInterface(IsSingleton = true)]
    public interface IPreferencePersister
    {
        /// <summary>
        /// Loads a preference from storage.
        /// If no corresponding value was found in storage, the preference value from the factory settings is loaded instead.
        /// </summary>
        /// <typeparam name="T">The type of the preference value.</typeparam>
        /// <param name="path">The preference path of the value.</param>
        /// <param name="location">The storage scope.</param>
        /// <returns>The loaded value.</returns>
        T LoadValue<T>(PreferencePath path, StorageScope location);

        /// <summary>
        /// Stores a preference with the given path and value into storage.
        /// </summary>
        /// <typeparam name="T">The type of the value.</typeparam>
        /// <param name="path">The preference path of the value.</param>
        /// <param name="value">The preference value.</param>
        /// <param name="location">The storage location.</param>
        void SaveValue<T>(PreferencePath path, T value, StorageScope location);

        /// <summary>
        /// Registers a type with the preference persister object so that it gets active layout data, i.e. layouts affected by the Preferences/SelfAdjusting setting
        /// </summary>
        /// <param name="type">The type, must implement IActiveLayout</param>
        void RegisterType(Type type);

        /// <summary>
        /// Commits all pending preference save operations.
        /// </summary>
        void Commit();
    }

}
