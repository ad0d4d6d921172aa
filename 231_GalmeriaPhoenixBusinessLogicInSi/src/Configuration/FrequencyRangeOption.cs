/*
 * One frequency range option as XML: the element text names the FvmVariant, and the LowerLimit and
 * UpperLimit attributes give its range.
 */
using System.Xml.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.InSituAudiometryEngine.Configuration
{
    public sealed class FrequencyRangeOption
    {
        [XmlText]
        public string? FvmVariant { get; set; }
        [XmlAttribute]
        public double LowerLimit { get; set; }
        [XmlAttribute]
        public double UpperLimit { get; set; }
    }
}
