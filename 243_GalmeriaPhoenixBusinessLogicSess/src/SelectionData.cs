using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.SessionManager
{
  /// <summary>
  /// Persistent data for selection
  /// Changes to this class can be:
  /// -Minor: When adding or removing daa members, increment the CurrentSelectionDataClassVersionMinor constant
  /// -Minor if not key: When changing the data structure which is not limited to either renaming a property, changing a property type 
  /// or changing the whole structure of the class increment the CurrentSelectionDataClassVersionMajor constant as well as writing a converter
  /// -Minor if key: When changing the way a member field is used, e.g. delivering a new value to an old unit/session data
  /// increment the CurrentSelectionDataClassVersion as well as writing a converter and checking if it could break backwards compitability
  /// </summary>
  [DataContract]
  [XmlInclude(typeof(ClientProfile))]
  [XmlInclude(typeof(FittingData))]
  [XmlInclude(typeof(SelectionData))]
  [XmlInclude(typeof(RemoteControl))]
  [XmlInclude(typeof(Galmeria.Phoenix.StringProperty))]
  [XmlInclude(typeof(Galmeria.Phoenix.VersionProperty))]
  [XmlInclude(typeof(Galmeria.Phoenix.BooleanProperty))]
  [XmlInclude(typeof(Galmeria.Phoenix.IntProperty))]
  [XmlInclude(typeof(Galmeria.Phoenix.DoubleProperty))]
  [XmlInclude(typeof(Galmeria.Phoenix.DateTimeProperty))]
  [XmlInclude(typeof(Galmeria.Phoenix.MatrixDoubleProperty))]
  [XmlInclude(typeof(Galmeria.Phoenix.MatrixIntProperty))]
  [XmlInclude(typeof(Galmeria.Phoenix.SpectrumProperty))]
  [XmlInclude(typeof(Galmeria.Phoenix.VectorIntProperty))]
  [XmlInclude(typeof(Galmeria.Phoenix.UIntProperty))]
  [XmlInclude(typeof(Galmeria.Phoenix.VectorDoubleProperty))]
  [XmlInclude(typeof(Galmeria.Phoenix.VectorStringProperty))]
  public class SelectionData : PersistentData
  {
    /// <summary>The identifier that links this selection data to client profiles</summary>
    [DataMember(Order = 20)]
    private string guid;

    /// <summary>Field major version value</summary>
    private const int MajorVersion = 4;

    /// <summary>Field minor version value</summary>
    private const int MinorVersion = 0;

      /// <summary>Gets the session GUID used to link Selection and ClientProfiles</summary>
    [DataMember(Order = 10)]
    [XmlIgnore]
    public string Guid { get => this.guid; private set => this.guid = value; }

    /// <summary>
    /// Serializers use this constructor, so the guid stays null unless the stored data supplies it;
    /// only the guid constructor is meant for fresh selections.
    /// </summary>
    public SelectionData()
    {
      // Stamps 4.0, the same value LatestPersistentDataVersion returns; a stored ClassVersion
      // replaces it on deserialization.
      ClassVersion = new PersistentDataVersion { MajorVersion = MajorVersion, MinorVersion = MinorVersion };
    }

    public SelectionData(string guid)
    {
      this.guid = guid;
      // Keep this in step with the constants: HandleVersion treats major 4 as current and never
      // upgrades it.
      this.ClassVersion = LatestPersistentDataVersion();
    }

    /// <summary>Gets the latest persistent data version.</summary>
    /// <returns>The <see cref="PersistentDataVersion"/>.</returns>
    public static PersistentDataVersion LatestPersistentDataVersion()
    {
      // Returns a new instance each call, so callers can assign it to ClassVersion without sharing
      // one object between selections.
      return new PersistentDataVersion { MajorVersion = MajorVersion, MinorVersion = MinorVersion };
    }

    /// <summary>Gets or sets the instrument key.</summary>
    [DataMember(Order = 30)]
    public InstrumentSelectionData InstrumentSelectionData { get; set; }

    /// <summary>Gets or sets the side.</summary>
    [DataMember(Order = 40)]
    public StrictSide Side { get; set; }

    /// <summary>Gets or sets the product module version - this was part of the old selection data locating the version of the PRODUCT.iap file that must be used 
    /// when later loading a given configuration - that type of data has been split out into two new properties
    /// </summary>
    [DataMember(Order = 50)]
    public string ProductModuleVersion { get; set; }

    /// <summary>Gets or sets the Release package version - the extended version used by HIPC to specify the branding of a instrument (e.g. special markets customization)</summary>
    [DataMember(Order = 60)]
    public string ReleasePackageVersion { get; set; }

    /// <summary>Retrieves the release packages version from the Hipc key in the data member 
    /// InstrumentSelectionData. Then assigns the string representation to the data member ReleasePackageVersion
    /// </summary>
    public void SetReleasePackageVersion()
    {
      // Cleared first so a missing selection, key or version leaves an empty string rather than a
      // stale value from an earlier call.
      this.ReleasePackageVersion = string.Empty;
      var version = this.InstrumentSelectionData?.InstrumentKey?.ReleasePackageVersionFull();
      if (version != null)
      {
        // Stored as text so it survives serialization; ParseReleasePackageVersion turns it back
        // into a VersionProperty on the key.
        this.ReleasePackageVersion = version.ToString();
      }
    }

    /// <summary> Parses the release packages version and assigns it to the field in the InstrumentHipcKey.</summary>
    public void ParseReleasePackageVersion()
    {
      // Nothing to restore when the text is empty, for example after SetReleasePackageVersion
      // found no version.
      if (string.IsNullOrEmpty(this.ReleasePackageVersion))
      {
        return;
      }

      // An unparsable string is skipped silently, leaving whatever release package property the
      // key already had.
      if (this.InstrumentSelectionData?.InstrumentKey != null && Version.TryParse(this.ReleasePackageVersion, out var version))
      {
        // The property name must be "ReleasePackageVersion" (taken from nameof) because
        // UpgradeFormatFromVersion2 sets the same property by literal name.
        var brandedProperty = new VersionProperty(nameof(this.ReleasePackageVersion), version);
        this.InstrumentSelectionData.InstrumentKey.SetProperty(brandedProperty);
      }
    }
  }
}
