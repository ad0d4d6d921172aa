/*
 * Maps a sound's stored movement to its observable kind and back: line and circle movements carry
 * their speed, and a line also carries its end point in polar form.
 */
using Syrora.SoundStudio.Data.Observables;
using Syrora.SoundStudio.Model.Movements;

namespace Syrora.SoundStudio.Data.Adapters
{
    /// <summary>
    /// Converts the stored movement of a scene sound to and from its observable form.
    /// </summary>
    internal sealed class MovementAdapter
    {
        public ObservableMovementBase ModelToObservable(MovementBaseModel model, ObservableSoundInScene sound)
        {
            var line = model as LineMovementModel;
            if (line != null)
            {
                // The line starts at the sound's starting coordinates, so the sound must not be
                // null here. A missing end point gives a line that ends where it starts.
                return new ObservableLineMovement(sound.StartingCoordinates)
                {
                    Speed = line.Speed,
                    EndCoordinates = line.EndPoint == null ? sound.StartingCoordinates : new PolarHCPCoordinates2D(line.EndPoint),
                };
            }

            if (model is CircleMovementModel)
            {
                return new ObservableCircleMovement { Speed = model.Speed };
            }

            // Any other model, including null, becomes an empty movement.
            return new ObservableEmptyMovement();
        }

        public MovementBaseModel ObservableToModel(ObservableMovementBase movement)
        {
            var line = movement as ObservableLineMovement;
            if (line != null)
            {
                return new LineMovementModel
                {
                    Speed = line.Speed,
                    EndPoint = line.EndCoordinates == null ? null : new PolarPoint(line.EndCoordinates.Distance, line.EndCoordinates.Angle),
                };
            }

            if (movement is ObservableCircleMovement)
            {
                return new CircleMovementModel { Speed = movement.Speed };
            }

            // An empty movement, or any other kind, is stored as null, which ModelToObservable
            // turns back into an empty movement.
            return null;
        }
    }
}
