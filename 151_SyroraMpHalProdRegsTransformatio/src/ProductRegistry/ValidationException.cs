using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;

namespace Syrora.MpHal.ProdRegsTransformationEngine.ProductRegistry
{
    /// <summary>
    /// An exception caused by a failed validation. This might be caused by a lack of required hiid-properties or a
    /// property being out of range.
    /// </summary>
    [Serializable]
    public class ValidationException : Exception
    {
        /// <summary>
        /// Never null: every constructor stores a collection, empty when no errors are given.
        /// </summary>
        private readonly ReadOnlyCollection<ValidationError> errors;

        /// <summary>
        /// Initializes a new instance of the <see cref="ValidationException" /> class.
        /// </summary>
        public ValidationException()
            : this(null, null, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ValidationException" /> class.
        /// </summary>
        /// <param name="errors">
        /// The list of validation errors associated with the validation failure.
        /// </param>
        public ValidationException(IEnumerable<ValidationError> errors)
            : this(null, null, errors)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ValidationException" /> class.
        /// </summary>
        /// <param name="message">
        /// The message describing the validation failure.
        /// </param>
        public ValidationException(string message)
            : this(message, null, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ValidationException" /> class.
        /// </summary>
        /// <param name="message">
        /// The message describing the validation failure.
        /// </param>
        /// <param name="innerException">
        /// The inner exception associated with the validation failure.
        /// </param>
        public ValidationException(string message, Exception innerException)
            : this(message, innerException, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ValidationException" /> class.
        /// </summary>
        /// <param name="message">
        /// The message describing the validation failure.
        /// </param>
        /// <param name="innerException">
        /// The inner exception associated with the validation failure.
        /// </param>
        /// <param name="errors">
        /// The list of validation errors associated with the validation failure.
        /// </param>
        internal ValidationException(string message, Exception innerException, IEnumerable<ValidationError> errors)
            : base(message, innerException)
        {
            // Copies the input with ToList, so later changes to the source sequence do not alter
            // the exception.
            this.errors = new ReadOnlyCollection<ValidationError>(errors == null ? new List<ValidationError>() : errors.ToList());
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ValidationException" /> class.
        /// </summary>
        /// <param name="info">
        /// The info.
        /// </param>
        /// <param name="context">
        /// The context.
        /// </param>
        protected ValidationException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // Reads the array stored under "Errors" by GetObjectData; the name must match on both
            // sides.
            var buffer = info.GetValue("Errors", typeof(ValidationError[]));
            this.errors = new ReadOnlyCollection<ValidationError>((IList<ValidationError>)buffer);
        }

        /// <summary>
        /// When overridden in a derived class, sets the <see cref="SerializationInfo"/> with information about the exception.
        /// Marked as obsolete.
        /// </summary>
        /// <param name="info">The <see cref="SerializationInfo"/> that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The <see cref="StreamingContext"/> that contains contextual information about the source or destination.</param>
        [Obsolete("This method is obsolete and will be removed in a future version.", true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Base data is written before the error array so the deserializing constructor can
            // restore both.
            base.GetObjectData(info, context);
            info.AddValue("Errors", this.errors.ToArray(), typeof(ValidationError[]));
        }

        /// <summary>
        /// Gets the list of validation errors associated with the validation failure.
        /// </summary>
        /// <value>
        /// The list of validation errors associated with the validation failure.
        /// </value>
        public ReadOnlyCollection<ValidationError> Errors => this.errors;

        /// <summary>
        /// Gets a message that describes the current exception.
        /// If this exception does not contain any errors, then the base <see cref="Exception.Message" /> will be
        /// returned. Otherwise the message will describe the validation errors.
        /// </summary>
        /// <returns>Error message</returns>
        public override string Message
        {
            get
            {
                // Without errors the given message, or the default one, is returned unchanged.
                if (this.errors.Count == 0)
                {
                    return base.Message;
                }

                var builder = new StringBuilder();
                WriteErrors(builder, this.errors);
                return builder.ToString();
            }
        }

        private static void WriteErrors(StringBuilder writer, IEnumerable<ValidationError> errors)
        {
            // Starts on a new line, indented by one space, and separates the error descriptions
            // with a dashed CRLF line.
            writer.AppendLine();
            writer.Append(' ');
            writer.Append(string.Join("\r\n----------\r\n", errors.Select(e => e.Description)));
        }
    }
}
