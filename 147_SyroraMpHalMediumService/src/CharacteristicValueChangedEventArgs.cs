/*
 * Immutable event data for a characteristic value change, naming the connection, port, service and
 * characteristic identifiers together with the new bytes.
 */
using System;

namespace Syrora.MpHal.MediumService
{
    public class CharacteristicValueChangedEventArgs : EventArgs
    {
        public CharacteristicValueChangedEventArgs(string connectionId, string port, string serviceUid, string characteristicUid, byte[] value)
        {
            ConnectionId = connectionId;
            Port = port;
            ServiceUid = serviceUid;
            CharacteristicUid = characteristicUid;
            Value = value;
        }

        public string ConnectionId { get; }

        public string Port { get; }

        public string ServiceUid { get; }

        public string CharacteristicUid { get; }

        /// <summary>
        /// The array passed to the constructor is stored by reference, so a caller that later
        /// modifies it changes what handlers see.
        /// </summary>
        public byte[] Value { get; }
    }
}
