namespace Syrora.SoundStudio.Data.Observables
{
    /// <summary>
    /// Defines a moving type
    /// </summary>
    public abstract class ObservableMovementBase : EditableObject, IMovement
    {
        #region Fields

        private double cycleOffset;

        #endregion

        #region Constructors

        internal ObservableMovementBase()
        {
        }

        #endregion

        #region Public properties

        public virtual bool CanReposition => true;

        /// <summary>
        /// Gets or sets the movement speed.
        /// </summary>
        /// <value>The speed used in movement.</value>
        /// <remarks><para><value>Speed</value> can be in range from -100 to 100. If <value>LengthAxis</value> or
        /// <value>PosetionalAxis</value> are set to <value>N/A</value>, speed setting is neglected.</para>
        /// <para>Default value of <value>Speed</value> is 0, which has no interpretation for <value>LengthAxis</value>
        /// and is stationary positional mode for <value>PositionalAxis</value>.</para></remarks>
        public abstract int Speed { get; set; }

        #endregion

        /// <summary>
        /// Changes speed without a jump: the offset is recomputed so the new speed gives the same
        /// position at timeMoment as the old one did.
        /// </summary>
        internal void UpdateMovementSpeed(int newSpeed, double timeMoment, double totalTime)
        {
            // Must run before Speed is assigned, as it needs the old speed.
            var position = CalculatePosition(Speed, timeMoment, totalTime);

            CalculateOffset(position, newSpeed, timeMoment, totalTime);

            Speed = newSpeed;
        }

        internal void CalculateOffset(double position, int speed, double timeMoment, double totalTime)
        {
            // Zero totalTime gives ratio 0, so the offset equals the position.
            var ratio = totalTime > 0d ? timeMoment / totalTime : 0d;
            // For example, position 0.3, speed 2 and ratio 0.4 give 0.3 minus 0.8, so an offset of
            // -0.5.
            cycleOffset = position - ((ratio * speed) % 1);
        }

        protected internal double CalculatePosition(int speed, double timeMoment, double totalTime)
        {
            // totalTime must be non-zero; the callers check this first.
            var position = timeMoment / totalTime * speed + cycleOffset;
            
            // Wraps a non-positive result into range before the modulo; for example -0.5 gives
            // 0.5, then 0.5.
            if (position <= 0)
            {
                position = position % 1 + 1;
            }

            return position % 1;
        }

        public abstract PolarHCPCoordinates2D CalculateLocation(PolarHCPCoordinates2D startingPoint, double timeMoment, double totalTime);

        public abstract ObservableMovementBase Clone();
    }
}
