/*
 * Abstract base for installers that install an update manifest into a folder and can resume from a
 * running process; it keeps a client reference that subclasses read through a protected property,
 * and clears it on disposal or finalization.
 */
using System;
using System.Diagnostics;
using Galmeria.Genesis.SoftwareUpdater.Common;

namespace Galmeria.Genesis.SoftwareUpdater.InstallationManager
{
    public abstract class InstallationExecuter: IDisposable
    {
        private IInstallationExecuterClient installationExecuterClient;

        protected InstallationExecuter(IInstallationExecuterClient client)
        {
            installationExecuterClient = client;
        }

        public abstract void Install(UpdateManifest manifest, string installationFolder);
        public abstract void ContinueInstallation(Process process);

        ~InstallationExecuter()
        {
            Dispose(false);
        }

        protected IInstallationExecuterClient InstallationExecuterClient => installationExecuterClient;

        #region IDisposable Members
        /// <summary>
        /// Both the finalizer and Dispose() end here; the flag is not checked, so the client
        /// reference is dropped either way.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            installationExecuterClient = null;
        }

        /// <summary>
        /// Dispose method.
        /// </summary>
        /// <remarks>Never throws an exception.</remarks>
        public void Dispose()
        {
            Dispose(true);
            // Skips the finalizer once disposal has run explicitly.
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
