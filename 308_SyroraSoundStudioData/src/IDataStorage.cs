/*
 * A storage abstraction that exposes one unified data repository instance.
 */
namespace Syrora.SoundStudio.Data
{
    public interface IDataStorage
    {
        IUnifiedDataRepository UnifiedDataRepository { get; }
    }
}
