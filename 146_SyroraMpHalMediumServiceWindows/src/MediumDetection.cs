/*
 * Finds programming mediums on Windows and reports them to callers through callback handlers, both
 * on request and when USB devices come and go. A requested scan goes to a thorough or
 * duplicate-removing scan across every medium type the controller factory lists, or to a quick
 * scan that probes a fixed set of named configurations beside a USB device search. For each medium
 * type, configured properties are resolved and a controller is created, asked to detect devices,
 * and released. Each detected device is reported to the caller and then announced to every
 * registered availability listener. Scans and USB events share one semaphore, so only one of them
 * runs at a time and the others wait.
 */
using System;
using System.Buffers;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Syrora.MpHal.MediumDetectionManager;
using Syrora.MpHal.MediumService.Common;
using Syrora.MpHal.LoggingInterface;

namespace Syrora.MpHal.MediumService.Windows
{
    internal class MediumDetection : MediumDetectionBase, IMediumDetection, IDisposable
    {
        /// <summary>
        /// Compiled once in the constructor and used only by GetMediumName to pull the medium name
        /// out of a connection string.
        /// </summary>
        private readonly Regex extractMediumNameFromconnectionString;
        /// <summary>
        /// Created on first use of Value, so the USB handler and its native wrapper exist only once
        /// monitoring, an upgrade or a stop touches them.
        /// </summary>
        private readonly Lazy<UsbEventHandling> usbEventHandler;
        private readonly ILogger logger;
        private readonly IReleasableMediumControllerFactory mediumControllerFactory;
        private readonly IMediumPropertiesConfigurationProvider mediumPropertiesConfigurationProvider;
        private readonly IEmulatorConfiguration emulatorConfiguration;
        /// <summary>
        /// Listeners registered by StartMonitoringAvailableMediums; NotifyCallbacks sends every
        /// availability change to each of them in registration order.
        /// </summary>
        private readonly List<IMediumAvailabilityCallbackHandler> mediumAvailabilityCallbacks = new List<IMediumAvailabilityCallbackHandler>();
        /// <summary>
        /// Initial count 1, so SlowScan, QuickScan and UsbDetectEvent exclude one another; a second
        /// caller waits for the slot rather than being turned away.
        /// </summary>
        private readonly SemaphoreSlim scanningSemaphore = new SemaphoreSlim(1);

        internal MediumDetection(ILoggerProvider loggerProvider, IReleasableMediumControllerFactory mediumControllerFactory, IMediumPropertiesConfigurationProvider mediumPropertiesConfigurationProvider, IEmulatorConfiguration emulatorConfiguration)
        {
            // With a null provider the logger stays null, which is why every log call in this
            // class uses the null-conditional operator.
            logger = loggerProvider?.GetLogger(GetType().ToString());

            // Try to create log event handler for USB (P2P) events.
            usbEventHandler = new Lazy<UsbEventHandling>(
                () => new UsbEventHandling(
                    UsbDetectEvent,
                    new UsbEventHandle(new Win32NativeWrapper()),
                    loggerProvider));
            // The factory is used for listing medium types, creating controllers and releasing
            // them; every path that creates an extended controller here hands it back through
            // ReleaseAsync.
            this.mediumControllerFactory = mediumControllerFactory;
            this.mediumPropertiesConfigurationProvider = mediumPropertiesConfigurationProvider;
            this.emulatorConfiguration = emulatorConfiguration;

            // Case-insensitive; captures letters, digits and hyphens after "name=", so
            // "name=Noah-Link;serialNo=7;" yields "Noah-Link" and the serial part is ignored.
            extractMediumNameFromconnectionString = new Regex(@"(?i)name=([A-Za-z0-9\-]+)\;?", RegexOptions.Compiled);
        }

        /// <summary>
        /// Detects the mediums async.
        /// </summary>
        /// <param name="mediumDetectionCallbackHandler">IMediumDetectionCallbackHandler.</param>
        /// <param name="scanMethod">The type of scan to be same.</param>
        /// <param name="cts">The CTS.</param>
        public Task DetectMediumsAsync(IMediumDetectionCallbackHandler mediumDetectionCallbackHandler, ScanMethod scanMethod, CancellationTokenSource cts, params string[] mediums)
        {
            // With no handler there is nowhere to report results, so no scan is started and no
            // semaphore is taken.
            if (mediumDetectionCallbackHandler == null)
            {
                // This is necessary because DetectMediumsAsync(ptcs) reports via a callback and ptcs.Task cannot signal anything.
                return Task.CompletedTask;
            }

            logger?.Debug(() => FormattableString.Invariant($"Start medium scanning of type: {Enum.GetName(typeof(ScanMethod), scanMethod)}."), nameof(DetectMediumsAsync));

            // Thorough keeps every detected device, RemoveDuplicates asks controllers for one per
            // device, and Quick also asks for one per device but ignores cts and the mediums
            // filter.
            switch (scanMethod)
            {
                case ScanMethod.Thorough:
                    return SlowScan(mediumDetectionCallbackHandler, false, cts, mediums);
                case ScanMethod.RemoveDuplicates:
                    return SlowScan(mediumDetectionCallbackHandler, true, cts, mediums);
                case ScanMethod.Quick:
                    return QuickScan(mediumDetectionCallbackHandler, true);
                // This method is not async, so an unknown scan method throws to the caller
                // directly rather than inside a returned task.
                default:
                    var message = FormattableString.Invariant($"Scan method not implemented for {Enum.GetName(typeof(ScanMethod), scanMethod)}.");
                    throw new ArgumentOutOfRangeException(nameof(scanMethod), scanMethod, message);
            }
        }

