/*
 * Ties one scene to a beam type. The scene is fixed once constructed, and only the beam type can
 * change afterwards, through SetPropertyWithImpactOnDirty. The constructor stores the starting
 * beam type in the field directly.
 */
using Syrora.SoundStudio.Model;

namespace Syrora.SoundStudio.Data.Observables.Hcp
{
    /// <summary>
    /// What the customer view shows for one scene.
    /// </summary>
    public sealed class ObservableSceneBeamSettings : EditableObject
    {
        private BeamType beamType;

        public ObservableSceneBeamSettings(ObservableScene scene, BeamType beamType)
        {
            Scene = scene;
            this.beamType = beamType;
        }

        public ObservableScene Scene { get; }

        public BeamType BeamType
        {
            get { return beamType; }
            set { this.SetPropertyWithImpactOnDirty(ref beamType, value); }
        }
    }
}
