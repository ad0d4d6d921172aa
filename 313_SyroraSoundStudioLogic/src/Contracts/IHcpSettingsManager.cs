/*
 * Contract for HCP settings data: saving it, recording when scenes are played or saved, managing
 * favourite scenes, clearing scene timestamps, and reading or assigning a beam type for each
 * scene.
 */
using Syrora.SoundStudio.Data.Observables;
using Syrora.SoundStudio.Data.Observables.Hcp;
using Syrora.SoundStudio.Model;

namespace Syrora.SoundStudio.Logic.Contracts
{
    public interface IHcpSettingsManager
    {
        ObservableHcpData HcpData { get; } 
        void Save();
        void UpdateScenePlay(ObservableScene scene);
        void UpdateSceneSave(ObservableScene scene);
        void MarkAsFavourite(ObservableScene scene);
        void RemoveFromFavourites(ObservableScene scene);
        void CleanSceneTimestamps(ObservableScene scene);
        bool IsFavorite(ObservableScene scene);
        BeamType GetBeamType(ObservableScene scene);
        void SetBeamType(ObservableScene scene, BeamType beamType);
    }
}
