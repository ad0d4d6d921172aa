/*
 * Layout entry for an overlay that adds the condition type, read from the Type XML attribute.
 */
using System.Diagnostics;
using System.Xml.Serialization;

namespace Galmeria.Phoenix.CommonUI.Support
{
    [DebuggerDisplay("Id={" + nameof(StateEntityLayout.Id) + "}")]
    public class OverlayEntityLayout : StateEntityLayout
    {
        [XmlAttribute("Type")]
        public OverlayConditionType ConditionType { get; set; }
    }
}
