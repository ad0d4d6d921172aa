/*
 * Link state event data shared by the LinkChanged events of IBLEMaster and IBLEConnection.
 */
using System;

namespace Galmeria.Cosmos
{
    public class LinkChangedEventArgs : EventArgs
    {
        public bool connected;
        public string message;
    }
}
