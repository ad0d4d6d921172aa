namespace Galmeria.Phoenix.BusinessLogic.SessionManager
{
  using System.Runtime.Serialization;
  using System.Xml.Serialization;

  using Galmeria.Phoenix.BusinessLogic.Office;

  /// <summary>
  /// This is needed because the XmlDocument can not handle versioning through the member XmlSrcMajorVersion/XmlSrcMinorVersion. 
  /// When importing an old version of HcpPreferenceData the version will be reset from the Conversion Manager, and the serialization/deserialization will fail.
  /// </summary>
  [DataContract]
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
  [XmlInclude(typeof(HcpPreferenceData))]
  [XmlInclude(typeof(Galmeria.Phoenix.VectorStringProperty))]
  public class HcpPreferenceDataWithVersion
  {
    /// <summary>Major version value</summary>
    private const int MajorVersionValue = 7;

    /// <summary>Minor version value</summary>
    private const int MinorVersionValue = 0;

    /// <summary>
    /// Initializes a new instance of the <see cref="HcpPreferenceDataWithVersion"/> class
    /// </summary>
    public HcpPreferenceDataWithVersion()
    {
      // The literals repeat MajorVersionValue and MinorVersionValue; changing only the constants
      // leaves new instances stamped 7.0, so both places must move together when the stored
      // structure changes.
      this.MajorVersion = 7;
      // A deserialized instance overwrites these defaults with whatever version was stored, so 7.0
      // only describes objects created in memory.
      this.MinorVersion = 0;
    }

    /// <summary>Gets or sets the TinnitusFlow preferences</summary>
    [DataMember(Order = 10)]
    public HcpPreferenceData HcpPreferenceData { get; set; }

    /// <summary>Gets or sets the major version number</summary>
    [DataMember(Order = 20)]
    public int MajorVersion { get; set; }

    /// <summary>Gets or sets the minor version number</summary>
    [DataMember(Order = 30)]
    public int MinorVersion { get; set; }
  }
}
