/*
 * Exported through MEF as the "Streamer1" IFirmwareUpgrade, this loads an upgrade package from a
 * path and builds the ordered upgrade flows for it. It runs those flows on a long-running
 * background task, so ProgramFirmware returns before the device is written. Progress is derived
 * from the flows' estimated durations and raised through ProgressChanged. The outcome arrives only
 * through UploadSucceeded or UploadFailed, and the failure text is also kept for ErrorMessage. A
 * continuation disposes the package once the task ends.
 */
namespace Galmeria.Cosmos.Streamer1
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;

    [Export("Streamer1", typeof(IFirmwareUpgrade))]
    internal class Streamer1FirmwareUpgrade : IFirmwareUpgrade
    {
        [Import]
        private StreamerUpgradeProtocolFacade protocolFacade { get; set; }

        [Import]
        private Streamer1Device device { get; set; }

        /// <summary>
        /// The background task sets this on failure and ErrorMessage reads it. It is cleared only
        /// after a package loads, so a failed load leaves the earlier text in place.
        /// </summary>
        private string errorMessage = string.Empty;

        public string ErrorMessage()
        {
            return this.errorMessage;
        }

        public bool ProgramFirmware(string sPackagePath)
        {
            UpgradePackage package = this.LoadUpgradePackage(sPackagePath);
            if (package == null)
            {
                return false;
            }

            this.errorMessage = string.Empty;

            // ToList runs the lazy iterator once. RunUpgradeFlow enumerates the sequence again
            // through Skip and Sum, and each new enumeration of the iterator would build fresh
            // flow objects.
            IEnumerable<FlowBase> upgradeFlow = StreamerUpgradeFlowCreator.CreateFullUpgradeFlow(this.device, this.protocolFacade, package)
                .ToList();

            // True means only that the package loaded and the task started. RunUpgradeFlow catches
            // every exception, so the continuation still gets to dispose the package.
            Task.Factory.StartNew(() => this.RunUpgradeFlow(upgradeFlow), TaskCreationOptions.LongRunning)
                .ContinueWith(_ => package.Dispose());

            return true;
        }

        private UpgradePackage LoadUpgradePackage(string sPackagePath)
        {
            try
            {
                BluetoothSettings knownSettings = new BluetoothSettings();
                knownSettings.LoadKnownBluetoothSettings();

                var package = UpgradePackage.Load(new FileInfo(sPackagePath), knownSettings);

                return package;
            }
            catch (Exception e)
            {
                // Package-format, argument and invalid-data errors become null, including those
                // that Load wraps as ArgumentException; any other exception propagates.
                if ((e is StreamerFirmwareUpgradePackageException) || (e is ArgumentException) || (e is InvalidDataException))
                {
                    return null;
                }
                else
                {
                    throw;
                }
            }
        }

        public bool ValidateFirmware(string sPackagePath)
        {
            // A using statement accepts a null package and then skips Dispose. Images loaded for
            // the check are released at once.
            using (var package = this.LoadUpgradePackage(sPackagePath))
            {
                return package != null;
            }
        }

        /// <summary>
        /// Each event starts with an empty handler so it can be raised without a null check.
        /// </summary>
        public event EventHandler<FirmwareProgressEventArgs> ProgressChanged = (_, __) => { };

        public event EventHandler UploadSucceeded = (_, __) => { };

        public event EventHandler<UpgradeFailedEventArgs> UploadFailed = (_, __) => { };

        private void RunUpgradeFlow(IEnumerable<FlowBase> upgradeFlow)
        {
            try
            {
                int totalEstimatedDuration = EstimateDuration(upgradeFlow);
                IEnumerable<FlowBase> remainingFlows = upgradeFlow;

                foreach (FlowBase flow in upgradeFlow)
                {
                    // remove the current activity from the list, to calculate the estimated time without this one
                    remainingFlows = remainingFlows.Skip(1);

                    // Progress inside a flow counts that flow's own remaining time plus the
                    // estimates of all later flows. Example: with durations 10, 20 and 30 (total
                    // 60) and 5 left in the second flow, remaining is 5 + 30 = 35, and the
                    // percentage is round(100 * 25 / 60) = 42.
                    flow.FlowProgressChanged += (_, e) =>
                        this.CalculateAndFireProgress(totalEstimatedDuration, e.RemainingTime + EstimateDuration(remainingFlows));

                    try
                    {
                        flow.Execute();

                        // After the last flow the remaining estimate is 0, which gives 100
                        // percent.
                        this.CalculateAndFireProgress(totalEstimatedDuration, EstimateDuration(remainingFlows));
                    }
                    catch (Streamer1FirmwareUpgradeFlowException e)
                    {
                        // A flow failure ends the run, so later flows never execute and
                        // UploadSucceeded is not raised.
                        this.errorMessage = "A Streamer1FirmwareUpgradeFlowException occured during the execution of" + flow.GetType().Name;
                        this.UploadFailed(this, new UpgradeFailedEventArgs() { sErrorMessage = this.errorMessage, eException = e });
                        return;
                    }
                    catch (StreamerFirmwareUpgradePackageException e)
                    {
                        this.errorMessage = "A StreamerFirmwareUpgradePackageException occured during the execution of" + flow.GetType().Name;
                        this.UploadFailed(this, new UpgradeFailedEventArgs() { sErrorMessage = this.errorMessage, eException = e });
                        return;
                    }
                }

                this.UploadSucceeded(this, EventArgs.Empty);
            }
            catch (Exception e)
            {
                this.errorMessage = "An unhandled exception occured during the upgrade";
                this.UploadFailed(this, new UpgradeFailedEventArgs() { sErrorMessage = this.errorMessage, eException = e });
            }
        }

        public void CalculateAndFireProgress(int totalDuration, int remainingTime)
        {
            // The float cast keeps the fraction before rounding. TimeSpan takes remainingTime as
            // milliseconds.
            int percentage = (int)Math.Round(100 * (totalDuration - remainingTime) / (float)totalDuration);

            this.ProgressChanged(this,
                new FirmwareProgressEventArgs()
                    { Percentage = percentage, TimeRemaining = new TimeSpan(0, 0, 0, 0, remainingTime) });
        }

        private static int EstimateDuration(IEnumerable<FlowBase> upgradeFlow)
        {
            return upgradeFlow.Select(flow => flow.EstimatedDuration).Sum();
        }

        public event EventHandler<EventArgs<DeviceIntegrity>> ReportDeviceIntegrity = (_, __) => { };

        public void QueryDeviceIntegrity()
        {
            // Application mode reports Good, and every other mode reports Bad.
            if (this.protocolFacade.GetMode() == Mode.Application)
            {
                this.ReportDeviceIntegrity(this, new EventArgs<DeviceIntegrity>(DeviceIntegrity.Good));
            }
            else
            {
                this.ReportDeviceIntegrity(this, new EventArgs<DeviceIntegrity>(DeviceIntegrity.Bad));
            }
        }

        public void ReconnectNotification()
        {
        }
    }
}
