namespace Galmeria.Phoenix.CommonUI.Preferences;

/// <summary>
/// Declares the interface of the Preference Client service
/// </summary>
public interface IPreferenceManager
{
    /// <summary>
    /// Provides the value for the preference at the specified path.
    /// </summary>
    /// <param name="path">
    /// The path of the required preference.
    /// </param>
    /// <returns>
    /// The value for the preference at the specified path.
    /// </returns>
    T GetPreference<T>(PreferencePath path);
    /// <summary>
    /// Non-generic overload for callers that know the preference type only at run time.
    /// </summary>
    object GetPreference(PreferencePath path, Type type);

    /// <summary>
    /// Stores a preference value at the specified path
    /// </summary>
    /// <param name="path">
    /// The path.
    /// </param>
    /// <param name="value">
    /// The value.
    /// </param>
    void SetPreference<T>(PreferencePath path, T value, object transactionToken = null);

    /// <summary>
    /// Provides the value of the default for the preference at the specified path 
    /// </summary>
    /// <param name="path">
    /// Path for the preference.
    /// </param>
    /// <returns>
    /// Preference default.
    /// </returns>
    T GetPreferenceDefault<T>(PreferencePath path);
    /// <summary>
    /// Non-generic overload of the default lookup, for a type known only at run time.
    /// </summary>
    object GetPreferenceDefault(PreferencePath path, Type type);

    /// <summary>
    /// Loads a preference layout.
    /// </summary>
    /// <param name="preferenceGroup">
    /// The preference group to load.
    /// </param>
    PreferenceLayout LoadConfiguration(string preferenceGroup);
    /// <summary>
    /// Returns a scope for a transaction; disposing it ends the scope, and SetPreference takes an
    /// optional transaction token.
    /// </summary>
    IDisposable TransactionScope();
}
