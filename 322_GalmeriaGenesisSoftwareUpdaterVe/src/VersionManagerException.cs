using System;
using System.Runtime.Serialization;
using System.Text;
using Galmeria.Genesis.SoftwareUpdater.Common;

namespace Galmeria.Genesis.SoftwareUpdater.VersionManager
{
    /// <summary>
    /// Exception thrown by the version manager
    /// </summary>
    [Serializable]
    public class VersionManagerException : SoftwareUpdaterException
    {
        /// <summary>
        /// Initializes a new instance of the VersionManagerException class
        /// </summary>
        public VersionManagerException() 
            : base()
        {            
        }

        /// <summary>
        /// Initializes a new instance of the VersionManagerException class
        /// </summary>
        /// <param name="message">The message</param>
        public VersionManagerException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the VersionManagerException class
        /// </summary>
        /// <param name="message">The message</param>
        /// <param name="innerException">The inner exception</param>
        public VersionManagerException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Initializes a new instance of the VersionManagerException class.
        /// </summary>
        /// <param name="info">The System.Runtime.Serialization.SerializationInfo that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The System.Runtime.Serialization.StreamingContext that contains contextual information about the source or destination.</param>
        protected VersionManagerException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }  
        
        /// <summary>
        /// Returns a string representation of this Exception instance
        /// </summary>
        /// <returns>A string representation of this exception instance</returns>
        public override string ToString()
        {
            // The capacity of 128 is only a sizing hint; the builder grows past it when the base
            // text is longer.
            StringBuilder builder = new StringBuilder(128);

            // The result is exactly what the base ToString returns, with nothing added here; extra
            // details would be appended after this line.
            builder.Append(base.ToString());

            // Returning the builder's text keeps the override's output identical to the base
            // exception's string representation.
            return builder.ToString();
        }
    }
}
