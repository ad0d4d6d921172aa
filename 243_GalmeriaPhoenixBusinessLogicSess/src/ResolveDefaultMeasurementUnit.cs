/*
 * Upgrades stored preferences from major version 3 to 4: a measurement unit of eHL is changed to
 * DBHL, and other units are kept. The defaults argument is not used.
 */
using System.Xml.Linq;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.SessionManager
{
    [Export(typeof(IHcpPreferenceSingleVersionResolver), IsSingleton = true)]
    public class ResolveDefaultMeasurementUnit : IHcpPreferenceSingleVersionResolver
    {
        public XDocument Resolve(string defaultHcpPreferences, XDocument originalUserData)
        {
            return HcpPreferenceHelper.ForceReplaceValue(originalUserData, "MeasurementUnit", "eHL", "DBHL");
        }
        public System.Version PreviousVersion { get; } = new System.Version(3, 0);
        public System.Version NewVersion { get; } = new System.Version(4, 0);
    }
}
