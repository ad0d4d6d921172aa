using Syrora.SoundStudio.Data.Observables.Audio;
using Syrora.SoundStudio.Data.Observables.Hcp;

namespace Syrora.SoundStudio.Data
{
    /// <summary>
    /// A common data repository interface for properties
    /// that are singular in nature and not user-defined
    /// as a collection of items (such as HCP configuration).
    /// </summary>
    public interface IUnifiedDataRepository : IDataRepository
    {
        /// <summary>
        /// A unified data container for HCP configuration data.
        /// </summary>
        ObservableHcpData HcpData { get; }

        /// <summary>
        /// A unified data container for audio configuration data.
        /// </summary>
        ObservableAudioData AudioData { get; }

        /// <summary>
        /// Saves the HCP data to its proper place in the repository.
        /// </summary>
        void StoreHcpData();

        /// <summary>
        /// Saves the audio configuration data to its proper place. in the repository
        /// </summary>
        void StoreAudioData();
    }
}
