/*
 * Reports the mediums that can detect a programming device, and passes Bluetooth availability
 * monitoring on to a status event handler. DetectMediumsAsync works synchronously. It checks the
 * requested names against the known medium names and builds a controller for each name through the
 * factory resolver. It asks controllers that support detection for a property dictionary, then
 * calls the detection callback with values taken from that dictionary or with defaults. Upgrading
 * is not supported, and Dispose has nothing to release.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Syrora.MpHal.LoggingInterface;

namespace Syrora.MpHal.MediumService.Common.Bluetooth
{
    using IDisposable = System.IDisposable;

    public class BluetoothMediumDetection : IMediumDetection, IDisposable
    {
        private readonly ILoggerProvider loggerProvider;
        private readonly IBluetoothStatusEventHandler bluetoothStatusEventHandler;
        private readonly IMediumControllerFactoryResolver mediumControllerFactoryResolver;

        public BluetoothMediumDetection(ILoggerProvider loggerProvider, IBluetoothStatusEventHandler bluetoothEventHandler, IMediumControllerFactoryResolver mediumControllerFactoryResolver)
        {
            this.loggerProvider = loggerProvider;
            this.bluetoothStatusEventHandler = bluetoothEventHandler;
            this.mediumControllerFactoryResolver = mediumControllerFactoryResolver;
        }

        #region Implementation of IMediumDetection

        public Task DetectMediumsAsync(IMediumDetectionCallbackHandler mediumDetectionCallbackHandler, ScanMethod scanMethod, CancellationTokenSource cancellationTokenSource, params string[] mediums)
        {
            // An empty list means every known medium. Otherwise each name is checked before any
            // controller is created, so one unknown name throws ArgumentException before any
            // callback has run.
            if (mediums.Any() == false)
            {
                mediums = MediumConfigurationNames.All;
            }
            else
            {
                foreach (string medium in mediums)
                {
                    if (MediumConfigurationNames.All.Contains(medium) == false)
                    {
                        throw new ArgumentException($"Invalid mediumname: {medium} in {nameof(DetectMediumsAsync)}. Valid names are: [{string.Join(",", MediumConfigurationNames.All)}]");
                    }
                }
            }

            foreach (var mediumName in mediums)
            {
                // Create false connection with only medium type
                var connection = new MediumConnection("name=" + mediumName);
                // The placeholder connection string only names the medium type; the resolver picks
                // a factory by name and that factory builds the controller.
                var mediumController = this.mediumControllerFactoryResolver.Resolve(mediumName).Create(connection);

                // Call only on communicationChannels with support for device detection
                if (!(mediumController is IMediumControllerDetectProgrammingDevice communicationChannelDeviceDetection))
                {
                    continue;
                }

                // The dictionary may be null. Every lookup below guards against that and falls
                // back to defaults.
                IDictionary<string, string> dict = communicationChannelDeviceDetection.DetectProgrammingDevice();

                // Keys in a dictionary are unique, so SingleOrDefault finds at most one match. A
                // missing key yields a default pair whose Value is null, so the name falls back to
                // the medium name.
                var nameKeyValue = dict?.SingleOrDefault(mp => mp.Key == "Name").Value;
                if (nameKeyValue == null)
                {
                    nameKeyValue = mediumName;
                }

                string name = nameKeyValue;

                var programTypeKeyValue = dict?.SingleOrDefault(mp => mp.Key == "ProgrammingMediumType").Value;
                if (programTypeKeyValue == null)
                {
                    programTypeKeyValue = mediumName;
                }
                string programmingMediumType = programTypeKeyValue;

                // When the dictionary does not say otherwise, a medium counts as wireless and not
                // wired. Convert.ToBoolean accepts "True" or "false" in any case and throws
                // FormatException on other text.
                bool wireless = true;
                if (dict != null && dict.TryGetValue("SupportsWireless", out var wirelessValue))
                {
                    wireless = Convert.ToBoolean(wirelessValue, CultureInfo.InvariantCulture);
                }

                bool wired = false;
                if (dict != null && dict.TryGetValue("SupportsWired", out var wiredValue))
                {
                    wired = Convert.ToBoolean(wiredValue, CultureInfo.InvariantCulture);
                }

                // The reported connection string ends with a semicolon, so a detected name Foo
                // gives "name=Foo;", unlike the placeholder string built above.
                var connectionString = string.Format(CultureInfo.InvariantCulture, "name={0};", name);

                mediumDetectionCallbackHandler.MediumDetected(name, programmingMediumType, wireless, wired, connectionString, dict);
            }

            return Task.CompletedTask;
        }

        public void StartMonitoringAvailableMediums(IMediumAvailabilityCallbackHandler mediumAvailabilityCallbackHandler)
        {
            // The callback handler is passed on to the Bluetooth status handler, which starts
            // monitoring.
            this.bluetoothStatusEventHandler.StartBluetoothStatusMonitoring(mediumAvailabilityCallbackHandler);
        }

        public void StopMonitoringAvailableMediums(IMediumAvailabilityCallbackHandler mediumAvailabilityCallbackHandler)
        {
            // The stop call takes no argument, so the given callback handler is not passed on.
            this.bluetoothStatusEventHandler.StopBluetoothStatusMonitoring();
        }

        public Task UpgradeMediumAsync(IMediumUpgradeCallbackHandler mediumUpgradeCallbackHandler, string mediumConnectionString)
        {
            // Always throws, so callers cannot upgrade a Bluetooth medium through this class.
            throw new NotSupportedException();
        }

        #endregion

        #region Implementation of IDisposable

        protected virtual void Dispose(bool disposing)
        {
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
