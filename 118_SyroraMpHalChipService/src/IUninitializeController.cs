/*
 * Exposes a single parameterless Uninitialize call, which IStateChange also extends.
 */
namespace Syrora.MpHal.ChipService
{
    public interface IUninitializeController
    {
        void Uninitialize();
    }
}
