/*
 * Event data describing a GATT error on a connection: status code, description, ErrorId and
 * context, together with the connection id and port.
 */
using System;

namespace Syrora.MpHal.MediumService
{
    public class GattErrorEventArgs : EventArgs
    {
        public GattErrorEventArgs(string connectionId, string port, int gattStatusCode, string gattErrorDescription, ErrorId errorId, string context)
        {
            ConnectionId = connectionId;
            Port = port;
            GattStatusCode = gattStatusCode;
            GattErrorDescription = gattErrorDescription;
            ErrorId = errorId;
            Context = context;
        }

        public string ConnectionId { get; }

        public string Port { get; }

        public int GattStatusCode { get; }

        /// <summary>
        /// Unlike the other properties, GattErrorDescription and ErrorId have public setters, so a
        /// handler can rewrite them and later handlers receiving the same instance see the change.
        /// </summary>
        public string GattErrorDescription { get; set; }

        public string Context { get; }

        public ErrorId ErrorId { get; set; }
    }
}
