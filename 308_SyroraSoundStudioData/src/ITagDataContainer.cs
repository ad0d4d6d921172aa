using System.Collections.Generic;
using Syrora.SoundStudio.Data.Observables;

namespace Syrora.SoundStudio.Data
{
    /// <summary>
    /// Tag container that can split tags into regular and feature collections.
    /// </summary>
    public interface ITagDataContainer : IDataContainer<ObservableTag>
    {
        /// <summary>
        /// Gets all tags that denote regular collections.
        /// </summary>
        /// <returns></returns>
        IReadOnlyCollection<ObservableTag> GetAllRegular();

        /// <summary>
        /// Gets all tags that denote feature collections.
        /// </summary>
        /// <returns></returns>
        IReadOnlyCollection<ObservableTag> GetAllFeature();
    }
}
