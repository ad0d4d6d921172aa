/*
 * Backs an accessories tab that shows how many supported Bluetooth devices are paired in the
 * active fitting session and offers a command to remove those bondings. Derived classes choose
 * which device types count and which resource keys give the status text. Initialize must run
 * before events arrive, because it creates DeviceData, which both event handlers write to.
 * Bonding-list events replace the cached device array and recount it. Connected-side events only
 * zero the count when nothing is connected. Both then refresh DeviceData so the status text and
 * the unpair command are read again.
 */
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;

namespace Galmeria.Phoenix.GenieViews.Accessories
{
    using System;

    public abstract class AccessoriesTabViewModelBase : PhoenixViewModelBase, IContentAware
    {
        private readonly Lazy<IConnectivityDeviceManager> deviceManager;
        private readonly Lazy<IKnowConnectedSides> connectedSidesInfo;

        /// <summary>
        /// Starts empty rather than null, so UnpairDevices can run before any bonding-list event.
        /// Each event for the active session replaces the whole array.
        /// </summary>
        private BleConnectivityDevice[] pairedAndSupportedDevices = Array.Empty<BleConnectivityDevice>();

        protected AccessoriesTabViewModelBase(IViewModelSupport viewModelSupport, Lazy<IConnectivityDeviceManager> deviceManager, Lazy<IKnowConnectedSides> connectedSidesInfo, Lazy<ISelectionSupport> selectionSupport, Lazy<ITrimmerManager> trimmerManager) : base(viewModelSupport)
        {
            this.deviceManager = deviceManager;
            this.connectedSidesInfo = connectedSidesInfo;
            SelectionSupport = selectionSupport;
            TrimmerManager = trimmerManager;
        }

        protected abstract IEnumerable<DeviceType> SupportedDevices { get; }
        protected abstract string PairingStatusFormatKey { get; }
        protected abstract string NoDevicesPairedResourceKey { get; }

        protected Lazy<ISelectionSupport> SelectionSupport { get; }
        protected Lazy<ITrimmerManager> TrimmerManager { get; }

        public BluetoothDeviceData DeviceData { get; private set; }

        public override void Initialize()
        {
            base.Initialize();

            // CanUnpair enables the command only when the count is above zero and at least one
            // side is connected.
            var unpairCommand = new UICommand(UnpairDevices, CanUnpair)
            {
                LabelKey = "String.Accessories.Command.UnpairDevice.Label"
            };

            var data = new BluetoothDeviceData
            {
                UnpairCommand = unpairCommand
            };

            // From here on, PairingStatusString computes PairingStatus on every read, so the text
            // follows PairedDevicesCount without being set.
            data.SetPairingStatusDelegate(PairingStatusString);

            DeviceData = data;
        }

        protected override void SubscribeToEvents()
        {
            base.SubscribeToEvents();
            SubscribeToEvent<ConnectedSidesChangedEvent>(OnConnectedSidesChanged);
            SubscribeToEvent<BondingListChangedEvent>(OnBondingListChanged);
        }

        protected override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();
            UnsubscribeFromEvent<ConnectedSidesChangedEvent>(OnConnectedSidesChanged);
            UnsubscribeFromEvent<BondingListChangedEvent>(OnBondingListChanged);
        }

        /// <summary>
        /// False when no instruments are selected, since Any over an empty sequence is false.
        /// </summary>
        public bool HasContentToShow => SelectionSupport.Value.Instruments.Any(InstrumentFeatures.HasWirelessRF);

        /// <summary>
        /// Starts with an empty handler, so raising it needs no null check.
        /// </summary>
        public virtual event EventHandler IsEnabledChanged = (a, b) =>
        {
        };

        public virtual bool IsEnabled => true;

        private void OnBondingListChanged(BondingListChangedEvent e)
        {
            // Events for other fitting sessions are ignored, which leaves the count and the cached
            // devices unchanged.
            if (e.FittingSessionId != ActiveFittingSessionId) return;

            DeviceData.PairedDevicesCount = 0;
            if (e.BondingList == null || e.BondingList.Length == 0)
            {
                pairedAndSupportedDevices = Array.Empty<BleConnectivityDevice>();
            }
            else
            {
                pairedAndSupportedDevices = e.BondingList.Where(c => SupportedDevices.Contains(c.DeviceType)).ToArray();

                // Entries are counted by distinct BluetoothAddress. For example, three supported
                // entries where two share one address give a count of 2.
                int filteredBondingCount = pairedAndSupportedDevices.GroupBy(c => c.BluetoothAddress).Count();

                DeviceData.PairedDevicesCount = filteredBondingCount;
            }

            DeviceData.Refresh();
        }

        private void OnConnectedSidesChanged(ConnectedSidesChangedEvent e)
        {
            // Gaining a connection leaves the count as it is. Only losing every side resets it to
            // 0, and the next bonding-list event sets it again.
            if (!e.IsAnySideConnected())
            {
                DeviceData.PairedDevicesCount = 0;
            }
            DeviceData.Refresh();
        }

        private bool CanUnpair()
        {
            return DeviceData.PairedDevicesCount > 0 && connectedSidesInfo.IsAnySideConnected();
        }

        private void UnpairDevices()
        {
            if (pairedAndSupportedDevices is { Length: > 0 } && connectedSidesInfo.IsAnySideConnected())
            {
                // Only devices bonded to a currently connected side are removed. A device whose
                // Sides is null yields null, which does not equal true, so it is skipped.
                var devicesToUnpair = pairedAndSupportedDevices.Where(d =>
                    d.Sides?.Intersect(connectedSidesInfo.Value.ConnectedSides).Any() == true);

                foreach (var device in devicesToUnpair)
                {
                    deviceManager.Value.DeleteBleDeviceBonding(ActiveFittingSessionId, device);
                    if (device.Sides == null || device.Sides.Length == 0)
                    {
                        this.Logger().Warn("Received a device with no sides paired!.");
                    }
                }
            }
        }

        private string PairingStatusString()
        {
            if (DeviceData.PairedDevicesCount == 0)
            {
                return NoDevicesPairedResourceKey.GetString();
            }

            // With a format such as "{0} devices" and a count of 2, this yields "2 devices".
            // InvariantCulture fixes how the number is written under any UI language.
            var format = PairingStatusFormatKey.GetString();
            return string.Format(System.Globalization.CultureInfo.InvariantCulture,
                format, DeviceData.PairedDevicesCount);
        }
    }
}
