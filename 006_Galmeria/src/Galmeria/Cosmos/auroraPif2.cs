/*
 * Implements PIF2 operations for an Aurora target on top of abstract Pif2 primitives supplied by a
 * derived class: run-mode control, ID and status reads, RAM and NVRAM transfers, and clearing the
 * operation queue. Each public method calls a primitive, then passes its bool result and status
 * byte to a validator. The validator throws an IOException carrying a readable description from
 * pif2Status. RAM and NVRAM transfers are split into 256-byte blocks and report progress through
 * an optional BackgroundWorker. NVRAM writes retry a failing block before giving up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using CosmosInterfaces;
using System.ComponentModel;

namespace Galmeria.Cosmos
{
    /// <summary>
    /// AuroraPif2 implements the PIF2 protocol
    /// </summary>
    public abstract class AuroraPif2 : IAuroraPif2 
    {
		#region PIF2 Protocol Abstraction
		/// <summary>
		/// Descriptions of PIF2 status codes. GetPif2StatusDescription looks codes up after
		/// clearing bit 7, so 1 and 0x81 share an entry.
		/// </summary>
		protected Dictionary<byte, string> pif2Status = new Dictionary<byte, string>() {
			{	0, "Success"                                       },
			{	1, "CRC error in header reported by Aurora device" },
			{	2, "CRC error in payload reported by Aurora device"},
			{	3, "Tried using protocol which the MCU has not yet enabled"},
			{	4, "Unsupported bit pattern specified in header"},
			{	5, "Error when configuring route."},
			{	6, "Invalid payload length vs. transfer mode (ie. last bytes of payload not written)"},
			{	7, "Invalid address vs. transfer mode"},
			{	8, "Control processor has not responded to PIF FW command within timeout"},
			{	9, "Too long time between bytes on I2C"},
			{	10, "Unexpected nack during read command"},
			{	11, "PIF2 FW Read/Write command requests more bytes transferred than size of transmit/receive buffer" },
			{	12, "There is no status of previous command to report. Happens if PIF2 Read Status command is the first command after reset" },
			{	13, "Error verifying the parity of the reset command. Reset was not issued." },
			{	20, "Unspecified error" },
			{	100, "PIF2 interface not opened on MCU" },
			{	101, "No I2C ACK from Aurora device" },
			{	102, "CRC error in message received from Aurora device" },
			{	103, "PIF2.FW sequence error" },
			{	104, "PIF2.FW timeout limit exceeded" },
			{	105, "PIF2.FW operation status was not OK." },
		};
		protected string GetPif2StatusDescription(byte status)
		{
			// Exactly 0x80 is reported on its own as a sticky error. Any other value with bit 7
			// set loses that bit, so 0x81 becomes 1 and reads as a header CRC error.
			if (status == 0x80) return "(Sticky error)";
			status &= 0x7F;
			if (pif2Status.ContainsKey(status)) return pif2Status[status];
			return "Unknown error";
		}
		protected abstract bool Pif2Open(out byte status);
		protected abstract bool Pif2Close();
		protected abstract bool Pif2ControlCommand(
			byte command,
			byte boot,
			out byte status
			);
		protected abstract bool Pif2GetTargetParams(
			out byte status,
			out ushort cyclicMemSize,
			out byte nSequences,
			out ushort scratchpadSize,
			out ushort txBufferSize,
			out ushort rxBufferSize
			);
		protected abstract bool Pif2GetFileInfo(
			ushort file,
			out byte status,
			out byte type,
			out ushort size,
			out uint address
			);
		protected abstract bool Pif2GetFileSystemInfo(
			out byte status,
			out byte version,
			out byte revision,
			out ushort files,
			out byte nvramSize,
			out byte pageSize
			);
		protected abstract bool Pif2CheckFileCrc(
			ushort file,
			out byte status
			);
		protected abstract bool Pif2GetId(
            out byte status,
			out byte[] data
			);
		protected abstract bool Pif2GetStatus(
			out byte status,
			out byte pif2Status
			);
		protected abstract bool Pif2ReadNvramRaw(
			uint address,
			ushort length,
			out byte status,
			out byte[] data
			);
		protected abstract bool Pif2WriteNvramRaw(
			uint address,
			ushort length,
			byte[] data,
			out byte status
			);
		protected abstract bool Pif2ReadRam(
			byte routeLength,
			byte[] route,
			ushort offset,
			ushort length,
			out byte status,
			out byte[] data
			);
		protected abstract bool Pif2WriteRam(
			byte routeLength,
			byte[] route,
			ushort offset,
			ushort length,
			byte[] data,
			out byte status
			);
		protected abstract bool Pif2ClearOpQueue(out byte status);
		protected abstract bool Pif2GetLastFwOpStatus(out byte status);
		public abstract void Reset();
		/// <summary>
		/// Any nonzero status throws with its description and its raw code.
		/// </summary>
		protected void ValidateNautilusPif2(bool nautilusStatus, byte status)
		{
			if (!nautilusStatus) throw new IOException("No Nautilus response");
			if (status != 0) throw new IOException("PIF2 error:" + GetPif2StatusDescription(status) + " (status code " + status + ")");
		}

		/// <summary>
		/// Works like ValidateNautilusPif2, but first tries to get a more specific cause for codes
		/// 101 and 105. Every nonzero status still ends in an exception.
		/// </summary>
		protected void ValidateNautilusPif2Ex(bool nautilusStatus, byte status)
		{
			if (!nautilusStatus) throw new IOException("No Nautilus response");
			if (status != 0)
			{
				if (status == 101) {
					// When PIF2.FW is trying to initialize it will often still be busy
					// handling PIF1+ traffic. There is no reasonable way to solve
					// that issue from Aurora, so we double-check the status by
					// querying the status of the target
					byte targetStatus;
					byte pif2Status;
					// Pif2GetStatus writes the transport status to its first out argument and the
					// target's status to its second, so the local pif2Status holds the transport
					// result here. If that query succeeds, the target's code replaces 101 in the
					// message; otherwise 101 is kept.
					nautilusStatus = Pif2GetStatus(out pif2Status, out targetStatus);
					if (nautilusStatus && pif2Status == 0) {
						status = targetStatus;
					}
				} else if (status == 105) {  //Operation status not OK
					// When the last-operation query answers, its code is thrown directly. If the
					// query fails, the general message below quotes whatever that call left in
					// status.
					if (Pif2GetLastFwOpStatus(out status))
					{
						throw new IOException("PIF2.FW operation returned error code " + status);
					}
				}
				throw new IOException("PIF2 error:" + GetPif2StatusDescription(status) + " (status code " + status + ")");
			}
		}

		/// <summary>
		/// Unlike the PIF2 validators, this check compares against the given expected value, and
		/// its message carries only the raw number, with no description.
		/// </summary>
		protected void ValidateNautilus(bool nautilusStatus, byte status, byte expected)
		{
			if (!nautilusStatus) throw new IOException("No Nautilus response");
			if (status != expected) throw new IOException("Nautilus status " + status);
		}

		/// <summary>
		/// Get the PIF2 message size supported by the DigRF interface.
		/// If the PIF1 interface returns 0 the maximum message size can be
		/// obtained from PIF2 I2C_ADDR_ADDR register.
		/// The returned size is the maximum size of the payload - the maximum
		/// message length on the wire is this value + 8 (5bytes header and
		/// 3 bytes opcode and length)
		/// </summary>
		protected abstract UInt16 MessageSize { get; }
		#endregion
		#region AuroraPif2Protocol

		/// <summary>
		/// Resume normal operation from ROM
		/// </summary>
		public void RunFromRom()
		{
			byte status;
			// The three run methods all send control command 2 and differ only in the boot
			// argument.
			bool nautilusStatus = Pif2ControlCommand(2, 1, out status);
			ValidateNautilusPif2Ex(nautilusStatus, status);
		}

		/// <summary>
		/// Resume normal operation from Ram
		/// </summary>
		public void RunFromRam()
		{
			byte status;
			bool nautilusStatus = Pif2ControlCommand(2, 5, out status);
			ValidateNautilusPif2Ex(nautilusStatus, status);
		}

		/// <summary>
		/// Resume normal operation from NvRam
		/// </summary>
		public void RunFromNvRam()
		{
			byte status;
			bool nautilusStatus = Pif2ControlCommand(2, 0, out status);
			ValidateNautilusPif2Ex(nautilusStatus, status);
		}

		/// <summary>
		/// Read the target Id
		/// </summary>
		public byte[] GetId()
		{
			byte statusI;
			byte[] data;
            bool nautilusStatus = Pif2GetId(out statusI, out data);
            // Uses the plain validator, so a 101 or 105 status is reported without the follow-up
            // queries.
            ValidateNautilusPif2(nautilusStatus, statusI);
			return data;
		}

		public void GetStatus(out byte pif2Status, out string description)
		{
			byte nautilusStatus;
			// The first out value is the transport status, and only it is validated. The second is
			// the target's PIF2 status, which is returned with its description even when nonzero.
			bool status = Pif2GetStatus(out nautilusStatus, out pif2Status);
			ValidateNautilusPif2(status, nautilusStatus);
			
			description = GetPif2StatusDescription(pif2Status);
		}

		/// <summary>
		/// Writes in 256-byte blocks at offset, offset+256 and so on, so 600 bytes go out as 256,
		/// 256 and 88. The last block reuses msgBuffer, leaving bytes past nBytes from the previous
		/// block, but only nBytes is passed as the length. Progress is reported once, as 100, after
		/// all blocks.
		/// </summary>
		public void WriteRam(byte[] route, UInt16 offset, byte[] data, BackgroundWorker Worker)
		{
			byte status;
			UInt16 blocksize = 256;
			byte[] msgBuffer = new byte[blocksize];
			for (UInt32 i = 0; i < data.Length; i+= blocksize)
			{
				UInt16 nBytes = blocksize;
				if ((i + nBytes) > data.Length)
				{
					nBytes = (UInt16)(data.Length - i);
				}
				Array.Copy(data, i, msgBuffer, 0, nBytes);
				
				bool nautilusStatus = Pif2WriteRam(
					(byte)route.Length,
					route,
					(UInt16)(offset + i),
					nBytes,
					msgBuffer,
					out status
					);
				ValidateNautilusPif2Ex(nautilusStatus, status);
			}
			if (Worker != null) Worker.ReportProgress(100);
		}

		/// <summary>
		/// Reads in 256-byte blocks into a buffer of length bytes, copying only nBytes from each
		/// reply, so a length of 300 gives reads of 256 and 44. A length of 0 returns an empty
		/// array without any reads.
		/// </summary>
		public byte[] ReadRam(byte[] route, UInt16 offset, UInt16 length, BackgroundWorker Worker)
		{
			byte status = 0;

			UInt16 blocksize = 256;

			byte[] data;
			byte[] buffer = new byte[length];
			for (int i = 0; i < length;)
			{
				UInt16 nBytes = blocksize;
				if (i + nBytes > length)
				{
					nBytes = (UInt16)(length - i);
				}
				bool nautilusStatus = Pif2ReadRam(
					(byte)route.Length,
					route,
					(UInt16)(offset + i),
					nBytes,
					out status,
					out data
					);
				ValidateNautilusPif2Ex(nautilusStatus, status);
				
				Array.Copy(data, 0, buffer, i, nBytes);
				i += blocksize;
			}
			if (Worker != null) Worker.ReportProgress(100);
			return buffer;
		}

		public void WriteNvRam(byte[] buffer, uint address, BackgroundWorker Worker)
		{
			// Passes Progress 0 and a TotalSize equal to the buffer length, so the reported
			// percentages cover only this buffer. An empty buffer writes nothing and reports
			// nothing.
			WriteNvram(address, buffer, Worker, 0, (uint)buffer.Length);
		}
		
		private void WriteNvram(uint Address, byte[] buffer, BackgroundWorker Worker, uint Progress, uint TotalSize)
        {
            byte status, unknownByte;
			UInt16 cyclicMemSize, scratchpadSize, txBufferSize, rxBufferSize;
			// The target parameters are read first, and if that query fails nothing is written.
			bool nautilusStatus = Pif2GetTargetParams(out status, out cyclicMemSize, out unknownByte, out scratchpadSize, out txBufferSize, out rxBufferSize);
			ValidateNautilusPif2Ex(nautilusStatus, status);
            
			UInt16 blocksize = 256;
			int reportCount = 0;
            
			byte[] msgBuffer = new byte[blocksize];
			UInt32 n = 0;
			// The count is reset to 3 after each successful block, so only three failures in a row
			// on the same block abort the write.
			UInt16 timeoutCount = 3;	//number of accepted timeouts per block
			while(n < buffer.Length)
			{
				UInt32 nBytes = (uint)buffer.Length - n;
				if (nBytes > blocksize) nBytes = blocksize;
				for (int i = 0; i < nBytes; i++) msgBuffer[i] = buffer[n + i];
				
				nautilusStatus = Pif2WriteNvramRaw(Address + n, (UInt16)nBytes, msgBuffer, out status);
				// A failed block is retried without advancing n. Fail, fail, success takes the
				// count from 3 to 2 to 1 and then resets it. A third failure in a row brings it to
				// 0, and the validator throws, since it always throws for a false result or a
				// nonzero status.
				if (!nautilusStatus || status != 0)
				{
					timeoutCount--;
					if (timeoutCount <= 0)
					{
						ValidateNautilusPif2Ex(nautilusStatus, status);
					}
				}
				else
				{
					timeoutCount = 3;
					n += nBytes;
					// Progress is reported after every 12th successful block: the check sees 0
					// through 10 on the first eleven blocks and 11 on the twelfth. Writing 12
					// blocks of 256 from a 6144-byte buffer gives 100*3072/6144 = 50.
					if (reportCount++ > 10)
					{
						reportCount = 0;
						if (Worker != null) Worker.ReportProgress((int)(100 * (Progress + n) / (TotalSize)));
					}
				}
			}
		}

		public byte[] ReadNvRam(UInt32 start, UInt32 length, BackgroundWorker Worker)
		{
			byte status;
			byte[] data;
			byte[] buffer = new byte[length];

			UInt16 blocksize = 256;
			
			UInt32 lastReport = 0;
			for (UInt32 n = 0; n < length; n += blocksize)
			{
				UInt16 nBytes = blocksize;
				if (n + nBytes > buffer.Length) nBytes = (UInt16)(buffer.Length - n);
				bool nautilusStatus = Pif2ReadNvramRaw(start + n, nBytes, out status, out data);
				ValidateNautilusPif2Ex(nautilusStatus, status);

				for (int i = 0; i < nBytes; i++) buffer[n + i] = data[i];

				// Reports once n is more than 0xA00 bytes past the last report. With 256-byte
				// blocks the first report comes at n = 2816 and the next at 5632, and 100 is
				// reported after the loop.
				if (lastReport + 0xA00 < n)
				{
					lastReport = n;
					if (Worker != null) Worker.ReportProgress((int)(100 * lastReport / length));
				}
			}
			if (Worker != null) Worker.ReportProgress(100);
			return buffer;
		}

		public byte[] ReadNvRam(BackgroundWorker Worker)
		{
            byte status, version, revision, nvramSize, pageSize;
            UInt16 files;
            bool nautilusStatus = Pif2GetFileSystemInfo(out status, out version, out revision, out files, out nvramSize, out pageSize);
            ValidateNautilusPif2Ex(nautilusStatus, status);
			// The NVRAM size is taken as a power of two, so an nvramSize of 16 reads 65536 bytes
			// starting at address 0.
			return ReadNvRam(0, (UInt32)(1 << nvramSize), Worker);
		}
		
		/// <summary>
		/// Clear the PIF2 routine operation queue
		/// </summary>
		public void ClearOpQueue()
		{
			byte status;
			bool nautilusStatus = Pif2ClearOpQueue(out status);
			ValidateNautilusPif2Ex(nautilusStatus, status);
		}

		/// <summary>
		/// Open interface to the PIF2 target
		/// </summary>
		public void Open()
		{
			byte status;
			bool nautilusStatus = Pif2Open(out status);
			// Open checks only for a transport status of 0 and gives no PIF2 description on
			// failure.
			ValidateNautilus(nautilusStatus, status, (byte)0);
		}

		public void Close()
        {
            // The bool result is not checked, so a failed close raises no exception here.
            Pif2Close();
        }
		#endregion
    }
}