        /// <summary>
        /// Reports Started, scans every non-HIPRO medium in parallel, then the HIPRO medium alone,
        /// and ends with exactly one of Cancelled, an error, or Finished from the continuation.
        /// Failures of single mediums are collected rather than stopping the others.
        /// </summary>
        private async Task SlowScan(IMediumDetectionCallbackHandler mediumDetectionCallbackHandler, bool onlyOneOfEachDevice, CancellationTokenSource cts, IEnumerable<string> mediums)
        {
            try
            {
                // Waits without a token, so a scan queued behind another scan or USB event cannot
                // be cancelled while it waits.
                await this.scanningSemaphore.WaitAsync().ConfigureAwait(false);
                mediumDetectionCallbackHandler.DetectStatusChanged(MediumDetectStatus.Started);

                // The loop uses cts.Token, so cancelling cts makes Parallel.ForEach stop handing
                // out mediums and throw OperationCanceledException.
                var parallelOptions = new ParallelOptions
                {
                    CancellationToken = cts.Token,
                    MaxDegreeOfParallelism = Environment.ProcessorCount
                };

                // Failures from parallel workers are gathered here, with cancellations kept apart,
                // and are only inspected after the whole scan task completes.
                var exceptions = new ConcurrentBag<Exception>();
                var cancelExceptions = new ConcurrentBag<Exception>();

                var mediumList = mediums?.ToList();

                // Taken once as an array, so the filter below and the later HIPRO lookup see the
                // same set.
                string[] controllerMediums = this.mediumControllerFactory.GetMediums().ToArray();
                // A null or empty filter scans every medium; otherwise only factory mediums that
                // appear in the filter by exact, case-sensitive match, so a filter of ["A","Z"]
                // against ["A","B"] scans only "A".
                IEnumerable<string> physicalMediums = (mediumList is not null && mediumList.Any())
                    ? controllerMediums.Where(s => mediumList.Contains(s))
                    : controllerMediums;

                // StartNew with an async lambda yields a Task of Task; Unwrap makes the
                // continuation wait for the whole lambda, including the HIPRO step, instead of
                // just its first await.
                await Task.Factory.StartNew(
                    async () =>
                    {
                        // Separate out any HIPRO mediums since they must be scanned sequentially
                        var physicalMediumList = physicalMediums.ToList();
                        // Matching is case-insensitive, so "HIPRO" and "Hipro" are both held back
                        // for the sequential step below.
                        var nonHiproMediums = physicalMediumList.Where(pm => !string.Equals(pm, "hipro", StringComparison.OrdinalIgnoreCase));

                        // Runs synchronously inside the long-running task and blocks it until
                        // every parallel medium is done or the loop is stopped.
                        Parallel.ForEach(nonHiproMediums, parallelOptions, (medium, loopState) =>
                        {
                            try
                            {
                                try
                                {
                                    if (!cts.IsCancellationRequested)
                                    {
                                        // Blocks the worker until the async scan finishes, because
                                        // the loop body is synchronous; any failure arrives
                                        // wrapped in an AggregateException.
                                        GetPhysicalMedium(medium, onlyOneOfEachDevice, mediumDetectionCallbackHandler, parallelOptions.CancellationToken).Wait();
                                    }
                                }
                                catch (AggregateException ae)
                                {
                                    // Flatten returns another AggregateException, so a
                                    // cancellation raised inside GetPhysicalMedium lands in
                                    // exceptions, not cancelExceptions; the continuation still
                                    // reports Cancelled because it checks cts before exceptions.
                                    throw ae.Flatten();
                                }
                            }
                            catch (OperationCanceledException e)
                            {
                                // Reached when OperationCanceledException is thrown directly
                                // rather than wrapped in an AggregateException.
                                cancelExceptions.Add(e);
                            }
                            catch (Exception ex)
                            {
                                exceptions.Add(ex);
                            }

                            // Stops the remaining iterations once cancellation is seen, so no new
                            // mediums are started after the current ones finish.
                            if (parallelOptions.CancellationToken.IsCancellationRequested)
                                loopState.Stop();
                        });

                        try
                        {
                            // The HIPRO medium is skipped once cancellation has been requested,
                            // even if the parallel part finished.
                            if (!cts.IsCancellationRequested)
                            {
                                // SingleOrDefault throws if more than one entry matches "hipro";
                                // that exception is caught below and counted like any other
                                // detection failure.
                                var medium = physicalMediumList.SingleOrDefault(pm => string.Equals(pm, "hipro", StringComparison.OrdinalIgnoreCase));
                                if (!string.IsNullOrEmpty(medium))
                                {
                                    await GetPhysicalMedium(medium, onlyOneOfEachDevice, mediumDetectionCallbackHandler, cts.Token).ConfigureAwait(false);
                                }
                            }
                        }
                        catch (OperationCanceledException e)
                        {
                            cancelExceptions.Add(e);
                        }
                        catch (Exception ex)
                        {
                            exceptions.Add(ex);
                        }
                    },
                    cts.Token,
                    TaskCreationOptions.LongRunning,
                    TaskScheduler.Current
                ).Unwrap().ContinueWith(task =>
                {
                    // Reached only when an exception escapes the lambda itself, such as the
                    // OperationCanceledException Parallel.ForEach throws on cancellation, since
                    // worker failures are caught into the bags.
                    if (task.IsFaulted)
                    {
                        string businessErrorId = ErrorIdMapping.Instance().GetBusinessErrorId(ErrorId.E500_IS_UNKNOWN_ERROR);
                        mediumDetectionCallbackHandler.DetectError(businessErrorId,
                            string.Format(CultureInfo.InvariantCulture, "An error has occurred during detection: {0}",
                                task.Exception?.Flatten().Message));
                        return;
                    }

                    // Any sign of cancellation wins over gathered errors, so a scan that was
                    // cancelled after some mediums failed still reports Cancelled.
                    if (task.IsCanceled || !cancelExceptions.IsEmpty || cts.IsCancellationRequested)
                    {
                        mediumDetectionCallbackHandler.DetectStatusChanged(MediumDetectStatus.Cancelled);
                    }
                    else if (!exceptions.IsEmpty)
                    {
                        string businessErrorId = ErrorIdMapping.Instance().GetBusinessErrorId(ErrorId.E500_IS_UNKNOWN_ERROR);
                        // cancelExceptions is empty in this branch, so the first message always
                        // comes from exceptions; only that one message is reported, though several
                        // mediums may have failed.
                        var allExceptions = exceptions.Concat(cancelExceptions);

                        var errorMessage = allExceptions.First().Message;
                        var englishMessage = FormattableString.Invariant($"An error has occurred during detection: {errorMessage}");
                        mediumDetectionCallbackHandler.DetectError(businessErrorId, englishMessage);
                    }
                    else
                    {
                        // Finished is sent only when nothing failed and nothing was cancelled.
                        mediumDetectionCallbackHandler.DetectStatusChanged(MediumDetectStatus.Finished);
                    }
                }, TaskScheduler.Default).ConfigureAwait(false);
            }
            catch
            {
                // Covers failures before or around the scan task, such as GetMediums throwing; the
                // handler hears Cancelled, and the exception still reaches the caller.
                mediumDetectionCallbackHandler.DetectStatusChanged(MediumDetectStatus.Cancelled);
                throw;
            }
            finally
            {
                // Runs on every path, so the next scan or USB event can take the slot.
                this.scanningSemaphore.Release();
            }
        }

