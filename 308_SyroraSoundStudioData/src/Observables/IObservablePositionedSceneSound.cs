/*
 * A scene sound that also carries a movement and polar HCP coordinates.
 */
namespace Syrora.SoundStudio.Data.Observables
{
    public interface IObservablePositionedSceneSound : IObservableSceneSound
    {
        ObservableMovementBase Movement { get; }

        PolarHCPCoordinates2D Coordinates { get; }
    }
}
