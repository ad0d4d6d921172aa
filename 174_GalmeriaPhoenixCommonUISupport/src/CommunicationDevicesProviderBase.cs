/*
 * Decides which communication medium the UI exposes and republishes device events to match. Three
 * sources are checked in a fixed order on every read. When remote assistance is not off, a single
 * fixed remote assistance medium wins. Otherwise, when the programmer manager reports remote, a
 * single fixed programmer medium wins. Otherwise the local device providers supply both the list
 * and the selection. Handlers registered in Initialize forward local changes only in that last
 * mode, a remote assistance toggle republishes both selection and list, and subclasses supply only
 * the medium label text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.CommonUI.Support.CommunicationDevices;

namespace Galmeria.Phoenix.CommonUI.Support
{
    public abstract class CommunicationDevicesProviderBase : Module, ICommunicationDevicesProvider
    {
        /// <summary>
        /// Shared instance returned both as the selection and as the one-item selectable list while
        /// remote assistance is active; it is marked wireless and not high speed.
        /// </summary>
        private static readonly CommunicationMediumData RemoteAssistanceMedium = new CommunicationMediumData()
        {
            Medium = BusinessLogic.CommunicationMedium.RemoteAssistance,
            IsWireless = true,
            IsHighSpeed = false
        };

        /// <summary>
        /// Shared instance used while the programmer manager reports remote; it is marked wireless
        /// and high speed.
        /// </summary>
        private static readonly CommunicationMediumData TelririaProgrammerMedium = new CommunicationMediumData()
        {
            Medium = BusinessLogic.CommunicationMedium.Programmer,
            IsWireless = true,
            IsHighSpeed = true
        };

        private readonly Lazy<IKnowLocalCommunicationDevices> localCommunicationDevicesProvider;
        private readonly Lazy<ILocalSelectedCommunicationDeviceProvider> localSelectedCommunicationDeviceProvider;
        private readonly Lazy<IRemoteAssistanceStatus> remoteAssistanceStatus;
        /// <summary>
        /// May be null: every use goes through ?. and compares with true, so a null Lazy counts as
        /// not remote. The other three Lazy fields are dereferenced directly.
        /// </summary>
        private readonly Lazy<ITelririaProgrammerManager> telririaProgrammerManager;

        /// <summary>
        /// Backing field for LastCommunicationDevice; it starts null and only its setter writes it.
        /// </summary>
        private CommunicationMediumData lastCommunicationDevice;

        protected CommunicationDevicesProviderBase(Lazy<IKnowLocalCommunicationDevices> localCommunicationDevicesProvider,
                                                   Lazy<ILocalSelectedCommunicationDeviceProvider> localSelectedCommunicationDeviceProvider,
                                                   Lazy<IRemoteAssistanceStatus> remoteAssistanceStatus,
                                                   Lazy<ITelririaProgrammerManager> telririaProgrammerManager,
                                                   IModuleSupport moduleSupport)
            : base(moduleSupport)
        {
            this.localCommunicationDevicesProvider = localCommunicationDevicesProvider;
            this.localSelectedCommunicationDeviceProvider = localSelectedCommunicationDeviceProvider;
            this.remoteAssistanceStatus = remoteAssistanceStatus;
            this.telririaProgrammerManager = telririaProgrammerManager;
        }

        /// <summary>
        /// Priority: remote assistance when not off, then a remote Telriria programmer, then the
        /// locally selected device. The programmer check is skipped when its Lazy is null.
        /// </summary>
        public CommunicationMediumData SelectedCommunicationDevice
        {
            get
            {
                if (!this.remoteAssistanceStatus.Value.IsOff)
                {
                    return RemoteAssistanceMedium;
                }

                if (this.telririaProgrammerManager?.Value.IsRemote() == true)
                {
                    return TelririaProgrammerMedium;
                }

                return this.localSelectedCommunicationDeviceProvider.Value.LocalSelectedCommunicationDevice;
            }
            set
            {
                // Need to verify that the device is available in selectable list becase 
                // the RM might be faster when communication interface will be changed needs to
                // check and update record to the latest medium. This is case happen when new MC 
                // is connected and the location of it is changed.
                IEnumerable<CommunicationMediumData> mediums = this.SelectableCommunicationDevices;
                // Matching uses the serial-number-and-wireless criterion of
                // CommunicationMediumDataUtils. In either remote mode the list holds only the
                // fixed medium, so any other value throws here.
                if (!mediums.Any(m => CommunicationMediumDataUtils.AreSameCommunicationDevices(m, value, CommunicationMediumDataUtils.ComparisonCriteria.MatchSerialNumberAndWirelessProperties)))
                {
                    throw new InvalidOperationException($"Medium {value.Medium} is not on selectable medium list.");
                }

                // After validation, the value reaches the local provider only in local mode. In
                // either remote mode the set is accepted and dropped, because the getter returns
                // the fixed medium anyway.
                if (this.remoteAssistanceStatus.Value.IsOff)
                {
                    if (this.telririaProgrammerManager?.Value.IsRemote() != true)
                    {
                        this.localSelectedCommunicationDeviceProvider.Value.SelectCommunicationDevice(value);
                    }
                }
            }
        }

        public CommunicationMediumData LastCommunicationDevice {
            get { return this.lastCommunicationDevice; }
            set
            {
                // When the field is null, ?. yields null, which is not 0, so the first assignment
                // stores and publishes. A value for which CompareTo returns 0 publishes nothing.
                if (this.lastCommunicationDevice?.CompareTo(value) != 0)
                {
                    this.lastCommunicationDevice = value;
                    PublishEvent(new Preferences.CommunicationMedium.LastCommunicationDeviceChangedEvent { LastDevice = value});
                }
            }
        }

        public IEnumerable<CommunicationMediumData> SelectableCommunicationDevices
        {
            get
            {
                if (!this.remoteAssistanceStatus.Value.IsOff)
                {
                    return new[] { RemoteAssistanceMedium };
                }

                if (this.telririaProgrammerManager?.Value.IsRemote() == true)
                {
                    return new[] { TelririaProgrammerMedium };
                }

                // Built fresh from the current local device list on each read.
                return GetLocalSelectableMediums();
            }
        }

        /// <summary>
        /// Subscriptions are made here, so no events are forwarded until Initialize has been
        /// called.
        /// </summary>
        public override void Initialize()
        {
            this.SubscribeToEvent<AvailableLocalCommunicationDevicesChangedEvent>(OnAvailableLocalCommunicationDevicesChanged);
            this.SubscribeToEvent<SelectedLocalCommunicationDeviceChangedEvent>(OnSelectedLocalCommunicationDeviceChanged);
            this.SubscribeToEvent<RemoteAssistanceOnOffChangedEvent>(OnRemoteAssitanceOnOffChanged);
        }

        public abstract string GetMediumLabelString(string mediumName, bool isWireless, string userDefinedName, string serialNumber = null);

        private void OnAvailableLocalCommunicationDevicesChanged(AvailableLocalCommunicationDevicesChangedEvent e)
        {
            using (this.Logger().CreatePerformanceSensor("EventHandler", $"{nameof(AvailableLocalCommunicationDevicesChangedEvent)}+{nameof(CommunicationDevicesProviderBase)}"))
            {
                // In either remote mode the selectable list is the fixed single medium, so changes
                // in local availability are not republished.
                if (!this.remoteAssistanceStatus.Value.IsOff || this.telririaProgrammerManager?.Value.IsRemote() == true)
                {
                    return;
                }

                PublishEvent(new Preferences.CommunicationMedium.SelectableCommunicationDevicesChangedEvent { SelectableDevices = GetLocalSelectableMediums() });
            }
        }

        private void OnSelectedLocalCommunicationDeviceChanged(SelectedLocalCommunicationDeviceChangedEvent e)
        {
            if (!this.remoteAssistanceStatus.Value.IsOff || this.telririaProgrammerManager?.Value.IsRemote() == true)
            {
                return;
            }

            // Forwards the device carried by the local event as is, without reading
            // SelectedCommunicationDevice again.
            PublishEvent(new SelectedCommunicationDeviceChangedEvent { SelectedDevice = e.SelectedDevice });
        }

        private void OnRemoteAssitanceOnOffChanged(RemoteAssistanceOnOffChangedEvent e)
        {
            // Both properties are read after the toggle. Subscribers get the fixed remote medium
            // when assistance turned on, and whatever the programmer or local sources now give
            // when it turned off.
            PublishEvent(new SelectedCommunicationDeviceChangedEvent { SelectedDevice = this.SelectedCommunicationDevice });
            PublishEvent(new Preferences.CommunicationMedium.SelectableCommunicationDevicesChangedEvent { SelectableDevices = this.SelectableCommunicationDevices });
        }

        private IEnumerable<CommunicationMediumData> GetLocalSelectableMediums()
        {
            var returnList = new List<CommunicationMediumData>();
            foreach (var device in this.localCommunicationDevicesProvider.Value.LocalCommunicationDevices)
            {
                // A device with both connection kinds appears twice, wired first and then
                // wireless, and a device with neither is left out. Example: one dual device plus
                // one wired-only device gives three entries.
                if (device.SupportsWiredConnection && device.SupportsWirelessConnection)
                {
                    returnList.Add(device.Clone(false));
                    returnList.Add(device.Clone(true));
                }
                else if (device.SupportsWiredConnection || device.SupportsWirelessConnection)
                {
                    // The clone flag follows the one supported kind: true for wireless-only and
                    // false for wired-only.
                    returnList.Add(device.Clone(device.SupportsWirelessConnection));
                }
            }

            return returnList;
        }
    }
}
