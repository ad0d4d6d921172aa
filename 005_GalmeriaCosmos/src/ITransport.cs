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
    }
}
