using System.Xml.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.TransferSettingsEngine.Configuration
{
    /// <summary>
    /// A transfer settings configuration document: the trimmer actions (features) it transfers.
    /// </summary>
    [XmlRoot("TransferSettingsConfiguration")]
    public class TransferSettingsConfiguration
    {
        [XmlElement("TrimmerAction")]
        public TrimmerTransferrableAction[] TrimmerActions { get; set; }
    }

    /// <summary>
    /// One feature: its name, the trimmers it covers and how it is transferred (implicitly, as part
    /// of every transfer, or explicitly).
    /// </summary>
    public class TrimmerTransferrableAction
    {
        [XmlAttribute("Name")]
        public string Name { get; set; }

        [XmlArray("CoveredTrimmers")]
        [XmlArrayItem("Trimmer")]
        public CoveredTrimmer[] CoveredTrimmers { get; set; } = new CoveredTrimmer[0];

        [XmlElement("Implicit", typeof(ImplicitTransferrableAction))]
        [XmlElement("Explicit", typeof(ExplicitTransferrableAction))]
        public object Item { get; set; }
    }

    public class CoveredTrimmer
    {
        [XmlAttribute("Path")]
        public string Path { get; set; }
    }

    public class ImplicitTransferrableAction
    {
        [XmlAttribute("Type")]
        public ActionType Type { get; set; }

        [XmlAttribute("Scope")]
        public ScopeType Scope { get; set; }
    }

    public class ExplicitTransferrableAction
    {
        [XmlAttribute("Type")]
        public ActionType Type { get; set; }

        [XmlAttribute("Scope")]
        public ScopeType Scope { get; set; }
    }

    /// <summary>
    /// Direct: the covered trimmers are copied as they are; Explicit: the transformer of that name does the transfer.
    /// </summary>
    public enum ActionType
    {
        Direct,
        Explicit,
    }

    public enum ScopeType
    {
        General,
        Program,
    }
}
