using System.IO;
using Syrora.SoundStudio.Data.Observables;

namespace Syrora.SoundStudio.Data
{
    /// <summary>
    /// Sound container whose store also imports the audio file contents.
    /// </summary>
    public interface ISoundDataContainer : IDataContainer<ObservableSound>
    {
        /// <summary>
        /// Saves an observable sound to the proper location
        /// inside the repository and adds a truncated copy
        /// to the sound collection.
        /// </summary>
        /// <param name="sound">A sound from editor window.</param>
        /// <param name="audioStream">Audio file being imported.</param>
        /// <remarks>
        /// The observable might not be the same as the one currently
        /// in the repository since there can be concurrent editing
        /// of the same file and data consistency is required.
        /// </remarks>
        void Store(ObservableSound sound, Stream audioStream);
    }
}