        /// <summary>
        /// Starts a USB device search on the thread pool, then probes the named configurations one
        /// after another while it runs, and only then waits for the USB search. Each named probe
        /// has its own timeout and logs its own failures, so one slow or failing probe does not
        /// stop the rest.
        /// </summary>
        private async Task QuickScan(IMediumDetectionCallbackHandler mediumDetectionCallbackHandler, bool onlyOneOfEachDevice)
        {
            try
            {
                await this.scanningSemaphore.WaitAsync().ConfigureAwait(false);
                mediumDetectionCallbackHandler.DetectStatusChanged(MediumDetectStatus.Started);

                // Started before the configuration probes so the USB search overlaps with them;
                // its result is only awaited after the last probe.
                var usbBasedMediumsSearchTask = Task.Run(() => UsbMediumInfo.ScanUsbDevices(mediumDetectionCallbackHandler, onlyOneOfEachDevice, logger));
                string[] mediumControllerMediums = this.mediumControllerFactory.GetMediums().ToArray();

                // Each named probe only runs if the factory lists that exact name; the emulator
                // timeout is used for every probe here, not just the emulator ones.
                await this.GetPhysicalMediumForConfiguration(
                    mediumControllerMediums,
                    mediumDetectionCallbackHandler,
                    onlyOneOfEachDevice,
                    "TelririaProgrammer",
                    emulatorConfiguration.MaxTimeToDetectEmulatorMedium)
                .ConfigureAwait(false);

                await this.GetPhysicalMediumForConfiguration(
                    mediumControllerMediums,
                    mediumDetectionCallbackHandler,
                    onlyOneOfEachDevice,
                    "MediumAgent",
                    emulatorConfiguration.MaxTimeToDetectEmulatorMedium)
                .ConfigureAwait(false);

                // The four emulator configurations are probed only when the configuration reports
                // emulators installed; the two above are always probed.
                var hasEmulator = emulatorConfiguration.HasEmulatorsInstalled;
                if (hasEmulator)
                {
                    await this.GetPhysicalMediumForConfiguration(
                    mediumControllerMediums,
                    mediumDetectionCallbackHandler,
                    onlyOneOfEachDevice,
                    "TestService",
                    emulatorConfiguration.MaxTimeToDetectEmulatorMedium)
                    .ConfigureAwait(false);

                    await this.GetPhysicalMediumForConfiguration(
                    mediumControllerMediums,
                    mediumDetectionCallbackHandler,
                    onlyOneOfEachDevice,
                    "NoahLinkWirelessEmulator",
                    emulatorConfiguration.MaxTimeToDetectEmulatorMedium)
                    .ConfigureAwait(false);

                    await this.GetPhysicalMediumForConfiguration(
                        mediumControllerMediums,
                        mediumDetectionCallbackHandler,
                        onlyOneOfEachDevice,
                        "Hipro2Emulator",
                        emulatorConfiguration.MaxTimeToDetectEmulatorMedium)
                        .ConfigureAwait(false);

                    await this.GetPhysicalMediumForConfiguration(
                        mediumControllerMediums,
                        mediumDetectionCallbackHandler,
                        onlyOneOfEachDevice,
                        "JLinkEmulator",
                        emulatorConfiguration.MaxTimeToDetectEmulatorMedium)
                        .ConfigureAwait(false);
                }
                else
                {
                    logger?.Info("Skipping emulated mediums because the emulator assembly was not loaded", nameof(QuickScan));
                }

                try
                {
                    // Only failures of the USB search are reported to the handler here; failures
                    // of named probes were already logged and swallowed by
                    // GetPhysicalMediumForConfiguration.
                    await usbBasedMediumsSearchTask.ConfigureAwait(false);
                }
                catch (MediumException me)
                {
                    logger?.Error("Quickscan failed", me, nameof(QuickScan));
                    // Uses the exception's own business error id, while any other exception type
                    // is reported below with the generic unknown-error id.
                    mediumDetectionCallbackHandler.DetectError(me.BusinessErrorId, FormattableString.Invariant($"The quickscan failed: {me.Message}"));
                }
                catch (Exception e)
                {
                    logger?.Error("Quickscan failed", e, nameof(QuickScan));
                    mediumDetectionCallbackHandler.DetectError(ErrorIdMapping.Instance().GetBusinessErrorId(ErrorId.E500_IS_UNKNOWN_ERROR), FormattableString.Invariant($"The quickscan failed: {e.Message}"));
                }
                finally
                {
                    // Runs whether or not the USB search failed, so an error report is still
                    // followed by a Finished status; Cancelled is sent only when the USB search
                    // task itself ended cancelled.
                    mediumDetectionCallbackHandler.DetectStatusChanged(usbBasedMediumsSearchTask.IsCanceled ? MediumDetectStatus.Cancelled : MediumDetectStatus.Finished);
                }
            }
            finally
            {
                this.scanningSemaphore.Release();
            }
        }

