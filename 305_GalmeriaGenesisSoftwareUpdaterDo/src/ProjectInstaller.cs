/*
 * Registers this executable as a Windows service that runs under the LocalSystem account and
 * starts automatically. The designer-style setup builds both installers with a literal name. The
 * constructor then replaces that name with the configured updater name.
 */
using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;
using Galmeria.Genesis.SoftwareUpdater.Common;

namespace Galmeria.Genesis.SoftwareUpdater.DownloadService
{
    /// <summary>
    /// The project installer.
    /// </summary>
    [RunInstaller(true)]
    public class ProjectInstaller : Installer
    {
        private IContainer components;
        private ServiceProcessInstaller serviceProcessInstaller1;
        private ServiceInstaller GenesisServiceInstaller;

        /// <summary>
        /// Initializes the ProjectInstaller class.
        /// </summary>
        public ProjectInstaller()
        {
            InitializeComponent();

            // These assignments must come after InitializeComponent, which creates the installer
            // and writes the literal names that they overwrite.
            GenesisServiceInstaller.DisplayName = Config.UpdaterServiceName;
            GenesisServiceInstaller.ServiceName = Config.UpdaterServiceName;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Both installers go into Installers, so installing registers the process account and the
        /// service together.
        /// </summary>
        private void InitializeComponent()
        {
            this.serviceProcessInstaller1 = new ServiceProcessInstaller();
            this.GenesisServiceInstaller = new ServiceInstaller();
            this.serviceProcessInstaller1.Account = ServiceAccount.LocalSystem;
            this.serviceProcessInstaller1.Password = null;
            this.serviceProcessInstaller1.Username = null;
            this.GenesisServiceInstaller.DisplayName = "GenesisUpdaterService";
            this.GenesisServiceInstaller.ServiceName = "GenesisUpdaterService";
            this.GenesisServiceInstaller.StartType = ServiceStartMode.Automatic;
            this.Installers.AddRange(new Installer[] { this.serviceProcessInstaller1, this.GenesisServiceInstaller });
        }
    }
}
