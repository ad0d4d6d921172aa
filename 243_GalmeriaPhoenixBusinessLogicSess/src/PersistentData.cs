using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.SessionManager
{
  /// <summary>
  /// Abstract base class for all classes designated to have their state saved as a data item.
  /// By deriving from this class, the implementendum is agreeing to the responsibilities of maintaining versioning.
  /// </summary>
  [DataContract]
  public abstract class PersistentData
  {
    /// <summary>Gets or sets the class version number associated with this data's current structure.</summary>
    [DataMember(Order = 1)]
    public PersistentDataVersion ClassVersion { get; set; }

    /// <summary>Gets or sets the version of the Tinnitus framework that wrote the data</summary>
    [DataMember(Order = 2)]
    public SoftwareVersion FittingSoftwareVersion { get; set; }
  }
}