        /// <summary>
        /// Probes one named configuration with a timeout and logs any failure instead of throwing,
        /// so QuickScan goes on to the next probe. The name must equal a factory medium exactly,
        /// with case mattering, unlike the HIPRO check in SlowScan.
        /// </summary>
        private async Task GetPhysicalMediumForConfiguration(string[] mediumControllerMediums, IMediumDetectionCallbackHandler mediumDetectionCallbackHandler, bool onlyOneOfEachDevice, string mediumConfigurationName, TimeSpan timeout)
        {
            try
            {
                var hasMedium = mediumControllerMediums.Any(medium => medium == mediumConfigurationName);
                if (hasMedium)
                {
                    // The source cancels itself after the timeout; disposing it when the probe
                    // ends releases its internal timer.
                    using (var cts = new CancellationTokenSource(timeout))
                    {
                        await this.GetPhysicalMedium(mediumConfigurationName, onlyOneOfEachDevice, mediumDetectionCallbackHandler, cts.Token).ConfigureAwait(false);
                    }
                }
            }
            catch (Exception e)
            {
                this.logger?.Error("Quickscan failed for " + mediumConfigurationName, e, nameof(this.GetPhysicalMediumForConfiguration));
            }
        }

        /// <summary>
        /// Resolves the configured properties for one medium type, has a controller of that type
        /// detect devices, and reports each device to the scan handler at once. Availability
        /// listeners are told about the same devices only after the whole loop, and only if the
        /// token was not cancelled by then.
        /// </summary>
        private async Task GetPhysicalMedium(
            string medium,
            bool onlyOneOfEachDevice,
            IMediumDetectionCallbackHandler mediumDetectionCallbackHandler,
            CancellationToken cancellationToken)
        {
            // Checked again before controller creation, because creating a controller is skipped
            // entirely once cancelled.
            if (cancellationToken.IsCancellationRequested)
            {
                return;
            }
            // Define a list that stores any mediums that have their availability changed (send callbacks later).
            var availabilityChangedNotifications = new List<ProgrammingMedium>();

            IReadOnlyCollection<MediumProperty> mediumProperties = mediumPropertiesConfigurationProvider.ResolveDetectionMediumProperties(medium);
            // A medium type without a configuration is skipped silently: no controller is created
            // and no callbacks are made.
            if (mediumProperties is null)
                return;
            // ToDictionary throws if two properties share a name, and the indexers below throw
            // KeyNotFoundException when ProgrammingMediumType, SupportsWireless or SupportsWired
            // is missing.
            IReadOnlyDictionary<string, MediumProperty> defaultMediumProperties = mediumProperties.ToDictionary(dp => dp.Name, dp => dp);

            // The controller is chosen by type, not by device, for example "Name=HiPro" for type
            // "HiPro"; the same controller detects every device of that type.
            string connectionId = "Name=" + defaultMediumProperties["ProgrammingMediumType"].ValueTyped<string>();
            MediumConnection connection = new MediumConnection(connectionId);
            logger?.Debug(() => "Connection string parameters: " + connectionId, nameof(GetPhysicalMedium));
            if (cancellationToken.IsCancellationRequested)
                return;
            IMediumController controller = mediumControllerFactory.Create(connection);
            // A controller that is not an IExtendedMediumController is neither used nor released,
            // and the medium yields no results.
            if (controller is IExtendedMediumController mediumController)
            {
                try
                {
                var mediums = await mediumController.DetectProgrammingDeviceAsync(onlyOneOfEachDevice, cancellationToken).ConfigureAwait(false);
                foreach (IDictionary<string, string> md in mediums)
                {
                    // Throws rather than returning, so a cancellation during the loop skips the
                    // listener notifications for devices already reported.
                    cancellationToken.ThrowIfCancellationRequested();
                    // A missing "Name" key yields a default pair with a null value, so the device
                    // falls back to the medium name.
                    string name = md.SingleOrDefault(mp => mp.Key == "Name").Value ?? medium;
                    string mediumType = defaultMediumProperties["ProgrammingMediumType"].ValueTyped<string>();
                    // A device value overrides the configured default; Convert.ToBoolean accepts
                    // text such as "True" or "false" and throws FormatException for anything else.
                    bool supportsWireless = md.ContainsKey("SupportsWireless") ? Convert.ToBoolean(md["SupportsWireless"], CultureInfo.InvariantCulture) : defaultMediumProperties["SupportsWireless"].ValueTyped<bool>();
                    bool supportsWired = md.ContainsKey("SupportsWired") ? Convert.ToBoolean(md["SupportsWired"], CultureInfo.InvariantCulture) : defaultMediumProperties["SupportsWired"].ValueTyped<bool>();
                    string serial = md.SingleOrDefault(mp => mp.Key == "SerialNo").Value ?? string.Empty;
                    // For name "X" and serial "123" this gives "name=X;serialNo=123;"; without a
                    // serial it gives "name=X;serialNo=;".
                    string connectionString = string.Format(CultureInfo.InvariantCulture, "name={0};serialNo={1};", name, serial);

                    logger?.Debug(() => FormattableString.Invariant($"Scan callback USB device {name}, serial: {serial}."), nameof(GetPhysicalMedium));
                    // The scan handler gets the device as soon as it is read, before its extra
                    // properties are added below.
                    mediumDetectionCallbackHandler.MediumDetected(name, mediumType, supportsWireless, supportsWired, connectionString, md);

                    var programmingMedium = new ProgrammingMedium
                    {
                        AvailabilityStatus = true,
                        Name = name,
                        MediumType = mediumType,
                        SupportsWiredProgramming = supportsWired,
                        SupportsWirelessProgramming = supportsWireless
                    };

                    // Passes a copy so that adding "EnsureDeviceReady" does not change md; Add on
                    // the copy throws if md already has that key.
                    await AddProgrammingMediumProperties(mediumController, programmingMedium, new Dictionary<string, string>(md)).ConfigureAwait(false);

                    availabilityChangedNotifications.Add(programmingMedium);
                }

                }
                finally
                {
                    // Release runs on every path, including cancellation and failure.
                    await mediumControllerFactory.ReleaseAsync(mediumController).ConfigureAwait(false);
                }
            }

            // A cancellation after the loop completes still suppresses every listener notification
            // for this medium.
            if (cancellationToken.IsCancellationRequested)
                return;

            availabilityChangedNotifications.ForEach(programmingMedium => this.NotifyCallbacks(programmingMedium));
        }

