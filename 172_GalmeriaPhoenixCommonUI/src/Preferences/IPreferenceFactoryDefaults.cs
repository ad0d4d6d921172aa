namespace Galmeria.Phoenix.CommonUI.Preferences;

/// <summary>
/// Manages the factory default values for preferences.
/// </summary>
public interface IPreferenceFactoryDefaultsManager
{
    /// <summary>
    /// Generic form of the lookup below, for when the type is known at compile time.
    /// </summary>
    T GetDefaultValue<T>(PreferencePath path);
    object GetDefaultValue(PreferencePath path, Type type);
    /// <summary>
    /// Presumably a type must be registered before defaults of that type can be returned.
    /// </summary>
    void RegisterType(Type type);
}

/// <summary>
/// Provides default preferences
/// </summary>
public interface IPreferenceFactoryDefaultsProvider
{
    /// <summary>
    /// Fills the caller's dictionary and type list instead of returning new ones, so several
    /// providers can add to the same collections.
    /// </summary>
    void LoadDefaultPreferences(IDictionary<string, object> factoryDefaults, IList<Type> extraTypes);
}
