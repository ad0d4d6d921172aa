/*
 * Upgrades stored preferences from major version 2 to 3: a child default rationale still holding
 * the NALNL2 value is switched to DSL50aPaed, and any other value is kept. The defaults argument
 * is not used.
 */
using System.Xml.Linq;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.SessionManager
{
    [Export(typeof(IHcpPreferenceSingleVersionResolver), IsSingleton = true)]
    public class ResolveDefaultChildRationaleToDSL : IHcpPreferenceSingleVersionResolver
    {
        public XDocument Resolve(string defaultHcpPreferences, XDocument originalUserData)
        {
            return HcpPreferenceHelper.ForceReplaceValue(originalUserData, "ChildDefaultRationale", "FVM.FittingRationale.NALNL2", "FVM.FittingRationale.DSL50aPaed");
        }
        public System.Version PreviousVersion { get; } = new System.Version(2, 0);
        public System.Version NewVersion { get; } = new System.Version(3, 0);
    }
}
