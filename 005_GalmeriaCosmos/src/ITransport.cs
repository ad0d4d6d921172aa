namespace Galmeria.Cosmos
{
    public interface ITransport
    {
        /// <summary>
        /// attempts defaults to 1, so without it there is no retry.
        /// </summary>
        bool Connect(byte attempts = 1);
        void Disconnect();
        bool IsConnected { get; }

        /// <summary>
        /// Number of connect attempts to pass to Connect.
        /// </summary>
        enum SCONN : byte
        {
            SCONN_START_BLOCK_ON_FAIL = 1,
            SCONN_START_RETRY_WDCOMMS = 10,
        }
    }
}
