/*
 * Describes the ConnectClip device to the shared device firmware upgrade view model. It supplies
 * the device type, an estimated update duration and the resource keys for the tab label, the
 * no-device text and per-device strings, then sets the header graphic key after the base
 * constructor has run.
 */
namespace Galmeria.Phoenix.CommonUI.Support.FirmwareUpgrade.DeviceFirmwareUpgrade
{
    using System;

    using Galmeria.Phoenix.Application.ApplicationCore;
    using Galmeria.Phoenix.BusinessLogic.FirmwareUpgrade;
    using Galmeria.Phoenix.CommonUI;
    using Galmeria.Phoenix.Composition;

    /// <summary>
    /// ViewModel for ConnectClip Device firmware upgrades.
    /// </summary>
    [Export(typeof(ConnectClipFirmwareUpgradeViewModel), IsSingleton = false)]
    public class ConnectClipFirmwareUpgradeViewModel
        : DeviceFirmwareUpgradeViewModelBase
    {
        internal override CosmosDeviceType DeviceType => CosmosDeviceType.ConnectClip;

        /// <summary>
        /// The arguments are hours, minutes and seconds, so this is 4 minutes 58 seconds.
        /// </summary>
        internal override TimeSpan TimeToUpdateDevice => new TimeSpan(0, 4, 58);

        internal override string TabLabelKey => "String.FirmwareUpgrade.ConnectClip.TabLabel";

        internal override string NoDeviceDetectedInfoKey => "String.FirmwareUpgrade.Ac.NoDeviceDetectedInfoLine2";

        /// <summary>
        /// Suffixes are appended to this prefix. For example, "ProductName" gives the key
        /// "String.FirmwareUpgrade.Ac.ProductName".
        /// </summary>
        internal override string DeviceResourceKeyPrefix => "String.FirmwareUpgrade.Ac.";

        [ImportingConstructor]
        public ConnectClipFirmwareUpgradeViewModel(
            IViewModelSupport viewModelSupport,
            Lazy<IDeviceFirmwareUpgradeSupport> deviceFirmwareUpgradeSupport,
            Lazy<IViewController> viewController,
            Lazy<IPhoenixStringResolver> stringResolver)
            : base(
                viewModelSupport,
                deviceFirmwareUpgradeSupport,
                viewController,
                stringResolver)
        {
            this.HeaderGraphicKey = "Path.FirmwareUpgrader.ConnectClip";
        }
    }
}
