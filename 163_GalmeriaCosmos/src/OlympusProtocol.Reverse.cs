/*
 * Exposes device commands as one method each on the protocol class: settings access, external
 * flash, text streams, CSR DFU and PS access, BCSP messaging and connection control. Every method
 * follows the same path. It zeroes its out values, seeds a ByteStream with the command's opcode
 * bytes, appends the arguments in wire order, and hands the stream to the base SendAndReceive
 * together with those opcodes and the reply length it expects. When that call succeeds, the reply
 * fields are read back in a fixed order, and any exception while reading becomes a false return.
 */
namespace Galmeria.Cosmos
{
  public partial class OlympusProtocol : NautilusProtocol
  {
    /// <summary>
    /// Sends one int to a settings key and returns the device's one-byte status. The result is true
    /// only when SendAndReceive succeeds and the status byte can be read. A nonzero Status still
    /// gives true, so the caller must inspect Status to learn whether the device accepted the
    /// write. Every other method in this class is built the same way.
    /// </summary>
    public virtual bool SettingsInterfaceWrite(byte Target, byte Collection, ushort Key, int Value, out byte Status)
    {
      // Out values are set before any early return, so on a false result the caller sees 0 rather
      // than a stale value.
      Status = 0;
      byte[] opcodes = Opcodes_SettingsInterfaceWrite;
      // The expected reply is one byte: the status read below.
      int recvLength = 1;

      // The same opcode array seeds the outgoing stream and is also passed to SendAndReceive,
      // which receives it alongside the reply length.
      var sendStream = new ByteStream(opcodes);
      // The Put calls fix the byte order on the wire: Target, Collection, the ushort Key, then the
      // int Value. Reordering them changes the request the device sees.
      sendStream.Put(Target);
      sendStream.Put(Collection);
      sendStream.Put(Key);
      sendStream.Put(Value);
      ByteStream recvStream;

      // On a transport or reply failure the method stops here, and Status stays 0.
      if (!base.SendAndReceive(sendStream, out recvStream, opcodes, recvLength))
        return false;

      try
      {
        // The status byte is passed through unchecked.
        Status = recvStream.GetByte();
      }
      catch
      {
        // The bare catch turns any read error, for example a reply shorter than the fields being
        // read, into false.
        return false;
      }

      return true;
    }

