using System;
using System.Collections.Generic;
using Syrora.SoundStudio.Data.Observables;

namespace Syrora.SoundStudio.Data
{
    /// <summary>
    /// Scene container with a reverse lookup from a sound to the scenes that use it.
    /// </summary>
    public interface ISceneDataContainer : IDataContainer<ObservableScene>
    {
        /// <summary>
        /// Gets a collection of scenes that use a specific sound.
        /// </summary>
        /// <param name="soundId">Sound file ID.</param>
        /// <returns></returns>
        /// <remarks>
        /// Also checks background sounds and all of their references.
        /// </remarks>
        IEnumerable<ObservableScene> GetScenesUsingSound(Guid soundId);
    }
}
