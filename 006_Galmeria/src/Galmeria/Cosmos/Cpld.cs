/*
 * Runs CPLD flash programming and checks through protected abstract hooks that a subclass
 * implements. Every public operation except Attempts and Close passes the hook's bool result and
 * status byte to ValidateNautilus, which throws an IOException on failure. On a nonzero status, it
 * first asks CpldGetErrorCode for a numeric code. WriteFlash and VerifyFlash split a firmware
 * image into a program body and a trailing 4-byte USERCODE. The body moves in 256-byte blocks plus
 * one shorter final block, and progress is reported from 10 to 100. Writing calls pre-commands,
 * block writes, USERCODE write and post-commands in that order. Verifying calls open-for-read,
 * block reads, USERCODE read and close-after-read.
 */
using System;
using System.Linq;
using System.IO;

namespace Galmeria.Cosmos
{
    public abstract class Cpld : ICpld
    {
        #region LOCAL CONSTANTS
        /// <summary>
        /// 256 bytes per transfer. Both the write block buffer and the read length passed to
        /// CpldFlashRead use this size.
        /// </summary>
        private const UInt16 blockSize = 0x100;
        #endregion

        #region ABSTRACT FUNCTIONS
        /// <summary>
        /// ValidateNautilus reads each hook's false return as "No Nautilus response" and a nonzero
        /// status byte as a device error, so a subclass must report through that pair.
        /// </summary>
        protected abstract bool CpldOpen(out byte status);
        protected abstract bool CpldClose();
        protected abstract bool CpldWriteFlash(byte[] data, out byte status);
        protected abstract bool CpldFlashPreCommands(out byte status);
        protected abstract bool CpldFlashPostCommands(out byte status);
        protected abstract bool CpldGetErrorCode(out byte errorcode);
        protected abstract bool CpldFlashOpenForRead(out byte errorcode);
        protected abstract bool CpldFlashRead(UInt32 Offset, UInt16 length, out byte[] data, out byte status);
        protected abstract bool CpldFlashCloseAfterRead(out byte errorcode);
        protected abstract bool CpldIdentify(out byte[] data, out byte address, out byte status);
        protected abstract bool CpldReadAttempts(out UInt32 data);
        protected abstract bool CpldFlashProgramDone(out byte status);
        protected abstract bool CpldWriteUserCode(byte[] data, out byte status);
        protected abstract bool CpldReadUserCode(out byte[] data, out byte status);
        public abstract void ReconnectNotification();
        #endregion

