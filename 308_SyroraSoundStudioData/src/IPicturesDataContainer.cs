/*
 * The data container for pictures, adding nothing to IDataContainer.
 */
using Syrora.SoundStudio.Data.Observables;

namespace Syrora.SoundStudio.Data
{
    public interface IPicturesDataContainer : IDataContainer<ObservablePicture>
    {
    }
}
