/*
 * Sits between a protocol and its transport. Incoming datagrams must pass IsForMe before they are
 * raised on Receive, while outgoing ones go straight to the transport. CreateCmd and CreateEmpty
 * let subclasses choose the datagram type.
 */
using System.Threading.Tasks;
using System;
namespace Galmeria.Cosmos
{
    public class ProtocolEndpoint
    {
        protected INautilusTransport transport;
        public event ReceiveDelegate Receive;

        public INautilusTransport Transport
        {
            set
            {
                // A null value throws before anything changes. Otherwise the old transport's
                // Factory moves to the new one, along with the transport_Receive subscription, so
                // Receive subscribers keep getting datagrams without resubscribing.
                if (value == null) throw new ArgumentNullException("value");
                DatagramFactory factory = transport.Factory;
                transport.Receive -= transport_Receive;
                transport = value;
                transport.Factory = factory;
                transport.Receive += transport_Receive;
            }
            get
            {
                return transport as INautilusTransport;
            }
        }

        public ProtocolEndpoint(INautilusTransport transport)
        {
            if (transport == null) throw new ArgumentNullException("transport");
            this.transport = transport;
            transport.Receive += transport_Receive;
        }

        protected void transport_Receive(IDatagram datagram)
        {
            if (IsForMe(datagram))
            {
                if (Receive != null) Receive(datagram);
            }
        }

        public virtual void Send(IDatagram datagram)
        {
            transport.Send(datagram);
        }
        public virtual async Task SendAsync(IDatagram datagram)
        {
            await transport.SendAsync(datagram);
        }
        public virtual IDatagram CreateCmd()
        {
            return new Datagram();
        }
        public virtual IDatagram CreateEmpty()
        {
            return new Datagram();
        }
        protected virtual bool IsForMe(IDatagram datagram)
        {
            // The base endpoint passes every datagram on, while subclasses narrow this to their
            // own traffic.
            return true; // assume point to point
        }
    }
}
