using Syrora.SoundStudio.Localization;

namespace Syrora.SoundStudio.Data.PlayerInterfaces
{
    /// <summary>
    /// Cache keyed by localized audio Uri.
    /// </summary>
    public interface ISoundBufferCache
    {
        /// <summary>
        /// Gets a sound buffer from cache if it already exists,
        /// otherwise creates a new one and adds it to the cache.
        /// </summary>
        /// <param name="audioUri">Audio file URI.</param>
        /// <returns></returns>
        /// <remarks>
        /// Do not hold onto the sound buffers for too long since
        /// repository will have to access files in order to update
        /// the buffers. Use only when playing.
        /// </remarks>
        ISoundBufferAccessor GetSoundBufferFor(ILocalized<System.Uri> audioUri);

        /// <summary>
        /// Removes a sound buffer from the cache.
        /// </summary>
        /// <param name="audioUri">Audio file URI.</param>
        void RemoveSoundBuffer(ILocalized<System.Uri> audioUri);
    }
}
