namespace Galmeria.Cosmos
{
	using System;
	using Galmeria;

	public partial class EnlilProtocol : NautilusProtocol
	{
		#region Constructor, message blocks, and client objects

		/// <summary>
		/// Object factory constructor. 
		/// </summary>
		public EnlilProtocol(ProtocolEndpoint e) : base(e) { }


		#endregion Constructor, message blocks, and client objects

		#region Send functions

        /// <summary>Get protocol version that was compiled into the interface.</summary>
        /// <returns>Nautilus Protocol Version</returns>
        public byte PROTOCOL_VERSION_NAUTILUS() { return 1; }
        /// <summary>Get protocol version that was compiled into the interface.</summary>
        /// <returns>Protocol Version Major</returns>
        public byte PROTOCOL_VERSION_MAJOR() { return 0; }
        /// <summary>Get protocol version that was compiled into the interface.</summary>
        /// <returns>Protocol Version Minor</returns>
        public byte PROTOCOL_VERSION_MINOR() { return 0; }
        /// <summary>Service: Set the time delay for automatic service mode tool power-off due to inactivity.</summary>
        /// <param name="AutoPowerOff">Timeout in minutes. Value 0...30. 0 means auto power off is disabled.</param>
        /// <returns>True if communication is successful; otherwise false.</returns>
        public virtual bool ServiceSetAutoPowerOff(byte AutoPowerOff)
        {
            // The same opcode array builds the request and is passed to SendAndReceive, which
            // matches the reply against it. Changing one without the other would send one command
            // and wait for another.
            byte[] opcodeArray = Opcodes_ServiceSetAutoPowerOff;
            int readSizeWithoutHeader = 0;

            ByteStream sendStream = new ByteStream(opcodeArray);

            sendStream.Put(AutoPowerOff);
            ByteStream responseStream;
            // A zero expected payload size means only the header is checked, so success here says
            // only that the device answered. The device sends nothing back to read.
            if (!SendAndReceive(sendStream, out responseStream, opcodeArray, readSizeWithoutHeader)) { return false; }

            return true;
        }