        #region COSMON FUNCTIONS
        /// <summary>
        /// Returns normally only when the hook responded and status is 0. Codes 0 to 23 each map to
        /// their own message; any higher code gets a generic message, and a failed error-code fetch
        /// gets its own. Every failure path throws IOException.
        /// </summary>
        protected void ValidateNautilus(bool nautilusStatus, byte status)
        {
            if (nautilusStatus == false) throw new IOException("No Nautilus response");
            else
            {
                if (status != 0)
                {
                    byte errorcode;

                    if (CpldGetErrorCode(out errorcode) == false)
                    {
                        throw new IOException("CPLD Nautilus error, but error code was not found. This is unexpected.");
                    }
                    else
                    {
                        switch (errorcode)
                        {
                            case 0: throw new IOException("CPLD Nautilus unknown error");
                            case 1: throw new IOException("CPLD Nautilus could not open driver");
                            case 2: throw new IOException("CPLD Nautilus could not find CPLD");
                            case 3: throw new IOException("CPLD Nautilus programming command failed");
                            case 4: throw new IOException("CPLD Nautilus read device id failed");
                            case 5: throw new IOException("CPLD Nautilus failure status after erase NVCM");
                            case 6: throw new IOException("CPLD Nautilus programming interface not enabled");
                            case 7: throw new IOException("CPLD Nautilus programming inititialization general error");
                            case 8: throw new IOException("CPLD Nautilus flash write failed");
                            case 9: throw new IOException("CPLD Nautilus programming finalization failed");
                            case 10: throw new IOException("CPLD Nautilus could not open for CPLD read");
                            case 11: throw new IOException("CPLD Nautilus could not perform CPLD read");
                            case 12: throw new IOException("CPLD Nautilus close after read flash failed");
                            case 13: throw new IOException("CPLD Nautilus read busy flag failed");
                            case 14: throw new IOException("CPLD Nautilus erase NVCM failed");
                            case 15: throw new IOException("CPLD Nautilus reset feature row failed");
                            case 16: throw new IOException("CPLD Nautilus write feature row failed");
                            case 17: throw new IOException("CPLD Nautilus erase SRAM failed");
                            case 18: throw new IOException("CPLD Nautilus disable interface failed");
                            case 19: throw new IOException("CPLD Nautilus bypass failed");
                            case 20: throw new IOException("CPLD Nautilus reset configuration address failed");
                            case 21: throw new IOException("CPLD Nautilus read feature row failed");
                            case 22: throw new IOException("CPLD Nautilus write feature bits failed");
                            case 23: throw new IOException("CPLD Nautilus read feature bits failed");
                            default: throw new IOException("CPLD error with number that is not known in Nautilus");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// data must hold at least 4 bytes, and data.Length - 4 must be a multiple of 16; otherwise
        /// the method throws before any device call. For example, a 788-byte image gives a 784-byte
        /// body and 784 % 256 = 16, so blocks are written at offsets 0, 256 and 512, followed by a
        /// 16-byte final block at 768.
        /// </summary>
        public void WriteFlash(byte[] data, ProgressDelegate ProgressFunction)
        {
            byte status;
            bool nautilusStatus;

            // The same 256-byte buffer is refilled and passed to CpldWriteFlash for every full
            // block.
            byte[] blockData = new byte[blockSize];

            // Strip the 4 bytes at the end of the firmware file. They are (can be) used as USERCODE
            int progDataLength = data.Length - 4;
            byte[] progData = new byte[progDataLength];
            byte[] userCodeData = new byte[4];
            Array.Copy(data, progData, progDataLength);
            Array.Copy(data, data.Length - 4, userCodeData, 0, 4);

            if ((progData.Length % 16) != 0) throw new IOException("Number of bytes to be flashed is not a multiple of 16");

            nautilusStatus = CpldFlashPreCommands(out status);
            ValidateNautilus(nautilusStatus, status);
            // 10 marks the pre-commands as done. The block loop spreads progress over 10 to 90.
            ProgressFunction(10);

            UInt32 length = (UInt32)(progData.Length % blockSize); // residue
            UInt32 lengthLoop = (UInt32)(progData.Length - length);

            for (UInt32 i = 0; i < lengthLoop; i += blockSize)
            {
                Array.Copy(progData, (Int64)i, blockData, 0, blockSize);
                nautilusStatus = CpldWriteFlash(blockData, out status);
                ValidateNautilus(nautilusStatus, status);
                // Progress is taken from the block's start offset before the write. For a
                // 1024-byte body, i = 512 gives 512/1024 * 80 + 10 = 50, and the last full block
                // reports below 90.
                ProgressFunction((Int32)((((Single)i / (Single)progData.Length) * 80.0) + 10));
            }

            if (length > 0)
            {
                // The final block gets an array of exactly the leftover size, not padded to 256,
                // and no progress is reported for it.
                byte[] blockResData = new byte[length];
                Array.Copy(progData, (Int64)lengthLoop, blockResData, 0, length);

                nautilusStatus = CpldWriteFlash(blockResData, out status);
                ValidateNautilus(nautilusStatus, status);
            }

            // Directly after the flash, also define USERCODE from the last 4 bytes. This is just a sign that the firmware
            // is flashed but with multiple parts and large files this can also mean that not all parts have been flashed.
            // To increase reliability, no watchdog reset is done here but manual power has to be provided.
            nautilusStatus = CpldWriteUserCode(userCodeData, out status);
            // The USERCODE is written only after every body block has succeeded and before the
            // post-commands. A failure anywhere earlier throws first, so no USERCODE is written.
            ValidateNautilus(nautilusStatus, status);

            nautilusStatus = CpldFlashPostCommands(out status);
            ValidateNautilus(nautilusStatus, status);

            ProgressFunction(100);
        }

        /// <summary>
        /// Compares Size bytes of readData with memData starting at memDataOffset. readData must
        /// hold at least Size bytes. The first difference throws, with its absolute offset in the
        /// body.
        /// </summary>
        private void VerifyRange(byte[] memData, UInt32 memDataOffset, byte[] readData, UInt32 Size)
        {
            for (UInt32 j = 0; j < Size; j++)
            {
                if (memData[memDataOffset + j] != readData[j])
                {
                    throw new IOException("CPLD Verification error with byte at position: " + (memDataOffset + j));
                }
            }
        }

        /// <summary>
        /// Splits and checks the image the same way as WriteFlash, then reads the body back in the
        /// same block layout. It compares each block, and finally compares the 4-byte USERCODE
        /// against the last 4 bytes of data.
        /// </summary>
        public void VerifyFlash(byte[] data, ProgressDelegate ProgressFunction)
        {
            byte status;
            bool nautilusStatus;

            byte[] blockData = new byte[blockSize];

            // Strip the 4 bytes at the end of the firmware file. They are (can be) used as USERCODE
            int progDataLength = data.Length - 4;
            byte[] progData = new byte[progDataLength];
            byte[] expectedUserCodeData = new byte[4];
            byte[] userCodeData = new byte[4];
            Array.Copy(data, progData, progDataLength);
            Array.Copy(data, data.Length - 4, expectedUserCodeData, 0, 4);

            if ((progData.Length % 16) != 0) throw new IOException("Number of bytes to be compared is not a multiple of 16");

            nautilusStatus = CpldFlashOpenForRead(out status);
            ValidateNautilus(nautilusStatus, status);
            ProgressFunction.Invoke(10);

            // Same split as WriteFlash. For a 784-byte body, three full blocks are read, then a
            // 16-byte read at offset 768.
            UInt32 long_blocklength = (UInt32)(progData.Length) % blockSize; // residue
            UInt32 long_length = (UInt32)(progData.Length) - long_blocklength;

            for (UInt32 i = 0; i < long_length; i += blockSize)
            {
                nautilusStatus = CpldFlashRead(i, blockSize, out blockData, out status);
                ValidateNautilus(nautilusStatus, status);

                VerifyRange(progData, i, blockData, blockSize);

                // Here progress divides by data.Length, the body plus 4, rather than the body
                // length. For a 1028-byte image, i = 512 gives about 49.8, which the cast
                // truncates to 49.
                ProgressFunction.Invoke((Int32)((((Single)i / (Single)(data.Length)) * 80) + 10));
            }

            if (long_blocklength > 0)
            {
                // The leftover is always below 256, so the cast to ushort keeps its value.
                nautilusStatus = CpldFlashRead(long_length, (ushort)long_blocklength, out blockData, out status);
                ValidateNautilus(nautilusStatus, status);

                VerifyRange(progData, long_length, blockData, long_blocklength);
            }

            nautilusStatus = CpldReadUserCode(out userCodeData, out status);
            ValidateNautilus(nautilusStatus, status);
            // The comparison is byte by byte over 4 bytes, and userCodeData must hold at least 4.
            // The exception text lists the bytes read and the bytes expected as decimal numbers.
            for (int i = 0; i < 4; i++)
            {
                if (userCodeData[i] != expectedUserCodeData[i])
                {
                    throw new IOException("CPLD USERCODE verification error. Read: " + userCodeData[0] + " " + userCodeData[1] + " " + userCodeData[2] + " " + userCodeData[3] +
                        "Expected: " + expectedUserCodeData[0] + " " + expectedUserCodeData[1] + " " + expectedUserCodeData[2] + " " + expectedUserCodeData[3]);
                }
            }

            nautilusStatus = CpldFlashCloseAfterRead(out status);
            ValidateNautilus(nautilusStatus, status);

            ProgressFunction.Invoke(100);
        }

        /// <summary>
        /// The hook's outputs pass straight through after validation. A failure throws instead of
        /// returning data.
        /// </summary>
        public void Identify(out byte[] data, out byte address)
        {
            byte status;
            bool nautilusStatus;

            nautilusStatus = CpldIdentify(out data, out address, out status);
            ValidateNautilus(nautilusStatus, status);
        }

        /// <summary>
        /// Neither the bool result nor any status is checked, so this never throws through
        /// ValidateNautilus. data holds whatever the hook set.
        /// </summary>
        public void Attempts(out UInt32 data)
        {
            // Ignore for the time.
            CpldReadAttempts(out data);
        }

        public void FlashProgramDone()
        {
            byte status;
            bool nautilusStatus;
            nautilusStatus = CpldFlashProgramDone( out status);
            ValidateNautilus(nautilusStatus, status);
        }

        /// <summary>
        /// Performs the same USERCODE read as the end of VerifyFlash, without a comparison.
        /// </summary>
        public void Version(out byte[] data)
        {
            // NOTE: this returns USERCODE
            byte status;
            bool nautilusStatus;

            nautilusStatus = CpldReadUserCode(out data, out status);
            ValidateNautilus(nautilusStatus, status);
        }

        public void Open()
        {
            byte status;
            bool nautilusStatus;
            nautilusStatus = CpldOpen(out status);
            ValidateNautilus(nautilusStatus, status);
        }

        /// <summary>
        /// The result of CpldClose is ignored, so closing never throws through ValidateNautilus.
        /// </summary>
        public void Close()
        {
            CpldClose();
        }

        #endregion
    }
}
