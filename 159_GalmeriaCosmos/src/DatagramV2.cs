/*
 * Extends the base framing with a six-byte addressing header and optional run-length compression
 * of the payload. The header holds type, id, source, destination, protocol version and a reserved
 * byte. Encode writes that header. When compression is requested and RunLengthCodec succeeds, it
 * stores the compressed payload and sets a marker bit in the type byte. Decode reuses the base
 * checks for sync, length and CRC, reads the header fields, and expands the payload into
 * decodedDatagram when the marker is present. IsEvent and IsResponse are false until
 * decodedDatagram is set.
 */
using System;
using System.Text;
using Galmeria.Cosmos;

namespace Galmeria.Cosmos
{
  public class DatagramV2 : Datagram
  {
    public enum DatagramType : byte
    {
      cmd = 0x00,
      response = 0x01,
      evt = 0x02,
      evtresponse = 0x03,
      unsupported = 0x04,
      unknown = 0x05
    }

    /// <summary>
    /// Encode attempts compression for any value at or above runLength, and that includes both
    /// reserved values.
    /// </summary>
    public enum CompressionType : byte
    {
      none = 0x00,
      runLength = 0x01,
      reserved_a = 0x02,
      reserved_b = 0x04,
        // Names the callers use.
        COMPRESSED = runLength, RLE = runLength, Uncompressed = none,
    }

    private byte source;
    private byte destination;
    private byte id;
    private DatagramType type;
    private CompressionType compressionMask;

    /// <summary>
    /// Sits in bit 3 of the type byte. Decode keeps the type in bits 0 to 2 and tests bits 3 and 4
    /// together.
    /// </summary>
    private const byte RLL_MARKER = 0x08;
    /// <summary>
    /// Size of the buffer that receives decompressed data; RunLengthDecoder is given this as its
    /// output limit.
    /// </summary>
    private const int MAX_NAUTILIUS_LENGTH = 292;

    protected override int HeaderSize
    {
      get { return 4 + 6; }
    }

    /// <summary>
    /// Ten header bytes plus one CRC byte, so a 3-byte uncompressed payload encodes to 14 bytes
    /// with length field 9.
    /// </summary>
    protected override int OverheadSize
    {
      get { return 4 + 6 + 1; }
    }

    public DatagramV2()
      : base()
    {
      type = DatagramType.unknown;
      compressionMask = CompressionType.none;
    }

    /// <summary>
    /// Values set here are written by PopulateHeader, and a later successful Decode overwrites
    /// source, destination, id and type from the frame.
    /// </summary>
    public DatagramV2(byte source, byte destination, byte id, DatagramType type)
    {
      this.source = source;
      this.destination = destination;
      this.id = id;
      this.type = type;
      this.compressionMask = CompressionType.none;
    }

    public DatagramV2(byte source, byte destination, byte id, DatagramType type, CompressionType compression)
    {
      this.source = source;
      this.destination = destination;
      this.id = id;
      this.type = type;
      this.compressionMask = compression;
    }

    public byte Source
    {
      get { return source; }
    }

    public byte Destination
    {
      get { return destination; }
    }

    public byte Id
    {
      get { return id; }
    }

    public DatagramType Type
    {
      get { return type; }
    }

    public CompressionType Compression
    {
      get { return compressionMask; }
      set { compressionMask = value; }
    }

    public override string ToString()
    {
      StringBuilder sb = new StringBuilder();

      sb.AppendFormat("Datagram: {0} bytes, Data={1:x2}", encodedDatagram.Length, encodedDatagram[0]);

      for (int i = 1; i < encodedDatagram.Length; i++)
      {
        sb.AppendFormat(", {0:x2}", encodedDatagram[i]);
      }

      return sb.ToString();
    }

    protected override void PopulateHeader()
    {
      base.PopulateHeader();

      encodedDatagram[4] = (byte)type;
      encodedDatagram[5] = id;
      encodedDatagram[6] = source;
      encodedDatagram[7] = destination;
      encodedDatagram[8] = 0x1; // Protocol version - this is V2 of Nautilus protocol
      encodedDatagram[9] = 0x0; // Reserved
    }

    public override void Encode()
    {
      int newLength;
      // The scratch buffer has the input's length and is passed by ref to the encoder, which
      // reports the length it used in newLength.
      byte[] runLength = new byte[decodedDatagram.Length];

      if ((compressionMask >= CompressionType.runLength) && 
        RunLengthCodec.RunLengthEncoder(decodedDatagram, decodedDatagram.Length, ref runLength, out newLength))
      {
        encodedDatagram = new byte[newLength + OverheadSize];

        PopulateHeader();

        encodedDatagram[2] = (byte)((encodedDatagram.Length - 5) % 256);
        encodedDatagram[3] = (byte)((encodedDatagram.Length - 5) / 256);

        // Adding 0x08 to the type byte sets bit 3, which Decode tests to choose decompression.
        encodedDatagram[4] += RLL_MARKER;

        Array.Copy(runLength, 0, encodedDatagram, HeaderSize, newLength);
      }
      else
      {
        encodedDatagram = new byte[decodedDatagram.Length + OverheadSize];

        PopulateHeader();

        Array.Copy(decodedDatagram, 0, encodedDatagram, HeaderSize, decodedDatagram.Length);
      }

      byte crc = 0xFF;

      for (int i = 2; i < encodedDatagram.Length - 1; i++)
      {
        crc = AccumulateCrc(encodedDatagram[i], crc);
      }

      encodedDatagram[encodedDatagram.Length - 1] = crc;
    }

    public override bool Decode()
    {
      // A payload that is already present ends decoding at once, so source, destination, id and
      // type keep their current values.
      if (decodedDatagram != null)
        return true;

      if (!base.Decode())
        return false;

      source = encodedDatagram[6];
      destination = encodedDatagram[7];
      id = encodedDatagram[5];
      type = (DatagramType)(encodedDatagram[4] & 0x7);

      // When the marker is absent, decodedDatagram stays as base.Decode set it: the bytes between
      // the ten-byte header and the CRC.
      if ((encodedDatagram[4] & 0x18) == RLL_MARKER ) // Run length encoded
      {
        byte[] runLength = new byte[MAX_NAUTILIUS_LENGTH];
        int newLength;
        // The length field minus the six addressing bytes gives the size of the compressed
        // payload, which starts at offset 10.
        int headerLen = encodedDatagram[2] | (encodedDatagram[3] << 8);

        if (!RunLengthCodec.RunLengthDecoder(encodedDatagram, HeaderSize, 
          headerLen - (HeaderSize - SyncLengthSize), ref runLength, out newLength, MAX_NAUTILIUS_LENGTH))
        {
          return false;
        }

        decodedDatagram = new byte[newLength];
        Array.Copy(runLength, decodedDatagram, newLength);
      }

      return true;
    }

    public override bool IsEvent
    {
      get { return decodedDatagram != null && type == DatagramType.evt; }
    }

    public override bool IsResponse
    {
      get { return  decodedDatagram != null && type == DatagramType.response; }
    }
  }
}
