namespace Galmeria.Phoenix.CommonUI.Preferences;

/// <summary>
/// This interface acts as a strategy for accessing a file holding preferences that will be serialized/deserialized
/// from xml.
/// </summary>
public interface IPreferenceFileSystem
{
    /// <summary>
    /// Returns the content of a preference context as text.
    /// </summary>
    /// <returns>
    /// Preferences in text form if an associated file is present, <code>null</code>  otherwise.
    /// </returns>
    string ReadPreferencesXmlContent();

    /// <summary>
    /// Writes the content of a preferences file as text.
    /// </summary>
    /// <param name="content">Preferences in text form</param>
    void WritePreferencesXmlContent(string content);
}
