/*
 * Wraps each device command in a method that builds a request, passes it to the inherited
 * SendAndReceive and unpacks the reply into out parameters. Every method follows the same path: it
 * resets its out values to zero or null, seeds a ByteStream with the command's two-byte opcode
 * (group byte, then function byte), and appends its inputs in declaration order. It then calls the
 * base with the request, the opcode and the declared reply length. A false from the base is
 * returned at once; otherwise reply fields are read in a fixed order, and any exception during
 * that reading becomes false. The bool reports only the exchange and parsing, while the device's
 * own verdict arrives in a Status-style out value whose codes are the public constants at the end.
 */
using System;

namespace Galmeria.Cosmos {
    /// <summary>
    /// Derives from NautilusProtocol and sends all traffic through its SendAndReceive, overriding
    /// only OnNautilusResponse and OnNautilusEvent. The ProtocolEndpoint given to the constructor
    /// goes straight to the base, and this class adds no instance fields; its only data are the
    /// static opcode, length and code tables. SendAndReceive is called outside every try block, so
    /// an exception raised inside it is not caught by any method here. Only the reading of the
    /// reply is guarded.
    /// </summary>
    public class MagdaProtocol: NautilusProtocol {
        //
        // Constructor
        //
        public MagdaProtocol(ProtocolEndpoint e):base(e) {
        }

        //
        // Methods
        //
        public byte PROTOCOL_VERSION_NAUTILUS() {
            // Host-side protocol version triple (1, 0, 0) in the order Nautilus, Major, Minor. The
            // same names and order appear in the three bytes InfoProtocolVersion reads from the
            // device. Nothing in this class compares the two.
            return 1;
        }

        public byte PROTOCOL_VERSION_MAJOR() {
            // Major part of the host triple; each part is a constant in its own method body, so a
            // new protocol version means editing all three bodies together.
            return 0;
        }

        public byte PROTOCOL_VERSION_MINOR() {
            // Minor part of the host triple, returned as 0 like the major part.
            return 0;
        }

