/*
 * Upgrades stored preferences from major version 1 to 2: a default language of en-US is reset to
 * None, and any other language is kept. The defaults argument is not used.
 */
using System;
using System.Xml.Linq;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.SessionManager
{
    [Export(typeof(IHcpPreferenceSingleVersionResolver), IsSingleton = true)]
    public class ResolveDefaultLanguage : IHcpPreferenceSingleVersionResolver
    {
        public XDocument Resolve(string defaultHcpPreferences, XDocument originalUserData)
        {
            originalUserData = HcpPreferenceHelper.ForceReplaceValue(originalUserData, "DefaultLanguage", "en-US", "None");
            return originalUserData;
        }
        public System.Version PreviousVersion { get; } = new System.Version(1, 0);
        public System.Version NewVersion { get; } = new System.Version(2, 0);
    }
}
