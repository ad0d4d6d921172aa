/*
 * Runs a diagnostic that opens the device's Bluetooth text stream, writes "ECHOping" with a line
 * ending, polls for the echoed text and closes the stream. Run does the steps in order: enable,
 * retried once, then write, read loop, response check and disable. A failed enable, write, check
 * or disable throws IOException and skips the remaining steps, including the disable.
 */
using System;
using System.Text;
using System.ComponentModel;
using System.IO;
using System.Threading;

namespace Galmeria.Cosmos
{
    class OlympusCsrEcho : OlympusTest, IDiagnosticsTest
    {
        private const byte BT_DEVICE = 0;
        private const byte TEXTSTREAM_ENABLE_ENABLE_DISABLE = 0;
        private const byte TEXTSTREAM_ENABLE_ENABLE_ENABLE = 1;

        public OlympusCsrEcho( OlympusDevice device )
            : base( device )
        {
        }

        public void Run( BackgroundWorker context, DoWorkEventArgs eventArgs, TextWriter output )
        {
            byte status;

            if (false == m_Device.GetOlympusProtocol().TextStreamEnable(BT_DEVICE, TEXTSTREAM_ENABLE_ENABLE_ENABLE, out status))
            {
                // Retry
                if (false == m_Device.GetOlympusProtocol().TextStreamEnable(BT_DEVICE, TEXTSTREAM_ENABLE_ENABLE_ENABLE, out status))
                {
                    throw new IOException("Unable to open uart");
                }
            }

            ushort numBytesSent;
            byte[] buffer = Encoding.ASCII.GetBytes( "ECHOping\r\n" );
            if (false == m_Device.GetOlympusProtocol().TextStreamWrite(BT_DEVICE, buffer, (ushort)buffer.Length, out numBytesSent, out status))
            {
                throw new IOException("Failed to send ping");
            }

            ushort position = 0;
            ushort bufferCount;
            byte[] txBuffer = new byte[64];
            char[] rxBuffer = new char[64];
            int retries = 0;
            var txBuf = "ECHOping";

            // Polls every 10 ms for up to 100 reads, or about a second plus call time, and appends
            // the arriving bytes to rxBuffer. It stops once at least 8 characters, the length of
            // "ECHOping", have been collected.
            do
            {
                Thread.Sleep( 10 );

                m_Device.GetOlympusProtocol().TextStreamRead(BT_DEVICE, 64, out txBuffer, out bufferCount, out status);

                for (int i = 0; i < bufferCount; ++i)
                {
                    rxBuffer[position + i] = (char)(txBuffer[i]);
                }
                position += bufferCount;
                ++retries;
            } while (retries < 100 && position < txBuf.Length);

            // Only an empty reply is reported here, and a partial reply falls through to the
            // prefix check below.
            if (position == 0)
            {
                throw new IOException("No response");
            }

            // Unfilled slots of the 64-character buffer stay '\0', so this string is always 64
            // long and only its start is compared, which means the echoed "\r\n" need not arrive.
            string response = new string(rxBuffer);
            if (false == response.StartsWith("ECHOping"))
            {
                throw new IOException("Bad response");
            }

            if (false == m_Device.GetOlympusProtocol().TextStreamEnable(BT_DEVICE, TEXTSTREAM_ENABLE_ENABLE_DISABLE, out status))
            {
                throw new IOException("Unable to close uart");
            }
        }

        /// <summary>
        /// Returns false, so the test needs no operator step, and UserConfirm throws if it is
        /// called.
        /// </summary>
        public bool RequiresUserConfirm
        {
            get
            {
                return false;
            }
        }

        public void UserConfirm( bool value )
        {
            throw new NotSupportedException();
        }

        public string Name
        {
            get
            {
                return "CSR echo";
            }
        }
    }
}