        //
        // Functions
        //
        public virtual bool InfoPing() {
            // Initialize function input parameter
            byte[] opcode = MagdaProtocol.Opcodes_InfoPing;
            // Ping sends only the opcode {0x00, 0x00} and declares a reply length of 0 through
            // LengthRecv_InfoPing. The outcome therefore rests entirely on the base call, and
            // there is nothing to parse afterwards.
            int expectedDataOut = MagdaProtocol.LengthRecv_InfoPing;
            // The request is just the opcode array wrapped in a ByteStream; with no input
            // parameters, nothing is appended.
            ByteStream send = new ByteStream(opcode);
            ByteStream receive;

            // Call base class
            if(base.SendAndReceive(send, out receive, opcode, expectedDataOut) == false) {
                // A false from SendAndReceive is passed on unchanged. A true means the exchange
                // completed, which for a ping with an empty reply is the whole answer.
                return false;
            }

            // Return out parameter values
            return true;
        }
        /// <summary>
        /// Reads the vendor name as one 16-character field. LengthRecv_InfoVendor is also 16, so
        /// the name makes up the entire reply, with no status byte after it.
        /// </summary>
        public virtual bool InfoVendor(out char[] VendorName) {
            // Initialize function input parameter
            VendorName = null;
            // VendorName is set to null first because C# requires every out parameter to be
            // assigned before any return. A caller that ignores the false result then sees null
            // rather than stale data.
            byte[] opcode = MagdaProtocol.Opcodes_InfoVendor;
            int expectedDataOut = MagdaProtocol.LengthRecv_InfoVendor;
            ByteStream send = new ByteStream(opcode);
            ByteStream receive;

            // Call base class
            if(base.SendAndReceive(send, out receive, opcode, expectedDataOut) == false) {
                return false;
            }

            // Return out parameter values
            try {
                // GetChar(16) asks for exactly 16 characters. No trimming of padding or
                // terminators is done in this method, so callers receive the raw field.
                VendorName = receive.GetChar(16);
            }
            catch {
                // Any exception raised while reading is swallowed and reported as false, with
                // VendorName still null since the only assignment never completed.
                return false;
            }
            return true;
        }
        /// <summary>
        /// Same layout as InfoVendor, a single 16-character field against a declared reply length
        /// of 16, but sent with function byte 0x02 and no parameters.
        /// </summary>
        public virtual bool InfoProduct(out char[] ProductName) {
            // Initialize function input parameter
            ProductName = null;
            byte[] opcode = MagdaProtocol.Opcodes_InfoProduct;
            int expectedDataOut = MagdaProtocol.LengthRecv_InfoProduct;
            ByteStream send = new ByteStream(opcode);
            ByteStream receive;

            // Call base class
            if(base.SendAndReceive(send, out receive, opcode, expectedDataOut) == false) {
                return false;
            }

            // Return out parameter values
            try {
                // The product name is the only field read. If fields were ever added to this
                // reply, LengthRecv_InfoProduct would have to grow with them, since that constant
                // is what the base receives.
                ProductName = receive.GetChar(16);
            }
            catch {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Returns four single-byte fields from a 4-byte reply, in the order Mode, Major, Minor,
        /// Build. Mode takes the Info_Version_Mode_* values: Loader 0, Application 1, Service 2.
        /// </summary>
        public virtual bool InfoVersion(out byte Mode, out byte Major, out byte Minor, out byte Build) {
            // Initialize function input parameter
            Mode = 0;
            Major = 0;
            Minor = 0;
            Build = 0;
            byte[] opcode = MagdaProtocol.Opcodes_InfoVersion;
            int expectedDataOut = MagdaProtocol.LengthRecv_InfoVersion;
            ByteStream send = new ByteStream(opcode);
            ByteStream receive;

            // Call base class
            if(base.SendAndReceive(send, out receive, opcode, expectedDataOut) == false) {
                return false;
            }

            // Return out parameter values
            try {
                // The four GetByte calls consume the reply strictly in sequence. Because every
                // field has the same type, swapping two of these lines would compile and run while
                // silently swapping the values.
                Mode = receive.GetByte();
                Major = receive.GetByte();
                Minor = receive.GetByte();
                Build = receive.GetByte();
            }
            catch {
                // If a read throws partway, fields read before it keep their values and the rest
                // stay 0. The outputs are therefore only meaningful when the method returns true.
                return false;
            }
            return true;
        }
        /// <summary>
        /// The board name is a 32-character field forming the entire 32-byte reply, twice the width
        /// of the vendor and product names.
        /// </summary>
        public virtual bool InfoBoard(out char[] BoardName) {
            // Initialize function input parameter
            BoardName = null;
            byte[] opcode = MagdaProtocol.Opcodes_InfoBoard;
            int expectedDataOut = MagdaProtocol.LengthRecv_InfoBoard;
            ByteStream send = new ByteStream(opcode);
            ByteStream receive;

            // Call base class
            if(base.SendAndReceive(send, out receive, opcode, expectedDataOut) == false) {
                return false;
            }

            // Return out parameter values
            try {
                // The 32 passed to GetChar must agree with LengthRecv_InfoBoard, which is also 32;
                // the two are separate literals and have to be changed together.
                BoardName = receive.GetChar(32);
            }
            catch {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Reads a 16-byte identifier as raw bytes rather than characters, so no text
        /// interpretation is applied. The declared reply length is likewise 16.
        /// </summary>
        public virtual bool InfoReadUniqueId(out byte[] Id) {
            // Initialize function input parameter
            Id = null;
            byte[] opcode = MagdaProtocol.Opcodes_InfoReadUniqueId;
            int expectedDataOut = MagdaProtocol.LengthRecv_InfoReadUniqueId;
            ByteStream send = new ByteStream(opcode);
            ByteStream receive;

            // Call base class
            if(base.SendAndReceive(send, out receive, opcode, expectedDataOut) == false) {
                return false;
            }

            // Return out parameter values
            try {
                // The counted GetByte overload returns an array, here for 16 bytes, unlike the
                // single-byte GetByte used for status fields.
                Id = receive.GetByte(16);
            }
            catch {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Writes a 16-byte identifier and reads back one status byte:
        /// Info_WriteUniqueId_Status_Success (1) or _Failed (0). A true return only means the reply
        /// arrived and was parsed, so the caller must still check Status.
        /// </summary>
        public virtual bool InfoWriteUniqueId(byte[] Id, out byte Status) {
            // Initialize function input parameter
            Status = 0;
            byte[] opcode = MagdaProtocol.Opcodes_InfoWriteUniqueId;
            int expectedDataOut = MagdaProtocol.LengthRecv_InfoWriteUniqueId;
            ByteStream send = new ByteStream(opcode);
            // Id is written with a fixed count of 16, mirroring the 16 bytes InfoReadUniqueId
            // returns. The request is therefore the opcode followed by the identifier block.
            send.Put(Id, 16);
            ByteStream receive;

            // Call base class
            if(base.SendAndReceive(send, out receive, opcode, expectedDataOut) == false) {
                return false;
            }

            // Return out parameter values
            try {
                // This status byte is the whole 1-byte reply declared by
                // LengthRecv_InfoWriteUniqueId.
                Status = receive.GetByte();
            }
            catch {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Fetches a 32-character name under function byte 0x07, parsed the same way as InfoBoard.
        /// </summary>
        public virtual bool InfoName(out char[] Name) {
            // Initialize function input parameter
            Name = null;
            byte[] opcode = MagdaProtocol.Opcodes_InfoName;
            int expectedDataOut = MagdaProtocol.LengthRecv_InfoName;
            ByteStream send = new ByteStream(opcode);
            ByteStream receive;

            // Call base class
            if(base.SendAndReceive(send, out receive, opcode, expectedDataOut) == false) {
                return false;
            }

            // Return out parameter values
            try {
                // No status byte follows the name, so failure is signalled only through the false
                // return, with Name left null.
                Name = receive.GetChar(32);
            }
            catch {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Reads the device's protocol version as three bytes, Nautilus, Major, Minor. This matches
        /// the 3-byte LengthRecv_InfoProtocolVersion and the order of the PROTOCOL_VERSION_*
        /// methods above.
        /// </summary>
        public virtual bool InfoProtocolVersion(out byte Nautilus, out byte Major, out byte Minor) {
            // Initialize function input parameter
            Nautilus = 0;
            Major = 0;
            Minor = 0;
            byte[] opcode = MagdaProtocol.Opcodes_InfoProtocolVersion;
            int expectedDataOut = MagdaProtocol.LengthRecv_InfoProtocolVersion;
            ByteStream send = new ByteStream(opcode);
            ByteStream receive;

            // Call base class
            if(base.SendAndReceive(send, out receive, opcode, expectedDataOut) == false) {
                return false;
            }

            // Return out parameter values
            try {
                // Nautilus is first on the wire. For example, a reply of 1, 0, 0 yields Nautilus =
                // 1, Major = 0, Minor = 0, the same triple the host methods return.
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
        /// Bootloader version as Major, Minor, Build, one byte each, for a 3-byte reply. Unlike
        /// InfoVersion, no Mode byte comes first.
        /// </summary>
        public virtual bool InfoBootloaderVersion(out byte Major, out byte Minor, out byte Build) {
            // Initialize function input parameter
            Major = 0;
            Minor = 0;
            Build = 0;
            byte[] opcode = MagdaProtocol.Opcodes_InfoBootloaderVersion;
            int expectedDataOut = MagdaProtocol.LengthRecv_InfoBootloaderVersion;
            ByteStream send = new ByteStream(opcode);
            ByteStream receive;

            // Call base class
            if(base.SendAndReceive(send, out receive, opcode, expectedDataOut) == false) {
                return false;
            }

            // Return out parameter values
            try {
                // The read order is Major, then Minor, then Build. On a parsing failure, the
                // outputs not yet reached stay 0.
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
        /// Single-byte board revision that fills the 1-byte reply; the value is passed through
        /// without interpretation.
        /// </summary>
        public virtual bool InfoBoardRevision(out byte Revision) {
            // Initialize function input parameter
            Revision = 0;
            byte[] opcode = MagdaProtocol.Opcodes_InfoBoardRevision;
            int expectedDataOut = MagdaProtocol.LengthRecv_InfoBoardRevision;
            ByteStream send = new ByteStream(opcode);
            ByteStream receive;

            // Call base class
            if(base.SendAndReceive(send, out receive, opcode, expectedDataOut) == false) {
                return false;
            }

            // Return out parameter values
            try {
                Revision = receive.GetByte();
            }
            catch {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Reads one temperature slot. Slot is appended after opcode {0x81, 0x00}, and the reply is
        /// a uint named MilliCelsius followed by a status byte. That is 4 + 1 = 5 bytes, matching
        /// LengthRecv_ApplicationGetTemperature.
        /// </summary>
        public virtual bool ApplicationGetTemperature(byte Slot, out uint MilliCelsius, out byte Status) {
            // Initialize function input parameter
            MilliCelsius = 0;
            Status = 0;
            byte[] opcode = MagdaProtocol.Opcodes_ApplicationGetTemperature;
            int expectedDataOut = MagdaProtocol.LengthRecv_ApplicationGetTemperature;
            ByteStream send = new ByteStream(opcode);
            // Slot is the only request parameter and is a byte, so slot numbers above 255 cannot
            // be expressed.
            send.Put(Slot);
            ByteStream receive;

            // Call base class
            if(base.SendAndReceive(send, out receive, opcode, expectedDataOut) == false) {
                return false;
            }

            // Return out parameter values
            try {
                // The uint precedes Status in the reply. Reading Status first would take its value
                // from the first temperature byte and shift the uint by one position.
                MilliCelsius = receive.GetUInt();
                Status = receive.GetByte();
            }
            catch {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Returns the PWM state of one slot: DutyCycle and Period as uints, then Output
        /// (Application_GetPwm_Output_Enabled 1 or _Disabled 0) and Status. Counting 4 bytes per
        /// uint, that adds up to 4 + 4 + 1 + 1 = 10.
        /// </summary>
        public virtual bool ApplicationGetPwm(byte Slot, out uint DutyCycle, out uint Period, out byte Output, out byte Status) {
            // Initialize function input parameter
            DutyCycle = 0;
            Period = 0;
            Output = 0;
            Status = 0;
            byte[] opcode = MagdaProtocol.Opcodes_ApplicationGetPwm;
            int expectedDataOut = MagdaProtocol.LengthRecv_ApplicationGetPwm;
            ByteStream send = new ByteStream(opcode);
            send.Put(Slot);
            ByteStream receive;

            // Call base class
            if(base.SendAndReceive(send, out receive, opcode, expectedDataOut) == false) {
                return false;
            }

            // Return out parameter values
            try {
                // DutyCycle and Period share a type, so the order of these two reads is the only
                // thing that distinguishes them.
                DutyCycle = receive.GetUInt();
                Period = receive.GetUInt();
                Output = receive.GetByte();
                Status = receive.GetByte();
            }
            catch {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Sends a one-byte Target and reads a single status byte:
        /// Application_FlushSettings_Status_Success (1) or _Failed (0). No constants in this class
        /// name the Target values.
        /// </summary>
        public virtual bool ApplicationFlushSettings(byte Target, out byte Status) {
            // Initialize function input parameter
            Status = 0;
            byte[] opcode = MagdaProtocol.Opcodes_ApplicationFlushSettings;
            int expectedDataOut = MagdaProtocol.LengthRecv_ApplicationFlushSettings;
            ByteStream send = new ByteStream(opcode);
            send.Put(Target);
            ByteStream receive;

            // Call base class
            if(base.SendAndReceive(send, out receive, opcode, expectedDataOut) == false) {
                return false;
            }

            // Return out parameter values
            try {
                Status = receive.GetByte();
            }
            catch {
                return false;
            }
            return true;
        }
        /// <summary>
        /// The request carries CoilNo as a byte and MilliVolt as a ushort, so 1 + 2 parameter bytes
        /// follow opcode {0x80, 0x00}. MilliVolt can express at most 65535.
        /// </summary>
        public virtual bool ServiceSmpsSetSupplyVoltage(byte CoilNo, ushort MilliVolt, out byte Status) {
            // Initialize function input parameter
            Status = 0;
            byte[] opcode = MagdaProtocol.Opcodes_ServiceSmpsSetSupplyVoltage;
            int expectedDataOut = MagdaProtocol.LengthRecv_ServiceSmpsSetSupplyVoltage;
            ByteStream send = new ByteStream(opcode);
            send.Put(CoilNo);
            // The parameters carry no tags, only their position, so CoilNo must be appended before
            // MilliVolt.
            send.Put(MilliVolt);
            ByteStream receive;

            // Call base class
            if(base.SendAndReceive(send, out receive, opcode, expectedDataOut) == false) {
                return false;
            }

            // Return out parameter values
            try {
                // A Status of 1 is Service_SmpsSetSupplyVoltage_Status_Success and 0 is _Failed. A
                // true return with Status 0 means the exchange worked but the device reported
                // failure.
                Status = receive.GetByte();
            }
            catch {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Reads back the supply voltage of one coil as a ushort MilliVolt followed by a status
        /// byte, 2 + 1 = 3 bytes. It uses the same one-byte CoilNo as the set command.
        /// </summary>
        public virtual bool ServiceSmpsGetSupplyVoltage(byte CoilNo, out ushort MilliVolt, out byte Status) {
            // Initialize function input parameter
            MilliVolt = 0;
            Status = 0;
            byte[] opcode = MagdaProtocol.Opcodes_ServiceSmpsGetSupplyVoltage;
            int expectedDataOut = MagdaProtocol.LengthRecv_ServiceSmpsGetSupplyVoltage;
            ByteStream send = new ByteStream(opcode);
            send.Put(CoilNo);
            ByteStream receive;

            // Call base class
            if(base.SendAndReceive(send, out receive, opcode, expectedDataOut) == false) {
                return false;
            }

            // Return out parameter values
            try {
                // GetUShort consumes two bytes, leaving Status as the third and last byte of the
                // reply.
                MilliVolt = receive.GetUShort();
                Status = receive.GetByte();
            }
            catch {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Switches one coil's supply. Enable is meant to be Service_SmpsEnable_Enable_Enable (1)
        /// or _Disable (0), but it is sent unchecked, so any other byte reaches the device as
        /// given.
        /// </summary>
        public virtual bool ServiceSmpsEnable(byte CoilNo, byte Enable, out byte Status) {
            // Initialize function input parameter
            Status = 0;
            byte[] opcode = MagdaProtocol.Opcodes_ServiceSmpsEnable;
            int expectedDataOut = MagdaProtocol.LengthRecv_ServiceSmpsEnable;
            ByteStream send = new ByteStream(opcode);
            send.Put(CoilNo);
            send.Put(Enable);
            ByteStream receive;

            // Call base class
            if(base.SendAndReceive(send, out receive, opcode, expectedDataOut) == false) {
                return false;
            }

            // Return out parameter values
            try {
                Status = receive.GetByte();
            }
            catch {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Reports whether a coil's supply is on: IsEnabled
        /// (Service_IsSmpsEnabled_IsEnabled_Enabled 1 or _Disabled 0) followed by Status, a 2-byte
        /// reply.
        /// </summary>
        public virtual bool ServiceIsSmpsEnabled(byte CoilNo, out byte IsEnabled, out byte Status) {
            // Initialize function input parameter
            IsEnabled = 0;
            Status = 0;
            byte[] opcode = MagdaProtocol.Opcodes_ServiceIsSmpsEnabled;
            int expectedDataOut = MagdaProtocol.LengthRecv_ServiceIsSmpsEnabled;
            ByteStream send = new ByteStream(opcode);
            send.Put(CoilNo);
            ByteStream receive;

            // Call base class
            if(base.SendAndReceive(send, out receive, opcode, expectedDataOut) == false) {
                return false;
            }

            // Return out parameter values
            try {
                // IsEnabled is read and assigned before Status, so it holds whatever byte arrived
                // even when Status then reports failure (0).
                IsEnabled = receive.GetByte();
                Status = receive.GetByte();
            }
            catch {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Sends the bare opcode {0x01, 0x00} and reads one status byte: Boot_Reset_Status_Success
        /// (1) or _Failed (0).
        /// </summary>
        public virtual bool BootReset(out byte Status) {
            // Initialize function input parameter
            Status = 0;
            byte[] opcode = MagdaProtocol.Opcodes_BootReset;
            int expectedDataOut = MagdaProtocol.LengthRecv_BootReset;
            ByteStream send = new ByteStream(opcode);
            ByteStream receive;

            // Call base class
            if(base.SendAndReceive(send, out receive, opcode, expectedDataOut) == false) {
                return false;
            }

            // Return out parameter values
            try {
                Status = receive.GetByte();
            }
            catch {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Selects an image by Mode, one of the Boot_RunImage_Mode_* values: Loader 0, Application
        /// 1, Service 2, with 3 to 7 listed as reserved. One status byte comes back.
        /// </summary>
        public virtual bool BootRunImage(byte Mode, out byte Status) {
            // Initialize function input parameter
            Status = 0;
            byte[] opcode = MagdaProtocol.Opcodes_BootRunImage;
            int expectedDataOut = MagdaProtocol.LengthRecv_BootRunImage;
            ByteStream send = new ByteStream(opcode);
            // Mode is not range-checked here, so values above 7 are sent unchanged.
            send.Put(Mode);
            ByteStream receive;

            // Call base class
            if(base.SendAndReceive(send, out receive, opcode, expectedDataOut) == false) {
                return false;
            }

            // Return out parameter values
            try {
                Status = receive.GetByte();
            }
            catch {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Same request shape as BootRunImage, a single Mode byte after the opcode, but under
        /// function byte 0x02. It has its own Boot_VerifyImage_* constants with identical values.
        /// </summary>
        public virtual bool BootVerifyImage(byte Mode, out byte Status) {
            // Initialize function input parameter
            Status = 0;
            byte[] opcode = MagdaProtocol.Opcodes_BootVerifyImage;
            int expectedDataOut = MagdaProtocol.LengthRecv_BootVerifyImage;
            ByteStream send = new ByteStream(opcode);
            send.Put(Mode);
            ByteStream receive;

            // Call base class
            if(base.SendAndReceive(send, out receive, opcode, expectedDataOut) == false) {
                return false;
            }

            // Return out parameter values
            try {
                Status = receive.GetByte();
            }
            catch {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Sends Address as a uint after opcode {0x01, 0x03} and reads one status byte,
        /// Boot_RunAddress_Status_Success (1) or _Failed (0).
        /// </summary>
        public virtual bool BootRunAddress(uint Address, out byte Status) {
            // Initialize function input parameter
            Status = 0;
            byte[] opcode = MagdaProtocol.Opcodes_BootRunAddress;
            int expectedDataOut = MagdaProtocol.LengthRecv_BootRunAddress;
            ByteStream send = new ByteStream(opcode);
            send.Put(Address);
            ByteStream receive;

            // Call base class
            if(base.SendAndReceive(send, out receive, opcode, expectedDataOut) == false) {
                return false;
            }

            // Return out parameter values
            try {
                Status = receive.GetByte();
            }
            catch {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Counterpart of BootRunAddress under function byte 0x04, with the same single-uint
        /// request and single-status reply.
        /// </summary>
        public virtual bool BootVerifyAddress(uint Address, out byte Status) {
            // Initialize function input parameter
            Status = 0;
            byte[] opcode = MagdaProtocol.Opcodes_BootVerifyAddress;
            int expectedDataOut = MagdaProtocol.LengthRecv_BootVerifyAddress;
            ByteStream send = new ByteStream(opcode);
            send.Put(Address);
            ByteStream receive;

            // Call base class
            if(base.SendAndReceive(send, out receive, opcode, expectedDataOut) == false) {
                return false;
            }

            // Return out parameter values
            try {
                Status = receive.GetByte();
            }
            catch {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Reads the boot flag block: BootIndex as a uint, an Executables array of uints, then
        /// BackdoorEnabled and Status as single bytes. LengthRecv_BootReadBootFlags declares 54
        /// bytes for it.
        /// </summary>
        public virtual bool BootReadBootFlags(out uint BootIndex, out uint[] Executables, out byte BackdoorEnabled, out byte Status) {
            // Initialize function input parameter
            BootIndex = 0;
            Executables = null;
            BackdoorEnabled = 0;
            Status = 0;
            byte[] opcode = MagdaProtocol.Opcodes_BootReadBootFlags;
            int expectedDataOut = MagdaProtocol.LengthRecv_BootReadBootFlags;
            ByteStream send = new ByteStream(opcode);
            ByteStream receive;

            // Call base class
            if(base.SendAndReceive(send, out receive, opcode, expectedDataOut) == false) {
                return false;
            }

            // Return out parameter values
            try {
                BootIndex = receive.GetUInt();
                // The element count for Executables is LengthRecv_FlashPageInfo, which is 12, so
                // 12 uints are read. Then 4 + 12 × 4 + 1 + 1 = 54 matches the declared reply
                // length. Changing LengthRecv_FlashPageInfo would therefore reshape this reply as
                // well as FlashPageInfo's.
                Executables = receive.GetUInt(MagdaProtocol.LengthRecv_FlashPageInfo);
                // BackdoorEnabled and Status are the last two bytes and are read only after all 12
                // Executables entries; any change in that count moves both.
                BackdoorEnabled = receive.GetByte();
                Status = receive.GetByte();
            }
            catch {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Writes the block BootReadBootFlags reads, minus the status: BootIndex, 12 Executables
        /// entries and BackdoorEnabled. The reply is one status byte,
        /// Boot_WriteBootFlags_Status_Success (1) or _Failed (0).
        /// </summary>
        public virtual bool BootWriteBootFlags(uint BootIndex, uint[] Executables, byte BackdoorEnabled, out byte Status) {
            // Initialize function input parameter
            Status = 0;
            byte[] opcode = MagdaProtocol.Opcodes_BootWriteBootFlags;
            int expectedDataOut = MagdaProtocol.LengthRecv_BootWriteBootFlags;
            ByteStream send = new ByteStream(opcode);
            send.Put(BootIndex);
            // Executables is written with the same count of 12, taken from
            // LengthRecv_FlashPageInfo, that BootReadBootFlags uses. A block that is read and
            // written back therefore keeps its shape.
            send.Put(Executables, MagdaProtocol.LengthRecv_FlashPageInfo);
            send.Put(BackdoorEnabled);
            ByteStream receive;

            // Call base class
            if(base.SendAndReceive(send, out receive, opcode, expectedDataOut) == false) {
                return false;
            }

            // Return out parameter values
            try {
                Status = receive.GetByte();
            }
            catch {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Like BootRunImage but with an argument text: the Mode byte, then Args written as a
        /// character field, and one status byte back.
        /// </summary>
        public virtual bool BootRunImageArgs(byte Mode, char[] Args, out byte Status) {
            // Initialize function input parameter
            Status = 0;
            byte[] opcode = MagdaProtocol.Opcodes_BootRunImageArgs;
            int expectedDataOut = MagdaProtocol.LengthRecv_BootRunImageArgs;
            ByteStream send = new ByteStream(opcode);
            send.Put(Mode);
            // The width passed to Put for Args is the literal 230 on every call; it is not tied to
            // any named constant or to Args.Length.
            send.Put(Args, 230);
            ByteStream receive;

            // Call base class
            if(base.SendAndReceive(send, out receive, opcode, expectedDataOut) == false) {
                return false;
            }

            // Return out parameter values
            try {
                Status = receive.GetByte();
            }
            catch {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Returns the number of buttons as a uint filling the 4-byte reply. ButtonGet and
        /// ButtonSet address a button by a uint Id of the same width.
        /// </summary>
        public virtual bool ButtonCount(out uint Count) {
            // Initialize function input parameter
            Count = 0;
            byte[] opcode = MagdaProtocol.Opcodes_ButtonCount;
            int expectedDataOut = MagdaProtocol.LengthRecv_ButtonCount;
            ByteStream send = new ByteStream(opcode);
            ByteStream receive;

            // Call base class
            if(base.SendAndReceive(send, out receive, opcode, expectedDataOut) == false) {
                return false;
            }

            // Return out parameter values
            try {
                Count = receive.GetUInt();
            }
            catch {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Reads one button's record: Input and Stimuli as signed ints, Mode as a Button_Get_Mode_*
        /// byte (Normal 0, Mix 1, Override 2, Off 3), then Type and Descriptor as 16-character
        /// fields.
        /// </summary>
        public virtual bool ButtonGet(uint Id, out int Input, out int Stimuli, out byte Mode, out char[] Type, out char[] Descriptor) {
            // Initialize function input parameter
            Input = 0;
            Stimuli = 0;
            Mode = 0;
            Type = null;
            Descriptor = null;
            byte[] opcode = MagdaProtocol.Opcodes_ButtonGet;
            int expectedDataOut = MagdaProtocol.LengthRecv_ButtonGet;
            ByteStream send = new ByteStream(opcode);
            send.Put(Id);
            ByteStream receive;

            // Call base class
            if(base.SendAndReceive(send, out receive, opcode, expectedDataOut) == false) {
                return false;
            }

            // Return out parameter values
            try {
                // The wire order is Input, Stimuli, Mode, Type, Descriptor. Counting 4 bytes per
                // int and one per character, 4 + 4 + 1 + 16 + 16 = 41, which is
                // LengthRecv_ButtonGet.
                Input = receive.GetInt();
                Stimuli = receive.GetInt();
                Mode = receive.GetByte();
                // Type and Descriptor are adjacent 16-character fields, so swapping these two
                // reads would compile and run while mixing up the texts.
                Type = receive.GetChar(16);
                Descriptor = receive.GetChar(16);
            }
            catch {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Writes Stimuli and Mode for button Id. The request is Id (uint), Stimuli (int), Mode
        /// (byte) after opcode {0x0b, 0x02}. Mode takes the Button_Set_Mode_* values, which repeat
        /// the Button_Get_Mode_* numbering.
        /// </summary>
        public virtual bool ButtonSet(uint Id, int Stimuli, byte Mode, out byte Status) {
            // Initialize function input parameter
            Status = 0;
            byte[] opcode = MagdaProtocol.Opcodes_ButtonSet;
            int expectedDataOut = MagdaProtocol.LengthRecv_ButtonSet;
            ByteStream send = new ByteStream(opcode);
            // Id goes first, matching the order ButtonGet uses for its single Id parameter.
            // Stimuli and Mode follow in the order they appear in the signature.
            send.Put(Id);
            send.Put(Stimuli);
            send.Put(Mode);
            ByteStream receive;

            // Call base class
            if(base.SendAndReceive(send, out receive, opcode, expectedDataOut) == false) {
                return false;
            }

            // Return out parameter values
            try {
                Status = receive.GetByte();
            }
            catch {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Batches button updates: Count goes out as a byte, followed by the Id, Stimuli and Mode
        /// arrays, and an array of status bytes comes back.
        /// </summary>
        public virtual bool ButtonSetMultiple(byte Count, uint[] Id, int[] Stimuli, byte[] Mode, out byte[] Status) {
            // Initialize function input parameter
            Status = null;
            byte[] opcode = MagdaProtocol.Opcodes_ButtonSetMultiple;
            int expectedDataOut = MagdaProtocol.LengthRecv_ButtonSetMultiple;
            ByteStream send = new ByteStream(opcode);
            send.Put(Count);
            // Each array is written with an element count of LengthRecv_ButtonSetMultiple, which
            // is 4, regardless of Count. The request therefore always carries four Ids, four
            // Stimuli and four Modes, with Count sent separately before them.
            send.Put(Id, MagdaProtocol.LengthRecv_ButtonSetMultiple);
            send.Put(Stimuli, MagdaProtocol.LengthRecv_ButtonSetMultiple);
            send.Put(Mode, MagdaProtocol.LengthRecv_ButtonSetMultiple);
            ByteStream receive;

            // Call base class
            if(base.SendAndReceive(send, out receive, opcode, expectedDataOut) == false) {
                return false;
            }

            // Return out parameter values
            try {
                // Status is read as 4 bytes, again sized by LengthRecv_ButtonSetMultiple, which
                // also serves as the reply length. The batch width and the reply size therefore
                // move together if that constant changes.
                Status = receive.GetByte(MagdaProtocol.LengthRecv_ButtonSetMultiple);
            }
            catch {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Number of debug loggers as a single byte, so at most 255 can be reported. The other
        /// logger calls take a byte Id of the same width.
        /// </summary>
        public virtual bool DebugLoggerCount(out byte Count) {
            // Initialize function input parameter
            Count = 0;
            byte[] opcode = MagdaProtocol.Opcodes_DebugLoggerCount;
            int expectedDataOut = MagdaProtocol.LengthRecv_DebugLoggerCount;
            ByteStream send = new ByteStream(opcode);
            ByteStream receive;

            // Call base class
            if(base.SendAndReceive(send, out receive, opcode, expectedDataOut) == false) {
                return false;
            }

            // Return out parameter values
            try {
                Count = receive.GetByte();
            }
            catch {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Returns the 32-character descriptor of logger Id as the whole 32-byte reply.
        /// </summary>
        public virtual bool DebugLoggerInfo(byte Id, out char[] Descriptor) {
            // Initialize function input parameter
            Descriptor = null;
            byte[] opcode = MagdaProtocol.Opcodes_DebugLoggerInfo;
            int expectedDataOut = MagdaProtocol.LengthRecv_DebugLoggerInfo;
            ByteStream send = new ByteStream(opcode);
            send.Put(Id);
            ByteStream receive;

            // Call base class
            if(base.SendAndReceive(send, out receive, opcode, expectedDataOut) == false) {
                return false;
            }

            // Return out parameter values
            try {
                Descriptor = receive.GetChar(32);
            }
            catch {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Number of sources of logger Id as one byte. It pairs with DebugLoggerSourceInfo, which
        /// takes both the logger Id and a SourceId.
        /// </summary>
        public virtual bool DebugLoggerSourceCount(byte Id, out byte SourceCount) {
            // Initialize function input parameter
            SourceCount = 0;
            byte[] opcode = MagdaProtocol.Opcodes_DebugLoggerSourceCount;
            int expectedDataOut = MagdaProtocol.LengthRecv_DebugLoggerSourceCount;
            ByteStream send = new ByteStream(opcode);
            send.Put(Id);
            ByteStream receive;

            // Call base class
            if(base.SendAndReceive(send, out receive, opcode, expectedDataOut) == false) {
                return false;
            }

            // Return out parameter values
            try {
                SourceCount = receive.GetByte();
            }
            catch {
                return false;
            }
            return true;
        }
        /// <summary>
        /// The request holds two bytes after the opcode, Id then SourceId. The reply is a single
        /// 32-character descriptor.
        /// </summary>
        public virtual bool DebugLoggerSourceInfo(byte Id, byte SourceId, out char[] Descriptor) {
            // Initialize function input parameter
            Descriptor = null;
            byte[] opcode = MagdaProtocol.Opcodes_DebugLoggerSourceInfo;
            int expectedDataOut = MagdaProtocol.LengthRecv_DebugLoggerSourceInfo;
            ByteStream send = new ByteStream(opcode);
            send.Put(Id);
            // SourceId follows Id; reversing the two Put calls would query a different logger and
            // source without any error from this method.
            send.Put(SourceId);
            ByteStream receive;

            // Call base class
            if(base.SendAndReceive(send, out receive, opcode, expectedDataOut) == false) {
                return false;
            }

            // Return out parameter values
            try {
                Descriptor = receive.GetChar(32);
            }
            catch {
                return false;
            }
            return true;
        }
        /// <summary>
        /// TicksPerSecond for logger Id as a uint in a 4-byte reply. DebugLoggerTime returns a uint
        /// Time for the same Id, so if Time counts those ticks, 5000 at 1000 ticks per second would
        /// be 5 seconds.
        /// </summary>
        public virtual bool DebugLoggerTimeResolution(byte Id, out uint TicksPerSecond) {
            // Initialize function input parameter
            TicksPerSecond = 0;
            byte[] opcode = MagdaProtocol.Opcodes_DebugLoggerTimeResolution;
            int expectedDataOut = MagdaProtocol.LengthRecv_DebugLoggerTimeResolution;
            ByteStream send = new ByteStream(opcode);
            send.Put(Id);
            ByteStream receive;

            // Call base class
            if(base.SendAndReceive(send, out receive, opcode, expectedDataOut) == false) {
                return false;
            }

            // Return out parameter values
            try {
                TicksPerSecond = receive.GetUInt();
            }
            catch {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Reads entries from logger Id: Data as a 256-byte block, then Entries and Status as
        /// single bytes. That is 256 + 1 + 1 = 258, matching LengthRecv_DebugLoggerReadEntries.
        /// </summary>
        public virtual bool DebugLoggerReadEntries(byte Id, out byte[] Data, out byte Entries, out byte Status) {
            // Initialize function input parameter
            Data = null;
            Entries = 0;
            Status = 0;
            byte[] opcode = MagdaProtocol.Opcodes_DebugLoggerReadEntries;
            int expectedDataOut = MagdaProtocol.LengthRecv_DebugLoggerReadEntries;
            ByteStream send = new ByteStream(opcode);
            send.Put(Id);
            ByteStream receive;

            // Call base class
            if(base.SendAndReceive(send, out receive, opcode, expectedDataOut) == false) {
                return false;
            }

            // Return out parameter values
            try {
                // The 256 comes from LengthRecv_FsmActiveStateNames, which FsmReadLog, FlashWrite,
                // FlashRead and both settings byte-array commands also use as their block size;
                // changing it resizes all of them.
                Data = receive.GetByte(MagdaProtocol.LengthRecv_FsmActiveStateNames);
                Entries = receive.GetByte();
                // Status takes the DebugLogger_ReadEntries_Status_* values: Empty 0, Ok 1,
                // Datalost 2, Badid 3. Here 0 means empty, not a failure as in most other
                // commands.
                Status = receive.GetByte();
            }
            catch {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Deletes an entry of logger Id and returns one status byte,
        /// DebugLogger_DeleteEntry_Status_Success (1) or _Empty (0).
        /// </summary>
        public virtual bool DebugLoggerDeleteEntry(byte Id, out byte Status) {
            // Initialize function input parameter
            Status = 0;
            byte[] opcode = MagdaProtocol.Opcodes_DebugLoggerDeleteEntry;
            int expectedDataOut = MagdaProtocol.LengthRecv_DebugLoggerDeleteEntry;
            ByteStream send = new ByteStream(opcode);
            send.Put(Id);
            ByteStream receive;

            // Call base class
            if(base.SendAndReceive(send, out receive, opcode, expectedDataOut) == false) {
                return false;
            }

            // Return out parameter values
            try {
                Status = receive.GetByte();
            }
            catch {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Current Time of logger Id, a uint that fills the 4-byte reply. It is read with no status
        /// byte, so only the bool signals failure.
        /// </summary>
        public virtual bool DebugLoggerTime(byte Id, out uint Time) {
            // Initialize function input parameter
            Time = 0;
            byte[] opcode = MagdaProtocol.Opcodes_DebugLoggerTime;
            int expectedDataOut = MagdaProtocol.LengthRecv_DebugLoggerTime;
            ByteStream send = new ByteStream(opcode);
            send.Put(Id);
            ByteStream receive;

            // Call base class
            if(base.SendAndReceive(send, out receive, opcode, expectedDataOut) == false) {
                return false;
            }

            // Return out parameter values
            try {
                Time = receive.GetUInt();
            }
            catch {
                return false;
            }
            return true;
        }
        /// <summary>
        /// State machine count as a ushort in a 2-byte reply. The FSM calls below take a ushort Id
        /// of matching width.
        /// </summary>
        public virtual bool FsmCount(out ushort Count) {
            // Initialize function input parameter
            Count = 0;
            byte[] opcode = MagdaProtocol.Opcodes_FsmCount;
            int expectedDataOut = MagdaProtocol.LengthRecv_FsmCount;
            ByteStream send = new ByteStream(opcode);
            ByteStream receive;

            // Call base class
            if(base.SendAndReceive(send, out receive, opcode, expectedDataOut) == false) {
                return false;
            }

            // Return out parameter values
            try {
                Count = receive.GetUShort();
            }
            catch {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Describes FSM Id: a 32-character Name, then StateCount, TransitionCount and TriggerCount
        /// as ushorts. Counting one byte per character, 32 + 2 + 2 + 2 = 38 bytes.
        /// </summary>
        public virtual bool FsmInfo(ushort Id, out char[] Name, out ushort StateCount, out ushort TransitionCount, out ushort TriggerCount) {
            // Initialize function input parameter
            Name = null;
            StateCount = 0;
            TransitionCount = 0;
            TriggerCount = 0;
            byte[] opcode = MagdaProtocol.Opcodes_FsmInfo;
            int expectedDataOut = MagdaProtocol.LengthRecv_FsmInfo;
            ByteStream send = new ByteStream(opcode);
            send.Put(Id);
            ByteStream receive;

            // Call base class
            if(base.SendAndReceive(send, out receive, opcode, expectedDataOut) == false) {
                return false;
            }

            // Return out parameter values
            try {
                Name = receive.GetChar(32);
                // The three counts are all ushorts, so only the order of these reads distinguishes
                // them.
                StateCount = receive.GetUShort();
                TransitionCount = receive.GetUShort();
                TriggerCount = receive.GetUShort();
            }
            catch {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Describes one State within FSM Id: a 64-character Name, then Initial, Parent and Sibling
        /// as ushorts, and a Parallel byte (Fsm_StateInfo_Parallel_State 0 or _Parallel 1).
        /// </summary>
        public virtual bool FsmStateInfo(ushort Id, ushort State, out char[] Name, out ushort Initial, out ushort Parent, out ushort Sibling, out byte Parallel) {
            // Initialize function input parameter
            Name = null;
            Initial = 0;
            Parent = 0;
            Sibling = 0;
            Parallel = 0;
            byte[] opcode = MagdaProtocol.Opcodes_FsmStateInfo;
            int expectedDataOut = MagdaProtocol.LengthRecv_FsmStateInfo;
            ByteStream send = new ByteStream(opcode);
            send.Put(Id);
            // The request carries two ushorts, Id then State, so 2 + 2 bytes follow the opcode.
            send.Put(State);
            ByteStream receive;

            // Call base class
            if(base.SendAndReceive(send, out receive, opcode, expectedDataOut) == false) {
                return false;
            }

            // Return out parameter values
            try {
                // The reply traces as 64 + 2 + 2 + 2 + 1 = 71, the value of
                // LengthRecv_FsmStateInfo. The state name is twice as wide as the 32-character FSM
                // name in FsmInfo.
                Name = receive.GetChar(64);
                Initial = receive.GetUShort();
                Parent = receive.GetUShort();
                Sibling = receive.GetUShort();
                Parallel = receive.GetByte();
            }
            catch {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Returns the active state names of FSM Id as one 256-character field that forms the
        /// entire reply.
        /// </summary>
        public virtual bool FsmActiveStateNames(ushort Id, out char[] Name) {
            // Initialize function input parameter
            Name = null;
            byte[] opcode = MagdaProtocol.Opcodes_FsmActiveStateNames;
            int expectedDataOut = MagdaProtocol.LengthRecv_FsmActiveStateNames;
            ByteStream send = new ByteStream(opcode);
            send.Put(Id);
            ByteStream receive;

            // Call base class
            if(base.SendAndReceive(send, out receive, opcode, expectedDataOut) == false) {
                return false;
            }

            // Return out parameter values
            try {
                // The read width is LengthRecv_FsmActiveStateNames itself, so the declared reply
                // length and the field width cannot drift apart for this command.
                Name = receive.GetChar(MagdaProtocol.LengthRecv_FsmActiveStateNames);
            }
            catch {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Active states of FSM Id as 64 raw bytes. LengthRecv_FsmActiveStates sizes both the read
        /// and the declared reply length.
        /// </summary>
        public virtual bool FsmActiveStates(ushort Id, out byte[] States) {
            // Initialize function input parameter
            States = null;
            byte[] opcode = MagdaProtocol.Opcodes_FsmActiveStates;
            int expectedDataOut = MagdaProtocol.LengthRecv_FsmActiveStates;
            ByteStream send = new ByteStream(opcode);
            send.Put(Id);
            ByteStream receive;

            // Call base class
            if(base.SendAndReceive(send, out receive, opcode, expectedDataOut) == false) {
                return false;
            }

            // Return out parameter values
            try {
                States = receive.GetByte(MagdaProtocol.LengthRecv_FsmActiveStates);
            }
            catch {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Reads the log of FSM Id. Unlike DebugLoggerReadEntries, the single bytes Status and
        /// Entries come first and the 256-byte Data block last: 1 + 1 + 256 = 258.
        /// </summary>
        public virtual bool FsmReadLog(ushort Id, out byte Status, out byte Entries, out byte[] Data) {
            // Initialize function input parameter
            Status = 0;
            Entries = 0;
            Data = null;
            byte[] opcode = MagdaProtocol.Opcodes_FsmReadLog;
            int expectedDataOut = MagdaProtocol.LengthRecv_FsmReadLog;
            ByteStream send = new ByteStream(opcode);
            send.Put(Id);
            ByteStream receive;

            // Call base class
            if(base.SendAndReceive(send, out receive, opcode, expectedDataOut) == false) {
                return false;
            }

            // Return out parameter values
            try {
                // Status uses the Fsm_ReadLog_Status_* values (Empty 0, Ok 1, Datalost 2). Status
                // and Entries sit in the opposite position to the logger command, so parsing code
                // copied between the two would misread them.
                Status = receive.GetByte();
                Entries = receive.GetByte();
                Data = receive.GetByte(MagdaProtocol.LengthRecv_FsmActiveStateNames);
            }
            catch {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Number of analog outputs as a uint. The output Get, Set, Enable and scaling calls all
        /// address an output by a uint Id.
        /// </summary>
        public virtual bool InputOutputAnalogOutputCount(out uint Count) {
            // Initialize function input parameter
            Count = 0;
            byte[] opcode = MagdaProtocol.Opcodes_InputOutputAnalogOutputCount;
            int expectedDataOut = MagdaProtocol.LengthRecv_InputOutputAnalogOutputCount;
            ByteStream send = new ByteStream(opcode);
            ByteStream receive;

            // Call base class
            if(base.SendAndReceive(send, out receive, opcode, expectedDataOut) == false) {
                return false;
            }

            // Return out parameter values
            try {
                Count = receive.GetUInt();
            }
            catch {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Reads one analog output: Value, Min and Max as ints; Type (Na 0, Pwm 1, Dac 2); State
        /// (Disabled 0, Enabled 1); and a 16-character Descriptor.
        /// </summary>
        public virtual bool InputOutputAnalogOutputGet(uint Id, out int Value, out int Min, out int Max, out byte Type, out byte State, out char[] Descriptor) {
            // Initialize function input parameter
            Value = 0;
            Min = 0;
            Max = 0;
            Type = 0;
            State = 0;
            Descriptor = null;
            byte[] opcode = MagdaProtocol.Opcodes_InputOutputAnalogOutputGet;
            int expectedDataOut = MagdaProtocol.LengthRecv_InputOutputAnalogOutputGet;
            ByteStream send = new ByteStream(opcode);
            send.Put(Id);
            ByteStream receive;

            // Call base class
            if(base.SendAndReceive(send, out receive, opcode, expectedDataOut) == false) {
                return false;
            }

            // Return out parameter values
            try {
                // The three ints make 12 bytes, Type and State bring it to 14, and the descriptor
                // to 30, which is LengthRecv_InputOutputAnalogOutputGet.
                Value = receive.GetInt();
                Min = receive.GetInt();
                Max = receive.GetInt();
                Type = receive.GetByte();
                State = receive.GetByte();
                Descriptor = receive.GetChar(16);
            }
            catch {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Writes a signed Value to output Id and reads one status byte. The Min and Max reported
        /// by InputOutputAnalogOutputGet are not consulted here before sending.
        /// </summary>
        public virtual bool InputOutputAnalogOutputSet(uint Id, int Value, out byte Status) {
            // Initialize function input parameter
            Status = 0;
            byte[] opcode = MagdaProtocol.Opcodes_InputOutputAnalogOutputSet;
            int expectedDataOut = MagdaProtocol.LengthRecv_InputOutputAnalogOutputSet;
            ByteStream send = new ByteStream(opcode);
            send.Put(Id);
            send.Put(Value);
            ByteStream receive;

            // Call base class
            if(base.SendAndReceive(send, out receive, opcode, expectedDataOut) == false) {
                return false;
            }

            // Return out parameter values
            try {
                Status = receive.GetByte();
            }
            catch {
                return false;
            }
            return true;
        }
        /// <summary>
        /// The Enable byte follows Id. The named values are
        /// InputOutput_AnalogOutputEnable_Enable_Enable (1) and _Disable (0), and the byte is sent
        /// unchecked.
        /// </summary>
        public virtual bool InputOutputAnalogOutputEnable(uint Id, byte Enable, out byte Status) {
            // Initialize function input parameter
            Status = 0;
            byte[] opcode = MagdaProtocol.Opcodes_InputOutputAnalogOutputEnable;
            int expectedDataOut = MagdaProtocol.LengthRecv_InputOutputAnalogOutputEnable;
            ByteStream send = new ByteStream(opcode);
            send.Put(Id);
            send.Put(Enable);
            ByteStream receive;

            // Call base class
            if(base.SendAndReceive(send, out receive, opcode, expectedDataOut) == false) {
                return false;
            }

            // Return out parameter values
            try {
                Status = receive.GetByte();
            }
            catch {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Number of analog inputs as a uint in a 4-byte reply. Its function byte is 0x04 and the
        /// next input command uses 0x06, so 0x05 is not assigned in this group.
        /// </summary>
        public virtual bool InputOutputAnalogInputCount(out uint Count) {
            // Initialize function input parameter
            Count = 0;
            byte[] opcode = MagdaProtocol.Opcodes_InputOutputAnalogInputCount;
            int expectedDataOut = MagdaProtocol.LengthRecv_InputOutputAnalogInputCount;
            ByteStream send = new ByteStream(opcode);
            ByteStream receive;

            // Call base class
            if(base.SendAndReceive(send, out receive, opcode, expectedDataOut) == false) {
                return false;
            }

            // Return out parameter values
            try {
                Count = receive.GetUInt();
            }
            catch {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Describes input Id: Min and Max as ints, Type (Na 0, Voltage 1), State (Disabled 0,
        /// Enabled 1) and a 16-character Descriptor. The current reading comes from
        /// InputOutputAnalogInputGet instead.
        /// </summary>
        public virtual bool InputOutputAnalogInputInfo(uint Id, out int Min, out int Max, out byte Type, out byte State, out char[] Descriptor) {
            // Initialize function input parameter
            Min = 0;
            Max = 0;
            Type = 0;
            State = 0;
            Descriptor = null;
            byte[] opcode = MagdaProtocol.Opcodes_InputOutputAnalogInputInfo;
            int expectedDataOut = MagdaProtocol.LengthRecv_InputOutputAnalogInputInfo;
            ByteStream send = new ByteStream(opcode);
            send.Put(Id);
            ByteStream receive;

            // Call base class
            if(base.SendAndReceive(send, out receive, opcode, expectedDataOut) == false) {
                return false;
            }

            // Return out parameter values
            try {
                // The sum is 4 + 4 + 1 + 1 + 16 = 26 bytes, equal to
                // LengthRecv_InputOutputAnalogInputInfo. The layout is AnalogOutputGet's without
                // the leading Value.
                Min = receive.GetInt();
                Max = receive.GetInt();
                Type = receive.GetByte();
                State = receive.GetByte();
                Descriptor = receive.GetChar(16);
            }
            catch {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Current reading of input Id as a signed int followed by a status byte, 4 + 1 = 5 bytes.
        /// </summary>
        public virtual bool InputOutputAnalogInputGet(uint Id, out int Value, out byte Status) {
            // Initialize function input parameter
            Value = 0;
            Status = 0;
            byte[] opcode = MagdaProtocol.Opcodes_InputOutputAnalogInputGet;
            int expectedDataOut = MagdaProtocol.LengthRecv_InputOutputAnalogInputGet;
            ByteStream send = new ByteStream(opcode);
            send.Put(Id);
            ByteStream receive;

            // Call base class
            if(base.SendAndReceive(send, out receive, opcode, expectedDataOut) == false) {
                return false;
            }

            // Return out parameter values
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
        /// Same request shape as the output enable: Id as a uint, then an Enable byte (Enable 1,
        /// Disable 0). It returns one status byte.
        /// </summary>
        public virtual bool InputOutputAnalogInputEnable(uint Id, byte Enable, out byte Status) {
            // Initialize function input parameter
            Status = 0;
            byte[] opcode = MagdaProtocol.Opcodes_InputOutputAnalogInputEnable;
            int expectedDataOut = MagdaProtocol.LengthRecv_InputOutputAnalogInputEnable;
            ByteStream send = new ByteStream(opcode);
            send.Put(Id);
            send.Put(Enable);
            ByteStream receive;

            // Call base class
            if(base.SendAndReceive(send, out receive, opcode, expectedDataOut) == false) {
                return false;
            }

            // Return out parameter values
            try {
                Status = receive.GetByte();
            }
            catch {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Scaling of output Id as a ushort followed by a status byte, 2 + 1 = 3 bytes. The same
        /// ushort width is used when writing the value back with InputOutputAnalogOutputScalingSet.
        /// </summary>
        public virtual bool InputOutputAnalogOutputScalingGet(uint Id, out ushort Scaling, out byte Status) {
            // Initialize function input parameter
            Scaling = 0;
            Status = 0;
            byte[] opcode = MagdaProtocol.Opcodes_InputOutputAnalogOutputScalingGet;
            int expectedDataOut = MagdaProtocol.LengthRecv_InputOutputAnalogOutputScalingGet;
            ByteStream send = new ByteStream(opcode);
            send.Put(Id);
            ByteStream receive;

            // Call base class
            if(base.SendAndReceive(send, out receive, opcode, expectedDataOut) == false) {
                return false;
            }

            // Return out parameter values
            try {
                Scaling = receive.GetUShort();
                Status = receive.GetByte();
            }
            catch {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Writes Scaling as a ushort after the uint Id and reads one status byte, Success 1 or
        /// Failed 0.
        /// </summary>
        public virtual bool InputOutputAnalogOutputScalingSet(uint Id, ushort Scaling, out byte Status) {
            // Initialize function input parameter
            Status = 0;
            byte[] opcode = MagdaProtocol.Opcodes_InputOutputAnalogOutputScalingSet;
            int expectedDataOut = MagdaProtocol.LengthRecv_InputOutputAnalogOutputScalingSet;
            ByteStream send = new ByteStream(opcode);
            send.Put(Id);
            send.Put(Scaling);
            ByteStream receive;

            // Call base class
            if(base.SendAndReceive(send, out receive, opcode, expectedDataOut) == false) {
                return false;
            }

            // Return out parameter values
            try {
                Status = receive.GetByte();
            }
            catch {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Sends a Password as a character field and reads one status byte,
        /// Flash_Open_Status_Success (1) or _Failed (0).
        /// </summary>
        public virtual bool FlashOpen(char[] Password, out byte Status) {
            // Initialize function input parameter
            Status = 0;
            byte[] opcode = MagdaProtocol.Opcodes_FlashOpen;
            int expectedDataOut = MagdaProtocol.LengthRecv_FlashOpen;
            ByteStream send = new ByteStream(opcode);
            // The password width is 12 characters, taken from LengthRecv_FlashPageInfo, so a
            // change to that constant changes the size of this request too.
            send.Put(Password, MagdaProtocol.LengthRecv_FlashPageInfo);
            ByteStream receive;

            // Call base class
            if(base.SendAndReceive(send, out receive, opcode, expectedDataOut) == false) {
                return false;
            }

            // Return out parameter values
            try {
                Status = receive.GetByte();
            }
            catch {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Number of flash pages as a uint. FlashPageInfo, FlashWrite, FlashRead and FlashErasePage
        /// all take a uint Page.
        /// </summary>
        public virtual bool FlashPageCount(out uint Pages) {
            // Initialize function input parameter
            Pages = 0;
            byte[] opcode = MagdaProtocol.Opcodes_FlashPageCount;
            int expectedDataOut = MagdaProtocol.LengthRecv_FlashPageCount;
            ByteStream send = new ByteStream(opcode);
            ByteStream receive;

            // Call base class
            if(base.SendAndReceive(send, out receive, opcode, expectedDataOut) == false) {
                return false;
            }

            // Return out parameter values
            try {
                Pages = receive.GetUInt();
            }
            catch {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Geometry of one Page: PageSize, SegmentCount and SegmentSize as three uints. That is 3 ×
        /// 4 = 12 bytes, the value of LengthRecv_FlashPageInfo.
        /// </summary>
        public virtual bool FlashPageInfo(uint Page, out uint PageSize, out uint SegmentCount, out uint SegmentSize) {
            // Initialize function input parameter
            PageSize = 0;
            SegmentCount = 0;
            SegmentSize = 0;
            byte[] opcode = MagdaProtocol.Opcodes_FlashPageInfo;
            int expectedDataOut = MagdaProtocol.LengthRecv_FlashPageInfo;
            ByteStream send = new ByteStream(opcode);
            send.Put(Page);
            ByteStream receive;

            // Call base class
            if(base.SendAndReceive(send, out receive, opcode, expectedDataOut) == false) {
                return false;
            }

            // Return out parameter values
            try {
                // The three uints share a type, so read order alone separates size, count and
                // segment size.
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
        /// Writes one segment: Page and Segment as uints, then Data as a 256-byte block sized by
        /// LengthRecv_FsmActiveStateNames. The reply is a single status byte.
        /// </summary>
        public virtual bool FlashWrite(uint Page, uint Segment, byte[] Data, out byte Status) {
            // Initialize function input parameter
            Status = 0;
            byte[] opcode = MagdaProtocol.Opcodes_FlashWrite;
            int expectedDataOut = MagdaProtocol.LengthRecv_FlashWrite;
            ByteStream send = new ByteStream(opcode);
            send.Put(Page);
            send.Put(Segment);
            // The count 256 comes from that constant; it is not derived from Data.Length or from
            // the SegmentSize that FlashPageInfo reports.
            send.Put(Data, MagdaProtocol.LengthRecv_FsmActiveStateNames);
            ByteStream receive;

            // Call base class
            if(base.SendAndReceive(send, out receive, opcode, expectedDataOut) == false) {
                return false;
            }

            // Return out parameter values
            try {
                Status = receive.GetByte();
            }
            catch {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Reads one segment of Page. Status comes first, then 256 data bytes, giving 1 + 256 = 257
        /// as LengthRecv_FlashRead declares.
        /// </summary>
        public virtual bool FlashRead(uint Page, uint Segment, out byte Status, out byte[] Data) {
            // Initialize function input parameter
            Status = 0;
            Data = null;
            byte[] opcode = MagdaProtocol.Opcodes_FlashRead;
            int expectedDataOut = MagdaProtocol.LengthRecv_FlashRead;
            ByteStream send = new ByteStream(opcode);
            send.Put(Page);
            send.Put(Segment);
            ByteStream receive;

            // Call base class
            if(base.SendAndReceive(send, out receive, opcode, expectedDataOut) == false) {
                return false;
            }

            // Return out parameter values
            try {
                // Here the status byte precedes the data, the reverse of
                // SettingsInterfaceReadByteArray, where it trails. Flash_Read_Status_Success is 1.
                Status = receive.GetByte();
                Data = receive.GetByte(MagdaProtocol.LengthRecv_FsmActiveStateNames);
            }
            catch {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Erases the Page given as a uint. The reply is one status byte,
        /// Flash_ErasePage_Status_Success (1) or _Failed (0).
        /// </summary>
        public virtual bool FlashErasePage(uint Page, out byte Status) {
            // Initialize function input parameter
            Status = 0;
            byte[] opcode = MagdaProtocol.Opcodes_FlashErasePage;
            int expectedDataOut = MagdaProtocol.LengthRecv_FlashErasePage;
            ByteStream send = new ByteStream(opcode);
            send.Put(Page);
            ByteStream receive;

            // Call base class
            if(base.SendAndReceive(send, out receive, opcode, expectedDataOut) == false) {
                return false;
            }

            // Return out parameter values
            try {
                Status = receive.GetByte();
            }
            catch {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Maps a flat Address onto Page, Segment and Offset, three uints plus a status byte: 4 + 4
        /// + 4 + 1 = 13 bytes.
        /// </summary>
        public virtual bool FlashAddressInfo(uint Address, out uint Page, out uint Segment, out uint Offset, out byte Status) {
            // Initialize function input parameter
            Page = 0;
            Segment = 0;
            Offset = 0;
            Status = 0;
            byte[] opcode = MagdaProtocol.Opcodes_FlashAddressInfo;
            int expectedDataOut = MagdaProtocol.LengthRecv_FlashAddressInfo;
            ByteStream send = new ByteStream(opcode);
            send.Put(Address);
            ByteStream receive;

            // Call base class
            if(base.SendAndReceive(send, out receive, opcode, expectedDataOut) == false) {
                return false;
            }

            // Return out parameter values
            try {
                // Page and Segment come back as uints, the same form FlashRead and FlashWrite
                // take, so a looked-up address can be passed straight on to them.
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
        /// Number of GPIO ports as a single byte. The NautilusGPIO_*_Port_* constants name ports A
        /// to P as 0 to 15.
        /// </summary>
        public virtual bool NautilusGPIOGetPorts(out byte Ports) {
            // Initialize function input parameter
            Ports = 0;
            byte[] opcode = MagdaProtocol.Opcodes_NautilusGPIOGetPorts;
            int expectedDataOut = MagdaProtocol.LengthRecv_NautilusGPIOGetPorts;
            ByteStream send = new ByteStream(opcode);
            ByteStream receive;

            // Call base class
            if(base.SendAndReceive(send, out receive, opcode, expectedDataOut) == false) {
                return false;
            }

            // Return out parameter values
            try {
                Ports = receive.GetByte();
            }
            catch {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Pin count of one Port as a single byte. Port is sent as a byte, from
        /// NautilusGPIO_GetPins_Port_A (0) to _Port_P (15).
        /// </summary>
        public virtual bool NautilusGPIOGetPins(byte Port, out byte Pins) {
            // Initialize function input parameter
            Pins = 0;
            byte[] opcode = MagdaProtocol.Opcodes_NautilusGPIOGetPins;
            int expectedDataOut = MagdaProtocol.LengthRecv_NautilusGPIOGetPins;
            ByteStream send = new ByteStream(opcode);
            send.Put(Port);
            ByteStream receive;

            // Call base class
            if(base.SendAndReceive(send, out receive, opcode, expectedDataOut) == false) {
                return false;
            }

            // Return out parameter values
            try {
                Pins = receive.GetByte();
            }
            catch {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Sends Port then Pin, one byte each, and reads one status byte. In this group 0 is
        /// NautilusGPIO_ClearOutputPin_Status_Ok, 1 is PinNotOutput and 2 is Na, the reverse of the
        /// 0-means-failed convention most other commands use.
        /// </summary>
        public virtual bool NautilusGPIOClearOutputPin(byte Port, byte Pin, out byte Status) {
            // Initialize function input parameter
            Status = 0;
            byte[] opcode = MagdaProtocol.Opcodes_NautilusGPIOClearOutputPin;
            int expectedDataOut = MagdaProtocol.LengthRecv_NautilusGPIOClearOutputPin;
            ByteStream send = new ByteStream(opcode);
            send.Put(Port);
            send.Put(Pin);
            ByteStream receive;

            // Call base class
            if(base.SendAndReceive(send, out receive, opcode, expectedDataOut) == false) {
                return false;
            }

            // Return out parameter values
            try {
                // A true return with Status 1 means the exchange succeeded but the pin was
                // reported as not an output.
                Status = receive.GetByte();
            }
            catch {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Same request and status layout as NautilusGPIOClearOutputPin, under function byte 0x04.
        /// A Status of 1 here also means PinNotOutput, not success.
        /// </summary>
        public virtual bool NautilusGPIOSetOutputPin(byte Port, byte Pin, out byte Status) {
            // Initialize function input parameter
            Status = 0;
            byte[] opcode = MagdaProtocol.Opcodes_NautilusGPIOSetOutputPin;
            int expectedDataOut = MagdaProtocol.LengthRecv_NautilusGPIOSetOutputPin;
            ByteStream send = new ByteStream(opcode);
            send.Put(Port);
            send.Put(Pin);
            ByteStream receive;

            // Call base class
            if(base.SendAndReceive(send, out receive, opcode, expectedDataOut) == false) {
                return false;
            }

            // Return out parameter values
            try {
                Status = receive.GetByte();
            }
            catch {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Reads one pin: Status first, then Value. Status reports the pin's direction (Output 0,
        /// Input 1, Na 2), and Value is Cleared 0 or Set 1.
        /// </summary>
        public virtual bool NautilusGPIOReadPin(byte Port, byte Pin, out byte Status, out byte Value) {
            // Initialize function input parameter
            Status = 0;
            Value = 0;
            byte[] opcode = MagdaProtocol.Opcodes_NautilusGPIOReadPin;
            int expectedDataOut = MagdaProtocol.LengthRecv_NautilusGPIOReadPin;
            ByteStream send = new ByteStream(opcode);
            send.Put(Port);
            send.Put(Pin);
            ByteStream receive;

            // Call base class
            if(base.SendAndReceive(send, out receive, opcode, expectedDataOut) == false) {
                return false;
            }

            // Return out parameter values
            try {
                // Status is the first reply byte and Value the second, 2 bytes in all. Status here
                // is a direction code rather than a success flag.
                Status = receive.GetByte();
                Value = receive.GetByte();
            }
            catch {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Reads a whole Port as 32 status bytes followed by 32 value bytes, 32 + 32 = 64 as
        /// LengthRecv_NautilusGPIOReadPort declares. The entries use the same codes as
        /// NautilusGPIOReadPin.
        /// </summary>
        public virtual bool NautilusGPIOReadPort(byte Port, out byte[] Status, out byte[] Value) {
            // Initialize function input parameter
            Status = null;
            Value = null;
            byte[] opcode = MagdaProtocol.Opcodes_NautilusGPIOReadPort;
            int expectedDataOut = MagdaProtocol.LengthRecv_NautilusGPIOReadPort;
            ByteStream send = new ByteStream(opcode);
            send.Put(Port);
            ByteStream receive;

            // Call base class
            if(base.SendAndReceive(send, out receive, opcode, expectedDataOut) == false) {
                return false;
            }

            // Return out parameter values
            try {
                // Both arrays use the literal 32, so their width is fixed whatever
                // NautilusGPIOGetPins reports for the port.
                Status = receive.GetByte(32);
                Value = receive.GetByte(32);
            }
            catch {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Sets the mode of Pin on Port with a Config byte: InputFloating 0, InputPullUp 1,
        /// InputPullDown 2, OutputOpenDrainNoPull 3, OutputOpenDrainPullUp 4, OutputPushPull 5.
        /// Status is Ok 0, NotSupported 1 or Na 2.
        /// </summary>
        public virtual bool NautilusGPIOConfigurePin(byte Port, byte Pin, byte Config, out byte Status) {
            // Initialize function input parameter
            Status = 0;
            byte[] opcode = MagdaProtocol.Opcodes_NautilusGPIOConfigurePin;
            int expectedDataOut = MagdaProtocol.LengthRecv_NautilusGPIOConfigurePin;
            ByteStream send = new ByteStream(opcode);
            send.Put(Port);
            send.Put(Pin);
            // The request order is Port, Pin, Config, three single bytes after opcode {0x02,
            // 0x07}.
            send.Put(Config);
            ByteStream receive;

            // Call base class
            if(base.SendAndReceive(send, out receive, opcode, expectedDataOut) == false) {
                return false;
            }

            // Return out parameter values
            try {
                Status = receive.GetByte();
            }
            catch {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Reads back a pin's Config in the same 0 to 5 coding that NautilusGPIOConfigurePin
        /// writes. Status comes first, with Ok 0 and Na 1, then Config, 2 bytes in all.
        /// </summary>
        public virtual bool NautilusGPIOReadPinConfig(byte Port, byte Pin, out byte Status, out byte Config) {
            // Initialize function input parameter
            Status = 0;
            Config = 0;
            byte[] opcode = MagdaProtocol.Opcodes_NautilusGPIOReadPinConfig;
            int expectedDataOut = MagdaProtocol.LengthRecv_NautilusGPIOReadPinConfig;
            ByteStream send = new ByteStream(opcode);
            send.Put(Port);
            send.Put(Pin);
            ByteStream receive;

            // Call base class
            if(base.SendAndReceive(send, out receive, opcode, expectedDataOut) == false) {
                return false;
            }

            // Return out parameter values
            try {
                Status = receive.GetByte();
                Config = receive.GetByte();
            }
            catch {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Port-wide version of NautilusGPIOReadPinConfig: 32 status bytes then 32 config bytes, 64
        /// in total, each entry coded like the single-pin read.
        /// </summary>
        public virtual bool NautilusGPIOReadPortConfig(byte Port, out byte[] Status, out byte[] Config) {
            // Initialize function input parameter
            Status = null;
            Config = null;
            byte[] opcode = MagdaProtocol.Opcodes_NautilusGPIOReadPortConfig;
            int expectedDataOut = MagdaProtocol.LengthRecv_NautilusGPIOReadPortConfig;
            ByteStream send = new ByteStream(opcode);
            send.Put(Port);
            ByteStream receive;

            // Call base class
            if(base.SendAndReceive(send, out receive, opcode, expectedDataOut) == false) {
                return false;
            }

            // Return out parameter values
            try {
                Status = receive.GetByte(32);
                Config = receive.GetByte(32);
            }
            catch {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Switches Pin of Port between general-purpose use and a peripheral with Config Gpio 0 or
        /// Peripheral 1. Status is Ok 0 or Na 1.
        /// </summary>
        public virtual bool NautilusGPIOConfigurePinPeriph(byte Port, byte Pin, byte Config, out byte Status) {
            // Initialize function input parameter
            Status = 0;
            byte[] opcode = MagdaProtocol.Opcodes_NautilusGPIOConfigurePinPeriph;
            int expectedDataOut = MagdaProtocol.LengthRecv_NautilusGPIOConfigurePinPeriph;
            ByteStream send = new ByteStream(opcode);
            send.Put(Port);
            send.Put(Pin);
            send.Put(Config);
            ByteStream receive;

            // Call base class
            if(base.SendAndReceive(send, out receive, opcode, expectedDataOut) == false) {
                return false;
            }

            // Return out parameter values
            try {
                Status = receive.GetByte();
            }
            catch {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Reads back a pin's Gpio or Peripheral setting. Status precedes Config, 2 bytes in all.
        /// </summary>
        public virtual bool NautilusGPIOReadPinPeriph(byte Port, byte Pin, out byte Status, out byte Config) {
            // Initialize function input parameter
            Status = 0;
            Config = 0;
            byte[] opcode = MagdaProtocol.Opcodes_NautilusGPIOReadPinPeriph;
            int expectedDataOut = MagdaProtocol.LengthRecv_NautilusGPIOReadPinPeriph;
            ByteStream send = new ByteStream(opcode);
            send.Put(Port);
            send.Put(Pin);
            ByteStream receive;

            // Call base class
            if(base.SendAndReceive(send, out receive, opcode, expectedDataOut) == false) {
                return false;
            }

            // Return out parameter values
            try {
                Status = receive.GetByte();
                Config = receive.GetByte();
            }
            catch {
                return false;
            }
            return true;
        }
        /// <summary>
        /// 32 status bytes then 32 config bytes for the whole Port, 64 in total, each coded as in
        /// NautilusGPIOReadPinPeriph.
        /// </summary>
        public virtual bool NautilusGPIOReadPortPeriph(byte Port, out byte[] Status, out byte[] Config) {
            // Initialize function input parameter
            Status = null;
            Config = null;
            byte[] opcode = MagdaProtocol.Opcodes_NautilusGPIOReadPortPeriph;
            int expectedDataOut = MagdaProtocol.LengthRecv_NautilusGPIOReadPortPeriph;
            ByteStream send = new ByteStream(opcode);
            send.Put(Port);
            ByteStream receive;

            // Call base class
            if(base.SendAndReceive(send, out receive, opcode, expectedDataOut) == false) {
                return false;
            }

            // Return out parameter values
            try {
                Status = receive.GetByte(32);
                Config = receive.GetByte(32);
            }
            catch {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Reads Timeout and Delta as uints and State (SelfTest_WatchdogInfo_State_Disabled 0 or
        /// _Enabled 1), 4 + 4 + 1 = 9 bytes.
        /// </summary>
        public virtual bool SelfTestWatchdogInfo(out uint Timeout, out uint Delta, out byte State) {
            // Initialize function input parameter
            Timeout = 0;
            Delta = 0;
            State = 0;
            byte[] opcode = MagdaProtocol.Opcodes_SelfTestWatchdogInfo;
            int expectedDataOut = MagdaProtocol.LengthRecv_SelfTestWatchdogInfo;
            ByteStream send = new ByteStream(opcode);
            ByteStream receive;

            // Call base class
            if(base.SendAndReceive(send, out receive, opcode, expectedDataOut) == false) {
                return false;
            }

            // Return out parameter values
            try {
                Timeout = receive.GetUInt();
                Delta = receive.GetUInt();
                State = receive.GetByte();
            }
            catch {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Sends Duration as a uint and declares an empty reply, since
        /// LengthRecv_SelfTestWatchdogTest is 0. The only outcome is the bool from SendAndReceive,
        /// and there is no try block because nothing is parsed.
        /// </summary>
        public virtual bool SelfTestWatchdogTest(uint Duration) {
            // Initialize function input parameter
            byte[] opcode = MagdaProtocol.Opcodes_SelfTestWatchdogTest;
            int expectedDataOut = MagdaProtocol.LengthRecv_SelfTestWatchdogTest;
            ByteStream send = new ByteStream(opcode);
            send.Put(Duration);
            ByteStream receive;

            // Call base class
            if(base.SendAndReceive(send, out receive, opcode, expectedDataOut) == false) {
                return false;
            }

            // Return out parameter values
            return true;
        }
        /// <summary>
        /// Reads State (Normal 0, Safemode 1) followed by an 80-character Cause, 1 + 80 = 81 bytes.
        /// </summary>
        public virtual bool SelfTestSafeModeInfo(out byte State, out char[] Cause) {
            // Initialize function input parameter
            State = 0;
            Cause = null;
            byte[] opcode = MagdaProtocol.Opcodes_SelfTestSafeModeInfo;
            int expectedDataOut = MagdaProtocol.LengthRecv_SelfTestSafeModeInfo;
            ByteStream send = new ByteStream(opcode);
            ByteStream receive;

            // Call base class
            if(base.SendAndReceive(send, out receive, opcode, expectedDataOut) == false) {
                return false;
            }

            // Return out parameter values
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
        /// Bare opcode with an empty reply and no status byte, so a true return says only that the
        /// exchange completed.
        /// </summary>
        public virtual bool SelfTestSafeModeTest() {
            // Initialize function input parameter
            byte[] opcode = MagdaProtocol.Opcodes_SelfTestSafeModeTest;
            int expectedDataOut = MagdaProtocol.LengthRecv_SelfTestSafeModeTest;
            ByteStream send = new ByteStream(opcode);
            ByteStream receive;

            // Call base class
            if(base.SendAndReceive(send, out receive, opcode, expectedDataOut) == false) {
                return false;
            }

            // Return out parameter values
            return true;
        }
        /// <summary>
        /// Reset type as a 20-character field. LengthRecv_SelfTestDeviceLastResetType sizes both
        /// the read and the declared reply length.
        /// </summary>
        public virtual bool SelfTestDeviceLastResetType(out char[] Type) {
            // Initialize function input parameter
            Type = null;
            byte[] opcode = MagdaProtocol.Opcodes_SelfTestDeviceLastResetType;
            int expectedDataOut = MagdaProtocol.LengthRecv_SelfTestDeviceLastResetType;
            ByteStream send = new ByteStream(opcode);
            ByteStream receive;

            // Call base class
            if(base.SendAndReceive(send, out receive, opcode, expectedDataOut) == false) {
                return false;
            }

            // Return out parameter values
            try {
                Type = receive.GetChar(MagdaProtocol.LengthRecv_SelfTestDeviceLastResetType);
            }
            catch {
                return false;
            }
            return true;
        }
        /// <summary>
        /// For a one-byte Device, reads a 32-character Name, a 32-character Version and Status: 32
        /// + 32 + 1 = 65. Status is Unsupported 0 or Supported 1.
        /// </summary>
        public virtual bool SelfTestDeviceFirmwareVersion(byte Device, out char[] Name, out char[] Version, out byte Status) {
            // Initialize function input parameter
            Name = null;
            Version = null;
            Status = 0;
            byte[] opcode = MagdaProtocol.Opcodes_SelfTestDeviceFirmwareVersion;
            int expectedDataOut = MagdaProtocol.LengthRecv_SelfTestDeviceFirmwareVersion;
            ByteStream send = new ByteStream(opcode);
            send.Put(Device);
            ByteStream receive;

            // Call base class
            if(base.SendAndReceive(send, out receive, opcode, expectedDataOut) == false) {
                return false;
            }

            // Return out parameter values
            try {
                Name = receive.GetChar(32);
                Version = receive.GetChar(32);
                // Status is read last, and parsing does not branch on it, so Name and Version are
                // assigned even when Status says Unsupported.
                Status = receive.GetByte();
            }
            catch {
                return false;
            }
            return true;
        }
        /// <summary>
        /// One status byte with three codes: Pending 0, Ok 1, Fail 2. A 0 here is Pending rather
        /// than a failure code.
        /// </summary>
        public virtual bool SelfTestDeviceIntegrity(out byte Status) {
            // Initialize function input parameter
            Status = 0;
            byte[] opcode = MagdaProtocol.Opcodes_SelfTestDeviceIntegrity;
            int expectedDataOut = MagdaProtocol.LengthRecv_SelfTestDeviceIntegrity;
            ByteStream send = new ByteStream(opcode);
            ByteStream receive;

            // Call base class
            if(base.SendAndReceive(send, out receive, opcode, expectedDataOut) == false) {
                return false;
            }

            // Return out parameter values
            try {
                Status = receive.GetByte();
            }
            catch {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Same reply shape as SelfTestSafeModeInfo, State (Normal 0, Safemode 1) then an
        /// 80-character Cause, 81 bytes, under function byte 0x07.
        /// </summary>
        public virtual bool SelfTestRunAwayTest(out byte State, out char[] Cause) {
            // Initialize function input parameter
            State = 0;
            Cause = null;
            byte[] opcode = MagdaProtocol.Opcodes_SelfTestRunAwayTest;
            int expectedDataOut = MagdaProtocol.LengthRecv_SelfTestRunAwayTest;
            ByteStream send = new ByteStream(opcode);
            ByteStream receive;

            // Call base class
            if(base.SendAndReceive(send, out receive, opcode, expectedDataOut) == false) {
                return false;
            }

            // Return out parameter values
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
        /// Writes one int Value under Target, Collection and Key. The request is Target (byte),
        /// Collection (byte), Key (ushort), Value (int), 1 + 1 + 2 + 4 = 8 bytes after the opcode.
        /// The reply is one status byte.
        /// </summary>
        public virtual bool SettingsInterfaceWrite(byte Target, byte Collection, ushort Key, int Value, out byte Status) {
            // Initialize function input parameter
            Status = 0;
            byte[] opcode = MagdaProtocol.Opcodes_SettingsInterfaceWrite;
            int expectedDataOut = MagdaProtocol.LengthRecv_SettingsInterfaceWrite;
            ByteStream send = new ByteStream(opcode);
            send.Put(Target);
            send.Put(Collection);
            send.Put(Key);
            send.Put(Value);
            ByteStream receive;

            // Call base class
            if(base.SendAndReceive(send, out receive, opcode, expectedDataOut) == false) {
                return false;
            }

            // Return out parameter values
            try {
                Status = receive.GetByte();
            }
            catch {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Writes part of an int-array setting. Offset and Count, both ushorts, follow Target,
        /// Collection and Key, and the Value block comes last.
        /// </summary>
        public virtual bool SettingsInterfaceWriteArray(byte Target, byte Collection, ushort Key, ushort Offset, ushort Count, int[] Value, out byte Status) {
            // Initialize function input parameter
            Status = 0;
            byte[] opcode = MagdaProtocol.Opcodes_SettingsInterfaceWriteArray;
            int expectedDataOut = MagdaProtocol.LengthRecv_SettingsInterfaceWriteArray;
            ByteStream send = new ByteStream(opcode);
            send.Put(Target);
            send.Put(Collection);
            send.Put(Key);
            send.Put(Offset);
            send.Put(Count);
            // Value is written with the literal count 64, not with Count, so the block always has
            // 64 ints. SettingsInterfaceReadArray reads back the same 64, and the two literals
            // must be kept equal by hand.
            send.Put(Value, 64);
            ByteStream receive;

            // Call base class
            if(base.SendAndReceive(send, out receive, opcode, expectedDataOut) == false) {
                return false;
            }

            // Return out parameter values
            try {
                Status = receive.GetByte();
            }
            catch {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Byte-array counterpart of SettingsInterfaceWriteArray. Value is written as 256 bytes,
        /// the count taken from LengthRecv_FsmActiveStateNames rather than from Count.
        /// </summary>
        public virtual bool SettingsInterfaceWriteByteArray(byte Target, byte Collection, ushort Key, ushort Offset, ushort Count, byte[] Value, out byte Status) {
            // Initialize function input parameter
            Status = 0;
            byte[] opcode = MagdaProtocol.Opcodes_SettingsInterfaceWriteByteArray;
            int expectedDataOut = MagdaProtocol.LengthRecv_SettingsInterfaceWriteByteArray;
            ByteStream send = new ByteStream(opcode);
            send.Put(Target);
            send.Put(Collection);
            send.Put(Key);
            send.Put(Offset);
            send.Put(Count);
            send.Put(Value, MagdaProtocol.LengthRecv_FsmActiveStateNames);
            ByteStream receive;

            // Call base class
            if(base.SendAndReceive(send, out receive, opcode, expectedDataOut) == false) {
                return false;
            }

            // Return out parameter values
            try {
                Status = receive.GetByte();
            }
            catch {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Reads one int setting as Value then Status, 4 + 1 = 5 bytes. The request mirrors
        /// SettingsInterfaceWrite without the Value.
        /// </summary>
        public virtual bool SettingsInterfaceRead(byte Target, byte Collection, ushort Key, out int Value, out byte Status) {
            // Initialize function input parameter
            Value = 0;
            Status = 0;
            byte[] opcode = MagdaProtocol.Opcodes_SettingsInterfaceRead;
            int expectedDataOut = MagdaProtocol.LengthRecv_SettingsInterfaceRead;
            ByteStream send = new ByteStream(opcode);
            send.Put(Target);
            send.Put(Collection);
            send.Put(Key);
            ByteStream receive;

            // Call base class
            if(base.SendAndReceive(send, out receive, opcode, expectedDataOut) == false) {
                return false;
            }

            // Return out parameter values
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
        /// The request is Target, Collection, Key, Offset and Count. The reply is a fixed block of
        /// 64 ints followed by a status byte.
        /// </summary>
        public virtual bool SettingsInterfaceReadArray(byte Target, byte Collection, ushort Key, ushort Offset, ushort Count, out int[] Value, out byte Status) {
            // Initialize function input parameter
            Value = null;
            Status = 0;
            byte[] opcode = MagdaProtocol.Opcodes_SettingsInterfaceReadArray;
            int expectedDataOut = MagdaProtocol.LengthRecv_SettingsInterfaceReadArray;
            ByteStream send = new ByteStream(opcode);
            send.Put(Target);
            send.Put(Collection);
            send.Put(Key);
            send.Put(Offset);
            send.Put(Count);
            ByteStream receive;

            // Call base class
            if(base.SendAndReceive(send, out receive, opcode, expectedDataOut) == false) {
                return false;
            }

            // Return out parameter values
            try {
                // The arithmetic is 64 × 4 + 1 = 257, matching
                // LengthRecv_SettingsInterfaceReadArray; reading Status before the block would
                // take the first data byte instead.
                Value = receive.GetInt(64);
                Status = receive.GetByte();
            }
            catch {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Same request as SettingsInterfaceReadArray. The reply is 256 bytes, sized by
        /// LengthRecv_FsmActiveStateNames, plus a trailing status, 256 + 1 = 257.
        /// </summary>
        public virtual bool SettingsInterfaceReadByteArray(byte Target, byte Collection, ushort Key, ushort Offset, ushort Count, out byte[] Value, out byte Status) {
            // Initialize function input parameter
            Value = null;
            Status = 0;
            byte[] opcode = MagdaProtocol.Opcodes_SettingsInterfaceReadByteArray;
            int expectedDataOut = MagdaProtocol.LengthRecv_SettingsInterfaceReadByteArray;
            ByteStream send = new ByteStream(opcode);
            send.Put(Target);
            send.Put(Collection);
            send.Put(Key);
            send.Put(Offset);
            send.Put(Count);
            ByteStream receive;

            // Call base class
            if(base.SendAndReceive(send, out receive, opcode, expectedDataOut) == false) {
                return false;
            }

            // Return out parameter values
            try {
                // Status follows the data here, whereas FlashRead puts its status before the data.
                Value = receive.GetByte(MagdaProtocol.LengthRecv_FsmActiveStateNames);
                Status = receive.GetByte();
            }
            catch {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Bare opcode {0x0a, 0x06} with one status byte back. Unlike the other settings commands,
        /// no Target is sent.
        /// </summary>
        public virtual bool SettingsInterfaceRestoreFactory(out byte Status) {
            // Initialize function input parameter
            Status = 0;
            byte[] opcode = MagdaProtocol.Opcodes_SettingsInterfaceRestoreFactory;
            int expectedDataOut = MagdaProtocol.LengthRecv_SettingsInterfaceRestoreFactory;
            ByteStream send = new ByteStream(opcode);
            ByteStream receive;

            // Call base class
            if(base.SendAndReceive(send, out receive, opcode, expectedDataOut) == false) {
                return false;
            }

            // Return out parameter values
            try {
                Status = receive.GetByte();
            }
            catch {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Validates Collection under Target; SettingsInterface_Validate_Collection_All (255) is
        /// the value named for all collections. Status is Invalid 0, Valid 1 or Inaccessible 2.
        /// </summary>
        public virtual bool SettingsInterfaceValidate(byte Target, byte Collection, out byte Status) {
            // Initialize function input parameter
            Status = 0;
            byte[] opcode = MagdaProtocol.Opcodes_SettingsInterfaceValidate;
            int expectedDataOut = MagdaProtocol.LengthRecv_SettingsInterfaceValidate;
            ByteStream send = new ByteStream(opcode);
            send.Put(Target);
            send.Put(Collection);
            ByteStream receive;

            // Call base class
            if(base.SendAndReceive(send, out receive, opcode, expectedDataOut) == false) {
                return false;
            }

            // Return out parameter values
            try {
                Status = receive.GetByte();
            }
            catch {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Opens a one-byte Target and returns one status byte. SettingsInterfaceClose takes the
        /// same Target, and no handle is passed between the two.
        /// </summary>
        public virtual bool SettingsInterfaceOpen(byte Target, out byte Status) {
            // Initialize function input parameter
            Status = 0;
            byte[] opcode = MagdaProtocol.Opcodes_SettingsInterfaceOpen;
            int expectedDataOut = MagdaProtocol.LengthRecv_SettingsInterfaceOpen;
            ByteStream send = new ByteStream(opcode);
            send.Put(Target);
            ByteStream receive;

            // Call base class
            if(base.SendAndReceive(send, out receive, opcode, expectedDataOut) == false) {
                return false;
            }

            // Return out parameter values
            try {
                Status = receive.GetByte();
            }
            catch {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Closes Target with the same single-byte request shape as SettingsInterfaceOpen, and
        /// reads one status byte, Success 1 or Failed 0.
        /// </summary>
        public virtual bool SettingsInterfaceClose(byte Target, out byte Status) {
            // Initialize function input parameter
            Status = 0;
            byte[] opcode = MagdaProtocol.Opcodes_SettingsInterfaceClose;
            int expectedDataOut = MagdaProtocol.LengthRecv_SettingsInterfaceClose;
            ByteStream send = new ByteStream(opcode);
            send.Put(Target);
            ByteStream receive;

            // Call base class
            if(base.SendAndReceive(send, out receive, opcode, expectedDataOut) == false) {
                return false;
            }

            // Return out parameter values
            try {
                Status = receive.GetByte();
            }
            catch {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Size of Collection under Target as a uint plus status, 4 + 1 = 5 bytes.
        /// </summary>
        public virtual bool SettingsInterfaceReadCollectionSize(byte Target, byte Collection, out uint Size, out byte Status) {
            // Initialize function input parameter
            Size = 0;
            Status = 0;
            byte[] opcode = MagdaProtocol.Opcodes_SettingsInterfaceReadCollectionSize;
            int expectedDataOut = MagdaProtocol.LengthRecv_SettingsInterfaceReadCollectionSize;
            ByteStream send = new ByteStream(opcode);
            send.Put(Target);
            send.Put(Collection);
            ByteStream receive;

            // Call base class
            if(base.SendAndReceive(send, out receive, opcode, expectedDataOut) == false) {
                return false;
            }

            // Return out parameter values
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
        /// ExpectedSize and ActualSize of one Key as uints plus status, 4 + 4 + 1 = 9 bytes. The
        /// two sizes share a type, so only their order tells them apart.
        /// </summary>
        public virtual bool SettingsInterfaceReadKeySize(byte Target, byte Collection, ushort Key, out uint ExpectedSize, out uint ActualSize, out byte Status) {
            // Initialize function input parameter
            ExpectedSize = 0;
            ActualSize = 0;
            Status = 0;
            byte[] opcode = MagdaProtocol.Opcodes_SettingsInterfaceReadKeySize;
            int expectedDataOut = MagdaProtocol.LengthRecv_SettingsInterfaceReadKeySize;
            ByteStream send = new ByteStream(opcode);
            send.Put(Target);
            send.Put(Collection);
            send.Put(Key);
            ByteStream receive;

            // Call base class
            if(base.SendAndReceive(send, out receive, opcode, expectedDataOut) == false) {
                return false;
            }

            // Return out parameter values
            try {
                ExpectedSize = receive.GetUInt();
                ActualSize = receive.GetUInt();
                Status = receive.GetByte();
            }
            catch {
                return false;
            }
            return true;
        }

        //
        // Support methods
        //
        protected override void OnNautilusResponse(ByteStream message, object handle) {
            // Reads two bytes from message and discards them; this override reads nothing further
            // from the message.
            message.GetByte();
            message.GetByte();
        }

        /// <summary>
        /// Builds a fresh ByteStream holding the first two bytes of message and returns it.
        /// </summary>
        protected override ByteStream OnNautilusEvent(ByteStream message) {
            ByteStream msg   = new ByteStream();
            // first and second are read in order and written back in the same order, so the
            // returned stream starts with the same two bytes. Bytes after them in message are not
            // copied.
            byte       first = message.GetByte();
            byte       second = message.GetByte();

            // Put order matches the read order above; swapping these two calls would reverse the
            // pair in the returned stream.
            msg.Put(first);
            msg.Put(second);
            return msg;
        }

        //
        // Members
        //
        private static readonly byte[] Opcodes_InfoPing                   = new byte[] { (byte)0x00, (byte)0x00 };
        /// <summary>
        /// Each Opcodes_ array is {group byte, function byte}. The group byte is shared by all
        /// commands of a group, for example 0x00 for Info, and the function byte counts up within
        /// it. readonly fixes only the array reference, so the element values are shared by every
        /// instance and every call.
        /// </summary>
        private static readonly byte[] Opcodes_InfoVendor                 = new byte[] { (byte)0x00, (byte)0x01 };
        private static readonly byte[] Opcodes_InfoProduct                = new byte[] { (byte)0x00, (byte)0x02 };
        private static readonly byte[] Opcodes_InfoVersion                = new byte[] { (byte)0x00, (byte)0x03 };
        private static readonly byte[] Opcodes_InfoBoard                  = new byte[] { (byte)0x00, (byte)0x04 };
        private static readonly byte[] Opcodes_InfoReadUniqueId           = new byte[] { (byte)0x00, (byte)0x05 };
        private static readonly byte[] Opcodes_InfoWriteUniqueId          = new byte[] { (byte)0x00, (byte)0x06 };
        private static readonly byte[] Opcodes_InfoName                   = new byte[] { (byte)0x00, (byte)0x07 };
        private static readonly byte[] Opcodes_InfoProtocolVersion        = new byte[] { (byte)0x00, (byte)0x08 };
        private static readonly byte[] Opcodes_InfoBootloaderVersion      = new byte[] { (byte)0x00, (byte)0x09 };
        private static readonly byte[] Opcodes_InfoBoardRevision          = new byte[] { (byte)0x00, (byte)0x0a };
        /// <summary>
        /// Application commands use group 0x81 and Service commands 0x80, the only group bytes in
        /// this table with the high bit set.
        /// </summary>
        private static readonly byte[] Opcodes_ApplicationGetTemperature  = new byte[] { (byte)0x81, (byte)0x00 };
        private static readonly byte[] Opcodes_ApplicationGetPwm          = new byte[] { (byte)0x81, (byte)0x01 };
        private static readonly byte[] Opcodes_ApplicationFlushSettings   = new byte[] { (byte)0x81, (byte)0x02 };
        private static readonly byte[] Opcodes_ServiceSmpsSetSupplyVoltage= new byte[] { (byte)0x80, (byte)0x00 };
        private static readonly byte[] Opcodes_ServiceSmpsGetSupplyVoltage= new byte[] { (byte)0x80, (byte)0x01 };
        private static readonly byte[] Opcodes_ServiceSmpsEnable          = new byte[] { (byte)0x80, (byte)0x02 };
        private static readonly byte[] Opcodes_ServiceIsSmpsEnabled       = new byte[] { (byte)0x80, (byte)0x03 };
        /// <summary>
        /// Boot group 0x01, with functions 0x00 to 0x07 in the order the Boot methods appear above.
        /// </summary>
        private static readonly byte[] Opcodes_BootReset                  = new byte[] { (byte)0x01, (byte)0x00 };
        private static readonly byte[] Opcodes_BootRunImage               = new byte[] { (byte)0x01, (byte)0x01 };
        private static readonly byte[] Opcodes_BootVerifyImage            = new byte[] { (byte)0x01, (byte)0x02 };
        private static readonly byte[] Opcodes_BootRunAddress             = new byte[] { (byte)0x01, (byte)0x03 };
        private static readonly byte[] Opcodes_BootVerifyAddress          = new byte[] { (byte)0x01, (byte)0x04 };
        private static readonly byte[] Opcodes_BootReadBootFlags          = new byte[] { (byte)0x01, (byte)0x05 };
        private static readonly byte[] Opcodes_BootWriteBootFlags         = new byte[] { (byte)0x01, (byte)0x06 };
        private static readonly byte[] Opcodes_BootRunImageArgs           = new byte[] { (byte)0x01, (byte)0x07 };
        /// <summary>
        /// Button group 0x0b, with functions 0x00 to 0x03.
        /// </summary>
        private static readonly byte[] Opcodes_ButtonCount                = new byte[] { (byte)0x0b, (byte)0x00 };
        private static readonly byte[] Opcodes_ButtonGet                  = new byte[] { (byte)0x0b, (byte)0x01 };
        private static readonly byte[] Opcodes_ButtonSet                  = new byte[] { (byte)0x0b, (byte)0x02 };
        private static readonly byte[] Opcodes_ButtonSetMultiple          = new byte[] { (byte)0x0b, (byte)0x03 };
        /// <summary>
        /// DebugLogger group 0x0c, with functions 0x00 to 0x07.
        /// </summary>
        private static readonly byte[] Opcodes_DebugLoggerCount           = new byte[] { (byte)0x0c, (byte)0x00 };
        private static readonly byte[] Opcodes_DebugLoggerInfo            = new byte[] { (byte)0x0c, (byte)0x01 };
        private static readonly byte[] Opcodes_DebugLoggerSourceCount     = new byte[] { (byte)0x0c, (byte)0x02 };
        private static readonly byte[] Opcodes_DebugLoggerSourceInfo      = new byte[] { (byte)0x0c, (byte)0x03 };
        private static readonly byte[] Opcodes_DebugLoggerTimeResolution  = new byte[] { (byte)0x0c, (byte)0x04 };
        private static readonly byte[] Opcodes_DebugLoggerReadEntries     = new byte[] { (byte)0x0c, (byte)0x05 };
        private static readonly byte[] Opcodes_DebugLoggerDeleteEntry     = new byte[] { (byte)0x0c, (byte)0x06 };
        private static readonly byte[] Opcodes_DebugLoggerTime            = new byte[] { (byte)0x0c, (byte)0x07 };
        /// <summary>
        /// Fsm group 0x10, with functions 0x00 to 0x05.
        /// </summary>
        private static readonly byte[] Opcodes_FsmCount                   = new byte[] { (byte)0x10, (byte)0x00 };
        private static readonly byte[] Opcodes_FsmInfo                    = new byte[] { (byte)0x10, (byte)0x01 };
        private static readonly byte[] Opcodes_FsmStateInfo               = new byte[] { (byte)0x10, (byte)0x02 };
        private static readonly byte[] Opcodes_FsmActiveStateNames        = new byte[] { (byte)0x10, (byte)0x03 };
        private static readonly byte[] Opcodes_FsmActiveStates            = new byte[] { (byte)0x10, (byte)0x04 };
        private static readonly byte[] Opcodes_FsmReadLog                 = new byte[] { (byte)0x10, (byte)0x05 };
        /// <summary>
        /// InputOutput group 0x07. Function 0x05 is skipped between AnalogInputCount (0x04) and
        /// AnalogInputInfo (0x06).
        /// </summary>
        private static readonly byte[] Opcodes_InputOutputAnalogOutputCount= new byte[] { (byte)0x07, (byte)0x00 };
        private static readonly byte[] Opcodes_InputOutputAnalogOutputGet = new byte[] { (byte)0x07, (byte)0x01 };
        private static readonly byte[] Opcodes_InputOutputAnalogOutputSet = new byte[] { (byte)0x07, (byte)0x02 };
        private static readonly byte[] Opcodes_InputOutputAnalogOutputEnable= new byte[] { (byte)0x07, (byte)0x03 };
        private static readonly byte[] Opcodes_InputOutputAnalogInputCount= new byte[] { (byte)0x07, (byte)0x04 };
        private static readonly byte[] Opcodes_InputOutputAnalogInputInfo = new byte[] { (byte)0x07, (byte)0x06 };
        private static readonly byte[] Opcodes_InputOutputAnalogInputGet  = new byte[] { (byte)0x07, (byte)0x07 };
        private static readonly byte[] Opcodes_InputOutputAnalogInputEnable= new byte[] { (byte)0x07, (byte)0x08 };
        private static readonly byte[] Opcodes_InputOutputAnalogOutputScalingGet= new byte[] { (byte)0x07, (byte)0x09 };
        private static readonly byte[] Opcodes_InputOutputAnalogOutputScalingSet= new byte[] { (byte)0x07, (byte)0x0a };
        /// <summary>
        /// Flash group 0x05, with functions 0x00 to 0x06.
        /// </summary>
        private static readonly byte[] Opcodes_FlashOpen                  = new byte[] { (byte)0x05, (byte)0x00 };
        private static readonly byte[] Opcodes_FlashPageCount             = new byte[] { (byte)0x05, (byte)0x01 };
        private static readonly byte[] Opcodes_FlashPageInfo              = new byte[] { (byte)0x05, (byte)0x02 };
        private static readonly byte[] Opcodes_FlashWrite                 = new byte[] { (byte)0x05, (byte)0x03 };
        private static readonly byte[] Opcodes_FlashRead                  = new byte[] { (byte)0x05, (byte)0x04 };
        private static readonly byte[] Opcodes_FlashErasePage             = new byte[] { (byte)0x05, (byte)0x05 };
        private static readonly byte[] Opcodes_FlashAddressInfo           = new byte[] { (byte)0x05, (byte)0x06 };
        /// <summary>
        /// NautilusGPIO group 0x02, whose function bytes start at 0x01 rather than 0x00.
        /// </summary>
        private static readonly byte[] Opcodes_NautilusGPIOGetPorts       = new byte[] { (byte)0x02, (byte)0x01 };
        private static readonly byte[] Opcodes_NautilusGPIOGetPins        = new byte[] { (byte)0x02, (byte)0x02 };
        private static readonly byte[] Opcodes_NautilusGPIOClearOutputPin = new byte[] { (byte)0x02, (byte)0x03 };
        private static readonly byte[] Opcodes_NautilusGPIOSetOutputPin   = new byte[] { (byte)0x02, (byte)0x04 };
        private static readonly byte[] Opcodes_NautilusGPIOReadPin        = new byte[] { (byte)0x02, (byte)0x05 };
        private static readonly byte[] Opcodes_NautilusGPIOReadPort       = new byte[] { (byte)0x02, (byte)0x06 };
        private static readonly byte[] Opcodes_NautilusGPIOConfigurePin   = new byte[] { (byte)0x02, (byte)0x07 };
        private static readonly byte[] Opcodes_NautilusGPIOReadPinConfig  = new byte[] { (byte)0x02, (byte)0x08 };
        private static readonly byte[] Opcodes_NautilusGPIOReadPortConfig = new byte[] { (byte)0x02, (byte)0x09 };
        private static readonly byte[] Opcodes_NautilusGPIOConfigurePinPeriph= new byte[] { (byte)0x02, (byte)0x0a };
        private static readonly byte[] Opcodes_NautilusGPIOReadPinPeriph  = new byte[] { (byte)0x02, (byte)0x0b };
        private static readonly byte[] Opcodes_NautilusGPIOReadPortPeriph = new byte[] { (byte)0x02, (byte)0x0c };
        /// <summary>
        /// SelfTest group 0x11, with functions 0x00 to 0x07.
        /// </summary>
        private static readonly byte[] Opcodes_SelfTestWatchdogInfo       = new byte[] { (byte)0x11, (byte)0x00 };
        private static readonly byte[] Opcodes_SelfTestWatchdogTest       = new byte[] { (byte)0x11, (byte)0x01 };
        private static readonly byte[] Opcodes_SelfTestSafeModeInfo       = new byte[] { (byte)0x11, (byte)0x02 };
        private static readonly byte[] Opcodes_SelfTestSafeModeTest       = new byte[] { (byte)0x11, (byte)0x03 };
        private static readonly byte[] Opcodes_SelfTestDeviceLastResetType= new byte[] { (byte)0x11, (byte)0x04 };
        private static readonly byte[] Opcodes_SelfTestDeviceFirmwareVersion= new byte[] { (byte)0x11, (byte)0x05 };
        private static readonly byte[] Opcodes_SelfTestDeviceIntegrity    = new byte[] { (byte)0x11, (byte)0x06 };
        private static readonly byte[] Opcodes_SelfTestRunAwayTest        = new byte[] { (byte)0x11, (byte)0x07 };
        /// <summary>
        /// SettingsInterface group 0x0a, with functions 0x00 to 0x0b.
        /// </summary>
        private static readonly byte[] Opcodes_SettingsInterfaceWrite     = new byte[] { (byte)0x0a, (byte)0x00 };
        private static readonly byte[] Opcodes_SettingsInterfaceWriteArray= new byte[] { (byte)0x0a, (byte)0x01 };
        private static readonly byte[] Opcodes_SettingsInterfaceWriteByteArray= new byte[] { (byte)0x0a, (byte)0x02 };
        private static readonly byte[] Opcodes_SettingsInterfaceRead      = new byte[] { (byte)0x0a, (byte)0x03 };
        private static readonly byte[] Opcodes_SettingsInterfaceReadArray = new byte[] { (byte)0x0a, (byte)0x04 };
        private static readonly byte[] Opcodes_SettingsInterfaceReadByteArray= new byte[] { (byte)0x0a, (byte)0x05 };
        private static readonly byte[] Opcodes_SettingsInterfaceRestoreFactory= new byte[] { (byte)0x0a, (byte)0x06 };
        private static readonly byte[] Opcodes_SettingsInterfaceValidate  = new byte[] { (byte)0x0a, (byte)0x07 };
        private static readonly byte[] Opcodes_SettingsInterfaceOpen      = new byte[] { (byte)0x0a, (byte)0x08 };
        private static readonly byte[] Opcodes_SettingsInterfaceClose     = new byte[] { (byte)0x0a, (byte)0x09 };
        private static readonly byte[] Opcodes_SettingsInterfaceReadCollectionSize= new byte[] { (byte)0x0a, (byte)0x0a };
        private static readonly byte[] Opcodes_SettingsInterfaceReadKeySize= new byte[] { (byte)0x0a, (byte)0x0b };
        /// <summary>
        /// The Opcode_ byte constants spell out the same values in parts: a group constant followed
        /// by its function constants. For example, Opcode_Flash (0x05) with Opcode_FlashWrite
        /// (0x03) matches Opcodes_FlashWrite {0x05, 0x03}. Opcode_protocol and Opcode_Info are both
        /// 0x00.
        /// </summary>
        private const           byte   Opcode_protocol                    = (byte)0x00;
        private const           byte   Opcode_Info                        = (byte)0x00;
        private const           byte   Opcode_InfoPing                    = (byte)0x00;
        private const           byte   Opcode_InfoVendor                  = (byte)0x01;
        private const           byte   Opcode_InfoProduct                 = (byte)0x02;
        private const           byte   Opcode_InfoVersion                 = (byte)0x03;
        private const           byte   Opcode_InfoBoard                   = (byte)0x04;
        private const           byte   Opcode_InfoReadUniqueId            = (byte)0x05;
        private const           byte   Opcode_InfoWriteUniqueId           = (byte)0x06;
        private const           byte   Opcode_InfoName                    = (byte)0x07;
        private const           byte   Opcode_InfoProtocolVersion         = (byte)0x08;
        private const           byte   Opcode_InfoBootloaderVersion       = (byte)0x09;
        private const           byte   Opcode_InfoBoardRevision           = (byte)0x0a;
        /// <summary>
        /// The Application group byte is 0x81. Its function bytes start again at 0x00, as every
        /// group's numbering does.
        /// </summary>
        private const           byte   Opcode_Application                 = (byte)0x81;
        private const           byte   Opcode_ApplicationGetTemperature   = (byte)0x00;
        private const           byte   Opcode_ApplicationGetPwm           = (byte)0x01;
        private const           byte   Opcode_ApplicationFlushSettings    = (byte)0x02;
        private const           byte   Opcode_Service                     = (byte)0x80;
        private const           byte   Opcode_ServiceSmpsSetSupplyVoltage = (byte)0x00;
        private const           byte   Opcode_ServiceSmpsGetSupplyVoltage = (byte)0x01;
        private const           byte   Opcode_ServiceSmpsEnable           = (byte)0x02;
        private const           byte   Opcode_ServiceIsSmpsEnabled        = (byte)0x03;
        private const           byte   Opcode_Boot                        = (byte)0x01;
        private const           byte   Opcode_BootReset                   = (byte)0x00;
        private const           byte   Opcode_BootRunImage                = (byte)0x01;
        private const           byte   Opcode_BootVerifyImage             = (byte)0x02;
        private const           byte   Opcode_BootRunAddress              = (byte)0x03;
        private const           byte   Opcode_BootVerifyAddress           = (byte)0x04;
        private const           byte   Opcode_BootReadBootFlags           = (byte)0x05;
        private const           byte   Opcode_BootWriteBootFlags          = (byte)0x06;
        private const           byte   Opcode_BootRunImageArgs            = (byte)0x07;
        private const           byte   Opcode_Button                      = (byte)0x0b;
        private const           byte   Opcode_ButtonCount                 = (byte)0x00;
        private const           byte   Opcode_ButtonGet                   = (byte)0x01;
        private const           byte   Opcode_ButtonSet                   = (byte)0x02;
        private const           byte   Opcode_ButtonSetMultiple           = (byte)0x03;
        private const           byte   Opcode_DebugLogger                 = (byte)0x0c;
        private const           byte   Opcode_DebugLoggerCount            = (byte)0x00;
        private const           byte   Opcode_DebugLoggerInfo             = (byte)0x01;
        private const           byte   Opcode_DebugLoggerSourceCount      = (byte)0x02;
        private const           byte   Opcode_DebugLoggerSourceInfo       = (byte)0x03;
        private const           byte   Opcode_DebugLoggerTimeResolution   = (byte)0x04;
        private const           byte   Opcode_DebugLoggerReadEntries      = (byte)0x05;
        private const           byte   Opcode_DebugLoggerDeleteEntry      = (byte)0x06;
        private const           byte   Opcode_DebugLoggerTime             = (byte)0x07;
        private const           byte   Opcode_Fsm                         = (byte)0x10;
        private const           byte   Opcode_FsmCount                    = (byte)0x00;
        private const           byte   Opcode_FsmInfo                     = (byte)0x01;
        private const           byte   Opcode_FsmStateInfo                = (byte)0x02;
        private const           byte   Opcode_FsmActiveStateNames         = (byte)0x03;
        private const           byte   Opcode_FsmActiveStates             = (byte)0x04;
        private const           byte   Opcode_FsmReadLog                  = (byte)0x05;
        /// <summary>
        /// The InputOutput group byte is 0x07. The function constants below keep the same gap at
        /// 0x05 as the Opcodes_ arrays.
        /// </summary>
        private const           byte   Opcode_InputOutput                 = (byte)0x07;
        private const           byte   Opcode_InputOutputAnalogOutputCount= (byte)0x00;
        private const           byte   Opcode_InputOutputAnalogOutputGet  = (byte)0x01;
        private const           byte   Opcode_InputOutputAnalogOutputSet  = (byte)0x02;
        private const           byte   Opcode_InputOutputAnalogOutputEnable= (byte)0x03;
        private const           byte   Opcode_InputOutputAnalogInputCount = (byte)0x04;
        private const           byte   Opcode_InputOutputAnalogInputInfo  = (byte)0x06;
        private const           byte   Opcode_InputOutputAnalogInputGet   = (byte)0x07;
        private const           byte   Opcode_InputOutputAnalogInputEnable= (byte)0x08;
        private const           byte   Opcode_InputOutputAnalogOutputScalingGet= (byte)0x09;
        private const           byte   Opcode_InputOutputAnalogOutputScalingSet= (byte)0x0a;
        private const           byte   Opcode_Flash                       = (byte)0x05;
        private const           byte   Opcode_FlashOpen                   = (byte)0x00;
        private const           byte   Opcode_FlashPageCount              = (byte)0x01;
        private const           byte   Opcode_FlashPageInfo               = (byte)0x02;
        private const           byte   Opcode_FlashWrite                  = (byte)0x03;
        private const           byte   Opcode_FlashRead                   = (byte)0x04;
        private const           byte   Opcode_FlashErasePage              = (byte)0x05;
        private const           byte   Opcode_FlashAddressInfo            = (byte)0x06;
        private const           byte   Opcode_NautilusGPIO                = (byte)0x02;
        private const           byte   Opcode_NautilusGPIOGetPorts        = (byte)0x01;
        private const           byte   Opcode_NautilusGPIOGetPins         = (byte)0x02;
        private const           byte   Opcode_NautilusGPIOClearOutputPin  = (byte)0x03;
        private const           byte   Opcode_NautilusGPIOSetOutputPin    = (byte)0x04;
        private const           byte   Opcode_NautilusGPIOReadPin         = (byte)0x05;
        private const           byte   Opcode_NautilusGPIOReadPort        = (byte)0x06;
        private const           byte   Opcode_NautilusGPIOConfigurePin    = (byte)0x07;
        private const           byte   Opcode_NautilusGPIOReadPinConfig   = (byte)0x08;
        private const           byte   Opcode_NautilusGPIOReadPortConfig  = (byte)0x09;
        private const           byte   Opcode_NautilusGPIOConfigurePinPeriph= (byte)0x0a;
        private const           byte   Opcode_NautilusGPIOReadPinPeriph   = (byte)0x0b;
        private const           byte   Opcode_NautilusGPIOReadPortPeriph  = (byte)0x0c;
        private const           byte   Opcode_SelfTest                    = (byte)0x11;
        private const           byte   Opcode_SelfTestWatchdogInfo        = (byte)0x00;
        private const           byte   Opcode_SelfTestWatchdogTest        = (byte)0x01;
        private const           byte   Opcode_SelfTestSafeModeInfo        = (byte)0x02;
        private const           byte   Opcode_SelfTestSafeModeTest        = (byte)0x03;
        private const           byte   Opcode_SelfTestDeviceLastResetType = (byte)0x04;
        private const           byte   Opcode_SelfTestDeviceFirmwareVersion= (byte)0x05;
        private const           byte   Opcode_SelfTestDeviceIntegrity     = (byte)0x06;
        private const           byte   Opcode_SelfTestRunAwayTest         = (byte)0x07;
        private const           byte   Opcode_SettingsInterface           = (byte)0x0a;
        private const           byte   Opcode_SettingsInterfaceWrite      = (byte)0x00;
        private const           byte   Opcode_SettingsInterfaceWriteArray = (byte)0x01;
        private const           byte   Opcode_SettingsInterfaceWriteByteArray= (byte)0x02;
        private const           byte   Opcode_SettingsInterfaceRead       = (byte)0x03;
        private const           byte   Opcode_SettingsInterfaceReadArray  = (byte)0x04;
        private const           byte   Opcode_SettingsInterfaceReadByteArray= (byte)0x05;
        private const           byte   Opcode_SettingsInterfaceRestoreFactory= (byte)0x06;
        private const           byte   Opcode_SettingsInterfaceValidate   = (byte)0x07;
        private const           byte   Opcode_SettingsInterfaceOpen       = (byte)0x08;
        private const           byte   Opcode_SettingsInterfaceClose      = (byte)0x09;
        private const           byte   Opcode_SettingsInterfaceReadCollectionSize= (byte)0x0a;
        private const           byte   Opcode_SettingsInterfaceReadKeySize= (byte)0x0b;
        /// <summary>
        /// Each LengthRecv_ constant is the reply size passed to SendAndReceive for one command.
        /// For every command it equals the sum of the fields its method reads, counting 1 per byte
        /// or character, 2 per ushort and 4 per int or uint.
        /// </summary>
        private const           int    LengthRecv_InfoPing                = 0;
        private const           int    LengthRecv_InfoVendor              = 16;
        private const           int    LengthRecv_InfoProduct             = 16;
        private const           int    LengthRecv_InfoVersion             = 4;
        private const           int    LengthRecv_InfoBoard               = 32;
        private const           int    LengthRecv_InfoReadUniqueId        = 16;
        private const           int    LengthRecv_InfoWriteUniqueId       = 1;
        private const           int    LengthRecv_InfoName                = 32;
        private const           int    LengthRecv_InfoProtocolVersion     = 3;
        private const           int    LengthRecv_InfoBootloaderVersion   = 3;
        private const           int    LengthRecv_InfoBoardRevision       = 1;
        private const           int    LengthRecv_ApplicationGetTemperature= 5;
        private const           int    LengthRecv_ApplicationGetPwm       = 10;
        private const           int    LengthRecv_ApplicationFlushSettings= 1;
        private const           int    LengthRecv_ServiceSmpsSetSupplyVoltage= 1;
        private const           int    LengthRecv_ServiceSmpsGetSupplyVoltage= 3;
        private const           int    LengthRecv_ServiceSmpsEnable       = 1;
        private const           int    LengthRecv_ServiceIsSmpsEnabled    = 2;
        private const           int    LengthRecv_BootReset               = 1;
        private const           int    LengthRecv_BootRunImage            = 1;
        private const           int    LengthRecv_BootVerifyImage         = 1;
        private const           int    LengthRecv_BootRunAddress          = 1;
        private const           int    LengthRecv_BootVerifyAddress       = 1;
        /// <summary>
        /// 54 here is 4 + 12 × 4 + 1 + 1 for BootIndex, twelve Executables, BackdoorEnabled and
        /// Status.
        /// </summary>
        private const           int    LengthRecv_BootReadBootFlags       = 54;
        private const           int    LengthRecv_BootWriteBootFlags      = 1;
        private const           int    LengthRecv_BootRunImageArgs        = 1;
        private const           int    LengthRecv_ButtonCount             = 4;
        private const           int    LengthRecv_ButtonGet               = 41;
        private const           int    LengthRecv_ButtonSet               = 1;
        /// <summary>
        /// LengthRecv_ButtonSetMultiple (4) also fixes how many Ids, Stimuli, Modes and statuses
        /// ButtonSetMultiple sends and reads.
        /// </summary>
        private const           int    LengthRecv_ButtonSetMultiple       = 4;
        private const           int    LengthRecv_DebugLoggerCount        = 1;
        private const           int    LengthRecv_DebugLoggerInfo         = 32;
        private const           int    LengthRecv_DebugLoggerSourceCount  = 1;
        private const           int    LengthRecv_DebugLoggerSourceInfo   = 32;
        private const           int    LengthRecv_DebugLoggerTimeResolution= 4;
        private const           int    LengthRecv_DebugLoggerReadEntries  = 258;
        private const           int    LengthRecv_DebugLoggerDeleteEntry  = 1;
        private const           int    LengthRecv_DebugLoggerTime         = 4;
        private const           int    LengthRecv_FsmCount                = 2;
        private const           int    LengthRecv_FsmInfo                 = 38;
        private const           int    LengthRecv_FsmStateInfo            = 71;
        /// <summary>
        /// LengthRecv_FsmActiveStateNames (256) also sets the block size for
        /// DebugLoggerReadEntries, FsmReadLog, FlashWrite, FlashRead and both settings byte-array
        /// commands, not just this command's reply.
        /// </summary>
        private const           int    LengthRecv_FsmActiveStateNames     = 256;
        private const           int    LengthRecv_FsmActiveStates         = 64;
        private const           int    LengthRecv_FsmReadLog              = 258;
        private const           int    LengthRecv_InputOutputAnalogOutputCount= 4;
        private const           int    LengthRecv_InputOutputAnalogOutputGet= 30;
        private const           int    LengthRecv_InputOutputAnalogOutputSet= 1;
        private const           int    LengthRecv_InputOutputAnalogOutputEnable= 1;
        private const           int    LengthRecv_InputOutputAnalogInputCount= 4;
        private const           int    LengthRecv_InputOutputAnalogInputInfo= 26;
        private const           int    LengthRecv_InputOutputAnalogInputGet= 5;
        private const           int    LengthRecv_InputOutputAnalogInputEnable= 1;
        private const           int    LengthRecv_InputOutputAnalogOutputScalingGet= 3;
        private const           int    LengthRecv_InputOutputAnalogOutputScalingSet= 1;
        private const           int    LengthRecv_FlashOpen               = 1;
        private const           int    LengthRecv_FlashPageCount          = 4;
        /// <summary>
        /// LengthRecv_FlashPageInfo (12) also sets the element count of Executables in the boot
        /// flag commands and the character width of the FlashOpen password.
        /// </summary>
        private const           int    LengthRecv_FlashPageInfo           = 12;
        private const           int    LengthRecv_FlashWrite              = 1;
        private const           int    LengthRecv_FlashRead               = 257;
        private const           int    LengthRecv_FlashErasePage          = 1;
        private const           int    LengthRecv_FlashAddressInfo        = 13;
        private const           int    LengthRecv_NautilusGPIOGetPorts    = 1;
        private const           int    LengthRecv_NautilusGPIOGetPins     = 1;
        private const           int    LengthRecv_NautilusGPIOClearOutputPin= 1;
        private const           int    LengthRecv_NautilusGPIOSetOutputPin= 1;
        private const           int    LengthRecv_NautilusGPIOReadPin     = 2;
        private const           int    LengthRecv_NautilusGPIOReadPort    = 64;
        private const           int    LengthRecv_NautilusGPIOConfigurePin= 1;
        private const           int    LengthRecv_NautilusGPIOReadPinConfig= 2;
        private const           int    LengthRecv_NautilusGPIOReadPortConfig= 64;
        private const           int    LengthRecv_NautilusGPIOConfigurePinPeriph= 1;
        private const           int    LengthRecv_NautilusGPIOReadPinPeriph= 2;
        private const           int    LengthRecv_NautilusGPIOReadPortPeriph= 64;
        private const           int    LengthRecv_SelfTestWatchdogInfo    = 9;
        /// <summary>
        /// The zero-length replies are WatchdogTest and SafeModeTest here, plus InfoPing above;
        /// none of their methods parse anything.
        /// </summary>
        private const           int    LengthRecv_SelfTestWatchdogTest    = 0;
        private const           int    LengthRecv_SelfTestSafeModeInfo    = 81;
        private const           int    LengthRecv_SelfTestSafeModeTest    = 0;
        private const           int    LengthRecv_SelfTestDeviceLastResetType= 20;
        private const           int    LengthRecv_SelfTestDeviceFirmwareVersion= 65;
        private const           int    LengthRecv_SelfTestDeviceIntegrity = 1;
        private const           int    LengthRecv_SelfTestRunAwayTest     = 81;
        private const           int    LengthRecv_SettingsInterfaceWrite  = 1;
        private const           int    LengthRecv_SettingsInterfaceWriteArray= 1;
        private const           int    LengthRecv_SettingsInterfaceWriteByteArray= 1;
        private const           int    LengthRecv_SettingsInterfaceRead   = 5;
        private const           int    LengthRecv_SettingsInterfaceReadArray= 257;
        private const           int    LengthRecv_SettingsInterfaceReadByteArray= 257;
        private const           int    LengthRecv_SettingsInterfaceRestoreFactory= 1;
        private const           int    LengthRecv_SettingsInterfaceValidate= 1;
        private const           int    LengthRecv_SettingsInterfaceOpen   = 1;
        private const           int    LengthRecv_SettingsInterfaceClose  = 1;
        private const           int    LengthRecv_SettingsInterfaceReadCollectionSize= 5;
        private const           int    LengthRecv_SettingsInterfaceReadKeySize= 9;
        /// <summary>
        /// The public constants name the byte codes carried by out parameters and byte inputs, as
        /// Group_Command_Field_Value. None of the methods reference them; the bytes pass through
        /// unchecked.
        /// </summary>
        public const            byte   Info_Version_Mode_Loader           = (byte)0;
        public const            byte   Info_Version_Mode_Application     = (byte)1;
        public const            byte   Info_Version_Mode_Service          = (byte)2;
        /// <summary>
        /// For most commands Status 0 is Failed and 1 is Success. The GPIO, self-test, debug
        /// logger, FSM log and settings validate groups use other codings, listed with them below.
        /// </summary>
        public const            byte   Info_WriteUniqueId_Status_Failed   = (byte)0;
        public const            byte   Info_WriteUniqueId_Status_Success  = (byte)1;
        public const            byte   Application_GetTemperature_Status_Failed= (byte)0;
        public const            byte   Application_GetTemperature_Status_Success= (byte)1;
        public const            byte   Application_GetPwm_Output_Disabled = (byte)0;
        public const            byte   Application_GetPwm_Output_Enabled  = (byte)1;
        public const            byte   Application_GetPwm_Status_Failed   = (byte)0;
        public const            byte   Application_GetPwm_Status_Success  = (byte)1;
        public const            byte   Application_FlushSettings_Status_Failed= (byte)0;
        public const            byte   Application_FlushSettings_Status_Success= (byte)1;
        public const            byte   Service_SmpsSetSupplyVoltage_Status_Failed= (byte)0;
        public const            byte   Service_SmpsSetSupplyVoltage_Status_Success= (byte)1;
        public const            byte   Service_SmpsGetSupplyVoltage_Status_Failed= (byte)0;
        public const            byte   Service_SmpsGetSupplyVoltage_Status_Success= (byte)1;
        public const            byte   Service_SmpsEnable_Enable_Disable  = (byte)0;
        public const            byte   Service_SmpsEnable_Enable_Enable   = (byte)1;
        public const            byte   Service_SmpsEnable_Status_Failed   = (byte)0;
        public const            byte   Service_SmpsEnable_Status_Success  = (byte)1;
        public const            byte   Service_IsSmpsEnabled_IsEnabled_Disabled= (byte)0;
        public const            byte   Service_IsSmpsEnabled_IsEnabled_Enabled= (byte)1;
        public const            byte   Service_IsSmpsEnabled_Status_Failed= (byte)0;
        public const            byte   Service_IsSmpsEnabled_Status_Success= (byte)1;
        public const            byte   Boot_Reset_Status_Failed           = (byte)0;
        public const            byte   Boot_Reset_Status_Success          = (byte)1;
        /// <summary>
        /// Run, verify and run-with-args each define their own identical Mode list: 0 to 2 named, 3
        /// to 7 reserved.
        /// </summary>
        public const            byte   Boot_RunImage_Mode_Loader          = (byte)0;
        public const            byte   Boot_RunImage_Mode_Application    = (byte)1;
        public const            byte   Boot_RunImage_Mode_Service         = (byte)2;
        public const            byte   Boot_RunImage_Mode_Reserved3       = (byte)3;
        public const            byte   Boot_RunImage_Mode_Reserved4       = (byte)4;
        public const            byte   Boot_RunImage_Mode_Reserved5       = (byte)5;
        public const            byte   Boot_RunImage_Mode_Reserved6       = (byte)6;
        public const            byte   Boot_RunImage_Mode_Reserved7       = (byte)7;
        public const            byte   Boot_RunImage_Status_Failed        = (byte)0;
        public const            byte   Boot_RunImage_Status_Success       = (byte)1;
        public const            byte   Boot_VerifyImage_Mode_Loader       = (byte)0;
        public const            byte   Boot_VerifyImage_Mode_Application = (byte)1;
        public const            byte   Boot_VerifyImage_Mode_Service      = (byte)2;
        public const            byte   Boot_VerifyImage_Mode_Reserved3    = (byte)3;
        public const            byte   Boot_VerifyImage_Mode_Reserved4    = (byte)4;
        public const            byte   Boot_VerifyImage_Mode_Reserved5    = (byte)5;
        public const            byte   Boot_VerifyImage_Mode_Reserved6    = (byte)6;
        public const            byte   Boot_VerifyImage_Mode_Reserved7    = (byte)7;
        public const            byte   Boot_VerifyImage_Status_Failed     = (byte)0;
        public const            byte   Boot_VerifyImage_Status_Success    = (byte)1;
        public const            byte   Boot_RunAddress_Status_Failed      = (byte)0;
        public const            byte   Boot_RunAddress_Status_Success     = (byte)1;
        public const            byte   Boot_VerifyAddress_Status_Failed   = (byte)0;
        public const            byte   Boot_VerifyAddress_Status_Success  = (byte)1;
        public const            byte   Boot_ReadBootFlags_Status_Failed   = (byte)0;
        public const            byte   Boot_ReadBootFlags_Status_Success  = (byte)1;
        public const            byte   Boot_WriteBootFlags_Status_Failed  = (byte)0;
        public const            byte   Boot_WriteBootFlags_Status_Success = (byte)1;
        public const            byte   Boot_RunImageArgs_Mode_Loader      = (byte)0;
        public const            byte   Boot_RunImageArgs_Mode_Application= (byte)1;
        public const            byte   Boot_RunImageArgs_Mode_Service     = (byte)2;
        public const            byte   Boot_RunImageArgs_Mode_Reserved3   = (byte)3;
        public const            byte   Boot_RunImageArgs_Mode_Reserved4   = (byte)4;
        public const            byte   Boot_RunImageArgs_Mode_Reserved5   = (byte)5;
        public const            byte   Boot_RunImageArgs_Mode_Reserved6   = (byte)6;
        public const            byte   Boot_RunImageArgs_Mode_Reserved7   = (byte)7;
        public const            byte   Boot_RunImageArgs_Status_Failed    = (byte)0;
        public const            byte   Boot_RunImageArgs_Status_Success   = (byte)1;
        /// <summary>
        /// Button modes are Normal 0, Mix 1, Override 2, Off 3, repeated identically for Get, Set
        /// and SetMultiple.
        /// </summary>
        public const            byte   Button_Get_Mode_Normal             = (byte)0;
        public const            byte   Button_Get_Mode_Mix                = (byte)1;
        public const            byte   Button_Get_Mode_Override           = (byte)2;
        public const            byte   Button_Get_Mode_Off                = (byte)3;
        public const            byte   Button_Set_Mode_Normal             = (byte)0;
        public const            byte   Button_Set_Mode_Mix                = (byte)1;
        public const            byte   Button_Set_Mode_Override           = (byte)2;
        public const            byte   Button_Set_Mode_Off                = (byte)3;
        public const            byte   Button_Set_Status_Failed           = (byte)0;
        public const            byte   Button_Set_Status_Success          = (byte)1;
        public const            byte   Button_SetMultiple_Mode_Normal     = (byte)0;
        public const            byte   Button_SetMultiple_Mode_Mix        = (byte)1;
        public const            byte   Button_SetMultiple_Mode_Override   = (byte)2;
        public const            byte   Button_SetMultiple_Mode_Off        = (byte)3;
        public const            byte   Button_SetMultiple_Status_Failed   = (byte)0;
        public const            byte   Button_SetMultiple_Status_Success  = (byte)1;
        /// <summary>
        /// DebugLogger_ReadEntries has status 3 (Badid) in addition to the three codes it shares
        /// with FsmReadLog, whose list stops at 2.
        /// </summary>
        public const            byte   DebugLogger_ReadEntries_Status_Empty= (byte)0;
        public const            byte   DebugLogger_ReadEntries_Status_Ok  = (byte)1;
        public const            byte   DebugLogger_ReadEntries_Status_Datalost= (byte)2;
        public const            byte   DebugLogger_ReadEntries_Status_Badid= (byte)3;
        public const            byte   DebugLogger_DeleteEntry_Status_Empty= (byte)0;
        public const            byte   DebugLogger_DeleteEntry_Status_Success= (byte)1;
        public const            byte   Fsm_StateInfo_Parallel_State       = (byte)0;
        public const            byte   Fsm_StateInfo_Parallel_Parallel    = (byte)1;
        public const            byte   Fsm_ReadLog_Status_Empty           = (byte)0;
        public const            byte   Fsm_ReadLog_Status_Ok              = (byte)1;
        public const            byte   Fsm_ReadLog_Status_Datalost        = (byte)2;
        /// <summary>
        /// Output Type distinguishes Na 0, Pwm 1 and Dac 2; the input Type below has only Na 0 and
        /// Voltage 1.
        /// </summary>
        public const            byte   InputOutput_AnalogOutputGet_Type_Na= (byte)0;
        public const            byte   InputOutput_AnalogOutputGet_Type_Pwm= (byte)1;
        public const            byte   InputOutput_AnalogOutputGet_Type_Dac= (byte)2;
        public const            byte   InputOutput_AnalogOutputGet_State_Disabled= (byte)0;
        public const            byte   InputOutput_AnalogOutputGet_State_Enabled= (byte)1;
        public const            byte   InputOutput_AnalogOutputSet_Status_Failed= (byte)0;
        public const            byte   InputOutput_AnalogOutputSet_Status_Success= (byte)1;
        public const            byte   InputOutput_AnalogOutputEnable_Enable_Disable= (byte)0;
        public const            byte   InputOutput_AnalogOutputEnable_Enable_Enable= (byte)1;
        public const            byte   InputOutput_AnalogOutputEnable_Status_Failed= (byte)0;
        public const            byte   InputOutput_AnalogOutputEnable_Status_Success= (byte)1;
        public const            byte   InputOutput_AnalogInputInfo_Type_Na= (byte)0;
        public const            byte   InputOutput_AnalogInputInfo_Type_Voltage= (byte)1;
        public const            byte   InputOutput_AnalogInputInfo_State_Disabled= (byte)0;
        public const            byte   InputOutput_AnalogInputInfo_State_Enabled= (byte)1;
        public const            byte   InputOutput_AnalogInputGet_Status_Failed= (byte)0;
        public const            byte   InputOutput_AnalogInputGet_Status_Success= (byte)1;
        public const            byte   InputOutput_AnalogInputEnable_Enable_Disable= (byte)0;
        public const            byte   InputOutput_AnalogInputEnable_Enable_Enable= (byte)1;
        public const            byte   InputOutput_AnalogInputEnable_Status_Failed= (byte)0;
        public const            byte   InputOutput_AnalogInputEnable_Status_Success= (byte)1;
        public const            byte   InputOutput_AnalogOutputScalingGet_Status_Failed= (byte)0;
        public const            byte   InputOutput_AnalogOutputScalingGet_Status_Success= (byte)1;
        public const            byte   InputOutput_AnalogOutputScalingSet_Status_Failed= (byte)0;
        public const            byte   InputOutput_AnalogOutputScalingSet_Status_Success= (byte)1;
        public const            byte   Flash_Open_Status_Failed           = (byte)0;
        public const            byte   Flash_Open_Status_Success          = (byte)1;
        public const            byte   Flash_Write_Status_Failed          = (byte)0;
        public const            byte   Flash_Write_Status_Success         = (byte)1;
        public const            byte   Flash_Read_Status_Failed           = (byte)0;
        public const            byte   Flash_Read_Status_Success          = (byte)1;
        public const            byte   Flash_ErasePage_Status_Failed      = (byte)0;
        public const            byte   Flash_ErasePage_Status_Success     = (byte)1;
        public const            byte   Flash_AddressInfo_Status_Failed    = (byte)0;
        public const            byte   Flash_AddressInfo_Status_Success   = (byte)1;
        /// <summary>
        /// Port letters A to P map to 0 to 15 the same way for every GPIO command; each command
        /// repeats the list under its own prefix.
        /// </summary>
        public const            byte   NautilusGPIO_GetPins_Port_A        = (byte)0;
        public const            byte   NautilusGPIO_GetPins_Port_B        = (byte)1;
        public const            byte   NautilusGPIO_GetPins_Port_C        = (byte)2;
        public const            byte   NautilusGPIO_GetPins_Port_D        = (byte)3;
        public const            byte   NautilusGPIO_GetPins_Port_E        = (byte)4;
        public const            byte   NautilusGPIO_GetPins_Port_F        = (byte)5;
        public const            byte   NautilusGPIO_GetPins_Port_G        = (byte)6;
        public const            byte   NautilusGPIO_GetPins_Port_H        = (byte)7;
        public const            byte   NautilusGPIO_GetPins_Port_I        = (byte)8;
        public const            byte   NautilusGPIO_GetPins_Port_J        = (byte)9;
        public const            byte   NautilusGPIO_GetPins_Port_K        = (byte)10;
        public const            byte   NautilusGPIO_GetPins_Port_L        = (byte)11;
        public const            byte   NautilusGPIO_GetPins_Port_M        = (byte)12;
        public const            byte   NautilusGPIO_GetPins_Port_N        = (byte)13;
        public const            byte   NautilusGPIO_GetPins_Port_O        = (byte)14;
        public const            byte   NautilusGPIO_GetPins_Port_P        = (byte)15;
        public const            byte   NautilusGPIO_ClearOutputPin_Port_A = (byte)0;
        public const            byte   NautilusGPIO_ClearOutputPin_Port_B = (byte)1;
        public const            byte   NautilusGPIO_ClearOutputPin_Port_C = (byte)2;
        public const            byte   NautilusGPIO_ClearOutputPin_Port_D = (byte)3;
        public const            byte   NautilusGPIO_ClearOutputPin_Port_E = (byte)4;
        public const            byte   NautilusGPIO_ClearOutputPin_Port_F = (byte)5;
        public const            byte   NautilusGPIO_ClearOutputPin_Port_G = (byte)6;
        public const            byte   NautilusGPIO_ClearOutputPin_Port_H = (byte)7;
        public const            byte   NautilusGPIO_ClearOutputPin_Port_I = (byte)8;
        public const            byte   NautilusGPIO_ClearOutputPin_Port_J = (byte)9;
        public const            byte   NautilusGPIO_ClearOutputPin_Port_K = (byte)10;
        public const            byte   NautilusGPIO_ClearOutputPin_Port_L = (byte)11;
        public const            byte   NautilusGPIO_ClearOutputPin_Port_M = (byte)12;
        public const            byte   NautilusGPIO_ClearOutputPin_Port_N = (byte)13;
        public const            byte   NautilusGPIO_ClearOutputPin_Port_O = (byte)14;
        public const            byte   NautilusGPIO_ClearOutputPin_Port_P = (byte)15;
        /// <summary>
        /// In ClearOutputPin and SetOutputPin, 0 is Ok, and 1 (PinNotOutput) and 2 (Na) report
        /// problems.
        /// </summary>
        public const            byte   NautilusGPIO_ClearOutputPin_Status_Ok= (byte)0;
        public const            byte   NautilusGPIO_ClearOutputPin_Status_PinNotOutput= (byte)1;
        public const            byte   NautilusGPIO_ClearOutputPin_Status_Na= (byte)2;
        public const            byte   NautilusGPIO_SetOutputPin_Port_A   = (byte)0;
        public const            byte   NautilusGPIO_SetOutputPin_Port_B   = (byte)1;
        public const            byte   NautilusGPIO_SetOutputPin_Port_C   = (byte)2;
        public const            byte   NautilusGPIO_SetOutputPin_Port_D   = (byte)3;
        public const            byte   NautilusGPIO_SetOutputPin_Port_E   = (byte)4;
        public const            byte   NautilusGPIO_SetOutputPin_Port_F   = (byte)5;
        public const            byte   NautilusGPIO_SetOutputPin_Port_G   = (byte)6;
        public const            byte   NautilusGPIO_SetOutputPin_Port_H   = (byte)7;
        public const            byte   NautilusGPIO_SetOutputPin_Port_I   = (byte)8;
        public const            byte   NautilusGPIO_SetOutputPin_Port_J   = (byte)9;
        public const            byte   NautilusGPIO_SetOutputPin_Port_K   = (byte)10;
        public const            byte   NautilusGPIO_SetOutputPin_Port_L   = (byte)11;
        public const            byte   NautilusGPIO_SetOutputPin_Port_M   = (byte)12;
        public const            byte   NautilusGPIO_SetOutputPin_Port_N   = (byte)13;
        public const            byte   NautilusGPIO_SetOutputPin_Port_O   = (byte)14;
        public const            byte   NautilusGPIO_SetOutputPin_Port_P   = (byte)15;
        public const            byte   NautilusGPIO_SetOutputPin_Status_Ok= (byte)0;
        public const            byte   NautilusGPIO_SetOutputPin_Status_PinNotOutput= (byte)1;
        public const            byte   NautilusGPIO_SetOutputPin_Status_Na= (byte)2;
        public const            byte   NautilusGPIO_ReadPin_Port_A        = (byte)0;
        public const            byte   NautilusGPIO_ReadPin_Port_B        = (byte)1;
        public const            byte   NautilusGPIO_ReadPin_Port_C        = (byte)2;
        public const            byte   NautilusGPIO_ReadPin_Port_D        = (byte)3;
        public const            byte   NautilusGPIO_ReadPin_Port_E        = (byte)4;
        public const            byte   NautilusGPIO_ReadPin_Port_F        = (byte)5;
        public const            byte   NautilusGPIO_ReadPin_Port_G        = (byte)6;
        public const            byte   NautilusGPIO_ReadPin_Port_H        = (byte)7;
        public const            byte   NautilusGPIO_ReadPin_Port_I        = (byte)8;
        public const            byte   NautilusGPIO_ReadPin_Port_J        = (byte)9;
        public const            byte   NautilusGPIO_ReadPin_Port_K        = (byte)10;
        public const            byte   NautilusGPIO_ReadPin_Port_L        = (byte)11;
        public const            byte   NautilusGPIO_ReadPin_Port_M        = (byte)12;
        public const            byte   NautilusGPIO_ReadPin_Port_N        = (byte)13;
        public const            byte   NautilusGPIO_ReadPin_Port_O        = (byte)14;
        public const            byte   NautilusGPIO_ReadPin_Port_P        = (byte)15;
        /// <summary>
        /// ReadPin's Status codes give the pin's direction, Output 0, Input 1 and Na 2, rather than
        /// success or failure.
        /// </summary>
        public const            byte   NautilusGPIO_ReadPin_Status_Output = (byte)0;
        public const            byte   NautilusGPIO_ReadPin_Status_Input  = (byte)1;
        public const            byte   NautilusGPIO_ReadPin_Status_Na     = (byte)2;
        public const            byte   NautilusGPIO_ReadPin_Value_Cleared = (byte)0;
        public const            byte   NautilusGPIO_ReadPin_Value_Set     = (byte)1;
        public const            byte   NautilusGPIO_ReadPort_Port_A       = (byte)0;
        public const            byte   NautilusGPIO_ReadPort_Port_B       = (byte)1;
        public const            byte   NautilusGPIO_ReadPort_Port_C       = (byte)2;
        public const            byte   NautilusGPIO_ReadPort_Port_D       = (byte)3;
        public const            byte   NautilusGPIO_ReadPort_Port_E       = (byte)4;
        public const            byte   NautilusGPIO_ReadPort_Port_F       = (byte)5;
        public const            byte   NautilusGPIO_ReadPort_Port_G       = (byte)6;
        public const            byte   NautilusGPIO_ReadPort_Port_H       = (byte)7;
        public const            byte   NautilusGPIO_ReadPort_Port_I       = (byte)8;
        public const            byte   NautilusGPIO_ReadPort_Port_J       = (byte)9;
        public const            byte   NautilusGPIO_ReadPort_Port_K       = (byte)10;
        public const            byte   NautilusGPIO_ReadPort_Port_L       = (byte)11;
        public const            byte   NautilusGPIO_ReadPort_Port_M       = (byte)12;
        public const            byte   NautilusGPIO_ReadPort_Port_N       = (byte)13;
        public const            byte   NautilusGPIO_ReadPort_Port_O       = (byte)14;
        public const            byte   NautilusGPIO_ReadPort_Port_P       = (byte)15;
        public const            byte   NautilusGPIO_ReadPort_Status_Output= (byte)0;
        public const            byte   NautilusGPIO_ReadPort_Status_Input = (byte)1;
        public const            byte   NautilusGPIO_ReadPort_Status_Na    = (byte)2;
        public const            byte   NautilusGPIO_ReadPort_Value_Cleared= (byte)0;
        public const            byte   NautilusGPIO_ReadPort_Value_Set    = (byte)1;
        public const            byte   NautilusGPIO_ConfigurePin_Port_A   = (byte)0;
        public const            byte   NautilusGPIO_ConfigurePin_Port_B   = (byte)1;
        public const            byte   NautilusGPIO_ConfigurePin_Port_C   = (byte)2;
        public const            byte   NautilusGPIO_ConfigurePin_Port_D   = (byte)3;
        public const            byte   NautilusGPIO_ConfigurePin_Port_E   = (byte)4;
        public const            byte   NautilusGPIO_ConfigurePin_Port_F   = (byte)5;
        public const            byte   NautilusGPIO_ConfigurePin_Port_G   = (byte)6;
        public const            byte   NautilusGPIO_ConfigurePin_Port_H   = (byte)7;
        public const            byte   NautilusGPIO_ConfigurePin_Port_I   = (byte)8;
        public const            byte   NautilusGPIO_ConfigurePin_Port_J   = (byte)9;
        public const            byte   NautilusGPIO_ConfigurePin_Port_K   = (byte)10;
        public const            byte   NautilusGPIO_ConfigurePin_Port_L   = (byte)11;
        public const            byte   NautilusGPIO_ConfigurePin_Port_M   = (byte)12;
        public const            byte   NautilusGPIO_ConfigurePin_Port_N   = (byte)13;
        public const            byte   NautilusGPIO_ConfigurePin_Port_O   = (byte)14;
        public const            byte   NautilusGPIO_ConfigurePin_Port_P   = (byte)15;
        /// <summary>
        /// The same 0 to 5 Config coding is repeated for ConfigurePin, ReadPinConfig and
        /// ReadPortConfig, so a value read back can be written again unchanged.
        /// </summary>
        public const            byte   NautilusGPIO_ConfigurePin_Config_InputFloating= (byte)0;
        public const            byte   NautilusGPIO_ConfigurePin_Config_InputPullUp= (byte)1;
        public const            byte   NautilusGPIO_ConfigurePin_Config_InputPullDown= (byte)2;
        public const            byte   NautilusGPIO_ConfigurePin_Config_OutputOpenDrainNoPull= (byte)3;
        public const            byte   NautilusGPIO_ConfigurePin_Config_OutputOpenDrainPullUp= (byte)4;
        public const            byte   NautilusGPIO_ConfigurePin_Config_OutputPushPull= (byte)5;
        public const            byte   NautilusGPIO_ConfigurePin_Status_Ok= (byte)0;
        public const            byte   NautilusGPIO_ConfigurePin_Status_NotSupported= (byte)1;
        public const            byte   NautilusGPIO_ConfigurePin_Status_Na= (byte)2;
        public const            byte   NautilusGPIO_ReadPinConfig_Port_A  = (byte)0;
        public const            byte   NautilusGPIO_ReadPinConfig_Port_B  = (byte)1;
        public const            byte   NautilusGPIO_ReadPinConfig_Port_C  = (byte)2;
        public const            byte   NautilusGPIO_ReadPinConfig_Port_D  = (byte)3;
        public const            byte   NautilusGPIO_ReadPinConfig_Port_E  = (byte)4;
        public const            byte   NautilusGPIO_ReadPinConfig_Port_F  = (byte)5;
        public const            byte   NautilusGPIO_ReadPinConfig_Port_G  = (byte)6;
        public const            byte   NautilusGPIO_ReadPinConfig_Port_H  = (byte)7;
        public const            byte   NautilusGPIO_ReadPinConfig_Port_I  = (byte)8;
        public const            byte   NautilusGPIO_ReadPinConfig_Port_J  = (byte)9;
        public const            byte   NautilusGPIO_ReadPinConfig_Port_K  = (byte)10;
        public const            byte   NautilusGPIO_ReadPinConfig_Port_L  = (byte)11;
        public const            byte   NautilusGPIO_ReadPinConfig_Port_M  = (byte)12;
        public const            byte   NautilusGPIO_ReadPinConfig_Port_N  = (byte)13;
        public const            byte   NautilusGPIO_ReadPinConfig_Port_O  = (byte)14;
        public const            byte   NautilusGPIO_ReadPinConfig_Port_P  = (byte)15;
        /// <summary>
        /// ReadPinConfig's status has Na at 1, whereas ConfigurePin's has NotSupported at 1 and Na
        /// at 2, so each command's own constants must be used.
        /// </summary>
        public const            byte   NautilusGPIO_ReadPinConfig_Status_Ok= (byte)0;
        public const            byte   NautilusGPIO_ReadPinConfig_Status_Na= (byte)1;
        public const            byte   NautilusGPIO_ReadPinConfig_Config_InputFloating= (byte)0;
        public const            byte   NautilusGPIO_ReadPinConfig_Config_InputPullUp= (byte)1;
        public const            byte   NautilusGPIO_ReadPinConfig_Config_InputPullDown= (byte)2;
        public const            byte   NautilusGPIO_ReadPinConfig_Config_OutputOpenDrainNoPull= (byte)3;
        public const            byte   NautilusGPIO_ReadPinConfig_Config_OutputOpenDrainPullUp= (byte)4;
        public const            byte   NautilusGPIO_ReadPinConfig_Config_OutputPushPull= (byte)5;
        public const            byte   NautilusGPIO_ReadPortConfig_Port_A = (byte)0;
        public const            byte   NautilusGPIO_ReadPortConfig_Port_B = (byte)1;
        public const            byte   NautilusGPIO_ReadPortConfig_Port_C = (byte)2;
        public const            byte   NautilusGPIO_ReadPortConfig_Port_D = (byte)3;
        public const            byte   NautilusGPIO_ReadPortConfig_Port_E = (byte)4;
        public const            byte   NautilusGPIO_ReadPortConfig_Port_F = (byte)5;
        public const            byte   NautilusGPIO_ReadPortConfig_Port_G = (byte)6;
        public const            byte   NautilusGPIO_ReadPortConfig_Port_H = (byte)7;
        public const            byte   NautilusGPIO_ReadPortConfig_Port_I = (byte)8;
        public const            byte   NautilusGPIO_ReadPortConfig_Port_J = (byte)9;
        public const            byte   NautilusGPIO_ReadPortConfig_Port_K = (byte)10;
        public const            byte   NautilusGPIO_ReadPortConfig_Port_L = (byte)11;
        public const            byte   NautilusGPIO_ReadPortConfig_Port_M = (byte)12;
        public const            byte   NautilusGPIO_ReadPortConfig_Port_N = (byte)13;
        public const            byte   NautilusGPIO_ReadPortConfig_Port_O = (byte)14;
        public const            byte   NautilusGPIO_ReadPortConfig_Port_P = (byte)15;
        public const            byte   NautilusGPIO_ReadPortConfig_Status_Ok= (byte)0;
        public const            byte   NautilusGPIO_ReadPortConfig_Status_Na= (byte)1;
        public const            byte   NautilusGPIO_ReadPortConfig_Config_InputFloating= (byte)0;
        public const            byte   NautilusGPIO_ReadPortConfig_Config_InputPullUp= (byte)1;
        public const            byte   NautilusGPIO_ReadPortConfig_Config_InputPullDown= (byte)2;
        public const            byte   NautilusGPIO_ReadPortConfig_Config_OutputOpenDrainNoPull= (byte)3;
        public const            byte   NautilusGPIO_ReadPortConfig_Config_OutputOpenDrainPullUp= (byte)4;
        public const            byte   NautilusGPIO_ReadPortConfig_Config_OutputPushPull= (byte)5;
        public const            byte   NautilusGPIO_ConfigurePinPeriph_Port_A= (byte)0;
        public const            byte   NautilusGPIO_ConfigurePinPeriph_Port_B= (byte)1;
        public const            byte   NautilusGPIO_ConfigurePinPeriph_Port_C= (byte)2;
        public const            byte   NautilusGPIO_ConfigurePinPeriph_Port_D= (byte)3;
        public const            byte   NautilusGPIO_ConfigurePinPeriph_Port_E= (byte)4;
        public const            byte   NautilusGPIO_ConfigurePinPeriph_Port_F= (byte)5;
        public const            byte   NautilusGPIO_ConfigurePinPeriph_Port_G= (byte)6;
        public const            byte   NautilusGPIO_ConfigurePinPeriph_Port_H= (byte)7;
        public const            byte   NautilusGPIO_ConfigurePinPeriph_Port_I= (byte)8;
        public const            byte   NautilusGPIO_ConfigurePinPeriph_Port_J= (byte)9;
        public const            byte   NautilusGPIO_ConfigurePinPeriph_Port_K= (byte)10;
        public const            byte   NautilusGPIO_ConfigurePinPeriph_Port_L= (byte)11;
        public const            byte   NautilusGPIO_ConfigurePinPeriph_Port_M= (byte)12;
        public const            byte   NautilusGPIO_ConfigurePinPeriph_Port_N= (byte)13;
        public const            byte   NautilusGPIO_ConfigurePinPeriph_Port_O= (byte)14;
        public const            byte   NautilusGPIO_ConfigurePinPeriph_Port_P= (byte)15;
        /// <summary>
        /// Periph Config is Gpio 0 or Peripheral 1 for both the configure and read-back commands.
        /// </summary>
        public const            byte   NautilusGPIO_ConfigurePinPeriph_Config_Gpio= (byte)0;
        public const            byte   NautilusGPIO_ConfigurePinPeriph_Config_Peripheral= (byte)1;
        public const            byte   NautilusGPIO_ConfigurePinPeriph_Status_Ok= (byte)0;
        public const            byte   NautilusGPIO_ConfigurePinPeriph_Status_Na= (byte)1;
        public const            byte   NautilusGPIO_ReadPinPeriph_Port_A  = (byte)0;
        public const            byte   NautilusGPIO_ReadPinPeriph_Port_B  = (byte)1;
        public const            byte   NautilusGPIO_ReadPinPeriph_Port_C  = (byte)2;
        public const            byte   NautilusGPIO_ReadPinPeriph_Port_D  = (byte)3;
        public const            byte   NautilusGPIO_ReadPinPeriph_Port_E  = (byte)4;
        public const            byte   NautilusGPIO_ReadPinPeriph_Port_F  = (byte)5;
        public const            byte   NautilusGPIO_ReadPinPeriph_Port_G  = (byte)6;
        public const            byte   NautilusGPIO_ReadPinPeriph_Port_H  = (byte)7;
        public const            byte   NautilusGPIO_ReadPinPeriph_Port_I  = (byte)8;
        public const            byte   NautilusGPIO_ReadPinPeriph_Port_J  = (byte)9;
        public const            byte   NautilusGPIO_ReadPinPeriph_Port_K  = (byte)10;
        public const            byte   NautilusGPIO_ReadPinPeriph_Port_L  = (byte)11;
        public const            byte   NautilusGPIO_ReadPinPeriph_Port_M  = (byte)12;
        public const            byte   NautilusGPIO_ReadPinPeriph_Port_N  = (byte)13;
        public const            byte   NautilusGPIO_ReadPinPeriph_Port_O  = (byte)14;
        public const            byte   NautilusGPIO_ReadPinPeriph_Port_P  = (byte)15;
        public const            byte   NautilusGPIO_ReadPinPeriph_Status_Ok= (byte)0;
        public const            byte   NautilusGPIO_ReadPinPeriph_Status_Na= (byte)1;
        public const            byte   NautilusGPIO_ReadPinPeriph_Config_Gpio= (byte)0;
        public const            byte   NautilusGPIO_ReadPinPeriph_Config_Peripheral= (byte)1;
        public const            byte   NautilusGPIO_ReadPortPeriph_Port_A = (byte)0;
        public const            byte   NautilusGPIO_ReadPortPeriph_Port_B = (byte)1;
        public const            byte   NautilusGPIO_ReadPortPeriph_Port_C = (byte)2;
        public const            byte   NautilusGPIO_ReadPortPeriph_Port_D = (byte)3;
        public const            byte   NautilusGPIO_ReadPortPeriph_Port_E = (byte)4;
        public const            byte   NautilusGPIO_ReadPortPeriph_Port_F = (byte)5;
        public const            byte   NautilusGPIO_ReadPortPeriph_Port_G = (byte)6;
        public const            byte   NautilusGPIO_ReadPortPeriph_Port_H = (byte)7;
        public const            byte   NautilusGPIO_ReadPortPeriph_Port_I = (byte)8;
        public const            byte   NautilusGPIO_ReadPortPeriph_Port_J = (byte)9;
        public const            byte   NautilusGPIO_ReadPortPeriph_Port_K = (byte)10;
        public const            byte   NautilusGPIO_ReadPortPeriph_Port_L = (byte)11;
        public const            byte   NautilusGPIO_ReadPortPeriph_Port_M = (byte)12;
        public const            byte   NautilusGPIO_ReadPortPeriph_Port_N = (byte)13;
        public const            byte   NautilusGPIO_ReadPortPeriph_Port_O = (byte)14;
        public const            byte   NautilusGPIO_ReadPortPeriph_Port_P = (byte)15;
        public const            byte   NautilusGPIO_ReadPortPeriph_Status_Ok= (byte)0;
        public const            byte   NautilusGPIO_ReadPortPeriph_Status_Na= (byte)1;
        public const            byte   NautilusGPIO_ReadPortPeriph_Config_Gpio= (byte)0;
        public const            byte   NautilusGPIO_ReadPortPeriph_Config_Peripheral= (byte)1;
        public const            byte   SelfTest_WatchdogInfo_State_Disabled= (byte)0;
        public const            byte   SelfTest_WatchdogInfo_State_Enabled= (byte)1;
        public const            byte   SelfTest_SafeModeInfo_State_Normal= (byte)0;
        public const            byte   SelfTest_SafeModeInfo_State_Safemode= (byte)1;
        /// <summary>
        /// DeviceFirmwareVersion uses Unsupported 0 and Supported 1 instead of Failed and Success.
        /// </summary>
        public const            byte   SelfTest_DeviceFirmwareVersion_Status_Unsupported= (byte)0;
        public const            byte   SelfTest_DeviceFirmwareVersion_Status_Supported= (byte)1;
        /// <summary>
        /// DeviceIntegrity has three codes, Pending 0, Ok 1 and Fail 2, so 0 is not a failure here.
        /// </summary>
        public const            byte   SelfTest_DeviceIntegrity_Status_Pending= (byte)0;
        public const            byte   SelfTest_DeviceIntegrity_Status_Ok = (byte)1;
        public const            byte   SelfTest_DeviceIntegrity_Status_Fail= (byte)2;
        public const            byte   SelfTest_RunAwayTest_State_Normal  = (byte)0;
        public const            byte   SelfTest_RunAwayTest_State_Safemode= (byte)1;
        public const            byte   SettingsInterface_Write_Status_Failed= (byte)0;
        public const            byte   SettingsInterface_Write_Status_Success= (byte)1;
        public const            byte   SettingsInterface_WriteArray_Status_Failed= (byte)0;
        public const            byte   SettingsInterface_WriteArray_Status_Success= (byte)1;
        public const            byte   SettingsInterface_WriteByteArray_Status_Failed= (byte)0;
        public const            byte   SettingsInterface_WriteByteArray_Status_Success= (byte)1;
        public const            byte   SettingsInterface_Read_Status_Failed= (byte)0;
        public const            byte   SettingsInterface_Read_Status_Success= (byte)1;
        public const            byte   SettingsInterface_ReadArray_Status_Failed= (byte)0;
        public const            byte   SettingsInterface_ReadArray_Status_Success= (byte)1;
        public const            byte   SettingsInterface_ReadByteArray_Status_Failed= (byte)0;
        public const            byte   SettingsInterface_ReadByteArray_Status_Success= (byte)1;
        public const            byte   SettingsInterface_RestoreFactory_Status_Failed= (byte)0;
        public const            byte   SettingsInterface_RestoreFactory_Status_Success= (byte)1;
        /// <summary>
        /// 255 is the byte value named All for the Collection argument of
        /// SettingsInterfaceValidate.
        /// </summary>
        public const            byte   SettingsInterface_Validate_Collection_All= (byte)255;
        /// <summary>
        /// Validate's Status has three codes: Invalid 0, Valid 1, Inaccessible 2.
        /// </summary>
        public const            byte   SettingsInterface_Validate_Status_Invalid= (byte)0;
        public const            byte   SettingsInterface_Validate_Status_Valid= (byte)1;
        public const            byte   SettingsInterface_Validate_Status_Inaccessible= (byte)2;
        public const            byte   SettingsInterface_Open_Status_Failed= (byte)0;
        public const            byte   SettingsInterface_Open_Status_Success= (byte)1;
        public const            byte   SettingsInterface_Close_Status_Failed= (byte)0;
        public const            byte   SettingsInterface_Close_Status_Success= (byte)1;
        public const            byte   SettingsInterface_ReadCollectionSize_Status_Failed= (byte)0;
        public const            byte   SettingsInterface_ReadCollectionSize_Status_Success= (byte)1;
        public const            byte   SettingsInterface_ReadKeySize_Status_Failed= (byte)0;
        public const            byte   SettingsInterface_ReadKeySize_Status_Success= (byte)1;
    }
}
