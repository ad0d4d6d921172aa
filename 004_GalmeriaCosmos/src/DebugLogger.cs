using System;
using System.IO;
using System.Linq;

namespace Galmeria.Cosmos
{
    /// <summary>
    /// Text log of the HID traffic. Nothing is written unless it is enabled; the file is started
    /// afresh unless append is set. Each line carries a time stamp.
    /// </summary>
    public class DebugLogger
    {
        private readonly string fileName;
        private readonly bool enabled;
        private bool append;

        public DebugLogger(string fileName, bool enabled, bool append)
        {
            this.fileName = fileName;
            this.enabled = enabled;
            this.append = append;
        }

        public void WriteLine(string text)
        {
            if (!enabled)
                return;
            lock (this)
            {
                using (StreamWriter writer = new StreamWriter(fileName, append))
                    writer.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff") + " " + text);
                append = true;
            }
        }

        public void WriteByteArray(string format, byte[] data)
        {
            if (enabled && data != null)
                WriteLine(string.Format(format, string.Join(" ", data.Select(b => b.ToString("X2")))));
        }
    }
}