        /// <summary>
        /// Uses connectionString both to resolve the medium properties and as the target given to
        /// the controller's upgrade. USB events are suspended during the upgrade only when
        /// listeners are registered, and the controller is released and disposed whatever the
        /// outcome.
        /// </summary>
        public async Task UpgradeMediumAsync(IMediumUpgradeCallbackHandler mediumUpgradeCallbackHandler, string connectionString)
        {
            IReadOnlyCollection<MediumProperty> mediumProperties = mediumPropertiesConfigurationProvider.ResolveDetectionMediumProperties(connectionString);
            if (mediumProperties is null)
                return;
            IReadOnlyDictionary<string, MediumProperty> defaultMediumProperties = mediumProperties.ToDictionary(dp => dp.Name, dp => dp);

            string connectionId = "Name=" + defaultMediumProperties["ProgrammingMediumType"].ValueTyped<string>();
            MediumConnection mc = new MediumConnection(connectionId);
            logger?.Debug(() => "Connection string parameters: " + connectionId, nameof(UpgradeMediumAsync));
            IMediumController controller = mediumControllerFactory.Create(mc);
            if (controller is IExtendedMediumController mediumController)
            {
                // Only unhooks when someone is listening, which keeps the hook state matching what
                // StartMonitoringAvailableMediums set up.
                if (mediumAvailabilityCallbacks.Any())
                {
                    usbEventHandler.Value.UnhookUsbEvents();
                }

                try
                {
                    await mediumController.UpgradeMediumAsync(mediumUpgradeCallbackHandler, connectionString).ConfigureAwait(false);
                }
                finally
                {
                    // Re-hooks only if listeners exist at this point; the list is checked again,
                    // not reused from before the upgrade.
                    if (mediumAvailabilityCallbacks.Any())
                    {
                        usbEventHandler.Value.HookUsbEvents();
                    }

                    await mediumControllerFactory.ReleaseAsync(mediumController).ConfigureAwait(false);
                    mediumController.Dispose();
                }
            }
        }

