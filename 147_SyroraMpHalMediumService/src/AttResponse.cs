using System;

namespace Syrora.MpHal.MediumService
{
    /// <summary>
    /// Response class for SendAttResponse in IProtocolMedium.
    /// Part of the Write Request Response Flow described in GATT - Generic Attribute Profile spec. v2.0 section 4.9.3
    /// </summary>
    public class AttResponse
    {
        /// <summary>
        /// Gets a byte representing the status of the response. 0 is success, non-zero indicates specific errors
        /// </summary>
        public byte StatusCode { get; }

        /// <summary>
        /// Gets if the response is a success
        /// </summary>
        public bool IsSuccess => StatusCode == 0;

        /// <summary>
        /// Accepts any status, 0 included; only Error rejects 0. IsSuccess depends on StatusCode
        /// alone.
        /// </summary>
        public AttResponse(byte statusCode)
        {
            this.StatusCode = statusCode;
        }

        /// <summary>
        /// Creates a successful ATT response object
        /// </summary>
        /// <returns>[AttResponse} An instance of a successful response object.</returns>
        public static AttResponse Success() => new AttResponse(0);

        /// <summary>
        /// Creates a general error ATT response object
        /// </summary>
        /// <param name="errorCode">An errorcode from the list in the GATT Attribute Error Code spec. v2.0 section 3.4.1</param>
        /// <returns>[AttResponse} An instance of a response object with a generic error.</returns>
        public static AttResponse Error(byte errorCode)
        {
            // A code of 0 would make IsSuccess true, so an error response must carry a non-zero
            // code. Success() returns a new instance on every call.
            if(0 == errorCode)
            {
                throw new ArgumentException("Use AttResponse.Success() to create a successful ATT response");
            }
            return new AttResponse(errorCode);
        }
    }
}
