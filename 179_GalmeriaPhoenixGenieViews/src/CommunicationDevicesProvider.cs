/*
 * Supplies communication device information to the UI, reusing the shared base provider for device
 * lists and selection and adding only the localized label text for a device medium. It is exported
 * as a singleton under both the provider interface and the module interface, so one instance
 * serves both roles. The string resolver is lazy and is first resolved when a label is requested.
 */
using System;
using System.Globalization;
using Prism.Events;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.CommunicationDevices;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews
{
    [Export(typeof(ICommunicationDevicesProvider), typeof(IPhoenixModule), IsSingleton = true)]
    public class CommunicationDevicesProvider : CommunicationDevicesProviderBase
    {
        private readonly Lazy<CommonUI.IPhoenixStringResolver> phoenixStringResolver;

        [ImportingConstructor]
        public CommunicationDevicesProvider(Lazy<IKnowLocalCommunicationDevices> localCommunicationDevicesProvider,
                                            Lazy<ILocalSelectedCommunicationDeviceProvider>
                                                localSelectedCommunicationDeviceProvider,
                                            Lazy<IRemoteAssistanceStatus> remoteAssistanceStatus,
                                            Lazy<ITelririaProgrammerManager> telririaProgrammerManager,
                                            Lazy<CommonUI.IPhoenixStringResolver> phoenixStringResolver,
                                            CommonUI.IModuleSupport moduleSupport)
            : base(
                localCommunicationDevicesProvider,
                localSelectedCommunicationDeviceProvider,
                remoteAssistanceStatus,
                telririaProgrammerManager,
                moduleSupport)
        {
            this.phoenixStringResolver = phoenixStringResolver;
        }

        public override string GetMediumLabelString(string mediumName, bool isWireless, string userDefinedName, string serialNumber = null)
        {
            // For example, mediumName "InSitu" with isWireless true gives the resource key
            // String.DetectButton.Medium.InSitu.Wireless; without wireless the suffix is empty.
            var wirelessSuffix = isWireless ? ".Wireless" : string.Empty;
            var mediumNameString = phoenixStringResolver.Value.GetString($"String.DetectButton.Medium.{mediumName}{wirelessSuffix}");

            // The serial number is added to the label only when it is neither null nor empty;
            // otherwise the plain medium label is returned.
            if(!string.IsNullOrEmpty(serialNumber))
            {
                var labelFormatString = phoenixStringResolver.Value.GetString($"String.DetectButton.MediumNameWithSerialNumber.Format(Medium.Serial)");

                // The resolved format string receives the medium label as argument 0 and the
                // serial number as argument 1, formatted with the invariant culture.
                return string.Format(CultureInfo.InvariantCulture, labelFormatString, mediumNameString, serialNumber);
            }

            return mediumNameString;
        }
    }
}
