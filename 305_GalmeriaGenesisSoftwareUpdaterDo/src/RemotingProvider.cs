using System;
using System.Collections;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.Serialization.Formatters;
using Galmeria.Genesis.SoftwareUpdater.Common;

namespace Galmeria.Genesis.SoftwareUpdater.DownloadService
{
    /// <summary>
    /// Creates an inter-process communication channel for access to an object and
    /// registers that channel.  Then marshals the remote stateful object
    /// specifying that clients can create instances of the type.
    /// </summary>
    public class RemotingProvider
    {
        /// <summary>
        /// The download manager
        /// </summary>
        private IBitsManager downloadManager;

        /// <summary>
        /// The properties
        /// </summary>  
        private IDictionary properties;

        /// <summary>
        /// The server provider
        /// </summary>
        private IServerChannelSinkProvider serverProvider;

        /// <summary>
        /// Initializes a new instance of the <see cref="RemotingProvider"/> class.
        /// </summary>
        /// <param name="newDownloadManager">The new download manager.</param>
        public RemotingProvider(IBitsManager newDownloadManager)
        {
            this.downloadManager = newDownloadManager;

            this.properties = new Hashtable();
            this.properties["name"] = "downloaderChannel";
            this.properties["portName"] = Config.DownloaderServerPortName;

            // Specifies that the pipe is not opened for exclusive use
            this.properties["exclusiveAddressUse"] = false;

            // Specifies that local users can connect
            this.properties["authorizedGroup"] = GetLocalizedUserGroupEveryone();

            // Create the server formatter sink provider
            this.serverProvider = new BinaryServerFormatterSinkProvider
            {
                TypeFilterLevel = TypeFilterLevel.Low
            };
        }

        /// <summary>
        /// Gets the localized user group everyone.
        /// </summary>
        /// <returns></returns>
        private static string GetLocalizedUserGroupEveryone()
        {
            var everyone = new System.Security.Principal.SecurityIdentifier(
                System.Security.Principal.WellKnownSidType.WorldSid, null);

            return everyone
                .Translate(typeof(System.Security.Principal.NTAccount))
                .Value;
        }

        /// <summary>
        /// Registers the channel.
        /// </summary>
        public void RegisterChannel()
        {
            // Register the server channel; it also carries the callbacks to the client's gateway, as Mono
            // names every IPC channel "unix" and refuses to register a separate client channel.
            ChannelServices.RegisterChannel(
                new IpcChannel(this.properties, null, this.serverProvider),
                false);

            // Expose an object for remote calls: Marshal below publishes the instance as the singleton at
            // this URI (a well-known service type registered first takes the URI on Mono, and Marshal then fails).

            // Register as an available service with the name DownloadManager.rem
            RemotingServices.Marshal(this.downloadManager as MarshalByRefObject, "DownloadManager.rem");

            // Subscribe
            this.downloadManager.DownloadComplete += downloadManager_DownloadComplete;
            this.downloadManager.DownloadError += downloadManager_DownloadError;
        }

        public void UnregisterChannel()
        {
            // Unsubscribe
            this.downloadManager.DownloadComplete -= downloadManager_DownloadComplete;
            this.downloadManager.DownloadError -= downloadManager_DownloadError;

            // Unregister the server channel
            ChannelServices.UnregisterChannel(
                ChannelServices.GetChannel(this.properties["name"] as string));
        }

        /// <summary>
        /// Handles the download error of the download manager.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="Galmeria.Genesis.SoftwareUpdater.Common.DownloadErrorEventArgs"/> instance containing the event data.</param>
        /// <exception cref="Galmeria.Genesis.SoftwareUpdater.Common.DownloadServiceException"></exception>
        private void downloadManager_DownloadError(object sender, DownloadErrorEventArgs args)
        {
            try
            {
                // This code is submitted from a service, but the gateway is running 
                // in the client application (and is not bound as a service we can connect to). 
                // Register a channel to the client side gateway. In order to communicate between to processes.
                if (RemotingConfiguration.IsWellKnownClientType(typeof(DownloadServiceGateway)) == null)
                {
                    RemotingConfiguration.RegisterWellKnownClientType(
                        typeof(DownloadServiceGateway),
                        string.Format(
                        System.Globalization.CultureInfo.InvariantCulture,
                            "ipc://{0}/DownloadServiceGateway.rem",
                        Config.DownloaderClientPortName));
                }

                // Reports back the error
                var gateway = new DownloadServiceGateway(); // a call straight on 'new' skips Mono's proxy check
                gateway.DownloadManagerError(args);
            }
            catch (RemotingException error)
            {
                throw new DownloadServiceException("Download error", error);
            }
        }

        /// <summary>
        /// Handles the download completion of the download manager.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="Galmeria.Genesis.SoftwareUpdater.Common.DownloadCompleteEventArgs"/> instance containing the event data.</param>
        /// <exception cref="Galmeria.Genesis.SoftwareUpdater.Common.DownloadServiceException"></exception>
        private void downloadManager_DownloadComplete(object sender, DownloadCompleteEventArgs e)
        {
            try
            {
                // This code is submitted from a service, but the gateway is running 
                // in the client application (and is not bound as a service we can connect to). 
                // Register a channel to the client side gateway. In order to communicate between to processes.
                if (RemotingConfiguration.IsWellKnownClientType(typeof(DownloadServiceGateway)) == null)
                {
                    RemotingConfiguration.RegisterWellKnownClientType(
                        typeof(DownloadServiceGateway),
                        string.Format(
                        System.Globalization.CultureInfo.InvariantCulture,
                        "ipc://{0}/DownloadServiceGateway.rem",
                        Config.DownloaderClientPortName));
                }

                // Callback so the client application knows.
                var gateway = new DownloadServiceGateway(); // a call straight on 'new' skips Mono's proxy check
                gateway.DownloadingComplete(e);
            }
            catch (RemotingException error)
            {
                throw new DownloadServiceException("Download complete, error", error);
            }
        }
    }
}
