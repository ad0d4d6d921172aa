using System;

namespace Syrora.SoundStudio.Data.PlayerInterfaces
{
    /// <summary>
    /// An interface that encapsulates reading from an arbitrary buffer.
    /// </summary>
    public interface ISoundBuffer
    {
        /// <summary>
        /// Emitted when buffer has been reset because underlying
        /// provider has changed. Should not be used as an indication
        /// of playing having stopped since in case there is a minor
        /// failure this event will be emitted instead of an end event.
        /// </summary>
        event EventHandler BufferReset;

        /// <summary>
        /// Length of the sound in blocks.
        /// </summary>
        int BufferLength { get; }

        /// <summary>
        /// Reads the required number of bytes from the sound buffer.
        /// </summary>
        /// <param name="srcOffset">First block to read (logical).</param>
        /// <param name="dstOffset">First block to write in the output (logical).</param>
        /// <param name="count">Number of blocks to read.</param>
        /// <param name="output">Multichannel output buffer.</param>
        /// <param name="loop">If set, the buffer loops at the end.</param>
        /// <returns>Number of blocks written (physical).</returns>
        int Read(int srcOffset, int dstOffset, int count, float[] output, bool loop = true);

        /// <summary>
        /// Resets the buffers and any internal structures and buffers
        /// that need to be reset before playing new sound.
        /// </summary>
        void Reset();
    }
}
