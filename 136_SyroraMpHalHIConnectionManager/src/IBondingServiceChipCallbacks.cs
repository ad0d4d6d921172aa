namespace Syrora.MpHal.HIConnectionManager
{
    using System.Threading.Tasks;
    using ChipService;

    /// <inheritdoc />
    public interface IBondingServiceChipCallbacks: IChipCallbacks
    {
        /// <summary>
        /// All streaming devices received.
        /// </summary>
        TaskCompletionSource<BondedDeviceInfo[]> CreateStreamingDevicesCompletionSource();
    }
}
