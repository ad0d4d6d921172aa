/*
 * Declares a transport that sends datagrams either blocking or as a Task, raises Receive for
 * incoming datagrams, and holds a DatagramFactory.
 */
using System.Threading.Tasks;
namespace Galmeria.Cosmos
{
    public delegate void ReceiveDelegate(IDatagram datagram);

    public interface INautilusTransport : ITransport
    {
        Task SendAsync(IDatagram sendDatagram);
        void Send(IDatagram sendDatagram);

        event ReceiveDelegate Receive;

        DatagramFactory Factory { get; set; }
    }
}
