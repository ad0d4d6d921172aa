/*
 * Serves one port of the ExpressLink device by turning byte payloads into hex command strings for
 * the shared driver facade and parsing the hex replies back into bytes. Identification and
 * read/write both go through one execute path. The connected state is only a local flag, and
 * ConnectAsync and DisconnectAsync leave it unchanged while the owning controller reports the
 * medium unavailable. Detect info and GATT calls throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Syrora.MpHal.MediumService.Common;

namespace Syrora.MpHal.MediumService.Windows.ExpressLink
{
    internal sealed class ExpressLinkMediumPortController : IMediumPortController, IDisposable
    {
        private readonly IExtendedMediumController controller;
        private readonly string port;
        private readonly IExpressLinkDriverFacade expressLinkDriver;
        private readonly int i2CTimeout;
        /// <summary>
        /// Set only by ConnectAsync and DisconnectAsync; no driver call is made when it changes.
        /// </summary>
        private bool connected;

        public ExpressLinkMediumPortController(IExtendedMediumController controller, string port, IExpressLinkDriverFacade expressLinkDriver, int i2CTimeout)
        {
            this.controller = controller;
            this.port = port;
            this.expressLinkDriver = expressLinkDriver;
            this.i2CTimeout = i2CTimeout;
        }

        #region Private helpers

        private Task<byte[]> ExecuteAsync(Operation operation, byte[] writeData, int expectedBytesReceived)
        {
            try
            {
                var stringToSend = ConvertSendByteArrayToString(operation, writeData);

                // Both lengths are passed in bits: the payload "12AB" has 4 characters, giving 4 /
                // 2 * 8 = 16, and expecting 3 bytes gives 24.
                var resultString = this.expressLinkDriver.ReceiveCommand_Hex(this.port, stringToSend, stringToSend.Length / 2 * 8, expectedBytesReceived * 8);
                var result = CopyFromStringToByteArray(resultString, expectedBytesReceived);

                return Task.FromResult(result);
            }
            catch (Exception exception) when (!(exception is MediumException))
            {
                // Failures other than MediumException become a generic MediumException without the
                // original exception attached, while MediumExceptions pass through unchanged.
                throw new MediumException(ErrorId.Unknown, false, "Error communicating with the hearing aid");
            }
        }

        private static string ConvertSendByteArrayToString(Operation operation, byte[] data)
        {
            // Special check for the IDENTIFY command:
            if (operation == Operation.IDENTIFY)
            {
                // Special identify just with zero payload.
                return "00";
            }

            // Each byte yields two uppercase hex digits, high nibble first, so 0x3C becomes "3C".
            var length = data.Length * 2;
            var convert = new char[length];

            var j = 0;
            for (var i = 0; i < length; i += 2)
            {
                var b = data[j++];
                convert[i + 0] = GetHexValue(b / 16);
                convert[i + 1] = GetHexValue(b % 16);
            }

            return new string(convert, 0, convert.Length);
        }

        /// <summary>
        /// Maps 0-9 to '0'-'9' and 10-15 to 'A'-'F'.
        /// </summary>
        private static char GetHexValue(int i)
        {
            if (i < 10)
            {
                return (char)(i + '0');
            }

            return (char)(i - 0x0A + 'A');
        }

        private static byte[] CopyFromStringToByteArray(string from, int expectedBytesReceived)
        {
            // The array takes the expected size, not the reply's size. A shorter reply leaves
            // trailing zeros, and a longer one writes past the end and throws, which ExecuteAsync
            // turns into a MediumException.
            var to = new byte[expectedBytesReceived];

            for (var i = 0; i < from.Length; i+=2)
            {
                var substring = from.AsSpan(i, 2).ToString();
                to[i / 2] = byte.Parse(substring, System.Globalization.NumberStyles.AllowHexSpecifier, System.Globalization.CultureInfo.InvariantCulture);
            }

            return to;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Requires both the driver's open state and the local flag.
        /// </summary>
        public Task<bool> IsConnectedAsync() => Task.FromResult(this.expressLinkDriver.IsOpen && this.connected);

        public Task<bool> ConnectAsync(ConnectOptions connectionOptions = null)
        {
            // Fail fast if medium is not available:
            if (!this.controller.IsMediumAvailable)
            {
                return Task.FromResult(false);
            }

            this.connected = true;

            return Task.FromResult(true);
        }

        public Task<bool> DisconnectAsync()
        {
            // Fail fast if medium is not available:
            if (!this.controller.IsMediumAvailable)
            {
                return Task.FromResult(false);
            }

            this.connected = false;

            return Task.FromResult(true);
        }

        /// <summary>
        /// Completes at once without sending any device command.
        /// </summary>
        public Task UpdateBondingAsync(BondingOption bondingOption)
        {
            // EXPRESSlink supports only bonding for wireless not wired, so don't use this command for wired connection:
            return Task.Delay(0);
        }

        public Task<byte[]> ReadDetectInfoAsync(byte[] payload)
        {
            // NOT_SUPPORTED by expressLink.
            throw new NotSupportedException("Reading detect info is not supported by ExpressLink.");
        }

        /// <summary>
        /// The IDENTIFY path ignores the payload, so null is passed and only "00" is sent.
        /// </summary>
        public Task<byte[]> ReadIdentificationAsync(int readSize) => ExecuteAsync(Operation.IDENTIFY, null, readSize);
        public Task<byte[]> SendReceiveAsync(byte[] writeData, int readSize) => ExecuteAsync(Operation.READ_WRITE_EEPROM, writeData, readSize);
        public Task<IReadOnlyDictionary<string, string>> ReadGattCharacteristicsAsync() => throw new NotSupportedException("GATT Services are not supported for wired connections.");

        public Task<string[]> GetGattServiceUidsAsync() => throw new NotSupportedException("GATT Services are not supported for wired connections.");

        #endregion

        #region Implementation of IDisposable

        public void Dispose()
        {
            //No disposable objects
        }

        #endregion
    }
}
