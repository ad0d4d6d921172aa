/*
 * Hosts the download manager as a Windows service. Main runs one UpdaterHostService, whose
 * constructor wraps a new BitsManager in a RemotingProvider. OnStart publishes the manager over
 * the IPC channel. OnStop removes the event handlers and the channel, so a start must come before
 * a stop.
 */
using System.ComponentModel;
using System.Security;
using System.ServiceProcess;
using Galmeria.Genesis.SoftwareUpdater.Common;

namespace Galmeria.Genesis.SoftwareUpdater.DownloadService
{
    public class UpdaterHostService : ServiceBase
    {
        private RemotingProvider remotingProvider;
        private IContainer components;

        public UpdaterHostService()
        {
            InitializeComponent();

            this.remotingProvider = new RemotingProvider(new BitsManager());
            // This runs after InitializeComponent, so the configured name replaces the literal
            // service name set there.
            ServiceName = Config.DownloadServiceName;
        }

        protected override void OnStart(string[] args)
        {
            this.remotingProvider.RegisterChannel();
        }

        protected override void OnStop()
        {
            this.remotingProvider.UnregisterChannel();
        }

        [SecurityCritical]
        public override object InitializeLifetimeService()
        {
            // Returning null gives this object an unlimited remoting lease, so it is never
            // collected for lease expiry.
            return null;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.CanStop = true;
            this.CanPauseAndContinue = true;
            this.CanShutdown = true;
            this.ServiceName = "GenesisDownloadService";
        }
    }

    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main()
        {
            var servicesToRun = new ServiceBase[] {new UpdaterHostService()};
            ServiceBase.Run(servicesToRun);
        }
    }
}
