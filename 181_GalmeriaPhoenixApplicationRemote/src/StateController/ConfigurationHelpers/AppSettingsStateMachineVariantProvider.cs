/*
 * Reads the "RemoteAssistanceVariant" app setting on each get, and returns "Default" when the
 * setting is missing or empty.
 */
using System.Configuration;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.Application.RemoteAssistance.StateController.ConfigurationHelpers
{
    [Export(typeof(IStateMachineVariantProvider), IsSingleton = true)]
    public class AppSettingsStateMachineVariantProvider : IStateMachineVariantProvider
    {
        private const string SettingsKey = "RemoteAssistanceVariant";
        public string Variant
        {
            get
            {
                var variant = ConfigurationManager.AppSettings.Get(SettingsKey);

                if (string.IsNullOrEmpty(variant))
                {
                    return "Default";
                }

                return variant;
            }
        }
    }
}
