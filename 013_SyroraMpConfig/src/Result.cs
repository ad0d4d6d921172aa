namespace Syrora.MpConfig
{
    public enum Result
    {
        /// <summary>
        /// Success is zero, so a default-initialised Result reads as success.
        /// </summary>
        Success = 0,
        Exception,
        HttpError,
        AuthorizationError,
        PcsConfigurationError,
        DduPackageNotFound,
        /// <summary>
        /// The query failed (the package updaters' name for <see cref="Exception"/>).
        /// </summary>
        Failed = 200,
        /// <summary>
        /// The server gave no valid response (the package updaters' name for <see cref="HttpError"/>).
        /// </summary>
        NoValidResponse = 201,
        /// <summary>
        /// The requested package is not in the listing (the package updaters' name for <see cref="DduPackageNotFound"/>).
        /// </summary>
        NoMatchFound = 202,
        /// <summary>
        /// No connection to the package server.
        /// </summary>
        NoInternetConnection,
        /// <summary>
        /// A failure of unknown kind.
        /// </summary>
        UnknownFailure,
        Ok = Success,
    }
}
