/*
 * Contracts for storing, updating, listing and deleting sounds and for checking duplicate titles;
 * ISoundFileDm describes an incoming sound file that supplies its title, duration, a cancellation
 * flag and its audio stream.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Syrora.SoundStudio.Data.Models;
using Syrora.SoundStudio.Data.Observables;

namespace Syrora.SoundStudio.Logic
{
    public interface ISoundService
    {
        void StoreSound(ISoundInfoModel sound, Stream stream);
        ObservableSound StoreSound(ISoundFileDm sound);
        void UpdateSound(ObservableSound sound);
        IEnumerable<ISoundInfoModel> GetAllInfos();
        void DeleteSound(ObservableSound sound);
        bool IsTitleDuplicated(Guid soundId, string title);
        IEnumerable<ObservableSound> GetAllCustom();
    }
    public interface ISoundFileDm
    {
        string Title { get; }
        string Duration { get; }
        bool IsProcessCanceled { get; }
        /// <summary>
        /// SoundService disposes the stream returned here once it has stored it.
        /// </summary>
        Stream GetSoundStream();
    }
}
