namespace Syrora.MpHal.ChipService.RemoteAssistance
{
    /// <summary>
    /// What a cloud send gave back: the answering package (or, when it was not sent, the package
    /// itself) and whether it left.
    /// </summary>
    public sealed class CloudResponse
    {
        internal CloudResponse(HalFunctionPackage package, CloudResponseStatus responseStatus)
        {
            Package = package;
            ResponseStatus = responseStatus;
        }

        public HalFunctionPackage Package { get; }

        internal CloudResponseStatus ResponseStatus { get; }
    }
}
