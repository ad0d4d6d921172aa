/*
 * The data container for backgrounds, with no members beyond IDataContainer.
 */
using Syrora.SoundStudio.Data.Observables;

namespace Syrora.SoundStudio.Data
{
    public interface IBackgroundDataContainer : IDataContainer<ObservableBackground>
    {
    }
}
