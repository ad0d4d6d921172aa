using System;

namespace Galmeria.Cosmos
{
    /// <summary>
    /// The firmware interface for reading and writing to the proces' flash. 
    /// </summary>
    public interface ICpld
    {
        /// <summary>
        /// Open before the flash operations and Close afterwards; ReconnectNotification follows a
        /// link re-establishment.
        /// </summary>
        void Open();
        void Close();
        void ReconnectNotification();

        /// <summary>
        /// ProgressFunction receives progress while the data are written or verified.
        /// </summary>
        void WriteFlash(Byte[] data, ProgressDelegate ProgressFunction);
        void VerifyFlash(Byte[] data, ProgressDelegate ProgressFunction);
        void Identify(out Byte[] data, out Byte address);
        void Attempts(out UInt32 data);
        /// <summary>
        /// Signals the end of programming once the write and verify steps have run.
        /// </summary>
        void FlashProgramDone();
        void Version(out Byte[] data);
    }

}
