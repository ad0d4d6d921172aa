namespace Galmeria.Phoenix.CommonUI.Preferences;

/// <summary>
/// Interface to an object that is able to provide preference objects
/// </summary>
public interface IPreferenceProvider
{
    /// <summary>
    /// Gets the preference category this provider supports.
    /// This is the top level category for how preferences are layed out when we ask for a contained object.
    /// We are trying to have a single provider per preference category, so a category maps one-to-one 
    /// to a Provider.
    /// </summary>
    string Category { get; }


    /// <summary>
    /// Get a preference object from the provider.
    /// </summary>
    object GetPreference(PreferencePath path, Type type);

    /// <summary>
    /// Sets a preference object in the provider.
    /// </summary>
    void SetPreference<T>(PreferencePath path, T value);
}
