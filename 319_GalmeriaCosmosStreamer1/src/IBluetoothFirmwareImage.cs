/*
 * Describes a Bluetooth firmware image read page by page, with a reset.
 */
namespace Galmeria.Cosmos.Streamer1
{
    public interface IBluetoothFirmwareImage
    {
        string ImagePath { get; }

        long Size { get; }

        uint GetNextPage(byte[] page, int pageSize);

        void Reset();
    }
}
