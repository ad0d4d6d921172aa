namespace Galmeria.Phoenix.CommonUI.Support.Preferences.FactoryDefaults
{
  /// <summary>
  /// Results come back only through the caller's dictionary, which must exist before the call. Keys
  /// are strings, and values are untyped objects the caller casts.
  /// </summary>
  public interface IFactoryDefaultsConfigurationReader
  {
    /// <summary>
    /// Read factory defaults from XML file. Method will load XML file, deserialize into
    /// instances of IReadOnlyPreference and insert them into specified collection. If minimum
    /// and maximum boundaries are defined in XML then method will also check that default value
    /// is within those boundaries.
    /// </summary>
    /// <param name="configurationFileName">file name of XML configuration file</param>
    /// <param name="factoryDefaults">collection to insert factory defaults</param>
    /// <param name="extraTypes">type information to be passed to serializer </param>
    /// <exception cref="FactoryConfigurationFileException">may be thrown by method</exception>
    void LoadFactoryDefaults(string configurationFileName, IDictionary<string, object> factoryDefaults, IList<Type> extraTypes);
  }
}
