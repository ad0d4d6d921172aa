/*
 * Defines an exception for a measurement step that was aborted, with constructors passing an
 * optional message and inner exception to the base Exception.
 */
using System;
namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit
{
    /// <summary>
    /// Exception raised when a measurement has been wisely aborted.
    /// </summary>
    public class MeasurementStepAbortedException : Exception
    {
        public MeasurementStepAbortedException()
            :base()
        {
        }
        public MeasurementStepAbortedException(String message)
            : base(message)
        {
        }
        /// <summary>
        /// Keeps the triggering failure as InnerException, so handlers can inspect the abort's
        /// cause.
        /// </summary>
        public MeasurementStepAbortedException(String message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