        /// <summary>
        /// Each call hooks USB events again and appends the handler, so registering the same
        /// handler twice makes it receive every notification twice.
        /// </summary>
        public void StartMonitoringAvailableMediums(IMediumAvailabilityCallbackHandler mediumAvailabilityCallbackHandler)
        {
            // Hook up event handler for USB events.
            this.usbEventHandler.Value.HookUsbEvents();

            // Record each callback recipients, so that they can be de-registered later.
            this.mediumAvailabilityCallbacks.Add(mediumAvailabilityCallbackHandler);

            this.logger?.Info($"Started listening for USB events.", nameof(this.StartMonitoringAvailableMediums));
        }

        /// <summary>
        /// Removing a handler that was never added does nothing, but with no listeners left the
        /// events are still unhooked, which creates the lazy USB handler if it did not exist yet.
        /// </summary>
        public void StopMonitoringAvailableMediums(IMediumAvailabilityCallbackHandler mediumAvailabilityCallbackHandler)
        {
            // Remove recipient from list.
            this.mediumAvailabilityCallbacks.Remove(mediumAvailabilityCallbackHandler);
            if (!this.mediumAvailabilityCallbacks.Any())
            {
                // Unhook USB event handlers if no listeners are left.
                this.usbEventHandler.Value.UnhookUsbEvents();
            }

            // Save info to log.
            this.logger?.Info($"Stopped listening for USB events.", nameof(this.StopMonitoringAvailableMediums));
        }

