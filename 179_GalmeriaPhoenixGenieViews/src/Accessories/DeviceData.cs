/*
 * Describes one device button on the accessories screen: its commands, which sides are paired,
 * whether it is a Bluetooth or multi-device entry, and the bondings behind it. Most properties go
 * through the base class's backing store and raise change notices. Id and AdditionalDeviceTypes
 * are plain auto-properties without notification.
 */
using System;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.Accessories
{
    using System.Collections.Generic;

    public class DeviceData : PhoenixLanguageAwareBase
    {
        public string Id { get; set; }

        public UICommand Command
        {
            get => GetBackingValue<UICommand>();
            set => SetBackingValue(value);
        }

        public UICommand SecondaryCommand
        {
            get => GetBackingValue<UICommand>();
            set => SetBackingValue(value);
        }

        public bool IsLeftPaired
        {
            get => GetBackingValue<bool>();
            set => SetBackingValue(value);
        }

        public bool IsRightPaired
        {
            get => GetBackingValue<bool>();
            set => SetBackingValue(value);
        }

        public UICommand DeviceUpgradeCommand
        {
            get => GetBackingValue<UICommand>();
            set => SetBackingValue(value);
        }

        public bool IsBluetoothDevice
        {
            get => GetBackingValue<bool>();
            set => SetBackingValue(value);
        }

        /// <summary>
        /// DeviceButtonMaxWidthConverter gives an entry with this flag set two width units instead
        /// of one.
        /// </summary>
        public bool IsMultiDevice
        {
            get => GetBackingValue<bool>();
            set => SetBackingValue(value);
        }

        public UICommand UnpairCommand
        {
            get => GetBackingValue<UICommand>();
            set => SetBackingValue(value);
        }

        /// <summary>
        /// All <see cref="T:Galmeria.Phoenix.BusinessLogic.DetectConnectManager.BleConnectivityDevice" /> of this instance.
        /// For split bonding, this may be more than one.
        /// </summary>
        public IList<BleConnectivityDevice> BondingDevices
        {
            get => GetBackingValue<IList<BleConnectivityDevice>>();
            set => SetBackingValue(value);
        }

        /// <summary>
        /// Defaults to an empty array, so callers can enumerate it without a null check.
        /// </summary>
        public DeviceType[] AdditionalDeviceTypes { get; set; } = Array.Empty<DeviceType>();
        
        public DeviceData()
        {
            // Assigned through the property so the value lands in the backing store that the
            // getter reads. The list therefore starts empty rather than null.
            BondingDevices = Array.Empty<BleConnectivityDevice>();
        }

        [LanguageChangeAware]
        public int DeviceCounter
        {
            get => GetBackingValue<int>();
            set => SetBackingValue(value);
        }
    }
}