        /// <summary>Service: Retrieve the time delay for automatic service mode tool power-off due to inactivity.</summary>
        /// <param name="AutoPowerOff">Timeout in minutes. Value 0...30. 0 means auto power off is disabled.</param>
        /// <returns>True if communication is successful; otherwise false.</returns>
        public virtual bool ServiceGetAutoPowerOff(out byte AutoPowerOff)
        {
            // Out values are set before any early return, so a caller gets a defined zero even
            // when the exchange fails.
            AutoPowerOff = default(byte);

            byte[] opcodeArray = Opcodes_ServiceGetAutoPowerOff;
            // The reply carries one payload byte, the timeout in minutes. If this size changes,
            // GetByte below reads the wrong bytes or throws.
            int readSizeWithoutHeader = 1;

            ByteStream sendStream = new ByteStream(opcodeArray);

            ByteStream responseStream;
            if (!SendAndReceive(sendStream, out responseStream, opcodeArray, readSizeWithoutHeader)) { return false; }

            // A reply shorter than expected makes GetByte throw. The catch turns that into false,
            // as with a link failure, so callers never see an exception from a malformed reply.
            try
            {
                AutoPowerOff = responseStream.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>Service: Indicate if this is firmware upgrade operation.</summary>
        /// <param name="State">upgrade indicator. 0: normal mode. 1: fw upgrade mode.</param>
        /// <returns>True if communication is successful; otherwise false.</returns>
        public virtual bool ServiceIndicateFirmwareUpgrade(byte State)
        {
            byte[] opcodeArray = Opcodes_ServiceIndicateFirmwareUpgrade;
            int readSizeWithoutHeader = 0;

            ByteStream sendStream = new ByteStream(opcodeArray);

            // The value is sent unchecked. The summary documents only 0 for normal mode and 1 for
            // upgrade mode.
            sendStream.Put(State);

            ByteStream responseStream;
            if (!SendAndReceive(sendStream, out responseStream, opcodeArray, readSizeWithoutHeader)) { return false; }

            return true;
        }

        /// <summary>Service: Perform I2C read.</summary>
        /// <param name="I2cAddress">7-bit I2C Address</param>
        /// <param name="Length">Number of aligned bytes to read</param>
        /// <param name="Data">Return Data Array From I2C Read Transaction. Any unused slots are zero-padded.</param>
        /// <param name="Status">Function-specific return code. 0: Success; 1: I2C_TRANSFER_IN_PROGRESS; 2: I2C_TRANSFER_DONE; 3: I2C_NACK_BEFORE_DONE; 4: I2C_BUS_BUSY; 5: I2C_BUS_ERROR; 6: I2C_ARB_LOST; 7: I2C_USAGE_FAULT; 8: I2C_SW_FAULT</param>
        /// <returns>True if communication is successful; otherwise false.</returns>
        public virtual bool ServiceI2cRead(byte I2cAddress, byte Length, out byte[] Data, out byte Status)
        {
            // Data stays null on any failure, so callers must test the return value before using
            // the array.
            Data = null;
            Status = default(byte);

            byte[] opcodeArray = Opcodes_ServiceI2cRead;
            // The expected reply size is 257 bytes after the header. The parse below takes a data
            // block and then one status byte, so the two together must fit inside this size.
            int readSizeWithoutHeader = 257;

            ByteStream sendStream = new ByteStream(opcodeArray);

            sendStream.Put(I2cAddress);
            sendStream.Put(Length);

            ByteStream responseStream;
            if (!SendAndReceive(sendStream, out responseStream, opcodeArray, readSizeWithoutHeader)) { return false; }

            try
            {
                Data = responseStream.GetByte(LengthRecv_FsmActiveStateNames);
                // Status is the device's I2C result code, separate from the return value. A true
                // return with nonzero Status means the link worked but the bus transfer did not.
                Status = responseStream.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>Service: Perform I2C write.</summary>
        /// <param name="I2cAddress">7-bit I2C Address</param>
        /// <param name="Length">Number of aligned bytes to write</param>
        /// <param name="Data">Payload Data From The Host For I2C Write Transaction. Must be zero-padded to have a size that is a multiple of 4.</param>
        /// <param name="Status">Function-specific return code. 0: Success; 1: I2C_TRANSFER_IN_PROGRESS; 2: I2C_TRANSFER_DONE; 3: I2C_NACK_BEFORE_DONE; 4: I2C_BUS_BUSY; 5: I2C_BUS_ERROR; 6: I2C_ARB_LOST; 7: I2C_USAGE_FAULT; 8: I2C_SW_FAULT</param>
        /// <returns>True if communication is successful; otherwise false.</returns>
        public virtual bool ServiceI2cWrite(byte I2cAddress, byte Length, byte[] Data, out byte Status)
        {
            // Status stays 0 when the exchange fails. Because 0 also means success, callers must
            // check the return value first.
            Status = default(byte);

            byte[] opcodeArray = Opcodes_ServiceI2cWrite;
            // Only a one-byte status comes back, so the write is not echoed back for checking.
            int readSizeWithoutHeader = 1;

            ByteStream sendStream = new ByteStream(opcodeArray);

            sendStream.Put(I2cAddress);
            // Length is sent as a separate field from the data block, so the device sees the
            // stated length whatever size the data field has. Keep it consistent with Data.
            sendStream.Put(Length);
            // The data field has a fixed width, taken from the length constant, not from
            // Data.Length, so the frame size stays the same for every call.
            sendStream.Put(Data, LengthRecv_FsmActiveStateNames);

            ByteStream responseStream;
            if (!SendAndReceive(sendStream, out responseStream, opcodeArray, readSizeWithoutHeader)) { return false; }

            try
            {
                Status = responseStream.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>Service: Set Modes For The EMA Audio Manager Output DAC</summary>
        /// <param name="Mode">For normal operation: 0x04. For test mode: 0x00. Test mode is intented for testing by directly feeding samples to the converter bypassing any DSP algorithms.</param>
        /// <param name="Status">Function-specific return code. 0: Success.</param>
        /// <returns>True if communication is successful; otherwise false.</returns>
        public virtual bool ServiceConfigureDac(byte Mode, out byte Status)
        {
            Status = default(byte);

            byte[] opcodeArray = Opcodes_ServiceConfigureDac;
            int readSizeWithoutHeader = 1;

            ByteStream sendStream = new ByteStream(opcodeArray);

            // Mode is sent unchecked. The summary documents 0x04 for normal and 0x00 for test
            // mode, which bypasses the DSP.
            sendStream.Put(Mode);

            ByteStream responseStream;
            if (!SendAndReceive(sendStream, out responseStream, opcodeArray, readSizeWithoutHeader)) { return false;}

            try
            {
                Status = responseStream.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>Read chip id information.</summary>
        /// <param name="Status">Function-specific return code.</param>
        /// <param name="SpiRevision">revision of the spi protocol</param>
        /// <param name="SpiCompatibility">indicates compatibility requirements for the spi protocol.</param>
        /// <param name="ChipFamily">chip family</param>
        /// <param name="ChipRevision">chip revision number, as given by ENUM_CHIP_REV_E.</param>
        /// <param name="NvramFileNo">reports the file number used to program the target nvm. default 0x00</param>
        /// <param name="IfFwVersion">if firmware version</param>
        /// <param name="IfFwState">the current interface firmware state. The Nautilus firmware uses time slices to manage throughput and latency. This state value increments at the boundary of every time slice.</param>
        /// <param name="AccessCount">count of read/write accesses to the interface. Indicates how active the interface is.</param>
        /// <param name="FwVersion">protocol fw version. Check this as an additional protocol compatibility measure.</param>
        /// <param name="FwState0">fw state0</param>
        /// <param name="FwState1">fw state1</param>
        /// <returns>True if communication is successful; otherwise false.</returns>
        public virtual bool AuroraReadChipId(out byte Status, out byte SpiRevision, out byte SpiCompatibility, out byte ChipFamily, out byte ChipRevision, out byte NvramFileNo, out byte IfFwVersion, out byte IfFwState, out byte AccessCount, out byte FwVersion, out byte FwState0, out byte FwState1)
        {
            // All twelve outputs are zeroed before the call, so a failed or short reply never
            // leaves them unassigned.
            Status = default(byte);
            SpiRevision = default(byte);
            SpiCompatibility = default(byte);
            ChipFamily = default(byte);
            ChipRevision = default(byte);
            NvramFileNo = default(byte);
            IfFwVersion = default(byte);
            IfFwState = default(byte);
            AccessCount = default(byte);
            FwVersion = default(byte);
            FwState0 = default(byte);
            FwState1 = default(byte);

            byte[] opcodeArray = Opcodes_AuroraReadChipId;
            // There are 12 payload bytes, one for each GetByte below, in this order. Adding,
            // removing or reordering a field means changing this size to match.
            int readSizeWithoutHeader = 12;

            ByteStream sendStream = new ByteStream(opcodeArray);

            ByteStream responseStream;
            if (!SendAndReceive(sendStream, out responseStream, opcodeArray, readSizeWithoutHeader)) { return false; }

            try
            {
                Status = responseStream.GetByte();
                SpiRevision = responseStream.GetByte();
                SpiCompatibility = responseStream.GetByte();
                ChipFamily = responseStream.GetByte();
                ChipRevision = responseStream.GetByte();
                NvramFileNo = responseStream.GetByte();
                IfFwVersion = responseStream.GetByte();
                IfFwState = responseStream.GetByte();
                AccessCount = responseStream.GetByte();
                FwVersion = responseStream.GetByte();
                FwState0 = responseStream.GetByte();
                FwState1 = responseStream.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>Read float state and interrupt state registers.</summary>
        /// <param name="StatusRegister0">StatusRegister0</param>
        /// <param name="StatusRegister1">StatusRegister1</param>
        /// <param name="Status">Function-specific return code.</param>
        /// <returns>True if communication is successful; otherwise false.</returns>
        public virtual bool AuroraReadStatus(out uint StatusRegister0, out uint StatusRegister1, out byte Status)
        {
            StatusRegister0 = default(uint);
            StatusRegister1 = default(uint);
            Status = default(byte);

            byte[] opcodeArray = Opcodes_AuroraReadStatus;
            // 9 = 4 + 4 + 1: two 32-bit status registers and a one-byte status code.
            int readSizeWithoutHeader = 9;

            ByteStream sendStream = new ByteStream(opcodeArray);

            ByteStream responseStream;
            if (!SendAndReceive(sendStream, out responseStream, opcodeArray, readSizeWithoutHeader)) { return false; }

            try
            {
                // The byte order of these 32-bit values is whatever ByteStream.GetUInt uses, and
                // it must match the device.
                StatusRegister0 = responseStream.GetUInt();
                StatusRegister1 = responseStream.GetUInt();
                // The status code comes after both registers, not before them.
                Status = responseStream.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>Clear interrupt mask.</summary>
        /// <param name="Mask">bits to clear in the interrupt status register. If bit 0 is set, the events event on the EMA fsm clear interrupt will be processed.</param>
        /// <param name="Status">Function-specific return code. 0: AURORA_SUCCESS</param>
        /// <returns>True if communication is successful; otherwise false.</returns>
        public virtual bool AuroraWriteClearInterrupt(uint Mask, out byte Status)
        {
            Status = default(byte);

            byte[] opcodeArray = Opcodes_AuroraWriteClearInterrupt;
            int readSizeWithoutHeader = 1;

            ByteStream sendStream = new ByteStream(opcodeArray);

            // Mask is written as a full 32-bit field, so all four bytes go out even when only bit
            // 0 is used.
            sendStream.Put(Mask);

            ByteStream responseStream;
            if (!SendAndReceive(sendStream, out responseStream, opcodeArray, readSizeWithoutHeader)) { return false; }

            try
            {
                Status = responseStream.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>Signal HOST2EFR FIFO has been written.</summary>
        /// <param name="Fifo">fifo to post more data to. 0 post to efr message fifo, 1 post to efr endpoint fifo.</param>
        /// <param name="Size">indicates the amount of new data posted. This value is added to the existing fifo count.</param>
        /// <param name="Status">Function-specific return code. 0: Success; 1: HOST2EFR Message FIFO Full; 2: HOST2EFR Endpoint FIFO Overflow.</param>
        /// <returns>True if communication is successful; otherwise false.</returns>
        public virtual bool AuroraWriteCmdDataWritten(byte Fifo, byte Size, out byte Status)
        {
            Status = default(byte);

            byte[] opcodeArray = Opcodes_AuroraWriteCmdDataWritten;
            int readSizeWithoutHeader = 1;

            ByteStream sendStream = new ByteStream(opcodeArray);

            // Fifo goes before Size. The summary names 0 as the message FIFO and 1 as the endpoint
            // FIFO, and other values are passed through unchecked.
            sendStream.Put(Fifo);
            // Size is added to the device's existing FIFO count rather than replacing it. Sending
            // the same call twice therefore counts the data twice.
            sendStream.Put(Size);

            ByteStream responseStream;
            if (!SendAndReceive(sendStream, out responseStream, opcodeArray, readSizeWithoutHeader)) { return false; }

            try
            {
                Status = responseStream.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>Request space to be allocated in HOST2EFR FIFO.</summary>
        /// <param name="Fifo">fifo to post more data to. 0 post to efr message fifo, 1 post to efr endpoint fifo.</param>
        /// <param name="Status">Function-specific return code. 0: Success, allocted size; >0: Pending, estimated number of 4 clock cycles until enough free space in FIFO or failure if max size is reached.</param>
        /// <returns>True if communication is successful; otherwise false.</returns>
        public virtual bool AuroraWriteReqFreeSize(byte Fifo, out byte Status)
        {
            Status = default(byte);

            byte[] opcodeArray = Opcodes_AuroraWriteReqFreeSize;
            int readSizeWithoutHeader = 1;

            ByteStream sendStream = new ByteStream(opcodeArray);

            sendStream.Put(Fifo);

            ByteStream responseStream;
            // A nonzero Status here is a pending estimate, not only an error, so callers may need
            // to poll again.
            if (!SendAndReceive(sendStream, out responseStream, opcodeArray, readSizeWithoutHeader)) { return false; }

            try
            {
                Status = responseStream.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>Request transmission of larger messages.</summary>
        /// <param name="Fifo">fifo to query. 0 efr message fifo, 1 efr endpoint fifo.</param>
        /// <param name="Status">Function-specific return code. 0: Success, max size; >0: Failure, max size.</param>
        /// <returns>True if communication is successful; otherwise false.</returns>
        public virtual bool AuroraWriteReqMaxSize(byte Fifo, out byte Status)
        {
            Status = default(byte);

            byte[] opcodeArray = Opcodes_AuroraWriteReqMaxSize;
            int readSizeWithoutHeader = 1;

            ByteStream sendStream = new ByteStream(opcodeArray);

            sendStream.Put(Fifo);

            ByteStream responseStream;
            if (!SendAndReceive(sendStream, out responseStream, opcodeArray, readSizeWithoutHeader)) { return false; }

            try
            {
                Status = responseStream.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>Write to the HOST2EFR Fifo.</summary>
        /// <param name="Fifo">fifo to post more data to. 0 efr message fifo, 1 efr endpoint fifo.</param>
        /// <param name="Size">indicates the size of the message payload to post. 0 to empty the payload buffer.</param>
        /// <param name="Data">payload to be posted in the target fifo.</param>
        /// <param name="Status">Function-specific return code. 0: Efr returns success; 1: Efr returns efr message fifo full; 3: Efr returns efr endpoint fifo overflow; 9: Efr returns overflow.</param>
        /// <returns>True if communication is successful; otherwise false.</returns>
        public virtual bool AuroraWriteFifo(byte Fifo, byte Size, byte[] Data, out byte Status)
        {
            Status = default(byte);

            byte[] opcodeArray = Opcodes_AuroraWriteFifo;
            int readSizeWithoutHeader = 1;

            ByteStream sendStream = new ByteStream(opcodeArray);

            sendStream.Put(Fifo);
            sendStream.Put(Size);
            // The data field is always 128 bytes wide whatever Size says. Size tells the device
            // how much of it is payload, and 0 empties the payload buffer.
            sendStream.Put(Data, 128);

            ByteStream responseStream;
            if (!SendAndReceive(sendStream, out responseStream, opcodeArray, readSizeWithoutHeader)) { return false; }

            try
            {
                Status = responseStream.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>Read the EFR2HOST FIFOs.</summary>
        /// <param name="Fifo">fifo to get data from. 0 efr message fifo, 1 efr endpoint fifo.</param>
        /// <param name="Size">Requested indicates the size to get from the fifo. Returned indicates the total amount of data available to the host, also if not present in the payload buffer.</param>
        /// <param name="Data">payload from the target fifo.</param>
        /// <param name="Status">Function-specific return code. 0: Success, all fifo data present; 4: At least 1 byte is present, but at least 1 more byte is pending in the fifo; 3: efr32 not ready; 9: pending, all requested data not yet available.</param>
        /// <returns>True if communication is successful; otherwise false.</returns>
        public virtual bool AuroraReadFifo(byte Fifo, byte Size, out byte[] Data, out byte Status)
        {
            Data = null;
            Status = default(byte);

            byte[] opcodeArray = Opcodes_AuroraReadFifo;
            // The reply size comes from a length constant. It must cover the 128-byte data block
            // plus the one status byte read below, that is 129 bytes or more.
            int readSizeWithoutHeader = LengthRecv_AuroraReadFifo;

            ByteStream sendStream = new ByteStream(opcodeArray);

            sendStream.Put(Fifo);
            // Size is a request. The value the device reports back is not read into any output
            // here.
            sendStream.Put(Size);

            ByteStream responseStream;
            if (!SendAndReceive(sendStream, out responseStream, opcodeArray, readSizeWithoutHeader)) { return false; }

            try
            {
                // Data is always 128 bytes long whatever Size asked for. Use Status to tell how
                // much is valid: 0 means complete, 4 or 9 mean more is pending.
                Data = responseStream.GetByte(128);
                Status = responseStream.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>Start message fifo interface.</summary>
        /// <param name="Status">Function-specific return code.</param>
        /// <returns>True if communication is successful; otherwise false.</returns>
        public virtual bool AuroraStart(out byte Status)
        {
            Status = default(byte);

            byte[] opcodeArray = Opcodes_AuroraStart;
            int readSizeWithoutHeader = 1;

            ByteStream sendStream = new ByteStream(opcodeArray);

            ByteStream responseStream;
            if (!SendAndReceive(sendStream, out responseStream, opcodeArray, readSizeWithoutHeader)) { return false; }

            try
            {
                Status = responseStream.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>Stop message fifo interface.</summary>
        /// <param name="Status">Function-specific return code.</param>
        /// <returns>True if communication is successful; otherwise false.</returns>
        public virtual bool AuroraStop(out byte Status)
        {
            Status = default(byte);

            byte[] opcodeArray = Opcodes_AuroraStop;
            int readSizeWithoutHeader = 1;

            ByteStream sendStream = new ByteStream(opcodeArray);

            ByteStream responseStream;
            if (!SendAndReceive(sendStream, out responseStream, opcodeArray, readSizeWithoutHeader)) { return false; }

            try
            {
                Status = responseStream.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>Send message to message fifo.</summary>
        /// <param name="Size">size of data</param>
        /// <param name="Data">data</param>
        /// <param name="Status">Function-specific return code.</param>
        /// <returns>True if communication is successful; otherwise false.</returns>
        public virtual bool AuroraWriteMessage(byte Size, byte[] Data, out byte Status)
        {
            Status = default(byte);

            byte[] opcodeArray = Opcodes_AuroraWriteMessage;
            int readSizeWithoutHeader = 1;

            ByteStream sendStream = new ByteStream(opcodeArray);

            sendStream.Put(Size);
            // The message field is 128 bytes wide, the same as AuroraWriteFifo, with Size giving
            // the used length.
            sendStream.Put(Data, 128);

            ByteStream responseStream;
            if (!SendAndReceive(sendStream, out responseStream, opcodeArray, readSizeWithoutHeader)) { return false; }

            try
            {
                Status = responseStream.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>Send message to endpoint fifo.</summary>
        /// <param name="Endpoint">endpoint mask of the target. bit set is the target, multiple bits set are multiple targets. Only one direction.</param>
        /// <param name="Size">size of the payload.</param>
        /// <param name="Payload">data.</param>
        /// <param name="Status">Function-specific return code. 0: Success; 1: EFR endpoint not ready; 2: EFR endpoint bad command; 3: EFR endpoint fifo overflow; 4: EFR endpoint push pending; 5: EFR endpoint push rx; 6: EFR endpoint push rejected; 7: EFR endpoint failure.</param>
        /// <param name="Error">Function-specific return code. 0: Success; 1: EFR endpoint not ready; 2: EFR endpoint bad command; 3: EFR endpoint fifo overflow; 4: EFR endpoint push pending; 5: EFR endpoint push rx; 6: EFR endpoint push rejected; 7: EFR endpoint failure.</param>
        /// <returns>True if communication is successful; otherwise false.</returns>
        public virtual bool AuroraWriteEndpoint(byte Endpoint, byte Size, byte[] Payload, out byte Status, out byte Error)
        {
            Status = default(byte);
            Error = default(byte);

            byte[] opcodeArray = Opcodes_AuroraWriteEndpoint;
            // Two payload bytes come back: Status and then Error, in that order.
            int readSizeWithoutHeader = 2;

            ByteStream sendStream = new ByteStream(opcodeArray);

            // Endpoint is a bitmask. Setting several bits targets several endpoints in one call.
            sendStream.Put(Endpoint);
            sendStream.Put(Size);
            // The endpoint payload field is 123 bytes, 5 fewer than the 128-byte FIFO field, and
            // Size must not go beyond it.
            sendStream.Put(Payload, 123);

            ByteStream responseStream;
            if (!SendAndReceive(sendStream, out responseStream, opcodeArray, readSizeWithoutHeader)) { return false; }

            try
            {
                Status = responseStream.GetByte();
                Error = responseStream.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>Read message from endpoint fifo.</summary>
        /// <param name="Endpoint">endpoint.</param>
        /// <param name="Size">size of payload.</param>
        /// <param name="Payload">data.</param>
        /// <param name="Status">Function-specific return code.</param>
        /// <param name="NextStatus">Function-specific return code. 0: Success; 1: EFR endpoint not ready; 2: EFR endpoint bad command; 3: EFR endpoint fifo overflow; 4: EFR endpoint push pending; 5: EFR endpoint push rx; 6: EFR endpoint push rejected; 7: EFR endpoint failure.</param>
        /// <returns>True if communication is successful; otherwise false.</returns>
        public virtual bool AuroraReadEndpoint(out byte Endpoint, out byte Size, out byte[] Payload, out byte Status, out byte NextStatus)
        {
            Endpoint = default(byte);
            Size = default(byte);
            Payload = null;
            Status = default(byte);
            NextStatus = default(byte);

            byte[] opcodeArray = Opcodes_AuroraReadEndpoint;
            // The reply size comes from a length constant. It must cover 1 + 1 + 123 + 1 + 1 = 127
            // payload bytes for the reads below.
            int readSizeWithoutHeader = LengthRecv_AuroraReadEndpoint;

            ByteStream sendStream = new ByteStream(opcodeArray);

            ByteStream responseStream;
            if (!SendAndReceive(sendStream, out responseStream, opcodeArray, readSizeWithoutHeader)) { return false; }

            try
            {
                // The reply order is endpoint, size, a 123-byte payload, status, then next status.
                // Only the first Size bytes of Payload are meaningful.
                Endpoint = responseStream.GetByte();
                Size = responseStream.GetByte();
                Payload = responseStream.GetByte(123);
                Status = responseStream.GetByte();
                NextStatus = responseStream.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>Start the aurora interface only must be called when the interface did not start downloading autonomously or has been stopped before.</summary>
        /// <returns>True if communication is successful; otherwise false.</returns>
        public virtual bool AuroraReset()
        {
            byte[] opcodeArray = Opcodes_AuroraReset;
            int readSizeWithoutHeader = 0;

            ByteStream sendStream = new ByteStream(opcodeArray);

            ByteStream responseStream;
            // There is no reply payload. Per the summary, this should be sent only when the
            // interface did not start by itself or was stopped.
            if (!SendAndReceive(sendStream, out responseStream, opcodeArray, readSizeWithoutHeader)) { return false; }

            return true;
        }

        /// <summary>Enable/Disable spi reset when ams efr32 receives the irq4 reset command. only must be called when the interface did not start downloading autonomously or has been stopped before.</summary>
        /// <param name="SpiResetEnable">Fifo: 0: Enable reset spi; 1: Disable reset spi.</param>
        /// <param name="Status">Function-specific return code. 0: Success.</param>
        /// <returns>True if communication is successful; otherwise false.</returns>
        public virtual bool AuroraSetSpiResetEnable(byte SpiResetEnable, out byte Status)
        {
            Status = default(byte);

            byte[] opcodeArray = Opcodes_AuroraSetSpiResetEnable;
            int readSizeWithoutHeader = 1;

            ByteStream sendStream = new ByteStream(opcodeArray);

            // The value sense is inverted: 0 enables the SPI reset and 1 disables it.
            sendStream.Put(SpiResetEnable);

            ByteStream responseStream;
            if (!SendAndReceive(sendStream, out responseStream, opcodeArray, readSizeWithoutHeader)) { return false; }

            try
            {
                Status = responseStream.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>Reset the interface.</summary>
        /// <param name="Status">Function-specific return code. 0: Success.</param>
        /// <returns>True if communication is successful; otherwise false.</returns>
        public virtual bool AuroraSpiReset(out byte Status)
        {
            Status = default(byte);

            byte[] opcodeArray = Opcodes_AuroraSpiReset;
            int readSizeWithoutHeader = 1;

            ByteStream sendStream = new ByteStream(opcodeArray);

            ByteStream responseStream;
            if (!SendAndReceive(sendStream, out responseStream, opcodeArray, readSizeWithoutHeader)) { return false; }

            try
            {
                Status = responseStream.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>Set spi bit rate.</summary>
        /// <param name="SpiBitRate">Spi Bit Rate</param>
        /// <param name="Status">Function-specific return code. 0: Success; 1: Parameter fail.</param>
        /// <returns>True if communication is successful; otherwise false.</returns>
        public virtual bool AuroraSetSpiBitRate(uint SpiBitRate, out byte Status)
        {
            Status = default(byte);

            byte[] opcodeArray = Opcodes_AuroraSetSpiBitRate;
            int readSizeWithoutHeader = 1;

            ByteStream sendStream = new ByteStream(opcodeArray);

            // The bit rate is sent as a 32-bit value. Status 1 reports a rejected parameter, while
            // the return value still reports link success.
            sendStream.Put(SpiBitRate);

            ByteStream responseStream;
            if (!SendAndReceive(sendStream, out responseStream, opcodeArray, readSizeWithoutHeader)) { return false; }

            try
            {
                Status = responseStream.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>Stop the aurora interface.</summary>
        /// <returns>True if communication is successful; otherwise false.</returns>
        public virtual bool AuroraHalt()
        {
            byte[] opcodeArray = Opcodes_AuroraHalt;
            int readSizeWithoutHeader = 0;

            ByteStream sendStream = new ByteStream(opcodeArray);

            ByteStream responseStream;
            if (!SendAndReceive(sendStream, out responseStream, opcodeArray, readSizeWithoutHeader)) { return false; }

            return true;
        }

        /// <summary>EFR32: Indicate if firmware is running or not.</summary>
        /// <param name="Status">Command status. 0 running, 1 halted/booting.</param>
        /// <returns>True if communication is successful; otherwise false.</returns>
        public virtual bool AuroraSystemGetStatus(out byte Status)
        {
            Status = default(byte);

            byte[] opcodeArray = Opcodes_AuroraSystemGetStatus;
            int readSizeWithoutHeader = 1;

            ByteStream sendStream = new ByteStream(opcodeArray);

            ByteStream responseStream;
            if (!SendAndReceive(sendStream, out responseStream, opcodeArray, readSizeWithoutHeader)) { return false; }

            try
            {
                // Status 0 means running and 1 means halted or booting. Commands sent to the chip
                // while it is booting may not be acted on.
                Status = responseStream.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>EFR32: Request version information for the given block.</summary>
        /// <param name="Version">which version information to send</param>
        /// <param name="handle">async handle for synchronised requests</param>
        /// <returns>True if communication is successful; otherwise false.</returns>
        public virtual bool AuroraSystemInfoVersion(byte Version, out object handle)
        {
            // This is a fire-and-forget request. The reply arrives asynchronously and is matched
            // through the returned handle, so no reply is parsed here.
            ByteStream sendStream = new ByteStream(Opcodes_AuroraSystemInfoVersion);

            sendStream.Put(Version);

            // handle is assigned by Send even on the false path, because it is an out parameter.
            // Callers should use it only after a true return.
            if (!Send(sendStream, out handle)) { return false; }

            return true;
        }

        /// <summary>EFR32: Test Status.</summary>
        /// <param name="ResponseSize">Requested Response Size</param>
        /// <param name="DataSize">Size Of Request Data Array. Must fit in 119.</param>
        /// <param name="Data">Request Data That Will Be Returned In Response.</param>
        /// <param name="handle">async handle for synchronised requests</param>
        /// <returns>True if communication is successful; otherwise false.</returns>
        public virtual bool AuroraSystemTestEcho(byte ResponseSize, byte DataSize, byte[] Data, out object handle)
        {
            ByteStream sendStream = new ByteStream(Opcodes_AuroraSystemTestEcho);

            // ResponseSize and DataSize are independent fields. The echo reply size is set by
            // ResponseSize, not by the size of Data.
            sendStream.Put(ResponseSize);
            sendStream.Put(DataSize);
            // The echo data field is 119 bytes wide. DataSize must fit within 119.
            sendStream.Put(Data, 119);

            if (!Send(sendStream, out handle)) { return false; }

            return true;
        }

        /// <summary>Sets the mic volume.</summary>
        /// <param name="Volume">new absolute volume</param>
        /// <param name="Status">Function-specific return code.</param>
        /// <returns>True if communication is successful; otherwise false.</returns>
        public virtual bool AuroraConnectionMicVolChange(byte Volume, out byte Status)
        {
            Status = default(byte);

            byte[] opcodeArray = Opcodes_AuroraConnectionMicVolChange;
            int readSizeWithoutHeader = 1;

            ByteStream sendStream = new ByteStream(opcodeArray);

            sendStream.Put(Volume);

            ByteStream responseStream;
            if (!SendAndReceive(sendStream, out responseStream, opcodeArray, readSizeWithoutHeader)) { return false; }

            try
            {
                Status = responseStream.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>Sets the mic volume.</summary>
        /// <param name="Volume">new relative volume</param>
        /// <param name="Status">Function-specific return code.</param>
        /// <returns>True if communication is successful; otherwise false.</returns>
        public virtual bool AuroraConnectionMicVolChangeRel(short Volume, out byte Status)
        {
            Status = default(byte);

            byte[] opcodeArray = Opcodes_AuroraConnectionMicVolChangeRel;
            int readSizeWithoutHeader = 1;

            ByteStream sendStream = new ByteStream(opcodeArray);

            // The relative volume is signed, so negative values lower the volume. It is sent as a
            // 16-bit field, unlike the absolute setter, which sends one byte.
            sendStream.Put(Volume);

            ByteStream responseStream;
            if (!SendAndReceive(sendStream, out responseStream, opcodeArray, readSizeWithoutHeader)) { return false; }

            try
            {
                Status = responseStream.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>Starts the connection as a master regardless of bonding information.</summary>
        /// <param name="Status">Function-specific return code.</param>
        /// <returns>True if communication is successful; otherwise false.</returns>
        public virtual bool AuroraConnectionMasterStart(out byte Status)
        {
            Status = default(byte);

            byte[] opcodeArray = Opcodes_AuroraConnectionMasterStart;
            int readSizeWithoutHeader = 1;

            ByteStream sendStream = new ByteStream(opcodeArray);

            ByteStream responseStream;
            if (!SendAndReceive(sendStream, out responseStream, opcodeArray, readSizeWithoutHeader)) { return false; }

            try
            {
                Status = responseStream.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>EMA: Reset state to standby.</summary>
        /// <param name="handle">async handle for synchronised requests</param>
        /// <returns>True if communication is successful; otherwise false.</returns>
        public virtual bool AudioManagerReset(out object handle)
        {
            ByteStream sendStream = new ByteStream(Opcodes_AudioManagerReset);

            if (!Send(sendStream, out handle)) { return false; }

            return true;
        }

        /// <summary>EMA: Start gaia audio manager run engine loop.</summary>
        /// <param name="Config">Run control config (see ENUM_AUDIO_MANAGER_START_CONFIGURATION_E)</param>
        /// <param name="handle">async handle for synchronised requests</param>
        /// <returns>True if communication is successful; otherwise false.</returns>
        public virtual bool AudioManagerStart(byte Config, out object handle)
        {
            ByteStream sendStream = new ByteStream(Opcodes_AudioManagerStart);

            // Config is passed through unchecked against the start-configuration enum.
            sendStream.Put(Config);

            if (!Send(sendStream, out handle)) { return false; }

            return true;
        }

        /// <summary>EMA: Stop gaia audio manager run engine.</summary>
        /// <param name="handle">async handle for synchronised requests</param>
        /// <returns>True if communication is successful; otherwise false.</returns>
        public virtual bool AudioManagerStop(out object handle)
        {
            ByteStream sendStream = new ByteStream(Opcodes_AudioManagerStop);

            if (!Send(sendStream, out handle)) { return false; }

            return true;
        }

        /// <summary>EMA: Transition to EMA state mute.</summary>
        /// <param name="Status">Function-specific return code.</param>
        /// <returns>True if communication is successful; otherwise false.</returns>
        public virtual bool AudioManagerMute(out byte Status)
        {
            Status = default(byte);

            byte[] opcodeArray = Opcodes_AudioManagerMute;
            int readSizeWithoutHeader = 1;

            ByteStream sendStream = new ByteStream(opcodeArray);

            ByteStream responseStream;
            if (!SendAndReceive(sendStream, out responseStream, opcodeArray, readSizeWithoutHeader)) { return false; }

            try
            {
                Status = responseStream.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>EMA: Transition to EMA state play.</summary>
        /// <param name="Status">Function-specific return code.</param>
        /// <returns>True if communication is successful; otherwise false.</returns>
        public virtual bool AudioManagerPlay(out byte Status)
        {
            Status = default(byte);

            byte[] opcodeArray = Opcodes_AudioManagerPlay;
            int readSizeWithoutHeader = 1;

            ByteStream sendStream = new ByteStream(opcodeArray);

            ByteStream responseStream;
            if (!SendAndReceive(sendStream, out responseStream, opcodeArray, readSizeWithoutHeader)) { return false; }

            try
            {
                Status = responseStream.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>EMA: Suspend. External process provides samples to OBLE, usually not used</summary>
        /// <param name="Status">Function-specific return code.</param>
        /// <returns>True if communication is successful; otherwise false.</returns>
        public virtual bool AudioManagerReady(out byte Status)
        {
            Status = default(byte);

            byte[] opcodeArray = Opcodes_AudioManagerReady;
            int readSizeWithoutHeader = 1;

            ByteStream sendStream = new ByteStream(opcodeArray);

            ByteStream responseStream;
            if (!SendAndReceive(sendStream, out responseStream, opcodeArray, readSizeWithoutHeader)) { return false; }

            try
            {
                Status = responseStream.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>EMA: Configure the EMA OBLE, I2SOutMaster, General</summary>
        /// <param name="Name">Zero Terminated Name With Up To Maximum 15 Characters</param>
        /// <param name="I2SConfig">I2SOut Config: zero padding position bitmask. 0: No bit-wise padding with 0s uses best fit (default); 1: bit-wise one 0 position for each word is added to I2SOutWidth (I2SOutWidth is rounded up to multiple of 8); 2: bit-wise two 0 positions for each stereo frame is added to I2SOutWidth (I2SOutWidth is rounded up to multiple of 8). When pos bit 0 is 1, position of added 0 bits is controlled by the msb of I2SOutWidth: 0: after sample's lsb; 1: before sample's msb.</param>
        /// <param name="OBLEOut">To bit-wise enables each OBLE port, ORed if multiple (OBLE Out are 	* ENM_EMA_SOUTS_MASK_E), a disabled port gets no Data (Out is a 	* multiple of 8) !!! this register must be set after ema state 	* configure. this command does accept any value in ready mode 	* but the operation is effectively deferred until ready operation</param>
        /// <param name="DDCOut">Zero Padded Number Of Bytes In A DDC Message (integer multiple of 8). Includes All Header Bytes. DDC Output Is continues running, regardless of ema state</param>
        /// <param name="OBLEContent">GAIA_AUDIO_CONTENT_TYPE_TELECOIL, GAIA_AUDIO_CONTENT_TYPE_MICROPHONE, GAIA_AUDIO_CONTENT_TYPE_RECEIVER, GAIA_AUDIO_CONTENT_TYPE_SAMPLE_NC_NB, GAIA_AUDIO_CONTENT_TYPE_SAMPLE_NC_WB, GAIA_AUDIO_CONTENT_TYPE_NONE</param>
        /// <param name="OBLECodec">GAIA_CODEC_INVALID, GAIA_CODEC_TYPE_PCM_16_SE, GAIA_CODEC_TYPE_PCM_16_LE, GAIA_CODEC_TYPE_PCM_24_SE, GAIA_CODEC_TYPE_G711_ALAW</param>
        /// <param name="OBLERate">Sample rate: 0: 		* OBLE_RATE_UNDEFINED, 1: OBLE_RATE_8KHz, 2: OBLE_RATE_16KHz, 3: 		* OBLE_RATE_32KHz</param>
        /// <param name="OBLEChannels">With in the frame for OBLE 0: Invalid, 1: 	* mono (one channel),13: dual channel left, right within the 	* Frame</param>
        /// <param name="MixerGains">multiplier 1 - 0 -&gt; -57dB, 1 -&gt; +6dB &quot;format Q5.17 unsigned int -&gt; Q9.23 sign-extended&quot;</param>
        /// <param name="SRateConvMode">sample rate converter mode</param>
        /// <param name="handle">async handle for synchronised requests</param>
        /// <returns>True if communication is successful; otherwise false.</returns>
        public virtual bool AudioManagerConfigure(char[] Name, byte I2SConfig, byte OBLEOut, byte DDCOut, byte OBLEContent, byte OBLECodec, byte OBLERate, byte OBLEChannels, uint[] MixerGains, byte SRateConvMode, out object handle)
        {
            ByteStream sendStream = new ByteStream(Opcodes_AudioManagerConfigure);

            // Name takes 16 characters: up to 15 plus the zero terminator. Longer names do not fit
            // the field.
            sendStream.Put(Name, 16);
            sendStream.Put(I2SConfig);
            // Per the summary, OBLEOut must be set after the EMA state is configured. In ready
            // mode the value is accepted but takes effect later.
            sendStream.Put(OBLEOut);
            sendStream.Put(DDCOut);
            sendStream.Put(OBLEContent);
            sendStream.Put(OBLECodec);
            sendStream.Put(OBLERate);
            sendStream.Put(OBLEChannels);
            // Exactly 15 gain slots of 32 bits each are sent, 60 bytes in all. Each gain is a
            // Q5.17 value, where 0 maps to -57 dB and 1.0 maps to +6 dB.
            sendStream.Put(MixerGains, 15);
            // SRateConvMode is the last field. Fields must keep this order to match the device's
            // configure layout.
            sendStream.Put(SRateConvMode);

            if (!Send(sendStream, out handle)) { return false; }

            return true;
        }

        /// <summary>EMA: Open configured input, output endpoint with given element ID only valid in configure state overlapping OBLE inputs for sink and overlapping OBLE outputs for source are merged</summary>
        /// <param name="handle">async handle for synchronised requests</param>
        /// <returns>True if communication is successful; otherwise false.</returns>
        public virtual bool AudioManagerOpen(out object handle)
        {
            // Per the summary, this is valid only in the configure state, so call
            // AudioManagerConfigure first.
            ByteStream sendStream = new ByteStream(Opcodes_AudioManagerOpen);

            if (!Send(sendStream, out handle)) { return false; }

            return true;
        }

        /// <summary>EMA: Close configured input, output endpoint with given element ID</summary>
        /// <param name="handle">async handle for synchronised requests</param>
        /// <returns>True if communication is successful; otherwise false.</returns>
        public virtual bool AudioManagerClose(out object handle)
        {
            ByteStream sendStream = new ByteStream(Opcodes_AudioManagerClose);

            if (!Send(sendStream, out handle)) { return false; }

            return true;
        }

        /// <summary>MAPX: Clear MAPX command list.</summary>
        /// <returns>True if communication is successful; otherwise false.</returns>
        public virtual bool AudioManagerClearMAPXCommandList()
        {
            byte[] opcodeArray = Opcodes_AudioManagerClearMAPXCommandList;
            int readSizeWithoutHeader = 0;

            ByteStream sendStream = new ByteStream(opcodeArray);

            ByteStream responseStream;
            if (!SendAndReceive(sendStream, out responseStream, opcodeArray, readSizeWithoutHeader)) { return false; }

            return true;
        }

        /// <summary>MAPX: Add audio route between source and sink.</summary>
        /// <param name="Source">ASCII String (Zero padded) Of The Source Of The Route</param>
        /// <param name="Sink">ASCII String (Zero padded) Of The Sink Of The Route</param>
        /// <param name="Status">Function-specific return code.</param>
        /// <returns>True if communication is successful; otherwise false.</returns>
        public virtual bool AudioManagerAddMAPXRoute(char[] Source, char[] Sink, out byte Status)
        {
            Status = default(byte);

            byte[] opcodeArray = Opcodes_AudioManagerAddMAPXRoute;
            int readSizeWithoutHeader = 1;

            ByteStream sendStream = new ByteStream(opcodeArray);

            // Source and Sink each fill a 48-character field, so route names longer than that do
            // not fit.
            sendStream.Put(Source, 48);
            sendStream.Put(Sink, 48);

            ByteStream responseStream;
            if (!SendAndReceive(sendStream, out responseStream, opcodeArray, readSizeWithoutHeader)) { return false; }

            try
            {
                Status = responseStream.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>MAPX: Clear the signal path route.</summary>
        /// <param name="Status">Function-specific return code.</param>
        /// <returns>True if communication is successful; otherwise false.</returns>
        public virtual bool AudioManagerAddMAPXClearRoutes(out byte Status)
        {
            Status = default(byte);

            byte[] opcodeArray = Opcodes_AudioManagerAddMAPXClearRoutes;
            int readSizeWithoutHeader = 1;

            ByteStream sendStream = new ByteStream(opcodeArray);

            ByteStream responseStream;
            if (!SendAndReceive(sendStream, out responseStream, opcodeArray, readSizeWithoutHeader)) { return false; }

            try
            {
                Status = responseStream.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>MAPX: Write register.</summary>
        /// <param name="Module">ASCII String (Zero padded) Of The Module Containing The Register Address </param>
        /// <param name="Address">Register Address To Be Written</param>
        /// <param name="Value">Value To Be Written To The Register</param>
        /// <param name="Status">Function-specific return code.</param>
        /// <returns>True if communication is successful; otherwise false.</returns>
        public virtual bool AudioManagerAddMAPXWriteRegister(char[] Module, ushort Address, ushort Value, out byte Status)
        {
            Status = default(byte);

            byte[] opcodeArray = Opcodes_AudioManagerAddMAPXWriteRegister;
            int readSizeWithoutHeader = 1;

            ByteStream sendStream = new ByteStream(opcodeArray);

            // The module name uses the same 48-character field as the route names. Address and
            // Value follow as 16-bit fields.
            sendStream.Put(Module, 48);
            sendStream.Put(Address);
            sendStream.Put(Value);

            ByteStream responseStream;
            if (!SendAndReceive(sendStream, out responseStream, opcodeArray, readSizeWithoutHeader)) { return false; }

            try
            {
                Status = responseStream.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>Set the current settings info version.</summary>
        /// <param name="Version">which version information to send</param>
        /// <param name="handle">async handle for synchronised requests</param>
        /// <returns>True if communication is successful; otherwise false.</returns>
        public virtual bool AuroraSettingsInfoVersion(byte Version, out object handle)
        {
            ByteStream sendStream = new ByteStream(Opcodes_AuroraSettingsInfoVersion);

            sendStream.Put(Version);

            if (!Send(sendStream, out handle)) { return false; }

            return true;
        }

        /// <summary>start LoopBack.</summary>
        /// <param name="I2sWidth">I2S samples bit width.</param>
        /// <param name="handle">async handle for synchronised requests</param>
        /// <returns>True if communication is successful; otherwise false.</returns>
        public virtual bool AuroraSettingsStartI2sLoopBack(byte I2sWidth, out object handle)
        {
            ByteStream sendStream = new ByteStream(Opcodes_AuroraSettingsStartI2sLoopBack);

            sendStream.Put(I2sWidth);

            if (!Send(sendStream, out handle)) { return false; }

            return true;
        }

        /// <summary>stop loopback.</summary>
        /// <param name="handle">async handle for synchronised requests</param>
        /// <returns>True if communication is successful; otherwise false.</returns>
        public virtual bool AuroraSettingsStopI2sLoopBack(out object handle)
        {
            ByteStream sendStream = new ByteStream(Opcodes_AuroraSettingsStopI2sLoopBack);

            if (!Send(sendStream, out handle)) { return false; }

            return true;
        }

        /// <summary>start beacon transmission, will perform operation deferred cause any other settings operation is running.</summary>
        /// <param name="handle">async handle for synchronised requests</param>
        /// <returns>True if communication is successful; otherwise false.</returns>
        public virtual bool AuroraSettingsStart(out object handle)
        {
            ByteStream sendStream = new ByteStream(Opcodes_AuroraSettingsStart);

            if (!Send(sendStream, out handle)) { return false; }

            return true;
        }

        /// <summary>stop beacon transmission, will perform operation deferred cause any other settings operation is running.</summary>
        /// <param name="handle">async handle for synchronised requests</param>
        /// <returns>True if communication is successful; otherwise false.</returns>
        public virtual bool AuroraSettingsStop(out object handle)
        {
            ByteStream sendStream = new ByteStream(Opcodes_AuroraSettingsStop);

            if (!Send(sendStream, out handle)) { return false; }

            return true;
        }

        /// <summary>Start continuous Transmission of test data pattern, will perform operation deferred cause any other settings operation is running.</summary>
        /// <param name="handle">async handle for synchronised requests</param>
        /// <returns>True if communication is successful; otherwise false.</returns>
        public virtual bool AuroraSettingsEnableContinuousTx(out object handle)
        {
            ByteStream sendStream = new ByteStream(Opcodes_AuroraSettingsEnableContinuousTx);

            if (!Send(sendStream, out handle)) { return false; }

            return true;
        }

        /// <summary>Stop continuous Transmission of test data pattern, will perform operation deferred cause any other settings operation is running.</summary>
        /// <param name="handle">async handle for synchronised requests</param>
        /// <returns>True if communication is successful; otherwise false.</returns>
        public virtual bool AuroraSettingsDisableContinuousTx(out object handle)
        {
            ByteStream sendStream = new ByteStream(Opcodes_AuroraSettingsDisableContinuousTx);

            if (!Send(sendStream, out handle)) { return false; }

            return true;
        }

        /// <summary>Write bd address - this is in fact a defered operation cause bluetooth stack state may requires configuration.</summary>
        /// <param name="BdAddr">bd address to write, must fit in 6 bytes</param>
        /// <param name="handle">async handle for synchronised requests</param>
        /// <returns>True if communication is successful; otherwise false.</returns>
        public virtual bool AuroraSettingsWriteBdAddr(byte[] BdAddr, out object handle)
        {
            ByteStream sendStream = new ByteStream(Opcodes_AuroraSettingsWriteBdAddr);

            // The address is a fixed 6-byte field. The device applies it later, so the result
            // comes through the handle, not from this call.
            sendStream.Put(BdAddr, 6);

            if (!Send(sendStream, out handle)) { return false; }

            return true;
        }

        /// <summary>Read bd address if it has been read once from flash, value will be fetched directly - otherwise deferred.</summary>
        /// <param name="handle">async handle for synchronised requests</param>
        /// <returns>True if communication is successful; otherwise false.</returns>
        public virtual bool AuroraSettingsPreReadBdAddr(out object handle)
        {
            ByteStream sendStream = new ByteStream(Opcodes_AuroraSettingsPreReadBdAddr);

            if (!Send(sendStream, out handle)) { return false; }

            return true;
        }

        /// <summary>Read back bd address - this might be deferred if not already read.</summary>
        /// <param name="handle">async handle for synchronised requests</param>
        /// <returns>True if communication is successful; otherwise false.</returns>
        public virtual bool AuroraSettingsReadBdAddr(out object handle)
        {
            ByteStream sendStream = new ByteStream(Opcodes_AuroraSettingsReadBdAddr);

            if (!Send(sendStream, out handle)) { return false; }

            return true;
        }

        /// <summary>Issue commit frequency trim deferred.</summary>
        /// <param name="frefcal">In-factory frequency measurement, max 0 - 26000000, given in 4Hz steps</param>
        /// <param name="fref_tx">Selection bit for the crystal used in the Tx or Rx state: fref_tx=1 for Tx state, fref_tx=0 for Rx state</param>
        /// <param name="fref_external">Flash read and update operation flag.</param>
        /// <param name="handle">async handle for synchronised requests</param>
        /// <returns>True if communication is successful; otherwise false.</returns>
        public virtual bool AuroraSettingsCommitRF3FrequencyTrim(int frefcal, byte fref_tx, byte fref_external, out object handle)
        {
            ByteStream sendStream = new ByteStream(Opcodes_AuroraSettingsCommitRF3FrequencyTrim);

            // frefcal is sent as a signed 32-bit value. The summary gives a range of 0 to 26000000
            // in 4 Hz steps. For example, 6500000 steps × 4 Hz = 26 MHz.
            sendStream.Put(frefcal);
            // fref_tx selects the state being trimmed: 1 for Tx and 0 for Rx.
            sendStream.Put(fref_tx);
            sendStream.Put(fref_external);

            if (!Send(sendStream, out handle)) { return false; }

            return true;
        }

        /// <summary>Issue commit dtm auto test.</summary>
        /// <param name="DtmAutoTest">dtm auto test settings, 4 bytes</param>
        /// <param name="handle">async handle for synchronised requests</param>
        /// <returns>True if communication is successful; otherwise false.</returns>
        public virtual bool AuroraSettingsCommitDtmAutoTest(byte[] DtmAutoTest, out object handle)
        {
            ByteStream sendStream = new ByteStream(Opcodes_AuroraSettingsCommitDtmAutoTest);

            // The test settings field is fixed at 4 bytes.
            sendStream.Put(DtmAutoTest, 4);

            if (!Send(sendStream, out handle)) { return false; }

            return true;
        }

        /// <summary>Request temporary update of Gecko default parameter.</summary>
        /// <param name="GeckoValues">Must be 13 Bytes In Length</param>
        /// <param name="handle">async handle for synchronised requests</param>
        /// <returns>True if communication is successful; otherwise false.</returns>
        public virtual bool AuroraSettingsSetGeckoDefaultParameters(byte[] GeckoValues, out object handle)
        {
            ByteStream sendStream = new ByteStream(Opcodes_AuroraSettingsSetGeckoDefaultParameters);

            // The summary says exactly 13 bytes are required, and the field width is fixed at 13.
            sendStream.Put(GeckoValues, 13);

            if (!Send(sendStream, out handle)) { return false; }

            return true;
        }

        /// <summary>Set PA register.</summary>
        /// <param name="PaSettings">PA settings according to ENUM_GECKO_RF_PA_SET_E</param>
        /// <param name="PinSetup">PIN setup, 2 bytes = configuration for pin 9.10 defined by ENUM_GPIO_PIN_CONFIG_E</param>
        /// <param name="Direction">GPIO direction of pin 9.10 defined by ENUM_GPIO_PIN_DIRECTION_E</param>
        /// <param name="Value">GPIO output of pin 9.10 defined by ENUM_GPIO_PIN_OUTPUT_E</param>
        /// <param name="handle">async handle for synchronised requests</param>
        /// <returns>True if communication is successful; otherwise false.</returns>
        public virtual bool AuroraSettingsUpdatePaRegister(byte PaSettings, byte[] PinSetup, byte Direction, byte Value, out object handle)
        {
            ByteStream sendStream = new ByteStream(Opcodes_AuroraSettingsUpdatePaRegister);

            sendStream.Put(PaSettings);
            // PinSetup is a 2-byte field. It sits between the PA setting byte and the direction
            // byte.
            sendStream.Put(PinSetup, 2);
            sendStream.Put(Direction);
            sendStream.Put(Value);

            if (!Send(sendStream, out handle)) { return false; }

            return true;
        }

        /// <summary>Set GTL mode.</summary>
        /// <param name="BleMode">set of BLE mode settings</param>
        /// <param name="ObserverMask">BLE mode settings</param>
        /// <param name="handle">async handle for synchronised requests</param>
        /// <returns>True if communication is successful; otherwise false.</returns>
        public virtual bool AuroraSettingsSetGtlMode(byte[] BleMode, byte ObserverMask, out object handle)
        {
            ByteStream sendStream = new ByteStream(Opcodes_AuroraSettingsSetGtlMode);

            // The BLE mode set takes a 4-byte field, followed by a single observer mask byte.
            sendStream.Put(BleMode, 4);
            sendStream.Put(ObserverMask);

            if (!Send(sendStream, out handle)) { return false; }

            return true;
        }

        /// <summary>Sets content test pattern</summary>
        /// <param name="AppId">selects the test pattern. Use 0 to disable.</param>
        /// <param name="Status">returns the status. 0 is success, any other values failures</param>
        /// <returns>True if communication is successful; otherwise false.</returns>
        public virtual bool TestModuleSetContentTestPattern(byte AppId, out byte Status)
        {
            Status = default(byte);

            byte[] opcodeArray = Opcodes_TestModuleSetContentTestPattern;
            int readSizeWithoutHeader = 1;

            ByteStream sendStream = new ByteStream(opcodeArray);

            // AppId 0 turns the test pattern off.
            sendStream.Put(AppId);

            ByteStream responseStream;
            if (!SendAndReceive(sendStream, out responseStream, opcodeArray, readSizeWithoutHeader)) { return false; }

            try
            {
                Status = responseStream.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>Resets Aurora spi/nvram, and sets chip back to unconfigured mode.</summary>
        /// <param name="Status">returns the status. 0 is success, other values are spi-nvram errors</param>
        /// <returns>True if communication is successful; otherwise false.</returns>
        public virtual bool TestModuleResetAurora(out byte Status)
        {
            Status = default(byte);

            byte[] opcodeArray = Opcodes_TestModuleResetAurora;
            int readSizeWithoutHeader = 1;

            ByteStream sendStream = new ByteStream(opcodeArray);

            ByteStream responseStream;
            if (!SendAndReceive(sendStream, out responseStream, opcodeArray, readSizeWithoutHeader)) { return false; }

            try
            {
                Status = responseStream.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>Resets MAPX software stack / chip to unconfigured/base state.</summary>
        /// <param name="Status">Command status.</param>
        /// <returns>True if communication is successful; otherwise false.</returns>
        public virtual bool TestModuleResetMAPX(out byte Status)
        {
            Status = default(byte);

            byte[] opcodeArray = Opcodes_TestModuleResetMAPX;
            int readSizeWithoutHeader = 1;

            ByteStream sendStream = new ByteStream(opcodeArray);

            ByteStream responseStream;
            if (!SendAndReceive(sendStream, out responseStream, opcodeArray, readSizeWithoutHeader)) { return false; }

            try
            {
                Status = responseStream.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>Understanding if AURORA pairing event received.</summary>
        /// <param name="Received">Flag Indicating if pairing event was received</param>
        /// <returns>True if communication is successful; otherwise false.</returns>
        public virtual bool TestModuleReceivedPairingEvent(out byte Received)
        {
            Received = default(byte);

            byte[] opcodeArray = Opcodes_TestModuleReceivedPairingEvent;
            int readSizeWithoutHeader = 1;

            ByteStream sendStream = new ByteStream(opcodeArray);

            ByteStream responseStream;
            if (!SendAndReceive(sendStream, out responseStream, opcodeArray, readSizeWithoutHeader)) { return false; }

            try
            {
                // Received is a flag byte. It is 0 both when no event arrived and when the
                // exchange failed, so check the return value first.
                Received = responseStream.GetByte();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>Clear bonding</summary>
        /// <param name="handle">async handle for synchronised requests</param>
        /// <returns>True if communication is successful; otherwise false.</returns>
        public virtual bool BLEControlClearPairings(out object handle)
        {
            ByteStream sendStream = new ByteStream(Opcodes_BLEControlClearPairings);

            if (!Send(sendStream, out handle)) { return false; }

            return true;
        }

        /// <summary>Get the current audio info version.</summary>
        /// <param name="Version">which version information to send</param>
        /// <param name="handle">async handle for synchronised requests</param>
        /// <returns>True if communication is successful; otherwise false.</returns>
        public virtual bool AuroraAudioInfoVersion(byte Version, out object handle)
        {
            ByteStream sendStream = new ByteStream(Opcodes_AuroraAudioInfoVersion);

            sendStream.Put(Version);

            if (!Send(sendStream, out handle)) { return false; }

            return true;
        }

        /// <summary>Request the compatibility information for a given module (aka sub system) and given version number of that module.</summary>
        /// <param name="Version">which version information to send</param>
        /// <param name="handle">async handle for synchronised requests</param>
        /// <returns>True if communication is successful; otherwise false.</returns>
        public virtual bool AuroraAudioInfoCompatibility(byte Version, out object handle)
        {
            ByteStream sendStream = new ByteStream(Opcodes_AuroraAudioInfoCompatibility);

            sendStream.Put(Version);

            if (!Send(sendStream, out handle)) { return false; }

            return true;
        }

        /// <summary>Reset the state to unconfigured.</summary>
        /// <param name="handle">async handle for synchronised requests</param>
        /// <returns>True if communication is successful; otherwise false.</returns>
        public virtual bool AuroraAudioAudioReset(out object handle)
        {
            ByteStream sendStream = new ByteStream(Opcodes_AuroraAudioAudioReset);

            if (!Send(sendStream, out handle)) { return false; }

            return true;
        }

        /// <summary>Request I2S and OBLE Rx setup time to be arrived at the Mixer input.</summary>
        /// <param name="I2SConfig">I2S In configuration: bits[2:0] FrameFormat: 0 left-justified, 1 right-justified, 2 normal, 3 PCM. bit3 Pad polarity: 0 standard, 1 inverted. bit4 ClockCorrect.Postive. bit9 ClockCorrect.Bit. bit6 LowWidth. bit7 Include clock: Index 2 (normal mode) or 4 (PCM mode). other bits - reserved for testing, define as 0</param>
        /// <param name="I2SWidth">I2S Width</param>
        /// <param name="I2SOffset">I2S Clock Offset</param>
        /// <param name="OBLERxConfig0">OBLE RX 0 Config [Zero Padded Bit-Wise: 0 Disable 0 Padding, 1 One Bit, 2 Two Bits, 3... 9, 10... 0x1f 0x1f]</param>
        /// <param name="OBLERxConfig1">OBLE RX 1 Config [Zero Padded Bit-Wise: 0 Disable 0 Padding, 1 One Bit, 2 Two Bits, 3... 9, 10... 0x1f 0x1f]</param>
        /// <param name="OBLERxConfig2">OBLE RX 2Config [Zero Padded Bit-Wise: 0 Disable 0 Padding, 1 One Bit, 2 Two Bits, 3... 9, 10... 0x1f 0x1f]</param>
        /// <param name="OBLERxConfig3">OBLE RX 3 Config [Zero Padded Bit-Wise: 0 Disable 0 Padding, 1 One Bit, 2 Two Bits, 3... 9, 10... 0x1f 0x1f]</param>
        /// <param name="ABLERxConfig">Aba Config [Zero Padded Bit-Wise: 0 Disable 0 Padding, 1 One Bit, 2 Two Bits, 3... 9, 10... 0x1f 0x1f]</param>
        /// <param name="TelecoilConfig">Telecoil Config [Zero Padded Bit-Wise: 0 Disable 0 Padding, 1 One Bit, 2 Two Bits, 3... 9, 10... 0x1f 0x1f]</param>
        /// <param name="MicConfig">Mic Config [Zero Padded Bit-Wise: 0 Disable 0 Padding, 1 One Bit, 2 One Bit, 3... 9, 10... 0x1f 0x1f]</param>
        /// <param name="handle">async handle for synchronised requests</param>
        /// <returns>True if communication is successful; otherwise false.</returns>
        public virtual bool AuroraAudioAudioSetupAudioInput(byte I2SConfig, byte I2SWidth, byte I2SOffset, byte OBLERxConfig0, byte OBLERxConfig1, byte OBLERxConfig2, byte OBLERxConfig3, byte ABLERxConfig, byte TelecoilConfig, byte MicConfig, out object handle)
        {
            ByteStream sendStream = new ByteStream(Opcodes_AuroraAudioAudioSetupAudioInput);

            // The ten single-byte fields go out in this order. The device reads them by position,
            // so reordering the Put calls changes what each setting means.
            sendStream.Put(I2SConfig);
            sendStream.Put(I2SWidth);
            sendStream.Put(I2SOffset);
            sendStream.Put(OBLERxConfig0);
            sendStream.Put(OBLERxConfig1);
            sendStream.Put(OBLERxConfig2);
            sendStream.Put(OBLERxConfig3);
            sendStream.Put(ABLERxConfig);
            sendStream.Put(TelecoilConfig);
            sendStream.Put(MicConfig);

            if (!Send(sendStream, out handle)) { return false; }

            return true;
        }

        /// <summary>Clear input delays.</summary>
        /// <param name="handle">async handle for synchronised requests</param>
        /// <returns>True if communication is successful; otherwise false.</returns>
        public virtual bool AuroraAudioAudioClearAudioInput(out object handle)
        {
            ByteStream sendStream = new ByteStream(Opcodes_AuroraAudioAudioClearAudioInput);

            if (!Send(sendStream, out handle)) { return false; }

            return true;
        }

        /// <summary>Configure the EMA Mixer.</summary>
        /// <param name="MixerOutput">0 - I2S Out (Master), 1 – I2S Out (Slave), 2 - OBLE Tx, 4 - DDC</param>
        /// <param name="InGain0">multiplier 1 - 0 -&gt; -57dB, 1 -&gt; +6dB</param>
        /// <param name="InGain1">multiplier 2 - N/A - should be same as Volume_Adjust - 0 -&gt; -57dB, 1 -&gt; +6dB</param>
        /// <param name="InGain2">multiplier 3 - N/A - should be same as Volume_Adjust - 0 -&gt; -57dB, 1 -&gt; +6dB</param>
        /// <param name="InGain3">multiplier 4 - N/A - should be same as Volume_Adjust - 0 -&gt; -57dB, 1 -&gt; +6dB</param>
        /// <param name="SideToneGain">Sidetone Gain (set default value to 0)</param>
        /// <param name="handle">async handle for synchronised requests</param>
        /// <returns>True if communication is successful; otherwise false.</returns>
        public virtual bool AuroraAudioAudioMixerOutConfig(byte MixerOutput, uint InGain0, uint InGain1, uint InGain2, uint InGain3, uint SideToneGain, out object handle)
        {
            ByteStream sendStream = new ByteStream(Opcodes_AuroraAudioAudioMixerOutConfig);

            // The output selector comes first, then five 32-bit gains. The summary says InGain1
            // through InGain3 should match the volume adjust.
            sendStream.Put(MixerOutput);
            sendStream.Put(InGain0);
            sendStream.Put(InGain1);
            sendStream.Put(InGain2);
            sendStream.Put(InGain3);
            // The side tone gain defaults to 0 according to the summary. It is still always sent.
            sendStream.Put(SideToneGain);

            if (!Send(sendStream, out handle)) { return false; }

            return true;
        }

        /// <summary>Play this will perform operation deferred cause any other settings operation is running.</summary>
        /// <param name="handle">async handle for synchronised requests</param>
        /// <returns>True if communication is successful; otherwise false.</returns>
        public virtual bool AuroraAudioAudioPlay(out object handle)
        {
            ByteStream sendStream = new ByteStream(Opcodes_AuroraAudioAudioPlay);

            if (!Send(sendStream, out handle)) { return false; }

            return true;
        }

        /// <summary>Mute this will perform operation deferred cause any other settings operation is running.</summary>
        /// <param name="handle">async handle for synchronised requests</param>
        /// <returns>True if communication is successful; otherwise false.</returns>
        public virtual bool AuroraAudioAudioMute(out object handle)
        {
            ByteStream sendStream = new ByteStream(Opcodes_AuroraAudioAudioMute);

            if (!Send(sendStream, out handle)) { return false; }

            return true;
        }

        /// <summary>Start plain end point data pass-through from the rx endpoint to the i2s interface.</summary>
        /// <param name="I2SConfig">I2SOut Config: bits[2:0] FrameFormat: 0 left-justified, 1 right-justified, 2 normal, 3 PCM. bit3 Pad polarity: 0 standard, 1 inverted. bit4 ClockCorrect.Postive. bit9 ClockCorrect.Bit. bit6 LowWidth. bit7 Include clock: Index 2 (normal mode) or 4 (PCM mode). other bits - reserved for testing, define as 0.</param>
        /// <param name="I2SWidth">Bit Width of the I2S port</param>
        /// <param name="I2SOffset">Clock Delay</param>
        /// <param name="handle">async handle for synchronised requests</param>
        /// <returns>True if communication is successful; otherwise false.</returns>
        public virtual bool AuroraAudioAudioStartOutputI2S(byte I2SConfig, byte I2SWidth, byte I2SOffset, out object handle)
        {
            ByteStream sendStream = new ByteStream(Opcodes_AuroraAudioAudioStartOutputI2S);

            // The three I2S fields use the same layout as the input setup's first three fields:
            // config bits, then width, then offset.
            sendStream.Put(I2SConfig);
            sendStream.Put(I2SWidth);
            sendStream.Put(I2SOffset);

            if (!Send(sendStream, out handle)) { return false; }

            return true;
        }

        /// <summary>Stop plain end point data pass-through to the i2s interface.</summary>
        /// <param name="handle">async handle for synchronised requests</param>
        /// <returns>True if communication is successful; otherwise false.</returns>
        public virtual bool AuroraAudioAudioStopOutputI2S(out object handle)
        {
            ByteStream sendStream = new ByteStream(Opcodes_AuroraAudioAudioStopOutputI2S);

            if (!Send(sendStream, out handle)) { return false; }

            return true;
        }

        /// <summary>Start transmission of audio over OBLE.</summary>
        /// <param name="Content">content of the audio codec.</param>
        /// <param name="Codec">codec format. Used to decide container type and container size for the current content and codec type.</param>
        /// <param name="Rate">sample rate.</param>
        /// <param name="Channels">number of channels. no direct influence on obles operation. content structure specific.</param>
        /// <param name="handle">async handle for synchronised requests</param>
        /// <returns>True if communication is successful; otherwise false.</returns>
        public virtual bool AuroraAudioAudioStartOutputOBLE(byte Content, byte Codec, byte Rate, byte Channels, out object handle)
        {
            ByteStream sendStream = new ByteStream(Opcodes_AuroraAudioAudioStartOutputOBLE);

            // The order is content, codec, rate, channels. The device uses codec to choose the
            // container type and size, so content and codec must agree.
            sendStream.Put(Content);
            sendStream.Put(Codec);
            sendStream.Put(Rate);
            // Channels does not change OBLE operation directly. It only affects how the content is
            // structured.
            sendStream.Put(Channels);

            if (!Send(sendStream, out handle)) { return false; }

            return true;
        }

        /// <summary>Stop transmission of audio over OBLE.</summary>
        /// <param name="handle">async handle for synchronised requests</param>
        /// <returns>True if communication is successful; otherwise false.</returns>
        public virtual bool AuroraAudioAudioStopOutputOBLE(out object handle)
        {
            ByteStream sendStream = new ByteStream(Opcodes_AuroraAudioAudioStopOutputOBLE);

            if (!Send(sendStream, out handle)) { return false; }

            return true;
        }

        /// <summary>Start transmission of audio over DDC.</summary>
        /// <param name="handle">async handle for synchronised requests</param>
        /// <returns>True if communication is successful; otherwise false.</returns>
        public virtual bool AuroraAudioAudioStartOutputDDC(out object handle)
        {
            ByteStream sendStream = new ByteStream(Opcodes_AuroraAudioAudioStartOutputDDC);

            if (!Send(sendStream, out handle)) { return false; }

            return true;
        }

        /// <summary>Stop transmission of audio over DDC.</summary>
        /// <param name="handle">async handle for synchronised requests</param>
        /// <returns>True if communication is successful; otherwise false.</returns>
        public virtual bool AuroraAudioAudioStopOutputDDC(out object handle)
        {
            // Stop requests are sent asynchronously too. A true return means only that the request
            // was sent, not that output has stopped.
            ByteStream sendStream = new ByteStream(Opcodes_AuroraAudioAudioStopOutputDDC);

            if (!Send(sendStream, out handle)) { return false; }

            return true;
        }
		#endregion Send functions
	}
}
