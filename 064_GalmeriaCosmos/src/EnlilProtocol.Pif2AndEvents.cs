/*
 * Sends request-reply commands through the NautilusProtocol base and turns incoming response
 * messages into typed events. Each Pif2 method starts a ByteStream with its opcode bytes and
 * appends its arguments in a fixed order. It then calls SendAndReceive with an expected reply
 * length and reads the reply fields, in wire order, into out parameters. It returns true only if
 * the exchange and every read succeed. OnNautilusResponse reads a group byte and a command byte,
 * parses the fields for each known pair and raises the matching event with the handle it was
 * given. OnNautilusEvent reduces a message to its two opcode bytes.
 */
using System;
using System.IO.Ports;
using System.ComponentModel.Composition;
using CosmosInterfaces;
using Galmeria.Cosmos;

namespace Galmeria.Cosmos
{
	public partial class EnlilProtocol : NautilusProtocol
	{
		/// <summary>
		/// Sends only the opcodes and expects a 2-byte reply: one status byte, then one Pif2 status
		/// byte, read in that order. Returns false if SendAndReceive fails or either read throws.
		/// </summary>
		public virtual bool Pif2GetStatus(out byte Status, out byte Pif2Status)
		{
			// Out parameters are zeroed first because C# requires them to be assigned before any
			// return. A false result from SendAndReceive therefore leaves Status and Pif2Status at
			// 0.
			Status = 0;
			Pif2Status = 0;

			byte[] msgOpcodes = Opcodes_Pif2GetStatus;
			int msgLengthRecv = 2;

			// Every request stream begins with the method's opcode bytes. The same opcodes are
			// also passed to SendAndReceive along with the expected reply length.
			ByteStream txStream = new ByteStream(msgOpcodes);
			ByteStream rxStream;
			if (!SendAndReceive(txStream, out rxStream, msgOpcodes, msgLengthRecv))
				return false;
			// Any exception while reading the reply becomes a false return instead of propagating.
			// Fields read before the throw keep their values.
			try
			{
				Status = rxStream.GetByte();
				Pif2Status = rxStream.GetByte();
			}
			catch
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// The request is the opcodes, a 32-bit address and a 16-bit length. The reply is parsed as
		/// one status byte, then a data block whose size is LengthRecv_FsmActiveStateNames, so the
		/// length of the returned array follows that member, not Length.
		/// </summary>
		public virtual bool Pif2ReadNvramRaw(uint Address, ushort Length, out byte Status, out byte[] Data)
		{
			Status = 0;
			Data = null;

			byte[] msgOpcodes = Opcodes_Pif2ReadNvramRaw;
			// 257 goes to SendAndReceive as the expected reply length. The parse below reads one
			// status byte plus LengthRecv_FsmActiveStateNames data bytes.
			int msgLengthRecv = 257;

			ByteStream txStream = new ByteStream(msgOpcodes);
			// Arguments are appended in the order the device parses them, so reordering these Put
			// calls changes the wire layout.
			txStream.Put(Address);
			txStream.Put(Length);
			ByteStream rxStream;
			if (!SendAndReceive(txStream, out rxStream, msgOpcodes, msgLengthRecv))
				return false;
			try
			{
				Status = rxStream.GetByte();
				// If the status read succeeds but this read throws, the method returns false with
				// Status already set and Data still null.
				Data = rxStream.GetByte(LengthRecv_FsmActiveStateNames);
			}
			catch
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Frames the address, the length, then the data block. Put is given
		/// LengthRecv_FsmActiveStateNames as the block size, so the count of data bytes follows
		/// that member, while Length is sent only as a header field. The 1-byte reply is the
		/// status.
		/// </summary>
		public virtual bool Pif2WriteNvramRaw(uint Address, ushort Length, byte[] Data, out byte Status)
		{
			Status = 0;

			byte[] msgOpcodes = Opcodes_Pif2WriteNvramRaw;
			int msgLengthRecv = 1;

			ByteStream txStream = new ByteStream(msgOpcodes);
			txStream.Put(Address);
			txStream.Put(Length);
			txStream.Put(Data, LengthRecv_FsmActiveStateNames);
			ByteStream rxStream;
			if (!SendAndReceive(txStream, out rxStream, msgOpcodes, msgLengthRecv))
				return false;
			try
			{
				Status = rxStream.GetByte();
			}
			catch
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Same shape as Pif2WriteNvramRaw, except the target is a 16-bit file number and offset
		/// instead of a 32-bit address. The order is file, offset, length, then the data block, and
		/// a 1-byte status comes back.
		/// </summary>
		public virtual bool Pif2WriteFileData(ushort File, ushort Offset, ushort Length, byte[] Data, out byte Status)
		{
			Status = 0;

			byte[] msgOpcodes = Opcodes_Pif2WriteFileData;
			int msgLengthRecv = 1;

			ByteStream txStream = new ByteStream(msgOpcodes);
			txStream.Put(File);
			txStream.Put(Offset);
			txStream.Put(Length);
			txStream.Put(Data, LengthRecv_FsmActiveStateNames);
			ByteStream rxStream;
			if (!SendAndReceive(txStream, out rxStream, msgOpcodes, msgLengthRecv))
				return false;
			try
			{
				Status = rxStream.GetByte();
			}
			catch
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Read counterpart of Pif2WriteFileData. It sends file, offset and length, expects the
		/// same 257-byte reply as Pif2ReadNvramRaw, and parses status first, then the data block.
		/// </summary>
		public virtual bool Pif2ReadFileData(ushort File, ushort Offset, ushort Length, out byte Status, out byte[] Data)
		{
			Status = 0;
			Data = null;

			byte[] msgOpcodes = Opcodes_Pif2ReadFileData;
			int msgLengthRecv = 257;

			ByteStream txStream = new ByteStream(msgOpcodes);
			txStream.Put(File);
			txStream.Put(Offset);
			txStream.Put(Length);
			ByteStream rxStream;
			if (!SendAndReceive(txStream, out rxStream, msgOpcodes, msgLengthRecv))
				return false;
			try
			{
				Status = rxStream.GetByte();
				Data = rxStream.GetByte(LengthRecv_FsmActiveStateNames);
			}
			catch
			{
				return false;
			}
			return true;
		}


		/// <summary>
		/// The request order is route length, a route field, offset, length, then the data block.
		/// The route is always handed to Put with a size of 16, regardless of RouteLength, which
		/// travels as its own separate byte.
		/// </summary>
		public virtual bool Pif2WriteRamData(byte RouteLength, byte[] Route, ushort Offset, ushort Length, byte[] Data, out byte Status)
		{
			Status = 0;

			byte[] msgOpcodes = Opcodes_Pif2WriteRamData;
			int msgLengthRecv = 1;

			ByteStream txStream = new ByteStream(msgOpcodes);
			txStream.Put(RouteLength);
			txStream.Put(Route, 16);
			txStream.Put(Offset);
			txStream.Put(Length);
			txStream.Put(Data, LengthRecv_FsmActiveStateNames);
			ByteStream rxStream;
			if (!SendAndReceive(txStream, out rxStream, msgOpcodes, msgLengthRecv))
				return false;
			try
			{
				Status = rxStream.GetByte();
			}
			catch
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Same route framing as Pif2WriteRamData but with no data block. The reply is parsed as
		/// status, then LengthRecv_FsmActiveStateNames data bytes.
		/// </summary>
		public virtual bool Pif2ReadRamData(byte RouteLength, byte[] Route, ushort Offset, ushort Length, out byte Status, out byte[] Data)
		{
			Status = 0;
			Data = null;

			byte[] msgOpcodes = Opcodes_Pif2ReadRamData;
			int msgLengthRecv = 257;

			ByteStream txStream = new ByteStream(msgOpcodes);
			txStream.Put(RouteLength);
			txStream.Put(Route, 16);
			txStream.Put(Offset);
			txStream.Put(Length);
			ByteStream rxStream;
			if (!SendAndReceive(txStream, out rxStream, msgOpcodes, msgLengthRecv))
				return false;
			try
			{
				Status = rxStream.GetByte();
				Data = rxStream.GetByte(LengthRecv_FsmActiveStateNames);
			}
			catch
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Sends one Enable byte after the opcodes and returns the 1-byte status. The byte is
		/// passed on as given, with no check on its value.
		/// </summary>
		public virtual bool Pif2WriteProtect(byte Enable, out byte Status)
		{
			Status = 0;

			byte[] msgOpcodes = Opcodes_Pif2WriteProtect;
			int msgLengthRecv = 1;

			ByteStream txStream = new ByteStream(msgOpcodes);
			txStream.Put(Enable);
			ByteStream rxStream;
			if (!SendAndReceive(txStream, out rxStream, msgOpcodes, msgLengthRecv))
				return false;
			try
			{
				Status = rxStream.GetByte();
			}
			catch
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Sends a 16-bit file number and gets back only a 1-byte status. No CRC value is returned
		/// to the caller.
		/// </summary>
		public virtual bool Pif2CheckFileCrc(ushort File, out byte Status)
		{
			Status = 0;

			byte[] msgOpcodes = Opcodes_Pif2CheckFileCrc;
			int msgLengthRecv = 1;

			ByteStream txStream = new ByteStream(msgOpcodes);
			txStream.Put(File);
			ByteStream rxStream;
			if (!SendAndReceive(txStream, out rxStream, msgOpcodes, msgLengthRecv))
				return false;
			try
			{
				Status = rxStream.GetByte();
			}
			catch
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// The reply layout is status (1), type (1), size (2) and address (4). That is where the
		/// expected length comes from: 1 + 1 + 2 + 4 = 8.
		/// </summary>
		public virtual bool Pif2GetFileInfo(ushort File, out byte Status, out byte Type, out ushort Size, out uint Address)
		{
			Status = 0;
			Type = 0;
			Size = 0;
			Address = 0;

			byte[] msgOpcodes = Opcodes_Pif2GetFileInfo;
			int msgLengthRecv = 8;

			ByteStream txStream = new ByteStream(msgOpcodes);
			txStream.Put(File);
			ByteStream rxStream;
			if (!SendAndReceive(txStream, out rxStream, msgOpcodes, msgLengthRecv))
				return false;
			try
			{
				Status = rxStream.GetByte();
				Type = rxStream.GetByte();
				Size = rxStream.GetUShort();
				Address = rxStream.GetUInt();
			}
			catch
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Reads status, version and revision bytes, a 16-bit file count, then NvRamSize and
		/// PageSize as single bytes. 1 + 1 + 1 + 2 + 1 + 1 = 7, which matches msgLengthRecv.
		/// </summary>
		public virtual bool Pif2GetFileSystemInfo(out byte Status, out byte Version, out byte Revision, out ushort Files, out byte NvRamSize, out byte PageSize)
		{
			Status = 0;
			Version = 0;
			Revision = 0;
			Files = 0;
			NvRamSize = 0;
			PageSize = 0;

			byte[] msgOpcodes = Opcodes_Pif2GetFileSystemInfo;
			int msgLengthRecv = 7;

			ByteStream txStream = new ByteStream(msgOpcodes);
			ByteStream rxStream;
			if (!SendAndReceive(txStream, out rxStream, msgOpcodes, msgLengthRecv))
				return false;
			try
			{
				Status = rxStream.GetByte();
				Version = rxStream.GetByte();
				Revision = rxStream.GetByte();
				Files = rxStream.GetUShort();
				NvRamSize = rxStream.GetByte();
				PageSize = rxStream.GetByte();
			}
			catch
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Unlike the other methods, the expected length comes from the member
		/// LengthRecv_Pif2GetTargetParams. The reads take 1 + 2 + 1 + 2 + 2 + 2 = 10 bytes: status,
		/// cyclic memory size, sequence count, scratchpad size, then the transmit and receive
		/// buffer sizes.
		/// </summary>
		public virtual bool Pif2GetTargetParams(out byte Status, out ushort CyclicMemSize, out byte NSequences, out ushort ScratchpadSize, out ushort TxBufferSize, out ushort RxBufferSize)
		{
			Status = 0;
			CyclicMemSize = 0;
			NSequences = 0;
			ScratchpadSize = 0;
			TxBufferSize = 0;
			RxBufferSize = 0;

			byte[] msgOpcodes = Opcodes_Pif2GetTargetParams;
			int msgLengthRecv = LengthRecv_Pif2GetTargetParams;

			ByteStream txStream = new ByteStream(msgOpcodes);
			ByteStream rxStream;
			if (!SendAndReceive(txStream, out rxStream, msgOpcodes, msgLengthRecv))
				return false;
			try
			{
				Status = rxStream.GetByte();
				CyclicMemSize = rxStream.GetUShort();
				NSequences = rxStream.GetByte();
				ScratchpadSize = rxStream.GetUShort();
				TxBufferSize = rxStream.GetUShort();
				RxBufferSize = rxStream.GetUShort();
			}
			catch
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Opcode-only request whose reply is a single status byte. Pif2GetLastFwOpStatus below
		/// uses the same exchange with its own opcodes.
		/// </summary>
		public virtual bool Pif2ClearOpQueue(out byte Status)
		{
			Status = 0;

			byte[] msgOpcodes = Opcodes_Pif2ClearOpQueue;
			int msgLengthRecv = 1;

			ByteStream txStream = new ByteStream(msgOpcodes);
			ByteStream rxStream;
			if (!SendAndReceive(txStream, out rxStream, msgOpcodes, msgLengthRecv))
				return false;
			try
			{
				Status = rxStream.GetByte();
			}
			catch
			{
				return false;
			}
			return true;
		}

		public virtual bool Pif2GetLastFwOpStatus(out byte Status)
		{
			Status = 0;

			byte[] msgOpcodes = Opcodes_Pif2GetLastFwOpStatus;
			int msgLengthRecv = 1;

			ByteStream txStream = new ByteStream(msgOpcodes);
			ByteStream rxStream;
			if (!SendAndReceive(txStream, out rxStream, msgOpcodes, msgLengthRecv))
				return false;
			try
			{
				Status = rxStream.GetByte();
			}
			catch
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Sends only the read length. The reply order is the reverse of the memory and file reads:
		/// the data block of LengthRecv_FsmActiveStateNames bytes comes first and the status byte
		/// last. If the status read throws, Data is already set but the method still returns false.
		/// </summary>
		public virtual bool Pif2I2CRead(ushort Length, out byte[] Data, out byte Status)
		{
			Data = null;
			Status = 0;

			byte[] msgOpcodes = Opcodes_Pif2I2CRead;
			int msgLengthRecv = 257;

			ByteStream txStream = new ByteStream(msgOpcodes);
			txStream.Put(Length);
			ByteStream rxStream;
			if (!SendAndReceive(txStream, out rxStream, msgOpcodes, msgLengthRecv))
				return false;
			try
			{
				Data = rxStream.GetByte(LengthRecv_FsmActiveStateNames);
				Status = rxStream.GetByte();
			}
			catch
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Sends the length, then a data block sized by LengthRecv_FsmActiveStateNames, and returns
		/// the 1-byte status.
		/// </summary>
		public virtual bool Pif2I2CWrite(ushort Length, byte[] Data, out byte Status)
		{
			Status = 0;

			byte[] msgOpcodes = Opcodes_Pif2I2CWrite;
			int msgLengthRecv = 1;

			ByteStream txStream = new ByteStream(msgOpcodes);
			txStream.Put(Length);
			txStream.Put(Data, LengthRecv_FsmActiveStateNames);
			ByteStream rxStream;
			if (!SendAndReceive(txStream, out rxStream, msgOpcodes, msgLengthRecv))
				return false;
			try
			{
				Status = rxStream.GetByte();
			}
			catch
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// One exchange that both writes and reads: write length, read length, then the outgoing
		/// data block. As in Pif2I2CRead, the response block comes before the status byte.
		/// ReadLength is only a header field; the size of Response is set by
		/// LengthRecv_FsmActiveStateNames.
		/// </summary>
		public virtual bool Pif2I2CWriteRead(ushort WriteLength, ushort ReadLength, byte[] Data, out byte[] Response, out byte Status)
		{
			Response = null;
			Status = 0;

			byte[] msgOpcodes = Opcodes_Pif2I2CWriteRead;
			int msgLengthRecv = 257;

			ByteStream txStream = new ByteStream(msgOpcodes);
			txStream.Put(WriteLength);
			txStream.Put(ReadLength);
			txStream.Put(Data, LengthRecv_FsmActiveStateNames);
			ByteStream rxStream;
			if (!SendAndReceive(txStream, out rxStream, msgOpcodes, msgLengthRecv))
				return false;
			try
			{
				Response = rxStream.GetByte(LengthRecv_FsmActiveStateNames);
				Status = rxStream.GetByte();
			}
			catch
			{
				return false;
			}
			return true;
		}


		/// <summary>
		/// Each event below is raised only from OnNautilusResponse, after its reply fields are
		/// parsed. Handlers receive those fields in wire order, followed by the handle given to
		/// OnNautilusResponse. With no subscriber, the fields are still consumed from the message
		/// but nothing is raised.
		/// </summary>
		public event AuroraSystemInfoVersionResponse AuroraSystemInfoVersionRsp;
		public event AuroraSystemTestEchoResponse AuroraSystemTestEchoRsp;
		public event AudioManagerResetResponse AudioManagerResetRsp;
		public event AudioManagerStartResponse AudioManagerStartRsp;
		public event AudioManagerStopResponse AudioManagerStopRsp;
		public event AudioManagerConfigureResponse AudioManagerConfigureRsp;
		public event AudioManagerOpenResponse AudioManagerOpenRsp;
		public event AudioManagerCloseResponse AudioManagerCloseRsp;
		public event AuroraSettingsInfoVersionResponse AuroraSettingsInfoVersionRsp;
		public event AuroraSettingsStartI2sLoopBackResponse AuroraSettingsStartI2sLoopBackRsp;
		public event AuroraSettingsStopI2sLoopBackResponse AuroraSettingsStopI2sLoopBackRsp;
		public event AuroraSettingsStartResponse AuroraSettingsStartRsp;
		public event AuroraSettingsStopResponse AuroraSettingsStopRsp;
		public event AuroraSettingsEnableContinuousTxResponse AuroraSettingsEnableContinuousTxRsp;
		public event AuroraSettingsDisableContinuousTxResponse AuroraSettingsDisableContinuousTxRsp;
		public event AuroraSettingsWriteBdAddrResponse AuroraSettingsWriteBdAddrRsp;
		public event AuroraSettingsPreReadBdAddrResponse AuroraSettingsPreReadBdAddrRsp;
		public event AuroraSettingsReadBdAddrResponse AuroraSettingsReadBdAddrRsp;
		public event AuroraSettingsCommitRF3FrequencyTrimResponse AuroraSettingsCommitRF3FrequencyTrimRsp;
		public event AuroraSettingsCommitDtmAutoTestResponse AuroraSettingsCommitDtmAutoTestRsp;
		public event AuroraSettingsSetGeckoDefaultParametersResponse AuroraSettingsSetGeckoDefaultParametersRsp;
		public event AuroraSettingsUpdatePaRegisterResponse AuroraSettingsUpdatePaRegisterRsp;
		public event AuroraSettingsSetGtlModeResponse AuroraSettingsSetGtlModeRsp;
		public event BLEControlClearPairingsResponse BLEControlClearPairingsRsp;
		public event AuroraAudioInfoVersionResponse AuroraAudioInfoVersionRsp;
		public event AuroraAudioInfoCompatibilityResponse AuroraAudioInfoCompatibilityRsp;
		public event AuroraAudioAudioResetResponse AuroraAudioAudioResetRsp;
		public event AuroraAudioAudioSetupAudioInputResponse AuroraAudioAudioSetupAudioInputRsp;
		public event AuroraAudioAudioClearAudioInputResponse AuroraAudioAudioClearAudioInputRsp;
		public event AuroraAudioAudioMixerOutConfigResponse AuroraAudioAudioMixerOutConfigRsp;
		public event AuroraAudioAudioPlayResponse AuroraAudioAudioPlayRsp;
		public event AuroraAudioAudioMuteResponse AuroraAudioAudioMuteRsp;
		public event AuroraAudioAudioStartOutputI2SResponse AuroraAudioAudioStartOutputI2SRsp;
		public event AuroraAudioAudioStopOutputI2SResponse AuroraAudioAudioStopOutputI2SRsp;
		public event AuroraAudioAudioStartOutputOBLEResponse AuroraAudioAudioStartOutputOBLERsp;
		public event AuroraAudioAudioStopOutputOBLEResponse AuroraAudioAudioStopOutputOBLERsp;
		public event AuroraAudioAudioStartOutputDDCResponse AuroraAudioAudioStartOutputDDCRsp;
		public event AuroraAudioAudioStopOutputDDCResponse AuroraAudioAudioStopOutputDDCRsp;
		public event AuroraAudioAudioSetSampleRateResponse AuroraAudioAudioSetSampleRateRsp;
		public event AuroraAudioAudioSetOutputContentResponse AuroraAudioAudioSetOutputContentRsp;



	    /// <summary>
	    /// Dispatches a response message on its group and command bytes. Only listed group/command
	    /// pairs are parsed. Any other value falls through the switch, leaving the rest of the
	    /// message unread and raising nothing. Each case reads its fields in handler order, so that
	    /// order must match the reply layout exactly.
	    /// </summary>
	    protected override void OnNautilusResponse(ByteStream message, object handle)
	    {
		    // Reading these two bytes advances the stream, so each case below starts at the first
		    // payload byte.
		    byte opcodeGroup = message.GetByte();
		    byte opcodeCommand = message.GetByte();
		    switch (opcodeGroup)
		    {
				// Group 0x25 has two replies: command 0x10 with major and minor version bytes, and
				// 0x20 with the echo test result.
				case 0x25: // Aurora System
					switch (opcodeCommand)
					{
						case 0x10:
							byte major_AuroraSystemInfoVersion, minor_AuroraSystemInfoVersion;
							message.Get(out major_AuroraSystemInfoVersion); // 1
							message.Get(out minor_AuroraSystemInfoVersion); // 1
							// The null check skips the call when no handler is attached. The
							// handle is passed through unchanged.
							if (AuroraSystemInfoVersionRsp != null)
								AuroraSystemInfoVersionRsp(major_AuroraSystemInfoVersion, minor_AuroraSystemInfoVersion, handle);
							break;

						case 0x20:
							byte status_AuroraSystemTestEcho;
							byte[] echo_payload_AuroraSystemTestEcho;
							byte echo_byteCount_AuroraSystemTestEcho;
							message.Get(out status_AuroraSystemTestEcho); // 1
							// The echo payload is always read as a fixed 120-byte block, followed
							// by a separate byte count. The reply after the opcodes is therefore 1
							// + 120 + 1 = 122 bytes, whatever the count says.
							message.Get(out echo_payload_AuroraSystemTestEcho, 120); // 120
							message.Get(out echo_byteCount_AuroraSystemTestEcho); // 1
							if (AuroraSystemTestEchoRsp != null)
								AuroraSystemTestEchoRsp(status_AuroraSystemTestEcho, echo_payload_AuroraSystemTestEcho, echo_byteCount_AuroraSystemTestEcho, handle);
							break;

					}
					break;

				// Every listed audio manager reply carries one status byte. The commands are 0x00,
				// 0x01, 0x02, 0x06, 0x07 and 0x08; 0x03 to 0x05 are not listed and are ignored.
				case 0x29: // Aurora Audio Manager
					switch (opcodeCommand)
					{
						case 0x00:
							byte status_AudioManagerReset;
							message.Get(out status_AudioManagerReset); // 1
							if (AudioManagerResetRsp != null)
								AudioManagerResetRsp(status_AudioManagerReset, handle);
							break;

						case 0x01:
							byte status_AudioManagerStart;
							message.Get(out status_AudioManagerStart); // 1
							if (AudioManagerStartRsp != null)
								AudioManagerStartRsp(status_AudioManagerStart, handle);
							break;

						case 0x02:
							byte status_AudioManagerStop;
							message.Get(out status_AudioManagerStop); // 1
							if (AudioManagerStopRsp != null)
								AudioManagerStopRsp(status_AudioManagerStop, handle);
							break;

						case 0x06:
							byte status_AudioManagerConfigure;
							message.Get(out status_AudioManagerConfigure); // 1
							if (AudioManagerConfigureRsp != null)
								AudioManagerConfigureRsp(status_AudioManagerConfigure, handle);
							break;

						case 0x07:
							byte status_AudioManagerOpen;
							message.Get(out status_AudioManagerOpen); // 1
							if (AudioManagerOpenRsp != null)
								AudioManagerOpenRsp(status_AudioManagerOpen, handle);
							break;

						case 0x08:
							byte status_AudioManagerClose;
							message.Get(out status_AudioManagerClose); // 1
							if (AudioManagerCloseRsp != null)
								AudioManagerCloseRsp(status_AudioManagerClose, handle);
							break;

					}
					break;

				// In the settings group, 0x00 returns a version pair and 0x09 returns a status, an
				// address type and an address. Every other listed command from 0x01 to 0x0E
				// returns only a status byte.
				case 0x2A: // Aurora Settings
					switch (opcodeCommand)
					{
						case 0x00:
							byte major_AuroraSettingsInfoVersion, minor_AuroraSettingsInfoVersion;
							message.Get(out major_AuroraSettingsInfoVersion); // 1
							message.Get(out minor_AuroraSettingsInfoVersion); // 1
							if (AuroraSettingsInfoVersionRsp != null)
								AuroraSettingsInfoVersionRsp(major_AuroraSettingsInfoVersion, minor_AuroraSettingsInfoVersion, handle);
							break;

						case 0x01:
							byte status_AuroraSettingsStartI2sLoopBack;
							message.Get(out status_AuroraSettingsStartI2sLoopBack); // 1
							if (AuroraSettingsStartI2sLoopBackRsp != null)
								AuroraSettingsStartI2sLoopBackRsp(status_AuroraSettingsStartI2sLoopBack, handle);
							break;

						case 0x02:
							byte status_AuroraSettingsStopI2sLoopBack;
							message.Get(out status_AuroraSettingsStopI2sLoopBack); // 1
							if (AuroraSettingsStopI2sLoopBackRsp != null)
								AuroraSettingsStopI2sLoopBackRsp(status_AuroraSettingsStopI2sLoopBack, handle);
							break;

						case 0x03:
							byte status_AuroraSettingsStart;
							message.Get(out status_AuroraSettingsStart); // 1
							if (AuroraSettingsStartRsp != null)
								AuroraSettingsStartRsp(status_AuroraSettingsStart, handle);
							break;

						case 0x04:
							byte status_AuroraSettingsStop;
							message.Get(out status_AuroraSettingsStop); // 1
							if (AuroraSettingsStopRsp != null)
								AuroraSettingsStopRsp(status_AuroraSettingsStop, handle);
							break;

						case 0x05:
							byte status_AuroraSettingsEnableContinuousTx;
							message.Get(out status_AuroraSettingsEnableContinuousTx); // 1
							if (AuroraSettingsEnableContinuousTxRsp != null)
								AuroraSettingsEnableContinuousTxRsp(status_AuroraSettingsEnableContinuousTx, handle);
							break;

						case 0x06:
							byte status_AuroraSettingsDisableContinuousTx;
							message.Get(out status_AuroraSettingsDisableContinuousTx); // 1
							if (AuroraSettingsDisableContinuousTxRsp != null)
								AuroraSettingsDisableContinuousTxRsp(status_AuroraSettingsDisableContinuousTx, handle);
							break;

						case 0x07:
							byte status_AuroraSettingsWriteBdAddr;
							message.Get(out status_AuroraSettingsWriteBdAddr); // 1
							if (AuroraSettingsWriteBdAddrRsp != null)
								AuroraSettingsWriteBdAddrRsp(status_AuroraSettingsWriteBdAddr, handle);
							break;

						case 0x08:
							byte status_AuroraSettingsPreReadBdAddr;
							message.Get(out status_AuroraSettingsPreReadBdAddr); // 1
							if (AuroraSettingsPreReadBdAddrRsp != null)
								AuroraSettingsPreReadBdAddrRsp(status_AuroraSettingsPreReadBdAddr, handle);
							break;

						case 0x09:
							byte status_AuroraSettingsReadBdAddr;
							byte bdAddrType_AuroraSettingsReadBdAddr;
							byte[] bdAddr_AuroraSettingsReadBdAddr;
							message.Get(out status_AuroraSettingsReadBdAddr); // 1
							message.Get(out bdAddrType_AuroraSettingsReadBdAddr); // 1
							// The address is read as a fixed 6-byte block, so this reply is 1 + 1
							// + 6 = 8 bytes after the opcodes.
							message.Get(out bdAddr_AuroraSettingsReadBdAddr, 6); // 6
							if (AuroraSettingsReadBdAddrRsp != null)
								AuroraSettingsReadBdAddrRsp(status_AuroraSettingsReadBdAddr, bdAddrType_AuroraSettingsReadBdAddr, bdAddr_AuroraSettingsReadBdAddr, handle);
							break;

						case 0x0A:
							byte status_AuroraSettingsCommitRF3FrequencyTrim;
							message.Get(out status_AuroraSettingsCommitRF3FrequencyTrim); // 1
							if (AuroraSettingsCommitRF3FrequencyTrimRsp != null)
								AuroraSettingsCommitRF3FrequencyTrimRsp(status_AuroraSettingsCommitRF3FrequencyTrim, handle);
							break;

						case 0x0B:
							byte status_AuroraSettingsCommitDtmAutoTest;
							message.Get(out status_AuroraSettingsCommitDtmAutoTest); // 1
							if (AuroraSettingsCommitDtmAutoTestRsp != null)
								AuroraSettingsCommitDtmAutoTestRsp(status_AuroraSettingsCommitDtmAutoTest, handle);
							break;

						case 0x0C:
							byte status_AuroraSettingsSetGeckoDefaultParameters;
							message.Get(out status_AuroraSettingsSetGeckoDefaultParameters); // 1
							if (AuroraSettingsSetGeckoDefaultParametersRsp != null)
								AuroraSettingsSetGeckoDefaultParametersRsp(status_AuroraSettingsSetGeckoDefaultParameters, handle);
							break;

						case 0x0D:
							byte status_AuroraSettingsUpdatePaRegister;
							message.Get(out status_AuroraSettingsUpdatePaRegister); // 1
							if (AuroraSettingsUpdatePaRegisterRsp != null)
								AuroraSettingsUpdatePaRegisterRsp(status_AuroraSettingsUpdatePaRegister, handle);
							break;

						case 0x0E:
							byte status_AuroraSettingsSetGtlMode;
							message.Get(out status_AuroraSettingsSetGtlMode); // 1
							if (AuroraSettingsSetGtlModeRsp != null)
								AuroraSettingsSetGtlModeRsp(status_AuroraSettingsSetGtlMode, handle);
							break;

					}
					break;

				// Only command 0x00 is decoded in this group; any other command raises nothing.
				case 0x31: // BLE Control Commands
					switch (opcodeCommand)
					{
						case 0x00:
							byte status_BLEControlClearPairings;
							message.Get(out status_BLEControlClearPairings); // 1
							if (BLEControlClearPairingsRsp != null)
								BLEControlClearPairingsRsp(status_BLEControlClearPairings, handle);
							break;

					}
					break;

				// Commands 0x00 and 0x01 report version and compatibility. Commands 0x10 to 0x1E
				// report a status byte, some followed by a second byte named route, source, oble,
				// output or sampleRate. 0x1D is not listed and is ignored.
				case 0x26: // Aurora Audio Info and Control Commands
					switch (opcodeCommand)
					{
						case 0x00:
							byte major_AuroraAudioInfoVersion, minor_AuroraAudioInfoVersion;
							message.Get(out major_AuroraAudioInfoVersion); // 1
							message.Get(out minor_AuroraAudioInfoVersion); // 1
							if (AuroraAudioInfoVersionRsp != null)
								AuroraAudioInfoVersionRsp(major_AuroraAudioInfoVersion, minor_AuroraAudioInfoVersion, handle);
							break;

						case 0x01:
							// Three single bytes in order: the compatibility flag, then the
							// minimum major and minor version.
							byte versionCompatible_AuroraAudioInfoCompatibility, minMajor_AuroraAudioInfoCompatibility, minMinor_AuroraAudioInfoCompatibility;
							message.Get(out versionCompatible_AuroraAudioInfoCompatibility); // 1
							message.Get(out minMajor_AuroraAudioInfoCompatibility); // 1
							message.Get(out minMinor_AuroraAudioInfoCompatibility); // 1
							if (AuroraAudioInfoCompatibilityRsp != null)
								AuroraAudioInfoCompatibilityRsp(versionCompatible_AuroraAudioInfoCompatibility, minMajor_AuroraAudioInfoCompatibility, minMinor_AuroraAudioInfoCompatibility, handle);
							break;

						case 0x10:
							byte status_AuroraAudioAudioReset;
							message.Get(out status_AuroraAudioAudioReset); // 1
							if (AuroraAudioAudioResetRsp != null)
								AuroraAudioAudioResetRsp(status_AuroraAudioAudioReset, handle);
							break;

						case 0x11:
							byte status_AuroraAudioAudioSetupAudioInput, route_AuroraAudioAudioSetupAudioInput;
							message.Get(out status_AuroraAudioAudioSetupAudioInput); // 1
							message.Get(out route_AuroraAudioAudioSetupAudioInput); // 1
							if (AuroraAudioAudioSetupAudioInputRsp != null)
								AuroraAudioAudioSetupAudioInputRsp(status_AuroraAudioAudioSetupAudioInput, route_AuroraAudioAudioSetupAudioInput, handle);
							break;

						case 0x12:
							byte status_AuroraAudioAudioClearAudioInput;
							message.Get(out status_AuroraAudioAudioClearAudioInput); // 1
							if (AuroraAudioAudioClearAudioInputRsp != null)
								AuroraAudioAudioClearAudioInputRsp(status_AuroraAudioAudioClearAudioInput, handle);
							break;

						case 0x13:
							byte status_AuroraAudioAudioMixerOutConfig, route_AuroraAudioAudioMixerOutConfig;
							message.Get(out status_AuroraAudioAudioMixerOutConfig); // 1
							message.Get(out route_AuroraAudioAudioMixerOutConfig); // 1
							if (AuroraAudioAudioMixerOutConfigRsp != null)
								AuroraAudioAudioMixerOutConfigRsp(status_AuroraAudioAudioMixerOutConfig, route_AuroraAudioAudioMixerOutConfig, handle);
							break;

						case 0x14:
							byte status_AuroraAudioAudioPlay;
							message.Get(out status_AuroraAudioAudioPlay); // 1
							if (AuroraAudioAudioPlayRsp != null)
								AuroraAudioAudioPlayRsp(status_AuroraAudioAudioPlay, handle);
							break;

						case 0x15:
							byte status_AuroraAudioAudioMute;
							message.Get(out status_AuroraAudioAudioMute); // 1
							if (AuroraAudioAudioMuteRsp != null)
								AuroraAudioAudioMuteRsp(status_AuroraAudioAudioMute, handle);
							break;

						case 0x16:
							byte status_AuroraAudioAudioStartOutputI2S, source_AuroraAudioAudioStartOutputI2S;
							message.Get(out status_AuroraAudioAudioStartOutputI2S); // 1
							message.Get(out source_AuroraAudioAudioStartOutputI2S); // 1
							if (AuroraAudioAudioStartOutputI2SRsp != null)
								AuroraAudioAudioStartOutputI2SRsp(status_AuroraAudioAudioStartOutputI2S, source_AuroraAudioAudioStartOutputI2S, handle);
							break;

						case 0x17:
							byte status_AuroraAudioAudioStopOutputI2S;
							message.Get(out status_AuroraAudioAudioStopOutputI2S); // 1
							if (AuroraAudioAudioStopOutputI2SRsp != null)
								AuroraAudioAudioStopOutputI2SRsp(status_AuroraAudioAudioStopOutputI2S, handle);
							break;

						case 0x18:
							byte status_AuroraAudioAudioStartOutputOBLE, oble_AuroraAudioAudioStartOutputOBLE;
							message.Get(out status_AuroraAudioAudioStartOutputOBLE); // 1
							message.Get(out oble_AuroraAudioAudioStartOutputOBLE); // 1
							if (AuroraAudioAudioStartOutputOBLERsp != null)
								AuroraAudioAudioStartOutputOBLERsp(status_AuroraAudioAudioStartOutputOBLE, oble_AuroraAudioAudioStartOutputOBLE, handle);
							break;

						case 0x19:
							byte status_AuroraAudioAudioStopOutputOBLE;
							message.Get(out status_AuroraAudioAudioStopOutputOBLE); // 1
							if (AuroraAudioAudioStopOutputOBLERsp != null)
								AuroraAudioAudioStopOutputOBLERsp(status_AuroraAudioAudioStopOutputOBLE, handle);
							break;

						case 0x1A:
							byte status_AuroraAudioAudioStartOutputDDC, output_AuroraAudioAudioStartOutputDDC;
							message.Get(out status_AuroraAudioAudioStartOutputDDC); // 1
							message.Get(out output_AuroraAudioAudioStartOutputDDC); // 1
							if (AuroraAudioAudioStartOutputDDCRsp != null)
								AuroraAudioAudioStartOutputDDCRsp(status_AuroraAudioAudioStartOutputDDC, output_AuroraAudioAudioStartOutputDDC, handle);
							break;

						case 0x1B:
							byte status_AuroraAudioAudioStopOutputDDC;
							message.Get(out status_AuroraAudioAudioStopOutputDDC); // 1
							if (AuroraAudioAudioStopOutputDDCRsp != null)
								AuroraAudioAudioStopOutputDDCRsp(status_AuroraAudioAudioStopOutputDDC, handle);
							break;

						case 0x1C:
							byte status_AuroraAudioAudioSetSampleRate, sampleRate_AuroraAudioAudioSetSampleRate;
							message.Get(out status_AuroraAudioAudioSetSampleRate); // 1
							message.Get(out sampleRate_AuroraAudioAudioSetSampleRate); // 1
							if (AuroraAudioAudioSetSampleRateRsp != null)
								AuroraAudioAudioSetSampleRateRsp(status_AuroraAudioAudioSetSampleRate, sampleRate_AuroraAudioAudioSetSampleRate, handle);
							break;

						case 0x1E:
							byte status_AuroraAudioAudioSetOutputContent;
							message.Get(out status_AuroraAudioAudioSetOutputContent); // 1
							if (AuroraAudioAudioSetOutputContentRsp != null)
								AuroraAudioAudioSetOutputContentRsp(status_AuroraAudioAudioSetOutputContent, handle);
							break;

					}
					break;

			}
		}

		/// <summary>
		/// Builds a new stream holding only the group and command bytes read from the front of
		/// message. Any payload after them stays unread in message and is not copied. Unlike
		/// OnNautilusResponse, it does no dispatch, and an exception from GetByte is not caught
		/// here.
		/// </summary>
		protected override ByteStream OnNautilusEvent(ByteStream message)
		{
			ByteStream all = new ByteStream();
			byte opcodesGroup = message.GetByte();
			byte opcodesCommand = message.GetByte();
			all.Put(opcodesGroup);
			all.Put(opcodesCommand);

			return all;
		}
	}
}
