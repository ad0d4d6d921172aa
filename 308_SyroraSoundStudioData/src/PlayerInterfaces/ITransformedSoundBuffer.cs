namespace Syrora.SoundStudio.Data.PlayerInterfaces
{
    /// <summary>
    /// A sound buffer that can change its length and return
    /// the original one.
    /// </summary>
    public interface ITransformedSoundBuffer : ISoundBuffer
    {
        /// <summary>
        /// The length of the real sound length that can be set
        /// to a higher value than original.
        /// </summary>
        new int BufferLength { set; }

        /// <summary>
        /// Length of the sound before transformation.
        /// </summary>
        int OriginalLength { get; }
    }
}
