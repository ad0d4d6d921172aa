namespace Galmeria.Phoenix.BusinessLogic.DemoFlex
{
    /// <summary>
    /// Contains methods for different mapping issues related to <see cref="PackageRequestResult"/>.
    /// </summary>
    public static class PackageRequestResultMapper
    {
        /// <summary>
        /// Converts a <see cref="CloudResponseStatus"/> into the corresponding
        /// <see cref="PackageRequestResult"/>.
        /// </summary>
        /// <param name="status">The cloud response status.</param>
        public static PackageRequestResult MapPackageRequestResult(CloudResponseStatus status)
        {
            // Every status not listed below, including any value added to CloudResponseStatus
            // later, maps to Successful, so a new failure status must get its own case here.
            switch (status)
            {
                case CloudResponseStatus.Latency:
                    return PackageRequestResult.Latency;
                case CloudResponseStatus.BadRequest:
                // Bad request, unsupported country, timeout and abort all collapse to Failed;
                // callers cannot tell them apart.
                case CloudResponseStatus.NotSupportedCountry:
                case CloudResponseStatus.Timeout:
                case CloudResponseStatus.Aborted:
                    return PackageRequestResult.Failed;
                case CloudResponseStatus.Rejected:
                case CloudResponseStatus.ServerError:
                    return PackageRequestResult.BadResponse;
                case CloudResponseStatus.Maintenance:
                    return PackageRequestResult.Maintenance;
                default:
                    return PackageRequestResult.Successful;
            }
        }
    }
}
