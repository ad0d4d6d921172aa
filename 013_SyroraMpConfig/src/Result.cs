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
        DduPackageNotFound
    }
}
