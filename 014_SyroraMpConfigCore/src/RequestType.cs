namespace Syrora.MpConfig.Core
{
    public enum RequestType
    {
        /// <summary>
        /// Whether a call only asks the service for information or downloads content.
        /// </summary>
        Query,
        Download
    }
}
