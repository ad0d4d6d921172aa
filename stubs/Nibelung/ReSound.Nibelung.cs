// Stand-in for the shared core of the Nibelung BLE SDK (domain types, SMP and ATT exceptions).
using System;
using ReSound.Nibelung.Core.Domain;

namespace ReSound.Nibelung.Core.Domain
{
    /// <summary>
    /// Only some HCI error codes are named here. Any other byte value still casts to this enum, and
    /// ToString then gives the bare number.
    /// </summary>
    public enum HciErrorCode
    {
        Success = 0x00,
        UnknownConnectionIdentifier = 0x02,
        ConnectionTimeout = 0x08,
        RemoteUserTerminatedConnection = 0x13,
        ConnectionTerminatedByLocalHost = 0x16,
        PairingNotAllowed = 0x18,
        LmpResponseTimeout = 0x22,
        TransactionCollisionLmpError = 0x23,
        ConnectionFailedToBeEstablished = 0x3E,
    }

    /// <summary>
    /// A 6-byte Bluetooth device address without its address type.
    /// </summary>
    public class AddressWithoutType
    {
        private readonly byte[] addressBytes;

        public AddressWithoutType(byte[] addressBytes)
        {
            if (addressBytes == null || addressBytes.Length != 6)
            {
                throw new ArgumentException("A device address has 6 bytes.", nameof(addressBytes));
            }

            this.addressBytes = (byte[])addressBytes.Clone();
        }

        /// <summary>
        /// Most significant byte first, as "AA:BB:CC:DD:EE:FF".
        /// </summary>
        public string AddressBytesAsString()
        {
            var bytes = (byte[])addressBytes.Clone();
            Array.Reverse(bytes);
            return BitConverter.ToString(bytes).Replace('-', ':');
        }
    }
}

namespace ReSound.Nibelung.SMP.Exceptions
{
    public class SmpDeviceException : Exception
    {
        public SmpDeviceException(string message, HciErrorCode errorCode, Exception inner = null)
            : base(message, inner)
        {
            ErrorCode = errorCode;
        }

        public HciErrorCode ErrorCode { get; }
    }
}

namespace ReSound.Nibelung.ATT.Exceptions.Response
{
    public class AttErrorResponseException : Exception
    {
        public AttErrorResponseException(string errorMessage, int errorCode, Exception inner = null)
            : base(errorMessage, inner)
        {
            ErrorMessage = errorMessage;
            ErrorCode = errorCode;
        }

        public string ErrorMessage { get; }
        public int ErrorCode { get; }
    }
}
