/*
 * Hands out a disposable accessor to a valid sound buffer.
 */
namespace Syrora.SoundStudio.Data.PlayerInterfaces
{
    public interface ISoundBufferAccessor
    {
        IVolatileValueAccessor<ISoundBuffer> EnsureValid();
    }
}
