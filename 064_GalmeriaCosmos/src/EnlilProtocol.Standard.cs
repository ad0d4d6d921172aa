/*
 * Wraps each device command in one method with a fixed pattern: build a ByteStream that starts
 * with the command's opcode bytes, append the parameters in protocol order, call SendAndReceive
 * with the opcode and the expected reply length, then read the reply fields in the same order they
 * arrive. Every method returns true only when the exchange succeeds and every reply field could be
 * read; any status byte the device sends is handed back unchecked. The methods share no state of
 * their own and need no call order among themselves, apart from whatever the device requires.
 */
using System;

namespace Galmeria.Cosmos
{
	/// <summary>
	/// The standard Nautilus groups of the Enlil (info, boot, flash, self test, GPIO, settings
	/// interface): each call sends its opcode and parameters and unpacks the reply in order.
	/// </summary>
	public partial class EnlilProtocol
	{
        /// <summary>
        /// Reads the boot index, an array of executable entries, the backdoor flag and a status
        /// byte, in that order, from one reply.
        /// </summary>
        public virtual bool BootReadBootFlags(out uint BootIndex, out uint[] Executables, out byte BackdoorEnabled, out byte Status) {
            // Every out parameter gets a default before any early return, because C# requires out
            // values to be assigned on every path; a caller seeing false finds these zero or null
            // values unless parsing failed partway.
            BootIndex = 0;
            Executables = null;
            BackdoorEnabled = 0;
            Status = 0;
            byte[] opcode = EnlilProtocol.Opcodes_BootReadBootFlags;
            int expectedDataOut = EnlilProtocol.LengthRecv_BootReadBootFlags;
            ByteStream send = new ByteStream(opcode);
            ByteStream receive;

            // The opcode is passed again beside the send stream, and the expected reply length
            // comes from the matching LengthRecv constant; a false result ends the call before the
            // reply is touched.
            if(base.SendAndReceive(send, out receive, opcode, expectedDataOut) == false) {
                return false;
            }

            // The Get calls consume the reply sequentially, so their order is the wire layout.
            // Swapping two lines would put one field's bytes into another field.
            try {
                BootIndex = receive.GetUInt();
                // The count passed to GetUInt sets how many uints are pulled into the array before
                // the two trailing bytes are read.
                Executables = receive.GetUInt(EnlilProtocol.LengthRecv_FlashPageInfo);
                BackdoorEnabled = receive.GetByte();
                Status = receive.GetByte();
            }
            catch {
                // Any exception while unpacking, such as a reply shorter than the fields read,
                // becomes a false return. Fields already read keep their parsed values.
                return false;
            }
            return true;
        }

