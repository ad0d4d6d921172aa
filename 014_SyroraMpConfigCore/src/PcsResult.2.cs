namespace Syrora.MpConfig.Core
{
    /// <summary>
    /// Outcome of a call to the service. Only Success means the payload can be used; each other
    /// value names the kind of failure.
    /// </summary>
    public enum PcsResult
    {
        /// <summary>
        /// Everything went well
        /// </summary>
        Success,

        /// <summary>
        /// Unhandled exception, consult logs
        /// </summary>
        Exception,

        /// <summary>
        /// HTTP communication error
        /// </summary>
        HttpError,

        /// <summary>
        /// Authorization error (Invalid secret/signature probably)
        /// </summary>
        AuthorizationError,

        /// <summary>
        /// Wrong URL supplied or configuration error server side
        /// </summary>
        PcsConfigurationError,

        /// <summary>
        /// The query failed (the package updaters' name for <see cref="Exception"/>)
        /// </summary>
        Failed = 200,

        /// <summary>
        /// No valid response (the package updaters' name for <see cref="HttpError"/>)
        /// </summary>
        NoValidResponse = 201,

        /// <summary>
        /// No connection to the server
        /// </summary>
        NoInternetConnection = 5,

        /// <summary>
        /// Failure of unknown kind
        /// </summary>
        UnknownFailure = 6
    }
}
