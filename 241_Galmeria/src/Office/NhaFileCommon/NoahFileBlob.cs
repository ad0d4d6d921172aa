using System;
using System.Collections.Generic;
using System.IO;

namespace Galmeria.Office.NhaFileCommon
{
    /// <summary>
    /// One section of a Noah file: a header of the section type (with CompressedSectionMask set
    /// when the data is compressed) and the data length, both UInt32, followed by the data.
    /// A section read from a stream keeps its stream and position and reads its data when first
    /// asked for it.
    /// </summary>
    public abstract class NoahFileBlob : INoahFileBlob, INoahFileBlobSerialization
    {
        private byte[] data;

        protected NoahFileBlob()
        {
        }

        protected NoahFileBlob(Stream stream)
        {
            InputStream = stream;
            PositionInStream = stream.Position;
            ReadHeader();
        }

        public SectionType SectionType { get; set; }

        public bool IsCompressed { get; set; }

        protected Stream InputStream { get; private set; }

        protected long PositionInStream { get; private set; }

        private uint StoredLength { get; set; }

        public IReadOnlyList<byte> Data
        {
            get
            {
                if (data == null && InputStream != null)
                {
                    data = ReadData();
                }

                return data;
            }

            protected set { data = (byte[])value; }
        }

        public abstract void Deserialize(IList<INoahFileImportError> errors);

        public abstract void Serialize();

        /// <summary>
        /// Drops the data held in memory when it can be read again from the stream.
        /// </summary>
        public virtual bool ReleaseCache()
        {
            if (InputStream == null)
            {
                return false;
            }

            data = null;
            return true;
        }

        /// <summary>
        /// Writes the header and the (compressed) data at the stream's position.
        /// </summary>
        public void WriteInto(Stream stream)
        {
            byte[] stored = IsCompressed ? EnvironmentConfiguration.Instance.CompressionLibrary.StandardCompress(data) : data;
            var writer = new BinaryWriter(stream);
            writer.Write((uint)SectionType | (IsCompressed ? NoahFileConstants.CompressedSectionMask : 0u));
            writer.Write((uint)stored.Length);
            writer.Write(stored);
            writer.Flush();
        }

        private void ReadHeader()
        {
            var reader = new BinaryReader(InputStream);
            uint type = reader.ReadUInt32();
            IsCompressed = (type & NoahFileConstants.CompressedSectionMask) != 0;
            SectionType = (SectionType)(type & ~NoahFileConstants.CompressedSectionMask);
            StoredLength = reader.ReadUInt32();
            InputStream.Position = PositionInStream;
        }

        private byte[] ReadData()
        {
            long originalPosition = InputStream.Position;
            InputStream.Position = PositionInStream + 2 * sizeof(uint);
            var stored = new BinaryReader(InputStream).ReadBytes((int)StoredLength);
            InputStream.Position = originalPosition;
            if (stored.Length != StoredLength)
            {
                throw new NoahFileException("Noah file section is truncated");
            }

            return IsCompressed ? EnvironmentConfiguration.Instance.CompressionLibrary.StandardDecompress(stored) : stored;
        }
    }
}
