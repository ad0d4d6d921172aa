using System;

using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgrade;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI.Support.FirmwareUpgrade.DeviceFirmwareUpgrade
{
    /// <summary>
    ///     ViewModel for TvAdapter firmware upgrade.
    /// </summary>
    [Export(typeof(TvAdapterFirmwareUpgradeViewModel), IsSingleton = false)]
    public class TvAdapterFirmwareUpgradeViewModel : DeviceFirmwareUpgradeViewModelBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TvAdapterFirmwareUpgradeViewModel"/> type.
        /// </summary>
        /// <param name="viewModelSupport">The view model support properties.</param>
        /// <param name="deviceFirmwareUpgradeSupport">The device firmware upgrade service.</param>
        /// <param name="viewController">The View Controller.</param>
        /// <param name="stringResolver">The string resolver service.</param>
        [ImportingConstructor]
        public TvAdapterFirmwareUpgradeViewModel(IViewModelSupport viewModelSupport,
             Lazy<IDeviceFirmwareUpgradeSupport> deviceFirmwareUpgradeSupport, Lazy<IViewController> viewController, Lazy<IPhoenixStringResolver> stringResolver)
            : base(viewModelSupport, deviceFirmwareUpgradeSupport, viewController, stringResolver)
        {
            // Set in the constructor because Initialize reads HeaderGraphicKey when it builds the
            // tab header.
            HeaderGraphicKey = "Path.FirmwareUpgrader.TVAdapter";
        }

        internal override CosmosDeviceType DeviceType => CosmosDeviceType.TvAdapter;
        /// <summary>
        /// Per-device time of 3 minutes 17 seconds. It is multiplied by the selection count for the
        /// total estimate and passed to each device entry.
        /// </summary>
        internal override TimeSpan TimeToUpdateDevice => new(0, 3, 17);
        internal override string TabLabelKey => "String.FirmwareUpgrade.TvAdapter.TabLabel";
        internal override string NoDeviceDetectedInfoKey => "String.FirmwareUpgrade.Tva.NoDeviceDetectedInfoLine2";
        /// <summary>
        /// Prefix for the per-device resource keys; it keeps the trailing dot so that key suffixes
        /// can be appended directly.
        /// </summary>
        internal override string DeviceResourceKeyPrefix => "String.FirmwareUpgrade.Tva.";
    }
}
