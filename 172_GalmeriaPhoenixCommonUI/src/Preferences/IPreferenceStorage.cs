using System.Diagnostics.CodeAnalysis;

namespace Galmeria.Phoenix.CommonUI.Preferences;

/// <summary>
/// Interface of a strategy that can load and save preferences from a specific location.
/// </summary>
public interface IPreferenceStorage
{
    /// <summary>
    /// Gets the name of the strategy
    /// </summary>
    StorageScope StorageScope { get; }

    /// <summary>
    /// Attempts to load the value of a preference using this strategy. Returns
    /// true if successfull, false otherwise
    /// </summary>
    /// <param name="path">Path of the preference to load</param>
    /// <param name="value">Value of the preference found using this strategy</param>
    /// <typeparam name="T">Type of the preference value</typeparam>
    /// <returns>Returns true if value is returned successfully, false otherwise</returns>
    bool TryLoadValue<T>(PreferencePath path, [MaybeNullWhen(false)] out T value);

    /// <summary>
    /// Saves a preference value using this strategy
    /// </summary>
    /// <param name="path">Path of the preference to save</param>
    /// <param name="value">Value to save</param>
    /// <typeparam name="T">Type of the value</typeparam>
    void SaveValue<T>(PreferencePath path, T value);

    /// <summary>
    /// Writes values saved through SaveValue to the backing location; saved values may not be
    /// persisted until this is called.
    /// </summary>
    void Commit();
    
    /// <summary>
    /// Notifies the strategy about a new type that stores preference values
    /// </summary>
    /// <param name="type">Type of object containing preference values</param>
    void RegisterType(Type type);

}