        /// <summary>
        /// Sends the bare opcode with no parameters and returns the single status byte from the
        /// reply.
        /// </summary>
        public virtual bool BootReset(out byte Status) {
            Status = 0;
            byte[] opcode = EnlilProtocol.Opcodes_BootReset;
            int expectedDataOut = EnlilProtocol.LengthRecv_BootReset;
            ByteStream send = new ByteStream(opcode);
            ByteStream receive;

            if(base.SendAndReceive(send, out receive, opcode, expectedDataOut) == false) {
                return false;
            }

            try {
                Status = receive.GetByte();
            }
            catch {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Sends one Mode byte after the opcode and reads back one status byte.
        /// </summary>
        public virtual bool BootRunImage(byte Mode, out byte Status) {
            Status = 0;
            byte[] opcode = EnlilProtocol.Opcodes_BootRunImage;
            int expectedDataOut = EnlilProtocol.LengthRecv_BootRunImage;
            ByteStream send = new ByteStream(opcode);
            send.Put(Mode);
            ByteStream receive;

            if(base.SendAndReceive(send, out receive, opcode, expectedDataOut) == false) {
                return false;
            }

            try {
                Status = receive.GetByte();
            }
            catch {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Appends a uint address to the opcode and returns one status byte; the address is not
        /// checked here.
        /// </summary>
        public virtual bool BootVerifyAddress(uint Address, out byte Status) {
            Status = 0;
            byte[] opcode = EnlilProtocol.Opcodes_BootVerifyAddress;
            int expectedDataOut = EnlilProtocol.LengthRecv_BootVerifyAddress;
            ByteStream send = new ByteStream(opcode);
            send.Put(Address);
            ByteStream receive;

            if(base.SendAndReceive(send, out receive, opcode, expectedDataOut) == false) {
                return false;
            }

            try {
                Status = receive.GetByte();
            }
            catch {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Maps one address to page, segment and offset, followed by a status byte. If the reply
        /// holds Page and Segment but reading Offset throws, the method returns false with Page and
        /// Segment already filled and Offset still zero.
        /// </summary>
        public virtual bool FlashAddressInfo(uint Address, out uint Page, out uint Segment, out uint Offset, out byte Status) {
            Page = 0;
            Segment = 0;
            Offset = 0;
            Status = 0;
            byte[] opcode = EnlilProtocol.Opcodes_FlashAddressInfo;
            int expectedDataOut = EnlilProtocol.LengthRecv_FlashAddressInfo;
            ByteStream send = new ByteStream(opcode);
            send.Put(Address);
            ByteStream receive;

            if(base.SendAndReceive(send, out receive, opcode, expectedDataOut) == false) {
                return false;
            }

            try {
                Page = receive.GetUInt();
                Segment = receive.GetUInt();
                Offset = receive.GetUInt();
                Status = receive.GetByte();
            }
            catch {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The reply holds three uints and, unlike most commands here, no status byte, so true only
        /// means the exchange and the parse succeeded.
        /// </summary>
        public virtual bool FlashPageInfo(uint Page, out uint PageSize, out uint SegmentCount, out uint SegmentSize) {
            PageSize = 0;
            SegmentCount = 0;
            SegmentSize = 0;
            byte[] opcode = EnlilProtocol.Opcodes_FlashPageInfo;
            int expectedDataOut = EnlilProtocol.LengthRecv_FlashPageInfo;
            ByteStream send = new ByteStream(opcode);
            send.Put(Page);
            ByteStream receive;

            if(base.SendAndReceive(send, out receive, opcode, expectedDataOut) == false) {
                return false;
            }

            try {
                PageSize = receive.GetUInt();
                SegmentCount = receive.GetUInt();
                SegmentSize = receive.GetUInt();
            }
            catch {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Sends page and segment as two uints, then reads a status byte followed by a fixed-size
        /// data block.
        /// </summary>
        public virtual bool FlashRead(uint Page, uint Segment, out byte Status, out byte[] Data) {
            Status = 0;
            Data = null;
            byte[] opcode = EnlilProtocol.Opcodes_FlashRead;
            int expectedDataOut = EnlilProtocol.LengthRecv_FlashRead;
            ByteStream send = new ByteStream(opcode);
            send.Put(Page);
            send.Put(Segment);
            ByteStream receive;

            if(base.SendAndReceive(send, out receive, opcode, expectedDataOut) == false) {
                return false;
            }

            try {
                Status = receive.GetByte();
                // The block size comes from the same constant that FlashWrite uses to size its
                // outgoing data, so both sides of a segment transfer stay the same length as long
                // as that constant is shared.
                Data = receive.GetByte(EnlilProtocol.LengthRecv_FsmActiveStateNames);
            }
            catch {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The board name is a fixed 32-character field read straight from the reply; no trimming
        /// is done, so any padding stays in the array.
        /// </summary>
        public virtual bool InfoBoard(out char[] BoardName) {
            BoardName = null;
            byte[] opcode = EnlilProtocol.Opcodes_InfoBoard;
            int expectedDataOut = EnlilProtocol.LengthRecv_InfoBoard;
            ByteStream send = new ByteStream(opcode);
            ByteStream receive;

            if(base.SendAndReceive(send, out receive, opcode, expectedDataOut) == false) {
                return false;
            }

            try {
                BoardName = receive.GetChar(32);
            }
            catch {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Three bytes in reply order give major, minor and build; there is no status byte.
        /// </summary>
        public virtual bool InfoBootloaderVersion(out byte Major, out byte Minor, out byte Build) {
            Major = 0;
            Minor = 0;
            Build = 0;
            byte[] opcode = EnlilProtocol.Opcodes_InfoBootloaderVersion;
            int expectedDataOut = EnlilProtocol.LengthRecv_InfoBootloaderVersion;
            ByteStream send = new ByteStream(opcode);
            ByteStream receive;

            if(base.SendAndReceive(send, out receive, opcode, expectedDataOut) == false) {
                return false;
            }

            try {
                Major = receive.GetByte();
                Minor = receive.GetByte();
                Build = receive.GetByte();
            }
            catch {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Same layout as InfoBoard: one fixed 32-character field and nothing else.
        /// </summary>
        public virtual bool InfoName(out char[] Name) {
            Name = null;
            byte[] opcode = EnlilProtocol.Opcodes_InfoName;
            int expectedDataOut = EnlilProtocol.LengthRecv_InfoName;
            ByteStream send = new ByteStream(opcode);
            ByteStream receive;

            if(base.SendAndReceive(send, out receive, opcode, expectedDataOut) == false) {
                return false;
            }

            try {
                Name = receive.GetChar(32);
            }
            catch {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The product name field is 16 characters, half the width of the board and name fields.
        /// </summary>
        public virtual bool InfoProduct(out char[] ProductName) {
            ProductName = null;
            byte[] opcode = EnlilProtocol.Opcodes_InfoProduct;
            int expectedDataOut = EnlilProtocol.LengthRecv_InfoProduct;
            ByteStream send = new ByteStream(opcode);
            ByteStream receive;

            if(base.SendAndReceive(send, out receive, opcode, expectedDataOut) == false) {
                return false;
            }

            try {
                ProductName = receive.GetChar(16);
            }
            catch {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns three bytes, with the Nautilus byte first, then major and minor.
        /// </summary>
        public virtual bool InfoProtocolVersion(out byte Nautilus, out byte Major, out byte Minor) {
            Nautilus = 0;
            Major = 0;
            Minor = 0;
            byte[] opcode = EnlilProtocol.Opcodes_InfoProtocolVersion;
            int expectedDataOut = EnlilProtocol.LengthRecv_InfoProtocolVersion;
            ByteStream send = new ByteStream(opcode);
            ByteStream receive;

            if(base.SendAndReceive(send, out receive, opcode, expectedDataOut) == false) {
                return false;
            }

            try {
                Nautilus = receive.GetByte();
                Major = receive.GetByte();
                Minor = receive.GetByte();
            }
            catch {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Same 16-character fixed field as InfoProduct.
        /// </summary>
        public virtual bool InfoVendor(out char[] VendorName) {
            VendorName = null;
            byte[] opcode = EnlilProtocol.Opcodes_InfoVendor;
            int expectedDataOut = EnlilProtocol.LengthRecv_InfoVendor;
            ByteStream send = new ByteStream(opcode);
            ByteStream receive;

            if(base.SendAndReceive(send, out receive, opcode, expectedDataOut) == false) {
                return false;
            }

            try {
                VendorName = receive.GetChar(16);
            }
            catch {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Four bytes, with Mode ahead of the major, minor and build numbers, unlike
        /// InfoBootloaderVersion which has no mode byte.
        /// </summary>
        public virtual bool InfoVersion(out byte Mode, out byte Major, out byte Minor, out byte Build) {
            Mode = 0;
            Major = 0;
            Minor = 0;
            Build = 0;
            byte[] opcode = EnlilProtocol.Opcodes_InfoVersion;
            int expectedDataOut = EnlilProtocol.LengthRecv_InfoVersion;
            ByteStream send = new ByteStream(opcode);
            ByteStream receive;

            if(base.SendAndReceive(send, out receive, opcode, expectedDataOut) == false) {
                return false;
            }

            try {
                Mode = receive.GetByte();
                Major = receive.GetByte();
                Minor = receive.GetByte();
                Build = receive.GetByte();
            }
            catch {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Port and pin travel as one byte each, port first; the reply is a single status byte.
        /// This mirrors the set variant except for the opcode.
        /// </summary>
        public virtual bool NautilusGPIOClearOutputPin(byte Port, byte Pin, out byte Status) {
            Status = 0;
            byte[] opcode = EnlilProtocol.Opcodes_NautilusGPIOClearOutputPin;
            int expectedDataOut = EnlilProtocol.LengthRecv_NautilusGPIOClearOutputPin;
            ByteStream send = new ByteStream(opcode);
            send.Put(Port);
            send.Put(Pin);
            ByteStream receive;

            if(base.SendAndReceive(send, out receive, opcode, expectedDataOut) == false) {
                return false;
            }

            try {
                Status = receive.GetByte();
            }
            catch {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Identical payload to the clear variant; only the opcode differs, so swapping the two
        /// opcode constants would invert the pin action.
        /// </summary>
        public virtual bool NautilusGPIOSetOutputPin(byte Port, byte Pin, out byte Status) {
            Status = 0;
            byte[] opcode = EnlilProtocol.Opcodes_NautilusGPIOSetOutputPin;
            int expectedDataOut = EnlilProtocol.LengthRecv_NautilusGPIOSetOutputPin;
            ByteStream send = new ByteStream(opcode);
            send.Put(Port);
            send.Put(Pin);
            ByteStream receive;

            if(base.SendAndReceive(send, out receive, opcode, expectedDataOut) == false) {
                return false;
            }

            try {
                Status = receive.GetByte();
            }
            catch {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reply is one state byte followed by an 80-character cause field, 81 values read in
        /// total.
        /// </summary>
        public virtual bool SelfTestSafeModeInfo(out byte State, out char[] Cause) {
            State = 0;
            Cause = null;
            byte[] opcode = EnlilProtocol.Opcodes_SelfTestSafeModeInfo;
            int expectedDataOut = EnlilProtocol.LengthRecv_SelfTestSafeModeInfo;
            ByteStream send = new ByteStream(opcode);
            ByteStream receive;

            if(base.SendAndReceive(send, out receive, opcode, expectedDataOut) == false) {
                return false;
            }

            try {
                State = receive.GetByte();
                Cause = receive.GetChar(80);
            }
            catch {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Sends one Target byte and reads one status byte; it has the same shape as
        /// SettingsInterfaceOpen, so only the opcode tells the device which action to take.
        /// </summary>
        public virtual bool SettingsInterfaceClose(byte Target, out byte Status) {
            Status = 0;
            byte[] opcode = EnlilProtocol.Opcodes_SettingsInterfaceClose;
            int expectedDataOut = EnlilProtocol.LengthRecv_SettingsInterfaceClose;
            ByteStream send = new ByteStream(opcode);
            send.Put(Target);
            ByteStream receive;

            if(base.SendAndReceive(send, out receive, opcode, expectedDataOut) == false) {
                return false;
            }

            try {
                Status = receive.GetByte();
            }
            catch {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Takes the same Target byte as the close call and returns one status byte.
        /// </summary>
        public virtual bool SettingsInterfaceOpen(byte Target, out byte Status) {
            Status = 0;
            byte[] opcode = EnlilProtocol.Opcodes_SettingsInterfaceOpen;
            int expectedDataOut = EnlilProtocol.LengthRecv_SettingsInterfaceOpen;
            ByteStream send = new ByteStream(opcode);
            send.Put(Target);
            ByteStream receive;

            if(base.SendAndReceive(send, out receive, opcode, expectedDataOut) == false) {
                return false;
            }

            try {
                Status = receive.GetByte();
            }
            catch {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The request is Target, Collection and a ushort Key, in that order. The reply puts the
        /// signed int value ahead of the status byte.
        /// </summary>
        public virtual bool SettingsInterfaceRead(byte Target, byte Collection, ushort Key, out int Value, out byte Status) {
            Value = 0;
            Status = 0;
            byte[] opcode = EnlilProtocol.Opcodes_SettingsInterfaceRead;
            int expectedDataOut = EnlilProtocol.LengthRecv_SettingsInterfaceRead;
            ByteStream send = new ByteStream(opcode);
            send.Put(Target);
            send.Put(Collection);
            send.Put(Key);
            ByteStream receive;

            if(base.SendAndReceive(send, out receive, opcode, expectedDataOut) == false) {
                return false;
            }

            try {
                Value = receive.GetInt();
                Status = receive.GetByte();
            }
            catch {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The request carries Offset and Count after the key, but the reply is always read as 64
        /// ints plus a status byte. Value therefore has 64 entries whatever Count asked for.
        /// </summary>
        public virtual bool SettingsInterfaceReadArray(byte Target, byte Collection, ushort Key, ushort Offset, ushort Count, out int[] Value, out byte Status) {
            Value = null;
            Status = 0;
            byte[] opcode = EnlilProtocol.Opcodes_SettingsInterfaceReadArray;
            int expectedDataOut = EnlilProtocol.LengthRecv_SettingsInterfaceReadArray;
            ByteStream send = new ByteStream(opcode);
            send.Put(Target);
            send.Put(Collection);
            send.Put(Key);
            send.Put(Offset);
            send.Put(Count);
            ByteStream receive;

            if(base.SendAndReceive(send, out receive, opcode, expectedDataOut) == false) {
                return false;
            }

            try {
                // The 64 here must match the element count the reply carries; changing Count does
                // not change how much is read.
                Value = receive.GetInt(64);
                Status = receive.GetByte();
            }
            catch {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Asks for the size of one collection and returns it as a uint followed by a status byte.
        /// </summary>
        public virtual bool SettingsInterfaceReadCollectionSize(byte Target, byte Collection, out uint Size, out byte Status) {
            Size = 0;
            Status = 0;
            byte[] opcode = EnlilProtocol.Opcodes_SettingsInterfaceReadCollectionSize;
            int expectedDataOut = EnlilProtocol.LengthRecv_SettingsInterfaceReadCollectionSize;
            ByteStream send = new ByteStream(opcode);
            send.Put(Target);
            send.Put(Collection);
            ByteStream receive;

            if(base.SendAndReceive(send, out receive, opcode, expectedDataOut) == false) {
                return false;
            }

            try {
                Size = receive.GetUInt();
                Status = receive.GetByte();
            }
            catch {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Sends only the opcode, with no target or collection, and returns one status byte.
        /// </summary>
        public virtual bool SettingsInterfaceRestoreFactory(out byte Status) {
            Status = 0;
            byte[] opcode = EnlilProtocol.Opcodes_SettingsInterfaceRestoreFactory;
            int expectedDataOut = EnlilProtocol.LengthRecv_SettingsInterfaceRestoreFactory;
            ByteStream send = new ByteStream(opcode);
            ByteStream receive;

            if(base.SendAndReceive(send, out receive, opcode, expectedDataOut) == false) {
                return false;
            }

            try {
                Status = receive.GetByte();
            }
            catch {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The payload is Target, Collection, Key and then the signed int value, matching the read
        /// call's addressing; the reply is a status byte only.
        /// </summary>
        public virtual bool SettingsInterfaceWrite(byte Target, byte Collection, ushort Key, int Value, out byte Status) {
            Status = 0;
            byte[] opcode = EnlilProtocol.Opcodes_SettingsInterfaceWrite;
            int expectedDataOut = EnlilProtocol.LengthRecv_SettingsInterfaceWrite;
            ByteStream send = new ByteStream(opcode);
            send.Put(Target);
            send.Put(Collection);
            send.Put(Key);
            send.Put(Value);
            ByteStream receive;

            if(base.SendAndReceive(send, out receive, opcode, expectedDataOut) == false) {
                return false;
            }

            try {
                Status = receive.GetByte();
            }
            catch {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Sends the same addressing as the array read, then the values.
        /// </summary>
        public virtual bool SettingsInterfaceWriteArray(byte Target, byte Collection, ushort Key, ushort Offset, ushort Count, int[] Value, out byte Status) {
            Status = 0;
            byte[] opcode = EnlilProtocol.Opcodes_SettingsInterfaceWriteArray;
            int expectedDataOut = EnlilProtocol.LengthRecv_SettingsInterfaceWriteArray;
            ByteStream send = new ByteStream(opcode);
            send.Put(Target);
            send.Put(Collection);
            send.Put(Key);
            send.Put(Offset);
            send.Put(Count);
            // Value is written with a fixed count of 64, the same width the array read uses,
            // independent of the Count field sent just before it.
            send.Put(Value, 64);
            ByteStream receive;

            if(base.SendAndReceive(send, out receive, opcode, expectedDataOut) == false) {
                return false;
            }

            try {
                Status = receive.GetByte();
            }
            catch {
                return false;
            }
            return true;
        }
	
        /// <summary>
        /// Unlike the methods above, this one takes its reply length from a literal and calls
        /// SendAndReceive without the base qualifier.
        /// </summary>
        public virtual bool Pif2ControlCommand(byte Command, byte Boot, out byte Status)
        {
            Status = 0;
            byte[] opCode = Opcodes_Pif2ControlCommand;
            // A reply length of one byte matches the single GetByte below.
            int retLen = 1;

            ByteStream sendBytes = new ByteStream(opCode);
            sendBytes.Put(Command);
            sendBytes.Put(Boot);

            ByteStream retBytes;
            if (false == SendAndReceive(sendBytes, out retBytes, opCode, retLen))
            {
                return false;
            }

            try
            {
                Status = retBytes.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns a status byte followed by an 11-byte identifier.
        /// </summary>
        public virtual bool Pif2GetId(out byte Status, out byte[] Data)
        {
            Status = 0;
            Data = null;
            byte[] opCode = Opcodes_Pif2GetId;
            // Twelve is the status byte plus the 11 identifier bytes read below (1 + 11 = 12);
            // both numbers must change together.
            int retLen = 12;

            ByteStream sendBytes = new ByteStream(opCode);

            ByteStream retBytes;
            if (false == SendAndReceive(sendBytes, out retBytes, opCode, retLen))
            {
                return false;
            }

            try
            {
                Status = retBytes.GetByte();
                Data = retBytes.GetByte(11);
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Sends the bare opcode and expects a one-byte status reply.
        /// </summary>
        public virtual bool Pif2Open(out byte Status)
        {
            Status = 0;
            byte[] opCode = Opcodes_Pif2Open;
            int retLen = 1;

            ByteStream sendBytes = new ByteStream(opCode);

            ByteStream retBytes;
            if (false == SendAndReceive(sendBytes, out retBytes, opCode, retLen))
            {
                return false;
            }

            try
            {
                Status = retBytes.GetByte();
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Expects no reply data, so only the success of the exchange is reported.
        /// </summary>
        public virtual bool Pif2Close()
        {
            byte[] opCode = Opcodes_Pif2Close;
            // A reply length of zero means nothing is parsed; retBytes is received but never read.
            int retLen = 0;

            ByteStream sendBytes = new ByteStream(opCode);

            ByteStream retBytes;
            if (false == SendAndReceive(sendBytes, out retBytes, opCode, retLen))
            {
                return false;
            }
            return true;
        }
  /// <summary>
  /// Has the same request and reply layout as FlashPageInfo but uses its own opcode and length
  /// constants, and also has no status byte in the reply.
  /// </summary>
  public virtual bool ExternalFlashPageInfo(uint Page, out uint PageSize, out uint SegmentCount, out uint SegmentSize) {

   PageSize = 0;
   SegmentCount = 0;
   SegmentSize = 0;
   byte[] opcodes = Opcodes_ExternalFlashPageInfo;
   int lenRecv = LengthRecv_ExternalFlashPageInfo;
   var msgSend = new ByteStream(opcodes);


    msgSend.Put(Page);
  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    PageSize = msgRecv.GetUInt();
    SegmentCount = msgRecv.GetUInt();
    SegmentSize = msgRecv.GetUInt();
   } catch {
    return false;
   }
   return true;
  }

  /// <summary>
  /// Sends a page number and reads a uint CRC followed by a status byte. The CRC is passed through
  /// as received and not checked here.
  /// </summary>
  public virtual bool ExternalFlashGetPageCrc(uint Page, out uint Crc, out byte Status) {

   Crc = 0;
   Status = 0;
   byte[] opcodes = Opcodes_ExternalFlashGetPageCrc;
   int lenRecv = LengthRecv_ExternalFlashGetPageCrc;
   var msgSend = new ByteStream(opcodes);


    msgSend.Put(Page);
  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    Crc = msgRecv.GetUInt();
    Status = msgRecv.GetByte();
   } catch {
    return false;
   }
   return true;
  }

  /// <summary>
  /// Sends one page number and reads one status byte.
  /// </summary>
  public virtual bool ExternalFlashErasePage(uint Page, out byte Status) {

   Status = 0;
   byte[] opcodes = Opcodes_ExternalFlashErasePage;
   int lenRecv = LengthRecv_ExternalFlashErasePage;
   var msgSend = new ByteStream(opcodes);


    msgSend.Put(Page);
  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    Status = msgRecv.GetByte();
   } catch {
    return false;
   }
   return true;
  }

  /// <summary>
  /// Sends page, segment and Size as uints and then the data block, so the device gets an explicit
  /// size beside a fixed-width buffer.
  /// </summary>
  public virtual bool ExternalFlashWrite(uint Page, uint Segment, uint Size, byte[] Data, out byte Status) {

   Status = 0;
   byte[] opcodes = Opcodes_ExternalFlashWrite;
   int lenRecv = LengthRecv_ExternalFlashWrite;
   var msgSend = new ByteStream(opcodes);


    msgSend.Put(Page);
    msgSend.Put(Segment);
    msgSend.Put(Size);
    // Data is written with a fixed width of 256, while Size travels separately.
    msgSend.Put(Data, 256);
  
   ByteStream msgRecv;
   if (!SendAndReceive(msgSend, out msgRecv, opcodes, lenRecv)) {
    return false;
   }

   try {
    Status = msgRecv.GetByte();
   } catch {
    return false;
   }
   return true;
  }


        /// <summary>
        /// Unlike the external write, no size field is sent; the data width comes only from the
        /// shared constant.
        /// </summary>
        public virtual bool FlashWrite(uint Page, uint Segment, byte[] Data, out byte Status) {
            Status = 0;
            byte[] opcode = EnlilProtocol.Opcodes_FlashWrite;
            int expectedDataOut = EnlilProtocol.LengthRecv_FlashWrite;
            ByteStream send = new ByteStream(opcode);
            send.Put(Page);
            send.Put(Segment);
            // This must stay the same constant FlashRead uses for its data block, so a segment
            // read back has the same length as one written.
            send.Put(Data, EnlilProtocol.LengthRecv_FsmActiveStateNames);
            ByteStream receive;

            if(base.SendAndReceive(send, out receive, opcode, expectedDataOut) == false) {
                return false;
            }

            try {
                Status = receive.GetByte();
            }
            catch {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Sends one page number and returns the status byte, with the same shape as the external
        /// erase but a different opcode.
        /// </summary>
        public virtual bool FlashErasePage(uint Page, out byte Status) {
            Status = 0;
            byte[] opcode = EnlilProtocol.Opcodes_FlashErasePage;
            int expectedDataOut = EnlilProtocol.LengthRecv_FlashErasePage;
            ByteStream send = new ByteStream(opcode);
            send.Put(Page);
            ByteStream receive;

            if(base.SendAndReceive(send, out receive, opcode, expectedDataOut) == false) {
                return false;
            }

            try {
                Status = receive.GetByte();
            }
            catch {
                return false;
            }
            return true;
        }

}
}