    /// <summary>
    /// Writes part of an int array to a key. Offset and Count travel as separate ushorts ahead of
    /// the data. The data field itself is always written with the fixed element count 64, whatever
    /// Count says. The reply is one status byte.
    /// </summary>
    public virtual bool SettingsInterfaceWriteArray(byte Target, byte Collection, ushort Key, ushort Offset, ushort Count, System.Int32[] Value, out byte Status)
    {
      Status = 0;
      byte[] opcodes = Opcodes_SettingsInterfaceWriteArray;
      int recvLength = 1;

      var sendStream = new ByteStream(opcodes);
      sendStream.Put(Target);
      sendStream.Put(Collection);
      sendStream.Put(Key);
      sendStream.Put(Offset);
      sendStream.Put(Count);
      // The count 64 matches the GetInt(64) in SettingsInterfaceReadArray, so writes and reads use
      // the same block size.
      sendStream.Put(Value, 64);
      ByteStream recvStream;

      if (!base.SendAndReceive(sendStream, out recvStream, opcodes, recvLength))
        return false;

      try
      {
        Status = recvStream.GetByte();
      }
      catch
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// The byte counterpart of SettingsInterfaceWriteArray: the same header of Target, Collection,
    /// Key, Offset and Count, followed by a byte block, with a one-byte status reply.
    /// </summary>
    public virtual bool SettingsInterfaceWriteByteArray(byte Target, byte Collection, ushort Key, ushort Offset, ushort Count, byte[] Value, out byte Status)
    {
      Status = 0;
      byte[] opcodes = Opcodes_SettingsInterfaceWriteByteArray;
      int recvLength = 1;

      var sendStream = new ByteStream(opcodes);
      sendStream.Put(Target);
      sendStream.Put(Collection);
      sendStream.Put(Key);
      sendStream.Put(Offset);
      sendStream.Put(Count);
      // The block length comes from LengthRecv_FsmActiveStateNames, the constant that the other
      // byte-block methods here also use for their flash and DFU data. Changing it changes all of
      // those messages together.
      sendStream.Put(Value, LengthRecv_FsmActiveStateNames);
      ByteStream recvStream;

      if (!base.SendAndReceive(sendStream, out recvStream, opcodes, recvLength))
        return false;

      try
      {
        Status = recvStream.GetByte();
      }
      catch
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// Reads one int from a settings key along with a status byte.
    /// </summary>
    public virtual bool SettingsInterfaceRead(byte Target, byte Collection, ushort Key, out int Value, out byte Status)
    {
      Value = 0;
      Status = 0;
      byte[] opcodes = Opcodes_SettingsInterfaceRead;
      // 5 bytes is the 4-byte int plus the 1-byte status, in that order.
      int recvLength = 5;

      var sendStream = new ByteStream(opcodes);
      sendStream.Put(Target);
      sendStream.Put(Collection);
      sendStream.Put(Key);
      ByteStream recvStream;

      if (!base.SendAndReceive(sendStream, out recvStream, opcodes, recvLength))
        return false;

      try
      {
        // The Value is read before the Status. If GetInt succeeds and GetByte then throws, Value
        // keeps the parsed number even though the method returns false.
        Value = recvStream.GetInt();
        Status = recvStream.GetByte();
      }
      catch
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// Reads a block of ints for a key, starting at Offset with Count elements requested. The reply
    /// always holds a fixed 64-element array followed by the status.
    /// </summary>
    public virtual bool SettingsInterfaceReadArray(byte Target, byte Collection, ushort Key, ushort Offset, ushort Count, out System.Int32[] Value, out byte Status)
    {
      Value = null;
      Status = 0;
      byte[] opcodes = Opcodes_SettingsInterfaceReadArray;
      // 257 is 64 ints × 4 bytes = 256, plus 1 status byte.
      int recvLength = 257;

      var sendStream = new ByteStream(opcodes);
      sendStream.Put(Target);
      sendStream.Put(Collection);
      sendStream.Put(Key);
      sendStream.Put(Offset);
      sendStream.Put(Count);
      ByteStream recvStream;

      if (!base.SendAndReceive(sendStream, out recvStream, opcodes, recvLength))
        return false;

      try
      {
        Value = recvStream.GetInt(64);
        Status = recvStream.GetByte();
      }
      catch
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// Reads a byte block for a key, using the same request header as SettingsInterfaceReadArray.
    /// </summary>
    public virtual bool SettingsInterfaceReadByteArray(byte Target, byte Collection, ushort Key, ushort Offset, ushort Count, out byte[] Value, out byte Status)
    {
      Value = null;
      Status = 0;
      byte[] opcodes = Opcodes_SettingsInterfaceReadByteArray;
      // The reply length is the literal 257. The array length, however, comes from
      // LengthRecv_FsmActiveStateNames, so the two values are set in different places.
      int recvLength = 257;

      var sendStream = new ByteStream(opcodes);
      sendStream.Put(Target);
      sendStream.Put(Collection);
      sendStream.Put(Key);
      sendStream.Put(Offset);
      sendStream.Put(Count);
      ByteStream recvStream;

      if (!base.SendAndReceive(sendStream, out recvStream, opcodes, recvLength))
        return false;

      try
      {
        // The data comes before the status here. ExternalFlashRead uses the opposite order, so the
        // two parses are not interchangeable.
        Value = recvStream.GetByte(LengthRecv_FsmActiveStateNames);
        Status = recvStream.GetByte();
      }
      catch
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// Carries no arguments: the request is only the opcode bytes, and the reply is one status
    /// byte.
    /// </summary>
    public virtual bool SettingsInterfaceRestoreFactory(out byte Status)
    {
      Status = 0;
      byte[] opcodes = Opcodes_SettingsInterfaceRestoreFactory;
      int recvLength = 1;

      var sendStream = new ByteStream(opcodes);
      ByteStream recvStream;

      if (!base.SendAndReceive(sendStream, out recvStream, opcodes, recvLength))
        return false;

      try
      {
        Status = recvStream.GetByte();
      }
      catch
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// Sends Target and Collection, then returns a single status byte.
    /// </summary>
    public virtual bool SettingsInterfaceValidate(byte Target, byte Collection, out byte Status)
    {
      Status = 0;
      byte[] opcodes = Opcodes_SettingsInterfaceValidate;
      int recvLength = 1;

      var sendStream = new ByteStream(opcodes);
      sendStream.Put(Target);
      sendStream.Put(Collection);
      ByteStream recvStream;

      if (!base.SendAndReceive(sendStream, out recvStream, opcodes, recvLength))
        return false;

      try
      {
        Status = recvStream.GetByte();
      }
      catch
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// Sends only the Target byte and returns a status byte. The code itself does not enforce
    /// pairing with SettingsInterfaceClose.
    /// </summary>
    public virtual bool SettingsInterfaceOpen(byte Target, out byte Status)
    {
      Status = 0;
      byte[] opcodes = Opcodes_SettingsInterfaceOpen;
      int recvLength = 1;

      var sendStream = new ByteStream(opcodes);
      sendStream.Put(Target);
      ByteStream recvStream;

      if (!base.SendAndReceive(sendStream, out recvStream, opcodes, recvLength))
        return false;

      try
      {
        Status = recvStream.GetByte();
      }
      catch
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// The counterpart of SettingsInterfaceOpen, with the same request and reply shape.
    /// </summary>
    public virtual bool SettingsInterfaceClose(byte Target, out byte Status)
    {
      Status = 0;
      byte[] opcodes = Opcodes_SettingsInterfaceClose;
      int recvLength = 1;

      var sendStream = new ByteStream(opcodes);
      sendStream.Put(Target);
      ByteStream recvStream;

      if (!base.SendAndReceive(sendStream, out recvStream, opcodes, recvLength))
        return false;

      try
      {
        Status = recvStream.GetByte();
      }
      catch
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// Returns the size of a collection as an unsigned 32-bit value, followed by a status byte.
    /// </summary>
    public virtual bool SettingsInterfaceReadCollectionSize(byte Target, byte Collection, out uint Size, out byte Status)
    {
      Size = 0;
      Status = 0;
      byte[] opcodes = Opcodes_SettingsInterfaceReadCollectionSize;
      // 5 bytes is a 4-byte uint plus the status.
      int recvLength = 5;

      var sendStream = new ByteStream(opcodes);
      sendStream.Put(Target);
      sendStream.Put(Collection);
      ByteStream recvStream;

      if (!base.SendAndReceive(sendStream, out recvStream, opcodes, recvLength))
        return false;

      try
      {
        Size = recvStream.GetUInt();
        Status = recvStream.GetByte();
      }
      catch
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// Reports two sizes for a key, expected and actual, followed by a status byte. Comparing them
    /// is left to the caller.
    /// </summary>
    public virtual bool SettingsInterfaceReadKeySize(byte Target, byte Collection, ushort Key, out uint ExpectedSize, out uint ActualSize, out byte Status)
    {
      ExpectedSize = 0;
      ActualSize = 0;
      Status = 0;
      byte[] opcodes = Opcodes_SettingsInterfaceReadKeySize;
      // 9 bytes is two 4-byte uints plus one status byte. ExpectedSize is read before ActualSize.
      int recvLength = 9;

      var sendStream = new ByteStream(opcodes);
      sendStream.Put(Target);
      sendStream.Put(Collection);
      sendStream.Put(Key);
      ByteStream recvStream;

      if (!base.SendAndReceive(sendStream, out recvStream, opcodes, recvLength))
        return false;

      try
      {
        ExpectedSize = recvStream.GetUInt();
        ActualSize = recvStream.GetUInt();
        Status = recvStream.GetByte();
      }
      catch
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// Returns the page count as a bare uint. Unlike most calls here, the reply has no status byte.
    /// </summary>
    public virtual bool ExternalFlashPageCount(out uint Pages)
    {
      Pages = 0;
      byte[] opcodes = Opcodes_ExternalFlashPageCount;
      // The reply is 4 bytes: only the uint.
      int recvLength = 4;

      var sendStream = new ByteStream(opcodes);
      ByteStream recvStream;

      if (!base.SendAndReceive(sendStream, out recvStream, opcodes, recvLength))
        return false;

      try
      {
        Pages = recvStream.GetUInt();
      }
      catch
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// Sends a page number and reads back three uints: page size, segment count and segment size.
    /// </summary>
    public virtual bool ExternalFlashPageInfo(uint Page, out uint PageSize, out uint SegmentCount, out uint SegmentSize)
    {
      PageSize = 0;
      SegmentCount = 0;
      SegmentSize = 0;
      byte[] opcodes = Opcodes_ExternalFlashPageInfo;
      // 12 bytes is three 4-byte uints, with no status byte.
      int recvLength = 12;

      var sendStream = new ByteStream(opcodes);
      sendStream.Put(Page);
      ByteStream recvStream;

      if (!base.SendAndReceive(sendStream, out recvStream, opcodes, recvLength))
        return false;

      try
      {
        PageSize = recvStream.GetUInt();
        SegmentCount = recvStream.GetUInt();
        SegmentSize = recvStream.GetUInt();
      }
      catch
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// Writes one segment of a page. Page, Segment and Size are sent as uints, and the data block
    /// follows at the fixed LengthRecv_FsmActiveStateNames length. Size is sent as its own field,
    /// separate from that fixed block length.
    /// </summary>
    public virtual bool ExternalFlashWrite(uint Page, uint Segment, uint Size, byte[] Data, out byte Status)
    {
      Status = 0;
      byte[] opcodes = Opcodes_ExternalFlashWrite;
      int recvLength = 1;

      var sendStream = new ByteStream(opcodes);
      sendStream.Put(Page);
      sendStream.Put(Segment);
      sendStream.Put(Size);
      sendStream.Put(Data, LengthRecv_FsmActiveStateNames);
      ByteStream recvStream;

      if (!base.SendAndReceive(sendStream, out recvStream, opcodes, recvLength))
        return false;

      try
      {
        Status = recvStream.GetByte();
      }
      catch
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// Reads one segment of a page. The status byte comes first and the data block follows it.
    /// </summary>
    public virtual bool ExternalFlashRead(uint Page, uint Segment, out byte Status, out byte[] Data)
    {
      Status = 0;
      Data = null;
      byte[] opcodes = Opcodes_ExternalFlashRead;
      // 257 bytes covers the one status byte and the data block that follows it.
      int recvLength = 257;

      var sendStream = new ByteStream(opcodes);
      sendStream.Put(Page);
      sendStream.Put(Segment);
      ByteStream recvStream;

      if (!base.SendAndReceive(sendStream, out recvStream, opcodes, recvLength))
        return false;

      try
      {
        // The status is read before the data. A reply missing the data block leaves Status set
        // while the method returns false.
        Status = recvStream.GetByte();
        Data = recvStream.GetByte(LengthRecv_FsmActiveStateNames);
      }
      catch
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// Sends one page number and returns a status byte.
    /// </summary>
    public virtual bool ExternalFlashErasePage(uint Page, out byte Status)
    {
      Status = 0;
      byte[] opcodes = Opcodes_ExternalFlashErasePage;
      int recvLength = 1;

      var sendStream = new ByteStream(opcodes);
      sendStream.Put(Page);
      ByteStream recvStream;

      if (!base.SendAndReceive(sendStream, out recvStream, opcodes, recvLength))
        return false;

      try
      {
        Status = recvStream.GetByte();
      }
      catch
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// Takes no arguments and returns a single status byte.
    /// </summary>
    public virtual bool ExternalFlashEraseAll(out byte Status)
    {
      Status = 0;
      byte[] opcodes = Opcodes_ExternalFlashEraseAll;
      int recvLength = 1;

      var sendStream = new ByteStream(opcodes);
      ByteStream recvStream;

      if (!base.SendAndReceive(sendStream, out recvStream, opcodes, recvLength))
        return false;

      try
      {
        Status = recvStream.GetByte();
      }
      catch
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// Sends one address as a uint and receives the matching Page, Segment and Offset, followed by
    /// a status byte.
    /// </summary>
    public virtual bool ExternalFlashAddressInfo(uint Address, out uint Page, out uint Segment, out uint Offset, out byte Status)
    {
      Page = 0;
      Segment = 0;
      Offset = 0;
      Status = 0;
      byte[] opcodes = Opcodes_ExternalFlashAddressInfo;
      // 13 bytes is three 4-byte uints plus one status byte.
      int recvLength = 13;

      var sendStream = new ByteStream(opcodes);
      sendStream.Put(Address);
      ByteStream recvStream;

      if (!base.SendAndReceive(sendStream, out recvStream, opcodes, recvLength))
        return false;

      try
      {
        Page = recvStream.GetUInt();
        Segment = recvStream.GetUInt();
        Offset = recvStream.GetUInt();
        Status = recvStream.GetByte();
      }
      catch
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// Returns a uint checksum for one page, followed by a status byte.
    /// </summary>
    public virtual bool ExternalFlashGetPageCrc(uint Page, out uint Crc, out byte Status)
    {
      Crc = 0;
      Status = 0;
      byte[] opcodes = Opcodes_ExternalFlashGetPageCrc;
      // 5 bytes is the 4-byte Crc plus the status.
      int recvLength = 5;

      var sendStream = new ByteStream(opcodes);
      sendStream.Put(Page);
      ByteStream recvStream;

      if (!base.SendAndReceive(sendStream, out recvStream, opcodes, recvLength))
        return false;

      try
      {
        Crc = recvStream.GetUInt();
        Status = recvStream.GetByte();
      }
      catch
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// Returns the identification bytes read from the flash part, followed by a status byte.
    /// </summary>
    public virtual bool ExternalFlashReadJedec(out byte[] Jedec, out byte Status)
    {
      Jedec = null;
      Status = 0;
      byte[] opcodes = Opcodes_ExternalFlashReadJedec;
      // 4 bytes is the 3-byte Jedec array plus the 1-byte status.
      int recvLength = 4;

      var sendStream = new ByteStream(opcodes);
      ByteStream recvStream;

      if (!base.SendAndReceive(sendStream, out recvStream, opcodes, recvLength))
        return false;

      try
      {
        Jedec = recvStream.GetByte(3);
        Status = recvStream.GetByte();
      }
      catch
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// Returns the number of text streams as a single byte, with no status byte in the reply.
    /// </summary>
    public virtual bool TextStreamCount(out byte Count)
    {
      Count = 0;
      byte[] opcodes = Opcodes_TextStreamCount;
      int recvLength = 1;

      var sendStream = new ByteStream(opcodes);
      ByteStream recvStream;

      if (!base.SendAndReceive(sendStream, out recvStream, opcodes, recvLength))
        return false;

      try
      {
        Count = recvStream.GetByte();
      }
      catch
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// Sends a stream Id and reads a state byte followed by a 16-character descriptor.
    /// </summary>
    public virtual bool TextStreamInfo(byte Id, out byte State, out char[] Descriptor)
    {
      State = 0;
      Descriptor = null;
      byte[] opcodes = Opcodes_TextStreamInfo;
      // 17 bytes is 1 state byte plus the 16 descriptor characters.
      int recvLength = 17;

      var sendStream = new ByteStream(opcodes);
      sendStream.Put(Id);
      ByteStream recvStream;

      if (!base.SendAndReceive(sendStream, out recvStream, opcodes, recvLength))
        return false;

      try
      {
        State = recvStream.GetByte();
        Descriptor = recvStream.GetChar(16);
      }
      catch
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// Sends the stream Id and an Enable byte, then returns a status byte. This method does not
    /// interpret Enable.
    /// </summary>
    public virtual bool TextStreamEnable(byte Id, byte Enable, out byte Status)
    {
      Status = 0;
      byte[] opcodes = Opcodes_TextStreamEnable;
      int recvLength = 1;

      var sendStream = new ByteStream(opcodes);
      sendStream.Put(Id);
      sendStream.Put(Enable);
      ByteStream recvStream;

      if (!base.SendAndReceive(sendStream, out recvStream, opcodes, recvLength))
        return false;

      try
      {
        Status = recvStream.GetByte();
      }
      catch
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// Writes to a text stream. The request is the Id, then a fixed 48-byte data block, then Size.
    /// The reply reports how many bytes the device took in Written, followed by a status byte.
    /// </summary>
    public virtual bool TextStreamWrite(byte Id, byte[] Data, ushort Size, out ushort Written, out byte Status)
    {
      Written = 0;
      Status = 0;
      byte[] opcodes = Opcodes_TextStreamWrite;
      // 3 bytes is the ushort Written plus the status byte.
      int recvLength = 3;

      var sendStream = new ByteStream(opcodes);
      sendStream.Put(Id);
      // The data block precedes Size on the wire, unlike the other write calls here, which send
      // counts before data.
      sendStream.Put(Data, 48);
      sendStream.Put(Size);
      ByteStream recvStream;

      if (!base.SendAndReceive(sendStream, out recvStream, opcodes, recvLength))
        return false;

      try
      {
        Written = recvStream.GetUShort();
        Status = recvStream.GetByte();
      }
      catch
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// Requests up to Size bytes from a text stream. The reply is parsed as a fixed 48-byte block,
    /// the ushort count actually read, and the status byte. Only the first Read bytes of Data are
    /// meaningful to the caller.
    /// </summary>
    public virtual bool TextStreamRead(byte Id, ushort Size, out byte[] Data, out ushort Read, out byte Status)
    {
      Data = null;
      Read = 0;
      Status = 0;
      byte[] opcodes = Opcodes_TextStreamRead;
      // The expected reply length comes from the LengthRecv_TextStreamRead constant rather than a
      // literal.
      int recvLength = LengthRecv_TextStreamRead;

      var sendStream = new ByteStream(opcodes);
      sendStream.Put(Id);
      sendStream.Put(Size);
      ByteStream recvStream;

      if (!base.SendAndReceive(sendStream, out recvStream, opcodes, recvLength))
        return false;

      try
      {
        Data = recvStream.GetByte(48);
        Read = recvStream.GetUShort();
        Status = recvStream.GetByte();
      }
      catch
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// Reads the DFU mode as a uint and two signed ints, WriteFree and ReadAvailable. The reply has
    /// no status byte.
    /// </summary>
    public virtual bool CsrDfuGetStatus(out uint Mode, out int WriteFree, out int ReadAvailable)
    {
      Mode = 0;
      WriteFree = 0;
      ReadAvailable = 0;
      byte[] opcodes = Opcodes_CsrDfuGetStatus;
      // 12 bytes is three 4-byte fields.
      int recvLength = 12;

      var sendStream = new ByteStream(opcodes);
      ByteStream recvStream;

      if (!base.SendAndReceive(sendStream, out recvStream, opcodes, recvLength))
        return false;

      try
      {
        Mode = recvStream.GetUInt();
        WriteFree = recvStream.GetInt();
        ReadAvailable = recvStream.GetInt();
      }
      catch
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// Takes no arguments and returns one status byte.
    /// </summary>
    public virtual bool CsrDfuOpen(out byte Status)
    {
      Status = 0;
      byte[] opcodes = Opcodes_CsrDfuOpen;
      int recvLength = 1;

      var sendStream = new ByteStream(opcodes);
      ByteStream recvStream;

      if (!base.SendAndReceive(sendStream, out recvStream, opcodes, recvLength))
        return false;

      try
      {
        Status = recvStream.GetByte();
      }
      catch
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// Returns an error word and six ushort identification fields, with no status byte.
    /// </summary>
    public virtual bool CsrDfuUpload(out uint Error, out ushort DeviceClass, out ushort DeviceSubClass, out ushort DeviceProtocol, out ushort Vendor, out ushort Product, out ushort Device)
    {
      Error = 0;
      DeviceClass = 0;
      DeviceSubClass = 0;
      DeviceProtocol = 0;
      Vendor = 0;
      Product = 0;
      Device = 0;
      byte[] opcodes = Opcodes_CsrDfuUpload;
      // 16 bytes is the 4-byte Error plus six 2-byte ushorts.
      int recvLength = 16;

      var sendStream = new ByteStream(opcodes);
      ByteStream recvStream;

      if (!base.SendAndReceive(sendStream, out recvStream, opcodes, recvLength))
        return false;

      try
      {
        Error = recvStream.GetUInt();
        DeviceClass = recvStream.GetUShort();
        DeviceSubClass = recvStream.GetUShort();
        DeviceProtocol = recvStream.GetUShort();
        Vendor = recvStream.GetUShort();
        Product = recvStream.GetUShort();
        Device = recvStream.GetUShort();
      }
      catch
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// Sends DfuSize and reads the same fields as CsrDfuUpload plus a trailing TransferSize ushort.
    /// The reply length comes from the LengthRecv_CsrDfuDownload constant.
    /// </summary>
    public virtual bool CsrDfuDownload(uint DfuSize, out uint Error, out ushort DeviceClass, out ushort DeviceSubClass, out ushort DeviceProtocol, out ushort Vendor, out ushort Product, out ushort Device, out ushort TransferSize)
    {
      Error = 0;
      DeviceClass = 0;
      DeviceSubClass = 0;
      DeviceProtocol = 0;
      Vendor = 0;
      Product = 0;
      Device = 0;
      TransferSize = 0;
      byte[] opcodes = Opcodes_CsrDfuDownload;
      int recvLength = LengthRecv_CsrDfuDownload;

      var sendStream = new ByteStream(opcodes);
      sendStream.Put(DfuSize);
      ByteStream recvStream;

      if (!base.SendAndReceive(sendStream, out recvStream, opcodes, recvLength))
        return false;

      try
      {
        Error = recvStream.GetUInt();
        DeviceClass = recvStream.GetUShort();
        DeviceSubClass = recvStream.GetUShort();
        DeviceProtocol = recvStream.GetUShort();
        Vendor = recvStream.GetUShort();
        Product = recvStream.GetUShort();
        Device = recvStream.GetUShort();
        TransferSize = recvStream.GetUShort();
      }
      catch
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// Sends Count followed by a data block of the shared fixed length. The reply is the uint
    /// Written, with no status byte.
    /// </summary>
    public virtual bool CsrDfuWrite(uint Count, byte[] Data, out uint Written)
    {
      Written = 0;
      byte[] opcodes = Opcodes_CsrDfuWrite;
      int recvLength = 4;

      var sendStream = new ByteStream(opcodes);
      sendStream.Put(Count);
      sendStream.Put(Data, LengthRecv_FsmActiveStateNames);
      ByteStream recvStream;

      if (!base.SendAndReceive(sendStream, out recvStream, opcodes, recvLength))
        return false;

      try
      {
        Written = recvStream.GetUInt();
      }
      catch
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// Requests Count bytes and reads a data block of the shared fixed length, then the uint Read.
    /// Only Read bytes of Data are meaningful to the caller.
    /// </summary>
    public virtual bool CsrDfuRead(uint Count, out byte[] Data, out uint Read)
    {
      Data = null;
      Read = 0;
      byte[] opcodes = Opcodes_CsrDfuRead;
      // 260 bytes covers the data block plus the trailing 4-byte Read.
      int recvLength = 260;

      var sendStream = new ByteStream(opcodes);
      sendStream.Put(Count);
      ByteStream recvStream;

      if (!base.SendAndReceive(sendStream, out recvStream, opcodes, recvLength))
        return false;

      try
      {
        Data = recvStream.GetByte(LengthRecv_FsmActiveStateNames);
        Read = recvStream.GetUInt();
      }
      catch
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// Takes no arguments and returns one status byte.
    /// </summary>
    public virtual bool CsrDfuClose(out byte Status)
    {
      Status = 0;
      byte[] opcodes = Opcodes_CsrDfuClose;
      int recvLength = 1;

      var sendStream = new ByteStream(opcodes);
      ByteStream recvStream;

      if (!base.SendAndReceive(sendStream, out recvStream, opcodes, recvLength))
        return false;

      try
      {
        Status = recvStream.GetByte();
      }
      catch
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// Returns two uints, Completed and Total. Turning them into a ratio is left to the caller.
    /// </summary>
    public virtual bool CsrDfuProgress(out uint Completed, out uint Total)
    {
      Completed = 0;
      Total = 0;
      byte[] opcodes = Opcodes_CsrDfuProgress;
      // 8 bytes is two 4-byte uints.
      int recvLength = 8;

      var sendStream = new ByteStream(opcodes);
      ByteStream recvStream;

      if (!base.SendAndReceive(sendStream, out recvStream, opcodes, recvLength))
        return false;

      try
      {
        Completed = recvStream.GetUInt();
        Total = recvStream.GetUInt();
      }
      catch
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// The whole 16-byte reply is a 16-character array, with no status byte.
    /// </summary>
    public virtual bool CsrDfuGetCsrVersion(out char[] CsrVersion)
    {
      CsrVersion = null;
      byte[] opcodes = Opcodes_CsrDfuGetCsrVersion;
      int recvLength = 16;

      var sendStream = new ByteStream(opcodes);
      ByteStream recvStream;

      if (!base.SendAndReceive(sendStream, out recvStream, opcodes, recvLength))
        return false;

      try
      {
        CsrVersion = recvStream.GetChar(16);
      }
      catch
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// Returns a single mode byte, with no status byte.
    /// </summary>
    public virtual bool CsrPsGetStatus(out byte Mode)
    {
      Mode = 0;
      byte[] opcodes = Opcodes_CsrPsGetStatus;
      int recvLength = 1;

      var sendStream = new ByteStream(opcodes);
      ByteStream recvStream;

      if (!base.SendAndReceive(sendStream, out recvStream, opcodes, recvLength))
        return false;

      try
      {
        Mode = recvStream.GetByte();
      }
      catch
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// Takes no arguments and returns one status byte.
    /// </summary>
    public virtual bool CsrPsOpen(out byte Status)
    {
      Status = 0;
      byte[] opcodes = Opcodes_CsrPsOpen;
      int recvLength = 1;

      var sendStream = new ByteStream(opcodes);
      ByteStream recvStream;

      if (!base.SendAndReceive(sendStream, out recvStream, opcodes, recvLength))
        return false;

      try
      {
        Status = recvStream.GetByte();
      }
      catch
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// Takes no arguments and returns one status byte.
    /// </summary>
    public virtual bool CsrPsClose(out byte Status)
    {
      Status = 0;
      byte[] opcodes = Opcodes_CsrPsClose;
      int recvLength = 1;

      var sendStream = new ByteStream(opcodes);
      ByteStream recvStream;

      if (!base.SendAndReceive(sendStream, out recvStream, opcodes, recvLength))
        return false;

      try
      {
        Status = recvStream.GetByte();
      }
      catch
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// Writes a PS key. Length is sent separately, ahead of a data field that is always written
    /// with 128 ushort elements. The reply carries two statuses: a one-byte Status and a ushort
    /// BccmdStatus.
    /// </summary>
    public virtual bool CsrPsSet(ushort Pskey, ushort Length, System.UInt16[] Data, out byte Status, out ushort BccmdStatus)
    {
      Status = 0;
      BccmdStatus = 0;
      byte[] opcodes = Opcodes_CsrPsSet;
      // 3 bytes is the status byte plus the 2-byte BccmdStatus.
      int recvLength = 3;

      var sendStream = new ByteStream(opcodes);
      sendStream.Put(Pskey);
      sendStream.Put(Length);
      sendStream.Put(Data, 128);
      ByteStream recvStream;

      if (!base.SendAndReceive(sendStream, out recvStream, opcodes, recvLength))
        return false;

      try
      {
        Status = recvStream.GetByte();
        BccmdStatus = recvStream.GetUShort();
      }
      catch
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// Reads a PS key. The reply is parsed as the Length, a fixed 128-element ushort array, the
    /// status byte and the BccmdStatus. Only Length elements of Data carry the key's value.
    /// </summary>
    public virtual bool CsrPsGet(ushort Pskey, out ushort Length, out System.UInt16[] Data, out byte Status, out ushort BccmdStatus)
    {
      Length = 0;
      Data = null;
      Status = 0;
      BccmdStatus = 0;
      byte[] opcodes = Opcodes_CsrPsGet;
      int recvLength = LengthRecv_CsrPsGet;

      var sendStream = new ByteStream(opcodes);
      sendStream.Put(Pskey);
      ByteStream recvStream;

      if (!base.SendAndReceive(sendStream, out recvStream, opcodes, recvLength))
        return false;

      try
      {
        Length = recvStream.GetUShort();
        Data = recvStream.GetUShort(128);
        Status = recvStream.GetByte();
        BccmdStatus = recvStream.GetUShort();
      }
      catch
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// The reply length is 0 and nothing is parsed, so there is no try block. Success depends only
    /// on SendAndReceive.
    /// </summary>
    public virtual bool CsrBcspOpen()
    {
      byte[] opcodes = Opcodes_CsrBcspOpen;
      int recvLength = 0;

      var sendStream = new ByteStream(opcodes);
      ByteStream recvStream;

      if (!base.SendAndReceive(sendStream, out recvStream, opcodes, recvLength))
        return false;

      return true;
    }

    /// <summary>
    /// Like CsrBcspOpen, this call expects no reply bytes and returns whatever SendAndReceive
    /// reports.
    /// </summary>
    public virtual bool CsrBcspClose()
    {
      byte[] opcodes = Opcodes_CsrBcspClose;
      int recvLength = 0;

      var sendStream = new ByteStream(opcodes);
      ByteStream recvStream;

      if (!base.SendAndReceive(sendStream, out recvStream, opcodes, recvLength))
        return false;

      return true;
    }

    /// <summary>
    /// Returns the link status as one byte.
    /// </summary>
    public virtual bool CsrBcspGetLinkStatus(out byte Status)
    {
      Status = 0;
      byte[] opcodes = Opcodes_CsrBcspGetLinkStatus;
      int recvLength = 1;

      var sendStream = new ByteStream(opcodes);
      ByteStream recvStream;

      if (!base.SendAndReceive(sendStream, out recvStream, opcodes, recvLength))
        return false;

      try
      {
        Status = recvStream.GetByte();
      }
      catch
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// Sends an HCI command. The request is Opcode, the parameter length byte, a fixed 255-byte
    /// parameter block, and the Wait ushort. The reply is Status, EventCode, the output length and
    /// a fixed 255-byte block. Only ParamsLengthOut bytes of ParamsOut are meaningful.
    /// </summary>
    public virtual bool CsrBcspHciCmd(ushort Opcode, byte ParamsLengthIn, byte[] ParamsIn, ushort Wait, out byte Status, out byte EventCode, out byte ParamsLengthOut, out byte[] ParamsOut)
    {
      Status = 0;
      EventCode = 0;
      ParamsLengthOut = 0;
      ParamsOut = null;
      byte[] opcodes = Opcodes_CsrBcspHciCmd;
      // 258 bytes is three 1-byte fields plus the 255-byte block.
      int recvLength = 258;

      var sendStream = new ByteStream(opcodes);
      sendStream.Put(Opcode);
      sendStream.Put(ParamsLengthIn);
      sendStream.Put(ParamsIn, 255);
      sendStream.Put(Wait);
      ByteStream recvStream;

      if (!base.SendAndReceive(sendStream, out recvStream, opcodes, recvLength))
        return false;

      try
      {
        Status = recvStream.GetByte();
        EventCode = recvStream.GetByte();
        ParamsLengthOut = recvStream.GetByte();
        ParamsOut = recvStream.GetByte(255);
      }
      catch
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// Waits for an event using the Wait value and reads EventCode, the output length and a fixed
    /// 255-byte block.
    /// </summary>
    public virtual bool CsrBcspHciGetEvent(ushort Wait, out byte EventCode, out byte ParamsLengthOut, out byte[] ParamsOut)
    {
      EventCode = 0;
      ParamsLengthOut = 0;
      ParamsOut = null;
      byte[] opcodes = Opcodes_CsrBcspHciGetEvent;
      // 257 bytes is two 1-byte fields plus 255.
      int recvLength = 257;

      var sendStream = new ByteStream(opcodes);
      sendStream.Put(Wait);
      ByteStream recvStream;

      if (!base.SendAndReceive(sendStream, out recvStream, opcodes, recvLength))
        return false;

      try
      {
        EventCode = recvStream.GetByte();
        ParamsLengthOut = recvStream.GetByte();
        ParamsOut = recvStream.GetByte(255);
      }
      catch
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// Sends five ushort header fields and a fixed 128-element ushort payload. The reply opens with
    /// a status byte, then mirrors the same five header fields and a 128-element payload. The
    /// expected reply length comes from LengthRecv_CsrBcspBcCmd.
    /// </summary>
    public virtual bool CsrBcspBcCmd(ushort TypeIn, ushort LengthIn, ushort SeqnoIn, ushort VaridIn, ushort StatusIn, System.UInt16[] PayloadIn, out byte Status, out ushort TypeOut, out ushort LengthOut, out ushort SeqnoOut, out ushort VaridOut, out ushort StatusOut, out System.UInt16[] PayloadOut)
    {
      Status = 0;
      TypeOut = 0;
      LengthOut = 0;
      SeqnoOut = 0;
      VaridOut = 0;
      StatusOut = 0;
      PayloadOut = null;
      byte[] opcodes = Opcodes_CsrBcspBcCmd;
      int recvLength = LengthRecv_CsrBcspBcCmd;

      var sendStream = new ByteStream(opcodes);
      sendStream.Put(TypeIn);
      sendStream.Put(LengthIn);
      sendStream.Put(SeqnoIn);
      sendStream.Put(VaridIn);
      sendStream.Put(StatusIn);
      sendStream.Put(PayloadIn, 128);
      ByteStream recvStream;

      if (!base.SendAndReceive(sendStream, out recvStream, opcodes, recvLength))
        return false;

      try
      {
        Status = recvStream.GetByte();
        TypeOut = recvStream.GetUShort();
        LengthOut = recvStream.GetUShort();
        SeqnoOut = recvStream.GetUShort();
        VaridOut = recvStream.GetUShort();
        StatusOut = recvStream.GetUShort();
        PayloadOut = recvStream.GetUShort(128);
      }
      catch
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// Sends Length and Type, then a fixed 128-element ushort data field, and returns one status
    /// byte.
    /// </summary>
    public virtual bool CsrBcspVmSendMsg(ushort Length, ushort Type, System.UInt16[] Data, out byte Status)
    {
      Status = 0;
      byte[] opcodes = Opcodes_CsrBcspVmSendMsg;
      int recvLength = 1;

      var sendStream = new ByteStream(opcodes);
      sendStream.Put(Length);
      sendStream.Put(Type);
      sendStream.Put(Data, 128);
      ByteStream recvStream;

      if (!base.SendAndReceive(sendStream, out recvStream, opcodes, recvLength))
        return false;

      try
      {
        Status = recvStream.GetByte();
      }
      catch
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// Waits using the Wait value and reads Length, Type and a fixed 128-element ushort array.
    /// Length tells the caller how much of Data is used.
    /// </summary>
    public virtual bool CsrBcspVmGetMsg(ushort Wait, out ushort Length, out ushort Type, out System.UInt16[] Data)
    {
      Length = 0;
      Type = 0;
      Data = null;
      byte[] opcodes = Opcodes_CsrBcspVmGetMsg;
      // 260 bytes is 2 + 2 for the two ushorts plus 128 × 2 for the array, with no status byte.
      int recvLength = 260;

      var sendStream = new ByteStream(opcodes);
      sendStream.Put(Wait);
      ByteStream recvStream;

      if (!base.SendAndReceive(sendStream, out recvStream, opcodes, recvLength))
        return false;

      try
      {
        Length = recvStream.GetUShort();
        Type = recvStream.GetUShort();
        Data = recvStream.GetUShort(128);
      }
      catch
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// The reply has the same five-ushort-plus-payload layout as the answer to CsrBcspBcCmd, but
    /// without a leading status byte. Its length comes from LengthRecv_CsrBcspHqGetCmd.
    /// </summary>
    public virtual bool CsrBcspHqGetCmd(ushort Wait, out ushort Type, out ushort Length, out ushort Seqno, out ushort Varid, out ushort Status, out System.UInt16[] Payload)
    {
      Type = 0;
      Length = 0;
      Seqno = 0;
      Varid = 0;
      Status = 0;
      Payload = null;
      byte[] opcodes = Opcodes_CsrBcspHqGetCmd;
      int recvLength = LengthRecv_CsrBcspHqGetCmd;

      var sendStream = new ByteStream(opcodes);
      sendStream.Put(Wait);
      ByteStream recvStream;

      if (!base.SendAndReceive(sendStream, out recvStream, opcodes, recvLength))
        return false;

      try
      {
        Type = recvStream.GetUShort();
        Length = recvStream.GetUShort();
        Seqno = recvStream.GetUShort();
        Varid = recvStream.GetUShort();
        Status = recvStream.GetUShort();
        Payload = recvStream.GetUShort(128);
      }
      catch
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// Sends the Volume as one unsigned byte and returns a status byte.
    /// </summary>
    public virtual bool AuroraConnectionMicVolChange(byte Volume, out byte Status)
    {
      Status = 0;
      byte[] opcodes = Opcodes_AuroraConnectionMicVolChange;
      int recvLength = 1;

      var sendStream = new ByteStream(opcodes);
      sendStream.Put(Volume);
      ByteStream recvStream;

      if (!base.SendAndReceive(sendStream, out recvStream, opcodes, recvLength))
        return false;

      try
      {
        Status = recvStream.GetByte();
      }
      catch
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// Sends the Volume as a signed short, so negative values reach the device. The reply is one
    /// status byte.
    /// </summary>
    public virtual bool AuroraConnectionMicVolChangeRel(short Volume, out byte Status)
    {
      Status = 0;
      byte[] opcodes = Opcodes_AuroraConnectionMicVolChangeRel;
      int recvLength = 1;

      var sendStream = new ByteStream(opcodes);
      sendStream.Put(Volume);
      ByteStream recvStream;

      if (!base.SendAndReceive(sendStream, out recvStream, opcodes, recvLength))
        return false;

      try
      {
        Status = recvStream.GetByte();
      }
      catch
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// Takes no arguments and returns one status byte.
    /// </summary>
    public virtual bool AuroraConnectionMasterStart(out byte Status)
    {
      Status = 0;
      byte[] opcodes = Opcodes_AuroraConnectionMasterStart;
      int recvLength = 1;

      var sendStream = new ByteStream(opcodes);
      ByteStream recvStream;

      if (!base.SendAndReceive(sendStream, out recvStream, opcodes, recvLength))
        return false;

      try
      {
        Status = recvStream.GetByte();
      }
      catch
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// Takes no arguments and returns one status byte.
    /// </summary>
    public virtual bool AuroraConnectionLinksBLEStart(out byte Status)
    {
      Status = 0;
      byte[] opcodes = Opcodes_AuroraConnectionLinksBLEStart;
      int recvLength = 1;

      var sendStream = new ByteStream(opcodes);
      ByteStream recvStream;

      if (!base.SendAndReceive(sendStream, out recvStream, opcodes, recvLength))
        return false;

      try
      {
        Status = recvStream.GetByte();
      }
      catch
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// The counterpart of AuroraConnectionLinksBLEStart, with the same empty request and status
    /// reply.
    /// </summary>
    public virtual bool AuroraConnectionLinksBLEStop(out byte Status)
    {
      Status = 0;
      byte[] opcodes = Opcodes_AuroraConnectionLinksBLEStop;
      int recvLength = 1;

      var sendStream = new ByteStream(opcodes);
      ByteStream recvStream;

      if (!base.SendAndReceive(sendStream, out recvStream, opcodes, recvLength))
        return false;

      try
      {
        Status = recvStream.GetByte();
      }
      catch
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// Sends the list size byte followed by the list written with the fixed count 5.
    /// DeviceTypeListSize is sent as given, separate from that fixed count.
    /// </summary>
    public virtual bool AuroraConnectionLinksBLEPairingEnable(byte DeviceTypeListSize, byte[] DeviceTypeList, out byte Status)
    {
      Status = 0;
      byte[] opcodes = Opcodes_AuroraConnectionLinksBLEPairingEnable;
      int recvLength = 1;

      var sendStream = new ByteStream(opcodes);
      sendStream.Put(DeviceTypeListSize);
      sendStream.Put(DeviceTypeList, 5);
      ByteStream recvStream;

      if (!base.SendAndReceive(sendStream, out recvStream, opcodes, recvLength))
        return false;

      try
      {
        Status = recvStream.GetByte();
      }
      catch
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// Takes no arguments and returns one status byte.
    /// </summary>
    public virtual bool AuroraConnectionLinksBLEPairingClear(out byte Status)
    {
      Status = 0;
      byte[] opcodes = Opcodes_AuroraConnectionLinksBLEPairingClear;
      int recvLength = 1;

      var sendStream = new ByteStream(opcodes);
      ByteStream recvStream;

      if (!base.SendAndReceive(sendStream, out recvStream, opcodes, recvLength))
        return false;

      try
      {
        Status = recvStream.GetByte();
      }
      catch
      {
        return false;
      }

      return true;
    }

  }
}