        /// <summary>
        /// Some USB device has been plugged in or removed.
        /// </summary>
        /// <param name="usbDevice">The newly detected USB device.</param>
        internal async Task UsbDetectEvent(ProgrammingMediumInfo usbDevice)
        {
            // Given to the USB handler in the constructor and run for each plug or unplug. When
            // controllers already exist for the device's medium type, each one gets the new
            // availability and is announced; otherwise one controller is created to confirm the
            // device responds before a single announcement.
            try
            {
                // Takes the same slot as the scans, so a USB event waits for a running scan to
                // end, and a scan waits for an event.
                await this.scanningSemaphore.WaitAsync().ConfigureAwait(false);
                IReadOnlyCollection<MediumProperty> mediumProperties = mediumPropertiesConfigurationProvider.ResolveDetectionMediumProperties(usbDevice.Name);
                // Returns inside the try, so the finally still releases the semaphore for devices
                // with no configuration.
                if (mediumProperties is null)
                    return;
                IReadOnlyDictionary<string, MediumProperty> defaultMediumProperties = mediumProperties.ToDictionary(dp => dp.Name, dp => dp);
                string mediumType = defaultMediumProperties["ProgrammingMediumType"].ValueTyped<string>();
                bool supportsWireless = defaultMediumProperties["SupportsWireless"].ValueTyped<bool>();
                bool supportsWired = defaultMediumProperties["SupportsWired"].ValueTyped<bool>();

                logger?.Debug(() => FormattableString.Invariant($"Availability changed to {usbDevice.IsAvailable} for {usbDevice.Name} ({usbDevice.VID})."), nameof(UsbDetectEvent));

                // mediumControllers is looked up by medium type; a present but empty entry takes
                // the same path as a missing one.
                if (mediumControllers.TryGetValue(mediumType, out ICollection<IExtendedMediumController> availableControllers) && availableControllers.Any())
                {
                    IList<IExtendedMediumController> availableControllersList;
                    // Copied under the collection's own lock so the awaits below run over a
                    // snapshot and not the shared collection.
                    lock (availableControllers)
                    {
                        availableControllersList = availableControllers.ToList();
                    }
                    foreach(IExtendedMediumController mediumController in availableControllersList)
                    {
                        await mediumController.SetAvailabilityAsync(usbDevice.IsAvailable).ConfigureAwait(false);

                        // Notify about the availability change of each programming device "controller".
                        var programmingMedium = new ProgrammingMedium
                        {
                            AvailabilityStatus = usbDevice.IsAvailable,
                            Name = usbDevice.Name,
                            MediumType = mediumType,
                            SupportsWiredProgramming = supportsWired,
                            SupportsWirelessProgramming = supportsWireless
                        };

                        // Extra properties are only read from devices that became available; a
                        // removal is announced with the basic fields only.
                        if (usbDevice.IsAvailable)
                        {
                            await AddProgrammingMediumProperties(mediumController, programmingMedium).ConfigureAwait(false);
                        }

                        this.NotifyCallbacks(programmingMedium);
                    }
                }
                else
                {
                    // Notify about the availability change of the programming device "controller".
                    var programmingMedium = new ProgrammingMedium
                    {
                        AvailabilityStatus = usbDevice.IsAvailable,
                        Name = usbDevice.Name,
                        MediumType = mediumType,
                        SupportsWiredProgramming = supportsWired,
                        SupportsWirelessProgramming = supportsWireless
                    };

                    if (usbDevice.IsAvailable)
                    {
                        // On removal no controller is created, and the listeners are told the
                        // device is unavailable straight away.
                        string connectionId = "Name=" + mediumType;
                        MediumConnection mc = new MediumConnection(connectionId);
                        logger?.Debug(() => "Connection string parameters: " + connectionId, nameof(UsbDetectEvent));
                        IMediumController controller = mediumControllerFactory.Create(mc);
                        if (controller is IExtendedMediumController mediumController)
                        {
                            using (var cancellationTokenSource = new CancellationTokenSource())
                            {
                                // Up to three detection attempts: with retries at 3 the loop runs
                                // at most three times and ends early as soon as one attempt
                                // returns any device.
                                int numRetries = 3;

                                bool deviceReady = false;
                                while (!deviceReady && numRetries > 0)
                                {
                                    numRetries--;

                                    var detectTask = mediumController.DetectProgrammingDeviceAsync(false, cancellationTokenSource.Token);
                                    // WhenAny over one task just waits for it to finish without
                                    // rethrowing, so its status can be checked below.
                                    await Task.WhenAny(detectTask).ConfigureAwait(false);

                                    if (detectTask.Status == TaskStatus.RanToCompletion)
                                    {
                                        deviceReady = detectTask.Result.Any();
                                    }
                                    if (detectTask.IsFaulted)
                                    {
                                        logger?.Error("Failed to get programming device: " + mediumType + ".", detectTask.Exception, nameof(UsbDetectEvent));
                                    }
                                    // A cancelled attempt ends the retries at once, leaving
                                    // deviceReady false.
                                    if (detectTask.IsCanceled)
                                    {
                                        break;
                                    }
                                }
                                // A plugged-in device is announced as available only if some
                                // attempt found it, so a device that never answered is reported
                                // unavailable.
                                programmingMedium.AvailabilityStatus = deviceReady;
                            }

                            if (programmingMedium.AvailabilityStatus)
                            {
                                await AddProgrammingMediumProperties(mediumController, programmingMedium).ConfigureAwait(false);
                            }

                            await mediumControllerFactory.ReleaseAsync(mediumController).ConfigureAwait(false);
                        }
                    }

                    this.NotifyCallbacks(programmingMedium);
                }
            }
            finally
            {
                this.scanningSemaphore.Release();
            }
        }

