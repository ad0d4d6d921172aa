/*
 * Exposes a remote download manager through IDownloadServiceFacade. The first constructor opens
 * one IPC channel for the process and maps BitsManager to the service's URL; each instance then
 * publishes a gateway object for callbacks and creates a BitsManager, which resolves to a remoting
 * proxy. Every job call first makes sure the updater Windows service is running, then forwards to
 * the proxy and wraps RemotingException as DownloadServiceException. Completion and error events
 * raised on the gateway are raised again with the facade as sender.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Security.Principal;
using System.ServiceProcess;
using Galmeria.Genesis.SoftwareUpdater.Common;

namespace Galmeria.Genesis.SoftwareUpdater.DownloadServiceFacade
{
    public class BitsDownloadServiceFacade : IDownloadServiceFacade
    {
        /// <summary>
        /// Published on the channel so the service can call back into this process; its two events
        /// are forwarded to this facade's subscribers.
        /// </summary>
        private DownloadServiceGateway serviceGateway;
        /// <summary>
        /// Static, so the channel and client type are registered once per process; set only after
        /// both registrations succeed, so a constructor after a failed Configure tries again.
        /// </summary>
        private static bool configured;
        /// <summary>
        /// Holds a remoting proxy to the service's DownloadManager.rem object, because Configure
        /// registers BitsManager as a well-known client type before the constructor creates one.
        /// </summary>
        private IBitsManager bitsManager;

        /// <summary>
        /// An InvalidOperationException, which ServiceController raises when it cannot query the
        /// named service, counts as running, so callers skip the start attempt and go straight to
        /// the remote call.
        /// </summary>
        private static bool ServiceStarted
        {
            get
            {
                try
                {
                    using (var controller = new ServiceController(Config.UpdaterServiceName))
                    {
                        return controller.Status == ServiceControllerStatus.Running;
                    }
                }
                catch (InvalidOperationException)
                {
                    return true;
                }
                catch (NotImplementedException)
                {
                    // No service control manager to ask (Mono): the service is started by hand.
                    return true;
                }
            }
        }

        public BitsDownloadServiceFacade()
        {
            try
            {
                // Configure must run before new BitsManager(); without the client type
                // registration the constructor would build a local object, not a proxy.
                if (!configured)
                {
                    Configure();
                }

                serviceGateway = new DownloadServiceGateway();
                // Uses the same fixed URI for every instance, on the channel opened in Configure.
                RemotingServices.Marshal(serviceGateway, "DownloadServiceGateway.rem");
                bitsManager = new BitsManager();

                serviceGateway.DownloadingError += serviceGateway_DownloadingError;
                serviceGateway.DownloadIsComplete += serviceGateway_DownloadIsComplete;
            }
            catch (InvalidOperationException e)
            {
                // Remoting setup failures reach callers only as DownloadServiceException, with the
                // original as inner exception.
                throw new DownloadServiceException("Error when initializing remoting connection to the download service.", e);
            }
        }

        private static void Configure()
        {
            IDictionary clientChannelConfig = new Hashtable();
            clientChannelConfig["name"] = "clientChannel";
            clientChannelConfig["portName"] = Config.DownloaderClientPortName;
            // Lets the pipe named by portName be shared instead of held exclusively.
            clientChannelConfig["exclusiveAddressUse"] = false;
            // Limits which accounts may connect to the served side of the channel; here the
            // localized Everyone group.
            clientChannelConfig["authorizedGroup"] = GetLocalizedUserGroupEveryone();

            try
            {
                var serverProvider = new BinaryServerFormatterSinkProvider();
                // Restricts the formatter to the low deserialization level for calls coming in to
                // the gateway.
                serverProvider.TypeFilterLevel = System.Runtime.Serialization.Formatters.TypeFilterLevel.Low;
                // One channel both serves the gateway and calls the service: Mono names every IPC channel
                // "unix" and refuses to register the separate client channel a call would need.
                ChannelServices.RegisterChannel(new IpcChannel(clientChannelConfig, null, serverProvider), false);
                RemotingConfiguration.RegisterWellKnownClientType(typeof(BitsManager), string.Format(CultureInfo.InvariantCulture, @"ipc://{0}/DownloadManager.rem", Config.DownloaderServerPortName));
                configured = true;
            }
            catch (IdentityNotMappedException e)
            {
                throw new DownloadServiceException("Registration of Remoting channel failed", e);
            }
        }

        /// <summary>
        /// The Everyone group's name depends on the system language, so it is found by translating
        /// the well-known world SID rather than written as a literal.
        /// </summary>
        private static string GetLocalizedUserGroupEveryone()
        {
            var var = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
            var nt = var.Translate(typeof(NTAccount));
            return nt.Value;
        }

        /// <summary>
        /// Every job method follows this order: start the service if needed, forward to the proxy,
        /// wrap RemotingException with the job attached; ServiceNotRunningException from the start
        /// attempt passes through unwrapped.
        /// </summary>
        public DownloadJob StartNewJob(DownloadJob job)
        {
            if (!ServiceStarted)
            {
                StartDownloadService();
            }

            try
            {
                return bitsManager.StartNewJob(job);
            }
            catch (RemotingException e)
            {
                throw new DownloadServiceException("Could not start the new download job", e, job);
            }
        }

        public DownloadJob CancelJob(DownloadJob job)
        {
            if (!ServiceStarted)
            {
                StartDownloadService();
            }

            try
            {
                return bitsManager.CancelJob(job);
            }
            catch (RemotingException e)
            {
                throw new DownloadServiceException("Could not cancel download job", e, job);
            }
        }

        public DownloadJob UpdateJob(DownloadJob job)
        {
            if (!ServiceStarted)
            {
                StartDownloadService();
            }

            try
            {
                return bitsManager.UpdateJob(job);
            }
            catch (RemotingException e)
            {
                throw new DownloadServiceException("Could not update job", e, job);
            }
        }

        public DownloadJob ResumeJob(DownloadJob job)
        {
            if (!ServiceStarted)
            {
                StartDownloadService();
            }

            try
            {
                return bitsManager.ResumeJob(job);
            }
            catch (RemotingException e)
            {
                throw new DownloadServiceException("Could not resume download job", e, job);
            }
        }

        public double GetDownloadProgress(DownloadJob job)
        {
            // Fetches fresh transfer counts from the service before computing.
            job = UpdateJob(job);

            double downloadProgress = 0;

            var progress = job.JobProgress;
            // A zero total returns 0 instead of dividing; for example 512 of 2048 bytes gives 25.
            if (progress.BytesTotal != 0)
            {
                var bytesDownloaded = (double)progress.BytesTransferred;
                var bytesTotal = (double)progress.BytesTotal;
                downloadProgress = (bytesDownloaded / bytesTotal) * 100;
                // Math.Round rounds halves to even, so 12.5 becomes 12 and 13.5 becomes 14.
                downloadProgress = Math.Round(downloadProgress);
            }

            return downloadProgress;
        }

        public void CancelAllJobs()
        {
            if (!ServiceStarted)
            {
                StartDownloadService();
            }

            try
            {
                bitsManager.CancelAllJobs();
            }
            catch (RemotingException e)
            {
                // No job is attached because the call covers all jobs.
                throw new DownloadServiceException("Could not cancel jobs", e);
            }
        }

        /// <summary>
        /// Checks if the Updater Service is running.
        /// If the service is not running we will try to start it again.
        /// </summary>
        /// <returns>True if we the Updater Service is running - returns False if we cannot start the service.</returns>
        public bool IsServiceRunning()
        {
            // Unlike ServiceStarted, an InvalidOperationException from reading the status is not
            // caught here; only a failed start, reported as ServiceNotRunningException, gives
            // false.
            try
            {
                using (var controller = new ServiceController(Config.UpdaterServiceName))
                {
                    if (controller.Status != ServiceControllerStatus.Running)
                    {
                        StartDownloadService();
                    }

                    // Returns true after a successful start without reading the status again.
                    return true;
                }
            }
            catch (ServiceNotRunningException)
            {
                return false;
            }
            catch (NotImplementedException)
            {
                // No service control manager to ask (Mono): the service is started by hand.
                return true;
            }
        }


        /// <summary>
        /// Raised with this facade as sender when the service reports a finished download through
        /// the gateway.
        /// </summary>
        public event EventHandler<DownloadCompleteEventArgs> DownloadComplete;

        /// <summary>
        /// Raised with this facade as sender when the service reports a download failure through
        /// the gateway.
        /// </summary>
        public event EventHandler<DownloadErrorEventArgs> DownloadError;


        /// <summary>
        /// Blocks up to 10 seconds for the Running state; an InvalidOperationException from reading
        /// the status or starting becomes ServiceNotRunningException.
        /// </summary>
        private static void StartDownloadService()
        {
            try
            {
                using (var controller = new ServiceController(Config.UpdaterServiceName))
                {
                    if (controller.Status != ServiceControllerStatus.Running)
                    {
                        controller.Start();
                        controller.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromMilliseconds(10000));
                    }
                }
            }
            catch (InvalidOperationException e)
            {
                throw new ServiceNotRunningException(string.Format(CultureInfo.InvariantCulture, "Unable to start Updater Service."), e);
            }
        }

        private void serviceGateway_DownloadIsComplete(object sender, DownloadCompleteEventArgs e)
        {
            // Replaces the gateway with the facade as sender; with no subscribers the notification
            // is dropped.
            DownloadComplete?.Invoke(this, e);
        }

        private void serviceGateway_DownloadingError(object sender, DownloadErrorEventArgs e)
        {
            DownloadError?.Invoke(this, e);
        }
    }
}
