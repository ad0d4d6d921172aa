/*
 * Returns a stable installation GUID stored as a string preference. If the stored value is missing
 * or does not parse, a new GUID is generated and saved, so later calls return that same value.
 */
using System;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.Application.RemoteAssistance.InstallationId
{
    [Export(typeof(IRemoteAssistanceInstallationIdProvider), IsSingleton = true)]
    public class RemoteAssistanceInstallationIdProvider : IRemoteAssistanceInstallationIdProvider
    {
        private readonly Lazy<IPreferenceManager> preferenceManager;

        [ImportingConstructor]
        public RemoteAssistanceInstallationIdProvider(Lazy<IPreferenceManager> preferenceManager)
        {
            this.preferenceManager = preferenceManager;
        }

        /// <summary>
        /// Guid.TryParse fails on null or malformed text. The replacement is written back as a
        /// string in the format Guid.ToString produces, which parses again on the next call.
        /// </summary>
        public Guid GetInstallationId()
        {
            if (!Guid.TryParse(
                preferenceManager.Value.GetPreference<string>(RemoteAssistanceConstants.InstallationIdPreferencePath),
                out var installationId))
            {
                installationId = Guid.NewGuid();
                preferenceManager.Value.SetPreference(RemoteAssistanceConstants.InstallationIdPreferencePath, installationId.ToString());
            }

            return installationId;
        }
    }
}
