using System;
using System.Collections.Generic;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.GenieViews.Accessories;

namespace Galmeria.Phoenix.GenieViews.RemoteControlAccessories
{
    /// <summary>
    /// Represents the view model for the remote control accessories tab.
    /// </summary>
    [Export(typeof(RemoteControlAccessoriesViewModel), IsSingleton = false)]
    public class RemoteControlAccessoriesViewModel : AccessoriesTabViewModelBase
    {
        /// <summary>
        /// Initializes a new instance of the RemoteControlAccessoriesViewModel class.
        /// </summary>
        /// <param name="viewModelSupport">The view model support.</param>
        /// <param name="deviceManager">Manager for accessing the connectivity device abstractions.</param>
        /// <param name="connectedSidesInfo">Interface to query the currently connected instruments/antennas.</param>
        /// <param name="selectionSupport">Interface used to access session selection information.</param>
        /// <param name="trimmerManager">The trimmer manager.</param>
        [ImportingConstructor]
        public RemoteControlAccessoriesViewModel(IViewModelSupport viewModelSupport,
            Lazy<IConnectivityDeviceManager> deviceManager,
            Lazy<IKnowConnectedSides> connectedSidesInfo,
            Lazy<ISelectionSupport> selectionSupport,
            Lazy<ITrimmerManager> trimmerManager
            )
            : base(viewModelSupport, deviceManager, connectedSidesInfo, selectionSupport, trimmerManager)
        {
        }

        /// <summary>
        /// Gets the resource key of the status text shown when there is no device of the supported types paired for a side.
        /// </summary>
        /// <value>The resource key.</value>
        protected override string NoDevicesPairedResourceKey
        {
            // The key names a localized string; renaming it here without renaming the resource
            // leaves the status text unresolved.
            get { return "String.Accessories.PairingStatus.Remote.NoDevices"; }
        }

        /// <summary>
        /// Gets the device types supported by this accessories view.
        /// </summary>
        protected override IEnumerable<DeviceType> SupportedDevices
        {
            // A new array is returned on each read, so callers cannot alter the set the base class
            // filters paired devices by; only remote controls are listed on this tab.
            get { return new [] { DeviceType.Remote }; }
        }

        /// <summary>
        /// Gets the key of the localized pairing status that the view should display.
        /// </summary>
        protected override string PairingStatusFormatKey
        {
            // The "(Device)" part of the key marks a format string with a device placeholder, so
            // the resource text must keep that placeholder.
            get { return "String.Accessories.PairingStatus.Remote.Format(Device)"; }
        }
    }
}
