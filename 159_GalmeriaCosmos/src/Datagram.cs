/*
 * Frames a payload as a byte array made of a two-byte sync pattern, a little-endian length, the
 * payload and a trailing CRC-8, and also undoes that framing. Encode builds encodedDatagram from
 * decodedDatagram. Decode checks encodedDatagram and fills decodedDatagram, or leaves it null and
 * returns false. To receive a frame in pieces, callers read ReadSize, pass each block to
 * AppendEncodedData until IsComplete, then call Decode. HeaderSize and OverheadSize are virtual,
 * so a subclass can widen the header while the length and CRC logic stay shared.
 */
using System;
using System.Text;

namespace Galmeria.Cosmos
{
  public class Datagram : IDatagram
  {
    /// <summary>
    /// The length field counts the bytes between these four leading bytes and the CRC byte, so a
    /// 3-byte payload encodes to 8 bytes with length 3.
    /// </summary>
    protected const int SyncLengthSize = 4;
    protected const int CrcSize = 1;

    protected byte[] encodedDatagram;
    protected byte[] decodedDatagram;

    protected int recvDataBytesIndex;

    protected virtual int HeaderSize
    {
      get { return SyncLengthSize; }
    }

    protected virtual int OverheadSize
    {
      get { return SyncLengthSize + CrcSize; }
    }

    public byte[] EncodedDatagram
    {
      get { return encodedDatagram; }
      set { encodedDatagram = value; }
    }

    public byte[] DecodedDatagram
    {
      get { return decodedDatagram; }
      set { decodedDatagram = value; }
    }

    protected virtual void PopulateHeader()
    {
      encodedDatagram[0] = 0xBE;
      encodedDatagram[1] = 0xEF;
      // The length is stored low byte first, so 300 payload bytes give 44 and then 1.
      encodedDatagram[2] = (byte)((encodedDatagram.Length - (SyncLengthSize + CrcSize)) % 256);
      encodedDatagram[3] = (byte)((encodedDatagram.Length - (SyncLengthSize + CrcSize)) / 256);
    }

    public virtual void Encode()
    {
      encodedDatagram = new byte[decodedDatagram.Length + OverheadSize];

      PopulateHeader();

      Array.Copy(decodedDatagram, 0, encodedDatagram, HeaderSize, decodedDatagram.Length);

      byte crc = 0xFF;

      // The CRC starts at index 2, which leaves out the sync bytes, and stops before the last
      // byte, which receives the result.
      for (int i = 2; i < encodedDatagram.Length - 1; i++)
      {
        crc = AccumulateCrc(encodedDatagram[i], crc);
      }

      encodedDatagram[encodedDatagram.Length - 1] = crc;
    }

    public virtual bool Decode()
    {
      decodedDatagram = null;

      if (encodedDatagram == null || encodedDatagram.Length < OverheadSize)
        return false;

      if (encodedDatagram[0] != 0xBE || encodedDatagram[1] != 0xEF)
        return false;

      if ((encodedDatagram[2] | (encodedDatagram[3] << 8)) != (encodedDatagram.Length - (2 + 2) - 1))
        return false;

      byte crc = 0xFF;

      // Running the CRC over the stored CRC byte as well yields zero for an intact frame, because
      // no final XOR is applied.
      for (int i = 2; i < encodedDatagram.Length; i++)
      {
        crc = AccumulateCrc(encodedDatagram[i], crc);
      }

      if (crc != 0)
        return false;

      int decodedLen = encodedDatagram.Length - OverheadSize;

      byte[] decoded = new byte[decodedLen];

      Array.Copy(encodedDatagram, HeaderSize, decoded, 0, decodedLen);

      decodedDatagram = decoded;

      return true;
    }

    /// <summary>
    /// Bitwise CRC-8, most significant bit first, with polynomial 0x07; callers start from 0xFF and
    /// feed each result back in with the next byte.
    /// </summary>
    protected byte AccumulateCrc(byte data, byte accumulator)
    {
      for (int i = 8; i > 0; i--)
      {
        byte tmp = (byte)(accumulator ^ data);
        data <<= 1;
        accumulator <<= 1;

        if ((tmp & 0x80) == 0x80)
          accumulator ^= 0x07;
      }

      return accumulator;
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

    public virtual bool IsComplete
    {
      get { return encodedDatagram != null && recvDataBytesIndex == encodedDatagram.Length; }
    }

    public virtual void AppendEncodedData(byte[] data, int offset)
    {
      if (encodedDatagram == null)
      {
        // The first block must hold the whole header of HeaderSize bytes, which is 10 in the
        // subclass.
        if (data.Length - offset < HeaderSize)
          throw new InvalidOperationException("Cannot handle Nautilus header split across data transfer blocks");

        recvDataBytesIndex = 0;

        // Without the sync pattern the block is dropped and encodedDatagram stays null, so the
        // next call looks for a header again.
        if (data[offset] == 0xBE && data[offset + 1] == 0xEF)
        {
          int datagramSize = data[offset + 2] + data[offset + 3] * 256 + SyncLengthSize + CrcSize;
          encodedDatagram = new byte[datagramSize];
        }
        else
          return;
      }

      if (encodedDatagram != null)
      {
        int len = data.Length - offset;

        // Bytes beyond the declared frame size are not copied, so a long block fills the frame
        // only up to its end.
        if (len > encodedDatagram.Length - recvDataBytesIndex)
          len = encodedDatagram.Length - recvDataBytesIndex;

        Array.Copy(data, offset, encodedDatagram, recvDataBytesIndex, len);

        recvDataBytesIndex += len;
      }
    }

    public virtual bool IsEvent
    {
      get { return false; }
    }

    public virtual bool IsResponse
    {
      get { return true; }
    }

    // The read size is used by the hardware layer (CDC and USB) to determine
    // the amount of data to be requested for the request/response transfer.
    public int ReadSize
    {
      get
      {
        // Before a header arrives, only the header is requested; after that, exactly the bytes
        // still missing from the frame.
        if (encodedDatagram == null)
          return HeaderSize;
        else
          return encodedDatagram.Length - recvDataBytesIndex;
      }
    }

    public Datagram()
    {
    }
  }
}
