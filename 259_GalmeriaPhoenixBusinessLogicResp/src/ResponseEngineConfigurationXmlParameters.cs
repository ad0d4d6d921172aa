/*
 * Carries the XML root element that is handed to the configuration factory delegate.
 */
using System.Xml.Linq;

namespace Galmeria.Phoenix.BusinessLogic.ResponseEngine
{
    internal class ResponseEngineConfigurationXmlParameters
    {
        public XElement RootElement { get; set; }
    }
}
