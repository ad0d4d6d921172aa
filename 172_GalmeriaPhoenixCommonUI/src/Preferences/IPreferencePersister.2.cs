namespace Galmeria.Phoenix.CommonUI.Preferences;

/// <summary>
/// Interface of a preferences persister that can query a store of preferences to look up
/// a preference by user, site, ...
/// </summary>
public interface IPreferencePersister
{
    /// <summary>
    /// Loads the value of a preference using the specified strategy
    /// </summary>
    /// <param name="path">Path to the preference to load</param>
    /// <param name="location">Name of the strategy to use to fetch a preference</param>
    /// <typeparam name="T">Type of the preference value</typeparam>
    /// <returns>Value of the preference at the specified location or null if not preference value is found
    /// using that strategy</returns>
    T LoadValue<T>(PreferencePath path, StorageScope location);

    /// <summary>
    /// Saves the specified value of a preference to a strategy's location
    /// </summary>
    /// <param name="path">Path of the preference to save</param>
    /// <param name="value">Value to save</param>
    /// <param name="location">Strategy to use to save the preference value</param>
    /// <typeparam name="T">Type of the value</typeparam>
    void SaveValue<T>(PreferencePath path, T value, StorageScope location);

    /// <summary>
    /// Notifies the persister about a new type that stores preference values
    /// </summary>
    /// <param name="type">Type of object containing preference values</param>
    void RegisterType(Type type);

    /// <summary>
    /// Commit any new prefereces yet to be written to choosen sources.
    /// </summary>
    void Commit();
}
