/*
 * Holds XML-serializable trimmer defaults: a configurable trimmer keeps separate lists for speech,
 * noise and auto-fit, a constant one keeps a single default, and each value flags whether it is
 * current.
 */
using System.Xml.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.RealEarMeasurement
{
    public class ConfigurableRemTrimmer : RemTrimmer
    {
        public DefaultValue[] DefaultValuesSpeech { get; set; }

        public DefaultValue[] DefaultValuesNoise { get; set; }

        public DefaultValue[] DefaultValuesAutoFit { get; set; }
    }

    public class ConstantRemTrimmer : RemTrimmer
    {
        public DefaultValue DefaultValue { get; set; }
    }

    public class DefaultValue
    {
        [XmlAttribute("IsCurrentValue")]
        public bool IsCurrentValue { get; set; }

        [XmlText]
        public string Value { get; set; }
    }
}
