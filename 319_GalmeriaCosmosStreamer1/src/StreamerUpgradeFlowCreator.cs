/*
 * Produces the fixed, ordered flows for a full upgrade. The upgrader image is transferred and
 * verified first, then the Bluetooth image and settings are written, then the application image is
 * transferred and verified, with a SetUSBModeFlow step at each end. The method is a lazy iterator,
 * so each flow is created only as the sequence is enumerated.
 */
namespace Galmeria.Cosmos.Streamer1
{
    using System.Collections.Generic;
    using Galmeria.Cosmos.Streamer1;

    internal class StreamerUpgradeFlowCreator
    {
        internal static IEnumerable<FlowBase> CreateFullUpgradeFlow(
            Streamer1Device streamer1Device,
            StreamerUpgradeProtocolFacade protocolFacade,
            UpgradePackage package)
        {
            const int maxRetries = 3;

            yield return new SetUSBModeFlow(protocolFacade, false, maxRetries);

            yield return new TransferStreamerUpgraderImage(streamer1Device, protocolFacade, package.UpgraderImage, maxRetries);

            yield return new VerifyStreamerImage(protocolFacade, package.UpgraderImage, maxRetries);

            // This flow gets 0 where the others get maxRetries.
            yield return new TransferBluetoothImage(protocolFacade, package.BluetoothImage, 0);

            yield return new WriteBluetoothSettingsFlow(protocolFacade, package.BluetoothSettings, package.BluetoothVersion, maxRetries);

            yield return new TransferStreamerApplicationImage(streamer1Device, protocolFacade, package.StreamerImage, maxRetries);

            yield return new VerifyStreamerImage(protocolFacade, package.StreamerImage, maxRetries);

            yield return new SetUSBModeFlow(protocolFacade, true, maxRetries);
        }
    }
}
