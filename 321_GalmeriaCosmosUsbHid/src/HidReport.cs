namespace Galmeria.Cosmos.UsbHid
{
    using System.Text;

    /// <summary>
    /// Encapsulates the information sent or received in an HID report.
    /// </summary>
    /// <remarks>
    /// The report contains a buffer (an array of Bytes).
    /// The first byte is the Report ID.
    /// The report descriptor determines the length of the buffer and the number and contents of the additional bytes.
    /// </remarks>
    public class HidReport
    {
        private byte[] buffer;

        /// <summary>
        /// HID Report Constructor.
        /// </summary>
        /// <param name="size">The size of the buffer in bytes.</param>
        public HidReport(int size)
        {
            buffer = new byte[size];
        }

        /// <summary>
        /// Returns the report's buffer.
        /// </summary>
        public byte[] Buffer
        {
            get
            {
                return buffer;
            }
        }

        /// <summary>
        /// Returns the size of the buffer.
        /// </summary>
        public int Size
        {
            get
            {
                return buffer.Length;
            }
        }

        /// <summary>
        /// Returns a string representation of the report.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Overrides the ToString method to return information about the report.

            StringBuilder stringBuffer = new StringBuilder();
            // Byte 0 is the report ID, printed in decimal; the payload bytes follow as two-digit
            // hex. An empty buffer would throw here.
            stringBuffer.AppendFormat("HID report: {0} bytes, Data={1}", buffer.Length, buffer[0]);

            for (int i = 1; i < buffer.Length; i++)
            {
                stringBuffer.AppendFormat(", {0:x2}", buffer[i]);
            }

            return stringBuffer.ToString();
        }
    }
}
