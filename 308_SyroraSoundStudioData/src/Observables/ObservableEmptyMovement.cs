namespace Syrora.SoundStudio.Data.Observables
{
    /// <summary>
    /// In most cases it is easier, simpler and faster to use <c>ObservableEmptyMovement static methods</c>
    /// to create and initialize various objects.
    /// This class is basically a mutable version of <see cref="EmptyMovement"/>.
    /// Have a <c>look</c> at static factory based movement creation:
    /// <c>ObservableMovements.None()</c>
    /// </summary>
    public sealed class ObservableEmptyMovement : ObservableMovementBase
    {
        internal ObservableEmptyMovement()
        {
        }

        public override PolarHCPCoordinates2D CalculateLocation(PolarHCPCoordinates2D startingPoint, double timeMoment, double totalTime)
        {
            return startingPoint;
        }

        public override ObservableMovementBase Clone()
        {
            return new ObservableEmptyMovement();
        }

        /// <summary>
        /// Never read by CalculateLocation, so any value leaves the point where it is.
        /// </summary>
        public override int Speed { get; set; } // Not used
    }
}
