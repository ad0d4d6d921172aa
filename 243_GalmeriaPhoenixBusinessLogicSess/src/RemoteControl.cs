namespace Galmeria.Phoenix.BusinessLogic.SessionManager
{
  #region Using Directives

  using System.Runtime.Serialization;
  using System.Xml.Serialization;

  #endregion

  #region Type Declarations

  /// <summary>
  /// Persistent data for remote control
  /// Changes to this class can be:
  /// -Minor: When adding or removing daa members, increment the CurrentSelectionDataClassVersionMinor constant
  /// -Minor if not key: When changing the data structure which is not limited to either renaming a property, changing a property type 
  /// or changing the whole structure of the class increment the CurrentSelectionDataClassVersionMajor constant as well as writing a converter
  /// -Minor if key: When changing the way a member field is used, e.g. delivering a new value to an old unit/session data
  /// increment the CurrentSelectionDataClassVersion as well as writing a converter and checking if it could break backwards compitability
  /// </summary>
  [DataContract]
  public class RemoteControl : PersistentData
  {
    /// <summary>Field major version value</summary>
    private const int MajorVersion = 0;

    /// <summary>Field minor version value</summary>
    private const int MinorVersion = 0;

    /// <summary>
    /// Parameterless construction is what the serializers use, so every deserialized RemoteControl
    /// starts at class version 0.0 until the stored ClassVersion member replaces it.
    /// </summary>
    public RemoteControl()
    {
      // The private MajorVersion and MinorVersion constants shadow the names of the
      // PersistentDataVersion properties inside the initializer; the right-hand side reads the
      // constants, giving 0.0.
      this.ClassVersion = new PersistentDataVersion { MajorVersion = MajorVersion, MinorVersion = MinorVersion };
    }

    /// <summary>Gets or sets the Some content to satisfy FxCop.</summary>
    [DataMember(Order = 10)]
    public string JustSomeContentToSatisfyFxCop { get; set; }
  }
  #endregion
}
