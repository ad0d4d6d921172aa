using System;

namespace Galmeria.Office.Standalone
{
    /// <summary>
    /// Thrown in case any unexpected exception is raised by the database
    /// implementation layer.
    /// </summary>
    public class StandAloneDaoException : Exception
    {
        /// <summary>
        /// Constructors that take no type leave this at StandAloneErrorType.Undefined. Callers
        /// branch on it to react to specific failures.
        /// </summary>
        private StandAloneErrorType errorType;

        /// <summary>
        /// Gets and sets the <see cref="StandAloneErrorType"/> of this error.
        /// This value can be examined by the underlying Phoenix code to react
        /// according to the respective error scenario.
        /// </summary>
        public StandAloneErrorType ErrorType
        {
            get { return this.errorType; }
            set { this.errorType = value; }
        }

        /// <summary>
        /// Returns a new instance.
        /// The <see cref="ErrorType"/> is set to StandAloneErrorType.Undefined.
        /// </summary>
        public StandAloneDaoException () : base()
        {
            this.errorType = StandAloneErrorType.Undefined;
        }

        /// <summary>
        /// Returns a new instance with the exceptionDescription property
        /// set to the given value.
        /// The <see cref="ErrorType"/> is set to StandAloneErrorType.Undefined.
        /// </summary>
        /// <param name="exceptionText">
        /// The description of the occured exception.
        /// </param>
        public StandAloneDaoException (string exceptionText) : base(exceptionText)
        {
            this.errorType = StandAloneErrorType.Undefined;
        }

        /// <summary>
        /// Returns a new instance with the exception description and
        /// inner exception properties set to the given values.
        /// The <see cref="ErrorType"/> is set to StandAloneErrorType.Undefined.
        /// </summary>
        /// <param name="exceptionDescription">
        /// The description of the occured exception.
        /// </param>
        /// <param name="innerException">
        /// Reference to the causing exception if this instance is created
        /// by a methods catch-block.
        /// </param>
        public StandAloneDaoException (string exceptionDescription, Exception innerException) : base(exceptionDescription, innerException)
        {
            this.errorType = StandAloneErrorType.Undefined;
        }

        /// <summary>
        /// Returns a new instance with the exceptionDescription property
        /// set to the given value.
        /// The <see cref="ErrorType"/> is set to the given value.
        /// </summary>
        /// <param name="exceptionDescription">
        /// The description of the occured exception.
        /// </param>
        /// <param name="errorType">
        /// The error type. Gives the receiver of this instance a simple
        /// way to react on exceptional scenarions.
        /// </param>
        public StandAloneDaoException (string exceptionDescription, StandAloneErrorType errorType) : base(exceptionDescription)
        {
            // Use the overloads that take an error type when the receiver must tell the failure
            // apart from a generic one.
            this.errorType = errorType;
        }

        /// <summary>
        /// Returns a new instance with the exception description and
        /// inner exception properties set to the given values.
        /// The <see cref="ErrorType"/> is set to the given value.
        /// </summary>
        /// <param name="exceptionDescription">
        /// The description of the occured exception.
        /// </param>
        /// <param name="innerException">
        /// Reference to the causing exception if this instance is created
        /// by a methods catch-block.
        /// </param>
        /// <param name="errorType">
        /// The error type. Gives the receiver of this instance a simple
        /// way to react on exceptional scenarions.
        /// </param>
        public StandAloneDaoException (string exceptionDescription, Exception innerException, StandAloneErrorType errorType) : base(exceptionDescription, innerException)
        {
            this.errorType = errorType;
        }
    }
}
