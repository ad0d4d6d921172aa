/*
 * Wraps the two image kinds of a streamer upgrade. The streamer image is read whole into memory
 * and handed out as fixed-size pages through a cursor; SetPageInfo applies the device's layout and
 * Reset rewinds the cursor before each pass. The Bluetooth image stays an open file stream, read
 * in caller-sized chunks, and must be disposed.
 */
namespace Galmeria.Cosmos.Streamer1
{
    using System;
    using System.IO;

    /// <summary>
    /// A streamer image file (raw flash contents) cut into the device's pages; the last page is
    /// padded with 0xFF (erased flash).
    /// </summary>
    internal class StreamerFirmwareImage : IStreamerFirmwareImage
    {
        private readonly byte[] content;
        /// <summary>
        /// Until SetPageInfo, pages are 256 bytes. The page count is only stored; the paging code
        /// uses pageSize alone.
        /// </summary>
        private int pageSize = 256;
        private int pageCount = int.MaxValue;
        private int nextPage;

        private StreamerFirmwareImage(string path, byte[] content)
        {
            this.ImagePath = path;
            this.content = content;
        }

        public static StreamerFirmwareImage Load(string path)
        {
            if (!File.Exists(path))
            {
                throw new StreamerFirmwareUpgradePackageException("Streamer image not found: " + path);
            }
            return new StreamerFirmwareImage(path, File.ReadAllBytes(path));
        }

        public string ImagePath { get; }

        public void SetPageInfo(int count, int size)
        {
            // The product is computed as a long so it cannot wrap. With 4 pages of 256 bytes
            // (1024), a 1000-byte image fits and a 1100-byte one throws. A size of 0 is refused
            // before CountPages could divide by it.
            if (size <= 0 || (long)count * size < this.content.Length)
            {
                throw new StreamerFirmwareUpgradePackageException("Image " + this.ImagePath + " does not fit the device's flash");
            }
            this.pageCount = count;
            this.pageSize = size;
        }

        public int CountPages()
        {
            // Rounds up: 1000 bytes in 256-byte pages gives (1000 + 255) / 256 = 4 pages, and an
            // empty image gives 0.
            return (this.content.Length + this.pageSize - 1) / this.pageSize;
        }

        public void Reset()
        {
            this.nextPage = 0;
        }

        /// <summary>
        /// Copies the next page into page and returns its number.
        /// </summary>
        public int GetNextPage(byte[] page)
        {
            this.Fill(page, this.nextPage);
            // The post-increment returns the number just copied, so the first call after Reset
            // returns 0.
            return this.nextPage++;
        }

        public void VerifyPage(byte[] page, int pageNumber)
        {
            // The expected bytes get the same 0xFF padding, so erased flash read back past the
            // image end still matches. Failure throws Streamer1ProtocolException, which
            // FlowBase.Execute retries.
            byte[] expected = new byte[this.pageSize];
            this.Fill(expected, pageNumber);
            for (int i = 0; i < this.pageSize; i++)
            {
                if (page == null || i >= page.Length || page[i] != expected[i])
                {
                    throw new Streamer1ProtocolException("Verification of page " + pageNumber + " of " + this.ImagePath + " failed");
                }
            }
        }

        private void Fill(byte[] page, int pageNumber)
        {
            // For a 1000-byte image, page 3 starts at offset 768: 232 bytes are copied and the
            // last 24 stay 0xFF. The buffer must hold pageSize bytes, or Array.Copy throws.
            Array.Fill(page, (byte)0xFF);
            int offset = pageNumber * this.pageSize;
            if (offset < this.content.Length)
            {
                Array.Copy(this.content, offset, page, 0, Math.Min(this.pageSize, this.content.Length - offset));
            }
        }
    }

    /// <summary>
    /// The Bluetooth module's DFU file, streamed in chunks.
    /// </summary>
    internal class BluetoothFirmwareImage : IBluetoothFirmwareImage, IDisposable
    {
        private readonly FileStream stream;

        private BluetoothFirmwareImage(string path)
        {
            this.ImagePath = path;
            // The file stays open from Load until Dispose, and Size, reads and Reset all go
            // through this stream.
            this.stream = File.OpenRead(path);
        }

        public static BluetoothFirmwareImage Load(string path)
        {
            if (!File.Exists(path))
            {
                throw new StreamerFirmwareUpgradePackageException("Bluetooth image not found: " + path);
            }
            return new BluetoothFirmwareImage(path);
        }

        public string ImagePath { get; }

        public long Size => this.stream.Length;

        public uint GetNextPage(byte[] page, int pageSize)
        {
            // Returns the count actually read, which can be less than asked; 0 marks the end of
            // the file.
            int read = this.stream.Read(page, 0, Math.Min(pageSize, page.Length));
            return (uint)read;
        }

        public void Reset()
        {
            // Rewinding lets a repeated transfer stream the file again from its first byte.
            this.stream.Position = 0;
        }

        public void Dispose()
        {
            this.stream.Dispose();
        }
    }
}
