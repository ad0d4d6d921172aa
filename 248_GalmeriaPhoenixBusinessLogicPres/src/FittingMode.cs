namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    /// <summary>
    /// Indicates if the instrument is being fitted to an adult or a pediatric patient.
    /// </summary>
    public enum FittingMode
    {
        /// <summary>
        /// Fitting an adult.
        /// </summary>
        Adult,

        /// <summary>
        /// Fitting a pediatric.
        /// </summary>
        Pediatric
    }
}
