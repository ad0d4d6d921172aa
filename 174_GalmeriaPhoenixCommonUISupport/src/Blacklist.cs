/*
 * XML root element named Blacklist that reuses the ConditionsLayout lists and adds no members.
 */
using System;
using System.Xml.Serialization;

namespace Galmeria.Phoenix.CommonUI.Support
{
    [Serializable]
    [XmlRoot(ElementName = "Blacklist")]
    public class Blacklist : ConditionsLayout
    {
    }
}
