/*
 * Describes a streamer firmware image that is read and verified page by page, with its page layout
 * set through SetPageInfo.
 */
namespace Galmeria.Cosmos.Streamer1
{
    public interface IStreamerFirmwareImage
    {
        string ImagePath { get; }

        int GetNextPage(byte[] page);

        void VerifyPage(byte[] page, int pageNumber);

        void SetPageInfo(int count, int size);

        void Reset();

        int CountPages();
    }
}
