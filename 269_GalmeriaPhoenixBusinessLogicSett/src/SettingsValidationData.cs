/*
 * Root of the XML settings: a list of scopes whose item elements map to GeneralScope or
 * ProgramScope.
 */
using System.Xml.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.SettingsValidationEngine
{    
    public class SettingsValidationData
    {
        [XmlArray("ProdRegsScopes")]
        [XmlArrayItem(typeof(GeneralScope))]
        [XmlArrayItem(typeof(ProgramScope))]
        public ProdRegsScope[] ProdRegsScopes { get; set; }
    }
}
