namespace Galmeria.Phoenix.CommonUI.Preferences;

/// <summary>
/// Provides the ability to clean a preferences file before it is deserialized. If multiple
/// components need have this ability, there should be multiple implementations of this
/// interface.
/// </summary>
public interface ILocalPreferenceCleaner
{
    /// <summary>
    /// Performs any necessary alteration of <paramref name="xmlContent"/> to achieve some
    /// goal.
    /// </summary>
    /// <param name="xmlContent">Text of a preferences xml file.</param>
    /// <returns>A modified version of the input.</returns>
    string CleanPreferencesXmlContent(string xmlContent);
}