        /// <summary>
        /// Adds the programming medium properties.
        /// </summary>
        /// <param name="mediumController">The medium controller.</param>
        /// <param name="programmingMedium">The programming medium.</param>
        /// <param name="mediumProperties">The medium properties.</param>
        private static async Task AddProgrammingMediumProperties(IExtendedMediumController mediumController, ProgrammingMedium programmingMedium, IDictionary<string, string> mediumProperties = null)
        {
            // Set on the controller before any detection below, so the later
            // DetectProgrammingDeviceAsync call runs with it in place.
            mediumController.UpdateMediumProperties(
                new MediumProperty(
                    "EnsureDeviceReady",
                    typeof(bool),
                    true));

            if (mediumProperties is null)
            {
                // With no properties given, the controller detects again with one device per kind
                // and the first result is used; if it finds none, the medium keeps only its basic
                // fields.
                ICollection<IDictionary<string, string>> availableMediums = await mediumController.DetectProgrammingDeviceAsync(true, CancellationToken.None).ConfigureAwait(false);
                mediumProperties = availableMediums.FirstOrDefault();
            }
            else
            {
                // true.ToString() gives "True"; this throws if the dictionary already contains the
                // key.
                mediumProperties.Add("EnsureDeviceReady", true.ToString());
            }

            if (mediumProperties != null)
            {
                string name = programmingMedium.Name;

                // A device-reported name replaces the medium's current name.
                if (mediumProperties.TryGetValue("Name", out string oldName))
                {
                    programmingMedium.Name = oldName;
                }

                if (!mediumProperties.TryGetValue("SerialNo", out string serial))
                {
                    serial = string.Empty;
                }

                // Built from the name captured before the override above, for example
                // "name=HiPro;serialNo=42;".
                string connectionString = string.Format(CultureInfo.InvariantCulture, "name={0};serialNo={1};", name, serial);
                bool canBeUpgraded = false;
                if (mediumProperties.TryGetValue("CanBeUpgraded", out string upgraded))
                {
                    // bool.Parse accepts only "True" or "False" in any case, with surrounding
                    // spaces; other text throws FormatException.
                    canBeUpgraded = bool.Parse(upgraded);
                }
                // Missing firmware keys leave these null on the medium.
                mediumProperties.TryGetValue("AvailableFirmwareVersion", out string availableFirmwareVersion);
                mediumProperties.TryGetValue("FirmwareVersion", out string firmwareVersion);

                programmingMedium.AvailableFirmwareVersion = availableFirmwareVersion;
                programmingMedium.CanBeUpgraded = canBeUpgraded;
                programmingMedium.ConnectionString = connectionString;
                programmingMedium.FirmwareVersion = firmwareVersion;
                programmingMedium.MediumProperties = mediumProperties;
            }
        }

        /// <summary>
        /// Notifies the availability status changed.
        /// </summary>
        /// <param name="programmingMedium">The programming medium.</param>
        private void NotifyCallbacks(ProgrammingMedium programmingMedium)
        {
            // Every registered handler gets the same ProgrammingMedium instance, one after another
            // on the calling thread.
            foreach (var mediumAvailabilityCallbackHandler in this.mediumAvailabilityCallbacks)
            {
                this.logger?.Info($"Notifying availability changed of medium: {programmingMedium?.Name}, is available: {programmingMedium?.AvailabilityStatus}.", nameof(this.NotifyCallbacks));
                mediumAvailabilityCallbackHandler.AvailabilityChanged(programmingMedium);
            }
        }

        public void Dispose()
        {
            // Checked first so that disposing does not create the USB handler just to dispose it.
            if (this.usbEventHandler.IsValueCreated)
                this.usbEventHandler.Value.Dispose();

            this.scanningSemaphore.Dispose();
            // mediumControllers is emptied, so IsMediumAvailable and UsbDetectEvent no longer see
            // any controller afterwards.
            mediumControllers.Clear();
        }

        /// <summary>
        /// Finds the one controller whose ProgrammingMediumType equals the name in the connection
        /// string, searching all medium types. Returns null when none matches, and SingleOrDefault
        /// throws if more than one controller matches.
        /// </summary>
        public bool? IsMediumAvailable(string mediumConnectionString)
        {
            string mediumName = GetMediumName(mediumConnectionString);
            var singleController = mediumControllers?.Values?.SelectMany(m => m)?.ToList()
                ?.SingleOrDefault(x => mediumName == x.MediumProperties["ProgrammingMediumType"]?.Value?.ToString());
            return singleController?.IsMediumAvailable;
        }

        private string GetMediumName(string mediumConnectionString)
        {
            var match = extractMediumNameFromconnectionString.Match(mediumConnectionString);
            // The pattern has exactly one capture group, so Groups.Count is 2 whenever the match
            // succeeds.
            if (match.Success && match.Groups.Count == 2)
            {
                return match.Groups[1].Value;
            }
            // A string without "name=" is treated as a bare medium name, so "HiPro" is looked up
            // as "HiPro".
            return mediumConnectionString; //safety
        }
    }
}
