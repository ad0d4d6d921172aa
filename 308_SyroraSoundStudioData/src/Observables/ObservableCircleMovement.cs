using ReactiveUI;

namespace Syrora.SoundStudio.Data.Observables
{
    /// <summary>
    /// In most cases it is easier, simpler and faster to use <c>ObservableCircleMovement static methods</c>
    /// to create and initialize various objects.
    /// This class is basically a mutable version of <see cref="CircleMovement"/>.
    /// Have a <c>look</c> at static factory based movement creation:
    /// <c>ObservableMovements.Circular(speed)</c>
    /// </summary>
    public sealed class ObservableCircleMovement : ObservableMovementBase, ICircleMovement
    {
        private int speed;

        internal ObservableCircleMovement()
        {
        }

        /// <summary>
        /// Circle movement keeps the starting point's distance and only turns its angle, so it
        /// cannot be repositioned.
        /// </summary>
        public override bool CanReposition => false;

        public override int Speed
        {
            get { return speed; }
            set { this.SetPropertyWithImpactOnDirty(ref speed, value); }
        }

        public override PolarHCPCoordinates2D CalculateLocation(PolarHCPCoordinates2D startingPoint, double timeMoment, double totalTime)
        {
            // Zero speed or zero total time means no motion; this also avoids dividing by zero in
            // CalculatePosition.
            if (Speed == 0 || totalTime == 0d)
            {
                return startingPoint;
            }

            // Cycle fraction in [0, 1) times 360 gives degrees; for example 0.25 adds 90 to the
            // starting angle.
            var randomOffset = CalculatePosition(Speed, timeMoment, totalTime) * 360;

            return new PolarHCPCoordinates2D(startingPoint.Distance, startingPoint.Angle + randomOffset);
        }

        public override ObservableMovementBase Clone()
        {
            return new ObservableCircleMovement
            {
                Speed = speed
            };
        }
    }
}
