/*
 * Holds the TechLevel elements under a Configuration root and looks up the level for an instrument
 * model, returning an empty description when no level lists that model.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.Xml.Serialization;
using Galmeria.Phoenix.BusinessLogic.DemoFlex;

namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.DemoFlex
{
    [XmlRoot("Configuration"), DataContract]
    public class TechnologyLevelDetailsCollection
    {
        [XmlElement("TechLevel"), DataMember]
        public TechnologyLevelDescription[] TechLevels { get; set; }

        [OperationContract]
        public TechnologyLevelDescription GetTechLevel(string internalInstrumentModel)
        {
            // The match is exact and case-sensitive against the trimmed keys; if several levels
            // list the model, the first in document order wins.
            var result = TechLevels.FirstOrDefault(x => x.InstrumentKeys.Contains(internalInstrumentModel));
            // The fallback has a null key string and a null Properties list.
            return result ?? new TechnologyLevelDescription();
        }
    }
}
