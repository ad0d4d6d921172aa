using System;

namespace Syrora.OneApp.Lib.Networking.Contracts.Tools.Rest
{
    /// <summary>
    /// API result abstract base class.
    /// </summary>
    public abstract class ApiResultBase
    {
        /// <summary>
        /// Gets a value indicating whether the operation is successful.
        /// </summary>
        public bool IsSuccessful { get; protected set; }

        /// <summary>
        /// Gets a value indicating whether the caller cancelled the operation.
        /// </summary>
        public bool IsCancelled { get; protected set; }

        /// <summary>
        /// Gets the exception that caused the operation to fail.
        /// </summary>
        /// <value>
        /// The exception that caused the operation to fail, or null if the
        /// operation succeeded or was cancelled without an exception having been raised.
        /// </value>
        public Exception Exception { get; protected set; }
    }
}
